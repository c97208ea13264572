/*
 * Turns the draggable regions the browser reports into one System.Drawing.Region and hands it to
 * subscribers through RegionsChanged, ignoring popup browsers. Rectangles are walked in order, so
 * later ones win where they overlap: for non-draggable A, draggable B and non-draggable C, A is
 * skipped, B seeds the region and C is cut out of it.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using CefSharp;
using CefSharp.Enums;

namespace EllaLio.CefHandler
{
    public class CefDragHandler : IDragHandler, IDisposable
    {
        /// <summary>
        /// Subscribers receive null when no draggable rectangle was reported, so they must treat
        /// null as no drag area.
        /// </summary>
        public event Action<Region> RegionsChanged;

        public bool OnDragEnter(IWebBrowser browserControl, IBrowser browser, IDragData dragData,
                                DragOperationsMask mask)
        {
            // Returning false lets CEF carry on with the drag, so drops into the browser are not
            // blocked here.
            return false;
        }

        public void OnDraggableRegionsChanged(IWebBrowser browserControl, IBrowser browser,
                                              IList<DraggableRegion> regions)
        {
            try
            {
                if (!browser.IsPopup)
                {
                    Region region = null;
                    if (regions.Count > 0)
                    {
                        foreach (var r in regions)
                        {
                            var aRectangle = new Rectangle(r.X, r.Y, r.Width, r.Height);
                            // The first draggable rectangle seeds the region; non-draggable
                            // rectangles before it have nothing to exclude from.
                            if (region == null)
                            {
                                if (r.Draggable)
                                {
                                    region = new Region(aRectangle);
                                }
                            }
                            else if (r.Draggable)
                            {
                                // r1.Union(r2) = new region (r1+r2)
                                region.Union(aRectangle);
                            }
                            else
                            {
                                // r1.Exclude(r2) = new region(r1-r2)
                                region.Exclude(aRectangle);
                            }
                        }
                    }
                    // This is raised even when the region is null, for example after an empty list
                    // or a list of only non-draggable rectangles, so subscribers also hear when no
                    // drag area remains.
                    RegionsChanged?.Invoke(region);
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
        }

        public void Dispose()
        {
            // Clearing the event drops every handler, so this object no longer keeps its
            // subscribers referenced.
            RegionsChanged = null;
        }
    }
}

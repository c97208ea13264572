// Stand-in for CefSharp's IDragHandler, IDragData and DraggableRegion.
using System.Collections.Generic;
using CefSharp.Enums;

namespace CefSharp
{
    /// <summary>
    /// Handles drags into the page and the page's draggable regions (CSS -webkit-app-region).
    /// </summary>
    public interface IDragHandler
    {
        /// <summary>
        /// A drag enters the page; return true to cancel it.
        /// </summary>
        bool OnDragEnter(IWebBrowser chromiumWebBrowser, IBrowser browser, IDragData dragData, DragOperationsMask mask);

        /// <summary>
        /// The page's draggable regions changed.
        /// </summary>
        void OnDraggableRegionsChanged(IWebBrowser chromiumWebBrowser, IBrowser browser, IList<DraggableRegion> regions);
    }

    /// <summary>
    /// The data being dragged.
    /// </summary>
    public interface IDragData
    {
    }

    /// <summary>
    /// A rectangle of the page that is (or, inside one, is not) draggable.
    /// </summary>
    public struct DraggableRegion
    {
        /// <summary>
        /// Creates a region.
        /// </summary>
        public DraggableRegion(int width, int height, int x, int y, bool draggable)
        {
            Width = width;
            Height = height;
            X = x;
            Y = y;
            Draggable = draggable;
        }

        /// <summary>Width in pixels.</summary>
        public int Width { get; }

        /// <summary>Height in pixels.</summary>
        public int Height { get; }

        /// <summary>Left edge in pixels.</summary>
        public int X { get; }

        /// <summary>Top edge in pixels.</summary>
        public int Y { get; }

        /// <summary>True when the rectangle can drag the window, false when it is cut out.</summary>
        public bool Draggable { get; }
    }
}

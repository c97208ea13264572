/*
 * Paints tool strip menu items for a dark theme on top of the professional renderer. Item text is
 * vertically centered and shifted down by VerticalPadding. Unselected items keep the base
 * background with white text. A selected, enabled item gets a dark fill, an outline and a red left
 * bar.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace System.Windows.Forms
{
    /// <seealso cref="System.Windows.Forms.ToolStripProfessionalRenderer" />
    public class CustomToolStripRenderer : ToolStripProfessionalRenderer
    {
        #region *** Properties ***

        /// <summary>
        /// This many pixels are added to the text rectangle's Y before drawing. For example, 3
        /// moves a rectangle at Y=2 to Y=5, and the default of 0 leaves it in place.
        /// </summary>
        public int VerticalPadding { get; set; }

        #endregion

        #region *** Constructors ***

        /// <summary>
        /// The table goes straight to the base renderer, which uses it for every color this class
        /// does not paint itself.
        /// </summary>
        public CustomToolStripRenderer(ProfessionalColorTable table) : base(table)
        {
        }

        #endregion

        #region *** Overrides ***

        /// <summary>
        /// Handles the <see cref="E:RenderItemText" /> event.
        /// </summary>
        /// <param name="e">The <see cref="ToolStripItemTextRenderEventArgs"/> instance containing the event data.</param>
        protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
        {
            if (e == null)
            {
                return;
            }

            // This mask keeps only the listed flags and clears every other bit already set in the
            // format.
            e.TextFormat &= TextFormatFlags.Bottom
                | TextFormatFlags.EndEllipsis
                | TextFormatFlags.ExpandTabs
                | TextFormatFlags.ExternalLeading
                | TextFormatFlags.HorizontalCenter
                | TextFormatFlags.Internal
                | TextFormatFlags.ModifyString
                | TextFormatFlags.NoClipping
                | TextFormatFlags.NoPrefix
                | TextFormatFlags.NoFullWidthCharacterBreak
                | TextFormatFlags.PathEllipsis
                | TextFormatFlags.PrefixOnly
                | TextFormatFlags.Right
                | TextFormatFlags.RightToLeft
                | TextFormatFlags.SingleLine
                | TextFormatFlags.TextBoxControl
                | TextFormatFlags.VerticalCenter
                | TextFormatFlags.WordBreak
                | TextFormatFlags.WordEllipsis
                | TextFormatFlags.PreserveGraphicsClipping
                | TextFormatFlags.PreserveGraphicsTranslateTransform
                | TextFormatFlags.NoPadding
                | TextFormatFlags.LeftAndRightPadding;

            // Vertical centering is then forced on, so the offset below is measured from a
            // centered position.
            e.TextFormat |= TextFormatFlags.VerticalCenter;
            var rect = e.TextRectangle;
            rect.Offset(0, VerticalPadding);
            e.TextRectangle = rect;

            base.OnRenderItemText(e);
        }

        /// <summary>
        /// Handles the <see cref="E:RenderMenuItemBackground" /> event.
        /// </summary>
        /// <param name="e">The <see cref="ToolStripItemRenderEventArgs"/> instance containing the event data.</param>
        protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e)
        {
            // Unselected items are set to white text on every paint and use the base background.
            if (!e.Item.Selected)
            {
                e.Item.ForeColor = Color.White;
                base.OnRenderMenuItemBackground(e);
                return;
            }

            // A selected but disabled item returns here without painting any background.
            if (e?.Item?.Enabled == false)
            {
                return;
            }

            var rect = new Rectangle(0, 0, e.Item?.Width ?? 176, e.Item?.Height ?? 33);

            var colorHighlighted = ColorTranslator.FromHtml("#EA1821");
            var borderPen = new Pen(ColorTranslator.FromHtml("#212B36"));

            var blackHighlightedColor = new SolidBrush(ColorTranslator.FromHtml("#192129"));

            if (e?.Item?.Enabled == true)
            {
                e.Graphics.FillRectangle(blackHighlightedColor, rect);
            }

            e.Graphics.DrawRectangle(borderPen, 0, 0, rect.Width, rect.Height);
            borderPen.Dispose();
            blackHighlightedColor.Dispose();

            // Only the left edge has a nonzero width (3). This draws a red bar down the item's
            // left side, on top of the outline drawn just before.
            ControlPaint.DrawBorder(e.Graphics, rect,
                colorHighlighted, 3, ButtonBorderStyle.Solid,
                colorHighlighted, 0, ButtonBorderStyle.Solid,
                colorHighlighted, 0, ButtonBorderStyle.Solid,
                colorHighlighted, 0, ButtonBorderStyle.Solid);
        }

        #endregion
    }
}

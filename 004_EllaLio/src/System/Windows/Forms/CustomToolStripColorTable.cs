using System.Drawing;

namespace System.Windows.Forms
{
    /// <seealso cref="System.Windows.Forms.ProfessionalColorTable" />
    public class CustomToolStripColorTable : ProfessionalColorTable
    {
        #region *** Properties ***

        /// <summary>
        /// Gets the color of the button selected highlight.
        /// </summary>
        /// <value>The color of the button selected highlight.</value>
        public override Color ButtonSelectedHighlight
        {
            // ButtonSelectedHighlight is overridden here to a mid grey, lighter than the dark
            // background used by the other properties.
            get
            {
                return ColorTranslator.FromHtml("#404040");
            }
        }

        /// <summary>
        /// Gets the color of the image margin gradient begin.
        /// </summary>
        /// <value>The color of the image margin gradient begin.</value>
        public override Color ImageMarginGradientBegin
        {
            // The three image margin gradient stops all return the same color, so the margin is
            // drawn as one flat band with no visible gradient.
            get
            {
                return ColorTranslator.FromHtml("#2B2B2B");
            }
        }

        /// <summary>
        /// Gets the color of the image margin gradient end.
        /// </summary>
        /// <value>The color of the image margin gradient end.</value>
        public override Color ImageMarginGradientEnd
        {
            get
            {
                return ColorTranslator.FromHtml("#2B2B2B");
            }
        }

        /// <summary>
        /// Gets the color of the image margin gradient middle.
        /// </summary>
        /// <value>The color of the image margin gradient middle.</value>
        public override Color ImageMarginGradientMiddle
        {
            get
            {
                return ColorTranslator.FromHtml("#2B2B2B");
            }
        }

        /// <summary>
        /// Gets the color border of the menu.
        /// </summary>
        /// <value>The color of the menu border.</value>
        public override Color MenuBorder
        {
            // The menu border uses the same color as the drop down background, so the border
            // blends into the menu instead of standing out.
            get
            {
                return ColorTranslator.FromHtml("#2B2B2B");
            }
        }

        /// <summary>
        /// Gets the color of the tool strip drop down background.
        /// </summary>
        /// <value>The color of the tool strip drop down background.</value>
        public override Color ToolStripDropDownBackground
        {
            // This is the base fill behind every item in an open menu, and the renderer's white
            // text for unselected items is drawn on top of it.
            get
            {
                return ColorTranslator.FromHtml("#2B2B2B");
            }
        }

        #endregion
    }
}

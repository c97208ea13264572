// Stand-in for Xceed's WatermarkTextBox: a TextBox with a Watermark (a hint for the empty box). EllaLio only
// reads the Watermark and sets none, so there is no hint to draw.
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// A TextBox with a hint shown while it is empty.
    /// </summary>
    public class WatermarkTextBox : TextBox
    {
        /// <summary>
        /// The hint shown while the text box is empty.
        /// </summary>
        public object Watermark { get; }
    }
}

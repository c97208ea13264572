// Stand-in for Xceed's WatermarkTextBox: a TextBox that shows its Watermark, greyed, while it is empty and
// not focused. The watermark is drawn by an adorner over the text box, so the TextBox keeps its own template.
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// A TextBox with a hint shown while it is empty.
    /// </summary>
    public class WatermarkTextBox : TextBox
    {
        /// <summary>
        /// The hint; its text (ToString) is shown.
        /// </summary>
        public static readonly DependencyProperty WatermarkProperty =
            DependencyProperty.Register(nameof(Watermark), typeof(object), typeof(WatermarkTextBox),
                new PropertyMetadata(null, (d, e) => ((WatermarkTextBox)d).RefreshWatermark()));

        private WatermarkAdorner adorner;

        /// <summary>
        /// Creates the text box; the watermark adorner is added once it is in a window.
        /// </summary>
        public WatermarkTextBox()
        {
            Loaded += (sender, e) => AttachAdorner();
            TextChanged += (sender, e) => RefreshWatermark();
            GotKeyboardFocus += (sender, e) => RefreshWatermark();
            LostKeyboardFocus += (sender, e) => RefreshWatermark();
        }

        /// <summary>
        /// The hint shown while the text box is empty.
        /// </summary>
        public object Watermark
        {
            get { return GetValue(WatermarkProperty); }
            set { SetValue(WatermarkProperty, value); }
        }

        /// <summary>
        /// True when the watermark is to be seen: a watermark is set, there is no text and no keyboard focus.
        /// </summary>
        internal bool ShowsWatermark => Watermark != null && string.IsNullOrEmpty(Text) && !IsKeyboardFocusWithin;

        private void AttachAdorner()
        {
            if (adorner != null)
            {
                return;
            }

            var layer = AdornerLayer.GetAdornerLayer(this);
            if (layer != null)
            {
                adorner = new WatermarkAdorner(this);
                layer.Add(adorner);
            }
        }

        private void RefreshWatermark()
        {
            adorner?.InvalidateVisual();
        }

        /// <summary>
        /// Draws the watermark text where the text box's text would start.
        /// </summary>
        private class WatermarkAdorner : Adorner
        {
            private readonly WatermarkTextBox textBox;

            public WatermarkAdorner(WatermarkTextBox textBox) : base(textBox)
            {
                this.textBox = textBox;
                IsHitTestVisible = false;
            }

            protected override void OnRender(DrawingContext drawingContext)
            {
                if (!textBox.ShowsWatermark)
                {
                    return;
                }

                var text = new FormattedText(
                    textBox.Watermark.ToString(),
                    CultureInfo.CurrentUICulture,
                    textBox.FlowDirection,
                    new Typeface(textBox.FontFamily, textBox.FontStyle, textBox.FontWeight, textBox.FontStretch),
                    textBox.FontSize,
                    Brushes.Gray,
                    VisualTreeHelper.GetDpi(textBox).PixelsPerDip);

                // The text box's own text starts past its border, its padding and the 2-pixel margin of the text area.
                double left = textBox.BorderThickness.Left + textBox.Padding.Left + 2;
                double top = textBox.BorderThickness.Top + textBox.Padding.Top;
                text.MaxTextWidth = System.Math.Max(1, textBox.ActualWidth - left - textBox.BorderThickness.Right - textBox.Padding.Right - 2);
                text.MaxLineCount = 1;
                text.Trimming = TextTrimming.CharacterEllipsis;

                double height = textBox.ActualHeight - top - textBox.BorderThickness.Bottom - textBox.Padding.Bottom;
                if (textBox.VerticalContentAlignment == VerticalAlignment.Center)
                {
                    top += (height - text.Height) / 2;
                }
                else if (textBox.VerticalContentAlignment == VerticalAlignment.Bottom)
                {
                    top += height - text.Height;
                }

                drawingContext.DrawText(text, new Point(left, top));
            }
        }
    }
}

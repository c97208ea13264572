using System.Windows;
using System.Windows.Controls;

namespace GalveVel
{
    /// <summary>
    /// The tray balloon that tells of tracking attempts: a bordered text.
    /// </summary>
    public partial class FancyBalloon : UserControl
    {
        /// <summary>
        /// The balloon's text.
        /// </summary>
        public static readonly DependencyProperty BalloonTextProperty =
            DependencyProperty.Register("BalloonText", typeof(string), typeof(FancyBalloon), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Builds the balloon.
        /// </summary>
        public FancyBalloon()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The balloon's text.
        /// </summary>
        public string BalloonText
        {
            get { return (string)GetValue(BalloonTextProperty); }
            set { SetValue(BalloonTextProperty, value); }
        }
    }
}

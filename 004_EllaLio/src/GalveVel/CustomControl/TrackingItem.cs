using System.Windows.Controls;

namespace GalveVel.CustomControl
{
    /// <summary>
    /// Interaction logic for TrackingItem.xaml
    /// </summary>
    public partial class TrackingItem : UserControl
    {
        /// <summary>
        /// No behaviour beyond loading its XAML layout, which is an empty grid.
        /// </summary>
        public TrackingItem()
        {
            this.InitializeComponent();
        }
    }
}

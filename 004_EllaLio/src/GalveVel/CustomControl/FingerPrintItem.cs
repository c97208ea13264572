using System.Windows.Controls;

namespace GalveVel.CustomControl
{
    /// <summary>
    /// Interaction logic for FingerPrintItem.xaml
    /// </summary>
    public partial class FingerPrintItem : UserControl
    {
        /// <summary>
        /// No behaviour beyond loading the XAML layout, which holds the trackingDate text block.
        /// </summary>
        public FingerPrintItem()
        {
            this.InitializeComponent();
        }
    }
}

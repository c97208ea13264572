using System.Windows.Controls;

namespace GalveVel.Views
{
    /// <summary>
    /// Interaction logic for DWSView.xaml
    /// </summary>
    public partial class DWSView : UserControl
    {
        public DWSView()
        {
            // Layout comes only from the XAML; this view has no code-behind logic.
            this.InitializeComponent();
        }
    }
}

using System.Windows.Controls;

namespace GalveVel.Views
{
    /// <summary>
    /// Interaction logic for Onboarding.xaml
    /// </summary>
    public partial class Onboarding : UserControl
    {
        public Onboarding()
        {
            // Layout comes only from the XAML; this view has no code-behind logic.
            this.InitializeComponent();
        }
    }
}

using System.Windows;
using System.Windows.Controls;


namespace EllaLio
{
    /// <summary>
    /// Interaction logic for CheckForUpdates1.xaml
    /// </summary>
    public partial class CheckForUpdates1 : Window
    {

        /// <summary>
        /// Constructor
        /// </summary>

        public CheckForUpdates1()
        {
            // The window holds no handlers; all of it comes from the XAML.
            InitializeComponent();
        }
    }
}

using System.Windows;

namespace GalveVel
{
    /// <summary>
    /// Tells the user a feature needs a higher licence. ShowDialog returns true when the user
    /// chooses to upgrade (the caller then opens the activation screen), false otherwise.
    /// </summary>
    public partial class EllaLio_UpgradePopup : Window
    {
        /// <summary>
        /// Shows title and message; showCancel adds the "Not now" button.
        /// </summary>
        public EllaLio_UpgradePopup(EllaLioDashboard dashboard, string title, string message, bool showCancel)
        {
            InitializeComponent();
            Title = txtTitle.Text = title;
            txtMessage.Text = message;
            btnCancel.Visibility = showCancel ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Closes with true.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        /// <summary>
        /// Closes with false.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}

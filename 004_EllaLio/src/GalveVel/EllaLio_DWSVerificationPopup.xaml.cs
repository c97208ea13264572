using System.Windows;

namespace GalveVel
{
    /// <summary>
    /// Asks before a new address is verified for the dark web scan, since the address verified
    /// before stops being monitored. ShowDialog returns true for Yes, false otherwise.
    /// </summary>
    public partial class EllaLio_DWSVerificationPopup : Window
    {
        /// <summary>
        /// Shows the question.
        /// </summary>
        public EllaLio_DWSVerificationPopup(EllaLioDashboard owner, EllaLioDashboard dashboard)
        {
            InitializeComponent();
            Title = txtTitle.Text = "Dark Web Scan";
            txtMessage.Text = "Another e-mail address has already been verified. Verify this address instead? The address verified before will no longer be monitored.";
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

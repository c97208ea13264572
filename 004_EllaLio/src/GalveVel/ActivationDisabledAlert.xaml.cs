using System.Windows;

namespace GalveVel
{
    /// <summary>
    /// Tells the user the licence account is disabled, with its error code. ShowDialog returns
    /// true when the user goes on to reactivate, false when the dialog is closed.
    /// </summary>
    public partial class ActivationDisabledAlert : Window
    {
        /// <summary>
        /// Shows title, message and error code.
        /// </summary>
        public ActivationDisabledAlert(EllaLioDashboard dashboard, string title, string message, string errorCode)
        {
            InitializeComponent();
            Title = txtTitle.Text = title;
            txtMessage.Text = message;
            txtErrorCode.Text = errorCode;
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

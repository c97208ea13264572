using System.Windows;
using GalveVel.Models;

namespace GalveVel
{
    /// <summary>
    /// An information, warning or error message the user dismisses. ShowDialog returns true when
    /// it is dismissed.
    /// </summary>
    public partial class EllaLio_Notifications : Window
    {
        /// <summary>
        /// Shows the message with its kind; showOk adds an OK button beside the close button.
        /// </summary>
        public EllaLio_Notifications(EllaLioDashboard owner, string title, string message, NotificationsType type, bool showOk = false, EllaLioDashboard dashboard = null)
        {
            InitializeComponent();
            Title = txtTitle.Text = title;
            txtMessage.Text = message;
            txtType.Text = type.ToString();
            btnOK.Visibility = showOk ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// A message about one browser (an AllowedBrowsers value), named under the text.
        /// </summary>
        public EllaLio_Notifications(EllaLioDashboard owner, string title, string message, NotificationsType type, int browser)
            : this(owner, title, message, type, true)
        {
            txtBrowser.Text = ((AllowedBrowsers)browser).ToString();
            txtBrowser.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Closes with true.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}

using System.Windows;

namespace GalveVel
{
    /// <summary>
    /// A question with OK and, when asked for, Cancel. ShowDialog returns true for OK, false
    /// otherwise.
    /// </summary>
    public partial class EllaLio_AlertPopup : Window
    {
        /// <summary>
        /// Shows title and message; showCancel adds the Cancel button.
        /// </summary>
        public EllaLio_AlertPopup(EllaLioDashboard dashboard, string title, string message, bool showCancel)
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

using System;
using System.Windows;
using GalveVel.ModelHelper;

namespace GalveVel
{
    /// <summary>
    /// A message with an optional error code and up to two buttons, described by an
    /// AlertDialogRequest. The primary button closes it with true; the secondary button does the
    /// request's operation (copying the error code) and closes it with false.
    /// </summary>
    public partial class EllaLio_NewAlertDialog : Window
    {
        private readonly AlertDialogRequest request;

        /// <summary>
        /// Shows the request's texts; the dashboard arguments are the windows it belongs to.
        /// </summary>
        public EllaLio_NewAlertDialog(EllaLioDashboard owner, EllaLioDashboard dashboard, AlertDialogRequest request)
        {
            InitializeComponent();
            this.request = request ?? new AlertDialogRequest();
            try
            {
                Title = txtTitle.Text = this.request.Title ?? string.Empty;
                txtDescription.Text = this.request.Description ?? string.Empty;
                txtErrorCode.Text = this.request.ErrorCode ?? string.Empty;
                txtErrorCode.Visibility = string.IsNullOrWhiteSpace(this.request.ErrorCode) ? Visibility.Collapsed : Visibility.Visible;
                btnClose.Visibility = this.request.CloseVisible ? Visibility.Visible : Visibility.Collapsed;
                if (!string.IsNullOrWhiteSpace(this.request.PrimaryBtnContent))
                    btnPrimary.Content = this.request.PrimaryBtnContent;
                btnSecondary.Content = this.request.SecondaryBtnContent;
                btnSecondary.Visibility = string.IsNullOrWhiteSpace(this.request.SecondaryBtnContent) ? Visibility.Collapsed : Visibility.Visible;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLio_NewAlertDialog", "Error");
            }
        }

        /// <summary>
        /// Closes with true.
        /// </summary>
        private void btnPrimary_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        /// <summary>
        /// Copies the error code when asked to, then closes with false.
        /// </summary>
        private void btnSecondary_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (request.Operation == AlertDialogOperationType.CopyErrorCode && !string.IsNullOrWhiteSpace(request.ErrorCode))
                    Clipboard.SetText(request.ErrorCode);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLio_NewAlertDialog => btnSecondary_Click", "Error");
            }
            DialogResult = false;
        }

        /// <summary>
        /// Closes with false.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}

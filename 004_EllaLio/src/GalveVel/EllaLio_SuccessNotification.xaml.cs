using System;
using System.Windows;
using GalveVel.ModelHelper;

namespace GalveVel
{
    /// <summary>
    /// Announces a feature that has become available (SuccessDialogType). Result tells which
    /// button closed it; the primary button means "take me there".
    /// </summary>
    public partial class EllaLio_SuccessNotification : Window
    {
        /// <summary>
        /// The button that closed the dialog.
        /// </summary>
        public AlertDialogResult Result { get; private set; } = AlertDialogResult.None;

        /// <summary>
        /// Shows the request's title, text and button captions for the given feature.
        /// </summary>
        public EllaLio_SuccessNotification(EllaLioDashboard owner, EllaLioDashboard dashboard, AlertDialogRequest request, SuccessDialogType type)
        {
            InitializeComponent();
            try
            {
                request = request ?? new AlertDialogRequest();
                Title = txtTitle.Text = request.Title ?? type.ToString();
                txtDescription.Text = request.Description ?? string.Empty;
                btnClose.Visibility = request.CloseVisible ? Visibility.Visible : Visibility.Collapsed;
                if (!string.IsNullOrWhiteSpace(request.PrimaryBtnContent))
                    btnPrimary.Content = request.PrimaryBtnContent;
                btnSecondary.Content = request.SecondaryBtnContent;
                btnSecondary.Visibility = string.IsNullOrWhiteSpace(request.SecondaryBtnContent) ? Visibility.Collapsed : Visibility.Visible;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLio_SuccessNotification", "Error");
            }
        }

        /// <summary>
        /// Records PrimaryButtonClicked and closes with true.
        /// </summary>
        private void btnPrimary_Click(object sender, RoutedEventArgs e)
        {
            Result = AlertDialogResult.PrimaryButtonClicked;
            DialogResult = true;
        }

        /// <summary>
        /// Records SecondaryButtonClicked and closes with false.
        /// </summary>
        private void btnSecondary_Click(object sender, RoutedEventArgs e)
        {
            Result = AlertDialogResult.SecondaryButtonClicked;
            DialogResult = false;
        }

        /// <summary>
        /// Records CloseClicked and closes with false.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Result = AlertDialogResult.CloseClicked;
            DialogResult = false;
        }
    }
}

using System;
using System.Windows;
using GalveVel.ModelHelper;
using GalveVel.Models;

namespace GalveVel
{
    /// <summary>
    /// The details of one tracking attempt: what tracked, its category, the site and the tracker
    /// it came from, when, and whether it was blocked. DlgResult tells which button closed it.
    /// </summary>
    public partial class EllaLio_TrackingDetailPopup : Window
    {
        /// <summary>
        /// The button that closed the popup.
        /// </summary>
        public AlertDialogResult DlgResult { get; private set; } = AlertDialogResult.None;

        /// <summary>
        /// Shows the attempt's details.
        /// </summary>
        public EllaLio_TrackingDetailPopup(EllaLioDashboard dashboard, TrackingDetails details)
        {
            InitializeComponent();
            try
            {
                if (details != null)
                {
                    Title = txtHeader.Text = details.TrackHeader;
                    txtCategory.Text = string.IsNullOrWhiteSpace(details.CategoryType) ? details.Category : details.Category + " (" + details.CategoryType + ")";
                    txtSource.Text = details.TrackingSource;
                    txtChildSource.Text = details.TrackingChildSource;
                    txtDateTime.Text = details.TrackingDateTime.ToString();
                    txtBlocked.Text = details.IsBlocked ? "Blocked" : "Not blocked";
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLio_TrackingDetailPopup", "Error");
            }
        }

        /// <summary>
        /// Records PrimaryButtonClicked and closes with true.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DlgResult = AlertDialogResult.PrimaryButtonClicked;
            DialogResult = true;
        }

        /// <summary>
        /// Records CloseClicked and closes with false.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            DlgResult = AlertDialogResult.CloseClicked;
            DialogResult = false;
        }
    }
}

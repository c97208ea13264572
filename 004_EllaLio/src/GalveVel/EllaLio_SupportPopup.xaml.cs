using System;
using System.Windows;
using GalveVel.ModelHelper;

namespace GalveVel
{
    /// <summary>
    /// Offers the help desk; the button opens its page in a browser through Support's launcher.
    /// </summary>
    public partial class EllaLio_SupportPopup : Window
    {
        /// <summary>
        /// Builds the popup.
        /// </summary>
        public EllaLio_SupportPopup(EllaLioDashboard dashboard)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Opens the support page and closes with true.
        /// </summary>
        private void btnContactSupport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                new Support().LaunchBrowserToSupport();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLio_SupportPopup => btnContactSupport_Click", "Error");
            }
            DialogResult = true;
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

using System;
using System.Windows;
using GalveVel.ModelHelper;

namespace GalveVel
{
    /// <summary>
    /// Asks for a new activation key after the licence account was disabled and activates it
    /// through the dashboard's licence objects. ShowDialog returns true once the key is
    /// activated, false when the user cancels.
    /// </summary>
    public partial class EllaLioReActivate : Window
    {
        private readonly EllaLioDashboard dashboard;

        /// <summary>
        /// Builds the dialog for the dashboard whose licence is reactivated.
        /// </summary>
        public EllaLioReActivate(EllaLioDashboard dashboard)
        {
            InitializeComponent();
            this.dashboard = dashboard;
        }

        /// <summary>
        /// Activates the key; the licence library's error is shown when it refuses.
        /// </summary>
        private void btnActivate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                txtError.Text = string.Empty;
                string key = txtActivationKey.Text.Trim();
                if (string.IsNullOrEmpty(key))
                {
                    txtError.Text = Convert.ToString(dashboard?.TryFindResource("PleaseEnterActivationKeyToContinue") ?? "Please enter an activation key to continue.");
                    return;
                }
                if (dashboard?.Aa == null || dashboard.Kc == null || !dashboard.Aa.AutoActivate(dashboard.Kc, key))
                {
                    txtError.Text = dashboard?.Aa?.ErrStr ?? "The licence could not be activated.";
                    return;
                }
                DialogResult = true;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLioReActivate => btnActivate_Click", "Error");
            }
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

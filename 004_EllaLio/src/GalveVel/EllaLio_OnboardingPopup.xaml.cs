using System;
using System.Diagnostics;
using System.Windows;
using GalveVel.ModelHelper;
using GalveVel.Models;

namespace GalveVel
{
    /// <summary>
    /// The onboarding's popups (Constants.OnboardingPopups): how a step works (Info), whether to
    /// skip a step (Warning: primary goes back, secondary skips), and how to add a browser's
    /// extension (primary opens the extension's page, then secondary is "Done"). DlgResult tells
    /// which button closed it; ExtensionPrmyClicked whether the extension's page was asked for.
    /// </summary>
    public partial class EllaLio_OnboardingPopup : Window
    {
        private readonly string popupFor;

        /// <summary>
        /// The button that closed the popup.
        /// </summary>
        public AlertDialogResult DlgResult { get; private set; } = AlertDialogResult.None;

        /// <summary>
        /// True once the extension popup's primary button was clicked.
        /// </summary>
        public bool ExtensionPrmyClicked { get; private set; }

        /// <summary>
        /// Shows the popup for the given step and kind.
        /// </summary>
        public EllaLio_OnboardingPopup(EllaLioDashboard owner, string popupFor, NotificationsType type, EllaLioDashboard dashboard)
        {
            InitializeComponent();
            this.popupFor = popupFor;
            try
            {
                string step = popupFor == Constants.OnboardingPopups.OnboardingTrackingDetection ? "tracking alerts"
                    : popupFor == Constants.OnboardingPopups.OnboardingBrowserProtection ? "browser protection"
                    : popupFor == Constants.OnboardingPopups.OnboardingCookieClearing ? "cookie clearing" : null;
                if (step == null)
                {
                    string browser = popupFor == Constants.OnboardingPopups.OnboardingChromeExtension ? "Chrome"
                        : popupFor == Constants.OnboardingPopups.OnboardingFirefoxExtension ? "Firefox" : "Opera";
                    Title = txtTitle.Text = "Add " + browser + " protection";
                    txtMessage.Text = "Browser protection in " + browser + " needs the EllaLio extension. Add it, turn it on, then click Done.";
                    btnPrimary.Content = "Add " + browser + " protection";
                    btnSecondary.Content = "Done";
                }
                else if (type == NotificationsType.Warning)
                {
                    Title = txtTitle.Text = "Skip " + step + "?";
                    txtMessage.Text = "Without " + step + " EllaLio protects you less. You can turn it on later in the settings.";
                    btnPrimary.Content = "Go back";
                    btnSecondary.Content = "Continue without " + step;
                }
                else
                {
                    string titleKey = step == "tracking alerts" ? "Onbrd_HowTrackingAlertswork"
                        : step == "browser protection" ? "Onbrd_HowBrowserProtectionworks" : "Onbrd_HowCookieClearingworks";
                    Title = txtTitle.Text = Convert.ToString(dashboard?.TryFindResource(titleKey) ?? "How " + step + " works");
                    txtMessage.Text = step == "tracking alerts" ? "EllaLio watches the sites you visit and alerts you when one tries to track you."
                        : step == "browser protection" ? "EllaLio changes the fingerprint your browsers show to sites, so trackers cannot recognise you."
                        : "EllaLio clears your browsers' cookies on the schedule you choose, keeping the sites you whitelist.";
                    btnPrimary.Visibility = Visibility.Collapsed;
                    btnSecondary.Content = "Close";
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLio_OnboardingPopup", "Error");
            }
        }

        /// <summary>
        /// Extension popup: opens the extension's page (Chrome's store page) and stays open for
        /// "Done"; otherwise closes with the primary result.
        /// </summary>
        private void btnPrimary_Click(object sender, RoutedEventArgs e)
        {
            if (popupFor == Constants.OnboardingPopups.OnboardingChromeExtension
                || popupFor == Constants.OnboardingPopups.OnboardingFirefoxExtension
                || popupFor == Constants.OnboardingPopups.OnboardingOperaExtension)
            {
                ExtensionPrmyClicked = true;
                try
                {
                    if (popupFor == Constants.OnboardingPopups.OnboardingChromeExtension)
                        Process.Start("chrome.exe", Constants.ConfigKey.ChromeExtensionPath);
                }
                catch (Exception ex)
                {
                    Helper.WriteLogEntries(ex, "EllaLio_OnboardingPopup => btnPrimary_Click", "Error");
                }
                btnPrimary.Visibility = Visibility.Collapsed;
                return;
            }
            DlgResult = AlertDialogResult.PrimaryButtonClicked;
            DialogResult = true;
        }

        /// <summary>
        /// Records SecondaryButtonClicked and closes with true.
        /// </summary>
        private void btnSecondary_Click(object sender, RoutedEventArgs e)
        {
            DlgResult = AlertDialogResult.SecondaryButtonClicked;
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

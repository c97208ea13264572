using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using GalveVel.ModelHelper;
using GalveVel.Models;

namespace GalveVel
{
    /// <summary>
    /// Clears one browser's data, or lets the user pick among all browsers. Each browser's button
    /// opens ClearBrowsingHistory for it (the items to clear, the running-browser check and the
    /// clearing itself); the dashboard's cookie counts are read again afterwards.
    /// </summary>
    public partial class EllaLio_ClearDataPopup : Window
    {
        /// <summary>
        /// ClearBrowsingHistory's browser ids.
        /// </summary>
        private static readonly Dictionary<AllowedBrowsers, int> BrowserIds = new Dictionary<AllowedBrowsers, int>
        {
            { AllowedBrowsers.InternetExplorer, 1 },
            { AllowedBrowsers.GoogleChrome, 2 },
            { AllowedBrowsers.MozillaFirefox, 3 },
            { AllowedBrowsers.MicrosoftEdge, 4 },
            { AllowedBrowsers.Opera, 5 }
        };

        private readonly EllaLioDashboard dashboard;

        /// <summary>
        /// Offers every browser.
        /// </summary>
        public EllaLio_ClearDataPopup(EllaLioDashboard dashboard, ResourceDictionary languageDictionary)
            : this(dashboard, AllowedBrowsers.Global, languageDictionary)
        {
        }

        /// <summary>
        /// Offers the given browser (Global: every browser).
        /// </summary>
        public EllaLio_ClearDataPopup(EllaLioDashboard dashboard, AllowedBrowsers browser, ResourceDictionary languageDictionary)
        {
            InitializeComponent();
            this.dashboard = dashboard;
            foreach (var pair in BrowserIds)
            {
                if (browser != AllowedBrowsers.Global && browser != pair.Key)
                    continue;
                var button = new Button { Content = pair.Key.ToString(), Tag = pair.Value, Margin = new Thickness(0, 0, 0, 6) };
                button.Click += btnBrowser_Click;
                pnlBrowsers.Children.Add(button);
            }
        }

        /// <summary>
        /// Opens the clearing window for the button's browser, then refreshes the cookie counts.
        /// </summary>
        private void btnBrowser_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var clear = new ClearBrowsingHistory((int)((Button)sender).Tag) { Owner = this };
                clear.ShowDialog();
                dashboard?.MyTracksTabViewModel?.UpdateBrowserCookieCount();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLio_ClearDataPopup => btnBrowser_Click", "Error");
            }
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

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using GalveVel.ModelHelper;
using GalveVel.Models;

namespace GalveVel
{
    /// <summary>
    /// Tells the user in which browsers (those flagged in the BrowserStatus) the extension still
    /// has to be turned on; for Chrome it can open the extension's store page.
    /// </summary>
    public partial class EllaLio_ExtensionInstruction : Window
    {
        /// <summary>
        /// Lists the flagged browsers.
        /// </summary>
        public EllaLio_ExtensionInstruction(BrowserStatus status, EllaLioDashboard dashboard)
        {
            InitializeComponent();
            var browsers = new List<string>();
            if (status != null)
            {
                if (status.Chrome) browsers.Add(AllowedBrowsers.GoogleChrome.ToString());
                if (status.Firefox) browsers.Add(AllowedBrowsers.MozillaFirefox.ToString());
                if (status.Opera) browsers.Add(AllowedBrowsers.Opera.ToString());
                if (status.Edge) browsers.Add(AllowedBrowsers.MicrosoftEdge.ToString());
                if (status.IE) browsers.Add(AllowedBrowsers.InternetExplorer.ToString());
            }
            lstBrowsers.ItemsSource = browsers;
            btnChromeStore.Visibility = status != null && status.Chrome ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Opens the Chrome extension's store page in Chrome.
        /// </summary>
        private void btnChromeStore_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start("chrome.exe", Constants.ConfigKey.ChromeExtensionPath);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLio_ExtensionInstruction => btnChromeStore_Click", "Error");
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

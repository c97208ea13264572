using System.Collections.Generic;
using System.Windows;
using GalveVel.Models;

namespace GalveVel
{
    /// <summary>
    /// Tells the user in which browsers (those flagged in the BrowserStatus) the extension still
    /// has to be turned on.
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

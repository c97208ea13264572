using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using GalveVel.ModelHelper;
using WhitelistHelper = PrivacyCore.Helper.WhitelistHelper;

namespace GalveVel
{
    /// <summary>
    /// The sites whose cookies are kept when cookies are cleared: lists the whitelist file, adds
    /// sites to it and removes them through PrivacyCore's WhitelistHelper.
    /// </summary>
    public partial class EllaLio_CookieWhitelistPopup : Window
    {
        private readonly WhitelistHelper whitelistHelper = new WhitelistHelper();

        /// <summary>
        /// Shows the whitelisted sites.
        /// </summary>
        public EllaLio_CookieWhitelistPopup(EllaLioDashboard dashboard, ResourceDictionary languageDictionary)
        {
            InitializeComponent();
            if (languageDictionary != null && languageDictionary.Contains("EnterAWebsiteToWhitelist"))
                lblDomain.Text = Convert.ToString(languageDictionary["EnterAWebsiteToWhitelist"]);
            LoadWhitelist();
        }

        /// <summary>
        /// Fills the list with the file's sites (the part before "|").
        /// </summary>
        private void LoadWhitelist()
        {
            try
            {
                lstWhitelist.ItemsSource = whitelistHelper.GetCookieWhitelistFromFile().Select(line => line.Split('|')[0].Trim()).ToList();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLio_CookieWhitelistPopup => LoadWhitelist", "Error");
            }
        }

        /// <summary>
        /// Adds the typed site as a line of its own, the form WhitelistSetting writes and
        /// ClearBrowsingHistory matches cookies against (no "|epoch" after it); a site with a
        /// space, without a dot, shorter than four characters or already listed is refused with a
        /// message.
        /// </summary>
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string site = txtDomain.Text.Trim();
                string path = whitelistHelper.GetCookieWhitelistPath();
                List<string> lines = File.ReadAllLines(path).Where(line => !string.IsNullOrWhiteSpace(line)).ToList();
                bool added = site.Length >= 4 && site.Contains(".") && !site.Contains(" ")
                    && !lines.Any(line => string.Equals(line.Split('|')[0].Trim(), site, StringComparison.OrdinalIgnoreCase));
                if (added)
                {
                    lines.Add(site);
                    File.WriteAllLines(path, lines);
                    txtDomain.Clear();
                    LoadWhitelist();
                }
                else
                {
                    MessageBox.Show(this, "Enter a site that is not yet listed, such as example.com.", Title);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLio_CookieWhitelistPopup => btnAdd_Click", "Error");
            }
        }

        /// <summary>
        /// Removes the selected site.
        /// </summary>
        private void btnRemove_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (lstWhitelist.SelectedItem is string site)
                {
                    whitelistHelper.DeleteCookieWhitelistEntry(site, out bool removed);
                    LoadWhitelist();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLio_CookieWhitelistPopup => btnRemove_Click", "Error");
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

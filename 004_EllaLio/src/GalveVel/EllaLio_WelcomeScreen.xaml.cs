using System;
using System.Windows;
using Ekc;
using GalveVel.ModelHelper;
using Priroto.ModelHelper;

namespace GalveVel
{
    /// <summary>
    /// The first start's welcome (TabItemScreen5: start with the free version under an e-mail
    /// address) and the licence activation (TabItemScreen6: key and e-mail, checked by the
    /// licence library through AutoActivate). ShowDialog returns true once the user started or
    /// the licence was activated, false when the screen is left otherwise.
    /// </summary>
    public partial class EllaLio_WelcomeScreen : Window
    {
        /// <summary>
        /// A field of the screen whose visibility the caller sets.
        /// </summary>
        public class ScreenField
        {
            private readonly Action<bool> visibilityChanged;
            private bool isVisible = true;

            /// <summary>
            /// Ties the field to the elements that show it.
            /// </summary>
            public ScreenField(Action<bool> visibilityChanged)
            {
                this.visibilityChanged = visibilityChanged;
            }

            /// <summary>
            /// Shows or hides the field.
            /// </summary>
            public bool IsVisible
            {
                get { return isVisible; }
                set
                {
                    isVisible = value;
                    visibilityChanged?.Invoke(value);
                }
            }
        }

        private readonly KeyCheck Kc;
        private readonly AutoActivation Aa;
        private readonly ConfigKeyHelper configKeyHelper = new ConfigKeyHelper();
        private readonly ResourceDictionary languageDictionary;

        /// <summary>
        /// True when the screen is opened to unlock the full version.
        /// </summary>
        public bool IsUnLockFullVersion { get; set; }

        /// <summary>
        /// The activation's e-mail field.
        /// </summary>
        public ScreenField UserEmail { get; }

        /// <summary>
        /// Builds the screen on the dashboard's licence objects. isActivation opens it for
        /// activation only (the welcome tab is hidden); clickCta names where it was opened from.
        /// </summary>
        public EllaLio_WelcomeScreen(EllaLioDashboard dashboard, ResourceDictionary languageDictionary, KeyCheck Kc, AutoActivation Aa, bool isActivation, string clickCta)
        {
            InitializeComponent();
            this.Kc = Kc;
            this.Aa = Aa;
            this.languageDictionary = languageDictionary;
            UserEmail = new ScreenField(visible => lblEmail.Visibility = txtEmail.Visibility = visible ? Visibility.Visible : Visibility.Collapsed);
            if (isActivation)
                TabItemScreen5.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Starts with the free version once a valid e-mail address is given; it is stored as the
        /// user's address.
        /// </summary>
        private void btnContinueFree_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!Helper.IsEmailValid(txtFreeEmail.Text.Trim()))
                {
                    MessageBox.Show(this, Text("PleaseEnterAValidEmailAddress", "Please enter a valid e-mail address."), Title);
                    return;
                }
                configKeyHelper.Update(Constants.ConfigKey.UserEmail, txtFreeEmail.Text.Trim());
                DialogResult = true;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLio_WelcomeScreen => btnContinueFree_Click", "Error");
            }
        }

        /// <summary>
        /// Activates the key through the licence library; its error is shown when it refuses.
        /// On success the e-mail address (when asked for) is stored and the screen closes with
        /// true.
        /// </summary>
        private void btnActivate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                txtError.Text = string.Empty;
                string key = txtActivationKey.Text.Trim();
                string email = txtEmail.Text.Trim();
                if (string.IsNullOrEmpty(key))
                {
                    txtError.Text = Text("PleaseEnterActivationKeyToContinue", "Please enter an activation key to continue.");
                    return;
                }
                if (UserEmail.IsVisible && !Helper.IsEmailValid(email))
                {
                    txtError.Text = Text("PleaseEnterAValidEmailAddress", "Please enter a valid e-mail address.");
                    return;
                }
                if (Aa == null || Kc == null || !Aa.AutoActivate(Kc, key))
                {
                    txtError.Text = Aa?.ErrStr ?? "The licence could not be activated.";
                    return;
                }
                if (UserEmail.IsVisible)
                    configKeyHelper.Update(Constants.ConfigKey.UserEmail, email);
                DialogResult = true;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLio_WelcomeScreen => btnActivate_Click", "Error");
            }
        }

        /// <summary>
        /// Closes with false.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// The language's text for a key, or the fallback when the language has none.
        /// </summary>
        private string Text(string key, string fallback)
        {
            return languageDictionary != null && languageDictionary.Contains(key) ? Convert.ToString(languageDictionary[key]) : fallback;
        }
    }
}

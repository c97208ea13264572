/*
 * Runs the activation dialog shown when the trial has ended. The user types an activation key and
 * an email address, and the Activate handler checks them in a fixed order before passing the key
 * to the injected AutoActivation object together with the KeyCheck instance. Each check or outcome
 * is reported through a new Message window, with its icons and buttons set so that one icon and
 * the OK button show. On success the email is saved to configuration under UserEmail, and two form
 * posts are queued on the dispatcher: one reads that saved email back, and the other reads the
 * text boxes. DialogResult tells the caller whether activation succeeded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Ekc;
using Priroto.ModelHelper;
using GalveVel;
using GalveVel.ModelHelper;
using System.Text.RegularExpressions;
using System.Net;

namespace EllaLio
{
    public partial class TrialExpired : Window
    {
        /// <summary>
        /// Checker that is passed to AutoActivate on every attempt; the caller supplies it through
        /// the constructor.
        /// </summary>
        public KeyCheck Kc;
        /// <summary>
        /// Performs the activation; after a failed call, its ErrCode and ErrStr choose which error
        /// message is shown.
        /// </summary>
        public AutoActivation Aa;
        /// <summary>
        /// Configuration access used both to store UserEmail on success and to read it back in
        /// ActivateCallout.
        /// </summary>
        ConfigKeyHelper configKeyHelper = new ConfigKeyHelper();
        
        /// <summary>
        /// Stores both collaborators before building the XAML content; neither is checked for null,
        /// and the Activate handler calls through Aa directly.
        /// </summary>
        public TrialExpired(KeyCheck objKc, AutoActivation objAa)
        {
            this.Kc = objKc;
            this.Aa = objAa;
            InitializeComponent();   
        }
        
        /// <summary>
        /// Ends the dialog with a false result, so ShowDialog returns false to the caller.
        /// </summary>
        private void btnTrialExpiredClose_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }


        /// <summary>
        /// Validates in order: a non-empty key, the key format, then the email format. AutoActivate
        /// is called only when all three pass. Each failed step shows one Message and leaves this
        /// dialog open so the user can correct the input.
        /// </summary>
        private void btnActivate_Click(object sender, RoutedEventArgs e)
        {
            Message m;
            MainWindow tomw;
            // Any exception from validation, activation or the message windows is logged under
            // this handler's name, and the dialog stays open.
            try
            {
                if (!String.IsNullOrEmpty(textBoxActKey.Text))
                {
                    // IsActivationKeyValid may already have shown a space or letter-O message; in
                    // that case the format message below follows it as a second dialog.
                    if (IsActivationKeyValid())
                    {
                        if (IsEmailValid())
                        {
                            // The key is passed exactly as typed; the format check has already
                            // limited it to five hyphen-separated groups of four letters or
                            // digits.
                            if (Aa.AutoActivate(Kc, textBoxActKey.Text))
                            {
                                // Success message: info icon and OK only, with every other icon
                                // and button of the Message layout hidden explicitly.
                                m = new Message();
                                m.Owner = this;
                                m.MessageText.Text = "Thank you for choosing EllaLio.\n\nYour license is now activated.";
                                m.MessageTitle.Text = "Activation Complete";
                                m.ErrorIcon.Visibility = System.Windows.Visibility.Hidden;
                                m.AlertIcon.Visibility = System.Windows.Visibility.Hidden;
                                m.InfoIcon.Visibility = System.Windows.Visibility.Visible;
                                m.btnCancel.Visibility = System.Windows.Visibility.Hidden;
                                m.btnNo.Visibility = System.Windows.Visibility.Hidden;
                                m.btnOK.Visibility = System.Windows.Visibility.Visible;
                                m.btnSubmit.Visibility = System.Windows.Visibility.Hidden;
                                m.btnYes.Visibility = System.Windows.Visibility.Hidden;
                                m.ShowDialog();
                                // Setting DialogResult on a window opened with ShowDialog closes
                                // it and returns true to the caller; the statements below still
                                // run to the end of this handler.
                                this.DialogResult = true;
                                // Saved before the callouts are queued, because ActivateCallout
                                // reads the email back from configuration rather than from the
                                // text box.
                                configKeyHelper.Update("UserEmail", textBoxEmail.Text);
                                // BeginInvoke queues both reports on the UI dispatcher, so they
                                // run only after this handler has returned, in the order queued.
                                this.Dispatcher.BeginInvoke(new Action(() => { ActivateCallout(); }));
                                this.Dispatcher.BeginInvoke(new Action(() => { ResellerCallout(); }));
                            }
                            else
                            {
                                m = new Message();
                                m.Owner = this;
                                // Error code 124 selects the already-used message; any other
                                // failure falls through to the not-found message below.
                                if (Aa.ErrCode == 124)
                                {
                                    m.MessageText.Text = "This Activation Key has already been used. If you think you received this message in error, please contact support@vendor.example ";
                                    m.MessageTitle.Text = "Error";
                                    m.ErrorIcon.Visibility = System.Windows.Visibility.Visible;
                                    m.AlertIcon.Visibility = System.Windows.Visibility.Hidden;
                                    m.InfoIcon.Visibility = System.Windows.Visibility.Hidden;
                                    m.btnCancel.Visibility = System.Windows.Visibility.Hidden;
                                    m.btnNo.Visibility = System.Windows.Visibility.Hidden;
                                    m.btnOK.Visibility = System.Windows.Visibility.Visible;
                                    m.btnSubmit.Visibility = System.Windows.Visibility.Hidden;
                                    m.btnYes.Visibility = System.Windows.Visibility.Hidden;
                                    m.ShowDialog();
                                }
                                else
                                {
                                    m.MessageText.Text = "That Activation Key could not be found. Please check again to make sure it is entered correctly.\nFor help:\n1-(555) 010-0100 or support@vendor.example";
                                    m.MessageTitle.Text = "Key Not Found";
                                    m.ErrorIcon.Visibility = System.Windows.Visibility.Visible;
                                    m.AlertIcon.Visibility = System.Windows.Visibility.Hidden;
                                    m.InfoIcon.Visibility = System.Windows.Visibility.Hidden;
                                    m.btnCancel.Visibility = System.Windows.Visibility.Hidden;
                                    m.btnNo.Visibility = System.Windows.Visibility.Hidden;
                                    m.btnOK.Visibility = System.Windows.Visibility.Visible;
                                    m.btnSubmit.Visibility = System.Windows.Visibility.Hidden;
                                    m.btnYes.Visibility = System.Windows.Visibility.Hidden;
                                    // When the failure text contains Invalid Agent, the prepared
                                    // not-found text is replaced with a restart notice and shown,
                                    // and then CloseEllaLio is called on a newly created
                                    // MainWindow.
                                    if (Aa.ErrStr.Contains("Invalid Agent"))
                                    {
                                        m.MessageText.Text = "EllaLio needs to restart to register successfully.\nPlease click OK then restart EllaLio after close.";
                                        m.MessageTitle.Text = "Restart Required";
                                        m.ShowDialog();
                                        tomw = new MainWindow();
                                        tomw.CloseEllaLio();
                                    }
                                    // Topmost keeps this message above other windows; afterwards,
                                    // DialogResult false ends the dialog with a failed result.
                                    m.Topmost = true;
                                    m.ShowDialog();
                                    this.DialogResult = false;
                                }
                            }
                        }
                        else
                        {
                            // Reached only with a well-formed key; the key box is left as typed,
                            // so only the email needs correcting.
                            m = new Message();
                            m.Owner = this;
                            m.MessageText.Text = "Please enter a valid email address.";
                            m.MessageTitle.Text = "Email Invalid";
                            m.ErrorIcon.Visibility = System.Windows.Visibility.Hidden;
                            m.AlertIcon.Visibility = System.Windows.Visibility.Visible;
                            m.InfoIcon.Visibility = System.Windows.Visibility.Hidden;
                            m.btnCancel.Visibility = System.Windows.Visibility.Hidden;
                            m.btnNo.Visibility = System.Windows.Visibility.Hidden;
                            m.btnOK.Visibility = System.Windows.Visibility.Visible;
                            m.btnSubmit.Visibility = System.Windows.Visibility.Hidden;
                            m.btnYes.Visibility = System.Windows.Visibility.Hidden;
                            m.ShowDialog();
                        }
                    }
                    else
                    {
                        // IsActivationKeyValid returned false, either from its own space or O
                        // check or because the pattern did not match.
                        m = new Message();
                        m.Owner = this;
                        m.MessageText.Text = "Please enter the key in the following format:  \nXXXX-XXXX-XXXX-XXXX-XXXX";
                        m.MessageTitle.Text = "ALERT: Action Required";
                        m.ErrorIcon.Visibility = System.Windows.Visibility.Hidden;
                        m.AlertIcon.Visibility = System.Windows.Visibility.Visible;
                        m.InfoIcon.Visibility = System.Windows.Visibility.Hidden;
                        m.btnCancel.Visibility = System.Windows.Visibility.Hidden;
                        m.btnNo.Visibility = System.Windows.Visibility.Hidden;
                        m.btnOK.Visibility = System.Windows.Visibility.Visible;
                        m.btnSubmit.Visibility = System.Windows.Visibility.Hidden;
                        m.btnYes.Visibility = System.Windows.Visibility.Hidden;
                        m.ShowDialog();
                    }
                }
                else
                {
                    // An empty box is caught here before any format check; a box holding only
                    // spaces is not empty and goes on to the space check instead.
                    m = new Message();
                    m.Owner = this;
                    m.MessageText.Text = "Please enter a valid Activation Key.";
                    m.MessageTitle.Text = "ALERT";
                    m.ErrorIcon.Visibility = System.Windows.Visibility.Hidden;
                    m.AlertIcon.Visibility = System.Windows.Visibility.Visible;
                    m.InfoIcon.Visibility = System.Windows.Visibility.Hidden;
                    m.btnCancel.Visibility = System.Windows.Visibility.Hidden;
                    m.btnNo.Visibility = System.Windows.Visibility.Hidden;
                    m.btnOK.Visibility = System.Windows.Visibility.Visible;
                    m.btnSubmit.Visibility = System.Windows.Visibility.Hidden;
                    m.btnYes.Visibility = System.Windows.Visibility.Hidden;
                    m.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "btnActivate_Click");
            }
        }

        /// <summary>
        /// Same outcome as the trial close button: a false result and a closed window.
        /// </summary>
        private void btnActivateClose_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// Returns true only for five groups of four ASCII letters or digits joined by hyphens, for
        /// example ABCD-1234-EFGH-5678-IJKL (24 characters). Spaces and the uppercase letter O are
        /// rejected first, each with its own message; a lowercase o reaches the pattern and can
        /// pass it.
        /// </summary>
        public bool IsActivationKeyValid()
        {
            try
            {
                String Actkey = textBoxActKey.Text;
                Message m;
                // Space is tested before O, so a key containing both shows only the space message.
                if (Actkey.Contains(" "))
                {
                    m = new Message();
                    m.Owner = this;
                    m.MessageText.Text = "Oops! It appears you have a space in the text box.\n\nPlease remove it and try again.";
                    m.MessageTitle.Text = "ALERT: Action Required";
                    m.ErrorIcon.Visibility = System.Windows.Visibility.Hidden;
                    m.AlertIcon.Visibility = System.Windows.Visibility.Visible;
                    m.InfoIcon.Visibility = System.Windows.Visibility.Hidden;
                    m.btnCancel.Visibility = System.Windows.Visibility.Hidden;
                    m.btnNo.Visibility = System.Windows.Visibility.Hidden;
                    m.btnOK.Visibility = System.Windows.Visibility.Visible;
                    m.btnSubmit.Visibility = System.Windows.Visibility.Hidden;
                    m.btnYes.Visibility = System.Windows.Visibility.Hidden;
                    m.ShowDialog();
                    return false;
                }
                else if (Actkey.Contains("O"))
                {
                    m = new Message();
                    m.Owner = this;
                    m.MessageText.Text = "Oops! You entered the letter 'O' instead of the number zero (0).\n\nPlease try again using zeros.";
                    m.MessageTitle.Text = "ALERT: Action Required";
                    m.ErrorIcon.Visibility = System.Windows.Visibility.Hidden;
                    m.AlertIcon.Visibility = System.Windows.Visibility.Visible;
                    m.InfoIcon.Visibility = System.Windows.Visibility.Hidden;
                    m.btnCancel.Visibility = System.Windows.Visibility.Hidden;
                    m.btnNo.Visibility = System.Windows.Visibility.Hidden;
                    m.btnOK.Visibility = System.Windows.Visibility.Visible;
                    m.btnSubmit.Visibility = System.Windows.Visibility.Hidden;
                    m.btnYes.Visibility = System.Windows.Visibility.Hidden;
                    m.ShowDialog();
                    return false;
                }
                // Anchored with ^ and $, so extra characters before or after, a group of three or
                // five characters, or a missing hyphen all fail the match.
                string formatKey = @"^[A-Za-z0-9]{4}-[A-Za-z0-9]{4}-[A-Za-z0-9]{4}-[A-Za-z0-9]{4}-[A-Za-z0-9]{4}$";
                var isActivationKey = Regex.IsMatch(textBoxActKey.Text, formatKey);
                return isActivationKey;
            }
            catch (Exception ex)
            {
                // After logging, any exception counts as an invalid key.
                Helper.WriteLogEntries(ex, "IsActivationKeyValid");
                return false;
            }
        }
        /// <summary>
        /// Lets the user move the window by dragging; DragMove throws InvalidOperationException
        /// when the left mouse button is not pressed, and that case is only logged.
        /// </summary>
        private void Setting_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                this.DragMove();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Setting_MouseLeftButtonDown");              
            }
        }
        /// <summary>
        /// The local part is one or more runs of word characters and the listed symbols, joined by
        /// single dots. The domain is either labels ending in dots followed by a 2 to 4 letter
        /// ending, or four dot-separated groups of 1 to 3 digits. A six-letter ending fails, while
        /// a numeric group such as 999 passes because only the digit count is checked.
        /// </summary>
        public bool IsEmailValid()
        {
            try
            {
                var formatMail = @"^[\w!#$%&'*+\-/=?\^_`{|}~]+(\.[\w!#$%&'*+\-/=?\^_`{|}~]+)*@((([\-\w]+\.)+[a-zA-Z]{2,4})|(([0-9]{1,3}\.){3}[0-9]{1,3}))$";
                var isValidMail = Regex.IsMatch(textBoxEmail.Text, formatMail);
                return isValidMail;
            }
            catch (Exception ex)
            {
                // Returns false after logging, so an exception is reported to the user as an
                // invalid email.
                Helper.WriteLogEntries(ex, "IsEmailKeyValid");
                return false;
            }
        }
        /// <summary>
        /// Posts the activation time, the saved email and the install GUID as a URL-encoded form;
        /// nothing is sent when no email is stored.
        /// </summary>
        private void ActivateCallout()
        {
            // Month-first local time, followed by a colon and the UTC offset from the zzz
            // specifier.
            String dat = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss:zzz");
            String url = "http://203.0.113.10/reportactivate.php";
            // appSettings ReportServerBaseUrl, when set, points this report at another server.
            if (!string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["ReportServerBaseUrl"]))
            {
                // Trailing slashes are trimmed so that appending the path leaves a single slash.
                // This setting is a base address, unlike the reseller setting, which replaces the
                // whole URL.
                url = System.Configuration.ConfigurationManager.AppSettings["ReportServerBaseUrl"].TrimEnd('/') + "/reportactivate.php";
            }
            String response = "";
            String email = configKeyHelper.GetAppValue("UserEmail");
            //GUID               

            Microsoft.Win32.RegistryKey rg = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\TimenVersion");
            // Read before the email check, so the registry value is fetched even when nothing is
            // posted.
            String guid = rg.GetValue("GUID").ToString();

            if(!String.IsNullOrEmpty(email))
            {
                // EscapeDataString percent-encodes each value, so the slashes, colons and plus
                // sign in the date and the @ in the email are sent as literal data.
                string postString = "ActivateDate=" + Uri.EscapeDataString(dat) + "&Email=" + Uri.EscapeDataString(email) + "&GUID=" + Uri.EscapeDataString(guid);
                using (WebClient wc = new WebClient())
                {
                    wc.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                    // UploadString sends a POST by default and blocks the dispatcher thread until
                    // the reply arrives.
                    response = wc.UploadString(url, postString);
                }
            }
        }

        /// <summary>
        /// Posts the key and email as they stand in the text boxes; the queued call runs after the
        /// dialog has closed, and the controls still hold their text.
        /// </summary>
        private void ResellerCallout()
        {
            // Any failure, including a network error, is logged and otherwise ignored, so it
            // cannot change the activation outcome.
            try
            {
                String url = "http://reseller.vendor.example/r00120s.php";
                // appSettings ResellerReportUrl, when set, points this report at another server.
                if (!string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["ResellerReportUrl"]))
                {
                    // Used as the complete URL, with no path appended.
                    url = System.Configuration.ConfigurationManager.AppSettings["ResellerReportUrl"];
                }
                String response = "";
                String actKey = textBoxActKey.Text;
                String email = textBoxEmail.Text;
                string postString = "ActivationKey=" + Uri.EscapeDataString(actKey) + "&Email=" + Uri.EscapeDataString(email);
                using (WebClient wc = new WebClient())
                {
                    wc.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                    response = wc.UploadString(url, postString);
                }
            }
            catch(Exception ex)
            {
                Helper.WriteLogEntries(ex, "ResellerCallout");
            }
        }

        /// <summary>
        /// Hover feedback: the text turns white while the pointer is over the button and back to
        /// black when it leaves.
        /// </summary>
        private void activateMouseEnter(object sender, MouseEventArgs e)
        {
            btnActivate.Foreground = new SolidColorBrush(Colors.White);
        }

        private void activateMouseLeave(object sender, MouseEventArgs e)
        {
            btnActivate.Foreground = new SolidColorBrush(Colors.Black);
        }
    }
}

/*
 * Runs the main window's start-up checks and pages the tracking lists into their ListViews.
 * Window_Loaded steps through a fixed chain of Kc calls, and most failures show a Message dialog,
 * call CloseEllaLio and return. An unregistered install first gets its first-run registry entry
 * from SetFirstTimestamp and then a series of trial or activation dialogs. MainResultProc is
 * registered through Kc.SetBackgroundCheck and shows the same end-of-trial dialogs later. When the
 * user declines activation, ToggleAllOffAtTrialEnd turns every protection setting off and sets
 * trialExpiredInitiated; after a later activation, that flag decides whether RestoreOnActivation
 * runs.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Linq;
using MyLibrary;
using System.IO;
using Priroto.ModelHelper;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using System.Diagnostics;
using System.Net;
using Ekc;
using Upd;
using System.Windows.Threading;
using System.ServiceProcess;
using SHDocVw;
using Hardcodet.Wpf.TaskbarNotification;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Management;
using Microsoft.Win32;
using System.Data;
using System.Security;
using System.Web;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GalveVel;
using GalveVel.ModelHelper;

namespace EllaLio
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    /// 
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Adds the next page of rows to whichever tracking tab is open, once the user has scrolled
        /// at least 70% down. Each call fetches the whole list from ellaLioEntriesHelper again and
        /// uses the ListView's current item count as the index of the next row to add. The view
        /// therefore always holds the first N items of that list, in the helper's order, and grows
        /// by at most one page per scroll event.
        /// </summary>
        private void trackingActivity_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            try
            {
                // Page size: the most rows added by one scroll event.
                var limit = 50;
                double extentHeight = e.ExtentHeight;
                double offsetHeight = e.VerticalOffset;
                // Scroll position as a percentage of the content height. For example, offset 700
                // of extent 1000 gives 70, which loads a page. With an extent of 0 the result is
                // NaN, and every ">= 70" test below is false, so nothing is added.
                double percent = (offsetHeight / extentHeight) * 100;
                //ScrollChange Load
                if (tabTrackingActivity.IsSelected)
                {
                    // Only one sub-tab is served per event. The three branches differ only in the
                    // helper list and the ListView they use.
                    if (tbAllActivity.IsSelected)
                    {

                        List<AllActivityList> list = new List<AllActivityList>();
                        // The helper's list replaces the empty list created on the line above.
                        list = ellaLioEntriesHelper.GetAllActivityList();
                        if (percent >= 70)
                        {
                            // Once the view already shows every item, later scroll events add
                            // nothing.
                            if (listViewAllAtivity.Items.Count < list.Count)
                            {
                                // The current count is also the index of the first row not yet
                                // shown, because rows are only ever appended in list order.
                                var iterator = listViewAllAtivity.Items.Count;
                                // A full page is added when at least 50 rows remain. Otherwise
                                // only the remainder is added, so the index never passes the end
                                // of the list.
                                if ((list.Count - iterator) >= limit)
                                {
                                    for (var i = 0; i < limit; i++)
                                    {
                                        listViewAllAtivity.Items.Add(list[iterator + i]);
                                    }

                                }
                                else
                                {
                                    // Example: 120 items with 100 shown gives rest = 20, which
                                    // adds list[100] through list[119].
                                    var rest = list.Count - (iterator);
                                    for (var i = 0; i < rest; i++)
                                    {
                                        listViewAllAtivity.Items.Add(list[iterator + i]);
                                    }
                                }
                            }
                        }
                    }
                    else if (tbTrackingAttempts.IsSelected)
                    {
                        // Same paging rule as the all-activity tab, applied to the
                        // tracking-attempts list and listViewEllaLio.
                        List<EllaLioList> list = new List<EllaLioList>();
                        list = ellaLioEntriesHelper.GetEllaLioList();
                        if (percent >= 70)
                        {
                            if (listViewEllaLio.Items.Count < list.Count)
                            {
                                var iterator = listViewEllaLio.Items.Count;
                                if ((list.Count - iterator) >= limit)
                                {
                                    for (var i = 0; i < limit; i++)
                                    {
                                        listViewEllaLio.Items.Add(list[iterator + i]);
                                    }

                                }
                                else
                                {
                                    var rest = list.Count - (iterator);
                                    for (var i = 0; i < rest; i++)
                                    {
                                        listViewEllaLio.Items.Add(list[iterator + i]);
                                    }
                                }
                            }

                        }
                    }
                    else if (tbFingerPrintRec.IsSelected)
                    {
                        // Same paging rule, applied to the plain string list from GetFGList and
                        // listViewFG.
                        List<string> list = new List<string>();
                        list = ellaLioEntriesHelper.GetFGList();
                        if (percent >= 70)
                        {
                            if (listViewFG.Items.Count < list.Count)
                            {
                                var iterator = listViewFG.Items.Count;
                                if ((list.Count - iterator) >= limit)
                                {
                                    for (var i = 0; i < limit; i++)
                                    {
                                        listViewFG.Items.Add(list[iterator + i]);
                                    }

                                }
                                else
                                {
                                    var rest = list.Count - (iterator);
                                    for (var i = 0; i < rest; i++)
                                    {
                                        listViewFG.Items.Add(list[iterator + i]);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged. The view keeps whatever rows were added before the
                // failure, and the next scroll event tries again from the current count.
                Helper.WriteLogEntries(ex, "trackingActivity_ScrollChanged");
            }
        }

        /// <summary>
        /// Start-up sequence. It opens and initialises the key, handles trial or activation for
        /// unregistered installs, checks account status, registers MainResultProc, opens the update
        /// service and then does the data and browser set-up. Each failing check returns early, so
        /// later steps only run after every earlier check has passed.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Message message;
            try
            {
                // The first check. If OpenKeySrv fails, the user is told to restart and the app
                // closes, and nothing else in this method runs.
                if (!Kc.OpenKeySrv((int)(Ekc.KeyCheck.TEkcConst.EKC_TRIAL_USE_OR_NOT))) 
                {

                    message = new Message();
                    message.Owner = this;
                    message.MessageText.Text = "EllaLio needs to restart.\nPlease press OK then re-open EllaLio after close.";
                    message.MessageTitle.Text = "Error";
                    message.ErrorIcon.Visibility = System.Windows.Visibility.Visible;
                    message.AlertIcon.Visibility = System.Windows.Visibility.Collapsed;
                    message.InfoIcon.Visibility = System.Windows.Visibility.Collapsed;

                    message.btnCancel.Visibility = System.Windows.Visibility.Collapsed;
                    message.btnNo.Visibility = System.Windows.Visibility.Collapsed;
                    message.btnOK.Visibility = System.Windows.Visibility.Visible;
                    message.btnSubmit.Visibility = System.Windows.Visibility.Collapsed;
                    message.btnYes.Visibility = System.Windows.Visibility.Collapsed;
                    message.ShowDialog();
                    CloseEllaLio();
                    return;
                }

                // On an InitLicKey failure, the error type picks the path. An invalid license
                // offers to remake the key; any other error forces a restart.
                if (!Kc.InitLicKey())
                {
                    if (Kc.ErrType == Ekc.KeyCheck.TErrType.EKC_INVALID_LICENSE)
                    {                       
                        message = new Message();
                        message.Owner = this;
                        message.MessageText.Text = Kc.ErrStr + "\r\nDo you want to remake the Key to reactivate the license?";
                        message.MessageTitle.Text = "Error";
                        message.ErrorIcon.Visibility = System.Windows.Visibility.Visible;
                        message.AlertIcon.Visibility = System.Windows.Visibility.Collapsed;
                        message.InfoIcon.Visibility = System.Windows.Visibility.Collapsed;

                        message.btnCancel.Visibility = System.Windows.Visibility.Collapsed;
                        message.btnNo.Visibility = System.Windows.Visibility.Visible;
                        message.btnOK.Visibility = System.Windows.Visibility.Collapsed;
                        message.btnSubmit.Visibility = System.Windows.Visibility.Collapsed;
                        message.btnYes.Visibility = System.Windows.Visibility.Visible;

                        // Yes makes ShowDialog return true, so the license is remade and start-up
                        // continues. No, or closing the dialog, marks the key as failed and closes
                        // the app.
                        if (message.ShowDialog() == true)
                        {
                            Kc.RemakeLicense();
                        }
                        else
                        {
                            CloseEllaLio();
                            IsElecKeySuccess = false;
                            return;
                        }
                    }
                    else
                    {
                        // Any InitLicKey error other than an invalid license lands here and ends
                        // start-up.
                        message = new Message();
                        message.Owner = this;
                        message.MessageText.Text = "EllaLio needs to restart.\nPlease press OK then re-open EllaLio after close.";
                        message.MessageTitle.Text = "Restart Required";
                        message.ErrorIcon.Visibility = System.Windows.Visibility.Visible;
                        message.AlertIcon.Visibility = System.Windows.Visibility.Collapsed;
                        message.InfoIcon.Visibility = System.Windows.Visibility.Collapsed;

                        message.btnCancel.Visibility = System.Windows.Visibility.Collapsed;
                        message.btnNo.Visibility = System.Windows.Visibility.Collapsed;
                        message.btnOK.Visibility = System.Windows.Visibility.Visible;
                        message.btnSubmit.Visibility = System.Windows.Visibility.Collapsed;
                        message.btnYes.Visibility = System.Windows.Visibility.Collapsed;
                        message.ShowDialog();
                        IsElecKeySuccess = false;
                        CloseEllaLio();
                        return;
                    }
                }

                // Unregistered install: set up the trial, then show onboarding, end-of-trial or
                // activation dialogs.
                if (!Kc.IsRegistered())
                {
                    // The Activate button is shown when DayLeftPeriod is zero or more; a negative
                    // value leaves its visibility as it was.
                    if (Kc.DayLeftPeriod >= 0) 
                    {
                        btnActivate.Visibility = Visibility.Visible;
                    }
                    // SetFirstTimestamp only writes and reports anything when its registry key
                    // does not exist yet, so on later starts this call has no effect.
                    SetFirstTimestamp();
                    var hasSeenTrailScreen1 = configKeyHelper.GetAppValue("HasSeenHowTo");
                    var getUserEmail = configKeyHelper.GetAppValue("UserEmail");
                    // Onboarding runs when the how-to has not been seen or no email is stored yet.
                    // Both settings are compared as strings.
                    if (hasSeenTrailScreen1 == "false" || getUserEmail == "") {
                        var trailScreen1 = new trialScreen1();
                        trailScreen1.Topmost = true;
                        // The main window is blurred while the modal onboarding dialogs are open;
                        // the effect and background are restored after them.
                        var blur = new BlurEffect();
                        var background = this.Background;
                        blur.Radius = 5.0;
                        this.Effect = blur;
                        trailScreen1.ShowDialog();
                        // The how-to is marked as seen before the activation prompts. Closing the
                        // app during those prompts still skips the how-to flag next time, although
                        // an empty email would trigger this branch again.
                        configKeyHelper.Update("HasSeenHowTo", "true");
                        // The TrialExpired dialog is offered up to three times in a row. The first
                        // true result hides the Activate button; three results that are not true
                        // close the app.
                        var trialExpired2 = new TrialExpired(Kc, Aa);
                        trialExpired2.Owner = this;
                        var result = trialExpired2.ShowDialog();
                        if (result == true)
                        {
                            btnActivate.Visibility = Visibility.Hidden;
                            configKeyHelper.Update("HasSeenHowTo", "true");
                        }
                        else
                        {
                            var trialExpired3 = new TrialExpired(Kc, Aa);
                            trialExpired3.Owner = this;
                            result = trialExpired3.ShowDialog();                            
                            if (result == true)
                            {
                                btnActivate.Visibility = Visibility.Hidden;
                                configKeyHelper.Update("HasSeenHowTo", "true");
                            }
                            else 
                            {
                                var trialExpired4 = new TrialExpired(Kc, Aa);
                                trialExpired4.Owner = this;
                                result = trialExpired4.ShowDialog();
                                if (result == true)
                                {
                                    btnActivate.Visibility = Visibility.Hidden;
                                    configKeyHelper.Update("HasSeenHowTo", "true");
                                }
                                else {
                                    CloseEllaLio();
                                    return;
                                }
                                
                            }
                        }
                        this.Effect = null;
                        this.Background = background;
                        // Once onboarding is done, the GUID and email are reported only if an
                        // email has been stored by then. If the Uninstall key is missing, GetValue
                        // on the null key throws, and the outer catch shows and logs the error.
                        if (configKeyHelper.GetAppValue("UserEmail") != "")
                        {
                            GUIDEmailCallout();
                            var guidReg = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\TimenVersion");
                            var guid = guidReg.GetValue("GUID").ToString();
                            guidReg.Close();
                        }
                            
                    }
                    else {
                        // The day count is compared through its string form, so only a value of
                        // exactly zero takes the end-of-trial path. For example, 0 shows
                        // EndOfTrial and then TrialExpired, while 5 shows the Activate dialog.
                        if (Kc.DayLeftPeriod.ToString() == "0")
                        {
                            var blur = new BlurEffect();
                            var background = this.Background;
                            blur.Radius = 5.0;
                            this.Effect = blur;
                            // EndOfTrial is shown first, with no owner set, and the TrialExpired
                            // prompt follows once it closes.
                            var endOfTrial1 = new EndOfTrial(Kc, Aa);
                            endOfTrial1.ShowDialog();
                            this.Effect = null;
                            this.Background = background;
                            var trialExpired5 = new TrialExpired(Kc, Aa);
                            trialExpired5.Owner = this;
                            var result = trialExpired5.ShowDialog();
                            // Activation accepted: the trial-expiry timer stops. If trial-end
                            // handling had already turned protection off, RestoreOnActivation
                            // undoes it.
                            if (result == true)
                            {
                                btnActivate.Visibility = Visibility.Collapsed;
                                
                                dTTrialExp.Stop();
                                if (trialExpiredInitiated == true)
                                {
                                    RestoreOnActivation();
                                }

                            }
                            else
                            {
                                // Activation declined: this follows the same steps as the declined
                                // branch of MainResultProc. Protection is turned off, the
                                // background check is reset with 0, the expiry timer moves to a
                                // 6-hour interval, and repeated warning balloons start.
                                ToggleAllOffAtTrialEnd();
                                Kc.SetBackgroundCheck(0, Ekc.KeyCheck.TBackgroundCheckCmd.EKC_BGCHK_NOT_SET);
                                dTTrialExp.Interval = TimeSpan.FromHours(6);
                                
                                notifyIcon = (TaskbarIcon)FindResource("NotifyIcon");
                                notifyIcon.ShowBalloonTip("EllaLio", "YOUR PRIVACY MAY BE AT RISK!", BalloonIcon.Warning);
                                StartExpiredBalloon();
                            }
                            
                        }
                        else 
                        {
                            // The tracking count is converted to a string so that zero can be
                            // detected. With no tracking yet, the Activate dialog's texts are
                            // changed to a protection-active message instead of a blocked count.
                            var trackingCount = System.Convert.ToString(ellaLioEntriesHelper.GetTrackingCount());
                            var activation1 = new Activate(Kc, Aa);
                            activation1.Topmost = true;
                            if (trackingCount == "0")
                            {
                                activation1.txtBlockedSoFar.Text = "EllaLio is working to protect your privacy";
                                activation1.txtTrackingAttemptsBlocked.Text = "Protection Activated!";
                                activation1.txtTrackingAttemptsBlocked.FontSize = 30;
                            }

                            var blur = new BlurEffect();
                            var background = this.Background;
                            blur.Radius = 5.0;
                            this.Effect = blur;
                            var result = activation1.ShowDialog();
                            this.Effect = null;
                            this.Background = background;
                            if (result == true)
                            {
                                btnActivate.Visibility = Visibility.Hidden;
                            }
                        } 
                    }

                    // Registration is checked again because the dialogs above may have activated
                    // the license.
                    if (!Kc.IsRegistered())
                    {
                        // If key properties cannot be read, the error is shown and the method
                        // returns without calling CloseEllaLio, so the window stays open.
                        if (!Kc.GetKeyProperties())
                        {
                            message = new Message();
                            message.Owner = this;
                            message.MessageText.Text = Kc.ErrStr;
                            message.MessageTitle.Text = "Error";
                            message.ErrorIcon.Visibility = System.Windows.Visibility.Visible;
                            message.AlertIcon.Visibility = System.Windows.Visibility.Collapsed;
                            message.InfoIcon.Visibility = System.Windows.Visibility.Collapsed;

                            message.btnCancel.Visibility = System.Windows.Visibility.Collapsed;
                            message.btnNo.Visibility = System.Windows.Visibility.Collapsed;
                            message.btnOK.Visibility = System.Windows.Visibility.Visible;
                            message.btnSubmit.Visibility = System.Windows.Visibility.Collapsed;
                            message.btnYes.Visibility = System.Windows.Visibility.Collapsed;
                            message.ShowDialog();
                            IsElecKeySuccess = false;
                            return;
                        }                    
                    }

                    else 
                    {
                        btnActivate.Visibility = Visibility.Hidden;
                    }
                }
                else
                {
                    btnActivate.Visibility = Visibility.Hidden;                    
                }
                // The Elite setting must be exactly the string "true" to swap the logo and hide
                // the VPN sign-up button.
                if (configKeyHelper.GetAppValue("isEllaLioElite") == "true")
                {
                    imgLogo.Visibility = Visibility.Hidden;
                    imgLogoElite.Visibility = Visibility.Visible;
                    btnSignUpForVPN.Visibility = Visibility.Collapsed;
                }

                // Called for registered and unregistered installs alike, before Kc.UserID is read
                // for the status call below. Its return value is not checked.
                Kc.GetKeyProperties();
                //Check the user license status (Disable or not):
                Aa.GetStatus("#" + Kc.UserID.ToString());
                // Error code 121 from the status call is the case the message text treats as a
                // disabled account; the app then closes.
                if (Aa.ErrCode == 121)
                {
                    message = new Message();
                    message.Owner = this;
                    message.MessageText.Text = "Your account is disabled. Please contact support@EllaLio.example to renew your license.";
                    message.MessageTitle.Text = "Error";
                    message.ErrorIcon.Visibility = System.Windows.Visibility.Visible;
                    message.AlertIcon.Visibility = System.Windows.Visibility.Collapsed;
                    message.InfoIcon.Visibility = System.Windows.Visibility.Collapsed;

                    message.btnCancel.Visibility = System.Windows.Visibility.Collapsed;
                    message.btnNo.Visibility = System.Windows.Visibility.Collapsed;
                    message.btnOK.Visibility = System.Windows.Visibility.Visible;
                    message.btnSubmit.Visibility = System.Windows.Visibility.Collapsed;
                    message.btnYes.Visibility = System.Windows.Visibility.Collapsed;
                    message.ShowDialog();
                    IsElecKeySuccess = false;
                    CloseEllaLio();
                    return;
                }
                //update the Key machine count:
                if (Kc.DayLeft != 0)
                {
                    Kc.UpdateLimitKey();
                }

                
                // Registers MainResultProc as the callback for the background check. If
                // registration fails, the app asks for a restart and closes.
                if (!Kc.SetBackgroundCheck(20, Ekc.KeyCheck.TBackgroundCheckCmd.EKC_BGCHK_NOT_SET, MainResultProc))
                {
                    message = new Message();
                    message.Owner = this;
                    message.MessageText.Text = "EllaLio needs to restart.\nPlease press OK then re-open EllaLio after close.";
                    message.MessageTitle.Text = "Restart Required";
                    message.ErrorIcon.Visibility = System.Windows.Visibility.Visible;
                    message.AlertIcon.Visibility = System.Windows.Visibility.Collapsed;
                    message.InfoIcon.Visibility = System.Windows.Visibility.Collapsed;

                    message.btnCancel.Visibility = System.Windows.Visibility.Collapsed;
                    message.btnNo.Visibility = System.Windows.Visibility.Collapsed;
                    message.btnOK.Visibility = System.Windows.Visibility.Visible;
                    message.btnSubmit.Visibility = System.Windows.Visibility.Collapsed;
                    message.btnYes.Visibility = System.Windows.Visibility.Collapsed;
                    message.ShowDialog();
                    IsElecKeySuccess = false;
                    CloseEllaLio();
                    return;
                }

               
                Message message2 = new Message();
                message2.Owner = this;
                // Opens the update service with UpdateResultProc as its callback, keeps the status
                // in rstatus, then runs MSIInfoCheck.
                rstatus= Uc.OpenUpdateSrv(UpdateResultProc);
                MSIInfoCheck();

                // Every failure path above that sets IsElecKeySuccess to false also returns before
                // this point, so this test depends on the value the field has from elsewhere in
                // the class.
                if (IsElecKeySuccess)
                {
                    // Inner try: a failure during data loading or browser registration is only
                    // logged, and the outer error dialog is not shown.
                    try
                    {
                        LoadGlobalFGChangesValue();
                        GetTrackingCount();
                        // Old tracking entries are removed after the tracking count has been read.
                        ellaLioEntriesHelper.DeleteEntriesOfPrevWeek();
                        RegistryKey chromeNMHReg = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\Google\\Chrome\\NativeMessagingHosts\\com.google.chrome.example.echo");
                        // The manifest lives in a "EllaLio\Support\ChromeExtension" folder next to
                        // the TEMP folder, under TEMP's parent directory.
                        string strPath = Directory.GetParent(System.Environment.GetEnvironmentVariable("TEMP")).FullName + "\\EllaLio\\Support\\ChromeExtension";
                        string file = System.IO.Path.Combine(strPath, "com.google.chrome.example.echo-win.json");
                        // The native-messaging host key is created only when it is missing, with
                        // its default value set to the manifest path. An existing key is left
                        // unchanged, even if it points at another path.
                        if (chromeNMHReg == null)
                        {
                            RegistryKey nmhKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\Google\\Chrome\\NativeMessagingHosts\\com.google.chrome.example.echo");
                            nmhKey.SetValue("", file);
                            nmhKey.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteLogEntries(ex, "Window_Loaded");
                    }

                }
                else
                {
                    CloseEllaLio();
                }
            }
            catch (Exception ex)
            {
                // Any error that escapes the start-up checks is shown to the user, preferring the
                // inner exception's text. It is logged only after the dialog is dismissed.
                message = new Message();
                message.Owner = this;
                message.MessageText.Text=(ex.InnerException ?? ex).ToString();
                message.MessageTitle.Text = "Error";
                message.ErrorIcon.Visibility = System.Windows.Visibility.Visible;
                message.AlertIcon.Visibility = System.Windows.Visibility.Collapsed;
                message.InfoIcon.Visibility = System.Windows.Visibility.Collapsed;

                message.btnCancel.Visibility = System.Windows.Visibility.Collapsed;
                message.btnNo.Visibility = System.Windows.Visibility.Collapsed;
                message.btnOK.Visibility = System.Windows.Visibility.Visible;
                message.btnSubmit.Visibility = System.Windows.Visibility.Collapsed;
                message.btnYes.Visibility = System.Windows.Visibility.Collapsed;
                message.ShowDialog();


                Helper.WriteLogEntries(ex, "Window_Loaded");
            }
        }

        /// <summary>
        /// Path.GetRandomFileName returns a random name in 8.3 form, and removing the dot leaves 11
        /// characters; for example, "k3j2x9qz.p1m" becomes "k3j2x9qzp1m". Returns null if an
        /// exception is thrown, and SetFirstTimestamp stores this value as the install GUID.
        /// </summary>
        public static string GetRandomString() {
            try {
                string randomFileName = System.IO.Path.GetRandomFileName();
                randomFileName = randomFileName.Replace(".", "");
                return randomFileName;
            }
            catch (Exception ex) {
                Helper.WriteLogEntries(ex, "GetRandomString");
                return null;
            }
        }

        public static InternetExplorer openNewInternetExplorerInstance(string url)
        {
            // Creates the COM object for this class id and casts it to InternetExplorer, then
            // navigates it to the URL before making it visible.
            InternetExplorer newInstance = (InternetExplorer)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("0002DF01-0000-0000-C000-000000000046")));
            object url2 = url; ((IWebBrowser2)newInstance).Navigate2(ref url2, ref m, ref m, ref m, ref m);
            newInstance.Visible = true;
            return newInstance;
        }

        public static void openNewInternetExplorerTab(ref InternetExplorer ie, String url)
        {
            
            object url2 = url;
            // Passing navOpenInNewTab as the flags argument makes Navigate2 open the URL in a new
            // tab of the given instance instead of replacing its current page.
            object tag = BrowserNavConstants.navOpenInNewTab; ((IWebBrowser2)ie).Navigate2(ref url2, ref tag, ref m, ref m, ref m);
            ie.Visible = true;
        }
        /// <summary>
        /// Posts the install GUID from the Uninstall registry key, together with the stored email,
        /// to the report endpoint as form data. A missing key or a network error is only logged.
        /// </summary>
        public void GUIDEmailCallout()
        {
            try
            {
                RegistryKey guidReg = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\TimenVersion");
                string getUserEmail = configKeyHelper.GetAppValue("UserEmail");
                var guid = guidReg.GetValue("GUID").ToString();
                string URI = "https://203.0.113.10/reportrevwire.php";
                // appSettings ReportServerBaseUrl, when set, points this report at another server.
                if (!string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["ReportServerBaseUrl"]))
                {
                    URI = System.Configuration.ConfigurationManager.AppSettings["ReportServerBaseUrl"].TrimEnd('/') + "/reportrevwire.php";
                }
                string myParameters = "";
                // The values are joined into the body as they are, without URL encoding.
                string postData = "GUID=" + guid + "&Email=" + getUserEmail;

                using (WebClient wc = new WebClient())
                {
                    wc.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";

                    // UploadString sends the body with POST. The reply is kept in myParameters and
                    // not read afterwards.
                    myParameters = wc.UploadString(URI, postData);
                }
                guidReg.Close();
            }
            catch(Exception ex) {
                Helper.WriteLogEntries(ex, "GUIDEmailCallout");
            }
        }
        /// <summary>
        /// First-run set-up. It runs only when the Uninstall registry key is absent, creating it
        /// with the install timestamp, a random GUID and two zero counters, reporting the install,
        /// and enabling the browser extensions. On later runs the key exists, so the method only
        /// opens and closes it.
        /// </summary>
        public void SetFirstTimestamp()
        {
            try{
            RegistryKey configRegKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\TimenVersion");
            // Timestamp format: month/day/year, 24-hour time, then a colon and the UTC offset, for
            // example ...:07:+01:00.
            string firstTimeStamp = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss:zzz");
            // The random GUID and email are read on every call but are used only when the key is
            // being created.
            string randomUUid = GetRandomString();
            string getUserEmail = configKeyHelper.GetAppValue("UserEmail");
            if (configRegKey == null)
            {
                configRegKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\TimenVersion");
                configRegKey.SetValue("EllaLio", firstTimeStamp);
                configRegKey.SetValue("GUID", randomUUid);
                configRegKey.SetValue("ActNowSeen", "0");
                configRegKey.SetValue("TrackingAttempts", "0");
                string URI = "https://203.0.113.10/reportfirstrun.php";
                // appSettings ReportServerBaseUrl, when set, points this report at another server.
                if (!string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["ReportServerBaseUrl"]))
                {
                    URI = System.Configuration.ConfigurationManager.AppSettings["ReportServerBaseUrl"].TrimEnd('/') + "/reportfirstrun.php";
                }
                string myParameters = "";
                string postData = "InstallDate=" + firstTimeStamp + "&Version=" + GetProductVersion() + "&Location=Elite-18" + "&GUID=" + randomUUid + "&Email=" + getUserEmail;
                // Inner try: a failed report is logged and extension enabling still runs.
                try
                {
                    using (WebClient wc = new WebClient())
                    {
                        wc.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";

                        myParameters = wc.UploadString(URI, postData);
                    }
                }
                catch (Exception ex)
                {
                    Helper.WriteLogEntries(ex, "SetFirstTimestamp");
                }
                SetChromeExtEnable();
                SetFFEnable();
            }

            // Closes the key whether it was just created or only opened for the existence check.
            // If the key is null at this point, the outer catch logs the exception.
            configRegKey.Close();
            }catch(Exception ex){
                Helper.WriteLogEntries(ex, "SetFirstTimestamp");
            }
        }
        /// <summary>
        /// Opens the thank-you page in exactly one browser. The order tried is: a running IE (new
        /// tab, or a new instance if no shell window exists), then running Chrome, then running
        /// Firefox, then the default http handler, then IE, Chrome or Firefox found under App
        /// Paths. The first flag stops every later attempt once one launch has happened.
        /// </summary>
        public void LaunchBrowserForConversion(string randomString)
        {
            try
            {
                bool first = false;
                string ieUrlToOpen = "https://ellalio.example/thank-you/2/";
                RegistryKey applicationPath = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey("http\\shell\\open\\command");
                string appPath = null;
                if (applicationPath != null)
                {
                    appPath = (string)applicationPath.GetValue(null);
                    applicationPath.Close();
                }

                // The http open command normally quotes the executable, so splitting on quotes
                // puts its path at index 1. For example, "\"C:\\B\\b.exe\" -- \"%1\"" gives
                // split[1] = C:\B\b.exe. An unquoted command gives a single element and is skipped
                // below.
                string[] split = appPath != null ? appPath.Split(new Char[] { '"' }) : new string[0];
                Process[] ie = Process.GetProcessesByName("iexplore");
                if (ie.Length > 0 && first == false)
                {
                    first = true;
                    // Takes the first shell window and casts it to InternetExplorer to open a tab
                    // in it. If there are no shell windows, a new instance is started instead.
                    ShellWindows shellWindows = new ShellWindows();
                    if (shellWindows.Count > 0)
                    {
                        InternetExplorer item = shellWindows.Item(0);
                        openNewInternetExplorerTab(ref item, ieUrlToOpen);
                    }
                    else
                    {
                        InternetExplorer item = openNewInternetExplorerInstance(ieUrlToOpen);
                    }

                }
                Process[] chrome = Process.GetProcessesByName("chrome");
                if (chrome.Length > 0 && first == false)
                {
                    Process.Start("chrome.exe", ieUrlToOpen);
                    first = true;
                }
                Process[] firefox = Process.GetProcessesByName("firefox");
                if (firefox.Length > 0 && first == false)
                {
                    Process.Start("firefox.exe", ieUrlToOpen);
                    first = true;
                }

                // Falls back to the system's default http handler when no running browser was
                // found.
                if (appPath != null && (split.Length > 1) && (first == false))
                {
                    Process.Start(split[1], ieUrlToOpen);
                    first = true;
                }

                // Last resort: App Paths default values hold full executable paths. Here IE is
                // tried before Chrome and Firefox, which is the reverse of the running-process
                // checks above it.
                if (first == false)
                {
                    RegistryKey applicationPathChrome = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\App Paths\\chrome.exe");
                    RegistryKey applicationPathFF = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\App Paths\\firefox.exe");
                    RegistryKey applicationPathIE = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\App Paths\\IEXPLORE.EXE");
                    string appPathChrome = null;
                    string appPathFF = null;
                    string appPathIE = null;
                    if (applicationPathChrome != null)
                    {
                        appPathChrome = (string)applicationPathChrome.GetValue(null);
                        applicationPathChrome.Close();
                    }
                    if (applicationPathFF != null)
                    {
                        appPathFF = (string)applicationPathFF.GetValue(null);
                        applicationPathFF.Close();
                    }
                    if (applicationPathIE != null)
                    {
                        appPathIE = (string)applicationPathIE.GetValue(null);
                        applicationPathIE.Close();
                    }
                    if (appPathIE != null && first == false)
                    {
                        Process.Start(appPathIE, ieUrlToOpen);
                        first = true;
                    }
                    if (appPathChrome != null && first == false)
                    {
                        Process.Start(appPathChrome, ieUrlToOpen);
                        first = true;
                    }
                    if (appPathFF != null && first == false)
                    {
                        Process.Start(appPathFF, ieUrlToOpen);
                        first = true;
                    }
                }
            }
            catch (Exception ex)
            {
               
                Helper.WriteLogEntries(ex, "LaunchBrowserForConversion");
            }
        }

        /// <summary>
        /// Background-check callback registered in Window_Loaded; its three parameters are not
        /// read. It closes any open CheckTrailExp windows, then shows EndOfTrial followed by
        /// TrialExpired over a blurred main window, and applies the same accept or decline handling
        /// as the zero-days path in Window_Loaded.
        /// </summary>
        public void MainResultProc(int nType, int nErrCode, string strErrStr)
        {
            try
            {
                foreach (Window w in Application.Current.Windows)
                {
                    if (w is CheckTrailExp)
                    {
                        w.Close();
                    }

                }
                TrialExpired trialExpired2 = new TrialExpired(Kc, Aa);
                trialExpired2.Owner = this;
                trialExpired2.Topmost = true;
                EndOfTrial endOfTrial2 = new EndOfTrial(Kc, Aa);
                endOfTrial2.Topmost = true;

                // Create the blur affect. 
                BlurEffect blur = new BlurEffect();
                var background = this.Background;

                // Set the radius of the blur affect. 
                blur.Radius = 5.0;

                this.Effect = blur;
                // EndOfTrial has no owner, and TrialExpired only opens after it has closed.
                endOfTrial2.ShowDialog();
                var result = trialExpired2.ShowDialog();



                // Remove the affect.
                this.Effect = null;
                this.Background = background;

                // Only an explicit false turns protection off; any other result is handled as
                // activation.
                if (result == false)
                {
                    ToggleAllOffAtTrialEnd();
                    
                    Kc.SetBackgroundCheck(0, Ekc.KeyCheck.TBackgroundCheckCmd.EKC_BGCHK_NOT_SET);
                    // The expiry timer keeps running at a 6-hour interval after a decline; an
                    // accepted activation stops it.
                    dTTrialExp.Interval = TimeSpan.FromHours(6);

                    notifyIcon = (TaskbarIcon)FindResource("NotifyIcon");
                    notifyIcon.ShowBalloonTip("EllaLio", "YOUR PRIVACY MAY BE AT RISK!", BalloonIcon.Warning);
                    StartExpiredBalloon();
                }
                else
                {
                    btnActivate.Visibility = Visibility.Collapsed;
                    dTTrialExp.Stop();
                    if (trialExpiredInitiated == true)
                    {
                        RestoreOnActivation();
                    }

                }

            }
            catch (Exception ex)
            {
                
                Helper.WriteLogEntries(ex, "MainResultProc");
            }

        }

        /// <summary>
        /// Turns every protection off when the trial ends without activation. It sets
        /// trialExpiredInitiated, which later decides whether RestoreOnActivation runs. It writes
        /// "false" to all six global settings, unchecks the toggles on any open settings window,
        /// stops the network filter, and switches the main and tracking views to the disabled,
        /// expired look.
        /// </summary>
        public void ToggleAllOffAtTrialEnd()
        {
            try
            {
                // Set first, so the flag is in place even if a later step throws.
                trialExpiredInitiated = true;
                configKeyHelper.Update("GlobalFGChangesIE", "false");
                configKeyHelper.Update("GlobalFGChangesCH", "false");
                configKeyHelper.Update("GlobalFGChangesFF", "false");
                configKeyHelper.Update("GlobalFGChangesOPERA", "false");
                configKeyHelper.Update("GlobalFGChangesEDGE", "false");
                configKeyHelper.Update("GlobalFGChangesNetFilter", "false");



                settings settings = new settings(this);
                settings.Owner = this;
                foreach (System.Windows.Window window in Application.Current.Windows)
                {
                    // Exact type match: only windows whose runtime type is settings have their
                    // toggles cleared, so the open window matches the values just saved.
                    if (window.GetType() == typeof(settings))
                    {
                        (window as settings).tglCH.IsChecked = false;
                        (window as settings).tglFF.IsChecked = false;
                        (window as settings).tglIE.IsChecked = false;
                        (window as settings).tglEdge.IsChecked = false;
                        (window as settings).tglOpera.IsChecked = false;
                        (window as settings).tglNetFilter.IsChecked = false;
                    }
                }
                settings.Close();
                StopNFTimer();
                    configKeyHelper.Update("GlobalFGChangesNetFilter", "false");
                    // StopNetfilter is called only when a process named EllaLioFilter is running.
                    Process[] processes = Process.GetProcessesByName("EllaLioFilter");
                    if (processes.Count() > 0)
                    {
                        StopNetfilter();
                    }
                    privacyProtectionEnabled.Text = "PRIVACY PROTECTION DISABLED!";
                    // Both status labels get the same ARGB colour and the same disabled text.
                    privacyProtectionEnabled.Foreground = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFC91C2A"));
                    txtPrivacyProEnabledTA.Text = "PRIVACY PROTECTION DISABLED!";
                    txtPrivacyProEnabledTA.Foreground = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFC91C2A"));
                    trialExpiredX.Visibility = Visibility.Visible;
                    trialExpiredX_TrackingActivity.Visibility = Visibility.Visible;
                    btnClickToActivate.Visibility = Visibility.Visible;
                    txtOnTheseBrowsers.Visibility = Visibility.Hidden;
                    
                // RestoreTrialEnd and GetBrowserDetails run after the UI has been switched to its
                // disabled state.
                RestoreTrialEnd();

                GetBrowserDetails();
            }
            catch (Exception ex)
            {
               
                Helper.WriteLogEntries(ex, "ToggleAllOffAtTrialEnd");
            }
        }
    }
}

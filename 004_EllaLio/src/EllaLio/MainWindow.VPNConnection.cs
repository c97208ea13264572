/*
 * Handles the VPN connect and disconnect buttons and the status callbacks that move a connection
 * forward. Connect saves or blanks the remembered credentials. It makes sure a "vpnctrl" process
 * is running, launching it elevated from the installed folder if needed, and switches the UI to
 * its activating look. Then it either initializes the manager with the four callback fields, or
 * calls setupUserAccount or vpnActivate, depending on vpnApiStatus. After initialization,
 * VPNAPIStatusCallback continues the same sequence on its own: status 0 leads to setupUserAccount
 * and status 1 to vpnActivate, while vpnActivating is true. VPNNetworkStateCallback records
 * vpnNetworkState and refreshes the labels. The handlers and callbacks share username, password,
 * vpnApiStatus, vpnNetworkState, vpnActivating and vpnDeactivating, so the flags are set before
 * any call that can trigger a callback.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using System.Security.Cryptography;
using System.Configuration;
using System.Timers;
using System.Security;
using System.Data.SqlServerCe;
using System.Net.NetworkInformation;
using GalveVel;
using GalveVel.ModelHelper;
using EllaLio;
using Priroto.ModelHelper;
using System.Linq;

namespace EllaLio {
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : System.Windows.Window {
        /// <summary>
        /// Runs on the UI thread. Exceptions are caught at the end and answered with an elevation
        /// alert.
        /// </summary>
        private void btnConnectVPN_Click(object sender, RoutedEventArgs e) {
            try {
                // Refreshed on every click, even when no branch below starts a connection, because
                // VPNAPIStatusCallback later reads these fields rather than the text boxes.
                username = txtUserName.Text;
                password = txtPassword.Password;
                // A connect starts when the label reads "Not Connected" or "VPN Deactivated". It
                // also starts when the API already reports status 1 but the label is not yet
                // "Connected", for example an API status of 1 while the label reads "Connecting".
                // Every other case falls to the vpnNetworkState messages below.
                if (txtVPNStatus.Text == "Not Connected" || txtVPNStatus.Text == "VPN Deactivated" || (vpnApiStatus == 1 && txtVPNStatus.Text != "Connected")) {
                    if (chkRememberPassword.IsChecked == true) {
                        configKeyHelper.Update("vpnUsername", txtUserName.Text);
                        configKeyHelper.Update("vpnPassword", txtPassword.Password);
                    } else {
                        // The literal text "null" marks credentials as not remembered. The check
                        // before setupUserAccount treats it like an empty field.
                        configKeyHelper.Update("vpnUsername", "null");
                        configKeyHelper.Update("vpnPassword", "null");
                    }

                    // Set before anything can raise a callback, since VPNAPIStatusCallback acts
                    // only while vpnActivating is true. VPNNetworkStateCallback relabels states 1
                    // to 3 as deactivated while vpnDeactivating is true.
                    vpnActivating = true;
                    vpnDeactivating = false;

                    // The name is given without ".exe". A second launch happens only when no
                    // process of that name exists.
                    Process[] vpnCtrlProcessCheck = Process.GetProcessesByName("vpnctrl");

                    if (vpnCtrlProcessCheck.Length == 0) {
                        string uninstallInfoInstallLocation;

                        // Reads the install folder from the application's uninstall entry under
                        // HKLM, read-only. If the key or value is absent, the chained calls throw,
                        // and the catch below shows the elevation alert.
                        RegistryKey uninstallInfo = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\EllaLio", false);

                        uninstallInfoInstallLocation = uninstallInfo.GetValue("InstallLocation").ToString();
                        // Quotes are stripped before the file name is appended. For example, an
                        // InstallLocation of "C:\App" in quotes becomes C:\App\vpnctrl.exe.
                        uninstallInfoInstallLocation = uninstallInfoInstallLocation.Replace(@"""", "");
                        uninstallInfoInstallLocation = uninstallInfoInstallLocation + @"\vpnctrl.exe";
                        ProcessStartInfo vpnCtrlInfo = new ProcessStartInfo(uninstallInfoInstallLocation);

                            vpnCtrlInfo.WindowStyle = ProcessWindowStyle.Hidden;
                            // The "runas" verb only takes effect through the shell, hence
                            // UseShellExecute. If the user declines the elevation prompt,
                            // Process.Start throws a Win32Exception, which lands in the catch
                            // below.
                            vpnCtrlInfo.UseShellExecute = true;
                            vpnCtrlInfo.Verb = "runas";
                        vpnCtrlProcess = Process.Start(vpnCtrlInfo);
                    }

                    // The handler is already on the UI thread, so Invoke runs
                    // vpnActivatingInterface immediately, before the manager calls below.
                    Dispatcher.Invoke(
                        new Action(
                            () => {
                                vpnActivatingInterface();
                            }
                        )
                    );

                    string app_id = "ELLALIO_SDK_PC";
                    string app_data_dir = Environment.GetEnvironmentVariable("localappdata");
                    if (app_data_dir == null || app_data_dir == "")
                    {
                        app_data_dir = Directory.GetParent(Environment.GetEnvironmentVariable("TEMP")).FullName;
                    }

                    // The manager's data directory is always the "EllaLio\Log" subfolder of the
                    // directory chosen above.
                    app_data_dir = app_data_dir + @"\EllaLio\Log";
                    // On the first connect the manager is not yet initialized, so only initVpnmgr
                    // runs in this click. The account setup then happens from VPNAPIStatusCallback
                    // when it reports status 0.
                    bool vpnmgrInitialized = MainWindow.vpnmgrInitialized();
                    if (vpnmgrInitialized == true)
                    {
                        // Both fields must be non-empty and not the "null" marker written when
                        // remembering is off. Otherwise the user is prompted and the activation is
                        // rolled back.
                        if (username != "" && password != "" && (username != "null" && password != "null"))
                        {
                            // Status 1 means the account was already set up in an earlier pass, so
                            // only vpnActivate is needed. Any other status repeats
                            // setupUserAccount first.
                            if (vpnApiStatus != 1)
                            {
                                Console.WriteLine("****setupUserAccount from VPNConnect_Click");
                                MainWindow.setupUserAccount(username, password);
                            }
                            else if (vpnApiStatus == 1)
                            {
                                Console.WriteLine("***Executing vpnActivate in VPNConnect_Click");
                                MainWindow.vpnActivate();
                            }
                        }
                        else
                        {
                            Message message = new Message();
                            message.Owner = this;
                            message.MessageText.Text = "Please enter username and password.";
                            message.MessageTitle.Text = "Need Credentials";
                            message.ErrorIcon.Visibility = System.Windows.Visibility.Collapsed;
                            message.AlertIcon.Visibility = System.Windows.Visibility.Collapsed;
                            message.InfoIcon.Visibility = System.Windows.Visibility.Visible;
                            message.btnCancel.Visibility = System.Windows.Visibility.Collapsed;
                            message.btnNo.Visibility = System.Windows.Visibility.Collapsed;
                            message.btnOK.Visibility = System.Windows.Visibility.Visible;
                            message.btnSubmit.Visibility = System.Windows.Visibility.Collapsed;
                            message.btnYes.Visibility = System.Windows.Visibility.Collapsed;
                            message.ShowDialog();

                            // The flags are flipped before deactivateRestoreVPN. Any network-state
                            // callback for states 1 to 3 that arrives afterwards then shows "VPN
                            // Deactivated" instead of its configured text.
                            vpnDeactivating = true;
                            vpnActivating = false;
                            Console.WriteLine("***VPN Deactivating due to no credentials...");
                            Dispatcher.Invoke(
                                new Action(
                                    () => {
                                        deactivateRestoreVPN();
                                    }
                                )
                            );
                        }
                    }
                    else
                    {
                        Console.WriteLine("****initVpnmgr at VPNCpnnect_Click");
                        // Passes the four callback fields, along with the app id and log directory
                        // built above.
                        int res = MainWindow.initVpnmgr(app_id, app_data_dir, cbVPNAPIStatusCallback, cbVPNNetworkStateCallback, cbVPNErrorStatusCallback, cbVPNLogStatusCallback);

                    }
                }
                else if (vpnNetworkState == 3) {
                    Message message = new Message();
                    message.Owner = this;
                    message.MessageText.Text = "VPN is currently activating, please wait...";
                    message.MessageTitle.Text = "VPN Activating";
                    message.ErrorIcon.Visibility = System.Windows.Visibility.Collapsed;
                    message.AlertIcon.Visibility = System.Windows.Visibility.Collapsed;
                    message.InfoIcon.Visibility = System.Windows.Visibility.Visible;
                    message.btnCancel.Visibility = System.Windows.Visibility.Collapsed;
                    message.btnNo.Visibility = System.Windows.Visibility.Collapsed;
                    message.btnOK.Visibility = System.Windows.Visibility.Visible;
                    message.btnSubmit.Visibility = System.Windows.Visibility.Collapsed;
                    message.btnYes.Visibility = System.Windows.Visibility.Collapsed;
                    message.ShowDialog();
                } else if (vpnNetworkState == 5) {
                    Message message = new Message();
                    message.Owner = this;
                    message.MessageText.Text = "VPN is currently deactivating, please wait...";
                    message.MessageTitle.Text = "VPN Deactivating";
                    message.ErrorIcon.Visibility = System.Windows.Visibility.Collapsed;
                    message.AlertIcon.Visibility = System.Windows.Visibility.Collapsed;
                    message.InfoIcon.Visibility = System.Windows.Visibility.Visible;
                    message.btnCancel.Visibility = System.Windows.Visibility.Collapsed;
                    message.btnNo.Visibility = System.Windows.Visibility.Collapsed;
                    message.btnOK.Visibility = System.Windows.Visibility.Visible;
                    message.btnSubmit.Visibility = System.Windows.Visibility.Collapsed;
                    message.btnYes.Visibility = System.Windows.Visibility.Collapsed;
                    message.ShowDialog();
                } else if (vpnNetworkState == 4) {
                    Message message = new Message();
                    message.Owner = this;
                    message.MessageText.Text = "VPN is currently activated!";
                    message.MessageTitle.Text = "VPN Activated";
                    message.ErrorIcon.Visibility = System.Windows.Visibility.Collapsed;
                    message.AlertIcon.Visibility = System.Windows.Visibility.Collapsed;
                    message.InfoIcon.Visibility = System.Windows.Visibility.Visible;
                    message.btnCancel.Visibility = System.Windows.Visibility.Collapsed;
                    message.btnNo.Visibility = System.Windows.Visibility.Collapsed;
                    message.btnOK.Visibility = System.Windows.Visibility.Visible;
                    message.btnSubmit.Visibility = System.Windows.Visibility.Collapsed;
                    message.btnYes.Visibility = System.Windows.Visibility.Collapsed;
                    message.ShowDialog();
                } else if (vpnNetworkState == 0) {
                    Message message = new Message();
                    message.Owner = this;
                    message.MessageText.Text = "It does not appear that you have an internet connection";
                    message.MessageTitle.Text = "No Internet!";
                    message.ErrorIcon.Visibility = System.Windows.Visibility.Collapsed;
                    message.AlertIcon.Visibility = System.Windows.Visibility.Collapsed;
                    message.InfoIcon.Visibility = System.Windows.Visibility.Visible;
                    message.btnCancel.Visibility = System.Windows.Visibility.Collapsed;
                    message.btnNo.Visibility = System.Windows.Visibility.Collapsed;
                    message.btnOK.Visibility = System.Windows.Visibility.Visible;
                    message.btnSubmit.Visibility = System.Windows.Visibility.Collapsed;
                    message.btnYes.Visibility = System.Windows.Visibility.Collapsed;
                    message.ShowDialog();
                }
            } catch (Exception ex) {
                Helper.WriteLogEntries(ex, "btnConnectVPN_Click");
                Message message = new Message();
                message.Owner = this;
                message.MessageText.Text = "Please select Yes and allow EllaLio to make changes to your computer to successfully activate VPN.";
                message.MessageTitle.Text = "Alert";
                message.ErrorIcon.Visibility = System.Windows.Visibility.Collapsed;
                message.AlertIcon.Visibility = System.Windows.Visibility.Collapsed;
                message.InfoIcon.Visibility = System.Windows.Visibility.Visible;
                message.btnCancel.Visibility = System.Windows.Visibility.Collapsed;
                message.btnNo.Visibility = System.Windows.Visibility.Collapsed;
                message.btnOK.Visibility = System.Windows.Visibility.Visible;
                message.btnSubmit.Visibility = System.Windows.Visibility.Collapsed;
                message.btnYes.Visibility = System.Windows.Visibility.Collapsed;
                message.ShowDialog();
            }
        }

        /// <summary>
        /// Saves the credentials the same way connect does, then deactivates when a connection is
        /// active or under way. Failures are only logged, with no dialog.
        /// </summary>
        public void btnDisconnectVPN_Click(object sender, RoutedEventArgs e)
        {
            try {
                if (chkRememberPassword.IsChecked == true) {
                    configKeyHelper.Update("vpnUsername", txtUserName.Text);
                    configKeyHelper.Update("vpnPassword", txtPassword.Password);
                } else {
                    configKeyHelper.Update("vpnUsername", "null");
                    configKeyHelper.Update("vpnPassword", "null");
                }

                // Deactivation applies when the label is "Connected" or contains "Connecting", or
                // the last network state was 4 or 3. It therefore also cancels an activation still
                // in progress.
                if (txtVPNStatus.Text == "Connected" || vpnNetworkState == 4 || vpnNetworkState == 3 || txtVPNStatus.Text.Contains("Connecting")) {
                    // vpnActivating is cleared so that a late API status callback does not restart
                    // setupUserAccount or vpnActivate.
                    vpnDeactivating = true;
                    vpnActivating = false;
                    Dispatcher.Invoke(
                        new Action(
                            () => {
                                vpnDeactivatingInterface();
                            }
                        )
                    );
                    Console.WriteLine("***VPN Deactivating...");
                    deactivateRestoreVPN();
                    // Blocks the calling thread, normally the UI thread, for one second after the
                    // deactivation request.
                    System.Threading.Thread.Sleep(1000);
                } else if (vpnNetworkState == 5) {
                    Message message = new Message();
                    message.Owner = this;
                    message.MessageText.Text = "VPN is currently deactivating, please wait.";
                    message.MessageTitle.Text = "VPN Deactivating";
                    message.ErrorIcon.Visibility = System.Windows.Visibility.Collapsed;
                    message.AlertIcon.Visibility = System.Windows.Visibility.Collapsed;
                    message.InfoIcon.Visibility = System.Windows.Visibility.Visible;
                    message.btnCancel.Visibility = System.Windows.Visibility.Collapsed;
                    message.btnNo.Visibility = System.Windows.Visibility.Collapsed;
                    message.btnOK.Visibility = System.Windows.Visibility.Visible;
                    message.btnSubmit.Visibility = System.Windows.Visibility.Collapsed;
                    message.btnYes.Visibility = System.Windows.Visibility.Collapsed;
                    message.ShowDialog();
                } else {
                    Message message = new Message();
                    message.Owner = this;
                    message.MessageText.Text = "VPN is not currently activated.";
                    message.MessageTitle.Text = "VPN Not Active";
                    message.ErrorIcon.Visibility = System.Windows.Visibility.Collapsed;
                    message.AlertIcon.Visibility = System.Windows.Visibility.Collapsed;
                    message.InfoIcon.Visibility = System.Windows.Visibility.Visible;
                    message.btnCancel.Visibility = System.Windows.Visibility.Collapsed;
                    message.btnNo.Visibility = System.Windows.Visibility.Collapsed;
                    message.btnOK.Visibility = System.Windows.Visibility.Visible;
                    message.btnSubmit.Visibility = System.Windows.Visibility.Collapsed;
                    message.btnYes.Visibility = System.Windows.Visibility.Collapsed;
                    message.ShowDialog();
                }
            } catch (Exception ex) {
                Helper.WriteLogEntries(ex, "btnDisconnectVPN_Click");
            }
        }

        /// <summary>
        /// Stores the latest API status and, during an activation, takes the next step. The value
        /// arrives as an IntPtr and is parsed through its decimal text.
        /// </summary>
        public void VPNAPIStatusCallback(IntPtr VPNApiStatus) {
            try {
                Console.WriteLine("");
                Console.WriteLine("APIStatusCallback: " + VPNApiStatus.ToString() + " VPNNetworkState: " + vpnNetworkState);
                Console.WriteLine("");
                // A value outside the Int32 range throws OverflowException. It is logged and
                // vpnApiStatus keeps its previous value.
                vpnApiStatus = Convert.ToInt32(VPNApiStatus.ToString());
                // Status 0 triggers account setup, using the credentials captured at the last
                // connect or disconnect click. This happens only while activating and when the
                // network state is neither 4 nor 5.
                if (VPNApiStatus.ToString() == "0" && vpnNetworkState != 4 && vpnNetworkState != 5 && vpnActivating == true) {
                    string vpnUser = username;
                    string vpnPass = password;
                    Console.WriteLine("***setupUserAccount from VPNApiStatusCB");
                    setupUserAccount(vpnUser, vpnPass);
                }

                // Status 1 triggers activation. Network state 3 is excluded here as well as 4 and
                // 5, so a repeated status 1 during an activation already under way does not call
                // vpnActivate again.
                if (VPNApiStatus.ToString() == "1" && vpnNetworkState != 4 && vpnNetworkState != 3 && vpnNetworkState != 5 && vpnActivating == true) {
                    Console.WriteLine("***Executing vpnActivate in APIStatusCB");
                    vpnActivate();
                }
            }

            catch (Exception ex) {
                Helper.WriteLogEntries(ex, "VPNAPIStatusCallback");
            }
        }

        /// <summary>
        /// Maps a network-state code to three texts: a log line, a label and a header. It then
        /// stores the code and updates the window.
        /// </summary>
        public void VPNNetworkStateCallback(IntPtr VPNNetworkState) {
            try {
                string network_state;
                string label_state;
                string heading2_state;
                switch (VPNNetworkState.ToString()) {
                    case "0":
                        // Each state's texts come from appSettings keys built as
                        // VpnNetworkState{n}Log, Input and Header. For example, state 2 reads
                        // VpnNetworkState2Log, VpnNetworkState2Input and VpnNetworkState2Header.
                        network_state = System.Convert.ToString(ConfigurationManager.AppSettings["VpnNetworkState0Log"]);
                        label_state = System.Convert.ToString(ConfigurationManager.AppSettings["VpnNetworkState0Input"]);
                        heading2_state = System.Convert.ToString(ConfigurationManager.AppSettings["VpnNetworkState0Header"]);
                        break;
                    case "1":
                        network_state = System.Convert.ToString(ConfigurationManager.AppSettings["VpnNetworkState1Log"]);
                        label_state = System.Convert.ToString(ConfigurationManager.AppSettings["VpnNetworkState1Input"]);
                        heading2_state = System.Convert.ToString(ConfigurationManager.AppSettings["VpnNetworkState1Header"]);

                        // During a user-requested deactivation, the intermediate states 1 to 3 all
                        // display "VPN Deactivated" instead of their configured text. States 4 and
                        // 5 keep their own texts.
                        if (vpnDeactivating == true) {
                            network_state = "VPN Deactivated";
                            label_state = "VPN Deactivated";
                            heading2_state = "VPN Deactivated";
                        }
                        break;
                    case "2":
                        network_state = System.Convert.ToString(ConfigurationManager.AppSettings["VpnNetworkState2Log"]);
                        label_state = System.Convert.ToString(ConfigurationManager.AppSettings["VpnNetworkState2Input"]);
                        heading2_state = System.Convert.ToString(ConfigurationManager.AppSettings["VpnNetworkState2Header"]);

                        if (vpnDeactivating == true) {
                            network_state = "VPN Deactivated";
                            label_state = "VPN Deactivated";
                            heading2_state = "VPN Deactivated";
                        }
                        break;
                    case "3":
                        network_state = System.Convert.ToString(ConfigurationManager.AppSettings["VpnNetworkState3Log"]);
                        label_state = System.Convert.ToString(ConfigurationManager.AppSettings["VpnNetworkState3Input"]);
                        heading2_state = System.Convert.ToString(ConfigurationManager.AppSettings["VpnNetworkState3Header"]);

                        if (vpnDeactivating == true) {
                            network_state = "VPN Deactivated";
                            label_state = "VPN Deactivated";
                            heading2_state = "VPN Deactivated";
                        }
                        break;
                    case "4":
                        network_state = System.Convert.ToString(ConfigurationManager.AppSettings["VpnNetworkState4Log"]);
                        label_state = System.Convert.ToString(ConfigurationManager.AppSettings["VpnNetworkState4Input"]);
                        heading2_state = System.Convert.ToString(ConfigurationManager.AppSettings["VpnNetworkState4Header"]);
                        break;
                    case "5":
                        network_state = System.Convert.ToString(ConfigurationManager.AppSettings["VpnNetworkState5Log"]);
                        label_state = System.Convert.ToString(ConfigurationManager.AppSettings["VpnNetworkState5Input"]);
                        heading2_state = System.Convert.ToString(ConfigurationManager.AppSettings["VpnNetworkState5Header"]);
                        break;
                    default:
                        // Codes outside 0 to 5 get empty texts but are still stored and passed on
                        // to the interface.
                        network_state = string.Empty;
                        label_state = string.Empty;
                        heading2_state = string.Empty;
                        break;
                }
                Console.WriteLine("");
                Console.WriteLine("VPNNetworkStateCallback: " + VPNNetworkState.ToString() + " APAIStatus:" + vpnApiStatus + Environment.NewLine + network_state);

                // Assigned before the UI update so that click handlers running afterwards see the
                // new state. The same overflow rule as for the API status applies.
                vpnNetworkState = Convert.ToInt32(VPNNetworkState.ToString());
                // Invoke marshals the update to the window's thread and waits for it to finish, so
                // the callback can be raised from any thread.
                Dispatcher.Invoke(
                    new Action(
                        () => {
                            vpnNWSInterface(label_state, heading2_state, VPNNetworkState.ToString());
                        }
                    )
                );
                // State 4 gets the general update first and then the activated layout, so
                // vpnActivatedInterface has the last word on the UI.
                if (VPNNetworkState.ToString() == "4") {
                    Console.WriteLine("***VPN Activation Successful!!!!");
                    Dispatcher.Invoke(
                        new Action(
                            () => {
                                vpnActivatedInterface();
                            }
                        )
                    );
                }
            }
            catch (Exception ex) {
                Helper.WriteLogEntries(ex, "VPNNetworkStateCallback");
            }
        }       
    }
}

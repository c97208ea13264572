/*
 * Connects the main window to a native VPN manager. The manager's callbacks hand over native
 * string pointers, which are turned into managed strings, mapped to user messages or state
 * changes, and passed to the UI thread through the Dispatcher. PopulateVPNClusters starts the
 * elevated helper process when needed, initialises the manager with four callbacks and requests
 * the cluster list. That list arrives in VPNClustersListCallback and fills cmbLocations, and
 * SetVPNCluster passes the chosen cluster back. A set of interface methods share the status text,
 * label and three images for the disconnected, connecting, connected and error states.
 * StartCheckInternet runs a thread that arms a one-minute timer, and each tick probes a web
 * address and deactivates the VPN when the probe fails.
 */
namespace EllaLio
{
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Threading;
    using GalveVel;
    using GalveVel.ModelHelper;

    public partial class MainWindow : Window, System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        /// Receives a group code, a type code and a pointer to native text. The code switches on
        /// the group and then compares the type, so a pair is acted on only when the type belongs
        /// to that group: group 1 with type 3 shows the credentials message, while group 0 with
        /// type 3 matches nothing. Every matched case except the tunnel error loads three settings,
        /// shows a modal message and then deactivates the VPN. Unmatched pairs still reach the
        /// console log and the error-state update at the end.
        /// </summary>
        public void VPNErrorCallback(nint ErrorGroup, nint ErrorType, nint AdditionalInfo)
        {
            try
            {
                // PtrToStringAuto reads the native text as UTF-16 on Windows. The result is only
                // written to the console at the end and is never shown to the user.
                string message = System.Runtime.InteropServices.Marshal.PtrToStringAuto(AdditionalInfo);
                // Each of these strings stays empty unless a matched case fills it from app
                // settings; a setting that is missing yields null.
                string customErrorLog = string.Empty;
                string customErrorInput = string.Empty;
                string customErrorHeader = string.Empty;
                // The nint codes are compared as decimal text, so group 2 becomes "2". Any group
                // outside 0 to 5 falls to default and is only logged.
                switch (ErrorGroup.ToString()) //ErrorGroup 
                {
                    case "0":
                        if (ErrorType.ToString() == "0") // NO_CONNECTION
                        {
                            customErrorLog = System.Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["CustomErrorType0Log"]);
                            customErrorInput = System.Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["CustomErrorType0Input"]);
                            customErrorHeader = System.Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["CustomErrorType0Header"]);
                            // Dispatcher.Invoke runs the lambda on the UI thread and waits for it,
                            // and the dialog is modal. This call therefore returns only after the
                            // user closes the message, so the deactivation on the next line starts
                            // after dismissal.
                            Dispatcher.Invoke(new System.Action(() => { vpnMessageBox("Error", "EllaLio cannot detect any internet connectivity, code 0. Please ensure you are connected."); }));
                            Dispatcher.Invoke(new System.Action(() => { deactivateRestoreVPN(); }));
                        }
                        // This is a separate if rather than else-if, but a type can equal only one
                        // text, so at most one branch runs per call.
                        if (ErrorType.ToString() == "1") //CABLE_DISCONNECTED
                        {
                            customErrorLog = System.Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["CustomErrorType1Log"]);
                            customErrorInput = System.Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["CustomErrorType1Input"]);
                            customErrorHeader = System.Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["CustomErrorType1Header"]);
                            Dispatcher.Invoke(new System.Action(() => { vpnMessageBox("Error", "Internet service has been disconnected, code 1. Please ensure you are connected."); }));
                            Dispatcher.Invoke(new System.Action(() => { deactivateRestoreVPN(); }));
                        }
                        break;
                    case "1":
                    {
                        // A tunnel error shows no message and does not deactivate the VPN.
                        if (ErrorType.ToString() == "2") //TUNNEL_ERROR
                        {
                            customErrorLog = System.Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["CustomErrorType2Log"]);
                            customErrorInput = System.Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["CustomErrorType2Input"]);
                            customErrorHeader = System.Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["CustomErrorType2Header"]);
                            // Instead, the account is set up again with the stored credentials.
                            // This happens only when both are non-empty and neither is the literal
                            // text "null".
                            if (username != "" && password != "" && username != "null" && password != "null")
                            {
                                System.Console.WriteLine("***setupUserAccount from ErrorCallback");
                                setupUserAccount(username, password);
                            }
                        }
                        if (ErrorType.ToString() == "3") //HTTP_INVALID_CREDENTIALS
                        {
                            customErrorLog = System.Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["CustomErrorType3Log"]);
                            customErrorInput = System.Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["CustomErrorType3Input"]);
                            customErrorHeader = System.Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["CustomErrorType3Header"]);
                            Dispatcher.Invoke(new System.Action(() => { vpnMessageBox("Error", "Your username and/or password are incorrect. Please ensure they are entered correctly.\nContact support@helpdesk.example for support."); }));
                            Dispatcher.Invoke(new System.Action(() => { deactivateRestoreVPN(); }));

                        }
                        if (ErrorType.ToString() == "4") //HTTP_ACCOUNT_ALREADY_EXISTS
                        {
                            customErrorLog = System.Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["CustomErrorType4Log"]);
                            customErrorInput = System.Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["CustomErrorType4Input"]);
                            customErrorHeader = System.Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["CustomErrorType4Header"]);
                            Dispatcher.Invoke(new System.Action(() => { vpnMessageBox("Error", "Incorrect password, please try again.\n\nContact support@helpdesk.example for support."); }));
                            Dispatcher.Invoke(new System.Action(() => { deactivateRestoreVPN(); }));

                        }

                        if (ErrorType.ToString() == "5") //Password Changed
                        {
                            customErrorLog = System.Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["CustomErrorType5Log"]);
                            customErrorInput = System.Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["CustomErrorType5Input"]);
                            customErrorHeader = System.Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["CustomErrorType5Header"]);
                            Dispatcher.Invoke(new System.Action(() => { vpnMessageBox("Error", "Incorrect password, your password was changed externally.\n\nContact support@helpdesk.example for support."); }));
                            Dispatcher.Invoke(new System.Action(() => { deactivateRestoreVPN(); }));

                        }
                        break;
                    }
                    case "2":
                    {
                        // Group 2 holds types 6 to 9. The captions for types 7 to 9 carry the code
                        // number, unlike the plain "Error" captions used elsewhere.
                        if (ErrorType.ToString() == "6") //INTERNAL_VPN_COMPONENT_IS_NOT_INSTALLED
                        {
                            customErrorLog = System.Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["CustomErrorType6Log"]);
                            customErrorInput = System.Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["CustomErrorType6Input"]);
                            customErrorHeader = System.Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["CustomErrorType6Header"]);
                            Dispatcher.Invoke(new System.Action(() => { vpnMessageBox("Error", "There is no VPN Driver installed on your computer.\n\nPlease reinstall EllaLio or contact support@helpdesk.example"); }));
                            Dispatcher.Invoke(new System.Action(() => { deactivateRestoreVPN(); }));

                        }
                        if (ErrorType.ToString() == "7") // INTERNAL_VPN_COMPONENT_FAILED_TO_CONNECT
                        {
                            customErrorLog = System.Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["CustomErrorType7Log"]);
                            customErrorInput = System.Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["CustomErrorType7Input"]);
                            customErrorHeader = System.Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["CustomErrorType7Header"]);
                            Dispatcher.Invoke(new System.Action(() => { vpnMessageBox("Error 7", "Error connecting to VPN Process.\n\nPlease restart EllaLio then try again."); }));
                            Dispatcher.Invoke(new System.Action(() => { deactivateRestoreVPN(); }));

                        }
                        if (ErrorType.ToString() == "8") //VPN_SERVER_IS_UNAVAILABLE
                        {
                            customErrorLog = System.Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["CustomErrorType8Log"]);
                            customErrorInput = System.Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["CustomErrorType8Input"]);
                            customErrorHeader = System.Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["CustomErrorType8Header"]);
                            Dispatcher.Invoke(new System.Action(() => { vpnMessageBox("Error 8", "Error connecting to VPN Server.\n\nPlease restart EllaLio then try again."); }));
                            Dispatcher.Invoke(new System.Action(() => { deactivateRestoreVPN(); }));

                        }
                        if (ErrorType.ToString() == "9") // VPN_SERVER_TOO_BUSY
                        {
                            customErrorLog = System.Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["CustomErrorType9Log"]);
                            customErrorInput = System.Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["CustomErrorType9Input"]);
                            customErrorHeader = System.Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["CustomErrorType9Header"]);
                            Dispatcher.Invoke(new System.Action(() => { vpnMessageBox("Error 9", "Error connecting to any Server.\n\nPlease restart EllaLio then try again."); }));
                            Dispatcher.Invoke(new System.Action(() => { deactivateRestoreVPN(); }));

                        }
                        break;
                    }
                    case "3":
                        // Group 3 covers types 10 and 11 only; any other type in this group is
                        // just logged.
                        if (ErrorType.ToString() == "10") //NETWORK_REPLY_ERROR
                        {
                            customErrorLog = System.Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["CustomErrorType10Log"]);
                            customErrorInput = System.Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["CustomErrorType10Input"]);
                            customErrorHeader = System.Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["CustomErrorType10Header"]);
                            Dispatcher.Invoke(new System.Action(() => { vpnMessageBox("Error", "Network reply error.\nContact support@helpdesk.example to resolve this problem."); }));
                            Dispatcher.Invoke(new System.Action(() => { deactivateRestoreVPN(); }));

                        }
                        // Type 11 uses its own caption, "Account Expired", but shows the same
                        // inactive-subscription text as type 13.
                        if (ErrorType.ToString() == "11") // ACCOUNT_EXPIRED
                        {
                            customErrorLog = System.Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["CustomErrorType11Log"]);
                            customErrorInput = System.Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["CustomErrorType11Input"]);
                            customErrorHeader = System.Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["CustomErrorType11Header"]);
                            Dispatcher.Invoke(new System.Action(() => { vpnMessageBox("Account Expired", "Your subscription is Inactive.\n\nPlease contact support@helpdesk.example"); }));
                            Dispatcher.Invoke(new System.Action(() => { deactivateRestoreVPN(); }));

                        }
                        break;
                    case "4":
                    {
                        // Group 4 starts at type 13. No case matches type 12, so it is only
                        // logged.
                        if (ErrorType.ToString() == "13") //ERROR_ACCOUNT_INACTIVE
                        {
                            customErrorLog = System.Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["CustomErrorType13Log"]);
                            customErrorInput = System.Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["CustomErrorType13Input"]);
                            customErrorHeader = System.Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["CustomErrorType13Header"]);
                            Dispatcher.Invoke(new System.Action(() => { vpnMessageBox("Error", "Your subscription is Inactive.\n\nPlease contact support@helpdesk.example"); }));
                            Dispatcher.Invoke(new System.Action(() => { deactivateRestoreVPN(); }));

                        }
                        if (ErrorType.ToString() == "14") // ERROR_DEVICELIMIT_REACHED
                        {
                            customErrorLog = System.Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["CustomErrorType14Log"]);
                            customErrorInput = System.Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["CustomErrorType14Input"]);
                            customErrorHeader = System.Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["CustomErrorType14Header"]);
                            Dispatcher.Invoke(new System.Action(() => { vpnMessageBox("Error", "Your device limit has been reached for this account.\n\nPlease contact support@helpdesk.example"); }));
                            Dispatcher.Invoke(new System.Action(() => { deactivateRestoreVPN(); }));

                        }
                        if (ErrorType.ToString() == "15") // ERROR_SERVER_TRIAL_EXPIRED
                        {
                            customErrorLog = System.Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["CustomErrorType15Log"]);
                            customErrorInput = System.Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["CustomErrorType15Input"]);
                            customErrorHeader = System.Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["CustomErrorType15Header"]);
                            Dispatcher.Invoke(new System.Action(() => { vpnMessageBox("Error", "Your trial has expired on this device.\n\nPlease contact support@helpdesk.example"); }));
                            Dispatcher.Invoke(new System.Action(() => { deactivateRestoreVPN(); }));

                        }
                        break;
                    }
                    case "5":
                        // Group 5 reacts to type 16 alone.
                        if (ErrorType.ToString() == "16") //ERROR_INPUT_STRING_CANT_BE_PARSED
                        {
                            customErrorLog = System.Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["CustomErrorType16Log"]);
                            customErrorInput = System.Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["CustomErrorType16Input"]);
                            customErrorHeader = System.Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["CustomErrorType16Header"]);
                            Dispatcher.Invoke(new System.Action(() => { vpnMessageBox("Error", "Cannot parse input string.\n\nPlease contact support@helpdesk.example"); }));
                            Dispatcher.Invoke(new System.Action(() => { deactivateRestoreVPN(); }));

                        }
                        break;
                    default:
                        break;
                }
                // The blank line separates entries in the console. The next line joins the raw
                // codes, the configured log text and the native message.
                System.Console.WriteLine("");
                System.Console.WriteLine("ErrorCallback-ErrorGroup:" + ErrorGroup + " ErrorType:" + ErrorType + " AdditionalInfo:" + customErrorLog + System.Environment.NewLine + message);
                // Stores only the type code, not the group. The ToString-then-ToInt32 step turns
                // type 14 into 14. A value outside the int range throws, is caught below and
                // leaves the previous state in place, as does any earlier exception in the switch.
                vpnErrorState = System.Convert.ToInt32(ErrorType.ToString());
            }
            catch (System.Exception exc)
            {
                // Any exception, whether from reading settings, showing a dialog or the conversion
                // above, is written to the helper log and swallowed, so it never propagates back
                // to the native caller.
                Helper.WriteLogEntries(exc, "VPNErrorCallback");
            }
        }

        /// <summary>
        /// Scans each native log line and reacts only when it contains both an HTTP status of 0 and
        /// a host-not-found error. That pair is treated as having no internet connection; every
        /// other line is ignored.
        /// </summary>
        public void VPNLogCallback(nint address)
        {
            try
            {
                string message = System.Runtime.InteropServices.Marshal.PtrToStringAuto(address);
                if (System.Convert.ToString(message).Contains("HttpStatusCode: 0") && System.Convert.ToString(message).Contains("HostNotFoundError"))
                {
                    // Unlike the error callback, this path only shows the message and does not
                    // deactivate the VPN.
                    Dispatcher.Invoke(new System.Action(() => { vpnMessageBox("Error", "EllaLio cannot detect an internet connection. Please verify and try again.\n\nContact support@helpdesk.example if you think you received this message in error."); }));
                    // The console entry adds the current thread's state and name, which identify
                    // the thread that delivered the log callback.
                    System.Console.WriteLine("LogInfo: No Cable " + System.Convert.ToString(System.Threading.Thread.CurrentThread.ThreadState) + System.Environment.NewLine + System.Convert.ToString(System.Threading.Thread.CurrentThread.Name) + System.Environment.NewLine);
                }
            }
            catch (System.Exception exc)
            {
                Helper.WriteLogEntries(exc, "VPNLogCallback");
            }
        }

        /// <summary>
        /// Fills the location list only while it holds fewer than two items. A list holding just
        /// its first entry is filled, while one that already holds two or more is left alone, so
        /// later deliveries change nothing.
        /// </summary>
        public void VPNClustersListCallback(nint address)
        {
            try
            {
                if (cmbLocations.Items.Count < 2)
                {
                    // Unlike the other callbacks, this one reads the pointer as ANSI text, which
                    // is then parsed as XML. Malformed XML throws and is logged in the catch
                    // below.
                    string xml = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(address);
                    System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                    xmlDoc.LoadXml(xml);

                    // The first top-level node is skipped and its next sibling becomes the root.
                    // For text shaped like <?xml ...?><list>...</list>, the declaration is skipped
                    // and <list> is taken. If there is no second node, root becomes null and the
                    // HasChildNodes check throws into the catch.
                    System.Xml.XmlNode root = xmlDoc.FirstChild;
                    root = root.NextSibling;
                    System.Console.WriteLine("***VPNClustersListCallback NetState:" + vpnNetworkState + " APIStatus:" + vpnApiStatus);
                        if (root.HasChildNodes)
                        {
                            System.Xml.XmlNodeList nodeList = root.ChildNodes;
                            for (int i = 0; i < nodeList.Count; i++)
                            {
                                System.Xml.XmlNode node;
                                node = nodeList.Item(i);
                                // Each child must contain a name element. If one lacks it, the
                                // indexer returns null and the exception ends the loop, but names
                                // added before that point stay in the list.
                                string name = node["name"].InnerText;
                                System.Console.WriteLine(name);
                                // The name is declared inside the loop, so each queued lambda
                                // captures its own value. The Add is dispatched to the UI thread
                                // that owns cmbLocations.
                                Dispatcher.Invoke(new System.Action(() => cmbLocations.Items.Add(name)));
                            }
                    }
                }
            }
            catch (System.Exception exc)
            {
                Helper.WriteLogEntries(exc, "VPNClustersListCallback");
            }
        }

        /// <summary>
        /// Does the setup needed before clusters can be listed, again only while the location list
        /// has fewer than two items. It starts the helper process, initialises the manager and then
        /// requests the list. The order matters because getClustersList talks to the manager
        /// initialised just before it and receives the callback that fills the list.
        /// </summary>
        public void PopulateVPNClusters()
        {
            try
            {
                if (cmbLocations.Items.Count < 2)
                {
                    // Only start IF ... vpnctrl is not already running.
                    System.Diagnostics.Process[] vpnCtrlProcesses = System.Diagnostics.Process.GetProcessesByName("vpnctrl");

                    // The helper is started only when no process named vpnctrl is found, so a
                    // running instance is reused. vpnCtrlProcess is assigned only in this case.
                    if (vpnCtrlProcesses.Length == 0)
                    {
                        // The install folder is read from the machine-wide uninstall entry. If the
                        // key or its InstallLocation value is missing, the null access throws, and
                        // the catch skips both the process start and the manager initialisation.
                        Microsoft.Win32.RegistryKey Key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\EllaLio", false);
                        string tempPath = Key.GetValue("InstallLocation").ToString();
                        // Quotes are removed so that a stored value such as "C:\App" becomes
                        // C:\App before \vpnctrl.exe is appended.
                        tempPath = tempPath.Replace("\"", "");
                        tempPath += "\\vpnctrl.exe";
                        System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo(tempPath);
                        startInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                        // The runas verb asks Windows to start the helper elevated. Verbs only
                        // take effect when UseShellExecute is true, and the helper's window is
                        // hidden.
                        startInfo.UseShellExecute = true;
                        startInfo.Verb = "runas";
                        vpnCtrlProcess = System.Diagnostics.Process.Start(startInfo);
                    }

                    // Initialisation is skipped when the manager already reports itself
                    // initialised, so repeated calls don't register the callbacks again.
                    bool vpnmgr_Initialized = vpnmgrInitialized();
                    if (!vpnmgr_Initialized)
                    {
                        string serverToken = "ELLALIO_SDK_PC";
                        string path = System.Environment.GetEnvironmentVariable("localappdata");
                        // When the local application data variable is missing or empty, the parent
                        // of the TEMP folder is used instead. The log folder is then that path
                        // plus "\EllaLio\Log".
                        if (path == null || path == "")
                        {
                            path = System.IO.Directory.GetParent(System.Environment.GetEnvironmentVariable("TEMP")).FullName;
                        }
                        string logpath = path + "\\" + "EllaLio" + "\\" + "Log";
                        System.Console.WriteLine("****initVpnmgr at PopulateVPNClusters");
                        // The status, network, error and log callback fields are handed over
                        // together with the token and the log folder built above. The returned
                        // code is kept in vpnmgr_OK.
                        int vpnmgr_OK = initVpnmgr(serverToken, logpath, cbVPNAPIStatusCallback, cbVPNNetworkStateCallback, cbVPNErrorStatusCallback, cbVPNLogStatusCallback);
                    }
                    // The list request is made on the UI thread, and its results come back through
                    // cbVPNClustersListCallback.
                    Dispatcher.Invoke(new System.Action(() => { getClustersList(cbVPNClustersListCallback); }));
                }
            }
            catch (System.Exception exc)
            {
                Helper.WriteLogEntries(exc, "VPNClustersListCallback");
            }
        }

        /// <summary>
        /// Handles a selection change in the location combo box. It records the chosen text in
        /// vpnLocation and, once the manager is initialised, forwards it as the current cluster.
        /// Picking the third entry sends that entry's text, while index 0 or an empty name sends ""
        /// instead. If nothing is selected, SelectedItem is null and the resulting exception is
        /// logged.
        /// </summary>
        public void SetVPNCluster(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                // vpnLocation is set before the initialisation check, so the choice is kept even
                // when the manager isn't ready and nothing is sent.
                vpnLocation = (sender as System.Windows.Controls.ComboBox).SelectedItem.ToString();
                // The index is compared as text, so only the very first entry, "0", counts as no
                // specific cluster.
                string cindex = (sender as System.Windows.Controls.ComboBox).SelectedIndex.ToString();
                if (vpnmgrInitialized())
                {
                    if (vpnLocation != "" && cindex != "0")
                    {
                        System.Console.WriteLine("***Setting VPN Cluster to: " + vpnLocation);
                        setCurrentCluster(vpnLocation);
                    }
                    else
                    {
                        System.Console.WriteLine("***Setting VPN Cluster to: <empty string>");
                        setCurrentCluster("");
                    }
                }
            }
            catch (System.Exception exc)
            {
                Helper.WriteLogEntries(exc, "VPNClustersListCallback");
            }
        }

        /// <summary>
        /// Applies a network-state code to the status text, the protection label and the three
        /// state images, using one colour for both texts. Codes 0 and 5 give the disconnected look,
        /// 1 to 3 the connecting look and 4 the connected look. Any other code changes no image and
        /// leaves the colour as an empty string. The three colours match those used for the same
        /// states by vpnErrorInterface, vpnActivatingInterface and vpnActivatedInterface.
        /// </summary>
        public void vpnNWSInterface(string iMsg, string hMsg, string vpnStatus)
        {
            try
            {
                string colour = string.Empty;
                if (vpnStatus == "0" || vpnStatus == "5")
                {
                    // The one-second pause delays the switch to the disconnected images on
                    // whichever thread called this method.
                    System.Threading.Thread.Sleep(1000);
                    colour = "#FFC91C2A";
                    imgVPNDisabled.Visibility = Visibility.Visible;
                    imgVPNEnabled.Visibility = Visibility.Hidden;
                    imgVPNActivating.Visibility = Visibility.Hidden;
                }
                else if (vpnStatus == "1" || vpnStatus == "2" || vpnStatus == "3")
                {
                    colour = "#FF0277BD";
                    // Keeps the activating image in imgActivatingVPNImage, just as
                    // vpnActivatingInterface does.
                    imgActivatingVPNImage = imgVPNActivating;

                    imgVPNDisabled.Visibility = Visibility.Hidden;
                    imgVPNActivating.Visibility = Visibility.Visible;
                }
                else if (vpnStatus == "4")
                {
                    colour = "#FF05AB0D";
                    // Stops dTVPNConnecting when the connected code arrives, matching
                    // vpnActivatedInterface.
                    dTVPNConnecting.Stop();
                    imgVPNDisabled.Visibility = Visibility.Hidden;
                    imgVPNEnabled.Visibility = Visibility.Visible;
                    imgVPNActivating.Visibility = Visibility.Hidden;
                }

                txtVPNStatus.Text = iMsg;
                // ColorConverter parses the #AARRGGBB text. The leading FF alpha makes each colour
                // used here fully opaque.
                txtVPNStatus.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(colour));
                lblVPNProtection.Text = hMsg;
                lblVPNProtection.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(colour));
            }
            catch (System.Exception exc)
            {
                Helper.WriteLogEntries(exc, "vpnNWSInterface");
            }
        }
        /// <summary>
        /// Shows an error state with caller-supplied texts. It uses the same colour and images as
        /// the disconnected codes in vpnNWSInterface, but without the one-second pause.
        /// </summary>
        public void vpnErrorInterface(string iMsg, string hMsg)
        {
            try
            {
                txtVPNStatus.Text = iMsg;
                txtVPNStatus.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFC91C2A"));
                lblVPNProtection.Text = hMsg;
                lblVPNProtection.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFC91C2A"));
                imgVPNDisabled.Visibility = Visibility.Visible;
                imgVPNEnabled.Visibility = Visibility.Hidden;
                imgVPNActivating.Visibility = Visibility.Hidden;
            }
            catch (System.Exception exc)
            {
                Helper.WriteLogEntries(exc, "vpnErrorInterface");
            }
        }
        /// <summary>
        /// Every error case in VPNErrorCallback that shows a message, and every failed connectivity
        /// probe, ends here.
        /// </summary>
        public void deactivateRestoreVPN()
        {
            try
            {
                // The interface update and vpnDeactivate share one try. If the update throws,
                // vpnDeactivate is skipped and only the exception is logged.
                vpnDeactivatedInterface();
                vpnDeactivate();
            }
            catch (System.Exception exc)
            {
                Helper.WriteLogEntries(exc, "deactivateRestoreVPN");
            }

        }
        /// <summary>
        /// Builds an owned Message window set up as an error dialog, with only the error icon and
        /// the OK button visible. ShowDialog is modal, so the method returns once the user closes
        /// the dialog. Because it creates a window owned by this one, it must run on the UI thread,
        /// which is why the callbacks reach it through Dispatcher.Invoke.
        /// </summary>
        public void vpnMessageBox(string caption, string message)
        {
            try
            {
                Message msgErr = new Message() { Owner = this };
                msgErr.MessageText.Text = message;
                msgErr.MessageTitle.Text = caption;
                msgErr.ErrorIcon.Visibility = Visibility.Visible;
                msgErr.AlertIcon.Visibility = Visibility.Collapsed;
                msgErr.InfoIcon.Visibility = Visibility.Collapsed;
                msgErr.btnCancel.Visibility = Visibility.Collapsed;
                msgErr.btnNo.Visibility = Visibility.Collapsed;
                msgErr.btnOK.Visibility = Visibility.Visible;
                msgErr.btnSubmit.Visibility = Visibility.Collapsed;
                msgErr.btnYes.Visibility = Visibility.Collapsed;
                msgErr.ShowDialog();
            }
            catch (System.Exception exc)
            {
                Helper.WriteLogEntries(exc, "vpnMessageBox");
            }
        }
        /// <summary>
        /// Sets the connecting texts, colour and images, then calls StartVPNConnecting. The images
        /// are switched before that call, so the activating image is already visible when it runs.
        /// </summary>
        public void vpnActivatingInterface()
        {
            try
            {
                imgActivatingVPNImage = imgVPNActivating;
                txtVPNStatus.Text = "Connecting...";
                txtVPNStatus.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF0277BD"));
                lblVPNProtection.Text = "Configuring VPN Protection...";
                lblVPNProtection.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF0277BD"));
                imgVPNDisabled.Visibility = Visibility.Hidden;
                imgVPNActivating.Visibility = Visibility.Visible;
                StartVPNConnecting();
            }
            catch (System.Exception exc)
            {
                Helper.WriteLogEntries(exc, "vpnActivatingInterface");
            }
        }
        /// <summary>
        /// Shows the connected state and stops dTVPNConnecting.
        /// </summary>
        public void vpnActivatedInterface()
        {
            try
            {
                dTVPNConnecting.Stop();
                txtVPNStatus.Text = "Connected";
                txtVPNStatus.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF05AB0D"));
                lblVPNProtection.Text = "VPN Protection Enabled";
                lblVPNProtection.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF05AB0D"));
                imgVPNDisabled.Visibility = Visibility.Hidden;
                imgVPNEnabled.Visibility = Visibility.Visible;
                imgVPNActivating.Visibility = Visibility.Hidden;
                // When the isEllaLioElite setting reads "false", it is saved as "true", the elite
                // logo replaces the normal one and the sign-up button is collapsed. When it
                // already reads "true", or holds any other value, nothing further changes here.
                if (configKeyHelper.GetAppValue("isEllaLioElite") == "false")
                {
                    configKeyHelper.Update("isEllaLioElite", "true");
                    imgLogo.Visibility = Visibility.Hidden;
                    imgLogoElite.Visibility = Visibility.Visible;
                    btnSignUpForVPN.Visibility = Visibility.Collapsed;
                }
                else if (configKeyHelper.GetAppValue("isEllaLioElite") == "true")
                {
                }
            }
            catch (System.Exception exc)
            {
                Helper.WriteLogEntries(exc, "vpnActivatedInterface");
            }
        }
        /// <summary>
        /// Hooks ManageVPNInternetConnection to the NetConnection tick and starts the timer. Each
        /// call adds another handler, so two calls would run the probe twice per tick.
        /// </summary>
        public void RunningBackgroundThread()
        {
            NetConnection.Tick += ManageVPNInternetConnection;
            // TimeSpan(0, 1, 0) means 0 hours, 1 minute and 0 seconds, so the probe runs once a
            // minute.
            NetConnection.Interval = new System.TimeSpan(0, 1, 0);
            NetConnection.Start();
        }

        /// <summary>
        /// Treats the ability to open a read stream to a fixed web address as proof of
        /// connectivity. The stream is disposed at once, and nothing else happens on success.
        /// </summary>
        private void ManageVPNInternetConnection(object sender, System.EventArgs e)
        {
            try
            {
                // Both using blocks close the stream and the client as soon as the connection
                // succeeds, so no content is read.
                using (var client = new System.Net.WebClient())
                using (client.OpenRead("http://www.google.com"))
                {

                }
            }
            catch
            {
                // Any exception, whether a name lookup, connection or HTTP status failure, counts
                // as being offline and deactivates the VPN.
                deactivateRestoreVPN();
                // Only when the background thread's state equals one of the four listed values are
                // the timer stopped and that thread aborted, which ends further probes.
                if (background.ThreadState == System.Threading.ThreadState.Background || background.ThreadState == System.Threading.ThreadState.Running || background.ThreadState == System.Threading.ThreadState.Stopped || background.ThreadState == System.Threading.ThreadState.Suspended)
                {
                    NetConnection.Stop();
                    background.Abort();
                }
            }
        }

        /// <summary>
        /// Stores the new thread in background before starting it, so the tick handler can find it
        /// later. Setting IsBackground lets the process exit without waiting for this thread.
        /// </summary>
        private void StartCheckInternet()
        {
            background = new System.Threading.Thread(RunningBackgroundThread);
            background.IsBackground = true;
            background.Start();
        }
    }
}

/*
 * Runs the encrypted-browsing screen. It connects and disconnects a VPN by starting an openvpn
 * process and reading its log, and keeps the two buttons and the storyboard animations matched to
 * the connection state. A connect click checks the chosen location and the activation key and
 * starts the connecting animation. A worker thread then asks the view model for a certificate and,
 * on success, starts openvpn and a second thread that reads its log line by line, records a
 * completed connection in the app config, reports errors, gives up after 120 seconds and may retry
 * on its own. State is shared through the view model's flags and threads, the app config keys and
 * a few fields of this view, and UI updates made from worker threads go through the Dispatcher.
 */
using Priroto.ModelHelper;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalveVel.ModelHelper;
using static GalveVel.ModelHelper.Constants;
using GalveVel.ViewModels;
using System.Windows.Media.Animation;
using System.Threading;
using System.Linq;
using GalaSoft.MvvmLight.Messaging;
using GalveVel.Models;
using Microsoft.Expression.Shapes;

namespace GalveVel.Views
{
    /// <summary>
    /// Interaction logic for EncryptedBrowsingView.xaml
    /// </summary>
    public partial class EncryptedBrowsingView : UserControl
    {
        /// <summary>
        /// Automatic reconnect budget. It is static, so every instance of this view shares it. Each
        /// connect click resets it to the configured maximum, and each automatic retry at the end
        /// of TailVPNLog takes one from it. For example, with a configured maximum of 3, at most
        /// three retries happen before the next click refills it.
        /// </summary>
        private static int MaxVPNReConnectTry = AppSettingsConfig.MaximumVPNReconnectTry;
        private Process vpnCtrlProcess = new Process();
        /// <summary>
        /// The four storyboards are looked up by resource key in the constructor. board and board2
        /// run together while a connection is being set up, board3 plays for the connected state
        /// and board4 for the disconnected state; each is begun as controllable so Stop(this) can
        /// halt it later.
        /// </summary>
        Storyboard board;
        Storyboard board2;
        Storyboard board3;
        Storyboard board4;
        /// <summary>
        /// Keeps the board4 storyboard from replaying on repeated disconnected updates. It is set
        /// when board4 starts and cleared whenever board3 plays, so the next disconnected update
        /// after a connected one plays board4 again.
        /// </summary>
        public bool board4played = false;
        /// <summary>
        /// Taken from DataContext, which can still be null when the constructor runs, so most
        /// handlers re-read it before use when it is null.
        /// </summary>
        EncryptedBrowsingViewModel viewModel;
        /// <summary>
        /// Reads and writes the app config keys (VpnNetworkState, VPNEndpointSelected,
        /// ActivationKey and others). They carry state between the UI thread, the worker threads
        /// and a later start of this view.
        /// </summary>
        private ConfigKeyHelper configKeyHelper = new ConfigKeyHelper();
        /// <summary>
        /// True from a connect click that found an endpoint until the log reports a completed
        /// connection or the user clicks disconnect. Most error branches in TailVPNLog show a
        /// dialog only while it is true, and the automatic retry runs only while it is false.
        /// </summary>
        private bool IsVPNConnectClick = false;
        /// <summary>
        /// Sends analytics click events for connect, disconnect and opening the location dropdown.
        /// </summary>
        private GoogleAnalyticsHelper gaHelper = new GoogleAnalyticsHelper();

        /// <summary>
        /// Loads the storyboards, restores the animation from the stored connection state and
        /// subscribes to the two messenger tokens that other threads use to drive the animations.
        /// </summary>
        public EncryptedBrowsingView()
        {
            InitializeComponent();
            // FindResource throws when a key is missing, so every named storyboard must exist in
            // this control's resources or construction fails.
            board = (Storyboard)this.FindResource("ConnectionAnimation");
            board2 = (Storyboard)this.FindResource("vpn_arc_spin");
            board3 = (Storyboard)this.FindResource("vpn_lock_lock");
            board4 = (Storyboard)this.FindResource("vpn_unlock");
            // The values start empty; only the keys matter here. The dictionary is passed by ref
            // so the helper can fill in the stored value for each key.
            Dictionary<string, string> appConfigKeys = new Dictionary<string, string> { { ConfigKey.ActivationKey, string.Empty },
                    { ConfigKey.IsVPNToConnectAtStart, string.Empty }, { ConfigKey.VpnNetworkState, string.Empty }, { ConfigKey.VPNEndpointSelected, string.Empty } };
            configKeyHelper.GetAppConfingItemValues(ref appConfigKeys);

            // Taken once here; if DataContext is not yet set this is null and the click handlers
            // pick it up later.
            viewModel = this.DataContext as EncryptedBrowsingViewModel;
            // The animation is restored when VpnNetworkState holds "4", which TailVPNLog writes
            // when openvpn reports completed initialization, or when the connect-at-start flag
            // parses as true. An empty flag is skipped by the null check; a value such as "True"
            // passes, while a text that is not a boolean makes Convert.ToBoolean throw here.
            if (Convert.ToString(appConfigKeys[ConfigKey.VpnNetworkState]) == "4" || (!string.IsNullOrEmpty(appConfigKeys[ConfigKey.IsVPNToConnectAtStart]) && Convert.ToBoolean(appConfigKeys[ConfigKey.IsVPNToConnectAtStart])))
            {
                // A connection still being set up gets the spinning connecting animation with the
                // connect button disabled; otherwise the connected lock storyboard is shown,
                // because DisconnectVPNAnimation(true) plays board3.
                if (ApplicationConst.IsVPNConnectionInProgress)
                {
                    PlayVpnConnectionAnimation();
                }
                else
                {
                    DisconnectVPNAnimation(true);
                }
            }
            // The string payload is ignored; the handler only replays the connecting animation.
            // Senders may be on any thread, so both handlers marshal to the UI thread themselves.
            Messenger.Default.Register<String>(this, ApplicationConst.PlayAnimationAndConnectToVpnFromDifferentThread, PlayAnimationFromDifferentThread);
            // The boolean payload is passed on as isVpnConnect, choosing between the lock and
            // unlock storyboards.
            Messenger.Default.Register<Boolean>(this, ApplicationConst.ExecuteVPNDisconnectionAnimation, ExecuteVPNDisconnectionAnimation);
        }

        /// <summary>
        /// Handles Disconnection of VPN
        /// </summary>
        private void ButtonVPNDisconnect_Click(object sender, RoutedEventArgs e)
        {
            // Cleared before tearing down so that log lines produced while the process stops raise
            // no error dialogs from TailVPNLog.
            IsVPNConnectClick = false;
            if (viewModel == null)
                viewModel = DataContext as EncryptedBrowsingViewModel;

            // The analytics event is sent before the disconnect runs; when the view model is still
            // null the custom parameters argument is null.
            gaHelper.EventActionCallout(GAConfig.EventScreen.EncryptedBrowsing, GAConfig.EventCategory.Screen, GAConfig.EventAction.General_Click, GAConfig.EventLabel.DisConnect, string.Empty,
                viewModel?.GetGACDParameters(string.Empty, string.Empty));
            VPNDisconnect();
        }

        /// <summary>
        /// Handles Connection of VPN
        /// </summary>
        private void ButtonVPNConnect_Click(object sender, RoutedEventArgs e)
        {
            // Connect click: validates the selected location, resolves it to an endpoint IP,
            // resets the retry budget and hands off to VPNConnect.
            string comboText = string.Empty;
            string endpointip = string.Empty;

            if (viewModel == null)
                viewModel = DataContext as EncryptedBrowsingViewModel;
            // The location text comes from the view model's SelectedVPNLocation, not from the
            // combo box control itself.
            comboText = viewModel?.SelectedVPNLocation;

            // While endpoints are still loading the selection holds a placeholder containing
            // "retrieving" in any letter case. In that case, or when nothing is selected, the UI
            // is set back to disconnected and the user is asked to wait; nothing is started.
            if (string.IsNullOrEmpty(comboText) || comboText.ToLower().Contains("retrieving"))
            {
                this.ButtonVPNConnect.Cursor = Cursors.Hand;
                ToggleUIForVPNConnectivity(false);
                viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Info"]),
                Convert.ToString(Dictionary.LanguageDictionary["PleaseWaitWhileRetrievingVPNEndpoints"]), false);
                return;
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(comboText))
                {
                    // Matches on the location trimmed of spaces, compared with the untrimmed combo
                    // text. For example, a stored location " Paris " matches a selection "Paris",
                    // but a selection " Paris" would match nothing. With duplicate names the first
                    // entry wins; entries with empty locations are skipped.
                    endpointip = viewModel?.vpnClusterLocations.FirstOrDefault(f => !string.IsNullOrEmpty(f.location) && f.location.Trim() == Convert.ToString(comboText))?.ip;
                }

                // An unknown location or an entry without an IP ends the click silently, with no
                // message and no change to the buttons.
                if (string.IsNullOrWhiteSpace(endpointip))
                    return;
            }


            // From here on this attempt counts as user-started, so TailVPNLog will show error
            // dialogs for it.
            IsVPNConnectClick = true;
            if (viewModel == null)
                viewModel = DataContext as EncryptedBrowsingViewModel;

            //Reset Max Click try
            MaxVPNReConnectTry = AppSettingsConfig.MaximumVPNReconnectTry; 

            // Sent only for clicks that got past the location checks above, then the connection is
            // started with the resolved IP.
            gaHelper.EventActionCallout(GAConfig.EventScreen.EncryptedBrowsing, GAConfig.EventCategory.Screen, GAConfig.EventAction.General_Click, GAConfig.EventLabel.Connect, string.Empty,
            viewModel?.GetGACDParameters(string.Empty, string.Empty));
            VPNConnect(endpointip);
        }

        /// <summary>
        /// required to call to update combobox to best vpn endpoint
        /// </summary>
        private void ComboBoxVPNLocation_IsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // This handler and the three below push the combo box's current choice into the view
            // model as a string. Convert.ToString of a null item gives an empty string, so a
            // missing selection clears VPNLocationSelectedItem rather than throwing.
            if (this.viewModel != null)
                this.viewModel.VPNLocationSelectedItem = Convert.ToString(ComboBoxVPNLocation?.SelectedItem);
        }

        private void ComboBoxVPNLocation_LostFocus(object sender, RoutedEventArgs e)
        {
            // Uses Text rather than SelectedItem, so whatever the box displays when focus leaves
            // is what the view model receives.
            if (this.viewModel != null)
                this.viewModel.VPNLocationSelectedItem = Convert.ToString(ComboBoxVPNLocation?.Text);
        }

        private void ComboBoxVPNLocation_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Scrolling the wheel over the box can change the selection, so the new item is pushed
            // again.
            if (this.viewModel != null)
                this.viewModel.VPNLocationSelectedItem = Convert.ToString(ComboBoxVPNLocation?.SelectedItem);
        }

        private void VPNLocation_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            var cmbItem = sender as ComboBoxItem;
            // Fires for a dropdown item as the pointer moves over it, so the hovered item's
            // content becomes VPNLocationSelectedItem before any click; a sender that is not a
            // ComboBoxItem yields an empty string.
            if (this.viewModel != null)
                this.viewModel.VPNLocationSelectedItem = Convert.ToString(cmbItem?.Content);
        }

        /// <summary>
        /// This method is to handle the animation and cancellation of vpn connection from thread
        /// </summary>
        private void ExecuteVPNDisconnectionAnimation(bool isVpnConnect)
        {
            // Messenger handler for the disconnection token, also called by
            // ToggleUIForVPNConnectivity. Dispatcher.Invoke runs the animation change on the UI
            // thread and blocks the caller until it finishes; called from the UI thread it runs at
            // once. Exceptions from the delegate surface here and are logged.
            try
            {
                this.Dispatcher.Invoke(() =>
                {
                    DisconnectVPNAnimation(isVpnConnect);
                });
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EncryptedBrowsingView => ExecuteVPNDisconnectionAnimation");
            }
        }

        /// <summary>
        /// This method stops the connecting animation and plays the lock or unlock animation
        /// </summary>
        private void DisconnectVPNAnimation(bool isVpnConnect)
        {
            try
            {
                // Both connecting storyboards are stopped first so the spinner does not keep
                // running under the lock or unlock animation.
                board?.Stop(this);
                board2?.Stop(this);

                if (isVpnConnect)
                {
                    // Connected state: board3 plays every time, and board4played is cleared so the
                    // next disconnect can play board4.
                    board3?.Begin(this, true);
                    board4played = false;
                }
                else
                {
                    // Disconnected state plays board4 at most once per change. For example, two
                    // disconnected updates in a row play it on the first only; a connected update
                    // in between lets it play again.
                    if (!board4played)
                    {
                        board4?.Begin(this, true);
                        board4played = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EncryptedBrowsingView => DisconnectVPNAnimation");
            }
        }

        /// <summary>
        /// This method is to handle the animation on connecting VPN
        /// </summary>
        private void ExecuteVPNConnectingAnimation(string temp = null)
        {
            // Starts the connecting storyboards on the UI thread without touching the buttons; the
            // string parameter is ignored. VPNConnect calls it from the UI thread and the retry
            // path in TailVPNLog from the log thread, which Invoke blocks until the UI thread has
            // started them.
            try
            {
                this.Dispatcher.Invoke(() =>
                {
                    board?.Begin(this, true);
                    board2?.Begin(this, true);
                });
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EncryptedBrowsingView => ExecuteVPNConnectingAnimation");
            }
        }

        /// <summary>
        /// This method is to handle the animation to play in different threads
        /// </summary>
        /// <param name="temp"></param>
        public void PlayAnimationFromDifferentThread(string temp)
        {
            try
            {
                // Messenger handler for the connect-animation token; the string is ignored and the
                // work is marshalled to the UI thread with a blocking Invoke.
                this.Dispatcher.Invoke(() =>
                {
                    PlayVpnConnectionAnimation();
                });
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EncryptedBrowsingView => PlayAnimationFromDifferentThread");
            }
        }

        /// <summary>
        /// This method is to handle the animation of vpn connection after restarting app and direclty beginning animation
        /// </summary>
        private void PlayVpnConnectionAnimation()
        {
            try
            {
                // Must run on the UI thread because it touches the buttons: connect is disabled
                // and disconnect enabled so the user can cancel while the connection is set up.
                this.ButtonVPNConnect.IsEnabled = false;
                this.ButtonVPNDisconnect.IsEnabled = true;
                board?.Begin(this, true);
                board2?.Begin(this, true);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EncryptedBrowsingView => PlayVpnConnectionAnimation");
            }
        }

        /// <summary>
        /// This method is call to connect to VPN with the endpoint
        /// </summary>
        /// <param name="helper">Holds the activation key, network state and endpoint</param>
        public void PlayAnimationAndConnectToVpn(VPNConnectHelper helper)
        {
            try
            {
                // Unpacks the helper into the three values; a null helper raises an exception that
                // is logged here.
                ConnectToVPNForEndpoint(helper.ActivationKey, helper.VpnNetworkState, helper.VPNEndpointIP);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EncryptedBrowsingView => PlayAnimationAndConnectToVpn");
            }
        }

        /// <summary>
        /// Starts a background thread that obtains a certificate and then the VPN process, and
        /// returns right away. The thread is stored on the view model so VPNDisconnect can abort
        /// it. Callers are VPNConnect on the UI thread and the automatic retry on the log thread.
        /// </summary>
        public void ConnectToVPNForEndpoint(string activationKey, string vpnNetworkState, string endpointIP)
        {
            if (viewModel == null)
                viewModel = DataContext as EncryptedBrowsingViewModel;

            string title = string.Empty, message = string.Empty;
            try
            {
                var certVpnPath = Directory.GetCurrentDirectory() + "\\openvpn\\x86\\client.ovpn";
                var vpnPath = Directory.GetCurrentDirectory() + "\\openvpn\\x86\\openvpn.exe";
                var logVpnFilePath = LocalAppDataFolder.LocalAppDataEllaLioPath + "\\Log\\trackoffvpn.log";
                // Makes sure the log file exists before openvpn or TailVPNLog use it; the stream
                // from File.Create is disposed at once so no handle stays open. A missing Log
                // folder makes File.Create throw, which the catch below logs.
                if (!File.Exists(logVpnFilePath))
                {
                    File.Create(logVpnFilePath).Dispose();
                }

                // Kept on the view model so TailVPNLog can store it as VPNEndpointSelected once
                // connected and reuse it for an automatic retry.
                viewModel.VpnEndpointSelectedIP = endpointIP;
                // title and message are captured by the lambda and filled through the out
                // parameters, so the failure branch can show the text the view model returned.
                viewModel.certVPNThread = new Thread(() =>
                {
                    // The hardware ID and endpoint are sent along with the activation key; a false
                    // result means no certificate and leads to the failure branch.
                    var flag = viewModel.GetNewVPNCert(activationKey, VPNHelper.GetHardwareID(), endpointIP, out title, out message);
                    if (flag)
                    {
                        // Written only after a certificate was obtained, before the process is
                        // started.
                        configKeyHelper.Update(ConfigKey.IsVPNToConsider, "true");
                        // The process is started when the view model reports no connection, or
                        // when the state passed in is "0", the value VPNDisconnect writes.
                        // ConnectToVPNViaCert runs on this worker thread, so its sleeps do not
                        // block the UI.
                        if (!viewModel.IsVPNConnected || vpnNetworkState == "0")
                        {
                            ConnectToVPNViaCert();
                        }

                        // This lambda runs on the worker thread, so the cursor change has to be
                        // sent to the UI thread.
                        this.Dispatcher.Invoke(() =>
                        {
                            this.ButtonVPNConnect.Cursor = Cursors.Hand;
                        });
                    }
                    else
                    {
                        // Failure path: resets buttons and flags to disconnected, plays the unlock
                        // animation, disconnects through the view model and shows the message from
                        // GetNewVPNCert, all on the UI thread.
                        this.Dispatcher.Invoke(() =>
                        {
                            this.ButtonVPNConnect.Cursor = Cursors.Hand;
                            ToggleUIForVPNConnectivity(false);
                            viewModel.DisconnectVPN();
                            viewModel.VpnMessageBox(title, message, false);
                        });
                    }
                });
                viewModel?.certVPNThread.Start();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "ConnectToVPNForEndpoint");
            }
        }

        /// <summary>
        /// checks the activation key and starts the vpn connection for the endpoint
        /// </summary>
        ///
        private void VPNConnect(string endpointip)
        {
            try
            {
                // Starts a connection attempt after a click. A missing activation key leads to a
                // prompt instead; otherwise the UI enters the connecting state and the certificate
                // thread is started.
                if (viewModel == null) viewModel = DataContext as EncryptedBrowsingViewModel;

                // Read before any state is changed, so the value reflects the last recorded
                // connection state ("4" after a completed connection, "0" after a disconnect).
                var vpnNetworkState = configKeyHelper.GetAppValue(ConfigKey.VpnNetworkState);

                var activationKey = configKeyHelper.GetAppValue(ConfigKey.ActivationKey);
                // A key stored as the literal text "null" in any letter case counts as absent, as
                // does an empty one.
                if (string.IsNullOrEmpty(activationKey) || activationKey.ToLower() == "null")
                {
                    // answer is a nullable bool. If the view model or its prompt delegate is null
                    // it stays null and is handled like a refusal.
                    var answer = viewModel?.ShowEllaLioPromptPopup?.Invoke("ValidateActivationKeyForVPN", Convert.ToString(Dictionary.LanguageDictionary["EnableEncryptedBrowsing"]),
                    Convert.ToString(Dictionary.LanguageDictionary["PleaseEnterActivationKeyToContinue"]),
                    Convert.ToString(Dictionary.LanguageDictionary["ClickHereToPurchaseVPN"]), Convert.ToString(Dictionary.LanguageDictionary["EnterYourEllaLioEliteActivationKey"]),
                    Convert.ToString(Dictionary.LanguageDictionary["Verify"]));
                    // After a confirmed prompt the key and the endpoint list are reloaded, but no
                    // connection is started; the user has to click connect again.
                    if (answer.HasValue && answer.Value)
                    {
                        this.viewModel?.ellaLioHelper?.CheckActivationKeyInRegistry();
                        viewModel?.LoadVPNEndpoints(true);
                    }
                    else
                    {
                        // On refusal the location list is replaced by a single inactive-account
                        // entry, which then becomes the selection.
                        viewModel?.VPNLocationsEndpoint?.Clear();
                        viewModel?.VPNLocationsEndpoint?.Add(Convert.ToString(Dictionary.LanguageDictionary["VpnAccountInactive"]));
                        viewModel.SelectedVPNLocation = viewModel?.VPNLocationsEndpoint?.FirstOrDefault();
                    }
                }
                else
                {
                    string title = string.Empty, message = string.Empty;

                    // The animation and button swap happen before the certificate request so the
                    // user gets feedback at once and can cancel through the disconnect button.
                    ExecuteVPNConnectingAnimation(null);
                    ButtonVPNDisconnect.IsEnabled = true;
                    ButtonVPNConnect.IsEnabled = false;

                    // These flags tell VPNDisconnect that an attempt is underway, so a disconnect
                    // click cancels it instead of reporting that no VPN is active.
                    viewModel.IsVPNConnected = false;
                    viewModel.IsVPNConnectionInProgress = true;

                    if (!viewModel.IsVPNConnected || vpnNetworkState == "0")
                    {
                        // Hands off to the background certificate thread; this method returns
                        // while that work continues.
                        ConnectToVPNForEndpoint(activationKey, vpnNetworkState, endpointip);
                    }
                    else
                    {
                        this.ButtonVPNConnect.Cursor = Cursors.Hand;
                        ToggleUIForVPNConnectivity(false);
                        viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Info"]),
                            Convert.ToString(Dictionary.LanguageDictionary["VPNIsAlreadyConnected"]), false);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception here sets the UI back to disconnected and shows a notification
                // asking the user to allow changes to the computer.
                this.ButtonVPNConnect.Cursor = Cursors.Hand;
                Helper.WriteLogEntries(ex, "EncryptedBrowsingView => ButtonConnectVPN_Click");
                ToggleUIForVPNConnectivity(false);
                viewModel?.ShowEllaLioNotification?.Invoke(Convert.ToString(Dictionary.LanguageDictionary["Alert"]), 
                    Convert.ToString(Dictionary.LanguageDictionary["PleaseSelectYesAndAllowEllaLioToMakeChangesToYourComputerToSuccessfullyActivateVPN"]), NotificationsType.Info);
            }
        }


        /// <summary>
        /// Stops the vpn connection and the threads that run it
        /// </summary>
        ///
        private void VPNDisconnect()
        {
            try
            {
                // Disconnect handler body: if a connection exists, is being set up, or is recorded
                // as "4", it tears it down, aborts both worker threads and resets the stored
                // state; otherwise it only shows a notification.
                var vpnNetworkState = configKeyHelper.GetAppValue(ConfigKey.VpnNetworkState);
                if (viewModel == null) viewModel = DataContext as EncryptedBrowsingViewModel;

                //If connection is in progress need to cancel the connection and if successfull mark as disconnected
                if (viewModel.IsVPNConnected || viewModel.IsVPNConnectionInProgress || vpnNetworkState=="4")
                {
                    // Transmission details are updated before the threads are aborted and the
                    // session counters cleared below.
                    viewModel?.UpdateEncryptedDataTransminsionDetails(); 

                    // The wait cursor stays until the teardown below, including the 200 ms pause,
                    // is finished on the UI thread.
                    this.ButtonVPNDisconnect.Cursor = Cursors.Wait;
                    try
                    {
                        // DisconnectVPN on the view model is called only for a completed
                        // connection; an attempt still being set up is stopped by aborting its
                        // threads.
                        if (vpnNetworkState == "4")
                            viewModel?.DisconnectVPN();

                        //Vpn cancellation
                        try
                        {
                            // Each abort has its own try so a failure on the certificate thread
                            // does not skip the log thread. Aborting the log thread runs its
                            // finally block, which stops the connecting storyboards and clears
                            // IsVPNConnectionInProgress.
                            if (viewModel?.certVPNThread != null)
                                viewModel?.certVPNThread.Abort();
                        }
                        catch (Exception hex)
                        {
                            Helper.WriteLogEntries(hex, "AbortCertificateThread");
                        }
                        try
                        {
                            if (viewModel?.tailVPNThread != null)
                                viewModel?.tailVPNThread.Abort();
                        }
                        catch (Exception hex)
                        {
                            Helper.WriteLogEntries(hex, "AbortTailVPNThread");
                        }
                    }
                    catch (Exception hex)
                    {
                        Helper.WriteLogEntries(hex, "KillCloseEllaLioVPN");
                    }

                    // Writing "0" keeps the constructor from restoring the connected animation on
                    // the next start and keeps TailVPNLog's retry condition, which needs "4", from
                    // firing.
                    viewModel.IsVPNConnected = false;
                    configKeyHelper.Update(ConfigKey.VpnNetworkState, "0");
                    configKeyHelper.Update(ConfigKey.VPNEndpointSelected, "null");
                    // Blocks the UI thread for 200 ms before the session data is cleared and the
                    // buttons are reset.
                    Thread.Sleep(200);

                    //Clear the session data, to record the values only when VPN is ON
                    viewModel.SessionDataEncryptedList?.Clear();
                    // Session counters are emptied so traffic is only recorded while the VPN is
                    // on.
                    viewModel.SessionDataEncrypted = 0;

                    // Sets buttons and flags to disconnected and plays the unlock storyboard; the
                    // privacy score is then refreshed again.
                    ToggleUIForVPNConnectivity(false);
                    viewModel?.UpdatePrivacyScore?.Invoke();
                    this.ButtonVPNDisconnect.Cursor = Cursors.Hand;
                }
                else
                {
                    // Nothing to disconnect: only a notification is shown, and the buttons and
                    // config are left as they are.
                    viewModel?.ShowEllaLioNotification?.Invoke(Convert.ToString(Dictionary.LanguageDictionary["VPNNotActive"]), 
                        Convert.ToString(Dictionary.LanguageDictionary["VPNIsNotCurrentlyActivated"]), NotificationsType.Info);
                }
            }
            catch (Exception ex)
            {
                this.ButtonVPNDisconnect.Cursor = Cursors.Hand;
                ToggleUIForVPNConnectivity(false);
                Helper.WriteLogEntries(ex, "EncryptedBrowsingViewModel => VPNDisconnect");
            }
        }


        /// <summary>
        /// Applies a connected or disconnected state to the view model flags, the two buttons and
        /// the lock or unlock animation. It touches controls, so worker threads reach it through
        /// Dispatcher.BeginInvoke. For example, true disables connect, enables disconnect and plays
        /// board3; false does the reverse and plays board4 unless it already ran.
        /// </summary>
        private void ToggleUIForVPNConnectivity(bool isVpnConnect)
        {
            try
            {
                if (viewModel != null)
                {
                    // The privacy score is refreshed before the flags below change, and
                    // IsVPNConnectionInProgress is cleared for both outcomes.
                    viewModel?.UpdatePrivacyScore?.Invoke();
                    viewModel.IsVPNConnectionInProgress= false;
                    viewModel.IsVPNConnected = isVpnConnect;
                }

                ButtonVPNConnect.IsEnabled = !isVpnConnect;
                ButtonVPNDisconnect.IsEnabled = isVpnConnect;
                ExecuteVPNDisconnectionAnimation(isVpnConnect);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "ToggleUIForVPNConnectivity");
            }
        }

        /// <summary>
        /// starts the vpn process with the certificate configuration
        /// </summary>
        /// 
        public void ConnectToVPNViaCert()
        {
            try
            {
                var certVpnPath = Directory.GetCurrentDirectory() +"\\openvpn\\x86\\ellalio.ovpn";
                var vpnPath = Directory.GetCurrentDirectory() + "\\openvpn\\x86\\openvpn.exe";
                var logVpnFilePath = LocalAppDataFolder.LocalAppDataEllaLioPath + "\\Log\\trackoffvpn.log";
                // The log file is created if missing so the --log target and the tail reader have
                // a file to open.
                if (!File.Exists(logVpnFilePath))
                {
                    File.Create(logVpnFilePath).Dispose();
                }

                //kill process n clear configs
                {
                    // Every running process named openvpn is killed, not only ones started by this
                    // view, with a 200 ms pause after each; for example, two found processes add
                    // 400 ms. An exception from Kill ends the method in the catch without starting
                    // a new process.
                    var tempProc = Process.GetProcessesByName("openvpn");
                    if (tempProc.Length != 0)
                    {
                        foreach (var f in tempProc)
                        {
                            f.Kill();
                            Thread.Sleep(200);
                        }
                    }
                }

                // The paths above are replaced by ones under the installed location read from the
                // machine-wide uninstall registry entry. If the key or its InstallLocation value
                // is absent, the calls below throw and the catch logs it without starting openvpn.
                RegistryKey key = Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\EllaLio");
                string path = key.GetValue("InstallLocation").ToString();
                // The stored location may be wrapped in quotes; they are removed before the
                // openvpn subfolder is appended. For example, a value written with quotes around a
                // folder path becomes the bare path followed by the openvpn x86 subfolder.
                path = path.Replace("\"", "");
                path = path + "\\openvpn\\x86\\";
                certVpnPath = path + "ellalio.ovpn";
                vpnPath = path + "openvpn.exe";

                // --log sends the client's output to the file that TailVPNLog reads. --service
                // CloseEllaLioVPN 0 names an exit event the client watches, so another component
                // can stop it by signalling that event. The window is hidden and no shell is used.
                ProcessStartInfo processStartInfo = new ProcessStartInfo(vpnPath, " --config \"" + certVpnPath + "\" --service CloseEllaLioVPN 0 --log \"" + LocalAppDataFolder.LocalAppDataEllaLioPath + "\\Log\\trackoffvpn.log\"")
                {
                    WindowStyle= ProcessWindowStyle.Hidden,
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    Verb = "runas",
                };

                // The returned Process is not kept; the next connect finds the process by name
                // instead. The 750 ms pause gives openvpn time to start writing before the log
                // thread begins.
                Process proc = Process.Start(processStartInfo);
                Thread.Sleep(750);

                // Stored on the view model so VPNDisconnect can abort it; it runs TailVPNLog until
                // a break, a timeout or an abort.
                viewModel.tailVPNThread = new Thread(() => TailVPNLog());
                viewModel?.tailVPNThread.Start();
                // Transmission details start only after the process and the log thread have been
                // started.
                viewModel?.InitailzeEncryptedDataTransmisionDetail();
            }
            catch (Exception ex)
            {
                //Executed when a user fails to answer prompt or chooses deny
                Helper.WriteLogEntries(ex, "ConnectToVPNViaCert");
            }
        }

        /// <summary>
        /// Tails the log output from the VPN connection
        /// </summary>
        /// 
        private void TailVPNLog()
        {
            // The outer try/finally makes sure the connecting storyboards are stopped and
            // IsVPNConnectionInProgress is cleared however the reading loop ends, including when
            // the thread is aborted.
            try
            {
                try
                {
                    var logVpnFilePath = LocalAppDataFolder.LocalAppDataEllaLioPath +"\\Log\\trackoffvpn.log";

                    // Empty reads wait on wh for at most one second; the watcher sets it when a
                    // file matching its filter changes, ending a wait early.
                    var wh = new AutoResetEvent(false);
                    var fsw = new FileSystemWatcher(LocalAppDataFolder.LocalAppDataEllaLioPath + "\\Log\\");
                    // Pauses one second before the watcher is enabled and the log is opened.
                    Thread.Sleep(1000);
                    fsw.Filter = "ellaliovpn.log";
                    fsw.EnableRaisingEvents = true;
                    fsw.Changed += (s, e) => wh.Set();

                    // Opened read-only with FileShare.ReadWrite so openvpn can keep writing while
                    // this thread reads; reading starts at the beginning of the file.
                    var stream = new FileStream(logVpnFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    using (var reader = new StreamReader(stream))
                    {
                        string line = "";
                        // start is the reference for the 120 second timeout, and isKhonnected
                        // records whether a completed connection was seen.
                        var start = DateTime.Now;
                        bool isKhonnected = false;

                        while (true)
                        {
                            // ReadLine returns null at the current end of the file; the loop then
                            // waits and polls again, which is how new lines are picked up.
                            line = reader.ReadLine();
                            if (line == null)
                                wh.WaitOne(1000);
                            else
                                Console.WriteLine(line);


                            // Completion marker: the state "4" and the endpoint are stored, the
                            // click flag is cleared so later errors stop raising dialogs, and the
                            // connected UI is queued with BeginInvoke so this thread does not wait
                            // for the UI.
                            if (line != null && line.Contains("Initialization Sequence Completed"))
                            {
                                configKeyHelper.Update(ConfigKey.VpnNetworkState, "4");
                                Console.WriteLine("***VPN Activation Successful!!!!");
                                IsVPNConnectClick = false;
                                isKhonnected = true;
                                //Updating VPN endpoint selected only after connecting
                                configKeyHelper.Update(ConfigKey.VPNEndpointSelected, viewModel?.VpnEndpointSelectedIP);
                                this.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    ToggleUIForVPNConnectivity(true);
                                }));
                            }
                            else if (line != null && line.Contains("Cannot allocate TUN/TAP dev dynamically"))
                            {
                                // This branch and most below share one pattern: a known substring
                                // is written to the console and, only for a user-started attempt,
                                // shown in an error dialog; the loop continues. Branch order
                                // matters because only the first matching substring is handled for
                                // each line.
                                Console.WriteLine("Error: Cannot allocate TUN/TAP dev dynamically");
                                if (IsVPNConnectClick)
                                    viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Cannot allocate TUN/TAP dev dynamically", false);
                            }
                            else if (line != null && line.Contains("Cannot load certificate file"))
                            {
                                Console.WriteLine("Error: Cannot load certificate file");
                                if (IsVPNConnectClick)
                                    viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Cannot load certificate file", false);
                            }
                            else if (line != null && line.Contains("Connection Name Could Not Be Connected"))
                            {
                                Console.WriteLine("Connection Name Could Not Be Connected");
                                if (IsVPNConnectClick)
                                    viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Connection Name Could Not Be Connected", false);
                            }
                            else if (line != null && line.Contains("Inactivity timeout (--ping-restart)"))
                            {
                                Console.WriteLine("Error: Inactivity timeout (--ping-restart)");
                                if (IsVPNConnectClick)
                                    viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Inactivity timeout (--ping-restart)", false);
                            }
                            else if (line != null && line.Contains("Private key password verification failed"))
                            {
                                Console.WriteLine("Error: Private key password verification failed");
                                // Unlike its neighbours, this dialog is shown whatever the click
                                // flag is.
                                viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Private key password verification failed", false);
                            }
                            else if (line != null && line.Contains("TCP: connect to address failed, will try again in 5 seconds"))
                            {
                                Console.WriteLine("Error: TCP: connect to address failed, will try again in 5 seconds");
                                if (IsVPNConnectClick)
                                    viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "TCP: connect to address failed, will try again in 5 seconds", false);
                            }
                            else if (line != null && line.Contains("TLS Error: TLS key negotiation failed to occur within 60 seconds"))
                            {
                                Console.WriteLine("Error: TLS Error: TLS key negotiation failed to occur within 60 seconds");
                                if (IsVPNConnectClick)
                                    viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "TLS key negotiation failed to occur within 60 seconds", false);
                            }
                            else if (line != null && line.Contains("Unsafe OpenVPN command detected"))
                            {
                                Console.WriteLine("Error: Unsafe OpenVPN command detected");
                                if (IsVPNConnectClick)
                                    viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Unsafe OpenVPN command detected", false);
                            }
                            else if (line != null && line.Contains("write to TUN/TAP : Input/output error (code=5)"))
                            {
                                Console.WriteLine("Error: write to TUN/TAP : Input/output error (code=5)");
                                if (IsVPNConnectClick)
                                    viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "write to TUN/TAP : Input/output error (code=5)", false);
                            }
                            else if (line != null && line.Contains("You must define CA file (--ca)"))
                            {
                                Console.WriteLine("Error: You must define CA file (--ca) or PKCS#12 file (--pkcs12)");
                                if (IsVPNConnectClick)
                                    viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "You must define CA file (--ca) or PKCS#12 file (--pkcs12)", false);
                            }
                            else if (line != null && line.Contains("Split DNS is being used however no DNS domains are present"))
                            {
                                Console.WriteLine("WARNING: Split DNS is being used however no DNS domains are present");
                                if (IsVPNConnectClick)
                                    viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "WARNING: Split DNS is being used however no DNS domains are present", false);
                            }
                            else if (line != null && line.Contains("The block-outside-dns option has been ignored"))
                            {
                                Console.WriteLine("Warning: The block-outside-dns option has been ignored");
                                if (IsVPNConnectClick)
                                    viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Warning: The block-outside-dns option has been ignored", false);
                            }
                            else if (line != null && line.Contains("All TAP-Windows adapters on this system are currently in use."))
                            {
                                // Reported adapters in use: for a user-started attempt the dialog
                                // is shown and the UI reset; either way the connection is marked
                                // lost and reading continues, so the timeout or a later line ends
                                // the loop.
                                Console.WriteLine("Error: All TAP-Windows adapters on this system are currently in use.");
                                if (IsVPNConnectClick)
                                {
                                    viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "All TAP-Windows adapters on this system are currently in use. Please check your Network Connections.", false);
                                    this.Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        ToggleUIForVPNConnectivity(false);
                                    }));
                                }
                                isKhonnected = false;
                            }
                            else if (line != null && line.Contains("There are no TAP-Windows adapters on this system"))
                            {
                                // No adapters at all: for a user-started attempt the dialog is
                                // shown and a disconnect click is queued on the UI thread. The
                                // loop then ends after a one second pause, so no timeout check
                                // runs for this case.
                                Console.WriteLine("Connection timed out (WSAETIMEDOUT) - Connection lost");
                                if (IsVPNConnectClick)
                                {
                                    viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Error"]) +": TAP Adapter",
                                        Convert.ToString(Dictionary.LanguageDictionary["EllaLioWasUnableToDetectTapAdapter"]), false);
                                    this.Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        ButtonVPNDisconnect_Click(null, null);
                                    }));
                                }
                                isKhonnected = false;
                                Thread.Sleep(1 * 1000);
                                break;
                            }
                            else if (line != null && line.Contains("Exiting due to fatal error"))
                            {
                                // A fatal exit resets the UI only when a completed connection was
                                // seen and the attempt was user-started; reading continues
                                // afterwards.
                                Console.WriteLine("Exiting due to fatal error");
                                if (IsVPNConnectClick)
                                {
                                    viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Error"]),
                                        Convert.ToString(Dictionary.LanguageDictionary["ExitingDueToFatalError"]), false);
                                    if (isKhonnected)
                                    {
                                        this.Dispatcher.BeginInvoke(new Action(() =>
                                        {
                                            ToggleUIForVPNConnectivity(false);
                                        }));
                                    }
                                }
                            }

                            else if (line != null && line.Contains("General failure (ERROR_GEN_FAILURE)"))
                            {
                                // Windows and Winsock error texts from here down follow the shared
                                // pattern and do not end the loop.
                                Console.WriteLine("General failure (ERROR_GEN_FAILURE)");
                                if (IsVPNConnectClick)
                                    viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "General failure (ERROR_GEN_FAILURE)", false);
                            }
                            else if (line != null && line.Contains("I/O Operation in progress (ERROR_IO_PENDING)"))
                            {
                                Console.WriteLine("I/O Operation in progress (ERROR_IO_PENDING)");
                                if (IsVPNConnectClick)
                                    viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "I/O Operation in progress (ERROR_IO_PENDING)", false);
                            }
                            else if (line != null && line.Contains("I/O Operation in progress (WSA_IO_INCOMPLETE)"))
                            {
                                Console.WriteLine("I/O Operation in progress (WSA_IO_INCOMPLETE)");
                                if (IsVPNConnectClick)
                                    viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "I/O Operation in progress (WSA_IO_INCOMPLETE)", false);
                            }
                            else if (line != null && line.Contains("Interrupted system call (WSAEINTR)"))
                            {
                                Console.WriteLine("Interrupted system call (WSAEINTR)");
                                if (IsVPNConnectClick)
                                    viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Interrupted system call (WSAEINTR)", false);
                            }
                            else if (line != null && line.Contains("Bad file number (WSAEBADF)"))
                            {
                                Console.WriteLine("Bad file number (WSAEBADF)");
                                if (IsVPNConnectClick)
                                    viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Bad file number (WSAEBADF)R", false);
                            }
                            else if (line != null && line.Contains("Permission denied (WSAEACCES)"))
                            {
                                Console.WriteLine("Permission denied (WSAEACCES)");
                                if (IsVPNConnectClick)
                                    viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Permission denied (WSAEACCES)", false);
                            }
                            else if (line != null && line.Contains("Bad address (WSAEFAULT)"))
                            {
                                Console.WriteLine("Bad address (WSAEFAULT)");
                                if (IsVPNConnectClick)
                                    viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Bad address (WSAEFAULT)", false);
                            }
                            else if (line != null && line.Contains("Invalid argument (WSAEINVAL)"))
                            {
                                Console.WriteLine("Invalid argument (WSAEINVAL)");
                                if (IsVPNConnectClick)
                                    viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Invalid argument (WSAEINVAL)", false);
                            }
                            else if (line != null && line.Contains("Too many open files (WSAEMFILE)"))
                            {
                                Console.WriteLine("Too many open files (WSAEMFILE)");
                                if (IsVPNConnectClick)
                                    viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Too many open files (WSAEMFILE)", false);
                            }
                            else if (line != null && line.Contains("Operation would block (WSAEWOULDBLOCK)"))
                            {
                                Console.WriteLine("Operation would block (WSAEWOULDBLOCK)");
                                if (IsVPNConnectClick)
                                    viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Operation would block (WSAEWOULDBLOCK)", false);
                            }
                            else if (line != null && line.Contains("Operation now in progress (WSAEINPROGRESS)"))
                            {
                                Console.WriteLine("Operation now in progress (WSAEINPROGRESS)");
                                if (IsVPNConnectClick)
                                    viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Operation now in progress (WSAEINPROGRESS)", false);
                            }
                            else if (line != null && line.Contains("Operation already in progress (WSAEALREADY)"))
                            {
                                Console.WriteLine("Operation already in progress (WSAEALREADY)");
                                if (IsVPNConnectClick)
                                    viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Operation already in progress (WSAEALREADY)", false);
                            }
                            else if (line != null && line.Contains("Destination address required (WSAEDESTADDRREQ)"))
                            {
                                Console.WriteLine("Destination address required (WSAEDESTADDRREQ)");
                                if (IsVPNConnectClick)
                                    viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Destination address required (WSAEDESTADDRREQ)R", false);
                            }
                            else if (line != null && line.Contains("Message too long (WSAEMSGSIZE)"))
                            {
                                Console.WriteLine("Message too long (WSAEMSGSIZE)");
                                if (IsVPNConnectClick)
                                    viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Message too long (WSAEMSGSIZE)", false);
                            }
                            else if (line != null && line.Contains("Protocol wrong type for socket (WSAEPROTOTYPE)"))
                            {
                                Console.WriteLine("Protocol wrong type for socket (WSAEPROTOTYPE)");
                                if (IsVPNConnectClick)
                                    viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Protocol wrong type for socket (WSAEPROTOTYPE)", false);
                            }
                            else if (line != null && line.Contains("Bad protocol option (WSAENOPROTOOPT)"))
                            {
                                Console.WriteLine("Bad protocol option (WSAENOPROTOOPT)");
                                if (IsVPNConnectClick)
                                    viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Bad protocol option (WSAENOPROTOOPT)R", false);
                            }
                            else if (line != null && line.Contains("Protocol not supported (WSAEPROTONOSUPPORT)"))
                            {
                                Console.WriteLine("Protocol not supported (WSAEPROTONOSUPPORT)");
                                if (IsVPNConnectClick)
                                    viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Protocol not supported (WSAEPROTONOSUPPORT", false);
                            }
                            else if (line != null && line.Contains("Socket type not supported (WSAESOCKTNOSUPPORT)"))
                            {
                                Console.WriteLine("Socket type not supported (WSAESOCKTNOSUPPORT)");
                                if (IsVPNConnectClick)
                                    viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Socket type not supported (WSAESOCKTNOSUPPORT)", false);
                            }
                            else if (line != null && line.Contains("Operation not supported on socket (WSAEOPNOTSUPP)"))
                            {
                                Console.WriteLine("Operation not supported on socket (WSAEOPNOTSUPP)");
                                if (IsVPNConnectClick)
                                    viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Operation not supported on socket (WSAEOPNOTSUPP)", false);
                            }
                            else if (line != null && line.Contains("Protocol family not supported (WSAEPFNOSUPPORT)"))
                            {
                                Console.WriteLine("Protocol family not supported (WSAEPFNOSUPPORT)");
                                if (IsVPNConnectClick)
                                    viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Protocol family not supported (WSAEPFNOSUPPORT)", false);
                            }
                            else if (line != null && line.Contains("Address family not supported by protocol family (WSAEAFNOSUPPORT)"))
                            {
                                Console.WriteLine("Address family not supported by protocol family (WSAEAFNOSUPPORT)");
                                if (IsVPNConnectClick)
                                    viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Address family not supported by protocol family (WSAEAFNOSUPPORT)", false);
                            }
                            else if (line != null && line.Contains("Address already in use (WSAEADDRINUSE)"))
                            {
                                Console.WriteLine("Address already in use (WSAEADDRINUSE)");
                                if (IsVPNConnectClick)
                                    viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Address already in use (WSAEADDRINUSE)", false);
                            }
                            else if (line != null && line.Contains("Network is down (WSAENETDOWN)"))
                            {
                                Console.WriteLine("Network is down (WSAENETDOWN)");
                                if (IsVPNConnectClick)
                                    viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Network is down (WSAENETDOWN)", false);
                            }
                            else if (line != null && line.Contains("Network is unreachable (WSAENETUNREACH)"))
                            {
                                Console.WriteLine("Network is unreachable (WSAENETUNREACH)");
                                if (IsVPNConnectClick)
                                    viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Network is unreachable (WSAENETUNREACH)", false);
                            }
                            else if (line != null && line.Contains("Net dropped connection or reset (WSAENETRESET)"))
                            {
                                Console.WriteLine("Net dropped connection or reset (WSAENETRESET)");
                                if (IsVPNConnectClick)
                                    viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Net dropped connection or reset (WSAENETRESET)", false);
                            }
                            else if (line != null && line.Contains("Software caused connection abort (WSAECONNABORTED)"))
                            {
                                Console.WriteLine("Software caused connection abort (WSAECONNABORTED)");
                                if (IsVPNConnectClick)
                                    viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Software caused connection abort (WSAECONNABORTED)", false);
                            }
                            else if (line != null && line.Contains("Connection reset by peer (WSAECONNRESET)"))
                            {
                                Console.WriteLine("Connection reset by peer (WSAECONNRESET)");
                                if (IsVPNConnectClick)
                                    viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Connection reset by peer (WSAECONNRESET)", false);
                            }
                            else if (line != null && line.Contains("No buffer space available (WSAENOBUFS)"))
                            {
                                Console.WriteLine("No buffer space available (WSAENOBUFS)");
                                if (IsVPNConnectClick)
                                    viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "No buffer space available (WSAENOBUFS)", false);
                            }
                            else if (line != null && line.Contains("Socket is already connected (WSAEISCONN)"))
                            {
                                Console.WriteLine("Socket is already connected (WSAEISCONN)");
                                if (IsVPNConnectClick)
                                    viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Socket is already connected (WSAEISCONN)", false);
                            }
                            else if (line != null && line.Contains("Socket is not connected (WSAENOTCONN)"))
                            {
                                Console.WriteLine("Socket is not connected (WSAENOTCONN)");
                                if (IsVPNConnectClick)
                                    viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Socket is not connected (WSAENOTCONN)", false);
                            }

                            else if (line != null && line.Contains("Connection timed out (WSAETIMEDOUT)"))
                            {
                                // A time-out after a completed connection is reported as a lost
                                // connection, with true passed to the message box, and before
                                // completion as a connection not found. For a user-started attempt
                                // both queue a disconnect click, and the loop ends in both cases.
                                if (isKhonnected)
                                {
                                    Console.WriteLine("Connection timed out (WSAETIMEDOUT) - Connection lost");
                                    if (IsVPNConnectClick)
                                    {
                                        viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["ConnectionLost"]),
                                            Convert.ToString(Dictionary.LanguageDictionary["EllaLioVPNHasLostConnection"]), true);
                                        this.Dispatcher.BeginInvoke(new Action(() =>
                                        {
                                            ButtonVPNDisconnect_Click(null, null);
                                        }));
                                    }
                                    isKhonnected = false;
                                }
                                else
                                {
                                    Console.WriteLine("Connection timed out (WSAETIMEDOUT) - Connection not found");
                                    if (IsVPNConnectClick)
                                    {
                                        viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["ConnectionNotFound"]),
                                            Convert.ToString(Dictionary.LanguageDictionary["EllaLioVPNCannotDetect"]), false);
                                        this.Dispatcher.BeginInvoke(new Action(() =>
                                        {
                                            ButtonVPNDisconnect_Click(null, null);
                                        }));
                                    }
                                }
                                break;
                            }
                            else if (line != null && line.Contains("Connection refused (WSAECONNREFUSED)"))
                            {
                                // Refused connections follow the shared pattern; openvpn keeps
                                // running and reading continues until the timeout below.
                                Console.WriteLine("Connection refused (WSAECONNREFUSED)");
                                if (IsVPNConnectClick)
                                    viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Connection refused (WSAECONNREFUSED)", false);
                            }
                            else if (line != null && line.Contains("Too many levels of symbolic links (WSAELOOP)"))
                            {
                                Console.WriteLine("Too many levels of symbolic links (WSAELOOP)");
                                if (IsVPNConnectClick)
                                    viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Too many levels of symbolic links (WSAELOOP)", false);
                            }
                            else if (line != null && line.Contains("File name too long (WSAENAMETOOLONG)"))
                            {
                                Console.WriteLine("File name too long (WSAENAMETOOLONG)");
                                if (IsVPNConnectClick)
                                    viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "File name too long (WSAENAMETOOLONG)", false);
                            }
                            else if (line != null && line.Contains("Host is down (WSAEHOSTDOWN)"))
                            {
                                Console.WriteLine("Host is down (WSAEHOSTDOWN)");
                                if (IsVPNConnectClick)
                                    viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Host is down (WSAEHOSTDOWN)", false);
                            }
                            else if (line != null && line.Contains("No Route to Host (WSAEHOSTUNREACH)"))
                            {
                                Console.WriteLine("No Route to Host (WSAEHOSTUNREACH)");
                                if (IsVPNConnectClick)
                                    viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "No Route to Host (WSAEHOSTUNREACH", false);
                            }
                            else if (line != null && line.Contains("Directory not empty (WSAENOTEMPTY)"))
                            {
                                Console.WriteLine("Directory not empty (WSAENOTEMPTY)");
                                if (IsVPNConnectClick)
                                    viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Directory not empty (WSAENOTEMPTY)", false);
                            }
                            else if (line != null && line.Contains("Too many processes (WSAEPROCLIM)"))
                            {
                                Console.WriteLine("Too many processes (WSAEPROCLIM)");
                                if (IsVPNConnectClick)
                                    viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Too many processes (WSAEPROCLIM)", false);
                            }
                            else if (line != null && line.Contains("Too many users (WSAEUSERS)"))
                            {
                                Console.WriteLine("Too many users (WSAEUSERS)");
                                if (IsVPNConnectClick)
                                    viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Too many users (WSAEUSERS)", false);
                            }
                            else if (line != null && line.Contains("Disc Quota Exceeded (WSAEDQUOT)"))
                            {
                                Console.WriteLine("Disc Quota Exceeded (WSAEDQUOT)");
                                if (IsVPNConnectClick)
                                    viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Disc Quota Exceeded (WSAEDQUOT)", false);
                            }
                            else if (line != null && line.Contains("Stale NFS file handle (WSAESTALE)"))
                            {
                                Console.WriteLine("Stale NFS file handle (WSAESTALE)");
                                if (IsVPNConnectClick)
                                    viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Stale NFS file handle (WSAESTALE)", false);
                            }
                            else if (line != null && line.Contains("Network SubSystem is unavailable (WSASYSNOTREADY)"))
                            {
                                Console.WriteLine("Network SubSystem is unavailable (WSASYSNOTREADY)");
                                if (IsVPNConnectClick)
                                    viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Network SubSystem is unavailable (WSASYSNOTREADY)", false);
                            }
                            else if (line != null && line.Contains("WINSOCK DLL Version out of range (WSAVERNOTSUPPORTED)"))
                            {
                                Console.WriteLine("WINSOCK DLL Version out of range (WSAVERNOTSUPPORTED)");
                                if (IsVPNConnectClick)
                                    viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "WINSOCK DLL Version out of range (WSAVERNOTSUPPORTED)", false);
                            }
                            else if (line != null && line.Contains("Successful WSASTARTUP not yet performed (WSANOTINITIALISED)"))
                            {
                                Console.WriteLine("Successful WSASTARTUP not yet performed (WSANOTINITIALISED)");
                                if (IsVPNConnectClick)
                                    viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Successful WSASTARTUP not yet performed (WSANOTINITIALISED)", false);
                            }
                            else if (line != null && line.Contains("Too many levels of remote in path (WSAEREMOTE)"))
                            {
                                Console.WriteLine("Too many levels of remote in path (WSAEREMOTE)");
                                if (IsVPNConnectClick)
                                    viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Too many levels of remote in path (WSAEREMOTE)", false);
                            }
                            else if (line != null && line.Contains("Host not found (WSAHOST_NOT_FOUND)"))
                            {
                                Console.WriteLine("Host not found (WSAHOST_NOT_FOUND)");
                                if (IsVPNConnectClick)
                                    viewModel?.VpnMessageBox(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Host not found (WSAHOST_NOT_FOUND)", false);
                            }

                            // Checked after every line or empty wait, so it runs about once a
                            // second while the log is quiet. Example: with no completion line, the
                            // first check after 120 seconds queues the disconnected UI and ends
                            // the loop. Once connected, isKhonnected is true and this never fires.
                            if ((DateTime.Now - start).TotalSeconds > 120 && !isKhonnected)
                            {
                                this.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    ToggleUIForVPNConnectivity(false);
                                }));
                                Console.WriteLine("**Timeout hit when connecting to VPN process");
                                break;
                            }
                        }

                        // Retry runs only after a loop exit without a completed connection, while
                        // the stored state is still "4", no click is pending and the budget is
                        // above zero. It runs on this thread and starts a new certificate thread,
                        // which starts its own log thread; this thread then ends below.
                        if (!isKhonnected && configKeyHelper.GetAppValue(ConfigKey.VpnNetworkState) == "4" && !IsVPNConnectClick && MaxVPNReConnectTry > 0)
                        {
                            MaxVPNReConnectTry--;
                            ExecuteVPNConnectingAnimation(null);
                            ConnectToVPNForEndpoint(configKeyHelper.GetAppValue(ConfigKey.ActivationKey), "4", viewModel.VpnEndpointSelectedIP);
                        }
                    }
                    // Resources are released only when the loop exits normally. The abort that
                    // follows raises an exception in this thread, caught by the handler below,
                    // which logs it and queues a disconnected UI update.
                    stream.Close();
                    fsw.Dispose();
                    wh.Close();
                    Thread.CurrentThread.Abort();
                }
                catch (Exception lex)
                {
                    // Any error while reading queues the disconnected UI on the UI thread without
                    // waiting and logs the exception.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        ToggleUIForVPNConnectivity(false);
                    }));
                    Helper.WriteLogEntries(lex, "EncryptedBrowsingView => TailVPNLog");
                }
            }
            finally
            {
                // Stopping the storyboards touches UI objects, so it is queued to the Dispatcher;
                // the in-progress flag is cleared directly from this thread.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    board?.Stop(this);
                    board2?.Stop(this);
                }));
                
                viewModel.IsVPNConnectionInProgress = false;
            }
        }

        /// <summary>
        /// Opening the location dropdown only sends an analytics event, picking up the view model
        /// from DataContext first if needed.
        /// </summary>
        private void ComboBoxVPNLocation_DropDownOpened(object sender, EventArgs e)
        {
            try
            {
                if (this.viewModel == null)
                    this.viewModel = this.DataContext as EncryptedBrowsingViewModel;

                gaHelper.EventActionCallout(GAConfig.EventScreen.EncryptedBrowsing, GAConfig.EventCategory.Screen, GAConfig.EventAction.Destination_Click, GAConfig.EventLabel.vpn_location_dropdown, string.Empty,
                    viewModel?.GetGACDParameters(string.Empty, string.Empty));
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "ComboBoxVPNLocation_DropDownOpened");
            }
        }
    }
}

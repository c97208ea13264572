/*
 * Shows an HTML in-product message inside a WPF control by hosting a WinForms WebBrowser in a
 * WindowsFormsHost, then sizes and positions the parent Popup to fit the rendered page. The
 * constructor bumps a registry counter of messages seen, wires the browser events and loads the
 * HTML string. When loading completes, hidden page fields feed an analytics model, one screen hit
 * is sent per instance, and the page's scroll size sets NWidth and NHeight. Clicks on elements
 * with a data-action JSON attribute either act at once (close the popup, send an analytics event)
 * or add to a command string that is stored in a config key and signalled through a named system
 * event. Loaded and Unloaded set and clear a static open flag on TaskbarIcon.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.ComponentModel;
using GalveVel.ModelHelper;
using GalveVel.Models;
using EllaLio.Models;
using Newtonsoft.Json;
using Hardcodet.Wpf.TaskbarNotification;
using Priroto.ModelHelper;
using System.Threading;
using System.Windows.Controls.Primitives;
using System.Windows.Forms.Integration;
using UserControl = System.Windows.Controls.UserControl;
using WebBrowser = System.Windows.Forms.WebBrowser;

namespace GalveVel.CustomControl
{
    /// <summary>
    /// Interaction logic for IPMNotification.xaml
    /// </summary>
    public partial class IPMNotification : UserControl, INotifyPropertyChanged
    {
        #region Property
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for bindings; DataContext is this control, so NWidth and NHeight
        /// changes reach them.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            // take a copy to prevent thread issues
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
        /// <summary>
        /// Captured when loading completes so the click handler can attach to it.
        /// </summary>
        private HtmlDocument htmlDocument;
        private WebBrowser browser = new WebBrowser();
        /// <summary>
        /// Its Location decides how the parent popup is placed once the page is measured.
        /// </summary>
        private IPMResponse IPMResponse;
        /// <summary>
        /// Filled from hidden page fields on each DocumentCompleted and passed to every analytics
        /// callout, including click events.
        /// </summary>
        private IPMGAModel ipmGa = null;
        /// <summary>
        /// Keeps the screen hit to at most one per control even if DocumentCompleted fires more
        /// than once.
        /// </summary>
        private bool isScreenExecuted = false;
        GoogleAnalyticsHelper gaHelper = new GoogleAnalyticsHelper();

        /// <summary>
        /// Width in WPF device-independent units, derived from the page's pixel size; 0 until a
        /// page is measured.
        /// </summary>
        private double nWidth;
        public double NWidth
        {
            get
            {
                return nWidth;
            }
            set
            {
                nWidth = value;
                OnPropertyChanged("NWidth");
            }
        }
        private double nHeight;
        public double NHeight
        {
            get
            {
                return nHeight;
            }
            set
            {
                nHeight = value;
                OnPropertyChanged("NHeight");
            }
        }
        #endregion

        #region Constructor
        public IPMNotification(string html, IPMResponse ipmResponse)
        {
            try
            {
                ipmGa = null;
                // Set before InitializeComponent so bindings to NWidth and NHeight resolve against
                // this instance.
                DataContext = this;
                IPMResponse = ipmResponse;
                InitializeComponent();

                int IPMSeen = 0;
                // A missing or non-numeric value leaves TryParse at 0, so the first write stores
                // 1; a stored "3" becomes 4.
                int.TryParse(Convert.ToString(Constants.EllaLioRegistryKey.TimenVersion.GetValue(Constants.IPMConfig.freemiumIPMSeen)), out IPMSeen);
                Constants.EllaLioRegistryKey.TimenVersion.SetValue(Constants.IPMConfig.freemiumIPMSeen, IPMSeen = IPMSeen + 1);

                // Start collapsed until the loaded page has been measured.
                NWidth = 0;
                NHeight = 0;

                browser.IsWebBrowserContextMenuEnabled = false;
                browser.ScriptErrorsSuppressed = true;
                // Handlers are attached before DocumentText is set so the initial load's events
                // are not missed.
                browser.Navigating += new WebBrowserNavigatingEventHandler(browser_Navigating);
                browser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(browser_DocumentCompleted);
                // Assigning DocumentText starts a navigation, which runs browser_Navigating and
                // later browser_DocumentCompleted.
                browser.DocumentText = html;
                winFormHost.Child = browser;
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so the control still exists but may show
                // nothing.
                Helper.WriteLogEntries(ex, "IPMNotification", "Error");
            }
        }

        /// <summary>
        /// Zeroes the size on every navigation so the control collapses until DocumentCompleted
        /// measures the new page.
        /// </summary>
        private void browser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            try
            {
                NWidth = 0;
                NHeight = 0;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "browser_Navigating", "Error");
            }
        }

        private void browser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            try
            {
                string tag = ((WebBrowser)sender).Document.ActiveElement.TagName;
                htmlDocument = browser.Document;
                // A click handler is added to the document each time loading completes.
                htmlDocument.Click += new HtmlElementEventHandler(browser_DocumentClick);

                // Each lookup is null-conditional, so a missing hidden field leaves that property
                // null instead of throwing.
                ipmGa = new IPMGAModel
                {
                    TrackingID = htmlDocument?.GetElementById("hdnGATrackingID")?.GetAttribute("value"),
                    UserGuid = htmlDocument?.GetElementById("hdnGAUserGuid")?.GetAttribute("value"),
                    AppName = htmlDocument?.GetElementById("hdnGAAppName")?.GetAttribute("value"),
                    AppVersion = htmlDocument?.GetElementById("hdnAppVersion")?.GetAttribute("value"),
                    BuildVersion = htmlDocument?.GetElementById("hdnGATrackingID")?.GetAttribute("value"),
                    AppLanguage = htmlDocument?.GetElementById("hdnGALanguage")?.GetAttribute("value"),
                    LicenseType = htmlDocument?.GetElementById("hdnLicenseType")?.GetAttribute("value"),
                    ScreenName = htmlDocument?.GetElementById("hdnGAScreenName")?.GetAttribute("value"),
                };

                // Needs a non-blank tracking ID and screen name; the flag is set before the call,
                // so a failing call is not retried.
                if(!isScreenExecuted && ipmGa != null 
                    && !String.IsNullOrWhiteSpace(ipmGa.TrackingID) && !String.IsNullOrWhiteSpace(ipmGa.ScreenName))
                {
                    isScreenExecuted = true;
                    // First argument false here, versus true for click events; the event fields
                    // are null.
                    gaHelper.IPMGACallout(false, ipmGa, null, null, null, null);
                }

                // ScrollRectangle of the body's parent, the root html element, gives the full
                // rendered page size in device pixels.
                dynamic document = browser.Document;
                var rect = document.Body.Parent.ScrollRectangle;

                PresentationSource source = PresentationSource.FromVisual(this);
                // Divides by the DPI scale to get WPF units: at 150% scaling M11 is 1.5, so a 600
                // px page gives 400.
                NWidth = rect.Width * (1 / source.CompositionTarget.TransformToDevice.M11);
                NHeight = rect.Height * (1 / source.CompositionTarget.TransformToDevice.M22);
                // A parent of another type makes this cast throw, which the outer catch logs.
                Popup ppWindow = ((Popup)this.Parent);
                if ((IPMResponse.Location == BalloonPosition.TopRight.ToString() || IPMResponse.Location == BalloonPosition.BottomRight.ToString())
                    && ppWindow != null)
                {
                    // Bottom-aligns the popup one unit above the work area's bottom: bottom 1040
                    // and height 300 give 739.
                    ppWindow.VerticalOffset = SystemParameters.WorkArea.BottomRight.Y - NHeight - 1;
                }
                else if (IPMResponse.Location == BalloonPosition.Popup.ToString())
                {

                    // Centres on the primary screen: width 1920 and NWidth 400 give 760.
                    ppWindow.HorizontalOffset = (SystemParameters.FullPrimaryScreenWidth - NWidth) / 2;
                    ppWindow.VerticalOffset = (SystemParameters.FullPrimaryScreenHeight - NHeight) / 2;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "browser_DocumentCompleted", "Error");
            }
        }

        /// <summary>
        /// Runs on any click in the page; only the active element's data-action attribute is acted
        /// on.
        /// </summary>
        private void browser_DocumentClick(object sender, HtmlElementEventArgs e)
        {
            try
            {
                HtmlDocument document = browser.Document;
                // Expected to hold a JSON array of action objects, for example
                // [{"action":"destination","param":"home"}].
                var dataEnabled = document.ActiveElement.GetAttribute("data-action");
                if (!String.IsNullOrWhiteSpace(dataEnabled))
                {
                    List<IPMDataAction> ipmModelActions = new List<IPMDataAction>();
                    try
                    {
                        // On a parse error the empty list stays, so nothing runs; a JSON null
                        // result is skipped below.
                        ipmModelActions = JsonConvert.DeserializeObject<List<IPMDataAction>>(dataEnabled);
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteLogEntries(ex, "browser_DocumentClick - Action Parse", "Error");
                    }
                    if (ipmModelActions != null)
                    {
                        // Link and destination actions accumulate here so a single command carries
                        // all of them.
                        string command = String.Empty;
                        foreach (IPMDataAction ipmAction in ipmModelActions)
                        {
                            if (!String.IsNullOrWhiteSpace(ipmAction.action))
                            {
                                // Each action has its own try, so one failing action does not stop
                                // the rest.
                                try
                                {
                                    // Matching ignores case and surrounding spaces.
                                    switch (ipmAction.action.ToLower().Trim())
                                    {
                                        case "selfclose":
                                            Popup ppWindow = ((Popup)this.Parent);
                                            if (ppWindow != null)
                                            {
                                                var child = ppWindow.Child;
                                                ppWindow.IsOpen = false;
                                            }
                                            break;
                                        case "openlinkinbrowser":
                                            // Each case appends " -action=name -name=param"; after
                                            // trimming, a lone destination "home" gives
                                            // "-action=destination -destination=home".
                                            command += " -action=openlinkinbrowser -openlinkinbrowser=" + ipmAction.param;
                                            break;
                                        case "openpurchaseurlinbrowser":
                                            command += " -action=openpurchaseurlinbrowser -openpurchaseurlinbrowser=" + ipmAction.param;
                                            break;
                                        case "destination":
                                            command += " -action=destination -destination=" + ipmAction.param;
                                            break;
                                        case "gaevent":

                                            // Comma-separated category, action, label and
                                            // description; missing positions become empty, so
                                            // "a,b" leaves label and description empty. A null
                                            // param throws and is logged per action.
                                            string[] gaparam = ipmAction.param.Split(',');
                                            string eventcategory = (((gaparam != null) && (gaparam.Length >= 1)) ? gaparam[0] : String.Empty);
                                            string eventaction = (((gaparam != null) && (gaparam.Length >= 2)) ? gaparam[1] : String.Empty);
                                            string eventlabel = (((gaparam != null) && (gaparam.Length >= 3)) ? gaparam[2] : String.Empty);
                                            string eventhitdescription = (((gaparam != null) && (gaparam.Length >= 4)) ? gaparam[3] : String.Empty);

                                            gaHelper.IPMGACallout(true, ipmGa, eventcategory, eventaction, eventlabel, eventhitdescription);

                                            break;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteLogEntries(ex, "browser_DocumentClick - ActionExecution", "Error");
                                }
                            }
                        }
                        // Only link or destination actions produce a command; closing and
                        // analytics need none.
                        if(!String.IsNullOrWhiteSpace(command))
                        {
                            UpdateCommandAndRaiseEvent(command.Trim(' '));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "browser_DocumentClick", "Error");
            }
        }

        /// <summary>
        /// Passes a command to whatever listens on the named event: the value is written to the
        /// CommandArgs config key first, so a listener woken by the signal reads the new value.
        /// </summary>
        public void UpdateCommandAndRaiseEvent(String command)
        {
            try
            {
                ConfigKeyHelper objHelper = new ConfigKeyHelper();
                objHelper.Update("CommandArgs", command);

                // Opens or creates the named manual-reset event; once set it stays signalled until
                // something resets it.
                EventWaitHandle eventWaitHandle = new EventWaitHandle(false, EventResetMode.ManualReset, "TO-GLOBAL_EllaLioDataListener");
                eventWaitHandle.Set();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "UpdateCommandAndRaiseEvent", "Error");
            }
        }

        /// <summary>
        /// The static flag marks that a message is on screen while this control is loaded.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                TaskbarIcon.IsIPMOpen = true;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "IPMNotification => UserControl_Loaded", "Error");
            }
        }

        /// <summary>
        /// Clears the flag set in UserControl_Loaded when the control leaves the visual tree.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                TaskbarIcon.IsIPMOpen = false;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "IPMNotification => UserControl_Unloaded", "Error");
            }
        }
        #endregion
    }
}

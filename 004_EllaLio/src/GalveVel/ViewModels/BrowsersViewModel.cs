using GalaSoft.MvvmLight.Command;
using Priroto.EllaLio;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using GalveVel.Models;
using GalveVel.ModelHelper;
using System.Windows.Threading;
using static GalveVel.ModelHelper.Constants;
using System.Windows.Controls;

namespace GalveVel.ViewModels
{
    /// <summary>
    /// Talks to its view only through the public Action fields; each is invoked with ?., so a
    /// callback that was never assigned is skipped silently.
    /// </summary>
    public class BrowsersViewModel: BaseViewModel
    {
        #region Delegates
        /// <summary>
        /// Invoked with a status that has only the toggled browser's flag set, so the view can show
        /// extension instructions for that one browser.
        /// </summary>
        public Action<BrowserStatus> OpenExtensionInstructionView;
        public Action<BrowserStatus> UpdateBrowserStatus;
        /// <summary>
        /// Called with a localized message plus a constant naming the notification kind, either
        /// FingerprintChanged or FingerprintRestored.
        /// </summary>
        public Action<string,string> ShowBollonNotification;
        /// <summary>
        /// Not assigned by the constructor, so it stays null unless the host sets it; it is invoked
        /// with false after each successful fingerprint change.
        /// </summary>
        public Action<bool> UpdateFreeObfuscationCount;
        public Action OpenEllaLioUpgradeView;
        public Action UpdatePrivacyScore;
        #endregion
        #region Private members
        private BrowserStatus StatusToOpenSingleBrowser;
        #endregion
        #region Commands
        public RelayCommand<string> BrowsersObfuscationCommand
        {
            get
            {
                return new RelayCommand<string>(ExecuteBrowsersObfuscation);
            }
        }
        /// <summary>
        /// Logs an analytics click and then opens a help page on a background task.
        /// </summary>
        public RelayCommand WhyBrowserExtensionCommand
        {
            get
            {
                return new RelayCommand(ExecuteWhyBrowserExtensionClick);
            }
        }
        /// <summary>
        /// Same pattern as WhyBrowserExtensionCommand, with a different analytics label and help
        /// page.
        /// </summary>
        public RelayCommand WhatIsFingerprintCommand
        {
            get
            {
                return new RelayCommand(ExecuteWhatIsFingerprintClick);
            }
        }
        #endregion
        #region Properties
        /// <summary>
        /// Optional. When unset, the usage events below are sent with null additional parameters.
        /// </summary>
        public Func<string, string, Dictionary<string, string>> GetGACDParameters;
        private bool _isIEBrowserEnabled;
        /// <summary>
        /// Besides storing the value, the setter points the shared browser field at
        /// InternetExplorer, copies the value into BrowserStatus.IE and pushes the status out.
        /// Unlike the other four Enabled setters it leaves extensionID unchanged, so extensionID
        /// still names whichever browser was assigned before.
        /// </summary>
        public bool IsIEBrowserEnabled
        {
            get
            {
                return _isIEBrowserEnabled;
            }
            set
            {
                _isIEBrowserEnabled = value;
                this.OnPropertyChanged("IsIEBrowserEnabled");
                this.browser = AllowedBrowsers.InternetExplorer;
                this.BrowserStatus.IE = value;
                UpdateBrowserStatus?.Invoke(this.BrowserStatus);
            }
        }
        private bool _isIEBrowserSectionEnabled;
        /// <summary>
        /// Means the browser is installed, as reported by GetBrowserInstallationStatus; it is set
        /// only from the load continuation, and its setter only raises change notification, with no
        /// effect on browser or BrowserStatus.
        /// </summary>
        public bool IsIEBrowserSectionEnabled
        {
            get
            {
                return _isIEBrowserSectionEnabled;
            }
            set
            {
                _isIEBrowserSectionEnabled = value;
                this.OnPropertyChanged("IsIEBrowserSectionEnabled");
            }
        }

        private bool _isChromeBrowserEnabled;
        /// <summary>
        /// Any assignment, even of the same value or from code instead of the toggle, rewrites
        /// browser and extensionID; a pending task that reads those fields afterwards acts on
        /// GoogleChrome.
        /// </summary>
        public bool IsChromeBrowserEnabled
        {
            get
            {
                return _isChromeBrowserEnabled;
            }
            set
            {
                _isChromeBrowserEnabled = value;
                this.OnPropertyChanged("IsChromeBrowserEnabled");
                this.browser = AllowedBrowsers.GoogleChrome;
                this.extensionID = Constants.ConfigKey.ChromeExtensionID;
                this.BrowserStatus.Chrome = value;
                UpdateBrowserStatus?.Invoke(this.BrowserStatus);
            }
        }
        private bool _isChromeBrowserSectionEnabled;
        public bool IsChromeBrowserSectionEnabled
        {
            get
            {
                return _isChromeBrowserSectionEnabled;
            }
            set
            {
                _isChromeBrowserSectionEnabled = value;
                this.OnPropertyChanged("IsChromeBrowserSectionEnabled");
            }
        }

        private bool _isFireFoxBrowserEnabled;
        /// <summary>
        /// Same side effects as the other Enabled setters; here BrowserStatus is updated before
        /// extensionID, which makes no difference because nothing reads them in between.
        /// </summary>
        public bool IsFireFoxBrowserEnabled
        {
            get
            {
                return _isFireFoxBrowserEnabled;
            }
            set
            {
                _isFireFoxBrowserEnabled = value;
                this.OnPropertyChanged("IsFireFoxBrowserEnabled");
                this.browser = AllowedBrowsers.MozillaFirefox;
                this.BrowserStatus.Firefox = value;
                this.extensionID = Constants.ConfigKey.FirefoxExtensionID;
                UpdateBrowserStatus?.Invoke(this.BrowserStatus);
            }
        }
        private bool _isFireFoxBrowserSectionEnabled;
        public bool IsFireFoxBrowserSectionEnabled
        {
            get
            {
                return _isFireFoxBrowserSectionEnabled;
            }
            set
            {
                _isFireFoxBrowserSectionEnabled = value;
                this.OnPropertyChanged("IsFireFoxBrowserSectionEnabled");
            }
        }
        private bool _isEdgeBrowserEnabled;
        public bool IsEdgeBrowserEnabled
        {
            get
            {
                return _isEdgeBrowserEnabled;
            }
            set
            {
                _isEdgeBrowserEnabled = value;
                this.OnPropertyChanged("IsEdgeBrowserEnabled");
                this.browser = AllowedBrowsers.MicrosoftEdge;
                this.extensionID = Constants.ConfigKey.EdgeExtensionID;
                this.BrowserStatus.Edge = value;
                UpdateBrowserStatus?.Invoke(this.BrowserStatus);
            }
        }
        private bool _isEdgeBrowserSectionEnabled;
        public bool IsEdgeBrowserSectionEnabled
        {
            get
            {
                return _isEdgeBrowserSectionEnabled;
            }
            set
            {
                _isEdgeBrowserSectionEnabled = value;
                this.OnPropertyChanged("IsEdgeBrowserSectionEnabled");
            }
        }
        private bool _isOperaBrowserEnabled;
        /// <summary>
        /// Like the GoogleChrome and MozillaFirefox setters, this one takes part in the extension
        /// check at load, where a saved on state is kept only if the extension is enabled.
        /// </summary>
        public bool IsOperaBrowserEnabled
        {
            get
            {
                return _isOperaBrowserEnabled;
            }
            set
            {
                _isOperaBrowserEnabled = value;
                this.OnPropertyChanged("IsOperaBrowserEnabled");
                this.browser = AllowedBrowsers.Opera;
                this.BrowserStatus.Opera = value;
                this.extensionID = Constants.ConfigKey.OperaExtensionID;
                UpdateBrowserStatus?.Invoke(this.BrowserStatus);
            }
        }
        private bool _isOperaBrowserSectionEnabled;
        public bool IsOperaBrowserSectionEnabled
        {
            get
            {
                return _isOperaBrowserSectionEnabled;
            }
            set
            {
                _isOperaBrowserSectionEnabled = value;
                this.OnPropertyChanged("IsOperaBrowserSectionEnabled");
            }
        }
        private string numberOfTrackers;
        /// <summary>
        /// Holds a complete localized sentence, or an empty string when there is no positive count;
        /// only GetNumberOfTrackers assigns it.
        /// </summary>
        public string NumberOfTrackers
        {
            get { return numberOfTrackers; }
            set { numberOfTrackers = value; this.OnPropertyChanged("NumberOfTrackers"); }
        }

        /// <summary>
        /// Built fresh on each read from fixed purchase-URL parameters, so it never reflects any
        /// state of this view model.
        /// </summary>
        public ProtectionContent ParamUrl
        {
            get
            {
                return new ProtectionContent(PurchaseURLParams.BrowserScreen, PurchaseURLParams.GetProtectionBack, true);
            }
        }
        private Priroto.EllaLio.BrowserFingerprinting bfp = new Priroto.EllaLio.BrowserFingerprinting();
        /// <summary>
        /// Mutated by every Enabled setter and passed to UpdateBrowserStatus; its flags mirror the
        /// Enabled properties, not installation.
        /// </summary>
        private Models.BrowserStatus BrowserStatus = new Models.BrowserStatus();
        private Priroto.ModelHelper.ConfigKeyHelper configKeyHelper = new Priroto.ModelHelper.ConfigKeyHelper();
        private ModelHelper.EllaLioHelper ellaLioHelper = new ModelHelper.EllaLioHelper();
        private AllowedBrowsers? browser = null;
        private string extensionID = string.Empty;
        #endregion
        #region GA members
        /// <summary>
        /// Sends the analytics events for toggles and help-link clicks.
        /// </summary>
        public GoogleAnalyticsHelper gaHelper = new GoogleAnalyticsHelper();
        #endregion
        /// <summary>
        /// LoadBrowsersTabDetails only schedules its work and returns at once, so the flags fill in
        /// later on pool threads. An exception anywhere here is logged, and the instance is still
        /// returned.
        /// </summary>
        public BrowsersViewModel(Action<BrowserStatus> openExtensionInstructionView, Action<string,string> showBollonNotification, Action<BrowserStatus> updateBrowserStatus, Action updatePrivacyScore)
        {
            try
            {
                // The callbacks are stored before loading starts, so the load continuation finds
                // them set when it runs later.
                OpenExtensionInstructionView = openExtensionInstructionView;
                ShowBollonNotification = showBollonNotification;
                UpdateBrowserStatus = updateBrowserStatus;
                UpdatePrivacyScore = updatePrivacyScore;
                this.LoadBrowsersTabDetails();

                // Runs right after the load is scheduled, not after it completes; only this
                // version clears the Enabled flags and computes the tracker count.
                if (ApplicationConst.EllaLioAppVersion == ModelHelper.EnumHelper.EllaLioVersion.FreeLimited)
                {
                    this.UpdateFreeLimitedBrowserSetting();
                    this.GetNumberOfTrackers();
                }
            }
            catch (Exception Ex)
            {
                Helper.WriteLogEntries(Ex, "BrowsersViewModel", "Error");
            }
        }

        #region Public methods
        /// <summary>
        /// Clears the five Enabled flags through their setters, which makes five
        /// UpdateBrowserStatus calls. Edge is set last, so browser ends at MicrosoftEdge and
        /// extensionID at the Edge id. No restore is run and no config keys are written, so the
        /// stored GlobalFGChanges values stay as they were.
        /// </summary>
        public void UpdateFreeLimitedBrowserSetting()
        {
            try
            {
                this.IsIEBrowserEnabled = false;
                this.IsOperaBrowserEnabled = false;
                this.IsChromeBrowserEnabled = false;
                this.IsFireFoxBrowserEnabled = false;
                this.IsEdgeBrowserEnabled = false;
            }
            catch (Exception Ex)
            {
                Helper.WriteLogEntries(Ex, "UpdateFreeLimitedBrowserSetting", "Error");
            }
        }
        #endregion

        #region Private Methods

        private void ExecuteBrowsersObfuscation(string name)
        {
            try
            {
                this.StatusToOpenSingleBrowser = new BrowserStatus();
                switch (name)
                {
                    case "ToggleButtonBrowsersIE":
                        {
                            this.browser = AllowedBrowsers.InternetExplorer;
                            this.StatusToOpenSingleBrowser.IE = true;
                            // The label follows the state passed on: with IsIEBrowserEnabled true
                            // the label is ie_toggleon and the enable path runs; with false it is
                            // ie_toggleoff and a restore runs.
                            this.BrowsersObfuscation(name, this.IsIEBrowserEnabled, !this.IsIEBrowserEnabled ? GAConfig.EventLabel.ie_toggleoff : GAConfig.EventLabel.ie_toggleon);
                            break;
                        }
                    case "ToggleButtonBrowsersCH":
                        {
                            this.browser = AllowedBrowsers.GoogleChrome;
                            this.StatusToOpenSingleBrowser.Chrome = true;
                            this.BrowsersObfuscation(name, this.IsChromeBrowserEnabled, this.IsChromeBrowserEnabled ? GAConfig.EventLabel.chrome_toggleon : GAConfig.EventLabel.chrome_toggleoff);
                            break;
                        }
                    case "ToggleButtonBrowsersFF":
                        {
                            this.browser = AllowedBrowsers.MozillaFirefox;
                            this.StatusToOpenSingleBrowser.Firefox = true;
                            this.BrowsersObfuscation(name, this.IsFireFoxBrowserEnabled, this.IsFireFoxBrowserEnabled ? GAConfig.EventLabel.firefox_toggleon : GAConfig.EventLabel.firefox_toggleoff);
                            break;
                        }
                    case "ToggleButtonBrowsersEdge":
                        {
                            this.browser = AllowedBrowsers.MicrosoftEdge;
                            this.StatusToOpenSingleBrowser.Edge = true;
                            this.BrowsersObfuscation(name, this.IsEdgeBrowserEnabled, this.IsEdgeBrowserEnabled ? GAConfig.EventLabel.edge_toggleon : GAConfig.EventLabel.edge_toggleoff);
                            break;
                        }
                    case "ToggleButtonBrowsersOpera":
                        {
                            this.browser = AllowedBrowsers.Opera;
                            this.StatusToOpenSingleBrowser.Opera = true;
                            this.BrowsersObfuscation(name, this.IsOperaBrowserEnabled, this.IsOperaBrowserEnabled ? GAConfig.EventLabel.opera_toggleon : GAConfig.EventLabel.opera_toggleoff);
                            break;
                        }
                }
            }
            catch (Exception Ex)
            {
                Helper.WriteLogEntries(Ex, "BrowsersViewModel => ExecuteBrowsersObfuscation", "Error");
            }
        }

        /// <summary>
        /// To load browser details
        /// </summary>
        public bool LoadBrowsersTabDetails()
        {
            // Starts two independent background chains and returns true once both are scheduled,
            // so true does not mean the flags are loaded, and false only means scheduling itself
            // threw. Neither chain is awaited, and they may finish in either order.
            try
            {
                Task<BrowserStatus> tskBrowserInstallisInstalled = Task.Factory.StartNew(() =>
                {
                    try
                    {
                        // A failure is logged and replaced by a freshly constructed BrowserStatus,
                        // so the continuation still runs and copies that object's default flags
                        // into the Section properties.
                        return this.ellaLioHelper.GetBrowserInstallationStatus();
                    }
                    catch (Exception Ex)
                    {
                        Helper.WriteLogEntries(Ex, "BrowsersViewModel =>LoadBrowsersTabDetails - Task", "Warning");
                        return new BrowserStatus();
                    }
                }).ContinueWith((prev) =>
                {
                    try
                    {
                        // If the helper returned null, the Section flags keep their previous
                        // values and the continuation just returns null.
                        if (prev != null && prev.Result != null)
                        {
                            this.IsChromeBrowserSectionEnabled = prev.Result.Chrome;
                            this.IsFireFoxBrowserSectionEnabled = prev.Result.Firefox;
                            this.IsOperaBrowserSectionEnabled = prev.Result.Opera;
                            this.IsIEBrowserSectionEnabled = prev.Result.IE;
                            this.IsEdgeBrowserSectionEnabled = prev.Result.Edge;
                        }
                    }
                    catch (Exception Ex)
                    {
                        Helper.WriteLogEntries(Ex, "BrowsersViewModel =>LoadBrowsersTabDetails - ContinueWith", "Warning");
                    }
                    // The returned status is not read anywhere in this class.
                    return prev.Result;
                });

                Task<BrowserStatus> tskGetBrowsersObfuscation = Task.Factory.StartNew(() =>
                {
                    try
                    {
                        // Reads the saved per-browser on/off state, with the same fallback to a
                        // new BrowserStatus on failure.
                        return this.ellaLioHelper.GetBrowsersObfuscationStatus();
                    }
                    catch (Exception Ex)
                    {
                        Helper.WriteLogEntries(Ex, "BrowsersViewModel =>LoadBrowsersTabDetails - Task", "Warning");
                        return new BrowserStatus();
                    }
                }).ContinueWith((prev) =>
                {
                    try
                    {
                        if (prev != null && prev.Result != null)
                        {
                            // A saved on state for GoogleChrome is kept only if the extension is
                            // still enabled. Otherwise the config key is rewritten to "False"
                            // (Convert.ToString of false) and the toggle shows off, so the stored
                            // state is corrected at load. A saved off state is shown as is,
                            // without checking the extension.
                            if (prev.Result.Chrome)
                            {
                                bool isCHExtEnabled = bfp.IsChromeExtensionEnabled(Constants.ConfigKey.ChromeExtensionID);
                                if (!isCHExtEnabled)
                                {
                                    configKeyHelper.Update(ConfigKey.GlobalFGChangesCH, Convert.ToString(isCHExtEnabled));
                                }
                                this.IsChromeBrowserEnabled = isCHExtEnabled;
                            }
                            else
                            {
                                this.IsChromeBrowserEnabled = prev.Result.Chrome;
                            }

                            // Same rule as GoogleChrome, with the Firefox extension check and its
                            // own config key.
                            if (prev.Result.Firefox)
                            {
                                bool isFFExtEnabled = bfp.IsFirefoxExtensionEnabled(Constants.ConfigKey.FirefoxExtensionID);
                                if (!isFFExtEnabled)
                                {
                                    configKeyHelper.Update(ConfigKey.GlobalFGChangesFF, Convert.ToString(isFFExtEnabled));
                                }
                                this.IsFireFoxBrowserEnabled = isFFExtEnabled;
                            }
                            else
                            {
                                this.IsFireFoxBrowserEnabled = prev.Result.Firefox;
                            }
                            // Same rule again for Opera, with the Opera extension id and key.
                            if (prev.Result.Opera)
                            {
                                bool isOperaExtEnabled = bfp.IsOperaExtensionEnabled(Constants.ConfigKey.OperaExtensionID);
                                if (!isOperaExtEnabled)
                                {
                                    configKeyHelper.Update(ConfigKey.GlobalFGChangesOPERA, Convert.ToString(isOperaExtEnabled));
                                }
                                this.IsOperaBrowserEnabled = isOperaExtEnabled;
                            }
                            else
                            {
                                this.IsOperaBrowserEnabled = prev.Result.Opera;
                            }
                            // IE and Edge have no extension check and take the saved values
                            // directly. The setters run in the order Chrome, Firefox, Opera, IE,
                            // Edge, so after this block browser is MicrosoftEdge and extensionID
                            // is the Edge id.
                            this.IsIEBrowserEnabled = prev.Result.IE;
                            this.IsEdgeBrowserEnabled = prev.Result.Edge;
                        }
                        // Sent again after all five setters, even when the result was null and no
                        // flag changed. UpdatePrivacyScore follows so the score reflects the final
                        // flags.
                        UpdateBrowserStatus?.Invoke(this.BrowserStatus);
                        UpdatePrivacyScore?.Invoke();
                    }
                    catch (Exception Ex)
                    {
                        Helper.WriteLogEntries(Ex, "BrowsersViewModel =>LoadBrowsersTabDetails - ContinueWith", "Warning");
                    }
                    return prev.Result;
                });
                
                return true;
            }
            catch (Exception Ex)
            {
                Helper.WriteLogEntries(Ex, "BrowsersViewModel =>LoadBrowsersTabDetails", "Error");
                return false;
            }
        }

        private void BrowsersObfuscation(string name, bool isToEnable, string eventLabel)
        {
            string classMethodName = "BrowsersViewModel => BrowsersObfuscation";
            try
            {
                classMethodName = classMethodName + " -> " + name;
                if (isToEnable)
                {
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            this.ObfuscateFGForBrowser_UI(this.browser, true);
                        }
                        catch (Exception Ex)
                        {
                            Helper.WriteLogEntries(Ex, "BrowsersViewModel => BrowsersObfuscation - Task", "Warning");
                        }
                    });
                    // A synchronous call on the caller's thread, made for every browser. For
                    // AllowedBrowsers.MicrosoftEdge and InternetExplorer the instructions are
                    // never opened, whatever it returns; & evaluates both operands, which are
                    // plain bools computed already.
                    bool isToShowExtensionPopup = !ellaLioHelper.IsBrowserExtensionEnabled(this.browser, this.extensionID);
                    bool isNonMSBrowser = this.browser.Value != AllowedBrowsers.MicrosoftEdge && this.browser.Value != AllowedBrowsers.InternetExplorer;
                    if (isToShowExtensionPopup & isNonMSBrowser)
                    {
                        this.OpenExtensionInstructionView?.Invoke(this.StatusToOpenSingleBrowser);
                    }
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            if (isToShowExtensionPopup & isNonMSBrowser)
                                Thread.Sleep(AppSettingsConfig.ObfuscationDelayInMilliseconds);
                            return this.ObfuscateFingerprint(this.browser.Value, this.extensionID);
                        }
                        catch (Exception Ex)
                        {
                            Helper.WriteLogEntries(Ex, "BrowsersViewModel => BrowsersObfuscation - Task", "Warning");
                            return false;
                        }
                    }).ContinueWith((prev) =>
                    {
                        try
                        {
                            if (prev != null && !prev.Result)
                            {
                                this.ObfuscateFGForBrowser_UI(this.browser, false);
                            }
                            else
                            {
                                this.gaHelper.EventActionCallout(GAConfig.EventScreen.BrowserProtection,
                                                                GAConfig.EventCategory.Screen,
                                                                GAConfig.EventAction.General_Click,
                                                                eventLabel: eventLabel,
                                                                eventValue: string.Empty,
                                                                additionalParam: this.GetGACDParameters?.Invoke(string.Empty,string.Empty));
                            }
                        }
                        catch (Exception Ex)
                        {
                            Helper.WriteLogEntries(Ex, "BrowsersViewModel => BrowsersObfuscation - ContinueWith", "Warning");
                        }
                        // Passes the result through unchanged; nothing waits on this chain.
                        return prev.Result;
                    });
                }
                else
                {
                    // Disable path: the analytics event goes first, then the restore, which starts
                    // its own task, so this branch returns promptly.
                    this.gaHelper.EventActionCallout(GAConfig.EventScreen.BrowserProtection,
                                                                    GAConfig.EventCategory.Screen,
                                                                    GAConfig.EventAction.General_Click,
                                                                    eventLabel: eventLabel,
                                                                    eventValue: string.Empty,
                                                                    additionalParam: this.GetGACDParameters?.Invoke(string.Empty, string.Empty));
                    // The field's current value is captured as an argument here, so the restore
                    // acts on this browser even if the field changes afterwards.
                    this.UnObfuscateFingerprintForBrowser(this.browser);
                }
            }
            catch (Exception ex)
            {
                GalveVel.ModelHelper.Helper.WriteLogEntries(ex, classMethodName, "Error");
            }
        }

        /// <summary>
        /// Logs the click, then opens the page on a background task with its own helper instance,
        /// so the command returns without waiting for the launch.
        /// </summary>
        private void ExecuteWhyBrowserExtensionClick()
        {
            try
            {
                this.gaHelper.EventActionCallout(GAConfig.EventScreen.BrowserProtection,
                                                               GAConfig.EventCategory.Screen,
                                                               GAConfig.EventAction.External_Click,
                                                               eventLabel: GAConfig.EventLabel.why_does_ellalio_use_browser_extensions,
                                                               eventValue: string.Empty,
                                                               additionalParam: this.GetGACDParameters?.Invoke(string.Empty, string.Empty));
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        ModelHelper.EllaLioHelper ellaLioHelper = new ModelHelper.EllaLioHelper();
                        string strURL = "https://ellalio.example/en/support/faq#faq122";
                        // Opens the fixed help address through the helper; failures are logged as
                        // warnings and not shown to the user.
                        ellaLioHelper.LaunchBrowserForSearch(strURL);
                    }
                    catch (Exception Ex)
                    {
                        Helper.WriteLogEntries(Ex, "BrowsersViewModel => ExecuteWhyBrowserExtensionClick - Task", "Warning");
                    }
                });
            }
            catch (Exception Ex)
            {
                Helper.WriteLogEntries(Ex, "BrowsersViewModel => ExecuteWhyBrowserExtensionClick", "Error");
            }
        }
        /// <summary>
        /// Same sequence as ExecuteWhyBrowserExtensionClick: an analytics event, then a background
        /// launch of a fixed page.
        /// </summary>
        private void ExecuteWhatIsFingerprintClick()
        {
            try
            {
                this.gaHelper.EventActionCallout(GAConfig.EventScreen.BrowserProtection,
                                                               GAConfig.EventCategory.Screen,
                                                               GAConfig.EventAction.External_Click,
                                                               eventLabel: GAConfig.EventLabel.what_is_my_digital_fingerprint,
                                                               eventValue: string.Empty,
                                                               additionalParam: this.GetGACDParameters?.Invoke(string.Empty, string.Empty));
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        ModelHelper.EllaLioHelper ellaLioHelper = new ModelHelper.EllaLioHelper();
                        string strURL = "https://ellalio.example/blog/what-is-my-digital-fingerprint";
                        ellaLioHelper.LaunchBrowserForSearch(strURL);
                    }
                    catch (Exception Ex)
                    {
                        Helper.WriteLogEntries(Ex, "BrowsersViewModel => ExecuteWhyBrowserExtensionClick - Task", "Warning");
                    }
                });
            }
            catch (Exception Ex)
            {
                Helper.WriteLogEntries(Ex, "BrowsersViewModel => ExecuteWhatIsFingerprintClick", "Error");
            }
        }

        /// <summary>
        /// Turns the stored total of blocked tracking attempts into the localized text. A missing
        /// or non-numeric value leaves totalTrackers at 0, because TryParse sets it to zero on
        /// failure. Zero or negative totals produce an empty string.
        /// </summary>
        private void GetNumberOfTrackers()
        {
            try
            {
                int totalTrackers = 0;
                int.TryParse(Convert.ToString(this.configKeyHelper.GetAppValue(ConfigKey.TrackingAttemptsBlocked_Total)), out totalTrackers);
                // {0:n0} adds group separators and no decimals in the current culture; for example
                // 1234567 becomes "1,234,567" under en-US.
                var formattedNTrackers = string.Format("{0:n0}", totalTrackers);
                // The localized XTrackers template contains the marker #original_value, which is
                // replaced with the formatted number.
                this.NumberOfTrackers = totalTrackers <= 0 ? string.Empty : Convert.ToString(Dictionary.LanguageDictionary["XTrackers"]).Replace("#original_value", formattedNTrackers);
            }
            catch (Exception Ex)
            {
                Helper.WriteLogEntries(Ex, "BrowsersViewModel => GetNumberOfTrackers", "Error");
            }

        }

        private bool ObfuscateFingerprint(AllowedBrowsers browser, string extensionID, bool IsBrowserEnabled = false)
        {
            try
            {
                List<Task<bool>> lstTask = new List<Task<bool>>();
                switch (browser)
                {
                    case Models.AllowedBrowsers.GoogleChrome:
                        lstTask.Add(Task.Factory.StartNew(() =>
                        {
                            try
                            {
                                // Only the GoogleChrome, MozillaFirefox and Opera calls take the
                                // extension id; the IE and Edge calls take no arguments.
                                return this.bfp.ObfuscateChromeFingerprint(extensionID);
                            }
                            catch (Exception Ex)
                            {
                                Helper.WriteLogEntries(Ex, "BrowsersViewModel => ObfuscateFingerprint - Task", "Warning");
                                return false;
                            }
                        }).ContinueWith((prevObf) =>
                        {
                            try
                            {
                                if (prevObf.Result)
                                {
                                    Thread.Sleep(AppSettingsConfig.ObfuscationDelayInMilliseconds);
                                    // The notification and the free-count update run on a separate
                                    // task that is not awaited, so they may happen after this
                                    // method has already returned.
                                    Task.Factory.StartNew(() =>
                                    {
                                        try
                                        {
                                            IsBrowserEnabled = true;
                                            this.ShowBollonNotification?.Invoke(Convert.ToString(Dictionary.LanguageDictionary["FingerprintChanged"]), ApplicationConst.FingerprintChanged);
                                            this.UpdateFreeObfuscationCount?.Invoke(false);
                                        }
                                        catch (Exception Ex)
                                        {
                                            Helper.WriteLogEntries(Ex, "BrowsersViewModel => ObfuscateFingerprint - Task", "Warning");
                                        }
                                    });
                                }
                            }
                            catch (Exception Ex)
                            {
                                Helper.WriteLogEntries(Ex, "BrowsersViewModel => ObfuscateFingerprint - ContinueWith", "Warning");
                            }
                            return prevObf.Result;
                        }));
                        break;
                    // Same shape as the GoogleChrome case but with no delay after success; the
                    // remaining cases differ only in the library method called.
                    case Models.AllowedBrowsers.MozillaFirefox:
                        lstTask.Add(Task.Factory.StartNew(() =>
                        {
                            try
                            {
                                return this.bfp.ObfuscateFirefoxFingerprint(extensionID);
                            }
                            catch (Exception Ex)
                            {
                                Helper.WriteLogEntries(Ex, "BrowsersViewModel => ObfuscateFingerprint - Task", "Warning");
                                return false;
                            }
                        }).ContinueWith((prevObf) =>
                        {
                            try
                            {
                                if (prevObf.Result)
                                {
                                    Task.Factory.StartNew(() =>
                                    {
                                        try
                                        {
                                            IsBrowserEnabled = true;
                                            this.ShowBollonNotification?.Invoke(Convert.ToString(Dictionary.LanguageDictionary["FingerprintChanged"]), ApplicationConst.FingerprintChanged);
                                            this.UpdateFreeObfuscationCount?.Invoke(false);
                                        }
                                        catch (Exception Ex)
                                        {
                                            Helper.WriteLogEntries(Ex, "BrowsersViewModel => ObfuscateFingerprint - Task", "Warning");
                                        }
                                    });
                                }
                            }
                            catch (Exception Ex)
                            {
                                Helper.WriteLogEntries(Ex, "BrowsersViewModel => ObfuscateFingerprint - ContinueWith", "Warning");
                            }
                            return prevObf.Result;
                        }));
                        break;
                    case Models.AllowedBrowsers.Opera:
                        lstTask.Add(Task.Factory.StartNew(() =>
                        {
                            try
                            {
                                return this.bfp.ObfuscateOperaFingerprint(extensionID);
                            }
                            catch (Exception Ex)
                            {
                                Helper.WriteLogEntries(Ex, "BrowsersViewModel => ObfuscateFingerprint - Task", "Warning");
                                return false;
                            }
                        }).ContinueWith((prevObf) =>
                        {
                            try
                            {
                                if (prevObf.Result)
                                {
                                    Task.Factory.StartNew(() =>
                                    {
                                        try
                                        {
                                            IsBrowserEnabled = true;
                                            this.ShowBollonNotification?.Invoke(Convert.ToString(Dictionary.LanguageDictionary["FingerprintChanged"]), ApplicationConst.FingerprintChanged);
                                            this.UpdateFreeObfuscationCount?.Invoke(false);
                                        }
                                        catch (Exception Ex)
                                        {
                                            Helper.WriteLogEntries(Ex, "BrowsersViewModel => ObfuscateFingerprint - Task", "Warning");
                                        }
                                    });
                                }
                            }
                            catch (Exception Ex)
                            {
                                Helper.WriteLogEntries(Ex, "BrowsersViewModel => ObfuscateFingerprint - ContinuwWith", "Warning");
                            }
                            return prevObf.Result;
                        }));
                        break;
                    case Models.AllowedBrowsers.InternetExplorer:
                        lstTask.Add(Task.Factory.StartNew(() =>
                        {
                            try
                            {
                                return this.bfp.ObfuscateIEFingerprint();
                            }
                            catch (Exception Ex)
                            {
                                Helper.WriteLogEntries(Ex, "BrowsersViewModel => ObfuscateFingerprint - Task", "Warning");
                                return false;
                            }
                        }).ContinueWith((prevObf) =>
                        {
                            try
                            {
                                if (prevObf.Result)
                                {
                                    Task.Factory.StartNew(() =>
                                    {
                                        try
                                        {
                                            IsBrowserEnabled = true;
                                            this.ShowBollonNotification?.Invoke(Convert.ToString(Dictionary.LanguageDictionary["FingerprintChanged"]), ApplicationConst.FingerprintChanged);
                                            this.UpdateFreeObfuscationCount?.Invoke(false);
                                        }
                                        catch (Exception Ex)
                                        {
                                            Helper.WriteLogEntries(Ex, "BrowsersViewModel => ObfuscateFingerprint - Task", "Warning");
                                        }
                                    });
                                }
                            }
                            catch (Exception Ex)
                            {
                                Helper.WriteLogEntries(Ex, "BrowsersViewModel => ObfuscateFingerprint - ContinueWith", "Warning");
                            }
                            return prevObf.Result;
                        }));
                        break;
                    case Models.AllowedBrowsers.MicrosoftEdge:
                        lstTask.Add(Task.Factory.StartNew(() =>
                        {
                            try
                            {
                                return this.bfp.ObfuscateEdgeFingerprint();
                            }
                            catch (Exception Ex)
                            {
                                Helper.WriteLogEntries(Ex, "BrowsersViewModel => ObfuscateFingerprint - Task", "Warning");
                                return false;
                            }
                        }).ContinueWith((prevObf) =>
                        {
                            try
                            {
                                if (prevObf.Result)
                                {
                                    Task.Factory.StartNew(() =>
                                    {
                                        try
                                        {
                                            IsBrowserEnabled = true;
                                            this.ShowBollonNotification?.Invoke(Convert.ToString(Dictionary.LanguageDictionary["FingerprintChanged"]), ApplicationConst.FingerprintChanged);
                                            this.UpdateFreeObfuscationCount?.Invoke(false);
                                        }
                                        catch (Exception Ex)
                                        {
                                            Helper.WriteLogEntries(Ex, "BrowsersViewModel => ObfuscateFingerprint - Task", "Warning");
                                        }
                                    });
                                }
                            }
                            catch (Exception Ex)
                            {
                                Helper.WriteLogEntries(Ex, "BrowsersViewModel => ObfuscateFingerprint - ContinueWith", "Warning");
                            }
                            return prevObf.Result;
                        }));
                        break;
                }

                // Result blocks this thread until the continuation returns. The inner catches
                // return false instead of faulting, so this normally yields the plain result, and
                // an unexpected fault is caught below.
                return lstTask[0].Result;
            }
            catch (Exception Ex)
            {
                GalveVel.ModelHelper.Helper.WriteLogEntries(Ex, "BrowsersViewModel => ObfuscateFingerprint", "Error");
                return false;
            }
        }

        private void ObfuscateFGForBrowser_UI(AllowedBrowsers? browser, bool isToObfuscateUI = true)
        {
            try
            {
                switch (browser)
                {
                    case AllowedBrowsers.GoogleChrome:
                        {
                            // The setter also resets browser and extensionID to this same
                            // browser's values, so they stay consistent with the case taken.
                            this.IsChromeBrowserEnabled = isToObfuscateUI;
                            this.configKeyHelper?.Update(Constants.ConfigKey.GlobalFGChangesCH, Convert.ToString(isToObfuscateUI));
                            break;
                        }
                    case AllowedBrowsers.MozillaFirefox:
                        {
                            this.IsFireFoxBrowserEnabled = isToObfuscateUI;
                            this.configKeyHelper?.Update(Constants.ConfigKey.GlobalFGChangesFF, Convert.ToString(isToObfuscateUI));
                            break;
                        }
                    case AllowedBrowsers.Opera:
                        {
                            this.IsOperaBrowserEnabled = isToObfuscateUI;
                            this.configKeyHelper?.Update(Constants.ConfigKey.GlobalFGChangesOPERA, Convert.ToString(isToObfuscateUI));
                            break;
                        }
                    case AllowedBrowsers.InternetExplorer:
                        {
                            this.IsIEBrowserEnabled = isToObfuscateUI;
                            this.configKeyHelper?.Update(Constants.ConfigKey.GlobalFGChangesIE, Convert.ToString(isToObfuscateUI));
                            break;
                        }
                    case AllowedBrowsers.MicrosoftEdge:
                        {
                            this.IsEdgeBrowserEnabled = isToObfuscateUI;
                            this.configKeyHelper?.Update(Constants.ConfigKey.GlobalFGChangesEDGE, Convert.ToString(isToObfuscateUI));
                            break;
                        }
                }
                this.UpdatePrivacyScore?.Invoke();
            }
            catch (Exception Ex)
            {
                Helper.WriteLogEntries(Ex, "ObfuscateFGForBrowser_UI", "Error");
            }
        }

        /// <summary>
        /// Clears the toggle, writes "false" to the browser's config key and starts the library
        /// restore, all on a background task, so the caller returns at once. Each restore has a
        /// continuation that shows the fingerprint-restored notification.
        /// </summary>
        private void UnObfuscateFingerprintForBrowser(AllowedBrowsers? browser)
        {
            try
            {
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        // Switches on the captured parameter, not the shared field, so a later
                        // toggle cannot change which browser is restored here.
                        switch (browser)
                        {
                            case AllowedBrowsers.GoogleChrome:
                                {
                                    // The toggle is cleared and the key written before the restore
                                    // runs, so the view shows off while the restore is still
                                    // pending.
                                    this.IsChromeBrowserEnabled = false;
                                    this.configKeyHelper.Update(Constants.ConfigKey.GlobalFGChangesCH, "false");
                                    Task.Factory.StartNew(() =>
                                    {
                                        try
                                        {
                                            return this.bfp.ChromeRestoreToDefault();
                                        }
                                        catch (Exception Ex)
                                        {
                                            Helper.WriteLogEntries(Ex, "BrowsersViewModel => UnObfuscateFingerprintForBrowser - Task", "Warning");
                                            return false;
                                        }
                                    }).ContinueWith((prev) =>
                                    {
                                        // prev.Result is never read, so the restored notification
                                        // appears whether the restore returned true or false, or
                                        // threw and was logged.
                                        try
                                        {
                                            this.ShowBollonNotification?.Invoke(Convert.ToString(Dictionary.LanguageDictionary["FingerprintRestored"]), ApplicationConst.FingerprintRestored);
                                        }
                                        catch (Exception Ex)
                                        {
                                            Helper.WriteLogEntries(Ex, "BrowsersViewModel => UnObfuscateFingerprintForBrowser - ContinuwWith", "Warning");
                                        }
                                    });
                                    break;
                                }
                            case AllowedBrowsers.MozillaFirefox:
                                {
                                    // Same steps as the GoogleChrome case; the IE, Opera and Edge
                                    // cases below follow this pattern with their own keys and
                                    // restore calls.
                                    this.IsFireFoxBrowserEnabled = false;
                                    this.configKeyHelper.Update(Constants.ConfigKey.GlobalFGChangesFF, "false");
                                    Task.Factory.StartNew(() =>
                                    {
                                        try
                                        {
                                            return bfp.FirefoxRestoreToDefault();
                                        }
                                        catch (Exception Ex)
                                        {
                                            Helper.WriteLogEntries(Ex, "BrowsersViewModel => UnObfuscateFingerprintForBrowser - Task", "Warning");
                                            return false;
                                        }
                                    }).ContinueWith((prev) =>
                                    {
                                        try
                                        {
                                            this.ShowBollonNotification?.Invoke(Convert.ToString(Dictionary.LanguageDictionary["FingerprintRestored"]), ApplicationConst.FingerprintRestored);
                                        }
                                        catch (Exception Ex)
                                        {
                                            Helper.WriteLogEntries(Ex, "BrowsersViewModel => UnObfuscateFingerprintForBrowser - ContinueWith", "Warning");
                                        }
                                    });
                                    break;
                                }
                            case AllowedBrowsers.Opera:
                                {
                                    this.IsOperaBrowserEnabled = false;
                                    this.configKeyHelper.Update(Constants.ConfigKey.GlobalFGChangesOPERA, "false");
                                    Task.Factory.StartNew(() =>
                                    {
                                        try
                                        {
                                            return this.bfp.OperaRestoreToDefault();
                                        }
                                        catch (Exception Ex)
                                        {
                                            Helper.WriteLogEntries(Ex, "BrowsersViewModel => UnObfuscateFingerprintForBrowser - Task", "Warning");
                                            return false;
                                        }
                                    }).ContinueWith((prev) =>
                                    {
                                        try
                                        {
                                            this.ShowBollonNotification?.Invoke(Convert.ToString(Dictionary.LanguageDictionary["FingerprintRestored"]), ApplicationConst.FingerprintRestored);
                                        }
                                        catch (Exception Ex)
                                        {
                                            Helper.WriteLogEntries(Ex, "BrowsersViewModel => UnObfuscateFingerprintForBrowser - ContinueWith", "Warning");
                                        }
                                    });
                                    break;
                                }
                            case AllowedBrowsers.InternetExplorer:
                                {
                                    this.IsIEBrowserEnabled = false;
                                    this.configKeyHelper.Update(Constants.ConfigKey.GlobalFGChangesIE, "false");
                                    Task.Factory.StartNew(() =>
                                    {
                                        try
                                        {
                                            return this.bfp.IERestoreToDefault();
                                        }
                                        catch (Exception Ex)
                                        {
                                            Helper.WriteLogEntries(Ex, "BrowsersViewModel => UnObfuscateFingerprintForBrowser - Task", "Warning");
                                            return false;
                                        }
                                    }).ContinueWith((prev) =>
                                    {
                                        try
                                        {
                                            this.ShowBollonNotification?.Invoke(Convert.ToString(Dictionary.LanguageDictionary["FingerprintRestored"]), ApplicationConst.FingerprintRestored);
                                        }
                                        catch (Exception Ex)
                                        {
                                            Helper.WriteLogEntries(Ex, "BrowsersViewModel => UnObfuscateFingerprintForBrowser - ContinueWith", "Warning");
                                        }
                                    });
                                    break;
                                }
                            case AllowedBrowsers.MicrosoftEdge:
                                {
                                    this.IsEdgeBrowserEnabled = false;
                                    this.configKeyHelper.Update(Constants.ConfigKey.GlobalFGChangesEDGE, "false");
                                    Task.Factory.StartNew(() =>
                                    {
                                        try
                                        {
                                            return this.bfp.EdgeRestoreToDefault();
                                        }
                                        catch (Exception Ex)
                                        {
                                            Helper.WriteLogEntries(Ex, "BrowsersViewModel => UnObfuscateFingerprintForBrowser - Task", "Warning");
                                            return false;
                                        }
                                    }).ContinueWith((prev) =>
                                    {
                                        try
                                        {
                                            this.ShowBollonNotification?.Invoke(Convert.ToString(Dictionary.LanguageDictionary["FingerprintRestored"]), ApplicationConst.FingerprintRestored);
                                        }
                                        catch (Exception Ex)
                                        {
                                            Helper.WriteLogEntries(Ex, "BrowsersViewModel => UnObfuscateFingerprintForBrowser - ContinueWith", "Warning");
                                        }
                                    });
                                    break;
                                }
                        }
                    }
                    catch (Exception Ex)
                    {
                        // Catches exceptions from the setters or config writes inside the switch;
                        // the inner restore tasks log their own failures.
                        Helper.WriteLogEntries(Ex, "BrowsersViewModel => UnObfuscateFingerprintForBrowser - Task", "Warning");
                    }
                });
            }
            catch (Exception Ex)
            {
                Helper.WriteLogEntries(Ex, "BrowsersViewModel => UnObfuscateFingerprintForBrowser", "Error");
            }
        }
        #endregion
    }
}

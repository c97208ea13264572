/*
 * Runs a five-tab setup flow: tab 0 starts setup, tab 1 turns tracking detection on or off, tab 2
 * turns on per-browser protection, tab 3 sets per-browser cookie-clearing schedules, and tab 4
 * completes setup. Setting SelectedTabIndex is the hub of the flow. It persists the step, enables
 * the tab, sets the button texts and step counts, and reports a screen view. The toggle commands
 * change per-browser flags, persist them through ConfigKeyHelper and recount steps. Slow work runs
 * in tasks, and their continuations write the results back. The owner assigns the public delegate
 * fields after construction so that score updates, schedule timers and analytics parameters reach
 * the rest of the app.
 */
using Priroto.ModelHelper;
using Priroto.EllaLio;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using GalveVel.Models;
using GalveVel.ModelHelper;
using GalaSoft.MvvmLight.Command;
using System.Timers;
using System.Threading;
using System.Windows;
using static GalveVel.ModelHelper.Constants;

namespace GalveVel.ViewModels
{
    /// <summary>
    /// Inherits OnPropertyChanged from BaseViewModel, and each bindable property raises it with its
    /// own name after storing the value. Many setters also write config, send analytics events or
    /// call the owner's hooks, so assigning them from code is more than a field update. LoadDetails
    /// and GetOnboardingTab write backing fields directly where those side effects must not run.
    /// </summary>
    public class OnboardingViewModel : BaseViewModel
    {
        /// <summary>
        /// Created in the constructor before LoadDetails runs. The SelectedTabIndex setter, the
        /// Chrome, Firefox and Opera flag setters and every schedule setter write through it, so
        /// none of them can work until construction has reached that point.
        /// </summary>
        private ConfigKeyHelper configKeyHelper;

        /// <summary>
        /// The tab-enable flags only ever become true in this class. The SelectedTabIndex setter
        /// sets the flag for the tab being entered, and GetOnboardingTab sets the flags of earlier
        /// tabs when resuming a saved step.
        /// </summary>
        private bool isActivationCompleteTabEnable;
        public bool IsActivationCompleteTabEnable
        {
            get { return isActivationCompleteTabEnable; }
            set
            {
                isActivationCompleteTabEnable = value;
                OnPropertyChanged("IsActivationCompleteTabEnable");
            }
        }

        private bool isTrackingDetectionTabEnable;
        public bool IsTrackingDetectionTabEnable
        {
            get { return isTrackingDetectionTabEnable; }
            set
            {
                isTrackingDetectionTabEnable = value;
                OnPropertyChanged("IsTrackingDetectionTabEnable");
            }
        }

        private bool isBrowserProtectionTabEnable;
        public bool IsBrowserProtectionTabEnable
        {
            get { return isBrowserProtectionTabEnable; }
            set
            {
                isBrowserProtectionTabEnable = value;
                OnPropertyChanged("IsBrowserProtectionTabEnable");
            }
        }

        private bool isCookieClearingTabEnable;
        public bool IsCookieClearingTabEnable
        {
            get { return isCookieClearingTabEnable; }
            set
            {
                isCookieClearingTabEnable = value;
                OnPropertyChanged("IsCookieClearingTabEnable");
            }
        }

        private bool isCompleteSetupTabEnable;
        public bool IsCompleteSetupTabEnable
        {
            get { return isCompleteSetupTabEnable; }
            set
            {
                isCompleteSetupTabEnable = value;
                OnPropertyChanged("IsCompleteSetupTabEnable");
            }
        }

        /// <summary>
        /// Popup key chosen by NavigateOnHowworksSkipNextStep. It is cleared at the start of each
        /// call, and if it is still empty after the tab switch, no popup is shown for the current
        /// tab.
        /// </summary>
        private string PopupToShowFor = string.Empty;
        /// <summary>
        /// Analytics sender. Each call passes the parameters returned by GetGACDParameters, or null
        /// when the owner has not assigned that delegate, because ?.Invoke yields null then.
        /// </summary>
        GoogleAnalyticsHelper gaHelper = new GoogleAnalyticsHelper();
        private int selectedTabIndex;
        public int SelectedTabIndex
        {
            get { return selectedTabIndex; }
            set
            {
                // The field is stored before the switch because GetTotalSteps and
                // GetExecutedStepsCount both read SelectedTabIndex and must see the tab being
                // entered.
                selectedTabIndex = value;
                OnPropertyChanged("SelectedTabIndex");
                // Persists the raw index first. Each case below then overwrites the same key with
                // the OnboardingSteps name, so the number stays as the stored value only for an
                // index outside 0 to 4. Example: entering tab 2 writes "2" and then
                // "BrowserProtection".
                configKeyHelper.Update(Constants.ConfigKey.OnBoardingSteps, Convert.ToString(value));
                switch (SelectedTabIndex)
                {
                    // Start tab: no step count is taken. IsSkip is forced to false so that the
                    // Skip/Next command advances without a warning popup, and the button shows the
                    // localized start-setup text.
                    case 0:
                        IsActivationCompleteTabEnable = true;
                        IsSkip = false;
                        HowDoesItWorkButtonText = string.Empty;
                        BeginSetupNextButtonText = Convert.ToString(Constants.Dictionary.LanguageDictionary["Onbrd_Startsetup"]);
                        configKeyHelper.Update(Constants.ConfigKey.OnBoardingSteps, Convert.ToString(OnboardingSteps.BeginSetup));
                        gaHelper.ScreenviewCallout(GAConfig.Screenview.onboarding012, GetGACDParameters?.Invoke(string.Empty, string.Empty));
                        break;
                    case 1:
                        // On this tab TotalSteps is 1, and ExecutedSteps is 1 or 0 depending on
                        // IsEnableTrackingDetection. The ExecutedSteps setter then derives IsSkip
                        // and the Next button text from that count.
                        IsTrackingDetectionTabEnable = true;
                        HowDoesItWorkButtonText = Convert.ToString(Constants.Dictionary.LanguageDictionary["Onbrd_HowTrackingAlertswork"]);
                        GetTotalSteps();
                        ExecutedSteps = GetExecutedStepsCount();
                        configKeyHelper.Update(Constants.ConfigKey.OnBoardingSteps, Convert.ToString(OnboardingSteps.TrackingDetection));
                        gaHelper.ScreenviewCallout(GAConfig.Screenview.onboarding013, GetGACDParameters?.Invoke(string.Empty, string.Empty));
                        break;
                    case 2:
                        // Starts a background re-check of the stored Chrome, Firefox and Opera
                        // flags and returns at once. The step count taken a few lines below can
                        // therefore run before that task has updated the flags.
                        GetBrowserProtectionDetail();
                        // False routes the browser toggle commands to their protection branch. Tab
                        // 3 sets this to true so they handle cookie scheduling instead. Tabs 0 and
                        // 4 leave it unchanged.
                        IsScheduling = false;
                        IsBrowserProtectionTabEnable = true;
                        HowDoesItWorkButtonText = Convert.ToString(Constants.Dictionary.LanguageDictionary["Onbrd_HowBrowserProtectionworks"]);
                        GetTotalSteps();
                        ExecutedSteps = GetExecutedStepsCount();
                        configKeyHelper.Update(Constants.ConfigKey.OnBoardingSteps, Convert.ToString(OnboardingSteps.BrowserProtection));
                        gaHelper.ScreenviewCallout(GAConfig.Screenview.onboarding014, GetGACDParameters?.Invoke(string.Empty, string.Empty));
                        break;
                    case 3:
                        IsScheduling = true;
                        IsCookieClearingTabEnable = true;
                        HowDoesItWorkButtonText = Convert.ToString(Constants.Dictionary.LanguageDictionary["Onbrd_HowCookieClearingworks"]);
                        GetTotalSteps();
                        ExecutedSteps = GetExecutedStepsCount();
                        configKeyHelper.Update(Constants.ConfigKey.OnBoardingSteps, Convert.ToString(OnboardingSteps.CookieClear));
                        gaHelper.ScreenviewCallout(GAConfig.Screenview.onboarding015, GetGACDParameters?.Invoke(string.Empty, string.Empty));
                        break;
                    case 4:
                        IsSkip = false;
                        IsCompleteSetupTabEnable = true;
                        HowDoesItWorkButtonText = string.Empty;
                        BeginSetupNextButtonText = string.Empty;
                        configKeyHelper.Update(Constants.ConfigKey.OnBoardingSteps, Convert.ToString(OnboardingSteps.CompleteSetup));
                        // The completion screen reported depends on PrivacyScore. A score of 71 or
                        // more reports onboarding016, and 70 or less reports onboarding026.
                        // CloseOnboarding and the FirstStep navigation use the same threshold.
                        gaHelper.ScreenviewCallout(PrivacyScore > 70 ? GAConfig.Screenview.onboarding016 : GAConfig.Screenview.onboarding026, GetGACDParameters?.Invoke(string.Empty, string.Empty));
                        break;
                }
            }
        }


        /// <summary>
        /// Not assigned anywhere in this class. It is read only to choose the completion screen and
        /// its analytics events, with scores above 70 on one side of the threshold.
        /// </summary>
        private int privacyScore;
        public int PrivacyScore
        {
            get { return privacyScore; }
            set
            {
                privacyScore = value;
                OnPropertyChanged("PrivacyScore");
            }
        }

        private int totalSteps;
        public int TotalSteps
        {
            get { return totalSteps; }
            set
            {
                totalSteps = value;
                OnPropertyChanged("TotalSteps");
            }
        }

        private int executedSteps;
        public int ExecutedSteps
        {
            get { return executedSteps; }
            set
            {
                // IsSkip and the button text are derived from the new count before it is stored. A
                // count of 0 gives IsSkip true and an empty button text. Any positive count gives
                // IsSkip false and the localized Next text. Example: two enabled browsers on tab 2
                // show Next, and none leaves only the skip path.
                IsSkip = value == 0;
                BeginSetupNextButtonText = value == 0 ? string.Empty : Convert.ToString(Constants.Dictionary.LanguageDictionary["NextCapital"]);
                executedSteps = value;
                OnPropertyChanged("ExecutedSteps");
            }
        }

        private bool isEnableTrackingDetection;
        /// <summary>
        /// Set at once by EnableTrackingDetection and corrected later by the
        /// TrackingAttemptInterval continuation. GetExecutedStepsCount counts it as the single step
        /// of tab 1.
        /// </summary>
        public bool IsEnableTrackingDetection
        {
            get { return isEnableTrackingDetection; }
            set
            {
                isEnableTrackingDetection = value;
                OnPropertyChanged("IsEnableTrackingDetection");
            }
        }

        private BrowserStatus BrowserStatus = new BrowserStatus();

        TrackingAttemptFrequency _trackingAttemptInterval;
        public TrackingAttemptFrequency TrackingAttemptInterval
        {
            get { return _trackingAttemptInterval; }
            // The backing field is not assigned in this block. It changes only inside the
            // continuation below, so the getter returns the old interval until the background work
            // ends. Assigning the same new value again before then starts a second task.
            set
            {
                var prevValue = _trackingAttemptInterval;
                // Assigning the current value does nothing: no task, no config write and no
                // callback.
                if (_trackingAttemptInterval != value)
                {
                    Task.Factory.StartNew<bool>(() =>
                    {
                        try
                        {
                            // The dashboard flag is on for every interval except Never. The task
                            // returns the flag as read back from Dashboard, and any exception
                            // turns the result into false.
                            Dashboard.IsTrackingDetectionEnabled = (value == TrackingAttemptFrequency.Never) ? false : true;
                            return Dashboard.IsTrackingDetectionEnabled;
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteLogEntries(ex, "OnboardingViewModel => TrackingAttemptInterval - Task" ,"Warning");
                        }
                        return false;
                    }).ContinueWith(prev =>
                    {
                        try
                        {
                            // A false result means detection is off, either because Never was
                            // chosen or because the task logged an exception. The requested value
                            // is kept and the checkbox flag is cleared. Example: choosing Never
                            // stores Never and sets IsEnableTrackingDetection to false.
                            if (!prev.Result)
                            {
                                _trackingAttemptInterval = value;
                                IsEnableTrackingDetection = false;
                                OnPropertyChanged("TrackingAttemptInterval");
                            }
                            else
                            {
                                // When the dashboard reports detection as on, a Never value is not
                                // stored and the previous interval is kept, so the stored interval
                                // matches the reported flag.
                                if (value != TrackingAttemptFrequency.Never)
                                {
                                    _trackingAttemptInterval = value;
                                }
                                else
                                    _trackingAttemptInterval = prevValue;

                                IsEnableTrackingDetection = true;
                                OnPropertyChanged("TrackingAttemptInterval");
                            }
                            // After the interval settles, the steps are recounted, the owner is
                            // told through TrackingAttemptFrequencyChangedOnboarding, the interval
                            // name is persisted and the score is refreshed. Each delegate is
                            // skipped when it is null.
                            ExecutedSteps = GetExecutedStepsCount();
                            TrackingAttemptFrequencyChangedOnboarding?.Invoke(_trackingAttemptInterval, string.Empty, string.Empty, string.Empty);
                            configKeyHelper.Update(Constants.ConfigKey.TrackingAttemptInterval, Convert.ToString(_trackingAttemptInterval));
                            UpdatePrivacyScore?.Invoke();
                        }
                        catch (Exception ex) { Helper.WriteLogEntries(ex, "OnboardingViewModel => TrackingAttemptInterval - ContinueWith", "Warning"); }
                    });
                }
            }
        }

        /// <summary>
        /// The Chrome, Firefox and Opera setters write their config key, as "True" or "False", only
        /// when the value actually changes. Every assignment that flips one of these flags
        /// therefore persists it, including those made in task continuations and in
        /// GetBrowserProtectionDetail.
        /// </summary>
        bool isChromeBrowserEnabled;
        public bool IsChromeBrowserEnabled
        {
            get { return isChromeBrowserEnabled; }
            set
            {
                if (isChromeBrowserEnabled != value)
                    configKeyHelper.Update(Constants.ConfigKey.GlobalFGChangesCH, value.ToString());
                isChromeBrowserEnabled = value;
                OnPropertyChanged("IsChromeBrowserEnabled");
            }
        }

        bool isFirefoxBrowserEnabled;
        public bool IsFirefoxBrowserEnabled
        {
            get { return isFirefoxBrowserEnabled; }
            set
            {
                if (isFirefoxBrowserEnabled != value)
                    configKeyHelper.Update(Constants.ConfigKey.GlobalFGChangesFF, value.ToString());
                isFirefoxBrowserEnabled = value;
                OnPropertyChanged("IsFirefoxBrowserEnabled");
            }
        }

        bool isEdgeBrowserEnabled;
        /// <summary>
        /// No config write happens in this setter. SwitchEdgeToggle writes GlobalFGChangesEDGE
        /// itself, and LoadDetails sets this property from that key without writing it back.
        /// </summary>
        public bool IsEdgeBrowserEnabled
        {
            get { return isEdgeBrowserEnabled; }
            set
            {
                isEdgeBrowserEnabled = value;
                OnPropertyChanged("IsEdgeBrowserEnabled");
            }
        }

        bool isIEBrowserEnabled;
        /// <summary>
        /// Like the Edge flag, this setter does not persist. SwitchIEToggle writes
        /// GlobalFGChangesIE itself.
        /// </summary>
        public bool IsIEBrowserEnabled
        {
            get { return isIEBrowserEnabled; }
            set
            {
                isIEBrowserEnabled = value;
                OnPropertyChanged("IsIEBrowserEnabled");
            }
        }

        bool isOperaBrowserEnabled;
        public bool IsOperaBrowserEnabled
        {
            get { return isOperaBrowserEnabled; }
            set
            {
                if (isOperaBrowserEnabled != value)
                    configKeyHelper.Update(Constants.ConfigKey.GlobalFGChangesOPERA, value.ToString());
                isOperaBrowserEnabled = value;
                OnPropertyChanged("IsOperaBrowserEnabled");
            }
        }

        /// <summary>
        /// Created in the constructor. The enable branch of the Chrome, Firefox and Opera toggles
        /// sets that browser's flag on this object before applying protection. No code in this
        /// class resets those flags.
        /// </summary>
        private BrowserStatus StatusToOpenSingleBrowser;

        /// <summary>
        /// The scheduler flags are counted on tab 3 by GetExecutedStepsCount. LoadDetails derives
        /// them from the stored schedules, the toggles set them directly, and each schedule setter
        /// clears its flag when Never is chosen.
        /// </summary>
        bool isChromeSchedularEnable;
        public bool IsChromeSchedularEnable
        {
            get { return isChromeSchedularEnable; }
            set
            {
                isChromeSchedularEnable = value;
                OnPropertyChanged("IsChromeSchedularEnable");
            }
        }

        bool isFirefoxSchedularEnable;
        public bool IsFirefoxSchedularEnable
        {
            get { return isFirefoxSchedularEnable; }
            set
            {
                isFirefoxSchedularEnable = value;
                OnPropertyChanged("IsFirefoxSchedularEnable");
            }
        }

        bool isEdgeSchedularEnable;
        public bool IsEdgeSchedularEnable
        {
            get { return isEdgeSchedularEnable; }
            set
            {
                isEdgeSchedularEnable = value;
                OnPropertyChanged("IsEdgeSchedularEnable");
            }
        }

        bool isIESchedularEnable;
        public bool IsIESchedularEnable
        {
            get { return isIESchedularEnable; }
            set
            {
                isIESchedularEnable = value;
                OnPropertyChanged("IsIESchedularEnable");
            }
        }

        bool isOperaSchedularEnable;
        public bool IsOperaSchedularEnable
        {
            get { return isOperaSchedularEnable; }
            set
            {
                isOperaSchedularEnable = value;
                OnPropertyChanged("IsOperaSchedularEnable");
            }
        }

        /// <summary>
        /// Filled once in LoadDetails with the SchedulerOptions names in the enum's value order.
        /// Each schedule property holds one of these names.
        /// </summary>
        ObservableCollection<string> cookieClearSchedulerOptions;
        public ObservableCollection<string> CookieClearSchedulerOptions
        {
            get { return cookieClearSchedulerOptions; }
            set
            {
                cookieClearSchedulerOptions = value;
                OnPropertyChanged("CookieClearSchedulerOptions");
            }
        }

        /// <summary>
        /// Starts as the EveryHour name. LoadDetails replaces it with the stored schedule through
        /// the backing field, so loading sends no analytics event, writes no config and makes no
        /// timer call.
        /// </summary>
        private string selectedChromeCookieSchedule = Convert.ToString(SchedulerOptions.EveryHour);
        public string SelectedChromeCookieSchedule
        {
            get { return selectedChromeCookieSchedule; }
            set
            {
                // An analytics click event is sent on every assignment, including those
                // SwitchChromeToggle makes, not only on dropdown changes.
                gaHelper.EventActionCallout(GAConfig.EventScreen.onboarding015, GAConfig.EventCategory.Screen, GAConfig.EventAction.General_Click, GAConfig.EventScreen.onboarding015 + "__chrome - schedule dropdown", string.Empty, GetGACDParameters?.Invoke(string.Empty, string.Empty));
                selectedChromeCookieSchedule = value;
                OnPropertyChanged("SelectedChromeCookieSchedule");
                SchedulerOptions option;
                // A name that does not parse leaves option at the enum's zero value, and that
                // value is what gets persisted and passed to the timer hook.
                Enum.TryParse(value, out option);
                // Only Never clears the scheduler flag. Any other option leaves the flag as it
                // was, so the toggle turns scheduling on, not this setter.
                if (option == SchedulerOptions.Never)
                {
                    IsChromeSchedularEnable = false;
                    ExecutedSteps = GetExecutedStepsCount();
                }
                // The option is stored as its integer value. LoadDetails reads it back with
                // int.TryParse and casts it to SchedulerOptions.
                configKeyHelper.Update(Constants.ConfigKey.CookieClearIntervalCH, Convert.ToString(Convert.ToInt32(option)));
                UpdatePrivacyScore?.Invoke();
                // The owner's timer hook receives the browser and the same integer, so a Never
                // choice reaches it too.
                SetSchedulingTimer?.Invoke(AllowedBrowsers.GoogleChrome, Convert.ToInt32(option));
            }
        }

        private string selectedFirefoxCookieSchedule = Convert.ToString(SchedulerOptions.EveryHour);
        /// <summary>
        /// Same sequence as SelectedChromeCookieSchedule, using the Firefox scheduler flag,
        /// CookieClearIntervalFF and AllowedBrowsers.MozillaFirefox.
        /// </summary>
        public string SelectedFirefoxCookieSchedule
        {
            get { return selectedFirefoxCookieSchedule; }
            set
            {
                gaHelper.EventActionCallout(GAConfig.EventScreen.onboarding015, GAConfig.EventCategory.Screen, GAConfig.EventAction.General_Click, GAConfig.EventScreen.onboarding015 + "__firefox - schedule dropdown", string.Empty, GetGACDParameters?.Invoke(string.Empty, string.Empty));
                selectedFirefoxCookieSchedule = value;
                OnPropertyChanged("SelectedFirefoxCookieSchedule");
                SchedulerOptions option;
                Enum.TryParse(value, out option);
                if (option == SchedulerOptions.Never)
                {
                    IsFirefoxSchedularEnable = false;
                    ExecutedSteps = GetExecutedStepsCount();
                }
                configKeyHelper.Update(Constants.ConfigKey.CookieClearIntervalFF, Convert.ToString(Convert.ToInt32(option)));
                UpdatePrivacyScore?.Invoke();
                SetSchedulingTimer?.Invoke(AllowedBrowsers.MozillaFirefox, Convert.ToInt32(option));
            }
        }

        private string selectedEdgeCookieSchedule = Convert.ToString(SchedulerOptions.EveryHour);
        /// <summary>
        /// Same sequence as SelectedChromeCookieSchedule, using the Edge scheduler flag,
        /// CookieClearIntervalEdge and AllowedBrowsers.MicrosoftEdge.
        /// </summary>
        public string SelectedEdgeCookieSchedule
        {
            get { return selectedEdgeCookieSchedule; }
            set
            {
                gaHelper.EventActionCallout(GAConfig.EventScreen.onboarding015, GAConfig.EventCategory.Screen, GAConfig.EventAction.General_Click, GAConfig.EventScreen.onboarding015 + "__edge - schedule dropdown", string.Empty, GetGACDParameters?.Invoke(string.Empty, string.Empty));
                selectedEdgeCookieSchedule = value;
                OnPropertyChanged("SelectedEdgeCookieSchedule");
                SchedulerOptions option;
                Enum.TryParse(value, out option);
                if (option == SchedulerOptions.Never)
                {
                    IsEdgeSchedularEnable = false;
                    ExecutedSteps = GetExecutedStepsCount();
                }
                configKeyHelper.Update(Constants.ConfigKey.CookieClearIntervalEdge, Convert.ToString(Convert.ToInt32(option)));
                UpdatePrivacyScore?.Invoke();
                SetSchedulingTimer?.Invoke(AllowedBrowsers.MicrosoftEdge, Convert.ToInt32(option));
            }
        }

        private string selectedIECookieSchedule = Convert.ToString(SchedulerOptions.EveryHour);
        /// <summary>
        /// Same sequence as SelectedChromeCookieSchedule, using the IE scheduler flag,
        /// CookieClearIntervalIE and AllowedBrowsers.InternetExplorer.
        /// </summary>
        public string SelectedIECookieSchedule
        {
            get { return selectedIECookieSchedule; }
            set
            {
                gaHelper.EventActionCallout(GAConfig.EventScreen.onboarding015, GAConfig.EventCategory.Screen, GAConfig.EventAction.General_Click, GAConfig.EventScreen.onboarding015 + "__ie - schedule dropdown", string.Empty, GetGACDParameters?.Invoke(string.Empty, string.Empty));
                selectedIECookieSchedule = value;
                OnPropertyChanged("SelectedIECookieSchedule");
                SchedulerOptions option;
                Enum.TryParse(value, out option);
                if (option == SchedulerOptions.Never)
                {
                    IsIESchedularEnable = false;
                    ExecutedSteps = GetExecutedStepsCount();
                }
                configKeyHelper.Update(Constants.ConfigKey.CookieClearIntervalIE, Convert.ToString(Convert.ToInt32(option)));
                UpdatePrivacyScore?.Invoke();
                SetSchedulingTimer?.Invoke(AllowedBrowsers.InternetExplorer, Convert.ToInt32(option));
            }
        }

        private string selectedOperaCookieSchedule = Convert.ToString(SchedulerOptions.EveryHour);
        /// <summary>
        /// Same sequence as SelectedChromeCookieSchedule, using the Opera scheduler flag,
        /// CookieClearIntervalOpera and AllowedBrowsers.Opera.
        /// </summary>
        public string SelectedOperaCookieSchedule
        {
            get { return selectedOperaCookieSchedule; }
            set
            {
                gaHelper.EventActionCallout(GAConfig.EventScreen.onboarding015, GAConfig.EventCategory.Screen, GAConfig.EventAction.General_Click, GAConfig.EventScreen.onboarding015 + "__opera - schedule dropdown", string.Empty, GetGACDParameters?.Invoke(string.Empty, string.Empty));
                selectedOperaCookieSchedule = value;
                OnPropertyChanged("SelectedOperaCookieSchedule");
                SchedulerOptions option;
                Enum.TryParse(value, out option);
                if (option == SchedulerOptions.Never)
                {
                    IsOperaSchedularEnable = false;
                    ExecutedSteps = GetExecutedStepsCount();
                }
                configKeyHelper.Update(Constants.ConfigKey.CookieClearIntervalOpera, Convert.ToString(Convert.ToInt32(option)));
                UpdatePrivacyScore?.Invoke();
                SetSchedulingTimer?.Invoke(AllowedBrowsers.Opera, Convert.ToInt32(option));
            }
        }
        /// <summary>
        /// Written by the Chrome, Firefox and Opera enable tasks. The extension-check helper reads
        /// it only when the extension ID it receives matches none of the three known IDs.
        /// </summary>
        AllowedBrowsers? browser = null;



        /// <summary>
        /// All five sections start visible, so GetTotalSteps counts 5 on tabs 2 and 3 until the
        /// installation check in LoadDetails finishes. That check then replaces each flag with the
        /// browser's installation status and recounts.
        /// </summary>
        private bool isChromeSectionVisible = true;
        public bool IsChromeSectionVisible
        {
            get { return isChromeSectionVisible; }
            set
            {
                isChromeSectionVisible = value;
                OnPropertyChanged("IsChromeSectionVisible");
            }
        }

        private bool isFirefoxSectionVisible = true;
        public bool IsFirefoxSectionVisible
        {
            get { return isFirefoxSectionVisible; }
            set
            {
                isFirefoxSectionVisible = value;
                OnPropertyChanged("IsFirefoxSectionVisible");
            }
        }

        private bool isEdgeSectionVisible = true;
        public bool IsEdgeSectionVisible
        {
            get { return isEdgeSectionVisible; }
            set
            {
                isEdgeSectionVisible = value;
                OnPropertyChanged("IsEdgeSectionVisible");
            }
        }

        private bool isIESectionVisible = true;
        public bool IsIESectionVisible
        {
            get { return isIESectionVisible; }
            set
            {
                isIESectionVisible = value;
                OnPropertyChanged("IsIESectionVisible");
            }
        }

        private bool isOperaSectionVisible = true;
        public bool IsOperaSectionVisible
        {
            get { return isOperaSectionVisible; }
            set
            {
                isOperaSectionVisible = value;
                OnPropertyChanged("IsOperaSectionVisible");
            }
        }

        bool isScheduling;
        /// <summary>
        /// Decides which branch the browser toggle commands take. Only the SelectedTabIndex setter
        /// assigns it.
        /// </summary>
        public bool IsScheduling
        {
            get { return isScheduling; }
            set
            {
                isScheduling = value;
                OnPropertyChanged("IsScheduling");
            }
        }

        bool isSkip;
        /// <summary>
        /// When true, the Skip/Next command shows a warning popup instead of advancing. The
        /// ExecutedSteps setter, the toggles and the SelectedTabIndex setter assign it.
        /// </summary>
        public bool IsSkip
        {
            get { return isSkip; }
            set
            {
                isSkip = value;
                OnPropertyChanged("IsSkip");
            }
        }

        string howDoesItWorkButtonText;
        public string HowDoesItWorkButtonText
        {
            get { return howDoesItWorkButtonText; }
            set
            {
                howDoesItWorkButtonText = value;
                OnPropertyChanged("HowDoesItWorkButtonText");
            }
        }

        string beginSetupNextButtonText;
        public string BeginSetupNextButtonText
        {
            get { return beginSetupNextButtonText; }
            set
            {
                beginSetupNextButtonText = value;
                OnPropertyChanged("BeginSetupNextButtonText");
            }
        }

        EllaLioDashboard dashboard;
        /// <summary>
        /// Set in the constructor. It owns every popup and supplies the Dispatcher, the tracking
        /// flag, the tab selection and the onboarding state.
        /// </summary>
        public EllaLioDashboard Dashboard
        {
            get { return dashboard; }
            set
            {
                dashboard = value;
                OnPropertyChanged("Dashboard");
            }
        }

        OnboardingSteps onboardingStep;
        /// <summary>
        /// Assigning a saved step moves the view to its tab through GetOnboardingTab. That runs the
        /// full SelectedTabIndex setter, including its config write and screen view.
        /// </summary>
        public OnboardingSteps OnboardingStep
        {
            get { return onboardingStep; }
            set
            {
                onboardingStep = value;
                OnPropertyChanged("OnboardingStep");
                GetOnboardingTab(value);
            }
        }

        /// <summary>
        /// ellaLioHelper reports extension and installation state. bfp applies and restores the
        /// per-browser settings.
        /// </summary>
        EllaLioHelper ellaLioHelper;
        BrowserFingerprinting bfp;

        /// <summary>
        /// Each read of a command property builds a new RelayCommand. The bool parameter comes from
        /// the view's binding and tells the handler whether the control was switched on.
        /// </summary>
        public RelayCommand<bool> TrackingDetectionCommand
        {
            get
            {
                return new RelayCommand<bool>(EnableTrackingDetection);
            }
        }

        public RelayCommand<bool> ChromeToggleCommand
        {
            get
            {
                return new RelayCommand<bool>(SwitchChromeToggle);
            }
        }

        public RelayCommand<bool> FirefoxToggleCommand
        {
            get
            {
                return new RelayCommand<bool>(SwitchFirefoxToggle);
            }
        }

        public RelayCommand<bool> EdgeToggleCommand
        {
            get
            {
                return new RelayCommand<bool>(SwitchEdgeToggle);
            }
        }

        public RelayCommand<bool> IEToggleCommand
        {
            get
            {
                return new RelayCommand<bool>(SwitchIEToggle);
            }
        }

        public RelayCommand<bool> OperaToggleCommand
        {
            get
            {
                return new RelayCommand<bool>(SwitchOperaToggle);
            }
        }

        /// <summary>
        /// Accepts "HowWorks", "SkipOrNext" or "FirstStep". Any other string does nothing.
        /// </summary>
        public RelayCommand<string> NavigateOnHowworksSkipNextStepCommand
        {
            get
            {
                return new RelayCommand<string>(NavigateOnHowworksSkipNextStep);
            }
        }

        public RelayCommand CloseOnboardingCommand
        {
            get
            {
                return new RelayCommand(CloseOnboarding);
            }
        }

        /// <summary>
        /// The helpers are created before LoadDetails because it reads config and starts the
        /// installation check through them. Any exception is logged and swallowed, so the caller
        /// can still receive a model whose setup stopped partway.
        /// </summary>
        public OnboardingViewModel(EllaLioDashboard _dashboard)
        {
            try
            {
                Dashboard = _dashboard;

                ellaLioHelper = new EllaLioHelper();
                configKeyHelper = new ConfigKeyHelper();
                bfp = new Priroto.EllaLio.BrowserFingerprinting();
                StatusToOpenSingleBrowser = new BrowserStatus();

                LoadDetails();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "OnboardingViewModel", "Error");
            }
        }

        /// <summary>
        /// Public hooks the owner assigns after construction: analytics parameters, the per-browser
        /// cookie-clearing timer (browser plus the SchedulerOptions integer), the score refresh,
        /// and the tracking-interval change notice.
        /// </summary>
        public Func<string, string, Dictionary<string, string>> GetGACDParameters;
        public Action<AllowedBrowsers, int> SetSchedulingTimer;
        public Action UpdatePrivacyScore;
        public Action<TrackingAttemptFrequency, string, string, string> TrackingAttemptFrequencyChangedOnboarding;


        /// <summary>
        /// Step totals per tab: tab 1 has one step, tabs 2 and 3 have one per visible browser
        /// section, and every other tab gets 0. Example: with only Chrome and Firefox installed,
        /// tabs 2 and 3 show 2. The total is built up on the property itself, so each increment
        /// raises a change notification.
        /// </summary>
        private void GetTotalSteps()
        {
            try
            {
                TotalSteps = 0;

                switch (SelectedTabIndex)
                {
                    case 1:
                        TotalSteps = 1;
                        break;
                    case 2:
                    case 3:
                        if (IsChromeSectionVisible)
                        {
                            TotalSteps++;
                        }
                        if (IsFirefoxSectionVisible)
                        {
                            TotalSteps++;
                        }
                        if (IsEdgeSectionVisible)
                        {
                            TotalSteps++;
                        }
                        if (IsIESectionVisible)
                        {
                            TotalSteps++;
                        }
                        if (IsOperaSectionVisible)
                        {
                            TotalSteps++;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "OnboardingViewModel => GetTotalSteps", "Error");
            }
        }

        /// <summary>
        /// Handles the three navigation buttons. Popups are modal: ShowDialog blocks until the user
        /// closes them. The dialog result then decides which analytics event is sent and, for Skip,
        /// whether the tab advances.
        /// </summary>
        private void NavigateOnHowworksSkipNextStep(string param)
        {
            try
            {
                PopupToShowFor = string.Empty;
                EllaLio_OnboardingPopup AlertDialog;

                string screenTitleForAlert = string.Empty;
                string screenTitleForScreenview = string.Empty;
                string screenTitleForHowWorks = string.Empty;

                switch (param)
                {
                    case "HowWorks":
                        // How-it-works popups exist only for tabs 1 to 3. On other tabs
                        // PopupToShowFor stays empty and nothing is shown or sent.
                        switch (SelectedTabIndex)
                        {
                            case 1:
                                PopupToShowFor = Constants.OnboardingPopups.OnboardingTrackingDetection;
                                screenTitleForAlert = GAConfig.EventScreen.onboarding013;
                                screenTitleForScreenview = GAConfig.EventScreen.onboarding018;
                                screenTitleForHowWorks = screenTitleForAlert + "__how tracking alerts work";
                                break;
                            case 2:
                                PopupToShowFor = Constants.OnboardingPopups.OnboardingBrowserProtection;
                                screenTitleForAlert = GAConfig.EventScreen.onboarding014;
                                screenTitleForScreenview = GAConfig.EventScreen.onboarding019;
                                screenTitleForHowWorks = screenTitleForAlert + "__how browser protection works";
                                break;
                            case 3:
                                PopupToShowFor = Constants.OnboardingPopups.OnboardingCookieClearing;
                                screenTitleForAlert = GAConfig.EventScreen.onboarding015;
                                screenTitleForScreenview = GAConfig.EventScreen.onboarding020;
                                screenTitleForHowWorks = screenTitleForAlert + "__how cookie clearing works";
                                break;
                        }

                        if (!string.IsNullOrWhiteSpace(PopupToShowFor))
                        {
                            gaHelper.ScreenviewCallout(screenTitleForScreenview, GetGACDParameters?.Invoke(string.Empty, string.Empty));
                            gaHelper.EventActionCallout(screenTitleForAlert, GAConfig.EventCategory.Screen, GAConfig.EventAction.General_Click, screenTitleForHowWorks, string.Empty, GetGACDParameters?.Invoke(string.Empty, string.Empty));
                            AlertDialog = new EllaLio_OnboardingPopup(Dashboard, PopupToShowFor, NotificationsType.Info, Dashboard);
                            AlertDialog.Owner = Dashboard;
                            AlertDialog.ShowDialog();

                            if (AlertDialog.DlgResult == AlertDialogResult.SecondaryButtonClicked)
                                gaHelper.EventActionCallout(screenTitleForAlert, GAConfig.EventCategory.Screen, GAConfig.EventAction.General_Click, screenTitleForScreenview + "__close", string.Empty, GetGACDParameters?.Invoke(string.Empty, string.Empty));
                            else if (AlertDialog.DlgResult == AlertDialogResult.CloseClicked)
                                gaHelper.EventActionCallout(screenTitleForAlert, GAConfig.EventCategory.Screen, GAConfig.EventAction.General_Click, screenTitleForScreenview + "__screen exit", string.Empty, GetGACDParameters?.Invoke(string.Empty, string.Empty));
                        }
                        break;

                    case "SkipOrNext":
                        string screenTitleForAlert1 = string.Empty;
                        string continueWithoutActionTitle = string.Empty;
                        string goBackActionTitle = string.Empty;
                        // Skipping with no executed steps asks for confirmation. The secondary
                        // button advances one tab, the primary button keeps the user on the
                        // current tab, and closing the popup does neither. On tabs with no popup
                        // key, a skip does nothing.
                        if (IsSkip)
                        {
                            switch (SelectedTabIndex)
                            {
                                case 1:
                                    PopupToShowFor = Constants.OnboardingPopups.OnboardingTrackingDetection;
                                    screenTitleForAlert1 = GAConfig.EventScreen.onboarding021;
                                    continueWithoutActionTitle = GAConfig.EventScreen.onboarding021 + "__continue without tracking alerts";
                                    goBackActionTitle = GAConfig.EventScreen.onboarding021 + "__edit my tracking alerts";
                                    break;
                                case 2:
                                    screenTitleForAlert1 = GAConfig.EventScreen.onboarding022;
                                    continueWithoutActionTitle = GAConfig.EventScreen.onboarding022 + "__continue without browser protection";
                                    goBackActionTitle = GAConfig.EventScreen.onboarding022 + "__add browser protection";
                                    PopupToShowFor = Constants.OnboardingPopups.OnboardingBrowserProtection;
                                    break;
                                case 3:
                                    screenTitleForAlert1 = GAConfig.EventScreen.onboarding023;
                                    continueWithoutActionTitle = GAConfig.EventScreen.onboarding023 + "__yes, i don't want to clear cookies on schedule";
                                    goBackActionTitle = GAConfig.EventScreen.onboarding023 + "__no, go back to turn cookie clearing on";
                                    PopupToShowFor = Constants.OnboardingPopups.OnboardingCookieClearing;
                                    break;
                            }

                            if (!string.IsNullOrWhiteSpace(PopupToShowFor))
                            {
                                gaHelper.ScreenviewCallout(screenTitleForAlert1, GetGACDParameters?.Invoke(string.Empty, string.Empty));
                                gaHelper.EventActionCallout(screenTitleForAlert1, GAConfig.EventCategory.Screen, GAConfig.EventAction.General_Click, screenTitleForAlert1 + "__skip", string.Empty, GetGACDParameters?.Invoke(string.Empty, string.Empty));
                                AlertDialog = new EllaLio_OnboardingPopup(Dashboard, PopupToShowFor, NotificationsType.Warning, Dashboard);
                                AlertDialog.Owner = Dashboard;
                                AlertDialog.ShowDialog();

                                if (AlertDialog.DlgResult == AlertDialogResult.SecondaryButtonClicked)
                                {
                                    gaHelper.EventActionCallout(screenTitleForAlert1, GAConfig.EventCategory.Screen, GAConfig.EventAction.General_Click, continueWithoutActionTitle, string.Empty, GetGACDParameters?.Invoke(string.Empty, string.Empty));
                                    SelectedTabIndex += 1;
                                }
                                else if (AlertDialog.DlgResult == AlertDialogResult.PrimaryButtonClicked)
                                {
                                    gaHelper.EventActionCallout(screenTitleForAlert1, GAConfig.EventCategory.Screen, GAConfig.EventAction.General_Click, goBackActionTitle, string.Empty, GetGACDParameters?.Invoke(string.Empty, string.Empty));
                                }
                            }
                        }
                        else
                        {
                            // With at least one step done, or on the start tab where IsSkip is
                            // false, the tab advances directly. Only the start tab sends the
                            // start-setup event.
                            if (SelectedTabIndex == 0)
                                gaHelper.EventActionCallout(GAConfig.EventScreen.onboarding012, GAConfig.EventCategory.Screen, GAConfig.EventAction.General_Click, GAConfig.EventScreen.onboarding012 + "__start setup", string.Empty, GetGACDParameters?.Invoke(string.Empty, string.Empty));
                            SelectedTabIndex += 1;
                        }
                        break;

                    case "FirstStep":
                        // Restarts at tab 1, not tab 0, after logging the completion screen the
                        // user left. That screen is chosen by the same PrivacyScore threshold of
                        // 70.
                        var actionTitle = PrivacyScore > 70 ? GAConfig.EventScreen.onboarding016 + "__set up again" : GAConfig.EventScreen.onboarding026 + "__set up again";
                        gaHelper.EventActionCallout(PrivacyScore > 70 ? GAConfig.EventScreen.onboarding016 : GAConfig.EventScreen.onboarding026, GAConfig.EventCategory.Screen, GAConfig.EventAction.General_Click, actionTitle, string.Empty, GetGACDParameters?.Invoke(string.Empty, string.Empty));
                        SelectedTabIndex = 1;
                        break;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "OnboardingViewModel => NavigateTabOnSkipAndNextStep", "Error");
            }
        }

        /// <summary>
        /// Sets the checkbox flag first so that the view responds at once, then assigns
        /// EveryThirtySeconds or Never. The interval setter applies the change in the background
        /// and may reset the flag. If the interval already has that value, the setter does nothing
        /// and the flag keeps the value set here.
        /// </summary>
        private void EnableTrackingDetection(bool isEnable)
        {
            try
            {
                IsEnableTrackingDetection = isEnable;
                TrackingAttemptInterval = IsEnableTrackingDetection ? TrackingAttemptFrequency.EveryThirtySeconds : TrackingAttemptFrequency.Never;
                var action = isEnable? GAConfig.EventScreen.onboarding013 + "__turn on": GAConfig.EventScreen.onboarding013 + "__turn off";
                gaHelper.EventActionCallout(GAConfig.EventScreen.onboarding013, GAConfig.EventCategory.Screen, GAConfig.EventAction.General_Click, action, string.Empty, GetGACDParameters?.Invoke(string.Empty, string.Empty));
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "OnboardingViewModel => EnableTrackingDetection", "Error");
            }
        }

        /// <summary>
        /// On tab 3 (IsScheduling), the switch sets the cookie schedule to EveryHour or Never
        /// through its setter, which persists it and calls the timer hook. On tab 2 it turns
        /// protection on in the background or restores the browser's defaults.
        /// </summary>
        private void SwitchChromeToggle(bool isEnable)
        {
            try
            {
                if (IsScheduling)
                {
                    IsChromeSchedularEnable = isEnable;
                    if (isEnable)
                    {
                        SelectedChromeCookieSchedule = Convert.ToString(SchedulerOptions.EveryHour);
                    }
                    else
                    {
                        SelectedChromeCookieSchedule = Convert.ToString(SchedulerOptions.Never);
                    }
                    var screenActionTitle = isEnable ? "__chrome - turn on" : "__chrome - turn off";
                    gaHelper.EventActionCallout(GAConfig.EventScreen.onboarding015, GAConfig.EventCategory.Screen, GAConfig.EventAction.General_Click, GAConfig.EventScreen.onboarding015 + screenActionTitle, string.Empty, GetGACDParameters?.Invoke(string.Empty, string.Empty));
                    ExecutedSteps = GetExecutedStepsCount();
                }
                else
                {
                    if (isEnable)
                    {
                        gaHelper.EventActionCallout(GAConfig.EventScreen.onboarding014, GAConfig.EventCategory.Screen, GAConfig.EventAction.General_Click, GAConfig.EventScreen.onboarding014 + "__chrome - turn on", string.Empty, GetGACDParameters?.Invoke(string.Empty, string.Empty));
                        // Enabling can show a modal extension popup and pauses five seconds when
                        // the extension is missing, so it runs in a task. Only the continuation
                        // sets the flag, based on the task's result.
                        Task.Factory.StartNew(() =>
                        {
                            try
                            {
                                StatusToOpenSingleBrowser.Chrome = true;
                                browser = AllowedBrowsers.GoogleChrome;
                                return BrowserObfuscation(isEnable, Constants.ConfigKey.ChromeExtensionID);
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteLogEntries(ex, "OnboardingViewModel => SwitchChromeToggle - Task", "Warning");
                            }
                            return false;
                        }).ContinueWith((prev) =>
                        {
                            try
                            {
                                // A false result, including the false returned after a logged
                                // exception, leaves the flag off and skips the score update. On
                                // success, steps are recounted only while tab 2 is shown, because
                                // the recount after this branch ran before the flag was set.
                                if (prev == null || prev.Result == null || !prev.Result)
                                {
                                    IsChromeBrowserEnabled = false;
                                    return;
                                }
                                else
                                {
                                    IsChromeBrowserEnabled = true;
                                }
                                if (SelectedTabIndex == 2)
                                    ExecutedSteps = GetExecutedStepsCount();
                                UpdatePrivacyScore?.Invoke();
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteLogEntries(ex, "OnboardingViewModel => SwitchChromeToggle - ContinueWith", "Warning");
                            }
                        });

                    }
                    else
                    {
                        gaHelper.EventActionCallout(GAConfig.EventScreen.onboarding014, GAConfig.EventCategory.Screen, GAConfig.EventAction.General_Click, GAConfig.EventScreen.onboarding014 + "__chrome - turn off", string.Empty, GetGACDParameters?.Invoke(string.Empty, string.Empty));
                        Task.Factory.StartNew(() =>
                        {
                            try
                            {
                                // The restore runs in the background while the flag is cleared at
                                // once. A failure is only logged, so the flag can read off even
                                // when the restore did not complete.
                                bfp.ChromeRestoreToDefault();
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteLogEntries(ex, "OnboardingViewModel => SwitchChromeToggle - Task", "Warning");
                            }
                        });
                        IsChromeBrowserEnabled = false;
                    }
                }
                // Runs straight after the branch, before any enable task has finished, so a
                // browser that was just enabled is not counted yet; the continuation recounts
                // later. IsSkip is set again here from the same count the ExecutedSteps setter
                // already used.
                ExecutedSteps = GetExecutedStepsCount();
                UpdatePrivacyScore?.Invoke();
                IsSkip = ExecutedSteps > 0 ? false : true;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "OnboardingViewModel => SwitchChromeToggle", "Error");
            }
        }

        /// <summary>
        /// Mirrors SwitchChromeToggle for Firefox, using FirefoxExtensionID,
        /// StatusToOpenSingleBrowser.Firefox and the Firefox restore call.
        /// </summary>
        private void SwitchFirefoxToggle(bool isEnable)
        {
            try
            {
                if (IsScheduling)
                {
                    IsFirefoxSchedularEnable = isEnable;
                    if (isEnable)
                    {
                        SelectedFirefoxCookieSchedule = Convert.ToString(SchedulerOptions.EveryHour);
                    }
                    else
                    {
                        SelectedFirefoxCookieSchedule = Convert.ToString(SchedulerOptions.Never);
                    }
                    var screenActionTitle = isEnable ? "__firefox - turn on" : "__firefox - turn off";
                    gaHelper.EventActionCallout(GAConfig.EventScreen.onboarding015, GAConfig.EventCategory.Screen, GAConfig.EventAction.General_Click, GAConfig.EventScreen.onboarding015 + screenActionTitle, string.Empty, GetGACDParameters?.Invoke(string.Empty, string.Empty));
                    ExecutedSteps = GetExecutedStepsCount();
                }
                else
                {
                    if (isEnable)
                    {
                        gaHelper.EventActionCallout(GAConfig.EventScreen.onboarding014, GAConfig.EventCategory.Screen, GAConfig.EventAction.General_Click, GAConfig.EventScreen.onboarding014 + "__firefox - turn on", string.Empty, GetGACDParameters?.Invoke(string.Empty, string.Empty));
                        Task.Factory.StartNew(() =>
                        {
                            try
                            {
                                StatusToOpenSingleBrowser.Firefox = true;
                                browser = AllowedBrowsers.MozillaFirefox;
                                return BrowserObfuscation(isEnable, Constants.ConfigKey.FirefoxExtensionID);
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteLogEntries(ex, "OnboardingViewModel => SwitchFirefoxToggle - Task", "Warning");
                            }
                            return false;
                        }).ContinueWith((prev) =>
                        {
                            try
                            {
                                if (prev == null || prev.Result == null || !prev.Result)
                                {
                                    IsFirefoxBrowserEnabled = false;
                                    return;
                                }
                                else
                                {
                                    IsFirefoxBrowserEnabled = true;
                                }
                                // As with Chrome, the recount happens only while tab 2 is shown,
                                // because the synchronous recount ran before this flag was set.
                                if (SelectedTabIndex == 2)
                                    ExecutedSteps = GetExecutedStepsCount();
                                UpdatePrivacyScore?.Invoke();
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteLogEntries(ex, "OnboardingViewModel => SwitchFirefoxToggle - ContinueWith", "Warning");
                            }
                        });
                    }
                    else
                    {
                        gaHelper.EventActionCallout(GAConfig.EventScreen.onboarding014, GAConfig.EventCategory.Screen, GAConfig.EventAction.General_Click, GAConfig.EventScreen.onboarding014 + "__firefox - turn off", string.Empty, GetGACDParameters?.Invoke(string.Empty, string.Empty));
                        Task.Factory.StartNew(() =>
                        {
                            try
                            {
                                bfp.FirefoxRestoreToDefault();
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteLogEntries(ex, "OnboardingViewModel => SwitchFirefoxToggle - Task", "Warning");
                            }
                        });
                        IsFirefoxBrowserEnabled = false;
                    }
                }
                ExecutedSteps = GetExecutedStepsCount();
                UpdatePrivacyScore?.Invoke();
                IsSkip = ExecutedSteps > 0 ? false : true;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "OnboardingViewModel => SwitchFirefoxToggle", "Error");
            }
        }

        /// <summary>
        /// Edge needs no extension check, so both branches run synchronously. The scheduling branch
        /// relies on the schedule setter for persistence and the timer hook, and the recount after
        /// the branch covers both cases.
        /// </summary>
        private void SwitchEdgeToggle(bool isEnable)
        {
            try
            {
                if (IsScheduling)
                {
                    IsEdgeSchedularEnable = isEnable;
                    if (isEnable)
                    {
                        SelectedEdgeCookieSchedule = Convert.ToString(SchedulerOptions.EveryHour);
                    }
                    else
                    {
                        SelectedEdgeCookieSchedule = Convert.ToString(SchedulerOptions.Never);
                    }
                    var screenActionTitle = isEnable ? "__edge - turn on" : "__edge - turn off";
                    gaHelper.EventActionCallout(GAConfig.EventScreen.onboarding015, GAConfig.EventCategory.Screen, GAConfig.EventAction.General_Click, GAConfig.EventScreen.onboarding015 + screenActionTitle, string.Empty, GetGACDParameters?.Invoke(string.Empty, string.Empty));
                }
                else
                {
                    // The flag is set at once with no background task. The flag's own setter does
                    // not persist, so the config key is written two lines below.
                    IsEdgeBrowserEnabled = isEnable;
                    var screenActionTitle = isEnable ? GAConfig.EventScreen.onboarding014 + "__edge - turn on" : GAConfig.EventScreen.onboarding014 + "__edge - turn off";
                    gaHelper.EventActionCallout(GAConfig.EventScreen.onboarding014, GAConfig.EventCategory.Screen, GAConfig.EventAction.General_Click, screenActionTitle, string.Empty, GetGACDParameters?.Invoke(string.Empty, string.Empty));

                    // Stored as "True" or "False". LoadDetails reads the key back with
                    // Convert.ToBoolean.
                    configKeyHelper.Update(Constants.ConfigKey.GlobalFGChangesEDGE, Convert.ToString(isEnable));
                }
                ExecutedSteps = GetExecutedStepsCount();
                // The int count is compared with 0.0 as a double, which gives the same result as
                // comparing with 0.
                IsSkip = ExecutedSteps > 0.0 ? false : true;
                UpdatePrivacyScore?.Invoke();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "OnboardingViewModel => SwitchEdgeToggle", "Error");
            }
        }

        /// <summary>
        /// Same structure as SwitchEdgeToggle, using the IE scheduler flag, the IE schedule and
        /// GlobalFGChangesIE.
        /// </summary>
        private void SwitchIEToggle(bool isEnable)
        {
            try
            {
                if (IsScheduling)
                {
                    IsIESchedularEnable = isEnable;
                    if (isEnable)
                    {
                        SelectedIECookieSchedule = Convert.ToString(SchedulerOptions.EveryHour);
                    }
                    else
                    {
                        SelectedIECookieSchedule = Convert.ToString(SchedulerOptions.Never);
                    }
                    var screenActionTitle = isEnable ? "__ie - turn on" : "__ie - turn off";
                    gaHelper.EventActionCallout(GAConfig.EventScreen.onboarding015, GAConfig.EventCategory.Screen, GAConfig.EventAction.General_Click, GAConfig.EventScreen.onboarding015 + screenActionTitle, string.Empty, GetGACDParameters?.Invoke(string.Empty, string.Empty));
                }
                else
                {
                    IsIEBrowserEnabled = isEnable;
                    var screenActionTitle = isEnable ? GAConfig.EventScreen.onboarding014 + "__ie - turn on" : GAConfig.EventScreen.onboarding014 + "__ie - turn off";
                    gaHelper.EventActionCallout(GAConfig.EventScreen.onboarding014, GAConfig.EventCategory.Screen, GAConfig.EventAction.General_Click, screenActionTitle, string.Empty, GetGACDParameters?.Invoke(string.Empty, string.Empty));

                    // Written here because the IE flag's setter does not persist.
                    configKeyHelper.Update(Constants.ConfigKey.GlobalFGChangesIE, Convert.ToString(isEnable));
                }
                ExecutedSteps = GetExecutedStepsCount();
                IsSkip = ExecutedSteps > 0 ? false : true;
                UpdatePrivacyScore?.Invoke();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "OnboardingViewModel => SwitchIEToggle", "Error");
            }
        }

        /// <summary>
        /// Mirrors SwitchChromeToggle for Opera, using OperaExtensionID,
        /// StatusToOpenSingleBrowser.Opera and the Opera restore call.
        /// </summary>
        private void SwitchOperaToggle(bool isEnable)
        {
            try
            {
                if (IsScheduling)
                {
                    IsOperaSchedularEnable = isEnable;
                    if (isEnable)
                    {
                        SelectedOperaCookieSchedule = Convert.ToString(SchedulerOptions.EveryHour);
                    }
                    else
                    {
                        SelectedOperaCookieSchedule = Convert.ToString(SchedulerOptions.Never);
                    }

                    var screenActionTitle = isEnable ? "__opera - turn on" : "__opera - turn off";
                    gaHelper.EventActionCallout(GAConfig.EventScreen.onboarding015, GAConfig.EventCategory.Screen, GAConfig.EventAction.General_Click, GAConfig.EventScreen.onboarding015 + screenActionTitle, string.Empty, GetGACDParameters?.Invoke(string.Empty, string.Empty));
                    ExecutedSteps = GetExecutedStepsCount();
                }
                else
                {
                    if (isEnable)
                    {
                        gaHelper.EventActionCallout(GAConfig.EventScreen.onboarding014, GAConfig.EventCategory.Screen, GAConfig.EventAction.General_Click, GAConfig.EventScreen.onboarding014 + "__opera - turn on", string.Empty, GetGACDParameters?.Invoke(string.Empty, string.Empty));
                        Task.Factory.StartNew(() =>
                        {
                            try
                            {
                                StatusToOpenSingleBrowser.Opera = true;
                                browser = AllowedBrowsers.Opera;
                                return BrowserObfuscation(isEnable, Constants.ConfigKey.OperaExtensionID);
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteLogEntries(ex, "OnboardingViewModel => SwitchOperaToggle - Task", "Warning");
                            }
                            return false;
                        }).ContinueWith((prev) =>
                        {
                            try
                            {
                                if (prev == null || prev.Result == null || !prev.Result)
                                {
                                    IsOperaBrowserEnabled = false;
                                    return;
                                }
                                else
                                {
                                    IsOperaBrowserEnabled = true;
                                }
                                if (SelectedTabIndex == 2)
                                    ExecutedSteps = GetExecutedStepsCount();
                                UpdatePrivacyScore();
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteLogEntries(ex, "OnboardingViewModel => SwitchOperaToggle - ContinueWith", "Warning");
                            }
                        });

                    }
                    else
                    {
                        gaHelper.EventActionCallout(GAConfig.EventScreen.onboarding014, GAConfig.EventCategory.Screen, GAConfig.EventAction.General_Click, GAConfig.EventScreen.onboarding014 + "__opera - turn off", string.Empty, GetGACDParameters?.Invoke(string.Empty, string.Empty));
                        Task.Factory.StartNew(() =>
                        {
                            try
                            {
                                bfp.OperaRestoreToDefault();
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteLogEntries(ex, "OnboardingViewModel => SwitchOperaToggle - Task", "Warning");
                            }
                        });
                        IsOperaBrowserEnabled = false;

                    }
                }
                // IsSkip is first set from the count held before the recount. The ExecutedSteps
                // setter on the next line sets it again from the new count, so the final value
                // follows the new count.
                IsSkip = ExecutedSteps > 0 ? false : true;
                ExecutedSteps = GetExecutedStepsCount();
                UpdatePrivacyScore?.Invoke();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "OnboardingViewModel => SwitchOperaToggle", "Error");
            }
        }

        /// <summary>
        /// Counts completed steps on the current tab: the tracking flag on tab 1, the enabled
        /// protection flags on tab 2, the scheduler flags on tab 3, and 0 elsewhere. Example: on
        /// tab 3 with Chrome and Opera scheduled and the rest set to Never, the result is 2. A flag
        /// that is set still counts even when its section is hidden.
        /// </summary>
        private int GetExecutedStepsCount()
        {
            try
            {
                int count = 0;
                switch (SelectedTabIndex)
                {
                    case 1:
                        count += IsEnableTrackingDetection ? 1 : 0;
                        break;
                    case 2:
                        count += IsChromeBrowserEnabled ? 1 : 0;
                        count += IsEdgeBrowserEnabled ? 1 : 0;
                        count += isFirefoxBrowserEnabled ? 1 : 0;
                        count += IsIEBrowserEnabled ? 1 : 0;
                        count += IsOperaBrowserEnabled ? 1 : 0;
                        break;
                    case 3:
                        count += IsChromeSchedularEnable ? 1 : 0;
                        count += IsEdgeSchedularEnable ? 1 : 0;
                        count += IsFirefoxSchedularEnable ? 1 : 0;
                        count += IsIESchedularEnable ? 1 : 0;
                        count += IsOperaSchedularEnable ? 1 : 0;
                        break;
                }
                return count;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Onboarding => GetTotalCount", "Error");
                return 0;
            }
        }

        /// <summary>
        /// Runs on a task thread. It resolves the browser from the extension ID and, if that
        /// browser's extension is not enabled, shows the matching install popup on the UI thread,
        /// waits for it to close and then pauses five seconds. It then applies the fingerprint
        /// change and returns its result. An isEnable of false returns false, and any exception is
        /// logged and also returns false.
        /// </summary>
        private bool BrowserObfuscation(bool isEnable, string extensionId)
        {
            string eventCategory = string.Empty;
            string screenAction = string.Empty;
            string screenActionWhenExtenxionClose = string.Empty;
            try
            {
                if (isEnable)
                {
                    // The Chrome, Firefox and Opera IDs map to their browsers, and any other ID
                    // falls back to the browser field set by the calling task. Example:
                    // FirefoxExtensionID resolves to MozillaFirefox whatever the field holds. This
                    // local hides the field of the same name.
                    AllowedBrowsers? browser = extensionId == Constants.ConfigKey.ChromeExtensionID ? AllowedBrowsers.GoogleChrome : extensionId == Constants.ConfigKey.FirefoxExtensionID ? AllowedBrowsers.MozillaFirefox : extensionId == Constants.ConfigKey.OperaExtensionID ? AllowedBrowsers.Opera : this.browser;
                    bool isExtensionknown;
                    // isExtensionknown is true when the extension is not enabled. It controls both
                    // the popup and the pause.
                    if (isExtensionknown = !ellaLioHelper.IsBrowserExtensionEnabled(browser, extensionId))
                    {
                        // No popup is built for Edge or IE. Those browsers go straight to the
                        // pause and the fingerprint call.
                        if (browser != AllowedBrowsers.MicrosoftEdge && browser != AllowedBrowsers.InternetExplorer)
                        {
                            string popupFor = string.Empty;
                            switch (browser.Value)
                            {
                                case AllowedBrowsers.GoogleChrome:
                                    popupFor = Constants.OnboardingPopups.OnboardingChromeExtension;
                                    eventCategory = GAConfig.EventScreen.onboarding024 + "_chrome";
                                    screenAction = GAConfig.EventScreen.onboarding025 + "_chrome";
                                    screenActionWhenExtenxionClose = eventCategory + "__add chrome protection";
                                    break;
                                case AllowedBrowsers.MozillaFirefox:
                                    popupFor = Constants.OnboardingPopups.OnboardingFirefoxExtension;
                                    eventCategory = GAConfig.EventScreen.onboarding034 + "_firefox";
                                    screenAction = GAConfig.EventScreen.onboarding035 + "_firefox";
                                    screenActionWhenExtenxionClose = eventCategory + "__add firefox protection";
                                    break;
                                case AllowedBrowsers.Opera:
                                    popupFor = Constants.OnboardingPopups.OnboardingOperaExtension;
                                    eventCategory = GAConfig.EventScreen.onboarding036 + "_opera";
                                    screenAction = GAConfig.EventScreen.onboarding037 + "_opera";
                                    screenActionWhenExtenxionClose = eventCategory + "__add opera protection";
                                    break;
                            }
                            // The popup is a window, so it is created on the dashboard's
                            // Dispatcher. Dispatcher.Invoke is synchronous and ShowDialog is
                            // modal, so the task thread stays blocked here until the user closes
                            // the popup.
                            Dashboard.Dispatcher.Invoke(new Action(() =>
                            {
                                gaHelper.ScreenviewCallout(eventCategory, GetGACDParameters?.Invoke(string.Empty, string.Empty));
                                EllaLio_OnboardingPopup AlertDialog = new EllaLio_OnboardingPopup(Dashboard, popupFor, NotificationsType.Info, Dashboard);
                                AlertDialog.Owner = Dashboard;
                                AlertDialog.ShowDialog();

                                // The first check reports the add-extension click or an exit from
                                // the first screen. The second reports the done button or an exit
                                // from the second screen. A CloseClicked result without the
                                // extension click therefore sends both exit events.
                                if (AlertDialog.ExtensionPrmyClicked)
                                    gaHelper.EventActionCallout(eventCategory, GAConfig.EventCategory.Screen, GAConfig.EventAction.General_Click, screenActionWhenExtenxionClose, string.Empty, GetGACDParameters?.Invoke(string.Empty, string.Empty));
                                else if (AlertDialog.DlgResult == AlertDialogResult.CloseClicked)
                                    gaHelper.EventActionCallout(eventCategory, GAConfig.EventCategory.Screen, GAConfig.EventAction.Exit, eventCategory + "__screen exit", string.Empty, GetGACDParameters?.Invoke(string.Empty, string.Empty));

                                if (AlertDialog.DlgResult == AlertDialogResult.SecondaryButtonClicked)
                                    gaHelper.EventActionCallout(screenAction, GAConfig.EventCategory.Screen, GAConfig.EventAction.General_Click, screenAction + "__done", string.Empty, GetGACDParameters?.Invoke(string.Empty, string.Empty));
                                else if (AlertDialog.DlgResult == AlertDialogResult.CloseClicked)
                                    gaHelper.EventActionCallout(eventCategory, GAConfig.EventCategory.Screen, GAConfig.EventAction.Exit, screenAction + "__screen exit", string.Empty, GetGACDParameters?.Invoke(string.Empty, string.Empty));
                            }));
                        }

                        // The five-second pause comes after the popup has closed. The fingerprint
                        // call then runs whatever the popup outcome was.
                        if (isExtensionknown)
                            Thread.Sleep(5000);
                    }
                    return ObfuscateFingerprint(browser.Value, extensionId);
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "OnboardingViewModel => BrowserObfuscation", "Error");
                return false;
            }
        }

        /// <summary>
        /// Dispatches to the matching per-browser call on bfp. Chrome, Firefox and Opera pass the
        /// extension ID, while IE and Edge take no ID. An unlisted browser gives false, and any
        /// exception is logged and also gives false.
        /// </summary>
        private bool ObfuscateFingerprint(AllowedBrowsers browser, string extensionID)
        {
            try
            {
                bool isObfuscated = false;
                switch (browser)
                {
                    case AllowedBrowsers.GoogleChrome:
                        isObfuscated = bfp.ObfuscateChromeFingerprint(extensionID);
                        break;
                    case AllowedBrowsers.MozillaFirefox:
                        isObfuscated = bfp.ObfuscateFirefoxFingerprint(extensionID);
                        break;
                    case AllowedBrowsers.Opera:
                        isObfuscated = bfp.ObfuscateOperaFingerprint(extensionID);
                        break;
                    case AllowedBrowsers.InternetExplorer:
                        isObfuscated = bfp.ObfuscateIEFingerprint();
                        break;
                    case AllowedBrowsers.MicrosoftEdge:
                        isObfuscated = bfp.ObfuscateEdgeFingerprint();
                        break;
                    default:
                        isObfuscated = false;
                        break;
                }
                return isObfuscated;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "OnboardingViewModel => ObfuscateFingerprint", "Error");
                return false;
            }
        }

        /// <summary>
        /// Fills the schedule list, starts the installation check, and reads the stored settings
        /// into backing fields so that no setter side effects run at startup.
        /// </summary>
        private void LoadDetails()
        {
            try
            {
                CookieClearSchedulerOptions = new ObservableCollection<string>(Enum.GetNames(typeof(SchedulerOptions)));

                // The installation check runs in the background, and its continuation sets section
                // visibility and recomputes TotalSteps. A failed check returns a new
                // BrowserStatus, whose flags then become the visibility.
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        return ellaLioHelper.GetBrowserInstallationStatus();
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteLogEntries(ex, "OnboardingViewModel => LoadDetails - Task", "Warning");
                    }
                    return new BrowserStatus();
                }).ContinueWith((prev) =>
                {
                    try
                    {
                        if (prev != null && prev.Result != null)
                        {
                            IsChromeSectionVisible = prev.Result.Chrome;
                            IsFirefoxSectionVisible = prev.Result.Firefox;
                            IsOperaSectionVisible = prev.Result.Opera;
                            IsIESectionVisible = prev.Result.IE;
                            IsEdgeSectionVisible = prev.Result.Edge;
                        }
                        GetTotalSteps();
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteLogEntries(ex, "OnboardingViewModel => LoadDetails - ContinueWith", "Warning");
                    }
                    return prev.Result;
                });

                // Lists the keys to read in one call. GetAppConfingItemValues receives the
                // dictionary by ref, and each value below is read from it afterwards by key.
                Dictionary<string, string> keys = new Dictionary<string, string>()
                {
                    { Constants.ConfigKey.GlobalFGChangesEDGE, "" },
                    { Constants.ConfigKey.GlobalFGChangesIE, "" },
                    { Constants.ConfigKey.GlobalFGChangesNetFilter, "" },
                    { Constants.ConfigKey.CookieClearIntervalCH, "" },
                    { Constants.ConfigKey.CookieClearIntervalEdge, "" },
                    { Constants.ConfigKey.CookieClearIntervalFF, "" },
                    { Constants.ConfigKey.CookieClearIntervalIE, "" },
                    { Constants.ConfigKey.CookieClearIntervalOpera, "" },
                    { Constants.ConfigKey.TrackingAttemptInterval, "" }
                };
                configKeyHelper.GetAppConfingItemValues(ref keys);

                // Convert.ToBoolean accepts "True" or "False" in any case and gives false for
                // null. Any other text throws into the catch below, which leaves every field
                // assigned after this point at its default.
                isEnableTrackingDetection = Convert.ToBoolean(keys[Constants.ConfigKey.GlobalFGChangesNetFilter]);

                TrackingAttemptFrequency output;
                // An interval that does not parse leaves output at the enum's zero value. The
                // backing field is written directly, so no background task, callback or config
                // write runs.
                Enum.TryParse(Convert.ToString(keys[Constants.ConfigKey.TrackingAttemptInterval]), out output);
                _trackingAttemptInterval = output;

                // The Edge and IE setters do not write config, so these assignments only raise
                // change notifications.
                IsEdgeBrowserEnabled = Convert.ToBoolean(keys[Constants.ConfigKey.GlobalFGChangesEDGE]);
                IsIEBrowserEnabled = Convert.ToBoolean(keys[Constants.ConfigKey.GlobalFGChangesIE]);

                int intOutput = 0;
                // A value that is not a number reads as 0. The integer is cast to SchedulerOptions
                // and turned back into a name, the form the schedule properties and the dropdown
                // use. A number with no matching enum member becomes its digits.
                int.TryParse(Convert.ToString(keys[Constants.ConfigKey.CookieClearIntervalCH]), out intOutput);
                selectedChromeCookieSchedule = Convert.ToString((SchedulerOptions)intOutput);

                intOutput = 0;
                int.TryParse(Convert.ToString(keys[Constants.ConfigKey.CookieClearIntervalFF]), out intOutput);
                selectedFirefoxCookieSchedule = Convert.ToString((SchedulerOptions)intOutput);

                intOutput = 0;
                int.TryParse(Convert.ToString(keys[Constants.ConfigKey.CookieClearIntervalEdge]), out intOutput);
                selectedEdgeCookieSchedule = Convert.ToString((SchedulerOptions)intOutput);

                intOutput = 0;
                int.TryParse(Convert.ToString(keys[Constants.ConfigKey.CookieClearIntervalIE]), out intOutput);
                selectedIECookieSchedule = Convert.ToString((SchedulerOptions)intOutput);

                intOutput = 0;
                int.TryParse(Convert.ToString(keys[Constants.ConfigKey.CookieClearIntervalOpera]), out intOutput);
                selectedOperaCookieSchedule = Convert.ToString((SchedulerOptions)intOutput);

                // A scheduler counts as on for every stored schedule except the Never name.
                // Example: a stored value whose name is Never gives a disabled scheduler, and the
                // tab 3 count leaves it out.
                isChromeSchedularEnable = selectedChromeCookieSchedule != Convert.ToString(SchedulerOptions.Never);
                isFirefoxSchedularEnable = selectedFirefoxCookieSchedule != Convert.ToString(SchedulerOptions.Never);
                isEdgeSchedularEnable = selectedEdgeCookieSchedule != Convert.ToString(SchedulerOptions.Never);
                isIESchedularEnable = selectedIECookieSchedule != Convert.ToString(SchedulerOptions.Never);
                isOperaSchedularEnable = selectedOperaCookieSchedule != Convert.ToString(SchedulerOptions.Never);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "OnboardingViewModel => LoadDetails", "Error");
            }
        }

        /// <summary>
        /// Reports the completion click, switches the dashboard to its main tab, and marks
        /// onboarding as Done on the dashboard and in config, so the saved step no longer points at
        /// a tab.
        /// </summary>
        private void CloseOnboarding()
        {
            try
            {
                var screenTitle = PrivacyScore > 70 ? GAConfig.EventScreen.onboarding016 : GAConfig.EventScreen.onboarding026;
                var actionTitle = PrivacyScore > 70 ? GAConfig.EventScreen.onboarding016 + "__complete setup" : GAConfig.EventScreen.onboarding026 + "__go to home screen";
                gaHelper.EventActionCallout(screenTitle, GAConfig.EventCategory.Screen, GAConfig.EventAction.General_Click, actionTitle, string.Empty, GetGACDParameters?.Invoke(string.Empty, string.Empty));

                Dashboard.tabItmDashboard.IsSelected = true;

                Dashboard.HasSeenOnboarding = true;
                Dashboard.OnboardingStep = OnboardingSteps.Done;
                configKeyHelper.Update(Constants.ConfigKey.OnBoardingSteps, Convert.ToString(OnboardingSteps.Done));
                // The dashboard's registry update is called only when the dashboard reports
                // IsDWSAvailable.
                if (Dashboard.IsDWSAvailable) Dashboard.DWSRegistryUpdate();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "OnboardingViewModel => CloseOnboarding", "Error");
            }
        }

        /// <summary>
        /// Resumes a saved step. Earlier tabs are enabled through their backing fields, which
        /// raises no change notification. The tab for the step itself is enabled by the
        /// SelectedTabIndex setter, which also persists the step again and sends a screen view.
        /// Steps with no case here, such as Done, change nothing.
        /// </summary>
        private void GetOnboardingTab(OnboardingSteps onboardingStep)
        {
            try
            {
                switch (onboardingStep)
                {
                    case OnboardingSteps.BeginSetup:
                        SelectedTabIndex = 0;
                        break;
                    case OnboardingSteps.TrackingDetection:
                        isActivationCompleteTabEnable = true;
                        SelectedTabIndex = 1;
                        break;
                    case OnboardingSteps.BrowserProtection:
                        isActivationCompleteTabEnable = isTrackingDetectionTabEnable = true;
                        SelectedTabIndex = 2;
                        break;
                    case OnboardingSteps.CookieClear:
                        isActivationCompleteTabEnable = isBrowserProtectionTabEnable = isTrackingDetectionTabEnable = true;
                        SelectedTabIndex = 3;
                        break;
                    case OnboardingSteps.CompleteSetup:
                        isActivationCompleteTabEnable = isTrackingDetectionTabEnable = isBrowserProtectionTabEnable = isCookieClearingTabEnable = true;
                        SelectedTabIndex = 4;
                        break;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "OnboardingViewModel => GetOnboardingTabIndex", "Error");
            }
        }

        /// <summary>
        /// Re-checks the three extension-based browsers in the background. A flag stored as on
        /// stays on only if its extension is still enabled, and otherwise the key is written back
        /// as false.
        /// </summary>
        private void GetBrowserProtectionDetail()
        {
            try
            {
                Task.Factory.StartNew(() =>
                {
                    Dictionary<string, string> configKey = new Dictionary<string, string>
                    {
                        { Constants.ConfigKey.GlobalFGChangesCH, "" },
                        { Constants.ConfigKey.GlobalFGChangesFF, "" },
                        { Constants.ConfigKey.GlobalFGChangesOPERA, "" }
                    };
                    try
                    {
                        configKeyHelper.GetAppConfingItemValues(ref configKey);

                        // The setter writes GlobalFGChangesCH whenever the flag changes, so
                        // reading True and then failing the extension check writes the key again
                        // before the explicit "false" below. An unreadable value throws into the
                        // catch, which skips the later browsers and the score update.
                        IsChromeBrowserEnabled = Convert.ToBoolean(configKey[Constants.ConfigKey.GlobalFGChangesCH]);
                        if (IsChromeBrowserEnabled)
                        {
                            IsChromeBrowserEnabled = ellaLioHelper.IsBrowserExtensionEnabled(AllowedBrowsers.GoogleChrome, Constants.ConfigKey.ChromeExtensionID);
                            if (!IsChromeBrowserEnabled)
                                configKeyHelper.Update(Constants.ConfigKey.GlobalFGChangesCH, "false");
                        }

                        // Same check as for Chrome, against FirefoxExtensionID and
                        // GlobalFGChangesFF.
                        IsFirefoxBrowserEnabled = Convert.ToBoolean(configKey[Constants.ConfigKey.GlobalFGChangesFF]);
                        if (IsFirefoxBrowserEnabled)
                        {
                            IsFirefoxBrowserEnabled = ellaLioHelper.IsBrowserExtensionEnabled(AllowedBrowsers.MozillaFirefox, Constants.ConfigKey.FirefoxExtensionID);
                            if (!IsFirefoxBrowserEnabled)
                                configKeyHelper.Update(Constants.ConfigKey.GlobalFGChangesFF, "false");
                        }

                        // Same check as for Chrome, against OperaExtensionID and
                        // GlobalFGChangesOPERA.
                        IsOperaBrowserEnabled = Convert.ToBoolean(configKey[Constants.ConfigKey.GlobalFGChangesOPERA]);
                        if (IsOperaBrowserEnabled)
                        {
                            IsOperaBrowserEnabled = ellaLioHelper.IsBrowserExtensionEnabled(AllowedBrowsers.Opera, Constants.ConfigKey.OperaExtensionID);
                            if (!IsOperaBrowserEnabled)
                                configKeyHelper.Update(Constants.ConfigKey.GlobalFGChangesOPERA, "false");
                        }
                        // The score is refreshed once, after all three checks, and only when none
                        // of them threw.
                        UpdatePrivacyScore?.Invoke();
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteLogEntries(ex, "OnboardingViewModel => GetBrowserProtectionDetail - Task", "Warning");
                    }
                });
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "OnboardingViewModel => GetBrowserProtectionDetail", "Error");
            }
        }
    }
}

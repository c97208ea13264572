/*
 * Backs a dashboard screen: it loads blocked-attempt counts, the current tracking identity with
 * its countdown, the top tracking sites and up to five recent tracking entries on background
 * tasks, and exposes them as change-notifying properties. The host view plugs in behaviour through
 * the public Action and Func fields, which the commands and loaders call only when they are set.
 * LoadDashboardDetails starts the chain: the count reset and the identity lookup run side by side,
 * then GetDashboardDetails fans out into four lookups. The top-sites result feeds
 * FillTopFiveTrackingSitesDetails, which in turn calls ReadTrackingEntries. Recent entries are
 * paged one at a time through the 1-based TrackingActivitySelectedIndex, with the Next and
 * Previous button states recomputed after each move, while a one-second timer counts
 * RemainingSeconds down and reformats it into TrackChangeIn.
 */
using GalaSoft.MvvmLight.Command;
using Priroto.ModelHelper;
using Priroto.EllaLio;
using Priroto.EllaLio.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using GalveVel.ModelHelper;
using static GalveVel.ModelHelper.Constants;
using GalveVel.Models;
using GalveVel.Views;
using static GalveVel.ModelHelper.Constants.GAConfig;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;

namespace GalveVel.ViewModels
{
    public class DashboardViewModel :BaseViewModel
    {
        /// <summary>
        /// These public hooks are assigned by the host after construction. Each is called with
        /// ?.Invoke, so while a hook is unset, the command or loading step that uses it silently
        /// does nothing.
        /// </summary>
        public Action ImprovePrivacyCondition;

        public Action ViewAllTrackingActivity;

        public Action UpdatePrivacyScore;

        public Action UpdateCommonDashboardProperties;

        public Action UpdateReportTabTrackingActivity;

        public Action ExecuteAutomaticObfuscation;

        public Action<string, string> ShowEllaLioNotification;

        /// <summary>
        /// Receives the fresh BrowserStatus copy built in the fingerprint-status continuation of
        /// GetDashboardDetails.
        /// </summary>
        public Action<BrowserStatus> UpdateBrowserObufuscationStatus;

        /// <summary>
        /// Receives the count from GetLatestTrackingActivityCount when the TotalTrackingAttempt
        /// setter decides that a notification is due.
        /// </summary>
        public Action<int> ShowCustomTrackingAttemptNotification;

        /// <summary>
        /// Raised by the TrackingAttemptInterval setter with the new value plus the Settings
        /// screen, Screen category and General_Click action constants.
        /// </summary>
        public Action<ModelHelper.TrackingAttemptFrequency, string, string, string> TrackingAttemptFrequencyChangedOnSetting;

        /// <summary>
        /// Called with two empty strings to build the extra parameters for each Next or Previous
        /// analytics event. When it is unset, null is passed to EventActionCallout instead.
        /// </summary>
        public Func<string, string, Dictionary<string, string>> GetGACDParameters;

        public RelayCommand ImprovePrivacyConditionCommand
        {
            get
            {
                // Each read of the property builds a new command. The command looks up the hook
                // only when it executes, so a hook assigned after binding still takes effect.
                return new RelayCommand(() =>
                {
                    ImprovePrivacyCondition?.Invoke();
                });
            }
        }

        public RelayCommand ViewAllTrackingActivityCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    ViewAllTrackingActivity?.Invoke();
                });
            }
        }

        public RelayCommand<int> PageNavigationCommand
        {
            get
            {
                // Page numbers are 1-based, matching TrackingActivitySelectedIndex.
                return new RelayCommand<int>((pageNumber) => PageNavigation(pageNumber));
            }
        }

        public RelayCommand NextCommand { get { return new RelayCommand(() => NextPageNavigation()); } }

        public RelayCommand PreviousCommand{ get { return new RelayCommand(() => PreviousPageNavigation()); } }

        public RelayCommand LoseTrackersNowCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // The in-progress flag is raised only when a hook exists to do the work.
                    // Inside this class it is set only here.
                    LoseTrackersInProgress = ExecuteAutomaticObfuscation != null ? true : false;
                    ExecuteAutomaticObfuscation?.Invoke();
                });
            }
        }

        public ModelHelper.TrackingAttemptFrequency TrackingAttemptInterval
        {
            get { return _trackingAttemptInterval; }
            set
            {
                // Assigning the value already held does nothing: nothing is saved, the
                // notification flag is not recomputed and no analytics callback fires.
                if (_trackingAttemptInterval != value)
                {
                    _trackingAttemptInterval = value;
                    OnPropertyChanged("TrackingAttemptInterval");
                    // Convert.ToString stores the enum's name, which is the form the constructor
                    // parses back with GetEnumValueFromString.
                    configKeyHelper.Update(ConfigKey.TrackingAttemptInterval, Convert.ToString(value));
                    // CheckIfFilterOnAttemptCount reads the property, so this step must come after
                    // the field assignment above.
                    IsToShowNotificationOnAttempt = CheckIfFilterOnAttemptCount();
                    // When this runs from the constructor, no hook can have been assigned yet, so
                    // loading the saved setting raises no analytics event.
                    TrackingAttemptFrequencyChangedOnSetting?.Invoke(_trackingAttemptInterval, GAConfig.EventScreen.Settings, GAConfig.EventCategory.Screen, GAConfig.EventAction.General_Click);
                }
            }
        }

        /// <summary>
        /// Every assignment is written to configuration, even one that repeats the current value.
        /// The TotalTrackingAttempt setter passes this ID to GetLatestTrackingActivityCount as the
        /// starting point for counting new entries.
        /// </summary>
        public int LastShownTrackingActivityID
        {
            get { return _lastShownTrackingActivityID; }
            set {
                _lastShownTrackingActivityID = value;
                OnPropertyChanged("LastShownTrackingActivityID");
                configKeyHelper.Update(ConfigKey.LastShownTrackingActivityID, Convert.ToString(value));
            }
        }

        public bool IsToShowNotificationOnAttempt
        {
            get { return _isToShowNotificationOnAttempt; }
            set { _isToShowNotificationOnAttempt = value; OnPropertyChanged("IsToShowNotificationOnAttempt"); }
        }

        /// <summary>
        /// These helpers are created per view-model instance. bfp is replaced with a new instance
        /// on each ReadTrackingEntries call, and FillTopFiveTrackingSitesDetails reads whichever
        /// instance the field holds at that moment.
        /// </summary>
        private Priroto.ModelHelper.ConfigKeyHelper configKeyHelper = new Priroto.ModelHelper.ConfigKeyHelper();
        private EllaLioHelper ellaLioHelper = new EllaLioHelper();
        private EllaLioEntriesHelper ellaLioEntriesHelper = new EllaLioEntriesHelper();
        private BrowserFingerprinting bfp = new BrowserFingerprinting();
        public GoogleAnalyticsHelper gaHelper = new GoogleAnalyticsHelper();
        /// <summary>
        /// Suppresses the new-attempt logic on the first assignment of TotalTrackingAttempt, so the
        /// initial load does not treat every stored attempt as new. The setter clears the flag
        /// after that first pass.
        /// </summary>
        public bool IsModelLaunch = true;
        private ModelHelper.TrackingAttemptFrequency _trackingAttemptInterval;
        private int _lastShownTrackingActivityID;
        private bool _isToShowNotificationOnAttempt;

        /// <summary>
        /// A DispatcherTimer, so its Tick runs on the dispatcher thread. It is started in the
        /// constructor and lowers RemainingSeconds by one each second.
        /// </summary>
        DispatcherTimer dtPerSecondTimer = new DispatcherTimer();

        /// <summary>
        /// The order is: start the timer, launch the loaders, then read the saved interval. An
        /// exception anywhere here is logged and leaves the view model partly initialised.
        /// </summary>
        public DashboardViewModel()
        {
            try
            {
                #region threads exectuion

                dtPerSecondTimer.Tick += new EventHandler(dtPerSecondTimer_Tick);
                dtPerSecondTimer.Interval = TimeSpan.FromSeconds(1);
                dtPerSecondTimer.Start();

                // No hooks are assigned at this point. UpdateCommonDashboardProperties therefore
                // does nothing here, and the hooks reached by the background GetDashboardDetails
                // call act only if the host sets them before those tasks reach them.
                LoadDashboardDetails();

                var selectedSetting = configKeyHelper.GetAppValue(ConfigKey.TrackingAttemptInterval);
                // The saved value may be missing or the literal string "null". In either case the
                // interval keeps its default enum value and IsToShowNotificationOnAttempt stays
                // false. The flag also stays false when the saved value equals that default,
                // because the setter ignores unchanged values.
                if (selectedSetting != null && selectedSetting != "null")
                    TrackingAttemptInterval =Helper.GetEnumValueFromString<ModelHelper.TrackingAttemptFrequency>(selectedSetting);

                #endregion
            }
            catch(Exception ex)
            {
                Helper.WriteLogEntries(ex, "DashboardViewModel", Constants.LogErrorLevel.Error.ToString());
            }
        }

        #region EVENTS AND COMMAND EXECUTION

        /// <summary>
        /// The countdown has no floor. Once RemainingSeconds goes below zero, TrackChangeIn shows
        /// "..." instead of a time.
        /// </summary>
        private void dtPerSecondTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                RemainingSeconds -= 1;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "DashboardViewModel => dtPerSecondTimer_Tick", Constants.LogErrorLevel.Error.ToString());
            }
        }

        /// <summary>
        /// Only these six attempt-count frequencies turn per-attempt notifications on. Every other
        /// TrackingAttemptFrequency value returns false.
        /// </summary>
        private bool CheckIfFilterOnAttemptCount()
        {
            try
            {
                switch (TrackingAttemptInterval)
                {
                    case TrackingAttemptFrequency.EveryOneAttempt:
                    case TrackingAttemptFrequency.EveryTenAttempts:
                    case TrackingAttemptFrequency.EveryTwentyAttempts:
                    case TrackingAttemptFrequency.EveryThirtyAttempts:
                    case TrackingAttemptFrequency.EveryFiftyAttempts:
                    case TrackingAttemptFrequency.EveryHundredAttempts:
                        return true;
                }

                return false;
            }
            catch(Exception ex)
            {
                Helper.WriteLogEntries(ex, "DashboardViewModel => CheckIfFilterOnAttemptCount", Constants.LogErrorLevel.Error.ToString());
                return false;
            }
        }

        /// <summary>
        /// With a 1-based index i, the entry on screen is LatestTrackingActivity[i - 1]. Reading
        /// [index++] therefore shows the following entry and then advances the index: at index 2 of
        /// 5, element 2 (the third entry) is shown and the index becomes 3. Once the index equals
        /// TotalLatestTrackingActivity, nothing moves.
        /// </summary>
        private void NextPageNavigation()
        {
            try
            {
                // The analytics event is sent on every click, including clicks where the page
                // cannot move.
                gaHelper.EventActionCallout(EventScreen.Dashboard, EventCategory.Screen, EventAction.General_Click, EventLabel.arrow_forward, String.Empty, GetGACDParameters?.Invoke(String.Empty, String.Empty));

                if (LatestTrackingActivity.Any())
                {
                    if (TrackingActivitySelectedIndex < TotalLatestTrackingActivity)
                    {
                        SelectedTrackingActivity = LatestTrackingActivity[TrackingActivitySelectedIndex++];
                    }
                }

                // Only the Next state is recomputed here. That method also switches Previous on.
                NextButtonClickFunctionality();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "DashboardViewModel => NextPageNavigation", Constants.LogErrorLevel.Error.ToString());
            }
        }

        /// <summary>
        /// The index is decremented first and then used minus one: from index 3 it drops to 2, and
        /// element 1 (the second entry) is shown. Index 1 is the floor, so page 1 never moves back.
        /// </summary>
        private void PreviousPageNavigation()
        {
            try
            {
                gaHelper.EventActionCallout(EventScreen.Dashboard, EventCategory.Screen, EventAction.General_Click, EventLabel.arrow_backward, String.Empty, GetGACDParameters?.Invoke(String.Empty, String.Empty));

                if (LatestTrackingActivity != null && LatestTrackingActivity.Any())
                {
                    if (TrackingActivitySelectedIndex > 1)
                    {
                        SelectedTrackingActivity = LatestTrackingActivity[--TrackingActivitySelectedIndex - 1];
                    }
                }
                // Recomputes Previous. If Next was off and the index is now below the total, Next
                // is switched back on.
                PreviousButtonClickFunctionality();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "DashboardViewModel => PreviousPageNavigation", Constants.LogErrorLevel.Error.ToString());
            }

        }

        /// <summary>
        /// Jumps straight to a page. pageNumber is stored before the lookup, so a number outside
        /// 1..TotalLatestTrackingActivity throws inside the try and is only logged. Both button
        /// updaters run with Next first, so on page 1 Previous is turned off again after
        /// NextButtonClickFunctionality has turned it on.
        /// </summary>
        private void PageNavigation(int pageNumber)
        {
            try
            {
                TrackingActivitySelectedIndex = pageNumber;
                if(LatestTrackingActivity != null && LatestTrackingActivity.Any())
                    SelectedTrackingActivity = LatestTrackingActivity[TrackingActivitySelectedIndex - 1];

                NextButtonClickFunctionality();
                PreviousButtonClickFunctionality();
            }
            catch(Exception ex)
            {
                Helper.WriteLogEntries(ex, "DashboardViewModel => PageNavigation", Constants.LogErrorLevel.Error.ToString());
            }
        }

        #endregion

        #region DASHBOARD DETAILS

        /// <summary>
        /// Starts all loading and returns true at once, without waiting for any task. It returns
        /// false only if starting them throws. The task's resulting EllaLioDashboardModel is not
        /// kept, so results reach the screen only through the properties and hooks set along the
        /// way.
        /// </summary>
        public bool LoadDashboardDetails()
        {
            try
            {
                UpdateAndResetTrackingCount();
                UpdateCurrentTrackingIDDetails();
                UpdateCommonDashboardProperties?.Invoke();
                // GetDashboardDetails only launches further tasks and invokes a hook, so this
                // outer task finishes as soon as those are started.
                Task<EllaLioDashboardModel>.Factory.StartNew(() =>
                {
                    try
                    {
                        return GetDashboardDetails();
                    }
                    catch (Exception exinside)
                    {
                        Helper.WriteLogEntries(exinside, "DashboardViewModel => LoadDashboardDetails - Task", Constants.LogErrorLevel.Warning.ToString());
                        return new EllaLioDashboardModel();
                    }
                });
                return true;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "DashboardViewModel => LoadDashboardDetails", Constants.LogErrorLevel.Error.ToString());
                return false;
            }
        }

        /// <summary>
        /// Gets Latest Tracking Activity 
        /// </summary>
        private void ReadTrackingEntries()
        {
            try
            {
                // A new BrowserFingerprinting is created per call and stored in the shared field,
                // so later calls to FillTopFiveTrackingSitesDetails use this instance.
                bfp = new BrowserFingerprinting();
                // A fresh empty collection is bound first, so the UI shows nothing rather than
                // stale entries until the task replaces it.
                LatestTrackingActivity = new ObservableCollection<TrackingDetails>();
                Task<List<TrackingDetails>>.Factory.StartNew(() =>
                {
                    try
                    {
                        return bfp.GetPotentialTrackingAttempts(100000);
                    }
                    catch(Exception exinside)
                    {
                        Helper.WriteLogEntries(exinside, "DashboardViewModel => ReadTrackingEntries - Task", Constants.LogErrorLevel.Warning.ToString());
                        return new List<TrackingDetails>();
                    }
                }).ContinueWith((prev) =>
                {
                    // The total is reset before anything else. On a failure or an empty result,
                    // the pager is left with a total of 0 and the empty collection assigned above.
                    TotalLatestTrackingActivity = 0;
                    try
                    {

                        if (prev != null)
                        {
                            // Caps the number of pages at five: 12 results give 5, 3 give 3, and 0
                            // or null leave 0.
                            if (prev.Result?.Count > 5)
                                TotalLatestTrackingActivity = 5;
                            else if (prev.Result?.Count > 0)
                                TotalLatestTrackingActivity = prev.Result != null ? prev.Result.Count : 0;

                            if (prev.Result?.Count > 0)
                            {
                                // Copies are built with localized header and category text,
                                // keeping the raw category in CategoryType. The collection is
                                // filled separately and assigned once, so bindings see a single
                                // change.
                                var latestTrackingActivity = new ObservableCollection<TrackingDetails>();
                                for (int i = 0; i < TotalLatestTrackingActivity; i++)
                                {
                                    latestTrackingActivity.Add(new TrackingDetails
                                    {
                                        TrackHeader = ellaLioHelper.GetLocalizedTrackHeader(prev.Result[i].Category, prev.Result[i].IsBlocked),
                                        Category = ellaLioHelper.GetLocalizedCategory(prev.Result[i].Category),
                                        CategoryType = prev.Result[i].Category,
                                        IsBlocked = prev.Result[i].IsBlocked,
                                        TrackingChildSource = prev.Result[i].TrackingChildSource,
                                        TrackingDateTime = prev.Result[i].TrackingDateTime,
                                        TrackingSource = prev.Result[i].TrackingSource
                                    });
                                }
                                LatestTrackingActivity = latestTrackingActivity;
                                SelectedTrackingActivity = LatestTrackingActivity.FirstOrDefault();
                                // The pager restarts at the first entry on every reload, including
                                // reloads triggered by a rising TotalTrackingAttempt.
                                TrackingActivitySelectedIndex = 1;
                            }
                        }

                        // Runs whether or not entries were loaded. Next is evaluated before
                        // Previous so that Previous ends up off at index 1.
                        NextButtonClickFunctionality();
                        PreviousButtonClickFunctionality();
                    }
                    catch (Exception exinside)
                    {
                        Helper.WriteLogEntries(exinside, "DashboardViewModel => ReadTrackingEntries - ContinueWith", Constants.LogErrorLevel.Warning.ToString());
                    }

                    return prev?.Result;
                });
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "DashboardViewModel => ReadTrackingEntries", Constants.LogErrorLevel.Error.ToString());
            }
        }

        /// <summary>
        /// The reset runs on a background task and the counts are read only in its continuation, so
        /// they reflect the reset. The task catches its own exceptions, so the continuation runs
        /// even if the reset failed.
        /// </summary>
        private void UpdateAndResetTrackingCount()
        {
            try
            {
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        ellaLioHelper.ResetTrackingAttempt();
                    }
                    catch (Exception exInside)
                    {
                        Helper.WriteLogEntries(exInside, "DashboardViewModel => UpdateAndResetTrackingCount - Task", Constants.LogErrorLevel.Warning.ToString());
                    }
                }).ContinueWith((response) =>
                {
                    try
                    {
                        TrackingAttempt TrackingAttemptCount = ellaLioHelper?.GetTrackingAttemptCount();

                        if (TrackingAttemptCount != null)
                        {
                            // TotalTrackingAttempt is assigned first, so its setter's new-attempt
                            // logic runs before the year, month, week and today strings are
                            // refreshed.
                            TotalTrackingAttempt = Convert.ToString(TrackingAttemptCount?.TrackingAttemptsBlocked_Total);
                            TrackingAttemptsBlockedYear = Convert.ToString(TrackingAttemptCount?.TrackingAttemptsBlocked_Year);
                            TrackingAttemptsBlockedMonth = Convert.ToString(TrackingAttemptCount?.TrackingAttemptsBlocked_Month);
                            TrackingAttemptsBlockedWeek = Convert.ToString(TrackingAttemptCount?.TrackingAttemptsBlocked_Week);
                            TrackingAttemptsBlockedToday = Convert.ToString(TrackingAttemptCount?.TrackingAttemptsBlocked_Today);
                        }
                    }
                    catch (Exception exInside)
                    {
                        Helper.WriteLogEntries(exInside, "DashboardViewModel => UpdateAndResetTrackingCount - ContinuewWith", Constants.LogErrorLevel.Error.ToString());
                    }
                });
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "DashboardViewModel => UpdateAndResetTrackingCount", Constants.LogErrorLevel.Error.ToString());
            }
        }

        public void UpdateCurrentTrackingIDDetails()
        {
            try
            {
                // A failed lookup yields an empty TrackingIDDetails, so the continuation still
                // runs and fills the avatar and tracker fields from its default values.
                Task<TrackingIDDetails>.Factory.StartNew(() =>
                {
                    try
                    {
                        return ellaLioHelper.GetCurrentTrackingIDDetails();
                    }
                    catch (Exception exInside)
                    {
                        Helper.WriteLogEntries(exInside, "DashboardViewModel => UpdateCurrentTrackingIDDetails - Task", Constants.LogErrorLevel.Warning.ToString());
                        return new TrackingIDDetails();
                    }
                }).ContinueWith((prev) =>
                {
                    try
                    {
                        TrackingIDDetails trackingIdDetails = prev?.Result;
                        AvatarName = trackingIdDetails.AvatarName;
                        AvatarID = "Avatar" + Convert.ToString(trackingIdDetails.AvatarID);
                        TrackingIDTrackCount = trackingIdDetails.CurrentIdTrackers;
                        RemainingSeconds = (int)
                        (EllaLioDashboard.ObfuscationTimerStartAt.AddMinutes(EllaLioDashboard.ObfuscactionTimerMinutes) - DateTime.Now).TotalSeconds;
                    }
                    catch (Exception exinside)
                    {
                        Helper.WriteLogEntries(exinside, "DashboardViewModel => UpdateCurrentTrackingIDDetails - ContinueWith", Constants.LogErrorLevel.Warning.ToString());
                    }

                    return prev?.Result;
                });
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "UpdateCurrentTrackingIDDetails", Constants.LogErrorLevel.Error.ToString());
            }
        }

        /// <summary>
        /// First checks whether any tracking attempt was recorded this month. Only then are the
        /// passed top sites shown, numbered from 1; otherwise the list is cleared.
        /// ReadTrackingEntries follows in both cases, so the recent-entries pager reloads after the
        /// top-five list.
        /// </summary>
        private void FillTopFiveTrackingSitesDetails(IEnumerable<TopTrackingWebsites> TopFiveTrackingSites)
        {
            try
            {
                int maxWeightage = 0;
                int index = 1;
                DateTime currentMonth = DateTime.Now;
                var startDate = new DateTime(currentMonth.Year, currentMonth.Month, 1);
                // Minutes since midnight on the first day of the current month, in local time. On
                // the 3rd at 12:00 this is 2 × 1440 + 720 = 3600.
                int currentMonthMinutes = Convert.ToInt32((currentMonth - startDate).TotalMinutes);

                Task<List<TrackingDetails>>.Factory.StartNew(() =>
                {
                    try
                    {
                        return bfp.GetPotentialTrackingAttempts(currentMonthMinutes);
                    }
                    catch (Exception exinside)
                    {
                        Helper.WriteLogEntries(exinside, "DashboardViewModel => FillTopFiveTrackingSitesDetails - Task", Constants.LogErrorLevel.Warning.ToString());
                        return new List<TrackingDetails>();
                    }
                }).ContinueWith((prev) =>
                {
                    try
                    {
                        if (prev.Result?.Count > 0)
                        {
                            maxWeightage = TopFiveTrackingSites?.FirstOrDefault() != null ? TopFiveTrackingSites.FirstOrDefault().TrackingCount : 0;
                            if (TopFiveTrackingSites != null)
                                TopFiveTrackingActivity = new ObservableCollection<TopTrackingWebsites>(TopFiveTrackingSites);

                            // index is captured from the enclosing method and starts at 1, so the
                            // items get TrackingSiteIndex 1, 2, 3 and so on in list order.
                            foreach (var item in TopFiveTrackingActivity)
                                item.TrackingSiteIndex = index++;
                        }
                        else
                            TopFiveTrackingActivity = new ObservableCollection<TopTrackingWebsites>();

                        ReadTrackingEntries();
                    }
                    catch (Exception exinside)
                    {
                        Helper.WriteLogEntries(exinside, "DashboardViewModel => FillTopFiveTrackingSitesDetails - ContinueWith", Constants.LogErrorLevel.Warning.ToString());
                    }
                });
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "DashboardViewModel => FillTopFiveTrackingSitesDetails", Constants.LogErrorLevel.Error.ToString());
            }
        }

        /// <summary>
        /// Turns Next off when the index has reached the last loaded entry, and always turns
        /// Previous on. It never turns Next on; that is left to PreviousButtonClickFunctionality.
        /// </summary>
        private void NextButtonClickFunctionality()
        {
            try
            {
                if (TrackingActivitySelectedIndex == TotalLatestTrackingActivity)
                    IsNextEnabled = false;

                if (!IsPreviousEnabled)
                {
                    IsPreviousEnabled = true;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "DashboardViewModel => NextButtonClickFunctionality", Constants.LogErrorLevel.Error.ToString());
            }
        }

        /// <summary>
        /// Turns Previous off at index 1, and turns Next back on whenever it is off and the index
        /// is not at the total. With a total of 5: at index 1 Previous goes off and Next ends up
        /// on; at index 5 Next stays off.
        /// </summary>
        private void PreviousButtonClickFunctionality()
        {
            try
            {
                if (TrackingActivitySelectedIndex == 1)
                    IsPreviousEnabled = false;
                if (!IsNextEnabled && TrackingActivitySelectedIndex != TotalLatestTrackingActivity)
                {
                    IsNextEnabled = true;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "DashboardViewModel => PreviousButtonClickFunctionality", Constants.LogErrorLevel.Error.ToString());
            }
        }
        #endregion

        #region DASHBOARD MODEL GETTERS AND SETTERS

        /// <summary>
        /// Launches four independent lookups and returns the model immediately. Its
        /// TopFiveTrackingSites, BrowsingDataCleared and BrowserCookieCount fields are filled in by
        /// the continuations when they finish, which may be after the caller already holds the
        /// object. UpdatePrivacyScore is invoked once the tasks are started, not when they
        /// complete.
        /// </summary>
        public EllaLioDashboardModel GetDashboardDetails()
        {
            EllaLioDashboardModel dashboard = new EllaLioDashboardModel();

            try
            {
                Priroto.ModelHelper.ConfigKeyHelper configKeyHelper = new Priroto.ModelHelper.ConfigKeyHelper();

                Task<IEnumerable<TopTrackingWebsites>> _taskTopFiveTrackingSites = Task.Factory.StartNew(() =>
                {
                    try
                    {
                        return ellaLioHelper.GetTopFiveTrackingWebsites();
                    }
                    catch (Exception exInside)
                    {
                        Helper.WriteLogEntries(exInside, "DashboardViewModel => GetDashboardDetails - Task", Constants.LogErrorLevel.Warning.ToString());
                        // A null result makes the continuation skip
                        // FillTopFiveTrackingSitesDetails, so ReadTrackingEntries does not run on
                        // this load.
                        return null;
                    }
                }).ContinueWith((prev) =>
                {
                    try
                    {
                        if (prev.Result != null)
                        {
                            dashboard.TopFiveTrackingSites = prev?.Result;
                            FillTopFiveTrackingSitesDetails(prev.Result);
                        }
                    }
                    catch (Exception exInside)
                    {
                        Helper.WriteLogEntries(exInside, "DashboardViewModel => GetDashboardDetails - ContinueWith", Constants.LogErrorLevel.Warning.ToString());
                    }
                    return prev?.Result;
                });

                Task<BrowsingDataCleared> _taskBrowsingDataCleared = Task.Factory.StartNew(() =>
                {
                    try
                    {
                        return ellaLioHelper.GetBrowsingDataCleared();
                    }
                    catch (Exception exInside)
                    {
                        Helper.WriteLogEntries(exInside, "DashboardViewModel => GetDashboardDetails - Task", Constants.LogErrorLevel.Warning.ToString());
                        return new BrowsingDataCleared();
                    }
                }).ContinueWith((prev) =>
                {
                    try
                    {
                        dashboard.BrowsingDataCleared = prev?.Result;
                    }
                    catch (Exception exInside)
                    {
                        Helper.WriteLogEntries(exInside, "DashboardViewModel => GetDashboardDetails - ContinueWith", Constants.LogErrorLevel.Warning.ToString());
                    }
                    return prev?.Result;
                });

                Task<BrowserCookieCount> _taskBrowserCookieCount = Task.Factory.StartNew(() =>
                {
                    try
                    {
                        return ellaLioHelper.GetCookieCount();
                    }
                    catch (Exception exInside)
                    {
                        Helper.WriteLogEntries(exInside, "DashboardViewModel => GetDashboardDetails - Task", Constants.LogErrorLevel.Warning.ToString());
                        return new BrowserCookieCount();
                    }
                }).ContinueWith((prev) =>
                {
                    try
                    {
                        dashboard.BrowserCookieCount = prev?.Result;
                    }
                    catch (Exception exInside)
                    {
                        Helper.WriteLogEntries(exInside, "DashboardViewModel => GetDashboardDetails - ContinueWith", Constants.LogErrorLevel.Warning.ToString());
                    }
                    return prev?.Result;
                });

                Task<BrowserStatus> _taskBrowserFingerprintingStatus = Task.Factory.StartNew(() =>
                {
                    try
                    {
                        return ellaLioHelper.GetFingerprintStatusforBrowsers();
                    }
                    catch (Exception exInside)
                    {
                        Helper.WriteLogEntries(exInside, "DashboardViewModel => GetDashboardDetails - Task", Constants.LogErrorLevel.Warning.ToString());
                        return new BrowserStatus();
                    }
                }).ContinueWith((prev) =>
                {
                    try
                    {
                        // Copies the five browser flags into a new BrowserStatus before handing it
                        // to the hook.
                        BrowserStatus browserObfuscationStatus = new BrowserStatus
                        {
                            Chrome = prev.Result.Chrome,
                            Edge = prev.Result.Edge,
                            Firefox = prev.Result.Firefox,
                            IE = prev.Result.IE,
                            Opera = prev.Result.Opera
                        };

                      UpdateBrowserObufuscationStatus?.Invoke(browserObfuscationStatus);
                    }
                    catch (Exception exInside)
                    {
                        Helper.WriteLogEntries(exInside, "DashboardViewModel => GetDashboardDetails - ContinueWith", Constants.LogErrorLevel.Warning.ToString());
                    }
                    return prev.Result;
                });

                UpdatePrivacyScore?.Invoke();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "DashboardViewModel => GetDashboardDetails", Constants.LogErrorLevel.Error.ToString());
            }
            return dashboard;
        }

        /// <summary>
        /// Makes the same five assignments as the count continuation in
        /// UpdateAndResetTrackingCount, but takes the counts as a parameter. A null argument
        /// changes nothing.
        /// </summary>
        private void UpdateBlockedTrackingAttempDetails(TrackingAttempt TrackingAttemptCount)
        {
            try
            {
                if (TrackingAttemptCount != null)
                {
                    TotalTrackingAttempt = Convert.ToString(TrackingAttemptCount.TrackingAttemptsBlocked_Total);
                    TrackingAttemptsBlockedYear = Convert.ToString(TrackingAttemptCount.TrackingAttemptsBlocked_Year);
                    TrackingAttemptsBlockedMonth = Convert.ToString(TrackingAttemptCount.TrackingAttemptsBlocked_Month);
                    TrackingAttemptsBlockedWeek = Convert.ToString(TrackingAttemptCount.TrackingAttemptsBlocked_Week);
                    TrackingAttemptsBlockedToday = Convert.ToString(TrackingAttemptCount.TrackingAttemptsBlocked_Today);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "DashboardViewModel => UpdateBlockedTrackingAttempDetails", Constants.LogErrorLevel.Error.ToString());
            }
        }

        #endregion

        #region TRACKING DETAIL GETTERS/SETTERS

        // TRACKING ATTEMP DETAIL GETTERS/SETTERS
        private string _totalTrackingAttempt;
        private string _trackingAttemptsBlockedYear;
        private string _trackingAttemptsBlockedMonth;
        private string _trackingAttemptsBlockedWeek;
        private string _trackingAttemptsBlockedToday;

        /// <summary>
        /// Every assignment first writes the raw string to the registry value
        /// TrackingAttemptsBlocked when that key object exists, before any comparison is made.
        /// </summary>
        public string TotalTrackingAttempt
        {
            get { return _totalTrackingAttempt; }
            set
            {
                Constants.EllaLioRegistryKey.TimenVersion?.SetValue("TrackingAttemptsBlocked", value);

                // A rise is treated as new attempts only after the first assignment.
                // Convert.ToInt32 reads the initial null as 0. A non-numeric string throws out of
                // the setter into the caller's catch, leaving the field unchanged. Going from "40"
                // to "43" gives latestTrackingCount 3.
                if (Convert.ToInt32(_totalTrackingAttempt) < Convert.ToInt32(value) && !IsModelLaunch)
                {
                    int latestTrackingCount = Convert.ToInt32(value) - Convert.ToInt32(_totalTrackingAttempt);

                    // Reloads the recent-entries pager and lets the report tab refresh before
                    // deciding whether to notify.
                    ReadTrackingEntries();
                    UpdateReportTabTrackingActivity?.Invoke();

                    string title = string.Format("{0}", latestTrackingCount) + " " + Convert.ToString(Constants.Dictionary.LanguageDictionary["PotentialTrackingAttemptDetected"]);
                    var LatestTrackingActivityCount = ellaLioEntriesHelper.GetLatestTrackingActivityCount(LastShownTrackingActivityID);
                    // The threshold is the interval's underlying numeric value divided by 1000,
                    // using integer division. An underlying value of 10000 would therefore require
                    // at least 10 entries newer than LastShownTrackingActivityID.
                    if (IsToShowNotificationOnAttempt && LatestTrackingActivityCount >= ((int)TrackingAttemptInterval / 1000))
                    {
                        ShowCustomTrackingAttemptNotification?.Invoke(LatestTrackingActivityCount);
                    }
                }
                // The flag and the field are updated even when no rise was seen, so the next
                // assignment compares against this value.
                IsModelLaunch = false;
                _totalTrackingAttempt = value;
                OnPropertyChanged("TotalTrackingAttempt");
            }
        }

        public string TrackingAttemptsBlockedYear
        {
            get { return _trackingAttemptsBlockedYear; }
            set { _trackingAttemptsBlockedYear = value; OnPropertyChanged("TrackingAttemptsBlockedYear"); }
        }

        public string TrackingAttemptsBlockedMonth
        {
            get { return _trackingAttemptsBlockedMonth; }
            set { _trackingAttemptsBlockedMonth = value; OnPropertyChanged("TrackingAttemptsBlockedMonth"); }
        }

        public string TrackingAttemptsBlockedWeek
        {
            get { return _trackingAttemptsBlockedWeek; }
            set { _trackingAttemptsBlockedWeek = value; OnPropertyChanged("TrackingAttemptsBlockedWeek"); }
        }

        public string TrackingAttemptsBlockedToday
        {
            get { return _trackingAttemptsBlockedToday; }
            set { _trackingAttemptsBlockedToday = value; OnPropertyChanged("TrackingAttemptsBlockedToday"); }
        }

        private ObservableCollection<TopTrackingWebsites> _topFiveTrackingActivity;

        public ObservableCollection<TopTrackingWebsites> TopFiveTrackingActivity
        {
            get { return _topFiveTrackingActivity; }
            set
            {
                _topFiveTrackingActivity = value;
                OnPropertyChanged("TopFiveTrackingActivity");
            }
        }

        private ObservableCollection<TrackingDetails> _latestTrackingActivity;

        /// <summary>
        /// Replaced as a whole rather than edited in place, so each reload reaches bindings as one
        /// property change.
        /// </summary>
        public ObservableCollection<TrackingDetails> LatestTrackingActivity
        {
            get { return _latestTrackingActivity; }
            set
            {
                _latestTrackingActivity = value;
                OnPropertyChanged("LatestTrackingActivity");
            }
        }

        /// <summary>
        /// Starts as an empty TrackingDetails rather than null, so bindings have an object before
        /// the first load.
        /// </summary>
        private TrackingDetails _selectedTrackingActivity = new TrackingDetails();

        public TrackingDetails SelectedTrackingActivity
        {
            get { return _selectedTrackingActivity; }
            set
            {
                _selectedTrackingActivity = value;
                OnPropertyChanged("SelectedTrackingActivity");
            }
        }

        private int _trackingActivitySelectedIndex;

        /// <summary>
        /// The 1-based position in LatestTrackingActivity. It is 0 until the first successful load
        /// sets it to 1.
        /// </summary>
        public int TrackingActivitySelectedIndex
        {
            get { return _trackingActivitySelectedIndex; }
            set
            {
                _trackingActivitySelectedIndex = value;
                OnPropertyChanged("TrackingActivitySelectedIndex");
            }
        }

        private int _totalLatestTrackingActivity;

        /// <summary>
        /// The number of pages available, from 0 to 5, as set in ReadTrackingEntries.
        /// </summary>
        public int TotalLatestTrackingActivity
        {
            get { return _totalLatestTrackingActivity; }
            set
            {
                _totalLatestTrackingActivity = value;
                OnPropertyChanged("TotalLatestTrackingActivity");
            }
        }

        private bool _isNextEnabled;

        public bool IsNextEnabled
        {
            get { return _isNextEnabled; }
            set
            {
                _isNextEnabled = value;
                OnPropertyChanged("IsNextEnabled");
            }
        }

        private bool _isPreviousEnabled;

        public bool IsPreviousEnabled
        {
            get { return _isPreviousEnabled; }
            set
            {
                _isPreviousEnabled = value;
                OnPropertyChanged("IsPreviousEnabled");
            }
        }

        private string avatarName;

        public string AvatarName
        {
            get
            {
                // Wraps a non-blank name in double quotes for display, so Blue reads as "Blue".
                // Null or whitespace reads as an empty string.
                return string.IsNullOrWhiteSpace(avatarName)? string.Empty : $"\"{avatarName}\"";
            }
            set
            {
                avatarName = value;
                OnPropertyChanged("AvatarName");
            }
        }

        private string avatarID;

        /// <summary>
        /// Holds "Avatar" followed by the numeric ID, such as "Avatar3", as built in
        /// UpdateCurrentTrackingIDDetails.
        /// </summary>
        public string AvatarID
        {
            get { return avatarID; }
            set
            {
                avatarID = value;
                OnPropertyChanged("AvatarID");
            }
        }

        private int trackingIDTrackCount;

        public int TrackingIDTrackCount
        {
            get { return trackingIDTrackCount; }
            set
            {
                trackingIDTrackCount = value;
                OnPropertyChanged("TrackingIDTrackCount");
            }

        }

        private string trackChangeIn;

        public string TrackChangeIn
        {
            get
            {
                // Any text containing a minus sign is shown as "...". RemainingSeconds produces
                // such text once the countdown passes zero.
                return (this.trackChangeIn?.Contains("-")??false) ? "..." : this.trackChangeIn;
            }
            set
            {
                trackChangeIn = value;
                OnPropertyChanged("TrackChangeIn");
            }
        }

        private int remainingSeconds;

        /// <summary>
        /// Raises no change notification of its own; the view sees it only through TrackChangeIn as
        /// minutes:seconds. 125 gives "02:05", 6000 gives "100:00", and -5 gives "00:-05", which
        /// TrackChangeIn then displays as "...".
        /// </summary>
        public int RemainingSeconds
        {
            get { return remainingSeconds; }
            set
            {
                remainingSeconds = value;
                TrackChangeIn = (value / 60).ToString("00") + ":" + (value % 60).ToString("00");
            }
        }

        private bool loseTrackersInProgress;

        public bool LoseTrackersInProgress
        {
            get { return loseTrackersInProgress; }
            set { loseTrackersInProgress = value; OnPropertyChanged("LoseTrackersInProgress"); }
        }


        /// <summary>
        /// A new ProtectionContent is built on every read from the dashboard-screen and
        /// upgrade-to-lose-trackers purchase parameters.
        /// </summary>
        public Models.ProtectionContent ParamUrl
        {
            get
            {
                return new Models.ProtectionContent(PurchaseURLParams.DashboardScreen, PurchaseURLParams.UpgradeToLoseTrackers, true);
            }
        }
        #endregion
    }
}

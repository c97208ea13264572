/*
 * Backs the reports view with bindable lists of recent tracking attempts and fingerprint changes.
 * It also counts installed browsers that lack fingerprint protection and counts the non-blank
 * cookie whitelist entries. LoadReportDetails is the entry point: the constructor calls it with
 * fpToLoad false, and callers can run it again with true to also load fingerprint changes. Data is
 * fetched from BrowserFingerprinting and EllaLioHelper on background tasks; list updates continue
 * on the caller's synchronization context, while the browser status continuation runs on a pool
 * thread. The owner assigns the Action and Func fields, which this class invokes to refresh the
 * score, push browser status, clear lists and add analytics parameters.
 */
using Priroto.EllaLio;
using Priroto.EllaLio.Helper;
using Priroto.EllaLio.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using GalveVel.ModelHelper;
using GalveVel.Models;
using GalaSoft.MvvmLight.Command;
using Priroto.ModelHelper;
using Constants = GalveVel.ModelHelper.Constants;
using Helper = GalveVel.ModelHelper.Helper;

namespace GalveVel.ViewModels
{
    public class ReportsViewModel : BaseViewModel
    {
        #region Action Commands
        /// <summary>
        /// Callbacks assigned by the owner; UpdatePrivacyScore is invoked null-safely at the start
        /// of every LoadReportDetails call.
        /// </summary>
        public Action UpdatePrivacyScore;
        public Action ClearFingerprintChanges;
        public Action ClearTrackingActivity;       
        /// <summary>
        /// Receives a fresh BrowserStatus copying the five protection flags each time the status
        /// task completes.
        /// </summary>
        public Action<BrowserStatus> UpdateBrowserStatus;

        public Action<int> ReportsTabItemSelectionChanged;
        #endregion
        #region Properties
        /// <summary>
        /// Supplies the extra parameter dictionary for the analytics call in
        /// ExecuteWhatIsFingerprintClick; when it is unassigned, null is passed instead.
        /// </summary>
        public Func<string, string, Dictionary<string, string>> GetGACDParameters;
        #region Private Variables
        /// <summary>
        /// One generator serves both avatar id and avatar name picks, so every pick advances the
        /// same sequence.
        /// </summary>
        Random rand = new Random();

        private BrowserFingerprinting bfp;
        private EllaLioHelper ellaLioHelper;

        private ObservableCollection<TrackingDetails> _trackingActivity;

        ObservableCollection<ObfuscationDetails> TrackingIdList = new ObservableCollection<ObfuscationDetails>();

        private ObservableCollection<ObfuscationDetails> _fingurePrintChanges;

        private string _unProtectedBrowserList { get; set; }


        /// <summary>
        /// Starts true and is recomputed when the browser status task completes.
        /// </summary>
        private bool _isUnProtectedBrowserAvailable = true;
        GoogleAnalyticsHelper gaHelper = new GoogleAnalyticsHelper();

        private long _cookieWhiteListCount;
        #endregion

        /// <summary>
        /// Each read wraps the owner-supplied ClearFingerprintChanges action in a new command.
        /// </summary>
        public RelayCommand ClearFingerprintChangesCommand
        {
            get
            {
                return new RelayCommand(ClearFingerprintChanges);
            }
        }

        public RelayCommand ClearTrackingActivityCommand
        {
            get
            {
                return new RelayCommand(ClearTrackingActivity);
            }
        }

        public RelayCommand WhatIsFingerprintCommand
        {
            get
            {
                return new RelayCommand(ExecuteWhatIsFingerprintClick);
            }
        }


        public ObservableCollection<TrackingDetails> TrackingActivity
        {
            get { return _trackingActivity; }

            set
            {
                _trackingActivity = value;
                OnPropertyChanged("TrackingActivity");
            }
        }

        public ObservableCollection<ObfuscationDetails> FingurePrintChanges
        {
            get { return _fingurePrintChanges; }
            set
            {
                _fingurePrintChanges = value;
                OnPropertyChanged("FingurePrintChanges");
            }
        }
        public string UnProtectedBrowserList
        {
            get { return _unProtectedBrowserList; }
            set
            {
                _unProtectedBrowserList = value;
                OnPropertyChanged("UnProtectedBrowserList");
            }
        }
        public bool IsUnProtectedBrowserAvailable
        {
            get { return _isUnProtectedBrowserAvailable; }
            set
            {
                _isUnProtectedBrowserAvailable = value;
                OnPropertyChanged("IsUnProtectedBrowserAvailable");
            }
        }

        public long CookieWhiteListCount
        {
            get { return _cookieWhiteListCount; }
            set
            {
                _cookieWhiteListCount = value;
                OnPropertyChanged("CookieWhiteListCount");
            }
        }
        #endregion
        #region Constructors
        /// <summary>
        /// The collections are created before LoadReportDetails so its continuations can clear and
        /// fill them; fingerprint changes are not loaded at construction.
        /// </summary>
        public ReportsViewModel()
        {
            try
            {
                bfp = new BrowserFingerprinting();
                ellaLioHelper = new EllaLioHelper();
                TrackingActivity = new ObservableCollection<TrackingDetails>();
                FingurePrintChanges = new ObservableCollection<ObfuscationDetails>();
                LoadReportDetails(false);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "ReportsViewModel", "Error");
            }
        }
        #endregion

        #region Public Methods
        public void LoadReportDetails(bool fpToLoad)
        {
            try
            {
                UpdatePrivacyScore?.Invoke();
                GetReportTrackingActivityDetils();

                // Fingerprint changes load only on request, since the constructor passes false.
                if (fpToLoad)
                    GetFingerprintChanges();

                // Browser status is fetched on a pool thread. A failure logs a warning and yields
                // a default BrowserStatus, so the continuation still runs.
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        return ellaLioHelper.GetFingerprintStatusforBrowsers();
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteLogEntries(ex, "ReportsViewModel => LoadReportDetails - Task", "Warning");
                        return new BrowserStatus();
                    }
                }).ContinueWith(prev =>
                {
                    // No scheduler is given, so this continuation runs on a pool thread and raises
                    // its property changes from there.
                    try
                    {
                        if (prev != null && prev.Result != null)
                        {
                            UnProtectedBrowserList = string.Empty;
                            int totalUnSecuredBrowser = 0;
                            UpdateBrowserStatus.Invoke(new BrowserStatus() { Chrome = prev.Result.Chrome, Edge = prev.Result.Edge, Firefox = prev.Result.Firefox, IE = prev.Result.IE, Opera = prev.Result.Opera });
                            // A browser counts as unprotected only if it is installed and its flag
                            // is false. For example, Chrome and Firefox installed with only Chrome
                            // protected gives a count of 1.
                            if (bfp != null)
                            {
                                if (bfp.IsIEBrowserInstalled() && !prev.Result.IE)
                                    totalUnSecuredBrowser++;
                                if (bfp.IsFirefoxBrowserInstalled() && !prev.Result.Firefox)
                                    totalUnSecuredBrowser++;
                                if (bfp.IsChromeBrowserInstalled() && !prev.Result.Chrome)
                                    totalUnSecuredBrowser++;
                                if (bfp.IsMicrosoftEdgeBrowserInstalled() && !prev.Result.Edge)
                                    totalUnSecuredBrowser++;
                                if (bfp.IsOperaBrowserInstalled() && !prev.Result.Opera)
                                    totalUnSecuredBrowser++;
                            }

                            // True unless all five flags are set; the zero-count branch below can
                            // still turn it off.
                            IsUnProtectedBrowserAvailable = !(prev.Result.IE && prev.Result.Firefox && prev.Result.Chrome && prev.Result.Opera) || !(prev.Result.Edge);

                            // When no installed browser is unprotected, the list becomes null and
                            // the flag is forced false, overriding the line above. Otherwise the
                            // count is shown as text, e.g. "2".
                            if (totalUnSecuredBrowser == 0)
                            {
                                UnProtectedBrowserList = null;
                                IsUnProtectedBrowserAvailable = false;
                            }
                            else
                            {
                                UnProtectedBrowserList = Convert.ToString(totalUnSecuredBrowser);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteLogEntries(ex, "ReportsViewModel => LoadReportDetails - ContinueWith", "Warning");
                    }
                });

                // Reads the cookie whitelist file from the app's local data folder into an array
                // of lines.
                var cookieWhitelistFromFile = ellaLioHelper?.GetCookieWhitelistFromFile(Priroto.EllaLio.Helper.EllaLioConstants.LocalAppDataFolder.LocalAppDataEllaLioPath + "\\EllaLioFiles\\CookieWhitelist.txt")?.ToArray();
                // Blank and whitespace-only lines are not counted. For example, lines "a", "", "
                // ", "b" give 2.
                CookieWhiteListCount = cookieWhitelistFromFile.Any() ? (cookieWhitelistFromFile.Where(x => !string.IsNullOrWhiteSpace(x)).Count()) : 0;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "ReportsViewModel => LoadReportDetails", "Error");
            }
        }

        /// <summary>
        /// Fetches up to 100000 fingerprint changes on a pool thread, then rebuilds
        /// FingurePrintChanges from the first ten on the caller's context. Along the way it fills
        /// in any avatar id or name that is still unset and saves the new value through
        /// EllaLioEntriesHelper.
        /// </summary>
        public void GetFingerprintChanges()
        {
            try
            {
                EllaLioEntriesHelper ellaLioEntriesHelper = new EllaLioEntriesHelper();
                // bfp is read inside the task, so it must already be set, as the constructor does.
                Task.Factory.StartNew(() => bfp.GetFingerprintChanges(100000)
                ).ContinueWith((prev) =>
                {
                    try
                    {
                        if (prev?.Result != null)
                        {
                            int totalCount = 0;
                            // At most ten entries are shown: 25 results give 10, 4 results give 4.
                            if (prev.Result?.Count > 10)
                                totalCount = 10;
                            else
                                totalCount = prev.Result == null ? 0 : prev.Result.Count;

                            // The list is emptied before refilling so repeated loads do not
                            // accumulate entries.
                            if (FingurePrintChanges?.Count > 0)
                                FingurePrintChanges.Clear();

                            if (prev.Result?.Count > 0)
                            {
                                DateTime today = DateTime.Now.Date;
                                // counter is the number of changes stamped after today's midnight.
                                // Today's entries are numbered downward from it in list order, so
                                // with three such entries the first shown reads #3, then #2, then
                                // #1.
                                int counter = prev.Result.Count(c => c.ObfuscatedDateTime > today);

                                for (int i = 0; i < totalCount; i++)
                                {
                                    // Entries dated today get the numbered "today" text; older
                                    // ones get the generic changed text.
                                    prev.Result[i].ObfuscationStatus = prev.Result[i].ObfuscatedDateTime.ToShortDateString() == DateTime.Today.ToShortDateString() ?
                                       prev.Result[i].ObfuscationStatus = $"{Convert.ToString(Constants.Dictionary.LanguageDictionary["FingerprintChange"])} #{counter--} {Convert.ToString(Constants.Dictionary.LanguageDictionary["TodayLower"])}."
                                       : Convert.ToString(Constants.Dictionary.LanguageDictionary["FingerprintChanged"]);

                                    // -1 marks an entry with no avatar yet. The new id is checked
                                    // against the whole result list and written back, so later
                                    // loads reuse it.
                                    if (prev.Result[i].AvatarId == -1)
                                    {
                                        prev.Result[i].AvatarId = GetRandomAvatarId(prev.Result);
                                        ellaLioEntriesHelper.UpdateEllaLioEntries(prev.Result[i].Id, prev.Result[i].AvatarId);
                                    }
                                    // -999 marks an unnamed entry. The name joins a random
                                    // adjective and a random noun from the constant arrays and is
                                    // persisted for that entry id.
                                    if (prev.Result[i].AvatarName == "-999")
                                    {
                                        string avatarName = Priroto.EllaLio.Helper.EllaLioConstants.AvatarAdjective[rand.Next(Priroto.EllaLio.Helper.EllaLioConstants.AvatarAdjective.Length)] + " " + Priroto.EllaLio.Helper.EllaLioConstants.AvatarNoun[rand.Next(Priroto.EllaLio.Helper.EllaLioConstants.AvatarNoun.Length)];
                                        prev.Result[i].AvatarName = avatarName;
                                        ellaLioEntriesHelper.UpdateEllaLioEntriesForAvatarName(prev.Result[i].Id, avatarName);
                                    }

                                    // The #avatar_name placeholder in the localized text is
                                    // replaced by the entry's name; Avatar becomes a resource key
                                    // such as "Avatar7" for id 7.
                                    prev.Result[i].Description = Convert.ToString(Constants.Dictionary.LanguageDictionary["YourTrackingIDChanged"]).Replace("#avatar_name", prev.Result[i].AvatarName);
                                    prev.Result[i].Avatar = "Avatar" + prev.Result[i].AvatarId;

                                    // Only entries whose id and name are both set after the steps
                                    // above are added to the list.
                                    if (prev.Result[i].AvatarId != -1 && prev.Result[i].AvatarName != "-999")
                                    {
                                        FingurePrintChanges?.Add(prev.Result[i]);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteLogEntries(ex, "ReportsViewModel => GetFingerprintChanges - ContinueWith", "Warning");
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
            catch (Exception ex)
            {
                GalveVel.ModelHelper.Helper.WriteLogEntries(ex, "EllaLioDashboard => GetFingerprintChanges", "Error");
            }
        }
        public int GetRandomAvatarId(List<ObfuscationDetails> trackingIdList)
        {
            int ReturnAvatarId;
            try
            {
                int id = 0;
                const int MAX_RANDOM_ATTEMPTS = 5;
                int generateAttempts = 0;

                bool isDuplicate = true;
                // Draws stop at the first id not held by a recent entry, or after the sixth draw,
                // because the loop continues while the attempt count is five or less.
                do
                {
                    id = rand.Next(Constants.AppSettingsConfig.MinAvatarID, Constants.AppSettingsConfig.MaxAvatarID + 1);
                    generateAttempts++;
                    isDuplicate = trackingIdList.OrderByDescending(o => o.ObfuscatedDateTime).Take(Constants.AppSettingsConfig.DuplicateCheckForLastXAvatar).Any(a => a.AvatarId == id);
                } while (isDuplicate && !(generateAttempts > MAX_RANDOM_ATTEMPTS));


                //Use simple array iteration if the are not able to find the avatar id
                if (generateAttempts >= MAX_RANDOM_ATTEMPTS)
                {
                    // Once five or more draws were used, a scan from 1 up to MaxAvatarID replaces
                    // the drawn id with the first id absent from the recent entries. For example,
                    // if the recent entries hold ids 1 and 2, the result is 3. If every id is
                    // taken, the last drawn id is kept.
                    for (int ii = 1; ii <= Constants.AppSettingsConfig.MaxAvatarID; ii++)
                    {
                        if (!trackingIdList.OrderByDescending(o => o.ObfuscatedDateTime).Take(Constants.AppSettingsConfig.DuplicateCheckForLastXAvatar).Any(a => a.AvatarId == ii))
                        {
                            id = ii;
                            break;
                        }
                    }
                }
                ReturnAvatarId = id;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "GetRandomAvatarId", "Error");
                // On any error a plain random id in range is returned, without the duplicate
                // check.
                ReturnAvatarId = rand.Next(Constants.AppSettingsConfig.MinAvatarID, Constants.AppSettingsConfig.MaxAvatarID + 1);
            }
            return ReturnAvatarId;
        }

        /// <summary>
        /// Fetches up to 100000 tracking attempts on a pool thread. On the caller's context it then
        /// replaces TrackingActivity with at most the first ten, localizing category and header
        /// text through ellaLioHelper.
        /// </summary>
        public void GetReportTrackingActivityDetils()
        {
            try
            {
                Task.Factory.StartNew(() => bfp.GetPotentialTrackingAttempts(100000)
                ).ContinueWith((prev) =>
                {
                    try
                    {
                        if (prev != null)
                        {
                            int totalCount = 0;
                            if (prev.Result?.Count > 10)
                                totalCount = 10;
                            else
                                totalCount = prev.Result == null ? 0 : prev.Result.Count;

                            // Clearing first keeps a reload from appending to the entries of an
                            // earlier load.
                            if (TrackingActivity?.Count > 0)
                                TrackingActivity.Clear();
                            if (prev.Result?.Count > 0)
                            {
                                for (int i = 0; i < totalCount; i++)
                                {
                                    // TrackHeader depends on both the category and whether the
                                    // attempt was blocked; CategoryType keeps the raw category
                                    // next to its localized form.
                                    TrackingActivity?.Add(new TrackingDetails()
                                    {
                                        Category = ellaLioHelper.GetLocalizedCategory(prev.Result[i].Category),
                                        TrackHeader = ellaLioHelper.GetLocalizedTrackHeader(prev.Result[i].Category, prev.Result[i].IsBlocked),
                                        CategoryType = prev.Result[i].Category,
                                        IsBlocked = prev.Result[i].IsBlocked,
                                        TrackingChildSource = prev.Result[i].TrackingChildSource,
                                        TrackingDateTime = prev.Result[i].TrackingDateTime,
                                        TrackingSource = prev.Result[i].TrackingSource
                                    });
                                }
                            }

                        }
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteLogEntries(ex, "ReportsViewModel => GetReportTrackingActivityDetils - ContinueWith", "Warning");
                    }

                }, TaskScheduler.FromCurrentSynchronizationContext());

            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLioDashboard => GetReportTrackingActivityDetils", "Error");
            }
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Logs an external-click analytics event with the owner-supplied parameters, then opens
        /// the digital-fingerprint article on a background task whose errors are logged as
        /// warnings.
        /// </summary>
        private void ExecuteWhatIsFingerprintClick()
        {
            try
            {
                gaHelper.EventActionCallout(Constants.GAConfig.EventScreen.BrowserProtection, Constants.GAConfig.EventCategory.Screen, Constants.GAConfig.EventAction.External_Click, Constants.GAConfig.EventLabel.what_is_my_digital_fingerprint, string.Empty, GetGACDParameters?.Invoke(string.Empty, string.Empty));
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        EllaLioHelper ellaLioHelper = new EllaLioHelper();
                        string targetURL = "https://www.vendor.example/blog/what-is-my-digital-fingerprint";
                        ellaLioHelper.LaunchBrowserForSearch(targetURL);
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteLogEntries(ex, "ReportsViewModel => ExecuteWhatIsFingerprintClick - Task", "Warning");
                    }
                });
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "ReportsViewModel => ExecuteWhatIsFingerprintClick", "Error");
            }

        }
        #endregion
    }
}

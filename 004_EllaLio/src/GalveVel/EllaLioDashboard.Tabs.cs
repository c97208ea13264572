/*
 * Code-behind for the dashboard window: it loads footer values such as the cookie counts and
 * privacy score, moves the user between tabs, shows tray balloons, and runs the confirmation
 * dialogs that clear data, change the language or unlock a paid version. Slow work runs on tasks
 * started with Task.Factory.StartNew, and their results are written back into properties such as
 * TotalCookies and PrivacyScoreValue. Most methods catch and log their own exceptions through
 * Helper.WriteLogEntries rather than pass them on. The helper fields and languageDictionary are
 * mostly used without null checks, so they must be set before these methods run.
 * ApplicationConst.IsApplicationLaunch changes how cookies are counted, whether tracking balloons
 * appear, and whether a confirmed language change takes effect.
 */
using Hardcodet.Wpf.TaskbarNotification;
using MyLibrary;
using NLog;
using Priroto;
using Priroto.ModelHelper;
using Priroto.EllaLio;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Management;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using GalveVel.CustomControl;
using GalveVel.ModelHelper;
using GalveVel.Models;
using GalveVel.ViewModels;
using static GalveVel.ModelHelper.Constants;
using static GalveVel.ModelHelper.EnumHelper;

namespace GalveVel
{
	/// <summary>
	/// Interaction logic for EllaLioDashboard.xaml
	/// MainWindow means Dashboard
	/// </summary>
	public partial class EllaLioDashboard : Window, INotifyPropertyChanged
	{
		#region Private Properties

		/// <summary>
		/// Passed unchanged into EllaLio_WelcomeScreen, together with Aa, when OpenActivationScreen
		/// opens the activation dialog.
		/// </summary>
		public Ekc.KeyCheck Kc;
		public Ekc.AutoActivation Aa;

		/// <summary>
		/// Localized strings are looked up here by key for the tracking balloon and the
		/// tracking-history dialog; the other dialogs read Dictionary.LanguageDictionary instead.
		/// </summary>
		private ResourceDictionary languageDictionary;
		private string _totalCookies;
		/// <summary>
		/// Static, so one tray icon is shared by every dashboard instance;
		/// LoadCommonDashboardProperties assigns it, ShowCustomBalloon resolves it if still null,
		/// and ShowCustomTrackingAttemptNotification uses it without that check.
		/// </summary>
		public static TaskbarIcon notifyIcon;

		#endregion

		#region Public properties

		/// <summary>
		/// Used as the owner of the language popup and as the window whose CloseEllaLio is called,
		/// which can differ from this instance.
		/// </summary>
		public EllaLioDashboard Dashboard { get; set; }
		public DashboardViewModel DashboardTabViewModel { get; set; }
		public BrowsersViewModel BrowserTabViewModel { get; set; }
		public MyTracksViewModel MyTracksTabViewModel { get; set; }
		public ReportsViewModel ReportTabViewModel { get; set; }
		public VPNViewModel VPNTabViewModel { get; set; }
		public DWSViewModel DWSTabViewModel { get; set; }
		public string CurrentScreenName { get; set; }
		public string UserEmail { get; set; }
		public bool IsFreemium { get; set; }
		public EllaLioVersion AppVersion { get; set; }
		public int PrivacyScoreValue { get; set; }
		public bool IsBrowserEnabled { get; set; }
		public string CookiesLastCleared { get; set; }
		/// <summary>
		/// Nullable, but every assignment in this code stores a number: 0 for a blank setting,
		/// otherwise the parsed or passed-in count.
		/// </summary>
		public int? TotalCookieCleared { get; set; }
		public string TotalCookies { get; set; }
		public double TotalDataEncrypted { get; set; }
		public bool IsTrackingNotify { get; set; }
		public string CurrentVersion { get; set; }
		/// <summary>
		/// Tracking-attempt balloons are shown only once this reaches OnboardingSteps.Done.
		/// </summary>
		public OnboardingSteps OnboardingStep { get; set; }

		/// <summary>
		/// GaHelper object to make the call for ga calling
		/// </summary>
		public GoogleAnalyticsHelper gaHelper;

		/// <summary>
		/// Used directly by LoadCommonDashboardProperties and OpenActivationScreen; only
		/// UpdateBrowserCookieSchedulerOption creates it when it is null.
		/// </summary>
		private ConfigKeyHelper configKeyHelper;

		public EllaLioHelper ellaLioHelper;

		private EllaLioEntriesHelper ellaLioEntriesHelper;
		private RegistryHelper ellaLioRegistryHelper;

		#endregion

		#region Private Methods

		/// <summary>
		/// Use to load common Dashboard Propeties
		/// </summary>
		private void LoadCommonDashboardProperties()
		{
			try
			{
				// Keys start with empty values and are passed by ref so the helper can fill them;
				// any value left blank is treated as zero below.
				Dictionary<string, string> appSettingKeys = new Dictionary<string, string>
				{
					{ ConfigKey.TotalDataEncrypted, string.Empty},
					{ ConfigKey.TotalCookiesCleared, string.Empty},
					{ ConfigKey.CookiesLastCleared, string.Empty},
					{ ConfigKey.CookieClearedByWeek, string.Empty},
				};

				configKeyHelper.GetAppConfingItemValues(ref appSettingKeys);

				TotalDataEncrypted = string.IsNullOrWhiteSpace(appSettingKeys[ConfigKey.TotalDataEncrypted]) ? 0 : Convert.ToDouble(appSettingKeys[ConfigKey.TotalDataEncrypted]);
				// A blank value is read as 0, but a non-numeric string throws. That
				// exception goes to the outer catch, which skips the remaining assignments and the
				// cookie count refresh.
				TotalCookieCleared = string.IsNullOrWhiteSpace(appSettingKeys[ConfigKey.TotalCookiesCleared]) ? 0 : Convert.ToInt32(appSettingKeys[ConfigKey.TotalCookiesCleared]);
				// Kept as the raw setting string, with no parsing or validation.
				CookiesLastCleared = appSettingKeys[ConfigKey.CookiesLastCleared];

                // The weekly count is stored only on the view model, so it is skipped when that
                // view model does not exist yet.
                if (MyTracksTabViewModel != null)
				    MyTracksTabViewModel.CookieClearedByWeek = string.IsNullOrWhiteSpace(appSettingKeys[ConfigKey.CookieClearedByWeek]) ? 0 : Convert.ToInt32(appSettingKeys[ConfigKey.CookieClearedByWeek]);

				// During launch each browser is counted on its own task and the footer total grows
				// as each finishes; later calls make one GetCookieCount request instead.
				if (ApplicationConst.IsApplicationLaunch)
				{
					UpdateTotalCookiesCount();
				}
				else
				{
					// Fire-and-forget: TotalCookies is written from the worker thread, and on
					// failure the warning is logged and the previous value stays.
					Task.Factory.StartNew(() =>
					{
						try
						{
							TotalCookies = Convert.ToString(ellaLioHelper.GetCookieCount().TotalCookies);							
						}
						catch (Exception ex)
						{
							Helper.WriteLogEntries(ex, "EllaLioDashboard => LoadCommonDashboardProperties - Task", LogType.WARN);
						}
					});
				}
			}
			catch (Exception ex)
			{
				Helper.WriteLogEntries(ex, "EllaLioDashboard => LoadCommonDashboardProperties", LogType.ERROR);
			}

			// Outside the try, so it runs even when the setting reads fail; WPF's FindResource
			// throws if the "NotifyIcon" resource is missing, and that exception goes to the
			// caller.
			notifyIcon = (TaskbarIcon)FindResource("NotifyIcon");
		}

		/// <summary>
		/// Function is used to update total cookie count on Dashboard footer. It will calculate the count of cookies stored by different browsers and 
		/// showing the updated count on the Application Dashboard footer
		/// </summary>
		private void UpdateTotalCookiesCount()
		{
			try
			{
				// Shared running total captured by all five continuations; each adds one browser's
				// count and republishes the sum, e.g. Chrome 120 then Edge 30 shows "120" and then
				// "150", in whatever order the tasks finish.
				int _totalCookies = 0;

				// Each browser is queried on its own task; a failure is logged and returns 0, so
				// the continuation still runs and the total simply leaves that browser out.
				Task.Factory.StartNew(() =>
				{
					try
					{
						return ellaLioHelper.GetGoogleChromeCookieCount();
					}
					catch (Exception gce)
					{
						Helper.WriteLogEntries(gce, "UpdateTotalCookiesCount - Task", LogType.WARN);
						return 0;
					}
				}).ContinueWith(prev =>
				{
					try
					{
						// The task above catches all of its exceptions and returns 0, so reading
						// Result here gets a value instead of an aggregated exception.
						_totalCookies += prev.Result;

						TotalCookies = Convert.ToString(_totalCookies);
					}
					catch (Exception te)
					{
						Helper.WriteLogEntries(te, "UpdateTotalCookiesCount - ContinueWith", LogType.WARN);
					}
				});

				// Same pattern for the IE count.
				Task.Factory.StartNew(() =>
				{
					try
					{
						return ellaLioHelper.GetIECookieCount();
					}
					catch (Exception ii)
					{
						Helper.WriteLogEntries(ii, "UpdateTotalCookiesCount - Task", LogType.WARN);
						return 0;
					}
				}).ContinueWith(prev =>
				{
					try
					{
						_totalCookies += prev.Result;

						TotalCookies = Convert.ToString(_totalCookies);
					}
					catch (Exception te)
					{
						Helper.WriteLogEntries(te, "UpdateTotalCookiesCount - ContinueWith", LogType.WARN);
					}
				});

				// Same pattern for Opera.
				Task.Factory.StartNew(() =>
				{
					try
					{
						return ellaLioHelper.GetOperaCookieCount();
					}
					catch (Exception oce)
					{
						Helper.WriteLogEntries(oce, "UpdateTotalCookiesCount - Task", LogType.WARN);
						return 0;
					}
				}).ContinueWith(prev =>
				{
					try
					{
						_totalCookies += prev.Result;

						TotalCookies = Convert.ToString(_totalCookies);
					}
					catch (Exception te)
					{
						Helper.WriteLogEntries(te, "UpdateTotalCookiesCount - ContinueWith", LogType.WARN);
					}
				});

				// Same pattern for Firefox.
				Task.Factory.StartNew(() =>
				{
					try
					{
						return ellaLioHelper.GetMozillaFirefoxCookieCount();
					}
					catch (Exception ffe)
					{
						Helper.WriteLogEntries(ffe, "UpdateTotalCookiesCount - Task", LogType.WARN);
						return 0;
					}
				}).ContinueWith(prev =>
				{
					try
					{
						_totalCookies += prev.Result;

						TotalCookies = Convert.ToString(_totalCookies);
					}
					catch (Exception te)
					{
						Helper.WriteLogEntries(te, "UpdateTotalCookiesCount - ContinueWith", LogType.WARN);
					}
				});

				// Same pattern for Edge.
				Task.Factory.StartNew(() =>
				{
					try
					{
						return ellaLioHelper.GetEdgeCookieCount();
					}
					catch (Exception edgeex)
					{
						Helper.WriteLogEntries(edgeex, "UpdateTotalCookiesCount - Task", LogType.WARN);
						return 0;
					}
				}).ContinueWith(prev =>
				{
					try
					{
						_totalCookies += prev.Result;

						TotalCookies = Convert.ToString(_totalCookies);
					}
					catch (Exception te)
					{
						Helper.WriteLogEntries(te, "UpdateTotalCookiesCount - ContinueWith", LogType.WARN);
					}
				});
			}
			catch (Exception ex)
			{
				Helper.WriteLogEntries(ex, "UpdateTotalCookiesCount", LogType.ERROR);
			}
		}

		/// <summary>
		/// Called when the user clicks the Search button to
		/// launch a query in DuckDuckGo
		/// </summary>
		private void PrivateSearchFunctionality(string searchQuery)
		{
			try
			{
				// The encoded query is appended to this prefix, so an empty query opens the search
				// page with a bare "q=" parameter.
				string urlParam = "https://duckduckgo.com/?q=";
				// UrlEncode escapes reserved characters and turns spaces into "+", e.g. "a&b c"
				// becomes "a%26b+c", so the text cannot break the query string.
				searchQuery = string.IsNullOrEmpty(searchQuery) ? string.Empty : System.Web.HttpUtility.UrlEncode(searchQuery);

				// The browser is launched off the calling thread; a launch failure is only logged
				// as a warning.
				Task.Factory.StartNew(() =>
				{
					try
					{
						ellaLioHelper.LaunchBrowserForSearch(urlParam + searchQuery);
					}
					catch (Exception ex)
					{
						Helper.WriteLogEntries(ex, "EllaLioDashboard => PrivateSearchFunctionality - Task", LogType.WARN);
					}
				});
			}
			catch (Exception ex)
			{
				Helper.WriteLogEntries(ex, "EllaLioDashboard => PrivateSearchFunctionality", LogType.ERROR);
			}
		}

		/// <summary>
		/// Use to show the message (in US -> No of tracking attempts blocked on last visit;
		/// in CA -> No of potential tracking attempts on last visit) and alert from the system tray
		/// </summary>
		/// <param name="trackingCount"></param>
		private void ShowCustomTrackingAttemptNotification(int trackingCount)
		{
			try
			{
				// Before onboarding is done nothing is shown and LastShownTrackingActivityID is
				// left alone.
				if (OnboardingStep == OnboardingSteps.Done)
				{
					// Whether the last trackingCount records were blocked picks one of two
					// localized balloon texts.
					var trackingBlocked = ellaLioEntriesHelper.CheckIfTrackingBlockedForLastNRecords(trackingCount);

					string message = trackingBlocked ? Convert.ToString(languageDictionary["PotentialTrackingAttemptsBlockedBalloon"]) : Convert.ToString(languageDictionary["PotentialTrackingAttemptDetectedBalloon"]);

					// A new ConfigKeyHelper is made here rather than using the configKeyHelper
					// field.
					var helper = new ConfigKeyHelper();
					var _isTrackingNotify = helper.GetAppValue(ConfigKey.IsTrackingNotify);

					// ToLower makes the check case-insensitive; a missing setting gives null and
					// fails it, and the balloon is also suppressed during launch and while
					// TaskbarIcon.IsIPMOpen is set.
					if (_isTrackingNotify?.ToLower() == "true" && !ApplicationConst.IsApplicationLaunch && !TaskbarIcon.IsIPMOpen)
					{
						// The balloon is built inside Dispatcher.BeginInvoke so the WPF control is
						// created on the window's thread; the call only queues the work and
						// returns at once.
						Dispatcher.BeginInvoke(new Action(() => {
							// The balloon gets delegates back into this window so its links can
							// open settings or tracking history and attach the analytics
							// parameters.
							var notification = new TrackingAttemptNotification(trackingCount, message)
							{
								OpenSettingView = OpenSettingView,
								OpenReportsTrackingHistory = OpenReportsTrackingHistory,
								GetGACDParameters = GetGACDParameters
							};

							// The balloon slides in at the bottom right and closes after 6000 ms.
							notifyIcon.ShowCustomBalloon(notification, PopupAnimation.Slide, 6000, BalloonPosition.BottomRight);
						}));

						// Runs right after the balloon is queued, not after it appears; the stored
						// ID moves forward only when the lookup returns a positive ID, so 0 keeps
						// the previous value.
						if (DashboardTabViewModel != null)
						{
							var trackingActivityID = ellaLioEntriesHelper.GetLastTrackingActivityID(DashboardTabViewModel.LastShownTrackingActivityID);
							if (trackingActivityID > 0)
								DashboardTabViewModel.LastShownTrackingActivityID = trackingActivityID;
						}
					}
				}
			}
			catch (Exception ex)
			{
				Helper.WriteLogEntries(ex, "ShowCustomTrackingAttemptNotification", LogType.ERROR);
			}
		}

		/// <summary>
		/// This function is use to update Reports tab other tracking, if the user will
		/// open the IPM Balloon SHEP tracking window
		/// </summary>
		private void UpdateReportTabTrackingActivity()
		{
			try
			{
                // The refresh is queued on the UI thread; a null view model is skipped.
                Dispatcher.BeginInvoke(new Action(() => {
                    ReportTabViewModel?.GetReportTrackingActivityDetils();
                }));
			}
			catch (Exception ex)
			{
				Helper.WriteLogEntries(ex, "EllaLioDashboard => UpdateReportTabTrackingActivity", LogType.ERROR);
			}
		}

		/// <summary>
		/// To Show the Custom Balloon for the Tracking Attempts
		/// </summary>
		/// <param name="message"></param>
		private void ShowCustomBalloon(string message)
		{
			try
			{
				// Covers calls made before LoadCommonDashboardProperties has assigned the shared
				// icon.
				if (notifyIcon == null)
					notifyIcon = (TaskbarIcon)FindResource("NotifyIcon");

				FancyBalloon balloon = new FancyBalloon();
				balloon.BalloonText = message;
				notifyIcon.ShowCustomBalloon(balloon, PopupAnimation.Slide, 6000, BalloonPosition.BottomRight);
			}
			catch (Exception ex)
			{
				Helper.WriteLogEntries(ex, "EllaLioDashboard => ShowCustomBalloon", LogType.ERROR);
			}
		}

		/// <summary>
		/// Update the Privacy Score from the view models
		/// </summary>
		public void UpdatePrivacyScoreFromViewModel()
		{
			try
			{
				// The score is computed off the calling thread; a failure is logged and returns 0,
				// which is then published as the score.
				Task<int>.Factory.StartNew(() =>
				{
					try
					{
						return ellaLioHelper.GetPrivacyScore();
					}
					catch (Exception ex)
					{
						Helper.WriteLogEntries(ex, "EllaLioDashboard => UpdatePrivacyScoreFromViewModel - Task", LogType.WARN);
						return 0;
					}
				}).ContinueWith(prev =>
				{
					try
					{
						// No scheduler is passed to ContinueWith, so this assignment is not sent
						// back to the UI thread.
						PrivacyScoreValue = prev.Result;
					}
					catch (Exception ex)
					{
						Helper.WriteLogEntries(ex, "EllaLioDashboard => UpdatePrivacyScoreFromViewModel - ContinueWith", LogType.WARN);
					}
				});
			}
			catch (Exception ex)
			{
				Helper.WriteLogEntries(ex, "EllaLioDashboard => UpdatePrivacyScoreFromViewModel", LogType.ERROR);
			}
		}

		/// <summary>
		/// Update IsBrowserEnabled property to enable of disable the browser protection switch on Dashboard -> Protection ON/OFF
		/// </summary>
		/// <param name="browserStatus"></param>
		public void UpdateBrowserObufuscationStatus(BrowserStatus browserStatus)
		{
			try
			{
				// Protection shows as on if any one of the five browsers is enabled and off only
				// when all are off; a null browserStatus throws, is logged, and leaves the value
				// unchanged.
				IsBrowserEnabled = browserStatus.IE || browserStatus.Chrome || browserStatus.Edge || browserStatus.Firefox || browserStatus.Opera;
			}
			catch (Exception ex)
			{
				Helper.WriteLogEntries(ex, "EllaLioDashboard => UpdateBrowserObufuscationStatus", LogType.ERROR);
			}
		}

		/// <summary>
		/// Use to track the selected tab in Reports TabItem on DashBoard to push the Google Analytics event
		/// </summary>
		/// <param name="selectedTabItemIndex"></param>
		private void ReportsTabItemSelectionChanged(int selectedTabItemIndex)
		{
			try
			{
				// Indexes 0, 1 and 2 select the tracking activities, fingerprint changes and
				// privacy score sub-tabs; any other index sends no screenview and keeps
				// CurrentScreenName.
				switch (selectedTabItemIndex)
				{
					case 0:
						CurrentScreenName = GAConfig.Screenview.Reports_trackingactivities;
						gaHelper.ScreenviewCallout(GAConfig.Screenview.Reports_trackingactivities, GetGACDParameters());
						break;
					case 1:
						CurrentScreenName = GAConfig.Screenview.Reports_fingerprintchanges;
						gaHelper.ScreenviewCallout(GAConfig.Screenview.Reports_fingerprintchanges, GetGACDParameters());
						break;
					case 2:
						CurrentScreenName = GAConfig.Screenview.Reports_privacyscore;
						gaHelper.ScreenviewCallout(GAConfig.Screenview.Reports_privacyscore, GetGACDParameters());
						break;
				}
			}
			catch (Exception ex)
			{
				Helper.WriteLogEntries(ex, "ReportsTabItemSelectionChanged", LogType.ERROR);
			}
		}

		/// <summary>
		/// Customer Experience select the Settings tab on clicking on the Tacking Blocked hyperlink
		/// Reports Tab => Tracking History => Selecting the Hyperlink Tracking Information Blocked
		/// on the Application Dashboard
		/// </summary>	
		private void SelectSettingsTab(string source)
		{
			try
			{
				// Sends the same event label whatever source is given, then selects the Settings
				// tab.
				gaHelper.EventActionCallout(GAConfig.EventScreen.Reports_privacyscore, GAConfig.EventCategory.Screen, GAConfig.EventAction.Destination_Click, GAConfig.EventLabel.reports_privacyscore_tracking_detection, string.Empty, GetGACDParameters());
				TabItemSettings.IsSelected = true;
			}
			catch (Exception ex)
			{
				Helper.WriteLogEntries(ex, "SelectBrowserTab", LogType.ERROR);
			}
		}

		/// <summary>
		/// Select ther Browser Tab from Privacy Score:
		/// Unprotected Browsers and Browser Protection
		/// Dashboard => Turn on Protection
		/// </summary>
		/// <param name="source"></param>
		private void SelectBrowserTab(string source)
		{
			try
			{
				// "BrowserProtection" and "UnprotectedBrowsers" map to their own labels; any other
				// source starts with an empty label.
				string gaCDParams = source == "BrowserProtection" ? GAConfig.EventLabel.reports_privacyscore_browser_protection : (source == "UnprotectedBrowsers" ? GAConfig.EventLabel.reports_privacyscore_unprotected_browsers : "");

				// Checked after the mapping above, so this source gets the dashboard label instead
				// of the empty one.
				if (source == "DashboardTurnOnProtection")
					gaCDParams = GAConfig.EventLabel.dashboard_turn_on_protection;

				// Unknown sources send no analytics event, but the Browsers tab is still selected.
				if (!string.IsNullOrWhiteSpace(gaCDParams))
					gaHelper.EventActionCallout(GAConfig.EventScreen.Reports_privacyscore, GAConfig.EventCategory.Screen, GAConfig.EventAction.Destination_Click, gaCDParams, string.Empty, GetGACDParameters());

				tabItmBrowsers.IsSelected = true;
			}
			catch (Exception ex)
			{
				Helper.WriteLogEntries(ex, "SelectBrowserTab", LogType.ERROR);
			}
		}

		/// <summary>
		/// Select the Privacy Cookie Removal Tab from Privacy Score
		/// </summary>
		/// <param name="source"></param>
		private void SelectCookieRemovalTab(string source)
		{
			try
			{
				// Unlike SelectBrowserTab, an unknown source still sends the event, with an empty
				// label.
				string gaCDParams = source == "CookieSchedule" ? GAConfig.EventLabel.reports_privacyscore_cookie_Schedule : (source == "CookieWhitelist" ? GAConfig.EventLabel.reports_privacyscore_cookie_whitelist : "");
				gaHelper.EventActionCallout(GAConfig.EventScreen.Reports_privacyscore, GAConfig.EventCategory.Screen, GAConfig.EventAction.Destination_Click, gaCDParams, string.Empty, GetGACDParameters());
				tabItmCookieRemoval.IsSelected = true;
			}
			catch (Exception ex)
			{
				Helper.WriteLogEntries(ex, "SelectCookieRemovalTab", LogType.ERROR);
			}
		}

		/// <summary>
		///Privacy Score -> Private Browsing -> VPN
		/// </summary>
		/// <param name="source"></param>
		private void SelectEncryptedBrowsingTab(string source)
		{
			try
			{
				// One fixed label for every caller, followed by selecting the encrypted browsing
				// tab.
				gaHelper.EventActionCallout(GAConfig.EventScreen.Reports_privacyscore, GAConfig.EventCategory.Screen, GAConfig.EventAction.Destination_Click, GAConfig.EventLabel.reports_privacyscore_vpn, string.Empty, GetGACDParameters());
				tabItmEncryptedBrowsing.IsSelected = true;
			}
			catch (Exception ex)
			{
				Helper.WriteLogEntries(ex, "SelectEncryptedBrowsingTab", LogType.ERROR);
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Use to clear the fingerprint changes record on the Reports Tab => Fingerprint changes Tab
		/// </summary>
		public void ClearFingerprintChanges()
		{
			try
			{
				// The event is sent before the dialog opens, so it is recorded even when the user
				// cancels.
				gaHelper.EventActionCallout(GAConfig.EventScreen.Reports_trackingactivity, GAConfig.EventCategory.Screen, GAConfig.EventAction.General_Click, GAConfig.EventLabel.clear_fingerprint_changes_data, string.Empty, GetGACDParameters());
				var confirmationpopup = new EllaLio_AlertPopup(this, Convert.ToString(Dictionary.LanguageDictionary["ClearFingerprintChanges"]), Convert.ToString(Dictionary.LanguageDictionary["AreYouSureYouWantToClearFingerprintData"]), true);
				confirmationpopup.Owner = this;
				var result = confirmationpopup.ShowDialog();
				// ShowDialog returns a nullable bool; only an explicit true goes on, so cancel or
				// closing the dialog keeps the data.
				if (result.HasValue && result.Value)
				{
					// Stored records are deleted first, then the in-memory collection is cleared
					// so the Reports tab empties without a reload.
					ellaLioEntriesHelper?.DeleteDG();
					ReportTabViewModel?.FingurePrintChanges?.Clear();
				}
			}
			catch (Exception ex)
			{
				Helper.WriteLogEntries(ex, "ClearFingerprintChanges", LogType.ERROR);
			}
		}

		/// <summary>
		/// Reports Tracking History => Clear History
		/// </summary>
		public void ClearTrackingActivity()
		{
			try
			{
				gaHelper.EventActionCallout(GAConfig.EventScreen.Reports_trackingactivity, GAConfig.EventCategory.Screen, GAConfig.EventAction.General_Click, GAConfig.EventLabel.clear_tracking_activity_data, string.Empty, GetGACDParameters());
				// Reads the dialog text from the languageDictionary field, while
				// ClearFingerprintChanges uses Dictionary.LanguageDictionary.
				var confirmationpopup = new EllaLio_AlertPopup(this, Convert.ToString(languageDictionary["ClearTrackingActivity"]), Convert.ToString(languageDictionary["AreYouSureYouWantToClearTrackingActivity"]), true);
				confirmationpopup.Owner = this;
				var result = confirmationpopup.ShowDialog();
				if (result.HasValue && result.Value)
				{
					ellaLioEntriesHelper?.DeleteTracking();
					ReportTabViewModel?.TrackingActivity?.Clear();
				}
			}
			catch (Exception ex)
			{
				Helper.WriteLogEntries(ex, "btnClearTrackingActivity_Click", LogType.ERROR);
			}
		}

		/// <summary>
		/// Invoke this method when the user has change the appl language on Dashboard -> Footer -> Lanuguage
		/// </summary>
		/// <param name="selectedLanguage"></param>
		public void OpenChangeLanguageAlertPopup(EllaLioLanguages selectedLanguage)
		{
			try
			{
				var confirmationpopup = new EllaLio_AlertPopup(this, Convert.ToString(Dictionary.LanguageDictionary["ChangeApplicationLanguage"]), Convert.ToString(Dictionary.LanguageDictionary["AreSureToChangeApplicationLanguage"]), true);
				// The owner is the Dashboard property, not this window.
				confirmationpopup.Owner = Dashboard;
				var result = confirmationpopup.ShowDialog();
				if (result.HasValue && result.Value)
				{
					// During launch a confirmed choice is neither saved nor applied.
					if (!ApplicationConst.IsApplicationLaunch)
					{
						// The new language is saved before the window hides and CloseEllaLio(true)
						// runs.
						EllaLio.App.UpdateLanguageRegistryEntry(selectedLanguage);

						// Made transparent, removed from the taskbar, minimized and hidden, so
						// nothing is seen while closing.
						Opacity = 0;
						ShowInTaskbar = false;
						WindowState = WindowState.Minimized;
						Hide();

						Dashboard.CloseEllaLio(true);
					}
				}
				else
				{
					// On cancel, a ResetSelectedLanguage message with an empty payload lets its
					// listeners put the language selector back.
					GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(string.Empty, ApplicationConst.ResetSelectedLanguage);
				}
			}
			catch (Exception ex)
			{
				Helper.WriteLogEntries(ex, "EllaLioDashboard => OpenChangeLanguageAlertPopup", LogType.ERROR);
			}
		}

		/// <summary>
		/// Update the total count of cookies cleared
		/// </summary>
		/// <param name="count"></param>
		public void UpdateTotalCookieClearedCount(int count)
		{
			// No range check and no try block; any value, negative included, is stored as given.
			TotalCookieCleared = count;
		}

		/// <summary>
		/// Load all the settings parameters on Settings screen
		/// </summary>
		private void LoadInitialSettings()
		{
			try
			{
				// Settings are read off the UI thread, and the continuation runs on the
				// synchronization context captured here; with no context,
				// FromCurrentSynchronizationContext throws and the outer catch logs it.
				var tasks = Task.Factory.StartNew(() =>
				{
					try
					{
						return GetIntialSettingsDetails();
					}
					catch (Exception ex)
					{
						Helper.WriteLogEntries(ex, "LoadInitialSettings - Task", LogType.WARN);

						// A failure still returns a blank model so the continuation runs.
						return new EllaLioSettingsModel();
					}
				}).ContinueWith(LoadInitialSettingsContinuation, TaskScheduler.FromCurrentSynchronizationContext());
			}
			catch (Exception ex)
			{
				Helper.WriteLogEntries(ex, "EllaLioDashboard => LoadInitialSettings", LogType.ERROR);
			}
		}

		/// <summary>
		/// This function is used to get the intial settings of Application Settings
		/// </summary>
		/// <returns></returns>
		private EllaLioSettingsModel GetIntialSettingsDetails()
		{
			EllaLioSettingsModel ellaLioSettingsModel = new EllaLioSettingsModel();

			try
			{
				var configKeyHelper = new ConfigKeyHelper();

				// "..." is what the settings screen shows when the registry gives no version or
				// date.
				var dateString = "...";

				var displayverstring = "...";

				// new DateTime() equals DateTime.MinValue, which is used below to mean no install
				// date was found.
				DateTime installedDate = new DateTime();

				////Read the registry key and find out the date on which EllaLio was installed
				var registryKey = RegistryHelper.InitializeRegistry();
				// With no registry key both values stay as "...".
				if (registryKey != null)
				{
					Dictionary<string, string> registryKeys = new Dictionary<string, string>
					{
						{ "DisplayVersion", string.Empty},
						{ "InstallDate", string.Empty },
					};

					ellaLioRegistryHelper.ReadRegistryKey(ref registryKeys, registryKey);

					displayverstring = Convert.ToString(registryKeys["DisplayVersion"]);
					dateString = Convert.ToString(registryKeys["InstallDate"]);

					if (!string.IsNullOrEmpty(dateString))
					{
						// The install date must be exactly eight digits in yyyyMMdd form; any
						// other text throws FormatException, the catch logs it, and the blank
						// model from the start is returned, so the version is lost too.
						var tempDate = DateTime.ParseExact(dateString, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None);

						if (tempDate != DateTime.MinValue)
							installedDate = tempDate;
					}
				}

				ellaLioSettingsModel = new EllaLioSettingsModel
				{
					AppLastUpdate = installedDate == DateTime.MinValue ? "..." : installedDate.Date.ToString(CultureInfo.InvariantCulture),
					CurrentVersion = displayverstring
				};
			}
			catch (Exception ex)
			{
				Helper.WriteLogEntries(ex, "EllaLioDashboard => GetIntialSettingsDetails", LogType.ERROR);
			}

			return ellaLioSettingsModel;
		}

		/// <summary>
		/// Update the cookie scheduler option
		/// </summary>
		/// <param name="option"></param>
		/// <param name="SchedulerOptionConfig"></param>
		private void UpdateBrowserCookieSchedulerOption(SchedulerOptions option, string SchedulerOptionConfig)
		{
			try
			{
				// Created on demand so this works even if the field was never set.
				if (configKeyHelper == null)
					configKeyHelper = new ConfigKeyHelper();

				// The enum is stored as its numeric value, e.g. an option whose value is 2 is
				// saved as "2".
				configKeyHelper.Update(SchedulerOptionConfig, Convert.ToString((int)option));
			}
			catch (Exception ex)
			{
				Helper.WriteLogEntries(ex, "UpdateBrowserCookieSchedulerOption", LogType.ERROR);
			}
		}

		/// <summary>
		/// Reset the dimensions in case the maximized mode has been activated
		/// </summary>
		private void ResetDimensionInMaximizedState()
		{
			try
			{
				// The actual size is read while maximized because leaving Maximized restores the
				// earlier normal bounds; it is then applied as the normal size.
				if (IsVisible && WindowState == WindowState.Maximized)
				{
					double h = ActualHeight;
					double w = ActualWidth;

					WindowState = WindowState.Normal;

					this.Height = h;
					this.Width = w;
				}
			}
			catch (Exception ex)
			{
				Helper.WriteLogEntries(ex, "EllaLioDashboard => ResetDimensionInMaximizedState", LogType.ERROR);
			}
		}

		/// <summary>
		/// This function is called to open the activation screen from 14 days trial period end / application activation screen / basic/elite screen / basic/elite renew screen
		/// </summary>
		/// <param name="clickCta"></param>
		public void OpenActivationScreen(string clickCta = "")
		{
			try
			{
				// Cleared before the dialog opens, whatever the dialog's outcome.
				IsFreemium = false;

				// Compared with AppVersion after the modal dialog closes, to tell whether
				// activation changed the version.
				var oldAppVersion = AppVersion;

				var welcome = new EllaLio_WelcomeScreen(this, languageDictionary, Kc, Aa, true, clickCta);
				welcome.TabItemScreen6.IsSelected = true;
				welcome.IsUnLockFullVersion = true;
				welcome.Owner = this;
				// Setting Topmost to true and back to false brings the dialog to the front without
				// keeping it above other windows.
				welcome.Topmost = true;
				welcome.Topmost = false;
				welcome.UserEmail.IsVisible = false;

				var dialogResult = welcome.ShowDialog();

				// Runs only for an upgrade from Freemium to Elite or Basic; other transitions skip
				// it.
				if (oldAppVersion == EllaLioVersion.Freemium
					&& (AppVersion == EllaLioVersion.Elite || AppVersion == EllaLioVersion.Basic))
				{
					ellaLioHelper.UpdateSettingsOnVersionUpgrade();

					if (BrowserTabViewModel != null)
					{
						// After the upgrade, protection is switched on for all five browsers at
						// once.
						BrowserTabViewModel.IsIEBrowserEnabled = BrowserTabViewModel.IsChromeBrowserEnabled = BrowserTabViewModel.IsFireFoxBrowserEnabled = BrowserTabViewModel.IsEdgeBrowserEnabled = BrowserTabViewModel.IsOperaBrowserEnabled = true;
					}

					Dictionary<string, string> appSettingKeys = new Dictionary<string, string>
					{
						{ ConfigKey.GlobalFGChangesCH, string.Empty},
						{ ConfigKey.GlobalFGChangesFF, string.Empty},
						{ ConfigKey.GlobalFGChangesOPERA, string.Empty},
						{ ConfigKey.DWSEmailMonitor, string.Empty},
					};

					configKeyHelper.GetAppConfingItemValues(ref appSettingKeys);
					BrowserExtensionEnableFunctionality(true);
					StartTrackingTimer();

					// A stored monitor email is reused and its verification checked, passing
					// false; without one the status is set to Empty. DWSTabViewModel is used
					// without a null check here.
					if (!string.IsNullOrWhiteSpace(appSettingKeys[ConfigKey.DWSEmailMonitor]))
					{
						DWSTabViewModel.UserEmailId = appSettingKeys[ConfigKey.DWSEmailMonitor];
						DWSTabViewModel.CheckEmailVerificationStatus(appSettingKeys[ConfigKey.DWSEmailMonitor], false);
					}
					else
						DWSTabViewModel.EmailVerificationStatus = EmailVerificatonStatus.Empty;

					if (AppVersion == EllaLioVersion.Elite)
						VPNTabViewModel?.LoadVpnTabDetails(false);
				}

				// Also covers Basic to Elite; a Freemium to Elite upgrade meets this check as well
				// as the one above, so LoadVpnTabDetails runs twice in that case.
				if (oldAppVersion != EllaLioVersion.Elite && AppVersion == EllaLioVersion.Elite)
					VPNTabViewModel?.LoadVpnTabDetails(false);
			}
			catch (Exception ex)
			{
				Helper.WriteLogEntries(ex, "EllaLioDashboard => OpenActivationScreen", LogType.ERROR);
			}
		}

		#endregion
	}
}

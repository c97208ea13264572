/*
 * Holds the fixed texts, paths, setting names and tuning numbers that the rest of the program
 * reads, along with a few mutable static fields that act as process-wide state. Nested static
 * classes group them by area: analytics hit fields, IPM polling settings, registry paths and value
 * names, browser file locations, stored setting names, purchase link parameters and string
 * resource keys. No member has behavior. Values come from field initializers, or stay at their
 * default (null) where there is none. The only values that consult the environment are the three
 * browser preference paths, which call Environment.GetFolderPath once, when Constants is first
 * used. The fields without readonly (AppSettingsConfig, LocalAppDataFolder, TimenVersion, most of
 * ApplicationConst and LanguageDictionary) have nothing guarding them, so an assignment anywhere
 * is seen by every later reader in the process.
 */
using Microsoft.Win32;
using System;
using System.Windows;

namespace GalveVel.ModelHelper
{
    /// <summary>
    /// Fixed values shared across the application, grouped by area. Most fields are static
    /// readonly, which are read at run time. Changing one takes effect in every caller after a
    /// rebuild of this assembly alone. The const fields in EllaLioAPIEventType behave differently:
    /// they are copied into callers at compile time.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Type texts for Helper.WriteLogEntries, written by name (ToString()).
        /// </summary>
        public enum LogErrorLevel
        {
            /// <summary>
            /// Implicit value 0. Because the log shows the name and not the number, renaming this
            /// member changes the text of new log entries, while reordering the members only
            /// changes their numeric values.
            /// </summary>
            Error,
            /// <summary>
            /// Implicit value 1, one more than Error; a member added after it would get 2.
            /// </summary>
            Warning
        }

        /// <summary>
        /// The Preferences (JSON) files of the Chromium browsers' default profiles.
        /// </summary>
        public static readonly String GoogleChromePreferenceFilePath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Google\Chrome\User Data\Default\Preferences";
        /// <summary>
        /// Same layout as GoogleChromePreferenceFilePath: the LocalApplicationData folder plus User
        /// Data\Default\Preferences. Like its neighbors, it is computed once in the type
        /// initializer, so it reflects the folder as it was when Constants was first touched and
        /// does not follow later changes to the environment.
        /// </summary>
        public static readonly String MicrosoftEdgePreferenceFilePath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Microsoft\Edge\User Data\Default\Preferences";
        /// <summary>
        /// Unlike the other two, this path is rooted in the roaming ApplicationData folder and has
        /// no User Data\Default segment, so the Preferences file sits directly in the profile
        /// folder named in the path.
        /// </summary>
        public static readonly String OperaPreferenceFilePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Opera Software\Opera Stable\Preferences";

        /// <summary>
        /// Settings for the IPM feature: three wait amounts, a ceiling on tries after exceptions,
        /// two addresses and the names under which its timing state is stored. The wait numbers
        /// carry no unit here; the code that reads them fixes it, and all three must be read in
        /// that same unit.
        /// </summary>
        public static class IPMConfig
        {
            /// <summary>
            /// FirstLaunchWait and ExceptionWait are both 300, five times this value of 60;
            /// changing one does not change the others.
            /// </summary>
            public static readonly int AfterWait = 60;
            public static readonly int FirstLaunchWait = 300;
            public static readonly int ExceptionWait = 300;

            /// <summary>
            /// Count of tries permitted after exceptions. It is kept apart from ExceptionWait so
            /// the number of tries and the spacing between them can be tuned independently.
            /// </summary>
            public static readonly int MaxTryOnException = 5;

            /// <summary>
            /// Endpoint for IPM requests. Its path ends in a versioned API segment, so every caller
            /// that reads this field follows any change to that segment.
            /// </summary>
            public static readonly string EndUri = "https://reseller.privacysuite.example/api/v2/ipm";
            /// <summary>
            /// Product page address kept as the fallback for the IPM code.
            /// </summary>
            public static readonly string FallbackProductUrl = "https://www.privacysuite.example/en/products/standard"; 


            /// <summary>
            /// The four fields from here on are names of stored values, not the values themselves.
            /// The text, not the field name, is what persists, so changing a string leaves anything
            /// saved under the old text unread.
            /// </summary>
            public static readonly string freemiumIPMSeen = "freemiumIPMSeen";
            /// <summary>
            /// The field names and stored texts are identical in this group, all in lower camel
            /// case, unlike most of the keys in ConfigKey.
            /// </summary>
            public static readonly string epochAtInstall = "epochAtInstall";
            public static readonly string epochForNextIPM = "epochForNextIPM";
            public static readonly string epochAtLastIPM = "epochAtLastIPM";
        }
        /// <summary>
        /// Values for the Google Analytics Measurement Protocol: the collection host, tracking ID,
        /// protocol version, application name and the two hit types. They are followed by nested
        /// classes holding screen names and the four event fields (category, action, label and
        /// value). Every entry is plain text, so what gets reported is exactly what is written
        /// here, spaces and letter case included.
        /// </summary>
        public static class GAConfig
        {
            /// <summary>
            /// Host root with no trailing slash, so any path appended to it must start with one.
            /// </summary>
            public static readonly string EndUri = "https://www.google-analytics.com";
            public static readonly string TrackingID = "UA-XXXXXXXXX-X";
            /// <summary>
            /// Measurement Protocol version, sent as the v field; the protocol expects the text
            /// '1'.
            /// </summary>
            public static readonly string ProtocolVersion = "1";
            /// <summary>
            /// Application name reported with hits. Like every other value in this class, it is a
            /// static readonly string and is read at run time.
            /// </summary>
            public static readonly string ApplicationName = "EllaLio";

            /// <summary>
            /// Hit type texts: 'screenview' goes with the names in Screenview, and 'event' goes
            /// with the texts in EventCategory, EventAction, EventLabel and EventValue.
            /// </summary>
            public static readonly string Hittype_Screenview = "screenview";
            public static readonly string Hittype_Event = "event";


            /// <summary>
            /// Screen names reported with screenview hits. Several share their text with
            /// EventScreen entries, such as Dashboard and MyTracks_cleardata_chrome. They are still
            /// separate fields, so changing one leaves the other as it is.
            /// </summary>
            public static class Screenview
            {
                public static readonly string LeftSidebar = "left sidebar";
                public static readonly string WelcomeScreen = "welcome";
                public static readonly string MinimizeAtStart = "minimize at start";
                public static readonly string Browsers = "browsers";

                /// <summary>
                /// These lower-case report names and the capitalised Reports_ names further down
                /// are different texts. A screen reported under one name is therefore counted apart
                /// from one reported under the other.
                /// </summary>
                public static readonly string Reports = "reports";
                public static readonly string Reports_TrackingActivity = "reports fingerprint changes";
                public static readonly string Reports_PrivacyScore = "reports privacy score";

                public static readonly string MyTracks_ClearData = "clear data popup";
                public static readonly string MyTracks_OpenWhitelist = "open whitelist popup";
                public static readonly string Browsers_ExtensionInstruction = "extension instruction popup";

                /// <summary>
                /// In the welcome step names, the text matches the field name character for
                /// character.
                /// </summary>
                public static readonly string welcome_1_thankyou = "welcome_1_thankyou";
                public static readonly string welcome_2_notifications = "welcome_2_notifications";
                public static readonly string welcome_3_tracking = "welcome_3_tracking";
                public static readonly string welcome_4_cleardata_standard = "welcome_4_cleardata_standard";
                public static readonly string welcome_5_activation_standard = "welcome_5_activation_standard";

                public static readonly string duplicate = "duplicate";
                public static readonly string onboarding_1_extension_chrome = "onboarding_1_extension_chrome";
                public static readonly string onboarding_2_extension_opera = "onboarding_2_extension_opera";
                public static readonly string onboarding_3_extension_firefox = "onboarding_3_extension_firefox";
                public static readonly string onboarding_4_notificationerror = "onboarding_4_notificationerror";
                public static readonly string onboarding_5_support = "onboarding_5_support";

                /// <summary>
                /// Dashboard, BrowserProtection, MyTracks, EncryptedBrowsing, PrivateSearch and
                /// Settings have the same text as their namesakes in EventScreen.
                /// </summary>
                public static readonly string Dashboard = "Dashboard";
                public static readonly string BrowserProtection = "Browser Protection";
                public static readonly string MyTracks = "My Tracks";
                /// <summary>
                /// The text has a space inside 'My Tracks', while the field name has none; the
                /// cleardata names below use the same 'My Tracks_' form.
                /// </summary>
                public static readonly string MyTracks_cookiewhitelist = "My Tracks_cookiewhitelist";
                /// <summary>
                /// Each per-browser clear-data screen is 'My Tracks_cleardata-' followed by a
                /// browser tag: ie, edge, chrome, firefox or opera.
                /// </summary>
                public static readonly string MyTracks_cleardata_ie = "My Tracks_cleardata-ie";
                public static readonly string MyTracks_cleardata_edge = "My Tracks_cleardata-edge";
                public static readonly string MyTracks_cleardata_chrome = "My Tracks_cleardata-chrome";
                public static readonly string MyTracks_cleardata_firefox = "My Tracks_cleardata-firefox";
                public static readonly string MyTracks_cleardata_opera = "My Tracks_cleardata-opera";
                public static readonly string EncryptedBrowsing = "Encrypted Browsing";
                public static readonly string PrivateSearch = "Private Search";
                public static readonly string Reports_trackingactivities="Reports_trackingactivities";
                public static readonly string Reports_fingerprintchanges= "Reports_fingerprintchanges";
                public static readonly string Reports_privacyscore="Reports_privacyscore";
                public static readonly string Settings = "Settings";
                public static readonly string ReActivatePopup = "re-activate popup";

                /// <summary>
                /// Dark web scan screens come first in this group. The onboarding0NN names that
                /// follow are all among the numbers also listed in EventScreen.
                /// </summary>
                public static readonly string DarkWebScan = "Dark Web Scan";
                public static readonly string DataExposed = "Data Exposed";
                public static readonly string onboarding012 = "onboarding012";
                public static readonly string onboarding013 = "onboarding013";
                public static readonly string onboarding014 = "onboarding014";
                public static readonly string onboarding015 = "onboarding015";
                public static readonly string onboarding016 = "onboarding016";
                public static readonly string onboarding021 = "onboarding021";
                public static readonly string onboarding022 = "onboarding022";
                public static readonly string onboarding023 = "onboarding023";
                public static readonly string onboarding026 = "onboarding026";

                /// <summary>
                /// Same text as EventScreen.ipm_notification_1, in a separate field.
                /// </summary>
                public static readonly string ipm_notification_1 = "ipm_notification_1";
            }
            /// <summary>
            /// Screen names used as context for events. Several entries combine a base screen, an
            /// underscore and a sub-part. For example, 'Browser Protection' plus '_chromepopup'
            /// gives the text of BrowserProtection_chromepopup.
            /// </summary>
            public static class EventScreen
            {
                public static readonly string SystemScreen = "System Screen";
                public static readonly string Dashboard = "Dashboard";


                public static readonly string BrowserProtection = "Browser Protection";
                public static readonly string BrowserProtection_chromepopup = "Browser Protection_chromepopup";
                public static readonly string BrowserProtection_firefoxpopup = "Browser Protection_firefoxpopup";
                public static readonly string BrowserProtection_operapopup = "Browser Protection_operapopup";


                public static readonly string MyTracks = "My Tracks";
                public static readonly string MyTracks_mywhitelist = "My Tracks_mywhitelist";
                /// <summary>
                /// The field names switch between the MyTracks_ and My_Tracks_ prefixes, but every
                /// value in this group starts with 'My Tracks_'.
                /// </summary>
                public static readonly string MyTracks_cleardata_ie = "My Tracks_cleardata-ie";
                public static readonly string My_Tracks_cleardata_chrome = "My Tracks_cleardata-chrome";
                public static readonly string My_Tracks_cleardata_opera = "My Tracks_cleardata-opera";
                public static readonly string My_Tracks_cleardata_edge = "My Tracks_cleardata-edge";
                public static readonly string My_Tracks_cleardata_firefox = "My Tracks_cleardata-firefox";

                public static readonly string EncryptedBrowsing = "Encrypted Browsing";

                public static readonly string PrivateSearch = "Private Search";

                public static readonly string Reports_trackingactivity= "Reports_trackingactivity";
                public static readonly string Reports_fingerprintchanges= "Reports_fingerprintchanges";
                public static readonly string Reports_privacyscore= "Reports_privacyscore";

                public static readonly string Settings = "Settings";
                /// <summary>
                /// Sub-screen of Settings, formed as 'Settings' plus '_changelanguage'.
                /// </summary>
                public static readonly string Settings_changelanguage = "Settings_changelanguage";

                public static readonly string Upgrade = "Upgrade";
                public static readonly string VPN_Upgrade = "VPN_Upgrade";

                public static readonly string Support = "Support";
                public static readonly string Notifcation_Error = "Notifcation Error";
                public static readonly string Notification_Success = "Notification Success";
                public static readonly string Reactivate = "Reactivate";

                public static readonly string welcome_1_thankyou = "welcome_1_thankyou";
                public static readonly string welcome_2_notifications = "welcome_2_notifications";
                public static readonly string welcome_3_tracking = "welcome_3_tracking";
                /// <summary>
                /// Separators vary within these texts. Here there is a space after 'welcome_4' and
                /// an underscore between 'My' and 'Tracks'; welcome_4_My_Tracks_freetrial has the
                /// reverse. Any code that matches these texts must copy them character for
                /// character.
                /// </summary>
                public static readonly string welcome_4_My_Tracks_paid = "welcome_4 My_Tracks_paid";
                public static readonly string welcome_5_activation_paid = "welcome_5_activation_paid";
                public static readonly string welcome_4_My_Tracks_freetrial = "welcome_4_My Tracks_freetrial";
                /// <summary>
                /// Step 5 of the free-trial sequence has two names, 5a and 5b, while the paid
                /// sequence has a single step 5.
                /// </summary>
                public static readonly string welcome_5a_activation_freetrial = "welcome_5a_activation_freetrial";
                public static readonly string welcome_5b_continuetrial_freetrial = "welcome_5b_continuetrial_freetrial";

                public static readonly string onboarding_1_extension_chrome = "onboarding_1_extension_chrome";
                public static readonly string onboarding_2_extension_opera = "onboarding_2_extension_opera";
                public static readonly string onboarding_3_extension_firefox = "onboarding_3_extension_firefox";

                public static readonly string DarkWebScan = "Dark Web Scan";
                /// <summary>
                /// The goto name comes in more than one spelling across classes. 'Goto Dark Web
                /// Scan' here and 'goto_dark_web_Scan' in EventLabel are different texts.
                /// </summary>
                public static readonly string Goto_Dark_Web_Scan = "Goto Dark Web Scan";
                public static readonly string DWS_Welcome_Screen = "DWS Welcome Screen";
                /// <summary>
                /// The dws_welcome_ steps 1 to 3 line up in number with the bubble--dws_welcome_1
                /// to 3 labels in EventLabel.
                /// </summary>
                public static readonly string dws_welcome_1_welcometodws = "dws_welcome_1_welcometodws";
                public static readonly string dws_welcome_2_scanemail = "dws_welcome_2_scanemail";
                public static readonly string dws_welcome_3_realtimealerts = "dws_welcome_3_realtimealerts";
                public static readonly string dws_data_exposed = "dws_data_exposed";

                /// <summary>
                /// The onboarding numbers are not contiguous: 017 and 027 to 033 have no entry. A
                /// name cannot be built by counting upward; it has to come from one of these
                /// fields.
                /// </summary>
                public static readonly string onboarding012 = "onboarding012";
                public static readonly string onboarding013 = "onboarding013";
                public static readonly string onboarding014 = "onboarding014";
                public static readonly string onboarding015 = "onboarding015";
                public static readonly string onboarding016 = "onboarding016";
                public static readonly string onboarding018 = "onboarding018";
                public static readonly string onboarding019 = "onboarding019";
                public static readonly string onboarding020 = "onboarding020";
                public static readonly string onboarding021 = "onboarding021";
                public static readonly string onboarding022 = "onboarding022";
                public static readonly string onboarding023 = "onboarding023";
                public static readonly string onboarding024 = "onboarding024";
                public static readonly string onboarding025 = "onboarding025";
                public static readonly string onboarding026 = "onboarding026";
                public static readonly string onboarding034 = "onboarding034";
                public static readonly string onboarding035 = "onboarding035";
                public static readonly string onboarding036 = "onboarding036";
                public static readonly string onboarding037 = "onboarding037";
                public static readonly string ipm_notification_1 = "ipm_notification_1";

            }

            /// <summary>
            /// Category texts for event hits. Letter case is mixed: most are lower case, while Tab,
            /// System and Screen are capitalised. Each text is used exactly as written, so
            /// 'dashboard' here and 'Dashboard' in EventScreen are different values.
            /// </summary>
            public static class EventCategory
            {
                public static readonly string Installation = "installation";
                public static readonly string Dashboard = "dashboard";
                public static readonly string Licensing = "licensing";
                public static readonly string MyTracks = "my tracks";
                public static readonly string EncryptedBrowsing = "encrypted browsing";
                public static readonly string Browsers = "browsers";

                public static readonly string Uninstall = "uninstall";
                public static readonly string Reports = "reports";
                public static readonly string Settings = "settings";
                public static readonly string PrivateSearch = "private search";
                public static readonly string LeftSidebar = "left sidebar";
                public static readonly string Tab = "Tab";
                public static readonly string System = "System";
                public static readonly string Screen = "Screen";
            }



            /// <summary>
            /// Label texts for event hits. They follow a few patterns: a plain control name; 'text
            /// -- target', where the part after the double hyphen is a screen name in lower case;
            /// 'dropdown N - choice'; and 'checkbox - option'. Some fields share their text with
            /// another field; for example, Done and done are both 'done'.
            /// </summary>
            public static class EventLabel
            {
                public static readonly string Click = "click";
                public static readonly string Timer = "timer";
                public static readonly string Done = "done";
                public static readonly string Initiate = "initiate";
                public static readonly string Fail = "fail";
                public static readonly string FreemiumNotAvailable = "freemium not available";
                public static readonly string FreemiumAvailable = "freemium available";

                // Left Side Bar Panel Buttons
                public static readonly string dashboard =                       "dashboard";           // Destination Click
                /// <summary>
                /// The left sidebar labels repeat the screen names in lower case; for example,
                /// 'browser protection' corresponds to the 'Browser Protection' screen.
                /// </summary>
                public static readonly string browser_protection =               "browser protection"; // Destination Click
                public static readonly string my_tracks =                         "my tracks";           // Destination Click
                public static readonly string encrypted_browsing =               "encrypted browsing"; // Destination Click
                public static readonly string private_search =                   "private search";     // Destination Click
                public static readonly string reports_privacyscore =             "reports_privacyscore"; // Destination Click
                public static readonly string settings =                         "settings";           // Destination Click
                /// <summary>
                /// The part after ' - ' joins two tier names with an underscore, as in
                /// 'free_elite', 'free_standard' and 'standard_elite'.
                /// </summary>
                public static readonly string buy_now_free_elite =                "buy now - free_elite"; // Option 2
                public static readonly string unlock_full_version_free_standard = "unlock full version - free_standard"; // Option 2
                public static readonly string unlock_full_version_standard_elite = "unlock full version - standard_elite"; // Option 2
                public static readonly string question_mark =                    "question mark"; // Option 2
                public static readonly string system_tray_open =                 "system tray open"; // Open
                /// <summary>
                /// The trailing space is part of the text, so anything that compares against this
                /// label must include it.
                /// </summary>
                public static readonly string cold_open =                        "cold open "; // Open
                public static readonly string system_tray_quit =                 "system tray quit"; // Quit
                public static readonly string app_exit =                         "app exit"; // Exit
                public static readonly string app_minimize =                     "app minimize"; // Exit


                //CTA
                public static readonly string improve_my_privacy_condition =    "improve my privacy condition -- reports_privacyscore" ; // Closed Celebration popup with no further action / Clicked cta_button at least once.
                /// <summary>
                /// ' -- ' separates the button text from a screen name. Here
                /// 'reports_trackingactivity' is EventScreen.Reports_trackingactivity in lower
                /// case.
                /// </summary>
                public static readonly string view_full_report =                "view full report -- reports_trackingactivity" ; // In CTA Tooltips
                /// <summary>
                /// This text also ends with a space, unlike arrow_backward. Both are sent exactly
                /// as written.
                /// </summary>
                public static readonly string arrow_forward =                   "arrow-forward "; // 0ption 3 --  CTA Tooltips
                public static readonly string arrow_backward =                   "arrow-backward"; // 0ption 4  CTA Tooltips

                //BROWSER PROTECTION 
                public static readonly string ie_toggleon  =                    "ie-toggleon";// Option 1, Option 2
                /// <summary>
                /// The toggle labels follow the form 'tag-toggleon' / 'tag-toggleoff' with the tags
                /// ie, chrome, edge, firefox and opera, and each tag has one of each.
                /// </summary>
                public static readonly string ie_toggleoff =                    "ie-toggleoff";// Option 5
                public static readonly string chrome_toggleon =                 "chrome-toggleon"; // Option 1, Option 2
                public static readonly string chrome_toggleoff =                "chrome-toggleoff"; // Option 5
                public static readonly string edge_toggleon =                   "edge-toggleon"; // Option 1, Option 2
                public static readonly string edge_toggleoff =                  "edge-toggleoff"; // Option 5
                public static readonly string firefox_toggleon =                "firefox-toggleon"; // Option 1, Option 2
                public static readonly string firefox_toggleoff =               "firefox-toggleoff"; // Option 5
                public static readonly string opera_toggleon =                  "opera-toggleon"; // Option 1, Option 2
                public static readonly string opera_toggleoff =                 "opera-toggleoff"; // Option 5

                //POPUP
                public static readonly string what_is_my_digital_fingerprint =  "what is my digital fingerprint -- blog";
                public static readonly string why_does_ellalio_use_browser_extensions = "why does ellalio use browser extensions -- blog";

                /// <summary>
                /// Launch and skip labels exist for the chrome, firefox and opera tags only; there
                /// are none for edge or ie.
                /// </summary>
                public static readonly string launch_chrome =                   "launch chrome"; // Chrome Extension Popup - Launch Chrome Button
                public static readonly string launch_firefox =                  "launch firefox"; // Firefox Extension Popup - Launch Firefox Button
                public static readonly string launch_opera =                    "launch opera"; // Opera Extension Popup - Launch Opera Button
                public static readonly string skip_chrome_setup =               "skip chrome setup"; // Chrome Extension Popup - Skip Chrome  Button
                public static readonly string skip_firefox_setup =              "skip firefox setup"; // Firefox Extension Popup - Skip Firefox Button
                public static readonly string skip_opera_setup =                "skip opera setup"; // Opera Extension Popup - Skip Opera Button
                public static readonly string done =                            "done"; // Opera/Chrome/Firefox    Extension Popup - Done' Button
                public static readonly string screen_exit =                     "screen exit"; // Opera/Chrome/Firefox Extension Popup - Pop Up Closed
                

                //MY TRACKS
                public static readonly string open_my_whitelist =               "open my whitelist  -- my tracks_mywhitelist"; //Option 4
                /// <summary>
                /// Each clear-data label is 'clear data -- my tracks_cleardata-' followed by a
                /// browser tag or 'global'. The part after ' -- ' is the EventScreen name in lower
                /// case: 'My Tracks_cleardata-ie' becomes 'my tracks_cleardata-ie'.
                /// </summary>
                public static readonly string clear_data_ie =                   "clear data -- my tracks_cleardata-ie"; // Option 4
                public static readonly string clear_data_chrome =               "clear data -- my tracks_cleardata-chrome"; // Option 4
                public static readonly string clear_data_edge =                 "clear data -- my tracks_cleardata-edge"; // Option 4
                public static readonly string clear_data_firefox =              "clear data -- my tracks_cleardata-firefox"; // Option 4
                public static readonly string clear_data_opera =                "clear data -- my tracks_cleardata-opera"; // Option 4
                public static readonly string clear_data_global =               "clear data -- my tracks_cleardata-global"; // Option 4

                /// <summary>
                /// The dropdown labels use a single hyphen: 'cookie clearing dropdown - ' followed
                /// by a browser tag.
                /// </summary>
                public static readonly string cookie_clearing_edge =            "cookie clearing dropdown - edge"; // 0ption 1 
                public static readonly string cookie_clearing_opera =           "cookie clearing dropdown - opera"; // 0ption 1
                public static readonly string cookie_clearing_firefox =         "cookie clearing dropdown - firefox"; // 0ption 1
                public static readonly string cookie_clearing_chrome =          "cookie clearing dropdown - chrome"; // 0ption 1
                public static readonly string cookie_clearing_ie =              "cookie clearing dropdown - ie"; // 0ption 1

                public static readonly string add =                             "add"; // Option 2 Cookie Whitelist Popup
                public static readonly string enter_url =                       "enter url"; // Option 2 Cookie Whitelist Popup
                public static readonly string options_dropdown =                "options dropdown"; // Option 3 Trash Can Clear Data Popup
                public static readonly string toggle_select_all =               "toggle select all"; // Option 3 Trash Can Clear Data Popup
                public static readonly string clear_selected_data =             "clear selected data"; // Option 4 Trash Can Clear Data Popup

                //ENCRYPTED BROWSING
                public static readonly string DisConnect =                      "disconnect"; // Option 2 
                /// <summary>
                /// The field names differ in case (DisConnect, Connect), but both values are lower
                /// case.
                /// </summary>
                public static readonly string Connect =                         "connect"; // Option 2 

                /// <summary>
                /// Uses the same ' -- ' target form; 'vpn_upgrade' is the text of
                /// EventScreen.VPN_Upgrade in lower case.
                /// </summary>
                public static readonly string upgrade_now_vpn_upgrade   =       "upgrade now -- vpn_upgrade"; // Option 3
                public static readonly string vpn_location_dropdown =           "vpn location dropdown"; // Option 4

                //PRIVATE SEARCH
                public static readonly string search_query_input =              "search query input"; // Option 1
                public static readonly string search_privately =                "search privately"; // Option 2
                public static readonly string duck_duck_go_privacy =            "duck duck go -- ddg privacy"; // Option 4

                //REPORTS
                public static readonly string clear_tracking_activity_data =    "clear tracking activity data"; // Option 2
                public static readonly string clear_fingerprint_changes_data =  "clear fingerprint changes data"; // Option 2
                /// <summary>
                /// The report labels name their screen after ' -- ' in lower case; for example,
                /// 'reports_fingerprintchanges' comes from EventScreen.Reports_fingerprintchanges.
                /// </summary>
                public static readonly string tracking_activity_reports =       "tracking activity -- reports_trackingactivity"; // Option 4
                public static readonly string fingerprint_changes_reports =     "fingerprint changes -- reports_fingerprintchanges"; // Option 4
                public static readonly string privacy_score_reports =           "privacy score -- reports_privacyscore"; // Option 4
                public static readonly string dashboard_turn_on_protection =    "browser protection -- browser protection";
                public static readonly string reports_privacyscore_browser_protection =      "browser protection -- browser protection"; // Option 4
                public static readonly string reports_privacyscore_tracking_detection =    "browser protection -- tracking detection"; // Option 4
                public static readonly string reports_privacyscore_unprotected_browsers =    "unprotected browser -- browser protection"; // Option 4
                public static readonly string reports_privacyscore_cookie_Schedule =         "vpn -- encrypted browsing"; // Option 4
                public static readonly string reports_privacyscore_cookie_whitelist =          "cookie clearing schedule -- my tracks"; // Option 4
                public static readonly string reports_privacyscore_vpn =        "cookie whitelist entries -- my tracks"; // Option 4

                //SETTINGS                
                public static readonly string settings_check_tracking_detection = "checkbox - enable tracking detection"; // Option 1
                public static readonly string settings_check_fingerprint_notification = "checkbox - show notificatinos for fingerprint changes"; // Option 1
                public static readonly string settings_check_start_on_startup = "checkbox - start ellalio at system startup"; // Option 1
                public static readonly string settings_check_minimize = "checkbox - minimize ellalio at start"; //Option 1
                public static readonly string settings_check_vpn = "checkbox - connect vpn at system startup"; //Option 1
                
                //Dropdowns
                public static readonly string dropdown_notify_me_of_blocked_tracking_attempts = "dropdown - notify me of blocked tracking attempts"; //Option 3
                /// <summary>
                /// Each choice text carries its position in the list. 'never' is 1, hourly
                /// intervals are 2 to 4, and attempt counts are 5 to 10. Renumbering a choice
                /// changes the text that is reported for it.
                /// </summary>
                public static readonly string dropdown_1_never =  "dropdown 1 - never"; //Option 3
                public static readonly string dropdown_2_every_hour = "dropdown 2 - every hour"; //Option 3
                public static readonly string dropdown_3_every_4_hours = "dropdown 3 - every 4 hours"; //Option 3
                public static readonly string dropdown_4_every_6_hours = "dropdown 4 - every 6 hours"; //Option 3
                public static readonly string dropdown_5_every_1_attempt = "dropdown 5 - every 1 attempt"; //Option 3
                public static readonly string dropdown_6_every_10_attempts = "dropdown 6 - every 10 attempts"; //Option 3
                public static readonly string dropdown_7_every_20_attempts = "dropdown 7 - every 20 attempts"; //Option 3
                public static readonly string dropdown_8_every_30_attempts = "dropdown 8 - every 30 attempts"; //Option 3
                public static readonly string dropdown_9_every_50_attempts = "dropdown 9 - every 50 attempts"; //Option 3
                public static readonly string dropdown_10_every_100_attempts = "dropdown 10 - every 100 attempts"; //Option 3

                //Language Tab
                public static readonly string dropdown_select_language = "dropdown - select language"; //Option 6
                /// <summary>
                /// Ten language labels, one per field, each a single lower-case word.
                /// </summary>
                public static readonly string german = "german"; //Option 6 Drop Down
                public static readonly string english = "english"; //Option 6 Drop Down
                public static readonly string french = "french"; //Option 6 Drop Down
                public static readonly string italian = "italian"; //Option 6 Drop Down
                public static readonly string japanese = "japanese"; //Option 6 Drop Down
                public static readonly string dutch = "dutch"; //Option 6 Drop Down
                public static readonly string russian = "russian"; //Option 6 Drop Down
                public static readonly string chinese = "chinese"; //Option 6 Drop Down
                public static readonly string spain = "spain"; //Option 6 Drop Down
                public static readonly string polish = "polish"; //Option 6 Drop Down



                /// <summary>
                /// Answers in the change-language popup, in lower case.
                /// </summary>
                public static readonly string yes =                           "yes"; // Option 7 Change Language Popup
                public static readonly string no =                            "no"; // Option 7 Change Language Popup

                //Welcome Screen
                public static readonly string bubble_welcome_1 = "bubble--welcome_1"; // General Click
                /// <summary>
                /// The welcome bubble labels are 'bubble--welcome_' followed by a step number from
                /// 1 to 5, with a double hyphen after 'bubble'.
                /// </summary>
                public static readonly string bubble_welcome_2 = "bubble--welcome_2"; // General Click
                public static readonly string bubble_welcome_3 = "bubble--welcome_3"; // General Click
                public static readonly string bubble_welcome_4 = "bubble--welcome_4"; // General Click
                public static readonly string bubble_welcome_5 = "bubble--welcome_5"; // General Click
                public static readonly string next =                           "next"; // Option 8 Tab Welcome Screen 4 / 5
                public static readonly string activate =                        "activate"; // Option 1 & 2 Screen 4 / 5 -- Welcome_4 / Welcome_5 Source
                public static readonly string continue_free_trial =             "continue free trial"; // Option 1 Screen 5A -- Welcome_5a
                public static readonly string purchase_an_activation_key =      "purchase an activation key"; // Option 1 Screen 5A    -- Welcome_5a
                public static readonly string activate_and_continue_for_free =  "activate and continue for free"; // Option 2 Screen 5A    -- Welcome_5a
                //Welcome Screen On Activation
                public static readonly string FreemiumActivated =                "freemium activated"; // Option 2 Screen 5A Welcome_5a
                public static readonly string BasicActivated =                   "activate and continue for free"; // Option 2 Screen 4 / 5 -- Welcome_4 / Welcome_5 Source
                public static readonly string EliteActivated =                   "activate and continue for free"; // Option 2 Screen 4 / 5 -- Welcome_4 / Welcome_5 Source
                //DARK WEB SCAN
                public static readonly string dark_web_scan =            "dark_web_scan";
                public static readonly string goto_dark_web_scan =            "goto_dark_web_Scan";
                //DARKWEBSCAN WELCOME
                public static readonly string bubble_dws_welcome_1 = "bubble--dws_welcome_1"; // General Click
                public static readonly string bubble_dws_welcome_2 = "bubble--dws_welcome_2"; // General Click
                public static readonly string bubble_dws_welcome_3 = "bubble--dws_welcome_3"; // General Click
                public static readonly string scan_dark_web =                       "scan dark web"; // Option 6 Tab Welcome Dark Web Screen 3
                //PAID DARKWEBSCAN
                public static readonly string scan_another_email =                   "scan another email"; // Option 2 Paid Dark Web Scan
                public static readonly string more =                             "more"; // Option 2 Paid Dark Web Scan
                /// <summary>
                /// The monitoring toggle labels come as a pair; the state, off or on, comes before
                /// ' - '.
                /// </summary>
                public static readonly string toggle_off_dark_web_monitoring =   "toggle off - dark web monitoring"; // Option 3 Paid Dark Web Scan
                public static readonly string toggle_on_dark_web_monitoring =   "toggle on - dark web monitoring"; // Option 3 Paid Dark Web Scan

                public static readonly string got_it =                    "got it"; 
            }
            /// <summary>
            /// Action texts for event hits. Lower-case phrases for feature actions come first, then
            /// title-cased click kinds and tray actions. The Destination_Click_ values are composed
            /// from Destination_Click, ' - ' and a screen name.
            /// </summary>
            public static class EventAction
            {
                public static readonly string Install = "install";
                public static readonly string Updates = "updates";
                public static readonly string FreshInstall = "fresh install";
                /// <summary>
                /// Activation outcomes. ActivationSuccess and ReActivationSuccess differ only by
                /// the 're' prefix, so exact comparison tells them apart.
                /// </summary>
                public static readonly string ActivationSuccess = "activation success";
                public static readonly string ReActivationSuccess = "reactivation success";
                public static readonly string ActivationFailure = "activation failure";
                public static readonly string ImproveMyPrivacyScore = "improve my privacy score";
                public static readonly string ClearTrackingActivity = "clear tracking activity";
                public static readonly string ClearFPChangeHistoryActivity = "clear fingerprint change history";
                public static readonly string License_BuyNow = "buy now";
                public static readonly string License_ActivateNow = "activate now";
                public static readonly string License_Confirmed = "confirmed";
                public static readonly string MyTracks_ClearData = "clear data";
                public static readonly string MyTracks_OpenWhitelist = "open whitelist";
                public static readonly string Browsers_Enable = "enable";
                public static readonly string Browsers_Disable = "disable";
                /// <summary>
                /// The VPN actions carry the EncryptedBrowsing_ prefix in their field names only;
                /// their texts start with 'vpn'.
                /// </summary>
                public static readonly string EncryptedBrowsing_VPNRetrieval = "vpn endpoint retrieval";
                public static readonly string EncryptedBrowsing_VPNConnect = "vpn connect";
                public static readonly string EncryptedBrowsing_VPNDisconnect = "vpn disconnect";
                public static readonly string AddCookieWhiteList = "add cookie whitelist";
                public static readonly string RemoveCookieWhiteList = "remove cookie whitelist";
                public static readonly string TrackingAttemptFrequencyChange = "tracking attempt frequency change";
                public static readonly string LatestTrackingActivityChange = "latest tracking activity change";
                public static readonly string CookieSchedulerChange = "cookie scheduler change";
                public static readonly string PrivateSearch = "private search";
                public static readonly string Minimize = "minimize";
                public static readonly string Hide = "hide";
                public static readonly string Close = "close";
                // Mainview Destination Clicks
                public static readonly string Destination_Click = "Destination Click";
                public static readonly string General_Click = "General Click";
                public static readonly string External_Click = "External Click";
                // CAUTION: DO NOT CHANGE THESE TEXTS, THEY ARE PROGRAMMATICALLY USED!
                public static readonly string DestinationClick_Dashboard = "Destination Click - Dashboard";
                public static readonly string Destination_Click_BrowserProtection = "Destination Click - Browser Protection";
                public static readonly string Destination_Click_My_Tracks = "Destination Click - My Tracks";
                public static readonly string Destination_Click_Encrypted_Browsing = "Destination Click - Encrypted Browsing";
                public static readonly string Destination_Click_Private_Search = "Destination Click - Private Search";
                public static readonly string Destination_Click_Reports = "Destination Click - Reports";
                public static readonly string Destination_Click_Settings = "Destination Click - Settings";
                public static readonly string Destination_Click_Upgrade = "Destination Click - Upgrade";
                public static readonly string Destination_Click_Support = "Destination Click - Support";
                public static readonly string Destination_Click_DWS = "Destination Click - Dark Web Scan";

                // Tray Click action
                public static readonly string Open = "Open";
                public static readonly string Quit = "Quit";
                public static readonly string Exit = "Exit";
            }

            /// <summary>
            /// Activation failure reasons, each given as a text and as a numeric text. The numbers
            /// run from 0 to 6 in the order listed, so a reason's Int field is its position:
            /// ActivationKeyNotFound is fourth, and its Int is '3'. The Int fields are strings of
            /// digits, not ints, so numeric use needs parsing.
            /// </summary>
            public static class EventValue
            {
                public static readonly string BadFormatting = "bad formatting";
                /// <summary>
                /// Digits only, so int.Parse gives 0. A new reason added after the last would take
                /// the next free number, 7.
                /// </summary>
                public static readonly string BadFormattingInt = "0";
                public static readonly string ActivationKeySpace = "activation key contains space";
                public static readonly string ActivationKeySpaceInt = "1";
                public static readonly string O_InsteadOf_0 = "O instead of 0";
                public static readonly string O_InsteadOf_0Int = "2";
                public static readonly string ActivationKeyNotFound = "activation key cannot be found";
                public static readonly string ActivationKeyNotFoundInt = "3";
                public static readonly string ActivationKeyMaxActivation = "activation key already used max activations";
                public static readonly string ActivationKeyMaxActivationInt = "4";
                public static readonly string AccountDisabled = "account disabled";
                public static readonly string AccountDisabledInt = "5";
                public static readonly string ActivationFailureUnknown = "unknown";
                /// <summary>
                /// The catch-all reason, last in the sequence at 6.
                /// </summary>
                public static readonly string ActivationFailureUnknownInt = "6";
            }
        }
        /// <summary>
        /// Tuning values held as plain static fields, not readonly. They start at the values shown,
        /// and any code can overwrite them at run time. A new value is seen by every later reader
        /// in the process and is lost when the process ends.
        /// </summary>
        public static class AppSettingsConfig
        {
            public static int AllowedFreemiumObfuscation = 25;
            public static int AllowedFreemiumCookieClear = 500;
            /// <summary>
            /// Off by default; being mutable, it can be switched on at run time without a rebuild.
            /// </summary>
            public static bool debugLogging = false;
            /// <summary>
            /// A separate field from ApplicationConst.MaximumVPNReconnectTry. Both start at 3, but
            /// assigning one does not change the other.
            /// </summary>
            public static int MaximumVPNReconnectTry = 3;
            /// <summary>
            /// The range 1 to 110 holds 110 IDs when both ends are counted.
            /// </summary>
            public static int MinAvatarID = 1;
            public static int MaxAvatarID = 110;
            /// <summary>
            /// Set to 5. Excluding five IDs from the 110 in the range above still leaves 105.
            /// </summary>
            public static int DuplicateCheckForLastXAvatar = 5;
            /// <summary>
            /// Written as 10 * 1000, which the compiler folds to the int 10000.
            /// </summary>
            public static int ObfuscationDelayInMilliseconds = 10 * 1000;
            /// <summary>
            /// A string, not a bool. Comparisons have to use the text, so '0' and 'false' are
            /// different values.
            /// </summary>
            public static string IsProduction = "0";
        }
        /// <summary>
        /// The two base paths start empty and stay empty until some code assigns them. The two file
        /// paths start with a backslash, so they fit plain string concatenation onto a base that
        /// has no trailing separator. Path.Combine would treat them as rooted and drop the base.
        /// </summary>
        public static class LocalAppDataFolder
        {
            public static String LocalAppDataEllaLioPath = "";
            public static String LocalAppDataPath = "";
            /// <summary>
            /// For example, a base of C:\Data plus this text gives
            /// C:\Data\EllaLioFiles\CookieWhitelist.txt.
            /// </summary>
            public static String CookieWhitelistPath = @"\EllaLioFiles\CookieWhitelist.txt";
            /// <summary>
            /// Same folder as the whitelist path above, with a different file name.
            /// </summary>
            public static String DefaultCookieWhitelistPath = @"\EllaLioFiles\DefaultCookieWhitelist.txt";

        }
        /// <summary>
        /// Display names for the browsers, followed by Global, which is not a browser name.
        /// </summary>
        public static class BrowsersStatic
        {
            public static readonly String Chrome = "Google Chrome";
            public static readonly String Firefox = "Mozilla Firefox";
            public static readonly String Opera = "Opera";
            public static readonly String IE = "Internet Explorer";
            public static readonly String Edge = "Microsoft Edge";
            public static readonly String Global = "Global";
        }


        /// <summary>
        /// Flag names as texts, to store or look up; they are not the flag values themselves.
        /// </summary>
        public static class V2APIRegistryFlag
        {
            public static readonly String FreeLimited = "V2FreeLimited";
            public static readonly String Pending = "V2APIPending";
        }
        /// <summary>
        /// Relative cookie and storage locations. The first six entries have no leading separator
        /// and fit Path.Combine with a base folder. The Edge entries start with a backslash and fit
        /// concatenation, with the AC entries going after EdgeCookiePath.
        /// </summary>
        public static class CookieLocations
        {

            public static readonly String ChromeGlobalCookiePath = @"Google\Chrome\User Data\Default\Cookies";
            /// <summary>
            /// Carries a leading 'Application Data' segment, so its base folder is one level above
            /// the one ChromeGlobalCookiePath expects.
            /// </summary>
            public static readonly String ChromeUserCookiePath = @"Application Data\Google\Chrome\User Data\Default\Cookies";
            public static readonly String OperaCookiePath = @"Opera Software\Opera Stable\Cookies";
            // Internet Explorer Cookies - Cookies folder, then flash cookies, and then win2k3 locked down cookies.
            public static readonly String IECookiePath = @"Microsoft\Windows\Cookies";
            /// <summary>
            /// The two shared-object paths share a parent folder with each other but none with
            /// IECookiePath, so all three need the same base yet lead to different subtrees.
            /// </summary>
            public static readonly String IEFlashSharedPath = @"Macromedia\Flash Player\#SharedObjects";
            public static readonly String IEMacromediaFlashPath = @"Macromedia\Flash Player\macromedia.com";
            /// <summary>
            /// Package folder of the Edge app. The AC entries below are appended to it; for
            /// example, base + EdgeCookiePath + EdgeBaseCookiePath ends in
            /// \AC\MicrosoftEdge\Cookies under the package folder.
            /// </summary>
            public static readonly String EdgeCookiePath = @"\Packages\Microsoft.MicrosoftEdge_8wekyb3d8bbwe";
            /// <summary>
            /// '#!001' and '#!002' are two sibling container folders with the same inner layout.
            /// EdgeBaseCookiePath has no container segment.
            /// </summary>
            public static readonly String EdgeOneCookiePath = @"\AC\#!001\MicrosoftEdge\Cookies";
            public static readonly String EdgeTwoCookiePath = @"\AC\#!002\MicrosoftEdge\Cookies";
            public static readonly String EdgeBaseCookiePath = @"\AC\MicrosoftEdge\Cookies";
            /// <summary>
            /// DOM storage folders inside the same two containers, reached the same way as the
            /// cookie folders.
            /// </summary>
            public static readonly String EdgeOneUserStore = @"\AC\#!001\MicrosoftEdge\User\Default\DOMStore";
            public static readonly String EdgeTwoUserStore = @"\AC\#!002\MicrosoftEdge\User\Default\DOMStore";
        }

        /// <summary>
        /// TimenVersion is a mutable RegistryKey field that stays null until code opens a key and
        /// stores it, so readers must handle null. A RegistryKey holds an open handle until it is
        /// closed or disposed.
        /// </summary>
        public static class EllaLioRegistryKey
        {
            public static RegistryKey TimenVersion = null;
            /// <summary>
            /// A registry value name, not a key path.
            /// </summary>
            public static readonly String EpochAtDWSUnlocked = "EpochAtDWSUnlocked";
        }

        /// <summary>
        /// Subkey paths with no hive; the hive (local machine or current user) is chosen when each
        /// one is opened. On 64-bit Windows, the Wow6432Node paths are the 32-bit view of the same
        /// uninstall area.
        /// </summary>
        public static class RegistryPath
        {
            // Uninstall path
            public static readonly String UninstallPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
            /// <summary>
            /// No trailing backslash here, unlike UninstallPath. UninstallPath + 'EllaLio' gives
            /// UninstallEllaLioPath exactly, but appending to this path needs a separator added
            /// first.
            /// </summary>
            public static readonly String UninstallPathWow64 = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall";
            public static readonly String UninstallEllaLioPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\EllaLio";
            public static readonly String UninstallEllaLioPathWow64 = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\EllaLio";
            /// <summary>
            /// UserChoice key of the http URL association. Its ProgId value can be compared with
            /// the texts in BrowserKeys.
            /// </summary>
            public static readonly String DefaultBrowserPath = @"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\http\UserChoice";
            /// <summary>
            /// Starts with 'Software' rather than 'SOFTWARE'. Registry key names are
            /// case-insensitive, so both name the same key.
            /// </summary>
            public static readonly String UninstallEllaLioTimeVersionPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\TimenVersion";
            /// <summary>
            /// A value name, not a path, even though it sits in this class.
            /// </summary>
            public static readonly String InstallerLanguage = "InstallerLanguage";

        }
        /// <summary>
        /// Mixes three kinds of member: string keys and command names; a purchase address and a
        /// command-line switch; and mutable run-time state (version, trial days, language and VPN
        /// flags). None is readonly, so every field, including the keys, can be reassigned.
        /// </summary>
        public static class ApplicationConst
        {
            /// <summary>
            /// String resource keys of the "restart the browser" notification: its title per
            /// browser and its text.
            /// </summary>
            public static String GoogleChromeMessage = "GoogleChromeMessage";
            public static String MozillaFirefoxMessage = "MozillaFirefoxMessage";
            public static String OperaMessage = "OperaMessage";
            public static String InternetExplorerMessage = "InternetExplorerMessage";
            public static String MicrosoftEdgeMessage = "MicrosoftEdgeMessage";
            public static String PleaseRestartBrowserMessage = "PleaseRestartBrowserMessage";
            /// <summary>
            /// More resource and command names. The hyphenated texts, such as
            /// 'Reset-Cookie-Scheduler', differ in form from their field names, and it is the text
            /// that must match.
            /// </summary>
            public static String FingerprintChanged = "FingerprintChanged";
            public static String FingerprintRestored = "FingerprintRestored";
            public static String TrackingActivity = "TrackingActivity";
            public static String BrowserAlreadyOpen = "BrowserAlreadyOpen";
            public static String PrivacyAtRisk = "PrivacyAtRisk";
            public static String PrivacySocreAnimation = "PrivacySocre-Animation";
            public static String PlayAnimationAndConnectToVpn = "PlayAnimationAndConnectToVpn";
            public static String PlayAnimationAndConnectToVpnFromDifferentThread = "PlayAnimationAndConnectToVpnFromDifferentThread";
            public static String ExecuteVPNDisconnectionAnimation = "ExecuteVPNDisconnectionAnimation";
            public static String ResetCookieScheduler = "Reset-Cookie-Scheduler";
            public static String UpdateTotalCookieCleared = "Update-TotalCookieCleared";
            public static String UpdateFreemiumCookieClearCountLeft = "Update-FreemiumCookieClearCountLeft";
            public static String RenewSubscription = "https://privacysuite.example/en/products";
            public static String ChangeApplicationLanguage = "ChangeApplicationLanguage";
            public static String ResetSelectedLanguage = "ResetSelectedLanguage";
            /// <summary>
            /// The command-line switch text includes its leading hyphen, so an argument comparison
            /// needs the exact '-restart'.
            /// </summary>
            public static String IsToRestart = "-restart";
            /// <summary>
            /// Starts at FreeUnlimited and holds whatever was last assigned.
            /// </summary>
            public static EnumHelper.EllaLioVersion EllaLioAppVersion = EnumHelper.EllaLioVersion.FreeUnlimited;
            /// <summary>
            /// An Int32 that starts at 0.
            /// </summary>
            public static Int32 TrialDaysLeft = 0;
            public static EllaLioLanguages Language = EllaLioLanguages.English;
            /// <summary>
            /// Starts false, and like the other fields here it can be set from any code.
            /// </summary>
            public static bool IsVPNConnectionInProgress = false;
            public static Int32 MaximumVPNReconnectTry = 3;
            /// <summary>
            /// Starts true. Once it is set to false, it stays false for the rest of the process
            /// unless something assigns it again.
            /// </summary>
            public static bool IsApplicationLaunch = true;
            public static string VPNUpgradeURL = "https://checkout.privacysuite.example/order/checkout.php?PRODS=4728378&QTY=1&CART=1&CARD=2&DESIGN_TYPE=2&SHORT_FORM=1&__c=1";
        }
        /// <summary>
        /// ProgId texts for each browser's http handler, in the form stored under
        /// RegistryPath.DefaultBrowserPath. The Edge entry is an AppX ProgId rather than a readable
        /// name.
        /// </summary>
        public static class BrowserKeys
        {
            public static readonly String Google = "ChromeHTML";
            public static readonly String Firefox = "FirefoxURL";
            public static readonly String Edge = "AppXq0fevzme2pys62n3e0fbqa7peapykr8v";
            public static readonly String IE = "IE.HTTP";
            public static readonly String Opera = "OperaStable";
        }
        /// <summary>
        /// Values added to purchase links. Every one uses only lower-case letters, digits and
        /// underscores, so none needs URL escaping; adding a space or '&amp;' would change that.
        /// </summary>
        public static class PurchaseURLParams
        {
            public static readonly string TopNav = "topnav_cta";
            public static readonly string DashboardScreen = "dashboard_screen";
            public static readonly string SideBar = "sidebar_cta";
            public static readonly string VPNScreen = "vpn_screen";
            public static readonly string BrowserScreen = "browsers_screen";
            public static readonly string MyTracksScreen = "mytracks_screen";
            public static readonly string PrivateSearchScreen = "privatesearch_screen";
            public static readonly string Settings = "settings";
            public static readonly string DWSScreen = "dws_screen";
            public static readonly string ClearData = "cleardata_cookiemaxed";
            public static readonly string FingerprintChanged = "browsers_fingerprintchangemaxed";
            /// <summary>
            /// The nag entries run from nag2 to nag8; there is no nag1.
            /// </summary>
            public static readonly string Nag2 = "nag2";
            public static readonly string Nag3 = "nag3";
            public static readonly string Nag4 = "nag4";
            public static readonly string Nag5 = "nag5";
            public static readonly string Nag6 = "nag6";
            public static readonly string Nag7 = "nag7";
            public static readonly string Nag8 = "nag8";
            /// <summary>
            /// Tier pairs joined by 'to': freetostandard, standardtovpn and freetoelite.
            /// </summary>
            public static readonly string FreeStandard = "freetostandard";
            public static readonly string StandardVPN = "standardtovpn";
            public static readonly string FreeElite = "freetoelite";
            public static readonly string BuyNow = "buy_now";
            public static readonly string UpgradeNow = "upgrade_now";
            public static readonly string Unlock = "unlock_full_version";
            public static readonly string PurchaseActivation = "purchase_activationkey";
            public static readonly string UpgradeDiscount = "upgrade_now_at_discount";
            public static readonly string GetProtection = "get_protection_at_discount";
            public static readonly string Reactivate = "reactivate_ellalio";
            public static readonly string AddVPN = "add_vpn_protection";
            public static readonly string ProtectMe = "protect_me_from_hackers"; 
            public static readonly string UpgradeNowSave = "upgrade_now_and_save";
            public static readonly string GetProtectionBack = "get_protection_back";
            public static readonly string UpgradeToLoseTrackers = "upgrade_to_lose_trackers";
            public static readonly string UpgradeToEnableMonitoring = "upgrade_to_enable_monitoring";
            public static readonly string UpgradeToEnableDarkWebScan = "upgrade_to_enable_dark_web_scan";
            public static readonly string App = "ellalioapp_windows";

        }
        /// <summary>
        /// Names of stored settings, where the text is the stored identity. Renaming a field does
        /// no harm, but changing a string leaves any value saved under the old name unread. Several
        /// texts differ from their field names; for example, TrackingAttemptsBlocked_Total is
        /// stored as 'TrackingAttemptsBlocked'. Letter case also varies, as in 'startEllaLioAtBoot'
        /// and 'app_version'.
        /// </summary>
        public static class ConfigKey
        {

            // CONFIG KEY
            public static readonly String IsFreemiumAvailable = "IsFreemiumAvailable";
            public static readonly String IsEliteAvailable = "IsEliteAvailable";
            public static readonly String SessionDataEncrypted = "SessionDataEncrypted";
            public static readonly String TotalDataEncrypted = "TotalDataEncrypted";
            public static readonly String ResellerCalloutSuccess = "ResellerCalloutSuccess";
            public static readonly String GlobalFGChangesNetFilter = "GlobalFGChangesNetFilter";
            public static readonly String VpnNetworkState = "VpnNetworkState";
            public static readonly String VPNEndpointSelected = "VPNEndpointSelected";
            public static readonly String IsVPNToConnectAtStart = "IsVPNToConnectAtStart";
            /// <summary>
            /// Global settings for scheduled cookie clearing. Per-browser forms follow further
            /// down, with the suffixes IE, CH, FF, Edge and Opera.
            /// </summary>
            public static readonly String EnabledSchedCookieClearing = "EnabledSchedCookieClearing";
            public static readonly String ClearCookiesInterval = "ClearCookiesInterval";
            public static readonly String EdgeExtensionID = "<EDGE_EXTENSION_ID>";
            public static readonly String EdgeProductID = "<EDGE_PRODUCT_ID>"; // FE - Production
            public static readonly String ChromeExtensionID = "<CHROME_EXTENSION_ID>"; // FE - Production
            public static readonly String OperaExtensionID = "<OPERA_EXTENSION_ID>"; // FE - Production
            public static readonly String FirefoxExtensionID = "<FIREFOX_EXTENSION_ID>";

            //'IE'  reg key
            public static readonly String IsFingerprintNotify = "IsFingerprintNotify";
            public static readonly String IsTrackingNotify = "IsTrackingNotify";
            /// <summary>
            /// The text is in lower camel case, unlike the field name. A lookup that compares
            /// case-sensitively needs this exact form.
            /// </summary>
            public static readonly String StartEllaLioAtBoot = "startEllaLioAtBoot";
            public static readonly String IsVPNToConsider = "IsVPNToConsider";
            public static readonly String ActivationKey = "ActivationKey";
            public static readonly String BasicActivationKey = "BasicActivationKey";
            public static readonly String MinimizedAtStart = "MinimizedAtStart";
            /// <summary>
            /// Also lower camel case in its text.
            /// </summary>
            public static readonly String HasSuccessfulExit = "hasSuccessfulExit";
            public static readonly String UserEmail = "UserEmail";
            /// <summary>
            /// Stored in snake case as 'app_version'.
            /// </summary>
            public static readonly String AppVersion = "app_version";
            public static readonly String GUID = "GUID";
            public static readonly String ChromeExtensionPath = "https://chrome.google.com/webstore/detail/ellalio/<CHROME_EXTENSION_ID>";
            public static readonly String HasSeenHowTo = "HasSeenHowTo";
            public static readonly String FontPath = "Fonts_Path";
            public static readonly String EliteNagSeen = "EliteNagSeen";
            public static readonly String UpgradeDate = "UpgradeDate";
            public static readonly String CookieClearedByWeek = "CookieClearedByWeek";
            public static readonly String IsSaveMySetting = "IsSaveMySetting";
            public static readonly String ClearDataSelectionSetting = "ClearDataSelectionSetting";
            public static readonly String FreemiumCookieClearCount = "FreemiumCookieClearCount";
            public static readonly String FreemiumObfuscationCount = "FreemiumObfuscationCount";
            public static readonly String LastShownTrackingActivityID = "LastShownTrackingActivityID";
            public static readonly String TrackingAttemptInterval = "TrackingAttemptInterval";
            public static readonly String FreemiumNagSeen = "FreemiumNagSeen";
            public static readonly String EpochInstalledDate = "EpochInstalledDate";
            public static readonly String LicenseType = "LicenseType";
            public static readonly String EpochAtActivation = "EpochAtActivation";
            /// <summary>
            /// Stored as 'TrackingAttemptsBlocked', without the _Total suffix. The Year, Month,
            /// Week and Today keys keep their suffixes in the text.
            /// </summary>
            public static readonly String TrackingAttemptsBlocked_Total = "TrackingAttemptsBlocked";
            public static readonly String TrackingAttemptsBlocked_Year = "TrackingAttemptsBlocked_Year";
            public static readonly String TrackingAttemptsBlocked_Month = "TrackingAttemptsBlocked_Month";
            public static readonly String TrackingAttemptsBlocked_Week = "TrackingAttemptsBlocked_Week";
            public static readonly String TrackingAttemptsBlocked_Today = "TrackingAttemptsBlocked_Today";
            public static readonly String TrackingAttemptsBlocked_CurrentID = "TrackingAttemptsBlocked_CurrentID";
            /// <summary>
            /// The cleared counts have Year, Month, Week and Today keys but no total or CurrentID
            /// counterpart.
            /// </summary>
            public static readonly String TrackingAttemptsCleared_Year = "TrackingAttemptsCleared_Year";
            public static readonly String TrackingAttemptsCleared_Month = "TrackingAttemptsCleared_Month";
            public static readonly String TrackingAttemptsCleared_Week = "TrackingAttemptsCleared_Week";
            public static readonly String TrackingAttemptsCleared_Today = "TrackingAttemptsCleared_Today";
            public static readonly String CookiesLastCleared = "CookiesLastCleared";
            public static readonly String TotalCookiesCleared = "TotalCookiesCleared";
            /// <summary>
            /// Per-browser schedule flags and intervals. Both groups use the suffixes IE, CH, FF,
            /// Edge and Opera, so 'CookieClearInterval' + 'CH' gives the text of
            /// CookieClearIntervalCH.
            /// </summary>
            public static readonly String ScheduleClearCookiesIE = "ScheduleClearCookiesIE";
            public static readonly String ScheduleClearCookiesCH = "ScheduleClearCookiesCH";
            public static readonly String ScheduleClearCookiesFF = "ScheduleClearCookiesFF";
            public static readonly String ScheduleClearCookiesEdge = "ScheduleClearCookiesEdge";
            public static readonly String ScheduleClearCookiesOpera = "ScheduleClearCookiesOpera";
            public static readonly String CookieClearIntervalIE = "CookieClearIntervalIE";
            public static readonly String CookieClearIntervalEdge = "CookieClearIntervalEdge";
            public static readonly String CookieClearIntervalCH = "CookieClearIntervalCH";
            public static readonly String CookieClearIntervalFF = "CookieClearIntervalFF";
            public static readonly String CookieClearIntervalOpera = "CookieClearIntervalOpera";

            /* Tracking details */
            public static readonly String GlobalFGChangesCH = "GlobalFGChangesCH";
            public static readonly String GlobalFGChangesFF = "GlobalFGChangesFF";
            public static readonly String GlobalFGChangesOPERA = "GlobalFGChangesOPERA";
            public static readonly String GlobalFGChangesEDGE = "GlobalFGChangesEDGE";
            public static readonly String GlobalFGChangesIE = "GlobalFGChangesIE";

            /// <summary>
            /// Names for stored results, all sharing the TempResult prefix.
            /// </summary>
            public static readonly String TempResultTopFiveTrackingWebSites = "TempResultTopFiveTrackingWebSites";
            public static readonly String TempResultTrackingAttempt = "TempResultTrackingAttempt";
            public static readonly String TempResultBrowsingDataCleared = "TempResultBrowsingDataCleared";
            public static readonly String TempResultPrivacyScore = "TempResultPrivacyScore";
            public static readonly String TempResultBrowserCookieCount = "TempResultBrowserCookieCount";
            public static readonly String TempResultWeeklyCookiesCleared = "TempResultWeeklyCookiesCleared";

            public static readonly String FreemiumCallout = "FreemiumCallout";
            public static readonly String BasicCallout = "BasicCallout";
            public static readonly String EliteCallout = "EliteCallout";
            public static readonly String CommandArgs = "CommandArgs";

            //Tracking Change Key
            public static readonly String NextTrackingIDChangeIn = "NextTrackingIDChangeIn";
            public static readonly String EpochAtTimerTrackingIDChangedAt = "EpochAtTimerTrackingIDChangedAt";

            /// <summary>
            /// The stored names end in full browser names, which match the BrowsersStatic values
            /// with the spaces removed: 'Google Chrome' becomes 'GoogleChrome'. A name built that
            /// way from BrowsersStatic.Opera gives the text of TrackignDetailsOpera.
            /// </summary>
            public static readonly String TrackignDetailsChrome = "TrackignDetailsGoogleChrome";
            public static readonly String TrackignDetailsFirefox = "TrackignDetailsMozillaFirefox";
            public static readonly String TrackignDetailsOpera = "TrackignDetailsOpera";
            public static readonly String TrackignDetailsAutomatic = "TrackignDetailsAutomatic";

            //Dark Web Scan
            public static readonly String DWSEmailMonitor = "DWSEmailMonitor";
            public static readonly String DWSEmailMonitoringEnabled = "DWSEmailMonitoringEnabled";
            public static readonly String DWSFirstLoad = "DWSFirstLoad";
            public static readonly String DWSNewIntalled = "DWSNewIntalled";
            public static readonly String DWSEpochAtVerificationEmailSent = "DWSEpochAtVerificationEmailSent";
            public static readonly String DWSEmailVerificationStatus = "DWSEmailVerificationStatus";
            public static readonly String DWSLastEmailVerified = "DWSLastEmailVerified";

            //OnBoarding Electron
            public static readonly String OnBoardingSteps = "OnBoardingSteps";

            //Backup and Restore only from allowed version
            public static readonly String RestoreBackupData = "RestoreBackupData";

            // Marging on Fingerprint Change Notification
            public static readonly String AllowHttpsTracking = "AllowHttpsTracking";
            
        }
        /// <summary>
        /// Popup identifiers. Each value is its field name without the 'Onboarding' prefix.
        /// </summary>
        public static class OnboardingPopups
        {
            public static readonly string OnboardingTrackingDetection = "TrackingDetection";
            public static readonly string OnboardingBrowserProtection = "BrowserProtection";
            public static readonly string OnboardingCookieClearing = "CookieClearing";
            public static readonly string OnboardingChromeExtension = "ChromeExtension";
            public static readonly string OnboardingFirefoxExtension = "FirefoxExtension";
            public static readonly string OnboardingOperaExtension = "OperaExtension";
        }
        /// <summary>
        /// LanguageDictionary has no initializer, so it is null until something assigns it. Being
        /// static, it is shared across the whole process, and replacing it changes the resources
        /// that every later lookup sees.
        /// </summary>
        public static class Dictionary
        {
            public static ResourceDictionary LanguageDictionary;
        }

        /// <summary>
        /// Class of constant strings for EllaLio's custom API 
        /// </summary>
        public static class EllaLioAPIEventType
        {
            /// <summary>
            /// Being const, these can serve as switch case labels, which the static readonly
            /// strings elsewhere in Constants cannot. 'install' is also the text of
            /// GAConfig.EventAction.Install, but the two fields are independent of each other.
            /// </summary>
            public const string Install = "install";
            public const string Activation = "activation";
        }
    }
}

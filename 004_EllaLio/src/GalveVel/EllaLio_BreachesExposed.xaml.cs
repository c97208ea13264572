/*
 * A WPF window that lists exposed breach entries under a localized severity label, takes on the
 * dashboard's size, and reports a screen view plus open and exit events to analytics. Holding the
 * left mouse button on it drags the window.
 */
namespace GalveVel {
    /// <summary>
    /// Interaction logic for EllaLio_BreachesExposed.xaml
    /// </summary>
    public partial class EllaLio_BreachesExposed : System.Windows.Window {
        /// <summary>
        /// One analytics helper per window, shared by the constructor and the close handler.
        /// </summary>
        private readonly ModelHelper.GoogleAnalyticsHelper gaHelper = new ModelHelper.GoogleAnalyticsHelper();
        public EllaLio_BreachesExposed(EllaLioDashboard _dashboard, System.Collections.Generic.List<string> _totalExposedBreaches, int _severity) {
            try {
                // Fills the "#original_value" placeholder in the localized template with the
                // severity number, so 3 gives the template text with "3" in its place.
                Severity = System.Convert.ToString(ModelHelper.Constants.Dictionary.LanguageDictionary["SeverityColonX"]).Replace("#original_value", _severity.ToString());
                // The auto-properties raise no change notifications, so they are all set before
                // InitializeComponent builds the bindings.
                DataContext = this;
                Dashboard = _dashboard;
                TotalExposedBreaches = _totalExposedBreaches;
                InitializeComponent();
                // Runs after InitializeComponent, copying the dashboard's rendered size.
                Width = _dashboard.ActualWidth;
                Height = _dashboard.ActualHeight;
                gaHelper.ScreenviewCallout(ModelHelper.Constants.GAConfig.Screenview.DataExposed, Dashboard.GetGACDParameters("", ""));
                gaHelper.EventActionCallout(ModelHelper.Constants.GAConfig.EventScreen.dws_data_exposed, ModelHelper.Constants.GAConfig.EventCategory.Screen, ModelHelper.Constants.GAConfig.EventAction.Destination_Click, ModelHelper.Constants.GAConfig.EventLabel.more, string.Empty, Dashboard.GetGACDParameters("", ""));
            } catch (System.Exception ex) {
                // The exception is logged and swallowed, so a failure leaves the window partly set
                // up.
                ModelHelper.Helper.WriteLogEntries(ex, "EllaLio_BreachesExposed", "Error");
            }
        }

        #region Public Properties
        public System.Collections.Generic.List<string> TotalExposedBreaches { get; set; }
        public string Severity { get; set; }
        public EllaLioDashboard Dashboard { get; set; }
        #endregion

        #region Button Events
        private void ButtonClose_Click(object sender, System.Windows.RoutedEventArgs e) {
            try {
                // Sends the exit event before closing. If this call throws, Close is skipped and
                // the window stays open.
                gaHelper.EventActionCallout(ModelHelper.Constants.GAConfig.EventScreen.dws_data_exposed, ModelHelper.Constants.GAConfig.EventCategory.Screen, ModelHelper.Constants.GAConfig.EventAction.Exit, ModelHelper.Constants.GAConfig.EventLabel.screen_exit, string.Empty, Dashboard.GetGACDParameters("", ""));
                this.Close();
            } catch (System.Exception ex) {
                ModelHelper.Helper.WriteLogEntries(ex, "EllaLio_BreachesExposed => ButtonClose_Click", "Error");
            }
        }
        #endregion

        #region Window Events
        private void Window_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            try {
                // DragMove throws unless the left button is down; that case is logged here.
                this.DragMove();
            } catch (System.Exception ex) {
                ModelHelper.Helper.WriteLogEntries(ex, "EllaLio_BreachesExposed => Window_MouseLeftButtonDown", "Error");
            }
        }
        #endregion
    }
}

/*
 * Shows a notification window whose CefSharp page comes from a feedback endpoint, taken from the
 * FeedbackIPMApiUrl app setting or a built-in fallback, with the registry GUID appended. Once the
 * bridge is bound, the page receives a JSON snapshot of license, version, release and counters
 * read from the registry. The window closes after 30 seconds without mouse movement, or when
 * loading is aborted. While closing, if Initialized is true and FeedbackEpochUpdated is false, it
 * confirms with the API. It then passes the returned epoch to FeedbackIPMHelper. Left-button
 * presses inside a supplied drag region move the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using CefSharp;
using CefSharp.Wpf;
using EllaLio.CefHelper;
using EllaLio.CefHandler;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Threading;
using PrivacyCore.Helper;
using Newtonsoft.Json;
using EllaLio.AppHelper;

namespace EllaLio
{
    /// <summary>
    /// Interaction logic for FeedbackIPMNotification.xaml
    /// </summary>
    public partial class FeedbackIPMNotification : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Bridge object registered for page script as boundAsyncFeedback; it is built with the
        /// helper and this window.
        /// </summary>
        public CefAsyncFeedbackIPMNotificationObject cefAsyncFeedbackIPMNotification;
        private FeedbackIPMHelper FeedbackIPMHelper;
        /// <summary>
        /// Nothing in this class sets these flags; closing confirms with the API only when
        /// Initialized is true and FeedbackEpochUpdated is false.
        /// </summary>
        public bool FeedbackEpochUpdated = false;
        public bool Initialized = false;
        private Index MainForm;
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        private double appHeight;
        public double AppHeight
        {
            get { return appHeight; }
            set
            {
                appHeight = value;
                OnPropertyChanged("AppHeight");
            }
        }
        private double appWidth;
        public double AppWidth
        {
            get { return appWidth; }
            set
            {
                appWidth = value;
                OnPropertyChanged("AppWidth");
            }
        }
        public Models.Enum.NotificationType nType = Models.Enum.NotificationType.None;
        public object InitData = new object();
        private System.Windows.Threading.DispatcherTimer closer = new System.Windows.Threading.DispatcherTimer();

        /// <summary>
        /// Read once in the constructor; appended to the page URL and sent in the JSON snapshot.
        /// </summary>
        string GUID = "";
        public FeedbackIPMNotification(Index mainForm, FeedbackIPMHelper feedbackIpmHelper, CefAsyncCommonObject common, Models.Enum.NotificationType type, string initData)
        {
            // Any exception is logged, and every later step in the constructor is skipped,
            // including browser setup and the timer.
            try
            {
                MainForm = mainForm;
                FeedbackIPMHelper = feedbackIpmHelper;
                nType = type;
                InitData = initData;
                this.DataContext = this;
                // A blank value still loads the base URL with nothing appended.
                GUID = PrivacyCore.PrivacyCore.Instance.RegistryHelper.GetHKCUKeyValue("GUID").String();
                InitializeComponent();
                cefAsyncFeedbackIPMNotification = new CefAsyncFeedbackIPMNotificationObject(MainForm, FeedbackIPMHelper, common, this);
                this.AppHeight = 0;
                this.AppWidth = 0;
                this.Opacity = 0;
                InitializeBrowser();
                // The timer starts last, after the browser handlers are attached.
                InitializeTimer();
            }
            catch(Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance.LogHelper.Logger.Error(ex);
            }
            
        }
        private void InitializeTimer()
        {
            try
            {
                this.closer.Tick += new EventHandler(Closer_Tick);
                // The same 30-second interval that RestartCloser uses.
                this.closer.Interval = TimeSpan.FromSeconds(30);
                this.closer.Start();
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance.LogHelper.Logger.Error(ex);
            }
        }
        private void InitializeBrowser()
        {
            try
            {
                var bindingOptions = new BindingOptions()
                {
                    Binder = BindingOptions.DefaultBinder.Binder,
                    MethodInterceptor = new CefMethodInterceptorLogger()
                };
                // Loading waits until the underlying browser exists.
                this.RootBrowser.IsBrowserInitializedChanged += (sender, args) =>
                {
                    if (this.RootBrowser.IsBrowserInitialized)
                    {
                        // A non-blank setting is used as-is, otherwise the fallback. The GUID is
                        // appended without escaping, e.g. a base ending in guid= plus GUID abc
                        // gives guid=abc.
                        var url = (System.Configuration.ConfigurationManager.AppSettings["FeedbackIPMApiUrl"] is string setting && !string.IsNullOrWhiteSpace(setting) ? setting : "https://api.notify.example/api/v1/feedback/get-ipm?guid=") + GUID;
                        RootBrowser.Load(url);

                    }
                };
                // Whatever name the page requests, the bridge is registered under
                // boundAsyncFeedback as an async object with the logging interceptor.
                RootBrowser.JavascriptObjectRepository.ResolveObject += (sender, e) =>
                {
                    string objName = e.ObjectName;
                    objName = string.IsNullOrWhiteSpace(objName) ? string.Empty : objName.Trim();

                   RootBrowser.JavascriptObjectRepository.Register("boundAsyncFeedback", cefAsyncFeedbackIPMNotification, isAsync: true, options: bindingOptions);
                    
                };
                this.RootBrowser.JavascriptObjectRepository.ObjectBoundInJavascript += (sender, e) =>
                {
                    var name = e.ObjectName;
                    name = string.IsNullOrWhiteSpace(name) ? string.Empty : name.Trim();
                    RootBrowser.ExecuteScriptAsync("console.log('Object " + e.ObjectName + " was bound successfully.')");
                    // License and version values are passed as read. Blank counters default to
                    // "0", so the page always gets a string for each.
                    var lc = Index.LicenseString;
                    var version = PrivacyCore.PrivacyCore.Instance.RegistryHelper.GetHKCUKeyValue("app_version").String();
                    var release = PrivacyCore.PrivacyCore.Instance.RegistryHelper.GetHKLMKeyValue("DisplayVersion").String();
                    
                    var cookies = PrivacyCore.PrivacyCore.Instance.RegistryHelper.GetHKCUKeyValue("TotalCookies").String();
                    cookies = string.IsNullOrWhiteSpace(cookies) ? "0" : cookies;
                    var score = PrivacyCore.PrivacyCore.Instance.RegistryHelper.GetHKCUKeyValue("PrivacyScore").String();
                    score = string.IsNullOrWhiteSpace(score) ? "0" : score;
                    var attempts = PrivacyCore.PrivacyCore.Instance.RegistryHelper.GetHKCUKeyValue("TrackingAttemptsBlocked").String();
                    attempts = string.IsNullOrWhiteSpace(attempts) ? "0" : attempts;
                    //InitData
                    var json = JsonConvert.SerializeObject
                    (
                        new
                        {
                            guid = GUID,
                            license = lc,
                            version,
                            release,
                            cookies,
                            score,
                            attempts
                        }
                    );
                    
                    // The JSON goes as one string argument, so the page's InitializeData receives
                    // JSON text rather than an object.
                    RootBrowser.ExecuteScriptAsync("InitializeData", new object[] { json });
                };

                // Replaces the default context menu and popup handling.
                this.RootBrowser.MenuHandler = new CefCustomMenuHandler();
                this.RootBrowser.LifeSpanHandler = new CefLifeSpanHandler();

                this.RootBrowser.LoadingStateChanged += Browser_LoadingStateChanged;
                this.RootBrowser.LoadError += Browser_LoadError;
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
        }
        private void Closer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Stopping first keeps the timer from firing again even if Close throws.
                this.closer.Stop();
                Close();
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }

        }

        /// <summary>
        /// Opacity drops to zero first, hiding the window while the synchronous ConfirmFeedbackIPM
        /// call runs. The epoch is stored only when that call returns true.
        /// </summary>
        private void IPMNotification_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                this.Opacity = 0;
                if (!FeedbackEpochUpdated&&Initialized)
                {
                    double epoch;
                    var result = PrivacyCore.PrivacyCore.Instance.APIHelper.ConfirmFeedbackIPM(Index.LicenseString, out epoch);
                    if (result)
                    {
                        FeedbackIPMHelper.UpdateEpochForNextFeedbackIPM(epoch);
                    }
                    
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance.LogHelper.Logger.Error(ex);
            }
        }

        public void RestartCloser()
        {
            try
            {
                this.closer.Stop();
                // Each call pushes closing 30 seconds into the future.
                this.closer.Interval = TimeSpan.FromSeconds(30);
                this.closer.Start();
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance.LogHelper.Logger.Error(ex);
            }
        }
        private void Notification_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                this.RestartCloser();
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance.LogHelper.Logger.Error(ex);
            }
        }

        private void OnCefDragHandlerRegionsChanged(Region region)
        {
            try
            {
                // A null region is ignored. The first non-null region attaches the press handler
                // once, and later regions only replace the stored one.
                if (region != null)
                {
                    if (this.region == null)
                    {
                        RootBrowser.PreviewMouseLeftButtonDown += OnCefBrowserMouseLeftButtonDown;
                    }

                    this.region = region;
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
        }

        Region region;
        /// <summary>
        /// Presses inside the region drag the window and are marked handled so the page never
        /// receives them; presses outside reach the page.
        /// </summary>
        private void OnCefBrowserMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var location = e.GetPosition(RootBrowser);

                if (region.IsVisible((float)location.X, (float)location.Y))
                {
                    Window.GetWindow(this).DragMove();
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
        }
        private void Browser_LoadingStateChanged(object sender, LoadingStateChangedEventArgs e)
        {
            try
            {
                if (!e.IsLoading)
                {
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
        }

        /// <summary>
        /// Only Aborted and ConnectionAborted close the window; other load errors leave it open
        /// until the timer fires.
        /// </summary>
        private void Browser_LoadError(object sender, LoadErrorEventArgs e)
        {
            if(e.ErrorCode==CefErrorCode.Aborted|| e.ErrorCode == CefErrorCode.ConnectionAborted)
            {
                CloseSelf();
            }
        }
        //Close logc
        public void CloseSelf()
        {
            try
            {
                // CefSharp can raise LoadError off the WPF thread, so disposal and close are
                // queued on the window's dispatcher; the browser is disposed before the window
                // closes.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    RootBrowser.Dispose();
                    Close();
                }));
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
        }
    }
}

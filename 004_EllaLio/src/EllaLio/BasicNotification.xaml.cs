/*
 * Shows a notification window whose content is a CefSharp page chosen by notification type. It
 * exposes a C# bridge object to page script and passes the initial data string to a page function
 * once binding completes. The window starts with zero height, width and opacity; these are
 * bindable properties that raise PropertyChanged. A DispatcherTimer closes the window after 8
 * seconds, and each mouse move restarts it with a 6-second interval. Left-button presses inside a
 * drag region passed to OnCefDragHandlerRegionsChanged move the window, and CloseSelf disposes the
 * browser and closes on the dispatcher thread.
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
using EllaLio.Models;

namespace EllaLio
{
    /// <summary>
    /// Interaction logic for BasicNotification.xaml
    /// </summary>
    public partial class BasicNotification : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Bridge object registered for page script as boundAsyncNotification; it is built with
        /// this window so its calls can reach back to it.
        /// </summary>
        public CefAsyncNotificationObject cefAsyncNotification;
        private Index MainForm;
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The window is its own DataContext, so raising this refreshes any XAML bindings on
        /// AppHeight and AppWidth.
        /// </summary>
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
        /// <summary>
        /// Picks which page loads once the browser initializes; None and any value without a case
        /// leave the browser blank.
        /// </summary>
        public Models.Enum.NotificationType nType = Models.Enum.NotificationType.None;
        /// <summary>
        /// Holds the initData string, which is handed unchanged to the page's DataInitialize
        /// function after binding.
        /// </summary>
        public object InitData = new object();
        /// <summary>
        /// Auto-close timer; Closer_Tick stops it before closing so it does not tick again.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer closer = new System.Windows.Threading.DispatcherTimer();
        public BasicNotification(Index mainForm, CefAsyncCommonObject common, Models.Enum.NotificationType type, string initData)
        {
            MainForm = mainForm;
            nType = type;
            InitData = initData;
            // Set before InitializeComponent so XAML bindings resolve against this window from the
            // start.
            this.DataContext = this;

            InitializeComponent();
            cefAsyncNotification = new CefAsyncNotificationObject(MainForm, common, this);
            // Zero size and opacity keep the window invisible until these values are set
            // elsewhere.
            this.AppHeight = 0;
            this.AppWidth = 0;
            this.Opacity = 0;
            // Browser handlers are attached before the timer starts, so the initialization event
            // that loads the page is subscribed as early as possible.
            InitializeBrowser();
            this.closer.Tick += new EventHandler(Closer_Tick);
            // The first countdown is 8 seconds; RestartCloser later switches it to 6.
            this.closer.Interval = TimeSpan.FromSeconds(8);
            this.closer.Start();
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
        private void InitializeBrowser()
        {
            try
            {
                // Every script call into the bridge passes through CefMethodInterceptorLogger.
                var bindingOptions = new BindingOptions()
                {
                    Binder = BindingOptions.DefaultBinder.Binder,
                    MethodInterceptor = new CefMethodInterceptorLogger()
                };
                // Loading waits for the underlying browser to exist; the URL depends only on
                // nType.
                this.RootBrowser.IsBrowserInitializedChanged += (sender, args) =>
                {
                    if (this.RootBrowser.IsBrowserInitialized)
                    {
                        switch (nType)
                        {
                            default:
                                break;
                            case Models.Enum.NotificationType.TrackingID:
                                RootBrowser.Load("https://notify.example/notification/tracking-id.html");
                                break;
                            case Models.Enum.NotificationType.TrackingAttempt:
                                RootBrowser.Load("https://notify.example/notification/tracking-attempt.html");
                                break;
                            case Models.Enum.NotificationType.TrackingAttemptRisk:
                                RootBrowser.Load("https://notify.example/notification/tracking-risk.html");
                                break;
                            case Models.Enum.NotificationType.ScheduleCookieClear:
                                RootBrowser.Load("https://notify.example/notification/schedule-cookie-clear.html");
                                break;
                        }

                    }
                };
                // Fires when page script requests an object by name; after trimming, only an
                // exact, case-sensitive match registers the bridge, as async, so page calls return
                // promises.
                RootBrowser.JavascriptObjectRepository.ResolveObject += (sender, e) =>
                {
                    string objName = e.ObjectName;
                    objName = string.IsNullOrWhiteSpace(objName) ? string.Empty : objName.Trim();

                    // inject custom cef object to the 'boundAsyncNotification' object
                    if (objName.Equals("boundAsyncNotification"))
                    {
                        // Bind the actual object
                        RootBrowser.JavascriptObjectRepository.Register("boundAsyncNotification", cefAsyncNotification, isAsync: true, options: bindingOptions);
                    }
                };
                // After binding, this logs to the page console and calls the page's global
                // DataInitialize with InitData as its single argument.
                this.RootBrowser.JavascriptObjectRepository.ObjectBoundInJavascript += (sender, e) =>
                {
                    var name = e.ObjectName;
                    name = string.IsNullOrWhiteSpace(name) ? string.Empty : name.Trim();
                    RootBrowser.ExecuteScriptAsync("console.log('Object " + e.ObjectName + " was bound successfully.')");
                    //InitData
                    RootBrowser.ExecuteScriptAsync("DataInitialize", new object[] { InitData });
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
        /// <summary>
        /// Each call pushes closing 6 seconds into the future, so a moving mouse keeps the window
        /// open.
        /// </summary>
        public void RestartCloser()
        {
            try
            {
                this.closer.Stop();
                this.closer.Interval = TimeSpan.FromSeconds(6);
                this.closer.Start();
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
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
        /// <summary>
        /// A null region is ignored. The first non-null region attaches the press handler once, and
        /// later regions only replace the stored one.
        /// </summary>
        private void OnCefDragHandlerRegionsChanged(Region region)
        {
            try
            {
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
        /// Hit-tests the press in browser coordinates, e.g. with a region covering the top 30
        /// pixels, a press at (40,10) drags the window and is marked handled so the page never sees
        /// it, while (40,50) reaches the page.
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

        private void Browser_LoadError(object sender, LoadErrorEventArgs e)
        {
        }
        //Close logc
        public void CloseSelf()
        {
            try
            {
                // BeginInvoke lets callers on other threads, such as bridge callbacks, queue
                // disposal and close on the window's UI thread; the browser is disposed before the
                // window closes.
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

/*
 * Shows an in-product message whose HTML comes directly from the server response, in a window
 * bound to itself. The constructor sets DataContext before InitializeComponent and starts at zero
 * size and opacity. It then wires the browser, which loads the HTML once it reports being
 * initialized. The page's script object is registered on demand and forwards calls to the helper
 * and main window. Closing goes through CloseSelf, triggered either by the lifetime timer, which
 * mouse movement restarts once Initialized is set, or by an aborted load.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Input;
using CefSharp;
using CefSharp.Wpf;
using EllaLio.AppHelper;
using EllaLio.CefHandler;
using EllaLio.CefHelper;
using EllaLio.Models;

namespace EllaLio
{
    /// <summary>
    /// The trial's in-product message: the IPM server's HTML in a borderless pop-up, kept hidden
    /// (zero size and opacity) until its page reports its size through InitializeIPMSize, and
    /// closed after the message's lifetime without interaction.
    /// </summary>
    public partial class TrialIPMNotification : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Exposed to the page; its calls reach this window, the helper and the main window.
        /// </summary>
        private readonly CefAsyncTrialIPMNotification cefAsyncTrialIPMNotification;

        /// <summary>
        /// Set once the page reported its size.
        /// </summary>
        public bool Initialized = false;

        /// <summary>
        /// Supplies the HTML, Lifetime, IsDraggable and ShowAlwaysOnTop values read throughout the
        /// window's life.
        /// </summary>
        private readonly IPMResponse IpmResponse;

        /// <summary>
        /// Ticks on the window's dispatcher thread. Only RestartCloser starts it.
        /// </summary>
        private readonly System.Windows.Threading.DispatcherTimer closer = new System.Windows.Threading.DispatcherTimer();

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // The null-conditional call means raising with no subscribers does nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        private double appHeight;
        /// <summary>
        /// Raises PropertyChanged so that bound sizes follow changes, starting from the zero set in
        /// the constructor.
        /// </summary>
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
        /// Any exception is logged instead of thrown, so the caller still receives a window object.
        /// </summary>
        public TrialIPMNotification(Index mainForm, TrialIPMHelper trialIPMHelper, CefAsyncCommonObject common, IPMResponse ipmResponse)
        {
            try
            {
                IpmResponse = ipmResponse;
                // Set before InitializeComponent so that XAML bindings to AppHeight and AppWidth
                // resolve against this instance from the start.
                DataContext = this;
                InitializeComponent();
                cefAsyncTrialIPMNotification = new CefAsyncTrialIPMNotification(mainForm, trialIPMHelper, common, this);
                AppHeight = 0;
                AppWidth = 0;
                Opacity = 0;
                Topmost = ipmResponse.ShowAlwaysOnTop;
                InitializeBrowser();
                // Only the tick handler is attached here; the countdown starts only when
                // RestartCloser is called.
                closer.Tick += Closer_Tick;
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
                var bindingOptions = new BindingOptions()
                {
                    Binder = BindingOptions.DefaultBinder.Binder,
                    MethodInterceptor = new CefMethodInterceptorLogger()
                };
                // The message's HTML comes in the server's answer, so it is loaded as a data address.
                RootBrowser.IsBrowserInitializedChanged += (sender, args) =>
                {
                    if (RootBrowser.IsBrowserInitialized)
                    {
                        // A null HTML value loads an empty page. Base64 over UTF-8 keeps non-ASCII
                        // characters intact in the data address.
                        RootBrowser.Load("data:text/html;base64," + Convert.ToBase64String(Encoding.UTF8.GetBytes(IpmResponse.HTML ?? string.Empty)));
                    }
                };
                // The object is registered under whatever name the message's page asks for.
                RootBrowser.JavascriptObjectRepository.ResolveObject += (sender, e) =>
                {
                    // Whitespace or null names register under an empty string; others are trimmed,
                    // so " ipm " becomes "ipm".
                    string objName = string.IsNullOrWhiteSpace(e.ObjectName) ? string.Empty : e.ObjectName.Trim();
                    // Registered as asynchronous, so the page's calls return promises instead of
                    // blocking.
                    RootBrowser.JavascriptObjectRepository.Register(objName, cefAsyncTrialIPMNotification, isAsync: true, options: bindingOptions);
                };
                RootBrowser.MenuHandler = new CefCustomMenuHandler();
                RootBrowser.LifeSpanHandler = new CefLifeSpanHandler();
                RootBrowser.LoadError += Browser_LoadError;
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
        }

        /// <summary>
        /// Restarts the countdown to closing: the message's Lifetime in seconds; none when it has
        /// no lifetime.
        /// </summary>
        public void RestartCloser()
        {
            try
            {
                // BeginInvoke queues the timer work on the window's thread and returns at once, so
                // the page's binding callbacks can call this method too.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    closer.Stop();
                    // A null, zero or negative Lifetime leaves the timer stopped, so the window
                    // stays open. A Lifetime of 30 closes it 30 seconds after the last restart.
                    if (IpmResponse.Lifetime.HasValue && IpmResponse.Lifetime.Value > 0)
                    {
                        closer.Interval = TimeSpan.FromSeconds(IpmResponse.Lifetime.Value);
                        closer.Start();
                    }
                }));
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
        }

        private void Closer_Tick(object sender, EventArgs e)
        {
            // Stopping first ensures a single tick leads to one close.
            closer.Stop();
            CloseSelf();
        }

        private void Notification_MouseMove(object sender, MouseEventArgs e)
        {
            // Movement before the page reports its size does not start the countdown. After that,
            // each move pushes the close back by the full lifetime.
            if (Initialized)
            {
                RestartCloser();
            }
        }

        private void Notification_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (IpmResponse.IsDraggable)
                {
                    // DragMove throws unless the left button is pressed. Such an exception is
                    // logged below.
                    DragMove();
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
        }

        private void Browser_LoadError(object sender, LoadErrorEventArgs e)
        {
            // Only aborted loads close the window; other load errors leave it open.
            if (e.ErrorCode == CefErrorCode.Aborted || e.ErrorCode == CefErrorCode.ConnectionAborted)
            {
                CloseSelf();
            }
        }

        /// <summary>
        /// Releases the browser and closes, on the window's thread.
        /// </summary>
        public void CloseSelf()
        {
            try
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // The browser is disposed before Close, on the window's thread.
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

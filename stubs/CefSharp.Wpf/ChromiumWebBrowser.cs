// Stand-in for CefSharp.Wpf's ChromiumWebBrowser: a WPF control with no Chromium engine behind it and no page
// rendered. It does what a caller can see: the browser becomes initialized once the control is loaded, Load
// records the address and raises the loading events, scripts are recorded by the main frame, and the
// JavascriptObjectRepository keeps the bound objects.
using System;
using System.Windows;
using System.Windows.Controls;

namespace CefSharp.Wpf
{
    /// <summary>
    /// A browser control for WPF windows.
    /// </summary>
    public class ChromiumWebBrowser : Control, IWebBrowser
    {
        private static readonly DependencyPropertyKey IsBrowserInitializedPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(IsBrowserInitialized), typeof(bool), typeof(ChromiumWebBrowser), new PropertyMetadata(false));

        private StandInBrowser browser;
        private bool disposed;

        /// <summary>
        /// Creates the control; the engine is started with default settings when the program did not start it.
        /// </summary>
        public ChromiumWebBrowser()
        {
            if (!Cef.IsInitialized)
            {
                Cef.Initialize(new CefSettings());
            }

            JavascriptObjectRepository = new JavascriptObjectRepository();
            Loaded += OnLoaded;
        }

        /// <summary>
        /// Raised when IsBrowserInitialized changes.
        /// </summary>
        public event DependencyPropertyChangedEventHandler IsBrowserInitializedChanged;

        /// <inheritdoc/>
        public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;

        /// <inheritdoc/>
        public event EventHandler<LoadErrorEventArgs> LoadError;

        /// <inheritdoc/>
        public IJavascriptObjectRepository JavascriptObjectRepository { get; }

        /// <inheritdoc/>
        public bool IsBrowserInitialized => (bool)GetValue(IsBrowserInitializedPropertyKey.DependencyProperty);

        /// <inheritdoc/>
        public string Address { get; private set; }

        /// <inheritdoc/>
        public IContextMenuHandler MenuHandler { get; set; }

        /// <inheritdoc/>
        public ILifeSpanHandler LifeSpanHandler { get; set; }

        /// <inheritdoc/>
        public IDragHandler DragHandler { get; set; }

        /// <inheritdoc/>
        public IBrowser GetBrowser()
        {
            return browser;
        }

        /// <summary>
        /// Records url as the address and raises LoadingStateChanged for the start and the end of the load.
        /// Before the browser is initialized only the address is kept, and it loads once the browser exists.
        /// </summary>
        public void Load(string url)
        {
            if (disposed)
            {
                throw new ObjectDisposedException(nameof(ChromiumWebBrowser));
            }

            Address = url;
            if (browser != null)
            {
                Navigate();
            }
        }

        /// <summary>
        /// Closes the browser; the control can no longer load.
        /// </summary>
        public void Dispose()
        {
            if (disposed)
            {
                return;
            }

            disposed = true;
            Loaded -= OnLoaded;
            var closing = browser;
            if (closing != null)
            {
                LifeSpanHandler?.OnBeforeClose(this, closing);
                browser = null;
                SetInitialized(false);
            }
        }

        /// <summary>
        /// Creates the browser the first time the control is placed in a shown window, as CEF does once the
        /// control has a window to draw in.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (disposed || browser != null)
            {
                return;
            }

            browser = new StandInBrowser(false);
            LifeSpanHandler?.OnAfterCreated(this, browser);
            SetInitialized(true);

            // An address given before the browser existed loads now.
            if (browser != null && !string.IsNullOrEmpty(Address) && ((StandInFrame)browser.MainFrame).Url != Address)
            {
                Navigate();
            }
        }

        private void SetInitialized(bool value)
        {
            bool old = IsBrowserInitialized;
            if (old == value)
            {
                return;
            }

            SetValue(IsBrowserInitializedPropertyKey, value);
            IsBrowserInitializedChanged?.Invoke(this, new DependencyPropertyChangedEventArgs(IsBrowserInitializedPropertyKey.DependencyProperty, old, value));
        }

        private void Navigate()
        {
            var current = browser;
            LoadingStateChanged?.Invoke(this, new LoadingStateChangedEventArgs(current, true));
            ((StandInFrame)current.MainFrame).Url = Address;
            LoadingStateChanged?.Invoke(this, new LoadingStateChangedEventArgs(current, false));
        }
    }
}

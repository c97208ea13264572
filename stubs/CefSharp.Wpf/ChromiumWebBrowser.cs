// Stand-in for CefSharp.Wpf's ChromiumWebBrowser: a WPF control with no Chromium engine behind it and no page
// rendered. It does what a caller can see: the browser becomes initialized once the control is loaded, and Load
// records the address and raises the loading events.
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
        private string address;
        private bool disposed;

        /// <summary>
        /// Creates the control; the program starts the engine (Cef.Initialize) before.
        /// </summary>
        public ChromiumWebBrowser()
        {
            JavascriptObjectRepository = new JavascriptObjectRepository();
            Loaded += OnLoaded;
        }

        /// <summary>
        /// Raised when IsBrowserInitialized changes.
        /// </summary>
        public event DependencyPropertyChangedEventHandler IsBrowserInitializedChanged;

        /// <summary>
        /// Raised when a load starts and when it ends.
        /// </summary>
        public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;

        /// <summary>
        /// Raised when a load fails.
        /// </summary>
        public event EventHandler<LoadErrorEventArgs> LoadError
        {
            add { }
            remove { }
        }

        /// <summary>
        /// Objects the page can bind to.
        /// </summary>
        public IJavascriptObjectRepository JavascriptObjectRepository { get; }

        /// <summary>
        /// True once the underlying browser exists.
        /// </summary>
        public bool IsBrowserInitialized => (bool)GetValue(IsBrowserInitializedPropertyKey.DependencyProperty);

        /// <summary>
        /// Handler of the page's context menu.
        /// </summary>
        public IContextMenuHandler MenuHandler { get; set; }

        /// <summary>
        /// Handler of pop-ups and of the browser's creation and closing.
        /// </summary>
        public ILifeSpanHandler LifeSpanHandler { get; set; }

        /// <summary>
        /// Handler of drags and of the page's draggable regions.
        /// </summary>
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

            address = url;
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

            browser = new StandInBrowser();
            LifeSpanHandler?.OnAfterCreated(this, browser);
            SetInitialized(true);

            // An address given before the browser existed loads now.
            if (browser != null && !string.IsNullOrEmpty(address) && ((StandInFrame)browser.MainFrame).Url != address)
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
            LoadingStateChanged?.Invoke(this, new LoadingStateChangedEventArgs(true));
            ((StandInFrame)current.MainFrame).Url = address;
            LoadingStateChanged?.Invoke(this, new LoadingStateChangedEventArgs(false));
        }
    }
}

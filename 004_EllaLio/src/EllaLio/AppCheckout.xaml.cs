/*
 * Shows a checkout page in an embedded CefSharp browser inside a WPF window. The constructor takes
 * the address from its argument or from a machine-wide registry value, and it loads that address
 * only after the browser reports it is initialized. After each finished load, a one-second
 * background delay runs, then the window is raised on the UI thread and the browser is made
 * visible.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using CefSharp;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using NLog;
using PrivacyCore;

namespace EllaLio
{
    /// <summary>
    /// Interaction logic for AppCheckout.xaml
    /// </summary>
    public partial class AppCheckout : Window
    {
        public AppCheckout(string url)
        {
            InitializeComponent();

            // A null, empty or whitespace-only argument falls back to the PurchaseURL3 value under
            // HKLM. The chosen address is captured once, for the handler below.
            var urlSelected = string.IsNullOrWhiteSpace(url) ? Convert.ToString(PrivacyCore.PrivacyCore.Instance.RegistryHelper.GetHKLMKeyValue("PurchaseURL3")) : url;

            // Load is called only when IsBrowserInitialized becomes true, so the address is not
            // requested before the browser can accept it.
            RootBrowser.IsBrowserInitializedChanged += (sender, args) =>
            {
                if (RootBrowser.IsBrowserInitialized)
                {
                    RootBrowser.Load(urlSelected);
                }
            };

            RootBrowser.LoadingStateChanged += Browser_LoadingStateChanged;
            RootBrowser.LoadError += Browser_LoadError;
        }

        private void Browser_LoadingStateChanged(object sender, LoadingStateChangedEventArgs e)
        {
            try
            {
                if (!e.IsLoading)
                {
                    // This runs on every change to the not-loading state, so a page with several
                    // navigations raises the window once per finished load.
                    var task1 = Task.Factory.StartNew(() => { Thread.Sleep(1000); });

                    task1.ContinueWith(prev =>
                    {
                        // The continuation runs off the UI thread, so the window is reached
                        // through the Dispatcher.
                        Dispatcher.BeginInvoke(new Action(() => { ShowApplicationInFront(); }));
                    });
                }
            }
            catch (Exception)
            {
            }
        }

        private void Browser_LoadError(object sender, LoadErrorEventArgs e)
        {
        }

        private void ShowApplicationInFront()
        {
            try
            {
                var window = GetWindow(this);
                if (!window.IsVisible)
                {
                    window.Show();
                }

                if (window.WindowState == WindowState.Minimized)
                {
                    window.WindowState = WindowState.Normal;
                }

                window.Opacity = 100;
                window.ShowInTaskbar = true;
                window.Activate();

                window.Focus();

                RootBrowser.Visibility = Visibility.Visible;
            }
            catch (Exception exc)
            {
                // Every link in the logging chain is null-checked, so a missing logger drops the
                // error instead of throwing.
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(exc);
            }
        }
    }
}

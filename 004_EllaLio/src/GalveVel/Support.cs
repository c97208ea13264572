/*
 * Defines a draggable support window whose close controls dismiss it and whose hyperlinks open a
 * support web page. One link hands its URI straight to Process.Start; the other goes through
 * LaunchBrowserToSupport, which picks one browser by trying, in order, a running Internet
 * Explorer, Chrome or Firefox process, the registered http open command, and finally the App Paths
 * entries. Failures inside that launcher are logged rather than thrown, so the window stays open.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Diagnostics;
namespace GalveVel
{
    /// <summary>
    /// Interaction logic for Support.xaml
    /// </summary>

    public partial class Support : Window
    {
        public Support()
        {
            this.InitializeComponent();
        }
        /// <summary>
        /// Runs on left-button press, which meets DragMove's need for the primary button to be
        /// down, and lets the window be moved by dragging any part of it.
        /// </summary>
        private void Support_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }
        private void btnSupportClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// Starts the link's absolute URI as a process; setting Handled keeps the hyperlink from
        /// also navigating on its own.
        /// </summary>
        void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        private void trialContinue(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void mouseEnterTrialContinue(object sender, EventArgs e)
        {

            // Hover highlight: white while the pointer is over btnSupportPage;
            // mouseLeaveTrialContinue puts back the resting colour.
            btnSupportPage.Foreground = new SolidColorBrush(System.Windows.Media.Colors.White);
        }
        private void mouseLeaveTrialContinue(object sender, EventArgs e)
        {
            // The hex string is parsed by BrushConverter on every leave; the cast holds because a
            // colour string converts to a SolidColorBrush.
            btnSupportPage.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#ffc107");
        }

        private void Hyperlink_RequestNavigate1(object sender, EventArgs e)
        {
            LaunchBrowserToSupport();
        }

        /// <summary>
        /// Opens the support URL in at most one browser: every launch below is gated by
        /// processStarted and sets it, so later candidates are skipped once one has started.
        /// </summary>
        public void LaunchBrowserToSupport()
        {
            try
            {
                Boolean processStarted = false;
                String userLocalBrowser = "https://helpdesk.example/support";

                // The default value of this key is the command line the shell uses for http links;
                // when the key is missing rg is null and value stays null.
                Microsoft.Win32.RegistryKey rg = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(@"http\shell\open\command");
                string value = null;
                if (rg != null)
                {
                    value = (string)rg.GetValue(null);
                    rg.Close();
                }

                // Splitting on double quotes puts a quoted executable path in parts[1]: a command
                // "C:\App\b.exe" "%1" splits into an empty string, C:\App\b.exe, a space, %1 and
                // an empty string. An unquoted command gives one piece and fails the length check
                // further down.
                char[] delimiter = { '"' };
                string[] parts = value != null ? value.Split(delimiter) : new string[0];

                // Running browsers come first, checked Internet Explorer, then Chrome, then
                // Firefox; the first one found gets the URL.
                Process[] localByNameIE = System.Diagnostics.Process.GetProcessesByName("iexplore");
                if (localByNameIE.Length > 0)
                {
                    if (!processStarted)
                    {
                        System.Diagnostics.Process.Start("iexplore.exe", userLocalBrowser);
                        processStarted = true;
                    }
                }
                Process[] localByName = System.Diagnostics.Process.GetProcessesByName("chrome");
                if (localByName.Length > 0)
                {
                    if (!processStarted)
                    {
                        System.Diagnostics.Process.Start("chrome.exe", userLocalBrowser);
                        processStarted = true;
                    }
                }

                Process[] localFFName = System.Diagnostics.Process.GetProcessesByName("firefox");
                if (localFFName.Length > 0)
                {
                    if (!processStarted)
                    {
                        System.Diagnostics.Process.Start("firefox.exe", userLocalBrowser);
                        processStarted = true;
                    }
                }

                // Second choice: the executable named in the registered http command, used only
                // when a quoted path was found.
                if (value != null)
                {
                    if ((parts.Length > 1) && (!processStarted))
                    {
                        System.Diagnostics.Process.Start(parts[1], userLocalBrowser);
                        processStarted = true;
                    }
                }

                // Last resort: each App Paths default value holds a browser's full executable
                // path. All three keys are read and closed before any launch, then tried in the
                // order IE, Chrome, Firefox; if none is registered, nothing opens and no error is
                // raised.
                if (!processStarted)
                {

                    Microsoft.Win32.RegistryKey rChrome = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\chrome.exe");
                    Microsoft.Win32.RegistryKey rFF = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\firefox.exe");
                    Microsoft.Win32.RegistryKey rIE = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\IEXPLORE.EXE");

                    string googlevalue = null;
                    string ffvalue = null;
                    string ievalue = null;
                    if (rChrome != null)
                    {
                        googlevalue = (string)rChrome.GetValue(null);
                        rChrome.Close();
                    }
                    if (rFF != null)
                    {
                        ffvalue = (string)rFF.GetValue(null);
                        rFF.Close();
                    }
                    if (rIE != null)
                    {
                        ievalue = (string)rIE.GetValue(null);
                        rIE.Close();
                    }

                    if (ievalue != null)
                    {
                        if (!processStarted)
                        {
                            System.Diagnostics.Process.Start(ievalue, userLocalBrowser);
                            processStarted = true;
                        }
                    }
                    if (googlevalue != null)
                    {
                        if (!processStarted)
                        {
                            System.Diagnostics.Process.Start(googlevalue, userLocalBrowser);
                            processStarted = true;
                        }
                    }
                    if (ffvalue != null)
                    {
                        if (!processStarted)
                        {
                            System.Diagnostics.Process.Start(ffvalue, userLocalBrowser);
                            processStarted = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as Process.Start failing on a path that no longer exists,
                // ends the attempt: it is logged under this method's name and no later candidate
                // is tried.
                GalveVel.ModelHelper.Helper.WriteLogEntries(ex, "LaunchBrowserToSupport");
            }
        }
    }
}

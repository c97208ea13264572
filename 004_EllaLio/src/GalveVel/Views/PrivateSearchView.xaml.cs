/*
 * Handles a click on the search-engine hyperlink by recording an analytics event for the
 * destination click and then opening the link's address in a browser. The browser launch runs on a
 * thread-pool task so the UI thread is not held up while it starts. Failures are logged, with
 * errors inside the task at Warning level and errors in the handler at Error.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Navigation;
using GalveVel.ModelHelper;
using static GalveVel.ModelHelper.Constants;

namespace GalveVel.Views
{
    /// <summary>
    /// Interaction logic for PrivateSearchView.xaml
    /// </summary>
    public partial class PrivateSearchView : UserControl
    {
        public PrivateSearchView()
        {
            this.InitializeComponent();
        }

        private void HyperlinkDuckDuckGo_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                GoogleAnalyticsHelper googleAnalyticsHelper = new GoogleAnalyticsHelper();
                // This is called before the task starts, so the click is reported even if the
                // browser launch later fails. The last label and the extra parameters are empty.
                googleAnalyticsHelper.EventActionCallout(GAConfig.EventScreen.PrivateSearch, GAConfig.EventCategory.Screen,
                    GAConfig.EventAction.Destination_Click, GAConfig.EventLabel.duck_duck_go_privacy, string.Empty, new Dictionary<string, string>());

                EllaLioHelper ellaLioHelper = new EllaLioHelper();
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    // Exceptions thrown inside the task would not reach the outer catch, so the
                    // task logs its own.
                    try
                    {
                        ellaLioHelper.LaunchBrowserForSearch(e.Uri.AbsoluteUri);
                    }
                    catch (System.Exception exception)
                    {
                        Helper.WriteLogEntries(exception, "PrivateSearchView => HyperlinkDuckDuckGo_RequestNavigate - Task", "Warning");
                    }
                });
            }
            catch (Exception exception)
            {
                Helper.WriteLogEntries(exception, "PrivateSearchView => HyperlinkDuckDuckGo_RequestNavigate", "Error");
            }
        }
    }
}

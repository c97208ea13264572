/*
 * Reports an analytics event whenever one of the per-browser cookie-clearing schedule drop-downs
 * opens. The constructor loads the XAML, looks up a storyboard resource and takes the view model
 * from the DataContext. The drop-down handler maps the sender's control name to a browser-specific
 * event label and sends it. Both methods log exceptions instead of letting them escape.
 */
#region "Namespaces"
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Priroto.EllaLio.Model;
using GalveVel.ViewModels;
using GalveVel.ModelHelper;
using static GalveVel.ModelHelper.Constants;
#endregion

namespace GalveVel.Views
{
    /// <summary>
    /// Interaction logic for MyTracksView.xaml
    /// </summary>
    public partial class MyTracksView : UserControl
    {
        #region "Declaration"
        /// <summary>
        /// Replaced in the constructor by the DataContext, which may be null if none has been set
        /// yet.
        /// </summary>
        MyTracksViewModel viewModel = new MyTracksViewModel();
        bool IsModuleIntialized = false;
        Storyboard sbPrivacyScore;
        #endregion

        public MyTracksView()
        {
            try
            {
                InitializeComponent();
                // FindResource throws when the key is missing, which is caught below, while the
                // as-cast yields null for a resource of another type.
                sbPrivacyScore = FindResource("PrivacyScoreUpdateAnimation") as Storyboard;
                // If the DataContext is of another type, this cast throws before assigning, so the
                // instance created at the field keeps serving.
                viewModel = (MyTracksViewModel)this.DataContext;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MyTracksView", "Error");
            }
        }

        private void ComboBoxCkRmSchedule_DropDownOpened(object sender, EventArgs e)
        {
            try
            {
                // Picks up a DataContext that was still null when the constructor ran.
                if (viewModel == null)
                    viewModel = (MyTracksViewModel)this.DataContext;
                ComboBox comboBox = sender as ComboBox;
                if (comboBox != null)
                {
                    String EventLabel = string.Empty;
                    // An unmatched name leaves the label empty, and the event is still sent.
                    switch (comboBox.Name)
                    {
                        case "ComboBoxOperaCkRmSchedule":
                            EventLabel = GAConfig.EventLabel.cookie_clearing_opera;
                            break;
                        case "ComboBoxIECkRmSchedule":
                            EventLabel = GAConfig.EventLabel.cookie_clearing_ie;
                            break;
                        case "ComboBoxChromeCkRmSchedule":
                            EventLabel = GAConfig.EventLabel.cookie_clearing_chrome;
                            break;
                        case "ComboBoxFirefoxCkRmSchedule":
                            EventLabel = GAConfig.EventLabel.cookie_clearing_firefox;
                            break;
                        case "ComboBoxEdgeCkRmSchedule":
                            EventLabel = GAConfig.EventLabel.cookie_clearing_edge;
                            break;
                    }
                    
                    //Google analytics code.  
                    GoogleAnalyticsHelper googleAnalytics = new GoogleAnalyticsHelper();
                    // A view model that is still null throws here and is only logged.
                    googleAnalytics.EventActionCallout(GAConfig.EventScreen.MyTracks,
                        GAConfig.EventCategory.Screen, GAConfig.EventAction.General_Click, EventLabel,string.Empty,
                        viewModel.GetGACDParameters("",""));
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "ComboBoxCkRmSchedule_DropDownOpened", "Error");
            }
        }
    }
}

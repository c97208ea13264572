/*
 * Plays the privacy score animation when a message arrives, and copies a menu item's tooltip text
 * to the clipboard. The constructor subscribes to string messages sent with the privacy-score
 * token, and the handler moves to the UI thread to start the storyboard. Errors in both paths are
 * logged rather than rethrown.
 */
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using GalveVel.CustomControl;
using GalveVel.ModelHelper;
using static GalveVel.ModelHelper.Constants;

namespace GalveVel.Views
{
    /// <summary>
    /// Interaction logic for DashboardView.xaml
    /// </summary>
    public partial class DashboardView : UserControl
    {
        private Storyboard privacyScoreBoard;

        public DashboardView()
        {
            try
            {
                this.InitializeComponent();
                // Only messages sent with this token reach the handler, and their string payload
                // is never read.
                Messenger.Default.Register<string>(this, ApplicationConst.PrivacySocreAnimation, ExecutePrivacySocreAnimation);
            }
            catch (Exception exception)
            {
                Helper.WriteLogEntries(exception, "DashboardView", "Error");
            }
        }

        private void ExecutePrivacySocreAnimation(string message)
        {
            try
            {
                // BeginInvoke queues the storyboard start on the UI thread and returns without
                // waiting, so the message sender is not held up.
                this.Dispatcher.BeginInvoke(
                    (Action)(() =>
                    {
                        // Nothing plays while the field is null. Passing true makes the storyboard
                        // controllable, so it can later be paused or stopped on that element.
                        if (privacyScoreBoard != null)
                            privacyScoreBoard.Begin(privacyActivationIndicator, true);
                    }));
            }
            catch (Exception exception)
            {
                Helper.WriteLogEntries(exception, "DashboardView => ExecutePrivacySocreAnimation", "Error");
            }
        }

        /// <summary>
        /// Copy link to clipboard 
        /// </summary>
        /// <param name="sender">The objcet which raise the event</param>
        /// <param name="e">The Event arugument</param>
        private void LinkClickCopyToClipboard(object sender, RoutedEventArgs e)
        {
            try
            {
                // A sender that is not a MenuItem gives a null tooltip, which Convert.ToString
                // turns into an empty string.
                Clipboard.SetText(Convert.ToString((sender as MenuItem)?.ToolTip));
            }
            catch (Exception exception)
            {
                Helper.WriteLogEntries(exception, "DashboardView => LinkClickCopyToClipboard", "Error");
            }
        }
    }
}

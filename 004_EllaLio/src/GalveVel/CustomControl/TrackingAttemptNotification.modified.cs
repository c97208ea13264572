/*
 * A WPF notification balloon shows a tracking-attempt count and a message, and offers actions that
 * open the settings view or the tracking-history reports through callbacks set by the host. It
 * binds to itself. Each action first closes the balloon and then runs its callback. Hovering over
 * the balloon pauses the parent taskbar icon's close timer, and leaving restarts it. Only a real
 * click on the close button sends an analytics event before the balloon closes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using GalveVel.ModelHelper;

namespace GalveVel.CustomControl {
    public partial class TrackingAttemptNotification : UserControl {
        /// <summary>
        /// The property setters raise no change notification, so the values only reach the bindings
        /// if they are set before InitializeComponent.
        /// </summary>
        private int _trackingAttempt;
        private string _message;

        /// <summary>
        /// The host assigns these callbacks; they may stay null because each call uses ?.Invoke.
        /// </summary>
        public Action OpenSettingView;
        public Action OpenReportsTrackingHistory;
        public Func<string, string, Dictionary<string, string>> GetGACDParameters;

        public ICommand OpenSettingViewCommand {
            get {
                // Each read of the property builds a new DelegateCommand.
                return new DelegateCommand {
                    CommandAction = () => {
                        // Null sender and args skip the analytics event in ButtonClose_Click, so
                        // only the close happens before the callback.
                        ButtonClose_Click(null, null);
                        OpenSettingView?.Invoke();
                    }
                };
            }
        }
        public ICommand OpenReportsTrackingHistoryCommand {
            get {
                return new DelegateCommand {
                    CommandAction = () => {
                        ButtonClose_Click(null, null);
                        OpenReportsTrackingHistory?.Invoke();
                    }
                };
            }
        }

        public int TrackingAttemptCount {
            get { return _trackingAttempt; }
            set { _trackingAttempt = value; }
        }

        public string Message {
            get { return _message; }
            set { _message = value; }
        }

        public TrackingAttemptNotification(int trackingAttemptCount, string message) {
            try {
                TrackingAttemptCount = trackingAttemptCount;
                Message = message;

                // The properties are assigned and DataContext is set before InitializeComponent,
                // so the XAML bindings resolve against values that are already filled in.
                DataContext = this;
                InitializeComponent();
            }
            catch (Exception ex) {
                // Errors are logged and swallowed, so construction never throws.
                ModelHelper.Helper.WriteLogEntries(ex, "TrackingAttemptNotification", "Error");
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e) {
            try {
                // A Parent that is not a Popup throws here and is logged; a null Parent passes the
                // cast and is skipped.
                var popup = (Popup)Parent;
                if (popup != null) {
                    // For example, a work area whose bottom is at Y 1040 and a control 200 high
                    // give an offset of 840, which puts the control's bottom at the work area's
                    // bottom.
                    popup.VerticalOffset = SystemParameters.WorkArea.BottomRight.Y - RenderSize.Height;
                }
            }
            catch (Exception ex) {
                ModelHelper.Helper.WriteLogEntries(ex, "UserControl_Loaded", "Error");
            }
        }

        private void Popup_MouseEnter(object sender, MouseEventArgs e) {
            try {
                var taskbar = Hardcodet.Wpf.TaskbarNotification.TaskbarIcon.GetParentTaskbarIcon(this);
                // An infinite timer keeps the balloon open while the pointer stays over it.
                taskbar?.ResetBalloonCloseTimerToInfinite();
            }
            catch (Exception ex) {
                ModelHelper.Helper.WriteLogEntries(ex, "TrackingAttemptNotification => Popup_MouseEnter", "Error");
            }
        }

        private void Popup_MouseLeave(object sender, MouseEventArgs e) {
            try {
                var taskbar = Hardcodet.Wpf.TaskbarNotification.TaskbarIcon.GetParentTaskbarIcon(this);
                taskbar?.ResetBalloonCloseTimer();
            }
            catch (Exception ex) {
                ModelHelper.Helper.WriteLogEntries(ex, "TrackingAttemptNotification => Popup_MouseLeave", "Error");
            }
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e) {
            try {
                // Both arguments are non-null only for a real button click.
                if (sender != null && e != null) {
                    var ga = new ModelHelper.GoogleAnalyticsHelper();
                    ga.EventActionCallout(
                        ModelHelper.Constants.GAConfig.EventScreen.ipm_notification_1,
                        ModelHelper.Constants.GAConfig.EventCategory.Screen,
                        ModelHelper.Constants.GAConfig.EventAction.General_Click,
                        ModelHelper.Constants.GAConfig.EventScreen.ipm_notification_1 + "__screen exit",
                        string.Empty,
                        GetGACDParameters?.Invoke(string.Empty, string.Empty));
                }
                // The catch block also closes the balloon, so a failing analytics call still
                // dismisses it.
                var taskbar = Hardcodet.Wpf.TaskbarNotification.TaskbarIcon.GetParentTaskbarIcon(this);
                taskbar.CloseBalloon();
            }
            catch (Exception ex) {
                ModelHelper.Helper.WriteLogEntries(ex, "TrackingAttemptNotification => ButtonClose_Click", "Error");
                var taskbar = Hardcodet.Wpf.TaskbarNotification.TaskbarIcon.GetParentTaskbarIcon(this);
                taskbar.CloseBalloon();
            }
        }
    }
}

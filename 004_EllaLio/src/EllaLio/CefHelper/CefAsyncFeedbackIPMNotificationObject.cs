/*
 * Connects script calls from the feedback IPM notification page to its WPF window and to
 * FeedbackIPMHelper. The page first reports its size through InitializeIPMSize. That call restarts
 * the close timer, marks the window initialized and stops the helper's feedback timer. It then
 * sizes the window on its dispatcher thread and pins it to the bottom right of the work area.
 * Later calls restart the closer on interaction, or store the next IPM epoch and close the window.
 */
using EllaLio.AppHelper;

namespace EllaLio.CefHelper
{
    public class CefAsyncFeedbackIPMNotificationObject
    {
        FeedbackIPMNotification Notification;
        CefAsyncCommonObject CefCommon;
        FeedbackIPMHelper FeedbackIPMHelper;
        Index MainForm;

        public CefAsyncFeedbackIPMNotificationObject(Index mainForm, FeedbackIPMHelper feedbackIpmHelper, CefAsyncCommonObject cefCommon, FeedbackIPMNotification notification)
        {
            MainForm = mainForm;
            FeedbackIPMHelper = feedbackIpmHelper;
            CefCommon = cefCommon;
            Notification = notification;
        }

        private void DoBottonRight(double w, double h)
        {
            try
            {
                System.Windows.Rect workingAreaC = System.Windows.SystemParameters.WorkArea;
                // The window's right and bottom edges meet the work area's edges, which keeps it
                // off the taskbar. For example, a 1920x1040 work area starting at 0,0 and a
                // 400x300 window give left 1520 and top 740.
                Notification.Left = workingAreaC.Right - w;
                Notification.Top = workingAreaC.Bottom - h;
                Notification.Visibility = System.Windows.Visibility.Visible;
            }
            catch (System.Exception e)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(e);
            }
        }

        public void InitializeIPMSize(double width, double height)
        {
            try
            {
                Notification.RestartCloser();
                Notification.Initialized = true;
                FeedbackIPMHelper.StopFeedbackTimer();
                // BeginInvoke queues the layout on the window's own thread, because bound script
                // calls arrive on another thread. The surrounding try does not catch exceptions
                // thrown inside the lambda.
                Notification.Dispatcher.BeginInvoke(new System.Action(() => {
                    Notification.AppWidth = width;
                    Notification.AppHeight = height;
                    DoBottonRight(width, height);
                    Notification.Opacity = 100;
                }));
            }
            catch (System.Exception e)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(e);
            }
        }

        public void UpdateInteraction()
        {
            try
            {
                Notification.RestartCloser();
            }
            catch (System.Exception e)
            {
                PrivacyCore.PrivacyCore.Instance.LogHelper.Logger.Error(e);
            }
        }

        public void SetNextTimeIPMEpoch(double epoch)
        {
            try
            {
                // An epoch of zero skips the update, so the helper keeps its schedule and
                // FeedbackEpochUpdated is left as it was. The window closes either way.
                if (epoch != 0)
                {
                    Notification.FeedbackEpochUpdated = true;
                    FeedbackIPMHelper.UpdateEpochForNextFeedbackIPM(epoch);
                }
                Notification.CloseSelf();
            }
            catch (System.Exception e)
            {
                PrivacyCore.PrivacyCore.Instance.LogHelper.Logger.Error(e);
            }
        }

        public void CloseMe()
        {
            Notification.CloseSelf();
        }

        public string GetAppInForefront()
        {
            return "";
        }
    }
}

/*
 * Connects script calls from a basic notification page to its WPF window and to the main form.
 * InitializeNotificationSize restarts the close timer, then sizes the window on its dispatcher
 * thread and pins it to the bottom right of the work area. CloseMe and ViewMore both close the
 * window, and ViewMore also passes a destination on to the main form.
 */
namespace EllaLio.CefHelper
{
    public class CefAsyncNotificationObject
    {
        BasicNotification Notification;
        CefAsyncCommonObject CefCommon;
        Index MainForm;

        public CefAsyncNotificationObject(Index mainForm, CefAsyncCommonObject cefCommon, BasicNotification notification)
        {
            MainForm = mainForm;
            CefCommon = cefCommon;
            Notification = notification;
        }

        private void DoBottonRight(double w, double h)
        {
            try
            {
                System.Windows.Rect workingAreaC = System.Windows.SystemParameters.WorkArea;
                Notification.Left = workingAreaC.Right - w;
                Notification.Top = workingAreaC.Bottom - h;
                Notification.Visibility = System.Windows.Visibility.Visible;
            }
            catch (System.Exception e)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(e);
            }
        }

        public void InitializeNotificationSize(double width, double height)
        {
            try
            {
                Notification.RestartCloser();
                // The work is queued so that window properties are set on the window's own thread.
                // Failures inside the lambda escape the surrounding try.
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

        public void CloseMe()
        {
            Notification.CloseSelf();
        }

        public void ViewMore(string destination)
        {
            // The notification closes before the main form is asked to show the destination.
            Notification.CloseSelf();
            MainForm.ViewMore(destination);
        }
    }
}

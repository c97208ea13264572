using System;
using System.Windows.Threading;
using PrivacyCore.Helper;
using EllaLio.CefHelper;
using EllaLio.Models;

namespace EllaLio.AppHelper
{
    /// <summary>
    /// The feedback pop-up's schedule: a timer opens a FeedbackIPMNotification when HKCU
    /// epochForNextFeedbackIPM is reached. The pop-up's page (or ConfirmFeedbackIPM when it is
    /// closed) hands back the next time through UpdateEpochForNextFeedbackIPM.
    /// </summary>
    public class FeedbackIPMHelper
    {
        /// <summary>
        /// Registry value (HKCU) holding the epoch the next feedback pop-up is due at.
        /// </summary>
        private const string epochForNextFeedbackIPM = "epochForNextFeedbackIPM";

        /// <summary>
        /// The longest wait a DispatcherTimer takes (Int32.MaxValue ms, about 24.8 days); the
        /// feedback server asks for longer ones (30 days).
        /// </summary>
        private const double MaxTimerSeconds = int.MaxValue / 1000;

        private readonly Index MainForm;

        private readonly CefAsyncCommonObject CefCommon;

        private readonly DispatcherTimer feedbackTimer = new DispatcherTimer();

        public FeedbackIPMHelper(Index mainForm, CefAsyncCommonObject cefCommon)
        {
            try
            {
                MainForm = mainForm;
                CefCommon = cefCommon;
                feedbackTimer.Tick += FeedbackTimer_Tick;
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex, "FeedbackIPMHelper");
            }
        }

        /// <summary>
        /// Sets the timer to the due time stored in the registry; a due time further off than the
        /// timer can wait is waited for in steps of MaxTimerSeconds.
        /// </summary>
        public void SyncFeedbackTimer()
        {
            try
            {
                feedbackTimer.Stop();
                feedbackTimer.Interval = TimeSpan.FromSeconds(Math.Min(TrialIPMHelper.GetSecondsUntil(epochForNextFeedbackIPM), MaxTimerSeconds));
                feedbackTimer.Start();
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex, "SyncFeedbackTimer");
            }
        }

        /// <summary>
        /// Stops the timer while a pop-up is on screen.
        /// </summary>
        public void StopFeedbackTimer()
        {
            try
            {
                MainForm.Dispatcher.BeginInvoke(new Action(() => feedbackTimer.Stop()));
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex, "StopFeedbackTimer");
            }
        }

        /// <summary>
        /// Stores the epoch the next pop-up is due at and resyncs the timer to it.
        /// </summary>
        public void UpdateEpochForNextFeedbackIPM(double epoch)
        {
            try
            {
                PrivacyCore.PrivacyCore.Instance.RegistryHelper.SaveHKCUKeyValue(epochForNextFeedbackIPM, epoch);
                MainForm.Dispatcher.BeginInvoke(new Action(SyncFeedbackTimer));
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex, "UpdateEpochForNextFeedbackIPM");
            }
        }

        /// <summary>
        /// Opens the pop-up once the due time has come (else waits on for it). The timer is set to
        /// try again after AfterWait, so a page that never comes up is retried; a page that does
        /// come up stops it (InitializeIPMSize).
        /// </summary>
        private void FeedbackTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                feedbackTimer.Stop();
                double.TryParse(PrivacyCore.PrivacyCore.Instance.RegistryHelper.GetHKCUKeyValue(epochForNextFeedbackIPM).String(), out double dueEpoch);
                if (dueEpoch > AppHelper.CurrentEpochTime())
                {
                    SyncFeedbackTimer();
                    return;
                }
                feedbackTimer.Interval = TimeSpan.FromSeconds(AppConstants.IPMConfig.AfterWait);
                feedbackTimer.Start();
                var notification = new FeedbackIPMNotification(MainForm, this, CefCommon, Models.Enum.NotificationType.None, string.Empty);
                notification.Show();
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex, "FeedbackTimer_Tick");
            }
        }
    }
}

/*
 * Shows and handles a trial in-product notification window. InitializeIPMSize reveals it: it
 * restarts the closer, marks the window initialized, sizes and pins it bottom-right on the
 * window's dispatcher, and increments a registry counter. CtaClickHandler maps button actions to
 * closing, opening a link or navigating the main form.
 */
using CefSharp.Wpf;
using PrivacyCore.Helper;
using System;
using System.Windows;
using EllaLio.AppHelper;
using EllaLio.Models;

namespace EllaLio.CefHelper
{
    /// <summary>
    /// Handler to cater the trial in-product notification UI operations
    /// </summary>
    public class CefAsyncTrialIPMNotification
    {
        private TrialIPMNotification Notification;
        private CefAsyncCommonObject CefCommon;
        private TrialIPMHelper TrialIPMHelper;
        private Index MainForm;

        public CefAsyncTrialIPMNotification(Index mainForm, TrialIPMHelper trialIPMHelper, CefAsyncCommonObject cefCommon, TrialIPMNotification notification)
        {
            MainForm = mainForm;
            TrialIPMHelper = trialIPMHelper;
            CefCommon = cefCommon;
            Notification = notification;
        }

        #region General Methods 

        /// <summary>
        /// Puts the window's bottom-right corner on the work area's, which excludes the taskbar.
        /// For example, a work area ending at 1920 by 1040 and a 400 by 300 window give Left 1520
        /// and Top 740.
        /// </summary>
        private void DoBottonRight(double w, double h)
        {
            try
            {
                var workingArea = SystemParameters.WorkArea;
                Notification.Left = workingArea.Right - w;
                Notification.Top = workingArea.Bottom - h;
                Notification.Visibility = Visibility.Visible;
            }
            catch (Exception ex) { PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex); }
        }

        #endregion

        #region IPM Notification Methods

        public void InitializeIPMSize(double width, double height)
        {
            try
            {
                Notification.RestartCloser();

                Notification.Initialized = true;
                // BeginInvoke queues the sizing on the window's UI thread and returns at once, so
                // the counter below may be written before the window is placed.
                Notification.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Notification.AppWidth = width;
                    Notification.AppHeight = height;

                    DoBottonRight(width, height);
                    Notification.Opacity = 100;
                }));

                // A missing or non-numeric counter parses as 0, so the first showing stores "1".
                int.TryParse(PrivacyCore.PrivacyCore.Instance.RegistryHelper.GetHKCUKeyValue(AppConstants.IPMConfig.freemiumIPMSeen).String(), out int t);
                PrivacyCore.PrivacyCore.Instance.RegistryHelper.SaveHKCUKeyValue(AppConstants.IPMConfig.freemiumIPMSeen, $"{t + 1}");

            }
            catch (Exception ex) { PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex); }
        }

        /// <summary>
        /// action is trimmed and lowered, so "SelfClose" matches. Afterwards, close shuts the
        /// window unless the action was "selfclose", which has already closed it; an unknown action
        /// is only logged but still honours close.
        /// </summary>
        public void CtaClickHandler(string action, string param, bool close)
        {
            try
            {
                action = action.String().ToLower().Trim();
                switch (action)
                {
                    case "selfclose": CloseMe(); break;
                    case "openlinkinbrowser": PrivacyCore.PrivacyCore.Instance.BrowserHelper.LaunchBrowserForSearch(param); break;
                    case "destination": MainForm.ViewMore(param.String().ToLower().Trim()); break;
                    default: PrivacyCore.PrivacyCore.Instance.LogHelper.Logger.Info($"Action not handled in app {action}, params are {param}, self close {close}"); break;
                }
                
                if(!(action == "selfclose") && close)
                {
                    CloseMe();
                }
            }
            catch (Exception ex) { PrivacyCore.PrivacyCore.Instance.LogHelper.Logger.Error(ex); }
        }

        public void CloseMe()
        {
            Notification.CloseSelf();
        }

        #endregion
    }
}

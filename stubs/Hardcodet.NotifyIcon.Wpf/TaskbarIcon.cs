// Stand-in for Hardcodet.NotifyIcon.Wpf's TaskbarIcon, with the members the product's extended copy adds
// (BalloonPosition, typed balloon tips, ResetBalloonCloseTimerToInfinite, IsIPMOpen, IsFingerprintBalloonClicked).
// There is no real tray icon, so a balloon tip shows nothing; a custom balloon is hosted in a WPF Popup placed
// at its BalloonPosition and closed by its timer, as the original does.
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace Hardcodet.Wpf.TaskbarNotification
{
    /// <summary>
    /// A notification-area icon that shows balloon tips and custom balloons.
    /// </summary>
    public class TaskbarIcon : FrameworkElement, IDisposable
    {
        /// <summary>
        /// The TaskbarIcon that shows a balloon, set on the balloon and inherited by its children.
        /// </summary>
        private static readonly DependencyProperty ParentTaskbarIconProperty =
            DependencyProperty.RegisterAttached("ParentTaskbarIcon", typeof(TaskbarIcon), typeof(TaskbarIcon),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        private DispatcherTimer balloonCloseTimer;
        private int? balloonTimeout;
        private Popup customBalloon;
        private bool isDisposed;

        /// <summary>
        /// True while an IPM balloon is open (set by the IPM notification itself).
        /// </summary>
        public static bool IsIPMOpen { get; set; }

        /// <summary>
        /// True after the fingerprint balloon was clicked, until the Reports tab consumes it.
        /// </summary>
        public static bool IsFingerprintBalloonClicked { get; set; }

        /// <summary>
        /// Text shown when hovering the tray icon.
        /// </summary>
        public string ToolTipText { get; set; }

        /// <summary>
        /// The TaskbarIcon showing the balloon that holds d, or null.
        /// </summary>
        public static TaskbarIcon GetParentTaskbarIcon(DependencyObject d)
        {
            return (TaskbarIcon)d.GetValue(ParentTaskbarIconProperty);
        }

        /// <summary>
        /// Marks d as shown by taskbarIcon.
        /// </summary>
        private static void SetParentTaskbarIcon(DependencyObject d, TaskbarIcon taskbarIcon)
        {
            d.SetValue(ParentTaskbarIconProperty, taskbarIcon);
        }

        /// <summary>
        /// Shows a standard balloon tip (no tray here, so nothing shows).
        /// </summary>
        public void ShowBalloonTip(string title, string message, BalloonIcon symbol)
        {
            EnsureNotDisposed();
        }

        /// <summary>
        /// Shows a standard balloon tip of a given type, so a click on it can be told apart (no tray here, so nothing shows).
        /// </summary>
        public void ShowBalloonTip(string title, string message, string type, BalloonIcon symbol)
        {
            EnsureNotDisposed();
        }

        /// <summary>
        /// Hides the balloon tip.
        /// </summary>
        public void HideBalloonTip()
        {
        }

        /// <summary>
        /// Shows balloon in a popup at position, closing any custom balloon shown before. timeout is in
        /// milliseconds; null or a negative value keeps it open until CloseBalloon.
        /// </summary>
        public void ShowCustomBalloon(UIElement balloon, PopupAnimation animation, int? timeout, BalloonPosition position)
        {
            EnsureNotDisposed();
            if (balloon == null)
            {
                throw new ArgumentNullException(nameof(balloon));
            }

            CloseBalloon();

            var popup = new Popup
            {
                AllowsTransparency = true,
                PopupAnimation = animation,
                Placement = PlacementMode.AbsolutePoint,
                StaysOpen = true,
                Child = balloon,
            };
            SetParentTaskbarIcon(popup, this);
            SetParentTaskbarIcon(balloon, this);

            balloon.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            Size size = balloon.DesiredSize;
            Rect workArea = SystemParameters.WorkArea;
            switch (position)
            {
                case BalloonPosition.TopRight:
                    popup.HorizontalOffset = workArea.Right - size.Width - 1;
                    popup.VerticalOffset = workArea.Top + 1;
                    break;
                case BalloonPosition.Popup:
                    popup.HorizontalOffset = (SystemParameters.FullPrimaryScreenWidth - size.Width) / 2;
                    popup.VerticalOffset = (SystemParameters.FullPrimaryScreenHeight - size.Height) / 2;
                    break;
                default:
                    popup.HorizontalOffset = workArea.Right - size.Width - 1;
                    popup.VerticalOffset = workArea.Bottom - size.Height - 1;
                    break;
            }

            customBalloon = popup;
            popup.IsOpen = true;

            balloonTimeout = timeout.HasValue && timeout.Value >= 0 ? timeout : null;
            ResetBalloonCloseTimer();
        }

        /// <summary>
        /// Restarts the custom balloon's close timer with its timeout (after a hover ended).
        /// </summary>
        public void ResetBalloonCloseTimer()
        {
            StopBalloonCloseTimer();
            if (customBalloon == null || !balloonTimeout.HasValue)
            {
                return;
            }

            balloonCloseTimer = new DispatcherTimer(DispatcherPriority.Normal, Dispatcher)
            {
                Interval = TimeSpan.FromMilliseconds(balloonTimeout.Value),
            };
            balloonCloseTimer.Tick += (sender, e) => CloseBalloon();
            balloonCloseTimer.Start();
        }

        /// <summary>
        /// Keeps the custom balloon open until the timer is reset or the balloon closed.
        /// </summary>
        public void ResetBalloonCloseTimerToInfinite()
        {
            StopBalloonCloseTimer();
        }

        /// <summary>
        /// Closes the custom balloon shown now, if any.
        /// </summary>
        public void CloseBalloon()
        {
            StopBalloonCloseTimer();
            var popup = customBalloon;
            if (popup == null)
            {
                return;
            }

            customBalloon = null;
            popup.IsOpen = false;
            if (popup.Child != null)
            {
                popup.Child.ClearValue(ParentTaskbarIconProperty);
                popup.Child = null;
            }

            popup.ClearValue(ParentTaskbarIconProperty);
        }

        /// <summary>
        /// Closes any balloon and removes the icon.
        /// </summary>
        public void Dispose()
        {
            if (isDisposed)
            {
                return;
            }

            CloseBalloon();
            isDisposed = true;
        }

        private void StopBalloonCloseTimer()
        {
            if (balloonCloseTimer != null)
            {
                balloonCloseTimer.Stop();
                balloonCloseTimer = null;
            }
        }

        private void EnsureNotDisposed()
        {
            if (isDisposed)
            {
                throw new ObjectDisposedException(nameof(TaskbarIcon));
            }
        }
    }
}

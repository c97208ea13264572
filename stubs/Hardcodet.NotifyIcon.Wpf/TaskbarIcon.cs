// Stand-in for Hardcodet.NotifyIcon.Wpf's TaskbarIcon, with the members the product's extended copy adds
// (BalloonPosition, typed balloon tips, ResetBalloonCloseTimerToInfinite, IsIPMOpen, IsFingerprintBalloonClicked).
// There is no real tray icon: a balloon tip is only kept (title, text, type, icon) so callers see it; a custom
// balloon is hosted in a WPF Popup placed at its BalloonPosition and closed by its timer, as the original does.
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;

namespace Hardcodet.Wpf.TaskbarNotification
{
    /// <summary>
    /// A notification-area icon that shows balloon tips and custom balloons.
    /// </summary>
    public class TaskbarIcon : FrameworkElement, IDisposable
    {
        /// <summary>
        /// Image of the tray icon.
        /// </summary>
        public static readonly DependencyProperty IconSourceProperty =
            DependencyProperty.Register(nameof(IconSource), typeof(ImageSource), typeof(TaskbarIcon), new PropertyMetadata(null));

        /// <summary>
        /// Text shown when hovering the tray icon.
        /// </summary>
        public static readonly DependencyProperty ToolTipTextProperty =
            DependencyProperty.Register(nameof(ToolTipText), typeof(string), typeof(TaskbarIcon), new PropertyMetadata(string.Empty));

        /// <summary>
        /// The TaskbarIcon that shows a balloon, set on the balloon and inherited by its children.
        /// </summary>
        public static readonly DependencyProperty ParentTaskbarIconProperty =
            DependencyProperty.RegisterAttached("ParentTaskbarIcon", typeof(TaskbarIcon), typeof(TaskbarIcon),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        private DispatcherTimer balloonCloseTimer;
        private int? balloonTimeout;

        /// <summary>
        /// True while an IPM balloon is open (set by the IPM notification itself).
        /// </summary>
        public static bool IsIPMOpen { get; set; }

        /// <summary>
        /// True after the fingerprint balloon was clicked, until the Reports tab consumes it.
        /// </summary>
        public static bool IsFingerprintBalloonClicked { get; set; }

        /// <summary>
        /// Image of the tray icon.
        /// </summary>
        public ImageSource IconSource
        {
            get { return (ImageSource)GetValue(IconSourceProperty); }
            set { SetValue(IconSourceProperty, value); }
        }

        /// <summary>
        /// Text shown when hovering the tray icon.
        /// </summary>
        public string ToolTipText
        {
            get { return (string)GetValue(ToolTipTextProperty); }
            set { SetValue(ToolTipTextProperty, value); }
        }

        /// <summary>
        /// Title of the balloon tip shown last, null when none is shown.
        /// </summary>
        public string BalloonTipTitle { get; private set; }

        /// <summary>
        /// Text of the balloon tip shown last, null when none is shown.
        /// </summary>
        public string BalloonTipText { get; private set; }

        /// <summary>
        /// Type of the balloon tip shown last (an ApplicationConst name such as "FingerprintChanged"), or null.
        /// </summary>
        public string BalloonTipType { get; private set; }

        /// <summary>
        /// Icon of the balloon tip shown last.
        /// </summary>
        public BalloonIcon BalloonTipIcon { get; private set; }

        /// <summary>
        /// The popup hosting the custom balloon shown now, or null.
        /// </summary>
        public Popup CustomBalloon { get; private set; }

        /// <summary>
        /// True once disposed.
        /// </summary>
        public bool IsDisposed { get; private set; }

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
        public static void SetParentTaskbarIcon(DependencyObject d, TaskbarIcon taskbarIcon)
        {
            d.SetValue(ParentTaskbarIconProperty, taskbarIcon);
        }

        /// <summary>
        /// Shows a standard balloon tip.
        /// </summary>
        public void ShowBalloonTip(string title, string message, BalloonIcon symbol)
        {
            ShowBalloonTip(title, message, null, symbol);
        }

        /// <summary>
        /// Shows a standard balloon tip of a given type, so a click on it can be told apart.
        /// </summary>
        public void ShowBalloonTip(string title, string message, string type, BalloonIcon symbol)
        {
            EnsureNotDisposed();
            BalloonTipTitle = title;
            BalloonTipText = message;
            BalloonTipType = type;
            BalloonTipIcon = symbol;
        }

        /// <summary>
        /// Hides the balloon tip.
        /// </summary>
        public void HideBalloonTip()
        {
            BalloonTipTitle = null;
            BalloonTipText = null;
            BalloonTipType = null;
            BalloonTipIcon = BalloonIcon.None;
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

            CustomBalloon = popup;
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
            if (CustomBalloon == null || !balloonTimeout.HasValue)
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
            var popup = CustomBalloon;
            if (popup == null)
            {
                return;
            }

            CustomBalloon = null;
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
            if (IsDisposed)
            {
                return;
            }

            CloseBalloon();
            HideBalloonTip();
            IsDisposed = true;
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
            if (IsDisposed)
            {
                throw new ObjectDisposedException(nameof(TaskbarIcon));
            }
        }
    }
}

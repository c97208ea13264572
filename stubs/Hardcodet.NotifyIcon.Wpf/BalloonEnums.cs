// Stand-in for Hardcodet.NotifyIcon.Wpf's BalloonIcon, and BalloonPosition of the product's extended TaskbarIcon.
namespace Hardcodet.Wpf.TaskbarNotification
{
    /// <summary>
    /// Icon of a standard balloon tip.
    /// </summary>
    public enum BalloonIcon
    {
        /// <summary>Information.</summary>
        Info,
        /// <summary>Warning.</summary>
        Warning,
    }

    /// <summary>
    /// Where a custom balloon shows; the names are the IPM server's Location values.
    /// </summary>
    public enum BalloonPosition
    {
        /// <summary>Bottom right of the work area, above the tray (the default).</summary>
        BottomRight,
        /// <summary>Top right of the work area.</summary>
        TopRight,
        /// <summary>Centred on the screen.</summary>
        Popup,
    }
}

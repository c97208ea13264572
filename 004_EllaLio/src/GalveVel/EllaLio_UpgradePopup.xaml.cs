namespace GalveVel
{
    /// <summary>
    /// Tells the user a feature needs a higher licence: the alert pop-up with "Not now" and
    /// "Upgrade". ShowDialog returns true when the user chooses to upgrade (the caller then opens
    /// the activation screen), false otherwise.
    /// </summary>
    public class EllaLio_UpgradePopup : EllaLio_AlertPopup
    {
        /// <summary>
        /// Shows title and message; showCancel adds the "Not now" button.
        /// </summary>
        public EllaLio_UpgradePopup(EllaLioDashboard dashboard, string title, string message, bool showCancel)
            : base(dashboard, title, message, showCancel)
        {
            btnCancel.Content = "Not now";
            btnOK.Content = "Upgrade";
        }
    }
}

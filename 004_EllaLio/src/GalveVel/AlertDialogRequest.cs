namespace GalveVel
{
    /// <summary>
    /// What an alert dialog (EllaLio_NewAlertDialog, EllaLio_SuccessNotification) shows: title,
    /// text, an optional error code, the buttons' captions and what the secondary button does.
    /// </summary>
    public class AlertDialogRequest
    {
        /// <summary>
        /// The dialog's heading.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// The message under the heading.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// An error code shown under the message; empty shows none.
        /// </summary>
        public string ErrorCode { get; set; }

        /// <summary>
        /// True shows the close (X) button.
        /// </summary>
        public bool CloseVisible { get; set; }

        /// <summary>
        /// The primary button's caption; empty keeps the dialog's own "OK".
        /// </summary>
        public string PrimaryBtnContent { get; set; }

        /// <summary>
        /// The secondary button's caption; empty hides the button.
        /// </summary>
        public string SecondaryBtnContent { get; set; }

        /// <summary>
        /// What the secondary button does besides closing the dialog.
        /// </summary>
        public AlertDialogOperationType Operation { get; set; }
    }
}

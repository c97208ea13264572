namespace GalveVel.Models
{
    /// <summary>
    /// Where the dark-web-scan e-mail stands; stored in Config DWSEmailVerificationStatus by name.
    /// </summary>
    public enum EmailVerificatonStatus
    {
        Empty,
        NotVerified,
        VerificationEmailSent,
        Awaiting,
        Verified
    }
}

namespace PrivacyCore.Models
{
    /// <summary>
    /// Where the dark-web-scan e-mail stands (CONFIG DWSEmailVerificationStatus and the DWS
    /// monitoring rows, stored by name). An unset value reads as NotVerified.
    /// </summary>
    public enum EmailVerificatonStatus
    {
        NotVerified = 0,
        VerificationEmailSent = 1,
        Verified = 2
    }
}

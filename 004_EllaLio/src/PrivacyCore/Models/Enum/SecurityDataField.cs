namespace PrivacyCore.Models.Enum
{
    /// <summary>
    /// The fields of the encrypted data file that can be updated one at a time
    /// (PrivacyCore.Helper.EncryptDecryptHelper.UpdateFieldToFile).
    /// </summary>
    public enum SecurityDataField
    {
        ActivationKey,
        AppVersion,
        EpochAtActivation,
        EpochAtInstall,
        GUID,
        IsEliteAvailable,
        IsFreemiumAvailable,
        LicenseType,
        UserEmail
    }
}

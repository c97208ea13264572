namespace PrivacyCore.Models.Enum
{
    /// <summary>
    /// The fields of the encrypted data file that are updated one at a time
    /// (PrivacyCore.Helper.EncryptDecryptHelper.UpdateFieldToFile); each names a SecurityData property.
    /// </summary>
    public enum SecurityDataField
    {
        ActivationKey,
        EpochAtActivation,
        EpochAtInstall,
        GUID
    }
}

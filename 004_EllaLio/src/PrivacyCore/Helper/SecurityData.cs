namespace PrivacyCore.Helper
{
    /// <summary>
    /// The licence and install values kept in the encrypted data file beside the registry copy,
    /// so that one store can be restored from the other (Index.AddUpdateRequiredAppValues).
    /// </summary>
    public class SecurityData
    {
        public string ActivationKey { get; set; }
        public string AppVersion { get; set; }
        public string EpochAtActivation { get; set; }
        public string EpochAtInstall { get; set; }
        public string GUID { get; set; }
        public string IsEliteAvailable { get; set; }
        public string IsFreemiumAvailable { get; set; }
        public string LicenseType { get; set; }
        public string UserEmail { get; set; }
    }
}

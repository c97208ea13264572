using PrivacyCore.Models.Enum;
using CoreEncryptDecryptHelper = PrivacyCore.Helper.EncryptDecryptHelper;

namespace GalveVel.ModelHelper
{
    /// <summary>
    /// The encrypted data file as GalveVel calls it, handed on to PrivacyCore's
    /// EncryptDecryptHelper (one file for both versions).
    /// </summary>
    public static class EncryptDecryptHelper
    {
        /// <summary>
        /// The file's values; null when there is no file or it cannot be decrypted.
        /// </summary>
        public static PrivacyCore.Helper.SecurityData GetDecryptedData()
        {
            return CoreEncryptDecryptHelper.GetDecryptedData();
        }

        /// <summary>
        /// Writes the values to the file; null when it could not be written.
        /// </summary>
        public static string CreateEncryptedString(PrivacyCore.Helper.SecurityData data)
        {
            return CoreEncryptDecryptHelper.CreateEncryptedString(data);
        }

        /// <summary>
        /// Sets the activation key in the file, keeping the other values.
        /// </summary>
        public static bool UpdateActivationKeyToFile(string activationKey)
        {
            return CoreEncryptDecryptHelper.UpdateFieldToFile(activationKey ?? string.Empty, SecurityDataField.ActivationKey);
        }
    }

    /// <summary>
    /// The encrypted data file's values under the name GalveVel uses: PrivacyCore's SecurityData.
    /// </summary>
    public class SecurityData : PrivacyCore.Helper.SecurityData
    {
    }
}

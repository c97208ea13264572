using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Priroto.EllaLio.Helper;
using PrivacyCore.Models.Enum;

namespace PrivacyCore.Helper
{
    /// <summary>
    /// The encrypted data file (EllaLioFiles\EllaLioData.dat in the program's local application
    /// data folder): SecurityData as JSON, encrypted for the current Windows user with the data
    /// protection API and stored as base64 text.
    /// </summary>
    public static class EncryptDecryptHelper
    {
        private static readonly object FileLock = new object();

        /// <summary>
        /// Ties the protected bytes to this use, so other data the user protects cannot be passed
        /// off as this file.
        /// </summary>
        private static readonly byte[] Entropy = Encoding.UTF8.GetBytes("EllaLio.SecurityData");

        private static string FilePath
        {
            get { return global::PrivacyCore.PrivacyCore.LocalAppDataPath + @"\EllaLioFiles\EllaLioData.dat"; }
        }

        /// <summary>
        /// The file's values; null when there is no file or it cannot be decrypted.
        /// </summary>
        public static SecurityData GetDecryptedData()
        {
            try
            {
                lock (FileLock)
                {
                    if (!File.Exists(FilePath))
                    {
                        return null;
                    }
                    byte[] plain = ProtectedData.Unprotect(Convert.FromBase64String(File.ReadAllText(FilePath).Trim()), Entropy, DataProtectionScope.CurrentUser);
                    return JsonConvert.DeserializeObject<SecurityData>(Encoding.UTF8.GetString(plain));
                }
            }
            catch (Exception ex)
            {
                NLogHelper.Logger?.Error(ex, "EncryptDecryptHelper => GetDecryptedData");
                return null;
            }
        }

        /// <summary>
        /// Encrypts the values and writes them as the file; returns the file's text, or null when
        /// it could not be written.
        /// </summary>
        public static string CreateEncryptedString(SecurityData data)
        {
            try
            {
                byte[] plain = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(data ?? new SecurityData()));
                string text = Convert.ToBase64String(ProtectedData.Protect(plain, Entropy, DataProtectionScope.CurrentUser));
                lock (FileLock)
                {
                    Directory.CreateDirectory(FilePath.Substring(0, FilePath.LastIndexOfAny(new[] { '\\', '/' })));
                    File.WriteAllText(FilePath, text);
                }
                return text;
            }
            catch (Exception ex)
            {
                NLogHelper.Logger?.Error(ex, "EncryptDecryptHelper => CreateEncryptedString");
                return null;
            }
        }

        /// <summary>
        /// Sets one field of the file to the value's text, keeping the others (a missing or
        /// unreadable file starts empty). False when it could not be written.
        /// </summary>
        public static bool UpdateFieldToFile(object value, SecurityDataField field)
        {
            try
            {
                SecurityData data = GetDecryptedData() ?? new SecurityData();
                typeof(SecurityData).GetProperty(field.ToString()).SetValue(data, value.String());
                return CreateEncryptedString(data) != null;
            }
            catch (Exception ex)
            {
                NLogHelper.Logger?.Error(ex, "EncryptDecryptHelper => UpdateFieldToFile");
                return false;
            }
        }
    }
}

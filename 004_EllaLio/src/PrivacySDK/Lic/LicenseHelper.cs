using System;
using Ekc;
using ConfigKey = PrivacyCore.Models.Constants.ConfigKey;
using License = PrivacyCore.Models.Enum.License;

namespace PrivacySDK.Lic
{
    /// <summary>
    /// The licence as the vendor's key server (Ekc KeyCheck / AutoActivation) reports it, and the
    /// update service (Upd.UpdateCheck) of the same product key. Only the key server decides: a
    /// key server that can't be opened or that refuses leaves the licence at NONE, and an
    /// activation it refuses returns its message and changes nothing.
    /// </summary>
    public static class LicenseHelper
    {
        /// <summary>
        /// The product's key on the key server (as MyLibrary.MyClass opens it).
        /// </summary>
        private const int KeyID = 1308174433;

        private static readonly object sync = new object();

        private static KeyCheck kc;

        private static AutoActivation aa;

        private static Upd.UpdateCheck uc;

        /// <summary>
        /// Licence check of the product key; made on first use.
        /// </summary>
        public static KeyCheck Kc
        {
            get
            {
                lock (sync)
                {
                    if (kc == null)
                    {
                        kc = new KeyCheck();
                        kc.KeyID = KeyID;
                        kc.ProgramID = 0;
                        kc.ModuleID = 0;
                        kc.KeyLocation = 0;
                    }
                    return kc;
                }
            }
        }

        /// <summary>
        /// Update service of the product key; null when it can't be made.
        /// </summary>
        public static Upd.UpdateCheck Uc
        {
            get
            {
                lock (sync)
                {
                    if (uc == null)
                    {
                        try
                        {
                            uc = new Upd.UpdateCheck(KeyID, 0, 0);
                        }
                        catch (Exception ex)
                        {
                            PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
                        }
                    }
                    return uc;
                }
            }
        }

        /// <summary>
        /// Whether the key server could be opened at the last check.
        /// </summary>
        public static bool OpenKeySrvInitialized { get; private set; }

        /// <summary>
        /// Whether the licence key could be read at the last check.
        /// </summary>
        public static bool LicenseInitialized { get; private set; }

        /// <summary>
        /// The key server rejected the stored licence as invalid (not merely unavailable).
        /// </summary>
        public static bool LicenseDisabled { get; private set; }

        /// <summary>
        /// Days of the trial or licence period left; 0 when none or unknown.
        /// </summary>
        public static int DaysLeft { get; private set; }

        /// <summary>
        /// Installed product name (HKLM uninstall DisplayName), "EllaLio" when missing.
        /// </summary>
        public static string ProductTitle
        {
            get
            {
                string title = Convert.ToString(PrivacyCore.PrivacyCore.Instance?.RegistryHelper?.GetHKLMKeyValue("DisplayName"));
                return string.IsNullOrWhiteSpace(title) ? "EllaLio" : title;
            }
        }

        /// <summary>
        /// The free plan is offered (HKCU IsFreemiumAvailable, set from the reseller's answer).
        /// </summary>
        public static bool TrialAvailable
        {
            get { return ReadFlag("IsFreemiumAvailable"); }
        }

        public static bool DWSAvailable
        {
            get { return ReadFlag("IsDWSAvailable"); }
        }

        public static bool EliteAvailable
        {
            get { return ReadFlag("IsEliteAvailable"); }
        }

        /// <summary>
        /// Stored activation key (HKCU ActivationKey).
        /// </summary>
        public static string ActivationKey
        {
            get { return Convert.ToString(PrivacyCore.PrivacyCore.Instance?.RegistryHelper?.GetHKCUKeyValue(ConfigKey.ActivationKey)); }
        }

        public static string BasicActivationKey
        {
            get { return Convert.ToString(PrivacyCore.PrivacyCore.Instance?.RegistryHelper?.GetHKCUKeyValue(ConfigKey.BasicActivationKey)); }
        }

        /// <summary>
        /// Asks the key server for the licence: NONE when it can't be opened or the key can't be
        /// read; ELITE for a registered main key, Basic for a registered basic key only; Free while
        /// the trial runs; BasicExpired for an unregistered basic key; otherwise NONE.
        /// </summary>
        public static License GetLicense()
        {
            try
            {
                lock (sync)
                {
                    DaysLeft = 0;
                    LicenseDisabled = false;
                    LicenseInitialized = false;
                    OpenKeySrvInitialized = Kc.OpenKeySrv(0);
                    if (!OpenKeySrvInitialized)
                    {
                        PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Info("GetLicense - OpenKeySrv: " + Kc.ErrStr);
                        return License.NONE;
                    }
                    LicenseInitialized = Kc.InitLicKey();
                    if (!LicenseInitialized)
                    {
                        LicenseDisabled = Kc.ErrType == KeyCheck.TErrType.EKC_INVALID_LICENSE;
                        PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Info("GetLicense - InitLicKey: " + Kc.ErrStr);
                        return License.NONE;
                    }
                    DaysLeft = Math.Max(0, Kc.DayLeftPeriod);
                    if (Kc.IsRegistered())
                    {
                        return string.IsNullOrWhiteSpace(ActivationKey) && !string.IsNullOrWhiteSpace(BasicActivationKey) ? License.Basic : License.ELITE;
                    }
                    if (DaysLeft > 0)
                    {
                        return License.Free;
                    }
                    return string.IsNullOrWhiteSpace(BasicActivationKey) ? License.NONE : License.BasicExpired;
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
                return License.NONE;
            }
        }

        /// <summary>
        /// Activates activationKey on the key server for email. Returns string.Empty on success,
        /// with license the new licence and the key and e-mail stored in HKCU ActivationKey and
        /// UserEmail (which Index reads at the next start); otherwise the key server's message,
        /// with license left at currentLicense. source names the screen that asked (for the log).
        /// </summary>
        public static string LicenseActivate(string email, string activationKey, string source, License currentLicense, out License license)
        {
            license = currentLicense;
            try
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Info("LicenseActivate from " + source);
                if (string.IsNullOrWhiteSpace(activationKey))
                {
                    return "No activation key was entered.";
                }
                lock (sync)
                {
                    if (!Kc.OpenKeySrv(0))
                    {
                        OpenKeySrvInitialized = false;
                        return Kc.ErrStr;
                    }
                    OpenKeySrvInitialized = true;
                    if (aa == null)
                    {
                        aa = new AutoActivation();
                    }
                    if (!aa.AutoActivate(Kc, activationKey.Trim()))
                    {
                        return aa.ErrStr;
                    }
                }
                PrivacyCore.PrivacyCore.Instance.RegistryHelper.SaveHKCUKeyValue(ConfigKey.ActivationKey, activationKey.Trim());
                SaveEmail(email);
                license = GetLicense();
                return string.Empty;
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
                return ex.Message;
            }
        }

        /// <summary>
        /// Starts the free trial on the key server (trial mode). True with newLicense the trial's
        /// licence and email stored in HKCU UserEmail when it runs; false, with newLicense left at
        /// currentLicense and the key server's message logged, when it is refused.
        /// </summary>
        public static bool TrialActivate(string email, string source, License currentLicense, out License newLicense)
        {
            newLicense = currentLicense;
            try
            {
                lock (sync)
                {
                    if (!Kc.OpenKeySrv((int)KeyCheck.TEkcConst.EKC_TRIAL_USE_OR_NOT))
                    {
                        OpenKeySrvInitialized = false;
                        PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Info("TrialActivate from " + source + ": " + Kc.ErrStr);
                        return false;
                    }
                }
                License license = GetLicense();
                if (license == License.NONE)
                {
                    return false;
                }
                newLicense = license;
                SaveEmail(email);
                return true;
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Keeps the e-mail the licence was taken for (HKCU UserEmail); a blank one changes nothing.
        /// </summary>
        private static void SaveEmail(string email)
        {
            if (!string.IsNullOrWhiteSpace(email))
            {
                PrivacyCore.PrivacyCore.Instance.RegistryHelper.SaveHKCUKeyValue(ConfigKey.UserEmail, email.Trim());
            }
        }

        private static bool ReadFlag(string name)
        {
            bool.TryParse(Convert.ToString(PrivacyCore.PrivacyCore.Instance?.RegistryHelper?.GetHKCUKeyValue(name)).Trim(), out bool value);
            return value;
        }
    }
}

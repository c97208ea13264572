using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using GalveVel.Models;
using GalveVelHelper = GalveVel.ModelHelper.Helper;

namespace Priroto.EllaLio
{
    /// <summary>
    /// The fingerprint side of the GalveVel screens: what the filter saw (EllaLioEntries rows with
    /// a child URL are tracking attempts, rows with neither URL are fingerprint changes) and,
    /// handed on to PrivacySDK and PrivacyCore, the per-browser protection, restore, clearing,
    /// extension and filter work.
    /// </summary>
    public partial class BrowserFingerprinting
    {
        private const string TrackingRows = "([ChildURL] IS NOT NULL AND [ChildURL] <> '')";
        private const string FingerprintRows = "(([ParentURL] IS NULL OR [ParentURL] = '') AND ([ChildURL] IS NULL OR [ChildURL] = ''))";

        /// <summary>
        /// Tracking attempts of the last given minutes, newest first.
        /// </summary>
        public List<TrackingDetails> GetPotentialTrackingAttempts(int minutes)
        {
            List<TrackingDetails> list = new List<TrackingDetails>();
            try
            {
                using (SqlCeConnection connection = new SqlCeConnection(GalveVelHelper.GetConnectionString()))
                using (SqlCeCommand command = new SqlCeCommand("SELECT [EllaLioEntryDate],[ParentURL],[ChildURL],[TrackingCategory],[IsBlocked] FROM EllaLioEntries WHERE " + TrackingRows + " AND [EllaLioEntryDate] >= @from ORDER BY [EllaLioEntryDate] DESC, [Id] DESC", connection))
                {
                    command.Parameters.AddWithValue("@from", DateTime.Now.AddMinutes(-minutes));
                    connection.Open();
                    using (SqlCeDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            list.Add(new TrackingDetails
                            {
                                TrackingDateTime = Convert.ToDateTime(reader["EllaLioEntryDate"]),
                                TrackingSource = Convert.ToString(reader["ParentURL"]),
                                TrackingChildSource = Convert.ToString(reader["ChildURL"]),
                                Category = Convert.ToString(reader["TrackingCategory"]),
                                CategoryType = Convert.ToString(reader["TrackingCategory"]),
                                IsBlocked = !(reader["IsBlocked"] is DBNull) && Convert.ToBoolean(reader["IsBlocked"])
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GalveVelHelper.WriteLogEntries(ex, "BrowserFingerprinting => GetPotentialTrackingAttempts");
            }
            return list;
        }

        /// <summary>
        /// The latest fingerprint changes, at most count of them, newest first, with their
        /// avatars (-1 and "-999" when none was picked yet).
        /// </summary>
        public List<ObfuscationDetails> GetFingerprintChanges(int count)
        {
            List<ObfuscationDetails> list = new List<ObfuscationDetails>();
            try
            {
                using (SqlCeConnection connection = new SqlCeConnection(GalveVelHelper.GetConnectionString()))
                using (SqlCeCommand command = new SqlCeCommand("SELECT TOP (@count) [Id],[EllaLioEntryDate],[AvatarId],[AvatarName] FROM EllaLioEntries WHERE " + FingerprintRows + " ORDER BY [EllaLioEntryDate] DESC, [Id] DESC", connection))
                {
                    command.Parameters.AddWithValue("@count", count);
                    connection.Open();
                    using (SqlCeDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            list.Add(new ObfuscationDetails
                            {
                                Id = Convert.ToInt32(reader["Id"]),
                                ObfuscatedDateTime = Convert.ToDateTime(reader["EllaLioEntryDate"]),
                                AvatarId = reader["AvatarId"] is DBNull ? -1 : Convert.ToInt32(reader["AvatarId"]),
                                AvatarName = reader["AvatarName"] is DBNull ? "-999" : Convert.ToString(reader["AvatarName"])
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GalveVelHelper.WriteLogEntries(ex, "BrowserFingerprinting => GetFingerprintChanges");
            }
            return list;
        }

        /// <summary>
        /// True on Windows 10 and later.
        /// </summary>
        public bool IsWindows10()
        {
            try
            {
                // Without a manifest naming Windows 10, OSVersion reports 6.2 there, so the
                // registry's CurrentMajorVersionNumber (written from Windows 10 on) comes first.
                object major = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CurrentMajorVersionNumber", null);
                if (major != null)
                    return Convert.ToInt32(major) >= 10;
                return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 10;
            }
            catch (Exception ex)
            {
                GalveVelHelper.WriteLogEntries(ex, "BrowserFingerprinting => IsWindows10");
                return false;
            }
        }
    }
}

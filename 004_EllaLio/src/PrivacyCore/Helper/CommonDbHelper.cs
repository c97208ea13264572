using System;
using System.Data.SqlServerCe;
using Priroto.EllaLio.Helper;

namespace PrivacyCore.Helper
{
    /// <summary>
    /// Housekeeping of PrivacyCore's tables in the shared database.
    /// </summary>
    public class CommonDbHelper
    {
        /// <summary>
        /// How long history is kept: a little over a year, so the yearly blocked-tracking counter
        /// (ConfigHelper.ResetTrackingAttempt) still finds every attempt of the current year.
        /// </summary>
        private const int KeepDays = 400;

        /// <summary>
        /// Deletes the tracking attempts (EllaLioEntries rows with a child URL) and the
        /// obfuscation history older than KeepDays. False on error.
        /// </summary>
        public bool ClearOldRecords()
        {
            try
            {
                DateTime before = DateTime.Now.AddDays(-KeepDays);
                using (SqlCeConnection connection = new SqlCeConnection(GalveVel.ModelHelper.Helper.GetConnectionString()))
                {
                    connection.Open();
                    using (SqlCeCommand command = new SqlCeCommand("DELETE FROM [EllaLioEntries] WHERE [ChildURL] IS NOT NULL AND [ChildURL] <> '' AND [EllaLioEntryDate] < @before", connection))
                    {
                        command.Parameters.AddWithValue("@before", before);
                        command.ExecuteNonQuery();
                    }
                    using (SqlCeCommand command = new SqlCeCommand("DELETE FROM [ObfuscationHistory] WHERE [Epoch] < @before", connection))
                    {
                        command.Parameters.AddWithValue("@before", before.LocalToEpochNoNull());
                        command.ExecuteNonQuery();
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                NLogHelper.Logger?.Error(ex, "CommonDbHelper => ClearOldRecords");
                return false;
            }
        }
    }
}

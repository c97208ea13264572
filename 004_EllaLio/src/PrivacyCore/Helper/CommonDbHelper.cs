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
        /// Deletes tracking and obfuscation history older than KeepDays. False on error.
        /// </summary>
        public bool ClearOldRecords()
        {
            try
            {
                double before = DateTime.Now.AddDays(-KeepDays).LocalToEpochNoNull();
                using (SqlCeConnection connection = new SqlCeConnection(GalveVel.ModelHelper.Helper.GetConnectionString()))
                {
                    connection.Open();
                    foreach (string table in new[] { "[TrackingHistory]", "[ObfuscationHistory]" })
                    {
                        using (SqlCeCommand command = new SqlCeCommand("DELETE FROM " + table + " WHERE [Epoch] < @before", connection))
                        {
                            command.Parameters.AddWithValue("@before", before);
                            command.ExecuteNonQuery();
                        }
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

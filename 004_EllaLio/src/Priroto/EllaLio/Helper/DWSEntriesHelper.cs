using System;
using System.Data.SqlServerCe;
using PrivacyCore.Helper;
using GalveVelHelper = GalveVel.ModelHelper.Helper;

namespace Priroto.EllaLio.Helper
{
    /// <summary>
    /// The dark web scan rows of the GalveVel screens: scanned e-mails (DWSScannedEmails) and the
    /// monitored e-mail's status changes (DWSEmailMonitoring), with their epochs in seconds since
    /// 1970 UTC.
    /// </summary>
    public class DWSEntriesHelper
    {
        /// <summary>
        /// Keeps a scan: the e-mail, its breach count, when, and the result as JSON.
        /// </summary>
        public void InsertScannedEmail(string email, int breachCount, double epoch, string json)
        {
            Execute("INSERT INTO DWSScannedEmails ([Email],[BreachCount],[Epoch],[Json]) VALUES (@email,@count,@epoch,@json)", "InsertScannedEmail",
                new SqlCeParameter("@email", email), new SqlCeParameter("@count", breachCount), new SqlCeParameter("@epoch", epoch), new SqlCeParameter("@json", (object)json ?? DBNull.Value));
        }

        /// <summary>
        /// Keeps a status change of the monitored e-mail.
        /// </summary>
        public void InsertEmailMonitoring(string email, string status, double epoch)
        {
            Execute("INSERT INTO DWSEmailMonitoring ([Email],[Status],[Epoch]) VALUES (@email,@status,@epoch)", "InsertEmailMonitoring",
                new SqlCeParameter("@email", email), new SqlCeParameter("@status", status), new SqlCeParameter("@epoch", epoch));
        }

        /// <summary>
        /// Deletes the monitoring rows older than the given local time.
        /// </summary>
        public void DeleteRecordsOfEmailMonitored(DateTime before)
        {
            Execute("DELETE FROM DWSEmailMonitoring WHERE [Epoch] < @epoch", "DeleteRecordsOfEmailMonitored", new SqlCeParameter("@epoch", before.LocalToEpochNoNull()));
        }

        /// <summary>
        /// Deletes the scans older than the given local time.
        /// </summary>
        public void DeleteRecordsOfScannedEmail(DateTime before)
        {
            Execute("DELETE FROM DWSScannedEmails WHERE [Epoch] < @epoch", "DeleteRecordsOfScannedEmail", new SqlCeParameter("@epoch", before.LocalToEpochNoNull()));
        }

        private static void Execute(string sql, string caller, params SqlCeParameter[] parameters)
        {
            try
            {
                using (SqlCeConnection connection = new SqlCeConnection(GalveVelHelper.GetConnectionString()))
                using (SqlCeCommand command = new SqlCeCommand(sql, connection))
                {
                    foreach (SqlCeParameter parameter in parameters)
                    {
                        command.Parameters.Add(parameter);
                    }
                    connection.Open();
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                GalveVelHelper.WriteLogEntries(ex, "DWSEntriesHelper => " + caller);
            }
        }
    }
}

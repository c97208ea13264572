using System;
using System.Data.SqlServerCe;
using PrivacyCore.Helper;
using GalveVelHelper = GalveVel.ModelHelper.Helper;

namespace Priroto.EllaLio.Helper
{
    /// <summary>
    /// The dark web scan rows of the GalveVel screens: scanned e-mails (DWSScannedEmails) and the
    /// monitored e-mail's status changes (DWSEmailMonitoring), with their epochs in seconds since
    /// 1970 UTC. PrivacyCore's DWSEntriesHelper writes the rows; the clearing by date is this
    /// class's own.
    /// </summary>
    public class DWSEntriesHelper
    {
        /// <summary>
        /// Keeps a scan: the e-mail, its breach count, when, and the result as JSON.
        /// </summary>
        public void InsertScannedEmail(string email, int breachCount, double epoch, string json)
        {
            global::PrivacyCore.PrivacyCore.Instance.DWSEntriesHelper.InsertScannedEmail(email, breachCount, epoch, json);
        }

        /// <summary>
        /// Keeps a status change of the monitored e-mail.
        /// </summary>
        public void InsertEmailMonitoring(string email, string status, double epoch)
        {
            global::PrivacyCore.PrivacyCore.Instance.DWSEntriesHelper.InsertEmailMonitoring(email, status, epoch);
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

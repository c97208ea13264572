using System;
using System.Data.SqlServerCe;
using Priroto.EllaLio.Helper;

namespace PrivacyCore.Helper
{
    /// <summary>
    /// The dark web scan's rows in the shared database: each scanned e-mail with its result
    /// (DWSScannedEmails) and each status of the monitored e-mail (DWSEmailMonitoring).
    /// </summary>
    public class DWSEntriesHelper
    {
        /// <summary>
        /// Records a scan: the address, the number of breaches found, when (seconds since 1970
        /// UTC) and the result as JSON. False on error.
        /// </summary>
        public bool InsertScannedEmail(string email, int count, double epoch, string json)
        {
            return Insert("INSERT INTO [DWSScannedEmails] ([Email], [BreachCount], [Epoch], [Json]) VALUES (@email, @count, @epoch, @json)",
                "InsertScannedEmail", new object[] { "@email", email, "@count", count, "@epoch", epoch, "@json", json });
        }

        /// <summary>
        /// Records the monitored address's verification status (an EmailVerificatonStatus name)
        /// and when it was reached. False on error.
        /// </summary>
        public bool InsertEmailMonitoring(string email, string status, double epoch)
        {
            return Insert("INSERT INTO [DWSEmailMonitoring] ([Email], [Status], [Epoch]) VALUES (@email, @status, @epoch)",
                "InsertEmailMonitoring", new object[] { "@email", email, "@status", status, "@epoch", epoch });
        }

        /// <summary>
        /// Runs one insert; parameters are name, value pairs, null values stored as "".
        /// </summary>
        private static bool Insert(string sql, string caller, object[] parameters)
        {
            try
            {
                using (SqlCeConnection connection = new SqlCeConnection(GalveVel.ModelHelper.Helper.GetConnectionString()))
                using (SqlCeCommand command = new SqlCeCommand(sql, connection))
                {
                    for (int i = 0; i < parameters.Length; i += 2)
                    {
                        command.Parameters.AddWithValue((string)parameters[i], parameters[i + 1] ?? string.Empty);
                    }
                    connection.Open();
                    return command.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception ex)
            {
                NLogHelper.Logger?.Error(ex, "DWSEntriesHelper => " + caller);
                return false;
            }
        }
    }
}

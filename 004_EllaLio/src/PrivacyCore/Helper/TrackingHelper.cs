using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using Priroto.EllaLio.Helper;
using PrivacyCore.Models.Helpers;

namespace PrivacyCore.Helper
{
    /// <summary>
    /// The tracking attempts the filter records (EllaLioEntries rows with a child URL, as
    /// Priroto's EllaLioEntriesHelper reads them) and the obfuscation history
    /// (ObfuscationHistory: tracking ID changes) of the shared database.
    /// </summary>
    public class TrackingHelper
    {
        private const string TrackingRows = "([ChildURL] IS NOT NULL AND [ChildURL] <> '')";
        private const string TrackingColumns = "[Id], [ParentURL], [TrackingCategory], [EllaLioEntryDate]";
        private const string ObfuscationColumns = "[Id], [Browser], [TrackingID], [TrackerCount], [Epoch]";

        /// <summary>
        /// The n latest tracking attempts, newest first; empty on error.
        /// </summary>
        public List<Trackings> GetNTrackers(int n)
        {
            try
            {
                return ReadTrackings("SELECT TOP (@n) " + TrackingColumns + " FROM [EllaLioEntries] WHERE " + TrackingRows + " ORDER BY [Id] DESC", "@n", n);
            }
            catch (Exception ex)
            {
                NLogHelper.Logger?.Error(ex, "TrackingHelper => GetNTrackers");
                return new List<Trackings>();
            }
        }

        /// <summary>
        /// The n latest tracking ID changes, newest first; empty on error.
        /// </summary>
        public List<Obfuscations> GetLastNObfuscationHistory(int n)
        {
            List<Obfuscations> list = new List<Obfuscations>();
            try
            {
                using (SqlCeConnection connection = new SqlCeConnection(GalveVel.ModelHelper.Helper.GetConnectionString()))
                using (SqlCeCommand command = new SqlCeCommand("SELECT TOP (@n) " + ObfuscationColumns + " FROM [ObfuscationHistory] ORDER BY [Id] DESC", connection))
                {
                    command.Parameters.AddWithValue("@n", n);
                    connection.Open();
                    using (SqlCeDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            list.Add(new Obfuscations
                            {
                                Id = Convert.ToInt32(reader["Id"]),
                                Browser = Convert.ToString(reader["Browser"]),
                                TrackingID = Convert.ToString(reader["TrackingID"]),
                                TrackerCount = Convert.ToInt32(reader["TrackerCount"]),
                                Epoch = Convert.ToDouble(reader["Epoch"])
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                NLogHelper.Logger?.Error(ex, "TrackingHelper => GetLastNObfuscationHistory");
            }
            return list;
        }

        /// <summary>
        /// How many tracking attempts came after the one with id lastShownId. latest is the
        /// newest of them (when there is none, one carrying lastShownId, which the caller stores
        /// back as the last shown); isStep2Required is true when there is more than one, so the
        /// page shows the summary rather than the single attempt.
        /// </summary>
        public int GetLatestTrackingActivityCount(int lastShownId, out Trackings latest, out bool isStep2Required)
        {
            latest = new Trackings { Id = lastShownId };
            isStep2Required = false;
            try
            {
                int count = Convert.ToInt32(Scalar("SELECT COUNT(*) FROM [EllaLioEntries] WHERE [Id] > @id AND " + TrackingRows, "@id", lastShownId));
                if (count > 0)
                {
                    latest = GetNTrackers(1)[0];
                }
                isStep2Required = count > 1;
                return count;
            }
            catch (Exception ex)
            {
                NLogHelper.Logger?.Error(ex, "TrackingHelper => GetLatestTrackingActivityCount");
                return 0;
            }
        }

        /// <summary>
        /// The tracking attempts of the last given minutes, newest first; empty on error.
        /// </summary>
        public List<Trackings> GetTrackersMinutesBefore(int minutes)
        {
            try
            {
                return ReadTrackings("SELECT " + TrackingColumns + " FROM [EllaLioEntries] WHERE " + TrackingRows + " AND [EllaLioEntryDate] >= @since ORDER BY [Id] DESC", "@since", DateTime.Now.AddMinutes(-minutes));
            }
            catch (Exception ex)
            {
                NLogHelper.Logger?.Error(ex, "TrackingHelper => GetTrackersMinutesBefore");
                return new List<Trackings>();
            }
        }

        /// <summary>
        /// Records the trackers blocked under the current tracking ID on its row, the latest of
        /// the obfuscation history. False when there is no row or the write fails.
        /// </summary>
        public bool UpdateLastTrackerCount(int count)
        {
            try
            {
                object lastId = Scalar("SELECT MAX([Id]) FROM [ObfuscationHistory]", null, null);
                if (lastId == null || lastId == DBNull.Value)
                {
                    return false;
                }
                using (SqlCeConnection connection = new SqlCeConnection(GalveVel.ModelHelper.Helper.GetConnectionString()))
                using (SqlCeCommand command = new SqlCeCommand("UPDATE [ObfuscationHistory] SET [TrackerCount] = @count WHERE [Id] = @id", connection))
                {
                    command.Parameters.AddWithValue("@count", count);
                    command.Parameters.AddWithValue("@id", Convert.ToInt32(lastId));
                    connection.Open();
                    return command.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception ex)
            {
                NLogHelper.Logger?.Error(ex, "TrackingHelper => UpdateLastTrackerCount");
                return false;
            }
        }

        /// <summary>
        /// Deletes up to limit of the latest records of one history: "potentialtracking" the
        /// tracking attempts, "fingerprintchange" the obfuscation history (any case). deleted is
        /// the number of rows removed; false for another type or on error.
        /// </summary>
        public bool DeleteHistoryRecords(int limit, string type, out int deleted)
        {
            deleted = 0;
            try
            {
                string table;
                string rows;
                switch ((type ?? string.Empty).Trim().ToLowerInvariant())
                {
                    case "potentialtracking":
                        table = "[EllaLioEntries]";
                        rows = TrackingRows;
                        break;
                    case "fingerprintchange":
                        table = "[ObfuscationHistory]";
                        rows = "1 = 1";
                        break;
                    default:
                        return false;
                }
                using (SqlCeConnection connection = new SqlCeConnection(GalveVel.ModelHelper.Helper.GetConnectionString()))
                {
                    connection.Open();
                    int lowestId = -1;
                    using (SqlCeCommand select = new SqlCeCommand("SELECT TOP (@limit) [Id] FROM " + table + " WHERE " + rows + " ORDER BY [Id] DESC", connection))
                    {
                        select.Parameters.AddWithValue("@limit", limit);
                        using (SqlCeDataReader reader = select.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                lowestId = Convert.ToInt32(reader["Id"]);
                            }
                        }
                    }
                    if (lowestId < 0)
                    {
                        return true;
                    }
                    using (SqlCeCommand delete = new SqlCeCommand("DELETE FROM " + table + " WHERE [Id] >= @id AND " + rows, connection))
                    {
                        delete.Parameters.AddWithValue("@id", lowestId);
                        deleted = delete.ExecuteNonQuery();
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                NLogHelper.Logger?.Error(ex, "TrackingHelper => DeleteHistoryRecords");
                return false;
            }
        }

        /// <summary>
        /// The number of tracking attempts at or after the given local time; all of them when
        /// since is null.
        /// </summary>
        internal int CountTrackersSince(DateTime? since)
        {
            if (!since.HasValue)
            {
                return Convert.ToInt32(Scalar("SELECT COUNT(*) FROM [EllaLioEntries] WHERE " + TrackingRows, null, null));
            }
            return Convert.ToInt32(Scalar("SELECT COUNT(*) FROM [EllaLioEntries] WHERE " + TrackingRows + " AND [EllaLioEntryDate] >= @since", "@since", since.Value));
        }

        private static object Scalar(string sql, string parameter, object value)
        {
            using (SqlCeConnection connection = new SqlCeConnection(GalveVel.ModelHelper.Helper.GetConnectionString()))
            using (SqlCeCommand command = new SqlCeCommand(sql, connection))
            {
                if (parameter != null)
                {
                    command.Parameters.AddWithValue(parameter, value);
                }
                connection.Open();
                return command.ExecuteScalar();
            }
        }

        private static List<Trackings> ReadTrackings(string sql, string parameter, object value)
        {
            List<Trackings> list = new List<Trackings>();
            using (SqlCeConnection connection = new SqlCeConnection(GalveVel.ModelHelper.Helper.GetConnectionString()))
            using (SqlCeCommand command = new SqlCeCommand(sql, connection))
            {
                command.Parameters.AddWithValue(parameter, value);
                connection.Open();
                using (SqlCeDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        list.Add(new Trackings
                        {
                            Id = Convert.ToInt32(reader["Id"]),
                            Source = Convert.ToString(reader["ParentURL"]),
                            Type = Convert.ToString(reader["TrackingCategory"]),
                            Epoch = Convert.ToDateTime(reader["EllaLioEntryDate"]).LocalToEpochNoNull()
                        });
                    }
                }
            }
            return list;
        }
    }
}

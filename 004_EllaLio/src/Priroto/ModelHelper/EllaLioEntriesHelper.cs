using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Text;

namespace Priroto.ModelHelper
{
    /// <summary>
    /// Reads and clears the EllaLioEntries table for the window version. It builds on the filter's
    /// helper (PFNetFilterCS), which inserts the page/script pairs, at most once per pair per
    /// clock hour, and uses its connection. Rows with a child URL are tracking attempts (page and
    /// script pair); rows with neither URL are fingerprint changes, which MainWindow.NotifyMe
    /// inserts, one row for each change. Lists come newest first.
    /// </summary>
    public class EllaLioEntriesHelper : PFNetFilterCS.EllaLioEntriesHelper
    {
        private const string TrackingRows = "([ChildURL] IS NOT NULL AND [ChildURL] <> '')";
        private const string FingerprintRows = "(([ParentURL] IS NULL OR [ParentURL] = '') AND ([ChildURL] IS NULL OR [ChildURL] = ''))";
        private const string Columns = "[Id],[EllaLioEntryDate],[ParentURL],[ChildURL],[EllaLioEntryDateLong],[TrackingScore],[TrackingCategory]";

        /// <summary>
        /// Adds a row. A fingerprint change (neither URL) is added each time, since each change
        /// is one of its own; a page/script pair goes to the filter's helper, at most once per
        /// pair per clock hour.
        /// </summary>
        public new bool Insert(DateTime ellaLioEntryDate, string parentUrl, string childUrl)
        {
            if (!string.IsNullOrEmpty(parentUrl) || !string.IsNullOrEmpty(childUrl))
            {
                return base.Insert(ellaLioEntryDate, parentUrl, childUrl);
            }
            try
            {
                using (SqlCeConnection connection = new SqlCeConnection(connectionString))
                using (SqlCeCommand command = new SqlCeCommand("INSERT INTO EllaLioEntries ([EllaLioEntryDate],[ParentURL],[ChildURL],[EllaLioEntryDateLong]) VALUES (@ellaLioEntryDate, @parentUrl, @childUrl, @EllaLioEntryDateLong)", connection))
                {
                    command.Parameters.AddWithValue("@ellaLioEntryDate", ellaLioEntryDate);
                    command.Parameters.AddWithValue("@parentUrl", (object)parentUrl ?? DBNull.Value);
                    command.Parameters.AddWithValue("@childUrl", (object)childUrl ?? DBNull.Value);
                    command.Parameters.AddWithValue("@EllaLioEntryDateLong", ellaLioEntryDate.ToString("yyyy/MM/dd hh:mm:ss.fff"));
                    connection.Open();
                    return command.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception ex)
            {
                GalveVel.ModelHelper.Helper.WriteLogEntries(ex, "EllaLioEntriesHelper => Insert");
                return false;
            }
        }

        /// <summary>
        /// Deletes every row.
        /// </summary>
        public void Delete()
        {
            Execute("DELETE FROM EllaLioEntries", "Delete");
        }

        /// <summary>
        /// Deletes the fingerprint change rows.
        /// </summary>
        public void DeleteDG()
        {
            Execute("DELETE FROM EllaLioEntries WHERE " + FingerprintRows, "DeleteDG");
        }

        /// <summary>
        /// Deletes the tracking rows.
        /// </summary>
        public void DeleteTracking()
        {
            Execute("DELETE FROM EllaLioEntries WHERE " + TrackingRows, "DeleteTracking");
        }

        /// <summary>
        /// Deletes the rows older than seven days.
        /// </summary>
        public void DeleteEntriesOfPrevWeek()
        {
            Execute("DELETE FROM EllaLioEntries WHERE [EllaLioEntryDate] < @before", "DeleteEntriesOfPrevWeek", "@before", DateTime.Now.AddDays(-7));
        }

        /// <summary>
        /// Number of tracking rows; -1 when the table can't be read.
        /// </summary>
        public int GetTrackingCount()
        {
            return Count("SELECT COUNT(*) FROM EllaLioEntries WHERE " + TrackingRows, "GetTrackingCount", null, null);
        }

        /// <summary>
        /// Number of tracking rows recorded after the row lastShownId.
        /// </summary>
        public int GetLatestTrackingActivityCount(int lastShownId)
        {
            return Math.Max(0, Count("SELECT COUNT(*) FROM EllaLioEntries WHERE [Id] > @id AND " + TrackingRows, "GetLatestTrackingActivityCount", "@id", lastShownId));
        }

        /// <summary>
        /// Id of the newest tracking row after the row lastShownId, or 0 when there is none.
        /// </summary>
        public int GetLastTrackingActivityID(int lastShownId)
        {
            return Math.Max(0, Count("SELECT MAX([Id]) FROM EllaLioEntries WHERE [Id] > @id AND " + TrackingRows, "GetLastTrackingActivityID", "@id", lastShownId));
        }

        /// <summary>
        /// True when the newest n tracking rows are all marked blocked (and there are n of them).
        /// </summary>
        public bool CheckIfTrackingBlockedForLastNRecords(int n)
        {
            bool blocked = false;
            try
            {
                if (n > 0)
                {
                    int seen = 0;
                    blocked = true;
                    using (SqlCeConnection connection = new SqlCeConnection(connectionString))
                    using (SqlCeCommand command = new SqlCeCommand("SELECT TOP (@n) [IsBlocked] FROM EllaLioEntries WHERE " + TrackingRows + " ORDER BY [Id] DESC", connection))
                    {
                        command.Parameters.AddWithValue("@n", n);
                        connection.Open();
                        using (SqlCeDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                seen++;
                                blocked &= !(reader[0] is DBNull) && Convert.ToBoolean(reader[0]);
                            }
                        }
                    }
                    blocked &= seen == n;
                }
            }
            catch (Exception ex)
            {
                GalveVel.ModelHelper.Helper.WriteLogEntries(ex, "CheckIfTrackingBlockedForLastNRecords");
                blocked = false;
            }
            return blocked;
        }

        /// <summary>
        /// One line per fingerprint change: its time and "Fingerprint Changed".
        /// </summary>
        public List<string> GetFGList()
        {
            List<string> list = new List<string>();
            foreach (EllaLioList row in Read(FingerprintRows, "GetFGList"))
            {
                list.Add(row.TrackedDateLong + " Fingerprint Changed");
            }
            return list;
        }

        /// <summary>
        /// The tracking rows.
        /// </summary>
        public List<EllaLioList> GetEllaLioList()
        {
            return Read(TrackingRows, "GetEllaLioList");
        }

        /// <summary>
        /// Every row, each marked as a tracking row or a fingerprint change.
        /// </summary>
        public List<AllActivityList> GetAllActivityList()
        {
            List<AllActivityList> list = new List<AllActivityList>();
            foreach (EllaLioList row in Read("1 = 1", "GetAllActivityList"))
            {
                list.Add(new AllActivityList
                {
                    TrackedDate = row.TrackedDate,
                    TrackedDateLong = row.TrackedDateLong,
                    SourceUrl = row.SourceUrl,
                    ParentUrl = row.ParentUrl,
                    ChildUrl = row.ChildUrl,
                    ParentString = row.ParentString,
                    ChildString = row.ChildString,
                    SourceShortUrl = row.SourceShortUrl,
                    ParentShortUrl = row.ParentShortUrl,
                    ChildShortUrl = row.ChildShortUrl,
                    IsParentvisible = row.IsParentvisible,
                    Istracking = !string.IsNullOrEmpty(row.ChildUrl),
                    IsFG = string.IsNullOrEmpty(row.ParentUrl) && string.IsNullOrEmpty(row.ChildUrl)
                });
            }
            return list;
        }

        /// <summary>
        /// The tracking rows as "time parent child" texts joined by "***", newest first; "" when
        /// there are none.
        /// </summary>
        public string Select()
        {
            StringBuilder builder = new StringBuilder();
            foreach (EllaLioList row in Read(TrackingRows, "Select"))
            {
                builder.Append(row.TrackedDateLong + " " + row.ParentUrl + " " + row.ChildUrl + "***");
            }
            return builder.ToString();
        }

        /// <summary>
        /// Stores the avatar picked for the row id.
        /// </summary>
        public void UpdateEllaLioEntries(int id, int avatarId)
        {
            Execute("UPDATE EllaLioEntries SET [AvatarId] = @value WHERE [Id] = @id", "UpdateEllaLioEntries", "@value", avatarId, id);
        }

        /// <summary>
        /// Stores the avatar name picked for the row id.
        /// </summary>
        public void UpdateEllaLioEntriesForAvatarName(int id, string name)
        {
            Execute("UPDATE EllaLioEntries SET [AvatarName] = @value WHERE [Id] = @id", "UpdateEllaLioEntriesForAvatarName", "@value", name, id);
        }

        private void Execute(string sql, string caller, string name = null, object value = null, int? id = null)
        {
            try
            {
                using (SqlCeConnection connection = new SqlCeConnection(connectionString))
                using (SqlCeCommand command = new SqlCeCommand(sql, connection))
                {
                    if (name != null)
                    {
                        command.Parameters.AddWithValue(name, value ?? DBNull.Value);
                    }
                    if (id.HasValue)
                    {
                        command.Parameters.AddWithValue("@id", id.Value);
                    }
                    connection.Open();
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                GalveVel.ModelHelper.Helper.WriteLogEntries(ex, caller);
            }
        }

        private int Count(string sql, string caller, string name, object value)
        {
            try
            {
                using (SqlCeConnection connection = new SqlCeConnection(connectionString))
                using (SqlCeCommand command = new SqlCeCommand(sql, connection))
                {
                    if (name != null)
                    {
                        command.Parameters.AddWithValue(name, value);
                    }
                    connection.Open();
                    object result = command.ExecuteScalar();
                    return result == null || result is DBNull ? 0 : Convert.ToInt32(result);
                }
            }
            catch (Exception ex)
            {
                GalveVel.ModelHelper.Helper.WriteLogEntries(ex, caller);
                return -1;
            }
        }

        private List<EllaLioList> Read(string where, string caller)
        {
            List<EllaLioList> list = new List<EllaLioList>();
            try
            {
                using (SqlCeConnection connection = new SqlCeConnection(connectionString))
                using (SqlCeCommand command = new SqlCeCommand("SELECT " + Columns + " FROM EllaLioEntries WHERE " + where + " ORDER BY [EllaLioEntryDate] DESC, [Id] DESC", connection))
                {
                    connection.Open();
                    using (SqlCeDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            DateTime date = Convert.ToDateTime(reader["EllaLioEntryDate"]);
                            string parent = Convert.ToString(reader["ParentURL"]);
                            string child = Convert.ToString(reader["ChildURL"]);
                            list.Add(new EllaLioList
                            {
                                Id = Convert.ToInt32(reader["Id"]),
                                TrackedDate = date,
                                TrackedDateLong = date.ToString("yyyy/MM/dd HH:mm:ss"),
                                SourceUrl = parent,
                                ParentUrl = parent,
                                ChildUrl = child,
                                ParentString = parent,
                                ChildString = child,
                                SourceShortUrl = ShortUrl(parent),
                                ParentShortUrl = ShortUrl(parent),
                                ChildShortUrl = ShortUrl(child),
                                IsParentvisible = !string.IsNullOrEmpty(parent),
                                TrackingScore = reader["TrackingScore"] is DBNull ? 0 : Convert.ToInt32(reader["TrackingScore"]),
                                TrackingCategory = Convert.ToString(reader["TrackingCategory"])
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GalveVel.ModelHelper.Helper.WriteLogEntries(ex, caller);
            }
            return list;
        }

        /// <summary>
        /// The host of an absolute URL, else the text as it is.
        /// </summary>
        private static string ShortUrl(string url)
        {
            Uri uri;
            return Uri.TryCreate(url, UriKind.Absolute, out uri) && !string.IsNullOrEmpty(uri.Host) ? uri.Host : url;
        }
    }
}

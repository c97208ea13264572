using System;
using System.Data.SQLite;
using System.IO;

namespace GalveVel.ModelHelper
{
    /// <summary>
    /// Chrome's autocomplete history: the form entries its Default profile keeps in "Web Data"
    /// (under the parent of TEMP, where ClearBrowsingHistory finds Chrome's other files).
    /// </summary>
    public class GoogleChrome
    {
        /// <summary>
        /// Clears the autocomplete history and returns how many entries it held; 0 when Chrome
        /// has none. When Chrome holds the file locked the error is logged and -1 returned.
        /// </summary>
        public int GetHistory()
        {
            try
            {
                string webData = Directory.GetParent(Environment.GetEnvironmentVariable("TEMP")).FullName + @"\Google\Chrome\User Data\Default\Web Data";
                if (!File.Exists(webData))
                    return 0;
                using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + webData))
                {
                    connection.Open();
                    int count;
                    using (SQLiteCommand command = new SQLiteCommand("SELECT COUNT(*) FROM autofill", connection))
                    {
                        count = Convert.ToInt32(command.ExecuteScalar());
                    }
                    using (SQLiteCommand command = new SQLiteCommand("DELETE FROM autofill", connection))
                    {
                        command.ExecuteNonQuery();
                    }
                    return count;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "GoogleChrome => GetHistory");
                return -1;
            }
        }
    }
}

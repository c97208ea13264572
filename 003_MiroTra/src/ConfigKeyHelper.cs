/*
 * Reads and writes key/value pairs in the CONFIG table of the SQL Server Compact database whose
 * connection string Helper builds on each read of connectionString. Select loads the whole table
 * into a DataSet, GetAppValue scans that DataSet for one key, and Insert and Update each run one
 * parameterized statement. Every query method puts a new connection into the shared conn field,
 * and ConnectionOpen and ConnectionClose act on whatever connection that field holds at the time.
 * Failures are logged through Helper.WriteLogEntries and turned into an empty result or false
 * instead of being thrown.
 */
using System;
using System.Linq;
using System.Data.SqlServerCe;
using System.Data;

namespace MiroTra
{
    class ConfigKeyHelper
    {
        //Declare Connection
        private SqlCeConnection conn = null;

        //Declare Property
        public string connectionString
        {
            get
            {
                // Rebuilt from the TEMP folder and the app settings on every read, not cached.
                return Helper.GetConnectionString();
            }
        }

        //SELECT ALL
        public DataSet Select()
        {
            DataSet ds = new DataSet();
            try
            {
                SqlCeDataAdapter da = new SqlCeDataAdapter();
                // The connection is not opened here; the adapter's Fill opens a closed connection
                // itself and closes it again when done.
                conn = new SqlCeConnection(connectionString);
                SqlCeCommand Cmd = conn.CreateCommand();
                Cmd.CommandText = "SELECT [Key], [Value] FROM CONFIG";

                da.SelectCommand = Cmd;
                da.Fill(ds, "CONFIG");
                da.Dispose();
                return ds;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "ConfigKeyHelper_Select");
                // On failure the DataSet may have no CONFIG table, so GetAppValue then reads a
                // null table, which throws into its own catch and is logged there.
                return ds;
            }
        }

        //Get App Values
        public string GetAppValue(string key)
        {
            string Key = string.Empty;
            string Value = string.Empty;
            try
            {
                DataSet ds = new DataSet();
                ds = this.Select();
                DataTable dt = ds.Tables["CONFIG"];
                // Value is cleared after each non-matching row, so a missing key returns an empty
                // string; a match breaks out before the clear runs. Example: rows (A,1),(B,2) with
                // key "B" give "2", and key "C" gives "".
                for (int j = 0; j <= dt.Rows.Count - 1; j++, Value = "")
                {
                    // The query names the column Key; DataRow lookup by name falls back to a
                    // case-insensitive match, so "KEY" finds it. The key comparison below is exact
                    // and case-sensitive, and the first matching row wins when a key repeats.
                    Key = dt.Rows[j]["KEY"].ToString();
                    if (key == Key)
                    {
                        Value = dt.Rows[j]["VALUE"].ToString();
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "ConfigKeyHelper_GetAppValue");
                Value = "";
            }
            return Value;
        }

        //INSERT
        public  bool Insert(string key, string value)
        {
            try
            {
                
                this.conn =  new SqlCeConnection(this.connectionString);
                this.ConnectionOpen();
                SqlCeCommand Cmd = conn.CreateCommand();
                Cmd.CommandText = "INSERT INTO" +
                                  " Config ([Key], [Value]) " +
                                  " VALUES (@key, @value)";
                Cmd.Parameters.AddWithValue("@key", key);
                Cmd.Parameters.AddWithValue("@value", value);
                int result = Cmd.ExecuteNonQuery();
                Cmd.Dispose();
                this.ConnectionClose();
                // True only when the insert wrote a row; any error ends in the catch, which
                // returns false.
                if (result > 0)
                    return true;
                else
                    return false;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "ConfigKeyHelper_Insert");
                return false;
            }
        }

        //UPDATE
        public bool Update(string key, string value)
        {
            try
            {
                
                this.conn =  new SqlCeConnection(this.connectionString);
                this.ConnectionOpen();
                SqlCeCommand Cmd = conn.CreateCommand();
                Cmd.CommandText = "UPDATE" + 
                                  " Config" +
                                  " SET [Value] = @value" +
                                  " where [Key] = @key";
                Cmd.Parameters.AddWithValue("@key", key);
                Cmd.Parameters.AddWithValue("@value", value);
                int result = Cmd.ExecuteNonQuery();
                Cmd.Dispose();
                this.ConnectionClose();
                // False both when no row has this key and when the update fails, so the result
                // alone cannot tell these apart; no row is created for a missing key.
                if (result > 0)
                    return true;
                else
                    return false;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "ConfigKeyHelper_Update");
                return false;
            }
        } 

        //Connection Open
        public void ConnectionOpen()
        {
            // Only a closed connection is opened, so a second call on an already open connection
            // does nothing.
            if (conn.State == System.Data.ConnectionState.Closed)
            {
                conn.Open();
            }
        }

        //Connection Close
        public void ConnectionClose()
        {
            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }
}

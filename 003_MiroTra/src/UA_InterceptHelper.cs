/*
 * Keeps one user agent record in the UA_Intercept table of the same SQL Server Compact database: a
 * user agent string, a plugins string and three flags. Insert acts as an upsert, calling Select to
 * learn whether any row exists and then either updating every row or adding the first one.
 * SelectData reads the first row back into a UA_Intercept object, the plain holder declared at the
 * end. Like the config helper, each method puts a new connection into the shared conn field and
 * logs failures instead of throwing, returning false or a default object.
 */
using System;
using System.Linq;
using System.Data.SqlServerCe;
using System.Data;

namespace MiroTra
{
    public class UA_InterceptHelper
    {
        //Declare Connection
        private SqlCeConnection conn = null;
        private ChromeInformation chromeInformation = new ChromeInformation();

        //Declare Property
        public string connectionString
        {
            get
            {
                // Built anew on every read; if it cannot be built, the process ends inside Helper.
                return Helper.GetConnectionString();
            }
        }

       

        //INSERT
        public bool Insert(string userAgent,string plugins,bool isRestore,bool isManual,bool isManualUA)
        {
            try
            {

                this.conn = new SqlCeConnection(this.connectionString);
                this.ConnectionOpen();
                int result;
                // Cmd is tied to the connection opened just above, before Select on the next line
                // puts its own connection into conn, so the statement below runs on this first
                // connection.
                SqlCeCommand Cmd = conn.CreateCommand();

                // Any existing row means update, otherwise insert, so after a successful call the
                // table holds at least one row carrying these values.
                if (Select())
                {
                     // The UPDATE has no WHERE clause and rewrites every row; because this method
                     // inserts only into an empty table, it normally keeps a single row.
                     Cmd.CommandText = "UPDATE " +
                                      " UA_Intercept" +
                                      " SET [UserAgent]=@UserAgent, [Plugins]=@Plugins,[IsRestore]=@IsRestore,[IsManual]=@IsManual,[IsManualUA]=@IsManualUA";
                   
                    Cmd.Parameters.AddWithValue("@UserAgent", userAgent);
                    Cmd.Parameters.AddWithValue("@Plugins", plugins);
                    Cmd.Parameters.AddWithValue("@IsRestore", isRestore);
                    Cmd.Parameters.AddWithValue("@IsManual", isManual);
                    Cmd.Parameters.AddWithValue("@IsManualUA", isManualUA);
                     result = Cmd.ExecuteNonQuery();
                }
                else
                {
                     Cmd.CommandText = "INSERT INTO UA_Intercept" +
                                      " ([UserAgent], [Plugins],[IsRestore],[IsManual],[IsManualUA]) " +
                                      " VALUES (@UserAgent, @Plugins,@IsRestore,@IsManual,@IsManualUA)";
                    
                    Cmd.Parameters.AddWithValue("@UserAgent", userAgent);
                    Cmd.Parameters.AddWithValue("@Plugins", plugins);
                    Cmd.Parameters.AddWithValue("@IsRestore", isRestore);
                    Cmd.Parameters.AddWithValue("@IsManual", isManual);
                    Cmd.Parameters.AddWithValue("@IsManualUA", isManualUA);
                    result = Cmd.ExecuteNonQuery();
                }

                
                Cmd.Dispose();
                this.ConnectionClose();
                // The count is rows updated or inserted, so an update that touches several rows
                // still returns true.
                if (result > 0)
                    return true;
                else
                    return false;
            }
            catch (Exception ex)
            {
                // The same tag is logged whether the update path or the insert path failed.
                Helper.WriteLogEntries(ex, "UA_InterceptHelper_Update");
                return false;
            }
        }

      

     
        //SELECT
        public bool Select()
        {
            try
            {
                this.conn = new SqlCeConnection(this.connectionString);
                this.ConnectionOpen();
                int result;
                SqlCeCommand Cmd = conn.CreateCommand();
                Cmd.CommandText = "SELECT *" +
                                  " from" +
                                  " UA_Intercept";
                SqlCeDataReader rdr = Cmd.ExecuteReader();
                // Only whether a first row exists is checked; no column is read.
                if (rdr.Read())
                {
                    result = 1;
                }
                else
                {
                    result = 0;
                }

                Cmd.Dispose();
                this.ConnectionClose();
                // True if the table has any row; false when it is empty and also when the query
                // fails, in which case Insert goes on to add a row.
                if (result > 0)
                    return true;
                else
                    return false;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "UA_InterceptHelper_Select");
                return false;
            }
        }


        /// <summary>
        /// Returns the first row's values, or empty strings and false flags when the table is
        /// empty. On a failure the same object is returned with only the fields set before the
        /// error: a null IsRestore makes Convert.ToBoolean throw after UA is set, so UA is filled
        /// while the rest keep the defaults of a new object.
        /// </summary>
        public UA_Intercept SelectData()
        {
            UA_Intercept uaIntercept = new UA_Intercept();
            try
            {
                this.conn = new SqlCeConnection(this.connectionString);
                this.ConnectionOpen();
                SqlCeCommand Cmd = conn.CreateCommand();
                Cmd.CommandText = "SELECT *" +
                                  " from" +
                                  " UA_Intercept";
                SqlCeDataReader rdr = Cmd.ExecuteReader();
                // With no ORDER BY, the row used is whichever the database returns first.
                if (rdr.Read())
                {
                    // Convert.ToString turns a null column value into an empty string.
                    uaIntercept.UA = Convert.ToString(rdr["UserAgent"]);
                    uaIntercept.IsRestore = Convert.ToBoolean(rdr["IsRestore"]);
                    uaIntercept.IsManual = Convert.ToBoolean(rdr["IsManual"]);
                    uaIntercept.Plugins = Convert.ToString(rdr["Plugins"]);
                    uaIntercept.IsManualUA = Convert.ToBoolean(rdr["IsManualUA"]);
                }
                else
                {
                    uaIntercept.UA = "";
                    uaIntercept.IsRestore = false;
                    uaIntercept.IsManual = false;
                    uaIntercept.Plugins = "";
                    uaIntercept.IsManualUA = false;
                }

                Cmd.Dispose();
                this.ConnectionClose();

                return uaIntercept;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "UA_InterceptHelper_SelectData");
                return uaIntercept;
            }
        }

        //Connection Open
        public void ConnectionOpen()
        {
            // Precondition: conn must already hold a connection, which every method here assigns
            // before calling this.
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

    /// <summary>
    /// Plain holder for one UA_Intercept row as read by SelectData; a new instance has null strings
    /// and false flags until they are set.
    /// </summary>
    public class UA_Intercept
    {
        private string _UA;
        private string _Plugins;
        private bool _IsRestore;
        private bool _IsManual;
        private bool _IsManualUA;

        

        public string UA
        {
            get
            {
                return _UA;
            }

            set
            {
                _UA = value;
            }
        }
        public string Plugins
        {
            get
            {
                return _Plugins;
            }

            set
            {
                _Plugins = value;
            }
        }
        public bool IsRestore
        {
            get
            {
                return _IsRestore;
            }

            set
            {
                _IsRestore = value;
            }
        }

        public bool IsManual
        {
            get
            {
                return _IsManual;
            }

            set
            {
                _IsManual = value;
            }
        }
        public bool IsManualUA
        {
            get
            {
                return _IsManualUA;
            }

            set
            {
                _IsManualUA = value;
            }
        }
    }
}

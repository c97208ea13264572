/*
 * Reads and writes a SQL Server Compact database: key/value settings in a CONFIG table,
 * per-browser rows in UA_Intercept, and columns added to an existing table at run time. Every
 * method opens its own connection from the connectionString property, runs its statements and
 * closes it, so no open connection is kept between calls. Errors are caught in each method,
 * written through Helper.WriteLogEntries, and turned into false, null, an empty string or an
 * unchanged argument. CreateFieldIfNotExists relies on isValidField to decide whether an ALTER is
 * needed, and GetAppValue and GetAppConfingItemValues both read through Select.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using GalveVel.ModelHelper;
using Priroto.EllaLio.Model;
using System.Security.Principal;

namespace Priroto.ModelHelper
{
    class ConfigKeyHelper
    {
        SqlCeConnection conn = null;
        /// <summary>
        /// Each access calls Helper.GetConnectionString again, so every method connects with
        /// whatever that call returns at that moment.
        /// </summary>
        public string connectionString { get { return Helper.GetConnectionString(); } }

        /// <summary>
        /// Seeds UA_Intercept with one default row per browser when it holds at most one row. A
        /// count of 0 or 1 clears the table and inserts three rows, while a count of 2 or more
        /// leaves it as it is; both cases return true.
        /// </summary>
        public Boolean ResetUAInterceptForBrowsers()
        {
            try
            {
                using (SqlCeConnection connection = new SqlCeConnection(connectionString))
                {
                    var count = 0;
                    using (SqlCeCommand CountCommand = new SqlCeCommand("SELECT COUNT(*) FROM UA_Intercept", connection))
                    {
                        // The same connection object serves every command here, so each block
                        // opens it and closes it again before the next block can call Open.
                        connection.Open();
                        count = (int)CountCommand.ExecuteScalar();
                        connection.Close();
                    }

                    // Only a table with 0 or 1 rows is reset. The delete and the three inserts run
                    // as separate statements with no transaction, so an exception partway leaves
                    // the rows written so far and returns false.
                    if (!(count > 1))
                    {
                        using (SqlCeCommand DeleteCommand = new SqlCeCommand("DELETE FROM UA_Intercept", connection))
                        {
                            connection.Open();
                            DeleteCommand.ExecuteNonQuery();
                            connection.Close();
                        }

                        // The three inserts differ only in BrowserFor: UserAgent and Plugins are
                        // empty, and all three flags are false.
                        using (SqlCeCommand command = new SqlCeCommand("INSERT INTO UA_Intercept ([UserAgent], [Plugins],[IsRestore], [IsManual],[IsManualUA], [BrowserFor]) VALUES (@userAgent, @plugins,@isRestore, @isManual,@isManualUA, @browserFor)", connection))
                        {
                            connection.Open();
                            command.Parameters.AddWithValue("@userAgent", string.Empty);
                            command.Parameters.AddWithValue("@plugins", string.Empty);
                            command.Parameters.AddWithValue("@isRestore", false);
                            command.Parameters.AddWithValue("@isManual", false);
                            command.Parameters.AddWithValue("@isManualUA", false);
                            // Stores the string form of the Browsers value in BrowserFor, the only
                            // column that tells the three seeded rows apart.
                            command.Parameters.AddWithValue("@browserFor", Convert.ToString(Browsers.IE));
                            command.ExecuteNonQuery();
                            connection.Close();
                        }

                        using (SqlCeCommand command = new SqlCeCommand("INSERT INTO UA_Intercept ([UserAgent], [Plugins],[IsRestore], [IsManual],[IsManualUA], [BrowserFor]) VALUES (@userAgent, @plugins,@isRestore, @isManual,@isManualUA, @browserFor)", connection))
                        {
                            connection.Open();
                            command.Parameters.AddWithValue("@userAgent", string.Empty);
                            command.Parameters.AddWithValue("@plugins", string.Empty);
                            command.Parameters.AddWithValue("@isRestore", false);
                            command.Parameters.AddWithValue("@isManual", false);
                            command.Parameters.AddWithValue("@isManualUA", false);
                            command.Parameters.AddWithValue("@browserFor", Convert.ToString(Browsers.FIREFOX));
                            command.ExecuteNonQuery();
                            connection.Close();
                        }
                        using (SqlCeCommand command = new SqlCeCommand("INSERT INTO UA_Intercept ([UserAgent], [Plugins],[IsRestore], [IsManual],[IsManualUA], [BrowserFor]) VALUES (@userAgent, @plugins,@isRestore, @isManual,@isManualUA, @browserFor)", connection))
                        {
                            connection.Open();
                            command.Parameters.AddWithValue("@userAgent", string.Empty);
                            command.Parameters.AddWithValue("@plugins", string.Empty);
                            command.Parameters.AddWithValue("@isRestore", false);
                            command.Parameters.AddWithValue("@isManual", false);
                            command.Parameters.AddWithValue("@isManualUA", false);
                            command.Parameters.AddWithValue("@browserFor", Convert.ToString(Browsers.GC));
                            command.ExecuteNonQuery();
                            connection.Close();
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "ResetUAInterceptForBrowsers", "Error");
                return false;
            }
        }

        /// <summary>
        /// Adds a column when isValidField reports that it is absent, and returns true both when
        /// the column was added and when it already existed. Because isValidField also returns
        /// false after a failed lookup, a failed check leads to an ALTER attempt, and an error from
        /// that ALTER returns false.
        /// </summary>
        public Boolean CreateFieldIfNotExists(string tableName, string columnName, string columnType, bool isNullable, string defaultValue)
        {
            try
            {
                var IsValidFiled = isValidField(tableName, columnName);
                if (!IsValidFiled)
                {
                    using (SqlCeConnection connection = new SqlCeConnection(connectionString))
                    {
                        connection.Open();
                        var AddColomn = string.Empty;
                        // Doubling "]" keeps a name inside its bracketed identifier; for example,
                        // a column named a]b becomes [a]]b]. columnType and defaultValue are
                        // placed into the statement as given, so callers pass them as ready SQL
                        // text.
                        var safeTableName = tableName.Replace("]", "]]");
                        var safeColumnName = columnName.Replace("]", "]]");
                        // A nullable column with no default gets a bare NULL clause. A nullable
                        // column with a default adds DEFAULT, and a NOT NULL column always adds
                        // DEFAULT with defaultValue.
                        if (isNullable)
                        {
                            if (String.IsNullOrEmpty(defaultValue))
                            {
                                AddColomn = "ALTER TABLE [" + safeTableName + "]" +
                                       "ADD [" + safeColumnName + "] " + columnType + " NULL";  
                            }else
                            {
                                AddColomn = "ALTER TABLE [" + safeTableName + "]" +
                                      "ADD [" + safeColumnName + "] " + columnType + " NULL DEFAULT " + defaultValue;
                            }
                        }
                        else
                        {
                            AddColomn = "ALTER TABLE [" + safeTableName + "]" +
                                       "ADD [" + safeColumnName + "] " + columnType + " NOT NULL DEFAULT " + defaultValue;
                        }

                        SqlCeCommand AlterCommand = new SqlCeCommand(AddColomn, connection);
                        AlterCommand.ExecuteNonQuery();
                        AlterCommand.Dispose();
                        connection.Close();
                    }
                    return true;
                }

                return true;

            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "CreateFieldIfNotExists", "Error");
                return false;
            }
        }

        /// <summary>
        /// Looks the column up in INFORMATION_SCHEMA.COLUMNS through parameters, so the names are
        /// passed as values and are not put into the SQL text.
        /// </summary>
        public Boolean isValidField(string tableName, string columnName)
        {
            try
            {

                string query = "SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = @tableName AND COLUMN_NAME = @columnName";

                using (SqlCeConnection connection = new SqlCeConnection(connectionString))
                {
                    connection.Open();

                    SqlCeCommand cmd = connection.CreateCommand();

                    cmd.CommandText = query;

                    // Both parameters are declared as NVarChar of size 128, which matches the
                    // length of the name columns in the schema view.
                    SqlCeParameter param1 = new SqlCeParameter("@tableName",
                                                                SqlDbType.NVarChar, 128);
                    param1.Value = tableName;
                    cmd.Parameters.Add(param1);

                    SqlCeParameter param2 = new SqlCeParameter("@columnName",
                                                    SqlDbType.NVarChar, 128);
                    param2.Value = columnName;
                    cmd.Parameters.Add(param2);


                    // ExecuteScalar returns null when no row matches. For an existing column the
                    // query yields 1, so the result is true; any other outcome, including an
                    // exception, yields false.
                    object result = cmd.ExecuteScalar();

                    cmd.Dispose();
                    connection.Close();

                    return result != null;
                   
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "isValidField", "Error");
                return false;
            }
        }



        /// <summary>
        /// Loads all Key and Value rows into a new DataSet under the table name "CONFIG", which
        /// GetAppValue and GetAppConfingItemValues look up by that name. It returns null on error.
        /// </summary>
        public DataSet Select()
        {
            try
            {
                DataSet _data = new DataSet();
                using (SqlCeDataAdapter _adapter = new SqlCeDataAdapter())
                {
                    using (SqlCeConnection _connection = new SqlCeConnection(connectionString))
                    {
                        SqlCeCommand _command = _connection.CreateCommand();
                        _command.CommandText = "SELECT [Key], [Value] FROM CONFIG";
                        _adapter.SelectCommand = _command;
                        // Fill opens the closed connection itself and closes it again after
                        // reading, so no explicit Open is needed here.
                        _adapter.Fill(_data, "CONFIG");
                        _adapter.Dispose();
                        return _data;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "ConfigKeyHelper => Select", "Error");
                return null;
            }
        }

        //GET VALUE-BY IT'S KEY
        public String GetAppValue(String key)
        {
            try
            {
                //GET CONFIG TABLE INTO DataSet USING CONFIGKEYHELPER
                String ReadedKEy = string.Empty;
                String GetedValue = string.Empty;
                DataSet ConfigKeyVal = new DataSet();
                // If Select returns null, the Tables lookup on the next line throws, and the catch
                // block logs it and returns an empty string.
                ConfigKeyVal = Select();
                DataTable ConfigSettings = ConfigKeyVal.Tables["CONFIG"];

                // Scans rows in order and stops at the first row whose key equals the argument
                // with a case-sensitive comparison. For example, with rows (Lang, en) and (Theme,
                // dark), "Theme" sets the value to "" at row 0 and then to "dark" at row 1. A key
                // that is not found returns "".
                for (int j = 0; j <= ConfigSettings.Rows.Count - 1; j++)
                {
                    // The "KEY" and "VALUE" column lookups find the Key and Value columns because
                    // DataTable falls back to a case-insensitive match when no column has that
                    // exact name.
                    ReadedKEy = ConfigSettings.Rows[j]["KEY"].ToString();
                    if (key == ReadedKEy)
                    {
                        GetedValue = ConfigSettings.Rows[j]["VALUE"].ToString();
                        break;
                    }
                    GetedValue = "";
                }

                return GetedValue;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "ConfigKeyHelper => GetAppValue", "Error");
                return "";
            }
        }

        //GET VALUE BASED ON IT'S KEY
        public void GetAppConfingItemValues(ref Dictionary<String, String> keyvalues)
        {
            // Uses only the keys of the passed dictionary and ignores its values. The caller's
            // variable is replaced by a new dictionary that holds just the keys found in CONFIG.
            // For example, input {A, B} with only A=1 stored gives {A: "1"}.
            try
            {
                //GET CONFIG TABLE INTO DataSet USING CONFIGKEYHELPER
                Dictionary<String, String> GetedKeyvals = new Dictionary<String, String>();
                DataSet ConfigKeyVal = new DataSet();

                ConfigKeyVal = Select();
                DataTable ConfigSettings = ConfigKeyVal.Tables["CONFIG"];

                // Input keys are already unique because they come from a dictionary, so the Add
                // call below cannot hit a duplicate, and the first matching row decides each
                // value.
                foreach (KeyValuePair<String, String> Keyval in keyvalues)
                {
                    string ReadedKEy = string.Empty;
                    for (int j = 0; j <= ConfigSettings.Rows.Count - 1; j++)
                    {
                        ReadedKEy = ConfigSettings.Rows[j]["KEY"].ToString();
                        if (Keyval.Key == ReadedKEy)
                        {
                            GetedKeyvals.Add(Keyval.Key, ConfigSettings.Rows[j]["VALUE"].ToString());
                            break;
                        }
                    }
                }
                // The assignment happens only after the whole loop succeeds, so after an exception
                // the caller still holds its original dictionary.
                keyvalues = GetedKeyvals;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "ConfigKeyHelper => GetAppConfingItemValues", "Error");
            }
        }

        /// <summary>
        /// Adds one setting row and returns true when the insert reports at least one affected row.
        /// Any error, such as one raised by a table constraint, is logged and returns false.
        /// </summary>
        public Boolean Insert(string key, string value)
        {
            try
            {
                using (SqlCeConnection connection = new SqlCeConnection(connectionString))
                {
                    connection.Open();
                    SqlCeCommand command = connection.CreateCommand();
                    command.CommandText = "INSERT INTO Config ([Key], [Value]) VALUES (@key, @value)";
                    command.Parameters.AddWithValue("@key", key);
                    command.Parameters.AddWithValue("@value", value);
                    int result = command.ExecuteNonQuery();
                    command.Dispose();
                    connection.Close();
                    if (result > 0)
                    {
                        return true;
                    }
                    else
                        return false;

                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "ConfigKeyHelper => Insert", "Error");
                return false;
            }
        }

        /// <summary>
        /// Changes the value of every row whose key matches and returns false when no row matches.
        /// This method never creates a missing key; Insert does that.
        /// </summary>
        public Boolean Update(string key, string value)
        {
            try
            {
                using (SqlCeConnection connection = new SqlCeConnection(connectionString))
                {
                    connection.Open();
                    SqlCeCommand command = connection.CreateCommand();
                    command.CommandText = "UPDATE Config SET [Value] = @value where [Key] = @key";
                    command.Parameters.AddWithValue("@key", key);
                    command.Parameters.AddWithValue("@value", value);
                    int result = command.ExecuteNonQuery();
                    command.Dispose();
                    connection.Close();
                    if (result > 0)
                    {
                        return true;
                    }
                    else
                        return false;

                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "ConfigKeyHelper => Update", "Error");
                return false;
            }
        }

    }
}

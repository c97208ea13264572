/*
 * Shared static helpers: one appends error entries to a text log, the other builds the database
 * connection string that the data helper classes read on every query. Both derive their folder
 * from the parent of the TEMP directory. The connection builder logs through the log writer before
 * ending the process, so the log writer works without the database.
 */
using System.Configuration;
using System.IO;
using System;
using System.Text;



namespace MiroTra
{
    public static class Helper
    {

        /// <summary>
        /// Each entry holds the time, the given function name, the exception message and the inner
        /// exception's text, closed by a dashed separator line. The folder and file are created on
        /// first use and later calls append to the file. Only the message of ex is written, not its
        /// stack trace.
        /// </summary>
        public static void WriteLogEntries(Exception ex, string FunctionName)
        {
            // The log goes under EllaLio\Log in the parent of the TEMP folder. A missing TEMP
            // variable throws here, before the try, into the caller.
            string EventLogFileFullPath = System.IO.Directory.GetParent(System.Environment.GetEnvironmentVariable("TEMP")).FullName  + @"\EllaLio\Log\ErrorLog.txt";
            // The same parent folder as the file path above without the file name, used to create
            // the folder when it is missing.
            string strJustDir = System.IO.Directory.GetParent(System.Environment.GetEnvironmentVariable("TEMP")).FullName + @"\EllaLio\Log";
            System.Text.StringBuilder objMsg = new System.Text.StringBuilder();
            try
            {
                objMsg.Append("Date -:" + System.DateTime.Now.ToString());
                objMsg.Append(System.Environment.NewLine);
                objMsg.Append("Function Name -:" + FunctionName);
                objMsg.Append(System.Environment.NewLine);
                objMsg.Append("Exception -:" + ex.Message);
                objMsg.Append(System.Environment.NewLine);
                // Convert.ToString of a null inner exception gives an empty string, so this line
                // is written even when there is no inner exception.
                objMsg.Append("Inner Exception -:" + Convert.ToString(ex.InnerException));
                objMsg.Append(System.Environment.NewLine);
                objMsg.Append("--------------------------------------------------------------");
                if (!System.IO.File.Exists(EventLogFileFullPath))
                {
                    if (!Directory.Exists(strJustDir))
                        System.IO.Directory.CreateDirectory(strJustDir);
                    // File.Create returns an open stream, which is disposed at once so the append
                    // below can open the file.
                    System.IO.File.Create(EventLogFileFullPath).Dispose();
                }
                System.IO.File.AppendAllText(EventLogFileFullPath, objMsg.ToString());
            }
            catch(Exception)
            {
                // If writing failed, a second block naming WriteLogEntries is appended to the same
                // builder after the first block, and the same write is tried once more; an error
                // here is not caught and reaches the caller.
                objMsg.Append("Date -:" + System.DateTime.Now.ToString());
                objMsg.Append(System.Environment.NewLine);
                objMsg.Append("Function Name -:WriteLogEntries");
                objMsg.Append(System.Environment.NewLine);
                objMsg.Append("Exception -:" + ex.Message);
                objMsg.Append(System.Environment.NewLine);
                objMsg.Append("Inner Exception -:" + Convert.ToString(ex.InnerException));
                objMsg.Append(System.Environment.NewLine);
                objMsg.Append("--------------------------------------------------------------");
                if (!System.IO.File.Exists(EventLogFileFullPath))
                {
                    if (!Directory.Exists(strJustDir))
                        System.IO.Directory.CreateDirectory(strJustDir);
                    System.IO.File.Create(EventLogFileFullPath).Dispose();
                }
                System.IO.File.AppendAllText(EventLogFileFullPath, objMsg.ToString());
            }
           
        }

        /// <summary>
        /// Returns the SQL Server Compact connection string for the EllaLio database. On failure it
        /// logs the error and ends the whole process.
        /// </summary>
        public static string  GetConnectionString()
        {
            string connectionString = string.Empty;
          
            try
            {

                string sDBPath = string.Empty; 

                // GetParent throws when TEMP is unset, which leads into the catch below and ends
                // the process.
                string directoryInfo = System.IO.Directory.GetParent(System.Environment.GetEnvironmentVariable("TEMP")).FullName;
                 
                // dbRelativePath is joined to ...\EllaLio as given, so it must begin with a
                // backslash. Example: "\db\x.sdf" gives "<parent of TEMP>\EllaLio\db\x.sdf".
                sDBPath = directoryInfo + @"\EllaLio" + Convert.ToString(ConfigurationManager.AppSettings["dbRelativePath"]);
              
                // A missing dbRelativePath setting adds nothing and raises no exception here, so
                // the data source becomes the EllaLio folder itself.
                connectionString = "Data Source=" + sDBPath + ";Persist Security Info=True;Password=<database-password>";
               
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "GetConnectionString");
                // The process ends here with exit code 0, so the return below is reached only when
                // the string was built.
                System.Environment.Exit(0);
            }
            return connectionString;
        }
    }
}

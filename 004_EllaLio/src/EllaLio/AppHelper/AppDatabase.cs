using System;
using System.Configuration;
using System.Data.SqlServerCe;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace EllaLio.AppHelper
{
    /// <summary>
    /// The shared database at the program's first start, as the installer made it before: one
    /// file that GalveVel's Helper finds through HKLM DBRelativePath and the 002/003 parts
    /// through the parent of TEMP + \EllaLio + appSettings dbRelativePath, created from the
    /// schema shipped beside the program (EllaLio.sql) when it is missing.
    /// </summary>
    public static class AppDatabase
    {
        /// <summary>
        /// The schema file shipped beside the program.
        /// </summary>
        private static string SchemaPath
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Database", "EllaLio.sql"); }
        }

        /// <summary>
        /// The file the 002/003 parts open: parent of TEMP + \EllaLio + appSettings dbRelativePath.
        /// </summary>
        private static string TempParentPath()
        {
            return Directory.GetParent(Environment.GetEnvironmentVariable("TEMP")).FullName + @"\EllaLio" + Convert.ToString(ConfigurationManager.AppSettings["dbRelativePath"]);
        }

        /// <summary>
        /// Writes HKLM DBRelativePath when it is missing, pointing at the 002/003 file, and creates
        /// the database at the registered path when that file is missing. Returns the path.
        /// </summary>
        public static string EnsureDatabase()
        {
            string path = string.Empty;
            try
            {
                path = GalveVel.ModelHelper.Helper.ReadRegistryKey("DBRelativePath")?.Trim('"');
                if (string.IsNullOrWhiteSpace(path))
                {
                    path = TempParentPath();
                    try
                    {
                        using (RegistryKey key = Registry.LocalMachine.CreateSubKey(GalveVel.ModelHelper.Constants.RegistryPath.UninstallEllaLioPath))
                        {
                            key.SetValue("DBRelativePath", path);
                        }
                    }
                    catch (Exception ex)
                    {
                        GalveVel.ModelHelper.Helper.WriteLogEntries(ex, "AppDatabase => EnsureDatabase - DBRelativePath");
                    }
                }

                if (!File.Exists(path))
                {
                    CreateDatabase(path, SchemaPath);
                }
            }
            catch (Exception ex)
            {
                GalveVel.ModelHelper.Helper.WriteLogEntries(ex, "AppDatabase => EnsureDatabase");
            }
            return path;
        }

        /// <summary>
        /// Creates the database file at path and runs the schema's statements (one per ';',
        /// comment lines dropped) in it.
        /// </summary>
        private static void CreateDatabase(string path, string schemaPath)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            string connectionString = "Data Source=" + path + ";Persist Security Info=True;Password=DB_PASSWORD_PLACEHOLDER";
            using (SqlCeEngine engine = new SqlCeEngine(connectionString))
            {
                engine.CreateDatabase();
            }

            string schema = Regex.Replace(File.ReadAllText(schemaPath), "^--.*$", string.Empty, RegexOptions.Multiline);
            using (SqlCeConnection connection = new SqlCeConnection(connectionString))
            {
                connection.Open();
                foreach (string statement in schema.Split(';'))
                {
                    if (statement.Trim().Length > 0)
                    {
                        using (SqlCeCommand command = new SqlCeCommand(statement, connection))
                        {
                            command.ExecuteNonQuery();
                        }
                    }
                }
            }
        }
    }
}

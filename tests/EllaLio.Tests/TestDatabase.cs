using System;
using System.Data.SqlServerCe;
using System.IO;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EllaLio.Tests
{
    /// <summary>
    /// Points TEMP at a fresh folder and creates the shared database there from the shipped
    /// schema, at the path the code builds from TEMP's parent and appSettings dbRelativePath.
    /// </summary>
    public static class TestDatabase
    {
        public static readonly string Root;

        static TestDatabase()
        {
            Root = Path.Combine(Path.GetTempPath(), "ellalio-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(Root, "Temp"));
            Environment.SetEnvironmentVariable("TEMP", Path.Combine(Root, "Temp"));
            // The program's first-start creation: HKLM DBRelativePath is set from TEMP's parent
            // (a value left by an earlier run is dropped first) and the schema is run in a new file.
            ForgetRegisteredDatabase();
            EllaLio.AppHelper.AppDatabase.EnsureDatabase();
        }

        /// <summary>
        /// Drops HKLM DBRelativePath, as on a machine where the program never started.
        /// </summary>
        public static void ForgetRegisteredDatabase()
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(GalveVel.ModelHelper.Constants.RegistryPath.UninstallEllaLioPath, true))
                {
                    key?.DeleteValue("DBRelativePath", false);
                }
            }
            catch (Exception)
            {
                // Not root: HKLM can't be written, the value was never set either.
            }
        }

        public static string LogFolder { get { return Path.Combine(Root, "EllaLio", "Log"); } }

        public static void Execute(string sql)
        {
            using (SqlCeConnection connection = new SqlCeConnection(MiroTra.Helper.GetConnectionString()))
            using (SqlCeCommand command = new SqlCeCommand(sql, connection))
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        public static object Scalar(string sql)
        {
            using (SqlCeConnection connection = new SqlCeConnection(MiroTra.Helper.GetConnectionString()))
            using (SqlCeCommand command = new SqlCeCommand(sql, connection))
            {
                connection.Open();
                return command.ExecuteScalar();
            }
        }
    }
}

using System;
using System.Data.SqlServerCe;
using System.IO;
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
            string connectionString = MiroTra.Helper.GetConnectionString();
            new SqlCeEngine(connectionString).CreateDatabase();
            string schema = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EllaLio.sql"));
            schema = System.Text.RegularExpressions.Regex.Replace(schema, "^--.*$", "", System.Text.RegularExpressions.RegexOptions.Multiline);
            foreach (string statement in schema.Split(';'))
            {
                if (statement.Trim().Length > 0)
                {
                    Execute(statement);
                }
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

using System;
using System.IO;
using EllaLio.AppHelper;
using Xunit;

namespace EllaLio.Tests
{
    /// <summary>
    /// The program's start (database at the first start) and the jobs of its helpers that hold
    /// no window.
    /// </summary>
    public class AppTests
    {
        [Fact]
        public void EnsureDatabase_CreatesTheSchemaOnceWhereAllPartsLook()
        {
            string fresh = Path.Combine(TestDatabase.Root, "Fresh");
            string sharedTemp = Environment.GetEnvironmentVariable("TEMP");
            Directory.CreateDirectory(Path.Combine(fresh, "Temp"));
            try
            {
                Environment.SetEnvironmentVariable("TEMP", Path.Combine(fresh, "Temp"));
                TestDatabase.ForgetRegisteredDatabase();

                string path = AppDatabase.EnsureDatabase();

                Assert.Equal(fresh + @"\EllaLio\EllaLio.sdf", path);
                Assert.True(File.Exists(path));
                Assert.StartsWith("Data Source=" + path + ";", GalveVel.ModelHelper.Helper.GetConnectionString());
                Assert.StartsWith("Data Source=" + path + ";", MiroTra.Helper.GetConnectionString());
                var config = new MiroTra.ConfigKeyHelper();
                Assert.True(config.Insert("FirstStart", "kept"));

                // A second start keeps the file and what it holds.
                AppDatabase.EnsureDatabase();
                Assert.Equal("kept", config.GetAppValue("FirstStart"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("TEMP", sharedTemp);
                TestDatabase.ForgetRegisteredDatabase();
                AppDatabase.EnsureDatabase();
            }
        }
    }
}

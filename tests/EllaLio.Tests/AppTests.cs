using System;
using System.IO;
using System.Linq;
using System.Threading;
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
                // The settings the screens only update are there from the first start.
                Assert.True(new Priroto.ModelHelper.ConfigKeyHelper().Update(GalveVel.ModelHelper.Constants.ConfigKey.UserEmail, "user@mail.test"));
                Assert.Equal("user@mail.test", config.GetAppValue("UserEmail"));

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

        private static string Pending()
        {
            return Convert.ToString(PrivacyCore.PrivacyCore.Instance.RegistryHelper.GetHKCUKeyValue("V2APIPending"));
        }

        // Returns the read that met the check: under Mono a read that meets another thread's
        // registry save reads nothing, so a second read may differ from the one that was checked.
        private static string WaitForPending(Func<string, bool> done)
        {
            string pending = Pending();
            for (int i = 0; i < 200 && !done(pending); i++)
            {
                Thread.Sleep(50);
                pending = Pending();
            }
            return pending;
        }

        [Fact]
        public void InstallCallout_QueuedWhileTheServerIsDown_SentByTheReplay()
        {
            var registry = PrivacyCore.PrivacyCore.Instance.RegistryHelper;
            registry.SaveHKCUKeyValue("V2APIPending", string.Empty);
            registry.SaveHKCUKeyValue("GUID", "TEST-GUID");
            registry.SaveHKCUKeyValue("LicenseType", "Free");

            // Nothing listens on the servers' loopback port yet.
            AppHelper.AppHelper.InstallEllaLioAPICallout_V2("install", null);
            string queued = WaitForPending(p => p.Length > 0);
            Assert.StartsWith("install-Free-", queued);
            Assert.EndsWith("~", queued);

            using (var server = new ServerStandInFixture())
            {
                // The replay, as Index.CheckV2PendingAPICalls runs it.
                string[] data = queued.TrimEnd('~').Split('-');
                AppHelper.AppHelper.InstallEllaLioAPICallout_V2(data[0], data[1], Convert.ToDouble(data[2]), true);

                Assert.Equal(string.Empty, WaitForPending(p => p.Length == 0));
                Assert.Contains("install GUID=TEST-GUID LicenseState=Free datetime=" + data[2], server.WaitForLine("reseller event"));
            }
        }

        [Fact]
        public void InstallCallout_QueuedWithNoneOrEmptyState_LeavesTheQueueAfterOneReplay()
        {
            var registry = PrivacyCore.PrivacyCore.Instance.RegistryHelper;
            registry.SaveHKCUKeyValue("GUID", "TEST-GUID");
            registry.SaveHKCUKeyValue("LicenseType", "Free");
            // Queued offline with the licence state NONE (sent as Basic) and with none at all.
            registry.SaveHKCUKeyValue("V2APIPending", "install-NONE-1797185035.50848~install--1797185036.5~");

            using (var server = new ServerStandInFixture())
            {
                // The replay, as Index.CheckV2PendingAPICalls runs it, one entry at a time.
                AppHelper.AppHelper.InstallEllaLioAPICallout_V2("install", "NONE", 1797185035.50848, true);
                Assert.Equal("install--1797185036.5~", WaitForPending(p => p.StartsWith("install--")));
                AppHelper.AppHelper.InstallEllaLioAPICallout_V2("install", string.Empty, 1797185036.5, true);
                Assert.Equal(string.Empty, WaitForPending(p => p.Length == 0));

                Assert.Contains("LicenseState=Basic datetime=1797185035.50848", server.WaitForLine("reseller event 1:"));
                Assert.Contains("LicenseState=Free datetime=1797185036.5", server.WaitForLine("reseller event 2:"));
            }
        }
    }
}

using System;
using Microsoft.Win32;
using Priroto.EllaLio.Helper;
using PrivacyCore.Helper;
using DWSEntriesHelper = Priroto.EllaLio.Helper.DWSEntriesHelper;
using Xunit;

namespace EllaLio.Tests
{
    /// <summary>
    /// GalveVel's helpers and Priroto.EllaLio's classes on the test database. GalveVel finds the
    /// database through HKLM ...\Uninstall\EllaLio DBRelativePath, so that value names the test
    /// file.
    /// </summary>
    public class GalveVelTests
    {
        public GalveVelTests()
        {
            Assert.NotNull(TestDatabase.Root);
            string dataSource = MiroTra.Helper.GetConnectionString().Split(';')[0].Substring("Data Source=".Length);
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(GalveVel.ModelHelper.Constants.RegistryPath.UninstallEllaLioPath))
            {
                key.SetValue("DBRelativePath", dataSource);
            }
        }

        [Fact]
        public void DWSEntriesHelper_DeleteBefore_KeepsNewerRows()
        {
            TestDatabase.Execute("DELETE FROM DWSScannedEmails");
            TestDatabase.Execute("DELETE FROM DWSEmailMonitoring");
            DWSEntriesHelper helper = new DWSEntriesHelper();
            DateTime cutoff = new DateTime(2026, 3, 1);
            helper.InsertScannedEmail("old@example.com", 2, cutoff.AddDays(-1).LocalToEpochNoNull(), "{\"count\":2}");
            helper.InsertScannedEmail("new@example.com", 0, cutoff.AddDays(1).LocalToEpochNoNull(), "{\"count\":0}");
            helper.InsertEmailMonitoring("old@example.com", "Verified", cutoff.AddSeconds(-1).LocalToEpochNoNull());
            helper.InsertEmailMonitoring("new@example.com", "Awaiting", cutoff.LocalToEpochNoNull());

            helper.DeleteRecordsOfScannedEmail(cutoff);
            helper.DeleteRecordsOfEmailMonitored(cutoff);

            Assert.Equal("new@example.com", TestDatabase.Scalar("SELECT [Email] FROM DWSScannedEmails"));
            Assert.Equal(1, Convert.ToInt32(TestDatabase.Scalar("SELECT COUNT(*) FROM DWSScannedEmails")));
            Assert.Equal("new@example.com", TestDatabase.Scalar("SELECT [Email] FROM DWSEmailMonitoring"));
            Assert.Equal(1, Convert.ToInt32(TestDatabase.Scalar("SELECT COUNT(*) FROM DWSEmailMonitoring")));
        }
    }
}

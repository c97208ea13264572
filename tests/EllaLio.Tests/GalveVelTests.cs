/*
 * Runs GalveVel and Priroto.EllaLio helpers against the shared test database and checks the rows,
 * registry values and files they leave behind. The constructor points the uninstall registry value
 * at the file the MiroTra helper already uses, so all helpers read and write one database. Each
 * test clears the tables it counts before inserting its own rows, and tests that change static
 * settings or create files put them back in finally blocks.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Priroto.EllaLio;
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
            // A null Root fails the test here, before anything is written to the registry.
            Assert.NotNull(TestDatabase.Root);
            // The first part of the connection string is "Data Source=<path>"; cutting off the key
            // leaves the path that goes into the registry.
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
            // Rows lie on each side of the cutoff: scanned emails one day before and after,
            // monitoring rows one second before and exactly at it. The asserts show only strictly
            // earlier rows are deleted, since the row stamped exactly at the cutoff stays.
            DateTime cutoff = new DateTime(2026, 3, 1);
            helper.InsertScannedEmail("old@example.com", 2, cutoff.AddDays(-1).LocalToEpochNoNull(), "{\"count\":2}");
            helper.InsertScannedEmail("new@example.com", 0, cutoff.AddDays(1).LocalToEpochNoNull(), "{\"count\":0}");
            helper.InsertEmailMonitoring("old@example.com", "Verified", cutoff.AddSeconds(-1).LocalToEpochNoNull());
            helper.InsertEmailMonitoring("new@example.com", "Awaiting", cutoff.LocalToEpochNoNull());

            helper.DeleteRecordsOfScannedEmail(cutoff);
            helper.DeleteRecordsOfEmailMonitored(cutoff);

            // Both tables were emptied first, so one remaining row with the newer address means
            // every older row went.
            Assert.Equal("new@example.com", TestDatabase.Scalar("SELECT [Email] FROM DWSScannedEmails"));
            Assert.Equal(1, Convert.ToInt32(TestDatabase.Scalar("SELECT COUNT(*) FROM DWSScannedEmails")));
            Assert.Equal("new@example.com", TestDatabase.Scalar("SELECT [Email] FROM DWSEmailMonitoring"));
            Assert.Equal(1, Convert.ToInt32(TestDatabase.Scalar("SELECT COUNT(*) FROM DWSEmailMonitoring")));
        }
        [Fact]
        public void ChromeProtection_BooksAFingerprintChange_AndRestoreMarksTheUserAgentRow()
        {
            TestDatabase.Execute("DELETE FROM EllaLioEntries");
            TestDatabase.Execute("DELETE FROM UA_Intercept");
            MiroTra.UA_InterceptHelper row = new MiroTra.UA_InterceptHelper();
            row.Insert("", "1,2,3", true, false, false);
            BrowserFingerprinting bfp = new BrowserFingerprinting();
            string extensionId = "galvetestextension";

            // Without the extension nothing changes and no change is booked.
            Assert.False(bfp.ObfuscateChromeFingerprint(extensionId));
            Assert.Empty(bfp.GetFingerprintChanges(10));

            // Creating the extension folder under the test root is what makes
            // IsChromeExtensionEnabled report true.
            Directory.CreateDirectory(Path.Combine(TestDatabase.Root, "Google", "Chrome", "User Data", "Default", "Extensions", extensionId));
            Assert.True(bfp.IsChromeExtensionEnabled(extensionId));
            Assert.True(bfp.ObfuscateChromeFingerprint(extensionId));
            Assert.NotEqual("", row.SelectData().UA);
            GalveVel.Models.ObfuscationDetails change = Assert.Single(bfp.GetFingerprintChanges(10));
            // A freshly booked change carries -1 as its avatar; none has been set for it yet.
            Assert.Equal(-1, change.AvatarId);

            // The avatar the reports pick for the change becomes the current tracking ID's.
            new Priroto.ModelHelper.EllaLioEntriesHelper().UpdateEllaLioEntries(change.Id, 7);
            Assert.Equal(7, new GalveVel.ModelHelper.EllaLioHelper().GetCurrentTrackingIDDetails().AvatarID);

            Assert.True(bfp.ChromeRestoreToDefault());
            Assert.Equal("", row.SelectData().UA);
            Assert.True(row.SelectData().IsRestore);
        }
        [Fact]
        public void TrackingCounters_CountTheFiltersRows_AndTheCurrentIdCountsSinceTheLatestChange()
        {
            TestDatabase.Execute("DELETE FROM EllaLioEntries");
            Priroto.ModelHelper.EllaLioEntriesHelper entries = new Priroto.ModelHelper.EllaLioEntriesHelper();
            // Four rows: one a year old, then three today at one, two and three seconds past
            // midnight, the middle one with empty URLs.
            entries.Insert(DateTime.Today.AddYears(-1), "http://page.test/", "http://tracker.test/old.js");
            entries.Insert(DateTime.Today.AddSeconds(1), "http://page.test/", "http://tracker.test/a.js");
            entries.Insert(DateTime.Today.AddSeconds(2), "", "");
            entries.Insert(DateTime.Today.AddSeconds(3), "http://page.test/", "http://tracker.test/b.js");

            GalveVel.ModelHelper.EllaLioHelper helper = new GalveVel.ModelHelper.EllaLioHelper();
            helper.ResetTrackingAttempt();
            GalveVel.Models.TrackingAttempt count = helper.GetTrackingAttemptCount();
            // Total 3 of 4 rows: the row with empty URLs is not counted. Today 2: a.js and b.js,
            // the year-old row falling out. Current ID 1: of the counted rows only b.js comes
            // after the row with empty URLs.
            Assert.Equal(3, count.TrackingAttemptsBlocked_Total);
            Assert.Equal(2, count.TrackingAttemptsBlocked_Today);
            Assert.Equal(1, helper.GetCurrentTrackingIDDetails().CurrentIdTrackers);
        }

        [Fact]
        public void VpnDisconnect_RemovesTheCertificateTheViewStartsOpenVpnWith()
        {
            // The certificate sits at openvpn/x86/ellalio.ovpn under the working directory; the
            // finally block removes the whole openvpn folder whatever DisconnectVPN leaves.
            string folder = Path.Combine(Directory.GetCurrentDirectory(), "openvpn");
            string cert = Path.Combine(folder, "x86", "ellalio.ovpn");
            Directory.CreateDirectory(Path.GetDirectoryName(cert));
            File.WriteAllText(cert, "client");
            try
            {
                new GalveVel.ViewModels.EncryptedBrowsingViewModel().DisconnectVPN();
                Assert.False(File.Exists(cert));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ReportsAvatar_AvoidsTheMostRecentAvatars()
        {
            GalveVel.ViewModels.ReportsViewModel reports = new GalveVel.ViewModels.ReportsViewModel();
            System.Collections.Generic.List<GalveVel.Models.ObfuscationDetails> changes = new System.Collections.Generic.List<GalveVel.Models.ObfuscationDetails>();
            // Newest first, as the fingerprint changes come: avatars 1 to 5 are the latest five,
            // avatar 6 the oldest.
            for (int i = 1; i <= 6; i++)
            {
                changes.Add(new GalveVel.Models.ObfuscationDetails { AvatarId = i, ObfuscatedDateTime = DateTime.Now.AddHours(-i) });
            }
            // MinAvatarID and MaxAvatarID are shared static settings, so their values are saved
            // here and put back in the finally block for the other tests.
            int min = GalveVel.ModelHelper.Constants.AppSettingsConfig.MinAvatarID, max = GalveVel.ModelHelper.Constants.AppSettingsConfig.MaxAvatarID;
            try
            {
                GalveVel.ModelHelper.Constants.AppSettingsConfig.MinAvatarID = 1;
                GalveVel.ModelHelper.Constants.AppSettingsConfig.MaxAvatarID = 6;
                // With the range narrowed to 1 to 6 and avatars 1 to 5 the latest five, 6 is the
                // only choice left, which makes the random pick checkable.
                Assert.Equal(6, reports.GetRandomAvatarId(changes));
            }
            finally
            {
                GalveVel.ModelHelper.Constants.AppSettingsConfig.MinAvatarID = min;
                GalveVel.ModelHelper.Constants.AppSettingsConfig.MaxAvatarID = max;
            }
        }
    }
}

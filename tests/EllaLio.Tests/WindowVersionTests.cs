/*
 * Checks the window version's helpers against the shared SQL CE database and the current user's
 * environment and registry. The constructor empties EllaLioEntries, and since xUnit builds a new
 * instance for each test, every test starts from an empty table. Rows inserted with empty page and
 * child URLs are counted as fingerprint rows, and rows with URLs are counted as tracking rows. The
 * Firefox test points XDG_CONFIG_HOME into the test root so that ApplicationData resolves there,
 * then restores it. The IE test writes and removes values under the helper's post-platform key in
 * HKCU.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Xunit;

namespace EllaLio.Tests
{
    /// <summary>
    /// The window version's helpers: tracking and fingerprint rows, Firefox's profile, IE's user
    /// agent.
    /// </summary>
    public class WindowVersionTests
    {
        public WindowVersionTests()
        {
            // Each test's counts assume an empty table.
            TestDatabase.Execute("DELETE FROM EllaLioEntries");
        }

        [Fact]
        public void EllaLioEntriesHelper_ListsAndCountsTrackingAndFingerprintRows()
        {
            var helper = new Priroto.ModelHelper.EllaLioEntriesHelper();
            DateTime now = DateTime.Now;
            // The two tracking rows are one minute apart, and the two empty-URL rows below form
            // the fingerprint set.
            helper.Insert(now.AddMinutes(-2), "http://page.test/", "http://tracker.test/a.js");
            helper.Insert(now.AddMinutes(-1), "http://page.test/", "http://tracker.test/b.js");
            helper.Insert(now, "", "");
            helper.Insert(now, "", "");

            Assert.Equal(2, helper.GetTrackingCount());
            Assert.Equal(2, helper.GetFGList().Count);
            var tracking = helper.GetEllaLioList();
            // The list is newest first: b.js was inserted a minute after a.js.
            Assert.Equal(new[] { "http://tracker.test/b.js", "http://tracker.test/a.js" }, tracking.Select(t => t.ChildUrl));
            // The short URL is the host part of the child URL.
            Assert.Equal("tracker.test", tracking[0].ChildShortUrl);
            var all = helper.GetAllActivityList();
            // The full list is expected with both fingerprint rows before both tracking rows.
            Assert.Equal(new[] { false, false, true, true }, all.Select(a => a.Istracking));
            Assert.Equal(new[] { true, true, false, false }, all.Select(a => a.IsFG));
            // Select joins rows with "***", and for these four rows it yields two non-empty
            // pieces.
            Assert.Equal(2, helper.Select().Split(new[] { "***" }, StringSplitOptions.RemoveEmptyEntries).Length);

            // tracking[1] is the older a.js row. One tracking row is newer, and its id is the last
            // one. Asking from the newest id gives 0 for the last id.
            int firstId = tracking[1].Id;
            Assert.Equal(1, helper.GetLatestTrackingActivityCount(firstId));
            Assert.Equal(tracking[0].Id, helper.GetLastTrackingActivityID(firstId));
            Assert.Equal(0, helper.GetLastTrackingActivityID(tracking[0].Id));
        }

        [Fact]
        public void EllaLioEntriesHelper_TrackingIsBlockedOnlyWhenEachOfTheLastNRowsIs()
        {
            var helper = new Priroto.ModelHelper.EllaLioEntriesHelper();
            helper.Insert(DateTime.Now, "http://page.test/", "http://tracker.test/a.js");
            helper.Insert(DateTime.Now, "http://page.test/", "http://tracker.test/b.js");
            // Only the newer b.js row is marked blocked.
            TestDatabase.Execute("UPDATE EllaLioEntries SET IsBlocked = 1 WHERE ChildURL LIKE '%b.js'");

            // With N = 1, only b.js is checked, so the result is true. N = 2 takes in the
            // unblocked a.js, so it is false. N = 3 asks for more rows than exist and is also
            // false.
            Assert.True(helper.CheckIfTrackingBlockedForLastNRecords(1));
            Assert.False(helper.CheckIfTrackingBlockedForLastNRecords(2));
            Assert.False(helper.CheckIfTrackingBlockedForLastNRecords(3));
        }

        [Fact]
        public void EllaLioEntriesHelper_DeletesByKindAndAge()
        {
            var helper = new Priroto.ModelHelper.EllaLioEntriesHelper();
            // Eight days old, so the previous-week delete removes it and leaves one tracking row.
            helper.Insert(DateTime.Now.AddDays(-8), "http://page.test/", "http://tracker.test/old.js");
            helper.Insert(DateTime.Now, "http://page.test/", "http://tracker.test/a.js");
            helper.Insert(DateTime.Now, "", "");

            helper.DeleteEntriesOfPrevWeek();
            Assert.Equal(1, helper.GetTrackingCount());
            // Each delete removes only its own kind: the fingerprint delete leaves the tracking
            // count at 1, the tracking delete then clears that, and Delete empties whatever rows
            // are left.
            helper.DeleteDG();
            Assert.Empty(helper.GetFGList());
            Assert.Equal(1, helper.GetTrackingCount());
            helper.DeleteTracking();
            Assert.Equal(0, helper.GetTrackingCount());
            helper.Insert(DateTime.Now, "", "");
            helper.Delete();
            Assert.Empty(helper.GetAllActivityList());
        }

        [Fact]
        public void FFHelper_ReadsTheDefaultProfileFromProfilesIni()
        {
            // The earlier value is restored in finally so that later code sees the real
            // configuration folder.
            string previous = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            string appData = Path.Combine(TestDatabase.Root, "AppData");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", appData);
            try
            {
                string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Mozilla", "firefox");
                Directory.CreateDirectory(folder);
                // Profile1 comes first, but Default=1 is on Profile0. The expected result is
                // Profile0's path exactly as written, relative and with forward slashes.
                File.WriteAllText(Path.Combine(folder, "profiles.ini"),
                    "[General]\nStartWithLastProfile=1\n\n[Profile1]\nName=work\nIsRelative=1\nPath=Profiles/w0rk.work\n\n[Profile0]\nName=default\nIsRelative=1\nPath=Profiles/abc123.default\nDefault=1\n");

                Assert.Equal("Profiles/abc123.default", new GalveVel.ModelHelper.FFHelper().ReadFirefoxProfile());
                File.Delete(Path.Combine(folder, "profiles.ini"));
                // A missing profiles.ini gives an empty string, not an exception.
                Assert.Equal("", new GalveVel.ModelHelper.FFHelper().ReadFirefoxProfile());
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", previous);
            }
        }

        [Fact]
        public void IEHelper_WritesOneUserAgentTokenAndRemovesIt()
        {
            var helper = new GalveVel.ModelHelper.IEHelper();
            helper.ChangeUserAgentIE();
            // A second call must not add another value, because Single below requires exactly one.
            helper.ChangeUserAgentIE();
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(GalveVel.ModelHelper.IEHelper.PostPlatformKey))
            {
                string name = Assert.Single(key.GetValueNames());
                // The name is eight letters or digits, " - ", then one or two digits, and its
                // value is "IEAK".
                Assert.Matches(@"^[A-Za-z0-9]{8} - \d{1,2}$", name);
                Assert.Equal("IEAK", key.GetValue(name));
            }

            // The values are deleted but the key stays, since OpenSubKey below is expected to
            // return it with no value names.
            helper.deleteAllUseragentsForIE();
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(GalveVel.ModelHelper.IEHelper.PostPlatformKey))
            {
                Assert.Empty(key.GetValueNames());
            }
        }
    }
}

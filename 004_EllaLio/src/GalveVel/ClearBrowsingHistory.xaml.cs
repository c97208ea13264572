/*
 * Deletes browsing data for one browser, chosen by a numeric ID when the window is created,
 * limited to the categories picked with eight checkboxes. Button_Click dispatches on browserID to
 * one Delete method per browser. Each Delete method first calls IsBrowserOpen, which can offer to
 * end the browser's processes, and clears only when the browser is not running or the user agrees.
 * The methods then walk fixed paths built from the TEMP parent, local application data and roaming
 * folders, removing files through DeleteFolderAndFile. Cookie data goes through
 * DeleteFolderAndFileIE or the SQLite cookie routines, which keep entries matching lines of a
 * whitelist file that the constructor makes sure exists. Cookie clears also raise a registry
 * counter and store a timestamp, all on the UI thread, with failures logged instead of thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalveVel.ModelHelper;
using System.Windows.Forms;
using Priroto.ModelHelper;
using Microsoft.Win32;
using System.Data.SQLite;
using System.Diagnostics;

namespace GalveVel
{
    /// <summary>
    /// Interaction logic for ClearBrowsingHistory.xaml
    /// </summary>
    public partial class ClearBrowsingHistory : Window
    {
        /// <summary>
        /// Supplies the profile path that DeleteForMozila splits on '/' to find the profile folder
        /// name; only that method uses it.
        /// </summary>
        FFHelper ffHelper = new FFHelper();
        /// <summary>
        /// Selects which Delete method Button_Click runs: 1 to 5 map to DeleteForIE,
        /// DeleteForChrome, DeleteForMozila, DeleteForEdge and DeleteForOpera. The same numbers
        /// select the branch in IsBrowserOpen. Any other value clears nothing but still switches
        /// the window to its cleared state.
        /// </summary>
        int browserID = 0;
        /// <summary>
        /// Each Delete method that clears cookies uses this to store the current local time, as a
        /// string, under the key CookiesLastCleared.
        /// </summary>
        ConfigKeyHelper configKeyHelper = new ConfigKeyHelper();
        /// <summary>
        /// The browser ID is only stored here. Nothing is deleted until the clear button runs
        /// Button_Click, so the window can be opened for any ID without side effects beyond the
        /// whitelist check.
        /// </summary>
        public ClearBrowsingHistory(int BrowserId)
        {
            // Must run before any checkbox or named element is touched, because
            // InitializeComponent creates the fields that every handler and Delete method reads.
            InitializeComponent();
            // Insert code required on object creation below this point.
            CheckCookieWhielist();
            browserID = BrowserId;
        }
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the user move the window by dragging wherever this handler is attached.
            // DragMove needs the left button to be down, which this event guarantees.
            DragMove();
        }
        /// <summary>
        /// This function is used to kill the Process.
        /// </summary>
        /// <param name="ProcessName"></param>
        private static void KillProcess(string ProcessName)
        {
            try
            {
                // Lowercasing the argument here, and each process name below, makes the prefix
                // test case-insensitive.
                ProcessName = ProcessName.ToLower();
                foreach (var m in Process.GetProcesses())
                {

                    if (m.ProcessName.ToLower().StartsWith(ProcessName))
                        m.Kill();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "KillProcess");
            }
        }
        /// <summary>
        /// This function is used to check id the IE is running in the system.
        /// </summary>
        /// <returns></returns>
        public bool IsIERunning()
        {
            try
            {
                string ProcessName = "iexplorer.exe";
                ProcessName.ToLower();
                bool isIExplorer = false;
                // The loop keeps going after a match, so the result only says whether at least one
                // name matched, not how many.
                foreach (var m in Process.GetProcesses())
                {

                    if (m.ProcessName.ToLower().StartsWith(ProcessName))
                        isIExplorer = true;
                }
                return isIExplorer;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "IsIERunning");
                return false;
            }
        }
        /// <summary>
        /// This function is used to delete the file or all the folder and files.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="IsFolder"></param>
        public void DeleteFolderAndFile(string path, bool IsFolder)
        {
            try
            {
                if (IsFolder)
                {
                    // DirectoryInfo does not check that the folder exists; the check happens when
                    // ClearFolder calls GetFiles, which throws for a missing folder into the catch
                    // below.
                    ClearFolder(new DirectoryInfo(path));
                }
                else
                {
                    // File.Delete does nothing when the file is absent, so a missing single path
                    // costs nothing. A path that names a directory throws, and the error is
                    // logged.
                    File.Delete(path);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "DeleteFolderAndFile");
            }
        }
        /// <summary>
        /// This function is used to delete the file or all the folders and filies for IE.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="IsFolder"></param>
        public void DeleteFolderAndFileIE(string path, bool IsFolder)
        {
            try
            {
                if (IsFolder)
                {
                    // The Delete methods pass cookie folders through this branch so that
                    // whitelisted cookie files survive the clear.
                    ClearFolderIE(new DirectoryInfo(path));
                }
                else
                {
                    File.Delete(path);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "DeleteFolderAndFileIE");
            }
        }
        /// <summary>
        /// This is recursive function to to delete the files and folders
        /// </summary>
        /// <param name="folder"></param>
        private void ClearFolder(DirectoryInfo folder)
        {
            bool rslt = true;
            // GetFiles takes a snapshot of the folder's files at this moment; files created during
            // the loop are not included.
            foreach (FileInfo file in folder.GetFiles())
            {
                try
                {
                    // The try is per file, so one failure does not stop the remaining deletions in
                    // this folder.
                    file.Delete();
                }
                catch (Exception ex)
                {
                    Helper.WriteLogEntries(ex, "ClearFolder");
                }

            }
            // Subfolders are handled only after the files of the current folder. The recursion
            // goes as deep as the tree.
            foreach (DirectoryInfo subfolder in folder.GetDirectories())
            {
                ClearFolder(subfolder);
            }
        }
        /// <summary>
        /// This is recursive function to to remove cookies from the folders and files to IE whitelist
        /// </summary>
        /// <param name="folder"></param>
        private void ClearFolderIE(DirectoryInfo folder)
        {
            // Takes the parent of TEMP: if TEMP were X\Local\Temp, this gives X\Local, under which
            // the whitelist path is built. The file is read again at every folder level of the
            // recursion, so edits made during a run can take effect partway through.
            string tempFile = Directory.GetParent(Environment.GetEnvironmentVariable("TEMP")).FullName;
            string[] lines = File.ReadAllLines(tempFile + "\\Ellalio\\EllaLioFiles\\CookieWhitelist.txt").ToArray();
            bool rslt = true;
            foreach (FileInfo file in folder.GetFiles())
            {
                // Reading the whole file as text lets a whitelist entry match anywhere inside it.
                // A read failure is not caught per file and ends the walk of this tree.
                string FileContents = File.ReadAllText(file.FullName.ToString());
                // Passing the Contains method group tests each whitelist line as an ordinal,
                // case-sensitive substring of FileContents. Any single match keeps the file.
                bool haswhitelist = lines.Any(FileContents.Contains);
                if (!haswhitelist)
                {
                    try
                    {
                        // Only files without a whitelist match reach this delete, and a failure
                        // here is logged per file without stopping the loop.
                        file.Delete();
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteLogEntries(ex, "ClearFolderIE");
                    }
                }

            }
            foreach (DirectoryInfo subfolder in folder.GetDirectories())
            {
                // The whitelist check is repeated in every subfolder, so kept files can sit at any
                // depth.
                ClearFolderIE(subfolder);
            }
        }
        /// <summary>
        /// This function is used to open message box if the browser is open
        /// </summary>
        /// <param name="browserId"></param>
        /// <returns></returns>
        public bool IsBrowserOpen(int browserId)
        {
            try
            {
                // Starts as true, so a browser that is not running lets the clear go ahead without
                // a prompt.
                bool rslt = true;
                // Each branch below checks whether a bare executable name, such as chrome.exe, is
                // in this set; its contents decide whether the prompt appears.
                HashSet<string> runningProcessFilePaths = ProcessFileNameFinderClass.GetAllRunningProcessFilePaths();
                Message alertMsg = new Message();
                alertMsg.Owner = this;
                // Only the alert icon and the Yes and Cancel buttons stay visible, giving the user
                // a two-way choice.
                alertMsg.ErrorIcon.Visibility = Visibility.Collapsed;
                alertMsg.AlertIcon.Visibility = Visibility.Visible;
                alertMsg.InfoIcon.Visibility = Visibility.Collapsed;
                alertMsg.btnCancel.Visibility = Visibility.Visible;
                alertMsg.btnNo.Visibility = Visibility.Collapsed;
                alertMsg.btnOK.Visibility = Visibility.Collapsed;
                alertMsg.btnSubmit.Visibility = Visibility.Collapsed;
                alertMsg.btnYes.Visibility = Visibility.Visible;
                // Separate ifs are used instead of else-if. Only one can equal browserId, so at
                // most one prompt appears per call.
                if (browserId == 1)
                {
                    if (runningProcessFilePaths.Contains("iexplore.exe"))
                    {
                        alertMsg.MessageText.Text = "Internet Explorer needs to be closed to clear properly.\nDo you want EllaLio to close Internet Explorer?";
                        alertMsg.MessageTitle.Text = "ALERT";
                        // ShowDialog returns a nullable bool. A null result makes this cast throw,
                        // which lands in the catch below and returns false, so the clear is
                        // skipped.
                        rslt = (bool)alertMsg.ShowDialog();
                        if (rslt == true)
                        {
                            try
                            {
                                // Passes the name without an extension, because KillProcess
                                // compares by prefix against process names.
                                KillProcess("iexplore");
                            }
                            catch
                            {
                            }
                            // Gives the ended processes three seconds to release their files
                            // before the caller starts deleting. The UI thread is blocked during
                            // the wait.
                            System.Threading.Thread.Sleep(3000);
                        }
                    }
                }
                if (browserId == 2)
                {
                    if (runningProcessFilePaths.Contains("chrome.exe"))
                    {
                        alertMsg.MessageText.Text = "Chrome needs to be closed to clear properly.\nDo you want EllaLio to close Chrome?";
                        alertMsg.MessageTitle.Text = "ALERT";
                        // The answer overwrites the initial true, so declining here is what makes
                        // the caller skip its deletions.
                        rslt = (bool)alertMsg.ShowDialog();
                        if (rslt == true)
                        {
                            try
                            {
                                KillProcess("chrome");
                            }
                            catch
                            {
                            }
                            System.Threading.Thread.Sleep(3000);
                        }
                    }
                }
                if (browserId == 3)
                {
                    if (runningProcessFilePaths.Contains("firefox.exe"))
                    {
                        alertMsg.MessageText.Text = "Firefox needs to be closed to clear properly.\nDo you want EllaLio to close Firefox?";
                        alertMsg.MessageTitle.Text = "ALERT";
                        rslt = (bool)alertMsg.ShowDialog();
                        if (rslt == true)
                        {
                            try
                            {
                                // The mixed case is fine here because KillProcess lowercases its
                                // argument before comparing.
                                KillProcess("FireFox");
                            }
                            catch
                            {
                            }
                            System.Threading.Thread.Sleep(3000);
                        }
                    }
                }
                if (browserId == 4)
                {
                    if (runningProcessFilePaths.Contains("MicrosoftEdge.exe"))
                    {
                        alertMsg.MessageText.Text = "Edge needs to be closed to clear properly.\nDo you want EllaLio to close Edge?";
                        alertMsg.MessageTitle.Text = "ALERT";
                        rslt = (bool)alertMsg.ShowDialog();
                        if (rslt == true)
                        {
                            try
                            {
                                KillProcess("MicrosoftEdge");
                            }
                            catch
                            {
                            }
                            System.Threading.Thread.Sleep(3000);
                        }
                    }
                }
                if (browserId == 5)
                {
                    if (runningProcessFilePaths.Contains("opera.exe"))
                    {
                        alertMsg.MessageText.Text = "Opera needs to be closed to clear properly.\nDo you want EllaLio to close Opera?";
                        alertMsg.MessageTitle.Text = "ALERT";
                        rslt = (bool)alertMsg.ShowDialog();
                        if (rslt == true)
                        {
                            try
                            {
                                KillProcess("opera");
                            }
                            catch
                            {
                            }
                            System.Threading.Thread.Sleep(3000);
                        }
                    }
                }
                // True if no prompt was shown or the user agreed; false if the user declined.
                return rslt;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "IsBrowserOpen");
                // Returning false on error makes the caller skip clearing rather than delete files
                // of a browser that may still be running.
                return false;
            }
        }
        /// <summary>
        /// This method is used to clear the Browsing History in Internet Explorer.
        /// </summary>
        public void DeleteForIE()
        {
            try
            {
                // The whole body depends on this call: if the user declines to close the browser,
                // nothing below runs.
                if (IsBrowserOpen(1))
                {
                    // With TEMP at X\Local\Temp this is X\Local. Its own parent, X, plus \Roaming
                    // reaches the roaming folder used by several paths below.
                    string strAppDataPath = Directory.GetParent(Environment.GetEnvironmentVariable("TEMP")).FullName;
                    string directory = strAppDataPath + @"\Microsoft\Windows\History\desktop.ini";
                    Process proc;
                    // Each box is tested against true, so an unchecked or indeterminate box skips
                    // its group.
                    if (chkTempInternetFile.IsChecked == true)
                    {
                        directory = strAppDataPath + @"\Microsoft\Windows\Temporary Internet Files";
                        DeleteFolderAndFile(directory, true);
                        // The parent of the local folder plus \Roaming gives the roaming Recent
                        // folder, as in the example above.
                        directory = Directory.GetParent(strAppDataPath).FullName + @"\Roaming\Microsoft\Recent";
                        DeleteFolderAndFile(directory, true);

                        // Clearing TEMP files
                        proc = System.Diagnostics.Process.Start("rundll32.exe", @"InetCpl.cpl,ClearMyTracksByProcess 8");
                        // WaitForExit blocks until rundll32 finishes, so its work ends before the
                        // next group touches the same folders. The numeric argument is passed
                        // through unchanged.
                        proc.WaitForExit();
                    }
                    // The cookie group deletes files under the whitelist, runs the tracks-clearing
                    // entry point, then records the timestamp.
                    if (chkHttpCookie.IsChecked == true)
                    {
                        // Cookie folders go through the whitelist-aware path, so cookie files that
                        // mention a whitelisted entry survive. If the special Cookies folder and
                        // the roaming Cookies folder are the same place, the second call finds
                        // only kept files.
                        DeleteFolderAndFileIE(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Cookies), true);
                        directory = Directory.GetParent(strAppDataPath).FullName + @"\Roaming\Microsoft\Windows\Cookies";
                        DeleteFolderAndFileIE(directory, true);

                        // Clearing Cookies files
                        proc = System.Diagnostics.Process.Start("rundll32.exe", @"InetCpl.cpl,ClearMyTracksByProcess 2");
                        proc.WaitForExit();

                        // The timestamp is recorded only in this cookie branch, after the
                        // whitelist pass and the tracks-clearing run have both finished.
                        configKeyHelper.Update("CookiesLastCleared", DateTime.Now.ToString());
                    }
                    // The cache group empties the special InternetCache folder, several local
                    // cache trees and the certificate URL cache under the local Microsoft folder.
                    if (chkBrowserCache.IsChecked == true)
                    {
                        DeleteFolderAndFile(System.Environment.GetFolderPath(System.Environment.SpecialFolder.InternetCache), true);
                        directory = strAppDataPath + @"\Microsoft\Windows\Temporary Internet Files";
                        DeleteFolderAndFile(directory, true);
                        directory = strAppDataPath + @"\Microsoft\Windows\WebCache\WebCacheV24.dat";
                        // WebCacheV24.dat is removed as a single file before its folder is
                        // emptied. If the file is held open, both steps log and continue.
                        DeleteFolderAndFile(directory, false);
                        directory = strAppDataPath + @"\Microsoft\Windows\WebCache";
                        DeleteFolderAndFile(directory, true);
                        directory = strAppDataPath + @"\Microsoft\CryptnetUrlCache\Content";
                        DeleteFolderAndFile(directory, true);
                        directory = strAppDataPath + @"\Microsoft\CryptnetUrlCache\MetaData";
                        DeleteFolderAndFile(directory, true);
                    }
                    // Any one of three history-related boxes triggers this shared group, so
                    // checking only the autocomplete box still clears the whole History special
                    // folder.
                    if (chkAddressbarHistroy.IsChecked == true || chkAutocomplete.IsChecked == true || chkWebsiteHistroy.IsChecked == true)
                    {
                        DeleteFolderAndFile(System.Environment.GetFolderPath(System.Environment.SpecialFolder.History), true);
                        // Clearing History files
                        proc = System.Diagnostics.Process.Start("rundll32.exe", @"InetCpl.cpl,ClearMyTracksByProcess 1");
                        proc.WaitForExit();

                        directory = strAppDataPath + @"\Microsoft\WebsiteCache";
                        DeleteFolderAndFile(directory, true);
                        directory = strAppDataPath + @"\Microsoft\Windows\History\history.ie5";
                        DeleteFolderAndFile(directory, true);
                    }
                    // Website history adds more folders on top of the shared group. history.ie5 is
                    // emptied again, which finds nothing new if the shared group already ran.
                    if (chkWebsiteHistroy.IsChecked == true)
                    {
                        directory = strAppDataPath + @"\Microsoft\Windows\History\history.ie5";
                        DeleteFolderAndFile(directory, true);
                        directory = strAppDataPath + @"\Microsoft\Windows\History";
                        DeleteFolderAndFile(directory, true);
                        directory = strAppDataPath + @"\Microsoft\Internet Explorer\Recovery\High\Last Active";
                        DeleteFolderAndFile(directory, true);
                        directory = strAppDataPath + @"\Microsoft\Internet Explorer\DOMStore";
                        DeleteFolderAndFile(directory, true);
                        directory = strAppDataPath + @"\Microsoft\Internet Explorer\imagestore";
                        DeleteFolderAndFile(directory, true);
                        directory = strAppDataPath + @"\Microsoft\Internet Explorer\Recovery";
                        DeleteFolderAndFile(directory, true);
                        directory = strAppDataPath + @"\Microsoft\Windows\IEDownloadHistory";
                        DeleteFolderAndFile(directory, true);
                    }
                    // Plugin shared-object folders are in the roaming folder, reached through the
                    // parent of the local path.
                    if (chkFlashCookie.IsChecked == true)
                    {
                        directory = Directory.GetParent(strAppDataPath).FullName + @"\Roaming\Macromedia\Flash Player\#SharedObjects";
                        DeleteFolderAndFile(directory, true);
                        directory = Directory.GetParent(strAppDataPath).FullName + @"\Roaming\Macromedia\Flash Player\macromedia.com";
                        DeleteFolderAndFile(directory, true);
                    }
                    if (chkSilverlight.IsChecked == true)
                    {
                        // The parent of local application data, plus \LocalLow, gives the sibling
                        // LocalLow folder: if localappdata were X\Local, the path becomes
                        // X\LocalLow\Microsoft\Silverlight\is.
                        string strAppLocalPath = Directory.GetParent(Environment.GetEnvironmentVariable("localappdata")).FullName;
                        string silverLightDirectory = strAppLocalPath + @"\LocalLow\Microsoft\Silverlight\is";
                        DeleteFolderAndFile(silverLightDirectory, true);
                    }
                    // The counter is raised when either cookie box is checked, once per clear,
                    // however many files were actually removed.
                    if (chkHttpCookie.IsChecked == true || chkFlashCookie.IsChecked == true)
                    {
                        // Opened writable under the current user. If the key does not exist,
                        // OpenSubKey returns null and the next line throws into the method's
                        // catch; by then all deletions have already run.
                        RegistryKey rk = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\TimenVersion", true);
                        // Convert.ToInt32 turns a missing value (null) into 0, so the first clear
                        // stores 1. A stored string is parsed, and a non-numeric one throws into
                        // the catch.
                        int rslt = Convert.ToInt32(rk.GetValue("TotalCookieClears"));
                        // Only non-negative counts are raised; a negative stored value is left as
                        // it is. The new count is written back as a string, the form the next read
                        // parses.
                        if (rslt >= 0)
                        {
                            rslt = rslt + 1;
                            rk.SetValue("TotalCookieClears", rslt.ToString());
                        }
                        rk.Close();
                    }
                    // A short pause before control returns to Button_Click, which adds its own
                    // longer wait.
                    System.Threading.Thread.Sleep(150);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "DeleteForIE");
            }
        }
        /// <summary>
        /// This method is used to clear the Browsing History in Firefox.
        /// </summary>
        public void DeleteForMozila()
        {
            try
            {
                // If the user declines to close the browser, nothing below runs, including the
                // Silverlight and counter steps.
                if (IsBrowserOpen(3))
                {
                    // A null or empty profile path skips every profile step inside the next block,
                    // but not the shared steps after it.
                    string path = ffHelper.ReadFirefoxProfile();
                    string strAppDataPath = Directory.GetParent(Environment.GetEnvironmentVariable("TEMP")).FullName;
                    // Everything up to the end of this block needs pathDetails, so it is guarded
                    // by the non-empty check.
                    if (!string.IsNullOrEmpty(path))
                    {
                        // With a profile path of Profiles/abc.default, pathDetails[1] is
                        // abc.default. A path without '/' makes the index throw; the error is
                        // logged and ends the whole method.
                        string[] pathDetails = path.Split('/');
                        // The parent of TEMP, so with TEMP at X\Local\Temp the local profile
                        // becomes X\Local\Mozilla\firefox\Profiles\abc.default.
                        string strAppLocalPath = Directory.GetParent(Environment.GetEnvironmentVariable("TEMP")).FullName;
                        string currAppLocalPath = Path.Combine(strAppLocalPath, "Mozilla");
                        string currMozillaAppDataPath = Path.Combine(currAppLocalPath, "firefox");
                        string currProfilesAppDataPath = Path.Combine(currMozillaAppDataPath, "Profiles");
                        string hostingAppLocalDir = Path.Combine(currProfilesAppDataPath, pathDetails[1]);

                        string directory = "";

                        // The roaming copy of the same profile comes from the ApplicationData
                        // special folder and ends in the same Profiles\<name> segment.
                        string strAppPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                        currAppLocalPath = Path.Combine(strAppPath, "Mozilla");
                        currMozillaAppDataPath = Path.Combine(currAppLocalPath, "firefox");
                        currProfilesAppDataPath = Path.Combine(currMozillaAppDataPath, "Profiles");
                        string hostingAppDir = Path.Combine(currProfilesAppDataPath, pathDetails[1]);
                        directory = hostingAppDir;
                        // Either box triggers the local cache folders, the places cleanup, and
                        // deletion of the search and form-history files in the roaming profile.
                        if (chkAddressbarHistroy.IsChecked == true || chkAutocomplete.IsChecked == true)
                        {
                            directory = hostingAppLocalDir + @"\cache2\";
                            DeleteFolderAndFile(directory, true);
                            directory = hostingAppLocalDir + @"\OfflineCache\";
                            DeleteFolderAndFile(directory, true);
                            directory = hostingAppLocalDir + @"\startupCache";
                            DeleteFolderAndFile(directory, true);
                            directory = hostingAppLocalDir + @"\thumbnails";
                            DeleteFolderAndFile(directory, true);
                            // History rows are deleted inside places.sqlite rather than removing
                            // the file. Place rows with a nonzero foreign_count therefore survive,
                            // as DeleteFFPlacesDB filters them.
                            DeleteFFPlacesDB("Data Source=" + hostingAppDir + "\\places.sqlite");
                            DeleteFolderAndFile(hostingAppDir + @"\search.sqlite", false);
                            DeleteFolderAndFile(hostingAppDir + @"\search.json", false);
                            DeleteFolderAndFile(hostingAppDir + @"\formhistory.sqlite", false);
                        }
                        // Autocomplete on its own removes formhistory.sqlite. If the block above
                        // also ran, the file is already gone and File.Delete does nothing.
                        if (chkAutocomplete.IsChecked == true)
                        {
                            DeleteFolderAndFile(hostingAppDir + @"\formhistory.sqlite", false);
                        }
                        // Only the cache group empties safebrowsing, in addition to the same local
                        // cache folders the history block uses.
                        if (chkBrowserCache.IsChecked == true)
                        {
                            directory = hostingAppLocalDir + @"\cache2\";
                            DeleteFolderAndFile(directory, true);
                            directory = hostingAppLocalDir + @"\OfflineCache\";
                            DeleteFolderAndFile(directory, true);
                            directory = hostingAppLocalDir + @"\startupCache\";
                            DeleteFolderAndFile(directory, true);
                            directory = hostingAppLocalDir + @"\thumbnails\";
                            DeleteFolderAndFile(directory, true);
                            directory = hostingAppLocalDir + @"\safebrowsing\";
                            DeleteFolderAndFile(directory, true);
                        }
                        // Website history runs the same places cleanup as the address-bar block.
                        // Repeating it on an already cleared database deletes zero rows.
                        if (chkWebsiteHistroy.IsChecked == true)
                        {
                            DeleteFFPlacesDB("Data Source=" + hostingAppDir + "\\places.sqlite");
                            directory = hostingAppDir + @"\formhistory.sqlite";
                            DeleteFolderAndFile(directory, false);
                            directory = hostingAppDir + @"\sessionstore-backups";
                            DeleteFolderAndFile(directory, true);
                        }
                        // These paths do not depend on the profile but sit inside the profile
                        // check, so they are skipped when no profile path was found.
                        if (chkFlashCookie.IsChecked == true)
                        {
                            directory = Directory.GetParent(strAppDataPath).FullName + @"\Roaming\Macromedia\Flash Player\#SharedObjects";
                            DeleteFolderAndFile(directory, true);
                            directory = Directory.GetParent(strAppDataPath).FullName + @"\Roaming\Macromedia\Flash Player\macromedia.com";
                            DeleteFolderAndFile(directory, true);
                        }
                        // Temporary files repeat several local cache folders and also remove the
                        // roaming session backups.
                        if (chkTempInternetFile.IsChecked == true)
                        {
                            directory = hostingAppLocalDir + @"\thumbnails";
                            DeleteFolderAndFile(directory, true);
                            directory = hostingAppDir + @"\sessionstore-backups";
                            DeleteFolderAndFile(directory, true);
                            directory = hostingAppLocalDir + @"\cache2\";
                            DeleteFolderAndFile(directory, true);
                            directory = hostingAppLocalDir + @"\startupCache\";
                            DeleteFolderAndFile(directory, true);
                            directory = hostingAppLocalDir + @"\thumbnails\";
                            DeleteFolderAndFile(directory, true);
                        }
                        // The roaming profile folder holds cookies.sqlite, which is edited through
                        // SQL so whitelisted domains are kept, unlike the folder deletions above.
                        if (chkHttpCookie.IsChecked == true)
                        {
                            directory = hostingAppDir;
                            DeleteFFCookiesDB("Data Source=" + directory + "\\cookies.sqlite");
                            configKeyHelper.Update("CookiesLastCleared", DateTime.Now.ToString());
                        }
                    }
                    // Outside the profile check, so it runs even when ReadFirefoxProfile returned
                    // nothing.
                    if (chkSilverlight.IsChecked == true)
                    {
                        string appLoAppDataPath = Directory.GetParent(Environment.GetEnvironmentVariable("localappdata")).FullName;
                        string silverLightDirectory = appLoAppDataPath + @"\LocalLow\Microsoft\Silverlight\is";
                        DeleteFolderAndFile(silverLightDirectory, true);
                    }

                    // Same registry counter update as the other Delete methods. A missing key
                    // throws into the catch only after all deletions are done.
                    if (chkHttpCookie.IsChecked == true || chkFlashCookie.IsChecked == true)
                    {
                        RegistryKey rk = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\TimenVersion", true);
                        int rslt = Convert.ToInt32(rk.GetValue("TotalCookieClears"));
                        if (rslt >= 0)
                        {
                            rslt = rslt + 1;
                            rk.SetValue("TotalCookieClears", rslt.ToString());
                        }
                        rk.Close();
                    }
                    // Pause before returning, the same as in the other Delete methods.
                    System.Threading.Thread.Sleep(150);
                }

            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "DeleteForMozila");
            }
        }
        /// <summary>
        /// This function is used to clear Firefox places database.
        /// </summary>
        /// <param name="path"></param>
        public void DeleteFFPlacesDB(string path)
        {
            try
            {
                // The argument is a full connection string built by the caller as "Data Source="
                // plus the database path, not a bare path.
                SQLiteConnection connection = new SQLiteConnection(path);
                connection.Open();
                string query = "DELETE FROM moz_historyvisits;";
                SQLiteCommand sc = new SQLiteCommand(query, connection);
                sc.ExecuteNonQuery();
                query = "DELETE FROM moz_hosts;";
                sc = new SQLiteCommand(query, connection);
                sc.ExecuteNonQuery();
                query = "DELETE FROM moz_inputhistory;";
                sc = new SQLiteCommand(query, connection);
                sc.ExecuteNonQuery();
                query = "DELETE FROM moz_keywords;";
                sc = new SQLiteCommand(query, connection);
                sc.ExecuteNonQuery();
                // Only rows whose foreign_count is exactly 0 are removed; any row with a positive
                // count stays, whatever history it had.
                query = "DELETE FROM moz_places WHERE foreign_count=0;";
                sc = new SQLiteCommand(query, connection);
                sc.ExecuteNonQuery();
                // Close runs only when all five statements succeed.
                connection.Close();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "DeleteFFPlacesDB");
            }
        }
        /// <summary>
        /// This function is used to clear Firefox cookies databse.
        /// </summary>
        /// <param name="path"></param>
        public void DeleteFFCookiesDB(string path)
        {
            try
            {
                string tempFile = Directory.GetParent(Environment.GetEnvironmentVariable("TEMP")).FullName;
                // The whitelist is read before the connection opens, so a missing file throws
                // before the database is touched.
                string[] lines = File.ReadAllLines(tempFile + "\\Ellalio\\EllaLioFiles\\CookieWhitelist.txt").ToArray();
                bool isfirst = false;
                // The caller passes the connection string, pointing at cookies.sqlite in the
                // roaming profile.
                SQLiteConnection connection = new SQLiteConnection(path);
                connection.Open();
                string query = "DELETE FROM moz_cookies";
                int index = 0;
                foreach (string line in lines)
                {
                    // isfirst chooses WHERE for the first clause and AND for the rest. index
                    // numbers the placeholders in step with the parameter loop below.
                    if (!isfirst)
                    {
                        // Putting % only in front makes each clause an ends-with test. A blank
                        // whitelist line turns the pattern into % alone, which matches every row,
                        // so nothing is deleted.
                        query = query + " WHERE baseDomain NOT LIKE '%' || @domain" + index;
                        isfirst = true;
                    }
                    else
                    {
                        query = query + " AND baseDomain NOT LIKE '%' || @domain" + index;
                    }
                    index++;
                }

                // The statement terminator is appended whether or not any clauses were added.
                query = query + ";";
                SQLiteCommand sc = new SQLiteCommand(query, connection);
                // Parameters are added in the same 0-based order as the placeholders, so @domainN
                // always receives lines[N]. Binding them keeps quote characters in a whitelist
                // line from changing the SQL.
                for (int i = 0; i < lines.Length; i++)
                    sc.Parameters.AddWithValue("@domain" + i, lines[i]);
                // The statement runs as one DELETE, so the whole filtered removal either applies
                // or fails as a unit.
                sc.ExecuteNonQuery();
                connection.Close();
            }
            catch (Exception ex)
            {
                // Failures here are logged under the DeleteFFPlacesDB tag.
                Helper.WriteLogEntries(ex, "DeleteFFPlacesDB");
            }
        }
        /// <summary>
        /// This method is used to clear the Browsing History in Google Chrome.
        /// </summary>
        public void DeleteForChrome()
        {
            try
            {
                // If the user declines to close the browser, nothing below runs.
                if (IsBrowserOpen(2))
                {
                    // Holds the parent of TEMP despite its name; every profile path below is built
                    // from it.
                    string chromeDir = Directory.GetParent(Environment.GetEnvironmentVariable("TEMP")).FullName;
                    string directory = chromeDir + @"\Google\Chrome\User Data\Default\Cache";
                    // The cache group empties cache, IndexedDB, local storage and plugin data
                    // folders, each as a tree with its directories left in place.
                    if (chkBrowserCache.IsChecked == true)
                    {
                        DeleteFolderAndFile(directory, true);
                        string appLocalPath = Environment.GetEnvironmentVariable("USERPROFILE") + @"\AppData\Local\Google\Chrome\User Data\Default\";
                        DeleteFolderAndFile(directory, true);
                        directory = chromeDir + @"\Google\Chrome\User Data\Default\Cache";
                        DeleteFolderAndFile(directory, true);
                        directory = chromeDir + @"\Google\Chrome\User Data\Default\Application Cache\Cache";
                        DeleteFolderAndFile(directory, true);
                        directory = chromeDir + @"\Google\Chrome\User Data\Default\History Provider Cache";
                        DeleteFolderAndFile(directory, true);
                        directory = chromeDir + @"\Google\Chrome\User Data\Default\IndexedDB";
                        DeleteFolderAndFile(directory, true);
                        directory = chromeDir + @"\Google\Chrome\User Data\Default\Local Storage";
                        DeleteFolderAndFile(directory, true);
                        directory = chromeDir + @"\Google\Chrome\User Data\Default\Pepper Data";
                        DeleteFolderAndFile(directory, true);
                    }
                    // The cookie group removes a journal file, edits the cookie database through
                    // SQL, then records the timestamp.
                    if (chkHttpCookie.IsChecked == true)
                    {
                        directory = chromeDir + @"\Google\Chrome\User Data\Safe Browsing Cookies-journal";
                        DeleteFolderAndFile(directory, false);
                        // Called before the timestamp is recorded. It logs its own failures, so
                        // the timestamp is updated even if no cookie row was removed.
                        ChomeHTTPCookieClear();
                        directory = chromeDir + @"\Google\Chrome\User Data\Default\Cookies-journal";
                        configKeyHelper.Update("CookiesLastCleared", DateTime.Now.ToString());
                    }
                    if (chkAutocomplete.IsChecked == true)
                    {
                        // For autocomplete, this branch does only this call plus the History file
                        // removal further down.
                        GoogleChrome gc = new GoogleChrome();
                        gc.GetHistory();
                    }
                    // These deletions pass false, so each path is removed as a single file; an
                    // absent file is skipped silently by File.Delete.
                    if (chkAddressbarHistroy.IsChecked == true)
                    {
                        directory = chromeDir + @"\Google\Chrome\User Data\Default\History Provider Cache";
                        DeleteFolderAndFile(directory, false);
                        directory = chromeDir + @"\Google\Chrome\User Data\Default\History";
                        DeleteFolderAndFile(directory, false);
                        directory = chromeDir + @"\Google\Chrome\User Data\Default\History-journal";
                        DeleteFolderAndFile(directory, false);
                        directory = chromeDir + @"\Google\Chrome\User Data\Default\Top Sites";
                        DeleteFolderAndFile(directory, false);
                        directory = chromeDir + @"\Google\Chrome\User Data\Default\TopSites.json";
                        DeleteFolderAndFile(directory, false);
                        directory = chromeDir + @"\Google\Chrome\User Data\Default\Top Sites-journal";
                        DeleteFolderAndFile(directory, false);
                        directory = chromeDir + @"\Google\Chrome\User Data\Default\Current Session";
                        DeleteFolderAndFile(directory, false);
                        directory = chromeDir + @"\Google\Chrome\User Data\Default\Current Tabs";
                        DeleteFolderAndFile(directory, false);
                        directory = chromeDir + @"\Google\Chrome\User Data\Default\Shortcuts";
                        DeleteFolderAndFile(directory, false);
                        directory = chromeDir + @"\Google\Chrome\User Data\Default\Shortcuts-journal";
                        DeleteFolderAndFile(directory, false);
                    }
                    // Website history repeats several address-bar deletions and adds session,
                    // login journal, favicon journal and top-sites files.
                    if (chkWebsiteHistroy.IsChecked == true)
                    {
                        directory = chromeDir + @"\Google\Chrome\User Data\Default\Current Session";
                        DeleteFolderAndFile(directory, false);
                        directory = chromeDir + @"\Google\Chrome\User Data\Default\Current Tabs";
                        DeleteFolderAndFile(directory, false);
                        directory = chromeDir + @"\Google\Chrome\User Data\Default\Login Data-journal";
                        DeleteFolderAndFile(directory, false);
                        directory = chromeDir + @"\Google\Chrome\User Data\Default\History-journal";
                        DeleteFolderAndFile(directory, false);
                        directory = chromeDir + @"\Google\Chrome\User Data\Default\Favicons-journal";
                        DeleteFolderAndFile(directory, false);
                        directory = chromeDir + @"\Google\Chrome\User Data\Default\Top Sites.json";
                        DeleteFolderAndFile(directory, false);
                        directory = chromeDir + @"\Google\Chrome\User Data\Default\TopSites.json";
                        DeleteFolderAndFile(directory, false);
                        directory = chromeDir + @"\Google\Chrome\User Data\Default\Top Sites-journal";
                        DeleteFolderAndFile(directory, false);
                        directory = chromeDir + @"\Google\Chrome\User Data\Default\History-journal";
                        DeleteFolderAndFile(directory, false);
                        directory = chromeDir + @"\Google\Chrome\User Data\Default\History";
                        DeleteFolderAndFile(directory, false);
                        directory = chromeDir + @"\Google\Chrome\User Data\Default\History Provider Cache";
                        DeleteFolderAndFile(directory, false);
                        directory = chromeDir + @"\Google\Chrome\User Data\Default\Shortcuts";
                        DeleteFolderAndFile(directory, false);
                        directory = chromeDir + @"\Google\Chrome\User Data\Default\Shortcuts-journal";
                        DeleteFolderAndFile(directory, false);
                    }

                    // Flash shared objects are removed from the browser's own Pepper Data tree and
                    // from the roaming plugin folder.
                    if (chkFlashCookie.IsChecked == true)
                    {
                        directory = chromeDir + @"\Google\Chrome\User Data\Default\Pepper Data\Shockwave Flash\WritableRoot\#SharedObjects";
                        DeleteFolderAndFile(directory, true);
                        directory = Directory.GetParent(chromeDir).FullName + @"\Roaming\Macromedia\Flash Player\#SharedObjects";
                        DeleteFolderAndFile(directory, true);
                        directory = Directory.GetParent(chromeDir).FullName + @"\Roaming\Macromedia\Flash Player\macromedia.com";
                        DeleteFolderAndFile(directory, true);
                    }
                    // Temporary files here mean the local and session storage folders, emptied as
                    // trees.
                    if (chkTempInternetFile.IsChecked == true)
                    {
                        directory = chromeDir + @"\Google\Chrome\User Data\Default\Local Storage";
                        DeleteFolderAndFile(directory, true);
                        directory = chromeDir + @"\Google\Chrome\User Data\Default\Session Storage";
                        DeleteFolderAndFile(directory, true);
                    }
                    // Reaches History through the LocalApplicationData special folder, not the
                    // TEMP parent used above.
                    if (chkWebsiteHistroy.IsChecked == true || chkAutocomplete.IsChecked == true)
                    {
                        string strAppLocalPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Google\Chrome\User Data\Default\History";
                        DeleteFolderAndFile(strAppLocalPath, false);
                    }
                    if (chkSilverlight.IsChecked == true)
                    {
                        string appLoAppDataPath = Directory.GetParent(Environment.GetEnvironmentVariable("localappdata")).FullName;
                        string silverLightDirectory = appLoAppDataPath + @"\LocalLow\Microsoft\Silverlight\is";
                        DeleteFolderAndFile(silverLightDirectory, true);
                    }
                    // Same registry counter update as the other Delete methods. A missing key
                    // throws into the catch after all deletions.
                    if (chkHttpCookie.IsChecked == true || chkFlashCookie.IsChecked == true)
                    {
                        RegistryKey rk = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\TimenVersion", true);
                        int rslt = Convert.ToInt32(rk.GetValue("TotalCookieClears"));
                        if (rslt >= 0)
                        {
                            rslt = rslt + 1;
                            rk.SetValue("TotalCookieClears", rslt.ToString());
                        }
                        rk.Close();
                    }
                    // Pause before returning to Button_Click.
                    System.Threading.Thread.Sleep(150);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "DeleteForChrome");
            }
        }
        /// <summary>
        /// This function is used to clear Cookies for Google Chrome.
        /// </summary>
        public void ChomeHTTPCookieClear()
        {
            try
            {
                string tempFile = Directory.GetParent(Environment.GetEnvironmentVariable("TEMP")).FullName;
                string[] lines = File.ReadAllLines(tempFile + "\\Ellalio\\EllaLioFiles\\CookieWhitelist.txt").ToArray();
                bool isfirst = false;
                bool iswhitelist = false;
                string hostingAppLocalDir = tempFile + @"\Google\Chrome\User Data\Default\Cookies";
                // The connection string is built directly from the path, so a missing or locked
                // file surfaces as an exception from Open or ExecuteNonQuery.
                SQLiteConnection sqlite_conn = new SQLiteConnection("Data Source=" + hostingAppLocalDir);
                sqlite_conn.Open();
                // Clearing Cookies Database
                string query = "DELETE FROM Cookies";
                int index = 0;
                foreach (string line in lines)
                {
                    if (!isfirst)
                    {
                        // Wildcards on both sides make each clause a contains test, looser than
                        // the ends-with test in DeleteFFCookiesDB. A blank line matches every host
                        // and so keeps every row.
                        query = query + " WHERE host_key NOT LIKE '%' || @host" + index + " || '%'";
                        isfirst = true;
                    }
                    else
                    {
                        // Each clause is appended with no leading space, right after the closing
                        // quote of the previous one; the SQL tokenizer still separates the literal
                        // from AND.
                        query = query + "AND host_key NOT LIKE '%' || @host" + index + " || '%'";
                    }
                    index++;
                }

                // With no whitelist lines, the query is just the bare DELETE plus this terminator.
                query = query + ";";
                SQLiteCommand sqlite_cmd = new SQLiteCommand(query, sqlite_conn);
                // Binds lines[i] to the placeholder numbered i, in the same order the clauses were
                // built.
                for (int i = 0; i < lines.Length; i++)
                    sqlite_cmd.Parameters.AddWithValue("@host" + i, lines[i]);
                sqlite_cmd.ExecuteNonQuery();
                sqlite_conn.Close();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Chrome Cookie Clearing");
            }
        }
        /// <summary>
        /// This method is used to clear the Browsing History in Microsoft Edge.
        /// </summary>
        public void DeleteForEdge()
        {
            try
            {
                // If the user declines to close the browser, nothing below runs.
                if (IsBrowserOpen(4))
                {
                    string strAppDataPath = Directory.GetParent(Environment.GetEnvironmentVariable("TEMP")).FullName;
                    // Unlike strAppDataPath, this comes straight from the LocalAppData variable,
                    // and strAppPath from appdata, so paths built on them skip
                    // Directory.GetParent.
                    string strAppLocalPath = Environment.GetEnvironmentVariable("LocalAppData");
                    string strAppPath = Environment.GetEnvironmentVariable("appdata");
                    string edgeAppPath = strAppLocalPath + @"\Packages\Microsoft.MicrosoftEdge_8wekyb3d8bbwe";
                    string directory = "";
                    // The temporary-file group clears the package's temporary folder and the
                    // roaming Recent folder, then runs the tracks-clearing entry point.
                    if (chkTempInternetFile.IsChecked == true)
                    {
                        directory = edgeAppPath + @"\Microsoft\Windows\Temporary Internet Files";
                        DeleteFolderAndFile(directory, true);
                        directory = Directory.GetParent(strAppDataPath).FullName + @"\Roaming\Microsoft\Recent";
                        DeleteFolderAndFile(directory, true);

                        // Clearing TEMP files
                        Process proc = System.Diagnostics.Process.Start("rundll32.exe", @"InetCpl.cpl,ClearMyTracksByProcess 8");
                        proc.WaitForExit();
                    }
                    // The cookie group sends the shared Cookies special folder and each package
                    // cookie folder through the whitelist check, then records the timestamp.
                    if (chkHttpCookie.IsChecked == true)
                    {
                        DeleteFolderAndFileIE(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Cookies), true);

                        // The numbered and unnumbered container folders are all cleared, since any
                        // of them may hold cookies. Missing ones are logged and skipped.
                        directory = edgeAppPath + @"\AC\#!001\MicrosoftEdge\Cookies";
                        DeleteFolderAndFileIE(directory, true);
                        directory = edgeAppPath + @"\AC\#!002\MicrosoftEdge\Cookies";
                        DeleteFolderAndFileIE(directory, true);
                        directory = edgeAppPath + @"\AC\MicrosoftEdge\Cookies";
                        DeleteFolderAndFileIE(directory, true);
                        configKeyHelper.Update("CookiesLastCleared", DateTime.Now.ToString());
                    }
                    // The cache group empties the shared InternetCache folder, the package's
                    // cache, AppCache and DOMStore folders, and the local WebCache folder.
                    if (chkBrowserCache.IsChecked == true)
                    {
                        DeleteFolderAndFile(System.Environment.GetFolderPath(System.Environment.SpecialFolder.InternetCache), true);
                        directory = edgeAppPath + @"\AC\#!001\MicrosoftEdge\Cache";
                        DeleteFolderAndFile(directory, true);
                        directory = edgeAppPath + @"\AC\#!002\MicrosoftEdge\Cache";
                        DeleteFolderAndFile(directory, true);
                        directory = edgeAppPath + @"\AC\#!001\MicrosoftEdge\User\Default\AppCache";
                        DeleteFolderAndFile(directory, true);
                        directory = edgeAppPath + @"\AC\#!002\MicrosoftEdge\User\Default\AppCache";
                        DeleteFolderAndFile(directory, true);
                        directory = edgeAppPath + @"\AC\MicrosoftEdge\Cache";
                        DeleteFolderAndFile(directory, true);
                        directory = edgeAppPath + @"\AC\MicrosoftEdge\User\Default\DOMStore";
                        DeleteFolderAndFile(directory, true);
                        directory = strAppLocalPath + @"\Microsoft\Windows\WebCache";
                        DeleteFolderAndFile(directory, true);
                    }
                    // Any of the three history boxes triggers this group, matching the shared
                    // history group in DeleteForIE.
                    if (chkAddressbarHistroy.IsChecked == true || chkAutocomplete.IsChecked == true || chkWebsiteHistroy.IsChecked == true)
                    {
                        DeleteFolderAndFile(System.Environment.GetFolderPath(System.Environment.SpecialFolder.History), true);

                        // Clearing History files
                        Process proc = System.Diagnostics.Process.Start("rundll32.exe", @"InetCpl.cpl,ClearMyTracksByProcess 1");
                        proc.WaitForExit();

                        directory = strAppLocalPath + @"\Microsoft\WebsiteCache";
                        DeleteFolderAndFile(directory, true);
                        directory = strAppLocalPath + @"\Microsoft\Windows\History\history.ie5";
                        DeleteFolderAndFile(directory, true);
                        directory = edgeAppPath + @"\AppData\User\Default\Indexed DB\";
                        DeleteFolderAndFile(directory, true);
                        directory = edgeAppPath + @"\AC\MicrosoftEdge\User\Default\Recovery\Active";
                        DeleteFolderAndFile(directory, true);
                        directory = edgeAppPath + @"\AC\MicrosoftEdge\User\Default\ImageStore";
                        DeleteFolderAndFile(directory, true);
                        directory = edgeAppPath + @"\AC\#!001\MicrosoftEdge\User\Default\DOMStore";
                        DeleteFolderAndFile(directory, true);
                        directory = edgeAppPath + @"\AC\#!002\MicrosoftEdge\User\Default\DOMStore";
                        DeleteFolderAndFile(directory, true);
                        directory = edgeAppPath + @"\AC\#!001\MicrosoftEdge\History";
                        DeleteFolderAndFile(directory, true);
                        directory = edgeAppPath + @"\AC\#!002\MicrosoftEdge\History";
                        DeleteFolderAndFile(directory, true);
                        directory = edgeAppPath + @"\AC\MicrosoftEdge\History";
                        DeleteFolderAndFile(directory, true);
                        directory = edgeAppPath + @"\AC\MicrosoftEdge\User\Default\Recovery\Active";
                        DeleteFolderAndFile(directory, true);
                    }

                    // Flash shared objects are taken from the roaming folder given directly by the
                    // appdata variable.
                    if (chkFlashCookie.IsChecked == true)
                    {
                        directory = strAppPath + @"\Macromedia\Flash Player\#SharedObjects";
                        DeleteFolderAndFile(directory, true);
                        directory = strAppPath + @"\Macromedia\Flash Player\macromedia.com";
                        DeleteFolderAndFile(directory, true);
                    }
                    if (chkSilverlight.IsChecked == true)
                    {
                        string silverLightDirectory = strAppLocalPath + @"\LocalLow\Microsoft\Silverlight\is";
                        DeleteFolderAndFile(silverLightDirectory, true);
                    }
                    if (chkHttpCookie.IsChecked == true || chkFlashCookie.IsChecked == true)
                    {
                        RegistryKey rk = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\TimenVersion", true);
                        int rslt = Convert.ToInt32(rk.GetValue("TotalCookieClears"));
                        if (rslt >= 0)
                        {
                            rslt = rslt + 1;
                            rk.SetValue("TotalCookieClears", rslt.ToString());
                        }
                        rk.Close();
                    }
                    // Pause before returning to Button_Click.
                    System.Threading.Thread.Sleep(150);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "DeleteForEdge");
            }
        }
        /// <summary>
        /// This method is used to clear the Browsing History in Opera.
        /// </summary>
        public void DeleteForOpera()
        {
            try
            {
                // If the user declines to close the browser, nothing below runs.
                if (IsBrowserOpen(5))
                {
                    string strAppDataPath = Directory.GetParent(Environment.GetEnvironmentVariable("TEMP")).FullName;
                    string strAppPath = Environment.GetEnvironmentVariable("appdata");
                    string strAppLocalPath = Environment.GetEnvironmentVariable("localappdata");
                    // directory starts on the local Cache folder, so the first deletion in the
                    // cache block needs no reassignment.
                    string directory = strAppLocalPath + @"\Opera Software\Opera Stable\Cache";
                    string hostingAppLocalDir = strAppDataPath + @"\Opera Software\Opera Stable\";
                    if (chkBrowserCache.IsChecked == true)
                    {
                        DeleteFolderAndFile(directory, true);
                        directory = strAppLocalPath + @"\Opera Software\Opera Stable\Media Cache";
                        DeleteFolderAndFile(directory, true);
                        directory = strAppLocalPath + @"\Opera Software\Opera Stable\Cache";
                        DeleteFolderAndFile(directory, true);
                        directory = strAppPath + @"\Opera Software\Opera Stable\Local Storage";
                        DeleteFolderAndFile(directory, true);
                        directory = strAppPath + @"\Opera Software\Opera Stable\History Provider Cache";
                        DeleteFolderAndFile(directory, false);
                    }
                    // Cookies are handled only through SQL here; no cookie folder is deleted.
                    if (chkHttpCookie.IsChecked == true)
                    {
                        OperaHTTPCookieClear();
                        // The timestamp follows the SQLite pass however many of its four steps
                        // succeeded, since each step logs its own failure.
                        configKeyHelper.Update("CookiesLastCleared", DateTime.Now.ToString());
                    }
                    // Autocomplete removes the Web Data database and its journal as whole files.
                    if (chkAutocomplete.IsChecked == true)
                    {
                        directory = strAppPath + @"\Opera Software\Opera Stable\Web Data";
                        DeleteFolderAndFile(directory, false);
                        directory = strAppPath + @"\Opera Software\Opera Stable\Web Data-journal";
                        DeleteFolderAndFile(directory, false);
                    }
                    // Address-bar history removes the history database, its journal, the provider
                    // cache and the current session as single files.
                    if (chkAddressbarHistroy.IsChecked == true)
                    {
                        directory = strAppPath + @"\Opera Software\Opera Stable\History";
                        DeleteFolderAndFile(directory, false);
                        directory = strAppPath + @"\Opera Software\Opera Stable\History-journal";
                        DeleteFolderAndFile(directory, false);
                        directory = strAppPath + @"\Opera Software\Opera Stable\History Provider Cache";
                        DeleteFolderAndFile(directory, false);
                        directory = strAppPath + @"\Opera Software\Opera Stable\Current Session";
                        DeleteFolderAndFile(directory, false);
                    }
                    // Website history repeats several address-bar files and adds top sites,
                    // favicon journal, last session, shortcuts and partner content.
                    if (chkWebsiteHistroy.IsChecked == true)
                    {
                        directory = strAppPath + @"\Opera Software\Opera Stable\Current Session";
                        DeleteFolderAndFile(directory, false);
                        directory = strAppPath + @"\Opera Software\Opera Stable\Top Sites";
                        DeleteFolderAndFile(directory, false);
                        directory = strAppPath + @"\Opera Software\Opera Stable\Top Sites-journal";
                        DeleteFolderAndFile(directory, false);
                        directory = strAppPath + @"\Opera Software\Opera Stable\History";
                        DeleteFolderAndFile(directory, false);
                        directory = strAppPath + @"\Opera Software\Opera Stable\History-journal";
                        DeleteFolderAndFile(directory, false);
                        directory = strAppPath + @"\Opera Software\Opera Stable\History Provider Cache";
                        DeleteFolderAndFile(directory, false);
                        directory = strAppPath + @"\Opera Software\Opera Stable\Favicons-journal";
                        DeleteFolderAndFile(directory, false);
                        directory = strAppPath + @"\Opera Software\Opera Stable\Last Session";
                        DeleteFolderAndFile(directory, false);
                        directory = strAppPath + @"\Opera Software\Opera Stable\Shortcuts";
                        DeleteFolderAndFile(directory, false);
                        directory = strAppPath + @"\Opera Software\Opera Stable\default_partner_content";
                        DeleteFolderAndFile(directory, false);
                    }
                    if (chkFlashCookie.IsChecked == true)
                    {
                        directory = strAppDataPath + @"\Google\Chrome\User Data\Default\Pepper Data\Shockwave Flash\WritableRoot\#SharedObjects";
                        DeleteFolderAndFile(directory, true);
                        directory = strAppPath + @"\Macromedia\Flash Player\#SharedObjects";
                        DeleteFolderAndFile(directory, true);
                        directory = strAppPath + @"\Macromedia\Flash Player\macromedia.com";
                        DeleteFolderAndFile(directory, true);
                    }
                    // Temporary files empty local and session storage. Session Storage is then
                    // passed as a single file too; File.Delete on a directory path throws and is
                    // logged.
                    if (chkTempInternetFile.IsChecked == true)
                    {
                        directory = strAppPath + @"\Opera Software\Opera Stable\Local Storage";
                        DeleteFolderAndFile(directory, true);
                        directory = strAppPath + @"\Opera Software\Opera Stable\Session Storage";
                        DeleteFolderAndFile(directory, true);
                        directory = strAppPath + @"\Opera Software\Opera Stable\Session Storage";
                        DeleteFolderAndFile(directory, false);
                    }
                    if (chkSilverlight.IsChecked == true)
                    {
                        string appLoAppDataPath = Directory.GetParent(Environment.GetEnvironmentVariable("localappdata")).FullName;
                        string silverLightDirectory = appLoAppDataPath + @"\LocalLow\Microsoft\Silverlight\is";
                        DeleteFolderAndFile(silverLightDirectory, true);
                    }
                    // Same registry counter update as the other Delete methods.
                    if (chkHttpCookie.IsChecked == true || chkFlashCookie.IsChecked == true)
                    {
                        RegistryKey rk = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\TimenVersion", true);
                        int rslt = Convert.ToInt32(rk.GetValue("TotalCookieClears"));
                        if (rslt >= 0)
                        {
                            rslt = rslt + 1;
                            rk.SetValue("TotalCookieClears", rslt.ToString());
                        }
                        rk.Close();
                    }
                    System.Threading.Thread.Sleep(150);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "DeleteForOpera");
            }
        }
        /// <summary>
        /// This function is used to clear the HTTP Cookies for the Opera.
        /// </summary>
        public void OperaHTTPCookieClear()
        {
            try
            {
                // The whitelist path comes from the parent of TEMP, while the cookie file comes
                // from the appdata variable.
                string tempFile = Directory.GetParent(Environment.GetEnvironmentVariable("TEMP")).FullName;
                string strAppPath = Environment.GetEnvironmentVariable("appdata");
                string[] lines = File.ReadAllLines(tempFile + "\\Ellalio\\EllaLioFiles\\CookieWhitelist.txt").ToArray();
                bool isfirst = false;
                bool iswhitelist = false;

                string hostingAppLocalDir = strAppPath + @"\Opera Software\Opera Stable\Cookies";
                SQLiteConnection sqlite_conn = new SQLiteConnection("Data Source=" + hostingAppLocalDir);
                sqlite_conn.Open();

                // Clearing Cookies Database

                string query = "DELETE FROM Cookies";
                int index = 0;
                foreach (string line in lines)
                {
                    if (!isfirst)
                    {
                        // A contains-style clause as in ChomeHTTPCookieClear, with WHERE or AND
                        // and numbering chosen by the same isfirst and index scheme.
                        query = query + " WHERE host_key NOT LIKE '%' || @host" + index + " || '%'";
                        isfirst = true;
                    }
                    else
                    {
                        query = query + "AND host_key NOT LIKE '%' || @host" + index + " || '%'";
                    }
                    index++;
                }

                query = query + ";";
                SQLiteCommand sqlite_cmd = new SQLiteCommand(query, sqlite_conn);
                // Parameters are bound in placeholder order, so @hostN receives lines[N].
                for (int i = 0; i < lines.Length; i++)
                    sqlite_cmd.Parameters.AddWithValue("@host" + i, lines[i]);
                sqlite_cmd.ExecuteNonQuery();
                sqlite_conn.Close();
            }
            catch (Exception ex)
            {
                // Logged under tag 1; execution moves on to the next file.
                Helper.WriteLogEntries(ex, "OperaCookieClearing-1");
            }
            try
            {
                string tempFile = Directory.GetParent(Environment.GetEnvironmentVariable("TEMP")).FullName;
                string strAppPath = Environment.GetEnvironmentVariable("appdata");
                string[] lines = File.ReadAllLines(tempFile + "\\Ellalio\\EllaLioFiles\\CookieWhitelist.txt").ToArray();
                bool isfirst = false;
                bool iswhitelist = false;

                // The second block targets the journal file beside Cookies, with its own
                // connection.
                string hostingAppLocalDir = strAppPath + @"\Opera Software\Opera Stable\Cookies-journal";
                SQLiteConnection sqlite_conn = new SQLiteConnection("Data Source=" + hostingAppLocalDir);
                sqlite_conn.Open();

                // Clearing Cookies Database

                string query = "DELETE FROM Cookies-journal";
                int index = 0;
                foreach (string line in lines)
                {
                    if (!isfirst)
                    {
                        query = query + " WHERE host_key NOT LIKE '%' || @host" + index + " || '%'";
                        isfirst = true;
                    }
                    else
                    {
                        query = query + "AND host_key NOT LIKE '%' || @host" + index + " || '%'";
                    }
                    index++;
                }

                query = query + ";";
                SQLiteCommand sqlite_cmd = new SQLiteCommand(query, sqlite_conn);
                for (int i = 0; i < lines.Length; i++)
                    sqlite_cmd.Parameters.AddWithValue("@host" + i, lines[i]);
                sqlite_cmd.ExecuteNonQuery();
                sqlite_conn.Close();
            }
            catch (Exception ex)
            {
                // A failure on the second file is logged, and the third is still attempted.
                Helper.WriteLogEntries(ex, "OperaCookieClearing-2");
            }
            try
            {
                string tempFile = Directory.GetParent(Environment.GetEnvironmentVariable("TEMP")).FullName;
                string strAppPath = Environment.GetEnvironmentVariable("appdata");
                string[] lines = File.ReadAllLines(tempFile + "\\Ellalio\\EllaLioFiles\\CookieWhitelist.txt").ToArray();
                bool isfirst = false;
                bool iswhitelist = false;

                // The third block opens the Extension Cookies file with a fresh connection and a
                // freshly read whitelist.
                string hostingAppLocalDir = strAppPath + @"\Opera Software\Opera Stable\Extension Cookies";
                SQLiteConnection sqlite_conn = new SQLiteConnection("Data Source=" + hostingAppLocalDir);
                sqlite_conn.Open();

                // Clearing Cookies Database

                string query = "DELETE FROM Extension Cookies";
                int index = 0;
                foreach (string line in lines)
                {
                    if (!isfirst)
                    {
                        query = query + " WHERE host_key NOT LIKE '%' || @host" + index + " || '%'";
                        isfirst = true;
                    }
                    else
                    {
                        query = query + "AND host_key NOT LIKE '%' || @host" + index + " || '%'";
                    }
                    index++;
                }

                query = query + ";";
                SQLiteCommand sqlite_cmd = new SQLiteCommand(query, sqlite_conn);
                for (int i = 0; i < lines.Length; i++)
                    sqlite_cmd.Parameters.AddWithValue("@host" + i, lines[i]);
                sqlite_cmd.ExecuteNonQuery();
                sqlite_conn.Close();
            }
            catch (Exception ex)
            {
                // A failure on the third file is logged, and the fourth is still attempted.
                Helper.WriteLogEntries(ex, "OperaCookieClearing-3");
            }
            try
            {
                string tempFile = Directory.GetParent(Environment.GetEnvironmentVariable("TEMP")).FullName;
                string strAppPath = Environment.GetEnvironmentVariable("appdata");
                string[] lines = File.ReadAllLines(tempFile + "\\Ellalio\\EllaLioFiles\\CookieWhitelist.txt").ToArray();
                bool isfirst = false;
                bool iswhitelist = false;

                string hostingAppLocalDir = strAppPath + @"\Opera Software\Opera Stable\Extension Cookies-journal";
                SQLiteConnection sqlite_conn = new SQLiteConnection("Data Source=" + hostingAppLocalDir);
                sqlite_conn.Open();

                // Clearing Cookies Database

                string query = "DELETE FROM Extension Cookies-journal";
                int index = 0;
                foreach (string line in lines)
                {
                    if (!isfirst)
                    {
                        query = query + " WHERE host_key NOT LIKE '%' || @host" + index + " || '%'";
                        isfirst = true;
                    }
                    else
                    {
                        query = query + "AND host_key NOT LIKE '%' || @host" + index + " || '%'";
                    }
                    index++;
                }

                query = query + ";";
                SQLiteCommand sqlite_cmd = new SQLiteCommand(query, sqlite_conn);
                for (int i = 0; i < lines.Length; i++)
                    sqlite_cmd.Parameters.AddWithValue("@host" + i, lines[i]);
                sqlite_cmd.ExecuteNonQuery();
                sqlite_conn.Close();
            }
            catch (Exception ex)
            {
                // Logged under tag 4; the method then returns to DeleteForOpera, which records the
                // timestamp.
                Helper.WriteLogEntries(ex, "OperaCookieClearing-4");
            }
        }

        /// <summary>
        /// Closing here leaves every file untouched unless Button_Click already ran.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Handles the clear button. If all eight boxes read false, it shows an info dialog with
        /// only OK and does nothing else. Otherwise it sets the wait cursor, runs the Delete method
        /// for browserID, waits five more seconds, then switches the window to its cleared state by
        /// hiding the clear controls and showing the close button and cleared message. Everything
        /// runs on the UI thread, so the window does not repaint until it finishes.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                // Compares with == false, so a box whose IsChecked is null counts as selected
                // here, while every == true test in the Delete methods treats it as unchecked.
                if (chkFlashCookie.IsChecked == false && chkHttpCookie.IsChecked == false && chkAddressbarHistroy.IsChecked == false
                    && chkTempInternetFile.IsChecked == false && chkWebsiteHistroy.IsChecked == false && chkAutocomplete.IsChecked == false
                     && chkBrowserCache.IsChecked == false && chkSilverlight.IsChecked == false)
                {
                    // Nested member initializers set properties on the dialog's existing child
                    // elements instead of creating new ones, giving the OK-only info layout.
                    Message alertMsg = new Message { Owner = this, MessageText = { Text = "Please select at least one item to erase." }, MessageTitle = { Text = "Select One" }, ErrorIcon = { Visibility = Visibility.Collapsed }, AlertIcon = { Visibility = Visibility.Collapsed }, InfoIcon = { Visibility = Visibility.Visible }, btnCancel = { Visibility = Visibility.Collapsed }, btnNo = { Visibility = Visibility.Collapsed }, btnOK = { Visibility = Visibility.Visible }, btnSubmit = { Visibility = Visibility.Collapsed }, btnYes = { Visibility = Visibility.Collapsed } };

                    alertMsg.ShowDialog();
                }
                else
                {

                    // The wait cursor uses the WinForms Cursor class and is restored below after
                    // the pause.
                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                    // One separate if per ID. An ID outside 1 to 5 runs none of them but still
                    // reaches the cleared-state UI below.
                    if (browserID == 1)
                    {
                        DeleteForIE();
                    }
                    if (browserID == 2)
                    {
                        DeleteForChrome();
                    }
                    if (browserID == 3)
                    {
                        DeleteForMozila();
                    }
                    if (browserID == 4)
                    {
                        DeleteForEdge();
                    }
                    if (browserID == 5)
                    {
                        DeleteForOpera();
                    }
                    // A fixed five-second pause after the Delete method returns. That method has
                    // already paused 150 ms, plus three seconds in IsBrowserOpen if a browser was
                    // ended.
                    System.Threading.Thread.Sleep(5000);
                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                    // The cleared-state UI appears whenever the Delete method returns, whatever it
                    // actually removed.
                    imgBeforeClear.Visibility = Visibility.Hidden;
                    btnClear.Visibility = Visibility.Collapsed;
                    btnClose.Visibility = Visibility.Visible;
                    btnActivateClose.Visibility = Visibility.Collapsed;
                    imgTracksCleared.Visibility = Visibility.Visible;
                    txtTracksCleared.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                // An exception that reaches here is logged under the Button_Click tag, and the
                // cleared-state UI is not shown.
                Helper.WriteLogEntries(ex, "Button_Click");
            }
        }

        /// <summary>
        /// Copies the Select All state to all eight option boxes: true checks each one, and false
        /// or null clears each one. The else branch runs only when this handler fires while the box
        /// is not checked, for example if it is also attached to an Unchecked event.
        /// </summary>
        private void chkSelectAll_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (chkSelectAll.IsChecked == true)
                {
                    chkAddressbarHistroy.IsChecked = true;
                    chkAutocomplete.IsChecked = true;
                    chkBrowserCache.IsChecked = true;
                    chkFlashCookie.IsChecked = true;
                    chkHttpCookie.IsChecked = true;
                    chkTempInternetFile.IsChecked = true;
                    chkWebsiteHistroy.IsChecked = true;
                    chkSilverlight.IsChecked = true;
                }
                else
                {
                    chkAddressbarHistroy.IsChecked = false;
                    chkAutocomplete.IsChecked = false;
                    chkBrowserCache.IsChecked = false;
                    chkFlashCookie.IsChecked = false;
                    chkHttpCookie.IsChecked = false;
                    chkTempInternetFile.IsChecked = false;
                    chkWebsiteHistroy.IsChecked = false;
                    chkSilverlight.IsChecked = false;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Button_Click");
            }
        }

        /// <summary>
        /// Turns Select All off when an option box fires this handler, so Select All does not stay
        /// checked beside a partial selection.
        /// </summary>
        private void chkUnselectAny_Checked(object sender, RoutedEventArgs e)
        {
            chkSelectAll.IsChecked = false;
        }

        /// <summary>
        /// Creates an empty whitelist file under the parent of TEMP if none exists, so later
        /// readers get zero lines instead of an exception. CreateText opens a writer that is closed
        /// at once, leaving a zero-length file. It does not create the Ellalio\EllaLioFiles
        /// folders; if they are missing, the call throws and is logged, and the cookie routines
        /// later fail and log in turn.
        /// </summary>
        public void CheckCookieWhielist()
        {
            // Computed outside the try, so a missing TEMP variable makes Directory.GetParent throw
            // out of the constructor.
            string tempFile = Directory.GetParent(Environment.GetEnvironmentVariable("TEMP")).FullName;
            try
            {
                // An existing file is left as it is, so whitelist entries already saved survive
                // every opening of the window.
                if (File.Exists(tempFile + "\\Ellalio\\EllaLioFiles\\CookieWhitelist.txt") == false)
                    File.CreateText(tempFile + "\\Ellalio\\EllaLioFiles\\CookieWhitelist.txt").Close();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "CheckCookieWhielist");
            }
        }
    }
}

/*
 * Empties the cache folders of Internet Explorer, Firefox and Chrome. Each browser method works
 * out a folder path and hands it to ClearFolder, which deletes the files in the folder tree but
 * leaves the folders. Internet Explorer uses the system InternetCache folder. Firefox finds its
 * profile by reading profiles.ini under roaming AppData and then clears cache2\entries under local
 * AppData. Chrome reads the "Local State" JSON for the profile name. A method returns true only
 * when its target folder exists, and deletion failures for single files are ignored.
 */
using FireFox_Profile_Itt;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GalveVel;

namespace Priroto.ModelHelper
{
    internal class ClearCacheHelper
    {
        public static bool clearIECache()
        {
            bool IsCleared = false;
            // No try block here, so an error from ClearFolder, such as denied access when listing,
            // reaches the caller.
            IsCleared = ClearFolder(new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.InternetCache)));
            return IsCleared;
        }

        public static bool clearFFCache()
        {
            bool IsCleared = false;
            try
            {
                
                String FilePath = ReadFirefoxProfile();
                // A profile path such as "Profiles/abc.default" splits into ["Profiles",
                // "abc.default"], and index 1 names the profile folder; a path without '/' throws
                // on pathArr[1], and the catch returns false.
                string[] pathArr = FilePath.Split('/');

                // The cache sits under local AppData, while profiles.ini sits under roaming
                // AppData, so the two paths are built from different roots.
                string UserProfile = Path.Combine(Environment.GetEnvironmentVariable("USERPROFILE"), "AppData");
                string LocalPath = Path.Combine(UserProfile, "Local");
                string MozilaPath = Path.Combine(LocalPath, "Mozilla");
                string FFPath = Path.Combine(MozilaPath, "firefox");
                string ProfilePath = Path.Combine(FFPath, "Profiles");
                if (!String.IsNullOrEmpty(FilePath))
                {
                    string FFProFile = Path.Combine(ProfilePath, pathArr[1]);
                    string cache2 = Path.Combine(FFProFile, "cache2");
                    string entries = Path.Combine(cache2, "entries");
                    string SecfilePath = entries;
                    IsCleared = ClearFolder(new DirectoryInfo(SecfilePath));
                }
                else
                {
                    IsCleared = false;
                }
                return IsCleared;
            }
            catch (Exception ex)
            {
                
                IsCleared = false;
                return IsCleared;
            }
        }

        /// <summary>
        /// Returns the Path entry of a profile section in profiles.ini, or "" if none is found;
        /// when several sections qualify, the last one read wins.
        /// </summary>
        public static string ReadFirefoxProfile()
        {
            string ApplicationDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string MozilaPath = Path.Combine(ApplicationDataPath, "Mozilla");
            string firefox = Path.Combine(MozilaPath, "firefox");

            string profilesPath = Path.Combine(firefox, "profiles.ini");
            FireFox_Profile fireFoxProfile = new FireFox_Profile(profilesPath);
            string ReturnFilePath = "";
            string[] sectionNames = fireFoxProfile.GetSectionNames();

            if (sectionNames != null)
            {
                // With more than two sections, only profile sections that contain a Default entry
                // are taken, which picks the default profile out of several.
                if ((sectionNames as IEnumerable<string>).Count() > 2)
                {
                    foreach (string section in sectionNames)
                    {
                        if (section.Contains("Profile"))
                        {
                            string[] entryNames = fireFoxProfile.GetEntryNames(section);

                            if (entryNames != null && entryNames.Contains("Default"))
                            {
                                foreach (string entry in entryNames)
                                {
                                    if (entry == "Path")
                                    {
                                        ReturnFilePath = Convert.ToString(fireFoxProfile.GetEntryValue(section, entry));
                                    }
                                }

                            }
                        }
                    }

                }
                else
                {
                    // With two sections or fewer, the Path of any section whose name contains
                    // "Profile" is accepted.
                    foreach (string section in sectionNames)
                    {
                        if (section.Contains("Profile"))
                        {
                            string[] entryNames = fireFoxProfile.GetEntryNames(section);

                            if (entryNames != null)
                            {
                                foreach (string entry in entryNames)
                                {
                                    if (entry == "Path")
                                    {
                                        ReturnFilePath = Convert.ToString(fireFoxProfile.GetEntryValue(section, entry));
                                    }
                                }
                            }
                        }
                    }
                }


            }
            return ReturnFilePath;
        }
        public static bool clearChromeCache()
        {
            bool IsCleared = false;
            try
            {
                bool IsDataExists = false;
                String ProfileData = "";

                string LocalPath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                string Local = Path.Combine(LocalPath, "AppData\\Local\\Google\\Chrome\\User Data");
                string FilePath = Path.Combine(Local, "Local State");
                string json = File.ReadAllText(FilePath);
                var jsonObj = JsonConvert.DeserializeObject<dynamic>(json);
                // Iterating the dynamic JObject yields its top-level JProperty items; only
                // app_list is examined, and the loop stops once it is found.
                foreach (var item in jsonObj)
                {
                    JProperty property = (JProperty)item;
                    if (property.Path == "app_list")
                    {
                        var tempSearch = JsonConvert.DeserializeObject<dynamic>(property.Value.ToString());
                        foreach (var item2 in tempSearch)
                        {
                            JProperty property2 = (JProperty)item2;
                            // The first property named "profile" inside app_list gives the profile
                            // folder name.
                            if (property2.Name == "profile")
                            {
                                ProfileData = property2.Value.ToString();
                                break;
                            }
                        }
                        break;
                    }
                }
                if (ProfileData == "")
                    ProfileData = "Default";
                string cacheData = Path.Combine(Local, ProfileData);
                string secFilePath = Path.Combine(cacheData, "Cache");
                IsCleared = ClearFolder(new DirectoryInfo(secFilePath));
                return IsCleared;
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing Local State file or invalid JSON, is reported as
                // not cleared.
                IsCleared = false;
                return IsCleared;
            }
        }

        /// <summary>
        /// Clear Cache Folder Information
        /// </summary>
        /// <param name="folder">Browser Folder</param>
        /// <returns></returns>
        private static bool ClearFolder(DirectoryInfo folder)
        {
            // Returns true whenever the top folder exists, even if some files stay locked, and the
            // results of the recursive calls are ignored.
            if (folder.Exists)
            {
                foreach (FileInfo file in folder.GetFiles())
                {
                    try
                    {
                        // Files that are locked or protected are skipped silently so that the rest
                        // can still be deleted.
                        file.Delete();
                    }
                    catch (Exception ex)
                    {
                    }
                }

                foreach (DirectoryInfo subfolder in folder.GetDirectories())
                {
                    // The recursion empties each subfolder but does not remove the subfolder
                    // itself.
                    ClearFolder(subfolder);
                }
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}

/*
 * Runs a WPF settings dialog that edits a cookie whitelist text file and the schedule for clearing
 * browser cookies. The constructor fills the list view from the file through ListView_Open, stores
 * the main window, and calls LoadSettingsValue to push stored configuration keys into the browser
 * toggles and the interval combo box. Those assignments fire the Checked, Unchecked and
 * SelectionChanged handlers, which write the values straight back through ConfigKeyHelper. Adding
 * and deleting entries rewrite the whole file from a fresh read and then call ListView_Open, so
 * the view and the CookieWhitelist array match the file again. Toggle and combo changes are stored
 * as they happen; the close button only decides the enabled flag and closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using System.IO;
using EllaLio;
using Priroto.ModelHelper;
using GalveVel.ModelHelper;
using System.Resources;
using System.Threading;
using System.Globalization;

namespace GalveVel
{
    public partial class WhitelistSetting : Window
    {
        /// <summary>
        /// Supplies the availability flags and the not-installed markers read by the constructor
        /// and the Checked handlers; it is null until the constructor assigns it, so those handlers
        /// must not run before that.
        /// </summary>
        private MainWindow UniMainWindow;
        private ResXResourceSet resxSet;
        /// <summary>
        /// The whitelist file as last read by ListView_Open, so entries added or deleted in the
        /// session are reflected in this array.
        /// </summary>
        String[] CookieWhitelist = File.ReadAllLines(Directory.GetParent(Environment.GetEnvironmentVariable("TEMP")).FullName + @"\Ellalio\EllaLioFiles\CookieWhitelist.txt").ToArray();
        /// <summary>
        /// Every stored setting goes through this helper by string key: ScheduleClearCookies plus
        /// IE, CH, FF, Edge or Opera, EnabledSchedCookieClearing, and ClearCookiesInterval; values
        /// are the strings "true", "false" or an interval number.
        /// </summary>
        ConfigKeyHelper configKeyHelper = new ConfigKeyHelper();


        /// <summary>
        /// Order matters here: ListView_Open needs only the file and runs first, but UniMainWindow
        /// must be set before LoadSettingsValue, because setting the toggles raises Checked
        /// handlers that read its availability flags. An exception in any step is logged and the
        /// steps after it are skipped.
        /// </summary>
        public WhitelistSetting(MainWindow mainWindow)
        {
            try
            {
                InitializeComponent();
                ListView_Open();

                UniMainWindow = mainWindow;

                LoadSettingsValue();

                // Each browser whose not-installed marker is visible on the main window gets its
                // toggle relabelled and dimmed to 60% opacity; the toggle is not disabled here.
                if (UniMainWindow.IE_NotInstalled.Visibility == Visibility.Visible)
                {
                    tglCCIE.Content = "Internet Explorer (not installed)";
                    tglCCIE.Opacity = .6;
                }
                if (UniMainWindow.Chrome_NotInstalled.Visibility == Visibility.Visible)
                {
                    tglCCCH.Content = "Google Chrome (not installed)";
                    tglCCCH.Opacity = .6;
                }
                if (UniMainWindow.Firefox_NotInstalled.Visibility == Visibility.Visible)
                {
                    tglCCFF.Content = "Mozilla Firefox (not installed)";
                    tglCCFF.Opacity = .6;
                }
                if (UniMainWindow.Edge_NotInstalled.Visibility == Visibility.Visible)
                {
                    tglCCEdge.Content = "Microsoft Edge (not installed)";
                    tglCCEdge.Opacity = .6;
                }
                if (UniMainWindow.Opera_NotInstalled.Visibility == Visibility.Visible)
                {
                    tglCCOpera.Content = "Opera (not installed)";
                    tglCCOpera.Opacity = .6;
                }               
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "WhitelistSetting()");
            }
        }

        /// <summary>
        /// Picks a localized .resx file from the installer language stored under the EllaLio
        /// uninstall key and switches the current thread's culture and UI culture to match. For
        /// example, InstallerLanguage 1036 selects \Resources.fr.resx with culture fr; any value
        /// not listed falls to the neutral Resources.resx with English culture.
        /// </summary>
        public ResXResourceSet SetResxFile()
        {
            ResXResourceSet _resxSet;
            string LangType;

            try
            {
                RegistryKey regKey = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\EllaLio");
                // The 64-bit registry view is tried first, then the Wow6432Node view. If both are
                // absent, regKey stays null, the GetValue call below throws, and the catch block
                // loads the default resources.
                if (regKey == null)
                {
                    regKey = Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\EllaLio");
                }
                // The value is converted through its string form, so a missing InstallerLanguage
                // value or non-numeric text also ends in the catch path.
                int shortcutLangType = Convert.ToInt32(regKey.GetValue("InstallerLanguage").ToString());
                if (shortcutLangType == 1033)
                {
                    LangType = @"\Resources.en.resx";
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("en");
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo("en");
                }
                else if (shortcutLangType == 1036)
                {
                    LangType = @"\Resources.fr.resx";
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("fr");
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr");
                }
                else if (shortcutLangType == 1031)
                {
                    LangType = @"\Resources.de.resx";
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("de");
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo("de");
                }
                else if (shortcutLangType == 2052)
                {
                    LangType = @"\Resources.zh.resx";
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("zh");
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo("zh");
                }
                else if (shortcutLangType == 1049)
                {
                    LangType = @"\Resources.ru.resx";
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("ru");
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo("ru");
                }
                else
                {
                    LangType = @"\Resources.resx";
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("en");
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo("en");
                }
                // The file is resolved against the process's current working directory; with a
                // working directory of C:\App and language 1031 this opens
                // C:\App\Resources.de.resx.
                _resxSet = new ResXResourceSet(Directory.GetCurrentDirectory() + LangType);
                return _resxSet;
            }
            catch (Exception ex)
            {
                // A failed registry read or language lookup falls back to the neutral
                // Resources.resx and English culture, so a registry problem still yields a
                // resource set.
                Helper.WriteLogEntries(ex, "SetResxFile");

                LangType = @"\Resources.resx";
                _resxSet = new ResXResourceSet(Directory.GetCurrentDirectory() + LangType);

                Thread.CurrentThread.CurrentCulture = new CultureInfo("en");
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("en");

                return _resxSet;
            }
        }

        /// <summary>
        /// Commits the schedule choice and closes. With no selection (index -1) neither branch runs
        /// and the window stays open.
        /// </summary>
        private void btnCloseWhitelistSetting_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                // Indices 0 to 5 are the interval entries. The window closes with DialogResult
                // true, after EnabledSchedCookieClearing is set to true, only if at least one
                // ScheduleClearCookies key is stored as exactly lowercase "true". Otherwise a
                // warning is shown and the window stays open. LoadSettingsValue, by contrast,
                // parses these values case-insensitively.
                if (CCIComboBox.SelectedIndex == 0 || CCIComboBox.SelectedIndex == 1 || CCIComboBox.SelectedIndex == 2 || CCIComboBox.SelectedIndex == 3 || CCIComboBox.SelectedIndex == 4 || CCIComboBox.SelectedIndex == 5)
                {

                    //check for browsers
                    if (configKeyHelper.GetAppValue("ScheduleClearCookiesIE") == "true" || configKeyHelper.GetAppValue("ScheduleClearCookiesCH") == "true" || configKeyHelper.GetAppValue("ScheduleClearCookiesFF") == "true" || configKeyHelper.GetAppValue("ScheduleClearCookiesEdge") == "true" || configKeyHelper.GetAppValue("ScheduleClearCookiesOpera") == "true")
                    {
                        //enable schecule cookie clearing
                        configKeyHelper.Update("EnabledSchedCookieClearing", "true");
                        DialogResult = true;
                        Close();
                    }
                    else
                    {

                        //must select a browser message box
                        Message message = new Message() { Owner = this };

                        message.MessageText.Text = "Please select a Browser";

                        message.MessageTitle.Text = "Browser Not Selected";
                        message.ErrorIcon.Visibility = System.Windows.Visibility.Hidden;
                        message.AlertIcon.Visibility = System.Windows.Visibility.Visible;
                        message.InfoIcon.Visibility = System.Windows.Visibility.Hidden;

                        message.btnCancel.Visibility = System.Windows.Visibility.Hidden;
                        message.btnNo.Visibility = System.Windows.Visibility.Hidden;
                        message.btnOK.Visibility = System.Windows.Visibility.Visible;
                        message.btnSubmit.Visibility = System.Windows.Visibility.Hidden;
                        message.btnYes.Visibility = System.Windows.Visibility.Hidden;

                        message.ShowDialog();
                    }
                }

                // Index 6 is the disabled entry: it stores false for the enabled flag and closes
                // without checking any browser.
                if (CCIComboBox.SelectedIndex == 6)
                {

                    DialogResult = true;
                    //disable schedule cookie clearing
                    configKeyHelper.Update("EnabledSchedCookieClearing", "false");

                    Close();
                }
            }
            catch (Exception ex)
            {
                // On an exception the error is logged and DialogResult is set to true, which
                // closes a window shown with ShowDialog.
                Helper.WriteLogEntries(ex, "btnCloseWhitelistSetting_Click");
                DialogResult = true;
            }
        }

        /// <summary>
        /// Lets the user drag the window from any area that raises this mouse event.
        /// </summary>
        private void WhitelistSetting_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Only the dialog result differs from the close button. Toggle and combo changes were
            // already written to configuration as they were made and are not rolled back here.
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Adds, as a ListViewItem, each line of the last read file that is not shown yet.
        /// </summary>
        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListView Template_Install = new ListView();
            ListViewItem item = new ListViewItem();

            foreach (String i in CookieWhitelist)
            {
                try
                {
                    // Matching is by exact item content, so a line already shown is skipped, and a
                    // line repeated in the array is added at most once by this handler.
                    if (!WhitelistView.Items.Cast<ListViewItem>().Any(x => (string)x.Content == i))
                        WhitelistView.Items.Add(new ListViewItem() { Content = i });
                }
                catch (Exception ex)
                {
                    Helper.WriteLogEntries(ex, "GenearateRandomNbr");
                }
            }

        }

        public void ListView_Open()
        {
            // Clearing first keeps entries from doubling when this runs again after an add or
            // delete.
            WhitelistView.Items.Clear();

            String UserTEMP = Directory.GetParent(Environment.GetEnvironmentVariable("TEMP")).FullName;

            // If the file cannot be read, the view has already been cleared and the exception goes
            // to the caller; the per-line try below only covers adding items.
            string[] whitelistfull = File.ReadAllLines(UserTEMP + @"\Ellalio\EllaLioFiles\CookieWhitelist.txt").ToArray();
            CookieWhitelist = whitelistfull;

            foreach (String i in whitelistfull)
            {
                try
                {
                    ListViewItem item = new ListViewItem();
                    item.Content = i;
                    WhitelistView.Items.Add(item);
                }
                catch (Exception ex)
                {
                    Helper.WriteLogEntries(ex, "WhitelistView");
                }
            }

        }

        private void WhitelistView_TextInput(object sender, TextCompositionEventArgs e)
        {

        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        /// <summary>
        /// Validates the text box entry and, if it passes, appends it to the whitelist file and
        /// reloads the view. Traced examples: "ab" has no dot and length 2, so both the valid-URL
        /// and domain-suffix messages appear; "a.b" has length 3 and gets only the valid-URL
        /// message; "news.site" passes and is written.
        /// </summary>
        private void btnWhitelist_Click(object sender, RoutedEventArgs e)
        {
            Message message;
            // ListViewItem.ToString, inherited from ContentControl, yields the type name, ": " and
            // the content, such as "System.Windows.Controls.ListViewItem: news.site". The Contains
            // test builds the same form, so it compares content exactly and case-sensitively.
            List<string> Whitelistlist = WhitelistView.Items.Cast<ListViewItem>().Select(x => x.ToString()).ToList();

            if (Whitelistlist.Contains("System.Windows.Controls.ListViewItem: " + addWLtextbox.Text))
            {
                message = new Message();
                message.Owner = this;
                message.MessageText.Text = "This Entry Is Already On Your Whitelist";
                message.MessageTitle.Text = "Invalid URL";
                message.ErrorIcon.Visibility = System.Windows.Visibility.Hidden;
                message.AlertIcon.Visibility = System.Windows.Visibility.Visible;
                message.InfoIcon.Visibility = System.Windows.Visibility.Hidden;

                message.btnCancel.Visibility = System.Windows.Visibility.Hidden;
                message.btnNo.Visibility = System.Windows.Visibility.Hidden;
                message.btnOK.Visibility = System.Windows.Visibility.Visible;
                message.btnSubmit.Visibility = System.Windows.Visibility.Hidden;
                message.btnYes.Visibility = System.Windows.Visibility.Hidden;

                message.ShowDialog();
            }
            else
            {
                // Entered when any rule fails: no dot, a space, the placeholder text, or 3
                // characters or fewer. The three checks inside are independent rather than
                // else-if, so one entry can trigger more than one message.
                if (!addWLtextbox.Text.Contains(".") || addWLtextbox.Text.Contains(" ") || addWLtextbox.Text == "Enter a Website to Whitelist" || addWLtextbox.Text.Length <= 3)
                {
                    // The placeholder text contains spaces, so it is reported with the space
                    // message.
                    if (addWLtextbox.Text.Contains(" ") || addWLtextbox.Text == "Enter a Website to Whitelist")
                    {
                        message = new Message();
                        message.Owner = this;
                        message.MessageText.Text = "Please Remove Spaces from your Entry";
                        message.MessageTitle.Text = "Invalid URL";
                        message.ErrorIcon.Visibility = System.Windows.Visibility.Hidden;
                        message.AlertIcon.Visibility = System.Windows.Visibility.Visible;
                        message.InfoIcon.Visibility = System.Windows.Visibility.Hidden;

                        message.btnCancel.Visibility = System.Windows.Visibility.Hidden;
                        message.btnNo.Visibility = System.Windows.Visibility.Hidden;
                        message.btnOK.Visibility = System.Windows.Visibility.Visible;
                        message.btnSubmit.Visibility = System.Windows.Visibility.Hidden;
                        message.btnYes.Visibility = System.Windows.Visibility.Hidden;

                        message.ShowDialog();
                    }
                    if (addWLtextbox.Text.Length <= 3)
                    {
                        message = new Message();
                        message.Owner = this;
                        message.MessageText.Text = "Please enter a Valid URL";
                        message.MessageTitle.Text = "Invalid URL";
                        message.ErrorIcon.Visibility = System.Windows.Visibility.Hidden;
                        message.AlertIcon.Visibility = System.Windows.Visibility.Visible;
                        message.InfoIcon.Visibility = System.Windows.Visibility.Hidden;

                        message.btnCancel.Visibility = System.Windows.Visibility.Hidden;
                        message.btnNo.Visibility = System.Windows.Visibility.Hidden;
                        message.btnOK.Visibility = System.Windows.Visibility.Visible;
                        message.btnSubmit.Visibility = System.Windows.Visibility.Hidden;
                        message.btnYes.Visibility = System.Windows.Visibility.Hidden;

                        message.ShowDialog();
                    }
                    // This check requires non-empty text without spaces: an empty box triggers
                    // only the length message above.
                    if (!addWLtextbox.Text.Contains(".") && (!addWLtextbox.Text.Contains(" ") && (addWLtextbox.Text.Length != 0)))
                    {
                        message = new Message();
                        message.Owner = this;
                        message.MessageText.Text = "Please Add a Domain suffix";
                        message.MessageTitle.Text = "Invalid URL";
                        message.ErrorIcon.Visibility = System.Windows.Visibility.Hidden;
                        message.AlertIcon.Visibility = System.Windows.Visibility.Visible;
                        message.InfoIcon.Visibility = System.Windows.Visibility.Hidden;

                        message.btnCancel.Visibility = System.Windows.Visibility.Hidden;
                        message.btnNo.Visibility = System.Windows.Visibility.Hidden;
                        message.btnOK.Visibility = System.Windows.Visibility.Visible;
                        message.btnSubmit.Visibility = System.Windows.Visibility.Hidden;
                        message.btnYes.Visibility = System.Windows.Visibility.Hidden;

                        message.ShowDialog();
                    }
                }
                // This is exactly the negation of the failure condition above, so an entry reaches
                // the write only when no message was shown.
                if (!addWLtextbox.Text.Contains(" ") && (addWLtextbox.Text.Length >= 4) && (addWLtextbox.Text != "Enter a Website to Whitelist") && (addWLtextbox.Text.Contains(".")))
                {
                    String UserTEMP = Directory.GetParent(Environment.GetEnvironmentVariable("TEMP")).FullName;



                    // All lines are read into memory before the StreamWriter opens, because that
                    // constructor truncates the file. The old lines are then written back,
                    // followed by the new entry.
                    string[] whitelistfull = File.ReadAllLines(UserTEMP + @"\Ellalio\EllaLioFiles\CookieWhitelist.txt").ToArray();

                    using (StreamWriter file = new StreamWriter(Directory.GetParent(Environment.GetEnvironmentVariable("TEMP")).FullName + @"\Ellalio\EllaLioFiles\CookieWhitelist.txt"))
                    {
                        foreach (String i in whitelistfull)
                            file.WriteLine(i);

                        file.WriteLine(addWLtextbox.Text);
                    }
                    // Reloading refreshes both the view and the CookieWhitelist array from the
                    // rewritten file before the text box is emptied.
                    ListView_Open();
                    addWLtextbox.Text = "";
                }
            }
        }

        private void addWLtextbox_GotFocus(object sender, RoutedEventArgs e)
        {
            // Clears the placeholder on focus so that typing does not append to it; any other text
            // is left as is.
            if (addWLtextbox.Text == "Enter a Website to Whitelist")
            {
                addWLtextbox.Text = "";
            }
        }

        /// <summary>
        /// Removes from the file every line equal to the content of any selected item, then
        /// reloads. SelectedIndex -1 means nothing is selected, and the file is not touched.
        /// Because matching is by text, deleting one of two identical lines removes both.
        /// </summary>
        private void btnWhitleistDelete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int index = WhitelistView.SelectedIndex;
                if (index != -1)
                {
                    String UserTEMP = Directory.GetParent(Environment.GetEnvironmentVariable("TEMP")).FullName;

                    // Read fully before the truncating StreamWriter below opens the same path.
                    string[] templist = File.ReadAllLines(UserTEMP + @"\Ellalio\EllaLioFiles\CookieWhitelist.txt").ToArray();

                    using (StreamWriter file = new StreamWriter(Directory.GetParent(Environment.GetEnvironmentVariable("TEMP")).FullName + @"\Ellalio\EllaLioFiles\CookieWhitelist.txt"))
                    {
                        foreach (String i in templist)
                        {
                            bool selected = false;
                            // Each file line is compared with every selected item through the same
                            // ToString form used when adding; a line is written back only if no
                            // selected item matches it.
                            foreach (ListViewItem SelectedListViewItem in WhitelistView.SelectedItems)
                            {
                                String cast = SelectedListViewItem.ToString();
                                String dequeued = "System.Windows.Controls.ListViewItem: " + i;
                                if (dequeued == cast)
                                {
                                    selected = true;
                                }
                            }
                            if (!selected)
                            {
                                file.WriteLine(i);
                            }

                        }
                    }
                    ListView_Open();
                }
            }
            catch (Exception ex)
            {
                // Errors from reading or rewriting the file are logged, and the list view is not
                // reloaded.
                Helper.WriteLogEntries(ex, "btnWhitleistDelete_Click");
            }
        }

        /// <summary>
        /// Stores true only when the main window reports IE as available. Otherwise nothing is
        /// written and no message is shown, so the toggle stays checked while the stored value is
        /// unchanged.
        /// </summary>
        private void tglCCIE_Checked(object sender, RoutedEventArgs e)
        {
            if (UniMainWindow.IsIEAvailable)
            {
                try
                {
                    configKeyHelper.Update("ScheduleClearCookiesIE", "true");
                }
                catch (Exception ex)
                {
                    Helper.WriteLogEntries(ex, "tglCCIE_Checked");
                }
            }
        }

        /// <summary>
        /// If Chrome is available, the flag is stored at once. Otherwise a warning is shown, and
        /// when it returns true the toggle is unchecked again, which raises tglCCCH_Unchecked and
        /// stores "false". This handler also runs when LoadSettingsValue sets the toggle from
        /// configuration.
        /// </summary>
        private void tglCCCH_Checked(object sender, RoutedEventArgs e)
        {
            if (UniMainWindow.IsCHAvailable)
            {
                try
                {
                    configKeyHelper.Update("ScheduleClearCookiesCH", "true");
                }
                catch (Exception ex)
                {
                    Helper.WriteLogEntries(ex, "tglCCCH_Checked");
                }
            }
            else
            {
                Message message = new Message();
                message.Owner = this;
                message.MessageText.Text = "Google Chrome Must Be Installed ToActivate EllaLio";
                message.MessageTitle.Text = "Alert Chrome Is Not Installed";
                message.ErrorIcon.Visibility = System.Windows.Visibility.Hidden;
                message.AlertIcon.Visibility = System.Windows.Visibility.Visible;
                message.InfoIcon.Visibility = System.Windows.Visibility.Hidden;

                message.btnCancel.Visibility = System.Windows.Visibility.Hidden;
                message.btnNo.Visibility = System.Windows.Visibility.Hidden;
                message.btnOK.Visibility = System.Windows.Visibility.Visible;
                message.btnSubmit.Visibility = System.Windows.Visibility.Hidden;
                message.btnYes.Visibility = System.Windows.Visibility.Hidden;

                bool? result = message.ShowDialog();

                if (result == true)
                {
                    tglCCCH.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Follows the Chrome handler's flow, using IsFFAvailable and the ScheduleClearCookiesFF
        /// key.
        /// </summary>
        private void tglCCFF_Checked(object sender, RoutedEventArgs e)
        {
            if (UniMainWindow.IsFFAvailable)
            {
                try
                {
                    configKeyHelper.Update("ScheduleClearCookiesFF", "true");
                }
                catch (Exception ex)
                {
                    Helper.WriteLogEntries(ex, "tglCCFF_Checked");
                }
            }
            else
            {
                Message message = new Message();
                message.Owner = this;
                message.MessageText.Text = "Firefox Must Be Installed To Activate EllaLioProtection";
                message.MessageTitle.Text = "ALERT Firefox Not Installed";
                message.ErrorIcon.Visibility = System.Windows.Visibility.Hidden;
                message.AlertIcon.Visibility = System.Windows.Visibility.Visible;
                message.InfoIcon.Visibility = System.Windows.Visibility.Hidden;

                message.btnCancel.Visibility = System.Windows.Visibility.Hidden;
                message.btnNo.Visibility = System.Windows.Visibility.Hidden;
                message.btnOK.Visibility = System.Windows.Visibility.Visible;
                message.btnSubmit.Visibility = System.Windows.Visibility.Hidden;
                message.btnYes.Visibility = System.Windows.Visibility.Hidden;

                bool? result = message.ShowDialog();

                if (result == true)
                {
                    tglCCFF.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Writes the key without consulting the main window's availability, so an Edge toggle
        /// labelled not installed can still be stored as true.
        /// </summary>
        private void tglCCEdge_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                configKeyHelper.Update("ScheduleClearCookiesEdge", "true");
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "tglCCEdge_Checked");
            }
        }

        /// <summary>
        /// Follows the Chrome handler's flow, using IsOperaAvailable and the
        /// ScheduleClearCookiesOpera key.
        /// </summary>
        private void tglCCOpera_Checked(object sender, RoutedEventArgs e)
        {
            if (UniMainWindow.IsOperaAvailable)
            {
                try
                {
                    configKeyHelper.Update("ScheduleClearCookiesOpera", "true");
                }
                catch (Exception ex)
                {
                    Helper.WriteLogEntries(ex, "tglCCOpera_Checked");
                }
            }
            else
            {
                Message message = new Message();
                message.Owner = this;
                message.MessageText.Text = "Opera Must Be Installed To Activate EllaLio Protection";
                message.MessageTitle.Text = "Alert Opera Is Not Installed";
                message.ErrorIcon.Visibility = System.Windows.Visibility.Hidden;
                message.AlertIcon.Visibility = System.Windows.Visibility.Visible;
                message.InfoIcon.Visibility = System.Windows.Visibility.Hidden;

                message.btnCancel.Visibility = System.Windows.Visibility.Hidden;
                message.btnNo.Visibility = System.Windows.Visibility.Hidden;
                message.btnOK.Visibility = System.Windows.Visibility.Visible;
                message.btnSubmit.Visibility = System.Windows.Visibility.Hidden;
                message.btnYes.Visibility = System.Windows.Visibility.Hidden;

                bool? result = message.ShowDialog();

                if (result == true)
                {
                    tglCCOpera.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Unchecked handlers store false unconditionally, including when a Checked handler resets
        /// its toggle after an unavailable-browser warning.
        /// </summary>
        private void tglCCOpera_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                configKeyHelper.Update("ScheduleClearCookiesOpera", "false");
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "tglCCOpera_Unchecked");
            }
        }

        private void tglCCEdge_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                configKeyHelper.Update("ScheduleClearCookiesEdge", "false");
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "tglCCEdge_Unchecked");
            }
        }

        private void tglCCCH_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                configKeyHelper.Update("ScheduleClearCookiesCH", "false");
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "tglCCCH_Unchecked");
            }
        }

        private void tglCCFF_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                configKeyHelper.Update("ScheduleClearCookiesFF", "false");
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "tglCCFF_Unchecked");
            }
        }

        /// <summary>
        /// Writes false even when IE was unavailable and its Checked handler had written nothing.
        /// </summary>
        private void tglCCIE_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                configKeyHelper.Update("ScheduleClearCookiesIE", "false");
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "tglCCIE_Unchecked");
            }
        }

        /// <summary>
        /// Pushes stored configuration into the controls. Each assignment that changes a toggle's
        /// IsChecked or the combo's SelectedIndex raises its handler, so values are written back
        /// during loading. A Chrome, Firefox or Opera toggle stored as true while that browser is
        /// unavailable shows its warning while the window is being built.
        /// </summary>
        public void LoadSettingsValue()
        {

            try
            {
                // Convert.ToBoolean treats a null value as false and parses "true" or "false"
                // case-insensitively. Any other text throws, the catch logs it, and the remaining
                // controls keep their current state.
                bool clearIE = Convert.ToBoolean(configKeyHelper.GetAppValue("ScheduleClearCookiesIE"));
                bool clearCH = Convert.ToBoolean(configKeyHelper.GetAppValue("ScheduleClearCookiesCH"));
                bool clearFF = Convert.ToBoolean(configKeyHelper.GetAppValue("ScheduleClearCookiesFF"));
                bool clearEdge = Convert.ToBoolean(configKeyHelper.GetAppValue("ScheduleClearCookiesEdge"));
                bool clearOpera = Convert.ToBoolean(configKeyHelper.GetAppValue("ScheduleClearCookiesOpera"));
                bool clearEnabled = Convert.ToBoolean(configKeyHelper.GetAppValue("EnabledSchedCookieClearing"));
                

                tglCCIE.IsChecked = clearIE;
                tglCCCH.IsChecked = clearCH;
                tglCCFF.IsChecked = clearFF;
                tglCCEdge.IsChecked = clearEdge;
                tglCCOpera.IsChecked = clearOpera;

                string clearingInterval = configKeyHelper.GetAppValue("ClearCookiesInterval");

                // Interval strings map to combo indices: "168" to 0, "24" to 1, "12" to 2, "6" to
                // 3, "3" to 4 and "1" to 5. An enabled schedule with any other string leaves the
                // combo selection unchanged.
                if (clearEnabled == true)
                {
                    if (clearingInterval == "168")
                    {
                        CCIComboBox.SelectedIndex = 0;
                    }
                    if (clearingInterval == "24")
                    {
                        CCIComboBox.SelectedIndex = 1;
                    }
                    if (clearingInterval == "12")
                    {
                        CCIComboBox.SelectedIndex = 2;
                    }
                    if (clearingInterval == "6")
                    {
                        CCIComboBox.SelectedIndex = 3;
                    }
                    if (clearingInterval == "3")
                    {
                        CCIComboBox.SelectedIndex = 4;
                    }
                    if (clearingInterval == "1")
                    {
                        CCIComboBox.SelectedIndex = 5;
                    }
                }
                // A disabled schedule selects index 6 whatever interval is stored; if the
                // selection changes, ComboBox_SelectionChanged runs and writes the disabled flag
                // again.
                if (clearEnabled == false)
                {
                    CCIComboBox.SelectedIndex = 6;
                }

            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "LoadSettingsValue");
            }
        }

        /// <summary>
        /// Reverses the mapping in LoadSettingsValue: indices 0 to 5 write ClearCookiesInterval, so
        /// index 2 writes "12". These indices do not set EnabledSchedCookieClearing to true; that
        /// happens only in btnCloseWhitelistSetting_Click. Index 6 writes the disabled flag at once
        /// and leaves the stored interval as it was, and Cancel does not undo it.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (CCIComboBox.SelectedIndex == 0)
            {
                configKeyHelper.Update("ClearCookiesInterval", "168");
            }
            if (CCIComboBox.SelectedIndex == 1)
            {
                configKeyHelper.Update("ClearCookiesInterval", "24");
            }
            if (CCIComboBox.SelectedIndex == 2)
            {
                configKeyHelper.Update("ClearCookiesInterval", "12");
            }
            if (CCIComboBox.SelectedIndex == 3)
            {
                configKeyHelper.Update("ClearCookiesInterval", "6");
            }
            if (CCIComboBox.SelectedIndex == 4)
            {
                configKeyHelper.Update("ClearCookiesInterval", "3");
            }
            if (CCIComboBox.SelectedIndex == 5)
            {
                configKeyHelper.Update("ClearCookiesInterval", "1");
            }
            if (CCIComboBox.SelectedIndex == 6)
            {
                configKeyHelper.Update("EnabledSchedCookieClearing", "false");
            }

        }
    }
}

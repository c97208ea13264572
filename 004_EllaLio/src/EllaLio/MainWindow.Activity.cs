/*
 * Code-behind for the main window that drives the VPN status panel, the activity and tracking
 * lists, the tracking-attempt counter, default configuration keys and per-browser detection. The
 * list readers pull rows from ellaLioEntriesHelper and show at most 100 of them, while
 * btnClear_Click deletes stored rows and resets the counter state that GetTrackingCount later
 * rebuilds. GetTrackingCount, EnsureDBEntries and GetBrowserDetails all read and write keys
 * through configKeyHelper, so the defaults written by EnsureDBEntries are what the other two read.
 * Nearly every method catches exceptions and passes them to Helper.WriteLogEntries instead of
 * letting them reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
namespace EllaLio
{
  using System;
  using System.Windows;
  using System.Windows.Controls;
  using System.Collections.Generic;
  using System.Windows.Threading;
  using Hardcodet.Wpf.TaskbarNotification;
  using Priroto.ModelHelper;
  using System.Linq;
  using System.Data.SqlServerCe;
  using System.Data;
  using GalveVel.ModelHelper;

  public partial class MainWindow : Window
  {
    /// <summary>
    /// Puts the VPN panel into its in-progress "Deactivating" look: status and label turn blue, the
    /// activating image replaces the enabled one, and dTVPNConnecting is stopped.
    /// vpnDeactivatedInterface is the matching final state.
    /// </summary>
    public void vpnDeactivatingInterface()
    {
      try
      {
        txtVPNStatus.Text = "Deactivating...";
        // The colour is parsed from an ARGB hex string on every call and wrapped in a new
        // SolidColorBrush. The same pattern, with a different colour, is used for the label below.
        txtVPNStatus.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF002EFF"));
        lblVPNProtection.Text = "Deactivating VPN Protection...";
        lblVPNProtection.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF002EFF"));
        imgVPNEnabled.Visibility = System.Windows.Visibility.Hidden;
        imgVPNActivating.Visibility = System.Windows.Visibility.Visible;
        // Stopping dTVPNConnecting here halts whatever it drives while the disconnect runs. The
        // deactivated state stops it again, so either method alone leaves it stopped.
        dTVPNConnecting.Stop();

      }
      catch (Exception ex)
      {
        Helper.WriteLogEntries(ex, "vpnDeactivatingInterface");
      }
    }

    /// <summary>
    /// Sets the final "Not Connected" look. Status and label turn red, the disabled image is shown,
    /// and both the enabled and activating images are hidden, whichever one the previous state left
    /// visible.
    /// </summary>
    public void vpnDeactivatedInterface()
    {
      try
      {
            // Blocks the calling thread for one second before the controls change, so the
            // in-progress look stays on screen for at least that long.
            System.Threading.Thread.Sleep(1000);
            txtVPNStatus.Text = "Not Connected";
            txtVPNStatus.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFC91C2A"));
            lblVPNProtection.Text = "VPN Protection is not Enabled";
            lblVPNProtection.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFC91C2A"));
            imgVPNDisabled.Visibility = System.Windows.Visibility.Visible;
            imgVPNEnabled.Visibility = System.Windows.Visibility.Hidden;
            imgVPNActivating.Visibility = System.Windows.Visibility.Hidden;
            dTVPNConnecting.Stop();

      }
      catch (Exception ex)
      {
        Helper.WriteLogEntries(ex, "vpnDeactivatedInterface");
      }
    }

    /// <summary>
    /// Opens the update service via Uc.OpenUpdateSrv, passing UpdateResultProc as the callback,
    /// then reports the outcome in a GalveVel.Message dialog owned by this window.
    /// </summary>
    public void btnUpdateSoftware_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        GalveVel.Message msg = new GalveVel.Message();
        msg.Owner = this;
        // rs carries ErrorStatus and ErrorMessage. The branch below shows ErrorMessage with the
        // error icon and only an OK button whenever ErrorStatus is false.
        Upd.ReturnStatus rs = Uc.OpenUpdateSrv(UpdateResultProc);
        if (!rs.ErrorStatus)
        {
          msg.MessageText.Text = rs.ErrorMessage;
          msg.MessageTitle.Text = "Error";
          msg.ErrorIcon.Visibility = Visibility.Visible;
          msg.AlertIcon.Visibility = Visibility.Collapsed;
          msg.InfoIcon.Visibility = Visibility.Collapsed;
          msg.btnCancel.Visibility = Visibility.Collapsed;
          msg.btnNo.Visibility = Visibility.Collapsed;
          msg.btnOK.Visibility = Visibility.Visible;
          msg.btnSubmit.Visibility = Visibility.Collapsed;
          msg.btnYes.Visibility = Visibility.Collapsed;
          msg.ShowDialog();
        }
       
        else
        {
          // When ErrorStatus is true, a dialog appears only if IsUptoDate is already set.
          // Otherwise this handler shows nothing.
          if (IsUptoDate)
          {
            msg.MessageText.Text = "Your software is currently up to date.";
            msg.MessageTitle.Text = "Update Status";
            msg.ErrorIcon.Visibility = Visibility.Collapsed;
            msg.AlertIcon.Visibility = Visibility.Collapsed;
            msg.InfoIcon.Visibility = Visibility.Visible;
            msg.btnCancel.Visibility = Visibility.Collapsed;
            msg.btnNo.Visibility = Visibility.Collapsed;
            msg.btnOK.Visibility = Visibility.Visible;
            msg.btnSubmit.Visibility = Visibility.Collapsed;
            msg.btnYes.Visibility = Visibility.Collapsed;
            msg.ShowDialog();
          }
        }
      }
      catch (Exception ex)
      {
        Helper.WriteLogEntries(ex, "btnSubmitReport_Click");
      }
    }



    /// <summary>
    /// Asks for Yes/No confirmation, then deletes the stored entries that belong to the selected
    /// tab. Only a true result from ShowDialog goes ahead.
    /// </summary>
    private void btnClear_Click(object sender, RoutedEventArgs e)
    {
      GalveVel.Message msg = new GalveVel.Message();
      msg.Owner = this;
      msg.MessageText.Text = "Are you sure you want to clear Tracking Activity?";
      msg.MessageTitle.Text = "Alert";
      msg.ErrorIcon.Visibility = Visibility.Collapsed;
      msg.AlertIcon.Visibility = Visibility.Visible;
      msg.InfoIcon.Visibility = Visibility.Collapsed;
      msg.btnCancel.Visibility = Visibility.Collapsed;
      msg.btnNo.Visibility = Visibility.Visible;
      msg.btnOK.Visibility = Visibility.Collapsed;
      msg.btnSubmit.Visibility = Visibility.Collapsed;
      msg.btnYes.Visibility = Visibility.Visible;
      if (msg.ShowDialog() == true)
      {
        try
        {
          // Each tab maps to its own delete call. Deleting all activity or tracking rows also
          // resets trackingCounter to 0 and sets IsFirstTime, so the next GetTrackingCount takes a
          // fresh baseline instead of subtracting an old one.
          if (tbAllActivity.IsSelected)
          {
            ellaLioEntriesHelper.Delete();
            txtTrackingAttempt.Text = "0";
            trackingCounter = 0;
            IsFirstTime = true;
          }
          else if (tbFingerPrintRec.IsSelected)
          {
            // Deleting fingerprint records leaves the tracking counter and its baseline unchanged.
            ellaLioEntriesHelper.DeleteDG();
          }
          else if (tbTrackingAttempts.IsSelected)
          {
            ellaLioEntriesHelper.DeleteTracking();
            txtTrackingAttempt.Text = "0";
            trackingCounter = 0;
            IsFirstTime = true;
            // After clearing tracking rows, the empty message and listViewEllaLio are both made
            // visible.
            txtEmptymsg.Visibility = System.Windows.Visibility.Visible;
            listViewEllaLio.Visibility = System.Windows.Visibility.Visible;
          }
          // All three list views are emptied, whichever tab was cleared. They refill only when
          // their Read methods run again.
          listViewAllAtivity.Items.Clear();
          listViewFG.Items.Clear();
          listViewEllaLio.Items.Clear();
        }
        catch (Exception ex)
        {
          Helper.WriteLogEntries(ex, "btnClearNetFilter_Click");
        }
      }
    }



    /// <summary>
    /// Rebuilds listViewEllaLio from ellaLioEntriesHelper.GetEllaLioList and toggles the empty
    /// message according to the row count.
    /// </summary>
    private void ReadTrackingEntries()
    {
      try
      {
        // The null check guards against a call before the list view exists. Existing items are
        // removed so rows are not appended twice.
        if (listViewEllaLio != null)
          if (listViewEllaLio.Items.Count > 0)
            listViewEllaLio.Items.Clear();

        List<EllaLioList> ellaLioList = new List<EllaLioList>();
        ellaLioList = ellaLioEntriesHelper.GetEllaLioList();
        // The visibility switch uses the full count, taken before the 100-row cap below.
        int tmpCount = ellaLioList.Count();

        if (tmpCount > 0)
        {
          txtEmptymsg.Visibility = System.Windows.Visibility.Collapsed;
          listViewEllaLio.Visibility = System.Windows.Visibility.Visible;
        }
        else if (tmpCount == 0)
        {
          txtEmptymsg.Visibility = System.Windows.Visibility.Visible;
          listViewEllaLio.Visibility = System.Windows.Visibility.Collapsed;

        }


        // Only the first 100 rows in list order are shown. For example, 250 rows give tmpCount 100
        // and items 0 to 99.
        if (tmpCount > 100)
          tmpCount = 100;

        for (int i = 0; i < tmpCount; i++)
        {
          listViewEllaLio.Items.Add(ellaLioList[i]);
        }

      }
      catch (Exception ex)
      {
        Helper.WriteLogEntries(ex, "ReadTrackingEntries");
      }
    }

    /// <summary>
    /// Derives how many tracking attempts occurred since a baseline and shows that number in
    /// txtTrackingAttempt. It also copies the raw total to the registry and may show a one-time
    /// prompt once the total reaches 50.
    /// </summary>
    public void GetTrackingCount()
    {
      try
      {
        int TrackingCount = 0;
        TrackingCount = ellaLioEntriesHelper.GetTrackingCount();
        // A negative total skips the counting step, but the registry write and the prompt checks
        // below still run with that value.
        if (TrackingCount < 0)
        { }
        else
        {
          // The first call after startup or a clear only stores the baseline. For example, a total
          // of 40 sets trackingCounter to 40 and displays nothing new.
          if (IsFirstTime)
          {
            trackingCounter = TrackingCount;
            IsFirstTime = false;
          }
          else
          {
            // On later calls the shown number is total minus baseline. With baseline 40 and total
            // 45, newTracking is 5.
            newTracking = TrackingCount - trackingCounter;
            // The "..." placeholder is turned into "0" first, because Convert.ToInt32 cannot parse
            // it.
            if (txtTrackingAttempt.Text == "...")
            {
              txtTrackingAttempt.Text = "0";
            }
            // IsTrackingvaluechanged is true only when the new difference exceeds the number
            // currently shown. With "3" shown and newTracking 5 it becomes true, and then "5" is
            // displayed.
            if (newTracking > System.Convert.ToInt32(txtTrackingAttempt.Text))
            {
              IsTrackingvaluechanged = true;
            }
            else
            {
              IsTrackingvaluechanged = false;
            }

            txtTrackingAttempt.Text = newTracking.ToString();
          }
        }


        

        // Opens the subkey under the current user's Uninstall hive for writing and stores the raw
        // total there. Nothing is written if the subkey does not exist.
        Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\ElvedorVersion", true);

        if (rk != null)
        {
          rk.SetValue("TrackingAttempts", TrackingCount.ToString());

          rk.Close();
        }

        // Makes sure SeeTrackingAttempts has a value before it is compared with "false" below.
        // This is the same update-then-insert pattern EnsureDBEntries uses.
        if (configKeyHelper.GetAppValue("SeeTrackingAttempts") == "")
        {
          configKeyHelper.Update("SeeTrackingAttempts", "false");
          if (configKeyHelper.GetAppValue("SeeTrackingAttempts") == "")
          {
            configKeyHelper.Insert("SeeTrackingAttempts", "false");
          }
        }

        // The 50 threshold is checked against the raw total, not the difference since the
        // baseline.
        if (TrackingCount >= 50)
        {
          if (configKeyHelper.GetAppValue("SeeTrackingAttempts") == "false")
          {
            ContinueNotifications l = new ContinueNotifications();
            l.Topmost = true;
            // Both outcomes set SeeTrackingAttempts to "true", so the ContinueNotifications dialog
            // appears at most once. A false result additionally sets IsTrackingNotify to "false".
            if (l.ShowDialog() == false)
            {
              configKeyHelper.Update("SeeTrackingAttempts", "true");
              configKeyHelper.Update("IsTrackingNotify", "false");
            }
            else
            {
              configKeyHelper.Update("SeeTrackingAttempts", "true");
            }
            
          }
        }


      }
      catch (Exception ex)
      {
        Helper.WriteLogEntries(ex, "GetTrackingCount");
      }
    }

    /// <summary>
    /// Gives each listed configuration key a default value if it currently reads as empty. Other
    /// methods read these keys, for example GetBrowserDetails and GetTrackingCount.
    /// </summary>
    public void EnsureDBEntries()
    {
      try
      {
        #region Insert Keys
        // For each key, an empty read first triggers Update. Insert is called only if the value
        // still reads empty after that, so Insert runs only when Update left nothing readable.
        if (configKeyHelper.GetAppValue("SeeTrackingAttempts") == "")
        {
          configKeyHelper.Update("SeeTrackingAttempts", "false");
          if (configKeyHelper.GetAppValue("SeeTrackingAttempts") == "")
          {
            configKeyHelper.Insert("SeeTrackingAttempts", "false");
          }
        }

        if (configKeyHelper.GetAppValue("EmailDontAsk") == "")
        {
          configKeyHelper.Update("EmailDontAsk", "false");
          if (configKeyHelper.GetAppValue("EmailDontAsk") == "")
          {
            configKeyHelper.Insert("EmailDontAsk", "false");
          }
        }

        if (configKeyHelper.GetAppValue("GlobalFGChangesOPERA") == "")
        {
          configKeyHelper.Update("GlobalFGChangesOPERA", "false");
          if (configKeyHelper.GetAppValue("GlobalFGChangesOPERA") == "")
          {
            configKeyHelper.Insert("GlobalFGChangesOPERA", "false");
          }
        }

        if (configKeyHelper.GetAppValue("GlobalFGChangesEDGE") == "")
        {
          configKeyHelper.Update("GlobalFGChangesEDGE", "false");
          if (configKeyHelper.GetAppValue("GlobalFGChangesEDGE") == "")
          {
            configKeyHelper.Insert("GlobalFGChangesEDGE", "false");
          }
        }

        if (configKeyHelper.GetAppValue("CookiesLastCleared") == "")
        {
          configKeyHelper.Update("CookiesLastCleared", "false");
          if (configKeyHelper.GetAppValue("CookiesLastCleared") == "")
          {
            configKeyHelper.Insert("CookiesLastCleared", "Never");
          }
        }



        if (configKeyHelper.GetAppValue("MinimizedAtStart") == "")
        {
          configKeyHelper.Update("MinimizedAtStart", "False");
          if (configKeyHelper.GetAppValue("MinimizedAtStart") == "")
          {
            configKeyHelper.Insert("MinimizedAtStart", "False");
          }
        }




        if (configKeyHelper.GetAppValue("HasSeenHowTo") == "")
        {
          configKeyHelper.Update("HasSeenHowTo", "True");
          if (configKeyHelper.GetAppValue("HasSeenHowTo") == "")
          {
            configKeyHelper.Insert("HasSeenHowTo", "True");
          }
        }


        if (configKeyHelper.GetAppValue("startEllaLioAtBoot") == "")
        {
          configKeyHelper.Update("startEllaLioAtBoot", "True");
          if (configKeyHelper.GetAppValue("startEllaLioAtBoot") == "")
          {
            configKeyHelper.Insert("startEllaLioAtBoot", "True");
          }
        }




        if (configKeyHelper.GetAppValue("sent30DayEmail") == "")
        {
          configKeyHelper.Update("sent30DayEmail", "True");
          if (configKeyHelper.GetAppValue("sent30DayEmail") == "")
          {
            configKeyHelper.Insert("sent30DayEmail", "True");
          }
        }


        if (configKeyHelper.GetAppValue("isEllaLioElite") == "")
        {
          configKeyHelper.Update("isEllaLioElite", "false");
          if (configKeyHelper.GetAppValue("isEllaLioElite") == "")
          {
            configKeyHelper.Insert("isEllaLioElite", "false");
          }
        }




        if (configKeyHelper.GetAppValue("vpnUsername") == "")
        {
          configKeyHelper.Update("vpnUsername", "null");
          if (configKeyHelper.GetAppValue("vpnUsername") == "")
          {
            configKeyHelper.Insert("vpnUsername", "null");
          }
        }



        if (configKeyHelper.GetAppValue("vpnPassword") == "")
        {
          configKeyHelper.Update("vpnPassword", "null");
          if (configKeyHelper.GetAppValue("vpnPassword") == "")
          {
            configKeyHelper.Insert("vpnPassword", "null");
          }
        }


        if (configKeyHelper.GetAppValue("ClearCookiesInterval") == "")
        {
          configKeyHelper.Update("ClearCookiesInterval", "null");
          if (configKeyHelper.GetAppValue("ClearCookiesInterval") == "")
          {
            configKeyHelper.Insert("ClearCookiesInterval", "168");
          }
        }

        if (configKeyHelper.GetAppValue("ScheduleClearCookiesIE") == "")
        {
          configKeyHelper.Update("ScheduleClearCookiesIE", "false");
          if (configKeyHelper.GetAppValue("ScheduleClearCookiesIE") == "")
          {
            configKeyHelper.Insert("ScheduleClearCookiesIE", "false");
          }
        }
        if (configKeyHelper.GetAppValue("ScheduleClearCookiesCH") == "")
        {
          configKeyHelper.Update("ScheduleClearCookiesCH", "false");
          if (configKeyHelper.GetAppValue("ScheduleClearCookiesCH") == "")
          {
            configKeyHelper.Insert("ScheduleClearCookiesCH", "false");
          }
        }

        if (configKeyHelper.GetAppValue("ScheduleClearCookiesFF") == "")
        {
          configKeyHelper.Update("ScheduleClearCookiesFF", "false");
          if (configKeyHelper.GetAppValue("ScheduleClearCookiesFF") == "")
          {
            configKeyHelper.Insert("ScheduleClearCookiesFF", "false");
          }
        }


        if (configKeyHelper.GetAppValue("ScheduleClearCookiesEdge") == "")
        {
          configKeyHelper.Update("ScheduleClearCookiesEdge", "false");
          if (configKeyHelper.GetAppValue("ScheduleClearCookiesEdge") == "")
          {
            configKeyHelper.Insert("ScheduleClearCookiesEdge", "false");
          }
        }


        if (configKeyHelper.GetAppValue("ScheduleClearCookiesOpera") == "")
        {
          configKeyHelper.Update("ScheduleClearCookiesOpera", "false");
          if (configKeyHelper.GetAppValue("ScheduleClearCookiesOpera") == "")
          {
            configKeyHelper.Insert("ScheduleClearCookiesOpera", "false");
          }
        }

        if (configKeyHelper.GetAppValue("EnabledSchedCookieClearing") == "")
        {
          configKeyHelper.Update("EnabledSchedCookieClearing", "false");
          if (configKeyHelper.GetAppValue("EnabledSchedCookieClearing") == "")
          {
            configKeyHelper.Insert("EnabledSchedCookieClearing", "false");
          }
        }


        if (configKeyHelper.GetAppValue("HasSeenUACNotice") == "")
        {
          configKeyHelper.Update("HasSeenUACNotice", "false");
          if (configKeyHelper.GetAppValue("HasSeenUACNotice") == "")
          {
            configKeyHelper.Insert("HasSeenUACNotice", "false");
          }
        }


        #endregion


      }
      catch (Exception ex)
      {
        Helper.WriteLogEntries(ex, "EnsureDBEntries");
      }
    }

    /// <summary>
    /// Refills listViewFG with the strings from GetFGList, capped at 100 the same way as
    /// ReadTrackingEntries. It does not touch any empty-message control.
    /// </summary>
    private void ReadFingerprintEntries()
    {
      try
      {
        if (listViewFG != null)
          if (listViewFG.Items.Count > 0)
            listViewFG.Items.Clear();

        List<string> detail = new List<string>();
        detail = ellaLioEntriesHelper.GetFGList();
        int tmpCount = detail.Count();
        // The cap keeps the first 100 strings in the order GetFGList returns them.
        if (tmpCount > 100)
          tmpCount = 100;

        for (int i = 0; i < tmpCount; i++)
        {
          listViewFG.Items.Add(detail[i]);
        }

      }
      catch (Exception ex)
      {
        Helper.WriteLogEntries(ex, "ReadLogEntries");
      }
    }



    /// <summary>
    /// Refills listViewAllAtivity from GetAllActivityList, clearing it first and adding at most the
    /// first 100 rows.
    /// </summary>
    private void ReadAllActivity()
    {
      try
      {
        if (listViewAllAtivity != null)
          if (listViewAllAtivity.Items.Count > 0)
            listViewAllAtivity.Items.Clear();

        List<AllActivityList> ellaLioList = new List<AllActivityList>();
        ellaLioList = ellaLioEntriesHelper.GetAllActivityList();
        int tmpCount = ellaLioList.Count();

        // This method sets the empty-message and listViewEllaLio visibility from the all-activity
        // count, the same controls ReadTrackingEntries uses.
        if (tmpCount > 0)
        {
          txtEmptymsg.Visibility = System.Windows.Visibility.Collapsed;
          listViewEllaLio.Visibility = System.Windows.Visibility.Visible;
        }
        else if (tmpCount == 0)
        {
          txtEmptymsg.Visibility = System.Windows.Visibility.Visible;
          listViewEllaLio.Visibility = System.Windows.Visibility.Collapsed;

        }


        if (tmpCount > 100)
          tmpCount = 100;

        for (int i = 0; i < tmpCount; i++)
        {
          listViewAllAtivity.Items.Add(ellaLioList[i]);
        }

      }
      catch (Exception ex)
      {
        Helper.WriteLogEntries(ex, "ReadAllActivity");
      }
    }


    /// <summary>
    /// Detects installed browsers from the registry and sets each browser's availability flag and
    /// ON/OFF/NotInstalled images. The ON or OFF choice comes from the stored GlobalFGChanges value
    /// for that browser.
    /// </summary>
    public void GetBrowserDetails()
    {
      try
      {
        // The WOW6432Node path is tried first. The non-redirected path is opened only when that
        // one returns null.
        Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey
            ("SOFTWARE\\WOW6432Node\\Clients\\StartMenuInternet");
        if (rk == null)
          rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey
              ("SOFTWARE\\Clients\\StartMenuInternet");

        // Browser presence is decided by case-insensitive substring matches against these subkey
        // names.
        var names = rk.GetSubKeyNames();

        // These values go through Convert.ToBoolean, which throws on text that is not "true" or
        // "false". Any such failure is logged by the catch, and the controls not yet updated keep
        // their previous state.
        bool IEStatus = Convert.ToBoolean(configKeyHelper.GetAppValue("GlobalFGChangesIE"));
        bool FFStatus = Convert.ToBoolean(configKeyHelper.GetAppValue("GlobalFGChangesFF"));
        bool CHStatus = Convert.ToBoolean(configKeyHelper.GetAppValue("GlobalFGChangesCH"));
        bool OPStatus = Convert.ToBoolean(configKeyHelper.GetAppValue("GlobalFGChangesOPERA"));
        bool EDGEStatus = Convert.ToBoolean(configKeyHelper.GetAppValue("GlobalFGChangesEDGE"));
        if (names.Any(item => item.IndexOf("Google Chrome", StringComparison.CurrentCultureIgnoreCase) >= 0))
        {
          IsCHAvailable = true;
          if (CHStatus)
          {
            Chrome_ON.Visibility = System.Windows.Visibility.Visible;
            Chrome_OFF.Visibility = System.Windows.Visibility.Hidden;
            Chrome_NotInstalled.Visibility = Visibility.Hidden;
          }
          else
          {
            Chrome_ON.Visibility = System.Windows.Visibility.Hidden;
            Chrome_OFF.Visibility = System.Windows.Visibility.Visible;
            Chrome_NotInstalled.Visibility = Visibility.Hidden;
          }
        }
        else
        {
          // When a browser is not found, its stored flag is forced to "false", the NotInstalled
          // image is shown and its clear button is collapsed.
          IsCHAvailable = false;
          configKeyHelper.Update("GlobalFGChangesCH", "false");
          Chrome_ON.Visibility = System.Windows.Visibility.Hidden;
          Chrome_OFF.Visibility = System.Windows.Visibility.Hidden;
          Chrome_NotInstalled.Visibility = Visibility.Visible;
          btnClearChrome.Visibility = System.Windows.Visibility.Collapsed;
        }

        if (names.Any(item => item.IndexOf("FIREFOX.EXE", StringComparison.CurrentCultureIgnoreCase) >= 0))
        {
          IsFFAvailable = true;
          if (FFStatus)
          {
            Firefox_ON.Visibility = System.Windows.Visibility.Visible;
            Firefox_OFF.Visibility = System.Windows.Visibility.Hidden;
            Firefox_NotInstalled.Visibility = Visibility.Hidden;
          }
          else
          {
            Firefox_ON.Visibility = System.Windows.Visibility.Hidden;
            Firefox_OFF.Visibility = System.Windows.Visibility.Visible;
            Firefox_NotInstalled.Visibility = Visibility.Hidden;
          }
        }
        else
        {
          IsFFAvailable = false;
          configKeyHelper.Update("GlobalFGChangesFF", "false"); 
          Firefox_ON.Visibility = System.Windows.Visibility.Hidden;
          Firefox_OFF.Visibility = System.Windows.Visibility.Hidden;
          Firefox_NotInstalled.Visibility = Visibility.Visible;
          btnClearFF.Visibility = System.Windows.Visibility.Collapsed;
        }
        if (names.Any(item => item.IndexOf("IEXPLORE.EXE", StringComparison.CurrentCultureIgnoreCase) >= 0))
        {
          IsIEAvailable = true;
          btnClearIE.Visibility = System.Windows.Visibility.Visible;
          if (IEStatus)
          {
            IE_ON.Visibility = System.Windows.Visibility.Visible;
            IE_OFF.Visibility = System.Windows.Visibility.Hidden;
            IE_NotInstalled.Visibility = Visibility.Hidden;
          }
          else
          {
            IE_ON.Visibility = System.Windows.Visibility.Hidden;
            IE_OFF.Visibility = System.Windows.Visibility.Visible;
            IE_NotInstalled.Visibility = Visibility.Hidden;
          }
        }
        else
        {
          IsIEAvailable = false;
          configKeyHelper.Update("GlobalFGChangesIE", "false");
          IE_ON.Visibility = System.Windows.Visibility.Hidden;
          IE_OFF.Visibility = System.Windows.Visibility.Hidden;
          IE_NotInstalled.Visibility = Visibility.Visible;
          btnClearIE.Visibility = System.Windows.Visibility.Collapsed;
        }

        if (names.Any(item => item.IndexOf("Opera", StringComparison.CurrentCultureIgnoreCase) >= 0))
        {
          IsOperaAvailable = true;
          btnClearOpera.Visibility = System.Windows.Visibility.Visible;
          if (OPStatus)
          {
            Opera_ON.Visibility = System.Windows.Visibility.Visible;
            Opera_OFF.Visibility = System.Windows.Visibility.Hidden;
            Opera_NotInstalled.Visibility = Visibility.Hidden;
          }
          else
          {
            Opera_ON.Visibility = System.Windows.Visibility.Hidden;
            Opera_OFF.Visibility = System.Windows.Visibility.Visible;
            Opera_NotInstalled.Visibility = Visibility.Hidden;
          }
        }
        else
        {
          IsOperaAvailable = false;
          configKeyHelper.Update("GlobalFGChangesOPERA", "false"); 
          Opera_ON.Visibility = System.Windows.Visibility.Hidden;
          Opera_OFF.Visibility = System.Windows.Visibility.Hidden;
          Opera_NotInstalled.Visibility = Visibility.Visible;
          btnClearOpera.Visibility = System.Windows.Visibility.Collapsed;
        }

        // The Windows NT CurrentVersion key is looked up the same way, redirected path first, and
        // is used only to decide Edge availability.
        rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\Windows NT\\CurrentVersion");
        if (rk == null)
          rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion");

        // Convert.ToInt64 turns a missing CurrentMajorVersionNumber (null) into 0, which falls
        // into the not-available branch.
        Int64 MajorVersion = Convert.ToInt64(rk.GetValue("CurrentMajorVersionNumber"));
        // Edge counts as available only when the major version is exactly 10.
        if (MajorVersion == 10)
        {
          IsEdgeAvailable = true;
          btnClearEdge.Visibility = System.Windows.Visibility.Visible;
          if (EDGEStatus)
          {
            Edge_ON.Visibility = System.Windows.Visibility.Visible;
            Edge_OFF.Visibility = System.Windows.Visibility.Hidden;
            Edge_NotInstalled.Visibility = Visibility.Hidden;
          }
          else
          {
            Edge_ON.Visibility = System.Windows.Visibility.Hidden;
            Edge_OFF.Visibility = System.Windows.Visibility.Visible;
            Edge_NotInstalled.Visibility = Visibility.Hidden;
          }
        }
        else
        {
          IsEdgeAvailable = false;
          configKeyHelper.Update("GlobalFGChangesEDGE", "false"); 
          Edge_ON.Visibility = System.Windows.Visibility.Hidden;
          Edge_OFF.Visibility = System.Windows.Visibility.Hidden;
          Edge_NotInstalled.Visibility = Visibility.Visible;
          btnClearEdge.Visibility = System.Windows.Visibility.Collapsed;
        }


      }
      catch (Exception ex)
      {
        Helper.WriteLogEntries(ex, "GetBrowserDetails");
      }
    }


    private void Window_Closed(object sender, EventArgs e)
    {
    }




    /// <summary>
    /// Any change to the maximized state is reverted to Normal, so the window never stays
    /// maximized.
    /// </summary>
    private void OnWindowStateChanged(object sender, EventArgs e)
    {
      try
      {
        if (this.WindowState == WindowState.Maximized)
        {
          this.WindowState = WindowState.Normal;
        }
      }
      catch (Exception ex)
      {
        Helper.WriteLogEntries(ex, "OnWindowStateChanged");
      }
    }





    private void btnMinimize_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        this.WindowState = WindowState.Minimized;
        // ShowInTaskbar is set to true so the minimized window keeps a taskbar entry to restore
        // from.
        this.ShowInTaskbar = true;
      }
      catch (Exception ex)
      {
        Helper.WriteLogEntries(ex, "OnWindowStateChanged");
      }
    }
    private void btnGotoSetting_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        // The settings window receives this instance in its constructor and is shown modally with
        // this window as owner.
        settings oWindow = new settings(this);
        oWindow.Owner = this;
        oWindow.ShowDialog();
      }
      catch (Exception ex)
      {
        Helper.WriteLogEntries(ex, "btnGotoSetting_Click");
      }
    }
    /// <summary>
    /// Opens a fixed web page through LaunchBrowserToURL. The two handlers below follow the same
    /// pattern with their own pages.
    /// </summary>
    private void btnDigitalFingerprint_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        string vpnurl = @"https://privacy-vendor.example/what-is-fingerprinting";
        this.LaunchBrowserToURL(vpnurl);

      }
      catch (Exception ex)
      {
        Helper.WriteLogEntries(ex, "btnGotoSetting_Click");
      }
    }
    private void btnWhatIsVPN_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        string vpnurl = @"https://privacy-vendor.example/blog/what-is-vpn";
        this.LaunchBrowserToURL(vpnurl);
        
      }
      catch (Exception ex)
      {
        Helper.WriteLogEntries(ex, "btnGotoSetting_Click");
      }
    }

    private void btnSignUpForVPN_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        string vpnurl = @"https://privacy-vendor.example/secure-store/buy-vpn";
        this.LaunchBrowserToURL(vpnurl);

      }
      catch (Exception ex)
      {
        Helper.WriteLogEntries(ex, "btnGotoSetting_Click");
      }
    }








  }
}

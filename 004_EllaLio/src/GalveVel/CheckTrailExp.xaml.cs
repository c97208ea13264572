/*
 * Shows a trial-status window with two values filled in once by the constructor: the
 * blocked-tracking count, zero-padded to three digits, and the days left, clamped at zero. The
 * count comes from EllaLioEntriesHelper and the days from Kc. The buttons either close the window
 * or open the modal TrialExpired window with the same Kc and Aa, and the links hand a URI to
 * Process.Start. Most handlers log exceptions through Helper.WriteLogEntries rather than
 * rethrowing; the purchase link and its two colour handlers do not.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Ekc;
using Priroto.ModelHelper;
using System.Diagnostics;
using System.Windows.Navigation;
using System.Windows.Controls;
using System.Windows.Media;
using GalveVel.ModelHelper;

namespace GalveVel
{
    /// <summary>
    /// CheckTrailExp.xaml 的互動邏輯
    /// </summary>
    public partial class CheckTrailExp : Window
    {
        /// <summary>
        /// Kc and Aa are kept only so they can be passed unchanged to TrialExpired; Kc also
        /// supplies DayLeftPeriod to the constructor.
        /// </summary>
        public KeyCheck Kc;
        public AutoActivation Aa;

         ConfigKeyHelper configKeyHelper = new ConfigKeyHelper();

        public CheckTrailExp( KeyCheck objKc,AutoActivation objAa)
        {
            try
            {
                InitializeComponent();

                Kc = objKc;
                Aa = objAa;

                

                EllaLioEntriesHelper helper = new EllaLioEntriesHelper();
                string Counter = Convert.ToString(helper.GetTrackingCount());

                // DayLeftPeriod goes through ToString and Convert.ToInt32, so text that is not an
                // integer throws here, and the day count is never set.
                int trialLeft = Convert.ToInt32(Kc.DayLeftPeriod.ToString());

                // A negative remainder such as -3 is shown as "0 days".
                if (trialLeft < 0)
                {
                    trialLeft = 0;
                }

                // The count is padded to three characters: 7 becomes "007", 42 becomes "042", and
                // 100 or more, such as 1234, is shown unchanged.
                if (int.Parse(Counter) < 10)
                {
                    txtTrackingAttemptsBlocked.Text = "00" + Counter;
                }
                else if (int.Parse(Counter) < 100)
                {
                    txtTrackingAttemptsBlocked.Text = "0" + Counter;
                }
                else
                {
                    txtTrackingAttemptsBlocked.Text = Counter;
                }

                txtDaysRemaining.Text = trialLeft.ToString() + " days";

            }
            catch (Exception Ex)
            {
                // Any failure during setup is only logged, so the window still opens, and any text
                // block not yet assigned keeps its value from the XAML.
                Helper.WriteLogEntries(Ex, "CheckTrailExp");
            }
        }

        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // ShowDialog blocks, so this window closes only after TrialExpired is dismissed.
                EllaLio.TrialExpired objTE = new EllaLio.TrialExpired(Kc,Aa);
                objTE.ShowDialog();

                
                this.Close();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "btnSubmit_Click");
            }
        }

        private void btnMainClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "btnMainClose_Click");
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Setting DialogResult closes a window opened with ShowDialog; on a window shown
                // any other way WPF throws InvalidOperationException, which is then logged.
                this.DialogResult = false;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "btnCancel_Click");
            }
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
                // Marking the event handled stops the hyperlink's own navigation from also
                // running.
                e.Handled = true;
                this.Close();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Hyperlink_RequestNavigate");
            }
        }

        private void Setting_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws unless the left mouse button is down; that exception is logged
                // here.
                this.DragMove();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Setting_MouseLeftButtonDown");
            }
        }

        private void trialContinue(object sender, EventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "trialContinue");
            }
        }

        private void mouseEnterTrialContinue(object sender, EventArgs e)
        {
            try
            {
                // The hover colours pair with mouseLeaveTrialContinue, which restores white.
                btnContinueTrial.Foreground = new SolidColorBrush(Colors.Yellow);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "mouseEnterTrialContinue");
            }
        }

        private void mouseLeaveTrialContinue(object sender, EventArgs e)
        {
            try
            {
                btnContinueTrial.Foreground = new SolidColorBrush(Colors.White);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "mouseLeaveTrialContinue");
            }
        }

        private void Hyperlink_RequestNavigate1(object sender, EventArgs e)
        {
            // Unlike the handlers above, this one has no try block, so an exception from
            // Process.Start propagates to the caller.
            Process.Start(new ProcessStartInfo("https://www.store.example/secure-store/buyfull.html"));
            this.Close();
        }
        private void btnGoWhite(object sender, EventArgs e)
        {
            btnPurchaseNow.Foreground = new SolidColorBrush(Colors.White);
        }

        private void btnGoBlack(object sender, EventArgs e)
        {
            btnPurchaseNow.Foreground = new SolidColorBrush(Colors.Black);
        }
        
    }
}

/*
 * Runs the trial and activation window. The constructor keeps the key-check and auto-activation
 * objects passed in, loads the string dictionary, and fills two labels: the blocked
 * tracking-attempt count and a continue-trial line showing the days left. The other handlers close
 * the window, open links with the system's default handler, drag the window and change text colour
 * on hover. Every method catches its own exceptions and writes them to Helper's log instead of
 * letting them escape.
 */
using Ekc;
using Priroto.ModelHelper;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Windows.Resources;
using System.Windows.Media;
using GalveVel;
using GalveVel.ModelHelper; 

namespace EllaLio
{
    public partial class Activate : Window
    {
        /// <summary>
        /// Stored from the constructor; its DayLeftPeriod supplies the number of trial days shown
        /// in the continue-trial label.
        /// </summary>
        public Ekc.KeyCheck Kc;
        public Ekc.AutoActivation Aa;

        ConfigKeyHelper configKeyHelper = new ConfigKeyHelper();
        /// <summary>
        /// SetLanguageDictionary fills this and merges it into the window's Resources; the
        /// constructor also reads this same instance directly for the CONTINUEFREETRIAL and
        /// DAYSLEFT strings.
        /// </summary>
        ResourceDictionary languageDictionary = new ResourceDictionary();
        public Activate(Ekc.KeyCheck objKc, Ekc.AutoActivation objAa)
        {
            try
            {
                // Kc must be set before DayLeftPeriod is read below; a null objKc throws there,
                // and the catch leaves both labels without their text.
                Kc = objKc;
                Aa = objAa;

                // InitializeComponent comes first so the named text blocks exist; the dictionary
                // is loaded next because the label text below is built from its entries.
                InitializeComponent();

                // set the language dictionary
                SetLanguageDictionary();

                EllaLioEntriesHelper ellaLioEntriesHelper = new EllaLioEntriesHelper();
                string trackingattemptcount = Convert.ToString(ellaLioEntriesHelper.GetTrackingCount());
                int trialexpirydays = Convert.ToInt32(Kc.DayLeftPeriod.ToString());
                // Pads the count to three digits: 7 becomes "007", 42 becomes "042", and 150 or
                // any value from 100 up is shown unchanged.
                if (int.Parse(trackingattemptcount) < 10)
                {
                    txtTrackingAttemptsBlocked.Text = "00" + trackingattemptcount;
                }
                else if (int.Parse(trackingattemptcount) < 100)
                {
                    txtTrackingAttemptsBlocked.Text = "0" + trackingattemptcount;
                }
                else
                {
                    txtTrackingAttemptsBlocked.Text = trackingattemptcount;
                }
                // With 5 days left this builds the CONTINUEFREETRIAL string, then " (5) ", then
                // the DAYSLEFT string.
                continueFreeTrialTextBlock.Text = Convert.ToString(languageDictionary["CONTINUEFREETRIAL"]) + " (" + trialexpirydays.ToString() + ") " + Convert.ToString(languageDictionary["DAYSLEFT"]);
            }
            catch (Exception ex)
            {
                // A failure is only logged, so the window still opens, with whatever text was set
                // before the exception.
                Helper.WriteLogEntries(ex, "Activate", "Error");
            }
        }

        #region Security

        public void SetLanguageDictionary()
        {
            try
            {
                // The relative URI is resolved against this window's own location in the assembly.
                languageDictionary.Source = new Uri("..\\Resources\\StringResource.xaml", UriKind.Relative);
                this.Resources.MergedDictionaries.Add(languageDictionary);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Activate => SetLanguageDictionary", "Error");
            }
        }

        private void btnActivateClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Activate => btnActivateClose_Click", "Error");
            }
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                // Hands the link's absolute URI to the shell so the system's default handler opens
                // it; Handled stops WPF from also trying to navigate.
                System.Diagnostics.Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
                e.Handled = true;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Activate => Hyperlink_RequestNavigate", "Error");
            }
        }

        private void Setting_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws InvalidOperationException unless the left mouse button is down;
                // that case is logged.
                this.DragMove();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Activate => Setting_MouseLeftButtonDown", "Error");
            }
        }

        #endregion

        #region Events
        private void trialContinue(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // Only closes the window; nothing else is changed on this path.
                Close();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Activate => trialContinue", "Error");
            }
        }

        private void mouseEnterTrialContinue(object sender, EventArgs e)
        {
            try
            {
                // Turns yellow on hover; mouseLeaveTrialContinue sets it back to white.
                continueFreeTrialTextBlock.Foreground = new SolidColorBrush(Colors.Yellow);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Activate => Setting_MouseLeftButtonDown", "Error");
            }
        }

        private void mouseLeaveTrialContinue(object sender, EventArgs e)
        {
            try
            {
                continueFreeTrialTextBlock.Foreground = new SolidColorBrush(Colors.White);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Activate => Setting_MouseLeftButtonDown", "Error");
            }
        }

        private void Hyperlink_RequestNavigate1(object sender, EventArgs e)
        {
            try
            {
                // Opens the fixed store page with the default handler and then closes the window;
                // if Process.Start throws, Close is skipped and the window stays open.
                System.Diagnostics.Process.Start(new ProcessStartInfo("https://www.vendor.example/secure-store/buyfull.html"));
                Close();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Activate => Hyperlink_RequestNavigate1", "Error");
            }
        }

        private void btnGoWhite(object sender, EventArgs e)
        {
            try
            {
                // btnGoWhite and btnGoBlack are a pair that swap the purchase button's text colour
                // between white and black.
                btnPurchaseNow.Foreground = new SolidColorBrush(Colors.White);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Activate => btnGoWhite", "Error");
            }
        }

        private void btnGoBlack(object sender, EventArgs e)
        {
            try
            {
                btnPurchaseNow.Foreground = new SolidColorBrush(Colors.Black);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Activate => btnGoBlack", "Error");
            }
        }

        #endregion


    }
}

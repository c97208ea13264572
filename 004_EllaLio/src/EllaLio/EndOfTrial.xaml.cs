/*
 * Shows the end-of-trial window and keeps the key-check and auto-activation objects passed in by
 * the caller. The close button and the continue-trial text both just close the window.
 * Hyperlink_RequestNavigate1 opens a fixed purchase page, closes, and then builds a TrialExpired
 * window with the same two objects. The other handlers open a hyperlink's target, recolour text on
 * hover, and drag the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Security.Cryptography;
using System.Diagnostics;

namespace EllaLio
{
    /// <summary>
    /// Interaction logic for EndOfTrial.xaml
    /// </summary>

    public partial class EndOfTrial : Window
    {

        /// <summary>
        /// Public and set only in the constructor, from whatever the caller passes, including null.
        /// They are passed on unchanged to TrialExpired.
        /// </summary>
        public Ekc.KeyCheck Kc;
        public Ekc.AutoActivation Aa;
        Priroto.ModelHelper.ConfigKeyHelper configKeyHelper = new Priroto.ModelHelper.ConfigKeyHelper();

        /// <summary>
        /// Constructor
        /// </summary>
        public EndOfTrial(Ekc.KeyCheck objKc, Ekc.AutoActivation objAa)
        {
            // Initialize the key objects.
            Kc = objKc;
            Aa = objAa;

            InitializeComponent();


        }

        private void btnActivateClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {

            try
            {

                Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
                // Handled is set only after Process.Start returns. If the start fails, the
                // exception is logged and the event stays unhandled.
                e.Handled = true;

            }

            catch (Exception err)
            {
                GalveVel.ModelHelper.Helper.WriteLogEntries(err, "Hyperlink_RequestNavigate");
            }

        }
        private void Setting_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                DragMove();
            }
            catch (Exception err)
            {
                GalveVel.ModelHelper.Helper.WriteLogEntries(err, "Setting_MouseLeftButtonDown");
            }
        }

        private void trialContinue(object sender, MouseButtonEventArgs e)
        {

            Close();
        }

        void mouseEnterTrialContinue(object sender, EventArgs e)
        {
            try
            {

                // Each hover creates a new brush. Enter sets yellow and leave restores white, so
                // the two handlers must stay paired for the text to return to its normal colour.
                continueFreeTrialTextBlock.Foreground = new SolidColorBrush(Colors.Yellow);

            }
            catch(Exception err)
            {
                GalveVel.ModelHelper.Helper.WriteLogEntries(err, "Setting_MouseLeftButtonDown");
            }


             

        }

        void mouseLeaveTrialContinue(object sender, EventArgs e)
        {
            try
            {

                continueFreeTrialTextBlock.Foreground = new SolidColorBrush(Colors.White);

            }
            catch(Exception err)
            {
                GalveVel.ModelHelper.Helper.WriteLogEntries(err, "Setting_MouseLeftButtonDown");
            }

        }

        void Hyperlink_RequestNavigate1(object sender, EventArgs e)
         {

            // The window closes right after the page is requested. The TrialExpired instance
            // created next receives the same Kc and Aa references.
            Process.Start(new ProcessStartInfo("https://www.privacy-shop.example/secure-store/buyfull.html"));
            Close();
            TrialExpired t = new TrialExpired(Kc, Aa);



        }

        void btnGoWhite(object sender, EventArgs e)
        {

            // btnGoWhite and btnGoBlack only change the purchase button's foreground, setting
            // white and black respectively.
            btnPurchaseNow.Foreground = new SolidColorBrush(Colors.White);
            
        
        }

        void btnGoBlack(object sender, EventArgs e)
        {

            btnPurchaseNow.Foreground = new SolidColorBrush(Colors.Black);



        }





    }

}

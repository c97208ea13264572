/*
 * Starts a chain of trial screens. Next closes this window and then opens trialScreen2 modally,
 * which in turn opens trialScreen3. Pressing on the drag area moves the window, and exceptions in
 * either handler are logged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace EllaLio
{
    /// <summary>
    /// Interaction logic for trialScreen1.xaml
    /// </summary>
    public partial class trialScreen1 : Window
    {

        


        Priroto.ModelHelper.ConfigKeyHelper configKeyHelper = new Priroto.ModelHelper.ConfigKeyHelper();
        
        /// <summary>
        /// Constructor
        /// </summary>

        public trialScreen1()
        {
            InitializeComponent();
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Close runs before ShowDialog, so this window is gone while trialScreen2 shows.
                // This handler still does not return until trialScreen2 is dismissed.
                Close();

                trialScreen2 ts2 = new trialScreen2();
                ts2.ShowDialog();
                
            }
            catch (Exception err)
            {
                GalveVel.ModelHelper.Helper.WriteLogEntries(err, "btnNext_Click");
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
    }
}

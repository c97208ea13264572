/*
 * Second of the chained trial screens. Next closes this window and then opens trialScreen3
 * modally. Dragging the pressed area moves the window, and exceptions in either handler are
 * logged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace EllaLio
{
    /// <summary>
    /// Interaction logic for trialScreen2.xaml
    /// </summary>
    public partial class trialScreen2 : Window
    {

        


        Priroto.ModelHelper.ConfigKeyHelper configKeyHelper = new Priroto.ModelHelper.ConfigKeyHelper();
        
        /// <summary>
        /// Constructor
        /// </summary>

        public trialScreen2()
        {
            InitializeComponent();
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Closing first hides this screen before the next appears. ShowDialog then blocks
                // this handler, and the one in trialScreen1 beneath it, until trialScreen3 closes.
                Close();

                trialScreen3 ts3 = new trialScreen3();
                ts3.ShowDialog();
                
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

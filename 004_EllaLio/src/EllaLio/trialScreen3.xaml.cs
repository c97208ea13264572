/*
 * Third of the chained trial screens. Next closes this window and then opens trialScreen4 modally.
 * Dragging the pressed area moves the window, and exceptions in either handler are logged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace EllaLio
{
    /// <summary>
    /// Interaction logic for trialScreen3.xaml
    /// </summary>
    public partial class trialScreen3 : Window
    {

        


        Priroto.ModelHelper.ConfigKeyHelper configKeyHelper = new Priroto.ModelHelper.ConfigKeyHelper();
        
        /// <summary>
        /// Constructor
        /// </summary>

        public trialScreen3()
        {
            InitializeComponent();
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Closing before ShowDialog means only one trial screen is visible at a time. This
                // handler returns only after trialScreen4 is dismissed.
                Close();

                trialScreen4 ts4 = new trialScreen4();
                ts4.ShowDialog();
                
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

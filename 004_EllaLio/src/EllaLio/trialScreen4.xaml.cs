/*
 * Last screen of the chain. Next only closes this window, which lets the ShowDialog call in
 * trialScreen3 return and each earlier Next handler unwind in turn. Dragging the pressed area
 * moves the window, and exceptions are logged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace EllaLio
{
    /// <summary>
    /// Interaction logic for trialScreen4.xaml
    /// </summary>
    public partial class trialScreen4 : Window
    {

        


        Priroto.ModelHelper.ConfigKeyHelper configKeyHelper = new Priroto.ModelHelper.ConfigKeyHelper();
        
        /// <summary>
        /// Constructor
        /// </summary>

        public trialScreen4()
        {
            InitializeComponent();
        }

       private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // No further window is opened from here, so closing this one ends the chain.
                Close();

                
                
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

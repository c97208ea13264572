/*
 * Shows a confirmation window whose two buttons set DialogResult, so a caller that opened it with
 * ShowDialog gets true from Next and false from Cancel. Pressing on the drag area moves the
 * window, and each handler logs exceptions instead of letting them escape.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace EllaLio
{
    /// <summary>
    /// Interaction logic for ContinueNotifications.xaml
    /// </summary>
    public partial class ContinueNotifications : Window
    {

        

        Priroto.ModelHelper.ConfigKeyHelper configKeyHelper = new Priroto.ModelHelper.ConfigKeyHelper();
        
        /// <summary>
        /// Constructor
        /// </summary>

        public ContinueNotifications()
        {
            InitializeComponent();
        }

       private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                
                    
                    // Setting DialogResult on a window opened with ShowDialog also closes it. If
                    // the window was opened with Show, the assignment throws and the error is
                    // logged.
                    DialogResult = true;
                     Close();
                
                
            }
            catch (Exception err)
            {
                GalveVel.ModelHelper.Helper.WriteLogEntries(err, "btnNext_Click");
            }
        }

       private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {


                DialogResult = false;
                Close();


            }
            catch (Exception err)
            {
                GalveVel.ModelHelper.Helper.WriteLogEntries(err, "btnCancel_Click");
            }
        }

        private void Setting_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove needs the left mouse button to be held down, which holds when this runs
                // as a MouseLeftButtonDown handler.
                DragMove();
            }
            catch (Exception err)
            {
                GalveVel.ModelHelper.Helper.WriteLogEntries(err, "Setting_MouseLeftButtonDown");
            }

        }
    }
}

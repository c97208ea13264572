/*
 * Shows a notice window with a single Next button that sets DialogResult to true. A caller using
 * ShowDialog therefore gets true from that button and false if the window closes any other way.
 * Dragging the pressed area moves the window, and exceptions in both handlers are logged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace EllaLio
{
    /// <summary>
    /// Interaction logic for UACNotification.xaml
    /// </summary>
    public partial class UACNotification : Window
    {
        

        Priroto.ModelHelper.ConfigKeyHelper configKeyHelper = new Priroto.ModelHelper.ConfigKeyHelper();
        
        /// <summary>
        /// Constructor
        /// </summary>

        public UACNotification()
        {
            InitializeComponent();
        }

       private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                
                    
                    // No handler in this class sets false, so true is the only result this code
                    // assigns.
                    DialogResult = true;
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

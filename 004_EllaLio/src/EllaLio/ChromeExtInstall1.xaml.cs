/*
 * Runs a single step of an extension-install walkthrough as a modal dialog. Next sets DialogResult
 * to true and Cancel sets it to false, so the caller learns the choice from the return value of
 * ShowDialog. Pressing the mouse on the drag area moves the window, and every handler writes any
 * exception to Helper's log.
 */
using Priroto.ModelHelper;
using System;
using System.Windows;
using System.Windows.Input;
using GalveVel.ModelHelper;

namespace EllaLio
{
    public partial class chromeExtInstall1 : Window
    {
        ConfigKeyHelper configKeyHelper = new ConfigKeyHelper();
        public chromeExtInstall1()
        {
            InitializeComponent();
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Setting DialogResult only works when the window was opened with ShowDialog;
                // otherwise it throws InvalidOperationException, Close is skipped and the error is
                // logged.
                this.DialogResult = true;
                this.Close();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "chromeExtInstall1 => btnNext_Click", "Error");
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.DialogResult = false;
                this.Close();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "chromeExtInstall1 => btnCancel_Click", "Error");
            }
        }

        private void Setting_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Marks the mouse-down as handled before dragging so it stops bubbling to parent
                // elements.
                e.Handled = true;
                this.DragMove();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "chromeExtInstall1 => Setting_MouseLeftButtonDown", "Error");
            }
        }
    }
}

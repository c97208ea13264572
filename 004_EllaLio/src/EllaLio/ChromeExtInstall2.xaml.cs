/*
 * Runs a single step of an extension-install walkthrough as a modal dialog. Next sets DialogResult
 * to true and Cancel sets it to false, so the caller reads the choice from the return value of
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
    public partial class chromeExtInstall2 : Window
    {
        ConfigKeyHelper configKeyHelper = new ConfigKeyHelper();
        public chromeExtInstall2()
        {
            InitializeComponent();
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // DialogResult can only be set when the window was opened with ShowDialog;
                // otherwise it throws InvalidOperationException, Close is skipped and the error is
                // logged.
                this.DialogResult = true;
                this.Close();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "chromeExtInstall2 => btnNext_Click", "Error");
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
                Helper.WriteLogEntries(ex, "chromeExtInstall2 => btnCancel_Click", "Error");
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
                Helper.WriteLogEntries(ex, "chromeExtInstall2 => Setting_MouseLeftButtonDown", "Error");
            }
        }
    }
}

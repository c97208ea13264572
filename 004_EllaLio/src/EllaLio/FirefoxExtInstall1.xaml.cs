/*
 * Runs a single step of an extension-install walkthrough as a modal dialog. Next sets DialogResult
 * to true and Cancel sets it to false, so the caller gets the choice as the return value of
 * ShowDialog. Dragging the window uses DragMove, and each handler writes any exception to Helper's
 * log.
 */
using Priroto.ModelHelper;
using System;
using System.Windows;
using System.Windows.Input;
using GalveVel.ModelHelper;

namespace EllaLio
{
    public partial class firefoxExtInstall1 : Window
    {
        ConfigKeyHelper configKeyHelper = new ConfigKeyHelper();
        public firefoxExtInstall1()
        {
            InitializeComponent();
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Setting DialogResult needs the window to have been opened with ShowDialog;
                // otherwise it throws InvalidOperationException, Close is skipped and the error is
                // logged.
                this.DialogResult = true;
                this.Close();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "firefoxExtInstall1 => btnNext_Click", "Error");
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
                Helper.WriteLogEntries(ex, "firefoxExtInstall1 => btnCancel_Click", "Error");
            }
        }

        private void Setting_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Unlike the Chrome steps, the event is not marked handled here, so the mouse-down
                // keeps bubbling after the drag.
                this.DragMove();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "firefoxExtInstall1 => Setting_MouseLeftButtonDown", "Error");
            }
        }
    }
}

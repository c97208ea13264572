/*
 * Runs a modal confirmation step whose outcome the caller reads from ShowDialog: true after Next,
 * false after Cancel, with the window closed in both cases. Pressing the left button on the
 * element wired to the mouse handler lets the user drag the window, and failures in any handler
 * are written to the log instead of propagating.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EllaLio {
    /// <summary>
    /// Interaction logic for operaExtInstall2.xaml
    /// </summary>
    public partial class operaExtInstall2 : Window {
        Priroto.ModelHelper.ConfigKeyHelper configKeyHelper = new Priroto.ModelHelper.ConfigKeyHelper();
        public operaExtInstall2() {
            InitializeComponent();
        }

        private void btnNext_Click(object sender, RoutedEventArgs e) {
            try {
                // ShowDialog returns this true value to the caller. If the window was shown
                // modelessly, this assignment throws, Close is skipped and the exception is
                // logged.
                DialogResult = true;
                this.Close();
            } catch (Exception ex) {
                GalveVel.ModelHelper.Helper.WriteLogEntries(ex, "operaExtInstall2 => btnNext_Click", "Error");
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e) {
            try {
                DialogResult = false;
                this.Close();
            } catch (Exception ex) {
                GalveVel.ModelHelper.Helper.WriteLogEntries(ex, "operaExtInstall2 => btnCancel_Click", "Error");
            }
        }

        private void Setting_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            try {
                // DragMove moves the window only while the left button stays pressed.
                DragMove();
            } catch (Exception ex) {
                GalveVel.ModelHelper.Helper.WriteLogEntries(ex, "operaExtInstall2 => Setting_MouseLeftButtonDown", "Error");
            }
        }
    }
}

/*
 * Shows a modal step that reports the user's choice to its caller: Next sets the dialog result to
 * true and Cancel sets it to false, and both then close the window. Exceptions from these handlers
 * or from dragging are logged rather than rethrown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EllaLio {
    /// <summary>
    /// Interaction logic for EllaLio_Running.xaml
    /// </summary>
    public partial class EllaLio_Running : Window {
        Priroto.ModelHelper.ConfigKeyHelper configKeyHelper = new Priroto.ModelHelper.ConfigKeyHelper();
        public EllaLio_Running() {
            InitializeComponent();
        }
        private void btnNext_Click(object sender, RoutedEventArgs e) {
            try {
                // Setting DialogResult works only when the window was opened with ShowDialog.
                // Otherwise it throws, Close is skipped, and the error goes to the log.
                DialogResult = true;
                this.Close();
            } catch (Exception ex) {
                GalveVel.ModelHelper.Helper.WriteLogEntries(ex, "EllaLio_Running => btnNext_Click", "Error");
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e) {
            try {
                DialogResult = false;
                this.Close();
            } catch (Exception ex) {
                GalveVel.ModelHelper.Helper.WriteLogEntries(ex, "EllaLio_Running => btnCancel_Click", "Error");
            }
        }

        private void Setting_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            try {
                // DragMove needs the left button to be held down, which is true inside this
                // handler.
                DragMove();
            } catch (Exception ex) {
                GalveVel.ModelHelper.Helper.WriteLogEntries(ex, "EllaLio_Running => Setting_MouseLeftButtonDown", "Error");
            }
        }
    }
}

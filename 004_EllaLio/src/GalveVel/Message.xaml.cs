/*
 * Code-behind for a dialog window in which every button handler records the user's answer in
 * DialogResult: true for close, OK, Yes and Submit, and false for No and Cancel.
 */
using System.Windows;
using System.Windows.Input;

namespace GalveVel
{
    public partial class Message
    {
        public Message()
        {
            InitializeComponent();
        }

        private void btnMainClose_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        /// <summary>
        /// Pressing the left mouse button on the settings area lets the user drag the borderless
        /// window; DragMove needs the left button to be down, which this event ensures.
        /// </summary>
        private void Setting_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}

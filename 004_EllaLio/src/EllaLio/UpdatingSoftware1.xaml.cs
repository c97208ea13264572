/*
 * Shows an update window whose close button closes it without setting a result; its content comes
 * entirely from its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Hardcodet.Wpf.TaskbarNotification;
using System.Windows.Threading;

namespace EllaLio
{
    public partial class UpdatingSoftware1 : Window
    {
        public UpdatingSoftware1()
        {
            InitializeComponent();   
        }
        private void btnUpdateClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}

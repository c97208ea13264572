/*
 * Declares the UpdatingSoftware window, whose content and behaviour come only from its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace EllaLio
{
    public partial class UpdatingSoftware : Window
    {
        public UpdatingSoftware()
        {
            InitializeComponent();   
        }
    }
}

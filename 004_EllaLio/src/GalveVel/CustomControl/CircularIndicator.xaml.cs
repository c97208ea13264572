/*
 * Code-behind for a WPF user control that publishes three brushes, a thumb brush and flag, and two
 * integer progress values as dependency properties, so the control's markup and its users can bind
 * to them. The constructor only loads the markup through InitializeComponent. Nothing in this
 * class reacts when a value changes. No registration supplies metadata, so an unset property reads
 * as its type default: null brushes, 0 and false.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GalveVel.CustomControl
{    
    public partial class CircularIndicator : UserControl
    {
        /// <summary>
        /// The registered name string must match the wrapper property's name, or XAML and bindings
        /// cannot resolve it. Rename both together.
        /// </summary>
        public static readonly DependencyProperty IndicatorBrushProperty = DependencyProperty.Register("IndicatorBrush", typeof(System.Windows.Media.Brush), typeof(CircularIndicator));
        public static readonly DependencyProperty BackgroundBrushProperty = DependencyProperty.Register("BackgroundBrush", typeof(System.Windows.Media.Brush), typeof(CircularIndicator));
        public static readonly DependencyProperty ProgressBorderBrushProperty = DependencyProperty.Register("ProgressBorderBrush", typeof(System.Windows.Media.Brush), typeof(CircularIndicator));
        /// <summary>
        /// No metadata or validation callback is given. Any int is stored as is, including
        /// negatives or values past a maximum, and it reads 0 until set.
        /// </summary>
        public static readonly DependencyProperty ProgressValueProperty = DependencyProperty.Register("ProgressValue", typeof(int), typeof(CircularIndicator));
        
        public static readonly DependencyProperty IsToShowThumbProperty = DependencyProperty.Register("IsToShowThumb", typeof(bool), typeof(CircularIndicator));
        public static readonly DependencyProperty ThumbBrushProperty = DependencyProperty.Register("ThumbBrush", typeof(System.Windows.Media.Brush), typeof(CircularIndicator));
        public static readonly DependencyProperty ProgressStartValueProperty = DependencyProperty.Register("ProgressStartValue", typeof(int), typeof(CircularIndicator));


        /// <summary>
        /// These wrappers only forward to GetValue and SetValue. WPF bindings and styles set the
        /// dependency property directly and skip the wrapper, so logic added to a setter here would
        /// not run for them.
        /// </summary>
        public Brush IndicatorBrush
        {
            get { return (Brush)GetValue(IndicatorBrushProperty); }
            set { SetValue(IndicatorBrushProperty, value); }
        }

        public Brush BackgroundBrush
        {
            get { return (Brush)GetValue(BackgroundBrushProperty); }
            set { SetValue(BackgroundBrushProperty, value); }
        }

        public Brush ProgressBorderBrush
        {
            get { return (Brush)GetValue(ProgressBorderBrushProperty); }
            set { SetValue(ProgressBorderBrushProperty, value); }
        }

        public int ProgressValue
        {
            get { return (int)GetValue(ProgressValueProperty); }
            set { SetValue(ProgressValueProperty, value); }
        }

        public bool IsToShowThumb
        {
            get { return (bool)GetValue(IsToShowThumbProperty); }
            set { SetValue(IsToShowThumbProperty, value); }
        }

        public Brush ThumbBrush
        {
            get { return (Brush)GetValue(ThumbBrushProperty); }
            set { SetValue(ThumbBrushProperty, value); }
        }

        public int ProgressStartValue
        {
            get { return (int)GetValue(ProgressStartValueProperty); }
            set { SetValue(ProgressStartValueProperty, value); }
        }

        /// <summary>
        /// Must run before any element declared in the markup is used.
        /// </summary>
        public CircularIndicator()
        {
            InitializeComponent();
        }
    }
}

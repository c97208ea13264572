/*
 * Exposes a browser card's icon, name, on/off state, schedule flag, schedule choices and chosen
 * schedule as dependency properties for a template found through the type's default style key. The
 * class has no logic: the host binds the values and the toggle command, and the template displays
 * them.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using FontAwesome.WPF;
using GalaSoft.MvvmLight.Command;
using GalveVel.ModelHelper;

namespace GalveVel.CustomControl.OnBoarding
{
    public class BrowserControl : Control
    {
        /// <summary>
        /// The icon glyph shown on the card. It defaults to the enum's zero value, so set it before the
        /// template shows it.
        /// </summary>
        public static readonly DependencyProperty BrowserIconProperty = DependencyProperty.Register(
            nameof(BrowserIcon),
            typeof(FontAwesomeIcon),
            typeof(BrowserControl),
            new PropertyMetadata(default(FontAwesomeIcon)));

        public FontAwesomeIcon BrowserIcon
        {
            get { return (FontAwesomeIcon)GetValue(BrowserIconProperty); }
            set { SetValue(BrowserIconProperty, value); }
        }

        public static readonly DependencyProperty BrowserNameProperty = DependencyProperty.Register(
            nameof(BrowserName),
            typeof(string),
            typeof(BrowserControl),
            new PropertyMetadata(string.Empty));

        public string BrowserName
        {
            get { return (string)GetValue(BrowserNameProperty); }
            set { SetValue(BrowserNameProperty, value); }
        }

        /// <summary>
        /// Defaults to false. With plain metadata, it binds one way unless the binding asks for
        /// TwoWay.
        /// </summary>
        public static readonly DependencyProperty ToggleStateProperty = DependencyProperty.Register(
            nameof(ToggleState),
            typeof(bool),
            typeof(BrowserControl),
            new PropertyMetadata(false));

        public bool ToggleState
        {
            get { return (bool)GetValue(ToggleStateProperty); }
            set { SetValue(ToggleStateProperty, value); }
        }

        public static readonly DependencyProperty ToggleCommandProperty = DependencyProperty.Register(
            nameof(ToggleCommand),
            typeof(RelayCommand<bool>),
            typeof(BrowserControl),
            new PropertyMetadata(null));

        /// <summary>
        /// Expects a bool parameter. It is null until bound, so no command runs before the host
        /// supplies one.
        /// </summary>
        public RelayCommand<bool> ToggleCommand
        {
            get { return (RelayCommand<bool>)GetValue(ToggleCommandProperty); }
            set { SetValue(ToggleCommandProperty, value); }
        }

        public static readonly DependencyProperty ScheduledProperty = DependencyProperty.Register(
            nameof(Scheduled),
            typeof(bool),
            typeof(BrowserControl),
            new PropertyMetadata(false));

        public bool Scheduled
        {
            get { return (bool)GetValue(ScheduledProperty); }
            set { SetValue(ScheduledProperty, value); }
        }

        /// <summary>
        /// Defaults to null rather than a new collection, because a reference-type default in
        /// metadata would be one instance shared by every BrowserControl. The host must supply its
        /// own list.
        /// </summary>
        public static readonly DependencyProperty CookieScheduleOptionProperty = DependencyProperty.Register(
            nameof(CookieScheduleOption),
            typeof(ObservableCollection<string>),
            typeof(BrowserControl),
            new PropertyMetadata(null));

        public ObservableCollection<string> CookieScheduleOption
        {
            get { return (ObservableCollection<string>)GetValue(CookieScheduleOptionProperty); }
            set { SetValue(CookieScheduleOptionProperty, value); }
        }

        /// <summary>
        /// No coercion ties this value to CookieScheduleOption, so a string missing from that list
        /// is kept exactly as set.
        /// </summary>
        public static readonly DependencyProperty SelectedScheduleProperty = DependencyProperty.Register(
            nameof(SelectedSchedule),
            typeof(string),
            typeof(BrowserControl),
            new PropertyMetadata(string.Empty));

        public string SelectedSchedule
        {
            get { return (string)GetValue(SelectedScheduleProperty); }
            set { SetValue(SelectedScheduleProperty, value); }
        }

        /// <summary>
        /// Points style lookup at BrowserControl so the theme's template for this type applies
        /// instead of the base Control's style.
        /// </summary>
        static BrowserControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BrowserControl),
                           new FrameworkPropertyMetadata(typeof(BrowserControl)));
        }
    }
}

/*
 * Defines a lookless WPF control that only carries bindable data and gets its whole look from a
 * default style keyed to its own type. Callers set an index, a title, value text with its brush, a
 * subtitle, a tooltip, a card type and a RelayCommand<string> for the template to use. No code in
 * the class reads these values itself.
 */
using GalaSoft.MvvmLight.Command;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GalveVel.CustomControl
{
    public class PrivacyScoreStatusCard : Control
    {

        #region DP
        /// <summary>
        /// Registered at IndexProperty below with a default of 0.
        /// </summary>
        public int IndexNumber
        {
            get { return (int)GetValue(IndexNumberProperty); }
            set { SetValue(IndexNumberProperty, value); }
        }

        public string StatusTitle
        {
            get { return (string)GetValue(StatusTitleProperty); }
            set { SetValue(StatusTitleProperty, value); }
        }

        public string StatusValue
        {
            get { return (string)GetValue(StatusValueProperty); }
            set { SetValue(StatusValueProperty, value); }
        }

        /// <summary>
        /// Unlike the string properties, this defaults to null, so a template binding to it gets no
        /// brush until one is assigned.
        /// </summary>
        public Brush StatusValueBrush
        {
            get { return (Brush)GetValue(StatusValueBrushProperty); }
            set { SetValue(StatusValueBrushProperty, value); }
        }


        public string SubTitle
        {
            get { return (string)GetValue(SubTitleProperty); }
            set { SetValue(SubTitleProperty, value); }
        }

        public string CardToolTip
        {
            get { return (string)GetValue(CardToolTipProperty); }
            set { SetValue(CardToolTipProperty, value); }
        }

        public string CardType
        {
            get { return (string)GetValue(CardTypeProperty); }
            set { SetValue(CardTypeProperty, value); }
        }


        /// <summary>
        /// Each string property below registers String.Empty as its default, so template bindings
        /// read an empty string rather than null before a value is set.
        /// </summary>
        public static readonly DependencyProperty IndexNumberProperty = DependencyProperty.Register("IndexNumber", typeof(int), typeof(PrivacyScoreStatusCard), new PropertyMetadata(0));

        public static readonly DependencyProperty StatusTitleProperty = DependencyProperty.Register("StatusTitle", typeof(string), typeof(PrivacyScoreStatusCard), new PropertyMetadata(String.Empty));

        public static readonly DependencyProperty StatusValueProperty = DependencyProperty.Register("StatusValue", typeof(string), typeof(PrivacyScoreStatusCard), new PropertyMetadata(String.Empty));

        public static readonly DependencyProperty StatusValueBrushProperty = DependencyProperty.Register("StatusValueBrush", typeof(Brush), typeof(PrivacyScoreStatusCard), new PropertyMetadata(null));

        public static readonly DependencyProperty SubTitleProperty = DependencyProperty.Register("SubTitle", typeof(string), typeof(PrivacyScoreStatusCard), new PropertyMetadata(String.Empty));

        public static readonly DependencyProperty CardToolTipProperty = DependencyProperty.Register("CardToolTip", typeof(string), typeof(PrivacyScoreStatusCard), new PropertyMetadata(String.Empty));

        public static readonly DependencyProperty CardTypeProperty = DependencyProperty.Register("CardType", typeof(string), typeof(PrivacyScoreStatusCard), new PropertyMetadata(String.Empty));

        #endregion DP

        /// <summary>
        /// Registered without PropertyMetadata, so its default value is null until a command is
        /// assigned or bound.
        /// </summary>
        public static readonly DependencyProperty ClickCommandProperty = DependencyProperty.Register("ClickCommand", typeof(RelayCommand<string>), typeof(PrivacyScoreStatusCard));
        public RelayCommand<string> ClickCommand
        {
            get { return (RelayCommand<string>)GetValue(ClickCommandProperty); }
            set { SetValue(ClickCommandProperty, value); }
        }

        /// <summary>
        /// Overriding DefaultStyleKey makes WPF look up a style keyed to this type in the theme
        /// resources; without it the control would use Control's default style, which supplies no
        /// template, and nothing would render.
        /// </summary>
        static PrivacyScoreStatusCard()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PrivacyScoreStatusCard), new FrameworkPropertyMetadata(typeof(PrivacyScoreStatusCard)));
        }
    }
}

/*
 * Lookless WPF control carrying a title, a score and a pair of step counts as dependency
 * properties. The static constructor points its default style key at this type, so WPF takes its
 * template from a theme style keyed by that type. With no such style it renders nothing. The class
 * contains no layout or computation of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace GalveVel.CustomControl.OnBoarding
{
    public class PrivacyScore : Control
    {
        /// <summary>
        /// Defaults to string.Empty rather than null, so a template binding to Title sees an empty
        /// string when nothing is set.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            "Title", typeof(string), typeof(PrivacyScore), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty PrivacyScoreValueProperty = DependencyProperty.Register(
            "PrivacyScoreValue", typeof(int), typeof(PrivacyScore), new PropertyMetadata(default(int)));

        public static readonly DependencyProperty TotalStepsProperty = DependencyProperty.Register(
            "TotalSteps", typeof(int), typeof(PrivacyScore), new PropertyMetadata(default(int)));

        public static readonly DependencyProperty ExecutedStepsProperty = DependencyProperty.Register(
            "ExecutedSteps", typeof(int), typeof(PrivacyScore), new PropertyMetadata(default(int)));

        /// <summary>
        /// Without this override the control would inherit Control's default style key, and any
        /// theme style written for this type would not be applied.
        /// </summary>
        static PrivacyScore()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PrivacyScore),
                new FrameworkPropertyMetadata(typeof(PrivacyScore)));
        }
        public string Title
        {
            get { return (string) GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// PrivacyScoreValue, TotalSteps and ExecutedSteps all default to 0. No coercion ties
        /// ExecutedSteps to TotalSteps or bounds the score.
        /// </summary>
        public int PrivacyScoreValue
        {
            get { return (int) GetValue(PrivacyScoreValueProperty); }
            set { SetValue(PrivacyScoreValueProperty, value); }
        }

        public int TotalSteps
        {
            get { return (int) GetValue(TotalStepsProperty); }
            set { SetValue(TotalStepsProperty, value); }
        }

        public int ExecutedSteps
        {
            get { return (int) GetValue(ExecutedStepsProperty); }
            set { SetValue(ExecutedStepsProperty, value); }
        }
    }
}

/*
 * Describes an onboarding popup card as dependency properties a template binds to. The card has a
 * title, subtitle and step text, three image and title pairs, texts for two buttons, three
 * parameterless commands and a card type. The host sets these values and commands. The class only
 * stores them, and its static constructor points style lookup at its own type so the theme's
 * template applies.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using GalaSoft.MvvmLight.Command;
using GalveVel.Models;

namespace GalveVel.CustomControl.OnBoarding
{
    public class OnboardingPopupCard : Control
    {
        /// <summary>
        /// Defaults to an empty string, as does every other text property on the card, so unset
        /// text renders blank rather than null.
        /// </summary>
        public static readonly DependencyProperty CardTitileProperty = DependencyProperty.Register(
            nameof(CardTitile),
            typeof(string),
            typeof(OnboardingPopupCard),
            new PropertyMetadata(string.Empty));

        public string CardTitile
        {
            get { return (string)GetValue(CardTitileProperty); }
            set { SetValue(CardTitileProperty, value); }
        }

        public static readonly DependencyProperty CardSubtitleProperty = DependencyProperty.Register(
            nameof(CardSubtitle),
            typeof(string),
            typeof(OnboardingPopupCard),
            new PropertyMetadata(string.Empty));

        public string CardSubtitle
        {
            get { return (string)GetValue(CardSubtitleProperty); }
            set { SetValue(CardSubtitleProperty, value); }
        }

        /// <summary>
        /// Null by default, like the other two images, so each image slot stays empty until the
        /// host assigns a source.
        /// </summary>
        public static readonly DependencyProperty InfoImageOneProperty = DependencyProperty.Register(
            nameof(InfoImageOne),
            typeof(ImageSource),
            typeof(OnboardingPopupCard),
            new PropertyMetadata(null));

        public ImageSource InfoImageOne
        {
            get { return (ImageSource)GetValue(InfoImageOneProperty); }
            set { SetValue(InfoImageOneProperty, value); }
        }

        public static readonly DependencyProperty InfoImageTwoProperty = DependencyProperty.Register(
            nameof(InfoImageTwo),
            typeof(ImageSource),
            typeof(OnboardingPopupCard),
            new PropertyMetadata(null));

        public ImageSource InfoImageTwo
        {
            get { return (ImageSource)GetValue(InfoImageTwoProperty); }
            set { SetValue(InfoImageTwoProperty, value); }
        }

        public static readonly DependencyProperty InfoImageThreeProperty = DependencyProperty.Register(
            nameof(InfoImageThree),
            typeof(ImageSource),
            typeof(OnboardingPopupCard),
            new PropertyMetadata(null));

        public ImageSource InfoImageThree
        {
            get { return (ImageSource)GetValue(InfoImageThreeProperty); }
            set { SetValue(InfoImageThreeProperty, value); }
        }

        /// <summary>
        /// Each of the three titles is a separate property with no link to any image in this class.
        /// Any pairing with the images comes from the template.
        /// </summary>
        public static readonly DependencyProperty InfoTitleOneProperty = DependencyProperty.Register(
            nameof(InfoTitleOne),
            typeof(string),
            typeof(OnboardingPopupCard),
            new PropertyMetadata(string.Empty));

        public string InfoTitleOne
        {
            get { return (string)GetValue(InfoTitleOneProperty); }
            set { SetValue(InfoTitleOneProperty, value); }
        }

        public static readonly DependencyProperty InfoTitleTwoProperty = DependencyProperty.Register(
            nameof(InfoTitleTwo),
            typeof(string),
            typeof(OnboardingPopupCard),
            new PropertyMetadata(string.Empty));

        public string InfoTitleTwo
        {
            get { return (string)GetValue(InfoTitleTwoProperty); }
            set { SetValue(InfoTitleTwoProperty, value); }
        }

        public static readonly DependencyProperty InfoTitleThreeProperty = DependencyProperty.Register(
            nameof(InfoTitleThree),
            typeof(string),
            typeof(OnboardingPopupCard),
            new PropertyMetadata(string.Empty));

        public string InfoTitleThree
        {
            get { return (string)GetValue(InfoTitleThreeProperty); }
            set { SetValue(InfoTitleThreeProperty, value); }
        }

        /// <summary>
        /// Holds only the button's text. The action it triggers is the separate
        /// PrimaryButtonClickCommand property.
        /// </summary>
        public static readonly DependencyProperty PrimaryButtonContentProperty = DependencyProperty.Register(
            nameof(PrimaryButtonContent),
            typeof(string),
            typeof(OnboardingPopupCard),
            new PropertyMetadata(string.Empty));

        public string PrimaryButtonContent
        {
            get { return (string)GetValue(PrimaryButtonContentProperty); }
            set { SetValue(PrimaryButtonContentProperty, value); }
        }

        public static readonly DependencyProperty SecondaryButtonContentProperty = DependencyProperty.Register(
            nameof(SecondaryButtonContent),
            typeof(string),
            typeof(OnboardingPopupCard),
            new PropertyMetadata(string.Empty));

        public string SecondaryButtonContent
        {
            get { return (string)GetValue(SecondaryButtonContentProperty); }
            set { SetValue(SecondaryButtonContentProperty, value); }
        }

        /// <summary>
        /// A non-generic RelayCommand, unlike the typed commands of the other controls, so no typed
        /// argument reaches it. It is null until the host binds one.
        /// </summary>
        public static readonly DependencyProperty PrimaryButtonClickCommandProperty = DependencyProperty.Register(
            nameof(PrimaryButtonClickCommand),
            typeof(RelayCommand),
            typeof(OnboardingPopupCard),
            new PropertyMetadata(null));

        public RelayCommand PrimaryButtonClickCommand
        {
            get { return (RelayCommand)GetValue(PrimaryButtonClickCommandProperty); }
            set { SetValue(PrimaryButtonClickCommandProperty, value); }
        }

        /// <summary>
        /// Set independently of the primary command; neither command refers to the other.
        /// </summary>
        public static readonly DependencyProperty SecondarybuttonClickCommandProperty = DependencyProperty.Register(
            nameof(SecondarybuttonClickCommand),
            typeof(RelayCommand),
            typeof(OnboardingPopupCard),
            new PropertyMetadata(null));

        public RelayCommand SecondarybuttonClickCommand
        {
            get { return (RelayCommand)GetValue(SecondarybuttonClickCommandProperty); }
            set { SetValue(SecondarybuttonClickCommandProperty, value); }
        }

        /// <summary>
        /// Uses the same non-generic RelayCommand type as the two button commands and is null by
        /// default.
        /// </summary>
        public static readonly DependencyProperty CloseButtonCommadProperty = DependencyProperty.Register(
            nameof(CloseButtonCommad),
            typeof(RelayCommand),
            typeof(OnboardingPopupCard),
            new PropertyMetadata(null));

        public RelayCommand CloseButtonCommad
        {
            get { return (RelayCommand)GetValue(CloseButtonCommadProperty); }
            set { SetValue(CloseButtonCommadProperty, value); }
        }

        /// <summary>
        /// Registered with type NotificationsType and its default value, matching the CLR wrapper,
        /// which reads and writes NotificationsType.
        /// </summary>
        public static readonly DependencyProperty CardTypeProperty = DependencyProperty.Register(
            nameof(CardType),
            typeof(NotificationsType),
            typeof(OnboardingPopupCard),
            new PropertyMetadata(default(NotificationsType)));

        /// <summary>
        /// The getter casts the stored value straight to NotificationsType, which the registered
        /// type and default always hold.
        /// </summary>
        public NotificationsType CardType
        {
            get { return (NotificationsType)GetValue(CardTypeProperty); }
            set { SetValue(CardTypeProperty, value); }
        }

        /// <summary>
        /// A string, so the step label is shown exactly as given; the class does no counting or
        /// formatting.
        /// </summary>
        public static readonly DependencyProperty CardStepProperty = DependencyProperty.Register(
            nameof(CardStep),
            typeof(string),
            typeof(OnboardingPopupCard),
            new PropertyMetadata(string.Empty));

        public string CardStep
        {
            get { return (string)GetValue(CardStepProperty); }
            set { SetValue(CardStepProperty, value); }
        }

        /// <summary>
        /// Redirects default style lookup to OnboardingPopupCard so its own template replaces the
        /// base Control's style.
        /// </summary>
        static OnboardingPopupCard()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(OnboardingPopupCard),
                           new FrameworkPropertyMetadata(typeof(OnboardingPopupCard)));
        }
    }

}

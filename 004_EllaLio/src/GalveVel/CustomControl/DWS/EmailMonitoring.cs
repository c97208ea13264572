/*
 * Exposes the state and commands of an email monitoring panel as dependency properties, so a
 * control template found through the default style key can bind to them. The class holds no logic.
 * The host sets the header, input, error and remaining-time text, the toggle and visibility flags,
 * the verification status and the relay commands, usually through bindings, and the template reads
 * them. The static constructor sends style lookup to this type.
 */
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Command;
using GalveVel.ModelHelper;
using GalveVel.Models;

namespace GalveVel.CustomControl.DWS
{
    public class EmailMonitoring : Control
    {

        /// <summary>
        /// Defaults to an empty string rather than null, so bound text shows blank until the host
        /// sets it. Every string property in this class uses the same default.
        /// </summary>
        public static readonly DependencyProperty MainHeaderProperty = DependencyProperty.Register(
            nameof(MainHeader),
            typeof(string),
            typeof(EmailMonitoring),
            new PropertyMetadata(string.Empty));

        public string MainHeader
        {
            get { return (string)GetValue(MainHeaderProperty); }
            set { SetValue(MainHeaderProperty, value); }
        }

        /// <summary>
        /// Plain PropertyMetadata sets no BindsTwoWayByDefault flag. A binding that must carry
        /// typed text back to the host therefore has to ask for Mode=TwoWay itself.
        /// </summary>
        public static readonly DependencyProperty EmailInputProperty = DependencyProperty.Register(
            nameof(EmailInput),
            typeof(string),
            typeof(EmailMonitoring),
            new PropertyMetadata(string.Empty));

        public string EmailInput
        {
            get { return (string)GetValue(EmailInputProperty); }
            set { SetValue(EmailInputProperty, value); }
        }

        /// <summary>
        /// Defaults to false. Like the input, it binds one way unless the binding says otherwise.
        /// </summary>
        public static readonly DependencyProperty ToggleStatusProperty = DependencyProperty.Register(
            nameof(ToggleStatus),
            typeof(bool),
            typeof(EmailMonitoring),
            new PropertyMetadata(false));

        public bool ToggleStatus
        {
            get { return (bool)GetValue(ToggleStatusProperty); }
            set { SetValue(ToggleStatusProperty, value); }
        }

        public static readonly DependencyProperty ToggleLabelProperty =
        DependencyProperty.Register(
            nameof(ToggleLabel),
            typeof(string),
            typeof(EmailMonitoring),
            new PropertyMetadata(string.Empty));

        public string ToggleLabel
        {
            get { return (string)GetValue(ToggleLabelProperty); }
            set { SetValue(ToggleLabelProperty, value); }
        }

        /// <summary>
        /// Typed as RelayCommand&lt;bool&gt;, so the parameter passed when it runs must be a bool.
        /// The null default means no command runs until one is bound.
        /// </summary>
        public static readonly DependencyProperty ToggleCommandProperty = DependencyProperty.Register(
            nameof(ToggleCommand),
            typeof(RelayCommand<bool>),
            typeof(EmailMonitoring),
            new PropertyMetadata(null));

        public RelayCommand<bool> ToggleCommand
        {
            get { return (RelayCommand<bool>)GetValue(ToggleCommandProperty); }
            set { SetValue(ToggleCommandProperty, value); }
        }

        public static readonly DependencyProperty ErrorTextProperty = DependencyProperty.Register(
            nameof(ErrorText),
            typeof(string),
            typeof(EmailMonitoring),
            new PropertyMetadata(string.Empty));

        public string ErrorText
        {
            get { return (string)GetValue(ErrorTextProperty); }
            set { SetValue(ErrorTextProperty, value); }
        }

        /// <summary>
        /// Starts at EmailVerificatonStatus.Empty, so a fresh control reports that member until the
        /// host sets another.
        /// </summary>
        public static readonly DependencyProperty VerificationStatusProperty = DependencyProperty.Register(
            nameof(VerificationStatus),
            typeof(EmailVerificatonStatus),
            typeof(EmailMonitoring),
            new PropertyMetadata(EmailVerificatonStatus.Empty));

        public EmailVerificatonStatus VerificationStatus
        {
            // The unboxing cast holds because the registered type and the default are both this
            // enum, and SetValue rejects values of any other type.
            get { return (EmailVerificatonStatus)GetValue(VerificationStatusProperty); }
            set { SetValue(VerificationStatusProperty, value); }
        }

        /// <summary>
        /// Held as a string, so whoever sets it does any countdown formatting; the control computes
        /// no time.
        /// </summary>
        public static readonly DependencyProperty VerificationTimeLeftProperty =
        DependencyProperty.Register(
       nameof(VerificationTimeLeft),
       typeof(string),
       typeof(EmailMonitoring),
       new PropertyMetadata(string.Empty));

        public string VerificationTimeLeft
        {
            get { return (string)GetValue(VerificationTimeLeftProperty); }
            set { SetValue(VerificationTimeLeftProperty, value); }
        }

        /// <summary>
        /// This command and the send command both take a string parameter. The template's binding
        /// decides which string is passed.
        /// </summary>
        public static readonly DependencyProperty KeyUpCommandProperty = DependencyProperty.Register(
            nameof(KeyUpCommand),
            typeof(RelayCommand<string>),
            typeof(EmailMonitoring),
            new PropertyMetadata(null));

        public RelayCommand<string> KeyUpCommand
        {
            get { return (RelayCommand<string>)GetValue(KeyUpCommandProperty); }
            set { SetValue(KeyUpCommandProperty, value); }
        }

        public static readonly DependencyProperty SendVerificationEmailCommandProperty = DependencyProperty.Register(
            nameof(SendVerificationEmailCommand),
            typeof(RelayCommand<string>),
            typeof(EmailMonitoring),
            new PropertyMetadata(null));

        public RelayCommand<string> SendVerificationEmailCommand
        {
            get { return (RelayCommand<string>)GetValue(SendVerificationEmailCommandProperty); }
            set { SetValue(SendVerificationEmailCommandProperty, value); }
        }

        public static readonly DependencyProperty UpgradeCommandParameterProperty = DependencyProperty.Register(
            nameof(UpgradeCommandParameter),
            typeof(ProtectionContent),
            typeof(EmailMonitoring),
            new PropertyMetadata(null));

        /// <summary>
        /// Holds a ProtectionContent object, null by default. The class itself never reads it, so
        /// only the template or bindings use it.
        /// </summary>
        public ProtectionContent UpgradeCommandParameter
        {
            get { return (ProtectionContent)GetValue(UpgradeCommandParameterProperty); }
            set { SetValue(UpgradeCommandParameterProperty, value); }
        }

        public static readonly DependencyProperty IsToShowCheckStatusBtnProperty = DependencyProperty.Register(
            nameof(IsToShowCheckStatusBtn),
            typeof(bool),
            typeof(EmailMonitoring),
            new PropertyMetadata(false));

        public bool IsToShowCheckStatusBtn
        {
            get { return (bool)GetValue(IsToShowCheckStatusBtnProperty); }
            set { SetValue(IsToShowCheckStatusBtnProperty, value); }
        }

        /// <summary>
        /// The only flag here that defaults to true, so it stays on unless the host sets it to
        /// false.
        /// </summary>
        public static readonly DependencyProperty ShowTimerProperty = DependencyProperty.Register(
            nameof(ShowTimer),
            typeof(bool),
            typeof(EmailMonitoring),
            new PropertyMetadata(true));

        public bool ShowTimer
        {
            get { return (bool)GetValue(ShowTimerProperty); }
            set { SetValue(ShowTimerProperty, value); }
        }

        /// <summary>
        /// Overriding DefaultStyleKey makes WPF look up the theme style keyed by EmailMonitoring
        /// instead of the base Control's style. Without it, the control gets no template of its
        /// own.
        /// </summary>
        static EmailMonitoring()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(EmailMonitoring),
                           new FrameworkPropertyMetadata(typeof(EmailMonitoring)));
        }
    }
}

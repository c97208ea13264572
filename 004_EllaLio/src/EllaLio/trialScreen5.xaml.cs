/*
 * Collects an email address and stores it under the UserEmail config key. Next checks the text box
 * with IsEmailValid. An invalid entry is refused with an alert only while no UserEmail is stored.
 * Otherwise the window closes, saving the text first if it is valid. IsEmailValid reads the text
 * box directly, so each call reflects what is typed at that moment.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace EllaLio
{
    /// <summary>
    /// Interaction logic for trialScreen5.xaml
    /// </summary>
    public partial class trialScreen5 : Window
    {

        


        Priroto.ModelHelper.ConfigKeyHelper configKeyHelper = new Priroto.ModelHelper.ConfigKeyHelper();
        
        /// <summary>
        /// Constructor
        /// </summary>

        public trialScreen5()
        {
            InitializeComponent();
        }

       private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if((!IsEmailValid()) && (configKeyHelper.GetAppValue("UserEmail")==""))
                {
                    
                    // The dialog is owned by this window so it stays above it. Only the alert icon
                    // and the OK button are made visible.
                    GalveVel.Message em = new GalveVel.Message()
                    {
                        Owner = this,
                            MessageText = { Text = "Please enter a valid email address."},
                            MessageTitle = { Text = "Email Invalid" },
                            ErrorIcon = { Visibility = System.Windows.Visibility.Collapsed },
                            AlertIcon = { Visibility = System.Windows.Visibility.Visible },
                            InfoIcon = { Visibility = System.Windows.Visibility.Collapsed },
                            btnCancel = { Visibility = System.Windows.Visibility.Collapsed },
                            btnNo = { Visibility = System.Windows.Visibility.Collapsed },
                            btnOK = { Visibility = System.Windows.Visibility.Visible },
                            btnSubmit = { Visibility = System.Windows.Visibility.Collapsed },
                            btnYes = { Visibility = System.Windows.Visibility.Collapsed }

                    };

                    em.ShowDialog();                              
                    

                }

                
                else
                {
                    // IsEmailValid runs again here, so text that fails the pattern is never
                    // written, even when the window closes.
                    if(IsEmailValid())
                    {

                        // The raw text box value is stored as typed, with no trimming.
                        configKeyHelper.Update("UserEmail", textBoxEmail.Text);
                    }
                    Close();
                }
               
                
            }
            catch (Exception err)
            {
                GalveVel.ModelHelper.Helper.WriteLogEntries(err, "btnNext_Click");
            }
        }

        private void Setting_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                DragMove();
            }
            catch (Exception err)
            {
                GalveVel.ModelHelper.Helper.WriteLogEntries(err, "Setting_MouseLeftButtonDown");
            }

        }
         public bool IsEmailValid()
         {
             try
             {
                 string format = @"^[\w!#$%&'*+\-/=?\^_`{|}~]+(\.[\w!#$%&'*+\-/=?\^_`{|}~]+)*"
                               + "@" + @"((([\-\w]+\.)+[a-zA-Z]{2,})|(([0-9]{1,3}\.){3}[0-9]{1,3}))$";
                 bool retVal = System.Text.RegularExpressions.Regex.IsMatch(textBoxEmail.Text, format);

                 return retVal;

             }
             catch (Exception err)
             {
                 // Any exception from the match is logged and treated as an invalid address.
                 GalveVel.ModelHelper.Helper.WriteLogEntries(err, "IsEmailKeyValid");
                 return false;
             }
         }  
    }

}

using System.Windows;

namespace GalveVel
{
    /// <summary>
    /// Asks the user for one entry under up to three headings. ShowDialog returns true when the
    /// entry is given and submitted, false when the popup is closed.
    /// </summary>
    public partial class EllaLio_PromptPopup : Window
    {
        /// <summary>
        /// Shows the headings, the hint for the entry and the button's caption; functionality
        /// names what is asked for and becomes the title.
        /// </summary>
        public EllaLio_PromptPopup(string functionality, EllaLioDashboard dashboard, ResourceDictionary languageDictionary, string header1Text, string header2Text, string header3Text, string inputGhostText, string buttonContentText)
        {
            InitializeComponent();
            Title = functionality;
            txtHeader1.Text = header1Text;
            txtHeader2.Text = header2Text;
            txtHeader3.Text = header3Text;
            txtGhost.Text = inputGhostText;
            btnSubmit.Content = buttonContentText;
        }

        /// <summary>
        /// Closes with true once something is entered.
        /// </summary>
        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(txtInput.Text))
                DialogResult = true;
        }

        /// <summary>
        /// Closes with false.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}

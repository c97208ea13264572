/*
 * Wraps an Xceed WatermarkTextBox named TextBoxActivationKey and filters what can be typed or
 * pasted into it. Unless its watermark equals the localized "YourEmail" text read in the
 * constructor, PreviewKeyDown swallows spaces and keys in certain code ranges. It also replaces
 * Ctrl+V and Shift+Insert with a manual paste that strips spaces and punctuation and uppercases
 * the text. A right click opens the RightClickContextMenu resource, whose items are enabled only
 * when the clipboard holds text, and Paste_Click repeats the paste but cleans and uppercases only
 * outside email mode. Each handler logs exceptions instead of rethrowing them.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GalveVel.CustomControl
{
    /// <summary>
    /// Interaction logic for WatermarkTextBox.xaml
    /// </summary>
    public partial class WatermarkTextBox : UserControl
    {
        /// <summary>
        /// Scratch buffer shared by both paste paths; it holds the latest clipboard text while it
        /// is cleaned.
        /// </summary>
        string activationCode = string.Empty;
        /// <summary>
        /// Matches runs of one or more space characters only, not tabs or newlines; matches are
        /// deleted, not collapsed.
        /// </summary>
        public Regex rex = new Regex(@"[ ]{1,}");
        /// <summary>
        /// Each match is a single punctuation character from the listed classes and is deleted.
        /// Characters outside these classes, such as '-', are kept.
        /// </summary>
        public Regex specialCharRegex = new Regex(@"[`~!@#$%^&*()_+=]|[{}]|[|]|[\]|[,./<>?]|[;':]|[[]|[]]|[""]");
        /// <summary>
        /// Compared with the inner box's Watermark to decide whether the box is in email mode,
        /// where filtering is skipped. It stays empty if the dictionary lookup fails.
        /// </summary>
        public String EmailKey = string.Empty;

        public WatermarkTextBox()
        {
            try
            {
                InitializeComponent();
                // If the dictionary value is null, Convert.ToString turns it into an empty string.
                EmailKey = Convert.ToString(ModelHelper.Constants.Dictionary.LanguageDictionary["YourEmail"]);
            }
            catch (Exception ex)
            {
                ModelHelper.Helper.WriteLogEntries(ex, "WatermarkTextBox", "Error");
            }
        }

        private void WatermarkTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // In email mode every key passes through this handler unfiltered.
                if (!(TextBoxActivationKey.Watermark.Equals(EmailKey)))
                {
                    // Filters are checked in order and the first match marks the key handled,
                    // which stops it from reaching the text box.
                    if (e.Key == Key.Space)
                    {
                        e.Handled = true;
                    }
                    else if (Keyboard.Modifiers == ModifierKeys.Shift && ((Convert.ToInt32(e.Key) >= 34 && Convert.ToInt32(e.Key) <= 43) || Convert.ToInt32(e.Key) == 143))
                    {
                        e.Handled = true;
                    }
                    else if (Convert.ToInt32(e.Key) >= 140 && !(Convert.ToInt32(e.Key) > 142))
                    {
                        e.Handled = true;
                    }
                    else if (Convert.ToInt32(e.Key) >= 144 && !(Convert.ToInt32(e.Key) > 154))
                    {
                        e.Handled = true;
                    }
                    ////CTRL + V Paste
                    else if ((Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.V)
                                 || (Keyboard.Modifiers == ModifierKeys.Shift && e.Key == Key.Insert))
                    {
                        // Worked example: clipboard " ab c!" loses its spaces to give "abc!",
                        // loses "!" to give "abc", and becomes "ABC". Pasted into "XYZ" with
                        // selection start 2 and length 1, this gives "XY" and then "XYABC", with
                        // the caret at 5.
                        if (System.Windows.Clipboard.GetDataObject()?.GetDataPresent(DataFormats.Text) == true && Clipboard.GetText() != null)
                        {
                            activationCode = System.Windows.Clipboard.GetText();
                            activationCode = rex.Replace(activationCode, "");
                            activationCode = specialCharRegex.Replace(activationCode, "");
                            activationCode = activationCode.Trim();
                            var selectionStart = TextBoxActivationKey.SelectionStart;
                            var selectionLenght = TextBoxActivationKey.SelectionLength;
                            TextBoxActivationKey.Text = TextBoxActivationKey.Text.Remove(selectionStart, selectionLenght);
                            TextBoxActivationKey.Text = TextBoxActivationKey.Text.Insert(selectionStart, activationCode.ToUpper());
                            TextBoxActivationKey.SelectionStart = selectionStart + activationCode.Length;
                            // Marking the key handled stops the default paste, so the raw
                            // clipboard text is not inserted as well.
                            e.Handled = true;
                        }
                        else
                        {
                            // With no text on the clipboard, the box is emptied and the key is
                            // left unhandled.
                            TextBoxActivationKey.Text = String.Empty;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GalveVel.ModelHelper.Helper.WriteLogEntries(ex, "WatermarkTextBox => WatermarkTextBox_PreviewKeyDown", "Error");
            }
        }


        private void WatermarkTextBox_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The menu opens only when the right button itself is released.
                if (e.ChangedButton == MouseButton.Right && e.RightButton == MouseButtonState.Released)
                {
                    // FindResource throws if the key is missing, and the exception lands in the
                    // catch below. A null cast result would fail at the next line in the same way.
                    ContextMenu contextMenu = FindResource("RightClickContextMenu") as ContextMenu;
                    // The cast yields null if the sender is not the Xceed text box type.
                    contextMenu.PlacementTarget = sender as Xceed.Wpf.Toolkit.WatermarkTextBox;
                    contextMenu.IsOpen = true;
                    e.Handled = true;
                    foreach (var items in contextMenu.Items)
                    {
                        if (items is MenuItem)
                        {
                            MenuItem menuItem = items as MenuItem;
                            // Enabling is recomputed on every right click, after the menu is
                            // already open.
                            menuItem.IsEnabled = (System.Windows.Clipboard.GetText() != null && System.Windows.Clipboard.GetDataObject()?.GetDataPresent(DataFormats.Text) == true);
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                GalveVel.ModelHelper.Helper.WriteLogEntries(ex, "WatermarkTextBox => WatermarkTextBox_MouseUp", "Error");
            }
        }

        private void Paste_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Uses the same clipboard test as the menu enabling, so an enabled Paste item
                // normally finds text.
                if (System.Windows.Clipboard.GetText() != null && System.Windows.Clipboard.GetDataObject()?.GetDataPresent(DataFormats.Text) == true)
                {
                    activationCode = System.Windows.Clipboard.GetText();
                    // In email mode, spaces, punctuation and case are kept and the text is only
                    // trimmed.
                    if (!(TextBoxActivationKey.Watermark.Equals(EmailKey)))
                    {
                        activationCode = rex.Replace(activationCode, "");
                        activationCode = specialCharRegex.Replace(activationCode, "");
                    }
                    activationCode = activationCode.Trim();
                    var selectionStart = TextBoxActivationKey.SelectionStart;
                    var selectionLenght = TextBoxActivationKey.SelectionLength;
                    // The selected text is removed before inserting, so the pasted text replaces
                    // the selection.
                    TextBoxActivationKey.Text = TextBoxActivationKey.Text.Remove(selectionStart, selectionLenght);
                    if (!(TextBoxActivationKey.Watermark.Equals(EmailKey)))
                        TextBoxActivationKey.Text = TextBoxActivationKey.Text.Insert(selectionStart, activationCode.ToUpper());
                    else
                        TextBoxActivationKey.Text = TextBoxActivationKey.Text.Insert(selectionStart, activationCode);
                    // Places the caret just after the inserted text.
                    TextBoxActivationKey.SelectionStart = selectionStart + activationCode.Length;
                }
                else
                {
                    // Clears the box when the clipboard holds no text.
                    TextBoxActivationKey.Text = String.Empty;
                }
            }
            catch (Exception ex)
            {
                GalveVel.ModelHelper.Helper.WriteLogEntries(ex, "WatermarkTextBox => Paste_Click", "Error");
            }
        }
    }
}

/*
 * View model behind a watermark text box that holds its display state as change-notifying
 * properties. It relays key-up and button-enable requests to a parent through two public Action
 * fields. A parent assigns those delegates, and the bound commands invoke them when fired. On each
 * key-up the model clears its error message first and then calls the parent. Any exception from
 * the parent's handler is logged, not rethrown.
 */
using GalaSoft.MvvmLight.Command;
using Priroto.EllaLio.Helper;
using System;
using GalveVel.ViewModels;
using Helper = GalveVel.ModelHelper.Helper;

namespace GalveVel.CustomControl
{
    public class WatermarkTextBoxViewModel : BaseViewModel
    {
        #region Properties

        private string _watermark;
        /// <summary>
        /// Each property read builds a new RelayCommand because of the expression body. A view that
        /// re-reads the property gets a different instance, though each one calls the same handler.
        /// </summary>
        public RelayCommand TextBoxKeyUpCommand => new(() => ExecuteKeyUpEvent());
        /// <summary>
        /// Does nothing if the parent has not assigned EnableActivateButton. Unlike the key-up
        /// path, exceptions from this handler are not caught here.
        /// </summary>
        public RelayCommand EnableActivateButtonCommand => new(() => EnableActivateButton?.Invoke());
        public string Watermark
        {
            get { return _watermark; }
            set
            {
                _watermark = value;
                // Raises PropertyChanged on every assignment, even when the value is unchanged.
                // The string must match the property name for bindings to refresh. The same holds
                // for the setters below.
                OnPropertyChanged("Watermark");
            }
        }
        
        private string _errorMessage;
        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                _errorMessage = value;
                OnPropertyChanged("ErrorMessage");
            }
        }

        private bool _isVisible;
        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                _isVisible = value;
                OnPropertyChanged("IsVisible");
            }
        }

        private int _maxLength;
        public int MaxLength
        {
            get { return _maxLength; }
            set
            {
                _maxLength = value;
                OnPropertyChanged("MaxLength");
            }
        }

        private string _characterCasing;
        public string CharacterCasing
        {
            get { return _characterCasing; }
            set
            {
                _characterCasing = value;
                OnPropertyChanged("CharacterCasing");
            }
        }

        private string _contentText;
        public string ContentText
        {
            get { return _contentText; }
            set
            {
                _contentText = value;
                OnPropertyChanged("ContentText");
            }
        }

        private double _width;
        public double Width
        {
            get { return _width; }
            set
            {
                _width = value;
                OnPropertyChanged("Width");
            }
        }

        private int _selectionStart;
        public int SelectionStart
        {
            get { return _selectionStart; }
            set
            {
                _selectionStart = value;
                OnPropertyChanged("SelectionStart");
            }
        }

        private int _selectionLength;
        public int SelectionLength
        {
            get { return _selectionLength; }
            set
            {
                _selectionLength = value;
                OnPropertyChanged("SelectionLength");
            }
        }

        /// <summary>
        /// Public fields, not events, so each assignment replaces any earlier delegate. Both stay
        /// null until a parent sets them.
        /// </summary>
        public Action ExecuteParentTextBoxKeyUpEvent;
        public Action EnableActivateButton;
        #endregion

        #region Constructor
        public WatermarkTextBoxViewModel()
        {
            // empty constructor
        }
        #endregion
        #region Methods
        private void ExecuteKeyUpEvent()
        {
            try
            {
                // Cleared before the parent runs, so an error message the parent sets during its
                // handler stays visible. A message left from the previous key-up does not.
                ErrorMessage = string.Empty;
                ExecuteParentTextBoxKeyUpEvent?.Invoke();
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so the key-up command never throws to the
                // view.
                Helper.WriteLogEntries(ex, "WatermarkTextBoxViewModel => ExecuteKeyUpEvent", "Error");
            }
        }
        #endregion
    }
}

/*
 * Represents one row of a label list as a bindable view model with a label, description, numeric
 * value, attached data and a selection flag. Changes made through IsSelected are reported to a
 * callback that the owning list sets. SetSelection changes the flag without calling that callback.
 * Validation works per item: the indexer reports no per-column errors, and Error checks only that
 * Label is not empty.
 */
using Zalbezo.Common.ViewModels.Base;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Text;

namespace Zalbezo.Common.WPF.Controls.Input.LabelList
{
    public class LabelItem : BaseViewModel, IDataErrorInfo
    {
        #region Members

        /// <summary>
        /// The owning list sets this so it can recompute its all-selected state. While it is null,
        /// the invoke in IsSelected does nothing.
        /// </summary>
        private Action<bool> _onSelectionChanged;
        private string _label;
        private string _description;
        private double _value;
        private object _data;
        private bool _isSelected;

        #endregion

        #region Properties

        public Action<bool> OnSelectionChanged
        {
            get => _onSelectionChanged;
            set
            {
                if (Equals(OnSelectionChanged, value)) return;
                _onSelectionChanged = value;
                OnPropertyChanged(nameof(OnSelectionChanged));
            }
        }

        public virtual string this[string columnName] => string.Empty;

        public string Label
        {
            get => _label;
            set
            {
                if (string.Equals(_label, value, StringComparison.Ordinal)) return;
                _label = value;

                // Error is raised along with Label because its result depends on Label, so bound
                // validation reads it again on each change.
                OnPropertyChanged(nameof(Error));
                OnPropertyChanged(nameof(Label));
            }
        }

        public string Description
        {
            get => _description;
            set
            {
                if (string.Equals(_description, value, StringComparison.Ordinal)) return;
                _description = value;
                OnPropertyChanged(nameof(Description));
            }
        }

        public double Value
        {
            get => _value;
            set
            {
                if (_value == value) return;
                _value = value;
                OnPropertyChanged(nameof(Value));
            }
        }

        public object Data
        {
            get => _data;
            set
            {
                if (Equals(_data, value)) return;
                _data = value;
                OnPropertyChanged(nameof(Data));
            }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected == value) return;
                _isSelected = value;

                OnPropertyChanged(nameof(IsSelected));

                // Runs only when the flag actually changes, and after the property notification.
                OnSelectionChanged?.Invoke(value);
            }
        }

        /// <summary>
        /// Skips both the equality check and the callback, so a bulk update from the list does not
        /// cause a recount for each item.
        /// </summary>
        public void SetSelection(bool isSelected)
        {
            _isSelected = isSelected;

            OnPropertyChanged(nameof(IsSelected));
        }

        public virtual string Error
        {
            get
            {
                StringBuilder error = new StringBuilder();

                if (Label == null || Label == "")
                {
                    // A null or empty Label gives "Label can not be empty or null". The comma
                    // prefix lets overriding code append further messages.
                    error.Append((error.Length != 0 ? ", " : "") + "Label can not be empty or null");
                }

                return error.ToString();
            }
        }
        #endregion
    }
}

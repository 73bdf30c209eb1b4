/*
 * Backs a label list grid: it holds the LabelItem collection, column titles, visibility switches,
 * per-row actions and the commands bound from the view. SetLabels installs the items and gives
 * each one a selection callback, which keeps IsAllSelected, AnySelection and the SelectionChanged
 * event in step with single ticks. Setting IsAllSelected pushes the flag to every item without
 * triggering those callbacks. The view passes its DataGrid through LoadedCommand, and IsValid
 * later reads row validation from that grid. Reset requests are passed out through an event, and
 * edits to selected values go through a popup dialog.
 */
using Zalbezo.Common.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using Zalbezo.Common.WPF.Controls.Popups;

namespace Zalbezo.Common.WPF.Controls.Input.LabelList
{
    public class LabelListViewModel : BaseViewModel
    {
        #region Events

        /// <summary>
        /// Raised by ResetLabelsCommand; the subscriber decides what the reset does.
        /// </summary>
        public event EventHandler ResetRequested;
        /// <summary>
        /// Raised once for each selection change, whether it comes from a single item or from the
        /// select-all toggle.
        /// </summary>
        public event EventHandler SelectionChanged;

        #endregion

        #region HeaderTitles

        private string _labelHeaderTitle;
        public string LabelHeaderTitle
        {
            get => _labelHeaderTitle;
            set
            {
                if (string.Equals(_labelHeaderTitle, value, StringComparison.Ordinal)) return;

                _labelHeaderTitle = value;
                OnPropertyChanged(nameof(LabelHeaderTitle));
            }
        }

        private string _descriptionHeaderTitle;
        public string DescriptionHeaderTitle
        {
            get => _descriptionHeaderTitle;
            set
            {
                if (string.Equals(_descriptionHeaderTitle, value, StringComparison.Ordinal)) return;

                _descriptionHeaderTitle = value;
                OnPropertyChanged(nameof(DescriptionHeaderTitle));
            }
        }

        private string _valueHeaderTitle;
        public string ValueHeaderTitle
        {
            get => _valueHeaderTitle;
            set
            {
                if (string.Equals(_valueHeaderTitle, value, StringComparison.Ordinal)) return;

                _valueHeaderTitle = value;
                OnPropertyChanged(nameof(ValueHeaderTitle));
            }
        }

        private string _actionsHeaderTitle;
        public string ActionsHeaderTitle
        {
            get => _actionsHeaderTitle;
            set
            {
                if (string.Equals(_actionsHeaderTitle, value, StringComparison.Ordinal)) return;

                _actionsHeaderTitle = value;
                OnPropertyChanged(nameof(ActionsHeaderTitle));
            }
        }
        #endregion

        #region Private Members

        private bool _isSelectionEnabled;
        /// <summary>
        /// Used to hide or display the selection column in Grid
        /// </summary>
        public bool IsSelectionEnabled
        {
            get => _isSelectionEnabled;
            set
            {
                if (_isSelectionEnabled == value) return;

                _isSelectionEnabled = value;
                OnPropertyChanged(nameof(IsSelectionEnabled));
            }
        }

        private bool _isLabelReadOnly;
        /// <summary>
        /// Used to make Labels read-only in Grid
        /// </summary>
        public bool IsLabelReadOnly
        {
            get => _isLabelReadOnly;
            set
            {
                if (_isLabelReadOnly == value) return;

                _isLabelReadOnly = value;
                OnPropertyChanged(nameof(IsLabelReadOnly));
            }
        }

        private bool _isValueVisible;
        /// <summary>
        /// Used to hide or display Value column in Grid
        /// </summary>
        public bool IsValueVisible
        {
            get => _isValueVisible;
            set
            {
                if (_isValueVisible == value) return;

                _isValueVisible = value;
                OnPropertyChanged(nameof(IsValueVisible));
            }
        }

        private bool _isDescriptionVisible;
        /// <summary>
        /// Used to hide or display Description column in Grid
        /// </summary>
        public bool IsDescriptionVisible
        {
            get => _isDescriptionVisible;
            set
            {
                if (_isDescriptionVisible == value) return;

                _isDescriptionVisible = value;
                OnPropertyChanged(nameof(IsDescriptionVisible));
            }
        }

        private bool _isActionsVisible;
        /// <summary>
        /// Used to hide or display Actions column in Grid
        /// </summary>
        public bool IsActionsVisible
        {
            get => _isActionsVisible;
            set
            {
                if (_isActionsVisible == value) return;

                _isActionsVisible = value;
                OnPropertyChanged(nameof(IsActionsVisible));
            }
        }

        private bool _canAddNewLabel;
        public bool CanAddNewLabel
        {
            get => _canAddNewLabel;
            set
            {
                if (_canAddNewLabel == value) return;

                _canAddNewLabel = value;
                OnPropertyChanged(nameof(CanAddNewLabel));
            }
        }

        private bool _canDeleteLabel;
        public bool CanDeleteLabel
        {
            get => _canDeleteLabel;
            set
            {
                if (_canDeleteLabel == value) return;

                _canDeleteLabel = value;
                OnPropertyChanged(nameof(CanDeleteLabel));
            }
        }

        /// <summary>
        /// The control reads this only when its DataContext changes, to turn drag reordering on or
        /// off.
        /// </summary>
        private bool _canReOrderRows;
        public bool CanReOrderRows
        {
            get => _canReOrderRows;
            set
            {
                if (_canReOrderRows == value) return;

                _canReOrderRows = value;
                OnPropertyChanged(nameof(CanReOrderRows));
            }
        }

        /// <summary>
        /// Computed on each read. It has no setter to raise change notifications, so the Labels
        /// setter, IsAllSelected and OnSelectionChanged raise them by hand.
        /// </summary>
        public bool AnySelection => Labels.Where(x => x.IsSelected).Any();
        private bool _isAllSelected;
        public bool IsAllSelected
        {
            get => _isAllSelected;
            set
            {
                if (_isAllSelected == value) return;

                _isAllSelected = value;
                OnPropertyChanged(nameof(IsAllSelected));

                // SetSelection is used so that items do not call OnSelectionChanged back, which
                // would recount and raise SelectionChanged once per item. A single event follows
                // instead.
                foreach (LabelItem item in Labels)
                {
                    item.SetSelection(value);
                }

                SelectionChanged?.Invoke(this, new EventArgs());
                OnPropertyChanged(nameof(AnySelection));
            }
        }

        private ObservableCollection<LabelItem> _labels;
        public ObservableCollection<LabelItem> Labels
        {
            get => _labels;
            set
            {
                // Replacing the collection here does not attach selection callbacks; only
                // SetLabels does that.
                if (Equals(Labels, value)) return;
                _labels = value;
                OnPropertyChanged(nameof(AnySelection));
                OnPropertyChanged(nameof(Labels));
            }
        }

        private ObservableCollection<LabelAction> _labelActions;
        /// <summary>
        /// A collection of actions that will be displayed
        /// alongside the Label items for easy invoking.
        /// </summary>
        public ObservableCollection<LabelAction> LabelActions
        {
            get => _labelActions;
            set
            {
                if (Equals(LabelActions, value)) return;
                _labelActions = value;
                OnPropertyChanged(nameof(LabelActions));
            }
        }

        private RelayCommand<LabelAction> _invokeActionForAllCommand;
        public RelayCommand<LabelAction> InvokeActionForAllCommand
        {
            get => _invokeActionForAllCommand;
            set
            {
                if (Equals(InvokeActionForAllCommand, value)) return;
                _invokeActionForAllCommand = value;
                OnPropertyChanged(nameof(InvokeActionForAllCommand));
            }
        }

        private RelayCommand<object> _invokeActionCommand;
        public RelayCommand<object> InvokeActionCommand
        {
            get => _invokeActionCommand;
            set
            {
                if (Equals(InvokeActionCommand, value)) return;
                _invokeActionCommand = value;
                OnPropertyChanged(nameof(InvokeActionCommand));
            }
        }

        private RelayCommand _editSelectedValuesCommand;
        /// <summary>
        /// Opens the data pad and allow the user to
        /// set a new value for all selected labels
        /// </summary>
        public RelayCommand EditSelectedValuesCommand
        {
            get => _editSelectedValuesCommand;
            set
            {
                if (Equals(_editSelectedValuesCommand, value)) return;
                _editSelectedValuesCommand = value;
                OnPropertyChanged(nameof(EditSelectedValuesCommand));
            }
        }

        private RelayCommand<DataGrid> _loadedCommand;
        public RelayCommand<DataGrid> LoadedCommand
        {
            get => _loadedCommand;
            set
            {
                if (Equals(LoadedCommand, value)) return;
                _loadedCommand = value;
                OnPropertyChanged(nameof(LoadedCommand));
            }
        }

        private RelayCommand _resetLabelsCommand;
        public RelayCommand ResetLabelsCommand
        {
            get => _resetLabelsCommand;
            private set
            {
                if (Equals(_resetLabelsCommand, value)) return;
                _resetLabelsCommand = value;
                OnPropertyChanged(nameof(ResetLabelsCommand));
            }
        }

        private DataGrid _dataGrid;
        #endregion

        #region Constructors

        public LabelListViewModel()
        {
            // Starts empty so that AnySelection and the Get methods have a collection before
            // SetLabels is called.
            Labels = new ObservableCollection<LabelItem>();

            LoadedCommand = new RelayCommand<DataGrid>(Loaded);
            EditSelectedValuesCommand = new RelayCommand(EditSelectedValues);

            ResetLabelsCommand = new RelayCommand(ExecuteResetLabelsCommand);

            LabelActions = new ObservableCollection<LabelAction>();
            InvokeActionForAllCommand = new RelayCommand<LabelAction>(InvokeActionForAll);
            InvokeActionCommand = new RelayCommand<object>(InvokeAction);
        }

        private void InvokeActionForAll(LabelAction actionToBeInvoked)
        {
            actionToBeInvoked.OnActionInvokedForAll();
        }

        /// <summary>
        /// The command parameter must be an object array with the LabelAction at index 0 and a
        /// boxed double at index 1. For example, { action, 2.5 } calls OnActionInvoked(2.5). A
        /// boxed int at index 1 throws InvalidCastException when it is unboxed.
        /// </summary>
        private void InvokeAction(object obj)
        {
            object[] commandParams = (object[])obj;

            LabelAction actionToBeInvoked = (LabelAction)commandParams[0];
            double labelValue = (double)commandParams[1];

            actionToBeInvoked.OnActionInvoked(labelValue);
        }
        #endregion

        private void ExecuteResetLabelsCommand()
        {
            ResetRequested?.Invoke(this, new EventArgs());
        }

        private void Loaded(DataGrid obj)
        {
            // Kept for IsValid, which needs this grid to be set before it is called.
            _dataGrid = obj;
        }

        private void EditSelectedValues()
        {
            PopupDataSet popupDataSet = new PopupDataSet();

            popupDataSet.ShowDialog();

            // Cancelling the dialog leaves all values unchanged.
            if (popupDataSet.IsSaving == false) return;

            double newValue = popupDataSet.Data;

            // Copied to a list so the set of selected items is fixed before any values are
            // written.
            List<LabelItem> selectedLabels = Labels.Where(x => x.IsSelected).ToList();

            if (selectedLabels.Any())
            {
                foreach (LabelItem item in selectedLabels)
                {
                    item.Value = newValue;
                }

                // Raised so that bindings on Labels refresh after the bulk change.
                OnPropertyChanged(nameof(Labels));
            }
        }

        /// <summary>
        /// Called by each item when its IsSelected changes. The field is written directly because
        /// the IsAllSelected setter would push the new value onto every item. For example, with
        /// three items all selected, unticking one sets the field to false and leaves the other two
        /// selected. Ticking the last unticked item makes All true and sets the field.
        /// </summary>
        private void OnSelectionChanged(bool value)
        {
            if (_isAllSelected && value == false)
            {
                _isAllSelected = false;

            }
            else if (_isAllSelected == false)
            {
                if (Labels.All(c => c.IsSelected))
                {
                    _isAllSelected = true;
                }
            }

            OnPropertyChanged(nameof(IsAllSelected));
            OnPropertyChanged(nameof(AnySelection));

            SelectionChanged?.Invoke(this, new EventArgs());
        }
        #region Public Methods

        public void SetLabels(List<LabelItem> labels)
        {
            Labels = new ObservableCollection<LabelItem>(labels);

            foreach (LabelItem item in Labels)
            {
                // Only items passed in here get the callback; items added to Labels later do not
                // report selection changes.
                item.OnSelectionChanged = OnSelectionChanged;
            }

            // Any is checked first because All returns true for an empty list, which would
            // otherwise mark an empty list as all selected.
            _isAllSelected = Labels.Any() && Labels.All(c => c.IsSelected);
            OnPropertyChanged(nameof(IsAllSelected));
        }

        public void SetLabelActions(List<LabelAction> labelActions)
        {
            LabelActions = new ObservableCollection<LabelAction>(labelActions);
        }

        /// <summary>
        /// Returns each item's Data in the current row order, including any drag reordering, or
        /// null when Labels is null.
        /// </summary>
        public List<object> GetDataOnly()
        {
            if (Labels == null) return null;

            var dataList = new List<object>();

            foreach (var label in Labels)
            {
                dataList.Add(label.Data);
            }

            return dataList;
        }

        /// <summary>
        /// Returns each item's Label in the current row order.
        /// </summary>
        public List<string> GetLabelsOnly()
        {
            var labelList = new List<string>();

            foreach (var label in Labels)
            {
                labelList.Add(label.Label);
            }

            return labelList;
        }

        /// <summary>
        /// Returns each item's Value in row order, or null when Labels is null.
        /// </summary>
        public List<double> GetValuesOnly()
        {
            if (Labels == null) return null;

            var labelList = new List<double>();

            foreach (var label in Labels)
            {
                labelList.Add(label.Value);
            }

            return labelList;
        }

        /// <summary>
        /// Returns false as soon as one row has a validation error. Rows without a generated
        /// container are skipped, so only rows that currently have containers are checked.
        /// </summary>
        public bool IsValid()
        {
            bool isValid = true;

            for (int i = 0; i < _dataGrid.Items.Count; i++)
            {
                var row = (DataGridRow)_dataGrid.ItemContainerGenerator.ContainerFromIndex(i);

                if (row != null && Validation.GetHasError(row))
                {
                    isValid = false;
                    break;
                }
            }

            return isValid;
        }

        #endregion

        #region Dispose

        public override void Dispose()
        {
            // Subscribers are dropped after the base cleanup, so owners no longer receive these
            // events.
            base.Dispose();

            SelectionChanged = null;
            ResetRequested = null;
        }
        #endregion
    }
}

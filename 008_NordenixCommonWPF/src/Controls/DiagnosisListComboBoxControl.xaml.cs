/*
 * Keeps a multi-select list and the view model's SelectedDiagnoses collection in step in both
 * directions. Collection changes rebuild the list selection, and user picks add or remove
 * diagnoses. Changing DataContext moves the collection subscription from the old view model to the
 * new one.
 */
using System;
using System.Windows.Controls;
using Nordenix.Common.WPF.ViewModels.DiagnosisList;
using Zalbezo.Common.DataTypes.Enums;

namespace Nordenix.Common.WPF.Controls;

public partial class DiagnosisListComboBoxControl
{
    /// <summary>
    /// True while _showSelection rewrites the list, so the SelectionChanged events it causes are
    /// not written back into the collection.
    /// </summary>
    private bool _showingSelection;

    /// <summary>
    /// The list shows the view model's chosen diagnoses (set when files load, and by its None rule) and
    /// passes the user's choices back to them.
    /// </summary>
    public DiagnosisListComboBoxControl()
    {
        InitializeComponent();
        DataContextChanged += (_, e) =>
        {
            if (e.OldValue is DiagnosisListComboBoxViewModel old) old.SelectedDiagnoses.CollectionChanged -= _showSelection;
            if (e.NewValue is DiagnosisListComboBoxViewModel vm) vm.SelectedDiagnoses.CollectionChanged += _showSelection;
            // Runs once at once so the list shows the new view model's selection before that
            // collection next changes.
            _showSelection(null, EventArgs.Empty);
        };
    }

    private void _showSelection(object sender, EventArgs e)
    {
        if (DataContext is not DiagnosisListComboBoxViewModel vm) return;
        _showingSelection = true;
        DiagnosisList.SelectedItems.Clear();
        foreach (var diagnosis in vm.SelectedDiagnoses) DiagnosisList.SelectedItems.Add(diagnosis);
        _showingSelection = false;
    }

    private void DiagnosisList_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (_showingSelection || DataContext is not DiagnosisListComboBoxViewModel vm) return;
        // Removals are applied first, and the Contains check stops one diagnosis from being added
        // twice.
        foreach (PatientDiagnosisType removed in e.RemovedItems) vm.SelectedDiagnoses.Remove(removed);
        foreach (PatientDiagnosisType added in e.AddedItems)
            if (!vm.SelectedDiagnoses.Contains(added)) vm.SelectedDiagnoses.Add(added);
    }
}

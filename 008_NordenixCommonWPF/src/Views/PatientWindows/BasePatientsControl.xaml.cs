/*
 * Code-behind for a patient grid whose selection can change only through a double-tap. The
 * double-tap handler sets a flag that lets SelectionChanging through, and SelectionChanged clears
 * it again, so selection attempts made while the flag is clear are cancelled. A double-click hands
 * the selected patient to the view model's MouseDoubleClick.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Input;
using Nordenix.Common.WPF.ViewModels.PatientWindow;
using Nordenix.Common.WPF.Models.Dtos.Patients;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.Data.Extensions;

namespace Nordenix.Common.WPF.Views.PatientWindows
{
    /// <summary>
    /// Interaction logic for BasePatientsControl.xaml
    /// </summary>
    public partial class BasePatientsControl : UserControl
    {
        /// <summary>
        /// True from a double-tap until the next SelectionChanged clears it.
        /// </summary>
        private bool isDoubleTapped = false;

        public BasePatientsControl()
        {
            InitializeComponent();
        }

        private void DataGridRow_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var viewModel = DataContext as BasePatientsViewModel;

            if (((SfDataGrid)sender).SelectedItem is PatientDto selectItem)
            {
                viewModel?.MouseDoubleClick(selectItem);
            }
        }

        private void DataGrid_SelectionChanging(object sender, GridSelectionChangingEventArgs e)
        {
            if (!isDoubleTapped)
                e.Cancel = true;
        }

        private void DataGrid_CellDoubleTapped(object sender, GridCellDoubleTappedEventArgs e)
        {
            // Any exception while resolving or selecting is caught and dropped.
            try
            {
                isDoubleTapped = true;

                if (e.RowColumnIndex.RowIndex < 0)
                    return;

                // The grid's row index also counts non-record rows, so it is mapped to an index
                // into View.Records before being used for selection.
                var recordIndex = DataGrid.ResolveToRecordIndex(e.RowColumnIndex.RowIndex);
                if (recordIndex < 0 || recordIndex >= DataGrid.View.Records.Count)
                    return;

                // Setting SelectedIndex raises SelectionChanging while the flag is still true, so
                // this change is allowed through.
                DataGrid.SelectedIndex = recordIndex;
            }
            catch (Exception)
            {
            }
        }

        private void DataGrid_SelectionChanged(object sender, GridSelectionChangedEventArgs e)
        {
            isDoubleTapped = false;
        }
    }
}

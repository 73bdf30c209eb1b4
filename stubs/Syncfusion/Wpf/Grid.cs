// Stand-in for Syncfusion.UI.Xaml.Grid (SfDataGrid): a plain grid over its items that draws no rows or cells,
// with the selection and cell events that the views handle and the columns that they add; row 0 is the header row.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Syncfusion.UI.Xaml.Grid
{
    public struct RowColumnIndex
    {
        public RowColumnIndex(int rowIndex, int columnIndex) { RowIndex = rowIndex; ColumnIndex = columnIndex; }
        public int RowIndex { get; set; }
        public int ColumnIndex { get; set; }
    }

    public class GridSelectionChangedEventArgs : EventArgs
    {
        public IList<object> AddedItems { get; set; } = new List<object>();
        public IList<object> RemovedItems { get; set; } = new List<object>();
    }

    public class GridSelectionChangingEventArgs : CancelEventArgs
    {
        public IList<object> AddedItems { get; set; } = new List<object>();
        public IList<object> RemovedItems { get; set; } = new List<object>();
    }

    public class GridCellDoubleTappedEventArgs : EventArgs
    {
        public RowColumnIndex RowColumnIndex { get; set; }
        public object Record { get; set; }
    }

    /// <summary>A column of the grid.</summary>
    public abstract class GridColumn { }

    /// <summary>A column whose cells show CellTemplate, bound to the row's item, or with SetCellBoundValue to the cell's
    /// DataContextHelper (its Record is the row's item).</summary>
    public class GridTemplateColumn : GridColumn
    {
        public DataTemplate CellTemplate { get; set; }

        /// <summary>Whether a cell's template is bound to a DataContextHelper rather than to the row's item.</summary>
        public bool SetCellBoundValue { get; set; }
    }

    /// <summary>The records that the grid shows.</summary>
    public class GridView
    {
        private readonly SfDataGrid _grid;
        internal GridView(SfDataGrid grid) { _grid = grid; }
        public IList<object> Records => _grid.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
    }

    public class SfDataGrid : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable), typeof(SfDataGrid), new PropertyMetadata(null));
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(nameof(SelectedItem), typeof(object), typeof(SfDataGrid),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((SfDataGrid)d).OnSelectedItemChanged(e)));

        public SfDataGrid() { View = new GridView(this); }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public GridView View { get; }

        /// <summary>The columns that the view adds to the grid.</summary>
        public ObservableCollection<GridColumn> Columns { get; } = new ObservableCollection<GridColumn>();

        public int SelectedIndex
        {
            get => View.Records.IndexOf(SelectedItem);
            set => SelectedItem = value >= 0 && value < View.Records.Count ? View.Records[value] : null;
        }

        public event EventHandler<GridSelectionChangingEventArgs> SelectionChanging;
        public event EventHandler<GridSelectionChangedEventArgs> SelectionChanged;
        public event EventHandler<GridCellDoubleTappedEventArgs> CellDoubleTapped;

        /// <summary>The record index of a grid row: the rows below the header.</summary>
        public int ResolveToRecordIndex(int rowIndex) => rowIndex - 1;

        private bool _reverting;

        private void OnSelectedItemChanged(DependencyPropertyChangedEventArgs e)
        {
            if (_reverting) return;
            var added = e.NewValue == null ? new List<object>() : new List<object> { e.NewValue };
            var removed = e.OldValue == null ? new List<object>() : new List<object> { e.OldValue };
            var changing = new GridSelectionChangingEventArgs { AddedItems = added, RemovedItems = removed };
            SelectionChanging?.Invoke(this, changing);
            if (changing.Cancel)
            {
                _reverting = true;
                SelectedItem = e.OldValue;
                _reverting = false;
                return;
            }
            SelectionChanged?.Invoke(this, new GridSelectionChangedEventArgs { AddedItems = added, RemovedItems = removed });
        }
    }
}

namespace Syncfusion.UI.Xaml.Grid.Cells
{
    /// <summary>What a template column's cell is bound to when the column sets SetCellBoundValue: Record is the row's item.</summary>
    public class DataContextHelper
    {
        public object Record { get; set; }
    }
}

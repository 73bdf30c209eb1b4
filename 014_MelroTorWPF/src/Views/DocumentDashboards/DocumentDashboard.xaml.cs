/*
 * Code-behind for a marker DataGrid and an observations list. When a DocumentDashboardViewModel
 * becomes the DataContext, it runs that model's LoadedCommand and enables drag-drop; cell edits
 * and observation selections are then passed to the model. Dragging a valid marker records its
 * index and carries the MarkerViewModel under the "MarkerViewModel" format. A drop moves the
 * marker within Markers and renumbers the list. During a drag near the top or bottom edge,
 * background tasks scroll one line every 250 ms until shared flags are cleared.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using MelroTor.WPF.Models.Dtos.Markers;
using Nordenix.CoreUtils.NFFile;
using MelroTor.WPF.ViewModels.DocumentDashboards;

namespace MelroTor.WPF.Views.DocumentDashboards;

/// <summary>
/// Interaction logic for DocumentDashboard.xaml
/// </summary>
public partial class DocumentDashboard : UserControl
{
    /// <summary>
    /// Pointer position at the left-button press, relative to the grid; MouseMove measures the drag
    /// distance from this point.
    /// </summary>
    private Point startPoint;
    /// <summary>
    /// Selected index when a drag starts, or -1 when no drag is pending; Drop uses it as the source
    /// of the move and then resets it.
    /// </summary>
    private int startIndex = -1;
    /// <summary>
    /// Stays false until a DocumentDashboardViewModel arrives as DataContext, so drags started
    /// before then never call DoDragDrop.
    /// </summary>
    private bool _dragDropEnabled = false;
    /// <summary>
    /// Set by DragEnter and the scroll tasks and read by the ScrollUp loop; clearing it stops the
    /// loop after its current 250 ms sleep.
    /// </summary>
    private bool isScrollingUp = false;
    private bool isScrollingDown = false;

    public DocumentDashboard()
    {
        InitializeComponent();
    }

    private void GridView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        var vm = this.DataContext as DocumentDashboardViewModel;

        if (vm != null)
        {
            // The sender is passed as a DataGrid, so a sender of any other type gives the command
            // a null argument.
            vm.LoadedCommand.Execute(sender as DataGrid);
            _dragDropEnabled = true;
        }
    }


    /// <summary>
    /// Runs the view model's CellEditEndingCommand once the edited value has reached the marker.
    /// </summary>
    private void Markers_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
    {
        if (DataContext is DocumentDashboardViewModel vm)
        {
            // Queuing the command on the dispatcher delays it until the current edit handling has
            // finished. Calling it directly here would run it before the edit is committed.
            Dispatcher.InvokeAsync(() => vm.CellEditEndingCommand.Execute());
        }
    }

    /// <summary>
    /// Mirrors the list's selection into the view model's selected persistent observations.
    /// </summary>
    private void Observations_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        var selected = (DataContext as DocumentDashboardViewModel)?.PersistentObservationsViewModel.SelectedObservations;
        if (selected == null) return;
        // Removals are handled before additions, and the Contains check stops an item from being
        // added twice.
        foreach (PersistentObservationType item in e.RemovedItems) selected.Remove(item);
        foreach (PersistentObservationType item in e.AddedItems) if (!selected.Contains(item)) selected.Add(item);
    }

    /// <summary>
    /// Tests the starting element itself first, then each visual parent in turn; returns null if
    /// the root is reached without a match.
    /// </summary>
    private static T FindAnchestor<T>(DependencyObject current) where T : DependencyObject
    {
        do
        {
            if (current is T)
            {
                return (T)current;
            }
            current = VisualTreeHelper.GetParent(current);
        } while (current != null);
        return null;
    }


    #region DraggedDropped
    private void gridView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        var dataGrid = sender as DataGrid;
        startPoint = e.GetPosition(dataGrid);
    }

    private void gridView_MouseMove(object sender, MouseEventArgs e)
    {
        var dataGrid = sender as DataGrid;

        var mousePos = e.GetPosition(dataGrid);
        var diff = startPoint - mousePos;

        if (e.LeftButton == MouseButtonState.Pressed)
        {
            // The pointer must move beyond the system minimum drag distance on either axis, so
            // small jitter during a click does not start a drag.
            if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
            {
                var row = dataGrid
                    .ItemContainerGenerator
                    .ContainerFromItem(dataGrid.SelectedItem) as DataGridRow;

                // The selected row must be realized and hold a MarkerViewModel with an empty
                // Error; markers that have errors cannot be dragged.
                if (row == null || row.Item is not MarkerViewModel markerViewModel ||
                    !string.IsNullOrEmpty(markerViewModel.Error)) return;
                //Get the DataGridRow
                var draggedItem = FindAnchestor<DataGridRow>((DependencyObject)e.OriginalSource);
                if (draggedItem == null)
                    return;
                //find the data behind that DataGridRow
                var item = dataGrid.ItemContainerGenerator.ItemFromContainer(draggedItem);
                if (item == null || item is not MarkerViewModel model || !string.IsNullOrEmpty(model.Error))
                    return;

                // The source index is the grid's SelectedIndex, not the index of the row under the
                // pointer.
                startIndex = dataGrid.SelectedIndex;
                var data = new DataObject("MarkerViewModel", item as MarkerViewModel);
                if (_dragDropEnabled)
                {
                    // DoDragDrop returns only when the drag ends, so clearing both flags here
                    // stops any auto-scroll loop still running.
                    DragDrop.DoDragDrop(draggedItem, data, DragDropEffects.Move);
                    isScrollingUp = false;
                    isScrollingDown = false;
                }
            }
        }
    }

    private void ScrollUp(ScrollViewer scroll)
    {
        // Runs on a thread-pool task, so it reads the offset and calls LineUp through
        // Dispatcher.Invoke; the 250 ms sleep gives about four lines per second.
        while (isScrollingUp && scroll.Dispatcher.Invoke(() => scroll.VerticalOffset > 0))
        {
            scroll.Dispatcher.Invoke(() => { scroll.LineUp(); });
            Thread.Sleep(250);
        }
    }

    /// <summary>
    /// Stops when isScrollingDown is cleared or VerticalOffset reaches ScrollableHeight.
    /// </summary>
    private void ScrollDown(ScrollViewer scroll)
    {
        // Works like ScrollUp: each check and each LineDown goes through the dispatcher, with a
        // 250 ms pause between lines.
        while (isScrollingDown && scroll.Dispatcher.Invoke(() => scroll.VerticalOffset < scroll.ScrollableHeight))
        {
            scroll.Dispatcher.Invoke(() => { scroll.LineDown(); });
            Thread.Sleep(250);
        }
    }

    private void gridView_DragEnter(object sender, DragEventArgs e)
    {
        var dataGrid = sender as DataGrid;
        var current = (DependencyObject)dataGrid;

        // Goes down through the first child at each level until it reaches the ScrollViewer in the
        // grid's template.
        while (!(current is ScrollViewer))
            current = VisualTreeHelper.GetChild(current, 0);

        var scroll = current as ScrollViewer;

        if (scroll is not null)
        {
            // Example: a viewer 400 high with an items presenter 370 high gives upBoundary 30. A
            // pointer above y=30 starts scrolling up, and downBoundary of 370 means a pointer
            // below y=370 starts scrolling down.
            var upBoundary = scroll.ActualHeight - (scroll.Content as ItemsPresenter).ActualHeight;
            var pos = e.GetPosition(dataGrid);

            if (pos.Y < upBoundary && !isScrollingUp)
            {
                // The loop runs off the UI thread, so drag events keep arriving while it sleeps
                // between lines.
                Task.Run(() =>
                {
                    isScrollingUp = true;
                    ScrollUp(scroll);
                });
            }
            else if (pos.Y > upBoundary && isScrollingUp)
                isScrollingUp = false;

            // Scrolling down starts only when the pointer is within the header height of the
            // viewer's bottom edge.
            var downBoundary = scroll.ActualHeight - upBoundary;
            if (pos.Y > downBoundary && !isScrollingDown)
            {
                Task.Run(() =>
                {
                    isScrollingDown = true;
                    ScrollDown(scroll);
                });
            }
            else if (pos.Y < downBoundary && isScrollingDown)
                isScrollingDown = false;
        }

        // Data without the "MarkerViewModel" format, or whose routed Source is not this grid, gets
        // the no-drop effect.
        if (!e.Data.GetDataPresent("MarkerViewModel") || sender != e.Source)
        {
            e.Effects = DragDropEffects.None;
        }
    }

    private void gridView_Drop(object sender, DragEventArgs e)
    {
        var targetIndex = -1;

        // Both flags are cleared before any check, so the scroll loops stop whether or not the
        // drop is accepted.
        isScrollingUp = false;
        isScrollingDown = false;
        if (!e.Data.GetDataPresent("MarkerViewModel") || sender != e.Source)
        {
            return;
        }
        var dataGrid = sender as DataGrid;
        // The target row is found from the element under the pointer; a drop on blank space or the
        // header finds no row and moves nothing.
        var row = FindAnchestor<DataGridRow>((DependencyObject)e.OriginalSource);
        if (row == null)
        {
            e.Effects = DragDropEffects.None;
            return;
        }
        //find the data behind that DataGridRow
        var item = dataGrid.ItemContainerGenerator.ItemFromContainer(row);
        if (item is not MarkerViewModel model || !string.IsNullOrEmpty(model.Error))
        {
            e.Effects = DragDropEffects.None;
            return;
        }

        e.Effects = DragDropEffects.Move;

        //Move Data in the collection
        var viewModel = this.DataContext as DocumentDashboardViewModel;
        var markers = viewModel.Markers;

        // Example: dragging from startIndex 1 onto the marker at position 4 in Markers gives
        // targetIndex 4 and calls Move(1, 4).
        targetIndex = markers.IndexOf(item as MarkerViewModel);

        // Moves only when startIndex is a valid position and the target was found.
        // ReOrderMarkerIndices runs either way.
        if (markers.Count > startIndex && startIndex >= 0 && targetIndex >= 0)
            markers.Move(startIndex, targetIndex);

        viewModel.ReOrderMarkerIndices();
        // Resetting to -1 keeps a later drop from reusing this drag's source index.
        startIndex = -1;
    }
    #endregion
}

/*
 * Code-behind for a grid of label rows that shows an optional reset button and lets the user
 * reorder rows by drag and drop. A mouse-down records the start point. Once the pointer moves past
 * the system drag threshold, MouseMove records the selected row's index and starts a move drag.
 * During the drag, DragEnter starts background loops that scroll one line every 250 ms while the
 * pointer is near the top or bottom edge. Drop then moves the recorded item in the view model's
 * Labels collection to the index of the row it lands on. These handlers share the scroll flags and
 * the start index.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Zalbezo.Common.WPF.Controls.Input.LabelList
{
    public partial class LabelListControl : UserControl
    {
        #region Dependency Properties

        public static readonly DependencyProperty IsResetAvailableProperty = DependencyProperty.Register(nameof(IsResetAvailable), typeof(bool), typeof(LabelListControl),
            new PropertyMetadata(OnResetAvailabilityChanged)
        );

        /// <summary>
        /// Keeps the reset button's visibility in step with IsResetAvailable: Visible for true,
        /// Collapsed for false.
        /// </summary>
        private static void OnResetAvailabilityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LabelListControl control = d as LabelListControl;

            control.ResetButton.Visibility = control.IsResetAvailable == true ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion

        #region Properties

        public bool IsResetAvailable
        {
            get => (bool)GetValue(IsResetAvailableProperty);
            set => SetValue(IsResetAvailableProperty, value);
        }

        #endregion
        #region Fields

        private Point startPoint;
        private bool _dragDropEnabled;
        private int startIndex = -1;

        #endregion

        public LabelListControl()
        {
            InitializeComponent();

            // The change callback does not run for the default value, so the button's starting
            // visibility is set here.
            ResetButton.Visibility = IsResetAvailable == true ? Visibility.Visible : Visibility.Collapsed;

            HorizontalContentAlignment = HorizontalAlignment.Left;
        }

        #region Event Handlers

        private void GridView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext is LabelListViewModel labelList)
            {
                // Hands the grid to the view model, which keeps it so that IsValid can read row
                // validation state.
                labelList.LoadedCommand.Execute(sender as DataGrid);

                // The reorder flag is read only here, so a later change to CanReOrderRows takes
                // effect only after the next DataContext change.
                _dragDropEnabled = labelList.CanReOrderRows;
            }
        }

        #endregion

        #region Drag and Drop

        /// <summary>
        /// Walks up the visual tree from the given element and returns the first element of type T,
        /// or null if the root is passed without a match. For example, a click inside a text cell
        /// climbs through the cell to its DataGridRow.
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
            }
            while (current != null);

            return null;
        }

        private void gridView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DataGrid dataGrid = sender as DataGrid;

            // Stored so that MouseMove can measure how far the pointer has travelled with the
            // button held.
            startPoint = e.GetPosition(dataGrid);
        }

        private void gridView_MouseMove(object sender, MouseEventArgs e)
        {
            DataGrid dataGrid = sender as DataGrid;

            Point currentPosition = e.GetPosition(dataGrid);

            Vector diff = startPoint - currentPosition;

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // A drag starts only after the pointer moves more than the system minimum on
                // either axis, so ordinary clicks and small jitter still just select rows.
                if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    DataGridRow row = dataGrid.ItemContainerGenerator.ContainerFromItem(dataGrid.SelectedItem) as DataGridRow;

                    if (row == null)
                        return;

                    LabelItem selectedItem = row.Item as LabelItem;

                    // A selected row with a non-empty Error cannot be dragged. The same check
                    // applies to the row under the pointer below.
                    if (selectedItem == null || !string.IsNullOrEmpty(selectedItem.Error))
                        return;

                    DependencyObject target = (DependencyObject)e.OriginalSource;

                    DataGridRow rowClicked = FindAnchestor<DataGridRow>(target);

                    if (rowClicked == null)
                        return;

                    LabelItem itemUnderMouse = dataGrid.ItemContainerGenerator.ItemFromContainer(rowClicked) as LabelItem;

                    if (itemUnderMouse == null || !string.IsNullOrEmpty(itemUnderMouse.Error))
                        return;

                    // The drag source is identified by the selected index, not by the dragged
                    // object. Drop uses this index as the start of the move.
                    startIndex = dataGrid.SelectedIndex;

                    DataObject dragData = new DataObject("LabelItem", itemUnderMouse);

                    if (_dragDropEnabled == true)
                    {
                        // DoDragDrop blocks until the drag ends, so clearing the flags afterwards
                        // stops any auto-scroll loop that is still running.
                        DragDrop.DoDragDrop(rowClicked, dragData, DragDropEffects.Move);

                        isScrollingUp = false;
                        isScrollingDown = false;
                    }
                }
            }
        }
        private bool isScrollingUp = false;
        private bool isScrollingDown = false;

        /// <summary>
        /// Runs on a pool thread. Each offset check and each LineUp goes through the Dispatcher to
        /// the UI thread, and the 250 ms sleep gives about four lines per second. Stops when the
        /// flag is cleared or the top is reached.
        /// </summary>
        private void ScrollUp(ScrollViewer scroll)
        {
            while (isScrollingUp && Dispatcher.Invoke(() => scroll.VerticalOffset > 0))
            {
                Dispatcher.Invoke(() =>
                {
                    scroll.LineUp();
                });

                Thread.Sleep(250);
            }
        }

        /// <summary>
        /// Works like ScrollUp in the downward direction, moving one line per 250 ms on a pool
        /// thread.
        /// </summary>
        private void ScrollDown(ScrollViewer scroll)
        {
            // The loop ends when the flag is cleared or VerticalOffset reaches ScrollableHeight.
            while (isScrollingDown && Dispatcher.Invoke(() => scroll.VerticalOffset < scroll.ScrollableHeight))
            {
                Dispatcher.Invoke(() =>
                {
                    scroll.LineDown();
                });

                Thread.Sleep(250);
            }
        }

        /// <summary>
        /// Starts auto-scroll when the pointer enters above the header boundary or within the header
        /// height of the viewport's bottom. It also rejects data that is not a LabelItem, or that
        /// comes from a different source.
        /// </summary>
        private void gridView_DragEnter(object sender, DragEventArgs e)
        {
            DataGrid control = sender as DataGrid;

            DependencyObject dep = control;

            // Descends through first children until the grid's ScrollViewer is found.
            while (!(dep is ScrollViewer))
            {
                dep = VisualTreeHelper.GetChild(dep, 0);
            }

            ScrollViewer scroll = dep as ScrollViewer;

            if (scroll != null)
            {
                // The header height is the scroll viewer's height minus that of the rows
                // presenter; for example, 300 - 270 gives 30.
                double headerHeight = scroll.ActualHeight - (scroll.Content as ItemsPresenter).ActualHeight;

                Point point = e.GetPosition(control);

                // With those numbers, a pointer above y = 30 starts upward scrolling. Moving below
                // that line clears the flag, and the loop exits on its next pass.
                if (point.Y < headerHeight && !isScrollingUp)
                {
                    Task.Run(() =>
                    {
                        isScrollingUp = true;
                        ScrollUp(scroll);
                    });
                }
                else if (point.Y > headerHeight && isScrollingUp)
                {
                    isScrollingUp = false;
                }

                // The lower zone is as tall as the header: 300 - 30 = 270, so scrolling down
                // begins once the pointer passes y = 270.
                double downBoundary = scroll.ActualHeight - headerHeight;
                if (point.Y > downBoundary && !isScrollingDown)
                {
                    Task.Run(() =>
                    {
                        isScrollingDown = true;
                        ScrollDown(scroll);
                    });
                }
                else if (point.Y < downBoundary && isScrollingDown)
                {
                    isScrollingDown = false;
                }
            }

            if (!e.Data.GetDataPresent("LabelItem") || sender != e.Source)
            {
                e.Effects = DragDropEffects.None;
            }
        }

        private void gridView_Drop(object sender, DragEventArgs e)
        {
            int newIndex = -1;

            // Any drop ends auto-scrolling, whether or not the move is accepted.
            isScrollingUp = false;
            isScrollingDown = false;

            if (e.Data.GetDataPresent("LabelItem") && sender == e.Source)
            {
                DataGrid dataGrid = sender as DataGrid;

                DependencyObject target = (DependencyObject)e.OriginalSource;

                DataGridRow rowClicked = FindAnchestor<DataGridRow>(target);

                if (rowClicked == null)
                {
                    e.Effects = DragDropEffects.None;

                    return;
                }

                LabelItem dropTarget = dataGrid.ItemContainerGenerator.ItemFromContainer(rowClicked) as LabelItem;

                if (dropTarget == null || !string.IsNullOrEmpty(dropTarget.Error))
                {
                    e.Effects = DragDropEffects.None;

                    return;
                }

                e.Effects = DragDropEffects.Move;

                // Relies on the DataContext being the view model. The move goes through its
                // collection, so bindings see a single Move change.
                ObservableCollection<LabelItem> labelsCollection = (DataContext as LabelListViewModel).Labels;

                newIndex = labelsCollection.IndexOf(dropTarget);

                // The move runs only if a start index was recorded and is in range, and the target
                // is found in the list. For example, start 4 dropped on the item at 1 puts that
                // item at 1 and shifts items 1 to 3 down by one.
                if (labelsCollection.Count > startIndex && startIndex >= 0 && newIndex >= 0)
                {
                    labelsCollection.Move(startIndex, newIndex);
                }

                // Cleared so that a later drop without a new drag start cannot reuse an old index.
                startIndex = -1;
            }
        }

        #endregion
    }
}

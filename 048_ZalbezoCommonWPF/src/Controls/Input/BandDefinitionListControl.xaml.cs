/*
 * Code-behind for a control that lists band definitions in a DataGrid and lets the user reorder
 * them by dragging one row onto another. Five bool dependency properties show or hide parts of the
 * XAML: the read-only flag hides the add area and the delete column, and four availability flags
 * control the open, reset, save and save-as buttons. The constructor sets the initial visibility,
 * and each property's change callback updates it afterwards. A reorder passes from the mouse-down
 * handler, which records the press point, to the mouse-move handler, which starts the drag and
 * records the source index, and then to the drop handler, which moves the item inside the view
 * model's Bands collection.
 */
using System.Collections.ObjectModel;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Zalbezo.Common.DataTypes.Eeg;

namespace Zalbezo.Common.WPF.Controls.Input
{
    /// <summary>
    /// Interaction logic for BandDefinitionListControl.xaml
    /// </summary>
    public partial class BandDefinitionListControl : UserControl
    {
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register(nameof(Header), typeof(string), typeof(BandDefinitionListControl),
                new PropertyMetadata("Band Definitions"));

        public string Header
        {
            get => (string)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }
        
        /// <summary>
        /// The metadata gives no default value, so the property starts as false, and the callback
        /// runs only when the effective value later changes.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register(nameof(IsReadOnly), typeof(bool), typeof(BandDefinitionListControl),
                new PropertyMetadata(OnReadOnlyPropertyChanged));

        /// <summary>
        /// Reads the new value through the IsReadOnly wrapper, which already returns it when the
        /// callback runs; true collapses the add-new part and the delete column, and false shows
        /// them.
        /// </summary>
        private static void OnReadOnlyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as BandDefinitionListControl;
            control.Part_AddNew.Visibility = control.IsReadOnly ? Visibility.Collapsed : Visibility.Visible;
            control.DataGrid_DeleteColumn.Visibility = control.IsReadOnly ? Visibility.Collapsed : Visibility.Visible;
        }

        public bool IsReadOnly
        {
            get => (bool)GetValue(IsReadOnlyProperty);
            set => SetValue(IsReadOnlyProperty, value);
        }

        public static readonly DependencyProperty IsOpenAvailableProperty =
            DependencyProperty.Register(nameof(IsOpenAvailable), typeof(bool), typeof(BandDefinitionListControl),
                new PropertyMetadata(OnOpenAvailabilityChanged));

        private static void OnOpenAvailabilityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as BandDefinitionListControl;
            control.OpenButton.Visibility = control.IsOpenAvailable ? Visibility.Visible : Visibility.Collapsed;
        }

        public static readonly DependencyProperty IsResetAvailableProperty =
            DependencyProperty.Register(nameof(IsResetAvailable), typeof(bool), typeof(BandDefinitionListControl),
                new PropertyMetadata(OnResetAvailabilityChanged));

        private static void OnResetAvailabilityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as BandDefinitionListControl;
            control.ResetButton.Visibility = control.IsResetAvailable ? Visibility.Visible : Visibility.Collapsed;
        }

        public static readonly DependencyProperty IsSaveAvailableProperty =
            DependencyProperty.Register(nameof(IsSaveAvailable), typeof(bool), typeof(BandDefinitionListControl),
                new PropertyMetadata(OnSaveAvailabilityChanged));

        private static void OnSaveAvailabilityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as BandDefinitionListControl;
            control.SaveButton.Visibility = control.IsSaveAvailable ? Visibility.Visible : Visibility.Collapsed;
        }

        public static readonly DependencyProperty IsSaveAsAvailableProperty =
            DependencyProperty.Register(nameof(IsSaveAsAvailable), typeof(bool), typeof(BandDefinitionListControl),
                new PropertyMetadata(OnSaveAsAvailabilityChanged));

        private static void OnSaveAsAvailabilityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as BandDefinitionListControl;
            control.SaveAsButton.Visibility = control.IsSaveAsAvailable ? Visibility.Visible : Visibility.Collapsed;
        }

        public bool IsOpenAvailable
        {
            get => (bool)GetValue(IsOpenAvailableProperty);
            set => SetValue(IsOpenAvailableProperty, value);
        }

        public bool IsResetAvailable
        {
            get => (bool)GetValue(IsResetAvailableProperty);
            set => SetValue(IsResetAvailableProperty, value);
        }

        public bool IsSaveAvailable
        {
            get => (bool)GetValue(IsSaveAvailableProperty);
            set => SetValue(IsSaveAvailableProperty, value);
        }

        public bool IsSaveAsAvailable
        {
           get => (bool)GetValue(IsSaveAsAvailableProperty);
            set => SetValue(IsSaveAsAvailableProperty, value);
        }

        public BandDefinitionListControl()
        {
            InitializeComponent();

            // WPF does not invoke change callbacks for default values, so these lines set the
            // starting state: with every flag at false, the four buttons are collapsed and the
            // add-new part and delete column are visible.
            this.OpenButton.Visibility = IsOpenAvailable ? Visibility.Visible : Visibility.Collapsed;
            this.ResetButton.Visibility = IsResetAvailable ? Visibility.Visible : Visibility.Collapsed;
            this.SaveButton.Visibility = IsSaveAvailable ? Visibility.Visible : Visibility.Collapsed;
            this.SaveAsButton.Visibility = IsSaveAsAvailable ? Visibility.Visible : Visibility.Collapsed;
            this.Part_AddNew.Visibility = IsReadOnly ? Visibility.Collapsed : Visibility.Visible;
            this.DataGrid_DeleteColumn.Visibility = IsReadOnly ? Visibility.Collapsed : Visibility.Visible;
        }
        
        #region drag drop

        /// <summary>
        /// Press position relative to the window root, from GetPosition(null); MouseMove measures
        /// the drag distance from it.
        /// </summary>
        private Point startPoint;

        /// <summary>
        /// Walks up the visual tree, starting with the given element itself, and returns the first
        /// element of type T, or null when it reaches the root without a match.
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

        private void gridView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
	        startPoint = e.GetPosition(null);
        }


        /// <summary>
        /// A drag starts only while the left button is held and the pointer has moved past the
        /// system threshold on either axis. Example: a press at (100, 50) with the pointer now at
        /// (100, 58) gives a diff of (0, -8), so 8 is compared with MinimumVerticalDragDistance.
        /// </summary>
        private void gridView_MouseMove(object sender, MouseEventArgs e)
        {
	        var mousePos = e.GetPosition(null);
	        var diff = startPoint - mousePos;

	        if (e.LeftButton == MouseButtonState.Pressed)
	        {
		        // checks that the distance dragged is larger than the minimum
		        if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
		            Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
		        {
			        // The handler must be attached to a DataGrid; if no row is selected, or the
			        // selected item has no row container, no drag starts.
			        DataGrid listView = sender as DataGrid;

			        // find the DataGridRow only if a value has been selected
			        DataGridRow listViewItem =
				        listView.ItemContainerGenerator.ContainerFromItem(listView.SelectedItem) as DataGridRow;

			        if (listViewItem == null)
				        return;

			        // the selected row must hold a band definition
			        if (!(listViewItem.Item is BandDefinition))
				        return;

			        // find the container from the DO
			        DataGridRow draggedItem = FindAnchestor<DataGridRow>(e.OriginalSource as DependencyObject);

			        if (draggedItem == null)
				        return;

			        // find the item of the clicked element within the list
			        object item = listView.ItemContainerGenerator.ItemFromContainer(draggedItem);

			        if (!(item is BandDefinition))
				        return;

			        BandDefinition data = item as BandDefinition;
			        if (data == null)
				        return;

			        // The source index comes from the grid's SelectedIndex, not from the row under
			        // the pointer; Drop uses it as the from position in Bands.Move.
			        startIndex = listView.SelectedIndex;

			        // The "BandItem" format must match the checks in DragEnter and Drop, which
			        // reject any other data.
			        DataObject dragData = new DataObject("BandItem", item);

			        if (_dragDropEnabled)
				        DragDrop.DoDragDrop(draggedItem, dragData, DragDropEffects.Copy | DragDropEffects.Move);
		        }
	        }
        }

        /// <summary>
        /// A value of -1 means there is no drag source; Drop's range check skips the move while
        /// startIndex is -1.
        /// </summary>
        private int startIndex = -1;

        /// <summary>
        /// Shows no allowed effect when the data lacks "BandItem" or when the event's Source is not
        /// the grid that handles it.
        /// </summary>
        private void gridView_DragEnter(object sender, DragEventArgs e)
        {
	        if (!e.Data.GetDataPresent("BandItem") ||
	            sender != e.Source)
	        {
		        e.Effects = DragDropEffects.None;
	        }
        }

        private bool _dragDropEnabled = true;

        /// <summary>
        /// Moves the band at startIndex to the index of the band it is dropped on. Example: Bands
        /// is [A, B, C, D], the drag began with A selected (startIndex 0), and the drop lands on C
        /// (dropIndex 2), so Move(0, 2) gives [B, C, A, D].
        /// </summary>
        private void gridView_Drop(object sender, DragEventArgs e)
        {
	        int dropIndex = -1;

	        if (e.Data.GetDataPresent("BandItem") &&
	            sender == e.Source)
	        {
		        // get the drop ListViewItem destination
		        DataGrid listView = sender as DataGrid;
		        DataGridRow listViewItem =
			        FindAnchestor<DataGridRow>(e.OriginalSource as DependencyObject);

		        if (listViewItem == null)
		        {
			        // abort
			        e.Effects = DragDropEffects.None;
			        return;
		        }

		        // find the item
		        object item = listView.ItemContainerGenerator.ItemFromContainer(listViewItem);

		        if (!(item is BandDefinition))
		        {
			        // abort
			        e.Effects = DragDropEffects.None;
			        return;
		        }

		        BandDefinition data = item as BandDefinition;

		        if (data == null)
		        {
			        // abort
			        e.Effects = DragDropEffects.None;
			        return;
		        }

		        e.Effects = DragDropEffects.Move;
		        // The DataContext must be a BandDefinitionListViewModel; because Bands is read at
		        // drop time, a collection replaced by opening a file is the one that gets
		        // reordered.
		        ObservableCollection<BandDefinition> bands = ((BandDefinitionListViewModel)this.DataContext).Bands;
		        dropIndex = bands.IndexOf(data);
		        if (bands.Count > startIndex && startIndex >= 0 && dropIndex >= 0)
			        bands.Move(startIndex, dropIndex);

		        // startIndex is reset only on this path; a drop rejected earlier returns before
		        // this line and leaves it unchanged.
		        startIndex = -1;
	        }
        }

        #endregion
    }
}

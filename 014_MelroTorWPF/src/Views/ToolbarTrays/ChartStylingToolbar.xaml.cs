/*
 * Code-behind of the chart styling toolbar. Its handlers pass colour, schema and selection changes
 * to the ChartStylingToolbarViewModel held in DataContext. They also swap the new-schema grid with
 * the create and delete buttons, so only one of the two is visible at a time.
 */
using MelroTor.WPF.ViewModels.ToolbarTrays;
using System.Windows;
using System.Windows.Controls;

namespace MelroTor.WPF.Views.ToolbarTrays
{
    /// <summary>
    /// Interaction logic for ChartStylingToolbar.xaml
    /// </summary>
    public partial class ChartStylingToolbar : UserControl
    {
        public ChartStylingToolbar()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The new colour is not passed along; the view model is only told that a change happened.
        /// </summary>
        private void ColorPickerPalette_ColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (DataContext as ChartStylingToolbarViewModel).ChannelColorChanged();
        }

        /// <summary>
        /// Opens name entry by showing the grid and hiding create and delete.
        /// </summary>
        private void NewButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            newSchemaGrid.Visibility = Visibility.Visible;
            createButton.Visibility = Visibility.Collapsed;
            deleteButton.Visibility = Visibility.Collapsed;
        }

        private void NewSchemaButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            (DataContext as ChartStylingToolbarViewModel).CreateSchema(newSchemaName.Text);
            // The box is cleared only after the view model has taken the name, so the next new
            // schema starts empty.
            newSchemaName.Text = string.Empty;
            newSchemaGrid.Visibility = Visibility.Collapsed;
            createButton.Visibility = Visibility.Visible;
            deleteButton.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Same restore as after creating, but the view model is not called.
        /// </summary>
        private void CancelButton_OnClick(object sender, RoutedEventArgs e)
        {
            newSchemaGrid.Visibility = Visibility.Collapsed;
            createButton.Visibility = Visibility.Visible;
            deleteButton.Visibility = Visibility.Visible;
            newSchemaName.Text = string.Empty;
        }

        private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var vm = DataContext as ChartStylingToolbarViewModel;
            // A null or non-string selected value reaches ChangeSchema as null.
            var key = SchemaList.SelectedValue as string;
            vm.ChangeSchema(key);
        }

        private void ApplyAllColorsButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            (DataContext as ChartStylingToolbarViewModel).ChangeColorForAllPlots(allPlotsColor.Color.ToString());
            // Both channel lists are refreshed after the colour change so their items redraw.
            channelColorsA.Items.Refresh();
            channelColorsB.Items.Refresh();
        }

        private void DeleteButton_OnClick(object sender, RoutedEventArgs e)
        {
            (DataContext as ChartStylingToolbarViewModel).DeleteCurrentSchema();
        }
    }
}

/*
 * Code-behind of the ERP graph page. Each resize runs the view model's WindowSizeChangedCommand
 * when a view model is set.
 */
using System.Windows;
using System.Windows.Controls;
using SelbeLor.ViewModels;

namespace SelbeLor.Views
{
    public partial class ERPGraph : UserControl
    {
        public ERPGraph()
        {
            InitializeComponent();
        }

        private void ERPGraph_SizeChanged(object sender, SizeChangedEventArgs e) =>
            (DataContext as ERPGraphViewModel)?.WindowSizeChangedCommand.Execute(null);
    }
}

/*
 * Code-behind for a window that closes either from a left click on a label or from a button click.
 */
namespace Nordenix.Common.WPF.Views.Reports
{
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for MultipleRecordReport.xaml
    /// </summary>
    public partial class MultipleRecordReport : Window
    {
        public MultipleRecordReport()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Acts on the press of the left button, not its release.
        /// </summary>
        private void Label_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}

/*
 * Code-behind for a window whose only logic beyond loading its markup is closing from a button.
 */
namespace Nordenix.Common.WPF.Views.Reports
{
    using System.Windows;

    /// <summary>
    /// Interaction logic for EEGPrePostReportWindow.xaml
    /// </summary>
    public partial class EEGPrePostReportWindow : Window
    {
        public EEGPrePostReportWindow()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Closes without touching the data context.
        /// </summary>
        private void CloseButton_OnClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}

/*
 * Code-behind for a WPF window that only loads its XAML layout.
 */
using System.Windows;

namespace SelbeLor.Views
{
    public partial class ERPPrePostReportWnd : Window
    {
        public ERPPrePostReportWnd()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for a window that only loads its XAML layout, with no data context or state of its
 * own.
 */
using MelroTor.Persistence;
using System.Windows;

namespace Nordenix.Suite.WPF.Controls
{
    /// <summary>
    /// Interaction logic for ERPPrePostReportWnd.xaml
    /// </summary>
    public partial class ERPPrePostReportWnd : Window
    {
        public ERPPrePostReportWnd()
        {
            InitializeComponent();
        }

    }
    
}

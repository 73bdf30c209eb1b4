/*
 * Code-behind for a WPF user control page that only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
using SelbeLor.ViewModels;

namespace SelbeLor.Views
{
    public partial class RecoverTemporaryRecordingPage : UserControl
    {
        public RecoverTemporaryRecordingPage()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind of a window that only loads its XAML.
 */
using System.Windows;

namespace SelbeLor.Views
{
    public partial class ChangeVideoWindow : Window
    {
        public ChangeVideoWindow()
        {
            InitializeComponent();
        }
    }
}

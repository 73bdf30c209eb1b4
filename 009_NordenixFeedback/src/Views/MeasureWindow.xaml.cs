using System.Windows;
using System.Windows.Controls;

namespace Nordenix.Feedback.Views
{
    /// <summary>
    /// Interaction logic for MeasureWindow.xaml
    /// </summary>
    public partial class MeasureWindow : Window
    {
        /// <summary>
        /// Has only XAML-defined content.
        /// </summary>
        public MeasureWindow()
        {
            InitializeComponent();
        }
    }
}

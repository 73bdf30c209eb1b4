/*
 * User control for the toolbars; the constructor loads its XAML and adds no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;
namespace Nordenix.Feedback.Views
{
    /// <summary>
    /// Interaction logic for FeedbackToolbars.xaml
    /// </summary>
    public partial class FeedbackToolbars : UserControl
    {
        public FeedbackToolbars()
        {
            InitializeComponent();
        }
    }
}

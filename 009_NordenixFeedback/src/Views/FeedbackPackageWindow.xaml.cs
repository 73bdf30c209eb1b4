/*
 * Code-behind of the package window; it only loads the XAML, so all content and behavior come from
 * that markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Nordenix.Feedback.Views
{
    /// <summary>
    /// Interaction logic for FeedbackPackageWindow.xaml
    /// </summary>
    public partial class FeedbackPackageWindow : Window
    {
        public FeedbackPackageWindow()
        {
            InitializeComponent();
        }
    }
}

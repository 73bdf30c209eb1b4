/*
 * Options user control whose code-behind only loads the XAML; no logic is added here.
 */
using System.Windows;
using System.Windows.Controls;

namespace Nordenix.Feedback.Views
{
    /// <summary>
    /// Interaction logic for Options.xaml
    /// </summary>
    public partial class Options : System.Windows.Controls.UserControl
    {
        public Options()
        {
            InitializeComponent();
        }
    }
}

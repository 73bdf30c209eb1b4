/*
 * Code-behind for the file feedback control; its constructor only loads the XAML-defined content.
 */
using System.Windows.Controls;

namespace Nordenix.Arction.Control.Feedback.File
{
    /// <summary>
    /// Interaction logic for FeedbackGraphFileControl.xaml
    /// </summary>
    public partial class FeedbackGraphFileControl : UserControl
    {
        public FeedbackGraphFileControl()
        {
            InitializeComponent();
        }
    }
}

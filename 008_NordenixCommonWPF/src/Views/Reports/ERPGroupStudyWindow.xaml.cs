/*
 * Code-behind for a user control whose constructor only loads its markup, with no further logic.
 */
namespace Nordenix.Common.WPF.Views.Reports
{
    using System.Windows.Controls;

    ///   <summary>
    /// Interaction logic for ERPGroupStudyPage.xaml
    /// </summary>
    public partial class ERPGroupStudyPage : UserControl
    {
        public ERPGroupStudyPage()
        {
            InitializeComponent();
        }
    }
}

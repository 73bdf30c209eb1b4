/*
 * Constructor-only code-behind: InitializeComponent builds the XAML content, and nothing else is
 * wired up in C#.
 */
using System.Windows.Controls;

namespace Nordenix.Common.WPF.Controls.AIReportControls
{
    /// <summary>
    /// Interaction logic for EEGERPFileSetPickerControl.xaml
    /// </summary>
    public partial class EEGERPFileSetPickerControl : UserControl
    {
        public EEGERPFileSetPickerControl()
        {
            InitializeComponent();
        }
    }
}

namespace Nordenix.Common.WPF.Controls;

public partial class DiagnosisListComboBoxControl
{
    /// <summary>
    /// Code-behind only loads the XAML; list and binding are defined in markup.
    /// </summary>
    public DiagnosisListComboBoxControl()
    {
        InitializeComponent();
    }
}

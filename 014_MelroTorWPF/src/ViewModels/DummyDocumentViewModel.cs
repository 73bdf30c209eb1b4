/*
 * Document component with the fixed header "Empty Document" whose template asks for at least 800
 * units wide by 750 high.
 */
using Nordenix.Common.WPF.Models.ViewManagers.Base;
using MelroTor.WPF.ViewModels.Base;

namespace MelroTor.WPF.ViewModels;

public class DummyDocumentViewModel : NordenixDocumentComponent<NFViewManagerBase>
{
    public override string Header => "Empty Document";
    public override double MinRequiredTemplateWidth { get; } = 800;
    public override double MinRequiredTemplateHeight { get; } = 750;
}

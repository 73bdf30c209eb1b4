/*
 * Document component whose only customization is the fixed header "Empty Side-Window".
 */
using Nordenix.Common.WPF.Models.ViewManagers.Base;
using MelroTor.WPF.ViewModels.Base;

namespace MelroTor.WPF.ViewModels;

public class DummyPaneViewModel : NordenixDocumentComponent<NFViewManagerBase>
{
    public override string Header => "Empty Side-Window";
}

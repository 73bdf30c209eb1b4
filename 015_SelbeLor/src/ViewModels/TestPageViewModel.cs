/*
 * Builds six stimulus test view models, one visual and one audio for each of Wait, Go and NoGo,
 * all sharing the settings service passed in. IsLegacy exposes whether the runtime mode is Legacy.
 */
using SelbeLor.UserControls.TestControls;
using Nordenix.Common.Scenarios.Models.Enums;
using Prism.Mvvm;
using Nordenix.Common.WPF.Interfaces;

namespace SelbeLor.ViewModels;

public class TestPageViewModel : BindableBase
{
    private readonly ICommonSettingsService _settingsService;

    /// <summary>
    /// The mode is read from RuntimeConfiguration on each get and no change notification is raised,
    /// so bindings see the mode as it was when they read it.
    /// </summary>
    public bool IsLegacy
    {
        get
        {
            return RuntimeConfiguration.Mode == SelbeLorMode.Legacy;
        }
    }

    public VisualTestViewModel WaitVisuals { get; set; }

    public VisualTestViewModel GoVisuals { get; set; }

    public VisualTestViewModel NoGoVisuals { get; set; }

    public AudioTestViewModel WaitSounds { get; set; }

    public AudioTestViewModel GoSounds { get; set; }

    public AudioTestViewModel NoGoSounds { get; set; }

    public TestPageViewModel(ICommonSettingsService settingsService)
    {
        _settingsService = settingsService;

        // Each child gets the same settings service instance and differs only by stimulus type.
        WaitVisuals = new VisualTestViewModel( _settingsService, StimType.Wait);
        GoVisuals = new VisualTestViewModel(_settingsService, StimType.Go);
        NoGoVisuals = new VisualTestViewModel(_settingsService, StimType.NoGo);

        WaitSounds = new AudioTestViewModel(_settingsService, StimType.Wait);
        GoSounds = new AudioTestViewModel(_settingsService, StimType.Go);
        NoGoSounds = new AudioTestViewModel(_settingsService, StimType.NoGo);
    }
}

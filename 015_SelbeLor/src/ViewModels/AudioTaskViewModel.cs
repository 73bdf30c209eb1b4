/*
 * Runs the auditory form of an ERP task: it gives the TaskPage base audio-specific settings and
 * turns its stimulus requests into sound playback. Initialize builds one SoundPlayer per path for
 * the warning, go and no-go sounds. SendStim and SendWarning index into those lists with the index
 * the base passes in, and OnStop stops and disposes each player. Initialize has to run before any
 * stimulus call, because the three lists stay null until then.
 */
using Zalbezo.Common.DataTypes.Devices.Nordenix;
using Nordenix.CoreUtils.Devices;
using MelroTor.Presenter.Interfaces;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.WPF.Models.Enums;
using SelbeLor.Interfaces;
using Prism.Events;
using Prism.Regions;
using System.Collections.Generic;
using System.Linq;
using System.Media;

namespace SelbeLor.ViewModels;

public class AudioTaskViewModel : TaskPage
{
    public override int MaxModalityCount => SettingsService.NumberOfModalitiesForAudio;

    public override int GoPercentage => SettingsService.GoPercentageForAudioTask;

    /// <summary>
    /// Visual stimuli are never used in this task, so their share is zero.
    /// </summary>
    public override int VisualStimPercentage => 0;

    public override int StimDurationTimeForTask => 250; // (250ms)

    public override string SessionTitleTaskText => "Auditory Task";

    private List<SoundPlayer> _playerForWarningStims;

    private List<SoundPlayer> _playerForGoStims;

    private List<SoundPlayer> _playerForNoGoStims;

    public AudioTaskViewModel(IDataService dataService, IEEGService eegService, IDeviceService deviceService, IEventAggregator eventAggregator, IRegionManager regionManager, ICommonSettingsService settingsService, INordenixGetConnections nordenixGetConnections, IERPRecordingService recordingService, IDocumentService documentService, IDataProcessingService dataProcessingService) : base(dataService, eegService, deviceService, eventAggregator, regionManager, settingsService, nordenixGetConnections, recordingService, documentService, dataProcessingService)
    {
        TaskType = ERPTaskType.Audio;
    }

    public override void Initialize()
    {
        _playerForWarningStims = WaitSoundPaths.Select(x => new SoundPlayer(x)).ToList();
        _playerForGoStims = GoSoundPaths.Select(x => new SoundPlayer(x)).ToList();
        _playerForNoGoStims = NoGoSoundPaths.Select(x => new SoundPlayer(x)).ToList();
    }

    /// <summary>
    /// The visual flag is ignored. In the simple scheme, go picks from the go list and no-go from
    /// the no-go list. In the other scheme the warning list plays. stimIndex must be valid for the
    /// chosen list, or the list indexer throws.
    /// </summary>
    public override void SendStim(bool go, bool visual, int stimIndex)
    {
        if (IsSimpleTaskScheme)
        {
            if (go)
            {
                _playerForGoStims[stimIndex].Play();
            }
            else
            {
                _playerForNoGoStims[stimIndex].Play();
            }
        }
        else
        {
            _playerForWarningStims[stimIndex].Play();
        }
    }

    /// <summary>
    /// The visual flag is ignored, and nothing plays unless warning stimuli are enabled.
    /// </summary>
    public override void SendWarning(bool visual, int warningStimIndex)
    {
        if (IsWarningStimEnabled)
        {
            _playerForWarningStims[warningStimIndex].Play();
        }
    }

    /// <summary>
    /// Sounds are left to play to their end, so there is nothing to cut short here.
    /// </summary>
    public override void CeaseWarningOrStim()
    {

    }

    protected override void OnStop(bool saveFile)
    {
        // The null-conditional calls let OnStop run even when Initialize never built the lists.
        base.OnStop(saveFile);
        _playerForWarningStims?.ForEach(x => { x.Stop(); x.Dispose(); });
        _playerForNoGoStims?.ForEach(x => { x.Stop(); x.Dispose(); });
        _playerForGoStims?.ForEach(x => { x.Stop(); x.Dispose(); });
    }

    protected override void OnModalityFinished()
    {
    }
}

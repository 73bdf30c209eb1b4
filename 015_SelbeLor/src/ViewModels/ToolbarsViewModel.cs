/*
 * Keeps the toolbar's visibility in step with TopMenuHideEvent, and when playback options change
 * it rebuilds the montage output setting for the selected EEG source. The handler first passes
 * channel information to the document service, then passes montage options built from the same
 * output setting to the data processing service.
 */
using Nordenix.CoreUtils.Devices;
using Nordenix.CoreUtils.DataProcessing;
using Nordenix.Common.CascadeProcessing;
using Nordenix.Common.CascadeProcessing.Settings;
using MelroTor.Presenter.Interfaces;
using Prism.Events;
using Prism.Mvvm;
using Nordenix.Common.WPF.Interfaces;

namespace SelbeLor.ViewModels;

using Models;

public class ToolbarsViewModel : BindableBase
{
    private readonly ICommonSettingsService _settingsService;
    private readonly IDataProcessingService _dataProcessingService;
    private readonly IDeviceService _deviceService;
    private readonly IDocumentService _documentService;
    private readonly IEventAggregator _eventAggregator;

    public bool IsVisible { get; set; }
    
    public ToolbarsViewModel(ICommonSettingsService settingsService,
        IDataProcessingService dataProcessingService, IDeviceService deviceService, 
        IDocumentService documentService, IEventAggregator eventAggregator)
    {
        IsVisible = true;
        _settingsService = settingsService;
        _dataProcessingService = dataProcessingService;
        _deviceService = deviceService;
        _documentService = documentService;
        _eventAggregator = eventAggregator;
        // The handler runs on the UI thread, and the explicit RaisePropertyChanged is needed
        // because IsVisible is a plain auto-property.
        _eventAggregator.GetEvent<TopMenuHideEvent>().Subscribe(IsHidden =>
        {
            IsVisible = !IsHidden;
            RaisePropertyChanged(nameof(IsVisible));
        }, ThreadOption.UIThread);

        _deviceService.PlaybackOptionsChanged += _deviceServiceOnPlaybackOptionsChanged;
    }
    

    private void _deviceServiceOnPlaybackOptionsChanged(object sender, PlaybackOptionsChangedArgs e)
    { 
        // These defaults, with HR included and ViewA, are kept as they are for any source other
        // than Playback or LSL.
        var outputSetting = new MontageOutputSetting {IncludeHR = true, OutputView = ChannelViewType.ViewA};

        switch (_deviceService.SelectedEEGSource)
        {
            case EEGDeviceSelectionType.Playback:
                // PlaybackFile is dereferenced without a check, so it must be set whenever
                // Playback is the selected source.
                outputSetting.IncludeHR = _deviceService.PlaybackFile.HasHRChannel;
                outputSetting.OutputView = _deviceService.PlaybackFile.SupportsViewA ? ChannelViewType.ViewA : ChannelViewType.ViewA;
                // Unlike the other branches, playback passes the device's channel list rather than
                // the output setting.
                _documentService.SetChannelInfo(_deviceService.GetChannels());
                break;
            case EEGDeviceSelectionType.LSLSource:
                var lslChannelMap = _deviceService.LSLChannelMapInfo;
                // When no LSL channel map is available, HR is excluded.
                outputSetting.IncludeHR = lslChannelMap?.HRExists ?? false;
                // ViewA is used with or without a 19A map.
                outputSetting.OutputView = lslChannelMap?.Map19A != null ? ChannelViewType.ViewA : ChannelViewType.ViewA;
                _documentService.SetChannelInfo(outputSetting);
                break;
            default:
                _documentService.SetChannelInfo(outputSetting);
                break;
        }

        // Every view yields the linked-ears montage.
        _dataProcessingService.SetMontageOptions(new MontageOptions
        {
            MontageType = outputSetting.OutputView == ChannelViewType.ViewA ? MontageType.LinkedEars : MontageType.LinkedEars,
            OutputSetting = outputSetting
        });
    }
}

/*
 * Builds the EEG source settings for a diagram from the device service's current selection. Only
 * the fields that belong to the selected source type are filled: a playback file path, the device
 * list, or the LSL stream details.
 */
using Zalbezo.Common.DataTypes.Enums;
using Nordenix.CoreUtils.Devices;
using Zalbezo.CoreUtils.Lsl;

namespace Nordenix.CoreUtils.CascadeProcessing
{
    public static class DeviceServiceDiagramExtensions
    {
        public static NFDiagramEEGSourceSettings GetNFDiagramSettings(this IDeviceService deviceService)
        {
            var result = new NFDiagramEEGSourceSettings
            {
                EEGDeviceSelection = deviceService.SelectedEEGSource,
            };

            // Fields for the source types that are not selected keep their defaults. Any selection
            // other than these three throws ArgumentOutOfRangeException.
            switch (deviceService.SelectedEEGSource)
            {
                case EEGDeviceSelectionType.Playback:
                    result.PlaybackFilePath = deviceService.PlaybackFilePath;
                    break;

                case EEGDeviceSelectionType.Nordenix:
                    result.Devices = deviceService.GetQ21EEGDevices();
                    break;
                case EEGDeviceSelectionType.LSLSource:
                    result.StreamDevices = deviceService.GetSelectedStreamDevices();
                    result.LSLChannelMapInfo = deviceService.LSLChannelMapInfo;
                    // Only the name of the stream chosen for plotting is stored.
                    result.StreamNameToPlot = deviceService.GetSelectedStreamToPlot().Name; 
                    break;
                default:
                    
                    throw new System.ArgumentOutOfRangeException();
            }

            return result;
        }
    }
}

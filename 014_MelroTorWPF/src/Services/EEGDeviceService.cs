/*
 * Extends the shared device service only by setting its default playback file path from the app
 * resources controller.
 */
namespace MelroTor.WPF.Services;

using Zalbezo.Common.DataTypes.Devices.Nordenix;
using Zalbezo.Common.DataTypes.Enums;
using Nordenix.CoreUtils.Devices;
using MelroTor.WPF.Controllers;

public class EEGDeviceService : DeviceService
{
    public EEGDeviceService(INordenixGetConnections nordenixConnections) : base(nordenixConnections)
    {
        DefaultPlaybackFilePath = EEGAppResourcesController.PlaybackFilePath;
    }
}

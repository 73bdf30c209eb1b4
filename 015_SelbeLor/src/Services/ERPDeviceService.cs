/*
 * Device service for ERP that keeps the base behaviour and only sets the default playback file
 * path from the app resources controller.
 */
using Zalbezo.Common.DataTypes.Devices.Nordenix;
using Nordenix.CoreUtils.Devices;
using SelbeLor.Controllers;

namespace SelbeLor.Services
{
    public class ERPDeviceService : DeviceService
    {
        public ERPDeviceService(INordenixGetConnections nordenixConnections)
            : base(nordenixConnections)
        {
            DefaultPlaybackFilePath = ERPAppResourcesController.PlaybackFilePath;
        }
    }
}

/*
 * Sets up the shared device service with the device connections, and points the default playback
 * file path at the feedback app's own playback file.
 */
using Zalbezo.Common.DataTypes.Devices.Nordenix;
using Nordenix.CoreUtils.Devices;
using Nordenix.Feedback.Controllers;

namespace Nordenix.Feedback.Services
{
    public class FeedbackDeviceService : DeviceService
    {
        public FeedbackDeviceService(INordenixGetConnections nordenixConnections) : base(nordenixConnections)
        {
            DefaultPlaybackFilePath = FeedbackAppResourcesController.PlaybackFilePath;
        }
    }
}

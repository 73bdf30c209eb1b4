/*
 * Polls for LSL streams on each refresh and reports the result through an event. Each resolved
 * stream gets an inlet whose info is converted to an LSLStreamInfo. No streams, or any failure
 * while resolving or opening inlets, reports a null list instead.
 */
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Lsl;
using System;
using System.Collections.Generic;
using static Zalbezo.CoreUtils.Lsl.liblsl;

namespace Nordenix.CoreUtils.Devices
{
    public class LSLSourceDeviceUpdateEventArgs : DeviceUpdateEventArgsBase
    {
        public List<LSLStreamInfo> StreamInfos { get; set; }
    }
    public class LSLSourceDeviceMonitor : DeviceMonitorBase
    {
        public event EventHandler<LSLSourceDeviceUpdateEventArgs> LSLSourceAvailabilityEventHandler;
        protected override void Refresh(object protocol)
        {
            List<LSLStreamInfo> streams;
            try
            {
                StreamInfo[] allStreams = resolve_streams();
                if (allStreams.IsNullOrEmpty())
                {
                    streams = null;
                }
                else
                {
                    streams = new List<LSLStreamInfo>();
                    foreach (StreamInfo s in allStreams)
                    {
                        // An inlet is opened for every stream only to read its full info.
                        StreamInfo info = new StreamInlet(s).info();
                        streams.Add(LSLStreamInfo.FromInletInfo(info));
                    }
                }
            }
            catch
            {
                streams = null;
            }
            // Raised on every refresh whether or not the list changed, with Status always set to
            // DeviceLost.
            LSLSourceAvailabilityEventHandler?.Invoke(this, new LSLSourceDeviceUpdateEventArgs { StreamInfos = streams, Status = DeviceUpdateStatus.DeviceLost });
        }
    }
}

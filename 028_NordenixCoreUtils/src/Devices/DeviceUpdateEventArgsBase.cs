/*
 * Base event arguments that carry a device update status for derived update events.
 */
using System;

namespace Nordenix.CoreUtils.Devices
{
    public class DeviceUpdateEventArgsBase : EventArgs
    {
        public DeviceUpdateStatus Status { get; set; }
    }
}

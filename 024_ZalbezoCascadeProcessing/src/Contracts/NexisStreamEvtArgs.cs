/*
 * EEG data event arguments extended with an optional battery voltage reading.
 */
namespace Zalbezo.CascadeProcessing.Contracts
{
    public class NexisStreamEvtArgs : GenericEEGDeviceEEGDataEventArgs
    {
        public double? BatteryVoltage { get; set; }
    }
}

/*
 * Coordinates ADC clock settings across several Nordenix devices. ClockSyncAvailable decides from
 * the device list whether hardware clock sync is possible. SetADCClockSource combines that answer
 * with the caller's cable choice to set a clock mode on the APIs, then waits 50 ms whenever any
 * device was reconfigured.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Zalbezo.Common.DataTypes.Devices.Nordenix;

namespace Zalbezo.CascadeProcessing.Contracts
{
    public static class NordenixApiHelper
    {
        private const NordenixDeviceType ClockSyncAvailableQ21DeviceType = NordenixDeviceType.Q21_50_Hz;
        public static bool ClockSyncAvailable(List<NordenixDevice> devices)
        {
            // A single device or an empty list has nothing to synchronize with, so sync is
            // reported as unavailable.
            if (devices.Count <= 1)
            {
                return false;
            }

            var clockSyncAvailable = true;
            // Every device must be of type Q21_50_Hz, and one other type makes the result false.
            // For example, three Q21_50_Hz devices give true, while two plus a Q21New give false;
            // the loop keeps going after a mismatch without changing that answer.
            foreach (var device in devices)
            {
                if (device.Type != ClockSyncAvailableQ21DeviceType)
                {
                    clockSyncAvailable = false;
                }
            }

            return clockSyncAvailable;
        }

        public static async Task SetADCClockSource(List<INordenixApi> apis, bool clockSyncAvailable, bool useSyncCable)
        {
            // The non-short-circuit & still requires both flags to be true. In that case the apis
            // list must be non-empty, because index 0 is read.
            if (clockSyncAvailable & useSyncCable)
            {
                // The first API outputs its onboard clock and every other API receives it, so the
                // order of the list decides which device drives the shared clock.
                apis[0].SetADCClockSource(ClockSyncType.SyncSource);
                for (var k=1; k<apis.Count ; k++)
                {
                    apis[k].SetADCClockSource(ClockSyncType.SyncReceiver);
                }
                await Task.Delay(50);
            }
            else
            {
                // Without sync, only Q21_50_Hz devices are set to StandAlone and other types are
                // left untouched. If none matched, no delay is taken.
                bool onereset = false;
                foreach (var api in apis)
                {
                    if (api.GetEEGDeviceType() == NordenixDeviceType.Q21_50_Hz)
                    {
                        api.SetADCClockSource(ClockSyncType.StandAlone);
                        onereset = true;
                    }
                }

                if (onereset)
                {
                    await Task.Delay(50);
                }
            }
        }
    }
}

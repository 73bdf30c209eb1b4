using System;
using System.Collections.Generic;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CascadeProcessing.Engines.Sources;
using Zalbezo.Common.DataTypes.Eeg;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.Common.DataTypes.Devices.Nordenix;

namespace Zalbezo.CascadeProcessing.Settings.Sources
{
    /// <summary>
    /// Reads data from one or more Nordenix EEG Devices
    /// </summary>
    public class NordenixSourceSettings : ProcessingBlockSettingsBase
    {
        /// <exclude />
        public override string Description => "Gets data from one or more Nordenix EEG Devices.";

        /// <exclude />
        public override bool HasIndicator => false;

        /// <exclude />
        public override int MaxPortCount => 0;

        /// <exclude />
        public override bool HasOutput => true;

        /// <summary>
        /// One label set is requested per handle, so the number of output rows follows the length
        /// of PcanHandles and changes whenever a handle is added or removed.
        /// </summary>
        private string[] _getNFOutputLabels() => NordenixChannelLabels.GetDeviceChannelLabels(PcanHandles.Count);

        /// <exclude />
        public override ProcessingBlockLabels OutputLabels => new ProcessingBlockLabels
        {
            RowTitle = "Channels",
            RowLabels = _getNFOutputLabels(),
            DataFormat = BlockOutputDataFormat.EachRowIsAChannel
        };

        /// <summary>
        /// Handles of the PCAN cards that the Nordenix headcap is connected.
        /// Give them in correct order. The first entry will be the master and the seccond will be slave.
        /// You can also use more than two device, but the synchronization will be degraded.
        /// </summary>
        public List<ushort> PcanHandles { get; set; }

        /// <summary>
        /// Only use peak detection on the amplitudes.
        /// </summary>
        public bool EnablePeakCrossingEvent { get; set; }

        /// <summary>
        /// Sync pulse will be active.
        /// This is not usually required.
        /// </summary>
        public bool UseSyncCable { get; set; }

        /// <exclude />
        public override ProcessingBlockBase FromSettings(ICascadeProcessingServices services)
            => new NordenixSourceEngine(this, services.CreateMultiNordenixApi(PcanHandles), services.CreateNetworkPublisher());

        /// <exclude />
        public override bool Validate(out string msg)
        {
            // Checked before Count is read, because Count on a null list would throw instead of
            // returning a message.
            if (PcanHandles == null)
            {
                msg = "Pcan handles list can not be null";
                return false;
            }

            if (PcanHandles.Count <= 0)
            {
                msg = "Pcan handles list can not be empty";
                return false;
            }

            foreach (var d in PcanHandles)
            {
                // Any handle below 81 is rejected; the default in SetDefaults is exactly 81, the
                // smallest value that passes.
                if (d < 81)
                {
                    msg = "The handle of the PCAN interface is not valid.";
                    return false;
                }
            }

            // The sync cable needs at least a master and a slave, so one handle together with
            // UseSyncCable fails validation.
            if (PcanHandles.Count < 2 && UseSyncCable)
            {
                msg = "Can not use sync cable with a single device";
                return false;
            }

            msg = "";
            return true;
        }

        /// <exclude />
        public override void SetDefaults()
        {
            // One handle at the lowest accepted value and no sync cable, which passes Validate on
            // its own.
            PcanHandles = new List<ushort> { 81 };
            EnablePeakCrossingEvent = false;
            UseSyncCable = false;
        }

        /// <summary>
        /// Gets the channel labels of the Nordenix EEG Device according to the CapConnector.
        /// </summary>
        /// <param name="connector">The CapConnector to determine the capability of the device.</param>
        /// <returns>Returns the list of channel labels (with the import reference).</returns>
        public static List<string> GetChannelLabels(NordenixCapConnector connector)
            => NordenixChannelLabels.GetChannelLabels(connector);
    }
}

/*
 * Builds an impedance diagram for a chain of one or more devices and hands it to the base diagram
 * class. Before the base constructor runs, _adjustSettings replaces ImpedanceBlockSettings on the
 * given settings with Q21 impedance blocks. There is one block per device, for at most the first
 * two devices, and each block carries its device index and interface handle.
 */
using Zalbezo.Common.DataTypes.Devices.Nordenix;
using Zalbezo.CascadeProcessing;
using Nordenix.Common.CascadeProcessing.Settings;
using System.Collections.Generic;
using System;
using System.Transactions;
namespace Nordenix.Common.WPF.Services.Diagram
{
    [Obsolete("Replaced by Nordenix.CoreUtils.Impedance.ImpedanceController.")]
    public class Q21ImpedanceNordenixDiagram : ImpedanceNordenixDiagram
    {
        private static List<ProcessingBlockSettingsBase> _getQ21BlockSettings(NordenixDeviceChainList q21Devices)
        {
            if (q21Devices == null)
                throw new ArgumentNullException(nameof(q21Devices), "no device");

            // An empty chain is rejected the same way as null, so the indexing below never runs
            // with zero devices.
            if (q21Devices.Count <= 0)
                throw new ArgumentNullException(nameof(q21Devices), "no device");

            // Caps the block count at two. A chain of five devices gives blocks for indices 0 and
            // 1, and a single device gives one block for index 0.
            var nrBlocks = q21Devices.Count >= 2 ? 2 : 1;

            var blocksSettings = new List<ProcessingBlockSettingsBase>(nrBlocks);

            for (var blockIndex = 0; blockIndex < nrBlocks; blockIndex++)
            {
                blocksSettings.Add(new Q21ImpedanceBlockSettings
                {
                    Id = 0,
                    Tag = "Q21ImpedanceBlock",
                    DeviceIndex = blockIndex,
                    PcanHandle = q21Devices[blockIndex].InterfaceHandle,
                    ReadImpedance = true
                });
            }
            
            return blocksSettings;
        }

        private static ImpedanceDiagramSettings _adjustSettings(ImpedanceDiagramSettings settings, NordenixDeviceChainList q21Devices)
        {
            settings.ImpedanceBlockSettings = _getQ21BlockSettings(q21Devices);

            return settings;
        }

        /// <summary>
        /// The static helper runs inside the base initializer, so the base constructor only ever
        /// sees the settings with the Q21 blocks in place.
        /// </summary>
        public Q21ImpedanceNordenixDiagram(ImpedanceDiagramSettings settings, NordenixDeviceChainList q21Devices)
            : base(_adjustSettings(settings, q21Devices))
        {
        }
    }
}

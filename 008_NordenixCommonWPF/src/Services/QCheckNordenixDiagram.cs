/*
 * Configures an impedance diagram with exactly one QCheck block, for the given device index. The
 * block list is built by static helpers that replace ImpedanceBlockSettings before the base
 * constructor receives the settings.
 */
using Nordenix.Common.WPF.Services.Diagram;
using Zalbezo.CascadeProcessing;
using Nordenix.Common.CascadeProcessing.Settings;
using System.Collections.Generic;
using System;
namespace Nordenix.Common.WPF.Services
{
    [Obsolete("Replaced by Nordenix.CoreUtils.Impedance.ImpedanceController.")]
    public class QCheckNordenixDiagram : ImpedanceNordenixDiagram
    {
        /// <summary>
        /// Always returns a one-element list with Id 0. The device index is passed through
        /// unchecked.
        /// </summary>
        private static List<ProcessingBlockSettingsBase> _getQCheckBlockSettings(int deviceIndex)
        {
            var blocksSettings = new List<ProcessingBlockSettingsBase>();
            blocksSettings.Add(new QCheckBlockSettings
            {
                Id = 0,
                Tag = "QCheckBlock",
                ReadImpedance = true,
                DeviceIndex = deviceIndex
            });
            return blocksSettings;
        }

        private static ImpedanceDiagramSettings _adjustSettings(ImpedanceDiagramSettings settings, int deviceIndex)
        {
            settings.ImpedanceBlockSettings = _getQCheckBlockSettings(deviceIndex);

            return settings;
        }

        /// <summary>
        /// _adjustSettings runs inside the base initializer, so the base constructor sees the
        /// QCheck block.
        /// </summary>
        public QCheckNordenixDiagram(ImpedanceDiagramSettings settings, int deviceIndex) : base(_adjustSettings(settings, deviceIndex))
        {
        }
    }
}

using System.Linq;
using Nordenix.CoreUtils.CascadeProcessing;
using MelroTor.Scenarios;

namespace MelroTor.WPF.CascadeProcessing
{
    /// <summary>
    /// Diagram settings for the EEG source, with switches for optional heart rate, power map and
    /// LORETA stages.
    /// </summary>
    public class NFEEGDiagramSettings : NFDiagramEEGSourceSettings
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NFEEGDiagramSettings"/> class.
        /// </summary>
        public NFEEGDiagramSettings()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NFEEGDiagramSettings"/> class based on the given <see cref="NFDiagramEEGSourceSettings"/>.
        /// </summary>
        /// <param name="baseSettings">The base settings to copy from.</param>
        public NFEEGDiagramSettings(NFDiagramEEGSourceSettings baseSettings)
        {
            // Only the listed source properties are copied. References such as Devices are shared
            // with the base settings. The three Include flags keep their default of false unless
            // they are set in an object initializer.
            EEGDeviceSelection = baseSettings.EEGDeviceSelection;
            PlaybackFilePath = baseSettings.PlaybackFilePath;
            Devices = baseSettings.Devices;
            StreamDevices = baseSettings.StreamDevices;
            IdSource = baseSettings.IdSource;
            IdNetworkPublisher = baseSettings.IdNetworkPublisher;
            LabRecorderAdditionalStreamsToListen = baseSettings.LabRecorderAdditionalStreamsToListen;
            IdLabRecorder = baseSettings.IdLabRecorder;
            OptimizePerformance = baseSettings.OptimizePerformance;
            Save = baseSettings.Save;
            LSLChannelMapInfo = baseSettings.LSLChannelMapInfo;
            StreamNameToPlot = baseSettings.StreamNameToPlot;
            RalvidorDeviceSpecification = baseSettings.RalvidorDeviceSpecification;
        }

        /// <summary>
        /// Gets a value indicating whether [include heart rate processing].
        /// </summary>
        /// <value><c>true</c> if [include heart rate processing]; otherwise, <c>false</c>.</value>
        public bool IncludeHeartRateProcessing { get; init; }

        /// <summary>
        /// Gets a value indicating whether [include power maps].
        /// </summary>
        /// <value><c>true</c> if [include power maps]; otherwise, <c>false</c>.</value>
        public bool IncludePowerMaps { get; init; }

        /// <summary>
        /// Gets a value indicating whether [include LORETA].
        /// </summary>
        /// <value><c>true</c> if [include LORETA]; otherwise, <c>false</c>.</value>
        public bool IncludeLORETA { get; init; }
    }
}

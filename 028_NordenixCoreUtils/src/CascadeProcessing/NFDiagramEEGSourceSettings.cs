/*
 * Holds the inputs AddEEGSourceLSLAndRecordingGroup uses to assemble the source, publisher and
 * recorder blocks. The class only stores values, except for the derived NetworkPublisherRequired.
 */
namespace Nordenix.CoreUtils.CascadeProcessing
{
    #region using
    using System.Collections.Generic;
    using Zalbezo.CoreUtils.Lsl;
    using Nordenix.CoreUtils.Devices;
    using Zalbezo.Common.DataTypes.Devices.Nordenix;
    using Zalbezo.Common.DataTypes.Devices.Ralvidor;
    using Nordenix.Common.CascadeProcessing;
    #endregion using

    public class NFDiagramEEGSourceSettings
    {
        #region properties
        public EEGDeviceSelectionType EEGDeviceSelection { get; set; }
        public string PlaybackFilePath { get; set; }
        public NordenixDeviceChainList Devices { get; set; }
        public List<LSLStreamInfo> StreamDevices { get; set; }
        /// <summary>
        /// True for every selection other than LSLSource, NoSelection included.
        /// </summary>
        public bool NetworkPublisherRequired { get { return EEGDeviceSelection != EEGDeviceSelectionType.LSLSource; } }
        /// <summary>
        /// IdSource, IdNetworkPublisher and IdLabRecorder become IdMap keys, so they must differ
        /// from each other and from other block Ids.
        /// </summary>
        public int IdSource { get; set; }
        public int IdNetworkPublisher { get; set; }
        public List<string> LabRecorderAdditionalStreamsToListen { get; set; }
        public int IdLabRecorder { get; set; }
        public bool OptimizePerformance { get; set; }
        public bool Save { get; set; }
        public LSLChannelMapInfo LSLChannelMapInfo { get; set; }
        /// <summary>
        /// Overwritten with the generated stream name whenever a publisher is added.
        /// </summary>
        public string StreamNameToPlot { get; set; }
        public RalvidorDeviceSpecification RalvidorDeviceSpecification { get; set; }
        #endregion properties
    }
}

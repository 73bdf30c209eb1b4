/*
 * Extends the live-recording settings with what ERPTaskController reads: montage and filter inputs
 * for MontageFilterProcessor, the marker stream name and the task runner's own settings.
 */
using Nordenix.Common.CascadeProcessing;
using Nordenix.Common.CascadeProcessing.Settings;
using Nordenix.CoreUtils.LiveRecording;
using Zalbezo.CoreUtils.SignalProcessing.Filters.Contract;
using System.Collections.Generic;

namespace Nordenix.CoreUtils.ERPProcessing
{
    public class ERPTaskControllerSettings : LiveRecordingSettings
    {
        public NFChannelMapInfo ChannelMapInfo { get; set; }
        public MontageType MontageType { get; set; }
        public List<int> AverageReferenceExcludedChannels { get; set; }
        public MontageOutputSetting MontageOutputSetting { get; set; }
        public FilterPackIIRSettings FilterSettings { get; set; }
        public bool BypassFiltering { get; set; }
        public string TaskMarkerStreamName { get; set; }
        /// <summary>
        /// The controller's constructor validates these settings and throws if the check fails.
        /// </summary>
        public ERPTaskRunnerSettings TaskSettings { get; set; }
    }
}

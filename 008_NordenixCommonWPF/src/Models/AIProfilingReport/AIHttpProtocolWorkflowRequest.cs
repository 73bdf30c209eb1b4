/*
 * Gathers every input for one AI protocol-generation request into a single object: the storage and
 * request URLs, which recommendation kinds to produce, the measure type, the session frequency,
 * the profile selection, the output folder and timestamp, and a cancellation token. Everything is
 * set once in the constructor. After that, only SelectedMeasureType can be reassigned.
 */
using Nordenix.Common.Cloud;
using Nordenix.Common.Cloud.Enums;
using Nordenix.CoreUtils.Neurofeedback.Protocol;
using System;
using System.Threading;

namespace Nordenix.Common.WPF.Models.AIProfilingReport
{
    public class AIHttpProtocolWorkflowRequest
    {
        public AIHttpProtocolWorkflowRequest(string blobStorageAbsoluteUri, string requestUrl, bool generateProtocolsForMatchingProfile, bool generateProtocolsForOverall, bool generateProtocolForOverallSingleMeasure, MeasureType selectedMeasureType, DailySessionFrequency dailySessionFrequency, EvaluateProfile evaluateProfile, string reportFolder, bool includeAIGeneratedGraphs, DateTime reportTimestamp, CancellationToken cancellationToken)
        {
            BlobStorageAbsoluteUri = blobStorageAbsoluteUri;
            RequestUrl = requestUrl;
            GenerateProtocolsForMatchingProfile = generateProtocolsForMatchingProfile;
            GenerateProtocolsForOverall = generateProtocolsForOverall;
            GenerateProtocolForOverallSingleMeasure = generateProtocolForOverallSingleMeasure;
            SelectedMeasureType = selectedMeasureType;
            DailySessionFrequency = dailySessionFrequency;
            EvaluateProfile = evaluateProfile;
            ReportFolder = reportFolder;
            IncludeAIGeneratedGraphs = includeAIGeneratedGraphs;
            ReportTimestamp = reportTimestamp;
            // The token travels with the request so that whatever runs the workflow can watch the
            // same cancellation source as the caller.
            CancellationToken = cancellationToken;
        }

        public string BlobStorageAbsoluteUri { get; }
        public string RequestUrl { get; }
        public bool GenerateProtocolsForMatchingProfile { get; }
        public bool GenerateProtocolsForOverall { get; }
        public bool GenerateProtocolForOverallSingleMeasure { get; }
        /// <summary>
        /// This is the only property with a setter, so code holding the request can change the
        /// measure type after it is built.
        /// </summary>
        public MeasureType SelectedMeasureType { get; set; }
        public DailySessionFrequency DailySessionFrequency { get; }
        public EvaluateProfile EvaluateProfile { get; }
        public string ReportFolder { get; }
        public bool IncludeAIGeneratedGraphs { get; }
        public DateTime ReportTimestamp { get; }
        public CancellationToken CancellationToken { get; }
    }
}

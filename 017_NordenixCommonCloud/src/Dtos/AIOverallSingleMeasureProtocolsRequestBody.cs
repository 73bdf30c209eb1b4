/*
 * Request for overall protocols on a single measure. Here MeasureType is the enum from the
 * neurofeedback protocol namespace, not a string as on the bundled workflow request.
 */
using Nordenix.CoreUtils.Neurofeedback.Protocol;
using Nordenix.Common.Cloud.Enums;

namespace Nordenix.Common.Cloud.Dtos
{
    public class AIOverallSingleMeasureProtocolsRequestBody
    {
        public string FileURL { get; set; }

        public DailySessionFrequency DailySessionFrequency { get; set; }

        public MeasureType MeasureType { get; set; }
    }
}

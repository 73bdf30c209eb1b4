
/*
 * Status snapshot of an orchestration instance. Runtime status, output and failure details are all
 * plain strings, with the output kept as raw JSON text.
 */
namespace Nordenix.Common.Cloud.Dtos
{
    public class OrchestrationStatusResponse
    {
        public string InstanceId { get; set; }
        public string RuntimeStatus { get; set; }
        public string OutputJson { get; set; }
        public string FailureDetails { get; set; }
        public string CustomStatus { get; set; }
    }
}

/*
 * Response returning the instance id given when an orchestration starts.
 */
namespace Nordenix.Common.Cloud.Dtos
{
    public class OrchestrationStartResponse
    {
        public string InstanceId { get; set; }
    }
}

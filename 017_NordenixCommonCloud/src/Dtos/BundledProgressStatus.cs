/*
 * Progress report for a bundled run: the current step, a message and the percent complete.
 */
namespace Nordenix.Common.Cloud.Dtos
{
    public class BundledProgressStatus
    {
        public string Step { get; set; }
        public string Message { get; set; }
        public int PercentComplete { get; set; }
    }
}

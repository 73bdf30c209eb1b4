/*
 * Turns a local profiler result into its cloud form through ToCloudResult.
 */
namespace Nordenix.Common.Cloud;

public class ActualAiFunction
{
    public CloudProfilerResult Run(LocalProfilerResult localResult)
    {
        return localResult.ToCloudResult();
    }
}

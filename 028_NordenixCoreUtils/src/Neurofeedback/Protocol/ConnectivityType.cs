/*
 * Connectivity measures, with None at zero as the default value.
 */
namespace Nordenix.CoreUtils.Neurofeedback.Protocol
{
    public enum ConnectivityType
    {
        None = 0,
        SpectralCorrelation = 1,
        PLV = 2
    }
}

/*
 * Outcome of a synchronous call: success, timeout or exception.
 */
namespace Zalbezo.CoreUtils.Helpers
{
    public enum SynchCallResult
    {
        Success,
        Timeout,
        Exception
    }
}

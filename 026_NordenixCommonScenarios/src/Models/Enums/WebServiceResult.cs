/*
 * Outcome of a license check: keep running, close, or send a license request.
 */
namespace Nordenix.Common.Scenarios.Models.Enums
{
    public enum WebServiceResult
    {
        Continue,
        Close,
        SendLicense
    }
}

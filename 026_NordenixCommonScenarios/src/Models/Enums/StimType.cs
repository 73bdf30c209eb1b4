/*
 * Stimulus kinds; Wait and Go share the Go default media, and NoGo has its own.
 */
namespace Nordenix.Common.Scenarios.Models.Enums
{
    public enum StimType
    {
        Wait,
        NoGo,
        Go,
    }
}

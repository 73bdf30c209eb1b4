/*
 * Supplies the version string that the diagnostics logger puts in every report.
 */
namespace Nordenix.Common.Scenarios.Interfaces
{
    public interface IVersionService
    {
        string VersionNumber { get; }
    }
}

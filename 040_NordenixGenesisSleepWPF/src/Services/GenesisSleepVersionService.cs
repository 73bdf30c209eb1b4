/*
 * Reports the application's version as a fixed string.
 */
using Nordenix.Common.Scenarios.Interfaces;

namespace Nordenix.GenesisSleep.WPF.Services;

public class GenesisSleepVersionService : IVersionService
{
    public string VersionNumber => "1.0.6";
}

/*
 * Reads the assembly's informational version once per instance and strips build metadata after
 * '+', so 1.4.2+abc123 becomes 1.4.2. It falls back to 0.0.0 when the attribute is missing or
 * blank.
 */
using Nordenix.Common.Scenarios.Interfaces;
using System.Reflection;

namespace Nordenix.Common.WPF.Services
{
    public class SuiteVersionService : IVersionService
    {
        private static string ReadVersion()
        {
            var info = typeof(SuiteVersionService).Assembly
                .GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion;
            if (!string.IsNullOrWhiteSpace(info))
                return info.Split('+')[0];
            return "0.0.0";
        }

        public string VersionNumber { get; } = ReadVersion();
    }
}

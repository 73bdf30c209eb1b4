using System.Runtime.CompilerServices;
using Nordenix.Common.Scenarios.Helpers;
using Nordenix.Common.Scenarios.Interfaces;
using Nordenix.Common.WPF.Services;
using Prism.Ioc;
using Prism.Unity;

namespace Program.Tests
{
    /// <summary>
    /// The programs register their version service before anything logs; the diagnostics log helper reads it once, in
    /// its type initializer. Done here once for the whole run, so that no test's order decides whether it can log.
    /// </summary>
    internal static class LogHelperSetup
    {
        [ModuleInitializer]
        internal static void Initialize()
        {
            var container = new UnityContainerExtension();
            container.RegisterSingleton<IVersionService, SuiteVersionService>();
            ContainerLocator.SetContainerExtension(container);
            RuntimeHelpers.RunClassConstructor(typeof(NordenixLogHelper).TypeHandle);
        }
    }
}

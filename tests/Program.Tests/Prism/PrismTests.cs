/*
 * Checks two framework integrations. A view model's remove command must raise its event when run
 * through ICommand. A document manager must build a view manager whose settings service is the
 * instance registered in the global container.
 */
using System;
using System.Reflection;
using System.Windows.Input;
using Nordenix.Common.Scenarios.Interfaces;
using Nordenix.Common.Scenarios.ViewManagers;
using Nordenix.Common.WPF.Models.DocumentManagers;
using Nordenix.Common.WPF.ViewModels.Reports.AIReportComparison.ClinicianFeedback;
using Prism.Ioc;
using Prism.Unity;
using Xunit;

namespace Program.Tests.Prism
{
    [Collection("Licence settings")] // ContainerLocator is global: not beside the other test that sets it
    public class PrismTests
    {
        [Fact]
        public void ViewModelCommandRuns()
        {
            var item = new StimulationSessionItemViewModel("A", "B", 20);
            var removals = 0;
            item.RemoveRequested += (s, e) => removals++;

            ICommand command = item.RemoveCommand; // as a bound button calls it
            Assert.True(command.CanExecute(null));
            command.Execute(null);

            Assert.Equal(1, removals);
        }

        /// <summary>A view manager as the programs derive them, showing the settings it was handed.</summary>
        public class ProbeViewManager : BaseViewManager
        {
            public ProbeViewManager(BaseViewServices viewServices) : base(viewServices) { }
            public IBaseSettingsService Settings => SettingsService;
        }

        /// <summary>Settings whose members are never read here.</summary>
        public class UnreadSettings : DispatchProxy
        {
            /// <summary>
            /// Any call on the proxy throws, so the test would fail if building the view manager
            /// touched the settings.
            /// </summary>
            protected override object Invoke(MethodInfo targetMethod, object[] args) => throw new NotSupportedException();
        }

        [Fact]
        public void RegisteredServiceResolvesForTheDocumentManager()
        {
            var container = new UnityContainerExtension();
            // The container is set globally through ContainerLocator, and the assertion below
            // shows that GenerateViewManager takes the view manager's settings from it.
            ContainerLocator.SetContainerExtension(container);
            var settings = DispatchProxy.Create<IBaseSettingsService, UnreadSettings>();
            container.RegisterInstance(typeof(IBaseSettingsService), settings);

            var viewManager = (ProbeViewManager)new BaseDocumentManager().GenerateViewManager(typeof(ProbeViewManager));

            Assert.Same(settings, viewManager.Settings);
        }
    }
}

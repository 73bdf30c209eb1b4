using System.Collections.Generic;
using Nordenix.GenesisSleep.WPF.Services;
using Nordenix.GenesisSleep.WPF.ViewModels;
using Prism.Events;
using Prism.Ioc;
using Prism.Unity;
using Program.Tests.Licence;
using Xunit;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.CoreUtils.Services.Interfaces;

namespace Program.Tests.Sleep
{
    /// <summary>
    /// The Genesis Sleep options: the session time set in the options is saved in the program's settings, where the
    /// dashboard reads it, and Reset brings back the shipped 15 minutes.
    /// </summary>
    [Collection("Licence settings")] // ContainerLocator is global
    public class OptionsTests
    {
        [Fact]
        public void AllocatedTimeIsSavedAndResetBringsBackTheDefault()
        {
            var container = new UnityContainerExtension();
            container.RegisterSingleton(typeof(IEventAggregator), typeof(EventAggregator));
            container.RegisterInstance(typeof(IMessageBoxService), new AnsweringMessageBox(CustomDialogResults.OK));
            ContainerLocator.SetContainerExtension(container);
            var options = new OptionsViewModel(new GenesisSleepSettingsService());
            var raised = new List<string>();
            options.PropertyChanged += (s, e) => raised.Add(e.PropertyName);

            options.AllocatedTime = 42;
            Assert.Equal(42, new GenesisSleepSettingsService().AllocatedTime);

            options.ResetCommand.Execute();
            Assert.Equal(15, options.AllocatedTime);
            Assert.Equal(15, new GenesisSleepSettingsService().AllocatedTime);
            Assert.Equal(new[] { "AllocatedTime", "AllocatedTime" }, raised);
        }
    }
}

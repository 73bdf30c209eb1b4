using System.Threading;
using Nordenix.CoreUtils.Stim;
using Nordenix.GenesisSleep.WPF.Services;
using Nordenix.GenesisSleep.WPF.ViewModels;
using Prism.Events;
using Prism.Ioc;
using Prism.Unity;
using Program.Tests.Licence;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.Common.Devices.Minozo;
using Xunit;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.CoreUtils.Services.Interfaces;

namespace Program.Tests.Sleep
{
    /// <summary>
    /// The Genesis Sleep dashboard over the simulated stimulator, as App registers it when simulating: refresh finds
    /// the device and enables start; the level steps by 0.01 inside 0..1 with its band of 0.1 on each side.
    /// (Start and stop run a DispatcherTimer, which needs the WPF runtime that does not run here.)
    /// </summary>
    [Collection("Licence settings")] // ContainerLocator is global
    public class DashboardTests
    {
        private static DashboardViewModel NewDashboard(AnsweringMessageBox messages, IGenesisSleepAPI api = null)
        {
            var container = new UnityContainerExtension();
            container.RegisterSingleton(typeof(IEventAggregator), typeof(EventAggregator));
            container.RegisterInstance(typeof(IMessageBoxService), messages);
            ContainerLocator.SetContainerExtension(container);
            return new DashboardViewModel(messages, api ?? new GenesisSleepAPISim(), new GenesisSleepSettingsService(),
                new GenesisSleepVersionService());
        }

        [Fact]
        public void RefreshFindsTheSimulatedStimulatorAndEnablesStart()
        {
            var messages = new AnsweringMessageBox(CustomDialogResults.OK);
            using var dashboard = NewDashboard(messages);
            Assert.False(dashboard.IsEnablePlay);

            dashboard.RefreshCommand.Execute();
            SpinWait.SpinUntil(() => dashboard.IsRefreshEnabled, 5000);

            Assert.Equal(StimState.ReadyForStim, dashboard.CurrentStimState);
            Assert.Equal("255", dashboard.SerialNumber);
            Assert.True(dashboard.IsEnablePlay);
            Assert.Empty(messages.Shown);
        }

        [Fact]
        public void StartThatTheControllerRefusesShowsTheErrorAndThrowsNoFurther()
        {
            // No adapter here, so the real stimulator is not found and the controller refuses to start. The start
            // command is async void: an exception it throws again would end the program (here: fail the test).
            var messages = new AnsweringMessageBox(CustomDialogResults.OK);
            using var genesis = new GenesisSleepAPI();
            using var dashboard = NewDashboard(messages, genesis);
            dashboard.RefreshCommand.Execute();
            SpinWait.SpinUntil(() => dashboard.IsRefreshEnabled, 5000);
            Assert.Equal("Device not found", dashboard.CurrentStateText);

            dashboard.StartCommand.Execute();

            Assert.Single(messages.Shown);
            Assert.False(dashboard.IsPlaying);
        }

        [Fact]
        public void LevelStepsByAHundredthInsideItsRangeAndMovesItsBand()
        {
            using var dashboard = NewDashboard(new AnsweringMessageBox(CustomDialogResults.OK));
            Assert.Equal(0.1, dashboard.Level);

            dashboard.IncrementLevelCommand.Execute();
            Assert.Equal(0.11, dashboard.Level);
            Assert.Equal(0.21, dashboard.ThresholdHigh, 10);
            Assert.Equal(0.01, dashboard.ThresholdLow, 10);

            dashboard.Level = 1;
            dashboard.IncrementLevelCommand.Execute();
            Assert.Equal(1, dashboard.Level);
            dashboard.Level = 0;
            dashboard.DecrementLevelCommand.Execute();
            Assert.Equal(0, dashboard.Level);
        }
    }
}

/*
 * Tests the Ralvidor main window view model without a display stack. The view model is built so
 * that its constructor runs up to the head-map step and fails there. Its commands are then run in
 * sequence against no amplifier, and the message log and state flags are checked after each step.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using RalvidorInterface;
using Xunit;
using Zalbezo.Common.DataTypes.Devices.Ralvidor;

namespace Program.Tests.Devices
{
    public class RalvidorInterfaceTests
    {
        /// <summary>
        /// The constructor's last step builds the head-map view model, whose brushes need the WPF runtime that this
        /// machine lacks; everything before it (device, commands, lists) is set up, so the commands run.
        /// </summary>
        private static MainWindowViewModel CreateWithoutHeadMap()
        {
            // An uninitialized instance lets the constructor body be run on an object the test
            // already holds, so the fields set before the failure survive it.
            var viewModel = (MainWindowViewModel)RuntimeHelpers.GetUninitializedObject(typeof(MainWindowViewModel));
            var constructor = typeof(MainWindowViewModel).GetConstructor(Type.EmptyTypes);
            // The constructor's exception arrives wrapped in TargetInvocationException. Checking
            // for PresentationCore confirms it failed at the expected step and not earlier.
            var error = Assert.Throws<TargetInvocationException>(() => constructor.Invoke(viewModel, null));
            Assert.Contains("PresentationCore", error.InnerException.Message);
            return viewModel;
        }

        [Fact]
        public void DetectStartStopWithoutAnAmplifier()
        {
            var viewModel = CreateWithoutHeadMap();

            // Start with no sampling rate or reference chosen only appends a hint to the log and
            // does not try to connect.
            viewModel.StartCommand.Execute();
            Assert.EndsWith("Select sampling rate / reference before connecting" + Environment.NewLine, viewModel.RalvidorMessage);

            viewModel.DetectCommand.Execute();
            Assert.Contains("No Device Found.", viewModel.RalvidorMessage);
            Assert.False(viewModel.IsDetected);
            Assert.Empty(viewModel.SamplingRates);

            viewModel.SelectedSamplingRate = 250;
            viewModel.SelectedReferenceMode = ReferenceMode.LinkedElectrodes;
            // Even with a rate and reference chosen, Start fails because detection found no
            // device, and IsStarted stays false.
            viewModel.StartCommand.Execute();
            Assert.EndsWith("Connection failed." + Environment.NewLine, viewModel.RalvidorMessage);
            Assert.False(viewModel.IsStarted);

            viewModel.StopCommand.Execute();
            Assert.EndsWith("Disconnected" + Environment.NewLine, viewModel.RalvidorMessage);
            Assert.False(viewModel.IsDetectedOrAcquiring);
        }
    }
}

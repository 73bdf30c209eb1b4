/*
 * Puts a global Prism container in place with an event aggregator, a recording message box and a
 * version service, then drives the EEG and ERP group study view models. The theory gives a study a
 * relative folder by reflection and runs it. It waits up to a minute for the study to stop with
 * the MATLAB error, checks for a further second that the message stays, and then expects the study
 * to be not ready but runnable again. The fact checks that a network path is turned away with one
 * message and no progress text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Nordenix.Common.Scenarios.Interfaces;
using Nordenix.Common.WPF.Services;
using Nordenix.Common.WPF.ViewModels.Reports;
using Prism.Events;
using Prism.Ioc;
using Prism.Unity;
using Program.Tests.Licence;
using Xunit;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.CoreUtils.Services.Interfaces;

namespace Program.Tests.WpfCommon
{
    /// <summary>
    /// The EEG and ERP group studies of the Suite's study windows: each runs the MATLAB analysis of its folder.
    /// </summary>
    [Collection("Licence settings")] // ContainerLocator is global
    public class StudyTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets a fresh folder, and Dispose removes it with its contents.
        /// </summary>
        private readonly string _folder = Directory.CreateTempSubdirectory("study-").FullName;

        public void Dispose() => Directory.Delete(_folder, true);

        /// <summary>
        /// Each call replaces the process-wide container, so every test starts with fresh
        /// singletons. It returns the message box so the test can read what was shown.
        /// </summary>
        private static AnsweringMessageBox Container(CustomDialogResults answer)
        {
            var messages = new AnsweringMessageBox(answer);
            var container = new UnityContainerExtension();
            container.RegisterSingleton(typeof(IEventAggregator), typeof(EventAggregator));
            container.RegisterInstance(typeof(IMessageBoxService), messages);
            container.RegisterSingleton(typeof(IVersionService), typeof(SuiteVersionService));
            ContainerLocator.SetContainerExtension(container);
            return messages;
        }

        /// <summary>
        /// Each row pairs a factory with the opening of the last progress message expected. The
        /// factory lets the view model be built inside the test, after Container has run.
        /// </summary>
        public static IEnumerable<object[]> GroupStudies() => new[]
        {
            new object[] { (Func<StudyViewModelBase>)(() => new EEGGroupStudyViewModel()), "Error in Matlab: The type initializer for 'NordeNix.Common.ML2Wrapper.NordenixMatlabService' threw an exception." },
            new object[] { (Func<StudyViewModelBase>)(() => new ERPGroupStudyPageViewModel()), "Error in Matlab: The type initializer for 'NordeNix.Common.ML2Wrapper.NordenixMatlabService' threw an exception." },
        };

        [Theory]
        [MemberData(nameof(GroupStudies))]
        public void GroupStudyRunsTheMatlabAnalysisOfItsFolderAndIsReadyAgainAfterItFails(Func<StudyViewModelBase> create, string lastProgress)
        {
            Container(CustomDialogResults.OK);
            var study = create();
            // With no source folder set, the study cannot run.
            Assert.False(study.CanRun);

            // A folder is needed; a relative one counts as local.
            study.GetType().GetProperty("SourceFolder").SetValue(study, Path.GetRelativePath(Environment.CurrentDirectory, _folder));
            study.RunCommand.Execute();
            // SpinUntil polls until the condition holds or 60 seconds pass. Comparing StartsWith
            // to true makes a null message count as not finished, and the message argument puts
            // the last progress text in any failure.
            Assert.True(SpinWait.SpinUntil(() => !study.InProgress && study.ProgressMessage?.StartsWith(lastProgress) == true, 60000), study.ProgressMessage);
            // The failure stays the last word: nothing overwrites it once the study has ended.
            Assert.False(SpinWait.SpinUntil(() => !study.ProgressMessage.StartsWith(lastProgress), 1000), study.ProgressMessage);

            // This machine has no MATLAB runtime: the study ends without output and can be run again.
            Assert.False((bool)study.GetType().GetProperty("StudyReady").GetValue(study));
            // Both flags are read after the study ends, to show it is reset and can be started
            // again.
            Assert.False(study.InProgress);
            Assert.True(study.CanRun);
        }

        [Fact]
        public void EegGroupStudyRefusesANetworkFolder()
        {
            var messages = Container(CustomDialogResults.OK);
            // A UNC path is a network folder, so the run should be refused before any analysis
            // starts.
            var study = new EEGGroupStudyViewModel { SourceFolder = @"\\server\share\study" };
            study.RunCommand.Execute();
            Assert.Equal("Running analysis on a network folder is a bad idea.", Assert.Single(messages.Shown));
            // A null progress message shows that the refusal came before any progress was
            // reported.
            Assert.Null(study.ProgressMessage);
        }
    }
}

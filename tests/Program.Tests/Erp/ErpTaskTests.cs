/*
 * Drives the ERP task controller with a stepped timer on a simulated amplifier and checks its
 * trial results, saved XDF recording and exports. It then checks saving and opening sessions,
 * gathering sessions into a study, a task page's play/stop state and recovering a temporary
 * recording. UseContainer installs a new global Prism container with a message box that answers
 * Yes, so each test touching ContainerLocator starts from a known container. RecordTask is shared
 * by the task and recovery tests: it starts the controller and then the EEG stream, ticks through
 * three trials, releases everything and waits for TaskCompleted's results. Recording, a
 * DispatchProxy, logs each call made through an interface, so tests can read the arguments a page
 * passed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Nordenix.Common.CascadeProcessing;
using Nordenix.Common.CascadeProcessing.ERP;
using Nordenix.Common.CascadeProcessing.Settings;
using Nordenix.Common.Scenarios.Interfaces;
using Nordenix.Common.WPF.Models.Enums;
using Nordenix.Common.WPF.Services;
using Nordenix.CoreUtils.DataProcessing;
using Nordenix.CoreUtils.Devices;
using Nordenix.CoreUtils.ERPProcessing;
using Nordenix.CoreUtils.LiveRecording;
using MelroTor.Scenarios.Models;
using Prism.Events;
using Prism.Ioc;
using Prism.Unity;
using Program.Tests.Licence;
using Prism.Regions;
using SelbeLor.Controllers;
using SelbeLor.Interfaces;
using SelbeLor.Models;
using SelbeLor.ViewModels;
using SelbeLor.Services;
using Xunit;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.Common.Devices.Nordenix;
using Zalbezo.Common.Services.DSP;
using Zalbezo.CoreUtils.Services.Interfaces;
using Zalbezo.CoreUtils.SignalProcessing.Filters.Contract;
using static Program.Tests.CoreDomain.ERPTaskRunnerTests;

namespace Program.Tests.Erp
{
    /// <summary>
    /// The ERP program's task jobs as its recording service wires them: a task recorded from the
    /// simulated amplifier that the ERP device service hands, its session saved and opened again
    /// by the ERP data controller, its trials exported and its recording exported as XDF.
    /// Recording is saved only with a licence (TaskPage sets Save from it): these tests begin
    /// behind that gate.
    /// </summary>
    [Collection("Licence settings")] // ContainerLocator is global
    public class ErpTaskTests
    {
        /// <summary>
        /// The message box is returned so a test can check which dialogs were shown.
        /// </summary>
        private static AnsweringMessageBox UseContainer()
        {
            var messageBox = new AnsweringMessageBox(CustomDialogResults.Yes);
            // A new container on each call, so registrations made by one test do not carry into
            // the next.
            var container = new UnityContainerExtension();
            container.RegisterInstance(typeof(IMessageBoxService), messageBox);
            container.RegisterSingleton(typeof(IVersionService), typeof(SuiteVersionService));
            ContainerLocator.SetContainerExtension(container);
            return messageBox;
        }

        /// <summary>
        /// The controller ERPRecordingService builds for a task page: the simulated amplifier's
        /// channels and rate, one marker stream for the task, the EEG republished to LSL.
        /// </summary>
        private static ERPTaskController TaskController(ERPDeviceService devices, double visualStimProbability, string folder,
            SteppedTimer timer, Presenter presenter, out IEEGDataSource source)
        {
            // The source and its sampling rate come from the device service's selected amplifier;
            // the caller receives the source so it can start and dispose it.
            source = devices.GetSelectedDataSource(false, out var samplingRate);
            var names = devices.GetChannels();
            // One suffix makes the marker and signal stream names unique to this run.
            var suffix = Guid.NewGuid().ToString("N");
            var markerStream = Environment.MachineName + "ERPTaskMarker" + suffix;
            // Two wait stimuli, one go and one no-go are enabled, the same set for audio and
            // visual.
            var enable = new TaskStimEnable
            {
                EnabledWaitStimulations = new[] { true, true }, EnabledGoStimulations = new[] { true }, EnabledNoGoStimulations = new[] { true }
            };
            // Save true makes the controller write a recording whose path is read back as
            // SavePath. GoProbability 1 makes every trial a go trial, and VisualStimProbability
            // chooses the modality, 1 giving only visual and 0 only audio.
            var settings = new ERPTaskControllerSettings
            {
                SamplingRate = samplingRate,
                ChannelLabels = names,
                SessionFolder = RecordingSessionFolderHelper.Create(folder, ERPDataController.AppName, "Task"),
                Save = true,
                MarkerStreamNames = new List<string> { markerStream },
                TaskMarkerStreamName = markerStream,
                PredefinedMarkerStreamName = markerStream,
                MontageType = MontageType.LinkedEars,
                AverageReferenceExcludedChannels = new List<int>(),
                MontageOutputSetting = new MontageOutputSetting { IncludeHR = true, OutputView = ChannelViewType.ViewAAndB },
                FilterSettings = new FilterPackIIRSettings(NotchType.Notch60Hz, true, 0.5, 30, true, 3),
                BypassFiltering = false,
                SignalStreamName = Environment.MachineName + "MelroTor" + suffix,
                PublishSignalToLsl = true,
                ChannelMapInfo = NFChannelMapInfo.FromChannelNameList(names),
                TaskSettings = new ERPTaskRunnerSettings
                {
                    ERPTaskScheme = ERPTaskScheme.CuedGoNoGo, GoProbability = 1, VisualStimProbability = visualStimProbability,
                    WarningOrStimTime = 250, OddBallPeriod = 1500, NoMouseClickThreshold = 10,
                    StimulationEnables = new StimulationEnable { AudioTaskStimEnable = enable, VisualStimEnable = enable }
                }
            };
            // The test keeps the timer and presenter, so it steps the task itself and sees what
            // was shown.
            return new ERPTaskController(source, settings, new ADSPService(), timer, presenter);
        }

        private static ERPDeviceService SimulatedAmplifier()
        {
            var devices = new ERPDeviceService(new NordenixGetSimConnections());
            devices.RefreshNFDevices();
            devices.SetSelectedEEGSource(EEGDeviceSelectionType.Nordenix);
            // Ends the test at once when the simulated device is not found.
            Assert.True(devices.SelectedEEGSourceAnyDeviceAvailable);
            return devices;
        }

        /// <summary>
        /// Runs three cued go trials on the simulated amplifier, the subject clicking in the first
        /// and the third, and returns the results and the recording.
        /// </summary>
        private static List<ERPModalityInfo> RecordTask(double visualStimProbability, string folder, Presenter presenter,
            List<int> finished, out string savePath)
        {
            // The task advances only on Tick, so trial timing is set by the loop below.
            var timer = new SteppedTimer();
            // Receives the results when TaskCompleted fires; TrySetResult keeps the first.
            var completed = new TaskCompletionSource<List<ERPModalityInfo>>();
            var control = TaskController(SimulatedAmplifier(), visualStimProbability, folder, timer, presenter, out var source);
            // Indices arrive in finishing order; the task test checks them as 0, 1, 2.
            control.ModalityFinished += (_, e) => finished.Add(e.Index);
            control.TaskCompleted += (_, e) => completed.TrySetResult(e.ModalityResults);
            using var cancel = new CancellationTokenSource();
            try
            {
                // The controller, built on the source, starts before the stream does.
                control.Start();
                source.StartEEGStream(cancel);
                // Gives the EEG stream 1.5 s of data before the first trial starts.
                Thread.Sleep(1500);
                for (var trial = 0; trial < 3; trial++)
                {
                    timer.Tick(); // warning shown (ending the previous trial)
                    timer.Tick(); // warning ceased
                    timer.Tick(); // go stimulus
                    if (trial != 1) { Thread.Sleep(200); control.SubjectClicked(); } // no click in trial 2
                    timer.Tick(); // rest of the trial
                }
                timer.Tick(); // trial 3 done, trial 4 warned
                // A further second of recording after the last tick, before everything is
                // released.
                Thread.Sleep(1000);
            }
            finally
            {
                // The finally releases controller, stream and source even when a step throws.
                control.Dispose();
                cancel.Cancel();
                source.Dispose();
            }
            // Results are awaited only after the controller is disposed, for up to 10 s.
            Assert.True(completed.Task.Wait(10000));
            // Read after disposal; the caller checks that this file exists.
            savePath = control.SavePath;
            return completed.Task.Result;
        }

        /// <summary>
        /// Visual uses probability 1, audio 0 and mixed 0.5, so only the first two fix the modality
        /// of every trial.
        /// </summary>
        [Theory]
        [InlineData(ERPTaskType.Visual, 1.0)]
        [InlineData(ERPTaskType.Audio, 0.0)]
        [InlineData(ERPTaskType.Mixed, 0.5)]
        public void TaskRecordsItsTrialsMarkersAndReactionTimesAndItsRecordingIsExported(ERPTaskType taskType, double visualStimProbability)
        {
            UseContainer();
            var folder = Directory.CreateTempSubdirectory("erp").FullName;
            var presenter = new Presenter();
            var finished = new List<int>();
            // It moves and exports the task file once recording is done.
            var dataController = new ERPDataController();
            var results = RecordTask(visualStimProbability, folder, presenter, finished, out var savePath);

            // Trial order: each trial is warned, then stimulated on the warned modality.
            Assert.Equal(new[] { 0, 1, 2 }, finished.Take(3));
            // Presenter calls with a space are the warnings and stimuli; they come in pairs, six
            // for three trials.
            var shown = presenter.Calls.Where(c => c.Contains(' ')).ToList(); // warnings and stimuli
            for (var i = 0; i < 6; i += 2)
                Assert.Equal(shown[i].Replace("warning", "go"), shown[i + 1]);
            if (taskType != ERPTaskType.Mixed)
                Assert.All(shown, c => Assert.Contains(taskType == ERPTaskType.Visual ? " visual " : " audio ", c));

            // The clicked go trials are correct with a reaction time; the unclicked one is missed.
            Assert.Equal(new[] { ERPModalityResult.Correct, ERPModalityResult.Missed, ERPModalityResult.Correct }, results.Take(3).Select(r => r.Result));
            // The click comes 200 ms after the go tick; the range from 0.1 to 1.0 leaves room for
            // timing jitter.
            Assert.InRange(results[0].ReactionSpeed, 0.1, 1.0);
            // The missed trial keeps a response time of 0.
            Assert.Equal(0, results[1].ResponseTime);

            // The task's recording holds the EEG and the task markers; exported as XDF it is that file.
            Assert.True(File.Exists(savePath));
            // Moves the recording to the controller's file for this task type, which ExportXDF
            // then writes out; equal bytes show the export is a plain copy.
            dataController.MoveTaskXDFFile(savePath, taskType);
            var exported = Path.Combine(folder, "exported.xdf");
            dataController.ExportXDF(exported, taskType);
            Assert.Equal(File.ReadAllBytes(savePath), File.ReadAllBytes(exported));
            // ASCII decoding serves only to find marker text inside the binary file.
            var text = System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(exported));
            // A mixed task may record either modality; "StimGO" also occurs within "AudStimGO22",
            // so it matches both.
            Assert.Contains(taskType == ERPTaskType.Audio ? "AudStimGO22" : "StimGO", text);
            Assert.Contains("Correct", text);

            // Task analysis export: one row a trial, with its result and reaction speed.
            var csv = Path.Combine(folder, "trials.csv");
            dataController.ExportModalities(results, csv);
            var rows = File.ReadAllLines(csv);
            // A header row plus one row for each trial result.
            Assert.Equal(results.Count + 1, rows.Length);
            // Row 2 is the second trial, the unclicked one; column 5 holds its result.
            Assert.Equal(ERPModalityResult.Missed, Enum.Parse<ERPModalityResult>(rows[2].Split(',')[5]));
            Assert.Equal("True", rows[1].Split(',')[4]);
        }

        [Fact]
        public async Task SessionWithTheSubjectAndItsTaskIsSavedAndOpenedAgain()
        {
            var messageBox = UseContainer();
            var folder = Directory.CreateTempSubdirectory("erp").FullName;
            var dataController = new ERPDataController();
            var recording = Path.Combine(folder, "visual.xdf");
            // Plain text is enough here: the test checks that this content comes back, not that it
            // parses.
            File.WriteAllText(recording, "XDF:recording");
            // Moved to the controller's visual task file, which the saved session carries along.
            dataController.MoveTaskXDFFile(recording, ERPTaskType.Visual);

            // The session as DataService holds it after SetPatient and SaveTaskRun.
            var session = new SessionData();
            session.PatientInformation.FirstName = "Ada";
            session.PatientInformation.LastName = "Lovelace";
            session.PatientInformation.DateOfBirth = new DateTime(1990, 12, 10);
            session.VisualTaskSummary = new TaskSummary
            {
                TaskScheme = "Cued, 1500 ms",
                TaskData = new ERPTaskMetaData { ModalityResults = new List<ERPModalityInfo> { new() { Go = true, Result = ERPModalityResult.Correct, StimTime = 1, ResponseTime = 1.3 } } }
            };
            session.VisualTaskStatus = TaskRunStatus.CarriedOutNotSaved;
            var file = Path.Combine(folder, "subject.erp");
            dataController.SaveERPData(false, file, session);
            // With the task file deleted, the content found after opening must come from the saved
            // session.
            File.Delete(ERPDataController.VisualTaskFilePath);

            var opened = await dataController.OpenERPData(file);
            Assert.Equal(("Ada", "Lovelace", new DateTime(1990, 12, 10)),
                (opened.PatientInformation.FirstName, opened.PatientInformation.LastName, opened.PatientInformation.DateOfBirth));
            Assert.Equal(0.3, opened.VisualTaskSummary.TaskData.ModalityResults[0].ReactionSpeed, 6);
            // Only the visual task was set, so no audio summary comes back.
            Assert.Null(opened.AudioTaskSummary);
            Assert.Equal("XDF:recording", File.ReadAllText(ERPDataController.VisualTaskFilePath));

            // A file that is no session shows its error and opens nothing.
            var notASession = Path.Combine(folder, "not.erp");
            File.WriteAllText(notASession, "not a session");
            // Text that is not a session makes OpenERPData return null after showing a message.
            Assert.Null(await dataController.OpenERPData(notASession));
            Assert.NotEmpty(messageBox.Shown);
        }

        /// <summary>
        /// Saves a session with one correct visual go trial per given reaction time and one missed
        /// trial at the end, and returns its path.
        /// </summary>
        private static string SaveSession(ERPDataController dataController, string folder, string firstName, params double[] reactionTimes)
        {
            var session = new SessionData();
            session.PatientInformation.FirstName = firstName;
            session.PatientInformation.LastName = "Lovelace";
            session.PatientInformation.DateOfBirth = new DateTime(1990, 12, 10);
            session.VisualTaskSummary = new TaskSummary
            {
                TaskData = new ERPTaskMetaData
                {
                    ModalityResults = reactionTimes.Select(rt => new ERPModalityInfo { Go = true, IsStimVisual = true, StimTime = 1, ResponseTime = 1 + rt, Result = ERPModalityResult.Correct })
                        .Append(new ERPModalityInfo { Go = true, IsStimVisual = true, StimTime = 1, Result = ERPModalityResult.Missed }).ToList()
                }
            };
            // A GUID file name keeps sessions saved in one folder apart.
            var file = Path.Combine(folder, Guid.NewGuid() + ".erp");
            dataController.SaveERPData(false, file, session);
            return file;
        }

        [Fact]
        public void StudyGathersTheSubjectsSessionsWithTheirReactionTimesAndRefusesAnotherSubject()
        {
            UseContainer();
            var folder = Directory.CreateTempSubdirectory("erp").FullName;
            var dataController = new ERPDataController();
            var study = new StudyService();
            // Reactions 0.3 and 0.5 s plus a miss: average (0.3 + 0.5)/2 = 0.4 s, shown as 400,
            // and 2 of 3 correct, 66.666667 percent.
            study.AddSession(SaveSession(dataController, folder, "Ada", 0.3, 0.5), false);
            // One reaction of 0.2 s plus a miss: 200, and 1 of 2 correct, 50 percent.
            study.AddSession(SaveSession(dataController, folder, "Ada", 0.2), false);

            // The subject's first and last names joined by a space.
            Assert.Equal("Ada Lovelace", study.FullName);
            var visual = study.Sessions.Select(s => s.VisualTaskStudy).ToList();
            Assert.Equal(new[] { 400.0, 200.0 }, visual.Select(v => Math.Round(v.AverageReactionTime, 6)));
            Assert.Equal(new[] { 66.666667, 50.0 }, visual.Select(v => Math.Round(v.CorrectPercentage, 6)));
            // Only visual results were saved, so the audio study is null.
            Assert.Null(study.Sessions[0].AudioTaskStudy);

            // Another subject's session is refused, unless forced, and then marked as not matching.
            var other = SaveSession(dataController, folder, "Grace", 0.3);
            // A different first name with force false throws ErpException and adds nothing, as the
            // count of three below shows.
            Assert.Throws<ErpException>(() => study.AddSession(other, false));
            study.AddSession(other, true);
            // The forced session is added third and is the one marked as not matching.
            Assert.Equal(new[] { true, true, false }, study.Sessions.Select(s => s.Matches));

            // The study is saved and opened again with its sessions.
            var studyFile = Path.Combine(folder, "study.erps");
            // Saved to a file and read into a new service, so the count and averages below come
            // from the file.
            study.SaveStudyToFile(studyFile);
            var reopened = new StudyService();
            reopened.LoadStudyFromFile(studyFile);
            Assert.Equal(3, reopened.Sessions.Count);
            // The second session's average survives the round trip: 200.
            Assert.Equal(200.0, reopened.Sessions[1].VisualTaskStudy.AverageReactionTime, 6);
        }

        /// <summary>A task page with nothing of its own: the play/stop logic that every page takes from IndicatorPage.</summary>
        private class Page : IndicatorPage
        {
            /// <summary>
            /// Counts the page's PlayStopStateChanged calls.
            /// </summary>
            public int StateChanges;
            /// <summary>
            /// The base gets a new event aggregator and the recording service; its other
            /// dependencies are null.
            /// </summary>
            public Page(IERPRecordingService service) : base(new EventAggregator(), null, null, null, service, null) { }
            public override void InitializeTask() { }
            protected override void OnStop(bool saveFile) { }
            public override void OpenEEGPlot() { }
            public override void OpenMediaWindow() { }
            public override bool CanOpenEEGPlot => true;
            public override bool CanOpenMediaWindow => false;
            public override void PlayStopStateChanged() => StateChanges++;
        }

        [Fact]
        public void PlayStopControlFollowsTheRecordingThroughAPauseAndAResume()
        {
            // The proxy logs every call made through the service, including the event subscription
            // the page makes.
            var service = DispatchProxy.Create<IERPRecordingService, Recording>();
            var page = new Page(service);
            // Navigating to the page subscribes it to the service's play/stop event.
            page.OnNavigatedTo(null);
            // The handler the page passed to the event's add accessor; calling it acts as the
            // service raising the event, and Single also shows the page subscribed once.
            var changed = (EventHandler<PlayStopStateEventModel>)((Recording)(object)service).Calls
                .Single(c => c.Name == "add_" + nameof(IERPRecordingService.PlayStopStateChangedEvent)).Args[0];

            changed(service, new PlayStopStateEventModel(PlayStopState.ReadyToPlay, PlayStopState.Playing));
            changed(service, new PlayStopStateEventModel(PlayStopState.Playing, PlayStopState.Paused));
            // Paused leaves the button offering Play.
            Assert.Equal((PlayStopState.Paused, "Play"), (page.PlayStopState, page.PlayStopViewModel.PlayOrPause));
            changed(service, new PlayStopStateEventModel(PlayStopState.Paused, PlayStopState.Playing));
            // After resuming, the button offers Pause and the page has been told of two state
            // changes.
            Assert.Equal((PlayStopState.Playing, "Pause", 2), (page.PlayStopState, page.PlayStopViewModel.PlayOrPause, page.StateChanges));
        }

        /// <summary>Records the calls that the recovery page makes to the data service and the region manager.</summary>
        public class Recording : DispatchProxy
        {
            /// <summary>
            /// Each call in order, as method name and arguments.
            /// </summary>
            public readonly List<(string Name, object[] Args)> Calls = new();
            /// <summary>
            /// DispatchProxy routes every interface call here; no call goes further.
            /// </summary>
            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                Calls.Add((targetMethod.Name, args));
                // ReconstructERP answers with a fixed file name, which the recovery test expects
                // to see navigated to; every other call returns null.
                return targetMethod.Name == nameof(IDataService.ReconstructERP) ? "recovered.erp" : null;
            }
        }

        [Fact]
        public void TemporaryRecordingIsRecoveredIntoTheTrialsItRecorded()
        {
            UseContainer();
            // Proxies log what the recovery page asks of the data service and the region manager.
            var dataService = DispatchProxy.Create<IDataService, Recording>();
            var regions = DispatchProxy.Create<IRegionManager, Recording>();
            // The current container is also a registry, so the proxies can be registered into the
            // container UseContainer just installed.
            var container = (IContainerRegistry)ContainerLocator.Current;
            container.RegisterInstance(typeof(IDataService), dataService);
            container.RegisterInstance(typeof(IRegionManager), regions);
            var folder = Directory.CreateTempSubdirectory("erp").FullName;
            // A visual-only task whose recording the page is then asked to recover.
            var results = RecordTask(1.0, folder, new Presenter(), new List<int>(), out var savePath);

            var page = new RecoverTemporaryRecordingViewModel { VisualTaskFilePath = savePath };
            // Runs recovery on the recording path just set.
            page.ReconstructERPCommand.Execute(null);

            var reconstruct = ((Recording)(object)dataService).Calls.Single(c => c.Name == nameof(IDataService.ReconstructERP));
            // The recording path is the third argument of ReconstructERP; the first is the rebuilt
            // session.
            Assert.Equal(savePath, reconstruct.Args[2]);
            var recovered = ((SessionData)reconstruct.Args[0]).VisualTaskSummary.TaskData.ModalityResults;
            // Trial kind, modality and result of the first three recovered trials match those of
            // the live task.
            Assert.Equal(results.Take(3).Select(r => (r.Go, r.IsStimVisual, r.Result)), recovered.Take(3).Select(r => (r.Go, r.IsStimVisual, r.Result)));
            // The recovered response and stimulus times give a reaction within the same 0.1 to 1.0
            // range as the live one.
            Assert.InRange(recovered[0].ResponseTime - recovered[0].StimTime, 0.1, 1.0);
            // The recovered session opens on the dashboard; the page is emptied.
            Assert.Equal("recovered.erp", ((NavigationParameters)((Recording)(object)regions).Calls.Single().Args[2])["FilePath"]);
            // After recovery the path on the page is cleared.
            Assert.Equal(string.Empty, page.VisualTaskFilePath);
        }
    }
}

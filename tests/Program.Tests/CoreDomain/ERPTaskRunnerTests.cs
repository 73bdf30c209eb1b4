/*
 * Tests the ERP task runner by driving it with a hand-stepped timer and a presenter that records
 * its calls, so each Tick moves the task on one phase and returns the interval the runner set for
 * the next one. The settings from Cued describe a cued go/no-go task with audio only, because the
 * visual probability is zero. Two of its three wait cues are enabled, along with one go and one
 * no-go stimulus. The tests trace trials through lead-in, warning, random delay, stimulus and the
 * rest of a 3 s trial, and check the scored results, the marker strings and the order of presenter
 * calls. The last test covers cancellation when no clicks arrive, and the settings validation.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Nordenix.Common.CascadeProcessing.ERP;
using Nordenix.Common.CascadeProcessing.Settings;
using Nordenix.CoreUtils.ERPProcessing;
using Xunit;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.CoreUtils.Interfaces;

namespace Program.Tests.CoreDomain
{
    public class ERPTaskRunnerTests
    {
        /// <summary>The task's clock, stepped by the test: each Tick is the end of the interval the runner set.</summary>
        internal class SteppedTimer : IZalbezoTimer
        {
            public int Interval { get; set; }
            public int Resolution { get; set; }
            public bool IsRunning { get; private set; }
            public event EventHandler Elapsed;
            public void Start() => IsRunning = true;
            public void Stop() => IsRunning = false;
            public void Dispose() => IsRunning = false;
            /// <summary>
            /// Elapsed is raised synchronously, so the runner's handler has already run when Tick
            /// returns, and the returned Interval is the delay the runner chose for its next phase.
            /// </summary>
            public int Tick() { Elapsed?.Invoke(this, EventArgs.Empty); return Interval; }
        }

        /// <summary>
        /// Writes each call as one string, so the tests can check call order by index. A warning
        /// and its matching go stimulus differ only in the first word, for example "warning audio
        /// 1" and "go audio 1".
        /// </summary>
        internal class Presenter : IERPStimulusPresenter
        {
            public readonly List<string> Calls = new();
            public void Initialize() => Calls.Add("init");
            public void SendWarning(bool visual, int warningStimIndex) => Calls.Add($"warning {(visual ? "visual" : "audio")} {warningStimIndex}");
            public void SendStim(bool go, bool visual, int stimIndex) => Calls.Add($"{(go ? "go" : "nogo")} {(visual ? "visual" : "audio")} {stimIndex}");
            public void CeaseWarningOrStim() => Calls.Add("cease");
        }

        /// <summary>
        /// Wait cue 0 is disabled, so warnings can only use cue 1 or 2. The same enable object
        /// serves both modalities. WarningOrStimTime of 300 ms is the interval the warning and
        /// stimulus ticks return, and noClickThreshold lets a test shorten the unclicked run that
        /// cancels the task.
        /// </summary>
        private static ERPTaskRunnerSettings Cued(double goProbability, int noClickThreshold = 10)
        {
            var enable = new TaskStimEnable
            {
                EnabledWaitStimulations = new[] { false, true, true }, EnabledGoStimulations = new[] { true }, EnabledNoGoStimulations = new[] { true }
            };
            return new ERPTaskRunnerSettings
            {
                ERPTaskScheme = ERPTaskScheme.CuedGoNoGo, GoProbability = goProbability, VisualStimProbability = 0, WarningOrStimTime = 300,
                NoMouseClickThreshold = noClickThreshold, StimulationEnables = new StimulationEnable { AudioTaskStimEnable = enable, VisualStimEnable = enable }
            };
        }

        [Fact]
        public void CuedTrialRunsWarningGoStimAndScoresTheClick()
        {
            var timer = new SteppedTimer();
            var presenter = new Presenter();
            var markers = new List<string>();
            var finished = new List<int>();
            // The marker callback ignores its second argument; only the marker names are compared.
            var runner = new ERPTaskRunner(Cued(1), timer, presenter, (marker, _) => markers.Add(marker));
            runner.ModalityFinished += (_, e) => finished.Add(e.Index);

            runner.Start();
            // Start only arms the timer; nothing has been presented yet except the presenter's
            // initialisation.
            Assert.Equal(6000, timer.Interval); // lead-in
            Assert.Equal(300, timer.Tick()); // warning shown for the stimulus time
            // Index 0 holds "init", so the warning is the second call.
            var warning = presenter.Calls[1];
            var goTime = timer.Tick(); // warning ceased, random go delay
            // The delay between warning and stimulus is random, so only its range is checked.
            Assert.InRange(goTime, 50, 700);
            Assert.Equal(300, timer.Tick()); // the go stimulus repeats the warning's cue
            Assert.Equal(warning.Replace("warning", "go"), presenter.Calls[3]);
            runner.SubjectClicked();
            runner.SubjectClicked(); // only the first click counts
            // The remaining interval fills the trial to 3000 ms. With a go delay of 400 ms, that
            // is 3000 - 300 (warning) - 300 (stimulus) - 400 = 2000.
            Assert.Equal(3000 - 600 - goTime, timer.Tick()); // each trial lasts 3 s
            // The trial-end tick also starts the next trial's warning, and ModalityFinished
            // reports the finished trial's index, 0.
            timer.Tick(); // trial 1 done, trial 2 warned
            Assert.Equal(new[] { 0 }, finished);

            // These four ticks are: warning ceased, go stimulus, stimulus ceased, and trial 2
            // ended with trial 3 warned. No Missed marker is emitted, as the marker list below
            // shows.
            timer.Tick(); timer.Tick(); timer.Tick(); timer.Tick(); // no click in trial 2; trial 3 warned
            // Stop returns results only for finished trials, so trial 3, which was only warned,
            // adds none.
            var results = runner.Stop();
            Assert.Equal(new[] { ERPModalityResult.Correct, ERPModalityResult.Missed }, results.ConvertAll(r => r.Result));
            Assert.True(results[0].ResponseTime >= results[0].StimTime && results[0].StimTime >= results[0].WarningTime);
            Assert.Equal(new[] { "AudWarning21", "AudStimGO22", "AudCorrect24", "AudWarning21", "AudStimGO22", "AudWarning21" }, markers);
            // Calls 2 and 4 are the cease after the warning and the cease after the stimulus time.
            Assert.Equal(new[] { "init", "cease", "cease" }, new[] { presenter.Calls[0], presenter.Calls[2], presenter.Calls[4] });
        }

        [Fact]
        public void NoGoPicksAnotherCueAndAClickOnItIsFalse()
        {
            var timer = new SteppedTimer();
            var presenter = new Presenter();
            var markers = new List<string>();
            // A go probability of 0 makes every stimulus a no-go.
            var runner = new ERPTaskRunner(Cued(0), timer, presenter, (marker, _) => markers.Add(marker));
            runner.Start();
            timer.Tick(); timer.Tick(); timer.Tick();
            // The third word of a presenter call is the cue index.
            var cues = (presenter.Calls[1].Split(' ')[2], presenter.Calls[3].Split(' ')[2]);
            Assert.StartsWith("nogo audio", presenter.Calls[3]);
            // With only cues 1 and 2 enabled, a no-go cue that differs from the warning's must be
            // the other one of the pair.
            Assert.True(cues is ("1", "2") or ("2", "1"), cues.ToString()); // the two enabled cues
            runner.SubjectClicked();
            // These two ticks end the stimulus, then end the trial and warn the next, which adds
            // the final AudWarning21.
            timer.Tick(); timer.Tick();
            Assert.Equal(ERPModalityResult.False, runner.Stop()[0].Result);
            Assert.Equal(new[] { "AudWarning21", "AudStimNO23", "AudFalse25", "AudWarning21" }, markers);
        }

        [Fact]
        public void TaskWithoutAnyClickIsCancelledAndInvalidSettingsAreRefused()
        {
            var timer = new SteppedTimer();
            var cancelled = new ManualResetEventSlim();
            Exception error = null;
            // A threshold of 1 lets a single unclicked trial be enough to cancel the task.
            var runner = new ERPTaskRunner(Cued(1, noClickThreshold: 1), timer, new Presenter(), (_, _) => { });
            // The test waits on the event with a timeout rather than assuming the handler runs
            // inside a Tick.
            runner.ExceptionOccurred += (_, e) => { error = e; cancelled.Set(); };
            runner.Start();
            // Ticking stops as soon as cancellation is seen; 9 ticks bound the loop.
            for (var i = 0; i < 9 && !cancelled.IsSet; i++) timer.Tick();
            Assert.True(cancelled.Wait(5000));
            Assert.Contains("No mouse clicks detected", error.Message);
            // Cancelling also stops the timer.
            Assert.False(timer.IsRunning);

            var oneCue = Cued(1);
            // Leaves only one wait cue enabled, but the cued scheme needs two.
            oneCue.StimulationEnables.AudioTaskStimEnable.EnabledWaitStimulations = new[] { true, false };
            Assert.False(oneCue.Validate(out var message));
            Assert.Equal("Enable at least two audio wait stimulations for cued scheme.", message);
            var slow = Cued(1);
            // A warning or stimulus time of 1500 ms is refused too; the message is not checked.
            slow.WarningOrStimTime = 1500;
            Assert.False(slow.Validate(out message));
        }
    }
}

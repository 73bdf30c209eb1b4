/*
 * Tests protocols whose measures go beyond band power. The tests save and load protocols through
 * XmlNFBProtocolService, check the validation messages for measures with no sites or ROIs, load a
 * protocol carried in an LSL stream's description, run a PAC baseline that ends in a recording
 * error, and check that each measure view model's information page exists. The stream, service and
 * state-wait helpers come from FeedbackSessionTests through the static using, and the shared
 * session folder is why this class runs in the same collection.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using Nordenix.Common.Scenarios.Implementations;
using Nordenix.CoreUtils.Neurofeedback;
using Nordenix.CoreUtils.Neurofeedback.Protocol;
using Nordenix.Feedback.Controllers;
using Nordenix.Feedback.Models.Enums;
using Nordenix.Feedback.ViewModels.MeasureBaseViewModels;
using Nordenix.Feedback.ViewModels.MeasureBaseViewModels.BandPowerViewModels;
using Nordenix.Feedback.ViewModels.MeasureBaseViewModels.CoherenceMeasureViewModels;
using Nordenix.Feedback.ViewModels.MeasureBaseViewModels.PowerRatioBandSelectionViewModels;
using Program.Tests.CoreDomain;
using Xunit;
using static Program.Tests.Feedback.FeedbackSessionTests;

namespace Program.Tests.Feedback
{
    // The session folder is one static of the program: its tests run one at a time.
    [Collection("FeedbackSessionFolder")]
    public class FeedbackProtocolTests
    {
        /// <summary>
        /// One package of the measure kinds that the measure window edits besides band power.
        /// </summary>
        private static NFBProtocol MeasuresProtocol() => new NFBProtocol
        {
            Name = "Measures",
            Description = "Ratio, PAC and slow activity",
            Feedbacks = new List<FeedbackPackage>
            {
                new FeedbackPackage
                {
                    // There is one weight per measure, in the same order as the Measures list.
                    Name = "Package", Description = "Package",
                    Weights = new List<double> { 1, 2, 1 },
                    Measures = new List<MeasureBase>
                    {
                        new SurfacePowerRatio { Name = "Theta/Beta", Uptrain = false, Band1 = new ProtocolBand(4, 8), Band2 = new ProtocolBand(13, 21), Sites = new Sites { "Cz" } },
                        new PACMeasure { Name = "PAC", Uptrain = true, FLow = 6, FHigh = 42, ROIs = new Sites { "Fz", "Cz" } },
                        new SurfaceSlowActivity { Name = "SCP", Uptrain = true, Band = new ProtocolBand(0.1, 1), Sites = new Sites { "Cz" }, Method = SlowActivityMethod.BandPower }
                    }
                }
            }
        };

        [Fact]
        public void ProtocolDesignerSavesAndLoadsEveryMeasureKindAndEachReportsItsMissingSelection()
        {
            // A random file name in the temp folder keeps runs from colliding, and finally deletes
            // the file.
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".prt");
            var service = new XmlNFBProtocolService();
            try
            {
                var protocol = MeasuresProtocol();
                protocol.Feedbacks.Add(NFBProtocolTests.TwoMeasureProtocol().Feedbacks[0]); // band power and connectivity
                // The protocol combines this package with the second package from
                // NFBProtocolTests, so a single file holds all five measure kinds.
                Assert.True(service.SaveFile(protocol, path).IsSuccessful);
                var loaded = service.Load(path);
                Assert.True(loaded.IsSuccessful, loaded.Exception?.ToString());
                var measures = loaded.Data.Feedbacks[0].Measures;
                // Assert.IsType returns the typed measure, which proves each derived type survives
                // the XML round trip and not just the base type.
                var ratio = Assert.IsType<SurfacePowerRatio>(measures[0]);
                Assert.Equal(21, ratio.Band2.FMax);
                Assert.False(ratio.Uptrain);
                var pac = Assert.IsType<PACMeasure>(measures[1]);
                Assert.Equal((6.0, 42.0), (pac.FLow, pac.FHigh));
                Assert.Equal(new[] { "Fz", "Cz" }, pac.ROIs);
                var slow = Assert.IsType<SurfaceSlowActivity>(measures[2]);
                Assert.Equal(SlowActivityMethod.BandPower, slow.Method);
                Assert.Equal(0.1, slow.Band.FMin);
                // Weights must come back in order with their values, not only their count.
                Assert.Equal(new List<double> { 1, 2, 1 }, loaded.Data.Feedbacks[0].Weights);
                var second = loaded.Data.Feedbacks[1].Measures;
                // The site, connectivity type and channel values checked here are the ones
                // NFBProtocolTests.TwoMeasureProtocol sets.
                Assert.Equal(new[] { "O1", "O2" }, Assert.IsType<SurfaceBandPower>(second[0]).Sites);
                var coherence = Assert.IsType<SurfaceConnectivity>(second[1]);
                Assert.Equal((ConnectivityType.PLV, "F4"), (coherence.ConnectivitySetting, coherence.Pairs[0].Channel2));
                // The loaded protocol must also pass validation as a whole.
                Assert.True(loaded.Data.Validate().IsSuccessful);
            }
            finally { File.Delete(path); }

            // The file is deleted by now, so loading it must return an unsuccessful result rather
            // than throw. Whitespace-only XML must fail the same way.
            Assert.False(service.Load(path).IsSuccessful);
            Assert.False(service.LoadFromXml("  ").IsSuccessful);

            // A fresh protocol is built here so the edits below cannot touch the one saved above.
            var empty = MeasuresProtocol().Feedbacks[0].Measures;
            ((PowerRatioMeasure)empty[0]).Sites = new Sites();
            ((PACMeasure)empty[1]).ROIs = new Sites();
            ((SlowActivityMeasureBase)empty[2]).Sites = null;
            // Contains on a string checks for a substring of the validation text.
            Assert.Contains("site", empty[0].Validate().Information);
            Assert.Contains("ROI", empty[1].Validate().Information);
            Assert.Contains("site", empty[2].Validate().Information);
        }

        [Fact]
        public void ProtocolCarriedByTheSelectedStreamIsLoadedAndAnUnreadableOneIsReportedWithItsFile()
        {
            var xmlPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".prt");
            // The measure and its weight are removed together so each remaining measure keeps one
            // weight.
            var surface = MeasuresProtocol();
            surface.Feedbacks[0].Measures.RemoveAt(1);
            surface.Feedbacks[0].Weights.RemoveAt(1);
            // The protocol's XML text is produced by saving it to a temp file and reading the file
            // back.
            new XmlNFBProtocolService().SaveFile(surface, xmlPath);
            var xml = File.ReadAllText(xmlPath);
            File.Delete(xmlPath);

            using (var stream = new AlphaStream(desc =>
            {
                // The describe callback runs on the outlet info before the outlet is made. It adds
                // the element named by LslStreamProtocol.DescElementName with file_name and xml
                // children.
                var element = desc.append_child(LslStreamProtocol.DescElementName);
                element.append_child_value("file_name", "Measures.prt");
                element.append_child_value("xml", xml);
            }))
            {
                var service = LiveService(stream);
                int loadedEvents = 0;
                // Counts the loaded events, and exactly one must fire.
                service.NFBProtocolLoadedEvent += (_, _) => loadedEvents++;
                var result = service.LoadProtocolFromSelectedStream();
                Assert.True(result.IsSuccessful, result.Information);
                // The returned protocol is the same object the service holds, not a copy.
                Assert.Same(result.Data, service.StreamProtocol);
                Assert.Equal(stream.Info.Name, service.StreamProtocol.StreamName);
                // Both remaining measures use Cz, and the channel list holds it once.
                Assert.Equal(new List<string> { "Cz" }, service.StreamProtocol.GetChannelList());
                Assert.Equal("Measures", service.GetNFBProtocol().Name);
                // The loaded file name is the one carried in the stream, not a local path.
                Assert.Equal("Measures.prt", service.GetLoadedProtocolFile());
                Assert.Equal(1, loadedEvents);
                // Releasing drops the held protocol back to null.
                service.ReleaseStreamProtocol();
                Assert.Null(service.StreamProtocol);
            }

            using (var stream = new AlphaStream(desc =>
            {
                var element = desc.append_child(LslStreamProtocol.DescElementName);
                element.append_child_value("file_name", "Broken.prt");
                // The XML is cut off, so it cannot be parsed.
                element.append_child_value("xml", "<NFBProtocol><Feedbacks>");
            }))
            {
                var service = LiveService(stream);
                var result = service.LoadProtocolFromSelectedStream();
                Assert.False(result.IsSuccessful);
                // The result fails, but its Data still carries the file name, so the error can
                // name the file. The service keeps no protocol.
                Assert.Equal("Broken.prt", result.Data.FileName);
                Assert.Null(service.StreamProtocol);
                Assert.Null(service.GetNFBProtocol());
            }

            // A stream with no protocol element is not an error: the result succeeds with null
            // Data.
            using (var stream = new AlphaStream())
            {
                var result = LiveService(stream).LoadProtocolFromSelectedStream();
                Assert.True(result.IsSuccessful);
                Assert.Null(result.Data);
            }
        }

        [Fact]
        public void WithoutTheMatlabCalculationAPacProtocolEndsItsBaselineInARecordingError()
        {
            // The session folder is program-wide static state, set up here and deleted in finally.
            FeedbackAppResourcesController.InitializeSessionFolder(SessionMode.NewSession);
            var sessionFolder = FeedbackAppResourcesController.CurrentSessionFolder;
            using var stream = new AlphaStream();
            var service = LiveService(stream);
            // Events arrive on service threads, and the blocking collection hands their states to
            // WaitForState in order.
            var states = new BlockingCollection<NFBState>();
            var error = new ManualResetEventSlim();
            service.NewStateArrivedEvent += (_, e) => states.Add(e.NewState);
            service.RecordingErrorEvent += (_, _) => error.Set();
            var protocol = new NFBProtocol
            {
                Name = "PAC",
                Feedbacks = new List<FeedbackPackage>
                {
                    new FeedbackPackage { Name = "PAC", Weights = new List<double> { 1 }, Measures = new List<MeasureBase> { MeasuresProtocol().Feedbacks[0].Measures[1] } }
                }
            };
            try
            {
                service.InitializeControl();
                WaitForState(states, NFBState.ReadyForBaseline, 15000);
                // Starting the baseline succeeds. The failure only comes when the recording is
                // processed, within the 20 s wait.
                Assert.True(service.StartBaseline(new NFBSettings { BaselineRecordingLengthSec = 2, NFBProtocol = protocol }));
                Assert.True(error.Wait(20000), "no recording error");
                // After the error the state stays at BaselineAnalysis rather than moving on.
                Assert.Equal(NFBState.BaselineAnalysis, service.GetCurrentNFBState());
            }
            finally
            {
                // The controller is disposed before the folder it writes into is deleted.
                service.DisposeNFBController();
                Directory.Delete(sessionFolder, true);
            }
        }

        /// <summary>
        /// The measure window's Info button starts the page that each measure view model names from
        /// the working folder, the program's own (App sets it), with no guard: each page ships there.
        /// </summary>
        [Fact]
        public void EachMeasureViewModelsInformationPageShipsBesideTheProgram()
        {
            // The measure window's templates.
            var measures = new[]
            {
                typeof(SurfaceBandPowerSelectionViewModel), typeof(SurfacePowerRatioBandSelectionViewModel),
                typeof(SurfaceCoherenceMeasureViewModel), typeof(SurfaceSlowActivityViewModel),
                typeof(SourceBandPowerSelectionViewModel), typeof(SourcePowerRatioBandSelectionViewModel),
                typeof(SourceCoherenceMeasureViewModel), typeof(SourceSlowActivityViewModel), typeof(PACMeasureViewModel)
            };
            // Each view model is created without running any constructor, so only the InfoPath
            // getter's own code runs.
            foreach (var type in measures)
            {
                var page = ((MeasureBaseViewModel)RuntimeHelpers.GetUninitializedObject(type)).InfoPath;
                // The page path is relative to the program's base directory, and it is given as
                // the failure message.
                Assert.True(File.Exists(Path.Combine(AppContext.BaseDirectory, page)), page);
            }
        }
    }
}

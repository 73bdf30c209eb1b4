/*
 * Generates each report type into a temporary folder, reads the Word output back with the Open XML
 * SDK and checks its headings, tables, image count and text. NewReport supplies the report object
 * for these tests, with its settings coming from a DispatchProxy store that records property
 * values and counts template resets. Read flattens a document into heading texts, flat per-table
 * cell lists, an embedded-image count and the body text. InOrder then checks the headings as a
 * subsequence, so repeated section names must appear again in order. Two further tests cover the
 * template check with scripted dialog answers and the insertion of Markdown and HTML into a
 * document.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using DocumentFormat.OpenXml.Packaging;
using Nordenix.Common.Cloud;
using Nordenix.Common.Cloud.Dtos;
using Nordenix.Common.Cloud.Consts;
using Nordenix.Common.Scenarios.Interfaces;
using Nordenix.PowerReportSfNet5;
using Nordenix.PowerReportSfNet5.Helpers;
using Nordenix.Report;
using Syncfusion.DocIO;
using Syncfusion.DocIO.DLS;
using Program.Tests.Licence;
using Xunit;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.CoreUtils.Enums;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Program.Tests.Reports
{
    /// <summary>025's reports: the Word files they write, read back, and their PDF.</summary>
    public class PowerReportTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own folder; every PNG
        /// and docx a test writes goes here unless another folder is given.
        /// </summary>
        private readonly string _folder = Directory.CreateTempSubdirectory("powerreport").FullName;

        /// <summary>
        /// Recursive delete, so the folder's outputs and subfolders go with it.
        /// </summary>
        public void Dispose() => Directory.Delete(_folder, true);

        /// <summary>The settings store of the programs: properties hold what is set, a template reset is counted.</summary>
        public class SettingsStore : DispatchProxy
        {
            /// <summary>
            /// Keys are property names with the "get_"/"set_" prefix removed, so setting
            /// ReportTemplatePath stores under "ReportTemplatePath" and a later get returns it.
            /// </summary>
            public readonly Dictionary<string, object> Values = new();
            public int TemplateResets;

            /// <summary>
            /// Every interface member call arrives here and is told apart by method name only. A
            /// member that is neither reset, setter nor a getter with a stored value returns the
            /// default of its return type: zero or false for value types, null otherwise, so
            /// UseReportTemplate reads false until a test sets it.
            /// </summary>
            protected override object Invoke(MethodInfo method, object[] args)
            {
                // The reset is only counted, which lets the template test check that it happens
                // only after the user answers OK.
                if (method.Name == nameof(IBaseSettingsService.ResetTemplatesToDefault)) { TemplateResets++; return null; }
                // method.Name[4..] drops the four-character "set_" prefix; the first argument is
                // the assigned value.
                if (method.Name.StartsWith("set_")) { Values[method.Name[4..]] = args[0]; return null; }
                if (method.Name.StartsWith("get_") && Values.TryGetValue(method.Name[4..], out var value)) return value;
                return method.ReturnType.IsValueType ? Activator.CreateInstance(method.ReturnType) : null;
            }
        }

        /// <summary>
        /// The created proxy is a SettingsStore instance, so a test can cast it back to read Values
        /// and TemplateResets.
        /// </summary>
        private static IBaseSettingsService Settings() => DispatchProxy.Create<IBaseSettingsService, SettingsStore>();

        /// <summary>
        /// The constructor first builds the z-score palette from WPF colours, whose runtime (PresentationCore) this
        /// machine lacks; the report is made without it and given its settings as the constructor does. The palette
        /// only colours z-score tables, which these reports leave out.
        /// </summary>
        private static PowerReportSf NewReport(IBaseSettingsService settings)
        {
            // GetUninitializedObject allocates the object without running any constructor, leaving
            // every field at its default.
            var report = (PowerReportSf)RuntimeHelpers.GetUninitializedObject(typeof(PowerReportSf));
            var constructor = typeof(PowerReportSf).GetConstructor(new[] { typeof(IBaseSettingsService) });
            // Invoking the constructor on the existing instance runs its body on that object;
            // reflection wraps the thrown exception in TargetInvocationException, and
            // Assert.Throws fails the test if nothing is thrown.
            var error = Assert.Throws<TargetInvocationException>(() => constructor.Invoke(report, new object[] { settings }));
            // Checking the message makes the test fail if the constructor fails for any other
            // reason.
            Assert.Contains("PresentationCore", error.InnerException.Message);
            // The private field is looked up by name; if it were renamed GetField would return
            // null and this line would throw.
            typeof(PowerReportSf).GetField("_settingsService", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(report, settings);
            return report;
        }

        /// <summary>
        /// Writes the PNG bytes from EegReportPipelineTests.PngBase64 to the named file and returns
        /// its full path; every image in these tests has the same content.
        /// </summary>
        private string Png(string name, string folder = null)
        {
            var path = Path.Combine(folder ?? _folder, name);
            // Creates subfolders such as "maps" on first use; CreateDirectory does nothing when
            // the folder already exists.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, Convert.FromBase64String(EegReportPipelineTests.PngBase64));
            return path;
        }

        private static RecordingDetails Patient(string condition) => new RecordingDetails
        {
            PatientFirstName = "Jane", PatientLastName = "Roe", PatientID = 7, DOB = new DateTime(1980, 5, 1), Gender = "Female",
            Handedness = "Right", Ethnicity = "Unknown", Condition = condition, ChannelCount = 19, SamplingRate = 250
        };

        /// <summary>
        /// Headings in document order, each top-level table as one flat list of cell texts read row
        /// by row, the count of embedded images and the whole body text.
        /// </summary>
        private record Docx(List<string> Headings, List<List<string>> Tables, int Images, string Text);

        private static Docx Read(string path)
        {
            using var doc = WordprocessingDocument.Open(path, false);
            var main = doc.MainDocumentPart;
            var body = main.Document.Body;
            // A paragraph counts as a heading when its style id starts with "Heading"; for an
            // unstyled paragraph the null-conditional chain yields null, and "== true" rejects it.
            var headings = body.Descendants<W.Paragraph>()
                .Where(p => p.ParagraphProperties?.ParagraphStyleId?.Val?.Value?.StartsWith("Heading") == true)
                .Select(p => p.InnerText).ToList();
            // Rows are flattened, so a table of four rows and three columns becomes twelve
            // strings, which is the shape the SequenceEqual assertions expect.
            var tables = body.Elements<W.Table>().Select(t => t.Descendants<W.TableCell>().Select(c => c.InnerText).ToList()).ToList();
            // Each Blip whose relationship id resolves to an ImagePart is counted, so an image
            // placed twice counts twice.
            var images = body.Descendants<DocumentFormat.OpenXml.Drawing.Blip>().Count(b => main.GetPartById(b.Embed.Value) is ImagePart);
            return new Docx(headings, tables, images, body.InnerText);
        }

        /// <summary>
        /// Each search starts just after the previous match, so a repeated heading must occur again
        /// further on. For example, with headings [A, B, A] and expected [A, A], the first A is
        /// found at 0 and the second at 2.
        /// </summary>
        private static void InOrder(List<string> headings, params string[] expected)
        {
            int at = -1;
            foreach (var heading in expected)
            {
                int next = headings.IndexOf(heading, at + 1);
                // IndexOf returns -1 when the heading is absent, and -1 is never greater than at,
                // which is -1 or more.
                Assert.True(next > at, $"'{heading}' missing or out of order in: {string.Join(" | ", headings)}");
                at = next;
            }
        }

        [Fact]
        public void MultiRecordingReportHoldsEachConditionsHeadMapsAndSpectrums()
        {
            var maps = Path.Combine(_folder, "maps");
            // Both conditions get identical images and analysis info; only the condition name
            // differs.
            ReportSettings Condition(string condition) => new ReportSettings
            {
                ReportTitle = "QEEG Report",
                AnalysisInfo = new AnalysisInformation { PowerAnalysisType = "Absolute", AnalysisTimeSpan = TimeSpan.FromMinutes(3), Montage = "Linked Ears", ChannelViewType = "19 Channels" },
                RecordingInfo = Patient(condition),
                HeadMaps = new List<MultiImageInformation>
                {
                    new MultiImageInformation { Title = "Absolute Power", FolderName = maps, FileNames = new List<string> { Path.GetFileName(Png("delta.png", maps)), Path.GetFileName(Png("theta.png", maps)), Path.GetFileName(Png("alpha.png", maps)) } }
                },
                AbsolutePowerSpectrumImagesStacked = new SpectrumImageInformation { FolderName = maps, FileNames = new List<string> { "delta.png" }, PeakFrequencies = new List<double[]> { new double[20] } },
                AbsolutePowerSpectrumImagesCombined = new SpectrumImageInformation { FolderName = maps, FileNames = new List<string> { "alpha.png" } }
            };
            var output = Path.Combine(_folder, "multi.docx");

            // Each condition adds one value column to the shared tables, which is why every value
            // appears twice in the expected cells.
            NewReport(Settings()).GenerateMultiRecordingReport(output, new List<ReportSettings> { Condition("Eyes Closed"), Condition("Eyes Open") });

            var docx = Read(output);
            InOrder(docx.Headings, "Analysis Information", "Patient and Recording Information", "General Information", "Results", "Eyes Closed",
                "Eyes Open", "Conclusions", "Absolute Power", "Eyes Closed", "Eyes Open", "Power Spectrums - Stacked", "Power Spectrums - Combined");
            // Flattened rows: a label followed by one cell for each condition.
            Assert.Contains(docx.Tables, t => t.SequenceEqual(new[] { "Analysis Type", "Absolute", "Absolute", "Analysis Time Length", "00:03:00", "00:03:00",
                "Montage", "Linked Ears", "Linked Ears", "Selected View", "19 Channels", "19 Channels" }));
            Assert.Contains(docx.Tables, t => t.Take(3).SequenceEqual(new[] { "Patient Name", "Jane Roe", "Jane Roe" }));
            // the 10-20 figure, three head maps and a stacked and a combined spectrum for each condition
            Assert.Equal(1 + 2 * 3 + 2 + 2, docx.Images);
            // The conditions are joined with ", " in the order they were passed.
            Assert.Contains("The conditions are Eyes Closed, Eyes Open.", docx.Text);
        }

        [Fact]
        public void ComparisonReportShowsThePercentageChangeOfEachSiteAndBand()
        {
            var spectra = Path.Combine(_folder, "spectra");
            var settings = new ComparisonReportSettings
            {
                ReportTitle = "Pre/Post Comparison",
                RecordingInfoList = new List<RecordingDetails> { Patient("Pre"), Patient("Post") },
                ChannelSpectrums = new MultiImageInformation { Title = "Channel Spectrum Comparisons", FolderName = spectra, FileNames = new List<string> { Path.GetFileName(Png("Fp1.png", spectra)), Path.GetFileName(Png("Fp2.png", spectra)) } },
                HeadMaps = new MultiImageTagInformation { FolderName = spectra, FileNames = new List<string> { "Fp1.png" }, Tags = new List<string> { "Alpha" } },
                PercentageChangeImagesPath = new List<string> { Png("change.png") },
                ZScoreAvailabilityMsg = "Z-Scores are not available for this montage.",
                Tabulars = new List<ReportTabularInformation>
                {
                    new ReportDifferenceTabularInformation
                    {
                        // TableData holds one array per column (Delta 2.0, Alpha 4.0), each with
                        // one value per row label. PostTablesData holds one such list per post
                        // recording; here there is a single post recording with 3.0 in both
                        // columns.
                        Title = "Band Power Percentage Changes", TopLeftText = "Site/ Band", RowLabels = new List<string> { "Fp1" }, ColumnNames = new List<string> { "Delta", "Alpha" },
                        TableData = new List<double[]> { new[] { 2.0 }, new[] { 4.0 } },
                        PostTablesData = new List<List<double[]>> { new List<double[]> { new[] { 3.0 }, new[] { 3.0 } } }
                    }
                }
            };
            var output = Path.Combine(_folder, "comparison.docx");

            NewReport(Settings()).GenerateComparisonReport(output, settings);

            var docx = Read(output);
            // "Band Power Percentage Changes" is expected twice: first as its own section, then
            // again under "Data Tables".
            InOrder(docx.Headings, "Patient and Recording Information", "Channel Spectrums", "Head Maps", "Band Power Percentage Changes",
                "Band Power Z-Score Changes", "Data Tables", "Band Power Percentage Changes");
            Assert.Contains("Z-Scores are not available for this montage.", docx.Text);
            // pre value, post value, then the change from pre to the last post: +50 % for Delta, -25 % for Alpha
            var changes = Assert.Single(docx.Tables, t => t.Contains("Site/ Band"));
            // The expected percentages come from ToString("P0") in the running culture rather than
            // being written out, so the comparison holds under any culture. The empty cells sit
            // between the pre, post and change groups.
            Assert.Equal(new[] { "Site/ Band", "Delta", "Alpha", "Fp1", "2.00", "4.00", "", "3.00", "3.00", "", 0.5.ToString("P0"), (-0.25).ToString("P0") }, changes);
            // Two channel spectrums, one head map and one percentage-change image.
            Assert.Equal(2 + 1 + 1, docx.Images);
        }

        [Fact]
        public async Task AIReportWritesEachIncludedPartUnderItsHeading()
        {
            var features = Path.Combine(_folder, "AllFeatures.csv");
            // The header has thirteen columns. Only the first data row has FeatureType HRV, so the
            // second row must stay out of the HRV table.
            File.WriteAllLines(features, new[]
            {
                "FeatureName,Unit,Value,Task,FeatureType,Band,Network,Percentile,DistanceToMedian,a,b,c,Description",
                "SDNNEC,ms,41.234,EC,HRV,,,35,45,,,,Total variability",
                "AlphaPowerEC,uV2,9,EC,Power,Alpha,O1,50,0,,,,Not an HRV feature"
            });
            // Conclusion carries Markdown bold, and the recommendation carries bold inside an html
            // code fence. The assertions below require the text to survive without the fence or
            // the asterisks.
            var settings = new AISingleReportSettings
            {
                ReportTitle = "AI Report",
                RecordingInfo = Patient("Eyes Closed"),
                PatientAgeAtRecording = 45,
                DiagnosticInformation = new DiagnosticInformationDto { ClinicalObservations = "Poor sleep" },
                Conclusion = "Alpha is **within norms**.",
                IncludeEcResult = true,
                EcReportSettings = new ReportSettings(),
                EcCombinedSpectrumImagePath = Png("ec-combined.png"),
                ECHRVExists = true,
                ECHRVImagePath = Png("ec-hrv.png"),
                AllFeaturesCsvPath = features,
                OverallProtocolRecommendations = new NFAISummary { NFBRecommendation = new NFBRecommendationResult { RecommendationHtml = "```html\nTrain **alpha** up at Pz.\n```" } }
            };
            var output = Path.Combine(_folder, "ai.docx");

            await NewReport(Settings()).GenerateAIReport(output, settings);

            var docx = Read(output);
            InOrder(docx.Headings, "Disclaimer", "Patient Information", "Recording Information", "Results", "Conclusion",
                "Protocol Recommendations Using Overall Picture", "Neurofeedback", "Eyes Closed", "Eyes Closed Absolute Power Combined Spectrum", "HRV", "References");
            Assert.Contains("within norms", docx.Text);
            Assert.Contains("Train alpha up at Pz.", docx.Text);
            Assert.DoesNotContain("```", docx.Text);
            // The patient table starts with the name and ID pairs, and it must also include the
            // clinical observations.
            Assert.Contains(docx.Tables, t => t.Take(4).SequenceEqual(new[] { "Patient Name", "Jane Roe", "Patient ID", "7" }) && t.Contains("Poor sleep"));
            // the HRV table holds the HRV features of the CSV only, its value to two decimals
            var hrv = Assert.Single(docx.Tables, t => t.Contains("SDNNEC"));
            // Skip(6) drops the six header cells of the HRV table.
            Assert.Equal(new[] { "SDNNEC", "ms", "41.23", "35", "45", "Total variability" }, hrv.Skip(6));
            // The eyes-closed combined spectrum and the HRV plot.
            Assert.Equal(2, docx.Images);
        }

        [Fact]
        public async Task AIComparisonReportLaysOutTheAssessmentsAndEachProfile()
        {
            // The generator is handed this folder and looks up the plots and comparison folders
            // inside it by fixed names.
            var working = Directory.CreateDirectory(Path.Combine(_folder, "work")).FullName;
            var profiles = Path.Combine(working, CommonCloudConsts.AIProfilesFolderName);
            // The files hold PNG bytes despite the .tiff names.
            Png("AllProfiles.tiff", profiles);
            // Named after the enum value, matching the summary's NFProfileAssistantType.
            Png(NFProfileAssistantType.ADHD + ".tiff", profiles);
            Png("FOOFFeaturesPlot.tiff", working);
            // eyes open was recorded, but only an eyes-closed comparison folder is there: no Eyes Open part
            Directory.CreateDirectory(Path.Combine(working, CommonCloudConsts.ECComparisonFolderName));
            var settings = new AIComparisonReportSettings
            {
                ReportTitle = "AI Comparison",
                RecordingInfo = Patient("Eyes Closed"),
                DiagnosticInformation = new DiagnosticInformationDto { ClinicalObservations = "Follow-up" },
                AssessmentCount = 2,
                AssessmentDates = new List<DateTime> { new DateTime(2026, 1, 10), new DateTime(2026, 3, 11) },
                EOSelected = true,
                NFAISummaries = new List<NFAISummary>
                {
                    new NFAISummary { NFProfileAssistantType = NFProfileAssistantType.ADHD, SummaryText = "Attention improved.", ComparisonScores = new List<double?> { 62, 41 } }
                }
            };
            var output = Path.Combine(_folder, "ai-comparison.docx");

            await NewReport(Settings()).GenerateAIComparisonReport(output, working, settings);

            var docx = Read(output);
            InOrder(docx.Headings, "Disclaimer", "Patient Information", "Recording Information", "Assessment Timeline", "Summary", "Profiles",
                "Results", "Detailed Analysis", "Clinical Profiles", "ADHD", "References");
            // The first assessment has a dash for days since previous; the second shows the 60
            // days between the two assessment dates.
            Assert.Contains(docx.Tables, t => t.SequenceEqual(new[] { "Assessment", "Date", "Days Since Previous", "1", "2026-01-10", "—", "2", "2026-03-11", "60" }));
            // Scores are shown as whole numbers, followed by the profile's nominal range.
            Assert.Contains(docx.Tables, t => t.SequenceEqual(new[] { "Profile", "Assessment - 1", "Assessment - 2", "Nominal Range", "ADHD", "62", "41", "< 50" }));
            // Eyes Open is still listed as used because EOSelected is set, although it gets no
            // section heading.
            Assert.Contains(docx.Tables, t => t.Take(2).SequenceEqual(new[] { "Recordings Used", "Eyes Open" }));
            Assert.DoesNotContain("Eyes Open", docx.Headings);
            Assert.Contains("Attention improved.", docx.Text);
            // the drawn timeline, the aperiodic plot under Summary and again under Detailed Analysis, the all-profiles
            // plot and the ADHD plot
            Assert.Equal(5, docx.Images);
        }

        [Fact]
        public async Task TemplateCheckAcceptsAWordTemplateAndOffersAResetForAnyOther()
        {
            var settings = Settings();
            var store = (SettingsStore)(object)settings;
            // Every dialog is answered with Cancel until Answer is changed; Shown collects the
            // messages displayed.
            var user = new AnsweringMessageBox(CustomDialogResults.Cancel);
            var good = Path.Combine(_folder, "template.docx");
            var document = new WordDocument();
            document.AddSection().AddParagraph().AppendText("Clinic letterhead");
            // A real Word document, so the check can open it.
            document.Save(good, FormatType.Docx);
            var bad = Path.Combine(_folder, "template-bad.docx");
            // Plain text under a .docx name, so opening it as a template fails.
            File.WriteAllText(bad, "not a Word document");

            // no template in use: nothing is opened
            settings.ReportTemplatePath = Path.Combine(_folder, "missing.docx");
            // UseReportTemplate still reads false from the proxy, so the missing path is accepted
            // without being opened.
            Assert.True(NFReportHelper.CheckTemplateCompatibility(settings, user).IsSuccessful);

            settings.UseReportTemplate = true;
            settings.ReportTemplatePath = good;
            Assert.True(NFReportHelper.CheckTemplateCompatibility(settings, user).IsSuccessful);
            // A template that opens raises no dialog.
            Assert.Empty(user.Shown);

            settings.ReportTemplatePath = bad;
            // A refused template with a Cancel answer fails, and no reset happens.
            Assert.False(NFReportHelper.CheckTemplateCompatibility(settings, user).IsSuccessful);
            Assert.Equal(0, store.TemplateResets);
            // the comparison report stops at a refused template and writes nothing
            var report = Path.Combine(_folder, "comparison.docx");
            // This call shows the second failure dialog, again answered with Cancel.
            await new NFReportHelper(report, settings, user).GenerateComparisonReport(new ComparisonReportOptions());
            Assert.False(File.Exists(report));
            Assert.Equal(0, store.TemplateResets);

            user.Answer = CustomDialogResults.OK;
            // After an OK answer the templates are reset once and the check passes.
            Assert.True(NFReportHelper.CheckTemplateCompatibility(settings, user).IsSuccessful);
            Assert.Equal(1, store.TemplateResets);
            // Three dialogs in all: the Cancel check, the comparison report, and the OK check.
            Assert.Equal(3, user.Shown.Count);
            Assert.All(user.Shown, m => Assert.StartsWith("The template file could not be opened.", m));
        }

        [Fact]
        public async Task MarkdownAndHtmlGoIntoTheLastSectionAsWordContent()
        {
            var document = new WordDocument();
            // The existing paragraph shows that insertion appends after the current content rather
            // than replacing it.
            document.AddSection().AddParagraph().AppendText("Before");

            // the AI's Markdown headings become bold lines; its HTML keeps its headings, and a table's rows become lines
            await document.InsertMarkdownIntoDocument("```markdown\n## Findings\n\nAlpha is **slow**.\n\n- Theta high\n- Beta low\n```");
            await document.InsertHtmlIntoDocument("<h2>Plan</h2><p>Train <strong>alpha</strong> up</p><table><tr><td><strong>Pz</strong></td><td>Alpha up</td></tr></table>");
            // Whitespace-only HTML adds no non-empty paragraph, as the expected list shows by
            // ending at the table line.
            await document.InsertHtmlIntoDocument("   ");
            var output = Path.Combine(_folder, "inserted.docx");
            document.Save(output, FormatType.Docx);

            using var read = WordprocessingDocument.Open(output, false);
            // Empty paragraphs are dropped, so blank lines from the conversion do not shift the
            // indices below.
            var paragraphs = read.MainDocumentPart.Document.Body.Elements<W.Paragraph>().Where(p => p.InnerText != "").ToList();
            Assert.Equal(new[] { "Before", "Findings", "Alpha is slow.", "Theta high", "Beta low", "Plan", "Train alpha up", "Pz | Alpha up" }, paragraphs.Select(p => p.InnerText));
            string Style(int i) => paragraphs[i].ParagraphProperties?.ParagraphStyleId?.Val?.Value;
            // Index 1 is the Markdown heading, which gets no paragraph style; index 5 is the HTML
            // h2, which keeps Heading2.
            Assert.Null(Style(1));
            Assert.Equal("Heading2", Style(5));
            // Index 3, "Theta high", is a list item and carries numbering properties.
            Assert.NotNull(paragraphs[3].ParagraphProperties.NumberingProperties);
            // Texts of the runs in paragraph i that have bold set.
            string[] Bold(int i) => paragraphs[i].Elements<W.Run>().Where(r => r.RunProperties?.Bold != null).Select(r => r.InnerText).ToArray();
            Assert.Equal(new[] { "Findings" }, Bold(1));
            Assert.Equal(new[] { "slow" }, Bold(2));
            Assert.Equal(new[] { "alpha" }, Bold(6));
            Assert.Equal(new[] { "Pz" }, Bold(7));
        }
    }
}

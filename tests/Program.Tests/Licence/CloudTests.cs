/*
 * Exercises the report helpers on data built inside the test. The profile process factory maps
 * assistant types to process classes. The credit calculator counts grouped profiles. The CSV
 * reader returns feature rows for the requested names from a temporary file. The sanitizer cuts
 * protocol XML out of fenced or chatty text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Nordenix.Common.Cloud;
using Nordenix.Common.Cloud.Dtos;
using Nordenix.Common.Cloud.Helpers;
using Xunit;
using Zalbezo.CoreUtils.Enums;

namespace Program.Tests.Licence
{
    /// <summary>
    /// 017's report helpers on input made here.
    /// </summary>
    public class CloudTests
    {
        [Fact]
        public void ProfileProcessesAreMadeForTheRequestedProfiles()
        {
            // A request built from a single type carries its Summary onto the new process.
            var single = ProfileProcessFactory.Create(new ProfileProcessRequestDto
            {
                NFProfileAssistantType = NFProfileAssistantType.Personality, Summary = "prior summary"
            });
            Assert.IsType<PersonalityProfileProcess>(single);
            Assert.Equal("prior summary", single.Summary);
            Assert.IsType<ComparisonTBIProfileProcess>(ProfileProcessFactory.ComparisonCreate(
                new ProfileProcessRequestDto { NFProfileAssistantType = NFProfileAssistantType.TBI }));
            // EEGBasedAge has no process, so Create throws NotSupportedException.
            Assert.Throws<NotSupportedException>(() => ProfileProcessFactory.Create(
                new ProfileProcessRequestDto { NFProfileAssistantType = NFProfileAssistantType.EEGBasedAge }));

            // Each selected flag gives one process, in the same order as the selected types.
            var profile = new EvaluateProfile { TBI = true, Mood = true, PTSD = true, Personality = true };
            var processes = ProfileProcessFactory.Create(profile);
            var types = ProfileProcessFactory.GetSelectedAssistantTypes(profile);
            // A count check first, so a missing process fails here rather than as an index error
            // in the loop.
            Assert.Equal(types.Count, processes.Count);
            for (var i = 0; i < types.Count; i++)
                Assert.Equal(types[i], processes[i].NFProfileAssistantType);
            // The flags are set as TBI, Mood, PTSD, Personality, yet the expected order is Mood,
            // PTSD, Personality, TBI. So the order comes from the factory, not from the
            // initializer.
            Assert.Equal(new[] { typeof(ComparisonMoodProfileProcess), typeof(ComparisonPTSDProfileProcess),
                    typeof(ComparisonPersonalityProfileProcess), typeof(ComparisonTBIProfileProcess) },
                ProfileProcessFactory.ComparisonCreate(profile).ConvertAll(p => p.GetType()));
        }

        [Fact]
        public void AIReportCreditsCountProfileGroupsAndOneForProtocols()
        {
            // An empty profile and a null profile both cost 1 credit.
            Assert.Equal(1, AIReportCreditsCalculator.Calculate(new EvaluateProfile(), false));
            Assert.Equal(1, AIReportCreditsCalculator.Calculate(null, false));
            // Mood with PTSD and Developmental with ADHD are one group each.
            var profile = new EvaluateProfile { Mood = true, PTSD = true, Developmental = true, ADHD = true, TBI = true };
            // The five flags make three groups: Mood with PTSD, Developmental with ADHD, and TBI
            // alone.
            Assert.Equal(3, AIReportCreditsCalculator.Calculate(profile, false));
            // The two further true arguments raise the count from 3 to 4, adding one credit, not
            // two.
            Assert.Equal(4, AIReportCreditsCalculator.Calculate(profile, false, true, true));
            Assert.Equal(7, AIReportCreditsCalculator.Calculate(EvaluateProfile.FactoryAll(), true));
        }

        [Fact]
        public void SessionFeaturesTableHoldsTheRequestedFeatureRows()
        {
            // A unique file name keeps runs from sharing a file; the finally block deletes it.
            var csv = Path.Combine(Path.GetTempPath(), "SessionFeatures-" + Guid.NewGuid().ToString("N") + ".csv");
            File.WriteAllLines(csv, new[]
            {
                "FeatureName,Unit,Value,Task,FeatureType,BandOrCondition,NetworkOrElectrode,Percentile,DistanceToMedian,a,b,c,Description",
                "AlphaPower,uV2,1234.5,EO,Power,Alpha,O1,91,1.8,,,,Posterior alpha",
                "AlphaPower,uV2,n/a,EC,Power,Alpha,O2,50,0",
                "ThetaBeta,ratio,0.1,EO,Ratio,Theta/Beta,Cz,12,-1.2",
                "AlphaPower,short,line",
            });
            try
            {
                // "alphapower" matches AlphaPower, so names match regardless of case. "Missing"
                // matches nothing, ThetaBeta is not requested, and the three-field AlphaPower line
                // yields no row. That leaves 2 rows.
                var rows = SessionFeaturesHelper.GetFeaturesTableFromCsv(csv, new List<string> { "alphapower", "Missing" });

                Assert.Equal(2, rows.Count);
                // 1234.5 comes back with two decimals; the non-numeric "n/a" below is kept as
                // written.
                Assert.Equal("1234.50", rows[0].Value);
                Assert.Equal("O1", rows[0].NetworkOrElectrode);
                Assert.Equal("Posterior alpha", rows[0].Description);
                Assert.Equal("n/a", rows[1].Value);
                // The second row ends before the Description column, so Description is empty, not
                // null.
                Assert.Equal(string.Empty, rows[1].Description);
                // A file that does not exist gives an empty list instead of an exception.
                Assert.Empty(SessionFeaturesHelper.GetFeaturesTableFromCsv(csv + ".missing", new List<string> { "AlphaPower" }));
            }
            finally
            {
                File.Delete(csv);
            }
        }

        [Fact]
        public void ProtocolXmlIsCutOutOfFencesAndProse()
        {
            // The leading BOM, an empty fence, the xml fence, the closing fences and the trailing
            // spaces are all stripped.
            Assert.Equal("<NFBProtocol><Name>A</Name></NFBProtocol>",
                ProtocolXmlSanitizer.Clean("\uFEFF```\n```xml\n<NFBProtocol><Name>A</Name></NFBProtocol>\n```\n```  "));
            // Prose both before and after the root element is dropped.
            Assert.Equal("<NFBProtocol />",
                ProtocolXmlSanitizer.Clean("Here is the protocol you asked for: <NFBProtocol /> Let me know if it helps."));
            // With no leading text, anything after the element's end is still cut.
            Assert.Equal("<a/>", ProtocolXmlSanitizer.Clean("<a/> trailing note"));
        }
    }
}

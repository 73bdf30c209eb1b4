/*
 * Records the timing and outcome of one ERP trial and exports lists of trials to text or CSV.
 * ReactionSpeed derives a response latency from StimTime and ResponseTime, and both writers call
 * it for each row, so the exported value follows the rule in that property. The text writer
 * separates columns with tabs and leaves number formatting to the current culture. ERPTaskMetaData
 * wraps a list of trials, and GenerateMockModalityList supplies fixed sample trials.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Serialization;

namespace Nordenix.Common.CascadeProcessing.ERP
{
    public class ERPModalityInfo
    {
        public bool IsStimVisual { get; set; }
        public double WarningTime { get; set; }
        public double StimTime { get; set; }
        public double ResponseTime { get; set; }
        public ERPModalityResult Result { get; set; }
        /// <summary>
        /// Defaults to false, which matters for ReactionSpeed: an unset Go makes every Correct
        /// trial report 0.
        /// </summary>
        public bool Go { get; set; }

        /// <summary>
        /// Kept out of XML so only the stored times are serialized; the value is recomputed from
        /// them on every read.
        /// </summary>
        [XmlIgnore]
        public double ReactionSpeed
        {
            get
            {
                // A missed trial has no response to measure, so 0 is returned whatever
                // ResponseTime holds; StimTime 158 with ResponseTime 0 gives 0 rather than -158.
                if (Result == ERPModalityResult.Missed)
                    return 0;

                // A correct No-Go trial is a withheld response, so it also reports 0; only Go
                // trials and False results reach the subtraction.
                if (!Go && Result == ERPModalityResult.Correct)
                    return 0;

                // Plain difference in the unit of the two times: StimTime 434 and ResponseTime 987
                // give 553.
                return ResponseTime - StimTime;
            }
        }

        /// <summary>
        /// new StreamWriter overwrites a file already at the path; an empty list leaves only the
        /// header line.
        /// </summary>
        public static void WriteModalities2TxtFile(List<ERPModalityInfo> modalities, string filefullpath)
        {
            using (var wr = new StreamWriter(filefullpath))
            {
                wr.WriteLine("Wait Time(s)\tStimulus Time(s)\tResponse Time(s)\tReaction Speed(s)\tGo?\tResult");
                foreach (var m in modalities)
                {
                    // Times get two decimals and the reaction speed three, so 553 becomes
                    // "553.000"; Go and Result are appended as their ToString text.
                    var line = string.Format("{0:0.00}\t{1:0.00}\t{2:0.00}\t{3:0.000}\t",
                        m.WarningTime, m.StimTime, m.ResponseTime, m.ReactionSpeed) + m.Go + "\t" + m.Result;
                    wr.WriteLine(line);
                }
            }
        }

        /// <summary>
        /// Same columns in the same order as the text export, comma separated; an existing file is
        /// overwritten.
        /// </summary>
        public static void WriteModalities2CsvFile(List<ERPModalityInfo> modalities, string fileFullPath)
        {
            using (var wr = new StreamWriter(fileFullPath))
            {
                wr.WriteLine("Wait Time(s),Stimulus Time(s),Response Time(s),Reaction Speed(s),Go?,Result");
                foreach (var erpModalityInfo in modalities)
                {
                    // The numeric and Go columns are formatted with the invariant culture, so the
                    // decimal separator never clashes with the CSV column separator.
                    wr.Write(string.Format(CultureInfo.InvariantCulture, "{0:0.00},",erpModalityInfo.WarningTime));
                    wr.Write(string.Format(CultureInfo.InvariantCulture, "{0:0.00},",erpModalityInfo.StimTime));
                    wr.Write(string.Format(CultureInfo.InvariantCulture, "{0:0.00},",erpModalityInfo.ResponseTime));
                    wr.Write(string.Format(CultureInfo.InvariantCulture, "{0:0.000},",erpModalityInfo.ReactionSpeed));
                    wr.Write(erpModalityInfo.Go.ToString(CultureInfo.InvariantCulture) + ",");
                    // Writes the enum member name and ends the row.
                    wr.WriteLine(string.Format("{0}",erpModalityInfo.Result));
                }
            }
        }

        
    
        /// <summary>
        /// No entry sets Go or WarningTime, so Go stays false and ReactionSpeed gives 0 for the
        /// Correct and Missed rows and a difference only for the two False rows, e.g. 987 - 434 =
        /// 553 and 1087 - 434 = 653.
        /// </summary>
        public static List<ERPModalityInfo> GenerateMockModalityList()
        {
            return new List<ERPModalityInfo>()
            {
                new ERPModalityInfo()
                {
                    StimTime = 234,
                    ResponseTime = 457,
                    Result = ERPModalityResult.Correct
                },
                new ERPModalityInfo()
                {
                    StimTime = 756,
                    ResponseTime = 2345,
                    Result = ERPModalityResult.Correct
                },
                new ERPModalityInfo()
                {
                    StimTime = 434,
                    ResponseTime = 987,
                    Result = ERPModalityResult.False
                },
                new ERPModalityInfo()
                {
                    StimTime = 158,
                    ResponseTime = 0,
                    Result = ERPModalityResult.Missed
                },
                new ERPModalityInfo()
                {
                    StimTime = 2334,
                    ResponseTime = 3457,
                    Result = ERPModalityResult.Correct
                },
                new ERPModalityInfo()
                {
                    StimTime = 356,
                    ResponseTime = 1345,
                    Result = ERPModalityResult.Correct
                },
                new ERPModalityInfo()
                {
                    StimTime = 434,
                    ResponseTime = 1087,
                    Result = ERPModalityResult.False
                },
                new ERPModalityInfo()
                {
                    StimTime = 158,
                    ResponseTime = 0,
                    Result = ERPModalityResult.Missed
                },
                new ERPModalityInfo()
                {
                    StimTime = 34,
                    ResponseTime = 1657,
                    Result = ERPModalityResult.Correct
                },
                new ERPModalityInfo()
                {
                    StimTime = 356,
                    ResponseTime = 2345,
                    Result = ERPModalityResult.Correct
                },
                new ERPModalityInfo()
                {
                    StimTime = 34,
                    ResponseTime = 857,
                    Result = ERPModalityResult.Correct
                },
                new ERPModalityInfo()
                {
                    StimTime = 1345,
                    ResponseTime = 3256,
                    Result = ERPModalityResult.Correct
                }
            };
        }
    }

    /// <summary>
    /// Groups the trial results of one task; ReactionSpeed is left out of its XML form by
    /// XmlIgnore.
    /// </summary>
    public class ERPTaskMetaData
    {
        public List<ERPModalityInfo> ModalityResults { get; set; }
    }

    
}

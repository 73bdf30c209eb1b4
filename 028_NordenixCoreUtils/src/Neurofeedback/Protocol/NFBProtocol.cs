using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Zalbezo.Common.DataTypes.Results;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Lsl;
using Zalbezo.CoreUtils.Lsl.MetaData;
using Zalbezo.CoreUtils.Recording;
using Nordenix.CoreUtils.Lsl.MetaData;
using Newtonsoft.Json;

namespace Nordenix.CoreUtils.Neurofeedback.Protocol
{

    /// <summary>
    /// Defines the main protocol of the NFB.
    /// The NFB connects to the defined EEG device/file using the selected device profile; reads
    /// EEG data in progressive chunks using the Circular Buffer Size and Update Time paremeters.
    /// Each chunk is subjected to the defined Feedback Packages.
    /// Each Feedback Package generates certain Feedback Values using the Measures defined in it.
    /// The generated feedback values along with the feedback roles are used to calculate an overall Feedback Value.
    /// Each feedback package has a priority value, used to weight its feedback value against others.
    /// The overall Feedback Value is fed back to the scene where each feedback object is driven accordingly
    /// </summary>
    [Serializable]
    public class NFBProtocol : ProtocolElementBase
    {

        /// <summary>
        /// List of Feedback Packages in the protocol. These are defined in <see href="FeedbackPackage.cs"/>
        /// </summary>
        public List<FeedbackPackage> Feedbacks { get; set; }

        /// <summary>
        /// Protocol counts as source-based when any one package is; the getter throws if Feedbacks
        /// is null.
        /// </summary>
        [JsonIgnore]
        public bool IsSourceProtocol
        {
            get
            {
                return Feedbacks.Exists(f => f.IsSourceFeedback);
            }
        }

        /// <summary>
        /// This member function checks that each of the measures in given feedback packages are computable with given parameters.
        /// This is checked preemptively, before the users initiates the feedback training.
        /// </summary>
        public Result IsAvailable(int sRate, List<string> inputChannelNames)
        {
            // Stops at the first package that fails, so only one failure is reported per call,
            // prefixed with that package's name.
            foreach (FeedbackPackage package in Feedbacks)
            {
                Result subResult = package.IsAvailable(sRate, inputChannelNames);
                if (!subResult.IsSuccessful)
                {
                    subResult.Information = "Feedback Package Name: " + package.Name + "," + subResult.Information;
                    return subResult;
                }
            }
            return new Result { IsSuccessful = true };
        }


        /// <summary>
        /// Returns a string containing a summary of all the protocol parameters that are protocol-wide.
        /// </summary>
        public string GetSummary()
        {
            StringBuilder sb = new StringBuilder();

            // Name is written once when it equals Description ignoring case, so the summary does
            // not repeat it.
            sb.AppendLine(Name.Equals(Description, StringComparison.OrdinalIgnoreCase) ? Name + "."
                : Name + ", " + Description + ".");

            for (int i = 0; i < Feedbacks.Count; i++)
            {
                FeedbackPackage package = Feedbacks[i];
                sb.AppendLine(package.Name.Equals(package.Description, StringComparison.InvariantCultureIgnoreCase)
                    ? $"Feedback {i + 1}: {package.Name}."
                    : $"Feedback {i + 1}: {package.Name}, {package.Description}.");

                sb.Append(package.GetSummary());
            }

            return sb.ToString();
        }

        /// <summary>
        /// Returns a string containing a summary of the protocol specific runtime parameters. For now this function is used
        /// for saving the baseline parameters in the session info xml.
        /// </summary>
        public string GetStatString(ProtocolRanges baselineStats)
        {
            int nFeedbacks = Feedbacks.Count;
            StringBuilder sb = new StringBuilder();

            // Assumes baselineStats holds one FeedbackRanges per package, in Feedbacks order, each
            // with one range per measure.
            for (int i = 0; i < nFeedbacks; i++)
            {
                FeedbackRanges feedbackRanges = baselineStats[i];
                FeedbackPackage fp = Feedbacks[i];

                for (int j = fp.Measures.Count, k = 0; k < j; k++)
                {
                    // Each measure gives "name:[min-max], " and a trailing ", " is left after the
                    // last entry.
                    sb.Append(fp.Measures[k].Name + ":[" + feedbackRanges[k].Min.ToString() + "-" + feedbackRanges[k].Max.ToString() + "], ");
                }
            }
            return sb.ToString();
        }
        /// <summary>
        /// Extracts the baseline minimum and maximum of each measure from the combined array.
        /// </summary>
        public ProtocolRanges ExtractBaselineRanges(double[,] arr)
        {
            // Row 0 of arr holds Min,Max pairs for every measure in package order, so it needs 2 *
            // NTotalMeasures columns; for packages of 2 and 1 measures, columns 0-3 are the first
            // package and 4-5 the second.
            int nPackages = Feedbacks.Count;
            ProtocolRanges ranges = new ProtocolRanges(nPackages);
            int index = 0;

            for (int i = 0; i < nPackages; i++)
            {
                int nMeasures = Feedbacks[i].Measures.Count;
                FeedbackRanges pRange = new FeedbackRanges(nMeasures);

                for (int j = 0; j < nMeasures; j++)
                {
                    var min = arr[0, index];
                    var max = arr[0, index + 1];

                    var mr = new MeasureRange()
                    {
                        Min = min,
                        Max = max
                    };

                    pRange.Add(mr);
                    index += 2;
                }
                ranges.Add(pRange);
            }

            return ranges;
        }

        /// <summary>
        /// Total number of measures in the protocol
        /// </summary>
        [JsonIgnore]
        public int NTotalMeasures
        {
            get
            {
                int n = 0;
                foreach (var fp in Feedbacks)
                {
                    n += fp.Measures.Count;
                }
                return n;
            }
        }

        /// <summary>
        /// Total channel count of the final LSL transmit protocol
        /// </summary>
        [JsonIgnore]
        public int NTotalLSLChannels
        {
            get
            {
                // Each measure streams Abs, AbsMin and AbsMax (3 channels); each package adds
                // Norm, NormRMin, NormRMax, Inst and Smooth (5). For 2 packages with 3 measures in
                // total this gives 3*3 + 2*5 = 19.
                return NTotalMeasures * 3 + Feedbacks.Count * 5;
            }
        }

        /// <summary>
        /// Returns the protocol band that can be changed at run-time. For now we allow only one of
        /// these protocol bands. In the future this might change accoding to the need.
        /// </summary>
        public ProtocolBand GetRuntimeParameters()
        {
            // Returns the band of the first slow activity measure in package order; any later one
            // is ignored, and null means the protocol has no runtime band.
            foreach (var fp in Feedbacks)
            {
                MeasureBase mb = fp.Measures
                    .Where(m => m is SlowActivityMeasureBase)
                    .FirstOrDefault();

                if (mb != null)
                {
                    return (mb as SlowActivityMeasureBase).Band;
                }
            }
            return null;
        }

        /// <summary>
        /// Get all the channels that are to be used in calculating the protocol items
        /// </summary>
        public List<string> GetUsedChannelNames()
        {
            // Duplicates are kept, so a site used by several measures appears once per use.
            var res = new List<string>();
            foreach (FeedbackPackage fc in Feedbacks)
            {
                foreach (MeasureBase mb in fc.Measures)
                {
                    // Any measure type without a case here, including source and PAC measures,
                    // throws ArgumentOutOfRangeException.
                    switch (mb.Type)
                    {
                        case MeasureType.SurfaceBandPower:
                            ((SurfaceBandPower)mb).Sites.ForEach(s => res.Add(s));
                            break;
                        case MeasureType.SurfacePowerRatio:
                            ((SurfacePowerRatio)mb).Sites.ForEach(s => res.Add(s));
                            break;
                        case MeasureType.SurfaceConnectivity:
                            ((SurfaceConnectivity)mb).Pairs.ForEach(p =>
                            {
                                res.Add(p.Channel1);
                                res.Add(p.Channel2);
                            });
                            break;
                        case MeasureType.SurfaceSlowActivity:
                            ((SurfaceSlowActivity)mb).Sites.ForEach(s => res.Add(s));
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Returns the LSL channel names as grouped by Prefix.
        /// </summary>
        public EEGChannel[] GetLSLChannelNames()
        {
            // Same count as NTotalLSLChannels; the two must stay equal.
            int nchannels = NTotalMeasures * 3 + Feedbacks.Count * 5;
            var channels = new List<string>(nchannels);

            // index of the Feedback Package
            int findex = 0;

            // for each feedback package form a LSL channel group by prehix
            foreach (var fp in Feedbacks)
            {
                // The escaped package name is passed through Sanitize with F{index} as fallback
                // and 16 as limit, and it prefixes only the Inst and Smooth channels.
                string fName = StringHelper.Sanitize(System.Security.SecurityElement.Escape(fp.Name), $"F{findex}", 16);
                // for each measure form channel with the prehix, ordering must be preserved !
                for (int mIndex = 0; mIndex < fp.Measures.Count; mIndex++)
                {
                    // This order must match InstantaneousStats2LSLChunk and
                    // ReconstructFeedbackStatistics, which read channels by position.
                    channels.Add($"F{findex}M{mIndex}_" + "_Abs");
                    channels.Add($"F{findex}M{mIndex}_" + "_AbsMin");
                    channels.Add($"F{findex}M{mIndex}_" + "_AbsMax");
                }
                channels.Add($"F{findex}_" + "_Norm");
                channels.Add($"F{findex}_" + "_NormRMin");
                channels.Add($"F{findex}_" + "_NormRMax");
                channels.Add(fName + "_Inst");
                channels.Add(fName + "_Smooth");
                findex++;
            }

            // convert them in LSL channel format
            return EEGChannel.Factory(channels);
        }

        /// <summary>
        /// Breaks down the combined feedback array into FeedbackPackage related vectors
        /// </summary>
        /// <param name="fvs">Combined array vector</param>
        public List<double[]> BreakDownFvs(double[,] fvs)
        {
            var res = new List<double[]>(Feedbacks.Count);
            int index = 0;
            foreach (var fp in Feedbacks)
            {
                int n = fp.Measures.Count;
                var farr = new double[n];
                for (int i = 0; i < n; i++)
                {
                    // Reads one value per measure from row 0, consecutive across packages; fvs
                    // needs at least NTotalMeasures columns.
                    farr[i] = fvs[0, index];
                    index++;
                }
                res.Add(farr);
            }
            return res;
        }

        /// <summary>
        /// Converts insantaneous protocol statistics to LSL chunk format
        /// </summary>
        public double[] LSLChunk2Array(List<double[]> chunk)
        {
            // convert to array
            double[] data = new double[chunk.Count];
            for (int cIndex = 0; cIndex < chunk.Count; cIndex++)
            {
                // Takes only the first sample of each channel, which fits a chunk size of 1.
                data[cIndex] = chunk[cIndex][0];
            }
            return data;
        }

        /// <summary>
        /// Reconstruct feedback statistics stored in LFF.
        /// </summary>
        /// <param name="largeFile">Stored in LFF</param>
        /// <returns>ProtocolStatistics</returns>
        public List<ProtocolStatistics> ReconstructFeedbackStatistics(LargeFloatFile largeFile)
        {
            // A missing file, chunk or channel list gives an empty list rather than an error.
            if (largeFile?.CurrentChunk == null || largeFile.CurrentChunk.Channels == null)
            {
                return new List<ProtocolStatistics>();
            }
            DataChannelList dcl = largeFile.CurrentChunk.Channels;
            int nchannels = dcl.Count;
            // Channel layout is positional, so any count mismatch would misread every value; it is
            // rejected here.
            if (nchannels != NTotalLSLChannels)
            {
                throw new Exception($"The channel count ({nchannels}) does not match the protocol channel count ({NTotalLSLChannels}).");
            }

            // Sample count is taken from the first channel, so all channels must have at least
            // that many samples.
            int nsamples = dcl[0].Data.Length;
            var stat = new List<ProtocolStatistics>(nsamples);

            for (int i = 0; i < nsamples; i++)
            {
                var vector = dcl.GetSample(i);
                int cindex = 0; // we iterate channels and move forward with this index
                var ps = new ProtocolStatistics(Feedbacks.Count);

                foreach (FeedbackPackage fc in Feedbacks)
                {
                    int nmeasures = fc.Measures.Count;
                    var fs = new FeedbackStatistics()
                    {
                        MeasureStats = new List<MeasureStatistics>(nmeasures)
                    };

                    for (int j = 0; j < fc.Measures.Count; j++)
                    {
                        var msr = new MeasureStatistics
                        {
                            Absolute = vector[cindex],
                        };
                        cindex++;
                        // Channels are read in the same order as GetLSLChannelNames writes them:
                        // Abs, AbsMin, AbsMax per measure, then the five package channels.
                        msr.Absolute2NormalizeRange = new Tuple<double, double>(vector[cindex], vector[cindex+1]);
                        cindex += 2;
                        fs.MeasureStats.Add(msr);
                    }

                    fs.CombinedNormalized = vector[cindex];
                    cindex++;
                    fs.Norm2FeedbackRange = new Tuple<double, double>(vector[cindex], vector[cindex + 1]);
                    cindex += 2;
                    // The Inst and Smooth channels are read back as the Feedback pair.
                    fs.Feedback = new Tuple<double, double>(vector[cindex], vector[cindex + 1]);
                    cindex += 2;
                    ps.Add(fs);
                }
                stat.Add(ps);
            }
            return stat;
        }

        /// <summary>
        /// Converts insantaneous protocol statistics to LSL chunk format
        /// </summary>
        /// <remarks>
        /// At this moment LSL chunk size is always 1
        /// </remarks>
        public List<double[]> InstantaneousStats2LSLChunk(ProtocolStatistics stats)
        {
            // Add order is the channel order of GetLSLChannelNames; changing one without the other
            // shifts every channel after it.
            var lslChunk = new List<double[]>(NTotalLSLChannels);

            // add measure statistics data
            foreach (var fs in stats)
            {
                foreach (var ms in fs.MeasureStats)
                {
                    lslChunk.Add(new[] { ms.Absolute });
                    lslChunk.Add(new[] { ms.Absolute2NormalizeRange.Item1 });
                    lslChunk.Add(new[] { ms.Absolute2NormalizeRange.Item2 });
                }
                lslChunk.Add(new[] { fs.CombinedNormalized });
                lslChunk.Add(new[] { fs.Norm2FeedbackRange.Item1 });
                lslChunk.Add(new[] { fs.Norm2FeedbackRange.Item2 });
                lslChunk.Add(new[] { fs.Feedback.Item1 });
                lslChunk.Add(new[] { fs.Feedback.Item2 });
            }
            return lslChunk;
        }


        /// <summary>
        /// Gets the default alpha protocol
        /// </summary>
        public static NFBProtocol GetDefault()
        {
            // Default is one package with one uptrained 8-12 Hz band power measure on O1 and O2,
            // at weight 1.0.
            var p = new NFBProtocol
            {
                Name = "Single Alpha Training",
                Description = "Single Alpha Training",

                Feedbacks = new List<FeedbackPackage>(1)
                    {
                        // Feedback Package
                        new FeedbackPackage()
                        {
                            Name = "Alpha Training",
                            Description = "Alpha training feedback",
                            // weights for the feedback packages
                            Weights = new List<double>(1) {1.0},
                            // measures for the feedback
                            Measures = new List<MeasureBase>(1)
                            {
                                // single measure of the alpha band power
                                // across O1 and O2, uptrain mode
                                new SurfaceBandPower()
                                {
                                    Name = "Alpha Measure",
                                    Description = "Up-trains Alpha",
                                    Uptrain = true,
                                    Band = new ProtocolBand { FMin = 8.0f, FMax = 12.0f},
                                    Sites = new Sites{ "O1", "O2" },
                                }
                            }
                        }
                    }
            };

            return p;
        }

        /// <summary>
        /// Serialization helper function
        /// </summary>
        protected override void ElementChildSerialize(BinaryWriter writer)
        {
            // The count is written before the packages so a reader knows how many to expect.
            writer.Write(Feedbacks.Count);
            foreach (FeedbackPackage fd in Feedbacks)
            {
                fd.Serialize(writer);
            }
        }

        /// <summary>
        /// Validates all descendant components recursively
        /// </summary>
        public Result Validate()
        {

            // Every problem is gathered instead of stopping at the first; success is decided only
            // by the collected text being empty.
            Result result = new Result();
            if (string.IsNullOrEmpty(Name))
            {
                result.Information += "Name can not be empty. ";
            }
            if (string.IsNullOrEmpty(Description))
            {
                result.Information += "Description can not be empty. ";
            }
            if (Feedbacks == null || !Feedbacks.Any())
            {
                result.Information += $"Protocol must contain at least one Feedback Package.";
            }
            else
            {
                for (int i = 0; i < Feedbacks.Count; i++)
                {
                    var r = Feedbacks[i].Validate();
                    if (!r.IsSuccessful)
                    {
                        result.Information += $"Feedback {i + 1} is invalid: " + r.Information;
                    }
                }
            }
            result.IsSuccessful = string.IsNullOrEmpty(result.Information);
            return result;
        }
    }

}

/*
 * Converts linked-ears EEG into a montage one sample at a time and gives the labels and plot
 * layout for the result. Convert walks the sample columns, hands each one to ConvertEEGSamples (by
 * default a direct ChannelMapInfo.Map), copies out the first GetEEGOutputChannelCount values and,
 * when HR is included, appends the raw HR channel as the last row. Subclasses override the channel
 * count, the per-sample mapping, the labels and the subplot layout. Factory picks the subclass
 * from a MontageType.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using MathNet.Numerics.LinearAlgebra.Double;

using Nordenix.Common.CascadeProcessing;
using Nordenix.Common.CascadeProcessing.Settings;

using Zalbezo.Common.DataTypes.Events;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.CoreUtils.Helpers;

namespace Nordenix.CoreUtils.EEGProcessing.Montage
{
    public abstract class NFLinkedEarsMontageConverterBase : IMontageConverter
    {
        /// <summary>
        /// The constructor guarantees this field is never null.
        /// </summary>
        protected readonly NFChannelMapInfo ChannelMapInfo;

        private void _fireProgress(int percent) 
            => OnProgress?.Invoke(this, new ZalbezoProgressEventArgs {Percent = percent, Message = "Applying Montage"});

        /// <summary>
        /// Constructor
        /// </summary>
        public NFLinkedEarsMontageConverterBase(NFChannelMapInfo channelMapInfo)
        {
            ChannelMapInfo = channelMapInfo ?? 
                throw new ArgumentNullException(nameof(channelMapInfo));
        }

		public event EventHandler<ZalbezoProgressEventArgs> OnProgress;

		/// <summary>
		/// The data has channels as rows and samples as columns, and the result has the same shape
		/// with totalCount rows.
		/// </summary>
		public double[,] Convert(double[,] data, MontageOutputSetting outputSetting)
        {
            // For the HR view, the input array object itself is returned, so the caller gets the
            // same array it passed in.
            if (outputSetting.OutputView == ChannelViewType.HR)
                return data;

            var numOfSamples = data.GetLength(1);
            var numOfEEGChannels = GetEEGOutputChannelCount(outputSetting);

            var totalCount = GetTotalOutputChannelCount(outputSetting);
            var convertedData = new double[totalCount, numOfSamples];

            // One buffer of length totalCount is reused for every column, and only its first
            // numOfEEGChannels entries are copied out.
            var convertedSample = new double[totalCount];
            for (var i = 0; i < numOfSamples; i++)
            {
                var originalSample = data.GetColumn(i);
                ConvertEEGSamples(originalSample, convertedSample, outputSetting);

                for (var j = 0; j < numOfEEGChannels; j++)
                {
                    convertedData[j, i] = convertedSample[j];
                }

                // The HR row sits at index numOfEEGChannels, the last row. If HRChannelIndex is
                // negative, that row keeps its default zeros.
                if (outputSetting.IncludeHR && ChannelMapInfo.HRChannelIndex >= 0)
                {
                    convertedData[numOfEEGChannels, i] = originalSample[ChannelMapInfo.HRChannelIndex];
                }
            }
            return convertedData;
        }

        /// <summary>
        /// The list holds one array per channel. data[0].Length sets the sample count, so at least
        /// one channel array is needed.
        /// </summary>
        public List<double[]> Convert(List<double[]> data, MontageOutputSetting outputSetting)
        {
            var numOfSamples = data[0].Length;
            var numOfEEGChannels = GetEEGOutputChannelCount(outputSetting);

            var totalCount = GetTotalOutputChannelCount(outputSetting);
            var convertedData = new List<double[]>(totalCount);

            for (var i = 0; i < numOfEEGChannels; i++)
                convertedData.Add(new double[numOfSamples]);

            // The HR array is added here so the list count matches GetTotalOutputChannelCount.
            if (outputSetting.IncludeHR)
                convertedData.Add(new double[numOfSamples]);

            // Starting at -1 makes sample 0 report 0%. After that, progress fires only when the
            // whole percent rises. With 250 samples, i=3 gives 300/250=1. With 50 samples, only
            // even percents fire. The last value reported is 99 for 100 or more samples, because i
            // never reaches numOfSamples.
            var lastProgressIncrement = -1;
            var convertedSample = new double[totalCount];
            for (var i = 0; i < numOfSamples; i++)
            {
                var progIncrement = (i * 100) / numOfSamples;

                if (progIncrement > lastProgressIncrement)
                {
                    _fireProgress(progIncrement);
                    lastProgressIncrement = progIncrement;
                }
                
                var originalSample = data.GetColumn(i);
                ConvertEEGSamples(originalSample, convertedSample, outputSetting);

                for (var j = 0; j < numOfEEGChannels; j++)
                {
                    convertedData[j][i] = convertedSample[j];
                }

                if (outputSetting.IncludeHR && ChannelMapInfo.HRChannelIndex >= 0)
                {
                    convertedData[numOfEEGChannels][i] = originalSample[ChannelMapInfo.HRChannelIndex];
                }
            }
            return convertedData;
        }

        /// <summary>
        /// With HR, this is one more than the EEG count. For example, ViewA with HR gives 19+1=20.
        /// </summary>
        public int GetTotalOutputChannelCount(MontageOutputSetting montageOutputSetting)
        {
            if (!montageOutputSetting.IncludeHR)
                return GetEEGOutputChannelCount(montageOutputSetting);

            return GetEEGOutputChannelCount(montageOutputSetting) + 1;
        }

        public Dictionary<int, string> GetOutputLabels(MontageOutputSetting montageOutputSetting)
        {
            var labels = GetEEGLabels(montageOutputSetting);
            // An empty label set, as from a view with no basic names, is returned without an HR
            // entry.
            if (labels.Count <= 0)
                return labels;

            var maxKey = labels.Keys.Max();
            if (montageOutputSetting.IncludeHR)
            {
                var labelId = 0;
                // When the keys run 0..max with no gaps, HR gets the next key. Base ViewA has keys
                // 0..18, so HR takes 19. Gapped layouts instead leave one key empty before HR:
                // max+2.
                if (labels.Count == maxKey + 1)
                {
                    labelId = maxKey + 1;
                }
                else
                {
                    labelId = maxKey + 2;
                }
                labels.Add(labelId, "HR");
            }

            return labels;
        }

        /// <summary>
        /// This changes the list returned by GetBasicEEGLabels, which the EEG1020Helper names
        /// build anew on every call.
        /// </summary>
        public static List<string> GetBasicOutputLabels(MontageOutputSetting montageOutputSetting)
        {
            // For views other than ViewA, ViewB and ViewAAndB, the result is an empty list, or
            // just "HR".
            var eegLabels = GetBasicEEGLabels(montageOutputSetting);

            if (montageOutputSetting.IncludeHR)
            {
                eegLabels.Add("HR");
            }
            return eegLabels;
        }

        /// <summary>
        /// ViewAAndB's 37 is ViewA's 19 plus ViewB's 18. Any other view, including HR, throws
        /// NotImplementedException.
        /// </summary>
        public virtual int GetEEGOutputChannelCount(MontageOutputSetting outputSetting)
        {
            switch (outputSetting.OutputView)
            {
                case ChannelViewType.ViewA:
                    return 19;

                case ChannelViewType.ViewB:
                    return 18;

                case ChannelViewType.ViewAAndB:
                    return 37;

                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Any view other than the three named returns a new empty list.
        /// </summary>
        public static List<string> GetBasicEEGLabels(MontageOutputSetting outputSetting)
        {
            if (outputSetting.OutputView == ChannelViewType.ViewA)
            {
                return EEG1020Helper.NordenixChannelNames19;
            }
            else if (outputSetting.OutputView == ChannelViewType.ViewAAndB)
            {
                return EEG1020Helper.NordenixChannelNames37;
            }
            else if (outputSetting.OutputView == ChannelViewType.ViewB)
            {
                return EEG1020Helper.NordenixChannelNamesGroupB;
            }
            else
            {
                return new List<string>();
            }
        }

        protected virtual Dictionary<int, string> GetEEGLabels(MontageOutputSetting outputSetting)
        {
            // The keys are contiguous from 0 in name order, which GetOutputLabels relies on to
            // place HR at count.
            var labelDictionary = new Dictionary<int, string>();

            var originalLabels = GetBasicEEGLabels(outputSetting);
            for (int i = 0; i < originalLabels.Count; i++)
            {
                labelDictionary.Add(i, originalLabels[i]);
            }

            return labelDictionary;
        }

        protected virtual void ConvertEEGSamples(double[] originalData, double[] convertedData, MontageOutputSetting outputSetting)
        {
            // Map's result is copied index for index, so it must not be longer than convertedData
            // (totalCount). Convert then uses only the first EEG-count entries.
            var chs = ChannelMapInfo.Map(originalData, outputSetting);

            for (var i = 0; i < chs.Length; i++)
            {
                convertedData[i] = chs[i];
            }
        }

        public virtual MultiGraphSubplotInfo GetSubPlotLocations(ChannelViewType viewType)
        {
            // The base layout passes 0 as the channel count.
            return MultiGraphSubplotInfo.GetDefault1020SubPlotInfo(viewType, 0);
        }

        public MultiGraphSubplotInfo GetSubPlotLocations(ChannelViewType viewType, int channelCount)
        {
            // Only the HR view uses the given count. Every other view goes to the virtual
            // overload, so a subclass's layout applies there.
            return viewType == ChannelViewType.HR ? MultiGraphSubplotInfo.GetDefault1020SubPlotInfo(viewType, channelCount) : GetSubPlotLocations(viewType);
        }

        /// <summary>
        /// The original keys are kept, including any gaps. For example, {0:"Fp1"} with suffix "LE"
        /// becomes {0:"Fp1-LE"}.
        /// </summary>
        protected Dictionary<int, string> AddSuffix2ChannelNames(Dictionary<int, string> channelNames, string suffix)
        {
            var count = channelNames.Count;
            var labels = new Dictionary<int, string>();
            for (int i = 0; i < count; i++)
            {
                var k = channelNames.ElementAt(i);
                labels.Add(k.Key, $"{k.Value}-{suffix}");
            }
            return labels;
        }

        /// <summary>
        /// A factory method for creation of different montage converters.
        /// </summary>
        public static NFLinkedEarsMontageConverterBase Factory(MontageType montageType, NFChannelMapInfo channelMapInfo, List<int> averageReferenceExcludedChannels) 
        {
            // A null channel map falls back to the Q21 single-source map. The excluded-channel
            // list reaches only the AverageReference converter.
            if (channelMapInfo == null)
                channelMapInfo = NFChannelMapInfo.FactoryQ21SingleSource();

            switch (montageType)
            {
                case MontageType.LinkedEars:
                    return new NFLinkedEarsToLinkedEarsMontageConverter(channelMapInfo);
                case MontageType.AverageReference:    
                    return new NFLinkedEarsToAverageReferenceMontageConverter(channelMapInfo, averageReferenceExcludedChannels);
                case MontageType.AverageReference1:
                    return new NFLinkedEarsToAverageReference1MontageConverter(channelMapInfo);
                case MontageType.AverageReference2:
                    return new NFLinkedEarsToAverageReference2MontageConverter(channelMapInfo);
                case MontageType.AnteriorPosteriorBipolarMontage:
                    return new NFLinkedEarsToAnteriorPosteriorBipolarMontageConverter(channelMapInfo);
                case MontageType.TransverseBipolarMontage:
                    return new NFLinkedEarsToTransverseBipolarMontageConverter(channelMapInfo);
                case MontageType.CircumferenceBipolarMontage:
                    return new NFLinkedEarsToCircumferenceBipolarMontageConverter(channelMapInfo);
                case MontageType.CzReferentialMontage:
                    return new NFLinkedEarsToCzReferentialMontageConverter(channelMapInfo);
                case MontageType.DoubleBananaMontage:
                    return new NFLinkedEarsToDoubleBananaMontageConverter(channelMapInfo);
                case MontageType.LaplacianMontage:
                    return new NFLinkedEarsToLaplacianMontageConverter(channelMapInfo);
                default:
                    // Any montage type not listed here throws ArgumentOutOfRangeException.
                    throw new ArgumentOutOfRangeException(nameof(montageType), montageType, null);
            }
        }
    }
}

/*
 * Re-references a linked-ears EEG frame to a single channel by subtracting one mapped value from
 * every other channel and leaving that channel out of the output. Cap A and cap B both subtract
 * the value at index 17 of the cap A data. The combined view subtracts index 34 of the combined
 * data. ConvertEEGSamples dispatches by view to one of three private routines, each writing into
 * the caller's convertedData array. GetEEGLabels names every output "X-Cz", and only ViewA has its
 * own plot grid. Counts are 18 for A, 18 for B and 36 for both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zalbezo.Common.DataTypes.Enums;

using Nordenix.Common.CascadeProcessing;

namespace Nordenix.CoreUtils.EEGProcessing.Montage
{
    public class NFLinkedEarsToCzReferentialMontageConverter : NFLinkedEarsMontageConverterBase
    {
        public NFLinkedEarsToCzReferentialMontageConverter(NFChannelMapInfo channelMapInfo) : base(channelMapInfo) { }

        /// <summary>
        /// The counts are the outputs each private routine writes: A and B drop nothing from their
        /// 18, and the combined view drops one of 37. Unknown views throw NotImplementedException.
        /// </summary>
        public override int GetEEGOutputChannelCount(MontageOutputSetting outputSetting)
        {
            switch (outputSetting.OutputView)
            {
                case ChannelViewType.ViewA:
                    return 18;

                case ChannelViewType.ViewB:
                    return 18;

                case ChannelViewType.ViewAAndB:
                    return 36;

                default:
                    throw new System.NotImplementedException();
            }
        }

        /// <summary>
        /// Cap A's EEG values include the reference at index 17. Outputs 0 to 16 take sources 0 to
        /// 16, and output 17 takes source 18, skipping the reference.
        /// </summary>
        private void _montageForViewA(double[] originalData, double[] convertedData)
        {
            var originalNsDataOnlyA = this.ChannelMapInfo.GetGroupADataEEGOnly(originalData);
            // NOTE: the order of indeces should be in line with the GetSubPlotLocations() function below!
            //  0  1  2
            //  3 16  4
            //  5  6  7
            //  8 17  9
            // 10 11 12
            double referenceDatumValue = originalNsDataOnlyA[17];
            for (int i = 0; i < 17; ++i)
            {
                convertedData[i] = originalNsDataOnlyA[i] - referenceDatumValue;
            }
            // For example, output 16 is A[16] - A[17], and output 17 is A[18] - A[17].
            convertedData[17] = originalNsDataOnlyA[18] - referenceDatumValue;
        }

        /// <summary>
        /// Cap B values are referenced to the cap A value at index 17, so both caps share one
        /// reference. All 18 cap B channels pass through, with none skipped.
        /// </summary>
        private void _montageForViewB(double[] originalData, double[] convertedData)
        {
            var originalNsDataOnlyA = this.ChannelMapInfo.GetGroupADataEEGOnly(originalData);
            double referenceDatumValue = originalNsDataOnlyA[17];
            var originalNsDataOnlyB = this.ChannelMapInfo.GetGroupBDataEEGOnly(originalData);
            for (int i = 0; i < 18; ++i)
            {
                convertedData[i] = originalNsDataOnlyB[i] - referenceDatumValue;
            }
        }

        /// <summary>
        /// The combined data has 37 values. The reference at index 34 is skipped by shifting later
        /// sources up by one.
        /// </summary>
        private void _montageForViewAAndB(double[] originalData, double[] convertedData)
        {
            var originalNsDataOnlyAandB = this.ChannelMapInfo.GetGroupABDataEEGOnly(originalData);
            int cRefIdxSource = 34;
            double referenceDatumValue = originalNsDataOnlyAandB[cRefIdxSource];
            for (int i = 0; i < 36; ++i)
            {
                if (i < cRefIdxSource)
                {
                    convertedData[i] = originalNsDataOnlyAandB[i] - referenceDatumValue;
                }
                else
                {
                    // For example, output 34 is source 35 - source 34, and output 35 is source 36
                    // - source 34. Source 34 itself never appears as an output.
                    convertedData[i] = originalNsDataOnlyAandB[i + 1] - referenceDatumValue;
                }
            }
        }

        /// <summary>
        /// Unknown views throw ArgumentOutOfRangeException before anything is written.
        /// </summary>
        protected override void ConvertEEGSamples(double[] originalData, double[] convertedData, MontageOutputSetting outputSetting)
        {
            switch (outputSetting.OutputView)
            {
                case ChannelViewType.ViewA:
                    _montageForViewA(originalData, convertedData);
                    break;

                case ChannelViewType.ViewB:
                    _montageForViewB(originalData, convertedData);
                    break;

                case ChannelViewType.ViewAAndB:
                    _montageForViewAAndB(originalData, convertedData);
                    break;

                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// For ViewA, returns a hand-placed grid where row n of the table belongs to output n. It
        /// must match the output order of _montageForViewA and the label order of _getCapACzLabels.
        /// </summary>
        public override MultiGraphSubplotInfo GetSubPlotLocations(ChannelViewType viewType)
        {
            // Only view A has its own grid here. B and ViewAAndB use the base-class layout.
            if (viewType != ChannelViewType.ViewA)
            {
                return base.GetSubPlotLocations(viewType);
            }

            // [ChannelNumber, subPlotNumberRow, subPlotNumberCol, startRow, startCol]
            // NOTE: the to left upper have 0-indexed values!
            // NOTE: the order of indeces should be in line with the ConvertEEGSamples() function above!
            //  0  1  2  0
            //  3 16  4  1
            //  5  6  7  2
            //  8 17  9  3
            // 10 11 12  4
            //    0  1
            int[,] subPlotLocations = new int[18, 4]
            {                   
                { 0, 1, 1, 1 },     // Fp1-Cz
                { 0, 1, 3, 1 },     // Fp2-Cz
                { 1, 1, 1, 1 },     // F3-Cz
                { 1, 1, 3, 1 },     // F4-Cz
                { 2, 1, 1, 1 },     // C3-Cz
                { 2, 1, 3, 1 },     // C4-Cz
                { 3, 1, 1, 1 },     // P3-Cz
                { 3, 1, 3, 1 },     // P4-Cz
                { 4, 1, 1, 1 },     // O1-Cz
                { 4, 1, 3, 1 },     // O2-Cz
                { 1, 1, 0, 1 },     // F7-Cz
                { 1, 1, 4, 1 },     // F8-Cz
                { 2, 1, 0, 1 },     // T3-Cz
                { 2, 1, 4, 1 },     // T4-Cz
                { 3, 1, 0, 1 },     // T5-Cz
                { 3, 1, 4, 1 },     // T6-Cz
                { 1, 1, 2, 1 },     // Fz-Cz
                { 3, 1, 2, 1 },     // Pz-Cz
            };

            var subPlotInfo = new MultiGraphSubplotInfo
            {
                NumberOfRows = 5, // has to be 1 more than what defined in SubPlotLocations
                NumberOfColumns = 5, // has to be 1 more than what defined in SubPlotLocations
                SubPlotCoordinates = SubPlotCoordinate.CreateSubplotList(subPlotLocations)
            };

            return subPlotInfo;
        }

        /// <summary>
        /// Contiguous keys 0 to 17 name outputs 0 to 17 directly, in the order _montageForViewA
        /// writes them.
        /// </summary>
        private Dictionary<int, string> _getCapACzLabels()
        {
            var eegLabels = new Dictionary<int, string>
                {
                    { 0, "Fp1-Cz" }, 
                    { 1, "Fp2-Cz" }, 
                    { 2, "F3-Cz" }, 
                    { 3, "F4-Cz" }, 
                    { 4, "C3-Cz" }, 
                    { 5, "C4-Cz" }, 
                    { 6, "P3-Cz" }, 
                    { 7, "P4-Cz" }, 
                    { 8, "O1-Cz" }, 
                    { 9, "O2-Cz" }, 
                    { 10, "F7-Cz" }, 
                    { 11, "F8-Cz" }, 
                    { 12, "T3-Cz" }, 
                    { 13, "T4-Cz" }, 
                    { 14, "T5-Cz" }, 
                    { 15, "T6-Cz" }, 
                    { 16, "Fz-Cz" }, 
                    { 17, "Pz-Cz" }, 
                };

            return eegLabels;
        }

        /// <summary>
        /// Contiguous keys 0 to 17 name the 18 cap B outputs in source order, matching
        /// _montageForViewB.
        /// </summary>
        private Dictionary<int, string> _getCapBCzLabels()
        {
            var eegLabels = new Dictionary<int, string>
                {
                    { 0, "AF3-Cz" }, 
                    { 1, "AF4-Cz" }, 
                    { 2, "FC1-Cz" }, 
                    { 3, "FC2-Cz" }, 
                    { 4, "CP1-Cz" }, 
                    { 5, "CP2-Cz" }, 
                    { 6, "PO3-Cz" }, 
                    { 7, "PO4-Cz" }, 
                    { 8, "FC5-Cz" }, 
                    { 9, "FC6-Cz" }, 
                    { 10, "CP5-Cz" }, 
                    { 11, "CP6-Cz" }, 
                    { 12, "FT9-Cz" }, 
                    { 13, "FT10-Cz" }, 
                    { 14, "TP9-Cz" }, 
                    { 15, "TP10-Cz" }, 
                    { 16, "Fpz-Cz" }, 
                    { 17, "Oz-Cz" }, 
                };

            return eegLabels;
        }

        /// <summary>
        /// In the order of the combined data that _montageForViewAAndB converts: the 37 channels
        /// with Cz, the reference, left out.
        /// </summary>
        private Dictionary<int, string> _getCapAAndCapBCzLabels()
        {
            // Labels are numbered from 0 in list order once Cz is removed. They line up with the
            // combined outputs only while the list order matches the combined data order, with Cz
            // at the skipped index.
            var names = EEG1020Helper.NordenixChannelNames37;
            names.Remove("Cz");
            return names.Select((name, i) => (name, i)).ToDictionary(p => p.i, p => p.name + "-Cz");
        }

        /// <summary>
        /// Any view other than A or B gets the combined labels.
        /// </summary>
        protected override Dictionary<int, string> GetEEGLabels(MontageOutputSetting outputSetting)
        {
            if (outputSetting.OutputView == ChannelViewType.ViewA)
            {
                return _getCapACzLabels();
            }

            if (outputSetting.OutputView == ChannelViewType.ViewB)
            {
                return _getCapBCzLabels();
            }

            return _getCapAAndCapBCzLabels();
        }
    }
}

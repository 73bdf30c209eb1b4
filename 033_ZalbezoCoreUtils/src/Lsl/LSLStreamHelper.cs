/*
 * Converts a recorded EEG stream into a 19-row matrix in 10-20 channel order, with one column per
 * sample. Emotiv recordings pass each sample's channel vector through a conversion helper. Other
 * streams are matched to rows by channel label.
 */
using System;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.CoreUtils.Helpers;

namespace Zalbezo.CoreUtils.Lsl
{
    public static class LSLStreamHelper
    {
        #region EEG 1020
        private static double[,] _GenerateEmotiv1020Data(LSLStream<double,LSLStreamInfo> eegstream)
        {
            int nofsamples = eegstream.Samples[0].Count;

            double[,] result = new double[19, nofsamples];

            for (int sampleInd = 0; sampleInd < nofsamples; sampleInd++)
            {
                double[] sample = EmotivHelper.ConvEpocplusChansto1020data(eegstream.GetTimeInstantData(sampleInd));
                for (int chInd = 0; chInd < 19; chInd++)
                {
                    result[chInd, sampleInd] = sample[chInd];
                }
            }

            return result;
        }

        public static double[,] Generate1020Data(this LSLStream<double,LSLStreamInfo> eegstream)
        {
            // Emotiv is detected by the acquisition model text, or by a channel count of 14 alone.
            if ((eegstream.StreamInfo.Description.Acquisition?.Model != null &&
                 eegstream.StreamInfo.Description.Acquisition.Model.Equals(EEGDataSource.Emotiv.GetDescription()))
                || eegstream.StreamInfo.ChannelCount == 14)
            { return _GenerateEmotiv1020Data(eegstream); }
         

             int nofsamples = eegstream.Samples[0].Count;

            double[,] result = new double[19, nofsamples];

            for (int i = 0; i < eegstream.StreamInfo.ChannelCount; i++)
            {
                // Labels parse case-insensitively. Numeric labels are rejected because
                // Enum.TryParse would accept them as raw values, and IsDefined rejects combined
                // values such as comma-separated names. The enum value is the row number.
                // Unmatched channels are skipped, rows with no channel stay zero, and a repeated
                // label overwrites the earlier one.
                if (Enum.TryParse(eegstream.StreamInfo.Description.Channels[i].Label, true, out Channels1020 index)
                    && !int.TryParse(eegstream.StreamInfo.Description.Channels[i].Label, out _)
                    && Enum.IsDefined(typeof(Channels1020), index))
                {
                    for (int sampleInd = 0; sampleInd < nofsamples; sampleInd++)
                    {
                        result[(int)index, sampleInd] = eegstream.Samples[i][sampleInd];
                    }
                }
            }
            return result;
        }
        #endregion
    }
}

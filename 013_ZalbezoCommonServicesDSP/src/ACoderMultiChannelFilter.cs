/*
 * Fans multi-channel filtering out to one ACoderFilterIIR per channel, so each channel keeps its
 * own filter state and priming flag across calls. Rows of a 2-D array, or entries of a list, are
 * matched to filters by index.
 */
using System.Collections.Generic;
using Zalbezo.CoreUtils.SignalProcessing.Filters.Contract;
using Zalbezo.CoreUtils.Helpers;

namespace Zalbezo.Common.Services.DSP
{
    public class ACoderMultiChannelFilter : MultiChannelIIRFilterBase
    {
        private readonly ACoderFilterIIR[] _filters;

        public ACoderMultiChannelFilter(FilterPackIIRSettings settings, int nChannel, double fs) : base(settings, fs)
        {
            _filters = new ACoderFilterIIR[nChannel];
            for (var i = 0; i < nChannel; i++)
            {
                _filters[i] = new ACoderFilterIIR(settings, fs);
            }
        }

        public override void FilterInPlace(double[,] data)
        {
            var n = data.GetLength(0);
            // Each row is read out, filtered and written back to the same row. The loop runs over
            // the filter count, so data needs at least that many rows.
            for (var i = 0; i < _filters.Length; i++)
            {
                var channelData = data.GetRow(i);
                _filters[i].FilterInPlace(channelData);
                data.ReplaceRow(channelData, i);
            }
        }

        public override double[,] Filter(double[,] data)
        {
            var n = data.GetLength(0);
            var nSamples = data.GetLength(1);
            // Rows past the filter count stay zero, since new arrays start zeroed.
            var resultData = new double[n, nSamples];
            for (var i = 0; i < _filters.Length; i++)
            {
                var channelData = data.GetRow(i);
                _filters[i].FilterInPlace(channelData);
                resultData.ReplaceRow(channelData, i);
            }
            return resultData;
        }

        public override void FilterInPlace(List<double[]> inputData)
        {
            var n = inputData.Count;
            // The loop is driven by the list length, so the list must not hold more arrays than
            // there are channels.
            for (var i = 0; i < n; i++)
            {
                _filters[i].FilterInPlace(inputData[i]);
            }
        }

        public override List<double[]> Filter(List<double[]> inputData)
        {
            var nFilters = inputData.Count;
            var resultData = new List<double[]>(nFilters);
            for (var i = 0; i < nFilters; i++)
            {
                resultData.Add(_filters[i].Filter(inputData[i]));
            }

            return resultData;
        }
    }
}

/*
 * Holds per-channel values and a grid for head map plots, grouped in MultiHeadMapData so several
 * maps can share one colour scale. CalculateMinMaxFromData pools every map's channel values and
 * returns the mean minus one standard deviation, with the mean plus one standard deviation
 * returned through the out parameter. It does not set the Min and Max properties.
 */
using System.Collections.Generic;

using MathNet.Numerics.Statistics;

namespace Nordenix.CoreUtils.PowerProcessing {
    public class HeadMapData {
        //
        // members
        //
        public double[] ChannelData { get; set; }
        public double[,] GridData { get; set; }
        public string Title { get; set; }
    }
    public class MultiHeadMapData : List<HeadMapData> {
        public double Min { get; set; }
        public double Max { get; set; }

        public MultiHeadMapData(int size) : base(size) {}

        public double CalculateMinMaxFromData(out double max) {
            // Every map is read using the first map's channel count, so the list must be non-empty
            // and no map may be shorter than the first.
            var l = this[0].ChannelData.Length;
            var data = new double[Count * l];
            for (var i = 0; i < Count; i++) {
                var position = i * l;
                for (var j = 0; j < l; j++) {
                    data[position + j] = this[i].ChannelData[j];
                }
            }

            // MathNet's StandardDeviation is the sample estimate. Example: values 1 and 3 give a
            // mean of 2 and a std of about 1.414, so min is about 0.586 and max is about 3.414.
            var std = data.StandardDeviation();
            var mean = data.Mean();
            var maxx = mean + std;
            var minn = mean - std;
            
            max = maxx;
            return minn;
        }

        public double[][] ExtractChannelData() {
            var r = new double[Count][];
            for (var i = 0; i < Count; i++) {
                // Rows are the maps' own arrays rather than copies, so edits made through the
                // result change the maps.
                r[i] = this[i].ChannelData;
            }

            return r;
        }
    }
}

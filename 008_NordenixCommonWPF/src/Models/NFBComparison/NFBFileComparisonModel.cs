/*
 * Immutable comparison row holding a number, a measured minimum and maximum, and a recording date;
 * the midpoint and half-range are computed on each read.
 */
using System;

namespace Nordenix.Common.WPF.Models.NFBComparison
{
    public class NFBFileComparisonModel
    {
        public int No { get; }
        public double MeasureDataMin { get; }
        public double MeasureDataMax { get; }
        /// <summary>
        /// For example, min 2 and max 6 give Average 4 and Error 2. If min exceeds max, Error comes
        /// out negative, because nothing here orders the pair.
        /// </summary>
        public double Average => (MeasureDataMax + MeasureDataMin) / 2;
        public double Error => (MeasureDataMax - MeasureDataMin) / 2;
        public DateTime RecordingDate { get; }

        public NFBFileComparisonModel(int no, double min, double max, DateTime recordingDate)
        {
            No = no;
            MeasureDataMin = min;
            MeasureDataMax = max;
            RecordingDate = recordingDate;
        }
    }
}

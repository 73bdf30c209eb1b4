/*
 * Defines data types for neurofeedback statistics and ranges. MeasureStatistics maps one raw
 * measure onto 0 to 100 within its range. FeedbackStatistics groups those measures per feedback
 * with a combined value and an output, and ProtocolStatistics lists the feedbacks. MeasureRange,
 * FeedbackRanges and ProtocolRanges form the matching three-level range hierarchy, where Adjust
 * rescales each range around its midpoint and builds new objects at every level. NewStateArgs
 * carries a state change, and NFBBase holds the baseline and session XDF file names.
 */
using Zalbezo.Common.DataTypes;
using System;
using System.Collections.Generic;
using System.Text;

namespace Nordenix.CoreUtils.Neurofeedback
{
    public class MeasureStatistics
    {
        public double Absolute { get; set; }

        public Tuple<double, double> Absolute2NormalizeRange { get; set; }

        public double Normalized { get { return _getNormalized(); } }

        /// <summary>
        /// Clamps Absolute into the range and stores the clamped value back, so reading Normalized
        /// can change Absolute. With range (5, 10), 7.5 gives 50, while 12 is clamped to 10 and
        /// gives 100. Equal bounds make the division 0 by 0, giving NaN.
        /// </summary>
        private double _getNormalized()
        {
            if (Absolute < Absolute2NormalizeRange.Item1)
                Absolute = Absolute2NormalizeRange.Item1;
            if (Absolute > Absolute2NormalizeRange.Item2)
                Absolute = Absolute2NormalizeRange.Item2;

            return 100.0 * (Absolute - Absolute2NormalizeRange.Item1) / (Absolute2NormalizeRange.Item2 - Absolute2NormalizeRange.Item1);
        }

        public override string ToString()
        {
            return $"[{Absolute2NormalizeRange.Item1}-{Absolute2NormalizeRange.Item2}]: {Absolute}";
        }
    }

    public class FeedbackStatistics
    {
        public List<MeasureStatistics> MeasureStats { get; set; }

        public double CombinedNormalized { get; set; }

        public Tuple<double, double> Norm2FeedbackRange { get; set; }

        public Tuple<double, double> Feedback { get; set; }

        /// <summary>
        /// Sample statistics whose single measure sits at the midpoint of 5 to 10, which matches
        /// the CombinedNormalized of 50.
        /// </summary>
        public static FeedbackStatistics Default()
        {
            return new FeedbackStatistics
            {
                MeasureStats = new List<MeasureStatistics>(1)
                {
                    new MeasureStatistics { Absolute = 7.5, Absolute2NormalizeRange = new Tuple<double,double>(5,10) }
                },
                CombinedNormalized = 50.0,
                Norm2FeedbackRange = new Tuple<double, double>(30, 70),
                Feedback = new Tuple<double, double>(0.5, 0.5)
            };
        }

        /// <summary>
        /// Lists each measure, then the feedback range and combined value.
        /// </summary>
        public override string ToString()
        {
            var i = MeasureStats.Count;
            var s = new StringBuilder();
            foreach (var m in MeasureStats)
                s.Append(m + ", ");
            return s.Append($"FB:[{Norm2FeedbackRange.Item1}-{Norm2FeedbackRange.Item2}]: {CombinedNormalized}").ToString();
        }
    }

    public class ProtocolStatistics : List<FeedbackStatistics>
    {
        public ProtocolStatistics(int n) : base(n)
        {
        }

        public override string ToString()
        {
            var s = new StringBuilder();
            foreach (var f in this)
                s.Append(f + ", ");
            return s.ToString().TrimEnd(',');
        }
    }

    [Serializable]
    public class MeasureRange
    {
        /// <summary>
        /// Copies Min and Max into a new, independent instance.
        /// </summary>
        public MeasureRange DeepCopy()
        {
            return new MeasureRange { Min = Min, Max = Max };
        }

        public double Min { get; set; }
        public double Max { get; set; }

        public double Range { get { return Max - Min; } }
        public double MidLine { get { return Min + Range / 2.0; } }

        /// <summary>
        /// Scales the width by stdFactor and keeps the midpoint. For Min 4, Max 8 and factor 1.5,
        /// the width becomes 6 around a midpoint of 6, giving 3 to 9; a factor below 1 narrows the
        /// range.
        /// </summary>
        public MeasureRange AdjustRange(double stdFactor)
        {
            var adjRange = stdFactor * Range;
            return new MeasureRange()
            {
                Min = MidLine - adjRange / 2.0,
                Max = MidLine + adjRange / 2.0
            };
        }
    }

    [Serializable]
    public class FeedbackRanges : List<MeasureRange>
    {
        public FeedbackRanges(int nMeasure) : base(nMeasure)
        {

        }

        /// <summary>
        /// Returns a new list of adjusted ranges and leaves the original entries unmodified.
        /// </summary>
        public FeedbackRanges Adjust(double stdFactor)
        {
            var fbRanges = new FeedbackRanges(this.Count);
            foreach (var rg in this)
                fbRanges.Add(rg.AdjustRange(stdFactor));
            return fbRanges;
        }
    }

    [Serializable]
    public class ProtocolRanges : List<FeedbackRanges>
    {
        public ProtocolRanges(int capacity) : base(capacity)
        {
        }
        /// <summary>
        /// Applies Adjust to every feedback, producing a wholly new hierarchy.
        /// </summary>
        public ProtocolRanges Adjust(double stdFactor)
        {
            var protocolRanges = new ProtocolRanges(Count);
            foreach (var frs in this)
                protocolRanges.Add(frs.Adjust(stdFactor));
            return protocolRanges;
        }
    }

    /// <summary>
    /// Carries the previous and new state of a transition plus an optional payload.
    /// </summary>
    public class NewStateArgs : EventArgs
    {
        public NFBState OldState { get; set; }
        public NFBState NewState { get; set; }

        public object Data { get; set; }
    }

    public class NFBBase : NObject
    {
        public const string BaselineXDFFileName = "NFBaseline.xdf";
        public const string SessionXDFFileName = "NFSession.xdf";
    }
}

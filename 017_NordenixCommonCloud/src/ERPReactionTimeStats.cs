/*
 * Holds one ERP run's go and no-go trial counts, its raw reaction times and their reference
 * percentiles, and moves them through a binary stream. Counts, rates, median, mean and spread are
 * computed on every read through the instance's statistics helper and are never stored. Serialize
 * and Deserialize must keep the same field order.
 */
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Interfaces;
using Zalbezo.Common.Statistic;

namespace Nordenix.Common.Cloud;

public class ERPReactionTimeStats : IExternalSerializable
{
    // used to compute median, variance
    private readonly IStatistics _statistics;

    public ERPReactionTimeStats()
    {
        _statistics = new AccordStatistics();
    }

    // config of ERP
    public double Age { get; set; }

    public int NGo { get; set; }

    public int NNoGo { get; set; }

    public int NMissed { get; set; }

    public int NWrong { get; set; }

    /// <summary>
    /// Total trials minus misses and wrong responses; for example, NGo 80, NNoGo 20, NMissed 4 and
    /// NWrong 2 give 94.
    /// </summary>
    public int NCorrect => NGo + NNoGo - NMissed - NWrong;

    /// <summary>
    /// Wrong responses as a percent of no-go trials, so 2 of 20 gives 10.0. The division is in
    /// double, so an NNoGo of zero yields infinity or NaN rather than an exception.
    /// </summary>
    public double CommissionErrorRate => 100.0 * NWrong / NNoGo;

    /// <summary>
    /// Misses as a percent of go trials, so 4 of 80 gives 5.0.
    /// </summary>
    public double OmissionErrorRate => 100.0 * NMissed / NGo;

    public double[] ReactionTimes { get; set; }

    public double MedianAbsolute => _statistics.Median(ReactionTimes, false);

    public double MeanAbsolute => _statistics.Mean(ReactionTimes);

    /// <summary>
    /// Standard deviation of ReactionTimes around MeanAbsolute, so each read computes the mean
    /// first.
    /// </summary>
    public double VarianceAbsolute => _statistics.StandardDeviation(ReactionTimes, MeanAbsolute);

    public double MedianPercentile { get; set; }

    public Tuple<double, double> MedianReferenceRange { get; set; }

    public double VariancePercentile { get; set; }

    public Tuple<double, double> VariancenReferenceRange { get; set; }

    public void Serialize(BinaryWriter writer)
    {
        writer.Write(Age);
        writer.Write(NGo);
        writer.Write(NNoGo);
        writer.Write(NMissed);
        writer.Write(NWrong);

        ArrayHelpers.SaveAsBinary(ReactionTimes, writer);

        // reference distribution of reaction times
        writer.Write(MedianPercentile);
        // Both reference ranges must be set before writing; a null tuple throws here, after the
        // earlier fields are already in the stream.
        writer.Write(MedianReferenceRange.Item1);
        writer.Write(MedianReferenceRange.Item2);

        writer.Write(VariancePercentile);
        writer.Write(VariancenReferenceRange.Item1);
        writer.Write(VariancenReferenceRange.Item2);
    }

    public void Deserialize(BinaryReader reader)
    {
        Age = reader.ReadDouble();
        NGo = reader.ReadInt32();
        NNoGo = reader.ReadInt32();
        NMissed = reader.ReadInt32();
        NWrong = reader.ReadInt32();

        ReactionTimes = ArrayHelpers.FromBinaryReader1D(reader);

        // reference distribution of reaction times
        MedianPercentile = reader.ReadDouble();
        var lower = reader.ReadDouble();
        var upper = reader.ReadDouble();
        MedianReferenceRange = new Tuple<double, double>(lower, upper);

        VariancePercentile = reader.ReadDouble();
        lower = reader.ReadDouble();
        upper = reader.ReadDouble();
        VariancenReferenceRange = new Tuple<double, double>(lower, upper);
    }
}

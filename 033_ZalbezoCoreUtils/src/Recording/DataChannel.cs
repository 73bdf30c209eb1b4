using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Interfaces;
using System.Runtime.Serialization;

namespace Zalbezo.CoreUtils.Recording;

/// <summary>
/// A named signal sampled at SamplingRate. Data is marked IgnoreDataMember, so data contract
/// serialization carries only Name and SamplingRate.
/// </summary>
[Serializable]
public class DataChannel
{
    public string? Name { get; set; }

    /// <summary>
    /// Data is not serialized. To serialize, do it manually/async.
    /// </summary>
    [IgnoreDataMember]
    public double[]? Data { get; set; }
    /// <summary>
    /// Sampling rate of the data.
    /// </summary>
    public double SamplingRate { get; set; }

    /// <summary>
    /// Rounds to the nearest integer with ties to even, so 99.6 gives 100 and 250.5 gives 250.
    /// </summary>
    [IgnoreDataMember]
    public int SamplingRateInt => (int)Math.Round(SamplingRate);

    /// <summary>
    /// Time length of the data based on the sample rate and number of samples.
    /// </summary>
    public double TimeLength => Data?.Length / SamplingRate ?? 0;

    public DataChannel DeepCopy()
    {
        return new DataChannel
        {
            SamplingRate = SamplingRate,
            Name = Name,
            Data = Data.DeepCopy()
        };
    }

    /// <summary>
    /// Copies only the rate and the name, so Data stays null on the copy.
    /// </summary>
    public DataChannel DeepCopyWOdata()
    {
        return new DataChannel
        {
            SamplingRate = SamplingRate,
            Name = Name,
        };
    }

    public DataChannel UpSampleData(IResampler reSampler, int outputSamplingRate)
    {
        // The resampler works on floats, so the result keeps only float precision after it is
        // converted back. The input rate passed to it is the rounded SamplingRateInt.
        var data = Data.DeepCopy().ToFloat();
        return new DataChannel
        {
            Name = Name,
            SamplingRate = outputSamplingRate,
            Data = reSampler.Resample(data, SamplingRateInt, outputSamplingRate).ToDouble()
        };
    }
}

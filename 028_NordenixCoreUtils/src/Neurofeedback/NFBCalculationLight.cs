/*
 * Turns one measure of a neurofeedback protocol into a series of values taken from a spectrum
 * package. The package is given once to the constructor and read on every call. GetMeasureData
 * picks the measure by feedback and measure index and builds frequency and channel masks from its
 * bands and sites. It then averages the spectrum over the chosen channels and, after that, over
 * the band's frequencies. A band power measure returns that average directly, while a power ratio
 * measure divides the band 1 average by the band 2 average.
 */
using System;
using Nordenix.CoreUtils.Neurofeedback.Protocol;
using Zalbezo.Common.DataTypes;
using Zalbezo.CoreUtils.Helpers;

namespace Nordenix.CoreUtils.Neurofeedback
{
  public class NFBCalculationLight
  {

    private readonly Zalbezo.CoreUtils.Recording.RecordingSpectrumPackage _spectrumPackage;

    public NFBCalculationLight(Zalbezo.CoreUtils.Recording.RecordingSpectrumPackage spectrumPackage)
    {
      _spectrumPackage = spectrumPackage;
    }

    /// <summary>
    /// The indexes default to the first feedback and its first measure. An index out of range
    /// throws at the lookup.
    /// </summary>
    public double[] GetMeasureData(NFBProtocol protocol, int iFeedback = 0, int iMeasure = 0)
    {

      var measure = protocol.Feedbacks[iFeedback].Measures[iMeasure];

      // Every other measure type is rejected here with a plain Exception before the switch runs.
      if (measure.Type != MeasureType.SurfaceBandPower && measure.Type != MeasureType.SurfacePowerRatio)
      {
        throw new Exception("Only SurfaceBandPower and SurfacePowerRatio is supported for now.");
      }

      switch (measure.Type)
      {
        case MeasureType.SurfaceBandPower:

          var paramsSingleOutput = new MeasureParameters();

          var measureSingleBandPower = (SurfaceBandPower)measure;

          paramsSingleOutput.FreqMask = _spectrumPackage.GetFreqMask(measureSingleBandPower.Band.FMin, measureSingleBandPower.Band.FMax);
          paramsSingleOutput.ChannelMask = ArrayHelpers.RangeInt(0, 2);
          paramsSingleOutput.ChannelMask = ChannelHelper.GetChannelMask(_spectrumPackage.ChannelNames, measureSingleBandPower.Sites);

          // Channels are averaged first, so the frequency mask is applied to a single mean
          // spectrum and not to each channel.
          var meanChannelsOutput = _spectrumPackage.MeanOverChannels(paramsSingleOutput.ChannelMask);

          var singleBandPowerAvgOverFreq = Zalbezo.CoreUtils.Recording.RecordingSpectrumPackage.MeanOverFrequencies(meanChannelsOutput, paramsSingleOutput.FreqMask);
          
          return singleBandPowerAvgOverFreq;

        case MeasureType.SurfacePowerRatio:

          var paramsSingleRatio = new MeasureParameters();
          var surfacePowerRatio = (SurfacePowerRatio)measure;

          paramsSingleRatio.FreqMask = _spectrumPackage.GetFreqMask(surfacePowerRatio.Band1.FMin, surfacePowerRatio.Band1.FMax);
          // Both bands share one channel mask and one channel mean, so the ratio compares two
          // frequency ranges over the same sites.
          paramsSingleRatio.FreqMask2 = _spectrumPackage.GetFreqMask(surfacePowerRatio.Band2.FMin, surfacePowerRatio.Band2.FMax);
          paramsSingleRatio.ChannelMask = ChannelHelper.GetChannelMask(_spectrumPackage.ChannelNames, surfacePowerRatio.Sites);

          var meanChannelsOutput2 = _spectrumPackage.MeanOverChannels(paramsSingleRatio.ChannelMask);

          var band1AvgOverFreq = Zalbezo.CoreUtils.Recording.RecordingSpectrumPackage.MeanOverFrequencies(meanChannelsOutput2, paramsSingleRatio.FreqMask);
          var band2AvgOverFreq = Zalbezo.CoreUtils.Recording.RecordingSpectrumPackage.MeanOverFrequencies(meanChannelsOutput2, paramsSingleRatio.FreqMask2);

          // The output length follows the band 1 average.
          var result = new double[band1AvgOverFreq.Length];

          for (var i = 0; i < result.Length; i++)
          {
            // Each value is the band 1 average divided by the band 2 average at the same index.
            // For example, band 1 averages [4, 6] and band 2 averages [2, 3] give [2, 2].
            result[i] = band1AvgOverFreq[i] / band2AvgOverFreq[i];
          }

          return result;
      }




      throw new NotSupportedException();
    }
  }

}

/*
 * Neurofeedback controller that implements the NFBControllerBase overrides by delegating the
 * calculations to an injected INFBCalculation and pushing feedback values to an LSL outlet. After
 * a baseline calculation that returns an empty result, it loads two baseline EEG chunks from a
 * binary file in the session folder and then deletes that file. Feedback values go through an
 * outlet that must be started before SendStats is called, and the outlet is disposed on stop and
 * on Dispose. The smoothing filter comes from the injected services and runs at the chunk rate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Lsl;
using static Zalbezo.CoreUtils.Lsl.liblsl;
using Zalbezo.CoreUtils.Recording;
using Zalbezo.CoreUtils.SignalProcessing.Filters.Contract;
using Nordenix.CoreUtils.Neurofeedback.Protocol;

namespace Nordenix.CoreUtils.Neurofeedback
{
  public class NFBController : NFBControllerBase
  {
    private const string NFBBaselineEEGDataBinaryFileName = "NFBBaselineEEGData.bin";
    private readonly INFBCalculation _nfbCalculation;
    private readonly INFBControllerServices _services;

    public RecordingChunk BaselineFilteredRef { get; private set; }
    public RecordingChunk BaselineClean { get; private set; }

    private StreamOutlet _feedbackOutlet;

    protected override string CalculateBaselineParams(string baselineXDFPath, out double[,] stats)
    {
      var result = _nfbCalculation.CalculateBaselineParams(BaselineXDFPath, out stats);
      // An empty result counts as success and triggers the baseline EEG load. A non-empty string
      // is returned to the caller unchanged.
      if (result.IsNullOrEmpty())
      {
        _loadBaselineEEGData();
      }

      return result;
    }

    protected override void StartFeedbackOutlet(LSLStreamInfo feedbackStatStreamInfo)
    {
      _feedbackOutlet = new StreamOutlet(feedbackStatStreamInfo.ToInletInfo());
    }

    protected override FilterIIRBase GetSmoothingFilter(double smoothingCutOffFreq)
    {
      // The filter gets one value per chunk, so its rate is the sampling rate divided by the chunk
      // size. For example, 250 Hz with 25-sample chunks gives 10 Hz. The cast to double keeps this
      // from being integer division.
      return _services.LPFFactory(
        (double)CalculatorSettings.SamplingRate / SamplesPerChunk,
        smoothingCutOffFreq
      );
    }

    protected override void StopFeedbackOutlet()
    {
      _feedbackOutlet?.Dispose();
      // Clearing the field lets a later Dispose, or a second stop, skip the outlet safely through
      // the null check.
      _feedbackOutlet = null;
    }

    protected override string UpdateSlowActivityBand(double fMin, double fMax, out double[,] stats)
    {
      return _nfbCalculation.UpdateSlowActivityBand(fMin, fMax, out stats);
    }

    protected override double[,] FeedChunkGetFeedback(double[,] data, out double[,] chunkFilteredReferenced,
      out double[,] chunkClean)
    {
      return _nfbCalculation.SendSessionData(data, out chunkFilteredReferenced, out chunkClean);
    }

    protected override void SendStats(NFBProtocol protocol, List<double[]> lslChunk)
    {
      double[] values = protocol.LSLChunk2Array(lslChunk);

      // Calling this before StartFeedbackOutlet or after StopFeedbackOutlet throws, after the
      // chunk has already been converted.
      if (_feedbackOutlet == null)
      {
        throw new Exception("feedback outlet is null.");
      }

      _feedbackOutlet.push_sample(values);
    }

    protected override double[,] FeedChunkGetFilteredReferencedData(double[,] data)
    {
      return _nfbCalculation.SendBaselineData(data);
    }

    public NFBController(IEEGDataSource eegDataSource, INFBCalculation nfbCalculation,
      INFBControllerServices nfbControllerServices)
      : base(eegDataSource)
    {
      _services = nfbControllerServices;
      _nfbCalculation = nfbCalculation;
    }

    /// <summary>
    /// Private methods
    /// </summary>
    private void _loadBaselineEEGData()
    {
      var filePath = Path.Combine(CalculatorSettings.SessionFolder, NFBBaselineEEGDataBinaryFileName);
      // The file holds two chunks back to back, filtered-referenced first and clean second, so the
      // reads must keep this order. Both chunks get the same referenced labels.
      using (BinaryReader reader = new BinaryReader(File.Open(filePath, FileMode.Open)))
      {
        BaselineFilteredRef =
          RecordingChunk.FromBinaryReader(reader, CalculatorSettings.SamplingRate);
        BaselineFilteredRef.UpdateChannelNames(ReferencedFilteredLabels);

        BaselineClean =
          RecordingChunk.FromBinaryReader(reader, CalculatorSettings.SamplingRate);
        BaselineClean.UpdateChannelNames(ReferencedFilteredLabels);
      }

      // Errors from the delete are ignored, so a leftover file does not undo a load that has
      // already succeeded.
      try
      {
        File.Delete(filePath);
      }
      catch (Exception) { }
    }

    protected override List<string> WakeUp()
    {
      return _nfbCalculation.Wakeup();
    }

    protected override void SendCalculatorSettings()
    {
      CalculatorSettings.ToAppDataBinaryFile();
    }

    public override void Dispose()
    {
      // Returning early when already disposed makes the base cleanup and the outlet cleanup run
      // only once.
      if (Disposed)
      {
        return;
      }

      base.Dispose();

      _feedbackOutlet?.Dispose();
      _feedbackOutlet = null;
    }
  }
}

/*
 * Runs a source calculator on the first input's data and returns its source magnitudes as the
 * block output. The constructor and every runtime property change reset the calculator from the
 * settings' CalculationSettings. GenerateMetaData records the input data rate, which DoProcessing
 * uses in single-time mode to emit about one result per that many samples and return null in
 * between.
 */
using System.Collections.Generic;
using Accord.Math;
using Zalbezo.CascadeProcessing;
using Zalbezo.Common.Inverse.CascadeProcessing.Settings;
using Zalbezo.Common.Inverse.SourceModel;

namespace Zalbezo.Common.Inverse.CascadeProcessing.Engines
{
  public class LORETABlock : ProcessingBlockBase
  {
    private readonly SourceCalculatorBase _loreta;
    /// <summary>
    /// Samples counted since the last single-time result, carried across calls.
    /// </summary>
    private int _skip;
    private int _inputRate;

    public LORETABlock
      (LORETABlockSettings settings, SourceCalculatorBase loreta)
      : base(settings)
    {
      _loreta = loreta;
      _loreta.Reset(settings.CalculationSettings);
    }

    protected override double[,] DoProcessing(List<double[,]> inputData)
    {
      var settings = (LORETABlockSettings)Settings;
      var samples = inputData[0].GetLength(1);

      if (settings.CalculationSettings.TimeOutput == TimeOutputType.SingleTime)
      {
        // With an input rate of 250 and 100-sample chunks, _skip goes 100 and 200 (null both
        // times), then 300 emits and leaves 50, so the remainder carries into the next window.
        _skip += samples;
        if (_skip < _inputRate)
          return null;
        _skip -= _inputRate;
      }

      var n = settings.CalculationSettings.TimeOutput == TimeOutputType.AllTimes ? samples : 1;
      // Takes a fixed row range starting at row 0 and either every column (AllTimes) or only the
      // first (SingleTime).
      var decimatedData = inputData[0].Get(0, 19, 0, n);

      _loreta.CalcSourceMagnitudes(decimatedData, false);
      return _loreta.GetSourceMagnitudes();
    }

    public override void PlayTimePropertyChanged(string propertyName, object value)
    {
      base.PlayTimePropertyChanged(propertyName, value);
      _loreta.Reset(((LORETABlockSettings)Settings).CalculationSettings);
    }

    protected override MetaDataEventArgs GenerateMetaData()
    {
      _inputRate = (int)InputMetaData[0].ProcMetaData.DataRate;
      return base.GenerateMetaData();
    }
  }
}

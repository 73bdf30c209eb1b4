/*
 * Block that merges its inputs into one matrix and can normalize, weight and reduce it.
 * DoProcessing concatenates all inputs, passes them through the Normalizer when one exists, and
 * multiplies each row by its weight unless weighting is off. Depending on Scheme, it then returns
 * all rows, their RowSum, or that sum divided by the row count. The normalizer needs the input
 * data rate, so it exists only after GenerateMetaData has run with Normalize set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Accord.Math;
using Zalbezo.CascadeProcessing.Settings.SignalManipulation;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Interfaces;
using Zalbezo.CoreUtils.SignalProcessing.Buffered;

namespace Zalbezo.CascadeProcessing.Engines.SignalManipulation;

/// <summary>
///     Calculates combinations of the input's channels
/// </summary>
public class CombinerEngine : ProcessingBlockBase
{
	/// <summary>
	/// True when Weights is null or every weight equals 1, which lets DoProcessing skip the
	/// multiplication. For example, weights {1,1,1} skip weighting, while {1,0.5,1} keep it.
	/// </summary>
	private readonly bool               _noWeighting;
	private readonly IStatistics         _statsEngine;
	/// <summary>
	/// Null unless Normalize is set and GenerateMetaData has run; DoProcessing passes the data
	/// through it only when it is present.
	/// </summary>
	private          Normalizer? _normalizer;

    public CombinerEngine(CombinerBlockSettings settings, IStatistics statsEngine) : base(settings)
    {
		_statsEngine = statsEngine;
	
		if (settings.Weights == null)
		{
			_noWeighting = true;
			return;
		}

		if (settings.Weights.All(w => w == 1)){
			_noWeighting = true;
		}
    }

    /// <summary>
    /// Scales row i by Weights[i], so Weights must have at least as many entries as there are
    /// concatenated rows or indexing throws. For example, weights {2,0.5} on rows [1,2] and [4,4]
    /// give [2,4] and [2,2].
    /// </summary>
    private double[,] _weigh(double[,] data)
    {
        int nRows = data.GetLength(0);
        int nCols = data.GetLength(1);

        var settings = (CombinerBlockSettings) Settings;

        var res = new double[nRows, nCols];

        for (var i = 0; i < nRows; i++){
            for (var j = 0; j < nCols; j++){
                res[i, j] = settings.Weights![i] * data[i, j];
            }
        }

        return res;
    }

    protected override double[,] DoProcessing(List<double[,]> inputData)
    {
        var settings = (CombinerBlockSettings) Settings;

        //concatenate inputs
        var xx = Concatenate(inputData);

        //handle normalize
        var normalizedandcombined = _normalizer == null ? xx : _normalizer.DoProcessing(xx);

        //handle weighting
        var weighted = _noWeighting ? normalizedandcombined : _weigh(normalizedandcombined);

        //return raw
        if (settings.Scheme == CombineScheme.OutputAllChannels){
            return weighted;
        }

        // Rows are added into a single total. Any scheme other than OutputAllChannels and
        // OutputSumOftheChannels then divides that total by the row count; for example, 4 rows
        // whose values sum to 8 give 2.
        var sums = RowSum(weighted); //shortcut summing engine

        return settings.Scheme == CombineScheme.OutputSumOftheChannels ? sums : Elementwise.Divide(sums, weighted.GetLength(0));
    }

    protected override MetaDataEventArgs GenerateMetaData()
    {
        var settings = (CombinerBlockSettings) Settings;

        if (settings.Normalize)
        {
	        // The data format and data rate are taken from input 0 only. Buffer length, output
	        // range and CommonRange come from the block settings.
	        _normalizer = new(new()
                         {
	                         DataFormat = Settings.GetInputLabels(0).DataFormat,
	                         DataRate   = InputMetaData[0].ProcMetaData.DataRate,
	                         BufferTimems = settings.NormalizationBufferLengthms,
	                         MapMin = settings.NormalizeMin,
	                         MapMax = settings.NormalizeMax,
	                         CommonRange = settings.CommonRange
                         }, _statsEngine);
        }

        return base.GenerateMetaData();
    }
}

/*
 * Computes LORETA source magnitudes from a model's channel data over a sample window. Two
 * calculators are kept: one reset for all voxels and all times, used by Calculate, and one
 * restricted to a selected Brodman area, used by CalculateActivityLevel and re-targeted through
 * SetSubLoretaBrodmanArea. Both public methods first pass the requested window through
 * _adjustWindowRange, which clamps it to the data and caps its width around its midpoint, then
 * copy that slice into a 2D array for the calculator.
 */
using System.Collections.Generic;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Services.Interfaces;
using Zalbezo.CoreUtils.SignalProcessing.Filters.Contract;
using Zalbezo.Common.Inverse.CascadeProcessing.Settings;
using Zalbezo.Common.Inverse.SourceModel;
using Zalbezo.Common.Inverse.SourceModel.Loreta2394Model;
using Zalbezo.Common.DataTypes.Eeg;
using Zalbezo.Common.DataTypes.Enums;
using Nordenix.CoreUtils.EEGProcessing;
using Nordenix.CoreUtils.InverseProcessing;
using Zalbezo.CoreUtils.SignalProcessing;

namespace MelroTor.Scenarios.Document.Calculators;

public class BrainDataCalculator
{
    /// <summary>
    /// Width cap in samples: when the clamped end minus start exceeds this, _adjustWindowRange
    /// recentres a window of this width on the midpoint.
    /// </summary>
    private const int MaxIndexCountForLoreta = 7680 * 2;

    private readonly Loreta2394Calculator _loreta;
    private readonly Loreta2394Calculator _subLoreta;
    private readonly ViewASurfaceDataModel _model;
    private readonly IDSPServices _dspService;

    private double[,] _getFilteredData(int fromIndex, int toIndex)
    {
        if (fromIndex >= _model.ViewASeazonedData[0].Length)
            fromIndex = 0;

        if (toIndex >= _model.ViewASeazonedData[0].Length)
            toIndex = _model.ViewASeazonedData[0].Length - 1;


        var data = _model.ViewASeazonedData.To2DArray(fromIndex, toIndex);
        var loretaFilterSettings = InverseSolutionHelper.GetLORETAFilterSettings(_model.NotchType);
        var filterPack = _dspService.CreateMultiChannelIIRFilter(loretaFilterSettings, data.GetLength(0), _model.SamplingRate);
        filterPack.FilterInPlace(data);


        return data;
    }


    public BrainDataCalculator(
        ViewASurfaceDataModel model,
        int selectedAreaIndex,
        IDSPServices dspService)
    {
        _model = model;
        _dspService = dspService;
        _loreta = new Loreta2394Calculator();
        _loreta.Reset(new SourceCalculationSettings()
        {
            VoxelOutput = VoxelOutputType.AllVoxels,
            TimeOutput = TimeOutputType.AllTimes
        });
        _subLoreta = new Loreta2394Calculator();
        // Applies the initial area choice; -1 leaves the sub calculator with no output selection
        // at all.
        SetSubLoretaBrodmanArea(selectedAreaIndex);
    }

    public void SetSubLoretaBrodmanArea(int areaIndex)
    {
        var selections = new List<LORETAOutputSelection>();
        // -1 means no area, so the reset below receives an empty selection list.
        if (areaIndex != -1)
        {
            selections.Add(new LORETAOutputSelection()
            {
                AtlasIndex = 2, // Brodman Area
                AreaIndex = areaIndex,
                CalculationType = VoxelCalculationType.SumOfVoxelsMagnitude
            });
        }


        _subLoreta.Reset(new SourceCalculationSettings()
        {
            VoxelOutput = VoxelOutputType.SelectedArea,
            OutputSelections = [.. selections]
        });
    }

    /// <summary>
    /// A null toIndex means through the last sample. The clamped slice goes to the all-voxel
    /// calculator unfiltered, and its source magnitudes are returned as they come.
    /// </summary>
    public double[,] Calculate(int fromIndex, int? toIndex)
    {
        int chunkToIndex = _adjustWindowRange(fromIndex, toIndex, out int chunkFromIndex);

        var chunckedInput = _model.ViewASeazonedData.To2DArray(chunkFromIndex, chunkToIndex);

        _loreta.CalcSourceMagnitudes(chunckedInput, false);
        return _loreta.GetSourceMagnitudes();
    }

    private int _adjustWindowRange(int fromIndex, int? toIndex, out int fromIndexOut)
    {
        int maxPossibleIndex = _model.ViewASeazonedData[0].Length;

        // A null end defaults to the last sample and a negative start is raised to 0.
        int toIndexOut = toIndex ?? maxPossibleIndex - 1;

        fromIndexOut = fromIndex >= 0 ? fromIndex : 0;

        // An end past the data is pulled back to the last index, and an end before the start
        // collapses the window to that single start index.
        if (toIndexOut >= maxPossibleIndex)
            toIndexOut = maxPossibleIndex - 1;

        if (toIndexOut < fromIndexOut)
            toIndexOut = fromIndexOut;


        // Windows no wider than the cap pass unchanged. Example with 40000 samples, from 0 and to
        // null: to becomes 39999, the width 39999 exceeds 15360, so the middle is 19999 and the
        // window becomes 12319 to 27679.
        if (toIndexOut - fromIndexOut <= MaxIndexCountForLoreta)
            return toIndexOut;


        int middle = fromIndexOut + (toIndexOut - fromIndexOut) / 2;
        // Because the original width exceeds the cap, the recentred window always stays inside the
        // already clamped range.
        toIndexOut = middle + (MaxIndexCountForLoreta / 2);

        if (toIndexOut >= maxPossibleIndex)
            toIndexOut = maxPossibleIndex - 1;

        fromIndexOut = middle - (MaxIndexCountForLoreta / 2);
        if (fromIndexOut < 0)
            fromIndexOut = 0;

        return toIndexOut;
    }

    /// <summary>
    /// Returns null when the model or its data is missing or empty, or when the sub calculator
    /// yields no magnitudes.
    /// </summary>
    public double[] CalculateActivityLevel(int fromIndex, int? toIndex)
    {
        if (_model == null) return null;
        if (_model.ViewASeazonedData.IsNullOrEmpty()) return null;
        if (_model.ViewASeazonedData[0].Length == 0) return null;


        int chunkToIndex = _adjustWindowRange(fromIndex, toIndex, out int chunkFromIndex);

        var chunckedInput = _model.ViewASeazonedData.To2DArray(chunkFromIndex, chunkToIndex);

        _subLoreta.CalcSourceMagnitudes(chunckedInput, false);

        //SubLoreta calculator has 1 BrodmanArea. Need to contract.
        var allBrodMans = _subLoreta.GetSourceMagnitudes();

        if (allBrodMans == null) return null;

        // A single column is taken as one value: it goes into slot 0 of an array sized to the
        // Nordenix band count, and the other slots stay 0.
        if (allBrodMans.GetLength(1) == 1)
        {
            var activityLevels = new double[Zalbezo.Common.DataTypes.Eeg.BandDefinition.NordenixBandDefinitions().Bands.Count];
            activityLevels[0] = allBrodMans[0, 0];
            return activityLevels;
        }
        else
        {
            // With several columns, row 0 is treated as a time series, its absolute band power is
            // computed, and column 0 of the result is returned.
            var calculator = new NordenixPowerBasedSpectralVariableCalculator();
            calculator.SetSpectrumInfo(_model.SamplingRate, _model.SamplingRate);
            var options = new PowerBasedSpectralVariableCalculationOptions()
            {
                UseTimeDomainDataForPowerCalculation = true,
                VariableType = PowerSpectralVariableType.AbsoluteBandPower,
                TimeDomainData = allBrodMans.GetRowsAsList([0]),
                PowerSpectrum = null,
            };
            var bandPowers = calculator.Calculate(options);
            return bandPowers.GetColumn(0);
        }
    }
}

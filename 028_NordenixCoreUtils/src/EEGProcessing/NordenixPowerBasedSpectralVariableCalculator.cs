/*
 * Extends the base power calculator with band power ratios. Each ratio is a pair of band indices
 * into the base class's Power rows and BandsDefinition, and labels and JPEG file names are built
 * from those band labels. A PowerRatios request first has the base compute absolute band power,
 * then divides one band row by another point by point. Every other variable type goes straight to
 * the base.
 */
using System;
using System.Collections.Generic;
using Zalbezo.CoreUtils.SignalProcessing;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.Common.DataTypes.Eeg;

namespace Nordenix.CoreUtils.EEGProcessing
{
    public class NordenixPowerBasedSpectralVariableCalculator : PowerBasedSpectralVariableCalculator
    {
        private readonly List<Tuple<int, int>> _powerRatioBands;

        /// <summary>
        /// Twelve (numerator, denominator) band index pairs. The largest index is 9, so the band
        /// set in use must have at least ten bands.
        /// </summary>
        public static List<Tuple<int, int>> GetDefaultBandRatios()
        {
            return new List<Tuple<int, int>>
            {
                new Tuple<int, int>(0,1),
                new Tuple<int, int>(0,2),
                new Tuple<int, int>(0,5),
                new Tuple<int, int>(0,9),
                new Tuple<int, int>(1,2),
                new Tuple<int, int>(1,5),
                new Tuple<int, int>(1,6),
                new Tuple<int, int>(1,7),
                new Tuple<int, int>(1,9),
                new Tuple<int, int>(2,5),
                new Tuple<int, int>(2,9),
                new Tuple<int, int>(5,9)
            };
        }

        public int NBandRatio { get; }

        /// <summary>
        /// The label is the numerator band label, a slash, then the denominator label. iPowerRatio
        /// must be below NBandRatio.
        /// </summary>
        public string GetPowerRatioLabel(int iPowerRatio)
        {
            var (indexA, indexB) = _powerRatioBands[iPowerRatio];
            var labelA = BandsDefinition.Bands[indexA].Label;
            var labelB = BandsDefinition.Bands[indexB].Label;
            return labelA + "/" + labelB;
        }

        /// <summary>
        /// Both slash kinds become hyphens, so a label A/B gives A-B.jpeg.
        /// </summary>
        public static string PowerRatioLabel2FileName(string label)
        {
            return label.Replace("/", "-")
                .Replace("\\", "-")
                + ".jpeg";
        }

        /// <summary>
        /// Same mapping with a NoLegend suffix, so A/B gives A-BNoLegend.jpeg.
        /// </summary>
        public static string PowerRatioLabel2FileNameNoLegend(string label)
        {
            return label.Replace("/", "-")
                .Replace("\\", "-")
                + "NoLegend.jpeg";
        }

        public List<string> GetAllPowerRatioLabels()
        {
            var nRatios = _powerRatioBands.Count;
            var result = new List<string>(nRatios);
            for (var i = 0; i < nRatios; i++)
            {
                result.Add(GetPowerRatioLabel(i));
            }
            return result;
        }

        /// <summary>
        /// The ratio list is kept by reference, not copied, and NBandRatio is fixed to its count at
        /// construction.
        /// </summary>
        public NordenixPowerBasedSpectralVariableCalculator(List<Tuple<int, int>> powerRatioBands) : base(BandDefinition.NordenixBandDefinitions())
        {
            _powerRatioBands = powerRatioBands;
            NBandRatio = _powerRatioBands.Count;
        }

        public NordenixPowerBasedSpectralVariableCalculator() : this(GetDefaultBandRatios())
        {

        }

        public override double[][] Calculate(PowerBasedSpectralVariableCalculationOptions options)
        {
            if (options.VariableType == PowerSpectralVariableType.PowerRatios)
            {
                // The returned array is dropped. _calcPowerRatios then reads Power, so this call
                // has to leave Power filled.
                base.Calculate(new PowerBasedSpectralVariableCalculationOptions
                {
                    VariableType = PowerSpectralVariableType.AbsoluteBandPower,

                    UseTimeDomainDataForPowerCalculation = options.UseTimeDomainDataForPowerCalculation,
                    PowerSpectrum = options.PowerSpectrum,
                    TimeDomainData = options.TimeDomainData
                });

                return _calcPowerRatios();
            }
            else
            {
                return base.Calculate(options);
            }
        }

        public override double[][] CalculateExpress(PowerSpectralVariableType variableType)
        {
            if (variableType == PowerSpectralVariableType.PowerRatios)
            {
                // The express path reuses Power from an earlier Calculate call and refuses to run
                // before one.
                if (Power == null)
                {
                    throw new Exception("calculate Power first");
                }
                return _calcPowerRatios();
            }
            else
            {
                return base.CalculateExpress(variableType);
            }
        }

        private double[][] _calcPowerRatios()
        {
            var result = new double[NBandRatio][];
            // The point count comes from the first band row, and every band row is read at the
            // same points.
            var nPoints = Power[0].Length;
            for (var iPowerRatio = 0; iPowerRatio < NBandRatio; iPowerRatio++)
            {
                var variableA = new double[nPoints];
                for (var iPoint = 0; iPoint < nPoints; iPoint++)
                {
                    var topPwr = Power[_powerRatioBands[iPowerRatio].Item1][iPoint];
                    var botPwr = Power[_powerRatioBands[iPowerRatio].Item2][iPoint];
                    // A denominator at or below 1e-9 gives 0 instead of a division. For example,
                    // 4.0 over 2.0 gives 2.0, while a denominator of 0 gives 0.
                    variableA[iPoint] = (botPwr > 1e-9) ? (topPwr / botPwr) : 0;
                }
                result[iPowerRatio] = variableA;
            }

            return result;
        }
    }
}

/*
 * Converts QEEG measures into z-scores by evaluating a quadratic a·x² + b·x + c for each electrode
 * and band. The coefficients come from a binary stream and cover four measure kinds: 1 Hz power,
 * band power, relative power and power ratio. Each coefficient set is a list of pages, and
 * _getPageIndex picks the page from montage, condition and a bucketed age. The constructor must
 * read the four sets in that exact order. Band and 1 Hz power are converted to decibels before
 * fitting, while relative power and ratios are fitted as given.
 */
using System;
using System.IO;
using Zalbezo.CoreUtils.Helpers;
using Nordenix.Common.CascadeProcessing.Settings;

namespace Nordenix.CoreUtils.ZScoreProcessing {
	public class NgFitMeasures {
		public enum BandZScoreMethod {
			Average,
			QuadFit
		}

        public const BandZScoreMethod BandScoreMethod = BandZScoreMethod.QuadFit;
		

		private readonly ZScoreQuadFitCoefficients _power1HzCoefficients;
		private readonly ZScoreQuadFitCoefficients _bandPowerCoefficients;
		private readonly ZScoreQuadFitCoefficients _relativePowerCoefficients;
		private readonly ZScoreQuadFitCoefficients _powerRatioCoefficients;

		/// <summary>
		/// Example: val 2 with coefficients 1, 3 and −4 gives 4 + 6 − 4 = 6.
		/// </summary>
		private double _quad(double val, double p1, double p2, double p3) {
			return val * val * p1 + val * p2 + p3;
		}


		/// <summary>
		/// Ages up to 14 map to themselves; older ages fall into buckets 15 to 21, so each montage
		/// and condition block holds 22 slots. Example: age 30 gives 19, and age 60 gives 21.
		/// </summary>
		private int _getAgeIndex(int age) {
			if (age <= 14) {
				return age;
			}

			if (age <= 16) {
				return 15;
			}

			if (age <= 19) {
				return 16;
			}

			if (age <= 24) {
				return 17;
			}

			if (age <= 29) {
				return 18;
			}

			if (age <= 34) {
				return 19;
			}

			if (age <= 44) {
				return 20;
			}

			return 21;
		}

		private int _getPageIndex(HeadMapZScoreCalculationSpecification specs) {
			int ageIndex = _getAgeIndex(specs.AgeAtRecording);
			// The montage position comes from MontageHelper.ZScoreAvailableMontages; a montage not
			// in that list throws ArgumentException.
			int montageIndex = MontageHelper.ZScoreAvailableMontages.FindIndex(type => type == specs.Montage);
			if (montageIndex < 0)
				throw new ArgumentException("invalid montage for z score calculation: " + specs.Montage, "specs");

			// Every condition other than EyesClosed uses the eyes-open half.
			int conditionIndex = specs.Condition != ZScoreCondition.EyesClosed ? 1 : 0;
			// Pages are laid out montage first, with 44 pages per montage and 22 per condition.
			// Example: montage 1, eyes open, age 30 gives 44 + 22 + 19 = 85.
			return montageIndex * (22 * 2) + conditionIndex * 22 + ageIndex;
		}
			
		private int[] _getBandFreqIndices(int iBand) {
			// Maps band indices 0 to 9 onto lists of frequency indices, and several lists overlap.
			// Band 5 covers 11 to 23, which bands 6, 7 and 8 split into 11–13, 14–16 and 17–23.
			// Any other band index throws.
			switch (iBand) {
				case 0: 
					return new [] { 0, 1, 2 };
				case 1:
					return new[] { 3, 4, 5, 6 };
				case 2:
					return new[] { 7, 8, 9, 10 };
				case 3:
					return new[] { 7, 8 };
				case 4:
					return new[] { 9, 10 };
				case 5:
					return new[] { 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23 };
				case 6:
					return new[] { 11, 12, 13 };
				case 7:
					return new[] { 14, 15, 16 };
				case 8:
					return new[] { 17, 18, 19, 20, 21, 22, 23 };
				case 9:
					return new[] { 24, 25, 26, 27, 28 };
				default:
					throw new ArgumentException();


			}
		}

		/// <summary>
		/// The four coefficient sets are read back to back, so the stream must hold them in this
		/// order: 1 Hz power, band power, relative power, power ratio.
		/// </summary>
		public NgFitMeasures(BinaryReader reader) {
			_power1HzCoefficients = new ZScoreQuadFitCoefficients(reader);
			_bandPowerCoefficients = new ZScoreQuadFitCoefficients(reader);
			_relativePowerCoefficients = new ZScoreQuadFitCoefficients(reader);
			_powerRatioCoefficients = new ZScoreQuadFitCoefficients(reader);
		}

		/// <summary>
		/// Coefficients are indexed [electrode, band], the reverse of data and zScores, which are
		/// [band][electrode]. Exactly 19 electrodes are processed whatever the array sizes are.
		/// </summary>
		private void _getQuadFit(ZScoreQuadFitCoefficients fitCoefficients, double[][] data,double[][] zScores, HeadMapZScoreCalculationSpecification specs, int nBand) {
			var pageIndex = _getPageIndex(specs);
			var p1 = fitCoefficients.P1[pageIndex];
			var p2 = fitCoefficients.P2[pageIndex];
			var p3 = fitCoefficients.P3[pageIndex];
            for (int iElectrode = 0; iElectrode < 19; iElectrode++) {
				for (int iBand = 0; iBand < nBand; iBand++) {
					var powerVal = data[iBand][iElectrode];
					zScores[iBand][iElectrode] = _quad(powerVal, p1[iElectrode,iBand], p2[iElectrode,iBand], p3[iElectrode,iBand]);
				}
			}
		}

		public void GetRelativePower(HeadMapZScoreCalculationSpecification specs, double[][] zScores) {
            // Fits specs.Data directly over 10 bands, with no log conversion.
            _getQuadFit(_relativePowerCoefficients, specs.Data, zScores, specs, 10);
		}

		public void GetPowerRatio(double[][] data, HeadMapZScoreCalculationSpecification specs, double[][] zScores) {
            // Fits caller-supplied data over 10 bands, again with no log conversion.
            _getQuadFit(_powerRatioCoefficients, data, zScores, specs, 10);
		}

		public void GetBandScore(double[][] data, double[][] zScores, HeadMapZScoreCalculationSpecification specs) {
			var pageIndex = _getPageIndex(specs);
			var p1 = _bandPowerCoefficients.P1[pageIndex];
			var p2 = _bandPowerCoefficients.P2[pageIndex];
			var p3 = _bandPowerCoefficients.P3[pageIndex];
            for (int iElectrode = 0; iElectrode < 19; iElectrode++) {
                for (int iBand = 0; iBand < 10; iBand++) {
					var powerVal = data[iBand][iElectrode] ;
					// Band power is fitted in decibels: a power of 100 gives x = 20, and zero
					// power gives negative infinity.
					zScores[iBand][iElectrode] = _quad(10 * Math.Log10(powerVal), p1[iElectrode, iBand], p2[iElectrode, iBand], p3[iElectrode, iBand]);
				}
			}
		}

		public void Get1HzZScore(double[][] data, double[][] zScores, HeadMapZScoreCalculationSpecification specs) {
			var pageIndex = _getPageIndex(specs);
			var p1 = _power1HzCoefficients.P1[pageIndex];
			var p2 = _power1HzCoefficients.P2[pageIndex];
			var p3 = _power1HzCoefficients.P3[pageIndex];
            for (int iElectrode = 0; iElectrode < 19; iElectrode++) {
                // Covers 30 bands, so data and zScores need at least 30 rows of 19 columns.
                for (int iBand = 0; iBand < 30; iBand++) {
					var powerVal = data[iBand][iElectrode];
					var logVal = 10 * Math.Log10(powerVal);
					zScores[iBand][iElectrode] = _quad(logVal, p1[iElectrode, iBand], p2[iElectrode, iBand], p3[iElectrode, iBand]);
				}
			}
		}
	}
}

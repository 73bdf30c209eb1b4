/*
 * Loads polynomial age-fit coefficients from a binary file and uses them to turn QEEG values into
 * z-scores. FromFile checks a header value and the montage count, reads an age vector, then builds
 * a nested list of condition, then montage, then one PolyFitQEEG per value in the age vector, each
 * read with the file's polynomial order. CalcZScores chooses an entry by condition, mapped montage
 * and QEEG type index. For each band and electrode it evaluates a straight-line fit in age for
 * both mean and standard deviation, then writes (value − mean) / std into the caller's array.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Accord;
using Zalbezo.CoreUtils.Helpers;
using Nordenix.Common.CascadeProcessing.Settings;


namespace Nordenix.CoreUtils.ZScoreProcessing.BlobAgeFit {
    public class AgeInterpolatedZScores : List<PolyFitCondition> {
        /// <summary>
        /// The constructor is private, so instances come only from FromFile; size is the initial
        /// capacity.
        /// </summary>
        private AgeInterpolatedZScores(int size) : base(size) { }
        public static AgeInterpolatedZScores FromFile(string filePath)
        {
            using (var reader = new BinaryReader(File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.Read)))
            {
                int header = reader.ReadInt32();
                // The first int must equal the expected header constant; any other value rejects
                // the file before anything more is read.
                if (header != 0x180B)
                {
                    throw new Exception("header error");
                }
                int polyOrder = reader.ReadInt32();
                int numberOfConditions = reader.ReadInt32();
                int numberOfMontages = reader.ReadInt32();
                // The stored montage count must equal the count in
                // MontageHelper.ZScoreAvailableMontages, otherwise loading fails.
                if (numberOfMontages != MontageHelper.ZScoreAvailableMontages.Count)
                {
                    throw new Exception("montage count mismatch");
                }
                // The length of the age vector sets how many PolyFitQEEG entries each montage
                // holds.
                var ages = ArrayHelpers.ReadIntVectorFromReader(reader);
                int numberOfAges = ages.Length;

                var azScores = new AgeInterpolatedZScores(numberOfConditions);
                
                for (int iCondition = 0; iCondition < numberOfConditions; iCondition++)
                {
                    var condition = new PolyFitCondition(numberOfMontages);
                    for (int iMontage = 0; iMontage < numberOfMontages; iMontage++)
                    {
                        var montage = new PolyFitMontage(numberOfAges);
                        for (int iAge = 0; iAge < numberOfAges; iAge++)
                        {
                            // Entries are read in condition, montage, age order, so the file must
                            // nest the same way. Each entry consumes order+1 mean matrices
                            // followed by order+1 std matrices.
                            PolyFitQEEG pfQeeg = PolyFitQEEG.FromBinaryReader(reader, polyOrder);
                            montage.Add(pfQeeg);
                        }
                        condition.Add(montage);
                    }
                    azScores.Add(condition);
                }
                return azScores;
            }
        }

        /// <summary>
        /// convert the montage type into a proper index for lookup
        /// </summary>
        /// <param name="montage"></param>
        /// <returns></returns>
        private int _getMontageIndex(MontageType montage)
        {
            int montageIndex;
            // Maps montages onto three stored slots: linked ears to 0, Schneider to 2, and
            // Laplacian, both bipolar types and every other montage to 1.
            switch (montage)
            {
                case MontageType.LinkedEars:
                    montageIndex = 0;
                    break;
                case MontageType.LaplacianMontage:
                case MontageType.Bipolar:
                case MontageType.BipolarLongitudinal:
                    montageIndex = 1;
                    break;
                case MontageType.Schneider:
                    montageIndex = 2;
                    break;
                default:
                    montageIndex = 1; //if the montage is custom in nature, then treat this index as a average montage because any montage except ear linked should be mapped into this.
                    break;
            }
            return montageIndex;
        }


        public void CalcZScores(double[][] res, HeadMapZScoreCalculationSpecification specs, int[] onlyTheseBands)
        {
            // For 1 Hz power the band count is capped at res.Length, so a shorter result array
            // limits the bands; other QEEG types use the full Data length.
            int nBands = specs.QeegType == QEEGType.Power1Hz ? specs.Data1Hz.Length : specs.Data.Length;
            if (specs.QeegType == QEEGType.Power1Hz && res.Length < nBands)
            {
                nBands = res.Length;
            }
            var data = specs.QeegType == QEEGType.Power1Hz ? specs.Data1Hz : specs.Data;
            // The electrode count always comes from Data[0], even for 1 Hz power.
            int nElectrodes = specs.Data[0].Length;
            int iCondition = (int)specs.Condition;
            int iMontage = _getMontageIndex(specs.Montage);
            int iQeeg = (int)specs.QeegType;
            
            // The third index is the QEEG type's enum value.
            var pfQeeg = this[iCondition][iMontage][iQeeg];
            // A null or empty band filter means every band from 0 to nBands−1; otherwise only the
            // listed indices are written.
            foreach (var iBand in CollectionHelper.IsNullOrEmpty(onlyTheseBands) ? ArrayHelpers.RangeInt(0, nBands) : onlyTheseBands)
            {

                for (int iElectrode = 0; iElectrode < nElectrodes; iElectrode++)
                {
                    var value = data[iBand][iElectrode];
                    if (specs.QeegType == QEEGType.Power || specs.QeegType == QEEGType.Power1Hz)
                    {
                        // Power types are compared in decibels: a power of 100 becomes 20, and
                        // zero power gives negative infinity.
                        value = 10 * Math.Log10(value);
                    }

                    // Only coefficient matrices [0] and [1] are used, as [0]·age + [1]. Example:
                    // mean coefficients 0.5 and 10 at age 30 give 25; std coefficients 0 and 2
                    // give 2; a value of 28 then yields z = (28 − 25) / 2 = 1.5.
                    var avgExpected = pfQeeg.MeanCoefficients[0][iBand, iElectrode] * specs.AgeAtRecording + pfQeeg.MeanCoefficients[1][iBand, iElectrode];
                    var stdExpected = pfQeeg.StdCoefficients[0][iBand, iElectrode] * specs.AgeAtRecording + pfQeeg.StdCoefficients[1][iBand, iElectrode];
                    // A zero expected std gives infinity or NaN rather than an exception.
                    var z = (value - avgExpected) / stdExpected;
                    res[iBand][iElectrode] = z;
                }
            }
        }
    }
}

/*
 * Computes QEEG z-scores from precomputed mean and standard-deviation tables stored for each
 * integer age from 7 to 80. ReadAConditionStats reads one condition's table as nested loops of
 * montage, QEEG type, band, channel and age, with two doubles per age; subclasses load the data in
 * their static constructors. Calculate picks the table for the condition (and, in overrides, for
 * gender), montage and QEEG type. It rejects or caps the age, then writes (value − mean) / std for
 * each chosen band and electrode into the caller's array.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Accord;
using Zalbezo.CoreUtils.Helpers;
using Nordenix.Common.CascadeProcessing.Settings;

namespace Nordenix.CoreUtils.ZScoreProcessing.BlobAgeFit {
    public class NFBlobBasedZScoresBase
    {

        /// <summary>
        /// One (mean, std) pair per age; index 0 holds age MinAge.
        /// </summary>
        protected class SingleStat : List<Tuple<double, double>>
        {
            public SingleStat(int size) : base(size) { }
        }

        /// <summary>
        /// One band-by-channel array of SingleStat for each QEEG type index.
        /// </summary>
        protected class MontageStats : List<SingleStat[,]>
        {
            public MontageStats(int size) : base(size) { }
        }

        
        public const int MinAge = 7;
        public const int MaxAge = 80;
        /// <summary>
        /// Band count for each QEEG type index; the array's length fixes how many QEEG types are
        /// read.
        /// </summary>
        private static readonly int[] NBands = {11, 64, 11, 12};
        private static readonly int NQEEG = NBands.Length;
        private static readonly Tuple<int, int> AgeRange = new Tuple<int, int>(MinAge, MaxAge);
        /// <summary>
        /// 80 − 7 + 1 = 74 ages per band and channel.
        /// </summary>
        private static readonly int NAges = AgeRange.Item2 - AgeRange.Item1 + 1;


        /// <summary>
        /// Static fields of this base are shared by all subclasses; NFBlobAgeBasedZScores assigns
        /// them.
        /// </summary>
        protected static List<MontageStats> ECStats;
        protected static List<MontageStats> EOStats;
        protected const int NMontage = 3;
        protected const int NChannel = 19;

        /// <summary>
        /// read the stat file
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        protected static  List<MontageStats> ReadAConditionStats(BinaryReader reader)
        {
            int nMontage = NMontage;
            int nChannel = NChannel;
            int nQEEG = NQEEG;
            int nAges = NAges;
            

            // Each condition consumes 3 montages × 98 band rows (11+64+11+12) × 19 channels × 74
            // ages × 2 = 826,728 doubles, about 6.6 MB.
            var conditionStats = new List<MontageStats>(NMontage);
            for (int iMontage = 0; iMontage < nMontage; iMontage++)
            {
                var montageStats = new MontageStats(nQEEG);
                for (int iQEEG = 0; iQEEG < nQEEG; iQEEG++)
                {
                    var nBands = NBands[iQEEG];
                    var singleStats = new SingleStat[nBands, nChannel];

                    for (int iBand = 0; iBand < nBands; iBand++)
                    {
                        for (int iChannel = 0; iChannel < nChannel; iChannel++)
                        {
                            var stat = new SingleStat(nAges);
                            // Ages are read in ascending order from MinAge, so list index iAge −
                            // MinAge holds that age, and in each pair the mean comes before the
                            // std.
                            for (int iAge = AgeRange.Item1; iAge <= AgeRange.Item2; iAge++)
                            {
                                var mean = reader.ReadDouble();
                                var std = reader.ReadDouble();
                                stat.Add(new Tuple<double, double>(mean , std));
                            }
                            singleStats[iBand, iChannel] = stat;
                        }    
                    }
                    montageStats.Add(singleStats);
                }
                
                conditionStats.Add(montageStats);
            }

            return conditionStats;
        }
        
      
        
        /// <summary>
        /// convert the montage type into a proper index for lookup
        /// </summary>
        /// <param name="montage"></param>
        /// <returns></returns>
        private int _getMontageIndex(MontageType montage)
        {
            int montageIndex;
            // Linked ears maps to slot 0 and Schneider to slot 2; the Laplacian, bipolar and any
            // unlisted montage share slot 1.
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

        protected virtual List<MontageStats> GetConditionStats(ZScoreCondition condition,bool isFemale)
        {
            return condition == ZScoreCondition.EyesClosed ? ECStats : EOStats;
        }
        /// <summary>
        /// Writes only into res, so its rows must already exist for every band written and be long
        /// enough for every electrode.
        /// </summary>
        public void Calculate(double[][] res, HeadMapZScoreCalculationSpecification specs , int[] onlyTheseBands = null)
        {
            // For 1 Hz power, a result array shorter than Data1Hz caps the number of bands
            // processed.
            int nBands = specs.QeegType == QEEGType.Power1Hz ? specs.Data1Hz.Length : specs.Data.Length;
            if (specs.QeegType == QEEGType.Power1Hz && res.Length < nBands)
            {
                nBands = res.Length;
            }
            var data = specs.QeegType == QEEGType.Power1Hz ? specs.Data1Hz : specs.Data;
            int nElectrodes = specs.Data[0].Length;
            // The virtual lookup lets a subclass return gender-specific tables; the base ignores
            // isFemale.
            var conditionStats = GetConditionStats(specs.Condition , specs.IsFemale);

            int iMontage = _getMontageIndex(specs.Montage);
            var montageStats = conditionStats[iMontage];
            int iQeeg = (int)specs.QeegType;
            var qeegStats = montageStats[iQeeg];
            // Ages below 7 throw. Ages above 80 are capped by writing 80 back into
            // specs.AgeAtRecording, which the caller also sees afterwards.
            if (specs.AgeAtRecording < MinAge)
            {
                throw new Exception("Age at recording is less than " + MinAge);
            }
            if (specs.AgeAtRecording > MaxAge)
            {
                specs.AgeAtRecording = MaxAge; // cap it to max age
            }
            // Example: age 25 gives index 18; age 90 is first capped to 80, giving index 73.
            int iAge = specs.AgeAtRecording - MinAge;
            foreach (var iBand in CollectionHelper.IsNullOrEmpty(onlyTheseBands) ? ArrayHelpers.RangeInt(0, nBands) : onlyTheseBands)
            {
                for (int iElectrode = 0; iElectrode < nElectrodes; iElectrode++)
                {
                    var value = data[iBand][iElectrode];
                    if (specs.QeegType == QEEGType.Power || specs.QeegType == QEEGType.Power1Hz)
                    {
                        // Power types are converted to decibels, so a power of 1000 becomes 30.
                        value = 10 * Math.Log10(value);
                    }

                    var stat = qeegStats[iBand, iElectrode][iAge];
                    // Example: mean 20, std 4 and a value of 26 give z = 1.5; a zero std gives
                    // infinity or NaN.
                    var z = (value - stat.Item1) / stat.Item2;
                    res[iBand][iElectrode] = z;
                }
            }

           

        }

        /// <summary>
        /// Returns the montage count of the shared eyes-closed table, which is 3 once it has been
        /// loaded.
        /// </summary>
        public int GetNumberOfECMontage()
        {
            return ECStats.Count;
        }
    }
}

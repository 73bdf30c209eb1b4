/*
 * Shares impedance constants, a stepper over the threshold table, and a forward and inverse log
 * transform used to resample palettes and turn impedances into palette indices.
 * GetNextThresholdImpedance relies on ValidThreshold and GetThresholdIndex. ConvertToLogScale and
 * ImpedanceValueToScaleIndex_ both pass values through GetLogCorrectionFrw and scale them against
 * the 60-unit edge.
 */
namespace Ralvidor.Essentials
{
    using System;

    public static class ImpedanceCommon
    {
        public const double RScaleEdge = 60;
        public const double RLimit = 1000;
        public const float RInfinity = 9999f;

        public const float RStoreLimit = 999;
        public const float RDisplayInfinityLimit = 255f;

        public const uint ImpedanceUnknownColor = 0x555555;

        public const int ImpedanceLevelsMax = 1024;

        /// <summary>
        /// Correct logarithmic base
        /// </summary>
        private const double LogBaseDefault = 2.5;

        /// <summary>
        /// Scale factor in base 2 (correct scale height)
        /// </summary>
        private const double ScaleFactor = 17.08;

        /// <summary>
        /// Impedance scale upper edge, Om
        /// </summary>
        private const double EdgeFactor = RScaleEdge;

        /// <summary>
        /// Zero yields the first entry (5), and a nonzero value not in the table comes back
        /// unchanged. Otherwise it steps Dir entries with clamping, so 20 with Dir=+1 gives 40 and
        /// 40 with Dir=+1 stays 40.
        /// </summary>
        public static int GetNextThresholdImpedance(int CurrentR, int Dir)
        {
            bool ValidFlag = false;
            int Index = 0;
            if (CurrentR != 0)
            {
                ValidFlag = ValidThreshold(CurrentR);
                if (!ValidFlag)
                    return CurrentR;
                // активное значение - из списка
                Index = GetThresholdIndex(CurrentR, Dir);
            }
            return (int)ThresholdImpedances[Index];
        }

        public static bool ValidThreshold(int Value)
        {
            for (int i = 0; i < ThresholdImpedances.Length; i++)
                if (Value == ThresholdImpedances[i])
                    return true;
            return false;
        }

        /// <summary>
        /// A value not found leaves n at -1, which validation clamps to 0 (7 with Inc=2 gives 1).
        /// With validation off, Inc is ignored and -1 can be returned.
        /// </summary>
        public static int GetThresholdIndex(int Value, int Inc = 0, bool ValidateIndexEnabled = true)
        {
            int n = -1;
            for (int i = 0; i < ThresholdImpedances.Length; i++)
            {
                if (Value == ThresholdImpedances[i])
                {
                    n = i;
                    break;
                }
            }
            if (ValidateIndexEnabled)
            {
                if (Inc != 0)
                {
                    n += Inc;
                }
                if (n > ThresholdImpedances.Length - 1) n = ThresholdImpedances.Length - 1;
                if (n < 0) n = 0;
            }
            return n;
        }

        /// <summary>
        /// Must stay declared above ThresholdImpedanceDefault: static initializers run in textual
        /// order, and the default reads element 0 of this array.
        /// </summary>
        public static double[] ThresholdImpedances = { 5, 10, 20, 40 };

        public static double ThresholdImpedanceDefault = ThresholdImpedances[0];

        public static double CriticalValue = 30;

        /// <summary>
        /// Computes (log_B(r+B) - 1) * ScaleFactor. With B=2.5, r=10 gives about 30 and r=60 gives
        /// about 60.
        /// </summary>
        public static double GetLogCorrectionFrw(double r, double LogBase)
        {
            if (r <= 0) return 0;

            if (LogBase == 0) LogBase = LogBaseDefault;

            return (Math.Log10(r + LogBase) / Math.Log10(LogBase) - 1) * ScaleFactor;
        }

        public static double GetLogCorrectionInv(double r, double LogBase)
        {
            if (r <= 0) return 0;

            if (LogBase == 0) LogBase = LogBaseDefault;

            // Inverse of GetLogCorrectionFrw: with B=2.5, an input of 30 comes back as about 10.
            return Math.Pow(LogBase, r / ScaleFactor + 1) - LogBase;
        }

        /// <summary>
        /// Converting palette to non-linear logarithmic
        /// Note: converting() does not check minimal LogBase boundary!
        /// </summary>
        public static uint[] ConvertToLogScale(uint[] p_, double LogBase)
        {
            int TargetNumColors = 60;

            if (LogBase > LogBaseDefault) TargetNumColors = 100;

            if (p_ == null) return null;

            int len = p_.Length;
            if (p_.Length == 0) return null;

            uint[] CP = new uint[TargetNumColors];
            double dScale = EdgeFactor;

            for (int i = 0; i < TargetNumColors; i++)
            {
                double r = i;
                double r_corr = GetLogCorrectionFrw(r, LogBase);

                int DiscreteX = (int)(r_corr * len / dScale);
                if (DiscreteX < 0) DiscreteX = 0;
                // Base 2 maps slot 59 to about 84, past the 60-unit edge, so the index is clamped
                // to the last entry.
                if (DiscreteX > len - 1) DiscreteX = len - 1; // таки выскакивает!
                CP[i] = p_[DiscreteX];
            }
            return CP;
        }

        /// <summary>
        /// Converting impedance value to corresponding index in logarithmic scale of Bytes
        /// </summary>
        public static int ImpedanceValueToScaleIndex_(double r, double LogBase, int PaletteMax)
        {
            double r_corr = GetLogCorrectionFrw(r, LogBase);

            // Here 1024 levels span 60 corrected units, so with the default base r=10 gives
            // 1024*30/60 = 512 before clamping into 0..PaletteMax.
            int uiRet = (int)(ImpedanceLevelsMax * r_corr / RScaleEdge);

            if (uiRet < 0) uiRet = 0;
            if (uiRet >= PaletteMax) uiRet = PaletteMax;

            return uiRet;
        }

    }

}

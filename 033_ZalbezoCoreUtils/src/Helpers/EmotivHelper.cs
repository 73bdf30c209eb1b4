using System;
using Zalbezo.Common.DataTypes.Devices.Emotiv;
using Zalbezo.Common.DataTypes.Enums;

namespace Zalbezo.CoreUtils.Helpers
{
    /// <summary>
    /// Maps Emotiv EPOC+ channels onto the 19 channels of the 10-20 system.
    /// </summary>
    public static class EmotivHelper
    {
        /// <summary>
        /// Takes one sample of the 14 EPOC+ channels in EmotivEpocPlusChannel order and returns it in
        /// Channels1020 order. T7/T8/P7/P8 are the newer names of T3/T4/T5/T6; channels without a
        /// 10-20 place (AF3, AF4, FC5, FC6) are dropped and 10-20 rows without a channel stay zero.
        /// </summary>
        public static double[] ConvEpocplusChansto1020data(double[] sample)
        {
            var result = new double[19];
            for (int i = 0; i < sample.Length && i < 14; i++)
            {
                var name = ((EmotivEpocPlusChannel)i).ToString()
                    .Replace("T7", "T3").Replace("T8", "T4").Replace("P7", "T5").Replace("P8", "T6");
                if (Enum.TryParse(name, out Channels1020 index))
                    result[(int)index] = sample[i];
            }
            return result;
        }
    }
}

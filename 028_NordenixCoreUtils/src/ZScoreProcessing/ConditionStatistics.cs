/*
 * Reads one condition's normative statistics as four consecutive QEEGStatistics blocks in the
 * order Power, Power1Hz, RelativePower, PowerRatio, which must match the stream layout.
 */
using System.IO;

namespace Nordenix.CoreUtils.ZScoreProcessing
{
    public class ConditionStatistics
    {
        public QEEGStatistics Power { get; set; }

        public QEEGStatistics Power1Hz { get; private set; }

        public QEEGStatistics RelativePower { get; private set; }

        public QEEGStatistics PowerRatio { get; private set; }

        public ConditionStatistics(BinaryReader reader)
        {
            Power         = new QEEGStatistics(reader);
            Power1Hz      = new QEEGStatistics(reader);
            RelativePower = new QEEGStatistics(reader);
            PowerRatio    = new QEEGStatistics(reader);
        }
    }
}

/*
 * Notch bandwidths whose values equal the hertz in their Description; no member is 0.
 */
using System.ComponentModel;

namespace Zalbezo.CoreUtils.SignalProcessing.Filters.Contract
{
    public enum NotchBandwidth
    {
        [Description("1 Hz")]
        Bw1Hz = 1,

        [Description("3 Hz")]
        Bw3Hz = 3,

        [Description("5 Hz")]
        Bw5Hz = 5,

        [Description("10 Hz")]
        Bw10Hz = 10,
    }
}

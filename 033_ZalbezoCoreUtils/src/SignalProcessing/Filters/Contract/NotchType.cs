/*
 * Notch choices: none, 50 Hz or 60 Hz; None is the default 0.
 */
using System.ComponentModel;

namespace Zalbezo.CoreUtils.SignalProcessing.Filters.Contract
{
    public enum NotchType
    {
        [Description("None")]
        None,

        [Description("50 Hz")]
        Notch50Hz,

        [Description("60 Hz")]
        Notch60Hz
    }
}

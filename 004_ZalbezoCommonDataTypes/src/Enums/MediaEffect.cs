/*
 * Media effects numbered 0 to 5, with display text in Description that often adds words, e.g.
 * Inwards shows as Darken Inwards.
 */
using System.ComponentModel;

namespace Zalbezo.Common.DataTypes.Enums
{
    public enum MediaEffect
    {
        [Description("Play/Pause")] PlayPause = 0,
        [Description("Volume Change")] Volume = 1,
        [Description("Darken Inwards")] Inwards = 2,
        [Description("Darken Outwards")] Outwards = 3,
        [Description("Blur Effect")] Blur = 4,
        [Description("Brigtness")] Brightness = 5
    }
}

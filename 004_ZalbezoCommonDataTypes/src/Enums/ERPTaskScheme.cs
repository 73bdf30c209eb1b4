/*
 * ERP task schemes, with ToolTip help on the first three and Description text on the first five
 * only.
 */
using Zalbezo.Common.DataTypes.Attributes;
using System.ComponentModel;

namespace Zalbezo.Common.DataTypes.Enums
{
    public enum ERPTaskScheme
    {
        [ToolTip("This is the simple Go/NoGo scheme.\n" +
        "Program selects random Go or NoGo stimulations during the session.\n" +
        "You can enable or disable the warning stim. ")]
        [Description("Simple Go/NoGo")] SimpleGoNoGo = 0,
        [ToolTip("Select a random image/sound from the list, both for Wait and Stimulus.\n" +
                 "If they are equal, then it is a go, if different, it is a no-go.\n" +
                 "Also, use an appropriate Wait/Stimulus duration.")]
        [Description("Cued Go/NoGo")] CuedGoNoGo = 1,
        [ToolTip("Oddball Scheme.\n" +
                 "NoGo image/sound is played at fixed stimulus period and the Go image/sound is played randomly according to the Go probability, making it the 'oddball'.\n" +
                 "When the user hears the oddball they click.\n" +
                 "This method has been shown in the literature to elicit a good P3.\n")]
        [Description("Oddball")] Oddball = 2,
        [Description("Fixed Timing Auditory 3x2")] FixedTimingAuditory3x2 = 3,
        [Description("Oddball Visual 2")] OddballVisual2 = 4,
        /// <summary>
        /// Unsupported is -1, outside the 0 to 7 range of the schemes, and is declared among them
        /// without affecting their numbers.
        /// </summary>
        Unsupported = -1,
        Horizontal = 5,
        Block = 6,
        Alternating = 7,
    }
}

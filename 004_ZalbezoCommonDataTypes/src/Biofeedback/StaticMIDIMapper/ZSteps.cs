/*
 * Z-score steps from -3.0 to +3.0 in 0.5 increments, stored as ten times the step so each is an
 * integer, e.g. p2_5 is 25 and m1_5 is -15.
 */
using System.ComponentModel;

namespace Zalbezo.Common.DataTypes.Biofeedback.StaticMIDIMapper
{
    public enum ZSteps
    {
        [Description("+3.0")]
        p3_0 = +3 * 10,
        [Description("+2.5")]
        p2_5 = +2 * 10 + 5, //0.5
        [Description("+2.0")]
        p2_0 = +2 * 10, //0.0
        [Description("+1.5")]
        p1_5 = +1 * 10 + 5, //0.5
        [Description("+1.0")]
        p1_0 = +1 * 10, //0.0
        [Description("+0.5")]
        p0_5 = +0 * 10 + 5, //0.5
        [Description("+0.0")]
        p0_0 = +0 * 10, //0.0
        /// <summary>
        /// -0 * 10 is 0, so this member is -5.
        /// </summary>
        [Description("-0.5")]
        m0_5 = -0 * 10 - 5, //0.5
        [Description("-1.0")]
        m1_0 = -1 * 10, //0.0
        [Description("-1.5")]
        m1_5 = -1 * 10 - 5, //0.5
        [Description("-2.0")]
        m2_0 = -2 * 10, //0.0
        [Description("-2.5")]
        m2_5 = -2 * 10 - 5, //0.5
        [Description("-3.0")]
        m3_0 = -3 * 10 //0.0
    }
}

/*
 * Sink display and output options: stopwatch time format, chart block orientation and type, and
 * number format for network publishing.
 */
using System.ComponentModel;

namespace Zalbezo.CascadeProcessing.Settings.Sinks
{
    public enum StopWatchDisplayOption
    {
        /// <summary>
        /// Each Description string is the format text for its option, readable through reflection.
        /// </summary>
        [Description("hh:mm:sec")]
        HourMinuteSecond,
        [Description("mm:sec")]
        MinuteSecond,
        [Description("mm:sec:spl")]
        MinuteSecondSplit
    }

    public enum ChartBlockOrientation
    {
        Left,
        Right,
        Up,
        Down
    }

    public enum ChartBlockType
    {
        Bar,
        Spline
    }

    public enum NetworkPublishDataFormat
    {
        Float32,
        Double64
    }
}

using System;

namespace Nordenix.Arction.Control
{
    /// <summary>
    /// Class ForamtHelper
    /// </summary>
    public class FormatHelper
    {
        /// <summary>
        /// covert seconds to Elapsed format
        /// </summary>
        /// <param name="second"></param>
        /// <returns></returns>
        public static string SecondsToElapsedFormat(double second)
        {
            // Hours wraps at 24, so durations of a day or more lose the days part: 90061 seconds
            // gives "01:01:01", not "25:01:01". Fractions of a second are dropped.
            var elapsed = TimeSpan.FromSeconds(second);
            var s = string.Format("{0:D2}:{1:D2}:{2:D2}", elapsed.Hours, elapsed.Minutes, elapsed.Seconds);
            return s;
        }

    }
}

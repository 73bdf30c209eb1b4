/*
 * Reads two pieces of metadata from a media file on disk: its playing length through TagLib, and
 * its encoding date through the Windows Shell property system. Both methods catch every exception
 * and return a fallback instead, TimeSpan.Zero or DateTime.MinValue, so callers must treat those
 * values as unknown. The methods share no state and can be called in any order.
 */
using Microsoft.WindowsAPICodePack.Shell;
using Microsoft.WindowsAPICodePack.Shell.PropertySystem;
using System;
using System.Linq;
using TagLib;

namespace Zalbezo.Common.Windows
{
    /// <summary>
    /// Windows dependent video helpers
    /// </summary>
    public static class VideoHelpers
    {
        /// <summary>
        /// This method returns video duration
        /// </summary> 
        /// <param name="filePath">Video file path</param> 
        /// <returns>Duration (Hours/Minutes/Seconds), or zero if the file cannot be read</returns>
        public static TimeSpan GetVideoDuration(string filePath)
        {
            int h, m, s;
            TimeSpan ts;
            try
            {
                using (var tagFile = TagLib.File.Create(filePath, ReadStyle.Average))
                {
                    ts = tagFile.Properties.Duration;
                    // Fractional seconds are dropped before splitting; for example, 3725.8 seconds
                    // becomes 3725, which gives 1 hour, 2 minutes and 5 seconds.
                    int totalSeconds = (int)ts.TotalSeconds;
                    h = totalSeconds / 3600;
                    int restSeconds = totalSeconds % 3600;
                    m = restSeconds / 60;
                    s = restSeconds % 60;
                    return new TimeSpan(h, m, s);
                }
            }
            catch (Exception)
            {
                // Any failure to open or parse the file ends here.
                return TimeSpan.Zero;
            }
        }

        /// <summary>
        /// This method returns video creation date
        /// </summary>
        /// <param name="filePath">Video path</param>
        /// <returns>Creation date</returns>
        public static DateTime GetMediaCreatedDate(string filePath)
        {
            DateTime date = DateTime.MinValue;

            try
            {
                using (ShellObject shell = ShellObject.FromParsingName(filePath))
                {
                    // The file may have no encoded date, and then date stays at MinValue.
                    IShellProperty prop = shell.Properties.System.Media.DateEncoded;
                    if (prop != null && prop.ValueAsObject != null)
                    {
                        date = (DateTime)prop.ValueAsObject;
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is only written to the console, and the caller still gets MinValue.
                Console.WriteLine("Error getting media created date: " + ex.Message);
            }

            return date;
        }
    }

}

/*
 * Marks exceptions with flags in their Data dictionary, formats exception chains as text, and
 * appends that text to a daily log file under the local application data folder. The log methods
 * on ExceptionHelper let file errors propagate. ExceptionLogger writes to the same path layout for
 * a fixed app name and swallows any failure.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using Zalbezo.Common.DataTypes;
using Exception = System.Exception;
using Environment = System.Environment;

namespace Zalbezo.CoreUtils.Helpers
{
    public static class ExceptionHelper
    {
        /// <summary>
        /// The flags are stored under the keys that SendDiagnostics and ShowMessageToUser read; a
        /// flag that is never set counts as not suppressed.
        /// </summary>
        public static Exception CreateNFException(string msg, Exception innerException = null, bool suppressDiagnostics = false, bool suppressUserMsg = false)
        {
            var e = new Exception(msg, innerException);
            if (suppressDiagnostics)
            {
                e.Data.Add("SuppressDiagnostics", true);
            }
            if (suppressUserMsg)
            {
                e.Data.Add("SuppressUser", true);
            }
            return e;
        }

        public static bool SendDiagnostics(this Exception e)
        {
            // Exception.Data yields null for a missing key, so an exception without the flag
            // reports true.
            return e.Data["SuppressDiagnostics"] == null || !((bool) e.Data["SuppressDiagnostics"]);
        }

        public static bool ShowMessageToUser(this Exception e)
        {
            return e.Data["SuppressUser"] == null || !((bool) e.Data["SuppressUser"]);
        }

        /// <summary>
        /// Builds a path of the local application data folder, then appname, then the fname parts.
        /// It creates the parent directory if needed so the caller can append immediately.
        /// </summary>
        private static string _dataMapPath(string appname, params string[] fname)
        {
            var sysPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            var path = Path.Combine(sysPath, appname);

            var fullpath = Path.Combine(path, Path.Combine(fname));
            var directory = Path.GetDirectoryName(fullpath);
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            return fullpath;
        }

        private static string _getFullLogFilePath(string appname)
        {
            // Uses one file per local calendar day, named exceptions_ followed by the date in
            // yyyy-MM-dd form; every call on the same day appends to it.
            string filename = string.Format("exceptions_{0:yyyy-MM-dd}.log", DateTime.Now);
            return _dataMapPath(appname, "logs", filename);
        }

        public static void LogMessage(string appname, string msg)
        {
            // Each message ends with a bare "\n" rather than Environment.NewLine.
            File.AppendAllText(_getFullLogFilePath(appname), msg + "\n");
        }

        public static void LogException(string appname, Exception exception)
        {
            File.AppendAllText(_getFullLogFilePath(appname), FormatExceptionString(exception));
        }

        public static Exception CreateExceptionWithErrCode(string msg, int code)
        {
            // Sets HResult through the private "_HResult" field. If the runtime has no field by
            // that name, the exception comes back with its default HResult and no error is raised.
            FieldInfo hResult = typeof(Exception).GetField("_HResult", BindingFlags.NonPublic | BindingFlags.Instance);
            var e = new Exception(msg);

            if (hResult != null)
            {
                hResult.SetValue(e, code);
            }

            return e;
        }

        public static string FormatExceptionString(this Exception exception)
        {
            var sb = new StringBuilder();
            // The timestamp is local time in the current culture's format.
            sb.AppendLine("Exception occurred: " + DateTime.Now);

            if (exception == null)
            {
                sb.AppendLine("Exception object is null");
            }
            else
            {
                // Writes the outermost exception first and then each inner one, each followed by a
                // blank line.
                while (exception != null)
                {
                    sb.AppendLine("Exception Message:" + exception.Message);
                    sb.AppendLine("Stack Trace:" + Environment.NewLine + exception.StackTrace);
                    sb.AppendLine();
                    exception = exception.InnerException;
                }
            }

            sb.AppendLine();
            return sb.ToString();
        }

        public static string FlattenException(this Exception exception)
        {
            var sb = new StringBuilder();
            while (exception != null)
            {
                // Each level repeats a UTC timestamp in invariant format. A null exception gives
                // an empty string, and a never-thrown exception has a null stack trace that
                // becomes an empty line.
                sb.AppendLine(TimeZoneInfo.ConvertTimeToUtc(DateTime.Now).ToString(CultureInfo.InvariantCulture));
                sb.AppendLine(exception.GetType().ToString());
                sb.AppendLine(exception.Message);
                sb.AppendLine(exception.StackTrace);

                exception = exception.InnerException;
            }

            return sb.ToString();
        }
    } // end class

    /// <summary>
    /// An instance bound to one app name; it writes to the same log file as
    /// ExceptionHelper.LogException does for that name.
    /// </summary>
    public class ExceptionLogger
    {
        private readonly string _appName;

        public ExceptionLogger(string appname)
        {
            _appName = appname;
        }

        public void LogException(Exception exception)
        {
            // Any failure, including failure to create the directory, is discarded, so logging
            // never throws into the caller.
            try
            {
                File.AppendAllText(_getFullLogFilePath(), ExceptionHelper.FormatExceptionString(exception));
            }
            catch (Exception)
            {
                // ignored
            }
        }

        private string _getFullLogFilePath()
        {
            var sysPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string filename = string.Format("exceptions_{0:yyyy-MM-dd}.log", DateTime.Now);
            var path = Path.Combine(sysPath, _appName, "logs");
            var fullpath = Path.Combine(path, Path.Combine(filename));
            string directory = Path.GetDirectoryName(fullpath);
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            return fullpath;
        }
    }
}

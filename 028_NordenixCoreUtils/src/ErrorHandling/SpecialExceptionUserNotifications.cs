/*
 * Maps known error texts to a user-facing caption, message and SaveFile flag. A static table
 * filled in the static constructor holds the entries. FindSpecialException walks an exception and
 * its inner exceptions and returns the first entry with any search text found in a message or
 * stack trace. Entry order matters, because the first match wins at each exception level.
 */
using System;
using System.Collections.Generic;

namespace Nordenix.CoreUtils.ErrorHandling
{
    public static class SpecialExceptionUserNotifications
    {
        /// <summary>
        /// Checked in insertion order. If a message contains texts of two entries, such as LAPACK
        /// and cannot be executed, the earlier entry (Matlab Instance Error) wins.
        /// </summary>
        private static readonly List<SpecialUserNotificationInfo> UserNotifications = new List<SpecialUserNotificationInfo>();
        /// <summary>
        /// Public so callers can recognise a device connection error by comparing captions. The
        /// device entry uses this constant as its caption.
        /// </summary>
        public const string DeviceConnectionErrorCaptionText = "Device Connection Error.";

        static SpecialExceptionUserNotifications()
        {
            // SaveFile is only carried to callers here. The no-mouse-click and graphics entries
            // set it to false and all the others to true.
            UserNotifications.Add(
                new SpecialUserNotificationInfo
                {
                    SearchTexts = new List<string> { "The MATLAB Runtime instance could not be initialized", "MWArray assembly failed to be initialized" },
                    Caption = "MATLAB Installation Error",
                    UserMsg =
                        "MATLAB runtime may not be properly installed.\nPlease Go to Home->Help->Troubleshooting and execute the Matlab related trouble shooting procedures.",
                    SaveFile = true
                });
            // This short text matches any message or stack trace containing the phrase, not only
            // ICA errors.
            UserNotifications.Add(
                new SpecialUserNotificationInfo
                {
                    SearchTexts = new List<string> { "cannot be executed" },
                    Caption = "Matlab Instance Error.",
                    UserMsg =
                        "If you are getting this message during an ICA analysis:\nPlease check the following:\n" +
                        "- Do not run two instances of ICA analysis at the same time.\n" +
                        "- Do not try to clear the Matlab Cache when running the ICA analysis.\n" +
                        "- Best practices are " +
                        " - Close all the other programs before running the ICA analysis.\n" +
                        "  - Do not disturb the computer while running AMICA.\n" +
                        "  - Work on the ICA analysis only when performing ICA.\n",
                    SaveFile = true
                });
            // Any one of these texts is enough to classify the error as a device connection
            // problem.
            UserNotifications.Add(new SpecialUserNotificationInfo
            {
                SearchTexts = new List<string> { "Can not create QCheck device", "Bus error",
                    "No Nordenix device found", "Could not send message over the PCAN-USB interface",
                    "PCAN Read Timeout", "Unexpected number of data bytes", "pcan handle not valid" },
                Caption = DeviceConnectionErrorCaptionText,
                UserMsg = "Device Connection Error. Is the device still powered on and connected?\n" +
                          "Please make sure that:\n" +
                          "- Device has enough battery.\n" +
                          "- The PCAN - USB cable is properly connected to the computer USB port.\n" +
                          "- The PCAN - USB cable is properly connected to the device ethernet port (make sure it is inserted all the way).\n- " +
                          "Power cycle the device and re-start the NF EEG Program.",
                SaveFile = true
            });
            UserNotifications.Add(new SpecialUserNotificationInfo
            {
                SearchTexts = new List<string> { "Could not load file or assembly 'System.ComponentModel" },
                Caption = "Component Error",
                UserMsg = "Most common causes of this error are:\n- " +
                          "You are low on memory. Please check your RAM usage." +
                          "- You are low on hard disk space. Please check the system drive, you should have at least " +
                          "20% of disk empty for the system to function properly.\n- You have an Iris Xe Graphics card. This " +
                          "card is known to produce unexpected results and in some cases, crash.",
                SaveFile = true
            });
            UserNotifications.Add(new SpecialUserNotificationInfo
            {
                SearchTexts = new List<string> { "LAPACK" },
                Caption = "Linear Algebra Package Error",
                UserMsg = "Unfortunately, this error is something we were not able to find a complete solution.\n" +
                          "This Exception occurs on some computers without any apparent reason.\n" +
                          "This is a Matlab Runtime error.\nSomething on your computer causes Matlab runtime not to function properly.\n" +
                          "Most Probable cause is that you have an older version of Matrix Kernel Library (MKL) installed on your system.\n" +
                          "Try to upgrade your system to use the latest mkl.dll.\n",
                SaveFile = true
            });

            // The first text contains the second, so only the second affects matching.
            UserNotifications.Add(new SpecialUserNotificationInfo
            {
                SearchTexts = new List<string> { "Task cancelled - No mouse clicks", "No mouse clicks" },
                Caption = "No Mouse Clicks",
                UserMsg = "Task cancelled - No mouse clicks",
                SaveFile = false
            });


            // The hexadecimal codes are matched as plain substrings of the message or stack trace.
            UserNotifications.Add(new SpecialUserNotificationInfo
            {
                SearchTexts = new List<string> { "Back buffer's device is not valid",
                        "0x88980803", "UCEERR_RENDERTHREADFAILURE", "0x88980406" },
                Caption = "Graphics Device Error",
                UserMsg = "The graphics device was reset or lost while drawing the charts.\n" +
                          "Most common causes of this error are:\n" +
                          "- The computer was locked, went to sleep, or the remote desktop session changed.\n" +
                          "- The display or graphics driver was reset, or a monitor was connected/disconnected.\n" +
                          "- The graphics driver is out of date. Please update it.\n" +
                          "Please restart the NF program if the charts do not display correctly.",
                SaveFile = false
            });
        }

        /// <summary>
        /// Searches the outer exception first, then each InnerException in turn, trying every entry
        /// and text at each level. Contains is case-sensitive. Returns null when ex is null or
        /// nothing matches. For an AggregateException only its first inner exception is followed.
        /// </summary>
        public static SpecialUserNotificationInfo FindSpecialException(Exception ex)
        {
            while (ex != null)
            {
                foreach (SpecialUserNotificationInfo specialException in UserNotifications)
                {
                    foreach (string searchText in specialException.SearchTexts)
                    {
                        if (ex.Message != null)
                        {
                            if (ex.Message.Contains(searchText))
                            {
                                return specialException;
                            }
                        }

                        // StackTrace is null for an exception that was never thrown, so only its
                        // message is searched.
                        if (ex.StackTrace != null)
                        {
                            if (ex.StackTrace.Contains(searchText))
                            {
                                return specialException;
                            }
                        }
                    }
                }

                // Moving to the inner exception only after all entries fail means an outer match
                // beats any inner match.
                ex = ex.InnerException;
            }

            return null;
        }
    }
}

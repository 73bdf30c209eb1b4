/*
 * Carries the patient, recording and start date and time text of a recording, and turns the start
 * date and time strings into a DateTime.
 */
using System;
using System.Globalization;

namespace Zalbezo.CoreUtils.Recording.EDFLib
{
    /// <summary>
    /// Eeg recording info.
    /// </summary>
    public class EDFInfo
    {   
        public string PatientInfo { set; get; }

        public string RecordInfo { set; get; }

        public string StartDate { set; get; }

        public string StartTime { set; get; }

        public DateTime GetEdfTime()
        {
            var dUsCulture = new System.Globalization.CultureInfo("en-US");
            DateTime date;
            // Date and time are joined by one space and must match two-digit day.month.year, then
            // hour.minute.second, exactly; if parsing fails, the current local time is returned
            // instead of an error.
            if (DateTime.TryParseExact(StartDate + " " + StartTime, "dd.MM.yy HH.mm.ss", dUsCulture, DateTimeStyles.None, out date))
            {
                return date;
            }

            return DateTime.Now;
        }
    }
}

/*
 * Holds a recording's device, timing, clinical and staff details as nullable strings around one
 * timestamp, which is shown as separate time and date text.
 */
using System;

namespace MelroTor.WPF.Models.Dtos.Recordings
{
    public class RecordingInformationDto
    {
        public string? DeviceType { get; set; }
        public string? DeviceSerialNumber { get; set; }
        public DateTime RecordingTime { get; set; }
        /// <summary>
        /// "T" is the current culture's long time pattern, for example 14:05:09 or 2:05:09 PM.
        /// </summary>
        public string Time => RecordingTime.ToString("T");
        /// <summary>
        /// Month, day, four-digit year; each slash becomes the current culture's date separator.
        /// </summary>
        public string Date => RecordingTime.ToString("MM/dd/yyyy");

        public string? Diagnosis { get; set; }
        public string? RecordingType { get; set; }
        public string? Condition { get; set; }
        public string? Clinician { get; set; }
        public string? Technician { get; set; }
        public string? Comments { get; set; }
    }
}

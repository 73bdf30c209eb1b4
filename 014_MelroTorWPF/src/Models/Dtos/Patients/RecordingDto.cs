/*
 * Describes one recording file for a list: path, name, length text, description, date, tooltip and
 * flags.
 */
using System;

namespace MelroTor.WPF.Models.Dtos.Patients
{
    public class RecordingDto
    {
        public string FilePath { get; set; }
        public string Length { get; set; }
        public string Description { get; set; }
        public DateTime Date { get; set; }
        public string FileName { get; set; }
        public bool IsNotMatchDBInformation { get; set; }
        public string Tooltip { get; set; }
        /// <summary>
        /// Starts as true, so a recording counts as valid unless a caller clears it.
        /// </summary>
        public bool IsValid { get; set; } = true;
    }
}

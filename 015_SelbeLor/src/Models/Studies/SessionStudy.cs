/*
 * Describes one session of a study: the subject's name and birth date, whether the archive could
 * be read, whether its subject matches the study, and up to three per-task results from which
 * display values are derived on each read.
 */
using Nordenix.Common.CascadeProcessing.ERP;
using System;
using System.IO;
using Nordenix.Common.WPF.Models.Enums;

#nullable enable

namespace SelbeLor.Models.Studies
{
    public class SessionStudy
    {
        public Guid UniqueId { get; set; }

        public int Order { get; set; }

        public bool IsResolved { get; set; }

        /// <summary>
        /// Shows the archive's file name only for resolved sessions; placeholders display "not
        /// resolved".
        /// </summary>
        public string SessionName => IsResolved ? Path.GetFileName(AbsolutePath) : "not resolved";

        public string? AbsolutePath { get; set; }

        public string? FullName { get; set; }

        public DateTime DateOfBirth { get; set; }

        public bool Matches { get; set; }

        /// <summary>
        /// Earliest RecordedOn among the task studies present, e.g. audio at 10:05 and visual at
        /// 09:40 gives 09:40; with none present it returns DateTime.MinValue rather than MaxValue.
        /// </summary>
        public DateTime RecordedOn
        {
            get
            {
                var record = DateTime.MaxValue;
                if (AudioTaskStudy != null)
                {
                    if (AudioTaskStudy.RecordedOn < record)
                        record = AudioTaskStudy.RecordedOn;
                }
                if (VisualTaskStudy != null)
                {
                    if (VisualTaskStudy.RecordedOn < record)
                        record = VisualTaskStudy.RecordedOn;
                }
                if (MixedTaskStudy != null)
                {
                    if (MixedTaskStudy.RecordedOn < record)
                        record = MixedTaskStudy.RecordedOn;
                }
                if (record == DateTime.MaxValue) record = DateTime.MinValue;
                return record;
            }
        }

        public TaskStudy? AudioTaskStudy { get; set; }

        public TaskStudy? VisualTaskStudy { get; set; }

        public TaskStudy? MixedTaskStudy { get; set; }
    }
}
#nullable restore

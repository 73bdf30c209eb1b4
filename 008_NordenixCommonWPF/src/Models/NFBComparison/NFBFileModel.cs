/*
 * Mutable description of one recording file, pairing its path with its protocol, recording date,
 * patient information and total length in seconds.
 */
using Nordenix.CoreUtils.Neurofeedback.Protocol;
using Nordenix.CoreUtils.NFFile;
using System;
using System.IO;

namespace Nordenix.Common.WPF.Models.NFBComparison
{
    public class NFBFileModel
    {
        public int No { get; set; }
        public string FilePath { get; set; }
        public string FileName => Path.GetFileName(FilePath);
        public NFBProtocol Protocol { get; set; }
        public DateTime RecordingDate { get; set; }
        public PatientInformation PatientInformation { get; set; }
        public int TotalTimeLength { get; set; }
        /// <summary>
        /// 3725 seconds gives 01:02:05. The hh specifier takes only the hours component, so whole
        /// days are dropped: 90000 seconds shows 01:00:00.
        /// </summary>
        public string TimeLengthFormatted => TimeSpan.FromSeconds(TotalTimeLength).ToString("hh\\:mm\\:ss");
    }
}

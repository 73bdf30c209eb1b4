/*
 * Describes one comparison set as a list of recording files and works out from those files what
 * the set allows. The age comes from the files, and the set's mix of file types and ERP task
 * configurations decides whether an AI summary is enabled.
 */
using Zalbezo.Common.DataTypes.Enums;
using Nordenix.Common.WPF.Models.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Nordenix.Common.WPF.Models.AIReportComparison
{
    public class ComparisonSet
    {
        public List<ComparisonSetFile> Files { get; set; } = new List<ComparisonSetFile>();
        public int SetNumber { get; set; }
        public DateTime RecordingDate { get; set; }
        /// <summary>
        /// Takes the first file that has an age, in list order. It is null when no file has one or
        /// the list is empty.
        /// </summary>
        public int? PatientAge => Files.Where(f => f.PatientAge.HasValue).Select(f => f.PatientAge).FirstOrDefault();

        /// <summary>
        /// All three conditions are needed. For example, EO and EC files plus an ERP file with a
        /// Visual/Oddball configuration give true, but drop either EO or EC and it gives false. ERP
        /// files whose configurations are null are filtered out first, because the Any inside
        /// IsVisualOddball would throw on a null source.
        /// </summary>
        public bool IsEnableAISummary =>
            Files.Any(f => f.FileType == SessionFileType.Eo) &&
            Files.Any(f => f.FileType == SessionFileType.Ec) &&
            Files.Where(f => f.FileType == SessionFileType.Erp && f.ERPTaskConfigurations != null)
                .SelectMany(f => f.ERPTaskConfigurations)
                .IsVisualOddball();

        /// <summary>
        /// This is the looser check: a single EO or EC file is enough on its own, and otherwise a
        /// Visual/Oddball ERP configuration is enough.
        /// </summary>
        public bool AnyEOorECorVisualOddballERPSelected =>
            Files.Any(f => f.FileType == SessionFileType.Eo || f.FileType == SessionFileType.Ec) || 
            Files
            .Where(f => f.FileType == SessionFileType.Erp && f.ERPTaskConfigurations != null)
            .SelectMany(f => f.ERPTaskConfigurations)
            .IsVisualOddball();
    }

    public class ComparisonSetFile
    {
        public string FilePath { get; set; }
        public SessionFileType FileType { get; set; }
        public List<ErpTaskConfiguration> ERPTaskConfigurations { get; set; }
        public DateTime RecordingDate { get; set; }

        /// <summary>
        /// Path.GetFileName returns null when FilePath is null.
        /// </summary>
        public string FileName => System.IO.Path.GetFileName(FilePath);

        public int? PatientAge { get; set; } = null;
    }

    public class ErpTaskConfiguration
    {
        public ErpTaskConfiguration(ERPTaskType erpTaskType, ERPTaskScheme erpTaskScheme, DateTime recordingDate)
        {
            ERPTaskScheme = erpTaskScheme;
            ERPTaskType = erpTaskType;
            RecordingDate = recordingDate;
        }

        public ERPTaskScheme ERPTaskScheme { get; set; }
        public ERPTaskType ERPTaskType { get; set; }

        /// <summary>
        /// The type is nullable, but the constructor always assigns a value.
        /// </summary>
        public DateTime? RecordingDate { get; set; }
    }

    public static class ErpTaskConfigurationExtensions
    {
        public static bool IsVisualOddball(this IEnumerable<ErpTaskConfiguration> configurations)
        {
            // The type and the scheme must match on the same configuration. An empty sequence
            // gives false.
            return configurations.Any(c => c.ERPTaskType == ERPTaskType.Visual && c.ERPTaskScheme == ERPTaskScheme.Oddball);
        }
    }
}

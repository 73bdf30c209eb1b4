/*
 * An attribute that holds a label, a FormatType and a show flag, all fixed when it is built and
 * read-only afterwards; only properties can carry it.
 */
using System;
using Zalbezo.Common.Services.Licensing.Enums;

namespace Zalbezo.Common.Services.Licensing.Models
{
    /// <summary>
    /// Marks a licence property that the licence information view lists, under DisplayAs.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ShowInLicenceInfoAttribute : Attribute
    {
        /// <summary>
        /// With both defaults, [ShowInLicenceInfo("EEG")] gives DisplayAs "EEG", DataFormatType
        /// Undefined and ShowInLicenceInfo true.
        /// </summary>
        public ShowInLicenceInfoAttribute(string displayAs, FormatType dataFormatType = FormatType.Undefined, bool showInLicenceInfo = true)
        {
            DisplayAs = displayAs;
            DataFormatType = dataFormatType;
            ShowInLicenceInfo = showInLicenceInfo;
        }

        public string DisplayAs { get; }

        public FormatType DataFormatType { get; }

        public bool ShowInLicenceInfo { get; }
    }
}

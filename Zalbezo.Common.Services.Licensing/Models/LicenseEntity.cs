using System;
using Zalbezo.Common.Services.Licensing.Enums;

namespace Zalbezo.Common.Services.Licensing.Models
{
    /// <summary>
    /// The content of a licence: the signed document holds it as JSON.
    /// </summary>
    public class LicenseEntity
    {
        [ShowInLicenceInfo("Created", FormatType.DateFormat)]
        public DateTime CreateDateTime { get; set; }

        [ShowInLicenceInfo("Duration (months)")]
        public int DurationInMonths { get; set; }

        [ShowInLicenceInfo("Expires", FormatType.DateFormat)]
        public DateTime ExpirationDate { get; set; }
    }
}

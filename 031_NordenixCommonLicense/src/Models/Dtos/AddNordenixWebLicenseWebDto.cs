using Zalbezo.CoreUtils.Interfaces;
using System;

namespace Nordenix.Common.License.Models.Dtos
{
    /// <summary>
    /// This is the same payload as AddNordenixWebLicenseDto, except that the facility is identified
    /// by FacilityCode instead of its numeric id.
    /// </summary>
    public class AddNordenixWebLicenseWebDto : IDto
    {
        public string FacilityCode { get; set; }


        public DateTime ExpirationDate { get; set; }

        public bool HasEeg { get; set; }

        public bool HasErp { get; set; }

        public bool HasFeedback { get; set; }

        public bool HasNF64 { get; set; }

        public bool IsTrial { get; set; }
    }
}

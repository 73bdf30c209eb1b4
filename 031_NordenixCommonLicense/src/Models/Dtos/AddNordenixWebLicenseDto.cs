/*
 * Payload for adding a web license to a facility chosen by numeric id, with an expiry date and
 * feature flags.
 */
using Zalbezo.CoreUtils.Interfaces;
using System;

namespace Nordenix.Common.License.Models.Dtos
{
    public class AddNordenixWebLicenseDto : IDto
    {
        /// <summary>
        /// UpdateNordenixWebLicenseDto inherits these fields and adds Id and IsSuspended.
        /// </summary>
        public int FacilityId { get; set; }


        public DateTime ExpirationDate { get; set; }

        public bool HasEeg { get; set; }

        public bool HasErp { get; set; }

        public bool HasFeedback { get; set; }

        public bool HasNF64 { get; set; }

        public bool IsTrial { get; set; }
    }
}

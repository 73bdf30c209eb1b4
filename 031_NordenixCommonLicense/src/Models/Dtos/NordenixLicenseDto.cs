/*
 * Holds one license record: owner and facility contact details, expiry and request dates, four
 * feature flags, suspension and trial flags, and per-feature hit counters.
 */
using Zalbezo.CoreUtils.Interfaces;
using Nordenix.Common.License.Models.Enums;
using System;

namespace Nordenix.Common.License.Models.Dtos
{
    public class NordenixLicenseDto : IDto
    {
        public int Id { get; set; }

        /// <summary>
        /// UserId is a string, while Id and FacilityId are ints.
        /// </summary>
        public string UserId { get; set; }

        public DateTime ExpirationDate { get; set; }

        public DateTime RequestedDate { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string FacilityName { get; set; }

        public string Email { get; set; }

        public bool HasEeg { get; set; }

        public bool HasErp { get; set; }

        public bool HasFeedback { get; set; }

        public bool HasNF64 { get; set; }


        public bool IsSuspended { get; set; }


        /// <summary>
        /// There are counters only for EEG, ERP and feedback; HasNF64 has no matching count.
        /// </summary>
        public int EegHitCount { get; set; }


        public int ErpHitCount { get; set; }


        public int FeedbackHitCount { get; set; }

        
        public bool IsTrial { get; set; }

        public int FacilityId { get; set; }
    }
}

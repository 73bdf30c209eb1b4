/*
 * A web license keyed by codes rather than numeric ids: license and facility codes, dates, contact
 * fields, four feature flags, suspension flags, trial flag, hit counters and its slots.
 */
using Zalbezo.CoreUtils.Interfaces;
using System;
using System.Collections.Generic;

namespace Nordenix.Common.License.Models.Dtos
{
    public class NordenixWebLicenseWebDto: IDto
    {
        public string LicenseCode { get; set; }


        public DateTime ExpirationDate { get; set; }


        public DateTime LastUpdateDate { get; set; }


        public string FirstName { get; set; }


        public string LastName { get; set; }


        public string FacilityName { get; set; }


        public string Email { get; set; }


        public string FacilityCode { get; set; }


        /// <summary>
        /// FacilityIsSuspended and IsSuspended are separate flags, one for the facility and one for
        /// the license.
        /// </summary>
        public bool FacilityIsSuspended { get; set; }


        public bool HasEeg { get; set; }


        public bool HasErp { get; set; }


        public bool HasFeedback { get; set; }

        public bool HasNF64 { get; set; }

        public bool IsSuspended { get; set; }

        public int EegHitCount { get; set; }


        public int ErpHitCount { get; set; }


        public int FeedbackHitCount { get; set; }

        public bool IsTrial { get; set; }

        public List<NordenixWebLicenseSlotWebDto> Slots { get; set; }
    }
}

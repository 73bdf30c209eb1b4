/*
 * Holds a license as the server returns it and compares it field by field with a NordenixLicense.
 * Equals returns false on null or at the first differing field: expiry date, four feature flags,
 * email, license code, then facility code. It returns true only when all of these match.
 */
using Zalbezo.Common.Services.Licensing.Licences;
using System;
using System.Collections.Generic;

namespace Nordenix.Common.License.Models.Dtos
{
    /// <summary>
    /// Compares this response with a locally held NordenixLicense to decide whether the stored
    /// license matches the server.
    /// </summary>
    public class NordenixLicenseResponseWebDto : IEquatable<NordenixLicense>
    {
        public string UserId { get; set; }


        public DateTime ExpirationDate { get; set; }

        public int FacilityId { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string FacilityName { get; set; }

        public string Email { get; set; }

        public bool HasEeg { get; set; }

        public bool HasErp { get; set; }

        public bool HasFeedback { get; set; }

        public bool HasNF64 { get; set; }


        public bool IsSuspended { get; set; }

        public string ActivationCode { get; set; }


        public int HitCount { get; set; }
      

        public string LicenseCode { get; set; }


        public string FacilityCode { get; set; }


        public List<string> SerialNumbers { get; set; }

        /// <summary>
        /// UserId, FacilityId, the names, IsSuspended, ActivationCode, HitCount and SerialNumbers
        /// are not compared, so a change in any of them alone still counts as equal.
        /// </summary>
        public bool Equals(NordenixLicense other)
        {
            if (other == null)
            {
                return false;
            }

            // DateTime equality compares ticks, so the same day with a different time of day
            // counts as a difference.
            if (ExpirationDate != other.ExpirationDate)
            {
                return false;
            }

            if (HasEeg != other.HasEeg)
            {
                return false;
            }

            if (HasErp != other.HasErp)
            {
                return false;
            }

            if (HasFeedback != other.HasFeedback)
            {
                return false;
            }

            if (HasNF64 != other.HasNF64)
            {
                return false;
            }

            // Email is matched against the other side's FacilityEmail. String comparison is
            // ordinal and case-sensitive, so addresses differing only in case fail, while two
            // nulls count as equal.
            if (Email != other.FacilityEmail)
            {
                return false;
            }
            if (LicenseCode != other.LicenseCode)
            {
                return false;
            }
            if (FacilityCode != other.FacilityCode)
            {
                return false;
            }
            

            return true;
        }
    }
}

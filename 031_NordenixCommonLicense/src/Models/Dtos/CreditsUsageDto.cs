/*
 * Record of one credit usage with its date, names, facility name, amount and email.
 */
using Zalbezo.CoreUtils.Interfaces;
using System;

namespace Nordenix.Common.License.Models.Dtos
{
    public class CreditsUsageDto : IDto
    {
        public int Id { get; set; }


        public DateTime UsageDate { get; set; }


        public string FirstName { get; set; }


        public string LastName { get; set; }


        public string FacilityName { get; set; }


        /// <summary>
        /// A double, as in CreditsUploadDto; unlike that record, this one has no facility id or
        /// cancelled flag.
        /// </summary>
        public double Credits { get; set; }


        public string Email { get; set; }

    }
}

/*
 * Record of one credit upload with its date, uploader names, facility id and name, email and a
 * cancelled flag.
 */
using Zalbezo.CoreUtils.Interfaces;
using System;

namespace Nordenix.Common.License.Models.Dtos
{
    public class CreditsUploadDto : IDto
    {
        public int Id { get; set; }

        /// <summary>
        /// Credits is a double here, while both add payloads take an int.
        /// </summary>
        public double Credits { get; set; }

        public DateTime UploadDate { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public int FacilityId { get; set; }

        public string FacilityName { get; set; }

        public string Email { get; set; }


        public bool IsCancelled { get; set; }
    }
}

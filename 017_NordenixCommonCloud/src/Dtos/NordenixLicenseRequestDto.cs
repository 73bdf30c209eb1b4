/*
 * License request record: requester identity, facility name, request and expiration dates, feature
 * flags, and trial and processed states. FacilityWebDto compares its names, facility name and
 * email with these same-named properties, so renaming them here changes that comparison.
 */
namespace Nordenix.Common.Cloud.Dtos
{
    public class NordenixLicenseRequestDto
    {
        public int Id { get; set; }

        public string UserId { get; set; }

        public DateTime RequestedDate { get; set; }

        public DateTime ExpirationDate { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Email { get; set; }

        public string FacilityName { get; set; }

        public bool HasEeg { get; set; }
        public bool HasErp { get; set; }

        public bool HasFeedback { get; set; }
        public bool HasNF64 { get; set; }
        public bool IsTrial { get; set; }
        public bool IsProcessed { get; set; }
    }
}

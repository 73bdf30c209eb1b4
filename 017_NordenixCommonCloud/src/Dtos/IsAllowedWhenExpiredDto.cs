/*
 * Three license status flags: suspended, trial and expired.
 */
namespace Nordenix.Common.Cloud.Dtos
{
    public class IsAllowedWhenExpiredDto
    {
        public bool IsSuspended { get; set; }

        public bool IsTrial { get; set; }

        public bool IsExpired { get; set; }
    }
}

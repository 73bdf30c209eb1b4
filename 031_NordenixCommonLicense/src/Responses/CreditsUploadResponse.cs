/*
 * Carries the credit balance, as a double, returned after a credits upload.
 */
namespace Nordenix.Common.License.Responses
{
    public class CreditsUploadResponse
    {
        public double AvailableCredits { get; set; }
    }
}

/*
 * Email, serial number and OTP code; VerifyBindingDto adds a slot id to these.
 */
namespace Nordenix.Common.License.Models.Dtos
{
    public class VerifyAutoBindingDto
    {
        public string Email { get; set; }

        public string SerialNumber { get; set; }

        public string OtpCode { get; set; }
    }
}

/*
 * Binds a chosen slot by id, with email, serial number and OTP code.
 */
namespace Nordenix.Common.License.Models.Dtos
{
    public class VerifyBindingDto
    {
        public int SlotId { get; set; }

        public string Email { get; set; }

        public string SerialNumber { get; set; }

        public string OtpCode { get; set; }

    }
}

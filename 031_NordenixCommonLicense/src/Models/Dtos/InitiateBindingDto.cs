/*
 * Pairs an email with a serial number to start binding.
 */
namespace Nordenix.Common.License.Models.Dtos
{
    public class InitiateBindingDto
    {
        public string Email { get; set; }

        public string SerialNumber { get; set; }
    }
}

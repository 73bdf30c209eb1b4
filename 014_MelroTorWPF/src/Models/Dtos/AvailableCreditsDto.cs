/*
 * Holds a single credit balance as a double-precision number.
 */
namespace MelroTor.WPF.Models.Dtos
{
    public class AvailableCreditsDto
    {
        public double Credits { get; set; }
    }
}

/*
 * Declares three outcomes for an ERP modality: Missed, False and Correct.
 */
namespace Nordenix.Common.CascadeProcessing.ERP
{
    public enum ERPModalityResult
    {
        Missed,
        False,
        Correct
    }
}

/*
 * Scalp regions numbered from 0 (Frontal) to 5 (Midline) in declaration order.
 */
namespace Zalbezo.CoreUtils.Helpers
{
    public enum ScalpArea
    {
        Frontal = 0,

        Temporal,

        Parietal,

        Occipital,

        Central,

        Midline
    }
}

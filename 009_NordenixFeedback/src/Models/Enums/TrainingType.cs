/*
 * Two training directions whose Description attributes hold the display text Uptrain and
 * Downtrain.
 */
using System.ComponentModel;

namespace Nordenix.Feedback.Models.Enums
{
    public enum TrainingType
    {
        [Description("Uptrain")]
        Uptrain = 0,
        [Description("Downtrain")]
        Downtrain = 1
    }
}

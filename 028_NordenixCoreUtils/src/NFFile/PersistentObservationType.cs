/*
 * Persistent recording observations with display texts, numbered from 1 so zero is no member; each
 * Description spaces out its member name.
 */
using System.ComponentModel;

namespace Nordenix.CoreUtils.NFFile
{
    public enum PersistentObservationType
    {
        [Description("Cardiac Contamination")]
        CardiacContamination = 1,
        [Description("Benzodiazepine")]
        Benzodiazepine = 2,
        [Description("Persistent Alpha")]
        PersistentAlpha = 3,
        [Description("General Drowsiness")]
        GeneralDrowsiness = 4,
        [Description("Sweat")]
        Sweat = 5,
        [Description("Salt Bridge")]
        SaltBridge = 6,
    }
}

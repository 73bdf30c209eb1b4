/*
 * Profile categories; values run from 0 in declaration order, so reordering renumbers them.
 */
namespace Zalbezo.CoreUtils.Enums
{
    public enum NFProfileAssistantType
    {
        Degenerative,
        TBI,
        Mood,
        PTSD,
        Developmental,
        ADHD,
        Substance,
        Personality,
        EEGBasedAge,
        ADD,
        ASD,
        Epilepsy,
        Dementia,
        Depression,
        Healthy_Normative,
    }
}

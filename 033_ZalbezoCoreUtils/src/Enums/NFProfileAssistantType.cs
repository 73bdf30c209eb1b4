namespace Zalbezo.CoreUtils.Enums
{
    /// <summary>
    /// Kinds of profile assistant that can be selected.
    /// </summary>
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
        TBIConcussion = TBI,
        PersonalityDisorders = Personality,
        Neurodevelopment = Developmental,
        SUD = Substance,
        MeasureDegenerativeResult = Degenerative,
        MoodAnxiety = Mood,
        PersonalityDisorder = Personality,
        SubstanceAbuse = Substance,
        TBI_Head_injury = TBI,
        ADD = EEGBasedAge + 1,
        ASD,
        Epilepsy,
        Dementia,
        Depression,
        Healthy_Normative,
    }
}

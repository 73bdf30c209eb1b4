/*
 * Observed clinical changes. Each member has a System.ComponentModel Description label, for
 * example ImprovedExecutiveFunction reads "Improved executive function". The implicit numeric
 * values start at 0 in declaration order, so moving members changes those numbers.
 */
using System.ComponentModel;

namespace Nordenix.Common.Cloud.Models;

public enum ObservedClinicalChange
{
    [Description("Attention improved")]
    AttentionImproved,

    [Description("Anxiety reduced")]
    AnxietyReduced,

    [Description("Mood improved")]
    MoodImproved,

    [Description("Better sleep")]
    BetterSleep,

    [Description("Improved executive function")]
    ImprovedExecutiveFunction,

    [Description("Improved emotional regulation")]
    ImprovedEmotionalRegulation,

    [Description("Reduced headaches")]
    ReducedHeadaches,

    [Description("Reduced seizures")]
    ReducedSeizures,

    [Description("Memory improved")]
    MemoryImproved,

    [Description("No significant change")]
    NoSignificantChange,

    [Description("Symptoms worsened")]
    SymptomsWorsened
}

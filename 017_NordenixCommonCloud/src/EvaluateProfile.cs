/*
 * Holds the profile kinds to evaluate as flags and flattens them into a fixed-order array of 0 and
 * 1.
 */
namespace Nordenix.Common.Cloud;

public class EvaluateProfile
{
    public bool Degenerative { get; set; }

    // post TBI
    public bool TBI { get; set; }

    public bool Mood { get; set; }

    // includes POST-TRAUMATIC STRESS DISORDER (PTSD)
    public bool PTSD { get; set; }

    public bool Developmental { get; set; }

    // developmental disorders: ADHD attention deficit hyperactivity disorder
    public bool ADHD { get; set; }

    // includes substance abuse, opioid abuse, ...
    public bool Substance { get; set; }

    public bool Personality { get; set; }

    public bool EEGBasedAge { get; set; }

    /// <summary>
    /// Turns on every flag except EEGBasedAge, which stays false.
    /// </summary>
    public static EvaluateProfile FactoryAll() => new EvaluateProfile
    {
        Degenerative = true,
        TBI = true,
        Mood = true,
        PTSD = true,
        Developmental = true,
        ADHD = true,
        Substance = true,
        Personality = true
    };

    /// <summary>
    /// The order is fixed at nine entries, from Degenerative to EEGBasedAge; FactoryAll yields
    /// eight ones followed by a zero.
    /// </summary>
    public int[] ToArray() =>
    [
        Degenerative ? 1 : 0, TBI ? 1 : 0, Mood ? 1 : 0, PTSD ? 1 : 0, Developmental ? 1 : 0, ADHD ? 1 : 0, Substance ? 1 : 0, Personality ? 1 : 0, EEGBasedAge ? 1 : 0
    ];
}

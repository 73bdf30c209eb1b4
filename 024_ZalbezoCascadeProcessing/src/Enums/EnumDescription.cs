/*
 * Nexis phase options and suppressible EEG frequency bands.
 */
namespace Zalbezo.CascadeProcessing.Enums
{
    public enum NexisOptions
    {
        RLSame,
        Degree90Phase,
        Degree180Phase
    }

    public enum NexisSuppressRanges
    {
        /// <summary>
        /// Explicit values keep these integers stable if members move.
        /// </summary>
        Theta = 0,
        Alpha = 1,
        MidBand = 2,
        LowBeta = 3,
        MidBeta = 4,
        HiBeta = 5,
        Beta = 6
    }
}

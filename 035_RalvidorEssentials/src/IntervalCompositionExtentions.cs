/*
 * Reports whether an interval-composition value has any bit in IntersectMask set.
 */
namespace Ralvidor.Essentials
{
    public static class IntervalCompositionExtentions
    {
        public static bool IsIntersects(this IntervalComposition mode)
        {
            return (mode & IntervalComposition.IntersectMask) != 0;
        }
    }
}

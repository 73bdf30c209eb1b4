
/*
 * A selection counts as a range when its two ends differ: IsRangeSelected(3, 3) is false, while
 * (3, 5) and (5, 3) are true.
 */
namespace MelroTor.WPF.Helpers
{
    public static class SelectionHelper
    {
        public static bool IsRangeSelected(int fromIndex, int toIndex) => fromIndex != toIndex;
    }
}

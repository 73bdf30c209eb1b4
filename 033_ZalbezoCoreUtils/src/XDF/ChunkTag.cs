/*
 * XDF chunk tags, ushort-backed with values 1 to 6; no member is 0.
 */
namespace Zalbezo.CoreUtils.XDF
{
    public enum ChunkTag : ushort
    {
        FileHeader = 1,
        StreamHeader = 2,
        Samples = 3,
        ClockOffset = 4,
        Boundary = 5,
        StreamFooter = 6
    }
}

/*
 * A mutable real-valued interval whose Length is End minus Start, which is negative when End is
 * below Start.
 */
namespace Zalbezo.CoreUtils.Helpers
{
    public class IntervalDouble
    {
        public double Start;
        public double End;

        public IntervalDouble(double start, double end)
        {
            Start = start;
            End = end;
        }

        public double Length => End - Start;
    }
}

/*
 * Fixed marker name strings, exposed as getter-only properties that return the same literal on
 * every read.
 */
namespace Nordenix.Common.CascadeProcessing
{
    public static class MarkerConsts
    {
        public static string BoundaryMarkerName => "boundary";
        public static string CancelLastPredefinedMarkerName => "cancel-last-predefined-marker";
    }
}

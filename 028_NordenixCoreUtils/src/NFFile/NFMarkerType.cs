/*
 * Marker kinds: Interval, Event and Artifact, numbered 0 to 2.
 */
namespace Nordenix.CoreUtils.NFFile
{
    public enum NFMarkerType
    {
        Interval,
        Event,
        Artifact
    }
}

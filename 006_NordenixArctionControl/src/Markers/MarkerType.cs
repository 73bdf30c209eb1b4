/*
 * Marker kinds with fixed values, whose display text comes from Description attributes.
 */
using System.ComponentModel;

namespace Nordenix.Arction.Control.Markers;

public enum MarkerType
{
    [Description("Event")] Event = 0,
    [Description("Interval")] Interval = 1,
}

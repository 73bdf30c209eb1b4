/*
 * Carries the new minimum and maximum of the x axis range.
 */
namespace Nordenix.Arction.Control.Models.Events
{
    public class XAxisChangedEventArgs
    {
        public double XMin { get; set; }

        public double XMax { get; set; }
    }
}

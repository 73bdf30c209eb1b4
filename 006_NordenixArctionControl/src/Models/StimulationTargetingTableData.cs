/*
 * One table row: an electrode pair and its power value.
 */
namespace Nordenix.Arction.Control.Models
{
    public class StimulationTargetingTableData
    {
        public string Electrode1 { get; set; }

        public string Electrode2 { get; set; }

        public double Power { get; set; }
    }
}

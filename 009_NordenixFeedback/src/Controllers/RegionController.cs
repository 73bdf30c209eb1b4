/*
 * Holds the names of the two UI regions, docking and toolbars.
 */
namespace Nordenix.Feedback.Controllers
{
    public class RegionController
    {
        public RegionController()
        {
        }

        public static string DockingRegion = "DockingRegion";
        public static string ToolbarsRegion = "ToolbarsRegion";
    }
}

/*
 * Name of the Prism region that hosts the docking adapter.
 */
namespace Nordenix.GenesisSleep.WPF.Controllers;

public class RegionController
{
    public static string DockingRegion = "DockingRegion";
}

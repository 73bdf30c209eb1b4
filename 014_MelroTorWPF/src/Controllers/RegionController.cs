/*
 * Holds the string names of the docking and toolbar regions.
 */
namespace MelroTor.WPF.Controllers;

public class RegionController
{
    public static string DockingRegion = "DockingRegion";
    public static string ToolbarsRegion = "ToolbarsRegion";
}

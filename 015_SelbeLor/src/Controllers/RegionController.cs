/*
 * Holds the names of three regions: content, top menu and toolbars.
 */
namespace SelbeLor.Controllers;

public class RegionController
{
    public static string ContentRegion = "ContentRegion";
    public static string TopMenuRegion = "TopMenuRegion";
    public static string ToolbarsRegion = "ToolbarsRegion";
}

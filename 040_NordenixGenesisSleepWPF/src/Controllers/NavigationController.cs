/*
 * String keys that identify the navigation targets.
 */
namespace Nordenix.GenesisSleep.WPF.Controllers;

public class NavigationController
{
    public static string NavigateToOptions = "Options";
    public static string NavigateToDashboard = "Dashboard";
}

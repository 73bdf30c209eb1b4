/*
 * Kinds of inter-component message; the docking adapter publishes NavigationComplete after
 * navigation.
 */
namespace Nordenix.GenesisSleep.WPF.Models.Enums;

public enum GenesisSleepInterComponentEventType
{
    Navigate = 0,
    NavigationComplete = 1,
}

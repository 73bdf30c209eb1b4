/*
 * Appends the shortcut key in parentheses, so "Save" and "Ctrl+S" give "Save (Ctrl+S)".
 */
namespace Zalbezo.Common.WPF.Helpers;

public static class ToolTipHelper
{
    public static string GetToolTipForShortcutKey(string tooltipText, string key)
    {
        return tooltipText + " (" + key + ")";
    }
}

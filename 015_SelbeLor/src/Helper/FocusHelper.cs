using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SelbeLor.Helper;

/// <summary>
/// Helper class for managing focus on UI elements.
/// </summary>
public static class FocusHelper
{
    /// <summary>
    /// Recursively disables focusability on controls in the specified visual tree.
    /// </summary>
    /// <param name="parent">The root DependencyObject of the visual tree to process.</param>
    public static void DisableFocusRecursive(DependencyObject parent)
    {
        // A null root is ignored, so callers can pass a container before it exists.
        if (parent == null) return;
        // Walks the whole visual tree depth first and makes every Control both unfocusable and
        // skipped by Tab.
        for (var i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
        {
            var child = VisualTreeHelper.GetChild(parent, i);
            if (child is Control control)
            {
                control.Focusable = false;
                control.IsTabStop = false;
            }
            DisableFocusRecursive(child);
        }
    }
}

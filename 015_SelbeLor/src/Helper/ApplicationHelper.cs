using System.Windows;

namespace SelbeLor.Helper;

/// <summary>
/// Sets the main window title, prefixed with the app name.
/// </summary>
public static class ApplicationHelper
{
    private const string Title = "SelbeLor";

    public static void SetDefaultTitle()
    {
        // Application.Current is not checked for null here, unlike in SetTitle.
        if(Application.Current.MainWindow != null)
            Application.Current.MainWindow.Title = Title;
    }

    public static void SetTitle(string title)
    {
        // Produces titles such as "SelbeLor | name"; it does nothing when there is no application
        // or main window.
        if (Application.Current != null && Application.Current.MainWindow != null)
            Application.Current.MainWindow.Title = $"{Title} | {title}";
    }
}

using Nordenix.CoreUtils.Controllers;

namespace Nordenix.Common.MDAWrapper
{
    /// <summary>
    /// Provides access to the local MATLAB library file for the current application.
    /// </summary>
    /// <remarks>MatlabLibraryFile returns the path to the MATLAB library in the application's resources
    /// folder and throws a <see cref="FileNotFoundException"/> when the file does not exist.</remarks>
    internal static class MatlabLibraryFile
    {
        public static string GetExistingPath()
        {
            // The folder and file name both come from the resources controller, so a relocated
            // library needs changes there, not here.
            string path = Path.Combine(BaseAppResourcesController.MatlabLib2026Folder, BaseAppResourcesController.MatlabLib2026Filename);
            if (!File.Exists(path))
            {
                // The full path goes into the message and FileName so a report shows where the
                // lookup happened; the file is only checked, never fetched here.
                throw new FileNotFoundException(
                    $"The MATLAB library was not found at '{path}'. Nordenix Suite downloads it when it starts; restart the application once that has finished.",
                    path);
            }

            return path;
        }
    }
}

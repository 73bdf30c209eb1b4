/*
 * Opens a named anchor in the profiler's HTML help page, which is expected in a help subfolder
 * under the application's base directory.
 */
using System;
using System.IO;
using Zalbezo.CoreUtils.Helpers;

namespace Nordenix.Common.WPF.Helpers
{
    public static class HelpFileHelper
    {
        public static void OpenNFAIProfilerHelpAnchor(string anchor)
        {
            var currentFolderPath = AppDomain.CurrentDomain.BaseDirectory;
            var helpFolderPath = Path.Combine(currentFolderPath, "NFSuiteHelpFiles");
            var filePath = Path.Combine(helpFolderPath, "NFAIProfiler.html");

            HtmlHelper.OpenHtmlSection(filePath, anchor);
        }
    }
}

using System;
using System.IO;
using System.Security.Principal;

namespace Zalbezo.Common.Windows
{
    /// <summary>
    /// Windows dependent path helper class
    /// </summary>
    public class WindowsPathHelper
    {
        /// <summary>
        /// This method returns current user name (Windows version)
        /// </summary>
        public static String GetCurrentUserName()
        {
            var parts = WindowsIdentity.GetCurrent().Name.Split(Path.DirectorySeparatorChar);
            // The last part is the account name, or the whole name when no separator is present.
            return parts[parts.Length - 1];
        }
    }
}

using Microsoft.Win32;
using System;
using System.Linq;

namespace Zalbezo.Common.Windows
{
    /// <summary>
    /// This class adds Registry access methods 
    /// Windows
    /// </summary>
    public static class RegistryExplorer
    {

        /// <summary>
        /// This method gets .net 3.5 presence
        /// </summary>
        /// <returns>Net 3.5 presence</returns>
        /// <exception cref="System.Exception">Thrown if the user does not have the permissions required to read from the registry key.</exception>
        public static bool GetDotNet35Installed()
        {
            try
            {
                // The null-conditional keeps a missing NDP key from throwing; either missing key
                // yields null, which means not installed.
                RegistryKey v35Key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP")?.OpenSubKey(@"v3.5");
                return v35Key != null; // True if installed
            }
            catch (System.Security.SecurityException e)
            {
                // Only SecurityException is wrapped, so other registry failures reach the caller
                // unchanged.
                throw new Exception("The user does not have the permissions required to access the registry key in the specified mode.", e);
            }
        }
    }
}

/*
 * Prints a diagnostic header to the console: the caller's title, the process command line, process
 * and OS bitness, and the file version and path of the Ralvidor.Essentials and Ralvidor.HAL
 * assemblies. The overload that takes a device prints the same block first. When the device is not
 * null, it then adds the HAL version that the device reports.
 */
using Ralvidor.Essentials;
using Ralvidor.Hardware;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Text;

namespace VelneVel
{
    public static class DeviceOperationCommon
    {
        public delegate void DeviceInputTask();

        public static void ShowInfo(string title, DeviceBase device)
        {
            ShowInfo(title);
            if(device!=null)
            {
                int MajorVersion = 0;
                int MinorVersion = 0;
                // Both parts start at 0 and are passed by reference, so the line prints 0.0 if the
                // call leaves them unchanged.
                device.GetHALVersion(ref MajorVersion, ref MinorVersion);
                Console.WriteLine("Ralvidor.HAL Version: {0}.{1}", MajorVersion, MinorVersion);
                Console.WriteLine();
            }
            Console.WriteLine();
        }

        public static void ShowInfo(string title)
        {
            Console.WriteLine(title);
            Console.WriteLine("Executable: " + Environment.CommandLine);
            Console.WriteLine("Platform: " + (Environment.Is64BitProcess ? "64Bit Process" : "32Bit Process") + ", " + (Environment.Is64BitOperatingSystem ? "64Bit OS" : "32Bit OS") );
            Console.WriteLine("Assemblies:");
            Console.WriteLine(GetAssemblyDescription("Ralvidor.Essentials"));
            Console.WriteLine(GetAssemblyDescription("Ralvidor.HAL"));
            Console.WriteLine();
        }

        public static string GetAssemblyDescription(string AssemblyName_)
        {
            AssemblyName name = new AssemblyName(AssemblyName_);
            // Loading by display name resolves the assembly through the normal load context and
            // throws if it can't be found. The file version is then read from the file at its
            // Location.
            Assembly asm = Assembly.Load(name.FullName);
            string ver = FileVersionInfo.GetVersionInfo(asm.Location).FileVersion;
            StringBuilder Result = new StringBuilder();
            Result.Append(AssemblyName_);
            Result.Append(" Lbrary version: ");
            Result.Append(ver);
            Result.Append(" Path: ");
            Result.Append(asm.Location);
            return Result.ToString();
        }
    }
}

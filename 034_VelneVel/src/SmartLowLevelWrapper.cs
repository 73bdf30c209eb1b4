/*
 * Wraps the native SmartLowLevel library through P/Invoke with cdecl entry points. These cover the
 * library version, service state, enumeration, opening and closing connections, reads, writes,
 * polling, purging and error codes. Each call takes a device mode, which this class supplies from
 * DEVICEMODE. Enumerate turns the library's packed list of null-terminated names into a list of
 * strings and maps the return codes onto EnumerateResult. Check makes one GetErrorCode call to
 * learn whether the library can be loaded and called at all, and prints the outcome.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace VelneVel
{
    public enum EnumerateResult
    {
        Unknown,
        Ok,
        InternalError,
        NoDevices,
        NoService,
        ServiceFail
    }

    public static class SmartLowLevelWrapper
    {
        public const string libFileName = "SmartLowLevel.dll";

        /// <summary>
        /// Public and mutable, so changing it redirects every call made by Enumerate and Check to
        /// another device mode.
        /// </summary>
        public static int DEVICEMODE = 3;//IP TCP in P4

        [DllImport(libFileName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        public static extern int GetLibraryVersion();
        
        [DllImport(libFileName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        public static extern int SetServiceState(int DeviceMode, int State);
        
        [DllImport(libFileName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        public static extern unsafe int EnumerateDevices(int DeviceMode, void* pDevicesNames, int length);
        
        [DllImport(libFileName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        public static extern unsafe IntPtr OpenDeviceConnectionForName(int DeviceMode, void* pDevName);
        
        [DllImport(libFileName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        public static extern unsafe IntPtr OpenDeviceConnectionForAddress(int DeviceMode, void* pAddress, int Port);
        
        [DllImport(libFileName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        public static extern int CloseDeviceConnection(int DeviceMode, IntPtr Handle);
        
        [DllImport(libFileName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        public static extern unsafe int ReadFromDevice(int DeviceMode, IntPtr Handle, void* pBuffer, int nBytesToRead);
        
        [DllImport(libFileName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        public static extern unsafe int SendToDevice(int DeviceMode, IntPtr Handle, void* pBuffer, int nBytesToWrite);
        
        [DllImport(libFileName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        public static extern int PollDevice(int DeviceMode, IntPtr Handle, int TimeOut);
        
        [DllImport(libFileName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        public static extern int PurgeDevice(int DeviceMode, int TXClear, int RXClear);
        
        [DllImport(libFileName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        public static extern int GetErrorCode(int DeviceMode);

        //Detect devices, create its list
        public static unsafe EnumerateResult Enumerate(ref List<string> SmartDeviceList)
        {
            EnumerateResult result = EnumerateResult.Unknown;

            // The caller's list is replaced before the try block, so it is never null afterwards,
            // even when the native call throws.
            SmartDeviceList = new List<string>();

            try
            {
                int length = 1024;
                byte[] devices = new byte[length];

                int Result = -1;
                Int32 founddevices = 0;

                // The buffer is pinned so the native side can write into it, and the names are
                // read in place before the fixed block ends.
                fixed (byte* pDeviceList = devices)
                {
                    Result = EnumerateDevices(DEVICEMODE, pDeviceList, length);
                    Console.WriteLine("> Enumerate devices Result " + Result);
                    if (Result == -1)
                    {
                        int ErrRes = GetErrorCode(DEVICEMODE);
                        Console.WriteLine("... Error " + ErrRes);
                    }
                    else if (Result > 0)
                    {
                        founddevices = Result;
                        // Names are read as UTF-16 characters. Each new String stops at a null
                        // character, and the pointer then moves past the name and its terminator.
                        // For example, names A1 then B2 each advance the pointer by 3 characters.
                        char* pItem = (char*)pDeviceList;
                        for (Int32 i = 0; i < founddevices; i++)
                        {
                            String itemName = new String(pItem);
                            SmartDeviceList.Add(itemName);
                            pItem += itemName.Length + 1;
                        }
                        result = EnumerateResult.Ok;
                    }
                    else if (Result == -9)
                    {
                        int ErrRes = GetErrorCode(DEVICEMODE);
                        Console.WriteLine("... Error (Adapter Fail) " + ErrRes);
                    }
                    else if (Result == 0)
                    {
                        int ErrRes = GetErrorCode(DEVICEMODE);
                        Console.WriteLine("... Error (Nothing detected) " + ErrRes);
                    }
                }
            }
            catch (System.Exception)
            {
            }

            // Any exception from the native calls is swallowed, so an empty list here covers both
            // failures and finding nothing. A nonzero error code selects InternalError, otherwise
            // NoDevices.
            if (SmartDeviceList.Count == 0)
            {
                if(GetErrorCode(DEVICEMODE) != 0)
                {
                    return EnumerateResult.InternalError;
                }

                return EnumerateResult.NoDevices;
            }

            // Reaching here means at least one name was added. That gives Ok, unless an exception
            // cut the loop short and left Unknown.
            return result;
        }

        //DLL Accessibility
        public static bool Check()
        {
            bool Result = false;

            try
            {
                Console.WriteLine("SmartLowLevel.DLL. Checking function call.");
                // A library that can't be loaded or lacks the entry point throws on this call, and
                // the catch turns that into false. The returned code itself is only printed.
                int ErrCode = GetErrorCode(DEVICEMODE);
                Console.WriteLine("SUCCESS. " + "Result= " + ErrCode.ToString("X8"));
                Result = true;
            }
            catch(Exception ex)
            {
                Console.WriteLine("FAIL. Exection " + ex.ToString());
            }

            return Result;
        }
    }
}

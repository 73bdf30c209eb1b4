/*
 * Checks once, in the constructor, whether the runtime library can be loaded through the Windows
 * LoadLibrary call, and caches that answer so later queries don't probe again.
 */
using Nordenix.Common.Scenarios.Interfaces;
using System;
using System.Runtime.InteropServices;

namespace Nordenix.Common.Scenarios.Implementations;

public class MatlabCompilerService : IMatlabCompilerService
{
    [DllImport("kernel32.dll")]
    private static extern IntPtr LoadLibrary(string dllToLoad);

    private bool _isMatlabCompilerInstalled;
    
    public MatlabCompilerService()
    {
        _isMatlabCompilerInstalled = CheckMatlabCompilerInstalled();
    }

    private static bool CheckMatlabCompilerInstalled()
    {
        IntPtr hModule = LoadLibrary("mclmcrrt24_1.dll");
        // A zero handle means the load failed, so the runtime counts as absent.
        return hModule != IntPtr.Zero;
    }

    public bool IsMatlabCompilerInstalled()
    {
        return _isMatlabCompilerInstalled;
    }
}

// Stand-in for the MATLAB Runtime .NET engine (MathWorks.MATLAB.Types, MathWorks.MATLAB.Runtime): a host program with no
// MATLAB Runtime installed. The provider starts, but every call into a MATLAB function reports that the runtime is missing.
using System;
using System.Dynamic;
using System.Threading.Tasks;

namespace MathWorks.MATLAB.Types
{
    /// <summary>Thrown by every call into MATLAB: no MATLAB Runtime is installed on this machine.</summary>
    public class MATLABNotAvailableException : Exception
    {
        public MATLABNotAvailableException(string function)
            : base($"MATLAB Runtime is not installed: '{function}' cannot run.") { }
    }

    /// <summary>Options of a call: how many outputs are asked for, run asynchronously or not.</summary>
    public class RunOptions
    {
        public RunOptions(int nargout, bool run_async)
        {
            Nargout = nargout;
            RunAsync = run_async;
        }

        public int Nargout { get; }
        public bool RunAsync { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class MATLABClassAttribute : Attribute
    {
        public MATLABClassAttribute(string className)
        {
            ClassName = className;
        }

        public string ClassName { get; }
    }

    /// <summary>A MATLAB value held on the .NET side.</summary>
    public class MATLABArray : DynamicObject
    {
    }

    /// <summary>A MATLAB object; Matlab is the provider it lives in.</summary>
    public class MATLABObject : MATLABArray
    {
        private object Matlab;

        public MATLABObject(MATLABProvider matlab)
        {
            Matlab = matlab;
        }
    }

    /// <summary>
    /// The engine's entry point: packages resolve as members (matlab.HRV.NFHRVProcess), functions as calls.
    /// </summary>
    public class MATLABProvider : DynamicObject
    {
        private readonly string _path;

        public MATLABProvider(string path)
        {
            _path = path;
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            result = new MATLABProvider(_path.Length == 0 ? binder.Name : _path + "." + binder.Name);
            return true;
        }

        public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
        {
            throw new MATLABNotAvailableException(_path.Length == 0 ? binder.Name : _path + "." + binder.Name);
        }
    }
}

namespace MathWorks.MATLAB.Runtime
{
    using MathWorks.MATLAB.Types;

    public static class MATLABRuntime
    {
        /// <summary>Starts the host for a compiled MATLAB library (a .ctf archive).</summary>
        public static MATLABProvider StartMATLAB(string ctfArchive) => new MATLABProvider("");

        public static Task<MATLABProvider> StartMATLABAsync(string ctfArchive) => Task.FromResult(StartMATLAB(ctfArchive));
    }
}

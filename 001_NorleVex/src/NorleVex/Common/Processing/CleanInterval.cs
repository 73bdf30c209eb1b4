/*
 * Wraps a MATLAB-side object so .NET code can build it from a raw file path, run its Find method
 * and compare instances. Every member forwards either to the MATLAB provider kept in _matlab or to
 * the object handle kept in _objrep, so both must be set before any call. MATLAB decides
 * comparison, equality and hashing, and implicit conversions let the wrapper and a MATLABObject
 * stand in for each other.
 */
using MathWorks.MATLAB.Types;
using System;
namespace NorleVex.Common.Processing
{
    [MATLABClassAttribute("CleanInterval")]
    public class CleanInterval : IEquatable<CleanInterval>
    {
        private dynamic _objrep;
        private dynamic _matlab;
        public CleanInterval(MATLABProvider _matlab, string rawFilePath)
        {
            this._matlab = _matlab;
            // Asks for one output, the new MATLAB object, and keeps it as the handle that later
            // calls go through.
            this._objrep = (MATLABArray)this._matlab.Common.Processing.CleanInterval(new RunOptions(1, false), rawFilePath);
        }
        private CleanInterval()
        { }
        public void Find()
        {
            _objrep.Find(new RunOptions(0, false));
        }
        public void Find(out double[,] cleanIntervals)
        {
            // Same call as the parameterless Find, but it asks for one output and casts it to a
            // two-dimensional double array, while the other overload passes 0.
            cleanIntervals = (double[,])_objrep.Find(new RunOptions(1, false));
        }
        public void eq(object B)
        {
            _objrep.eq(new RunOptions(0, false), B);
        }
        public void ne(object B)
        {
            _objrep.ne(new RunOptions(0, false), B);
        }
        public static bool operator <(CleanInterval obj1, CleanInterval obj2)
        {
            return obj1._matlab.lt(obj1, obj2);
        }
        public static bool operator >(CleanInterval obj1, CleanInterval obj2)
        {
            return obj1._matlab.gt(obj1, obj2);
        }
        public static bool operator <=(CleanInterval obj1, CleanInterval obj2)
        {
            return obj1._matlab.le(obj1, obj2);
        }
        public static bool operator >=(CleanInterval obj1, CleanInterval obj2)
        {
            return obj1._matlab.ge(obj1, obj2);
        }
        public void delete()
        {
            _objrep.delete(new RunOptions(0, false));
        }
        public void isvalid()
        {
            _objrep.isvalid(new RunOptions(0, false));
        }
        public void isvalid(out object validity)
        {
            validity = (MATLABArray)_objrep.isvalid(new RunOptions(1, false));
        }
        public static bool operator ==(CleanInterval obj1, CleanInterval obj2)
        {
            // Equality is MATLAB's eq on the two wrappers, so both Equals overloads follow
            // whatever the MATLAB class defines.
            return obj1._matlab.eq(obj1, obj2);
        }
        public static bool operator !=(CleanInterval obj1, CleanInterval obj2)
        {
            return obj1._matlab.ne(obj1, obj2);
        }
        public override bool Equals(Object obj)
        {
            if (obj == null)
                return false;
            // An argument that is not a CleanInterval makes the cast throw, and the catch reports
            // it as unequal.
            try
            {
                CleanInterval objCleanInterval = (CleanInterval)obj;
                return this == objCleanInterval;
            }
            catch (Exception)
            {
                return false;
            }
        }
        public bool Equals(CleanInterval obj)
        {
            return this == obj;
        }
        public override int GetHashCode()
        {
            ulong keyHash = _matlab.keyHash(_objrep);
            // MATLAB's 64-bit key hash of the handle is folded to an int.
            return keyHash.GetHashCode();
        }
        public static implicit operator MATLABObject(CleanInterval cleaninterval)
        {
            return cleaninterval._objrep;
        }
        public static implicit operator CleanInterval(MATLABObject _obj)
        {
            // Reads the MATLABObject's non-public Matlab field by reflection, so the new wrapper
            // also gets a provider and its operators keep working.
            return new CleanInterval() { _objrep = _obj, _matlab = typeof(MATLABObject).GetField("Matlab", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(_obj) };
        }
    }
}

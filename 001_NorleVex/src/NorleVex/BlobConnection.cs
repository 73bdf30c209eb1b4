/*
 * Wraps a MATLAB object so .NET code can use it through the MATLAB engine type layer. The
 * constructor asks the MATLAB provider to build the object and stores the returned handle. Each
 * property and method call is then forwarded dynamically to that handle. Property setters replace
 * the stored handle with whatever setProperty returns. Ordering, equality and hashing are handed
 * to MATLAB functions on the provider instead of being computed in C#. Implicit conversions to and
 * from MATLABObject let instances pass through other MATLAB calls.
 */
namespace NorleVex
{
    using MathWorks.MATLAB.Types;
    using System;

    [MATLABClass("BlobConnection")]
    public class BlobConnection : IEquatable<BlobConnection>
    {
        private dynamic _objrep;
        private dynamic _matlab;

        public BlobConnection(MathWorks.MATLAB.Types.MATLABProvider _matlab, string sessionFolder, dynamic setid)
        {
            this._matlab = _matlab;
            // RunOptions(1, false) asks the MATLAB call for exactly one output, the new object,
            // which is kept as the handle for all later calls.
            this._objrep = (MATLABArray) this._matlab.BlobConnection(new RunOptions(1, false), sessionFolder, setid);
        }

        /// <summary>
        /// Used only by the implicit conversion from MATLABObject, which sets both fields itself;
        /// an instance built any other way would have null fields.
        /// </summary>
        private BlobConnection()
        {
        }

        public string SessionFolder
        {
            get => 
                this._matlab.matlab.@internal.engine.getProperty(this._objrep, "SessionFolder");
            set
            {
                // The handle is reassigned to the result of setProperty, so later reads go through
                // the value it returns.
                this._objrep = this._matlab.matlab.@internal.engine.setProperty(this._objrep, "SessionFolder", value);
            }
        }

        public dynamic SetId
        {
            get => 
                this._matlab.matlab.@internal.engine.getProperty(this._objrep, "SetId");
            set
            {
                this._objrep = this._matlab.matlab.@internal.engine.setProperty(this._objrep, "SetId", value);
            }
        }

        public string[] Tags
        {
            get => 
                this._matlab.matlab.@internal.engine.getProperty(this._objrep, "Tags");
            set
            {
                this._objrep = this._matlab.matlab.@internal.engine.setProperty(this._objrep, "Tags", value);
            }
        }

        /// <summary>
        /// Overloads without an out parameter pass RunOptions(0, false) and request no output, so
        /// MATLAB's result is discarded. The out overloads request one output and cast it.
        /// </summary>
        public void DoNotCopy2BIDSFolder(string decision)
        {
            this._objrep.DoNotCopy2BIDSFolder(new RunOptions(0, false), decision);
        }

        public void DoNotCopy2BIDSFolder(string decision, out string res)
        {
            res = (string) this._objrep.DoNotCopy2BIDSFolder(new RunOptions(1, false), decision);
        }

        public void Copy2BIDSFolder(dynamic subjectId, dynamic sessionId)
        {
            this._objrep.Copy2BIDSFolder(new RunOptions(0, false), subjectId, sessionId);
        }

        public void Copy2BIDSFolder(dynamic subjectId, dynamic sessionId, out string res)
        {
            res = (string) this._objrep.Copy2BIDSFolder(new RunOptions(1, false), subjectId, sessionId);
        }

        public void TakeALook(string figuresavePath)
        {
            this._objrep.TakeALook(new RunOptions(0, false), figuresavePath);
        }

        public void TakeALook(string figuresavePath, out string[] tags)
        {
            tags = (string[]) this._objrep.TakeALook(new RunOptions(1, false), figuresavePath);
        }

        /// <summary>
        /// Only zero outputs are requested here, so the comparison result is discarded. The == and
        /// != operators below call the provider instead.
        /// </summary>
        public void eq(dynamic B)
        {
            this._objrep.eq(new RunOptions(0, false), B);
        }

        public void ne(dynamic B)
        {
            this._objrep.ne(new RunOptions(0, false), B);
        }

        /// <summary>
        /// Every operator reads obj1._matlab, so a null left operand throws NullReferenceException
        /// instead of comparing.
        /// </summary>
        public static bool operator <(BlobConnection obj1, BlobConnection obj2) => 
            obj1._matlab.lt(obj1, obj2);

        public static bool operator >(BlobConnection obj1, BlobConnection obj2) => 
            obj1._matlab.gt(obj1, obj2);

        public static bool operator <=(BlobConnection obj1, BlobConnection obj2) => 
            obj1._matlab.le(obj1, obj2);

        public static bool operator >=(BlobConnection obj1, BlobConnection obj2) => 
            obj1._matlab.ge(obj1, obj2);

        public void delete()
        {
            this._objrep.delete(new RunOptions(0, false));
        }

        public void isvalid()
        {
            this._objrep.isvalid(new RunOptions(0, false));
        }

        public void isvalid(out dynamic validity)
        {
            validity = (MATLABArray) this._objrep.isvalid(new RunOptions(1, false));
        }

        /// <summary>
        /// Equals(object) checks only its argument for null, so comparing with a null instance on
        /// the left still throws here.
        /// </summary>
        public static bool operator ==(BlobConnection obj1, BlobConnection obj2) => 
            obj1._matlab.eq(obj1, obj2);

        public static bool operator !=(BlobConnection obj1, BlobConnection obj2) => 
            obj1._matlab.ne(obj1, obj2);

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            try
            {
                // A non-BlobConnection argument makes this cast throw InvalidCastException. Errors
                // from the MATLAB eq call also land in the catch below, which turns both into
                // false.
                BlobConnection connection = (BlobConnection) obj;
                return (this == connection);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool Equals(BlobConnection obj) => 
            (this == obj);

        public override int GetHashCode()
        {
            // keyHash yields a 64-bit value, which ulong.GetHashCode folds into the 32-bit int
            // that .NET hashing expects.
            ulong hash = this._matlab.keyHash(this._objrep);
            return hash.GetHashCode();
        }

        public static implicit operator MATLABObject(BlobConnection blobconnection) => 
            blobconnection._objrep;

        /// <summary>
        /// The provider is read from MATLABObject's non-public instance field "Matlab" through
        /// reflection, so the new wrapper can make calls of its own.
        /// </summary>
        public static implicit operator BlobConnection(MATLABObject _obj) => 
            new BlobConnection { 
                _objrep = _obj,
                _matlab = typeof(MathWorks.MATLAB.Types.MATLABObject).GetField("Matlab", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(_obj)
            };
    }
}

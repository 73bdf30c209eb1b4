/*
 * An exception type with the four usual Exception constructors, each passing its arguments to the
 * base class. The SerializationInfo constructor lets instances be rebuilt during
 * serialization-based deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace Arction.Wpf.ChartingMVVM
{
    public class WorkAroundWarpException : Exception
    {
        public WorkAroundWarpException ()
        {

        }

        public WorkAroundWarpException (string message)
            : base(message)
        {

        }

        public WorkAroundWarpException(string message, Exception inner)
            : base(message, inner)
        {

        }

        protected WorkAroundWarpException(
            SerializationInfo info, 
            StreamingContext context)
            : base (info, context)
        { 

        }
    }
}

/*
 * Two exception types for diagram errors; each only passes its message to Exception.
 */
using System;

namespace Zalbezo.CascadeProcessing
{
    public class DiagramException : Exception
    {
        public DiagramException(string msg) : base(msg)
        {
        }
    }

    public class DiagramIntegrityException : Exception
    {
        public DiagramIntegrityException(string msg) : base(msg)
        {
        }
    }
}

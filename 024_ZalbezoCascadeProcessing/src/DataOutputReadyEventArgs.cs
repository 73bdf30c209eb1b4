/*
 * Event payload carrying one data chunk a block has produced.
 */
using System;

namespace Zalbezo.CascadeProcessing
{
    public class DataOutputReadyEventArgs : EventArgs
    {
        public DataFlow ProcResult { get; set; }
    }
}

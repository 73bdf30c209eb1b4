/*
 * Event payload wrapping the metadata a block forwards downstream.
 */
using System;

namespace Zalbezo.CascadeProcessing
{
    public class MetaDataEventArgs : EventArgs
    {
        public BlockMetaData ProcMetaData { get; set; }
    }
}

/*
 * Event payload carrying one two-dimensional data matrix from a source.
 */
using System;

namespace Zalbezo.CascadeProcessing.Contracts
{
    public class SourceDataEventArgs : EventArgs
    {
        public double[,] Data { get; set; }
    }
}

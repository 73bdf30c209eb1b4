/*
 * Event payload carrying one array of sample values together with a numeric index.
 */
using System;

namespace Zalbezo.CascadeProcessing.Contracts
{
    public class GenericEEGDeviceEEGDataEventArgs : EventArgs
    {
        public double[] Data { get; set; }
        public ulong DataIndex { get; set; }
    }

}

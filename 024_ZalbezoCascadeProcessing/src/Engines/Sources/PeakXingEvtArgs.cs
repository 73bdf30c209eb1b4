/*
 * Event arguments with no data, raised when a source detects a peak crossing.
 */
using System;

namespace Zalbezo.CascadeProcessing.Engines.Sources
{
    public class PeakXingEvtArgs:EventArgs
    {
    }
}

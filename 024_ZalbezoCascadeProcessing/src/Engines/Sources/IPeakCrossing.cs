/*
 * Lets implementers raise a PeakCrossing event with PeakXingEvtArgs to subscribers.
 */
using System;

namespace Zalbezo.CascadeProcessing.Engines.Sources
{
    public interface IPeakCrossing
    {
        event EventHandler<PeakXingEvtArgs> PeakCrossing;
    }
}

/*
 * Copies a bin's per-channel spike lists one by one, so the copy shares no Spikes or Spike objects
 * with the original, while null entries stay null at the same positions.
 */
using System;
using System.Collections.Generic;

using Accord.IO;

using Zalbezo.CoreUtils.Helpers;

namespace Zalbezo.CoreUtils.SignalProcessing.SpikeDetect
{
	[Serializable]
	public class BinSpikes : List<Spikes>
	{
		public BinSpikes DeepCopy()
		{
            var binSpikes = new BinSpikes();
            foreach ( Spikes electrode in this )
            {
                // Preserving nulls, Serializer.DeepClone clones null to an empty object
                var clonedElectrode = electrode == null ? null : electrode.DeepCopy();
                binSpikes.Add( clonedElectrode );
            }

            return binSpikes;
		}
    }
}

/*
 * List of channel pairs that writes its count to a binary stream, followed by each pair in list
 * order.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Nordenix.CoreUtils.Neurofeedback.Protocol
{
    [Serializable]
    public class SitePairs : List<SitePair>
    {
        public void Serialize(BinaryWriter writer)
        {
            writer.Write(Count);
            foreach (SitePair sp in this)
            {
                sp.Serialize(writer);
            }
        }
    }
}

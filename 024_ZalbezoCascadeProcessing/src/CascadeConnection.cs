/*
 * Describes one directed link from a source block's output to a numbered input port of a sink
 * block, plus a helper that wires blocks into a straight chain.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Zalbezo.CascadeProcessing
{
    public class CascadeConnection
    {
        public CascadeConnection() //parameterless constructor for serialization
        {
        }

        public CascadeConnection(int sourceId, int sinkId, int sinkPortNo = 0)
        {
            SourceId = sourceId;
            SinkId = sinkId;
            SinkPortNo = sinkPortNo;
        }

        public int SourceId { get; set; }
        public int SinkId { get; set; }
        public int SinkPortNo { get; set; }

        /// <summary>
        /// Links block i to block i+1 on port 0: nBlocks=3 gives 0→1 and 1→2. nBlocks must be at
        /// least 1, because the list capacity nBlocks-1 cannot be negative.
        /// </summary>
        public static List<CascadeConnection> GenerateSerialCascadeConnection(int nBlocks)
        {
            List<CascadeConnection> conns = new List<CascadeConnection>(nBlocks-1);
            for (int i = 0; i < nBlocks-1; i++)
            {
                conns.Add(new CascadeConnection() { SourceId = i, SinkId = i + 1, SinkPortNo = 0 });
            }
            return conns;
        }
    }
}

/*
 * A Protocol is an ordered list of cycles; each cycle carries an index, a name and its Genesis and
 * Octavia settings lists.
 */
using System.Collections.Generic;

namespace Zalbezo.Common.DataTypes.Stimulation
{
    public class Protocol : List<ProtocolCycle>
    {
        public Protocol() : base()
        {
        }
    }
    public class ProtocolCycle
    {
        public int StimCycleIndex { get; set; }
        public string StimCycleName { get; set; }
        public GenesisProtocolCycleList GenesisProtocolCycle { get; set; }
        public OctaviaProtocolCycleList OctaviaProtocolCycle { get; set; }
    }
}

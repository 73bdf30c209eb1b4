using System.Collections.Generic;
using System.Linq;

namespace Nordenix.CoreUtils.Neurofeedback.Protocol
{
    /// <summary>
    /// A neurofeedback protocol carried in the description of the selected LSL stream: the
    /// element <c>nfb_protocol</c> of the stream's desc, with the children <c>file_name</c> and
    /// <c>xml</c> (the protocol as saved to a protocol file).
    /// </summary>
    public class LslStreamProtocol
    {
        public const string DescElementName = "nfb_protocol";

        public string StreamName { get; set; }
        public string FileName { get; set; }
        public NFBProtocol Protocol { get; set; }

        /// <summary>
        /// The channels that the protocol's surface measures use, each once; empty while no protocol
        /// was read.
        /// </summary>
        public List<string> GetChannelList()
        {
            return Protocol?.GetUsedChannelNames().Distinct().ToList() ?? new List<string>();
        }
    }
}

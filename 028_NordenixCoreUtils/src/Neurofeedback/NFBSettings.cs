/*
 * Base settings: baseline choice, baseline length in seconds and protocol, copied by
 * UpDateFromNFBSettings.
 */
using Nordenix.CoreUtils.Neurofeedback.Protocol;

namespace Nordenix.CoreUtils.Neurofeedback
{
    public class NFBSettings
    {
        public bool UseExistingBaseline { get; set; }

        public int BaselineRecordingLengthSec { get; set; }

        public NFBProtocol NFBProtocol { get; set; }

    }
}

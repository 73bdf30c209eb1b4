/*
 * Pairs a session number with its transfer data.
 */
using Zalbezo.Common.DataTypes.Blob;

namespace Zalbezo.CoreUtils.BIDS
{
    public class BIDSSession
    {
        public int SessionNo { get; set; }
        public TransferData TransferInfo { get; set; }
    }
}

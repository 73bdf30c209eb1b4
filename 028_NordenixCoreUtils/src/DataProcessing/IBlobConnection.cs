/*
 * Session-folder contract returning strings for a figure path and either copying to a BIDS folder
 * or declining with a decision string.
 */
using System.Collections.Generic;

namespace Nordenix.CoreUtils.DataProcessing
{
    public interface IBlobConnection
    {
        string SessionFolder { get; }
        IReadOnlyList<string> TakeALook(string figureSavePath);
        void Copy2BIDSFolder(int bidsSubjectId, int bidsSessionId);
        void DoNotCopy2BIDSFolder(string decision);
    }
}

/*
 * Mutable struct of public fields, copied whole on each assignment.
 */
namespace Zalbezo.Common.DataTypes.Blob
{
    public struct TransferData
    {
        public string Source;
        public int    BIDSSubjectId;
        public int    BIDSSessionId;
        public string Decision;
    }
}

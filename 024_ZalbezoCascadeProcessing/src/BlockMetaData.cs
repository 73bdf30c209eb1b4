/*
 * Carries a block's data rate and an untyped metadata payload.
 */
using Zalbezo.Common.DataTypes;

namespace Zalbezo.CascadeProcessing
{
    public class BlockMetaData
    {
        public double DataRate { get; set; }
        public object MetaData { get; set; }
    }
}

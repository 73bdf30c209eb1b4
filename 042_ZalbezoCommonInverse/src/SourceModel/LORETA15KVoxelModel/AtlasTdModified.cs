/*
 * Atlas whose stored areas are each split into a Left and a Right area, then centred on the grid.
 */
using System.Xml.Serialization;
using Zalbezo.Common.Inverse.SourceModel.Atlas;

namespace Zalbezo.Common.Inverse.SourceModel.LORETA15KVoxelModel
{
    public class AtlasTdModified:BaseAtlas
    {
        public AtlasTdModified(double[,] gridloc, System.IO.BinaryReader reader)
        {
            Areas = LoadAreasFromBinaryReader(reader, true);
            Initialize(gridloc);
        }
    }
}

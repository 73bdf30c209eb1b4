/*
 * Atlas read from the stream as stored, without left/right splitting, then centred on the given
 * grid coordinates.
 */
using System.Xml.Serialization;
using Zalbezo.Common.Inverse.SourceModel.Atlas;

namespace Zalbezo.Common.Inverse.SourceModel.LORETA15KVoxelModel
{
    public class AtlasMNIV4: BaseAtlas
    {
        public AtlasMNIV4(double[,] gridloc, System.IO.BinaryReader reader)
        {
            Areas = LoadAreasFromBinaryReader(reader, false);
            this.Initialize(gridloc);
        }
    }
}

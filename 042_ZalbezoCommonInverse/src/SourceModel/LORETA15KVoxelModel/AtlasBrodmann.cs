/*
 * Atlas whose stored areas each yield a Left and a Right area, centred on the given grid; it reads
 * its own block from a shared stream.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Zalbezo.Common.Inverse.SourceModel.Atlas;

namespace Zalbezo.Common.Inverse.SourceModel.LORETA15KVoxelModel
{
    public class AtlasBrodmann: BaseAtlas
    {
        /// <summary>
        /// Reading uses up this atlas's part of the stream, so construction order must follow the
        /// stored order.
        /// </summary>
        public AtlasBrodmann(double[,] gridLocations, BinaryReader reader)
        {
            Areas = LoadAreasFromBinaryReader(reader, true);
            Initialize(gridLocations);
        }

        private static List<AtlasArea> _FilterAreas(IReadOnlyList<AtlasArea> areas)
        {
            var outList = new List<AtlasArea>();
            for (int i = 0; i < 94; i++)
            {
                outList.Add(areas[i]);
            }
            outList.Add(areas[202]);
            outList.Add(areas[203]);
            outList.Add(areas[204]);
            outList.Add(areas[205]);
            return outList;
        }
    }
}

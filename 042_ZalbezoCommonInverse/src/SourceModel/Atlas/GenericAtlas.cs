/*
 * Atlas read from the stream without left/right splitting, then centred on the given grid.
 */
using System.IO;

namespace Zalbezo.Common.Inverse.SourceModel.Atlas
{
    public class GenericAtlas: BaseAtlas
    {
        public GenericAtlas(double[,] grid, BinaryReader reader)
        {
            Areas = LoadAreasFromBinaryReader(reader, false);
            Initialize(grid);
        }
    }
}

/*
 * Holds an atlas's areas and, given N×3 voxel coordinates, finds for each area the voxel nearest
 * the mean of its voxels' positions. Derived atlases fill Areas with LoadAreasFromBinaryReader and
 * then call Initialize. Initialize runs the centroid pass before the nearest-voxel pass, because
 * the second pass reads the centroids by area position.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Zalbezo.Common.Inverse.SourceModel.Atlas
{
    public class BaseAtlas
    {
        public string Name { get; set; }
        /// <summary>
        /// each list element stores the list of voxel index of all selected area.
        /// </summary>
        public List<AtlasArea> Areas { get; set; }

        /// <summary>
        /// Areas must already be set; this fills CenterVoxelIndex and CenterVoxelLocalIndex on
        /// every area.
        /// </summary>
        protected void Initialize(double[,] gridloc)
        {
            _gridLoc = gridloc;
            this._CalcCenterOfMass();
            this._CalcCenterVoxels();
        }



        /// <summary>
        /// Uses squared distance, which ranks voxels the same way as true distance without a square
        /// root. Example: voxels at x = 0, 1, 5 have centroid 2 and squared distances 4, 1, 9, so
        /// the second voxel wins with local index 1. Strict less-than keeps the first voxel on
        /// ties.
        /// </summary>
        private void _CalcCenterVoxels()
        {
            var arid = 0;
            foreach (var area in Areas)
            {
                var cvox = 0;
                var mdist = Double.PositiveInfinity;
                var rid = -1;
                foreach (var voxind in area.VoxelIndices)
                {
                    rid++;
                    var x = _gridLoc[voxind, 0] - _centerPoint[arid][0];
                    var y = _gridLoc[voxind, 1] - _centerPoint[arid][1];
                    var z = _gridLoc[voxind, 2] - _centerPoint[arid][2];
                    var dist = x * x + y * y + z * z;

                    if (dist >= mdist) continue;

                    mdist = dist;
                    cvox = voxind;
                    area.CenterVoxelLocalIndex = rid;
                }

                area.CenterVoxelIndex = cvox;
                arid++;
            }
        }

        private double[,] _gridLoc;
        private void _CalcCenterOfMass()
        {
            // Adds one centroid per area, in Areas order; an area with no voxels computes 0/0 and
            // gets NaN coordinates.
            _centerPoint = new List<double[]>();
            foreach (var area in Areas)
            {
                var cpoint = new double[3];
                foreach (var voxind in area.VoxelIndices)
                {
                    cpoint[0] += _gridLoc[voxind, 0];
                    cpoint[1] += _gridLoc[voxind, 1];
                    cpoint[2] += _gridLoc[voxind, 2];
                }

                for (var i = 0; i < 3; i++)
                {
                    cpoint[i] /= area.VoxelIndices.Length;
                }
                _centerPoint.Add(cpoint);
            }
        }

        /// <summary>
        /// Stream layout: an int area count, then for each area an int character count, that many
        /// chars, an int voxel count and that many int indices. With splitrightleft, each name is
        /// followed by two voxel lists, giving 'name Left' then 'name Right', so the result holds
        /// twice the stored count. The reader stops right after the last area, so later atlases
        /// read on from there.
        /// </summary>
        protected static List<AtlasArea> LoadAreasFromBinaryReader(System.IO.BinaryReader reader, bool splitrightleft)
        {
            var output = new List<AtlasArea>();
            var nArea = reader.ReadInt32();
            for (var i = 0; i < nArea; i++)
            {
                if (splitrightleft)
                {
                    var area1 = new AtlasArea();
                    var numberOfCharacters1 = reader.ReadInt32();
                    var name1 = new string(reader.ReadChars(numberOfCharacters1));
                    area1.AreaName = name1 + " Left";
                    var nVoxel1 = reader.ReadInt32();
                    area1.VoxelIndices = new int[nVoxel1];
                    for (var j = 0; j < nVoxel1; j++)
                    {
                        area1.VoxelIndices[j] = reader.ReadInt32();
                    }

                    output.Add(area1);

                    var area2 = new AtlasArea { AreaName = name1 + " Right" };
                    var nVoxel2 = reader.ReadInt32();
                    area2.VoxelIndices = new int[nVoxel2];
                    for (var j = 0; j < nVoxel2; j++)
                    {
                        area2.VoxelIndices[j] = reader.ReadInt32();
                    }

                    output.Add(area2);
                }
                else
                {
                    var area = new AtlasArea();
                    var numberOfCharacters = reader.ReadInt32();
                    area.AreaName = new string(reader.ReadChars(numberOfCharacters));
                    var nVoxel = reader.ReadInt32();
                    area.VoxelIndices = new int[nVoxel];
                    for (int j = 0; j < nVoxel; j++)
                    {
                        area.VoxelIndices[j] = reader.ReadInt32();
                    }
                    output.Add(area);
                }
            }

            return output;
        }

        private List<double[]> _centerPoint;
    }
}

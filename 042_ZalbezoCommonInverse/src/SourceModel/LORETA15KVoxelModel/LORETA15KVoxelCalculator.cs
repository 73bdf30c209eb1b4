/*
 * Builds the calculator from one embedded resource, read in order: voxel coordinates, an imaging
 * kernel used as stored without transposing, and three atlases.
 */
using Zalbezo.Common.Inverse.SourceModel.Atlas;
using Zalbezo.CoreUtils.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Accord.Math;
using MathNet.Numerics.LinearAlgebra;

namespace Zalbezo.Common.Inverse.SourceModel.LORETA15KVoxelModel
{
    public class LORETA15KVoxelCalculator: SourceCalculatorBase
    {
        public LORETA15KVoxelCalculator()
        {
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Zalbezo.Common.Inverse.SourceModel.LORETA15KVoxelModel.EstimationModel.est"))
            using (var streamReader = new BinaryReader(stream))
            {
                GridLoc = ArrayHelpers.ReadfromBinaryReader(streamReader);
                if (GridLoc.GetLength(1) != 3)
                {
                    throw new ArgumentException("Each Voxel locations should be a 3 element row vector.");
                }

                ImagingKernel = Matrix<double>.Build.DenseOfArray(ArrayHelpers.ReadfromBinaryReader(streamReader));

                // Each atlas constructor advances the shared reader, so this order must match the
                // resource: the first atlas is unsplit, and the next two each split into Left and
                // Right areas.
                var atlas1 = new AtlasMNIV4(GridLoc, streamReader);
                var atlas2 = new AtlasTdModified(GridLoc, streamReader);
                var atlas3 = new AtlasBrodmann(GridLoc, streamReader);

                Atlases = new List<BaseAtlas>
                {
                    atlas1,atlas2,atlas3
                };
            }
            // Area name lists are built in list order, so atlas index 0 refers to the first atlas
            // read.
            CalculateAtlasAreaLists();
        }
    }
}

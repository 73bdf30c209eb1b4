/*
 * Builds the calculator from one embedded resource, read in order: voxel coordinates, an imaging
 * kernel stored transposed, and then one unsplit generic atlas.
 */
using Zalbezo.Common.Inverse.SourceModel.Atlas;
using Zalbezo.CoreUtils.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Accord.Math;
using MathNet.Numerics.LinearAlgebra;

namespace Zalbezo.Common.Inverse.SourceModel.LCMV5003Model
{
    public class LCMV5003Calculator: SourceCalculatorBase
    {
        public LCMV5003Calculator()
        {
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Zalbezo.Common.Inverse.SourceModel.LCMV5003Model.lcmv5003.est"))
            using (var streamReader = new BinaryReader(stream))
            {
                GridLoc = ArrayHelpers.ReadAsSinglesFromBinaryReader(streamReader);
                if (GridLoc.GetLength(1) != 3)
                {
                    throw new ArgumentException("Each Voxel locations should be a 3 element row vector.");
                }

                // Transposing gives the kernel three rows per voxel, which is the layout NVoxel
                // and the base-class row triples expect.
                ImagingKernel = Matrix<double>.Build.DenseOfArray(
                    Matrix.Transpose(ArrayHelpers.ReadAsSinglesFromBinaryReader(streamReader)));

                // The atlas continues reading from where the kernel ended in the shared stream.
                var atlas1 = new GenericAtlas(GridLoc, streamReader);
                Atlases = new List<BaseAtlas>
                {
                    atlas1
                };
            }
            // This runs after the stream is closed, because it only needs the loaded atlases.
            CalculateAtlasAreaLists();
        }
    }
}

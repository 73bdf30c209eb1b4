/*
 * Builds the calculator from one embedded resource: voxel coordinates read by the integer reader,
 * an imaging kernel stored transposed, then three unsplit generic atlases.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Accord.Math;
using Zalbezo.Common.Inverse.SourceModel.Atlas;
using Zalbezo.CoreUtils.Helpers;
using MathNet.Numerics.LinearAlgebra;

namespace Zalbezo.Common.Inverse.SourceModel.Loreta2394Model
{
    public class Loreta2394Calculator : SourceCalculatorBase
    {
        public Loreta2394Calculator()
        {
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Zalbezo.Common.Inverse.SourceModel.Loreta2394Model.Loreta2394.est"))
            using (var streamReader = new BinaryReader(stream))
            {
                GridLoc = ArrayHelpers.ReadAsIntegerfromBinaryReader(streamReader);
                if (GridLoc.GetLength(1) != 3)
                {
                    throw new ArgumentException("Each Voxel locations should be a 3 element row vector.");
                }

                // Transposing gives the kernel three rows per voxel, which is the layout NVoxel
                // and the base-class row triples expect.
                ImagingKernel = Matrix<double>.Build.DenseOfArray(
                    Matrix.Transpose(ArrayHelpers.ReadAsSinglesFromBinaryReader(streamReader)));

                // Each GenericAtlas continues from where the previous one stopped in the shared
                // stream, so atlas index 0 is the first atlas block stored.
                var atlas1 = new GenericAtlas(GridLoc, streamReader); 
                var atlas2 = new GenericAtlas(GridLoc, streamReader);
                var atlas3 = new GenericAtlas(GridLoc, streamReader); 

                Atlases = new List<BaseAtlas>
                {
                    atlas1,atlas2,atlas3
                };
            }
            CalculateAtlasAreaLists();
        }
    }
}

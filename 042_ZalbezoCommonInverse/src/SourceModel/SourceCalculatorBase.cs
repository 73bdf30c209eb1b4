/*
 * Turns EEG data into source values per voxel and, for area output, per selected atlas area.
 * Derived calculators set GridLoc, Atlases and ImagingKernel, then build the area name lists; the
 * kernel has three rows per voxel and columns matching the rows of eegData. Calls must go in the
 * order Reset, CalcSourceMagnitudes, GetSourceMagnitudes. Reset stores the settings and builds a
 * reduced kernel with area row ranges, the calculation multiplies a kernel by the data, and the
 * getter folds voxel rows into area rows using the same selection order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MathNet.Numerics;
using MathNet.Numerics.LinearAlgebra;
using Matrix = MathNet.Numerics.LinearAlgebra.Matrix<double>;
using Vector = MathNet.Numerics.LinearAlgebra.Vector<double>;
using Zalbezo.Common.Inverse.CascadeProcessing.Settings;
using Zalbezo.Common.Inverse.SourceModel.Atlas;
using Zalbezo.CoreUtils.Helpers;

namespace Zalbezo.Common.Inverse.SourceModel
{
    public abstract class SourceCalculatorBase
    {
        private MathNet.Numerics.LinearAlgebra.MatrixBuilder<double> M = Matrix.Build;
        private MathNet.Numerics.LinearAlgebra.VectorBuilder<double> V = Vector.Build;

        public double[,] GridLoc { get; protected set; }
        public List<BaseAtlas> Atlases { get; protected set; }
        public Matrix ImagingKernel { get; protected set; }
        public List<AtlasAreaList> AtlasAreaLists { get; private set; }

        public int NVoxel => ImagingKernel.RowCount / 3;

        public SourceCalculationSettings CalculationSettings { get; private set; }
        /// <summary>
        /// Holds one row per computed voxel (all voxels, selected voxels, or area voxels in
        /// selection order) and one column per data column.
        /// </summary>
        protected double[,] SourceMagnitudes;

        private Matrix _subKernel;
        /// <summary>
        /// For each selected area: its first sub-kernel row and its voxel count.
        /// </summary>
        private Tuple<int, int>[] _subkernelAreaClusters;

        /// <summary>
        /// Tries the native MKL provider for MathNet; any exception is swallowed so type
        /// initialization does not fail where that provider is unavailable.
        /// </summary>
        static SourceCalculatorBase()
        {
            try
            {
                MathNet.Numerics.Control.UseNativeMKL();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Turns each voxel's three component rows into their Euclidean norm per column; components
        /// 3, 4, 0 give 5.
        /// </summary>
        private double[,] _getMagnitudeOfSources(Matrix m)
        {
            int nCol = m.ColumnCount;
            int nRow = m.RowCount / 3;
            var sourceMagnitudes = new double[nRow, nCol];
            for (int j = 0; j < nCol; j++)
            {
                for (int i = 0; i < nRow; i++)
                {
                    int k = i * 3;
                    sourceMagnitudes[i, j] =
                        Math.Sqrt(
                            m[k, j] * m[k, j] + m[k + 1, j] * m[k + 1, j] + m[k + 2, j] * m[k + 2, j]);
                }
            }
            return sourceMagnitudes;
        }

        /// <summary>
        /// Needs Reset first. The full kernel serves AllVoxels and the sub-kernel serves any other
        /// output; an area output with no selections leaves SourceMagnitudes as it was.
        /// </summary>
        public void CalcSourceMagnitudes(double[,] eegData, bool pca = false)
        {
            if (CalculationSettings.VoxelOutput == VoxelOutputType.SelectedArea &&
                CollectionHelper.IsNullOrEmpty(CalculationSettings.OutputSelections))
            {
                return;
            }
            var dataKernel = M.DenseOfArray(eegData);
            var sourceActivity = CalculationSettings.VoxelOutput == VoxelOutputType.AllVoxels
                ? ImagingKernel * dataKernel
                : _subKernel * dataKernel;

            if (!pca)
            {
                SourceMagnitudes = _getMagnitudeOfSources(sourceActivity);
            }
            else
            {
                // For each data column, each area's 3×n component block is projected onto its
                // first left singular vector, which is its dominant orientation. This gives one
                // signed value per voxel, and its sign follows the SVD's arbitrary sign choice.
                int nCol = eegData.GetLength(1);
                int nAreaOfInterest = _subkernelAreaClusters.Length;
                SourceMagnitudes = new double[sourceActivity.RowCount/3, nCol];
                for (int i = 0; i < nCol; i++)
                {
                    for (int areaIndex = 0; areaIndex < nAreaOfInterest; areaIndex++)
                    {
                        int startIndex = _subkernelAreaClusters[areaIndex].Item1;
                        int nVoxel = _subkernelAreaClusters[areaIndex].Item2;
                        var regionActivity = M.Dense(3, nVoxel);
                        for (int j = 0; j < nVoxel; j++)
                        {
                            for (int k = 0; k < 3; k++)
                            {
                                regionActivity[k, j] = sourceActivity.At(startIndex + j*3 + k, i);
                            }
                        }
                        var regionActivityPCA = regionActivity.Svd().U.Column(0) * regionActivity;
                        for (int j = 0; j < nVoxel; j++)
                        {
                            // startIndex counts kernel rows, so a cluster starting at row 12 fills
                            // voxel rows 4 onward.
                            SourceMagnitudes[(startIndex/3) + j, i] = regionActivityPCA.At(j);
                        }
                    }
                }
            }
        }

        protected void CalculateAtlasAreaLists()
        {
            AtlasAreaLists = new List<AtlasAreaList>(Atlases.Count);
            for (var i = 0; i < Atlases.Count; i++)
            {
                AtlasAreaLists.Add(new AtlasAreaList
                {
                    AtlasIndex = i,
                    AreaNames = Atlases[i].Areas.Select(atlasArea => atlasArea.AreaName).ToList()
                });
            }
        }

        /// <summary>
        /// Builds the sub-kernel rows for the selected voxels. All-voxel output and an empty selection
        /// skip this.
        /// </summary>
        public void Reset(SourceCalculationSettings settings)
        {
            CalculationSettings = settings;
            if (settings.VoxelOutput == VoxelOutputType.AllVoxels)
                return;
                
            if (settings.VoxelOutput == VoxelOutputType.SelectedArea &&
                CollectionHelper.IsNullOrEmpty(settings.OutputSelections))
            {
                return;
            }

            var indexList = new List<int>();
            if (settings.VoxelOutput == VoxelOutputType.SelectedArea)
            {
                // Area voxel indices are joined in selection order; areas of 4 then 2 voxels give
                // clusters (0, 4) and (12, 2). A repeated selection adds its voxels again.
                _subkernelAreaClusters = new Tuple<int, int>[settings.OutputSelections.Count];
                int startIndex = 0;
                int areaOfInterestIndex = 0;
                foreach (var selection in settings.OutputSelections)
                {
                    var area = Atlases[selection.AtlasIndex].Areas[selection.AreaIndex];
                    foreach (var voxelIndex in area.VoxelIndices)
                    {
                        indexList.Add(voxelIndex);
                    }
                    _subkernelAreaClusters[areaOfInterestIndex] = new Tuple<int, int>(startIndex, area.VoxelIndices.Length);
                    areaOfInterestIndex++;
                    startIndex += area.VoxelIndices.Length*3;
                }
                // Replaces the caller's SelectedVoxels; for SubVoxels output, the caller supplies
                // this array.
                settings.SelectedVoxels = indexList.ToArray();
            }

            // Copies each selected voxel's three kernel rows in order: voxels 5 and 2 take kernel
            // rows 15–17 and 6–8 into rows 0–5.
            _subKernel = M.Dense(settings.SelectedVoxels.Length * 3, ImagingKernel.ColumnCount);
            for (var i = 0; i < settings.SelectedVoxels.Length; i++)
            {
                _subKernel.SetRow(3 * i, ImagingKernel.Row(3 * settings.SelectedVoxels[i]));
                _subKernel.SetRow(3 * i + 1, ImagingKernel.Row(3 * settings.SelectedVoxels[i] + 1));
                _subKernel.SetRow(3 * i + 2, ImagingKernel.Row(3 * settings.SelectedVoxels[i] + 2));
            }
        }

        /// <summary>
        /// For AllVoxels and SubVoxels, per-voxel results come back unchanged. Area output gives
        /// one row per selection, or null when there are none, and assumes OutputSelections has not
        /// changed since Reset.
        /// </summary>
        public double[,] GetSourceMagnitudes()
        {
            if (CalculationSettings.VoxelOutput == VoxelOutputType.AllVoxels ||
                CalculationSettings.VoxelOutput == VoxelOutputType.SubVoxels)
                return SourceMagnitudes;
            
            if (CollectionHelper.IsNullOrEmpty(CalculationSettings.OutputSelections))
            {
                return null;
            }

            int areaCount = CalculationSettings.OutputSelections.Count;
            int nSourceCalculations = SourceMagnitudes.GetLength(1); 

            var magnitudes = new double[areaCount, nSourceCalculations];
            // Counts voxel rows, so areas of 4 then 2 voxels start at rows 0 and 4.
            int areaOffset = 0;
            for (var i = 0; i < areaCount; i++)
            {
                var selection = CalculationSettings.OutputSelections[i];
                var area = Atlases[selection.AtlasIndex].Areas[selection.AreaIndex];
                var nAreaVoxels = area.VoxelIndices.Length;
                for (int j = 0; j < nSourceCalculations; j++)
                {
                    // Types other than CenterVoxel sum the area's values, and Average then divides
                    // by its voxel count: 2, 4, 6 give 12, or 4 for Average.
                    if (selection.CalculationType != VoxelCalculationType.CenterVoxel)
                    {
                        for (var k = 0; k < nAreaVoxels; k++)
                        {
                            magnitudes[i, j] += SourceMagnitudes[areaOffset + k, j];
                        }

                        if (selection.CalculationType == VoxelCalculationType.Average)
                            magnitudes[i, j] /= nAreaVoxels;
                    }
                    else
                    {
                        // The local index is the center voxel's position in the area, which is
                        // also its offset within the area's block.
                        magnitudes[i, j] = SourceMagnitudes[areaOffset + area.CenterVoxelLocalIndex, j];
                    }
                }

                areaOffset = areaOffset + nAreaVoxels;

            }

            return magnitudes;
        }
    }
}

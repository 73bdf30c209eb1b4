using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.Wpf.ChartingMVVM.Views.View3D;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;

namespace Arction.Wpf.ChartingMVVM.Series3D
{
    /// <summary>
    /// Surface grid series.
    /// </summary>
    [Serializable]
    [Description("Surface grid series.")]
    public class SurfaceGridSeries3D : SurfaceSeries3DBase
    {
        /// <summary>
        /// Set when data has been scrolled by a fast insert method. The X and Z values of the points are then refilled before building.
        /// </summary>
        [NonSerialized]
        internal bool drawDataSourceXIndexSelector;

        #region Data
        internal double m_dXMin;
        internal double m_dXMax = 100;
        internal double m_dZMin;
        internal double m_dZMax = 100;

        [NonSerialized] private float[] drawDataValueBuffer;

        [NonSerialized] private float[,] drawDataSpecialColor;
        #endregion Data


        #region Properties

        internal ContourLineType3D m_contourLineType = ContourLineType3D.FastColorZones;

        internal bool m_bSmoothShading = true;


        #endregion Properties

        #region Constructors
        /// <summary>
        /// Default constructor.
        /// </summary>
        public SurfaceGridSeries3D()
          : base(null, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary)
        {
            this.Init();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="xAxis"></param>
        /// <param name="yAxis"></param>
        /// <param name="zAxis"></param>
        public SurfaceGridSeries3D(View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis)
        : base(owner, xAxis, yAxis, zAxis)
        {
            this.Init();
        }
        #endregion Constructors

        #region Methods
        /// <summary>
        /// dispose.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        private void Init()
        {
            m_title.m_strTitleText = "SurfaceGridSeries3D";

            this.SetCurrentValue(BitmapFillProperty, m_bitmapFill);

            m_title.SetCurrentValue(Arction.Wpf.ChartingMVVM.Titles.TitleBase.TextProperty, m_title.m_strTitleText);
        }

        private void UpdateBitmapFill(BitmapFill3D value)
        {
            m_bitmapFill = value;
            
            if (m_bitmapFill != null)
            {
                m_bitmapFill.Initialize(this);
            }
        }

        /// <summary>
        /// Set data X and Z ranges.
        /// </summary>
        /// <param name="minX"></param>
        /// <param name="maxX"></param>
        /// <param name="minZ"></param>
        /// <param name="maxZ"></param>
        public void SetRangesXZ(double minX, double maxX, double minZ, double maxZ)
        {
            // Reversed limits are swapped so that Min is never above Max. For example, (100, 0) is
            // stored as 0 to 100.
            if (minX > maxX)
            {
                double temp = maxX;
                maxX = minX;
                minX = temp;
            }
            m_dXMin = minX;
            m_dXMax = maxX;

            if (minZ > maxZ)
            {
                double temp = maxZ;
                maxZ = minZ;
                minZ = temp;
            }
            m_dZMin = minZ;
            m_dZMax = maxZ;

            // The properties are synced after the fields, so their callbacks see equal values and
            // skip a second refill.
            this.SetCurrentValue(RangeMinXProperty, m_dXMin);
            this.SetCurrentValue(RangeMaxXProperty, m_dXMax);
            this.SetCurrentValue(RangeMinZProperty, m_dZMin);
            this.SetCurrentValue(RangeMaxZProperty, m_dZMax);

            // The points are re-spaced once at the end, covering both axes.
            FillPointsXZ();

            m_bResetDrawData = true;

            NotifyChanged(this, this, ChangedOption.ResetDrawData, "");
        }

        public enum SurfaceGridInsertResult
        {
            OK,
            NoData,
            ContourLinesInUse,
            WireframeInUse
        }

        /// <summary>
        /// Insert new column (by Y values) at the end of the surface grid and scroll old data back by one column.
        /// The X-axis range and the X range of the series are updated with the given values.
        /// Wireframe must not be in use and contour lines must not be used for shading.
        /// </summary>
        /// <param name="columnValuesY">Y values of the new column.</param>
        /// <param name="newSeriesXMin">New minimum X value of the surface grid series.</param>
        /// <param name="newSeriesXMax">New maximum X value of the surface grid series.</param>
        /// <param name="newXAxisMin">New minimum X-axis value.</param>
        /// <param name="newXAxisMax">New maximum X-axis value.</param>
        /// <returns>An enumerated SurfaceGridInsertResult which defines if the surface grid insert
        /// was performed or why it was not performed.</returns>
        public SurfaceGridInsertResult InsertColumnBackAndScroll(double[] columnValuesY, double newSeriesXMin, double newSeriesXMax, double newXAxisMin, double newXAxisMax)
        {
            // The three flags are computed before any validation so they reflect the draw data as
            // it stood before this insert. Indexed GPU buffers are used only with smooth shading
            // and a grid size the GPU check accepts.
            bool useIndexed = IsFastShading() &&
                              CheckSurfaceSizeForGPU(m_iSizeX, m_iSizeZ);

            bool shouldUpdateIndexedBuffers = useIndexed;

            // A partial lock update is tried only when indexed draw data and an index buffer
            // already exist and the grid size has not changed since they were built, so the
            // existing index layout still matches.
            bool attemptPartialLockUpdate = (drawDataIndexed != null &&
                m_iSizeXLast == m_iSizeX &&
                m_iSizeZLast == m_iSizeZ &&
                drawData3DIndexBuffer != null) && useIndexed;

            // The checks run in this order, so with no data NoData is returned even if wireframe
            // or contour lines are also in use. Nothing has been changed when any of these early
            // returns is taken.
            if (m_data == null)
            {
                // No data is defined.
                return SurfaceGridInsertResult.NoData;
            }

            // The fast update rewrites only vertex heights in the existing draw data. Wireframe
            // geometry is not part of that update, so any wireframe type other than None refuses
            // the insert.
            if (m_wireframeType != SurfaceWireframeType3D.None)
            {
                // Wireframe must not be in use in order for the surface grid insert function
                // to work OK.
                return SurfaceGridInsertResult.WireframeInUse;
            }

            if (IsContourLinesInUseForShading())
            {
                // Contour lines are in use, surface grid insert is not supported in this case.
                return SurfaceGridInsertResult.ContourLinesInUse;
            }

            // The axis fields are dereferenced below, so they are bound on demand when any of them
            // is missing.
            if (m_xAxisX == null || m_yAxisY == null || m_zAxisZ == null)
            {
                BindAxes();
            }

            // Axis limits are written to the backing fields directly. Only the series range is
            // pushed to the dependency properties below, so the X-axis Minimum and Maximum
            // properties are not updated here.
            m_xAxisX.m_dMinimum = newXAxisMin;
            m_xAxisX.m_dMaximum = newXAxisMax;
            m_dXMin = newSeriesXMin;
            m_dXMax = newSeriesXMax;

            // SetCurrentValue keeps any binding on the range properties. The change callbacks
            // return early because the fields already hold the new values, so the full refill in
            // UpdateRanges is not triggered.
            this.SetCurrentValue(RangeMinXProperty, m_dXMin);
            this.SetCurrentValue(RangeMaxXProperty, m_dXMax);

            // The X-axis draw data is freed so the axis is rebuilt with the new limits on the next
            // draw.
            m_xAxisX.FreeDrawData();

            //Scroll old data back and insert new values in Y
            int cols = this.m_iSizeX;
            int rows = this.m_iSizeZ;
            // If fewer values than rows are given, only the first rows get new Y values and the
            // rest keep the Y value shifted in from the next column. Extra values beyond the row
            // count are ignored. For example, with 50 rows and 60 values, valcnt is 50.
            int valcnt = columnValuesY.Length;
            //If smaller amount of values, resize for loop
            if (rows < valcnt)
            { valcnt = rows; }
            if (m_data != null)
            {
                // Each row is handled by one task and touches only its own row index, so tasks
                // never write the same element. Within a row, col+1 is read before col is
                // overwritten, which keeps the shift correct when it runs in ascending order.
                Parallel.For(0, rows, (row) =>
                {
                    //Move colums backward
                    for (int col = 0; col < cols - 1; col++)
                    {
                        // The whole point is copied, X and Z included, so the X values now lag one
                        // column behind. drawDataSourceXIndexSelector below makes Build and the
                        // corner lookup recompute X and Z from the ranges.
                        m_data[col, row] = m_data[col + 1, row];
                    }
                    //Insert new column
                    if (row < valcnt)
                    {
                        // Only Y is replaced in the last column. X, Z, Value and color are what
                        // the previous last column had.
                        m_data[cols - 1, row].Y = columnValuesY[row];
                    }
                }
        );
                // A later Build refills X and Z from the ranges before building because this flag
                // is set.
                drawDataSourceXIndexSelector = true;
                this.SetCurrentValue(SurfaceSeries3DBase.DataProperty, m_data);
            }
            //Data done

            View3D view3d = view3D as View3D;

            //Check that range has been inited
            if (view3d == null || m_chart == null)
            {
                //These are required for the insertion
                return SurfaceGridInsertResult.NoData;
            }

            //Draw data insert
            DrawData drawDataTemp = null;
            if (drawDataNotIndexed != null) { drawDataTemp = drawDataNotIndexed; }
            else { if (drawDataIndexed != null) { drawDataTemp = drawDataIndexed; } }
            //
            if (drawDataTemp != null)
            {
                // The new column's Y values and the whole grid are turned into normalized axis
                // units for the renderer, which scales by the view height.
                m_yAxisY.TransformUWorldToU(columnValuesY, view3d.m_dimensions.m_dHeight, ref drawDataValueBuffer);
                m_yAxisY.TransformUWorldToU(m_data, view3d.m_dimensions.m_dHeight, ref drawDataSpecialColor);

                // Culling is flipped when the Z axis is reversed, because reversing the axis flips
                // triangle winding as seen by the camera.
                bool culling = !lightedSurface;
                if (m_zAxisZ.m_bReversed) culling = !culling;

                // The draw data type is forced to the uniform grid type, which the renderer update
                // receives by reference and may change.
                drawDataType2 = DrawDataType3D.FastUniformGridData;
                m_chart.m_rd.UpdateSurfaceGridSeries3DDrawData(ref drawDataTemp, ref drawDataNotIndexed, ref drawDataIndexed,
                    ref drawData3DVertexBuffer, ref drawData3DIndexBuffer, ref drawDataValueBuffer, ref drawDataType2, ref drawDataSpecialColor,
                    cols, rows, valcnt, m_bSuppressLighting, culling, shouldUpdateIndexedBuffers, attemptPartialLockUpdate);


                // The updated draw data goes back into whichever slot was non-null before, keeping
                // only one of the two in use.
                if (drawDataNotIndexed != null)
                {
                    drawDataNotIndexed = drawDataTemp;
                }
                else
                {
                    drawDataIndexed = drawDataTemp;
                }
            }

            // Clearing the reset flag stops the next render from discarding the draw data just
            // updated in place.
            m_bResetDrawData = false;

            m_chart.Refresh();

            return SurfaceGridInsertResult.OK;
        }

        /// <summary>
        /// Insert new row (by Y values) at the end of the surface grid and scroll old data back by one row.
        /// The Z-axis range and the Z range of the series are updated with the given values.
        /// Wireframe must not be in use and contour lines must not be used for shading.
        /// </summary>
        /// <param name="rowValuesY">Y values of the new row.</param>
        /// <param name="newSeriesZMin">New minimum Z value of the surface grid series.</param>
        /// <param name="newSeriesZMax">New maximum Z value of the surface grid series.</param>
        /// <param name="newZAxisMin">New minimum Z-axis value.</param>
        /// <param name="newZAxisMax">New maximum Z-axis value.</param>
        /// <returns>An enumerated SurfaceGridInsertResult which defines if the surface grid insert
        /// was performed or why it was not performed.</returns>
        public SurfaceGridInsertResult InsertRowBackAndScroll(double[] rowValuesY, double newSeriesZMin, double newSeriesZMax, double newZAxisMin, double newZAxisMax)
        {
            // As in the column insert, these flags are taken from the draw data state before the
            // insert.
            bool useIndexed = IsFastShading() &&
                              CheckSurfaceSizeForGPU(m_iSizeX, m_iSizeZ);

            bool shouldUpdateIndexedBuffers = useIndexed;

            // A partial update is only valid when the grid size matches the one the index buffer
            // was built for.
            bool attemptPartialLockUpdate = (drawDataIndexed != null &&
                m_iSizeXLast == m_iSizeX &&
                m_iSizeZLast == m_iSizeZ &&
                drawData3DIndexBuffer != null) && useIndexed;

            // The checks run in this order, so NoData takes priority over the wireframe and
            // contour line results. No state is changed on these early returns.
            if (m_data == null)
            {
                // No data is defined.
                return SurfaceGridInsertResult.NoData;
            }

            // Wireframe geometry is not updated by the fast row insert, so any wireframe type
            // refuses it.
            if (m_wireframeType != SurfaceWireframeType3D.None)
            {
                // Wireframe must not be in use in order for the surface grid insert function
                // to work OK.
                return SurfaceGridInsertResult.WireframeInUse;
            }

            if (IsContourLinesInUseForShading())
            {
                // Contour lines are in use, surface grid insert is not supported in this case.
                return SurfaceGridInsertResult.ContourLinesInUse;
            }

            // Axes are bound on demand because they are dereferenced below.
            if (m_xAxisX == null || m_yAxisY == null || m_zAxisZ == null)
            {
                BindAxes();
            }

            // Unlike the column insert, the Z-axis Minimum and Maximum dependency properties are
            // also updated after the backing fields are set.
            m_zAxisZ.m_dMinimum = newZAxisMin;
            m_zAxisZ.m_dMaximum = newZAxisMax;
            m_dZMin = newSeriesZMin;
            m_dZMax = newSeriesZMax;

            m_zAxisZ.SetCurrentValue(Arction.Wpf.ChartingMVVM.Axes.AxisBase.MinimumProperty, m_zAxisZ.m_dMinimum);
            m_zAxisZ.SetCurrentValue(Arction.Wpf.ChartingMVVM.Axes.AxisBase.MaximumProperty, m_zAxisZ.m_dMaximum);
            // The series range callbacks see equal field values and return early, so no full X/Z
            // refill happens here.
            this.SetCurrentValue(RangeMinZProperty, m_dZMin);
            this.SetCurrentValue(RangeMaxZProperty, m_dZMax);

            // The Z-axis draw data is freed so it is rebuilt with the new limits.
            m_zAxisZ.FreeDrawData();

            //Scroll old data back and insert new values in Y
            int cols = this.m_iSizeX;
            int rows = this.m_iSizeZ;
            // When fewer values than columns are given, the remaining columns keep the Y value
            // shifted from the previous row. For example, with 100 columns and 40 values, valcnt
            // is 40.
            int valcnt = rowValuesY.Length;
            //If smaller amount of values, resize for loop
            if (cols < valcnt) { valcnt = cols; }
            if (m_data != null)
            {
                // Each column is handled by one task and row+1 is read before row is written, so
                // the ascending shift is correct and tasks do not overlap.
                Parallel.For(0, cols, (col) =>
                {
                    //Move rows backward
                    for (int row = 0; row < rows - 1; row++)
                    {
                        m_data[col, row] = m_data[col, row + 1];
                    }
                    //Insert new row
                    if (col < valcnt)
                    {
                        m_data[col, rows - 1].Y = rowValuesY[col];
                    }
                }
                );
                drawDataSourceXIndexSelector = true;
                // Min and max are marked stale because the Y values changed. The column insert
                // does not do this.
                m_bMinMaxCalculated = false;
                this.SetCurrentValue(SurfaceSeries3DBase.DataProperty, m_data);
            }
            //Data done

            View3D view3d = this.view3D as View3D;

            //Check that range has been inited
            if (view3d == null || m_chart == null || m_chart.m_rd == null)
            {
                //These are required for the insertion
                return SurfaceGridInsertResult.NoData;
            }

            IRenderingEngine re = m_chart.m_rd;

            // Draw data insert
            DrawData drawDataTemp = null;

            if (drawDataNotIndexed != null) { drawDataTemp = drawDataNotIndexed; }
            else { if (drawDataIndexed != null) { drawDataTemp = drawDataIndexed; } }

            if (drawDataTemp != null )
            {
                bool culling = !lightedSurface;
                if (m_zAxisZ.m_bReversed) culling = !culling;

                // Only draw data whose vertices carry normals is patched in place. Otherwise the
                // draw data is kept as is and only stored back below.
                if (re.DrawData3DContainsPrimitiveVerticesWithNormals(drawDataTemp))
                {
                    m_yAxisY.TransformUWorldToU(rowValuesY, view3d.m_dimensions.m_dHeight, ref drawDataValueBuffer);

                    // Indexed draw data can be scrolled by the engine. Triangle draw data needs
                    // the new edge heights computed here instead.
                    if (re.IsDrawData3DIndexed(drawDataTemp))
                    {
                        // Passing true for shouldUpdateIndexedBuffers or m_bSuppressLighting asks
                        // the engine to rebuild the affected vertex data, including normals.
                        re.InsertRowBackAndScrollToSurfaceGrid3DIndexedDrawData(drawDataTemp, cols, rows, valcnt, shouldUpdateIndexedBuffers || m_bSuppressLighting, culling, 
                            ref drawDataValueBuffer);

                        if (drawDataNotIndexed != null)
                        {
                            drawDataNotIndexed = drawDataTemp;
                        }
                        else if (drawDataIndexed != null)
                        {
                            drawDataIndexed = drawDataTemp;
                        }

                        if (useIndexed)
                        {
                            // The vertex buffer is refreshed from the updated vertices every time,
                            // because the heights have changed.
                            drawData3DVertexBuffer = m_chart.m_rd.StoreVertexBufferDataFrom3DVertices(drawData3DVertexBuffer, drawDataTemp, false);

                            // The index buffer is reused when the grid size is unchanged, because
                            // the topology of a uniform grid does not change when data scrolls.
                            if (!attemptPartialLockUpdate)
                            {
                                //This needs to be updated only if values change
                                drawData3DIndexBuffer = m_chart.m_rd.StoreIndexBufferDataFromIndices(drawData3DIndexBuffer, drawDataTemp, false);
                            }

                            // The draw type from the engine is kept when it is the V5 type.
                            // Otherwise it falls back to the plain uniform grid type.
                            if (re.Get3DDDType(drawDataTemp) == DrawDataType3D.FastUniformPlusGridDataV5)
                            {
                                drawDataType2 = DrawDataType3D.FastUniformPlusGridDataV5;
                            }
                            else
                            {
                                drawDataType2 = DrawDataType3D.FastUniformGridData;
                            }

                            // With GPU buffers in use, the non-indexed draw data is dropped so
                            // that only the indexed path is used.
                            drawDataNotIndexed = null;
                        }
                    }
                    else
                    {
                        // rows-2 is the row next to the new last row. Its shifted heights are
                        // passed along so the engine can join the old triangles to the new row.
                        // For example, with 10 rows, targetScroll is 8.
                        int targetScroll = rows - 2;

                        float[] insertY = new float[cols];
                        for (int colIter = 0; colIter < cols; colIter++)
                        {
                            insertY[colIter] = m_yAxisY.TransformUWorldToU(m_data[colIter, targetScroll].Y, view3d.m_dimensions.m_dHeight);
                        }

                        re.InsertRowBackAndScrollToSurfaceGrid3DTriangleDrawData(drawDataTemp, cols, rows, valcnt, m_bSuppressLighting, culling,
                            targetScroll, insertY, ref drawDataValueBuffer);
                    }
                }

                // The updated draw data goes back into the slot that is still non-null. If the
                // indexed branch cleared drawDataNotIndexed, it goes into drawDataIndexed.
                if (drawDataNotIndexed != null)
                {
                    drawDataNotIndexed = drawDataTemp;
                }
                else
                {
                    drawDataIndexed = drawDataTemp;
                }
            }

            // Clearing the reset flag keeps the draw data just patched from being rebuilt on the
            // next render.
            m_bResetDrawData = false;

            m_chart.Refresh();

            return SurfaceGridInsertResult.OK;
        }

        /// <summary>
        /// Scrolls the data columns one step backward.
        /// </summary>
        /// <param name="sizeX"></param>
        /// <param name="sizeZ"></param>
        private void ScrollDataColumnsBackward(int sizeX, int sizeZ)
        {
            // This loop runs in ascending order, so each column is read before it is overwritten.
            // The last column keeps its old contents.
            for (int i = 0; i < sizeX - 1; i++)
            {
                for (int j = 0; j < sizeZ; j++)
                {
                    m_data[i, j] = m_data[i + 1, j];
                }
            }

            this.SetCurrentValue(DataProperty, m_data);
        }

        /// <summary>
        /// Scrolls the columns of the given data one step backward.
        /// </summary>
        /// <param name="dataIn"></param>
        /// <param name="sizeX"></param>
        /// <param name="sizeZ"></param>
        private void ScrollDataColumnsBackward(SurfacePoint[][] dataIn, int sizeX, int sizeZ)
        {
            // This does the same ascending shift on a jagged array. The caller owns the array and
            // no property is notified.
            for (int i = 0; i < sizeX - 1; i++)
            {
                for (int j = 0; j < sizeZ; j++)
                {
                    dataIn[i][j] = dataIn[i + 1][j];
                }
            }
        }

        internal override bool IsFastShading()
        {
            return m_bSmoothShading;
        }

        internal override bool IsWireframeInUse()
        {
            if (m_wireframeType == SurfaceWireframeType3D.Wireframe
                || m_wireframeType == SurfaceWireframeType3D.WireframePalettedByY
                || m_wireframeType == SurfaceWireframeType3D.WireframeSourcePointColored
                || m_wireframeType == SurfaceWireframeType3D.WireframePalettedByValue
                )
            {
                return true;
            }
            return false;
        }

        internal override bool IsWireframeColoredBySourcePoints()
        {
            if (m_wireframeType == SurfaceWireframeType3D.WireframeSourcePointColored
                || m_wireframeType == SurfaceWireframeType3D.DotsSourcePointColored)
            {
                return true;
            }
            return false;
        }

        internal override bool IsPointsInUse()
        {
            if (m_wireframeType == SurfaceWireframeType3D.Dots
                || m_wireframeType == SurfaceWireframeType3D.DotsPalettedByY
                || m_wireframeType == SurfaceWireframeType3D.DotsSourcePointColored
                || m_wireframeType == SurfaceWireframeType3D.DotsPalettedByValue)
            {
                return true;
            }
            return false;
        }

        internal override bool IsContourLinesInUseForFilling()
        {
            if (m_contourLineType == ContourLineType3D.FastColorZones ||
                m_contourLineType == ContourLineType3D.FastPalettedZones)
            {
                return true;
            }
            return false;
        }

        internal override bool IsContourLinesInUseForShading()
        {
            if (m_contourLineType == ContourLineType3D.ColorLineByY ||
                m_contourLineType == ContourLineType3D.PalettedLineByY ||
                m_contourLineType == ContourLineType3D.ColorLineByValue ||
                m_contourLineType == ContourLineType3D.PalettedLineByValue
                )
            {
                return true;
            }
            return false;
        }

        internal override bool IsContourColoringByY()
        {
            return m_contourLineType == ContourLineType3D.ColorLineByY ||
                m_contourLineType == ContourLineType3D.PalettedLineByY;
        }

        internal override bool IsPalettedByYOrValue()
        {
            return m_contourLineType == ContourLineType3D.FastPalettedZones ||
                m_contourLineType == ContourLineType3D.PalettedLineByY ||
                m_contourLineType == ContourLineType3D.PalettedLineByValue;
        }

        internal override void Build()
        {
            // This flag is set only by the fast inserts, which copy stale X and Z values. The grid
            // is re-spaced from the ranges before the base build reads them.
            if (drawDataSourceXIndexSelector)
            {
                FillPointsXZ();
            }
            drawDataSourceXIndexSelector = false;

            base.Build();
        }

        internal void FillPointsXZ()
        {
            // With null data both sizes stay 0 and the loops do not run, but the Data property is
            // still set to null.
            int iSizeX = 0;
            int iSizeZ = 0;
            if (m_data != null)
            {
                iSizeX = m_data.GetLength(0);
                iSizeZ = m_data.GetLength(1);
            }

            m_bMinMaxCalculated = false;

            for (int j = 0; j < iSizeZ; j++)
            {
                for (int i = 0; i < iSizeX; i++)
                {
                    if (iSizeX > 1)
                    {
                        // The points are evenly spaced with both ends included. For example, with
                        // XMin 0, XMax 100 and 5 columns, X is 0, 25, 50, 75, 100. A single column
                        // sits at XMin so there is no division by zero.
                        m_data[i, j].X = m_dXMin + i * (m_dXMax - m_dXMin) / (iSizeX - 1);
                    }
                    else
                    {
                        m_data[i, j].X = m_dXMin;
                    }

                    if (iSizeZ > 1)
                    {
                        m_data[i, j].Z = m_dZMin + j * (m_dZMax - m_dZMin) / (iSizeZ - 1);
                    }
                    else
                    {
                        m_data[i, j].Z = m_dZMin;
                    }
                }
            }

            this.SetCurrentValue(SurfaceSeries3DBase.DataProperty, m_data);
        }

        /// <summary>
        /// Create a new data array and fill its X and Z values from the ranges.
        /// </summary>
        /// <param name="sizeX"></param>
        /// <param name="sizeZ"></param>
        public override void CreateNewDataArray(int sizeX, int sizeZ)
        {
            base.CreateNewDataArray(sizeX, sizeZ);

            FillPointsXZ();
        }

        /// <summary>
        /// Get minimum and maximum values.
        /// Values are those of user's, not transformed values.
        /// Transformed values are those within the range from 0 to 1.
        /// </summary>
        /// <param name="pMin"></param>
        /// <param name="pMax"></param>
        /// <returns></returns>
        public override bool GetMinMaxValues(out PointDouble3D pMin, out PointDouble3D pMax)
        {
            pMin = new PointDouble3D();
            pMax = new PointDouble3D();

            if (m_data != null)
            {
                // X and Z bounds come from the ranges, not the points. Only Y is scanned.
                pMin.X = m_dXMin;
                pMin.Z = m_dZMin;
                pMax.X = m_dXMax;
                pMax.Z = m_dZMax;
                // If m_iSizeX or m_iSizeZ is 0, Y min stays double.MaxValue and Y max stays
                // double.MinValue, but true is still returned.
                double yMin = double.MaxValue;
                double yMax = double.MinValue;

                double temp = 0;

                for (int i = 0; i < m_iSizeX; i++)
                {
                    for (int j = 0; j < m_iSizeZ; j++)
                    {
                        temp = m_data[i, j].Y;
                        if (temp < yMin) yMin = temp;
                        if (yMax < temp) yMax = temp;
                    }
                }
                pMin.Y = yMin;
                pMax.Y = yMax;

                return true;
            }
            else
            {
                return false;
            }
        }

        internal override string GetSeriesNameForLegend()
        {
            if (m_title == null) return "";
            return m_title.m_strTitleText;
        }

        /// <summary>
        /// X, Y, Z, values of corners of one rectangle.
        /// This is much faster than calling GetData 4 times.
        /// </summary>
        /// <param name="rowIndex"></param>
        /// <param name="colIndex"></param>
        /// <param name="xValue0"></param>
        /// <param name="yValue0"></param>
        /// <param name="zValue0"></param>
        /// <param name="xValue1"></param>
        /// <param name="yValue1"></param>
        /// <param name="zValue1"></param>
        /// <param name="xValue2"></param>
        /// <param name="yValue2"></param>
        /// <param name="zValue2"></param>
        /// <param name="xValue3"></param>
        /// <param name="yValue3"></param>
        /// <param name="zValue3"></param>
        /// <param name="valueVal0"></param>
        /// <param name="valueVal1"></param>
        /// <param name="valueVal2"></param>
        /// <param name="valueVal3"></param>
        internal override void GetXYZValuesAndValueForCornersOfRectangle(int rowIndex, int colIndex,
            out double xValue0, out double yValue0, out double zValue0,
            out double xValue1, out double yValue1, out double zValue1,
            out double xValue2, out double yValue2, out double zValue2,
            out double xValue3, out double yValue3, out double zValue3,
            out double valueVal0, out double valueVal1, out double valueVal2, out double valueVal3)
        {
            // The first index is the X index and the second is the Z index, despite the parameter
            // names. Corners go counter-clockwise as (r,c), (r,c+1), (r+1,c+1), (r+1,c). The
            // caller must keep rowIndex+1 and colIndex+1 inside the grid.
            SurfacePoint p0 = m_data[rowIndex, colIndex];
            SurfacePoint p1 = m_data[rowIndex, colIndex + 1];
            SurfacePoint p2 = m_data[rowIndex + 1, colIndex + 1];
            SurfacePoint p3 = m_data[rowIndex + 1, colIndex];

            valueVal0 = p0.Value;
            valueVal1 = p1.Value;
            valueVal2 = p2.Value;
            valueVal3 = p3.Value;

            // After a fast insert the stored X and Z lag behind, so the grid positions are
            // recomputed from the ranges with the same formula as FillPointsXZ. That formula
            // divides by size-1, so a size of 1 gives an infinite or NaN result.
            if (drawDataSourceXIndexSelector)
            {
                double xValue00 = m_dXMin + rowIndex * (m_dXMax - m_dXMin) / (m_iSizeX - 1);
                double zValue00 = m_dZMin + colIndex * (m_dZMax - m_dZMin) / (m_iSizeZ - 1);
                xValue0 = xValue00;
                yValue0 = p0.Y;
                zValue0 = zValue00;

                double zValue01 = m_dZMin + (colIndex + 1) * (m_dZMax - m_dZMin) / (m_iSizeZ - 1);
                xValue1 = xValue00;
                yValue1 = p1.Y;
                zValue1 = zValue01;

                double newXValue3 = m_dXMin + (rowIndex + 1) * (m_dXMax - m_dXMin) / (m_iSizeX - 1);
                xValue3 = newXValue3;
                yValue3 = p3.Y;
                zValue3 = zValue00;//colIndex
                xValue2 = newXValue3;
                yValue2 = p2.Y;
                zValue2 = zValue01;//colIndex + 1
            }
            else
            {
                xValue0 = p0.X;
                yValue0 = p0.Y;
                zValue0 = p0.Z;

                xValue1 = p1.X;
                yValue1 = p1.Y;
                zValue1 = p1.Z;

                xValue3 = p3.X;
                yValue3 = p3.Y;
                zValue3 = p3.Z;

                xValue2 = p2.X;
                yValue2 = p2.Y;
                zValue2 = p2.Z;
            }
        }

        /// <summary>
        /// Returns an empty string.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "";
        }
        #endregion Methods

        #region DependencyProperty, CLR Properties and Callbacks

        #region LightedSurface

        /// <summary>
        /// Identifies the LightedSurface dependency property.
        /// </summary>
        public static readonly DependencyProperty LightedSurfaceProperty = DependencyProperty.Register(
          "LightedSurface",
          typeof(LightedSurfaceSide),
          typeof(SurfaceGridSeries3D),
          new PropertyMetadata(LightedSurfaceSide.Top, OnLightedSurfacePropertyChanged)
          );

        /// <summary>
        /// Gets or sets surface side which is being lit.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets surface side which is being lit. This is a dependency property.")]
        [DefaultValue(LightedSurfaceSide.Top)]
        public LightedSurfaceSide LightedSurface
        {
            get { return (LightedSurfaceSide)GetValue(LightedSurfaceProperty); }
            set { SetValue(LightedSurfaceProperty, value); }
        }

        private static void OnLightedSurfacePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SurfaceGridSeries3D series = (SurfaceGridSeries3D)d;

            // Only the Top side counts as lit. Any other value makes lightedSurface false, which
            // also decides the culling direction.
            bool newlighted = ((LightedSurfaceSide)e.NewValue == LightedSurfaceSide.Top);

            // Draw data is reset only on an actual change, because the base property value may
            // have been set directly.
            if (series.lightedSurface == newlighted) return;

            series.lightedSurface = newlighted;

            series.OnChanged(ChangedOption.ResetDrawData, null);
        }
        #endregion LightedSurface

        #region ContourLineWidth

        /// <summary>
        /// Identifies the ContourLineWidth dependency property.
        /// </summary>
        public static readonly DependencyProperty ContourLineWidthProperty = DependencyProperty.Register(
          "ContourLineWidth",
          typeof(double),
          typeof(SurfaceGridSeries3D),
          new PropertyMetadata(1.0, OnContourLineWidthPropertyChanged)
          );

        /// <summary>
        /// Gets or sets contour line width.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets contour line width. This is a dependency property.")]
        [DefaultValue(1.0)]
        public double ContourLineWidth
        {
            get { return (double)GetValue(ContourLineWidthProperty); }
            set { SetValue(ContourLineWidthProperty, value); }
        }

        private static void OnContourLineWidthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SurfaceGridSeries3D series = (SurfaceGridSeries3D)d;

            double newVal = (double)e.NewValue;

            if (series.m_dContourLineWidth == newVal) return;

            series.m_dContourLineWidth = newVal;

            // The contour line width is recomputed before the reset, so the rebuild uses the
            // current type and width.
            series.UpdateContourLineWidth();

            series.OnChanged(ChangedOption.ResetDrawData, null);
        }
        #endregion ContourLineWidth

        #region ContourLineType

        /// <summary>
        /// Identifies the ContourLineType dependency property.
        /// </summary>
        public static readonly DependencyProperty ContourLineTypeProperty = DependencyProperty.Register(
          "ContourLineType",
          typeof(ContourLineType3D),
          typeof(SurfaceGridSeries3D),
          new PropertyMetadata(ContourLineType3D.FastColorZones, OnContourLineTypePropertyChanged)
          );

        /// <summary>
        /// Gets or sets contour line type.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets contour line type. This is a dependency property.")]
        [DefaultValue(ContourLineType3D.FastColorZones)]
        public ContourLineType3D ContourLineType
        {
            get { return (ContourLineType3D)GetValue(ContourLineTypeProperty); }
            set { SetValue(ContourLineTypeProperty, value); }
        }

        private static void OnContourLineTypePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SurfaceGridSeries3D series = (SurfaceGridSeries3D)d;

            ContourLineType3D newVal = (ContourLineType3D)e.NewValue;

            if (series.m_contourLineType == newVal) return;

            series.m_contourLineType = newVal;

            series.UpdateContourLineWidth();

            // Changing the contour type can switch between fill and shading modes, so the data is
            // reloaded rather than just reset.
            series.OnChanged(ChangedOption.ReloadData, null);
        }
        #endregion ContourLineType

        #region DrawWireframeThrough

        /// <summary>
        /// Identifies the DrawWireframeThrough dependency property.
        /// </summary>
        public static readonly DependencyProperty DrawWireframeThroughProperty = DependencyProperty.Register(
          "DrawWireframeThrough",
          typeof(bool),
          typeof(SurfaceGridSeries3D),
          new PropertyMetadata(false, OnDrawWireframeThroughPropertyChanged)
          );

        /// <summary>
        /// Gets or sets if draws wireframe through the filled surface.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets if draws wireframe through the filled surface. This is a dependency property.")]
        [DefaultValue(false)]
        public bool DrawWireframeThrough
        {
            get { return (bool)GetValue(DrawWireframeThroughProperty); }
            set { SetValue(DrawWireframeThroughProperty, value); }
        }

        private static void OnDrawWireframeThroughPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SurfaceGridSeries3D series = (SurfaceGridSeries3D)d;

            bool newVal = (bool)e.NewValue;

            if (series.bDrawWireframeThrough == newVal) return;

            series.bDrawWireframeThrough = newVal;

            series.OnChanged(ChangedOption.ResetDrawData, null);
        }
        #endregion DrawWireframeThrough

        #region Fill

        /// <summary>
        /// Identifies the Fill dependency property.
        /// </summary>
        public static readonly DependencyProperty FillProperty = DependencyProperty.Register(
          "Fill",
          typeof(SurfaceFillStyle),
          typeof(SurfaceGridSeries3D),
          new PropertyMetadata(SurfaceFillStyle.PalettedByY, OnFillPropertyChanged)
          );

        /// <summary>
        /// Gets or sets surface fill.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets surface fill. This is a dependency property.")]
        [DefaultValue(SurfaceFillStyle.PalettedByY)]
        public SurfaceFillStyle Fill
        {
            get { return (SurfaceFillStyle)GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }

        private static void OnFillPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SurfaceGridSeries3D series = (SurfaceGridSeries3D)d;

            SurfaceFillStyle newVal = (SurfaceFillStyle)e.NewValue;

            if (series.m_fillStyle == newVal) return;

            series.m_fillStyle = newVal;

            series.OnChanged(ChangedOption.ResetSeries, null);
        }
        #endregion Fill

        #region BitmapFill

        /// <summary>
        /// Identifies the BitmapFill dependency property.
        /// </summary>
        public static readonly DependencyProperty BitmapFillProperty = DependencyProperty.Register(
          "BitmapFill",
          typeof(BitmapFill3D),
          typeof(SurfaceGridSeries3D),
          new PropertyMetadata(null, OnBitmapFillPropertyChanged)
          );

        /// <summary>
        /// Gets or sets surface Bitmap fill style fill.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets surface Bitmap fill style fill. This is a dependency property.")]
        public BitmapFill3D BitmapFill
        {
            get { return (BitmapFill3D)GetValue(BitmapFillProperty); }
            set { SetValue(BitmapFillProperty, value); }
        }

        private static void OnBitmapFillPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SurfaceGridSeries3D series = (SurfaceGridSeries3D)d;

            BitmapFill3D newVal = (BitmapFill3D)e.NewValue;

            if (series.m_bitmapFill == newVal) return;

            // UpdateBitmapFill initializes the new fill with this series as owner before the
            // series is reset.
            series.UpdateBitmapFill(newVal);

            series.OnChanged(ChangedOption.ResetSeries, null);
        }

        #endregion BitmapFill

        #region RangeMaxX

        /// <summary>
        /// Identifies the RangeMaxX dependency property.
        /// </summary>
        public static readonly DependencyProperty RangeMaxXProperty = DependencyProperty.Register(
          "RangeMaxX",
          typeof(double),
          typeof(SurfaceGridSeries3D),
          new PropertyMetadata(100.0, OnRangeMaxXPropertyChanged)
          );


        /// <summary>
        /// Gets or sets maximum X range value.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets maximum X range value. This is a dependency property.")]
        [DefaultValue(100.0)]
        public double RangeMaxX
        {
            get { return (double)GetValue(RangeMaxXProperty); }
            set { SetValue(RangeMaxXProperty, value); }
        }

        private static void OnRangeMaxXPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SurfaceGridSeries3D series = (SurfaceGridSeries3D)d;

            double newVal = (double)e.NewValue;

            // The equality check lets SetRangesXZ and the inserts update the properties without a
            // second refill, because they set the fields first.
            if (series.m_dXMax == newVal) return;

            series.m_dXMax = newVal;

            // Each single range edit refills all X and Z values at once. No swap is done here, so
            // setting Min above Max gives a reversed range, unlike SetRangesXZ.
            series.UpdateRanges();
        }
        #endregion RangeMaxX

        #region RangeMinX

        /// <summary>
        /// Identifies the RangeMinX dependency property.
        /// </summary>
        public static readonly DependencyProperty RangeMinXProperty = DependencyProperty.Register(
          "RangeMinX",
          typeof(double),
          typeof(SurfaceGridSeries3D),
          new PropertyMetadata(0.0, OnRangeMinXPropertyChanged)
          );


        /// <summary>
        /// Gets or sets minimum X range value.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets minimum X range value. This is a dependency property.")]
        [DefaultValue(0.0)]
        public double RangeMinX
        {
            get { return (double)GetValue(RangeMinXProperty); }
            set { SetValue(RangeMinXProperty, value); }
        }

        private static void OnRangeMinXPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SurfaceGridSeries3D series = (SurfaceGridSeries3D)d;

            double newVal = (double)e.NewValue;

            if (series.m_dXMin == newVal) return;

            series.m_dXMin = newVal;

            series.UpdateRanges();
        }
        #endregion RangeMinX

        #region RangeMaxZ

        /// <summary>
        /// Identifies the RangeMaxZ dependency property.
        /// </summary>
        public static readonly DependencyProperty RangeMaxZProperty = DependencyProperty.Register(
          "RangeMaxZ",
          typeof(double),
          typeof(SurfaceGridSeries3D),
          new PropertyMetadata(100.0, OnRangeMaxZPropertyChanged)
          );


        /// <summary>
        /// Gets or sets maximum Z range value.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets maximum Z range value. This is a dependency property.")]
        [DefaultValue(100.0)]
        public double RangeMaxZ
        {
            get { return (double)GetValue(RangeMaxZProperty); }
            set { SetValue(RangeMaxZProperty, value); }
        }

        private static void OnRangeMaxZPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SurfaceGridSeries3D series = (SurfaceGridSeries3D)d;

            double newVal = (double)e.NewValue;

            if (series.m_dZMax == newVal) return;

            series.m_dZMax = newVal;

            series.UpdateRanges();
        }
        #endregion RangeMaxZ

        #region RangeMinZ

        /// <summary>
        /// Identifies the RangeMinZ dependency property.
        /// </summary>
        public static readonly DependencyProperty RangeMinZProperty = DependencyProperty.Register(
          "RangeMinZ",
          typeof(double),
          typeof(SurfaceGridSeries3D),
          new PropertyMetadata(0.0, OnRangeMinZPropertyChanged)
          );


        /// <summary>
        /// Gets or sets minimum Z range value.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets minimum Z range value. This is a dependency property.")]
        [DefaultValue(0.0)]
        public double RangeMinZ
        {
            get { return (double)GetValue(RangeMinZProperty); }
            set { SetValue(RangeMinZProperty, value); }
        }

        private static void OnRangeMinZPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SurfaceGridSeries3D series = (SurfaceGridSeries3D)d;

            double newVal = (double)e.NewValue;

            if (series.m_dZMin == newVal) return;

            series.m_dZMin = newVal;

            series.UpdateRanges();
        }
        #endregion RangeMinZ

        #region WireframeType

        /// <summary>
        /// Identifies the WireframeType dependency property.
        /// </summary>
        public static readonly DependencyProperty WireframeTypeProperty = DependencyProperty.Register(
          "WireframeType",
          typeof(SurfaceWireframeType3D),
          typeof(SurfaceGridSeries3D),
          new PropertyMetadata(SurfaceWireframeType3D.Wireframe, OnWireframeTypePropertyChanged)
          );

        /// <summary>
        /// Gets or sets wireframe type.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets wireframe type. This is a dependency property.")]
        [DefaultValue(SurfaceWireframeType3D.Wireframe)]
        public SurfaceWireframeType3D WireframeType
        {
            get { return (SurfaceWireframeType3D)GetValue(WireframeTypeProperty); }
            set { SetValue(WireframeTypeProperty, value); }
        }

        private static void OnWireframeTypePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SurfaceGridSeries3D series = (SurfaceGridSeries3D)d;

            SurfaceWireframeType3D newVal = (SurfaceWireframeType3D)e.NewValue;

            if (series.m_wireframeType == newVal) return;

            series.m_wireframeType = newVal;

            // The flag is set before OnChanged so the reload rebuilds the wireframe geometry
            // instead of reusing cached draw data.
            series.m_bResetDrawData = true;

            series.OnChanged(ChangedOption.ReloadData, null);
        }
        #endregion WireframeType

        #region SmoothShading

        /// <summary>
        /// Identifies the SmoothShading dependency property.
        /// </summary>
        public static readonly DependencyProperty SmoothShadingProperty = DependencyProperty.Register(
          "SmoothShading",
          typeof(bool),
          typeof(SurfaceGridSeries3D),
          new PropertyMetadata(true, OnSmoothShadingPropertyChanged)
          );

        /// <summary>
        /// Gets or sets smooth shading.
        /// If not smooth, the surface is drawn with sharp triangles.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets smooth shading. If not smooth, the surface is drawn with sharp triangles. This is a dependency property.")]
        [DefaultValue(true)]
        public bool SmoothShading
        {
            get { return (bool)GetValue(SmoothShadingProperty); }
            set { SetValue(SmoothShadingProperty, value); }
        }

        private static void OnSmoothShadingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SurfaceGridSeries3D series = (SurfaceGridSeries3D)d;

            bool newVal = (bool)e.NewValue;

            if (series.m_bSmoothShading == newVal) return;

            series.m_bSmoothShading = newVal;

            series.OnChanged(ChangedOption.ReloadDataAndResetSeries, null);
        }
        #endregion SmoothShading

        #region UpdateFunctions
        private void UpdateRanges()
        {
            // Range changes made before any data exists are only stored. They take effect when
            // CreateNewDataArray calls FillPointsXZ.
            if (m_data != null)
            {
                FillPointsXZ();

                m_bResetDrawData = true;

                OnChanged(ChangedOption.ResetDrawData, null);
            }
        }
        #endregion UpdateFunctions

        #region Freezable
        protected override Freezable CreateInstanceCore()
        {
            return new SurfaceGridSeries3D();
        }
        #endregion Freezable
        #endregion DependencyProperty, CLR Properties and Callbacks
    }
}

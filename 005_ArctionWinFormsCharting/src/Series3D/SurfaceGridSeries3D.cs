/*
 * Keeps a regular surface grid whose Y comes from the data array, while X and Z are spread evenly
 * over m_dXMin..m_dXMax and m_dZMin..m_dZMax. SetRangesXZ, the Range properties and
 * CreateNewDataArray rewrite X/Z through RecalculateSurfaceXZCoordinates. The two scroll methods
 * only shift the array and set m_paintDataZNeedsRecalculation. They then patch the renderer's
 * existing draw data and GPU buffers in place, and X/Z are rebuilt later in PrepareDrawData or
 * computed on the fly in GetCornerPoints. The override predicates turn the wireframe and
 * contour-line settings into flags for the base class, and each property setter reports the update
 * level it needs.
 */
using System;

using System.Drawing;
using System.ComponentModel;
using Arction.WinForms.Charting.Axes3D;
using Arction.WinForms.Charting.LineProperties;
using Arction.RenderingEngine;

namespace Arction.WinForms.Charting.Series3D
{
  /// <summary>
  /// Fields marked NonSerialized below are not persisted, so after deserialization they hold false
  /// or null.
  /// </summary>
  [Serializable]
  [Description("Surface grid series.")]
  public class SurfaceGridSeries3D : SurfaceSeries3DBase
  {
    /// <summary>
    /// Set by both scroll methods after they shift m_data. While it is true, GetCornerPoints
    /// computes X/Z from the ranges instead of reading them, and PrepareDrawData rewrites the
    /// stored X/Z once and clears it.
    /// </summary>
    [NonSerialized]
    internal bool m_paintDataZNeedsRecalculation;

    /// <summary>
    /// Screen-space Y of the most recently inserted column or row, filled by
    /// m_paintDataY.TransformValues and passed by ref to the rendering engine, so the same array
    /// can be reused from one scroll to the next.
    /// </summary>
    [NonSerialized]
    private float[] m_surfaceMeshDrawDataYCoordPaint;
    /// <summary>
    /// Screen-space Y of the whole grid; only InsertColumnBackAndScroll fills it, before the engine
    /// updates the draw data.
    /// </summary>
    [NonSerialized]
    private float[,] m_paintDataYSurfaceMesh;

    /// <summary>
    /// The default FastColorZones keeps IsContourLinesUsed false, so the scroll methods are not
    /// refused with ContourLinesInUse unless a line type is chosen.
    /// </summary>
    internal ContourLineType3D m_contourLineType = ContourLineType3D.FastColorZones;

    /// <summary>
    /// Series range on X; with m_dXMax, m_dZMin and m_dZMax it decides where grid nodes lie, 0 to
    /// 100 on both axes by default.
    /// </summary>
    internal double m_dXMin = 0.0;
    internal double m_dXMax = 100;
    internal double m_dZMin = 0.0;
    internal double m_dZMax = 100;
    /// <summary>
    /// Read by IsSmoothShading; the scroll methods take the GPU path only when this is true and the
    /// grid size passes CheckSurfaceSizeForGPU.
    /// </summary>
    internal bool m_bSmoothShading = true;


    /// <summary>
    /// Creates the series with no owner view and primary bindings on all three axes.
    /// </summary>
    public SurfaceGridSeries3D()
      : base(null, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary)
    {
      Init();
    }
    public SurfaceGridSeries3D(Arction.WinForms.Charting.Views.View3D.View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis)
      : base(owner, xAxis, yAxis, zAxis)
    {
      Init();
    }

    /// <summary>
    /// Disposes this instance.
    /// Frees graphics resources.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);
    }

    /// <summary>
    /// Sets the default title text, which GetParentSeriesTitle returns.
    /// </summary>
    void Init()
    {
      this.m_title.m_strTitleText = "LightningChart Ultimate";
    }

    /// <summary>
    /// Links a non-null fill back to this series; a null fill is stored without linking.
    /// </summary>
    private void SetBitmapFill(Arction.WinForms.Charting.Views.View3D.BitmapFill3D bitmapFill)
    {
      this.m_bitmapFill = bitmapFill;
      if (m_bitmapFill != null)
      {
        m_bitmapFill.SetParentSeries(this);
      }
    }

		/// <summary>
		/// Sets grid series horizontal plane ranges.
		/// </summary>
		/// <param name="minX">Minimum X coordinate in units.</param>
		/// <param name="maxX">Maximum X coordinate in units.</param>
		/// <param name="minZ">Minimum Z coordinate in units.</param>
		/// <param name="maxZ">Maximum Z coordinate in units.</param>
		public void SetRangesXZ(double minX, double maxX, double minZ, double maxZ)
    {
      // Reversed bounds are accepted: SetRangesXZ(10, 0, 5, 20) stores X as 0..10 and Z as 5..20.
      if (minX > maxX)
      {
        double TMP = maxX;
        maxX = minX;
        minX = TMP;
      }
      m_dXMin = minX;
      m_dXMax = maxX;

      if (minZ > maxZ)
      {
        double TMP = maxZ;
        maxZ = minZ;
        minZ = TMP;
      }
      m_dZMin = minZ;
      m_dZMax = maxZ;

      //Recalculate ranges and trigger view update
      this.RecalculateSurfaceXZCoordinates();
      this.UpdateDrawData = true;
      this.ParentViewUpdateType(this, this, (uint) (PropertyUpdateType.ViewAndDDUpdateRequired), "");

    }

		/// <summary>
		/// The insertion results
		/// </summary>
		public enum SurfaceGridInsertResult
    {
      /// <summary>
      /// Operation was successful.
      /// </summary>
      OK = 0,
      /// <summary>
      /// There is no primary data.
      /// </summary>
      NoData = 1,
      /// <summary>
      /// Contour lines are enabled. Disable contour lines to use this operation.
      /// </summary>
      ContourLinesInUse = 2,
      /// <summary>
      /// Wireframe is in use. Disable wireframe to use this operation.
      /// </summary>
      WireframeInUse = 3

    }

    /// <summary>
    /// Moves all data one unit back scrolling the new column to the far right. New column values is taken from the given array.
    /// </summary>
    public SurfaceGridInsertResult InsertColumnBackAndScroll(double[] columnValuesY, double newSeriesXMin, double newSeriesXMax, double newXAxisMin, double newXAxisMax)
    {
      // The GPU flags are decided before any validation, from the current size and buffers.
      // Vertices can be patched in place only if mesh draw data and an index buffer exist and the
      // GPU buffers were last built for this same m_iSizeX by m_iSizeZ.
      bool useGPU = IsSmoothShading() && CheckSurfaceSizeForGPU(this.m_iSizeX, this.m_iSizeZ);
      bool useIndexedGPU = useGPU;
      bool canUpdateGPUVertices = (m_surfaceMeshDrawData != null && this.gpuDataUpdate_sizeX == this.m_iSizeX && this.gpuDataUpdate_sizeZ == this.m_iSizeZ && this.m_surfaceMeshIndicesBufferData != null) && useGPU;


      // The checks run in this order, so a series without data reports NoData even if wireframe or
      // contour lines are also set. Any non-Solid wireframe type, dots included, gives
      // WireframeInUse.
      if (m_data == null)
        return SurfaceGridInsertResult.NoData;
      if (m_wireframeType != SurfaceWireframeType3D.Solid)
        return SurfaceGridInsertResult.WireframeInUse;
      if (IsContourLinesUsed())
        return SurfaceGridInsertResult.ContourLinesInUse;

      //Ensure data ready for transformation.
      if (m_paintData == null || this.m_paintDataY == null || m_paintDataZ == null)
      {
        CreatePaintData();
      }

      // The new axis range goes into the paint data before FreeDrawData, and the series X range is
      // replaced outright, so the caller decides how far the surface moves per inserted column.
      m_paintData.m_dMinimum = newXAxisMin;
      m_paintData.m_dMaximum = newXAxisMax;

      this.m_dXMin = newSeriesXMin;
      this.m_dXMax = newSeriesXMax;

      this.m_paintData.FreeDrawData();

      int iSizeX = this.m_iSizeX;
      int iSizeZ = this.m_iSizeZ;

      // Input longer than the grid depth is cut to iSizeZ, and shorter input updates only the
      // first rows. For example, iSizeZ 50 with 30 values updates rows 0..29; rows 30..49 of the
      // last column keep their previous Y, which duplicates the column now at iSizeX-2.
      int columnValues_len = columnValuesY.Length;
      if (iSizeZ < columnValues_len)
        columnValues_len = iSizeZ;

      Arction.WinForms.Charting.Views.View3D.View3D m_view = this.Parent as Arction.WinForms.Charting.Views.View3D.View3D;

      if (m_data != null)
      {
        // Each task owns one Z row k and touches only m_data[*, k], so no two tasks write the same
        // element. Whole points move from column i+1 to i, and then only the Y of the last column
        // is overwritten; its X, Z and Value stay as they were.
        System.Threading.Tasks.Parallel.For(0, iSizeZ, (int k) =>
        {
          for (int i = 0; i < iSizeX - 1; ++i)
            m_data[i, k] = m_data[i + 1, k];

          if (k < columnValues_len)
            m_data[iSizeX - 1, k].Y = columnValuesY[k];
        });

        // The shifted points still carry the X of their old columns. The flag makes
        // GetCornerPoints derive X/Z from the ranges and makes PrepareDrawData rewrite them.
        this.m_paintDataZNeedsRecalculation = true;
      }

      // Without a View3D parent or a renderer, NoData is returned even though m_data has already
      // been shifted and the ranges changed.
      if (m_view == null || m_renderer == null)
        return SurfaceGridInsertResult.NoData;


      // Draw data with normals is preferred. When neither kind exists, the shift stays in m_data
      // only and no buffers are patched.
      DrawData tempDrawData = null;
      if (m_surfaceMeshDrawDataWithNormals != null) tempDrawData = m_surfaceMeshDrawDataWithNormals;
      else if (m_surfaceMeshDrawData != null) tempDrawData = m_surfaceMeshDrawData;

      if (tempDrawData != null)
      {
        // Both the new column and the entire grid are converted to screen Y using the view height
        // before they are handed to the engine.
        this.m_paintDataY.TransformValues(columnValuesY, m_view.m_dimensions.m_dHeight, ref m_surfaceMeshDrawDataYCoordPaint);
        this.m_paintDataY.TransformValues(m_data, m_view.m_dimensions.m_dHeight, ref m_paintDataYSurfaceMesh);
        // Orientation flag: lit top with normal Z gives false, lit bottom gives true, and a
        // reversed Z axis flips either result.
        bool SurfaceReversedY = !this.m_bLightedSurfaceTop;
        if (m_paintDataZ.m_bReversed) SurfaceReversedY = !SurfaceReversedY;

        this.gpuDataUpdateVertices = Arction.RenderingDefinitions.DrawDataType3D.SurfaceGrid3DDrawData; //Default to normal grid
        // The engine updates the chosen draw data and the vertex, index and Y buffers through ref
        // arguments, so any of these fields may be replaced by the call.
        this.m_renderer.m_rd.UpdateSurfaceGridSeries3DDrawData(ref tempDrawData, ref this.m_surfaceMeshDrawDataWithNormals,
                                                      ref this.m_surfaceMeshDrawData, ref this.m_surfaceMeshVertexBufferData,
                                                      ref this.m_surfaceMeshIndicesBufferData, ref m_surfaceMeshDrawDataYCoordPaint, ref this.gpuDataUpdateVertices, ref m_paintDataYSurfaceMesh, iSizeX, iSizeZ, columnValues_len,
                                                      this.m_bSuppressLighting, SurfaceReversedY, useIndexedGPU, canUpdateGPUVertices);
        // tempDrawData, which the engine may have replaced, is stored back into whichever
        // draw-data field is non-null after the call.
        if (m_surfaceMeshDrawDataWithNormals != null)
          this.m_surfaceMeshDrawDataWithNormals = tempDrawData;
        else
          this.m_surfaceMeshDrawData = tempDrawData;
      }
      this.UpdateDrawData = false;

      this.m_renderer.UpdateView();

      return SurfaceGridInsertResult.OK;
    }

    /// <summary>
    /// Moves all data one unit back scrolling the new row to the far end. Values for the new row is taken from the given array.
    /// </summary>
    public SurfaceGridInsertResult InsertRowBackAndScroll(double[] rowValuesY, double newSeriesZMin, double newSeriesZMax, double newZAxisMin, double newZAxisMax)
    {
      // Mirrors InsertColumnBackAndScroll along Z, with the same GPU flags and the same refusal
      // checks, but it shifts rows and replaces the Z ranges.
      bool useGPU = IsSmoothShading() && CheckSurfaceSizeForGPU(this.m_iSizeX, this.m_iSizeZ);
      bool useIndexedGPU = useGPU;
      bool canUpdateGPUVertices = (m_surfaceMeshDrawData != null && this.gpuDataUpdate_sizeX == this.m_iSizeX && this.gpuDataUpdate_sizeZ == this.m_iSizeZ && this.m_surfaceMeshIndicesBufferData != null) && useGPU;

      if (m_data == null)
        return SurfaceGridInsertResult.NoData;
      if (m_wireframeType != SurfaceWireframeType3D.Solid)
        return SurfaceGridInsertResult.WireframeInUse;
      if (IsContourLinesUsed())
        return SurfaceGridInsertResult.ContourLinesInUse;


      //Ensure data ready for transformation.
      if (m_paintData == null || m_paintDataY == null || m_paintDataZ == null)
      {
        CreatePaintData();
      }

      m_paintDataZ.m_dMinimum = newZAxisMin;
      m_paintDataZ.m_dMaximum = newZAxisMax;

      m_dZMin = newSeriesZMin;
      m_dZMax = newSeriesZMax;

      m_paintDataZ.FreeDrawData();

      int iSizeX = m_iSizeX;
      int iSizeZ = m_iSizeZ;

      // Row input is cut to iSizeX; columns past rowValues_len keep the old last row's Y.
      int rowValues_len = rowValuesY.Length;
      if (iSizeX < rowValues_len)
        rowValues_len = iSizeX;

      if (m_data != null)
      {
        // Each task owns one X column k and moves it one step toward Z index 0, so tasks write
        // disjoint elements.
        System.Threading.Tasks.Parallel.For(0, iSizeX, (int k) =>
        {
          for (int i = 0; i < iSizeZ - 1; ++i)
            m_data[k, i] = m_data[k, i + 1];

          if (k < rowValues_len)
            m_data[k, iSizeZ - 1].Y = rowValuesY[k];
        });
        this.m_paintDataZNeedsRecalculation = true;
        // Unlike the column method, this also clears m_bMinMaxCalculated.
        this.m_bMinMaxCalculated = false;
      }

      Arction.WinForms.Charting.Views.View3D.View3D m_view = this.Parent as Arction.WinForms.Charting.Views.View3D.View3D;
      // Also returns NoData when the renderer has no engine; by this point the data has already
      // been shifted.
      if (m_view == null || m_renderer == null || m_renderer.m_rd == null)
        return SurfaceGridInsertResult.NoData;

      Arction.RenderingEngine.IRenderingEngine rd = m_renderer.m_rd;
      DrawData buffered_drawData = (this.m_surfaceMeshDrawDataWithNormals != null) ? m_surfaceMeshDrawDataWithNormals : ((this.m_surfaceMeshDrawData != null) ? m_surfaceMeshDrawData : null);
      if (buffered_drawData != null)
      {
        bool SurfaceReversedY = !this.m_bLightedSurfaceTop;
        if (this.m_paintDataZ.m_bReversed) SurfaceReversedY = !SurfaceReversedY;

        // Only draw data holding vertices with normals is patched. Otherwise the buffers are left
        // as they were and only the field write-back below runs.
        if (rd.DrawData3DContainsPrimitiveVerticesWithNormals(buffered_drawData)) //draw data with normals
        {
          //Transform input buffer to match existing array data
          this.m_paintDataY.TransformValues(rowValuesY, m_view.m_dimensions.m_dHeight, ref this.m_surfaceMeshDrawDataYCoordPaint);

          if (rd.IsDrawData3DIndexed(buffered_drawData))
          {
            // The lighting argument here is useGPU || m_bSuppressLighting, whereas the column
            // method passes m_bSuppressLighting alone.
            rd.InsertRowBackAndScrollToSurfaceGrid3DIndexedDrawData(buffered_drawData, iSizeX, iSizeZ, rowValues_len, useGPU || m_bSuppressLighting, SurfaceReversedY, ref this.m_surfaceMeshDrawDataYCoordPaint);

            if (this.m_surfaceMeshDrawDataWithNormals != null) this.m_surfaceMeshDrawDataWithNormals = buffered_drawData;
            else if (m_surfaceMeshDrawData != null) m_surfaceMeshDrawData = buffered_drawData;

            // On the GPU path the vertex buffer is refreshed from the patched draw data. The index
            // buffer is rebuilt only when canUpdateGPUVertices is false.
            if (useGPU)
            {
              this.m_surfaceMeshVertexBufferData = m_renderer.m_rd.StoreVertexBufferDataFrom3DVertices(m_surfaceMeshVertexBufferData /*existing buffer to be updated*/, buffered_drawData, false);
              if (!canUpdateGPUVertices)
              {
                this.m_surfaceMeshIndicesBufferData = m_renderer.m_rd.StoreIndexBufferDataFromIndices(m_surfaceMeshIndicesBufferData/*existing buffer to be updated*/, buffered_drawData, false);
              }

              // Records whether bitmap-grid or plain-grid vertices were uploaded.
              if (rd.Get3DDDType(buffered_drawData) == Arction.RenderingDefinitions.DrawDataType3D.SurfaceBitmapGrid3DDrawData)
                this.gpuDataUpdateVertices = Arction.RenderingDefinitions.DrawDataType3D.SurfaceBitmapGrid3DDrawData;
              else
                this.gpuDataUpdateVertices = Arction.RenderingDefinitions.DrawDataType3D.SurfaceGrid3DDrawData; //Default to normal grid

              // Nulling the normals field makes the write-back below store buffered_drawData into
              // m_surfaceMeshDrawData instead.
              this.m_surfaceMeshDrawDataWithNormals = null;
            }
          }
          else
          {
            // Non-indexed draw data: row iSizeZ-2, which held the newest values before this
            // insert, is converted to screen Y for every X. It is then passed to the engine
            // together with the new row's screen Y.
            int iScrolledRowInArray = iSizeZ - 2;
            float[] arrRow = new float[iSizeX]; //Create a buffer array which can store location for all datapoints.
            for (int iRow = 0; iRow < iSizeX; iRow++)
            {
              arrRow[iRow] = m_paintDataY.TransformValue(m_data[iRow, iScrolledRowInArray].Y, m_view.m_dimensions.m_dHeight);
            }
            //Store primitives to existing drawdata block
            rd.InsertRowBackAndScrollToSurfaceGrid3DTriangleDrawData(buffered_drawData, iSizeX, iSizeZ, rowValues_len, m_bSuppressLighting, SurfaceReversedY, iScrolledRowInArray, arrRow, ref this.m_surfaceMeshDrawDataYCoordPaint);
          }
        }

        if (this.m_surfaceMeshDrawDataWithNormals != null)
          this.m_surfaceMeshDrawDataWithNormals = buffered_drawData;
        else
          this.m_surfaceMeshDrawData = buffered_drawData;
      }
      this.UpdateDrawData = false;

      m_renderer.UpdateView();

      return SurfaceGridInsertResult.OK;
    }


    /// <summary>
    /// Shifts m_data one column toward X index 0 in place; the last column keeps its old points.
    /// </summary>
    private void ScrollArrBack(int sizeX, int sizeY)
    {
      for (int i = 0; i < sizeX - 1; ++i)
        for (int k = 0; k < sizeY; ++k)
          m_data[i, k] = m_data[i + 1, k];
    }

    /// <summary>
    /// Performs the same shift on a jagged array supplied by the caller and indexed [x][z].
    /// </summary>
    private void ScrollArrBack(SurfacePoint[][] arrDest, int sizeX, int sizeY)
    {
      for (int i = 0; i < sizeX - 1; ++i)
        for (int k = 0; k < sizeY; ++k)
          arrDest[i][k] = arrDest[i + 1][k];
    }

    #region Overrides

    internal override bool IsSmoothShading()
    {
      return m_bSmoothShading;
    }

    /// <summary>
    /// True only for the four wireframe line types; Solid and the dot types give false.
    /// </summary>
    internal override bool IsWireframeInUse()
    {
      // Wireframe is currently only separate triangle drawing method that is aided by this.
      if (
       this.m_wireframeType == SurfaceWireframeType3D.Wireframe ||
       this.m_wireframeType == SurfaceWireframeType3D.WireframePalettedByY ||
       this.m_wireframeType == SurfaceWireframeType3D.WireframeSourcePointColored ||
       this.m_wireframeType == SurfaceWireframeType3D.WireframePalettedByValue
       )
        return true;
      else return false;
    }

    /// <summary>
    /// True for the two source-point-colored types, whether line or dot.
    /// </summary>
    internal override bool WireFrameUsePrimaryColor()
    {
      if (this.m_wireframeType == SurfaceWireframeType3D.WireframeSourcePointColored ||
        this.m_wireframeType == SurfaceWireframeType3D.DotsSourcePointColored)
        return true;
      return false;
    }

    /// <summary>
    /// True for the four dot types.
    /// </summary>
    internal override bool IsSurfaceGridUsingDots()
    {
      if (this.m_wireframeType == SurfaceWireframeType3D.Dots ||
       this.m_wireframeType == SurfaceWireframeType3D.DotsPalettedByY ||
        this.m_wireframeType == SurfaceWireframeType3D.DotsSourcePointColored ||
          this.m_wireframeType == SurfaceWireframeType3D.DotsPalettedByValue)
        return true;
      else return false;
    }


    /// <summary>
    /// Covers the two fast zone types, including the default, which do not count as contour lines.
    /// </summary>
    internal override bool IsContourLinesFastZones()
    {
      return (this.m_contourLineType == ContourLineType3D.FastColorZones ||
              this.m_contourLineType == ContourLineType3D.FastPalettedZones);
    }

    /// <summary>
    /// The four line types; any of them makes the scroll methods return ContourLinesInUse.
    /// </summary>
    internal override bool IsContourLinesUsed()
    {
      return (this.m_contourLineType == ContourLineType3D.ColorLineByY ||
              this.m_contourLineType == ContourLineType3D.PalettedLineByY ||
              this.m_contourLineType == ContourLineType3D.ColorLineByValue ||
              this.m_contourLineType == ContourLineType3D.PalettedLineByValue);
    }

    /// <summary>
    /// True only for the two by-Y line types.
    /// </summary>
    internal override bool IsContourLinesUsingSeriesColor()
    {
      return (this.m_contourLineType == ContourLineType3D.ColorLineByY ||
              this.m_contourLineType == ContourLineType3D.PalettedLineByY);
    }

    /// <summary>
    /// True for the paletted variants among both the zone types and the line types.
    /// </summary>
    internal override bool IsPalettedFillStyle()
    {
      return (this.m_contourLineType == ContourLineType3D.FastPalettedZones ||
              this.m_contourLineType == ContourLineType3D.PalettedLineByY ||
              this.m_contourLineType == ContourLineType3D.PalettedLineByValue);
    }

    /// <summary>
    /// Rewrites X/Z at most once per pending scroll and clears the flag before the base class
    /// builds draw data, so GetCornerPoints then reads the stored values.
    /// </summary>
    internal override void PrepareDrawData()
    {
      if (m_paintDataZNeedsRecalculation)
      {
        RecalculateSurfaceXZCoordinates();
      }
      m_paintDataZNeedsRecalculation = false;
      base.PrepareDrawData();
    }

    /// <summary>
    /// Places node i at m_dXMin + i*(m_dXMax-m_dXMin)/(sizeX-1), and Z likewise with k; for
    /// example, range 0..100 over 5 columns gives X values 0, 25, 50, 75, 100. A single column or
    /// row sits at the minimum. Sizes come from the array itself, not from m_iSizeX/m_iSizeZ. With
    /// no data the loops do nothing, but min/max is still invalidated.
    /// </summary>
    internal void RecalculateSurfaceXZCoordinates()
    {
      int iSizeX = 0;
      int iSizeY = 0;
      if (m_data != null)
      {
        iSizeX = m_data.GetLength(0);
        iSizeY = m_data.GetLength(1);
      }
      m_bMinMaxCalculated = false;
      for (int k = 0; k < iSizeY; ++k)
      {
        for (int i = 0; i < iSizeX; ++i)
        {
          if (iSizeX > 1)
            m_data[i, k].X = m_dXMin + ((double) i) * (m_dXMax - m_dXMin) / ((double) iSizeX - 1);
          else m_data[i, k].X = m_dXMin;
          if (iSizeY > 1)
            m_data[i, k].Z = m_dZMin + ((double) k) * (m_dZMax - m_dZMin) / ((double) iSizeY - 1);
          else m_data[i, k].Z = m_dZMin;
        }
      }
    }

    /// <summary>
    /// X/Z are laid out right after allocation, so new points already lie on the current ranges.
    /// </summary>
    public override void CreateNewDataArray(int sizeX, int sizeZ)
    {
      base.CreateNewDataArray(sizeX, sizeZ);
      this.RecalculateSurfaceXZCoordinates();
    }

    /// <summary>
    /// The X and Z limits are the series ranges, not scanned values; only Y is searched over
    /// m_iSizeX by m_iSizeZ. With a zero size, Y stays at Double.MaxValue and Double.MinValue and
    /// true is still returned. Without data the method returns false.
    /// </summary>
    public override bool GetMinMaxValues(out PointDouble3D pMin, out PointDouble3D pMax)
    {
      pMin = new PointDouble3D();
      pMax = new PointDouble3D();

      if (m_data != null)
      {
        pMin.X = m_dXMin;
        pMin.Z = m_dZMin;
        pMax.X = m_dXMax;
        pMax.Z = m_dZMax;

        double minY = Double.MaxValue;
        double maxY = Double.MinValue;
        {
          double y = 0.0;
          for (int i = 0; i < this.m_iSizeX; ++i)
            for (int k = 0; k < this.m_iSizeZ; ++k)
            {
              y = m_data[i, k].Y;
              if (y < minY)
                minY = y;
              if (maxY < y)
                maxY = y;
            }
        }

        pMin.Y = minY;
        pMax.Y = maxY;

        return true;
      }
      else return false;
    }

    /// <summary>
    /// Returns an empty string when the title object is null.
    /// </summary>
    internal override string GetParentSeriesTitle()
    {
      if (this.m_title == null)
        return "";
      return m_title.m_strTitleText;
    }

    /// <summary>
    /// Cell corners are a=[x,z], b=[x,z+1], c=[x+1,z+1] and d=[x+1,z], so indexX must be below
    /// sizeX-1 and indexZ below sizeZ-1. After a scroll, X/Z come from the ranges: with X 0..100
    /// over 11 columns, indexX 3 gives aX 30 and cX 40. Y and Value are always read from the
    /// points.
    /// </summary>
    internal override void GetCornerPoints(int indexX, int indexZ,
        out double aX, out double aY, out double aZ,
        out double bX, out double bY, out double bZ,
        out double dX, out double dY, out double dZ,
        out double cX, out double cY, out double cZ,
        out double aV, out double bV, out double cV, out double dV)
    {
      SurfacePoint aa = m_data[indexX, indexZ];
      SurfacePoint bb = m_data[indexX, indexZ + 1];
      SurfacePoint cc = m_data[indexX + 1, indexZ + 1];
      SurfacePoint dd = m_data[indexX + 1, indexZ];
      aV = aa.Value;
      bV = bb.Value;
      cV = cc.Value;
      dV = dd.Value;

      if (m_paintDataZNeedsRecalculation) //Points are calculated in this case.
      {
        double dx = m_dXMin + indexX * (m_dXMax - m_dXMin) / (this.m_iSizeX - 1);
        double dz = m_dZMin + indexZ * (m_dZMax - m_dZMin) / (this.m_iSizeZ - 1);
        aX = dx;
        aY = aa.Y;
        aZ = dz;

        dz = m_dZMin + (indexZ + 1) * (m_dZMax - m_dZMin) / (this.m_iSizeZ - 1);
        bX = dx;
        bY = bb.Y;
        bZ = dz;

        dx = m_dXMin + (indexX + 1) * (m_dXMax - m_dXMin) / (this.m_iSizeX - 1);
        cX = dx;
        cY = cc.Y;
        cZ = dz;

        dX = dx;
        dY = dd.Y;
        dZ = aZ;
        return;
      }

      aX = aa.X;
      aY = aa.Y;
      aZ = aa.Z;
      bX = bb.X;
      bY = bb.Y;
      bZ = bb.Z;
      dX = dd.X;
      dY = dd.Y;
      dZ = dd.Z;
      cX = cc.X;
      cY = cc.Y;
      cZ = cc.Z;
    }

    public override string ToString()
    {
      return "";
    }



    #endregion

    #region Properties

    /// <summary>
    /// Stored as a bool, so any value other than Top reads back as Bottom. The scroll methods use
    /// it for their orientation flag.
    /// </summary>
    [Description("Surface side which is being lit.")]
    [DefaultValue(LightedSurfaceSide.Top)]
    public LightedSurfaceSide LightedSurface
    {
      get
      {
        if (this.m_bLightedSurfaceTop == false)
          return LightedSurfaceSide.Bottom;
        else return LightedSurfaceSide.Top;
      }
      set
      {
        this.m_bLightedSurfaceTop = (value == LightedSurfaceSide.Top);
        this.ParentViewUpdateType(this, this, (uint) (PropertyUpdateType.ViewAndDDUpdateRequired), "");
      }
    }


    /// <summary>
    /// Besides the view update, the setter calls ShaderBlockingContourLinesUpdate and asks for draw
    /// data to be freed; the mesh series does neither.
    /// </summary>
    [Description("Contour line width.")]
    [DefaultValue(typeof(double), "1")]
    public double ContourLineWidth
    {
      get { return m_dContourLineWidth; }
      set
      {
        m_dContourLineWidth = value;
        this.ShaderBlockingContourLinesUpdate();
        this.ParentViewUpdateType(this, this, (uint) (PropertyUpdateType.FreeDrawDataAndViewUpdateRequired), "");
      }
    }

    /// <summary>
    /// Choosing one of the line types makes both scroll methods return ContourLinesInUse.
    /// </summary>
    [Description("Contour line type.")]
    [DefaultValue(ContourLineType3D.FastColorZones)]
    public ContourLineType3D ContourLineType
    {
      get { return m_contourLineType; }
      set
      {
        m_contourLineType = value;
        this.ShaderBlockingContourLinesUpdate();
        this.ParentViewUpdateType(this, this, (uint) (PropertyUpdateType.FreeDrawDataAndViewUpdateRequired), "");
      }
    }



    [Description("If set, draws wireframe through the filled surface.")]
    [DefaultValue(false)]
    public bool DrawWireframeThrough
    {
      get { return this.m_bDrawWireframeThrough; }
      set
      {
        this.m_bDrawWireframeThrough = value;
        this.ParentViewUpdateType(this, this, (uint) (PropertyUpdateType.ViewAndDDUpdateRequired), "");
      }
    }

    /// <summary>
    /// Requests only a view update, without freeing draw data.
    /// </summary>
    [Description("Surface fill.")]
    [DefaultValue(SurfaceFillStyle.PalettedByY)]
    public SurfaceFillStyle Fill
    {
      get { return m_fillStyle; }
      set
      {
        m_fillStyle = value;
        this.ParentViewUpdateType(this, this, (uint) (PropertyUpdateType.ViewUpdateRequired), "");
      }
    }

    /// <summary>
    /// Goes through SetBitmapFill so the fill is linked to this series.
    /// </summary>
    [Description("Surface Bitmap fill style fill.")]
    public Arction.WinForms.Charting.Views.View3D.BitmapFill3D BitmapFill
    {
      get { return this.m_bitmapFill; }
      set
      {
        SetBitmapFill(value);
        this.ParentViewUpdateType(this, this, (uint) (PropertyUpdateType.ViewUpdateRequired), "");
      }
    }


    /// <summary>
    /// Unlike SetRangesXZ, the Range setters do not swap bounds, so a minimum above the maximum is
    /// stored as given and the nodes run in reverse order. Each setter recalculates immediately, so
    /// setting all four bounds recomputes four times.
    /// </summary>
    [Description("Maximum X range value.")]
    [DefaultValue(typeof(double), "100")]
    public double RangeMaxX
    {
      get { return m_dXMax; }
      set
      {
        m_dXMax = value;
        ChangeRangeXZ();
      }
    }

    [Description("Minimum X range value.")]
    [DefaultValue(typeof(double), "0")]
    public double RangeMinX
    {
      get { return m_dXMin; }
      set
      {
        m_dXMin = value;
        ChangeRangeXZ();
      }
    }

    [Description("Maximum Z range value.")]
    [DefaultValue(typeof(double), "100")]
    public double RangeMaxZ
    {
      get { return m_dZMax; }
      set
      {
        m_dZMax = value;
        ChangeRangeXZ();
      }
    }

    [Description("Minimum Z range value.")]
    [DefaultValue(typeof(double), "0")]
    public double RangeMinZ
    {
      get { return m_dZMin; }
      set
      {
        m_dZMin = value;
        ChangeRangeXZ();
      }
    }

    /// <summary>
    /// Any value other than Solid makes the scroll methods return WireframeInUse.
    /// </summary>
    [Description("Wireframe type.")]
    [DefaultValue(SurfaceWireframeType3D.Wireframe)]
    public SurfaceWireframeType3D WireframeType
    {
      get { return this.m_wireframeType; }
      set
      {
        this.m_wireframeType = value;
        this.ParentViewUpdateType(this, this, (uint) (PropertyUpdateType.FreeDrawDataAndViewUpdateRequired), "");
      }
    }

    /// <summary>
    /// GPU vertex buffers are freed as well; the scroll methods take the GPU path only when smooth
    /// shading is on.
    /// </summary>
    [DefaultValue(true)]
    public bool SmoothShading
    {
      get { return m_bSmoothShading; }
      set
      {
        this.m_bSmoothShading = value;
        this.ParentViewUpdateType(this, this, (UInt32) (PropertyUpdateType.FreeDrawDataInclVBOsAndViewUpdateRequired), "");
      }
    }

    /// <summary>
    /// Without data, the new bound is only stored; no recalculation or view update happens.
    /// </summary>
    void ChangeRangeXZ()
    {
      if (m_data != null)
      {
        this.RecalculateSurfaceXZCoordinates();
        this.UpdateDrawData = true;
        this.ParentViewUpdateType(this, this, (uint) (PropertyUpdateType.ViewAndDDUpdateRequired), "");
      }
    }

    #endregion






  }
}

/*
 * Keeps a surface mesh in which every SurfacePoint carries its own X, Y and Z, so no coordinate is
 * derived from a range. InsertColumnBack and InsertRowBack shift whole points through m_data and
 * copy the caller's points into the freed column or row. They then invalidate min/max, mark the
 * draw data for a rebuild instead of patching buffers, and redraw only when the renderer passes
 * its validity check. The override predicates turn the wireframe and contour-line settings into
 * flags for the base class, and each property setter reports the update level it needs.
 */
using System;

using System.Drawing;
using System.ComponentModel;
using Arction.WinForms.Charting.Axes3D;
using Arction.WinForms.Charting.LineProperties;
using Arction.RenderingEngine;

namespace Arction.WinForms.Charting.Series3D
{
  [Serializable]
  [Description("Surface mesh series.")]
  public class SurfaceMeshSeries3D : SurfaceSeries3DBase
  {
    /// <summary>
    /// The default FastColorZones counts as fast zones and not as contour lines.
    /// </summary>
    internal ContourLineType3D m_contourLineType = ContourLineType3D.FastColorZones;
    /// <summary>
    /// Read by IsSmoothShading; changing it through SmoothShading also frees GPU vertex buffers.
    /// </summary>
    internal bool m_bSmoothShading = true;

    /// <summary>
    /// Creates the series with no owner view and primary bindings on all three axes.
    /// </summary>
    public SurfaceMeshSeries3D()
      : base(null, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary)
    {
      Init();
    }
    public SurfaceMeshSeries3D(Arction.WinForms.Charting.Views.View3D.View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis)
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

    #region Perfspecific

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

    
    internal override bool IsContourLinesFastZones()
    {
      return (this.m_contourLineType == ContourLineType3D.FastColorZones ||
              this.m_contourLineType == ContourLineType3D.FastPalettedZones);
    }

    /// <summary>
    /// True for the four line types; the zone types give false.
    /// </summary>
    internal override bool IsContourLinesUsed()
    {
      return (this.m_contourLineType == ContourLineType3D.ColorLineByY ||
              this.m_contourLineType == ContourLineType3D.PalettedLineByY ||
              this.m_contourLineType == ContourLineType3D.ColorLineByValue ||
              this.m_contourLineType == ContourLineType3D.PalettedLineByValue);
    }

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

    #endregion

    /// <summary>
    /// Inserts given column to back and scrolls the existing data one row towards the front.
    /// </summary>
    public bool InsertColumnBack(SurfacePoint[] columnPoints)
    {
      // Without data, false is returned and nothing changes; a null columnPoints array throws when
      // its Length is read.
      if (m_data == null)
        return false;

      int iSizeX = m_iSizeX;
      int iSizeZ = m_iSizeZ;
      // Points beyond iSizeZ are ignored, and fewer points update only the first rows. For
      // example, iSizeZ 4 with 2 points replaces rows 0 and 1, while rows 2 and 3 keep the points
      // that were also copied to column iSizeX-2.
      int columnPoints_len = columnPoints.Length;
      if (iSizeZ < columnPoints_len)
        columnPoints_len = iSizeZ;

      // Whole points are copied, X and Z included, so each point keeps its caller-given
      // coordinates as it moves toward index 0.
      for (int i = 0; i < iSizeX - 1; ++i)
        for (int k = 0; k < iSizeZ; ++k)
          m_data[i, k] = m_data[i + 1, k];

      //Set new values
      for (int k = 0; k < columnPoints_len; ++k)
        m_data[iSizeX - 1, k] = columnPoints[k];

      // Points that enter or leave the grid may change the extremes, so min/max must be found
      // again.
      this.m_bMinMaxCalculated = false;

      // Unlike the grid scroll methods, no buffers are patched here; the whole draw data is only
      // marked for a rebuild.
      this.UpdateDrawData = true;

      // Without a valid renderer the data is still changed and true is returned; only the redraw
      // is skipped.
      if (ExtensionsClass.RenderingEngineValid(m_renderer, false))
        m_renderer.UpdateView();

      return true;
    }

    /// <summary>
    /// Inserts given row to back and scrolls the existing data one row towards the front.
    /// </summary>
    public bool InsertRowBack(SurfacePoint[] rowPoints)
    {
      if (m_data == null)
        return false;

      int iSizeX = m_iSizeX;
      int iSizeZ = m_iSizeZ;

      // Row input is cut to iSizeX; columns past rowValues_len keep the old last row's points.
      int rowValues_len = rowPoints.Length;
      if (iSizeX < rowValues_len)
        rowValues_len = iSizeX;

      //Move existing values one unit back
      {
        if (m_data != null)
        {
          // Ascending k reads row k+1 before that row is overwritten, so each row moves one step
          // toward Z index 0 without losing values.
          for (int k = 0; k < iSizeZ - 1; ++k)
            for (int i = 0; i < iSizeX; ++i)
              m_data[i, k] = m_data[i, k + 1];

          for (int i = 0; i < rowValues_len; ++i)
            m_data[i, iSizeZ - 1] = rowPoints[i];
        }
      }

      this.m_bMinMaxCalculated = false;

      this.UpdateDrawData = true;
      if (ExtensionsClass.RenderingEngineValid(m_renderer, false))
        m_renderer.UpdateView();

      return true;
    }

    internal override string GetParentSeriesTitle()
    {
      if (this.m_title == null)
        return "";
      return m_title.m_strTitleText;
    }

    /// <summary>
    /// Uses the same corner order as the grid series, with index limits of sizeX-1 and sizeZ-1, but
    /// X and Z are always read from the stored points.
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

    #region Properties

    [Description("Surface side which is being lit.")]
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
    /// Requests a view and draw-data update only; unlike the grid series, it does not call
    /// ShaderBlockingContourLinesUpdate or free draw data.
    /// </summary>
    [Description("Contour line width.")]
    [DefaultValue(typeof(double), "1")]
    public double ContourLineWidth
    {
      get { return m_dContourLineWidth; }
      set
      {
        m_dContourLineWidth = value;
        this.ParentViewUpdateType(this, this, (uint) (PropertyUpdateType.ViewAndDDUpdateRequired), "");
      }
    }

    [Description("Contour line style.")]
    [DefaultValue(ContourLineType3D.FastColorZones)]
    public ContourLineType3D ContourLineType
    {
      get { return m_contourLineType; }
      set
      {
        m_contourLineType = value;
        this.ParentViewUpdateType(this, this, (uint) (PropertyUpdateType.FreeDrawDataAndViewUpdateRequired), "");
      }
    }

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
    /// GPU vertex buffers are freed along with the draw data.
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

    [Description("If set, draws wireframe through the filled surface, making it always visible from above the surface and below it.")]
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
    [Description("Surface Bitmap fill style fill..")]
    public Arction.WinForms.Charting.Views.View3D.BitmapFill3D BitmapFill
    {
      get { return this.m_bitmapFill; }
      set
      {
        SetBitmapFill(value);
        this.ParentViewUpdateType(this, this, (uint) (PropertyUpdateType.ViewUpdateRequired), "");
      }
    }

    #endregion
  }
}

/*
 * Holds 3D render helpers for the chart control. They compute minor tick positions for surface
 * axes and turn a mouse position into a world-space pick ray. They also pick and order walls by
 * their computed distance, draw volume models, walls and grid lines, push palette steps into the
 * current shader effect, render point-line, surface and bar series while collecting their text
 * marker items, and set up weighted-blend transparency state. Every draw goes through m_rd and
 * reads scene state from m_view3D. RenderVolumeModels keeps the last view and projection matrices
 * in m_oldView and m_oldProjection across calls, and OITPreRender folds each node's transparency
 * request into dsuyy.
 */
namespace Arction.WinForms.Charting
{
  using System;
  using System.Collections.Generic;
  using System.Windows.Forms;
  using Arction.WinForms.Charting.Axes;
  using Arction.WinForms.Charting.Series3D;
  using Arction.WinForms.Charting.Views.View3D;
  using Arction.RenderingDefinitions;
  using Arction.RenderingEngine;
  using SWF = System.Windows.Forms;
  using SD = System.Drawing;
  using SM = SharpDX;
  using SMDX = SharpDX.Mathematics.Interop;

  using System.Linq;

  public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt
  {
    #region SurfacePointCloudRender

    /// <summary>
    /// Builds minor tick positions from a sorted array of major tick values. It fills the gaps
    /// between neighbours, then extends one gap's worth of ticks before the first value and after
    /// the last, keeping only ticks inside the axis minimum and maximum. Example: values {0,10,20},
    /// m_iMinorDivCount 5, major ticks visible, linear scale, minimum 0, maximum 30: gaps give
    /// 2,4,6,8,12,14,16,18; nothing below 0 is kept; after the last value come 22,24,26,28.
    /// </summary>
    private double[] FilterTicksForSurface3DAxis(double[] values, Axis3DBase axis)
    {
      // No values.
      if (values == null)
        return new double[0];

      // Nothing to calculate.
      int iAxisTickCount = values.Length;
      // At least two values are needed, because every step size below comes from a difference
      // between neighbours.
      if (iAxisTickCount < 2)
        return new double[0];

      // Culled, minor tick count = (N - 1) * iMinorDivCount
      // Original count = N
      // Number of tick gaps = N - 1
      int iCulledCount = (iAxisTickCount - 1) * axis.m_iMinorDivCount + 2 * (axis.m_iMinorDivCount - 0);
      // Capacity for the largest case is (N-1) gaps times m_iMinorDivCount, plus m_iMinorDivCount
      // for each outer side. For N=3 and 5 divisions that is 10+10 = 20 slots.
      double[] tickPositionsOriginalCulled = new double[iCulledCount];

      // Calculate original axis.
      int iCulledIndex = 0;
      double dMajor;
      double dMagicCorrectionFactor = 0.0;
      double dGapStartingPoint;

      int iStartIndex = 0;

      // With visible major ticks, j starts at 1, so the major positions themselves are not emitted
      // again as minor ticks. With hidden major ticks, j=0 also emits each gap's starting major
      // value.
      if (axis.m_majorTickStyle != null && axis.m_majorTickStyle.m_bVisible)
        iStartIndex = 1;

      for (int i = 0; i < iAxisTickCount - 1; i++)
      {
        dGapStartingPoint = values[i];

        // Get delta.
        dMagicCorrectionFactor = (values[i + 1] - dGapStartingPoint) / axis.m_iMinorDivCount;

        // Calculate ticks BETWEEN MAJOR TICKS.

        for (int j = iStartIndex; j < axis.m_iMinorDivCount; j++)
        {
          // Position j steps into the gap. For the gap 10..20 with 5 divisions the step is 2,
          // giving 12,14,16,18 when j runs 1..4.
          dMajor = dGapStartingPoint + j * dMagicCorrectionFactor;

          tickPositionsOriginalCulled[iCulledIndex] = dMajor;
          iCulledIndex++;
        }
      }

      // ----- Calculate ticks BEFORE first element -----
      if (axis.m_scaleType == ScaleType.Logarithmic)
      {
        // On a logarithmic scale the step before the first value is values[0]/m_iMinorDivCount. On
        // a linear scale it is the first gap's step, so ticks continue evenly below the first
        // major.
        dMagicCorrectionFactor = (values[0]) / axis.m_iMinorDivCount;
      }
      else
        dMagicCorrectionFactor = (values[1] - values[0]) / axis.m_iMinorDivCount;


      for (int i = 0; i < axis.m_iMinorDivCount; i++)
      {
        dMajor = (values[0] - dMagicCorrectionFactor - i * dMagicCorrectionFactor);

        // Ticks are written backwards from values[0] minus one step. Any that fall below
        // m_dMinimum are dropped without taking a slot.
        if (dMajor >= axis.m_dMinimum)
        {
          tickPositionsOriginalCulled[iCulledIndex] = dMajor;
          iCulledIndex++;
        }
      }

      // ----- Calculate ticks AFTER last element -----
      if (axis.m_scaleType == ScaleType.Logarithmic)
      {
        // On a logarithmic scale the step after the last value is
        // values[N-1]*m_dLogBase/m_iMinorDivCount. On a linear scale it repeats the last gap's
        // step.
        dMagicCorrectionFactor = (values[iAxisTickCount - 1] * axis.m_dLogBase) / axis.m_iMinorDivCount;
      }
      else
        dMagicCorrectionFactor = (values[iAxisTickCount - 1] - values[iAxisTickCount - 2]) / axis.m_iMinorDivCount;

      for (int i = iStartIndex; i < axis.m_iMinorDivCount; i++)
      {
        dMajor = (values[iAxisTickCount - 1] + i * dMagicCorrectionFactor);

        // Only ticks up to m_dMaximum are kept. With hidden major ticks, i starts at 0, so the
        // last major value itself is included here.
        if (dMajor <= axis.m_dMaximum)
        {
          tickPositionsOriginalCulled[iCulledIndex] = dMajor;
          iCulledIndex++;
        }
      }

      // Shrinks the buffer to the number of entries actually written, so callers never see unused
      // zero slots.
      if (iCulledIndex < iCulledCount * 2)
        Array.Resize(ref tickPositionsOriginalCulled, iCulledIndex);

      return tickPositionsOriginalCulled;
    }

    /// <summary>
    /// Get Ray from the mouse cursor.
    /// </summary>
    /// <param name="vecMouse">Mouse location in RTC.</param>
    /// <param name="matView">View matrix.</param>
    /// <param name="matProjection">Projection matrix.</param>
    /// <returns></returns>
    internal SM.Ray GetRayFromMouse(SM.Vector2 vecMouse, SM.Matrix matView, SM.Matrix matProjection)
    {
      //transform mouse position from 2D screen coordinate space in 3D space.
      float w = dsuza - dsvge - dsvgg;
      // The viewport width and height are reduced by dsvge/dsvgg and dsvgf/dsvgh, and the mouse
      // position is scaled against these reduced sizes.
      float h = dsuyz - dsvgf - dsvgh;
      // Projection [0,0] and [1,1] are the horizontal and vertical scale factors. Dividing
      // normalized device coordinates by them gives a camera-space direction at depth 1.
      float projectionX = matProjection[0, 0];
      float projectionY = matProjection[1, 1];

      // Calculate x and y for the current viewport.
      float cameraSpaceX = (2.0f * vecMouse.X / w - 1f) / projectionX;
      // Screen Y grows downward, so it is negated. A mouse at (w/2, h/2) maps to (0,0), the
      // camera's forward axis.
      float cameraSpaceY = (-2.0f * vecMouse.Y / h + 1f) / projectionY;

      SM.Vector3 start = new SM.Vector3();
      SM.Vector3 normal = new SM.Vector3();
      SM.Vector3 tempStart = new SM.Vector3(0, 0, 0);
      SM.Vector3 tempNormal = new SM.Vector3(cameraSpaceX, cameraSpaceY, 1);

      // Inverting the view matrix turns the camera-space origin into the world-space eye position,
      // which becomes the ray's start.
      SM.Matrix camInv = SM.Matrix.Invert(matView);
      SM.Vector3.TransformCoordinate(ref tempStart, ref camInv, out start);

      // TransformNormal ignores translation, so the direction is only rotated into world space.
      // Normalizing gives the ray a unit direction.
      normal = SM.Vector3.TransformNormal(tempNormal, camInv);
      normal.Normalize();
      return new SM.Ray(start, normal);
    }
    
    /// <summary>
    /// Walls that aiqiz rejects for the rotated camera vector are left out of the result. The rest
    /// are returned ordered by qqfss from largest to smallest. The input list is not reordered.
    /// </summary>
    private List<WallBase> m_SortWallsFrontToBack(List<WallBase> walls, float fDotLimit)
    {
      SM.Vector3 vecCameraRotated = m_view3D.m_camera.qqfod;

      foreach (var wall in walls)
      {
        // qqfss must be refreshed for every wall before sorting, because SortWalls compares only
        // that field.
        m_rd.CalculateWallDistance(wall.qqfsn, ref vecCameraRotated, ref wall.qqfss);
      }

      List<WallBase> wallsPart = new List<WallBase>();

      foreach (var w in walls)
      {
        if (!w.aiqiz(vecCameraRotated))
          wallsPart.Add(w);
      }

      // List.Sort is not stable, so walls with equal qqfss may come out in any order.
      Comparison<WallBase> comparison = SortWalls;

      // Sort.
      wallsPart.Sort(comparison);
      return wallsPart;
    }

    /// <summary>
    /// Puts larger qqfss first: x returns -1 when its value is greater, 0 on equality and 1
    /// otherwise.
    /// </summary>
    private static int SortWalls(WallBase x, WallBase y)
    {
      if (x.qqfss > y.qqfss)
        return -1;
      else if (x.qqfss == y.qqfss)
        return 0;
      else
        return 1;
    }

    #endregion


    /// <summary>
    /// Works in two passes. The first pass rebuilds models flagged by qqfqg or lacking qqfsm and
    /// counts models that have qqfsm. The second pass, run only when that count is above zero, sets
    /// lighting and camera transforms once and draws each visible model with its own world matrix.
    /// </summary>
    private void RenderVolumeModels()
    {
      var arr = m_view3D.jlujw();

      int q = 0;

      foreach (VolumeModel volumeModel in arr)
      {
        if (volumeModel.m_bVisible)
        {
          // A model counts as highlighted only when it is the view's current qqfiv.qftdl object
          // and its highlight mode is not None.
          bool isHighlighted = m_view3D.qqfiv.qftdl == volumeModel && volumeModel.m_mouseHighlight != MouseHighlight.None;
          PointRGB curDarkness = volumeModel.Darkness;

          // Lowers each Darkness channel by 0.1 (for example 0.5 becomes 0.4) before the rebuild
          // that follows.
          if (isHighlighted)
            volumeModel.Darkness = new PointRGB(curDarkness.R - 0.1f, curDarkness.G - 0.1f, curDarkness.B - 0.1f);

          if (volumeModel.qqfqg || volumeModel.qqfsm == null)
          {
            volumeModel?.ylogk(m_view3D);

            volumeModel.xvrxx();

            if (isHighlighted)
            {
              // The temporary darker PointRGB is disposed before the original Darkness is put
              // back.
              volumeModel.Darkness?.Dispose();

              volumeModel.Darkness = curDarkness;
            }
          }
          if (volumeModel.qqfsm != null)
          {
            ++q;
          }
        }
      }
      // q counts visible models that have qqfsm. When none do, lighting and transforms are left
      // untouched.
      if (q > 0)
      {
        bool bViewChanged = false;


        m_rd.SetLighting(GetLights(m_view3D), m_view3D.m_camera.qqfod);

        // Only update view matrix if they are NOT same.
        if (m_view3D.m_camera.qqfob != m_oldView ||
            m_view3D.m_camera.qqfoe != m_oldProjection)
        {
          // View and projection are pushed only when either differs from the cached pair.
          // bViewChanged then tells DrawVolume that the camera moved this frame.
          m_rd.SetTransform(TransformState.TransformView, m_view3D.m_camera.qqfob);
          m_rd.SetTransform(TransformState.TransformProjection, m_view3D.m_camera.qqfoe);
          m_oldView = m_view3D.m_camera.qqfob;
          m_oldProjection = m_view3D.m_camera.qqfoe;
          bViewChanged = true;
        }

        foreach (VolumeModel volumeModel in arr)
        {
          if (!volumeModel.m_bVisible || volumeModel.qqfsm == null)
            continue;
          m_rd.SetTransform(TransformState.TransformWorld, volumeModel.qqfqf);

          m_rd.DrawVolume(volumeModel.qqfsm, bViewChanged);
        }
        // The world transform is reset to identity so later draws are not placed with the last
        // model's matrix.
        m_rd.SetTransform(TransformState.TransformWorld, m_mtxIdentity);
      }
    }

    /// <summary>
    /// A hidden wall is skipped entirely. A visible wall is built when qqfec is null and refreshed
    /// when qqfqg is set, both before its material is applied and qqfsn is drawn.
    /// </summary>
    private void RenderWall(WallBase wall)
    {
      if (wall.m_bVisible)
      {
        if (wall.qqfec == null)
        {
          wall.ylogk(m_view3D);
        }
        if (wall.qqfqg == true)
        {
          wall.aiqik();
        }
        m_rd.SetMaterial(wall.m_material.qqfne);
        m_rd.DrawWith3DDrawData(wall.qqfsn);
      }
    }

    /// <summary>
    /// Makes the same visibility, build and refresh checks as RenderWall, then draws up to four
    /// optional line data sets in fixed order, skipping any that are null.
    /// </summary>
    private void RenderGridLines(WallBase wall)
    {
      if (!wall.m_bVisible)
        return;

      if (wall.qqfec == null)
      {
        wall.ylogk(m_view3D);
      }
      if (wall.qqfqg)
      {
        wall.aiqik();
      }

      if (wall.qqfsp != null)
        m_rd.DrawWith3DDrawData(wall.qqfsp);
      if (wall.qqfsr != null)
        m_rd.DrawWith3DDrawData(wall.qqfsr);
      if (wall.qqfso != null)
        m_rd.DrawWith3DDrawData(wall.qqfso);
      if (wall.qqfsq != null)
        m_rd.DrawWith3DDrawData(wall.qqfsq);
    }

    /// <summary>
    /// Writes each palette step's upper value as a float and its colour into indexed shader arrays,
    /// then the step count, and commits them to the current effect. A null palette sets nothing.
    /// </summary>
    private void PassValueRangePalette(ValueRangePalette palette)
    {
      if (palette == null)
        return;

      int a = 0;

      // A null m_listSteps counts as zero steps. When the count differs from qqfgx, xbpdv runs
      // before qqfgx is read.
      if (palette.qqfgx.Count != (palette.m_listSteps?.Count ?? 0))
        palette.xbpdv();

      for (int c = palette.qqfgx.Count, i = 0; i < c; i++)
      {
        m_rd.CurrentEffectSetValue("PS_Palette_Step_Values[" + i.ToString() + "]",
          (float)palette.qqfgx[i].m_dMaxValue);

        m_rd.CurrentEffectSetValue("PS_Palette_Step_Colors[" + i.ToString() + "]",
          palette.qqfgx[i].qqfef.xcxgq());

        ++a;
      }
      m_rd.CurrentEffectSetValue("PS_Palette_Step_Count", a);
      m_rd.CurrentEffectCommitChanges();
    }

    /// <summary>
    /// Only waterfall, surface grid and surface mesh series with a wireframe type paletted by Y or
    /// by value send their palette. Every other series and wireframe type sends nothing. Unlike
    /// PassValueRangePalette, this sets values without calling CurrentEffectCommitChanges and
    /// without the step count check.
    /// </summary>
    private void PassPaletteForPointLine3D(Arction.WinForms.Charting.Series3D.SurfaceSeries3DBase series)
    {
      int stepCount = 0;

      bool usesPalette = false;


      if (series is Arction.WinForms.Charting.Series3D.WaterfallSeries3D)
      {
        var waterfallSeries = (Arction.WinForms.Charting.Series3D.WaterfallSeries3D)series;

        if (waterfallSeries.m_wireframeStyle == WaterfallWireframeType.WireframePalettedByY ||
            waterfallSeries.m_wireframeStyle == WaterfallWireframeType.WireframePalettedByValue)
        {
          usesPalette = true;
        }
      }
      else if (series is Arction.WinForms.Charting.Series3D.SurfaceGridSeries3D)
      {
        var surfaceGridSeries = (Arction.WinForms.Charting.Series3D.SurfaceGridSeries3D)series;

        // Will pass palette when line type suggests that it has paletted lines or dots.
        if (surfaceGridSeries.m_wireframeType == SurfaceWireframeType3D.DotsPalettedByY ||
            surfaceGridSeries.m_wireframeType == SurfaceWireframeType3D.WireframePalettedByY ||
            surfaceGridSeries.m_wireframeType == SurfaceWireframeType3D.DotsPalettedByValue ||
            surfaceGridSeries.m_wireframeType == SurfaceWireframeType3D.WireframePalettedByValue)
        {
          usesPalette = true;
        }
      }
      else if (series is Arction.WinForms.Charting.Series3D.SurfaceMeshSeries3D)
      {
        var surfaceMeshSeries = (Arction.WinForms.Charting.Series3D.SurfaceMeshSeries3D)series;

        // Will pass palette when line type suggests that it has paletted lines or dots.
        if (surfaceMeshSeries.m_wireframeType == SurfaceWireframeType3D.DotsPalettedByY ||
            surfaceMeshSeries.m_wireframeType == SurfaceWireframeType3D.WireframePalettedByY ||
            surfaceMeshSeries.m_wireframeType == SurfaceWireframeType3D.DotsPalettedByValue ||
            surfaceMeshSeries.m_wireframeType == SurfaceWireframeType3D.WireframePalettedByValue)
        {
          usesPalette = true;
        }
      }

      if (usesPalette)
      {
        for (int c = series.m_palette.qqfgx.Count, i = 0; i < c; i++)
        {
          m_rd.CurrentEffectSetValue("PS_Palette_Step_Values[" + i.ToString() + "]",
            (float)series.m_palette.qqfgx[i].m_dMaxValue);

          m_rd.CurrentEffectSetValue("PS_Palette_Step_Colors[" + i.ToString() + "]",
            series.m_palette.qqfgx[i].qqfef.xcxgq());

          ++stepCount;
        }
        m_rd.CurrentEffectSetValue("PS_Palette_Step_Count", stepCount);
      }
    }

    /// <summary>
    /// Draws point-line and surface series and then bar series. Marker text items returned by the
    /// point-line and surface renderers are gathered into listMapListValueMarkers. Each series
    /// first gets ylogk, lighting and alpha blending, and after it is drawn the depth test and
    /// default render state are reset so the next series starts from the same state.
    /// </summary>
    private void RenderText3D(out List<Arction.RenderingDefinitions.BatchTextDrawItem> listMapListValueMarkers, int iX, int iY, int iZ)
    {
      List<Arction.WinForms.Charting.Series3D.SeriesBase3D> series = m_view3D.GetAll3DSeries();

      listMapListValueMarkers = new List<BatchTextDrawItem>();

      // Setup effect.
      List<Arction.RenderingDefinitions.Light3D> lights = GetLights(m_view3D);
      m_rd.SetRenderState(RenderState.ZBufferType, ZBufferType.DoZBufferEnable);

      m_rd.SetRenderState(RenderState.AlphaBlendOperation, BlendOperation.BlendOp_Add);

      foreach (Arction.WinForms.Charting.Series3D.SeriesBase3D seriesBase in series)
      {
        seriesBase.ylogk(m_view3D);
        
        m_rd.SetLighting(lights, m_view3D.m_camera.qqfod);
        m_rd.SetRenderState(RenderState.AlphaBlendEnable, true);

        // Poly Line
        if (seriesBase is Arction.WinForms.Charting.Series3D.PointLineSeries3D)
        {
          // When dsvex is set, culling is switched off for point-line series and set back to CCW
          // afterwards.
          if (dsvex)
            m_rd.SetRenderState(RenderState.Cull, Cull.None);

          // Enable Z-Buffer Checking.
          m_rd.SetRenderState(RenderState.ZBufferType, ZBufferType.DoZBufferEnable);

          m_SetSeriesDefaultRenderState(false);

          List<Arction.RenderingDefinitions.BatchTextDrawItem> listPolylineMarkers = new List<BatchTextDrawItem>();
          this.RenderPointLineSeries3D(seriesBase as Arction.WinForms.Charting.Series3D.PointLineSeries3D, out listPolylineMarkers, iX, iY, iZ);

          listMapListValueMarkers.AddRange(listPolylineMarkers);

          if (dsvex)
            m_rd.SetRenderState(RenderState.Cull, Cull.CCW);
        }
        else if (seriesBase is Arction.WinForms.Charting.Series3D.SurfaceSeries3DBase)
        {
          // The palette effect is loaded only if none is current, with iX, iY, iZ and 0 as its
          // parameters. Its constants are then set once and committed, and the view is passed in.
          if (!m_rd.CurrentEffectLoaded())
          {
            m_rd.CurrentEffectSet(m_rd.LoadEffect(EffectFlags.Palette, new int[] { iX, iY, iZ, 0 }));
            if (m_rd.CurrentEffectLoaded())
            {
              m_rd.CurrentEffectSetTechnique("Direct");
              m_rd.CurrentEffectSetValue("PS_SeriesOpacity", m_view3D.m_camera.qqfol);
              m_rd.CurrentEffectSetValue("PS_CameraPosition", m_view3D.m_camera.qqfod);
              m_rd.CurrentEffectSetValue("PS_Debug_PixelClipMode", (int)0);
              m_rd.CurrentEffectSetValue("PS_DebugModel_WidthStart", (float)-(m_view3D.m_dimensions.m_dWidth / 2));
              m_rd.CurrentEffectSetValue("PS_DebugModel_HeightStart", (float)-(m_view3D.m_dimensions.m_dHeight / 2));
              m_rd.CurrentEffectSetValue("PS_DebugModel_DepthStart", (float)-(m_view3D.m_dimensions.m_dDepth / 2));
              // PS_LinePercentages is 1 when dsvex is set and 0 otherwise.
              m_rd.CurrentEffectSetValue("PS_LinePercentages", (dsvex ? (int)1 : (int)0));
              m_rd.CurrentEffectCommitChanges();

              PassView3DToEffect(m_view3D);
            }
          }

          List<Arction.RenderingDefinitions.BatchTextDrawItem> listSurfaceMarkers = new List<BatchTextDrawItem>();

          m_rd.SetRenderState(RenderState.Cull, Cull.None);

          // If the effect could not be loaded, an information message is logged and lighting, view
          // and projection are set directly instead.
          if (this.m_rd.CurrentEffectLoaded() == false)
          {
            LogLCError(MessageSeverity.Information, MessageType.ShaderModel3NotSupported, this, "2379", "", false, null);

            // Use fixed function if Shader Model 3 is not supported.
            m_rd.SetLighting(lights, m_view3D.m_camera.qqfod);
            m_rd.SetTransform(TransformState.TransformView, m_view3D.m_camera.qqfob);
            m_rd.SetTransform(TransformState.TransformProjection, m_view3D.m_camera.qqfoe);
          }

          // Polygon series (Surface Series, Surface Column Series, Real-Time 3D Series).
          Arction.WinForms.Charting.Series3D.SurfaceSeries3DBase surfaceSeriesBase = seriesBase as Arction.WinForms.Charting.Series3D.SurfaceSeries3DBase;

          // Disable Z-Buffer Checking.
          if (surfaceSeriesBase.m_bDisableZTest == true)
            m_rd.SetRenderState(RenderState.ZBufferType, ZBufferType.NoZBuffer);
          else
            m_rd.SetRenderState(RenderState.ZBufferType, ZBufferType.DoZBufferEnable);

          // m_bSuppressLighting is passed to the default render state, after the depth test has
          // been set from m_bDisableZTest.
          this.m_SetSeriesDefaultRenderState(surfaceSeriesBase.m_bSuppressLighting);

          // Render from 3D data.
          this.m_RenderSurfaceSeries(surfaceSeriesBase,
            out listSurfaceMarkers);

          // Restores CCW culling after surfaces, which were drawn with culling off.
          m_rd.SetRenderState(RenderState.Cull, Cull.CCW);

          listMapListValueMarkers.AddRange(listSurfaceMarkers);
        }

        // Enable Z-Buffer Checking.
        m_rd.SetRenderState(RenderState.ZBufferType, ZBufferType.DoZBufferEnable);

        m_SetSeriesDefaultRenderState(false);
      }

      List<BarSeries3D> list3DBarSeries = m_view3D.jluju();

      if (list3DBarSeries.Count > 0)
      {
    #region BarSeries3D
        if (dsvex)
          m_rd.SetRenderState(RenderState.Cull, Cull.None);

        // The instanced and the regular bar renderers both receive the same list, under the same
        // dsvex culling toggle.
        this.Render3DBarSeriesInstanced(list3DBarSeries);
        this.Render3DBarSeries(list3DBarSeries);

        if (dsvex)
          m_rd.SetRenderState(RenderState.Cull, Cull.CCW);
        #endregion
      }
    }

    #region OIT
    /// <summary>
    /// Prepares weighted blending over the full dsuza by dsuyz area. Colour and alpha both use
    /// src*1 + dst*(1-srcAlpha): a source with alpha 0.25 keeps 0.75 of what is already there.
    /// </summary>
    private void AddWeightedBlendEffect()
    {
      m_rd.PrepareRenderWithBlendOIT(new Arction.RenderingDefinitions.RectangleRD(0, 0, dsuza, dsuyz), false);

      m_rd.SetRenderState(RenderState.SeparateAlphaBlendEnable, false);
      m_rd.SetRenderState(RenderState.AlphaBlendEnable, true);

      m_rd.SetRenderState(RenderState.AlphaBlendOperation, BlendOperation.BlendOp_Add);
      m_rd.SetRenderState(RenderState.AlphaBlendAlphaOperation, BlendOperation.BlendOp_Add);
      m_rd.SetRenderState(RenderState.SourceBlend, BlendOption.One);
      m_rd.SetRenderState(RenderState.SeparateAlphaSourceBlend, BlendOption.One);
      m_rd.SetRenderState(RenderState.SeparateAlphaDestBlend, BlendOption.InverseSourceAlpha);
      m_rd.SetRenderState(RenderState.DestBlend, BlendOption.InverseSourceAlpha);
    }
    #endregion

    /// <summary>
    /// Prepares the full dsuza by dsuyz area for OIT rendering. Shader-approximation transparency
    /// is requested only for a SeriesBase3D whose m_transparencyRenderMode is ShaderApproximation,
    /// and false is passed for any other node.
    /// </summary>
    private void OITPreRender(ChartNode chartNode)
    {
      RectangleRD RenderArea = new Arction.RenderingDefinitions.RectangleRD(0, 0, dsuza, dsuyz);

      // Prepares for rendering in OIT mode for series which use this mode.
      bool OITTransparencyMode = false;

      // Check if the render mode is indeed passed with series.
      if (chartNode is Arction.WinForms.Charting.Series3D.SeriesBase3D)
      {
        // Anything other than a SeriesBase3D leaves the mode false.
        OITTransparencyMode = (chartNode as Arction.WinForms.Charting.Series3D.SeriesBase3D).m_transparencyRenderMode == TransparencyRenderMode.ShaderApproximation;
      }
      // dsuyy is OR-ed below, so once any node requests shader approximation it stays true.
      // Nothing in this method clears it.
      m_rd.PrepareRenderWithBlendOIT(RenderArea, OITTransparencyMode);

      // Track if any series has requested to use OIT.
      this.dsuyy |= OITTransparencyMode;
    }
  }
}

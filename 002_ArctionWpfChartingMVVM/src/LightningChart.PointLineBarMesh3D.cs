/*
 * Renders the 3D point-line, bar and mesh-model series of the chart's 3D view through the
 * rendering device m_rd. renderSeries3D handles one PointLineSeries3D. It draws the points, then
 * the line with optional per-segment box meshes, then queues the title text in an output list that
 * the caller draws later. On DirectX 9 the points go through a shader effect whose parameters
 * loadEffectParams fills. renderSeries3DBar gathers the bar metrics of all visible bar series,
 * sorts them farthest first with comp, and draws each box with its value label and pointer;
 * renderSeries3DMeshModel draws the mesh models of one rendering order. Each render routine sets
 * device state for its own drawing and resets part of it afterwards, and highlights work by
 * temporarily changing material or vertex colours, then writing the saved values back.
 */
namespace Arction.Wpf.ChartingMVVM
{
  #region NameSpaces
  using Arction.Wpf.ChartingMVVM.Markers;
  using Arction.Wpf.ChartingMVVM.Series3D;
  using Arction.Wpf.ChartingMVVM.Titles;
  using Arction.Wpf.ChartingMVVM.Views.View2D;
  using Arction.Wpf.ChartingMVVM.Views.View3D;
  using Arction.RenderingDefinitions;
  using Arction.RenderingEngine.Exceptions;
  using Arction.Wpf.ChartingMVVM.Inspector.PropertyTreeControl.Settings;
  using SharpDX;
  using SharpDX.Mathematics.Interop;
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Media;

  #endregion

  /// <summary>
  /// LightningChart control.
  /// </summary>
  public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
  {
    #region renderSeries3D

    /// <summary>
    /// Draws one point-line series and returns the title text items in drawList for the caller to
    /// draw. The shadow items come first, then the title. The list stays empty when the series is
    /// hidden or has no visible title text. Points are drawn before the line, and both are drawn
    /// before the title box.
    /// </summary>
    private void renderSeries3D(PointLineSeries3D serie, out List<BatchTextDrawItem> drawList, int maxCountTriangle, int maxCountLine, int maxCountPoints)
    {
      drawList = new List<BatchTextDrawItem>();
      if(!serie.m_bVisible)
        return;

      // A pending layout rebuilds the series for the current view, drops its cached draw data and
      // empties the title layout, so the title is measured again further down.
      if(serie.m_bIsLayoutRequested)
      {
        if(serie != null)
          serie.RevalidateSeries(m_view3D);
        serie.ClearDrawData();
        serie.m_title.m_textLayout = RectangleRD.Empty;
      }

      // Sets state shared by both blocks: the camera's view and projection, the black default
      // material, depth testing, counter-clockwise culling and lighting off. The point and line
      // blocks then change only what they need.
      m_rd.SetTransform(TransformState.View, m_view3D.m_camera.m_mtxView);
      m_rd.SetTransform(TransformState.Projection, m_view3D.m_camera.m_mtxProjection);
      m_rd.SetMaterial(m_view3D.m_materialBlackDefault);
      m_rd.SetRenderState(RenderState.ZEnable, ZBufferType.UseZBuffer);
      m_rd.SetRenderState(RenderState.CullMode, Arction.RenderingDefinitions.Cull.Counterclockwise);
      lightingEnable(false);

      if(serie.m_bPointsVisible && serie.m_pointStyle != null)
      {
        // Flat 2D point shapes need a 2D shape object; otherwise the points are treated as 3D
        // shapes, which decides culling, lighting, specular and the DX9 sampler values.
        bool point2D = serie.m_pointStyle.m_shapeType == ShapeType.Shape2D && serie.m_pointStyle.m_shape2D != null;
        Arction.RenderingEngine.RenderingEngineBase.Material materialPoint = serie.m_material.m_material;

        // Saved because the emissive colour is changed below for highlighting and written back
        // after drawing.
        var emmisive = materialPoint.m_emissiveColor;
        // On DirectX 9 the point material reaches the shader through loadEffectParams, so the
        // SetMaterial calls below are skipped for it.
        bool dx9 = m_rd.GetDirectX() == 9;

        /// set highlight color
        ColorRD emColor;
        // Picks the colour to mix into the emissive colour. Blink counts rdxjz up and uses rdxjh,
        // Simple uses the default highlight colour, and any other mode uses the material's own
        // emissive colour.
        if(serie.IsHighlighted())
        {
          if(serie.m_mouseHighlight == Highlight.Blink)
          {
            serie.HighlightLastShow = true;
            rdxjz++;
            emColor = rdxjh;
          }
          else if(serie.m_mouseHighlight == Highlight.Simple)
          {
            serie.HighlightLastShow = true;
            emColor = DefaultColors.HighLight.cl();
          }
          else
          {
            serie.HighlightLastShow = false;
            emColor = materialPoint.m_emissiveColor;
          }

          // The result stays in the material until it is written back after drawing; on DX9 it
          // reaches the shader as s_hVarColor in loadEffectParams.
          materialPoint.m_emissiveColor = materialPoint.m_emissiveColor.CalculateGradient(emColor, 50);

          /// skip for DX9, only DX11 takes material separately
          if(!dx9)
          {
            m_rd.SetMaterial(materialPoint);
          }
        }
        else
        {
          serie.HighlightLastShow = false;
          // When not highlighted, the emissive colour is cleared to transparent black for this
          // draw; the saved value is restored afterwards on both shape paths.
          materialPoint.m_emissiveColor = ColorRD.FromArgb(0, 0, 0, 0);
          if(!dx9)
          {
            /// individual point color
            if(serie.m_bIndividualPointColors && serie.m_pointsType != PointsType3D.CompactPoints)
            {
              m_view3D.m_materialDefaultPoints.m_specularColor = materialPoint.m_specularColor;
              m_rd.SetMaterial(m_view3D.m_materialDefaultPoints);
            }
            /// default points color
            else
            {
              m_rd.SetMaterial(materialPoint);
            }
          }
        }

        /// PointShape.Shape2D
        if(point2D)
        {
          // 2D shapes are drawn unlit with the identity world transform; the black material
          // replaces the point material only when the series is not highlighted, so a highlight
          // material set above stays.
          m_rd.SetTransform(TransformState.World, m_mtxIdentity);
          m_rd.SetRenderState(RenderState.SpecularEnable, false);
          m_rd.SetRenderState(RenderState.Ambient, ColorRD.Black.ToArgb());
          if(!serie.IsHighlighted())
          {
            m_rd.SetMaterial(m_view3D.m_materialBlackDefault);
          }

          if(serie.m_pointStyle.m_shape2D.m_enumShape == Shape.Bitmap)
          {
            // Bitmap sprites are sampled linearly when antialiasing is on and unfiltered
            // otherwise.
            if(serie.m_pointStyle.m_shape2D.m_bAntialiasing)
            {
              m_rd.SetSamplerState(0, SamplerState.MinFilter, TextureFilter.Linear);
              m_rd.SetSamplerState(0, SamplerState.MagFilter, TextureFilter.Linear);
            }
            else
            {
              m_rd.SetSamplerState(0, SamplerState.MinFilter, TextureFilter.None);
              m_rd.SetSamplerState(0, SamplerState.MagFilter, TextureFilter.None);
            }
          }

          // Culling is off for 2D shapes so their faces are drawn whatever their winding; it is
          // set back to counter-clockwise after drawing.
          m_rd.SetRenderState(RenderState.CullMode, Arction.RenderingDefinitions.Cull.None);
        }
        else
        {
          // 3D shapes get the view's lights and the series' alpha-blending setting; blending is
          // forced back on after drawing.
          m_rd.SetLighting(lights(m_view3D), m_view3D.m_camera.m_mtxLookAt);
          m_rd.SetRenderState(RenderState.AlphaBlendEnable, serie.m_bAlphaBlending);
          m_rd.SetTransform(TransformState.World, m_mtxIdentity);
          m_rd.SetRenderState(RenderState.CullMode, Arction.RenderingDefinitions.Cull.Counterclockwise);
        }

        // Turns specular on only for 3D shapes; for 2D shapes this repeats the switch-off above.
        m_rd.SetRenderState(RenderState.SpecularEnable, !point2D);

        /// Shaders for 3D series rendering on DX9, LightningChart3D.fx
        if(dx9)
        {
          // Loads the effect on first use. Its pass stays open around the draw call, is ended
          // right after drawing, and the effect is then cleared with CurrentEffectSet(null).
          loadEffectParams(serie, maxCountTriangle, maxCountLine, maxCountPoints, materialPoint);
          m_rd.CurrentEffectBegin();
          m_rd.CurrentEffectBeginPass(0);
        }

        bool useTransparency = false;
        // ShaderApproximation only marks that order-independent transparency must be restored
        // after drawing. OrderingTriangles re-sorts the point triangles from the camera only while
        // the series is marked dirty. Unordered and any other value draw the data as stored.
        switch(serie.m_transparencyRenderMode)
        {
          case TransparencyRenderMode.ShaderApproximation:
            /// Shaders based approximation
            useTransparency = true;
            break;
          case TransparencyRenderMode.OrderingTriangles:
            /// Backup transparency ordering algorithm
            if(serie.m_bTransparencyDirty)
            {
              /// Backup transparency ordering, sorts triangles
              m_rd.Order3DTriangles(serie.m_drawDataPoints, m_view3D.m_camera.m_mtxLookAt);
            }
            break;
          case TransparencyRenderMode.Unordered:
            /// no ordering
            break;
          default:
            break;
        }

        // DRAW
        updateSeriesTransform(serie);
        m_rd.DrawWith3DDrawData(serie.m_drawDataPoints);

        if(dx9)
        {
          m_rd.CurrentEffectEndPass();
          m_rd.CurrentEffectEnd();
          /// revert color, otherwise this will be visible in bitmap shader next time
          m_rd.CurrentEffectSetValue(EngineParameters.s_hVarEmissive, new RawColor4(0, 0, 0, 0));
        }

        /// revert
        if(point2D)
        {
          // Both paths restore the saved emissive colour, so the highlight or the clearing does
          // not carry over to the next frame.
          materialPoint.m_emissiveColor = emmisive;
          m_rd.SetRenderState(RenderState.CullMode, Arction.RenderingDefinitions.Cull.Counterclockwise);
        }
        else
        {
          materialPoint.m_emissiveColor = emmisive;
          m_rd.SetRenderState(RenderState.AlphaBlendEnable, true);
        }

        m_rd.CurrentEffectSet(null);
        if(useTransparency)
        {
          // Pairs with the ShaderApproximation case chosen above.
          m_rd.RestoreFromBlendOITRendering();
        }
      }

      // The line block needs built line draw data; while that is null nothing of the line is
      // drawn, including the optimized segments.
      if(serie.m_bLineVisible && serie.m_lineStyle != null && serie.m_drawDataLine != null)
      {
        // SET
        bool useHighlight = false;
        ColorRD lineColor = serie.m_lineStyle.m_color;
        // Unlike points, lines also highlight while the mouse is over this series in the view, not
        // only when IsHighlighted is true. Only the Blink and Simple modes change the colour.
        if(serie == m_view3D.m_mouseOverInfo.m_series || serie.IsHighlighted())
        {
          if(serie.m_mouseHighlight == Highlight.Blink)
          {
            rdxjz++;
            lineColor = rdxjh;
            useHighlight = true;
          }
          else if(serie.m_mouseHighlight == Highlight.Simple)
          {
            lineColor = lineColor.CalculateGradient(DefaultColors.HighLight.cl(), 50);
            useHighlight = true;
          }
        }

        // Vertices are set back to this style colour after drawing, not to the possibly
        // highlighted lineColor.
        ColorRD previousColor = serie.m_lineStyle.m_color;
        if(useHighlight)
        {
          // Highlighting recolours every vertex of the line draw data to one colour.
          m_rd.ChangeVerticeColors3D(serie.m_drawDataLine, lineColor);
        }

        // Normal turns anti-aliasing on for this line. None turns it off, and it is switched back
        // on near the end of the block.
        m_rd.EnableAntiAlias(serie.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal);
        // Only this material's diffuse colour is read later, as the colour given to each
        // multi-colour box segment.
        Arction.RenderingEngine.RenderingEngineBase.Material m = new Arction.RenderingEngine.RenderingEngineBase.Material();
        m.m_ambientColor = serie.m_material.m_material.m_ambientColor;
        m.m_diffuseColor = lineColor;
        m.m_specularColor = serie.m_material.m_material.m_specularColor;
        m.m_emissiveColor = serie.m_material.m_material.m_emissiveColor;
        m.m_fSpecularPower = serie.m_material.m_material.m_fSpecularPower;
        /// emulate light by changing color or use lighting, could cause serious slowing down but more realistic material
        bool useHighLinesLighting = serie.m_lineStyle.m_enumLineOptimization == LineOptimization.NormalWithShading;
        lineLightingEnable(useHighLinesLighting);
        m_rd.SetMaterial(m_view3D.m_materialBlackDefault);

        bool useTransparency = false;
        switch(serie.m_transparencyRenderMode)
        {
          case TransparencyRenderMode.ShaderApproximation:
            /// Shaders based approximation
            useTransparency = true;
            break;
          case TransparencyRenderMode.OrderingTriangles:
            /// Backup transparency ordering algorithm
            if(serie.m_bTransparencyDirty)
            {
              /// Backup transparency ordering, sorts triangles
              m_rd.Order3DTriangles(serie.m_drawDataLine, m_view3D.m_camera.m_mtxLookAt);
            }
            break;
          case TransparencyRenderMode.Unordered:
            /// no ordering
            break;
          default:
            break;
        }
        // Cleared here, once both the point and the line data have had their chance to be sorted
        // in this call.
        serie.m_bTransparencyDirty = false;

        /// DRAW
        updateSeriesTransform(serie);
        m_rd.DrawWith3DDrawData(serie.m_drawDataLine);

        /// revert highliht
        if(useHighlight)
        {
          if(serie.m_bMultiColorLine)
          {
            // A multi-colour line has per-vertex colours that the single previousColor can't give
            // back, so its draw data is freed instead of recoloured.
            serie.FreeDrawData();
          }
          else
          {
            m_rd.ChangeVerticeColors3D(serie.m_drawDataLine, previousColor);
          }
        }

        // With line optimization on and a solid pattern, each entry of m_qlinesTransform places
        // the shared box mesh m_driobj_box3D as one segment. A null or empty array skips this
        // step.
        if((serie.m_lineStyle.m_enumLineOptimization != LineOptimization.None) && (serie.m_lineStyle.m_enumPattern == LinePattern.Solid)
          && serie.m_qlinesTransform != null && serie.m_qlinesTransform.Count() > 0)
        {
          if(serie.m_bMultiColorLine)
          {
            for(int i = 0; i < serie.m_qlinesTransform.Length; i++)
            {
              m_rd.SetTransform(TransformState.World, serie.m_qlinesTransform[i]);
              // Index of the point whose colour this segment takes, looked up in the points array
              // of the active points type.
              int ind = serie.m_qVerticesForOptimizedLineMultiColor[i].Index;
              // Each segment uses the highlight colour if the line is highlighted, otherwise the
              // point colour for PointsColor or CompactPointsColor. For any other points type it
              // keeps the previous segment's colour, starting from lineColor.
              if(useHighlight)
              {
                m.m_diffuseColor = lineColor;
              }
              else if(serie.m_pointsType == PointsType3D.PointsColor)
              {
                m.m_diffuseColor = serie.m_points[ind].Color.cl();
              }
              else if(serie.m_pointsType == PointsType3D.CompactPointsColor)
              {
                m.m_diffuseColor = ColorRD.FromArgb(serie.m_pointsCompactColored[ind].Color);
              }

              /// changed point color
              m_rd.SetMaterial(m_view3D.m_materialBlackDefault);
              // The shared box mesh is recoloured before each draw, so after the loop it keeps the
              // last segment's colour.
              m_rd.ChangeVerticeColors3D(serie.m_driobj_box3D, m.m_diffuseColor);
              m_rd.DrawMesh(serie.m_driobj_box3D);
            }
          }
          else
          {
            /// highlight on the whole line, using one color
            if(useHighlight)
            {
              // The single-colour case recolours the box once for all segments and sets it back to
              // the style colour afterwards.
              m_rd.ChangeVerticeColors3D(serie.m_driobj_box3D, lineColor);
            }
            for(int i = 0; i < serie.m_qlinesTransform.Length; i++)
            {
              m_rd.SetTransform(TransformState.World, serie.m_qlinesTransform[i]);
              m_rd.DrawMesh(serie.m_driobj_box3D);
            }
            /// revert highlight
            if(useHighlight)
            {
              m_rd.ChangeVerticeColors3D(serie.m_driobj_box3D, previousColor);
            }
          }
        }

        // Turns anti-aliasing back on after a line drawn with LineAntialias.None.
        if(serie.m_lineStyle.m_enumAntiAliasing == LineAntialias.None)
        {
          m_rd.EnableAntiAlias(true);
        }
        if(useTransparency)
        {
          m_rd.RestoreFromBlendOITRendering();
        }
      }

      // DRAW series title
      m_rd.SetTransform(TransformState.World, m_mtxIdentity);
      // Sets unlit title state with black ambient and material; this runs even when no title is
      // drawn.
      m_rd.SetRenderState(RenderState.SpecularEnable, false);
      m_rd.SetRenderState(RenderState.Ambient, ColorRD.Black.ToArgb());
      m_rd.SetMaterial(m_view3D.m_materialBlackDefault);
      if(serie.m_title.m_bVisible && !string.IsNullOrEmpty(serie.m_title.m_strTitleText))
      {
        // OBS Calculate screen position
        Vector2 seriesScreen = m_view3D.WorldToScreenVector(new Vector3((float)serie.m_title.m_worldOffset.X, (float)serie.m_title.m_worldOffset.Y, (float)serie.m_title.m_worldOffset.Z), false);
        // Screen position of the title's world offset, truncated to whole pixels.
        PointInt p0 = new PointInt((int)seriesScreen.X, (int)seriesScreen.Y);

        var title = serie.m_title;

        // Measured only once after each layout reset at the top of the method, then reused.
        if(title.m_textLayout.IsEmpty)
        {
          /// auomatically set the size of the text
          title.m_textLayout = rdxnq(title.m_strTitleText, title.m_font);
        }

        BatchTextDrawItem item = new BatchTextDrawItem(title, title, title.m_strTitleText, 
          new Arction.RenderingDefinitions.PointFloat(p0.X, p0.Y), title.m_font, title.m_colorText, Alignment.Center, Alignment.Center, title.m_dAngle, ref title.m_textLayout);

        // Shadow items go into the list ahead of the title item itself.
        drawList.AddRange(title.m_shadow.GetTextDrawItemShadow(item));

        drawList.Add(item);

        m_rd.SetRenderState(RenderState.ZEnable, ZBufferType.UseZBuffer);
        // The background box is centred on the title point. For p0 (200, 100) and an 80 × 20
        // layout, the rectangle is (160, 90, 80, 20). It is drawn now, while the text waits in
        // drawList.
        RectangleRD rect = new RectangleRD(p0.X - title.m_textLayout.Width / 2, p0.Y - title.m_textLayout.Height / 2, title.m_textLayout.Width, title.m_textLayout.Height);
        DrawRoundRectangle(rect, new Arction.RenderingDefinitions.PointFloat(0.5f, 0.5f), title.m_fill, false, RectangleRD.Empty, title.m_dAngle, title.m_border.m_style, 
          (float)title.m_border.m_dWidth, title.m_border.m_colorLight, title.m_border.m_colorDark, false);
      }

      /// set states, old states or new state, whatsoever
      m_rd.DisableLights();
    }

    /// <summary>
    /// Load effect params for cuurent DX9 effect for LightningChart3D.fx
    /// </summary>
    internal void loadEffectParams(Arction.Wpf.ChartingMVVM.Series3D.PointLineSeries3D serie, int maxCountTriangle, int maxCountLine, int maxCountPoints, Arction.RenderingEngine.RenderingEngineBase.Material materialPoint)
    {
      // Builds the point effect once, sized by the triangle, line and point maximums passed from
      // renderSeries3D, and reuses it while it stays loaded.
      if(!m_rd.CurrentEffectLoaded())
      {
        m_rd.CurrentEffectSet(m_rd.LoadEffect(EffectFlags.Point, new int[] { maxCountTriangle, maxCountLine, maxCountPoints, 0 }));
      }
      // If no effect could be loaded, the parameters and the projection update below are skipped.
      if(m_rd.CurrentEffectLoaded())
      {
        // Uses the same 2D test as renderSeries3D. It selects the program type and sampler filter
        // values below; only bitmap shapes bind a texture.
        bool point2D = serie.m_pointStyle.m_shapeType == ShapeType.Shape2D && serie.m_pointStyle.m_shape2D != null;

        m_rd.CurrentEffectSetTechnique(EngineParameters.s_strTechniqueNamePoint);
        m_rd.CurrentEffectSetValue(EngineParameters.s_hVarTransformViewProject, m_view3D.m_camera.m_mtxViewProjection);
        m_rd.CurrentEffectSetValue(EngineParameters.s_hVarTransformView, m_view3D.m_camera.m_mtxLookAt);

        if(point2D)
        {
          if(serie.m_pointStyle.m_shape2D.m_enumShape == Shape.Bitmap)
          {
            m_rd.CurrentEffectSetValue(EngineParameters.s_hVarProgramType, 16);
            m_rd.CurrentEffectSetValue(EngineParameters.s_hVarSamplerFilter, 7);
            m_rd.CurrentEffectSetTexture(EngineParameters.s_hVarTextureBitmap, serie.m_pointStyle.m_shape2D.m_textureBitmap);
          }
          else
          {
            m_rd.CurrentEffectSetValue(EngineParameters.s_hVarProgramType, 0);
            m_rd.CurrentEffectSetValue(EngineParameters.s_hVarSamplerFilter, 6);
          }
        }
        else
        {
          m_rd.CurrentEffectSetValue(EngineParameters.s_hVarProgramType, 0);
          m_rd.CurrentEffectSetValue(EngineParameters.s_hVarSamplerFilter, 0);
          // 3D shapes also get the material's specular colour.
          m_rd.CurrentEffectSetValue(EngineParameters.s_hVarPointSpecularColor, materialPoint.m_specularColor.cl());
        }

        // SUPER HACK TO ADJUST TO LIGHT CALCULATION PROBLEM
        m_rd.CurrentEffectSetValue(EngineParameters.s_hVarOffsetX, (float)(-m_view3D.m_dimensions.m_dWidth / 2.0));
        // Each offset is minus half a view dimension: a width of 200 gives -100 on X, and Y and Z
        // follow the height and depth the same way.
        m_rd.CurrentEffectSetValue(EngineParameters.s_hVarOffsetY, (float)(-m_view3D.m_dimensions.m_dHeight / 2.0));
        m_rd.CurrentEffectSetValue(EngineParameters.s_hVarOffsetZ, (float)(-m_view3D.m_dimensions.m_dDepth / 2.0));

        // The fill mode parameter is 1 when rdxqb is set, otherwise 0.
        m_rd.CurrentEffectSetValue(EngineParameters.s_hVarFillMode, rdxqb ? 1 : 0);
        // Passes the screen size as the reciprocals of rdxkc and rdxkb; for example, 800 becomes
        // 0.00125.
        m_rd.CurrentEffectSetValue(EngineParameters.s_hVarScreenDimension, new Vector2(1.0f / rdxkc, 1.0f / rdxkb));

        // Passes the highlight emissive colour set in renderSeries3D, or transparent black
        // otherwise, which matches the cleared material.
        if(serie.IsHighlighted())
        {
          m_rd.CurrentEffectSetValue(EngineParameters.s_hVarColor, materialPoint.m_emissiveColor.cl());
        }
        else
        {
          m_rd.CurrentEffectSetValue(EngineParameters.s_hVarColor, new RawColor4(0, 0, 0, 0));
        }

        // Commits after all values are set; initProjectionMatrix then runs on the view.
        m_rd.CurrentEffectCommitChanges();

        initProjectionMatrix(m_view3D);
      }
    }

    #endregion

    #region renderSeries3DBar

    /// <summary>
    /// Collects the bars of all given series into one list, so boxes from different series are
    /// ordered by distance against each other. It then draws each box followed by its label and
    /// pointer.
    /// </summary>
    private void renderSeries3DBar(System.Collections.Generic.List<BarSeries3D> renders)
    {
      // Without the 3D view an error is reported and nothing is drawn.
      if(m_view3D == null)
      {
        DispatchError(MessageSeverity.RecoverableError, MessageType.NullReference, m_rd, "ChartViewPerspective", null, false, null);
        return;
      }

      List<BarMetrics> drawList = new System.Collections.Generic.List<BarMetrics>();
      foreach(BarSeries3D s in renders)
      {
        if(!s.m_bVisible)
          continue;

        // Layout
        if(s.m_bIsLayoutRequested)
        {
          if(s != null)
            s.RevalidateSeries(m_view3D);
          // After revalidation the bar metrics are rebuilt, and only then are they collected.
          s.RevalidateBars();
        }

        drawList.AddRange(s.m_qvBarMetrics);
      }

      foreach(BarMetrics drawItem in drawList)
      {
        // Computes each bar's camera distance from the look-at matrix before sorting, because comp
        // compares that value.
        drawItem.Calculate(m_view3D.m_camera.m_mtxLookAt);
      }

      Comparison<BarMetrics> c = comp;
      // The farthest bars come first, so nearer bars are drawn later, over them.
      drawList.Sort(c);

      List<Light3D> lightSource = lights(m_view3D);

      // SET
      m_rd.SetLighting(lightSource, m_view3D.m_camera.m_mtxLookAt);
      m_rd.SetTransform(TransformState.View, m_view3D.m_camera.m_mtxView);
      m_rd.SetTransform(TransformState.Projection, m_view3D.m_camera.m_mtxProjection);
      m_rd.SetRenderState(RenderState.SpecularEnable, true);

      // The viewport from the view layout is used to clip every bar.
      m_view3D.LayoutResetViewPort();
      RectangleRD viewport = m_view3D.m_viewPortCoordinates;
      m_rd.SetClipRect(viewport);

      foreach(BarMetrics sItem in drawList)
      {
        BarSeries3D serie = sItem.m_owner3DBar;
        // Set again for each bar, because label and pointer drawing switch it to the full rdxkc ×
        // rdxkb area.
        m_rd.SetViewPort(viewport);
        m_rd.SetTransform(TransformState.World, sItem.m_mtxBoxTransform);

        if(sItem.m_driobjBox != null)
        {
          m_rd.SetViewAndProjectionMatrix(m_view3D.m_camera.m_mtxViewProjection);

          // The series material is changed for highlighting, and its emissive colour is written
          // back after the box is drawn.
          Arction.RenderingEngine.RenderingEngineBase.Material m = serie.m_material.m_material;
          ColorRD emissive = m.m_emissiveColor;

          // Blink counts rdxjz up and uses rdxjh; any other highlight mode uses the default
          // highlight colour.
          if(sItem.m_owner3DBar.IsHighlighted())
          {
            ColorRD emColor;
            if(sItem.m_owner3DBar.m_mouseHighlight == Highlight.Blink)
            {
              serie.HighlightLastShow = true;
              rdxjz++;
              emColor = rdxjh;
            }
            else
            {
              serie.HighlightLastShow = true;
              emColor = DefaultColors.HighLight.cl();
            }

            // Uses the same weight of 50 as the points.
            m.m_emissiveColor = m.m_emissiveColor.CalculateGradient(emColor, 50);
          }
          else
          {
            serie.HighlightLastShow = false;
          }

          m_rd.SetMaterial(m);
          m_rd.SetRenderState(RenderState.ZEnable, ZBufferType.UseZBuffer);
          m_rd.SetRenderState(RenderState.SpecularEnable, true);
          if(sItem.m_driobjBox != null)
          {
            m_rd.DrawWith3DDrawData(sItem.m_driobjBox);
          }

          m_rd.SetRenderState(RenderState.SpecularEnable, false);
          m.m_emissiveColor = emissive;
        }

        // DRAW value label
        if(sItem.m_sLabelValue != null)
        {
          // The label is placed at the projection of the bar's bounding-box maximum corner, and
          // its text is written into the shared series label style before drawing.
          m_view3D.LayoutResetViewPort();
          Vector2 screenLabel = m_view3D.WorldToScreenVector(sItem.m_boundingBox.Maximum, false);
          serie.m_valueLabelStyle.m_strTitleText = sItem.m_sLabelValue;
          // With flat shading the text is drawn with Gouraud shading, and flat shading is set back
          // afterwards.
          if(m_view3D.m_bUseFlatShading)
            m_rd.SetRenderState(RenderState.ShadeMode, ShadeMode.Gouraud.cl());
          m_rd.SetViewPort(new RectangleRD(0, 0, rdxkc, rdxkb));
          m_view3D.LayoutResetViewPort();
          m_rd.SetViewAndProjectionMatrix(m_view3D.m_camera.m_mtxViewProjection);
          DrawText(new PointFloat(screenLabel.X, screenLabel.Y), serie.m_valueLabelStyle);
          if(m_view3D.m_bUseFlatShading)
            m_rd.SetRenderState(RenderState.ShadeMode, ShadeMode.Flat.cl());
          m_view3D.LayoutResetViewPort();
          m_rd.SetViewAndProjectionMatrix(m_view3D.m_camera.m_mtxViewProjection);
        }

        // DRAW value pointer
        if(sItem.m_valuePointer != null && sItem.m_valuePointer.m_bVisible)
        {
          // Same steps as the label, using the bar's own value pointer style.
          m_view3D.LayoutResetViewPort();
          Vector2 screenLabel = m_view3D.WorldToScreenVector(sItem.m_boundingBox.Maximum, false);
          if(m_view3D.m_bUseFlatShading)
            m_rd.SetRenderState(RenderState.ShadeMode, ShadeMode.Gouraud.cl());
          m_rd.SetViewPort(new RectangleRD(0, 0, rdxkc, rdxkb));
          m_view3D.LayoutResetViewPort();
          m_rd.SetViewAndProjectionMatrix(m_view3D.m_camera.m_mtxViewProjection);
          DrawText(new PointFloat(screenLabel.X, screenLabel.Y), sItem.m_valuePointer);
          if(m_view3D.m_bUseFlatShading)
            m_rd.SetRenderState(RenderState.ShadeMode, ShadeMode.Flat.cl());
          m_view3D.LayoutResetViewPort();
          m_rd.SetViewAndProjectionMatrix(m_view3D.m_camera.m_mtxViewProjection);
        }
      }

      // RESET 
      if(m_view3D.m_bUseFlatShading)
        m_rd.SetRenderState(RenderState.ShadeMode, ShadeMode.Gouraud.cl());
      if(m_view3D.m_bUseFlatShading)
        m_rd.SetRenderState(RenderState.ShadeMode, ShadeMode.Flat.cl());
      // Leaves depth testing on, the identity world transform, no specular, black ambient and
      // material, and lights off for the next routine.
      m_rd.SetRenderState(RenderState.ZEnable, ZBufferType.UseZBuffer);
      m_rd.SetTransform(TransformState.World, m_mtxIdentity);
      m_rd.SetRenderState(RenderState.SpecularEnable, false);
      m_rd.SetRenderState(RenderState.Ambient, ColorRD.Black.ToArgb());
      m_rd.SetMaterial(m_view3D.m_materialBlackDefault);
      m_rd.DisableLights();
    }

    /// <summary>
    /// Orders bars by descending camera distance. For distances 5 and 9, comp(5, 9) returns 1, so
    /// the bar at 9 sorts first; equal distances return 0.
    /// </summary>
    private int comp(BarMetrics a, BarMetrics b)
    {
      if(a.m_fCameraDistance < b.m_fCameraDistance)
      {
        return 1;
      }
      else if(b.m_fCameraDistance < a.m_fCameraDistance)
      {
        return -1;
      }
      else
      {
        return 0;
      }
    }

    #endregion

    #region renderSeries3DMeshModel

    /// <summary>
    /// Draws the mesh models of one rendering order in two passes. The first pass revalidates and
    /// counts the visible models; the second sets shared device state once and then draws each
    /// model.
    /// </summary>
    void renderSeries3DMeshModel(MeshModelRenderingOrder order)
    {
      List<MeshModel> qMeshModels3D = m_view3D.GetMeshModelsForRendering();
      int meshecCountVisible = 0;
      foreach(MeshModel model in qMeshModels3D)
      {
        if(model == null || !model.m_bVisible || model.m_meshModelRenderingOrder != order)
          continue;

        // Rebuilds a model when a layout is pending or its engine mesh or that mesh's draw data is
        // missing.
        if(model.m_bIsLayoutRequested || model.m_driobj_meshModel == null || model.m_driobj_meshModel.DrawData == null)
        {
          model.RevalidateSeries(m_view3D);
          model.RevalidateModel();
        }

        meshecCountVisible++;
      }

      // With no visible model of this order, no device state is changed.
      if(meshecCountVisible == 0)
        return;

      /// =============== SET Renderer for DirectX 9 & 11 =============
      List<Light3D> lightSource = lights(m_view3D);
      m_rd.SetLighting(lightSource, m_view3D.m_camera.m_mtxLookAt);
      m_rd.SetTransform(TransformState.View, m_view3D.m_camera.m_mtxView);
      m_rd.SetTransform(TransformState.Projection, m_view3D.m_camera.m_mtxProjection);
      m_rd.SetRenderState(RenderState.ZEnable, ZBufferType.UseZBuffer);
      // Uses anisotropic min and mag filtering without mip filtering for every model in the pass.
      m_rd.SetSamplerState(0, SamplerState.BorderColor, 0);
      m_rd.SetSamplerState(0, SamplerState.MagFilter, TextureFilter.Anisotropic);
      m_rd.SetSamplerState(0, SamplerState.MinFilter, TextureFilter.Anisotropic);
      m_rd.SetSamplerState(0, SamplerState.MipFilter, TextureFilter.None);
      
      foreach(MeshModel model in qMeshModels3D)
      {
        // If mesh module fails to load, it's not added to the list and null called
        // If directX fails to create mesh, null is called
        if(model == null || !model.m_bVisible || model.m_meshModelRenderingOrder != order || model.m_driobj_meshModel == null)
        {
          continue;
        }

        // An empty cChangeColor is what DrawEngineMesh receives for a model that is not
        // highlighted; empty fill or wire colours mean there is nothing to write back.
        ColorRD cFill = ColorRD.Empty;
        ColorRD cWire = ColorRD.Empty;
        ColorRD cChangeColor = ColorRD.Empty;
        ColorRD cHighlight = ColorRD.Empty;

        /// Set 3D texture addressing
        {
          // The model's own texture addressing mode applies on all three axes, and its normal cull
          // mode is set for the draw.
          m_rd.SetSamplerState(0, SamplerState.AddressU, model.m_textureAddressingMode);
          m_rd.SetSamplerState(0, SamplerState.AddressV, model.m_textureAddressingMode);
          m_rd.SetSamplerState(0, SamplerState.AddressW, model.m_textureAddressingMode);
        }
        m_rd.SetRenderState(RenderState.CullMode, model.m_cullModeNormal);

        m_rd.SetTransform(TransformState.World, model.m_mtxTransform);

        /// Fill
        if(model.m_bRenderFill && model.m_driobj_meshModel != null)
        {
          // The fill and wire emissive colours are captured before drawing and written back
          // afterwards, so the stored materials keep their values for the next frame.
          cFill = model.m_driobj_meshModel.Material.m_material.m_emissiveColor;
        }
        /// Wire
        if(model.m_bRenderWireframe)
        {
          // The wire colour material is refreshed before its emissive colour is captured. It may
          // stay null, in which case there is nothing to restore.
          model.UpdateTransparentColorWire();
          if(model.m_driobjTransparentColor != null)
          {
            cWire = model.m_driobjTransparentColor.Material.m_material.m_emissiveColor;
          }
        }

        /// Highlight
        if(model.IsHighlighted())
        { 
          // Uses the same Blink or default choice as the bars, but the gradient below uses a
          // weight of 25.
          if(model.m_mouseHighlight == Highlight.Blink)
          {
            rdxjz++;
            cHighlight = rdxjh;
          }
          else
          {
            cHighlight = DefaultColors.HighLight.cl();
          }

          if(model.m_driobj_meshModel != null)
          {
            cChangeColor = model.m_driobj_meshModel.Material.m_material.m_emissiveColor.CalculateGradient(cHighlight, 25);
          }
        }

        /// Normal Mesh
        if(model.m_driobj_meshModel != null)
        {
          // Draws fill, wireframe or both in one call, using the separate wire cull mode, the
          // model's shade mode and the highlight colour.
          m_rd.DrawEngineMesh(model.m_driobj_meshModel, model.m_driobjTransparentColor, model.m_bRenderFill, model.m_bRenderWireframe, model.m_cullModeWire, model.m_shadeMode.cl(), cChangeColor);

          if(!cFill.IsEmpty)
            model.m_driobj_meshModel.Material.m_material.m_emissiveColor = cFill;
        }
        /// Wire mesh
        if(!cWire.IsEmpty && model.m_driobjTransparentColor != null)
        {
          /// if not empry
          model.m_driobjTransparentColor.Material.m_material.m_emissiveColor = cWire;
        }
      } /// foreach end

      /// reset
      m_rd.SetTransform(TransformState.World, m_mtxIdentity);
      // Leaves Gouraud shading and no culling; the lights stay as set at the start of the pass.
      m_rd.SetRenderState(RenderState.ShadeMode, ShadeMode.Gouraud.cl());
      m_rd.SetRenderState(RenderState.CullMode, Arction.RenderingDefinitions.Cull.None);
      m_rd.SetMaterial(m_view3D.m_materialBlackDefault);
    }

    #endregion
  }
}

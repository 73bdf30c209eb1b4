/*
 * Supplies 3D rendering helpers for the chart control: minor tick values for 3D axes,
 * screen-to-ray conversion, back-to-front ordering of walls, and drawing of volume models, walls,
 * 3D series and bar series through the shared renderer m_rd and the 3D view m_view3D. The draw
 * helpers set renderer state (transforms, lighting, culling, Z-buffer, blending) before issuing
 * draws and restore it afterwards, so the next helper starts from a known state. Render3DSeries
 * loads the shader effect lazily on the first surface series; the palette helpers then write
 * effect variables by name. The culling flag rdxqb and the cached matrices m_oldView and
 * m_oldProjection are shared across calls.
 */
#pragma warning disable 1591



namespace Arction.Wpf.ChartingMVVM

{
	using System;
using System.Collections.Generic;
using System.Drawing;
using Arction.DirectX;
using Arction.Wpf.ChartingMVVM;
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.Series3D;
using Arction.Wpf.ChartingMVVM.Views.View3D;
    #region LightningChart
	public sealed partial class LightningChart : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable

	{

        #region Methods

        // Private Methods

        /// <summary>
        /// Create minor tick values between and around the given major tick values.
        /// </summary>
        /// <param name="majorValues">Major tick values.</param>
        /// <param name="axis">Axis to get division and range settings from.</param>
        /// <returns>Minor tick values.</returns>
        private double[] CreateMinorTickValues(
      double[] majorValues,
      Axis3DBase axis)
        {
            // Null input or fewer than two majors gives an empty array, because every step below
            // is derived from the spacing between two neighbouring majors.
            if (majorValues == null)
            {
                return new double[0];
            }
            int majorCount = majorValues.Length;
            if (majorCount < 2)
            {
                return new double[0];
            }
            // Capacity is one full set of divisions per major interval, plus one set before the
            // first major and one after the last. For example, 3 majors with 5 divisions gives 2*5
            // + 2*5 = 20 slots. With zero divisions the length is 0, every loop is skipped, and an
            // empty array results.
            int length = (majorCount - 1) * axis.m_iMinorDivCount + 2 * axis.m_iMinorDivCount;
            double[] minorValues = new double[length];
            int count = 0;
            double value;
            double step = 0.0;
            double start;
            int firstDivision = 0;
            // Division 0 falls exactly on a major value, so when major ticks are drawn it is
            // skipped to avoid a minor tick on top of a major tick.
            if (axis.m_majorTickStyle != null && axis.m_majorTickStyle.m_bVisible)
                firstDivision = 1;
            // Fills each interval with start + k*step in ascending order. For majors {0,10,20}
            // with 5 divisions and visible major ticks, step is 2 and the values are 2,4,6,8 and
            // 12,14,16,18.
            for (int major = 0; major < majorCount - 1; ++major)
            {
                start = majorValues[major];
                step = (majorValues[major + 1] - start) / (double)axis.m_iMinorDivCount;
                for (int division = firstDivision; division < axis.m_iMinorDivCount; ++division)
                {
                    value = start + (double)division * step;
                    minorValues[count] = (value);
                    ++count;
                }
            }
            // On a linear scale the extension below the first major reuses the first interval's
            // spacing. On a logarithmic scale the step is the first major divided by the division
            // count; for a first major of 10 and 5 divisions the step is 2.
            step = axis.m_scaleType != ScaleType.Logarithmic ? (majorValues[1] - majorValues[0]) / (double)axis.m_iMinorDivCount : majorValues[0] / (double)axis.m_iMinorDivCount;
            for (int division = 0; division < axis.m_iMinorDivCount; ++division)
            {
                // Walks downward from one step below the first major, so values here come out in
                // descending order. Only values not below the axis minimum are kept; with majors
                // {0,10,20} and minimum -5, only -2 and -4 survive.
                value = majorValues[0] - step - division * step;
                if (value >= axis.m_dMinimum)
                {
                    minorValues[count] = value;
                    ++count;
                }
            }
            // On a linear scale the extension above the last major reuses the last interval's
            // spacing. On a logarithmic scale the step is the last major times the log base
            // divided by the division count, spanning the next decade; for a last major of 100,
            // base 10 and 5 divisions the step is 200.
            step = axis.m_scaleType != ScaleType.Logarithmic ? (majorValues[majorCount - 1] - majorValues[majorCount - 2]) / (double)axis.m_iMinorDivCount : majorValues[majorCount - 1] * axis.m_dLogBase / (double)axis.m_iMinorDivCount;
            // Unlike the lower extension this starts at firstDivision, so with hidden major ticks
            // the last major value itself is emitted. Only values not above the axis maximum are
            // kept.
            for (int division = firstDivision; division < axis.m_iMinorDivCount; ++division)
            {
                value = majorValues[majorCount - 1] + (double)division * step;
                if (value <= axis.m_dMaximum)
                {
                    minorValues[count] = (value);
                    ++count;
                }
            }
            // The result is grouped as interior values, then the lower extension (descending),
            // then the upper extension, and is not sorted overall. The array is trimmed to the
            // number of slots actually written, since range filtering can leave the end slots
            // unused.
            if (count < length * 2)
                Array.Resize<double>(ref minorValues, count);
            return minorValues;
        }

        /// <summary>
        /// Convert a point in 2D space to a ray in 3D space.
        /// </summary>
        /// <param name="screenPoint2D">Point in 2D space that will be converted to the 3D ray.</param>
        /// <param name="mtxWorld">World coordinates matrix.</param>
        /// <param name="mtxProjection">Projection matrix.</param>
        /// <returns>Ray in 3D space that maps to the given point in the 2D space.</returns>
        internal SharpDX.Ray ScreenPointToRay(SharpDX.Vector2 screenPoint2D, SharpDX.Matrix mtxWorld, SharpDX.Matrix mtxProjection)
        {
            // Width and height are computed from those fields; a screen coordinate of 0 maps to
            // the left or top edge of this area.
            float width = (float)(rdxkc - rdxri - rdxrk);
            float height = (float)(rdxkb - rdxrj - rdxrl);
            float scaleX = mtxProjection[0, 0];
            float scaleY = mtxProjection[1, 1];
            // Maps the pixel to normalized device range -1..1, then divides by the projection's X
            // scale to get a view-space slope at depth 1. For example, X = width/2 gives 0, the
            // centre line.
            float viewX = (float)((2.0 * screenPoint2D.X / width - 1.0) / scaleX);
            // Screen Y grows downward while device Y grows upward, hence the negated term. Y = 0
            // gives +1 before dividing by the projection's Y scale.
            float viewY = (float)((-2.0 * screenPoint2D.Y / height + 1.0) / scaleY);
            SharpDX.Vector3 position;
            SharpDX.Vector3 direction;
            SharpDX.Vector3 origin = new SharpDX.Vector3(0.0f, 0.0f, 0.0f);
            SharpDX.Vector3 viewDirection = new SharpDX.Vector3(viewX, viewY, 1f);
            // The ray starts at the view-space origin, mapped back through the inverse of the
            // passed matrix to obtain its position in the target space.
            SharpDX.Matrix inverse = SharpDX.Matrix.Invert(mtxWorld);
            SharpDX.Vector3.TransformCoordinate(ref origin, ref inverse, out position);
            // TransformNormal ignores the matrix translation, so only the direction is rotated and
            // scaled. Normalizing gives the ray a unit direction.
            direction = SharpDX.Vector3.TransformNormal(viewDirection, inverse);
            direction.Normalize();
            return new SharpDX.Ray(position, direction);
        }

        /// <summary>
        /// Calculate distance to walls from camera and discard walls that are rejected for the camera position.
        /// </summary>
        /// <param name="walls">Walls to sort.</param>
        /// <returns>List of walls sorted from farthest to nearest.</returns>
        private List<WallBase> SortWallsByDistance(List<WallBase> walls, float minDistance)
        {
            // First pass: each wall's distance from the camera position is written into its xmint
            // field, which CompareWallDistance reads during sorting.
            SharpDX.Vector3 position = this.m_view3D.m_camera.xmijf;
            foreach (WallBase wallBase in walls)
                this.m_rd.CalculateWallDistance(wallBase.xmino, ref position, ref wallBase.xmint);
            List<WallBase> list = new List<WallBase>();
            foreach (WallBase wallBase in walls)
            {
                // Walls for which spcde returns true at the camera position are left out of the
                // result. The input list itself is neither filtered nor reordered.
                if (!wallBase.spcde(position))
                    list.Add(wallBase);
            }
            // Sorting by descending distance puts the farthest wall first, so drawing in list
            // order paints nearer walls over farther ones.
            Comparison<WallBase> comparison = new Comparison<WallBase>(LightningChart.CompareWallDistance);
            list.Sort(comparison);
            return list;
        }

        private static int CompareWallDistance(WallBase wall1, WallBase wall2)
        {
            // Returns -1 when wall1 is farther, so larger distances sort earlier. Equal distances
            // return 0.
            if ((double)wall1.xmint > (double)wall2.xmint)
                return -1;
            return (double)wall1.xmint == (double)wall2.xmint ? 0 : 1;
        }

        /// <summary>
        /// Render volume models.
        /// </summary>
        private void RenderVolumeModels()
        {
            // First pass: rebuilds the visible models that need it and counts those with draw data
            // available.
            List<VolumeModel> volumeModelList = this.m_view3D.ixlqa();
            int volumeCount = 0;
            foreach (VolumeModel volumeModel in volumeModelList)
            {
                if (volumeModel.m_bVisible)
                {
                    // A model counts as highlighted only when it is the one stored in xmidx.hqqbf
                    // and its mouse highlight mode is not None. It is then darkened by 0.1 per
                    // channel.
                    bool flag = this.m_view3D.xmidx.hqqbf == volumeModel && volumeModel.m_mouseHighlight != MouseHighlightArea.None;
                    PointRGB darkness = volumeModel.Darkness;
                    if (flag)
                        volumeModel.Darkness = new PointRGB(darkness.R - 0.1f, darkness.G - 0.1f, darkness.B - 0.1f);
                    // A rebuild runs when the model is flagged by xmili or has no draw data yet.
                    // Because the darkened value is in place at this point, the rebuild sees the
                    // highlight colour.
                    if (volumeModel.xmili || volumeModel.xminn == null)
                    {
                        if (volumeModel != null)
                            volumeModel.yspxo(this.m_view3D);
                        volumeModel.xyunj();
                        if (flag)
                        {
                            if (volumeModel.Darkness != null)
                                volumeModel.Darkness.Dispose();
                            // After the rebuild, the temporary darkened PointRGB is disposed and
                            // the original darkness is put back.
                            volumeModel.Darkness = darkness;
                        }
                    }
                    if (volumeModel.xminn != null)
                        ++volumeCount;
                }
            }
            // Returning here when no model has draw data leaves lighting and transforms untouched.
            if (volumeCount <= 0)
                return;
            bool flag1 = false;
            this.m_rd.SetLighting(cslyc(this.m_view3D), this.m_view3D.m_camera.xmijf);
            // View and projection are uploaded only when the camera matrices differ from the
            // cached copies. flag1 tells DrawVolume that they changed on this call.
            if (this.m_view3D.m_camera.xmijd != this.m_oldView || this.m_view3D.m_camera.xmijg != this.m_oldProjection)
            {
                this.m_rd.SetTransform(TransformState.View, this.m_view3D.m_camera.xmijd);
                this.m_rd.SetTransform(TransformState.Projection, this.m_view3D.m_camera.xmijg);
                this.m_oldView = this.m_view3D.m_camera.xmijd;
                this.m_oldProjection = this.m_view3D.m_camera.xmijg;
                flag1 = true;
            }
            // Second pass: each visible model with draw data is drawn under its own world matrix
            // xmilh.
            foreach (VolumeModel volumeModel in volumeModelList)
            {
                if (!volumeModel.m_bVisible || volumeModel.xminn == null)
                    continue;
                this.m_rd.SetTransform(TransformState.World, volumeModel.xmilh);
                this.m_rd.DrawVolume(volumeModel.xminn, flag1);
            }
            // Resets the world transform to identity so later draws are not moved by the last
            // volume's matrix.
            this.m_rd.SetTransform(TransformState.World, this.m_mtxIdentity);
        }

        /// <summary>
        /// Render wall.
        /// </summary>
        /// <param name="wall">Wall.</param>
        private void RenderWall(WallBase wall)
        {
            // Invisible walls are skipped before any preparation work is done.
            if (!wall.m_bVisible)
            {
                return;
            }
            // Builds wall data against the view when xmhzh is missing, and runs spccp when xmili
            // is set. RenderWallOverlays repeats these steps, so whichever of the two runs first
            // does the preparation.
            if (wall.xmhzh == null)
            {
                wall.yspxo(this.m_view3D);
            }
            if (wall.xmili)
            {
                wall.spccp();
            }
            // The wall's material is set before its main draw data xmino is drawn.
            this.m_rd.SetMaterial(wall.m_material.xmiig);
            this.m_rd.DrawWith3DDrawData(wall.xmino);
        }

        /// <summary>
        /// Render the additional draw data of a wall.
        /// </summary>
        /// <param name="wall">Wall.</param>
        private void RenderWallOverlays(WallBase wall)
        {
            if (!wall.m_bVisible)
            {
                return;
            }
            if (wall.xmhzh == null)
            {
                wall.yspxo(this.m_view3D);
            }
            if (wall.xmili)
            {
                wall.spccp();
            }
            // Draws up to four optional overlay draw sets in a fixed order: xminq, xmins, xminp,
            // then xminr. Null sets are skipped.
            if (wall.xminq != null)
            {
                this.m_rd.DrawWith3DDrawData(wall.xminq);
            }
            if (wall.xmins != null)
            {
                this.m_rd.DrawWith3DDrawData(wall.xmins);
            }
            if (wall.xminp != null)
            {
                this.m_rd.DrawWith3DDrawData(wall.xminp);
            }
            if (wall.xminr == null)
            {
                return;
            }
            this.m_rd.DrawWith3DDrawData(wall.xminr);
        }

        /// <summary>
        /// Apply palette data to the current effect object.
        /// </summary>
        /// <param name="palette">Palette to apply.</param>
        private void ApplyPaletteToEffect(ValueRangePalette palette)
        {
            if (palette == null)
            {
                return;
            }
            int paletteLength = 0;
            // When the number of entries in xmicd differs from the number of steps (a null step
            // list counts as 0), kjwon is called before any entry is read.
            if (palette.xmicd.Count != ((palette.m_listSteps != null ? palette.m_listSteps.Count : 0)))
                palette.kjwon();
            int count = palette.xmicd.Count;
            for (int index = 0; index < count; ++index)
            {
                // Each entry fills one shader array element: its max value goes into the .w
                // component and its colour into .rgb.
                this.m_rd.CurrentEffectSetValue("g_PaletteColors[" + index.ToString() + "].w", (float)palette.xmicd[index].m_dMaxValue);
                this.m_rd.CurrentEffectSetValue<SharpDX.Mathematics.Interop.RawColor4>("g_PaletteColors[" + index.ToString() + "].rgb", palette.xmicd[index].xmhzk.jdpel());
                ++paletteLength;
            }
            // The uploaded length equals the number of entries written. Commit pushes all the
            // values to the effect.
            this.m_rd.CurrentEffectSetValue("g_PaletteLength", paletteLength);
            this.m_rd.CurrentEffectCommitChanges();
        }

        /// <summary>
        /// Set wireframe palette to current effect when the surface's wireframe is paletted.
        /// </summary>
        /// <param name="surface">Surface to get parameters from.</param>
        private void ApplyWireframePaletteToEffect(SurfaceSeries3DBase surface)
        {
            int num = 0;
            bool isPaletted = false;
            // Only three series types can use a wireframe palette. For waterfall series, only the
            // WireframePalettedByY and WireframePalettedByValue styles qualify.
            if (surface is WaterfallSeries3D)
            {
                WaterfallWireframeType wireframeStyle = ((WaterfallSeries3D)surface).m_wireframeStyle;
                if (wireframeStyle == WaterfallWireframeType.WireframePalettedByY || wireframeStyle == WaterfallWireframeType.WireframePalettedByValue)
                    isPaletted = true;
            }
            else if (surface is SurfaceGridSeries3D)
            {
                SurfaceWireframeType3D wireframeType = ((SurfaceGridSeries3D)surface).m_wireframeType;
                // Grid and mesh surfaces qualify with either dots or wireframe, paletted by Y or
                // by value.
                if (wireframeType == SurfaceWireframeType3D.DotsPalettedByY || wireframeType == SurfaceWireframeType3D.WireframePalettedByY || (wireframeType == SurfaceWireframeType3D.DotsPalettedByValue || wireframeType == SurfaceWireframeType3D.WireframePalettedByValue))
                    isPaletted = true;
            }
            else if (surface is SurfaceMeshSeries3D)
            {
                SurfaceWireframeType3D wireframeType = ((SurfaceMeshSeries3D)surface).m_wireframeType;
                if (wireframeType == SurfaceWireframeType3D.DotsPalettedByY || wireframeType == SurfaceWireframeType3D.WireframePalettedByY || (wireframeType == SurfaceWireframeType3D.DotsPalettedByValue || wireframeType == SurfaceWireframeType3D.WireframePalettedByValue))
                    isPaletted = true;
            }
            // Series of any other type or style leave the effect untouched.
            if (!isPaletted)
                return;
            // Unlike ApplyPaletteToEffect, there is no step-count check and no commit here.
            // Entries go into g_WireframePaletteColors with the max value in .w and the colour in
            // .rgb.
            int count = surface.m_palette.xmicd.Count;
            for (int index = 0; index < count; ++index)
            {
                this.m_rd.CurrentEffectSetValue("g_WireframePaletteColors[" + index.ToString() + "].w", (float)surface.m_palette.xmicd[index].m_dMaxValue);
                this.m_rd.CurrentEffectSetValue<SharpDX.Mathematics.Interop.RawColor4>("g_WireframePaletteColors[" + index.ToString() + "].rgb", surface.m_palette.xmicd[index].xmhzk.jdpel());
                ++num;
            }
            this.m_rd.CurrentEffectSetValue("g_WireframePaletteLength", num);
        }

        /// <summary>
        /// Render 3D series and bar series.
        /// </summary>
        /// <param name="textElements">List of elements containing text to be rendered that this method creates.</param>
        private void Render3DSeries(out List<BatchTextDrawItem> textElements, int effectParam1, int effectParam2, int effectParam3)
        {
            List<SeriesBase3D> all3DSeries = this.m_view3D.GetAll3DSeries();
            // textElements is always assigned a new list, even when there are no series. Text
            // items from all rendered series are appended to it.
            textElements = new List<BatchTextDrawItem>();
            List<Light3D> listLights = cslyc(this.m_view3D);

            // Depth testing and additive blending are set once before the loop, and the Z-buffer
            // mode is restored after every series.
            m_rd.SetRenderState<ZBufferType>(RenderState.ZBufferType, ZBufferType.DiscardIfOccludedByInCurrentScene);
            m_rd.SetRenderState<BlendOperation>(RenderState.BlendOperation, BlendOperation.Add);
            foreach (SeriesBase3D series3D in all3DSeries)
            {
                // Every series is prepared against the view and gets lighting and alpha blending,
                // including types that have no draw branch below.
                series3D.yspxo(this.m_view3D);
                this.m_rd.SetLighting(listLights, this.m_view3D.m_camera.xmijf);
                this.m_rd.SetRenderState(RenderState.AlphaBlendEnable, true);
                if (series3D is PointLineSeries3D)
                {
                    // When rdxqb is set, culling is disabled while points and lines are drawn,
                    // then set back to Counterclockwise.
                    if (this.rdxqb)
                    {
                        this.m_rd.SetRenderState(RenderState.CullMode, Cull.None);
                    }
                    this.m_rd.SetRenderState(RenderState.ZBufferType, ZBufferType.DiscardIfOccludedByInCurrentScene);
                    this.cslyh(false);
                    List<BatchTextDrawItem> list = new List<BatchTextDrawItem>();
                    // effectParam1 to effectParam3 are forwarded to the point/line renderer; text
                    // items it produces are collected.
                    this.cslzl(series3D as PointLineSeries3D, out list, effectParam1, effectParam2, effectParam3);
                    textElements.AddRange(list);
                    if (this.rdxqb)
                    {
                        this.m_rd.SetRenderState(RenderState.CullMode, Cull.Counterclockwise);
                    }
                }
                else if (series3D is SurfaceSeries3DBase)
                {
                    // The surface effect is loaded only when none is current, and the same three
                    // parameters are passed with a trailing 0.
                    if (!this.m_rd.CurrentEffectLoaded())
                    {
                        this.m_rd.CurrentEffectSet(this.m_rd.LoadEffect(EffectFlags.Culling, new int[4]
            {
              effectParam1,
              effectParam2,
              effectParam3,
              0
            }));
                        if (this.m_rd.CurrentEffectLoaded())
                        {
                            // Initial shader values: the surface technique, the eye matrix and
                            // position, a zero palette length, and the reverse-normals flag from
                            // rdxqb.
                            this.m_rd.CurrentEffectSetTechnique("SurfaceSeries");
                            this.m_rd.CurrentEffectSetValue("g_mtxEyeMatrix", this.m_view3D.m_camera.xmijn);
                            this.m_rd.CurrentEffectSetValue("g_vEyePosition", this.m_view3D.m_camera.xmijf);
                            this.m_rd.CurrentEffectSetValue("g_iPaletteLength", 0);
                            // The shifts are minus half of each view dimension, centring the model
                            // box on the origin; a width of 100 gives shiftX = -50.
                            this.m_rd.CurrentEffectSetValue("shiftX", (float)(-this.m_view3D.m_dimensions.m_dWidth / 2.0));
                            this.m_rd.CurrentEffectSetValue("shiftY", (float)(-this.m_view3D.m_dimensions.m_dHeight / 2.0));
                            this.m_rd.CurrentEffectSetValue("shiftZ", (float)(-this.m_view3D.m_dimensions.m_dDepth / 2.0));
                            this.m_rd.CurrentEffectSetValue("g_bReverseNormals", this.rdxqb ? 1 : 0);
                            this.m_rd.CurrentEffectCommitChanges();
                            this.cslyg(this.m_view3D);
                        }
                    }
                    List<BatchTextDrawItem> seriesTextElements = new List<BatchTextDrawItem>();
                    this.m_rd.SetRenderState(RenderState.CullMode, Cull.None);
                    // If loading failed, an Information message is posted and fixed-function
                    // lighting, view and projection are set, so the surface is drawn through that
                    // path.
                    if (!this.m_rd.CurrentEffectLoaded())
                    {
                        this.cslvn(MessageSeverity.Information, MessageType.ShaderModel3NotSupported, (IChartNode)this, "Surface series", "", false, (object)null);
                        this.m_rd.SetLighting(listLights, this.m_view3D.m_camera.xmijf);
                        this.m_rd.SetTransform(TransformState.View, this.m_view3D.m_camera.xmijd);
                        this.m_rd.SetTransform(TransformState.Projection, this.m_view3D.m_camera.xmijg);
                    }
                    SurfaceSeries3DBase surfaceSeries3Dbase = series3D as SurfaceSeries3DBase;
                    // A surface can opt out of depth testing; otherwise it is discarded where
                    // occluded.
                    if (surfaceSeries3Dbase.m_bDisableZTest)
                    {
                        this.m_rd.SetRenderState(RenderState.ZBufferType, ZBufferType.DisableDepthTest);
                    }
                    else
                    {
                        this.m_rd.SetRenderState(RenderState.ZBufferType, ZBufferType.DiscardIfOccludedByInCurrentScene);
                    }
                    // Lighting suppression follows the surface setting while it draws. Culling was
                    // turned off above and is restored to Counterclockwise afterwards.
                    this.cslyh(surfaceSeries3Dbase.m_bSuppressLighting);
                    this.cslzk(surfaceSeries3Dbase, out seriesTextElements);
                    this.m_rd.SetRenderState(RenderState.CullMode, Cull.Counterclockwise);
                    textElements.AddRange(seriesTextElements);
                }
                
                // These resets give the next series the default depth mode and lighting, whatever
                // the previous branch changed.
                this.m_rd.SetRenderState<ZBufferType>(RenderState.ZBufferType, ZBufferType.DiscardIfOccludedByInCurrentScene);
                this.cslyh(false);
            }

            // Bar series are drawn after all other 3D series, with the same culling toggle driven
            // by rdxqb.
            List<BarSeries3D> barSeriesList = this.m_view3D.ixlpy();

            if (barSeriesList.Count > 0)
            {
                if (this.rdxqb)
                {
                    this.m_rd.SetRenderState(RenderState.CullMode, Cull.None);
                }
                // cslzt and then cslzn are each called with the full bar list.
                this.cslzt(barSeriesList);
                this.cslzn(barSeriesList);
                if (this.rdxqb)
                {
                    this.m_rd.SetRenderState(RenderState.CullMode, Cull.Counterclockwise);
                }
            }

        }
       
        private void PrepareBlendOIT()
        {
            // Covers a rectangle from the origin to rdxkc by rdxkb. The shader-approximation
            // argument is always false here.
            this.m_rd.PrepareRenderWithBlendOIT(new RectangleRD(0.0f, 0.0f, (float)this.rdxkc, (float)this.rdxkb), false);
            this.m_rd.SetRenderState(RenderState.SeparateAlphaBlendEnable, false);
            this.m_rd.SetRenderState(RenderState.AlphaBlendEnable, true);
            this.m_rd.SetRenderState(RenderState.BlendOperation, BlendOperation.Add);
            this.m_rd.SetRenderState(RenderState.BlendOperationAlpha, BlendOperation.Add);
            // Source One with destination InverseSourceAlpha composites premultiplied colour:
            // result = src + dst*(1 - srcAlpha). A source alpha of 0.25 keeps 75% of what is
            // behind it.
            this.m_rd.SetRenderState(RenderState.SourceBlend, BlendOption.One);
            this.m_rd.SetRenderState(RenderState.SourceBlendAlpha, BlendOption.One);
            this.m_rd.SetRenderState(RenderState.DestinationBlend, BlendOption.InverseSourceAlpha);
            this.m_rd.SetRenderState(RenderState.DestinationBlendAlpha, BlendOption.InverseSourceAlpha);
        }


        /// <summary>
        /// Prepare blended order-independent transparency rendering for a chart node.
        /// </summary>
        /// <param name="node">Chart node to be rendered.</param>
        private void PrepareBlendOITForNode(ChartNode node)
        {
            RectangleRD rect = new RectangleRD(0.0f, 0.0f, (float)this.rdxkc, (float)this.rdxkb);
            bool flag2 = false;
            // Only a 3D series whose transparency mode is ShaderApproximation requests the
            // approximation; any other node gets false.
            if (node is SeriesBase3D)
                flag2 = (node as SeriesBase3D).m_transparencyRenderMode == TransparencyRenderMode.ShaderApproximation;
            this.m_rd.PrepareRenderWithBlendOIT(rect, flag2);
            // This method only sets rdxka, never clears it, so once any node here asks for the
            // approximation the flag stays true.
            this.rdxka |= flag2;
        }

        #endregion Methods

    }
    #endregion
}

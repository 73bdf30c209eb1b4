/*
 * Renders the polar view into the back buffer: series, sector shapes, event markers and
 * annotations. Series, sectors and event markers are drawn axis by axis. Each pass walks
 * m_viewPolar.m_listAxesPolar in order and draws only the items bound to the current axis, so axis
 * order decides draw order. Series and sectors blend their colors for mouse highlight, and the
 * series blends are undone after drawing. Both use the stencil buffer of m_rd to clip to the graph
 * or around the inner circle. Sector titles, event marker texts and annotations are gathered into
 * BatchTextDrawItem lists and drawn with DrawRotatedStringBatch.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using Arction.Wpf.ChartingMVVM.Annotations;
using Arction.Wpf.ChartingMVVM.AreaMarkers;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.EventMarkers;
using Arction.Wpf.ChartingMVVM.PointMarkers;
using Arction.Wpf.ChartingMVVM.Reasons;
using Arction.Wpf.ChartingMVVM.SeriesPolar;
using Arction.Wpf.ChartingMVVM.Titles;
using Arction.Wpf.ChartingMVVM.Views.ViewPolar;
using Arction.Wpf.ChartingMVVM.Visuals;
using Arction.Wpf.ChartingMVVM.Extensions;
using Arction.DirectX;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using CollectionTools;
using System.Xml.Serialization;
using Rectangle = Arction.RenderingDefinitions.RectangleRD;
using SharpDX.Direct2D1;
using Bitmap = System.Drawing.Bitmap;
using System.Windows.Media;
using Arction.Wpf.ChartingMVVM.Tools;
using Brushes = System.Windows.Media.Brushes;
using Point = System.Windows.Point;

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : ContentControl, IChartNode, IWeakEventListener, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Renders polar chart data into back buffer.
        /// </summary>
        private void RenderChartPolar()
        {
            // Return early if the polar view
            // or its axes are not created
            if (m_viewPolar == null || m_viewPolar.m_listAxesPolar == null)
                return;

            // Get list of visible series
            List<SeriesBasePolar> listCachedSeriesPolar = m_viewPolar.GetListVisibleCachedSeries();

            //
            // Find currently highlighted series (if any)
            //
            SeriesBasePolar seriesCurrentlyHighlighted = null;
            // The element under the mouse is only taken as the highlighted series when it is a
            // SeriesBasePolar. When it is set, every visible series rebuilds its title data
            // further below, not just the highlighted one.
            if (m_viewPolar.areaMouseData.dataElement is SeriesBasePolar)
                seriesCurrentlyHighlighted = (SeriesBasePolar)m_viewPolar.areaMouseData.dataElement;

            // The outer loop runs over axes and the inner loop over series, so series are drawn
            // grouped by axis. Each series is visited once per axis but drawn only under the axis
            // it is bound to.
            for (int axisIndex = 0; axisIndex < m_viewPolar.m_listAxesPolar.Count; axisIndex++)
            {
                //
                // Get axis
                //
                AxisPolar axisPolar = m_viewPolar.m_listAxesPolar[axisIndex];

                //
                // Draw series assigned to this axis
                //
                for (int i = 0; i < listCachedSeriesPolar.Count; i++)
                {
                    // The list holds the view's visible cached series. The m_bVisible test still
                    // skips any series whose flag is false.
                    SeriesBasePolar series = listCachedSeriesPolar[i];
                    if (series.m_bVisible == false || series.m_axisPolar != axisPolar)
                        continue;

                    //
                    // Update series settings that are related with polar axes
                    //
                    if (series != null)
                        series.UpdateSettingsWithAxis(m_viewPolar);

                    //
                    // Check if series highlight is required
                    //
                    bool bHighlightRequired = false;
                    // Violet is only a starting value. It is replaced by the series' own line
                    // color whenever the series is highlighted, and it is not otherwise used for
                    // drawing.
                    ColorRD color = ColorRD.Violet;

                    //
                    // Check if this series is under the mouse
                    //
                    bool bHighlightState = series.IsHighlighted();

                    //
                    // Current highlight color
                    //
                    ColorRD highlightColor = color;

                    //
                    // Do highlight
                    //
                    if (bHighlightState == true)
                    {
                        // Is highlighted required?
                        bHighlightRequired = true;

                        // Color for highlight
                        color = series.m_lineStyle.m_colorLine;

                        // Blink mode increments rdxjz on every frame the series stays highlighted
                        // and blends toward rdxjh. Simple mode blends toward the default mouse
                        // highlight color.
                        if (series.m_mouseHighlight == Highlight.Blink)
                        {
                            // rdxjz grows once per rendered highlighted blinking series.
                            this.rdxjz++;
                            series.m_isHighlighted = true;
                            highlightColor = rdxjh;
                        }
                        else if (series.m_mouseHighlight == Highlight.Simple)
                        {
                            // Simple highlight uses the fixed color from DefaultColors rather than
                            // the rdxjh value used by Blink.
                            series.m_isHighlighted = true;
                            highlightColor = DefaultColors.SeriesMouseHighlight.ToColorRD();
                        }
                        else
                        {
                            // Any other highlight mode cancels the highlight. Clearing
                            // bHighlightState also skips the color restore near the end of the
                            // loop and the palette color blending.
                            series.m_isHighlighted = false;
                            highlightColor = color;
                            bHighlightState = false;
                        }

                        //
                        // Highlight series
                        //
                        if (series is AreaSeriesPolar)
                        {
                            // For area series the saved color is the area fill, not the line
                            // color. That saved value is what the restore step writes back after
                            // drawing.
                            color = ((AreaSeriesPolar)series).m_areaFillColor;
                            // The 50 passed to CalculateGradient is the blend amount toward the
                            // highlight color. The blend is written into the series field only
                            // while IsHighlighted reports true.
                            if (series.IsHighlighted())
                                // Calculate gradient color.
                                ((AreaSeriesPolar)series).m_areaFillColor = color.CalculateGradient(highlightColor, 50);
                        }
                        else
                        {
                            // Non-area series blend their line color instead. The original is kept
                            // in color so that the next frame does not blend an already blended
                            // value.
                            if( series.IsHighlighted())
                                // Calculate gradient color.
                                series.m_lineStyle.m_colorLine = color.CalculateGradient(highlightColor, 50);
                        }
                    }
                    else
                        series.m_isHighlighted = false;

                    //
                    // Update title depending if series was highlighted or if highlight state was changed
                    //
                    if (series.m_bWasHighlighted || !series.m_bTitleUpToDate || seriesCurrentlyHighlighted != null || bHighlightState)
                    {
                        // Title draw data is rebuilt when the series was highlighted last frame,
                        // its title is stale, any series is under the mouse, or this series is
                        // highlighted now. This keeps highlight changes visible in the title.
                        series.UpdateDrawDataTitle(0);
                    }

                    //
                    // Initialize flag
                    //
                    bool drawMainData = false;

                    //
                    // Draw inside or outside graph
                    //
                    // Check whether clip inside graph view or get inner circle clip
                    if (series.ClipInsideGraph || series.CenterClipping == CenterClipping.InnerCircle)
                    {
                        // Update as the stencil data is not cached
                        m_viewPolar.UpdateTransform();

                        // Both clip flags are passed, so the returned data can describe the graph
                        // area, the inner circle cut-out, or both.
                        DrawData drawDataPolarClip = ViewPolar.GetPolarStencilClipDataForAxis(axisPolar, series.ClipInsideGraph, series.CenterClipping == CenterClipping.InnerCircle);

                        // Clear stencil buffer as some samples could have left bits to stencil buffer
                        m_rd.ClearStencil(rdxmq, 0);

                        // Draw stencil data to back buffer
                        if (series.ClipInsideGraph)
                        {
                            // With ClipInsideGraph, the stencil holds exactly the polar clip
                            // shape, so only pixels inside it pass.
                            m_rd.DrawDataAsStencil(drawDataPolarClip);
                        }
                        else
                        {
                            // With only inner-circle clipping, the stencil is first filled from
                            // rdxqy and then the clip shape is removed from it. Drawing is then
                            // masked out wherever the clip data lies.
                            m_rd.DrawDataAsStencil(rdxqy);
                            m_rd.ClearDataFromStencil(drawDataPolarClip);
                        }
                    }

                    //
                    // Draw series markers before main data to suppress marker drawing on empty points.
                    //
                    m_rd.EnableAntiAlias(true);
                    // Marker draw data can be null, for example when the series has no point
                    // markers built, so it is drawn only when present.
                    if (series.m_drawDataMarkers != null)
                        m_rd.DrawWithDrawData(series.m_drawDataMarkers);
                    
                    // Apply palette?
                    bool applyPalette = series.ColorStyle != ColorStyle.Basic && series.m_palette != null && series.m_palette.Steps.Count > 0;

                    // A palette is applied only when the color style is not Basic and the palette
                    // exists with at least one step. Otherwise the area is drawn with its own
                    // vertex colors.
                    if (applyPalette)
                    {
                        // Begin shader
                        m_rd.SetPrimitiveVerticesPalettedByValue(true);

                        // Internal gradients are refreshed before the step colors and cutoffs are
                        // read for the shader.
                        series.m_palette.UpdateInternalGradients();

                        // Load shader
                        m_rd.CurrentEffectSet(m_rd.LoadEffect(Arction.RenderingDefinitions.EffectFlags.VertexPipeline, series.m_palette.Steps.Count));
                        // The effect is loaded with the palette step count, which must match the
                        // number of cutoff and color parameters set below.
                        m_rd.CurrentEffectSetTechnique("DiscreteGradient");

                        // Set parameters for the shader
                        m_rd.CurrentEffectSetValue("palette_type", series.m_palette.m_type == PaletteType.Gradient ? 6 : 7);

                        // Cutoffs come from each step's maximum value, in step order, and are
                        // passed to the shader one per step.
                        float[] arrayCutOffs = CalcCutoffs(series.m_palette);

                        // Pass cutoffs.
                        m_rd.CurrentEffectSetValue("num_cutoffs", series.m_palette.Steps.Count);
                        // Effect parameter names are built from the index. For example, step 2
                        // sets "cutoff2" and "color2". The loop runs up to Steps.Count, which
                        // equals the cutoff array length because both come from the same palette.
                        for (int stepIndex = 0; stepIndex < series.m_palette.Steps.Count; stepIndex++)
                        {
                            // arrayCutOffs was sized from the same Steps.Count, so the index stays
                            // in range.
                            m_rd.CurrentEffectSetValue("cutoff" + stepIndex.ToString() + "", arrayCutOffs[stepIndex]);

                            // Pass colors.
                            ColorRD stepColor = series.m_palette.Steps[stepIndex].m_color;
                            // Palette colors are blended here too, because the palette shader
                            // would otherwise ignore the blended line or fill color set above.
                            if (bHighlightState)
                                stepColor = stepColor.CalculateGradient(highlightColor, 50);

                            // Colors are passed as raw four-component values, as the effect
                            // parameters expect.
                            m_rd.CurrentEffectSetValue("color" + stepIndex.ToString() + "", stepColor.ToRawColor4());
                        }

                        // Commit changes.
                        m_rd.CurrentEffectCommitChanges();
                        // Begin and BeginPass(0) wrap only the area draw below. The shader is
                        // ended before the line part is drawn, so palette coloring affects the
                        // area data only.
                        m_rd.CurrentEffectBegin();
                        m_rd.CurrentEffectBeginPass(0);
                    }

                    // After the markers, which were always drawn antialiased, antialiasing follows
                    // the series line style setting.
                    m_rd.EnableAntiAlias(series.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal);
                    
                    //
                    // Draw area part
                    //
                    double dTempMaxAngle, dTempMinAngle;
                    // Passing double.MinValue and double.MaxValue as the range asks for the
                    // extremes over all data. The two outputs are then compared against axis
                    // amplitudes.
                    series.GetMinMaxFromAngleRange(out dTempMinAngle, out dTempMaxAngle, double.MinValue, double.MaxValue);

                    // The two outputs of GetPolarCenter are used only in the Center clipping tests
                    // below.
                    double dX, dY;
                    // dY is a divisor in the Center clipping thresholds, together with half the
                    // polar view width.
                    axisPolar.GetPolarCenter(out dX, out dY);

                    // Main data is drawn unless center clipping hides it all. With InnerCircle,
                    // the data maximum must reach the axis minimum amplitude, or for a reversed
                    // axis the data minimum must not exceed the axis maximum. With Center, on a
                    // non-reversed axis the maximum must reach (m_dPolarViewWidth / 2) / -dY +
                    // m_dMaxAmplitude. For example, a width of 400, dY of -100 and maximum
                    // amplitude of 10 give 200 / 100 + 10 = 12.
                    drawMainData = (series.CenterClipping != CenterClipping.InnerCircle || axisPolar.m_bAmplitudeReversed == true || dTempMaxAngle >= axisPolar.m_dMinAmplitude) &&
                                   (series.CenterClipping != CenterClipping.InnerCircle || axisPolar.m_bAmplitudeReversed == false || dTempMinAngle <= axisPolar.m_dMaxAmplitude) &&
                                   (series.CenterClipping != CenterClipping.Center || axisPolar.m_bAmplitudeReversed == true || dTempMaxAngle >= (axisPolar.m_dPolarViewWidth / 2) / -dY + axisPolar.m_dMaxAmplitude) &&
                                   (series.CenterClipping != CenterClipping.Center || axisPolar.m_bAmplitudeReversed == false || dTempMinAngle <= (axisPolar.m_dPolarViewWidth / 2) / dY + axisPolar.m_dMinAmplitude);

                    // Area data is drawn while the palette shader, if any, is active.
                    if (series.m_drawDataLineArea != null && drawMainData)
                        m_rd.DrawWithDrawData(series.m_drawDataLineArea);

                    // The shader is closed in the reverse order of its opening: palette vertex
                    // mode is switched off, then the pass and the effect end.
                    if (applyPalette)
                    {
                        // Disable shader.
                        m_rd.SetPrimitiveVerticesPalettedByValue(false);
                        // The pass is ended before the effect itself, matching BeginPass and Begin
                        // above.
                        m_rd.CurrentEffectEndPass();
                        m_rd.CurrentEffectEnd();
                    }

                    //
                    // Draw line part
                    //
                    if(series.m_drawDataLine != null && drawMainData)
                        m_rd.DrawWithDrawData(series.m_drawDataLine);

                    //
                    // Reset line antialias flag
                    //
                    m_rd.EnableAntiAlias(false);

                    // The title is drawn only when the main data was drawn, so a series fully
                    // hidden by center clipping also hides its title.
                    if (series.m_title.m_bVisible && drawMainData)
                    {
                        // The owner settings are copied to the title just before it is drawn.
                        if (series.m_title != null)
                            series.m_title.UpdateSettingsWithOwner(series);

                        // The title is drawn with the series color state still blended when
                        // highlighted, because the restore follows this call.
                        DrawDynamApplVisSeriesTitlePolar(axisPolar, series);
                    }
                    

                    //
                    // Restore highlight color
                    // so it doesn't change to highlighted color
                    // permanently.
                    //
                    if (bHighlightState == true)
                    {
                        // Writes back the color saved before blending. This stops the highlight
                        // color from compounding across frames and from persisting after the mouse
                        // leaves.
                        if (series is AreaSeriesPolar)
                            ((AreaSeriesPolar)series).m_areaFillColor = color;
                        else
                            series.m_lineStyle.m_colorLine = color;
                    }

                    //
                    // Disable 2D stencil test.
                    //
                    if (series.ClipInsideGraph || series.CenterClipping == CenterClipping.InnerCircle)
                        m_rd.DisableStencil();

                    //
                    // Store last state.
                    //
                    series.m_bWasHighlighted = bHighlightRequired;
                }
            }
        }


        /// <summary>
        /// Turns a palette into the shader's cutoff array: one float per step, taken from that
        /// step's m_dMaxValue in step order. A null palette yields an empty array. For example,
        /// steps with maxima 10 and 20.5 give [10f, 20.5f]. Values are narrowed from double to
        /// float.
        /// </summary>
        float[] CalcCutoffs(ValueRangePalette p)
        {
            // The null case returns a zero-length array, so callers can index it only up to a
            // count of zero.
            if (p == null)
                return new float[0];
            
            // The array length equals the step count, which the shader loop in RenderChartPolar
            // relies on.
            float[] arrayCutOffs = new float[p.Steps.Count];
            for (int i = 0; i < p.Steps.Count; i++)
            {
                // Only the upper bound of each step is passed. Each step's range is then given by
                // its own cutoff and the previous one.
                arrayCutOffs[i] = (float)p.Steps[i].m_dMaxValue;
            }
            return arrayCutOffs;
        }


        /// <summary>
        /// Process sector shapes in polar view (they are treated like series polar)
        /// </summary>
        /// <param name="bIsBehind">Render the sectors placed behind the series.</param>
        private void RenderPolarSectors(bool bIsBehind)
        {
            //
            // Return early if not attached to polar chart or no axes
            //
            if (m_viewPolar == null || m_viewPolar.m_listAxesPolar == null)
                return;

            // As with series, sectors are drawn grouped by axis. The bIsBehind flag picks which of
            // the two sector layers this call handles.
            for (int axisIndex = 0; axisIndex < m_viewPolar.m_listAxesPolar.Count; axisIndex++)
            {
                // Only sectors bound to this axis are drawn in this pass.
                AxisPolar axisPolar = m_viewPolar.m_listAxesPolar[axisIndex];

                // A missing sector list leaves nothing to draw for this axis.
                if (m_viewPolar.m_listSectors != null)
                {
                    // UpdateSettingsWithAxis and axis binding run for every sector on every axis
                    // pass, whatever its layer or visibility.
                    foreach (Sector sector in m_viewPolar.m_listSectors)
                    {
                        // Sector settings are refreshed from the view before the axis binding is
                        // read.
                        if (sector != null)
                            sector.UpdateSettingsWithAxis(m_viewPolar);

                        // A sector without an axis is bound by m_iAssignPolarAxisIndex. An index
                        // outside 0 to Count - 1 leaves it unbound, and it is then never drawn.
                        if (sector.m_axisPolar == null)
                        {
                            // A valid index is copied into m_axisPolar, so later frames skip this
                            // lookup.
                            if (sector.m_iAssignPolarAxisIndex >= 0 && sector.m_iAssignPolarAxisIndex < m_viewPolar.m_listAxesPolar.Count)
                                sector.m_axisPolar = m_viewPolar.m_listAxesPolar[sector.m_iAssignPolarAxisIndex];
                        }

                        // Draws only sectors that are bound to the current axis, visible, and in
                        // the requested layer.
                        if (sector.m_axisPolar != null && sector.m_axisPolar == axisPolar && sector.m_bVisible == true && sector.m_bIsBehind == bIsBehind)
                        {
                            // bHighlightRequired becomes the sector's m_bWasHighlighted at the
                            // end, which forces a draw data rebuild on the next frame.
                            bool bHighlightRequired = false;

                            // A pickable sector claims the mouse data element only when no element
                            // is set yet. The first pickable sector visited keeps it.
                            if (sector.m_pickStyle != PickStyle.None)
                            {
                                // The element is set only while the slot is empty.
                                if (m_viewPolar.areaMouseData.dataElement == null)
                                    m_viewPolar.areaMouseData.dataElement = sector;
                            }

                            // Highlight
                            if (sector.IsHighlighted())
                            {
                                // A highlighted sector always marks its draw data for a rebuild
                                // this frame.
                                bHighlightRequired = true;

                                // Blink blends the fill toward rdxjk, while any other mode blends
                                // it toward white. Both store the result in the shared fill rdxjw,
                                // which is reused by every sector.
                                if (sector.m_mouseHighlight == Highlight.Blink)
                                {
                                    // The blend amount of 50 matches the one used for series
                                    // highlight.
                                    sector.m_isHighlighted = true;
                                    // rdxjw is shared, so its color is valid only for the sector
                                    // being drawn at the moment.
                                    rdxjw.m_color = sector.Fill.m_color.CalculateGradient(rdxjk, 50);
                                }
                                else
                                {
                                    // Every mode other than Blink lands here, including ones that
                                    // series treat as no highlight.
                                    sector.m_isHighlighted = true;
                                    // The blend toward white gives the non-blink highlight color.
                                    rdxjw.m_color = sector.Fill.m_color.CalculateGradient(ColorRD.White, 50);
                                }
                            }
                            else
                                sector.m_isHighlighted = false;

                            // The draw data is rebuilt when the highlight was on last frame, the
                            // z-order changed, or the highlight is on now. This covers both
                            // entering and leaving the highlight.
                            if (sector.m_bWasHighlighted || sector.m_zOrderChanged || bHighlightRequired)
                                sector.UpdateDrawDataSector();


                            // The fill is drawn only when fill draw data exists. The border and
                            // title below do not depend on it.
                            if (sector.m_drawDataSectorFill != null)
                            {
                                // A fill counts as simple only when it is not a bitmap and its
                                // gradient type is Solid. Every other fill goes through the
                                // stencil path.
                                bool bSimpleFill = sector.m_fill.m_enumStyle != RectFillStyle.Bitmap && sector.m_fill.m_enumGradientFillType == GradientFill.Solid;

                                // Fill edges are always antialiased, whatever the border line
                                // style says.
                                m_rd.EnableAntiAlias(true);
                                //
                                // Simple coloring
                                //
                                if (bSimpleFill == true)
                                {
                                    // For a simple fill, the vertex colors are overwritten in
                                    // place, using the highlight color or the fill color. This
                                    // must happen every frame because the highlight color changes
                                    // the same vertices.
                                    if (sector.IsHighlighted())
                                        m_rd.ChangeVerticeColors2D(sector.m_drawDataSectorFill, rdxjw.m_color.Color);
                                    else
                                        m_rd.ChangeVerticeColors2D(sector.m_drawDataSectorFill, sector.m_fill.m_color.Color);

                                    // The recolored fill geometry is drawn directly, with no
                                    // stencil.
                                    m_rd.DrawWithDrawData(sector.m_drawDataSectorFill);
                                }
                                //
                                // Gradient or texture coloring
                                //
                                else
                                {
                                    // Clear stencil buffer as some samples could have left bits to stencil buffer
                                    m_rd.ClearStencil(rdxmq, 0);

                                    // Draw stencil data to back buffer
                                    m_rd.DrawDataAsStencil(sector.m_drawDataSectorFill);

                                    // The bounds are truncated to whole pixels for the fill
                                    // origin. For example, X = 12.7 becomes 12.
                                    RectangleRD rcOrigin = new RectangleRD((float)(int)sector.m_rectBounds.X, (float)(int)sector.m_rectBounds.Y, (float)(int)sector.m_rectBounds.Width, (float)(int)sector.m_rectBounds.Height);

                                    // Draw normal or highlight state gradient. Never both states at the same time.
                                    RenderFill(sector.m_rectBounds, sector.m_fill, false, rcOrigin);

                                    if (sector.IsHighlighted())
                                        RenderFill(sector.m_rectBounds, rdxjw, false, rcOrigin);

                                    m_rd.DisableStencil();
                                }
                            }

                            // Border draw data is drawn only when it exists. Its antialiasing
                            // follows the border line style.
                            if (sector.m_drawDataSectorBorder != null)
                            {
                                // Antialiasing is switched off again after the border is drawn.
                                m_rd.EnableAntiAlias(sector.m_lineStyleBorder.m_enumAntiAliasing == LineAntialias.Normal);
                                
                                // Only the border is clipped to the graph. The fill above uses no
                                // graph clip.
                                bool bClipping = sector.ClipInsideGraph;
                                if (bClipping == true)
                                {
                                    // The transform is refreshed before fetching the clip data, as
                                    // the stencil shape is built from the current view.
                                    m_viewPolar.UpdateTransform();
                                    // Only the graph clip is requested here (true, false), with no
                                    // inner circle cut-out.
                                    DrawData drawDataPolarClip = ViewPolar.GetPolarStencilClipDataForAxis(axisPolar, true, false);

                                    // Clear stencil buffer as some samples could have left bits to stencil buffer
                                    m_rd.ClearStencil(rdxmq, 0);

                                    // Draw stencil data to back buffer
                                    m_rd.DrawDataAsStencil(drawDataPolarClip);
                                }

                                // When bClipping is set, the border is drawn through the stencil
                                // prepared above.
                                m_rd.DrawWithDrawData(sector.m_drawDataSectorBorder); // Draw border

                                // The stencil is switched off only when it was switched on for
                                // this border.
                                if (bClipping == true)
                                    m_rd.DisableStencil();

                                m_rd.EnableAntiAlias(false);
                            }

                            // title is read without a null check, and its settings drive the
                            // visibility tests below.
                            PolarSectorTitle title = sector.m_title;

                            // Despite their names, the two variables receive the polar center from
                            // GetPolarCenter. The second one acts as the divisor in the Center
                            // clipping thresholds.
                            double dTempMaxAngle, dTempMinAngle;
                            // The center values are passed on to GetPolarCoordinatesForMinMax.
                            axisPolar.GetPolarCenter(out dTempMaxAngle, out dTempMinAngle);

                            // Two screen points are computed at angle 0: one for the sector's
                            // minimum amplitude and one for its maximum.
                            float fTempX1, fTempY1, fTempX2, fTempY2;
                            // The false argument is passed unchanged to both coordinate calls.
                            axisPolar.GetPolarCoordinatesForMinMax(0, sector.m_dMinAmplitude, dTempMaxAngle, dTempMinAngle, out fTempX1, out fTempY1, false);
                            // The point at maximum amplitude is tested instead of the minimum when
                            // the axis is reversed.
                            axisPolar.GetPolarCoordinatesForMinMax(0, sector.m_dMaxAmplitude, dTempMaxAngle, dTempMinAngle, out fTempX2, out fTempY2, false);

                            //
                            // Add title to text draw data.
                            //
                            if (title.m_bVisible == true)
                            {
                                // With ClipInsideGraph on a non-reversed axis, the title shows
                                // only if the minimum amplitude point, mapped through jwoce and
                                // uklcr, has a squared sum of at most 1.
                                if (!sector.ClipInsideGraph || axisPolar.m_bAmplitudeReversed || axisPolar.m_ViewBase.jwoce(new PointFloat(fTempX1, fTempY1), false).uklcr().SqSum() <= 1)
                                {
                                    // The same test is applied to the maximum amplitude point when
                                    // the axis is reversed.
                                    if (!sector.ClipInsideGraph || !axisPolar.m_bAmplitudeReversed || axisPolar.m_ViewBase.jwoce(new PointFloat(fTempX2, fTempY2), false).uklcr().SqSum() <= 1)
                                    {
                                        // These four tests repeat the series center clipping rules
                                        // on the sector's own minimum and maximum amplitude. This
                                        // hides the title when clipping hides the whole sector.
                                        if (sector.CenterClipping != CenterClipping.InnerCircle || axisPolar.m_bAmplitudeReversed || sector.m_dMaxAmplitude >= axisPolar.m_dMinAmplitude)
                                        {
                                            // The reversed InnerCircle case uses the sector
                                            // minimum against the axis maximum amplitude.
                                            if (sector.CenterClipping != CenterClipping.InnerCircle || !axisPolar.m_bAmplitudeReversed || sector.m_dMinAmplitude <= axisPolar.m_dMaxAmplitude)
                                            {
                                                // The Center threshold matches the series one, with
                                                // the center value from GetPolarCenter as the
                                                // divisor.
                                                if (sector.CenterClipping != CenterClipping.Center || axisPolar.m_bAmplitudeReversed || sector.m_dMaxAmplitude >= (axisPolar.m_dPolarViewWidth / 2) / -dTempMinAngle + axisPolar.m_dMaxAmplitude)
                                                {
                                                    // The reversed Center case compares the sector
                                                    // minimum with the mirrored threshold built from the
                                                    // axis minimum amplitude.
                                                    if (sector.CenterClipping != CenterClipping.Center || !axisPolar.m_bAmplitudeReversed || sector.m_dMinAmplitude <= (axisPolar.m_dPolarViewWidth / 2) / dTempMinAngle + axisPolar.m_dMinAmplitude)
                                                    {
                                                        // Uses the view's shared title list, so items from
                                                        // other sectors may already be in it.
                                                        List<BatchTextDrawItem> listTitleDrawItems = m_viewPolar.listTitleDrawItems;
                                                        // The title's shared font is used both for measuring
                                                        // and for drawing.
                                                        SharedFont fontShared = title.m_font;
                                                        // Measurement is cached: text is measured only while
                                                        // the stored rectangle is Empty, so a new text or
                                                        // font needs that rectangle reset.
                                                        if (title.m_rectTextMeasure == Rectangle.Empty)
                                                            title.m_rectTextMeasure = rdxnq(title.m_strTitleText, fontShared);

                                                        // Create new text value range position.
                                                        if (title.m_bRecalculatePosition == true)
                                                        {
                                                            // The position is taken from the axis only when
                                                            // recalculation is flagged. Otherwise the stored
                                                            // m_titlePosition is reused.
                                                            sector.m_titlePosition = axisPolar.GetReservedValueRange(title);
                                                        }

                                                        // The draw item is centered on the position in both
                                                        // directions and rotated by m_dAngle. The measure
                                                        // rectangle is passed by ref, so the item works on
                                                        // the title's cached field.
                                                        BatchTextDrawItem titleOptions = new BatchTextDrawItem(
                                                                                          sector,
                                                                                          title,
                                                                                          title.m_strTitleText,
                                                                                          sector.m_titlePosition,
                                                                                          fontShared,
                                                                                          title.m_color,
                                                                                          Arction.RenderingDefinitions.Alignment.Center,
                                                                                          Arction.RenderingDefinitions.Alignment.Center,
                                                                                          title.m_dAngle,
                                                                                          ref title.m_rectTextMeasure);

                                                        // Mouse highlight color replaces the title color
                                                        // only when this title is the element under the
                                                        // mouse and its highlight is not Disabled.
                                                        if(m_viewPolar.areaMouseData.dataElement == title && title.m_mouseHighlight != MouseHighlightStyle.Disabled)
                                                            titleOptions.m_color = GetMouseHighlightedColor(title);

                                                        // Shadow items are added before the title item, so
                                                        // they are drawn underneath it.
                                                        listTitleDrawItems.AddRange(title.m_shadow.CalculateShadow(titleOptions));
                                                        // The title item itself goes last in the list.
                                                        listTitleDrawItems.Add(titleOptions);

                                                        // Calculate bounds to center pivot point.
                                                        PointFloat position = CalculatePosition(titleOptions, this.rdxnq);

                                                        // The bounds are centered on the computed position.
                                                        // For example, a position of (100, 50) with a
                                                        // measure of 40 × 10 gives a rectangle at (80, 45)
                                                        // of size 40 × 10.
                                                        Rectangle titleBounds = new Rectangle(position.X - title.m_rectTextMeasure.Width / 2, position.Y - title.m_rectTextMeasure.Height / 2, title.m_rectTextMeasure.Width, title.m_rectTextMeasure.Height);
                                                        
                                                        // A whole-pixel copy of the bounds is stored on the
                                                        // title, with each value truncated by the int cast.
                                                        title.m_rectTitleBounds = new Rectangle((int)(titleBounds.Left), (int)(titleBounds.Top), (int)(titleBounds.Width), (int)(titleBounds.Height));

                                                        // Draw sector title as shape.
                                                        RenderFill(titleBounds, new PointFloat(0.5f, 0.5f), title.m_fill, false, Rectangle.Empty, title.m_dAngle, title.m_border.m_style, (float)title.m_border.m_dWidth, title.m_border.m_colorLineLeft, title.m_border.m_colorLineRight, false);

                                                        // The batch draws the whole shared list held by the
                                                        // view, not only this title's items.
                                                        m_rd.DrawRotatedStringBatch(listTitleDrawItems, false);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // Store last highlight state
                            sector.m_bWasHighlighted = bHighlightRequired;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Render event markers in polar view
        /// </summary>
        private void RenderPolarEventMarkers()
        {
            //
            // Return early if not attached to polar chart or no axes
            //
            if (m_viewPolar.m_listAxesPolar == null)
                return;

            //
            // Create list of title data draw information that is filled below.
            //
            List<BatchTextDrawItem> listTitleDrawItems  = new List<BatchTextDrawItem>();

            // Event markers are handled axis by axis, and UpdateSettingsWithAxis runs for each
            // marker on every axis pass.
            for (int axisIndex = 0; axisIndex < m_viewPolar.m_listAxesPolar.Count; axisIndex++)
            {
                // Only markers bound to this axis and visible are rendered in this pass.
                AxisPolar axisPolar = m_viewPolar.m_listAxesPolar[axisIndex];
                // The marker list is iterated without a null check, unlike the axes list.
                foreach (PolarEventMarker eventMarkerPolar in m_viewPolar.m_listEventMarkers)
                {
                    // Update event marker that is related with polar axis settings
                    if (eventMarkerPolar != null)
                        eventMarkerPolar.UpdateSettingsWithAxis(m_viewPolar);

                    //
                    // Event markers
                    //
                    if (eventMarkerPolar.m_axisPolar == axisPolar && eventMarkerPolar.m_bVisible == true)
                    {
                        //
                        // List of points to draw
                        //
                        List<BatchTextDrawItem> listTextItems = new  List<BatchTextDrawItem>();

                        // Each marker fills its own list first, and that list is then appended to
                        // the shared one. A single draw call then covers all axes.
                        RenderEventMarkerTextItems(eventMarkerPolar, listTextItems);
                        // Items of every marker are gathered so they are drawn in one batch and
                        // disposed together after the draw.
                        listTitleDrawItems.AddRange(listTextItems);
                    }
                }
            }

            //
            // Draw title text if something to draw
            //
            if (listTitleDrawItems.Count > 0)
            m_rd.DrawRotatedStringBatch(listTitleDrawItems, false);

            // Dispose draw batches.
            foreach (var item in listTitleDrawItems)
                item.Dispose();
        }

        /// <summary>
        /// Places one polar event marker on screen and adds its draw items to listTextItems. It
        /// converts the marker's angle and amplitude to a point, adds the offset, and renders only
        /// when the point passes the graph clip and center clipping tests. A marker without an axis
        /// adds nothing.
        /// </summary>
        private void RenderEventMarkerTextItems(PolarEventMarker eventMarkerPolar, List<BatchTextDrawItem> listTextItems)
        {
            // The marker's own axis is used, so the caller's axis loop only decides when the
            // marker is handled.
            AxisPolar axisPolar = eventMarkerPolar.m_axisPolar;

            // With no axis bound, the method adds nothing and leaves the stored marker position
            // unchanged.
            if (axisPolar != null)
            {
                //
                // Calculate polar event marker radius and angle
                //
                double dMaxAngle, dMinAngle;
                // As in the sector code, the two outputs are the polar center. The second one is
                // used as the divisor in the Center threshold.
                axisPolar.GetPolarCenter(out dMaxAngle, out dMinAngle);

                // v0 and v1 receive the marker's screen coordinates before the offset is added.
                float v0, v1;
                // The marker angle is stored in radians but converted to degrees here for
                // GetPolarCoordinatesForMinMax.
                axisPolar.GetPolarCoordinatesForMinMax(Extensions.Extensions.RadToDeg(eventMarkerPolar.m_dAngleRadians), eventMarkerPolar.m_dAmplitude, dMaxAngle, dMinAngle, out v0, out v1, false);
                // The point is built from the computed screen coordinates before the offset.
                PointFloat pointF = new PointFloat(v0,v1);

                // Add offset
                PointFloat pointF1 = (PointFloat)pointF + eventMarkerPolar.m_offset.ToPointFloat();

                // Check whether visible
                if ((eventMarkerPolar.ClipInsideGraph == false || axisPolar.m_ViewBase.jwoce(pointF1, false).uklcr().SqSum() <= 1) && 
                    (eventMarkerPolar.m_CenterClipping != CenterClipping.InnerCircle || axisPolar.m_bAmplitudeReversed || eventMarkerPolar.m_dAmplitude >= axisPolar.m_dMinAmplitude) &&
                    (eventMarkerPolar.m_CenterClipping != CenterClipping.InnerCircle || !axisPolar.m_bAmplitudeReversed || eventMarkerPolar.m_dAmplitude <= axisPolar.m_dMaxAmplitude) &&
                    (eventMarkerPolar.m_CenterClipping != CenterClipping.Center || axisPolar.m_bAmplitudeReversed || eventMarkerPolar.m_dAmplitude >= (axisPolar.m_dPolarViewWidth / 2) / -dMinAngle + axisPolar.m_dMaxAmplitude) &&
                    (eventMarkerPolar.m_CenterClipping != CenterClipping.Center || !axisPolar.m_bAmplitudeReversed || eventMarkerPolar.m_dAmplitude <= (axisPolar.m_dPolarViewWidth / 2) / dMinAngle + axisPolar.m_dMinAmplitude))
                {
                    // The marker is drawn at the offset point, and its text items are appended to
                    // listTextItems by ref.
                    RenderMarker<PointShapeStyle>(pointF1.X, pointF1.Y, eventMarkerPolar, 0, ref listTextItems, false, true, null);

                    // Save current marker position
                    eventMarkerPolar.m_iMarkerPositionX = (int)(eventMarkerPolar.m_pointMarkerPosition.X);
                    // The stored position is truncated to whole pixels from m_pointMarkerPosition,
                    // which RenderMarker fills.
                    eventMarkerPolar.m_iMarkerPositionY = (int)( eventMarkerPolar.m_pointMarkerPosition.Y);
                }
            }
        }

        /// <summary>
        /// Draw annotations in polar view
        /// </summary>
        private void DrawPolarAnnotations()
        {
            //
            // Return early if not attached to polar chart or no annotations
            //
            if (m_viewPolar.m_listAnnotations == null)
                return;

            //
            // Create list of title data draw information that is filled below.
            //
            List<BatchTextDrawItem> listTitleDrawItems = new List<BatchTextDrawItem>();

            // Annotations are not grouped by axis. Each visible one with any bound axis is drawn
            // once.
            foreach (AnnotationBase annotation in m_viewPolar.m_listAnnotations)
            {
                // Annotation settings are refreshed from the view before visibility and axis are
                // checked.
                if (annotation != null)
                    annotation.UpdateSettingsWithAxis(m_viewPolar);

                //
                // Draw annotation
                //
                if (annotation.m_bVisible == true && annotation.m_axisPolar != null)
                {
                    // DrawPolarAnnotation appends its text items to the shared list, which is
                    // drawn after the loop.
                    DrawPolarAnnotation(annotation, ref listTitleDrawItems);
                }
            }

            // One batch call draws the text of all annotations after their shapes have been
            // handled in the loop.
            m_rd.DrawRotatedStringBatch(listTitleDrawItems, false);
        }



    }
}

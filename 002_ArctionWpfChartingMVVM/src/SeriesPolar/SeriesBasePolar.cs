/*
 * Keeps a polar series' data points in a growable array with a separate live count xmilq, binds
 * the series to one polar axis of its view by index, and turns the points into fill, line and
 * marker draw data. tyqkh converts each live point through the assigned axis and can pull points
 * near the center out to a clipping amplitude. It caches the resulting pixels in
 * m_PreCalculatedPF, which GetNearestDataPoint later reads, so cursor tracking reflects the last
 * build rather than the current points. Points arrive through the Points property, AddPoints or
 * LoadFromCSV; Points changes and AddPoints swap the array under m_lockDataPoints.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;
using Arction.Wpf.ChartingMVVM.SeriesRound;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.Views.ViewPolar;
using Arction.Wpf.ChartingMVVM.Annotations;
using Arction.Wpf.ChartingMVVM.Palettes;
using Arction.Wpf.ChartingMVVM.Caching;
using Arction.Wpf.ChartingMVVM.Coloring;
using Arction.Wpf.ChartingMVVM.DataCursor;
using Arction.Wpf.ChartingMVVM.DataGrid;
using Arction.Wpf.ChartingMVVM.GroupedChart;
using Arction.Wpf.ChartingMVVM.EllipseGraph;
using Arction.RenderingEngine;
using Arction.RenderingDefinitions;

namespace Arction.Wpf.ChartingMVVM.SeriesPolar
{
    /// <summary>
    /// PolarSeries base class. 
    /// </summary>
    [Serializable()]
    [Description("PolarSeries base class.")]
    public abstract class SeriesBasePolar : SeriesBaseRound
            , IDataCursor<PointDouble3D>
    {
        /// <summary>
        /// Backing store for the points. Its length can exceed the live count xmilq because
        /// AddPoints grows it with spare capacity, so only the first xmilq entries are valid.
        /// </summary>
        internal PolarSeriesPoint[] m_aPoints = new PolarSeriesPoint[0];
        /// <summary>
        /// Screen coordinates of the points from the last draw-data build, one per live point.
        /// Cursor tracking reads these instead of recomputing them. A point that got center-clipped
        /// stores its clipped position.
        /// </summary>
        internal PointFloat[] m_PreCalculatedPF = new PointFloat[0];

        /// <summary>
        /// Mirror of the CenterClipping dependency property, read by its getter and by tyqkh;
        /// ApplyCenterClipping changes it only when the new value differs.
        /// </summary>
        private CenterClipping m_CenterClipping = CenterClipping.Center;
        #region Dependency properties...

        //DependencyProperty for AssignPolarAxisIndex
        public static readonly DependencyProperty AssignPolarAxisIndexProperty = DependencyProperty.Register(
          "AssignPolarAxisIndex", typeof(int), typeof(SeriesBasePolar),
          new PropertyMetadata(0, new PropertyChangedCallback(OnAssignPolarAxisIndexChanged)));
        /// <summary>
        /// Gets or sets index of polar axis assigned to this series. Give -1 when you don't want to assign it yet to any axis.
        /// This is a dependency property.
        /// </summary>
        [DefaultValue(0)]
        [Description("Gets or sets index of polar axis assigned to this series. Give -1 when you don't want to assign it yet to any axis. This is a dependency property.")]
        public int AssignPolarAxisIndex
        {
            get { return (int)GetValue(AssignPolarAxisIndexProperty); }
            set { SetValue(AssignPolarAxisIndexProperty, value); }
        }
        /// <summary>
        /// Stores the new index first, then resolves it only when ExtensionsClass.jdpbu accepts
        /// xmhzi: -1 detaches the series, an index inside the polar view's axis list picks that
        /// axis, and any other value throws. When the check fails, only the index is kept and yspxo
        /// resolves the axis later.
        /// </summary>
        internal static void OnAssignPolarAxisIndexChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            SeriesBasePolar psd = (SeriesBasePolar)sender;
            // The field is written before the range test, so an out-of-range value is already
            // stored when the exception below is thrown.
            psd.m_iAssignPolarAxisIndex = (int)e.NewValue;
            if (ExtensionsClass.jdpbu(psd.xmhzi, false))
            {
                AxisPolar oldAxis = psd.xmias;
                if (psd.m_iAssignPolarAxisIndex == -1)
                {
                    psd.xmias = null;
                }
                else if (psd.m_iAssignPolarAxisIndex >= 0
                    && psd.m_iAssignPolarAxisIndex < psd.xmhzi.m_viewPolar.m_listAxesPolar.Count)
                {
                    psd.xmias = psd.xmhzi.m_viewPolar.m_listAxesPolar[psd.m_iAssignPolarAxisIndex];
                }
                else
                {
                    // For example, with two axes in the list, both 2 and -2 end up here.
                    throw new Exception("Property AssignPolarAxisIndex is out of range. Polar axis array does not "
                        + "have an element identified with given index.");
                }

                //Axis reference changed. Invalidate this series and parent view.
                if (psd.xmias != oldAxis)
                {
                    // Invalidation runs only when the axis reference really changes, so setting
                    // the same index again does not trigger a redraw.
                    psd.ckvgs(96u, null);
                }
            }
        }

        //DependencyProperty for CenterClipping
        public static readonly DependencyProperty CenterClippingProperty = DependencyProperty.Register(
          "CenterClipping", typeof(CenterClipping), typeof(SeriesBasePolar),
          new PropertyMetadata(Arction.Wpf.ChartingMVVM.CenterClipping.Center, new PropertyChangedCallback(OnCenterClippingChanged)));
        /// <summary>
        /// Defines how the series should be clipped at the center of the graph. This is a dependency property.
        /// </summary>
        [DefaultValue(CenterClipping.Center)]
        [Description("Defines how the series should be clipped at the center of the graph. This is a dependency property.")]
        public CenterClipping CenterClipping
        {
            // Returns the mirror field rather than calling GetValue; the change callback keeps the
            // two in step.
            get { return m_CenterClipping; }
            set { SetValue(CenterClippingProperty, value); }
        }
        private static void OnCenterClippingChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            SeriesBasePolar series = sender as SeriesBasePolar;
            // A redraw is requested only when ApplyCenterClipping reports a real change. In that
            // case xmili has been set, and tyqkh clears it after a full rebuild.
            if (series.ApplyCenterClipping((CenterClipping)e.NewValue))
                series.ckvgs(0u, null);
        }
        //DependencyProperty for Points
        public static readonly DependencyProperty PointsProperty = DependencyProperty.Register(
          "Points", typeof(PolarSeriesPoint[]), typeof(SeriesBasePolar),
          new PropertyMetadata(null, new PropertyChangedCallback(OnPointsChanged)));
        /// <summary>
        /// Gets or sets series points. This is a dependency property.
        /// </summary>
        [Description("Gets or sets series points. This is a dependency property.")]
        public PolarSeriesPoint[] Points
        {
            get { return (PolarSeriesPoint[])GetValue(PointsProperty); }
            set { SetValue(PointsProperty, value); }
        }
        internal static void OnPointsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Adopts the new array as the backing store and sets the live count to its full
            // length, so any spare capacity from AddPoints no longer counts as free. Null keeps
            // the previous points and count but still invalidates.
            SeriesBasePolar series = (SeriesBasePolar)sender;
            lock (series.m_lockDataPoints)
            {
                PolarSeriesPoint[] tmpArray = (PolarSeriesPoint[])e.NewValue;

                // Returning here leaves the lock and skips invalidation. AddPoints echoes
                // m_aPoints back into Points, and without this check a grown array would reset the
                // count to its capacity: adding 10 points to an empty series allocates 15 slots,
                // and the count would become 15 instead of 10.
                if (series.m_aPoints == tmpArray)
                    return; //no changes detected

                //If property is null, just let the value be. Modifying would lead to NullReferenceExceptions.
                //But original property value will remain so that further property set calls know that values are not the same.
                if (tmpArray != null)
                {
                    series.m_aPoints = tmpArray;
                    series.xmilq = series.m_aPoints.Length;
                    series.SetCurrentValue(SeriesBasePolar.PointCountProperty, series.xmilq);
                }
            }
            // Runs outside the lock.
            series.ckvgs(32u, null);
        }
        //DependencyProperty for PointCount
        public static readonly DependencyProperty PointCountProperty = DependencyProperty.Register(
          "PointCount", typeof(int), typeof(SeriesBasePolar),
          new PropertyMetadata(0, new PropertyChangedCallback(
            UserInteractiveObject.ssbrh)));
        /// <summary>
        /// Gets point count stored in the Points array. This is a dependency property.
        /// </summary>
        [Description("Gets point count stored in the Points array. This is a dependency property.")]
        public int PointCount
        {
            // There is no setter: OnPointsChanged and AddPoints push the count with
            // SetCurrentValue.
            get { return (int)GetValue(PointCountProperty); }
        }
        #endregion
        /// <summary>
        /// Leaves xmias unassigned; yspxo tries to resolve it once the series has a parent.
        /// </summary>
        protected SeriesBasePolar()
        {            
        }

        /// <summary>
        /// Takes the given axis directly and sets the index from that axis's position in the
        /// owner's list. Without an owner or an axis, the index falls back to 0 while xmias keeps
        /// whatever was passed.
        /// </summary>
        protected SeriesBasePolar(ViewPolar owner, AxisPolar axisPolar)
            : base(owner)
        {
            xmias = axisPolar;
            if (axisPolar != null && owner != null)
            {
                m_iAssignPolarAxisIndex = owner.m_listAxesPolar.IndexOf(axisPolar);
            }
            else
            {
                m_iAssignPolarAxisIndex = 0;
            }
            // SetCurrentValue publishes the index without replacing a binding or local value on
            // the property.
            SetCurrentValue(AssignPolarAxisIndexProperty, m_iAssignPolarAxisIndex);
        }

        /// <summary>
        /// Re-resolves the axis from the stored index after the base call. A picked axis forces the
        /// result to true; otherwise the base result is passed on.
        /// </summary>
        internal override bool yspxo(IChartNodeInt fm)
        {
            // This is read before base.yspxo, so it still holds the previous parent.
            IChartNodeInt previousParent = xmhzh;
            bool status = base.yspxo(fm);

            // Because && binds tighter than ||, this reads as (non-negative index and parent
            // changed) or no axis held yet.
            if (m_iAssignPolarAxisIndex >= 0 && previousParent != xmhzh || xmias == null)
            {
                // With no xmhzi, the method returns false even if the base call succeeded.
                if (xmhzi == null)
                    return false;
                // A negative index leaves the series without an axis.
                if (m_iAssignPolarAxisIndex >= 0 && xmhzi.m_viewPolar.m_listAxesPolar != null
                    && xmhzi.m_viewPolar.m_listAxesPolar.Count > m_iAssignPolarAxisIndex)
                {
                    xmias = xmhzi.m_viewPolar.m_listAxesPolar[m_iAssignPolarAxisIndex];
                    status = true;
                }
            }
            return status;
        }
        /// <summary>
        /// Checks if the events for custom line segment (polyline) colors and shapes are subscribed to.
        /// </summary>
        protected virtual bool IsCustomLinePointColorsAndShapingSubscribedTo() { return false; }

        /// <summary>
        /// Gets line segment colors and dash styles.
        /// </summary>
        protected virtual int[] GetCustomLinePointColorsAndShaping(ref RenderingDefinitions.PointFloat[] coords,
            bool canModifyCoords, bool canModifyColors, ref int[] dataPointIndices) { return null; }

        /// <summary>
        /// Rebuilds the fill, line and marker draw data held in xmjae, xmjaf and xmjag from the
        /// live points. Each point is converted through the axis once, and the resulting pixels
        /// feed every draw-data object. Missing axis, style or title objects, or an empty series,
        /// end the method before anything is touched.
        /// </summary>
        internal override void tyqkh(double af = 0)
        {
            if (xmias == null)
                return;

            if (m_lineStyle == null
                || m_pointStyle == null
                || m_title == null)
                return;

            // This guard also protects the title average below, which divides by xmilq.
            if (xmilq < 1)
                return;

            // Old draw data is released only after all guards pass, so an early return keeps the
            // last drawing on screen.
            RenderingEngine.DrawData.DisposeAndNull(ref xmjae);
            RenderingEngine.DrawData.DisposeAndNull(ref xmjaf);
            RenderingEngine.DrawData.DisposeAndNull(ref xmjag);

            // The coordinate array gets one extra slot for closed shapes, while m_PreCalculatedPF
            // stays at exactly xmilq entries.
            int pointCount = xmilq;

            PointFloat[] coords = null;
            //Transfom polar device pixel coord points to render surface pixel raw coord points

            double fullcircumferenceDegs, fullcircumferenceRads;
            // The circumference values are fetched once and passed to every iawkm call in the
            // loop.
            xmias.iawkl(out fullcircumferenceDegs, out fullcircumferenceRads);

            bool IsLoop = false;
            bool fillMe = false;
            // Closed point-line series and all area series repeat their first vertex at the end;
            // only area series are filled.
            if (this is PointLineSeriesPolar)
            {
                IsLoop = (this as PointLineSeriesPolar).m_bClosedLine;
            }
            else if (this is AreaSeriesPolar)
            {
                fillMe = true;
                IsLoop = true;
            }
            if (IsLoop)
                pointCount += 1;//plus one for closed line 

            PolarColorStyle colorStyle = ColorStyle;
            // With no palette steps a paletted style cannot be resolved, so this build falls back
            // to LineStyle; the ColorStyle property itself is not changed.
            if (m_palette == null || m_palette.Steps.Count == 0)
            {
                colorStyle = PolarColorStyle.LineStyle;
            }

            coords = new PointFloat[pointCount];

            float[] palettedAmpls = null;
            // Holds the per-vertex value the palette colors by, which is amplitude, angle or point
            // value depending on the style.
            if (colorStyle != PolarColorStyle.LineStyle)
                palettedAmpls = new float[pointCount];


            int i = 0;

            // These accumulate sums of the pixel coordinates, not minimums. Divided by xmilq they
            // give the average position used for the title: points at (0,0) and (10,20) give
            // (5,10).
            float minX = 0, minY = 0;
            // Reallocated only when the count changes, so rebuilds at the same count reuse the
            // cache array.
            if (m_PreCalculatedPF == null || m_PreCalculatedPF.Length != xmilq)
                m_PreCalculatedPF = new PointFloat[xmilq];

            // Only live points are visited; spare capacity in m_aPoints is ignored.
            for (; i < xmilq; i++)
            {
                PolarSeriesPoint p = m_aPoints[i];

                float endx, endy;

                // Center clipping is tested only against None, so every other enum value behaves
                // alike here. On a normal axis, amplitudes below m_dMaxAmplitude − xmjng / (2 ×
                // fullcircumferenceDegs) are drawn at that threshold; for example, xmjng 36 over
                // 360 degrees gives m_dMaxAmplitude − 0.05. A reversed axis instead clips
                // amplitudes above m_dMinAmplitude plus the same offset.
                if (m_CenterClipping != CenterClipping.None && !xmias.AmplitudeReversed && p.Amplitude < (xmias.xmjng / 2.0 / -fullcircumferenceDegs + xmias.m_dMaxAmplitude))
                {
                    xmias.iawkm(p.Angle, (xmias.xmjng / 2.0 / -fullcircumferenceDegs + xmias.m_dMaxAmplitude), fullcircumferenceDegs, fullcircumferenceRads, out endx, out endy, false);
                }
                else if (m_CenterClipping != CenterClipping.None && xmias.AmplitudeReversed && p.Amplitude > (xmias.xmjng / 2.0 / fullcircumferenceDegs + xmias.m_dMinAmplitude))
                {
                    xmias.iawkm(p.Angle, (xmias.xmjng / 2.0 / fullcircumferenceDegs + xmias.m_dMinAmplitude), fullcircumferenceDegs, fullcircumferenceRads, out endx, out endy, false);
                }
                else
                {
                    xmias.iawkm(p.Angle, p.Amplitude, fullcircumferenceDegs, fullcircumferenceRads, out endx, out endy, false);
                }

                minX += endx;
                minY += endy;
                // Both arrays get the same pixel. The custom hook may later replace coords, but
                // the cache keeps the axis result, including any clipped position.
                coords[i].X = endx;
                coords[i].Y = endy;
                m_PreCalculatedPF[i].X = endx;
                m_PreCalculatedPF[i].Y = endy;

                if (colorStyle == PolarColorStyle.PalettedByAmplitude)
                    palettedAmpls[i] = (float)p.Amplitude;
                else if (colorStyle == PolarColorStyle.PalettedByAngle)
                    palettedAmpls[i] = (float)p.Angle;
                else if (colorStyle == PolarColorStyle.PalettedByValue)
                    palettedAmpls[i] = (float)p.Value;
            }

            xmjai = true;
            // The title anchor is updated only while the title is visible, so a hidden title keeps
            // its old xmjaj.
            if (m_title.m_bVisible)
                xmjaj = new Arction.RenderingDefinitions.PointFloat(minX / xmilq, minY / xmilq);

            // After the loop, i equals xmilq, which is the extra slot; copying the first vertex
            // there closes the shape.
            if (IsLoop)
                coords[i] = coords[0];

            // The fill uses the closed coordinate array, including the repeated first vertex.
            if (fillMe)
            {
                if (fillMe && this is AreaSeriesPolar)
                    xmjae = xmhzi.m_rd.MakeCenteredTriangleDrawData(xmias.bhyte, coords, (this as AreaSeriesPolar).xmjak, xmias.m_bReversed);
            }

            float highlightOffset = 0;
            if (IsHighlighted())
            {
                highlightOffset = 2;
            }

            //Create line draw data

            if (colorStyle == PolarColorStyle.LineStyle)
            {
                // The custom color hooks are consulted only in LineStyle mode. When the
                // subscription check passes, an identity map 0, 1, 2 and so on is passed by ref so
                // the hook can report which data point each returned coordinate belongs to. Both
                // permission flags are true, and because coords is passed by ref, the hook may
                // replace it.
                bool useSolveNextColor = true;
                bool useSolveNextDashStyle = true;
                int[] customCoordColorsAndShapingIndices = null;
                if (IsCustomLinePointColorsAndShapingSubscribedTo())
                {
                    customCoordColorsAndShapingIndices = new int[coords.Length];
                    for (int x = 0; x < customCoordColorsAndShapingIndices.Length; x++)
                        customCoordColorsAndShapingIndices[x] = x;
                }
                int[] customColorsAndShaping = GetCustomLinePointColorsAndShaping(ref coords, useSolveNextColor, useSolveNextDashStyle, ref customCoordColorsAndShapingIndices);

                // When custom colors are returned and the line is wider than 1 pixel, coordinates
                // and colors first go through ryedb.jdylz and ryedb.jdymb, and the draw call
                // receives true for the flag that is otherwise false.
                bool customLineColorsAndShapingAreNotWidth1Secant = true;
                if (customColorsAndShaping != null && m_lineStyle.m_dWidth > 1)
                {
                    customLineColorsAndShapingAreNotWidth1Secant = false;
                }

                if (m_bLineVisible)
                {
                    RenderingEngine.DrawData dd = null;
                    if (customLineColorsAndShapingAreNotWidth1Secant)
                    {
                        xmhzi.m_rd.MakeLineDrawData(coords, false,
                                       (float)m_lineStyle.m_dWidth + highlightOffset, m_lineStyle.m_enumPattern,
                                       m_lineStyle.m_iPatternScale,
                                       m_lineStyle.m_enumAntiAliasing, m_lineStyle.xmhzk.ToArgb(),
                                       m_lineStyle.xmhzv, false, false, customColorsAndShaping, ref dd);
                    }
                    else
                    {
                        RenderingDefinitions.PointFloat[] coords2 = ryedb.jdylz(coords);
                        int[] customColorsAndShaping2 = ryedb.jdymb(customColorsAndShaping);

                        xmhzi.m_rd.MakeLineDrawData(coords2, false,
                                       (float)m_lineStyle.m_dWidth + highlightOffset, m_lineStyle.m_enumPattern,
                                       m_lineStyle.m_iPatternScale,
                                       m_lineStyle.m_enumAntiAliasing, m_lineStyle.xmhzk.ToArgb(),
                                       m_lineStyle.xmhzv, true, false, customColorsAndShaping2, ref dd);
                    }
                    // When the line is hidden, xmjaf stays null here because it was disposed
                    // above.
                    xmjaf = dd;
                }
            }
            else
                if (m_bLineVisible)
                {
                    // Paletted path: the ref overload fills xmjaf directly with per-vertex
                    // palettedAmpls, and the custom color hooks are not called.
                    xmhzi.m_rd.MakeLineDrawData(ref xmjaf, coords, false,
                                       (float)m_lineStyle.m_dWidth + highlightOffset, m_lineStyle.m_enumPattern,
                                       m_lineStyle.m_iPatternScale,
                                       m_lineStyle.m_enumAntiAliasing, m_lineStyle.xmhzk.ToArgb(),
                                       m_lineStyle.xmhzv, true, false, palettedAmpls);
                }

            //Create points draw data
            if (m_bPointsVisible)
            {
                // For bitmap markers, the style's cached texture id is recreated when it is
                // negative or the renderer reports it as disposed.
                if (m_pointStyle.m_enumShape == Shape.Bitmap)
                {
                    if (m_pointStyle.xmhzc < 0 || xmhzi.m_rd.IsTextureDisposed(m_pointStyle.xmhzc))
                        m_pointStyle.xmhzc = xmhzi.m_rd.CreateTexture(m_pointStyle.xmhzd, m_pointStyle.m_iBitmapAlphaLevel);
                }

                RenderingDefinitions.PointShapeData shapeData = ExtensionsClass.jdpdl(m_pointStyle);
                // If the shape data still has no texture, a texture is created straight into
                // shapeData. With m_bUseImageSize set, the marker then takes xmiay and xmiaz as
                // its width and height.
                if (m_pointStyle.m_enumShape == Shape.Bitmap && shapeData.textureID < 0
                    && m_pointStyle.xmhzd != null)
                {
                    shapeData.textureID = xmhzi.m_rd.CreateTexture(m_pointStyle.xmhzd, m_pointStyle.m_iBitmapAlphaLevel);
                    if (m_pointStyle.m_bUseImageSize)
                    {
                        shapeData.width = m_pointStyle.xmiay;
                        shapeData.height = m_pointStyle.xmiaz;
                    }
                }

                // Highlight mixes every marker color and the bitmap tint 50 toward lightRed. With
                // Blink that color comes from xmhzi.rdxjh and the counter rdxjz advances on each
                // build; otherwise a fixed default color is used.
                if (IsHighlighted())
                {
                    Arction.RenderingDefinitions.ColorRD lightRed;
                    if (m_mouseHighlight == Highlight.Blink)
                    {
                        xmhzi.rdxjz++;
                        lightRed = xmhzi.rdxjh;
                    }
                    else
                        lightRed = ExtensionsClass.jdoza(DefaultColors.srgim);

                    shapeData.color1 = m_pointStyle.xmhze.CalculateGradient(lightRed, 50).Color;
                    shapeData.color2 = m_pointStyle.xmhze.CalculateGradient(lightRed, 50).Color;
                    shapeData.color3 = m_pointStyle.xmhze.CalculateGradient(lightRed, 50).Color;
                    shapeData.colorBitmapTint = m_pointStyle.xmiax.CalculateGradient(lightRed, 50).Color;
                    shapeData.width += 2;
                    shapeData.height += 2;
                }

                // All markers share one shape description and are placed at coords, which for
                // closed shapes includes the repeated first vertex.
                xmhzi.m_rd.MakeShapeListDrawData(ref xmjag, coords,
                   shapeData,
                   !m_bUserInteraction,
                   false, null, RenderingDefinitions.PointColoringTarget.None);
            }

            // Cleared only at the end of a complete build; early returns leave the flag as it was.
            xmili = false;
        }
        /// <summary>
        /// Calculate nearest series data point (SeriesPoint). Returns false if no data or out of bounds.
        /// </summary>
        /// <param name="xCoordinate">Point X coordinate relative to this chart surface</param>
        /// <param name="yCoordinate">Point Y coordinate relative to this chart surface</param>
        /// <param name="nearestAngleValue">Angle value of the nearest data point</param>
        /// <param name="nearestAmplitudeValue">Amplitude value of the nearest data point</param>
        /// <returns>True if there is nearest data point. False if out of bounds.</returns>
        public bool SolveNearestDataPointByCoord(double xCoordinate, double yCoordinate,
            out double nearestAngleValue, out double nearestAmplitudeValue)
        {
            // Delegates the search to the view of the assigned axis through wxqfq, which reports a
            // distance plus the angle and amplitude it found. A NaN distance yields false, with
            // the out values passed on as they came. Without an axis or a view, both outs are NaN
            // and the result is false.
            AxisPolar axis = xmias;
            Views.ViewRound.ViewRoundBase view = null;
            if (axis != null)
                view = axis.m_ViewBase;
            bool result = false;
            if (view != null)
            {
                double minDistance = 0;
                double angle, amplitude;
                view.wxqfq(new RenderingDefinitions.PointFloat((float)xCoordinate,
                (float)yCoordinate), this, out minDistance, out angle, out amplitude);
                nearestAngleValue = angle;
                nearestAmplitudeValue = amplitude;
                return !Double.IsNaN(minDistance);
            }

            nearestAngleValue = Double.NaN;
            nearestAmplitudeValue = Double.NaN;
            return result;
        }
        /// <summary>
        /// Gets series data point minimum and maximum amplitude value for given angle range.
        /// </summary>
        /// <param name="minAmplitude">Amplitude minimum value</param>
        /// <param name="maxAmplitude">Amplitude maximum value</param>
        /// <param name="minAngle">Angle minimum value</param>
        /// <param name="maxAngle">Angle maximum value</param>
        /// <returns>True if any data point was found in the angle range.</returns>
        public bool GetMinMaxFromAngleRange(out double minAmplitude, out double maxAmplitude,
            double minAngle, double maxAngle)
        {
            // Makes two linear passes over the live points. The first skips to the first angle at
            // or above minAngle; the second collects amplitudes until an angle exceeds maxAngle.
            // Both stop at the first mismatch, so the whole range is covered only when angles
            // ascend. Angles 10, 20, 30 with amplitudes 5, 7, 3 and a range of 15 to 30 give min 3
            // and max 7.
            int i = 0;
            for (; i < xmilq; i++)
            {
                var curPoint = m_aPoints[i];
                if (curPoint.Angle >= minAngle)
                    break;
            }
            // When nothing matches, the outs stay at double.MaxValue and double.MinValue and the
            // method returns false.
            double valMin = double.MaxValue;
            double valMax = double.MinValue;

            double amplitude;
            bool foundSome = false;
            for (int j = i; j < xmilq; j++)
            {
                PolarSeriesPoint curPoint = m_aPoints[j];
                if (curPoint.Angle > maxAngle)
                    break;

                amplitude = curPoint.Amplitude;
                if (amplitude > valMax) valMax = amplitude;
                if (amplitude < valMin) valMin = amplitude;
                foundSome = true;
            }

            minAmplitude = valMin;
            maxAmplitude = valMax;

            return foundSome;
        }

        /// <summary>
        /// Gets series data point minimum and maximum Y value for given X range.
        /// </summary>
        /// <param name="yMin">ValueY minimum value</param>
        /// <param name="yMax">ValueY maximum value</param>
        /// <param name="xRangeMin">Minimum X</param>
        /// <param name="xRangeMax">Maximum X</param>
        /// <returns>True if any data point was found in the range.</returns>
        public override bool GetMinMaxFromXRange(out double yMin, out double yMax,
            double xRangeMin, double xRangeMax)
        {
            // X maps onto angle and Y onto amplitude.
            return GetMinMaxFromAngleRange(out yMin, out yMax, xRangeMin, xRangeMax);
        }

        /// <summary>
        /// Gets title and visible flag.
        /// </summary>
        internal bool GetTitleAndVisible(out string title)
        {
            // Title is null when there is no title object.
            if (m_title != null)
                title = m_title.m_strTitleText;
            else
                title = null;

            // The returned flag is m_bShowInLegendBox, not the series' visibility.
            return m_bShowInLegendBox;
        }

        /// <summary>
        /// Stores the value and sets xmili, returning true only when the value actually changed.
        /// </summary>
        private bool ApplyCenterClipping(CenterClipping value)
        {
            if (value == m_CenterClipping)
                return false;
            m_CenterClipping = value;
            xmili = true;
            return true;
        }
        #region Saving and loading
        /// <summary>
        /// Writes a header row, then one Angle and Amplitude row per live point; spare capacity and
        /// other point fields are not written. The header and rows are still written when xmilq is
        /// zero. Exceptions from creating or writing the file propagate to the caller.
        /// </summary>
        public virtual bool SaveToCSV(string file, SeparatorCSV separator)
        {
            bool result = false;
            ChartTools.xjasc(file);
            using (System.IO.StreamWriter sw = File.CreateText(file))
            {
                if (m_aPoints != null)
                {
                    PolarSeriesPoint p;
                    char a, b;
                    // The separator enum yields the column character a and the character b, which
                    // xjarh uses when formatting each number.
                    ChartTools.xjarg(separator, out a, out b);
                    sw.WriteLine("Angle" + a + "Amplitude");
                    string formatStr = "{0}" + a + "{1}";
                    for (int i = 0; i < xmilq; i++)
                    {
                        p = m_aPoints[i];
                        string lineStr =
                            string.Format(formatStr,
                            ChartTools.xjarh(p.Angle, b),
                            ChartTools.xjarh(p.Amplitude, b));
                        sw.WriteLine(lineStr);
                    }
                }
                result = true;
            }
            return result;
        }
        /// <summary>
        /// Returns false without reading when ChartTools.xjasb rejects the file, and any exception
        /// also ends in false. Points are replaced only when xjase reports success.
        /// </summary>
        public virtual bool LoadFromCSV(string file, SeparatorCSV separator)
        {
            bool result = ChartTools.xjasb(file);
            if (!result)
                return false;

            List<PolarSeriesPoint> polarSeriesPoints = new List<PolarSeriesPoint>();
            char a, b;
            ChartTools.xjarg(separator, out a, out b);

            try
            {
                ChartTools.asyie sc = delegate(string s)
                {
                    string[] sa = s.Split(a);
                    // Lines that do not split into exactly two fields are rejected; if a is ';',
                    // then "10;2.5" gives a point and "10;2.5;1" does not.
                    if (sa.Length != 2)
                        return false;
                    PolarSeriesPoint sp = new PolarSeriesPoint();
                    sp.Angle = ParseDouble(sa[0]);
                    sp.Amplitude = ParseDouble(sa[1]);
                    polarSeriesPoints.Add(sp);
                    return true;
                };
                var loadStatus = ChartTools.xjase(file, separator, sc);
                result = loadStatus.Item1;
                if (loadStatus.Item1)
                {
                    // Assigning Points runs OnPointsChanged, which sets the count to the new
                    // length and invalidates; amvan then runs as it does in AddPoints.
                    Points = polarSeriesPoints.ToArray();
                    amvan();
                    return true;
                }
            }
            catch { result = false; }

            return result;
        }

        /// <summary>
        /// Add new series points. Returns point count after the operation.
        /// </summary>
        /// <param name="points">Points to add</param>
        /// <param name="invalidateChart">true if you want to invalidate the chart right away</param>
        /// <returns>Returns point count after the operation.</returns>
        public int AddPoints(PolarSeriesPoint[] points, bool invalidateChart)
        {
            // Appends under the data lock. When the array is too small it grows to 1.5 times the
            // needed size, so repeated appends seldom reallocate: 100 live points in 100 slots
            // plus 20 new ones need 120, so 180 slots are allocated.
            lock (m_lockDataPoints)
            {
                xmili = true;
                if (xmilq + points.Length > m_aPoints.Length)
                {
                    int newTotalPoints = (xmilq + points.Length) * 6 / 4;
                    PolarSeriesPoint[] newArray = null;
                    try
                    {
                        newArray = new PolarSeriesPoint[newTotalPoints];
                    }
                    catch (OutOfMemoryException)
                    {
                        // After one failed allocation a collection is forced and the allocation
                        // retried. A second failure adds nothing, reports a recoverable error when
                        // the jdpbu check passes, and returns the unchanged count with xmili still
                        // set.
                        GC.Collect();
                        try
                        {
                            newArray = new PolarSeriesPoint[newTotalPoints];
                        }
                        catch (OutOfMemoryException oem)
                        {
                            if (ExtensionsClass.jdpbu(xmhzi, false))
                            {
                                xmhzi.cslvn(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "Series.OutOfMemoryException.", oem.StackTrace, false, oem);
                            }

                            return xmilq;
                        }
                    }
                    // Only the live prefix is copied into the new array.
                    Array.Copy(m_aPoints, newArray, xmilq);
                    m_aPoints = newArray;
                }
                Array.Copy(points, 0, m_aPoints, xmilq, points.Length);
                xmilq += points.Length;

                //If necessary, create derivative point source (for example for Point-line series
                //that require caluculated points.)
                amvan();

                // The count is pushed separately because OnPointsChanged returns early for this
                // same reference.
                this.SetCurrentValue(SeriesBasePolar.PointsProperty, m_aPoints);
                this.SetCurrentValue(PointCountProperty, xmilq);
            }
            // Invalidation is optional and happens outside the lock.
            if (invalidateChart)
                yspxn(this, this, 0u, "");

            return xmilq;
        }
        #endregion
        /// <summary>
        /// Get nearest polar series point (data point) for the given position.
        /// </summary>
        /// <param name="pos">Position in client coordinates of the chart</param>
        /// <param name="screenCoordinates">Position of the nearest data point in pixels relative to the render surface</param>
        /// <returns>Nearest data point (PointDouble3D)</returns>
        public PointDouble3D GetNearestDataPoint(PointFloat pos, DataCursor.DataCursor cursor, out PointFloat screenCoordinates, out float distance)
        {
            // Finds the cursor target from the pixels cached by the last tyqkh, testing markers
            // first and then the line. The Z component carries the matched point index as a
            // double. When a candidate lowers nearestDistance, angle and amplitude come from
            // converting screenCoordinates back through the axis. With tracking off or the series
            // hidden, every component is NaN.
            screenCoordinates = new Arction.RenderingDefinitions.PointFloat(float.NaN, float.NaN);
            distance = 0;
            // Stays -1 unless a marker hit or a line search picks a vertex. It is returned as the Z
            // component.
            double nearestPointIndex = -1;

            if (!m_bEnableCursorTracking || !m_bVisible)
            {
                return new PointDouble3D(double.NaN, double.NaN, Double.NaN);
            }
            PointDouble3D nearestPoint = new PointDouble3D(double.NaN, double.NaN, Double.NaN);
            PolarSeriesPoint[] localPoints = m_aPoints;
            nearestPoint = new PointDouble3D(double.NaN, double.NaN, double.NaN);
            bool nearestPointObtained = false;
            float nearestDistance = float.MaxValue;
            // Bounded by both the live count and the cache, because points added after the last
            // build are not yet in the cache.
            int trackedCount = Math.Min(xmilq, m_PreCalculatedPF.Length);

            if (m_bPointsVisible)
            {
                // In snap mode, a successful view search returns at once with a NaN Z, skipping
                // the line search.
                if (xmhzi.m_viewPolar.m_dataCursor.m_bSnapToNearestDataPoint)
                {
                    double tmpx, tmpy;
                    if (SolveNearestDataPointByCoord(pos.X, pos.Y, out tmpx, out tmpy))
                    {
                        PointFloat pf = xmias.ValueToCoordDouble(tmpx, tmpy, false);
                        screenCoordinates = new PointFloat(pf.X, pf.Y);
                        nearestPoint = new PointDouble3D(tmpx, tmpy, Double.NaN);
                        return nearestPoint;
                    }
                }
                else
                {
                    // Without snapping, a marker is hit when pos lies inside a box of half the
                    // marker size plus half the border around the truncated pixel. The box widens
                    // by 2 on each side whenever a mouse highlight mode is set: width 8 with
                    // border 2 gives a half-extent of 5, or 7 with highlight. A later hit
                    // overwrites an earlier one, so the last matching index wins.
                    int bothDirections = 0;
                    if (m_mouseHighlight != Highlight.None)
                    {
                        bothDirections = 2;
                    }
                    for (int i = 0; i < trackedCount; i++)
                    {
                        PointFloat point = m_PreCalculatedPF[i];
                        if ((int)point.X - (m_pointStyle.m_dWidth / 2.0 + m_pointStyle.m_dBorderWidth / 2.0 + bothDirections) < pos.X && (int)point.X + (m_pointStyle.m_dWidth / 2.0 + m_pointStyle.m_dBorderWidth / 2.0 + bothDirections) > pos.X && (int)point.Y - (m_pointStyle.m_dHeight / 2.0 + m_pointStyle.m_dBorderWidth / 2.0 + bothDirections) < pos.Y && (int)point.Y + (m_pointStyle.Height / 2.0 + m_pointStyle.m_dBorderWidth / 2.0 + bothDirections) > pos.Y)
                        {
                            screenCoordinates = new PointFloat(pos.X, pos.Y);
                            nearestPoint = new PointDouble3D(localPoints[i].m_Angle, localPoints[i].m_Amplitude, double.NaN);
                            nearestDistance = Arction.RenderingDefinitions.MathRoutines.inggy(pos, screenCoordinates);
                            nearestPointIndex = i;
                            nearestPointObtained = true;
                        }
                    }
                }
            }
            // In snap mode, each segment's two end vertices are compared by distance, so the
            // result is always a vertex. Because the first comparison uses <=, a later vertex that
            // ties wins.
            if (m_bLineVisible)
            {
                if (xmhzi.m_viewPolar.m_dataCursor.m_bSnapToNearestDataPoint)
                {
                    for (int i = 0; i < trackedCount - 1; i++)
                    {
                        PointFloat p1 = m_PreCalculatedPF[i];
                        PointFloat p2 = m_PreCalculatedPF[i + 1];
                        float distanceToFloat1 = Arction.RenderingDefinitions.MathRoutines.inggy(p1, pos);
                        float distanceToFloat2 = Arction.RenderingDefinitions.MathRoutines.inggy(p2, pos);
                        if (distanceToFloat1 <= nearestDistance)
                        {
                            nearestDistance = distanceToFloat1;
                            screenCoordinates = p1;
                            nearestPointIndex = i;
                        }
                        if (distanceToFloat2 < nearestDistance)
                        {
                            nearestDistance = distanceToFloat2;
                            screenCoordinates = p2;
                            nearestPointIndex = i + 1;
                        }
                    }
                }
                else
                {
                    // Without snapping, the line is searched only if no marker was hit. A segment
                    // whose inghb projection distance beats the best so far moves
                    // screenCoordinates to the projected point and leaves the index as it is. When
                    // inghb gives NaN or no improvement, the segment's endpoints are compared
                    // instead, and they can set the index.
                    if (!nearestPointObtained)
                    {
                        for (int i = 0; i < trackedCount - 1; i++)
                        {
                            PointFloat p1 = m_PreCalculatedPF[i];
                            PointFloat p2 = m_PreCalculatedPF[i + 1];
                            float q;
                            PointFloat tmpPf;
                            float distanceBetweenPointAndInterpolatedFloat;
                            distanceBetweenPointAndInterpolatedFloat = Arction.RenderingDefinitions.MathRoutines.inghb(p1, p2, pos, out tmpPf, out q);
                            if (!float.IsNaN(distanceBetweenPointAndInterpolatedFloat) && distanceBetweenPointAndInterpolatedFloat < nearestDistance)
                            {
                                if (distanceBetweenPointAndInterpolatedFloat < nearestDistance)
                                {
                                    nearestDistance = distanceBetweenPointAndInterpolatedFloat;
                                    screenCoordinates = new PointFloat(tmpPf.X, tmpPf.Y);
                                }
                            }
                            else
                            {
                                float distanceToFloat1 = Arction.RenderingDefinitions.MathRoutines.inggy(p1, pos);
                                float distanceToFloat2 = Arction.RenderingDefinitions.MathRoutines.inggy(p2, pos);
                                if (distanceToFloat1 <= nearestDistance)
                                {
                                    nearestDistance = distanceToFloat1;
                                    screenCoordinates = p1;
                                    nearestPointIndex = i;
                                }
                                if (distanceToFloat2 < nearestDistance)
                                {
                                    nearestDistance = distanceToFloat2;
                                    screenCoordinates = p2;
                                    nearestPointIndex = i + 1;
                                }
                            }
                        }
                    }
                }
            }

            // If no candidate lowered nearestDistance, whatever nearestPoint already holds is
            // returned unchanged.
            if (nearestDistance < float.MaxValue)
            {
                // Converts the chosen pixel back to angle and amplitude and stores the index, or
                // -1, as Z.
                PointPolar tmpPp = xmias.CoordToValue(ExtensionsClass.jdozg(screenCoordinates), false);
                nearestPoint = new PointDouble3D(tmpPp.Angle, tmpPp.Amplitude, nearestPointIndex);

            }
            return nearestPoint;
        }
    }
}

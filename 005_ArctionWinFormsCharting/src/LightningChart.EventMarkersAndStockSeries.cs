/*
 * Draws the XY view's chart event markers and stock series for one X axis. Draw_EventMarkers goes
 * through the view's event markers, works out each marker's screen point, and passes it to
 * Draw_EventMarkerShapeAndLabel. That method draws the shape, stores its bounds on the marker and
 * queues the label text into one of three batches, so all text is drawn after all shapes under the
 * same clip its shape used. Series event markers also get a visual-value line from
 * Draw_EventMarkerShapeAndLabel_MarkerVisualValue. Draw_StockSeries computes point coordinates for
 * each matching stock series and draws candle bodies or open/close ticks around each high-low
 * stick.
 */
using System;
using System.Collections.Generic;
using BatchTextDrawItem = Arction.RenderingDefinitions.BatchTextDrawItem;
using PointFloat = Arction.RenderingDefinitions.PointFloat;
using RectangleRD = Arction.RenderingDefinitions.RectangleRD;
using SharedFont = Arction.RenderingDefinitions.SharedFont;

#pragma warning disable 1591

namespace Arction.WinForms.Charting
{
    public sealed partial class LightningChart : System.Windows.Forms.UserControl, IChartNode, IChartNodeInt, System.IDisposable
    {
        /// <summary>
        /// Called once per X axis and pass. Only markers bound to this axis, or not bound to any X
        /// axis, are drawn. Shapes are drawn at once, while label text is collected and drawn at
        /// the end in three groups keyed by clipping mode.
        /// </summary>
        private void Draw_EventMarkers(Axes.AxisX axisX, double rangeStart, double rangeEnd, int pass)
        {
            // Returns early when there are no markers, so no text lists are built and the clipping
            // region is not touched.
            if (m_viewXY.m_listChartEventMarkers == null || m_viewXY.m_listChartEventMarkers.Count < 1)
            {
                return;
            }
            Single x, y;
            // Three text batches, one per clipping mode. Each is drawn after the loop under the
            // same clip its markers' shapes were drawn with.
            System.Collections.Generic.List<BatchTextDrawItem> graphClippedItems = new
            System.Collections.Generic.List<BatchTextDrawItem>();
            System.Collections.Generic.List<BatchTextDrawItem> unclippedItems = new System.Collections.Generic.List<BatchTextDrawItem>();
            System.Collections.Generic.List<BatchTextDrawItem> rangeClippedItems = new System.Collections.Generic.List<BatchTextDrawItem>(9);
            // The incoming clip is kept so every branch below can restore it after a temporary
            // change.
            RectangleRD clipRegion = dsvhe.GetClippingRegion();
            // The graph clip is the graph-and-axes area limited to the incoming clip, so
            // graph-clipped markers never draw outside either one.
            RectangleRD graphClip = Arction.RenderingDefinitions.RectangleRD.Intersect(m_viewXY.m_rectfAreaGraphsAndAxes, clipRegion);
            if (m_viewXY.m_listChartEventMarkers != null)
            {
                System.Collections.Generic.IList<Arction.WinForms.Charting.EventMarkers.ChartEventMarker> markers =
                m_viewXY.m_listChartEventMarkers;
                foreach (Arction.WinForms.Charting.EventMarkers.ChartEventMarker marker in markers ??
                EmptyList<Arction.WinForms.Charting.EventMarkers.ChartEventMarker>.Instance)
                {

                    // A marker that should follow an X axis but has none yet is bound before use,
                    // so m_axisXInt is set for the axis comparison below.
                    if (marker.m_axisXInt == null && marker.m_bBindToXAxis)
                    {
                        marker.BindAxisX(m_viewXY);
                    }
                    if (marker.m_bVisible)
                    {
                        if (marker.m_bBindToXAxis)
                        {
                            // Markers bound to another X axis belong to that axis's call. A value
                            // outside this axis's range is skipped, with m_bClipInsideXRange
                            // passed to the range test.
                            if ((object)marker.m_axisXInt != (object) axisX ||
                         !Arction.WinForms.Charting.Axes.AxisX.IsPointInRange(axisX, 0, marker.m_dXValue, marker.m_bClipInsideXRange))
                            {
                                continue;
                            }
                            x = axisX.ValueToCoordArg1Int(marker.m_dXValue, rangeStart, rangeEnd);
                        }
                        else
                        {
                            // Unbound markers start at x = 0. They get a real x only through the
                            // fixed-coordinate logic or the offset added below.
                            x = 0f;
                        }
                        switch (marker.m_enumVertPosition)
                        {
                            case ChartEventMarkerVerticalPosition.Top:
                                y = 0f;
                                break;
                            case ChartEventMarkerVerticalPosition.GraphTop:
                                y = m_viewXY.m_iMarginTop;
                                break;
                            case ChartEventMarkerVerticalPosition.GraphCenter:
                                // Midpoint between the top margin and dsuyz minus the bottom
                                // margin. With margin top 20, dsuyz 400 and margin bottom 40: (400
                                // - 40 + 20) / 2 = 190, halfway between 20 and 360.
                                y = (dsuyz - m_viewXY.m_iMarginBottom + m_viewXY.m_iMarginTop) / 2f;
                                break;
                            case ChartEventMarkerVerticalPosition.GraphBottom:
                                y = dsuyz - m_viewXY.m_iMarginBottom;
                                break;
                            case ChartEventMarkerVerticalPosition.Bottom:
                                y = dsuyz;
                                break;
                            default:
                                // Any other enum value falls back to the same graph-center
                                // placement.
                                y = (dsuyz - m_viewXY.m_iMarginBottom + m_viewXY.m_iMarginTop) / 2f;
                                break;
                        }
                        if (marker.m_bPositionFixedToCoordinates)
                        {
                            // With Direct3D11 both coordinates always come from axis values. The
                            // first Y axis in the view is the fallback when the marker has no Y
                            // axis, so the view needs at least one Y axis here.
                            if (dsuyn == RenderingEngineKind.Direct3D11)
                            {
                                Arction.WinForms.Charting.Axes.AxisY fixedAxisY = marker.m_axisYInt;
                                if (fixedAxisY == null)
                                {
                                    fixedAxisY = m_viewXY.m_listYAxes[0];
                                }
                                x = axisX.ValueToCoord(marker.m_pointFixedValue.X, true);
                                y = fixedAxisY.ValueToCoord(marker.m_pointFixedValue.Y);
                            }
                            else
                            {
                                if (marker.m_bBindToXAxis)
                                {
                                    x = axisX.ValueToCoord(marker.m_pointFixedValue.X, true);
                                }
                                else
                                {
                                    // The offset is subtracted here and added back below, so the
                                    // final x is m_fBaseX + m_fMovedX + m_fDragDeltaX with no
                                    // offset. The same holds for y.
                                    x = marker.m_fBaseX + marker.m_fMovedX - marker.m_offset.m_iX + marker.m_fDragDeltaX;
                                }
                                Arction.WinForms.Charting.Axes.AxisY boundAxisY = marker.m_axisYInt;
                                if (boundAxisY != null)
                                {
                                    y = boundAxisY.ValueToCoord(marker.m_pointFixedValue.Y);
                                }
                                else
                                {
                                    y = marker.m_fBaseY + marker.m_fMovedY - marker.m_offset.m_iY + marker.m_fDragDeltaY;
                                }
                            }
                        }
                        // The pixel offset is added after any branch, so it shifts axis-based and
                        // fixed positions alike.
                        x += marker.m_offset.m_iX;
                        y += marker.m_offset.m_iY;
                        // The three branches choose the text batch and the clip for the shape.
                        // Graph clipping wins over range clipping, and the clip is reset to
                        // clipRegion after each temporary change.
                        if (marker.m_bClipInsideGraph)
                        {
                            dsvhe.SetClippingRegion(graphClip);
                            Draw_EventMarkerShapeAndLabel(x, y, marker, 0, ref graphClippedItems, marker.m_bClipInsideXRange ||
                                marker.m_bClipInsideGraph);
                            dsvhe.SetClippingRegion(clipRegion);
                        }
                        else if (!marker.m_bClipInsideXRange)
                        {
                            // For markers clipped neither to the graph nor to the X range, the
                            // shape is drawn with RectangleRD.Empty as the clipping region.
                            dsvhe.SetClippingRegion(RectangleRD.Empty);
                            Draw_EventMarkerShapeAndLabel(x, y, marker, 0, ref unclippedItems, marker.m_bClipInsideXRange ||
                                marker.m_bClipInsideGraph);
                            dsvhe.SetClippingRegion(clipRegion);
                        }
                        else
                        {
                            dsvhe.SetClippingRegion(clipRegion);
                            Draw_EventMarkerShapeAndLabel(x, y, marker, 0, ref rangeClippedItems, marker.m_bClipInsideXRange ||
                                marker.m_bClipInsideGraph);
                        }
                    }
                }
            }
            // Text batches are drawn after every shape, so labels sit above all marker shapes.
            // Each batch uses the same clip as its shapes.
            if (0 < unclippedItems.Count)
            {
                dsvhe.SetClippingRegion(RectangleRD.Empty);
                dsvhe.DrawText(unclippedItems);
                dsvhe.SetClippingRegion(clipRegion);
            }
            if (0 < rangeClippedItems.Count)
            {
                dsvhe.SetClippingRegion(clipRegion);
                dsvhe.DrawText(rangeClippedItems);
            }
            if (0 < graphClippedItems.Count)
            {
                dsvhe.SetClippingRegion(graphClip);
                dsvhe.DrawText(graphClippedItems);
                dsvhe.SetClippingRegion(clipRegion);
            }
        }

        /// <summary>
        /// Draws one marker shape at (x, y) and records its bounds in m_rectShapeBounds, or
        /// m_rectShapeBoundsAlt when shapeIndex is 1. It then queues the label text into textItems
        /// and draws the label's background rectangle. When clipToGraph is true, a shape that lies
        /// wholly outside the horizontal graph margins is not drawn, but its bounds and label are
        /// still processed.
        /// </summary>
        private void Draw_EventMarkerShapeAndLabel<T>(Single x, Single y, Arction.WinForms.Charting.EventMarkers.EventMarkerCommonBase<T> marker, int shapeIndex, ref System.Collections.Generic.List<BatchTextDrawItem> textItems, bool clipToGraph) where T : ChartNode
        {
            // Singular coordinates stop all work, including the bounds update, so the marker keeps
            // its bounds from the earlier draw.
            if (ChartTools.IsSingularFloat(x) || ChartTools.IsSingularFloat(y))
            {
                return;
            }
            MarkerShapeData shape = marker.m_shapeData;
            float poleWidth = (float)shape.PoleWidth;
            int flagOffsetY, flagOffsetX;
            Single borderWidth;
            Arction.RenderingDefinitions.RectangleRD shapeBounds;
            // Example: width 20, x = 5 and a left margin of 20 give 5 + 10 = 15 < 20, so the shape
            // is skipped when clipToGraph is true. A shape only partly inside the margins is still
            // drawn.
            if (!clipToGraph || x + shape.Width / 2d >= m_viewXY.m_iMarginLeft &&
                x - shape.Width / 2d <= dsuza - m_viewXY.m_iMarginRight)
            {
                int roundedX = MathRoutines.RoundToInt(x);
                // A bitmap shape with an image file is drawn as a stretched, white-tinted bitmap
                // fill centered on (x, y) at the shape's size and angle. Highlighting is not
                // applied to it, and the temporary fill is disposed right after drawing.
                if (shape.Shape == Shape.Bitmap && null != shape.ImageFile)
                {
                    BitmapFill bitmapFill = new BitmapFill(null);
                    bitmapFill.m_imageFileInfo = shape.ImageFile;
                    bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
                    bitmapFill.m_color = Arction.RenderingDefinitions.ColorRD.White;
                    dsvhe.DrawMarker(new Arction.RenderingDefinitions.PointFloat(0.5f, 0.5f), new Arction.RenderingDefinitions.PointFloat(x,
                    y), new Arction.RenderingDefinitions.SizeFloat((Single)shape.Width, (Single)shape.Height), bitmapFill,
                    (Single)shape.Angle, 0f);
                    bitmapFill.Dispose();
                }
                else if (marker.m_currentHighlight != Highlight.None)
                {
                    // The shape data is the marker's own object, so its five colors are saved here
                    // and restored after drawing. Without this, each highlighted frame would blend
                    // the stored colors again.
                    Arction.RenderingDefinitions.ColorRD color1 = shape.Color1;
                    Arction.RenderingDefinitions.ColorRD color2 = shape.Color2;
                    Arction.RenderingDefinitions.ColorRD color3 = shape.Color3;
                    Arction.RenderingDefinitions.ColorRD borderColor = shape.BorderColor;
                    Arction.RenderingDefinitions.ColorRD accentColor = shape.AccentColor;
                    Arction.RenderingDefinitions.ColorRD highlightColor = DefaultColors.SimpleHighlightGradient.InternalCopy();
                    if (marker.m_mouseHighlight == Highlight.Blink)
                    {
                        dsuyx++;
                        highlightColor = dsuyf;
                    }
                    // Each color is blended by 50 toward the highlight color, which is the blink
                    // color when the mouse highlight is Blink.
                    shape.Color1 = shape.Color1.CalculateGradient(highlightColor, 50d);
                    shape.Color2 = shape.Color2.CalculateGradient(highlightColor, 50d);
                    shape.Color3 = shape.Color3.CalculateGradient(highlightColor, 50d);
                    shape.BorderColor = shape.BorderColor.CalculateGradient(highlightColor, 50d);
                    shape.AccentColor = shape.AccentColor.CalculateGradient(highlightColor, 50d);
                    dsvhe.DrawMarker(shape, roundedX, MathRoutines.RoundToInt(y));
                    // Only series event markers also draw the visual-value line, at the rounded x
                    // of the shape.
                    if ((object)marker is Arction.WinForms.Charting.EventMarkers.SeriesEventMarker)
                    {
                        Draw_EventMarkerShapeAndLabel_MarkerVisualValue((object)marker as
                         Arction.WinForms.Charting.EventMarkers.SeriesEventMarker, shape, marker.m_axisYInt, roundedX);
                    }
                    shape.Color1 = color1;
                    shape.Color2 = color2;
                    shape.Color3 = color3;
                    shape.BorderColor = borderColor;
                    shape.AccentColor = accentColor;
                }
                else
                {
                    dsvhe.DrawMarker(shape, roundedX, MathRoutines.RoundToInt(y));
                    if ((object)marker is Arction.WinForms.Charting.EventMarkers.SeriesEventMarker)
                    {
                        Draw_EventMarkerShapeAndLabel_MarkerVisualValue((object)marker as
                         Arction.WinForms.Charting.EventMarkers.SeriesEventMarker, shape, marker.m_axisYInt, roundedX);
                    }
                }
            }
            // Flag shapes sit to the right of their pole and above the anchor. Width 20, height 10
            // and pole width 2 give flagOffsetX = 11 and flagOffsetY = -5, so the bounds' left
            // edge is x + 11 - 10 - borderWidth.
            flagOffsetY = -(int)(shape.Height / 2d);
            flagOffsetX = (int)(shape.Width / 2d + poleWidth / 2d);
            borderWidth = (float)shape.BorderWidth;
            if (shape.Shape == Shape.Flag || shape.Shape == Shape.FlagLightning)
            {
                // The bounds add the border width on every side, so the rectangle is width +
                // 2·border by height + 2·border.
                shapeBounds = new RectangleRD((float)(x + flagOffsetX - shape.Width / 2d - borderWidth), (float)(y + flagOffsetY -
                shape.Height / 2d - borderWidth), (float)(shape.Width + 2d * borderWidth), (float)(shape.Height + 2d * borderWidth));
            }
            else
            {
                shapeBounds = new RectangleRD((float)(x - shape.Width / 2d - borderWidth), (float)(y - shape.Height / 2d -
               borderWidth), (float)(shape.Width + 2d * borderWidth), (float)(shape.Height + 2d * borderWidth));
            }
            // Draw_EventMarkers always passes 0, so from there only m_rectShapeBounds is updated.
            if (shapeIndex == 1)
            {
                marker.m_rectShapeBoundsAlt = shapeBounds;
            }
            else
            {
                marker.m_rectShapeBounds = shapeBounds;
            }
            if (marker.m_label != null && marker.m_label.m_bVisible)
            {
                Alignment vertAlignment = Alignment.Center;
                Alignment horizAlignment = Alignment.Near;
                Single labelX = x;
                Single labelY = y;
                // The label distance is added beyond the half shape size. With y = 100, height 20
                // and distance 5, a bottom-aligned label gets labelY = (int)(100 + 10 + 5) = 115.
                Single distance = marker.m_label.m_iDistance;
                // Center alignment leaves the label at the anchor. Top and bottom move it beyond
                // the shape edge, and the casts truncate the results to whole pixels.
                if (marker.m_label.m_enumVertAlign == AlignmentVertical.Bottom)
                {
                    vertAlignment = Alignment.Far;
                    labelY = (int)(y + shape.Height / 2d + distance);
                }
                else if (marker.m_label.m_enumVertAlign == AlignmentVertical.Center)
                {
                    vertAlignment = Alignment.Center;
                }
                else if (marker.m_label.m_enumVertAlign == AlignmentVertical.Top)
                {
                    vertAlignment = Alignment.Near;
                    labelY = (int)(y - shape.Height / 2d - distance);
                }
                if (marker.m_label.m_enumHorizAlign == AlignmentHorizontal.Left)
                {
                    horizAlignment = Alignment.Near;
                    labelX = (int)(x - shape.Width / 2d - distance);
                }
                else if (marker.m_label.m_enumHorizAlign == AlignmentHorizontal.Center)
                {
                    horizAlignment = Alignment.Center;
                }
                else if (marker.m_label.m_enumHorizAlign == AlignmentHorizontal.Right)
                {
                    horizAlignment = Alignment.Far;
                    labelX = (int)(x + shape.Width / 2d + distance);
                }
                // Flag labels get the same offset as the flag body, so they follow the flag
                // instead of the pole anchor.
                if (shape.Shape == Shape.Flag || shape.Shape == Shape.FlagLightning)
                {
                    flagOffsetY = -(int)(shape.Height / 2d);
                    flagOffsetX = (int)(shape.Width / 2d + poleWidth / 2d);
                    labelY += flagOffsetY;
                    labelX += flagOffsetX;
                }
                // The text item is only queued here. The caller draws it later in its batch, after
                // all shapes.
                BatchTextDrawItem textItem = new BatchTextDrawItem(marker, null, marker.m_label.m_strTitleText, new
            PointFloat(labelX, labelY), marker.m_label.m_font, marker.m_label.m_color, horizAlignment, vertAlignment, marker.m_label.m_dAngle,
            ref marker.m_label.m_textSize);
                textItem.m_rectFTextMeasured = dsvcm(marker.m_label.m_strTitleText,
                marker.m_label.m_font);
                // Shadow items go into the list before the text item, so they are drawn first,
                // under the text.
                if (marker.m_label.m_shadow != null)
                {
                    textItems.AddRange(marker.m_label.m_shadow.CreateShadowItems(textItem));
                }
                textItems.Add(textItem);
                // The label's stored text size is measured with a font at 90 percent of the label
                // size. That size is used for the background rectangle below.
                SharedFont smallerFont = new SharedFont(marker.m_label.m_font, marker.m_label.m_font.Size * 0.9f);
                marker.m_label.m_textSize = dsvcm(marker.m_label.m_strTitleText, smallerFont);
                PointFloat textPosition = GetTextDrawItemTextPositionCoordinates(textItem, dsvcm);
                // The background rectangle is centered on the computed text position and drawn
                // right away. The queued text is drawn later, on top of it.
                RectangleRD labelRect = new RectangleRD(textPosition.X - marker.m_label.m_textSize.Width / 2f, textPosition.Y -
               marker.m_label.m_textSize.Height / 2f, marker.m_label.m_textSize.Width, marker.m_label.m_textSize.Height);
                Draw_Rectangle(labelRect, new Arction.RenderingDefinitions.PointFloat(0.5f, 0.5f), marker.m_label.m_fill,
               false, Arction.RenderingDefinitions.RectangleRD.Empty, marker.m_label.m_dAngle, marker.m_label.m_border.m_style,
               (float)marker.m_label.m_border.m_dWidth, marker.m_label.m_border.m_color, marker.m_label.m_border.m_colorSecondary);
            }
        }

        /// <summary>
        /// For a series event marker whose visual value is shown, this draws the line returned by
        /// Draw_EventMarkerShapes_GetIsoXYValues at screen x. The drawing is clipped vertically to
        /// the helper's band and horizontally to the X axis's graph area when there is one.
        /// m_iVisualValueX is set to x when the line is drawn, and to -1000 otherwise.
        /// </summary>
        private void Draw_EventMarkerShapeAndLabel_MarkerVisualValue(Arction.WinForms.Charting.EventMarkers.SeriesEventMarker marker, MarkerShapeData shape, Arction.WinForms.Charting.Axes.AxisY axisY, int x)
        {
            marker.m_iVisualValueX = -1000;
            // Without a Y axis nothing is drawn, and m_iVisualValueX keeps -1000.
            if (axisY != null && marker.IsVisualValueShown())
            {
                marker.m_iVisualValueX = x;
                float clipTop, clipHeight;
                int[] segmentLengths;
                Arction.RenderingDefinitions.PointFloat[] points = Draw_EventMarkerShapes_GetIsoXYValues(shape, axisY, x, out
               clipTop, out clipHeight, out segmentLengths);
                RenderGeometry geometry = null;
                // One segment is built directly with MakeGeometry. Several segments go through
                // CacheGeometry with the segment lengths, which fills geometry by ref.
                if (segmentLengths != null && segmentLengths.Length == 1)
                {
                    geometry = dsvhe.MakeGeometry(points, true, 1f, unchecked((Arction.RenderingDefinitions.LinePattern)(-1)), 1,
                   (Arction.RenderingDefinitions.LineAntialias)0, segmentLengths[0], (Arction.RenderingDefinitions.LineJointMitering)1, false, false);
                }
                else
                {
                    dsvhe.CacheGeometry(points, true, 1f, unchecked((Arction.RenderingDefinitions.LinePattern)(-1)), 1,
                   (Arction.RenderingDefinitions.LineAntialias)0, segmentLengths[0], (Arction.RenderingDefinitions.LineJointMitering)1, false, false, segmentLengths, ref geometry);
                }
                RectangleRD previousClip = dsvhe.GetClippingRegion();
                // The default horizontal clip starts one pixel right of dsvge and ends two pixels
                // short of dsuza minus dsvge and dsvgg. The vertical band comes from the helper's
                // clipTop and clipHeight.
                RectangleRD clip = new RectangleRD(dsvge + 1, clipTop, dsuza -
               dsvge - dsvgg - 2, clipHeight);
                // When the marker's X axis has a graph area, its outer rectangle replaces the
                // horizontal extent, keeping the line inside that area.
                if (marker.m_axisXInt != null && marker.m_axisXInt.m_graphArea != null)
                {
                    clip.X = marker.m_axisXInt.m_graphArea.OuterRect.Left;
                    clip.Width = marker.m_axisXInt.m_graphArea.OuterRect.Width;
                }
                // The clip is changed only around this draw and restored afterwards, so the
                // caller's clip for later markers stays the same.
                dsvhe.SetClippingRegion(clip);
                dsvhe.DrawGeometry(geometry, true);
                dsvhe.SetClippingRegion(previousClip);
                geometry.Dispose();
            }
        }

        /// <summary>
        /// Draws the stock series on this X axis whose behind-line-series flag matches
        /// behindLineSeries, for the given pass. The method is called separately for series behind
        /// and in front of line series. stickWidth replaces each series' stick pixel width only
        /// while its coordinates are computed.
        /// </summary>
        private void Draw_StockSeries(Arction.WinForms.Charting.Axes.AxisX axisX, double rangeStart, double rangeEnd, int pass, double stickWidth, int stickCount, bool behindLineSeries)
        {
            if (dsvhe == null)
            {
                return;
            }
            if (m_viewXY.m_listStockStickSeries.Count < 1)
            {
                return;
            }
            RectangleRD area;
            // Pass 0 uses the axis's primary clip rectangle, and any other pass uses the secondary
            // one.
            if (pass == 0)
            {
                area = axisX.m_rectPrimaryClip;
            }
            else
            {
                area = axisX.m_rectSecondaryClip;
            }
            bool segmented = axisX.IsSegmented(pass);
            // A rectangle geometry covering the pass area. It is set as the brush only while the
            // stick features geometry is drawn, and disposed after the loop.
            RenderGeometry brushGeometry = dsvhe.MakeGeometry(area, 0d, Arction.RenderingDefinitions.ColorRD.White,
           Arction.RenderingDefinitions.ColorRD.White, 0d);
            YAxesLayout layout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
            {
                layout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }
            // Direct3D9 sets the clip after the features geometry is drawn. Other engines set it
            // before.
            bool clipFirst = !(dsvhd.EngineType == RenderingEngineKind.Direct3D9);
            foreach (Arction.WinForms.Charting.SeriesXY.StockSeries series in m_viewXY.m_listStockStickSeries)
            {
                // A series is skipped when it is hidden, belongs to another X axis, has no Y axis,
                // sits on the wrong side of line series, or has no points.
                if (series.m_bVisible && (object)series.m_axisXInt == (object)axisX && series.m_axisYInt != null &&
               series.m_bBehindLineSeries == behindLineSeries && series.m_iPointCount != 0)
                {
                    int axisIndex = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.IndexOf(series.m_axisYInt) :
                   -1;
                    // In Layered layout the index is forced to 0, so the series is drawn even if
                    // its Y axis is not in the view's list. Other layouts require the Y axis to be
                    // listed.
                    if (layout == YAxesLayout.Layered)
                    {
                        axisIndex = 0;
                    }
                    if (axisIndex >= 0)
                    {
                        float segmentTop, segmentHeight;
                        series.m_axisYInt.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                        Arction.RenderingDefinitions.RectangleRD stackClip = area;
                        Arction.RenderingDefinitions.RectangleRD clip = area;
                        double savedStickWidth;
                        int savedCurveLength;
                        Arction.RenderingDefinitions.StockSeriesPointCoordinates[] coordinates;
                        // On pass 0 of a segmented X axis with a valid segment index, the clip is
                        // narrowed to that segment's outer rectangle.
                        if (pass == 0 & segmented && 0 <= axisX.m_iSegmentIndex && axisX.m_iSegmentIndex < axisX.m_segmentLayout.Segments.Count)
                        {
                            Arction.RenderingDefinitions.RectangleRD segmentRect = axisX.m_segmentLayout.Segments[axisX.m_iSegmentIndex].OuterRect;
                            segmentRect.Intersect(clip);
                            clip = segmentRect;
                        }
                        // The series' stick pixel width and curve length are overridden only for
                        // InternalCalculate and then restored, so the series' own settings are
                        // unchanged after drawing.
                        savedStickWidth = series.m_dStickWidthPx;
                        series.m_dStickWidthPx = stickWidth;
                        savedCurveLength = series.m_iCurveLengthPx;
                        series.m_iCurveLengthPx = -1;
                        coordinates = series.InternalCalculate(rangeStart, rangeEnd, dsuza,
                        m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, 0, rangeStart, 0, 0d);
                        series.m_dStickWidthPx = savedStickWidth;
                        series.m_iCurveLengthPx = savedCurveLength;
                        if (coordinates != null)
                        {
                            Arction.RenderingDefinitions.ColorRD colorHighClose = series.m_colorStickHighClose;
                            Arction.RenderingDefinitions.ColorRD colorLowOpen = series.m_colorStickLowOpen;
                            Arction.RenderingDefinitions.ColorRD fillUpColor = series.m_fillUp.m_color;
                            Arction.RenderingDefinitions.ColorRD fillDownColor = series.m_fillDown.m_color;
                            Arction.RenderingDefinitions.ColorRD fillUpPreview = series.m_fillUp.m_colorPreview;
                            Arction.RenderingDefinitions.ColorRD fillDownPreview = series.m_fillDown.m_colorPreview;
                            LineStyle stickStyle = new LineStyle(null);
                            // In Stacked or Segmented layouts this limits drawing vertically to
                            // the Y axis's segment band, intersected with the current clip.
                            if (series.m_bLimitYToStackSegment)
                            {
                                if (layout == YAxesLayout.Stacked || layout == YAxesLayout.Segmented)
                                {
                                    stackClip = new RectangleRD(clip.Left, segmentTop, clip.Width, segmentHeight);
                                    stackClip.Intersect(clip);
                                    clip = stackClip;
                                }
                            }
                            RenderGeometry featuresGeometry = null;
                            if (series.m_stickFeatures != null)
                            {
                                featuresGeometry = CreateStockFeaturesGeometry(series, rangeStart, rangeEnd, segmentTop, segmentHeight);
                            }
                            for (int index = 0; index < coordinates.Length; index++)
                            {
                                Arction.RenderingDefinitions.StockSeriesPointCoordinates point = coordinates[index];
                                stickStyle.m_color = coordinates[index].CloseAboveOpen ? colorHighClose : colorLowOpen;
                                stickStyle.m_dWidth = series.m_iStickWidth;
                                // Each point's high-low stick is its own geometry, drawn in the up
                                // or down color by CloseAboveOpen and disposed right after
                                // drawing.
                                RenderGeometry lineGeometry = dsvhe.MakeGeometry(new Arction.RenderingDefinitions.PointFloat[] { point.High, point.Low }, true, stickStyle, false);
                                if (clipFirst)
                                {
                                    dsvhe.SetClippingRegion(clip);
                                }
                                if (featuresGeometry != null)
                                {
                                    // PushState and PopState keep the brush set for the features
                                    // geometry from affecting the stick and body draws that
                                    // follow.
                                    dsvhe.PushState();
                                    dsvhe.SetBrush(brushGeometry);
                                    dsvhe.DrawGeometry(featuresGeometry);
                                    dsvhe.PopState();
                                }
                                if (!clipFirst)
                                {
                                    dsvhe.SetClippingRegion(clip);
                                }
                                dsvhe.DrawGeometry(lineGeometry, true);
                                lineGeometry.Dispose();
                                // Both candle styles draw a body over the point's Range. The
                                // optimized style draws it without a border. Other styles draw
                                // open and close ticks instead.
                                if (series.m_style == StockStyle.CandleStick || series.m_style == StockStyle.OptimizedCandleStick)
                                {
                                    Arction.RenderingDefinitions.PointFloat center = new Arction.RenderingDefinitions.PointFloat(0.5f,
                                   0.5f);
                                    Fill bodyFill = coordinates[index].CloseAboveOpen ? series.m_fillUp : series.m_fillDown;
                                    // The chosen fill's colors are set from the values captured
                                    // before the loop and restored after the body is drawn.
                                    Arction.RenderingDefinitions.ColorRD savedColor = bodyFill.m_color;
                                    Arction.RenderingDefinitions.ColorRD savedPreview = bodyFill.m_colorPreview;
                                    bodyFill.m_color = coordinates[index].CloseAboveOpen ? fillUpColor : fillDownColor;
                                    bodyFill.m_colorPreview = coordinates[index].CloseAboveOpen ? fillUpPreview : fillDownPreview;
                                    if (series.m_style == StockStyle.CandleStick)
                                    {
                                        Draw_Rectangle(point.Range, center, bodyFill, false, m_viewXY.m_rectfAreaGraphsAndAxes, 0d, series.m_border.m_style,
                                        (Single)series.m_border.m_dWidth, series.m_border.m_color, series.m_border.m_colorSecondary);
                                    }
                                    else
                                    {
                                        Draw_Rectangle(point.Range, center, bodyFill, false, m_viewXY.m_rectfAreaGraphsAndAxes, 0d, BorderType.None, 0f,
                                        series.m_border.m_color, series.m_border.m_colorSecondary);
                                    }
                                    bodyFill.m_color = savedColor;
                                    bodyFill.m_colorPreview = savedPreview;
                                }
                                else if (coordinates[index].CloseAboveOpen)
                                {
                                    Arction.RenderingDefinitions.PointFloat openStart = new
                                   Arction.RenderingDefinitions.PointFloat(point.Range.Left, point.Range.Bottom);
                                    if (axisX.m_bReversed)
                                    {
                                        openStart.X = point.Range.Right;
                                    }
                                    Arction.RenderingDefinitions.PointFloat openEnd = new Arction.RenderingDefinitions.PointFloat(point.Low.X,
                                   point.Range.Bottom);
                                    lineGeometry = dsvhe.MakeGeometry(new Arction.RenderingDefinitions.PointFloat[] { openStart, openEnd }, true, stickStyle,
                                   false);
                                    dsvhe.DrawGeometry(lineGeometry, true);
                                    lineGeometry.Dispose();
                                    Arction.RenderingDefinitions.PointFloat closeStart = new Arction.RenderingDefinitions.PointFloat(point.Low.X,
                                   point.Range.Top);
                                    Arction.RenderingDefinitions.PointFloat closeEnd = new
                                   Arction.RenderingDefinitions.PointFloat(point.Range.Right, point.Range.Top);
                                    if (axisX.m_bReversed)
                                    {
                                        closeEnd.X = point.Range.Left;
                                    }
                                    lineGeometry = dsvhe.MakeGeometry(new Arction.RenderingDefinitions.PointFloat[] { closeStart, closeEnd }, true, stickStyle,
                                   false);
                                    dsvhe.DrawGeometry(lineGeometry, true);
                                    lineGeometry.Dispose();
                                }
                                else
                                {
                                    Arction.RenderingDefinitions.PointFloat openStart = new
                                   Arction.RenderingDefinitions.PointFloat(point.Range.Left, point.Range.Top);
                                    if (axisX.m_bReversed)
                                    {
                                        openStart.X = point.Range.Right;
                                    }
                                    Arction.RenderingDefinitions.PointFloat openEnd = new
                                   Arction.RenderingDefinitions.PointFloat(point.High.X, point.Range.Top);
                                    lineGeometry = dsvhe.MakeGeometry(new Arction.RenderingDefinitions.PointFloat[] { openStart, openEnd }, true, stickStyle,
                                   false);
                                    dsvhe.DrawGeometry(lineGeometry, true);
                                    lineGeometry.Dispose();
                                    Arction.RenderingDefinitions.PointFloat closeStart = new
                                   Arction.RenderingDefinitions.PointFloat(point.Low.X, point.Range.Bottom);
                                    Arction.RenderingDefinitions.PointFloat closeEnd = new
                                   Arction.RenderingDefinitions.PointFloat(point.Range.Right, point.Range.Bottom);
                                    if (axisX.m_bReversed)
                                    {
                                        closeEnd.X = point.Range.Left;
                                    }
                                    lineGeometry = dsvhe.MakeGeometry(new Arction.RenderingDefinitions.PointFloat[] { closeStart, closeEnd }, true, stickStyle,
                                   false);
                                    dsvhe.DrawGeometry(lineGeometry, true);
                                    lineGeometry.Dispose();
                                }
                            }
                            if (featuresGeometry != null)
                            {
                                featuresGeometry.Dispose();
                            }
                            stickStyle.Dispose();
                        }
                        // Extras are drawn over the axis's full minimum-to-maximum range, even
                        // when InternalCalculate returned no coordinates. Draw data is released
                        // afterwards.
                        Draw_StockSeriesExtras(axisX.m_dMinimum, axisX.m_dMaximum, series, 0);
                        series.FreeDrawData(false);
                    }
                }
            }
            // Disposed once, after every series has used it as a brush.
            brushGeometry.Dispose();
        }
    }
}

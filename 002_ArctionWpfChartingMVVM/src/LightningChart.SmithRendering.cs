/*
 * Renders the Smith chart view in a fixed back-to-front order. DrawSmithView prepares margins,
 * bounds and dimensions, then draws the grid in two passes (before and after the series), the
 * series with their titles, the axis labels, the axis with its titles and scale nib, event
 * markers, constant lines, annotations, the legend box and the data cursor. Most passes hand
 * prebuilt DrawData and batched text from the view, axis and series objects to the rendering
 * device m_rd, recomputing grid or axis data only when their flags ask for it. Text is gathered
 * into BatchTextDrawItem lists and drawn once per pass, after any box background, so it lands on
 * top. Hover highlighting temporarily changes colors and advances the shared blink counter rdxjz.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;

namespace Arction.Wpf.ChartingMVVM
{
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Draws one series title (shadow, background box and text) and records the title's screen
        /// rectangle in m_outerBounds. DrawSmithSeries calls it while any hover color swap on the
        /// series is still in effect.
        /// </summary>
        private void DrawSmithSeriesTitle(Axes.AxisRoundBase axis, SeriesRound.SeriesBaseRound series)
        {
            PointFloat TitleOffset = series.TitleOffset;
            // Stops without drawing when the offset does not compare equal to itself.
            if (series.TitleOffset != series.TitleOffset)
            {
                return;
            }
            Titles.RoundSeriesTitle Title = series.m_title;
            Views.ViewRound.ViewRoundBase Base = axis.m_ViewBase;
            List<BatchTextDrawItem> batchItems = new List<BatchTextDrawItem>();
            // The text size is measured only when no bounds are cached yet. The same measuring
            // function rdxnq is later passed to cslws.
            if (Title.m_rectTitleBounds == RectangleRD.Empty)
            {
                Title.m_rectTitleBounds = rdxnq(Title.m_strTitleText, Title.m_fontTitleFont);
            }
            // Default anchor: the series title offset shifted by the title's own integer offset,
            // e.g. (10.5, 20) plus (3, -4) gives (13.5, 16).
            PointFloat pointDraw = new PointFloat(TitleOffset.X + Title.m_pointOffset.m_iX, TitleOffset.Y + Title.m_pointOffset.m_iY);
            Arction.RenderingDefinitions.Alignment referenceAlignment = Arction.RenderingDefinitions.Alignment.CenterLeft;
            Arction.RenderingDefinitions.Alignment titleAlignment = Arction.RenderingDefinitions.Alignment.CenterLeft;

            // When the title is positioned in chart space, the axis computes the screen point and
            // the offset sum above is discarded.
            if (Title.m_convertChartSpaceCoordinatesToScreen)
            {
                pointDraw = axis.CalculateTitlePosition(Title);
            }
            BatchTextDrawItem bigItem = new BatchTextDrawItem(Title, Title, Title.m_strTitleText, pointDraw, Title.m_fontTitleFont, Title.m_colTitleColor, referenceAlignment, titleAlignment, Title.m_dAngle, ref Title.m_rectTitleBounds);
            // Highlight color applies only while this exact title object is the view's hover
            // object and its highlight mode is not None.
            if (Base.m_MouseNavigation.m_MouseHoverObject == (object)Title && Title.m_mouseHighlight != Highlight.None)
            {
                bigItem.m_color = csmdm(Title);
            }

            // Shadow items go into the batch before the main item, so they are drawn underneath
            // it.
            batchItems.AddRange(Title.m_shadow.calculateShadow(bigItem));
            batchItems.Add(bigItem);

            PointFloat newItem = cslws(bigItem, rdxnq);

            // cslws yields the text's center, so half the measured size is subtracted to get the
            // top-left corner, e.g. center (100, 50) with a 40x20 box gives (80, 40).
            PointFloat pointTitleDraw = new PointFloat(newItem.X - Title.m_rectTitleBounds.Width / 2, newItem.Y - Title.m_rectTitleBounds.Height / 2);
            RectangleRD titleMargin = new RectangleRD(pointTitleDraw.X, pointTitleDraw.Y, Title.m_rectTitleBounds.Width, Title.m_rectTitleBounds.Height);
            // Stored bounds are truncated to whole pixels, e.g. (80.7, 40.2) becomes (80, 40).
            Title.m_outerBounds = new RectangleRD((int)titleMargin.Left, (int)titleMargin.Top, (int)titleMargin.Width, (int)titleMargin.Height);
            Title.BeginTimer();
            // The background box is drawn before the text batch below, so the text stays visible
            // on top of the fill.
            csmdi(titleMargin, new PointFloat(0.5f, 0.5f), Title.m_fill, false, RectangleRD.Empty, Title.m_dAngle, Title.m_border.m_style, (float)Title.m_border.m_dWidth, Title.m_border.m_color, Title.m_border.m_mouseHighlightColor, false);
            // The same items are also kept in the view's batch list, in addition to being drawn
            // now.
            Base.m_batchItems.AddRange(batchItems);
            m_rd.DrawRotatedStringBatch(batchItems, false);
        }

        /// <summary>
        /// Appends one annotation's text items to the shared batch through csltf. The caller draws
        /// the whole batch once after all annotations are processed.
        /// </summary>
        private void DrawAnnotation(Annotations.AnnotationBase annotation, ref List<BatchTextDrawItem> batchItems)
        {
            if (!annotation.m_bVisible)
            {
                return;
            }

            // Axis-to-screen conversion runs only when the first flag of the conversion array is
            // set.
            if (annotation.m_convertAxisCoordinatesToScreenCoordinates[0])
            {
                annotation.ConvertAxisCoordinatesToScreenCoordinates(-1, -1, 0);
            }

            // Each annotation starts with an empty clip rectangle, so a clip left by earlier
            // drawing does not cut it off.
            m_rd.SetClipRect(RectangleRD.Empty);
            csltf(annotation, batchItems);
        }

        /// <summary>
        /// Top-level Smith render pass; its call order is the drawing order, so later calls paint
        /// over earlier ones.
        /// </summary>
        private void DrawSmithView()
        {
            // The device is initialized for drawing even when there is no Smith view to render.
            m_rd.InitializeXYDraw();

            if (m_viewSmith == null)
            {
                return;
            }
            m_viewSmith.PrepareViewSmith(this);
            // Margins are computed before any bounds or dimensions that depend on them.
            m_viewSmith.CalculateTotalMargins();

            if (m_viewSmith.m_onViewSmithFlags.HasFlag(ViewSmithValidityFlags.SeriesHorizontalOrderChanged))
            {
                m_viewSmith.PrepareSeriesOrderHorizontal();
            }

            // Anti-aliasing is on only for levels above 1; level 0 or 1 leaves it off.
            m_rd.EnableAntiAlias(m_renderOptions.m_uiAntiAliasLevel > 1);
            // Axis selections are refreshed only when the effective bounds calculation returns
            // true.
            if (m_viewSmith.CalculateEffectiveBounds())
            {
                m_viewSmith.PrepareAxisSelections();
            }
            try
            {
                // The clip rectangle starts at the origin and takes its width and height from the
                // effective bounds' X and Y.
                if (rdxnb)
                {
                    RectangleRD boundsRec = new RectangleRD(0, 0, m_viewSmith.m_effectiveBounds.X, m_viewSmith.m_effectiveBounds.Y);
                    m_rd.SetClipRect(boundsRec);
                }

                cslte();
                // Dimensions computed here are kept in dim and later passed to the legend box
                // layout.
                ViewSmithDimension dim = m_viewSmith.CalculateViewSmithDimensions(rdxmv, rdxnq);

                m_rd.SetMargins(m_viewSmith.m_iMarginLeft, m_viewSmith.m_iMarginTop, m_viewSmith.m_iMarginRight, m_viewSmith.m_iMarginBottom);
                // Bounds are stored after SetMargins so they reflect the final margins for this
                // frame.
                StoreSmithBounds();

                // Finally begin to draw
                RectangleRD mrect = m_viewSmith.GetRectGraph();
                // csmau and csmat bracket the first grid pass, the series and the labels. The
                // graph rectangle saved in mrect is restored after the axis and event markers have
                // been drawn.
                csmau(m_viewSmith);
                // The grid runs twice, and DrawSmithGrid draws in only one of the two passes,
                // chosen by the axis GridVisibilityOrder.
                DrawSmithGrid(true);
                DrawSmithSeries();
                DrawSmithAxisLabels();
                DrawSmithGrid(false);
                csmat(m_viewSmith);

                DrawSmithAxis();
                DrawSmithEventMarkers();
                m_viewSmith.RevertRectGraph(mrect);

                m_viewSmith.DrawConstantLines();
                DrawSmithAnnotations();
                DrawSmithLegendBox(dim);

                // The data cursor is drawn last, on top of everything, and only when the device is
                // valid, the cursor exists and is visible, and rdxpv is set.
                if (m_rd != null && m_rd.IsValidDevice() && m_viewSmith != null && m_viewSmith.m_dataCursor != null && m_viewSmith.m_dataCursor.m_bVisible && rdxpv)
                {
                    PointFloat pointDataCursor = new PointFloat((float)rdxmb.X, (float)rdxmb.Y);
                    m_viewSmith.m_dataCursor.PrepareAxisSelections(m_viewSmith);
                    cslxr(m_viewSmith.m_dataCursor, pointDataCursor, false);
                }
                // CleanAfterDrawing sits inside the try, so it is skipped when an earlier step
                // throws.
                m_viewSmith.CleanAfterDrawing();
            }
            catch (Exception e)
            {
                // Drawing failures are reported as a warning rather than rethrown, so the method
                // still reaches the anti-alias reset and FinalizeDrawing below.
                cslvn(MessageSeverity.Warning, MessageType.DrawingOfImageFailed, this, e.ToString(), e.StackTrace, false, e);
            }
            m_rd.EnableAntiAlias(false);
            m_viewSmith.FinalizeDrawing();
        }

        /// <summary>
        /// Debug overlay: red lines around the plot rectangle inside the margins and a cross
        /// through its center, followed by any custom draw data of the view.
        /// </summary>
        private void DrawSmithViewFrame()
        {
            // Draws the point where cartesian cordinate system origin is
            Thickness totalMargins = m_viewSmith.Margins;

            // Inner rectangle is the effective bounds minus margins, e.g. 800x600 with 50 on each
            // side gives (50, 50, 700, 500) and a center of (400, 300).
            RectangleRD vref = new RectangleRD((float)totalMargins.Left, (float)totalMargins.Top, (float)(m_viewSmith.m_effectiveBounds.X - totalMargins.Right - totalMargins.Left), (float)(m_viewSmith.m_effectiveBounds.Y - totalMargins.Bottom - totalMargins.Top));
            float px = vref.Width / 2 + vref.Left;
            float py = vref.Height / 2 + vref.Top;
            DrawDebugLine(new PointFloat(px, vref.Top), new PointFloat(px, vref.Bottom), ColorRD.Red);
            DrawDebugLine(new PointFloat(vref.Left, py), new PointFloat(vref.Right, py), ColorRD.Red);
            DrawDebugLine(new PointFloat(vref.Left, vref.Top), new PointFloat(vref.Left, vref.Bottom), ColorRD.Red);
            DrawDebugLine(new PointFloat(vref.Left, vref.Top), new PointFloat(vref.Right, vref.Top), ColorRD.Red);
            DrawDebugLine(new PointFloat(vref.Left, vref.Bottom), new PointFloat(vref.Right, vref.Bottom), ColorRD.Red);
            DrawDebugLine(new PointFloat(vref.Right, vref.Top), new PointFloat(vref.Right, vref.Bottom), ColorRD.Red);

            // Custom viewsmith's rendering engine draw datas.
            if (ViewSmith.m_customRDDrawDatas != null)
            {
                // Custom draw data is drawn in list order, after the debug lines.
                foreach (DrawData rdd in ViewSmith.m_customRDDrawDatas)
                {
                    m_rd.DrawWithDrawData(rdd);
                }
            }
        }

        /// <summary>
        /// Copies the Smith view bounds into the chart-level field rdxqn.
        /// </summary>
        private void StoreSmithBounds()
        {
            rdxqn = m_viewSmith.m_bounds;
        }

        /// <summary>
        /// Draws the prebuilt grid only in the pass that matches the axis GridVisibilityOrder. Grid
        /// data is recalculated first when flagged, even in the pass that draws nothing.
        /// </summary>
        private void DrawSmithGrid(bool behindSeriesPass)
        {
            Axes.AxisSmith xAxis = m_viewSmith.Axis;
            if (!xAxis.m_bVisible)
            {
                return;
            }

            // With BehindSeries, the true pass gives true == true and draws, while the false pass
            // gives false == true and skips. With any other order, only the false pass draws.
            bool behindSeries = behindSeriesPass == (xAxis.GridVisibilityOrder == GridVisibilityOrder.BehindSeries);
            if (xAxis.m_bReCalcGridData)
            {
                xAxis.CalculateGridData();
            }
            if (!behindSeries)
            {
                return;
            }
            // Grid anti-aliasing follows the axis setting and stays in effect until the next
            // EnableAntiAlias call.
            m_rd.EnableAntiAlias(xAxis.m_bAntialiasing);

            if (xAxis.m_rdd_lineCircles != null)
            {
                foreach (DrawData rd in xAxis.m_rdd_lineCircles)
                {
                    m_rd.DrawWithDrawData(rd);
                }
            }
            // Draw around angle lines

            if (xAxis.m_rdd_sectorLines != null)
            {
                foreach (DrawData rd in xAxis.m_rdd_sectorLines)
                {
                    m_rd.DrawWithDrawData(rd);
                }
            }
            // Draw background elips
            m_rd.DrawWithDrawData(xAxis.m_rdd_backgroundCircle);

            // Background circle and amplitude glow are drawn without null checks, after the
            // circles and sector lines.
            m_rd.DrawWithDrawData(xAxis.m_rdd_amplitudeAxisGlow);

            // Angle ticks
            if (xAxis.m_rdd_angleTickLinesMinor != null)
            {
                m_rd.DrawWithDrawData(xAxis.m_rdd_angleTickLinesMinor);
            }
            // Major angle ticks need the angular grid options to exist and be visible, whereas
            // minor ticks only need their draw data.
            if (xAxis.m_gridOptionsAngular != null && xAxis.m_gridOptionsAngular.m_bVisible && xAxis.m_rdd_angleTickLinesMajor != null)
            {
                m_rd.DrawWithDrawData(xAxis.m_rdd_angleTickLinesMajor);
            }

            if (xAxis.m_rdd_radiusTicks != null)
            {
                m_rd.DrawWithDrawData(xAxis.m_rdd_radiusTicks);
            }
            if (xAxis.m_listTextDrawItems != null)
            {
                // Grid label text is drawn last, over all grid lines.
                m_rd.DrawRotatedStringBatch(xAxis.m_listTextDrawItems, false);
            }
        }

        /// <summary>
        /// Builds a temporary two-point line, draws it once and disposes its draw data straight
        /// away, since nothing keeps it.
        /// </summary>
        internal void DrawDebugLine(PointFloat start, PointFloat end, ColorRD color)
        {
            PointFloat[] points = new PointFloat[2] { start, end };
            DrawData rd = m_rd.MakeLineDrawData(points, false, 5, Arction.RenderingDefinitions.LinePattern.Solid, 1, Arction.RenderingDefinitions.LineAntialias.Normal, color.ToArgb(), Arction.RenderingDefinitions.LineJointMitering.Mitered, false, false);
            m_rd.DrawWithDrawData(rd);
            rd.Dispose();
        }

        /// <summary>
        /// Draws the Smith axis titles, the amplitude axis bar and the scale nib. When the axis is
        /// hidden, its label batch is cleared so DrawSmithAxisLabels has nothing of it to draw.
        /// </summary>
        private void DrawSmithAxis()
        {
            Views.ViewSmith.ViewSmith viewSmith = m_viewSmith;
            Axes.AxisSmith xAxis = viewSmith.Axis;
            if (xAxis == null)
            {
                return;
            }

            if (!xAxis.Visible)
            {
                xAxis.m_batchItems.Clear();
                return;
            }

            PointFloat vptCenter = viewSmith.m_pointRadialCenter;
            double dRadius = viewSmith.m_dOuterRadius;
            double dAmplitudeOffsetStart = 0;
            // Both offsets are 0 here, so the amplitude angle is 0 and adding its degree value
            // leaves each title's own angle unchanged.
            double dAmplitudeOffsetEnd = dAmplitudeOffsetStart;
            if (xAxis != null)
            {
                xAxis.PrepareAxisSelections(viewSmith);
            }
            // Dash lines are rebuilt each frame from the title items collected below.
            viewSmith.m_dashLines.Clear();

            List<BatchTextDrawItem> batchItems = new List<BatchTextDrawItem>();

            // Amplitude angle
            double dAmplitudeAngle = dAmplitudeOffsetEnd + dAmplitudeOffsetStart;

            // Amplitude title
            if (xAxis.m_title != null && xAxis.m_title.m_bVisible)
            {
                if (xAxis.m_title.m_rectTitleBounds == RectangleRD.Empty)
                {
                    xAxis.m_title.m_rectTitleBounds = rdxnq(xAxis.m_title.m_strTitleText, xAxis.m_title.m_fontTitleFont);
                }
                // csmav places the title around the center at the given radius and appends related
                // items to batchItems by reference.
                BatchTextDrawItem bigText = csmav(viewSmith, xAxis, xAxis.m_title, vptCenter, dRadius, dAmplitudeAngle, 0, ref batchItems);
                viewSmith.m_dashLines.AddRange(batchItems);

                PointFloat newText = cslws(bigText, rdxnq);

                PointFloat pointTitleDraw = new PointFloat(newText.X - xAxis.m_title.m_rectTitleBounds.Width / 2, newText.Y - xAxis.m_title.m_rectTitleBounds.Height / 2);
                RectangleRD titleMargin = new RectangleRD(pointTitleDraw.X, pointTitleDraw.Y, xAxis.m_title.m_rectTitleBounds.Width, xAxis.m_title.m_rectTitleBounds.Height);
                // The title's hit rectangle is truncated to whole pixels, the same way as for
                // series titles.
                xAxis.m_title.m_outerBounds = new RectangleRD((int)titleMargin.Left, (int)titleMargin.Top, (int)titleMargin.Width, (int)titleMargin.Height);
                xAxis.m_title.BeginTimer();

                double angle = xAxis.m_title.m_dAngle;

                angle += MathRoutines.RadiansAsDegrees(dAmplitudeAngle);
                csmdi(titleMargin, new PointFloat(0.5f, 0.5f), xAxis.m_title.m_fill, false, RectangleRD.Empty, angle, xAxis.m_title.m_border.m_style, (float)xAxis.m_title.m_border.m_dWidth, xAxis.m_title.m_border.m_color, xAxis.m_title.m_border.m_mouseHighlightColor, false);
                // The angle actually used is stored back on the title.
                xAxis.m_title.m_dDrawAngle = angle;
            }

            // Units title
            if (xAxis.m_units != null && xAxis.m_units.m_bVisible)
            {
                if (xAxis.m_units.m_rectTitleBounds == RectangleRD.Empty)
                {
                    xAxis.m_units.m_rectTitleBounds = rdxnq(xAxis.m_units.m_strTitleText, xAxis.m_units.m_fontTitleFont);
                }
                BatchTextDrawItem bigText = csmav(viewSmith, xAxis, xAxis.m_units, vptCenter, dRadius, dAmplitudeAngle, 0, ref batchItems);
                viewSmith.m_dashLines.AddRange(batchItems);

                PointFloat newText = cslws(bigText, rdxnq);

                PointFloat pointTitleDraw = new PointFloat(newText.X - xAxis.m_units.m_rectTitleBounds.Width / 2, newText.Y - xAxis.m_units.m_rectTitleBounds.Height / 2);
                RectangleRD titleMargin = new RectangleRD(pointTitleDraw.X, pointTitleDraw.Y, xAxis.m_units.m_rectTitleBounds.Width, xAxis.m_units.m_rectTitleBounds.Height);
                xAxis.m_units.m_outerBounds = new RectangleRD((int)titleMargin.Left, (int)titleMargin.Top, (int)titleMargin.Width, (int)titleMargin.Height);
                xAxis.m_units.BeginTimer();
                double angle = xAxis.m_units.m_dAngle + MathRoutines.RadiansAsDegrees(dAmplitudeAngle);
                csmdi(titleMargin, new PointFloat(0.5f, 0.5f), xAxis.m_units.m_fill, false, RectangleRD.Empty, angle, xAxis.m_units.m_border.m_style, (float)xAxis.m_units.m_border.m_dWidth, xAxis.m_units.m_border.m_color, xAxis.m_units.m_border.m_mouseHighlightColor, false);
                xAxis.m_units.m_dDrawAngle = angle;
            }

            // Axis draw data is rebuilt only when flagged, after the titles but before the axis
            // line is drawn.
            if (xAxis.m_bReCalcAxisData)
            {
                xAxis.CalculateAxisData();
            }
            m_rd.EnableAntiAlias(xAxis.m_bAntialiasing);

            // Amplitude axis line
            if (xAxis.m_bDiamAxisLineVisible)
            {
                if (xAxis.m_rdd_amplitudeAxisLine != null)
                {
                    m_rd.DrawWithDrawData(xAxis.m_rdd_amplitudeAxisLine);
                }

                PointFloat rectPtr = new PointFloat(0.5f, 0.5f);
                PointFloat axisPos = new PointFloat(xAxis.m_rectfAmplitudeAxis.X, xAxis.m_rectfAmplitudeAxis.Y);
                SizeFloat axisSize = new SizeFloat((float)xAxis.m_rectfAmplitudeAxis.Width, (float)xAxis.m_rectfAmplitudeAxis.Height);

                ColorRD colCurrent = xAxis.m_colAmplitudeAxisFrame;
                // Hover coloring needs both user interaction and a highlight mode; otherwise the
                // frame color is blended 50 toward black.
                if (xAxis.m_bUserInteraction && xAxis.m_mouseHighlight != Highlight.None)
                {
                    // && binds tighter than ||, so hovering the amplitude-axis nib always
                    // highlights, while an axis hit with no nib highlights only when mouse scaling
                    // is allowed.
                    if (xAxis.m_mouseOverNib == Axes.AxisRoundBase.OverNib.AmplitudeAxis || (xAxis.m_mouseOverState == Axes.AxisRoundBase.MouseOverState.AxisHit && xAxis.m_mouseOverNib == Axes.AxisRoundBase.OverNib.None) && xAxis.m_bAllowMouseScaling)
                    {
                        if (xAxis.m_mouseHighlight == Highlight.Simple)
                        {
                            colCurrent = xAxis.m_colAmplitudeAxisFrame.CalculateGradient(ColorRD.White, 50);
                        }
                        else if (xAxis.m_mouseHighlight == Highlight.Blink)
                        {
                            // Blink mode advances the shared blink counter and blends toward
                            // rdxjh.
                            rdxjz++;
                            colCurrent = xAxis.m_colAmplitudeAxisFrame.CalculateGradient(rdxjh, 50);
                        }
                    }
                    else
                    {
                        colCurrent = xAxis.m_colAmplitudeAxisFrame.CalculateGradient(ColorRD.Black, 50);
                    }
                }
                else
                {
                    colCurrent = xAxis.m_colAmplitudeAxisFrame.CalculateGradient(ColorRD.Black, 50);
                }
                m_rd.DrawRotatedRectBordered(rectPtr, axisPos, axisSize, colCurrent, colCurrent, Arction.RenderingDefinitions.Direction.Horisontal, xAxis.AmplitudeAxisRenderedAngle, Arction.RenderingDefinitions.BorderType.Inner, 0, xAxis.m_colAmplitudeAxisFrame, xAxis.m_colAmplitudeAxisFrame);

                // The scale nib exists only when mouse scaling is allowed; it lightens toward
                // white when hovered and darkens toward black otherwise.
                if (xAxis.m_bAllowMouseScaling)
                {
                    axisPos = new PointFloat(xAxis.m_rectAmplitudeScaleNibBounds.Left, xAxis.m_rectAmplitudeScaleNibBounds.Top);
                    rectPtr = new PointFloat(0.5f, 0.5f);

                    axisSize = new SizeFloat(xAxis.m_rectAmplitudeScaleNib.Size.Width, xAxis.m_rectAmplitudeScaleNib.Size.Height);

                    if (xAxis.m_bUserInteraction)
                    {
                        if (xAxis.m_mouseOverNib == Axes.AxisRoundBase.OverNib.AmplitudeAxisZero || (xAxis.m_mouseOverState == Axes.AxisRoundBase.MouseOverState.ScaleNibHit && xAxis.m_mouseOverNib == Axes.AxisRoundBase.OverNib.None))
                        {
                            colCurrent = xAxis.m_scaleNib.m_colNibBackgroundHover.CalculateGradient(ColorRD.White, 50);
                        }
                        else
                        {
                            colCurrent = xAxis.m_scaleNib.m_colNibBackgroundHover.CalculateGradient(ColorRD.Black, 50);
                        }
                    }
                    else
                    {
                        colCurrent = xAxis.m_scaleNib.m_colNibBackgroundHover.CalculateGradient(ColorRD.Black, 50);
                    }

                    axisSize = new SizeFloat(xAxis.m_rectAmplitudeScaleNibBounds.Size.Width, xAxis.m_rectAmplitudeScaleNibBounds.Size.Height);
                    m_rd.DrawRotatedRectBordered(rectPtr, axisPos, axisSize, colCurrent, colCurrent, Arction.RenderingDefinitions.Direction.Horisontal, xAxis.m_dAngleScaleNib, Arction.RenderingDefinitions.BorderType.Inner, 1, xAxis.m_scaleNib.m_colNibBackgroundHover, xAxis.m_scaleNib.m_colNibBackgroundHover);
                }
            }

            // Title text collected in batchItems is drawn only when there is any.
            if (0 < batchItems.Count)
            {
                m_rd.DrawRotatedStringBatch(batchItems, false);
            }
        }

        /// <summary>
        /// Draws every visible Smith series bound to the view's axis, with optional stencil
        /// clipping and hover highlighting. Highlight colors are swapped in only for the duration
        /// of that series' drawing.
        /// </summary>
        private void DrawSmithSeries()
        {
            SeriesRound.SeriesBaseRound seriesMouseHovering = null;
            if (m_viewSmith.m_MouseNavigation.m_MouseHoverObject is SeriesRound.SeriesBaseRound)
            {
                seriesMouseHovering = (SeriesRound.SeriesBaseRound)m_viewSmith.m_MouseNavigation.m_MouseHoverObject;
            }
            Axes.AxisSmith yAxis = m_viewSmith.Axis;
            // A hidden axis clears its label batch here too, so the label pass that follows draws
            // none of it.
            if (!yAxis.Visible)
            {
                yAxis.m_batchItems.Clear();
            }

            foreach (SeriesSmith.SeriesBaseSmith serie in m_viewSmith.m_listSmithLineSeries)
            {
                // Series are matched to the axis by reference, so a series bound to another axis
                // object is skipped.
                if (serie.m_bVisible && (object)serie.sm_yAxis == (object)yAxis)
                {
                    if (serie != null)
                    {
                        serie.PrepareAxisSelections(m_viewSmith);
                    }
                    // Backup of the original Title color ,begin.
                    bool TitleChanged = false;
                    // Placeholder value: it is read back only when mouseHovering is true, and that
                    // branch overwrites it with the real line color.
                    ColorRD ColorBack = ColorRD.Violet;
                    // Backup ends.
                    bool mouseHovering = serie.IsHighlighted();
                    if (mouseHovering)
                    {
                        // Store Color
                        TitleChanged = true;
                        ColorBack = serie.m_lineStyle.m_LineColor;
                        ColorRD fillGradient;
                        if (serie.m_mouseHighlight == Highlight.Blink)
                        {
                            // Each blinking highlighted series advances the shared blink counter
                            // once per frame.
                            rdxjz++;
                            serie.m_bMouseOverBlink = true;
                            fillGradient = rdxjh;
                        }
                        else
                        {
                            serie.m_bMouseOverBlink = true;
                            fillGradient = DefaultColors.XYSeriesLightness.ToColorRD();
                        }
                        // Line color is blended 50 toward the highlight color and restored after
                        // the title is drawn.
                        serie.m_lineStyle.m_LineColor = ColorBack.CalculateGradient(fillGradient, 50);
                    }
                    else
                    {
                        serie.m_bMouseOverBlink = false;
                    }
                    // The sweep angle resets to 0 when this series was hovered last frame, any
                    // series is hovered now, or this series is highlighted. The single | evaluates
                    // both sides.
                    if ((serie.m_bWasMouseHovering || (object)seriesMouseHovering != null) | mouseHovering)
                    {
                        serie.SetSweepAngleRad(0);
                    }
                    if (serie.ClipInsideGraph)
                    {
                        DrawData boundAngle = ViewSmith.GetGraphBounds(yAxis, true, false); // Background, pass only amplitude

                        // The stencil is cleared, then filled with the graph bounds, so the shapes
                        // below draw only inside them. It is disabled after the title.
                        m_rd.ClearStencil(rdxmq, 0);
                        // Draw current rect as stencil
                        m_rd.DrawDataAsStencil(boundAngle);
                    }

                    // Enable anti-aliasing for shapes if such option is enabled in the chart
                    m_rd.EnableAntiAlias(serie.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal);

                    // Draws shape.
                    if (serie.m_rdd_lineShape != null)
                    {
                        m_rd.DrawWithDrawData(serie.m_rdd_lineShape);
                    }

                    // Draws shape.
                    if (serie.m_rdd_areaShape != null)
                    {
                        m_rd.DrawWithDrawData(serie.m_rdd_areaShape);
                    }

                    m_rd.EnableAntiAlias(false);

                    // Title
                    if (serie.m_title.m_bVisible)
                    {
                        if (serie.m_title != null)
                        {
                            serie.m_title.PrepareAxisSelections(serie);
                        }
                        DrawSmithSeriesTitle(yAxis, serie);
                    }

                    // Reverse back to original color
                    if (mouseHovering)
                    {
                        serie.m_lineStyle.m_LineColor = ColorBack;
                    }

                    if (serie.ClipInsideGraph)
                    {
                        m_rd.DisableStencil();
                    }

                    // This frame's hover state is kept for the sweep-angle check in the next
                    // frame.
                    serie.m_bWasMouseHovering = TitleChanged;
                }
            }
        }

        /// <summary>
        /// Draws the axis label batches; the temporary items are drawn after, and so on top of, the
        /// regular ones.
        /// </summary>
        private void DrawSmithAxisLabels()
        {
            Axes.AxisSmith yAxis = m_viewSmith.Axis;

            if (yAxis.m_batchItems != null)
            {
                m_rd.DrawRotatedStringBatch(yAxis.m_batchItems, false);
            }
            if (yAxis.m_tempItems != null)
            {
                m_rd.DrawRotatedStringBatch(yAxis.m_tempItems, false);
            }
        }

        /// <summary>
        /// Draws all visible event markers, gathering their text into one list that is drawn in a
        /// single batch at the end.
        /// </summary>
        private void DrawSmithEventMarkers()
        {
            List<BatchTextDrawItem> listTextDrawItems = new List<BatchTextDrawItem>();
            PointFloat ptRectStringSmith = new PointFloat(0.5f, 0.5f);

            if (m_viewSmith.m_HasDifferentRadialAxisRanges)
            {
                // The radial range check runs only when the view reports differing radial axis
                // ranges.
                m_viewSmith.CheckRangeRadial();
            }

            foreach (EventMarkers.RoundEventMarkerBase serieLine in m_viewSmith.m_listEventMarkers)
            {
                if (serieLine != null)
                {
                    serieLine.PrepareAxisSelections(m_viewSmith);
                }
                if (!serieLine.m_bVisible)
                {
                    continue;
                }
                List<BatchTextDrawItem> listItems = new List<BatchTextDrawItem>();
                // Each marker fills a fresh list that is then merged, so a marker's items stay
                // grouped in order.
                DrawSmithEventMarker(serieLine as EventMarkers.SmithEventMarker, listItems, ptRectStringSmith);
                listTextDrawItems.AddRange(listItems);
            }
            if (listTextDrawItems.Count > 0)
            {
                m_rd.DrawRotatedStringBatch(listTextDrawItems, false);
            }
        }

        /// <summary>
        /// Draws one marker at its center point plus offset and records the transformed pixel
        /// position for later hit testing.
        /// </summary>
        private void DrawSmithEventMarker(EventMarkers.SmithEventMarker marker, List<BatchTextDrawItem> batchItems, PointFloat referencePoint)
        {
            if (marker.IsInvalid)
            {
                return;
            }

            PointFloat ptMarkerPoint = marker.CenterPoint + ExtensionsClass.CastToPointFloat(marker.m_offset);
            // With clipping on, a marker is skipped when the squared length of its relative offset
            // from the center exceeds 1, e.g. (0.8, 0.7) gives 1.13 and is dropped.
            if (marker.ClipInsideGraph && ViewSmith.AxesToScreenRelative(ptMarkerPoint, false).GetPointOffsetFromRectangleCenter().SqSum() > 1)
            {
                return;
            }
            csmgh<PointShapeStyle>(ptMarkerPoint.X, ptMarkerPoint.Y, marker, 0, ref batchItems, false, true, null);
            // The stored position is truncated to whole pixels.
            marker.m_pointImgX = (int)marker.m_polarPointTransformed.X;
            marker.m_pointImgY = (int)marker.m_polarPointTransformed.Y;
        }

        /// <summary>
        /// Prepares every annotation, draws those that are visible and bound to an axis, and emits
        /// all their text in one batch.
        /// </summary>
        private void DrawSmithAnnotations()
        {
            if (m_viewSmith.m_listAnnotations == null)
            {
                return;
            }

            List<BatchTextDrawItem> outBatch = new List<BatchTextDrawItem>();
            foreach (Annotations.AnnotationBase annotation in m_viewSmith.m_listAnnotations)
            {
                if (annotation != null)
                {
                    annotation.PrepareAxisSelections(m_viewSmith);
                }
                if (annotation.m_bVisible && (object)annotation.Axis != null)
                {
                    DrawAnnotation(annotation, ref outBatch);
                }
            }
            m_rd.DrawRotatedStringBatch(outBatch, false);
        }

        /// <summary>
        /// Draws the legend box frame, then one entry per legend-listed visible series, laid out
        /// row-major or column-major and clipped to the box's content area.
        /// </summary>
        private void DrawSmithLegendBox(ViewSmithDimension dimension)
        {
            if (m_rd == null || m_viewSmith.m_legendBox == null || !m_viewSmith.m_legendBox.m_bVisible)
            {
                return;
            }
            // The legend is drawn without anti-aliasing.
            m_rd.EnableAntiAlias(false);

            Views.ViewRound.LegendBoxRound @base = m_viewSmith.m_legendBox;
            if (@base != null)
            {
                @base.PrepareAxisSelections(m_viewSmith);
            }

            // Begin by drawing the legend box bounds
            cslsi(@base, dimension.m_seriesTitleW, dimension.m_totalTitleH, dimension.m_rectRight, dimension.m_rectBottom, dimension.m_bShowHeader, false);

            int DrawnSeriesCount = 0;
            List<LegendBoxItem> listItems = new List<LegendBoxItem>();
            List<object> listSeries = new List<object>();
            int i = 0;
            bool flag = false;
            List<SeriesRound.SeriesBaseRound> listSeriesVisible = m_viewSmith.GetSeriesVisible();
            if (listSeriesVisible.Count > 0)
            {
                foreach (SeriesRound.SeriesBaseRound series in listSeriesVisible)
                {
                    // An invalid series returns from the whole method, leaving only the box frame
                    // drawn above.
                    if (series.IsInvalid)
                    {
                        return;
                    }

                    // listItems and listSeries are filled together, so the same index refers to
                    // the same series in both.
                    if (series.m_bShowInLegendBox)
                    {
                        string str = series.m_title.m_strTitleText;

                        listItems.Add(new LegendBoxItem(str, RectangleRD.Empty, false));
                        listSeries.Add(series);
                    }
                }
                PointInt drawDimensions = new PointInt();
                // Horizontal layouts fill row by row. For example, with 2 rows, 3 columns and 5
                // items: row 0 gets columns 0 to 2, then row 1 gets columns 0 and 1.
                if (@base.m_layout == LegendBoxLayout.Horizontal || @base.m_layout == LegendBoxLayout.HorizontalRowSpan)
                {
                    // A missing scroll bar counts as zero scroll offset.
                    int scrollOffsetX = (object)@base.m_horizontalScrollBar != null ? (int)@base.m_horizontalScrollBar.Value : 0;
                    int scrollOffsetY = (object)@base.m_verticalScrollBar != null ? (int)@base.m_verticalScrollBar.Value : 0;
                    List<BatchTextDrawItem> batchTextDrawItemList = new List<BatchTextDrawItem>();
                    for (int yrow = 0; yrow < dimension.m_rowCount; ++yrow)
                    {
                        for (int xcol = 0; xcol < dimension.m_columnCount; ++xcol)
                        {
                            // break leaves only the inner loop; the outer loop keeps running, but
                            // each further inner loop breaks at once.
                            if (i >= listItems.Count)
                            {
                                break;
                            }
                            if (listItems[i].m_customWidth)
                            {
                                // cslrv reports through flag whether this entry counts as a drawn
                                // series.
                                cslrv(@base, dimension.m_seriesTitleW, dimension.m_totalTitleH, xcol, yrow, dimension.m_columnWidth, dimension.m_rowHeight, scrollOffsetX, scrollOffsetY, dimension.m_bShowHeader, dimension.m_ColSpanUnitWidthPx, @base.m_TitlePosition, listItems, i, out flag, batchTextDrawItemList);
                            }
                            else
                            {
                                // Draw check here.   
                                flag = true;
                                ColorRD color = @base.Title_Color;

                                if (@base.m_bUseSeriesTitlesColors)
                                {
                                    // DrawnSeriesCount advances only when flag is true, so it can
                                    // lag behind i.
                                    SeriesRound.SeriesBaseRound xyValues = listSeries[DrawnSeriesCount] as SeriesRound.SeriesBaseRound;
                                    if ((object)xyValues != null)
                                    {
                                        color = xyValues.m_title.m_colTitleColor;
                                    }
                                }

                                cslri(@base, dimension.m_seriesTitleW, dimension.m_totalTitleH, dimension.m_bShowHeader, scrollOffsetX, scrollOffsetY, yrow, xcol, dimension.m_rowHeight, dimension.m_columnWidth, dimension.m_colorWidth, false, false, out int colX, out int colY, out int colW, out int colH, out int txtStrX, out int txtStrY, out int txtStrWidth, out int txtStrHeight, ref drawDimensions);
                                csmaw(m_viewSmith.m_legendBox, listSeries[DrawnSeriesCount], listItems[i].m_text, color, dimension.m_ColSpanUnitWidthPx, colW, colH, @base.m_Segment_XGap, txtStrX, txtStrY, @base.m_horizontalDivision, @base.m_verticalDivision, colX, colY, @base.m_bShowCheckboxes, ref batchTextDrawItemList);
                            }
                            if (flag)
                            {
                                ++DrawnSeriesCount;
                            }

                            ++i;
                        }
                    }
                    RectangleRD clipExtend = csmgo(@base, false);
                    // Text is drawn only when the clip extent has positive width and height. The
                    // previous clip rectangle is restored afterwards.
                    if (clipExtend.Height > 0.0f && clipExtend.Width > 0.0f)
                    {
                        RectangleRD rdOld = m_rd.GetClipRect();
                        m_rd.SetClipRect(clipExtend);
                        m_rd.DrawRotatedStringBatch(batchTextDrawItemList, false);
                        m_rd.SetClipRect(rdOld);
                    }

                }
                else if (@base.m_layout == LegendBoxLayout.Vertical || @base.m_layout == LegendBoxLayout.VerticalColumnSpan)
                {
                    int scrollOffsetX = (object)@base.m_horizontalScrollBar != null ? (int)@base.m_horizontalScrollBar.Value : 0;
                    int scrollOffsetY = (object)@base.m_verticalScrollBar != null ? (int)@base.m_verticalScrollBar.Value : 0;
                    List<BatchTextDrawItem> batchTextDrawItemList = new List<BatchTextDrawItem>();
                    for (int xcol = 0; xcol < dimension.m_columnCount; ++xcol)
                    {
                        for (int yrow = 0; yrow < dimension.m_rowCount; ++yrow)
                        {
                            if (i >= listItems.Count)
                            {
                                break;
                            }

                            if (listItems[i].m_customWidth)
                            {
                                cslrv(@base, dimension.m_seriesTitleW, dimension.m_totalTitleH, xcol, yrow, dimension.m_columnWidth, dimension.m_rowHeight, scrollOffsetX, scrollOffsetY, dimension.m_bShowHeader, dimension.m_ColSpanUnitWidthPx, @base.m_TitlePosition, listItems, i, out flag, batchTextDrawItemList);
                            }
                            else
                            {
                                // Draw check here.   
                                flag = true;
                                ColorRD color = @base.Title_Color;

                                if (@base.m_bUseSeriesTitlesColors)
                                {
                                    SeriesRound.SeriesBaseRound xyValues = listSeries[DrawnSeriesCount] as SeriesRound.SeriesBaseRound;
                                    if ((object)xyValues != null)
                                    {
                                        color = xyValues.m_title.m_colTitleColor;
                                    }
                                }

                                // Same as the horizontal branch, except that cslrj computes the
                                // cell geometry for the column-major layout.
                                cslrj(@base, dimension.m_seriesTitleW, dimension.m_totalTitleH, dimension.m_bShowHeader, scrollOffsetX, scrollOffsetY, yrow, xcol, dimension.m_rowHeight, dimension.m_columnWidth, dimension.m_colorWidth, false, false, out int colX, out int colY, out int colW, out int colH, out int txtStrX, out int txtStrY, out int txtStrWidth, out int txtStrHeight, ref drawDimensions);
                                csmaw(m_viewSmith.m_legendBox, listSeries[DrawnSeriesCount], listItems[i].m_text, color, dimension.m_ColSpanUnitWidthPx, colW, colH, @base.m_Segment_XGap, txtStrX, txtStrY, @base.m_horizontalDivision, @base.m_verticalDivision, colX, colY, @base.m_bShowCheckboxes, ref batchTextDrawItemList);
                            }
                            if (flag)
                            {
                                ++DrawnSeriesCount;
                            }
                            ++i;
                        }

                    }
                    RectangleRD clipExtend = csmgo(@base, false);
                    if (clipExtend.Height > 0.0f && clipExtend.Width > 0.0f)
                    {
                        RectangleRD rdOld = m_rd.GetClipRect();
                        m_rd.SetClipRect(clipExtend);

                        m_rd.DrawRotatedStringBatch(batchTextDrawItemList, false);
                        m_rd.SetClipRect(rdOld);
                    }
                }
            }
            // The clip rectangle is cleared after the legend so later drawing is not limited to
            // the legend area.
            m_rd.SetClipRect(RectangleRD.Empty);
        }
    }
}

/*
 * Renders the Smith chart view of LightningChart: khrtd is the per-frame entry point, and it calls
 * the grid, series, axis, event marker, annotation, legend and data cursor drawers in a fixed
 * back-to-front order. Each layer either replays DrawData objects that the axis or view built
 * beforehand, or collects BatchTextDrawItem lists and hands them to m_rd in a single batch call.
 * Text boxes cache their measured size in qqfth and store their pixel bounds in qqftn after
 * drawing. Highlight colours are applied to styles only while drawing and then restored, so the
 * stored styles keep their own colours.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using Arction.WinForms.Charting.Views.ViewSmith;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.Annotations;
using Arction.WinForms.Charting.EventMarkers;
using Arction.WinForms.Charting.Views.ViewRound;
using Arction.WinForms.Charting.SeriesRound;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.SeriesSmith;
using Arction.RenderingEngine;
using Arction.WinForms.Charting.Titles;
namespace Arction.WinForms.Charting {
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt {
        /// <summary>
        /// Draws a round series' title at series.qqgfh plus the title's pixel offset, unless qqffk
        /// asks the axis for the position. It records the title's integer bounds in qqftn, draws
        /// its fill and border, and then batch-draws the shadow items and the text.
        /// </summary>
        private void DrawSeriesTitle(Arction.WinForms.Charting.Axes.AxisRoundBase axis, Arction.WinForms.Charting.SeriesRound.SeriesBaseRound series) {
            var position = series.qqgfh;
            if (series.qqgfh == series.qqgfh == false) return;
            RoundSeriesTitle title = series.m_title;
            ViewRoundBase view = axis.m_ViewBase;
            List<BatchTextDrawItem> lst = new List<BatchTextDrawItem>();
            //Measure title only once to speed up drawing
            if (title.qqfth == RectangleRD.Empty) title.qqfth = dsvcm(title.m_strTitleText, title.qqfeg);
            PointFloat textPosition = new PointFloat(position.X + title.m_pointOffset.m_iX, position.Y + title.m_pointOffset.m_iY);
            Alignment horizontalAlignment = Alignment.Center, verticalAlignment = Alignment.Center;
            // When qqffk is set, the position computed on the line above is replaced outright, so
            // m_pointOffset has no effect in this mode.
            if (title.qqffk)
                textPosition = axis.regjz(title);
            BatchTextDrawItem textItem = new BatchTextDrawItem(title, title, title.m_strTitleText, textPosition, title.qqfeg, title.qqfef, horizontalAlignment, verticalAlignment, title.m_dAngle, ref title.qqfth);
            //Highlight title under mouse
            if (view.qqfiv.qftdl == title) {
                if (title.m_mouseHighlight != Highlight.Off) {
                    textItem.m_color = khrvq(title);
                }
            }
            // Shadow items from aqajm are placed in the list before the text item, so they are
            // drawn before the text.
            lst.AddRange(title.m_shadow.aqajm(textItem));
            lst.Add(textItem);
            PointFloat center = khroz(textItem, dsvcm);
            // Centres a box of the cached text size on khroz's result; for example, center
            // (100,50) with size 40x20 gives the box (80,40,40,20).
            RectangleRD bounds = new RectangleRD(center.X - title.qqfth.Width / 2.0f, center.Y - title.qqfth.Height / 2.0f, title.qqfth.Width, title.qqfth.Height);
            // Truncates to whole pixels for qqftn, so 80.7 is stored as 80.
            title.qqftn = new RectangleRD((int)bounds.Left, (int)bounds.Top, (int)bounds.Width, (int)bounds.Height);
            khrvm(bounds, new PointFloat(0.5f, 0.5f), title.m_fill, false, RectangleRD.Empty, title.m_dAngle, title.m_border.m_style, (float)title.m_border.m_dWidth, title.m_border.qqfdz, title.m_border.qqfea, false);
            // The same items are also appended to the view's qqfmu list, as well as being drawn
            // now.
            view.qqfmu.AddRange(lst);
            m_rd.DrawRotatedStringBatch(lst, false);
        }
        /// <summary>
        /// Skips hidden annotations, lets lnjup refresh the annotation when flag qqgxc[0] is set,
        /// clears clipping, and then has khrlu draw the annotation, adding any text to the caller's
        /// shared list.
        /// </summary>
        private void DrawAnnotation(Arction.WinForms.Charting.Annotations.AnnotationBase annotation, ref List<BatchTextDrawItem> textItems) {
            if (!annotation.m_bVisible) return;
            if (annotation.qqgxc[0])
                annotation.lnjup(-1, -1, 0);
            m_rd.SetClipRect(RectangleRD.Empty);
            khrlu(annotation, textItems);
        }
        /// <summary>
        /// Per-frame drawing of the Smith view. Layers drawn later cover earlier ones: grid behind
        /// the series, then series, axis labels, grid in front, khrsx, axis, event markers,
        /// annotations, legend and data cursor.
        /// </summary>
        private void khrtd() {
            //Always call below before batch draws!
            m_rd.InitializeXYDraw();


            // Nothing is drawn without a Smith view, but the InitializeXYDraw call above has
            // already happened.
            if (m_viewSmith == null) {
                return;
            }
            m_viewSmith.ylogk(this);
            m_viewSmith.nwlhf();
            if (m_viewSmith.qqfit.HasFlag(eexeo.vhjlq)) {
                m_viewSmith.okttx();
            }
            // Anti-aliasing is turned on only for levels above 1, so level 1 draws aliased and
            // level 2 draws smoothed.
            m_rd.EnableAntiAlias(m_renderOptions.m_uiAntiAliasLevel > 1);
            if (m_viewSmith.nwlhx()) {
                m_viewSmith.okttw();
            }
            try {
                eexfu legendLayout;
                // When dsvbx is set, everything is clipped to the view area, from (0,0) to xkyqr.
                if (dsvbx) {
                    RectangleRD clipRect = new RectangleRD(0f, 0f, m_viewSmith.xkyqr.X, m_viewSmith.xkyqr.Y);
                    m_rd.SetClipRect(clipRect);
                }
                khrlt();
                // The legend layout is computed here, before the margins are applied, and is used
                // only at the end by DrawSmithLegendBox.
                legendLayout = m_viewSmith.nrydg(dsvbr, dsvcm);
                // Apply control Margins
                m_rd.SetMargins(m_viewSmith.m_iMarginLeft, m_viewSmith.m_iMarginTop, m_viewSmith.m_iMarginRight, m_viewSmith.m_iMarginBottom);
                // Copies the view's qqfmh into dsvfj before nwlhl computes the graph bounds.
                UpdateSmithScaleFactor();
                RectangleRD graphBounds = m_viewSmith.nwlhl();
                khrsy(m_viewSmith);
                DrawSmithGrid(true);
                DrawSmithSeries();
                DrawSmithAxisLabels();
                DrawSmithGrid(false);
                khrsx(m_viewSmith);
                DrawSmithAxis();
                DrawSmithEventMarkers();
                m_viewSmith.nwlhm(graphBounds);
                m_viewSmith.oktti();
                DrawSmithAnnotations();
                DrawSmithLegendBox(legendLayout);
                // The cursor is drawn last, on top of everything else. It needs a valid device, a
                // visible cursor and dsves set, and it is placed at dsvax.
                if (m_rd != null && m_rd.IsValidDevice() && m_viewSmith != null && m_viewSmith.m_dataCursor != null
                    && m_viewSmith.m_dataCursor.m_bVisible == true && dsves == true) {
                    PointFloat cursorPosition = new PointFloat((float)dsvax.X, (float)dsvax.Y);
                    m_viewSmith.m_dataCursor.ylogk(m_viewSmith);
                    khrpv(m_viewSmith.m_dataCursor, cursorPosition, false);
                }
                m_viewSmith.nwlhw();
            } catch (Exception exc) {
                // Any exception in the drawing sequence is reported as a DrawingOfImageFailed
                // warning instead of being thrown, and the steps after the try still run.
                khrnr(MessageSeverity.Warning, MessageType.DrawingOfImageFailed, this, exc.ToString(), exc.StackTrace, false, exc);
            }
            // Runs even after a reported exception, so anti-aliasing is always reset and okttf is
            // called at the end of each frame that had a view.
            m_rd.EnableAntiAlias(false);
            m_viewSmith.okttf();
        }
        /// <summary>
        /// Draws red lines over the view's area inside its margins: a cross through the centre and
        /// the four edges. It then replays any DrawData in ViewSmith.qqfmq.
        /// </summary>
        private void khrte() {
            System.Windows.Forms.Padding margins = m_viewSmith.Margins;
            // Example: xkyqr (800,600) with margins of 10 on every side gives bounds
            // (10,10,780,580), so centerX is 400 and centerY is 300.
            RectangleRD bounds = new RectangleRD(margins.Left, margins.Top, m_viewSmith.xkyqr.X - margins.Right - margins.Left, m_viewSmith.xkyqr.Y - margins.Bottom - margins.Top);
            float centerX = bounds.Width / 2f + bounds.Left;
            float centerY = bounds.Height / 2f + bounds.Top;
            khrth(new PointFloat(centerX, bounds.Top), new PointFloat(centerX, bounds.Bottom), ColorRD.Red);
            khrth(new PointFloat(bounds.Left, centerY), new PointFloat(bounds.Right, centerY), ColorRD.Red);
            khrth(new PointFloat(bounds.Left, bounds.Top), new PointFloat(bounds.Left, bounds.Bottom), ColorRD.Red);
            khrth(new PointFloat(bounds.Left, bounds.Top), new PointFloat(bounds.Right, bounds.Top), ColorRD.Red);
            khrth(new PointFloat(bounds.Left, bounds.Bottom), new PointFloat(bounds.Right, bounds.Bottom), ColorRD.Red);
            khrth(new PointFloat(bounds.Right, bounds.Top), new PointFloat(bounds.Right, bounds.Bottom), ColorRD.Red);
            if (ViewSmith.qqfmq != null) {
                foreach (Arction.RenderingEngine.DrawData drawData in ViewSmith.qqfmq) {
                    m_rd.DrawWithDrawData(drawData);
                }
            }
        }
        private void UpdateSmithScaleFactor() {
            dsvfj = m_viewSmith.qqfmh;
        }
        /// <summary>
        /// Called twice per frame, once with true before the series and once with false after them.
        /// Each call draws the grid only when its argument matches GridVisibilityOrder, so the grid
        /// appears exactly once.
        /// </summary>
        private void DrawSmithGrid(bool behindSeries) {
            var axis = m_viewSmith.Axis;
            if (!axis.m_bVisible) return;
            // Example: with order BehindSeries, the call with true draws and the call with false
            // does not. With any other order, only the call with false draws.
            bool drawNow = (behindSeries == (axis.GridVisibilityOrder == GridVisibilityOrder.BehindSeries));
            // The refresh through eowmi runs before the drawNow check, so it happens on the first
            // call even when that call draws nothing.
            if (axis.alidu) {
                axis.eowmi();
            }
            if (!drawNow) return;
            //Set AntiAliasing
            m_rd.EnableAntiAlias(axis.m_bAntialiasing);
            if (axis.qqgst != null) {
                foreach (Arction.RenderingEngine.DrawData drawData in axis.qqgst) {
                    m_rd.DrawWithDrawData(drawData);
                }
            }
            if (axis.qqgsu != null) {
                foreach (Arction.RenderingEngine.DrawData drawData in axis.qqgsu) {
                    m_rd.DrawWithDrawData(drawData);
                }
            }
            // qqgsr and qqgss are drawn with no null check, unlike the other grid parts.
            m_rd.DrawWithDrawData(axis.qqgsr);
            m_rd.DrawWithDrawData(axis.qqgss);
            if (axis.qqgsf != null) {
                m_rd.DrawWithDrawData(axis.qqgsf);
            }
            // The angular grid part is drawn only when its options exist and are visible, in
            // addition to the DrawData being present.
            if (axis.m_gridOptionsAngular != null && axis.m_gridOptionsAngular.m_bVisible && axis.qqgsd != null) {
                m_rd.DrawWithDrawData(axis.qqgsd);
            }
            if (axis.qqgse != null) {
                m_rd.DrawWithDrawData(axis.qqgse);
            }
            if (axis.qqgsi != null) {
                m_rd.DrawRotatedStringBatch(axis.qqgsi, false);
            }
        }
        /// <summary>
        /// Draws a single solid line of width 5 in the given colour. The DrawData is created for
        /// this one call and disposed right after it is drawn.
        /// </summary>
        internal void khrth(PointFloat start, PointFloat end, ColorRD color) {
            var points = new PointFloat[2] { start, end };
            Arction.RenderingEngine.DrawData drawData = m_rd.MakeLineDrawData(points, false, 5f, LinePattern.Solid, 1, LineAntialias.Normal, color.ToArgb(), LineJointMitering.Normal, false, false);
            m_rd.DrawWithDrawData(drawData);
            //Dispose
            drawData.Dispose();
        }
        /// <summary>
        /// Draws the Smith axis: title and units boxes, the diameter axis line with its highlight
        /// state, and the optional scale nib. The title texts are batched at the end. Axis labels
        /// are drawn separately by DrawSmithAxisLabels.
        /// </summary>
        private void DrawSmithAxis() {
            Arction.WinForms.Charting.Views.ViewSmith.ViewSmith view = m_viewSmith;
            var axis = view.Axis;
            if (axis == null) return;
            // A hidden axis clears its qqgsv label list, so DrawSmithAxisLabels has nothing from
            // that list to draw.
            if (!axis.Visible) {
                axis.qqgsv.Clear();
                return;
            }
            PointFloat center = view.rmedj;
            double radius = view.rmedk;
            // Both angles are zero, so titleAngle is 0 and the draw angles below reduce to the
            // text's own m_dAngle. For example, m_dAngle 30 gives drawAngle 30.
            double startAngle = 0.0, angleOffset = startAngle;
            axis?.ylogk(view);
            view.qqfmt.Clear();
            //Text label draw list
            List<BatchTextDrawItem> textItems = new List<BatchTextDrawItem>();
            double titleAngle = angleOffset + startAngle;
            if (axis.m_title != null && axis.m_title.m_bVisible == true) {
                if (axis.m_title.qqfth == RectangleRD.Empty)
                    axis.m_title.qqfth = dsvcm(axis.m_title.m_strTitleText, axis.m_title.qqfeg);
                // khrsz adds the title's text items to textItems by ref and returns the main item,
                // whose centre then positions the fill box.
                BatchTextDrawItem titleItem = khrsz(view, axis, axis.m_title, center, radius, titleAngle, 0.0, ref textItems);
                view.qqfmt.AddRange(textItems);
                PointFloat titleCenter = khroz(titleItem, dsvcm);
                RectangleRD titleBounds = new RectangleRD(titleCenter.X - axis.m_title.qqfth.Width / 2.0f, titleCenter.Y - axis.m_title.qqfth.Height / 2.0f, axis.m_title.qqfth.Width, axis.m_title.qqfth.Height);
                axis.m_title.qqftn = new RectangleRD((int)titleBounds.Left, (int)titleBounds.Top, (int)titleBounds.Width, (int)titleBounds.Height);
                double drawAngle = axis.m_title.m_dAngle;
                drawAngle += MathRoutines.RadiansAsDegrees(titleAngle);
                khrvm(titleBounds, new PointFloat(0.5f, 0.5f), axis.m_title.m_fill, false, RectangleRD.Empty, drawAngle, axis.m_title.m_border.m_style, (float)axis.m_title.m_border.m_dWidth, axis.m_title.m_border.qqfdz, axis.m_title.m_border.qqfea, false);
                // The final angle is stored in m_dDrawAngle, next to the integer bounds in qqftn.
                axis.m_title.m_dDrawAngle = drawAngle;
            }
            //Draw axis units label.
            if (axis.m_units != null && axis.m_units.m_bVisible == true) {
                if (axis.m_units.qqfth == RectangleRD.Empty)
                    axis.m_units.qqfth = dsvcm(axis.m_units.m_strTitleText, axis.m_units.qqfeg);
                BatchTextDrawItem unitsItem = khrsz(view, axis, axis.m_units, center, radius, titleAngle, 0.0, ref textItems);
                view.qqfmt.AddRange(textItems);
                PointFloat unitsCenter = khroz(unitsItem, dsvcm);
                RectangleRD unitsBounds = new RectangleRD(unitsCenter.X - axis.m_units.qqfth.Width / 2.0f, unitsCenter.Y - axis.m_units.qqfth.Height / 2.0f, axis.m_units.qqfth.Width, axis.m_units.qqfth.Height);
                axis.m_units.qqftn = new RectangleRD((int)unitsBounds.Left, (int)unitsBounds.Top, (int)unitsBounds.Width, (int)unitsBounds.Height);
                double unitsAngle = axis.m_units.m_dAngle + MathRoutines.RadiansAsDegrees(titleAngle);
                khrvm(unitsBounds, new PointFloat(0.5f, 0.5f), axis.m_units.m_fill, false, RectangleRD.Empty, unitsAngle, axis.m_units.m_border.m_style, (float)axis.m_units.m_border.m_dWidth, axis.m_units.m_border.qqfdz, axis.m_units.m_border.qqfea, false);
                axis.m_units.m_dDrawAngle = unitsAngle;
            }

            // inhbw is called only when flag qqgsa is set, before the line and nib are drawn.
            if (axis.qqgsa) {
                axis.inhbw();
            }
            //Set AntiAliasing
            m_rd.EnableAntiAlias(axis.m_bAntialiasing);
            if (axis.m_bDiamAxisLineVisible == true) {
                if (axis.qqgsg != null) m_rd.DrawWithDrawData(axis.qqgsg);
                //Draw Axis itself
                PointFloat origin = new PointFloat(0.5f, 0.5f);
                PointFloat location = new PointFloat(axis.qqgsj.X, axis.qqgsj.Y);
                SizeFloat size = new SizeFloat(axis.qqgsj.Width, axis.qqgsj.Height);
                ColorRD color = axis.qqgqz;
                bool highlighted = false;
                // Highlighting requires user interaction and a highlight mode other than Off. It
                // then triggers on state pmnfa, or on mouse-over dhruz while qqgrx is 0 and mouse
                // scaling is allowed.
                if (axis.m_bUserInteraction == true && axis.m_mouseHighlight != Highlight.Off) {
                    if ((axis.qqgrx == Arction.WinForms.Charting.Axes.AxisRoundBase.ldxse.pmnfa) || (axis.m_mouseOverState == Arction.WinForms.Charting.Axes.AxisRoundBase.ldxsf.dhruz && axis.qqgrx == 0 && axis.m_bAllowMouseScaling == true)) {
                        highlighted = true;
                        // Simple highlight blends 50% toward white. Blink blends toward dsuyf and
                        // bumps the dsuyx counter on each highlighted draw. Any other mode keeps
                        // qqgqz unchanged.
                        if (axis.m_mouseHighlight == Highlight.Simple) {
                            color = axis.qqgqz.CalculateGradient(ColorRD.White, 50.0);
                        } else if (axis.m_mouseHighlight == Highlight.Blink) {
                            dsuyx++;
                            color = axis.qqgqz.CalculateGradient(this.dsuyf, 50.0);
                        }
                    }
                }
                // Without a highlight, the bar is drawn 50% toward black, so the highlighted bar
                // is lighter than the normal one.
                if (!highlighted)
                    color = axis.qqgqz.CalculateGradient(ColorRD.Black, 50.0);
                m_rd.DrawRotatedRectBordered(origin, location, size, color, color, Direction.Out, axis.AmplitudeAxisRenderedAngle, BorderType.External, 0, axis.qqgqz, axis.qqgqz);
                //Draw the scale nib
                if (axis.m_bAllowMouseScaling == true) {
                    location = new PointFloat(axis.qqgsl.Left, axis.qqgsl.Top);
                    origin = new PointFloat(0.5f, 0.5f);
                    size = new SizeFloat(axis.qqgsk.Size.Width, axis.qqgsk.Size.Height);
                    if (axis.m_bUserInteraction == true) {
                        if ((axis.qqgrx == Arction.WinForms.Charting.Axes.AxisRoundBase.ldxse.pmnfd) || (axis.m_mouseOverState == Arction.WinForms.Charting.Axes.AxisRoundBase.ldxsf.dhrvc && axis.qqgrx == 0)) {
                            color = axis.m_scaleNib.qqfef.CalculateGradient(ColorRD.White, 50.0);
                        } else
                            color = axis.m_scaleNib.qqfef.CalculateGradient(ColorRD.Black, 50.0);
                    } else
                        color = axis.m_scaleNib.qqfef.CalculateGradient(ColorRD.Black, 50.0);
                    // The size actually used for the nib comes from qqgsl, the same rectangle that
                    // supplies its location.
                    size = new SizeFloat(axis.qqgsl.Size.Width, axis.qqgsl.Size.Height);
                    m_rd.DrawRotatedRectBordered(origin, location, size, color, color, Direction.Out, axis.m_dAngleScaleNib, BorderType.External, 1, axis.m_scaleNib.qqfef, axis.m_scaleNib.qqfef);
                }
            }
            //Draw titles
            if (textItems.Count > 0) {
                m_rd.DrawRotatedStringBatch(textItems, false);
            }
        }
        /// <summary>
        /// Draws each visible Smith series that belongs to the view's axis: optional stencil
        /// clipping to the graph, highlight colouring, the two prepared DrawData layers and the
        /// series title.
        /// </summary>
        private void DrawSmithSeries() {
            Arction.WinForms.Charting.SeriesRound.SeriesBaseRound selectedSeries = null;
            // A series counts as selected when the view's qftdl object is a round series. Any
            // selected series makes every series call ukhll(0) below.
            if (m_viewSmith.qqfiv.qftdl is Arction.WinForms.Charting.SeriesRound.SeriesBaseRound) {
                selectedSeries = (Arction.WinForms.Charting.SeriesRound.SeriesBaseRound)m_viewSmith.qqfiv.qftdl;
            }
            var axis = m_viewSmith.Axis;
            if (!axis.Visible) {
                axis.qqgsv.Clear();
            }
            foreach (SeriesBaseSmith series in m_viewSmith.m_listSmithLineSeries) {
                if (series.m_bVisible == false)
                    continue;
                if (series.qqffo != axis)
                    continue;
                series?.ylogk(m_viewSmith);
                bool restoreColor = false;
                // Violet is only a starting value; originalColor is read only when restoreColor is
                // true, and by then it has been replaced.
                ColorRD originalColor = ColorRD.Violet;
                bool highlighted = series.IsHighlighted();
                if (highlighted) {
                    restoreColor = true;
                    originalColor = series.m_lineStyle.qqfef;
                    ColorRD highlightColor;
                    if (series.m_mouseHighlight == Highlight.Blink) {
                        dsuyx++;
                        series.qqfem = true;
                        highlightColor = this.dsuyf;
                    } else {
                        series.qqfem = true;
                        highlightColor = DefaultColors.SimpleHighlightGradient.xcxbf();
                    }
                    // The line colour is blended 50% toward the highlight colour just for this
                    // draw and put back after the title is drawn.
                    series.m_lineStyle.qqfef = originalColor.CalculateGradient(highlightColor, 50.0);
                } else {
                    series.qqfem = false;
                }
                // qqfqg holds whether the series was highlighted in the previous frame, so
                // ukhll(0) also runs once on the frame after a highlight ends.
                if (series.qqfqg || selectedSeries != null || highlighted)
                    series.ukhll(0);
                //Clip inside graph
                if (series.ClipInsideGraph) {
                    // The stencil is cleared and then filled with the graph shape from nwlhk, so
                    // the series layers and the title are limited to that shape until
                    // DisableStencil.
                    Arction.RenderingEngine.DrawData clipData = this.ViewSmith.nwlhk(axis, true, false);
                    m_rd.ClearStencil(dsvbm, 0);
                    m_rd.DrawDataAsStencil(clipData);
                }
                m_rd.EnableAntiAlias(series.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal);
                if (series.qqgfd != null)
                    m_rd.DrawWithDrawData(series.qqgfd);
                if (series.qqgfe != null)
                    m_rd.DrawWithDrawData(series.qqgfe);
                m_rd.EnableAntiAlias(false);
                //Draw series title
                if (series.m_title.m_bVisible) {
                    series.m_title?.ylogk(series);
                    DrawSeriesTitle(axis, series);
                }
                //Restore to original
                if (restoreColor) {
                    series.m_lineStyle.qqfef = originalColor;
                }
                //Disable
                if (series.ClipInsideGraph)
                {
                    m_rd.DisableStencil();
                }

                // Remembers this frame's highlight state for the ukhll check on the next frame.
                series.qqfqg = restoreColor;
            }
        }
        /// <summary>
        /// Draws the two prepared label batches, qqgsv and qqgsw, on the axis. khrtd calls this
        /// after the series so the labels lie over them.
        /// </summary>
        private void DrawSmithAxisLabels() {
            //Draw labels on top of all series
            Arction.WinForms.Charting.Axes.AxisSmith axis = m_viewSmith.Axis;
            if (axis.qqgsv != null)
                m_rd.DrawRotatedStringBatch(axis.qqgsv, false);
            if (axis.qqgsw != null)
                m_rd.DrawRotatedStringBatch(axis.qqgsw, false);
        }

        /// <summary>
        /// Collects the text of all visible event markers into one list and draws it in one batch.
        /// Each marker is first updated against the view, and nwlhv runs first when rmedl is set.
        /// </summary>
        private void DrawSmithEventMarkers() {
            List<BatchTextDrawItem> textItems = new List<BatchTextDrawItem>();
            PointFloat origin = new PointFloat(0.5f, 0.5f);
            if (m_viewSmith.rmedl) {
                m_viewSmith.nwlhv();
            }
            foreach (Arction.WinForms.Charting.EventMarkers.RoundEventMarkerBase marker in m_viewSmith.m_listEventMarkers) {
                marker?.ylogk(m_viewSmith);
                if (marker.m_bVisible == true) {
                    List <BatchTextDrawItem> markerItems = new List<BatchTextDrawItem>();
                    DrawSmithEventMarker(marker as SmithEventMarker, markerItems, origin);
                    textItems.AddRange(markerItems);
                }
            }
            if (textItems.Count > 0) {
                m_rd.DrawRotatedStringBatch(textItems, false);
            }
        }

        /// <summary>
        /// Draws one marker as a point shape at its base position plus offset. It skips the marker
        /// when etmgg is set or, with ClipInsideGraph, when the point lies outside the unit circle.
        /// </summary>
        private void DrawSmithEventMarker(SmithEventMarker marker, List<BatchTextDrawItem> textItems, PointFloat origin) {
            if (marker.etmgg == true) return;
   
            PointFloat position = marker.rlugm + marker.m_offset.xcxei();

            if (marker.ClipInsideGraph) {
                // The squared length is compared with 1, which matches comparing the length
                // itself. For example, (0.6,0.9) gives 0.36+0.81=1.17, so the marker is skipped.
                double t_dLength = ViewSmith.nwlha(position, false).yqybi().SqSum();
                // Clip inside R = 1.
                if (t_dLength > 1.0) return;
            }

            this.khryl<PointShapeStyle>(position.X, position.Y, marker, 0, ref textItems, false, true, null);

            // After drawing, qqgmi is stored truncated to integers, so 12.8 becomes 12.
            marker.qqgmk = (int)marker.qqgmi.X;
            marker.qqgml = (int)marker.qqgmi.Y;

        }

        /// <summary>
        /// Draws the annotations that are visible and have a non-null qqffo, with all their text
        /// gathered into one final batch. Does nothing if the view has no annotation list.
        /// </summary>
        private void DrawSmithAnnotations() {
            if (m_viewSmith.m_listAnnotations == null) {
                return;
            }
            List<BatchTextDrawItem> textItems = new List<BatchTextDrawItem>();
            foreach (Arction.WinForms.Charting.Annotations.AnnotationBase annotation in m_viewSmith.m_listAnnotations) {
                annotation?.ylogk(m_viewSmith);
                if (annotation.m_bVisible && annotation.qqffo != null) {
                    DrawAnnotation(annotation, ref textItems);
                }
            }
            m_rd.DrawRotatedStringBatch(textItems, false);
        }
        /// <summary>
        /// Draws the legend box: the frame via khrkx, then one entry for each series shown in the
        /// legend. Entries are placed by rows first in horizontal layouts and by columns first in
        /// vertical ones, and the text is drawn clipped to the legend area.
        /// </summary>
        private void DrawSmithLegendBox(eexfu layout) {
            if (m_rd == null || m_viewSmith.m_legendBox == null || !m_viewSmith.m_legendBox.m_bVisible) return;
            m_rd.EnableAntiAlias(false);
            Arction.WinForms.Charting.Views.ViewRound.LegendBoxRound legend = m_viewSmith.m_legendBox;
            legend?.ylogk(m_viewSmith);
            khrkx(legend, layout.qardg, layout.qardh, layout.qardi, layout.qardj, layout.qardk, false);
            int objectIndex = 0;
            List<eexfg> items = new List<eexfg>();
            List<object> itemObjects = new List<object>();
            int itemIndex = 0;
            bool advance;
            ColorRD textColor;
            // items and itemObjects are filled in pairs, so entry i in one matches entry i in the
            // other while each entry advances objectIndex.
            List<Arction.WinForms.Charting.SeriesRound.SeriesBaseRound> seriesList = m_viewSmith.nwlid();
            if (seriesList.Count > 0) {
                foreach (Arction.WinForms.Charting.SeriesRound.SeriesBaseRound series in seriesList) {
                    if (series.etmgg == true) {
                        return;
                    }
                    if (series.m_bShowInLegendBox == true) {
                        items.Add(new eexfg(series.m_title.m_strTitleText, RectangleRD.Empty, false));
                        itemObjects.Add(series);
                    }
                }
                PointInt position = new PointInt(0, 0);
                if (legend.m_layout == LegendBoxLayout.Horizontal || legend.m_layout == LegendBoxLayout.HorizontalRowSpan) {
                    int horizontalScroll = legend.m_horizontalScrollBar != null ? (int)legend.m_horizontalScrollBar.Value : 0;
                    int verticalScroll = legend.m_verticalScrollBar != null ? (int)legend.m_verticalScrollBar.Value : 0;
                    List<BatchTextDrawItem> textItems = new List<BatchTextDrawItem>();
                    // Row-major walk: entry n lands at row n / qardn and column n % qardn. For
                    // example, with 3 columns, entry 4 goes to row 1, column 1. Once the entries
                    // run out, break leaves only the inner loop and the remaining rows do nothing.
                    for (int row = 0; row < layout.qardl; row++) {
                        for (int column = 0; column < layout.qardn; column++) {
                            if (itemIndex >= items.Count) {
                                break;
                            }
                            // Entries flagged hendf are laid out by khrkk, which decides through
                            // advance whether objectIndex moves. Other entries always advance.
                            if (items[itemIndex].hendf) {
                                khrkk(legend, layout.qardg, layout.qardh, column, row, layout.qardo, layout.qardm, horizontalScroll, verticalScroll, layout.qardk, layout.qarec, legend.qqfjj, items, itemIndex, out advance, textItems);
                            } else {
                                advance = true;
                                textColor = legend.qqfhc;
                                // With m_bUseSeriesTitlesColors, the entry text takes the series
                                // title colour; otherwise it uses the legend's qqfhc.
                                if (legend.m_bUseSeriesTitlesColors) {
                                    Arction.WinForms.Charting.SeriesRound.SeriesBaseRound itemSeries = itemObjects[objectIndex] as Arction.WinForms.Charting.SeriesRound.SeriesBaseRound;
                                    if (itemSeries != null) {
                                        textColor = itemSeries.m_title.qqfef;
                                    }
                                }
                                khrjx(legend, layout.qardg, layout.qardh, layout.qardk, horizontalScroll, verticalScroll, row, column, layout.qardm, layout.qardo, layout.qardp, false, false, out int checkBoxX, out int checkBoxY, out int textX, out int textY, out int iconX, out int iconY, out int itemWidth, out int itemHeight, ref position);
                                khrta(m_viewSmith.m_legendBox, itemObjects[objectIndex], items[itemIndex].hendd, textColor, layout.qarec, textX, textY, legend.qqfhw, iconX, iconY, legend.qqfhh, legend.qqfhi, checkBoxX, checkBoxY, legend.m_bShowCheckboxes, ref textItems);
                            }
                            if (advance) {
                                objectIndex++;
                            }
                            itemIndex++;
                        }
                    }
                    // Text is drawn only when the legend clip rect has a positive size, and the
                    // previous clip rect is restored afterwards.
                    RectangleRD clipRect = khrys(legend, false);
                    if (clipRect.Height > 0f && clipRect.Width > 0f) {
                        RectangleRD previousClipRect = m_rd.GetClipRect();
                        m_rd.SetClipRect(clipRect);
                        m_rd.DrawRotatedStringBatch(textItems, false);
                        m_rd.SetClipRect(previousClipRect);
                    }
                } else if (legend.m_layout == LegendBoxLayout.Vertical || legend.m_layout == LegendBoxLayout.VerticalColumnSpan) {
                    int horizontalScroll = legend.m_horizontalScrollBar != null ? (int)legend.m_horizontalScrollBar.Value : 0;
                    int verticalScroll = legend.m_verticalScrollBar != null ? (int)legend.m_verticalScrollBar.Value : 0;
                    List<BatchTextDrawItem> textItems = new List<BatchTextDrawItem>();
                    // Column-major walk: with qardl rows, entry n lands at column n / qardl and
                    // row n % qardl. Otherwise the steps match the horizontal branch, except that
                    // khrjy places the entries.
                    for (int column = 0; column < layout.qardn; column++) {
                        for (int row = 0; row < layout.qardl; row++) {
                            if (itemIndex >= items.Count) {
                                break;
                            }
                            if (items[itemIndex].hendf) {
                                khrkk(legend, layout.qardg, layout.qardh, column, row, layout.qardo, layout.qardm, horizontalScroll, verticalScroll, layout.qardk, layout.qarec, legend.qqfjj, items, itemIndex, out advance, textItems);
                            } else {
                                advance = true;
                                textColor = legend.qqfhc;
                                if (legend.m_bUseSeriesTitlesColors) {
                                    Arction.WinForms.Charting.SeriesRound.SeriesBaseRound itemSeries = itemObjects[objectIndex] as Arction.WinForms.Charting.SeriesRound.SeriesBaseRound;
                                    if (itemSeries != null) {
                                        textColor = itemSeries.m_title.qqfef;
                                    }
                                }
                                khrjy(legend, layout.qardg, layout.qardh, layout.qardk, horizontalScroll, verticalScroll, row, column, layout.qardm, layout.qardo, layout.qardp, false, false, out int checkBoxX, out int checkBoxY, out int textX, out int textY, out int iconX, out int iconY, out int itemWidth, out int itemHeight, ref position);
                                khrta(m_viewSmith.m_legendBox, itemObjects[objectIndex], items[itemIndex].hendd, textColor, layout.qarec, textX, textY, legend.qqfhw, iconX, iconY, legend.qqfhh, legend.qqfhi, checkBoxX, checkBoxY, legend.m_bShowCheckboxes, ref textItems);
                            }
                            if (advance) {
                                objectIndex++;
                            }
                            itemIndex++;
                        }
                    }
                    RectangleRD clipRect = khrys(legend, false);
                    if (clipRect.Height > 0f && clipRect.Width > 0f) {
                        RectangleRD previousClipRect = m_rd.GetClipRect();
                        m_rd.SetClipRect(clipRect);
                        m_rd.DrawRotatedStringBatch(textItems, false);
                        m_rd.SetClipRect(previousClipRect);
                    }
                }
            }
            // Clipping is cleared at the end, whether or not any entries were drawn.
            m_rd.SetClipRect(RectangleRD.Empty);
        }
    }
}

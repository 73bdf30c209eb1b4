/*
 * Draws X axes that are split into horizontal segments, together with the annotations, grid items
 * and series bound to them, on the chart's XY view. khrtt refreshes layout and segment info when
 * the size or margins change. khrtu walks a segment list, narrowing the shared margin fields to
 * each segment's rectangle and calling khrtv. khrtv draws one segment's layers in a fixed order
 * under clip rectangles. khrtx and khrtz batch-render block series and digital line series on the
 * axis, using khrty to limit each series' clip area to its Y and X segment. The fields dsvge,
 * dsvgg and dsuza and the view's left and right margins are shared state; khrtu and khrtv save
 * them first and restore them before they return.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;
using System.Windows.Forms;
using Arction.RenderingEngine;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.Views.ViewXY;
using Arction.WinForms.Charting;
using Arction.WinForms.Charting.SeriesXY;
using System.Runtime.CompilerServices;

namespace Arction.WinForms.Charting
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt
    {
        #region Arction.WinForms.Charting.LightningChart

        /// <summary>
        /// Brings the XY view's layout up to date for a given size, margins and Y-axes layout.
        /// khruf runs on every call. The heavier pass that rereads the segment info runs only when
        /// dsuye is set, either by the size/margin test below or by an earlier call. The test
        /// compares width and height with dsvgq and dsvgw, and each margin with the view's stored
        /// margin.
        /// </summary>
        private void khrtt(int width, int height, int marginLeft, int marginRight, int marginTop, int marginBottom, YAxesLayout yAxesLayout)
        {
            // Runs unconditionally, before the change test, so even an unchanged size gets the
            // layout step.
            khruf(yAxesLayout);

            // Update layout information if size or margins changed...
            if (dsvgq != width
                || dsvgw != height
                || marginLeft != m_viewXY.m_iMarginLeft
                || marginTop != m_viewXY.m_iMarginTop
                || marginRight != m_viewXY.m_iMarginRight
                || marginBottom != m_viewXY.m_iMarginBottom)
            {
                m_viewXY.okttt();
                // The second pass is forced only when lfmzm reports true, after okttu(false) has
                // run; a size change alone does not set dsuye.
                if (m_viewXY.lfmzm())
                {
                    m_viewXY.okttu(false);
                    dsuye = true;
                }
                // With automatic legend box spacing, every size or margin change respaces the
                // legend boxes through dsvec and forces the second pass.
                if (m_viewXY.m_bAutoSpaceLegendBoxes)
                {
                    dsvec.fqrfu();
                    dsuye = true;
                }
            }

            // dsuye is a field and is cleared only at the end of this block, so a flag left set by
            // other code also triggers the pass on the next call.
            if (dsuye)
            {
                // qqflh is read both before and after the second khruf call, so the value left in
                // place reflects the layout khruf just produced.
                m_viewXY.okttt();
                // Detect new segmentation layout...
                m_viewXY.qqflh = m_viewXY.GetGraphSegmentInfo();

                // Update layout.
                khruf(yAxesLayout);

                // Detect new segmentation layout...
                m_viewXY.qqflh = m_viewXY.GetGraphSegmentInfo();

                // Cleared so later calls skip this pass until a size or margin change, or other
                // code, sets the flag again.
                dsuye = false;
            }
        }
        /// <summary>
        /// Renders one X axis once per entry in segments, each time with the left and right margins
        /// narrowed to that segment's rectangle. For position 0 the current index goes into
        /// axis.qqgtl, otherwise into axis.qqgtm. khrtv then does the drawing with the segment's
        /// value range. The saved margins are restored after the last segment.
        /// </summary>
        private void khrtu(int axisPosition, int renderMode, bool renderSeries, bool skipAxisSetup, int axisIndex, AxisX axis, List<eexgc> segments)
        {
            // A null or empty list draws nothing and leaves all margin state untouched.
            if (segments != null && 0 < segments.Count)
            {
                // These four values are overwritten for each segment below and put back after the
                // loop, so later layout code sees the full-width margins again.
                int savedLeft = dsvge;
                int savedRight = dsvgg;
                int iMarginLeft = m_viewXY.m_iMarginLeft;
                int iMarginRight = m_viewXY.m_iMarginRight;

                bool segmentSpecificAxis = false;
                // mhwpo decides whether each segment gets its own axis rectangle. When it does,
                // khrkz and khrla run once before the loop; otherwise the view's lfmys runs
                // instead.
                if (axis.mhwpo(axisPosition))
                {
                    // Segment has separated axes.
                    khrkz();
                    khrla();
                    segmentSpecificAxis = true;
                }
                else
                    // Segment contains common axes.
                    m_viewXY.lfmys();
                // Called after either setup branch; its bool result is not used here.
                m_viewXY.lfmzm();

                // Render each segment.
                for (int i = 0; i < segments.Count; i++)
                {
                    // Set segment layout size.
                    eexgc segment = segments[i];
                    // Left margin is the segment's left edge. For example, with dsuza 800 and a
                    // segment rectangle from 100 to 500, the left margin becomes 100.
                    dsvge = (m_viewXY.m_iMarginLeft = (int)segment.acfol.Left);
                    // Right margin is measured from the right edge of the full width dsuza: in the
                    // same example, 800 − 500 = 300.
                    dsvgg = (m_viewXY.m_iMarginRight = (int)(dsuza - segment.acfol.Right));

                    //Update the axes rectangles
                    RectangleRD axisRect;
                    // Position 0 records the segment index in qqgtl, which khrtx, khrtz and khrty
                    // later use to pick the segment from olkpl. Other positions record it in
                    // qqgtm.
                    if (axisPosition == 0)
                    {
                        axis.qqgtl = i;

                        if (segmentSpecificAxis)
                        {
                            // The segment-specific rectangle takes its horizontal extent from the
                            // segment and its vertical extent from qqgtj. Each value is cut to a
                            // whole number by the int cast, so an X of 10.7 becomes 10.
                            axisRect = new RectangleRD((float)((int)segment.acfol.X), (float)((int)axis.qqgtj.Y), (float)((int)segment.acfol.Width), (float)((int)axis.qqgtj.Height));
                        }
                        else
                        {
                            // With common axes, every segment is clipped to the whole axis
                            // rectangle: qqgtj for position 0, qqgtk for the others.
                            axisRect = axis.qqgtj;
                        }
                    }
                    else
                    {
                        axis.qqgtm = i;

                        if (segmentSpecificAxis)
                        {
                            // In this branch too the vertical extent is taken from qqgtj, the same
                            // as for position 0.
                            axisRect = new RectangleRD((float)((int)segment.acfol.X), (float)((int)axis.qqgtj.Y), (float)((int)segment.acfol.Width), (float)((int)axis.qqgtj.Height));
                        }
                        else
                        {
                            // With common axes at the other positions, each segment is clipped to
                            // qqgtk.
                            axisRect = axis.qqgtk;
                        }
                    }

                    // The segment's acfog is passed both as the minimum and as the grid reference
                    // value, acfoh as the maximum, and the chosen rectangle as the clip rectangle.
                    khrtv(axisPosition, renderMode, renderSeries, skipAxisSetup, axisIndex, segment.acfog, segment.acfoh, segment.acfog, axisRect, axis, i);
                }
                // Restoring after the loop undoes the last segment's margins, which would
                // otherwise shift every later layout step.
                dsvge = savedLeft;
                dsvgg = savedRight;
                m_viewXY.m_iMarginLeft = iMarginLeft;
                m_viewXY.m_iMarginRight = iMarginRight;
            }
        }
        /// <summary>
        /// Draws everything for one X-axis segment in layers. First come annotations behind the
        /// axes and behind the series, then grid-like items (gated by _featureNumbers[1]), then
        /// series (when renderSeries is set), then block, digital and stock series, the second
        /// passes of the helpers, and finally front annotations. It restores dsuza, the margin
        /// fields and the view margins on both exit paths, and it clears clipping at the end.
        /// </summary>
        private void khrtv(int axisPosition, int renderMode, bool renderSeries, bool skipAxisSetup, int axisIndex, double min, double max, double gridReference, RectangleRD clipRect, AxisX axis, int segmentIndex)
        {
            // Saved so both the early return and the normal end can put the caller's layout back.
            int savedWidth = dsuza;
            int savedLeft = dsvge;
            int savedRight = dsvgg;

            // Recomputed locally because it is not passed in. It is forwarded to several helpers
            // that draw segment-specific axes differently.
            bool segmentSpecificAxis = axis.mhwpo(axisPosition);

            //Get the gridline segment.
            eexgc gridSegment = khrtw(axisPosition, axis, segmentIndex);

            //Setup axis...
            if (!skipAxisSetup)
            {
                // Sets up the axis for this value range and grid segment, then clips to clipRect.
                // When skipAxisSetup is true, both steps are skipped and the clip set earlier
                // stays in effect. Before this, khrtw has stored the grid segment on the axis,
                // which khrtx and khrtz read later through axis.qqgts.
                khrwb(axis, axisPosition, renderMode, min, max, axisIndex, gridSegment);

                // Enable clipping.
                m_rd.SetClipRect(clipRect);
            }

            // First annotation pass: annotations marked both behind and render-behind-axes.
            khruc(axis, min, max, axisPosition, renderMode, clipRect, true, true, gridSegment);

            //Set back axis margins.
            if (clipRect.Width < 1f)
            {
                // A clip rectangle narrower than one pixel (for example 0.6) ends the segment
                // after only the first annotation pass. The same restore as at the end runs before
                // returning, but clipping is not cleared on this path.
                dsuza = savedWidth;
                dsvge = savedLeft;
                dsvgg = savedRight;
                m_viewXY.m_iMarginLeft = dsvge;
                m_viewXY.m_iMarginRight = dsvgg;
                return;
            }
            // Second annotation pass: annotations marked behind but not render-behind-axes.
            khruc(axis, min, max, axisPosition, renderMode, clipRect, false, true, gridSegment);

            // This group runs only when _featureNumbers[1] is positive. The same gate guards most
            // of the later drawing steps, and the stock-series check further down uses
            // _featureNumbers[22] the same way.
            if (_featureNumbers[1] > 0)
            {
                khrwt(axis, min, max, axisPosition, gridReference, renderMode, segmentSpecificAxis);

                khrzb(axis, min, max, axisPosition, gridReference, renderMode);
                // Clip is reapplied after khrzb and again after khryy, so the following draws use
                // the segment clip whatever those calls left set.
                m_rd.SetClipRect(clipRect);

                khryy(axis, min, max, true, axisPosition);
                m_rd.SetClipRect(clipRect);

                // khrun and khrxw run here with eexei.tillm and again later with eexei.tilln, so
                // each helper draws in two passes around the series.
                khrun(axis, eexei.tillm, min, max, axisPosition, clipRect, segmentSpecificAxis);
                khrxw(true, axis, eexei.tillm, min, max, axisPosition, clipRect, segmentIndex);

                khrxv(axis, eexei.tillm, axisPosition, clipRect);
                khrup(axis, min, max, axisPosition, clipRect, true, segmentSpecificAxis);

                // khryg is skipped when axisPosition is 1 or renderMode is 2. The same condition
                // guards the clip reset and khrxl below.
                if (axisPosition != 1 && renderMode != 2)
                {
                    khryg(axis, clipRect, segmentSpecificAxis, gridSegment);
                }
            }
            //Clipping...
            m_rd.SetClipRect(clipRect);
            // When renderSeries is false, khrwo and khrvh are skipped, but the later block,
            // digital and stock series still draw if their gates allow.
            if (renderSeries)
            {
                if (_featureNumbers[1] > 0)
                {
                    khrwo(axis, min, max, axisPosition, gridReference, renderMode, segmentSpecificAxis);
                }
                if (_featureNumbers[2] > 0)
                {
                    khrvh(axis);
                }
                if (axisPosition != 1 && renderMode != 2)
                {
                    m_rd.SetClipRect(clipRect);
                }
            }
            // Collects a message to report after drawing; it stays empty unless stock series are
            // present while _featureNumbers[22] is not positive.
            string text = "";
            if (_featureNumbers[1] > 0)
            {
                if (axisPosition != 1 && renderMode != 2)
                {
                    khrxl(axis);
                }
                khrzc(axis, min, max, axisPosition, gridReference, renderMode);
                // Stock series are drawn in two passes by khrxs: with true here, before the block
                // and digital series, and with false after them. If _featureNumbers[22] is not
                // positive, both passes are replaced by setting the message text.
                bool hasStockSeries = m_viewXY.m_listStockStickSeries.Count > 0;

                if (hasStockSeries)
                {
                    if (_featureNumbers[22] > 0)
                    {
                        khrxs(axis, min, max, axisPosition, gridReference, renderMode, true);
                    }
                    else
                    {
                        text = eexkz.snhnm(41289);
                    }
                }

                // Followed by one khrtx call per block-series list. Each passes that list's own
                // DrawData field by ref, so each list keeps its own GPU buffers between frames.
                khrwu(axis, min, max, axisPosition, renderMode);

                khrtx(
                    ExtensionsClass.xcxgs(m_viewXY.m_listSampleDataBlockSeries), ref m_viewXY.qqfkv,
                    axis, min, max, axisPosition, renderMode);
                khrtx(
                    ExtensionsClass.xcxgt(m_viewXY.m_listLiteLineSeries), ref m_viewXY.qqfkw,
                    axis, min, max, axisPosition, renderMode);
                khrtx(
                    ExtensionsClass.xcxgu(m_viewXY.m_listLiteFreeformLineSeries), ref m_viewXY.qqfkx,
                    axis, min, max, axisPosition, renderMode);

                // renderBeforeBlockSeries is false here, so digital series draw through m_rd
                // rather than through dsvhe.
                khrtz(axis, min, max, axisPosition, renderMode, false);
                if (m_viewXY.m_listStockStickSeries.Count > 0)
                {
                    if (_featureNumbers[22] > 0)
                    {
                        khrxs(axis, min, max, axisPosition, gridReference, renderMode, false);
                    }
                    else
                    {
                        text = eexkz.snhnm(41289);
                    }
                }
                // Second passes of khrup and khrxv, which mirror the earlier calls made with true
                // and with eexei.tillm.
                khrup(axis, min, max, axisPosition, clipRect, false, segmentSpecificAxis);
                khrxv(axis, eexei.tilln, axisPosition, clipRect);

                // Keeps the segment's horizontal bounds but covers the vertical range from 0 to
                // dsuyz. khryj and khryy therefore clip only to the segment's width within that
                // range.
                RectangleRD axisAreaClip = new RectangleRD(clipRect.X, 0f, clipRect.Width, (float)dsuyz);
                // clipRect, not axisAreaClip, is active for khrxw, khrun and the batched text
                // items; axisAreaClip is applied only after them.
                m_rd.SetClipRect(clipRect);
                khrxw(true, axis, eexei.tilln, min, max, axisPosition, clipRect, segmentIndex);
                khrun(axis, eexei.tilln, min, max, axisPosition, clipRect, segmentSpecificAxis);

                // Each batched text item collected in the view's qqfla is drawn by khruo against
                // the segment clip.
                foreach (Arction.RenderingDefinitions.BatchTextDrawItem item in m_viewXY.qqfla)
                {
                    khruo(clipRect, item);
                }
                m_rd.SetClipRect(axisAreaClip);

                khryj(axis, min, max, axisPosition, gridSegment);
                m_rd.SetClipRect(axisAreaClip);
                khryy(axis, min, max, false, axisPosition);
                // Third annotation pass: annotations in front that are still marked
                // render-behind-axes. The pairing of not-behind and not-behind-axes is never
                // requested here.
                khruc(axis, min, max, axisPosition, renderMode, clipRect, true, false, gridSegment);
            }
            // The builder holds only the one text, which is handed to khrlf once, after all
            // drawing for the segment.
            if (text != "")
            {
                var message = new System.Text.StringBuilder();
                message.Append(text);
                khrlf(message.ToString());
            }

            //Disable clipping...
            m_rd.SetClipRect(RectangleRD.Empty);

            //Set back axis margins.
            dsuza = savedWidth;
            // Restores the same values as the early-return path, after clipping has been switched
            // off.
            dsvge = savedLeft;
            dsvgg = savedRight;
            m_viewXY.m_iMarginLeft = dsvge;
            m_viewXY.m_iMarginRight = dsvgg;
        }
        /// <summary>
        /// Selects the grid segment for an X axis and stores it on the axis. Position 0 reads from
        /// olkpn and olkpl, other positions from olkpo and olkpm. A negative segmentIndex gives
        /// null. There is no upper-bound check, so callers must pass an index inside the list.
        /// </summary>
        private static eexgc khrtw(int axisPosition, AxisX axis, int segmentIndex)
        {
            eexgc segment = null;

            if (axisPosition == 0)
            {
                // qqgtr is set from olkpn or olkpo even when no segment is picked.
                axis.qqgtr = axis.qqgto.olkpn;
            }
            else
            {
                axis.qqgtr = axis.qqgto.olkpo;
            }

            // khrua and khrtu pass indexes from 0 upward; a value such as -1 leaves both qqgts and
            // the result null.
            if (0 <= segmentIndex)
            {
                if (axisPosition == 0)
                {
                    segment = axis.qqgto.olkpl[segmentIndex];
                }
                else
                {
                    segment = axis.qqgto.olkpm[segmentIndex];
                }
            }
            // khrtx and khrtz read axis.qqgts.acfol, so this must run before them for the same
            // segment; khrtv calls it first.
            axis.qqgts = segment;
            return segment;
        }

        /// <summary>
        /// Draws the block series of one list that are bound to axis. It updates every series'
        /// geometry, optionally in parallel, and uploads colours and data once. Then each series is
        /// either drawn at once (segment-specific axis) or given clip and stencil slots in dsvha
        /// for one batched draw at the end. drawData is the list's persistent buffer, passed by ref
        /// so the renderer can replace it.
        /// </summary>
        private void khrtx(List<BlockSeriesBase> seriesList, ref DrawData drawData, AxisX axis, double min, double max, int axisPosition, int renderMode)
        {
            int count = 0;

            for (int i = 0; i < seriesList.Count; ++i)
            {
                if (seriesList[i].qqffl == axis)
                    ++count;
            }

            // No series on this axis means no buffer updates and no render-state changes.
            if (count == 0) return;

            // From here count is the whole list length, so every array index and dsvha slot
            // matches the series' index in seriesList.
            count = seriesList.Count;

            bool segmentSpecificAxis = false;
            // If lfmzb declines, nothing is drawn. Anti-aliasing has not been enabled yet, so no
            // state needs restoring. The out value decides between per-series and batched drawing.
            if (!m_viewXY.lfmzb<BlockSeriesBase>(min, max, m_rd, axisPosition, renderMode, seriesList, out segmentSpecificAxis))
            {
                return;
            }

            var rightClip = axis.qqgts.acfol;

            if (axisPosition == 0)
            {
                rightClip.Intersect(axis.qqgtj);
            }
            else
            {
                rightClip.Intersect(axis.qqgtk);
            }

            // With no axis layout object, Layered is assumed, which makes khrty skip the Y-segment
            // limit.
            var layout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
            {
                layout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }

            //Render block series
            int axisHeightPixels = dsuza - dsvge - dsvgg;
            // axisHeightPixels on the line above is dsuza minus both margins; with the khrtu
            // example that is 800 − 100 − 300 = 400. It and reversed are passed to every series
            // update.
            bool reversed = axis.m_bReversed;

            m_rd.EnableAntiAlias(true);

            // The shared multi-series properties are reused across calls and rebuilt only when
            // missing or when their slot count, read from AllStartIndex's first dimension, differs
            // from count.
            if (dsvha == null || dsvha.AllStartIndex.GetLength(0) != count)
            {
                dsvha = new MultiSeriesCommonProperties(count);
            }
            dsvha.Multithreading = m_viewXY.m_bUseMultithreadingForBlockSeries;

            // One slot per series index; uiqic receives these arrays by ref together with its own
            // index g.
            var fillColors = new ColorRD[count];
            var fillOffsetFactors = new float[count][];
            var blockData = new double[count][,];
            var blockOffsets = new float[count][][];
            var blockVertices = new float[count][][,];
            var blockSegments = new double[count][][,];

            // Block series data update...
            if (m_viewXY.m_bUseMultithreadingForBlockSeries)
            {
                // Each parallel iteration handles one index g, either updating that series or
                // writing only fillOffsetFactors[g].
                System.Threading.Tasks.Parallel.For(0, count, eexgo.kdxmq, g =>
                {
                    if (seriesList[g].qqffl == axis)
                    {
                        seriesList[g].uiqic(min, max, axisPosition, renderMode, ref fillColors, ref fillOffsetFactors, ref blockData, ref blockOffsets, ref blockVertices, ref blockSegments, axisHeightPixels, reversed, dsvha, false, g);
                    }
                    else
                    {
                        // Series on other axes get a four-element zero array, so fillOffsetFactors
                        // has no null entry when the constant buffers are updated.
                        fillOffsetFactors[g] = new float[4];
                    }
                });
            }
            else
            {
                for (int g = 0; g < count; g++)
                {
                    if (seriesList[g].qqffl == axis)
                    {
                        seriesList[g].uiqic(min, max, axisPosition, renderMode, ref fillColors, ref fillOffsetFactors, ref blockData, ref blockOffsets, ref blockVertices, ref blockSegments, axisHeightPixels, reversed, dsvha, false, g);
                    }
                    else
                    {
                        fillOffsetFactors[g] = new float[4];
                    }
                }
            }

            // Colours, offsets and series data are uploaded once for all series before any
            // per-series drawing.
            m_rd.UpdateColorOffsetAndFactorConstantBuffers(fillColors, fillOffsetFactors);
            m_rd.UpdateMultiSeriesDrawData(ref drawData, blockData, blockOffsets, blockSegments, dsvha);

            for (int i = 0; i < count; i++)
            {
                var series = seriesList[i];
                // njhgx decides whether the series overlaps the segment range; the result is
                // stored as the slot's setup state.
                bool isInAxisMinMax = series.njhgx(min, max);

                // In batched mode each slot's clip is cleared first, so series skipped below keep
                // an empty clip.
                if (!segmentSpecificAxis)
                {
                    dsvha.ClipRects[i] = RectangleRD.Empty;
                }

                if (series.m_bVisible && series.m_iAssignXAxisIndex >= 0 && series.m_iAssignYAxisIndex >= 0)
                {
                    // A series is considered when qqfup is at least 2 or when it overlaps
                    // min..max.
                    if (series.qqfup >= 2 || isInAxisMinMax)
                    {
                        AxisY axisY = series.qqffm;
                        if (axisY != null && series.qqffl != null && series.qqffl == axis)
                        {
                            dsvha.SetupState[i] = isInAxisMinMax;

                            // The segment comes from olkpl at axis.qqgtl, which khrtu or khrua set
                            // before this point.
                            var segmentBeginEnd = axis.qqgto.olkpl[axis.qqgtl];
                            int segmentCount = axis.qqgto.olkpl.Count;

                            // Clip and draw work happens only when qqfup is above 1. A series that
                            // merely overlaps the range gets only its setup state and the
                            // highlight pass.
                            if (1 < series.qqfup)
                            {
                                float segmentTop;
                                float segmentHeight;
                                axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                                RectangleRD seriesClipArea = khrty(axis, axisPosition, rightClip, layout, series, segmentBeginEnd, segmentCount, segmentTop, segmentHeight);
                                // A zero or negative width skips the series entirely, including
                                // its highlight.
                                if (seriesClipArea.Width <= 0f)
                                {
                                    continue;
                                }

                                if (segmentSpecificAxis)
                                {
                                    m_rd.SetClipRect(seriesClipArea);
                                }

                                DrawData fillArea = null;
                                // When qqgdk is set, khrud builds a fill area. In segment-specific
                                // mode it masks the series through the stencil: clear to dsvbm,
                                // draw dsvft into the stencil, then remove the fill area from it.
                                if (series.qqgdk != null)
                                {
                                    fillArea = khrud(series, min, max, segmentTop, segmentHeight);

                                    // Render stencil...
                                    if (segmentSpecificAxis)
                                    {
                                        // Clear stencil to samples color.
                                        m_rd.ClearStencil(dsvbm, 0);

                                        // Render fill frame to stencil...
                                        m_rd.DrawDataAsStencil(dsvft);

                                        // Enable stencil test and clear block series data from stencil...
                                        m_rd.ClearDataFromStencil(fillArea);

                                        // Released right after use. On the batched path it is kept
                                        // in ClipAreas instead.
                                        DrawData.DisposeAndNull(ref fillArea);
                                    }
                                }
                                else
                                {
                                    // Without qqgdk, qqgdl is cleared and the slot's ClipAreas
                                    // entry stays null.
                                    series.qqgdl = null;
                                }

                                float lineWidth = (float)series.m_dLineWidth;
                                // Highlighted series draw 2 px wider, so a 1.5 px line becomes 3.5
                                // px.
                                if (series.IsHighlighted())
                                {
                                    lineWidth += 2f;
                                }
                                dsvha.LineWidth[i] = lineWidth;

                                // Segment-specific mode draws this one slot now. Batched mode
                                // records its clip and stencil data; Fill and StencilClearColor
                                // get the same shared values for every slot.
                                if (segmentSpecificAxis)
                                {
                                    m_rd.RenderMultiSeriesDrawData(drawData, dsvha, i);
                                }
                                else
                                {
                                    dsvha.ClipRects[i] = seriesClipArea;
                                    dsvha.ClipAreas[i] = fillArea;
                                    dsvha.Fill = dsvft;
                                    dsvha.StencilClearColor = dsvbm;
                                }

                                // The stencil is disabled only on the path that enabled it.
                                if (segmentSpecificAxis && series.qqgdk != null)
                                {
                                    m_rd.DisableStencil();
                                }
                            }

                            //Highlight block series end rendering...
                            if (segmentSpecificAxis)
                            {
                                // The highlight pass runs only for per-series drawing.
                                khryk(min, max, series, axisPosition, renderMode);
                            }
                        }
                    }
                }
            }

            // Batched mode draws all prepared slots in one call, with -1 instead of a slot index.
            if (!segmentSpecificAxis)
            {
                m_rd.RenderMultiSeriesDrawData(drawData, dsvha, -1);
            }

            // Restores render state: no clip, anti-aliasing off, cull mode CounterClockwise.
            m_rd.SetClipRect(RectangleRD.Empty);
            m_rd.EnableAntiAlias(false);
            m_rd.SetRenderState<Cull>(RenderState.CullMode, Cull.CounterClockwise);
        }

        /// <summary>
        /// Computes the clip rectangle for one series, starting from clipRect. For example, suppose
        /// clipRect spans X 100..500, the Y segment starts at 200 with height 150, and the X
        /// segment spans 100..300. If both limits apply, the result is X 100..300, Y 200..350.
        /// </summary>
        private RectangleRD khrty(AxisX axis, int axisPosition, RectangleRD clipRect, YAxesLayout layout, BlockSeriesBase series, eexgc segment, int segmentCount, float segmentTop, float segmentHeight)
        {
            RectangleRD result = clipRect;

            // Limit to Y segment...
            if (series.m_eLimitYToSegment == LimitYToSegment.Clip || series.m_bLimitYToStackSegment)
            {
                // The Y limit applies only for Stacked or Segmented layouts; Layered leaves the
                // vertical extent unchanged. Its horizontal extent comes from qqfll unless the
                // border renders behind series, in which case it comes from the segment rectangle.
                if (layout == YAxesLayout.Stacked || layout == YAxesLayout.Segmented)
                {
                    RectangleRD segmentArea;
                    if (!m_viewXY.Border.m_RenderBehindSeries)
                    {
                        segmentArea = new RectangleRD(m_viewXY.qqfll.Left, segmentTop, m_viewXY.qqfll.Width, segmentHeight);
                    }
                    else
                    {
                        segmentArea = new RectangleRD(segment.acfol.X, segmentTop, segment.acfol.Width, segmentHeight);
                    }
                    segmentArea.Intersect(clipRect);
                    result = segmentArea;
                }
            }

            // Limit to X segment...
            if (axisPosition == 0 && 0 <= axis.qqgtl && axis.qqgtl < segmentCount)
            {
                // The X limit applies only for position 0 and when qqgtl is a valid index below
                // segmentCount. It intersects with the segment argument's rectangle.
                RectangleRD segmentClip = segment.acfol;
                segmentClip.Intersect(result);
                result = segmentClip;
            }
            return result;
        }

        /// <summary>
        /// Draws the digital line series bound to axis. When renderBeforeBlockSeries is true it
        /// goes through dsvhe; otherwise through m_rd, which is the only route used in this file.
        /// Geometry is updated per series, optionally in parallel. Then rectangles, colours, bounds
        /// and stencil data are drawn per series, or collected into parallel lists for one batched
        /// call.
        /// </summary>
        private void khrtz(AxisX axis, double min, double max, int axisPosition, int renderMode, bool renderBeforeBlockSeries = false)
        {
            // A null list draws nothing.
            if (m_viewXY.m_listDigitalLineSeries == null)
            {
                return;
            }

            //Check if minimum number of digital series are visible...
            int count = 0;
            for (int i = 0; i < m_viewXY.m_listDigitalLineSeries.Count; i++)
            {
                if (m_viewXY.m_listDigitalLineSeries[i].qqffl == axis)
                {
                    ++count;
                }
            }

            // No series on this axis means no state changes.
            if (count == 0) return;

            bool segmentSpecificAxis = false;

            // The target handed to lfmzb matches the route: dsvhe before block series, m_rd
            // otherwise.
            if (!m_viewXY.lfmzb<BlockSeriesBase>(min, max, renderBeforeBlockSeries ? ((IDisposable)dsvhe) : (IDisposable)m_rd, axisPosition, renderMode,
                 ExtensionsClass.xcxgv(m_viewXY.m_listDigitalLineSeries), out segmentSpecificAxis))
            {
                return;
            }

            var rightClip = axis.qqgts.acfol;

            if (axisPosition == 0)
            {
                rightClip.Intersect(axis.qqgtj);
            }
            else
            {
                rightClip.Intersect(axis.qqgtk);
            }

            var layout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
            {
                layout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }

            // Render digital series...
            if (renderBeforeBlockSeries)
            {
                // The dsvhe route calls oawln(true) where the m_rd route enables anti-aliasing;
                // oawln(false) is called before that route returns.
                dsvhe.oawln(true);
            }
            else
            {
                m_rd.EnableAntiAlias(true);
            }

            // count becomes the full list length; the parallel loop and the lists below are sized
            // by it.
            count = m_viewXY.m_listDigitalLineSeries.Count;

            // Update lines here
            if (m_viewXY.m_bUseMultithreadingForBlockSeries)
            {
                // Both loops apply the same filter: visible, assigned to both axes, with a Y axis,
                // and bound to this axis. ibbkl updates each such series for the range.
                System.Threading.Tasks.Parallel.For(0, count, eexgo.kdxmq, i =>
                {
                    var series = m_viewXY.m_listDigitalLineSeries[i];
                    if (series.m_bVisible && series.m_iAssignXAxisIndex >= 0 && series.m_iAssignYAxisIndex >= 0)
                    {
                        var sAxisY = series.qqffm;
                        if (sAxisY != null && series.qqffl != null && series.qqffl == axis)
                        {
                            series.ibbkl(min, max, axisPosition, renderMode);
                        }
                    }
                });
            }
            else
            {
                for (int i = 0; i < count; i++)
                {
                    var series = m_viewXY.m_listDigitalLineSeries[i];

                    if (series.m_bVisible && series.m_iAssignXAxisIndex >= 0 && series.m_iAssignYAxisIndex >= 0
                        && series.qqffm != null && series.qqffl != null && series.qqffl == axis)
                    {
                        series.ibbkl(min, max, axisPosition, renderMode);
                    }
                }
            }

            // Render digital series in batch
            if (!renderBeforeBlockSeries)
            {
                // Rectangle preparation is needed only on the m_rd route.
                m_rd.PrepareRenderRectangles();
            }

            // Parallel lists indexed together, one entry per drawn series. In segment-specific
            // mode they are cleared after each series, so there they hold one entry at a time.
            // clipAreas gets entries only in batched mode.
            var rectangles = new List<double[,]>(count);
            var colors = new List<Arction.RenderingDefinitions.ColorRD>(count);
            var bounds = new List<double[]>(count);
            var rectAreas = new List<RectType[]>(count);
            var clipAreas = new List<RectangleRD>(count);
            var drawDatas = new List<DrawData>(count);

            // Used only on the dsvhe route when dsvhd.fvyjy is not eexem.ovuwo. It moves the
            // per-series clip call ahead of the stencil setup instead of after it.
            bool protectAgainstTearing = renderBeforeBlockSeries && !(dsvhd.fvyjy == eexem.ovuwo);

            for (int i = 0; i < count; i++)
            {
                var series = m_viewXY.m_listDigitalLineSeries[i];

                if (series.m_bVisible && series.m_iAssignXAxisIndex >= 0 && series.m_iAssignYAxisIndex >= 0)
                {
                    var sAxisY = series.qqffm;
                    if (sAxisY != null && series.qqffl != null && series.qqffl == axis)
                    {
                        float segmentTop;
                        float segmentHeight;

                        bool isInAxisMinMax = series.njhgx(min, max);
                        // A series is drawn when qqfvh is at least 1 or when it overlaps min..max.
                        if (series.qqfvh >= 1 || isInAxisMinMax)
                        {
                            var segmentBeginEnd = axis.qqgto.olkpl[axis.qqgtl];
                            int segmentCount = axis.qqgto.olkpl.Count;

                            sAxisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                            var finalSeriesClipArea = khrty(axis, axisPosition, rightClip, layout, series, segmentBeginEnd, segmentCount,
                                segmentTop, segmentHeight);
                            // Series whose clip has no width are skipped and add nothing to the
                            // lists.
                            if (finalSeriesClipArea.Width > 0f)
                            {
                                // Segment-specific mode applies the clip now on the active route;
                                // batched mode stores it for the final call.
                                if (segmentSpecificAxis)
                                {
                                    if (renderBeforeBlockSeries)
                                    {
                                        dsvhe.oawks(finalSeriesClipArea);
                                    }
                                    else
                                    {
                                        m_rd.SetClipRect(finalSeriesClipArea);
                                    }
                                }
                                else
                                {
                                    clipAreas.Add(finalSeriesClipArea);
                                }
                                if (segmentSpecificAxis && protectAgainstTearing)
                                {
                                    dsvhe.oawks(finalSeriesClipArea);
                                }

                                DrawData tempDrawData = null;
                                // Check if stencil rendering is to be used...
                                if (series.qqgdk != null)
                                {
                                    // Stencil data comes from khsbg on the dsvhe route and from
                                    // khrud on the m_rd route.
                                    if (renderBeforeBlockSeries)
                                    {
                                        tempDrawData = khsbg(series, min, max, segmentTop, segmentHeight);
                                    }
                                    else
                                    {
                                        tempDrawData = khrud(series, min, max, segmentTop, segmentHeight);
                                    }
                                    // Render stencil...
                                    if (segmentSpecificAxis)
                                    {
                                        if (renderBeforeBlockSeries)
                                        {
                                            // Clear stencil to samples color.
                                            dsvhe.oawlq(dsvbm);

                                            // Render fill frame to stencil...
                                            dsvhe.oawjv(dsvhg);
                                            dsvhe.oawka((object)tempDrawData as eexkt);

                                            // Enable stencil test and clear block series data from stencil...
                                            dsvhe.oawjz();

                                            DrawData temp3 = tempDrawData;
                                            DrawData.DisposeAndNull(ref temp3);
                                        }
                                        else
                                        {
                                            // Clear stencil to samples color.
                                            m_rd.ClearStencil(dsvbm, 0);

                                            // Render fill frame to stencil...
                                            m_rd.DrawDataAsStencil(dsvft);

                                            // Enable stencil test and clear block series data from stencil...
                                            m_rd.ClearDataFromStencil(tempDrawData);
                                        }
                                        // In segment-specific mode the stencil data is released
                                        // here on both routes; batched mode keeps it in drawDatas
                                        // instead.
                                        DrawData.DisposeAndNull(ref tempDrawData);
                                    }
                                    else
                                    {
                                        // Save
                                        drawDatas.Add(tempDrawData);
                                    }
                                }
                                else
                                {
                                    // A null placeholder keeps drawDatas aligned with the other
                                    // lists.
                                    series.qqgdl = null;
                                    drawDatas.Add(null);
                                }

                                if (segmentSpecificAxis && !protectAgainstTearing)
                                {
                                    dsvhe.oawks(finalSeriesClipArea);
                                }

                                // The base colour is qqfef. A Blink highlight sets qqfem,
                                // increments dsuyx and uses dsuyk; any other highlight uses ujsey.
                                // Either highlight adds 2 to the width.
                                ColorRD seriesColor = series.qqfef;
                                double width = series.m_dLineWidth;
                                if (series.IsHighlighted())
                                {
                                    if (series.m_mouseHighlight == Highlight.Blink)
                                    {
                                        series.qqfem = true;
                                        dsuyx++;
                                        seriesColor = dsuyk;
                                    }
                                    else
                                        seriesColor = series.ujsey;
                                    width += 2;
                                }

                                // Add to buffered series...
                                var lineData = new double[9];
                                // Nine values per series: the range minimum, series fields, the
                                // Y-axis minimum minus the series offset (for example 0 − 5 = −5),
                                // qqfvh and the width.
                                lineData[0] = min;
                                lineData[1] = series.qqfvx;
                                lineData[2] = series.qqfvn;
                                lineData[3] = series.qqffm.m_dMinimum - series.m_dOffset;
                                lineData[4] = series.qqfvy;
                                lineData[5] = series.qqfvo;
                                lineData[6] = series.qqfuo;
                                lineData[7] = series.qqfvh;
                                lineData[8] = width;
                                // These four lists grow together with drawDatas, so an entry's
                                // index matches across them.
                                rectangles.Add(series.qqfvd);
                                bounds.Add(lineData);
                                rectAreas.Add(series.ujsez);
                                colors.Add(seriesColor);

                                // Render each series separately when the axis is segment specific...
                                if (segmentSpecificAxis)
                                {
                                    // Per-series mode draws the current entries with index i, then
                                    // resets the clip to rightClip and disables the stencil if one
                                    // was used.
                                    if (renderBeforeBlockSeries)
                                    {
                                        dsvhe.oawlu(
                                            rectangles, colors, bounds,
                                            rectAreas, clipAreas, drawDatas,
                                            dsvbm,
                                            dsvhg,
                                            ref m_viewXY.qqfky,
                                            protectAgainstTearing,
                                            i
                                            );
                                        dsvhe.oawks(rightClip);

                                        dsvhe.oawln(false);

                                        // Highlight stencil...
                                        if (series.qqgdk != null)
                                        {
                                            dsvhe.oawkb();
                                        }
                                    }
                                    else
                                    {
                                        m_rd.RenderRectangles(
                                            rectangles, colors, bounds,
                                            rectAreas, clipAreas, drawDatas, dsvbm,
                                            dsvft,
                                            ref m_viewXY.qqfky,
                                            i
                                            );

                                        // Reset clip...
                                        m_rd.SetClipRect(rightClip);
                                        m_rd.EnableAntiAlias(false);

                                        // Highlight stencil...
                                        if (series.qqgdk != null)
                                        {
                                            m_rd.DisableStencil();
                                        }
                                    }

                                    // highlight series...
                                    khryk(min, max, series, axisPosition, renderMode);

                                    // Clearing after each series means the next per-series call
                                    // sees only its own entry.
                                    rectangles.Clear();
                                    colors.Clear();
                                    bounds.Clear();
                                    rectAreas.Clear();
                                    clipAreas.Clear();
                                    drawDatas.Clear();
                                }
                            }
                        }
                    }
                }
            }

            // Batched mode draws every collected entry in one call with -1.
            if (!segmentSpecificAxis)
            {
                if (renderBeforeBlockSeries)
                {
                    dsvhe.oawlu(
                        rectangles, colors, bounds,
                        rectAreas, clipAreas, drawDatas,
                        dsvbm,
                        dsvhg,
                        ref m_viewXY.qqfky,
                        protectAgainstTearing,
                        -1
                        );
                }
                else
                {
                    m_rd.RenderRectangles(
                        rectangles, colors, bounds,
                        rectAreas, clipAreas, drawDatas, dsvbm,
                        dsvft,
                        ref m_viewXY.qqfky,
                        -1
                        );
                }
            }

            // The dsvhe route clears its clip and ends there, skipping the m_rd state restore
            // below.
            if (renderBeforeBlockSeries)
            {
                dsvhe.oawks(RectangleRD.Empty);
                dsvhe.oawln(false);
                return;
            }

            // Restore render state...
            m_rd.SetClipRect(RectangleRD.Empty);
            // Restores anti-aliasing and the cull mode that was in effect on entry to the m_rd
            // route.
            m_rd.EnableAntiAlias(false);
            m_rd.SetRenderState<Cull>(RenderState.CullMode, Cull.CounterClockwise);
        }
        /// <summary>
        /// Runs axis setup for the first axisCount X axes, so axisCount must not exceed
        /// m_listXAxes.Count. Each axis is set up once per olkpl segment with that segment's range,
        /// or once with the axis minimum and maximum when it has no segments. A valid grid segment
        /// index also recomputes qqgtj and clips to that segment's vertical band.
        /// </summary>
        private void khrua(int axisCount)
        {
            for (int i = 0; i < axisCount; i++)
            {
                AxisX axis = m_viewXY.m_listXAxes[i];
                int gridSegmentIndex = axis.m_iGridSegmentIndex;
                bool segmentSpecificAxis = false;
                // A negative or out-of-range index leaves qqgtj unchanged and sets no clip.
                if (gridSegmentIndex >= 0 && gridSegmentIndex < m_viewXY.qqflh.SegmentCount)
                {
                    axis.qqgtj = khrub(axis);
                    // For example, SegmentTops 120 and SegmentBottoms 300 give a band 180 tall,
                    // spanning qqgtj's width.
                    var baseArea = new RectangleRD((float)axis.qqgtj.Left, (float)m_viewXY.qqflh.SegmentTops[gridSegmentIndex], (float)axis.qqgtj.Width, (float)(m_viewXY.qqflh.SegmentBottoms[gridSegmentIndex] - m_viewXY.qqflh.SegmentTops[gridSegmentIndex]));
                    m_rd.SetClipRect(baseArea);
                    segmentSpecificAxis = true;
                }

                if (axis.qqgto.olkpl != null && 0 < axis.qqgto.olkpl.Count)
                {
                    for (int k = 0; k < axis.qqgto.olkpl.Count; k++)
                    {
                        axis.qqgtl = k;
                        // Passes 0 as the axis position and 1 as the render mode. qqgtl is set to
                        // k first, so code that reads it sees the current segment.
                        khrwb(axis, 0, 1, axis.qqgto.olkpl[k].acfog, axis.qqgto.olkpl[k].acfoh, i, axis.qqgto.olkpl[k]);
                    }
                }
                else
                {
                    axis.qqgtl = 0;
                    khrwb(axis, 0, 1, axis.m_dMinimum, axis.m_dMaximum, i, null);
                }
                // The clip is cleared only when this axis set one, before moving to the next axis.
                if (segmentSpecificAxis)
                {
                    m_rd.SetClipRect(RectangleRD.Empty);
                }
            }
        }
        /// <summary>
        /// Returns the view's qqfll area, grown by one pixel on every side when vafbx reports true.
        /// For example, 50,40,600×400 becomes 49,39,602×402.
        /// </summary>
        private RectangleRD khrub(AxisX axis)
        {
            var result = m_viewXY.qqfll;
            if (m_viewXY.m_tbMarginBorder.vafbx())
            {
                // Inflate...
                result.X -= 1f;
                result.Y -= 1f;
                result.Width += 2f;
                result.Height += 2f;
            }
            return result;
        }
        /// <summary>
        /// Draws annotations bound to axis that match a behind/behind-axes pair. khrtv calls it
        /// three times per segment, with renderBehindAxes/behind set to true/true, false/true and
        /// true/false. Every matching annotation is drawn through khrxz. The text items of
        /// layer-grouped ones are gathered in dsvgb and drawn in a single rotated-string batch at
        /// the end.
        /// </summary>
        private void khruc(AxisX axis, double min, double max, int axisPosition, int renderMode, RectangleRD clipRect, bool renderBehindAxes, bool behind, eexgc gridSegment = null)
        {
            // Clear BatchTextDrawItems for all...
            dsvgb.Clear();

            // Render each annotation...
            foreach (Arction.WinForms.Charting.Annotations.AnnotationXY annotation in m_viewXY.m_listAnnotations)
            {
                // The location is updated for every non-null annotation on each call, whatever its
                // axis or visibility.
                if (annotation != null)
                {
                    // Update location...
                    annotation.ylogk(m_viewXY);
                }
                if (annotation != null && annotation.m_bVisible && annotation.qqffl == axis)
                {
                    if (annotation.m_bBehind == behind)
                    {
                        // qqgyo is cleared before khrxz, so it holds only this render's items when
                        // copied into dsvgb.
                        if (annotation.m_bRenderBehindAxes == renderBehindAxes)
                        {
                            // Clear marker locations...
                            annotation.qqgyo.Clear();

                            // Render...
                            if (khrxz(min, max, axisPosition, renderMode, clipRect, annotation, gridSegment) != RectangleRD.Empty)
                            {
                                // Assign layer grouping - save render items...
                                if (annotation.m_bLayerGrouping)
                                {
                                    // Only layer-grouped annotations have their text items added
                                    // to the batch.
                                    dsvgb.AddRange(annotation.qqgyo);
                                }
                                // Add annotation to list of rendered annotations...
                                if (!dsvfs.Contains(annotation))
                                {
                                    // dsvfs keeps each rendered annotation once, even though it
                                    // may pass here for several segments and passes.
                                    dsvfs.Add(annotation);
                                }
                            }
                        }
                    }
                }
            }

            // Batch render...
            m_rd.DrawRotatedStringBatch(dsvgb, false);
        }
        #endregion // Arction.WinForms.Charting.LightningChart
    }
}

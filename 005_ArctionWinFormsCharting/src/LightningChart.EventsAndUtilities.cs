/*
 * Gathers rendering helpers and public members of the chart control: it rebuilds the lists of XY
 * annotations to draw, builds the vertex array for a Y axis line with its ticks, resolves X
 * segment bounds for a series, and finishes a 3D frame by flushing batches, text, overlays and the
 * data cursor. The event accessors update their backing delegate fields with a compare-and-swap
 * loop instead of a lock. Deployment-key handling is static, guarded by DeploymentKeyLock, and
 * bumps the counter that MultiChart reads. UpdateAllTempAnnotationLists relies on
 * ShouldAddAnnotation to filter by the sweeping state of each annotation's X axis, and
 * FinishRendering3D calls RenderDataCursor after the overlays.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Arction.Licensing;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.Annotations;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.SeriesXY;

namespace Arction.WinForms.Charting
{
    public sealed partial class LightningChart: UserControl, IChartNode, IChartNodeInt, IDisposable {
        /// <summary>
        /// Rebuilds dsvfs on every call. Visible annotations are first split into dsvfx (behind and
        /// rendering behind axes) and dsvfz (all other visible ones), then both are filtered
        /// through ShouldAddAnnotation. As a result, dsvfs holds the passing dsvfx entries ahead of
        /// the passing dsvfz entries.
        /// </summary>
        private void UpdateAllTempAnnotationLists()
        {
            // Clearing all three lists first drops annotations removed or hidden since the last
            // call; without it stale entries would stay.
            dsvfs.Clear();
            dsvfx.Clear();
            dsvfz.Clear();

            if (m_viewXY.m_listAnnotations != null) {
                foreach (var annot in m_viewXY.m_listAnnotations ?? new List<AnnotationXY>()) {
                    // Axes are resolved from the stored indices before the visibility test, so
                    // hidden annotations also get an axis whenever their reference is null.
                    if (annot.m_axisX == null)
                        annot.AssignAxisX(annot.m_iAssignXAxisIndex);
                    if (annot.m_axisY == null)
                        annot.AssignAxisY(annot.m_iAssignYAxisIndex);

                    if (!annot.m_bVisible)
                        continue;

                    // Both flags must be true to go into dsvfx; an annotation that is behind but
                    // not rendering behind axes goes to dsvfz.
                    if (annot.m_bBehind && annot.m_bRenderBehindAxes)
                        dsvfx.Add(annot);
                    else
                        dsvfz.Add(annot);
                }
            }

            foreach (var annot in dsvfx ?? new List<AnnotationXY>())
                if (ShouldAddAnnotation(annot))
                    dsvfs.Add(annot);

            foreach (var annot in dsvfz ?? new List<AnnotationXY>())
                if (ShouldAddAnnotation(annot))
                    dsvfs.Add(annot);
        }

        /// <summary>
        /// Returns true as soon as the annotation applies to some area. On a sweeping X axis it is
        /// tested against each segment in the scroll-max list with first argument 0, and only in
        /// area 2 against the scroll-start list with first argument 1. Without an X axis, or with
        /// another scroll mode, a single call with -1, -1 and null decides. False means no test
        /// succeeded, which includes empty segment lists.
        /// </summary>
        private bool ShouldAddAnnotation(AnnotationXY annot)
        {
            if (annot.m_axisX != null && annot.m_axisX.m_enumScrollMode == XAxisScrollMode.Sweeping) {
                var axisX = annot.m_axisX;
                var length = axisX.m_dMaximum - axisX.m_dMinimum;
                // Gap width in axis units: minimum 0, maximum 100 and a 10 percent gap give length
                // 100 and sweepingGapStart 10.
                var sweepingGapStart = axisX.m_dSweepingGapPercents*length/100;

                var area = 1; //First one, scrollposition
                // With those numbers a scroll position above 90 lies in the gap before the
                // maximum, so area becomes 2; at 90 or below it stays 1.
                if (axisX.m_dScrollPos > axisX.m_dMaximum - sweepingGapStart)
                    area = 2; //Second, scrolling end

                for (var i = 0; i < axisX.m_seriesCache.m_sweepSeriesScrollMax.Count; i++) {
                    var xsegment = axisX.m_seriesCache.m_sweepSeriesScrollMax[i];
                    if (annot.ApplyToAreaObject(0, area, xsegment))
                        return true;
                }

                // The 1 < area condition lets this loop run only in area 2, so scroll-start
                // segments are never tested in area 1.
                for (var i = 0; 1 < area && i < axisX.m_seriesCache.m_sweepSeriesScrollStart.Count; i++) {
                    var xsegment = axisX.m_seriesCache.m_sweepSeriesScrollStart[i];
                    if (annot.ApplyToAreaObject(1, area, xsegment))
                        return true;
                }
            }
            else {
                if (annot.ApplyToAreaObject(-1, -1, null))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Builds line-list vertices at x = left: two for the vertical axis line, two per major
        /// tick centred on left, and two per minor tick. segmentTop and segmentHeight come from the
        /// axis and are handed back to the caller. hashes gets one int per vertex when custom ticks
        /// are enabled, filled from the back colour or from the custom tick values; otherwise it
        /// holds a single back-colour entry.
        /// </summary>
        private PointFloat[] RenderAxisY(XgridSegment xsegger, AxisY axisy, int left, out float segmentTop, out float segmentHeight, out int[] hashes)
        {
            axisy.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
            var color = xsegger.m_colorBack.ToArgb();

            hashes = null;

            double[] ticks = null;
            bool[] majors = null;
            double[] customMajorTicks = null;
            int[] hashesCustom = null;
            double dTickSize = 0;

            // Custom ticks bring their own per-tick values in hashesCustom; automatic ticks are
            // generated to fit segmentHeight, and the strings they return are not used here.
            if (axisy.m_bCustomTicksEnabled) {
                ticks = axisy.GenerateCustomTicks(ref majors, ref customMajorTicks, ref hashesCustom, false, true, ref dTickSize);
            }
            else {
                var str = "";
                var strFormat = "";
                var strUnit = "";

                ticks = axisy.GenerateTicks(segmentHeight, ref str, ref strFormat, ref strUnit, dsvcm);
            }

            // Minor ticks are added only for automatic ticks, only when m_minorTicks exists, and
            // only if the minor grid or the minor tick style is visible.
            var withMinor = (axisy.m_minorGrid != null && axisy.m_minorGrid.m_bVisible || axisy.m_minorTickStyle != null && axisy.m_minorTickStyle.m_bVisible) && !axisy.m_bCustomTicksEnabled && axisy.m_minorTicks != null;
            PointFloat[] pos = null;
            var closed = false;


            var i = 0;
            if (ticks != null && ticks.Length != 0) {
                // 2 vertexes per tick and also vertical line
                pos = new PointFloat[ticks.Length * 2 + 2 + (axisy.m_minorTicks != null ? axisy.m_minorTicks.Length : 0)];
                var halfLength = axisy.m_majorTickStyle.m_iLineLength / 2;
                // Integer division turns a tick length of 1 into 0; the floor of 1 keeps major
                // ticks at least two pixels wide.
                if (halfLength < 1) halfLength = 1;

                if (axisy.m_bCustomTicksEnabled) {
                    hashes = new int[pos.Length];
                }
                else hashes = new int[] {color};

                // Draw vertical line
                if (axisy.m_bCustomTicksEnabled) hashes[i] = color;
                // The axis line takes vertices 0 and 1, which is why the values for tick n go to
                // hashes[2 + n*2] and hashes[2 + n*2 + 1].
                pos[i].X = left;
                pos[i++].Y = segmentTop;

                if (axisy.m_bCustomTicksEnabled) hashes[i] = color;
                pos[i].X = left;
                pos[i++].Y = segmentTop + segmentHeight;

                closed = true;

                // Draw one tick per major grid
                for (var n = 0; n < ticks.Length; n++) {
                    pos[i].X = left - halfLength;
                    // The tick Y is rounded to a whole pixel, and the second vertex copies it so
                    // the tick stays horizontal.
                    pos[i].Y = MathRoutines.RoundToInt(axisy.Value2Pixel(ticks[n], segmentTop, segmentHeight));
                    i++;

                    pos[i].X = left + halfLength;
                    pos[i].Y = pos[i - 1].Y;
                    i++;

                    if (axisy.m_bCustomTicksEnabled) {
                        // Custom values are copied only when hashesCustom has exactly two entries
                        // per tick; otherwise those slots keep the 0 they got at allocation.
                        if (null != hashesCustom && ticks.Length * 2 == hashesCustom.Length) {
                            hashes[2 + n * 2] = hashesCustom[n * 2];
                            hashes[2 + n * 2 + 1] = hashesCustom[n * 2 + 1];
                        }
                    }
                }
            }
            else {
                // Without major ticks, only the axis line and any minor tick points are allocated.
                pos = new PointFloat[2 + (axisy.m_minorTicks != null ? axisy.m_minorTicks.Length : 0)];

                if (axisy.m_bCustomTicksEnabled) {
                    hashes = new int[pos.Length];
                }
                else hashes = new int[] {color};
            }


            if (withMinor) {
                // Draw vertical line
                if (!closed) {
                    if (axisy.m_bCustomTicksEnabled) hashes[i] = color;
                    pos[i].X = left;
                    pos[i++].Y = segmentTop;

                    if (axisy.m_bCustomTicksEnabled) hashes[i] = color;
                    pos[i].X = left;
                    pos[i++].Y = segmentTop + segmentHeight;

                    closed = true;
                }

                // Minor ticks extend half the minor tick line length to each side. Their Y values
                // are read from m_minorTicks and used as pixel positions without conversion.
                var left1 = left - axisy.m_minorTickStyle.m_iLineLength / 2;
                var left2 = left + axisy.m_minorTickStyle.m_iLineLength / 2;

                // m_minorTicks holds two points per minor tick, so the loop runs over half its
                // length.
                for (var n = 0; n < axisy.m_minorTicks.Length / 2; n++) {
                    pos[i].X = left1;
                    pos[i].Y = axisy.m_minorTicks[n * 2].Y;
                    if (axisy.m_bCustomTicksEnabled) {
                        hashes[2 + i] = color;
                    }
                    i++;
                    pos[i].X = left2;
                    pos[i].Y = axisy.m_minorTicks[n * 2 + 1].Y;

                    if (axisy.m_bCustomTicksEnabled) {
                        hashes[2 + i] = color;
                    }
                    i++;
                }
            }

            //Vertical line
            if (!closed) {
                // Reached when neither branch wrote the axis line, so an axis with no ticks still
                // gets its vertical line.
                if (axisy.m_bCustomTicksEnabled) hashes[i] = color;
                pos[i].X = left;
                pos[i++].Y = segmentTop;

                if (axisy.m_bCustomTicksEnabled) hashes[i] = color;
                pos[i].X = left;
                pos[i++].Y = segmentTop + segmentHeight;

                closed = true;
            }

            return pos;
        }

        /// <summary>
        /// Resolves the series' X axis and the segment's pixel bounds. On a logarithmic scale, val1
        /// and val2 are converted into log axis values. Segment 0 reads the first-area offset, and
        /// any other index reads the extent offset; that offset's buffered minimum is returned.
        /// </summary>
        internal static void RenderSegmentXLine(SeriesBaseXY serie, double val1, double val2, int segmentIndex, ref int iLeft, ref float left, ref float right, out AxisX axisx, ref double xAxisMinForLogAxis, ref double xAxisMaxForLogAxis, out double xAxisMinInclBuffer)
        {
            axisx = serie.m_axisX;

            if (axisx.m_scaleType == ScaleType.Logarithmic) {
                xAxisMinForLogAxis = axisx.Value2LogarithmicAxisValue(val1);
                xAxisMaxForLogAxis = axisx.Value2LogarithmicAxisValue(val2);
            }


            HorizontalAxisOffset axisOffset;
            if (segmentIndex == 0)
                axisOffset = axisx.m_seriesCache.m_xAxisOffsetFirstArea;
            else
                axisOffset = axisx.m_seriesCache.m_xAxisOffsetExtent;


            if (axisx.m_xSegmentLayout != null) {
                left = (int)axisx.m_xSegmentLayout.ScreenRectangle.Left;
                // Example: layout left edge 50 and right edge 400. An incoming right of 420
                // becomes 400.5, truncated to 400, so iLeft is 350. An incoming right of 300 stays
                // 300, so iLeft is 250.
                right = (int)(right < axisx.m_xSegmentLayout.ScreenRectangle.Right ? right : axisx.m_xSegmentLayout.ScreenRectangle.Right + 0.5f);
                iLeft = (int)(right - left);
            }

            xAxisMinInclBuffer = axisOffset.m_dAxisMinIncludingBuffer;
        }

        internal float UsableHeight {
            // Computed on every read, so it reflects later changes to dsuza, dsvge and dsvgg.
            get { return dsuza - dsvge - dsvgg; }
        }

        internal float UsableWidth {
            get { return dsuyz - dsvgf - dsvgh; }
        }

        /// <summary>
        /// With updateIfInvisible, the cursor maximums are raised to the minimums before the cursor
        /// is checked, so the limits are corrected even when the cursor is null or not renderable.
        /// A renderable cursor is then relocated, drawn and updated, in that order.
        /// </summary>
        private void RenderDataCursor(Arction.WinForms.Charting.DataCursor.DataCursor theDataCursor, PointFloat cursorSplitValues, bool updateIfInvisible = false)
        {
            if (updateIfInvisible) {
                //Make sure the maximums are not below the minimums:
                if (m_viewXY.m_cursorMaxX < m_viewXY.m_cursorMinX)
                    m_viewXY.m_cursorMaxX = m_viewXY.m_cursorMinX;

                if (m_viewXY.m_cursorMaxY < m_viewXY.m_cursorMinY)
                    m_viewXY.m_cursorMaxY = m_viewXY.m_cursorMinY;
            }

            if (theDataCursor == null)
                return;

            if (!theDataCursor.IsCursorRenderable())
                return;

            theDataCursor.CorrectCursorLocation(theDataCursor.m_cursorType);
            theDataCursor.DrawCursor(m_rd, cursorSplitValues);
            theDataCursor.UpdateAfterCursorPos(m_rd);
        }

        public System.Drawing.Size GetLastOutputStreamSize()
        {
            // Converts the stored size into a System.Drawing.Size.
            return m_lastOutputStreamSize.ToPlatSize();
        }

        public PixelFormat GetLastOutputStreamFormat()
        {
            return m_lastOutputStreamFormat;
        }

        /// <summary>
        /// version comes from ChartTools, the bug-fix value is discarded, and revision is always
        /// empty.
        /// </summary>
        public void GetVersion(out string version, out string revision)
        {
            string bugFix;
            ChartTools.GetVersion(this, out bugFix, out version);
            revision = "";
        }

        /// <summary>
        /// Static, so one subscription list is shared by every chart instance.
        /// </summary>
        public static event TotalChartCountChangedEventHandler TotalChartCountChanged;

        /// <summary>
        /// Occurs right after the chart has been rendered.
        /// </summary>
        [Category("Chart")]
        [Description("Occurs right after the chart has been rendered.")]
        public event AfterRenderingEventHandler AfterRendering {
            // Reads the current delegate, builds the combined one, and stores it with
            // CompareExchange only if the field is unchanged. If another thread changed the field
            // in between, the loop retries with the new value, so concurrent subscriptions are not
            // lost.
            add {
                AfterRenderingEventHandler sendDataPoints2 = dsveu;
                AfterRenderingEventHandler sendDataPoints3;
                do {
                    sendDataPoints3 = sendDataPoints2;
                    AfterRenderingEventHandler sendData4 = (AfterRenderingEventHandler) Delegate.Combine(sendDataPoints3, value);
                    sendDataPoints2 = System.Threading.Interlocked.CompareExchange(ref dsveu, sendData4, sendDataPoints3);
                } while (sendDataPoints2 != sendDataPoints3);
            }
            // Same retry loop as add, with Delegate.Remove.
            remove {
                AfterRenderingEventHandler sendDataPoints2 = dsveu;
                AfterRenderingEventHandler sendDataPoints3;
                do {
                    sendDataPoints3 = sendDataPoints2;
                    AfterRenderingEventHandler sendData4 = (AfterRenderingEventHandler) Delegate.Remove(sendDataPoints3, value);
                    sendDataPoints2 = System.Threading.Interlocked.CompareExchange(ref dsveu, sendData4, sendDataPoints3);
                } while (sendDataPoints2 != sendDataPoints3);
            }
        }

        /// <summary>
        /// Occurs just before the chart is going to get rendered. This is the place where you can create custom graphics objects etc.
        /// </summary>
        [Category("Chart")]
        [Description("Occurs just before the chart is going to get rendered. This is the place where you can create custom graphics objects etc.")]
        public event BeforeRenderingEventHandler BeforeRendering {
            // Same compare-and-swap subscription as AfterRendering, on dsvev.
            add {
                BeforeRenderingEventHandler sendDataPoints2 = dsvev;
                BeforeRenderingEventHandler sendDataPoints3;
                do {
                    sendDataPoints3 = sendDataPoints2;
                    BeforeRenderingEventHandler sendData4 = (BeforeRenderingEventHandler) Delegate.Combine(sendDataPoints3, value);
                    sendDataPoints2 = System.Threading.Interlocked.CompareExchange(ref dsvev, sendData4, sendDataPoints3);
                } while (sendDataPoints2 != sendDataPoints3);
            }
            remove {
                BeforeRenderingEventHandler sendDataPoints2 = dsvev;
                BeforeRenderingEventHandler sendDataPoints3;
                do {
                    sendDataPoints3 = sendDataPoints2;
                    BeforeRenderingEventHandler sendData4 = (BeforeRenderingEventHandler) Delegate.Remove(sendDataPoints3, value);
                    sendDataPoints2 = System.Threading.Interlocked.CompareExchange(ref dsvev, sendData4, sendDataPoints3);
                } while (sendDataPoints2 != sendDataPoints3);
            }
        }

        /// <summary>
        /// Occurs right after the chart has been captured.
        /// </summary>
        [Category("Chart")]
        [Description("Occurs right after the chart has been captured.")]
        public event CaptureEventHandler Captured {
            // Same compare-and-swap subscription as AfterRendering, on dsvew.
            add {
                CaptureEventHandler sendDataPoints2 = dsvew;
                CaptureEventHandler sendDataPoints3;
                do {
                    sendDataPoints3 = sendDataPoints2;
                    CaptureEventHandler sendData4 = (CaptureEventHandler) Delegate.Combine(sendDataPoints3, value);
                    sendDataPoints2 = System.Threading.Interlocked.CompareExchange(ref dsvew, sendData4, sendDataPoints3);
                } while (sendDataPoints2 != sendDataPoints3);
            }
            remove {
                CaptureEventHandler sendDataPoints2 = dsvew;
                CaptureEventHandler sendDataPoints3;
                do {
                    sendDataPoints3 = sendDataPoints2;
                    CaptureEventHandler sendData4 = (CaptureEventHandler) Delegate.Remove(sendDataPoints3, value);
                    sendDataPoints2 = System.Threading.Interlocked.CompareExchange(ref dsvew, sendData4, sendDataPoints3);
                } while (sendDataPoints2 != sendDataPoints3);
            }
        }

        /// <summary>
        /// A null or empty key skips validation and is stored as given. A non-empty key that
        /// LicenseChecker rejects throws ArgumentException before any state changes. Under the
        /// lock, dsvcw rises only when the key differs, but HasDeploymentKeyChanged is set even for
        /// the same key.
        /// </summary>
        public static void SetDeploymentKey(string deploymentKey)
        {
            if (!string.IsNullOrEmpty(deploymentKey))
            {
                if (!LicenseChecker.IsDeployable(deploymentKey))
                {
                    throw new ArgumentException("Provided DeploymentKey is not deployable.");
                }
            }

            lock (DeploymentKeyLock)
            {
                if (DeploymentKey != deploymentKey)
                {
                    System.Threading.Interlocked.Increment(ref dsvcw);
                }
                DeploymentKey = deploymentKey;
                HasDeploymentKeyChanged = true;
            }
        }

        internal static bool MultiChart()
        {
            // True once dsvcw is positive, which SetDeploymentKey causes whenever it stores a key
            // different from the previous one.
            return dsvcw > 0;
        }

        internal int GetLicenseStatus()
        {
            // Reports 0 while dsvdg is null, otherwise its Status.
            if (dsvdg == null)
            {
                return 0;
            }
            return dsvdg.Status;
        }

        internal string GetSenderTexts()
        {
            // Concatenates the title texts of dsvab, dsvac, dsvad, dsvae and dsvan in that order,
            // skipping nulls and adding no separators; the result is empty if all are null.
            var test = ""; 

            if (dsvab != null)
                test += dsvab.Title.m_strText.ToString();
            if (dsvac != null)
                test += dsvac.Title.m_strText.ToString();
            if (dsvad != null)
                test += dsvad.Title.m_strText.ToString();
            if (dsvae != null)
                test += dsvae.Title.m_strText.ToString();
            if (dsvan != null)
                test += dsvan.Title.m_strText.ToString();

            return test;
        }

        /// <summary>
        /// Sets font-based autoscaling, back colour, name and default size between SuspendLayout
        /// and ResumeLayout(false), so layout is not redone after each property.
        /// </summary>
        private void
            InitializeComponent()
        {
            SuspendLayout();

            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;

            BackColor = System.Drawing.SystemColors.Control;
            Name = "AnyChart";
            Size = new System.Drawing.Size(338, 237);

            ResumeLayout(false);
        }

        /// <summary>
        /// The order matters: text is prepared and batches flushed, rotated text is drawn under the
        /// dsvey clip, dsvfa is cleared, the clip is reset before the overlay area and the feature
        /// overlay, and the data cursor comes last.
        /// </summary>
        private void FinishRendering3D()
        {
            m_view3D.PrepareTextRendering();
            m_view3D.FlushBatches();
            m_rd.SetClipRect(dsvey);
            if (dsvfa != null) {
                m_rd.DrawRotatedStringBatch(dsvfa, false);
            }
            // dsvfa is drawn only when non-null, while dsvfb is drawn unconditionally.
            m_rd.DrawRotatedStringBatch(dsvfb, false);
            ExtensionsClass.SafeClear(dsvfa);
            m_view3D.FlushBatches();
            // The clip is reset before the overlays so they are not cut to dsvey.
            m_rd.SetClipRect(RectangleRD.Empty);
            RenderOverlayArea(dsvez);
            m_view3D.FlushBatches();
            if (_featureNumbers[3] > 0) {
                RenderFeatureOverlay(dsvfc);
            }
            // The cursor needs a valid device, an XY view and dsves set; passing true also
            // normalises the cursor limits.
            if (m_rd != null && m_rd.IsValidDevice() && m_viewXY != null && dsves) {
                var cursorPoint = new PointFloat((float)dsvax.X, (float)dsvax.Y);
                RenderDataCursor(m_view3D.m_dataCursor, cursorPoint, true);
            }
        }
    }
}

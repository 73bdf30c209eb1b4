/*
 * Builds and releases the per-pass render objects of a chart annotation: the filled shape, border,
 * shadow, arrow line and tips, callout tip, text placement and interaction handles.
 * CalculateLocationBox drives a rebuild of one pass. DetermineArrowAndBorder decides which parts
 * exist, CalculateRenderBoxGeometry gives the anchor target, box location and size, and
 * CreateDrawData turns these into objects through CalculateBoxCorners and a shape builder chosen
 * by the style. Each pass index keeps its own fields with suffix 0 or 1, while arrow objects are
 * built into shared fields and then copied into the pass slot. m_bDrawDataFreed holds a per-pass
 * stale flag: CreateDrawData clears it and the free methods set it.
 */
namespace Arction.Wpf.ChartingMVVM.Annotations
{
    using Arction.RenderingDefinitions;
    using Arction.RenderingEngine;
    using Arction.Wpf.ChartingMVVM.Views;
    using System;

    //***************************************************************************************************/

    public abstract partial class AnnotationBase : DraggableObject, IDDContainer
    {
        /***********************************************************************************************/
        /// <summary>
        /// Frees the draw data of one rendering pass.
        /// </summary>
        /// <param name="index">0: pass 1 draw data, 1: pass 2 draw data</param>
        /// <param name="bD3D11DrawDataFreed"></param>
        internal void FreeDrawDataObjects(int index, bool bD3D11DrawDataFreed)
        {
            // Index 0 selects the pass-0 fields, and any other value falls to the pass-1 branch.
            // Nothing at all happens unless bD3D11DrawDataFreed is true.
            if (index == 0)
            {
                if (bD3D11DrawDataFreed)
                {
                    // The interaction handles are an array, so they go through DrawData.Dispose,
                    // while single objects go through SafeDispose. Disposal has to come before the
                    // fields are nulled below, because the references are gone afterwards.
                    Arction.RenderingEngine.DrawData.Dispose(this.m_rdInteractionHandles0);
                    ExtensionsClass.SafeDispose(this.m_rdFill0);
                    ExtensionsClass.SafeDispose(this.m_rdShadow0);
                    ExtensionsClass.SafeDispose(this.m_rdArrowLine0);
                    ExtensionsClass.SafeDispose(this.m_rdArrowBeginTip0);
                    ExtensionsClass.SafeDispose(this.m_rdArrowEndTip0);
                    ExtensionsClass.SafeDispose(this.m_rdBorder0);
                    ExtensionsClass.SafeDispose(this.m_rdRoundedCorners0);
                    ExtensionsClass.SafeDispose(this.m_rdDragHandle0);
                    ExtensionsClass.SafeDispose(this.m_rdResizeHandle0);
                    ExtensionsClass.SafeDispose(this.m_rdRotateHandle0);

                    // Flags pass 0 as stale, so the next CreateDrawData for this pass rebuilds it.
                    if (this.m_bDrawDataFreed != null) { this.m_bDrawDataFreed[0] = true; }
                    else { this.m_bDrawDataFreed = new bool[2]; }

                    this.m_rdFill0 = null;
                    this.m_rdShadow0 = null;
                    this.m_rdArrowLine0 = null;
                    // Clearing pass 0 also drops the shared arrow references that CreateDrawData
                    // builds into and copies into each pass slot, so the next arrow build starts
                    // from null. The pass-1 branch leaves these shared fields alone.
                    this.m_rdArrowLine = null;
                    this.m_rdArrowBeginTip0 = null;
                    this.m_rdArrowBeginTip = null;
                    this.m_rdArrowEndTip0 = null;
                    this.m_rdArrowEndTip = null;
                    this.m_rdBorder0 = null;
                    this.m_rdRoundedCorners0 = null;
                    this.m_rdInteractionHandles0 = null;
                    this.m_rdDragHandle0 = null;
                    this.m_rdResizeHandle0 = null;
                    this.m_rdRotateHandle0 = null;
                }
            }
            else
            {
                // Same steps as the pass-0 branch, on the fields with suffix 1 and on entry 1 of
                // m_bDrawDataFreed.
                if (bD3D11DrawDataFreed)
                {
                    Arction.RenderingEngine.DrawData.Dispose(this.m_rdInteractionHandles1);
                    ExtensionsClass.SafeDispose(this.m_rdFill1);
                    ExtensionsClass.SafeDispose(this.m_rdShadow1);
                    ExtensionsClass.SafeDispose(this.m_rdArrowLine1);
                    ExtensionsClass.SafeDispose(this.m_rdArrowBeginTip1);
                    ExtensionsClass.SafeDispose(this.m_rdArrowEndTip1);
                    ExtensionsClass.SafeDispose(this.m_rdBorder1);
                    ExtensionsClass.SafeDispose(this.m_rdRoundedCorners1);
                    ExtensionsClass.SafeDispose(this.m_rdDragHandle1);
                    ExtensionsClass.SafeDispose(this.m_rdResizeHandle1);
                    ExtensionsClass.SafeDispose(this.m_rdRotateHandle1);

                    if (this.m_bDrawDataFreed != null) { this.m_bDrawDataFreed[1] = true; }
                    else { this.m_bDrawDataFreed = new bool[2]; }

                    this.m_rdFill1 = null;
                    this.m_rdShadow1 = null;
                    this.m_rdArrowLine1 = null;
                    this.m_rdArrowBeginTip1 = null;
                    this.m_rdArrowEndTip1 = null;
                    this.m_rdBorder1 = null;
                    this.m_rdRoundedCorners1 = null;
                    this.m_rdInteractionHandles1 = null;
                    this.m_rdDragHandle1 = null;
                    this.m_rdResizeHandle1 = null;
                    this.m_rdRotateHandle1 = null;
                }
            }
        }

        /// <summary>
        /// The interface route always passes the Logic reason, which only marks the data dirty and
        /// keeps every render object alive.
        /// </summary>
        void IDDContainer.FreeDrawData()
        {
            FreeDrawData(FreeDrawDataObjectsReason.Logic);
        }

        /// <summary>
        /// Virtual so derived annotations can extend the release. The default reason is Logic, the
        /// non-releasing path.
        /// </summary>
        internal virtual void FreeDrawData(FreeDrawDataObjectsReason freeReason = FreeDrawDataObjectsReason.Logic)
        {
            // Only series destruction, D3D11 destruction and threshold go on to release the
            // objects. Every other reason just
            // marks the draw data dirty and flags pass 0, so the next render recalculates from the
            // existing objects.
            if (freeReason != FreeDrawDataObjectsReason.SeriesDestruction && freeReason != FreeDrawDataObjectsReason.D3D11Destruction && freeReason != FreeDrawDataObjectsReason.Threshold)
            {
                m_bDrawDataDirty = true;

                // Only entry 0 is flagged here, and pass 1 keeps its current state. The null check
                // is needed because the flag array may not exist yet.
                if (this.m_bDrawDataFreed != null) { this.m_bDrawDataFreed[0] = true; }
                // An axis range change also clears the cached text box size, so the old measured
                // size is not carried into the next layout.
                if (freeReason == FreeDrawDataObjectsReason.AxisRange)
                {
                    this.m_rectTextSize = RectangleRD.Empty;
                }

                return;
            }

            // The releasing path always drops the cached text size and the shared arrow objects
            // before the per-pass objects.
            this.m_rectTextSize = RectangleRD.Empty;

            FreeArrowDrawData();

            // Reaching this line means the reason is one of the three release reasons. The flag is
            // therefore true, and both pass calls below dispose and null their objects.
            bool bFreeDirectXContent = (freeReason == FreeDrawDataObjectsReason.SeriesDestruction) || (freeReason == FreeDrawDataObjectsReason.D3D11Destruction) || (freeReason == FreeDrawDataObjectsReason.Threshold);
            this.FreeDrawDataObjects(0, bFreeDirectXContent);
            this.FreeDrawDataObjects(1, bFreeDirectXContent);

            // The fill and border-fill objects keep their own cached render data. They are told to
            // invalidate it rather than being disposed.
            this.InvalidateFillDrawData();
        }
        /***********************************************************************************************/
        internal void InvalidateFillDrawData()
        {
            // Either fill object may be null, and each one present is asked to drop its cached
            // data.
            if (m_fill != null)
            {
                m_fill.InvalidateDrawDataObjects();
            }

            if (m_fillBorder != null)
            {
                m_fillBorder.InvalidateDrawDataObjects();
            }
        }
        /***********************************************************************************************/
        internal virtual void FreeSpecialData(bool indexZero)
        {
            // With indexZero true, both pass entries are marked freed and the annotation dirty.
            // Either way, the text, text background and text shadow references of both passes are
            // set to null here without being disposed.
            if (indexZero)
            {
                this.m_bDrawDataFreed[0] = true;
                this.m_bDrawDataFreed[1] = true;
                this.m_bDrawDataDirty = true;
            }
            this.m_rdTextBackground0 = null;
            this.m_rdTextBackground1 = null;
            this.m_rdText0 = null;
            this.m_rdText1 = null;
            this.m_rdTextShadow0 = null;
            this.m_rdTextShadow1 = null;
        }

        /***********************************************************************************************/
        internal bool IsTargetView(ViewBase owner)
        {
            // An annotation already bound to one view throws when asked about a different non-null
            // view, rather than returning false.
            if (m_ownerView != null && owner != null && m_ownerView != owner) { throw new ChartException(this, MessageType.InvalidOwnerViewForItem, "FindTargetView, owner was already given", true); }
            // True only when the owner view is set, equals the given view and the chart passes
            // MatchesState. A null on either side gives false without throwing.
            return (m_ownerView != null && owner != null && m_ownerView == owner && ExtensionsClass.MatchesState(m_chart, false));
        }

        /// <summary>
        /// Covers the seven styles whose outline carries an arrow line or a callout tip. Callout
        /// and RoundedCallout are included here but not in HasArrow.
        /// </summary>
        internal bool IsStyleDependentOnLineWidth() { return (m_style == AnnotationStyle.Arrow || m_style == AnnotationStyle.Callout || m_style == AnnotationStyle.EllipseArrow || m_style == AnnotationStyle.RectangleArrow || m_style == AnnotationStyle.RoundedRectangleArrow || m_style == AnnotationStyle.RoundedCallout || m_style == AnnotationStyle.TriangleArrow); }

        internal void PreCalculateRowsAndWidth(bool bAllowUseOfD3D11 = false)
        {
            // The font is read before the renderer check, so m_textStyle must be non-null even
            // when the method returns early.
            SharedFont font = this.m_textStyle.SharedFontObject;

            // && binds tighter than ||, so this returns when there is no chart, or when the
            // renderer picked by bAllowUseOfD3D11 is null (m_rd11 when true, m_rd when false).
            if (m_chart == null || (bAllowUseOfD3D11 && m_chart.m_rd11 == null || !bAllowUseOfD3D11 && m_chart.m_rd == null)) return;

            // alloc starts as the previous row count and is replaced only when there is text. With
            // empty text, the row strings become null and m_iRowCount 0, while alloc keeps the old
            // count.
            int alloc = m_iRowCount;
            m_sRowStrings = null;
            m_iRowCount = 0;
            if (m_strText != null && m_strText.Length > 0)
            {
                // "\r\n" is listed before "\r" and "\n", so a CRLF pair counts as one break
                // instead of leaving an empty row. StringSplitOptions.None keeps real empty rows,
                // so "A\n\nB" gives three rows.
                m_sRowStrings = m_strText.Split(new string[] { Environment.NewLine, "\r\n", "\n", "\r", }, StringSplitOptions.None);
                m_iRowCount = alloc = m_sRowStrings.Length;
            }
            // Row height depends only on the font and the chart's measure function, not on the row
            // texts.
            m_fRowHeight = TextMeasurement.GetRowHeight(font, m_chart.MeasureText);

            // A single row's width is first seeded from the current text width. The measuring
            // block below replaces it whenever there is text.
            if (alloc == 1)
            {
                m_fRowWidths = new float[] { m_rectTextSize.Width };
            }

            // Measuring is entered when there is at least one row or the cached size is not
            // positive. The inner check still requires non-empty text before anything is measured.
            if (alloc >= 1 || m_rectTextSize.Height <= 0 || m_rectTextSize.Width <= 0)
            {
                RectangleRD size;

                if (m_strText != null && m_strText.Length > 0)
                {
                    // Resets the whole rectangle, so the width computed below is the maximum over
                    // the rows, starting from 0.
                    m_rectTextSize = default(RectangleRD);
                    m_fRowWidths = new float[alloc];

                    for (int i = 0; i < alloc; i++)
                    {
                        string row = this.m_sRowStrings[i];
                        // Blank or whitespace rows get width 0 without a measure call, but they
                        // still count toward the height.
                        if (string.IsNullOrWhiteSpace(row)) { m_fRowWidths[i] = 0; continue; }
                        size = m_chart.MeasureText(row, font);
                        m_fRowWidths[i] = size.Width;
                        // Example: rows "AB" and "ABCD" measuring 14 and 28 give row widths {14,
                        // 28} and a text width of 28.
                        m_rectTextSize.Width = Math.Max(m_rectTextSize.Width, size.Width);
                    }
                }
            }

            // Height is one row height per row, so a row height of 12 with 3 rows gives 36. With
            // empty text, this uses the kept alloc.
            m_rectTextSize.Height = m_fRowHeight * alloc;
        }
        /***********************************************************************************************/
        /// <summary>
        /// Calculates DrawDatas for rendering on equivalent passes.
        /// </summary>
        internal void CalculateLocationBox(double valueX, double valueY, int passIndex)
        {
            // Without a chart or its renderer nothing is built, and the pass keeps its previous
            // objects.
            if (m_chart == null || m_chart.m_rd == null) { return; }

            bool bHasArrow, bHasBorder;
            // The order matters: arrow and border flags first, then geometry, then CreateDrawData,
            // which needs both results.
            this.DetermineArrowAndBorder(out bHasArrow, out bHasBorder, valueX, valueY, passIndex);

            PointFloat renderBoxRect; //the location box's end point (which part of box reveals the value -> The Anchor)
            PointFloat renderBoxCenter; //the final drawing location of box
            SizeFloat renderBoxSize, renderBoxSizeOutline;
            this.CalculateRenderBoxGeometry(valueX, valueY, passIndex, out renderBoxRect, out renderBoxCenter, out renderBoxSize, out renderBoxSizeOutline, false);

            this.CreateDrawData(passIndex, bHasArrow, bHasBorder, renderBoxRect,
                          renderBoxCenter,
                          renderBoxSize, renderBoxSizeOutline);
        }

        /***********************************************************************************************/
        internal void CreateDrawData(int passIndex, bool bHasArrow, bool bHasBorder,
                            PointFloat renderBoxRect, //the location box's end point (which part of box reveals the value -> The Anchor)
                            PointFloat renderBoxCenter, //the final drawing location of box
                            SizeFloat renderBoxSize, SizeFloat renderBoxSizeOutline)
        {
            // The adjusted anchor restarts from the plain anchor on every call. Only the callout
            // branch below moves it.
            this.m_pnAnchorAdjusted.X = (float)this.m_pnAnchor.m_dX;
            this.m_pnAnchorAdjusted.Y = (float)this.m_pnAnchor.m_dY;

            if (bHasArrow)
            {
                // A zero tip scale is replaced by the square root of the end aspect ratio and kept
                // in the field. For example, a ratio of 4 gives 2.
                if (m_dArrowTipScale == 0.0)
                {
                    m_dArrowTipScale = Math.Sqrt(m_dArrowEndAspectRatio);
                }

                // The arrow runs from the box location to the anchor target. Its objects are
                // written into the shared arrow fields by ref and copied into the pass slot
                // further down.
                m_chart.m_rd.MakeLineAndArrowTips(new PointFloat[] { new PointFloat(renderBoxCenter.X, renderBoxCenter.Y), new PointFloat(renderBoxRect.X, renderBoxRect.Y) },
                    (float)m_lineStyleArrow.m_dWidth,
                    m_lineStyleArrow.m_enumPattern,
                    m_lineStyleArrow.m_iPatternScale,
                    m_lineStyleArrow.m_enumAntiAliasing,
                    m_lineStyleArrow.PixelForceColorIntensity,
                    m_lineStyleArrow.DistortedColor.ToArgb(),
                    m_arrowStyleBegin, m_arrowStyleEnd, (float)m_dArrowTipScale,
                    ref m_rdArrowLine, ref m_rdArrowBeginTip, ref m_rdArrowEndTip);
            }
            else if (m_rdArrowLine != null || m_rdArrowBeginTip != null || m_rdArrowEndTip != null)
            {
                // Styles without an arrow, or an arrow whose target is NaN, drop any arrow objects
                // left from an earlier build.
                FreeArrowDrawData();
            }

            // Each array holds four entries, which CalculateBoxCorners fills in the order
            // top-left, top-right, bottom-left, bottom-right.
            SharpDX.Vector2[] points = new SharpDX.Vector2[4];
            PointFloat[] corners = new PointFloat[4];
            SharpDX.Vector2 center;
            SharpDX.Matrix matrix;
            SharpDX.Vector2 topLeft, topRight, bottomLeft;
            this.CalculateBoxCorners(renderBoxCenter, renderBoxSize, points, corners, out center, out matrix, out topLeft, out topRight, out bottomLeft);
            // CalculateBoxCorners returns the center in the box's own coordinates, and this moves
            // it through the same anchor, rotation and placement transform. Example: for a 100x40
            // box with anchor (0.5, 0.5), no angle and location (200, 100), the point (50, 20)
            // becomes (200, 100).
            center = SharpDX.Vector2.TransformCoordinate(center, matrix);

            PointFloat boxCenter = new PointFloat(center.X, center.Y);

            Arction.RenderingEngine.DrawData rdFill = null;
            Arction.RenderingEngine.DrawData rdBorder = null;
            Arction.RenderingEngine.DrawData rdRoundedCorners = null;
            // The shape builders start from the pass's current objects, which they take by ref,
            // rather than from null.
            if (passIndex == 0)
            {
                rdFill = m_rdFill0;
                rdBorder = m_rdBorder0;
                rdRoundedCorners = m_rdRoundedCorners0;
            }
            else
            {
                rdFill = m_rdFill1;
                rdBorder = m_rdBorder1;
                rdRoundedCorners = m_rdRoundedCorners1;
            }

            // Shapes are built when the style has a border outline or the border is visible. The
            // rectangle and ellipse builders make the fill in either case, and the border line
            // only when m_bBorderVisible is set.
            if (bHasBorder || m_bBorderVisible)
            {
                // A style missing from this switch builds no shape here, and the pass keeps its
                // previous fill and border references.
                switch (m_style)
                {
                    case AnnotationStyle.Rectangle:
                    case AnnotationStyle.RectangleArrow:
                    case AnnotationStyle.Arrow:
                    case AnnotationStyle.Callout:
                        // Arrow and Callout share the rectangle builder, which also adds the
                        // callout tip.
                        this.CreateRectangleDrawData(boxCenter, points, renderBoxRect, ref rdFill, ref rdBorder);
                        break;

                    case AnnotationStyle.RoundedRectangle:
                    case AnnotationStyle.RoundedRectangleArrow:
                    case AnnotationStyle.RoundedCallout:
                        this.CreateRoundedRectangleDrawData(matrix, boxCenter, renderBoxRect, renderBoxSize, ref rdFill, ref rdBorder, ref rdRoundedCorners);
                        break;

                    case AnnotationStyle.Ellipse:
                    case AnnotationStyle.EllipseArrow:
                        // The ellipse and triangle builders receive the plain box size, not the
                        // outline size.
                        this.CreateEllipseDrawData(matrix, boxCenter, points, renderBoxRect, renderBoxSize, ref rdFill, ref rdBorder);
                        break;

                    case AnnotationStyle.Triangle:
                    case AnnotationStyle.TriangleArrow:
                        this.CreateTriangleDrawData(matrix, boxCenter, points, renderBoxRect, renderBoxSize, ref rdFill, ref rdBorder);
                        break;
                }

                // For callouts, the outline size grows when the anchor target lies beyond the box,
                // so that the stored outline size includes the distance to the target.
                if (m_style == AnnotationStyle.RoundedCallout || m_style == AnnotationStyle.Callout)
                {
                    SharpDX.Vector2 vecCenterToTarget = new SharpDX.Vector2(renderBoxRect.X - center.X, renderBoxRect.Y - center.Y);

                    SharpDX.Vector2 rightEdgeCenter = new SharpDX.Vector2((points[3].X + points[1].X) / 2.0f, (points[3].Y + points[1].Y) / 2.0f);
                    SharpDX.Vector2 vecCenterToRightEdge = new SharpDX.Vector2(rightEdgeCenter.X - center.X, rightEdgeCenter.Y - center.Y);

                    // This factor is compared with 1 and -1 below, with one unit being the
                    // distance from the center to the right-edge midpoint. Beyond either bound,
                    // the target lies outside the box horizontally.
                    float calloutCalculationX = GeometryHelper.ProjectionFactor(vecCenterToTarget, vecCenterToRightEdge);

                    SharpDX.Vector2 topEdgeCenter = new SharpDX.Vector2((points[0].X + points[1].X) / 2.0f, (points[0].Y + points[1].Y) / 2.0f);
                    SharpDX.Vector2 vecCenterToTopEdge = new SharpDX.Vector2(topEdgeCenter.X - center.X, topEdgeCenter.Y - center.Y);

                    float calloutCalculationY = GeometryHelper.ProjectionFactor(vecCenterToTarget, vecCenterToTopEdge);

                    float widthHalf = renderBoxSize.Width / 2.0f;

                    // Example: with box width 100, outline 100, anchor X 0.5 and factor 3, the
                    // outline width becomes 100 + 2 * 50 = 200. The adjusted anchor X becomes 0.5
                    // * 100 / 200 = 0.25.
                    if (calloutCalculationX > 1.0f)
                    {
                        renderBoxSizeOutline.Width = renderBoxSizeOutline.Width + ((calloutCalculationX - 1.0f) * widthHalf);
                        // The zero check keeps the division from producing infinity or NaN when
                        // the outline width is 0.
                        if (renderBoxSizeOutline.Width != 0) { this.m_pnAnchorAdjusted.X = (float)(this.m_pnAnchor.m_dX * renderBoxSize.Width / renderBoxSizeOutline.Width); }
                    }
                    else if (calloutCalculationX < -1.0f)
                    {
                        // The left side mirrors this. The factor is negated and the anchor is
                        // measured from the far edge, so anchor 0.5 with the same sizes gives 1 -
                        // 0.5 * 100 / 200 = 0.75.
                        float calloutCalculationXTemp = -calloutCalculationX;
                        renderBoxSizeOutline.Width = renderBoxSizeOutline.Width + (((calloutCalculationXTemp) - 1.0f) * widthHalf);
                        if (renderBoxSizeOutline.Width != 0) { this.m_pnAnchorAdjusted.X = (float)(1 - (1 - this.m_pnAnchor.m_dX) * renderBoxSize.Width / renderBoxSizeOutline.Width); }
                    }

                    float heightHalf = renderBoxSize.Height / 2.0f;

                    // The vertical case uses the top-edge midpoint as its unit. Beyond that edge,
                    // the anchor is measured from the far side, and beyond the opposite edge from
                    // the near side, the reverse pairing of the horizontal case.
                    if (calloutCalculationY > 1.0f)
                    {
                        renderBoxSizeOutline.Height = renderBoxSizeOutline.Height + ((calloutCalculationY - 1.0f) * heightHalf);
                        if (renderBoxSizeOutline.Height != 0) { this.m_pnAnchorAdjusted.Y = (float)(1 - (1 - this.m_pnAnchor.m_dY) * renderBoxSize.Height / renderBoxSizeOutline.Height); }
                    }
                    else if (calloutCalculationY < -1.0f)
                    {
                        float calloutCalculationYTemp = -calloutCalculationY;
                        renderBoxSizeOutline.Height = renderBoxSizeOutline.Height + (((calloutCalculationYTemp) - 1.0f) * heightHalf);
                        if (renderBoxSizeOutline.Height != 0) { this.m_pnAnchorAdjusted.Y = (float)(this.m_pnAnchor.m_dY * renderBoxSize.Height / renderBoxSizeOutline.Height); }
                    }
                }
            }

            // A shadow exists only when there is a fill, as a copy of it shifted by the shadow
            // offset. With no fill, the stored shadow becomes null.
            Arction.RenderingEngine.DrawData rdShadow = null;
            if (rdFill != null)
            {
                float shadowOffsetX = m_shadow.m_offset.m_iX;
                float shadowOffsetY = m_shadow.m_offset.m_iY;
                rdShadow = m_chart.m_rd.ShiftDrawData2D(rdFill, shadowOffsetX, shadowOffsetY);
            }

            AlignmentHorizontal alignmentHorizontal = m_textStyle.m_enumHorizAlign;
            AlignmentVertical alignmentVertical = m_textStyle.m_enumVertAlign;

            // Auto-sized triangles always place their text centered horizontally and at the top,
            // whatever the text style says.
            if (this.IsAutoSizedTriangle())
            {
                alignmentHorizontal = AlignmentHorizontal.Center;
                alignmentVertical = AlignmentVertical.Top;
            }

            PointFloat textAnchorPoint;
            PointFloat textAnchorPointUnscaled;

            // Text placement uses the unrotated box size and location plus the anchor, angle and
            // padding. It yields a scaled and an unscaled anchor point, both stored per pass.
            GeometryHelper.CalculateTextAnchor(renderBoxSize, renderBoxCenter, new PointFloat((float)this.m_pnAnchor.m_dX, (float)this.m_pnAnchor.m_dY), alignmentHorizontal, alignmentVertical, m_dAngle, m_iAutoSizePadding, out textAnchorPoint, out textAnchorPointUnscaled);//calculate point for text

            Arction.RenderingEngine.DrawData[] rdInteractionHandles = null;
            Arction.RenderingEngine.DrawData rdDragHandle = null;
            Arction.RenderingEngine.DrawData rdResizeHandle = null;
            Arction.RenderingEngine.DrawData rdRotateHandle = null;
            // Handles are built only when user interaction is on. Otherwise nulls are stored, and
            // the old handle objects are disposed below.
            if (m_bUserInteraction)
            {
                this.CreateInteractionDrawData(points, renderBoxCenter, renderBoxRect, out rdInteractionHandles, out rdDragHandle, out rdResizeHandle, out rdRotateHandle);
            }

            // Each stored object that is replaced by a different one is disposed first. An object
            // the builders reused, and so passed back unchanged, is kept alive.
            if (passIndex == 0)
            {
                this.m_rdArrowLine0 = this.m_rdArrowLine;
                this.m_rdArrowBeginTip0 = this.m_rdArrowBeginTip;
                this.m_rdArrowEndTip0 = this.m_rdArrowEndTip;
                this.m_pnArrowTarget0 = renderBoxRect;
                this.m_pnRenderBoxLocation0 = renderBoxCenter;
                this.m_sizeRenderBox0 = renderBoxSize;
                this.m_sizeRenderBoxOutline0 = renderBoxSizeOutline;
                this.m_pnCorners0 = corners;
                this.m_pnRenderBoxCenter0 = boxCenter;
                // The fill is swapped in without disposing the old one, since the builder already
                // received that object by ref.
                this.m_rdFill0 = rdFill;
                if (rdBorder != this.m_rdBorder0)
                {
                    ExtensionsClass.SafeDispose(this.m_rdBorder0);
                }
                this.m_rdBorder0 = rdBorder;
                this.m_rdRoundedCorners0 = rdRoundedCorners;
                // m_textData is a shared field copied into the pass slot, like the arrow fields.
                this.m_textData0 = this.m_textData;
                if (rdShadow != this.m_rdShadow0)
                {
                    ExtensionsClass.SafeDispose(this.m_rdShadow0);
                }
                this.m_rdShadow0 = rdShadow;
                this.m_pnTextLocation0 = textAnchorPoint;
                this.m_pnTextLocationUnscaled0 = textAnchorPointUnscaled;
                // Every element of the old handle array is disposed before the new array takes its
                // place.
                if (this.m_rdInteractionHandles0 != null)
                {
                    for (int i = 0; i < this.m_rdInteractionHandles0.Length; i++)
                    {
                        ExtensionsClass.SafeDispose(this.m_rdInteractionHandles0[i]);
                    }
                }
                this.m_rdInteractionHandles0 = rdInteractionHandles;
                if (this.m_rdDragHandle0 != rdDragHandle)
                {
                    ExtensionsClass.SafeDispose(this.m_rdDragHandle0);
                }
                this.m_rdDragHandle0 = rdDragHandle;
                if (this.m_rdResizeHandle0 != rdResizeHandle)
                {
                    ExtensionsClass.SafeDispose(this.m_rdResizeHandle0);
                }
                this.m_rdResizeHandle0 = rdResizeHandle;
                if (this.m_rdRotateHandle0 != rdRotateHandle)
                {
                    ExtensionsClass.SafeDispose(this.m_rdRotateHandle0);
                }
                this.m_rdRotateHandle0 = rdRotateHandle;

                // Pass-0 bounds are axis aligned, with the unrotated box size centered on the
                // transformed center. For example, 100x40 centered at (200, 100) gives (150, 80,
                // 100, 40).
                this.m_rectBounds0 = new RectangleRD(topLeft.X, topLeft.Y, topRight.X - topLeft.X, bottomLeft.Y - topLeft.Y);
                this.m_rectBounds0.X += center.X;
                this.m_rectBounds0.Y += center.Y;
                this.m_rectBounds0.X -= this.m_rectBounds0.Width / 2f;
                this.m_rectBounds0.Y -= this.m_rectBounds0.Height / 2f;
            }
            else
            {
                this.m_rdArrowLine1 = this.m_rdArrowLine;
                this.m_rdArrowBeginTip1 = this.m_rdArrowBeginTip;
                this.m_rdArrowEndTip1 = this.m_rdArrowEndTip;
                this.m_pnArrowTarget1 = renderBoxRect;
                this.m_pnRenderBoxLocation1 = renderBoxCenter;
                this.m_sizeRenderBox1 = renderBoxSize;
                this.m_sizeRenderBoxOutline1 = renderBoxSizeOutline;
                this.m_pnCorners1 = corners;
                this.m_pnRenderBoxCenter1 = boxCenter;
                this.m_rdFill1 = rdFill;
                if (rdBorder != this.m_rdBorder1)
                {
                    ExtensionsClass.SafeDispose(this.m_rdBorder1);
                }
                this.m_rdBorder1 = rdBorder;
                this.m_rdRoundedCorners1 = rdRoundedCorners;
                this.m_textData1 = this.m_textData;
                if (rdShadow != this.m_rdShadow1)
                {
                    ExtensionsClass.SafeDispose(this.m_rdShadow1);
                }
                this.m_rdShadow1 = rdShadow;
                this.m_pnTextLocation1 = textAnchorPoint;
                this.m_pnTextLocationUnscaled1 = textAnchorPointUnscaled;
                if (this.m_rdInteractionHandles1 != null)
                {
                    for (int i = 0; i < this.m_rdInteractionHandles1.Length; i++)
                    {
                        ExtensionsClass.SafeDispose(this.m_rdInteractionHandles1[i]);
                    }
                }
                this.m_rdInteractionHandles1 = rdInteractionHandles;
                if (this.m_rdDragHandle1 != rdDragHandle)
                {
                    ExtensionsClass.SafeDispose(this.m_rdDragHandle1);
                }
                this.m_rdDragHandle1 = rdDragHandle;
                if (this.m_rdResizeHandle1 != rdResizeHandle)
                {
                    ExtensionsClass.SafeDispose(this.m_rdResizeHandle1);
                }
                this.m_rdResizeHandle1 = rdResizeHandle;
                if (this.m_rdRotateHandle1 != rdRotateHandle)
                {
                    ExtensionsClass.SafeDispose(this.m_rdRotateHandle1);
                }
                this.m_rdRotateHandle1 = rdRotateHandle;

                // Pass-1 bounds come from the rounded, transformed corners instead: the top-left
                // position, the width to the top-right corner and the height to the bottom-left
                // corner. With a rotation, these differ from the pass-0 bounds.
                this.m_rectBounds1 = new RectangleRD(points[0].X, points[0].Y, points[1].X - points[0].X, points[2].Y - points[0].Y);
            }

            // Marks this pass as current. The flag array must already exist here, since this
            // method does not create it.
            m_bDrawDataFreed[passIndex] = false;
        }

        /***********************************************************************************************/
        internal void CalculateBoxCorners(PointFloat renderBoxLocation, SizeFloat renderBoxSize, SharpDX.Vector2[] sharpdxPoints, PointFloat[] cornerPoints,
                                   out SharpDX.Vector2 center, out SharpDX.Matrix matrix, out SharpDX.Vector2 topLeft, out SharpDX.Vector2 topRight, out SharpDX.Vector2 bottomLeft)
        {
            // The corners start in the box's own space, from (0, 0) to (width, height).
            topLeft.X = 0; topLeft.Y = 0;
            topRight.X = renderBoxSize.Width; topRight.Y = 0;
            bottomLeft.X = 0; bottomLeft.Y = renderBoxSize.Height;

            SharpDX.Vector2 anchorBottomRight = new SharpDX.Vector2(renderBoxSize.Width, renderBoxSize.Height);

            center.X = (topLeft.X + topRight.X) / 2.0f; center.Y = (topLeft.Y + bottomLeft.Y) / 2.0f;

            // Moves the anchor point to the origin. For example, anchor (0.5, 0.5) on a 100x40 box
            // shifts by (-50, -20), so the rotation turns the box about its anchor.
            SharpDX.Matrix translationMatrixAnchor = SharpDX.Matrix.Translation((float)(-this.m_pnAnchor.m_dX * renderBoxSize.Width), (float)(-this.m_pnAnchor.m_dY * renderBoxSize.Height), 0);
            SharpDX.Matrix rotationMatrixAnchor = SharpDX.Matrix.Identity;
            // The angle in degrees is negated before rotating. An angle of zero keeps the
            // identity.
            if (this.m_dAngle != 0.0) rotationMatrixAnchor = SharpDX.Matrix.RotationZ((float)-MathRoutines.DegreesAsRadians(this.m_dAngle));

            SharpDX.Matrix translationMatrixBox2 = SharpDX.Matrix.Translation(renderBoxLocation.X, renderBoxLocation.Y, 0f);

            // SharpDX multiplies row vectors, so this applies the anchor shift first, then the
            // rotation, then the move to the render location.
            matrix = translationMatrixAnchor * rotationMatrixAnchor * translationMatrixBox2;

            // The output order is top-left, top-right, bottom-left, bottom-right. The shape
            // builders index corners by this order.
            SharpDX.Vector2.TransformCoordinate(new SharpDX.Vector2[] { topLeft, topRight, bottomLeft, anchorBottomRight }, ref matrix, sharpdxPoints);

            for (int i = 0; i < 4; i++)
            {
                // Corners are rounded to whole numbers, for example 150.4 to 150, and copied into
                // the PointFloat array, so both arrays hold the same rounded values.
                sharpdxPoints[i].X = (float)(MathRoutines.RoundToInt(sharpdxPoints[i].X));
                sharpdxPoints[i].Y = (float)(MathRoutines.RoundToInt(sharpdxPoints[i].Y));
                cornerPoints[i].X = (float)sharpdxPoints[i].X;
                cornerPoints[i].Y = (float)sharpdxPoints[i].Y;
            }
        }
        /***********************************************************************************************/
        //Determines whether the shape gets an arrow and a border
        internal virtual void DetermineArrowAndBorder(out bool hasArrow, out bool hasBorder,
                                       double valueX, double valueY,
                                       int passIndex = 0)
        {
            // An arrow style keeps its arrow only when its target position is a number. A NaN in
            // either coordinate turns the arrow off.
            hasArrow = HasArrow();
            if (hasArrow) //handle arrow's end point
            {
                PointFloat arrowTarget = CalculateRenderBoxPosition(valueX, valueY, passIndex);
                hasArrow = !float.IsNaN(arrowTarget.X) && !float.IsNaN(arrowTarget.Y);
            }
            // Lists the box-shaped styles. The plain Arrow style gets no border flag.
            hasBorder = m_style == AnnotationStyle.Rectangle || m_style == AnnotationStyle.RectangleArrow || m_style == AnnotationStyle.Callout || m_style == AnnotationStyle.RoundedCallout || m_style == AnnotationStyle.RoundedRectangle || m_style == AnnotationStyle.RoundedRectangleArrow || m_style == AnnotationStyle.Ellipse || m_style == AnnotationStyle.EllipseArrow || m_style == AnnotationStyle.Triangle || m_style == AnnotationStyle.TriangleArrow;
        }
        /***********************************************************************************************/
        internal virtual void CalculateRenderBoxGeometry(double valueX, double valueY,
                                       int passIndex,
                                       out PointFloat renderBoxRect, out PointFloat renderBoxCenter, //the location box's end point (which part of box reveals the value -> The Anchor), the final drawing location of box
                                       out SizeFloat renderBoxSize, out SizeFloat renderBoxSizeOutline,
                                       bool useMachineCoordinates = false)
        {
            // Target, location and size come from three separate calls with the same inputs.
            renderBoxRect = CalculateRenderBoxPosition(valueX, valueY, passIndex);
            renderBoxCenter = CalculateRenderBoxCenter(valueX, valueY, passIndex);
            renderBoxSize = CalculateRenderBoxSize(valueX, valueY, passIndex);
            // The outline starts equal to the box size, and CreateDrawData may enlarge it for
            // callouts.
            renderBoxSizeOutline = renderBoxSize;
        }
        /***********************************************************************************************/
        internal bool IsAutoSizedTriangle()
        {
            // CreateDrawData uses this to force the text alignment of auto-sized triangles.
            return IsAutoSized() && (m_style == AnnotationStyle.Triangle || m_style == AnnotationStyle.TriangleArrow);
        }
        /***********************************************************************************************/
        //Determines if shapes has an arrow or not
        internal bool HasArrow()
        {
            // These are the five arrow styles. The callout styles draw a tip but do not count as
            // arrows here.
            return (m_style == AnnotationStyle.RectangleArrow || m_style == AnnotationStyle.Arrow || m_style == AnnotationStyle.RoundedRectangleArrow || m_style == AnnotationStyle.EllipseArrow || m_style == AnnotationStyle.TriangleArrow);
        }
        /***********************************************************************************************/
        internal bool IsFilled()
        {
            // The plain Arrow style is never filled. Other styles are filled unless the fill style
            // is Empty.
            return (m_style != AnnotationStyle.Arrow) && (m_fill.m_enumStyle != FillStyle.Empty);
        }
        /***********************************************************************************************/
        //Draws a rectangle-shaped annotation
        internal void CreateRectangleDrawData(PointFloat renderBoxCenter, SharpDX.Vector2[] points, PointFloat renderBoxRect, ref Arction.RenderingEngine.DrawData rdGroupStyleFill, ref Arction.RenderingEngine.DrawData rdGroupStyleBorder)
        {
            PointFloat calloutIntersectA = new PointFloat();
            PointFloat calloutIntersectB = new PointFloat();

            // At most one of these edge flags becomes 1, because each test below runs only while
            // no edge has been found.
            int cI = 0, cII = 0, cIII = 0, cIV = 0;

            bool isArrowIntersectsLocationValuePoint = false;
            // The callout tip goes on the first box edge crossed by the line from the box center
            // to the target. The edges are tried in the order top-left to top-right, bottom-left
            // to bottom-right, top-left to bottom-left, then top-right to bottom-right.
            if (m_style == AnnotationStyle.Callout)
            {
                if (!isArrowIntersectsLocationValuePoint)
                {
                    PointFloat[] parallelPoints = { new PointFloat(points[0].X, points[0].Y), new PointFloat(points[1].X, points[1].Y) };
                    if (MathRoutines.LineIntersectsSegment(renderBoxCenter, renderBoxRect, parallelPoints))
                    {
                        calloutIntersectA = parallelPoints[0];
                        calloutIntersectB = parallelPoints[1];
                        isArrowIntersectsLocationValuePoint = true;
                        cI = 1;
                    }
                }

                if (!isArrowIntersectsLocationValuePoint)
                {
                    PointFloat[] parallelPoints = { new PointFloat(points[2].X, points[2].Y), new PointFloat(points[3].X, points[3].Y) };
                    if (MathRoutines.LineIntersectsSegment(renderBoxCenter, renderBoxRect, parallelPoints))
                    {
                        calloutIntersectA = parallelPoints[0];
                        calloutIntersectB = parallelPoints[1];
                        isArrowIntersectsLocationValuePoint = true;
                        cII = 1;
                    }
                }

                if (!isArrowIntersectsLocationValuePoint)
                {
                    PointFloat[] parallelPoints = { new PointFloat(points[0].X, points[0].Y), new PointFloat(points[2].X, points[2].Y) };
                    if (MathRoutines.LineIntersectsSegment(renderBoxCenter, renderBoxRect, parallelPoints))
                    {
                        calloutIntersectA = parallelPoints[0];
                        calloutIntersectB = parallelPoints[1];
                        isArrowIntersectsLocationValuePoint = true;
                        cIII = 1;
                    }
                }

                if (!isArrowIntersectsLocationValuePoint)
                {
                    PointFloat[] parallelPoints = { new PointFloat(points[1].X, points[1].Y), new PointFloat(points[3].X, points[3].Y) };
                    if (MathRoutines.LineIntersectsSegment(renderBoxCenter, renderBoxRect, parallelPoints))
                    {
                        calloutIntersectA = parallelPoints[0];
                        calloutIntersectB = parallelPoints[1];
                        isArrowIntersectsLocationValuePoint = true;
                        cIV = 1;
                    }
                }

                if (cI == 1 || cII == 1 || cIII == 1 || cIV == 1)
                {
                    // The tip base is one half of the crossed edge, chosen from the points at
                    // 0.25, 0.5 and 0.75 along it.
                    PointFloat calloutIntersectC = ChartTools.CalcPointOnLine(calloutIntersectA, calloutIntersectB, 0.25f);
                    PointFloat calloutIntersectD = ChartTools.CalcPointOnLine(calloutIntersectA, calloutIntersectB, 0.50f);
                    PointFloat calloutIntersectE = ChartTools.CalcPointOnLine(calloutIntersectA, calloutIntersectB, 0.75f);

                    float round1 = (renderBoxRect.X - calloutIntersectC.X) * (renderBoxRect.X - calloutIntersectC.X) + (renderBoxRect.Y - calloutIntersectC.Y) * (renderBoxRect.Y - calloutIntersectC.Y);
                    float round2 = (renderBoxRect.X - calloutIntersectE.X) * (renderBoxRect.X - calloutIntersectE.X) + (renderBoxRect.Y - calloutIntersectE.Y) * (renderBoxRect.Y - calloutIntersectE.Y);

                    // Picks the half whose outer point lies nearer the target, comparing squared
                    // distances. Example: the edge (150, 80) to (250, 80) gives x = 175, 200 and
                    // 225, and a target at (300, 0) is nearer 225, so the base runs from 200 to
                    // 225.
                    if (round1 < round2)
                    {
                        calloutIntersectA = calloutIntersectC;
                        calloutIntersectB = calloutIntersectD;
                    }
                    else
                    {
                        calloutIntersectA = calloutIntersectD;
                        calloutIntersectB = calloutIntersectE;
                    }
                }
            }

            // Two triangles cover the box: top-left, bottom-right, bottom-left, and top-left,
            // top-right, bottom-right. A callout with a found edge adds a third triangle for the
            // tip.
            int pointsAllocation = 6;

            if ((m_style == AnnotationStyle.Callout) && isArrowIntersectsLocationValuePoint)
            {
                pointsAllocation += 3;
            }

            Arction.RenderingDefinitions.PointFloat[] renderPoints = new Arction.RenderingDefinitions.PointFloat[pointsAllocation];

            int useAllocation = 0;

            renderPoints[useAllocation].X = points[0].X;
            renderPoints[useAllocation++].Y = points[0].Y;
            renderPoints[useAllocation].X = points[3].X;
            renderPoints[useAllocation++].Y = points[3].Y;
            renderPoints[useAllocation].X = points[2].X;
            renderPoints[useAllocation++].Y = points[2].Y;
            renderPoints[useAllocation].X = points[0].X;
            renderPoints[useAllocation++].Y = points[0].Y;
            renderPoints[useAllocation].X = points[1].X;
            renderPoints[useAllocation++].Y = points[1].Y;
            renderPoints[useAllocation].X = points[3].X;
            renderPoints[useAllocation++].Y = points[3].Y;

            // The tip triangle lists the same three points in a different order for the bottom and
            // left edges than for the top and right edges.
            if ((cII | cIII) == 1)
            {
                //Fill callout extra bounding box
                renderPoints[useAllocation].X = calloutIntersectA.X;
                renderPoints[useAllocation++].Y = calloutIntersectA.Y;
                renderPoints[useAllocation].X = calloutIntersectB.X;
                renderPoints[useAllocation++].Y = calloutIntersectB.Y;
                renderPoints[useAllocation].X = renderBoxRect.X;
                renderPoints[useAllocation++].Y = renderBoxRect.Y;
            }
            else if ((cI | cIV) == 1)
            {
                //Fill callout extra bounding box
                renderPoints[useAllocation].X = calloutIntersectA.X;
                renderPoints[useAllocation++].Y = calloutIntersectA.Y;
                renderPoints[useAllocation].X = renderBoxRect.X;
                renderPoints[useAllocation++].Y = renderBoxRect.Y;
                renderPoints[useAllocation].X = calloutIntersectB.X;
                renderPoints[useAllocation++].Y = calloutIntersectB.Y;
            }

            // The fill is always built. Only the border line below depends on m_bBorderVisible.
            m_chart.m_rd.MakeTriangleListDrawData(ref rdGroupStyleFill, renderPoints, m_fillRenderColor);

            if (this.m_bBorderVisible)
            {
                // The outline is a closed loop of five points: top-left, top-right, bottom-right,
                // bottom-left, then top-left again. A callout tip adds three more.
                int annAllocation = 5;
                if ((m_style == AnnotationStyle.Callout) && isArrowIntersectsLocationValuePoint)
                {
                    annAllocation += 3;
                }

                Arction.RenderingDefinitions.PointFloat[] annPoints = new Arction.RenderingDefinitions.PointFloat[annAllocation];

                int useAnnotationAllocation = 0;

                annPoints[useAnnotationAllocation].X = points[0].X;
                annPoints[useAnnotationAllocation++].Y = points[0].Y;

                // The tip is inserted right after the corner where the crossed edge begins in
                // travel order. That gives A, target, B on the top and right edges, and B, target,
                // A on the bottom and left edges, which the loop walks against the corner order
                // they were tested in.
                if (cI == 1)
                {
                    annPoints[useAnnotationAllocation].X = calloutIntersectA.X;
                    annPoints[useAnnotationAllocation++].Y = calloutIntersectA.Y;
                    annPoints[useAnnotationAllocation].X = renderBoxRect.X;
                    annPoints[useAnnotationAllocation++].Y = renderBoxRect.Y;
                    annPoints[useAnnotationAllocation].X = calloutIntersectB.X;
                    annPoints[useAnnotationAllocation++].Y = calloutIntersectB.Y;
                }

                annPoints[useAnnotationAllocation].X = points[1].X;
                annPoints[useAnnotationAllocation++].Y = points[1].Y;

                if (cIV == 1)
                {
                    annPoints[useAnnotationAllocation].X = calloutIntersectA.X;
                    annPoints[useAnnotationAllocation++].Y = calloutIntersectA.Y;
                    annPoints[useAnnotationAllocation].X = renderBoxRect.X;
                    annPoints[useAnnotationAllocation++].Y = renderBoxRect.Y;
                    annPoints[useAnnotationAllocation].X = calloutIntersectB.X;
                    annPoints[useAnnotationAllocation++].Y = calloutIntersectB.Y;
                }

                annPoints[useAnnotationAllocation].X = points[3].X;
                annPoints[useAnnotationAllocation++].Y = points[3].Y;

                if (cII == 1)
                {
                    annPoints[useAnnotationAllocation].X = calloutIntersectB.X;
                    annPoints[useAnnotationAllocation++].Y = calloutIntersectB.Y;
                    annPoints[useAnnotationAllocation].X = renderBoxRect.X;
                    annPoints[useAnnotationAllocation++].Y = renderBoxRect.Y;
                    annPoints[useAnnotationAllocation].X = calloutIntersectA.X;
                    annPoints[useAnnotationAllocation++].Y = calloutIntersectA.Y;
                }

                annPoints[useAnnotationAllocation].X = points[2].X;
                annPoints[useAnnotationAllocation++].Y = points[2].Y;

                if (cIII == 1)
                {
                    annPoints[useAnnotationAllocation].X = calloutIntersectB.X;
                    annPoints[useAnnotationAllocation++].Y = calloutIntersectB.Y;
                    annPoints[useAnnotationAllocation].X = renderBoxRect.X;
                    annPoints[useAnnotationAllocation++].Y = renderBoxRect.Y;
                    annPoints[useAnnotationAllocation].X = calloutIntersectA.X;
                    annPoints[useAnnotationAllocation++].Y = calloutIntersectA.Y;
                }
                annPoints[useAnnotationAllocation].X = points[0].X;
                annPoints[useAnnotationAllocation++].Y = points[0].Y;

                m_chart.m_rd.MakeLineDrawData(ref rdGroupStyleBorder, annPoints, false, (float)m_lineStyleBorder.m_dWidth,
                    this.m_lineStyleBorder.m_enumPattern,
                    this.m_lineStyleBorder.m_iPatternScale,
                    this.m_lineStyleBorder.m_enumAntiAliasing,
                    this.m_lineStyleBorder.DistortedColor.ToArgb(),
                    this.m_lineStyleBorder.PixelForceColorIntensity, true, false);

                // The border points are also recorded for hit testing.
                AddBorderHitTestPoints(annPoints);
            }
        }
        /***********************************************************************************************/
        //Draws an ellipse-shaped annotation
        internal void CreateEllipseDrawData(SharpDX.Matrix translationMatrix, PointFloat renderBoxCenter, SharpDX.Vector2[] points, PointFloat renderBoxRect, SizeFloat renderBoxSizeOutline,
                               ref Arction.RenderingEngine.DrawData drGroupStyleEllipse, ref Arction.RenderingEngine.DrawData drGroupStyleBorder)
        {
            // The larger side sets the point count. For example, 100x40 gives sqrt(200) = 14.1,
            // truncated to 14, so 4 + 2 * 14 = 32 points.
            double copyOutlineRectAspectRatio = renderBoxSizeOutline.Width;
            if (renderBoxSizeOutline.Height > copyOutlineRectAspectRatio)
            {
                copyOutlineRectAspectRatio = renderBoxSizeOutline.Height;
            }
            int pointLength = 4 + 2 * (int)Math.Sqrt(2.0 * copyOutlineRectAspectRatio);

            // Points start on a circle of radius 0.5 about the origin. The rotation is updated
            // after each use, so point i sits at angle i * 2π / n and point 0 at angle 0.
            SharpDX.Vector2 r = new SharpDX.Vector2(0.5f, 0.0f);
            SharpDX.Matrix translationRotationMatrix = SharpDX.Matrix.Identity;
            SharpDX.Vector2[] sharpPoints = new SharpDX.Vector2[pointLength];

            for (int i = 0; i < pointLength; i++)
            {
                sharpPoints[i] = SharpDX.Vector2.TransformCoordinate(r, translationRotationMatrix);
                translationRotationMatrix = SharpDX.Matrix.RotationZ((i + 1) * 2 * (float)Math.PI / pointLength);
            }

            SharpDX.Matrix scaling = SharpDX.Matrix.Scaling(renderBoxSizeOutline.Width, renderBoxSizeOutline.Height, 1);
            SharpDX.Matrix translation = SharpDX.Matrix.Translation(renderBoxSizeOutline.Width / 2, renderBoxSizeOutline.Height / 2, 0);
            // In row-vector order, this scales the circle to radii width/2 and height/2, moves it
            // into the box's 0..width, 0..height space, then applies the box's anchor, rotation
            // and placement transform.
            SharpDX.Matrix elliReferences = scaling * translation * translationMatrix;

            SharpDX.Vector2[] elliShp = new SharpDX.Vector2[sharpPoints.Length];
            SharpDX.Vector2.TransformCoordinate(sharpPoints, ref elliReferences, elliShp); //Get Transformed Points Regarding Positions of Shapes for Flexibility of Shapes

            // Each point adds one fan triangle made of itself, the next point and the box center,
            // so the list holds exactly 3 * n points.
            int alloc = pointLength * 3;
            Arction.RenderingDefinitions.PointFloat[] polyPoints = new Arction.RenderingDefinitions.PointFloat[alloc];

            int useAllocation = 0;
            for (int i = 0; i < pointLength; i++)
            {
                // The last point wraps to point 0 to close the fan.
                if (i >= pointLength - 1)
                {
                    polyPoints[useAllocation].X = elliShp[i].X;
                    polyPoints[useAllocation++].Y = elliShp[i].Y;
                    polyPoints[useAllocation].X = elliShp[0].X;
                    polyPoints[useAllocation++].Y = elliShp[0].Y;
                    polyPoints[useAllocation].X = renderBoxCenter.X;
                    polyPoints[useAllocation++].Y = renderBoxCenter.Y;
                    continue;
                }

                polyPoints[useAllocation].X = elliShp[i].X;
                polyPoints[useAllocation++].Y = elliShp[i].Y;
                polyPoints[useAllocation].X = elliShp[i + 1].X;
                polyPoints[useAllocation++].Y = elliShp[i + 1].Y;
                polyPoints[useAllocation].X = renderBoxCenter.X;
                polyPoints[useAllocation++].Y = renderBoxCenter.Y;
            }

            if (useAllocation != alloc)
            {
                Array.Resize<Arction.RenderingDefinitions.PointFloat>(ref polyPoints, useAllocation);
            }

            m_chart.m_rd.MakeTriangleListDrawData(ref drGroupStyleEllipse, polyPoints, m_fillRenderColor);

            if (this.m_bBorderVisible)
            {
                // The outline repeats point 0 at the end, giving n + 1 points, so the loop is
                // closed.
                Arction.RenderingDefinitions.PointFloat[] annotationPoints = new Arction.RenderingDefinitions.PointFloat[pointLength + 1];

                int annoAllocation = 0;
                for (int i = 0; i < pointLength; i++)
                {
                    annotationPoints[annoAllocation].X = elliShp[i].X;
                    annotationPoints[annoAllocation++].Y = elliShp[i].Y;
                }

                annotationPoints[annoAllocation].X = elliShp[0].X;
                annotationPoints[annoAllocation++].Y = elliShp[0].Y;

                m_chart.m_rd.MakeLineDrawData(ref drGroupStyleBorder, annotationPoints, false, (float)m_lineStyleBorder.m_dWidth,
                    this.m_lineStyleBorder.m_enumPattern,
                    this.m_lineStyleBorder.m_iPatternScale,
                    this.m_lineStyleBorder.m_enumAntiAliasing,
                    this.m_lineStyleBorder.DistortedColor.ToArgb(),
                    this.m_lineStyleBorder.PixelForceColorIntensity, true, false);

                // The ellipse outline points are also recorded for hit testing.
                AddBorderHitTestPoints(annotationPoints);
            }
        }
    }
}

/*
 * Draws XY annotations on the chart control. khrxz prepares one annotation by refreshing its view
 * link, text style and axis references and placing it at given values or at a segment's values. It
 * then paints the layers in a fixed order from draw data cached on the annotation: shadow, arrow,
 * filled shape, border, text, then indicators and nibs. khrya collects the rectangles to mask out,
 * may return them as draw data, and adjusts the layout and clip bounds by reference. khryb lays
 * out and draws the text rows, and khryc fills rectangles with their matching fills.
 */
namespace Arction.WinForms.Charting
{
    using Annotations;
    using Axes;
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using FPointF = RenderingDefinitions.PointFloat;
    using FRectangleF = RenderingDefinitions.RectangleRD;

    public sealed partial class LightningChart :
      UserControl,
      IChartNode,
      IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Returns bounds unchanged once drawing is done, or FRectangleF.Empty when the annotation
        /// takes no part in this pass or fails a visibility test. The pass argument picks one of
        /// two parallel sets of cached geometry and draw data: pass 0 reads one set and any other
        /// value reads the second. sweepStage and segment are passed on to oxbmy and khrya, where
        /// they decide clipping.
        /// </summary>
        private FRectangleF khrxz(double valueX, double valueY, int pass, int sweepStage, FRectangleF bounds, AnnotationXY annotation, eexgc segment = null)
        {
            // When lnjum returns false for m_viewXY, ylogk is called with it before anything else
            // reads the annotation.
            if (!annotation.lnjum(this.m_viewXY))
            {
                annotation.ylogk(this.m_viewXY);
            }
            if (annotation.m_textStyle != null)
            {
                annotation.m_textStyle.ylogk(annotation);
            }
            // Missing axis references are resolved from the assigned axis indices. The rest of the
            // method reads qqffl for the scroll mode, the scale-break test and the axis
            // rectangles.
            if (annotation.qqffl == null)
            {
                annotation.oxbmt(annotation.m_iAssignXAxisIndex);
            }
            if (annotation.qqffm == null)
            {
                annotation.oxbms(annotation.m_iAssignYAxisIndex);
            }
            // oxbmy gets the pass, the sweep stage and the segment. A false result ends the call
            // with Empty, before any state on m_rd is changed.
            if (!annotation.oxbmy(pass, sweepStage, segment))
            {
                return FRectangleF.Empty;
            }
            if (segment != null)
            {
                // A negative bounds width together with a segment triggers an extra visibility
                // test. An annotation limited to the graph margins is skipped outright in this
                // case.
                if (bounds.Width < 0f)
                {
                    if (annotation.m_bLimitInsideGraphMargins)
                    {
                        return FRectangleF.Empty;
                    }
                    FPointF focus = annotation.oxbne((double)segment.acfog, (double)segment.acfoh, 0);
                    RenderingDefinitions.SizeFloat size = annotation.oxbng((double)segment.acfog, (double)segment.acfoh, 0);
                    // The test rectangle is centred on the focus point. For example, focus (100,
                    // 50) and size (40, 20) give (80, 40, 40, 20).
                    FRectangleF rc = new FRectangleF(focus.X - (size.Width / 2f), focus.Y - (size.Height / 2f), size.Width, size.Height);
                    if (annotation.qqffl != null)
                    {
                        // Pass 0 tests against the axis rectangle qqgtj and pass 1 against qqgtk,
                        // with the annotation angle included. If sdayl returns false, nothing is
                        // drawn.
                        if ((pass == 0) && !MathRoutines.sdayl(rc, annotation.m_dAngle, annotation.qqffl.qqgtj, 0.0))
                        {
                            return FRectangleF.Empty;
                        }
                        if ((pass == 1) && !MathRoutines.sdayl(rc, annotation.m_dAngle, annotation.qqffl.qqgtk, 0.0))
                        {
                            return FRectangleF.Empty;
                        }
                    }
                }
                // With AxisValuesBoundaries sizing, the whole segment goes to oxbmz. Otherwise
                // only its two values go to lnjup, the same call the path without a segment makes
                // with valueX and valueY.
                if (annotation.m_sizing == AnnotationXYSizing.AxisValuesBoundaries)
                {
                    annotation.oxbmz(segment, pass, false);
                }
                else
                {
                    annotation.lnjup((double)segment.acfog, (double)segment.acfoh, pass);
                }
            }
            else
            {
                // Without a segment, positions are recomputed only when the per-pass flag
                // qqgxc[pass] is set. Otherwise the cached values for this pass are used as they
                // are.
                if (annotation.qqgxc[pass])
                {
                    annotation.lnjup(valueX, valueY, pass);
                }
            }
            AxisX axisX = null;
            bool clipOnScaleBreak = false;
            XAxisScrollMode enumScrollMode = XAxisScrollMode.None;
            if (annotation.qqffl != null)
            {
                axisX = annotation.qqffl;
                enumScrollMode = axisX.m_enumScrollMode;
                // Scale-break clipping needs all of the following: mhwpo(pass) true, the
                // annotation's clip flag set, pass 0 and no scroll mode. It is never active on
                // pass 1 or on scrolling or sweeping axes.
                clipOnScaleBreak = ((axisX.mhwpo(pass) && annotation.m_bClipOnScaleBreak) && (pass == 0)) && (enumScrollMode == XAxisScrollMode.None);
            }
            // Defaults cover the whole control: dsuzc is used as the width and dsuzb as the
            // height, as in khrya's margin strips.
            RenderingDefinitions.RectangleRD layoutBounds = new RenderingDefinitions.RectangleRD(0f, 0f, (float)this.dsuzc, (float)this.dsuzb);
            RenderingDefinitions.RectangleRD clippingBounds = layoutBounds;
            RenderingEngine.DrawData drawData = null;
            // In the simple case (no scroll mode or plain scrolling, no scale-break clipping,
            // limited to margins), the axis rectangle qqgtj is the clip and no mask is built.
            // Every other case goes through khrya, which may change both bounds and may return
            // null.
            if ((axisX != null) && ((enumScrollMode == XAxisScrollMode.None) || (enumScrollMode == XAxisScrollMode.Scrolling)) && (!clipOnScaleBreak && annotation.m_bLimitInsideGraphMargins))
            {
                layoutBounds = axisX.qqgtj;
                clippingBounds = layoutBounds;
            }
            else
            {
                drawData = this.khrya(pass, sweepStage, annotation, segment, clipOnScaleBreak, ref layoutBounds, ref clippingBounds, true);
            }
            RenderingEngine.DrawData shadowData = null;
            RenderingEngine.DrawData arrowData = null;
            RenderingEngine.DrawData arrowStartData = null;
            RenderingEngine.DrawData arrowEndData = null;
            RenderingEngine.DrawData shapeData = null;
            RenderingEngine.DrawData borderData = null;
            RenderingEngine.DrawData roundedData = null;
            RenderingEngine.DrawData indicatorData = null;
            RenderingEngine.DrawData nibData = null;
            RenderingEngine.DrawData[] nibDataArray = null;
            RenderingEngine.DrawData rotationNibData = null;
            FPointF center;
            RenderingDefinitions.SizeFloat size2;
            FPointF textPosition;
            FPointF textAnchor;
            // The two passes keep separate centre, size, text position, text anchor and draw data.
            // Mixing fields from the two sets would draw one pass's shapes at the other's
            // geometry.
            if (pass == 0)
            {
                center = annotation.qqgyd;
                size2 = annotation.qqgyf;
                textPosition = annotation.qqgxs;
                textAnchor = annotation.qqgxu;
                shadowData = annotation.qqgwl;
                arrowData = annotation.qqgwd;
                arrowStartData = annotation.qqgwf;
                arrowEndData = annotation.qqgwh;
                shapeData = annotation.qqgcy;
                borderData = annotation.qqgda;
                roundedData = annotation.qqgwj;
                indicatorData = annotation.qqgwt;
                nibData = annotation.qqgwp;
                nibDataArray = annotation.qqgwn;
                rotationNibData = annotation.qqgwr;
            }
            else
            {
                center = annotation.qqgye;
                size2 = annotation.qqgyg;
                textPosition = annotation.qqgxt;
                textAnchor = annotation.qqgxv;
                shadowData = annotation.qqgwm;
                arrowData = annotation.qqgwe;
                arrowStartData = annotation.qqgwg;
                arrowEndData = annotation.qqgwi;
                shapeData = annotation.qqgcz;
                borderData = annotation.qqgdb;
                roundedData = annotation.qqgwk;
                indicatorData = annotation.qqgwu;
                nibData = annotation.qqgwq;
                nibDataArray = annotation.qqgwo;
                rotationNibData = annotation.qqgws;
            }
            // The shadow is drawn first so every later layer covers it, and the Arrow style never
            // gets one. The stencil is cleared, marked with shadowData, cleared of the mask
            // regions in drawData, and then filled through khrvm.
            if (((annotation.m_style != AnnotationStyle.Arrow) && annotation.m_shadow.m_bVisible) && (shadowData != null))
            {
                // The shadow rectangle is the shape rectangle moved by the shadow offset. For
                // example, centre (100, 50), size (40, 20) and offset (3, 3) give (83, 43, 40,
                // 20).
                FRectangleF shadowRect = new FRectangleF((center.X - (size2.Width / 2f)) + annotation.m_shadow.m_offset.m_iX, (center.Y - (size2.Height / 2f)) + annotation.m_shadow.m_offset.m_iY, size2.Width, size2.Height);
                this.m_rd.SetClipRect(layoutBounds);
                this.m_rd.EnableAntiAlias(true);
                this.m_rd.ClearStencil(this.dsvbm, 0);
                this.m_rd.DrawDataAsStencil(shadowData);
                this.m_rd.ClearDataFromStencil(drawData);
                // A temporary solid fill in the shadow colour; it is disposed right after the
                // single khrvm call.
                Fill shadowFill = new Fill(null)
                {
                    qqfef = annotation.m_shadow.qqfef,
                    m_enumGradientFillType = GradientFill.Solid
                };
                this.khrvm(shadowRect, annotation.qqgyh, shadowFill, false, FRectangleF.Empty, annotation.m_dAngle, BorderType.None, 0f, RenderingDefinitions.ColorRD.Transparent, RenderingDefinitions.ColorRD.Transparent, true);
                this.m_rd.DisableStencil();
                this.m_rd.EnableAntiAlias(false);
                shadowFill.Dispose();
            }
            // The arrow is drawn before the shape so the shape is painted over it. It is clipped
            // to clippingBounds, which khrya can set differently from layoutBounds in the sweep
            // and segment cases.
            if (arrowData != null)
            {
                this.m_rd.SetClipRect(clippingBounds);
                // Anti-aliasing follows the arrow line style and is switched off again at the end
                // of this block only if it was switched on here.
                bool enabled = annotation.m_lineStyleArrow.m_enumAntiAliasing != AntialiasingSetting.Disabled;
                if (enabled)
                {
                    this.m_rd.EnableAntiAlias(true);
                }
                // When lnjuu returns true and shape data exists, the stencil starts from dsvft
                // (margin-limited) or dsvfu. The shape area and any mask regions are then cleared
                // from it before the arrow parts are drawn. Otherwise only khrxx is applied with
                // the mask.
                if (annotation.lnjuu() && (shapeData != null))
                {
                    this.m_rd.ClearStencil(this.dsvbm, 0);
                    if (annotation.m_bLimitInsideGraphMargins)
                    {
                        this.m_rd.DrawDataAsStencil(this.dsvft);
                    }
                    else
                    {
                        this.m_rd.DrawDataAsStencil(this.dsvfu);
                    }
                    this.m_rd.ClearDataFromStencil(shapeData);
                    if (drawData != null)
                    {
                        this.m_rd.ClearDataFromStencil(drawData);
                    }
                }
                else if (drawData != null)
                {
                    this.khrxx(annotation, drawData);
                }
                this.m_rd.DrawWithDrawData(arrowData);
                if (arrowStartData != null)
                {
                    this.m_rd.DrawWithDrawData(arrowStartData);
                }
                if (arrowEndData != null)
                {
                    this.m_rd.DrawWithDrawData(arrowEndData);
                }
                // khrxy receives both shape and mask data after all arrow parts are drawn.
                this.khrxy(shapeData, drawData);
                if (enabled)
                {
                    this.m_rd.EnableAntiAlias(false);
                }
            }
            // Clipping returns to layoutBounds for the shape, border, text and indicator layers.
            this.m_rd.SetClipRect(layoutBounds);
            // While scale-break clipping is active, these layers are drawn only when qqgzf is set.
            if (!clipOnScaleBreak || annotation.qqgzf)
            {
                if (shapeData != null)
                {
                    // A visible border rules out the Arrow style. Anti-aliasing for the stencil
                    // edge is switched on only when no border will be drawn over that edge.
                    bool borderVisible = annotation.m_bBorderVisible && (annotation.m_style != AnnotationStyle.Arrow);
                    if (!borderVisible)
                    {
                        this.m_rd.EnableAntiAlias(true);
                    }
                    this.m_rd.ClearStencil(this.dsvbm, 0);
                    this.m_rd.DrawDataAsStencil(shapeData);
                    // The three rounded styles also add roundedData to the stencil, and only when
                    // the border is visible.
                    if (borderVisible && (roundedData != null))
                    {
                        if (((annotation.m_style == AnnotationStyle.RoundedCallout) || (annotation.m_style == AnnotationStyle.RoundedRectangle)) || (annotation.m_style == AnnotationStyle.RoundedRectangleArrow))
                        {
                            this.m_rd.DrawDataAsStencil(roundedData);
                        }
                    }
                    if (!borderVisible)
                    {
                        this.m_rd.EnableAntiAlias(!borderVisible);
                    }
                    Fill fill = annotation.m_fill;
                    RectFillStyle fillStyle = fill.m_enumStyle;
                    // The fill is drawn only for a style other than None and when lnjuu returns
                    // true. Both branches end with m_enumStyle holding its value from the start of
                    // this block.
                    if ((fillStyle != RectFillStyle.None) && annotation.lnjuu())
                    {
                        // Bitmap fills are sampled with linear filtering for both minification and
                        // magnification on sampler 0.
                        if (fillStyle == RectFillStyle.Bitmap)
                        {
                            this.m_rd.SetSamplerState(0, RenderingDefinitions.SamplerState.Filter, RenderingDefinitions.TextureFilter.Linear);
                            this.m_rd.SetSamplerState(0, RenderingDefinitions.SamplerState.MagnificationFilter, RenderingDefinitions.TextureFilter.Linear);
                        }
                        FRectangleF fillRect = new FRectangleF(center.X - (size2.Width / 2f), center.Y - (size2.Height / 2f), size2.Width, size2.Height);
                        // A centred bitmap is drawn in two steps. The shared m_fill is switched to
                        // ColorOnly so khrvm paints only the background colour, the texture is
                        // then drawn on its own, and the style is restored below. Without the
                        // restore, the annotation's fill would stay ColorOnly for later draws.
                        bool centeredBitmap = ((fillStyle == RectFillStyle.Bitmap) && (fill.m_bitmapFill != null)) && (fill.m_bitmapFill.m_enumLayout == BitmapFillLayout.Center);
                        if (centeredBitmap)
                        {
                            fill.m_enumStyle = RectFillStyle.ColorOnly;
                        }
                        this.m_rd.ClearDataFromStencil(drawData);
                        this.khrvm(fillRect, annotation.qqgyh, fill, true, layoutBounds, annotation.m_dAngle, BorderType.None, 0f, RenderingDefinitions.ColorRD.Transparent, RenderingDefinitions.ColorRD.Transparent, true);
                        if (centeredBitmap)
                        {
                            RenderingDefinitions.RectangleRD bitmapBounds;
                            if (pass == 0)
                            {
                                bitmapBounds = annotation.qqgym;
                            }
                            else
                            {
                                bitmapBounds = annotation.qqgyn;
                            }
                            // Bounds are truncated to whole pixels. For example, a left edge of
                            // 10.7 becomes 10 and a width of 63.9 becomes 63.
                            FRectangleF textureRect = new FRectangleF((float)((int)bitmapBounds.Left), (float)((int)bitmapBounds.Top), (float)((int)bitmapBounds.Width), (float)((int)bitmapBounds.Height));
                            // A negative handle means no texture has been created yet. One is
                            // created from qqfdy with the image alpha and stored on the bitmap
                            // fill, so later draws reuse it.
                            if (fill.m_bitmapFill.qqfdx < 0)
                            {
                                fill.m_bitmapFill.qqfdx = this.m_rd.CreateTexture(fill.m_bitmapFill.qqfdy, fill.m_bitmapFill.m_iImageAlpha);
                            }
                            this.dsvbb = this.m_rd.DrawRotatedTexturedRect(textureRect, bitmapBounds, fill.m_bitmapFill.qqfdx, fill.m_bitmapFill.m_enumLayout, fill.m_bitmapFill.qqfdu, fill.m_bitmapFill.qqfdv, fill.m_bitmapFill.qqfdt, annotation.m_dAngle, 0f);
                        }
                        fill.m_enumStyle = fillStyle;
                        // A translucent overlay with alpha 100 is drawn over the fill when qqfer
                        // is not None and the mouse highlight mode is Blink or Simple. Blink takes
                        // its colour from dsuyf and increments dsuyx on each such draw; Simple
                        // uses the default simple highlight colour.
                        if ((annotation.qqfer != Highlight.None) && ((annotation.m_mouseHighlight == Highlight.Blink) || (annotation.m_mouseHighlight == Highlight.Simple)))
                        {
                            RenderingDefinitions.ColorRD highlightColor = ExtensionsClass.xcxbf(DefaultColors.SimpleHighlightGradient);
                            if (annotation.m_mouseHighlight == Highlight.Blink)
                            {
                                highlightColor = this.dsuyf;
                                this.dsuyx++;
                            }
                            else if (annotation.m_mouseHighlight == Highlight.Simple)
                            {
                                highlightColor = ExtensionsClass.xcxbf(DefaultColors.SimpleHighlightGradient);
                            }
                            Fill highlightFill = new Fill(null)
                            {
                                qqfef = RenderingDefinitions.ColorRD.FromArgb(100, highlightColor),
                                m_enumStyle = RectFillStyle.ColorOnly,
                                m_enumGradientFillType = GradientFill.Solid
                            };
                            this.khrvm(fillRect, annotation.qqgyh, highlightFill, true, layoutBounds, annotation.m_dAngle, BorderType.None, 0f, RenderingDefinitions.ColorRD.Transparent, RenderingDefinitions.ColorRD.Transparent, true);
                            highlightFill.Dispose();
                        }
                    }
                    else
                    {
                        fill.m_enumStyle = fillStyle;
                    }
                    // The stencil stays active through the fill, the centred texture and the
                    // highlight overlay, and is released only here.
                    this.m_rd.DisableStencil();
                }
                // The border is drawn after the fill so it sits on top of the fill's edge.
                // Anti-aliasing follows the border line style and is switched off afterwards only
                // if it was switched on.
                if ((annotation.m_bBorderVisible && (annotation.m_style != AnnotationStyle.Arrow)) && (borderData != null))
                {
                    bool borderAntiAlias = annotation.m_lineStyleBorder.m_enumAntiAliasing != AntialiasingSetting.Disabled;
                    this.m_rd.EnableAntiAlias(borderAntiAlias);
                    this.khrlv(pass, annotation, borderData, drawData);
                    if (borderAntiAlias)
                    {
                        this.m_rd.EnableAntiAlias(false);
                    }
                }
                if (!clipOnScaleBreak || annotation.qqgzf)
                {
                    if (annotation.m_textStyle.m_bVisible)
                    {
                        // khrxx returns whether it left a stencil active, and only then is it
                        // disabled after the text is drawn.
                        bool textStencil = this.khrxx(annotation, drawData);
                        this.khryb(annotation, textPosition, textAnchor);
                        if (textStencil)
                        {
                            this.m_rd.DisableStencil();
                        }
                    }
                }
                // Indicators and nibs are drawn when qqfeu is set or any tracking indicator is
                // chosen. The clip is reset to layoutBounds before each callee runs.
                if (annotation.qqfeu || (annotation.qqgxh != TrackingIndicators.None))
                {
                    this.m_rd.EnableAntiAlias(true);
                    bool indicatorStencil = this.khrxx(annotation, drawData);
                    this.m_rd.SetClipRect(layoutBounds);
                    if (indicatorData != null)
                    {
                        this.khrlx(annotation, ref indicatorData, 50.0);
                    }
                    this.m_rd.SetClipRect(layoutBounds);
                    this.khrlw(annotation, ref nibData, nibDataArray, 50.0);
                    if (rotationNibData != null)
                    {
                        this.khrly(annotation, ref rotationNibData, 50.0);
                    }
                    if (indicatorStencil)
                    {
                        this.m_rd.DisableStencil();
                    }
                    this.m_rd.EnableAntiAlias(false);
                }
            }
            // Margin-limited annotations leave the clip rectangle set to Empty.
            if (annotation.m_bLimitInsideGraphMargins)
            {
                this.m_rd.SetClipRect(FRectangleF.Empty);
            }
            // Only drawData, which khrya built for this call, is disposed here. The cached
            // per-pass draw data read from the annotation is left as it is.
            if (drawData != null)
            {
                drawData.Dispose();
            }
            return bounds;
        }

        /// <summary>
        /// Builds a list of rectangles that must not be painted, returns them as white draw data,
        /// and returns null when the list is empty. With useRenderingEngine the data comes from
        /// m_rd.MakeRectListDrawData, otherwise from dsvhe.oawkx. layoutBounds and clippingBounds
        /// are changed in place for the sweeping and segment cases.
        /// </summary>
        private RenderingEngine.DrawData khrya(int pass, int sweepStage, AnnotationXY annotation, eexgc segment, bool clipOnScaleBreak, ref FRectangleF layoutBounds, ref FRectangleF clippingBounds, bool useRenderingEngine)
        {
            List<FRectangleF> list = new List<FRectangleF>(10);
            if (annotation.m_bLimitInsideGraphMargins)
            {
                // These are the four strips around qqfll. For a control of 800 x 600 with qqfll
                // (60, 20, 700, 540), the strips are left (0, 0, 60, 600), top (60, 0, 700, 20),
                // right (760, 0, 40, 600) and bottom (60, 560, 700, 40).
                FRectangleF leftMargin = new FRectangleF(0f, 0f, this.m_viewXY.qqfll.Left, (float)this.dsuzb);
                FRectangleF topMargin = new FRectangleF(this.m_viewXY.qqfll.Left, 0f, this.m_viewXY.qqfll.Width, this.m_viewXY.qqfll.Top);
                FRectangleF rightMargin = new FRectangleF(this.m_viewXY.qqfll.Right, 0f, ((float)this.dsuzc) - this.m_viewXY.qqfll.Right, leftMargin.Height);
                FRectangleF bottomMargin = new FRectangleF(this.m_viewXY.qqfll.Left, this.m_viewXY.qqfll.Bottom, topMargin.Width, ((float)this.dsuzb) - this.m_viewXY.qqfll.Bottom);
                list.AddRange(new FRectangleF[] { leftMargin, topMargin, rightMargin, bottomMargin });
            }
            // On a sweeping X axis, pass 0 at sweep stage 1 only widens the layout to the full
            // control width. The clip flag otherwise masks the part of the graph area that lies
            // outside the axis rectangles qqgtj and qqgtk.
            if ((annotation.qqffl != null) && (annotation.qqffl.m_enumScrollMode == XAxisScrollMode.Sweeping))
            {
                if ((pass == 0) && (sweepStage == 1))
                {
                    layoutBounds.X = 0f;
                    layoutBounds.Width = (float)this.dsuzc;
                }
                else if (annotation.m_bClipWhenXAxisSweeping)
                {
                    // When qqgtj is empty, everything in the graph area beside qqgtk is masked.
                    // For example, with qqfll spanning x 60 to 760 and qqgtk spanning 200 to 500,
                    // the masks cover x 60 to 200 and x 500 to 760.
                    if (annotation.qqffl.qqgtj.Width <= 0f)
                    {
                        FRectangleF rect = new FRectangleF(this.m_viewXY.qqfll.Left, this.m_viewXY.qqfll.Top, annotation.qqffl.qqgtk.Left - this.m_viewXY.qqfll.Left, this.m_viewXY.qqfll.Height);
                        FRectangleF rightRect = new FRectangleF(annotation.qqffl.qqgtk.Right, rect.Top, this.m_viewXY.qqfll.Right - annotation.qqffl.qqgtk.Right, rect.Height);
                        list.Add(rect);
                        list.Add(rightRect);
                    }
                    else if (annotation.qqffl.qqgtk.Width <= 0f)
                    {
                        FRectangleF leftRect = new FRectangleF(this.m_viewXY.qqfll.Left, this.m_viewXY.qqfll.Top, annotation.qqffl.qqgtj.Left - this.m_viewXY.qqfll.Left, this.m_viewXY.qqfll.Height);
                        FRectangleF rightRect = new FRectangleF(annotation.qqffl.qqgtj.Right, leftRect.Top, this.m_viewXY.qqfll.Right - annotation.qqffl.qqgtj.Right, leftRect.Height);
                        list.Add(leftRect);
                        list.Add(rightRect);
                    }
                    else if (annotation.qqffl.m_bReversed)
                    {
                        FRectangleF gapRect = new FRectangleF(annotation.qqffl.qqgtj.Right, this.m_viewXY.qqfll.Top, annotation.qqffl.qqgtk.Left - annotation.qqffl.qqgtj.Right, this.m_viewXY.qqfll.Height);
                        list.Add(gapRect);
                    }
                    else
                    {
                        FRectangleF gapRect = new FRectangleF(annotation.qqffl.qqgtk.Right, this.m_viewXY.qqfll.Top, annotation.qqffl.qqgtj.Left - annotation.qqffl.qqgtk.Right, this.m_viewXY.qqfll.Height);
                        list.Add(gapRect);
                    }
                }
                // Sweep stage 2 splits the control horizontally at an edge of qqgtk, and the two
                // passes take opposite sides. For a non-reversed axis with width 800 and
                // qqgtk.Right at 300, pass 0 gets x 300 with width 500 and pass 1 gets x 0 with
                // width 300. Height always becomes the full control height, and clippingBounds is
                // set to match.
                if (sweepStage == 2)
                {
                    bool reversed = annotation.qqffl.m_bReversed;
                    if (pass == 0)
                    {
                        if (reversed)
                        {
                            if (0f < annotation.qqffl.qqgtj.Width)
                            {
                                layoutBounds.X = 0f;
                                layoutBounds.Width = annotation.qqffl.qqgtk.Left;
                            }
                            else
                            {
                                layoutBounds = new FRectangleF(0f, 0f, (float)this.dsuzc, (float)this.dsuzb);
                            }
                        }
                        else if ((0f < annotation.qqffl.qqgtj.Width) && (0f < annotation.qqffl.qqgtk.Width))
                        {
                            layoutBounds.X = annotation.qqffl.qqgtk.Right;
                            layoutBounds.Width = ((float)this.dsuzc) - layoutBounds.X;
                        }
                        else
                        {
                            layoutBounds = new FRectangleF(0f, 0f, (float)this.dsuzc, (float)this.dsuzb);
                        }
                    }
                    else if (reversed)
                    {
                        layoutBounds.X = annotation.qqffl.qqgtk.Right;
                        layoutBounds.Width = ((float)this.dsuzc) - layoutBounds.X;
                    }
                    else
                    {
                        layoutBounds.X = 0f;
                        layoutBounds.Width = annotation.qqffl.qqgtk.Right;
                    }
                    layoutBounds.Y = 0f;
                    layoutBounds.Height = (float)this.dsuzb;
                    clippingBounds = layoutBounds;
                }
            }
            else if (segment != null)
            {
                if (annotation.m_bLimitInsideGraphMargins)
                {
                    layoutBounds = segment.acfol;
                }
                clippingBounds = layoutBounds;
                if (clipOnScaleBreak)
                {
                    list.Add(new FRectangleF(0f, 0f, segment.acfol.X, (float)this.dsuzb));
                    list.Add(new FRectangleF(segment.acfol.Right, 0f, (float)this.dsuzc, (float)this.dsuzb));
                }
            }
            // With no rectangles collected, null is returned. Callers then skip the mask steps
            // that check drawData for null.
            if (0 < list.Count)
            {
                if (useRenderingEngine)
                {
                    return this.m_rd.MakeRectListDrawData(list.ToArray(), RenderingDefinitions.ColorRD.White, RenderingDefinitions.ColorRD.White, RenderingDefinitions.Direction.Horizontal, 0f, RenderingDefinitions.ColorRD.White);
                }
                return this.dsvhe.oawkx(list.ToArray(), RenderingDefinitions.ColorRD.White, RenderingDefinitions.ColorRD.White, RenderingDefinitions.Direction.Horizontal, 0f, RenderingDefinitions.ColorRD.White);
            }
            return null;
        }

        /// <summary>
        /// Draws the annotation text row by row around position, with alignment choosing which
        /// point of the text block sits there. It makes two passes over the rows when a text shadow
        /// is set: every shadow first, then every row on top. With layer grouping, items are queued
        /// in qqgyo instead of drawn now. lnjuo(false) runs before the text rectangle and row
        /// fields are read.
        /// </summary>
        private void khryb(AnnotationBase annotation, FPointF position, FPointF alignment)
        {
            RenderingDefinitions.SharedFont font = annotation.m_textStyle.qqfeg;
            // The position is truncated to whole pixels and also serves as the pivot for rotating
            // row positions.
            FPointF origin = new FPointF((float)((int)position.X), (float)((int)position.Y));
            AnnotationBase target = annotation;
            if (target == null)
            {
                throw new ArgumentException(eexkz.snhnm(43106));
            }
            target.lnjuo(false);
            FRectangleF textRect = annotation.qqfth;
            // Alignment is a fraction of the text size measured from the top left. With an 80 x 20
            // text block, alignment (0, 0) moves the centre by (40, 10) from the origin, while
            // (0.5, 0.5) leaves it on the origin.
            FPointF offset = new FPointF(((float)textRect.Width) * (0.5f - alignment.X), ((float)textRect.Height) * (0.5f - alignment.Y));
            float centerX = origin.X + MathRoutines.RoundToInt(offset.X);
            float centerY = origin.Y + MathRoutines.RoundToInt(offset.Y);
            float halfWidth = textRect.Width / 2f;
            float left = centerX - halfWidth;
            float right = centerX + halfWidth;
            FPointF pivotPoint = new FPointF(0.5f, 0.5f);
            // Rotation of row positions uses radians, while the draw calls receive the angle in
            // degrees.
            float rotationAngle = SharpDX.MathUtil.DegreesToRadians((float)annotation.m_dAngle);
            FRectangleF layoutBounds = new FRectangleF();
            // posY starts at the top of the text block. The first row adds half a row height and
            // each row then adds a full one, so rows of height 12 in a 36-high block centred at y
            // 100 are centred at 88, 100 and 112.
            float posY = centerY - (textRect.Height / 2f);
            // With no rows nothing is drawn. layoutBounds keeps X and Y at 0 and takes the row
            // height here and each row's width inside the loops.
            if (0 < target.m_iRowCount)
            {
                layoutBounds.Height = target.m_fRowHeight;
                if (annotation.m_textStyle.m_shadow.m_style != TextShadowStyle.None)
                {
                    // In the shadow loop, whitespace-only rows are skipped but still move posY
                    // down, so later rows keep their places.
                    for (int i = 0; i < target.m_iRowCount; i++)
                    {
                        string txt = target.m_sRowStrings[i];
                        layoutBounds.Width = target.m_fRowWidths[i];
                        if (i == 0)
                        {
                            posY += layoutBounds.Height / 2f;
                        }
                        float posX;
                        // Multi-line alignment places each row's centre: Left puts its left edge
                        // at the block's left, Right puts its right edge at the block's right, and
                        // any other value centres it.
                        if (annotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Left)
                        {
                            posX = left + (layoutBounds.Width / 2f);
                        }
                        else if (annotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Right)
                        {
                            posX = right - (layoutBounds.Width / 2f);
                        }
                        else
                        {
                            posX = centerX;
                        }
                        FPointF txtPos = new FPointF(posX, posY);
                        posY += layoutBounds.Height;
                        if (!string.IsNullOrWhiteSpace(txt))
                        {
                            // Rotation is skipped for angles that are whole multiples of 360; any
                            // other angle turns the row centre about origin.
                            if ((annotation.m_dAngle % 360.0) != 0.0)
                            {
                                AxisRoundBase.ibktp(origin, ref txtPos, rotationAngle);
                            }
                            if (annotation.m_textStyle.m_shadow.m_style != TextShadowStyle.None)
                            {
                                TextShadow shadow = annotation.m_textStyle.m_shadow;
                                if (annotation.m_textStyle.m_shadow.m_style == TextShadowStyle.DropShadow)
                                {
                                    // The drop shadow is the row drawn once in the shadow colour
                                    // at the shadow offset. Each shadow draw receives a fresh copy
                                    // of the bounds by ref, so nothing the callee does to it
                                    // reaches layoutBounds.
                                    FPointF txtPosition = new FPointF(txtPos.X + shadow.m_offset.m_iX, txtPos.Y + shadow.m_offset.m_iY);
                                    FRectangleF clipBounds = new FRectangleF(layoutBounds.X, layoutBounds.Y, layoutBounds.Width, layoutBounds.Height);
                                    if (annotation.m_bLayerGrouping)
                                    {
                                        RenderingDefinitions.BatchTextDrawItem item = new RenderingDefinitions.BatchTextDrawItem(annotation, null, txt, txtPosition, font, annotation.m_textStyle.m_shadow.qqfef, RenderingDefinitions.Alignment.Near, RenderingDefinitions.Alignment.Near, annotation.m_dAngle, ref clipBounds)
                                        {
                                            m_pnAnchor = pivotPoint
                                        };
                                        annotation.qqgyo.Add(item);
                                    }
                                    else
                                    {
                                        this.m_rd.DrawRotatedString(txt, txtPosition, pivotPoint, font, annotation.m_textStyle.m_shadow.qqfef, annotation.m_dAngle, ref clipBounds);
                                    }
                                }
                                else if (annotation.m_textStyle.m_shadow.m_style == TextShadowStyle.HighContrast)
                                {
                                    // The high-contrast outline draws the row eight times in the
                                    // qqfgr colour, once at each one-pixel neighbour of its
                                    // position, going round from (1, -1) to (0, -1).
                                    int[] offsetsX = new int[] { 1, 1, 1, 0, -1, -1, -1, 0 };
                                    int[] offsetsY = new int[] { -1, 0, 1, 1, 1, 0, -1, -1 };
                                    for (int j = 0; j < 8; j++)
                                    {
                                        FRectangleF clipBounds = new FRectangleF(layoutBounds.X, layoutBounds.Y, layoutBounds.Width, layoutBounds.Height);
                                        FPointF txtPosition = new FPointF(txtPos.X + offsetsX[j], txtPos.Y + offsetsY[j]);
                                        if (annotation.m_bLayerGrouping)
                                        {
                                            RenderingDefinitions.BatchTextDrawItem item2 = new RenderingDefinitions.BatchTextDrawItem(annotation, null, txt, txtPosition, font, annotation.m_textStyle.m_shadow.qqfgr, RenderingDefinitions.Alignment.Near, RenderingDefinitions.Alignment.Near, annotation.m_dAngle, ref clipBounds)
                                            {
                                                m_pnAnchor = pivotPoint
                                            };
                                            annotation.qqgyo.Add(item2);
                                        }
                                        else
                                        {
                                            this.m_rd.DrawRotatedString(txt, txtPosition, pivotPoint, font, annotation.m_textStyle.m_shadow.qqfgr, annotation.m_dAngle, ref clipBounds);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // posY is reset to the top of the block so the main rows land exactly on top
                    // of their shadows.
                    posY = centerY - (textRect.Height / 2f);
                }
                for (int k = 0; k < target.m_iRowCount; k++)
                {
                    string row = target.m_sRowStrings[k];
                    layoutBounds.Width = target.m_fRowWidths[k];
                    if (k == 0)
                    {
                        posY += layoutBounds.Height / 2f;
                    }
                    float rowX;
                    if (annotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Left)
                    {
                        rowX = left + (layoutBounds.Width / 2f);
                    }
                    else if (annotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Right)
                    {
                        rowX = right - (layoutBounds.Width / 2f);
                    }
                    else
                    {
                        rowX = centerX;
                    }
                    FPointF rowPosition = new FPointF(rowX, posY);
                    posY += layoutBounds.Height;
                    if (!string.IsNullOrWhiteSpace(row))
                    {
                        if ((annotation.m_dAngle % 360.0) != 0.0)
                        {
                            AxisRoundBase.ibktp(origin, ref rowPosition, rotationAngle);
                        }
                        // With layer grouping, the row is queued in qqgyo as a batch item carrying
                        // the same pivot. Otherwise DrawRotatedString draws it at once with
                        // layoutBounds passed by ref.
                        if (annotation.m_bLayerGrouping)
                        {
                            RenderingDefinitions.BatchTextDrawItem item3 = new RenderingDefinitions.BatchTextDrawItem(annotation, null, row, rowPosition, font, annotation.m_textStyle.qqfef, RenderingDefinitions.Alignment.Near, RenderingDefinitions.Alignment.Near, annotation.m_dAngle, ref layoutBounds)
                            {
                                m_pnAnchor = pivotPoint
                            };
                            annotation.qqgyo.Add(item3);
                        }
                        else
                        {
                            this.m_rd.DrawRotatedString(row, rowPosition, pivotPoint, font, annotation.m_textStyle.qqfef, annotation.m_dAngle, ref layoutBounds);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Draws each rectangle with the fill at the same index, so fills must have at least as
        /// many entries as rects. Each rectangle is centre-anchored and drawn with an inner border
        /// of the given width and colour. directDraw is passed through, and its negation is the
        /// fourth argument to khrvm.
        /// </summary>
        private void khryc(List<FRectangleF> rects, List<Fill> fills, double angle, float borderWidth, RenderingDefinitions.ColorRD borderColor, bool directDraw)
        {
            int count = rects.Count;
            FRectangleF clipRect = this.m_rd.GetClipRect();
            float clipLeft = clipRect.Left;
            float clipTop = clipRect.Top;
            float clipRight = clipRect.Right;
            float clipBottom = clipRect.Bottom;
            for (int i = 0; i < count; i++)
            {
                FRectangleF rect = rects[i];
                // Only an unrotated rectangle is skipped for lying wholly outside the current
                // clip. The tests are strict, so a rectangle touching an edge is still drawn. For
                // example, with a clip of (0, 0, 800, 600), a rectangle at x 810 is skipped.
                bool outside = ((((rect.Right < clipLeft) || (clipRight < rect.Left)) || ((rect.Bottom < clipTop) || (clipBottom < rect.Top))) && (angle == 0.0));
                if (!outside)
                {
                    Fill fillStyle = fills[i];
                    FPointF anchor = new FPointF(0.5f, 0.5f);
                    this.khrvm(rect, anchor, fillStyle, !directDraw, clipRect, angle, BorderType.Inner, borderWidth, borderColor, borderColor, directDraw);
                }
            }
        }
    }
}

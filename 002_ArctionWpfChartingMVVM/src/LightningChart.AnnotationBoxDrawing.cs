/*
 * Draws one XY annotation box and its parts. DrawAnnotationBox first makes sure the annotation's
 * view-dependent properties, axes and vertex coordinates are ready. It then picks a clip rectangle
 * and an optional mask of areas to exclude, built by graphFrameLimitsDrawData, and draws the
 * shadow, pointer and extension lines, fill, border, text and point markers in that order.
 * iXAxisIndex selects one of two parallel sets of coordinates and draw data on the annotation:
 * index 0 uses the plain fields and any other index uses the Zoom1 or Right variants. _DrawString
 * lays out the annotation's precomputed text rows, and _FillCalloutColorGroups draws rectangles
 * with matching fills; clip rectangle, stencil and anti-aliasing are set and reset around each
 * stage, so the stage order matters.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;

using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.Wpf.ChartingMVVM.Annotations;
using Arction.Wpf.ChartingMVVM.Axes;
using RD = Arction.RenderingDefinitions;

namespace Arction.Wpf.ChartingMVVM
{
    public sealed partial class LightningChart : ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Returns RectangleRD.Empty when nothing is drawn: when vertex coordinates cannot be
        /// calculated, or when pattern properties are given, rectLimits has negative width and the
        /// annotation is either limited inside graph margins or misses its axis area. Otherwise it
        /// draws and returns rectLimits unchanged, since the method never writes to it.
        /// </summary>
        RectangleRD DrawAnnotationBox(double x, double y, int iXAxisIndex, int iYAxisIndex, RectangleRD rectLimits, AnnotationXY ann, DataPatternProperties patternProperties = null)
        {
            // View-dependent properties are assigned lazily here because every later step reads
            // coordinates and styles that depend on them.
            if (!ann.DataSpacePropertiesAssigned(m_viewXY))
            {
                ann._AssignViewTypeDependentProperties(m_viewXY);
            }
            if (ann.m_textStyle != null)
            {
                ann.m_textStyle._AssignViewTypeDependentProperties(ann);
            }
            // Each axis is resolved from its stored index only while still unset; later steps read
            // m_X_AxisUsed for scroll mode, break styles and clip rectangles.
            if (ann.m_X_AxisUsed == null)
            {
                ann._AssignXAxisProperty(ann.m_iAssignXAxisIndex);
            }
            if (ann.m_Y_AxisUsed == null)
            {
                ann._AssignYAxisProperty(ann.m_iAssignYAxisIndex);
            }

            // If vertex coordinates cannot be produced for this axis index and pattern, drawing
            // stops before any drawing state is touched.
            if (!ann._VertexCoordsCalculated(iXAxisIndex, iYAxisIndex, patternProperties))
                return RectangleRD.Empty;

            if (patternProperties != null)
            {
                // A negative rectLimits width triggers an extra visibility test. An annotation
                // limited inside graph margins is dropped at once; otherwise its rectangle is
                // tested against the axis area.
                if (rectLimits.Width < 0)
                {
                    if (ann.m_bLimitInsideGraphMargins)
                    {
                        return RD.RectangleRD.Empty;
                    }
                    else
                    {
                        PointFloat point = ann._PatternLocation_Calc(patternProperties.DataLabelSource, patternProperties.DataLabelMember, 0);
                        SizeFloat valueSize = ann._ValueSize_Calc(patternProperties.DataLabelSource, patternProperties.DataLabelMember, 0);
                        // The test rectangle is centred on the pattern location: a point (100, 50)
                        // with value size 40 x 20 gives (80, 40, 40, 20).
                        RectangleRD rectAnnotation = new RectangleRD(point.X - valueSize.Width / 2, point.Y - valueSize.Height / 2, valueSize.Width, valueSize.Height);
                        if (ann.m_X_AxisUsed != null)
                        {
                            // Index 0 tests the rotated rectangle against
                            // m_rectScreenExterior_AtZoom1 and index 1 tests it against
                            // m_rectSweepVirtualClipping. With no overlap nothing is drawn, and
                            // any other index skips the test.
                            if (iXAxisIndex == 0 && !MathRoutines.RectanglesOverlap(rectAnnotation, ann.m_dAngle, ann.m_X_AxisUsed.m_rectScreenExterior_AtZoom1, 0))
                                return RD.RectangleRD.Empty;
                            if (iXAxisIndex == 1 && !MathRoutines.RectanglesOverlap(rectAnnotation, ann.m_dAngle, ann.m_X_AxisUsed.m_rectSweepVirtualClipping, 0))
                                return RD.RectangleRD.Empty;
                        }
                    }
                }

                // AxisValuesBoundaries sizing recomputes vertex coordinates from the pattern.
                // Every other sizing computes coordinates in the pattern-dependent system from the
                // data label source and member.
                if (ann.m_sizing == AnnotationXYSizing.AxisValuesBoundaries)
                    ann._VertexCoords_Calc(patternProperties, iXAxisIndex,false);
                else
                    ann._CoordistesInPatternDependentCoordSystem_Calc(patternProperties.DataLabelSource, patternProperties.DataLabelMember, iXAxisIndex);
            }
            else
            {
                // Without pattern properties, coordinates are recomputed from x and y only when
                // flagged invalid for this index; otherwise the cached values are reused.
                if (ann.m_bCoordinatesInvalidated[iXAxisIndex])
                {
                    ann._CoordistesInPatternDependentCoordSystem_Calc(x, y, iXAxisIndex);
                }
            }

            AxisX xAxisUsed = null;
            bool clipData = false;
            XAxisScrollMode scrollMode = XAxisScrollMode.None;

            if (ann.m_X_AxisUsed != null)
            {
                xAxisUsed = ann.m_X_AxisUsed;
                scrollMode = xAxisUsed.m_enumScrollMode;
                // Break clipping applies only when all four hold: the axis has break styles for
                // this index, the annotation clips on scale breaks, the index is 0, and the axis
                // does not scroll.
                clipData = xAxisUsed._HasBreakStyles(iXAxisIndex) && ann.m_bClipOnScaleBreak && iXAxisIndex == 0 && scrollMode == XAxisScrollMode.None;
            }

            // The default clip covers the whole rdxke by rdxkd area from the origin.
            // rectClipForDrawing is kept separately because the helper below may give it a
            // different value.
            RectangleRD rectClip = new RectangleRD(0, 0, rdxke, rdxkd);
            RectangleRD rectClipForDrawing = rectClip;
            DrawData limitsDrawData = null;
            // In the simple case (non-sweeping axis, no break clipping, limited inside margins)
            // the axis exterior rectangle is the clip and no mask is built. Otherwise
            // graphFrameLimitsDrawData may change both clip rectangles by ref and returns a mask,
            // or null when nothing needs excluding.
            if (xAxisUsed != null
                && (scrollMode == XAxisScrollMode.None || scrollMode == XAxisScrollMode.Scrolling)
                && !clipData && ann.m_bLimitInsideGraphMargins)
            {
                rectClip = xAxisUsed.m_rectScreenExterior_AtZoom1;
                rectClipForDrawing = rectClip;
            }
            else
            {
                limitsDrawData = graphFrameLimitsDrawData(iXAxisIndex, iYAxisIndex, ann, patternProperties, clipData, ref rectClip, ref rectClipForDrawing, true);
            }

            DrawData shadowDrawData = null;
            DrawData vertexDrawData = null;
            DrawData extensionLineForVisibilityDrawData = null;
            DrawData extensionLineDrawDataForTransparentBorderFilling = null;
            DrawData annBoxForFilling = null;
            DrawData annBoxDrawData = null;
            DrawData annBoxDrawDataForTransparentBorderFilling = null;
            DrawData selectablePointsDrawData = null;
            DrawData extensionLinePointsDrawData = null;
            DrawData[] extensionLineDrawData = null;
            DrawData annBoxForBorder = null;

            PointFloat pnCoords;
            SizeFloat size;
            PointFloat pnTextLocation, pnTextAnchor;

            // All later drawing reads these locals, so this is the one place where the index
            // chooses between the plain set and the Zoom1 or Right set.
            if (iXAxisIndex == 0)
            {
                pnCoords = ann.m_coords;
                size = ann.m_annotationSize;
                pnTextLocation = ann.m_textLocation;
                pnTextAnchor = ann.m_textAnchor;

                shadowDrawData = ann.m_annotationShadowMidDrawData;
                vertexDrawData = ann.m_pointerDrawData;
                extensionLineForVisibilityDrawData = ann.m_lineDrawDataForVisibility;
                extensionLineDrawDataForTransparentBorderFilling = ann.m_linesDrawDataForBorderTransparentFilling;
                annBoxForFilling = ann.m_annotationBoxForFillingDrawData;
                annBoxDrawData = ann.m_annotationBoxMidDrawData;
                annBoxDrawDataForTransparentBorderFilling = ann.m_annotationBoxMidDrawData_TransparentFillingTransparentBorder;
                selectablePointsDrawData = ann.m_selectablePointsDrawData;
                extensionLinePointsDrawData = ann.m_linesPointsDrawData;
                extensionLineDrawData = ann.m_linesDrawData;
                annBoxForBorder = ann.m_annotationBoxForBorderDrawData;
            }
            else
            {
                pnCoords = ann.m_coordsZoom1;
                size = ann.m_annotationSizeZoom1;
                pnTextLocation = ann.m_textLocationZoom1;
                pnTextAnchor = ann.m_textAnchorZoom1;

                shadowDrawData = ann.m_annotationShadowRightDrawData;
                vertexDrawData = ann.m_pointerDrawDataRight;
                extensionLineForVisibilityDrawData = ann.m_lineRightDrawDataForMouseVisibility;
                extensionLineDrawDataForTransparentBorderFilling = ann.m_linesRightDrawDataForBorderTransparentFilling;
                annBoxForFilling = ann.m_annotationBoxForFillingDrawDataRight;
                annBoxDrawData = ann.m_annotationBoxRightDrawData;
                annBoxDrawDataForTransparentBorderFilling = ann.m_annotationBoxRightDrawData_TransparentFillingTransparentBorder;
                selectablePointsDrawData = ann.m_selectablePointsDrawDataRight;
                extensionLinePointsDrawData = ann.m_linesPointsDrawDataRight;
                extensionLineDrawData = ann.m_linesDrawDataRight;
                annBoxForBorder = ann.m_annotationBoxForBorderDrawDataRight;
            }

            // A shadow is drawn only for non-Arrow styles, only when visible, and only when draw
            // data exists. It is the box rectangle moved by the shadow offset: coords (200, 100),
            // size 80 x 40 and offset (3, 3) give (163, 83, 80, 40).
            if (ann.m_style != AnnotationStyle.Arrow && ann.m_shadow.m_bVisible)
            {
                if (shadowDrawData != null)
                {
                    RectangleRD rectShadow = new RectangleRD(
                        pnCoords.X - (size.Width / 2) + ann.m_shadow.m_offset.m_iX,
                        pnCoords.Y - (size.Height / 2) + ann.m_shadow.m_offset.m_iY,
                        size.Width,
                        size.Height);

                    // The temporary solid fill is used for this one call and disposed right after.
                    Fill fillShadow = new Fill(null);
                    fillShadow.m_color = ann.m_shadow.m_color;
                    fillShadow.m_enumGradientFillType = GradientFill.Solid;
                    m_rd.SetClipRect(rectClip);
                    m_rd.EnableAntiAlias(true);
                    // The stencil is cleared, marked from the shadow draw data and then has the
                    // limits areas removed before the callout shape is drawn. It is disabled
                    // straight afterwards so later stages start without it.
                    m_rd.ClearStencil(rdxmq, 0);
                    m_rd.DrawDataAsStencil(shadowDrawData);
                    m_rd.ClearDataFromStencil(limitsDrawData);
                    _DrawCalloutType(rectShadow, ann.m_rotationAnchor, fillShadow, false, RectangleRD.Empty, ann.m_dAngle, BorderType.None, 0, ColorRD.Transparent, ColorRD.Transparent, true);
                    m_rd.DisableStencil();
                    m_rd.EnableAntiAlias(false);
                    fillShadow.Dispose();
                }
            }

            // The pointer and extension lines use rectClipForDrawing, which in sweeping mode can
            // differ from rectClip.
            if (vertexDrawData != null)
            {
                m_rd.SetClipRect(rectClipForDrawing);
                bool aa = ann.m_lineStyleArrow.m_enumAntiAliasing != LineAntialias.None;
                if (aa)
                {
                    m_rd.EnableAntiAlias(true);
                }
                // When data space is supported and fill draw data exists, the stencil is marked
                // from rdxqx if the annotation is limited inside margins, or from rdxqy otherwise.
                // The box's fill area and any limits areas are then removed from it before the
                // pointer is drawn.
                if (ann.DataSpaceSupported() && annBoxForFilling != null)
                {
                    m_rd.ClearStencil(rdxmq, 0);
                    if (ann.m_bLimitInsideGraphMargins)
                    {
                        m_rd.DrawDataAsStencil(rdxqx);
                    }
                    else
                    {
                        m_rd.DrawDataAsStencil(rdxqy);
                    }
                    m_rd.ClearDataFromStencil(annBoxForFilling);
                    if (limitsDrawData != null)
                    {
                        m_rd.ClearDataFromStencil(limitsDrawData);
                    }
                }
                else if (limitsDrawData != null)
                {
                    // Without fill draw data, clipping falls back to the limits mask through
                    // _EnableAnnBoxClipping, and only if a mask exists.
                    _EnableAnnBoxClipping(ann, limitsDrawData);
                }
                m_rd.DrawWithDrawData(vertexDrawData);
                if (extensionLineForVisibilityDrawData != null)
                {
                    m_rd.DrawWithDrawData(extensionLineForVisibilityDrawData);
                }
                if (extensionLineDrawDataForTransparentBorderFilling != null)
                {
                    m_rd.DrawWithDrawData(extensionLineDrawDataForTransparentBorderFilling);
                }
                // This is called whichever branch ran above, with the same two draw data objects
                // that decided the clipping.
                _DisableAnnBoxClipping(annBoxForFilling, limitsDrawData);
                if (aa)
                {
                    m_rd.EnableAntiAlias(false);
                }
            }
            // The box itself is clipped with rectClip again after the lines used
            // rectClipForDrawing.
            m_rd.SetClipRect(rectClip);
            // With break clipping active, box, border, text and markers are all skipped unless the
            // annotation asks to be drawn on scale breaks.
            if (!clipData || ann.m_bDrawOnScaleBreak)
            {
                if (annBoxForFilling != null)
                {
                    // When the border is visible and the style is not Arrow, the flag name says
                    // border lines belong to the solid mesh. Anti-aliasing is switched on for the
                    // fill only in the other case.
                    bool bBorderLinesDrawnAsPartOfSolidMeshDrawData = ann.m_bBorderVisible && ann.m_style != AnnotationStyle.Arrow;
                    if (!bBorderLinesDrawnAsPartOfSolidMeshDrawData)
                        m_rd.EnableAntiAlias(true);
                    m_rd.ClearStencil(rdxmq, 0);
                    m_rd.DrawDataAsStencil(annBoxForFilling);

                    if (bBorderLinesDrawnAsPartOfSolidMeshDrawData)
                    {
                        if (annBoxDrawDataForTransparentBorderFilling != null)
                        {
                            // Only the three rounded styles add the transparent-border draw data
                            // to the stencil on top of the fill area.
                            if (ann.m_style == AnnotationStyle.RoundedCallout || ann.m_style == AnnotationStyle.RoundedRectangle || ann.m_style == AnnotationStyle.RoundedRectangleArrow)
                            {
                                m_rd.DrawDataAsStencil(annBoxDrawDataForTransparentBorderFilling);
                            }
                        }
                    }

                    if (!bBorderLinesDrawnAsPartOfSolidMeshDrawData)
                        m_rd.EnableAntiAlias(!bBorderLinesDrawnAsPartOfSolidMeshDrawData);

                    Fill fill = ann.m_fill;
                    RectFillStyle fillStyleOld = fill.m_enumStyle;
                    // The fill is drawn only for a non-Empty style when data space is supported.
                    // The else branch writes back the same style value.
                    if (fillStyleOld != RectFillStyle.Empty && ann.DataSpaceSupported())
                    {
                        // Bitmap fills use linear minification and magnification filtering on
                        // sampler 0.
                        if (fillStyleOld == RectFillStyle.Bitmap)
                        {
                            m_rd.SetSamplerState(0, RD.SamplerState.MinFilter, RD.TextureFilter.Linear);
                            m_rd.SetSamplerState(0, RD.SamplerState.MagFilter, RD.TextureFilter.Linear);
                        }
                        // The callout rectangle is centred on pnCoords, the same geometry as the
                        // shadow but without the offset.
                        RectangleRD rectAnnotation = new RectangleRD(pnCoords.X - (size.Width / 2), pnCoords.Y - (size.Height / 2), size.Width, size.Height);
                        // For a centred bitmap layout the callout is first filled as ColorOnly,
                        // then the image is drawn separately into the annotation's image clip
                        // rectangle. The style is restored afterwards so the Fill keeps its
                        // configured value.
                        bool callImageDrawingLocal = fillStyleOld == RectFillStyle.Bitmap && fill.m_bitmapFill != null && fill.m_bitmapFill.m_enumLayout == BitmapFillLayout.Center;
                        if (callImageDrawingLocal)
                        {
                            fill.m_enumStyle = RectFillStyle.ColorOnly;
                        }
                        m_rd.ClearDataFromStencil(limitsDrawData);
                        _DrawCalloutType(rectAnnotation, ann.m_rotationAnchor, fill, true, rectClip, ann.m_dAngle, BorderType.None, 0, ColorRD.Transparent, ColorRD.Transparent, true);
                        if (callImageDrawingLocal)
                        {
                            RectangleRD rectImageDst;
                            if (iXAxisIndex == 0)
                            {
                                rectImageDst = ann.m_imageClipRect;
                            }
                            else
                            {
                                rectImageDst = ann.m_imageClipRectZoom1;
                            }
                            // The destination is truncated to whole numbers, so (10.7, 5.2, 30.9,
                            // 20.1) becomes (10, 5, 30, 20). The unrounded rectangle is passed
                            // along with it.
                            RectangleRD rectImageDstClippedFixed = new RectangleRD((int)rectImageDst.Left, (int)rectImageDst.Top, (int)rectImageDst.Width, (int)rectImageDst.Height);
                            // The texture is created on first use, when the handle is still
                            // negative, and the handle is stored on the bitmap fill so later draws
                            // reuse it.
                            if (fill.m_bitmapFill.m_iHandle < 0)
                            {
                                fill.m_bitmapFill.m_iHandle = m_rd.CreateTexture(fill.m_bitmapFill.m_image, fill.m_bitmapFill.m_iImageAlpha);
                            }
                            rdxmf = m_rd.DrawRotatedTexturedRect(rectImageDstClippedFixed, rectImageDst, fill.m_bitmapFill.m_iHandle, fill.m_bitmapFill.m_enumLayout, fill.m_bitmapFill.m_sizeImage, fill.m_bitmapFill.m_scaleCoordinatesForSizingImage, fill.m_bitmapFill.m_rectImageParts, ann.m_dAngle, 0);
                        }
                        fill.m_enumStyle = fillStyleOld;

                        // A hover overlay is drawn when the mouse is over the annotation and
                        // highlighting is Blink or Simple. Blink takes its colour from rdxjh and
                        // increments rdxjz on each draw; Simple uses the default orange.
                        if (ann.m_mouseOverState != MouseOverState.None && (ann.m_mouseHighlight == Highlight.Blink || ann.m_mouseHighlight == Highlight.Simple))
                        {
                            ColorRD mouseHighlightClr = DefaultColors.ColChartsDefOrange.ToSharpDx();
                            if (ann.m_mouseHighlight == Highlight.Blink)
                            {
                                mouseHighlightClr = rdxjh;
                                rdxjz++;
                            }
                            else if (ann.m_mouseHighlight == Highlight.Simple)
                            {
                                mouseHighlightClr = DefaultColors.ColChartsDefOrange.ToSharpDx();
                            }

                            Fill animationFill = new Fill(null);
                            // Alpha 100 out of 255 lets the box fill show through the overlay,
                            // which is drawn over the same rotated rectangle.
                            animationFill.m_color = ColorRD.FromArgb(100, mouseHighlightClr);
                            animationFill.m_enumStyle = RectFillStyle.ColorOnly;
                            animationFill.m_enumGradientFillType = GradientFill.Solid;
                            _DrawCalloutType(rectAnnotation, ann.m_rotationAnchor, animationFill, true, rectClip, ann.m_dAngle, BorderType.None, 0, ColorRD.Transparent, ColorRD.Transparent, true);
                            animationFill.Dispose();
                        }
                    }
                    else
                    {
                        fill.m_enumStyle = fillStyleOld;
                    }

                    // The stencil is disabled whether or not the fill branch drew anything,
                    // because it was enabled before that branch.
                    m_rd.DisableStencil();
                }
                if (ann.m_bBorderVisible && ann.m_style != AnnotationStyle.Arrow)
                {
                    if (annBoxDrawData != null)
                    {
                        // Border anti-aliasing follows the border line style and is switched off
                        // again only if it was switched on.
                        bool antiAlias = ann.m_lineStyleBorder.m_enumAntiAliasing != LineAntialias.None;
                        m_rd.EnableAntiAlias(antiAlias);
                        _DrawBorder(iXAxisIndex, ann, annBoxDrawData, limitsDrawData);
                        if (antiAlias)
                        {
                            m_rd.EnableAntiAlias(false);
                        }
                    }
                }

                if (!clipData || ann.m_bDrawOnScaleBreak)
                {
                    if (ann.m_textStyle.m_bVisible)
                    {
                        // The text is clipped by the annotation box clipping, and the stencil is
                        // disabled afterwards only when that call reports it enabled clipping.
                        bool test = _EnableAnnBoxClipping(ann, limitsDrawData);
                        _DrawString(ann, pnTextLocation, pnTextAnchor);
                        if (test) // Disable clipping.
                        {
                            m_rd.DisableStencil();
                        }
                    }
                }

                // Draw selected point markers.
                if (ann.m_bDrawSelectablePoints || ann.m_visiblePoint != VisiblePoint.None)
                {
                    // Markers are drawn with anti-aliasing under the same box clipping. The clip
                    // rectangle is set to rectClip before each helper, and each helper receives
                    // 50.
                    m_rd.EnableAntiAlias(true);
                    bool test = _EnableAnnBoxClipping(ann, limitsDrawData);
                    m_rd.SetClipRect(rectClip);
                    if (selectablePointsDrawData != null)
                    {
                        _DrawSelectablePoints(ann, ref selectablePointsDrawData, 50);
                    }
                    m_rd.SetClipRect(rectClip);
                    _DrawExtensionLinePoints(ann, ref extensionLinePointsDrawData, extensionLineDrawData, 50);
                    if (annBoxForBorder != null)
                    {
                        _DrawConnectorLineBoxPoints(ann, ref annBoxForBorder, 50);
                    }
                    if (test) // Disable clipping.
                    {
                        m_rd.DisableStencil();
                    }
                    m_rd.EnableAntiAlias(false);
                }
            }

            // An annotation limited inside margins leaves the clip rectangle set to Empty after it
            // is drawn.
            if (ann.m_bLimitInsideGraphMargins)
            {
                m_rd.SetClipRect(RD.RectangleRD.Empty);
            }
            // The limits mask is created fresh on each call of this method and is disposed here
            // once drawing is done.
            if (limitsDrawData != null)
            {
                limitsDrawData.Dispose();
            }
            return rectLimits;
        }
        /// <summary>
        /// Creates draw data of the graph areas that lie outside the limits of the annotation.
        /// </summary>
        DrawData graphFrameLimitsDrawData(int iXAxisIndex, int iYAxisIndex, AnnotationXY annotation, DataPatternProperties patternProperties, bool clipData, ref RectangleRD rectClip, ref RectangleRD rectClipForDrawing, bool useRenderingEngine)
        {
            // Rectangles collected here together form the mask of areas to exclude; the capacity
            // of 10 covers the most this method adds.
            List<RectangleRD> listRectangles = new List<RectangleRD>(10);
            // Four bands cover everything outside m_rectGraphMargins within the rdxke by rdxkd
            // area. For margins from (50, 30) to (750, 550) in an 800 x 600 area: left (0, 0, 50,
            // 600), top (50, 0, 700, 30), right (750, 0, 50, 600), bottom (50, 550, 700, 50).
            if (annotation.m_bLimitInsideGraphMargins)
            {
                RectangleRD rectLeft = new RectangleRD
                (
                    0,
                    0,
                    m_viewXY.m_rectGraphMargins.Left,
                    rdxkd
                );
                RectangleRD rectTop = new RectangleRD
                (
                    m_viewXY.m_rectGraphMargins.Left,
                    0,
                    m_viewXY.m_rectGraphMargins.Width,
                    m_viewXY.m_rectGraphMargins.Top
                );
                RectangleRD rectRight = new RectangleRD
                (
                    m_viewXY.m_rectGraphMargins.Right,
                    0,
                    rdxke - m_viewXY.m_rectGraphMargins.Right,
                    rectLeft.Height
                );
                RectangleRD rectBottom = new RectangleRD
                (
                    m_viewXY.m_rectGraphMargins.Left,
                    m_viewXY.m_rectGraphMargins.Bottom,
                    rectTop.Width,
                    rdxkd - m_viewXY.m_rectGraphMargins.Bottom
                );
                listRectangles.AddRange(new RectangleRD[] { rectLeft, rectTop, rectRight, rectBottom });
            }
            // Sweeping axes get their own clipping; the pattern-rectangle branch below runs only
            // when the axis does not sweep.
            if (annotation.m_X_AxisUsed != null && annotation.m_X_AxisUsed.m_enumScrollMode == XAxisScrollMode.Sweeping)
            {
                // With X index 0 and Y index 1, the clip is widened horizontally to the full rdxke
                // width instead of excluding any sweep areas.
                if (iXAxisIndex == 0 && iYAxisIndex == 1)
                {
                    rectClip.X = 0;
                    rectClip.Width = rdxke;
                }
                else
                {
                    // Sweep exclusion removes the parts of the graph margins outside the visible
                    // axis areas. With no exterior width, the areas left and right of the sweep
                    // rectangle are excluded; with no sweep width, the areas around the exterior
                    // rectangle are excluded; with both, only the gap between them is excluded.
                    if (annotation.m_bClipWhenXAxisSweeping)
                    {
                        if (annotation.m_X_AxisUsed.m_rectScreenExterior_AtZoom1.Width <= 0)
                        {
                            RectangleRD left = new RectangleRD
                            (
                                m_viewXY.m_rectGraphMargins.Left,
                                m_viewXY.m_rectGraphMargins.Top,
                                annotation.m_X_AxisUsed.m_rectSweepVirtualClipping.Left - m_viewXY.m_rectGraphMargins.Left,
                                m_viewXY.m_rectGraphMargins.Height
                            );
                            RectangleRD right = new RectangleRD
                            (
                                annotation.m_X_AxisUsed.m_rectSweepVirtualClipping.Right,
                                left.Top,
                                m_viewXY.m_rectGraphMargins.Right - annotation.m_X_AxisUsed.m_rectSweepVirtualClipping.Right,
                                left.Height
                            );
                            listRectangles.Add(left);
                            listRectangles.Add(right);
                        }
                        else if (annotation.m_X_AxisUsed.m_rectSweepVirtualClipping.Width <= 0)
                        {
                            RectangleRD left = new RectangleRD
                            (
                                m_viewXY.m_rectGraphMargins.Left,
                                m_viewXY.m_rectGraphMargins.Top,
                                annotation.m_X_AxisUsed.m_rectScreenExterior_AtZoom1.Left - m_viewXY.m_rectGraphMargins.Left,
                                m_viewXY.m_rectGraphMargins.Height
                            );
                            RectangleRD right = new RectangleRD
                            (
                                annotation.m_X_AxisUsed.m_rectScreenExterior_AtZoom1.Right,
                                left.Top,
                                m_viewXY.m_rectGraphMargins.Right - annotation.m_X_AxisUsed.m_rectScreenExterior_AtZoom1.Right,
                                left.Height
                            );
                            listRectangles.Add(left);
                            listRectangles.Add(right);
                        }
                        else
                        {
                            // The gap's side depends on m_bReversed. Reversed runs from the
                            // exterior rectangle's right edge to the sweep rectangle's left edge;
                            // otherwise it runs from the sweep rectangle's right edge to the
                            // exterior rectangle's left edge.
                            if (annotation.m_X_AxisUsed.m_bReversed)
                            {
                                RectangleRD addNoScroll = new RectangleRD
                                (
                                    annotation.m_X_AxisUsed.m_rectScreenExterior_AtZoom1.Right,
                                    m_viewXY.m_rectGraphMargins.Top,
                                    annotation.m_X_AxisUsed.m_rectSweepVirtualClipping.Left - annotation.m_X_AxisUsed.m_rectScreenExterior_AtZoom1.Right,
                                    m_viewXY.m_rectGraphMargins.Height
                                );
                                listRectangles.Add(addNoScroll);
                            }
                            else
                            {
                                RectangleRD addNoScroll = new RectangleRD
                                (
                                    annotation.m_X_AxisUsed.m_rectSweepVirtualClipping.Right,
                                    m_viewXY.m_rectGraphMargins.Top,
                                    annotation.m_X_AxisUsed.m_rectScreenExterior_AtZoom1.Left - annotation.m_X_AxisUsed.m_rectSweepVirtualClipping.Right,
                                    m_viewXY.m_rectGraphMargins.Height
                                );
                                listRectangles.Add(addNoScroll);
                            }
                        }
                    }
                }
                // Y index 2 sets the horizontal clip range from the sweep rectangle, then forces
                // full rdxkd height and copies the result into rectClipForDrawing.
                if (iYAxisIndex == 2)
                {
                    bool scrollRight = annotation.m_X_AxisUsed.m_bReversed;
                    if (iXAxisIndex == 0)
                    {
                        // With index 0 and a reversed axis, the clip runs from 0 to the sweep
                        // rectangle's left edge while the exterior area has width. Otherwise it
                        // falls back to the full area.
                        if (scrollRight)
                        {
                            if (0 < annotation.m_X_AxisUsed.m_rectScreenExterior_AtZoom1.Width)
                            {
                                rectClip.X = 0;
                                rectClip.Width = annotation.m_X_AxisUsed.m_rectSweepVirtualClipping.Left;
                            }
                            else
                            {
                                rectClip = new RD.RectangleRD(0, 0, rdxke, rdxkd);
                            }
                        }
                        else
                        {
                            // With index 0 and a non-reversed axis, both areas need width. The
                            // clip then starts at the sweep rectangle's right edge and runs to
                            // rdxke: a right edge of 300 with rdxke 800 gives X 300 and width 500.
                            if (0 < annotation.m_X_AxisUsed.m_rectScreenExterior_AtZoom1.Width && 0 < annotation.m_X_AxisUsed.m_rectSweepVirtualClipping.Width)
                            {
                                rectClip.X = annotation.m_X_AxisUsed.m_rectSweepVirtualClipping.Right;
                                rectClip.Width = rdxke - rectClip.X;
                            }
                            else
                            {
                                rectClip = new RD.RectangleRD(0, 0, rdxke, rdxkd);
                            }
                        }
                    }
                    else
                    {
                        // For other X indices the sides swap: a reversed axis clips from the sweep
                        // rectangle's right edge to rdxke, and otherwise from 0 to that same right
                        // edge.
                        if (scrollRight)
                        {
                            rectClip.X = annotation.m_X_AxisUsed.m_rectSweepVirtualClipping.Right;
                            rectClip.Width = rdxke - rectClip.X;
                        }
                        else
                        {
                            rectClip.X = 0;
                            rectClip.Width = annotation.m_X_AxisUsed.m_rectSweepVirtualClipping.Right;
                        }
                    }
                    rectClip.Y = 0;
                    rectClip.Height = rdxkd;
                    rectClipForDrawing = rectClip;
                }
            }
            else if (patternProperties != null)
            {
                // For pattern annotations limited inside margins, the pattern rectangle becomes
                // the clip. Under break clipping, the strip left of it and a strip from its right
                // edge with width rdxke are excluded.
                if (annotation.m_bLimitInsideGraphMargins)
                    rectClip = patternProperties.m_rect;
                rectClipForDrawing = rectClip;
                if (clipData)
                {
                    listRectangles.Add(new RectangleRD(0, 0, patternProperties.m_rect.X, rdxkd));
                    listRectangles.Add(new RectangleRD(patternProperties.m_rect.Right, 0, rdxke, rdxkd));
                }
            }
            // Null is returned when there is nothing to exclude. useRenderingEngine chooses
            // m_rd.MakeRectListDrawData or rdxsi.RectangleListDrawData, both given the same
            // rectangles and white colours; DrawAnnotationBox always passes true.
            if (0 < listRectangles.Count)
            {
                if (useRenderingEngine)
                    return m_rd.MakeRectListDrawData(listRectangles.ToArray(), ColorRD.White, ColorRD.White, RD.Direction.Horizontal, 0, ColorRD.White);
                else
                    return rdxsi.RectangleListDrawData(listRectangles.ToArray(), ColorRD.White, ColorRD.White, RD.Direction.Horizontal, 0, ColorRD.White);
            }
            return null;
        }

        /// <summary>
        /// Rows are taken from the annotation's precomputed row strings and widths. Each row is
        /// centred horizontally by the multi-line alignment, stacked top to bottom, and rotated
        /// about the text location when the angle is not a multiple of 360.
        /// </summary>
        void _DrawString(AnnotationBase ann, PointFloat pnGraphLocationInAnnBoxParentCoordinateSystem, PointFloat pnTextAnchor)
        {
            SharedFont font = ann.m_textStyle.m_sharedFont;
            // The location is truncated toward zero to integers, and the rounded point is also the
            // pivot when row centres are rotated.
            PointFloat pnGraphLocationRounded = new PointFloat((int)pnGraphLocationInAnnBoxParentCoordinateSystem.X, (int)pnGraphLocationInAnnBoxParentCoordinateSystem.Y);
            PointFloat rowCenter;
            BatchTextDrawItem curRow;
            AnnotationBase annBoxAsFilledBox = ann;
            annBoxAsFilledBox.ImplicitRowCountSet(false);
            RectangleRD rectShowableArea = ann.m_shownTextAreaScreenMargins;
            // The anchor moves the text area's centre away from the location: for a 100 x 40 area,
            // anchor (0, 0) gives offset (50, 20), (0.5, 0.5) gives (0, 0), and (1, 1) gives (-50,
            // -20). left and top then mark the area's centre.
            PointFloat valueCenter = new PointFloat(rectShowableArea.Width * (-pnTextAnchor.X + 0.5f), rectShowableArea.Height * (-pnTextAnchor.Y + 0.5f));
            float left = pnGraphLocationRounded.X + MathRoutines.RoundToInt(valueCenter.X);
            float top = pnGraphLocationRounded.Y + MathRoutines.RoundToInt(valueCenter.Y);
            // rowLeft and rowRight are the text area's edges, used only for Left and Right
            // multi-line alignment.
            float colWidthHalf = rectShowableArea.Width / 2;
            float rowLeft = left - colWidthHalf;
            float rowRight = left + colWidthHalf;

            // Every row rotates about its own centre, and ann.m_dAngle in degrees is converted to
            // radians for rotating row centres.
            PointFloat rotAnchorPoint = new PointFloat(0.5f, 0.5f);
            float drAn = SharpDX.MathUtil.DegreesToRadians((float)ann.m_dAngle);
            RectangleRD rowForPositioning = new RectangleRD();
            // rowTop starts at the area's top edge, and the first row adds half a row height. With
            // top 100, area height 60 and row height 20, rows are centred at 80, 100 and 120.
            float rowTop = top - rectShowableArea.Height / 2;
            // With a row count of zero nothing is drawn at all.
            if (0 < annBoxAsFilledBox.m_iRowCount)
            {
                rowForPositioning.Height = annBoxAsFilledBox.m_fRowHeight;
                // All shadow rows are produced in a first pass so they sit beneath the text.
                // rowTop is reset after that pass so the text pass starts from the same place.
                if (ann.m_textStyle.m_shadow.m_style != TextShadowStyle.None)
                {
                    for (int iCurRow = 0; iCurRow < annBoxAsFilledBox.m_iRowCount; iCurRow++)
                    {
                        string filledTextBackgroundRowText = annBoxAsFilledBox.m_sRowStrings[iCurRow];
                        rowForPositioning.Width = annBoxAsFilledBox.m_fRowWidths[iCurRow];
                        if (iCurRow == 0)
                        {
                            rowTop += rowForPositioning.Height / 2;
                        }
                        float horOffset;
                        // Left alignment puts the row's centre half its width inside rowLeft:
                        // rowLeft 50 and width 40 give 70. Right alignment mirrors this from
                        // rowRight, and any other alignment centres on left.
                        if (ann.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Left)
                        {
                            horOffset = rowLeft + rowForPositioning.Width / 2;
                        }
                        else if (ann.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Right)
                        {
                            horOffset = rowRight - rowForPositioning.Width / 2;
                        }
                        else
                        {
                            horOffset = left;
                        }
                        rowCenter = new PointFloat(horOffset, rowTop);
                        rowTop += rowForPositioning.Height;
                        // Blank or whitespace rows draw nothing but still advance rowTop, so the
                        // rows below keep their positions.
                        if (!string.IsNullOrWhiteSpace(filledTextBackgroundRowText))
                        {
                            if (ann.m_dAngle % 360 != 0)
                            {
                                AxisRoundBase.RotatePointInLocalCoords(pnGraphLocationRounded, ref rowCenter, drAn);
                            }

                            if (ann.m_textStyle.m_shadow.m_style != TextShadowStyle.None)
                            {
                                TextShadow shadow = ann.m_textStyle.m_shadow;
                                if (ann.m_textStyle.m_shadow.m_style == TextShadowStyle.DropShadow)
                                {
                                    // The drop shadow is one copy shifted by the shadow offset,
                                    // drawn in the shadow colour.
                                    PointFloat vTextPos = new PointFloat((rowCenter.X + shadow.m_offset.m_iX), (rowCenter.Y + shadow.m_offset.m_iY));
                                    RectangleRD rect = new RectangleRD(rowForPositioning.X, rowForPositioning.Y, rowForPositioning.Width, rowForPositioning.Height);
                                    // With layer grouping, rows are queued as BatchTextDrawItem
                                    // entries in m_rowTextDrawItems with the centre anchor instead
                                    // of being drawn now.
                                    if (ann.m_bLayerGrouping)
                                    {
                                        curRow = new BatchTextDrawItem(ann, null, filledTextBackgroundRowText, vTextPos, font, ann.m_textStyle.m_shadow.m_color, Alignment.Center, Alignment.Center, ann.m_dAngle, ref rect);
                                        curRow.m_pnAnchor = rotAnchorPoint;
                                        ann.m_rowTextDrawItems.Add(curRow);
                                    }
                                    else
                                    {
                                        m_rd.DrawRotatedString(filledTextBackgroundRowText, vTextPos, rotAnchorPoint, font, ann.m_textStyle.m_shadow.m_color, ann.m_dAngle, ref rect);
                                    }
                                }
                                else if (ann.m_textStyle.m_shadow.m_style == TextShadowStyle.HighContrast)
                                {
                                    //            x,  y
                                    int[] column = { 1, 1, 1, 0, -1, -1, -1, 0 }; // 0  1  2
                                    int[] row = { -1, 0, 1, 1, 1, 0, -1, -1 };   // 7  X  3
                                    //                                            // 6  5  4
                                    for (int iCnt = 0; iCnt < 8; iCnt++)
                                    {
                                        RectangleRD rect = new RectangleRD(rowForPositioning.X, rowForPositioning.Y, rowForPositioning.Width, rowForPositioning.Height);
                                        PointFloat vTextPos = new PointFloat((rowCenter.X + column[iCnt]), (rowCenter.Y + row[iCnt]));
                                        if (ann.m_bLayerGrouping)
                                        {
                                            curRow = new BatchTextDrawItem(ann, null, filledTextBackgroundRowText, vTextPos, font, ann.m_textStyle.m_shadow.m_colorHighContrastOpaque, Alignment.Center, Alignment.Center, ann.m_dAngle, ref rect);
                                            curRow.m_pnAnchor = rotAnchorPoint;
                                            ann.m_rowTextDrawItems.Add(curRow);
                                        }
                                        else
                                        {
                                            m_rd.DrawRotatedString(filledTextBackgroundRowText, vTextPos, rotAnchorPoint, font, ann.m_textStyle.m_shadow.m_colorHighContrastOpaque, ann.m_dAngle, ref rect);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    rowTop = top - rectShowableArea.Height / 2;
                }

                // The text pass repeats the row layout and draws in m_textStyle.m_color, passing
                // rowForPositioning itself by ref where the shadow passes passed copies.
                for (int iCurRow = 0; iCurRow < annBoxAsFilledBox.m_iRowCount; iCurRow++)
                {
                    string filledTextBackgroundRowText = annBoxAsFilledBox.m_sRowStrings[iCurRow];
                    rowForPositioning.Width = annBoxAsFilledBox.m_fRowWidths[iCurRow];
                    if (iCurRow == 0)
                    {
                        rowTop += rowForPositioning.Height / 2;
                    }
                    float horOffset;
                    if (ann.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Left)
                    {
                        horOffset = rowLeft + rowForPositioning.Width / 2;
                    }
                    else if (ann.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Right)
                    {
                        horOffset = rowRight - rowForPositioning.Width / 2;
                    }
                    else
                    {
                        horOffset = left;
                    }
                    rowCenter = new PointFloat(horOffset, rowTop);
                    rowTop += rowForPositioning.Height;
                    if (!string.IsNullOrWhiteSpace(filledTextBackgroundRowText))
                    {
                        if (ann.m_dAngle % 360 != 0)
                        {
                            AxisRoundBase.RotatePointInLocalCoords(pnGraphLocationRounded, ref rowCenter, drAn);
                        }
                        if (ann.m_bLayerGrouping)
                        {
                            curRow = new BatchTextDrawItem(ann, null, filledTextBackgroundRowText, rowCenter, font, ann.m_textStyle.m_color, Alignment.Center, Alignment.Center, ann.m_dAngle, ref rowForPositioning);
                            curRow.m_pnAnchor = rotAnchorPoint;
                            ann.m_rowTextDrawItems.Add(curRow);
                        }
                        else
                        {
                            m_rd.DrawRotatedString(filledTextBackgroundRowText, rowCenter, rotAnchorPoint, font, ann.m_textStyle.m_color, ann.m_dAngle, ref rowForPositioning);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// rectangles and fills are parallel lists read by the same index, so fills needs at least
        /// as many items as rectangles.
        /// </summary>
        void _FillCalloutColorGroups(List<RectangleRD> rectangles, List<Fill> fills, double angle, float borderWidth, ColorRD borderColor, bool outline)
        {
            int cnt = rectangles.Count;
            // The current clip rectangle is read once and is both the culling bounds and the
            // limits passed to each draw.
            RectangleRD rectDrawing = m_rd.GetClipRect();
            float left = rectDrawing.Left;
            float top = rectDrawing.Top;
            float right = rectDrawing.Right;
            float bottom = rectDrawing.Bottom;
            for (int i = 0; i < cnt; i++)
            {
                RectangleRD rectAnnotation = rectangles[i];
                // Culling happens only at angle 0; rotated rectangles are always drawn. With a
                // clip right edge of 800, an unrotated rectangle whose left is 810 is skipped.
                bool isNotVisible = (rectAnnotation.Right < left || right < rectAnnotation.Left || rectAnnotation.Bottom < top || bottom < rectAnnotation.Top) && angle == 0;
                if (!isNotVisible)
                {
                    Fill colorGroupFill = fills[i];
                    PointFloat anchor = new PointFloat(0.5f, 0.5f);
                    // Each rectangle rotates about its centre and gets an inner border of the
                    // given width and colour. The outline flag is passed negated in one argument
                    // and unchanged as the last.
                    _DrawCalloutType(rectAnnotation, anchor, colorGroupFill, !outline, rectDrawing, angle, BorderType.Inner, borderWidth, borderColor, borderColor, outline);
                }
            }
        }
    }
}

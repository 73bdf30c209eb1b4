/*
 * Draws overlay labels and the intensity-series content of a stacking view, positions the chart
 * title, and handles the dependency-property change callbacks of the WPF chart control. Label
 * drawing and the stacking-view copy both write into m_overlayRenderer. Each one saves the clip
 * rectangle or the render target before changing it and puts it back afterwards, so later overlay
 * drawing is not affected. The title method turns the title's alignment, offsets and border, the
 * ViewXY margins, the outer X axes and the legend boxes into one integer text position. The
 * callbacks mirror each new property value into the chart's backing field. Depending on the
 * property, they then attach or detach the new and old objects, invalidate the chart or raise an
 * update.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WPF = System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml.Serialization;
using System.Xml.XPath;

using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.Bookmarks;
using Arction.Wpf.ChartingMVVM.ChartManager;
using Arction.Wpf.ChartingMVVM.CursorTools;
using Arction.Wpf.ChartingMVVM.Interfaces;
using Arction.Wpf.ChartingMVVM.LineAnnotations;
using Arction.Wpf.ChartingMVVM.MetaFile;
using Arction.Wpf.ChartingMVVM.OverlayElements;
using Arction.Wpf.ChartingMVVM.Palettes;
using Arction.Wpf.ChartingMVVM.Positioners;
using Arction.Wpf.ChartingMVVM.SeriesXY;
using Arction.Wpf.ChartingMVVM.Titles;
using Arction.Wpf.ChartingMVVM.Views;
using Arction.Wpf.ChartingMVVM.Views.View3D;
using Arction.Wpf.ChartingMVVM.Views.ViewPie3D;
using Arction.Wpf.ChartingMVVM.Views.ViewPolar;
using Arction.Wpf.ChartingMVVM.Views.ViewRadar;
using Arction.Wpf.ChartingMVVM.Views.ViewRange;
using Arction.Wpf.ChartingMVVM.Views.ViewSmith;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;
using Arction.Wpf.ChartingMVVM.Points;
using Arction.RenderingDefinitions;
using System.Drawing;
using Color = System.Drawing.Color;
using Arction.RenderingEngine;
using Arction.Wpf.ChartingMVVM.ExportToBitmap;

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// WPF Chart control.
    /// </summary>
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        #region OverlayLabel.

        /// <summary>
        /// Measures the label text and draws the label into the overlay renderer: first the shadow,
        /// then the filled and bordered body, then the text. The body is centred on m_pnLocation
        /// and rotated by m_dAngle around m_pnAnchor. When the label is not visible, nothing is
        /// drawn and m_size keeps its previous value.
        /// </summary>
        void LabelPrepareData(OverlayLabel label)
        {
            // An invisible label skips everything, including the measuring, so its stored size is
            // not refreshed.
            if (label.m_bVisible)
            {

                // Prepare text.
                RenderingDefinitions.RectangleRD textRect = m_measureText(label.m_strText, label.m_textStyle.RDFont);
                double anchorScreenX = label.m_pnLocation.X;
                double anchorScreenY = label.m_pnLocation.Y;
                // The measured size is stored on the label because RotatedRectanglePositions below
                // reads it from m_size rather than from textRect.
                label.m_size.m_dWidth = textRect.Width;
                label.m_size.m_dHeight = textRect.Height;
                float overlayWidth = textRect.Width;
                float overlayHeight = textRect.Height;

                // The clip is saved before either of the two possible changes below, so the
                // restore at the end has a value even when only the bounds clipping runs.
                RenderingDefinitions.RectangleRD prevClipRectBackup = m_overlayRenderer.GetClipRect();

                // The current clip is saved before any change. The restore at the end puts this
                // saved value back.
                if (label.m_bLimitInsideGraphMargins)
                {
                    // Limit inside Graph margins.
                    prevClipRectBackup = m_overlayRenderer.GetClipRect();
                    // While this clip is set, the shadow, the body and the text cannot spill into
                    // the chart margins.
                    m_overlayRenderer.SetClipRect(m_viewXY.ViewsGraphCanvasRectRD);
                }

                // Find Anchor point for Ovelay Label Rotation.
                RenderingDefinitions.PointFloat overlayLabelAnchorPoint = new RenderingDefinitions.PointFloat((float)label.m_pnAnchor.X, (float)label.m_pnAnchor.Y);

                // Render Shadow.
                if (label.m_shadow.m_bVisible)
                {
                    // Init color and size.
                    Fill fillShadow = new Fill(null);
                    fillShadow.m_color = label.m_shadow.m_color;
                    fillShadow.m_enumGradientFillType = GradientFill.Solid;

                    // The shadow uses the body rectangle shifted by the shadow offset. Example:
                    // location (100,50), text 40x20 and offset (3,3) give a 40x20 rectangle at
                    // (83,43), while the body sits at (80,40).
                    RenderingDefinitions.RectangleRD overlayLabelRect = new RenderingDefinitions.RectangleRD(
                        (float)(label.m_pnLocation.X - overlayWidth / 2d + label.m_shadow.m_offset.X),
                        (float)(label.m_pnLocation.Y - overlayHeight / 2d + label.m_shadow.m_offset.Y),
                        overlayWidth,
                        overlayHeight);

                    // The shadow is drawn before the body so the body covers it. It gets the same
                    // anchor and angle, so both rotate together.
                    DrawOverlayLabelShadow(overlayLabelRect, overlayLabelAnchorPoint, label.m_dAngle, fillShadow, true);
                    // The Fill is built for this one call, so it is disposed as soon as the shadow
                    // is drawn.
                    fillShadow.Dispose();
                }

                // Render Overlay Label rect.
                RenderingDefinitions.RectangleRD overlayLabelRect2 = new RenderingDefinitions.RectangleRD(
                        (float)(label.m_pnLocation.X - overlayWidth / 2d),
                        (float)(label.m_pnLocation.Y - overlayHeight / 2d),
                        overlayWidth,
                        overlayHeight);

                // The body is drawn with the label's own fill and border. The graph area rectangle
                // and the limit flag go with it, so the body can be confined to the graph area.
                DrawOverlayLabel(overlayLabelRect2,
                    overlayLabelAnchorPoint,
                    label.m_fill,
                    label.m_bLimitInsideGraphMargins,
                    m_viewXY.ViewsGraphAreaRectRD,
                    label.m_dAngle,
                    label.m_border.m_style,
                    (float)label.m_border.m_dWidth,
                    label.m_border.m_color,
                    label.m_border.m_colorExternal);

                // Find Anchor point for Ovelay Label Text Rotation.
                RenderingDefinitions.PointFloat topLeftRotated;
                RenderingDefinitions.PointFloat textTopLeftStart;

                // From the label size, location, anchor, text alignment, angle and distance, this
                // finds two points: textTopLeftStart, where the text starts before rotation, and
                // topLeftRotated, which every DrawText call below uses as its rotation point.
                Helpers.LabelHelpers.RotatedRectanglePositions(new RenderingDefinitions.SizeFloat((float)label.m_size.m_dWidth, (float)label.m_size.m_dHeight), new RenderingDefinitions.PointFloat((float)label.m_pnLocation.X, (float)label.m_pnLocation.Y), overlayLabelAnchorPoint, label.m_textStyle.m_enumHorizAlign, label.m_textStyle.m_enumVertAlign, label.m_dAngle, label.m_textStyle.m_iDistance, out textTopLeftStart, out topLeftRotated);

                // This copy of the rotated top-left is passed unchanged to every text pass, so the
                // shadow, the outline and the main text all turn around one shared point.
                var textPointAftendRotationFromBottomLeft = new RenderingDefinitions.PointFloat(topLeftRotated.X, topLeftRotated.Y);

                // Highcontrast -> DropShadow cutting fix, store OverlayLabel Bounds while drawing Text.
                bool boundsAreNeeded = label.m_textStyle.m_bCutOnEdges && label.m_dAngle % 90 == 0;

                // Bounds clipping applies only when cut-on-edges is set and the label angle
                // divides evenly by 90, for example 0, 90 or -180. An angle of 45 or 90.5 leaves
                // the current clip as it is.
                if (label.m_textStyle.m_bVisible)
                {
                    // Store Bounds.
                    if (boundsAreNeeded)
                    {
                        // This is the rectangle around the label body after rotating it about the
                        // anchor. Because the angle is a multiple of 90, this rectangle matches
                        // the rotated body exactly, and the text is cut at the body's edges.
                        var rot = m_rd.CalcRotatedRectBoundsRect(new RenderingDefinitions.SizeFloat(overlayWidth, overlayHeight), label.m_dAngle, new RenderingDefinitions.PointFloat(overlayLabelAnchorPoint.X, overlayLabelAnchorPoint.Y), new RenderingDefinitions.PointFloat((float)label.m_pnLocation.X, (float)label.m_pnLocation.Y));

                        if (label.m_bLimitInsideGraphMargins)
                        {
                            // Intersecting with the graph-margin clip already set keeps both
                            // limits in force at once.
                            m_overlayRenderer.SetClipRect(RenderingDefinitions.RectangleRD.Intersect(m_overlayRenderer.GetClipRect(), rot));
                        }
                        else
                        {
                            m_overlayRenderer.SetClipRect(rot);
                        }

                    }

                    // Set Text render as high contrast. 
                    if (label.m_textStyle.m_shadow.m_style == TextShadowStyle.DropShadow)
                    {
                        // A scratch rectangle for the shadow pass. Only the final main-text call
                        // writes into label.m_textStyle.m_dimensions.
                        RenderingDefinitions.RectangleRD dimensions = default(RenderingDefinitions.RectangleRD);

                        // The drop shadow's position is the text start plus the text offset plus
                        // the shadow offset. It is drawn before the main text, so the text lies on
                        // top of it.
                        RenderingDefinitions.PointFloat shadowPosForText = new RenderingDefinitions.PointFloat(textTopLeftStart.X + label.m_textStyle.m_offset.X + label.m_textStyle.m_shadow.m_offset.X, textTopLeftStart.Y + label.m_textStyle.m_offset.Y + label.m_textStyle.m_shadow.m_offset.Y);

                        // The text's rotation is the sum of the text style's own angle and the
                        // label angle. The same sum is used for every text pass.
                        m_overlayRenderer.DrawText(label.m_strText, shadowPosForText, textPointAftendRotationFromBottomLeft, label.m_textStyle.RDFont, label.m_textStyle.m_shadow.m_color, label.m_textStyle.m_dAngle + label.m_dAngle, ref dimensions);
                    }
                    else if (label.m_textStyle.m_shadow.m_style == TextShadowStyle.HighContrast)
                    {
                        // A scratch rectangle shared by all eight outline passes, so the label's
                        // stored text dimensions are left untouched.
                        RenderingDefinitions.RectangleRD dimensions = default(RenderingDefinitions.RectangleRD);

                        // Render Text with Outline.
                        int[] highcontrastX = new int[8] { 1, 1, 1, 0, -1, -1, -1, 0 };
                        // Together with highcontrastX, these offsets give the eight positions one
                        // pixel away from the text start: the four sides and the four corners.
                        int[] highcontrastY = new int[8] { -1, 0, 1, 1, 1, 0, -1, -1 };

                        // Eight copies in the high-contrast colour, each moved by one pixel, build
                        // an outline one pixel wide around the glyphs. The main text pass that
                        // follows is drawn over their centre.
                        for (int j = 0; j < 8; j++)
                        {
                            RenderingDefinitions.PointFloat shadowPosForText = new RenderingDefinitions.PointFloat(textTopLeftStart.X + label.m_textStyle.m_offset.X + highcontrastX[j], textTopLeftStart.Y + label.m_textStyle.m_offset.Y + highcontrastY[j]);

                            m_overlayRenderer.DrawText(label.m_strText, shadowPosForText, textPointAftendRotationFromBottomLeft, label.m_textStyle.RDFont, label.m_textStyle.m_shadow.m_colorHighContrast, label.m_textStyle.m_dAngle + label.m_dAngle, ref dimensions);
                        }
                    }

                    // Render Text.
                    m_overlayRenderer.DrawText(label.m_strText, new RenderingDefinitions.PointFloat(textTopLeftStart.X + label.m_textStyle.m_offset.X, textTopLeftStart.Y + label.m_textStyle.m_offset.Y), textPointAftendRotationFromBottomLeft, label.m_textStyle.RDFont, label.m_textStyle.m_color, label.m_textStyle.m_dAngle + label.m_dAngle, ref label.m_textStyle.m_dimensions);
                }

                // Restore clip rectangle.
                if (label.m_bLimitInsideGraphMargins || boundsAreNeeded)
                {
                    // The saved clip is put back only when one of the two paths above changed it.
                    // Otherwise the clip was never touched.
                    m_overlayRenderer.SetClipRect(prevClipRectBackup);
                }
            }
        }

        #endregion OverlayLabel.


        #region Misc.


        /// <summary>
        /// Draws the intensity series of the given X axis into an off-screen texture the same size
        /// as the current render target, captures it as a bitmap and copies the graph-area part
        /// into the overlay. It then switches back to the previous target. It returns without
        /// drawing when the renderer or ViewXY is missing, when the axis index is outside 0..1,
        /// when the axis has no intensity series, or when none of them is visible.
        /// </summary>
        void DrawStackingViewContentRange(Axes.AxisX axis, double xPixelZeroPos, double dataRelativeScreenHeight, int xAxisIndex, double startValue, int direction, bool fromPrevious)
        {
            if (m_rd == null || m_viewXY == null)
            {
                return;
            }
            // Only axis index 0 or 1 is accepted; any other index draws nothing.
            if (xAxisIndex < 0 || xAxisIndex > 1)
            {
                return;
            }

            // These are the series DrawStackingViewContent will draw; the checks and state changes
            // below apply to exactly this list.
            IList<SeriesXY.IntensitySeriesBase> series = m_viewXY.GetIntensitySeriesOfAxisX(axis);

            if (series.Count < 1)
            {
                return;
            }

            // Check if intensity series are visible.
            bool visible = false;
            // Finding one visible series is enough to go on, so the loop stops at the first.
            foreach (SeriesXY.IntensitySeriesBase s in series)
            {
                if (s.m_bVisible)
                {
                    visible = true;
                    break;
                }
            }
            if (!visible)
            {
                return;
            }

            // Store render target.
            int prevRenderTargetTexture = m_rd.GetRenderTarget();

            // The off-screen buffer takes the size of the current target, so pixel coordinates in
            // the graph rectangles below mean the same thing in both.
            RenderingDefinitions.PointInt prevRenderTargetSize = m_rd.GetSurfaceSize(prevRenderTargetTexture);

            // Create render buffer.
            int renderBuffer = m_rd.CreateRenderTargetTexture(prevRenderTargetSize.X, prevRenderTargetSize.Y);

            // Clear transparent.
            ColorRD clearColor = RenderingDefinitions.ColorRD.Transparent;
            // The new texture becomes the target and is cleared to transparent, so only pixels the
            // series draw end up opaque.
            m_rd.SetRenderTarget(0, ref renderBuffer, false);
            m_rd.Clear(clearColor, 0f, 0);

            // Free allocated geometry.
            for (int i = 0; i < series.Count; i++)
                series[i].FreeDrawData(false);

            // Disable mouse highlighting.
            int width = m_iChartWidth;
            int height = m_iChartHeight;
            int seriesCount = series.Count;
            // Each series' mouse highlight is saved and set to None so the capture shows no hover
            // state. Marking the render data invalid, after freeing it above, makes the series
            // rebuild their geometry for this pass.
            Highlight[] mouseHighlightingBackup = new Highlight[seriesCount];
            for (int i = 0; i < seriesCount; i++)
            {
                SeriesXY.IntensitySeriesBase intensitySeries = series[i];
                mouseHighlightingBackup[i] = intensitySeries.m_mouseHighlight;
                intensitySeries.m_mouseHighlight = Highlight.None;
                intensitySeries.m_renderData.m_bValid = false;
            }

            // Drawing goes into renderBuffer, because that texture is the current target at this
            // point.
            DrawStackingViewContent(axis, xPixelZeroPos, dataRelativeScreenHeight, xAxisIndex, startValue, direction, fromPrevious);

            // Restore hightlighting.
            for (int i = 0; i < seriesCount; i++)
                series[i].m_mouseHighlight = mouseHighlightingBackup[i];

            // Capture render buffer to bitmap.
            Bitmap bmpImage = BitmapDataWinForms.GetImage(m_rd.CaptureRenderTargetToBitmap(renderBuffer));

            // FromArgb with three components gives a fully opaque colour, so pixels with the clear
            // colour's RGB at full alpha are made transparent in the bitmap.
            bmpImage.MakeTransparent(System.Drawing.Color.FromArgb((int)clearColor.R, (int)clearColor.G, (int)clearColor.B));

            // The texture is deleted right after the capture; from here on only the bitmap holds
            // the pixels.
            ExtensionsClass.DeleteRenderTargetTexture(this, ref renderBuffer);

            // Copy image to transparency render buffer.  
            RenderingDefinitions.RectangleRD graphCanvas = new RenderingDefinitions.RectangleRD(m_viewXY.m_iMarginLeft + 1, m_viewXY.m_iMarginTop + 1,
                width - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight - 2,
                height - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom - 2
                );
            // By default the source and destination are the same rectangle, inset one pixel inside
            // each margin, so the copy is 1:1. Example: width 800, left margin 60 and right margin
            // 20 give x 61 and width 718.
            RenderingDefinitions.RectangleRD textureRect = new RenderingDefinitions.RectangleRD(m_viewXY.m_iMarginLeft + 1, m_viewXY.m_iMarginTop + 1,
                                                                                               width - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight - 2,
                                                                                               height - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom - 2);

            // For the partial circumferential reader, the destination starts one pixel outside the
            // left and top margins and is three pixels larger than the default. The source is one
            // pixel smaller than the destination, so the image is stretched slightly. Example:
            // width 800, margins 60 and 20 give a destination at x 59 of width 721 and a source of
            // width 720.
            if (m_readerSettings.SelectedCameraReader == SelectedCameraReader.PartialCircumferentialReader)
            {
                graphCanvas = new RenderingDefinitions.RectangleRD(m_viewXY.m_iMarginLeft - 1, m_viewXY.m_iMarginTop - 1,
                width - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight + 1,
                height - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom + 1
                );
                textureRect = new RenderingDefinitions.RectangleRD(m_viewXY.m_iMarginLeft - 1, m_viewXY.m_iMarginTop,
                                                                                               width - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight,
                                                                                               height - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom);
            }
            // For the horizontal line reader the bitmap goes through the overlay blender's
            // operation; every other reader draws it with a plain Graphics.DrawImage.
            if (m_readerSettings.SelectedCameraReader == SelectedCameraReader.LineReaderHorizontal)
            {
                m_overlayRenderer.Blender.BlendOperation(bmpImage, textureRect.ToRectangle(), graphCanvas.ToRectangle());
            }
            else
            {
                m_overlayRenderer.Graphics.DrawImage(bmpImage, textureRect.ToRectangle(), graphCanvas.ToRectangle(), System.Drawing.GraphicsUnit.Pixel);
            }


            // Dispose temporary bitmap.
            bmpImage.Dispose();

            // The render target saved at the start is put back, so later drawing goes to the chart
            // surface again.
            m_rd.SetRenderTarget(0, ref prevRenderTargetTexture, true);
        }

        /// <summary>
        /// Works out where the title text goes and how it is aligned. With auto positioning it
        /// defers to ChartTitleDrawingPosition. Otherwise the vertical alignment is Center, the Y
        /// value comes from the alignment group, the margins, the outer X axes and the legends, and
        /// the X value and horizontal alignment come from the specific alignment. The Y value is
        /// clamped to keep the text inside the chart height.
        /// </summary>
        ChartTitleGeometryType ChartTitleGetPolygons(Views.ViewBase view)
        {

            ChartTitleGeometryType ans = new ChartTitleGeometryType();

            if (m_title.m_autoPositioning)
            {
                // The text is measured and stored on the title before handing over, so its
                // dimensions are current whichever path runs.
                m_title.m_dimensions = m_measureText(m_title.m_strTitleText, m_title.RDFont);

                // Remember to always update from ChartTitleAlignment.
                ans.pntTextPos = ChartTitleDrawingPosition(m_title, ref ans.textAlignmentVert, ref ans.textAlignmentHoriz);
                return ans;
            }

            // No auto update from ChartTitleAlignment.
            ans.textAlignmentVert = Alignment.Center;

            float topMargin = 0;
            float bottomMargin = 0;
            float leftMargin = 0;
            float rightMargin = 0;
            bool marginsInUse = false;
            // Margins count only for ViewXY. For any other active view they stay zero and
            // marginsInUse stays false, so the no-margin branches below decide Y.
            if (m_chartType == ActiveView.ViewXY)
            {
                marginsInUse = true;
                topMargin = m_viewXY.m_iMarginTop;
                bottomMargin = m_viewXY.m_iMarginBottom;
                leftMargin = m_viewXY.m_iMarginLeft;
                rightMargin = m_viewXY.m_iMarginRight;

                // The title's own top margin is taken off the top margin here; the top-alignment
                // formulas use this reduced value.
                topMargin -= m_chartTitleTopMargin;
            }

            float extraOffset = 0;
            int labelDistTotal = 0;
            int xpos = 0;

            m_title.m_dimensions = m_measureText(m_title.m_strTitleText, m_title.RDFont);
            float halfTextHeight = m_title.m_dimensions.Height / 2;

            //Calculating the extra offset for the chart title
            if ((int)m_title.m_enumAlign >= (int)ChartTitleAlignment.BottomLeft && (int)m_title.m_enumAlign <= (int)ChartTitleAlignment.BottomRight)
            {
                if (marginsInUse)
                {
                    if (view is Views.ViewXY.ViewXY)
                    {
                        Views.ViewXY.ViewXY viewXY = view as Views.ViewXY.ViewXY;
                        if (viewXY.m_listXAxes != null)
                        {
                            foreach (var axis in viewXY.m_listXAxes ?? Enumerable.Empty<Axes.AxisX>())
                            {
                                // Only the first visible X axis at 100 percent counts, because of
                                // the break below. xpos adds its thickness, the tick length for
                                // Far or Center ticks, and, for Far labels, the label gap and
                                // label height. Example: thickness 2, Far tick 5, gap 3 and height
                                // 14 give xpos 24 and labelDistTotal 7.
                                if (axis.m_bVisible && axis.m_dPositionInPercents == 100)
                                {

                                    // The height of a single measured "I" in the axis label font
                                    // is used as the height of one label line.
                                    Arction.RenderingDefinitions.RectangleRD bounds = m_measureText("I", axis.m_labelsFont);
                                    int height = (int)bounds.Height;

                                    // Update offset when axes begin.
                                    xpos += (int)axis.m_dAxisThickness;

                                    // Near-aligned ticks point away from the bottom edge, so only
                                    // Far and Center ticks add to the offset at the bottom.
                                    if (axis.m_majorTickStyle.m_bVisible && axis.m_majorTickStyle.m_enumAlignment == Alignment.Far)
                                    {
                                        xpos += axis.m_majorTickStyle.m_iLineLength;
                                    }
                                    else if (axis.m_majorTickStyle.m_bVisible && axis.m_majorTickStyle.m_enumAlignment == Alignment.Center)
                                    {
                                        xpos += axis.m_majorTickStyle.m_iLineLength;
                                    }

                                    // Save xpos to be used when AxisX is located centered.
                                    // This should prevent the Title from overlapping with X-Axis.
                                    labelDistTotal = xpos;

                                    if (axis.m_enumLabelsPos == Alignment.Far)
                                    {
                                        xpos += (int)axis.m_dLabelTickGap;		// Space from tick to labels.
                                        xpos += height;							// Labels height.		
                                    }
                                    else if (axis.m_enumLabelsPos == Alignment.Center)
                                    {
                                        // With Center labels, the offset grows by half the label
                                        // height minus the thickness and tick space. This happens
                                        // only when half of m_uiMaxLabelSize is larger than that
                                        // space; otherwise xpos stays as it is.
                                        if (axis.m_uiMaxLabelSize / 2 > labelDistTotal)
                                        {
                                            xpos += height / 2 - labelDistTotal;
                                        }
                                    }
                                    break;
                                }
                            }
                        }

                        if (viewXY.m_listLegendBoxes != null && 0 < viewXY.m_listLegendBoxes.Count)
                        {
                            bool found = false;

                            if (viewXY.m_listLegendBoxes != null)
                            {
                                foreach (var legendBox in viewXY.m_listLegendBoxes ?? Enumerable.Empty<LegendBoxXY>())
                                {
                                    // Any visible legend box whose position value lies from 5 to 7
                                    // puts the title at the chart height minus half the title's
                                    // TextHeight, and the axis offset is ignored.
                                    if (legendBox.m_bVisible && 5 <= (int)legendBox.m_position && (int)legendBox.m_position <= 7)
                                    {
                                        extraOffset = ((float)m_iChartHeight) - ((float)m_title.TextHeight) / ((float)2);
                                        found = true;
                                        break;
                                    }
                                }
                            }
                            if (!found)
                            {
                                // By precedence this is the chart height minus half the bottom
                                // margin, plus xpos. Example: height 600, bottom margin 80 and
                                // xpos 24 give 584, which the clamp at the end may still lower.
                                extraOffset = ((float)m_iChartHeight) - bottomMargin / ((float)2) + xpos;
                            }
                        }
                        else
                        {
                            extraOffset = ((float)m_iChartHeight) - bottomMargin / ((float)2) + xpos;
                        }
                    }
                    else
                    {
                        extraOffset = ((float)m_iChartHeight) - bottomMargin / ((float)2) + xpos;
                    }
                }
                else
                {
                    // With no margins, the title centre sits half a text height above the bottom
                    // edge.
                    extraOffset = ((float)m_iChartHeight) - ((float)m_title.m_dimensions.Height) / ((float)2);
                }
            }
            else if (((int)m_title.m_enumAlign >= (int)ChartTitleAlignment.TopLeft && (int)m_title.m_enumAlign <= (int)ChartTitleAlignment.TopRight))
            {
                if (marginsInUse)
                {
                    if (view is Views.ViewXY.ViewXY)
                    {
                        Views.ViewXY.ViewXY viewXY = view as Views.ViewXY.ViewXY;
                        if (viewXY.m_listXAxes != null)
                        {
                            foreach (var axis in viewXY.m_listXAxes ?? Enumerable.Empty<Axes.AxisX>())
                            {
                                // At the top, only the first visible X axis at 0 percent counts,
                                // and Near or Center ticks and Near labels add to xpos, the mirror
                                // image of the bottom case.
                                if (axis.m_bVisible && axis.m_dPositionInPercents == 0)
                                {
                                    RenderingDefinitions.RectangleRD bounds = m_measureText("I", axis.m_labelsFont);
                                    int height = (int)bounds.Height;

                                    // Update offset when axes begin.
                                    xpos += (int)axis.m_dAxisThickness;

                                    if (axis.m_majorTickStyle.m_bVisible && axis.m_majorTickStyle.m_enumAlignment == Alignment.Near)
                                    {
                                        xpos += axis.m_majorTickStyle.m_iLineLength;
                                    }
                                    else if (axis.m_majorTickStyle.m_bVisible && axis.m_majorTickStyle.m_enumAlignment == Alignment.Center)
                                    {
                                        xpos += axis.m_majorTickStyle.m_iLineLength;
                                    }


                                    // Save xpos to be used when AxisX is located centered.
                                    // This should prevent the Title from overlapping with X-Axis.
                                    labelDistTotal = xpos;

                                    if (axis.m_enumLabelsPos == Alignment.Near)
                                    {
                                        xpos += (int)axis.m_dLabelTickGap;		// Space from tick to labels.
                                        xpos += height;							// Labels height.		
                                    }
                                    else if (axis.m_enumLabelsPos == Alignment.Center)
                                    {
                                        if (axis.m_uiMaxLabelSize / 2 > labelDistTotal)
                                        {
                                            xpos += height / 2 - labelDistTotal;
                                        }
                                    }
                                    break;
                                }
                            }
                        }

                        if (viewXY.m_listLegendBoxes != null && 0 < viewXY.m_listLegendBoxes.Count)
                        {
                            bool found = false;

                            if (viewXY.m_listLegendBoxes != null)
                            {
                                foreach (var legendBox in viewXY.m_listLegendBoxes ?? Enumerable.Empty<LegendBoxXY>())
                                {
                                    // Any visible legend box whose position value lies from 0 to 2
                                    // puts the title centre half a TextHeight below the top, and
                                    // the axis offset is ignored.
                                    if (legendBox.m_bVisible && 0 <= (int)legendBox.m_position && (int)legendBox.m_position <= 2)
                                    {
                                        extraOffset = ((float)m_title.TextHeight) / ((float)2);
                                        found = true;
                                        break;
                                    }
                                }
                            }
                            if (!found)
                            {
                                // This is half the reduced top margin minus the axis space.
                                // Example: top margin 50 and xpos 24 give 1, which the clamp below
                                // raises to half the text height.
                                extraOffset = ((float)topMargin) / ((float)2) - xpos;
                            }
                        }
                        else
                        {
                            extraOffset = ((float)topMargin) / ((float)2) - xpos;
                        }
                    }
                    else
                    {
                        extraOffset = ((float)topMargin) / ((float)2) - xpos;
                    }
                }
                else
                {
                    extraOffset = ((float)m_title.m_dimensions.Height) / ((float)2);
                }
            }
            else
            {
                // Any alignment outside the top and bottom ranges, such as LeftCenter or
                // RightCenter, starts from half the chart height.
                extraOffset = ((float)m_iChartHeight) / ((float)2);
            }

            float xoffset = 0;
            float yoffset = 0;
            BorderType brType = m_title.m_border.m_style;
            // Any visible border style shifts the text down by its width; Outer borders add the
            // same width once more in the cases below.
            if (brType != BorderType.None)
            {
                yoffset = (float)m_title.m_border.m_dWidth;
            }
            switch (m_title.m_enumAlign)
            {
                case ChartTitleAlignment.TopLeft:
                    // In the left-side cases the horizontal alignment is Far, and an Outer border
                    // moves the text right by the border width.
                    xoffset = m_title.m_offset.m_iX + ((brType == BorderType.Outer) ? yoffset : 0);
                    // Top cases add the border width, the Y offset and, for Outer, the border
                    // width again, moving the text down. Bottom cases add only the Y offset and
                    // subtract the Outer border width.
                    extraOffset += (yoffset + m_title.m_offset.m_iY + ((brType == BorderType.Outer) ? yoffset : 0));
                    ans.textAlignmentHoriz = Alignment.Far;
                    break;
                case ChartTitleAlignment.BottomLeft:
                    xoffset = m_title.m_offset.m_iX + ((brType == BorderType.Outer) ? yoffset : 0);
                    extraOffset += (m_title.m_offset.m_iY - ((brType == BorderType.Outer) ? yoffset : 0));
                    ans.textAlignmentHoriz = Alignment.Far;
                    break;
                case ChartTitleAlignment.TopLeftMargin:
                    // The margin variants measure X from the left margin of ViewXY, which is zero
                    // outside ViewXY.
                    xoffset = leftMargin + m_title.m_offset.m_iX + ((brType == BorderType.Outer) ? yoffset : 0);
                    extraOffset += (yoffset + m_title.m_offset.m_iY + ((brType == BorderType.Outer) ? yoffset : 0));
                    ans.textAlignmentHoriz = Alignment.Far;
                    break;
                case ChartTitleAlignment.BottomLeftMargin:
                    xoffset = leftMargin + m_title.m_offset.m_iX + ((brType == BorderType.Outer) ? yoffset : 0);
                    extraOffset += (m_title.m_offset.m_iY - ((brType == BorderType.Outer) ? yoffset : 0));
                    ans.textAlignmentHoriz = Alignment.Far;
                    break;
                case ChartTitleAlignment.TopCenter:
                    // The centre alignments use half the chart width plus the X offset; the border
                    // does not change X here.
                    xoffset = m_iChartWidth / 2f + m_title.m_offset.m_iX;
                    extraOffset += (yoffset + m_title.m_offset.m_iY + ((brType == BorderType.Outer) ? yoffset : 0));
                    ans.textAlignmentHoriz = Alignment.Center;
                    break;
                case ChartTitleAlignment.BottomCenter:
                    xoffset = m_iChartWidth / 2f + m_title.m_offset.m_iX;
                    extraOffset += (m_title.m_offset.m_iY - ((brType == BorderType.Outer) ? yoffset : 0));
                    ans.textAlignmentHoriz = Alignment.Center;
                    break;
                case ChartTitleAlignment.TopRightMargin:
                    // The right-margin variants measure X from the inner edge of the right margin,
                    // and an Outer border moves the text left by the border width.
                    xoffset = m_iChartWidth - rightMargin + m_title.m_offset.m_iX - ((brType == BorderType.Outer) ? yoffset : 0);
                    extraOffset += (yoffset + m_title.m_offset.m_iY + ((brType == BorderType.Outer) ? yoffset : 0));
                    ans.textAlignmentHoriz = Alignment.Near;
                    break;
                case ChartTitleAlignment.BottomRightMargin:
                    xoffset = m_iChartWidth - rightMargin + m_title.m_offset.m_iX - ((brType == BorderType.Outer) ? yoffset : 0);
                    extraOffset += (m_title.m_offset.m_iY - ((brType == BorderType.Outer) ? yoffset : 0));
                    ans.textAlignmentHoriz = Alignment.Near;
                    break;
                case ChartTitleAlignment.TopRight:
                    // The right alignments use Near horizontal alignment and start at the full
                    // chart width.
                    xoffset = m_iChartWidth + m_title.m_offset.m_iX - ((brType == BorderType.Outer) ? yoffset : 0);
                    extraOffset += (yoffset + m_title.m_offset.m_iY + ((brType == BorderType.Outer) ? yoffset : 0));
                    ans.textAlignmentHoriz = Alignment.Near;
                    break;
                case ChartTitleAlignment.BottomRight:
                    xoffset = m_iChartWidth + m_title.m_offset.m_iX - ((brType == BorderType.Outer) ? yoffset : 0);
                    extraOffset += (m_title.m_offset.m_iY - ((brType == BorderType.Outer) ? yoffset : 0));
                    ans.textAlignmentHoriz = Alignment.Near;
                    break;
                case ChartTitleAlignment.LeftCenter:
                    xoffset = m_title.m_offset.m_iX + ((brType == BorderType.Outer) ? yoffset : 0);
                    // The side-centre cases move Y only by the title's Y offset, with no border
                    // adjustment.
                    extraOffset += (m_title.m_offset.m_iY);
                    ans.textAlignmentHoriz = Alignment.Far;
                    break;
                case ChartTitleAlignment.RightCenter:
                    xoffset = m_iChartWidth + m_title.m_offset.m_iX - ((brType == BorderType.Outer) ? yoffset : 0);
                    extraOffset += (m_title.m_offset.m_iY);
                    ans.textAlignmentHoriz = Alignment.Near;
                    break;
            }

            // limit the text to visible area
            if (extraOffset < halfTextHeight)
                extraOffset = halfTextHeight;
            // Together with the line above, this clamp keeps the text centre between half the text
            // height and the chart height minus half the text height. Example: height 600 and text
            // height 20 allow 10 to 590.
            if (m_iChartHeight - halfTextHeight < extraOffset)
                extraOffset = m_iChartHeight - halfTextHeight;

            // Both coordinates are cut to int, so fractions such as half of an odd chart width are
            // dropped.
            ans.pntTextPos.X = (int)xoffset;
            ans.pntTextPos.Y = (int)extraOffset;

            return ans;
        }

        void DebugCheckpoint()
        {
        }

        #region Debugging commands
        /// <summary>
        /// Because of the Conditional attribute, calls to this method are compiled only when
        /// DEBUG_LOG_PIX_ALIGN_OPERATIONS is defined; its body is empty in any case.
        /// </summary>
        [Conditional("DEBUG_LOG_PIX_ALIGN_OPERATIONS")]
        void SimulateDevicePixelAligningDebugLog(string moduleName)
        {
        }
        #endregion
        #endregion // Misc.


        #region Property changed callbacks.

        /// <summary>
        /// The new theme is compared with the stored field, not with the old property value. The
        /// field is updated before ApplyColorTheme runs, and then an update is raised with flag
        /// 1024.
        /// </summary>
        internal static void OnColorThemeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LightningChart chart = (LightningChart)d;
            ColorTheme theme = (ColorTheme)e.NewValue;
            if (chart.m_colorTheme == theme)
            {
                return;
            }
            chart.m_colorTheme = theme;
            chart.ApplyColorTheme(theme);
            chart.RaiseUpdate(chart, chart, 1024u, "");
        }

        /// <summary>
        /// The == here compares object references, so a new string instance equal in text to the
        /// old one still gets past this check and is stored.
        /// </summary>
        internal static void OnChartNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
            {
                return;
            }
            ((LightningChart)d).m_strChartName = (string)e.NewValue;
        }

        /// <summary>
        /// The brush is always stored, but it reaches the root panel only once that panel exists.
        /// </summary>
        internal static void OnBackgroundBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
            {
                return;
            }
            LightningChart chart = (LightningChart)d;
            chart.m_backgroundBrush = (System.Windows.Media.Brush)e.NewValue;
            if (chart.m_rootPanel != null)
            {
                chart.m_rootPanel.Background = chart.m_backgroundBrush;
            }
        }

        /// <summary>
        /// Swapping scroll bar collections clears the old collection's owner and detaches its
        /// events before the new one is attached. Each bar in the new collection is then given this
        /// chart as owner, and the chart is invalidated. Passing the same collection again does
        /// nothing.
        /// </summary>
        private static void OnHorizontalScrollBarsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LightningChart chart = d as LightningChart;
            HorizontalScrollBarCollection newList = e.NewValue as HorizontalScrollBarCollection;
            HorizontalScrollBarCollection oldList = e.OldValue as HorizontalScrollBarCollection;
            if (oldList != newList)
            {
                chart.m_listHorizontalScrollBars = newList;
                if (oldList != null)
                {
                    oldList.m_owner.Target = null;
                    oldList.DetachEvents();
                }
                if (newList != null)
                {
                    newList.m_owner.Target = chart;
                    newList.AttachEvents();
                    foreach (HorizontalScrollBar scrollBar in newList)
                    {
                        scrollBar.SetOwner(chart);
                    }
                }
                chart.InvalidateChart(chart);
            }
        }

        /// <summary>
        /// Same swap as for horizontal scroll bars: detach the old collection, attach the new one,
        /// set each bar's owner, then invalidate.
        /// </summary>
        private static void OnVerticalScrollBarsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LightningChart chart = d as LightningChart;
            VerticalScrollBarCollection newList = e.NewValue as VerticalScrollBarCollection;
            VerticalScrollBarCollection oldList = e.OldValue as VerticalScrollBarCollection;
            if (oldList != newList)
            {
                chart.m_listVerticalScrollBars = newList;
                if (oldList != null)
                {
                    oldList.m_owner.Target = null;
                    oldList.DetachEvents();
                }
                if (newList != null)
                {
                    newList.m_owner.Target = chart;
                    newList.AttachEvents();
                    foreach (VerticalScrollBar scrollBar in newList)
                    {
                        scrollBar.SetOwner(chart);
                    }
                }
                chart.InvalidateChart(chart);
            }
        }

        /// <summary>
        /// A non-null manager is stored and this chart is registered with it. A null value
        /// unregisters the chart from the stored manager and clears the field.
        /// </summary>
        internal static void OnChartManagerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
            {
                return;
            }
            LightningChart chart = (LightningChart)d;
            ChartManager.ChartManager manager = (ChartManager.ChartManager)e.NewValue;
            if (manager != null)
            {
                chart.m_chartManager = manager;
                if (chart.m_chartManager != null)
                {
                    chart.m_chartManager.RegisterChart(chart);
                }
            }
            else
            {
                if (chart.m_chartManager != null)
                {
                    chart.m_chartManager.UnregisterChart(chart);
                }
                chart.m_chartManager = null;
            }
        }

        /// <summary>
        /// Setting the same non-null Fill instance again is ignored; a null fill still reaches
        /// SetChartBackground and triggers invalidation.
        /// </summary>
        internal static void OnChartBackgroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
            {
                return;
            }
            LightningChart chart = (LightningChart)d;
            Fill fill = (Fill)e.NewValue;
            if (chart.m_fillBackground == fill && fill != null)
            {
                return;
            }
            chart.SetChartBackground(fill);
            chart.InvalidateChart(chart);
        }

        /// <summary>
        /// After a new title is set, ViewXY margins are recalculated before invalidation, but only
        /// while ViewXY is the active view.
        /// </summary>
        internal static void OnTitleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
            {
                return;
            }
            LightningChart chart = (LightningChart)d;
            Titles.ChartTitle title = (Titles.ChartTitle)e.NewValue;
            if (chart.m_title == title && title != null)
            {
                return;
            }
            chart.SetTitle(title);
            if (chart.m_chartType == ActiveView.ViewXY)
            {
                chart.RefreshViewXYMargins();
            }
            chart.InvalidateChart(chart);
        }

        /// <summary>
        /// The view callbacks compare the old and new objects by reference after an as-cast, then
        /// set the view and invalidate the chart.
        /// </summary>
        internal static void OnView3DChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LightningChart chart = d as LightningChart;
            Views.View3D.View3D oldView = e.OldValue as Views.View3D.View3D;
            Views.View3D.View3D newView = e.NewValue as Views.View3D.View3D;
            if (newView == oldView)
            {
                return;
            }
            chart.SetView3D(newView);
            chart.InvalidateChart(chart);
        }

        internal static void OnViewXYChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LightningChart chart = d as LightningChart;
            Views.ViewXY.ViewXY oldView = e.OldValue as Views.ViewXY.ViewXY;
            Views.ViewXY.ViewXY newView = e.NewValue as Views.ViewXY.ViewXY;
            if (newView == oldView)
            {
                return;
            }
            chart.SetViewXY(newView);
            chart.InvalidateChart(chart);
        }

        internal static void OnViewPolarChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LightningChart chart = d as LightningChart;
            Views.ViewPolar.ViewPolar oldView = e.OldValue as Views.ViewPolar.ViewPolar;
            Views.ViewPolar.ViewPolar newView = e.NewValue as Views.ViewPolar.ViewPolar;
            if (newView == oldView)
            {
                return;
            }
            chart.SetViewPolar(newView);
            chart.InvalidateChart(chart);
        }

        /// <summary>
        /// Besides the old-value test, the new view is checked against the stored field, so setting
        /// the same non-null instance again does nothing.
        /// </summary>
        internal static void OnViewSmithChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
            {
                return;
            }
            LightningChart chart = (LightningChart)d;
            Views.ViewSmith.ViewSmith view = (Views.ViewSmith.ViewSmith)e.NewValue;
            if (chart.m_viewSmith == view && view != null)
            {
                return;
            }
            chart.SetViewSmith(view);
            chart.InvalidateChart(chart);
        }

        internal static void OnViewPie3DChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
            {
                return;
            }
            LightningChart chart = (LightningChart)d;
            Views.ViewPie3D.ViewPie3D view = (Views.ViewPie3D.ViewPie3D)e.NewValue;
            if (chart.m_viewPie3D == view && view != null)
            {
                return;
            }
            chart.SetViewPie3D(view);
            chart.InvalidateChart(chart);
        }

        /// <summary>
        /// The enum values arrive boxed, so the == above compares references. The check against
        /// m_chartType is what actually stops an unchanged view from being applied again.
        /// </summary>
        internal static void OnActiveViewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
            {
                return;
            }
            LightningChart chart = (LightningChart)d;
            ActiveView activeView = (ActiveView)e.NewValue;
            if (chart.m_chartType == activeView)
            {
                return;
            }
            chart.SetActiveView(activeView);
            chart.InvalidateChart(chart);
        }

        /// <summary>
        /// The timer is only stored; setting it to null also releases the effect controller.
        /// </summary>
        internal static void OnEffectControllerTimerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
            {
                return;
            }
            LightningChart chart = (LightningChart)d;
            DispatcherTimer timer = (DispatcherTimer)e.NewValue;
            if (chart.m_effectControllerTimer == timer)
            {
                return;
            }
            chart.m_effectControllerTimer = timer;
            if (chart.m_effectControllerTimer == null)
            {
                chart.ReleaseEffectController();
            }
        }

        /// <summary>
        /// Unlike the view callbacks, a render options change raises an update with flag 0 instead
        /// of invalidating the chart.
        /// </summary>
        internal static void OnRenderOptionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
            {
                return;
            }
            LightningChart chart = (LightningChart)d;
            Views.RenderOptionsCommon options = (Views.RenderOptionsCommon)e.NewValue;
            if (chart.m_renderOptions == options && options != null)
            {
                return;
            }
            chart.SetRenderOptions(options);
            chart.RaiseUpdate(chart, chart, 0u, "");
        }

        #endregion Property changed callbacks.
    }
}

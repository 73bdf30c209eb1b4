/*
 * Draws the chart's horizontal and vertical scroll bars, routes chart messages, and reacts to
 * change notifications from child nodes. Each DrawScrollBar overload first computes the bar
 * rectangle, aligning it to the XY view margins when that view is active. It then sizes the end
 * buttons and the thumb from the value range and builds any border, button, symbol or thumb draw
 * data whose cached object is null. It draws them inside a temporary clip rectangle and restores
 * the previous clip at the end. SetChartMessagePending hands a message to ProcessMessage when
 * rdxol is set, or otherwise stores it in the rdxn* fields, and it can then throw a
 * ChartException. receiveNotification picks an action from the sender type and the ActionNeeded
 * bits, and it may finish by requesting a redraw through ChartPropertyChanged.
 */
using System;
using System.Runtime.Serialization;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;
using Arction.Wpf.ChartingMVVM.Titles;
using Arction.RenderingEngine;
using RD = Arction.RenderingDefinitions;

namespace Arction.Wpf.ChartingMVVM
{
    public sealed partial class LightningChart : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        #region Horizontal scroll bar drawing.

        /// <summary>
        /// Draws horizontal scroll bar.
        /// </summary>
        void DrawScrollBar(HorizontalScrollBar scrollBar)
        {
            //Check if scroll bar is visible.
            if (!scrollBar.m_bVisible)
                return;

            //Link.
            if (scrollBar != null)
                scrollBar.SetParent(this);

            //Cache scroll bar rect.
            int x = scrollBar.m_offset.m_iX;
            // Size values are doubles and are truncated to whole pixels here, so a width of 120.9
            // becomes 120.
            int width = (int)scrollBar.m_size.m_dWidth;
            int y = scrollBar.m_offset.m_iY;
            int height = (int)scrollBar.m_size.m_dHeight;

            //Process alignment.
            if (m_chartType == ActiveView.ViewXY)
            {
                // Alignment is applied only when the active view is ViewXY. In other views, or
                // with an alignment not listed here, the bar keeps its raw offset and size. For
                // the listed cases the offset acts as a shift from the aligned position.
                switch (scrollBar.m_alignment)
                {
                    case HorizontalScrollBarAlignment.AboveGraph:
                        x += m_viewXY.m_iMarginLeft;
                        width = rdxkc - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight;
                        // AboveGraph puts the bar's bottom edge on the top margin line. For
                        // example, with m_iMarginTop 40, a bar height of 16 and offset 0, y
                        // becomes 24. The width stretches from the left margin to rdxkc minus the
                        // right margin.
                        y += m_viewXY.m_iMarginTop - (int)scrollBar.m_size.m_dHeight;
                        break;
                    case HorizontalScrollBarAlignment.BelowGraph:
                        x += m_viewXY.m_iMarginLeft;
                        width = rdxkc - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight;
                        // BelowGraph puts the bar's top edge at rdxkb minus the bottom margin,
                        // directly under the graph area.
                        y += rdxkb - m_viewXY.m_iMarginBottom;
                        break;
                    case HorizontalScrollBarAlignment.GraphCenter:
                        x += m_viewXY.m_iMarginLeft;
                        width = rdxkc - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight;
                        // GraphCenter centres the bar between the top margin and rdxkb minus the
                        // bottom margin. For example, with top 40, rdxkb 440 and bottom 40 the
                        // midpoint is (40 + 400) / 2 = 220, and a 16 px bar gets y = 212.
                        y += (m_viewXY.m_iMarginTop + rdxkb - m_viewXY.m_iMarginBottom) / 2 - (int)scrollBar.m_size.m_dHeight / 2;
                        break;
                }
            }

            //Process buttons and thumb.
            bool thumbEnabled = true;
            // The thumb rectangle stays all zero when the thumb is disabled below. Its draw data
            // may still be built from these zeros, but it is not drawn.
            int thumbX = 0;
            int thumbY = 0;
            int thumbWidth = 0;
            int thumbHeight = 0;
            // The same button size is used for both end buttons. The left one is placed at x and
            // the right one at x + width.
            int decreaseButtonWidth = (int)scrollBar.m_buttonOptions.m_dWidth;
            int decreaseButtonHeight = (int)scrollBar.m_buttonOptions.m_dHeight;
            // When the buttons are not auto-sized they are centred vertically in the bar.
            int decreaseButtonY = y + (height - decreaseButtonHeight) / 2;
            if (scrollBar.m_buttonOptions.m_bAutoSize == true)
            {
                // With auto-size the buttons become squares whose side equals the bar height,
                // aligned to the bar's top.
                decreaseButtonWidth = height;
                decreaseButtonHeight = decreaseButtonWidth;
                decreaseButtonY = y;
            }
            // The shape size leaves room for the border on both sides, so border plus shape
            // matches the button size. This writes into the shared button options object, which
            // the later draw data builds read.
            scrollBar.m_buttonOptions.m_buttonShape.m_dWidth = decreaseButtonWidth - 2d * scrollBar.m_buttonOptions.m_buttonShape.m_dBorderWidth;
            scrollBar.m_buttonOptions.m_buttonShape.m_dHeight = decreaseButtonHeight - 2d * scrollBar.m_buttonOptions.m_buttonShape.m_dBorderWidth;
            // The thumb track is the bar width minus both buttons. For example, a 200 px bar with
            // 16 px buttons gives 168 px.
            int thumbArea = width - decreaseButtonWidth * 2;
            // When one large change is bigger than the whole value range, no thumb can be shown,
            // so thumbEnabled turns off drawing of the thumb.
            if (scrollBar.m_dLargeChange > scrollBar.m_dMaximum - scrollBar.m_dMinimum)
            {
                //Disable thumb.
                thumbEnabled = false;
            }
            else
            {
                //Calculate thumb area.
                int spanMax = (int)((double)scrollBar.m_dLargeChange * (double)thumbArea / (scrollBar.m_dMaximum - scrollBar.m_dMinimum) + 0.5);
                if (spanMax < 1)
                    spanMax = 1;
                thumbWidth = spanMax;
                // The thumb is never shorter than 10 px, so a tiny large change still leaves a
                // grabbable thumb.
                if (thumbWidth < 10)
                    thumbWidth = 10;

                //Calculate thumb rect.
                int borderSide = (int)scrollBar.m_scrollThumbOptions.m_buttonShape.m_dBorderWidth;
                // The value's offset in the range is mapped onto the track and truncated. For
                // example, value 50 in 0..100 on a 168 px track gives 84.
                int relativeBar = (int)((scrollBar.m_dValue - scrollBar.m_dMinimum) * (double)thumbArea / (scrollBar.m_dMaximum - scrollBar.m_dMinimum));
                // Clamping keeps the thumb's far end at the right button. For example, value 95
                // gives 159, which is above 168 - 17 = 151, so it becomes 151.
                if (relativeBar > thumbArea - thumbWidth)
                    relativeBar = thumbArea - thumbWidth;
                // The track starts right after the left button, so the thumb is offset by that
                // button's width.
                thumbX = x + decreaseButtonWidth + relativeBar;
                thumbHeight = (int)scrollBar.m_scrollThumbOptions.m_dHeight;
                if (scrollBar.m_scrollThumbOptions.m_bAutoSize == true)
                    thumbHeight = height;
                scrollBar.m_scrollThumbOptions.m_buttonShape.m_dWidth = thumbWidth - 2 * borderSide;
                scrollBar.m_scrollThumbOptions.m_buttonShape.m_dHeight = thumbHeight - 2 * borderSide;
                // A thumb shorter than the bar is centred vertically. An auto-sized thumb fills
                // the full height.
                thumbY = y + (height - thumbHeight) / 2;
            }

            //Apply clipping rectangle to scroll bar area.
            RD.RectangleRD defaultScissor = m_rd.GetClipRect();

            // The clip is widened to the rectangle from 0,0 of size rdxkc by rdxkb so the bar can
            // draw in the margins. The clip saved just before this is put back as the last step.
            m_rd.SetClipRect(new RD.RectangleRD(0, 0, rdxkc, rdxkb));

            //Cache scroll bar area.
            scrollBar.m_rectScrollBar = new RD.RectangleRD(x, y, width, height);

            //Check if border drawdata must be created.
            if (scrollBar.m_bRenderBorder == true && scrollBar.m_drawDataBorder == null)
            {
                //Create new border drawdata.
                float lineWidth = (float)(scrollBar.m_lineStyle.m_dWidth / 2.0d);
                // With an inner border style, borderWidth stays 0 and the border rectangle grows
                // only by the line width.
                float borderWidth = 0;
                if (scrollBar.m_border.m_style == Arction.Wpf.ChartingMVVM.BorderType.Outer)
                {
                    // An Outer border pushes the outline outward by the border width. For example,
                    // a line width of 2 and an outer border of 3 give lineWidth = 1 + 3 = 4.
                    lineWidth += (float)scrollBar.m_border.m_dWidth;
                    borderWidth = (float)scrollBar.m_border.m_dWidth;
                }

                DrawData.Dispose(scrollBar.m_drawDataBorder);
                // The border rectangle is the bar grown by half the line width plus the outer
                // border on each side. With the numbers above it starts 4 px left of and above the
                // bar and is 2*3 + 2 = 8 px wider and taller.
                scrollBar.m_drawDataBorder = m_rd.MakeBorderRectDrawData(new RD.RectangleRD(x - lineWidth, y - lineWidth, (float)(width + 2 * borderWidth + scrollBar.m_lineStyle.m_dWidth), (float)(height + 2 * borderWidth + scrollBar.m_lineStyle.m_dWidth)),
                    true,
                    (float)scrollBar.m_lineStyle.m_dWidth,
                    scrollBar.m_lineStyle.m_enumPattern,
                    scrollBar.m_lineStyle.m_iPatternScale,
                    scrollBar.m_lineStyle.m_enumAntiAliasing,
                    scrollBar.m_lineStyle.m_color.ToArgb(),
                    scrollBar.m_lineStyle.ColorRGBA);
            }

            //Check if button drawdata must be created.
            if ((scrollBar.m_drawDataDecreaseButtonNormal == null || scrollBar.m_drawDataDecreaseButtonHighlighted == null))
            {
                // Button draw data is rebuilt only when either cached object is null. Otherwise
                // the existing objects are reused, so new positions or hover states appear only
                // after the cache has been cleared.
                RD.ColorRD args_1 = scrollBar.m_buttonOptions.m_buttonShape.m_colorTop;
                RD.ColorRD args_2 = scrollBar.m_buttonOptions.m_buttonShape.m_colorBottom;

                // invert button gradient highlight
                if (scrollBar.m_mousedOverElement == ScrollBarBase.Element.DecreaseButton && scrollBar.m_pressedElement == ScrollBarBase.PressedElement.DecreaseButton)
                {
                    // Swapping the top and bottom gradient colours gives the pressed look. This
                    // happens only while the mouse is both over and pressing the decrease button.
                    scrollBar.m_buttonOptions.m_buttonShape.m_colorTop = args_2;
                    scrollBar.m_buttonOptions.m_buttonShape.m_colorBottom = args_1;
                }

                // The left button is centred in its square at the start of the bar.
                m_rd.MakeShapeListDrawData(ref scrollBar.m_drawDataDecreaseButtonNormal, new RD.PointFloat[] { new RD.PointFloat(x + decreaseButtonWidth / 2f, decreaseButtonY + decreaseButtonHeight / 2f) }, ExtensionsClass.ToShapeDefinition(scrollBar.m_buttonOptions.m_buttonShape), false, false);

                // reset normal gradient
                scrollBar.m_buttonOptions.m_buttonShape.m_colorTop = args_1;
                // The configured colours are restored before the right button is built, so the
                // left button's press state never leaks onto it.
                scrollBar.m_buttonOptions.m_buttonShape.m_colorBottom = args_2;

                // invert highlight gradient
                if (scrollBar.m_mousedOverElement == ScrollBarBase.Element.IncreaseButton && scrollBar.m_pressedElement == ScrollBarBase.PressedElement.IncreaseButton)
                {
                    scrollBar.m_buttonOptions.m_buttonShape.m_colorTop = args_2;
                    scrollBar.m_buttonOptions.m_buttonShape.m_colorBottom = args_1;
                }

                // The right-end button is built at x + width minus half a button and is stored in
                // m_drawDataDecreaseButtonHighlighted. Its gradient swap follows the
                // IncreaseButton hover and press state.
                m_rd.MakeShapeListDrawData(ref scrollBar.m_drawDataDecreaseButtonHighlighted, new RD.PointFloat[] { new RD.PointFloat(x + width - decreaseButtonWidth / 2f, decreaseButtonY + decreaseButtonHeight / 2f) }, ExtensionsClass.ToShapeDefinition(scrollBar.m_buttonOptions.m_buttonShape), false, false);

                // reset gradients on last element here
                scrollBar.m_buttonOptions.m_buttonShape.m_colorTop = args_1;
                // Restoring the colours leaves the options object holding the configured gradient
                // after the draw data is built.
                scrollBar.m_buttonOptions.m_buttonShape.m_colorBottom = args_2;
            }

            //Check if button symbol drawdata must be created.
            if (scrollBar.m_drawDataDecreaseButtonSymbolNormal == null || scrollBar.m_drawDataDecreaseButtonSymbolHighlighted == null)
            {
                // The left symbol is rotated 180 degrees from the configured angle so it points
                // the other way. The configured angle is written back before the right symbol is
                // built.
                float orientation = (float)scrollBar.m_buttonOptions.m_symbol.m_dAngle;
                scrollBar.m_buttonOptions.m_symbol.m_dAngle += 180;

                int adjust1 = 0;
                int adjust2 = 0;
                // Hovering the decrease button shifts its symbol 1 px right and down, which gives
                // a pushed-in effect.
                if (scrollBar.m_mousedOverElement == ScrollBarBase.Element.DecreaseButton) { adjust1 = 1; adjust2 = 1; }

                //Update texture buffer for bitmap.
                if (scrollBar.m_buttonOptions.m_symbol.m_enumShape == Shape.Bitmap)
                {
                    // A texture is created only when there is none yet (index below zero) or the
                    // renderer has disposed it. Otherwise the stored index is reused.
                    if (scrollBar.m_buttonOptions.m_symbol.m_iTextureIndex < 0 || m_rd.IsTextureDisposed(scrollBar.m_buttonOptions.m_symbol.m_iTextureIndex))
                        scrollBar.m_buttonOptions.m_symbol.m_iTextureIndex = m_rd.CreateTexture(scrollBar.m_buttonOptions.m_symbol.m_imageBitmap, scrollBar.m_buttonOptions.m_symbol.m_iBitmapAlphaLevel);
                }

                // The left symbol shares the button centre, plus any hover shift.
                m_rd.MakeShapeListDrawData(ref scrollBar.m_drawDataDecreaseButtonSymbolNormal, new RD.PointFloat[] { new RD.PointFloat(x + decreaseButtonWidth / 2f + adjust1, decreaseButtonY + decreaseButtonHeight / 2f + adjust2) }, ExtensionsClass.ToShapeDefinition(scrollBar.m_buttonOptions.m_symbol), false, false);

                scrollBar.m_buttonOptions.m_symbol.m_dAngle = orientation;
                adjust1 = 0;
                adjust2 = 0;
                if (scrollBar.m_mousedOverElement == ScrollBarBase.Element.IncreaseButton) { adjust1 = 1; adjust2 = 1; }
                // The right symbol uses the configured angle and its own 1 px hover shift, and it
                // is stored in m_drawDataDecreaseButtonSymbolHighlighted.
                m_rd.MakeShapeListDrawData(ref scrollBar.m_drawDataDecreaseButtonSymbolHighlighted, new RD.PointFloat[] { new RD.PointFloat(x + width - decreaseButtonWidth / 2f + adjust1, decreaseButtonY + decreaseButtonHeight / 2f + adjust2) }, ExtensionsClass.ToShapeDefinition(scrollBar.m_buttonOptions.m_symbol), false, false);
            }

            //Check if scroll thumb drawdata must be created.
            if (scrollBar.m_drawDataScrollThumb == null)
            {
                // Thumb draw data is cached like the buttons and is rebuilt only when
                // m_drawDataScrollThumb is null.
                RD.ColorRD args_1 = scrollBar.m_scrollThumbOptions.m_buttonShape.m_colorTop;
                RD.ColorRD args_2 = scrollBar.m_scrollThumbOptions.m_buttonShape.m_colorBottom;

                //Invert scroll gradient highlight
                if (scrollBar.m_mousedOverElement == ScrollBarBase.Element.Thumb || (scrollBar.m_currentState == UserInteractiveObject.InteractionState.Selecting && scrollBar.m_pressedElement == ScrollBarBase.PressedElement.Thumb))
                {
                    // The thumb gradient is inverted while the mouse is over it, or while it is
                    // being dragged (Selecting with the thumb pressed), even if the pointer has
                    // left it.
                    scrollBar.m_scrollThumbOptions.m_buttonShape.m_colorTop = args_2;
                    scrollBar.m_scrollThumbOptions.m_buttonShape.m_colorBottom = args_1;
                }

                // The thumb shape is centred on its rectangle. The halves use integer division, so
                // an odd 17 px thumb is centred at thumbX + 8.
                m_rd.MakeShapeListDrawData(ref scrollBar.m_drawDataScrollThumb, new RD.PointFloat[] { new RD.PointFloat(thumbX + thumbWidth / 2, thumbY + thumbHeight / 2) }, ExtensionsClass.ToShapeDefinition(scrollBar.m_scrollThumbOptions.m_buttonShape), false, false);

                // clean up gradient state
                scrollBar.m_scrollThumbOptions.m_buttonShape.m_colorTop = args_1;
                // The colours are restored so the inverted gradient is used only for this one
                // build.
                scrollBar.m_scrollThumbOptions.m_buttonShape.m_colorBottom = args_2;
            }

            //Draw border if drawdata exists.
            if (scrollBar.m_bRenderBorder == true)
                m_rd.DrawWithDrawData(scrollBar.m_drawDataBorder);

            //Draw background.
            RD.PointFloat backgroundCenterpoint = new RD.PointFloat(0.5f, 0.5f);
            // Drawing order is border, then background, then buttons, then symbols, then thumb.
            // Each later item paints over the earlier ones.
            RD.RectangleRD backgroundRect = new RD.RectangleRD(x, y, width, height);
            // The background fill covers the bar rectangle and includes the configured border
            // style, width and gradient colours.
            RenderFill(backgroundRect, backgroundCenterpoint,
                scrollBar.m_backgroundFill, false, RD.RectangleRD.Empty, 0, scrollBar.m_border.m_style, (float)scrollBar.m_border.m_dWidth, scrollBar.m_border.m_colorTop, scrollBar.m_border.m_colorBottom, false);

            //Enable antialias for buttons only if using oval style.
            bool adjustButtonAntiAliasing = false;
            // Antialiasing is turned on for oval buttons only. Rectangular buttons are drawn
            // without it.
            if (scrollBar.m_buttonOptions.m_style == ScrollButtonStyle.Oval)
                adjustButtonAntiAliasing = true;
            if (adjustButtonAntiAliasing)
                m_rd.EnableAntiAlias(true);

            //Draw change value buttons.
            m_rd.DrawWithDrawData(scrollBar.m_drawDataDecreaseButtonNormal);
            // Both end buttons are drawn back to back under the same antialias setting.
            m_rd.DrawWithDrawData(scrollBar.m_drawDataDecreaseButtonHighlighted);

            //Antialias for symbols.
            if (!adjustButtonAntiAliasing)
                m_rd.EnableAntiAlias(true);

            //Draw symbols.
            m_rd.DrawWithDrawData(scrollBar.m_drawDataDecreaseButtonSymbolNormal);
            // Symbols are always drawn with antialiasing. If the buttons had not turned it on, it
            // was switched on just before this.
            m_rd.DrawWithDrawData(scrollBar.m_drawDataDecreaseButtonSymbolHighlighted);
            // Antialiasing is switched off after the symbols in every case, so the thumb and later
            // drawing start from an off state.
            m_rd.EnableAntiAlias(false);

            //Draw thumb if enabled.
            if (thumbEnabled == true)
            {
                // An oval thumb gets antialiasing for its own draw only, and it is switched off
                // again right after.
                if (scrollBar.m_scrollThumbOptions.m_style == ScrollButtonStyle.Oval)
                    m_rd.EnableAntiAlias(true);

                // This runs only when the large change fits the range. Otherwise the cached thumb
                // draw data is kept but not shown.
                m_rd.DrawWithDrawData(scrollBar.m_drawDataScrollThumb);

                // disable antialias if is activated
                if (scrollBar.m_scrollThumbOptions.m_style == ScrollButtonStyle.Oval)
                    m_rd.EnableAntiAlias(false);
            }

            //Restore clipping rect.
            m_rd.SetClipRect(defaultScissor);
        }

        #endregion

        #region VerticalScrollBar drawing.

        /// <summary>
        /// Draws vertical scroll bar.
        /// </summary>
        void DrawScrollBar(VerticalScrollBar scrollBar)
        {
            //Check if scroll bar is visible.
            if (!scrollBar.m_bVisible)
                return;

            //Link.
            if (scrollBar != null)
                scrollBar.SetParent(this);

            //Cache scroll bar rect.
            int x = scrollBar.m_offset.m_iX;
            // The vertical bar reads the same offset and size fields as the horizontal one,
            // truncated to pixels.
            int y = scrollBar.m_offset.m_iY;
            int width = (int)scrollBar.m_size.m_dWidth;
            int height = (int)scrollBar.m_size.m_dHeight;

            //Process alignment.
            if (m_chartType == ActiveView.ViewXY)
            {
                // In ViewXY the listed alignments stretch the bar over the graph height, rdxkb
                // minus the top and bottom margins, and start it at the top margin.
                switch (scrollBar.m_alignment)
                {
                    case VerticalScrollBarAlignment.RightToGraph:
                        height = rdxkb - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom;
                        // RightToGraph puts the bar's left edge at rdxkc minus the right margin.
                        x += rdxkc - m_viewXY.m_iMarginRight;
                        y += m_viewXY.m_iMarginTop;
                        break;
                    case VerticalScrollBarAlignment.LeftToGraph:
                        height = rdxkb - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom;
                        // LeftToGraph subtracts the bar width so its right edge touches the left
                        // margin line.
                        x += m_viewXY.m_iMarginLeft - width;
                        y += m_viewXY.m_iMarginTop;
                        break;
                    case VerticalScrollBarAlignment.GraphCenter:
                        height = rdxkb - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom;
                        // GraphCenter centres the bar horizontally in rdxkc. For example, with
                        // rdxkc 600 and a 16 px bar, x becomes 292 plus the offset.
                        x += rdxkc / 2 - width / 2;
                        y += m_viewXY.m_iMarginTop;
                        break;
                }
            }

            //Process buttons and thumb.
            bool thumbEnabled = true;
            int thumbX = 0;
            int thumbY = 0;
            int thumbWidth = 0;
            int thumbHeight = 0;
            int decreaseButtonWidth = (int)scrollBar.m_buttonOptions.m_dWidth;
            int decreaseButtonHeight = (int)scrollBar.m_buttonOptions.m_dHeight;
            // Here the decrease button sits at the bottom of the bar and the increase button at
            // the top.
            int decreaseButtonY = y + height - decreaseButtonHeight;
            int increaseButtonY = y;
            if (scrollBar.m_buttonOptions.m_bAutoSize == true)
            {
                // With auto-size the buttons become squares as wide as the bar, and the bottom
                // button's y is recomputed from the new height.
                decreaseButtonWidth = width;
                decreaseButtonHeight = decreaseButtonWidth;
                decreaseButtonY = y + height - decreaseButtonHeight;
            }
            // Shape size leaves room for the border on both sides, as in the horizontal bar.
            scrollBar.m_buttonOptions.m_buttonShape.m_dWidth = decreaseButtonWidth - 2 * scrollBar.m_buttonOptions.m_buttonShape.m_dBorderWidth;
            scrollBar.m_buttonOptions.m_buttonShape.m_dHeight = decreaseButtonHeight - 2 * scrollBar.m_buttonOptions.m_buttonShape.m_dBorderWidth;
            // A large change bigger than the range disables the thumb, and its size and position
            // stay zero.
            if (scrollBar.m_dLargeChange > scrollBar.m_dMaximum - scrollBar.m_dMinimum)
            {
                //Disable thumb.
                thumbEnabled = false;
            }
            else
            {
                //Calculate thumb area.
                int thumbArea = (int)height - decreaseButtonHeight * 2;
                // The track is the bar height minus both buttons. For example, a 300 px bar with
                // 16 px buttons gives 268 px, and LargeChange 10 over a range of 100 gives a thumb
                // of 27 px.
                int spanMax = (int)((double)scrollBar.m_dLargeChange * (double)thumbArea / (scrollBar.m_dMaximum - scrollBar.m_dMinimum) + 0.5);
                if (spanMax < 1)
                    spanMax = 1;
                // As with the horizontal bar, the thumb length never drops below 10 px.
                if (spanMax < 10)
                    thumbHeight = 10;
                else
                    thumbHeight = spanMax;

                //Calculate thumb rect.
                int borderSide = (int)scrollBar.m_scrollThumbOptions.m_buttonShape.m_dBorderWidth;
                // The offset is measured from the top. For example, value 25 in 0..100 on a 268 px
                // track gives 67, clamped so the thumb's bottom stays above the bottom button.
                int relativeBar = (int)((scrollBar.m_dValue - scrollBar.m_dMinimum) * (double)thumbArea / (scrollBar.m_dMaximum - scrollBar.m_dMinimum));
                if (relativeBar > thumbArea - thumbHeight)
                    relativeBar = thumbArea - thumbHeight;
                // The thumb starts below the top button, so larger values move it down toward the
                // decrease button.
                thumbY = y + relativeBar + decreaseButtonHeight;
                // An auto-sized thumb is as wide as the bar. Otherwise its cross size comes from
                // m_scrollThumbOptions.m_dHeight, the same option the horizontal bar uses for its
                // thumb height.
                if (scrollBar.m_scrollThumbOptions.m_bAutoSize == true)
                    thumbWidth = width;
                else
                    thumbWidth = (int)scrollBar.m_scrollThumbOptions.m_dHeight;
                scrollBar.m_scrollThumbOptions.m_buttonShape.m_dWidth = thumbWidth - 2 * borderSide;
                scrollBar.m_scrollThumbOptions.m_buttonShape.m_dHeight = thumbHeight - 2 * borderSide;
                // The thumb is left-aligned with the bar.
                thumbX = x;
            }

            //Apply clipping rectangle to scroll bar area.
            RD.RectangleRD defaultScissor = m_rd.GetClipRect();

            // The wider clip lets the bar draw in the margins, and the saved clip is restored at
            // the end.
            m_rd.SetClipRect(new RD.RectangleRD(0, 0, rdxkc, rdxkb));

            //Cache scroll bar area.
            scrollBar.m_rectScrollBar = new RD.RectangleRD(x, y, width, height);

            //Check if border drawdata must be created.
            if (scrollBar.m_bRenderBorder == true && scrollBar.m_drawDataBorder == null)
            {
                //Create new border drawdata.
                float lineWidth = (float)(scrollBar.m_lineStyle.m_dWidth / 2.0d);
                float borderWidth = 0;
                // An Outer border grows the outline outward by the border width, just as in the
                // horizontal overload.
                if (scrollBar.m_border.m_style == BorderType.Outer)
                {
                    lineWidth += (float)scrollBar.m_border.m_dWidth;
                    borderWidth = (float)scrollBar.m_border.m_dWidth;
                }

                DrawData.Dispose(scrollBar.m_drawDataBorder);
                scrollBar.m_drawDataBorder = m_rd.MakeBorderRectDrawData(new RD.RectangleRD(x - lineWidth, y - lineWidth, (float)(width + 2 * borderWidth + scrollBar.m_lineStyle.m_dWidth), (float)(height + 2 * borderWidth + scrollBar.m_lineStyle.m_dWidth)),
                    true,
                    (float)scrollBar.m_lineStyle.m_dWidth,
                    scrollBar.m_lineStyle.m_enumPattern,
                    scrollBar.m_lineStyle.m_iPatternScale,
                    scrollBar.m_lineStyle.m_enumAntiAliasing,
                    scrollBar.m_lineStyle.m_color.ToArgb(),
                    scrollBar.m_lineStyle.ColorRGBA);
            }

            //Check if button drawdata must be created.
            if ((scrollBar.m_drawDataDecreaseButtonNormal == null || scrollBar.m_drawDataDecreaseButtonHighlighted == null))
            {
                // Button draw data is rebuilt only when either cached object is null.
                RD.ColorRD args_1 = scrollBar.m_buttonOptions.m_buttonShape.m_colorTop;
                RD.ColorRD args_2 = scrollBar.m_buttonOptions.m_buttonShape.m_colorBottom;

                // invert button gradient highlight
                if (scrollBar.m_mousedOverElement == ScrollBarBase.Element.DecreaseButton && scrollBar.m_pressedElement == ScrollBarBase.PressedElement.DecreaseButton)
                {
                    scrollBar.m_buttonOptions.m_buttonShape.m_colorTop = args_2;
                    scrollBar.m_buttonOptions.m_buttonShape.m_colorBottom = args_1;
                }
                // The top button is built into m_drawDataDecreaseButtonNormal, centred at
                // increaseButtonY. Its gradient swap follows the DecreaseButton hover and press
                // state.
                m_rd.MakeShapeListDrawData(ref scrollBar.m_drawDataDecreaseButtonNormal, new RD.PointFloat[] { new RD.PointFloat(x + width / 2f, increaseButtonY + decreaseButtonHeight / 2f) }, ExtensionsClass.ToShapeDefinition(scrollBar.m_buttonOptions.m_buttonShape), false, false);
                scrollBar.m_buttonOptions.m_buttonShape.m_colorTop = args_1;
                scrollBar.m_buttonOptions.m_buttonShape.m_colorBottom = args_2;

                // invert button gradient highlight
                if (scrollBar.m_mousedOverElement == ScrollBarBase.Element.IncreaseButton && scrollBar.m_pressedElement == ScrollBarBase.PressedElement.IncreaseButton)
                {
                    scrollBar.m_buttonOptions.m_buttonShape.m_colorTop = args_2;
                    scrollBar.m_buttonOptions.m_buttonShape.m_colorBottom = args_1;
                }

                // The bottom button is built at decreaseButtonY into
                // m_drawDataDecreaseButtonHighlighted, and its swap follows the IncreaseButton
                // state.
                m_rd.MakeShapeListDrawData(ref scrollBar.m_drawDataDecreaseButtonHighlighted, new RD.PointFloat[] { new RD.PointFloat(x + width / 2f, decreaseButtonY + decreaseButtonHeight / 2f) }, ExtensionsClass.ToShapeDefinition(scrollBar.m_buttonOptions.m_buttonShape), false, false);
                scrollBar.m_buttonOptions.m_buttonShape.m_colorTop = args_1;
                scrollBar.m_buttonOptions.m_buttonShape.m_colorBottom = args_2;
            }

            //Check if button symbol drawdata must be created.
            if (scrollBar.m_drawDataDecreaseButtonSymbolNormal == null || scrollBar.m_drawDataDecreaseButtonSymbolHighlighted == null)
            {
                // The top symbol gets the configured angle plus 180 degrees. The angle is written
                // back before the bottom symbol is built.
                float orientation = (float)scrollBar.m_buttonOptions.m_symbol.m_dAngle;
                scrollBar.m_buttonOptions.m_symbol.m_dAngle += 180;

                int adjust1 = 0;
                int adjust2 = 0;
                if (scrollBar.m_mousedOverElement == ScrollBarBase.Element.DecreaseButton) { adjust1 = 1; adjust2 = 1; }

                //Update texture buffer for bitmap.
                if (scrollBar.m_buttonOptions.m_symbol.m_enumShape == Shape.Bitmap)
                {
                    if (scrollBar.m_buttonOptions.m_symbol.m_iTextureIndex < 0 || m_rd.IsTextureDisposed(scrollBar.m_buttonOptions.m_symbol.m_iTextureIndex))
                        scrollBar.m_buttonOptions.m_symbol.m_iTextureIndex = m_rd.CreateTexture(scrollBar.m_buttonOptions.m_symbol.m_imageBitmap, scrollBar.m_buttonOptions.m_symbol.m_iBitmapAlphaLevel);
                }

                // The top symbol is centred on the top button, with a 1 px shift while the
                // decrease button is hovered.
                m_rd.MakeShapeListDrawData(ref scrollBar.m_drawDataDecreaseButtonSymbolNormal, new RD.PointFloat[] { new RD.PointFloat(x + width / 2f + adjust1, increaseButtonY + decreaseButtonHeight / 2f + adjust2) }, ExtensionsClass.ToShapeDefinition(scrollBar.m_buttonOptions.m_symbol), false, false);

                scrollBar.m_buttonOptions.m_symbol.m_dAngle = orientation;
                adjust1 = 0;
                adjust2 = 0;
                if (scrollBar.m_mousedOverElement == ScrollBarBase.Element.IncreaseButton) { adjust1 = 1; adjust2 = 1; }
                // The bottom symbol uses the configured angle and shifts 1 px while the increase
                // button is hovered.
                m_rd.MakeShapeListDrawData(ref scrollBar.m_drawDataDecreaseButtonSymbolHighlighted, new RD.PointFloat[] { new RD.PointFloat(x + width / 2f + adjust1, decreaseButtonY + decreaseButtonHeight / 2f + adjust2) }, ExtensionsClass.ToShapeDefinition(scrollBar.m_buttonOptions.m_symbol), false, false);
            }

            //Check if scroll thumb drawdata must be created.
            if (scrollBar.m_drawDataScrollThumb == null)
            {
                // Thumb draw data is rebuilt only when its cache is null.
                RD.ColorRD args_1 = scrollBar.m_scrollThumbOptions.m_buttonShape.m_colorTop;
                RD.ColorRD args_2 = scrollBar.m_scrollThumbOptions.m_buttonShape.m_colorBottom;

                //Invert scroll gradient highlight
                if (scrollBar.m_mousedOverElement == ScrollBarBase.Element.Thumb || (scrollBar.m_currentState == UserInteractiveObject.InteractionState.Selecting && scrollBar.m_pressedElement == ScrollBarBase.PressedElement.Thumb))
                {
                    scrollBar.m_scrollThumbOptions.m_buttonShape.m_colorTop = args_2;
                    scrollBar.m_scrollThumbOptions.m_buttonShape.m_colorBottom = args_1;
                }

                // The thumb is centred horizontally on the bar (thumbX is x) and vertically on its
                // own rectangle.
                m_rd.MakeShapeListDrawData(ref scrollBar.m_drawDataScrollThumb, new RD.PointFloat[] { new RD.PointFloat(thumbX + width / 2f, (float)(thumbY + thumbHeight / 2)) }, ExtensionsClass.ToShapeDefinition(scrollBar.m_scrollThumbOptions.m_buttonShape), false, false);

                scrollBar.m_scrollThumbOptions.m_buttonShape.m_colorTop = args_1;
                scrollBar.m_scrollThumbOptions.m_buttonShape.m_colorBottom = args_2;
            }

            //Draw border if drawdata exists.
            if (scrollBar.m_bRenderBorder == true)
                m_rd.DrawWithDrawData(scrollBar.m_drawDataBorder);

            //Draw background.
            RD.PointFloat backgroundCenterpoint = new RD.PointFloat(0.5f, 0.5f);
            // Background, buttons, symbols and thumb are drawn in the same order as the horizontal
            // bar, so later items cover earlier ones.
            RD.RectangleRD backgroundRect = new RD.RectangleRD(x, y, width, height);
            RenderFill(backgroundRect, backgroundCenterpoint,
                scrollBar.m_backgroundFill, false, RD.RectangleRD.Empty, 0, scrollBar.m_border.m_style, (float)scrollBar.m_border.m_dWidth, scrollBar.m_border.m_colorTop, scrollBar.m_border.m_colorBottom, false);

            //Enable antialias for buttons only if using oval style.
            bool adjustButtonAntiAliasing = false;
            // Only oval buttons are antialiased. The symbols then always get antialiasing, and it
            // is switched off after them.
            if (scrollBar.m_buttonOptions.m_style == ScrollButtonStyle.Oval)
                adjustButtonAntiAliasing = true;
            if (adjustButtonAntiAliasing)
                m_rd.EnableAntiAlias(true);

            //Draw change value buttons.
            m_rd.DrawWithDrawData(scrollBar.m_drawDataDecreaseButtonNormal);
            m_rd.DrawWithDrawData(scrollBar.m_drawDataDecreaseButtonHighlighted);

            //Antialias for symbols.
            if (!adjustButtonAntiAliasing)
                m_rd.EnableAntiAlias(true);

            //Draw symbols.
            m_rd.DrawWithDrawData(scrollBar.m_drawDataDecreaseButtonSymbolNormal);
            m_rd.DrawWithDrawData(scrollBar.m_drawDataDecreaseButtonSymbolHighlighted);
            // Antialiasing is switched off after the symbols in every case.
            m_rd.EnableAntiAlias(false);

            //Draw thumb if enabled.
            if (thumbEnabled == true)
            {
                // The antialiasing for an oval thumb is limited to the thumb draw.
                if (scrollBar.m_scrollThumbOptions.m_style == ScrollButtonStyle.Oval)
                    m_rd.EnableAntiAlias(true);
                m_rd.DrawWithDrawData(scrollBar.m_drawDataScrollThumb);
                if (scrollBar.m_scrollThumbOptions.m_style == ScrollButtonStyle.Oval)
                    m_rd.EnableAntiAlias(false);
            }

            //Restore clipping rect.
            m_rd.SetClipRect(defaultScissor);
        }

        #endregion

        #region MessageHand

        /// <summary>Requests a redraw of the chart unless it is being disposed.</summary>
        internal void ChartPropertyChanged(object sender)
        {
            // Redraw requests are dropped while the chart is disposing or after it has been
            // disposed.
            if (!m_bDisposing && !m_bDisposed)
                RequestRedraw();
        }

        /// <summary>Tells whether the last chart message was forwarded to the message handler.</summary>
        internal bool IsChartMessageHandled()
        {
            // rdxni is set to true after ProcessMessage forwards a message and to false when
            // SetChartMessagePending stores one.
            return rdxni;
        }

        ///<summary>Forwards a chart message to the message handler or stores it as pending, and throws a chart exception when required.</summary>
        internal void SetChartMessagePending(MessageSeverity messageSeverity, MessageType messageType, object messageSource, string details, string stackTrace, bool throwLogic, Exception internalError = null)
        {
            // errorLog joins the message type, severity, details, the source's type name (or the
            // null text) and the stack trace through the resource template.
            string errorLog = string.Format(Resources.stringProcessingError, messageType, messageSeverity, details,
                                                   messageSource != null ? messageSource.GetType().Name : Resources.stringNull,
                                                   stackTrace);
            // When rdxol is set, the message goes out at once with a description derived from its
            // type and the current time.
            if (rdxol != null)
            {
                ProcessMessage(messageSeverity, messageType, SharedExtensions.ToString(messageType), details, stackTrace, this,
                               messageSource, DateTime.Now, internalError);
            }
            else
            {
                // Without rdxol, the message is kept in the rdxn* fields and marked as not
                // handled. Any severity at or above Critical then forces the exception below.
                rdxnc = messageSeverity;
                rdxnd = messageType;
                rdxne = messageSource;
                rdxnf = details;
                rdxng = stackTrace;
                rdxnh = DateTime.Now;
                rdxni = false;
                if (messageSeverity >= MessageSeverity.Critical)
                    throwLogic = true;
            }

            //Throw a managed exception upon logical errors
            if ((m_chartOptions != null && m_chartOptions.m_bThrowOnError && messageSeverity > MessageSeverity.Warning) || throwLogic || messageSeverity == MessageSeverity.Critical)
            {
                // The exception is thrown when ThrowOnError is set and severity is above Warning,
                // when throwLogic is set, or when severity is Critical. This happens even if the
                // handler already received the message. A Warning with ThrowOnError and no
                // throwLogic does not throw.
                ChartMessageInfo messageInfo = new ChartMessageInfo();
                messageInfo.MessageSeverity = messageSeverity;
                messageInfo.MessageType = messageType;
                messageInfo.Description = SharedExtensions.ToString(messageType);
                messageInfo.Details = details;
                messageInfo.Chart = this;
                messageInfo.Source = messageSource;
                // The exception's timestamp is read again here, so it can differ slightly from the
                // stored or forwarded one.
                messageInfo.TimeStamp = DateTime.Now;
                messageInfo.StackTrace = stackTrace;
                messageInfo.InternalError = internalError;
                throw new ChartException(this, messageInfo, true);
            }
        }

        /// <summary>
        /// ProcessMessage returns without doing anything when there is no handler in rdxol or no
        /// chart options.
        /// </summary>
        void ProcessMessage(MessageSeverity messageSeverity, MessageType messageType, string description, string details, string stackTrace, LightningChart sender, object messageSource, DateTime timeStamp, Exception internalError = null)
        {
            if (rdxol == null || m_chartOptions == null)
                return;

            if (messageSeverity == MessageSeverity.None)
            {
                // A message with severity None is raised to Warning, and the resource note is
                // appended to its details.
                messageSeverity = MessageSeverity.Warning;
                details += Resources.stringHandlingNoMinMessageSeverity;
            }

            //If we are not interested in this type of a message, do not forward it to a user program.
            if (messageSeverity < m_chartOptions.m_eChartMessageMinimumLevel && messageSeverity != MessageSeverity.Critical)
                return;

            // By this point, messages below m_eChartMessageMinimumLevel have already returned,
            // except Critical ones, which always get through.
            ChartMessageInfo messageInfo = new ChartMessageInfo();
            messageInfo.MessageSeverity = messageSeverity;
            messageInfo.MessageType = messageType;
            messageInfo.Description = description;
            messageInfo.Details = details;
            messageInfo.Chart = sender;
            messageInfo.Source = messageSource;
            messageInfo.StackTrace = stackTrace;
            messageInfo.TimeStamp = timeStamp;
            messageInfo.InternalError = internalError;
            // rdxni is set only after the handler returns, so if the handler throws, the flag
            // keeps its earlier value.
            rdxol.Invoke(messageInfo);
            rdxni = true;
        }

        #endregion

        #region IChartNodeInt Members

        /// <summary>
        /// NotifyChartNode routes through the explicit interface method, so internal callers and
        /// child nodes share one path.
        /// </summary>
        void NotifyChartNode(object sender, object changedObject, uint bitChanges, string propertyName)
        {
            ((IChartNodeInt)this).receiveNotification(sender, changedObject, bitChanges, propertyName);
        }

        void IChartNodeInt.receiveNotification(object sender, object changedObject, uint bitChanges, string propertyName)
        {
            // bNotify is true when rdxjz is zero. When rdxjz is nonzero, it is true only while the
            // effect controller timer is busy.
            bool bNotify = rdxjz == 0 || (rdxjz != 0 && ChartTools.IsEffectControllerBusy(m_effectControllerTimer));

            // The sender and changed-object branches are exclusive, so the first match wins. A
            // title change invalidates the layout, and in ViewXY it also brings the badges to the
            // front.
            if (sender is Arction.Wpf.ChartingMVVM.Titles.ChartTitle)
            {
                //Title properties changed.
                InvalidateLayout();
                if (m_chartType == ActiveView.ViewXY)
                {
                    BringBadgesToFront();
                }
            }
            else if (changedObject == m_fillBackground)
            {
                // A background fill change copies its colour, as ARGB, into the clear colour of
                // the render device.
                m_iColorRenderDeviceClear = m_fillBackground.m_color.ToArgb();
            }
            else if (changedObject is AxisX)
            {
                // An AxisX change affects the layout only when its bits include ChangeLayout.
                if ((bitChanges & (uint)ActionNeeded.ChangeLayout) == (uint)ActionNeeded.ChangeLayout)
                {
                    InvalidateLayout();
                }
            }
            else if (sender is HorizontalScrollBar)
            {
                // A scroll bar sender with UpdateChartScrollbar first updates itself. The bit
                // check further down then updates every scroll bar, so this one is updated twice.
                if ((bitChanges & (uint)ActionNeeded.UpdateChartScrollbar) == (uint)ActionNeeded.UpdateChartScrollbar)
                    ((HorizontalScrollBar)sender).UpdateChart();
            }
            else if (sender is VerticalScrollBar)
            {
                if ((bitChanges & (uint)ActionNeeded.UpdateChartScrollbar) == (uint)ActionNeeded.UpdateChartScrollbar)
                    ((VerticalScrollBar)sender).UpdateChart();
            }

            // The bit checks from here on run for any sender, whichever branch above matched.
            // Refresh updates the solid 3D lighting.
            if ((bitChanges & (uint)ActionNeeded.Refresh) == (uint)ActionNeeded.Refresh)
            {
                UpdateSolid3DLighting();
            }
            // ReConstruct triggers Calculate(false).
            if ((bitChanges & (uint)ActionNeeded.ReConstruct) == (uint)ActionNeeded.ReConstruct)
            {
                Calculate(false);
            }
            // UpdateChartScrollbar makes every horizontal and vertical scroll bar update.
            if ((bitChanges & (uint)ActionNeeded.UpdateChartScrollbar) == (uint)ActionNeeded.UpdateChartScrollbar)
            {
                UpdateScrollBars();
            }
            if (changedObject is AutoLabelLocator)
            {
                // Any AutoLabelLocator change recalculates the rectangle of the XY view's locator.
                m_viewXY.m_autoLabelLocator.CalcRect();
            }

            // A redraw is requested only when the StructuralChange bit is not set, and only when
            // bNotify or rdxmn is true.
            if ((bitChanges & (uint)ActionNeeded.StructuralChange) != (uint)ActionNeeded.StructuralChange)
            {
                if (bNotify || rdxmn)
                    ChartPropertyChanged(sender);
            }
        }

        /// <summary>
        /// The chart refuses any parent and always reports false.
        /// </summary>
        bool IChartNodeInt.SetParent(IChartNodeInt parent)
        {
            return false;
        }

        LightningChart IChartNodeInt.Chart
        {
            get { return this; }
        }

        /// <summary>
        /// Both Chart and Parent return this chart itself.
        /// </summary>
        IChartNodeInt IChartNodeInt.Parent
        {
            get { return this; }
        }

        #endregion

        #region Serialization Support

        /// <summary>Called by .Net serialization mechanism, prior to chart serialization.</summary>
        [System.Runtime.Serialization.OnSerializing]
        void PrepareSerializableObject(System.Runtime.Serialization.StreamingContext context)
        {
        }

        #endregion

        #region Scroll bars

        /// <summary>
        /// Updates all horizontal and vertical scroll bars.
        /// </summary>
        void UpdateScrollBars()
        {
            // A null list is skipped. Each bar in a list gets UpdateChart in list order.
            if (m_listHorizontalScrollBars != null)
                foreach (HorizontalScrollBar scrollBar in m_listHorizontalScrollBars)
                {
                    scrollBar.UpdateChart();
                }
            if (m_listVerticalScrollBars != null)
                foreach (VerticalScrollBar scrollBar in m_listVerticalScrollBars)
                {
                    scrollBar.UpdateChart();
                }
        }

        #endregion

        #region Misc

        /// <summary>
        /// CollectReferences is called on the background fill and on each of rdxjv, rdxjw and rdxjx
        /// that is not null.
        /// </summary>
        void CollectFills()
        {
            if (m_fillBackground != null)
                m_fillBackground.CollectReferences();
            if (rdxjv != null)
                rdxjv.CollectReferences();
            if (rdxjw != null)
                rdxjw.CollectReferences();
            if (rdxjx != null)
                rdxjx.CollectReferences();
        }

        #endregion
    }
}

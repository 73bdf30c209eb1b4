/*
 * Renders the 3D pie view's legend box and the complete polar view for the chart control.
 * Draw_ViewPie3D places legend entries in a row-first or column-first grid using the sizes in
 * HotClickData. For each entry, Draw_PieLegendBoxTitleNIcon draws the checkbox and icon at once
 * but only queues the title text, and the caller then draws the queued titles in one batch clipped
 * to the legend box. Draw_ViewPolar runs a fixed sequence: layout and margins, annotations behind
 * the grid, axes and series split by draw order, grids and content, axis titles and nibs, markers,
 * legend boxes and the data cursor. Draw data for slice icons, axis geometry and the clip-mask
 * sector is cached on fields and rebuilt only when it is null, dirty or its inputs change.
 * Antialiasing and the clip rectangle are renderer-wide state, which these methods set before
 * drawing and restore afterwards.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Arction.RenderingEngine;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.Views;
using Arction.WinForms.Charting.Views.ViewPolar;
using Arction.WinForms.Charting.Views.ViewPie3D;
using Arction.WinForms.Charting.Views.ViewRound;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.Titles;

namespace Arction.WinForms.Charting
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt
    {
        #region METHODS:

        #region Draw_ViewPie3D
        /// <summary>
        /// Draws the legend box of the 3D pie view.
        /// </summary>
        private void Draw_ViewPie3D(HotClickData hotClickData)
        {
            // Returns before touching any renderer state when there is no renderer, no pie legend
            // box, or the legend box is hidden.
            if (m_rd == null || m_viewPie3D.m_legendBox3DPie == null || !m_viewPie3D.m_legendBox3DPie.m_bVisible)
                return;

            // Disable antialiasing for 2D shapes not to disturb 3D graphics
            m_rd.EnableAntiAlias(false);

            // Calculate legend box position data if necessary
            LegendBoxBase legendBox = m_viewPie3D.m_legendBox3DPie;
            // Position data is computed against the pie view before Draw_LegendBox and the
            // positioning helpers read it, so they work with current sizes.
            if (legendBox != null)
                legendBox.Calculate_PositionData(m_viewPie3D);

            // Draw LegendBox background and border
            Draw_LegendBox(legendBox, hotClickData.insideGraphX, hotClickData.insideGraphY,
                hotClickData.graphWidth, hotClickData.graphHeight,
                hotClickData.padding,
                false);



            // RENDER PIE SLICE LEGEND ITEM TEXTS WHICH WERE BATCHED


            int pieSliceCount = (m_viewPie3D.m_listPieItems != null ? m_viewPie3D.m_listPieItems.Count : 0);

            // Runs once per pie item. Each pass rebuilds the filtered lists from scratch and lays
            // out every visible entry again, because pieSliceIndex and sliceCountVisible restart
            // at zero inside the loop.
            for (int slice = 0; slice < pieSliceCount; slice++)
            {
                // Prepare

                int pieSliceIndex = 0;

                // filter out series that don't have show in legend box set
                List<ColorBandSliceInfo> destSlice = new List<ColorBandSliceInfo>();
                // Holds the PieSlice objects in the same order as destSlice, so one index
                // addresses both. Here destSlice is read only for its Count, which bounds the grid
                // loops.
                List<PieSlice> destSliceInfo = new List<PieSlice>();
                // Counts cells filled in this pass. For example, 5 visible entries in a 2 by 3
                // grid fill 5 cells, and the sixth cell hits the break.
                int sliceCountVisible = 0;

                if (m_viewPie3D.m_listPieItems != null)
                {
                    foreach (PieSlice serie in m_viewPie3D.m_listPieItems)
                    {

                        Titles.SeriesTitle3DBase title = serie.m_title;

                        // A slice with m_bShowInLegendBox false gets no cell. This also means its
                        // checkbox and text coordinates are not written in this pass.
                        if (serie.m_bShowInLegendBox)
                        {
                            destSlice.Add(new ColorBandSliceInfo(title.m_strTitleText, RectangleRD.Empty, false));
                            destSliceInfo.Add(serie);
                        }
                    }
                }

                // Titles are gathered here instead of drawn one by one, so that all of them go out
                // in a single DrawRotatedStringBatch call under one clip rectangle.
                List<BatchTextDrawItem> batchGatherItems = new List<BatchTextDrawItem>();   // Batching pie slice

                // Iterate through icons and titles and draw them
                PointInt legendBoxInnerPad = new PointInt();

                // Horizontal layouts fill row by row: the outer loop walks hotClickData.rows, the
                // inner loop walks cols, and (c, p) is passed as (row, column).
                if (legendBox.m_layout == LegendBoxLayout.HorizontalRowWrap ||
                    legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
                {
                    // Scroll bar values offset every cell position, so entries scrolled out of
                    // view land outside the legend's valid area. A missing scroll bar means no
                    // offset.
                    int horizSlide = (legendBox.m_horizontalScrollBar != null ? (int)legendBox.m_horizontalScrollBar.Value : 0);
                    int vertSlide = (legendBox.m_verticalScrollBar != null ? (int)legendBox.m_verticalScrollBar.Value : 0);

                    for (int c = 0; c < hotClickData.rows; c++)
                    {
                        for (int p = 0; p < hotClickData.cols; p++)
                        {
                            // The break leaves only the inner loop. The outer loop keeps going,
                            // but every later inner loop breaks on its first check.
                            if (sliceCountVisible >= destSlice.Count) break;

                            // Default text colour. It is replaced by the slice title colour when
                            // m_bUseSeriesTitlesColors is set, and may still be replaced by the
                            // highlight colour inside Draw_PieLegendBoxTitleNIcon.
                            ColorRD itemColor = legendBox.m_colorForeground;
                            // Use series colors for items color.
                            if (legendBox.m_bUseSeriesTitlesColors)
                                itemColor = destSliceInfo[pieSliceIndex].m_title.m_color;

                            int titleX, titleY, checkBoxX, checkBoxY, iconX, iconY;
                            int drawWidthTitle, drawHeightTitle;

                            // Computes the title, checkbox and icon positions for this cell.
                            // legendBoxInnerPad is passed by ref and shared by all cells of the
                            // pass.
                            Calc_LegendBox_TitleIconPositioning(legendBox,
                                hotClickData.insideGraphX, hotClickData.insideGraphY,
                                hotClickData.padding,
                                horizSlide, vertSlide,
                                c, p, hotClickData.maxColWidth, hotClickData.maxRowHeight, hotClickData.charHeight,
                                false, false,
                                out titleX, out titleY, out checkBoxX, out checkBoxY, out iconX, out iconY,
                                out drawWidthTitle, out drawHeightTitle,
                                ref legendBoxInnerPad);

                            // Icons
                            Draw_PieLegendBoxTitleNIcon(destSliceInfo[pieSliceIndex],
                                iconX, iconY, hotClickData.iconWidth, hotClickData.iconHeight, checkBoxX, checkBoxY,
                                legendBox.m_checkBoxSize, legendBox.m_seriesTitleFont, titleX, titleY,
                                itemColor, ref batchGatherItems);

                            pieSliceIndex++;
                            sliceCountVisible++;
                        }
                    }

                    // draw just those items that we batched: LegendBox
                    RectangleRD legendBoxTitlebatchClip = Calc_LegendBox_BatchDrawClip(legendBox, false);
                    // A zero-size clip means no clipping, so the batch is drawn only when the
                    // legend clip has positive width and height. Otherwise the text could spill
                    // outside the box.
                    if (legendBoxTitlebatchClip.Height > 0 && legendBoxTitlebatchClip.Width > 0)
                    {
                        // The previous clip is saved and restored so that later drawing is not
                        // confined to the legend area.
                        RectangleRD prevClip = m_rd.GetClipRect();
                        m_rd.SetClipRect(legendBoxTitlebatchClip);
                        m_rd.DrawRotatedStringBatch(batchGatherItems, false);
                        m_rd.SetClipRect(prevClip);
                    }
                }
                else if (legendBox.m_layout == LegendBoxLayout.Vertical ||
                        legendBox.m_layout == LegendBoxLayout.VerticalColumnSpan)
                {
                    int horizSlide = (legendBox.m_horizontalScrollBar != null ? (int)legendBox.m_horizontalScrollBar.Value : 0);
                    int vertSlide = (legendBox.m_verticalScrollBar != null ? (int)legendBox.m_verticalScrollBar.Value : 0);

                    // Vertical layouts fill column by column: the outer loop walks cols and the
                    // inner loop walks rows. With 3 rows, entries 0 to 2 fill the first column and
                    // entry 3 starts the second. The helper is still given (p, c) as (row,
                    // column).
                    for (int c = 0; c < hotClickData.cols; c++)
                    {
                        for (int p = 0; p < hotClickData.rows; p++)
                        {
                            if (sliceCountVisible >= destSlice.Count) break;

                            ColorRD itemColor = legendBox.m_colorForeground;
                            // Use series colors for items color.
                            if (legendBox.m_bUseSeriesTitlesColors)
                                itemColor = destSliceInfo[pieSliceIndex].m_title.m_color;

                            int titleX, titleY, checkBoxX, checkBoxY, iconX, iconY;
                            int drawWidthTitle, drawHeightTitle;

                            Calc_LegendBox_TitleIconPositioningVertical(legendBox,
                                hotClickData.insideGraphX, hotClickData.insideGraphY,
                                hotClickData.padding,
                                horizSlide, vertSlide,
                                p, c, hotClickData.maxColWidth, hotClickData.maxRowHeight, hotClickData.charHeight,
                                false, false,
                                out titleX, out titleY, out checkBoxX, out checkBoxY, out iconX, out iconY,
                                out drawWidthTitle, out drawHeightTitle,
                                ref legendBoxInnerPad);

                            // Icons
                            Draw_PieLegendBoxTitleNIcon(destSliceInfo[pieSliceIndex],
                                iconX, iconY, hotClickData.iconWidth, hotClickData.iconHeight, checkBoxX, checkBoxY,
                                legendBox.m_checkBoxSize, legendBox.m_seriesTitleFont, titleX, titleY,
                                itemColor, ref batchGatherItems);

                            pieSliceIndex++;
                            sliceCountVisible++;
                        }
                    }

                    // draw just those items that we batched: LegendBox
                    RectangleRD legendBoxTitlebatchClip = Calc_LegendBox_BatchDrawClip(legendBox, false);
                    if (legendBoxTitlebatchClip.Height > 0 && legendBoxTitlebatchClip.Width > 0)
                    {
                        RectangleRD prevClip = m_rd.GetClipRect();
                        m_rd.SetClipRect(legendBoxTitlebatchClip);
                        m_rd.DrawRotatedStringBatch(batchGatherItems, false);
                        m_rd.SetClipRect(prevClip);
                    }
                }
            }

            // Once all passes are done, the clip is reset to empty, which turns clipping off for
            // whatever draws next.
            m_rd.SetClipRect(RectangleRD.Empty); // Clip rect of size zero => no clipping. 

            // Restore antialiasing necessary for smooth graphics
            m_rd.EnableAntiAlias(true);
        }
        #endregion



        #region Draw_PieLegendBoxTitleNIcon
        /// <summary>
        /// Draws one legend entry. The checkbox and icon are drawn immediately, and the title is
        /// appended to batchGatherItems for the caller to draw. For each part it records a
        /// rectangle on pieSlice.m_legendCoordinates, or RectangleRD.Empty when that part falls
        /// outside the legend's valid area.
        /// </summary>
        private void Draw_PieLegendBoxTitleNIcon(PieSlice pieSlice,
            int iconX, int iconY, int drawWidthIconLine, int drawHeightIconLine,
            int checkBoxX, int checkBoxY, int checkBoxSize, SharedFont titleFont,
            int titleX, int titleY,
            ColorRD itemCol, ref List<BatchTextDrawItem> batchGatherItems)
        {
            // Reads the same pie legend box the caller uses. All display options here (checkboxes,
            // icons, highlight) come from it.
            LegendBoxBase legendBox = m_viewPie3D.m_legendBox3DPie;

            // Draw the check box
            if (legendBox.m_bShowCheckboxes)
            {
                // Test_Legend_ValidArea takes the rectangle by ref and may adjust it. The stored
                // checkbox coordinates are the rectangle after that test.
                RectangleRD drawRectangle = new RectangleRD(checkBoxX, checkBoxY, checkBoxSize, checkBoxSize);
                bool isValidArea = Test_Legend_ValidArea(legendBox, ref drawRectangle, false);
                if (isValidArea)
                {
                    pieSlice.m_legendCoordinates.m_checkboxDrawCoordinates = drawRectangle;

                    RectangleRD clipPrev = m_rd.GetClipRect();
                    // Clipping to the checkbox square keeps its drawing inside its own cell. The
                    // previous clip is restored right after.
                    m_rd.SetClipRect(drawRectangle);
                    // The checked state shown is the slice's m_bExplode flag, so an exploded slice
                    // shows a ticked box.
                    m_rd.DrawCheckBox(checkBoxX, checkBoxY,
                        checkBoxSize,
                        legendBox.m_eCheckedMark,
                        pieSlice.m_bExplode,
                        legendBox.m_checkBoxColor,
                        legendBox.m_checkMarkColor);
                    m_rd.SetClipRect(clipPrev);
                }
                else
                {
                    pieSlice.m_legendCoordinates.m_checkboxDrawCoordinates = RectangleRD.Empty;
                }
            }

            // Draw the icon

            if (legendBox.m_bShowIcons)
            {
                // Batch the colored line that is used as icon
                if (pieSlice.m_titleIconDrawData == null && legendBox.m_bShowIcons)
                    m_rd.MakeRectangle(
                        new PointFloat(0.5f, 0.5f),
                        new PointFloat(iconX + drawWidthIconLine / 2, iconY),
                        drawWidthIconLine, drawHeightIconLine,
                        0f,
                        pieSlice.m_legendIconColor,
                        pieSlice.m_legendIconColor,
                        ref pieSlice.m_titleIconDrawData);

                // The validity rectangle is centred vertically on iconY: with a height of 10 and
                // iconY of 50, it spans y 45 to 55. The icon draw data is built only when the
                // slice has none and is reused after that.
                RectangleRD drawRectangle = new RectangleRD(iconX, iconY - drawHeightIconLine / 2, drawWidthIconLine, drawHeightIconLine);
                bool isValidArea = Test_Legend_ValidArea(legendBox, ref drawRectangle, false);
                if (isValidArea)
                    m_rd.DrawWithDrawData(pieSlice.m_titleIconDrawData);
            }

            // Draw the title in batch

            RectangleRD visibilityRectangle = RectangleRD.Empty;
            // && binds tighter than ||, so the highlight colour applies when (the mouse hovers the
            // entry and hover highlighting is on) or the slice itself reports highlighted.
            if (pieSlice.m_mouseState == UserInteractiveObject.InteractionState.IdleOver &&
                legendBox.m_bHighlightSeriesWhenMouseOverTitle ||
                pieSlice.IsHighlighted())
                itemCol = legendBox.m_colHighlightText;

            string text = pieSlice.m_title.m_strTitleText;
            // The title is measured with dsvcm and the titleFont. The resulting width and height
            // form the rectangle that is tested against the legend area.
            RectangleRD txtSize = dsvcm(text, titleFont);

            RectangleRD drawRectangle1 = new RectangleRD(titleX, titleY, txtSize.Width, txtSize.Height);
            bool isValidArea1 = Test_Legend_ValidArea(legendBox, ref drawRectangle1, false);
            if (isValidArea1)
            {
                // When the validity test narrowed the rectangle below the text width, the text is
                // truncated to fit. For example, text 120 wide in an area left 80 wide is
                // shortened in place.
                if (drawRectangle1.Width < txtSize.Width)
                {
                    Truncate_LegendText(ref text, titleFont, dsvcm, ref drawRectangle1, titleX);
                }

                // The title is only queued here. It becomes visible when the caller draws the
                // batch under the legend clip.
                batchGatherItems.Add(new BatchTextDrawItem(pieSlice.m_title, pieSlice.m_title, text,
                    new PointFloat(titleX, titleY),
                    titleFont,
                    itemCol,
                    Alignment.Near, Alignment.Near, 0.0,
                    ref visibilityRectangle));

                // Stores the tested, possibly narrowed, rectangle rather than the full text size.
                pieSlice.m_legendCoordinates.m_textDrawCoordinates = drawRectangle1;
            }
            else
            {
                pieSlice.m_legendCoordinates.m_textDrawCoordinates = RectangleRD.Empty;
            }
        }
        #endregion


        #region Draw_ViewPolar

        /// <summary>
        /// Draw_ViewPolar()
        /// </summary>
        void Draw_ViewPolar()
        {
            // 2.1. Initialize drawing routines:
            m_rd.InitializeXYDraw();

            // InitializeXYDraw has already run at this point even when there is no polar view to
            // draw.
            if (m_viewPolar == null)
                return;

            // Calculate legend box position data if necessary
            m_viewPolar.Calculate_PositionData(this);

            // Prepare2D runs only when the visualization type includes the P2D flag.
            m_viewPolar.PrepareForDrawing();

            if (m_viewPolar.m_eLightningChartVisualizationType.HasFlag(LightningChartVisualizationType.P2D))
            {
                m_viewPolar.Prepare2D();
            }

            // Antialiasing is on only for levels above 1. It is set again after the axes, which
            // change it per axis.
            m_rd.EnableAntiAlias(m_renderOptions.m_uiAntiAliasLevel > 1);

            if (m_viewPolar.IsLayoutChanged())
                m_viewPolar.UpdateLayout();

            // Any exception inside this block is reported as a warning chart message. Execution
            // then continues below, so antialiasing is still turned off and ReleaseDrawing is
            // still called.
            try
            {
                // Initialize all operations needed before any rendering operations, and render the background of the chart control.
                m_viewPolar.m_listHotSpots.Clear();

                // Get the rect inside which the graph axes should be rendered
                Count_ViewPolar_ViewportSize();

                // The legend layout is computed before margins and the drawing area are set, and
                // it is used only at the end by Draw_ViewPolar_LegendBoxes.
                ViewPolarLegendLayout legendLayout = m_viewPolar.CalculateLegendLayout(dsvbr, dsvcm);

                // 2.3. Set margins and paddings

                m_rd.SetMargins(m_viewPolar.m_iMarginLeft, m_viewPolar.m_iMarginTop, m_viewPolar.m_iMarginRight, m_viewPolar.m_iMarginBottom);

                // 2.6. Render AUTO titles if required:
                Draw_ViewPolar_AutoAdjustRotatedTitlePositioning();

                // always when this is drawn we must calculate actual polar size and as well as title rect sizes
                RectangleRD drawingArea = m_viewPolar.CalculateDrawingArea();

                // 2.7.1 Render annotations and tools behind the grid
                Draw_ViewPolar_AnnotationAndToolsBehindGrid(m_viewPolar);

                // The call with true draws axes whose grid order is not FrontOfSeries. Together
                // with the call with false below, each visible axis is drawn once, either before
                // or after the series content.
                Draw_ViewPolar_Axes(true);

                // Anti-Aliasing : On
                m_rd.EnableAntiAlias(m_renderOptions.m_uiAntiAliasLevel > 1);

                // Series-in-front drawing is split into a true pass before the grids and a false
                // pass after the content, bracketing them the same way as the axes.
                Draw_ViewPolar_Series_In_Front_Of_Axes(true);

                Draw_ViewPolar_Grids();

                Draw_ViewPolar_Content(m_viewPolar);

                Draw_ViewPolar_Series_In_Front_Of_Axes(false);

                Draw_ViewPolar_Axes(false);

                Draw_ViewPolar_AxisTitlesAndNibs();

                Draw_ViewPolar_Markers();

                // In-front-of-grid items are drawn over the finished polar content and before
                // EndDrawing closes the polar stage.
                m_viewPolar.Draw_InFrontOfGrid(drawingArea);

                // Polar stuff is completed
                m_viewPolar.EndDrawing();

                // Annotations and tools in front of the grid, then legend boxes, are drawn after
                // EndDrawing, so they sit on top of all polar content.
                Draw_ViewPolar_AnnotationAndToolsInFrontOfGrid();

                Draw_ViewPolar_LegendBoxes(legendLayout);

                // 2.7.8 Draw polar data cursor
                if (m_rd != null && m_rd.IsValidDevice() && m_viewPolar != null &&
                    m_viewPolar.m_dataCursor != null && m_viewPolar.m_dataCursor.m_bVisible && dsves)
                {
                    // The cursor is drawn only when the renderer device is valid, the cursor is
                    // visible and dsves is set. Its point comes from dsvax, narrowed to float.
                    PointFloat cursorPoint = new PointFloat((float)dsvax.X, (float)dsvax.Y);
                    m_viewPolar.m_dataCursor.Calculate_PositionData(m_viewPolar);
                    Draw_DataCursor(m_viewPolar.m_dataCursor, cursorPoint, false);
                }

                m_viewPolar.FinishFrame();
            }
            catch (Exception err)
            {
                // err + "" turns the exception into its string form for the message text, and the
                // stack trace is passed separately.
                SendChartMessage(MessageSeverity.Warning, MessageType.DrawingOfImageFailed, this, err + "", err.StackTrace, false, err);
            }

            // 2.9. Disable antialiasing
            m_rd.EnableAntiAlias(false);

            // Runs after the try block whether or not drawing failed.
            m_viewPolar.ReleaseDrawing();
        }
        #endregion


        #region Draw_ViewPolar_AutoAdjustRotatedTitlePositioning

        /// <summary>
        /// Draws nothing itself. When dsuxw is a ViewRoundBase, it copies
        /// m_viewPolar.m_axisDimensions into dsvfd; otherwise it returns without doing anything.
        /// </summary>
        void Draw_ViewPolar_AutoAdjustRotatedTitlePositioning()
        {
            if (!(dsuxw is ViewRoundBase))
                return;

            // Store the previous rectangle size to detect if the positioning/scaling need to be fixed again after next drawing pass.
            dsvfd = m_viewPolar.m_axisDimensions;
        }
        #endregion


        #region Draw_ViewPolar_ClipToUIMask
        /// <summary>
        /// Writes a circle sector into the stencil buffer. The sector draw data is cached in dsvfe
        /// together with the center, radius and angle range it was built from.
        /// </summary>
        void Draw_ViewPolar_ClipToUIMask(PointFloat center, float radius, double iStart, double iEnd)
        {
            // Rebuilds the sector when no draw data is cached yet or any of the four inputs
            // differs exactly from the cached ones. Any change at all, however small, triggers a
            // rebuild.
            if (dsvfe == null ||
                dsvff != center ||
                dsvfg != radius ||
                dsvfh != iStart ||
                dsvfi != iEnd)
            {
                PointFloat[] unused1 = null;

                RectangleRD _unused1 = default(RectangleRD);
                m_rd.MakeCircleSectorDrawData(center, iStart, iEnd, 0, 0, radius, ColorRD.White, ColorRD.White, radius, ref unused1, ref _unused1, ref dsvfe);

                // The inputs are stored only after a rebuild, so the next call with identical
                // arguments reuses dsvfe.
                dsvff = center;
                dsvfg = radius;
                dsvfh = iStart;
                dsvfi = iEnd;
            }

            // Draw as stencil with drawdata type
            if (dsvfe != null)
            {
                // The stencil is cleared with dsvbm and 0 before the sector is written, so only
                // the current sector shape is left in it.
                m_rd.ClearStencil(dsvbm, 0);
                m_rd.DrawDataAsStencil(dsvfe);
            }
        }
        #endregion


        #region Draw_ViewPolar_Axes
        /// <summary>
        /// Draw_ViewPolar_Axes
        /// </summary>
        void Draw_ViewPolar_Axes(bool drawBehindSeries)
        {
            if (m_viewPolar == null)
                return;

            if (m_viewPolar.m_listAxesPolar == null)
                return;

            for (int k = 0; k < m_viewPolar.m_listAxesPolar.Count; k++)
            {
                AxisPolar axis = m_viewPolar.m_listAxesPolar[k];
                if (!axis.m_bVisible)
                    continue;

                // The comparison picks the axes for this pass. With drawBehindSeries true, an axis
                // with FrontOfSeries gives (true != true), which is false, so that axis is skipped
                // until the call with false.
                if ((axis.GridVisibilityOrder == GridVisibilityOrder.FrontOfSeries) != drawBehindSeries)
                {
                    // Geometry is rebuilt only when flagged dirty, before any of the draw data
                    // below is read.
                    if (axis.m_bDrawDataDirty)
                        axis.Update_DrawData();

                    // Update ticks an labels if they need updating.
                    axis.UpdateTicksAndLabels(false);

                    // Anti-Aliasing : ON
                    m_rd.EnableAntiAlias(axis.m_bAntialiasing);

                    // Parts are drawn in a fixed order: angular grid, axis circle, major ticks,
                    // minor ticks, axis line, then labels. Each later part draws over the earlier
                    // ones, and any part whose draw data is null is skipped.
                    if (axis.m_gridOptionsAngular != null &&
                        axis.m_gridOptionsAngular.m_bVisible &&
                        axis.m_angularGridDrawData != null)
                    {
                        m_rd.DrawWithDrawData(axis.m_angularGridDrawData);
                    }

                    if (axis.m_bAngularAxisCircleVisible && axis.m_angularAxisCircleDrawData != null)
                        m_rd.DrawWithDrawData(axis.m_angularAxisCircleDrawData);

                    if (axis.m_majorTicksDrawData != null)
                        foreach (DrawData ticks in axis.m_majorTicksDrawData)
                            m_rd.DrawWithDrawData(ticks);

                    if (axis.m_minorTicksDrawData != null)
                        foreach (DrawData minorTicks in axis.m_minorTicksDrawData)
                            m_rd.DrawWithDrawData(minorTicks);

                    if (axis.m_axisLineDrawData != null)
                        m_rd.DrawWithDrawData(axis.m_axisLineDrawData);

                    // Draw the axis's texts (descriptions and annotations)
                    if (axis.m_labelsBatch != null)
                        m_rd.DrawRotatedStringBatch(axis.m_labelsBatch, false);

                }
            }


        }
        #endregion



        #region Draw_ViewPolar_AxisTitlesAndNibs
        /// <summary>
        /// Draws the axis titles, units and the scroll and scale nibs.
        /// </summary>
        void Draw_ViewPolar_AxisTitlesAndNibs()
        {
            // series
            if (m_viewPolar.m_listAxesPolar == null)
                return;

            // An empty axis list returns early, so m_listAxisTitleTexts keeps whatever it held
            // from the previous call.
            if (m_viewPolar.m_listAxesPolar.Count < 1)
                return;

            ViewPolar view = m_viewPolar;

            PointFloat center = view.m_center;

            // Cleared on each call and refilled with the title and units text items of visible
            // axes.
            view.m_listAxisTitleTexts.Clear();

            foreach (AxisPolar axis in view.m_listAxesPolar)
            {
                if (axis.m_bVisible == false)
                    continue;

                if (axis != null)
                    axis.Calculate_PositionData(view);

                // These are post-step items - to be drawn after views.
                List<BatchTextDrawItem> batchDrawItems = new List<BatchTextDrawItem>();

                // Titles are placed using the amplitude axis angle and units using the angular
                // axis angle. Both angles are in radians and are converted to degrees for the
                // rectangle rotation.
                double axisAngleAmplitude = axis.m_dAmplitudeAxisRenderedAngleRad;
                double axisAngleAngular = axis.m_dAngularAxisRenderedAngleRad;

                if (axis.m_title != null && axis.m_title.m_bVisible)
                {
                    // Text size is measured only while it is Empty and is cached on the title
                    // after that.
                    if (axis.m_title.m_textSize == RectangleRD.Empty)
                    {
                        axis.m_title.m_textSize = dsvcm(axis.m_title.m_strTitleText, axis.m_title.m_font);
                    }

                    // Calc_Axis_Title appends into batchDrawItems, and the list is then copied
                    // into the view's title list. The same list also collects the units item below
                    // and is drawn at the end of the axis.
                    BatchTextDrawItem drawItem = Calc_Axis_Title(view, axis, axis.m_title, center, axis.m_drawRadius, axisAngleAmplitude, axis.m_innerCircleRadiusPercentage, ref batchDrawItems);
                    view.m_listAxisTitleTexts.AddRange(batchDrawItems);

                    PointFloat center2 = Calc_AnyItemCenterCoordinate(drawItem, dsvcm);

                    // The box is centred on the item centre. With a centre of (200, 100) and text
                    // of 60 by 20, it becomes (170, 90, 60, 20).
                    RectangleRD boundingRectangle = new RectangleRD(center2.X - axis.m_title.m_textSize.Width / 2, center2.Y - axis.m_title.m_textSize.Height / 2, axis.m_title.m_textSize.Width, axis.m_title.m_textSize.Height);

                    // The stored bounding rectangle is an integer-truncated copy of the float box.
                    axis.m_title.m_boundingRect = new RectangleRD((int)boundingRectangle.Left, (int)boundingRectangle.Top, (int)(boundingRectangle.Width), (int)(boundingRectangle.Height));

                    // A reversed axis negates the configured angle. The stored draw angle is this
                    // signed value, without the axis rotation added.
                    double angle = axis.m_title.m_dAngle;
                    if (axis.m_bReversed)
                        angle = -axis.m_title.m_dAngle;

                    // The background and border are rotated by the title angle plus the amplitude
                    // axis angle in degrees.
                    Draw_Rectangle(boundingRectangle, new PointFloat(0.5f, 0.5f),
                        axis.m_title.m_fill, false, RectangleRD.Empty, angle + Extensions.Extensions.RadToDeg(axisAngleAmplitude),
                        axis.m_title.m_border.m_style,
                        (float)axis.m_title.m_border.m_dWidth,
                        axis.m_title.m_border.m_color1,
                        axis.m_title.m_border.m_color2,
                        false);

                    axis.m_title.m_dDrawAngle = angle;
                }

                if (axis.m_units != null && axis.m_units.m_bVisible)
                {
                    if (axis.m_units.m_textSize == RectangleRD.Empty)
                    {
                        axis.m_units.m_textSize = dsvcm(axis.m_units.m_strTitleText, axis.m_units.m_font);
                    }

                    BatchTextDrawItem drawItem = Calc_Axis_Title(view, axis, axis.m_units, center, axis.m_drawRadius, axisAngleAngular, axis.m_innerCircleRadiusPercentage, ref batchDrawItems);
                    view.m_listAxisTitleTexts.AddRange(batchDrawItems);

                    PointFloat center2 = Calc_AnyItemCenterCoordinate(drawItem, dsvcm);

                    RectangleRD boundingRectangle = new RectangleRD(center2.X - axis.m_units.m_textSize.Width / 2, center2.Y - axis.m_units.m_textSize.Height / 2, axis.m_units.m_textSize.Width, axis.m_units.m_textSize.Height);

                    axis.m_units.m_boundingRect = new RectangleRD((int)boundingRectangle.Left, (int)boundingRectangle.Top, (int)(boundingRectangle.Width), (int)(boundingRectangle.Height));

                    double angle = axis.m_units.m_dAngle;
                    if (axis.m_bReversed)
                        angle = -axis.m_units.m_dAngle;

                    Draw_Rectangle(boundingRectangle, new PointFloat(0.5f, 0.5f),
                        axis.m_units.m_fill, false, RectangleRD.Empty, angle + Extensions.Extensions.RadToDeg(axisAngleAngular),
                        axis.m_units.m_border.m_style,
                        (float)axis.m_units.m_border.m_dWidth,
                        axis.m_units.m_border.m_color1,
                        axis.m_units.m_border.m_color2,
                        false);

                    axis.m_units.m_dDrawAngle = angle;
                }

                // zoom / scale nibs
                if (axis.m_bScrollNibVisible || axis.m_bAllowMouseScaling)
                {
                    // Nib rectangles are computed when the scroll nib is visible or mouse scaling
                    // is allowed. They are drawn only inside the diameter-line block below.
                    axis.Calculate_Nibs();
                }

                // The diameter axis line, arrow, ticks and nibs are all drawn only when the
                // diameter axis line is visible.
                if (axis.m_bDiamAxisLineVisible)
                {
                    m_rd.EnableAntiAlias(axis.m_bAntialiasing);

                    if (axis.m_diameterAxisLineDrawData != null)
                        m_rd.DrawWithDrawData(axis.m_diameterAxisLineDrawData);

                    if (axis.m_diameterAxisArrowDrawData != null)
                        m_rd.DrawWithDrawData(axis.m_diameterAxisArrowDrawData);

                    if (axis.m_diameterAxisTicksDrawData != null)
                        m_rd.DrawWithDrawData(axis.m_diameterAxisTicksDrawData);

                    PointFloat drawOrigin1 = new PointFloat(0.5f, 0.5f);
                    PointFloat size1point = new PointFloat(axis.m_scrollNibRect.X, axis.m_scrollNibRect.Y);
                    SizeFloat size1 = new SizeFloat(axis.m_scrollNibRect.Width, axis.m_scrollNibRect.Height);

                    ColorRD colorUsed;
                    // Nib colour is a 50 percent blend of m_colNib. It blends toward white for
                    // Simple highlight and toward dsuyf for other highlight modes when the first
                    // scale nib is selected or hovered with scrolling allowed. In every other case
                    // it blends toward black.
                    if (axis.m_bUserInteraction == true && axis.m_mouseHighlight != Highlight.None)
                    {
                        if (axis.m_mouseOverNibSelected == AxisRoundBase.NibSelected.scalenib1 ||
                           (axis.m_mouseOverState == AxisRoundBase.MouseOverState.scalenib1 &&
                            axis.m_mouseOverNibSelected == AxisRoundBase.NibSelected.none &&
                            axis.m_bAllowMouseScrolling))
                        {
                            if (axis.m_mouseHighlight == Highlight.Simple)
                            {
                                colorUsed = axis.m_colNib.CalculateGradient(ColorRD.White, 50.0f);
                            }
                            else
                            {
                                dsuyx++;
                                colorUsed = axis.m_colNib.CalculateGradient(dsuyf, 50.0f);
                            }
                        }
                        else
                        {
                            colorUsed = axis.m_colNib.CalculateGradient(ColorRD.Black, 50.0f);
                        }
                    }
                    else
                    {
                        colorUsed = axis.m_colNib.CalculateGradient(ColorRD.Black, 50.0f);
                    }

                    // The scroll nib is rotated by the amplitude axis angle and drawn with border
                    // width 0, while the scale nibs below use m_dAngleScaleNib and width 1.
                    m_rd.DrawRotatedRectBordered(drawOrigin1, size1point, size1, colorUsed, colorUsed,
                        Direction.Vertical,
                        axis.AmplitudeAxisRenderedAngle,
                        BorderType.InnerBorder, 0.0f, axis.m_colNib, axis.m_colNib);

                    // Two scale nibs are drawn, at m_scaleNibRect1 and m_scaleNibRect2. They are
                    // matched to the scalenib2 and scalenib3 hover and selection states
                    // respectively.
                    if (axis.m_bAllowMouseScaling)
                    {
                        drawOrigin1 = new PointFloat(0.5f, 0.5f);
                        size1point = new PointFloat(axis.m_scaleNibRect1.Left, axis.m_scaleNibRect1.Top);
                        size1 = new SizeFloat(axis.m_scaleNibRect1.Size.Width, axis.m_scaleNibRect1.Size.Height);

                        if (axis.m_bUserInteraction == true)
                        {
                            if (axis.m_mouseOverNibSelected == AxisRoundBase.NibSelected.scalenib2 ||
                               (axis.m_mouseOverState == AxisRoundBase.MouseOverState.scalenib2 &&
                                axis.m_mouseOverNibSelected == AxisRoundBase.NibSelected.none))
                            {
                                colorUsed = axis.m_scaleNib.m_color.CalculateGradient(ColorRD.White, 50.0f);
                            }
                            else
                            {
                                colorUsed = axis.m_scaleNib.m_color.CalculateGradient(ColorRD.Black, 50.0f);
                            }
                        }
                        else
                        {
                            colorUsed = axis.m_scaleNib.m_color.CalculateGradient(ColorRD.Black, 50.0f);
                        }

                        m_rd.DrawRotatedRectBordered(drawOrigin1, size1point, size1, colorUsed, colorUsed,
                            Direction.Vertical,
                            axis.m_dAngleScaleNib,
                            BorderType.InnerBorder, 1.0f, axis.m_scaleNib.m_color, axis.m_scaleNib.m_color);

                        // Only the position changes here. The colour is chosen next, and the size
                        // is updated just before the second nib is drawn.
                        size1point = new PointFloat(axis.m_scaleNibRect2.Left, axis.m_scaleNibRect2.Top);

                        if (axis.m_bUserInteraction == true)
                        {
                            if (axis.m_mouseOverNibSelected == AxisRoundBase.NibSelected.scalenib3 ||
                               (axis.m_mouseOverState == AxisRoundBase.MouseOverState.scalenib3 &&
                                axis.m_mouseOverNibSelected == AxisRoundBase.NibSelected.none))
                            {
                                colorUsed = axis.m_scaleNib.m_color.CalculateGradient(ColorRD.White, 50.0f);
                            }
                            else
                            {
                                colorUsed = axis.m_scaleNib.m_color.CalculateGradient(ColorRD.Black, 50.0f);
                            }
                        }
                        else
                        {
                            colorUsed = axis.m_scaleNib.m_color.CalculateGradient(ColorRD.Black, 50.0f);
                        }

                        size1 = new SizeFloat(axis.m_scaleNibRect2.Size.Width, axis.m_scaleNibRect2.Size.Height);

                        m_rd.DrawRotatedRectBordered(drawOrigin1, size1point, size1, colorUsed, colorUsed,
                            Direction.Vertical,
                            axis.m_dAngleScaleNib,
                            BorderType.InnerBorder, 1.0f, axis.m_scaleNib.m_color, axis.m_scaleNib.m_color);
                    }
                }

                // Draw the axis's texts (descriptions and annotations)
                if (axis.m_diameterAxisLabels != null && 0 < axis.m_diameterAxisLabels.Count)
                    m_rd.DrawRotatedStringBatch(axis.m_diameterAxisLabels, false);

                // Title and units text go out last for each axis, so they draw over its nibs and
                // diameter labels.
                if (0 < batchDrawItems.Count)
                    m_rd.DrawRotatedStringBatch(batchDrawItems, false);
            }
        }
        #endregion
        #endregion
    }
}

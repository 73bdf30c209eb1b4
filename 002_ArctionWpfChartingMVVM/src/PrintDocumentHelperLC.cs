/*
 * Prints a chart through a System.Drawing PrintDocument. It works either with a captured raster
 * image or, for XY, polar and Smith views in vector mode, by handing the printer Graphics to the
 * chart so the chart draws into it. The constructor subscribes to PrintPage and QueryPageSettings;
 * Print or UpdatePreview then set the mode and page settings, and the document raises PrintPage.
 * PrintPage lays out the header, can swap in white backgrounds and starts a print render.
 * CompletePrinting captures the bitmap, restores the chart's backgrounds and render size, draws
 * the image, footer and preview margins, and releases the page Graphics.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using Arction.RenderingDefinitions;

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Class used to print LightningChart.
    /// </summary>
    internal class PrintDocumentHelperLC : IDisposable
    {
        #region Members

        /// <summary>
        /// Converts points to hundredths of an inch, about 100/72. For example, a 14 point font
        /// gives about 19.44.
        /// </summary>
        internal const float PointsToHundredthsInch = 1.388889f;
        internal const float HeaderGap = 25f;
        /// <summary>
        /// One hundredth of an inch is 0.254 mm.
        /// </summary>
        internal const decimal HundredthsInchToMm = 0.254m;

        private LightningChart m_chart;
        private Bitmap m_bitmap;

        PrintPreviewControl               m_previewControl;
        System.Drawing.Printing.PageSettings		  m_curPageSettings;
        System.Drawing.Printing.PrintDocument      m_printDocument;

        /// <summary>
        /// While this is true, or no bitmap exists yet, PrintPage re-renders the chart. Otherwise
        /// the cached m_bitmap is reused. Print sets it again when the quality mode changes.
        /// </summary>
        internal bool       b_FullRefresh = true;
        internal bool       m_bChartBackground = true;
        internal bool       m_bGraphBackground = true;
        /// <summary>
        /// Takes effect only in raster mode: m_bQualityRender becomes true only when both this and
        /// m_bRasterMode are set.
        /// </summary>
        internal bool       m_bQualityMode;
        internal bool       m_bFitToMargins = true;
        internal bool       m_bQualityRender;
        internal bool       m_bRasterMode = true;
        /// <summary>
        /// True only after UpdatePreview. Print clears it. It decides whether CompletePrinting
        /// draws dashed margin lines or closes an updating preview window.
        /// </summary>
        private bool        m_bPrintPreview;

        internal string     m_strHeader;
        internal string     m_strFooter;
        internal Font       FontHeader;
        internal Font       FontFooter;

        /// <summary>
        /// The header position is the top-left margin corner. After a header is drawn, m_iHeaderY
        /// also serves as the top of the chart area.
        /// </summary>
        int                 m_iHeaderX;
        int                 m_iHeaderY;
        /// <summary>
        /// Margins and paper size in hundredths of an inch, taken from the page settings on each
        /// page. Width and height are swapped for landscape.
        /// </summary>
        int                 m_iMarginLeft;
        int                 m_iMarginRight;
        int                 m_iMarginBottom;
        int                 m_iMarginTop;
        int                 m_iPaperWidth;
        int                 m_iPaperHeight;
        Graphics            m_graphics;

        /// <summary>
        /// These hold the chart's own backgrounds while white fills stand in for them during
        /// printing. CompletePrinting puts them back and resets the fields to null.
        /// </summary>
        Fill m_fillOrgGraphBackground;
        Fill m_fillOrgBackground;

        /// <summary>
        /// The chart's actual size before printing, used to restore its render size afterwards.
        /// </summary>
        double m_iWidth;
        double m_iHeight;

        PrintPreviewWin m_previewWindow;

        ChartUpdateTypes m_enumUpdateMethod = ChartUpdateTypes.Async;
        bool m_bAsyncDevice;

        #endregion

        #region Construction & destruction

        /// <summary>
        /// Constructor.
        /// </summary>
        internal PrintDocumentHelperLC(PrintPreviewWin previewWindow, PrintPreviewControl previewControl, LightningChart chart, System.Drawing.Printing.PageSettings curPageSettings, System.Drawing.Printing.PrintDocument printDocument, string strHeader, string strFooter, ChartUpdateTypes enumUpdateMethod, bool bAsyncDevice)
        {
            this.m_previewWindow = previewWindow;
            this.m_previewControl = previewControl;
            this.m_chart = chart;
            this.m_curPageSettings = curPageSettings;
            this.m_printDocument = printDocument;
            this.m_strHeader = strHeader;
            this.m_strFooter = strFooter;
            // The handlers stay attached until Dispose, so every Print or preview run on this
            // document calls back into this helper.
            m_printDocument.PrintPage +=
                new System.Drawing.Printing.PrintPageEventHandler(this.PrintPage);
            m_printDocument.QueryPageSettings += 
                new System.Drawing.Printing.QueryPageSettingsEventHandler(this.QueryPageSettings);

            // Printer settings stored on the chart replace those of the document, if any are set.
            if (m_chart.m_printerSettings != null)
            {
                m_printDocument.PrinterSettings = m_chart.m_printerSettings;
            }            

            FontHeader = new System.Drawing.Font(
                "Arial", 14, System.Drawing.FontStyle.Regular);
            FontFooter = new System.Drawing.Font(
                "Arial", 14, System.Drawing.FontStyle.Regular);

            m_enumUpdateMethod = enumUpdateMethod;
            m_bAsyncDevice = bAsyncDevice;
        }

        /// <summary>
        /// "Destructor".
        /// </summary>
        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            System.Diagnostics.Debug.Assert(m_fillOrgGraphBackground == null);
            System.Diagnostics.Debug.Assert(m_fillOrgBackground == null);

            if (disposing)
            {
                ExtensionsClass.DisposeObject(m_fillOrgGraphBackground);
                ExtensionsClass.DisposeObject(m_fillOrgBackground);

                if (FontHeader != null)
                {
                    FontHeader.Dispose();
                }

                if (FontFooter != null)
                {
                    FontFooter.Dispose();
                }

                if (m_bitmap != null)
                {
                    m_bitmap.Dispose();
                }

                if (m_printDocument != null)
                {
                    // Removing a newly created delegate works because delegates compare equal when
                    // they have the same target and method.
                    m_printDocument.PrintPage -=
                        new System.Drawing.Printing.PrintPageEventHandler(this.PrintPage);
                    m_printDocument.QueryPageSettings -=
                        new System.Drawing.Printing.QueryPageSettingsEventHandler(this.QueryPageSettings);
                }
            }

            // The references are cleared on both disposal paths, so the helper keeps no hold on
            // the chart or the document afterwards.
            m_fillOrgGraphBackground = null;
            m_fillOrgBackground = null;            
            m_printDocument = null;
            FontHeader = null;
            FontFooter = null;
            m_bitmap = null;
            m_chart = null;
            m_previewControl = null;
        }

        #endregion
        
        #region Public methods

        /// <summary>
        /// Prints LightningChart.
        /// </summary>
        /// <param name="imageType">Raster prints a captured image of the chart, otherwise the chart is drawn to the printer.</param>
        /// <param name="bChartBackground">If not set, chart background is printed white.</param>
        /// <param name="bGraphBackground">If not set, graph background is printed white.</param>
        /// <param name="bQualityMode">If set, raster image is rendered with doubled resolution.</param>
        /// <param name="strHeader">Header text.</param>
        /// <param name="strFooter">Footer text.</param>
        /// <param name="bFitToMargins">If set, chart aspect ratio is kept.</param>
        /// <param name="curPageSettings">Page settings.</param>
        internal void Print(ImageType imageType, bool bChartBackground, bool bGraphBackground, bool bQualityMode, string strHeader, string strFooter, bool bFitToMargins, PageSettings curPageSettings)
        {
            // Only ImageType.Raster selects raster mode; any other value prints in vector mode.
            this.m_bRasterMode = imageType == ImageType.Raster;
            this.m_bPrintPreview = false;
            // The quality mode changes the bitmap resolution, so a change from the previous call
            // forces a new capture instead of reusing the cached bitmap.
            if (m_bQualityMode != bQualityMode)
            {
                b_FullRefresh = true;
            }
            this.m_bChartBackground = bChartBackground;
            this.m_bGraphBackground = bGraphBackground;
            this.m_bQualityMode = bQualityMode;
            this.m_strHeader = strHeader;
            this.m_strFooter = strFooter;
            this.m_bFitToMargins = bFitToMargins;
            // A clone is stored so that later changes to the caller's object don't change this
            // print. QueryPageSettings hands this clone to each page.
            m_curPageSettings = (PageSettings)curPageSettings.Clone();

            try
            {
                m_printDocument.Print();
            }
            catch (Exception)
            {                
            }
        }

        /// <summary>
        /// Handles actual printing.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
        {   
            // A new page Graphics replaces the old one. The old one is disposed and the chart's
            // update queue, which may refer to it, is cleared.
            if ((m_graphics != null) && (m_graphics != e.Graphics))
            {
                m_graphics.Dispose();

                if (m_chart.m_updateQueue != null)
                {
                    m_chart.m_updateQueue = null;
                }
            }
            m_graphics = e.Graphics;

            m_iMarginLeft = e.PageSettings.Margins.Left;
            m_iMarginTop = e.PageSettings.Margins.Top;
            m_iMarginRight = e.PageSettings.Margins.Right;
            m_iMarginBottom = e.PageSettings.Margins.Bottom;
            // PaperSize is given in portrait orientation, so the swap below gives landscape pages
            // their real width and height.
            m_iPaperWidth = e.PageSettings.PaperSize.Width;
            m_iPaperHeight = e.PageSettings.PaperSize.Height;

            m_iHeaderX = m_iMarginLeft;
            m_iHeaderY = m_iMarginTop;

            if (e.PageSettings.Landscape)
            {
                m_iPaperWidth = e.PageSettings.PaperSize.Height;
                m_iPaperHeight = e.PageSettings.PaperSize.Width;
            }            

            if ((m_strHeader != null) && (0 < m_strHeader.Length))
            {                
                System.Drawing.Brush brush1 = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
                e.Graphics.DrawString(
                    m_strHeader, FontHeader, brush1, new PointF(m_iHeaderX, m_iHeaderY));

                // With the 14 point header font: 14 × 1.388889 ≈ 19.44, plus 6.35 gives 25.79,
                // which truncates to 25. With a top margin of 100, the chart starts at y = 125.
                m_iHeaderY += (int)(FontHeader.SizeInPoints * PointsToHundredthsInch + 6.3500004f);

                brush1.Dispose();
            }            

            // Only these three views can draw directly to the printer Graphics; all other views,
            // and raster mode, go through a captured image.
            bool bGdiView = (m_chart.m_chartType == ActiveView.ViewXY)
                || (m_chart.m_chartType == ActiveView.ViewPolar)
                || (m_chart.m_chartType == ActiveView.ViewSmith);

            if ((false == m_bRasterMode) && bGdiView)
            {
                if (m_chart.m_updateQueue != null)
                {
                    // The chart's previous queue is disposed unless it is already this page's
                    // Graphics, and is then replaced by the printer Graphics.
                    if ((object)m_chart.m_updateQueue != m_graphics)
                    {
                        m_chart.m_updateQueue.Dispose();
                    }
                }

                m_chart.m_updateQueue = m_graphics;
                m_chart.m_bTriggerGDIRender = true;
                m_chart.m_enumPrintMouth = PrintMouth.ChartPanelLC;
                // The chart is given the same destination rectangle that GetDestRect gives the
                // raster path.
                m_chart.m_rectPrintArea = GetDestRect();
                m_chart.m_pageSettings = e.PageSettings;
            }
            else
            {
                // In raster mode, or for the other views, any queue that is not this page's
                // Graphics is disposed and cleared.
                if ((m_chart.m_updateQueue != m_graphics)
                    && (m_chart.m_updateQueue != null))
                {
                    m_chart.m_updateQueue.Dispose();
                    m_chart.m_updateQueue = null;
                }
            }

            // This path starts a new render. Otherwise the cached bitmap is rendered again and the
            // page is finished at once further below.
            if (b_FullRefresh || m_bitmap == null)
            {
                System.Diagnostics.Debug.Assert(m_fillOrgGraphBackground == null);
                System.Diagnostics.Debug.Assert(m_fillOrgBackground == null);

                m_chart.InternalDoRefresh();

                // If chart background is not printed, then change it to white
                if ((false == m_bChartBackground)
                    && (null != m_chart.m_fillBackground)
                    )
                {
                    Fill fill = new Fill(null);
                    fill.m_enumStyle = RectFillStyle.ColorOnly;
                    fill.m_colorFill = ColorRD.White;
                    fill.m_enumGradientFillType = GradientFill.Solid;
                    fill.m_colorGradientFill = ColorRD.White;
                    fill.m_dGradientDirection = 0;

                    m_fillOrgBackground = m_chart.m_fillBackground;
                    m_fillOrgBackground.UWP_DestroyDD();
                    m_chart.m_fillBackground = fill;
                    m_chart.SetCurrentValue(LightningChart.ChartBackgroundProperty, fill);
                }
                // If graph background is not printed, then change it to white
                if ((false == m_bGraphBackground)
                    && (null != m_chart.m_viewXY.m_fillGraph)
                    )
                {
                    Fill fill = new Fill(null);
                    fill.m_enumStyle = RectFillStyle.ColorOnly;
                    fill.m_colorFill = ColorRD.White;
                    fill.m_enumGradientFillType = GradientFill.Solid;
                    fill.m_colorGradientFill = ColorRD.White;
                    fill.m_dGradientDirection = 0;

                    m_fillOrgGraphBackground = m_chart.m_viewXY.m_fillGraph;
                    m_fillOrgGraphBackground.UWP_DestroyDD();
                    m_chart.m_viewXY.m_fillGraph = fill;
                    m_chart.m_viewXY.SetCurrentValue(Views.View2D.GraphBackgroundProperty, fill);
                }

                // Chart colors need to be modified (black text color...)
                int iOrgColorMode = m_chart.m_iPrintColorMode;
                // Print color mode 1 is set only for this clearing call, and the previous mode is
                // restored immediately after.
                m_chart.m_iPrintColorMode = 1;
                m_chart.DoColorsAndAntialiasClearing(true);
                m_chart.m_iPrintColorMode = iOrgColorMode;

                m_chart.m_bIsPrinting = true;
                m_chart.m_bForceFullRefresh = true;

                if ((false == m_bRasterMode) && bGdiView)
                {
                    m_chart.m_bForceFullRefresh = true;
                    m_graphics.ResetTransform();
                    m_chart.m_bTriggerGDIRender = true;
                    m_chart.m_enumPrintMouth = PrintMouth.ChartPanelLC;
                    m_chart.m_rectPrintArea = GetDestRect();
                    m_chart.m_pageSettings = e.PageSettings;
                }

                // Quality render doubles the render size in both directions: for example, an 800 ×
                // 600 chart renders at 1600 × 1200. This path returns without calling
                // CompletePrinting, unlike the path at the end of this method.
                m_bQualityRender = m_bQualityMode && m_bRasterMode;
                if (m_bQualityRender)
                {
                    m_iWidth = m_chart.ActualWidth;
                    m_iHeight = m_chart.ActualHeight;
                    m_chart.SetPrintRenderSize(m_iWidth * 2, m_iHeight * 2, true);
                    return;
                }

                // Normal resolution keeps the current size and renders for printing; it also
                // returns without calling CompletePrinting.
                m_iWidth = m_chart.ActualWidth;
                m_iHeight = m_chart.ActualHeight;
                m_chart.RenderForPrinting();
                return;
            }

            m_iWidth = m_chart.ActualWidth;
            m_iHeight = m_chart.ActualHeight;
            // In raster mode with a cached bitmap, no forced refresh is needed. The render happens
            // and CompletePrinting then finishes the page right away.
            m_chart.m_bForceFullRefresh = !m_bRasterMode;
            m_chart.RenderForPrinting();
            CompletePrinting();
        }

        /// <summary>
        /// Finishes the printed page after the chart has been rendered.
        /// </summary>
        internal void CompletePrinting()
        {
            m_chart.m_bIsPrinting = false;
            m_chart.m_bForceFullRefresh = false;
            // This must be read before b_FullRefresh is cleared below, because it later decides
            // whether the graphics device is recreated.
            bool bNewCapture = b_FullRefresh || m_bitmap == null;

            if (b_FullRefresh || m_bitmap == null)
            {
                if (m_bRasterMode)
                {
                    Bitmap bitmapCaptured = null;

                    // The previous capture is disposed before it is replaced.
                    if (m_bitmap != null)
                    {
                        m_bitmap.Dispose();
                    }

                    if (null != m_chart.m_rd)
                    {
                        // The captured image is converted to a GDI bitmap and copied into
                        // m_bitmap, and the temporary bitmap is then disposed. Without a render
                        // device, a blank bitmap of the render size is used.
                        bitmapCaptured = ExtensionsClass.ToGdiBitmap(m_chart.m_rd.CaptureToBitmap(null));
                        m_bitmap = new Bitmap(bitmapCaptured);
                        bitmapCaptured.Dispose();
                        bitmapCaptured = null;
                    }
                    else
                    {
                        m_bitmap = new Bitmap(
                            m_chart.m_iRenderWidth,
                            m_chart.m_iRenderHeight);
                    }

                    // Only raster mode clears this flag. In vector mode it stays true and m_bitmap
                    // stays null, so every page re-renders.
                    b_FullRefresh = false;
                }
            }

            // Refreshes the chart before its original backgrounds are restored.
            m_chart.InternalDoRefresh();

            // Restore original graph background
            if ((null != m_fillOrgGraphBackground)
                && (false == m_fillOrgGraphBackground.IsDisposed))
            {
                System.Diagnostics.Debug.Assert(m_chart.m_viewXY.m_fillGraph != m_fillOrgGraphBackground);
                Fill curFill = (m_chart.m_viewXY.m_fillGraph != m_fillOrgGraphBackground) ? m_chart.m_viewXY.m_fillGraph : null;
                m_chart.m_viewXY.m_fillGraph = null;
                ExtensionsClass.DisposeObject(curFill);

                m_chart.m_viewXY.m_fillGraph = m_fillOrgGraphBackground;
                m_chart.m_viewXY.SetCurrentValue(Views.View2D.GraphBackgroundProperty, m_fillOrgGraphBackground);
                m_fillOrgGraphBackground = null;
            }

            // Restore original background
            if ((null != m_fillOrgBackground)
                && (false == m_fillOrgBackground.IsDisposed))
            {
                System.Diagnostics.Debug.Assert(m_chart.m_fillBackground != m_fillOrgBackground);
                Fill curFill = (m_chart.m_fillBackground != m_fillOrgBackground) ? m_chart.m_fillBackground : null;
                m_chart.m_fillBackground = null;
                ExtensionsClass.DisposeObject(curFill);

                m_chart.m_fillBackground = m_fillOrgBackground;
                m_chart.SetCurrentValue(LightningChart.ChartBackgroundProperty, m_fillOrgBackground);
                m_fillOrgBackground = null;
            }

            bool bDeviceRecreated = false;
            // Only a new raster capture recreates the device at the current render size and
            // rebuilds the viewport and colors. In every other case, UpdateRenderSize below puts
            // back the size saved in PrintPage.
            if (bNewCapture && m_bRasterMode)
            {
                m_chart.m_rd.RecreateGraphicsDevice(
                        m_chart.m_iRenderWidth, m_chart.m_iRenderHeight,
                        m_chart.m_enumMSAAType);
                m_chart.InternalSetupRenderingViewport(false);
                m_chart.DoColorsAndAntialiasClearing(true);

                // After a double-size quality render, the size is restored to the saved width and
                // height using the margins of the active view. The 3D and pie views use zero
                // margins, and any other view restores nothing.
                if (m_bQualityRender)
                {
                    m_bQualityRender = false;

                    switch (m_chart.m_chartType)
                    {
                        case ActiveView.ViewXY:
                            m_chart.RestoreRenderSize((int)m_iWidth, (int)m_iHeight, m_chart.m_viewXY.Margins, m_enumUpdateMethod, m_bAsyncDevice);
                            break;
                        case ActiveView.ViewPolar:
                            m_chart.RestoreRenderSize((int)m_iWidth, (int)m_iHeight, m_chart.m_viewPolar.Margins, m_enumUpdateMethod, m_bAsyncDevice);
                            break;
                        case ActiveView.ViewSmith:
                            m_chart.RestoreRenderSize((int)m_iWidth, (int)m_iHeight, m_chart.m_viewSmith.Margins, m_enumUpdateMethod, m_bAsyncDevice);
                            break;
                        case ActiveView.View3D:
                        case ActiveView.ViewPie3D:
                            m_chart.RestoreRenderSize((int)m_iWidth, (int)m_iHeight, new System.Windows.Thickness(), m_enumUpdateMethod, m_bAsyncDevice);
                            break;
                        default:
                            break;
                    }
                }

                bDeviceRecreated = true;
            }

            if (false == bDeviceRecreated)
            {
                m_chart.UpdateRenderSize(m_iWidth, m_iHeight, true);
                m_chart.DoColorsAndAntialiasClearing(true);
            }

            // The chart may have transformed or clipped the page Graphics. Resetting the transform
            // and clipping to the full paper lets the image, footer and margins be drawn in page
            // coordinates.
            m_graphics.ResetTransform();
            m_graphics.SetClip(new System.Drawing.Rectangle(0, 0, m_iPaperWidth, m_iPaperHeight));

            if ((m_bitmap != null) && m_bRasterMode)
            {
                RectangleRD r = GetDestRect();
                // The whole bitmap is scaled into the destination rectangle with bicubic
                // interpolation. In quality mode this means a double-size bitmap is shrunk into
                // the same area.
                m_graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                m_graphics.DrawImage(m_bitmap,
                    ExtensionsClass.ToGdi(r),
                    0, 0, m_bitmap.Width, m_bitmap.Height,
                    GraphicsUnit.Pixel
                    );
            }

            #region create footer
            if ((m_strFooter != null) && (0 < m_strFooter.Length))
            {
                System.Drawing.Brush brush1 = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
                // The footer sits one font height above the bottom margin. On an 1100 high page
                // with a bottom margin of 100 and a 14 point font: 1100 − 100 − 19.44 = 980.56,
                // which truncates to 980. It shares the header's x position.
                int iFooterY = (int)(m_iPaperHeight - m_iMarginBottom - FontFooter.SizeInPoints * PointsToHundredthsInch);
                m_graphics.DrawString(
                    m_strFooter,
                    FontFooter,
                    brush1,
                    new PointF(
                        m_iHeaderX,
                        iFooterY
                    )
                );
                brush1.Dispose();
            }
            #endregion

            #region draw paper margins when printing from chart toolbar.

            // A preview draws the four margin lines across the whole page in translucent dash-dot
            // style.
            if (m_bPrintPreview)
            {
                // Shows where the actual printed area is
                System.Drawing.SolidBrush dashBrush = new System.Drawing.SolidBrush(System.Drawing.Color.
                    FromArgb(100, 0, 0, 0));
                System.Drawing.Pen dashPen = new System.Drawing.Pen(dashBrush, 1f);
                dashPen.DashStyle = System.Drawing.Drawing2D.DashStyle.DashDot;
                // Top
                m_graphics.DrawLine(dashPen, new System.Drawing.Point(
                        0,
                        m_iMarginTop),
                    new System.Drawing.Point(m_iPaperWidth,
                        m_iMarginTop));
                // Right
                m_graphics.DrawLine(dashPen, new System.Drawing.Point(
                        m_iPaperWidth - m_iMarginRight,
                        0),
                    new System.Drawing.Point(m_iPaperWidth - m_iMarginRight,
                        m_iPaperHeight));
                // Bottom
                m_graphics.DrawLine(dashPen, new System.Drawing.Point(
                        0, m_iPaperHeight - m_iMarginBottom),
                    new System.Drawing.Point(m_iPaperWidth,
                        m_iPaperHeight - m_iMarginBottom));
                // Left
                m_graphics.DrawLine(dashPen, new System.Drawing.Point(m_iMarginLeft, 0),
                    new System.Drawing.Point(m_iMarginLeft, m_iPaperHeight));
                dashBrush.Dispose();
                dashPen.Dispose();
            }
            else if ((m_previewWindow != null) && (m_previewWindow.m_bIsUpdating))
            {
                // When printing is not a preview, a preview window that is still marked as
                // updating is closed and released.
                m_previewWindow.Close();
                m_previewWindow = null;
            }

            #endregion

            // The page Graphics is disposed and set to null, so the next PrintPage does not
            // dispose it again.
            m_graphics.Dispose();
            m_graphics = null;
        }

        private RectangleRD GetDestRect()
        {
            double pageWidth = m_iPaperWidth - m_iMarginLeft - m_iMarginRight;
            // The height runs from below the header (m_iHeaderY) to the bottom margin. The footer
            // height is also taken off when a footer is set.
            double pageHeight = m_iPaperHeight - m_iHeaderY - m_iMarginBottom;
            if((m_strFooter != null) && (0 < m_strFooter.Length))
            {
                pageHeight -= FontFooter.SizeInPoints * PointsToHundredthsInch;
            }

            double targetWidth = pageWidth;
            double targetHeight = pageHeight;

            if (m_bFitToMargins)
            {
                // When fit to margins is set, the target keeps the render aspect ratio. Round
                // views in vector mode are excluded and get the full area.
                if (m_bRasterMode || !(m_chart.m_currentView is Views.ViewRound.ViewRoundBase))
                {
                    // The height comes from the full width. For example, with a 650 wide area and
                    // an 800 × 600 render: 650 / 1.333 = 487.5. That fits, so the result is 650 ×
                    // 487.
                    double d = m_chart.m_iRenderWidth / (double)m_chart.m_iRenderHeight;
                    targetHeight = targetWidth / d;

                    // targetWidth equals pageWidth at this point, so in practice only the height
                    // check below scales the target.
                    if (pageWidth < targetWidth)
                    {
                        double dAdjustment = targetWidth / pageWidth;
                        targetWidth /= dAdjustment;
                        targetHeight /= dAdjustment;
                    }
                    else if (pageHeight < targetHeight)
                    {
                        // Worked example: a 400 × 800 render has a ratio of 0.5, so the height
                        // becomes 1300. With an 855.56 high area, the factor is 1.5195, which
                        // gives about 427.8 × 855.56.
                        double dAdjustment = targetHeight / pageHeight;
                        targetWidth /= dAdjustment;
                        targetHeight /= dAdjustment;
                    }
                }
            }

            // Width and height are truncated to int; the position is the top-left corner of the
            // area below the header.
            return new RectangleRD((float)m_iHeaderX, (float)m_iHeaderY, (int)targetWidth, (int)targetHeight);
        }

        /// <summary>
        /// Handles PageSettings query for printing.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void QueryPageSettings(object sender,
            System.Drawing.Printing.QueryPageSettingsEventArgs e)
        {
            // Every page uses the settings last stored by Print or UpdatePreview.
            e.PageSettings = m_curPageSettings;
        }

        /// <summary>
        /// Updates page settings and refreshes the print preview.
        /// </summary>
        /// <param name="pageSettings">New page settings.</param>
        internal void UpdatePreview(System.Drawing.Printing.PageSettings pageSettings)
        {
            m_curPageSettings = (PageSettings)pageSettings.Clone();
            m_bPrintPreview = true;
            // InvalidatePreview makes the preview control generate its pages again, which runs
            // PrintPage with the new settings and with margin lines drawn.
            m_previewControl.InvalidatePreview();
        }
        #endregion
    }
}

/*
 * Exports the rendered chart as a raster image (BMP, GIF, JPEG, PNG, TIFF), a vector file (SVG,
 * EMF, WMF), a byte array or a clipboard image, and draws highlighted or bordered annotation
 * geometry through the render device m_rd. A save at the current size captures at once. It forces
 * the Sync update type through GetUpdateTypeForSaveOperation and puts it back through
 * RestoreUpdateType. A save at another size goes through several steps.
 * PrepareTargetFromSaveOperation stops the render timer, stores margins and axis title distances
 * and triggers a re-render. A one-shot completion handler is then subscribed to
 * m_eventOnRenderComplete, the caller waits on m_renderFrameWaitLock for that handler to signal,
 * and RecoverSaveToFileMargin restores the chart. EMF output is patched in place after rendering,
 * and an SVG save in the unlicensed state first asks the user to confirm.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Diagnostics;
using System.Windows;

using Arction.RenderingDefinitions;
using Arction.RenderingEngine;

using Arction.Wpf.ChartingMVVM.Annotations;
using Arction.Wpf.ChartingMVVM.ChartDataSeries;
using Arction.Wpf.ChartingMVVM.Views;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.Legends;
using Arction.Wpf.ChartingMVVM.Gauges;
using Arction.Wpf.ChartingMVVM.Shapes;
using Arction.Wpf.ChartingMVVM.Licensing;

#pragma warning disable 0168 // Variable is declared but never used


namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        #region SVG annotations

        /// <summary>
        /// Draw a border around the annotation.
        /// </summary>
        void DrawAnnotationAsBorder2(int index, AnnotationBase annotation, DrawData dd, DrawData clearStencilDD = null)
        {
            // A fully opaque border colour is drawn straight from dd. Any lower alpha takes the
            // stencil path further down, where dd only marks pixels and the border colour is
            // filled over them.
            if(annotation.m_lineStyleBorder.m_color.A == 255)
            {
                // When clearStencilDD is given, dd is written to the stencil and the
                // clearStencilDD geometry is removed from it, so the draw below skips the area
                // that clearStencilDD covers.
                if (clearStencilDD != null)
                {
                    m_rd.ClearStencil(m_rgbaBlack, 0);
                    m_rd.DrawDataAsStencil(dd);
                    m_rd.ClearDataFromStencil(clearStencilDD);
                }

                // Drawn in colour. With the stencil active, only the part of dd outside
                // clearStencilDD shows.
                m_rd.DrawWithDrawData(dd);

                if (clearStencilDD != null)
                {
                    // The stencil is switched off only when it was set up above, so the opaque
                    // path without clearStencilDD never touches it.
                    m_rd.DisableStencil();
                }
                return;
            }

            // Translucent path: dd is not drawn in colour here. It only fills the stencil, minus
            // clearStencilDD when given.
            m_rd.ClearStencil(m_rgbaBlack, 0);
            m_rd.DrawDataAsStencil(dd);
            if (clearStencilDD != null)
            {
                m_rd.ClearDataFromStencil(clearStencilDD);
            }

            RectangleRD rect;
            // Index 0 takes m_parentRect and any other index takes m_parentRectPixel as the area
            // to fill.
            if (index == 0)
            {
                rect = annotation.m_parentRect;
            }
            else
            {
                rect = annotation.m_parentRectPixel;
            }

            // m_fillBorder takes on the border line colour, so the rectangle fill below paints in
            // that colour. The assignment stays on the annotation after this call.
            annotation.m_fillBorder.m_color = annotation.m_lineStyleBorder.m_color;

            
            // The whole rectangle is filled with the border colour, and the stencil set above
            // limits the visible result to the pixels dd marked.
            FillRectangle(rect, new PointFloat(0.5f, 0.5f), annotation.m_fillBorder, false, RectangleRD.Empty, 0, BorderType.None, 0, ColorRD.Transparent, ColorRD.Transparent, true);


            // Turned off last so later drawing is not masked by this annotation's stencil.
            m_rd.DisableStencil();
        }

        /// <summary>
        /// Draws an annotation's shape data dd and its label data dds, swapping in highlighted
        /// copies for the parts the mouse selection or last mouse region points to. Highlighted
        /// copies are built with m_rd.MakeHighlightedTriangleDrawData and disposed right after
        /// drawing. The input draw data are not disposed here.
        /// </summary>
        void MakeHighlightForAnnotation(AnnotationBase annotation, ref DrawData dd, DrawData[] dds, double scale)
        {

            // A null dd skips the shape and goes straight to the labels.
            if (dd != null)
            {
                DrawData hlDd = null;
                // The shape is highlighted when the selection is Shape or the mouse was last over
                // the shape. Highlight modes other than Simple and Blink leave hlDd null, so dd is
                // drawn plainly.
                if (annotation.m_mouseReagionSelection == AnnotationBase.MouseReagionSelection.Shape || annotation.m_lastMouseReagion == AnnotationBase.LastMouseReagion.Shape)
                {
                    if (annotation.m_mouseHighlight == Highlight.Simple)
                    {
                        // Simple highlight builds a copy of dd tinted with the default black
                        // colour at the given scale.
                        hlDd = m_rd.MakeHighlightedTriangleDrawData(dd, DefaultColors.Black.ToColorInt(), scale);
                    }
                    else if (annotation.m_mouseHighlight == Highlight.Blink)
                    {
                        // Blink highlight passes m_annotationBlinkCounter to build the copy, and
                        // each blink draw adds one to m_annotationCounter. With the shape and two
                        // labels blinking, the counter goes up by three in one call.
                        hlDd = m_rd.MakeHighlightedTriangleDrawData(dd, m_annotationBlinkCounter, scale);
                        m_annotationCounter++;
                    }
                }

                if (hlDd != null)
                {
                    m_rd.DrawWithDrawData(hlDd);
                    DrawData.Dispose(hlDd);
                }
                else
                {
                    m_rd.DrawWithDrawData(dd);
                    // When dd is drawn without highlight, the caller's reference is set to null
                    // through ref. After a highlighted draw, the caller's dd keeps its value.
                    dd = null;
                }
            }

            if (dds != null)
            {
                // cnt is the position of the current label in dds and is compared with
                // m_labelSelected. Under the last-mouse-region rule only the label at that index
                // is highlighted, while a Label selection highlights every label.
                int cnt = 0;
                foreach (var ldd in dds)
                {
                    DrawData hlDd = null;
                    if (annotation.m_mouseReagionSelection == AnnotationBase.MouseReagionSelection.Label || (annotation.m_labelSelected == cnt && annotation.m_lastMouseReagion == AnnotationBase.LastMouseReagion.Label))
                    {
                        if (annotation.m_mouseHighlight == Highlight.Simple)
                        {
                            hlDd = m_rd.MakeHighlightedTriangleDrawData(ldd, DefaultColors.Black.ToColorInt(), scale);
                        }
                        else if (annotation.m_mouseHighlight == Highlight.Blink)
                        {
                            hlDd = m_rd.MakeHighlightedTriangleDrawData(ldd, m_annotationBlinkCounter, scale);
                            m_annotationCounter++;
                        }
                    }


                    if (hlDd != null)
                    {
                        m_rd.DrawWithDrawData(hlDd);
                        hlDd.Dispose();
                    }
                    else
                    {
                        // Unhighlighted labels are drawn from the array entries as they are, and
                        // dds itself is left unchanged.
                        m_rd.DrawWithDrawData(ldd);
                    }

                    cnt++;
                }
            }
        }


        /// <summary>
        /// Text box variant: draws dd, or a highlighted copy when the selection or the last mouse
        /// region is TextBox. Unlike the shape overload, dd is not set to null after a plain draw.
        /// </summary>
        void MakeHighlightForAnnotation(AnnotationBase annotation, ref DrawData dd, double scale)
        {
            DrawData hlDd = null;
            if (annotation.m_mouseReagionSelection == AnnotationBase.MouseReagionSelection.TextBox || annotation.m_lastMouseReagion == AnnotationBase.LastMouseReagion.TextBox)
            {
                if (annotation.m_mouseHighlight == Highlight.Simple)
                {
                    hlDd = m_rd.MakeHighlightedTriangleDrawData(dd, DefaultColors.Black.ToColorInt(), scale);
                }
                else if (annotation.m_mouseHighlight == Highlight.Blink)
                {
                    hlDd = m_rd.MakeHighlightedTriangleDrawData(dd, m_annotationBlinkCounter, scale);
                    m_annotationCounter++;
                }
            }

            if (hlDd != null)
            {
                m_rd.DrawWithDrawData(hlDd);
                DrawData.Dispose(hlDd);
                // Returning here keeps the plain dd from also being drawn over the highlighted
                // copy.
                return;
            }
            m_rd.DrawWithDrawData(dd);
        }


        /// <summary>
        /// Line variant: the same choice as the text box overload but keyed to the LineAndShape
        /// region. A highlighted copy is drawn and disposed, otherwise dd is drawn as it is.
        /// </summary>
        void MakeHighlightForAnnotationLine(AnnotationBase annotation, ref DrawData dd, double scale)
        {

            DrawData hlDd = null;
            if (annotation.m_mouseReagionSelection == AnnotationBase.MouseReagionSelection.LineAndShape || annotation.m_lastMouseReagion == AnnotationBase.LastMouseReagion.LineAndShape)
            {
                if (annotation.m_mouseHighlight == Highlight.Simple)
                {
                    hlDd = m_rd.MakeHighlightedTriangleDrawData(dd, DefaultColors.Black.ToColorInt(), scale);
                }
                else if (annotation.m_mouseHighlight == Highlight.Blink)
                {
                    hlDd = m_rd.MakeHighlightedTriangleDrawData(dd, m_annotationBlinkCounter, scale);
                    m_annotationCounter++;
                }
            }

            if (hlDd != null)
            {
                m_rd.DrawWithDrawData(hlDd);
                DrawData.Dispose(hlDd);
                return;
            }
            m_rd.DrawWithDrawData(dd);
        }

        #endregion SVG annotations






        /// <summary>
        /// Saves the chart to a file for the specified image dimensions.
        /// 
        /// File format is determined automatically according to the file extension.
        /// 
        /// **Bmp**
        /// 
        /// **Gif**
        /// 
        /// [Only with Bmp, Gif, Jpg, Png and Tiff]
        /// The chart component is resized to the desired size in screen coordinates (in order to retain visual results exactly the same as on the screen).
        /// 
        /// **Jpg**
        /// 
        /// **Png**
        /// 
        /// **Tiff**
        /// 
        /// **MetaFile**
        /// 
        /// **SVG**
        /// </summary>
        /// <param name="fileName">Name of the file to save to.</param>
        /// <param name="width">Image width.</param>
        /// <param name="height">Image height.</param>
        /// <param name="AllowScreenCoordinateChanges">If True then the chart is resized to the desired image size.</param>
        /// <returns>True if save operation succeeded.</returns>
        public bool SaveToFile(String fileName, int width, int height, bool AllowScreenCoordinateChanges = true)
        {
            // Forwards with null anti-aliasing options to the sized overload, which takes the
            // quick path when width and height already match the render target.
            return SaveToFile(fileName, null, width, height, AllowScreenCoordinateChanges);
        }

        /// <summary>
        /// Save the chart to a file.
        /// 
        /// - MetaFile
        /// - SVG 
        /// </summary>
        public bool SaveToFile(string fileName)
        {
            // No size is given, so the chart is captured at its current render target size without
            // any resize.
            return SaveToFile(fileName, null);
        }


        /// <summary>
        /// Recover chart back to the original size.
        /// </summary>
        /// <param name="width_orig">Original width.</param>
        /// <param name="height_orig">Original height.</param>
        /// <param name="originalSizeMargin">Original margins.</param>
        /// <param name="originalUpdateType">Update type to recover to.</param>
        /// <param name="restartRenderTimer">If true then the render timer is started again.</param>
        internal void RecoverSaveToFileMargin(int width_orig, int height_orig, Thickness originalSizeMargin, ChartUpdateTypes originalUpdateType, bool restartRenderTimer)
        {
            // Clearing the pending recovery record first means a record stored by a timed-out
            // sized save is dropped once the chart is restored.
            m_eventToRecoverFromDifferentDimensions = null;
            // The target is flagged dirty and the render targets are reset so the next frame is
            // rendered again at the original size.
            m_isTargetDirty = true;

            InvalidateTargetChildren();
            ResetRenderTargets();

            // The update type is put back and the frame stopwatch restarted before the view is
            // laid out again.
            RestoreUpdateType(originalUpdateType);

            // Each view type gets back the margins captured by PrepareTargetFromSaveOperation. An
            // unknown chart type calls Debugger.Break and no margins are restored.
            switch (m_chartType)
            {
                case ActiveView.ViewXY:
                    {
                        m_viewXY.Margins = originalSizeMargin;

                        if (m_viewXY.m_listYAxes != null)
                        {
                            foreach (var axisY in m_viewXY.m_listYAxes ?? Enumerable.Empty<AxisY>())
                            {
                                // Axis title distances return to the values copied into
                                // m_iDistanceFromAxisAdjusted when the save began, undoing any
                                // change made while rendering at the save size.
                                axisY.m_title.m_iDistanceFromAxis = axisY.m_title.m_iDistanceFromAxisAdjusted;
                            }
                        }

                        if (m_viewXY.m_listXAxes != null)
                        {
                            foreach (var axisX in m_viewXY.m_listXAxes ?? Enumerable.Empty<AxisX>())
                            {
                                axisX.m_title.m_iDistanceFromAxis = axisX.m_title.m_iDistanceFromAxisAdjusted;
                            }
                        }
                    }
                    break;
                case ActiveView.View3D:
                    {
                        m_view3D.Margins = originalSizeMargin;
                    }
                    break;
                case ActiveView.ViewPie3D:
                    {
                        m_viewPie3D.Margins = originalSizeMargin;
                    }
                    break;
                case ActiveView.ViewPolar:
                    {
                        m_viewPolar.Margins = originalSizeMargin;
                    }
                    break;
                case ActiveView.ViewSmith:
                    {
                        m_viewSmith.Margins = originalSizeMargin;
                    }
                    break;
                default:
                    {
                        Debugger.Break();
                    }
                    break;
            }

            // Undoes the forced vertical scroll bar alignment switched on in
            // PrepareTargetFromSaveOperation.
            m_bForceVerticalScrollBarAlignment = false;

            // The grid logic is rerun with the original width and height so the layout matches the
            // on-screen size again.
            RedoGridLogic(width_orig, height_orig, false);


            ReDoVisualStateBindings(false);

            this.InvalidateVisual();

            // The render timer is restarted only if it was running when the save began, as
            // reported by PrepareTargetFromSaveOperation's out flag.
            if (restartRenderTimer && m_renderTimer != null)
            {
                m_renderTimer.Start();
            }
        }

        /// <summary>
        /// Waits out the rest of a frame interval measured by m_renderFrameWatch, and the first
        /// call only creates and starts the stopwatch without waiting. Example: millisecondSleep 33
        /// with 20 ms elapsed sleeps 13 ms, while 40 ms elapsed gives fwait -7 and nothing happens.
        /// RestoreUpdateType restarts the stopwatch, so elapsed time counts from the end of the
        /// previous save.
        /// </summary>
        void MakeFrameRateWait(long millisecondSleep)
        { 
            if (m_renderFrameWatch == null)
            {
                m_renderFrameWatch = new Stopwatch();
                m_renderFrameWatch.Start();
                return;
            }

            // fwait is zero or negative once enough time has passed. The int cast below is reached
            // only for positive values.
            long fwait = millisecondSleep - m_renderFrameWatch.ElapsedMilliseconds;

            if (0 < fwait)
            {
                ChartTools.ExecuteSleep((int)fwait);
            }
        }



        /// <summary>
        /// Invalidate target and ready for new render callback.
        /// </summary>
        /// 
        Thickness PrepareTargetFromSaveOperation(int width_viewModified, int height_viewModified, int width_orig, int height_orig, bool AllowScreenCoordinateChanges, string fileName, TargetImageFormat imageFormat, out bool isVectorizedTargetChanged, out ChartUpdateTypes beforeVisualStateUpdateType, out bool wasMultithreadRenderingActive)
        {
            // All vector-target state is reset first, so a raster save leaves the vector flags
            // false, m_svgFileName null and the rendering context at IntermadiateScreen.
            m_isVectorTargetChange = false;
            m_bTriggerGDIRender = false;
            m_svgFileName = null;
            m_renderingContext = RenderingContext.IntermadiateScreen;

            //determine image type
            if (imageFormat == TargetImageFormat.Svg)
            {
                // SVG, EMF and WMF set the same flags and differ only in the rendering context.
                // m_svgFileName holds the target path for all three.
                m_isVectorTargetChange = true;
                m_bTriggerGDIRender = true;
                m_svgFileName = fileName;
                // A null or empty name, as passed by the sized SaveToStream overload, is replaced
                // by a new temporary file from Path.GetTempFileName, which creates an empty file
                // on disk.
                if (string.IsNullOrEmpty(fileName))
                {
                    string svgTempFile = Path.GetTempFileName();
                    m_svgFileName = svgTempFile;
                }


                m_renderingContext = RenderingContext.SVG;
            }
            else if (imageFormat == TargetImageFormat.Emf)
            {
                m_isVectorTargetChange = true;
                m_bTriggerGDIRender = true;
                m_svgFileName = fileName;
                if (string.IsNullOrEmpty(fileName))
                {
                    string emfTempFile = Path.GetTempFileName();
                    m_svgFileName = emfTempFile;
                }

                m_renderingContext = RenderingContext.EMF;
            }
            else if (imageFormat == TargetImageFormat.Wmf)
            {
                m_isVectorTargetChange = true;
                m_bTriggerGDIRender = true;
                m_svgFileName = fileName;
                if (string.IsNullOrEmpty(fileName))
                {
                    string wmfTempFile = Path.GetTempFileName();
                    m_svgFileName = wmfTempFile;
                }

                m_renderingContext = RenderingContext.WMF;
            }


            // The caller learns through this out value whether a vector target was chosen.
            isVectorizedTargetChanged = m_isVectorTargetChange;


            ChartUpdateTypes tempCtype;
            // Reads the current update type into the out value and forces Sync, first waiting out
            // the frame interval when the chart runs at a limited frame rate.
            GetUpdateTypeForSaveOperation(out tempCtype);
            beforeVisualStateUpdateType = tempCtype;


            wasMultithreadRenderingActive = false;
            m_isMultithreadedRenderingChange = false;
            m_bWaitingForFrame = false;


            // Stays on until RecoverSaveToFileMargin clears it.
            m_bForceVerticalScrollBarAlignment = true;


            // A running render timer is stopped for the save and reported through
            // wasMultithreadRenderingActive. Callers pass that flag on to RecoverSaveToFileMargin
            // so it can restart the timer.
            if (ChartTools.IsTimerActive(m_renderTimer))
            {
                wasMultithreadRenderingActive = true;
                m_renderTimer.Stop();
            }

            if (m_renderFrameWaitLock == null)
            {
                // The wait event is created once, then reset on every save so the caller's WaitOne
                // blocks until a completion handler calls Set.
                m_renderFrameWaitLock = new System.Threading.ManualResetEvent(false);
            }

            m_renderFrameWaitLock.Reset();


            // Scale from the current size to the requested size: 800×600 saved at 1600×1200 gives
            // (2.0, 2.0). With AllowScreenCoordinateChanges false it stays (1, 1).
            m_saveScaling = AllowScreenCoordinateChanges ? new PointFloat((float)width_viewModified / (float)width_orig, (float)height_viewModified / (float)height_orig) : new PointFloat(1, 1);

            Thickness origSizeMargin = new Thickness();

            ViewBase origView = null;

            // Chart types not listed leave origView null, so the returned margins are an empty
            // Thickness.
            switch (m_chartType)
            {
                case ActiveView.ViewXY:
                    {
                        origView = m_viewXY;

                        break;
                    }
                case ActiveView.ViewPolar:
                    {
                        origView = m_viewPolar;
                        break;
                    }
                case ActiveView.ViewSmith:
                    {
                        origView = m_viewSmith;
                        break;
                    }
                case ActiveView.View3D:
                    {
                        origView = m_view3D;

                        break;
                    }
                case ActiveView.ViewPie3D:
                    {
                        origView = m_viewPie3D;

                        break;
                    }
            }

            if (origView != null)
            {
                origSizeMargin = origView.Margins;

                // The view's own margins are reassigned while m_viewModifyCounter is raised. The
                // value itself does not change.
                m_viewModifyCounter++;
                origView.Margins = origSizeMargin;
                m_viewModifyCounter--;
            }

            if (m_chartType == ActiveView.ViewXY)
            {
                // Current title distances are copied into m_iDistanceFromAxisAdjusted so
                // RecoverSaveToFileMargin can put them back after the save render.
                foreach (var axisY in m_viewXY.m_listYAxes ?? Enumerable.Empty<AxisY>())
                {
                    axisY.m_title.m_iDistanceFromAxisAdjusted = axisY.m_title.m_iDistanceFromAxis;
                }

                foreach (var axisX in m_viewXY.m_listXAxes ?? Enumerable.Empty<AxisX>())
                {
                    axisX.m_title.m_iDistanceFromAxisAdjusted = axisX.m_title.m_iDistanceFromAxis;
                }
            }


            // m_renderFrame stays true until a completion handler clears it after the frame has
            // been produced.
            m_renderFrame = true;

            InvalidateTargetChildren();


            // Runs the layout update with the new settings. The caller then requests the actual
            // render at the save size.
            VisualStateUpdateLogic(false);

            // Only the margins are returned. The rest of the saved state comes back through the
            // out parameters.
            return origSizeMargin;
        }



        /// <summary>
        /// Reports the update type in effect before the save, then sets m_renderOptions.UpdateType
        /// to Sync so the capture runs synchronously; RestoreUpdateType undoes this. With
        /// LimitedFrameRate the wait is the frame interval in milliseconds, so
        /// m_frameIntervalMicroSeconds 33333 gives 33 ms.
        /// </summary>
        void GetUpdateTypeForSaveOperation(out ChartUpdateTypes beforeVisualStateUpdateType)
        {

            int currentRenderThread;
            GetStatesThreadAndRenderType(out currentRenderThread);
            // A missing rendering thread counts as status 0.
            int origRenderThreadActive = m_renderingThread != null ? m_renderingThread.Status : 0;

            //Select type and sleep if limited framerate.
            beforeVisualStateUpdateType = ChartUpdateTypes.Sync;
            Int64 isleep = 0;
            if (m_renderOptions != null)
            {
                beforeVisualStateUpdateType = m_renderOptions.UpdateType;
                if (beforeVisualStateUpdateType == ChartUpdateTypes.LimitedFrameRate)
                {
                    isleep = m_renderOptions.m_frameIntervalMicroSeconds / 1000;
                }

                // For a multithreaded rendering thread on the ScreenOpenGL context, the wait is
                // raised to at least RenderBackgroundWorkerSleepMS. A larger frame interval is
                // kept as it is.
                if (origRenderThreadActive == (int)RenderingThread.Multithreaded && currentRenderThread == (int)RenderingContext.ScreenOpenGL)
                {
                    isleep = isleep < RenderBackgroundWorkerSleepMS ? RenderBackgroundWorkerSleepMS : isleep;
                }
            }

            // There is no wait when isleep is zero, which covers every update type other than
            // LimitedFrameRate outside the OpenGL case above.
            if (0 < isleep)
            {
                MakeFrameRateWait(isleep);
            }

            m_renderOptions.UpdateType = ChartUpdateTypes.Sync;
        }

        /// <summary>
        /// Completion handler for a sized file save, run after the save frame is rendered. It
        /// unsubscribes itself, releases the render lock if held and records success as the file
        /// existing at m_renderFileName. It then signals m_renderFrameWaitLock to wake the waiting
        /// SaveToFile.
        /// </summary>
        void SaveScreenMetaFileComplete()
        {
            m_renderFrame = false;
            // Clears the trigger that PrepareTargetFromSaveOperation set for vector targets.
            m_bTriggerGDIRender = false;
            m_eventOnRenderComplete -= SaveScreenMetaFileComplete;

            if (m_renderLock.IsHeld)
            {
                m_renderLock.Exit();
            }
            // m_fileSavingDelay is raised around the existence check. While it is true,
            // VectorTargetChangeAccepted shows no dialog.
            m_fileSavingDelay = true;
            m_fileSuccessStatus = File.Exists(m_renderFileName);
            m_fileSavingDelay = false;

            // Set last, after the status is stored, so the waiter reads m_fileSuccessStatus only
            // once it is final.
            m_renderFrameWaitLock.Set();
        }

        /// <summary>
        /// Completion handler for a sized stream save. Once the frame at the save size is ready, it
        /// writes the capture into m_streamToSave through the unsized SaveToStream. It stores the
        /// result before waking the waiter.
        /// </summary>
        void SaveScreenStreamComplete()
        {
            m_renderFrame = false;
            m_eventOnRenderComplete -= SaveScreenStreamComplete;

            if (m_renderLock.IsHeld)
            {
                m_renderLock.Exit();
            }
            // With m_fileSavingDelay true, the inner SaveToStream skips the SVG license dialog,
            // which was already answered before the resize.
            m_fileSavingDelay = true;
            m_fileSuccessStatus = SaveToStream(m_streamToSave, m_streamFormat, m_antialiasOptionsForSave);
            m_fileSavingDelay = false;


            m_renderFrameWaitLock.Set();
        }

        /// <summary>
        /// Completion handler for a sized clipboard copy. It frees the render lock, copies with the
        /// stored format and options, and stores the result for the waiting caller.
        /// </summary>
        void CopyToClipboardComplete()
        {
            m_renderFrame = false;
            m_eventOnRenderComplete -= CopyToClipboardComplete;

            if (m_renderLock.IsHeld)
            {
                m_renderLock.Exit();
            }


            // The two-argument CopyToClipboard runs here, after the chart has been rendered at the
            // requested size.
            m_fileSuccessStatus = CopyToClipboard(m_clipboardFormat, m_antialiasOptionsForSave);
            m_renderFrameWaitLock.Set();
        }

        /// <summary>
        /// Get the file target image format.
        /// 
        /// It is determined from the extension.
        /// </summary>
        /// <param name="fileName">File name to check.</param>
        /// <returns>TargetImageFormat.</returns>
        TargetImageFormat GetTargetImageFormatFromFilename(String fileName)
        {
            // Maps the extension, compared in lower case, to a format, and both .tif and .tiff
            // give Tif. Any other extension, such as .jpeg or none at all, ends in the Exception
            // thrown at the bottom.
            String ext = Path.GetExtension(fileName);
            ext = ext.ToLower();

            if (ext == ".bmp")
            {
                return TargetImageFormat.Bmp;
            }
            else if (ext == ".gif")
            {
                return TargetImageFormat.Gif;
            }
            else if (ext == ".jpg")
            {
                return TargetImageFormat.Jpg;
            }
            else if (ext == ".png")
            {
                return TargetImageFormat.Png;
            }
            else if (ext == ".tif" || ext == ".tiff")
            {
                return TargetImageFormat.Tif;
            }
            else if (ext == ".emf")
            {
                return TargetImageFormat.Emf;
            }
            else if (ext == ".svg")
            {
                return TargetImageFormat.Svg;
            }
            else if (ext == ".wmf")
            {
                return TargetImageFormat.Wmf;
            }

            var exception = new Exception("Unsupported save file format detected, could not determine format!");
            throw exception;
        }

        /// <summary>
        /// Saves the chart to a file.
        /// 
        /// File format is determined automatically according to the file extension.
        /// 
        /// For 2D charts the component is resized to dimensions given in the arguments.
        /// </summary>
        /// <param name="fileName">Name of the file to save to.</param>
        /// <param name="antialiasOptions">Anti-aliasing options to be applied when saving.</param>
        /// <param name="width">Image width.</param>
        /// <param name="height">Image height.</param>
        /// <param name="AllowScreenCoordinateChanges">If True then the chart is resized to the desired image size.</param>
        /// <returns>True if save operation succeeded.</returns>
        public bool SaveToFile(String fileName, BitmapAntialiasOptions antialiasOptions, int width, int height, bool AllowScreenCoordinateChanges = true)
        {
            // An invalid name or size fails at once with false, before any chart state is touched.
            if (fileName == null || fileName.Length == 0)
            {
                return false;
            }

            if (width <= 0 || height <= 0)
            {
                return false;
            }

            if (EnsureValidRenderDestination() == false)
            {
                return false;
            }

            // The current render target size is the original to return to after the save.
            int width_orig = m_renderTargetWidth;
            int height_orig = m_renderTargetHeight;

            ///
            /// Quickly examine if dimensions has not changed then do not do VisualState update.
            /// 
            if (width_orig == width && height_orig == height)
            {
                // Same size as now: the two-argument overload captures straight away, with no
                // resize or render wait.
                return SaveToFile(fileName, antialiasOptions);
            }

            bool axisCountChanged = false;

            ///
            /// Image type determination
            /// 
            TargetImageFormat targetImageFormat = GetTargetImageFormatFromFilename(fileName);

            // The SVG license confirmation happens before any state changes, so Cancel returns
            // false with the chart untouched. An unsupported extension throws from
            // GetTargetImageFormatFromFilename above, and that exception reaches the caller.
            if (!VectorTargetChangeAccepted(targetImageFormat))
            {
                return false;
            }

            // m_viewModifyCounter stays raised for the whole preparation.
            m_viewModifyCounter++;
            ChartUpdateTypes tempCtype = ChartUpdateTypes.Sync;

            // The initial value is overwritten by the out parameter, which reports whether the
            // render timer was running.
            bool tempWasMultithreadRenderingActive = m_isMultithreadedRenderingChange;
            // axisCountChanged receives the vector-target flag, true for SVG, EMF and WMF, which
            // picks the branch taken after the wait.
            Thickness origSizeMargin = PrepareTargetFromSaveOperation(width, height, width_orig, height_orig, AllowScreenCoordinateChanges, fileName, targetImageFormat, out axisCountChanged, out tempCtype, out tempWasMultithreadRenderingActive);

            m_viewModifyCounter--;


            // The completion handler reads m_renderFileName and writes m_fileSuccessStatus, so
            // both are set before the render is requested.
            m_fileSuccessStatus = false;
            m_renderFileName = fileName;
            m_antialiasOptionsForSave = antialiasOptions;
            // The map draw optimization is switched off for the save render and restored from this
            // local afterwards.
            var optimization = m_viewXY.m_map.m_drawOptimization;
            // Disable this optimization, cannot work over image save and rendering everything.
            m_viewXY.m_map.m_drawOptimization = Arction.Wpf.ChartingMVVM.Maps.Map.RenderingOptimization.None;
            // Subscribed before the render is requested so the handler cannot miss the completion.
            // The handler unsubscribes itself.
            m_eventOnRenderComplete += SaveScreenMetaFileComplete;

            // Requests the render at the save size, and the completion handler fires from that
            // render.
            PrepareForSaveOperationOnRender(width, height);


            // Waits at most 1 ms for SaveScreenMetaFileComplete to signal. If the render completes
            // in time, raster formats are captured now at the new size. For vector formats, the
            // file the render already wrote is patched only when it is EMF.
            if (m_renderFrameWaitLock.WaitOne(1))
            {
                if (!axisCountChanged)
                {
                    // In the raster branch, the result of the direct capture overwrites the status
                    // the handler stored.
                    m_fileSuccessStatus = SaveToFile(fileName, antialiasOptions);
                }
                else
                {
                    if (m_renderingContext == RenderingContext.EMF)
                    {
                        ConvertMetafileFromSVGToEMFInPlace(fileName);
                    }
                }

                m_viewXY.m_map.m_drawOptimization = optimization;

                #region SaveToFile_ForRecover_SameDimensions
                // Restores margins, update type and layout, and restarts the render timer if it
                // was running.
                RecoverSaveToFileMargin(width_orig, height_orig, origSizeMargin, tempCtype, tempWasMultithreadRenderingActive);
                #endregion SaveToFile_ForRecover_SameDimensions

                // Success needs both the stored status and the file on disk.
                return m_fileSuccessStatus && File.Exists(fileName);
            }

            #region SaveToStream_ForRecover_DifferentDimensions
            // When the wait times out, the values needed to restore the chart are stored in
            // m_eventToRecoverFromDifferentDimensions and the method returns false.
            // RecoverSaveToFileMargin clears that record when it runs.
            m_eventToRecoverFromDifferentDimensions = new EventToRecover
            {
                m_optimization = optimization,
                m_width_orig = width_orig,
                m_height_orig = height_orig,
                m_margins = origSizeMargin,
                m_updateType = tempCtype,
                m_axisCountChanged = axisCountChanged,
                m_doRecover = true,
                m_imageryChanged = tempWasMultithreadRenderingActive,
                m_svgFileName = fileName,
                m_antialiasOptionsForSave = antialiasOptions
            };
            #endregion SaveToStream_ForRecover_DifferentDimensions



            return false;
        }


        /// <summary>
        /// Saves the chart to a file.
        /// 
        /// File format is determined automatically according to the file extension.
        /// </summary>
        public bool SaveToFile(String fileName, BitmapAntialiasOptions antialiasOptions)
        {
            // Unsized save: forces the Sync update type, picks the writer by extension and puts
            // the update type back on every later exit. Exits before the try block restore it by
            // hand, and exits inside it restore it in the finally block.
            if (EnsureValidRenderDestination() == false)
            {
                return false;
            }

            if (fileName == null || fileName.Length == 0)
            {
                return false;
            }

            ChartUpdateTypes beforeSaveChartUpdateType;
            GetUpdateTypeForSaveOperation(out beforeSaveChartUpdateType);

            TargetImageFormat imageFormat = TargetImageFormat.Bmp;

            #region Determine_Image_Type
            try
            {
                ///
                /// Determine image type.
                ///
                imageFormat = GetTargetImageFormatFromFilename(fileName);
            }
            catch (System.Exception ex)
            {
                // An unknown extension is reported as a warning and returns false instead of
                // throwing.
                RestoreUpdateType(beforeSaveChartUpdateType);

                ReportMessage(MessageSeverity.Warning, MessageType.SaveToFileFailed, this,
                    "Exception during GetTargetImageFormatFromFilename().",
                    ex.StackTrace,
                    true, ex);

                return false;
            }
            #endregion Determine_Image_Type


            ///
            /// Check that vector based chart types are correct type.
            /// 
            if (m_chartType != ActiveView.ViewXY && m_chartType != ActiveView.ViewSmith && m_chartType != ActiveView.ViewPolar)
            {
                // Vector formats are accepted only for ViewXY, ViewSmith and ViewPolar. Other
                // views log a recoverable error and fail.
                if (imageFormat == TargetImageFormat.Emf || imageFormat == TargetImageFormat.Wmf || imageFormat == TargetImageFormat.Svg)
                {
                    ///
                    /// Turn back original Update Type.
                    /// - Render Type - determines which type of render engine to be used.
                    ///
                    RestoreUpdateType(beforeSaveChartUpdateType);

                    LogInvalidFileTypeForVector();

                    ///
                    /// Failure - exit.
                    /// 
                    return false;
                }
            }


            ///
            /// Capture to image using LightningChart.
            /// 
            try
            {
                // With no render device, the try block does nothing and the method ends with
                // false.
                if (m_rd != null)
                {
                    //If we have device, make sure it is valid.
                    if (!m_rd.IsValidDevice())
                    {
                        // A lost device triggers one reinitialization attempt. If the device is
                        // still invalid afterwards, the save fails.
                        m_renderEngineNeedsToReinitialize = true;
                        CheckRenderEngineLostAndReinitialize();
                        ReportMessage(MessageSeverity.Debug, MessageType.EngineReinitialization,
                            this,
                            "Reinitializing Render Engine.",
                            new StackTrace().ToString(),
                            false);

                        if (!m_rd.IsValidDevice())
                        {
                            ReportMessage(MessageSeverity.Warning, MessageType.CantCompleteOperation,
                                this,
                                "Can\'t complete save operation, device invalid.",
                                new StackTrace().ToString(),
                                false);
                            return false;
                        }
                    }

                    //Select save operation
                    if (imageFormat == TargetImageFormat.Bmp ||
                        imageFormat == TargetImageFormat.Png ||
                        imageFormat == TargetImageFormat.Jpg)
                    {
                        // BMP, PNG and JPEG go through SaveBitmapToFile.
                        return SaveBitmapToFile(fileName, antialiasOptions);
                    }
                    else if (imageFormat == TargetImageFormat.Tif ||
                             imageFormat == TargetImageFormat.Gif)
                    {

                        // TIFF and GIF are encoded through SaveToStream into a newly created file
                        // that replaces any existing one.
                        bool retStatus = false;

                        using (var stream = File.Create(fileName))
                        {
                            if (stream == null)
                            {
                                return false;
                            }

                            retStatus = SaveToStream(stream, imageFormat, antialiasOptions);
                        }

                        return retStatus;

                    }
                    else if (imageFormat == TargetImageFormat.Emf)
                    {
                        // Any existing file is removed first, the render writes the new file, and
                        // the EMF output is then patched in place. The method returns true once
                        // these calls complete without an exception.
                        ChartTools.SafeDeleteFile(fileName);
                        PerformMetaFileSave(RenderingContext.EMF, fileName);
                        ConvertMetafileFromSVGToEMFInPlace(fileName);

                        return true;
                    }
                    else if (imageFormat == TargetImageFormat.Wmf)
                    {
                        ChartTools.SafeDeleteFile(fileName);
                        // WMF output is written the same way but is not patched.
                        PerformMetaFileSave(RenderingContext.WMF, fileName);

                        return true;
                    }
                    else if (imageFormat == TargetImageFormat.Svg)
                    {
                        // The license dialog is skipped while m_fileSavingDelay is set.
                        if (!m_fileSavingDelay && !VectorTargetChangeAccepted(TargetImageFormat.Svg))
                        {
                            return false;
                        }

                        ChartTools.SafeDeleteFile(fileName);
                        PerformMetaFileSave(RenderingContext.SVG, fileName);

                        return true;
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions from the writers are reported as warnings, and the method falls
                // through to return false.
                ReportMessage(MessageSeverity.Warning, MessageType.SaveToFileFailed, this,
                                    "Exception during chart save.",
                                    ex.StackTrace,
                                    true, ex);
            }
            finally
            {
                ///
                /// Turn back original Update Type.
                /// - Render Type - determines which type of render engine to be used.
                ///
                RestoreUpdateType(beforeSaveChartUpdateType);
            }

            return false;
        }


        /// <summary>
        /// Shared report for a vector format requested on a view type that cannot produce it.
        /// </summary>
        void LogInvalidFileTypeForVector()
        {
            ReportMessage(MessageSeverity.RecoverableError, MessageType.InvalidSaveFileFormat, this,
                                    "Only SVG, WMF and EMF are supported for the chart view types.",
                                    "",
                                    true);
        }

        /// <summary>
        /// Patches the metafile, hands it over with the window handle and deletes the file.
        /// </summary>
        /// <param name="fileName">Metafile name.</param>
        /// <returns>False if the file is not a metafile.</returns>
        bool CopyMetafileFileToClipboard(String fileName)
        {
            // Patches the metafile header in place, loads the file as a GDI+ Metafile, places it
            // on the clipboard through the control's window handle, then deletes the file. The
            // as-cast gives null when the loaded image is not a metafile. The method then returns
            // false without deleting the file.
            ConvertMetafileFromSVGToEMFInPlace(fileName);

            // Create Metafile
            System.Drawing.Imaging.Metafile metafile = System.Drawing.Image.FromFile(fileName) as System.Drawing.Imaging.Metafile;

            if (metafile == null)
            {
                return false;
            }

            MetafileClipboardHelper.PutEnhMetafileOnClipboard(this.Handle, metafile);



            // FREE
            metafile.Dispose();

            metafile = null;


            // The Metafile is disposed before the delete because Image.FromFile keeps the file
            // open while the image exists.
            ChartTools.SafeDeleteFile(fileName);


            return true;
        }


        /// <summary>
        /// Reads the whole file, patches its header bytes with PatchMetafileData and writes the
        /// same number of bytes back over the start of the file, leaving its length unchanged. Any
        /// exception, such as a missing file, is caught and dropped, so callers get no failure
        /// signal.
        /// </summary>
        void ConvertMetafileFromSVGToEMFInPlace(string fileName)
        {
            try
            {
                long fileLen = 0;
                byte[] arr = null;
                using (FileStream fs = File.OpenRead(fileName))
                {

                    fileLen = fs.Length;
                    arr = new byte[fs.Length];

                    fs.Read(arr, 0, (int)fileLen);
                }


                PatchMetafileData(ref arr);



                // File.OpenWrite does not truncate. Writing fileLen bytes still covers the whole
                // original content because the patch never changes the array length.
                using (FileStream fs = File.OpenWrite(fileName))
                {

                    fs.Write(arr, 0, (int)fileLen);

                }
            }
            catch (System.Exception ex)
            {

            }
        }


        /// <summary>
        /// Rewrites header fields at fixed byte offsets in little-endian order. Bytes 8–15 become
        /// zero, 16–19 and 20–23 take the render target width and height, and 24–31 become zero.
        /// Bytes 32–39 take those sizes rescaled by ratios read from offsets 72 to 87. Arrays
        /// shorter than 40 bytes are left as they are.
        /// </summary>
        void PatchMetafileData(ref byte[] arr)
        {
            if (arr.Length < 40)
            {
                return;
            }
            int index = 8;
            arr[index++] = 0x00;
            arr[index++] = 0x00;
            arr[index++] = 0x00;
            arr[index++] = 0x00;

            arr[index++] = 0x00;
            arr[index++] = 0x00;
            arr[index++] = 0x00;
            arr[index++] = 0x00;



            // Width goes in low byte first: 800 (0x320) is written as 0x20, 0x03, 0x00, 0x00.
            arr[index++] = (byte)((int)m_renderTargetWidth & 0xff);
            arr[index++] = (byte)(((int)m_renderTargetWidth >> 8) & 0xff);
            arr[index++] = (byte)(((int)m_renderTargetWidth >> 0x10) & 0xff);
            arr[index++] = (byte)(((int)m_renderTargetWidth >> 0x18) & 0xff);


            arr[index++] = (byte)((int)m_renderTargetHeight & 0xff);
            arr[index++] = (byte)(((int)m_renderTargetHeight >> 8) & 0xff);
            arr[index++] = (byte)(((int)m_renderTargetHeight >> 0x10) & 0xff);
            arr[index++] = (byte)(((int)m_renderTargetHeight >> 0x18) & 0xff);


            // GetInt32 reads four little-endian bytes at each offset. The values are held as
            // floats so the ratios below divide in floating point.
            float fileWidth = GetInt32(arr, 72);
            float fileHeight = GetInt32(arr, 76);
            float frameWidth = GetInt32(arr, 80);
            float frameHeight = GetInt32(arr, 84);



            // Example: render width 800, a value of 320 at offset 80 and 1600 at offset 72 give
            // 800 × 320 / 1600 × 100 = 16000. The height uses the values at offsets 84 and 76 the
            // same way.
            int newFileWidth = (int)(m_renderTargetWidth * frameWidth / fileWidth * 100.0F);
            int newFileHeight = (int)(m_renderTargetHeight * frameHeight / fileHeight * 100.0F);


            arr[index++] = 0x00;
            arr[index++] = 0x00;
            arr[index++] = 0x00;
            arr[index++] = 0x00;

            arr[index++] = 0x00;
            arr[index++] = 0x00;
            arr[index++] = 0x00;
            arr[index++] = 0x00;



            // The rescaled width and height go to bytes 32–39 in the same little-endian order.
            arr[index++] = (byte)((int)newFileWidth & 0xff);
            arr[index++] = (byte)(((int)newFileWidth >> 8) & 0xff);
            arr[index++] = (byte)(((int)newFileWidth >> 0x10) & 0xff);
            arr[index++] = (byte)(((int)newFileWidth >> 0x18) & 0xff);


            arr[index++] = (byte)((int)newFileHeight & 0xff);
            arr[index++] = (byte)(((int)newFileHeight >> 8) & 0xff);
            arr[index++] = (byte)(((int)newFileHeight >> 0x10) & 0xff);
            arr[index++] = (byte)(((int)newFileHeight >> 0x18) & 0xff);
        }


        /// <summary>
        /// Assembles a little-endian 32-bit integer from four bytes starting at offset, so bytes
        /// 0x20, 0x03, 0x00, 0x00 give 800. The top byte shifted by 24 sets the sign, so 0xFF in
        /// the last byte gives a negative value.
        /// </summary>
        int GetInt32(byte[] data, int offset)
        {
            return ((int)data[offset] + (((int)data[offset + 1]) << 8) + (((int)data[offset + 2]) << 16) + (((int)data[offset + 3]) << 24));
        }


        /// <summary>
        /// Helper method to assign update type.
        /// </summary>
        /// <param name="ut">Chart update type.</param>
        void RestoreUpdateType(ChartUpdateTypes ut)
        {
            // Puts back the update type saved at the start of a save, if render options exist. It
            // also restarts the frame stopwatch, so MakeFrameRateWait measures the next interval
            // from this point.
            if (m_renderOptions != null)
            {
                m_renderOptions.UpdateType = ut;
            }

            if (m_renderFrameWatch != null)
            {
                m_renderFrameWatch.Restart();
            }
        }

        /// <summary>
        /// Saves the chart to a stream.
        /// 
        /// Uses a BMP image format.
        /// </summary>
        /// <param name="stream">Stream to save to.</param>
        /// <returns>True if save operation succeeded.</returns>
        public bool SaveToStream(Stream stream)
        {
            // The single-argument overload encodes BMP without anti-aliasing options.
            return SaveToStream(stream, TargetImageFormat.Bmp, null);

        }

        /// <summary>
        /// Saves the chart to a stream for the specified format.
        /// </summary>
        /// <param name="stream">Stream to save to.</param>
        /// <param name="format">Target image format.</param>
        /// <returns>True if save operation succeeded.</returns>
        public bool SaveToStream(Stream stream, TargetImageFormat format)
        {
            return SaveToStream(stream, format, null);
        }


        /// <summary>
        /// Saves the chart to a stream for the specified format and anti-aliasing options.
        /// </summary>
        /// <param name="stream">Stream to save to.</param>
        /// <param name="format">Target image format.</param>
        /// <param name="antialiasOptions">Anti-aliasing options.</param>
        /// <returns>True if save operation succeeded.</returns>
        public bool SaveToStream(Stream stream, TargetImageFormat format, BitmapAntialiasOptions antialiasOptions)
        {
            // Unsized stream save: captures at the current render target size and forces the Sync
            // update type for the capture. Every return path after GetUpdateTypeForSaveOperation
            // restores the update type.
            if (EnsureValidRenderDestination() == false || stream == null)
            {
                return false;
            }

            ChartUpdateTypes beforeVisualStateUpdateType;
            GetUpdateTypeForSaveOperation(out beforeVisualStateUpdateType);

            if (m_rd != null)
            {
                //If we have device, make sure it is valid.
                if (!m_rd.IsValidDevice())
                {

                    // The same single reinitialization attempt as the file save. A device that is
                    // still invalid returns false.
                    m_renderEngineNeedsToReinitialize = true;
                    CheckRenderEngineLostAndReinitialize();
                    ReportMessage(MessageSeverity.Debug, MessageType.EngineReinitialization,
                        this,
                        "Reinitializing Render Engine.",
                        new StackTrace().ToString(),
                        false);

                    if (!m_rd.IsValidDevice())
                    {
                        ReportMessage(MessageSeverity.Warning, MessageType.CantCompleteOperation,
                            this,
                            "Can\'t complete save operation, device invalid.",
                            new StackTrace().ToString(),
                            false);

                        return false;
                    }
                }


                ///
                /// - Capture to bitmap and save to stream with selected image format.
                /// 
                if (format == TargetImageFormat.Bmp ||
                    format == TargetImageFormat.Gif ||
                    format == TargetImageFormat.Jpg ||
                    format == TargetImageFormat.Png ||
                    format == TargetImageFormat.Tif)
                {
                    IBitmapData bitmap = null;


                    // Allow for using copy so no changes to actual options.
                    Arction.RenderingDefinitions.BitmapAntialiasOptions copyAntialiasOptions = null;

                    if (antialiasOptions != null)
                    {
                        // Only ActualPixelWeight, BlurRadius and ResolutionDivider are copied into
                        // a new options object, so the capture works on its own instance rather
                        // than the caller's.
                        copyAntialiasOptions = new RenderingDefinitions.BitmapAntialiasOptions
                        {
                            ActualPixelWeight = antialiasOptions.ActualPixelWeight,
                            BlurRadius = antialiasOptions.BlurRadius,
                            ResolutionDivider = antialiasOptions.ResolutionDivider
                        };
                    }



                    // A null anti-aliasing argument passes null through to CaptureToBitmap.
                    bitmap = m_rd.CaptureToBitmap(copyAntialiasOptions);



                    if (bitmap != null)
                    {
                        BitmapDataImage wb = new BitmapDataImage(bitmap);
                        // The bitmap is encoded into the caller's stream using the image format
                        // that ToImageFormat maps the target format to.
                        wb.Save(stream, format.ToImageFormat());

                    }



                    RestoreUpdateType(beforeVisualStateUpdateType);

                    // Success reflects only whether a bitmap was captured.
                    return bitmap != null;
                }


                ///
                /// Check that image type is applicable for vector based chart.
                /// 
                if (format == TargetImageFormat.Emf || format == TargetImageFormat.Svg || format == TargetImageFormat.Wmf)
                {
                    // Vector formats need ViewXY, ViewSmith or ViewPolar. They are rendered into a
                    // temporary file whose bytes are then copied to the stream.
                    if (m_chartType == ActiveView.ViewXY || m_chartType == ActiveView.ViewSmith || m_chartType == ActiveView.ViewPolar)
                    {



                        ///
                        /// EMF, SVG and WMF.
                        /// 
                        String tempFile = Path.GetTempFileName();

                        if (format == TargetImageFormat.Emf)
                        {
                            // EMF output is patched in the temporary file before it is copied.
                            PerformMetaFileSave(RenderingContext.EMF, tempFile);
                            ConvertMetafileFromSVGToEMFInPlace(tempFile);
                        }
                        else if (format == TargetImageFormat.Svg)
                        {
                            // Cancel in the SVG license dialog ends the save with false. The
                            // dialog is not shown while m_fileSavingDelay is set, as it is when
                            // SaveScreenStreamComplete calls in.
                            if (!m_fileSavingDelay && !VectorTargetChangeAccepted(TargetImageFormat.Svg))
                            {
                                RestoreUpdateType(beforeVisualStateUpdateType);

                                return false;
                            }

                            PerformMetaFileSave(RenderingContext.SVG, tempFile);
                        }
                        else if (format == TargetImageFormat.Wmf)
                        {
                            PerformMetaFileSave(RenderingContext.WMF, tempFile);
                        }


                        FileStream fs = File.OpenRead(tempFile);
                        if (fs != null)
                        {
                            long fileLen = fs.Length;
                            byte[] arr = new byte[fileLen];
                            fs.Read(arr, 0, (int)fileLen);
                            // SetLength sets the stream length to the file size before writing,
                            // which needs a stream that supports seeking and writing. The bytes
                            // are then written at the stream's current position.
                            stream.SetLength(fileLen);
                            stream.Write(arr, 0, (int)fileLen);
                            fs.Dispose();
                            
                            // The temporary file is removed once its bytes are in the stream.
                            ChartTools.SafeDeleteFile(tempFile);

                            RestoreUpdateType(beforeVisualStateUpdateType);

                            return true;
                        }
                    }
                    else
                    {
                        // A vector format on an unsupported view is logged. The update type is
                        // restored here and again just below, both times with the same value.
                        RestoreUpdateType(beforeVisualStateUpdateType);

                        LogInvalidFileTypeForVector();
                    }


                    RestoreUpdateType(beforeVisualStateUpdateType);

                    return false;
                }
            }

            // Reached when there is no render device or the format matches none of the cases
            // above.
            RestoreUpdateType(beforeVisualStateUpdateType);


            return false;
        }

        /// <summary>
        /// Saves the chart to a stream.
        /// </summary>
        /// <param name="stream">Stream to save to.</param>
        /// <param name="width">Image width.</param>
        /// <param name="height">Image height.</param>
        /// <returns>True if save operation succeeded.</returns>
        public bool SaveToStream(Stream stream, int width, int height)
        {
            // Saves as BMP with no anti-aliasing options, resized to the given dimensions.
            return SaveToStream(stream, TargetImageFormat.Bmp, null, width, height);
        }

        /// <summary>
        /// Saves the chart to a stream for the specified format.
        /// </summary>
        /// <param name="stream">Stream to save to.</param>
        /// <param name="format">Target image format.</param>
        /// <param name="width">Image width.</param>
        /// <param name="height">Image height.</param>
        /// <param name="AllowScreenCoordinateChanges">If true then the chart is resized to the specified image dimensions.</param>
        /// <returns>True if save operation succeeded.</returns>
        public bool SaveToStream(Stream stream, TargetImageFormat format, int width, int height, bool AllowScreenCoordinateChanges = true)
        {
            return SaveToStream(stream, format, null, width, height, AllowScreenCoordinateChanges);
        }

        /// <summary>
        /// Saves the chart to a stream for the specified format and anti-aliasing options.
        /// </summary>
        /// <param name="stream">Stream to save to.</param>
        /// <param name="format">Target image format.</param>
        /// <param name="antialiasOptions">Anti-aliasing options.</param>
        /// <param name="width">Image width.</param>
        /// <param name="height">Image height.</param>
        /// <param name="AllowScreenCoordinateChanges">If true then the chart is resized to the specified image dimensions.</param>
        /// <returns>True if save operation succeeded.</returns>
        public bool SaveToStream(Stream stream, TargetImageFormat format, BitmapAntialiasOptions antialiasOptions, int width, int height, bool AllowScreenCoordinateChanges = true)
        {
            // Sized stream save. Unlike the sized file save, the SVG license dialog comes before
            // the render destination check and before the same-size shortcut.
            if (stream == null)
            {
                return false;
            }

            if (width <= 0 || height <= 0)
            {
                return false;
            }

            if (!VectorTargetChangeAccepted(format))
            {
                return false;
            }

            if (EnsureValidRenderDestination() == false)
            {
                return false;
            }


            int width_orig = m_renderTargetWidth;
            int height_orig = m_renderTargetHeight;

            ///
            /// Quickly examine if dimensions has not changed then do not do VisualState update.
            /// 
            if (width_orig == width && height_orig == height)
            {
                // Same size as now: unsized capture with no resize or wait.
                return SaveToStream(stream, format, antialiasOptions);
            }

            bool axisCountChanged = false;


            m_viewModifyCounter++;
            ChartUpdateTypes tempCType = ChartUpdateTypes.Sync;  
            // tempOCType holds the update type in effect now, and RecoverSaveToFileMargin restores
            // it at the end.
            ChartUpdateTypes tempOCType = m_renderOptions.UpdateType;
            bool tempWasMultithreadRenderingActive = m_isMultithreadedRenderingChange;
            // A null file name makes vector formats render to a new temporary file chosen in
            // PrepareTargetFromSaveOperation.
            Thickness origSizeMargin = PrepareTargetFromSaveOperation(width, height, width_orig, height_orig, AllowScreenCoordinateChanges, null, format, out axisCountChanged, out tempCType, out tempWasMultithreadRenderingActive);

            m_viewModifyCounter--;

            m_fileSuccessStatus = false;
            // SaveScreenStreamComplete reads the stream, format and options from these fields, so
            // they are set before the render is requested.
            m_streamToSave = stream;
            m_streamFormat = format;
            m_antialiasOptionsForSave = antialiasOptions;

            if (m_renderOptions != null)
            {
                // GetUpdateTypeForSaveOperation set Sync. The update type read before that is put
                // back here for the save render.
                m_renderOptions.UpdateType = tempCType;
            }


            var optimization = m_viewXY.m_map.m_drawOptimization;
            // Disable this optimization, cannot work over image save and rendering everything.
            m_viewXY.m_map.m_drawOptimization = Arction.Wpf.ChartingMVVM.Maps.Map.RenderingOptimization.None;

            // One-shot handler that removes itself after running.
            m_eventOnRenderComplete += SaveScreenStreamComplete;


            PrepareForSaveOperationOnRender(width, height);


            // Wait until saving is complete
            m_renderFrameWaitLock.WaitOne(10000);


            // The wait above blocks for up to ten seconds. If the handler has not signalled by
            // then, m_fileSuccessStatus is still false from its reset, and that value is returned.
            m_viewXY.m_map.m_drawOptimization = optimization;

            // Recovery runs whether or not the wait succeeded.
            RecoverSaveToFileMargin(width_orig, height_orig, origSizeMargin, tempOCType, tempWasMultithreadRenderingActive);

            return m_fileSuccessStatus;
        }


        /// <summary>
        /// Captures chart to a byte array.
        /// </summary>
        /// <param name="width">Image width.</param>
        /// <param name="height">Image height.</param>
        /// <param name="format">Pixel format.</param>
        /// <returns>A byte array containing a copy of the rendered chart image formatted accordinly to the pixel format specified.</returns>
        public byte[] CaptureToByteArray(out int width, out int height, out PixelFormat format)
        {
            // Returns a copy of the rendered pixels from the render device, with their size and
            // pixel format. Without a valid render destination or device, the outputs are -1, -1
            // and PixelFormat.None and the result is null.
            if (EnsureValidRenderDestination() && m_rd != null)
            {
                Arction.RenderingDefinitions.PixelFormat pFormat;
                var byteArray = m_rd.CaptureToByteArray(out width, out height, out pFormat);
                format = pFormat;
                return byteArray;
            }

            format = PixelFormat.None;
            width = -1;
            height = -1;

            return null;
        }


        /// <summary>
        /// Help function for verification that current save format is accepted, also with SVG raise license information popup.
        /// 
        /// - Non vector then return true.
        /// - Vector with setting true or pressing Yes then returns true.
        /// - Vector with pressing No then we set we don't want neverAsk and return true.
        /// - Vector with pressing Cancel the return false.
        /// </summary>
        /// <param name="imageFormat">The file save format.</param>
        /// <returns>Boolean if image format should be considered as vector target save.</returns>
        bool VectorTargetChangeAccepted(TargetImageFormat imageFormat)
        {
            // Only SVG asks for confirmation, and only when m_unlicensedMetafile is set and
            // m_fileSavingDelay is false. Yes and No both accept and differ only in
            // m_neverAskMetafileFlag, while Cancel or closing the box refuses. Every other format
            // returns true without a dialog.
            if (imageFormat == TargetImageFormat.Svg && m_unlicensedMetafile && !m_fileSavingDelay)
            {
                System.Windows.Forms.DialogResult res = System.Windows.Forms.MessageBox.Show(MessageStrings_LMF.Message_9_LicensePopupText, MessageStrings_LMF.Message_8_LicensePopupHeader, System.Windows.Forms.MessageBoxButtons.YesNoCancel);
                if (res == System.Windows.Forms.DialogResult.Yes)
                {
                    m_neverAskMetafileFlag = false;
                }
                else if (res == System.Windows.Forms.DialogResult.No)
                {
                    m_neverAskMetafileFlag = true;
                }
                else
                {
                    m_neverAskMetafileFlag = false;
                    return false;
                }
            }

            return true;
        }


        /// <summary>
        /// Copies chart as an EMF.
        /// 
        /// Vector based chart types are always captured as an EMF, otherwise (for backwards compatibility) raster graphics are used.
        /// </summary>
        public void CopyToClipboardAsEmf()
        {
            // The bool result of CopyToClipboard is discarded here.
            CopyToClipboard(ClipboardImageFormat.Emf);
        }

        /// <summary>
        /// Copies the image to the system's clipboard.
        /// 
        /// Vector based chart types are always captured as an EMF, otherwise (for backwards compatibility) raster graphics are used.
        /// </summary>
        /// <returns>True if the copy operation succeeded.</returns>
        public bool CopyToClipboard()
        {
            // Defaults to a BMP copy at the current size with no anti-aliasing options.
            return CopyToClipboard(ClipboardImageFormat.Bmp, null);
        }

        /// <summary>
        /// Copies the image to the system's clipboard.
        /// 
        /// Vector based chart types are always captured as an EMF, otherwise (for backwards compatibility) raster graphics are used.
        /// </summary>
        /// <param name="width">Image width.</param>
        /// <param name="height">Image height.</param>
        public bool CopyToClipboard(int width, int height)
        {
            // Sized copy as BMP, resizing the chart to width and height.
            return CopyToClipboard(ClipboardImageFormat.Bmp, width, height, true);
        }

        /// <summary>
        /// Copies the image to the system's clipboard.
        /// 
        /// Vector based chart types are always captured as an EMF, otherwise (for backwards compatibility) raster graphics are used.
        /// </summary>
        public bool CopyToClipboard(ClipboardImageFormat imageFormat)
        {
            // Passes null anti-aliasing options, so the copy is made at the current size.
            return CopyToClipboard(imageFormat, null);
        }

        /// <summary>
        /// Copies the image to the system's clipboard.
        /// 
        /// Vector based chart types are always captured as an EMF, otherwise (for backwards compatibility) raster graphics are used.
        /// </summary>
        /// <param name="width">Image width.</param>
        /// <param name="height">Image height.</param>
        /// <param name="AllowScreenCoordinateChanges">If true then the chart is resized to the specified image dimensions.</param>
        public bool CopyToClipboard(ClipboardImageFormat imageFormat, int width, int height, bool AllowScreenCoordinateChanges = true)
        {
            // Passes null anti-aliasing options to the full sized overload.
            return CopyToClipboard(imageFormat, null, width, height, AllowScreenCoordinateChanges);
        }
    }
}

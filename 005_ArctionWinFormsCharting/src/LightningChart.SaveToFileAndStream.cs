/*
 * Exports the chart's rendered image to files, streams, the clipboard and a byte array, and holds
 * 3D drawing helpers that swap in highlighted triangle data for a mouse-highlighted annotation.
 * Same-size saves go straight to SaveToFile(fileName, options) or SaveToStream(stream, format,
 * options), which force synchronous updates via GetUpdateTypes and undo that with
 * RestoreUpdateType. Resized saves call GetSaveFileSettings to store margins, title distances,
 * update type and timer state, resize the render target, hook an OnRenderPriority callback onto
 * m_RenderEvent and wait on m_FrameEvent, which that callback sets; CleanupAfterFileSave then
 * restores the stored state. Vector formats go through SynchronousSaveToFile, and EMF headers are
 * rewritten by EMF2GID.
 */
namespace Arction.WinForms.Charting
{
    using System;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Threading;
    using System.Windows.Forms;
    using Arction.RenderingDefinitions;
    using Arction.WinForms.Charting.Annotations;
    using Arction.WinForms.Charting.Axes;
    using Arction.WinForms.Charting.Maps;
    using Arction.WinForms.Charting.Views;
    using global::Arction.RenderingEngine;
    using ImageFormat = System.Drawing.Imaging.ImageFormat;
    using Metafile = System.Drawing.Imaging.Metafile;

    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable
    {
        #region Drawing methods (3D)
        /// <summary>
        /// Drawing method.
        /// </summary>
        private void DrawWithDrawDataCombo3D(AnnotationBase sender, ref DrawData drawData, DrawData[] ListData, double seriesOffsetXYZ)
        {
            // Draws the combo's main triangle data and then each list item, swapping in a
            // temporary highlighted copy of whichever part the sender marks for highlighting. The
            // main part is skipped when drawData is null, and the list is skipped when ListData is
            // null.
            if (null != drawData)
            {
                // highlightedDrawData stays null unless the sender's highlight position or
                // second-part type is Combo and the highlight mode is Simple or Blink; any other
                // mode draws the data unchanged.
                DrawData highlightedDrawData = null;
                if (AnnotationBase.HighLightPositions.Combo == sender.m_iHighLightPosition || AnnotationBase.HighLightSecondPartTypes.Combo == sender.m_iHighLightSecondPartType)
                {
                    if (Highlight.Simple == sender.m_mouseHighlight)
                    {
                        // Simple mode tints the copy with the fixed default highlight gradient,
                        // offset by seriesOffsetXYZ.
                        highlightedDrawData = m_rd.MakeHighlightedTriangleDrawData(drawData, ExtensionsClass.ToColorArray(DefaultColors.SimpleHighlightGradient), seriesOffsetXYZ);
                    }
                    else if (Highlight.Blink == sender.m_mouseHighlight)
                    {
                        // Blink mode uses m_blinkHighlightColors instead, and each blinking draw
                        // bumps m_mouseHighlightCollapsed, so one frame can add more than one to
                        // the counter when several parts blink.
                        highlightedDrawData = m_rd.MakeHighlightedTriangleDrawData(drawData, m_blinkHighlightColors, seriesOffsetXYZ);
                        m_mouseHighlightCollapsed++;
                    }
                }

                if (null != highlightedDrawData)
                {
                    // The highlighted copy is drawn in place of the original and disposed right
                    // after, since it exists only for this draw; the caller's drawData is left as
                    // it was.
                    m_rd.DrawWithDrawData(highlightedDrawData);
                    DrawData.Dispose(highlightedDrawData);
                }
                else
                {
                    // Without a highlight the original is drawn and the caller's reference is
                    // cleared through the ref parameter; the two Primitive helpers below leave
                    // their ref argument untouched.
                    m_rd.DrawWithDrawData(drawData);
                    drawData = null;
                }
            }

            if (null != ListData)
            {
                // iPos counts list items from zero so it can be matched against the sender's
                // second-part index.
                int iPos = 0;
                foreach (DrawData dataListItem in ListData)
                {
                    DrawData highlightedDrawDataList = null;
                    // ComboList highlights every item; ComboListItem highlights one item only,
                    // e.g. with m_iHighLightSecondPart at 2 the third item (iPos 2) gets the
                    // highlighted copy and the rest draw as they are.
                    if (AnnotationBase.HighLightPositions.ComboList == sender.m_iHighLightPosition || (iPos == sender.m_iHighLightSecondPart && AnnotationBase.HighLightSecondPartTypes.ComboListItem == sender.m_iHighLightSecondPartType))
                    {
                        if (Highlight.Simple == sender.m_mouseHighlight)
                        {
                            highlightedDrawDataList = m_rd.MakeHighlightedTriangleDrawData(dataListItem, ExtensionsClass.ToColorArray(DefaultColors.SimpleHighlightGradient), seriesOffsetXYZ);
                        }
                        else if (Highlight.Blink == sender.m_mouseHighlight)
                        {
                            highlightedDrawDataList = m_rd.MakeHighlightedTriangleDrawData(dataListItem, m_blinkHighlightColors, seriesOffsetXYZ);
                            m_mouseHighlightCollapsed++;
                        }
                    }

                    if (null != highlightedDrawDataList)
                    {
                        m_rd.DrawWithDrawData(highlightedDrawDataList);
                        // The per-item highlighted copy is released with its own Dispose after
                        // drawing, whereas the list item itself is never disposed or changed here.
                        highlightedDrawDataList.Dispose();
                    }
                    else
                    {
                        m_rd.DrawWithDrawData(dataListItem);
                    }

                    iPos++;
                }

            }
        }

        /// <summary>
        /// Drawing method.
        /// </summary>
        private void DrawWithDrawDataPrimitive3D(AnnotationBase sender, ref DrawData drawData, double seriesOffsetXYZ)
        {
            // Uses the same highlight selection as the combo part, but keyed to Primitive; the ref
            // drawData is only read, never replaced.
            DrawData highlightedDrawData = null;
            if (AnnotationBase.HighLightPositions.Primitive == sender.m_iHighLightPosition || AnnotationBase.HighLightSecondPartTypes.Primitive == sender.m_iHighLightSecondPartType)
            {
                if (Highlight.Simple == sender.m_mouseHighlight)
                {
                    highlightedDrawData = m_rd.MakeHighlightedTriangleDrawData(drawData, ExtensionsClass.ToColorArray(DefaultColors.SimpleHighlightGradient), seriesOffsetXYZ);
                }
                else if (Highlight.Blink == sender.m_mouseHighlight)
                {
                    highlightedDrawData = m_rd.MakeHighlightedTriangleDrawData(drawData, m_blinkHighlightColors, seriesOffsetXYZ);
                    // As with the combo helper, every blinking draw adds one to
                    // m_mouseHighlightCollapsed.
                    m_mouseHighlightCollapsed++;
                }
            }

            if (null != highlightedDrawData)
            {
                m_rd.DrawWithDrawData(highlightedDrawData);
                DrawData.Dispose(highlightedDrawData);
            }
            else
            {
                m_rd.DrawWithDrawData(drawData);
            }
        }

        /// <summary>
        /// Drawing method.
        /// </summary>
        private void DrawWithDrawDataPrimitiveTextureCoord3D(AnnotationBase sender, ref DrawData drawData, double seriesOffsetXYZ)
        {
            // Matches the Primitive helper except that the trigger is the TexturedPrimitive
            // position or second-part type; the highlighted copy is still built by
            // MakeHighlightedTriangleDrawData.
            DrawData highlightedDrawData = null;
            if (AnnotationBase.HighLightPositions.TexturedPrimitive == sender.m_iHighLightPosition || AnnotationBase.HighLightSecondPartTypes.TexturedPrimitive == sender.m_iHighLightSecondPartType)
            {
                if (Highlight.Simple == sender.m_mouseHighlight)
                {
                    highlightedDrawData = m_rd.MakeHighlightedTriangleDrawData(drawData, ExtensionsClass.ToColorArray(DefaultColors.SimpleHighlightGradient), seriesOffsetXYZ);
                }
                else if (Highlight.Blink == sender.m_mouseHighlight)
                {
                    highlightedDrawData = m_rd.MakeHighlightedTriangleDrawData(drawData, m_blinkHighlightColors, seriesOffsetXYZ);
                    m_mouseHighlightCollapsed++;
                }
            }

            if (null != highlightedDrawData)
            {
                m_rd.DrawWithDrawData(highlightedDrawData);
                DrawData.Dispose(highlightedDrawData);
            }
            else
            {
                m_rd.DrawWithDrawData(drawData);
            }
        }
        #endregion

        #region SaveToFile method implementations
        /// <summary>
        /// Save image to file.
        /// Supported formats are bmp, jpg, png, tiff, emf, wmf and svg.
        /// The default behaviour is to adhere to screen dpi scaling, so Width and Height parameters might be altered.
        /// </summary>
        /// <param name="fileName">Filename.</param>
        /// <param name="width">Width in pixels.</param>
        /// <param name="height">Height in pixels.</param>
        /// <param name="AllowScreenCoordinateChanges">Allow adherence to screen dpi setting (eg 175%).</param>
        public bool SaveToFile(string fileName, int width, int height, bool AllowScreenCoordinateChanges = true)
        {
            // The null is cast to BitmapAntialiasOptions so the call binds to the overload that
            // takes antialias options plus a size, not back to this one.
            return this.SaveToFile(fileName, (BitmapAntialiasOptions)null, width, height, AllowScreenCoordinateChanges);
        }

        /// <summary>
        /// Save image to file.
        /// Supported formats are bmp, jpg, png, tiff, emf, wmf and svg.
        /// </summary>
        /// <param name="fileName">Filename.</param>
        public bool SaveToFile(string fileName)
        {
            // Forwards with no antialias options; the two-argument overload does the format
            // detection and writing.
            return this.SaveToFile(fileName, (BitmapAntialiasOptions)null);
        }
        #endregion

        #region SaveToFile internal helper methods & fields
        internal void CleanupAfterFileSave(int width, int height, Padding padding, ChartUpdateTypes oldUpdateType, bool oldSyncSaveTimerEnabled)
        {
            // Undoes the state set up by GetSaveFileSettings, so it expects the original size,
            // padding, update type and timer flag captured before the resize. Clearing
            // m_SaveFileQueued drops any save that was deferred because the first frame was not
            // ready.
            m_SaveFileQueued = null;
            m_bRenderFramebufferEnabled = true;

            // Priority is moved to idle and then back to normal, ending in the normal state
            // whatever priority the save ran at.
            OnIdlePriority();

            OnNormalPriority();

            // Restores the update type.
            RestoreUpdateType(oldUpdateType);

            // Restore original margins.
            switch (m_chartType)
            {
                // Besides margins, XY views put back each axis title distance saved in
                // m_iSavedDistanceFromAxis by GetSaveFileSettings; the other views only restore
                // margins.
                case ActiveView.ViewXY:
                    m_viewXY.Margins = padding;
                    if (null != m_viewXY.m_listYAxes)
                    {
                        foreach (AxisY item in m_viewXY.m_listYAxes)
                        {
                            item.m_title.m_iDistanceFromAxis = item.m_title.m_iSavedDistanceFromAxis;
                        }
                    }
                    if (null != m_viewXY.m_listXAxes)
                    {
                        foreach (AxisX item in m_viewXY.m_listXAxes)
                        {
                            item.m_title.m_iDistanceFromAxis = item.m_title.m_iSavedDistanceFromAxis;
                        }
                    }
                    break;
                case ActiveView.View3D:
                    m_view3D.Margins = padding;
                    break;
                case ActiveView.ViewPie3D:
                    m_viewPie3D.Margins = padding;
                    break;
                case ActiveView.ViewPolar:
                    m_viewPolar.Margins = padding;
                    break;
                case ActiveView.ViewSmith:
                    m_viewSmith.Margins = padding;
                    break;
                default:
                    // Any other view type stops in an attached debugger and otherwise leaves
                    // margins as they are.
                    Debugger.Break();
                    break;
            }

            // Save mode is cleared before the render target is returned to its original size, so
            // the following resize runs as an ordinary one.
            m_bSaveMode = false;

            // Restores original size.
            m_rd.EndRenderingForSave(width, height);
            // E.g. after saving at 1600x1200 from an 800x600 chart, width and height here are 800
            // and 600, so the surface and layout return to the on-screen size.
            UpdateRenderSize(width, height, true);

            SetRedrawEnabled(true);

            // Restart sync saving timer.
            if (oldSyncSaveTimerEnabled && null != m_tmrSyncSave)
            {
                // The sync-save timer restarts only if GetSaveFileSettings found it running and
                // stopped it.
                m_tmrSyncSave.Start();
            }
        }

        /// <summary>
        /// Limit refresh rate from unlimited.
        /// </summary>
        /// <param name="minFrameTimeInMilliseconds">Minimum frame time in milliseconds.</param>
        private void LimitRefreshRate(long minFrameTimeInMilliseconds)
        {
            // The first call only creates and starts the stopwatch, so it never waits;
            // RestoreUpdateType restarts the stopwatch, which makes later calls measure from the
            // last restore.
            if ((null == m_frameTimeWatch))
            {
                m_frameTimeWatch = new Stopwatch();
                m_frameTimeWatch.Start();
            }
            else
            {
                // E.g. a 33 ms minimum with 20 ms elapsed gives 13 ms, spent sleeping while
                // Windows messages keep being pumped; if 33 ms or more has passed, waitTime is
                // zero or negative and nothing waits.
                long waitTime = minFrameTimeInMilliseconds - m_frameTimeWatch.ElapsedMilliseconds;
                if (0 < waitTime)
                {
                    ChartTools.SleepAndDoMessageLoop((int)waitTime);
                }
            }
        }

        private Padding GetSaveFileSettings(int xWidth, int xHeight, int oldWidth, int oldHeight, bool AllowScreenCoordinateChanges, string fileName, TargetImageFormat targetFormat, out bool bSaveFileSettings, out ChartUpdateTypes oldUpdateType, out bool oldSyncSaveTimerEnabled)
        {
            // Resets the vector-save flags and file target left by a previous save before deciding
            // them for this one; raster formats leave them cleared.
            m_bVectorFormatSave = false;
            m_bTriggerGDIRender = false;

            m_SaveFile = null;
            m_eSaveFileFormat = SaveFileFormat.None;

            // Svg, Emf and Wmf each mark a vector save with GDI rendering and record the target in
            // m_SaveFile; a null or empty file name, as passed by the stream overload, gets a new
            // temporary file from Path.GetTempFileName.
            if (TargetImageFormat.Svg == targetFormat)
            {
                m_bVectorFormatSave = true;
                m_bTriggerGDIRender = true;
                m_SaveFile = fileName;
                if (string.IsNullOrEmpty(fileName))
                {
                    string fileNameTemp = Path.GetTempFileName();
                    m_SaveFile = fileNameTemp;
                }
                m_eSaveFileFormat = SaveFileFormat.Svg;
            }
            else if (TargetImageFormat.Emf == targetFormat)
            {
                m_bVectorFormatSave = true;
                m_bTriggerGDIRender = true;
                m_SaveFile = fileName;
                if (string.IsNullOrEmpty(fileName))
                {
                    string fileNameTemp = Path.GetTempFileName();
                    m_SaveFile = fileNameTemp;
                }
                m_eSaveFileFormat = SaveFileFormat.Emf;
            }
            else if (TargetImageFormat.Wmf == targetFormat)
            {
                m_bVectorFormatSave = true;
                m_bTriggerGDIRender = true;
                m_SaveFile = fileName;
                if (string.IsNullOrEmpty(fileName))
                {
                    string fileNameTemp = Path.GetTempFileName();
                    m_SaveFile = fileNameTemp;
                }
                m_eSaveFileFormat = SaveFileFormat.Wmf;
            }
            // The out flag tells the caller whether this is a vector save, which decides how the
            // finished frame is handled.
            bSaveFileSettings = m_bVectorFormatSave;

            // Records the caller's update type and forces synchronous updates, possibly after
            // waiting out the current minimum frame time.
            GetUpdateTypes(out oldUpdateType);

            // The flag stays false unless the sync-save timer is running now; the caller's initial
            // value is replaced by this out parameter.
            oldSyncSaveTimerEnabled = false;
            m_bProcessResizingEvents = false;
            m_bWaitingForFrame = false;

            m_bSaveMode = true;
            if (ChartTools.IsTimerRunning(m_tmrSyncSave))
            {
                oldSyncSaveTimerEnabled = true;
                m_tmrSyncSave.Stop();
            }

            // Allocate new frame waithandle.
            if ((null == m_FrameEvent))
            {
                m_FrameEvent = new ManualResetEvent(false);
            }
            // The frame event is reset every time, so a wait afterwards blocks until an
            // OnRenderPriority callback sets it for this save.
            m_FrameEvent.Reset();

            // Scaling factors.
            m_szSavedSizeScalingFactors = AllowScreenCoordinateChanges ? new PointFloat((float)xWidth / (float)oldWidth, (float)xHeight / (float)oldHeight) : new PointFloat(1, 1);

            // Store original padding.
            Padding oldPadding = new Padding();
            // Only the five known view types are picked up; for any other the returned padding
            // stays an empty Padding.
            ViewBase view = null;
            switch (m_chartType)
            {
                case ActiveView.ViewXY:
                    view = m_viewXY;
                    break;
                case ActiveView.ViewPolar:
                    view = m_viewPolar;
                    break;
                case ActiveView.ViewSmith:
                    view = m_viewSmith;
                    break;
                case ActiveView.View3D:
                    view = m_view3D;
                    break;
                case ActiveView.ViewPie3D:
                    view = m_viewPie3D;
                    break;
            }
            if (null != view)
            {
                oldPadding = view.Margins;

                // The margins are read and assigned back to themselves with the changing-margins
                // counter raised; callers raise it once more, so it is nested, and each increment
                // is paired with a decrement.
                ++m_bChangingChartMargins;
                view.Margins = oldPadding;
                --m_bChangingChartMargins;
            }

            // Store axis title distances.
            if (ActiveView.ViewXY == m_chartType)
            {
                // Title distances are copied into m_iSavedDistanceFromAxis so CleanupAfterFileSave
                // can put them back; a null axis list is walked as an empty array.
                foreach (AxisY item in m_viewXY.m_listYAxes ?? Array.Empty<AxisY>())
                {
                    item.m_title.m_iSavedDistanceFromAxis = item.m_title.m_iDistanceFromAxis;
                }
                foreach (AxisX item in m_viewXY.m_listXAxes ?? Array.Empty<AxisX>())
                {
                    item.m_title.m_iSavedDistanceFromAxis = item.m_title.m_iDistanceFromAxis;
                }
            }

            // Save-file mode is set last, after all state is stored, together with idle priority
            // and framebuffer rendering turned off until cleanup turns it back on.
            m_bSaveFileMode = true;
            OnIdlePriority();
            SetFramebufferRendering(false);
            return oldPadding;
        }

        private void GetUpdateTypes(out ChartUpdateTypes oldUpdateType)
        {
            // The render loop state and the vsync queue status (0 when there is no queue handle)
            // are read before the update type changes.
            int renderLoopState;
            GetRenderLoopState(out renderLoopState);

            int oldFrameCount = null != m_vsyncActionQueueHandle ? m_vsyncActionQueueHandle.Status : 0;

            // Without render options the stored type defaults to Sync and no minimum frame time
            // applies.
            oldUpdateType = ChartUpdateTypes.Sync;
            long oldMinFrameTimeInMilliseconds = 0;
            if (null != m_renderOptions)
            {
                oldUpdateType = m_renderOptions.UpdateType;
                if (oldUpdateType == ChartUpdateTypes.LimitedFrameRate)
                {
                    oldMinFrameTimeInMilliseconds = m_renderOptions.m_limitedFPS_minFrameTimeMs;
                }

                // If there are pending queued actions, enforce a minimum frame time.
                if (1 == oldFrameCount && 2 == renderLoopState)
                {
                    // E.g. a limited-frame-rate time of 16 ms with
                    // m_minFrameTimeWithPendingActions at 50 becomes 50; a larger stored time is
                    // kept.
                    oldMinFrameTimeInMilliseconds = oldMinFrameTimeInMilliseconds < m_minFrameTimeWithPendingActions ? m_minFrameTimeWithPendingActions : oldMinFrameTimeInMilliseconds;
                }
            }

            // A positive minimum makes the save wait until that much time has passed since the
            // stopwatch last started, so forcing Sync does not cut the current frame interval
            // short.
            if (0 < oldMinFrameTimeInMilliseconds)
            {
                LimitRefreshRate(oldMinFrameTimeInMilliseconds);
            }

            // Suppress frame rate limiting.
            m_renderOptions.UpdateType = ChartUpdateTypes.Sync;
        }

        private void OnRenderPriority()
        {
            // Runs once when the resized frame is rendered: it unsubscribes itself from
            // m_RenderEvent, releases the rendering lock if held, records whether the target file
            // now exists and signals m_FrameEvent for the waiting save.
            m_bSaveFileMode = false;
            m_bTriggerGDIRender = false;
            m_RenderEvent -= this.OnRenderPriority;
            if (m_syncObjLockRendering.IsHeld)
            {
                m_syncObjLockRendering.Exit();
            }
            // The deferred flag is raised around the existence check, as OnRenderPriority2 does
            // around its save.
            m_bDeferredSaveInProgress = true;
            m_bOperationSuccess = File.Exists(m_RenderFileName);
            m_bDeferredSaveInProgress = false;

            m_FrameEvent.Set();
        }

        private void OnRenderPriority2()
        {
            // The stream counterpart of OnRenderPriority: it writes the resized frame to
            // m_SaveFileStream with the stored format and antialias options through the same-size
            // SaveToStream.
            m_bSaveFileMode = false;
            m_RenderEvent -= this.OnRenderPriority2;
            if (m_syncObjLockRendering.IsHeld)
            {
                m_syncObjLockRendering.Exit();
            }

            // With the deferred flag raised, an SVG save here skips the confirmation dialog in
            // ValidateUnLimitedLRSetting.
            m_bDeferredSaveInProgress = true;
            m_bOperationSuccess = SaveToStream(m_SaveFileStream, m_RenderFileFormat, m_RenderFileBitmapAntialiasOptions);
            m_bDeferredSaveInProgress = false;
            
            // Setting the event releases the WaitOne in the resized SaveToStream, which then reads
            // m_bOperationSuccess.
            m_FrameEvent.Set();
        }

        private void OnRenderPriority3()
        {
            // The clipboard counterpart: it copies the frame in m_clipboardImageFormat with the
            // stored antialias options and signals m_FrameEvent; no deferred flag is raised here.
            m_bSaveFileMode = false;
            m_RenderEvent -= this.OnRenderPriority3;
            if (m_syncObjLockRendering.IsHeld)
            {
                m_syncObjLockRendering.Exit();
            }
            m_bOperationSuccess = CopyToClipboard(m_clipboardImageFormat, m_RenderFileBitmapAntialiasOptions);

            m_FrameEvent.Set();
        }

        private TargetImageFormat GetFileTypeFromFileName(string fileName)
        {
            // The extension is compared in lowercase, so "Chart.PNG" gives Png; .tif and .tiff
            // both give Tif, while .jpeg, a missing extension or any other value reaches the
            // throw.
            string extension = Path.GetExtension(fileName);
            extension = extension.ToLower();
            if (extension == ".bmp")
            {
                return TargetImageFormat.Bmp;
            }
            else if (extension == ".gif")
            {
                return TargetImageFormat.Gif;
            }
            else if (extension == ".jpg")
            {
                return TargetImageFormat.Jpg;
            }
            else if (extension == ".png")
            {
                return TargetImageFormat.Png;
            }
            else if (extension == ".tif" || extension == ".tiff")
            {
                return TargetImageFormat.Tif;
            }
            else if (extension == ".emf")
            {
                return TargetImageFormat.Emf;
            }
            else if (extension == ".svg")
            {
                return TargetImageFormat.Svg;
            }
            else if (extension == ".wmf")
            {
                return TargetImageFormat.Wmf;
            }
            
            // SaveToFile(fileName, options) catches this and reports it; the resized SaveToFile
            // calls this method without a catch, so there the exception reaches the caller.
            throw new Exception("File format fetching failed - incorect file name");
        }

        #region SaveToFile
        /// <summary>
        /// Save image to file.
        /// Supported formats are bmp, jpg, png, tiff, emf, wmf and svg.
        /// </summary>
        /// <param name="fileName">Filename.</param>
        /// <param name="antialiasOptions">Antialiasing options for output image.</param>
        /// <param name="width">Width in pixels.</param>
        /// <param name="height">Height in pixels.</param>
        /// <param name="AllowScreenCoordinateChanges">Allow adherence to screen dpi setting (eg 175%).</param>
        public bool SaveToFile(string fileName, BitmapAntialiasOptions antialiasOptions, int width, int height, bool AllowScreenCoordinateChanges = true)
        {
            // Validate parameters
            if (string.IsNullOrEmpty(fileName))
            {
                // Checks run in this order: file name, positive size, then license; each failure
                // returns false with no chart state changed.
                return false;
            }
            if (width <= 0 || height <= 0)
            {
                return false;
            }

            // Check license.
            if (!CheckLicense())
            {
                return false;
            }

            // Check if size not changed when saving.
            int width_old = m_iWidth;
            int height_old = m_iHeight;
            if (width_old == width && height_old == height)
            {
                // At the current size no resize is needed, so the plain save runs directly.
                return SaveToFile(fileName, antialiasOptions);
            }

            // Validate image format.
            TargetImageFormat format = GetFileTypeFromFileName(fileName);
            // For SVG this may show the confirmation dialog; Cancel aborts before any chart state
            // is changed.
            if (!ValidateUnLimitedLRSetting(format))
            {
                return false;
            }

            // Prepare chart for saving.
            bool bSaveFileSettings = false;
            // The counter stays raised while GetSaveFileSettings stores and reassigns margins.
            ++m_bChangingChartMargins;
            ChartUpdateTypes oldRenderOptionUpdateType = ChartUpdateTypes.Sync;
            // This initial value is overwritten by the out parameter of GetSaveFileSettings.
            bool oldSyncSaveTimerEnabled = m_bProcessResizingEvents;
            Padding oldPadding = GetSaveFileSettings(width, height, width_old, height_old, AllowScreenCoordinateChanges, fileName, format, out bSaveFileSettings, out oldRenderOptionUpdateType, out oldSyncSaveTimerEnabled);
            --m_bChangingChartMargins;

            // Save file.
            m_bOperationSuccess = false;
            m_RenderFileName = fileName;
            m_RenderFileBitmapAntialiasOptions = antialiasOptions;

            Map.RenderingOptimization oldDrawOptimization = m_viewXY.m_map.m_drawOptimization;
            // Map draw optimization is turned off during the save and put back when the save
            // finishes here; the queued path keeps the old value in the callback data.
            m_viewXY.m_map.m_drawOptimization = Map.RenderingOptimization.None;

            // OnRenderPriority is subscribed before the resize so that the first frame at the new
            // size triggers it.
            m_RenderEvent += OnRenderPriority;
            m_rd.PrepareRenderTargetSurfaceForSave(width, height);
            UpdateRenderSize(width, height, true);
            // The wait is 1 ms. If the frame already arrived, the save finishes now; otherwise its
            // state is queued and false is returned.
            if (m_FrameEvent.WaitOne(1))
            {
                if (!bSaveFileSettings)
                {
                    // For raster formats the file is written by the plain save after the resize.
                    m_bOperationSuccess = SaveToFile(fileName, antialiasOptions);
                }
                else
                {
                    if (SaveFileFormat.Emf == m_eSaveFileFormat)
                    {
                        // For vector formats only EMF needs further work here: its header bounds
                        // are rewritten in the target file.
                        this.EMF2GID(fileName);
                    }
                }

                m_viewXY.m_map.m_drawOptimization = oldDrawOptimization;

                // Restore Viewport and most other settings.
                CleanupAfterFileSave(width_old, height_old, oldPadding, oldRenderOptionUpdateType, oldSyncSaveTimerEnabled);

                // Done, return.
                return m_bOperationSuccess && File.Exists(fileName);
            }
            else
            {
                // The queued data keeps everything CleanupAfterFileSave needs plus the target and
                // options, so the save can be finished and the chart restored after this method
                // has returned false.
                m_SaveFileQueued = new CallbackData
                {
                    OldDrawOptimization = oldDrawOptimization,
                    OldWidth = width_old,
                    OldHeight = height_old,
                    OldPadding = oldPadding,
                    OldUpdateType = oldRenderOptionUpdateType,
                    OldSyncSaveTimerEnabled = oldSyncSaveTimerEnabled,
                    ToFile = true,
                    SaveFileSettings = bSaveFileSettings,
                    FileName = fileName,
                    AntialiasOptions = antialiasOptions,
                };
                return false;
            }
        }

        /// <summary>
        /// Save image to file.
        /// Supported formats are bmp, jpg, png, tiff, emf, wmf and svg.
        /// </summary>
        /// <param name="fileName">Filename.</param>
        /// <param name="antialiasOptions">Antialiasing options for output image.</param>
        public bool SaveToFile(string fileName, BitmapAntialiasOptions antialiasOptions)
        {
            // License and name are checked first; the update type is forced to Sync before the
            // format is known, so each later exit restores it.
            if (!CheckLicense())
            {
                return false;
            }
            if (string.IsNullOrEmpty(fileName))
            {
                return false;
            }

            // Suppress frame rate limiting.
            ChartUpdateTypes updateType;
            GetUpdateTypes(out updateType);

            TargetImageFormat format = TargetImageFormat.Bmp;
            try
            {
                // An unknown extension throws; the catch restores the update type and reports a
                // warning instead of propagating.
                format = GetFileTypeFromFileName(fileName);
            }
            catch (Exception ex)
            {
                RestoreUpdateType(updateType);
                CreateError(MessageSeverity.Warning, MessageType.SaveToFileFailed, this, "Save to file operation failed. Unsupported file format.", ex.StackTrace, true, ex);
                return false;
            }

            // Vector formats are supported only in ViewXY, ViewSmith and ViewPolar.
            bool isVectorFormat = TargetImageFormat.Emf == format || TargetImageFormat.Wmf == format || TargetImageFormat.Svg == format;
            // Vector output is refused for 3D and pie views with a recoverable error.
            if (ActiveView.ViewXY != m_chartType && ActiveView.ViewSmith != m_chartType && ActiveView.ViewPolar != m_chartType && isVectorFormat)
            {
                RestoreUpdateType(updateType);
                InvalidVectorRenderingViewDimension();
                return false;
            }

            try
            {
                if (null != m_rd)
                {
                    // Engine re-create if rendering device reset.
                    if (!m_rd.IsValidDevice())
                    {
                        // A lost device is handled by rebuilding the engine once; if the device is
                        // still invalid afterwards the save stops with a warning.
                        m_reinitializeEngine = true;
                        Initialize();
                        CreateError(MessageSeverity.Debug, MessageType.EngineReinitialization, this, "Succesfully restored engine from 3D device reset.", new StackTrace().ToString(), false, null);
                        if (!m_rd.IsValidDevice())
                        {
                            CreateError(MessageSeverity.Warning, MessageType.CantCompleteOperation, this, "Save to file operation failed. 3D Device reset prevented it.", new StackTrace().ToString(), false, null);
                            return false;
                        }
                    }

                    if (TargetImageFormat.Bmp == format || TargetImageFormat.Png == format || TargetImageFormat.Jpg == format)
                    {
                        // Bmp, Png and Jpg are written by SaveBitmapToFile; Tif and Gif go through
                        // SaveToStream on a newly created file, which replaces any existing file.
                        return SaveBitmapToFile(fileName, antialiasOptions);
                    }
                    if (TargetImageFormat.Tif == format || TargetImageFormat.Gif == format)
                    {
                        bool success = false;
                        using (Stream fileStream = File.Create(fileName))
                        {
                            if (null == fileStream)
                            {
                                return false;
                            }
                            // The nested SaveToStream also forces and restores the update type,
                            // but it restores Sync; the caller's original is restored by this
                            // method's finally block.
                            success = SaveToStream(fileStream, format, antialiasOptions);
                        }
                        return success;
                    }
                    if (TargetImageFormat.Emf == format)
                    {
                        // Any existing file is deleted before the synchronous vector save writes
                        // it again, and EMF then has its header bounds rewritten; each vector
                        // branch returns true once SynchronousSaveToFile returns.
                        ChartTools.DeleteFile(fileName);
                        this.SynchronousSaveToFile(SaveFileFormat.Emf, fileName);
                        this.EMF2GID(fileName);
                        return true;
                    }
                    if (TargetImageFormat.Wmf == format)
                    {
                        ChartTools.DeleteFile(fileName);
                        this.SynchronousSaveToFile(SaveFileFormat.Wmf, fileName);
                        return true;
                    }
                    if (TargetImageFormat.Svg == format)
                    {
                        // The SVG dialog is skipped while a deferred save runs, so a resized save
                        // asks only once.
                        if (!m_bDeferredSaveInProgress && !ValidateUnLimitedLRSetting(TargetImageFormat.Svg))
                        {
                            return false;
                        }
                        ChartTools.DeleteFile(fileName);
                        this.SynchronousSaveToFile(SaveFileFormat.Svg, fileName);
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                CreateError(MessageSeverity.Warning, MessageType.SaveToFileFailed, this, "Save to file operation failed.", ex.StackTrace, true, ex);
            }
            finally
            {
                // The finally block restores the caller's update type on every exit from the try,
                // including the early returns.
                RestoreUpdateType(updateType);
            }
            return false;
        }
        #endregion

        #region Implementation for vector formats
        private void InvalidVectorRenderingViewDimension()
        {
            // Raised whenever a vector format is asked for outside the XY, Smith and Polar views.
            this.CreateError(MessageSeverity.RecoverableError, MessageType.InvalidSaveFileFormat, this, "SVG file format is not supported in composition with maps (specifically map shapes, map tiles, wms).", "", true, null);
        }
        #endregion

        #region Implementation for EMF
        private bool ConvertEmf2Gid(string fileName)
        {
            // Patches the EMF header, loads the file as a Metafile and passes it with the
            // control's window handle to NativeMethods.EmbedMetafile, then disposes it and deletes
            // the file. Returns false, keeping the file, when the loaded image is not a Metafile.
            EMF2GID(fileName);
            Metafile mf = Image.FromFile(fileName) as Metafile;
            if (null == mf)
            {
                return false;
            }
            NativeMethods.EmbedMetafile(this.Handle, mf);
            mf.Dispose();
            mf = null;
            ChartTools.DeleteFile(fileName);
            return true;
        }

        private void EmfDpiHack(ref byte[] buf)
        {
            // The buffer is an EMF file whose header is the standard ENHMETAHEADER; rclBounds and
            // rclFrame occupy bytes 8 to 39, so shorter buffers are left unchanged.
            if (buf.Length < 40)
            {
                return;
            }

            // p starts at rclBounds and advances through rclBounds and then rclFrame, each value
            // written as four little-endian bytes.
            int p = 8;

            // rclBounds{l,t} - write 0's
            buf[p++] = 0; buf[p++] = 0; buf[p++] = 0; buf[p++] = 0;
            buf[p++] = 0; buf[p++] = 0; buf[p++] = 0; buf[p++] = 0;

            // rclBounds{r,b} - write width, height
            buf[p++] = (byte)(m_iWidth & 0xFF);
            buf[p++] = (byte)((m_iWidth >> 8) & 0xFF);
            buf[p++] = (byte)((m_iWidth >> 16) & 0xFF);
            buf[p++] = (byte)((m_iWidth >> 24) & 0xFF);
            buf[p++] = (byte)(m_iHeight & 0xFF);
            buf[p++] = (byte)((m_iHeight >> 8) & 0xFF);
            buf[p++] = (byte)((m_iHeight >> 16) & 0xFF);
            buf[p++] = (byte)((m_iHeight >> 24) & 0xFF);

            // Reference device size in pixels and millimeters
            float dpiX = ConvertToUInt32(buf, 72);
            float dpiY = ConvertToUInt32(buf, 76);
            float devX = ConvertToUInt32(buf, 80);
            float devY = ConvertToUInt32(buf, 84);

            // Compute extended 0.01mm frame
            int mmX = (int)(m_iWidth * devX / dpiX * 100.0f);
            int mmY = (int)(m_iHeight * devY / dpiY * 100.0f);

            // rclFrame{l,t} - zero out
            buf[p++] = 0; buf[p++] = 0; buf[p++] = 0; buf[p++] = 0;
            buf[p++] = 0; buf[p++] = 0; buf[p++] = 0; buf[p++] = 0;

            // rclFrame{r,b} - write frame dimensions in 0.01mm units
            buf[p++] = (byte)(mmX & 0xFF);
            buf[p++] = (byte)((mmX >> 8) & 0xFF);
            buf[p++] = (byte)((mmX >> 16) & 0xFF);
            buf[p++] = (byte)((mmX >> 24) & 0xFF);

            buf[p++] = (byte)(mmY & 0xFF);
            buf[p++] = (byte)((mmY >> 8) & 0xFF);
            buf[p++] = (byte)((mmY >> 16) & 0xFF);
            buf[p++] = (byte)((mmY >> 24) & 0xFF);
        }

        private void EMF2GID(string fileName)
        {
            // Any exception while reading, patching or writing is caught and ignored, leaving the
            // file as the save wrote it.
            try
            {
                // Reads the whole file into memory, patches the header with EmfDpiHack and writes
                // the same number of bytes back over the start of the file.
                long fileSize = 0;
                byte[] buf = null;
                using (FileStream fs = File.OpenRead(fileName))
                {
                    fileSize = fs.Length;
                    buf = new byte[fs.Length];
                    fs.Read(buf, 0, (int)fileSize);
                }
                EmfDpiHack(ref buf);
                // File.OpenWrite does not truncate, but the buffer has the file's own length, so
                // the file keeps its size with only the header changed.
                using (FileStream fs = File.OpenWrite(fileName))
                {
                    fs.Write(buf, 0, (int)fileSize);
                }
            }
            catch (Exception)
            {
            }
        }

        private int ConvertToUInt32(byte[] buf, int offs)
        {
            // Assembles a little-endian 32-bit value from four bytes, e.g. 0x80, 0x07, 0, 0 gives
            // 1920; a top byte of 0x80 or more yields a negative int.
            return buf[offs] + (buf[offs + 1] << 8) + (buf[offs + 2] << 16) + (buf[offs + 3] << 24);
        }
        #endregion

        #endregion

        #region SaveToStream

        private void RestoreUpdateType(ChartUpdateTypes updateType)
        {
            // Puts back the update type saved by GetUpdateTypes; restarting the stopwatch makes
            // the next LimitRefreshRate measure from this point.
            if (null != m_renderOptions)
            {
                m_renderOptions.UpdateType = updateType;
            }
            if ((null != m_frameTimeWatch))
            {
                m_frameTimeWatch.Restart();
            }
        }
        /// <summary>
        /// Save image to stream.
        /// </summary>
        public bool SaveToStream(Stream stream)
        {
            // Defaults to BMP with no antialiasing.
            return SaveToStream(stream, TargetImageFormat.Bmp, null);
        }

        /// <summary>
        /// Save image to stream.
        /// </summary>
        public bool SaveToStream(Stream stream, TargetImageFormat format)
        {
            // Uses the given format without antialiasing.
            return SaveToStream(stream, format, null);
        }

        /// <summary>
        /// Save image to stream.
        /// </summary>
        public bool SaveToStream(Stream stream, TargetImageFormat format, BitmapAntialiasOptions antialiasOptions)
        {
            // Writes the current frame at the current size. A missing license or a null stream
            // returns false before the update type is touched.
            if (!CheckLicense() || null == stream)
            {
                return false;
            }

            // Suppress frame rate limiting.
            ChartUpdateTypes updateType;
            // Forces synchronous updates for the capture, after waiting out any minimum frame
            // time.
            GetUpdateTypes(out updateType);

            if (null != m_rd)
            {
                // Engine re-create if rendering device reset.
                if (!m_rd.IsValidDevice())
                {
                    // Uses the same one-time engine rebuild as SaveToFile.
                    m_reinitializeEngine = true;
                    Initialize();
                    CreateError(MessageSeverity.Debug, MessageType.EngineReinitialization, this, "Succesfully restored engine from 3D device reset.", new StackTrace().ToString(), false, null);
                    if (!m_rd.IsValidDevice())
                    {
                        CreateError(MessageSeverity.Warning, MessageType.CantCompleteOperation, this, "Save to stream operation failed. 3D Device reset prevented it.", new StackTrace().ToString(), false, null);
                        return false;
                    }
                }

                switch (format)
                {
                    case TargetImageFormat.Bmp:
                    case TargetImageFormat.Gif:
                    case TargetImageFormat.Jpg:
                    case TargetImageFormat.Png:
                    case TargetImageFormat.Tif:
                        {
                            // Capture to bitmap and save to stream.
                            System.Drawing.Bitmap tempBitmap = null;
                            IBitmapData capturedBitmapData = null;

                            Arction.RenderingDefinitions.BitmapAntialiasOptions temp = null;
                            if (null != antialiasOptions)
                            {
                                // The options are copied field by field into the rendering
                                // engine's own options type; with null options the capture
                                // receives null.
                                temp = new Arction.RenderingDefinitions.BitmapAntialiasOptions
                                {
                                    ActualPixelWeight = antialiasOptions.ActualPixelWeight,
                                    BlurRadius = antialiasOptions.BlurRadius,
                                    ResolutionDivider = antialiasOptions.ResolutionDivider
                                };
                            }
                            // A null capture result skips to the restore and returns false.
                            capturedBitmapData = m_rd.CaptureToBitmap(temp);
                            if (null != capturedBitmapData)
                            {
                                tempBitmap = BitmapDataWinForms.GetImage(capturedBitmapData);
                                if (tempBitmap != null)
                                {
                                    // Bitmap wraps the engine data, copy it to a new bitmap.
                                    Bitmap bitmap = new Bitmap(tempBitmap);
                                    // The engine-backed wrapper is disposed right after the copy;
                                    // only the copy is encoded.
                                    tempBitmap.Dispose();

                                    try
                                    {
                                        // Bmp is the fallback, so TargetImageFormat.Bmp needs no
                                        // branch of its own.
                                        ImageFormat imageFormat = ImageFormat.Bmp;
                                        if (format == TargetImageFormat.Gif)
                                        {
                                            imageFormat = ImageFormat.Gif;
                                        }
                                        else if (format == TargetImageFormat.Jpg)
                                        {
                                            imageFormat = ImageFormat.Jpeg;
                                        }
                                        else if (format == TargetImageFormat.Png)
                                        {
                                            imageFormat = ImageFormat.Png;
                                        }
                                        else if (format == TargetImageFormat.Tif)
                                        {
                                            imageFormat = ImageFormat.Tiff;
                                        }

                                        // The stream is rewound and truncated, so earlier content
                                        // is replaced; a stream that cannot seek or be resized
                                        // throws here, and the catch turns that into false.
                                        stream.Position = 0;
                                        stream.SetLength(0);
                                        bitmap.Save(stream, imageFormat);

                                        // Done.
                                        bitmap.Dispose();
                                        return true;
                                    }
                                    catch (Exception)
                                    {
                                        if (null != bitmap)
                                        {
                                            bitmap.Dispose();
                                        }
                                        return false;
                                    }
                                    finally
                                    {
                                        // The update type is restored whether encoding succeeds or
                                        // fails.
                                        RestoreUpdateType(updateType);
                                    }
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            RestoreUpdateType(updateType);
                            return false;
                        }
                    case TargetImageFormat.Emf:
                    case TargetImageFormat.Svg:
                    case TargetImageFormat.Wmf:
                        {
                            // Capture to EMF/SVG/WMF and save to stream.
                            if (ActiveView.ViewXY == m_chartType || ActiveView.ViewSmith == m_chartType || ActiveView.ViewPolar == m_chartType)
                            {
                                // Save to file and read from stream and write back to parameter stream.
                                String fileName = Path.GetTempFileName();
                                if (TargetImageFormat.Emf == format)
                                {
                                    this.SynchronousSaveToFile(SaveFileFormat.Emf, fileName);
                                    this.EMF2GID(fileName);
                                }
                                else if (TargetImageFormat.Svg == format)
                                {
                                    // As in SaveToFile, SVG asks for confirmation only when no
                                    // deferred save is running; cancelling returns false.
                                    if (!m_bDeferredSaveInProgress && !ValidateUnLimitedLRSetting(TargetImageFormat.Svg))
                                    {
                                        RestoreUpdateType(updateType);
                                        return false;
                                    }
                                    this.SynchronousSaveToFile(SaveFileFormat.Svg, fileName);
                                }
                                else if (TargetImageFormat.Wmf == format)
                                {
                                    this.SynchronousSaveToFile(SaveFileFormat.Wmf, fileName);
                                }
                                // The whole temporary file is read into one buffer, and the
                                // stream's length is set to the file's length before the bytes are
                                // written.
                                FileStream file = File.OpenRead(fileName);
                                if (null != file)
                                {
                                    long fileSize = file.Length;
                                    byte[] buffer = new byte[fileSize];
                                    file.Read(buffer, 0, (int)fileSize);
                                    stream.SetLength(fileSize);
                                    stream.Write(buffer, 0, (int)fileSize);
                                    file.Dispose();

                                    ChartTools.DeleteFile(fileName);
                                    RestoreUpdateType(updateType);
                                    return true;
                                }
                            }
                            else
                            {
                                RestoreUpdateType(updateType);
                                InvalidVectorRenderingViewDimension();
                            }
                            RestoreUpdateType(updateType);
                            return false;
                        }
                }
            }
            // Reached when there is no rendering engine or the format matches no case.
            RestoreUpdateType(updateType);
            return false;
        }
        #endregion

        #region SaveToStream
        /// <summary>
        /// Save image to stream.
        /// The default behaviour is to adhere to screen dpi scaling, so Width and Height parameters might be altered.
        /// </summary>
        public bool SaveToStream(Stream stream, int width, int height)
        {
            // Defaults to BMP with no antialiasing at the given size.
            return SaveToStream(stream, TargetImageFormat.Bmp, null, width, height);
        }

        /// <summary>
        /// Save image to stream.
        /// </summary>
        /// <param name="AllowScreenCoordinateChanges">Allow adherence to screen dpi setting (eg 175%).</param>
        public bool SaveToStream(Stream stream, TargetImageFormat format, int width, int height, bool AllowScreenCoordinateChanges = true)
        {
            // Null antialias options keep the call on the explicit-size overload.
            return SaveToStream(stream, format, null, width, height, AllowScreenCoordinateChanges);
        }

        /// <summary>
        /// Save image to stream.
        /// </summary>
        /// <param name="AllowScreenCoordinateChanges">Allow adherence to screen dpi setting (eg 175%).</param>
        public bool SaveToStream(Stream stream, TargetImageFormat format, BitmapAntialiasOptions antialiasOptions, int width, int height, bool AllowScreenCoordinateChanges = true)
        {
            // Write to the stream
            if (null == stream)
            {
                // Checks run as null stream, positive size, format (which may show the SVG
                // dialog), then license.
                return false;
            }
            // Validate parameters
            if (width <= 0 || height <= 0)
            {
                return false;
            }
            // format
            if (!ValidateUnLimitedLRSetting(format))
            {
                return false;
            }
            if (!CheckLicense())
            {
                return false;
            }

            int width_old = m_iWidth;
            int height_old = m_iHeight;

            // If size not changed when saving.
            if (width_old == width && height_old == height)
            {
                // At the current size the plain stream save is used.
                return SaveToStream(stream, format, antialiasOptions);
            }

            // Prepare chart for saving.
            bool bSaveFileSettings = false;
            ++m_bChangingChartMargins;
            ChartUpdateTypes oldRenderOptionUpdateType = ChartUpdateTypes.Sync;
            // The caller's current update type is captured before GetSaveFileSettings forces Sync,
            // and it is what CleanupAfterFileSave restores at the end.
            ChartUpdateTypes updateType = m_renderOptions.UpdateType;
            bool oldSyncSaveTimerEnabled = m_bProcessResizingEvents;
            // A null file name makes vector formats target a temporary file in m_SaveFile.
            Padding oldPadding = GetSaveFileSettings(width, height, width_old, height_old, AllowScreenCoordinateChanges, null, format, out bSaveFileSettings, out oldRenderOptionUpdateType, out oldSyncSaveTimerEnabled);
            --m_bChangingChartMargins;

            // Save stream.
            m_bOperationSuccess = false;
            // The stream, format and options are stored in fields because OnRenderPriority2 does
            // the writing when m_RenderEvent fires.
            m_SaveFileStream = stream;
            m_RenderFileFormat = format;
            m_RenderFileBitmapAntialiasOptions = antialiasOptions;
            
            if (null != m_renderOptions)
            {
                // The update type saved by GetSaveFileSettings is put back before the resize, so
                // the resized frame renders with the caller's setting rather than the forced Sync.
                m_renderOptions.UpdateType = oldRenderOptionUpdateType;
            }

            Map.RenderingOptimization oldDrawOptimization = m_viewXY.m_map.m_drawOptimization;
            // Map draw optimization is off only for the duration of the save.
            m_viewXY.m_map.m_drawOptimization = Map.RenderingOptimization.None;

            m_RenderEvent += OnRenderPriority2;
            // The surface preparation and resize happen under m_syncObjLockRendering2.
            lock (m_syncObjLockRendering2)
            {
                m_rd.PrepareRenderTargetSurfaceForSave(width, height);
                UpdateRenderSize(width, height, true);
            }

            // Waits up to 10 seconds for OnRenderPriority2; the wait result is not checked, so
            // cleanup runs either way and the return value is m_bOperationSuccess, still false if
            // the callback did not run in time.
            m_FrameEvent.WaitOne(10000);
            m_viewXY.m_map.m_drawOptimization = oldDrawOptimization;
            CleanupAfterFileSave(width_old, height_old, oldPadding, updateType, oldSyncSaveTimerEnabled);

            // Done, return.
            return m_bOperationSuccess;
        }
        #endregion

        #region GetImageData
        /// <summary>
        /// Get image data.
        /// </summary>
        /// <param name="width">Width</param>
        /// <param name="height">Height</param>
        /// <param name="format">Pixel format</param>
        /// <returns>Image data array.</returns>
        public byte[] CaptureToByteArray(out int width, out int height, out PixelFormat format)
        {
            // Returns the engine's raw pixels with their size and format; without a license or
            // engine it returns null, sizes of -1 and PixelFormat.None.
            if (CheckLicense() && null != m_rd)
            {
                Arction.RenderingDefinitions.PixelFormat fmt;
                byte[] byteArray = m_rd.CaptureToByteArray(out width, out height, out fmt);
                format = fmt;
                return byteArray;
            }
            else
            {
                format = PixelFormat.None;
                width = -1;
                height = -1;
                return null;
            }
        }
        #endregion

        #region Unlimited LR warning
        private bool ValidateUnLimitedLRSetting(TargetImageFormat format)
        {
            // Only SVG saves show the prompt, and only while the warning flag is set and no
            // deferred save runs; every other case returns true without asking.
            if (TargetImageFormat.Svg == format && m_bShowFPSWarningMessageBox && !m_bDeferredSaveInProgress)
            {
                DialogResult mbxr = System.Windows.Forms.MessageBox.Show("The UpdateType is not set to LightningChart.ChartUpdateTypes.LimitedFrameRate. SVG rendering might take excessive time. Do you want to proceed?", "Warning", MessageBoxButtons.YesNoCancel);
                // Yes proceeds with m_svgResult false, No proceeds with it true, and Cancel or
                // closing the box sets it false and aborts the save by returning false.
                if (DialogResult.Yes == mbxr)
                {
                    m_svgResult = false;
                }
                else if (DialogResult.No == mbxr)
                {
                    m_svgResult = true;
                }
                else
                {
                    m_svgResult = false;
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region CopyToClipboard
        /// <summary>
        /// Copy image to clipboard as EMF.
        /// </summary>
        public void CopyToClipboardAsEmf()
        {
            // The bool result of the clipboard copy is discarded.
            CopyToClipboard(ClipboardImageFormat.Emf);
        }

        /// <summary>
        /// Copy image to clipboard as bitmap.
        /// </summary>
        public bool CopyToClipboard()
        {
            // Copies as a bitmap at the current size, with no antialiasing.
            return CopyToClipboard(ClipboardImageFormat.Bmp, null);
        }

        /// <summary>
        /// Copy image to clipboard as bitmap.
        /// The default behaviour is to adhere to screen dpi scaling, so Width and Height parameters might be altered.
        /// </summary>
        public bool CopyToClipboard(int width, int height)
        {
            // Always a bitmap; the size overload follows screen scaling by default.
            return CopyToClipboard(ClipboardImageFormat.Bmp, width, height);
        }

        /// <summary>
        /// Copy image to clipboard with different TargetImageFormat.
        /// </summary>
        /// <param name="imageFormat">Used image TargetImageFormat.</param>
        public bool CopyToClipboard(ClipboardImageFormat imageFormat)
        {
            // Forwards with null antialias options.
            return CopyToClipboard(imageFormat, null);
        }

        /// <summary>
        /// Copy image to clipboard with different TargetImageFormat.
        /// The default behaviour is to adhere to screen dpi scaling, so Width and Height parameters might be altered.
        /// </summary>
        /// <param name="imageFormat">Used image TargetImageFormat.</param>
        /// <param name="AllowScreenCoordinateChanges">Allow adherence to screen dpi setting (eg 175%).</param>
        public bool CopyToClipboard(ClipboardImageFormat imageFormat, int width, int height, bool AllowScreenCoordinateChanges = true)
        {
            // The cast selects the overload that takes antialias options and a size.
            return CopyToClipboard(imageFormat, (BitmapAntialiasOptions)null, width, height, AllowScreenCoordinateChanges);
        }
        #endregion
    }
}

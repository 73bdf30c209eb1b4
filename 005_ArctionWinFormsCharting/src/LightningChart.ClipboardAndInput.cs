/*
 * Exports the rendered chart to the clipboard, routes keyboard and mouse input to the active view
 * and the scroll bars, paints and prints the chart, and tears the control down. Copying at the
 * current surface size encodes the chart into a memory stream or an EMF temp file and puts it on
 * the clipboard straight away. Copying at another size changes pixel alignment, reallocates the
 * surface at the target size and briefly waits for a SnapshotRendered signal. If no signal comes,
 * the restore data is kept in m_clipboardRunEndContext. Input overrides check m_bDisposed and the
 * interaction option, convert the WinForms arguments and pass them through
 * DispatchUserInteraction. That method records the mouse position and switches on m_chartType.
 */
namespace Arction.WinForms.Charting
{
    using Arction.Licensing;
    using Arction.RenderingEngine;
    using Arction.RenderingDefinitions;
    using Arction.RenderingDefinitions.HighLevel;
    using Arction.WinForms.Charting;
    using Arction.WinForms.Charting.Annotations;
    using Arction.WinForms.Charting.Axes;
    using Arction.WinForms.Charting.MonitorAlerts;
    using Arction.WinForms.Charting.ObjectModel;
    using Arction.WinForms.Charting.Series;
    using Arction.WinForms.Charting.Theming;
    using Arction.WinForms.Charting.ViewXY.Animations;
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.Versioning;
    using System.Drawing;
    using System.IO;
    using System.Threading;
    using System.Windows.Forms;
    using System.Diagnostics;
    using Arction.WinForms.Charting.Axes.CustomTicks;
    using Arction.WinForms.Charting.Maps;
    using System.Xml.XPath;
    using Arction.WinForms.Charting.ViewXY;
    using Arction.WinForms.Utilities;
    using System.Text.RegularExpressions;
    using Arction.WinForms.Charting.MAP;
    using System.Linq;
    using Arction.RenderingDefinitions.Resources;
    using Arction.WinForms.Charting.ViewXY.Tools;

    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt
    {
        /// <summary>
        /// Copies current chart to clipboard.
        /// In order to access images later, it is recommended to use Clipboard.GetImage() instead of Clipboard.GetData().
        /// </summary>
        /// <param name="format">Image format.</param>
        /// <param name="antialiasOptions">Anti-alias options. If antialiasing is already enacted, then you should use "None" option.</param>
        public bool CopyToClipboard(ClipboardImageFormat format, BitmapAntialiasOptions antialiasOptions)
        {
            // Returns false without touching the clipboard when there is no rendered surface to
            // capture.
            if (!IsRenderingSurfaceReady())
                return false;

            // SaveToStream writes the encoded image into this stream, and Image.FromStream decodes
            // it back from the same stream.
            Stream memStr = new MemoryStream();
            // Bmp is only a starting value; the raster branch overwrites it from the requested
            // format.
            TargetImageFormat imageFormat = TargetImageFormat.Bmp;

            // The five raster formats share one path and Emf has its own. Any other enum value
            // matches no case and reaches the final return false.
            switch (format)
            {
                case ClipboardImageFormat.Bmp:
                case ClipboardImageFormat.Gif:
                case ClipboardImageFormat.Jpg:
                case ClipboardImageFormat.Png:
                case ClipboardImageFormat.Tif:

                    // Maps each ClipboardImageFormat one to one onto TargetImageFormat, for
                    // example ClipboardImageFormat.Png to TargetImageFormat.Png.
                    if (format == ClipboardImageFormat.Bmp)
                        imageFormat = TargetImageFormat.Bmp;
                    else if (format == ClipboardImageFormat.Gif)
                        imageFormat = TargetImageFormat.Gif;
                    else if (format == ClipboardImageFormat.Jpg)
                        imageFormat = TargetImageFormat.Jpg;
                    else if (format == ClipboardImageFormat.Png)
                        imageFormat = TargetImageFormat.Png;
                    else if (format == ClipboardImageFormat.Tif)
                        imageFormat = TargetImageFormat.Tif;

                    // When SaveToStream reports failure, the break leads to the final return false
                    // and nothing is placed on the clipboard.
                    if (SaveToStream(memStr, imageFormat, antialiasOptions))
                    {
                        // Clipboard.SetImage stores a bitmap decoded from the stream, so the
                        // clipboard gets a System.Drawing.Image whatever format was encoded.
                        Clipboard.SetImage(Image.FromStream(memStr));
                        memStr.Close();
                        return true;
                    }
                    break;



                // EMF export is accepted only for the XY, Polar and Smith views; any other active
                // view throws ChartException instead of returning false.
                case ClipboardImageFormat.Emf:

                    if (m_chartType == ActiveView.ViewXY || 
                        m_chartType == ActiveView.ViewPolar ||
                        m_chartType == ActiveView.ViewSmith)
                    {
                        // Receives the update type in effect before export, so it can be handed
                        // back when the export ends.
                        ChartUpdateTypes savedUsedUpdateType;

                        // Puts the chart into the pixel alignment context used for export; the
                        // matching resume call below undoes it.
                        GetPixelAlignmentContext(out savedUsedUpdateType);

                        // Implement via enhanced metafiles.
                        string CbEmfFilePath = Path.GetTempFileName();
                        // Writes the chart as an EMF file to the path from Path.GetTempFileName.
                        // That path is then given to CbEmfPlaceMetafileToClipboard, whose result
                        // becomes the return value.
                        SaveToFile(ExportFileFormat.Emf, CbEmfFilePath);
                        bool bEmfSaveResult = CbEmfPlaceMetafileToClipboard(CbEmfFilePath);

                        // Resumes the saved update type only after the metafile is on the
                        // clipboard, so the export renders under the export context.
                        ResumePixelAlignmentContexts(savedUsedUpdateType);
                        return bEmfSaveResult;
                    }
                    else
                        throw new ChartException(this, MessageType.CopyToClipboardFailed, "Exporting as EMF metafile is not supported in current view!", true);
            }
            return false;
        }
        /// <summary>
        /// Copies current chart to clipboard.
        /// In order to access images later, it is recommended to use Clipboard.GetImage() instead of Clipboard.GetData().
        /// </summary>
        /// <param name="format">Image format.</param>
        /// <param name="antialiasOptions">Anti-alias options. If antialiasing is already enacted, then you should use "None" option.</param>
        /// <param name="width">Result image width in pixels.</param>
        /// <param name="height">Result image height in pixels.</param>
        /// <param name="AllowScreenCoordinateChanges">Boolean flag to specify whether the chart's objects should be moved to accommodate for changes in the target image surface dimensions than were used by the labels last time. Default value is True.</param>
        public bool CopyToClipboard(ClipboardImageFormat format, BitmapAntialiasOptions antialiasOptions, int width, int height, bool AllowScreenCoordinateChanges = true)
        {
            // Zero or negative target sizes are rejected before any state is changed.
            if (width <= 0 || height <= 0)
                return false;
            // Returns false when there is no rendered surface yet, as in the single-argument
            // overload.
            if (!IsRenderingSurfaceReady())
                return false;
            // Local copies of the current surface size. They are compared with the target now and
            // passed back as restore values later.
            int renderingSurfaceWidth = m_renderingSurfaceWidth;
            int renderingSurfaceHeight = m_renderingSurfaceHeight;
            // For an 800 x 600 surface and an 800 x 600 request, the simpler overload is used and
            // AllowScreenCoordinateChanges has no effect.
            if (renderingSurfaceWidth == width && renderingSurfaceHeight == height)
            {
                //We can use the easiest method of saving as surface dimensions have not changed
                return CopyToClipboard(format, antialiasOptions);
            }

            // Unlike the first overload, this mapping also covers Emf, because the resized path
            // handles EMF through the snapshot flow.
            TargetImageFormat imageFormat = TargetImageFormat.Bmp;

            if (format == ClipboardImageFormat.Bmp)
                imageFormat = TargetImageFormat.Bmp;
            else if (format == ClipboardImageFormat.Gif)
                imageFormat = TargetImageFormat.Gif;
            else if (format == ClipboardImageFormat.Jpg)
                imageFormat = TargetImageFormat.Jpg;
            else if (format == ClipboardImageFormat.Png)
                imageFormat = TargetImageFormat.Png;
            else if (format == ClipboardImageFormat.Tif)
                imageFormat = TargetImageFormat.Tif;
            else if (format == ClipboardImageFormat.Emf)
                imageFormat = TargetImageFormat.Emf;

            //Change screen coordinates
            bool currentlyIsOptimizedRendering;
            // Starting values only; GetPixelAlignmentContext assigns all three out variables.
            ChartUpdateTypes currentlyUsedUpdateType = ChartUpdateTypes.Sync;
            bool currentlyDontWatchLabelSize = m_bDontWatchLabelSize;
            // Passes the target and current sizes and the coordinate-change flag. It returns the
            // offset applied to screen-origin objects, plus the earlier optimized-rendering flag,
            // update type and label-size watch flag. All of these are given back unchanged when
            // the state is restored.
            Padding screenOriginObjectsOffsetInPixels =
                GetPixelAlignmentContext
                (
                 width, height,
                 renderingSurfaceWidth, renderingSurfaceHeight,
                 AllowScreenCoordinateChanges,
                 null,
                 imageFormat,
                 out currentlyIsOptimizedRendering,
                 out currentlyUsedUpdateType,
                 out currentlyDontWatchLabelSize
                );

            // Takes the temp file address now, before the surface is reallocated; the EMF branch
            // below uses this copy.
            string tempFileAddress = m_tempFileAddress;

            // The request is stored in fields rather than passed along, because the result comes
            // back through the SnapshotRendered event. m_bClipboardIsSuccess is reset to false so
            // an earlier copy's result is not returned.
            m_bTriggerGDIRender = currentlyIsOptimizedRendering;
            m_bClipboardIsSuccess = false;
            m_clipboardImageFormat = format;
            m_clipboardAntialiasOptions = antialiasOptions;

            // The map draw optimization is saved and turned off for the capture. Both exits
            // restore it: directly when the wait succeeds, or through m_clipboardRunEndContext
            // otherwise.
            Arction.WinForms.Charting.Maps.Map.RenderingOptimization mapRenderingOptimizationSave = m_viewXY.m_map.m_drawOptimization;
            m_viewXY.m_map.m_drawOptimization = Maps.Map.RenderingOptimization.None;

            // Subscribes before the surface is reallocated, so a snapshot rendered right after
            // allocation still reaches the handler.
            this.SnapshotRendered += OnClipboardSnapshotRendered;

            bool waitResult = false;
            // Preparing the render target and allocating the new surface run under
            // m_objRenderingLock, so they cannot interleave with other code that holds the same
            // lock.
            lock (m_objRenderingLock)
            {
                // Prepares the render target for saving at the requested size, then
                // AllocateSurface creates the surface at that size.
                m_rd.PrepareRenderTargetSurfaceForSave(width, height);
                AllocateSurface(width, height, true);
            }
            // For EMF, the metafile at the saved temp address is placed on the clipboard right
            // after the surface is allocated.
            if (format == ClipboardImageFormat.Emf)
            {
                //Implement via enhanced metafiles.
                CbEmfPlaceMetafileToClipboard(tempFileAddress);
            }

            // WaitOne(1) blocks for at most one millisecond. It is true only if the snapshot event
            // is already signaled or becomes signaled within that time.
            waitResult = m_waitOnEventSnapshotRendered.WaitOne(1);

            // Signaled: the snapshot work is done, so the map optimization, surface size, object
            // offsets, update type and label-size flag are restored here.
            if (waitResult)
            {
                //Revert changes made
                m_viewXY.m_map.m_drawOptimization = mapRenderingOptimizationSave;
                ResumePixelAlignmentContexts
                (
                 renderingSurfaceWidth, renderingSurfaceHeight, screenOriginObjectsOffsetInPixels, currentlyUsedUpdateType, currentlyDontWatchLabelSize
                );

                // The result is the value m_bClipboardIsSuccess holds once the snapshot event has
                // been signaled.
                return m_bClipboardIsSuccess;
            }
            else
            {
                // Not signaled in time: everything needed to restore the chart is kept in this
                // context for when the snapshot completes.
                // alreadyColledPixelAlignmentContextResume starts false to show the resume has not
                // happened yet. The method then returns false even though the copy may still
                // finish later.
                m_clipboardRunEndContext =
                    new ClipboardRunEndContext()
                    {
                        restoreMapDrawOptimization = mapRenderingOptimizationSave,
                        restoreRenderingSurfaceWidth = renderingSurfaceWidth,
                        restoreRenderingSurfaceHeight = renderingSurfaceHeight,
                        restoreScreenOriginObjectsOffsetInPixels = screenOriginObjectsOffsetInPixels,
                        restoreCurrentlyUsedUpdateType = currentlyUsedUpdateType,
                        restoreDontWatchLabelSize = currentlyDontWatchLabelSize,
                        alreadyColledPixelAlignmentContextResume = false,
                        isEmfRendering = currentlyIsOptimizedRendering,
                        emfPlaceOnClipboardFilePath = null,
                        antialiasOptionsToUseWhenCopyingFromSnapshot = antialiasOptions
                    };
                return false;
            }
        }
        /// <summary>
        /// Updates current pixel alignment configurations based on received data. This method is commonly used when re-sizing window to avoid unnecessary renderings.
        /// </summary>
        public void UpdatePixelAlignment()
        {
            // Forces the next size handling to check the pixel alignment configuration
            // immediately, not deferring it.
            m_bForceImmediateCheckOfPixelAlignmentConfiguration = true;

            // Runs the size-change handling at once with this control as both arguments, 0 and
            // null, so the new alignment applies without waiting for a real resize.
            InternalSizeChanged(this, this, 0, null);
        }

        /// <summary>
        /// Helper method to assert whether UpdatePixelAlignment() has been successfully called just before drawing the chart.
        /// </summary>
        void InternalSizeChangedGuardTest()
        {
            // Both values are local, and the test reads the field only after it is assigned from
            // the first one.
            bool bForceImmediateCheckOfPixelAlignmentConfiguration = false;
            bool bThreadHasAssertedInternalSizeChangedIsReady = false;

            m_bForceImmediateCheckOfPixelAlignmentConfiguration = bForceImmediateCheckOfPixelAlignmentConfiguration;

            // When the check flag is set and the thread has not confirmed readiness, the last run
            // is marked incorrect. A warning with the current stack trace is then added to the
            // message list.
            if (m_bForceImmediateCheckOfPixelAlignmentConfiguration && !bThreadHasAssertedInternalSizeChangedIsReady)
            {
                this.m_bWasCorrectOnLastRun = false;
                UpdateMessageList(
                    MessageSeverity.Warning, MessageType.Unknown, this,
                    "UpdatePixelAlignment() must be called from the UI thread prior to every re-rendering of LightningChart.", new System.Diagnostics.StackTrace().ToString(), false, null
                    );
            }
        }

        /// <summary>
        /// Paints the chart. When the per-window DPI state differs from the last render, it
        /// reinitializes the engine instead and skips this paint.
        /// </summary>
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs eventArgs)
        {
            // Refresh per-window DPI information.

            bool dpiChange = DpiHelper.UpdateDpiInfoForCurrentWindow();
            // UpdateDpiInfoForCurrentWindow returns a bool, which is compared with the value kept
            // from the last render. Only a difference triggers the reinitialization.
            if (dpiChange != m_wasHighDpiModeOnLastRender)
            {
                // Stores the new state first, so the next paint after reinitialization does not
                // trigger it again.
                m_wasHighDpiModeOnLastRender = dpiChange;
                this.UpdateMessageList(MessageSeverity.Warning, MessageType.EngineReinitialization, this,
                    "DPI rendering has changed.", null, false, null);
                ReinitializeEngine();
                // Returning here skips both PaintChart and base.OnPaint, so Paint handlers are not
                // raised for this paint.
                return;
            }

            // The chart is drawn before base.OnPaint, so handlers of the Paint event draw on top
            // of it.
            PaintChart();

            base.OnPaint(eventArgs);
        }


        /// <summary>
        /// Print event.
        /// </summary>
        protected override void OnPrint(System.Windows.Forms.PaintEventArgs e)
        {
            if (m_rd != null)
            {
                // Captures the current render target as a bitmap, converts it to a System.Drawing
                // image and draws it scaled into the clip rectangle. The using block disposes it
                // afterwards. When m_rd is null, only the base print runs.
                using (var bitmap = Arction.RenderingEngine.BitmapDataWinForms.GetImage(m_rd.CaptureRenderTargetToBitmap(-1)))
                {
                    e.Graphics.DrawImage(bitmap, e.ClipRectangle);
                }
            }
            base.OnPrint(e);
        }

        /// <summary>
        /// Show property editor (for debugging).
        /// </summary>
        public void ShowPropertiesEditor()
        {
            // Builds a topmost, resizable tool window 300 pixels wide and as tall as the primary
            // screen's working area.
            Form showPropertiesEditorForm = new Form();
            showPropertiesEditorForm.Size = new Size(300, Screen.PrimaryScreen.WorkingArea.Height);
            showPropertiesEditorForm.StartPosition = FormStartPosition.WindowsDefaultLocation;
            showPropertiesEditorForm.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            showPropertiesEditorForm.TopMost = true;

            // The PropertyGrid fills the window and edits this chart instance, so changes made in
            // it apply directly to the live control.
            PropertyGrid propertyGrid = new PropertyGrid();
            propertyGrid.Parent = showPropertiesEditorForm;
            propertyGrid.Dock = DockStyle.Fill;
            propertyGrid.SelectedObject = this;

            // Show opens the form modelessly, so the caller keeps running and the chart stays
            // interactive while the editor is open.
            showPropertiesEditorForm.Show();
        }
        /// <summary>
        /// Show property editor (for debugging).
        /// </summary>
        public void ShowPropertiesEditor(int x, int y)
        {
            // Same editor window as the parameterless overload, except that Location is set from x
            // and y instead of using the Windows default start position.
            Form showPropertiesEditorForm = new Form();
            showPropertiesEditorForm.Size = new Size(300, Screen.PrimaryScreen.WorkingArea.Height);
            showPropertiesEditorForm.Location = new Point(x, y);
            showPropertiesEditorForm.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            showPropertiesEditorForm.TopMost = true;

            // The grid is docked to fill the window and bound to this chart, as in the other
            // overload.
            PropertyGrid propertyGrid = new PropertyGrid();
            propertyGrid.Parent = showPropertiesEditorForm;
            propertyGrid.Dock = DockStyle.Fill;
            propertyGrid.SelectedObject = this;

            showPropertiesEditorForm.Show();
        }

        /// <summary>
        /// A method that is called when a key is pressed.
        /// </summary>
        /// <param name="eventArgs">A KeyEventArgs that contains some event data.</param>
        protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs eventArgs)
        {

            // Calls base first, so the control's KeyDown event handlers run before the chart
            // processes the key.
            base.OnKeyDown(eventArgs);

            // Converts the WinForms key code to the chart's own key enum, which every handler
            // below receives.
            NativeLabelKeys key = ExtensionsClass.Convert(eventArgs.KeyCode);

            // The key is converted before this check, but nothing is forwarded once the control is
            // disposed.
            if (m_bDisposed) return;
            NativeModifierKeys modifierFlags = GetModifierKeys();
            // Only the XY, 3D and Pie3D views take key events; in Polar and Smith views only the
            // scroll bars receive the key.
            if (m_chartType == ActiveView.ViewXY)
                m_viewXY.HandleKeyEvent(key, modifierFlags, KeyEventKind.KeyDown);
            else if (m_chartType == ActiveView.View3D)
                m_view3D.HandleKeyEvent(key, modifierFlags, KeyEventKind.KeyDown);
            else if (m_chartType == ActiveView.ViewPie3D)
                m_viewPie3D.HandleKeyEvent(key, modifierFlags, KeyEventKind.KeyDown);

            // Every scroll bar gets the key whatever view is active, after the view has handled
            // it.
            foreach (HorizontalScrollBar scrollBar in m_listHorizontalScrollBars)
                scrollBar.HandleKeyEvent(key, modifierFlags, KeyEventKind.KeyDown);

            foreach (VerticalScrollBar scrollBar in m_listVerticalScrollBars)
                scrollBar.HandleKeyEvent(key, modifierFlags, KeyEventKind.KeyDown);

        }
        protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs eventArgs)
        {
            base.OnPreviewKeyDown(eventArgs);

            // Arrow keys are forwarded to the scroll bars as KeyDown already at preview time. The
            // modifiers come from the event instead of GetModifierKeys.
            if (eventArgs.KeyCode == Keys.Right ||
                eventArgs.KeyCode == Keys.Left ||
                eventArgs.KeyCode == Keys.Up ||
                eventArgs.KeyCode == Keys.Down)
            {
                foreach (HorizontalScrollBar scrollBar in m_listHorizontalScrollBars)
                    scrollBar.HandleKeyEvent(ExtensionsClass.Convert(eventArgs.KeyCode), ExtensionsClass.ConvertModifiers(eventArgs.Modifiers), KeyEventKind.KeyDown);

                foreach (VerticalScrollBar scrollBar in m_listVerticalScrollBars)
                    scrollBar.HandleKeyEvent(ExtensionsClass.Convert(eventArgs.KeyCode), ExtensionsClass.ConvertModifiers(eventArgs.Modifiers), KeyEventKind.KeyDown);
            }
        }
        /// <summary>
        /// Maps keypad keys to indexes: digits 1 to 9 give 1 to 9, keypad 0 gives 10, decimal gives
        /// 11 and Enter gives 12. Any other key gives 0, so 0 means that the key is not on the
        /// keypad.
        /// </summary>
        int GetNumPadKeyIndex(NativeLabelKeys key)
        {
            switch (key)
            {
                case NativeLabelKeys.PAD_KEY_1:
                    return 1;
                case NativeLabelKeys.PAD_KEY_2:
                    return 2;
                case NativeLabelKeys.PAD_KEY_3:
                    return 3;
                case NativeLabelKeys.PAD_KEY_4:
                    return 4;
                case NativeLabelKeys.PAD_KEY_5:
                    return 5;
                case NativeLabelKeys.PAD_KEY_6:
                    return 6;
                case NativeLabelKeys.PAD_KEY_7:
                    return 7;
                case NativeLabelKeys.PAD_KEY_8:
                    return 8;
                case NativeLabelKeys.PAD_KEY_9:
                    return 9;
                case NativeLabelKeys.PAD_KEY_0:
                    return 10;
                case NativeLabelKeys.PAD_DECIMAL:
                    return 11;
                case NativeLabelKeys.PAD_ENTER:
                    return 12;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// A method that is called when a key is released.
        /// </summary>
        /// <param name="eventArgs">A KeyEventArgs that contains some event data.</param>
        protected override void OnKeyUp(System.Windows.Forms.KeyEventArgs eventArgs)
        {
            // Mirrors OnKeyDown for key release: base first, then the active view, then every
            // scroll bar, each with KeyEventKind.KeyUp.
            base.OnKeyUp(eventArgs);

            NativeLabelKeys key = ExtensionsClass.Convert(eventArgs.KeyCode);

            if (m_bDisposed) return;
            NativeModifierKeys modifierFlags = GetModifierKeys();
            if (m_chartType == ActiveView.ViewXY)
                m_viewXY.HandleKeyEvent(key, modifierFlags, KeyEventKind.KeyUp);
            else if (m_chartType == ActiveView.View3D)
                m_view3D.HandleKeyEvent(key, modifierFlags, KeyEventKind.KeyUp);
            else if (m_chartType == ActiveView.ViewPie3D)
                m_viewPie3D.HandleKeyEvent(key, modifierFlags, KeyEventKind.KeyUp);

            // Unlike OnKeyDown, the scroll bar lists are checked for null before they are
            // iterated.
            if (m_listHorizontalScrollBars != null)
                foreach (HorizontalScrollBar scrollBar in m_listHorizontalScrollBars)
                    scrollBar.HandleKeyEvent(key, modifierFlags, KeyEventKind.KeyUp);

            if (m_listVerticalScrollBars != null)
                foreach (VerticalScrollBar scrollBar in m_listVerticalScrollBars)
                    scrollBar.HandleKeyEvent(key, modifierFlags, KeyEventKind.KeyUp);
        }

        // Device Screen Coordinate Shortcuts
        internal PointFloatXY PointToScreen(PointFloatXY clientPosition)
        {
            // Casting to int truncates the float coordinates, so a client point of (10.7, 5.2) is
            // converted as (10, 5) and the fractions are lost.
            var screenPosition = this.PointToScreen(new Point((int)clientPosition.X, (int)clientPosition.Y));
            return new PointFloatXY(screenPosition.X, screenPosition.Y);
        }
        /// <summary>
        /// Converts screen coordinates to client coordinates with the same truncation to whole
        /// pixels as PointToScreen.
        /// </summary>
        internal PointFloatXY PointToClient(PointFloatXY screenPosition)
        {
            var clientPosition = this.PointToClient(new Point((int)screenPosition.X, (int)screenPosition.Y));
            return new PointFloatXY(clientPosition.X, clientPosition.Y);
        }
        internal void SetCursor(Cursor cursor)
        {
            // Assigns the cursor only when it differs, so repeated calls with the same cursor do
            // not reassign the property.
            if (this.Cursor != cursor)
                this.Cursor = cursor;
        }

        /// <summary>
        /// This method is invoked when a mouse wheel is scrolled.
        /// </summary>
        /// <param name="eventArgs"> An object of type MouseEventArgs containing information on the mouse event. </param>
        protected override void OnMouseWheel(System.Windows.Forms.MouseEventArgs eventArgs)
        {
            if (m_bDisposed) return;
            // Because && binds tighter than ||, this returns when interaction is disabled, or when
            // the wheel requires focus and the control has none. In both cases the base handler
            // still raises the MouseWheel event.
            if (!m_chartOptions.m_bAllowUserInteractionWithInteractionDevice || m_chartOptions.m_bWheelRequiresFocus && !HasInputFocus)
            {
                // Either user interaction is disabled alltogether or it requires focus but control is not currently focused.
                base.OnMouseWheel(eventArgs);
                return;
            }

            // Converts the wheel event once; the scroll bars and the active view all receive the
            // same argument object.
            UserInteractiveDeviceEventArgs userArgs = ExtensionsClass.ToLightningChartArgs(eventArgs, this, UserInteractiveDeviceEventType.WheelScrolled);

            // Perform internal per-scrollbar work.
            foreach (HorizontalScrollBar scrollBar in m_listHorizontalScrollBars)
                scrollBar.HandleUserInteraction(userArgs, UserInteractiveDeviceEventType.WheelScrolled, InteractionSource.MouseWheel, true, false, false);

            // Scroll bars handle the wheel before the active view does.
            foreach (VerticalScrollBar scrollBar in m_listVerticalScrollBars)
                scrollBar.HandleUserInteraction(userArgs, UserInteractiveDeviceEventType.WheelScrolled, InteractionSource.MouseWheel, true, false, false);

            // Each view reports whether it accepted the wheel input; any view not listed leaves
            // this false.
            bool bMouseArgValid = false;
            switch (m_chartType)
            {
                case (ActiveView.View3D):
                    bMouseArgValid = m_view3D.WheelScrolled(userArgs, this);
                    break;
                case (ActiveView.ViewPie3D):
                    bMouseArgValid = m_viewPie3D.WheelScrolled(userArgs, this);
                    break;
                case (ActiveView.ViewXY):
                    bMouseArgValid = m_viewXY.WheelScrolled(userArgs, this);
                    break;
                case (ActiveView.ViewPolar):
                    bMouseArgValid = m_viewPolar.WheelScrolled(userArgs, this);
                    break;
                case (ActiveView.ViewSmith):
                    bMouseArgValid = m_viewSmith.WheelScrolled(userArgs, this);
                    break;
            }

            // Screen components are updated only when the view accepted the input, so ignored
            // wheel events cause no update.
            if (bMouseArgValid)
            {
                UpdateScreenComponents();
            }

            //Fire the wheel scrolled event but after the chart has changed according to the user input
            base.OnMouseWheel(eventArgs);
        }

        #region Window Handlers


        /// <summary>
        /// Clears the mouse interaction state and asks for a render. Lost focus and mouse re-entry
        /// call it when the button state shows an interrupted drag.
        /// </summary>
        void ResetMouseInteraction()
        {
            // Sets the last processed position to an int.MinValue sentinel. The next move then
            // compares unequal in OnMouseMove and is dispatched even if the pointer has not moved.
            m_lastProcessedMousePosition = new Double2(int.MinValue, int.MinValue);
            if (m_interactionState != null)
                m_interactionState.Reset();

            RequestRender();
        }
        void OnLostFocusEvent(object sender, EventArgs e)
        {
            // Records which mouse buttons were down when focus was lost; OnMouseEnterEvent
            // compares this with the state on re-entry.
            m_lastMouseButtonsState = MouseButtonsState.Capture();

            OnLostFocus();
        }
        void OnLostFocus()
        {
            // Focus loss also marks the mouse as outside, and sets the flag that makes the next
            // mouse enter compare button states.
            this.m_bMouseInside = false;

            this.m_bFocusWasLost = true;

            // When a button was held at focus loss, for example during a drag, the interaction is
            // reset so it does not continue.
            if (!m_lastMouseButtonsState.IsNone())
                ResetMouseInteraction();
        }
        void OnMouseEnterEvent(object sender, EventArgs e)
        {
            // Takes the current button state on entry, before any flags change, for comparison
            // with the state saved at focus loss.
            MouseButtonsState mouseButtons = MouseButtonsState.Capture();

            m_bMouseInside = true;

            // Comparing button states only happens on the first entry after focus was lost; the
            // flag is cleared right away.
            if (this.m_bFocusWasLost)
            {
                this.m_bFocusWasLost = false;
                // Same state with buttons held leads to a reset. Same state with no buttons held
                // leaves the interaction alone.
                if (m_lastMouseButtonsState == mouseButtons)
                {
                    if (!mouseButtons.IsNone())
                    {
                        ResetMouseInteraction();
                        return;
                    }
                }
                else
                {
                    // A state different from the one at focus loss always resets the interaction
                    // and writes a debug log line.
                    ResetMouseInteraction();
                    DebugLog.Write("Focus mismatch.");
                }
            }
        }

        /// <summary>
        /// Shared final step of all mouse handlers: it stores the position as the last move
        /// position and passes the arguments to whichever of the five views is active.
        /// </summary>
        void DispatchUserInteraction(UserInteractiveDeviceEventArgs userArgs)
        {
            // Called with false, so the position is stored as the last move position, never as a
            // button-down position.
            PeekClientMousePosition(userArgs, false);
            switch (m_chartType)
            {
                case ActiveView.ViewXY:
                    m_viewXY.HandleUserInteraction(userArgs, userArgs.EventType, this);
                    break;
                case ActiveView.ViewPolar:
                    m_viewPolar.HandleUserInteraction(userArgs, userArgs.EventType, this);
                    break;
                case ActiveView.ViewSmith:
                    m_viewSmith.HandleUserInteraction(userArgs, userArgs.EventType, this);
                    break;
                case ActiveView.View3D:
                    m_view3D.HandleUserInteraction(userArgs, userArgs.EventType, this);
                    break;
                case ActiveView.ViewPie3D:
                    m_viewPie3D.HandleUserInteraction(userArgs, userArgs.EventType, this);
                    break;
            }
        }

        /// <summary>
        /// This method is invoked when the mouse is moved.
        /// </summary>
        /// <param name="eventArgs"> An object of type MouseEventArgs containing information on the mouse event. </param>
        protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs eventArgs)
        {
            if (m_bDisposed) return;
            // Wraps the base call so that every exit path raises the MouseMove event, after the
            // chart has processed the move when it does.
            Action onMouseMoveEvent = () => base.OnMouseMove(eventArgs);
            if (!m_chartOptions.m_bAllowUserInteractionWithInteractionDevice)
            {
                onMouseMoveEvent();
                return;
            }

            UserInteractiveDeviceEventArgs userArgs = ExtensionsClass.ToLightningChartArgs(eventArgs, this, UserInteractiveDeviceEventType.Moved);
            // While mouse moves are blocked, only the MouseMove event is raised; the last
            // processed position is not updated.
            if (m_bBlockMouseMove)
            {
                onMouseMoveEvent();
                return;
            }

            // Stores the new position in m_lastMouseMoveArgs so it can be compared with the last
            // dispatched one.
            PeekClientMousePosition(userArgs, false);
            // Skips moves to the position dispatched last time. Two moves both at (120, 45)
            // dispatch only the first, but both raise MouseMove.
            if (m_lastMouseMoveArgs == m_lastProcessedMousePosition)
            {
                onMouseMoveEvent();
                return;
            }

            // Updated before dispatching, so a repeat of this position is filtered even if the
            // dispatch triggers further events.
            m_lastProcessedMousePosition = m_lastMouseMoveArgs;
            DispatchUserInteraction(userArgs);
            onMouseMoveEvent();
        }

        /// <summary>
        /// True only when a center is stored for this identity and it equals the given position
        /// exactly; an unknown identity gives false.
        /// </summary>
        bool IsAtDoubleClickCenter(Arction.RenderingDefinitions.PointFloat position, uint identity)
        {
            Arction.RenderingDefinitions.PointFloat doubleClickCenter = default(Arction.RenderingDefinitions.PointFloat);
            return
                (m_doubleClickCenters.TryGet(identity, ref doubleClickCenter)
                    && doubleClickCenter == position);
        }
        /// <summary>
        /// This method is invoked when a mouse button is pressed down.
        /// </summary>
        /// <param name="eventArgs"> An object of type MouseEventArgs containing information on the mouse event. </param>
        protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs eventArgs)
        {
            if (m_bDisposed) return;
            // The last action is recorded and focus is requested before the interaction check, so
            // both happen even when interaction is disabled.
            m_eventLastMouseAction = LastMouseAction.Down;
            // Taking focus on press lets later keyboard events and the focus-requiring wheel reach
            // this chart.
            this.Focus();
            Action onMouseDownEvent = () => base.OnMouseDown(eventArgs);
            if (!m_chartOptions.m_bAllowUserInteractionWithInteractionDevice)
            {
                onMouseDownEvent();
                return;
            }

            // The raw WinForms arguments are kept alongside the converted ones.
            m_mouseDownArgs = eventArgs;
            UserInteractiveDeviceEventArgs userArgs = ExtensionsClass.ToLightningChartArgs(eventArgs, this, UserInteractiveDeviceEventType.ButtonDown);

            // Called with true, so this stores the left-button-down position;
            // DispatchUserInteraction then also stores the position as the last move.
            Double2 eventRelativeMousePosition = PeekClientMousePosition(userArgs, true);

            DispatchUserInteraction(userArgs);
            onMouseDownEvent();
        }

        /// <summary>
        /// This method is invoked when a mouse button is released.
        /// </summary>
        /// <param name="eventArgs"> An object of type MouseEventArgs containing information on the mouse event. </param>
        protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs eventArgs)
        {
            if (m_bDisposed) return;
            m_eventLastMouseAction = LastMouseAction.Up;

            // Ends any axis scaling continuation on button release, setting the axis back to Idle.
            // This runs before the interaction check, so it happens even when interaction is
            // disabled.
            if (m_viewXY.m_listXAxes != null)
                foreach (AxisX axis in m_viewXY.m_listXAxes)
                {
                    if (axis.m_scalingContinuation != AxisXYBase.ScalingContinuation.None)
                    {
                        axis.m_scalingContinuation = AxisXYBase.ScalingContinuation.None;
                        axis.m_scalingState = AxisXYBase.ScalingState.Idle;
                    }
                }

            // Same reset for the Y axes; only axes still in a continuation are changed.
            if (m_viewXY.m_listYAxes != null)
                foreach (AxisY axis in m_viewXY.m_listYAxes)
                {
                    if (axis.m_scalingContinuation != AxisXYBase.ScalingContinuation.None)
                    {
                        axis.m_scalingContinuation = AxisXYBase.ScalingContinuation.None;
                        axis.m_scalingState = AxisXYBase.ScalingState.Idle;
                    }
                }

            // The release arguments are stored and converted even when interaction is disabled,
            // before the check below.
            m_mouseUpArgs = eventArgs;
            UserInteractiveDeviceEventArgs userArgs = ExtensionsClass.ToLightningChartArgs(eventArgs, this, UserInteractiveDeviceEventType.ButtonUp);
            Action onMouseUpEvent = () => base.OnMouseUp(eventArgs);
            if (!m_chartOptions.m_bAllowUserInteractionWithInteractionDevice)
            {
                onMouseUpEvent();
                return;
            }

            // Records the release position as the last move position before the view handles the
            // release.
            PeekClientMousePosition(userArgs, false);
            DispatchUserInteraction(userArgs);
            onMouseUpEvent();
        }

        /// <summary>
        /// This method is invoked when a control is clicked with a mouse button.
        /// </summary>
        /// <param name="args"> An object of type MouseEventArgs containing information on the mouse event. </param>
        protected override void OnMouseClick(MouseEventArgs args)
        {
            if (m_bDisposed) return;
            Action onMouseClickEvent = () => base.OnMouseClick(args);
            UserInteractiveDeviceEventArgs userArgs = null;

            // During annotation creation, once the red-dot annotation is Created, a click inside
            // the start-point area reports an error. The message depends on the click count: a
            // count of 5 or less gives the "too fast" message, 6 or more gives the other one.
            if (m_annotationCreationImage != null)
            {
                if (m_annotationXYRedDot != null && m_annotationXYRedDot.Status == AnnotationStatus.Created)
                {
                    // The converted arguments created here are reused below, so the click is not
                    // converted twice.
                    userArgs = ExtensionsClass.ToLightningChartArgs(args, this, UserInteractiveDeviceEventType.ButtonClicked);

                    if (this.m_mouseStartPoint.Contains((float)userArgs.Position.X, (float)userArgs.Position.Y))
                    {
                        if (this.m_annotationClickCount <= 5)
                        {
                            this.ReportError("Annotation used too fast on create.");
                        }
                        else
                        {
                            this.ReportError("Annotation invalid usage.");
                        }
                    }
                }
            }



            // The annotation check above runs even when interaction is disabled; only dispatching
            // depends on this option.
            if (!m_chartOptions.m_bAllowUserInteractionWithInteractionDevice)
            {
                onMouseClickEvent();
                return;
            }


            if (userArgs == null)
                userArgs = ExtensionsClass.ToLightningChartArgs(args, this, UserInteractiveDeviceEventType.ButtonClicked);

            // The click goes to the active view before the base handler raises the MouseClick
            // event.
            DispatchUserInteraction(userArgs);
            onMouseClickEvent();
        }

        /// <summary>
        /// This method is invoked when a control is double clicked.
        /// </summary>
        /// <param name="eventArgs"> An object of type MouseEventArgs containing information on the mouse event. </param>
        protected override void OnMouseDoubleClick(MouseEventArgs eventArgs)
        {
            if (m_bDisposed) return;
            Action onMouseDoubleClickEvent = () => base.OnMouseDoubleClick(eventArgs);
            if (!m_chartOptions.m_bAllowUserInteractionWithInteractionDevice)
            {
                onMouseDoubleClickEvent();
                return;
            }

            // Double clicks follow the same path as single clicks, with the ButtonDoubleClicked
            // event type and no annotation checks.
            UserInteractiveDeviceEventArgs userArgs = ExtensionsClass.ToLightningChartArgs(eventArgs, this, UserInteractiveDeviceEventType.ButtonDoubleClicked);

            DispatchUserInteraction(userArgs);
            onMouseDoubleClickEvent();
        }

        /// <summary>
        /// Copies the event position into a Double2 and stores it as either the button-down
        /// position or the last move position. Which one depends on isMouseDown; the same
        /// coordinates are returned.
        /// </summary>
        internal Double2 PeekClientMousePosition(UserInteractiveDeviceEventArgs args, bool isMouseDown = false)
        {
            var clientPosition = new Double2(args.Position.X, args.Position.Y);

            if (isMouseDown)
                m_lastLeftMouseButtonDownPosition = new Double2(clientPosition.X, args.Position.Y);
            else
                m_lastMouseMoveArgs = new Double2(clientPosition.X, args.Position.Y);

            return new Double2(clientPosition.X, args.Position.Y);
        }


        #endregion

        #region Dispose

        /// <summary>
        /// Releases the chart's resources. A user call disposes owned objects, timers, lists and
        /// views before the shared reference clearing. Any other call only disposes the child view
        /// before that clearing.
        /// </summary>
        void DoDispose(bool fromUserCall)
        {
            // Cleared on both paths before any other work.
            this.m_defferedUpdatedUpdateTypes = null;

            if (fromUserCall)
            {
                // Removes this control from the weak event aggregator, then drops the reference.
                CustomWeakEventAggregator.Unsubscribe(m_weakRef);
                m_weakRef = null;

                if (this.m_waitOnEventSnapshotRendered != null)
                {
                    // Signals the snapshot event before disposing it, so a thread waiting on it,
                    // such as the WaitOne in CopyToClipboard, is released rather than left
                    // blocked.
                    this.m_waitOnEventSnapshotRendered.Set();
                    this.m_waitOnEventSnapshotRendered.Dispose();
                    this.m_waitOnEventSnapshotRendered = null;
                }

                if (this.m_objRenderingLock != null)
                {
                    // The rendering state is changed under the rendering lock, so code that holds
                    // the lock sees either the old state or RenderingTargetNotPrepared, never a
                    // partial change.
                    lock (this.m_objRenderingLock)
                    {
                        m_eRenderingState = RenderingState.RenderingTargetNotPrepared;
                    }
                }

                // Releases the device context only when a handle is held, then zeroes it so it is
                // not released twice.
                if (m_deviceContextHandle != IntPtr.Zero)
                {
                    ReleaseDC(m_deviceContextHandle);
                    m_deviceContextHandle = IntPtr.Zero;
                }

                // Each owned image or icon is disposed and then set to null, so a later dispose
                // call skips it.
                if (m_iconPassive != null)
                {
                    m_iconPassive.Dispose();
                    m_iconPassive = null;
                }

                if (m_annotationCreationImage != null)
                {
                    m_annotationCreationImage.Dispose();
                    m_annotationCreationImage = null;
                }

                if (m_tempIcon != null)
                {
                    m_tempIcon.Dispose();
                    m_tempIcon = null;
                }

                if (m_auxiliaryImage != null)
                {
                    m_auxiliaryImage.Dispose();
                    m_auxiliaryImage = null;
                }

                if (m_auxiliaryImage2 != null)
                {
                    m_auxiliaryImage2.Dispose();
                    m_auxiliaryImage2 = null;
                }

                // Microsoft.Win32.SystemEvents events are static, so the subscription would keep
                // this control reachable until it is removed here.
                Microsoft.Win32.SystemEvents.SessionSwitch -= SystemEvents_SessionSwitch;

                // Disposes every animation in each animation collection that exists.
                if (m_animationsDigitalLabels != null)
                    ExtensionsClass.DisposeAll(m_animationsDigitalLabels);

                if (m_animationsScrollAxisYToFit != null)
                    ExtensionsClass.DisposeAll(m_animationsScrollAxisYToFit);

                if (m_animations2DmapScrollIntoView != null)
                    ExtensionsClass.DisposeAll(m_animations2DmapScrollIntoView);

                // Each timer is stopped, unhooked from its handler, disposed and nulled through
                // the ref parameter; the overload is chosen by the field's timer type.
                DisposeSafe(ref m_animationTimer, m_animationTimer_Tick);
                DisposeSafe(ref m_renderTimer, m_renderTimer_Tick);
                DisposeSafe(ref m_mouseHoverTimer, m_mouseHoverTimer_Tick);
                DisposeSafe(ref m_resizeTimer, m_resizeTimer_Tick);
                DisposeSafe(ref m_autoFocusTimer, m_autoFocusTimer_Tick);
                DisposeSafe(ref m_effectControllerTimer, m_effectControllerTimer_Tick);
                DisposeSafe(ref m_scalingTimer, m_scalingTimer_Tick);

                if (m_interactionHelper != null)
                {
                    m_interactionHelper.Dispose();
                }

                // Resets the minimum requirements and turns off lightweight rendering before the
                // control unregisters from its manager.
                UpdateInternalMinimumRequirements(ChartMinimumRequirements.None);
                SetLightweightRendering(false);

                if (m_chartManager != null)
                {
                    m_chartManager.Unregister(this);
                }

                // Unregisters the instance for its drag-and-drop hash; the hash is set to -1 in
                // the reference clearing below.
                ExtensionsClass.UnregisterInstance(this, ref this.dragDropDataHash);

                if (this.m_attachedShutdownMonitor != null)
                {
                    m_attachedShutdownMonitor.Stop();
                }

                if (m_fillBackground != null)
                {
                    m_fillBackground.Dispose();
                }

                if (m_imageBackground != null)
                {
                    m_imageBackground.Dispose();
                }

                if (m_imageGradientBackground != null)
                {
                    m_imageGradientBackground.Dispose();
                }

                if (m_imageGradientBackground2 != null)
                    m_imageGradientBackground2.Dispose();

                // The render queue is cleared under its own lock. Each item's target and image
                // slots are nulled first, so queued items left elsewhere do not keep them alive.
                if (m_renderQueue != null)
                {
                    lock (m_renderQueue)
                    {
                        foreach (TargetDetails item in m_renderQueue)
                        {
                            item.Target = null;

                            if (item.Images != null)
                            {
                                // y holds the array length taken once, and each image slot up to
                                // it is set to null.
                                for (int y = item.Images.Length, i = 0; i < y; i++)
                                {
                                    item.Images[i] = null;
                                }
                            }
                        }

                        m_renderQueue.Clear();
                    }
                }

                // Scroll bars are disposed by index with the count read once, and the list is then
                // emptied.
                if (m_listHorizontalScrollBars != null)
                {
                    int count = m_listHorizontalScrollBars.Count;
                    for (int i = 0; i < count; i++)
                    {
                        m_listHorizontalScrollBars[i].Dispose();
                    }
                    m_listHorizontalScrollBars.Clear();
                }

                if (m_listVerticalScrollBars != null)
                {
                    var count = m_listVerticalScrollBars.Count;
                    for (int i = 0; i < count; i++)
                    {
                        m_listVerticalScrollBars[i].Dispose();
                    }
                    m_listVerticalScrollBars.Clear();
                }

                if (m_renderOptions != null)
                {
                    m_renderOptions.Dispose();
                }

                if (m_dataManager != null)
                {
                    m_dataManager.Dispose();
                }

                // Rendering resources are released after the render options and data manager are
                // disposed, and before the title and draw lists.
                DisposeRenderingResources();
                if (m_title != null)
                {
                    m_title.Dispose();
                }

                // The draw item collections are only emptied here; they are nulled in the common
                // section below.
                if (m_fillPolygons2D != null)
                {
                    m_fillPolygons2D.Clear();
                }

                if (m_fillPolygons3D != null)
                {
                    m_fillPolygons3D.Clear();
                }

                if (m_fillRects2D != null)
                {
                    m_fillRects2D.Clear();
                }

                if (m_fillRects3D != null)
                {
                    m_fillRects3D.Clear();
                }

                if (m_lines2D != null)
                {
                    m_lines2D.Clear();
                }

                if (m_lines3D != null)
                {
                    m_lines3D.Clear();
                }

                if (m_lineStrips2D != null)
                {
                    m_lineStrips2D.Clear();
                }

                if (m_lineStrips3D != null)
                {
                    m_lineStrips3D.Clear();
                }

                if (m_textDrawItems != null)
                {
                    m_textDrawItems.Clear();
                }

                if (m_textColumns3D != null)
                {
                    m_textColumns3D.Clear();
                }

                if (m_predefinedAnnotationTemplates != null)
                {
                    m_predefinedAnnotationTemplates.Clear();
                }

                // Annotation drawings are disposed item by item, unlike the template and popup
                // collections, which are only cleared.
                if (m_2DdrawingsForAnnotations != null)
                {
                    ExtensionsClass.DisposeAll(m_2DdrawingsForAnnotations);
                }

                if (m_2DdrawingsForAnnotationsOverMap != null)
                {
                    ExtensionsClass.DisposeAll(m_2DdrawingsForAnnotationsOverMap);
                }

                if (m_predefinedAnnotationTemplatesCol != null)
                {
                    m_predefinedAnnotationTemplatesCol.Clear();
                }

                if (m_AnnotationHoverPopups != null)
                {
                    m_AnnotationHoverPopups.Clear();
                }

                if (m_indexDirtyCharts != null)
                {
                    m_indexDirtyCharts.Clear();
                }

                if (m_rgcpDeviceDependentData != null)
                {
                    m_rgcpDeviceDependentData.Clear();
                }

                // Flushes pending check details before the views are disposed.
                if (m_eventFlushInpaccurateCheckDetails != null)
                    m_eventFlushInpaccurateCheckDetails.Flush();

                // All five views are disposed before the child view, the chart options and the
                // renderer host.
                if (m_view3D != null)
                    m_view3D.Dispose();

                if (m_viewPie3D != null)
                    m_viewPie3D.Dispose();

                if (m_viewPolar != null)
                    m_viewPolar.Dispose();

                if (m_viewSmith != null)
                    m_viewSmith.Dispose();

                if (m_viewXY != null)
                    m_viewXY.Dispose();

                DoDisposeChildView(fromUserCall);

                if (m_chartOptions != null)
                    m_chartOptions.Dispose();

                if (m_rendererHost != null)
                    m_rendererHost.Dispose();

                // Casting to object makes the null test a reference comparison that ignores any
                // overloaded != operator on the resource type.
                if ((object)m_renderResource1 != null)
                    m_renderResource1.Dispose();

                if ((object)m_renderResource2 != null)
                    m_renderResource2.Dispose();
            }
            else
            {
                // A call that is not from the user disposes only the child view before the
                // references are cleared.
                DoDisposeChildView(fromUserCall);
            }

            // Nullify, clear references
            m_resizeTimer = null;
            m_animationsDigitalLabels = null;
            m_animationsScrollAxisYToFit = null;
            m_animations2DmapScrollIntoView = null;
            m_animationTimer = null;
            m_autoFocusTimer = null;
            m_mouseHoverTimer = null;
            m_effectControllerTimer = null;
            m_scalingTimer = null;
            m_interactionHelper = null;
            m_stopWatch = null;
            m_interactionState = null;
            m_chartManager = null;
            m_renderingConfigurationDescription = null;
            m_desiredSizeCached = null;
            dragDropDataHash = -1;
            m_attachedShutdownMonitor = null;
            m_fillBackground = null;
            m_imageBackground = null;
            m_imageGradientBackground = null;
            m_imageGradientBackground2 = null;
            m_listHorizontalScrollBars = null;
            m_listVerticalScrollBars = null;
            m_holdSizeCached = null;
            m_queueBuffer = null;
            m_medianFilter = null;
            m_drawListSurfaceColors = null;
            m_dragDropData = null;
            m_dragDropApi = null;
            m_renderOptions = null;
            m_dataManager = null;
            m_title = null;
            m_fillPolygons2D = null;
            m_fillPolygons3D = null;
            m_fillRects2D = null;
            m_fillRects3D = null;
            m_lines2D = null;
            m_lines3D = null;
            m_lineStrips2D = null;
            m_lineStrips3D = null;
            m_textDrawItems = null;
            m_textColumns3D = null;
            m_predefinedAnnotationTemplates = null;
            m_2DdrawingsForAnnotations = null;
            m_2DdrawingsForAnnotationsOverMap = null;
            m_predefinedAnnotationTemplatesCol = null;
            m_AnnotationHoverPopups = null;
            m_indexDirtyCharts = null;
            m_rgcpDeviceDependentData = null;
            m_renderQueue = null;
            m_annotationXYRedDotTemp = null;
            m_annotationModificationTemp = null;
            m_holdSizeCachedFontProperties = null;
            m_eventFlushInpaccurateCheckDetails = null;
            m_CustomDynamicTheme = null;
            m_DynamicTheme = null;
            m_view3D = null;
            m_viewPie3D = null;
            m_viewPolar = null;
            m_viewSmith = null;
            m_viewXY = null;
            // The lock objects are nulled here, after the user-call branch has finished the work
            // that locks on them.
            m_objRenderingLock = null;
            m_renderingLock = null;
            m_snapshotLock = null;
            // ReleaseRenderer gets the same flag, and runs after the view and lock references are
            // cleared but before the renderer host reference is dropped.
            ReleaseRenderer(fromUserCall);
            m_rendererHost = null;
            m_annotationCreateTemplate = null;
            m_annotationCreateTarget = null;
            m_annotationXYRedDot = null;
            m_chartOptions = null;
            m_snapshotBitmap = null;
            // Pending updates are cleared before the reference is dropped, so other holders of the
            // list see it empty.
            if (m_pendingChartUpdates != null)
                m_pendingChartUpdates.Clear();
            m_pendingChartUpdates = null;
        }//void DoDispose(bool fromUserCall)

        /// <summary>
        /// Stops the Windows Forms timer before removing the Tick handler and disposing it. Setting
        /// the ref parameter to null clears the caller's field, so a second call does nothing.
        /// </summary>
        void DisposeSafe(ref System.Windows.Forms.Timer timer, EventHandler onTickEvent)
        {
            if (timer != null)
            {
                timer.Stop();
                timer.Tick -= onTickEvent;
                timer.Dispose();
                timer = null;
            }
        }

        /// <summary>
        /// Same steps for a System.Timers.Timer, which raises Elapsed instead of Tick; a null timer
        /// is skipped.
        /// </summary>
        void DisposeSafe(ref System.Timers.Timer timer, System.Timers.ElapsedEventHandler onTickEvent)
        {
            if (timer != null)
            {
                timer.Stop();
                timer.Elapsed -= onTickEvent;
                timer.Dispose();
                timer = null;
            }
        }

        #endregion
    } //public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt
} //namespace Arction.WinForms.Charting

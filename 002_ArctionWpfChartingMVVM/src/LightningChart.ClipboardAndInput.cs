/*
 * Copies the chart to the clipboard and turns WPF keyboard, wheel and mouse events into chart
 * interaction. Raster formats are encoded into a memory stream, and EMF is written to a temporary
 * file first. The sized copy resizes the render target, renders, and then either restores the
 * layout at once or, if the wait handle is not yet signaled, stores what is needed to restore it
 * in a helper object. Mouse handlers record the pointer position with storeMousePosition and pass
 * the event through ProcessUserInteraction to the view that m_chartType selects; scroll bars get
 * keyboard and wheel input separately. Capture, leave and click state is shared across the
 * handlers in flags such as m_bMouseCaptureChanging, m_bFireMouseLeaveEvent and rdxsu.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.Licensing;
using Arction.Wpf.ChartingMVVM.Axes;

namespace Arction.Wpf.ChartingMVVM
{
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Copy chart graphics to the clipboard.
        /// </summary>
        /// <param name="format">Single image format to use.</param>
        /// <param name="antialiasOptions">Anti-aliasing options when rendering.</param>
        public bool CopyToClipboard(ClipboardImageFormat format, BitmapAntialiasOptions antialiasOptions)
        {
            // The state check runs before anything is allocated or changed, so a copy that would
            // fail returns false instead of throwing.
            if (!EnsureApplicationStateIsCorrect()) //ensure we can make a copy without exception
                return false;

            // The raster branch asks SaveToStream to encode the image into this stream, and
            // System.Drawing then reads the image back from it.
            Stream memoryStream = new MemoryStream();

            // Bmp is only the starting value; each raster case below sets the target format again.
            TargetImageFormat targetFormat = TargetImageFormat.Bmp;

            // The five raster formats share one path and Emf has its own; any other enum value
            // skips both and ends at the final return false.
            switch (format)
            {
                case ClipboardImageFormat.Bmp:
                case ClipboardImageFormat.Gif:
                case ClipboardImageFormat.Jpg:
                case ClipboardImageFormat.Png:
                case ClipboardImageFormat.Tif:
                    {
                        // Each clipboard format maps to the target format of the same name, e.g.
                        // ClipboardImageFormat.Png becomes TargetImageFormat.Png.
                        if (format == ClipboardImageFormat.Bmp)
                        {
                            targetFormat = TargetImageFormat.Bmp;
                        }
                        else if (format == ClipboardImageFormat.Gif)
                        {
                            targetFormat = TargetImageFormat.Gif;
                        }
                        else if (format == ClipboardImageFormat.Jpg)
                        {
                            targetFormat = TargetImageFormat.Jpg;
                        }
                        else if (format == ClipboardImageFormat.Png)
                        {
                            targetFormat = TargetImageFormat.Png;
                        }
                        else if (format == ClipboardImageFormat.Tif)
                        {
                            targetFormat = TargetImageFormat.Tif;
                        }

                        // If SaveToStream reports failure, execution breaks out of the switch and
                        // the method returns false.
                        if (SaveToStream(memoryStream, targetFormat, antialiasOptions))
                        {
                            // The encoded stream is decoded into a System.Drawing image and placed
                            // on the Windows Forms clipboard.
                            System.Windows.Forms.Clipboard.SetImage(System.Drawing.Image.FromStream(memoryStream));

                            memoryStream.Close();

                            return true;
                        }
                    }
                    break;
                case ClipboardImageFormat.Emf:
                    {
                        // A metafile copy is allowed only for ViewXY, ViewPolar and ViewSmith; any
                        // other view throws a ChartException instead of returning false.
                        if (this.m_chartType == ActiveView.ViewXY || this.m_chartType == ActiveView.ViewPolar || this.m_chartType == ActiveView.ViewSmith)
                        {
                            //Save changed update options
                            ChartUpdateTypes changedUpdateTypes;
                            // The current update options are recorded in changedUpdateTypes so
                            // that ReturnChangeUpdateOptions can put them back once the save is
                            // done; without that call the chart keeps the options used for saving.
                            MemorizeChangeUpdateOptions(out changedUpdateTypes);

                            //Save with new update options
                            string tempPath = System.IO.Path.GetTempFileName();
                            // GetTempFileName creates a new empty temporary file. SaveToFile
                            // writes the EMF into it, and MetafileTempToClipboard then moves that
                            // file's content to the clipboard.
                            SaveToFile(SaveFileType.Emf, tempPath);

                            bool retVal = MetafileTempToClipboard(tempPath);
                            //Return to old update options
                            ReturnChangeUpdateOptions(changedUpdateTypes);

                            // The result of the clipboard transfer is returned only after the
                            // update options have been restored.
                            return retVal;
                        }
                        else
                        {
                            //show exception about metafile chart type
                            throw new ChartException(this, MessageType.CopyToClipboardFailed, EC.Copy_to_clipboard_cannot_copy_in_metafile_format_when_the_view_is_not_ViewXY_or_ViewPolar_or_ViewSmith, true);
                        }
                    }
            }
            // Reached when the raster save failed or the format matched no case.
            return false;
        }

        /// <summary>
        /// Copy chart graphics to the clipboard.
        /// </summary>
        /// <param name="format">Single image format to use.</param>
        /// <param name="antialiasOptions">Anti-aliasing options when rendering.</param>
        /// <param name="width">Width of the area that is copied in pixels.</param>
        /// <param name="height">Height of the area that is copied in pixels.</param>
        /// <param name="AllowScreenCoordinateChanges">When enabled (Default: true), the chart may change its relative screen scaling and container size while copying.</param>
        public bool CopyToClipboard(ClipboardImageFormat format, BitmapAntialiasOptions antialiasOptions, int width, int height, bool AllowScreenCoordinateChanges = true)
        {
            // Zero or negative sizes are rejected before any render or layout state is changed.
            if (width <= 0 || height <= 0)
                return false;

            if (!EnsureApplicationStateIsCorrect()) //ensure we can make a copy without exception
                return false;

            // rdxkc and rdxkb hold the current render width and height, which SetRenderSizeForSave
            // writes. They are kept here as the size to restore after the copy.
            int currentWidth = rdxkc;
            int currentHeight = rdxkb;
            // If the requested size already matches, no resize is needed: an 800x600 request on an
            // 800x600 chart goes straight to the unsized overload.
            if (currentWidth == width && currentHeight == height)
            {
                return CopyToClipboard(format, antialiasOptions); //Goes to other signature
            }

            // Uses the same mapping as the unsized overload, but Emf also maps here, because this
            // path renders the metafile itself.
            TargetImageFormat targetFormat = TargetImageFormat.Bmp;
            if (format == ClipboardImageFormat.Bmp)
            {
                targetFormat = TargetImageFormat.Bmp;
            }
            else if (format == ClipboardImageFormat.Gif)
            {
                targetFormat = TargetImageFormat.Gif;
            }
            else if (format == ClipboardImageFormat.Jpg)
            {
                targetFormat = TargetImageFormat.Jpg;
            }
            else if (format == ClipboardImageFormat.Png)
            {
                targetFormat = TargetImageFormat.Png;
            }
            else if (format == ClipboardImageFormat.Tif)
            {
                targetFormat = TargetImageFormat.Tif;
            }
            else if (format == ClipboardImageFormat.Emf)
            {
                targetFormat = TargetImageFormat.Emf;
            }

            bool changedTriggerGdiRender;
            ChartUpdateTypes suspendAndLockStates = ChartUpdateTypes.Sync;
            bool suspendAccessException = rdxml;
            // Returns the margin to restore and, through out parameters, the GDI render flag, the
            // suspend and lock states and the access-exception flag. These values are later passed
            // to Adjust or stored in the helper.
            Thickness margin = AdjustForCopyToClipboard(width, height, currentWidth, currentHeight, AllowScreenCoordinateChanges, null, targetFormat, out changedTriggerGdiRender, out suspendAndLockStates, out suspendAccessException);

            string emfTempPath = rdxkw;
            // The GDI render flag chosen by the adjustment is applied before the render pass
            // below.
            m_bTriggerGDIRender = changedTriggerGdiRender;
            // rdxpn is cleared before rendering; its value is what this method returns when the
            // wait below succeeds.
            rdxpn = false;
            rdxpo = antialiasOptions;
            rdxpr = format;
            // Map draw optimization is saved and switched off for the copy. Both branches below
            // restore it: at once, or later from the helper's m_optionRenderingOptimization.
            var renderingOptionsBackup = m_viewXY.m_map.m_drawOptimization; //backup rendering options
            m_viewXY.m_map.m_drawOptimization = Maps.Map.RenderingOptimization.None; //disable map rendering optimization
            // EvaluateSuspendUpdatingConditions is subscribed to OnRangeSetRestricted before the
            // copy is rendered.
            OnRangeSetRestricted += EvaluateSuspendUpdatingConditions;
            // The two-argument overload resizes the render surface to the copy size and renders
            // under a lock.
            AdjustForCopyToClipboard(width, height);
            // For Emf, the file whose path was read from rdxkw before rendering is moved to the
            // clipboard.
            if (format == ClipboardImageFormat.Emf)
                MetafileTempToClipboard(emfTempPath); //File that we created before

            // WaitOne(1) waits at most one millisecond. If the handle is signaled, the copy is
            // complete, so the map setting and the original size, margin and states are restored
            // at once.
            if (rdxpl.WaitOne(1))
            {
                m_viewXY.m_map.m_drawOptimization = renderingOptionsBackup; //restore
                // Adjust puts back the width, height and margin from before the copy, together
                // with the suspend and lock states.
                Adjust(currentWidth, currentHeight, margin, suspendAndLockStates, suspendAccessException);
                return rdxpn;
            }
            else
            {
                //Save information needed in events.
                rdxps = new copyToClipboardHelper()
                {
                    m_optionRenderingOptimization = renderingOptionsBackup,
                    m_optionWidth = currentWidth,
                    m_optionHeight = currentHeight,
                    m_optionMargin = margin,
                    m_optionSuspendAndLockStates = suspendAndLockStates,
                    m_optionSuspendAccessException = suspendAccessException,
                    m_bIsShallowEvaluation = false,
                    m_optionChangedTriggerGdiRender = changedTriggerGdiRender,
                    m_optionsSource = null,
                    m_image = antialiasOptions
                };
                // When the handle is not signaled, everything needed to restore the chart has been
                // stored in rdxps and the method reports false for now.
                return false;
            }
        }

        void AdjustForCopyToClipboard(int copyWidth, int copyHeight)
        {
            // The lock on rdxmj keeps the resize and the render together as one step.
            lock (rdxmj)
            {
                // rdxns is saved before the resize and render and set back afterwards, so the save
                // leaves its value unchanged.
                int resizeCount = rdxns;
                // Passing true prepares the render target surface at the copy size before
                // RenderForSave draws into it.
                SetRenderSizeForSave(copyWidth, copyHeight, true);
                RenderForSave();
                rdxns = resizeCount;
            }
        }

        internal void SetRenderSizeForSaveAndArrange(double widthPx, double heightPx, bool beginSave)
        {
            // The render surface is sized in pixels, but WPF layout works in device-independent
            // units, so the size is converted before Measure and Arrange. The layout then matches
            // the save surface.
            SetRenderSizeForSave(widthPx, heightPx, beginSave);
            double widthDip = DpiHelper.PxToDip(widthPx, true);
            double heightDip = DpiHelper.PxToDip(heightPx, false);
            this.Measure(new Size(widthDip, heightDip));
            this.Arrange(new Rect(0.0, 0.0, widthDip, heightDip));
        }

        void SetRenderSizeForSave(double widthPx, double heightPx, bool beginSave)
        {
            // beginSave chooses between preparing the surface for a save and ending the save.
            // Either way the size fields, viewport, layout state and render data are then updated.
            if (beginSave)
                m_rd.PrepareRenderTargetSurfaceForSave((int)widthPx, (int)heightPx);
            else
                m_rd.EndRenderingForSave((int)widthPx, (int)heightPx);

            // The cast truncates, so a width of 800.7 is stored as 800.
            rdxkc = (int)widthPx;
            rdxkb = (int)heightPx;
            UpdateViewportSize();
            UpdateLayoutState();
            InvalidateRenderData();
        }

        public void UpdatePixelAlignment()
        {
            // Sets rdxmy and then runs the size-changed tick directly instead of waiting for its
            // timer.
            rdxmy = true;
            controlSizeChangedTimer_Tick(this, this, 0, null);
        }

        /// <summary>
        /// Moves the content's TranslateTransform step by step until CalculatePixelAlignmentOffset
        /// reports an offset within 0.001 of zero. rdxmy is left true whenever another pass is
        /// needed or the transform was changed.
        /// </summary>
        void CalculatePixelAlignment()
        {
            bool dispatcherRequired = false;
            bool pixelReset = false;
            // Off the UI thread, with no rdxsp, or when rdxsp is no longer the Content, nothing is
            // calculated; rdxmy stays true so the alignment is tried again later.
            if (!this.Dispatcher.CheckAccess() || rdxsp == null || rdxsp != this.Content)
            {
                rdxmy = true;
                return;
            }

            // The first offset is calculated with true and each later one in the loop with false.
            PointFloat startingOffset = CalculatePixelAlignmentOffset(true).ToNaNPointF();
            // A NaN offset leaves the existing transform unchanged.
            if (float.IsNaN(startingOffset.X) || float.IsNaN(startingOffset.Y))
            {
                //Failure to calculate correct pixel offset, do not change the value.
                rdxmy = true;
                return;
            }

            var g = rdxsp.RenderTransform as TranslateTransform;
            PointFloat backupXY;
            backupXY = new PointFloat();
            int timeout = 0;
            // The loop runs until both offset components are within the 0.001 tolerance, and each
            // pass recalculates the offset after the transform has moved.
            for (float speed = 0.001f; !startingOffset.IsZero(speed); startingOffset = CalculatePixelAlignmentOffset(false).ToNaNPointF())
            {
                if (g == null)
                {
                    // With no transform yet, one is created from the negated offset scaled by
                    // rdxmv and rdxmw and reduced modulo 1. For an X offset of 0.5 with rdxmv of
                    // 1, X becomes -0.5. The loop then ends, because the new transform has not
                    // been laid out yet.
                    rdxsp.RenderTransform = g = new TranslateTransform(-startingOffset.X / rdxmv % 1.0f, -startingOffset.Y / rdxmw % 1.0f);
                    dispatcherRequired = true;
                    break;
                }
                else
                {
                    backupXY.X = (float)g.X;
                    backupXY.Y = (float)g.Y;
                    // An axis moves only when its own offset is at least the tolerance. For g.X of
                    // 0.2, an offset of 0.3 and rdxmv of 1, X becomes (0.2 - 0.3) % 1 = -0.1.
                    if (Math.Abs(startingOffset.X) >= speed)
                        g.X = (g.X - startingOffset.X / rdxmv) % 1.0f;
                    if (Math.Abs(startingOffset.Y) >= speed)
                        g.Y = (g.Y - startingOffset.Y / rdxmw) % 1.0f;

                    // rdxmz keeps the last offset that was measured.
                    rdxmz = startingOffset;
                    //safety
                    if (++timeout >= 3)
                    {
                        // After three passes without convergence, rdxmz is set to NaN, the
                        // transform goes back to zero and a warning is raised; pixelReset stops
                        // the second warning below.
                        rdxmz.Y = rdxmz.X = float.NaN;

                        g.X = g.Y = 0.0;
                        dispatcherRequired = true;
                        ChangeNoticed(MessageSeverity.Warning, MessageType.Unknown, this, EC.Failure_to_determine_correct_pixel_offset_for_half_pixel_offset_Pixel_graphics_might_show_offset, new StackTrace().ToString(), false, null);
                        //Failure count - go for zero offset.
                        m_bWasCorrectOnLastRun = false;
                        pixelReset = true;
                        break;
                    }
                }
            }

            // rdxmy becomes true only when the loop created a transform or reset it to zero.
            rdxmy = dispatcherRequired;

            // Reached only when the transform was created during this call, so the offset is kept
            // but alignment is not yet confirmed.
            if (rdxmy && !pixelReset)
            {
                m_bWasCorrectOnLastRun = false;

                //Failure with normal step size, but do not reset offset.
                ChangeNoticed(MessageSeverity.Warning, MessageType.Unknown, this, EC.Failure_to_determine_correct_pixel_offset_for_half_pixel_offset_Pixel_graphics_might_show_offset, new StackTrace().ToString(), false, null);
            }
        }

        /// <summary>
        /// Sends the key and the current modifiers to the handler of the active view, then to every
        /// scroll bar; ViewPolar and ViewSmith get no key events here.
        /// </summary>
        void lightningChartUltimate_PreviewKeyDown(object eventSource, KeyEventArgs eventArgs)
        {
            // The key is translated before the disposed check, and nothing else runs after
            // disposal.
            KeyboardButton KeyboardButton = eventArgs.Key.translateToReKeyboardButton();

            if (m_bDisposed)
                return;

            KeyboardModifierKeys KeyboardModifierKeys = getCurrentKeyboardModifierKeys();

            if (m_chartType == ActiveView.ViewXY)
                m_viewXY.HandleKeyboardInput(KeyboardButton, KeyboardModifierKeys, KeyboardEventType.KeyUp);
            else if (m_chartType == ActiveView.View3D)
                m_view3D.ProcessKeyboardInput(KeyboardButton, KeyboardModifierKeys, KeyboardEventType.KeyUp);
            else if (m_chartType == ActiveView.ViewPie3D)
                m_viewPie3D.ProcessKeyboardInput(KeyboardButton, KeyboardModifierKeys, KeyboardEventType.KeyUp);

            foreach (HorizontalScrollBar s in this.m_listHorizontalScrollBars)
                s.HandleKeyboardInput(KeyboardButton, KeyboardModifierKeys, KeyboardEventType.KeyUp);
            foreach (VerticalScrollBar s in this.m_listVerticalScrollBars)
                s.HandleKeyboardInput(KeyboardButton, KeyboardModifierKeys, KeyboardEventType.KeyUp);
        }

        /// <summary>
        /// F1XY to F10XY map to 1 to 10, so F7XY gives 7. F11XY and F12XY map to the Pie3D and
        /// Smith feature numbers, and any other key gives 0.
        /// </summary>
        int KeyboardButtonToFeatureModuleNumber(KeyboardButton KeyboardButton)
        {
            switch (KeyboardButton)
            {
                case KeyboardButton.F1XY:
                    return 1;
                case KeyboardButton.F2XY:
                    return 2;
                case KeyboardButton.F3XY:
                    return 3;
                case KeyboardButton.F4XY:
                    return 4;
                case KeyboardButton.F5XY:
                    return 5;
                case KeyboardButton.F6XY:
                    return 6;
                case KeyboardButton.F7XY:
                    return 7;
                case KeyboardButton.F8XY:
                    return 8;
                case KeyboardButton.F9XY:
                    return 9;
                case KeyboardButton.F10XY:
                    return 10;
                case KeyboardButton.F11XY:
                    return FeatureNumberViewPie3D;
                case KeyboardButton.F12XY:
                    return FeatureNumberViewSmith;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Routes key-down events the same way as the preview handler; here both scroll-bar lists
        /// are checked for null before they are enumerated.
        /// </summary>
        void lightningChartUltimate_KeyDown(object eventSource, KeyEventArgs eventArgs)
        {
            KeyboardButton KeyboardButton = eventArgs.Key.translateToReKeyboardButton();

            if (m_bDisposed)
                return;

            KeyboardModifierKeys KeyboardModifierKeys = getCurrentKeyboardModifierKeys();

            if (m_chartType == ActiveView.ViewXY)
                m_viewXY.HandleKeyboardInput(KeyboardButton, KeyboardModifierKeys, KeyboardEventType.KeyDown);
            else if (m_chartType == ActiveView.View3D)
                m_view3D.ProcessKeyboardInput(KeyboardButton, KeyboardModifierKeys, KeyboardEventType.KeyDown);
            else if (m_chartType == ActiveView.ViewPie3D)
                m_viewPie3D.ProcessKeyboardInput(KeyboardButton, KeyboardModifierKeys, KeyboardEventType.KeyDown);

            if (this.m_listHorizontalScrollBars != null)
            {
                foreach (HorizontalScrollBar s in this.m_listHorizontalScrollBars)
                    s.HandleKeyboardInput(KeyboardButton, KeyboardModifierKeys, KeyboardEventType.KeyDown);
            }
            if (this.m_listVerticalScrollBars != null)
            {
                foreach (VerticalScrollBar s in this.m_listVerticalScrollBars)
                    s.HandleKeyboardInput(KeyboardButton, KeyboardModifierKeys, KeyboardEventType.KeyDown);
            }
        }

        internal PointFloatXY PointToScreen2(PointFloatXY point)
        {
            // The screen point is cast to int, which truncates toward zero: 10.7 becomes 10 and
            // -3.5 becomes -3.
            Point p = this.PointToScreen(new Point(point.X, point.Y));
            return new PointFloatXY((float)(int)p.X, (float)((int)p.Y));
        }

        internal PointFloatXY PointFromScreen2(PointFloatXY Pt)
        {
            //Screen coordinates to this
            Point p = this.PointFromScreen(new Point(Pt.X, Pt.Y));
            // PointFromScreen returns device-independent units, so the result is converted back to
            // pixels to match the chart's coordinates.
            return new PointFloatXY((float)DpiHelper.DipToPx(p.X, true), (float)DpiHelper.DipToPx(p.Y, false));
        }

        internal void SetCursor(System.Windows.Input.Cursor cr)
        {
            // The cursor is set only when it differs from the current one.
            if (this.Cursor != cr)
                this.Cursor = cr;
        }

        private void lightningChartUltimate_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (m_bDisposed)
                return;

            // The wheel is ignored when interaction is off, or when it requires focus and the
            // chart is not focused.
            if (!this.m_chartOptions.m_bAllowUserInteractionWithInteractionDevice || (this.m_chartOptions.m_bWheelRequiresFocus && !this.IsFocused))
                return;

            UserInteractiveDeviceEventArgs ee = e.translateToReEventArgsInChart(this, UserInteractiveDeviceEventType.WheelScrolled);
            // The event is marked handled before dispatch, so it does not reach parent elements
            // even when nothing changes.
            e.Handled = true;

            foreach (HorizontalScrollBar s in this.m_listHorizontalScrollBars)
            {
                s.HandleUserInteraction(ee, UserInteractiveDeviceEventType.WheelScrolled, ReEventSource.MainMouseWheelMove, true, false, false);
                // A scroll bar that ended in the ReScrolled state triggers the size-changed tick
                // so the layout is updated.
                if (s.m_positionState == ScrollBarBase.ScrollBarMode.ReScrolled) // if shifted by scrolling, update
                    controlSizeChangedTimer_Tick(this, s, 512u, "");
            }
            foreach (VerticalScrollBar s in this.m_listVerticalScrollBars)
            {
                s.HandleUserInteraction(ee, UserInteractiveDeviceEventType.WheelScrolled, ReEventSource.MainMouseWheelMove, true, false, false);
                if (s.m_positionState == ScrollBarBase.ScrollBarMode.ReScrolled) // if shifted by scrolling, update
                    controlSizeChangedTimer_Tick(this, s, 512u, "");
            }

            // The view's WheelScrolled result decides whether the control is invalidated.
            bool changed = false;
            switch (this.m_chartType)
            {
                case ActiveView.View3D:
                    changed = m_view3D.WheelScrolled(ee, this);
                    break;
                case ActiveView.ViewPie3D:
                    changed = m_viewPie3D.WheelScrolled(ee, this);
                    break;
                case ActiveView.ViewXY:
                    changed = m_viewXY.WheelScrolled(ee, this);
                    break;
                case ActiveView.ViewPolar:
                    changed = m_viewPolar.WheelScrolled(ee, this);
                    break;
                case ActiveView.ViewSmith:
                    changed = m_viewSmith.WheelScrolled(ee, this);
                    break;
            }

            if (changed)
                base.InvalidateVisual();
        }

        void focusOutView()
        {
            // Pending click flags are cleared. Setting rdxks to int.MinValue makes the next mouse
            // move differ from the last processed position, so OnMouseMove does not skip it.
            rdxsu = false;
            rdxsv = false;
            rdxks = new Double2(int.MinValue, int.MinValue);
            if (rdxiy != null)
                rdxiy.ResetMouseState();
            // Any per-mouse state held by rdxiy is reset first, and then the chart is redrawn.
            InvalidateChart();
        }

        private void lightningChartUltimate_MouseLeave(object sender, MouseEventArgs e)
        {
            // A leave raised while mouse capture is changing is postponed; OnMouseUp handles it
            // through m_bFireMouseLeaveEvent once capture is settled.
            if (m_bMouseCaptureChanging)
                m_bFireMouseLeaveEvent = true;
            else
                focusOutViewOnMouseLeave();
        }

        void focusOutViewOnMouseLeave()
        {
            // rdxpu marks a leave that MouseEnter checks for. The view loses focus only if the
            // stored snapshot rdxpt is outside the chart.
            rdxpv = false;
            rdxpu = true;
            if (!rdxpt.IsInside())
                focusOutView();
        }

        private void lightningChartUltimate_MouseEnter(object sender, MouseEventArgs e)
        {
            MousePositionSnapshot position = new MousePositionSnapshot(e.translateToReEventArgsInChart(this, UserInteractiveDeviceEventType.Moved));
            rdxpv = true;
            // After a recorded leave, entering at the same snapshot position but outside, or at
            // any different position, drops the focus state.
            if (rdxpu)
            {
                rdxpu = false;
                if (rdxpt == position)
                {
                    if (!position.IsInside())
                    {
                        focusOutView();
                        return;
                    }
                }
                else
                {
                    focusOutView();
                    DebugLog.Write("Mouse entered at a different position.");
                }
            }
        }

        void ProcessUserInteraction(UserInteractiveDeviceEventArgs args)
        {
            // The position is stored before dispatch; only the view that m_chartType selects
            // receives the event.
            storeMousePosition(args);
            switch (m_chartType)
            {
                case ActiveView.ViewXY:
                    m_viewXY.HandleUserInteraction(args, args.EventType, this);
                    break;
                case ActiveView.ViewPolar:
                    m_viewPolar.HandleUserInteraction(args, args.EventType, this);
                    break;
                case ActiveView.ViewSmith:
                    m_viewSmith.HandleUserInteraction(args, args.EventType, this);
                    break;
                case ActiveView.View3D:
                    m_view3D.HandleUserInteraction(args, args.EventType, this);
                    break;
                case ActiveView.ViewPie3D:
                    m_viewPie3D.HandleUserInteraction(args, args.EventType, this);
                    break;
            }
        }

        protected override void OnMouseMove(MouseEventArgs eventArgs)
        {
            if (m_bDisposed)
                return;

            // The first move after a capture change is marked handled, but it is still processed
            // below.
            if (m_bMouseCaptureChanging)
            {
                m_bMouseCaptureChanging = false;
                eventArgs.Handled = true;
            }

            // When either rdxss or rdxsr is set, one move is dropped and both flags are cleared.
            if (rdxss || rdxsr)
            {
                DebugLog.WriteFormat(EC.Ignored_because_of_recent_loss_of_focus, new object[] { DateTime.Now.ToString() });
                rdxss = false;
                rdxsr = false;
                return;
            }

            //Ignore mouse hovering
            if (!m_chartOptions.m_bAllowUserInteractionWithInteractionDevice)
                return;

            UserInteractiveDeviceEventArgs ee = eventArgs.translateToReEventArgsInChart(this, UserInteractiveDeviceEventType.Moved);

            storeMousePosition(ee);

            // storeMousePosition has just written rdxmb; if it equals rdxks, the last processed
            // position, the move is a duplicate and is skipped.
            if (rdxmb == rdxks)
                return;
            rdxks = rdxmb;

            ProcessUserInteraction(ee);
        }

        bool doNewMouseMoveButtonDownUpDoubleClickNow(PointFloat moveAt, uint setDistance)
        {
            PointFloat saved;
            saved = new PointFloat();
            // True only when rdxoh has a backup point for setDistance and that point equals
            // moveAt.
            return rdxoh.TryGetBackupAtMovingTo(setDistance, ref saved) && saved == moveAt;
        }

        protected override void OnMouseDown(MouseButtonEventArgs eventArgs)
        {
            if (m_bDisposed)
                return;

            // Pressed state, the button-down event, Handled and focus are all set before the
            // interaction check, so they happen even when interaction is disabled.
            rdxme = MouseButtonAction.Pressed;
            RaiseMouseButtonDown(eventArgs);
            eventArgs.Handled = true;
            this.Focus();

            if (!m_chartOptions.m_bAllowUserInteractionWithInteractionDevice)
                return;

            rdxmc = eventArgs;
            UserInteractiveDeviceEventArgs ee = eventArgs.translateToReEventArgsInChart(this, UserInteractiveDeviceEventType.ButtonDown);
            // isMouseDown stores the point in rdxma instead of rdxmb, so the press point is kept
            // apart from move positions.
            storeMousePosition(ee, true);

            // m_bMouseCaptureChanging is set around CaptureMouse so that a MouseLeave raised by
            // the capture change is postponed.
            if (!this.IsMouseCaptured)
            {
                m_bMouseCaptureChanging = true;
                this.CaptureMouse();
                m_bMouseCaptureChanging = false;
            }

            // rdxsu is set only for a single click; a second press with ClickCount 2 raises no
            // click on release.
            rdxsu = eventArgs.ClickCount == 1;
            ProcessUserInteraction(ee);
        }

        protected override void OnMouseUp(MouseButtonEventArgs eventArgs)
        {
            if (m_bDisposed)
                return;

            rdxme = MouseButtonAction.Released;

            // Axes still in a scaling continuation return to Idle and are marked Changed, whatever
            // the interaction setting is.
            if (this.m_viewXY.m_listXAxes != null)
            {
                foreach (AxisX axis in this.m_viewXY.m_listXAxes)
                {
                    if (axis.m_scalingContinuation != AxisXYBase.ScalingContinuationState.Idle)//was mouse down or mouse up
                    {
                        axis.m_scalingContinuation = AxisXYBase.ScalingContinuationState.Idle;
                        axis.m_scaleChangeState = AxisXYBase.ScaleChangeState.Changed;
                    }
                }
            }
            if (this.m_viewXY.m_listYAxes != null)
            {
                foreach (AxisY axis in this.m_viewXY.m_listYAxes)
                {
                    if (axis.m_scalingContinuation != AxisXYBase.ScalingContinuationState.Idle)//was mouse down or mouse up
                    {
                        axis.m_scalingContinuation = AxisXYBase.ScalingContinuationState.Idle;
                        axis.m_scaleChangeState = AxisXYBase.ScaleChangeState.Changed;
                    }
                }
            }

            rdxmd = eventArgs;
            UserInteractiveDeviceEventArgs ee = eventArgs.translateToReEventArgsInChart(this, UserInteractiveDeviceEventType.ButtonUp);

            // Capture is released only once neither the left nor the right button is still
            // pressed.
            if (this.IsMouseCaptured && ee.IsLeftOrRightButtonPressed() == false)
            {
                m_bMouseCaptureChanging = true;
                this.ReleaseMouseCapture();
                m_bMouseCaptureChanging = false;
            }

            if (!this.m_chartOptions.m_bAllowUserInteractionWithInteractionDevice)
                return;

            storeMousePosition(ee);

            // A pending single click runs the click handler first; the event stored in rdxpz is
            // raised only if that handler left the event unhandled.
            if (this.rdxsu)
            {
                this.LightningChart_MouseClick(this, eventArgs);
                if (!eventArgs.Handled)
                    this.raiseSimpleEvent(rdxpz, new object[] { this, eventArgs });
                this.rdxsu = false;
            }

            RaiseMouseButtonUp(eventArgs);
            eventArgs.Handled = true;

            ProcessUserInteraction(ee);

            // A secondary button opens the context menu after the view has processed the release.
            if (ee.IsButtonDown(UserInteractiveDeviceButton.Secondary))
            {
                triggerContextMenu();
            }

            // A leave postponed during the capture change is handled here, after capture is
            // released.
            if (m_bFireMouseLeaveEvent)
            {
                focusOutViewOnMouseLeave();
                m_bFireMouseLeaveEvent = false;
            }
        }

        private void triggerContextMenu()
        {
            if (this.ContextMenu != null)
            {
                // The placement target anchors the menu to the chart before it opens.
                this.ContextMenu.PlacementTarget = this;
                this.ContextMenu.IsOpen = true;
            }
        }

        private void LightningChart_MouseClick(object sender, MouseButtonEventArgs e)
        {
            if (m_bDisposed)
                return;

            UserInteractiveDeviceEventArgs ee = null;

            // In trial status, a click inside rdxlt calls badLicense; which message is used
            // depends on whether rdxls is at most 5.
            if (rdxlq != null)
                if (rdxok != null && rdxok.Status == ReActivationStatus.Trial)
                {
                    ee = e.translateToReEventArgsInChart(this, UserInteractiveDeviceEventType.ButtonClicked);
                    if (rdxlt.Contains((float)ee.Position.X, (float)ee.Position.Y))
                    {
                        if (rdxls <= 5)
                        {
                            badLicense("Please license with PRO version for 30 day licensing time.");
                        }
                        else
                        {
                            badLicense("Please license your Lightning Wpf Chart (MVVM).");
                        }
                    }
                }

            if (!m_chartOptions.m_bAllowUserInteractionWithInteractionDevice)
                return;

            if (this.rdxsv)
            {
                this.rdxsv = false;
            }

            // The event args built for the trial check are reused; otherwise they are created
            // here.
            if (ee == null) ee = e.translateToReEventArgsInChart(this, UserInteractiveDeviceEventType.ButtonClicked);
            ProcessUserInteraction(ee);
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs eventArgs)
        {
            if (m_bDisposed)
                return;

            if (!this.m_chartOptions.m_bAllowUserInteractionWithInteractionDevice)
                return;

            // A double-click is routed as ButtonDoubleClicked through the same dispatch as other
            // events.
            UserInteractiveDeviceEventArgs ee = eventArgs.translateToReEventArgsInChart(this, UserInteractiveDeviceEventType.ButtonDoubleClicked);

            ProcessUserInteraction(ee);
        }

        internal Double2 storeMousePosition(UserInteractiveDeviceEventArgs args, bool isMouseDown = false)
        {
            //Flipping support so Point is right in WPF coordinates
            double px;
            // With right-to-left flow, X is mirrored against the render width rdxkc: a width of
            // 800 and an X of 100 give 700.
            if (this.FlowDirection == System.Windows.FlowDirection.RightToLeft)
            {
                px = rdxkc - args.Position.X;
            }
            else
            {
                px = args.Position.X;
            }

            // Press points go to rdxma and all other events to rdxmb; the mirrored point is also
            // returned to the caller.
            if (isMouseDown)
            {
                rdxma = new Double2(px, args.Position.Y);
            }
            else
            {
                rdxmb = new Double2(px, args.Position.Y);
            }

            return new Double2(px, args.Position.Y);
        }
    }
}

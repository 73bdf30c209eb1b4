/*
 * Renders one frame of the chart control. RenderFrame takes the render lock and decides whether a
 * frame may and should be drawn now. It then draws either through a GDI renderer that writes to a
 * file, bitmap or metafile, or through the device renderer. Afterwards it delivers queued events,
 * image copies and completion notifications. A do { } while (false) block turns each early exit
 * into a break to one shared cleanup, which resets the render state and releases the lock. Frame
 * pacing uses GetTickDifference to compare Environment.TickCount values across their wrap, plus a
 * running error term that corrects the wait before the next frame.
 */
using System;
using System.Threading;
using System.Windows;
using Arction.RenderingDefinitions;

namespace Arction.Wpf.ChartingMVVM
{
    partial class LightningChart
    {
        #region new

        #region newer new

        /// <summary>
        /// Main function; renders the frame and copies the image when requested.
        /// </summary>
        private void RenderFrame()
        {
            // This flag stays true through every early exit. Only a frame that runs all the way to
            // the RenderingFinished step clears it again.
            mbFrameRequested = true;
            // The OIT flag is cleared at the start of every call. The two-pass blend near the end
            // of the frame therefore runs only if the flag turns true while this frame's content
            // is being rendered.
            mbRenderWithBlendOIT = false;

            // When the render lock is already held, this call never renders. If the render thread
            // is not RUNNING, the lock is released here, and in NOT_INITIALIZED state device
            // recovery is started through HandleDeviceLost.
            if (mRenderThreadLock.IsHeld)
            {
                if (mRenderThreadState != RENDER_THREAD_STATE.RUNNING)
                {
                    mRenderThreadLock.Exit();

                    if (mRenderThreadState == RENDER_THREAD_STATE.NOT_INITIALIZED)
                    {
                        HandleDeviceLost();
                    }
                }

                return;
            }

            // bLockTaken reports whether the lock was actually taken. If it was not, or if the
            // attempt throws, the call returns without drawing and without touching any render
            // state.
            try
            {
                bool bLockTaken = false;
                mRenderThreadLock.TryEnter(ref bLockTaken);
                if (!bLockTaken)
                {
                    return;
                }
            }
            catch
            {
                return;
            }

            // bLockReleased records that the normal finish already released the lock, so the
            // cleanup after the loop does not release it a second time. Each break inside the
            // do/while(false) block below jumps straight to that cleanup.
            bool bLockReleased = false;
            do
            {
                #region Don't render if we are disposed or disposing

                // A disposed or disposing chart only raises a warning carrying the current stack
                // trace. Nothing is drawn and the lock is released by the cleanup after the loop.
                if (m_bDisposed || m_bDisposing)
                {
                    RaiseChartMessage(
                        MessageSeverity.Warning,
                        MessageType.DisposedObjectAction,
                        this,
                        Helper_VariousStrings.StringTable.rctkw,
                        new System.Diagnostics.StackTrace().ToString(),
                        false,
                        null
                    );

                    break;
                }

                #endregion

                UpdateRenderVariables();

                // A frame is turned away in four cases. These are: rendering is suspended; a
                // BeforeRendering handler is running (the hosting counter is nonzero); a precise
                // frame-skip timer has been armed but has not fired yet; or another frame is
                // already in RENDERING state.
                if (mbRenderingSuspended
                    || miHostingRenderSession != 0
                    || (mbIndTimedFrame && false == mbTimedFrameFired)
                    || mRenderState == RENDER_STATE.RENDERING)
                {
                    break;
                }

                #region Check if events need to be launched and do so if needed

                // Pending events are flushed before drawing when this is requested, and also while
                // the render thread has not been initialized yet.
                if (mbFireEventsBeforeRendering || mRenderThreadState == RENDER_THREAD_STATE.NOT_INITIALIZED)
                {
                    FirePendingEvents();
                }

                #endregion

                #region Stop rendering

                if (m_bFireRenderTimer)
                {
                    StopRenderTimer();
                }

                #endregion

                #region Setup bool if we are currently using GDI render engine

                // GDI mode in the XY render options forces the GDI branch below and switches the
                // render target to a metafile.
                bool bEvalActivetedAndUsingGDI = false;

                if (null != m_renderOptions && null != m_renderOptions.m_renderOptionsViewXY)
                {
                    bEvalActivetedAndUsingGDI = m_renderOptions.m_renderOptionsViewXY.m_bGDIRendering;
                }

                #endregion

                #region Check/update evaluation status

                int iEval = 0;
                // CheckLicense returns success and an evaluation code in iEval. On the first
                // failure after a success, the start tick is stored; later failures keep that
                // tick, so the grace window below is measured from the first failure of a run.
                if (CheckLicense(out iEval))
                {
                    mbLicensingErrorStarted = false;
                }
                else if (false == mbLicensingErrorStarted)
                {
                    mbLicensingErrorStarted = true;
                    miNumberOfTicksSinceExpirationCheckStarted = GetTickCount();
                }
                int iStatus = m_licenceKeyInfo != null ? m_licenceKeyInfo.Status : 0;

                // For the first 4000 ms of a failure run, status is forced to 1 and iEval to 0, so
                // content is still drawn normally. After that, iEval becomes WM_PAINT and a
                // warning is raised on every frame while the failure lasts.
                if (mbLicensingErrorStarted)
                {
                    if (4000 >= GetTickDifference(GetTickCount(), miNumberOfTicksSinceExpirationCheckStarted))
                    {
                        iStatus = 1;
                        iEval = 0;
                    }
                    else
                    {
                        lock (miLicensingNotifyLock)
                        {
                            iEval = WM_PAINT; // Show trial period expired watermark
                            RaiseChartMessage(MessageSeverity.Warning,
                            MessageType.LicensingError,
                            Helper_VariousStrings.StringTable.eyaeg,
                            String.Format(Helper_VariousStrings.StringTable.eydvv, miLicensingErrorNumber),
                            "",
                            false,
                            null);
                        }
                    }
                }

                // A nonzero licensing error number sets iEval to WM_PAINT and raises a recoverable
                // error. This is skipped when licensing errors are disabled or when iEval is
                // already nonzero from the steps above.
                if (false == mbLicensingErrorDisabled && 0 == iEval && 0 != miLicensingErrorNumber)
                {
                    lock (miLicensingNotifyLock)
                    {
                        iEval = WM_PAINT; // Show trial period expired watermark
                        RaiseChartMessage(MessageSeverity.RecoverableError,
                            MessageType.LicensingError,
                            Helper_VariousStrings.StringTable.eyaeg,
                            String.Format(Helper_VariousStrings.StringTable.eydxd, miLicensingErrorNumber),
                            "",
                            false,
                            null);
                    }
                }

                // With licensing errors disabled, iEval becomes WM_PAINT once more than 4000 ms
                // have passed since miNumberOfTicksSinceWatermarkShown. Inside that window, an
                // iEval equal to FeatureNumberTraderPro is cleared to 0 instead.
                if (mbLicensingErrorDisabled)
                {
                    if (GetTickDifference(GetTickCount(), miNumberOfTicksSinceWatermarkShown) > 4000)
                    {
                        lock (miLicensingNotifyLock)
                        {
                            iEval = WM_PAINT; // Show trial period expired watermark
                            RaiseChartMessage(MessageSeverity.Warning,
                            MessageType.LicensingError,
                            Helper_VariousStrings.StringTable.eyaeg,
                            String.Format(Helper_VariousStrings.StringTable.eydvv, miLicensingErrorNumber),
                            "",
                            false,
                            null);
                        }
                    }
                    if (iEval == FeatureNumberTraderPro && GetTickDifference(GetTickCount(), miNumberOfTicksSinceWatermarkShown) < 4000)
                    {
                        iEval = 0; // Don't show any watermark
                    }
                }

                #endregion

                #region Setup render target type

                // The WPF render target is used unless GDI mode forces a metafile target.
                ActiveRenderTarget rdType = mActiveRenderTargetWPF;
                if (bEvalActivetedAndUsingGDI)
                {
                    rdType = ActiveRenderTarget.RenderMetafile;
                }

                #endregion

                #region Clear color, GDI rendering for SVG, emf, bitmap or metafile

                // This ARGB value is handed to the round-view GDI engine as its clear colour. It
                // is black unless a background fill exists, in which case the fill colour is used.
                this.m_iColorRenderDeviceClear = ColorRD.Black.ToArgb();

                if (m_fillBackground != null)
                {
                    this.m_iColorRenderDeviceClear = m_fillBackground.WPFColor.ToArgb();
                }

                // bUsingGDI is reset on every frame and set again only after the round-view GDI
                // engine has been prepared and reports itself usable.
                bUsingGDI = false;
                if (bEvalActivetedAndUsingGDI || m_bTriggerGDIRender)
                {
                    // The GDI branch runs only with a status above 0, iEval of at most 2 and a
                    // view core present. A view core without a WPF view is constructed on demand
                    // first.
                    if (m_licenceKeyInfo.Status > 0 // Licensed or evaluation on
                        && iEval <= 2
                        && m_lightningViewCore != null)
                    {
                        if (m_lightningViewCore.wpfView == null)
                        {
                            m_lightningViewCore.Construct(this);
                        }

                        // When output size checking is on and the size stored by the previous
                        // frame is rejected, the frame is abandoned before any layout state
                        // changes.
                        if (mbCheckOutputSize && false == CheckOutputSize(miControlWidthForSVG, miControlHeightForSVG))
                        {
                            break;
                        }

                        // The current control size is stored for the next size check and for later
                        // SVG or metafile output.
                        miControlWidthForSVG = miControlSizeWidth;
                        miControlHeightForSVG = miControlSizeHeight;
                        UpdateLayoutState(true);

                        // XY charts are drawn entirely by GDIRendererXY in this branch. It ends
                        // the frame with a break or a rethrow and never continues to the device
                        // renderer.
                        if (m_chartType == ActiveView.View2D && m_viewXY != null)
                        {
                            #region View2D

                            // Without at least one X axis and one Y axis nothing can be drawn. The
                            // trigger is cleared, the state returns to IDLE and Rendering
                            // listeners are notified as if the frame had finished.
                            if (m_viewXY.m_listXAxes == null || m_viewXY.m_listXAxes.Count < 1
                                    || m_viewXY.m_listYAxes == null || m_viewXY.m_listYAxes.Count < 1)
                            {
                                m_bTriggerGDIRender = false;
                                lock (mRenderStateLock)
                                {
                                    mRenderState = RENDER_STATE.IDLE;
                                }
                                miEffectTimerValue = 0;
                                if (mRenderThreadIsExecuting && Rendering != null)
                                {
                                    Rendering();
                                }
                                break;
                            }

                            // A bitmap target is opened and initialized before drawing. The
                            // finally block below closes it again whatever the outcome.
                            if (rdType == ActiveRenderTarget.RenderBitmap)
                            {
                                BeginBitmapRendering();
                                InitializeBitmapTarget();
                            }

                            // The XY renderer is kept across frames. It is rebuilt only when the
                            // target type or output file name differs from the ones it was created
                            // with.
                            if (mGDIRendererXY == null
                                || mGDIRendererXY.RenderTarget != rdType
                                || mGDIRendererXY.FileName != msGDIFileName)
                            {
                                mGDIRendererXY = new GDIRendererXY(this, rdType, msGDIFileName);
                            }

                            try
                            {
                                RenderWithGDI(mGDIRendererXY);
                            }
                            catch (ChartException ex)
                            {
                                // Only a cancelled SVG export is absorbed: progress is reported
                                // back to 0, the partial file is deleted and the state goes to
                                // IDLE. Any other chart exception releases the render lock before
                                // rethrowing, because a throw bypasses the cleanup after the loop.
                                if (ex.ExceptionInfo.ChartMessageInfo.MessageType != MessageType.CancelSVGRendering)
                                {
                                    if (mRenderThreadLock.IsHeld)
                                    {
                                        mRenderThreadLock.Exit();
                                    }
                                    throw;
                                }

                                RaiseSvgProgress(this, this, 0u, "");
                                ChartTools.DeleteFileSafe(msGDIFileName);
                                lock (mRenderStateLock)
                                {
                                    mRenderState = RENDER_STATE.IDLE;
                                }
                            }
                            finally
                            {
                                // Runs after success, cancellation or rethrow alike. The bitmap
                                // session is therefore closed, the GDI trigger cleared and the
                                // layout state updated even when the exception escapes.
                                if (rdType == ActiveRenderTarget.RenderBitmap)
                                {
                                    EndBitmapRendering();
                                }
                                m_bTriggerGDIRender = false;
                                if (mRenderThreadIsExecuting && Rendering != null)
                                {
                                    Rendering();
                                }
                                UpdateLayoutState(true);
                            }

                            miEffectTimerValue = 0;
                            break;

                            #endregion
                        }

                        // Polar and Smith views prepare their GDI engine here but do not break, so
                        // the frame goes on to the device renderer below. RenderRound runs only
                        // when the GDI trigger is set.
                        if (m_lightningViewCore is Views.ViewRound.ViewRoundBase)
                        {
                            #region ViewPolar, ViewSmith

                            if (rdType == ActiveRenderTarget.RenderBitmap)
                            {
                                BeginBitmapRendering();
                                InitializeBitmapTarget();
                            }

                            // The round-view engine is created and initialized once. On later
                            // frames it is only retargeted to the current file name and target
                            // type.
                            if (m_reGDI == null)
                            {
                                m_reGDI = new Arction.RenderingEngineGDI.RenderingEngineGDI(this, rdType, msGDIFileName);

                                EngineInitSettings engineSettings = GetEngineInitSettings();
                                m_reGDI.Initialize(this, engineSettings);

                                // Do not use MWClippingOptimization in round view types
                                m_reGDI.AllowClipOptimization =
                                    !(m_lightningViewCore is Views.ViewRound.ViewRoundBase);
                            }
                            else
                            {
                                m_reGDI.fileName = msGDIFileName;
                                m_reGDI.RenderTarget = rdType;
                            }

                            m_reGDI.iClearColor = m_iColorRenderDeviceClear;

                            // The engine receives the current scale factor on every frame, so a
                            // changed scaling reaches it without rebuilding it.
                            m_reGDI.ScaleRatio = new PointFloat(mScaleFactor.X, mScaleFactor.Y);

                            if (m_bTriggerGDIRender)
                            {
                                m_reGDI.RenderRound();
                            }

                            // An engine that reports itself unusable ends the call with
                            // RenderDeviceCreateFailed. The lock is released first because the
                            // throw skips the cleanup after the loop.
                            if (false == m_reGDI.Usable)
                            {
                                if (mRenderThreadLock.IsHeld)
                                {
                                    mRenderThreadLock.Exit();
                                }
                                throw new ChartException(
                                    this,
                                    MessageType.RenderDeviceCreateFailed,
                                    Helper_VariousStrings.StringTable.dczfo,
                                    true);
                            }

                            bUsingGDI = true;

                            #endregion
                        }

                        UpdateLayoutState(true);
                    }
                }
                #endregion

                // Pending changes are applied before pacing and drawing, so this frame sees them.
                ProcessPendingChanges();

                #region Check how much time to wait for next frame

                // iStartTick is the reference for frame pacing. Once drawing goes ahead, it
                // becomes miLastRenderStartTick, and the frame time at the end is measured from
                // it.
                int iStartTick = GetTickCount();

                bool bWatermarkMode = false;

                // Pacing and the go/no-go decision run under mRenderStateLock. A break inside this
                // lock leaves the do/while, and the lock statement releases the lock on the way
                // out.
                lock (mRenderStateLock)
                {
                    // In RECOVERY the call pauses 10 ms and checks the device. If the device still
                    // does not report OK, the frame ends with the state unchanged; an OK device
                    // returns the thread to RUNNING. Without a device the state stays RECOVERY and
                    // the frame continues.
                    if (RENDER_THREAD_STATE.RECOVERY == mRenderThreadState)
                    {
                        ChartTools.Sleep(10);
                        if (m_rd != null)
                        {
                            if (m_rd.GetDeviceState().Code != SharpDX.Result.Ok.Code)
                            {
                                break;
                            }
                            mRenderThreadState = RENDER_THREAD_STATE.RUNNING;
                        }
                    }
                    // While the thread is disabled by an exception, a 500 ms retry timer is
                    // created once and kept running, and only the next frame is scheduled. The
                    // timer is stopped again once a later frame finds a valid device.
                    if (RENDER_THREAD_STATE.DISABLED_BY_EXCEPTION == mRenderThreadState)
                    {
                        if (null == mRetryDisabledTimer)
                        {
                            CreateTimer(
                                ref mRetryDisabledTimer, new ChartTimerHandler(OnRetryDisabledTimerTick), 500, true);
                        }

                        if (false == ChartTools.IsTimerRunning(mRetryDisabledTimer))
                        {
                            mRetryDisabledTimer.Start();
                        }

                        miEffectTimerValue = 0;
                        ScheduleNextFrame();
                        break;
                    }

                    // The refresh interval comes from the render options and is 0 when there are
                    // none. In watermark mode, both the interval and the frame-skip method are
                    // replaced by the invalid-license defaults, unless the license info lifts the
                    // restriction.
                    int iRefreshInterval = 0;
                    FrameSkipTimerType frameSkipTimerType = mFrameSkipTimerType;
                    if (m_renderOptions != null)
                    {
                        iRefreshInterval = m_renderOptions.m_miRefreshInterval;
                    }

                    if (iStatus == 1 && iEval == 2 && false == m_licenceKeyInfo.NoDebugOrDesignerRestrictionWhenDeploymentKeyAndNoDeveloperLicense)
                    {
                        frameSkipTimerType = waterMarkExtensionType;
                        iRefreshInterval = defaultIntervalForInvalidLicense;
                        bWatermarkMode = true;
                    }

                    #region Setup timer correction and frame skip logic

                    // m_iLastError accumulates how late (positive) or early (negative) each frame
                    // started against the tick planned for it. Nothing is added on the first
                    // frame, when no tick was planned yet, and the total is held within ±500 ms.
                    m_iLastError += m_iIndendedNextTick == 0
                        ? 0
                        : GetTickDifference(iStartTick, m_iIndendedNextTick);

                    m_iLastError = Math.Min(m_iLastError, 500);
                    m_iLastError = Math.Max(m_iLastError, -500);

                    m_iIndendedNextTick = miLastRenderStartTick + iRefreshInterval;
                    // Example with a 20 ms interval: the previous frame planned tick 1020 and
                    // started drawing at 1005. A call at 1023 adds 1023 - 1020 = 3 to the error
                    // and plans 1005 + 20 = 1025. It then waits 1025 - 1023 - 3 = -1 ms, so it
                    // draws at once.
                    int iWaitTime = GetTickDifference(m_iIndendedNextTick, iStartTick) - m_iLastError;

                    // m_iLastFrameTime is reset here and set again only when the frame runs to its
                    // normal end.
                    m_iLastFrameTime = 0;

                    // No waiting happens when the interval is 0 or negative, or when the corrected
                    // planned start has already passed.
                    bool bIsZeroFrameSkips = iRefreshInterval <= 0 || !(iWaitTime > 0);

                    // Check if timer needs to fire later
                    if (false == bIsZeroFrameSkips && !mbTimedFrameFired)
                    {
                        // A wait longer than a whole interval is not honoured, and the frame is
                        // drawn at once. A shorter wait is handled by the configured frame-skip
                        // method. A frame started after the skip timer fired is never delayed
                        // again.
                        if (iWaitTime <= iRefreshInterval)
                        {
                            if (frameSkipTimerType == FrameSkipTimerType.PreciseTimer)
                            {
                                // PreciseTimer does not block. It arms the skip timer with the
                                // wait time and flags a timed frame so that calls before the timer
                                // fires are turned away at the top. It then schedules the next
                                // frame and ends this call without drawing.
                                mbIndTimedFrame = true;

                                CreateTimer(
                                    ref mPreciseTimerFrameSkip,
                                    new ChartTimerHandler(OnFrameSkipTimerTick),
                                    iWaitTime,
                                    false);
                                mPreciseTimerFrameSkip.Start();

                                ScheduleNextFrame();
                                break;
                            }
                            else if (frameSkipTimerType == FrameSkipTimerType.Sleep)
                            {
                                if (false == bIsZeroFrameSkips)
                                {
                                    // Sleep blocks this thread for the wait time while it still
                                    // holds both the render lock and mRenderStateLock, and then
                                    // draws.
                                    ChartTools.Sleep(iWaitTime);
                                }
                            }
                            else
                            {
                                throw new NotImplementedException(Helper_VariousStrings.StringTable.dbalf);
                            }
                        }
                    }

                    #endregion Setup timer correction and frame skip logic

                    #region Check whether we need to actually render

                    // Rendering is refused in these cases: the chart is suspended, stopped or
                    // already rendering; the render thread is terminating or has lost its device;
                    // there are no render options or the device type is None; the device is being
                    // disposed; or a BeforeRendering handler is running. The next frame is still
                    // scheduled.
                    if (
                        mRenderState == RENDER_STATE.SUSPENDED ||
                        mRenderState == RENDER_STATE.RENDERING ||
                        mRenderState == RENDER_STATE.STOPPED ||
                        mRenderThreadState == RENDER_THREAD_STATE.TERMINATING ||
                        mRenderThreadState == RENDER_THREAD_STATE.DEVICE_LOST ||
                        m_renderOptions == null ||
                        m_renderOptions.m_deviceType == RendererDeviceType.None ||
                        (m_rd != null && m_rd.IsDisposing == true) || miHostingRenderSession > 0
                        )
                    {
                        miEffectTimerValue = 0;
                        ScheduleNextFrame();
                        break;
                    }

                    OnFrameStarting();
                    // From here mRenderState is RENDERING, which makes concurrent callers turn
                    // back. The normal finish and the cleanup after the loop both set it back to
                    // IDLE.
                    mRenderState = RENDER_STATE.RENDERING;

                    #endregion Check whether we need to actually render
                }

                #endregion

                #region Try rendering

                // bRenderingOK is false only between StartDrawingFrame and the call to
                // EndDrawingFrame, which tells the catch block whether an open drawing frame must
                // be closed. bFrameValid turns false only for a timed map frame whose map size did
                // not change.
                bool bRenderingOK = true;
                bool bFrameValid = true;

                try
                {
                    #region Checking prerequisites for the following rendering

                    // Every early exit in this try block comes before BeginRenderWPF, so none of
                    // them needs a matching EndRenderWPF. A break from here skips the
                    // end-of-session step as well.
                    if (null == m_rd || false == m_rd.IsValidDevice())
                    {
                        HandleDeviceLost();
                        lock (mRenderStateLock)
                        {
                            mRenderState = RENDER_STATE.IDLE;
                            miEffectTimerValue = 0;
                        }
                        if (mRenderThreadIsExecuting && null != Rendering)
                        {
                            Rendering();
                        }
                        break;
                    }

                    // Stop the fallback timer, if no exceptions occured for a while.
                    // It will be started soon again, if one occurs.
                    if (ChartTools.IsTimerRunning(mRetryDisabledTimer))
                    {
                        mRetryDisabledTimer.Stop();
                    }

                    // Without a back buffer, or with a device not ready for drawing, the frame is
                    // dropped and the state returns to IDLE.
                    if (null == _myBackBuffer ||
                        false == m_rd.IsReadyForDrawing())
                    {
                        lock (mRenderStateLock)
                        {
                            mRenderState = RENDER_STATE.IDLE;
                        }
                        miEffectTimerValue = 0;
                        break;
                    }

                    if (mbCheckOutputSize && false == CheckOutputSize(miControlWidthForSVG, miControlHeightForSVG))
                    {
                        lock (mRenderStateLock)
                        {
                            mRenderState = RENDER_STATE.IDLE;
                        }
                        break;
                    }

                    // Avoid initial rendering before WPF has updated actual size
                    if (miControlSizeWidth <= 1 || miControlSizeHeight <= 1)
                    {
                        // A size of 1 pixel or less is taken as not yet measured and is refreshed
                        // from ActualWidth and ActualHeight, truncated to int. If it is still that
                        // small, the frame is skipped.
                        UpdateControlSize((int)ActualWidth, (int)ActualHeight);
                    }

                    // Skip very faulty sizes !
                    if (miControlSizeWidth <= 1 || miControlSizeHeight <= 1)
                    {
                        miEffectTimerValue = 0;
                        lock (mRenderStateLock)
                        {
                            mRenderState = RENDER_STATE.IDLE;
                        }
                        break;
                    }

                    // Update control size for (next possible) SVG and Metafile rendering
                    miControlWidthForSVG = miControlSizeWidth;
                    miControlHeightForSVG = miControlSizeHeight;

                    #region Map layout update

                    // The map layout is updated only for XY charts that have a map, when feature
                    // entry 9 is positive and the map type is None. On a frame started by the skip
                    // timer, a running smart transition ends the frame here.
                    if (m_chartType == ActiveView.View2D
                        && m_viewXY != null
                        && m_viewXY.m_map != null
                        && _featureNumbers != null
                        && _featureNumbers[9] > 0
                        && m_viewXY.m_map.m_mapType == MapType.None)
                    {
                        PrepareMapRendering();
                        UpdateMapLayout();
                        m_viewXY.m_map.bRegionInvalidated |= CheckMapRegionInvalidated();

                        bool bNewMapHeight = m_viewXY.m_map.UpdateMapSize(miControlSizeWidth, miControlSizeHeight);

                        if (m_viewXY.m_map.bSmartTransition && mbTimedFrameFired)
                        {
                            break;
                        }

                        // When the map size did not change on a timed frame, the frame is marked
                        // invalid. The copy and notification steps then report failure instead of
                        // RenderingFinished.
                        if (bNewMapHeight == false && mbTimedFrameFired)
                        {
                            bFrameValid = false;
                        }
                    }

                    #endregion Map layout update

                    // The pacing reference moves only for frames that reached this point, so
                    // frames refused earlier do not shift the schedule.
                    miLastRenderStartTick = iStartTick;

                    // The regions-of-interest rectangle is created once, covering the control size
                    // at that moment. Later frames do not rebuild it here.
                    if (mchartRegionsOfInterest == null)
                    {
                        m_rd.MakeRectangle(new RectangleRD(0f, 0f, (float)miControlSizeWidth, (float)miControlSizeHeight), 0d, ColorRD.White, ColorRD.White, ref mchartRegionsOfInterest);
                    }

                    // Coordinate ranges are recalculated for the current size before handlers and
                    // views draw against them.
                    UpdateCoordinateRanges(miControlSizeWidth, miControlSizeHeight);

                    // Raise event which allows for chart classes to start adding their specific shapes.
                    if (null != this.BeforeRendering)
                    {
                        BeforeRenderingEventArgs e2 =
                            new BeforeRenderingEventArgs();

                        e2.Chart = this;
                        // The hosting counter is raised around the handler, so any RenderFrame
                        // call made while it runs is turned away. Handler exceptions are
                        // swallowed, so the counter is always lowered again.
                        miHostingRenderSession += 1;
                        try
                        {
                            // The handler gets the WPF actual size, truncated to int, not the
                            // stored control size fields.
                            e2.Height = (int)ActualHeight;
                            e2.Width = (int)ActualWidth;
                            BeforeRendering(this, e2);
                        }
                        catch
                        {
                        }
                        miHostingRenderSession -= 1;
                    }

                    // Check if FPU precision is maintained. If not we must fix that.
                    if (false == m_rd.IsFpuPrecisionPreserved())
                    {
                        FpuControl.ChangeFPUPrecision(FpuControl.FPUPrecisionMode.SinglePrecisionDoubleStorage);
                    }

                    // Remember render size so we can track control resizes
                    miActualSizeW = miControlSizeWidth;
                    // The size that was drawn is stored, so a later resize can be detected by
                    // comparing against it.
                    miActualSizeH = miControlSizeHeight;

                    // Readiness is checked again right before the session starts, because the
                    // handler and map updates have run since the earlier check.
                    if (m_rd.IsReadyForDrawing())
                    {
                        m_rd.BeginRenderWPF(miControlSizeWidth, miControlSizeHeight);
                    }
                    else
                    {
                        lock (mRenderStateLock)
                        {
                            mRenderState = RENDER_STATE.IDLE;
                        }
                        break;
                    }

                    #endregion

                    #region Start drawing

                    mRenderLatencyChanged = false;

                    // Stencil and LCD text are switched off before the frame starts, so every
                    // frame begins from the same device settings.
                    m_rd.DisableStencil();
                    m_rd.SetRenderState(RenderingDefinitions.RenderState.ALLOWLCDTEXT, false);
                    mbIsRendering = true;

                    m_rd.StartDrawingFrame(true);

                    // From here until just before EndDrawingFrame, an exception leaves a drawing
                    // frame open, and the catch block closes it.
                    bRenderingOK = false;

                    // Clear image buffer with selected fillBackground color
                    // or just with white color if fillBackground not defined
                    if (null != m_fillBackground)
                    {
                        // The device clears to the background fill colour, or to white when no
                        // fill is set.
                        m_rd.Clear(m_fillBackground.WPFColor, 1, 0);
                    }
                    else
                    {
                        m_rd.Clear(ColorRD.White, 1, 0);
                    }

                    #endregion

                    #region Only try to render actual contents when license valid

                    // miEffectTimerValue is zeroed before the content is drawn. A nonzero value
                    // left by the view renderers starts the effect timer after the frame.
                    miEffectTimerValue = 0;

                    string noDataText = null;
                    bool bShowNoData = false;

                    // Content is drawn only with a positive status and with license and feature
                    // data present. It also needs iEval of 0, watermark mode, or a license that
                    // lifts the restriction. Otherwise only the overlays go onto the cleared
                    // background, with bShowNoData false.
                    if (iStatus > 0 && null != _featureNumbers && null != m_licenceKeyInfo)
                    {
                        if (iEval == 0 || bWatermarkMode || m_licenceKeyInfo.NoDebugOrDesignerRestrictionWhenDeploymentKeyAndNoDeveloperLicense)
                        {
                            bShowNoData = true;
                            byte[] featureNumbers = _featureNumbers;
                            // Both 3D checks run for every view type, so m_view3D must exist even
                            // when another view is active.
                            bool bIs3DSeries = m_view3D.GetAll3DSeries().Count > 0 || m_view3D.GetAll3DModels().Count > 0;
                            bool bIsVolumeModels = m_view3D.m_listVolumeModels.Count > 0;

                            // Each view is drawn only if its feature entry is positive; otherwise
                            // noDataText names what could not be shown. A view type with no case
                            // here draws no content.
                            switch (m_chartType)
                            {
                                case Arction.Wpf.ChartingMVVM.ActiveView.View3D:
                                    // Either feature entry is enough to draw the 3D view. When one
                                    // of them is missing, a text is still set if content of that
                                    // kind exists. With neither entry, the text depends on whether
                                    // series, volume models or both are present.
                                    if (featureNumbers[10] > 0 || featureNumbers[17] > 0)
                                    {
                                        m_viewXYZ2 = m_view3D;
                                        Render3DView();

                                        m_rd.SetRenderState(RenderingDefinitions.RenderState.SHADEMODE,
                                            ShadeMode.Gouraud.ToRenderingShadeMode());

                                        if (featureNumbers[10] < 1)
                                        {
                                            if (bIs3DSeries)
                                            {
                                                noDataText = Helper_VariousStrings.StringTable.uejrn;
                                            }
                                        }
                                        else if (featureNumbers[17] < 1)
                                        {
                                            if (bIsVolumeModels)
                                            {
                                                noDataText = Helper_VariousStrings.StringTable.sixqb;
                                            }
                                        }
                                    }
                                    else if (bIs3DSeries && bIsVolumeModels)
                                    {
                                        noDataText = Helper_VariousStrings.StringTable.wfmex;
                                    }
                                    else if (bIs3DSeries || bIsVolumeModels)
                                    {
                                        if (bIs3DSeries)
                                        {
                                            noDataText = Helper_VariousStrings.StringTable.uejrn;
                                        }
                                        else if (bIsVolumeModels)
                                        {
                                            noDataText = Helper_VariousStrings.StringTable.sixqb;
                                        }
                                    }
                                    break;

                                case ActiveView.View2D:

                                    bool bIs2DSeries = m_viewXY.GetAll2DSeries().Count > 0;
                                    bool bIsMaps = m_viewXY.m_map.m_mapType != MapType.None
                                        || m_viewXY.m_map.m_listTileLayers.Count > 0;

                                    // A map flagged with a faulty chart size is zoomed to fit
                                    // before drawing.
                                    if (m_viewXY.m_map.m_bChartHasFaultySize)
                                    {
                                        m_viewXY.ZoomToFit();
                                    }

                                    if (featureNumbers[8] > 0 || featureNumbers[9] > 0)
                                    {
                                        RenderXYView();

                                        m_viewXY.RenderPhase = RenderPhase.Combined;

                                        if (featureNumbers[8] < 1)
                                        {
                                            if (bIs2DSeries)
                                            {
                                                // noDataText is still null here, and concatenating
                                                // onto null in C# yields just the appended string.
                                                noDataText += Helper_VariousStrings.StringTable.tkjcw;
                                            }
                                        }
                                        else if (featureNumbers[9] < 1)
                                        {
                                            // Not render Maps
                                            if (bIsMaps)
                                            {
                                                noDataText += Helper_VariousStrings.StringTable.eyopq;
                                            }
                                        }
                                    }
                                    else if (bIs2DSeries && bIsMaps)
                                    {
                                        noDataText = Helper_VariousStrings.StringTable.wiilg;
                                    }
                                    else if (bIs2DSeries || bIsMaps)
                                    {
                                        if (bIs2DSeries)
                                        {
                                            noDataText = Helper_VariousStrings.StringTable.tkjcw;
                                        }
                                        else if (bIsMaps)
                                        {
                                            noDataText = Helper_VariousStrings.StringTable.eyopq;
                                        }
                                    }
                                    break;

                                case Arction.Wpf.ChartingMVVM.ActiveView.ViewPolar:
                                    if (featureNumbers[13] > 0)
                                    {
                                        RenderPolarView();
                                    }
                                    else
                                    {
                                        noDataText = Helper_VariousStrings.StringTable.fokag;
                                    }
                                    break;

                                case Arction.Wpf.ChartingMVVM.ActiveView.ViewSmith:
                                    if (featureNumbers[FeatureNumberViewSmith] > 0)
                                    {
                                        RenderSmithView();
                                    }
                                    else
                                    {
                                        noDataText = Helper_VariousStrings.StringTable.sqfcy;
                                    }
                                    break;

                                case Arction.Wpf.ChartingMVVM.ActiveView.ViewPie3D:
                                    if (featureNumbers[FeatureNumberViewPie3D] > 0)
                                    {
                                        m_viewXYZ2 = m_viewPie3D;
                                        RenderPie3DView();
                                    }
                                    else
                                    {
                                        noDataText = Helper_VariousStrings.StringTable.gwntt;
                                    }
                                    break;
                            }

                            // Always disable anti-aliasing after any 3D-surface rendered as it might have enabled it.
                            m_rd.EnableAntiAlias(false);
                        }
                    }

                    #endregion

                    #region Finish frame

                    // Get zoom rect state
                    bool zoomRectEnabledState = m_rd.ZoomRectEnabled;

                    // Overlays are drawn in this first pass, except for a 3D chart waiting for the
                    // OIT blend. There they are drawn in the second pass, on top of the blended
                    // content.
                    if (false == mbRenderWithBlendOIT
                            || m_chartType != Arction.Wpf.ChartingMVVM.ActiveView.View3D)
                    {
                        m_rd.InitializeXYDraw();
                        RenderOverlays(bShowNoData, iStatus, iEval, noDataText, bWatermarkMode);
                    }

                    // The effect timer runs only while some renderer left a nonzero effect value
                    // during this frame.
                    if (miEffectTimerValue == 0)
                    {
                        m_effectControllerTimer.Stop();
                    }
                    else
                    {
                        m_effectControllerTimer.Start();
                    }

                    // Set before EndDrawingFrame, so from here an exception no longer makes the
                    // catch block close the frame itself.
                    bRenderingOK = true;

                    // The first argument combines the OIT flag with m_bTweakPresentsDisabled. The
                    // second pass below passes only m_bTweakPresentsDisabled.
                    EnumEndDrawingFrameResult endDrawingFrameResult
                        = m_rd.EndDrawingFrame(mbRenderWithBlendOIT || m_bTweakPresentsDisabled, false);

                    // The second pass runs only after the first pass ended OK. The blend covers
                    // the plot area inside the margins: an 800-pixel-wide control with left and
                    // right margins of 50 and 30 gives a 720-pixel-wide rectangle.
                    if (mbRenderWithBlendOIT
                        && m_chartType == Arction.Wpf.ChartingMVVM.ActiveView.View3D
                        && endDrawingFrameResult == EnumEndDrawingFrameResult.OK)
                    {
                        // Second pass: blend the transparent 3D content, then the overlays.
                        m_rd.StartDrawingFrame(true);
                        m_rd.EnableAntiAlias(1u < m_renderOptions.m_uiAntiAliasLevel);
                        m_rd.RenderWithBlendOIT(new RectangleRD(
                            (float)miMarginLeft,
                            (float)miMarginTop,
                            (float)(miControlSizeWidth - miMarginLeft - miMarginRight),
                            (float)(miControlSizeHeight - miMarginTop - miMarginBottom)));
                        m_rd.EnableAntiAlias(false);
                        PrepareOverlayDraw();
                        RenderOverlays(bShowNoData, iStatus, iEval, noDataText, bWatermarkMode);
                        endDrawingFrameResult = m_rd.EndDrawingFrame(m_bTweakPresentsDisabled, false);
                        mbRenderWithBlendOIT = false;
                    }

                    // The zoom rectangle flag read before the overlays and the second pass is
                    // written back, undoing any change they made.
                    m_rd.ZoomRectEnabled = zoomRectEnabledState;

                    // Each result other than OK leads into device-loss handling. It also sets the
                    // thread state that the checks of later frames act on: DEVICE_LOST refuses
                    // frames, RECOVERY polls the device, and DISABLED_BY_EXCEPTION starts the
                    // retry timer.
                    switch (endDrawingFrameResult)
                    {
                        case EnumEndDrawingFrameResult.OK:

                            // Continue as normal
                            break;

                        case EnumEndDrawingFrameResult.LOST_DEVICE:
                            mRenderThreadState = RENDER_THREAD_STATE.DEVICE_LOST;
                            HandleDeviceLost();
                            break;

                        case EnumEndDrawingFrameResult.FAILED:
                        // These two results keep the current thread state and only run device-loss
                        // handling.
                        case EnumEndDrawingFrameResult.DEVICE_RESET_SUCCESSFUL:
                            HandleDeviceLost();
                            break;

                        case EnumEndDrawingFrameResult.DEVICE_LOST_AND_NOT_RECREATED:
                            mRenderThreadState = RENDER_THREAD_STATE.NOT_INITIALIZED;
                            HandleDeviceLost();
                            break;

                        case EnumEndDrawingFrameResult.NOT_INITIALIZED:
                            mRenderThreadState = RENDER_THREAD_STATE.RECOVERY;
                            break;

                        case EnumEndDrawingFrameResult.ENGINE_REINITIALIZED_FON:
                            mRenderThreadState = RENDER_THREAD_STATE.DISABLED_BY_EXCEPTION;
                            // The state is set again after RecreateRenderDevice, so
                            // HandleDeviceLost sees DISABLED_BY_EXCEPTION whatever the recreation
                            // set.
                            RecreateRenderDevice(ActualWidth, ActualHeight, true);
                            mRenderThreadState = RENDER_THREAD_STATE.DISABLED_BY_EXCEPTION;
                            HandleDeviceLost();
                            break;

                        case EnumEndDrawingFrameResult.DEVICE_BUSY:
                            // A busy device leads to NOT_INITIALIZED when no device object exists
                            // and to DEVICE_LOST otherwise.
                            if (null == m_rd)
                            {
                                mRenderThreadState = RENDER_THREAD_STATE.NOT_INITIALIZED;
                            }
                            else
                            {
                                mRenderThreadState = RENDER_THREAD_STATE.DEVICE_LOST;
                            }
                            HandleDeviceLost();
                            break;

                        // The exception thrown here is caught by the catch block below and
                        // reported as an Unknown recoverable error.
                        default:
                            {
                                // Invalid state, should never arrive here.
                                throw new Exception(Helper_VariousStrings.StringTable.weita);
                            }
                    }

                    #endregion
                }
                catch (Exception ex)
                {
                    // Closes a drawing frame that StartDrawingFrame opened but that never reached
                    // EndDrawingFrame, before the exception is reported.
                    if (null != m_rd && false == bRenderingOK)
                    {
                        m_rd.EndDrawingFrame(true, true);
                    }

                    // A null reference with an invalid device is treated as device loss and not
                    // reported. With a valid device it is reported as a recoverable NullReference
                    // message.
                    if (ex is NullReferenceException)
                    {
                        if (null != m_rd && false == m_rd.IsValidDevice())
                        {
                            // Device has become invalid; try to lose the device and recover.
                            HandleDeviceLost();
                        }
                        else
                        {
                            RaiseChartMessage(MessageSeverity.RecoverableError,
                                MessageType.NullReference,
                                ex.Source,
                                ex.Message,
                                ex.StackTrace,
                                false,
                                ex);
                        }
                    }
                    else if (ex is SharpDX.SharpDXException)
                    {
                        // Shader compilation errors, out-of-memory results and other SharpDX
                        // errors are reported under different message types. Every SharpDX error
                        // then ends in device-loss handling.
                        SharpDX.SharpDXException ex2 = ex as SharpDX.SharpDXException;
                        SharpDX.CompilationException compEx = ex as SharpDX.CompilationException;
                        if (compEx != null)
                        {
                            RaiseChartMessage(MessageSeverity.RecoverableError,
                                MessageType.ShaderLoadingFailed,
                                compEx.Source,
                                compEx.Message,
                                ex.StackTrace,
                                false,
                                ex);
                        }
                        else if (ex2 != null && ex2.ResultCode == SharpDX.Result.OutOfMemory)
                        {
                            RaiseChartMessage(MessageSeverity.RecoverableError,
                                MessageType.MemoryAllocationError,
                                ex2.Source,
                                ex2.Message,
                                ex.StackTrace,
                                false,
                                ex2);
                        }
                        else
                        {
                            RaiseChartMessage(MessageSeverity.RecoverableError,
                                MessageType.EngineReinitialization,
                                ex.Source,
                                Helper_VariousStrings.StringTable.dbcyp + ex.Message,
                                ex.StackTrace,
                                false,
                                ex);
                        }
                        HandleDeviceLost();
                    }
                    else if (ex is Arction.RenderingEngine.RenderEngineException)
                    {
                        // Render engine errors are reported as engine reinitialization and also
                        // lead into device-loss handling.
                        RaiseChartMessage(MessageSeverity.RecoverableError,
                                MessageType.EngineReinitialization,
                                ex.Source,
                                Helper_VariousStrings.StringTable.dbcyp + ex.Message,
                                ex.StackTrace,
                                false,
                                ex);
                        HandleDeviceLost();
                    }
                    else
                    {
                        // Any other exception is only reported. The frame goes on to end the
                        // render session and deliver the queued events.
                        RaiseChartMessage(MessageSeverity.RecoverableError,
                                MessageType.Unknown,
                                ex.Source,
                                ex.Message,
                                ex.StackTrace,
                                false,
                                ex);
                    }
                }
                #endregion

                #region End render session

                // Reached after a normal frame and after any caught exception. A SharpDX failure
                // while ending the session always triggers device-loss handling; other failures do
                // so only when the thread is not already disabled by an exception.
                if (null != m_rd)
                {
                    try
                    {
                        m_rd.EndRenderWPF();
                    }
                    catch (Exception ex)
                    {
                        if (ex is SharpDX.SharpDXException)
                        {
                            HandleDeviceLost();
                        }
                        else if (mRenderThreadState != RENDER_THREAD_STATE.DISABLED_BY_EXCEPTION)
                        {
                            HandleDeviceLost();
                        }
                    }
                }

                #endregion

                #region Handle postponed events

                // Perform actions corresponding to events that were postponed during rendering.
                // This is required because we do not want to execute events while being in the middle of rendering.
                if (null != m_eventActionQueue)
                {
                    // Events queued while drawing are delivered only now, after the render session
                    // has ended.
                    bool bEventsWaiting = (m_eventActionQueue.Count != 0);

                    if (bEventsWaiting)
                    {
                        // Check if this is the thread were the GUI was created.
                        bool bIsUIThread = this.Dispatcher.CheckAccess();

                        // Count is read without the lock and only each Dequeue is locked. Events
                        // added while this loop runs are therefore delivered in the same pass.
                        while (m_eventActionQueue.Count != 0)
                        {
                            EventAction tempInvoker;

                            // At least dequeue needs to be locked.
                            lock (m_eventActionQueue)
                            {
                                tempInvoker = m_eventActionQueue.Dequeue();
                            }

                            if (tempInvoker.del != null)
                            {
                                // Launch postponed event via temporary object
                                if (bIsUIThread)
                                {
                                    tempInvoker.del.DynamicInvoke(tempInvoker.parameters);
                                }
                                else
                                {
                                    this.Dispatcher.BeginInvoke(
                                            tempInvoker.del,
                                            tempInvoker.parameters);
                                }

                                // For a LineSeriesCursor event, parameters[1] is expected to hold
                                // its PositionChangedEventArgs. When the cursor's X value does not
                                // match the reported new value, the cursor is moved through
                                // New_MouseValue.
                                if (tempInvoker.parameters[0] is Arction.Wpf.ChartingMVVM.Views.ViewXY.LineSeriesCursor)
                                {
                                    Arction.Wpf.ChartingMVVM.Views.ViewXY.PositionChangedEventArgs args
                                        = tempInvoker.parameters[1] as Arction.Wpf.ChartingMVVM.Views.ViewXY.PositionChangedEventArgs;

                                    if (args.Cursor.m_dXValue != args.NewValue)
                                    {
                                        args.Cursor.New_MouseValue(args.NewValue);
                                    }
                                }
                            }
                            else
                            {
                                // An entry without a delegate is dropped with an event-system
                                // warning, and delivery goes on with the next entry.
                                RaiseChartMessage(MessageSeverity.Warning,
                                    MessageType.EventSystemError,
                                    this,
                                    Helper_VariousStrings.StringTable.jfdcu,
                                    "",
                                    false,
                                    null);
                            }
                        }

                        // Wait until the events are launched if we are not the owning thread.
                        // Wait for no more than 10 seconds.
                        if (false == bIsUIThread)
                        {
                            // The signal is queued behind the events posted above, so the wait
                            // normally ends after they have run. If the dispatcher does not get to
                            // it within 10000 ms, the lock is released and an exception leaves
                            // RenderFrame, skipping the remaining steps.
                            ManualResetEvent sleepTimeOut = new ManualResetEvent(false);

                            this.Dispatcher.BeginInvoke(
                                (Action)delegate () { sleepTimeOut.Set(); },
                                new object[0]);

                            if (sleepTimeOut.WaitOne(10000) == false)
                            {
                                if (mRenderThreadLock.IsHeld)
                                {
                                    mRenderThreadLock.Exit();
                                }
                                throw new Exception(Helper_VariousStrings.StringTable.nzneq);
                            }
                            sleepTimeOut.Dispose();
                        }
                    }
                }

                #endregion

                #region Finish rendering cycle

                if (m_bTimeredErrorPending)
                {
                    // The flag is cleared before the timer is armed, so later frames do not arm it
                    // again. OnErrorTimerTick then runs after 1000 ms, outside this frame.
                    m_bTimeredErrorPending = false;

                    CreateTimer(
                        ref mNotifyEnginesRequireReinit,
                        new ChartTimerHandler(OnErrorTimerTick),
                        1000,
                        false);
                    mNotifyEnginesRequireReinit.Start();
                }

                // A frame still marked RENDERING returns to IDLE. Other states set during the
                // frame, such as STOPPED or SUSPENDED, are left as they are.
                lock (mRenderStateLock)
                {
                    if (mRenderState == RENDER_STATE.RENDERING)
                    {
                        mRenderState = RENDER_STATE.IDLE;
                    }
                }

                // Stream output is written after each finished frame while a stream is set.
                if (m_streamOutput != null)
                {
                    WriteStreamOutput();
                }
                // The lock is released before AfterRendering, Rendering, image copying and
                // RenderingFinished, so handlers of those run without it.
                if (mRenderThreadLock.IsHeld)
                {
                    mRenderThreadLock.Exit();
                }
                bLockReleased = true;
                #endregion

                #region Raise AfterRendering event

                // AfterRendering is raised through an exception-protected dispatcher with a fresh
                // event args object naming this chart.
                RaiseEventSafely(
                    myExceptionProtectedAfterRenderingEventDispatcher,
                    new object[]
                    {
                        this,
                        new AfterRenderingEventArgs()
                        {
                            Chart = this
                        }
                    });

                #endregion

                // The GDI trigger is cleared after each frame, so a GDI render happens only on the
                // frame it was requested for.
                m_bTriggerGDIRender = false;
                if (mRenderThreadIsExecuting && Rendering != null)
                {
                    Rendering();
                }

                #region Handle copying images

                // A pending image copy ends the call here. It returns without RenderingFinished,
                // without the frame counters and without the cleanup after the loop.
                if (m_objBufferCopy != null)
                {
                    if (false == bLockReleased && mRenderThreadLock.IsHeld)
                    {
                        mRenderThreadLock.Exit();
                    }
                    m_bWaitingForFrame = false;

                    if (mRenderState == RENDER_STATE.RENDERING)
                        mRenderState = RENDER_STATE.IDLE;

                    bool bCopyResult = true;

                    // Saving uses SaveToFile unless an optimized SVG is requested, and the
                    // optimized path writes only when the active WPF target is SVG. Success means
                    // the file exists afterwards; without a save request the result stays true.
                    if (m_objBufferCopy.flags_bSaveFile)
                    {
                        if (!m_objBufferCopy.flags_bUseOptimizedSVG)
                        {
                            mRenderingIsDone = SaveToFile(
                                m_objBufferCopy.filename,
                                m_objBufferCopy.format);
                        }
                        else if (mActiveRenderTargetWPF == ActiveRenderTarget.RenderSvg)
                        {
                            SaveOptimizedSvg(
                                m_objBufferCopy.filename);
                        }
                        bCopyResult = System.IO.File.Exists(m_objBufferCopy.filename);
                    }

                    if (m_viewXY != null
                        && null != m_viewXY.m_map
                        )
                    {
                        // The map draw optimization stored in the copy request is put back on the
                        // map.
                        m_viewXY.m_map.m_drawOptimization = m_objBufferCopy.DrawOptimization;
                    }

                    // The file name is read before CompleteBufferCopy runs, and it is this name
                    // that the event reports.
                    String chartSnapshotTempFilename = m_objBufferCopy.filename;
                    CompleteBufferCopy(
                        m_objBufferCopy.localMouseX,
                        m_objBufferCopy.localMouseY,
                        m_objBufferCopy.globalMouseX,
                        m_objBufferCopy.globalMouseY,
                        m_objBufferCopy.item1_status);

                    // Success is reported only if the frame was valid and the file check passed.
                    // The message text is set only for an invalid frame.
                    if (null != BufferCopyCompleted)
                    {
                        BufferCopyCompleted(
                            this,
                            new CaptureEventArgs(
                                    bFrameValid && bCopyResult,
                                    chartSnapshotTempFilename,
                                    bFrameValid
                                        ? null
                                        : "The current rendering engine does not support saving to file."
                                        )
                            );
                    }
                    return;
                }

                // An invalid frame without a copy request reports failure, updates the layout
                // state and asks WPF to render again, then returns without RenderingFinished.
                if (false == bFrameValid)
                {
                    if (null != BufferCopyCompleted)
                    {
                        BufferCopyCompleted(
                            this,
                            new CaptureEventArgs(
                                        bFrameValid,
                                        null,
                                        "There is no rendering engine initialized."
                                        )
                            );
                    }

                    UpdateLayoutState(false);
                    InvalidateVisual();
                    return;
                }

                // Changes made by the event handlers during this frame are applied before
                // RenderingFinished is raised.
                ProcessPendingChanges();

                // RenderingFinished carries the change counters and frame timing values, unless it
                // is suppressed or has no listeners.
                if (!mbSuppressRenderingFinished && null != RenderingFinished)
                {
                    RaiseRenderingFinished(
                        mcounterModifiedDuringWPFRendering,
                        miContentChangeEventCounter,
                        miContentChangeEventCounter.ToString(),
                        miLastFrameTime,
                        miAverageFrameTime,
                        this,
                        miRenderTimerTickCounter,
                        miReportedFrameTimeTicks,
                        null);
                }

                mbIsRendering = false;
                HighqualityFontConflictCheck();
                // The frame time is measured in milliseconds from iStartTick, so it includes any
                // Sleep wait before drawing.
                m_iLastFrameTime = GetTickDifference(GetTickCount(), iStartTick);
                miFinishedRenderingCounter += 1;
                // Only a frame that reaches this point clears the frame request.
                mbFrameRequested = false;

                #endregion
            } while (false);

            // Every break lands here. The waiting flag is cleared, a leftover RENDERING state
            // returns to IDLE, and the lock is released unless the normal finish already did so.
            m_bWaitingForFrame = false;

            if (mRenderState == RENDER_STATE.RENDERING)
            {
                mRenderState = RENDER_STATE.IDLE;
            }

            if (false == bLockReleased && mRenderThreadLock.IsHeld)
            {
                mRenderThreadLock.Exit();
            }

            // XY charts finish their rendering work after the lock has been released.
            if (m_chartType == ActiveView.View2D)
            {
                FinishXYRendering();
            }
        }
        #endregion

        #region Timing functions

        private int GetTickCount()
        {
            // Environment.TickCount counts milliseconds since system start. It wraps from
            // Int32.MaxValue to Int32.MinValue after about 24.9 days, which GetTickDifference
            // accounts for.
            return Environment.TickCount;
        }

        /// <summary>
        /// Subtraction for use with timer counter tickcount.
        /// The tickcount varies from Int32.MaxValue - ~~~ -1, 0, 1, .... Int32.MaxValue in sequence.
        /// </summary>
        private int GetTickDifference(int summand1, int summand2)
        {
            // With both values on the same side of zero, plain subtraction gives the difference:
            // 500 and 200 give 300, and -10 and -40 give 30.
            if ((0 <= summand1 && 0 <= summand2) || (summand1 <= 0 && summand2 <= 0))
            {
                return summand1 - summand2;
            }
            else if (summand1 < 0)
            {
                // First value negative and second positive means the counter wrapped between them.
                // For second = Int32.MaxValue - 3 and first = Int32.MinValue + 5, this gives 5 + 3
                // = 8.
                return summand1 - Int32.MinValue + (Int32.MaxValue - summand2);
            }
            else
            {
                // First value positive and second negative is plain subtraction: 10 and -5 give
                // 15.
                return summand1 - summand2;
            }
        }

        #endregion

        #region Check if we are on license

        /// <summary>
        /// Fills the refresh interval and frame-skip method from the render options and the license
        /// state. With license status 1 and evaluation state 2, the invalid-license timer type is
        /// used, the interval is raised to at least defaultIntervalForInvalidLicense, and watermark
        /// mode is set. bWatermarkMode is only ever set to true here and never reset.
        /// </summary>
        void GetFrameTimerSettings(
            int iEvaluationState,
            int iLicenseStatus,
            ref Boolean bWatermarkMode,
            ref int iRefreshInterval,
            ref FrameSkipTimerType frameSkipTimerType)
        {
            // Without render options the caller's interval is kept as passed in.
            if (m_renderOptions != null)
            {
                iRefreshInterval = m_renderOptions.m_miRefreshInterval;
            }

            // Extend timer for watermark
            if (iLicenseStatus == 1
                && iEvaluationState == 2
                )
            {
                frameSkipTimerType = waterMarkExtensionType;

                // A configured interval that is already longer than
                // defaultIntervalForInvalidLicense is kept, so this step only ever slows frames
                // down.
                if (iRefreshInterval < defaultIntervalForInvalidLicense)
                {
                    iRefreshInterval = defaultIntervalForInvalidLicense;
                }

                bWatermarkMode = true;
            }
        }

        #endregion
        #endregion
    }
}

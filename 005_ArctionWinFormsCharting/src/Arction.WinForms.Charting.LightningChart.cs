/*
 * Builds and runs the chart control. The constructor creates render options, chart options, all
 * five views, the title and several timers, and then SetActiveView prepares a 2D or 3D render
 * device for the current chart type. The Set* helpers dispose an object they replace, make the
 * chart the owner of the new one and, for views, re-run SetActiveView. The control also handles
 * DPI messages, session lock and unlock, and rendering engine messages, and it can swap in the GDI
 * engine. BeginUpdate and EndUpdate keep nesting counters and, under SimpleInstancesLock, move
 * tSts between Initialized and Updating; renders are requested when updates end and from the
 * effect timer while tSts is Initialized.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows.Forms;
using System.Timers;
using Arction.Licensing;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.Titles;
using Arction.WinForms.Charting.Views;
using Arction.WinForms.Charting.Views.View3D;
using Arction.WinForms.Charting.Views.ViewPie3D;
using Arction.WinForms.Charting.Views.ViewPolar;
using Arction.WinForms.Charting.Views.ViewRound;
using Arction.WinForms.Charting.Views.ViewSmith;
using Arction.WinForms.Charting.Views.ViewXY;
using Microsoft.Win32;

#pragma warning disable 0067
#pragma warning disable 0168
#pragma warning disable 0219

namespace Arction.WinForms.Charting
{
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt
    {
        /// <summary>
        /// Stores the instance counter and raises TotalChartCountChanged with it as Count only when
        /// raiseCountChanged is true and a handler is attached; ConstructorInitialize passes false,
        /// so constructing a chart raises nothing here.
        /// </summary>
        private void SetDisposeCheckNumericValue(int value, bool raiseCountChanged)
        {
            m_nDisposedCheck = value;
            if (raiseCountChanged && TotalChartCountChanged != null)
            {
                TotalChartCountChangedEventArgs args = new TotalChartCountChangedEventArgs();
                args.Count = m_nDisposedCheck;
                TotalChartCountChanged(this, args);
            }
        }

        /// <summary>
        /// Render caches are cleared and fonts refitted on every call, even when the values did not
        /// change; dpiChanged is true if either the window scale or the derived float ratio moved.
        /// </summary>
        private unsafe void OnDpiChangedMessage(IntPtr hwnd, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            float previousRatio = m_fScreenDPIFloatRatio;
            float previousScale = m_fDpiScaleWindow;
            m_fDpiScaleWindow = DpiScaleFromWParam(wParam.ToInt32());
            SetScreenDPIFloatRatio();

            // With no chart options, resizing stays disabled; an OnDPIChanged handler can still
            // switch it on, because allowResize is passed by ref.
            bool allowResize = false;
            if (m_chartOptions != null)
            {
                allowResize = m_chartOptions.m_bAllowDPIChangeInduceWindowResize;
            }
            bool dpiChanged = m_fDpiScaleWindow != previousScale || previousRatio != m_fScreenDPIFloatRatio;

            ClearRenderCaches(true);
            UpdateFontsForDpi();

            // Stays true unless SetWindowPos was called with the suggested rectangle.
            bool invalidate = true;
            if (dpiChanged)
            {
                if (OnDPIChanged != null)
                {
                    OnDPIChanged(this, m_fDpiScaleWindow, m_fDpiScaleWindow, ref allowResize);
                }
                if (allowResize)
                {
                    // lParam is read as a RECT with the suggested new bounds; width is right minus
                    // left, so left 100 and right 900 give 800.
                    RECT* suggested = (RECT*)lParam.ToPointer();
                    if (suggested != null)
                    {
                        // SWP_NOZORDER | SWP_NOACTIVATE | SWP_NOOWNERZORDER
                        SetWindowPos(hwnd, IntPtr.Zero, suggested->left, suggested->top,
                            suggested->right - suggested->left, suggested->bottom - suggested->top, 0x0214);
                        invalidate = false;
                    }
                    // The message is marked handled whenever resizing is allowed, even if the
                    // rectangle pointer was null and no resize was done.
                    handled = true;
                }
            }
            if (invalidate)
            {
                this.Invalidate();
            }
        }

        /// <summary>
        /// The order of steps matters: render options are created before Options and the default
        /// fonts, and all views must exist before SetActiveView and before MinimumSize reads the
        /// ViewXY margins.
        /// </summary>
        private void ConstructorInitialize(RenderingSettings rs)
        {
            DisposeEvents();
            Subscriber = new Action<object, CustomDataEventArgs>(OnObjectMessage);
            CustomWeakEventAggregator.Subscribe(Subscriber);

            m_DPIScale = DpiHelper.GetDeviceDpi();
            // Windows XP is detected as major version 5 with minor version 1 or 2.
            m_bOSVerWinXP = Environment.OSVersion.Version.Major == 5 &&
                (Environment.OSVersion.Version.Minor == 1 || Environment.OSVersion.Version.Minor == 2);
            // The old counter value is kept before the increment; false means no count-changed
            // event fires during construction.
            m_nDisposedCheckOld = m_nDisposedCheck;
            SetDisposeCheckNumericValue(++m_nDisposedCheck, false);
            ++ChartCount;

            //Initialize custom theme.
            m_CustomDynamicTheme = new ThemeBasics();
            m_DynamicTheme = new ThemeBasics();

            //Create render options.
            RenderOptionsInitialize(rs);

            //Instantiate chart options class.
            Options = new ChartOptions();
            SetDefaultFonts();

            //chart messages from render settings
            if (rs != null)
            {
                if (rs.ChartMessageDelegate != null)
                {
                    ChartMessage += rs.ChartMessageDelegate;
                }
            }

            // These calls only create the timers with 500 ms and 1000 ms intervals; of the two,
            // only m_OverallClearingTimer is started, further down.
            InvokeMethodTimerCreate(ref m_invokemethodtimer, new EventHandler(OnInvokemethodtimerTimerEvent), 500);
            InvokeMethodTimerCreate(ref m_OverallClearingTimer, new EventHandler(m_OverallClearingTimer_Tick), 1000);

            // The control paints its whole surface itself, so the background erase and the
            // non-WM_PAINT painting steps are skipped.
            SetStyle(ControlStyles.UserPaint | ControlStyles.Opaque | ControlStyles.AllPaintingInWmPaint, true);

            // Lock, unlock, logon and logoff are passed to SystemEvents_SessionSwitch.
            SystemEvents.SessionSwitch += new SessionSwitchEventHandler(SystemEvents_SessionSwitch);

            mt = new Stopwatch();
            mt.Start();

            // The WMI value replaces the processor count only when it is positive and smaller: 16
            // from Environment and 8 from WMI give 8, while 0 or 32 from WMI keep 16.
            TotalLogicalProcessors = Environment.ProcessorCount;
            int i = ReadMaxLogicalProcessorsFromWMI();
            if (i > 0 && i < TotalLogicalProcessors)
            {
                TotalLogicalProcessors = i;
            }

            ClearLayoutCache();

            BackColor = DefaultColors.Background;
            Dock = DockStyle.None;
            CreateFillBackground();

            m_iColorRenderDeviceClear = DefaultColors.Background.ToArgb();

            // A default fill with no owner node.
            m_fillDefault = new Fill((IChartNode)null);

            //create instances
            CreateView3D();
            CreateViewXY();
            CreateViewXYPolar();
            CreateViewXYSmith();
            CreateViewPie3D();
            // The current m_chartType picks the active view; this step also prepares the render
            // device for the control's Handle.
            SetActiveView(m_chartType);

            // Minimum size is the sum of the ViewXY margins; left 10 and right 20 give a minimum
            // width of 30.
            this.MinimumSize = new System.Drawing.Size(m_viewXY.m_iMarginLeft + m_viewXY.m_iMarginRight, m_viewXY.m_iMarginTop + m_viewXY.m_iMarginBottom);

            CreateChartTitle();
            CreateLEDCaptionSettings();

            // Only LightningChart_HandleCreated, attached below, sets this back to true.
            m_bHandleCreated = false;

            if (m_rd != null)
            {
                m_rd.EnableAntiAlias(false);
            }

            //create unchanging effect object
            CreateEffectObjects();

            m_FnColorProcessor = ColorProcessor;
            m_FnColorCalculatorExtension = CCalculatorExtension;

            // The gradient fills are created only if missing and are then forced to a solid fill
            // either way.
            if (m_colorGradientAbove == null) m_colorGradientAbove = new Fill((IChartNode)null);
            m_colorGradientAbove.m_enumGradientFillType = GradientFill.Solid;
            if (m_colorGradientBelow == null) m_colorGradientBelow = new Fill((IChartNode)null);
            m_colorGradientBelow.m_enumGradientFillType = GradientFill.Solid;

            //Windows events
            this.MouseEnter += new EventHandler(LightningChart_MouseEnter);
            this.MouseLeave += new EventHandler(LightningChart_MouseLeave);
            this.HandleCreated += new EventHandler(LightningChart_HandleCreated);

            // The interval comes from the render options' update-on-resize setting, or 10 ms when
            // there are no render options.
            InvokeMethodTimerCreate(ref m_renderingPreventionTimer, new EventHandler(OnRenderingPreventionTimerEvent), m_renderOptions != null ? m_renderOptions.m_iUpdateOnResizeTimeInterval : 10);

            m_dataWorker = new ChartDataWorker();
            // Until tSts becomes Initialized, BeginUpdateInternal does not switch it to Updating
            // and the effect timer requests no render.
            lock (SimpleInstancesLock)
            {
                tSts = TokenStatus.Initialized;
            }

            m_OverallClearingTimer.Start();
            RefreshRenderDeviceSettings();

            InvokeMethodTimerCreate(ref m_scalingTimer, new EventHandler(OnscalingTimerEvent), 35);

            CalculatorDrawingPositionsOneChart = new List<BatchTextDrawItem>();
            CalculatorDrawingPositionsMultipleChartsDisableNormals = new Dictionary<int, List<int>>();

            FontTool = new FontTool(2);
        }

        #region InvokeMethodTimer
        /// <summary>
        /// Replaces the timer in the ref slot: any old timer is stopped and disposed, then a new
        /// one gets the handler and interval. It is not started here.
        /// </summary>
        void InvokeMethodTimerCreate(ref System.Windows.Forms.Timer timer, EventHandler func, int pInterval, bool pbHMoveTimeoutOn_500ms = false)
        {
            if (timer != null)
            {
                timer.Stop();
                timer.Dispose();
            }
            timer = new System.Windows.Forms.Timer();
            timer.Tick += new EventHandler(func);

            timer.Interval = pInterval;
        }
        /// <summary>
        /// Same replacement pattern for System.Timers.Timer, with the handler attached to Elapsed
        /// instead of Tick.
        /// </summary>
        void InvokeMethodTimerCreate(ref System.Timers.Timer timer, ElapsedEventHandler func, int pInterval, bool pbHMoveTimeoutOn_500ms = false)
        {
            if (timer != null)
            {
                timer.Stop();
                timer.Dispose();
            }
            timer = new System.Timers.Timer();
            timer.Elapsed += new ElapsedEventHandler(func);

            timer.Interval = pInterval;
        }
        /// <summary>
        /// On each tick every X and Y axis of ViewXY is owned again by the view, and ScalingOn is
        /// called for visible axes whose scaling continuation is not None. A null axis list counts
        /// as empty.
        /// </summary>
        void OnscalingTimerEvent(object sender, EventArgs e)
        {
            if (m_viewXY != null)
            {
                var listAxes = m_viewXY.m_listXAxes;
                foreach (AxisX oAxis in listAxes ?? Empty<AxisX>.Array)
                {
                    if (oAxis != null)
                    {
                        oAxis.SetOwner(m_viewXY);
                    }
                    if (oAxis.m_bVisible && !(oAxis.m_scalingContinuation == ScalingContinuation.None))
                    {
                        oAxis.ScalingOn();
                    }
                }
            }
            if (m_viewXY != null && m_viewXY.m_listYAxes != null)
            {
                var listAxes = m_viewXY.m_listYAxes;
                foreach (AxisY oAxis in listAxes ?? Empty<AxisY>.Array)
                {
                    if (oAxis != null)
                    {
                        oAxis.SetOwner(m_viewXY);
                    }
                    if (oAxis.m_bVisible && !(oAxis.m_scalingContinuation == ScalingContinuation.None))
                    {
                        oAxis.ScalingOn();
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// Disposes any previous 3D view and creates a new one owned by this chart.
        /// </summary>
        void CreateView3D()
        {
            if (m_view3D != null)
            {
                m_view3D.Dispose();
            }
            m_view3D = new View3D(this);
        }
        /// <summary>
        /// Same replace-and-recreate step for the XY view.
        /// </summary>
        void CreateViewXY()
        {
            if (m_viewXY != null)
            {
                m_viewXY.Dispose();
            }
            m_viewXY = new ViewXY(this);
        }
        /// <summary>
        /// Same replace-and-recreate step for the polar view.
        /// </summary>
        void CreateViewXYPolar()
        {
            if (m_viewPolar != null)
            {
                m_viewPolar.Dispose();
            }
            m_viewPolar = new ViewPolar(this);
        }
        /// <summary>
        /// Same replace-and-recreate step for the Smith view.
        /// </summary>
        void CreateViewXYSmith()
        {
            if (m_viewSmith != null)
            {
                m_viewSmith.Dispose();
            }
            m_viewSmith = new ViewSmith(this);
        }
        /// <summary>
        /// Same replace-and-recreate step for the 3D pie view.
        /// </summary>
        void CreateViewPie3D()
        {
            if (m_viewPie3D != null)
            {
                m_viewPie3D.Dispose();
            }
            m_viewPie3D = new ViewPie3D(this);
        }
        /// <summary>
        /// A new title gets LC_NAME as its text after any old title is disposed.
        /// </summary>
        void CreateChartTitle()
        {
            if (m_title != null)
            {
                m_title.Dispose();
            }
            m_title = new ChartTitle((IChartNode)this);
            m_title.m_strTitleText = LC_NAME;
        }
        /// <summary>
        /// Only sets m_bTweakPresentsDisabled; TweakEnablePresent clears it.
        /// </summary>
        public void TweakDisablePresent()
        {
            m_bTweakPresentsDisabled = true;
        }
        public void TweakEnablePresent()
        {
            m_bTweakPresentsDisabled = false;
        }

        /// <summary>
        /// The 10 ms effect timer is started at once; its handler stops the timer at the end of
        /// each tick, so it fires once per Start.
        /// </summary>
        void CreateEffectObjects()
        {
            InvokeMethodTimerCreate(ref m_effectControllerTimer, new EventHandler(OnEffectControllerTimerEvent), 10);
            m_effectControllerTimer.Start();
        }
        /// <summary>
        /// Builds render options from the settings, which may be null, and reports the resulting
        /// headless mode as an engine architecture change.
        /// </summary>
        private void RenderOptionsInitialize(RenderingSettings r)
        {
            m_renderOptions = new RenderOptionsCommon(this, r);
            OnChartRenderingEngineArchitectureChanged(m_renderOptions.HeadlessMode);
        }

        #region Background properties

        /// <summary>
        /// The default background is a radial stretched gradient from the background color to the
        /// background gradient color, at -45 degrees.
        /// </summary>
        void CreateFillBackground()
        {
            if (m_fillBackground != null)
            {
                m_fillBackground.Dispose();
            }
            m_fillBackground = new Fill(this);
            ChartTools.AssignDefaultColor(ref m_fillBackground.m_colorUI, DefaultColors.Background, ref m_fillBackground.m_strColorName);
            ChartTools.AssignDefaultColor(ref m_fillBackground.m_colorGradientUI, DefaultColors.BackgroundGradient, ref m_fillBackground.m_strColorGradientName);
            m_fillBackground.m_dGradientDirection = -45;
            m_fillBackground.m_enumGradientFillType = GradientFill.RadialStretched;
        }
        #endregion

        /// <summary>
        /// Headless charts ignore session changes. Disconnect, logoff and lock set Locked and stop
        /// the invoke timer; connect, logon and unlock set Unlocked and refresh through
        /// OnChartParentChanged. Any other reason changes nothing.
        /// </summary>
        void SystemEvents_SessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            if (m_bHeadlessMode) return;

            if (e.Reason == SessionSwitchReason.ConsoleDisconnect ||
                e.Reason == SessionSwitchReason.RemoteDisconnect ||
                e.Reason == SessionSwitchReason.SessionLogoff ||
                e.Reason == SessionSwitchReason.SessionLock)
            {
                m_sessionStatus = SessionStatus.Locked;

                if (m_invokemethodtimer != null) m_invokemethodtimer.Stop();
            }
            else if (e.Reason == SessionSwitchReason.ConsoleConnect ||
                e.Reason == SessionSwitchReason.RemoteConnect ||
                e.Reason == SessionSwitchReason.SessionLogon ||
                e.Reason == SessionSwitchReason.SessionUnlock)
            {
                m_sessionStatus = SessionStatus.Unlocked;

                OnChartParentChanged();
            }
        }
        /// <summary>
        /// ViewXY ends scrolling on its own axes; for 3D and pie charts m_viewInternal is used,
        /// which SetActiveView points at the matching view. Polar and Smith charts do nothing here.
        /// </summary>
        void FInternalChartStopScrolling()
        {
            if (m_chartType == ActiveView.ViewXY && m_viewXY != null)
            {
                m_viewXY.TryEndScrollingOnAllAxis();
            }
            else if (m_chartType == ActiveView.View3D || m_chartType == ActiveView.ViewPie3D)
            {
                if (m_viewInternal != null) m_viewInternal.TryEndScrollingOnAllAxis();
            }
        }
        /// <summary>
        /// Records that the native window exists and repaints everything.
        /// </summary>
        private void LightningChart_HandleCreated(object sender, EventArgs e)
        {
            m_bHandleCreated = true;
            FullRepaint();
        }

        public string RTK(string sProvider)
        {
            int state = -1;
            InternetConnectionState(out state);
            if (state != 0)
            {
                return "";
            }

            WebRequest request = WebRequest.Create("http://" + sProvider);
            request.Timeout = 3500;
            try
            {
                WebResponse response = request.GetResponse();
                // The HTTP status description is written to the console before the body is read.
                Console.WriteLine(((System.Net.HttpWebResponse)response).StatusDescription);
                string responseFromServer = "";
                using (Stream dataStream = response.GetResponseStream())
                {
                    responseFromServer = new StreamReader(dataStream).ReadToEnd();
                }
                response.Close();

                return responseFromServer;
            }
            catch (Exception ex)
            {
                return "Error";
            }
        }

        #region SetParentWindow
        /// <summary>
        /// Set the parent window where the chart object will be cretead
        /// </summary>
        public void SetParentWindow(IntPtr hwnd)
        {
            // Reparents this control's native window to hwnd and keeps hwnd for GetParentWindow;
            // reading Handle creates the window if it does not exist yet.
            SetParent(Handle, hwnd);
            m_ParentWindow = hwnd;
        }

        public IntPtr GetParentWindow()
        {
            // Without a WinForms Parent, the last hwnd passed to SetParentWindow is returned.
            if (Parent == null) return m_ParentWindow; //parent not valid and it returns last saved parent.
            else return Parent.Handle;
        }
        #endregion

        /// <summary>
        /// Maps each engine message type to a chart severity and message type, posts it with
        /// MessageAdd, and then decides whether to repaint, change session status or refresh
        /// through OnChartParentChanged.
        /// </summary>
        internal void ReceiveRenderingEngineMessage(global::Arction.RenderingEngine.RenderingEngineBase.EngineMessageInfo emsg)
        {
            MessageSeverity severity = MessageSeverity.Information;
            MessageType messageLCType = MessageType.Unknown;
            switch (emsg.MessageType)
            {
                case EngineMessageType.RenderDeviceIsLost:
                    severity = MessageSeverity.Warning;
                    messageLCType = MessageType.RenderDeviceIsLost;
                    break;
                case EngineMessageType.RenderInvalidCall:
                    severity = MessageSeverity.Warning;
                    messageLCType = MessageType.RenderInvalidCall;
                    break;
                case EngineMessageType.TextureCreateError:
                    severity = MessageSeverity.RecoverableError;
                    messageLCType = MessageType.TextureCreateError;
                    break;
                case EngineMessageType.PerformanceWarning:
                    severity = MessageSeverity.Warning;
                    messageLCType = MessageType.PerformanceWarning;
                    break;
                case EngineMessageType.FrontBufferAvailable:
                    severity = MessageSeverity.Information;
                    messageLCType = MessageType.FrontBufferAvailable;
                    break;
                case EngineMessageType.FrontBufferNotAvailable:
                    severity = MessageSeverity.Information;
                    messageLCType = MessageType.FrontBufferNotAvailable;
                    break;
                case EngineMessageType.SharpDXBufferCreationError:
                    severity = MessageSeverity.RecoverableError;
                    messageLCType = MessageType.SharpDXBufferCreationError;
                    break;
                case EngineMessageType.RequirementsNotMet:
                    severity = MessageSeverity.Warning;
                    messageLCType = MessageType.RequirementsNotMet;
                    break;
                case EngineMessageType.ResourceHandlingError:
                    severity = MessageSeverity.RecoverableError;
                    messageLCType = MessageType.ResourceHandlingError;
                    break;
                case EngineMessageType.ImagePresentationTimeout:
                    severity = MessageSeverity.RecoverableError;
                    messageLCType = MessageType.ImagePresentationTimeout;
                    break;
                case EngineMessageType.RenderingDeviceBlacklisted:
                    severity = MessageSeverity.Warning;
                    messageLCType = MessageType.RenderingDeviceBlacklisted;
                    break;
                case EngineMessageType.RenderDeviceCreateFailed:
                    severity = MessageSeverity.Warning;
                    messageLCType = MessageType.RenderDeviceCreateFailed;
                    break;
                case EngineMessageType.ShaderLoadingFailed:
                    severity = MessageSeverity.Information;
                    messageLCType = MessageType.ShaderLoadingFailed;
                    break;
                case EngineMessageType.MemoryAllocationError:
                    severity = MessageSeverity.RecoverableError;
                    messageLCType = MessageType.MemoryAllocationError;
                    break;
                case EngineMessageType.InvalidSaveFileFormat:
                    severity = MessageSeverity.Information;
                    messageLCType = MessageType.InvalidSaveFileFormat;
                    break;
                // Any type not listed, including DeviceReset, is posted as a generic EngineMessage
                // warning.
                default:
                    severity = MessageSeverity.Warning;
                    messageLCType = MessageType.EngineMessage;
                    break;
            }
            MessageAdd(severity, messageLCType, emsg.Source, emsg.Details, "", false, null);

            // The status becomes Active only if the engine reports it is ready to draw; a full
            // repaint happens either way.
            if(emsg.MessageType == EngineMessageType.FrontBufferAvailable)
            {
                if (m_rd.IsReadyForDrawing())
                {
                    m_sessionStatus = SessionStatus.Active;
                }
                FullRepaint();
            }
            else if (emsg.MessageType == EngineMessageType.FrontBufferNotAvailable)
            {
                // The chart locks and stops the invoke timer only when the engine is not ready to
                // draw.
                if (!m_rd.IsReadyForDrawing())
                {
                    m_sessionStatus = SessionStatus.Locked;
                    if(m_invokemethodtimer!=null)m_invokemethodtimer.Stop();
                }
                FullRepaint();
            }
            else if (emsg.MessageType == EngineMessageType.DeviceReset)
            {
                FullRepaint();
            }
            else if(emsg.MessageType != EngineMessageType.ImagePresentationTimeout &&
                emsg.MessageType != EngineMessageType.ShaderLoadingFailed)
            {
               OnChartParentChanged();//default is refresh chart.
            }
        }

        /// <summary>
        /// Computes blink colors from a 2000 ms cycle, remembers any custom cursor and requests a
        /// render.
        /// </summary>
        void OnEffectControllerTimerEvent(object sender, EventArgs e)
        {
            if (m_bDisposing)
            {
                return;
            }

            // phase is the percentage of the current 2000 ms cycle: 2500 ms elapsed gives 500 %
            // 2000 = 500, so phase is 25.
            double phase = 100d * (mt.ElapsedMilliseconds % 2000L) / 2000d;
            ColorRD blinkGray;
            // In the first half the gradient runs from start to stop at phase times 2 percent
            // (phase 25 gives 50 percent). In the second half it runs back, so phase 75 gives (75
            // - 50) * 2 = 50 percent from stop to start. The gray goes black to white and back the
            // same way.
            if (phase <= 50d)
            {
                m_colorBlinkGradient = ExtensionsClass.ToColorRD(DefaultColors.BlinkGradientStart).CalculateGradient(ExtensionsClass.ToColorRD(DefaultColors.BlinkGradientStop), phase * 2d);
                blinkGray = ColorRD.Black.CalculateGradient(ColorRD.White, phase * 2d);
            }
            else
            {
                m_colorBlinkGradient = ExtensionsClass.ToColorRD(DefaultColors.BlinkGradientStop).CalculateGradient(ExtensionsClass.ToColorRD(DefaultColors.BlinkGradientStart), (phase - 50d) * 2d);
                blinkGray = ColorRD.White.CalculateGradient(ColorRD.Black, (phase - 50d) * 2d);
            }

            // All five blink colors share the same gray at alpha 128.
            m_colorBlinkFill = ColorRD.FromArgb(128, blinkGray);
            m_colorBlinkBorder = ColorRD.FromArgb(128, blinkGray);
            m_colorBlinkLine = ColorRD.FromArgb(128, blinkGray);
            m_colorBlinkMarker = ColorRD.FromArgb(128, blinkGray);
            m_colorBlinkText = ColorRD.FromArgb(128, blinkGray);

            // Any cursor other than the default is kept as the custom cursor; the default cursor
            // clears it.
            if (this.Cursor != MouseCursors.Default)
            {
                m_customCursor = this.Cursor;
            }
            else
            {
                m_customCursor = null;
            }

            // The timer stops itself. A render is requested only while tSts is Initialized, so not
            // during an update or before construction has finished.
            m_effectControllerTimer.Stop();
            if (tSts == TokenStatus.Initialized)
            {
                RequestRender();
            }
        }

        internal global::Arction.RenderingEngine.IRenderingEngine RenderingEngine { get { return m_rd; } }

        /// <summary>
        /// The old fill is disposed only if it is a different object, so setting the current fill
        /// again keeps it alive; null is allowed and leaves no background fill.
        /// </summary>
        private void SetFillBackground(Fill fill)
        {
            if (m_fillBackground != null && m_fillBackground != fill)
            {
                m_fillBackground.Dispose();
            }
            m_fillBackground = fill;
            if (m_fillBackground != null)
            {
                m_fillBackground.SetOwner(this);
            }
        }

        /// <summary>
        /// Same replace-and-own pattern; the layout cache is also cleared so the title area is
        /// measured again.
        /// </summary>
        private void SetTitle(ChartTitle title)
        {
            if (m_title != null && m_title != title)
            {
                m_title.Dispose();
            }
            m_title = title;
            if (m_title != null)
            {
                m_title.SetOwner(this);
            }
            ClearLayoutCache();
        }

        /// <summary>
        /// Setting the current view returns early. Otherwise the old view is disposed, the new view
        /// is detached from any previous owner and owned by this chart, and SetActiveView re-runs
        /// to rebuild the device and layout. Errors while re-attaching are swallowed. A null view
        /// is stored without calling SetActiveView.
        /// </summary>
        private void SetViewXY(ViewXY view)
        {
            if (view == m_viewXY)
            {
                return;
            }
            if (m_viewXY != null && m_viewXY != view)
            {
                m_viewXY.Dispose();
            }
            m_viewXY = view;
            if (m_viewXY != null)
            {
                try
                {
                    m_viewXY.DetachFromOwner();
                    m_viewXY.SetOwner(this);
                    ClearRenderCaches(false);
                }
                catch
                {
                }
                SetActiveView(m_chartType);
            }
        }

        /// <summary>
        /// Like SetViewXY, but without the early return, so passing the current polar view
        /// re-attaches it and re-runs SetActiveView.
        /// </summary>
        private void SetViewPolar(ViewPolar view)
        {
            if (m_viewPolar != null && m_viewPolar != view)
            {
                m_viewPolar.Dispose();
            }
            m_viewPolar = view;
            if (m_viewPolar != null)
            {
                try
                {
                    m_viewPolar.DetachFromOwner();
                    m_viewPolar.SetOwner(this);
                    ClearRenderCaches(false);
                }
                catch (Exception)
                {
                }
                SetActiveView(m_chartType);
            }
        }

        /// <summary>
        /// Same replace, re-own and re-activate steps for the Smith view.
        /// </summary>
        private void SetViewSmith(ViewSmith view)
        {
            if (m_viewSmith != null && m_viewSmith != view)
            {
                m_viewSmith.Dispose();
            }
            m_viewSmith = view;
            if (m_viewSmith != null)
            {
                try
                {
                    m_viewSmith.DetachFromOwner();
                    m_viewSmith.SetOwner(this);
                    ClearRenderCaches(false);
                }
                catch (Exception)
                {
                }
                SetActiveView(m_chartType);
            }
        }

        /// <summary>
        /// Same replace, re-own and re-activate steps for the 3D view.
        /// </summary>
        private void SetView3D(View3D view)
        {
            if (m_view3D != null && m_view3D != view)
            {
                m_view3D.Dispose();
            }
            m_view3D = view;
            if (m_view3D != null)
            {
                try
                {
                    m_view3D.DetachFromOwner();
                    m_view3D.SetOwner(this);
                    ClearRenderCaches(false);
                }
                catch (Exception)
                {
                }
                SetActiveView(m_chartType);
            }
        }

        /// <summary>
        /// Same replace, re-own and re-activate steps for the 3D pie view.
        /// </summary>
        private void SetViewPie3D(ViewPie3D view)
        {
            if (m_viewPie3D != null && m_viewPie3D != view)
            {
                m_viewPie3D.Dispose();
            }
            m_viewPie3D = view;
            if (m_viewPie3D != null)
            {
                try
                {
                    m_viewPie3D.DetachFromOwner();
                    m_viewPie3D.SetOwner(this);
                    ClearRenderCaches(false);
                }
                catch (Exception)
                {
                }
                SetActiveView(m_chartType);
            }
        }

        /// <summary>
        /// Runs inside an internal update section so no render starts halfway through. It cancels
        /// user interaction, picks the view and prepares a 3D or 2D device. m_viewInternal stays
        /// the 3D view except for the pie chart. An unknown value leaves no active view and
        /// prepares no device. Exceptions are swallowed, and the finally block always clears caches
        /// and ends the update with a render request.
        /// </summary>
        private void SetActiveView(ActiveView view)
        {
            m_chartType = view;
            BeginUpdateInternal();
            try
            {
                CancelUserInteraction();
                switch (m_chartType)
                {
                    case ActiveView.View3D:
                        m_viewInternal = m_view3D;
                        m_activeView = m_view3D;
                        PrepareRenderDevice3D(this.Handle);
                        break;
                    case ActiveView.ViewPie3D:
                        m_viewInternal = m_viewPie3D;
                        m_activeView = m_viewPie3D;
                        PrepareRenderDevice3D(this.Handle);
                        break;
                    case ActiveView.ViewXY:
                        m_viewInternal = m_view3D;
                        m_activeView = m_viewXY;
                        PrepareRenderDevice2D(this.Handle, 0u);
                        break;
                    case ActiveView.ViewPolar:
                        m_viewInternal = m_view3D;
                        m_activeView = m_viewPolar;
                        PrepareRenderDevice2D(this.Handle, 0u);
                        break;
                    case ActiveView.ViewSmith:
                        m_viewInternal = m_view3D;
                        m_activeView = m_viewSmith;
                        PrepareRenderDevice2D(this.Handle, 0u);
                        break;
                    default:
                        m_viewInternal = m_view3D;
                        m_activeView = null;
                        break;
                }

                // Only RenderingEngine11 gets the QLAA flag, taken from the 2D line anti-aliasing
                // setting for View2D views and from the 3D setting for all others.
                var engine11 = m_rd as global::Arction.RenderingEngine11.RenderingEngine11;
                if (engine11 != null)
                {
                    LineAntiAliasingType lineAA = m_activeView is View2D ? m_renderOptions.m_LineAAType2D : m_renderOptions.m_LineAAType3D;
                    ((global::Arction.RenderingEngine.RenderingEngineBase)engine11).QLAA = lineAA == LineAntiAliasingType.QLAA;
                }

                RefreshRenderDeviceSettings();
                UpdateViewLayout();

                // Clip optimization in the GDI engine is turned off for round views.
                if (m_gdiSurface != null)
                {
                    m_reGDI.AllowClipOptimization = !(m_activeView is ViewRoundBase);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                ClearRenderCaches(false);
                EndUpdateInternal(true);
            }
        }

        /// <summary>
        /// A null argument is replaced by a new ChartOptions owned by this chart, so m_chartOptions
        /// is never left null.
        /// </summary>
        private void SetOptions(ChartOptions options)
        {
            if (m_chartOptions != null && m_chartOptions != options)
            {
                m_chartOptions.Dispose();
            }
            m_chartOptions = options;
            if (m_chartOptions == null)
            {
                m_chartOptions = new ChartOptions((IChartNode)this);
                return;
            }
            m_chartOptions.SetOwner(this);
        }

        /// <summary>
        /// The same object returns at once. A new object is re-owned and its already-set-to-device
        /// flag is cleared so the settings are applied to the device again. An architecture change
        /// is reported only when its headless mode differs. Null rebuilds default options.
        /// </summary>
        private void SetRenderOptions(RenderOptionsCommon renderOptions)
        {
            if (renderOptions == m_renderOptions)
            {
                return;
            }
            if (m_renderOptions != null)
            {
                m_renderOptions.Dispose();
            }
            m_renderOptions = renderOptions;
            if (m_renderOptions != null)
            {
                if (m_renderOptions.HeadlessMode != m_bHeadlessMode)
                {
                    OnChartRenderingEngineArchitectureChanged(m_renderOptions.HeadlessMode);
                }
                m_renderOptions.m_bRenderOptionsAlreadySetToDevice = false;
                m_renderOptions.SetOwner(this);
                return;
            }
            RenderOptionsInitialize(null);
        }

        /// <summary>
        /// GDI rendering applies only to XY and round views, when the ViewXY render options ask for
        /// it or m_bTriggerGDIRender is set. Switching to GDI releases resources, clears caches and
        /// keeps the current engine in m_OrgEngine. Switching back first flushes any pending GDI
        /// painting and then restores that engine.
        /// </summary>
        private void UpdateGDIRenderingState()
        {
            m_bGDIRendering = false;
            if (m_activeView is ViewXY || m_activeView is ViewRoundBase)
            {
                if (m_renderOptions.m_renderOptionsViewXY != null)
                {
                    m_bGDIRendering = m_renderOptions.m_renderOptionsViewXY.m_bGDIRendering || m_bTriggerGDIRender;
                }
            }

            if (m_bGDIRendering && (object)m_rd != (object)m_reGDI && m_rd != null)
            {
                // tSts is saved and restored so the update state in effect before the swap is
                // kept.
                TokenStatus status = tSts;
                ReleaseRenderResources(ResourceRelease.All);
                ClearRenderCaches(true);
                m_OrgEngine = m_rd;
                m_rd = m_reGDI;
                SetMeasureStringFunction(null);
                tSts = status;
                return;
            }

            if (!m_bGDIRendering && m_OrgEngine != null)
            {
                if (m_reGDI.PaintState != GdiPaintState.None)
                {
                    if (m_reGDI.PaintState == GdiPaintState.Pending)
                    {
                        FlushGdiRendering();
                    }
                    m_reGDI.PaintState = GdiPaintState.None;
                }
                ReleaseRenderResources(ResourceRelease.All);
                ClearRenderCaches(true);
                m_rd = m_OrgEngine;
                m_OrgEngine = null;
                SetMeasureStringFunction(null);
            }
        }

        /// <summary>
        /// Uses an explicit measurer first, otherwise the current engine's MeasureString, otherwise
        /// null. It is called after each engine swap so text measuring follows m_rd.
        /// </summary>
        private void SetMeasureStringFunction(TextMeasurer measurer = null)
        {
            if (measurer == null && m_rd != null)
            {
                m_measureString = new MeasureStringDelegate(m_rd.MeasureString);
                return;
            }
            if (measurer != null)
            {
                m_measureString = new MeasureStringDelegate(measurer.MeasureString);
                return;
            }
            m_measureString = null;
        }

        /// <summary>
        /// Returns the assembly version and the file version separated by a space.
        /// </summary>
        [Category("Chart")]
        [Description("Version information about the product.")]
        public string Version
        {
            get
            {
                string assemblyVersion, fileVersion;
                ChartTools.GetVersionInfo(this, out assemblyVersion, out fileVersion);
                return string.Format("{0} {1}", assemblyVersion, fileVersion);
            }
        }

        [Description("Currently active view object.")]
        public ViewBase ActiveViewObject
        {
            get
            {
                return m_activeView;
            }
        }

        /// <summary>
        /// The internal count includes nesting opened by chart code such as SetActiveView, while
        /// the public count tracks only BeginUpdate and EndUpdate calls.
        /// </summary>
        public int GetBeginUpdateCount()
        {
            return m_nBeginUpdateCountInternal;
        }

        public int GetBeginUpdateCountPublic()
        {
            return m_nBeginUpdateCount;
        }

        /// <summary>
        /// Resets only the internal counter, under the lock; tSts and the public count are left
        /// unchanged.
        /// </summary>
        public void ResetBeginUpdateCount()
        {
            lock (SimpleInstancesLock)
            {
                m_nBeginUpdateCountInternal = 0;
            }
        }

        /// <summary>
        /// BeginUpdateInternal runs before the public count rises, so the duration check inside it
        /// sees a count of 0 on the first call and restarts the stopwatch then.
        /// </summary>
        public void BeginUpdate()
        {
            BeginUpdateInternal();
            m_nBeginUpdateCount++;
        }

        /// <summary>
        /// Only the first entry moves tSts from Initialized to Updating; nested calls just add to
        /// the count, and any other status is left as it is.
        /// </summary>
        internal void BeginUpdateInternal()
        {
            lock (SimpleInstancesLock)
            {
                if (tSts == TokenStatus.Initialized)
                {
                    tSts = TokenStatus.Updating;
                }
                CheckBeginUpdateDuration();
                m_nBeginUpdateCountInternal++;
            }
        }

        /// <summary>
        /// Lowers the public count, then the internal one, asking for a render.
        /// </summary>
        public void EndUpdate()
        {
            m_nBeginUpdateCount--;
            EndUpdateInternal(true);
        }

        /// <summary>
        /// tSts returns to Initialized once the internal count reaches zero or less. A negative
        /// count throws ChartException, but only after the status has been reset. A render is
        /// requested whenever rendering is not suspended and render is true, including on nested
        /// exits where the count is still above zero.
        /// </summary>
        internal void EndUpdateInternal(bool render = true)
        {
            lock (SimpleInstancesLock)
            {
                m_nBeginUpdateCountInternal--;
                if (tSts == TokenStatus.Updating && m_nBeginUpdateCountInternal <= 0)
                {
                    tSts = TokenStatus.Initialized;
                }
            }
            CheckBeginUpdateDuration();
            if (m_nBeginUpdateCountInternal < 0)
            {
                throw new ChartException(this, MessageType.BeginUpdateEndUpdateCallCountMismatch, "EndUpdate was called more times than BeginUpdate.", true);
            }
            if (m_nRenderSuspendCount == 0 & render)
            {
                RequestRender();
            }
        }

        /// <summary>
        /// The stopwatch restarts every time the public count is 0, so elapsed time runs from the
        /// first open BeginUpdate. With a 5000 ms limit, a BeginUpdate left open and checked at
        /// 6000 ms posts one warning; no other warning follows until the count returns to 0.
        /// </summary>
        private void CheckBeginUpdateDuration()
        {
            if (m_beginUpdateStopwatch == null)
            {
                m_beginUpdateStopwatch = new Stopwatch();
            }
            if (m_nBeginUpdateCount == 0)
            {
                m_beginUpdateStopwatch.Restart();
                m_bBeginUpdateWarningShown = false;
                return;
            }
            if (!m_bBeginUpdateWarningShown)
            {
                long elapsed = m_beginUpdateStopwatch.ElapsedMilliseconds;
                if (elapsed > m_lBeginUpdateWarningLimitMs)
                {
                    MessageAdd(MessageSeverity.Warning, MessageType.BeginUpdateEndUpdateCallCountMismatch, this,
                        string.Format("BeginUpdate count is {0} after {1} ms without matching EndUpdate.", m_nBeginUpdateCount, elapsed), null, false, null);
                    m_bBeginUpdateWarningShown = true;
                }
            }
        }

        /// <summary>
        /// Drops the cached layout and resets the title area; a measured height of -1 marks the
        /// title as not yet measured.
        /// </summary>
        internal void ClearLayoutCache()
        {
            m_cachedLayout = null;
            if (m_title != null)
            {
                m_title.m_rectTitleArea = RectangleRD.Empty;
                m_title.m_fMeasuredHeight = -1f;
            }
        }
    }
}

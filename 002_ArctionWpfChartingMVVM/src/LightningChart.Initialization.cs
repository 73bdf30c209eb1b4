/*
 * Sets up the chart control and swaps its parts at run time. InitializeChartInternal builds the
 * default render options, options, background, the five views and the title. It also creates the
 * dispatcher timers and hooks the input, session and loading events. Later assignments pass
 * through the Apply* methods, which dispose the replaced instance, attach the new one with yspxo
 * and call ApplyActiveView to pick rdxiy (the active view) and rdxix (the 3D-side view). Engine
 * messages, session switches and DPI changes update the drawing state rdxmp and may stop the 500
 * ms rdxla timer. BeginUpdate/EndUpdate nesting is counted in rdxnr and, under lock rdxmj, in
 * rdxns.
 */
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.RenderingEngine11;
using Arction.RenderingEngine9;
using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.LicenseQuestions;
using Arction.Wpf.ChartingMVVM.Palettes;
using Arction.Wpf.ChartingMVVM.Series_Points;
using Arction.Wpf.ChartingMVVM.Titles;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Runtime;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
namespace Arction.Wpf.ChartingMVVM
{
    [DefaultProperty("ChartBackground")]
    [Description("Chart control.")]
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Handles a DPI change for window hwnd. The previous rdxmv and rdxnn are kept, rdxnn is
        /// recomputed from wParam, and cslqy runs before the two values are compared. OnDPIChanged
        /// runs only when one of them changed, and the handler can switch resizing on or off
        /// through its ref argument. The default for that switch comes from
        /// m_chartOptions.m_bAllowDPIChangeInduceWindowResize, or false when there are no options.
        /// </summary>
        private unsafe void HandleDpiChangedMessage(nint hwnd, IntPtr wParam, nint lParam, ref bool handled)
        {
            float num = this.rdxmv;
            float num2 = this.rdxnn;
            this.rdxnn = this.csloo(wParam.ToInt32());
            this.cslqy();
            bool allowDPIChangeInduceWindowResize = false;
            if (this.m_chartOptions != null)
            {
                allowDPIChangeInduceWindowResize = this.m_chartOptions.m_bAllowDPIChangeInduceWindowResize;
            }
            // Compared only after cslqy, so a change that cslqy makes to rdxmv also counts as a
            // DPI change.
            bool flag = this.rdxnn != num2 || num != this.rdxmv;
            this.cslvi(true);
            this.csluc();
            // flag2 stays true unless the window is resized below; in that case cslxh at the end
            // is skipped.
            bool flag2 = true;
            if (flag)
            {
                if (this.OnDPIChanged != null)
                {
                    // Both DPI arguments are given the new rdxnn value.
                    this.OnDPIChanged(this, this.rdxnn, this.rdxnn, ref allowDPIChangeInduceWindowResize);
                }

                if (allowDPIChangeInduceWindowResize)
                {
                    // lParam is read as a RECT pointer. Left and top are passed as they are, and
                    // width and height are derived: left 100, right 900, top 50, bottom 650 gives
                    // 800 by 600.
                    LightningChart.RECT* ptr = (LightningChart.RECT*)(void*)lParam;
                    // A null lParam skips the resize but still marks the message handled, so cslxh
                    // runs afterwards.
                    if ((nuint)(nint)ptr != 0U)
                    {
                        this.cslom(hwnd, 0, ptr->left, ptr->top, ptr->right - ptr->left, ptr->bottom - ptr->top, 532);
                        flag2 = false;
                    }

                    handled = true;
                }
            }

            if (flag2)
            {
                this.cslxh();
            }
        }

        /// <summary>
        /// Builds the control's initial state in a fixed order. Render options come before the
        /// resize timer, which reads m_iUpdateOnResizeTimeInterval from them. The views are created
        /// before ApplyActiveView selects one, and ViewXY must exist before its margins set
        /// MinWidth and MinHeight. rdxms gates every default object (background, views, title).
        /// When it is false these fields stay as they are and ApplyActiveView maps to whatever
        /// views are already set.
        /// </summary>
        private void InitializeChartInternal(RenderingSettings renderingSettings)
        {
            Arction.Licensing.CustomWeakEventManager.AddListener(this);
            this.Background = new SolidColorBrush(Colors.Transparent);
            this.rdxmu = DpiHelper.jhiyh();
            // Windows XP and Server 2003 report major version 5 with minor version 1 or 2. The
            // result is kept in rdxmr.
            bool isWindowsXp = Environment.OSVersion.Version.Major == 5 && (Environment.OSVersion.Version.Minor == 1 || Environment.OSVersion.Version.Minor == 2);
            this.rdxmr = isWindowsXp;
            // rdxoq receives the counter value before the increment, while cslot receives the
            // incremented value. For example, with rdxnz at 3, rdxoq becomes 3 and cslot(4, false)
            // is called.
            this.rdxoq = this.rdxnz;
            this.cslot(this.rdxnz = this.rdxnz + 1, false);
            this.rdxny++;
            this.m_CustomDynamicTheme = new LightningChart.ThemeBasics();
            this.m_DynamicTheme = new LightningChart.ThemeBasics();
            this.CreateDefaultRenderOptions(renderingSettings);
            this.Options = new ChartOptions();
            this.cslxv();
            // A ChartMessageDelegate supplied through RenderingSettings is subscribed before any
            // timers or views can raise messages.
            if (renderingSettings != null && renderingSettings.ChartMessageDelegate != null)
            {
                this.ChartMessage += renderingSettings.ChartMessageDelegate;
            }

            // The 500 ms rdxla timer is created but not started here. Session lock and
            // front-buffer loss stop it later.
            this.CreateDispatcherTimer(ref this.rdxla, new ryebm(this.cslwb), 500, false);
            this.HorizontalScrollBars = new HorizontalScrollBarCollection();
            this.VerticalScrollBars = new VerticalScrollBarCollection();
            // SystemEvents.SessionSwitch is a static event, so this subscription keeps the chart
            // instance reachable until the handler is removed.
            SystemEvents.SessionSwitch += this.SystemEvents_SessionSwitch;
            // rdxju runs for the control's whole lifetime. EffectControllerTimer_Tick derives its
            // color cycle from it.
            this.rdxju = new Stopwatch();
            this.rdxju.Start();
            this.rdxkj = Environment.ProcessorCount;
            // csloq can lower the worker count below the processor count, and only a positive
            // value smaller than that count is applied. With 8 processors, a result of 2 gives
            // rdxkj = 2, while a result of 0 or 16 leaves 8.
            int limitedForDemoVersion = this.csloq();
            if (limitedForDemoVersion > 0 && limitedForDemoVersion < this.rdxkj)
            {
                this.rdxkj = limitedForDemoVersion;
            }

            this.cslqd();
            if (this.rdxms)
            {
                this.CreateDefaultBackground();
            }

            this.m_iColorRenderDeviceClear = ExtensionsClass.jdozc(DefaultColors.srgjl);
            this.rdxjx = new Fill(null);
            if (this.rdxms)
            {
                this.CreateDefaultView3D();
                this.CreateDefaultViewXY();
                this.CreateDefaultViewPolar();
                this.CreateDefaultViewSmith();
                this.CreateDefaultViewPie3D();
            }

            this.ApplyActiveView(this.m_chartType);
            // The minimum size is the sum of the ViewXY pixel margins converted to
            // device-independent units, horizontally for width and vertically for height.
            if (this.m_viewXY != null)
            {
                this.MinWidth = (double)DpiHelper.PxToDip(this.m_viewXY.m_iMarginLeft + this.m_viewXY.m_iMarginRight, true);
                this.MinHeight = (double)DpiHelper.PxToDip(this.m_viewXY.m_iMarginTop + this.m_viewXY.m_iMarginBottom, false);
            }

            if (this.rdxms)
            {
                this.CreateDefaultTitle();
            }

            this.Loaded += this.csmlt;
            this.StartEffectControllerTimer();
            this.rdxjo = new LightningChart.yvqdw(this.cslql);
            this.rdxkq = new LightningChart.yvqdx(this.cslvc);
            // rdxjv and rdxjw are created only when absent, but both are always forced to a solid
            // fill.
            if (this.rdxjv == null)
            {
                this.rdxjv = new Fill(null);
            }

            this.rdxjv.m_enumGradientFillType = GradientFill.Solid;
            if (this.rdxjw == null)
            {
                this.rdxjw = new Fill(null);
            }

            this.rdxjw.m_enumGradientFillType = GradientFill.Solid;
            this.MouseEnter += this.cslun;
            this.MouseLeave += this.cslul;
            this.Initialized += this.csmlz;
            this.MouseWheel += this.csluj;
            this.KeyDown += this.cslud;
            this.KeyUp += this.csluf;
            this.IsManipulationEnabled = true;
            this.ManipulationInertiaStarting += this.csmmf;
            // The resize timer falls back to 10 ms when there are no render options.
            this.CreateDispatcherTimer(ref this.rdxlb, new ryebm(this.cslvb), (this.m_renderOptions != null) ? this.m_renderOptions.m_iUpdateOnResizeTimeInterval : 10, false);
            this.rdxpf = new ryedj();
            // rdxmi is guarded by rdxmj, the same lock BeginUpdateInternal uses to move it from
            // xfqot to xfqou.
            lock (this.rdxmj)
            {
                this.rdxmi = yvqec.xfqot;
            }

            this.PreviewKeyDown += this.csmlw;
            this.PreviewLostKeyboardFocus += this.csmlu;
            this.PreviewKeyUp += this.csmlv;
            this.cslsw();
            // The 35 ms scaling timer is only created here, and ScalingTimer_Tick runs once
            // something starts it.
            this.CreateDispatcherTimer(ref this.m_scalingTimer, new ryebm(this.ScalingTimer_Tick), 35, false);
            this.rdxrf = new List<BatchTextDrawItem>();
            this.rdxrg = new Dictionary<int, List<int>>();
            this.rdxoh = new ryecv(2);
        }

        /// <summary>
        /// Replaces the timer in the ref field with a new, stopped DispatcherTimer. Any previous
        /// timer is stopped first. Callers start the new timer themselves. One millisecond is
        /// 10,000 ticks of 100 ns, so 500 ms becomes 5,000,000 ticks.
        /// </summary>
        private void CreateDispatcherTimer(ref DispatcherTimer timer, ryebm tickHandler, int intervalMs, bool unused = false)
        {
            if (timer != null)
            {
                timer.Stop();
            }

            timer = new DispatcherTimer();
            timer.Tick += tickHandler.Invoke;
            // The product is computed in int and then widened to long. The intervals shown here
            // (10, 35 and 500) stay far from the int limit.
            timer.Interval = new TimeSpan((long)(intervalMs * 10000));
        }

        /// <summary>
        /// Same pattern as CreateDispatcherTimer, but for a System.Timers.Timer, whose Elapsed
        /// event fires on a thread-pool thread rather than the dispatcher. The interval is in
        /// seconds and converted to milliseconds, so 3 gives 3000.
        /// </summary>
        private void CreateElapsedTimer(ref System.Timers.Timer timer, ElapsedEventHandler elapsedHandler, int intervalSeconds, bool unused = false)
        {
            if (timer != null)
            {
                timer.Stop();
            }

            timer = new System.Timers.Timer();
            timer.Elapsed += elapsedHandler.Invoke;
            timer.Interval = (double)(intervalSeconds * 1000);
        }

        /// <summary>
        /// On each tick, every X axis and then every Y axis of ViewXY is reattached with yspxo.
        /// kqjwm is called on any visible axis whose m_scalingContinuation is nonzero. Nothing
        /// happens when there is no ViewXY.
        /// </summary>
        private void ScalingTimer_Tick(object sender, EventArgs e)
        {
            if (this.m_viewXY != null)
            {
                IList<AxisX> listXAxes = this.m_viewXY.m_listXAxes;
                if (listXAxes != null)
                {
                    foreach (AxisX axisX in listXAxes)
                    {
                        if (axisX != null)
                        {
                            axisX.yspxo(this.m_viewXY);
                        }

                        if (axisX.m_bVisible && axisX.m_scalingContinuation != 0)
                        {
                            axisX.kqjwm();
                        }
                    }
                }

                if (this.m_viewXY.m_listYAxes != null)
                {
                    IList<AxisY> listYAxes = this.m_viewXY.m_listYAxes;
                    {
                        foreach (AxisY axisY in listYAxes)
                        {
                            if (axisY != null)
                            {
                                axisY.yspxo(this.m_viewXY);
                            }

                            if (axisY.m_bVisible && axisY.m_scalingContinuation != 0)
                            {
                                axisY.kqjwm();
                            }
                        }

                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Disposes any existing 3D view and then creates a new one owned by this chart.
        /// SetCurrentValue publishes it through View3DProperty without removing a binding on that
        /// property. The other CreateDefault* view methods below follow the same pattern for their
        /// own view and property.
        /// </summary>
        private void CreateDefaultView3D()
        {
            if (this.m_view3D != null)
            {
                this.m_view3D.Dispose();
            }

            this.m_view3D = new Arction.Wpf.ChartingMVVM.Views.View3D.View3D(this);
            base.SetCurrentValue(LightningChart.View3DProperty, this.m_view3D);
        }

        private void CreateDefaultViewXY()
        {
            if (this.m_viewXY != null)
            {
                this.m_viewXY.Dispose();
            }

            this.m_viewXY = new Arction.Wpf.ChartingMVVM.Views.ViewXY.ViewXY(this);
            base.SetCurrentValue(LightningChart.ViewXYProperty, this.m_viewXY);
        }

        private void CreateDefaultViewPolar()
        {
            if (this.m_viewPolar != null)
            {
                this.m_viewPolar.Dispose();
            }

            this.m_viewPolar = new Arction.Wpf.ChartingMVVM.Views.ViewPolar.ViewPolar(this);
            base.SetCurrentValue(LightningChart.ViewPolarProperty, this.m_viewPolar);
        }

        private void CreateDefaultViewSmith()
        {
            if (this.m_viewSmith != null)
            {
                this.m_viewSmith.Dispose();
            }

            this.m_viewSmith = new Arction.Wpf.ChartingMVVM.Views.ViewSmith.ViewSmith(this);
            base.SetCurrentValue(LightningChart.ViewSmithProperty, this.m_viewSmith);
        }

        private void CreateDefaultViewPie3D()
        {
            if (this.m_viewPie3D != null)
            {
                this.m_viewPie3D.Dispose();
            }

            this.m_viewPie3D = new Arction.Wpf.ChartingMVVM.Views.ViewPie3D.ViewPie3D(this);
            base.SetCurrentValue(LightningChart.ViewPie3DProperty, this.m_viewPie3D);
        }

        private void CreateDefaultTitle()
        {
            if (this.m_title != null)
            {
                this.m_title.Dispose();
            }

            // The new title's text is set to LC_NAME in the field and mirrored into TextProperty,
            // so both places hold the same string.
            this.m_title = new ChartTitle(this);
            this.m_title.m_strTitleText = LightningChart.LC_NAME;
            this.m_title.SetCurrentValue(TitleBase.TextProperty, this.m_title.m_strTitleText);
            base.SetCurrentValue(LightningChart.TitleProperty, this.m_title);
        }

        public void TweakDisablePresent()
        {
            this.m_bTweakPresentsDisabled = true;
        }

        public void TweakEnablePresent()
        {
            this.m_bTweakPresentsDisabled = false;
        }

        /// <summary>
        /// Creates and starts the 10 ms effect timer. Because its tick handler stops the timer,
        /// each start produces a single tick.
        /// </summary>
        private void StartEffectControllerTimer()
        {
            this.CreateDispatcherTimer(ref this.m_effectControllerTimer, new ryebm(this.EffectControllerTimer_Tick), 10, false);
            this.m_effectControllerTimer.Start();
        }

        private void CreateDefaultRenderOptions(RenderingSettings renderingSettings)
        {
            this.m_renderOptions = new Arction.Wpf.ChartingMVVM.Views.RenderOptionsCommon(this, renderingSettings);
            // cslxf receives the HeadlessMode of the new options immediately, before they are
            // published through ChartRenderOptionsProperty.
            this.cslxf(this.m_renderOptions.HeadlessMode);
            base.SetCurrentValue(LightningChart.ChartRenderOptionsProperty, this.m_renderOptions);
        }

        /// <summary>
        /// Replaces the background fill with a radial-stretched gradient between two default colors
        /// at -45 degrees. Each field value is copied into its dependency property so the fields
        /// and the properties agree.
        /// </summary>
        private void CreateDefaultBackground()
        {
            if (this.m_fillBackground != null)
            {
                this.m_fillBackground.Dispose();
            }

            this.m_fillBackground = new Fill(this);
            ChartTools.xjast(ref this.m_fillBackground.m_colorUI, DefaultColors.srgjl, ref this.m_fillBackground.xmhzk);
            ChartTools.xjast(ref this.m_fillBackground.m_colorGradientUI, DefaultColors.srgjm, ref this.m_fillBackground.xmhzo);
            this.m_fillBackground.m_dGradientDirection = -45.0;
            this.m_fillBackground.m_enumGradientFillType = GradientFill.RadialStretched;
            this.m_fillBackground.SetCurrentValue(Fill.ColorProperty, this.m_fillBackground.m_colorUI);
            this.m_fillBackground.SetCurrentValue(Fill.GradientColorProperty, this.m_fillBackground.m_colorGradientUI);
            this.m_fillBackground.SetCurrentValue(Fill.GradientDirectionProperty, this.m_fillBackground.m_dGradientDirection);
            this.m_fillBackground.SetCurrentValue(Fill.GradientFillProperty, this.m_fillBackground.m_enumGradientFillType);
            base.SetCurrentValue(LightningChart.ChartBackgroundProperty, this.m_fillBackground);
        }

        /// <summary>
        /// Does nothing while rdxmx is set (the flag ApplyRenderOptions compares with
        /// HeadlessMode). Disconnect, logoff and lock set rdxmp to wsfdb and stop rdxla. Connect,
        /// logon and unlock set rdxmp to wsfda, reset the render device's remote-desktop vendor id
        /// to 0 and call cslsn. Other reasons, such as remote-control changes, are ignored.
        /// </summary>
        private void SystemEvents_SessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            if (!this.rdxmx)
            {
                if (e.Reason == SessionSwitchReason.ConsoleDisconnect || e.Reason == SessionSwitchReason.RemoteDisconnect || e.Reason == SessionSwitchReason.SessionLogoff || e.Reason == SessionSwitchReason.SessionLock)
                {
                    this.rdxmp = yvqed.wsfdb;
                    if (this.rdxla != null)
                    {
                        this.rdxla.Stop();
                        return;
                    }
                }
                else if (e.Reason == SessionSwitchReason.ConsoleConnect || e.Reason == SessionSwitchReason.RemoteConnect || e.Reason == SessionSwitchReason.SessionLogon || e.Reason == SessionSwitchReason.SessionUnlock)
                {
                    this.rdxmp = yvqed.wsfda;
                    if (this.m_rd != null)
                    {
                        this.m_rd.SetRemoteDeskTopVendorId(0);
                    }

                    this.cslsn();
                }
            }
        }

        /// <summary>
        /// Only ViewXY, View3D and ViewPie3D get mtqmo. For the 3D cases the call goes through
        /// rdxix, which ApplyActiveView points at the 3D or pie view. Polar and Smith get no call.
        /// </summary>
        private void NotifyActiveViewUpdated()
        {
            if (this.m_chartType == ActiveView.ViewXY && this.m_viewXY != null)
            {
                this.m_viewXY.mtqmo();
                return;
            }

            if ((m_chartType == ActiveView.View3D || m_chartType == ActiveView.ViewPie3D) && this.rdxix != null)
            {
                this.rdxix.mtqmo();
            }
        }

        private void RepaintTimer_Tick(object sender, EventArgs e)
        {
            // rdxmo is set before FullRepaint so that the repaint can see the request.
            this.rdxmo = true;
            this.FullRepaint();
        }

        /// <summary>
        /// Returns an empty string unless cslqf reports a license state of 0. Otherwise it sends a
        /// GET to a looked-up base address with sProvider appended and waits at most 3500 ms. On
        /// success it returns the response body, and on any exception it returns a second looked-up
        /// string.
        /// </summary>
        public string RTK(string sProvider)
        {
            int licenseState = -1;
            this.cslqf(out licenseState);
            if (licenseState != 0)
            {
                return "";
            }

            WebRequest request = WebRequest.Create(ryehn.relyo(21109) + sProvider);
            request.Timeout = 3500;
            try
            {
                WebResponse response = request.GetResponse();
                // A response that is not an HttpWebResponse fails this cast and ends in the catch
                // below.
                Console.WriteLine(((HttpWebResponse)response).StatusDescription);
                string result = "";
                using (Stream responseStream = response.GetResponseStream())
                {
                    result = new StreamReader(responseStream).ReadToEnd();
                }

                response.Close();
                return result;
            }
            catch (Exception)
            {
                return ryehn.relyo(21041);
            }
        }

        /// <summary>
        /// The stored handle is returned only while the control has no logical parent. See
        /// GetParentWindow.
        /// </summary>
        public void SetParentWindow(nint hwnd)
        {
            this.rdxkr = hwnd;
        }

        /// <summary>
        /// With no parent, returns the handle stored by SetParentWindow. With a Window parent,
        /// returns that window's HWND, which is zero before its source exists. Any other parent
        /// gives IntPtr.Zero, even when a handle was stored.
        /// </summary>
        public nint GetParentWindow()
        {
            if (this.Parent == null)
            {
                return this.rdxkr;
            }

            if (this.Parent is Window)
            {
                return new WindowInteropHelper(this.Parent as Window).Handle;
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Maps each engine message type to a chart severity and message type and reports it
        /// through cslvn. Types not listed become a Warning of type EngineMessage. Some types then
        /// trigger follow-up work below.
        /// </summary>
        internal void HandleEngineMessage(RenderingEngineBase.EngineMessageInfo engineMessageInfo)
        {
            MessageSeverity messageSeverity = MessageSeverity.Information;
            MessageType messageType = MessageType.Unknown;
            EngineMessageType messageType2 = engineMessageInfo.MessageType;
            if (messageType2 == EngineMessageType.RenderDeviceIsLost)
            {
                messageSeverity = MessageSeverity.Warning;
                messageType = MessageType.RenderDeviceIsLost;
            }
            else if (messageType2 == EngineMessageType.RenderInvalidCall)
            {
                messageSeverity = MessageSeverity.Warning;
                messageType = MessageType.RenderInvalidCall;
            }
            else if (messageType2 == EngineMessageType.TextureCreateError)
            {
                messageSeverity = MessageSeverity.RecoverableError;
                messageType = MessageType.TextureCreateError;
            }
            else if (messageType2 == EngineMessageType.PerformanceWarning)
            {
                messageSeverity = MessageSeverity.Warning;
                messageType = MessageType.PerformanceWarning;
            }
            else if (messageType2 == EngineMessageType.FrontBufferAvailable)
            {
                messageSeverity = MessageSeverity.Information;
                messageType = MessageType.FrontBufferAvailable;
            }
            else if (messageType2 == EngineMessageType.FrontBufferNotAvailable)
            {
                messageSeverity = MessageSeverity.Information;
                messageType = MessageType.FrontBufferNotAvailable;
            }
            else if (messageType2 == EngineMessageType.SharpDXBufferCreationError)
            {
                messageSeverity = MessageSeverity.RecoverableError;
                messageType = MessageType.SharpDXBufferCreationError;
            }
            else if (messageType2 == EngineMessageType.RequirementsNotMet)
            {
                messageSeverity = MessageSeverity.Warning;
                messageType = MessageType.RequirementsNotMet;
            }
            else if (messageType2 == EngineMessageType.ResourceHandlingError)
            {
                messageSeverity = MessageSeverity.RecoverableError;
                messageType = MessageType.ResourceHandlingError;
            }
            else if (messageType2 == EngineMessageType.ImagePresentationTimeout)
            {
                messageSeverity = MessageSeverity.RecoverableError;
                messageType = MessageType.ImagePresentationTimeout;
            }
            else if (messageType2 == EngineMessageType.RenderingDeviceBlacklisted)
            {
                messageSeverity = MessageSeverity.Warning;
                messageType = MessageType.RenderingDeviceBlacklisted;
            }
            else if (messageType2 == EngineMessageType.RenderDeviceCreateFailed)
            {
                messageSeverity = MessageSeverity.Warning;
                messageType = MessageType.RenderDeviceCreateFailed;
            }
            else if (messageType2 == EngineMessageType.ShaderLoadingFailed)
            {
                messageSeverity = MessageSeverity.Information;
                messageType = MessageType.ShaderLoadingFailed;
            }
            else if (messageType2 == EngineMessageType.MemoryAllocationError)
            {
                messageSeverity = MessageSeverity.RecoverableError;
                messageType = MessageType.MemoryAllocationError;
            }
            else if (messageType2 == EngineMessageType.InvalidSaveFileFormat)
            {
                messageSeverity = MessageSeverity.Information;
                messageType = MessageType.InvalidSaveFileFormat;
            }
            else
            {
                messageSeverity = MessageSeverity.Warning;
                messageType = MessageType.EngineMessage;
            }

            this.cslvn(messageSeverity, messageType, engineMessageInfo.Source, engineMessageInfo.Details, "", false, null);
            // When the front buffer returns, csmly runs and rdxmp becomes wsfcw only if the render
            // device is ready to draw. A repaint is requested in both cases.
            if (engineMessageInfo.MessageType == EngineMessageType.FrontBufferAvailable)
            {
                this.csmly();
                if (m_rd.IsReadyForDrawing())
                {
                    rdxmp = yvqed.wsfcw;
                }

                this.InvalidateVisual();
                return;
            }
            // Losing the front buffer leads to the same state as a session lock, wsfdb with rdxla
            // stopped, but only when the device reports it cannot draw.
            if (engineMessageInfo.MessageType == EngineMessageType.FrontBufferNotAvailable)
            {
                if (!this.m_rd.IsReadyForDrawing())
                {
                    rdxmp = yvqed.wsfdb;
                    if (this.rdxla != null)
                    {
                        this.rdxla.Stop();
                    }
                }

                this.InvalidateVisual();
                return;
            }

            if (engineMessageInfo.MessageType == (EngineMessageType)WM_PAINT)
            {
                this.InvalidateVisual();
                return;
            }

            // Every remaining message except presentation timeouts and shader-loading failures
            // calls cslsn.
            if (engineMessageInfo.MessageType != EngineMessageType.ImagePresentationTimeout && engineMessageInfo.MessageType != EngineMessageType.ShaderLoadingFailed)
            {
                this.cslsn();
            }
        }


        /// <summary>
        /// Runs once per start, because it stops its own timer. The position in a 2000 ms cycle
        /// becomes a percentage. For example, 2500 ms elapsed gives 500 % 2000 = 500, which is 25
        /// %. In the first half the colors move from the start colors toward the end colors at
        /// num*2 percent (here 50). In the second half they move back at (num-50)*2 percent, so the
        /// colors cycle back and forth every two seconds.
        /// </summary>
        private void EffectControllerTimer_Tick(object sender, EventArgs e)
        {
            // Once disposal has begun, the tick does nothing and leaves the timer running.
            if (this.m_bDisposing)
            {
                return;
            }

            double num = 100.0 * (this.rdxju.ElapsedMilliseconds % 2000L) / 2000.0;
            if (num <= 50.0)
            {
                this.rdxjh = ExtensionsClass.jdoza(DefaultColors.srgik).CalculateGradient(ExtensionsClass.jdoza(DefaultColors.srgil), num * 2.0);
                LightningChart lightningChart = this;
                ColorRD black = ColorRD.Black;
                lightningChart.rdxjj = black.CalculateGradient(ColorRD.White, num * 2.0);
                LightningChart lightningChart2 = this;
                black = ColorRD.Black;
                lightningChart2.rdxji = black.CalculateGradient(ColorRD.White, num * 2.0);
                LightningChart lightningChart3 = this;
                black = ColorRD.Black;
                lightningChart3.rdxjl = black.CalculateGradient(ColorRD.White, num * 2.0);
                LightningChart lightningChart4 = this;
                black = ColorRD.Black;
                lightningChart4.rdxjm = black.CalculateGradient(ColorRD.White, num * 2.0);
                LightningChart lightningChart5 = this;
                black = ColorRD.Black;
                lightningChart5.rdxjk = black.CalculateGradient(ColorRD.White, num * 2.0);
            }
            else
            {
                this.rdxjh = ExtensionsClass.jdoza(DefaultColors.srgil).CalculateGradient(ExtensionsClass.jdoza(DefaultColors.srgik), (num - 50.0) * 2.0);
                LightningChart lightningChart6 = this;
                ColorRD white = ColorRD.White;
                lightningChart6.rdxjj = white.CalculateGradient(ColorRD.Black, (num - 50.0) * 2.0);
                LightningChart lightningChart7 = this;
                white = ColorRD.White;
                lightningChart7.rdxji = white.CalculateGradient(ColorRD.Black, (num - 50.0) * 2.0);
                LightningChart lightningChart8 = this;
                white = ColorRD.White;
                lightningChart8.rdxjl = white.CalculateGradient(ColorRD.Black, (num - 50.0) * 2.0);
                LightningChart lightningChart9 = this;
                white = ColorRD.White;
                lightningChart9.rdxjm = white.CalculateGradient(ColorRD.Black, (num - 50.0) * 2.0);
                LightningChart lightningChart10 = this;
                white = ColorRD.White;
                lightningChart10.rdxjk = white.CalculateGradient(ColorRD.Black, (num - 50.0) * 2.0);
            }

            // All five black-to-white colors are given the same fixed alpha, so only their RGB
            // follows the cycle.
            this.rdxjj = ColorRD.FromArgb((byte)SWP_HIDEWINDOW, this.rdxjj);
            this.rdxji = ColorRD.FromArgb((byte)SWP_HIDEWINDOW, this.rdxji);
            this.rdxjl = ColorRD.FromArgb((byte)SWP_HIDEWINDOW, this.rdxjl);
            this.rdxjm = ColorRD.FromArgb((byte)SWP_HIDEWINDOW, this.rdxjm);
            this.rdxjk = ColorRD.FromArgb((byte)SWP_HIDEWINDOW, this.rdxjk);
            // rdxsw keeps a non-default cursor and is cleared back to null when the default cursor
            // is in use.
            if (Cursor != MouseCursors.Default)
                rdxsw = Cursor;
            else
                rdxsw = null;
            this.m_effectControllerTimer.Stop();
            // cslqi runs only when no update is in progress, meaning rdxmi is still xfqot.
            if (this.rdxmi == yvqec.xfqot)
            {
                this.cslqi();
            }
        }

        /// <summary>
        /// While GDI rendering is swapped in by UpdateGdiRenderingMode, this returns the GDI engine
        /// rather than the original one.
        /// </summary>
        internal IRenderingEngine CurrentRenderingEngine
        {
            get { return m_rd; }
        }

        /// <summary>
        /// Disposes the previous fill only when a different instance replaces it. Passing the
        /// current fill again keeps it and attaches it again.
        /// </summary>
        private void ApplyChartBackground(Fill fill)
        {
            if (this.m_fillBackground != null && this.m_fillBackground != fill)
            {
                this.m_fillBackground.Dispose();
            }

            this.m_fillBackground = fill;
            if (this.m_fillBackground != null)
            {
                this.m_fillBackground.yspxo(this);
            }
        }

        private void ApplyTitle(ChartTitle chartTitle)
        {
            if (this.m_title != null && this.m_title != chartTitle)
            {
                this.m_title.Dispose();
            }

            this.m_title = chartTitle;
            if (this.m_title != null)
            {
                this.m_title.yspxo(this);
            }

            // cslqd runs even when the title is set to null.
            this.cslqd();
        }

        /// <summary>
        /// Unlike the other view setters, assigning the current ViewXY again returns at once,
        /// without attaching it again or calling ApplyActiveView.
        /// </summary>
        private void ApplyViewXY(Arction.Wpf.ChartingMVVM.Views.ViewXY.ViewXY viewXY)
        {
            if (viewXY == this.m_viewXY)
            {
                return;
            }

            if (this.m_viewXY != null && this.m_viewXY != viewXY)
            {
                this.m_viewXY.Dispose();
            }

            this.m_viewXY = viewXY;
            if (this.m_viewXY != null)
            {
                // Any exception from hvgey, yspxo or cslvi is discarded, and ApplyActiveView still
                // runs.
                try
                {
                    this.m_viewXY.hvgey();
                    this.m_viewXY.yspxo(this);
                    this.cslvi(false);
                }
                catch
                {
                }

                this.ApplyActiveView(this.m_chartType);
            }
        }

        /// <summary>
        /// Reassigning the same polar view skips disposal but repeats hvgey, yspxo, cslvi and
        /// ApplyActiveView. A null view is stored without ApplyActiveView. The Smith, 3D and Pie3D
        /// setters below behave the same way for their own views.
        /// </summary>
        private void ApplyViewPolar(Arction.Wpf.ChartingMVVM.Views.ViewPolar.ViewPolar viewPolar)
        {
            if (this.m_viewPolar != null && this.m_viewPolar != viewPolar)
            {
                this.m_viewPolar.Dispose();
            }

            this.m_viewPolar = viewPolar;
            if (this.m_viewPolar != null)
            {
                try
                {
                    this.m_viewPolar.hvgey();
                    this.m_viewPolar.yspxo(this);
                    this.cslvi(false);
                }
                catch (Exception)
                {
                }

                this.ApplyActiveView(this.m_chartType);
            }
        }

        private void ApplyViewSmith(Arction.Wpf.ChartingMVVM.Views.ViewSmith.ViewSmith viewSmith)
        {
            if (this.m_viewSmith != null && this.m_viewSmith != viewSmith)
            {
                this.m_viewSmith.Dispose();
            }

            this.m_viewSmith = viewSmith;
            if (this.m_viewSmith != null)
            {
                try
                {
                    this.m_viewSmith.hvgey();
                    this.m_viewSmith.yspxo(this);
                    this.cslvi(false);
                }
                catch (Exception)
                {
                }

                this.ApplyActiveView(this.m_chartType);
            }
        }

        private void ApplyView3D(Arction.Wpf.ChartingMVVM.Views.View3D.View3D view3D)
        {
            if (this.m_view3D != null && this.m_view3D != view3D)
            {
                this.m_view3D.Dispose();
            }

            this.m_view3D = view3D;
            if (this.m_view3D != null)
            {
                try
                {
                    this.m_view3D.hvgey();
                    this.m_view3D.yspxo(this);
                    this.cslvi(false);
                }
                catch (Exception)
                {
                }

                this.ApplyActiveView(this.m_chartType);
            }
        }

        private void ApplyViewPie3D(Arction.Wpf.ChartingMVVM.Views.ViewPie3D.ViewPie3D viewPie3D)
        {
            if (this.m_viewPie3D != null && this.m_viewPie3D != viewPie3D)
            {
                this.m_viewPie3D.Dispose();
            }

            this.m_viewPie3D = viewPie3D;
            if (this.m_viewPie3D != null)
            {
                try
                {
                    this.m_viewPie3D.hvgey();
                    this.m_viewPie3D.yspxo(this);
                    this.cslvi(false);
                }
                catch (Exception)
                {
                }

                this.ApplyActiveView(this.m_chartType);
            }
        }

        /// <summary>
        /// Stores the chart type and selects the views inside an update bracket. rdxiy is the
        /// active view, and rdxix is the 3D view in every case except Pie3D, where both point at
        /// the pie view. An unlisted type leaves rdxiy null. The finally block runs on every path,
        /// so cslvi and cslqb(true) (the call EndUpdate makes) always follow the
        /// BeginUpdateInternal above.
        /// </summary>
        private void ApplyActiveView(ActiveView activeView)
        {
            this.m_chartType = activeView;
            this.BeginUpdateInternal();
            try
            {
                this.csluk();
                switch (m_chartType)
                {
                    case ActiveView.ViewXY:
                        this.rdxix = this.m_view3D;
                        this.rdxiy = this.m_viewXY;
                        break;
                    case ActiveView.ViewPolar:
                        this.rdxix = this.m_view3D;
                        this.rdxiy = this.m_viewPolar;
                        break;
                    case ActiveView.ViewSmith:
                        this.rdxix = this.m_view3D;
                        this.rdxiy = this.m_viewSmith;
                        break;
                    case ActiveView.View3D:
                        this.rdxix = this.m_view3D;
                        this.rdxiy = this.m_view3D;
                        break;
                    case ActiveView.ViewPie3D:
                        this.rdxix = this.m_viewPie3D;
                        this.rdxiy = this.m_viewPie3D;
                        break;
                    default:
                        this.rdxix = this.m_view3D;
                        this.rdxiy = null;
                        break;
                }

                // On the RenderingEngine11 engine, QLAA follows the 2D line setting when the
                // active view is a View2D and the 3D setting otherwise.
                if (this.m_rd != null && this.m_rd is Arction.RenderingEngine11.RenderingEngine11)
                {
                    (this.m_rd as Arction.RenderingEngine11.RenderingEngine11).QLAA = (((this.rdxiy is Arction.Wpf.ChartingMVVM.Views.View2D) ? this.m_renderOptions.m_LineAAType2D : this.m_renderOptions.m_LineAAType3D) == LineAntiAliasingType.QLAA);
                }

                this.cslsw();
                this.cslvg();
                if (this.rdxsi != null)
                {
                    // Clip optimization on the GDI engine is switched off for round views and on
                    // for the others.
                    this.m_reGDI.AllowClipOptimization = !(this.rdxiy is Arction.Wpf.ChartingMVVM.Views.ViewRound.ViewRoundBase);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                this.cslvi(false);
                this.cslqb(true);
            }
        }

        /// <summary>
        /// A null options object is replaced by a new ChartOptions bound to this chart, and it is
        /// published through OptionsProperty instead of being attached with yspxo.
        /// </summary>
        private void ApplyOptions(ChartOptions chartOptions)
        {
            if (this.m_chartOptions != null && this.m_chartOptions != chartOptions)
            {
                this.m_chartOptions.Dispose();
            }

            this.m_chartOptions = chartOptions;
            if (this.m_chartOptions == null)
            {
                this.m_chartOptions = new ChartOptions(this);
                base.SetCurrentValue(LightningChart.OptionsProperty, this.m_chartOptions);
                return;
            }

            this.m_chartOptions.yspxo(this);
        }

        /// <summary>
        /// Ignores the same instance. Otherwise the old options are disposed before the new ones
        /// are stored. cslxf runs only when HeadlessMode differs from rdxmx.
        /// m_bRenderOptionsAlreadySetToDevice is cleared so that the new options are applied to the
        /// device again. Null falls back to fresh default options.
        /// </summary>
        private void ApplyRenderOptions(Arction.Wpf.ChartingMVVM.Views.RenderOptionsCommon renderOptions)
        {
            if (renderOptions == this.m_renderOptions)
            {
                return;
            }

            if (this.m_renderOptions != null)
            {
                this.m_renderOptions.Dispose();
            }

            this.m_renderOptions = renderOptions;
            if (this.m_renderOptions != null)
            {
                if (this.m_renderOptions.HeadlessMode != this.rdxmx)
                {
                    this.cslxf(this.m_renderOptions.HeadlessMode);
                }

                this.m_renderOptions.m_bRenderOptionsAlreadySetToDevice = false;
                this.m_renderOptions.yspxo(this);
                return;
            }

            this.CreateDefaultRenderOptions(null);
        }

        /// <summary>
        /// GDI rendering is wanted only for ViewXY or round views when the XY render options
        /// request it or m_bTriggerGDIRender is set. Switching to GDI keeps the current engine in
        /// m_OrgEngine. Switching back restores it and clears m_OrgEngine, so a non-null
        /// m_OrgEngine marks an active swap. If neither switch applies, nothing changes.
        /// </summary>
        private void UpdateGdiRenderingMode()
        {
            this.rdxnb = false;
            if (this.rdxiy is Arction.Wpf.ChartingMVVM.Views.ViewXY.ViewXY || this.rdxiy is Arction.Wpf.ChartingMVVM.Views.ViewRound.ViewRoundBase)
            {
                if (this.m_renderOptions.m_renderOptionsViewXY != null)
                {
                    rdxnb = m_renderOptions.m_renderOptionsViewXY.m_bGDIRendering || this.m_bTriggerGDIRender;
                }
            }

            if (this.rdxnb && this.m_rd != this.m_reGDI && this.m_rd != null)
            {
                // rdxmi is saved before cslsm and cslvi and restored afterwards, so the update
                // state survives the engine swap.
                yvqec previousState = this.rdxmi;
                this.cslsm(ryebd.qjsoi);
                this.cslvi(true);
                this.m_OrgEngine = this.m_rd;
                this.m_rd = this.m_reGDI;
                this.UpdateMeasureStringHandler(null);
                this.rdxmi = previousState;
                return;
            }

            if (!this.rdxnb && this.m_OrgEngine != null)
            {
                // Before the original engine returns, the GDI engine's bslxp is reset to yfydl. It
                // first calls cslrb when bslxp is yfydm.
                if (this.m_reGDI.bslxp != ryeba.yfydl)
                {
                    if (this.m_reGDI.bslxp == ryeba.yfydm)
                    {
                        this.cslrb();
                    }

                    this.m_reGDI.bslxp = ryeba.yfydl;
                }

                this.cslsm(ryebd.qjsoi);
                this.cslvi(true);
                this.m_rd = this.m_OrgEngine;
                this.m_OrgEngine = null;
                this.UpdateMeasureStringHandler(null);
            }
        }

        /// <summary>
        /// Chooses the text measurer in this order: the current engine's MeasureString when no
        /// measurer is passed, otherwise the given measurer's tdbqz. When both are absent, rdxnq
        /// becomes null.
        /// </summary>
        private void UpdateMeasureStringHandler(ryehk textMeasurer = null)
        {
            if (textMeasurer == null && this.m_rd != null)
            {
                this.rdxnq = new LightningChart.yvqdy(this.m_rd.MeasureString);
                return;
            }

            if (textMeasurer != null)
            {
                this.rdxnq = new LightningChart.yvqdy(textMeasurer.tdbqz);
                return;
            }

            this.rdxnq = null;
        }

        [Category("Chart")]
        [Description("Version information about the product.")]
        public string Version
        {
            get
            {
                string strMajor;
                string strMinor;
                ChartTools.xjasd(this, out strMajor, out strMinor);

                // Major and minor come from xjasd and are placed into a looked-up format string.
                return string.Format(ryehn.relyo(20999), strMajor, strMinor);
            }
        }

        [Description("Currently active view object.")]
        public Arction.Wpf.ChartingMVVM.Views.ViewBase ActiveViewObject
        {
            get
            {
                // Null when the chart type is none of the five handled views.
                return this.rdxiy;
            }
        }

        /// <summary>
        /// Raises both the internal count rdxns, through BeginUpdateInternal, and the public count
        /// rdxnr. Two nested calls leave rdxnr at 2, and each must be matched by EndUpdate.
        /// </summary>
        public void BeginUpdate()
        {
            this.BeginUpdateInternal();
            this.rdxnr++;
        }

        internal void BeginUpdateInternal()
        {
            // The lock makes the xfqot-to-xfqou change and the rdxns increment atomic with respect
            // to other users of rdxmj.
            lock (this.rdxmj)
            {
                if (this.rdxmi == yvqec.xfqot)
                {
                    this.rdxmi = yvqec.xfqou;
                }

                this.cslqc();
                this.rdxns++;
            }
        }

        /// <summary>
        /// Returns rdxns, which includes internal brackets such as the one in ApplyActiveView, so
        /// it can be higher than GetBeginUpdateCountPublic.
        /// </summary>
        public int GetBeginUpdateCount()
        {
            return this.rdxns;
        }

        public int GetBeginUpdateCountPublic()
        {
            return this.rdxnr;
        }

        /// <summary>
        /// Clears only the internal count. rdxnr, the value GetBeginUpdateCountPublic returns,
        /// keeps its value.
        /// </summary>
        public void ResetBeginUpdateCount()
        {
            lock (this.rdxmj)
            {
                this.rdxns = 0;
            }
        }

        /// <summary>
        /// Decrements rdxnr without a lock and without checking for zero, then runs cslqb(true).
        /// </summary>
        public void EndUpdate()
        {
            this.rdxnr--;
            this.cslqb(true);
        }
    }
}

/*
 * Decides when and how the chart is redrawn, and which license notice is painted over it.
 * EndUpdateIntelrnal lowers the nesting count rdxns under the rdxmj lock and, once rdxjz is zero,
 * hands off to DelayedDraw. DelayedDraw then posts a draw for the next frame, marshals rdxjo onto
 * the dispatcher thread, or draws at once. GetLicense validates the embedded license resource and
 * deployment key once, or again after the key changes; ValidationCallBack and ReceiveWeakEvent
 * update the shared status rdxli under the rdxlk lock and queue redraws. Draw builds scroll bars
 * and the render canvas and picks the overlay message from the license status codes, while the
 * pixel-alignment helpers report the fractional offset of the chart's transform relative to its
 * root visual.
 */
using System;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Windows;
using System.Timers;
using System.ComponentModel;
using Arction.RenderingEngine;

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Provides Chart operations
    /// </summary>
    public sealed partial class LightningChart : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener,
        IChartNode, IChartNodeInt, IDisposable
    {
        #region INTERNAL METHODS

#region draw methods
        /// <summary>
        /// Pairs with an earlier begin-update call that raised rdxns. The decrement runs under the
        /// rdxmj lock, and a license state still at LicenseNotCheckedFromNet is moved to
        /// CaughtInEndUpdate_WaitingForPossibleCloseCall in the same locked step. A redraw is
        /// requested only when rdxjz is zero and tryAutomaticRedrawOnEndUpdate is true.
        /// </summary>
        internal void EndUpdateIntelrnal(bool tryAutomaticRedrawOnEndUpdate = true)
        {
            lock (rdxmj)
            {
                rdxns--;
                if (rdxmi == LightningChart.LicenseDataMoni.LicenseNotCheckedFromNet)
                {
                    rdxmi = LightningChart.LicenseDataMoni.CaughtInEndUpdate_WaitingForPossibleCloseCall;
                }
            }
            CheckBeginUpdateEndUpdateValidity();
            // The blocking check runs before the count is validated. For example, if rdxns was 0
            // before this call it is now -1, and the mismatch exception is thrown here.
            if (rdxns < 0) throw new ChartException(this, MessageType.BeginUpdateEndUpdateCallCountMismatch, Strings.CalledEndUpdateTooManyTimes, true);

            if (rdxjz == 0 & tryAutomaticRedrawOnEndUpdate)
            {
                DelayedDraw();
            }
        }

        /// <summary>
        /// Measures how long rendering stays blocked. While rdxnr is zero, the stopwatch is
        /// restarted and rdxpi is cleared, so the timer only covers the span during which rdxnr
        /// stays non-zero. Once that span exceeds rdxph milliseconds, one warning is sent, and
        /// rdxpi suppresses repeats until rdxnr drops back to zero. Example: with rdxph at 1000 and
        /// rdxnr held at 2 for 1500 ms, the next check sends a single warning quoting 2 and 1500.
        /// </summary>
        void CheckBeginUpdateEndUpdateValidity() {
            if (rdxpj == null) rdxpj = new Stopwatch();
            if (rdxnr == 0) {
                rdxpj.Restart();
                rdxpi = false;
                return;
            }
            if (!rdxpi) {
                var dt = rdxpj.ElapsedMilliseconds;
                bool time = dt > rdxph;
                if (time)
                {
                    SendMessage(MessageSeverity.Warning, MessageType.BeginUpdateEndUpdateCallCountMismatch, this, string.Format(Strings.RenderingBlockedForTooLong, rdxnr, dt), null, false, null);
                    rdxpi = true;
                }
            }
        }


        /// <summary>
        /// This resets ChartTitle's cached position and size. ChartTitle's cached size and position need to reset whenever chart's size changes.
        /// </summary>
        internal void InvalidateTitleRect() {
            // Clears rdxld as well. The title's own cached members are reset only when a title
            // exists; setting its top margin to -1 keeps it from matching any earlier margin.
            rdxld = null;
            if (m_title != null) {
                m_title.LastDrawTitleRect = Arction.RenderingDefinitions.RectangleRD.Empty;
                m_title.dcachedChartMarginTop = -1f;
            }
        }

        /// <summary>
        /// Draws a fixed test pattern. A purple square outline is built once into rdxjn and reused
        /// on later calls. It is followed by a column of translucent 5-by-5 rectangles whose x
        /// positions are shifted by fractions such as .4, .5, .6 and .9, so the rasterized result
        /// of each fractional offset can be compared on screen.
        /// </summary>
        void DebugDrawTestLines()
        {
            var points1 = new Arction.RenderingDefinitions.PointFloat[] {
                new Arction.RenderingDefinitions.PointFloat(100, 100),
                new Arction.RenderingDefinitions.PointFloat(100, 105),
                new Arction.RenderingDefinitions.PointFloat(105, 105),
                new Arction.RenderingDefinitions.PointFloat(105, 100)
            };
            // Only create once, this is just for testing, not used in release.
            if (rdxjn == null)
            {
                rdxjn = m_rd.MakeLineDrawData(points1, false, 1, (Arction.RenderingDefinitions.LinePattern)(-1), 1, (Arction.RenderingDefinitions.LineAntialias)0, Arction.RenderingDefinitions.ColorRD.Purple.ToArgb(), Arction.RenderingDefinitions.LineJointMitering.DiamondMitered, true, false);
            }
            m_rd.DrawWithDrawData(rdxjn);
            float x = 110;
            float y = 100;
            m_rd.DrawRect(new Arction.RenderingDefinitions.RectangleRD(x, y, 5, 5), Arction.RenderingDefinitions.ColorRD.FromArgb(120, Arction.RenderingDefinitions.ColorRD.Orange));
            // The y position advances by 10 or 20 after each rectangle, so each one gets its own
            // row; the x - 100 variants place the later rectangles near x = 0, with offsets of
            // -0.3, +0.6, 0.1 and widths of 5.2 and 5.6.
            x = 100; y += 10;
            m_rd.DrawRect(new Arction.RenderingDefinitions.RectangleRD(x - .5f, y - .5f, 5, 5), Arction.RenderingDefinitions.ColorRD.FromArgb(120, Arction.RenderingDefinitions.ColorRD.Red)); y += 20;
            m_rd.DrawRect(new Arction.RenderingDefinitions.RectangleRD(x, y, 5, 5), Arction.RenderingDefinitions.ColorRD.FromArgb(120, Arction.RenderingDefinitions.ColorRD.Red)); y += 10;
            m_rd.DrawRect(new Arction.RenderingDefinitions.RectangleRD(x - .4f, y, 5, 5), Arction.RenderingDefinitions.ColorRD.FromArgb(120, Arction.RenderingDefinitions.ColorRD.Red)); y += 10;
            m_rd.DrawRect(new Arction.RenderingDefinitions.RectangleRD(x - .5f, y, 5, 5), Arction.RenderingDefinitions.ColorRD.FromArgb(120, Arction.RenderingDefinitions.ColorRD.Red)); y += 10;
            m_rd.DrawRect(new Arction.RenderingDefinitions.RectangleRD(x - .6f, y, 5, 5), Arction.RenderingDefinitions.ColorRD.FromArgb(120, Arction.RenderingDefinitions.ColorRD.Red)); y += 10;
            m_rd.DrawRect(new Arction.RenderingDefinitions.RectangleRD(x - .9f, y, 5, 5), Arction.RenderingDefinitions.ColorRD.FromArgb(120, Arction.RenderingDefinitions.ColorRD.Red)); y += 10;
            m_rd.DrawRect(new Arction.RenderingDefinitions.RectangleRD(x - 100, y, 5, 5), Arction.RenderingDefinitions.ColorRD.FromArgb(120, Arction.RenderingDefinitions.ColorRD.Red)); y += 10;
            m_rd.DrawRect(new Arction.RenderingDefinitions.RectangleRD(x - 99.9f, y, 5, 5), Arction.RenderingDefinitions.ColorRD.FromArgb(120, Arction.RenderingDefinitions.ColorRD.Red)); y += 10;
            m_rd.DrawRect(new Arction.RenderingDefinitions.RectangleRD(x - 100, y, 5, 5), Arction.RenderingDefinitions.ColorRD.FromArgb(120, Arction.RenderingDefinitions.ColorRD.Red)); y += 10;
            m_rd.DrawRect(new Arction.RenderingDefinitions.RectangleRD(x - 100, y, 5.2f, 5), Arction.RenderingDefinitions.ColorRD.FromArgb(120, Arction.RenderingDefinitions.ColorRD.Red)); y += 10;
            m_rd.DrawRect(new Arction.RenderingDefinitions.RectangleRD(x - 100, y, 5.6f, 5), Arction.RenderingDefinitions.ColorRD.FromArgb(120, Arction.RenderingDefinitions.ColorRD.Red)); y += 20;
            m_rd.DrawRect(new Arction.RenderingDefinitions.RectangleRD(x - 100 - .3f, y, 5, 5), Arction.RenderingDefinitions.ColorRD.FromArgb(120, Arction.RenderingDefinitions.ColorRD.Red)); y += 10;
            m_rd.DrawRect(new Arction.RenderingDefinitions.RectangleRD(x - 100 + .6f, y, 5, 5), Arction.RenderingDefinitions.ColorRD.FromArgb(120, Arction.RenderingDefinitions.ColorRD.Red));
        }

        /// <summary>
        /// Passes straight through to a static member of RenderingEngine11, so the value applies
        /// process-wide rather than per chart instance.
        /// </summary>
        public static int GpuUpdateType
        {
            get { return Arction.RenderingEngine11.RenderingEngine11.GpuUpdateType; }
            set { Arction.RenderingEngine11.RenderingEngine11.GpuUpdateType = value; }
        }

        /// <summary>
        /// Returns false when called on the UI thread before the chart has been loaded.
        /// </summary>
        /// <param name="newStatus"></param>
        /// <returns></returns>
        bool GetLicense(out int newStatus)
        {
            // Validation runs only when no license object rdxok exists yet or the deployment key
            // has changed. Otherwise newStatus just echoes the cached rdxli and the method returns
            // true. The change flag is read and cleared under DeploymentKeyLock, so each key
            // change is consumed by a single recheck.
            newStatus = rdxli;
            bool bReCheck = false;
            string cachedDeploymentKey = "";
            lock (DeploymentKeyLock)
            {
                if (HasDeploymentKeyChanged)
                {
                    bReCheck = true;
                    cachedDeploymentKey = DeploymentKey;
                    HasDeploymentKeyChanged = false;
                }
            }
            if (rdxok == null || bReCheck)
            {
                // On the UI thread, a chart that is not yet loaded and not in headless mode defers
                // validation and returns false. Callers on other threads, and loaded or headless
                // charts, go on to validate.
                if (Dispatcher.CheckAccess() && !IsLoaded && !m_renderOptions.HeadlessMode)
                {
                    return false;
                }
                else
                {
                    DateTime expirationDate;
                    byte[] serializedLicense;

                    try
                    {
                        string assemblyCodeBase;
                        string filePath;
                        // The license bytes come from a manifest resource named by
                        // AssemblySimpleName plus a fixed suffix. Any exception, including the
                        // null stream that a missing resource produces, leaves serializedLicense
                        // null, and validation still proceeds with null.
                        using (Stream stream = ChartTools.GetAssembly(this, out assemblyCodeBase, out filePath).GetManifestResourceStream(AssemblySimpleName + "LICENSE_RESOURCE_SUFFIX"))
                        {
                            using (BinaryReader reader = new BinaryReader(stream))
                            {
                                serializedLicense = reader.ReadBytes((int)reader.BaseStream.Length);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        serializedLicense = null;
                    }

                    // After a key change, the key captured under the lock is used even if it is
                    // empty; otherwise the current DeploymentKey is read.
                    string deploy = cachedDeploymentKey;
                    if (!bReCheck && cachedDeploymentKey == "")
                        deploy = DeploymentKey;
                    var evaluation = IsEvaluation();
                    // Validate fills newStatus and expirationDate, can update _featureNumbers
                    // through the ref argument, and reports deployment progress through
                    // ValidationCallBack.
                    rdxok = Arction.Licensing.LicenseChecker.Validate(GetType(), new Arction.Licensing.LicenseInstance(this, deploy, evaluation), serializedLicense, out newStatus, out expirationDate, ref _featureNumbers, new Arction.Licensing.DeploymentHandler(ValidationCallBack), false);
                    // rdxno is recomputed on every validation and becomes true only for an
                    // evaluation whose expiration date has passed. Draw later shows
                    // DrawChartWarning for it when no error message applies.
                    rdxno = false;
                    if (IsEvaluation())
                    {
                        if (expirationDate < DateTime.Now)
                        {
                            rdxno = true;
                        }
                    }

                    // rdxli is also written by ValidationCallBack and ReceiveWeakEvent, so this
                    // write goes through rdxlk.
                    lock (rdxlk)
                    {
                        rdxli = newStatus;
                    }
                }
            }
            return true;
        }

        void ValidationCallBack(Arction.Licensing.DeploymentInfo info)
        {
            // While the response is pending, the tick is stored in rdxln and rdxlj holds
            // FeatureNumberTraderPro as a placeholder. On Validated, rdxli is replaced by the
            // error code only if it still holds that placeholder, so a status set in the meantime
            // is kept, and a redraw is queued. Any other event type throws ArgumentException.
            if (info.Type == Arction.Licensing.DeploymentEventType.WaitingForResponse)
            {
                rdxll = true; // Allow rendering.
                rdxln = GetTickCount();
                rdxlj = FeatureNumberTraderPro; // License status pending.
                return;
            }
            else if (info.Type == Arction.Licensing.DeploymentEventType.Validated)
            {
                rdxll = false;
                rdxlj = info.ErrorCode;
                if (this.rdxli == FeatureNumberTraderPro)
                {
                    lock (rdxlk)
                    {
                        this.rdxli = info.ErrorCode;
                    }
                }
                BeginInvokeDraw();
                return;
            }
            throw new System.ArgumentException("Unkown DeploymentEventType");
        }

        /// <summary>
        /// Posts DelayedDraw to the dispatcher rather than calling it, so a caller on another
        /// thread never draws directly. Without a dispatcher, a warning message is sent and no draw
        /// happens.
        /// </summary>
        void BeginInvokeDraw()
        {
            if (this.Dispatcher != null)
            {
                this.Dispatcher.BeginInvoke(new Action(DelayedDraw));
            }
            else
            {
                SendMessage(MessageSeverity.Warning, MessageType.DrawingOfImageFailed, "Dispatcher NULL", "BeginInvokeDraw", new System.Diagnostics.StackTrace(1, false).ToString(), false, null);
            }
        }
        /// <summary>
        /// Tries to draw the chart.
        /// </summary>
        /// <remarks>
        /// If the chart update type is <c>ChartUpdateTypes.Async</c> then the draw will be done on the next screen refresh.
        /// </remarks>
        internal void DelayedDraw()
        {
            // Drawing is skipped only when rdxns is negative. In Async mode the draw waits for the
            // next frame. With thread-safe updates, Dispatcher.Invoke runs rdxjo on the UI thread
            // and blocks the caller until it finishes. Otherwise ImmediateDraw runs on the calling
            // thread.
            if (rdxns >= 0)
            {
                if (GetChartUpdateType() == ChartUpdateTypes.Async)
                {
                    InvokeDrawOnVBlank();
                }
                else if (m_renderOptions != null && m_renderOptions.m_bThreadSafeUpdates)
                {
                    this.Dispatcher.Invoke(rdxjo);
                }
                else
                {
                    DrawSynchronously();
                }
            }
        }

        /// <summary>
        /// See <see cref="CanBeginUpdate"/>.
        /// </summary>
        /// <returns></returns>
        internal bool IsInPaintCallback()
        {
            // A false rdxmy means a paint callback is in progress, which is why the result is its
            // negation.
            return !rdxmy;
        }

        internal bool CanDraw()
        {
            // Returns true unconditionally, so callers get no gating from it.
            return true;
        }

        /// <summary>
        /// The results obtained from CalculatePixelAlignmentOffset(...)
        /// are either [0, 0], which is a crisp edge, or some double value, 
        /// which means you are in an in-between state
        /// </summary>
        /// <returns></returns>
        public PointFloat PixelAlignmentOffset()
        {
            // Returns the value stored in rdxmz without recomputing it;
            // CalculatePixelAlignmentOffset does not write rdxmz.
            return ExtensionsClass.ToPointFloat(rdxmz);
        }

        /// <summary>
        /// This method calculates the offset needed to achieve pixel perfect rendering.
        /// </summary>
        /// <param name="ReparseParent">If true, then the root visual is recalculated</param>
        public PointFloat CalculatePixelAlignmentOffset(bool ReparseParent = true)
        {
            // The walk starts from rdxsp when it is the current Content, and from the chart
            // otherwise. The transform's offset to the root is multiplied by rdxmv or rdxmw, and %
            // 1 keeps only the fractional part. Example: OffsetX 10.25 with rdxmv 2 gives 20.5 % 1
            // = 0.5, and OffsetX 10 with rdxmv 1.5 gives 0. A negative offset yields a negative
            // remainder, such as -0.25.
            System.Windows.Media.Visual rayReturn;
            if (this.rdxsp != null && (object)this.rdxsp == Content)
            {
                rayReturn = rdxsp;
            }
            else
            {
                rayReturn = this;
            }
            var limits = rayReturn;
            // With ReparseParent false, the root cached in rdxlu is reused even if the chart has
            // since moved elsewhere in the tree.
            if (ReparseParent || rdxlu == null)
            {
                var x = limits;
                while (true)
                {
                    {
                        var tmp = System.Windows.Media.VisualTreeHelper.GetParent(x);
                        // The walk stops at the first parent that is null or not a Visual, such as
                        // a 3D visual, and that last Visual becomes the root.
                        if (tmp != null && tmp is System.Windows.Media.Visual)
                        {
                            x = (System.Windows.Media.Visual)tmp;
                            continue;
                        }
                    }
                    break;
                }
                rdxlu = x;
            }
            // When the start visual is itself the root, there is no ancestor transform, so both
            // coordinates are NaN.
            if (rdxlu == limits || rdxlu == null) return new PointFloat(float.NaN, float.NaN);
            var val_a = (limits.TransformToAncestor(rdxlu) as System.Windows.Media.Transform).Value;
            return new PointFloat((float)val_a.OffsetX * rdxmv % 1f, (float)val_a.OffsetY * rdxmw % 1f);
        }

        /// <summary>
        /// If for some reason you have tons sub-pixel issues and weird graphical glitches, 
        /// this may mean that your application might not be pixel aligned.
        /// </summary>
        /// <returns></returns>
        public bool IsPixelAlignmentOK()
        {
            // Forces a fresh tree walk. Both fractions must be below 0.0001; a NaN result compares
            // false and is reported as not aligned.
            PointFloat Pixeloffset = CalculatePixelAlignmentOffset(true);
            return System.Math.Abs(Pixeloffset.X) < 0.0001 && System.Math.Abs(Pixeloffset.Y) < 0.0001;
        }

        /// <summary>
        /// Runs ImmediateDraw on the calling thread with no dispatcher hop.
        /// </summary>
        internal void DrawSynchronously() {
            ImmediateDraw();
        }

        private static string AlfErrorText(LightningChart.AlfErrorLevel status)
        {
            // Maps each error level to its localized text. InternetServerPingFailed reuses the
            // customer-server text, followed by a blank line and the no-internet note, and any
            // unmatched level falls back to its enum name.
            if (status == LightningChart.AlfErrorLevel.AssemblyTooNew) return Strings.AssemblyTooNew;
            if (status == LightningChart.AlfErrorLevel.Debugger) return Strings.Debugger;
            if (status == LightningChart.AlfErrorLevel.Deactivated) return Strings.Deactivated;
            if (status == LightningChart.AlfErrorLevel.Designer) return Strings.Designer;
            if (status == LightningChart.AlfErrorLevel.FloatingFailed) return Strings.FloatingFailed;
            if (status == LightningChart.AlfErrorLevel.LicenseDataInvalid) return Strings.LicenseDataInvalid;
            if (status == LightningChart.AlfErrorLevel.MonkeyBusiness) return Strings.MonkeyBusiness;
            if (status == LightningChart.AlfErrorLevel.NotActivated) return Strings.NotActivated;
            if (status == LightningChart.AlfErrorLevel.NotActivatedToThisMachine) return Strings.NotActivatedToThisMachine;
            if (status == LightningChart.AlfErrorLevel.NoLicenseAvailable) return Strings.NoLicenseAvailable;
            if (status == LightningChart.AlfErrorLevel.DateExpired) return Strings.DateExpired;
            if (status == LightningChart.AlfErrorLevel.EvaluationExpired) return Strings.EvaluationExpired;
            if (status == LightningChart.AlfErrorLevel.ArctionServerPingFailed) return Strings.ArctionServerPingFailed;
            if (status == LightningChart.AlfErrorLevel.CustomerServerPingFailed) return Strings.CustomerServerPingFailed;
            if (status == LightningChart.AlfErrorLevel.InternetServerPingFailed) return Strings.CustomerServerPingFailed + System.Environment.NewLine + System.Environment.NewLine + Strings.LicenseCheckFailedNoInternetAccess;

            return status.ToString();
        }
        #endregion

        #region IWeakEventListener

        /// <summary>
        /// This event may or may not come from background thread.
        /// </summary>
        bool System.Windows.IWeakEventListener.ReceiveWeakEvent(Type managerType, System.Object sender, System.EventArgs e)
        {
            // The event can arrive on a background thread, so Data1 is stored as the status under
            // rdxlk and the redraw is posted to the dispatcher rather than run here. Returning
            // true reports the event as handled.
            var modeEvent = e as Arction.Licensing.CustomDataEventArgs;
            lock (rdxlk)
            {
                rdxli = modeEvent.Data1;
            }
            this.Dispatcher.BeginInvoke(new Action(DelayedDrawWhenNoDatakey));
            return true;
        }
        #endregion

        private void timer_Tick(Object sender, EventArgs e)
        {
            // The timer is stopped first so it fires once per start; rdxml is cleared before the
            // immediate draw.
            this.rdxiv.Stop();
            rdxml = false;
            ImmediateDraw();
        }

        /// <summary>
        /// Invokes the draw on the next screen refresh call.
        /// </summary>
        void InvokeDrawOnVBlank()
        {
            // Coalesces requests. While a delayed draw is running or a frame draw is already
            // queued, further calls add nothing, so many updates within one frame lead to a single
            // draw. m_bWaitingForFrame is set before posting, and the cached ImmediateDraw
            // delegate rdxoc is posted at priority m_priorityTimer.
            if (this.m_bInDelayedDraw) return;
            if (this.m_bWaitingForFrame) return;
            m_bWaitingForFrame = true;
            if (rdxoc == null) rdxoc = new Action(ImmediateDraw);
            this.Dispatcher.BeginInvoke(rdxoc, m_priorityTimer, null);
        }

        /// <summary>
        /// Calls to this empty method are compiled in only when DEBUG_CAM_LOCATION is defined, and
        /// they do nothing either way.
        /// </summary>
        [Conditional("DEBUG_CAM_LOCATION")]
        void CheckIfPerformDataDraw()
        {
        }

        private void Draw(bool license, int licstatus, int licstatusUntrusted, string DeploymentKeyString, bool flickering)
        {
            // When license is true, scroll bars from both lists and the render canvas are created
            // first. The zoom rectangle is disabled for every draw.
            if (license)
            {
                // Create SCROLL BARS.
                if (m_listHorizontalScrollBars != null)
                {
                    foreach (HorizontalScrollBar hsc in m_listHorizontalScrollBars)
                    {
                        CreateHorizontalScrollBar(hsc);
                    }
                }
                if (m_listVerticalScrollBars != null)
                {
                    foreach (VerticalScrollBar vsc in m_listVerticalScrollBars)
                    {
                        CreateVerticalScrollBar(vsc);
                    }
                }

                CreateRenderCanvas(rdxiy);
            }
            m_rd.ZoomRectEnabled = false;

            if (m_chartOptions.m_bShowDebugData)
            {
                _DrawOutlineAroundChart();
            }

            bool IsAcademic = rdxok == null ? false : rdxok.IsAcademic;
            // licstatus picks the overlay. 0 shows the no-license error. 1 builds one message from
            // the untrusted status text, DeploymentKeyString and rdxiu when flickering. 2 shows
            // the untrusted error or a time-limited notice. Any other value draws no message.
            if (licstatus == 0)
            {
                DrawChartErrorMessage(AlfErrorText(LightningChart.AlfErrorLevel.NoLicenseAvailable));
            }
            else if (licstatus == 1)
            {
                StringBuilder Message = null;
                // Within status 1, a licstatusUntrusted of 2 is silenced only when rdxok exists
                // and grants NoDebugOrDesignerRestrictionWhenDeploymentKeyAndNoDeveloperLicense;
                // any other positive value adds its text. Example: 2 with that flag set, no key
                // string and no flickering leaves Message null, so the warning and academic
                // branches are tried.
                if (licstatusUntrusted > 0)
                {
                    if (licstatusUntrusted != 2 || rdxok == null || !rdxok.NoDebugOrDesignerRestrictionWhenDeploymentKeyAndNoDeveloperLicense)
                    {
                        Message = new StringBuilder();
                        Message.Append(AlfErrorText((LightningChart.AlfErrorLevel)licstatusUntrusted));
                    }
                }
                // A line break is added only when an earlier part exists, so the message never
                // starts with an empty line.
                if (DeploymentKeyString != null)
                {
                    if (Message == null)
                    {
                        Message = new StringBuilder();
                        Message.Append(DeploymentKeyString);
                    }
                    else
                    {
                        Message.AppendLine();
                        Message.Append(DeploymentKeyString);
                    }
                }
                if (flickering)
                {
                    if (Message == null)
                    {
                        Message = new StringBuilder();
                    }
                    else
                    {
                        Message.AppendLine();
                    }
                    Message.Append(rdxiu);
                }
                // An error message takes precedence over the expired-evaluation warning, which
                // takes precedence over the academic mark.
                if (Message != null)
                {
                    DrawChartErrorMessage(Message.ToString());
                }
                else if (rdxno)
                {
                    DrawChartWarning();
                }
                else if (IsAcademic)
                {
                    DrawChartAcademic();
                }
            }
            else if (licstatus == 2)
            {
                if (licstatusUntrusted > 0)
                {
                    DrawChartErrorMessage(AlfErrorText((LightningChart.AlfErrorLevel)licstatusUntrusted));
                }
                else
                {
                    DrawChartNoMessage();
                    // Remaining usage days are cached in rdxls. They are refreshed on the first
                    // such draw, when rdxlr is zero, or when DetectLicenseCheckTick reports more
                    // than 43200000 since the stored tick.
                    int now = GetTickCount();
                    if (43200000 < DetectLicenseCheckTick(now, this.rdxlr) || this.rdxlr == 0)
                    {
                        rdxlr = now;
                        var lh = new Arction.Licensing.LicenseHandler();
                        this.rdxls = lh.GetLicenseInfo().RemainingUsageDays;
                    }

                    // Five or fewer days selects the expiry text with the flag true. For example,
                    // rdxls of 5 uses LicenseWarningTimeExpiry, while 6 uses
                    // LicenseWarningTimeLimited with the flag false.
                    if (this.rdxls <= 5)
                    {
                        DrawChartTimelimitedWarning(string.Format(Strings.LicenseWarningTimeExpiry, this.rdxls), true);
                    }
                    else
                    {
                        DrawChartTimelimitedWarning(string.Format(Strings.LicenseWarningTimeLimited, this.rdxls), false);
                    }
                }
            }
            else
            {
                DrawChartNoMessage();
            }

            // Runs after every branch, including those that drew no message.
            InvalidateVisualIfNeeded();
        }
        #endregion
    }
}

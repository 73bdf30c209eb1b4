/*
 * Validates the chart's license, records the resulting error level, and turns license state into
 * on-chart messages and redraw requests. ValidateLicense takes any pending deployment-key change
 * under DeploymentKeyLock, reads license bytes from a resource in the control's assembly, and
 * passes them to LicenseChecker.Validate with OnDeploymentValidated as the deployment callback.
 * The error level lives in dsvaf under the dsvah lock; ValidateLicense, OnDeploymentValidated and
 * OnLicenseCustomData all write it. RequestRedraw picks an async delayed draw, a blocking Invoke
 * or a direct Redraw depending on the update type and the thread-safe option. ShowLicenseState
 * builds the text shown for a license state and error level.
 */
namespace Arction.WinForms.Charting {
    public sealed partial class LightningChart : System.Windows.Forms.UserControl, Arction.WinForms.Charting.IChartNode, Arction.WinForms.Charting.IChartNodeInt, System.IDisposable {

        /// <summary>
        /// Draws a 5 by 5 purple outline square at (100,100), then translucent 5-unit rectangles
        /// further down whose x positions and widths differ by fractions of a unit (99.5, 99.6,
        /// 5.2, 5.6 and so on), so rasterization of fractional coordinates can be compared
        /// visually.
        /// </summary>
        void DrawAlignmentTestShapes() {
            Arction.RenderingDefinitions.PointFloat[] square = new Arction.RenderingDefinitions.PointFloat[] {
                new Arction.RenderingDefinitions.PointFloat(100f, 100f),
                new Arction.RenderingDefinitions.PointFloat(100f, 105f),
                new Arction.RenderingDefinitions.PointFloat(105f, 105f),
                new Arction.RenderingDefinitions.PointFloat(105f, 100f)
            };
            // The line draw data is built once and cached in dsuyl, so later calls reuse it and
            // any change to the square's points has no effect once it is cached.
            if (dsuyl == null) {
                dsuyl = m_rd.MakeLineDrawData(square, false, 1f,
                    Arction.RenderingDefinitions.LinePattern.Solid, 1,
                    Arction.RenderingDefinitions.LineAntialias.None,
                    Arction.RenderingDefinitions.ColorRD.Purple.ToArgb(),
                    Arction.RenderingDefinitions.LineJointMitering.Mitering, true, false);
            }
            m_rd.DrawWithDrawData(dsuyl);
            // An alpha of 120 out of 255 makes the fills semi-transparent, so overlapping edges
            // stay visible.
            Arction.RenderingDefinitions.ColorRD orange = Arction.RenderingDefinitions.ColorRD.FromArgb(120, Arction.RenderingDefinitions.ColorRD.Orange);
            Arction.RenderingDefinitions.ColorRD red = Arction.RenderingDefinitions.ColorRD.FromArgb(120, Arction.RenderingDefinitions.ColorRD.Red);
            m_rd.DrawRect(new Arction.RenderingDefinitions.RectangleRD(110f, 100f, 5f, 5f), orange);
            m_rd.DrawRect(new Arction.RenderingDefinitions.RectangleRD(99.5f, 109.5f, 5f, 5f), red);
            m_rd.DrawRect(new Arction.RenderingDefinitions.RectangleRD(100f, 130f, 5f, 5f), red);
            m_rd.DrawRect(new Arction.RenderingDefinitions.RectangleRD(99.6f, 140f, 5f, 5f), red);
            m_rd.DrawRect(new Arction.RenderingDefinitions.RectangleRD(99.5f, 150f, 5f, 5f), red);
            m_rd.DrawRect(new Arction.RenderingDefinitions.RectangleRD(99.4f, 160f, 5f, 5f), red);
            m_rd.DrawRect(new Arction.RenderingDefinitions.RectangleRD(99.1f, 170f, 5f, 5f), red);
            m_rd.DrawRect(new Arction.RenderingDefinitions.RectangleRD(0f, 180f, 5f, 5f), red);
            m_rd.DrawRect(new Arction.RenderingDefinitions.RectangleRD(0.1f, 190f, 5f, 5f), red);
            m_rd.DrawRect(new Arction.RenderingDefinitions.RectangleRD(0f, 200f, 5f, 5f), red);
            m_rd.DrawRect(new Arction.RenderingDefinitions.RectangleRD(0f, 210f, 5.2f, 5f), red);
            m_rd.DrawRect(new Arction.RenderingDefinitions.RectangleRD(0f, 220f, 5.6f, 5f), red);
            m_rd.DrawRect(new Arction.RenderingDefinitions.RectangleRD(-0.3f, 240f, 5f, 5f), red);
            m_rd.DrawRect(new Arction.RenderingDefinitions.RectangleRD(0.6f, 250f, 5f, 5f), red);
        }

        /// <summary>
        /// Forwards to a static on RenderingEngine11, so the value is shared process-wide rather
        /// than held per chart instance.
        /// </summary>
        public static System.Int32 GpuUpdateType {
            get {
                return Arction.RenderingEngine11.RenderingEngine11.GpuUpdateType;
            }
            set {
                Arction.RenderingEngine11.RenderingEngine11.GpuUpdateType = value;
            }
        }

        /// <summary>
        /// Starts from the cached error level in dsvaf and revalidates only when there is no cached
        /// result in dsvdg or the deployment key changed. It always returns true; callers read the
        /// outcome from errorLevel and the fields it sets.
        /// </summary>
        bool ValidateLicense(out int errorLevel) {
            errorLevel = dsvaf;
            bool keyChanged = false;
            string changedKey = System.String.Empty;
            // The change flag is read and cleared together with copying the key under the lock, so
            // a concurrent key change is picked up exactly once with a consistent key value.
            lock (DeploymentKeyLock) {
                if (HasDeploymentKeyChanged) {
                    keyChanged = true;
                    changedKey = DeploymentKey;
                    HasDeploymentKeyChanged = false;
                }
            }
            if (dsvdg == null || keyChanged) {
                byte[] licenseData;
                // Any failure while locating or reading the resource, including a null stream,
                // leaves licenseData null, and validation still runs.
                try {
                    System.String assemblyName;
                    System.String assemblyVersion;
                    System.Reflection.Assembly assembly = ChartTools.wxpmm(this, out assemblyName, out assemblyVersion);
                    using (System.IO.Stream stream = assembly.GetManifestResourceStream(AssemblySimpleName + eexkz.snhnm(40190)))
                        using (System.IO.BinaryReader reader = new System.IO.BinaryReader(stream))
                            licenseData = reader.ReadBytes((int)reader.BaseStream.Length);
                } catch {
                    licenseData = null;
                }
                // When no change was pending, changedKey is still empty, so the current
                // DeploymentKey is used instead.
                System.String key = changedKey;
                if (!keyChanged && (changedKey == ""))
                    key = DeploymentKey;
                System.Boolean flag = khrop();
                System.DateTime expiration;
                dsvdg = Arction.Licensing.LicenseChecker.Validate(this.GetType(), new Arction.Licensing.LicenseInstance(this, key, flag), licenseData, out errorLevel, out expiration, ref _featureNumbers, OnDeploymentValidated, false);
                // dsvck is reset on every revalidation and set only when khrop() holds and the
                // expiration is earlier than local now; ShowLicenseState uses it to pick khrlj.
                dsvck = false;
                if ((khrop()))
                    if (expiration < System.DateTime.Now)
                        dsvck = true;
                // dsvah guards dsvaf, which the deployment and custom-data callbacks also write.
                lock (dsvah)
                    dsvaf = errorLevel;
            }
            return true;
        }

        /// <summary>
        /// Succeeded marks the deployment valid, stamps dsvak with khrjh() and stores the TraderPro
        /// feature number in dsvag. Failed stores the error code in dsvag and replaces dsvaf only
        /// when it currently holds the TraderPro feature number. Any other event type throws
        /// ArgumentException.
        /// </summary>
        void OnDeploymentValidated(Arction.Licensing.DeploymentInfo info) {
            if (info.Type == Arction.Licensing.DeploymentEventType.Succeeded) {
                //Successfully validated DeploymentKey and got TraderPro license.
                dsvai = true;
                dsvak = khrjh();
                dsvag = FeatureNumberTraderPro;
            } else if (info.Type == Arction.Licensing.DeploymentEventType.Failed) {
                //DeploymentKey validation failed.
                dsvai = false;
                dsvag = info.ErrorCode;
                if (dsvaf == FeatureNumberTraderPro)
                    lock (dsvah)
                        dsvaf = info.ErrorCode;
                // Queued through BeginInvoke, so this works from whichever thread raises the
                // callback.
                BeginRequestRedraw();
            } else {
                throw new System.ArgumentException(eexkz.snhnm(39961));
            }
        }

        /// <summary>
        /// Does nothing when the control is disposed or has no handle yet, since BeginInvoke needs
        /// a handle.
        /// </summary>
        void BeginRequestRedraw() {
            if (this != null && !this.IsDisposed && this.IsHandleCreated)
                this.BeginInvoke(new System.Action(RequestRedraw));
        }

        /// <summary>
        /// A negative dsvco suppresses redraws. Otherwise async mode schedules a delayed draw,
        /// thread-safe mode blocks on Invoke(dsuym), and the default calls Redraw directly; an
        /// uncreated control is skipped in the last two cases.
        /// </summary>
        internal void RequestRedraw() {
                if (dsvco >= 0) {
                    if ((khrom() == ChartUpdateTypes.Async)) {
                        BeginDelayedDraw();
                    } else if (m_renderOptions.m_bThreadSafeUpdates && this.Created) {
                        this.Invoke(dsuym);
                    } else if (this.Created) {
                        Redraw();
                    }
                 }
        }

        /// <summary>
        /// Runs the same routine, khrjg, that the delayed timer and BeginDelayedDraw use.
        /// </summary>
        internal void Redraw() {
                 khrjg();
        }

        /// <summary>
        /// InternetServerPingFailed reuses the CustomerServerPingFailed text plus a second text
        /// after a blank line; unmapped levels fall back to the enum name.
        /// </summary>
        static System.String GetLicenseErrorMessage(AlfErrorLevel level) {
            switch (level) {
                case AlfErrorLevel.AssemblyTooNew:
                    return eexkz.snhnm(39978);
                case AlfErrorLevel.Debugger:
                    return eexkz.snhnm(40032);
                case AlfErrorLevel.Deactivated:
                    return eexkz.snhnm(33699);
                case AlfErrorLevel.Designer:
                    return eexkz.snhnm(33729);
                case AlfErrorLevel.FloatingFailed:
                    return eexkz.snhnm(33546);
                case AlfErrorLevel.LicenseDataInvalid:
                    return eexkz.snhnm(33443);
                case AlfErrorLevel.MonkeyBusiness:
                    return eexkz.snhnm(33481);
                case AlfErrorLevel.NotActivated:
                    return eexkz.snhnm(33512);
                case AlfErrorLevel.NotActivatedToThisMachine:
                    return eexkz.snhnm(33288);
                case AlfErrorLevel.NoLicenseAvailable:
                    return eexkz.snhnm(33369);
                case AlfErrorLevel.DateExpired:
                    return eexkz.snhnm(33349);
                case AlfErrorLevel.EvaluationExpired:
                    return eexkz.snhnm(33386);
                case AlfErrorLevel.ArctionServerPingFailed:
                    return eexkz.snhnm(33227);
                case AlfErrorLevel.CustomerServerPingFailed:
                    return eexkz.snhnm(33033);
                case AlfErrorLevel.InternetServerPingFailed:
                    return eexkz.snhnm(33033) + System.Environment.NewLine + System.Environment.NewLine + eexkz.snhnm(33070);
                default:
                    return level.ToString();
            }
        }

        /// <summary>
        /// Stores e.Data1 as the error level under the lock, then queues khsdp on the control's
        /// thread.
        /// </summary>
        void OnLicenseCustomData(System.Object sender, Arction.Licensing.CustomDataEventArgs e) {
            lock (dsvah)
                dsvaf = e.Data1;
            this.BeginInvoke(new System.Action(khsdp));
        }

        void OnDelayedRefreshTimerTick(System.Object sender, System.EventArgs e) {
            // Stopping the timer first makes each scheduling fire one draw; dsvbh is cleared
            // before drawing.
            dsuxs.Stop();
            dsvbh = false;
            khrjg();
        }

        void BeginDelayedDraw() {
          // m_bInDelayedDraw stops nested calls made while DoEvents pumps messages, and
          // m_bWaitingForFrame merges repeated requests into one pending draw. The delegate is
          // created once and cached in dsvcy.
          if (m_bInDelayedDraw)
             return;
          if (m_bWaitingForFrame)
             return;

             m_bWaitingForFrame = true;
             if(dsvcy == null) {
             dsvcy = khrjg;
             }

          if(System.IntPtr.Zero != Handle)
          {
             m_bInDelayedDraw = true;
             // Pending messages are processed before the draw is queued, with the reentrancy flag
             // held only around this step.
             System.Windows.Forms.Application.DoEvents();
             BeginInvoke(dsvcy);
             m_bInDelayedDraw = false;
          }
        }

        /// <summary>
        /// Optionally resets every scroll bar and calls khrvp(dsuxw), disables the zoom rectangle,
        /// shows debug data when enabled, then shows the state-specific content; khrlm runs at the
        /// end whatever the state.
        /// </summary>
        void ShowLicenseState(System.Boolean resetScrollBars, int licenseState, int errorLevel, System.String message, System.Boolean appendNotice) {
            if (resetScrollBars) {
                if (m_listHorizontalScrollBars != null)
                    foreach (HorizontalScrollBar horizontalScrollBar in m_listHorizontalScrollBars)
                        khrnn(horizontalScrollBar);
                if (m_listVerticalScrollBars != null)
                    foreach (VerticalScrollBar verticalScrollBar in m_listVerticalScrollBars)
                        khrno(verticalScrollBar);

                khrvp(dsuxw);

            }
            m_rd.ZoomRectEnabled = false;
            if ((m_chartOptions.m_bShowDebugData))
                khrln();
            // Counts as not academic when no validation result is cached.
            System.Boolean isAcademic = dsvdg != null ? dsvdg.IsAcademic : false;
            switch (licenseState) {
                case 0:
                    khrlf(GetLicenseErrorMessage(AlfErrorLevel.NoLicenseAvailable));
                    break;
                case 1:
                    System.Text.StringBuilder text = null;
                    // The error text is skipped only for level 2 when a result exists whose
                    // NoDebugOrDesignerRestrictionWhenDeploymentKeyAndNoDeveloperLicense flag is
                    // set.
                    if (errorLevel > 0) {
                        if (errorLevel != 2 || dsvdg == null || !dsvdg.NoDebugOrDesignerRestrictionWhenDeploymentKeyAndNoDeveloperLicense) {
                            text = new System.Text.StringBuilder();
                            text.Append(GetLicenseErrorMessage((AlfErrorLevel)errorLevel));
                        }
                    }
                    if ((message) != null) {
                        if (text == null) {
                            text = new System.Text.StringBuilder();
                            text.Append(message);
                        } else {
                            text.AppendLine();
                            text.Append(message);
                        }
                    }
                    // Parts are joined by new lines; for example, with level 0, message "X" and
                    // appendNotice true, the text is "X", a line break, then dsuxr.
                    if (appendNotice) {
                        if (text == null) {
                            text = new System.Text.StringBuilder();
                        } else {
                            text.AppendLine();
                        }
                        text.Append(dsuxr);
                    }
                    // With no text at all, an expired state shows khrlj, an academic license shows
                    // khrli, and otherwise nothing extra is shown here.
                    if ((text != null)) {
                        khrlf(text.ToString());
                    } else if (dsvck) {
                        khrlj();
                    } else if (isAcademic) {
                        khrli();
                    }
                    break;
                case 2:
                    if (errorLevel > 0) {
                        khrlf(GetLicenseErrorMessage((AlfErrorLevel)errorLevel));
                    } else {
                        khrlg();
                        System.Int32 now = khrjh();
                        // Remaining usage days are fetched on the first call (dsvao 0) or when
                        // khrji reports more than 43200000 since the last fetch; otherwise the
                        // cached dsvap is reused.
                        if ((43200000 < khrji(now, dsvao)) || dsvao == 0) {
                            dsvao = now;
                            Arction.Licensing.LicenseHandler licenseHandler = new Arction.Licensing.LicenseHandler();
                            dsvap = licenseHandler.GetLicenseInfo().RemainingUsageDays;
                        }
                        // At 5 or fewer days the first format is used with true, so 3 days takes
                        // this branch and 6 days the other.
                        if (dsvap <= 5)
                            khrlh(System.String.Format(eexkz.snhnm(33102), dsvap), true);
                        else
                            khrlh(System.String.Format(eexkz.snhnm(32986), dsvap), false);
                    }
                    break;

                default:
                    khrlg();
                    break;
            }
          khrlm();
        }

    }
}

/*
 * Sets up the chart control's field defaults, runs its periodic timer handlers, and provides
 * printing, text measurement and theme copying. On each object-tree tick, the active view, title,
 * background, render options and scroll bars are polled through their ylogk checks, along with
 * scroll-bar and visible-series counts. The results are folded into one flag, and khriz is called
 * at most once per tick. Every print path first passes CanPrint, then hands the chart to eexjj or
 * eexjk, which are attached to hdebc only while they work. Settings picked in the dialogs are kept
 * in dsuyp and dsuyr so that later Print calls reuse them.
 */
namespace Arction.WinForms.Charting;

public sealed partial class LightningChart : System.Windows.Forms.UserControl, IChartNode, IChartNodeInt, System.IDisposable
{
    /// <summary>
    /// Gives the partial class's fields their starting values. Several numeric fields start at -1,
    /// -1.0f or NaN and others at 1, so keep each value as it is when editing this list.
    /// </summary>
    private void InitFieldDefaults()
    {
        dsuxy = true;
        dsuye = true;
        dsuyf = DefaultColors.BlinkGradientStart.xcxbf();
        // These five colors are white with the alpha taken from the SWP_HIDEWINDOW constant, so
        // changing that constant changes all five colors.
        dsuyg = Arction.RenderingDefinitions.ColorRD.FromArgb(SWP_HIDEWINDOW, Arction.RenderingDefinitions.ColorRD.White);
        dsuyh = Arction.RenderingDefinitions.ColorRD.FromArgb(SWP_HIDEWINDOW, Arction.RenderingDefinitions.ColorRD.White);
        dsuyi = Arction.RenderingDefinitions.ColorRD.FromArgb(SWP_HIDEWINDOW, Arction.RenderingDefinitions.ColorRD.White);
        dsuyj = Arction.RenderingDefinitions.ColorRD.FromArgb(SWP_HIDEWINDOW, Arction.RenderingDefinitions.ColorRD.White);
        dsuyk = Arction.RenderingDefinitions.ColorRD.FromArgb(SWP_HIDEWINDOW, Arction.RenderingDefinitions.ColorRD.White);
        dsuyn = eexem.ovuwj;
        // Both Fill objects are built with a null IChartNode owner.
        dsuyt = new Fill((IChartNode)null);
        dsuyv = new Fill((IChartNode)null);
        dsuyz = 1;
        dsuza = 1;
        dsuya = 1;
        dsuyb = 1;
        dsuzf = -1;
        dsuzg = -1;
        dsuzh = 1;
        // The queue starts empty; nothing is enqueued here.
        dsuzm = new System.Collections.Generic.Queue<eexff>();
        dsuzp = System.IntPtr.Zero;
        dsuzr = new System.Random();
        dsuzv = "";
        dsuzw = -1;
        dsvah = new object();
        dsvas = "";
        // A color with alpha 200 out of 255 and RGB 247, 194, 0, so it is partly transparent.
        dsvau = Arction.RenderingDefinitions.ColorRD.FromArgb(200, 247, 194, 0);
        // Builds a multi-line license notice joined with CRLF breaks. It embeds the version of the
        // assembly that contains this control type, read at construction.
        dsvav = (((((((((("Looks like you are using LightningChart.XY v" + System.Reflection.Assembly.GetAssembly(typeof(LightningChart)).GetName().Version.ToString()) + " license for Microsoft Windows.\r\nPlease insert valid Visual " + "Studio License Key in order to use LightningChart in that version of Visual Studio.") + "\r\n") + "Registered Visual Studio versions are: ") + "\t\r\n") + " Visual Studio 2022 Community license") + "\t\r\n") + "Learn how to install the license: https://www.vendor.example/charts-dotnet") + "/" + "installation/ or contact: sales@vendor.example") + "\r\n") + "If this version of Visual Studio should be supported contact our support at: sales@vendor.example, otherwise insert the right license after uninstalling it";
        dsvbl = LightningChart.onyan.uoduc;
        dsvbm = Arction.RenderingDefinitions.ColorRD.FromArgb(0);
        dsvbp = new Arction.RenderingDefinitions.PointFloat(1.0f, 1.0f);
        dsvbr = 1.0f;
        dsvbs = 1.0f;
        dsvbu = true;
        dsvbw = 1.0f;
        dsvce = true;
        dsvch = -1;
        dsvci = RendererDeviceType.None;
        // NaN compares unequal to every value, itself included, so any equality test against dsvcj
        // fails until a real number is stored.
        dsvcj = float.NaN;
        dsvcp = eexee.ewvsn;
        dsvcz = -1.0f;
        dsvda = -1.0f;
        dsvdb = -1.0f;
        dsvdc = -1.0f;
        // The list is created with capacity 0 and grows on the first Add.
        dsvdf = new System.Collections.Generic.List<EngineInitResult>(0);
        dsvdm = -1;
        // Three two-element PointFloat arrays whose elements start at the struct default.
        dsvdo = new Arction.RenderingDefinitions.PointFloat[2];
        dsvdp = new Arction.RenderingDefinitions.PointFloat[2];
        dsvdq = new Arction.RenderingDefinitions.PointFloat[2];
        // Caches the square root of 2, about 1.41421, so it is not recomputed.
        dsvdt = System.Math.Sqrt(2.0);
        dsvdu = true;
        // The two Stopwatch instances are created stopped, with zero elapsed time.
        dsvdy = new System.Diagnostics.Stopwatch();
        dsveb = true;
        dsvef = true;
        dsveg = new System.Diagnostics.Stopwatch();
        // Bmp is the starting format for both image export and clipboard copy.
        dsven = TargetImageFormat.Bmp;
        dsveo = ClipboardImageFormat.Bmp;
        dsvgd = new Arction.WinForms.Charting.Annotations.AnnotationXY();
        // SpinLock is a struct, and copying it while in use breaks it, so it lives directly in
        // this field and is reset to its default here.
        dsvbg = default(System.Threading.SpinLock);
        dsvfk = true;
        dsvfl = new System.Collections.Generic.List<Arction.RenderingDefinitions.BatchTextDrawItem>();
        dsvfm = new System.Collections.Generic.List<Arction.RenderingDefinitions.RectangleRD>();
        dsvfn = new System.Collections.Generic.List<double>();
        dsvfo = new System.Collections.Generic.List<TextShadow>();
        dsvfp = new System.Collections.Generic.List<int>();
        dsvfq = new System.Collections.Generic.List<Arction.RenderingEngine.DrawData>();
        dsvfr = new System.Collections.Generic.List<Arction.WinForms.Charting.Maps.MapItemTitle>();
        dsvfs = new System.Collections.Generic.List<Arction.WinForms.Charting.Annotations.AnnotationXY>();
        dsvfv = new System.Collections.Generic.List<Arction.RenderingDefinitions.RectangleRD>();
        dsvfw = new System.Collections.Generic.List<Arction.RenderingDefinitions.RectangleRD>();
        dsvfx = new System.Collections.Generic.List<Arction.WinForms.Charting.Annotations.AnnotationXY>();
        dsvfy = new System.Collections.Generic.List<Arction.RenderingDefinitions.BatchTextDrawItem>();
        dsvfz = new System.Collections.Generic.List<Arction.WinForms.Charting.Annotations.AnnotationXY>();
        dsvga = new System.Collections.Generic.List<Arction.RenderingDefinitions.BatchTextDrawItem>();
        dsvgi = new System.Collections.Generic.List<Arction.WinForms.Charting.Axes.AxisX>();
        dsvgj = new System.Collections.Generic.List<float>();
        dsvgk = new System.Collections.Generic.List<Alignment>();
        dsvgl = new System.Collections.Generic.List<XAxisTitleAlignmentVertical>();
        dsvgm = new System.Collections.Generic.List<XAxisTitleAlignmentVertical>();
        dsvgn = new System.Collections.Generic.List<AlignmentVertical>();
        dsvgo = new System.Collections.Generic.List<Alignment>();
        dsvgp = new System.Collections.Generic.List<Alignment>();
        dsvgs = true;
        dsvgu = new System.Collections.Generic.List<Arction.WinForms.Charting.Axes.AxisY>();
        dsvgv = new System.Collections.Generic.List<float>();
        dsvgy = true;
        dsvhb = new System.Collections.Generic.List<string>();
        dsvfg = -1.0f;
        dsvfh = -1.0;
        dsvfi = -1.0;
    }

    /// <summary>
    /// Brings the auto-Y-fit timer qqfje into line with the m_bEnabled flag. It acts only in
    /// ViewXY, and only when the view, its zoom-pan options and its auto-fit object are all
    /// non-null. If the flag is off and the timer is running, the timer is stopped. If the flag is
    /// on and the timer is idle, Enabled is set through the property rather than the field, so the
    /// setter's enabling work runs again. In the other two combinations nothing happens.
    /// </summary>
    private void SyncAutoYFitTimer()
    {
        if (m_chartType == Arction.WinForms.Charting.ActiveView.ViewXY && m_viewXY != null && m_viewXY.m_zoomPanOptions != null && m_viewXY.m_zoomPanOptions.m_autoYFit != null)
        {
            var autoFitEnabled = m_viewXY.m_zoomPanOptions.m_autoYFit.m_bEnabled;
            var timerRunning = m_viewXY.m_zoomPanOptions.m_autoYFit.qqfje.wxpnm();
            if (!autoFitEnabled && timerRunning)
            {
                m_viewXY.m_zoomPanOptions.m_autoYFit.qqfje.Stop();
                return;
            }

            if (!timerRunning && autoFitEnabled)
            {
                // Assigning true even though m_bEnabled is already true is deliberate: it routes
                // through the Enabled setter.
                m_viewXY.m_zoomPanOptions.m_autoYFit.Enabled = true;
            }
        }
    }

    /// <summary>
    /// Starts or stops dsuxo. When that timer is null, the call does nothing.
    /// </summary>
    public void EnableObjectTreeTimer(bool enable)
    {
        if (dsuxo != null)
        {
            if (enable)
            {
                dsuxo.Start();
            }
            else
            {
                dsuxo.Stop();
            }
        }
    }

    /// <summary>
    /// Polls the chart's parts for changes and requests one update when any part reports a change.
    /// The checks use |= rather than ||, so every ylogk call runs even after one has returned true.
    /// Only the view matching m_chartType is polled, and the 3D, polar and Smith views get an extra
    /// check of their own.
    /// </summary>
    private void OnObjectTreeTimerTick(object sender, System.EventArgs e)
    {
        var changed = false;
        if (m_fillBackground != null)
        {
            changed |= m_fillBackground.ylogk(this);
        }

        bool titleChanged;
        if (m_title != null)
        {
            titleChanged = m_title.ylogk(this);
            changed |= titleChanged;
            // A changed title also triggers khriu at once, on top of adding to the shared flag.
            if (titleChanged)
            {
                khriu();
            }
        }

        if (m_chartType == Arction.WinForms.Charting.ActiveView.ViewPie3D && m_viewPie3D != null)
        {
            changed |= m_viewPie3D.ylogk(this);
        }

        if (m_chartType == Arction.WinForms.Charting.ActiveView.View3D && m_view3D != null)
        {
            changed |= m_view3D.ylogk(this);
            changed |= m_view3D.jlulm();
        }

        if (m_chartType == Arction.WinForms.Charting.ActiveView.ViewPolar && m_viewPolar != null)
        {
            changed |= m_viewPolar.ylogk(this);
            changed |= m_viewPolar.nwlhx();
        }

        if (m_chartType == Arction.WinForms.Charting.ActiveView.ViewSmith && m_viewSmith != null)
        {
            changed |= m_viewSmith.ylogk(this);
            changed |= m_viewSmith.nwlhx();
        }

        if (m_chartType == Arction.WinForms.Charting.ActiveView.ViewXY && m_viewXY != null)
        {
            changed |= m_viewXY.ylogk(this);
        }

        // dsvco is raised under the dsvbf lock before the render-options check and lowered again
        // after it. RenderForOutput holds the same lock while it zeroes and restores this counter,
        // so the two never interleave.
        var syncRoot = dsvbf;
        var lockTaken = false;
        try
        {
            // The ref overload of Monitor.Enter sets lockTaken only once the lock is held, so the
            // finally block releases only a lock that was acquired.
            System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
            dsvco++;
        }
        finally
        {
            if (lockTaken)
            {
                System.Threading.Monitor.Exit(syncRoot);
            }
        }

        if (m_renderOptions != null)
        {
            changed |= m_renderOptions.ylogk(this);
        }

        syncRoot = dsvbf;
        lockTaken = false;
        try
        {
            System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
            dsvco--;
        }
        finally
        {
            if (lockTaken)
            {
                System.Threading.Monitor.Exit(syncRoot);
            }
        }

        if (m_listHorizontalScrollBars != null)
        {
            // dsuxm holds the bar count from the previous tick. For example, 2 bars then and 3 now
            // marks a change even if no single bar reports one.
            changed = changed || m_listHorizontalScrollBars.Count != dsuxm;
            foreach (var horizontalBar in m_listHorizontalScrollBars)
            {
                if (horizontalBar != null)
                {
                    changed |= horizontalBar.ylogk(this);
                }
            }

            // The count is saved after the loop, so the next tick compares against this tick's
            // number of bars.
            dsuxm = m_listHorizontalScrollBars.Count;
        }

        if (m_listVerticalScrollBars != null)
        {
            // Same count comparison as for the horizontal bars, using dsuxn as the stored count.
            changed = changed || m_listVerticalScrollBars.Count != dsuxn;
            foreach (var verticalBar in m_listVerticalScrollBars)
            {
                if (verticalBar != null)
                {
                    changed |= verticalBar.ylogk(this);
                }
            }

            dsuxn = m_listVerticalScrollBars.Count;
        }

        if (m_viewXY != null)
        {
            // When the number of visible series from lfmyz differs from the stored count, the auto
            // label locator is reset through sqpux and a redraw is forced. The count is then
            // stored for the next tick.
            var visibleSeriesCount = m_viewXY.lfmyz();
            if (m_viewXY.m_iCountVisibleSeries != visibleSeriesCount)
            {
                m_viewXY.m_autoLabelLocator.sqpux();
                changed = true;
            }

            m_viewXY.m_iCountVisibleSeries = visibleSeriesCount;
        }

        // Flushes an error queued for the timer: dsuzn and dsuzv go to khrnr along with
        // m_bThrowTimeredError, and then all three are cleared so the error is delivered only
        // once.
        if (m_bTimeredErrorPending)
        {
            khrnr(MessageSeverity.Warning, MessageType.Unknown, dsuzn, dsuzv, "", m_bThrowTimeredError, null);
            dsuzn = null;
            dsuzv = "";
            m_bTimeredErrorPending = false;
        }

        // The per-tick checks are batched, so at most one khriz call is made no matter how many
        // parts changed.
        if (changed)
        {
            khriz();
        }
    }

    /// <summary>
    /// Delivers a pending error through khrnr and clears it, leaving the timer running. The next
    /// tick that finds dsuzn null stops dsuzz, so stopping takes one tick after the last error.
    /// Ticks that arrive during disposal are ignored.
    /// </summary>
    private void OnErrorTimerTick(object sender, System.EventArgs e)
    {
        if (m_bDisposing)
        {
            return;
        }

        if (dsuzn == null)
        {
            dsuzz.Stop();
            return;
        }

        khrnr(MessageSeverity.Warning, MessageType.Unknown, dsuzn, dsuzv, "", m_bThrowTimeredError, null);
        dsuzn = null;
        dsuzv = "";
    }

    /// <summary>
    /// Adapts an Elapsed-style event to the tick handler, passing null for both arguments.
    /// </summary>
    private void OnRecoveryTimerElapsed(object sender, System.EventArgs e)
    {
        OnRecoveryTimerTick(null, null);
    }

    /// <summary>
    /// While dsvbl is uodug or uoduh, one tick stops dsuzx, sets dsvbk and forces a full repaint.
    /// If anything in that path throws, khrnd(true) runs and dsvbl becomes uodui, a state this
    /// handler no longer matches, so later ticks do nothing.
    /// </summary>
    private void OnRecoveryTimerTick(object sender, System.EventArgs e)
    {
        if (m_bDisposing)
        {
            return;
        }

        try
        {
            if (dsvbl == LightningChart.onyan.uodug | dsvbl == LightningChart.onyan.uoduh)
            {
                dsuzx.Stop();
                dsvbk = true;
                FullRepaint();
            }
        }
        catch
        {
            khrnd(true);
            dsvbl = LightningChart.onyan.uodui;
        }
    }

    /// <summary>
    /// Reads the WinForms static ModifierKeys and converts it with xcxbt.
    /// </summary>
    internal eexek GetModifierKeys()
    {
        return System.Windows.Forms.Control.ModifierKeys.xcxbt();
    }

    /// <summary>
    /// The guard for every print, export and measuring path. It checks render options, then device
    /// type, then m_rd, in that order. On the first failure it passes a MissingRenderDevice warning
    /// and the current stack trace to khrnr and returns false, so at most one warning is issued per
    /// call.
    /// </summary>
    private bool CanPrint()
    {
        if (m_renderOptions == null)
        {
            khrnr(MessageSeverity.Warning, MessageType.MissingRenderDevice, this, "Cannot print but 'm_renderOptions' is null.", new System.Diagnostics.StackTrace().ToString(), false, null);
            return false;
        }

        if (m_renderOptions.m_deviceType == RendererDeviceType.None)
        {
            khrnr(MessageSeverity.Warning, MessageType.MissingRenderDevice, this, "Cannot print but 'm_renderOptions.m_deviceType' is None.", new System.Diagnostics.StackTrace().ToString(), false, null);
            return false;
        }

        if (null == m_rd)
        {
            khrnr(MessageSeverity.Warning, MessageType.MissingRenderDevice, this, "Cannot print but 'm_rd' is null.", new System.Diagnostics.StackTrace().ToString(), false, null);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Reports whether dsuxs is running. The preview and print helpers receive this state when they
    /// are created.
    /// </summary>
    private bool IsRenderTimerRunning()
    {
        return dsuxs.wxpnm();
    }

    /// <summary>
    /// Falls back to Sync when there are no render options.
    /// </summary>
    private ChartUpdateTypes GetUpdateType()
    {
        if (m_renderOptions == null)
        {
            return ChartUpdateTypes.Sync;
        }

        return m_renderOptions.UpdateType;
    }

    /// <summary>
    /// ShowDialog blocks until the preview closes, so the preview's fesxr handler is attached to
    /// hdebc only while the dialog is open. It is detached before the preview is disposed.
    /// </summary>
    public void PrintPreview()
    {
        if (!CanPrint())
        {
            return;
        }

        var preview = new eexjj(this, null, null, false, GetUpdateType(), IsRenderTimerRunning());
        hdebc += preview.fesxr;
        preview.ShowDialog();
        hdebc -= preview.fesxr;
        preview.Dispose();
    }

    /// <summary>
    /// Same flow as the parameterless preview, with header and footer text and an option to close
    /// the preview after printing.
    /// </summary>
    public void PrintPreview(string header, string footer, bool autoCloseAfterPrint)
    {
        if (!CanPrint())
        {
            return;
        }

        var preview = new eexjj(this, header, footer, autoCloseAfterPrint, GetUpdateType(), IsRenderTimerRunning());
        hdebc += preview.fesxr;
        preview.ShowDialog();
        hdebc -= preview.fesxr;
        preview.Dispose();
    }

    /// <summary>
    /// Prints a raster image without background or graph fill, at normal resolution, with no header
    /// or footer and with the aspect ratio kept. Padding(-1) makes every side negative, so Print
    /// leaves all the page margins untouched.
    /// </summary>
    public void Print()
    {
        Print(ImageType.Raster, false, false, false, (string)null, (string)null, true, new System.Windows.Forms.Padding(-1));
    }

    /// <summary>
    /// Shows the page setup dialog. reset discards the saved page settings and starts from new
    /// ones. Cancelling leaves dsuyp as it was and never prints. On OK, a clone of the chosen
    /// settings is stored, so edits made later to the dialog's object cannot change it, and Print
    /// runs if print is true.
    /// </summary>
    public void PrintWithPageSetup(bool reset, bool print)
    {
        if (!CanPrint())
        {
            return;
        }

        var dialog = new System.Windows.Forms.PageSetupDialog();
        if (reset)
        {
            dialog.Reset();
        }

        var document = new System.Drawing.Printing.PrintDocument();
        // When dsuyr is set, that same object is given to the dialog rather than a copy. Otherwise
        // the dialog gets a clone of a fresh PrintDocument's printer settings.
        dialog.PrinterSettings = dsuyr != null ? dsuyr : (System.Drawing.Printing.PrinterSettings)document.PrinterSettings.Clone();
        if (reset || dsuyp == null)
        {
            dialog.PageSettings = new System.Drawing.Printing.PageSettings();
        }
        else
        {
            dialog.PageSettings = (System.Drawing.Printing.PageSettings)dsuyp.Clone();
        }

        dialog.AllowPrinter = true;
        dialog.EnableMetric = true;
        dialog.ShowNetwork = true;
        if (System.Windows.Forms.DialogResult.OK == dialog.ShowDialog())
        {
            dsuyp = (System.Drawing.Printing.PageSettings)dialog.PageSettings.Clone();
            if (print)
            {
                Print();
            }
        }
    }

    /// <summary>
    /// On OK, a clone of the chosen printer settings is stored in dsuyr and Print() is called with
    /// its defaults. Print builds its own PrintDocument, so the one assigned here serves only the
    /// dialog.
    /// </summary>
    public void PrintWithPrinterSelection()
    {
        if (!CanPrint())
        {
            return;
        }

        var dialog = new System.Windows.Forms.PrintDialog();
        dialog.Document = new System.Drawing.Printing.PrintDocument();
        dialog.PrinterSettings = dsuyr != null ? dsuyr : new System.Drawing.Printing.PrinterSettings();
        dialog.UseEXDialog = true;
        dialog.AllowCurrentPage = true;
        dialog.AllowPrintToFile = true;
        dialog.AllowSelection = true;
        dialog.AllowSomePages = true;
        dialog.ShowHelp = true;
        dialog.ShowNetwork = true;
        if (System.Windows.Forms.DialogResult.OK == dialog.ShowDialog())
        {
            dsuyr = (System.Drawing.Printing.PrinterSettings)dialog.PrinterSettings.Clone();
            Print();
        }
    }

    /// <summary>
    /// After this, Print uses new PageSettings and the page setup dialog starts from defaults until
    /// OK is pressed again.
    /// </summary>
    public void ResetPageSettings()
    {
        dsuyp = null;
    }

    /// <summary>
    /// Renders one frame to a chosen target. Under the dsvbf lock it saves dsvbe and dsvco,
    /// switches to state poogr with the counter at zero, sets dsvbi, records the target and name,
    /// and triggers a render through khrnt with flag 1024u. It then restores the saved state and
    /// counter. dsuyn and dsuzu keep their new values after the call. Holding the lock makes the
    /// tick handler's counter updates wait until the state is restored.
    /// </summary>
    private void RenderForOutput(eexem renderTarget, string targetName)
    {
        if (!CanPrint())
        {
            return;
        }

        lock (dsvbf)
        {
            var previousState = dsvbe;
            var previousCount = dsvco;
            dsvbe = LightningChart.onyam.poogr;
            dsvco = 0;
            dsvbi = true;
            dsuyn = renderTarget;
            dsuzu = targetName;
            m_bTriggerGDIRender = true;
            khrnt(this, this, 1024u, "");
            dsvbi = false;
            dsvbe = previousState;
            dsvco = previousCount;
        }
    }

    /// <summary>
    /// Testing m_rd first returns (0, 0) with no warning when only the device is missing. CanPrint
    /// still reports any other failure. The measured size is cut toward zero by the int casts, so
    /// 12.9 by 4.2 becomes (12, 4).
    /// </summary>
    public PointInt MeasureText(string text, System.Drawing.Font font)
    {
        if (m_rd == null || !CanPrint())
        {
            return new PointInt(0, 0);
        }

        var size = dsvcm(text, font.xcxgb());
        return new PointInt((int)size.Width, (int)size.Height);
    }

    /// <summary>
    /// This variant skips CanPrint and returns (0, 0) only when the dsvcm delegate is unset.
    /// </summary>
    internal PointInt MeasureTextInternal(string text, Arction.RenderingDefinitions.SharedFont font)
    {
        if (dsvcm == null)
        {
            return new PointInt(0, 0);
        }

        var size = dsvcm(text, font);
        return new PointInt((int)size.Width, (int)size.Height);
    }

    /// <summary>
    /// Makes the protected Component.DesignMode readable to internal callers.
    /// </summary>
    internal bool IsInDesignMode()
    {
        return DesignMode;
    }

    /// <summary>
    /// Works on a clone of the saved page settings, or on new ones, so margin overrides never
    /// change dsuyp. The printer is built before the margins are applied, but it holds the same
    /// pageSettings object, which iyxjo receives as well. Any margin below 0 leaves that side as it
    /// is; other values are written straight into Margins, in hundredths of an inch, so Padding(50)
    /// gives half-inch margins.
    /// </summary>
    public void Print(ImageType type, bool backgroundFill, bool graphFill, bool doubleRasterResolution, string header, string footer, bool keepAspectRatio, System.Windows.Forms.Padding margins)
    {
        if (!CanPrint())
        {
            return;
        }

        System.Drawing.Printing.PageSettings pageSettings = null;
        if (dsuyp != null)
        {
            pageSettings = (System.Drawing.Printing.PageSettings)dsuyp.Clone();
        }
        else
        {
            pageSettings = new System.Drawing.Printing.PageSettings();
        }

        var printer = new eexjk(null, null, this, pageSettings, new System.Drawing.Printing.PrintDocument(), header, footer, GetUpdateType(), IsRenderTimerRunning());
        // iyxjq is attached to hdebc only for the iyxjo call and detached afterwards.
        hdebc += printer.iyxjq;
        if (0 <= margins.Bottom)
        {
            pageSettings.Margins.Bottom = margins.Bottom;
        }

        if (0 <= margins.Left)
        {
            pageSettings.Margins.Left = margins.Left;
        }

        if (0 <= margins.Right)
        {
            pageSettings.Margins.Right = margins.Right;
        }

        if (0 <= margins.Top)
        {
            pageSettings.Margins.Top = margins.Top;
        }

        printer.iyxjo(type, backgroundFill, graphFill, doubleRasterResolution, header, footer, keepAspectRatio, pageSettings);
        hdebc -= printer.iyxjq;
    }

    public override string ToString()
    {
        return LC_NAME;
    }

    /// <summary>
    /// The getter and setter store and return the same ThemeBasics reference without copying.
    /// Changes made to it are applied through UpdateCustomTheme.
    /// </summary>
    public LightningChart.ThemeBasics CustomDynamicTheme
    {
        get { return m_CustomDynamicTheme; }
        set { m_CustomDynamicTheme = value; }
    }

    /// <summary>
    /// Applies ColorTheme.CustomDynamicTheme through khrot, between BeginUpdate and EndUpdate.
    /// </summary>
    public void UpdateCustomTheme()
    {
        BeginUpdate();
        khrot(Arction.WinForms.Charting.ColorTheme.CustomDynamicTheme);
        EndUpdate();
    }

    /// <summary>
    /// Each theme getter returns a copy from CloneTheme, so callers can edit the result without
    /// altering the built-in theme it came from.
    /// </summary>
    public LightningChart.ThemeBasics GetThemeMagma()
    {
        return CloneTheme(RedMagmaTheme);
    }

    public LightningChart.ThemeBasics GetThemeTurquoiseHexagon()
    {
        return CloneTheme(TurquoiseHexagon);
    }

    public LightningChart.ThemeBasics GetThemeAuroras()
    {
        return CloneTheme(Auroras);
    }

    public LightningChart.ThemeBasics GetThemePaper()
    {
        return CloneTheme(Paper);
    }

    public LightningChart.ThemeBasics GetThemeRedCarbon()
    {
        return CloneTheme(RedCarbon);
    }

    public LightningChart.ThemeBasics GetThemeBrushedMetal()
    {
        return CloneTheme(BrushedMetal);
    }

    public LightningChart.ThemeBasics GetThemeWorldCyberSpace()
    {
        return CloneTheme(WorldCyberSpace);
    }

    /// <summary>
    /// Copies a theme member by member. CustomPalette and View3DWallsColoring get new objects of
    /// their own. Every other member, background images included, is assigned as it stands. theme,
    /// its palette and its wall colors must be non-null, because each one is dereferenced.
    /// </summary>
    internal LightningChart.ThemeBasics CloneTheme(LightningChart.ThemeBasics theme)
    {
        return new LightningChart.ThemeBasics()
        {
            AnnotationBorderColor = theme.AnnotationBorderColor,
            AnnotationTextColor = theme.AnnotationTextColor,
            AlphaLevel = theme.AlphaLevel,
            AxisLabelColor = theme.AxisLabelColor,
            AxisColor = theme.AxisColor,
            GridColor = theme.GridColor,
            BorderColor = theme.BorderColor,
            AxisTitleColor = theme.AxisTitleColor,
            BackgroundColor = theme.BackgroundColor,
            BackgroundGradientColor = theme.BackgroundGradientColor,
            ChartTitleColor = theme.ChartTitleColor,
            ColorSaturation = theme.ColorSaturation,
            ColorStrength = theme.ColorStrength,
            DataCursorResultTableTextColor = theme.DataCursorResultTableTextColor,
            ColorToGradient = theme.ColorToGradient,
            CustomDynamicBackgroundImage = theme.CustomDynamicBackgroundImage,
            CustomPalette = ClonePalette(theme.CustomPalette),
            DynamicBackgroundFillStyle = theme.DynamicBackgroundFillStyle,
            DynamicBackgroundImage = theme.DynamicBackgroundImage,
            DynamicBackgroundLayout = theme.DynamicBackgroundLayout,
            ForceLabelsWhite = theme.ForceLabelsWhite,
            GradientStrength = theme.GradientStrength,
            LegendFillColor = theme.LegendFillColor,
            LegendFillGradientColor = theme.LegendFillGradientColor,
            LegendTextColor = theme.LegendTextColor,
            MarkerSingleColor = theme.MarkerSingleColor,
            MasterHueDeg = theme.MasterHueDeg,
            MultiColorAxis = theme.MultiColorAxis,
            MultiColorSeries = theme.MultiColorSeries,
            ScrollBarBackgroundFillColor = theme.ScrollBarBackgroundFillColor,
            ScrollBarFrontFillColor = theme.ScrollBarFrontFillColor,
            SectorSingleColor = theme.SectorSingleColor,
            SliceHueStep = theme.SliceHueStep,
            ZoomRectcolor = theme.ZoomRectcolor,
            View3DWallsColoring = CloneWallColors(theme.View3DWallsColoring)
        };
    }

    /// <summary>
    /// Copies all seven wall-color members into a new Wall3DColors object.
    /// </summary>
    internal LightningChart.Wall3DColors CloneWallColors(LightningChart.Wall3DColors colors)
    {
        return new LightningChart.Wall3DColors()
        {
            Ambient = colors.Ambient,
            Diffuse = colors.Diffuse,
            Emissive = colors.Emissive,
            GridStrip1 = colors.GridStrip1,
            GridStrip2 = colors.GridStrip2,
            Specular = colors.Specular,
            SpecularPower = colors.SpecularPower
        };
    }

    /// <summary>
    /// The new palette's default steps are cleared first, so the copy holds exactly the source's
    /// steps, in the same order, each passed through khrow. A source with 3 steps gives 3 steps.
    /// Apart from m_dMinValue and the steps, the palette keeps the defaults of a new
    /// ValueRangePalette.
    /// </summary>
    internal ValueRangePalette ClonePalette(ValueRangePalette source)
    {
        var palette = new ValueRangePalette();
        palette.m_listSteps.Clear();
        palette.m_dMinValue = source.m_dMinValue;
        for (var index = 0; index < source.m_listSteps.Count; index++)
        {
            palette.m_listSteps.Add(khrow(source.m_listSteps[index]));
        }

        return palette;
    }
}

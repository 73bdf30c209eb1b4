/*
 * Gathers diagnostic data about a chart error into three structs and joins them into one text
 * report. One struct holds the message, one the host system and one the chart state. The caller
 * fills ChartMessageInfo's public fields directly. SystemInfo and ChartInfo are filled by calling
 * their Gather methods and are read back through get-only properties. Because these are structs,
 * gathering must run on the stored value, not on a copy.
 */
namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Information gathered about a chart message or exception.
    /// </summary>
    public struct ExceptionInfo
    {
        public bool DataGatheringSuccessful;
        public ChartMessageInfo ChartMessageInfo;
        public SystemInfo SystemInfo;
        public ChartInfo ChartInfo;

        /// <summary>
        /// The parts are appended in the order message, system, chart, with nothing added between
        /// them here. DataGatheringSuccessful is not part of the text.
        /// </summary>
        public override string ToString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder(ChartMessageInfo.ToString());
            sb.Append(SystemInfo.ToString());
            sb.Append(ChartInfo.ToString());
            return sb.ToString();
        }
    }

    /// <summary>
    /// Details of a chart message.
    /// </summary>
    public struct ChartMessageInfo
    {
        public MessageSeverity MessageSeverity;
        public MessageType MessageType;
        public string Details;
        public System.DateTime TimeStamp;
        public LightningChart Chart;
        public object Source;
        public string Description;
        public string StackTrace;
        public System.Exception InternalError;

        public override string ToString()
        {
            // A newline is placed before the text from ryehn.relyo(7752). That text and this
            // struct go to ChartTools.xjasg, whose result is returned unchanged.
            return ChartTools.xjasg(System.Environment.NewLine + ryehn.relyo(7752), this);
        }
    }

    /// <summary>
    /// Information about the system the chart runs on.
    /// </summary>
    public struct SystemInfo
    {
        /// <summary>
        /// These fields are written only by GatherSystemInfo and GatherGCStats. A default
        /// SystemInfo has null strings and zero heap sizes.
        /// </summary>
        private string m_availableRam;
        private string m_usedRam;
        private string m_netFrameworkVersion;
        private float m_gen0HeapSize;
        private float m_gen1HeapSize;
        private float m_gen2HeapSize;
        private float m_finalizationSurvivors;
        private System.OperatingSystem m_os;
        private System.Globalization.CultureInfo m_cultureInfo;

        public string AvailableRam
        {
            get { return m_availableRam; }
        }

        public string UsedRam
        {
            get { return m_usedRam; }
        }

        public float Gen0HeapSize
        {
            get { return m_gen0HeapSize; }
        }

        public float Gen1HeapSize
        {
            get { return m_gen1HeapSize; }
        }

        public float Gen2HeapSize
        {
            get { return m_gen2HeapSize; }
        }

        public float FinalizationSurvivors
        {
            get { return m_finalizationSurvivors; }
        }

        public System.OperatingSystem OS
        {
            get { return m_os; }
        }

        /// <summary>
        /// Unlike the other properties, this reads the environment on every access, so it is valid
        /// even before anything is gathered.
        /// </summary>
        public bool Is64bit
        {
            get { return System.Environment.Is64BitOperatingSystem; }
        }

        public System.Globalization.CultureInfo CultureInfo
        {
            get { return m_cultureInfo; }
        }

        public string NetFrameworkVersion
        {
            get { return m_netFrameworkVersion; }
        }

        /// <summary>
        /// GC counters are read first, and only when requested. With gatherGCStats false, the heap
        /// and survivor fields keep their previous values, which are zero on a new struct. Each
        /// later value is read in its own try block, so a failing source only puts a fallback into
        /// its own field and the rest are still gathered.
        /// </summary>
        public void GatherSystemInfo(bool gatherGCStats)
        {
            if (gatherGCStats)
                GatherGCStats();

            try
            {
                // The float reading is turned into text with the current culture and followed by
                // the suffix from ryehn.relyo(7691), the same suffix UsedRam uses.
                m_availableRam = new System.Diagnostics.PerformanceCounter(ryehn.relyo(7731), ryehn.relyo(7740)).NextValue().ToString() + ryehn.relyo(7691);
            }
            catch
            {
                m_availableRam = ryehn.relyo(7703);
            }

            try
            {
                // WorkingSet64 is in bytes, and dividing by 1024 twice gives mebibytes as a float.
                // For example, 52428800 bytes becomes 50.
                m_usedRam = (System.Diagnostics.Process.GetCurrentProcess().WorkingSet64 / 1024f / 1024f).ToString() + ryehn.relyo(7691);
            }
            catch
            {
                m_usedRam = ryehn.relyo(7921);
            }

            // Culture and OS fall back to null instead of a text, so readers of CultureInfo and OS
            // must handle null.
            try
            {
                m_cultureInfo = System.Globalization.CultureInfo.CurrentCulture;
            }
            catch
            {
                m_cultureInfo = null;
            }

            try
            {
                m_os = System.Environment.OSVersion;
            }
            catch
            {
                m_os = null;
            }

            try
            {
                // ImageRuntimeVersion gives the CLR version the executing assembly was built
                // against, which need not be the runtime now running it.
                m_netFrameworkVersion = System.Reflection.Assembly.GetExecutingAssembly().ImageRuntimeVersion;
            }
            catch
            {
                m_netFrameworkVersion = ryehn.relyo(7888);
            }
        }

        /// <summary>
        /// All four counters come from the same category and use the current process name as the
        /// instance. A failed read stores float.NaN, which keeps a missing value distinct from a
        /// real zero.
        /// </summary>
        public void GatherGCStats()
        {
            try
            {
                m_gen0HeapSize = new System.Diagnostics.PerformanceCounter(ryehn.relyo(7814), ryehn.relyo(7830), System.Diagnostics.Process.GetCurrentProcess().ProcessName).NextValue();
            }
            catch
            {
                m_gen0HeapSize = float.NaN;
            }

            try
            {
                m_gen1HeapSize = new System.Diagnostics.PerformanceCounter(ryehn.relyo(7814), ryehn.relyo(8038), System.Diagnostics.Process.GetCurrentProcess().ProcessName).NextValue();
            }
            catch
            {
                m_gen1HeapSize = float.NaN;
            }

            try
            {
                m_gen2HeapSize = new System.Diagnostics.PerformanceCounter(ryehn.relyo(7814), ryehn.relyo(8054), System.Diagnostics.Process.GetCurrentProcess().ProcessName).NextValue();
            }
            catch
            {
                m_gen2HeapSize = float.NaN;
            }

            try
            {
                m_finalizationSurvivors = new System.Diagnostics.PerformanceCounter(ryehn.relyo(7814), ryehn.relyo(8006), System.Diagnostics.Process.GetCurrentProcess().ProcessName).NextValue();
            }
            catch
            {
                m_finalizationSurvivors = float.NaN;
            }
        }

        public override string ToString()
        {
            return ChartTools.xjasg(System.Environment.NewLine + ryehn.relyo(8031), this);
        }
    }

    /// <summary>
    /// Information about the state of a chart.
    /// </summary>
    public struct ChartInfo
    {
        /// <summary>
        /// Counts come from LightningChart's static methods and the rest from one chart instance.
        /// GatherChartInfo is the only place that fills them.
        /// </summary>
        private int m_createdCount;
        private int m_aliveCount;
        private int m_disposedCount;
        private int m_undisposedCount;
        private int m_id;
        private int m_licenseStatus;
        private double m_chartWidth;
        private double m_chartHeight;
        private string m_version;
        private string m_nagText;
        private bool m_isPixelAlignmentOn;
        private bool m_isPixelAlignmentOK;
        private bool m_pixelAlignmentOffsetIsFinal;
        private bool m_lastErrorHandled;
        private bool m_throwChartErrorsEnabled;
        private bool m_deploymentKeyChanged;
        private bool m_isDPIAware;
        private bool m_debuggerAttached;
        private PointDouble m_chartScreenPosition;
        private PointFloat m_pixelAlignmentOffset;
        private Views.RenderOptionsCommon m_renderOptions;
        private RenderDeviceInfo m_renderDevice;
        private System.Collections.Generic.List<EngineInitResult> m_engineInitResults;
        private ActiveView m_activeView;

        public int CreatedCount
        {
            get { return m_createdCount; }
        }

        public int AliveCount
        {
            get { return m_aliveCount; }
        }

        public int DisposedCount
        {
            get { return m_disposedCount; }
        }

        public int UndisposedCount
        {
            // The result is computed from the three counts on each access, not read from
            // m_undisposedCount. For example, 5 created, 2 alive and 2 disposed give 1.
            get { return m_createdCount - m_aliveCount - m_disposedCount; }
        }

        public int Id
        {
            get { return m_id; }
        }

        public int LicenseStatus
        {
            get { return m_licenseStatus; }
        }

        public string Version
        {
            get { return m_version; }
        }

        public string NagText
        {
            get { return m_nagText; }
        }

        public bool LastErrorHandled
        {
            get { return m_lastErrorHandled; }
        }

        public bool ThrowChartErrorsEnabled
        {
            get { return m_throwChartErrorsEnabled; }
        }

        public bool DeploymentKeyChanged
        {
            get { return m_deploymentKeyChanged; }
        }

        public bool DebuggerAttached
        {
            get { return m_debuggerAttached; }
        }

        public bool IsDPIAware
        {
            get { return m_isDPIAware; }
        }

        public Views.RenderOptionsCommon RenderOptions
        {
            get { return m_renderOptions; }
        }

        public RenderDeviceInfo RenderDevice
        {
            get { return m_renderDevice; }
        }

        public System.Collections.Generic.List<EngineInitResult> EngineInitResults
        {
            get { return m_engineInitResults; }
        }

        public bool PixelAlignmentOffsetIsFinal
        {
            get { return m_pixelAlignmentOffsetIsFinal; }
        }

        public PointFloat PixelAlignmentOffset
        {
            get { return m_pixelAlignmentOffset; }
        }

        public bool IsPixelAlignmentOn
        {
            get { return m_isPixelAlignmentOn; }
        }

        public bool IsPixelAlignmentOK
        {
            get { return m_isPixelAlignmentOK; }
        }

        public PointDouble ChartScreenPosition
        {
            get { return m_chartScreenPosition; }
        }

        public double ChartWidth
        {
            get { return m_chartWidth; }
        }

        public double ChartHeight
        {
            get { return m_chartHeight; }
        }

        public ActiveView ActiveView
        {
            get { return m_activeView; }
        }

        /// <summary>
        /// Process-wide counts, debugger state, DPI awareness and m_deploymentKeyChanged are
        /// gathered even when chart is null. Per-chart fields are filled only for a non-null chart;
        /// otherwise they keep their default values.
        /// </summary>
        public void GatherChartInfo(LightningChart chart)
        {
            m_createdCount = LightningChart.cslos();
            m_aliveCount = LightningChart.GetTotalChartCount();
            m_disposedCount = LightningChart.cslor();
            m_undisposedCount = CreatedCount - AliveCount - DisposedCount;
            m_debuggerAttached = System.Diagnostics.Debugger.IsAttached;
            m_isDPIAware = DpiHelper.jhiyh();
            m_deploymentKeyChanged = LightningChart.cslxs();

            if (chart != null)
            {
                m_id = chart.rdxoq;
                string unusedVersion;
                // GetVersion yields two strings, and only the first is kept as Version.
                chart.GetVersion(out m_version, out unusedVersion);
                m_licenseStatus = chart.cslxt();
                m_nagText = chart.cslxu();
                // A failed render device query is recorded as a RenderDeviceInfo with Created
                // false, and gathering continues.
                try
                {
                    m_renderDevice = chart.GetRenderDeviceInfo();
                }
                catch
                {
                    m_renderDevice = new RenderDeviceInfo() { Created = false };
                }
                m_engineInitResults = chart.GetLastEngineInitResults();
                m_renderOptions = chart.m_renderOptions;
                m_lastErrorHandled = chart.cslvm();
                m_throwChartErrorsEnabled = chart.m_chartOptions.ThrowChartExceptions;
                m_activeView = chart.m_chartType;
                m_chartWidth = chart.ActualWidth;
                m_chartHeight = chart.ActualHeight;
                // The chart-local origin (0, 0) is passed through chart.cslug, and the float
                // result is widened to double for ChartScreenPosition.
                PointFloatXY screenPoint = chart.cslug(new PointFloatXY(0f, 0f));
                m_chartScreenPosition = new PointDouble(screenPoint.X, screenPoint.Y);
                m_isPixelAlignmentOn = chart.cslqk();
                m_isPixelAlignmentOK = chart.IsPixelAlignmentOK();
                m_pixelAlignmentOffsetIsFinal = chart.cslqj();
                m_pixelAlignmentOffset = chart.PixelAlignmentOffset();
            }
        }

        public override string ToString()
        {
            return ChartTools.xjasg(System.Environment.NewLine + ryehn.relyo(7984), this);
        }
    }
}

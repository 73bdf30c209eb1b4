/*
 * Declares the delegates, enums and interop RECT struct nested in the LightningChart partial
 * class, plus two standalone types: a D3DImage subclass that makes its back-buffer copy public,
 * and DataBreakingOptions, a chart node with the dependency properties Enabled and Value. In
 * DataBreakingOptions each change callback copies the new value into a plain field and then calls
 * ckvgs(0u). The node's state is therefore held both in the dependency property store and in those
 * fields. Enabled is read back from its field, while Value is read through GetValue.
 */
namespace Arction.Wpf.ChartingMVVM {
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interop;
    using System.Windows.Media.Imaging;


    public sealed partial class LightningChart : ContentControl, IChartNode, IWeakEventListener, IChartNodeInt, IDisposable {
        private delegate void _DispatcherInvokeDelegate();

        [Description("The delegate to use for handlers that receive the AfterRendering event.")]
        public delegate void AfterRenderingEventHandler(object sender, AfterRenderingEventArgs e);

        [Description("The delegate to use for handlers that receive the BeforeRendering event.")]
        public delegate void BeforeRenderingEventHandler(object sender, BeforeRenderingEventArgs e);

        [Description("The delegate to use for handlers that receive the Capture event.")]
        public delegate void CaptureEventHandler(object sender, CaptureEventArgs e);

        public delegate void ChartMessageHandler(ChartMessageInfo info);

        internal delegate void _LoadUnloadEventDelegate();
        /// <summary>
        /// Sequential layout with Pack = 1 keeps the four ints in declared order with no padding,
        /// 16 bytes in all, matching the left, top, right, bottom layout of the Win32 RECT for
        /// interop.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct RECT {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }
        [Description("Delegate for DPI changed event.")]
        public delegate void DPIChangedHandler(LightningChart chart, float dpix, float dpiy, ref bool allowWindowResize);

        [Description("Delegate for ChartError event.")]
        public delegate void RenderingEngineChangedHandler(RendererDeviceType rendererDevice, RenderDeviceInfo info, LightningChart chart, DateTime timeStamp);

        public delegate void TotalChartCountChangedEventHandler(object sender, TotalChartCountChangedEventArgs e);

        /// <summary>
        /// Takes a string and a font and returns its measured rectangle, letting layout code ask
        /// for text extents without knowing how they are computed.
        /// </summary>
        internal delegate Arction.RenderingDefinitions.RectangleRD TextMeasureDelegate(string text, Arction.RenderingDefinitions.SharedFont font);

        /// <summary>
        /// Default shares the value 0 with Initial, so an unset PaintStage field compares equal to
        /// both.
        /// </summary>
        private enum PaintStage {
            Initial = 0,
            Middle = 1,
            Final = 2,
            Default = 0,
        }

        private enum UpdateLevel {
            None = 0,
            Partial = 1,
            Full = 2,
        }

        private enum LabelSpacing {
            Large = 11,
            Small = 9,
        }

        internal enum LoadState {
            Unloaded = 0,
            Loaded = 1,
        }

        internal enum ButtonState {
            None = 0,
            Left = 1,
            Middle = 2,
            Right = 3,
        }

        internal enum DragMode {
            None = 0,
            Move = 1,
            ResizeLeft = 2,
            ResizeRight = 3,
            ResizeTop = 4,
            ResizeBottom = 5,
            Rotate = 6,
        }

        /// <summary>
        /// The hint parameter is optional; callers that omit it pass -1.
        /// </summary>
        internal delegate LineSeriesCoordinateSolveResult LineSeriesCoordinateSolver(float coordinate, int index, int hint = -1);

        internal enum RenderStep {
            Step0 = 0,
            Step1 = 1,
            Step2 = 2,
            Step3 = 3,
            Step4 = 4,
            Step5 = 5,
            Step6 = 6,
            Step7 = 7,
            Step8 = 8,
            Step9 = 9,
            Step10 = 10,
            Step11 = 11,
            Step12 = 12,
            Step13 = 13,
            Step14 = 14,
            Step15 = 15,
            Step16 = 16,
            Step17 = 17,
            Step18 = 18,
            Step19 = 19,
            Step20 = 20,
            Step21 = 21,
            Step22 = 22,
            Step23 = 23,
        }

        /// <summary>
        /// Kind6 and Kind7 reuse the values of Kind4 and Kind5, so comparisons cannot tell them
        /// apart and a switch cannot list both names of a pair.
        /// </summary>
        internal enum AxisLayoutKind {
            Kind0 = 0,
            Kind1 = 1,
            Kind2 = 2,
            Kind3 = 3,
            Kind4 = 4,
            Kind5 = 5,
            Kind6 = 4,
            Kind7 = 5,
        }

        internal enum ObjectCategory {
            Category0 = 0,
            Category1 = 1,
            Category2 = 2,
            Category3 = 3,
            Category4 = 4,
            Category5 = 5,
            Category6 = 6,
            Category7 = 7,
        }

        internal enum PropertyGroup {
            Group0 = 0,
            Group1 = 1,
            Group2 = 2,
            Group3 = 3,
            Group4 = 4,
            Group5 = 5,
            Group6 = 6,
            Group7 = 7,
            Group8 = 8,
            Group9 = 9,
            Group10 = 10,
            Group11 = 11,
            Group12 = 12,
            Group13 = 13,
            Group14 = 14,
            Group15 = 15,
            Group16 = 16,
            Group17 = 17,
            Group18 = 18,
            Group19 = 19,
            Group20 = 20,
        }

        public enum AlfErrorLevel {
            /// <summary>
            /// Members after Ok count up implicitly, so AsyncOperStarted is 21, while
            /// NotImplemented is pinned to Int32.MaxValue and stays apart from that sequence even
            /// if members are inserted before it.
            /// </summary>
            Ok = 0, NoLicenseAvailable, Debugger, Designer, LicenseDataInvalid, UpdateableTillMissing, UpdateableTillInvalid, AssemblyTooNew, InvalidLicenseCode, FloatingFailed, DateExpired, EvaluationExpired, NotActivated, NotActivatedToThisMachine, Deactivated, MonkeyBusiness, InvalidStatus, Revalidate, ArctionServerPingFailed, CustomerServerPingFailed, InternetServerPingFailed, AsyncOperStarted, NotImplemented = Int32.MaxValue,
        }
    }

    public class D3DImageCopy : D3DImage
    {
        public D3DImageCopy() : base()
        {
        }
        /// <summary>
        /// D3DImage.CopyBackBuffer is protected, so this public wrapper is how outside code obtains
        /// a BitmapSource copy of the back buffer.
        /// </summary>
        public BitmapSource GetBackBuffer()
        {
            return base.CopyBackBuffer();
        }
    }
    
    [Serializable]
    [Description("Data gap settings.")]
    public class DataBreakingOptions : ChartNode {
        /// <summary>
        /// Defaults to false, matching the initial value of m_bEnabled so the field and the
        /// property store agree before any change.
        /// </summary>
        public static readonly DependencyProperty EnabledProperty = DependencyProperty.Register(ryehn.relyo(4059), typeof(bool), typeof(DataBreakingOptions), new PropertyMetadata(false, new PropertyChangedCallback(OnEnabledChanged)));

        /// <summary>
        /// Defaults to NaN, matching m_dValue and m_bValueNaN, which start as NaN and true.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(ryehn.relyo(4003), typeof(double), typeof(DataBreakingOptions), new PropertyMetadata(double.NaN, new PropertyChangedCallback(OnValueChanged)));

        internal bool m_bEnabled;

        internal double m_dValue = double.NaN;

        /// <summary>
        /// Excluded from serialization; it is recomputed from the new value each time the Value
        /// callback runs.
        /// </summary>
        [NonSerialized]
        internal bool m_bValueNaN = true;

        internal static void OnEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            DataBreakingOptions a = (DataBreakingOptions)d;
            bool b = (bool)e.NewValue;
            // Returning early when the field already holds the value keeps ckvgs(0u) from running
            // without a real change.
            if (a.m_bEnabled == b) {
                return;
            }

            a.m_bEnabled = b;
            a.ckvgs(0u);
        }

        internal static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            DataBreakingOptions a = (DataBreakingOptions)d;
            double b = (double)e.NewValue;
            // Because NaN never equals itself under ==, a NaN new value always passes this check
            // and goes on to call ckvgs(0u).
            if (a.m_dValue == b) {
                return;
            }

            a.m_dValue = b;
            // Caching the NaN test lets other code check for an unset value without calling
            // double.IsNaN each time.
            a.m_bValueNaN = double.IsNaN(b);
            a.ckvgs(0u);
        }

        public DataBreakingOptions() {
        }

        public DataBreakingOptions(ChartNode owner)
            : base(owner) {
        }

        [Description("Data gap defining value. This is a dependency property.")]
        [DefaultValue(typeof(bool), "false")]
        public bool Enabled {
            // Returns the field set by OnEnabledChanged rather than calling GetValue, so the
            // getter follows the value only once that callback has run.
            get {
                return m_bEnabled;
            }

            set {
                SetValue(EnabledProperty, value);
            }
        }

        [Description("Data gap defining value. This is a dependency property.")]
        [DefaultValue(typeof(double), "NaN")]
        public double Value {
            get {
                // Unlike Enabled, this getter reads the dependency property store directly rather
                // than m_dValue.
                return (double)GetValue(ValueProperty);
            }

            set {
                SetValue(ValueProperty, value);
            }
        }

        public override string ToString() {
            // Returns an empty string instead of the type name, so any display that uses ToString
            // shows nothing for this node.
            return "";
        }
    }
}

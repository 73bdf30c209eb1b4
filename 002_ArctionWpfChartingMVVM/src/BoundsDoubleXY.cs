/*
 * Holds a rectangular range (X min to max, Y min to max) as a chart node. The four values are kept
 * both in internal fields and in WPF dependency properties. Constructors and SetValues write the
 * fields, then copy them into the properties with SetCurrentValue. Each change callback compares
 * the incoming value with its field and returns when they are equal, so that sync sends nothing.
 * Changes made through a property update the field and notify the chart through
 * NotifyPropertyChanged. SetValues instead sends one NotifyUpdate for all four values.
 */
using System;
using System.ComponentModel;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Controls;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using static Arction.Wpf.ChartingMVVM.LightningChart;

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// XY boundaries. X min...X max and Y min... Y max.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("XY boundaries. X min...X max and Y min... Y max.")]
    public class BoundsDoubleXY : ChartNode
    {
        /// <summary>
        /// These fields mirror the four properties. They stay in step as long as every write either
        /// goes through a callback or is followed by InitDependencyProperties.
        /// </summary>
        internal double m_dXMin, m_dXMax, m_dYMin, m_dYMax;

        /// <summary>
        /// Constructor
        /// </summary>
        public BoundsDoubleXY() : base() { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="xMin"></param>
        /// <param name="xMax"></param>
        /// <param name="yMin"></param>
        /// <param name="yMax"></param>
        public BoundsDoubleXY(IChartNode owner, double xMin, double xMax, double yMin, double yMax) : base(owner)
        {
            // Fields first, then the property sync. The callbacks see matching fields and stay
            // silent even though an owner is already attached.
            this.m_dXMin = xMin;
            this.m_dXMax = xMax;
            this.m_dYMin = yMin;
            this.m_dYMax = yMax;
            InitDependencyProperties();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="xMin"></param>
        /// <param name="xMax"></param>
        /// <param name="yMin"></param>
        /// <param name="yMax"></param>
        public BoundsDoubleXY(double xMin, double xMax, double yMin, double yMax)
        {
            // No owner is passed here, so the node has no parent or chart until SetOwner attaches
            // it. Property changes made before then find no chart and notify nothing.
            this.m_dXMin = xMin;
            this.m_dXMax = xMax;
            this.m_dYMin = yMin;
            this.m_dYMax = yMax;
            InitDependencyProperties();
        }

        /// <summary>
        /// Releases resources
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets X and Y minimum and maximum values.
        /// </summary>
        /// <param name="xMin"></param>
        /// <param name="xMax"></param>
        /// <param name="yMin"></param>
        /// <param name="yMax"></param>
        public void SetValues(double xMin, double xMax, double yMin, double yMax)
        {
            // Same parameter order as the constructors. Nothing keeps a minimum below its maximum;
            // the values are stored as given.
            this.m_dXMin = xMin;
            this.m_dXMax = xMax;
            this.m_dYMin = yMin;
            this.m_dYMax = yMax;

            // Example: SetValues(0, 10, -1, 1) stores all four fields.
            // SetCurrentValue(XMaxProperty, 10) then calls OnXMaxChanged, which finds m_dXMax
            // already 10 and returns. The only update sent is the NotifyUpdate below.
            InitDependencyProperties();

            // Goes straight up the parent chain with mode 0 and throws ObjectDisposedException if
            // this node is disposed. It does not pass through NotifyPropertyChanged's chart
            // checks.
            NotifyUpdate(this, this, 0, "");
        }

        /// <summary>
        /// ToString
        /// </summary>
        /// <returns>String value</returns>
        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Gets or sets X minimum value. This is a dependency property.
        /// </summary>
        [Description("Gets or sets X minimum value. This is a dependency property.")]
        [DefaultValue(typeof(double), "0")]
        public double XMin
        {
            get => (double)GetValue(XMinProperty);
            set => SetValue(XMinProperty, value);
        }
        /// <summary>
        /// Runs when XMin takes a new value. The equality test keeps InitDependencyProperties from
        /// notifying. Otherwise the field takes the value and the chart is told with update mode 0,
        /// provided a chart is found and neither it nor this node is being disposed.
        /// </summary>
        internal static void OnXMinChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BoundsDoubleXY bounds = (BoundsDoubleXY)d;
            double newValue = (double)e.NewValue;
            if (bounds.m_dXMin == newValue) return;
            bounds.m_dXMin = newValue;
            bounds.NotifyPropertyChanged(0);
        }

        /// <summary>
        /// The default of 0 matches the zero fields of a parameterless instance, so both start in
        /// agreement.
        /// </summary>
        public static readonly DependencyProperty XMinProperty =
            DependencyProperty.Register(ryehn.relyo(16447), typeof(double), typeof(BoundsDoubleXY), new PropertyMetadata((double)0, OnXMinChanged));

        /// <summary>
        /// Gets or sets X maximum value. This is a dependency property.
        /// </summary>
        [Description("Gets or sets X maximum value. This is a dependency property.")]
        [DefaultValue(typeof(double), "0")]
        public double XMax
        {
            get => (double)GetValue(XMaxProperty);
            set => SetValue(XMaxProperty, value);
        }
        /// <summary>
        /// Same pattern as OnXMinChanged, for the upper X bound.
        /// </summary>
        internal static void OnXMaxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BoundsDoubleXY bounds = (BoundsDoubleXY)d;
            double newValue = (double)e.NewValue;
            if (bounds.m_dXMax == newValue) return;
            bounds.m_dXMax = newValue;
            bounds.NotifyPropertyChanged(0);
        }

        public static readonly DependencyProperty XMaxProperty =
            DependencyProperty.Register(ryehn.relyo(16442), typeof(double), typeof(BoundsDoubleXY), new PropertyMetadata((double)0, OnXMaxChanged));

        /// <summary>
        /// Gets or sets Y minimum value. This is a dependency property.
        /// </summary>
        [Description("Gets or sets Y minimum value. This is a dependency property.")]
        [DefaultValue(typeof(double), "0")]
        public double YMin
        {
            get => (double)GetValue(YMinProperty);
            set => SetValue(YMinProperty, value);
        }
        /// <summary>
        /// Same pattern as OnXMinChanged, for the lower Y bound.
        /// </summary>
        internal static void OnYMinChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BoundsDoubleXY bounds = (BoundsDoubleXY)d;
            double newValue = (double)e.NewValue;
            if (bounds.m_dYMin == newValue) return;
            bounds.m_dYMin = newValue;
            bounds.NotifyPropertyChanged(0);
        }

        public static readonly DependencyProperty YMinProperty =
            DependencyProperty.Register(ryehn.relyo(16389), typeof(double), typeof(BoundsDoubleXY), new PropertyMetadata((double)0, OnYMinChanged));

        /// <summary>
        /// Gets or sets Y maximum value. This is a dependency property.
        /// </summary>
        [Description("Gets or sets Y maximum value. This is a dependency property.")]
        [DefaultValue(typeof(double), "0")]
        public double YMax
        {
            get => (double)GetValue(YMaxProperty);
            set => SetValue(YMaxProperty, value);
        }
        /// <summary>
        /// Same pattern as OnXMinChanged, for the upper Y bound.
        /// </summary>
        internal static void OnYMaxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BoundsDoubleXY bounds = (BoundsDoubleXY)d;
            double newValue = (double)e.NewValue;
            if (bounds.m_dYMax == newValue) return;
            bounds.m_dYMax = newValue;
            bounds.NotifyPropertyChanged(0);
        }

        public static readonly DependencyProperty YMaxProperty =
            DependencyProperty.Register(ryehn.relyo(16384), typeof(double), typeof(BoundsDoubleXY), new PropertyMetadata((double)0, OnYMaxChanged));

        #region Freezable Override Methods
        /// <summary>
        /// Create Instance Core Override
        /// </summary>
        /// <returns>object</returns>
        protected override Freezable CreateInstanceCore()
        {
            // This class adds no ClonePrivates, so the four fields of a clone are filled only by
            // the callbacks that run when the base clone copies property values into this blank
            // instance. At that moment the clone has no parent, so nothing is notified.
            return new BoundsDoubleXY();
        }

        //CloneCore is handled by Base class
        #endregion

        internal void InitDependencyProperties()
        {
            // SetCurrentValue keeps any binding on the property in place, whereas SetValue would
            // replace it with a local value. A call whose value differs from the current one still
            // runs the callback, which finds the field equal and returns.
            SetCurrentValue(XMinProperty, this.m_dXMin);
            SetCurrentValue(XMaxProperty, this.m_dXMax);
            SetCurrentValue(YMinProperty, this.m_dYMin);
            SetCurrentValue(YMaxProperty, this.m_dYMax);
        }
    }
}

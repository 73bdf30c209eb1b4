/*
 * Holds the automatic Y-fit settings of a chart as WPF dependency properties and drives periodic
 * fitting with a DispatcherTimer. Each property-changed callback copies the new value into an
 * internal field, which the rest of the code reads. Enabled starts or stops the timer, and
 * UpdateInterval sets its period. Each tick raises an update request through the node tree. The
 * timer is not serialized, so it is created in the constructors and rebuilt after deserialization
 * and when the object is cloned. Dispose stops the timer and detaches it.
 */
using Arction.Wpf.ChartingMVVM.TypeConverters;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Threading;

namespace Arction.Wpf.ChartingMVVM.Views.ViewXY
{
    /// <summary>
    /// Auto Y scale fit options class.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Auto Y scale fit options class.")]
    public class AutoYFit : ChartNode
    {
        #region Public properties (dependency properties)

        /// <summary>
        /// Dependency property for <see cref="Enabled" />.
        /// </summary>
        public static readonly DependencyProperty EnabledProperty =
            DependencyProperty.Register(nameof(Enabled),
                                        typeof(bool),
                                        typeof(AutoYFit),
                                        new PropertyMetadata(false, OnEnabledChanged));

        /// <summary>
        /// Dependency property for <see cref="TargetAllYAxes" />.
        /// </summary>
        public static readonly DependencyProperty TargetAllYAxesProperty =
            DependencyProperty.Register(nameof(TargetAllYAxes),
                                        typeof(bool),
                                        typeof(AutoYFit),
                                        new PropertyMetadata(true, OnTargetAllYAxesChanged));

        /// <summary>
        /// Dependency property for <see cref="MarginPercents" />.
        /// </summary>
        public static readonly DependencyProperty MarginPercentsProperty =
            ChartNode.CreateProperty<double, AutoYFit>(
                     nameof(MarginPercents),
                            5.0,
                            OnMarginPercentsChanged,
                            CoerceMarginPercents,
                            null);

        /// <summary>
        /// Dependency property for <see cref="UpdateInterval" />.
        /// </summary>
        public static readonly DependencyProperty UpdateIntervalProperty =
            DependencyProperty.Register(nameof(UpdateInterval),
                                        typeof(UInt32),
                                        typeof(AutoYFit),
                                        new PropertyMetadata((UInt32)100, OnUpdateIntervalChanged));

        /// <summary>
        /// Dependency property for <see cref="Thorough" />.
        /// </summary>
        public static readonly DependencyProperty ThoroughProperty =
            DependencyProperty.Register(nameof(Thorough),
                                        typeof(bool),
                                        typeof(AutoYFit),
                                        new PropertyMetadata(true, OnThoroughChanged));

        /// <summary>
        /// Gets or sets if automatic Y fitting is enabled. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if automatic Y fitting is enabled. This is a dependency property.")]
        [DefaultValue(false)]
        public bool Enabled
        {
            get { return (bool)GetValue(EnabledProperty); }
            // Setting a value equal to the current one does not reach OnEnabledChanged, because
            // WPF raises the callback only on an actual change.
            set { SetValue(EnabledProperty, value); }
        }
        /// <summary>
        /// Gets or sets if auto Y fit is done for all Y axes. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if auto Y fit is done for all Y axes. This is a dependency property.")]
        [DefaultValue(true)]
        public bool TargetAllYAxes
        {
            get { return (bool)GetValue(TargetAllYAxesProperty); }
            set { SetValue(TargetAllYAxesProperty, value); }
        }
        /// <summary>
        /// Gets or sets margin in percents of min...max range. This is a dependency property.
        /// </summary>
        [Description("Gets or sets margin in percents of min...max range. This is a dependency property.")]
        [DefaultValue(typeof(double), "5")]
        public double MarginPercents
        {
            get { return (double)GetValue(MarginPercentsProperty); }
            // The assigned value passes through CoerceMarginPercents first, so the stored value
            // always lies in 0 to 50.
            set { SetValue(MarginPercentsProperty, value); }
        }
        /// <summary>
        /// Gets or sets if auto Y scale update interval in milliseconds. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if auto Y scale update interval in milliseconds. This is a dependency property.")]
        [DefaultValue(typeof(UInt32), "100")]
        public UInt32 UpdateInterval
        {
            get { return (UInt32)GetValue(UpdateIntervalProperty); }
            // Milliseconds, converted into the timer's Interval; the default of 100 gives about
            // ten ticks per second while Enabled is true.
            set { SetValue(UpdateIntervalProperty, value); }
        }
        /// <summary>
        /// Gets or sets if all series point in visible X range are searched. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if all series point in visible X range are searched. This is a dependency property.")]
        [DefaultValue(true)]
        public bool Thorough
        {
            get { return (bool)GetValue(ThoroughProperty); }
            set { SetValue(ThoroughProperty, value); }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Constructor.
        /// </summary>
        public AutoYFit()
        {
            // Both constructors create the timer so that property callbacks that touch
            // m_updateTimer find it present.
            CreateUpdateTimer();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner"></param>
        [Description("Constructor.")]
        public AutoYFit(IChartNode owner)
            : base(owner)
        {
            CreateUpdateTimer();
        }

        private void CreateUpdateTimer()
        {
            // The null check means the Tick handler is attached only once, even if this method
            // runs again.
            if (m_updateTimer == null)
            {
                m_updateTimer = new DispatcherTimer();
                m_updateTimer.Tick += OnTimerTick;
            }
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Disposes unmanaged resources.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Only a managed dispose stops the timer and unsubscribes OnTimerTick, so the timer no
            // longer holds a reference back to this node.
            if (disposing)
            {
                if (m_updateTimer != null)
                {
                    m_updateTimer.Stop();
                    m_updateTimer.Tick -= OnTimerTick;
                }
            }
            // The enabled flag and the timer reference are cleared in both cases before the base
            // class disposes.
            m_bEnabled = false;
            m_updateTimer = null;

            base.Dispose(disposing);
        }

        private void OnTimerTick(object sender, EventArgs e)
        {
            // Each tick only forwards an update request with this node as both sender and source;
            // the fitting itself happens in whatever handles the request.
            RaiseUpdateRequest(this, this, 8u, "");
        }

        #endregion

        #region Deserialization

        /// <summary>
        /// The timer field is NonSerialized, so after deserialization it is null and must be
        /// rebuilt here from the serialized interval and enabled fields.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            m_updateTimer = new DispatcherTimer();
            m_updateTimer.Tick += OnTimerTick;
            // The interval is set before Start, so a restored timer runs at the saved rate from
            // its first tick.
            m_updateTimer.Interval = new TimeSpan(0, 0, 0, 0, (int)m_uiUpdateIntervalMs);
            if (m_bEnabled)
                m_updateTimer.Start();
        }

        #endregion

        /// <summary>
        /// Returns an empty string, so the object shows no text wherever its string form is used.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Mirror of Enabled, kept by OnEnabledChanged; its initial value matches the registered
        /// default of false.
        /// </summary>
        internal bool m_bEnabled;
        /// <summary>
        /// Excluded from serialization because a DispatcherTimer belongs to a live dispatcher;
        /// OnDeserialized and ClonePrivates recreate it.
        /// </summary>
        [NonSerialized]
        internal DispatcherTimer m_updateTimer;
        /// <summary>
        /// These mirror fields start at the same values as the registered defaults (true, 5, 100,
        /// true), so they agree with the properties before any change.
        /// </summary>
        internal bool m_bTargetAllYAxes = true;
        internal double m_dMarginPercent = 5;
        internal UInt32 m_uiUpdateIntervalMs = 100;
        internal bool m_bThorough = true;

        internal static void OnEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AutoYFit axisType = (AutoYFit)d;
            bool bEnabled = (bool)e.NewValue;
            // The comparison is made against the mirror field rather than the old property value,
            // so the timer is only started, stopped or reported when the stored state really
            // flips.
            if (axisType.m_bEnabled != bEnabled)
            {
                axisType.m_bEnabled = bEnabled;
                // The interval is reapplied from the mirror field before starting, so enabling
                // uses the most recent UpdateInterval.
                axisType.m_updateTimer.Interval = new TimeSpan(0, 0, 0, 0, (int)axisType.m_uiUpdateIntervalMs);
                if (axisType.m_bEnabled)
                    axisType.m_updateTimer.Start();
                else
                    axisType.m_updateTimer.Stop();
                // A chart property change is reported only on an enable or disable transition;
                // interval, margin and other settings only update their fields.
                axisType.ChartPropertyChanged(0u, null);
            }
        }
        /// <summary>
        /// Like OnThoroughChanged below, this only stores the value; the timer and the chart are
        /// not notified.
        /// </summary>
        internal static void OnTargetAllYAxesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) { ((AutoYFit)d).m_bTargetAllYAxes = (bool)e.NewValue; }
        internal static void OnMarginPercentsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AutoYFit element = (AutoYFit)d;
            double percents = (double)e.NewValue;
            element.m_dMarginPercent = percents;
        }
        internal static void OnUpdateIntervalChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AutoYFit axisTick = (AutoYFit)d;
            axisTick.m_uiUpdateIntervalMs = (UInt32)e.NewValue;
            // A running timer takes the new interval at once, so its rate changes without a
            // restart.
            axisTick.m_updateTimer.Interval = new TimeSpan(0, 0, 0, 0, (int)axisTick.m_uiUpdateIntervalMs);
        }
        internal static void OnThoroughChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) { ((AutoYFit)d).m_bThorough = (bool)e.NewValue; }
        internal static object CoerceMarginPercents(DependencyObject sender, object value)
        {
            double f = (double)value;
            // Clamps to 0..50: -3 becomes 0, 75 becomes 50, and 12.5 is kept as is.
            if (f < 0)
                f = 0;
            else if (f > 50)
                    f = 50;
            return f;
        }

        #region Cloning

        protected override Freezable CreateInstanceCore()
        {
            // Freezable cloning needs a fresh instance; the parameterless constructor gives it a
            // timer, which ClonePrivates then replaces.
            return new AutoYFit();
        }

        protected override void ClonePrivates(Freezable sourceFreezable)
        {
            base.ClonePrivates(sourceFreezable);

            AutoYFit source = sourceFreezable as AutoYFit;
            // Each clone gets its own timer bound to its own OnTimerTick, so ticks on the copy
            // raise requests from the copy rather than the source.
            m_updateTimer = new DispatcherTimer();
            m_updateTimer.Interval = source.m_updateTimer.Interval;
            m_updateTimer.Tick += OnTimerTick;
            // Copying IsEnabled last, after the handler is attached, means a clone of a running
            // source starts ticking with the same interval at once.
            m_updateTimer.IsEnabled = source.m_updateTimer.IsEnabled;

        }

        #endregion
    }
}

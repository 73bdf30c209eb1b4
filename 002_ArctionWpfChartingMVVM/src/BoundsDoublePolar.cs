/*
 * Holds a polar range (angle min to max, radius min to max) as a chart node. Each value is kept
 * both in an internal field and in a WPF dependency property. Each angle is stored twice: once as
 * the degree value given by callers, once as the radian conversion, which the angle callbacks
 * recompute. Constructors and SetValues write the fields first, then copy them into the properties
 * with SetCurrentValue. The change callbacks then find the fields already equal and return early.
 * A value set through a property reaches its callback with a different value, updates the fields
 * and notifies the chart.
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
    /// Polar boundaries. Angle min...angle max and radius min... radius max.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Polar boundaries. Angle min...angle max and radius min... radius max.")]
    public class BoundsDoublePolar : ChartNode
    {
        /// <summary>
        /// Each angle has a degree field (UI) and its radian conversion. The constructors,
        /// SetValues and the angle callbacks always write both, so code reading the radian fields
        /// sees the same angle that AngleMin and AngleMax report.
        /// </summary>
        internal double m_dAngleMinUI, m_dAngleMin, m_dAngleMaxUI, m_dAngleMax;
        /// <summary>
        /// Radii need no conversion, so one field each mirrors RadiusMin and RadiusMax.
        /// </summary>
        internal double m_dRadiusMin, m_dRadiusMax;

        #region Constructors and Destructors

        /// <summary>
        /// Constructor
        /// </summary>
        public BoundsDoublePolar() : base() { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="angleMin"></param>
        /// <param name="angleMax"></param>
        /// <param name="radiusMin"></param>
        /// <param name="radiusMax"></param>
        public BoundsDoublePolar(IChartNode owner, double angleMin, double angleMax, double radiusMin, double radiusMax) : base(owner)
        {
            // The fields are filled before InitDependencyProperties. The property sync then finds
            // every field already matching its new value, so the callbacks send nothing even
            // though an owner is attached.
            this.m_dAngleMin = MathRoutines.DegreesAsRadians(angleMin);
            this.m_dAngleMinUI = angleMin;
            this.m_dAngleMaxUI = angleMax;
            this.m_dAngleMax = MathRoutines.DegreesAsRadians(angleMax);
            this.m_dRadiusMin = radiusMin;
            this.m_dRadiusMax = radiusMax;
            // Copies the field values into the dependency properties. Without this, the properties
            // would keep reporting their default 0 while the fields hold the given bounds.
            InitDependencyProperties();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="angleMin"></param>
        /// <param name="angleMax"></param>
        /// <param name="radiusMin"></param>
        /// <param name="radiusMax"></param>
        public BoundsDoublePolar(double angleMin, double angleMax, double radiusMin, double radiusMax)
        {
            // No owner is passed here, so the node has no parent or chart until SetOwner attaches
            // it. Property changes made before then find no chart in NotifyPropertyChanged and
            // notify nothing.
            this.m_dAngleMin = MathRoutines.DegreesAsRadians(angleMin);
            this.m_dAngleMax = MathRoutines.DegreesAsRadians(angleMax);

            this.m_dAngleMinUI = angleMin;
            this.m_dAngleMaxUI = angleMax;
            this.m_dRadiusMin = radiusMin;
            this.m_dRadiusMax = radiusMax;
            InitDependencyProperties();
        }

        /// <summary>
        /// Releases resources
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #endregion 

        /// <summary>
        /// Sets bounds
        /// </summary>
        /// <param name="aMin"></param>
        /// <param name="rMin"></param>
        /// <param name="aMax"></param>
        /// <param name="rMax"></param>
        public void SetValues(double aMin, double rMin, double aMax, double rMax)
        {
            // The parameter order is angle min, radius min, angle max, radius max. This differs
            // from the constructors, which take angleMin, angleMax, radiusMin, radiusMax, so
            // callers must match it.
            this.m_dAngleMinUI = aMin;
            this.m_dAngleMaxUI = aMax;
            this.m_dAngleMin = MathRoutines.DegreesAsRadians(aMin);
            this.m_dRadiusMin = rMin;
            this.m_dAngleMax = MathRoutines.DegreesAsRadians(aMax);
            this.m_dRadiusMax = rMax;

            // Example: SetValues(0, 1, 180, 5) stores 180 in m_dAngleMaxUI.
            // SetCurrentValue(AngleMaxProperty, 180) then reaches OnAngleMaxChanged, which finds
            // 180 equal to the field and returns. The one NotifyUpdate below is therefore the only
            // update sent for all four values.
            InitDependencyProperties();

            // Goes straight up the parent chain with update mode 0 and throws
            // ObjectDisposedException if this node is disposed. It skips NotifyPropertyChanged, so
            // it needs no chart and does not call cslxh.
            NotifyUpdate(this, this, 0, "");
        }

        #region String Coder
        /// <summary>
        /// ToString
        /// </summary>
        /// <returns>String value</returns>
        public override string ToString()
        {
            return "";
        }
        #endregion

        /// <summary>
        /// Gets or sets angle minimum value. This is a dependency property.
        /// </summary>
        [Description("Gets or sets angle minimum value. This is a dependency property.")]
        [DefaultValue(typeof(double), "0")]
        public double AngleMin
        {
            get => (double)GetValue(AngleMinProperty);
            set => SetValue(AngleMinProperty, value);
        }
        /// <summary>
        /// Runs after AngleMin takes a new value. Unless the degree field already holds it, the
        /// callback stores the degrees, recomputes the radian field and notifies with update mode
        /// 0.
        /// </summary>
        internal static void OnAngleMinChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BoundsDoublePolar bounds = (BoundsDoublePolar)d;
            double newValue = (double)e.NewValue;
            // This equality test is what keeps InitDependencyProperties from sending one
            // notification per property.
            if (bounds.m_dAngleMinUI == newValue) return;
            bounds.m_dAngleMinUI = newValue;
            bounds.m_dAngleMin = MathRoutines.DegreesAsRadians(bounds.m_dAngleMinUI);
            bounds.NotifyPropertyChanged(0);
        }

        /// <summary>
        /// The default of 0 matches the zero fields of an instance built by the parameterless
        /// constructor, so fields and properties start out equal.
        /// </summary>
        public static readonly DependencyProperty AngleMinProperty =
            DependencyProperty.Register(ryehn.relyo(16469), typeof(double), typeof(BoundsDoublePolar), new PropertyMetadata((double)0, OnAngleMinChanged));

        /// <summary>
        /// Gets or sets angle maximum value. This is a dependency property.
        /// </summary>
        [Description("Gets or sets angle maximum value. This is a dependency property.")]
        [DefaultValue(typeof(double), "0")]
        public double AngleMax
        {
            get => (double)GetValue(AngleMaxProperty);
            set => SetValue(AngleMaxProperty, value);
        }
        /// <summary>
        /// Same pattern as OnAngleMinChanged, for the upper angle. Nothing keeps AngleMax above
        /// AngleMin, so a reversed range is stored as given.
        /// </summary>
        internal static void OnAngleMaxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BoundsDoublePolar bounds = (BoundsDoublePolar)d;
            double newValue = (double)e.NewValue;
            if (bounds.m_dAngleMaxUI == newValue) return;
            bounds.m_dAngleMaxUI = newValue;
            bounds.m_dAngleMax = MathRoutines.DegreesAsRadians(bounds.m_dAngleMaxUI);
            bounds.NotifyPropertyChanged(0);
        }

        public static readonly DependencyProperty AngleMaxProperty =
            DependencyProperty.Register(ryehn.relyo(16476), typeof(double), typeof(BoundsDoublePolar), new PropertyMetadata((double)0, OnAngleMaxChanged));

        /// <summary>
        /// Gets or sets radius minimum value. This is a dependency property.
        /// </summary>
        [Description("Gets or sets radius minimum value. This is a dependency property.")]
        [DefaultValue(typeof(double), "0")]
        public double RadiusMin
        {
            get => (double)GetValue(RadiusMinProperty);
            set => SetValue(RadiusMinProperty, value);
        }
        /// <summary>
        /// A radius has no converted form, so only its single field is compared and updated before
        /// notifying.
        /// </summary>
        internal static void OnRadiusMinChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BoundsDoublePolar bounds = (BoundsDoublePolar)d;
            double newValue = (double)e.NewValue;
            if (bounds.m_dRadiusMin == newValue) return;
            bounds.m_dRadiusMin = newValue;
            bounds.NotifyPropertyChanged(0);
        }

        public static readonly DependencyProperty RadiusMinProperty =
            DependencyProperty.Register(ryehn.relyo(16419), typeof(double), typeof(BoundsDoublePolar), new PropertyMetadata((double)0, OnRadiusMinChanged));

        /// <summary>
        /// Gets or sets radius maximum value. This is a dependency property.
        /// </summary>
        [Description("Gets or sets radius maximum value. This is a dependency property.")]
        [DefaultValue(typeof(double), "0")]
        public double RadiusMax
        {
            get => (double)GetValue(RadiusMaxProperty);
            set => SetValue(RadiusMaxProperty, value);
        }
        /// <summary>
        /// Same pattern as OnRadiusMinChanged, for the outer radius. No ordering against RadiusMin
        /// is enforced.
        /// </summary>
        internal static void OnRadiusMaxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BoundsDoublePolar bounds = (BoundsDoublePolar)d;
            double newValue = (double)e.NewValue;
            if (bounds.m_dRadiusMax == newValue) return;
            bounds.m_dRadiusMax = newValue;
            bounds.NotifyPropertyChanged(0);
        }

        public static readonly DependencyProperty RadiusMaxProperty =
            DependencyProperty.Register(ryehn.relyo(16425), typeof(double), typeof(BoundsDoublePolar), new PropertyMetadata((double)0, OnRadiusMaxChanged));

        #region Freezable Override Methods
        /// <summary>
        /// Create Instance Core Override
        /// </summary>
        /// <returns>object</returns>
        protected override Freezable CreateInstanceCore()
        {
            // Gives Freezable cloning a blank instance whose fields are all 0, matching the
            // property defaults.
            return new BoundsDoublePolar();
        }

        //CloneCore is handled by Base class

        /// <summary>
        /// Clone Privates Override
        /// </summary>
        protected override void ClonePrivates(Freezable sourceFreezable)
        {
            //Don't forget to call base class clone!
            base.ClonePrivates(sourceFreezable);

            // The source is taken to be a BoundsDoublePolar. Only the radian fields are copied
            // here. The degree and radius fields are filled when the base clone copies property
            // values and the change callbacks run on the clone. The clone has no parent at that
            // point, so those callbacks notify nothing.
            BoundsDoublePolar sourceAs = sourceFreezable as BoundsDoublePolar;
            this.m_dAngleMax = sourceAs.m_dAngleMax;
            this.m_dAngleMin = sourceAs.m_dAngleMin;
        }
        #endregion

        /// <summary>
        /// Uses SetCurrentValue rather than SetValue, so a binding or other value source on each
        /// property stays in place. Each call whose value differs from the current one runs that
        /// property's callback, which returns early because the field already matches.
        /// </summary>
        private void InitDependencyProperties()
        {
            SetCurrentValue(AngleMinProperty, this.m_dAngleMinUI);
            SetCurrentValue(AngleMaxProperty, this.m_dAngleMaxUI);
            SetCurrentValue(RadiusMinProperty, this.m_dRadiusMin);
            SetCurrentValue(RadiusMaxProperty, this.m_dRadiusMax);
        }
    }
}

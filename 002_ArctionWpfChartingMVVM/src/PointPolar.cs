/*
 * A polar point whose amplitude lives in the inherited m_X and whose angle is held twice, in
 * degrees in m_dAngleUI and in radians in m_Y. AngleDegrees and AngleRadians each set both forms
 * and then push the degree value to AngleProperty with SetCurrentValue. Because the fields are
 * already set, the change callback finds no difference and does not call ckvgs. Values set through
 * the public properties reach the callbacks, which update the fields, keep the radians in step and
 * call ckvgs.
 */
namespace Arction.Wpf.ChartingMVVM
{
    using System;

    using System.ComponentModel;
    using System.Diagnostics;

    using System.Windows;
    using Arction.RenderingDefinitions;
    using Arction.RenderingEngine;

    [Serializable]
    [TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
    [Description("Polar point.")]
    public class PointPolar : PointRound, IPointPolar, IPointRound
    {
        /// <summary>
        /// Degrees. Example: 90 here goes with an m_Y of about 1.5708.
        /// </summary>
        internal double m_dAngleUI = 0.0;

        public PointPolar() : this(0, 0) { }

        public PointPolar(IChartNode owner= null) : this(0, 0, owner) { }

        /// <summary>
        /// The base receives the amplitude and the angle in radians; AngleDegrees then stores the
        /// degrees and pushes them to the Angle property.
        /// </summary>
        public PointPolar(double angle, double amplitude, IChartNode owner = null) :
            base(amplitude, MathRoutines.DegreesAsRadians(angle), owner)
        {
            this.AngleDegrees = angle;
        }

        protected override void Dispose(bool disposing)
        {
            // Dispose sets only the degree angle to NaN and leaves m_Y as it was.
            this.m_dAngleUI = Double.NaN;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Gets or sets angle value. This is a dependency property.
        /// </summary>
        [Description("Gets or sets angle value. This is a dependency property.")]
        [DefaultValue(typeof(double), "0")]
        public double Angle
        {
            // Reads the field rather than GetValue; the callback and the angle setters keep the
            // two equal.
            get { return this.m_dAngleUI; }
            set
            {
                SetValue(AngleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets amplitude value. This is a dependency property.
        /// </summary>
        [Description("Gets or sets amplitude value. This is a dependency property.")]
        [DefaultValue(typeof(double), "0")]
        public double Amplitude
        {
            get { return (double)GetValue(AmplitudeProperty); }
            set { SetValue(AmplitudeProperty, value); }
        }

        /// <summary>
        /// The angle is in degrees and the amplitude goes straight into m_X. uklcu then pushes both
        /// fields to the properties, and yspxn(this, this, 0, "") is called last.
        /// </summary>
        public override void SetValues(double angleUi, double amplitude)
        {
            this.AngleDegrees = angleUi;
            this.m_X = amplitude;

            this.uklcu();

            this.yspxn(this, this, 0, "");
        }

        // Sets Angle property.
        internal static void OnAngleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PointPolar thisPointPolar = (PointPolar)d;
            var newValue = (double)e.NewValue;

            // Equal values return early; NaN never equals itself, so NaN always passes through.
            if (thisPointPolar.m_dAngleUI == newValue)
                return;

            thisPointPolar.m_dAngleUI = newValue;
            // Example: 180 degrees gives an m_Y of about 3.1416.
            thisPointPolar.m_Y = MathRoutines.DegreesAsRadians(thisPointPolar.m_dAngleUI);

            thisPointPolar.ckvgs();
        }

        // Sets Amplitude property.
        internal static void OnAmplitudeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PointPolar thisPointPolar = (PointPolar)d;
            var newValue = (double)e.NewValue;

            // Amplitude has no separate field and is kept directly in m_X.
            if (thisPointPolar.m_X == newValue)
                return;

            thisPointPolar.m_X = newValue;

            thisPointPolar.ckvgs();
        }

        internal override void uklcu()
        {
            // Callbacks triggered here find the fields already equal and return without calling
            // ckvgs.
            this.SetCurrentValue(AngleProperty, m_dAngleUI);
            this.SetCurrentValue(AmplitudeProperty, m_X);
        }


        public override String ToString()
        {
            // Writes degrees first, then amplitude; double.ToString uses the current culture.
            return m_dAngleUI.ToString() + ryehn.relyo(5668) + m_X.ToString();
        }

        public String ToString(string format)
        {
            return m_dAngleUI.ToString(format) + ryehn.relyo(5666) + m_X.ToString(format);
        }


        /// <summary>
        /// Polar amplitude, stored in X.
        /// </summary>
        internal double AmplitudeValue
        {
            [DebuggerStepThrough()]
            get { return m_X; }
            [DebuggerStepThrough()]
            set { m_X = value; }
        }

        /// <summary>
        /// Polar angle in degrees.
        /// </summary>
        internal double AngleDegrees
        {
            [DebuggerStepThrough()]
            get { return m_dAngleUI; }
            [DebuggerStepThrough()]
            set
            {
                m_dAngleUI = value;
                this.m_Y = MathRoutines.DegreesAsRadians(value);
                // The fields are written before SetCurrentValue so that the callback sees no
                // change.
                SetCurrentValue(AngleProperty, m_dAngleUI);
            }
        }

        /// <summary>
        /// Polar angle in radians, stored in Y.
        /// </summary>
        internal double AngleRadians
        {
            get { return m_Y; }
            set
            {
                m_Y = value;
                // Example: π/4 radians gives 45 degrees.
                this.m_dAngleUI = MathRoutines.RadiansAsDegrees(value);
                SetCurrentValue(AngleProperty, m_dAngleUI);
            }
        }

        public static readonly DependencyProperty AngleProperty = DependencyProperty.Register(ryehn.relyo(5664), typeof(double), typeof(PointPolar), new PropertyMetadata(0.0, new PropertyChangedCallback(OnAngleChanged)));
        public static readonly DependencyProperty AmplitudeProperty = DependencyProperty.Register(ryehn.relyo(5674), typeof(double), typeof(PointPolar), new PropertyMetadata(0.0, new PropertyChangedCallback(OnAmplitudeChanged)));

        protected override Freezable CreateInstanceCore()
        {
            return new Arction.Wpf.ChartingMVVM.PointPolar();
        }
    }
}

/*
 * Stores a polar range, with angles from AngleMin to AngleMax and radii from RadiusMin to
 * RadiusMax. Each angle is kept twice: the value the user set, and the value returned by
 * MathRoutines.DegreesAsRadians. Every constructor, SetValues and angle setter in this class
 * writes both copies together, so they stay matched. Setters and SetValues raise NotifyChanged;
 * constructors do not.
 */
using System;
using System.ComponentModel;
using Arction.WinForms.Charting.TypeConverters;

namespace Arction.WinForms.Charting
{
    [Serializable]
    [TypeConverterAttribute(typeof(Arction.WinForms.Charting.TypeConverters.GeneralTypeConverter))]
    [Description("Polar boundaries. Angle min...angle max and radius min... radius max.")]
    public class BoundsDoublePolar : ChartNode
    {
        internal double m_dAngleMinUI; //"UI-value" in 360-degree format 
        internal double m_dAngleMin; //"Pure"-value in radians; 
        internal double m_dAngleMaxUI; //"UI-value" in 360-degree format 
        internal double m_dAngleMax; //"Pure"-value in radians 
        internal double m_dRadiusMin;
        internal double m_dRadiusMax;

        /// <summary>
        /// All bounds stay at 0 and no owner is set, so later changes notify no parent.
        /// </summary>
        public BoundsDoublePolar()
        {

        }

        /// <summary>
        /// Arguments come in the order angleMin, angleMax, radiusMin, radiusMax. A minimum is not
        /// required to lie below its maximum.
        /// </summary>
        public BoundsDoublePolar(IChartNode owner, double angleMin, double angleMax, double radiusMin, double radiusMax)
            : base(owner)
        {
            m_dAngleMin = MathRoutines.DegreesAsRadians(angleMin);
            m_dAngleMinUI = angleMin;
            m_dAngleMaxUI = angleMax;
            m_dAngleMax = MathRoutines.DegreesAsRadians(angleMax);
            m_dRadiusMin = radiusMin;
            m_dRadiusMax = radiusMax;
        }

        /// <summary>
        /// Sets the same values as the owner overload, but leaves the node with no parent or chart.
        /// </summary>
        public BoundsDoublePolar(double angleMin, double angleMax, double radiusMin, double radiusMax)
        {
            m_dAngleMin = MathRoutines.DegreesAsRadians(angleMin);
            m_dAngleMax = MathRoutines.DegreesAsRadians(angleMax);
            m_dAngleMinUI = angleMin;
            m_dAngleMaxUI = angleMax;
            m_dRadiusMin = radiusMin;
            m_dRadiusMax = radiusMax;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// The argument order differs from the constructors: angle minimum and radius minimum come
        /// first, then angle maximum and radius maximum. For example, SetValues(0, 1, 90, 5) sets
        /// angles 0..90 and radii 1..5. All four values change before a single NotifyChanged.
        /// </summary>
        public void SetValues(double aMin, double rMin, double aMax, double rMax)
        {
            m_dAngleMinUI = aMin;
            m_dAngleMaxUI = aMax;
            m_dAngleMin = MathRoutines.DegreesAsRadians(aMin);
            m_dRadiusMin = rMin;
            m_dAngleMax = MathRoutines.DegreesAsRadians(aMax);
            m_dRadiusMax = rMax;
            this.NotifyChanged(this, this, 0u, "");
        }

        public override string ToString()
        {
            return "";
        }

        [Description("Angle minimum value")]
        [DefaultValue(typeof(double), "0")]
        public double AngleMin
        {
            get
            {
                return m_dAngleMinUI;
            }
            set
            {
                // For example, setting 90 keeps 90 for the getter and stores DegreesAsRadians(90)
                // as the pure value.
                m_dAngleMinUI = value;
                m_dAngleMin = MathRoutines.DegreesAsRadians(value);
                this.NotifyChanged(this, this, 0u, "");
            }
        }

        [Description("Angle maximum value")]
        [DefaultValue(typeof(double), "0")]
        public double AngleMax
        {
            get
            {
                return m_dAngleMaxUI;
            }
            set
            {
                m_dAngleMaxUI = value;
                m_dAngleMax = MathRoutines.DegreesAsRadians(value);
                this.NotifyChanged(this, this, 0u, "");
            }
        }

        [Description("Radius minimum value")]
        [DefaultValue(typeof(double), "0")]
        public double RadiusMin
        {
            get
            {
                return m_dRadiusMin;
            }
            set
            {
                m_dRadiusMin = value;
                this.NotifyChanged(this, this, 0u, "");
            }
        }

        [Description("Radius maximum value")]
        [DefaultValue(typeof(double), "0")]
        public double RadiusMax
        {
            get
            {
                return m_dRadiusMax;
            }
            set
            {
                m_dRadiusMax = value;
                this.NotifyChanged(this, this, 0u, "");
            }
        }
    }
}

/*
 * Stores a rectangular XY range as four plain doubles, with no unit conversion and no check that a
 * minimum lies below its maximum. Constructors set the values without notifying. Each property
 * setter and SetValues raise NotifyChanged to the parent.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using Arction.WinForms.Charting.TypeConverters;

namespace Arction.WinForms.Charting
{
    [Serializable]
    [TypeConverterAttribute(typeof(Arction.WinForms.Charting.TypeConverters.GeneralTypeConverter))]
    [Description("XY boundaries. X min...X max and Y min... Y max.")]
    public class BoundsDoubleXY : ChartNode
    {
        internal double m_dXMin;
        internal double m_dXMax;
        internal double m_dYMin;
        internal double m_dYMax;

        /// <summary>
        /// All bounds start at 0 and no owner is set.
        /// </summary>
        public BoundsDoubleXY()
        {

        }

        public BoundsDoubleXY(IChartNode owner, double xMin, double xMax, double yMin, double yMax)
            : base(owner)
        {
            m_dXMin = xMin;
            m_dXMax = xMax;
            m_dYMin = yMin;
            m_dYMax = yMax;
        }

        /// <summary>
        /// Sets the same values as the owner overload, without a parent or chart.
        /// </summary>
        public BoundsDoubleXY(double xMin, double xMax, double yMin, double yMax)
        {
            m_dXMin = xMin;
            m_dXMax = xMax;
            m_dYMin = yMin;
            m_dYMax = yMax;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Four separate property sets raise four notifications. This method updates all bounds and
        /// notifies once, so observers never see a half-updated range such as a new XMin paired
        /// with the old XMax.
        /// </summary>
        public void SetValues(double xMin, double xMax, double yMin, double yMax)
        {
            m_dXMin = xMin;
            m_dXMax = xMax;
            m_dYMin = yMin;
            m_dYMax = yMax;
            this.NotifyChanged(this, this, 0u, "");
        }

        public override string ToString()
        {
            return "";
        }

        [Description("X minimum value")]
        [DefaultValue(typeof(double), "0")]
        public double XMin
        {
            get
            {
                return m_dXMin;
            }
            set
            {
                m_dXMin = value;
                this.NotifyChanged(this, this, 0u, "");
            }
        }

        [Description("X maximum value")]
        [DefaultValue(typeof(double), "0")]
        public double XMax
        {
            get
            {
                return m_dXMax;
            }
            set
            {
                m_dXMax = value;
                this.NotifyChanged(this, this, 0u, "");
            }
        }

        [Description("Y minimum value")]
        [DefaultValue(typeof(double), "0")]
        public double YMin
        {
            get
            {
                return m_dYMin;
            }
            set
            {
                m_dYMin = value;
                this.NotifyChanged(this, this, 0u, "");
            }
        }

        [Description("Y maximum value")]
        [DefaultValue(typeof(double), "0")]
        public double YMax
        {
            get
            {
                return m_dYMax;
            }
            set
            {
                m_dYMax = value;
                this.NotifyChanged(this, this, 0u, "");
            }
        }
    }
}

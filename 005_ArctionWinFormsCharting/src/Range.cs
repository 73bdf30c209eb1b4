/*
 * Provides a generic min/max node, Range<T>, and three closed forms for ints, PointRGB colors and
 * double XYZ points. When a bound is a ChartNode, the range treats it as an owned child: the Min
 * and Max setters and SetOwner make the range its owner, and Dispose disposes any bound that
 * implements IDisposable. Value-type bounds such as int fail both checks and are only stored.
 */
using Arction.WinForms.Charting.TypeConverters;
using System;
using System.ComponentModel;

namespace Arction.WinForms.Charting
{
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    public class RangeInt : Range<int>
    {
        public RangeInt() { }

        public RangeInt(IChartNode owner, int min, int max)
            : base(owner, min, max) { }

        public RangeInt(int min, int max)
            : base(null, min, max) { }
    }

    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    public class RangeRGB : Range<PointRGB>
    {
        public RangeRGB() { }
        public RangeRGB(IChartNode owner, PointRGB min, PointRGB max)
            : base(owner, min, max) { }

        public RangeRGB(PointRGB min, PointRGB max)
            : base(null, min, max) { }
    }

    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    public class RangeXYZ : Range<PointDoubleXYZ>
    {
        public RangeXYZ() { }
        public RangeXYZ(IChartNode owner, PointDoubleXYZ min, PointDoubleXYZ max)
            : base(owner, min, max) { }

        public RangeXYZ(PointDoubleXYZ min, PointDoubleXYZ max)
            : base(null, min, max) { }
    }
    
    /// <summary>
    /// Chart range for any type.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Generic Range.")]
    public class Range<T> : ChartNode
    {
        internal T m_min;
        internal T m_max;

        /// <summary>
        /// Constructor
        /// </summary>
        public Range()
            : base(null) { }

        /// <summary>
        /// Stores the bounds without calling SetOwner on them. ChartNode bounds are attached to the
        /// range only by the Min and Max setters or by a later SetOwner call.
        /// </summary>
        public Range(IChartNode owner, T min, T max)
            : base(owner)
        {
            m_min = min;
            m_max = max;
        }

        public Range(T min, T max)
            : base(null)
        {
            m_min = min;
            m_max = max;
        }


        /// <summary>
        /// Set values in one call.
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        public void SetValues(T min, T max)
        {
            // Stores both bounds and notifies once. There is no ordering check, so min may be
            // greater than max.
            m_min = min;
            m_max = max;
            NotifyToParent(this, this, 0u, "");
        }

        /// <summary>
        /// Sets this range's owner, then makes the range the owner of each ChartNode bound. The
        /// result is true if any of the three calls reported an update, and |= keeps every call
        /// running instead of stopping at the first true.
        /// </summary>
        internal override bool SetOwner(IChartNodeInt owner)
        {
            bool bUpdatedLocal = base.SetOwner(owner);

            if (m_max is ChartNode)
            {
                // T has no ChartNode constraint, so the value is converted through object before
                // the cast.
                bUpdatedLocal |= (((ChartNode)(object)m_max)).SetOwner(this);
            }

            if (m_min is ChartNode)
            {
                bUpdatedLocal |= (((ChartNode)(object)m_min)).SetOwner(this);
            }

            return bUpdatedLocal;
        }


        protected override void Dispose(bool disposing)
        {
            // Disposes min before max, then resets both to default(T) so the range no longer
            // refers to them. When disposing is false, only the base runs.
            if (disposing)
            {
                IDisposable disposableMax = m_max as IDisposable;
                IDisposable disposableMin = m_min as IDisposable;

                if (disposableMin != null) { disposableMin.Dispose(); }
                if (disposableMax != null) { disposableMax.Dispose(); }

                m_max = default(T);
                m_min = default(T);
            }

            base.Dispose(disposing);
        }


        public override string ToString()
        {
            return "";
        }



        [Description("Min value")]
        [DefaultValue(typeof(object), "0")]
        public T Min
        {
            get { return m_min; }
            set
            {
                m_min = value;
                // The owner is set before NotifyToParent, so the new bound is already attached
                // when the change is reported.
                if (m_min is ChartNode)
                {
                    (((ChartNode)(object)m_min)).SetOwner(this);
                }
                NotifyToParent(this, this, 0u, "");
            }
        }

        [Description("Max value")]
        [DefaultValue(typeof(object), "0")]
        public T Max
        {
            get { return m_max; }
            set
            {
                m_max = value;
                if (m_max is ChartNode)
                {
                    (((ChartNode)(object)m_max)).SetOwner(this);
                }
                NotifyToParent(this, this, 0u, "");
            }
        }
    }

}

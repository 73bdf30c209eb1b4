/*
 * Holds the settings for sampling rate management: an enable flag, a manual rate, a target frame
 * rate, an inertness value and an allowed range of rates. Each public setter stores its value and
 * then calls NotifyToParent. The range is a child RangeInt whose owner is set to this node by
 * SetOwner and by the SamplingRateRange setter, and it is disposed together with this node.
 */
using System;
using System.ComponentModel;

namespace Arction.WinForms.Charting
{
    /// <summary>
    /// Chart options for sampling rate management.
    /// </summary>
    [Serializable, TypeConverter(typeof(Arction.WinForms.Charting.TypeConverters.GeneralTypeConverter)), Description("Sampling Rate Manager Options.")]
    public class SamplingRateOptions : ChartNode
    {
        internal bool m_enabled;
        internal int m_manualSamplingRate;
        internal int m_inerthness;
        internal int m_targetFPS;
        internal RangeInt m_samplingRateRange;

        public SamplingRateOptions(IChartNode owner) : base(owner)
        {
            Init();
        }

        public SamplingRateOptions() : base(null)
        {
            Init();
        }

        /// <summary>
        /// Shared by both constructors. It sets enabled to true, the manual rate to 256, the target
        /// to 25 FPS, the range to 128 to 512 and the inertness to 200. The DefaultValue attributes
        /// on ManualSamplingRate, TargetFPS, SamplingRateRange and Inerthness state the same
        /// numbers.
        /// </summary>
        void Init()
        {
            m_enabled = true;
            m_manualSamplingRate = 256;
            m_targetFPS = 25;
            // Created with a null owner and attached to this node when SetOwner runs.
            m_samplingRateRange = new RangeInt(128, 512);
            m_inerthness = 200;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && m_samplingRateRange != null)
            {
                m_samplingRateRange.Dispose();
            }
            // The field is cleared whether or not disposing is true, so SetOwner and the getter
            // see null from then on.
            m_samplingRateRange = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Makes this node the owner of the range after setting its own owner, and skips a null
        /// range. The result is true if either call reported an update.
        /// </summary>
        internal override bool SetOwner(IChartNodeInt owner)
        {
            bool ret = base.SetOwner(owner);

            if (m_samplingRateRange != null)
            {
                ret |= m_samplingRateRange.SetOwner(this);
            }

            return ret;
        }
        public override string ToString()
        {
            return "";
        }

        [Description("Enable sampling rate")]
        [DefaultValue(typeof(bool), "0")]
        public bool Enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; NotifyToParent(this, this, 0u, ""); }
        }

        [Description("Enable sampling rate")]
        [DefaultValue(typeof(int), "256")]
        public int ManualSamplingRate
        {
            get { return m_manualSamplingRate; }
            set { m_manualSamplingRate = value; NotifyToParent(this, this, 0u, ""); }
        }

        [Description("Target FPS the of Volume rendering visualisation.")]
        [DefaultValue(typeof(int), "25")]
        public int TargetFPS
        {
            get { return m_targetFPS; }
            set { m_targetFPS = value; NotifyToParent(this, this, 0u, ""); }
        }

        [Description("Settings for minimal and maximal sampling rate of the volume model")]
        [DefaultValue(typeof(RangeInt), "128-512")]
        public RangeInt SamplingRateRange
        {
            get { return m_samplingRateRange; }
            set 
            {
                // Accepts null. A non-null range is attached to this node before the change is
                // reported.
                m_samplingRateRange = value;
                if (m_samplingRateRange != null)
                {
                    m_samplingRateRange.SetOwner(this);
                }
                NotifyToParent(this, this, 0u, ""); 
            }
        }

        [Description("Inertness rate for the sampling rate."), DefaultValue(typeof(int), "200")]
        public int Inerthness
        {
            get { return m_inerthness; }
            set { m_inerthness = value; NotifyToParent(this, this, 0u, ""); }
        }

    }


}

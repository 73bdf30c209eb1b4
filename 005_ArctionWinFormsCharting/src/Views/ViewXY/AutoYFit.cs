using System;
using System.ComponentModel;
using Arction.WinForms.Charting.Fonts;
using System.Drawing.Design;
using System.Drawing.Text;
using System.Security.Permissions;
using System.Windows.Forms;
using Arction.Collections.Specialized;
using Arction.WinForms.Charting.TypeConverters;


namespace Arction.WinForms.Charting.Views.ViewXY
{        
    /// <summary>
    /// Auto Y scale fit options class.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Auto Y scale fit options class.")]
    public class AutoYFit : ChartNode
    {
        #region Public

        /// <summary>
        /// Constructor. 
        /// </summary>
        public AutoYFit()
        {
            // The timer exists from construction so that Enabled and UpdateInterval can set its
            // interval without a null check.
            InitTimer();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        [Description("Constructor.")]
        public AutoYFit(IChartNode owner) :
            base(owner)
        {
            // Same timer setup as the default constructor; the owner only links this node into the
            // chart tree.
            InitTimer();
        }

        /// <summary>
        /// Is automatic Y fitting enabled. 
        /// </summary>
        [DefaultValue(false)]
        [Description("Is automatic Y fitting enabled.")]
        public bool Enabled
        {
            get
            {
                return m_bEnabled;
            }
            set
            {
                m_bEnabled = value;

                //Set timer inteval.
                m_timer.Interval = (int)m_uiUpdateIntervalMs;

                // The interval is copied before starting so a changed UpdateInterval takes effect
                // on the next start; stopping leaves the last fit in place.
                if (m_bEnabled)
                {
                    m_timer.Start();
                }
                else
                {
                    m_timer.Stop();
                }
            }
        }

        /// <summary>
        /// If this is set, auto Y fit is done for all Y axes.
        /// If this is not set, auto Y fit targets only Y axes having AllowAutoYFit true.
        /// </summary>
        [DefaultValue(true)]
        [Description("If this is set, auto Y fit is done for all Y axes. If this is not set, auto Y fit targets only Y axes having AllowAutoYFit true.")]
        public bool TargetAllYAxes
        {
            get
            {
                return m_bTargetAllYAxes;
            }
            set
            {
                m_bTargetAllYAxes = value;
            }
        }

        /// <summary>
        /// Margin in percents of min...max range.
        /// </summary>
        [DefaultValue(typeof(double), "5")]
        [Description("Margin in percents of min...max range.")]
        public double MarginPercents
        {
            get
            {
                return m_dMarginPercent;
            }
            set
            {
                // Negative margins are raised to 0 and values above 50 are lowered to 50, so a
                // margin never exceeds half the range on each side.
                if (value < 0)
                {
                    value = 0;
                }

                //Constrain to sensible value.
                if (value > 50)
                {
                    value = 50;
                }

                m_dMarginPercent = value;
            }
        }

        /// <summary>
        /// Auto Y scale update interval in milliseconds.
        /// </summary>
        [DefaultValue(typeof(uint), "100")]
        [Description("Auto Y scale update interval in milliseconds.")]
        public uint UpdateInterval
        {
            get
            {
                return m_uiUpdateIntervalMs;
            }
            set
            {
                // Casting to int means values above int.MaxValue become negative, and the Windows
                // Forms timer rejects an interval below 1, so 0 also fails here.
                m_uiUpdateIntervalMs = value;

                //Set timer inteval.
                m_timer.Interval = (int)m_uiUpdateIntervalMs;
            }
        }

        /// <summary>
        /// By using thorough detect method, all series point in visible X range are searched.
        /// </summary>
        [DefaultValue(true)]
        [Description("By using thorough detect method, all series point in visible X range are searched.")]
        public bool Thorough
        {
            get
            {
                return m_bThorough;
            }
            set
            {
                m_bThorough = value;
            }
        }

        #endregion


        #region Internal Temp. Variables

        /// <summary>
        /// Timer for updating Y-scale automatically, when auto Y fit is used.
        /// </summary>
        [NonSerialized]
        internal System.Windows.Forms.Timer m_timer;

        internal bool m_bEnabled;
        internal bool m_bTargetAllYAxes = true;
        internal double m_dMarginPercent = 5;
        internal uint m_uiUpdateIntervalMs = 100;
        internal bool m_bThorough = true;

        #endregion
        

        #region Private

        private void InitTimer()
        {
            if (m_timer == null)
            {
                m_timer = new System.Windows.Forms.Timer();
                m_timer.Tick += this.Timer_Tick;
            }
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_timer != null)
                {
                    m_timer.Stop();
                    m_timer.Tick -= Timer_Tick;
                    m_timer.Dispose();
                }
            }

            // Cleared outside the disposing branch so a finalized or disposed object never reports
            // itself enabled with no timer behind it.
            m_bEnabled = false;
            m_timer = null;
            
            //Call the base member.
            base.Dispose(disposing);
        }
        
        private void Timer_Tick(object sender, EventArgs e)
        {
            // Each tick only raises a property change with flag 8; the owner reacts to that flag
            // by refitting the Y axes.
            OnPropertyChanged(this, this, 8u, "");
        }

        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // The timer is not serialized, so a deserialized object gets a fresh stopped timer;
            // Enabled must be set again to restart it.
            m_timer = new System.Windows.Forms.Timer();
            m_timer.Tick += this.Timer_Tick;
        }

        public override string ToString()
        {
            return "";
        }

        #endregion

    }
      
}

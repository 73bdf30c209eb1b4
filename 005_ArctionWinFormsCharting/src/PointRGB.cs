using System;
using System.ComponentModel;
using Arction.WinForms.Charting.TypeConverters;

namespace Arction.WinForms.Charting
{
    /// <summary> RGB point.
    /// 
    ///  
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("RGB point.")]
    public class PointRGB : ChartNode
    {
        #region -- Members --

        /// <summary>
        /// R value.
        /// </summary>
        internal double m_dR;
        /// <summary>
        /// G value.
        /// </summary>
        internal double m_dG;
        /// <summary>
        /// B value.
        /// </summary>
        internal double m_dB;

        #endregion

        #region public PointRGB(owner, r, g, b)
        /// <summary> Constructor with owner parameter.
        /// 
        /// Constructor for a PointRGB object.
        /// </summary>
        public PointRGB(IChartNode owner, double r, double g, double b)
            : base(owner)
        {
            // The components are stored as given, with no range check or clamping.
            m_dR = r;
            m_dG = g;
            m_dB = b;
        }
        #endregion

        #region public PointRGB(r, g, b)
        /// <summary> Constructor.
        /// 
        /// Constructor for a PointRGB object.
        /// </summary>
        public PointRGB(double r, double g, double b)
            : base(null)
        {
            m_dR = r;
            m_dG = g;
            m_dB = b;
        }
        #endregion

        #region public PointRGB()
        /// <summary> Constructor.
        /// 
        /// Constructor for a PointRGB object.
        /// </summary>
        public PointRGB()
        {
            // All three components default to zero.
            m_dR = 0;
            m_dG = 0;
            m_dB = 0;
        }
        #endregion

        #region protected override void Dispose(bool disposing)
        /// <summary> Dispose.
        /// 
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // No state of its own to release; all cleanup is in the base class.
            base.Dispose(disposing);
        }
        #endregion

        #region public void SetValues
        /// <summary> Set RGB values.
        /// 
        /// </summary>
        public void SetValues(double r, double g, double b)
        {
            m_dR = r;
            m_dG = g;
            m_dB = b;
            // One notification covers all three components, where setting R, G and B one by one
            // raises three.
            OnPropertyChanged(this);
        }
        #endregion

        #region public override string ToString()
        /// <summary> Converts the numeric value of this instance to its equivalent string representation.
        /// 
        /// </summary>
        public override string ToString()
        {
            // Returns an empty string, so property grids show no summary text for this node.
            return "";
        }
        #endregion

        #region public properties

        /// <summary>  
        /// 
        /// R value
        /// </summary>
        [DefaultValue(typeof(double), "0")]
        [Description("R value")]
        public double R
        {
            set
            {
                m_dR = value;
                OnPropertyChanged(this);
            }
            get
            {
                return m_dR;
            }
        }

        /// <summary>  
        /// 
        /// G value
        /// </summary>
        [DefaultValue(typeof(double), "0")]
        [Description("G value")]
        public double G
        {
            set
            {
                m_dG = value;
                OnPropertyChanged(this);
            }
            get
            {
                return m_dG;
            }
        }

        /// <summary>  
        /// 
        /// B value
        /// </summary>
        [DefaultValue(typeof(double), "0")]
        [Description("B value")]
        public double B
        {
            set
            {
                m_dB = value;
                OnPropertyChanged(this);
            }
            get
            {
                return m_dB;
            }
        }
        #endregion
    }
}

/*
 * Stores how bar series in the XY view are oriented, grouped, stacked and spaced. Each setter
 * stores its value and raises OnPropertyChanged with code 0 so the owner can react. Only StackSum
 * constrains its input.
 */
using System;
using System.ComponentModel;
using Arction.WinForms.Charting.Fonts;
using System.Drawing.Design;
using System.Drawing.Text;
using System.Security.Permissions;
using System.Windows.Forms;
using Arction.Collections.Specialized;
using System.Collections.Generic;
using Arction.WinForms.Charting.TypeConverters;


namespace Arction.WinForms.Charting.Views.ViewXY
{     
    /// <summary>
    /// Bar view options.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Bar view options.")]
    public class BarViewOptions : ChartNode
    {
        #region Public

        /// <summary>
        /// Default constructor. 
        /// </summary>
        public BarViewOptions()
        {
        }

        /// <summary>
        /// Constructor. 
        /// </summary>
        public BarViewOptions(IChartNode owner) :
            base(owner)
        {
        }
        

        /// <summary>
        /// Orientation of the bars.
        /// </summary>
        [DefaultValue(BarsOrientation.Vertical)]
        [Description("Orientation of the bars.")]
        public BarsOrientation Orientation
        {
            get
            {
                return m_orientation;
            }
            set
            {
                m_orientation = value;
                // The notification follows the store, so listeners read the new orientation.
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Grouping of the bars.
        /// </summary>
        [DefaultValue(BarsGrouping.ByIndex)]
        [Description("Grouping of the bars.")]
        public BarsGrouping Grouping
        {
            get
            {
                return m_enumGrouping;
            }
            set
            {
                m_enumGrouping = value;
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Stacking of bars of different series, that have same index or X value.
        /// </summary>
        [DefaultValue(BarsStacking.None)]
        [Description("Stacking of bars of different series, that have same index or X value.")]
        public BarsStacking Stacking
        {
            get
            {
                return m_enumStacking;
            }
            set
            {
                m_enumStacking = value;
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Stack sum.
        /// </summary>
        [DefaultValue(typeof(double), "100")]
        [Description("Stack sum.")]
        public double StackSum
        {
            get
            {
                return m_dStackSum;
            }
            set
            {
                //Constrain.
                if (value < 0)
                {
                    // Negative stack sums are raised to zero, so -20 becomes 0; there is no upper
                    // bound, and 250 is kept as is.
                    value = 0;
                }
                m_dStackSum = value;
                // The notification is raised after clamping, so listeners see the stored value
                // rather than the one passed in.
                OnPropertyChanged(this, this, 0u, "");
            }
        }
        
        /// <summary>
        /// Space between bars in same group, in pixels.
        /// </summary>
        [DefaultValue(0)]
        [Description("Space between bars in same group, in pixels.")]
        public int BarSpacing
        {
            get
            {
                return m_iBarSpacing;
            }
            set
            {
                // Spacing is stored exactly as given, with no range check, so negative values are
                // kept.
                m_iBarSpacing = value;
                
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Keep base level in axis minimum.
        /// </summary>
        [DefaultValue(false)]
        [Description("Keep base level in axis minimum.")]
        public bool KeepBaseLevelAtAxisMinimum
        {
            get
            {
                return m_bBaseLevelKeepAxisAtMinimum;
            }
            set
            {
                // The field name and the property name differ in word order but hold the same
                // flag.
                m_bBaseLevelKeepAxisAtMinimum = value;

                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Distance from bar edge to graph edge in pixels.
        /// </summary>
        [DefaultValue(10)]
        [Description("Distance from bar edge to graph edge in pixels.")]
        public int IndexGroupingFitSideMargins
        {
            get
            {
                return m_iIndexGroupFitSideMargins;
            }
            set
            {
                // Neither index grouping fit distance is range checked; both are stored as given.
                m_iIndexGroupFitSideMargins = value;
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Distance from bar group to bar group in pixels.
        /// </summary>
        [DefaultValue(10)]
        [Description("Distance from bar group to bar group in pixels.")]
        public int IndexGroupingFitGroupDistance
        {
            get
            {
                return m_iIndexGroupingFitGroupDistance;
            }
            set
            {
                m_iIndexGroupingFitGroupDistance = value;
                OnPropertyChanged(this, this, 0u, "");
            }
        }
        #endregion


        #region Protected

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The class holds no resources of its own, so disposal is left entirely to the base
            // class.
            base.Dispose(disposing);
        }

        #endregion


        #region Internal Variables
        /// <summary>
        /// The field initial values match the DefaultValue attributes on the properties, which the
        /// designer compares against when deciding whether a value differs from its default.
        /// </summary>
        internal BarsGrouping m_enumGrouping = BarsGrouping.ByIndex;
        internal BarsStacking m_enumStacking = BarsStacking.None;
        internal int m_iBarSpacing = 0;
        internal bool m_bBaseLevelKeepAxisAtMinimum = false;
        internal BarsOrientation m_orientation = BarsOrientation.Vertical;
        internal double m_dStackSum = 100.0;
        internal int m_iIndexGroupFitSideMargins = 10;
        internal int m_iIndexGroupingFitGroupDistance = 10;
        #endregion


        /// <summary>
        /// Returns an empty string instead of the default type name.
        /// </summary>
        public override string ToString()
        {
            return "";
        }
    
    }
      
}

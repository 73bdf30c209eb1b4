using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;
using System.ComponentModel;

using SharpDX;

using Arction.WinForms.Charting.Views.ViewPolar;

namespace Arction.WinForms.Charting.Views.View3D
{
    /// <summary>
    /// 3D Bar view options.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
    [Description("3D Bar view options.")]
    public class BarViewOptions3D : ChartNode
    {
        #region fields
        /// <summary>
        /// Grouping bars.
        /// </summary>
        internal BarViewGrouping3D m_enumViewGrouping = BarViewGrouping3D.Manhattan;

        /// <summary>
        /// Used when ViewGrouping is Stacked and it is desired to define stack sum here instead of visual pointers.
        /// </summary>
        internal double m_dStackSum = 100.0;

        /// <summary>
        /// Space between bars grouped in an index, expressed as a percentage of the width of one bar.
        /// </summary>
        internal double m_dBarSpacing = 0;

        /// <summary>
        /// Number of bar series visible at the moment.
        /// </summary>
        internal int m_iBarSeriesVisibleCount = 0;
        /// <summary>
        /// Per-frame layout figures for the bar series, kept here next to the grouping settings
        /// that drive them.
        /// </summary>
        internal int m_iBarSeriesMaxValueCount = 0;
        internal double m_dBarSeriesTotalWidth = 0;
        internal double m_dBarSeriesTotalBarCount = 0;
        internal double m_dBarSeriesTotalBarGapCount = 0;

        /// <summary>
        /// Distance between bar series groups when IndexGroupingFitGroups is true.
        /// </summary>
        internal double m_dIndexGroupingFitGroupDistance = 5;

        /// <summary>
        /// Distance of bar groups from X axis when IndexGroupingFitGroups is true.
        /// </summary>
        internal double m_dIndexGroupingFitGroupSideMargins = 10;
        #endregion


        #region constructor, destructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public BarViewOptions3D()
        {
        }

        /// <summary>
        /// Constructor.
        /// 
        /// Called by series, owner.
        /// </summary>
        /// <param name="owner">Owner node.</param>
        public BarViewOptions3D(IChartNode owner)
            : base(owner)
        {
        }
        

        /// <summary>
        /// Destructor.
        /// </summary>
        /// <param name="disposing">Destructor called from Dispose.</param>
        protected override void Dispose(bool disposing)
        {            
            base.Dispose(disposing);
        }
        #endregion


        #region public ie_Impelementation

        /// <summary>
        /// Internal name of object.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "";
        }
        #endregion


        #region public properties (50-69)

        /// <summary>
        /// Grouping series to view.
        /// 
        /// Grouping defines how multiple bar series are positioned visually to support different analysis requirements.
        /// </summary>
        [Description("Grouping series to view.")]
        [DefaultValue(typeof(BarViewGrouping3D), "Manhattan")]
        public BarViewGrouping3D ViewGrouping
        {
            get
            {

                return m_enumViewGrouping;
            }
            set
            {
                m_enumViewGrouping = value;

                // Grouping changes bar placement, so the owner is told the data changed rather
                // than only the appearance.
                NotifyOwnerDataChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Stack sum.
        /// 
        /// Used when ViewGrouping is Stacked
        /// and stacking dimension is defined here by dStackSum parameter (instead of using visual pointers).
        /// </summary>
        [Description("Stack sum.")]
        [DefaultValue(typeof(double), "100")]
        public double StackSum
        {
            get
            {

                return m_dStackSum;
            }
            set
            {
                // Negative stack sums are clamped to zero instead of rejected, so setting -5
                // stores 0.
                if (value < 0.0)
                    value = 0.0;
                m_dStackSum = value;

                // Stack heights depend on this sum, so bars are laid out again.
                NotifyOwnerDataChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Space between bars in same group as world values.
        /// 
        /// Space between bars that belong to same index/group.
        /// Only valid if grouping mode is Clustered, Fitted or Stacked.
        /// </summary>
        [Description("Space between bars in same group as world values.")]
        [DefaultValue(typeof(double), "0")]
        public double BarSpacing
        {
            get
            {

                return m_dBarSpacing;
            }
            set
            {
                // Stored without range checks; a negative value is kept as given.
                m_dBarSpacing = value;

                NotifyOwnerDataChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Space between bar groups  as world values, only when grouping is fitted.
        /// </summary>
        [Description("Space between bar groups as world values, when grouping is fitted.")]
        [DefaultValue(typeof(double), "5")]
        public double IndexGroupingFitGroupDistance
        {
            get
            {

                return m_dIndexGroupingFitGroupDistance;
            }
            set
            {
                // No clamping here either; the owner receives the value unchanged.
                m_dIndexGroupingFitGroupDistance = value;

                NotifyOwnerDataChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Space between edge and nearest groups as world values, only when grouping is fitted.
        /// </summary>
        [Description("Space between edge and nearest groups as world values, when grouping is fitted.")]
        [DefaultValue(typeof(double), "10")]
        public double IndexGroupingFitGroupSideMargins
        {
            get
            {

                return m_dIndexGroupingFitGroupSideMargins;
            }
            set
            {
                // Side margins are stored as given and take effect on the next data update.
                m_dIndexGroupingFitGroupSideMargins = value;

                NotifyOwnerDataChanged(this, this, 0, "");
            }
        }
        #endregion  // public accessors ( get; set; )
    }
}

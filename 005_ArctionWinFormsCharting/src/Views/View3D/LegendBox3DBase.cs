using System;
using Arction.WinForms.Charting.TypeConverters;

namespace Arction.WinForms.Charting.Views.View3D
{
    /// <summary>
    /// LegendBox shows the series names and draw styles in a box.
    /// </summary>
    [Serializable]
    [System.ComponentModel.TypeConverterAttribute(typeof(GeneralTypeConverter))]
    [System.ComponentModel.Description("LegendBox shows the series names and draw styles in a box.")]
    public class LegendBox3DBase : LegendBoxBase
    {
        /// <summary>
        /// Constructor. 
        /// </summary>
        public LegendBox3DBase()
        {
            // Both constructors run the same reset so instances look alike whether or not an owner
            // was supplied.
            ConstructorList_ResetAllMembers();
        }

        /// <summary>
        /// Constructor. 
        /// </summary>
        /// <param name="owner">The owner ArcChart object of this LegendBox instance.</param>
        public LegendBox3DBase(IChartNode owner)
            : base(owner)
        {
            //First, set the variables to default values
            ConstructorList_ResetAllMembers();
        }

        /// <summary>
        /// Resets to default and initializes all members of LegendBox3DBase.
        /// </summary>
        void ConstructorList_ResetAllMembers()
        {
        }

        /// <summary>
        /// Releases all resources used by the ArcObject.
        /// </summary>
        override protected void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        //-------------------------------------------------------
        /// <summary>
        /// Sets the PositionInt.
        /// </summary>
        override internal void SetPosition(LegendBoxPosition value)
        {
            // Overrides only to expose the internal setter at this level; behaviour is the base
            // implementation.
            base.SetPosition(value);
        }

        /// <summary>
        /// Position of the legend box in relation to rest of the chart.
        /// </summary>
        [System.ComponentModel.Description("Position of the legend box in relation to rest of the chart.")]
        [System.ComponentModel.DefaultValue(LegendBoxPosition.BottomRight)]
        public LegendBoxPosition Position
        {
            get
            {
                return m_position;
            }
            set
            {
                //If the user has manually changed position of the LegendBox then we must uncheck
                //the bool value determining if the user has done so. This is to release the internal
                //manual y-range feature.
                if (m_position == LegendBoxPosition.Manual) m_bManualFollowerDoneByUser = false;

                m_position = value;

                //Set changes to be applied
                ApplyChangesToChart(
                    OptimizationFlags.OnlyRefreshImage,
                    "");
            }
        }
    }
}

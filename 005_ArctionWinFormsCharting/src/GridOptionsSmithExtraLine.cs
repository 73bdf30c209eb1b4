/*
 * Holds the value of one extra gridline on top of the round grid options inherited from
 * GridOptionsRound. The value stays NaN until it is assigned, each assignment calls Invalidate,
 * and resource updates go straight to the base class.
 */
using System;
using System.ComponentModel;

using System.Runtime.Serialization;

namespace Arction.WinForms.Charting
{
    [Serializable]
    [TypeConverter(typeof(Arction.WinForms.Charting.TypeConverters.GeneralTypeConverter))]
    public class GridOptionsSmithExtraLine : GridOptionsRound
    {
        /// <summary>
        /// Excluded from serialization, so the initializer does not run on load; the OnDeserialized
        /// callback sets it back to true instead.
        /// </summary>
        [NonSerialized]
        internal bool m_bInited = true;

        /// <summary>
        /// NaN until a value is assigned through Value.
        /// </summary>
        private double m_Value = double.NaN;

        public GridOptionsSmithExtraLine()
        {
        }

        public GridOptionsSmithExtraLine(IChartNode Owner)
            : base(Owner)
        {
        }

        internal override bool UpdateResources(IChartNodeInt arctionObject)
        {
            return base.UpdateResources(arctionObject);
        }

        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            m_bInited = true;
        }

        /// <summary>
        /// Value of the extra gridline
        /// </summary>
        [Description("Value of the extra gridline")]
        public double Value
        {
            get
            {
                return m_Value;
            }
            set
            {
                m_Value = value;
                Invalidate(this);
            }
        }
    }
}

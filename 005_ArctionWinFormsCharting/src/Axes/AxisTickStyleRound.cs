/*
 * Adds a tick mark width to the base tick style for round views; it defaults to 2, is never stored
 * below 1, and setting it raises a property-change notification.
 */
using Arction.WinForms.Charting.TypeConverters;
using Arction.RenderingDefinitions;
using System;
using System.ComponentModel;

namespace Arction.WinForms.Charting.Axes
{
    /// <summary>
    /// Axis tick style class for round views.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Axis tick style class for round views.")]
    public class AxisTickStyleRound : AxisTickStyle
    {
        /// <summary>
        /// Also serves as the DefaultValue attribute of TickMarkWidth, keeping the two matched.
        /// </summary>
        private const int m_iTickMarkWidthDefault = 2;
        int m_iTickMarkWidth = m_iTickMarkWidthDefault;


        ///<summary>
        /// Constructs AxisTickStyleRound.
        ///</summary>
        public AxisTickStyleRound() //needs parent
            : this(null)
        {
        }
        /// <summary>
        /// Constructs AxisTickStyleRound.
        /// </summary>
        /// <param name="owner">Owner.</param>
        public AxisTickStyleRound(IChartNode owner)
            : base(owner)
        {


        }

        /// <summary>
        /// Tick mark width.
        /// </summary>
        [Description("Tick mark width.")]
        [DefaultValue(m_iTickMarkWidthDefault)]
        public int TickMarkWidth
        {
            get
            {
                return this.m_iTickMarkWidth;
            }
            set
            {
                // An unchanged value returns before any notification is sent.
                if (value == m_iTickMarkWidth)
                    return;

                // Zero or negative widths are clamped, so -3 is stored as 1.
                if (value < 1)
                    value = 1;

                m_iTickMarkWidth = value;

                // Uses the same flag the smith axis passes for its tick style and grid changes.
                OnPropertyChanged(this, this, 1024, "");
            }
        }

    }
}

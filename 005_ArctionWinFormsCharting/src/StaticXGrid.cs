using System;
using System.ComponentModel;

namespace Arction.WinForms.Charting
{
    /// <summary>
    /// Static X Grid.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(Arction.WinForms.Charting.TypeConverters.GeneralTypeConverter))]
    [Description("Static X Grid.")]
    public class StaticXGrid : GridOptions 
    {
        internal bool m_bBehind;
        /// <summary>
        /// The default of 10 divisions draws 11 grid lines, since the line count is the division
        /// count plus one.
        /// </summary>
        internal uint m_uiDivCount = 10;

        #region Construction

        /// <summary>
        /// Create a new Grid arctionObject.
        /// </summary>
        public StaticXGrid()
            : base()
        { }

        /// <summary>
        /// Create a new Grid arctionObject.
        /// </summary>
        public StaticXGrid(IChartNode owner)
            : base(owner)
        { }

        #endregion        

        /// <summary>
        /// Converts the value of this instance to its equivalent string representation.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Division count (grid line count - 1).
        /// </summary>
        [Description("Division count (grid line count - 1).")]
        [DefaultValue(typeof(uint), "10")]
        public uint DivCount { get { return m_uiDivCount; } set { m_uiDivCount = value; Invalidate(); } }

        /// <summary>
        /// Is the grid behind or in front.
        /// </summary>
        [Description("Is the grid behind or in front.")]
        [DefaultValue(false)]
        public bool Behind { get { return m_bBehind; } set { m_bBehind = value; Invalidate(); } }
    }
}

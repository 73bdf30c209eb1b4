/*
 * Keeps a map node's line style and label style as child objects that stay non-null and owned by
 * this node. Construction and SetOwner create default children when they are missing. The property
 * setters attach a new child, or create a default when given null, and then raise Modified.
 * Dispose releases both children and clears the references.
 */
using System;
using System.ComponentModel;

using Arction.WinForms.Charting.TypeConverters;

namespace Arction.WinForms.Charting.Maps
{
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Line Options.")]
    public class LineOptions : ChartNode
    {
        internal LineStyle m_lineStyle;
        internal MapItemTitle m_itemNameTextStyle;

        #region Constructor

        public LineOptions() { Construct(); }
        public LineOptions(Map owner) : base(owner) { Construct(); }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Children are disposed only on the disposing path, but the references are cleared
                // either way.
                if (m_lineStyle != null) m_lineStyle.Dispose();
                if (m_itemNameTextStyle != null) m_itemNameTextStyle.Dispose();
            }

            m_lineStyle = null;
            m_itemNameTextStyle = null;

            base.Dispose(disposing);
        }

        #region Methods

        protected virtual void Construct()
        {
            #region Create members

            CreateDefLineStyle();

            CreateDefLabelStyle();

            #endregion
        }

        #region LineStyle

        private void SetLineStyle(LineStyle style)
        {
            m_lineStyle = style;
            // A null value falls back to a new default, so LineStyle never reads back as null
            // after a set.
            if (m_lineStyle != null) m_lineStyle.SetOwner(this);
            else CreateDefLineStyle();
        }

        #endregion

        #endregion

        #region Private Functions

        #region LineStyle

        private void CreateDefLineStyle() { m_lineStyle = new LineStyle(this); }

        #endregion

        #endregion

        #region Overrides

        #region ToString

        public override string ToString() { return ""; }

        #endregion

        #region SetOwner

        internal override bool SetOwner(IChartNodeInt newOwner)
        {
            bool flag = base.SetOwner(newOwner);

            // Missing children, such as after Dispose cleared them, are recreated before their
            // owner is set.
            if (m_lineStyle == null) m_lineStyle = new LineStyle(this);
            if (m_itemNameTextStyle == null) m_itemNameTextStyle = new MapItemTitle(this, eMapItemTitlePosition.Bottom);

            // The non-short-circuit | runs every SetOwner call, and the result is true if any of
            // the three returned true.
            return flag | m_lineStyle.SetOwner(this)
                        | m_itemNameTextStyle.SetOwner(this);
        }

        #endregion

        #endregion

        #region Property accessors

        //LineStyle
        [Description("Line style.")]
        public LineStyle LineStyle
        {
            // Modified is raised only after the replacement, so it reports the newly attached
            // style.
            set { this.SetLineStyle(value); this.Modified(this, this, 16384u, ""); }
            get { return m_lineStyle; }
        }

        private void SetLabelStyle(MapItemTitle itemNameTextStyle)
        {
            m_itemNameTextStyle = itemNameTextStyle;
            // As with SetLineStyle, a null value is replaced by a default title positioned at the
            // bottom.
            if (m_itemNameTextStyle != null) m_itemNameTextStyle.SetOwner(this);
            else CreateDefLabelStyle();
        }

        private void CreateDefLabelStyle()
        {
            m_itemNameTextStyle = new MapItemTitle(this, eMapItemTitlePosition.Bottom);
        }

        [Description("Label style.")]
        public MapItemTitle LabelStyle
        {
            set { SetLabelStyle(value); this.Modified(this, this, 16384u, ""); }
            get { return m_itemNameTextStyle; }
        }

        #endregion
    }
}

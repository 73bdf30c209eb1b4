/*
 * Declares two map types. RegionLayer is a MapLayer that holds only the region and border draw
 * styles, and it reports each change through xvryd with 16384U. RegionOptions groups the drawing
 * settings for regions: a line style with its visibility flag, a fill with its visibility flag, a
 * label style, and a fill anti-alias flag. Its constructors build default child objects through
 * Construct, and its property setters replace children and then call xvryd. ylogk rebuilds any
 * missing child before registering all three, and FreeDrawData and Dispose release them.
 */
using System;
using System.ComponentModel;
using Arction.RenderingEngine;
using Arction.WinForms.Charting.Maps;
using Arction.WinForms.Charting.Styles;

namespace Arction.WinForms.Charting.Maps
{
    /// <summary>
    ///   RegionLayer.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
    [Description("RegionLayer.")]
    public class RegionLayer : MapLayer
    {
        #region fields

        /// <summary>
        /// Both draw styles start as Map.DrawStyle.Options until a setter changes them.
        /// </summary>
        internal Map.DrawStyle m_drawStyleRegion = Map.DrawStyle.Options;

        internal Map.DrawStyle m_lineDrawStyle = Map.DrawStyle.Options;

        #endregion

        /// <summary>
        ///   Initializes new instance.
        /// </summary>
        public RegionLayer()
        {
            // Both constructors call the inherited Construct; the second one does so after the
            // base constructor that takes the owner has run.
            Construct();
        }

        /// <summary>
        ///   Initializes new instance.
        /// </summary>
        /// <param name="owner"></param>
        public RegionLayer(Map owner) : base(owner)
        {
            Construct();
        }

        #region public

        /// <summary>
        ///   Region draw style. Determine which property is used to draw area if any.
        /// </summary>
        [Description("Region draw style. Determine which property is used to draw area if any.")]
        public Map.DrawStyle RegionDrawStyle
        {
            get => m_drawStyleRegion;
            set
            {
                // The value is stored without any check before the change is reported.
                m_drawStyleRegion = value;
                xvryd(this, this, 16384U, "");
            }
        }

        /// <summary>
        ///   Border draw type. Determine how border is drawn.
        /// </summary>
        [Description("Border draw type. Determine how border is drawn.")]
        public Map.DrawStyle BorderDrawStyle
        {
            get => m_lineDrawStyle;
            set
            {
                m_lineDrawStyle = value;
                xvryd(this, this, 16384U, "");
            }
        }

        #endregion
    }
}

namespace Arction.WinForms.Charting.Maps
{
    /// <summary>
    ///   Region Options.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
    [Description("Region Options.")]
    public class RegionOptions : ChartNode, IDDContainer
    {
        #region Serialized fields

        /// <summary>
        /// Every field declared in RegionOptions is serialized.
        /// </summary>
        internal LineStyle m_lineStyle;

        /// <summary>
        /// The two visibility flags default to true, matching the DefaultValue attributes on
        /// LineVisible and FillVisible. m_bAntialiasFill defaults to false, as its attribute
        /// states.
        /// </summary>
        internal bool m_bShowLine = true;

        internal Fill m_fill;

        internal bool m_bFillVisible = true;

        internal MapItemTitle m_itemNameTextStyle;

        internal bool m_bAntialiasFill;

        #endregion

        #region Constructor

        /// <summary>
        ///   Initializes a new instance of RegionOptions.
        /// </summary>
        public RegionOptions()
        {
            // Builds the line style, label style and fill before the object is used.
            Construct();
        }

        /// <summary>
        ///   Initializes a new instance.
        /// </summary>
        /// <param name="owner"></param>
        public RegionOptions(Map owner) : base(owner)
        {
            Construct();
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            // Children are disposed only when disposing is true. All three references are nulled
            // either way.
            if (disposing)
            {
                if (m_fill != null) m_fill.Dispose();
                if (m_lineStyle != null) m_lineStyle.Dispose();
                if (m_itemNameTextStyle != null) m_itemNameTextStyle.Dispose();
            }

            m_fill = null;
            m_lineStyle = null;
            m_itemNameTextStyle = null;

            base.Dispose(disposing);
        }

        #region protected member functions

        /// <summary>
        ///   Constructor fo all.
        /// </summary>
        protected virtual void Construct()
        {
            // This method is virtual and called from both constructors, so an override in a
            // derived class runs before that class's own constructor body. It builds the line
            // style, label style and fill in that order.
            ConstructLineStyle();
            ConstructLabelStyle();
            ConstructFill();
        }

        #endregion

        #region IDDContainer Members

        /// <summary>
        /// Explicit interface member. Only the fill's draw data is released, through laajj.
        /// </summary>
        void IDDContainer.FreeDrawData()
        {
            FreeFillDrawData();
        }

        #endregion

        internal void FreeFillDrawData()
        {
            if (m_fill != null) m_fill.laajj();
        }

        #region Properties

        /// <summary>
        /// A null value is replaced by a new default LineStyle, so this setter never leaves
        /// LineStyle null.
        /// </summary>
        private void SetLineStyle(LineStyle lineStyle)
        {
            m_lineStyle = lineStyle;
            if (m_lineStyle != null) m_lineStyle.ylogk(this);
            else ConstructLineStyle();
        }

        /// <summary>
        /// Unlike SetLineStyle, null is stored as it is, and ylogk later builds a default fill when
        /// it finds m_fill null. Passing the same instance returns early without disposing it.
        /// </summary>
        private void SetFill(Fill fill)
        {
            if (fill == m_fill) return;
            if (m_fill != null) m_fill.Dispose();
            m_fill = fill;
            if (m_fill != null) m_fill.ylogk(this);
        }

        private void SetLabelStyle(MapItemTitle labelStyle)
        {
            // Assigning the same instance returns early, so the current label style is not disposed.
            if (labelStyle == m_itemNameTextStyle) return;
            if (m_itemNameTextStyle != null) m_itemNameTextStyle.Dispose();
            m_itemNameTextStyle = labelStyle;
            if (m_itemNameTextStyle != null) m_itemNameTextStyle.ylogk(this);
        }

        #endregion

        #region Construct

        private void ConstructLineStyle()
        {
            m_lineStyle = new LineStyle(this);
        }

        private void ConstructLabelStyle()
        {
            m_itemNameTextStyle = new MapItemTitle(this, eexea.rdalf);
        }

        /// <summary>
        /// Disposes any fill already present before creating a default one.
        /// </summary>
        private void ConstructFill()
        {
            //Destroy if already exists
            if (m_fill != null) m_fill.Dispose();
            m_fill = new Fill(this);
        }

        #endregion

        /// <summary>
        ///   Returns the descriptive name of the MapItemStyle.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "";
        }

        #region Internal Members

        /// <summary>
        /// Here the first argument is compared with the fill, and a match ORs 0x4000 into the
        /// flags. That is the same bit value as the 16384U the setters pass. The base is called
        /// with this object as the first argument.
        /// </summary>
        internal override void xvryd(object xqssj, object xqssk, uint xqssl, string xqssm)
        {
            if (xqssj == m_fill) xqssl |= 0x4000;

            base.xvryd(this, xqssk, xqssl, xqssm);
        }

        /// <summary>
        /// Runs base.ylogk, recreates any null child with defaults, and then registers all three
        /// children. The non-short-circuit | makes every ylogk call run, even when an earlier one
        /// returned true.
        /// </summary>
        internal override bool ylogk(IChartNodeInt xqssj)
        {
            var b = base.ylogk(xqssj);

            //Construct children
            if (m_lineStyle == null) m_lineStyle = new LineStyle(this);
            if (m_itemNameTextStyle == null) m_itemNameTextStyle = new MapItemTitle(this, eexea.rdalf);
            if (m_fill == null) m_fill = new Fill(this);

            return b | m_lineStyle.ylogk(this) | m_itemNameTextStyle.ylogk(this) | m_fill.ylogk(this);
        }

        #endregion

        #region public fields

        /// <summary>
        ///   Line style.
        /// </summary>
        [Description("Line style.")]
        public LineStyle LineStyle
        {
            get => m_lineStyle;
            set
            {
                // The child is swapped and registered before xvryd reports the change.
                SetLineStyle(value);
                xvryd(this, this, 16384U, "");
            }
        }

        /// <summary>
        ///   Show line.
        /// </summary>
        [DefaultValue(true), Description("Show line.")]
        public bool LineVisible
        {
            get => m_bShowLine;
            set
            {
                m_bShowLine = value;
                xvryd(this, this, 16384U, "");
            }
        }

        /// <summary>
        ///   Fill
        /// </summary>
        [Description("Fill")]
        public Fill Fill
        {
            get => m_fill;
            set
            {
                // Passing null leaves Fill null until ylogk next runs.
                SetFill(value);
                xvryd(this, this, 16384U, "");
            }
        }

        /// <summary>
        ///   Label style.
        /// </summary>
        [Description("Label style.")]
        public MapItemTitle LabelStyle
        {
            get => m_itemNameTextStyle;
            set
            {
                SetLabelStyle(value);
                xvryd(this, this, 16384U, "");
            }
        }

        /// <summary>
        ///   Fill visible.
        /// </summary>
        [DefaultValue(true), Description("Fill visible.")]
        public bool FillVisible
        {
            get => m_bFillVisible;
            set
            {
                m_bFillVisible = value;
                xvryd(this, this, 16384U, "");
            }
        }

        /// <summary>
        ///   Anti-alias fill.
        /// </summary>
        [DefaultValue(false), Description("Anti-alias fill.")]
        public bool AntialiasFill
        {
            get => m_bAntialiasFill;
            set
            {
                m_bAntialiasFill = value;
                xvryd(this, this, 16384U, "");
            }
        }

        #endregion
    }
}

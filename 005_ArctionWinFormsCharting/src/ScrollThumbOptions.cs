/*
 * Describes the look and size of a scroll bar thumb through a PointShapeStyle button shape that
 * this node owns. Init turns auto sizing on, sets a height of 20 and clears the owner; PostInit
 * then creates a gray rectangle with a linear downward gradient. UpdateResources resolves the
 * owner bar from the parent and refreshes the shape. With AutoSize on it copies the bar's width
 * (vertical bars) or height into the shape; with AutoSize off it uses the stored height. The
 * appearance properties write straight into the shape and then call Invalidate.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.Serialization;

using Arction.RenderingDefinitions;

namespace Arction.WinForms.Charting
{
    /// <summary>
    /// Represents a scroll bar thumb.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(Arction.WinForms.Charting.TypeConverters.GeneralTypeConverter))]
    [Description("Represents a scroll bar thumb.")]
    public class ScrollThumbOptions : ChartNode
    {
        /// <summary>
        /// When true, the shape's size follows the owner bar instead of m_dHeight.
        /// </summary>
        internal bool m_bAutoSize;
        /// <summary>
        /// Backs the color, gradient, border and size settings exposed by the properties. Created
        /// in PostInit, disposed in Dispose.
        /// </summary>
        internal PointShapeStyle m_buttonShape;
        /// <summary>
        /// Height used for the shape when AutoSize is off. The Height setter clamps it to at least
        /// 1, so 0.5 becomes 1.
        /// </summary>
        internal double m_dHeight;
        /// <summary>
        /// The owner is not saved with the chart. UpdateResources sets it again from m_parent, so
        /// the Height setter needs that call to have run before it can read m_owner.
        /// </summary>
        [NonSerialized]
        internal ScrollBarBase m_owner;

        /// <summary>
        /// Only Rectangle maps to a rectangular shape. Every other value gives a circle (see
        /// memberData_SetStyle).
        /// </summary>
        internal ScrollButtonStyle m_style; //must be last for serialization

        #region init

        /// <summary>
        /// Create a new instance.
        /// </summary>
        public ScrollThumbOptions()
            : base()
        {
            Init();
        }

        /// <summary>
        /// Create a new instance.
        /// </summary>
        public ScrollThumbOptions(ScrollBarBase owner)
            : base(owner)
        {
            Init();
        }

        /// <summary>
        /// Runs from both constructors after the base constructor. The owner stays null here even
        /// when one is passed, and is set only in UpdateResources.
        /// </summary>
        private void Init()
        {
            m_bAutoSize = true;
            m_buttonShape = null;
            //Button height.
            m_dHeight = 20;
            m_owner = null;
            PostInit();
        }

        /// <summary>
        /// Default shape: a 10 by 10 rectangle with a 1-pixel border and a downward linear gradient
        /// between two grays. UpdateResources later replaces one dimension with the bar size or
        /// m_dHeight.
        /// </summary>
        private void PostInit()
        {
            //Gray style default
            m_buttonShape = new PointShapeStyle(this);
            ChartTools.SetMemberValue(ref m_buttonShape.m_color1, Arction.RenderingDefinitions.ColorRD.FromArgb(240, 240, 240), ref m_buttonShape.m_color1UI);
            ChartTools.SetMemberValue(ref m_buttonShape.m_color2, Arction.RenderingDefinitions.ColorRD.FromArgb(100, 100, 100), ref m_buttonShape.m_color2UI);
            ChartTools.SetMemberValue(ref m_buttonShape.m_color3, Arction.RenderingDefinitions.ColorRD.White, ref m_buttonShape.m_color3UI);
            m_buttonShape.m_enumLinearGradientDirection = Direction.Down;
            m_buttonShape.m_enumGradientFill = GradientFillPoint.Linear;
            m_buttonShape.m_enumShape = Shape.Rectangle;
            m_buttonShape.m_dHeight = 10;
            m_buttonShape.m_dWidth = 10;
            m_buttonShape.m_dBorderWidth = 1;
        }

        #endregion

        #region OnDeserialized

        /// <summary>
        /// Rebuilds the shape's first three drawing colors from its UI color fields once the object
        /// is loaded.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            //Color
            m_buttonShape.m_color1 = m_buttonShape.m_color1UI.ToColorRD();
            m_buttonShape.m_color2 = m_buttonShape.m_color2UI.ToColorRD();
            m_buttonShape.m_color3 = m_buttonShape.m_color3UI.ToColorRD();
        }

        #endregion

        #region IDisponsable

        /// <summary>
        /// Disposes the object.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the disposing path disposes the shape. Both paths drop the shape and owner
            // references before the base cleanup.
            if (disposing)
            {
                if (m_buttonShape != null)
                    m_buttonShape.Dispose();
            }

            m_buttonShape = null;
            m_owner = null;

            base.Dispose(disposing);
        }

        #endregion

        #region private memberData Method

        /// <summary>
        /// Any style other than Rectangle, including values outside the enum, selects Shape.Circle.
        /// </summary>
        private void memberData_SetStyle(ScrollButtonStyle arctionObject)
        {
            m_style = arctionObject;
            if (m_style == ScrollButtonStyle.Rectangle)
                m_buttonShape.m_enumShape = Shape.Rectangle;
            else
                m_buttonShape.m_enumShape = Shape.Circle;
        }

        /// <summary>
        /// With AutoSize on and no owner yet, the shape height is left unchanged until the next
        /// UpdateResources. With an owner, this path sets the shape height from the bar height
        /// whatever the bar's orientation. With AutoSize off it takes m_dHeight.
        /// </summary>
        private void memberData_SetAutoSize(bool arctionObject)
        {
            m_bAutoSize = arctionObject;
            if (m_bAutoSize)
            {
                if (m_owner != null)
                    m_buttonShape.m_dHeight = m_owner.m_size.Height;
            }
            else
                m_buttonShape.m_dHeight = m_dHeight;
        }

        #endregion

        #region INode

        /// <summary>
        /// Returns true when the base node or the shape reports a change; the size adjustments
        /// below do not affect the result. m_owner is reassigned on every call.
        /// </summary>
        internal override bool UpdateResources(IChartNodeInt arctionObject)
        {
            bool bBase = base.UpdateResources(arctionObject);
            
            // The as-cast gives null when the parent is not a ScrollBarBase.
            m_owner = m_parent as ScrollBarBase;

            //Vertical
            bool bVertical = false;
            // Only a VerticalScrollBar parent counts as vertical; any other parent is treated as
            // horizontal.
            if (m_parent is VerticalScrollBar)
                bVertical = true;

            //Resources
            bool bResources = false;

            // The shape is refreshed with this node as its parent.
            if (m_buttonShape.UpdateResources(this))
                bResources = true;

            //Button size update
            if (m_bAutoSize)
            {
                // Auto size matches the bar's thickness. On a vertical bar the shape width takes
                // the bar width; otherwise the shape height takes the bar height, so a horizontal
                // bar 16 high gives a shape height of 16. The other dimension keeps its value.
                if (bVertical)
                    m_buttonShape.m_dWidth = m_owner.m_size.Width;
                else
                    m_buttonShape.m_dHeight = m_owner.m_size.Height;
            }
            else
                m_buttonShape.m_dHeight = m_dHeight;

            // Both flags are already computed at this point, so the short-circuit OR skips no
            // work.
            return bBase || bResources;
        }

        #endregion

        #region properties

        #region general

        /// <summary>
        /// Automatically size the scroll buttons. Height is set to match bar height.
        /// </summary>
        [Description("Automatically size the scroll buttons. Height is set to match bar height.")]
        [DefaultValue(true)]
        public bool AutoSize { get { return m_bAutoSize; } set { memberData_SetAutoSize(value); Invalidate(); } }

        /// <summary>
        /// Height in pixels.
        /// </summary>
        [Description("Height in pixels.")]
        [DefaultValue(20)]
        public double Height { get { return m_dHeight; } set { if (value < 1) value = 1; m_dHeight = value; if (m_bAutoSize) m_buttonShape.m_dHeight = m_owner.m_size.Height; else m_buttonShape.m_dHeight = m_dHeight; Invalidate(); } }

        #endregion

        #region appearance

        /// <summary>
        /// Colo1 1.
        /// </summary>
        [Description("Colo1 1.")]
        public Color Color1 { get { return m_buttonShape.m_color1.ToColor(); } set { m_buttonShape.m_color1UI = value; m_buttonShape.m_color1 = value.ToColorRD(); Invalidate(); } }

        /// <summary>
        /// Color 2.
        /// </summary>
        [Description("Color 2.")]
        public Color Color2 { get { return m_buttonShape.m_color2.ToColor(); } set { m_buttonShape.m_color2UI = value; m_buttonShape.m_color2 = value.ToColorRD(); Invalidate(); } }

        /// <summary>
        /// Gradient fill.
        /// </summary>
        [Description("Gradient fill.")]
        public GradientFillPoint GradientFill { get { return m_buttonShape.m_enumGradientFill; } set { m_buttonShape.m_enumGradientFill = value; Invalidate(); } }

        /// <summary>
        /// Gradient direction.
        /// </summary>
        [Description("Gradient direction.")]
        [DefaultValue(Direction.Down)]
        public Direction LinearGradientDirection { get { return m_buttonShape.m_enumLinearGradientDirection; } set { m_buttonShape.m_enumLinearGradientDirection = value; Invalidate(); } }

        /// <summary>
        /// Border width.
        /// </summary>
        [Description("Border width.")]
        [DefaultValue(0d)]
        public double BorderWidth { get { return m_buttonShape.m_dBorderWidth; } set { if (value < 0) value = 0; m_buttonShape.m_dBorderWidth = value; Invalidate(); } }

        /// <summary>
        /// Border color.
        /// </summary>
        [Description("Border color.")]
        public Color BorderColor { get { return m_buttonShape.m_colorBorder.ToColor(); } set { m_buttonShape.m_colorBorderUI = value; m_buttonShape.m_colorBorder = value.ToColorRD(); Invalidate(); } }

        /// <summary>
        /// Button style.
        /// </summary>
        [Description("Button style.")]
        [DefaultValue(ScrollButtonStyle.Rectangle)]
        public ScrollButtonStyle Style { get { return m_style; } set { memberData_SetStyle(value); Invalidate(); } }

        #endregion

        #endregion
    }
}

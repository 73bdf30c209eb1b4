/*
 * Extends the scroll thumb options with an arrow icon drawn inside each scroll button, plus a
 * separate button width. Both constructors build a default orange triangle icon. UpdateResources
 * first lets the base refresh the button shape and resolve the owner bar, then refreshes the icon.
 * Dispose releases the icon and button shape before the base cleanup. After loading, the icon's
 * drawing colors are rebuilt from its UI color fields. The AutoSize and Width setters copy either
 * the owner bar's height or the stored sizes into the button shape.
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
    /// Scroll button options.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(Arction.WinForms.Charting.TypeConverters.GeneralTypeConverter))]
    [Description("Scroll button options.")]
    public class ScrollButtonOptions : ScrollThumbOptions
    {
        /// <summary>
        /// Icon drawn inside the button. Assigning a new one through Icon disposes the previous
        /// one.
        /// </summary>
        internal PointShapeStyle m_symbol;
        /// <summary>
        /// Width used for the button shape when AutoSize is off. The Width setter clamps it to 1 or
        /// more, so 0.3 becomes 1. The initializer runs before the constructor body, so PostInit
        /// copies 10 into the icon.
        /// </summary>
        internal double m_dWidth = 10;

        #region init

        /// <summary>
        /// Create a new instance.
        /// </summary>
        public ScrollButtonOptions()
            : base()
        {
            Init();
        }

        /// <summary>
        /// Create a new instance.
        /// </summary>
        public ScrollButtonOptions(ScrollBarBase owner)
            : base(owner)
        {
            Init();
        }

        private void Init()
        {
            PostInit();
        }

        /// <summary>
        /// Builds a new icon: a triangle with angle 30 and height 10, three colors, and an edge
        /// gradient toward the right. It also runs when Icon is set to null, so that assignment
        /// brings back this default icon.
        /// </summary>
        private void PostInit()
        {
            //Orange buton default
            m_symbol = new PointShapeStyle(this);
            // Each color is passed together with its UI counterpart field. OnDeserialized later
            // rebuilds the drawing colors from those UI fields.
            ChartTools.SetMemberValue(ref m_symbol.m_color1, Arction.RenderingDefinitions.ColorRD.Orange, ref m_symbol.m_color1UI);
            ChartTools.SetMemberValue(ref m_symbol.m_color2, Arction.RenderingDefinitions.ColorRD.Black, ref m_symbol.m_color2UI);
            ChartTools.SetMemberValue(ref m_symbol.m_color3, Arction.RenderingDefinitions.ColorRD.White, ref m_symbol.m_color3UI);
            m_symbol.m_enumLinearGradientDirection = Direction.Right;
            m_symbol.m_enumGradientFill = GradientFillPoint.Edge;
            m_symbol.m_enumShape = Shape.Triangle;
            m_symbol.m_dAngle = 30;
            m_symbol.m_dHeight = 10;
            m_symbol.m_dWidth = m_dWidth;
        }

        #endregion

        #region INode

        internal override bool UpdateResources(IChartNodeInt arctionObject)
        {
            bool bMod = base.UpdateResources(arctionObject);

            // The non-short-circuit OR updates the icon even when the base already reported a
            // change.
            if (m_symbol != null)
                bMod = bMod | m_symbol.UpdateResources(this);

            return bMod;
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Disposes the object.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Children are disposed only on the disposing path. The references are cleared on both
            // paths before the base cleanup.
            if (disposing)
            {
                if (m_symbol != null)
                    m_symbol.Dispose();

                if (m_buttonShape != null)
                    m_buttonShape.Dispose();
            }

            m_buttonShape = null;
            m_owner = null;
            m_symbol = null;

            base.Dispose(disposing);
        }

        #endregion

        #region private memberData Method

        /// <summary>
        /// Disposes the current icon before taking the new one. A non-null icon gets its resources
        /// updated with this object as parent. Null makes PostInit build the default icon again.
        /// </summary>
        private void memberData_SetIcon(PointShapeStyle arctionObject)
        {
            if (m_symbol != null)
                m_symbol.Dispose();

            m_symbol = arctionObject;

            if (m_symbol != null)
                m_symbol.UpdateResources(this);
            else
                PostInit();
        }

        #endregion

        #region OnDeserialized

        /// <summary>
        /// Rebuilds the icon's drawing colors from the UI color fields loaded with it. This
        /// requires m_symbol to be present in the loaded data.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            //Color
            m_symbol.m_color1 = m_symbol.m_color1UI.ToColorRD();
            m_symbol.m_color2 = m_symbol.m_color2UI.ToColorRD();
            m_symbol.m_color3 = m_symbol.m_color3UI.ToColorRD();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Automatically size the scroll buttons. Width and height are set to match bar height.
        /// </summary>
        [Description("Automatically size the scroll buttons. Width and height are set to match bar height.")]
        [DefaultValue(true)]
        public bool AutoSize { get { return m_bAutoSize; } set { m_bAutoSize = value; if (value) { if (m_owner != null) m_buttonShape.m_dWidth = m_owner.m_size.Height; m_buttonShape.m_dHeight = m_buttonShape.m_dWidth; } else { m_buttonShape.m_dWidth = (float)m_dWidth; m_buttonShape.m_dHeight = (float)m_dHeight; } Invalidate(this); } }

        /// <summary>
        /// Width.
        /// </summary>
        [Description("Width.")]
        [DefaultValue(20)]
        public double Width { get { return m_dWidth; } set { if (value < 1) value = 1; m_dWidth = value; if (m_bAutoSize) { if (m_owner != null) m_buttonShape.m_dWidth = m_owner.m_size.Height; } else m_buttonShape.m_dWidth = m_dWidth; Invalidate(this); } }

        /// <summary>
        /// Arrow icons inside button.
        /// </summary>
        [Description("Arrow icons inside button.")]
        public PointShapeStyle Icon { get { return m_symbol; } set { memberData_SetIcon(value); Invalidate(); } }

        #endregion
    }
}

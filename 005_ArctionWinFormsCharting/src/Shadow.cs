/*
 * Describes a shadow drawn behind another chart object: its color, visibility and offset. The
 * color is kept twice: a serialized Color for the public property, and a non-serialized ColorRD
 * that memberData_SetColor derives from it. Both the constructor and OnDeserialized run that
 * method to keep the pair in step. The offset is a child PointIntXY node that Init creates,
 * UpdateResources refreshes and Dispose releases.
 */
using Arction.RenderingDefinitions;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;

namespace Arction.WinForms.Charting
{
    /// <summary>
    /// Shadow class shows a shadow behind it's master object.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(Arction.WinForms.Charting.TypeConverters.GeneralTypeConverter))]
    [Description("Shadow class shows a shadow behind it's master object.")]
    public class Shadow : ChartNode
    {
        /// <summary>
        /// Serialized source of the color; m_color is derived from it through memberData_SetColor.
        /// </summary>
        internal Color m_colorUI;
        /// <summary>
        /// Not serialized, so after loading it is rebuilt from m_colorUI. The initializer gives
        /// black with alpha 160, which the constructor then copies into m_colorUI.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_color = ColorRD.FromArgb(160, ColorRD.Black);

        internal bool m_bVisible = true;

        /// <summary>
        /// Offset child node. A null assignment through Offset is replaced by a new offset of 1, 1.
        /// </summary>
        internal PointIntXY m_offset;

        #region Construction

        /// <summary>
        /// Function for init shadow.
        /// </summary>
        public Shadow()
            : this(null)
        {
        }
        /// <summary>
        /// Function for init shadow.
        /// </summary>
        public Shadow(IChartNode owner)
            : base(owner)
        {
            Init();
            // Seeds the UI color from the initial m_color so both fields agree from the start.
            memberData_SetColor(m_color.ToColor());
        }

        #endregion

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            // The offset is disposed only on the disposing path; the reference is cleared on both
            // paths.
            if (disposing)
                if (m_offset != null)
                    m_offset.Dispose();

            m_offset = null;

            base.Dispose(disposing);
        }

        #endregion

        #region Data initializing

        /// <summary>
        /// Disposes any existing offset before creating a new 1, 1 offset owned by this shadow.
        /// </summary>
        private void Init()
        {
            if (m_offset != null)
                m_offset.Dispose();
            m_offset = new PointIntXY(this, 1, 1);
        }

        #endregion

        #region memberData - set

        /// <summary>
        /// The old offset is disposed only when it is a different object, so assigning the current
        /// offset again keeps it alive. A new offset gets its resources updated with this shadow as
        /// parent. Null falls back to Init's default.
        /// </summary>
        private void memberData_SetOffset(PointIntXY arctionObject)
        {
            if (m_offset != null)
                if (m_offset != arctionObject)
                    m_offset.Dispose();

            m_offset = arctionObject;
            if (m_offset != null)
                m_offset.UpdateResources(this);
            else
                Init();
        }

        /// <summary>
        /// Stores the UI color and converts it into the ColorRD used for drawing.
        /// </summary>
        private void memberData_SetColor(Color arctionObject)
        {
            m_colorUI = arctionObject;
            m_color = m_colorUI.ToColorRD();
        }

        #endregion

        #region OnDeserialized

        /// <summary>
        /// Rebuilds the non-serialized m_color from the loaded m_colorUI.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            memberData_SetColor(m_colorUI);
        }

        #endregion

        #region UpdateObjectReferences

        /// <summary>
        /// The non-short-circuit OR refreshes the offset even when the base already reports a
        /// change.
        /// </summary>
        internal override bool UpdateResources(IChartNodeInt arctionObject)
        {
            bool bMod = base.UpdateResources(arctionObject);

            if (m_offset != null)
                bMod = bMod | m_offset.UpdateResources(this);

            return bMod;
        }

        #endregion

        #region ToString()

        /// <summary>
        /// Converts the value of this instance to its equivalent string representation.
        /// </summary>
        public override string ToString()
        {
            // Returns the same empty string whatever the shadow's settings.
            return "";
        }

        #endregion

        #region Properties

        /// <summary>
        /// Color.
        /// </summary>
        [Description("Color.")]
        public Color Color { get { return m_colorUI; } set { memberData_SetColor(value); Invalidate(); } }

        /// <summary>
        /// Is shadow visible or not.        
        /// </summary>
        [Description("Is shadow visible or not.")]
        [DefaultValue(true)]
        public bool Visible { get { return m_bVisible; } set { m_bVisible = value; Invalidate(); } }

        /// <summary>
        /// Shadow offset from the object.        
        /// </summary>
        [Description("Shadow offset from the object.")]
        public PointIntXY Offset { get { return m_offset; } set { memberData_SetOffset(value); Invalidate(); } }

        #endregion
    }
}

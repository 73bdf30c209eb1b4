/*
 * Stores grid line settings: visibility, color, line pattern and pattern scale. The color is
 * serialized as a System.Drawing.Color and mirrored in a NonSerialized ColorRD; the constructor
 * derives the Color from the ColorRD default and OnDeserialized rebuilds the ColorRD from the
 * Color. Each property setter stores its value and then calls OnChanged. This class overrides
 * OnChanged to mark an owning polar axis as having dirty data before passing the notification on.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.Serialization;
using System.Drawing.Drawing2D;
using Arction.WinForms.Charting;
using Arction.WinForms.Charting.TypeConverters;
using Arction.RenderingEngine;
using Arction.RenderingDefinitions;

namespace Arction.WinForms.Charting
{
    /// <summary>
    /// Grid options.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Grid options.")]
    public class GridOptions : ChartNode, IGridOptions
    {
        #region Types and constants

        #region Cache
        internal Color m_colorUI;
        [NonSerialized]
        internal ColorRD m_color = ColorRD.White;
        #endregion

        #region Properties
        //Used private fields
        internal bool m_bVisible = true;
        internal LinePattern m_enumPattern = LinePattern.Solid;
        internal int m_iPatternScale = 1;

        #endregion
        #endregion

        #region Constructors
        /// <summary>
        /// Default constructor
        /// </summary>
        public GridOptions()
            : this(null)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="owner"></param>
        public GridOptions(IChartNode owner)
            : base(owner)
        {
            // The Color field has no initializer, so the UI color is derived here from the ColorRD
            // default, ColorRD.White.
            ChartTools.ColorChanged(ref m_color, m_color, ref m_colorUI);
        }

        /// <summary>
        /// Sets both color fields together; the Color setter and OnDeserialized rely on this to
        /// keep the ColorRD in step with the Color.
        /// </summary>
        private void setColor(Color value)
        {
            m_colorUI = value; 
            m_color = ExtensionsClass.toColorRD(m_colorUI); 
        }
        #endregion

        #region Cloning and disposal
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        #endregion

        #region Serialization
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            //Restore the cached color
            setColor(m_colorUI);
        }
        #endregion

        #region Inherited methods
        /// <summary>
        /// When the owner is an Axes.AxisPolarBase, sets its m_bIsDirtyData flag so the axis picks
        /// up the grid change. The base call receives this grid as the sender, whatever sender was
        /// passed in.
        /// </summary>
        internal override void OnChanged(object sender, object target, uint propertyId, string strPropertyName)
        {
            if (m_owner != null && m_owner is Axes.AxisPolarBase)
            {
                (m_owner as Axes.AxisPolarBase).m_bIsDirtyData = true;
            }
            base.OnChanged(this, target, propertyId, strPropertyName);
        }

        public override string ToString()
        {
            return "";
        }

        #endregion

        #region Properties using user scale coordinates

        /// <summary>
        /// Is grid visible or not.
        /// </summary>
        [Description("Is grid visible or not.")]
        [DefaultValue(true)]
        public bool Visible
        {
            get
            {
                return m_bVisible;
            }
            set
            {
                m_bVisible = value;
                OnChanged(this, this, 0, "");
            }
        }
        /// <summary>
        /// Line color.
        /// </summary>
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [Description("Line color.")]
        [DefaultValue(typeof(Color), "White")]
        public Color Color
        {
            get
            {
                return m_colorUI;
            }
            set
            {
                setColor(value);
                OnChanged(this, this, 0, "");
            }
        }
        /// <summary>
        /// Line pattern.
        /// </summary>
        [Description("Line pattern.")]
        [DefaultValue(LinePattern.Solid)]
        public LinePattern Pattern
        {
            get
            {
                return m_enumPattern;
            }
            set
            {
                m_enumPattern = value;
                OnChanged(this, this, 0, "");
            }
        }
        /// <summary>
        /// Pattern scale.
        /// </summary>
        [Description("Pattern scale.")]
        [DefaultValue(1)]
        public int PatternScale
        {
            get
            {
                return m_iPatternScale;
            }
            set
            {
                // Values below 1 are clamped: PatternScale = 0 or -5 stores 1, while 3 stores 3.
                if (value < 1) { m_iPatternScale = 1; }
                else { m_iPatternScale = value; }
                OnChanged(this, this, 0, "");
            }
        }
        #endregion
    }
}

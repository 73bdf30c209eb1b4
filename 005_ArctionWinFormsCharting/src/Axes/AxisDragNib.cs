/*
 * Defines two chart nodes that hold an axis drag nib's color, size and reversed flag: a 2D nib
 * with a 4 by 4 default size and a 3D nib with a 2 by 1 default size. Each nib keeps its color
 * twice. One copy is a System.Drawing.Color behind the public property, the other a non-serialized
 * rendering color, and SetColor keeps the two in step, including after deserialization. Every
 * public setter stores its value and then calls OnChanged so the owning node learns of the change.
 * The size objects are owned by the nib and disposed with it.
 */
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Drawing;
using System;
using System.Xml.Serialization;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.TypeConverters;
using Arction.WinForms.Charting.Extensions;

namespace Arction.WinForms.Charting.Axes
{
    /// <summary>
    /// Holds a drag and dropnib object.
    /// </summary>
    [Serializable]
    [TypeConverterAttribute(typeof(GeneralTypeConverter))]
    [Description("Axis drag nib represents a dragging area on the end of X or Y axis.")]
    public class AxisDragNib : ChartNode
    {
        /// <summary>
        /// Owned by this nib: created with this nib as owner and disposed in Dispose.
        /// </summary>
        internal SizeDoubleXY m_size = null;
        /// <summary>
        /// Not serialized; OnDeserialized rebuilds it from m_colorUI. The initializer runs before
        /// the constructor, so Construct reads this default to seed m_colorUI.
        /// </summary>
        [NonSerialized]
        internal Arction.RenderingDefinitions.ColorRD m_color = DefaultColors.AxisNibs2D.CopyToRenderingDefinitionColor();
        internal bool m_bReversed = false;
        /// <summary>
        /// Color returned by the public property; SetColor keeps it equal to m_color.
        /// </summary>
        internal System.Drawing.Color m_colorUI;

        /// <summary>
        /// Constructor
        /// </summary>
        public AxisDragNib()
            : this(null)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="owner"></param>
        public AxisDragNib(IChartNode owner)
            : base(owner)
        {
            Construct();
        }

        /// <summary>
        /// Construct properites..
        /// </summary>
        private void Construct()
        {
            // The size is created first, then m_colorUI is filled from the default m_color so both
            // color fields hold the same value.
            CreateSize();
            SetColor(m_color.CopyToDrawingColor());
        }

        /// <summary>
        /// Stores the color without change notification.
        /// </summary>
        /// <param name="color"></param>
        private void SetColor(System.Drawing.Color color)
        {
            m_colorUI = color;
            // The rendering color is always derived from the UI color, so the two never differ
            // after a set.
            m_color = m_colorUI.CopyToRenderingDefinitionColor();
        }

        /// <summary>
        /// Replaces the size with the default size.
        /// </summary>
        private void CreateSize()
        {
            // Any earlier size is disposed before it is replaced by the 4 by 4 default.
            if (m_size != null)
                m_size.Dispose();
            m_size = new SizeDoubleXY(this, 4, 4);
        }


        /// <summary>
        /// Color of the nib.
        /// Default color i dark orange.
        /// </summary>
        [Description("Nib color.")]
        [DefaultValue(typeof(System.Drawing.Color), "DarkOrange")]
        public System.Drawing.Color Color
        {
            get
            {
                return m_colorUI;
            }
            set
            {
                SetColor(value);
                OnChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Size of the nib.
        /// </summary>
        [Description("Nib size.")]
        public SizeDoubleXY Size
        {
            get
            {
                return m_size;
            }
            set
            {
                // Components are truncated to whole numbers and negatives become zero; for
                // example, width 3.7 and height -2 give a 3 by 0 size. A new SizeDoubleXY owned by
                // this nib is stored rather than the caller's object.
                int s = (int)value.m_dHeight;
                if (s < 0)
                    s = 0;
                int ss = (int)value.m_dWidth;
                if (ss < 0)
                    ss = 0;
                m_size = new SizeDoubleXY(this, ss, s);
                OnChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Set true if nib is drag / reversed.
        /// </summary>
        [Description("Nib move reversed.")]
        public bool Reversed
        {
            get
            {
                return m_bReversed;
            }
            set
            {
                m_bReversed = value;
                OnChanged(this, this, 0, "");
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_size != null)
                    m_size.Dispose();
            }
            // Cleared on both dispose paths, so a disposed nib no longer refers to its size.
            m_size = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Serialization ready.
        /// </summary>
        /// <param name="context"></param>
        [OnDeserialized()]
        protected void OnDeserialized(StreamingContext context)
        {
            // m_color was not serialized, so it is rebuilt here from the restored m_colorUI.
            SetColor(m_colorUI);
        }

        internal override bool OnOwnerChanged(IChartNodeInt owner)
        {
            // The size node is re-attached to this nib as well; the result is true if either call
            // returned true.
            bool b = base.OnOwnerChanged(owner);
            if (m_size != null)
                b |= m_size.OnOwnerChanged(this);
            return b;
        }

        public override string ToString()
        {
            return "";
        }

        internal override void OnChanged(object sender, object source, UInt32 flags, string strPropertyName)
        {
            // Passes this nib as the sender, whatever sender the caller gave.
            base.OnChanged(this, source, flags, strPropertyName);
        }
    }

    /// <summary>
    /// Same color handling as AxisDragNib, but the owner must be an Axis3DBase and the Size setter
    /// keeps the caller's object instead of copying it.
    /// </summary>
    [Serializable]
    [TypeConverterAttribute(typeof(GeneralTypeConverter))]
    [Description("Axis drag nib represents a dragging area on the both ends of axis.")]
    public class AxisDragNib3D : ChartNode
    {
        internal SizeDoubleXY m_size = null;
        [NonSerialized]
        internal Arction.RenderingDefinitions.ColorRD m_color = DefaultColors.AxisNibs3D.CopyToRenderingDefinitionColor();
        internal bool m_bReversed = false;
        internal System.Drawing.Color m_colorUI;

        /// <summary>
        /// Constructor
        /// </summary>
        public AxisDragNib3D()
            : this(null)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="owner"></param>
        public AxisDragNib3D(Axis3DBase owner)
            : base(owner)
        {
            Construct();
        }

        /// <summary>
        /// Construct properites..
        /// </summary>
        protected void Construct()
        {
            // Default 2 by 1 size, owned by this nib.
            m_size = new SizeDoubleXY(this, 2, 1);
            SetColor(m_color.CopyToDrawingColor());
        }

        /// <summary>
        /// Stores the color without change notification.
        /// </summary>
        /// <param name="color"></param>
        private void SetColor(System.Drawing.Color color)
        {
            m_colorUI = color;
            m_color = m_colorUI.CopyToRenderingDefinitionColor();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_size != null)
                    m_size.Dispose();
            }
            m_size = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Nib rendered size.
        /// </summary>
        [Description("Nib size.")]
        public SizeDoubleXY Size
        {
            get
            {
                return m_size;
            }
            set
            {
                // Stores the caller's instance itself. Negative components are clamped to zero on
                // that same object, so the caller sees the change, and it is re-parented to this
                // nib. A null value is replaced by a fresh 2 by 1 default.
                m_size = value;

                if (m_size != null)
                {
                    if (m_size.m_dHeight < 0)
                        m_size.m_dHeight = 0;
                    if (m_size.m_dWidth < 0)
                        m_size.m_dWidth = 0;

                    m_size.OnOwnerChanged(this);
                }
                else
                {
                    m_size = new SizeDoubleXY(this, 2, 1);
                }

                OnChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Set true if nib is drag / reversed.
        /// </summary>
        [Description("Nib move reversed.")]
        public bool Reversed
        {
            get
            {
                return m_bReversed;
            }
            set
            {
                m_bReversed = value;
                OnChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Color of the nib.
        /// </summary>
        [Description("Nib color.")]
        [DefaultValue(typeof(System.Drawing.Color), "Sienna")]
        public System.Drawing.Color Color
        {
            get
            {
                return m_colorUI;
            }
            set
            {
                SetColor(value);
                OnChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Serialization ready.
        /// </summary>
        /// <param name="context"></param>
        [OnDeserialized()]
        protected void OnDeserialized(StreamingContext context)
        {
            // Rebuilds the non-serialized rendering color from the restored m_colorUI.
            SetColor(m_colorUI);
        }

        public override string ToString()
        {
            return "";
        }
    }
}

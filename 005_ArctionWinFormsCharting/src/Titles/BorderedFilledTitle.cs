/*
 * Gives a title a border and a background fill, each held as a child node that this object
 * creates, re-parents, replaces and disposes. Construction builds the fill and then the border,
 * both with style None. Derived classes can override CreateFill and CreateBorder to change those
 * defaults. Assigning null to Border or Fill builds a new default instead of storing null, and
 * SetOwner rebuilds both when the border is missing. After deserialization, the render colours are
 * recomputed from the serialized UI colours and the cached DIP size is reset to NaN.
 */
namespace Arction.WinForms.Charting.Titles{
    using System;
    using System.Runtime.Serialization;
    using System.ComponentModel;
    using Arction.WinForms.Charting;

    /// <summary>
    /// Bordered, filled title. Used for creating titles with borders and fill
    /// </summary>
    [Serializable()]
    [System.ComponentModel.TypeConverterAttribute(typeof(Arction.WinForms.Charting.TypeConverters.GeneralTypeConverter))]
    [System.ComponentModel.Description("Bordered, filled title. Used for creating titles with borders and fill.")]
    public class BorderedFilledTitle : TitleBase
    {
        internal Border m_border;
        internal Fill m_fill;

        /// <summary>
        /// Runs after deserialization. It recomputes the border and fill render colours from their
        /// UI colours and resets m_sizeDIP, which is not restored because it is non-serialized and
        /// field initializers do not run during deserialization.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized()]
        protected void OnDeserialized(StreamingContext context)
        {
            m_sizeDIP = new DualUnitSize(double.NaN, double.NaN);
            m_border.m_color1RD = ExtensionsClass.GetRenderColor(m_border.m_color1UI);
            m_border.m_color2RD = ExtensionsClass.GetRenderColor(m_border.m_color2UI);
            m_fill.m_colorRD = ExtensionsClass.GetRenderColor(m_fill.m_colorUI);
            m_fill.m_colorGradientRD = ExtensionsClass.GetRenderColor(m_fill.m_colorGradientUI);
        }

        #region Constructors

        /// <summary>
        /// Construct with default settings.
        /// </summary>
        public BorderedFilledTitle()
            : this(null)
        {
        }

        /// <summary>
        /// Construct with default settings and specific owner.
        /// </summary>
        /// <param name="owner">Owner.</param>
        public BorderedFilledTitle(IChartNode owner)
            : this(owner, InitType.Default)
        {
        }
        #endregion

        #region Construction

        /// <summary>
        /// Starts as NaN by NaN and is set back to that in OnDeserialized.
        /// </summary>
        [NonSerialized]
        internal DualUnitSize m_sizeDIP = new DualUnitSize(double.NaN, double.NaN);

        /// <summary>
        /// Construct with default settings and specific owner.
        /// </summary>
        /// <param name="owner">Owner.</param>
        /// <param name="type">Creator attribute.</param>
        internal BorderedFilledTitle(IChartNode owner, InitType type)
            : base(owner, type)
        {
            // Runs after the base constructor, so fill and border exist before any derived
            // constructor body runs.
            Construct();
        }

        /// <summary>
        /// Fill and border are disposed only when disposing is true, but both references are
        /// cleared in either case before the base releases its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_fill != null)
                {
                    m_fill.Dispose();
                }
                if (m_border != null)
                {
                    m_border.Dispose();
                }
            }
            m_border = null;
            m_fill = null;
            base.Dispose(disposing);
        }

        private void Construct()
        {
            // Fill is created before border; SetOwner repeats the same order when it rebuilds
            // them.
            CreateFill();
            CreateBorder();
        }

        /// <summary>
        /// Creates the fill.
        /// </summary>
        protected virtual void CreateFill()
        {
            if (m_fill != null)
            {
                m_fill.Dispose();
            }
            m_fill = new Fill(this);
            // The fill defaults to white and gray at alpha 120 with gradient direction 270, but
            // its style stays None.
            ChartTools.SetColorRD(ref m_fill.m_colorRD, Arction.RenderingDefinitions.ColorRD.FromArgb(120, Arction.RenderingDefinitions.ColorRD.White), ref m_fill.m_colorUI);
            ChartTools.SetColorRD(ref m_fill.m_colorGradientRD, Arction.RenderingDefinitions.ColorRD.FromArgb(120, Arction.RenderingDefinitions.ColorRD.Gray), ref m_fill.m_colorGradientUI);
            m_fill.m_dGradientDirection = 270.0;
            m_fill.m_enumStyle = RectFillStyle.None;
        }

        /// <summary>
        /// Creates the border.
        /// </summary>
        protected virtual void CreateBorder()
        {
            if (m_border != null)
            {
                m_border.Dispose();
            }
            // The border is given width 3 with silver and black at alpha 180, yet its style starts
            // as None.
            m_border = new Border(this);
            m_border.m_style = BorderType.None;
            m_border.m_dWidth = 3;
            ChartTools.SetColorRD(ref m_border.m_color1RD, Arction.RenderingDefinitions.ColorRD.FromArgb(180, Arction.RenderingDefinitions.ColorRD.Silver), ref m_border.m_color1UI);
            ChartTools.SetColorRD(ref m_border.m_color2RD, Arction.RenderingDefinitions.ColorRD.FromArgb(180, Arction.RenderingDefinitions.ColorRD.Black), ref m_border.m_color2UI);
        }
        #endregion

        /// <summary>
        /// The same instance is kept and re-parented, and a different one disposes the old border
        /// first. With null, the old border is disposed and CreateBorder builds a new default, so
        /// Border is not left null.
        /// </summary>
        private void SetBorder(Border value)
        {
            if (m_border != null && (object)m_border != (object)value)
            {
                m_border.Dispose();
            }
            m_border = value;
            if (m_border != null)
            { m_border.SetOwner(this); }
            else
            {
                CreateBorder();
            }
        }

        /// <summary>
        /// Unlike SetBorder, assigning the instance already held does nothing here, not even
        /// re-parenting. Otherwise the old fill is disposed, and null is replaced by a new default
        /// fill.
        /// </summary>
        private void SetFill(Fill value)
        {
            if ((object)m_fill != (object)value)
            {
                if (m_fill != null)
                {
                    m_fill.Dispose();
                }
                m_fill = value;
                if (m_fill != null)
                { m_fill.SetOwner(this); }
                else
                {
                    CreateFill();
                }
            }
        }

        /// <summary>
        /// Clears the fill's cached draw data before the base frees its own.
        /// </summary>
        internal override void FreeDrawData()
        {
            if (m_fill != null)
            {
                m_fill.ClearDrawData();
            }
            base.FreeDrawData();
        }

        /// <summary>
        /// Records the mouse position at drag start and the offset from the mouse to the title
        /// rectangle's centre. Example: with rect X 100 and Width 50 and the mouse at X 110, the X
        /// offset is (100 + 25) - 110 = 15, and a later mouse X plus 15 gives the centre.
        /// </summary>
        protected override void SetItemDragStartPosition()
        {
            base.SetItemDragStartPosition();

            m_iDragStartX = m_iMouseX;
            m_iDragStartY = m_iMouseY;
            m_iDragOffsetX = (int)(m_rectTitle.X + (m_rectTitle.Width / 2)) - m_iMouseX;
            m_iDragOffsetY = (int)(m_rectTitle.Y + (m_rectTitle.Height / 2)) - m_iMouseY;
            
        }        
        
        /// <summary>
        /// Set in SetItemDragStartPosition and not serialized.
        /// </summary>
        [NonSerialized()]
        internal int m_iDragOffsetX;
        [NonSerialized()]
        internal int m_iDragOffsetY;


        /// <summary>
        /// A null border is taken to mean the children are missing, so both fill and border are
        /// recreated and a change is reported. Otherwise the border and any non-null fill are
        /// re-parented. A null fill with a present border is skipped rather than recreated.
        /// </summary>
        internal override bool SetOwner(IChartNodeInt value)
        {
            bool bRes = base.SetOwner(value);
            if (m_border == null)
            {
                CreateFill();
                CreateBorder();
                bRes = true;
            }
            else
            {
                bRes |= m_border.SetOwner(this);
                if (m_fill != null)
                {
                    bRes |= m_fill.SetOwner(this);
                }

            }
            return bRes;
        }

        #region Properties

        /// <summary>
        /// Border around the object.
        /// </summary>
        [System.ComponentModel.Description("Border around the object.")]
        public Border Border
        {
            get
            {
                return m_border;
            }
            set
            {
                // SetBorder runs before the notification, so listeners see the new or rebuilt
                // border.
                SetBorder(value);
                InvokeValueChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Fill.
        /// </summary>
        [System.ComponentModel.Description("Fill.")]
        public Fill Fill
        {
            get
            {
                return m_fill;
            }
            set
            {
                // SetFill runs before the notification; the notification is raised even when the
                // same instance is assigned.
                SetFill(value);
                InvokeValueChanged(this, this, 0u, "");
            }
        }

        #endregion
    }
}

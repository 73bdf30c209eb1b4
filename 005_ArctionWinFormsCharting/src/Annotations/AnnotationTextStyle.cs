/*
 * Holds the text appearance of an annotation: font, visibility, alignments, color and shadow. The
 * font is kept both as a System.Drawing.Font (FontRef) and as a SharedFont, and the color both as
 * a UI color and a render color, with each pair set together. Each public setter ends with
 * SetModified so that owners see the change. Fields marked non-serialized are rebuilt from the
 * serialized ones in OnDeserialized, and the owner's view type picks the default font.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Versioning;

using Arction.WinForms.Charting;
using Arction.WinForms.Charting.Views;
using Arction.WinForms.Charting.LCErrors;
using Arction.WinForms.Charting.Annotations;
using Arction.WinForms.Charting.Views.ViewXY;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.TypeConverters;
using Arction.RenderingDefinitions;

namespace Arction.WinForms.Charting.Annotations
{
    /// <summary>
    /// Annotation text style.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Annotation text style.")]
    public class AnnotationTextStyle : ChartNode
    {
        #region Fields

        /// <summary>
        /// Shadow owned by this style. A replaced instance is disposed, and null is replaced by a
        /// new default shadow.
        /// </summary>
        internal TextShadow m_shadow;

        #endregion

        #region Constructors

        /// <summary>
        /// Chains to a null owner and the ViewXY view type.
        /// </summary>
        public AnnotationTextStyle() : this(null)
        {
        }

        public AnnotationTextStyle(AnnotationBase owner) : this(owner, eViewType.ViewXY)
        {
        }

        internal AnnotationTextStyle(AnnotationBase owner, eViewType enumOwnerType)
            : base(owner)
        {
            // The view type is stored before Init because InitFont uses it to pick the default
            // font.
            m_enumOwnerType = enumOwnerType;
            Init();
        }

        private void Init()
        {
            InitFont();
            InitShadow();
            InitColor(Color.Black);
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Releases resources
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The font and shadow are disposed only on the managed path, while all three
            // references are cleared on both paths.
            if (disposing)
            {
                if (this.FontRef != null)
                {
                    this.FontRef.Dispose();
                }

                if (m_shadow != null)
                {
                    m_shadow.Dispose();
                }
            }

            this.FontRef = null;
            // The shared font is only dereferenced here, not disposed.
            m_fontShared = null;
            m_shadow = null;

            base.Dispose(disposing);
        }

        #endregion

        #region Font
        private System.Drawing.Font m_ifontRef;
        internal System.Drawing.Font FontRef
        {
            get
            {
                return m_ifontRef;
            }
            set
            {
                m_ifontRef = value;
            }
        }

        /// <summary>
        /// Title font.
        /// </summary>
        [Description("Title font.")]
        public System.Drawing.Font Font
        {
            get { return FontRef; }
            set
            {
                // Assigning the current instance only raises the modification, so the font in use
                // is not disposed.
                if (value != null && value == FontRef)
                {
                    SetModified(this, this, 0, "");
                    return;
                }
                // The shared font is taken from the new value first. The value then becomes
                // FontRef after the previous one is disposed.
                SetFontSharedInternal(value.GetSharedFont());
                if (value != null)
                {
                    if (FontRef != null)
                    {
                        FontRef.Dispose();
                    }
                    FontRef = value;
                }
                SetModified(this, this, 0, "");
            }
        }
        #endregion

        #region Visible

        /// <summary>
        /// Defines if text is visible or not.
        /// </summary>
        [Description("Defines if text is visible or not.")]
        [DefaultValue(true)]
        public bool Visible
        {
            get { return m_bVisible; }
            set { m_bVisible = value; SetModified(this, this, 0, ""); }
        }
        /// <summary>
        /// Initial value matches the declared DefaultValue of true.
        /// </summary>
        internal bool m_bVisible = true;

        #endregion

        #region VerticalAlign

        /// <summary>
        /// Vertical alignment.
        /// </summary>
        [Description("Vertical alignment.")]
        [DefaultValue(AlignmentVertical.Center)]
        public AlignmentVertical VerticalAlign
        {
            get { return m_enumVertAlign; }

            set { m_enumVertAlign = value; SetModified(this, this, 0, ""); }
        }
        internal AlignmentVertical m_enumVertAlign = AlignmentVertical.Center;

        #endregion

        #region HorizontalAlign

        /// <summary>
        /// Horizontal alignment.
        /// </summary>
        [Description("Horizontal alignment.")]
        [DefaultValue(AlignmentHorizontal.Center)]
        public AlignmentHorizontal HorizAlign
        {
            get { return m_enumHorizAlign; }

            set { m_enumHorizAlign = value; SetModified(this, this, 0, ""); }
        }
        internal AlignmentHorizontal m_enumHorizAlign = AlignmentHorizontal.Center;

        #endregion

        #region Color

        /// <summary>
        /// Color
        /// </summary>
        [Description("Color.")]
        [DefaultValue(typeof(Color), "Black")]
        public Color Color
        {
            get { return m_colorUI; }
            // InitColor keeps the UI color and the render color in step.
            set { InitColor(value); SetModified(this, this, 0, ""); }
        }



        /// <summary>
        /// The only serialized color field. m_colorNeutral is rebuilt from it.
        /// </summary>
        internal Color m_colorUI;
        #endregion

        #region Shadow

        /// <summary>
        /// Shadow below the text.
        /// </summary>
        [Description("Shadow below the text.")]
        public TextShadow Shadow
        {
            get { return m_shadow; }
            set { SetShadow(value); SetModified(this, this, 0, ""); }
        }

        #endregion

        #region MultiLineTextAlignment

        /// <summary>
        /// Horizontal multi-line text alignment
        /// </summary>
        [Description("Multi-line text horizontal alignment.")]
        [DefaultValue(AlignmentHorizontal.Left)]
        public AlignmentHorizontal MultiLineTextHorizontalAlign
        {
            get { return m_textAlignmentMultiLine; }
            set { m_textAlignmentMultiLine = value; SetModified(this, this, 0, ""); }
        }
        internal AlignmentHorizontal m_textAlignmentMultiLine = AlignmentHorizontal.Left;

        #endregion

        #region Internals

        /// <summary>
        /// Render form of m_colorUI. It is not serialized and is rebuilt in OnDeserialized.
        /// </summary>
        [NonSerialized]
        internal Arction.RenderingDefinitions.ColorRD m_colorNeutral;

        /// <summary>
        /// Shared form of FontRef. It is not serialized and is rebuilt from FontRef after
        /// deserialization.
        /// </summary>
        [NonSerialized]
        internal SharedFont m_fontShared;

        /// <summary>
        /// Chooses which default annotation font InitFont requests.
        /// </summary>
        [NonSerialized]
        internal eViewType m_enumOwnerType = eViewType.ViewXY;
        #endregion

        #region Serialization

        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // Rebuilds the two non-serialized derived fields from the serialized color and font.
            m_colorNeutral = m_colorUI.ToRdColor();
            m_fontShared = this.FontRef.GetSharedFont();
        }

        #endregion

        #region ChartNode

        internal override bool PrepareForRendering(IChartNodeInt expectedOwner)
        {
            // The shadow's change flag is OR-ed into the base result, so a shadow change alone
            // marks the style as changed.
            bool bIsChanged = base.PrepareForRendering(expectedOwner);
            if (m_shadow != null)
            {
                bIsChanged |= m_shadow.PrepareForRendering(this);
            }
            return bIsChanged;
        }

        #endregion

        #region ToString

        public override string ToString()
        {
            return "";
        }

        #endregion

        #region Setters

        /// <summary>
        /// Takes the default shared font for the owner view type, disposes the current FontRef, and
        /// creates a new system font from the shared font with this style as owner.
        /// </summary>
        private void InitFont()
        {
            m_fontShared = DefaultFonts.GetAnnotationFont(m_enumOwnerType);
            if (FontRef != null)
            {
                FontRef.Dispose();
            }
            FontRef = m_fontShared.ToSystemFont(this);
        }

        private void InitShadow()
        {
            if (m_shadow != null)
            {
                m_shadow.Dispose();
            }
            m_shadow = new TextShadow(this);
        }

        /// <summary>
        /// Stores the shared font and disposes the current FontRef. A null shared font falls back
        /// to InitFont, which recreates both forms.
        /// </summary>
        private void SetFontSharedInternal(SharedFont sf)
        {
            m_fontShared = sf;
            if (FontRef != null)
            {
                FontRef.Dispose();
            }

            if (m_fontShared == null)
            {
                InitFont();
            }
        }

        /// <summary>
        /// Both color fields are set together here, so they cannot drift apart.
        /// </summary>
        private void InitColor(Color color)
        {
            m_colorUI = color;
            m_colorNeutral = m_colorUI.ToRdColor();
        }

        /// <summary>
        /// The old shadow is disposed only if it is a different instance. The new one is prepared
        /// with this style as owner, and null is replaced by a default shadow.
        /// </summary>
        private void SetShadow(TextShadow shadow)
        {
            if (m_shadow != null)
            {
                if (m_shadow != shadow)
                {
                    m_shadow.Dispose();
                }
            }

            m_shadow = shadow;

            if (m_shadow != null)
            {
                m_shadow.PrepareForRendering(this);
            }
            else
            {
                InitShadow();
            }
        }        

        #endregion
    }
}

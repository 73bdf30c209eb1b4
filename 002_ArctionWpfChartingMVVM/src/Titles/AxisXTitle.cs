/*
 * Defines the X-axis title: every constructor funnels into the internal one, which runs the base
 * constructor and then Init_AxisXTitle to overwrite inherited defaults with X-axis ones (text,
 * bottom/center alignment, distance 25, angle 0, its own font and a drop shadow). Init_AxisXTitle
 * writes the backing fields first and only then mirrors them into the dependency properties with
 * SetCurrentValue. Later changes flow the other way: a dependency property change callback copies
 * the new alignment into its backing field and calls ApplyChanges, skipping both when the field
 * already holds that value.
 */
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.RenderingDefinitions;
using System;
using System.ComponentModel;
using System.Windows;

namespace Arction.Wpf.ChartingMVVM.Titles
{
    /// <summary>
    /// X-axis title.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("X-axis title.")]
    public class AxisXTitle : AxisTitle
    {
        /// <summary>
        /// These initializers run before any constructor body; Init_AxisXTitle, reached from every
        /// constructor, then replaces Center with Bottom for the vertical alignment.
        /// </summary>
        internal XAxisTitleAlignmentVertical m_enumVertAlign = XAxisTitleAlignmentVertical.Center;
        internal XAxisTitleAlignmentHorizontal m_enumHorizAlign = XAxisTitleAlignmentHorizontal.Center;

        #region DependencyProperty registration

        /// <summary>Identifies the <see cref="AxisXTitle.VerticalAlign"/> dependency property.</summary>
        public static readonly DependencyProperty VerticalAlignProperty = DependencyProperty.Register(
            nameof(AxisXTitle.VerticalAlign),
            typeof(XAxisTitleAlignmentVertical),
            typeof(AxisXTitle),
            new PropertyMetadata(XAxisTitleAlignmentVertical.Center, PropChanged_VerticalAlign));

        /// <summary>Identifies the <see cref="AxisXTitle.HorizontalAlign"/> dependency property.</summary>
        public static readonly DependencyProperty HorizontalAlignProperty = DependencyProperty.Register(
            nameof(AxisXTitle.HorizontalAlign),
            typeof(XAxisTitleAlignmentHorizontal),
            typeof(AxisXTitle),
            new PropertyMetadata(XAxisTitleAlignmentHorizontal.Center, PropChanged_HorizAlign));
        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor. Owner must be set before using.
        /// </summary>
        public AxisXTitle() : this(null, ctor.AxisXTitle)
        {
        }

        /// <summary>
        /// Constructor with specified owner.
        /// </summary>
        public AxisXTitle(IChartNode owner) : this(owner, ctor.AxisXTitle)
        {
        }

        /// <summary>
        /// The base constructor runs first, so anything it set up (font, shadow, angle) is replaced
        /// by Init_AxisXTitle below.
        /// </summary>
        internal AxisXTitle(IChartNode owner, ctor eInteralConstruction) : base(
            owner, eInteralConstruction)
        {
            // Called last so the X-axis defaults win over those the base constructor set.
            Init_AxisXTitle();
        }

        /// <summary>
        /// Order matters here: fields are assigned before SetCurrentValue, so the change callbacks
        /// of this class find the field equal to the new value and return early. For example
        /// SetCurrentValue(VerticalAlignProperty, Bottom) reaches PropChanged_VerticalAlign, sees
        /// m_enumVertAlign == Bottom and skips ApplyChanges.
        /// </summary>
        internal void Init_AxisXTitle()
        {
            //default text
            m_strTitleText = "X-Axis";

            //set default alignment
            m_enumVertAlign = XAxisTitleAlignmentVertical.Bottom;
            m_enumHorizAlign = XAxisTitleAlignmentHorizontal.Center;

            //set default distance from axis
            m_iDistanceFromAxis = 25;
                
            //init angle
            m_dAngle = 0.0;
            // The base constructor may already have created a font reference; it is disposed
            // before being replaced.
            if (m_fontRef != null)
            {
                m_fontRef.Dispose();
            }

            //font - create new instance of font owned by this title
            m_Font = RenderSettings.GetNewFontRef(ctor.AxisXTitle);
            // m_fontRef is the instance handed to FontProperty below, with this title passed as
            // its owner.
            m_fontRef = m_Font.Duplicate(this);

            //shadow color
            ChartTools.CalcColorWithAlpha(ref m_shadow.m_colorUI,
                m_Color.CalculateGradient(ColorRD.FromArgb(200, 0, 0, 0), 90.0).ToColor(),
                ref m_shadow.m_Color);

            //default shadow
            m_shadow.m_style = TextShadowStyle.DropShadow;
            // Offset of 1 in both X and Y for the drop shadow.
            m_shadow.m_offset.m_iX = 1;
            m_shadow.m_offset.m_iY = 1;

            //make title visible
            m_bVisible = true;
            
            //............update the 'backing' mechanism the DependencyObject uses under the hood
            this.SetCurrentValue(TitleBase.TextProperty, m_strTitleText);
            this.SetCurrentValue(AngleProperty, m_dAngle);
            this.SetCurrentValue(FontProperty, m_fontRef); //changes property without raising changed event
            this.SetCurrentValue(ColorProperty, m_colorUI);
            m_shadow.SetCurrentValue(TextShadow.DropColorProperty, m_shadow.m_colorUI);
            m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_shadow.m_style);
            // The offset's fields were written directly above, so they are pushed out with
            // FlushChanges instead of SetCurrentValue.
            m_shadow.m_offset.FlushChanges();
            this.SetCurrentValue(TitleBase.VisibleProperty, m_bVisible);
            this.SetCurrentValue(VerticalAlignProperty, m_enumVertAlign);
            this.SetCurrentValue(HorizontalAlignProperty, m_enumHorizAlign);
            // Publishes the distance of 25 set above.
            this.SetCurrentValue(AxisTitle.DistanceToAxisProperty, m_iDistanceFromAxis);
        }
        #endregion

        #region DependencyProperties property set wrappers

        #region VerticalAlign

        /// <summary>
        /// Casts, compares with the backing field and returns when unchanged, so setting the same
        /// alignment twice triggers no ApplyChanges.
        /// </summary>
        static void PropChanged_VerticalAlign(DependencyObject depObjCurrent,
            DependencyPropertyChangedEventArgs e)
        {
            AxisXTitle current = (AxisXTitle)depObjCurrent;
            XAxisTitleAlignmentVertical newValue = (XAxisTitleAlignmentVertical)e.NewValue;

            if (current.m_enumVertAlign == newValue)
            {
                return;
            }
            current.m_enumVertAlign = newValue;
            // Only runs when the value really changed.
            current.ApplyChanges(0, null);
        }

        /// <summary>
        /// Gets or sets vertical alignment.
        /// Value is ignored, if XAxisTitleAutoPlacement
        /// is enabled.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets vertical alignment. Value is ignored, if XAxisTitleAutoPlacement is enabled. " +
                         "This is a dependency property.")]
        [DefaultValue(XAxisTitleAlignmentVertical.Center)]
        public XAxisTitleAlignmentVertical VerticalAlign
        {
            // Reads the dependency property, not m_enumVertAlign; the two agree once the change
            // callback has run.
            get { return (XAxisTitleAlignmentVertical)GetValue(VerticalAlignProperty); }
            set { SetValue(VerticalAlignProperty, value); }
        }

        #endregion

        #region HorizontalAlign

        /// <summary>
        /// Same pattern as PropChanged_VerticalAlign, applied to the horizontal alignment field.
        /// </summary>
        static void PropChanged_HorizAlign(DependencyObject depObjCurrent,
            DependencyPropertyChangedEventArgs e)
        {
            AxisXTitle current = (AxisXTitle)depObjCurrent;
            XAxisTitleAlignmentHorizontal newValue = (XAxisTitleAlignmentHorizontal)e.NewValue;

            if (current.m_enumHorizAlign == newValue)
            {
                return;
            }
            current.m_enumHorizAlign = newValue;
            current.ApplyChanges(0, null);
        }

        /// <summary>
        /// Gets or sets horizontal alignment.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets horizontal alignment. This is a dependency property.")]
        [DefaultValue(AlignmentHorizontal.Center)]
        public XAxisTitleAlignmentHorizontal HorizontalAlign
        {
            get { return (XAxisTitleAlignmentHorizontal)GetValue(HorizontalAlignProperty); }
            // Setting a value fires PropChanged_HorizAlign, which updates m_enumHorizAlign and
            // calls ApplyChanges.
            set { SetValue(HorizontalAlignProperty, value); }
        }

        #endregion

        #endregion

        #region Freezable

        /// <summary>
        /// Creates a new instance of the Freezable.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            // Uses the parameterless constructor, so the new instance starts with the X-axis
            // defaults from Init_AxisXTitle.
            return new AxisXTitle();
        }
        #endregion

    }
}

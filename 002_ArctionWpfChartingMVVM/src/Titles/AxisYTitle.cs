/*
 * Defines the Y-axis title: all constructors chain to the internal one, which runs the base
 * constructor and then Init_AxisYTitle to set Y-axis defaults (text, 90 degree angle, its own
 * font, a 1-by-1 drop shadow, distance 40, left/center alignment). Init_AxisYTitle assigns the
 * backing fields first and then mirrors them into the dependency properties with SetCurrentValue.
 * Afterwards, alignment changes made through the dependency properties reach the backing fields
 * via the change callbacks, which call ApplyChanges only when the value differs from the field.
 */
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.RenderingDefinitions;
using System;
using System.ComponentModel;
using System.Windows;

namespace Arction.Wpf.ChartingMVVM.Titles
{
    /// <summary>
    /// Y-axis title.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Y-axis title.")]
    public class AxisYTitle : AxisTitle
    {
        /// <summary>Identifies the <see cref="AxisYTitle.VerticalAlign"/> dependency property.</summary>
        public static readonly DependencyProperty VerticalAlignProperty = DependencyProperty.Register(
            nameof(AxisYTitle.VerticalAlign),
            typeof(YAxisTitleAlignmentVertical),
            typeof(AxisYTitle),
            new PropertyMetadata(YAxisTitleAlignmentVertical.Center, PropChanged_VerticalAlign));
        /// <summary>Identifies the <see cref="AxisYTitle.HorizontalAlign"/> dependency property.</summary>
        public static readonly DependencyProperty HorizontalAlignProperty = DependencyProperty.Register(
            nameof(AxisYTitle.HorizontalAlign),
            typeof(YAxisTitleAlignmentHorizontal),
            typeof(AxisYTitle),
            new PropertyMetadata(YAxisTitleAlignmentHorizontal.Center, PropChanged_HorizAlign));

        #region Constructors

        /// <summary>
        /// Default constructor. Owner must be set before using.
        /// </summary>
        public AxisYTitle() : this(null, ctor.AxisYTitle)
        {
        }

        /// <summary>
        /// Constructor with specified owner.
        /// </summary>
        public AxisYTitle(IChartNode owner) : this(owner, ctor.AxisYTitle)
        {
        }

        /// <summary>
        /// Field initializers run before any constructor body; Init_AxisYTitle later replaces the
        /// horizontal Center with Left.
        /// </summary>
        internal YAxisTitleAlignmentVertical m_enumVertAlign = YAxisTitleAlignmentVertical.Center;
        internal YAxisTitleAlignmentHorizontal m_enumHorizAlign = YAxisTitleAlignmentHorizontal.Center;
        /// <summary>
        /// The base constructor runs before Init_AxisYTitle, so the Y-axis defaults replace
        /// whatever the base constructor set.
        /// </summary>
        internal AxisYTitle(IChartNode owner, ctor eInteralConstruction) : base(
            owner, eInteralConstruction)
        {
            Init_AxisYTitle();
        }

        /// <summary>
        /// Fields are set before the SetCurrentValue calls so the alignment callbacks find equal
        /// values and return without calling ApplyChanges during construction.
        /// </summary>
        internal void Init_AxisYTitle()
        {
            //default text
            m_strTitleText = "Y-Axis";

            //init angle
            m_dAngle = 90.0;
            // Disposes any font reference created earlier, for example by the base constructor,
            // before replacing it.
            if (m_fontRef != null)
            {
                m_fontRef.Dispose();
            }

            //font - create new instance of font owned by this title
            m_Font = RenderSettings.GetNewFontRef(ctor.AxisYTitle);
            // m_fontRef, with this title passed as owner, is the instance published to
            // FontProperty below.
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

            //default distance from axis
            m_iDistanceFromAxis = 40;

            //default alignment
            m_enumHorizAlign = YAxisTitleAlignmentHorizontal.Left;                
            // Matches the field initializer, so only the horizontal default differs from it.
            m_enumVertAlign = YAxisTitleAlignmentVertical.Center;

            //............update the 'backing' mechanism the DependencyObject uses under the hood
            this.SetCurrentValue(TitleBase.TextProperty, m_strTitleText);
            // Publishes the 90 degree angle set above.
            this.SetCurrentValue(TitleBase.AngleProperty, m_dAngle);
            this.SetCurrentValue(TitleBase.FontProperty, m_fontRef); //changes property without raising changed event
            this.SetCurrentValue(TitleBase.ColorProperty, m_colorUI);
            m_shadow.SetCurrentValue(TextShadow.DropColorProperty, m_shadow.m_colorUI);
            m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_shadow.m_style);
            // The offset's fields were written directly, so FlushChanges is used in place of
            // SetCurrentValue.
            m_shadow.m_offset.FlushChanges();
            // Publishes the distance of 40 set above.
            this.SetCurrentValue(AxisTitle.DistanceToAxisProperty, m_iDistanceFromAxis);
            // Sets Left; PropChanged_HorizAlign sees m_enumHorizAlign already Left and returns.
            this.SetCurrentValue(HorizontalAlignProperty, m_enumHorizAlign);
            this.SetCurrentValue(VerticalAlignProperty, m_enumVertAlign);
        }
        #endregion

        #region DependencyProperties property set wrappers

        #region VerticalAlign

        /// <summary>
        /// Casts, compares with m_enumVertAlign and returns when equal, so repeated identical sets
        /// do no work.
        /// </summary>
        static void PropChanged_VerticalAlign(DependencyObject depObjCurrent,
            DependencyPropertyChangedEventArgs e)
        {
            AxisYTitle current = (AxisYTitle)depObjCurrent;
            YAxisTitleAlignmentVertical newValue = (YAxisTitleAlignmentVertical)e.NewValue;

            if (current.m_enumVertAlign == newValue)
            {
                return;
            }
            current.m_enumVertAlign = newValue;
            // Reached only on a real change.
            current.ApplyChanges(0, null);
        }

        /// <summary>
        /// Gets or sets vertical alignment.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets vertical alignment. This is a dependency property.")]
        [DefaultValue(YAxisTitleAlignmentVertical.Center)]
        public YAxisTitleAlignmentVertical VerticalAlign
        {
            // Reads the dependency property; m_enumVertAlign mirrors it after the callback runs.
            get { return (YAxisTitleAlignmentVertical)GetValue(VerticalAlignProperty); }
            set { SetValue(VerticalAlignProperty, value); }
        }

        #endregion

        #region HorizontalAlign

        /// <summary>
        /// Same compare, store and ApplyChanges pattern as PropChanged_VerticalAlign, for the
        /// horizontal field.
        /// </summary>
        static void PropChanged_HorizAlign(DependencyObject depObjCurrent,
            DependencyPropertyChangedEventArgs e)
        {
            AxisYTitle current = (AxisYTitle)depObjCurrent;
            YAxisTitleAlignmentHorizontal newValue = (YAxisTitleAlignmentHorizontal)e.NewValue;

            if (current.m_enumHorizAlign == newValue)
            {
                return;
            }
            current.m_enumHorizAlign = newValue;
            current.ApplyChanges(0, null);
        }

        /// <summary>
        /// Gets or sets horizontal alignment.
        /// Value is ignored, if YAxisTitleAutoPlacement
        /// is enabled.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets horizontal alignment. Value is ignored, if YAxisTitleAutoPlacement is enabled. " +
                         "This is a dependency property.")]
        [DefaultValue(YAxisTitleAlignmentHorizontal.Center)]
        public YAxisTitleAlignmentHorizontal HorizontalAlign
        {
            // Returns the dependency property value, which after construction is Left rather than
            // the registered Center.
            get { return (YAxisTitleAlignmentHorizontal)GetValue(HorizontalAlignProperty); }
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
            // Uses the parameterless constructor, so the new instance starts with the Y-axis
            // defaults from Init_AxisYTitle.
            return new AxisYTitle();
        }
        #endregion
    }
}

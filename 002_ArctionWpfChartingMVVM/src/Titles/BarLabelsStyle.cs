using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.RenderingDefinitions;
using System;
using System.ComponentModel;
using System.Windows;

namespace Arction.Wpf.ChartingMVVM.Titles
{
    /// <summary>
    /// Bar series bars title style.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Bar series bars title style.")]
    public class BarLabelsStyle : BorderedFilledTitle
    {
        /// <summary>
        /// These defaults match the registration metadata, so the first assignment of BarCenter is
        /// a no-op.
        /// </summary>
        internal BarsTitleVerticalAlign m_enumVertAlign = BarsTitleVerticalAlign.BarCenter;
        internal BarsTitleHorizontalAlign m_enumHorizAlign = BarsTitleHorizontalAlign.BarCenter;
        /// <summary>
        /// Defaults to false, which matches OutsideProperty.
        /// </summary>
        internal bool m_bOutside;
        /// <summary>
        /// Never null after construction. Init_ThisProps always creates an owned (0, 0) point.
        /// </summary>
        internal PointIntXY m_offset;
        /// <summary>
        /// Mirrors the registered default of 2 pixels.
        /// </summary>
        internal int m_iDistance = 2;

        #region DependencyProperty registration

        /// <summary>Identifies the <see cref="BarLabelsStyle.VerticalAlign"/> dependency property.</summary>
        public static readonly DependencyProperty VerticalAlignProperty = DependencyProperty.Register(
            nameof(BarLabelsStyle.VerticalAlign),
            typeof(BarsTitleVerticalAlign),
            typeof(BarLabelsStyle),
            new PropertyMetadata(BarsTitleVerticalAlign.BarCenter, PropChanged_VerticalAlign));

        /// <summary>Identifies the <see cref="BarLabelsStyle.HorizAlign"/> dependency property.</summary>
        public static readonly DependencyProperty HorizAlignProperty = DependencyProperty.Register(
            nameof(BarLabelsStyle.HorizAlign),
            typeof(BarsTitleHorizontalAlign),
            typeof(BarLabelsStyle),
            new PropertyMetadata(BarsTitleHorizontalAlign.BarCenter, PropChanged_HorizAlign));

        /// <summary>Identifies the <see cref="BarLabelsStyle.Outside"/> dependency property.</summary>
        public static readonly DependencyProperty OutsideProperty = DependencyProperty.Register(
            nameof(BarLabelsStyle.Outside),
            typeof(bool),
            typeof(BarLabelsStyle),
            new PropertyMetadata(false, PropChanged_Outside));

        /// <summary>Identifies the <see cref="BarLabelsStyle.Offset"/> dependency property.</summary>
        public static readonly DependencyProperty OffsetProperty = DependencyProperty.Register(
            nameof(BarLabelsStyle.Offset),
            typeof(PointIntXY),
            typeof(BarLabelsStyle),
            new PropertyMetadata(null, PropChanged_Offset));

        /// <summary>Identifies the <see cref="BarLabelsStyle.Distance"/> dependency property.</summary>
        public static readonly DependencyProperty DistanceProperty = DependencyProperty.Register(
            nameof(BarLabelsStyle.Distance),
            typeof(int),
            typeof(BarLabelsStyle),
            new PropertyMetadata(2, PropChanged_Distance));
        #endregion

        #region Constructors
        /// <summary>
        /// Default constructor. Owner must be set before using.
        /// </summary>
        public BarLabelsStyle() : this((IChartNode)null)
        {
                
        }

        /// <summary>
        /// Constructor with specified owner.
        /// </summary>
        public BarLabelsStyle(IChartNode owner) : base(
            owner)
        {
            // Runs after the base constructor, which may call the CreateFont and CreateShadow
            // overrides below.
            Init_ThisObject();
        }

        /// <summary>
        /// Bar labels default to white text rotated 90 degrees, then the offset is created.
        /// </summary>
        void Init_ThisObject()
        {
            //set default title colors (White)
            ChartTools.CalcColorUIWithAlpha(ref m_Color, ColorRD.White, ref m_colorUI);

            //set default angle
            m_dAngle = 90.0;
            // Must run before the force update below, so the offset property is already seeded.
            Init_ThisProps();

            //force update
            this.SetCurrentValue(ColorProperty, m_Color.ToColor());
            // Seeds the colour and angle through SetCurrentValue so GetValue matches the fields.
            this.SetCurrentValue(AngleProperty, m_dAngle);
        }
        #endregion

        /// <summary>
        /// Releases the resources that are used by the object.
        /// </summary>
        /// <param name="disposing"><b>true</b>: Resources are freed.<br />
        /// <b>false</b>: Object is set to null.</param>
        protected override void Dispose(bool disposing)
        {
            // The offset is owned here, so it is disposed only on an explicit dispose.
            if ((disposing) && (m_offset != null))
            {
                m_offset.Dispose();
            }
            m_offset = null;

            // The offset is released before the base dispose runs.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Replaces the offset with a fresh owned (0, 0) point, disposing any previous one first.
        /// </summary>
        void Init_ThisProps()
        {
            //dispose previously used props & make sure they are unused.
            if (m_offset != null)
            {
                m_offset.Dispose();
            }

            //........set to new instances & make sure each is 'owned'
            //default point, (0, 0)
            m_offset = new PointIntXY(this, 0, 0);

            //............update the 'backing' mechanism the DependencyObject uses under the hood
            this.SetCurrentValue(OffsetProperty, m_offset);
        }

        /// <summary>
        /// Virtual override. Creates instance of font. Called in default constructor only.
        /// </summary>
        protected override void CreateFont()
        {
            // Releases a font created earlier before replacing it.
            if (m_fontRef != null)
            {
                m_fontRef.Dispose();
            }

            //use render settings defaults
            m_Font = RenderSettings.GetNewFontRef(ctor.BarLabels);

            //font - create new instance of font owned by this title
            m_fontRef = m_Font.Duplicate(this);

            //............update the 'backing' mechanism the DependencyObject uses under the hood
            this.SetCurrentValue(FontProperty, m_fontRef);
        }

        /// <summary>
        /// Virtual override. Creates instance of shadow. Called in default constructor only.
        /// </summary>
        protected override void CreateShadow()
        {
            // Base defaults are applied first. Only the style is overridden, so other shadow
            // settings keep the base values.
            base.CreateShadow();

            //override defaults for this object
            m_shadow.m_style = TextShadowStyle.DropShadow;

            //............update the 'backing' mechanism the DependencyObject uses under the hood
            m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_shadow.m_style);
        }

        #region Private functions

        /// <summary>
        /// Takes ownership of a new offset point. The old one is disposed unless the same instance
        /// is being assigned again.
        /// </summary>
        void UpdateProps_Offset(PointIntXY newValue)
        {
            //dispose previously used props, if they are not the same as now
            if ((m_offset != null) && !ReferenceEquals(m_offset, newValue))
            {
                m_offset.Dispose();
            }

            //set new props and check that they are 'owned' by this
            m_offset = newValue;
            // A non-null value is claimed by this object through IsOwner.
            if (m_offset != null)
            {
                m_offset.IsOwner(this);
            }
            else
            {
                // Assigning null does not leave the field null. A new default (0, 0) point is
                // created and seeded into the property.
                Init_ThisProps();
            }
        }
        #endregion

        #region Overrides

        #region Text

        /// <summary>
        /// Title text. READ ONLY field!
        /// </summary>
        [Description("Title text.")]
        [Browsable(false)]
        public new string Text
        {
            // The label text is produced by the bar series. This read-only member hides the
            // settable base Text.
            get { return m_strTitleText; }
        }
        #endregion

        internal override bool IsOwner(IChartNodeInt objI)
        {
            // Ownership is reported as true if either the base or the offset accepts this node.
            bool result = base.IsOwner(objI);
            if (m_offset != null)
            {
                // The offset is always claimed by this style, not by objI.
                result |= m_offset.IsOwner(this);
            }

            return result;
        }
        #endregion

        #region DependencyProperties property set wrappers

        #region VerticalAlign

        static void PropChanged_VerticalAlign(DependencyObject depObjCurrent,
            DependencyPropertyChangedEventArgs e)
        {
            BarLabelsStyle current = (BarLabelsStyle)depObjCurrent;
            BarsTitleVerticalAlign newValue = (BarsTitleVerticalAlign)e.NewValue;

            if (current.m_enumVertAlign == newValue)
            {
                return;
            }
            current.m_enumVertAlign = newValue;
            current.ApplyChanges(0, null);
        }

        /// <summary>
        /// Gets or sets vertical alignment.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets vertical alignment. This is a dependency property.")]
        [DefaultValue(BarsTitleVerticalAlign.BarCenter)]
        public BarsTitleVerticalAlign VerticalAlign
        {
            get { return (BarsTitleVerticalAlign)GetValue(VerticalAlignProperty); }
            set { SetValue(VerticalAlignProperty, value); }
        }
        #endregion

        #region HorizAlign

        static void PropChanged_HorizAlign(DependencyObject depObjCurrent,
            DependencyPropertyChangedEventArgs e)
        {
            BarLabelsStyle current = (BarLabelsStyle)depObjCurrent;
            BarsTitleHorizontalAlign newValue = (BarsTitleHorizontalAlign)e.NewValue;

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
        [DefaultValue(BarsTitleHorizontalAlign.BarCenter)]
        public BarsTitleHorizontalAlign HorizAlign
        {
            get { return (BarsTitleHorizontalAlign)GetValue(HorizAlignProperty); }
            set { SetValue(HorizAlignProperty, value); }
        }
        #endregion

        #region Outside

        static void PropChanged_Outside(DependencyObject depObjCurrent,
            DependencyPropertyChangedEventArgs e)
        {
            BarLabelsStyle current = (BarLabelsStyle)depObjCurrent;
            bool newValue = (bool)e.NewValue;

            if (current.m_bOutside == newValue)
            {
                return;
            }
            current.m_bOutside = newValue;
            current.ApplyChanges(0, null);
        }

        /// <summary>
        /// Gets or sets if you want to draw text outside the bar / graph segment.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets if you want to draw text outside the bar / graph segment. " +
                         "This is a dependency property.")]
        [DefaultValue(false)]
        public bool Outside
        {
            get { return (bool)GetValue(OutsideProperty); }
            set { SetValue(OutsideProperty, value); }
        }
        #endregion

        #region Offset

        static void PropChanged_Offset(DependencyObject depObjCurrent,
            DependencyPropertyChangedEventArgs e)
        {
            BarLabelsStyle current = (BarLabelsStyle)depObjCurrent;
            PointIntXY newValue = (PointIntXY)e.NewValue;

            // Compares by reference, so a new point with equal coordinates still replaces and
            // disposes the old one.
            if (ReferenceEquals(current.m_offset, newValue))
            {
                return;
            }
            // Ownership and disposal are handled before the refresh, so the refresh never reads a
            // disposed offset.
            current.UpdateProps_Offset(newValue);
            current.ApplyChanges(0, null);
        }

        /// <summary>
        /// Gets or sets label shift from it's align origin.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets label shift from it's align origin. This is a dependency property.")]
        public PointIntXY Offset
        {
            get { return (PointIntXY)GetValue(OffsetProperty); }
            set { SetValue(OffsetProperty, value); }
        }
        #endregion

        #region Distance

        static void PropChanged_Distance(DependencyObject depObjCurrent,
            DependencyPropertyChangedEventArgs e)
        {
            BarLabelsStyle current = (BarLabelsStyle)depObjCurrent;
            int newValue = (int)e.NewValue;

            // Negative or zero distances are not rejected here.
            if (current.m_iDistance == newValue)
            {
                return;
            }
            current.m_iDistance = newValue;
            current.ApplyChanges(0, null);
        }

        /// <summary>
        /// Gets or sets label distance from bar edge.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets label distance from bar edge. This is a dependency property.")]
        [DefaultValue(2)]
        public int Distance
        {
            get { return (int)GetValue(DistanceProperty); }
            set { SetValue(DistanceProperty, value); }
        }
        #endregion

        #endregion

        #region Freezable

        /// <summary>
        /// Creates a new instance of the Freezable.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new BarLabelsStyle();
        }
        #endregion
    }
}

/*
 * LegendBoxXY keeps a WPF dependency-property front end in step with internal fields that the
 * rendering side reads. Each property-changed callback compares the new value with its cached
 * field and returns early when they match. Otherwise it stores the value and calls updateOwner
 * with a LegendBoxModified flag. Construction runs OnCreation, which builds a default category
 * font and default intensity scales and pushes initial values with SetCurrentValue. Serialization
 * keeps only the UI-side color and font wrapper, and OnDeserialized rebuilds the render-side
 * copies from them. Dispose releases the font wrapper and the intensity scales.
 */
using System;
using System.ComponentModel;
using System.Windows.Media;
using System.Runtime.Serialization;
using System.Windows;
using Arction.Wpf.ChartingMVVM.SeriesXY;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using System.Collections.Generic;
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.Licensing;

namespace Arction.Wpf.ChartingMVVM.Views.ViewXY
{
	/// <summary>
	/// Describes legend box properties.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Legend box shows the series names and line/point styles in a box.")]
	public class LegendBoxXY : LegendBoxBase
	{
		#region Variables.

		/// <summary>Legend box categorization</summary>
		internal LegendBoxCategorization m_enumCategorization;
		/// <summary>Category font.</summary>
		[NonSerialized]
		internal SharedFont m_fontCategory;
		/// <summary>Category font.</summary>
		internal WpfFont m_fontCategoryRef;
		/// <summary>Color of category title in UI thread.</summary>
		internal Color m_colorCategoryUI;
		/// <summary>Color of category title in renderingengine thread.</summary>
		[NonSerialized]
		internal ColorRD m_colorCategoryRD = DefaultColors.LegendBoxCategoryTitle.FromWpf();
		/// <summary>Intensity scales for surface series.</summary>
		internal LegendBoxSurfaces m_legendBoxIntensityScale;
		/// <summary>Segment index to which legendbox is aligned to.</summary>
		internal int m_iSegmentIndex;
		/// <summary>LegendBox alignment between Segments.</summary>
		internal AlignmentInSegmentGap m_alignmentInSegmentGap;
		/// <summary>
		/// Starts at Center, the same as the AlignmentInVerticalMarginProperty default, so the
		/// cached field and the property agree before any change callback runs.
		/// </summary>
		internal AlignmentInVerticalMargin m_alignmentInVerticalMargin = AlignmentInVerticalMargin.Center;
		[NonSerialized]
		internal LegendBoxRenderData m_renderData;
		#endregion

		#region definitions for Segment dependency
		/// <summary>
		/// Defaults to 0. A change is cached in m_iSegmentIndex and reported as PropertyToLayout,
		/// and no range check is done here.
		/// </summary>
		public static readonly DependencyProperty SegmentIndexProperty = DependencyProperty.Register("SegmentIndex", typeof(int), typeof(LegendBoxXY), new PropertyMetadata(0, OnSegmentIndexChanged));
		/// <summary>Gets or sets <see cref="LegendBoxXY"/> Segment index.
		/// Tells in which Segment the LegendBox should be drawn.
		/// This is a dependency property.</summary>
		[Description("Gets or sets LegendBox Segment index. Tells in which Segment the LegendBox should be drawn. This is a dependency property.")]
		[DefaultValue(0)]
		public int SegmentIndex
		{
			get { return (int)this.GetValue(SegmentIndexProperty); }
			set { this.SetValue(SegmentIndexProperty, value); }
		}

        public static readonly DependencyProperty PositionProperty = DependencyProperty.Register("Position", typeof(LegendBoxPositionXY), typeof(LegendBoxXY), new PropertyMetadata(LegendBoxPositionXY.BottomRight, OnPositionPropertyChanged));
        /// <summary>Gets or sets LegendBox position. This is a dependency property.</summary>
        [Description("Gets or sets position. This is a dependency property.")]
		[DefaultValue(LegendBoxPosition.BottomRight)]
        public LegendBoxPositionXY Position
		{
            get { return (LegendBoxPositionXY)this.GetValue(PositionProperty); }
            set { this.SetValue(PositionProperty, value); }
		}
		#endregion

        /// <summary>
        /// The owner is null here, and this constructor is the one CreateInstanceCore uses. It
        /// still runs OnCreation through the chained constructor, so a bare instance has its
        /// default font and scales too.
        /// </summary>
        public LegendBoxXY()
            : this((IChartNode)(null))
		{
		}

		/// <summary>Default constructor</summary>
		/// 
		/// <param name="owner">ChartXY object.
		/// <para>This object is passed to all child objects.</para></param>
		public LegendBoxXY( IChartNode owner ) : base( owner )
		{
			OnCreation();
		}

        /// <summary>
        /// Font and intensity scales are created before the property values are pushed.
        /// SetCurrentValue writes each property's effective value without replacing its value
        /// source, so existing bindings stay in place.
        /// </summary>
        private void OnCreation()
        {
            SetDefaultCategoryFont();
            CreateDefaultIntensityScales();
            m_bVisible = true;
            m_position = LegendBoxPosition.BottomRight;
            // The UI color comes from the render-side ColorRD set by the field initializer, so
            // both representations start from DefaultColors.LegendBoxCategoryTitle.
            m_colorCategoryUI = m_colorCategoryRD.ToWpf();
            SetCurrentValue(VisibleProperty, m_bVisible);
            SetCurrentValue(PositionProperty, (LegendBoxPositionXY)m_position);
            SetCurrentValue(CategoryColorProperty, m_colorCategoryUI);
        }

        /// <summary>
        /// Freezable cloning needs a fresh instance of the concrete type. The parameterless
        /// constructor gives one with defaults already in place, before property values are copied
        /// onto it.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new LegendBoxXY();
        }

		#region dependency property definitions

        /// <summary>
        /// Defaults to None. wvolc reports categorization as active whenever the cached value is
        /// anything else.
        /// </summary>
        public static readonly DependencyProperty CategorizationProperty = DependencyProperty.Register(LEGENDBOX.CATEGORIZATION, typeof(LegendBoxCategorization), typeof(LegendBoxXY), new PropertyMetadata(LegendBoxCategorization.None, OnCategorizationChanged));
        [Description("Items categorization.")]
        [DefaultValue(LegendBoxCategorization.None)]
        public LegendBoxCategorization Categorization
        {
            get {
                return (LegendBoxCategorization)GetValue(CategorizationProperty);
            }
            set {
                SetValue(CategorizationProperty, value);
            }
        }

        /// <summary>
        /// The registered default is null. After construction the property instead holds the
        /// wrapper created by SetDefaultCategoryFont.
        /// </summary>
        public static readonly DependencyProperty CategoryFontProperty = DependencyProperty.Register(LEGENDBOX.CATEGORY_FONT, typeof(WpfFont), typeof(LegendBoxXY), new PropertyMetadata(null, OnCategoryFontChanged));
        [Description("Category font.")]
        public WpfFont CategoryFont
        {
            get {
                return (WpfFont)GetValue(CategoryFontProperty);
            }
            set {
                SetValue(CategoryFontProperty, value);
            }
        }

        public static readonly DependencyProperty CategoryColorProperty = DependencyProperty.Register(LEGENDBOX.CATEGORY_COLOR, typeof(Color), typeof(LegendBoxXY), new PropertyMetadata(DefaultColors.LegendBoxCategoryTitle, OnCategoryColorChanged));
        [Description("Category title color.")]
		[DefaultValue(typeof(Color), "White")]
        public Color CategoryColor
        {
            get {
                return (Color)GetValue(CategoryColorProperty);
            }
            set {
                SetValue(CategoryColorProperty, value);
            }
        }

        /// <summary>
        /// The registered default is null. After construction the property holds the
        /// LegendBoxSurfaces made by CreateDefaultIntensityScales.
        /// </summary>
        public static readonly DependencyProperty IntensityScalesProperty = DependencyProperty.Register(LEGENDBOX.INTENSITY_SCALES, typeof(LegendBoxSurfaces), typeof(LegendBoxXY), new PropertyMetadata(null, OnIntensityScalesChanged));
        [Description("Intensity scales.")]
        public LegendBoxSurfaces IntensityScales
        {
            get {
                return (LegendBoxSurfaces)GetValue(IntensityScalesProperty);
            }
            set {
                SetValue(IntensityScalesProperty, value);
            }
        }


        public static readonly DependencyProperty AlignmentInSegmentGapProperty = DependencyProperty.Register(LEGENDBOX.ALIGNMENT_IN_SEGMENT_GAP, typeof(AlignmentInSegmentGap), typeof(LegendBoxXY), new PropertyMetadata(AlignmentInSegmentGap.Near, OnAlignmentInSegmentGapChanged));
        /// <summary>Gets or sets LegendBox alignment between Segments.</summary>
        [Description("LegendBox alignment between Segments.")]
        [DefaultValue(AlignmentInSegmentGap.Near)]
        public AlignmentInSegmentGap AlignmentInSegmentGap
        {
            get {
                return (AlignmentInSegmentGap)GetValue(AlignmentInSegmentGapProperty);
            }
            set {
                SetValue(AlignmentInSegmentGapProperty, value);
            }
        }

        public static readonly DependencyProperty AlignmentInVerticalMarginProperty = DependencyProperty.Register(LEGENDBOX.ALIGNMENT_IN_VERTICAL_MARGIN, typeof(AlignmentInVerticalMargin), typeof(LegendBoxXY), new PropertyMetadata(AlignmentInVerticalMargin.Center, OnAlignmentInVerticalMarginChanged));
        /// <summary>Gets or sets LegendBox vertical alignment.
        /// Align LegendBoxes rendered on top by given edge.
        /// This is a dependency property.
        /// </summary>
        [Description("LegendBox vertical alignment. Align LegendBoxes rendered on top by given edge. This is a dependency property.")]
        [DefaultValue(AlignmentInVerticalMargin.Center)]
        public AlignmentInVerticalMargin AlignmentInVerticalMargin
        {
            get {
                return (AlignmentInVerticalMargin)GetValue(AlignmentInVerticalMarginProperty);
            }
            set {
                SetValue(AlignmentInVerticalMarginProperty, value);
            }
        }
        #endregion


		#region Methods for creating objects needed in the Engine thread

		/// <summary>
		/// m_colorCategoryRD and m_fontCategory are marked NonSerialized, so they come back unset
		/// after deserialization. They are rebuilt here from the serialized UI color and font
		/// wrapper.
		/// </summary>
		[OnDeserialized]
		private void OnDeserialized( StreamingContext context )
		{
			m_colorCategoryRD = m_colorCategoryUI.FromWpf();
			m_fontCategory = m_fontCategoryRef.GetSharedFont();
		}
		#endregion

		internal static void OnCategorizationChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			LegendBoxXY me = (LegendBoxXY)(obj);
			LegendBoxCategorization value = (LegendBoxCategorization)e.NewValue;
			// When the cached field already holds the value, nothing is reported. This also stops
			// a value written back by this class's own SetCurrentValue calls from causing a second
			// update.
			if (me.m_enumCategorization == value)
				return;
			me.m_enumCategorization = value;
			// Categorization changes are reported as List, like font changes. Color,
			// intensity-scale and segment-gap changes use None, while segment index and vertical
			// margin use PropertyToLayout.
			me.updateOwner((uint)LegendBoxModified.List, null);
		}
		internal static void OnCategoryFontChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			LegendBoxXY me = (LegendBoxXY)(obj);
			WpfFont value = (WpfFont)e.NewValue;
			// The shortcut applies only to a non-null value, so assigning null always proceeds.
			// The font then falls back to the default category font through
			// SetDefaultCategoryFont.
			if (me.m_fontCategoryRef == value && value != null)
				return;
			// If a non-null wrapper yields no shared font, it is stored here and then disposed by
			// SetDefaultCategoryFont, which replaces it with a default wrapper.
			me.m_fontCategoryRef = value;
			// A null CategoryFont has no shared font; a null result falls back to the built-in
			// category font, otherwise the wrapper is bound to this legend box.
			me.m_fontCategory = (value != null) ? me.m_fontCategoryRef.GetSharedFont() : null;
			if (me.m_fontCategory == null)
				me.SetDefaultCategoryFont();
			else
				me.m_fontCategoryRef.BindTo(me);
			me.updateOwner((uint)LegendBoxModified.List, null);
		}
		internal static void OnCategoryColorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			LegendBoxXY me = (LegendBoxXY)(obj);
			Color value = (Color)e.NewValue;
			if (me.m_colorCategoryUI == value)
				return;
			// The UI color field and the render-side ColorRD are both passed by reference to the
			// shared helper, so the pair is handled in one call.
			ChartTools.SetAndUpdate(ref me.m_colorCategoryUI, value, ref me.m_colorCategoryRD);
			me.updateOwner((uint)LegendBoxModified.None, null);
		}
		internal static void OnIntensityScalesChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			LegendBoxXY me = (LegendBoxXY)(obj);
			LegendBoxSurfaces value = (LegendBoxSurfaces)e.NewValue;
			// This is a reference comparison, so a different LegendBoxSurfaces instance always
			// goes on to SetIntensityScales, even one with equal contents.
			if (me.m_legendBoxIntensityScale == value)
				return;
			me.SetIntensityScales(value);
			me.updateOwner((uint)LegendBoxModified.None, null);
		}
		internal static void OnSegmentIndexChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			LegendBoxXY me = (LegendBoxXY)(obj);
			int value = (int)e.NewValue;
			// For example, setting SegmentIndex from 0 to 2 stores 2 and requests a layout update.
			// Setting it to 2 again returns here without reporting anything.
			if (me.m_iSegmentIndex == value)
				return;
			me.m_iSegmentIndex = value;
			me.updateOwner((uint)LegendBoxModified.PropertyToLayout, null);
		}
		internal static void OnAlignmentInSegmentGapChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			LegendBoxXY me = (LegendBoxXY)(obj);
			AlignmentInSegmentGap value = (AlignmentInSegmentGap)e.NewValue;
			if (me.m_alignmentInSegmentGap == value)
				return;
			me.m_alignmentInSegmentGap = value;
			me.updateOwner((uint)LegendBoxModified.None, null);
		}
		internal static void OnAlignmentInVerticalMarginChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			LegendBoxXY me = (LegendBoxXY)(obj);
			AlignmentInVerticalMargin value = (AlignmentInVerticalMargin)e.NewValue;
			if (me.m_alignmentInVerticalMargin == value)
				return;
			me.m_alignmentInVerticalMargin = value;
			me.updateOwner((uint)LegendBoxModified.PropertyToLayout, null);
		}

		#region Public Events

		/// <summary>
		/// The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOff event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOff event.")]
		public delegate void SeriesTitleMouseMoveOverOffEventHandler( object sender, SeriesTitleDeviceMovedEventArgs e );
		/// <summary>
		/// The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOn event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOn event.")]
		public delegate void SeriesTitleMouseMoveOverOnEventHandler( object sender, SeriesTitleDeviceMovedEventArgs e );

        /// <summary>Event that is triggered when the mouse pointer moves in over the series title.</summary>
        [field: NonSerialized]
        [Category("Chart"), Description("Occurs when the mouse pointer moves in over the series title.")]
		public event SeriesTitleMouseMoveOverOnEventHandler SeriesTitleMouseMoveOverOn;

        [field: NonSerialized]
        [Category("Chart"), Description("Occurs when the mouse pointer moves out over the series title.")]
		public event SeriesTitleMouseMoveOverOffEventHandler SeriesTitleMouseMoveOverOff;
		#endregion

		/// <summary>
		/// on selects which event is raised. Each branch builds its event args only when that event
		/// has subscribers, and the args carry the series passed in as owner.
		/// </summary>
		internal void RaiseSeriesTitleMouseMoveOver( bool on, SeriesBaseXY owner )
		{
			if( on )
			{
				// Mouse moved in over title.
				if( SeriesTitleMouseMoveOverOn != null )
				{
					SeriesTitleDeviceMovedEventArgs info = new SeriesTitleDeviceMovedEventArgs();
					info.Series = owner;
					SeriesTitleMouseMoveOverOn( this, info );
				}
			}
			else
			{
				// Mouse moved out of title.
				if( SeriesTitleMouseMoveOverOff != null )
				{
					SeriesTitleDeviceMovedEventArgs info = new SeriesTitleDeviceMovedEventArgs();
					info.Series = owner;
					SeriesTitleMouseMoveOverOff( this, info );
				}
			}
		}

        /// <summary>
        /// This reads the cached field, not the dependency property, so it reflects the last value
        /// that passed through OnCategorizationChanged.
        /// </summary>
        internal override bool wvolc()
        {
            return m_enumCategorization != LegendBoxCategorization.None;
        }

        /// <summary>
        /// Benchmarking.HighPerformance selects which shared resource font is used. Any previous
        /// wrapper is disposed before a new one bound to this legend box replaces it.
        /// </summary>
        void SetDefaultCategoryFont()
        {
            m_fontCategory = Benchmarking.HighPerformance ? ResourcesLightningWPF.LegendBoxCategoryFont_HighPerformance : ResourcesLightningWPF.LegendBoxCategoryFont;
            if (m_fontCategoryRef != null)
                m_fontCategoryRef.Dispose();
            m_fontCategoryRef = m_fontCategory.GetWpfFont(this);
            // This write re-enters OnCategoryFontChanged. That call returns early because
            // m_fontCategoryRef already equals the new value, so the default font is not rebuilt
            // again.
            SetCurrentValue(CategoryFontProperty, m_fontCategoryRef);
        }
        /// <summary>
        /// The old scales are disposed only when a different object replaces them, so reassigning
        /// the current instance keeps it alive.
        /// </summary>
        void SetIntensityScales(LegendBoxSurfaces intensityScales)
        {
            if (m_legendBoxIntensityScale != null && m_legendBoxIntensityScale != intensityScales)
                m_legendBoxIntensityScale.Dispose();

            m_legendBoxIntensityScale = intensityScales;
            if (m_legendBoxIntensityScale != null)
                m_legendBoxIntensityScale.BindTo(this);
            else
                CreateDefaultIntensityScales();
        }
        void CreateDefaultIntensityScales()
        {
            m_legendBoxIntensityScale = new LegendBoxSurfaces(this);
            SetCurrentValue(IntensityScalesProperty, m_legendBoxIntensityScale);
        }

        /// <summary>Dispose routine.</summary>
        protected override void Dispose(bool disposing)
        {
            // The font wrapper and intensity scales are disposed only on the disposing path. All
            // three references are cleared on both paths.
            if (disposing)
            {
                if (m_fontCategoryRef != null)
                    m_fontCategoryRef.Dispose();
                if (m_legendBoxIntensityScale != null)
                    m_legendBoxIntensityScale.Dispose();
            }
            m_fontCategoryRef = null;
            m_fontCategory = null;
            m_legendBoxIntensityScale = null;

            // Call Dispose of parent object.
            base.Dispose(disposing);
        }

        /// <summary>
        /// After the base records the position, the value is converted with ToXY and written into
        /// PositionProperty. ignorePositionChanged is set only for the duration of that write.
        /// </summary>
        internal override void uxhmp(LegendBoxPosition pos)
        {
            base.uxhmp(pos);
            ignorePositionChanged = true;
            SetCurrentValue(PositionProperty, pos.ToXY());
            ignorePositionChanged = false;
        }

        /// <summary>
        /// Once the base has created m_offset, its integer X and Y fields are copied into the
        /// matching dependency properties so that reads through those properties match the internal
        /// values.
        /// </summary>
        protected override void CreateOffset()
        {
            base.CreateOffset();
            m_offset.SetCurrentValue(PointIntXY.XProperty, m_offset.m_iX);
            m_offset.SetCurrentValue(PointIntXY.YProperty, m_offset.m_iY);
        }

        /// <summary>
        /// Default string that add/append methods should return.  
        /// </summary>
        public override string ToString()
        {
            // This always returns an empty string, whatever the legend box's settings.
            return ("");
        }

    }//end of class LegendBoxXY
}//end of namespace Arction.Wpf.ChartingMVVM.Views.ViewXY

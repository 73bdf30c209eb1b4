/*
 * Defines title style classes for chart overlay elements, polar sectors, polygon series, round
 * axes and round series. Each class keeps its settings in internal fields. In the
 * dependency-property classes, the static changed callbacks copy each new value into its field and
 * call NotifyChange, and they return early when the field already holds that value.
 * OverlayElementTextStyle uses plain properties that write the field and call
 * NotifyPropertyChanged instead. Offset points are owned by their title: a replaced offset is
 * disposed, a null offset is swapped for a fresh (0,0) point, and OnPropertyChanged ORs the
 * offset's own result into the base result.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using Arction.Wpf.ChartingMVVM;
using Arction.RenderingEngine;
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using System.Windows;
using System.Windows.Media.Animation;

namespace Arction.Wpf.ChartingMVVM.Titles
{
	#region OverlayElementTextStyle

	/// <summary>
	/// Overlay elements title style.
	/// </summary>
	[TypeConverter(typeof(GeneralTypeConverter))]
	[System.Serializable]
	[Description("Overlay elements title style.")]
	public class OverlayElementTextStyle : TitleBase
	{
		#region Private        

		/// <summary>
		/// Offset point owned by this style. SetDefaultOffset creates it with the style as owner,
		/// and it is disposed when replaced or in Dispose.
		/// </summary>
		internal PointIntXY m_offset;
		#endregion

		#region Public common stuff

		/// <summary>
		/// Chains to the owner constructor with a null owner, so both constructors run
		/// SetLocalDefaults the same way.
		/// </summary>
		public OverlayElementTextStyle() : this(null) { }

		/// <summary>
		/// Backing field for VerticalAlign; its initializer matches the DefaultValue(Center)
		/// attribute on the property.
		/// </summary>
		internal AlignmentVertical m_enumVertAlign = AlignmentVertical.Center;

		internal AlignmentHorizontal m_enumHorizAlign = AlignmentHorizontal.Center;

		/// <summary>
		/// Backing field for Distance; 2 matches the DefaultValue(2) attribute.
		/// </summary>
		internal int m_iDistance = 2;

		/// <summary>
		/// Backing field for CutOnEdges; true matches the DefaultValue(true) attribute.
		/// </summary>
		internal bool m_bCutOnEdges = true;
		#endregion

		#region Create / Dispose

		public OverlayElementTextStyle(IChartNode owner) : base(owner)
		{
			// Runs after the base constructor, so the white color and zero angle set here replace
			// whatever the base constructor assigned.
			SetLocalDefaults();
		}

		private void SetLocalDefaults()
        {
			this.m_colorRD = ColorRD.White;
			this.m_dAngle = 0.0f;

			SetDefaultOffset();
		}

		/// <summary>
		/// Disposes any existing offset before creating the new one, so only one offset point owned
		/// by this style is live at a time.
		/// </summary>
		private void SetDefaultOffset()
        {
			if (this.m_offset != null)
				this.m_offset.Dispose();

			this.m_offset = new PointIntXY(this, 0, 0);
		}
	
		/// <summary>
		/// Releases the allocated resources for this instance.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Owned children are disposed only on the disposing path, but the references are
			// cleared on both paths so later code sees null rather than a disposed object.
			if (disposing)
			{
				if (this.m_offset != null)
					this.m_offset.Dispose();

				if (this.m_fontRef != null)
					this.m_fontRef.Dispose();
			}

			this.m_offset = null;
			this.m_fontRef = null;
			this.m_font = null;

			// The base class is disposed last, after this class has released and cleared its own
			// fields.
			base.Dispose(disposing);
		}
		#endregion

		#region Creation

		/// <summary>
		/// Creates font.
		/// </summary>
		protected override void CreateFont()
		{
			// Disposes the previous per-title font instance first, so calling CreateFont again
			// does not leave the old instance undisposed.
			if(m_fontRef != null)
				m_fontRef.Dispose();
			
			// Takes the shared default font object for the overlay element category and creates a
			// per-title instance from it, owned by this style.
			m_font = FontObject.GetGlobalDefaultFontObject(DefaultFonts.TitleOverlayElement);

			m_fontRef = m_font.CreateInstance(this);
		}

		/// <summary>
		/// Create shadow with default settings.
		/// </summary>
		protected override void CreateShadow()
		{
			// The base call creates m_shadow, so the style assignment that follows overrides the
			// base default rather than being overwritten by it.
			base.CreateShadow();
			//Shadow style
			m_shadow.m_style = TextShadowStyle.DropShadow;
		}
		#endregion

		#region Public properties and methods

		/// <summary>
		/// Vertical alignment.
		/// </summary>
		[System.ComponentModel.DefaultValue(AlignmentVertical.Center)]
		[Description("Vertical alignment.")]
		public AlignmentVertical VerticalAlign
		{
			get
			{
				return m_enumVertAlign;
			}

			set
			{
				m_enumVertAlign = value;
				NotifyPropertyChanged(this, this, RefreshOptionChart.None, "");
			}
		}

		/// <summary>
		/// Horizontal alignment.
		/// </summary>
		[System.ComponentModel.DefaultValue(AlignmentHorizontal.Center)]
		[Description("Horizontal alignment.")]
		public AlignmentHorizontal HorizAlign
		{
			get
			{
				return m_enumHorizAlign;
			}

			set
			{
				m_enumHorizAlign = value;
				NotifyPropertyChanged(this, this, RefreshOptionChart.None, "");
			}
		}

		/// <summary>
		/// Text shift from it's align origin.
		/// </summary>
		[Description("Text shift from it's align origin.")]
		public PointIntXY Offset
		{
			get { return this.m_offset; }

			// The old offset is disposed only when a different object is assigned; reassigning the
			// same instance keeps it alive. Null is never stored. For Offset = null, the old point
			// is disposed, the field becomes null, and SetDefaultOffset then finds nothing to
			// dispose and creates a new (0,0) point, so the getter still returns an object.
			set
            {
				if (this.m_offset != null && this.m_offset != value)
					this.m_offset.Dispose();

				this.m_offset = value;

				// A non-null offset receives OnPropertyChanged with this style as sender, the same
				// call that OnPropertyChanged below makes on it.
				if (this.m_offset != null)
					this.m_offset.OnPropertyChanged(this);
				else
					SetDefaultOffset();


				NotifyPropertyChanged(this, this, RefreshOptionChart.None, "");
			}
		}

		/// <summary>
		/// Text distance from element edge, if aligned to edge.
		/// </summary>
		[System.ComponentModel.DefaultValue(2)]
		[Description("Text distance from element edge, if aligned to edge.")]
		public int Distance
		{
			get
			{
				return m_iDistance;
			}

			set
			{
				m_iDistance = value;
				NotifyPropertyChanged(this, this, RefreshOptionChart.None, "");
			}
		}

		/// <summary>
		/// Is the text clipped on element edges.
		/// </summary>
		[System.ComponentModel.DefaultValue(true)]
		[Description("Is the text clipped on element edges.")]
		public bool CutOnEdges
		{
			get
			{
				return this.m_bCutOnEdges;
			}

			set
			{
				m_bCutOnEdges = value;
				NotifyPropertyChanged(this, this, RefreshOptionChart.None, "");
			}
		}
		#endregion

		#region Internal

		/// <summary>
		/// If any parameter has been changed, that needs chart uppdate, change returns true.
		/// </summary>
		internal override bool OnPropertyChanged(IChartNodeInt sender)
		{
			// Uses |= so the result is true when either the base or the offset reports a change; a
			// null offset is skipped.
			bool returnvalue = base.OnPropertyChanged(sender);

			if (this.m_offset != null)
				returnvalue |= this.m_offset.OnPropertyChanged(this);

			return returnvalue;
		}
        #endregion
    }
	#endregion

	#region PolarSector class

	/// <summary>
	/// Polar sector title.
	/// </summary>
	[TypeConverter(typeof(GeneralTypeConverter))]
	[System.Serializable]
	[Description("Polar sector title.")]
	public class PolarSectorTitle : BorderedFilledTitle
	{
		#region Public constructors

		/// <summary>
		/// Null owner; the chained constructor then picks the polar sector default font.
		/// </summary>
		public PolarSectorTitle() : this(null)
		{
		}

		public PolarSectorTitle(IChartNode owner) : this(owner, DefaultFonts.TitlePolarSector)
		{
		}
        #endregion

        #region Private attributes

		/// <summary>
		/// Field mirror of OffsetProperty. SetDefaultOffset and OnOffsetChanged keep it and the
		/// property pointing at the same object.
		/// </summary>
		internal PointIntXY m_pointOffset;

		/// <summary>
		/// Starts at 50 to match the RadialOffsetPercentageProperty metadata default, so the field
		/// and the property agree before any change.
		/// </summary>
		internal int m_iRadialOffsetPercentage = 50;
		#endregion

		#region Create / Dispose

		/// <summary>
		/// Lets callers choose another default font; SetLocalDefaults runs after the base
		/// constructor has finished.
		/// </summary>
		internal PolarSectorTitle(IChartNode owner, DefaultFonts defaultFont) : base(owner, defaultFont)
		{
			SetLocalDefaults();
		}

		private void SetLocalDefaults()
        {
			SetDefaultOffset();
		}

		protected override void Dispose(bool disposing)
		{
			// Disposes the owned offset only when disposing, then clears the field on every path
			// before the base class runs.
			if (disposing && this.m_pointOffset != null)
				this.m_pointOffset.Dispose();

			this.m_pointOffset = null;

			base.Dispose(disposing);
		}

		private void SetDefaultOffset()
        {
			if (this.m_pointOffset != null)
				this.m_pointOffset.Dispose();

			this.m_pointOffset = new PointIntXY(this, 0, 0);

			// Writing the new point through SetCurrentValue fires OnOffsetChanged. Because
			// m_pointOffset already holds that point, the callback returns early and does not call
			// SetOffset again.
			SetCurrentValue(PolarSectorTitle.OffsetProperty, this.m_pointOffset);
		}
        #endregion


        #region Private methods

		/// <summary>
		/// Same ownership rules as the OverlayElementTextStyle Offset setter. Here, a null value
		/// ends in SetDefaultOffset, which also writes the new (0,0) point back into
		/// OffsetProperty, so the property does not stay null.
		/// </summary>
		private void SetOffset(PointIntXY offset)
		{
			if (this.m_pointOffset != null && this.m_pointOffset != offset)
				this.m_pointOffset.Dispose();

			this.m_pointOffset = offset;

			if (this.m_pointOffset != null)
				this.m_pointOffset.OnPropertyChanged(this);
			else
				SetDefaultOffset();
		}
		#endregion

		#region Internal methods

		internal override bool OnPropertyChanged(IChartNodeInt sender)
		{
			// Combines the base result with the offset result, in the same way as the other title
			// classes.
			bool returnvalue = base.OnPropertyChanged(sender);

			if (this.m_pointOffset != null)
				returnvalue |= this.m_pointOffset.OnPropertyChanged(this);

			return returnvalue;
		}
		#endregion

		#region static DependencyProperty callbacks

		internal static void OnOffsetChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			PolarSectorTitle title = (PolarSectorTitle)sender;
			PointIntXY value = (PointIntXY)e.NewValue;

			// Compares by reference, so assigning another PointIntXY with equal coordinates still
			// counts as a change and disposes the old point.
			if (title.m_pointOffset == value)
				return; //Value has not changed.

			title.SetOffset(value);
			// RefreshOptionChart.None is passed here, as in every other callback of this class.
			title.NotifyChange(RefreshOptionChart.None, null);
		}

		internal static void OnRadialOffsetPercentageChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			PolarSectorTitle title = (PolarSectorTitle)sender;
			int value = (int)e.NewValue;

			if (title.m_iRadialOffsetPercentage == value)
				return; //Value has not changed.

			title.m_iRadialOffsetPercentage = value;
			title.NotifyChange(RefreshOptionChart.None, null);
		}
        #endregion

        #region DependencyProperties

		/// <summary>
		/// The metadata default is null, so no PointIntXY is shared between instances; each
		/// constructor creates its own point through SetDefaultOffset.
		/// </summary>
		public static readonly DependencyProperty OffsetProperty = DependencyProperty.Register("Offset",
																	typeof(PointIntXY),
																	typeof(PolarSectorTitle),
																	new PropertyMetadata(null, OnOffsetChanged));

		/// <summary>
		/// Gets or sets offset. This is a dependency property.
		/// </summary>
		[Description("Gets or sets offset. This is a dependency property.")]
		public PointIntXY Offset
		{
			get { return (PointIntXY)GetValue(OffsetProperty); }
			set { SetValue(OffsetProperty, value); }
		}

		public static readonly DependencyProperty RadialOffsetPercentageProperty = DependencyProperty.Register("RadialOffsetPercentage",
																					typeof(int), typeof(PolarSectorTitle),
																					new PropertyMetadata(50, OnRadialOffsetPercentageChanged));

		/// <summary>
		/// Gets or sets radial offset of title as percentage. 0 = axis begin, 100 = axis end. This is a dependency property.
		/// </summary>
		[System.ComponentModel.DefaultValue(50)]
		[Description("Gets or sets radial offset of title as percentage. 0 = axis begin, 100 = axis end. This is a dependency property.")]
		public int RadialOffsetPercentage
		{
			get { return (int)GetValue(RadialOffsetPercentageProperty); }
			set { SetValue(RadialOffsetPercentageProperty, value); }
		}
		#endregion


		#region Force to implement Freezable methods

		/// <summary>
		/// Required by Freezable; the clone starts from the parameterless constructor, with a null
		/// owner and default settings.
		/// </summary>
		protected override System.Windows.Freezable CreateInstanceCore()
		{
			return new PolarSectorTitle();
		}
		#endregion
	}	
	#endregion

	#region PolygonSeriesTitle class

	/// <summary>
	/// Polygon series title class.
	/// </summary>
	[TypeConverter(typeof(GeneralTypeConverter))]
	[System.Serializable]
	[Description("Polygon series title class.")]
	public class PolygonSeriesTitle : BorderedFilledTitle
	{
		#region Private        

		[System.NonSerialized]
		internal SharedFont m_fontObject = null;

		/// <summary>
		/// Offset point owned by this title, mirrored in OffsetProperty in the same way as the
		/// other title classes.
		/// </summary>
		internal PointIntXY m_offset;

		/// <summary>
		/// Backing fields for LimitInsideGraphMargins, AutoPlacement and LockAutoPosition. They
		/// start false, matching each property's metadata default.
		/// </summary>
		internal bool m_bLimitInsideGraphMargins;

		internal bool m_bAutoPlacement;

		internal bool m_bLockAutoPosition;

		[System.NonSerialized]
		internal LockedAutoPosition m_lockAutoPosition;
        #endregion        

        #region Public common stuff

		public PolygonSeriesTitle() : this(null) { }

		/// <summary>
		/// Both alignment fields start at CenterOfGravity, matching the metadata defaults of
		/// VerticalAlignProperty and HorizontalAlignProperty.
		/// </summary>
		internal PolygonTitleAlignmentVertical m_enumVertAlign = PolygonTitleAlignmentVertical.CenterOfGravity;

		internal PolygonTitleAlignmentHorizontal m_enumHorizAlign = PolygonTitleAlignmentHorizontal.CenterOfGravity;

		#endregion

		#region Create / Dispose

		public PolygonSeriesTitle(IChartNode owner) : base(owner, DefaultFonts.TitleSeries)
		{
			SetLocalDefaults();
		}

		/// <summary>
		/// After deserialization, rebuilds the render color from m_colorUI and the font from
		/// m_fontRef.
		/// </summary>
		[System.Runtime.Serialization.OnDeserialized]
		protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			m_colorRD = m_colorUI.ToColor();
			m_font = m_fontRef.ToFont();
		}

		private void SetLocalDefaults()
        {
			// Titles of this type start hidden, with the text "Series", no rotation and a red
			// color.
			m_bVisible = false;
			m_strTitleText = "Series";
			m_dAngle = 0.0f;

			// CalcColor receives both m_colorRD and m_colorUI by reference, so both color forms
			// are set from the one red value.
			ChartTools.CalcColor(ref this.m_colorRD, ColorRD.Red, ref m_colorUI);

			SetDefaultOffset();

			// SetCurrentValue copies the field values into the dependency properties so the
			// getters report them. It does not change the value source of those properties.
			SetCurrentValue(PolygonSeriesTitle.VisibleProperty, false);
			SetCurrentValue(PolygonSeriesTitle.TextProperty, this.m_strTitleText);
			SetCurrentValue(PolygonSeriesTitle.AngleProperty, this.m_dAngle);
			SetCurrentValue(PolygonSeriesTitle.ColorProperty, this.m_colorUI);
		}


		/// <summary>
		/// Releases the allocated resources for this instance.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Disposes the owned offset only when disposing, then clears it on every path before
			// calling the base class.
			if (disposing && this.m_offset != null)
				this.m_offset.Dispose();

			this.m_offset = null;

			base.Dispose(disposing);
		}

		private void SetDefaultOffset()
        {
			if (this.m_offset != null)
				this.m_offset.Dispose();

			this.m_offset = new PointIntXY(this, 0, 0);

			// As in PolarSectorTitle, this write fires OnOffsetChanged, which returns early
			// because m_offset already holds the new point.
			this.SetCurrentValue(PolygonSeriesTitle.OffsetProperty, this.m_offset);
		}
		#endregion

		#region Creation

		/// <summary>
		/// Creates font.
		/// </summary>
		protected override void CreateFont()
		{
			if(m_fontRef != null)
				m_fontRef.Dispose();

			m_font = FontObject.GetGlobalDefaultFontObject(DefaultFonts.TitleSeries);
			// Replaces the per-title font instance with one made from the series-title default
			// font.
			m_fontRef = m_font.CreateInstance(this);
		}

		/// <summary>
		/// Create shadow with default settings.
		/// </summary>
		protected override void CreateShadow()
		{
			base.CreateShadow();

			// Shadow color is black with alpha 200, so it is partly transparent.
			ChartTools.CalcColor(ref this.m_shadow.m_colorRD, ColorRD.FromArgb(200, ColorRD.Black), ref this.m_shadow.m_colorUI);

			//Shadow style
			m_shadow.m_style = TextShadowStyle.DropShadow;
			// The drop shadow is shifted one pixel right and one pixel down.
			m_shadow.m_offset.m_iX = 1;
			m_shadow.m_offset.m_iY = 1;

			// Copies the shadow fields just set into the shadow's own dependency properties, so
			// its getters match the values used here.
			this.m_shadow.SetCurrentValue(TextShadow.DropColorProperty, this.m_shadow.m_colorUI);
			this.m_shadow.SetCurrentValue(TextShadow.StyleProperty, this.m_shadow.m_style);
			this.m_shadow.m_offset.SetCurrentValue(PointIntXY.XProperty, this.m_shadow.m_offset.m_iX);
			this.m_shadow.m_offset.SetCurrentValue(PointIntXY.YProperty, this.m_shadow.m_offset.m_iY);
		}
		#endregion

		#region Private methods

		private void SetOffset(PointIntXY offset)
		{
			// A different offset disposes the old one. Null falls back to a new (0,0) point that
			// is also written into OffsetProperty.
			if (this.m_offset != null && this.m_offset != offset)
				this.m_offset.Dispose();

			this.m_offset = offset;

			if (this.m_offset != null)
				this.m_offset.OnPropertyChanged(this);
			else
				SetDefaultOffset();
		}
		#endregion

		#region Public properties and methods

		/// <summary>
		/// Gets or sets vertical alignment within Y axis. This is a dependency property.
		/// </summary>
		[System.ComponentModel.DefaultValue(PolygonTitleAlignmentVertical.CenterOfGravity)]
		[Description("Gets or sets vertical alignment within Y axis. This is a dependency property.")]
		public PolygonTitleAlignmentVertical VerticalAlign
		{
			get
			{
				return (PolygonTitleAlignmentVertical)GetValue(PolygonSeriesTitle.VerticalAlignProperty);
			}

			set
			{
				SetValue(VerticalAlignProperty, value);
			}
		}

		internal static void OnVerticalAlignChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
			var title = (PolygonSeriesTitle)sender;
			PolygonTitleAlignmentVertical value = (PolygonTitleAlignmentVertical)e.NewValue;

			// Skips both the store and the notification when the field already equals the new
			// value.
			if (title.m_enumVertAlign == value)
				return; //Value has not changed.

			title.m_enumVertAlign = value;
			title.NotifyChange(RefreshOptionChart.None, null);
		}

        public static readonly DependencyProperty VerticalAlignProperty = DependencyProperty.Register("VerticalAlign",
																					 typeof(PolygonTitleAlignmentVertical),
																					 typeof(PolygonSeriesTitle),
																					 new PropertyMetadata(PolygonTitleAlignmentVertical.CenterOfGravity, OnVerticalAlignChanged));

		/// <summary>
		/// Gets or sets horizontal alignment within X axis. This is a dependency property.
		/// </summary>
		[System.ComponentModel.DefaultValue(PolygonTitleAlignmentHorizontal.CenterOfGravity)]
		[Description("Gets or sets horizontal alignment within X axis. This is a dependency property.")]
		public PolygonTitleAlignmentHorizontal HorizontalAlign
		{
			get
			{
				return (PolygonTitleAlignmentHorizontal)GetValue(PolygonSeriesTitle.HorizontalAlignProperty);
			}

			set
			{
				SetValue(HorizontalAlignProperty, value);
			}
		}

		internal static void OnHorizontalAlignChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var title = (PolygonSeriesTitle)sender;
			PolygonTitleAlignmentHorizontal value = (PolygonTitleAlignmentHorizontal)e.NewValue;

			if (title.m_enumHorizAlign == value)
				return; //Value has not changed.

			title.m_enumHorizAlign = value;
			title.NotifyChange(RefreshOptionChart.None, null);
		}

        public static readonly DependencyProperty HorizontalAlignProperty = DependencyProperty.Register("HorizontalAlign",
																					   typeof(PolygonTitleAlignmentHorizontal),
																					   typeof(PolygonSeriesTitle),
																					   new PropertyMetadata(PolygonTitleAlignmentHorizontal.CenterOfGravity, OnHorizontalAlignChanged));

		/// <summary>
		/// Gets or sets offset of its aligned position. This is a dependency property.
		/// </summary>
		[Description("Gets or sets offset of its aligned position. This is a dependency property.")]
		public PointIntXY Offset
		{
			get { return (PointIntXY)GetValue(OffsetProperty); }
			set { SetValue(OffsetProperty, value); }
		}

		public static readonly DependencyProperty OffsetProperty = DependencyProperty.Register("Offset",
																	typeof(PointIntXY),
																	typeof(PolygonSeriesTitle),
																	new PropertyMetadata(null, OnOffsetChanged));

		internal static void OnOffsetChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var title = (PolygonSeriesTitle)sender;
			PointIntXY value = (PointIntXY)e.NewValue;

			// Reference comparison, as in the other OnOffsetChanged callbacks.
			if (title.m_offset == value)
				return; //Value has not changed.

			title.SetOffset(value);
			title.NotifyChange(RefreshOptionChart.None, null);
		}

        /// <summary>
        /// Gets or sets if limits text inside graph margins area. This is a dependency property.
        /// </summary>
        [System.ComponentModel.DefaultValue(false)]
        [Description("Gets or sets if limits text inside graph margins area. This is a dependency property.")]
		public bool LimitInsideGraphMargins
		{
			get { return (bool)GetValue(LimitInsideGraphMarginsProperty); }
			set { SetValue(LimitInsideGraphMarginsProperty, value); }
		}

		public static readonly DependencyProperty LimitInsideGraphMarginsProperty = DependencyProperty.Register("LimitInsideGraphMargins", 
																					typeof(bool), 
																					typeof(PolygonSeriesTitle), 
																					new PropertyMetadata(false, OnLimitInsideGraphMarginsChanged));

		internal static void OnLimitInsideGraphMarginsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var title = (PolygonSeriesTitle)sender;
			bool newValue = (bool)e.NewValue;

			// No notification is sent when the value is unchanged.
			if (title.m_bLimitInsideGraphMargins == newValue)
				return; //Value has not changed.

			title.m_bLimitInsideGraphMargins = newValue;
			title.NotifyChange(RefreshOptionChart.None, null);
		}

		/// <summary>
		/// Gets or sets if place title automatically on chart near the series data. This is a dependency property.
		/// </summary>
		[System.ComponentModel.DefaultValue(false)]
		[Description("Gets or sets if place title automatically on chart near the series data. This is a dependency property.")]
		public bool AutoPlacement
		{
			get { return (bool)GetValue(AutoPlacementProperty); }
			set { SetValue(AutoPlacementProperty, value); }
		}

		public static readonly DependencyProperty AutoPlacementProperty = DependencyProperty.Register("AutoPlacement",
																		  typeof(bool),
																		  typeof(PolygonSeriesTitle),
																		  new PropertyMetadata(false, OnAutoPlacementChanged));

		internal static void OnAutoPlacementChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var title = (PolygonSeriesTitle)sender;
			bool newValue = (bool)e.NewValue;

			if (title.m_bAutoPlacement == newValue)
				return; //Value has not changed.

			title.m_bAutoPlacement = newValue;
			// This is the only callback in the class that requests RefreshOptionChart.Full; the
			// others pass None.
			title.NotifyChange(RefreshOptionChart.Full, null);
		}

		/// <summary>
		/// Gets or sets if lock title position to current X and Y data values. Prevent automatic title placement routine from relocating the title. This is a dependency property.
		/// </summary>
		[System.ComponentModel.DefaultValue(false)]
		[Description("Gets or sets if lock title position to current X and Y data values. Prevent automatic title placement routine from relocating the title. This is a dependency property.")]
		public bool LockAutoPosition
		{
			get { return (bool)GetValue(LockAutoPositionProperty); }
			set { SetValue(LockAutoPositionProperty, value); }
		}

		public static readonly DependencyProperty LockAutoPositionProperty = DependencyProperty.Register("LockAutoPosition",
																			typeof(bool), typeof(PolygonSeriesTitle),
																			new PropertyMetadata(false, OnLockAutoPositionChanged));

		internal static void OnLockAutoPositionChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var title = (PolygonSeriesTitle)sender;
			bool newValue = (bool)e.NewValue;

			if (title.m_bLockAutoPosition == newValue)
				return; //Value has not changed.

			// The field is set through SetLockAutoPosition because locking also resets the drag
			// state.
			title.SetLockAutoPosition(newValue);
			title.NotifyChange(RefreshOptionChart.None, null);
		}

		/// <summary>
		/// Locking resets all drag shifts and stored drag positions to zero and places the title at
		/// the center of m_rect. For example, X=100, Y=40, Width=51, Height=20 gives a center of
		/// (125.5, 50), which the int casts truncate to (125, 50). The last mouse position is set
		/// to the same point. Unlocking clears the relative drag position to a NaN pair.
		/// </summary>
		private void SetLockAutoPosition(bool value)
		{
			m_bLockAutoPosition = value;

			if (m_bLockAutoPosition)
			{
				var seriesBoundingRectangle = this.m_rect;

				this.m_iDragMouseShiftX = 0;
				this.m_iDragMouseShiftY = 0;
				this.m_iStoreDragPositionX = 0;
				this.m_iStoreDragPositionY = 0;
				this.m_iPositionX = (int)(seriesBoundingRectangle.X + seriesBoundingRectangle.Width / 2.0f);
				this.m_iPositionY = (int)(seriesBoundingRectangle.Y + seriesBoundingRectangle.Height / 2.0f);
				this.m_iLastMouseMoveScreenPositionX = this.m_iPositionX;
				this.m_iLastMouseMoveScreenPositionY = this.m_iPositionY;
				// The same truncated center is passed to SetItemDragPosition.
				SetItemDragPosition((int)(seriesBoundingRectangle.X + seriesBoundingRectangle.Width / 2.0f),
					(int)(seriesBoundingRectangle.Y + seriesBoundingRectangle.Height / 2.0f), false);
			}
			else
			{
				this.m_bDragHasRelativePosition = false;
				// A NaN pair is stored together with the cleared flag.
				this.m_pointRelativeDragPosition = new PointDouble2D(Double.NaN, Double.NaN);
			}
		}
		#endregion

		#region Internal

		/// <summary>
		/// If any parameter has been changed, that needs chart uppdate, change returns true.
		/// </summary>
		internal override bool OnPropertyChanged(IChartNodeInt sender)
		{
			// Any exception from the base class or from the offset is caught, and the method then
			// reports false, meaning no change.
			try
			{
				bool returnvalue = base.OnPropertyChanged(sender);

				if (this.m_offset != null)
					returnvalue |= this.m_offset.OnPropertyChanged(this);

				return returnvalue;
			}
			catch
			{
				return false;
			}
		}
		#endregion

		#region Force to implement Freezable methods

		protected override System.Windows.Freezable CreateInstanceCore()
		{
			return new PolygonSeriesTitle();
		}
		#endregion

		#region DependencyProperties

		static PolygonSeriesTitle()
		{
			// Overrides VisibleProperty for this type only: the default becomes false, the
			// property affects rendering, and it keeps the TitleBasePropertyChanged callback. This
			// matches m_bVisible being set to false in SetLocalDefaults.
			TitleBase.VisibleProperty.OverrideMetadata(typeof(PolygonSeriesTitle),
														new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender,
														new PropertyChangedCallback(TitleBase.TitleBasePropertyChanged)));
		}


        #endregion
    }
    #endregion

    #region RoundAxisTitle class

    /// <summary>
    /// Round axes title.
    /// </summary>
    [TypeConverter(typeof(GeneralTypeConverter))]
    [System.Serializable]
    [Description("Round axes title.")]
	public class RoundAxisTitle : BorderedFilledTitle
    {
		#region Public constructors

		/// <summary>
		/// Unlike the other title classes, this constructor does not chain to an owner constructor;
		/// it relies on the base parameterless constructor.
		/// </summary>
		public RoundAxisTitle()
        {
        }

		public RoundAxisTitle(IChartNode owner) : base(owner)
		{

		}
		#endregion

		#region Create / Dispose

		internal RoundAxisTitle(IChartNode owner, DefaultFonts defaultFont) : base(owner, defaultFont)
        {

        }
		#endregion

		#region UI interaction methods

		/// <summary>
		/// Checks if mouse position is inside this title's working rectangle.
		/// </summary>
		public override bool IsPositionOver(int x, int y, bool useDIP = false)
		{
			// When useDIP is true, the coordinates are converted to physical pixels before the hit
			// test.
			if (useDIP)
				UserInteractiveObject.ToPhysicalInPlace(ref x, ref y);

			// For a rotated title, the point is rotated about the rectangle center by
			// m_dDrawAngle, converted to radians, so it can be tested against the unrotated
			// rectangle.
			if (this.m_dDrawAngle != 0)
			{
				//Rotate
				float xx, yy;

				// The rectangle center is taken as the mean of the left and right edges and the
				// mean of the top and bottom edges.
				xx = (this.m_rect.Left + this.m_rect.Right) / 2.0f;
				yy = (this.m_rect.Top + this.m_rect.Bottom) / 2.0f;
				PointFloat rPoint = MathRoutines.g_PointRotate(
					new PointFloat(x - xx, y - yy),
					MathRoutines.DegreesAsRadians(m_dDrawAngle));

				// The rotated point is shifted back from center-relative coordinates and truncated
				// to int.
				x = (int)(rPoint.X + xx); y = (int)(rPoint.Y + yy);
			}

			// Edges count as inside. With Left=0 and Right=100, x=100 hits, while an empty
			// rectangle never hits.
			if (m_rect != RectangleRD.Empty && m_rect.Left <= x && x <= m_rect.Right && m_rect.Top <= y && y <= m_rect.Bottom)
				return true;

			return false;
		}

		/// <summary>
		/// Gets string of object.
		/// </summary>
		/// <returns>Empty string.</returns>
		public override string ToString()
		{
			return "";
		}
        #endregion

        #region DependencyProperties

        internal static void OnVerticalAlignChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			RoundAxisTitle title = (RoundAxisTitle)sender;
			AlignmentVertical value = (AlignmentVertical)e.NewValue;

			// Callbacks in this region store the new value into the matching field only when it
			// differs, then notify with RefreshOptionChart.None.
			if (title.m_enumVertAlign == value)
                return; //Value has not changed.

			title.m_enumVertAlign = value;
			title.NotifyChange(RefreshOptionChart.None, null);
		}

		internal static void OnDistanceToAxisChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
			RoundAxisTitle title = (RoundAxisTitle)sender;
			int value = (int)e.NewValue;

			if (title.m_iDistanceFromAxis == value)
				return; //Value has not changed.

			title.m_iDistanceFromAxis = value;
			title.NotifyChange(RefreshOptionChart.None, null); 
		}

		internal static void OnRadialOffsetPercentageChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
			RoundAxisTitle title = (RoundAxisTitle)sender;
			int value = (int)e.NewValue;

			if (title.m_iRadialOffsetPercentage == value)
				return; //Value has not changed.

			title.m_iRadialOffsetPercentage = value;
			title.NotifyChange(RefreshOptionChart.None, null); 
		}

		internal static void OnRadialOffsetPixelsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
			RoundAxisTitle title = (RoundAxisTitle)sender;
			int value = (int)e.NewValue;

			if (title.m_iRadialOffsetPixels == value)
				return; //Value has not changed.

			title.m_iRadialOffsetPixels = value;
			title.NotifyChange(RefreshOptionChart.None, null); 
		}

		public static readonly DependencyProperty VerticalAlignProperty = DependencyProperty.Register("VerticalAlign",
																typeof(AlignmentVertical),
																typeof(RoundAxisTitle),
																new PropertyMetadata(AlignmentVertical.Center, OnVerticalAlignChanged));

		/// <summary>
		/// Gets or sets vertical alignment. This is a dependency property.
		/// </summary>
		[System.ComponentModel.DefaultValue(AlignmentVertical.Center)]
		[Description("Gets or sets vertical alignment. This is a dependency property.")]
		public AlignmentVertical VerticalAlign
        {
			get { return (AlignmentVertical)GetValue(VerticalAlignProperty); }
			set { SetValue(VerticalAlignProperty, value); }
		}

		/// <summary>
		/// The metadata default of 40 matches m_iDistanceFromAxis, so the field and the property
		/// start out equal.
		/// </summary>
		public static readonly DependencyProperty DistanceToAxisProperty = DependencyProperty.Register("DistanceToAxis",
																			typeof(int), typeof(RoundAxisTitle),
																			new PropertyMetadata(40, OnDistanceToAxisChanged));

		/// <summary>
		/// Gets or sets title distance from axis line. This is a dependency property.
		/// </summary>
		[System.ComponentModel.DefaultValue(40)]
		[Description("Gets or sets title distance from axis line. This is a dependency property.")]
		public int DistanceToAxis
        {
			get { return (int)GetValue(DistanceToAxisProperty); }
			set { SetValue(DistanceToAxisProperty, value); }
		}

		public static readonly DependencyProperty RadialOffsetPercentageProperty = DependencyProperty.Register("RadialOffsetPercentage",
																					typeof(int), typeof(RoundAxisTitle),
																					new PropertyMetadata(50, OnRadialOffsetPercentageChanged));

		private const int minRadialOffset_ = 0;
		private const int maxRadialOffset_ = 50;

		/// <summary>
		/// Gets or sets radial offset of title as percentage. 0 = axis begin, 100 = axis end. This is a dependency property.
		/// </summary>
		[System.ComponentModel.DefaultValue(50)]
		[Description("Gets or sets radial offset of title as percentage. 0 = axis begin, 100 = axis end. This is a dependency property.")]
		public int RadialOffsetPercentage
		{
			get { return (int)GetValue(RadialOffsetPercentageProperty); }
			set { SetValue(RadialOffsetPercentageProperty, value); }
		}

		public static readonly DependencyProperty RadialOffsetPixelsProperty = DependencyProperty.Register("RadialOffsetPixels",
																				typeof(int), typeof(RoundAxisTitle),
																				new PropertyMetadata(0, OnRadialOffsetPixelsChanged));

		/// <summary>
		/// Backing field for RadialOffsetPixels; it starts at 0 like the property's metadata
		/// default.
		/// </summary>
		internal int m_iRadialOffsetPixels;

		/// <summary>
		/// Radial offset of title as percentage. 0 = axis begin, 100 = axis end.
		/// </summary>
		[System.ComponentModel.DefaultValue(0)]
		[Description("Radial offset of title as percentage. 0 = axis begin, 100 = axis end.")]
		public int RadialOffsetPixels
		{
			get { return (int)GetValue(RadialOffsetPixelsProperty); }
			set { SetValue(RadialOffsetPixelsProperty, value); }
		}
		#endregion

		#region Force to implement Freezable methods

		/// <summary>
		/// Required by Freezable; returns an instance built by the parameterless constructor.
		/// </summary>
		protected override System.Windows.Freezable CreateInstanceCore()
		{
			return new RoundAxisTitle();
		}
		#endregion

		#region Private

		/// <summary>
		/// Rotation in degrees used by IsPositionOver; a value of 0 skips the rotation step.
		/// </summary>
		internal double m_dDrawAngle;
		#endregion

		#region Protected

		/// <summary>
		/// The initial values Center, 40 and 50 match the metadata defaults of VerticalAlign,
		/// DistanceToAxis and RadialOffsetPercentage.
		/// </summary>
		internal AlignmentVertical m_enumVertAlign = AlignmentVertical.Center;


		internal int m_iDistanceFromAxis = 40;

		internal int m_iRadialOffsetPercentage = 50;
		#endregion
	}
	#endregion

	#region RoundSeriesTitle class

	/// <summary>
	/// Round series title.
	/// </summary>
	[TypeConverter(typeof(GeneralTypeConverter))]
	[System.Serializable]
	[Description("Round series title.")]
	public class RoundSeriesTitle : BorderedFilledTitle
	{
        #region Public constructors

        /// <summary>
        /// Chains through a null owner and the round series default font to the internal
        /// constructor.
        /// </summary>
        public RoundSeriesTitle() : this(null)
        {
        }

        public RoundSeriesTitle(IChartNode owner) : this(owner, DefaultFonts.TitleRoundSeries)
        {
        }
		#endregion

		#region Private attributes        

		/// <summary>
		/// Field mirror of OffsetProperty, kept pointing at the same object as the property.
		/// </summary>
		internal PointIntXY m_pointOffset;
		#endregion

		#region Create / Dispose

		/// <summary>
		/// Base construction finishes first, then SetLocalDefaults creates the owned offset.
		/// </summary>
		internal RoundSeriesTitle(IChartNode owner, DefaultFonts defaultFont) : base(owner, defaultFont)
		{
			SetLocalDefaults();
		}

		private void SetLocalDefaults()
        {
			SetDefaultOffset();
        }

		protected override void Dispose(bool disposing)
		{
			// The owned offset is disposed only on the disposing path; the field is cleared in
			// both cases.
			if (disposing &&
				this.m_pointOffset != null)
				this.m_pointOffset.Dispose();

			this.m_pointOffset = null;

			base.Dispose(disposing);
		}

		private void SetDefaultOffset()
        {
			if (this.m_pointOffset != null)
				this.m_pointOffset.Dispose();

			this.m_pointOffset = new PointIntXY(this, 0, 0);

			// Writing the point into OffsetProperty fires OnOffsetChanged, which returns early
			// because the field already holds that point.
			SetCurrentValue(OffsetProperty, m_pointOffset);
		}
        #endregion

        #region Private methods

        /// <summary>
        /// A different offset disposes the old one, and null falls back to a fresh (0,0) point, as
        /// in the other title classes.
        /// </summary>
        private void SetOffset(PointIntXY offset)
		{
			if (this.m_pointOffset != null && this.m_pointOffset != offset)
				this.m_pointOffset.Dispose();

			this.m_pointOffset = offset;

			if (this.m_pointOffset != null)
				this.m_pointOffset.OnPropertyChanged(this);
			else
				SetDefaultOffset();
		}
		#endregion

		#region Internal methods

		internal override bool OnPropertyChanged(IChartNodeInt sender)
		{
			// The base result is ORed with the offset's result when an offset exists.
			bool returnvalue = base.OnPropertyChanged(sender);

			if (this.m_pointOffset != null)
				returnvalue |= this.m_pointOffset.OnPropertyChanged(this);

			return returnvalue;
		}
		#endregion

		#region DependencyProperties

		internal static void OnOffsetChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
			RoundSeriesTitle title = (RoundSeriesTitle)sender;
			PointIntXY value = (PointIntXY)e.NewValue;

			// Reference comparison; the early return also covers the write-back that
			// SetDefaultOffset makes.
			if (title.m_pointOffset == value)
				return; //Value has not changed.

			title.SetOffset(value);
			title.NotifyChange(RefreshOptionChart.None, null);
		}

		/// <summary>
		/// The null metadata default means each instance gets its own point from SetDefaultOffset
		/// instead of a shared object.
		/// </summary>
		public static readonly DependencyProperty OffsetProperty = DependencyProperty.Register("Offset",
																   typeof(PointIntXY),
																   typeof(RoundSeriesTitle),
																   new PropertyMetadata(null, OnOffsetChanged));

		/// <summary>
		/// Gets or sets offset. This is a dependency property.
		/// </summary>
		[Description("Gets or sets offset. This is a dependency property.")]
		public PointIntXY Offset
		{
			get { return (PointIntXY)GetValue(OffsetProperty); }
			set { SetValue(OffsetProperty, value); }
		}
		#endregion


		#region Force to implement Freezable methods

		/// <summary>
		/// Required by Freezable; the new instance starts with a null owner and default settings.
		/// </summary>
		protected override System.Windows.Freezable CreateInstanceCore()
		{
			return new RoundSeriesTitle();
		}
		#endregion
	}
    #endregion	
}

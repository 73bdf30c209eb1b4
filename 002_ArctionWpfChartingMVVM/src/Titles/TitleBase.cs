using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using Arction.WpfMediaFramework.LightningCharting.DirectXHwndHost;
using Arction.LightningChart.Wpf.EventTools;
using Arction.Wpf.TypeConverters;
using Arction.Wpf.SharedResources;
using Arction.Wpf.SharedResources.Fonts;
using Arction.Wpf.SharedResources.Colors;
using Arction.LightningChart.DirectX.Renderengine;
using Arction.LightningChart.Wpf.Series;
using Arction.Charting;
using Arction.LightningChart.Wpf;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine.Interface;
using Arction.RenderingEngine.Internals;

namespace Arction.Wpf.ChartingMVVM.Titles
{
	#region TitleBase
	/// <summary>
	/// Base class for titles.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Base class for titles.")]
	public abstract class TitleBase : DraggableObject
	{
		#region dependency properties
		/// <summary>
		/// Identifies the <see cref="Visible"/> dependency property.
		/// Registered name:		VisibleProperty
		/// </summary>
		public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register("Visible",
																							   typeof(bool),
																							   typeof(TitleBase),
																							   new PropertyMetadata(true, OnStaticPropertyChanged_Visible));
		/// <summary>
		/// Identifies the <see cref="Font"/> dependency property.
		/// Registered name:		FontProperty
		/// </summary>
		public static readonly DependencyProperty FontProperty = DependencyProperty.Register("Font",
																							 typeof(WpfFont),
																							 typeof(TitleBase),
																							 new PropertyMetadata(null, OnStaticPropertyChanged_Font));
		/// <summary>
		/// Identifies the <see cref="DrawRectangle"/> dependency property.
		/// Registered name:		DrawRectangleProperty
		/// </summary>
		public static readonly DependencyProperty DrawRectangleProperty = DependencyProperty.Register("DrawRectangle", typeof(RectangleXY), typeof(TitleBase), new PropertyMetadata(default(RectangleXY), UserInteractiveObject.OnStaticPropertyChanged_DrawRectangle));
		/// <summary>
		/// Identifies the <see cref="Color"/> dependency property.
		/// Registered name:		ColorProperty
		/// </summary>
		public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color",
																							  typeof(System.Windows.Media.Color),
																							  typeof(TitleBase),
																							  new PropertyMetadata(DefaultColors.Gold, OnStaticPropertyChanged_Color));
		/// <summary>
		/// Identifies the <see cref="Shadow"/> dependency property.
		/// Registered name:		ShadowProperty
		/// </summary>
		public static readonly DependencyProperty ShadowProperty = DependencyProperty.Register("Shadow",
																							  typeof(TextShadow),
																							  typeof(TitleBase),
																							  new PropertyMetadata(null, OnStaticPropertyChanged_Shadow));
		/// <summary>
		/// Identifies the <see cref="Angle"/> dependency property.
		/// Registered name:		AngleProperty
		/// </summary>
		public static readonly DependencyProperty AngleProperty = DependencyProperty.Register("Angle",
																							  typeof(double),
																							  typeof(TitleBase),
																							  new PropertyMetadata((double)0, OnStaticPropertyChanged_Angle));
		/// <summary>
		/// Identifies the <see cref="Text"/> dependency property.
		/// Registered name:		TextProperty
		/// </summary>
		public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text",
																							 typeof(string),
																							 typeof(TitleBase),
																							 new PropertyMetadata("Title", OnStaticPropertyChanged_Text));
		#endregion

		#region internal fields

		/// <summary>
		/// Rectangle where title was drawn last time.
		/// </summary>
		internal RectangleXY m_rectDrawUI;

		/// <summary>
		/// Current color for UI.
		/// </summary>
		internal System.Windows.Media.Color m_colorUI;

		/// <summary>
		/// Shadow.
		/// </summary>
		internal TextShadow m_shadow = null;

		/// <summary>
		/// Text rotation angle, in degrees. The rotation is applied around text center point.
		/// </summary>
		internal double m_dAngle = 0;

		[NonSerialized]
		internal float m_fOpacity;
		[NonSerialized]
		internal SharedFont m_usedSharedFont = null;
		/// <summary>
		/// Font reference.
		/// </summary>
		internal WpfFont m_fontRef = null;
		[NonSerialized]
		internal RectangleXY m_rectWPFDrawRectangle;
		#endregion

		#region Constructors and initialization
		/// <summary>
		/// Default constructor.
		/// </summary>
		public TitleBase() :
			this(null, FontUsage.Generic)
		{
		}
		/// <summary>
		/// Initializes a new instance of the TitleBase class.
		/// </summary>
		/// <param name="owner">Owner object.</param>
		public TitleBase(IChartNode owner) :
			this(owner, FontUsage.Generic)
		{
		}
		#endregion

		internal string m_strTitleText = "Title";
		/// <summary>
		/// These render-side copies are not serialized. OnDeserialized rebuilds each of them from
		/// the serialized UI fields, because deserialization does not run these initializers.
		/// </summary>
		[NonSerialized]
		internal RectangleRD m_rectDrawRD = RectangleRD.Empty;
		[NonSerialized]
		internal ColorRD m_colorRD = ExtensionsClass.ConvertToRef(DefaultColors.Gold);
		/// <summary>
		/// -1 marks the cached dimension as stale. Every handler that changes text size or rotation
		/// sets it back to -1.
		/// </summary>
		[NonSerialized]
		internal float m_dimensionCached = -1f;
		[NonSerialized]
		internal RectangleRD m_textExtent = RectangleRD.Empty;
		[NonSerialized]
		internal RectangleRD m_calculatedRect = RectangleRD.Empty;
		internal FontUsage m_fontUsage = FontUsage.Generic;
		/// <summary>
		/// Both public constructors end here, with the given owner or null and FontUsage.Generic.
		/// </summary>
		internal TitleBase(IChartNode internalOwner, FontUsage fontUsage)
			: base(internalOwner)
		{
			m_colorUI = ExtensionsClass.ConvertFromRef(m_colorRD);
			m_rectDrawUI = ChartTools.ConvertFromRef(m_rectDrawRD);

			// The font usage must be stored before InitializeSelfRendering, because CreateFont
			// maps m_fontUsage to the shared font it loads.
			m_fontUsage = fontUsage;

			InitializeSelfRendering();
		}

		#region Initialize
		/// <summary>
		/// Creates the shadow and the font, then pushes them and the colour into the dependency
		/// properties with SetCurrentValue, which keeps any binding on those properties in place.
		/// SetOwner runs this again when the shadow is missing.
		/// </summary>
		void InitializeSelfRendering()
		{
			CreateShadow();
			CreateFont();

			//Set default values
			m_rectDrawUI = ChartTools.ConvertFromRef(m_rectDrawRD);

			m_colorUI = ExtensionsClass.ConvertFromRef(m_colorRD);

			// The Color handler finds m_colorUI already equal to this value and returns without
			// flagging a redraw.
			this.SetCurrentValue(ColorProperty, m_colorUI);
		}
		/// <summary>
		/// Creates textshadow for title.
		/// </summary>
		protected virtual void CreateShadow()
		{
			// Disposing the old shadow first lets this run again, from SetOwner or
			// SetCurrentShadow, without leaving the previous instance undisposed.
			if (m_shadow != null)
				m_shadow.Dispose();
			m_shadow = new TextShadow((IChartNode)this);

			// m_shadow is assigned before this call, so the Shadow handler sees the same instance
			// and returns early instead of replacing it.
			this.SetCurrentValue(ShadowProperty, m_shadow);
		}
		/// <summary>
		/// Creates Title's font.
		/// </summary>
		protected virtual void CreateFont()
		{
			CreateFont(SharedFontTools.FontUsageX2SF(m_fontUsage));
		}
		/// <summary>
		/// Replaces the font with one built from the given shared font and disposes the previous
		/// WpfFont.
		/// </summary>
		internal void CreateFont(SharedFont newSF)
		{
			if (m_fontRef != null)
			{
				m_fontRef.Dispose();
				m_fontRef = null;
			}
			m_usedSharedFont = newSF;
			// m_fontRef is set before SetCurrentValue, so the Font handler takes its
			// same-reference branch and only re-attaches the owner, leaving the size caches
			// intact.
			m_fontRef = ExtensionsClass.CreateWpfFont(m_usedSharedFont, this);

			this.SetCurrentValue(FontProperty, m_fontRef);
		}

		#endregion

		#region SetCurrentColor
		/// <summary>
		/// The render colour is always derived from the UI colour, and both must change together.
		/// </summary>
		void SetCurrentColor(System.Windows.Media.Color valueUI)
		{
			this.m_colorUI = valueUI;
			this.m_colorRD = ExtensionsClass.ConvertToRef(this.m_colorUI);
		}
		#endregion

		#region Disposing
		/// <summary>
		/// Dispose of object resources.
		/// </summary>
		/// <param name="disposing">Value indicating whether disposing has been requested.</param>
		protected override void Dispose(bool disposing)
		{
			// The owned font and shadow are disposed only on an explicit dispose. The references
			// are dropped in either case.
			if (disposing)
			{
				if (m_fontRef != null)
					m_fontRef.Dispose();
				if (m_shadow != null)
					m_shadow.Dispose();
			}

			m_fontRef = null;
			m_usedSharedFont = null;
			m_shadow = null;

			base.Dispose(disposing);
		}
		#endregion

		void SetCurrentShadow(TextShadow valueUI)
		{
			// The outgoing shadow is disposed only when a different instance replaces it. A null
			// value is replaced by a fresh shadow, so m_shadow is never null when this returns.
			if (this.m_shadow != valueUI && this.m_shadow != null)
			{
				this.m_shadow.Dispose();
			}

			this.m_shadow = valueUI;

			if (this.m_shadow != null)
			{
				this.m_shadow.SetOwner(this);
			}
			else
			{
				CreateShadow();
			}
		}
		/// <summary>
		/// Runs after formatter deserialization. Non-serialized fields arrive as zero or null, so
		/// the sentinel, the caches, the render rectangle and the render colour are rebuilt here
		/// from the serialized UI values.
		/// </summary>
		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			this.m_dimensionCached = -1f;
			this.m_textExtent = ChartTools.ConvertToRef(this.m_rectDrawUI);
			this.m_calculatedRect = RectangleRD.Empty;
			// Relies on m_fontRef having been serialized with a value.
			this.m_usedSharedFont = this.m_fontRef.GetSF();
			this.m_rectDrawRD = ChartTools.ConvertToRef(this.m_rectDrawUI);
			this.SetCurrentColor(this.m_colorUI);
		}

		#region public override bool IsPositionOver(int x, int y)
		/// <summary>
		/// Gets value indicating if position is over object or not.
		/// Note: x and y are in DIP (WPF units).
		/// </summary>
		/// <param name="x">X in client coordinates. In DIP (WPF units).</param>
		/// <param name="y">Y in client coordinates. In DIP (WPF units).</param>
		/// <param name="useDIP">Set to true to define x,y in ControlUnits. The x,y will be then revserved to device units.</param>
		/// <returns>Value indicating if position is over object or not.</returns>
		public override bool IsPositionOver(int x, int y, bool useDIP = false)
		{
			//Using device units (for hit testing).
			if(useDIP)
				UserInteractiveObject.ConvertPosition(ref x, ref y);

			//Check if title is rotated.
			if (m_dAngle != 0)
			{

				// For a rotated title, the point is rotated about the centre of the draw rectangle
				// and then tested against the unrotated rectangle. For example, Left 80, Right
				// 120, Top 40 and Bottom 60 give the centre (100, 50).
				RectangleRD rd = this.m_rectDrawRD;

				//Get rectangle center.
				float cx = (rd.Left + rd.Right) / 2f;
				float cy = (rd.Top + rd.Bottom) / 2f;

				//Get position relative to center.
				float relativex = x - cx;
				float relativey = y - cy;

				//Rotate position relative to center.
				PointFloat pos = MathRoutines.RotatePointAroundOrigo(new PointFloat(relativex, relativey), MathRoutines.DegreesAsRadians(m_dAngle));

				//Actual position relative to center.
				x = (int)(pos.X + cx);
				// Casting back to int truncates toward zero, so the rotated point can shift by up
				// to one unit before the test.
				y = (int)(pos.Y + cy);
			}

			RectangleRD rect = this.m_rectDrawRD;

			// An empty rectangle, either before the first draw or after FreeDrawData, never
			// reports a hit. Points on the edges count as inside.
			if (rect != RectangleRD.Empty &&
				rect.Left <= x && x <= rect.Right &&
				rect.Top <= y && y <= rect.Bottom)
			{
				return true;
			}
			return false;
		}
		#endregion

		#region SetItemDragStartPosition
		/// <summary>
		/// Sets start position for dragging including offsets (parts if any) relative to mouse position.
		/// Usually sets start position like this: m_itemDragStartX = (int)m_rectDrawRD.Left;
		/// </summary>
		protected override void SetItemDragStartPosition()
		{
			base.SetItemDragStartPosition();
			if (m_rectDrawRD != RectangleRD.Empty)
			{
				// The drag starts at the left edge and the vertical middle: Top 40 and Height 20
				// give Y 50. When the rectangle is empty, X and Y keep what the base call set.
				m_itemDragStartX = (int)this.m_rectDrawRD.Left;
				m_itemDragStartY = (int)(this.m_rectDrawRD.Top + this.m_rectDrawRD.Height / 2f);
			}
			// The offsets are zeroed after the base call, so whatever it set for them is
			// discarded.
			m_itemDragStartOffsetX = 0;
			m_itemDragStartOffsetY = 0;
		}
		#endregion

		#region internal override bool SetOwner(IChartNodeInt owner)

		/// <summary>
		/// Returns true when anything was re-attached. A missing shadow forces full
		/// re-initialisation and a result of true. A debug-controlled shadow forces false whatever
		/// the base returned.
		/// </summary>
		internal override bool SetOwner(IChartNodeInt owner)
		{
			bool result = base.SetOwner(owner);
			if (this.m_shadow == null)
			{
				InitializeSelfRendering();
				result = true;
			}
			else
			{
				if (m_shadow.IsDebugControlled)
				{
					result = false;
				}
				else
				{
					result |= m_shadow.SetOwner(this);
				}
			}

			return result;
		}
		#endregion

		#region internal virtual void FreeDrawData()
		/// <summary>
		/// After this, hit testing reports no hit until a new draw rectangle is set.
		/// </summary>
		internal virtual void FreeDrawData()
		{
			this.m_rectDrawRD = RectangleRD.Empty;
			this.m_calculatedRect = RectangleRD.Empty;
		}
		#endregion

		#region static EventHandlers

		#region static internal void OnStaticPropertyChanged_Visible(DependencyObject d, DependencyPropertyChangedEventArgs e) {
		/// <summary>
		/// Executes when static property is changed.
		/// </summary>
		/// <param name="d">Dependency object on which some static property is changed.</param>
		/// <param name="e">Event data.</param>
		internal static void OnStaticPropertyChanged_Visible(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TitleBase obj = (TitleBase)d;

			bool newValue = (bool)e.NewValue;
			// The same value returns before the redraw flag and the notification, so setting a
			// value again has no effect.
			if (obj.m_bVisible == newValue)
				return;	// value is not changed

			obj.m_bVisible = newValue;



			obj.m_bRedrawNeeded = true;
			obj.NotifyChanges(0x10000u, null);
		}
		#endregion

		#region static internal void OnStaticPropertyChanged_Font(DependencyObject d, DependencyPropertyChangedEventArgs e)
		/// <summary>
		/// Executes when static property is changed.
		/// </summary>
		/// <param name="d">Dependency object on which some static property is changed.</param>
		/// <param name="e">Event data.</param>
		internal static void OnStaticPropertyChanged_Font(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TitleBase obj = (TitleBase)d;

			WpfFont newValue = (WpfFont)e.NewValue;
			// When the same instance comes back, as when CreateFont pushes its own font, only the
			// owner is re-attached and the caches stay valid.
			if (newValue == obj.m_fontRef && obj.m_fontRef != null)
			{
				obj.m_fontRef.SetOwner(obj);
			}
			else
			{
				obj.m_fontRef = newValue;
				obj.m_usedSharedFont = newValue.GetSF();
				// A new font changes the text size, so the calculated rectangle and the cached
				// dimension are cleared.
				obj.m_calculatedRect = RectangleRD.Empty;
				obj.m_dimensionCached = -1;

				obj.m_bRedrawNeeded = true;
				obj.NotifyChanges(0x10000u, null);
			}
		}
		#endregion

		#region static internal void OnStaticPropertyChanged_Color(DependencyObject d, DependencyPropertyChangedEventArgs e)
		/// <summary>
		/// Executes when static property is changed.
		/// </summary>
		/// <param name="d">Dependency object on which some static property is changed.</param>
		/// <param name="e">Event data.</param>
		internal static void OnStaticPropertyChanged_Color(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TitleBase obj = (TitleBase)d;

			System.Windows.Media.Color newValue = (System.Windows.Media.Color)e.NewValue;
			if (obj.m_colorUI == newValue)
				return;	// value is not changed

			// Colour does not affect layout, so no size cache is cleared here.
			obj.m_bRedrawNeeded = true;

			obj.SetCurrentColor(newValue);


			obj.NotifyChanges(0u, null);
		}
		#endregion

		#region static internal void OnStaticPropertyChanged_Shadow(DependencyObject d, DependencyPropertyChangedEventArgs e)
		/// <summary>
		/// Executes when static property is changed.
		/// </summary>
		/// <param name="d">Dependency object on which some static property is changed.</param>
		/// <param name="e">Event data.</param>
		internal static void OnStaticPropertyChanged_Shadow(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TitleBase obj = (TitleBase)d;

			TextShadow newValue = (TextShadow)e.NewValue;
			// Comparing first keeps SetCurrentShadow from disposing the shadow that is already in
			// use.
			if (obj.m_shadow == newValue)
				return;	// value is not changed

			obj.m_bRedrawNeeded = true;

			obj.SetCurrentShadow(newValue);


			obj.NotifyChanges(0u, null);
		}
		#endregion

		#region static internal void OnStaticPropertyChanged_Angle(DependencyObject d, DependencyPropertyChangedEventArgs e)
		/// <summary>
		/// Executes when static property is changed.
		/// </summary>
		/// <param name="d">Dependency object on which some static property is changed.</param>
		/// <param name="e">Event data.</param>
		internal static void OnStaticPropertyChanged_Angle(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TitleBase obj = (TitleBase)d;

			double newValue = (double)e.NewValue;
			if (obj.m_dAngle == newValue)
				return;	// value is not changed

			obj.m_dAngle = newValue;
			// Rotation clears only the cached dimension; the calculated rectangle is kept.
			obj.m_dimensionCached = -1;

			obj.m_bRedrawNeeded = true;
			obj.NotifyChanges(0x10000u, null);
		}
		#endregion

		#region static internal void OnStaticPropertyChanged_Text(DependencyObject d, DependencyPropertyChangedEventArgs e)
		/// <summary>
		/// Executes when static property is changed.
		/// </summary>
		/// <param name="d">Dependency object on which some static property is changed.</param>
		/// <param name="e">Event data.</param>
		internal static void OnStaticPropertyChanged_Text(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TitleBase obj = (TitleBase)d;

			string newValue = (string)e.NewValue;
			if (obj.m_strTitleText == newValue)
				return;	// value is not changed

			obj.m_strTitleText = newValue;
			// New text invalidates both the calculated rectangle and the cached dimension.
			obj.m_calculatedRect = RectangleRD.Empty;
			obj.m_dimensionCached = -1;

			obj.m_bRedrawNeeded = true;
			obj.NotifyChanges(0x10010u, null);
		}
		#endregion
		#endregion

		/// <summary>
		/// Publishes the render rectangle through the getter-only DrawRectangle. Each component is
		/// truncated to int: X 10.7 becomes 10 and Width 99.9 becomes 99.
		/// </summary>
		internal void SetDrawRectangle()
		{
			m_rectWPFDrawRectangle.X = (int)this.m_rectDrawRD.X;
			m_rectWPFDrawRectangle.Y = (int)this.m_rectDrawRD.Y;
			m_rectWPFDrawRectangle.Width = (int)this.m_rectDrawRD.Width;
			m_rectWPFDrawRectangle.Height = (int)this.m_rectDrawRD.Height;
			this.SetCurrentValue(DrawRectangleProperty, m_rectWPFDrawRectangle);
		}

		#region XAML interface
		/// <summary>
		/// Gets or sets if title is visible or not. This is a dependency property.
		/// </summary>
		[Description("Gets or sets if title is visible or not. This is a dependency property.")]
		[DefaultValue(true)]
		public bool Visible
		{
			get
			{
				return (bool)GetValue(VisibleProperty);
			}
			set
			{
				SetValue(VisibleProperty, value);
			}
		}
		/// <summary>
		/// Gets or sets title font. This is a dependency property.
		/// </summary>
		[Description("Gets or sets title font. This is a dependency property.")]
		[TypeConverter(typeof(WpfFont_ConverterFromString))]
		public WpfFont Font
		{
			get
			{
				return (WpfFont)GetValue(FontProperty);
			}
			set
			{
				SetValue(FontProperty, value);
			}
		}

		/// <summary>
		/// Gets title draw rectangle. This is a dependency property.
		/// </summary>
		[Description("Gets title draw rectangle. This is a dependency property.")]
		public RectangleXY DrawRectangle
		{
			get
			{
				return (RectangleXY)GetValue(DrawRectangleProperty);
			}
		}

		/// <summary>
		/// Gets or sets color. This is a dependency property.
		/// </summary>
		[Description("Gets or sets color. This is a dependency property.")]
		[DefaultValue(typeof(System.Windows.Media.Color), "OrangeRed")]
		public System.Windows.Media.Color Color
		{
			get
			{
				return (System.Windows.Media.Color)GetValue(ColorProperty);
			}
			set
			{
				SetValue(ColorProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets shadow below the text. This is a dependency property.
		/// </summary>
		[Description("Gets or sets shadow below the text. This is a dependency property.")]
		public TextShadow Shadow
		{
			get
			{
				return (TextShadow)GetValue(ShadowProperty);
			}
			set
			{
				SetValue(ShadowProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets text rotation angle, in degrees. The rotation is applied around text center point. This is a dependency property.
		/// </summary>
		[Description("Gets or sets text rotation angle, in degrees. The rotation is applied around text center point. This is a dependency property.")]
		[DefaultValue(typeof(double), "0")]
		public double Angle
		{
			get
			{
				return (double)GetValue(AngleProperty);
			}
			set
			{
				SetValue(AngleProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets title text. This is a dependency property.
		/// </summary>
		[Description("Gets or sets title text. This is a dependency property.")]
		[DefaultValue("Title")]
		public string Text
		{
			get
			{
				return (string)GetValue(TextProperty);
			}
			set
			{
				SetValue(TextProperty, value);
			}
		}
		#endregion
	}
	#endregion
}

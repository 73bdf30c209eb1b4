/*
 * Holds the settings of a MiniScale chart node: visibility, colour, line thickness, direction,
 * alignment, offset, preferred size and two MiniScaleTitle labels. Each setting is a WPF
 * dependency property whose changed callback copies the new value into a matching internal field
 * and then calls ckvgs, and does neither when the field already equals the value. The labels,
 * offset and preferred size are child objects owned by the MiniScale: replacing one disposes the
 * old instance and calls yspxo(this) on the new one. Construction runs MiniScale_Init, which
 * builds the default children by setting each field before its property, so the callbacks see no
 * change.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;

using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.Wpf.ChartingMVVM.Titles;

namespace Arction.Wpf.ChartingMVVM.Views.ViewXY
{
	#region MiniScale
	/// <summary>
	/// Miniscale represents a miniature axes equivalent.
	/// </summary>
	[TypeConverter(typeof(Arction.Wpf.ChartingMVVM.TypeConverters.GeneralTypeConverter))]
	[Description("Miniscale represents a miniature axes equivalent.")]
	[Serializable()]
	public class MiniScale : ChartNode
	{
		#region ChartNode implementation
		/// <summary>
		/// Releases all resources used by this MiniScale.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Child objects are disposed only when disposing is true; otherwise the references are
			// just dropped.
			if (disposing == true)
			{
				if (this.m_offset != null) this.m_offset.Dispose();
                if (this.m_labelX != null) this.m_labelX.Dispose();
                if (this.m_labelY != null) this.m_labelY.Dispose();
				if (m_preferredSize != null) m_preferredSize.Dispose();
			}

			// The fields are cleared in both cases, and base.Dispose runs only after that.
			this.m_offset = null;
            this.m_labelX = null;
            this.m_labelY = null;
			this.m_preferredSize = null;
			base.Dispose (disposing);
		}

		#endregion

		#region public MiniScale()
		/// <summary>
		/// Initializes a new instance of the MiniScale class.
		/// </summary>
		public MiniScale() : this((IChartNode)null) {}
		#endregion

		#region public MiniScale(...)
		/// <summary>
		/// Initializes a new instance of the MiniScale class.
		/// </summary>
		/// <param name="owner">Subnode owner.</param>
		public MiniScale(IChartNode owner) : base(owner)
		{
			// With the parameterless constructor the owner is null here, but the children are
			// still built, each created with this MiniScale as its constructor argument.
			this.MiniScale_Init();
		}
		#endregion

		#region MiniScale_Init ()
		void MiniScale_Init ()
		{
			// Each Init method assigns its field before calling SetCurrentValue, so the property
			// changed callback finds the field already equal and returns without calling ckvgs.
			this.InitLabelX ();
			this.InitLabelY ();
			this.InitOffset ();
			this.InitPreferredSize ();
			
			// m_colorUI is derived from m_colorRD (initialised to Green with alpha 160) through
			// ExtensionsClass.jdozb. SetCurrentValue then makes the Color property start from that
			// value instead of the registered Colors.Green default.
			this.m_colorUI = ExtensionsClass.jdozb(this.m_colorRD);
			this.SetCurrentValue(ColorProperty, m_colorUI);
		}
		#endregion


        #region InitPreferredSize()
        void InitPreferredSize()
		{
			// Disposes any earlier size before replacing it, so calling this again does not leave
			// the old SizeDoubleXY undisposed.
			if (m_preferredSize != null) m_preferredSize.Dispose ();

			// The default preferred size is 60 by 60.
			this.m_preferredSize = new SizeDoubleXY(this, 60, 60);
			this.SetCurrentValue(PreferredSizeProperty, this.m_preferredSize);
		}
		#endregion

		#region SetPreferredSize(...)
		void SetPreferredSize(SizeDoubleXY value)
		{
			// The old size is disposed only when it is a different instance; assigning the same
			// object again keeps it alive.
			if (this.m_preferredSize != null && this.m_preferredSize != value) this.m_preferredSize.Dispose();

			this.m_preferredSize = value;
			if (this.m_preferredSize != null)
			{
				this.m_preferredSize.yspxo(this);
			}
			else
			{
				// Example: PreferredSize = null disposes the old size, stores null, then lands
				// here; a new 60 by 60 size is created and set, and its callback returns early
				// because the field already matches.
				this.InitPreferredSize();
			}
		}
		#endregion

		#region Private fields

		/// <summary>
		/// Backing fields mirror the dependency property values, and the changed callbacks compare
		/// against them to skip redundant updates. Their initializers match the registered
		/// defaults, except m_colorUI, which MiniScale_Init fills in.
		/// </summary>
		internal bool m_bVisible = false;
		internal Color m_colorUI;
		internal bool m_bShowX = true;
		internal bool m_bShowY = true;
		internal VerticalDirection m_enumDirection = VerticalDirection.Up;
		internal SizeDoubleXY m_preferredSize;
		internal int m_iThickness = 4;
		internal AlignmentVertical m_enumVertAlign = AlignmentVertical.Center;
		internal AlignmentHorizontal m_enumHorizAlign = AlignmentHorizontal.Right;
		internal PointIntXY m_offset;
        internal MiniScaleTitle m_labelX;
        internal MiniScaleTitle m_labelY;

        /// <summary>
        /// Not serialized; OnDeserialized rebuilds it from the serialized m_colorUI.
        /// </summary>
        [NonSerialized]
		internal ColorRD m_colorRD = ColorRD.FromArgb(160, ColorRD.Green);

		/// <summary>
		/// The cached values below are excluded from serialization and start as NaN or empty
		/// strings. OnDeserialized resets them to these same values because field initializers do
		/// not run when the object is deserialized.
		/// </summary>
		[NonSerialized]
		internal double m_cachedX1 = double.NaN;
		[NonSerialized]
		internal double m_cachedX2 = double.NaN;
		[NonSerialized]
		internal double m_cachedY1 = double.NaN;
		[NonSerialized]
		internal double m_cachedY2 = double.NaN;
		[NonSerialized]
		internal string m_cachedLabelXText = "";
		[NonSerialized]
		internal string m_cachedLabelYText = "";
		[NonSerialized]
		internal double m_cachedWidth = double.NaN;
		[NonSerialized]
		internal double m_cachedHeight = double.NaN;

		#endregion

		#region InitLabelX ()
		void InitLabelX ()
		{
			// Disposes a previous X title before replacing it.
			if (m_labelX != null) m_labelX.Dispose ();

            m_labelX = new MiniScaleTitle(this);
			// xjasu receives the title's xmhzk and m_colorUI fields by reference together with
			// DarkCyan; the title's Color property is then set from jdozb of xmhzk.
			ChartTools.xjasu (ref this.m_labelX.xmhzk, ColorRD.DarkCyan, ref this.m_labelX.m_colorUI);
			// The X label is aligned Far at distance 5, and these field values are then pushed
			// into the title's own dependency properties with SetCurrentValue.
			this.m_labelX.m_enumAlign = Alignment.Far;
			this.m_labelX.m_iDistance = 5;
			this.m_labelX.SetCurrentValue(Titles.TitleBase.ColorProperty, ExtensionsClass.jdozb(this.m_labelX.xmhzk));
			this.m_labelX.SetCurrentValue(MiniScaleTitle.AlignProperty, this.m_labelX.m_enumAlign);
			this.m_labelX.SetCurrentValue(MiniScaleTitle.DistanceProperty, this.m_labelX.m_iDistance);
			// Setting LabelXProperty after m_labelX already holds the title makes
			// OnLabelXPropertyChanged return early.
			this.SetCurrentValue(LabelXProperty, this.m_labelX);
		}
		#endregion

		#region InitLabelY ()
		/// <summary>
		/// Same steps as InitLabelX, except that the Y label is aligned Center.
		/// </summary>
		void InitLabelY ()
		{
			if (m_labelY != null) m_labelY.Dispose ();

            m_labelY = new MiniScaleTitle(this);
			ChartTools.xjasu (ref m_labelY.xmhzk, ColorRD.DarkCyan, ref this.m_labelY.m_colorUI);
			this.m_labelY.m_enumAlign = Alignment.Center;
			this.m_labelY.m_iDistance = 5;
			this.m_labelY.SetCurrentValue(Titles.TitleBase.ColorProperty, ExtensionsClass.jdozb(this.m_labelY.xmhzk));
			this.m_labelY.SetCurrentValue(MiniScaleTitle.AlignProperty, this.m_labelY.m_enumAlign);
			this.m_labelY.SetCurrentValue(MiniScaleTitle.DistanceProperty, this.m_labelY.m_iDistance);
			this.SetCurrentValue(LabelYProperty, this.m_labelY);
		}
		#endregion

		#region InitOffset ()
		void InitOffset ()
		{
			if (this.m_offset != null) this.m_offset.Dispose ();

			// The default offset is (0, 0), owned by this MiniScale.
			this.m_offset = new PointIntXY(this, 0, 0);
			this.SetCurrentValue(OffsetProperty, this.m_offset);
		}
		#endregion

		#region OnDeserialized (...)
		[OnDeserialized()]
		void OnDeserialized (StreamingContext value)
		{
			// Restores the non-serialized caches to their starting values, NaN for numbers and
			// empty for label texts.
			this.m_cachedX1 = double.NaN;
			this.m_cachedX2 = double.NaN;
			this.m_cachedY1 = double.NaN;
			this.m_cachedY2 = double.NaN;
			this.m_cachedLabelXText = "";
			this.m_cachedLabelYText = "";
			this.m_cachedWidth = double.NaN;
			this.m_cachedHeight = double.NaN;

			// m_colorRD is not serialized, so it is recomputed from the restored m_colorUI through
			// ExtensionsClass.jdoza.
			this.m_colorRD = ExtensionsClass.jdoza(m_colorUI);
		}
		#endregion

		#region SetOffset (...)
		void SetOffset(PointIntXY value)
		{
			// Works like SetPreferredSize: a different old offset is disposed, and the same
			// instance is kept.
			if (this.m_offset != null && this.m_offset != value) this.m_offset.Dispose();

			this.m_offset = value;
			if (this.m_offset != null)
			{
				this.m_offset.yspxo(this);
			}
			else
			{
				// A null offset is replaced by a new (0, 0) offset instead of staying null.
				this.InitOffset();
			}
		}
		#endregion

		#region SetLabelX (...)
		void SetLabelX(MiniScaleTitle value)
		{
			// The old title is disposed only if a different title replaces it.
			if (this.m_labelX != null && this.m_labelX != value) this.m_labelX.Dispose();

			this.m_labelX = value;
			// Unlike SetOffset and SetPreferredSize, a null title stays null here. The yspxo
			// override creates a default title the next time it runs and finds the field null.
			if (this.m_labelX != null)
			{
				this.m_labelX.yspxo(this);
			}
		}
        #endregion

        #region SetLabelY (...)

		void SetLabelY(MiniScaleTitle value)
		{
			if (this.m_labelY != null && this.m_labelY != value) this.m_labelY.Dispose();

			this.m_labelY = value;
			if (this.m_labelY != null)
			{
				this.m_labelY.yspxo(this);
			}
		}
		#endregion

		#region Interface IChartNodeInt
		/// <summary>
		/// Set subnode owners.
		/// </summary>
		[Description("Set subnode owners.")]
		internal override bool yspxo(IChartNodeInt owner)
		{
			// Every child is visited even after one reports a change, because |= on bool always
			// evaluates its right side.
			bool bModified = base.yspxo(owner);

			// A null child is replaced by its default through the matching Init method, and that
			// replacement does not add to the returned flag.
			if (this.m_labelX != null) bModified |= this.m_labelX.yspxo(this);
            else this.InitLabelX();

            if (this.m_labelY != null) bModified |= this.m_labelY.yspxo(this);
            else this.InitLabelY();

            if (this.m_offset != null) bModified |= this.m_offset.yspxo (this);
			else this.InitOffset ();

			if (this.m_preferredSize != null) bModified |= this.m_preferredSize.yspxo (this);
			else this.InitPreferredSize ();


			return bModified;
		}
		#endregion

		/// <summary>
		/// For debugging, returns empty string.
		/// </summary>
		[SuppressMessage("Microsoft.Globalization", "CA1307:SpecifyStringComparison", MessageId = "System.String.Replace(System.String,System.String)")]
		public override string ToString()
		{
			return string.Empty;
		}


		#region Get/Set DependencyProperties in C# Code

		#region VisibleProperty

		/// <summary>
		/// Gets or sets is miniscale visible or not. This is a dependency property.
		/// </summary>
		[Description("Gets or sets is miniscale visible or not. This is a dependency property.")]
		[DefaultValue(false)]
		public bool Visible
		{
			// Reads the dependency property value, which the changed callback keeps equal to
			// m_bVisible.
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
		/// Identifies the <see cref="Visible"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register
			(
				ryehn.relyo(10666),
				typeof(bool),
				typeof(MiniScale),
				new PropertyMetadata(
					false,
					new PropertyChangedCallback(OnVisiblePropertyChanged)
					)
			);

		#endregion

		#region ColorProperty

		/// <summary>
		/// Gets or sets color. This is a dependency property.
		/// </summary>
		[Description("Gets or sets color. This is a dependency property.")]
		public Color Color
		{
			get
			{
				return (Color)GetValue(ColorProperty);
			}
			// A new colour also updates m_colorRD, because the callback passes both colour fields
			// to ChartTools.xjast.
			set
			{
				SetValue(ColorProperty, value);
			}
		}

		/// <summary>
		/// Identifies the <see cref="Color"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ColorProperty = DependencyProperty.Register
			(
				ryehn.relyo(10674),
				typeof(Color),
				typeof(MiniScale),
				new PropertyMetadata(
					Colors.Green,
					new PropertyChangedCallback(OnColorPropertyChanged)
					)
			);

		#endregion

		#region DirectionProperty

		/// <summary>
		/// Gets or sets Y line direction. This is a dependency property.
		/// </summary>
		[Description("Gets or sets Y line direction. This is a dependency property.")]
		[DefaultValue(VerticalDirection.Up)]
		public VerticalDirection Direction
		{
			get
			{
				return (VerticalDirection)GetValue(DirectionProperty);
			}
			set
			{
				SetValue(DirectionProperty, value);
			}
		}

		/// <summary>
		/// Identifies the <see cref="Direction"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty DirectionProperty = DependencyProperty.Register
			(
				ryehn.relyo(10684),
				typeof(VerticalDirection),
				typeof(MiniScale),
				new PropertyMetadata(
					VerticalDirection.Up,
					new PropertyChangedCallback(OnDirectionPropertyChanged)
					)
			);

		#endregion

		#region ShowXProperty

		/// <summary>
		/// Gets or sets if show X dimension. This is a dependency property.
		/// </summary>
		[Description("Gets or sets if show X dimension. This is a dependency property.")]
		[DefaultValue(true)]
		public bool ShowX
		{
			get
			{
				return (bool)GetValue(ShowXProperty);
			}
			set
			{
				SetValue(ShowXProperty, value);
			}
		}

		/// <summary>
		/// Identifies the <see cref="ShowX"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ShowXProperty = DependencyProperty.Register
			(
				ryehn.relyo(10626),
				typeof(bool),
				typeof(MiniScale),
				new PropertyMetadata(
					true,
					new PropertyChangedCallback(OnShowXPropertyChanged)
					)
			);

		#endregion

		#region ShowYProperty

		/// <summary>
		/// Gets or sets if show Y dimension. This is a dependency property.
		/// </summary>
		[Description("Gets or sets if show Y dimension. This is a dependency property.")]
		[DefaultValue(true)]
		public bool ShowY
		{
			get
			{
				return (bool)GetValue(ShowYProperty);
			}
			set
			{
				SetValue(ShowYProperty, value);
			}
		}

		/// <summary>
		/// Identifies the <see cref="ShowY"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ShowYProperty = DependencyProperty.Register
			(
				ryehn.relyo(10636),
				typeof(bool),
				typeof(MiniScale),
				new PropertyMetadata(
					true,
					new PropertyChangedCallback(OnShowYPropertyChanged)
					)
			);

		#endregion

		#region PreferredSizeProperty

		/// <summary>
		/// Gets or sets preferred size. This is a dependency property.
		/// </summary>
		[Description("Gets or sets preferred size. This is a dependency property.")]
		public SizeDoubleXY PreferredSize
		{
			// After construction this returns the same instance as m_preferredSize; the registered
			// default null is replaced in MiniScale_Init.
			get
			{
				return (SizeDoubleXY)GetValue(PreferredSizeProperty);
			}
			// Assigning null does not leave the size null: SetPreferredSize installs a new 60 by
			// 60 size.
			set
			{
				SetValue(PreferredSizeProperty, value);
			}
		}

		/// <summary>
		/// Identifies the <see cref="PreferredSize"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty PreferredSizeProperty = DependencyProperty.Register
			(
				ryehn.relyo(10646),
				typeof(SizeDoubleXY),
				typeof(MiniScale),
				new PropertyMetadata(
					null,
					new PropertyChangedCallback(OnPreferredSizePropertyChanged)
					)
			);

		#endregion

		#region ThicknessProperty

		/// <summary>
		/// Gets or sets dimension lines thickness. This is a dependency property.
		/// </summary>
		[Description("Gets or sets dimension lines thickness. This is a dependency property.")]
		[DefaultValue(4)]
		public int Thickness
		{
			// Returns the coerced value, so it is always between 1 and 20.
			get
			{
				return (int)GetValue(ThicknessProperty);
			}
			// SetValue runs OnCoerceThicknessProperty first; for example, Thickness = 0 stores and
			// reads back 1.
			set
			{
				SetValue(ThicknessProperty, value);
			}
		}

		/// <summary>
		/// Identifies the <see cref="Thickness"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ThicknessProperty = ChartNode.ckvgk<int, MiniScale>(ryehn.relyo(10648), 4, new PropertyChangedCallback(OnThicknessPropertyChanged), new ChartNode.mowsf(OnCoerceThicknessProperty), null);

		#endregion

		#region VerticalAlignProperty

		/// <summary>
		/// Gets or sets vertical alignment. This is a dependency property.
		/// </summary>
		[Description("Gets or sets vertical alignment. This is a dependency property.")]
		[DefaultValue(AlignmentVertical.Center)]
		public AlignmentVertical VerticalAlign
		{
			get
			{
				return (AlignmentVertical)GetValue(VerticalAlignProperty);
			}
			set
			{
				SetValue(VerticalAlignProperty, value);
			}
		}

		/// <summary>
		/// Identifies the <see cref="VerticalAlign"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty VerticalAlignProperty = DependencyProperty.Register
			(
				ryehn.relyo(11886),
				typeof(AlignmentVertical),
				typeof(MiniScale),
				new PropertyMetadata(
					AlignmentVertical.Center,
					new PropertyChangedCallback(OnVerticalAlignPropertyChanged)
					)
			);

		#endregion

		#region HorizontalAlignProperty

		/// <summary>
		/// Gets or sets horizontal alignment. This is a dependency property.
		/// </summary>
		[Description("Gets or sets horizontal alignment. This is a dependency property.")]
		[DefaultValue(AlignmentHorizontal.Right)]
		public AlignmentHorizontal HorizontalAlign
		{
			get
			{
				return (AlignmentHorizontal)GetValue(HorizontalAlignProperty);
			}
			set
			{
				SetValue(HorizontalAlignProperty, value);
			}
		}

		/// <summary>
		/// Identifies the <see cref="HorizontalAlign"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty HorizontalAlignProperty = DependencyProperty.Register
			(
				ryehn.relyo(11888),
				typeof(AlignmentHorizontal),
				typeof(MiniScale),
				new PropertyMetadata(
					AlignmentHorizontal.Right,
					new PropertyChangedCallback(OnHorizontalAlignPropertyChanged)
					)
			);

		#endregion

		#region OffsetProperty

		/// <summary>
		/// Gets or sets offset from position set by HorizontalAlign and VerticalAlign. This is a dependency property.
		/// </summary>
		[Description("Gets or sets offset from position set by HorizontalAlign and VerticalAlign. This is a dependency property.")]
		public PointIntXY Offset
		{
			get
			{
				return (PointIntXY)GetValue(OffsetProperty);
			}
			// Assigning null is replaced by a new (0, 0) offset; assigning a different offset
			// disposes the old one.
			set
			{
				SetValue(OffsetProperty, value);
			}
		}

		/// <summary>
		/// Identifies the <see cref="Offset"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty OffsetProperty = DependencyProperty.Register
			(
				ryehn.relyo(11840),
				typeof(PointIntXY),
				typeof(MiniScale),
				new PropertyMetadata(
					null,
					new PropertyChangedCallback(OnOffsetPropertyChanged)
					)
			);

		#endregion

		#region LabelXProperty

		/// <summary>
		/// Gets or sets X dimension label style. This is a dependency property.
		/// </summary>
		[Description("Gets or sets X dimension label style. This is a dependency property.")]
		public MiniScaleTitle LabelX
		{
			get
			{
				return (MiniScaleTitle)GetValue(LabelXProperty);
			}
			// Assigning null stores null until yspxo runs again; assigning a different title
			// disposes the previous one.
			set
			{
				SetValue(LabelXProperty, value);
			}
		}

		/// <summary>
		/// Identifies the <see cref="LabelX"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty LabelXProperty = DependencyProperty.Register
			(
				ryehn.relyo(11849),
				typeof(MiniScaleTitle),
				typeof(MiniScale),
				new PropertyMetadata(
					null,
					new PropertyChangedCallback(OnLabelXPropertyChanged)
					)
			);

		#endregion

		#region LabelYProperty

		/// <summary>
		/// Gets or sets Y dimension label style. This is a dependency property.
		/// </summary>
		[Description("Gets or sets Y dimension label style. This is a dependency property.")]
        public MiniScaleTitle LabelY
		{
			get
			{
				return (MiniScaleTitle)GetValue(LabelYProperty);
			}
			// Behaves as the LabelX setter, using SetLabelY.
			set
			{
				SetValue(LabelYProperty, value);
			}
		}

		/// <summary>
		/// Identifies the <see cref="LabelY"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty LabelYProperty = DependencyProperty.Register
			(
				ryehn.relyo(11858),
				typeof(MiniScaleTitle),
				typeof(MiniScale),
				new PropertyMetadata(
					null,
					new PropertyChangedCallback(OnLabelYPropertyChanged)
					)
			);

		#endregion

		#region DependencyProperty callbacks

		/// <summary>
		/// Every callback below follows the same steps: cast the owner, compare the new value with
		/// the backing field, return if equal, otherwise store it and call ckvgs.
		/// </summary>
		private static void OnVisiblePropertyChanged (DependencyObject owner, DependencyPropertyChangedEventArgs e)
		{
			MiniScale src = (MiniScale) owner;
			bool value = (bool) e.NewValue;
			if (src.m_bVisible == value) return;

			src.m_bVisible = value;
			src.ckvgs ();
		}

		private static void OnColorPropertyChanged (DependencyObject owner, DependencyPropertyChangedEventArgs e)
		{
			MiniScale src = (MiniScale) owner;
			Color value = (Color) e.NewValue;
			if (src.m_colorUI == value) return;

			// xjast receives m_colorUI and m_colorRD by reference with the new colour, so both
			// fields change together.
			ChartTools.xjast(ref src.m_colorUI, value, ref src.m_colorRD);
			src.ckvgs ();
		}

		private static void OnDirectionPropertyChanged (DependencyObject owner, DependencyPropertyChangedEventArgs e)
		{
			MiniScale src = (MiniScale) owner;
			VerticalDirection value = (VerticalDirection) e.NewValue;
			if (src.m_enumDirection == value) return;

			src.m_enumDirection = value;
			src.ckvgs ();
		}

		private static void OnShowXPropertyChanged (DependencyObject owner, DependencyPropertyChangedEventArgs e)
		{
			MiniScale src = (MiniScale) owner;
			bool value = (bool) e.NewValue;
			if (src.m_bShowX == value) return;

			src.m_bShowX = value;
			src.ckvgs ();
		}

		private static void OnShowYPropertyChanged (DependencyObject owner, DependencyPropertyChangedEventArgs e)
		{
			MiniScale src = (MiniScale) owner;
			bool value = (bool) e.NewValue;
			if (src.m_bShowY == value) return;

			src.m_bShowY = value;
			src.ckvgs ();
		}

		private static void OnPreferredSizePropertyChanged (DependencyObject owner, DependencyPropertyChangedEventArgs e)
		{
			MiniScale src = (MiniScale) owner;
			SizeDoubleXY value = (SizeDoubleXY) e.NewValue;
			// The comparison is by reference; assigning the same SizeDoubleXY object again does
			// nothing and does not dispose it.
			if (src.m_preferredSize == value) return;

			src.SetPreferredSize (value);
			src.ckvgs ();
		}

		private static void OnThicknessPropertyChanged (DependencyObject owner, DependencyPropertyChangedEventArgs e)
		{
			MiniScale src = (MiniScale) owner;
			int value = (int)e.NewValue;
			// e.NewValue has already passed coercion, so m_iThickness stays within 1 to 20.
			if (src.m_iThickness == value) return;

			src.m_iThickness = value;
			src.ckvgs ();
		}
		/// <summary>
		/// Callback for ThicknessProperty dependency property. Coerce value.
		/// </summary>
		private static object OnCoerceThicknessProperty(DependencyObject owner, object baseValue)
		{
			int value = (int)baseValue;
			// Clamps to 1..20: 0 or any negative value becomes 1, 25 becomes 20, and 7 is kept.
			if (value < 1) value = 1;
			else if (value > 20) value = 20;
			return value;
		}

		private static void OnVerticalAlignPropertyChanged (DependencyObject owner, DependencyPropertyChangedEventArgs e)
		{
			MiniScale src = (MiniScale) owner;
			AlignmentVertical value = (AlignmentVertical) e.NewValue;
			if (src.m_enumVertAlign == value) return;

			src.m_enumVertAlign = value;
			src.ckvgs ();
		}

		private static void OnHorizontalAlignPropertyChanged (DependencyObject owner, DependencyPropertyChangedEventArgs e)
		{
			MiniScale src = (MiniScale) owner;
			AlignmentHorizontal value = (AlignmentHorizontal) e.NewValue;
			if (src.m_enumHorizAlign == value) return;

			src.m_enumHorizAlign = value;
			src.ckvgs ();
		}

		private static void OnOffsetPropertyChanged (DependencyObject owner, DependencyPropertyChangedEventArgs e)
		{
			MiniScale src = (MiniScale) owner;
			PointIntXY value = (PointIntXY) e.NewValue;
			// The comparison is by reference; a null value reaches SetOffset, which creates a
			// default offset.
			if (src.m_offset == value) return;

			// SetOffset disposes the replaced offset before ckvgs runs.
			src.SetOffset (value);
			src.ckvgs ();
		}

		private static void OnLabelXPropertyChanged (DependencyObject owner, DependencyPropertyChangedEventArgs e)
		{
			MiniScale src = (MiniScale) owner;
			MiniScaleTitle value = (MiniScaleTitle) e.NewValue;
			// The comparison is by reference; a null value is stored as null by SetLabelX.
			if (src.m_labelX == value) return;

			src.SetLabelX (value);
			src.ckvgs ();
		}

		private static void OnLabelYPropertyChanged (DependencyObject owner, DependencyPropertyChangedEventArgs e)
		{
			MiniScale src = (MiniScale) owner;
			MiniScaleTitle value = (MiniScaleTitle) e.NewValue;
			// Same as the X label callback, using SetLabelY.
			if (src.m_labelY == value) return;

			src.SetLabelY (value);
			src.ckvgs ();
		}

		#endregion

		#endregion

		#region CreateInstanceCore override
		/// <summary>
		/// Overrides the abstract Freezable.CreateInstanceCore() method.
		/// </summary>
		/// <returns>Inheriting class instance.</returns>
		protected override Freezable CreateInstanceCore()
		{
			// Freezable needs a fresh instance of the concrete type; the parameterless constructor
			// builds one with a null owner and default children.
			return new MiniScale();
		}
		#endregion
	}
	#endregion
}

using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.RenderingDefinitions;

namespace Arction.Wpf.ChartingMVVM
{
	/// <summary>
	/// TextShadow class shows a shadow behind it's master text.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("TextShadow class shows a shadow behind it's master text.")]
	public class TextShadow:ChartNode
	{
		#region Fields

		/// <summary>
		/// Drop-shadow offset.
		/// </summary>
		internal PointIntXY m_offset;

		/// <summary>
		/// Drop-shadow color.
		/// </summary>
		internal System.Windows.Media.Color m_colorUI;

		/// <summary>
		/// High-contrast shadow color.
		/// </summary>
		internal System.Windows.Media.Color m_contrastColorUI;

		/// <summary>
		/// Shadow style.
		/// </summary>
		internal TextShadowStyle m_style=TextShadowStyle.DropShadow;

		/// <summary>
		/// Drop-shadow color used in rendering.
		/// </summary>
		[NonSerialized]
		internal ColorRD m_colorDefaultDrop=ColorRD.FromArgb(160,ColorRD.Black);

		/// <summary>
		/// High-contrast shadow color used in rendering.
		/// </summary>
		[NonSerialized]
		internal ColorRD m_colorDefaultHighContrast=ColorRD.FromArgb(100,ColorRD.White);

		#endregion

		#region Constructors and destructor

		/// <summary>
		/// Constructor.
		/// </summary>
		public TextShadow():this(null) { }

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">Owner object.</param>
		public TextShadow(IChartNode owner):base(owner)
		{
			//Setup default values.
			TextShadow_Clear();
			
			//Assign colors also in the dependency objects.
			m_colorUI = m_colorDefaultDrop.ToMediaColor();
			// The constructor copies the rendering colours into the UI fields before pushing them
			// to the dependency properties, so the change callbacks see equal values and skip a
			// redundant redraw.
			m_contrastColorUI = m_colorDefaultHighContrast.ToMediaColor();
			// SetCurrentValue keeps any binding or local value on the property intact, unlike
			// SetValue, which would replace it.
			SetCurrentValue(DropColorProperty,m_colorUI);
			SetCurrentValue(ContrastColorProperty,m_contrastColorUI);
		}

		/// <summary>
		/// Dispose resources used by this object.
		/// </summary>
		/// <param name="disposing">True if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			//Releasea managed resources.
			if(disposing)
			{
				// The offset is owned by this shadow and disposed with it; a replaced offset is
				// disposed in ReplaceOffset.
				if(m_offset!=null)m_offset.Dispose();
			}

			m_offset=null;
			base.Dispose(disposing);
		}

		#endregion

		#region Methods

		/// <summary>
		/// Clears all settings.
		/// </summary>
		void TextShadow_Clear()
		{
			//Default style & size.
			if(m_offset!=null)m_offset.Dispose();
			// Default drop offset is one pixel right and one pixel down.
			m_offset=new PointIntXY(this,1,1);
			// Pushing the new offset into the dependency property re-enters the DropOffset
			// callback, but it sees the same instance and does nothing.
			SetCurrentValue(DropOffsetProperty,m_offset);
		}

		//Replaces existing "DropOffset" with new "PointIntXY" object.
		void ReplaceOffset(PointIntXY pn)
		{
			// The same instance being reassigned must not be disposed, or the shadow would keep a
			// disposed offset.
			if(m_offset!=null && m_offset!=pn) m_offset.Dispose();
			m_offset=pn;
			if(m_offset!=null)
			{
				// The new offset is re-parented to this shadow so its own changes reach this node.
				m_offset.SetReferenceTo(this);
			}
			else
			{
				// Setting DropOffset to null restores a fresh one-by-one offset instead of leaving
				// no offset.
				TextShadow_Clear();
			}
		}

		//Replaces existing "Color" .
		void ReplaceColor(System.Windows.Media.Color color)
		{
			m_colorUI=color;
			// The rendering colour is kept in step with the UI colour; rendering reads only the
			// native copy.
			m_colorDefaultDrop=m_colorUI.GetNativeColor();
		}

		//Replaces existing "ContrastColor" .
		void ReplaceContrastColor(System.Windows.Media.Color color)
		{
			m_contrastColorUI=color;
			m_colorDefaultHighContrast=m_contrastColorUI.GetNativeColor();
		}

		/// <summary>
		/// Returns array with all drop shadow texts to add to the batch.
		/// This method has internal use.
		/// </summary>
		/// <param name="t">Master text item.</param>
		/// <returns>Shadow text items.</returns>
		internal BatchTextDrawItem[] BatchTextDrop_Process(BatchTextDrawItem t)
		{
			//DropShadow.
			if(m_style==TextShadowStyle.DropShadow)
			{
				// Drop shadow is one copy of the text in the drop colour, shifted by the offset,
				// e.g. location (10,20) with offset (1,1) draws at (11,21).
				return new BatchTextDrawItem[]{
					new BatchTextDrawItem
					(
						t,
						t.m_titleRelated as Titles.TitleBase,
						t.m_strText,
						new Arction.RenderingDefinitions.PointFloat(t.m_pnLocation.X+m_offset.m_iX,t.m_pnLocation.Y+m_offset.m_iY),
						t.m_font,
						m_colorDefaultDrop,
						t.m_enumHorizontalAlign,
						t.m_enumVerticalAlign,
						t.m_dAngle,
						ref t.m_rectFTextMeasured
					)
				};
			}

			//High contrast.
			else if(m_style == TextShadowStyle.HighContrast)
			{
				// High contrast draws eight copies one pixel away in every direction, including
				// diagonals, forming an outline behind the text; the drop offset is ignored here.
				return new BatchTextDrawItem[]{
					new BatchTextDrawItem
					(
						t,
						t.m_titleRelated as Titles.TitleBase,
						t.m_strText,
						new Arction.RenderingDefinitions.PointFloat(t.m_pnLocation.X+1,t.m_pnLocation.Y+1),
						t.m_font,
						m_colorDefaultHighContrast,
						t.m_enumHorizontalAlign,
						t.m_enumVerticalAlign,
						t.m_dAngle,
						ref t.m_rectFTextMeasured
					),
					new BatchTextDrawItem
					(
						t,
						t.m_titleRelated as Titles.TitleBase,
						t.m_strText,
						new Arction.RenderingDefinitions.PointFloat(t.m_pnLocation.X-1,t.m_pnLocation.Y+1),
						t.m_font,
						m_colorDefaultHighContrast,
						t.m_enumHorizontalAlign,
						t.m_enumVerticalAlign,
						t.m_dAngle,
						ref t.m_rectFTextMeasured
					),
					new BatchTextDrawItem
					(
						t,
						t.m_titleRelated as Titles.TitleBase,
						t.m_strText,
						new Arction.RenderingDefinitions.PointFloat(t.m_pnLocation.X+1,t.m_pnLocation.Y-1),
						t.m_font,
						m_colorDefaultHighContrast,
						t.m_enumHorizontalAlign,
						t.m_enumVerticalAlign,
						t.m_dAngle,
						ref t.m_rectFTextMeasured
					),
					new BatchTextDrawItem
					(
						t,
						t.m_titleRelated as Titles.TitleBase,
						t.m_strText,
						new Arction.RenderingDefinitions.PointFloat(t.m_pnLocation.X-1,t.m_pnLocation.Y-1),
						t.m_font,
						m_colorDefaultHighContrast,
						t.m_enumHorizontalAlign,
						t.m_enumVerticalAlign,
						t.m_dAngle,
						ref t.m_rectFTextMeasured
					),
					new BatchTextDrawItem
					(
						t,
						t.m_titleRelated as Titles.TitleBase,
						t.m_strText,
						new Arction.RenderingDefinitions.PointFloat(t.m_pnLocation.X+1,t.m_pnLocation.Y),
						t.m_font,
						m_colorDefaultHighContrast,
						t.m_enumHorizontalAlign,
						t.m_enumVerticalAlign,
						t.m_dAngle,
						ref t.m_rectFTextMeasured
					),
					new BatchTextDrawItem
					(
						t,
						t.m_titleRelated as Titles.TitleBase,
						t.m_strText,
						new Arction.RenderingDefinitions.PointFloat(t.m_pnLocation.X-1,t.m_pnLocation.Y),
						t.m_font,
						m_colorDefaultHighContrast,
						t.m_enumHorizontalAlign,
						t.m_enumVerticalAlign,
						t.m_dAngle,
						ref t.m_rectFTextMeasured
					),
					new BatchTextDrawItem
					(
						t,
						t.m_titleRelated as Titles.TitleBase,
						t.m_strText,
						new Arction.RenderingDefinitions.PointFloat(t.m_pnLocation.X,t.m_pnLocation.Y+1),
						t.m_font,
						m_colorDefaultHighContrast,
						t.m_enumHorizontalAlign,
						t.m_enumVerticalAlign,
						t.m_dAngle,
						ref t.m_rectFTextMeasured
					),
					new BatchTextDrawItem
					(
						t,
						t.m_titleRelated as Titles.TitleBase,
						t.m_strText,
						new Arction.RenderingDefinitions.PointFloat(t.m_pnLocation.X,t.m_pnLocation.Y-1),
						t.m_font,
						m_colorDefaultHighContrast,
						t.m_enumHorizontalAlign,
						t.m_enumVerticalAlign,
						t.m_dAngle,
						ref t.m_rectFTextMeasured
					)
				};
			//Unknown, nothing drawn.
			}
			else
			{
				// Any other style draws no shadow, returning an empty array rather than null so
				// callers can iterate unconditionally.
				return new BatchTextDrawItem[0];
			}
		}

		#endregion

		#region De-serialization

		/// <summary>
		/// OnDeserialized event handler.
		/// </summary>
		/// <param name="context">Streaming context.</param>
		[OnDeserialized()]
		protected void OnDeserialized(StreamingContext context)
		{
			// The native rendering colours are not serialized, so they are rebuilt from the UI
			// colours after deserialization.
			ReplaceColor(m_colorUI);
			ReplaceContrastColor(m_contrastColorUI);
		}

		#endregion

		#region Internal chart graphics object uims

		#region Public methods

		/// <summary>
		/// Returns true if user has set this <see cref='ChartNode'/> this visible.
		/// </summary>
		/// <param name="parent">Parent node.</param>
		/// <returns>True if visible.</returns>
		internal override bool IsVisibleByUser(IChartNodeInt parent)
		{
			bool b=base.IsVisibleByUser(parent);
			// The shadow counts as user-visible if either the base node or its offset reports
			// visible.
			if(m_offset!=null)b|=m_offset.IsVisibleByUser(this);
			return b;
		}

		#endregion

		#endregion

		#region Overrides

		/// <summary>
		/// Returns an empty string.
		/// </summary>
		public override string ToString()
		{
			return "";
		}

		#endregion

		#region Dependency Properties

		#region DP Change handlers

		/// <summary>
		/// Property change notifier.
		/// </summary>
		/// <param name="d">'TextShadow' object.</param>
		/// <param name="e">Changed event args.</param>
		static void OnDependencyPropertyChanged_Color(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TextShadow obj=( TextShadow )d;
			Color col=( Color )e.NewValue;
			// Equal values are skipped to avoid a needless redraw, e.g. when the constructor's
			// SetCurrentValue fires this callback.
			if(obj.m_colorUI!=col)
			{
				obj.ReplaceColor(col);
				//Apply changes.
				obj.RequestUpdateAndRedraw(0,null);
			}
		}
		/// <summary>
		/// Property change notifier.
		/// </summary>
		/// <param name="d">'TextShadow' object.</param>
		/// <param name="e">Changed event args.</param>
		static void OnDependencyPropertyChanged_ContrastColor(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TextShadow obj=( TextShadow )d;
			System.Windows.Media.Color col=( System.Windows.Media.Color )e.NewValue;
			if(obj.m_contrastColorUI!=col)
			{
				obj.ReplaceContrastColor(col);
				//Apply changes.
				obj.RequestUpdateAndRedraw(0,null);
			}
		}

		/// <summary>
		/// Property change notifier.
		/// </summary>
		/// <param name="d">'TextShadow' object.</param>
		/// <param name="e">Changed event args.</param>
		static void OnDependencyPropertyChanged_Style(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TextShadow obj=( TextShadow )d;
			TextShadowStyle enumStyle=( TextShadowStyle )e.NewValue;
			//Style.
			if(obj.m_style!=enumStyle)
			{
				obj.m_style=enumStyle;
				//Apply changes.
				obj.RequestUpdateAndRedraw(0,null);
			}
		}

		/// <summary>
		/// Property change notifier.
		/// </summary>
		/// <param name="d">'TextShadow' object.</param>
		/// <param name="e">Changed event args.</param>
		static void OnDependencyPropertyChanged_DropOffset(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TextShadow obj=( TextShadow )d;
			PointIntXY pnNew=( PointIntXY )e.NewValue;
			// Compared by reference, so assigning the same offset instance again does not dispose
			// it or redraw.
			if(pnNew!=obj.m_offset)
			{
				obj.ReplaceOffset(pnNew);
				//Apply changes.
				obj.RequestUpdateAndRedraw(0,null);
			}
		}

		#endregion

		/// <summary>
		/// Gets or sets color. This is a dependency property.
		/// </summary>
		[Description("Gets or sets color. This is a dependency property.")]
		public System.Windows.Media.Color DropColor
		{
			get
			{
				return ( System.Windows.Media.Color )GetValue(DropColorProperty);
			}
			set
			{
				SetValue(DropColorProperty,value);
			}
		}
		/// <summary>
		/// DependencyProperty for DropColor.
		/// </summary>
		public static readonly DependencyProperty DropColorProperty=DependencyProperty.Register(
			ryehn.relyo(7226), 
			typeof(System.Windows.Media.Color),
			typeof(TextShadow),
			new PropertyMetadata(System.Windows.Media.Color.FromArgb(160,0,0,0),new PropertyChangedCallback(OnDependencyPropertyChanged_Color)));

		/// <summary>
		/// Gets or sets high-contrast shadow color. This is a dependency property.
		/// </summary>
		[Description("Gets or sets high-contrast shadow color. This is a dependency property.")]
		public System.Windows.Media.Color ContrastColor
		{
			get
			{
				return ( System.Windows.Media.Color )GetValue(ContrastColorProperty);
			}
			set
			{
				SetValue(ContrastColorProperty,value);
			}
		}
		/// <summary>
		/// DependencyProperty for ContrastColor.
		/// </summary>
		public static readonly DependencyProperty ContrastColorProperty=DependencyProperty.Register(
			ryehn.relyo(7168), 
			typeof(System.Windows.Media.Color),
			typeof(TextShadow),
			new PropertyMetadata(System.Windows.Media.Color.FromArgb(160,255,255,255),new PropertyChangedCallback(OnDependencyPropertyChanged_ContrastColor)));

		/// <summary>
		/// Gets or sets text shadow style. This is a dependency property.
		/// </summary>
		[DefaultValue(TextShadowStyle.DropShadow)]
		[Description("Gets or sets text shadow style. This is a dependency property.")]
		public TextShadowStyle Style
		{
			get
			{
				return ( TextShadowStyle )GetValue(StyleProperty);
			}
			set
			{
				SetValue(StyleProperty,value);
			}
		}
		/// <summary>
		/// DependencyProperty for Style.
		/// </summary>
		public static readonly DependencyProperty StyleProperty=DependencyProperty.Register(
			ryehn.relyo(7186), 
			typeof(TextShadowStyle),
			typeof(TextShadow),
			new PropertyMetadata(TextShadowStyle.DropShadow,new PropertyChangedCallback(OnDependencyPropertyChanged_Style)));


		/// <summary>
		/// Gets or sets drop-shadow offset from the object. This is a dependency property.
		/// </summary>
		[Description("Gets or sets drop-shadow offset from the object. This is a dependency property.")]
		public PointIntXY DropOffset
		{
			get
			{
				return ( PointIntXY )GetValue(DropOffsetProperty);
			}
			set
			{
				SetValue(DropOffsetProperty,value);
			}
		}
		/// <summary>
		/// DependencyProperty for DropOffset.
		/// </summary>
		public static readonly DependencyProperty DropOffsetProperty=DependencyProperty.Register(
			ryehn.relyo(7196),
			typeof(PointIntXY),
			typeof(TextShadow),
			new PropertyMetadata(null,new PropertyChangedCallback(OnDependencyPropertyChanged_DropOffset)));

		#endregion

		#region IChartNode.CreateInstanceCore

		/// <summary>
		/// When implemented in a derived class, creates a new instance of the <see cref="T:System.Windows.Freezable" /> derived class.
		/// </summary>
		/// <returns>
		/// The new instance.
		/// </returns>
		protected override Freezable CreateInstanceCore()
		{
			// Freezable cloning needs a new instance of the concrete type; defaults are applied by
			// the constructor.
			return new TextShadow();
		}

		#endregion
	}
}

/*
 * A BorderedFilledTitle placed next to an event marker, with vertical and horizontal alignment and
 * a distance from the symbol, each mirrored in a field and a dependency property. The default
 * constructors pass the EventMarkerTitle style to the base, then create a font resource bound to
 * this title and replace the colour with a copy. A further public constructor takes text,
 * alignment, font, colour, angle, distance and shadow, stores each in its field and then publishes
 * all of them with SetCurrentValue. The property callbacks update a field and set the
 * ResetChartNodes dirty flag only when the value actually changes.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Markup;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;
using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using ChartNodeCs = Arction.Wpf.ChartingMVVM.ChartNode;

namespace Arction.Wpf.ChartingMVVM.Titles
{
	/// <summary>
	/// Event marker title. Shows text near an event marker.
	/// </summary>
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Event marker title. Shows text near an event marker.")]
	[Serializable]
	public class EventMarkerTitle : BorderedFilledTitle
	{
		/// <summary>
		/// Field mirrors whose initializers match the registered defaults (Bottom, Center, 2), so
		/// the callbacks' equality checks are correct from the start.
		/// </summary>
		internal AlignmentVertical m_enumVertAlign = AlignmentVertical.Bottom;
		internal AlignmentHorizontal m_enumHorizAlign = AlignmentHorizontal.Center;
		internal int m_iDistance = 2;

		#region Dependency properties

		/// <summary>
		/// Gets or sets vertical alignment. This is a dependency property.
		/// </summary>		
		[Description("Gets or sets vertical alignment. This is a dependency property.")]
		[DefaultValue(AlignmentVertical.Bottom)]
		public AlignmentVertical VerticalAlign
		{
			get { return (AlignmentVertical)GetValue(VerticalAlignProperty); }
			set { SetValue(VerticalAlignProperty, value); }
		}

		/// <summary>
		/// Gets or sets horizontal alignment. This is a dependency property.
		/// </summary>		
		[Description("Gets or sets horizontal alignment. This is a dependency property.")]
		[DefaultValue(AlignmentHorizontal.Center)]
		public AlignmentHorizontal HorizontalAlign
		{
			get { return (AlignmentHorizontal)GetValue(HorizontalAlignProperty); }
			set { SetValue(HorizontalAlignProperty, value); }
		}

		/// <summary>
		/// Gets or sets text distance from symbol. This is a dependency property.
		/// </summary>		
		[Description("Gets or sets text distance from symbol. This is a dependency property.")]
		[DefaultValue(2)]
		public int Distance
		{
			get { return (int)GetValue(DistanceProperty); }
			set { SetValue(DistanceProperty, value); }
		}
		
		public static readonly DependencyProperty VerticalAlignProperty =
			DependencyProperty.Register("VerticalAlign", typeof(AlignmentVertical), typeof(EventMarkerTitle),
			new PropertyMetadata(AlignmentVertical.Bottom, new PropertyChangedCallback(OnVerticalAlignPropertyChanged)));
		public static readonly DependencyProperty HorizontalAlignProperty =
			DependencyProperty.Register("HorizontalAlign", typeof(AlignmentHorizontal), typeof(EventMarkerTitle),
			new PropertyMetadata(AlignmentHorizontal.Center, new PropertyChangedCallback(OnHorizontalAlignPropertyChanged)));
		public static readonly DependencyProperty DistanceProperty =
			DependencyProperty.Register("Distance", typeof(int), typeof(EventMarkerTitle),
			new PropertyMetadata(2, new PropertyChangedCallback(OnDistancePropertyChanged)));

		#endregion

		#region Public methods

		/// <summary>
		/// Constructor.
		/// </summary>
		public EventMarkerTitle()
			: this(null, DefaultStyle.EventMarkerTitle)
		{ }

		/// <summary>
		/// Constructor.
		/// </summary>
		public EventMarkerTitle(IChartNode owner)
			: this(owner, DefaultStyle.EventMarkerTitle)
		{ }
		#endregion

		#region Internal methods

		internal EventMarkerTitle(IChartNode owner, DefaultStyle style)
			: base(owner, style)
		{
			// Creates a graphics resource bound to this title from the font that the base
			// constructor set up.
			m_fontRef = m_font.GetGraphicsResource(this);
			// Replaces the colour with m_color.Copy(), and FromArgbReplace keeps the UI colour in
			// step.
			ChartTools.FromArgbReplace(ref m_color, m_color.Copy(), ref m_colorUI);
		}

		/// <summary>
		/// Event marker text has no shadow: the base shadow is kept but switched Off in both its
		/// field and its property.
		/// </summary>
		protected override void CreateShadow()
		{
			base.CreateShadow();
			m_shadow.m_style = TextShadowStyle.Off;
			m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_shadow.m_style);
		}

		/// <summary>
		/// Chains to the one-argument base constructor, so the default fill, border and shadow
		/// exist before the arguments overwrite the text, alignment, font, angle, colour, distance
		/// and shadow.
		/// </summary>
		public EventMarkerTitle(IChartNode owner, string text, AlignmentHorizontal horizAlign, AlignmentVertical vertAlign, WpfFont font, Color color,
			double angle, int distance, TextShadow shadow)
			: base(owner)
		{
			this.m_strTitleText = text;
			this.m_enumVertAlign = vertAlign;
			this.m_enumHorizAlign = horizAlign;
			// The WpfFont argument is converted with ToFont, and a graphics resource for this
			// title is created from the result.
			this.m_font = font.ToFont();
			this.m_fontRef = m_font.GetGraphicsResource(this);
			this.m_dAngle = angle;

			// The default shadow from the base constructor is disposed unless the caller passed
			// that same object; the shadow that was passed in then belongs to this title.
			if (m_shadow != null && m_shadow != shadow)
				m_shadow.Dispose();
			this.m_shadow = shadow;
			this.m_iDistance = distance;
			ChartTools.FromArgbReplace(ref this.m_color, color.ToArgb(), ref this.m_colorUI);

			// Fields are set before properties, so the VerticalAlign, HorizontalAlign and Distance
			// callbacks in this class see equal values and return without setting dirty flags.
			SetCurrentValue(TextProperty, m_strTitleText);
			SetCurrentValue(VerticalAlignProperty, m_enumVertAlign);
			SetCurrentValue(HorizontalAlignProperty, m_enumHorizAlign);
			SetCurrentValue(FontProperty, m_fontRef);
			SetCurrentValue(ColorProperty, m_color.FromArgb());
			SetCurrentValue(AngleProperty, m_dAngle);
			SetCurrentValue(ShadowProperty, m_shadow);
			SetCurrentValue(DistanceProperty, m_iDistance);
			
			// Re-parents the shadow that was passed in; a null shadow stays null.
			if( m_shadow != null )
				m_shadow.SetOwner(this);
		}
				
		/// <summary>
		/// Stores a changed vertical alignment and flags the chart nodes for reset.
		/// </summary>
		internal static void OnVerticalAlignPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			EventMarkerTitle obj = d as EventMarkerTitle;
			AlignmentVertical align = (AlignmentVertical)e.NewValue;

			if (obj.m_enumVertAlign == align)
				return;

			obj.m_enumVertAlign = align;
			obj.SetDirtyFlags(Arction.Wpf.ChartingMVVM.ChartNode.eDirtyFlags.ResetChartNodes, null);
		}

		/// <summary>
		/// Stores a changed horizontal alignment and flags the chart nodes for reset.
		/// </summary>
		internal static void OnHorizontalAlignPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			EventMarkerTitle obj = d as EventMarkerTitle;
			AlignmentHorizontal align = (AlignmentHorizontal)e.NewValue;

			if (obj.m_enumHorizAlign == align)
				return;

			obj.m_enumHorizAlign = align;
			obj.SetDirtyFlags(Arction.Wpf.ChartingMVVM.ChartNode.eDirtyFlags.ResetChartNodes, null);
		}

		/// <summary>
		/// The distance is stored as given, with no range check, and flags the chart nodes for
		/// reset.
		/// </summary>
		internal static void OnDistancePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			EventMarkerTitle obj = d as EventMarkerTitle;
			int distance = (int)e.NewValue;

			if (obj.m_iDistance == distance)
				return;

			obj.m_iDistance = distance;
			obj.SetDirtyFlags(Arction.Wpf.ChartingMVVM.ChartNode.eDirtyFlags.ResetChartNodes, null);
		}
		#endregion

		#region StreamingContext

		/// <summary>
		/// Cloning starts from the parameterless constructor, which applies the EventMarkerTitle
		/// style.
		/// </summary>
		protected override Freezable CreateInstanceCore()
		{
			return new EventMarkerTitle();
		}
		#endregion
	}
}

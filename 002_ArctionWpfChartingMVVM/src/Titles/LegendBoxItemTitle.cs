/*
 * A chart node for a legend box item's title. It holds the text, font and colour and delegates
 * drawing to an inner BorderedFilledTitle kept in m_titleInt. Construct creates the TitleSmall
 * font, derives the UI colour and builds the inner title, copying text, font and colour into it.
 * Each property callback updates this node's fields and mirrors the value into the inner title,
 * clearing the cached draw rectangle when text or font changes and setting dirty flags. SetOwner
 * rebuilds whatever is missing, and deserialization restores the ARGB colour and the font from
 * their serialized forms.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Markup;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;

namespace Arction.Wpf.ChartingMVVM.Titles
{
	/// <summary>
	/// LegendBox item title.
	/// </summary>
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("LegendBox item title.")]
	[Serializable]
	public class LegendBoxItemTitle : ChartNode
	{
		/// <summary>
		/// Serialized UI colour; OnDeserialized rebuilds m_color from it.
		/// </summary>
		internal Color m_colorUI;

		#region Dependency properties

		/// <summary>
		/// Gets or sets title font. This is a dependency property.
		/// </summary>
		[Description("Gets or sets title font. This is a dependency property.")]
		public WpfFont Font
		{
			get { return GetValue(FontProperty) as WpfFont; }
			set { SetValue(FontProperty, value); }
		}

		/// <summary>
		/// Gets or sets color. This is a dependency property..
		/// </summary>
		[Description("Gets or sets color. This is a dependency property..")]
		[DefaultValue(typeof(Color), "White")]
		public Color Color
		{
			get { return (Color)GetValue(ColorProperty); }
			set { SetValue(ColorProperty, value); }
		}

		/// <summary>
		/// Gets or sets title text. This is a dependency property.
		/// </summary>
		[Description("Gets or sets title text. This is a dependency property.")]
		[DefaultValue("Title")]
		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		public static readonly DependencyProperty FontProperty =
			DependencyProperty.Register("Font", typeof(WpfFont), typeof(LegendBoxItemTitle),
			new PropertyMetadata(null, new PropertyChangedCallback(OnFontPropertyChanged)));

		public static readonly DependencyProperty ColorProperty =
			DependencyProperty.Register("Color", typeof(Color), typeof(LegendBoxItemTitle),
			new PropertyMetadata(Colors.White, new PropertyChangedCallback(OnColorPropertyChanged)));

		public static readonly DependencyProperty TextProperty =
			DependencyProperty.Register("Text", typeof(string), typeof(LegendBoxItemTitle),
			new PropertyMetadata("Title", new PropertyChangedCallback(OnTextPropertyChanged)));
		#endregion

		#region Public methods

		/// <summary>
		/// Constructor.
		/// </summary>
		public LegendBoxItemTitle()
			: this(null)
		{ }

		/// <summary>
		/// Constructor.
		/// </summary>
		public LegendBoxItemTitle(IChartNode owner)
			: base(owner)
		{
			// Builds the font, colour and inner title once the base constructor has run.
			Construct();
		}
		#endregion

		/// <summary>
		/// Dispose resources of this instance.
		/// </summary>
		/// <param name="disposing">Whether to dispose managed resources also.</param>
		protected override void Dispose(bool disposing)
		{
			// The font resource and the inner title are disposed only on the managed path, but
			// every reference is cleared in both cases.
			if (disposing)
			{
				if (m_fontRef != null)
					m_fontRef.Dispose();
				if (m_titleInt != null)
					m_titleInt.Dispose();
			}

			m_fontRef = null;
			m_font = null;
			m_titleInt = null;

			base.Dispose(disposing);
		}

		#region internal

		/// <summary>
		/// Text is serialized. The SharedFont, ARGB colour, inner title and draw rectangle below
		/// are not, and are rebuilt after load or on demand.
		/// </summary>
		internal string m_strTitleText = "LegendBoxItem";
		[NonSerialized]
		internal SharedFont m_font;
		[NonSerialized]
		internal ColorRD m_color = ColorRD.White;
		[NonSerialized]
		internal BorderedFilledTitle m_titleInt;
		/// <summary>
		/// Serialized font description from which OnDeserialized rebuilds m_font.
		/// </summary>
		internal WpfFont m_fontRef;
		/// <summary>
		/// Cached draw rectangle, emptied whenever the text or font changes.
		/// </summary>
		[NonSerialized]
		internal RectangleRD drawData = RectangleRD.Empty;
		#endregion

		#region Methods

		/// <summary>
		/// Order matters: the font must exist before CreateInnerTitle builds a graphics resource
		/// from it, and m_colorUI is derived before it is published.
		/// </summary>
		protected virtual void Construct()
		{
			CreateFont();
			m_colorUI = m_color.FromArgb();
			CreateInnerTitle();

			SetCurrentValue(ColorProperty, m_colorUI);
		}

		/// <summary>
		/// The inner title does the drawing and shares this item's text, font and colour.
		/// </summary>
		private void CreateInnerTitle()
		{
			// Creates the inner title owned by this node and disposes the inner title's own
			// default font resource. It then gives the inner title a new resource built from this
			// node's font and copies the text and colour.
			m_titleInt = new BorderedFilledTitle(this);
			m_titleInt.m_strTitleText = m_strTitleText;
			m_titleInt.m_font = m_font;
			if (m_titleInt.m_fontRef != null)
				m_titleInt.m_fontRef.Dispose();
			m_titleInt.m_fontRef = m_font.GetGraphicsResource(m_titleInt);
			ChartTools.FromArgbReplace(ref m_titleInt.m_color, m_color, ref m_titleInt.m_colorUI);
		}

		/// <summary>
		/// Loads TitleSmall, disposes any previous font resource and publishes a new one through
		/// FontProperty. The callback then returns early, because the field already holds it.
		/// </summary>
		protected virtual void CreateFont()
		{
			m_font = FontUtil.FromName(DefaultStyle.TitleSmall);
			if (m_fontRef != null)
				m_fontRef.Dispose();
			m_fontRef = (WpfFont)m_font.GetGraphicsResource(this);	
			
			SetCurrentValue(FontProperty, m_fontRef);
		}
		#endregion

		/// <summary>
		/// Keeps the UI colour and the ARGB colour in step; every colour change goes through here.
		/// </summary>
		private void SetColor(Color color)
		{
			m_colorUI = color;
			m_color = m_colorUI.ToArgb();
		}

		/// <summary>
		/// A missing font triggers the full Construct, while a font without an inner title only
		/// rebuilds the inner title. Either path forces the result to true.
		/// </summary>
		internal override bool SetOwner(IChartNodeInt owner)
		{
			bool changed = base.SetOwner(owner);
			if (m_font == null)
			{
				Construct();
				changed = true;
			}
			else if (m_titleInt == null)
			{
				CreateInnerTitle();
				changed = true;
			}

			return changed;
		}

		/// <summary>
		/// Recomputes the non-serialized ARGB colour and SharedFont from the serialized UI colour
		/// and font reference.
		/// </summary>
		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			SetColor(m_colorUI);
			m_font = m_fontRef.ToFont();
		}

		#region Dependency property changed

		/// <summary>
		/// After a real change, the inner title's previous resource is disposed and both nodes then
		/// point to the same WpfFont and SharedFont. The draw rectangle is cleared, and the font
		/// cache is flagged for reset along with the chart nodes.
		/// </summary>
		internal static void OnFontPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			LegendBoxItemTitle obj = d as LegendBoxItemTitle;
			WpfFont font = (WpfFont)e.NewValue;

			// A null font is skipped, as is one that equals the current reference.
			if (obj.m_fontRef == font || font == null)
				return;

			obj.m_fontRef = font;
			obj.m_font = obj.m_fontRef.ToFont();

			if (obj.m_titleInt.m_fontRef != null)
				obj.m_titleInt.m_fontRef.Dispose();
			
			obj.m_titleInt.m_font = obj.m_font;
			obj.m_titleInt.m_fontRef = obj.m_fontRef;

			obj.drawData = RectangleRD.Empty;
			obj.SetDirtyFlags(Arction.Wpf.ChartingMVVM.ChartNode.eDirtyFlags.ResetChartNodes | Arction.Wpf.ChartingMVVM.ChartNode.eDirtyFlags.ResetFontCache, null);
		}

		/// <summary>
		/// Converts a changed colour through SetColor, copies the ARGB value into the inner title
		/// and flags only ResetChartNodes.
		/// </summary>
		internal static void OnColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			LegendBoxItemTitle obj = d as LegendBoxItemTitle;
			Color color = (Color)e.NewValue;

			if (obj.m_colorUI == color)
				return;

			obj.SetColor(color);
			obj.m_titleInt.m_color = obj.m_color;
			obj.SetDirtyFlags(Arction.Wpf.ChartingMVVM.ChartNode.eDirtyFlags.ResetChartNodes, null);
		}

		/// <summary>
		/// A text change also clears the cached rectangle and flags the font cache and text
		/// measurement for reset, so the new string's size is computed again.
		/// </summary>
		internal static void OnTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			LegendBoxItemTitle obj = d as LegendBoxItemTitle;
			string text = (string)e.NewValue;

			if (obj.m_strTitleText == text)
				return;

			obj.m_strTitleText = text;
			obj.m_titleInt.m_strTitleText = obj.m_strTitleText;
			obj.drawData = RectangleRD.Empty;
			obj.SetDirtyFlags(Arction.Wpf.ChartingMVVM.ChartNode.eDirtyFlags.ResetChartNodes | Arction.Wpf.ChartingMVVM.ChartNode.eDirtyFlags.ResetFontCache | Arction.Wpf.ChartingMVVM.ChartNode.eDirtyFlags.ResetTextMeasure, null);
		}
		#endregion

		#region StreamingContext

		/// <summary>
		/// Cloning starts from the parameterless constructor, so the clone builds its own font and
		/// inner title.
		/// </summary>
		protected override Freezable CreateInstanceCore()
		{
			return new LegendBoxItemTitle();
		}

		/// <summary>
		/// Copies the cached draw rectangle, which is a plain field that property cloning does
		/// not carry. The clone keeps its own inner title, so the clone and its source do not
		/// share it.
		/// </summary>
		protected override void ClonePrivates(Freezable sourceFreezable)
		{
			// The clone's inner title comes from its own constructor, so its text is set again
			// from this clone's m_strTitleText.
			base.ClonePrivates(sourceFreezable);
			LegendBoxItemTitle source = sourceFreezable as LegendBoxItemTitle;

			this.m_titleInt.m_strTitleText = this.m_strTitleText;
			this.drawData = source.drawData;
		}
		#endregion
	}
}

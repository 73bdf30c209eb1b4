/*
 * A BorderedFilledTitle used as the chart's title, adding an alignment and an integer X/Y offset,
 * both exposed as dependency properties. The constructor chain first runs the base defaults; Init
 * then sets the title colour, a zero angle and a new (0,0) offset, and publishes them with
 * SetCurrentValue. The CreateFont and CreateShadow overrides replace the base defaults with a
 * medium title font and a one-pixel dark-gray drop shadow. The property callbacks copy a changed
 * value into its field and set the ResetChartNodes dirty flag; a replaced offset is disposed, and
 * a null offset is replaced by a new one.
 */
using System;
using System.Windows;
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
	/// Chart title. Shows title text for the chart.
	/// </summary>
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Chart title. Shows title text for the chart.")]
	[Serializable]
	public class ChartTitle : BorderedFilledTitle
	{
		/// <summary>
		/// Owned offset point; it is disposed when replaced or when the title is disposed.
		/// </summary>
		internal PointIntXY m_offset;
		/// <summary>
		/// Field mirror of AlignProperty. Its initializer matches the registered default, so the
		/// callback's equality check is correct before the first change.
		/// </summary>
		internal ChartTitleAlignment m_enumAlign = ChartTitleAlignment.TopCenter;

		#region Dependency properties

		/// <summary>
		/// Gets or sets vertical alignment. This is a dependency property.
		/// </summary>		
		[Description("Gets or sets vertical alignment. This is a dependency property.")]
		[DefaultValue(ChartTitleAlignment.TopCenter)]
		public ChartTitleAlignment Align
		{
			get { return (ChartTitleAlignment)GetValue(AlignProperty); }
			set { SetValue(AlignProperty, value); }
		}

		/// <summary>
		/// Gets or sets title shift from it's align origin. This is a dependency property.
		/// </summary>
		[Description("Gets or sets title shift from it's align origin. This is a dependency property.")]
		public PointIntXY Offset
		{
			get { return GetValue(OffsetProperty) as PointIntXY; }
			set { SetValue(OffsetProperty, value); }
		}

		public static readonly DependencyProperty AlignProperty =
			DependencyProperty.Register("Align", typeof(ChartTitleAlignment), typeof(ChartTitle),
			new PropertyMetadata(ChartTitleAlignment.TopCenter, new PropertyChangedCallback(OnAlignPropertyChanged)));
		public static readonly DependencyProperty OffsetProperty =
			DependencyProperty.Register("Offset", typeof(PointIntXY), typeof(ChartTitle),
			new PropertyMetadata(null, new PropertyChangedCallback(OnOffsetPropertyChanged)));
		#endregion

		#region Public methods

		/// <summary>
		/// Constructor.
		/// </summary>
		public ChartTitle()
			: this(null)
		{ }

		/// <summary>
		/// Constructor.
		/// </summary>
		public ChartTitle(IChartNode owner)
			: base(owner)
		{
			// Runs after the base constructor, so the base Init has already created the fill and
			// border; this Init only sets colour, angle and offset.
			Init();
		}
		#endregion

		#region Dispose

		/// <summary>
		/// Dispose resources of this instance.
		/// </summary>
		/// <param name="disposing">Whether to dispose managed resources also.</param>
		protected override void Dispose(bool disposing)
		{
			// The offset is disposed only on the managed path but is cleared in both cases before
			// the base disposes the fill and border.
			if (disposing && m_offset != null)
				m_offset.Dispose();

			m_offset = null;

			base.Dispose(disposing);
		}
		#endregion

		#region Methods

		private void Init()
		{
			// The colour is written to both the ARGB field and its UI counterpart before the UI
			// value is pushed into ColorProperty.
			ChartTools.FromArgbReplace(ref m_color, DefaultColors.Title.ToArgb(), ref m_colorUI);
			m_dAngle = 0;
			CreateOffset();

			SetCurrentValue(ColorProperty, m_color.FromArgb());
			SetCurrentValue(AngleProperty, m_dAngle);
		}

		/// <summary>
		/// Disposes any previous offset and publishes a new (0,0) point owned by this title.
		/// OnOffsetPropertyChanged then returns early, because the field already matches.
		/// </summary>
		private void CreateOffset()
		{
			if (m_offset != null)
				m_offset.Dispose();

			this.m_offset = new PointIntXY(this, 0, 0);
			
			SetCurrentValue(OffsetProperty, m_offset);
		}

		/// <summary>
		/// Disposes the previous font resource, builds the TitleMedium font and a graphics resource
		/// tied to this title, and publishes that resource through FontProperty.
		/// </summary>
		protected override void CreateFont()
		{
			if (m_fontRef != null)
				m_fontRef.Dispose();

			m_font = FontUtil.FromName(DefaultStyle.TitleMedium);
			m_fontRef = m_font.GetGraphicsResource(this);

			SetCurrentValue(FontProperty, m_fontRef);
		}

		/// <summary>
		/// Starts from the base shadow and turns it into a dark-gray drop shadow offset one pixel
		/// right and one pixel down. Each field is also written to the shadow's own dependency
		/// properties so fields and properties agree.
		/// </summary>
		protected override void CreateShadow()
		{
			base.CreateShadow();
			ChartTools.FromArgbReplace(ref m_shadow.m_color, DefaultColors.DarkGray.ToArgb(), ref m_shadow.m_colorUI);
			m_shadow.m_style = TextShadowStyle.DropShadow;
			m_shadow.m_offset.m_iX = 1;
			m_shadow.m_offset.m_iY = 1;

			m_shadow.SetCurrentValue(TextShadow.DropColorProperty, m_shadow.m_color.FromArgb());
			m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_shadow.m_style);
			m_shadow.m_offset.SetCurrentValue(PointIntXY.XProperty, m_shadow.m_offset.m_iX);
			m_shadow.m_offset.SetCurrentValue(PointIntXY.YProperty, m_shadow.m_offset.m_iY);
		}

		/// <summary>
		/// Uses the same swap rule as BorderedFilledTitle.SetBorder: the old offset is disposed
		/// only if it is a different object, and null is replaced with a new (0,0) offset.
		/// </summary>
		private void SetOffset(PointIntXY offset)
		{
			if (m_offset != null && m_offset != offset)
				m_offset.Dispose();

			m_offset = offset;
			if (m_offset != null)
				m_offset.SetOwner(this);
			else
				CreateOffset();
		}
		#endregion

		#region Internal methods

		/// <summary>
		/// Adds the offset to the base re-parenting; the result is true if any part changed.
		/// </summary>
		internal override bool SetOwner(IChartNodeInt owner)
		{
			bool changed = base.SetOwner(owner);
			if (m_offset != null)
				changed |= m_offset.SetOwner(this);
			
			return changed;
		}

		/// <summary>
		/// Copies a changed alignment into m_enumAlign and flags the chart nodes for reset; an
		/// unchanged value returns early.
		/// </summary>
		internal static void OnAlignPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ChartTitle obj = d as ChartTitle;
			ChartTitleAlignment align = (ChartTitleAlignment)e.NewValue;

			if (obj.m_enumAlign == align)
				return;

			obj.m_enumAlign = align;
			obj.SetDirtyFlags(Arction.Wpf.ChartingMVVM.ChartNode.eDirtyFlags.ResetChartNodes, null);
		}

		/// <summary>
		/// The early return covers CreateOffset publishing its own point; any other offset is
		/// swapped in through SetOffset.
		/// </summary>
		internal static void OnOffsetPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ChartTitle obj = d as ChartTitle;
			PointIntXY offset = (PointIntXY)e.NewValue;

			if (obj.m_offset == offset)
				return;

			obj.SetOffset(offset);
			obj.SetDirtyFlags(Arction.Wpf.ChartingMVVM.ChartNode.eDirtyFlags.ResetChartNodes, null);
		}
		#endregion

		#region Text

		/// <summary>
		/// Return string containing the title text.
		/// </summary>
		/// <returns>Title text.</returns>
		public override string ToString()
		{
			return "";
		}
		#endregion

		#region StreamingContext

		/// <summary>
		/// Cloning starts from the parameterless constructor, so the clone builds its own offset,
		/// font and shadow.
		/// </summary>
		protected override Freezable CreateInstanceCore()
		{
			return new ChartTitle();
		}
		#endregion
	}
}

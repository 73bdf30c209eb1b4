/*
 * Configures the legend box of an XY chart view: its placement, the category title's font, color
 * and categorization mode, an owned intensity-scale object, and mouse-over events for series
 * titles. The constructor sets the defaults: a category font, a new intensity scale, visible, and
 * BottomRight position. Font and color are each held twice, as a WinForms value for the public
 * properties and as a rendering value. The rendering values are not serialized, so they are
 * rebuilt from the WinForms values after deserialization. Setters report changes through
 * PropertyModified, and Dispose releases the owned font and intensity scale.
 */
using Arction.WinForms.Charting;
using System;
using System.ComponentModel;
using System.Drawing;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.SeriesXY;
using Arction.WinForms.Charting.TypeConverters;
using System.Runtime.Serialization;

namespace Arction.WinForms.Charting.Views.ViewXY
{
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Legend box shows the series names and line/point styles in a box.")]
	public class LegendBoxXY : LegendBoxBase
	{
		/// <summary>
		/// The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOff event. 
		/// </summary>
		[Description("The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOff event.")]
		public delegate void SeriesTitleMouseMoveOverOffEventHandler(object sender, SeriesTitleDeviceMovedEventArgs e);

		/// <summary>
		/// The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOn event. 
		/// </summary>
		[Description("The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOn event.")]
		public delegate void SeriesTitleMouseMoveOverOnEventHandler(object sender, SeriesTitleDeviceMovedEventArgs e);

		/// <summary>
		/// Creates a legend box with no owner, using the same setup as the owner constructor.
		/// </summary>
		public LegendBoxXY()
			: this(null)
		{ }

		public LegendBoxXY(IChartNode owner) : base(owner)
		{
			initialize();
		}

		private void initialize()
		{
			initializeCategoryFont();
			initializeLegendBoxIntensityScale();

			m_bVisible = true;
			m_position = LegendBoxPosition.BottomRight;
			// Field initializers run before the constructor body, so m_colorCategory already holds
			// the default category color here and the WinForms copy is derived from it.
			m_colorCategoryUI = ExtensionsClass.ConvertToForm(m_colorCategory);
		}

		private void initializeCategoryFont()
		{
			m_fontCategory = FontFactory.Create(DefaultFontType.LegendBoxCategoryTitle);
			// The previous WinForms font is disposed before being replaced, because this method is
			// also called again from the CategoryFont setter.
			if (m_fontCategoryRef != null) m_fontCategoryRef.Dispose();
			m_fontCategoryRef = ExtensionsClass.ConvertToForm(m_fontCategory, this);
		}

		private void initializeLegendBoxIntensityScale()
		{
			m_legendBoxIntensityScale = new LegendBoxSurfaces(this);
		}

		protected override void CreateOffset()
		{
			base.CreateOffset();
		}

		internal override bool bRenderCategoryTitle()
		{
			// A category title is rendered only when Categorization is not None.
			return (m_enumCategorization != LegendBoxCategorization.None);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (m_fontCategoryRef != null) m_fontCategoryRef.Dispose();
				if (m_legendBoxIntensityScale != null) m_legendBoxIntensityScale.Dispose();
			}
			// References are cleared on both the disposing and finalizing paths; managed objects
			// are disposed only when disposing is true.
			m_fontCategoryRef = null;
			m_fontCategory = null;
			m_legendBoxIntensityScale = null;

			base.Dispose(disposing);
		}

		public override string ToString()
		{
			return "";
		}

		private void setLegendBoxIntensityScale(LegendBoxSurfaces lbss)
		{
			// Reassigning the current instance does not dispose it. A different old instance is
			// disposed because the legend box owns it.
			if (m_legendBoxIntensityScale != null && m_legendBoxIntensityScale != lbss) m_legendBoxIntensityScale.Dispose();
			m_legendBoxIntensityScale = lbss;
			// A new scale is attached to this owner. Assigning null creates a fresh default, so
			// the property never stays null.
			if (m_legendBoxIntensityScale != null) m_legendBoxIntensityScale.AttachOwner(this);
			else initializeLegendBoxIntensityScale();
		}

		internal override void SetPosition(LegendBoxPosition position)
		{
			base.SetPosition(position);
		}

		#region SeriesTitle methods

		[Description("Occurs when the mouse pointer moves in over the series title.")]
		[Category("Chart")]
		[field: NonSerialized]
		public event SeriesTitleMouseMoveOverOnEventHandler SeriesTitleMouseMoveOverOn;

		[Description("Occurs when the mouse pointer moves out over the series title.")]
		[Category("Chart")]
		[field: NonSerialized]
		public event SeriesTitleMouseMoveOverOffEventHandler SeriesTitleMouseMoveOverOff;

		/// <summary>
		/// Raises the On event when the pointer enters a series title and the Off event otherwise.
		/// The event args are built only if a handler is subscribed.
		/// </summary>
		internal void onSeriesTitleMouseMoveOverCallBack(bool bMouseMoveOverPointerOn, SeriesBaseXY series)
		{
			if (bMouseMoveOverPointerOn)
			{
				if (SeriesTitleMouseMoveOverOn != null)
				{
					SeriesTitleDeviceMovedEventArgs e = new SeriesTitleDeviceMovedEventArgs();
					e.Series = series;
					SeriesTitleMouseMoveOverOn(this, e);
				}
			}
			else
			{
				if (SeriesTitleMouseMoveOverOff != null)
				{
					SeriesTitleDeviceMovedEventArgs e = new SeriesTitleDeviceMovedEventArgs();
					e.Series = series;
					SeriesTitleMouseMoveOverOff(this, e);
				}
			}
		}

		#endregion

		#region Properties

		internal LegendBoxCategorization m_enumCategorization = LegendBoxCategorization.None;
		/// <summary>
		/// This serialized WinForms color is the source used to rebuild m_colorCategory after
		/// deserialization.
		/// </summary>
		internal Color m_colorCategoryUI;

		[NonSerialized]
		internal Arction.RenderingDefinitions.ColorRD m_colorCategory = ExtensionsClass.ConvertToRD(DefaultColors.LegendBoxCategory);

		[NonSerialized]
		internal Arction.RenderingDefinitions.SharedFont m_fontCategory;

		/// <summary>
		/// This font is not marked NonSerialized, so it is the source used to restore
		/// m_fontCategory after deserialization.
		/// </summary>
		internal Font m_fontCategoryRef;

		internal LegendBoxSurfaces m_legendBoxIntensityScale;

		[NonSerialized]
		internal LegendBoxXYRenderData m_renderData;

		[Description("Position.")]
		[DefaultValue(typeof(LegendBoxPosition), "BottomRight")]
		public LegendBoxPositionXY Position
		{
			set
			{
				// Whenever the current position is Manual, the manual-placement flag is cleared
				// before the new value is stored, even if Manual is assigned again.
				if (m_position == LegendBoxPosition.Manual) bManualPlacement = false;
				// The XY position enum is stored in the base field as a value cast.
				m_position = (LegendBoxPosition)value;

				PropertyModified(this, this, 16u, "");
			}
			get
			{
				return (LegendBoxPositionXY)m_position;
			}
		}

		[Description("Items categorization.")]
		[DefaultValue(typeof(LegendBoxCategorization), "None")]
		public LegendBoxCategorization Categorization
		{
			set
			{
				m_enumCategorization = value;
				PropertyModified(this, this, 16u, "");
			}
			get
			{
				return m_enumCategorization;
			}
		}

		[Description("Category font.")]
		public Font CategoryFont
		{
			set
			{
				// The old font is disposed unless the same instance is assigned again, so after
				// assignment the legend box owns the caller's font and disposes it later.
				if (m_fontCategoryRef != null && m_fontCategoryRef != value) m_fontCategoryRef.Dispose();
				m_fontCategoryRef = value;
				m_fontCategory = ExtensionsClass.ConvertToRD(m_fontCategoryRef);
				// If the conversion yields no rendering font, the default category font is
				// rebuilt, replacing both font fields.
				if (m_fontCategory == null) initializeCategoryFont();

				PropertyModified(this, this, 16u, "");
			}
			get
			{
				return m_fontCategoryRef;
			}
		}

		[Description("Category title color.")]
		[DefaultValue(typeof(System.Drawing.Color), "White")]
		public Color CategoryColor
		{
			set
			{
				// Both color fields are passed by reference, so the WinForms and rendering colors
				// are set in one call.
				ChartTools.SetColor(ref m_colorCategoryUI, value, ref m_colorCategory);

				PropertyModified(this, this, 0u, "");
			}
			get
			{
				return m_colorCategoryUI;
			}
		}

		[Description("Intensity scales.")]
		public LegendBoxSurfaces IntensityScales
		{
			set
			{
				setLegendBoxIntensityScale(value);
				PropertyModified(this, this, 0u, "");
			}
			get
			{
				return m_legendBoxIntensityScale;
			}
		}

		internal int m_iSegmentIndex = 0;

		[Description("LegendBox Segment index. Tells in which Segment the LegendBox should be drawn..")]
		public int SegmentIndex
		{
			get
			{
				return m_iSegmentIndex;
			}
			set
			{
				// Assigning the current index triggers no notification.
				if (m_iSegmentIndex != value)
				{
					m_iSegmentIndex = value;
					PropertyModified(this, this, 1048576u, "");
				}
			}
		}

		internal AlignmentInSegmentGap m_alignmentInSegmentGap = AlignmentInSegmentGap.Near;

		[Description("LegendBox alignment between Segments.")]
		[DefaultValue(typeof(AlignmentInSegmentGap), "Near")]
		public AlignmentInSegmentGap AlignmentInSegmentGap
		{
			set
			{
				// Like the next alignment property, this setter notifies only when the value
				// actually changes.
				if (value != m_alignmentInSegmentGap)
				{
					m_alignmentInSegmentGap = value;
					PropertyModified(this, this, 0u, "");
				}
			}
			get
			{
				return m_alignmentInSegmentGap;
			}
		}

		internal AlignmentInVerticalMargin m_alignmentInVerticalMargin = AlignmentInVerticalMargin.Center;

		[Description("LegendBox vertical alignment.")]
		[DefaultValue(typeof(AlignmentInVerticalMargin), "Center")]
		public AlignmentInVerticalMargin AlignmentInVerticalMargin
		{
			set
			{
				if (value != m_alignmentInVerticalMargin)
				{
					m_alignmentInVerticalMargin = value;
					PropertyModified(this, this, 0u, "");
				}
			}
			get
			{
				return m_alignmentInVerticalMargin;
			}
		}

		#endregion

		#region Serialization

		[OnDeserialized]
		private void onSerializationFinished(StreamingContext context)
		{
			// Both fields are NonSerialized, so they are null or default after deserialization
			// until they are rebuilt here from the serialized WinForms values.
			m_colorCategory = ExtensionsClass.ConvertToRD(m_colorCategoryUI);
			m_fontCategory = ExtensionsClass.ConvertToRD(m_fontCategoryRef);
		}
		#endregion
	}
}

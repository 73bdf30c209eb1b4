/*
 * Describes the title shown for a polygon series. By default it is hidden, with red text, a
 * polygon-series default font, a darkened drop shadow, alignment on the centre of gravity and an
 * owned pixel offset point. Setters store their value and report it through
 * OnPropertyValueChanged; AutoPlacement passes 1u where the others pass 0u. LockAutoPosition pins
 * the title to the centre of its current rectangle by resetting cached sizes and routing that
 * point through SetItemDragPosition; unlocking clears the drag state. After deserialization the
 * render color and font are rebuilt from their stored forms, and UpdatePosition ties the offset to
 * the title after the base update.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Xml.Serialization;

using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.WinForms.Charting;
using Arction.WinForms.Charting.Cursor;
using Arction.WinForms.Charting.Markers;
using Arction.WinForms.Charting.Views;
using Arction.WinForms.Charting.Views.PolygonView;
using Arction.WinForms.Charting.XYData;
using Arction.WinForms.Charting.XYDataModel;

using Arction.WinForms.Charting.TypeConverters;

namespace Arction.WinForms.Charting.Titles
{
	/// <summary>
	/// Polygon series title class.
	/// </summary>
	[Serializable]
	[TypeConverterAttribute(typeof(GeneralTypeConverter))]
	[Description("Polygon series title class.")]
	public class PolygonSeriesTitle : BorderedFilledTitle
	{
		#region Fields

		#region Non-serialized fields

		[NonSerialized]
		internal SharedFont m_sharedFont;			//Contains font-informations

		/// <summary>
		/// Marked non-serialized, so it is null after binary deserialization.
		/// </summary>
		[NonSerialized]
		internal IUserInteractiveView m_dragged_XYView; // the view where the text was dragged

		#endregion

		internal PointIntXY m_offset;

		internal PolygonTitleAlignmentVertical m_enumVertAlign = PolygonTitleAlignmentVertical.CenterOfGravity;
		internal PolygonTitleAlignmentHorizontal m_enumHorizAlign = PolygonTitleAlignmentHorizontal.CenterOfGravity;
		internal bool m_bLimitInsideGraphMargins = false;

		internal bool m_bAutoPlacement = false;

		internal bool m_bLockAutoPosition = false;

		#endregion
	
		#region Constructors

		#region public PolygonSeriesTitle() : this(null)
		public PolygonSeriesTitle() : this(null)
		{
		}
		#endregion
		#region public PolygonSeriesTitle(IChartNode owner) : base(owner, TitleKind.PolygonSeries)
		public PolygonSeriesTitle(IChartNode owner) : base(owner, TitleKind.PolygonSeries)
		{
			Constr();
		}
		#endregion
		#region private void Constr()
		private void Constr()
		{
			// Hidden, unrotated and red by default. SetColor gets both the render color and its UI
			// form by reference.
			m_bVisible = false;

			m_strTitleText = StringTable.GetString(62474);

			m_dAngle = 0;

			//Initialize default icing formats;
			ChartTools.SetColor(ref m_color, Arction.RenderingDefinitions.ColorRD.Red, ref m_colorUI);

			ConstrCreateFont();
		}
		#endregion
		/// <summary>
		/// Event handler being called after deserialization.
		/// </summary>
		/// <param name="context">Streaming context</param>
		[System.Runtime.Serialization.OnDeserializedAttribute()]
		protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			// Runs after deserialization to rebuild the render color from m_colorUI and the font
			// from m_fontRef.
			m_color = m_colorUI.ToRenderColor(); 
			m_font = m_fontRef.GetFont();
		}
		#region protected override void Dispose(bool disposing)
		protected override void Dispose(bool disposing)
		{
			// The offset is disposed only on an explicit dispose, and the field is cleared in both
			// cases.
			if (disposing)
			{
				if (m_offset != null)
				{
					m_offset.Dispose();
				}
			}

			m_offset = null;

			base.Dispose(disposing);
		}
		#endregion
		#region private void ConstrCreateFont()
		private void ConstrCreateFont()
		{
			if (m_offset != null)
			{
				m_offset.Dispose();
			}
			m_offset = new PointIntXY(this, 0, 0);
		}
		#endregion
		#region protected override void CreateFont()
		protected override void CreateFont()
		{
			// The previous shared font handle is disposed before a new one is made from the
			// polygon-series default font.
			if (m_fontRef != null)
			{
				m_fontRef.Dispose();
			}

			m_font = TitleFonts.GetDefaultFont(TitleKind.PolygonSeries);
			m_fontRef = m_font.CreateSharedFont(this);
		}
		#endregion
		#region protected override void CreateShadow()
		protected override void CreateShadow()
		{
			base.CreateShadow();
			// The shadow is black at alpha 200, drawn as a drop shadow with an offset of (1, 1).
			ChartTools.SetColor(ref m_shadow.m_color, Arction.RenderingDefinitions.ColorRD.FromArgb(200, Arction.RenderingDefinitions.ColorRD.Black), ref m_shadow.m_colorUI);
			m_shadow.m_style = TextShadowStyle.DropShadow;
			m_shadow.m_offset.m_iX = 1;
			m_shadow.m_offset.m_iY = 1;
		}
		#endregion
		#endregion		

		#region Public properties
		
		#region Appearance

		#region public PointIntXY Offset
		/// <summary>
		/// Title offset of its aligned position.
		/// </summary>
		[Description("Title offset of its aligned position.")]
		public PointIntXY Offset
		{
			get
			{
				return m_offset;
			}
			set
			{
				// The old point is disposed unless the same instance is assigned again. A null
				// value is replaced by a new (0, 0) point, and a non-null one is tied to this
				// title.
				if (m_offset != null && m_offset != value)
				{
					m_offset.Dispose();
				}

				m_offset = value;

				if (m_offset != null)
				{
					m_offset.UpdatePosition(this);
				}
				else
				{
					ConstrCreateFont();
				}

				this.OnPropertyValueChanged(this, this, 0u, "");
			}
		}
		#endregion	
		#region public PolygonTitleAlignmentVertical VerticalAlign
		/// <summary>
		/// Vertical alignment within Y axis.
		/// </summary>
		[Description("Vertical alignment within Y axis."),
			DefaultValue(PolygonTitleAlignmentVertical.CenterOfGravity)]
		public PolygonTitleAlignmentVertical VerticalAlign
		{
			get
			{
				return m_enumVertAlign;
			}
			set
			{
				m_enumVertAlign = value;
				this.OnPropertyValueChanged(this, this, 0u, "");
			}
		}
		#endregion
		#region public PolygonTitleAlignmentHorizontal HorizontalAlign
		/// <summary>
		/// Horizontal alignment within X axis.
		/// </summary>
		[Description("Horizontal alignment within X axis."),
			DefaultValue(PolygonTitleAlignmentHorizontal.CenterOfGravity)]
		public PolygonTitleAlignmentHorizontal HorizontalAlign
		{
			get
			{
				return m_enumHorizAlign;
			}
			set
			{
				m_enumHorizAlign = value;
				this.OnPropertyValueChanged(this, this, 0u, "");
			}
		}
		#endregion
		#region public bool LimitInsideGraphMargins
		/// <summary>
		/// If set, limits text inside graph margins area.
		/// </summary>
		[Description("If set, limits text inside graph margins area."),
			DefaultValue(false)]
		public bool LimitInsideGraphMargins
		{
			get
			{
				return m_bLimitInsideGraphMargins;
			}
			set
			{
				m_bLimitInsideGraphMargins = value;
				this.OnPropertyValueChanged(this, this, 0u, "");
			}
		}
		#endregion

		#endregion

		#region Automatic placement

		#region public bool AutoPlacement
		/// <summary>
		/// Place title automatically on chart near the series data.
		/// </summary>
		[Description("Place title automatically on chart near the series data."),
			DefaultValue(false)]
		public bool AutoPlacement
		{
			get
			{
				return m_bAutoPlacement;
			}
			set
			{
				m_bAutoPlacement = value;

				// Passes 1u instead of 0u as the change code, unlike the other setters here.
				this.OnPropertyValueChanged(this, this, 1u, "");
			}
		}
		#endregion

		#region public bool LockAutoPosition
		[Description("Lock title position to current X and Y data values. Prevent automatic title placement routine from relocating the title."),
			DefaultValue(false)]
		public bool LockAutoPosition
		{
			get
			{
				return m_bLockAutoPosition;
			}
			set
			{
				m_bLockAutoPosition = value;

				if (m_bLockAutoPosition)
				{
					// Locking captures the centre of the current title rectangle, truncated to
					// int. For example, X 100 with width 41 gives 100 + 20.5 = 120.5, stored as
					// 120. The cached sizes are zeroed, the centre becomes both the dragged and
					// the last position, and SetItemDragPosition receives it with FinalPosition
					// false.
					RectangleRD titleRect = this.m_rectangle;

					//Move all rectangles here
					m_iLastWidth = 0;
					m_iLastHeight = 0;
					m_iLastPaintCacheWidth = 0;
					m_iLastPaintCacheHeight = 0;

					m_dragged_lastX = (int)(titleRect.X + titleRect.Width / 2f);
					m_dragged_lastY = (int)(titleRect.Y + titleRect.Height / 2f);
					m_lastX = m_dragged_lastX;
					m_lastY = m_dragged_lastY;

					SetItemDragPosition((int)(titleRect.X + titleRect.Width / 2f), (int)(titleRect.Y + titleRect.Height / 2f), false);
				}
				else
				{
					// Unlocking drops the dragged flag and marks the last data values as unknown
					// with NaN.
					m_bDragged = false;
					m_lastPointDataValues = new PointDouble2D(double.NaN, double.NaN);
				}

				this.OnPropertyValueChanged(this, this, 0u, "");
			}
		}
		#endregion

		#endregion
		#endregion

		#region internal override bool UpdatePosition(IChartNodeInt parent)
		internal override bool UpdatePosition(IChartNodeInt parent)
		{
			// Any exception from the base or offset update is swallowed and reported as no change.
			try
			{
				bool bChanged = base.UpdatePosition(parent);

				//Ties
				if (m_offset != null)
				{
					// Using | evaluates both sides, so the offset is updated even when the base
					// already changed.
					bChanged = bChanged | m_offset.UpdatePosition(this);
				}

				return bChanged;
			}
			catch
			{
				return false;
			}
		}

		#endregion
	}
}

/*
 * Serves as the common title for series. By default it is hidden, with red text, left and centre
 * alignment, limits inside the graph margins, auto placement, a darkened drop shadow and an owned
 * pixel offset point. Dragging goes through SetItemDragPosition, which marks the title as dragged
 * and converts the pixel position to data values. It uses the series' own X and Y axes, else the
 * first axes of the XY view, else zero. LockAutoPosition does the same conversion on the centre of
 * the current bordered rectangle, and unlocking clears the drag state with NaN values. Setters
 * report changes through OnPropertyValueChanged.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Xml.Serialization;

using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.WinForms.Charting;
using Arction.WinForms.Charting.Cursor;
using Arction.WinForms.Charting.ToolsDrawing;
using Arction.WinForms.Charting.Views;
using Arction.WinForms.Charting.XYData;
using Arction.WinForms.Charting.XYDataModel;
using Arction.WinForms.Charting.SeriesXY;

using Arction.WinForms.Charting.TypeConverters;

namespace Arction.WinForms.Charting.Titles
{
	/// <summary>
	/// Series title class. It's a base class for most of series titles.
	/// </summary>
	[Serializable]		//Mark that this object can be serialized
	[TypeConverterAttribute(typeof(GeneralTypeConverter))]
	[Description("Series title class. It's a base class for most of series titles.")]
	public class SeriesTitle : BorderedFilledTitle
	{
		#region Fields
		#region Non-serialized fields

		/// <summary>
		/// Marked non-serialized, so it is null after binary deserialization.
		/// </summary>
		[NonSerialized]
		internal IUserInteractiveView m_dragged_XYView;

		#endregion
			
		internal PointIntXY m_offset;

		internal AlignmentVertical m_enumVertAlign = AlignmentVertical.Center;
		/// <summary>
		/// Left is the horizontal default; Constr assigns the same alignment values again.
		/// </summary>
		internal AlignmentHorizontal m_enumHorizAlign = AlignmentHorizontal.Left;
		internal bool m_bLimitInsideGraphMargins = true;

		internal bool m_bAutoPlacement = true;

		internal bool m_bLockAutoPosition = false;
		#endregion
		#region Constructors
		#region public SeriesTitle() : this(null, TitleKind.Series)
		public SeriesTitle() : this(null, TitleKind.Series)
		{
		}
		#endregion
		#region public SeriesTitle(IChartNode owner) : this(owner, TitleKind.Series)
		public SeriesTitle(IChartNode owner) : this(owner, TitleKind.Series)
		{
		}
		#endregion
		#region internal SeriesTitle(IChartNode owner, TitleKind kind) : base(owner, kind)
		internal SeriesTitle(IChartNode owner, TitleKind kind) : base(owner, kind)
		{
			Constr();
		}
		#endregion		
		#region Private

		#region private void Constr()
		/// <summary>
		/// Initializes object to default values.
		/// </summary>
		private void Constr()
		{
			// Hidden, unrotated and red by default. SetColor gets both the render color and its UI
			// form by reference.
			m_bVisible = false;

			m_strTitleText = StringTable.GetString(62520);

			m_dAngle = 0;

			//Initialize default icing formats;
			ChartTools.SetColor(ref m_color, Arction.RenderingDefinitions.ColorRD.Red, ref m_colorUI);

			m_enumHorizAlign = AlignmentHorizontal.Left;
			m_enumVertAlign = AlignmentVertical.Center;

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
			// Rebuilds the render color from the deserialized UI color.
			m_color = m_colorUI.ToRenderColor();
		}
		#region protected override void Dispose(bool disposing)
		protected override void Dispose(bool disposing)
		{
			// The offset is disposed only on an explicit dispose, and the field is cleared either
			// way.
			if(disposing)
			{
				if (m_offset != null)
				{
					m_offset.Dispose();
				}
			}

			m_offset = null;

			base.Dispose (disposing);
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

		#region AUTOPLCMT

		#region public bool LockAutoPosition

		[Description("Lock title position to current X and Y data values. Prevent automatic title placement routine from relocating the title."), DefaultValue(false)]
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
					// Nothing is captured while the bordered rectangle is still empty, so locking
					// before layout only sets the flag and clears nothing.
					if (m_borderedRectangle != RectangleRD.Empty)
					{
						//Move all rectangles here!
						m_iLastWidth = 0;
						m_iLastHeight = 0;
						m_iLastPaintCacheWidth = 0;
						m_iLastPaintCacheHeight = 0;

						// The X centre adds one pixel and truncates: X 100 with width 41 gives 100
						// + 1 + 20.5 = 121.5, stored as 121. Y is first truncated, then
						// overwritten by Math.Round, which rounds halves to even. Y 10 with height
						// 5 gives 12.5 and 12; with height 7 it gives 13.5 and 14.
						m_dragged_lastX = (int)(m_borderedRectangle.X + 1 + m_borderedRectangle.Width / 2f);
						m_dragged_lastY = (int)(m_borderedRectangle.Y + m_borderedRectangle.Height / 2f);
						double heightdiv2 = m_borderedRectangle.Y + m_borderedRectangle.Height / 2.0;

						m_dragged_lastY = (int)(Math.Round(heightdiv2));
						m_lastX = m_dragged_lastX;
						m_lastY = m_dragged_lastY;

						//If series is XY!
						if (m_chartComponent is SeriesBaseXY)
						{
							SeriesBaseXY serie = m_chartComponent as SeriesBaseXY;

							double x, y;
							if (serie.m_axisX != null)
							{
								serie.m_axisX.CoordToValue(m_dragged_lastX, out x);
							}
							else if(m_chart.ItemInChart() && m_chart.m_viewXY != null && m_chart.m_viewXY.m_listXAxes != null && m_chart.m_viewXY.m_listXAxes.Count > 0)
							{
								m_chart.m_viewXY.m_listXAxes[0].CoordToValue(m_dragged_lastX, out x);
							}
							else
							{
								x = 0;
							}

							if (serie.m_axisY != null)
							{
								serie.m_axisY.CoordToValue(m_dragged_lastY, out y);
							}
							else if(m_chart.ItemInChart() && m_chart.m_viewXY != null && m_chart.m_viewXY.m_listYAxes != null && m_chart.m_viewXY.m_listYAxes.Count > 0)
							{
								m_chart.m_viewXY.m_listYAxes[0].CoordToValue(m_dragged_lastY, out y);
							}
							else
							{
								y = 0;
							}
							// The result goes to m_dragged_lastPointDataValues; a component that
							// is not a SeriesBaseXY leaves it unchanged.
							m_dragged_lastPointDataValues = new DataPointXY(x, y);

						}
					}
				}
				else
				{
					// Unlocking drops the dragged flag and marks the dragged data values as
					// unknown with NaN.
					m_bDragged = false;
					m_dragged_lastPointDataValues = new DataPointXY(double.NaN, double.NaN);
				}

				this.OnPropertyValueChanged(this, this, 0u, "");
			}
		}

		#endregion

		/// <summary>
		/// Called when item dragged with mouse.
		/// </summary>
		protected override void SetItemDragPosition(int x, int y, bool FinalPosition)
		{
			// The base handles the pixel move first. Then the title is flagged as dragged, and the
			// same pixel position is turned into data values stored in m_lastPointDataValues.
			base.SetItemDragPosition(x,y,FinalPosition);

			m_bDragged = true;

			//If series is XY!
			if (m_chartComponent is SeriesBaseXY)
			{
				SeriesBaseXY serie = m_chartComponent as SeriesBaseXY;

				double dX, dY;
				if (serie.m_axisX != null)
				{
					serie.m_axisX.CoordToValue(x, out dX);
				}
				else if(m_chart.ItemInChart() && m_chart.m_viewXY != null && m_chart.m_viewXY.m_listXAxes != null && m_chart.m_viewXY.m_listXAxes.Count > 0)
				{
					m_chart.m_viewXY.m_listXAxes[0].CoordToValue(x, out dX);
				}
				else
				{
					dX = 0;
				}

				if (serie.m_axisY != null)
				{
					serie.m_axisY.CoordToValue(y, out dY);
				}
				else if(m_chart.ItemInChart() && m_chart.m_viewXY != null && m_chart.m_viewXY.m_listYAxes != null && m_chart.m_viewXY.m_listYAxes.Count > 0)
				{
					m_chart.m_viewXY.m_listYAxes[0].CoordToValue(y, out dY);
				}
				else
				{
					dY = 0;
				}

				m_lastPointDataValues = new PointDouble2D(dX, dY);
			}
			else
			{
				// Any component that is not a SeriesBaseXY throws, with the component's text
				// appended to the message.
				throw new Exception(StringTable.GetString(62517) + m_chartComponent.ToString());
			}
		}
		#endregion
		#endregion
		#endregion		

		#region Public
		#region Non-serialized properties

		#region public AlignmentVertical VerticalAlign {get; set;}
		[Description("Vertical alignment within Y axis.")]
		[DefaultValue(AlignmentVertical.Center)]
		public AlignmentVertical VerticalAlign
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
		#region public AlignmentHorizontal HorizontalAlign {get; set;}
		[Description("Horizontal alignment within X axis.")]
		[DefaultValue(AlignmentHorizontal.Left)]
		public AlignmentHorizontal HorizontalAlign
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
		#region public PointIntXY Offset {get; set;}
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
		#region public bool LimitInsideGraphMargins {get; set;}
		/// <summary>
		/// If set, limits text inside graph margins area.
		/// </summary>
		[Description("If set, limits text inside graph margins area."), DefaultValue(true)]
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

		#region public bool AutoPlacement

		/// <summary>
		/// Place title automatically on chart near the series data.
		/// </summary>
		[Description("Place title automatically on chart near the series data."), DefaultValue(true)]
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

		#endregion
		#endregion

		#region internal override bool UpdatePosition(IChartNodeInt parent)
		internal override bool UpdatePosition(IChartNodeInt parent)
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
		#endregion

		#region public override string ToString()
		public override string ToString()
		{
			// Returns an empty string whatever the title text.
			return "";
		}
		#endregion
	}
}

/*
 * Holds the state for one automatically positioned text label: the BatchTextDrawItem it draws, the
 * X and Y axes of that item's related series, and the label's raster point and optional data
 * points in axis values. The constructor resolves the axes from the item's related object. The
 * coordinate getters and IntersectsTitles then turn the stored axis values into screen coordinates
 * through those axes, so axes must have been found before those methods are called. Reset clears
 * the data and the cache.
 */
using System;
using System.ComponentModel;
using Arction.WinForms.Charting;
using Arction.WinForms.Charting.SeriesXY;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.TypeConverters;
using Arction.WinForms.Charting.Views.ViewXY;
using Arction.WinForms.Charting.Titles;
using Arction.RenderingDefinitions;


/// <summary>
/// Automatically positioned label item.
/// </summary>
[TypeConverter(typeof(GeneralTypeConverter))]
[Description("Automatically positioned label item.")]
class AutoPositionedLabelData
{
	/// <summary>
	/// Label position in axis values; it is NaN until set, and Reset sets it to (0, 0) rather than
	/// back to NaN.
	/// </summary>
	internal PointDouble2D m_pdRaster = new PointDouble2D(Double.NaN, Double.NaN);
	internal PointDouble2D m_pdAnchor = new PointDouble2D(Double.NaN, Double.NaN);
	/// <summary>
	/// Text item this label belongs to; its m_objectRelated decides which axes and which title are
	/// used. It is not serialized.
	/// </summary>
	[NonSerialized]
	internal BatchTextDrawItem m_batchTextDrawItem;

	/// <summary>
	/// Count of data points; Reset sets it to 0 when it clears m_aPDData.
	/// </summary>
	internal int m_iDataLength;

	/// <summary>
	/// Data points in axis values, read by GetLabelDataCoordinates; null means the label has no
	/// data.
	/// </summary>
	internal PointDouble2D[] m_aPDData;
	/// <summary>
	/// Screen-space cache of the data points. It is not serialized, and Reset clears it under the
	/// lock on this instance.
	/// </summary>
	[NonSerialized]
	internal Arction.RenderingDefinitions.PointFloat[] m_aPFDataCache;
	internal int m_iLabelId;

	internal AxisX m_axisX;
	internal AxisY m_axisY;
	Arction.WinForms.Charting.Views.ViewXY.ViewXY m_viewXY;

	/// <summary>
	/// Constructors.
	/// </summary>
	public AutoPositionedLabelData(BatchTextDrawItem item)
	{
		m_batchTextDrawItem = item;
		// Axes are resolved here because every coordinate method below dereferences m_axisX and
		// m_axisY.
		this.UpdateRelatedAxis();
	}

	internal void UpdateRelatedAxis()
	{
		// Only XY series supply axes. For any other related object both axes become null, and
		// m_viewXY keeps whatever value it already had.
		if (m_batchTextDrawItem.m_objectRelated is SeriesBaseXY)
		{
			SeriesBaseXY series = m_batchTextDrawItem.m_objectRelated as SeriesBaseXY;
			this.m_axisX = series.m_axisX;
			this.m_axisY = series.m_axisY;
			if (m_axisX != null)
			{
				// m_viewXY stays unset when the axis owner is not a ViewXY.
				this.m_viewXY = m_axisX.m_owner as Arction.WinForms.Charting.Views.ViewXY.ViewXY;
			}
		}
		else
		{
			this.m_axisX = null;
			this.m_axisY = null;
		}
	}
	/// <summary>
	/// Reports whether the titles of the two labels' related objects overlap on screen, with each
	/// title centered on its label's raster point. Returns false when either related object is not
	/// one of the five handled types or has no title. Both labels' axes are dereferenced, so both
	/// must be set.
	/// </summary>
	internal bool IntersectsTitles(AutoPositionedLabelData labelData2)
	{
		TitleBase title1 = null;
		TitleBase title2 = null;
		if (m_batchTextDrawItem.m_objectRelated is PointLineSeriesBase)
		{
			title1 = (m_batchTextDrawItem.m_objectRelated as PointLineSeriesBase).m_title;
		}
		else if (m_batchTextDrawItem.m_objectRelated is BarSeries)
		{
			title1 = (m_batchTextDrawItem.m_objectRelated as BarSeries).m_title;
		}
		else if (m_batchTextDrawItem.m_objectRelated is PolygonSeries)
		{
			title1 = (m_batchTextDrawItem.m_objectRelated as PolygonSeries).m_title;
		}
		else if (m_batchTextDrawItem.m_objectRelated is ConstantLine)
		{
			title1 = (m_batchTextDrawItem.m_objectRelated as ConstantLine).m_title;
		}
		else if (m_batchTextDrawItem.m_objectRelated is Band)
		{
			title1 = (m_batchTextDrawItem.m_objectRelated as Band).m_title;
		}

		if (labelData2.m_batchTextDrawItem.m_objectRelated is PointLineSeriesBase)
		{
			title2 = (labelData2.m_batchTextDrawItem.m_objectRelated as PointLineSeriesBase).m_title;
		}
		else if (labelData2.m_batchTextDrawItem.m_objectRelated is BarSeries)
		{
			title2 = (labelData2.m_batchTextDrawItem.m_objectRelated as BarSeries).m_title;
		}
		else if (labelData2.m_batchTextDrawItem.m_objectRelated is PolygonSeries)
		{
			title2 = (labelData2.m_batchTextDrawItem.m_objectRelated as PolygonSeries).m_title;
		}
		else if (labelData2.m_batchTextDrawItem.m_objectRelated is ConstantLine)
		{
			title2 = (labelData2.m_batchTextDrawItem.m_objectRelated as ConstantLine).m_title;
		}
		else if (labelData2.m_batchTextDrawItem.m_objectRelated is Band)
		{
			title2 = (labelData2.m_batchTextDrawItem.m_objectRelated as Band).m_title;
		}
		if (title2 == null || title1 == null) return false;


		Arction.WinForms.Charting.PointFloat p1;
		//// Calculate and set position.
		p1.X = this.m_axisX.ValueToCoord(this.m_pdRaster.X, true);
		p1.Y = this.m_axisY.egjfl(this.m_pdRaster.Y);
		// Box centered on p1 and truncated to whole pixels; e.g. p1.X = 100.7 with a title width
		// of 21 gives left (int)(100.7 - 10.5) = 90.
		RectangleRD rect1 = new RectangleRD((float)(int)(p1.X - title1.m_bounds.Width / 2), (float)(int)(p1.Y - title1.m_bounds.Height / 2), (float)(int)title1.m_bounds.Width, (float)(int)title1.m_bounds.Height);


		Arction.WinForms.Charting.PointFloat p2;
		//// Calculate and set position.
		p2.X = labelData2.m_axisX.ValueToCoord(labelData2.m_pdRaster.X, true);
		p2.Y = labelData2.m_axisY.egjfl(labelData2.m_pdRaster.Y);
		// The second box is centered the same way, but its width and height are taken without
		// truncation.
		RectangleRD rect2 = new RectangleRD((float)(int)(p2.X - title2.m_bounds.Width / 2), (float)(int)(p2.Y - title2.m_bounds.Height / 2), title2.m_bounds.Width, title2.m_bounds.Height);

		return rect1.IntersectsWith(rect2);
	}

	/// <summary>
	/// Reset.
	/// </summary>
	internal void Reset()
	{
		// Only the cache is cleared under the lock on this instance; the other fields are reset
		// outside it.
		lock (this)
		{
			m_aPFDataCache = null;
		}
		m_aPDData = null;
		this.m_pdRaster = new PointDouble2D(0, 0);
		m_iDataLength = 0;
	}

	/// <summary>
	/// Get label coordinates.
	/// </summary>
	internal Arction.RenderingDefinitions.PointFloat GetLabelRasterCoordinates()
	{
		// Converts the raster point with the same axis calls that IntersectsTitles uses.
		return new Arction.RenderingDefinitions.PointFloat(m_axisX.ValueToCoord(this.m_pdRaster.X, true), m_axisY.egjfl(this.m_pdRaster.Y));
	}

	/// <summary>
	/// Get label data coordinates.
	/// </summary>
	internal Arction.RenderingDefinitions.PointFloat GetLabelDataCoordinates(int index)
	{
		// With no data this returns (Single.MaxValue, Single.MaxValue) as a marker; otherwise
		// index must lie within m_aPDData.
		if (this.m_aPDData == null) return new Arction.RenderingDefinitions.PointFloat(Single.MaxValue, Single.MaxValue);
		return new Arction.RenderingDefinitions.PointFloat(m_axisX.ValueToCoord(this.m_aPDData[index].X, true), m_axisY.egjfl(m_aPDData[index].Y));
	}
}

/*
 * Collects one bar series' rendered bars in four parallel lists: rectangle, value, fill and color.
 * Add appends to all four together, so one index names one bar in every list. Clear empties the
 * lists for reuse, while Dispose releases them and nulls the references.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting;
using Arction.WinForms.Charting.SeriesXY;

namespace Arction.WinForms.Charting
{
	internal class BarSeriesRenderData : IDisposable
	{
		private BarSeries m_series;

		[NonSerialized]
		internal List<RectangleRD> m_rectangles = new List<RectangleRD>();

		internal List<double> m_values = new List<double>();

		internal List<Fill> m_fills = new List<Fill>();

		internal List<int> m_colors = new List<int>();

		public BarSeriesRenderData(BarSeries series)
		{
			m_series = series;
			m_rectangles = new List<RectangleRD>();
			m_values = new List<double>();
			m_fills = new List<Fill>();
			m_colors = new List<int>();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// The lists are emptied only when called from Dispose(). The references are nulled in
		/// every case, so any later Add or Clear throws.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (m_fills != null)
				{
					m_fills.xcxdm();
				}
				if (m_values != null)
				{
					m_values.Clear();
				}
				if (m_colors != null)
				{
					m_colors.Clear();
				}
				if (m_rectangles != null)
				{
					m_rectangles.Clear();
				}
			}
			m_fills = null;
			m_values = null;
			m_colors = null;
			m_rectangles = null;
		}

		/// <summary>
		/// Each Fill is disposed before the list is cleared, because the list holds the only
		/// reference to it here.
		/// </summary>
		public void Clear()
		{
			m_rectangles.Clear();
			m_values.Clear();
			foreach (Fill item in m_fills)
			{
				item.Dispose();
			}
			m_fills.Clear();
			m_colors.Clear();
		}

		/// <summary>
		/// Returns the bar count after adding, not the new index. The first Add returns 1, so the
		/// new bar's index is the result minus one.
		/// </summary>
		public int Add(RectangleRD rectangle, double value, Fill fill, int color)
		{
			m_rectangles.Add(rectangle);
			m_values.Add(value);
			m_fills.Add(fill);
			m_colors.Add(color);
			return m_rectangles.Count;
		}

		/// <summary>
		/// m_rectangles is excluded from serialization, so it is recreated empty after
		/// deserialization to avoid a null list.
		/// </summary>
		[OnDeserialized]
		protected void OnDeserializedMethod(StreamingContext context)
		{
			m_rectangles = new List<RectangleRD>();
		}
	}
}

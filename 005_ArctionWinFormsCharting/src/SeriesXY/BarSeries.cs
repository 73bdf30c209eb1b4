/*
 * Implements a bar series for an XY chart view. It keeps an array of bar values (location, value
 * and text) and owns the fill, shadow, label-style and title sub-objects. Most methods that edit
 * values take m_lockValues and, when asked, report the change through OnChartPropertyChanged. The
 * lists held by m_tools (bar rectangles, their value indexes and stack values) feed hit testing,
 * GetBarRectangles and the data-cursor search. FreeDrawData empties the hit-test rectangle list.
 * Values can also be loaded from, and saved to, three-column separated text files.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using Arction.WinForms.Charting.Views.ViewXY;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.DataCursor;
using Arction.WinForms.Charting.Titles;
using Arction.RenderingEngine;
using Arction.RenderingDefinitions;

namespace Arction.WinForms.Charting.SeriesXY
{
	/// <summary>
	/// Bars series present the data as vertical column(s).
	/// </summary>
	[Serializable]
	[Description("Bars series present the data as vertical column(s).")]
	public class BarSeries : SeriesBaseXY, IDataCursor<PointDouble2D>
	{
		/// <summary>
		/// Draw data is not serialized; FreeDrawData and Dispose release it through
		/// DrawData.DisposeAndNull.
		/// </summary>
		[NonSerialized]
		internal DrawData m_drawPointShadowData;
		[NonSerialized]
		internal DrawData m_drawLegendboxRectangleBackground;

		/// <summary>
		/// Starts as an empty array so that Length reads work before any value is added; Dispose
		/// sets it to null.
		/// </summary>
		internal BarSeriesValue[] m_aValues = new BarSeriesValue[0];
		/// <summary>
		/// Guards replacing or editing m_aValues in the add, set, delete, clear and Values-setter
		/// paths; SortData does not take it.
		/// </summary>
		protected object m_lockValues = new object();
		/// <summary>
		/// Kept within 0 to 10 by the BorderWidth setter.
		/// </summary>
		internal double m_dBorderWidth = 1d;
		/// <summary>
		/// Mirrors m_barShadowColor; Setm_colorBorderUI updates both so they stay in step.
		/// </summary>
		private System.Drawing.Color m_colorBorderUI;
		internal SeriesTitle m_title;
		internal Fill m_fill;
		internal BarLabelsStyle m_labelStyle;
		internal Shadow m_shadow;
		/// <summary>
		/// Kept at 1 or more by the BarThickness setter.
		/// </summary>
		internal int m_iBarThickness = 40;
		private const int ciValuesInitialSize = 0;
		internal double m_dBaseLevel;
		[NonSerialized]
		internal BarSeriesAdditionalTools m_tools;

		internal Fill m_fillLegendIcon;
		/// <summary>
		/// Cleared by the Values setter and after deserialization.
		/// </summary>
		internal bool m_bValuesCreatedByDesignerRandomizer;

		/// <summary>
		/// Hit-test rectangles filled by AddBarRectangle and emptied in FreeDrawData; not
		/// serialized, so OnDeserialized recreates the list.
		/// </summary>
		[NonSerialized]
		private List<RectangleRD> m_aBarRectangles = new List<RectangleRD>();

		/// <summary>
		/// Half-transparent black by default; Construct copies it into m_colorBorderUI, so this is
		/// also the default BorderColor.
		/// </summary>
		[NonSerialized]
		internal ColorRD m_barShadowColor = ColorRD.FromArgb(128, ColorRD.Black);

		/// <summary>
		/// The delegate to use for handlers that receive the <see cref="OldDataDropped"/> event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the OldDataDropped event.")]
		public delegate void OldDataDroppedEventHandler(object sender, OldDataDroppedBarSeriesEventArgs e);

		/// <summary>
		/// Builds the default sub-objects with no owner or axes assigned.
		/// </summary>
		public BarSeries()
		{
			Construct();
		}

		/// <summary>
		/// Assigns both axes and the owner view before Construct builds the default sub-objects.
		/// </summary>
		public BarSeries(Views.ViewXY.ViewXY ownerView, AxisX axisX, AxisY axisY)
			: base((IChartNode)ownerView)
		{
			m_axisY = axisY;
			m_axisX = axisX;
			SetOwnerView(ownerView);

			Construct();
		}
		
		/// <summary>
		/// Creates a new tools object and resets the border color from m_barShadowColor. It then
		/// rebuilds fill, shadow, label style and title in that order. OnMeasureSize calls it again
		/// when the shadow is missing.
		/// </summary>
		protected override void Construct()
		{
			base.Construct();

			m_tools = new BarSeriesAdditionalTools(this);

			m_colorBorderUI = m_barShadowColor.ToColor();

			Constructm_fill();
			Constructm_shadow();
			Constructm_labelStyle();
			Constructm_title();
		}

		/// <summary>
		/// Disposes any existing fill before replacing it, then sets both the fill color and the
		/// gradient color from the default bar color.
		/// </summary>
		private void Constructm_fill()
		{
			if (m_fill != null)
			{
				m_fill.Dispose();
			}

			m_fill = new Fill(this);

			ChartTools.SetFillProperties(ref m_fill.m_colorFill, DefaultColors.Bars.ToColorRD(), ref m_fill.m_colorUI);
			ChartTools.SetFillProperties(ref m_fill.m_colorGradientFill, DefaultColors.Bars.ToColorRD(), ref m_fill.m_colorGradientUI);
		}

		/// <summary>
		/// Disposes any existing shadow before replacing it with a default one.
		/// </summary>
		private void Constructm_shadow()
		{
			if (m_shadow != null)
			{
				m_shadow.Dispose();
			}

			m_shadow = new Shadow(this);
		}

		/// <summary>
		/// Disposes any existing label style before replacing it with a default one.
		/// </summary>
		private void Constructm_labelStyle()
		{
			if (m_labelStyle != null)
			{
				m_labelStyle.Dispose();
			}

			m_labelStyle = new BarLabelsStyle(this);
		}
		/// <summary>
		/// Unlike the other builders, this does not dispose a previous title; Setm_title disposes
		/// before it calls this.
		/// </summary>
		private void Constructm_title()
		{
			m_title = new SeriesTitle(this);
		}

		/// <summary>
		/// Owned sub-objects are disposed only on the disposing path, but every reference is set to
		/// null either way. Afterwards, null checks such as the one in GetNearestDataPoint's
		/// m_tools use, or OnMeasureSize's shadow check, see them as absent.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (m_drawPointShadowData != null)
				{
					DrawData.DisposeAndNull(ref m_drawPointShadowData);
				}

				if (m_tools != null)
				{
					m_tools.Dispose();
				}

				if (m_shadow != null)
				{
					m_shadow.Dispose();
				}

				if (m_title != null)
				{
					m_title.Dispose();
				}
				if (m_fill != null)
				{
					m_fill.Dispose();
				}
				if (m_labelStyle != null)
				{
					m_labelStyle.Dispose();
				}

				if (m_fillLegendIcon != null)
				{
					m_fillLegendIcon.Dispose();
				}
			}

			m_aValues = null;
			m_tools = null;
			m_shadow = null;
			m_title = null;
			m_fill = null;
			m_labelStyle = null;
			m_fillLegendIcon = null;

			base.Dispose(disposing);
		}

		/// <summary>
		/// m_tools, m_aBarRectangles and m_barShadowColor are not serialized. They are rebuilt
		/// here, and the shadow color is derived again from the serialized m_colorBorderUI.
		/// </summary>
		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			m_tools = new BarSeriesAdditionalTools(this);

			m_aBarRectangles = new List<RectangleRD>();

			m_bValuesCreatedByDesignerRandomizer = false;

			Setm_colorBorderUI(m_colorBorderUI);
		}

		/// <summary>
		/// The legend text comes from the title text; visibility in the legend comes from
		/// m_bShowInLegendBox.
		/// </summary>
		internal override bool IsShowInLegendBox(out string strLegendBoxItemText)
		{
			strLegendBoxItemText = m_title.m_strTitleText;
			return m_bShowInLegendBox;
		}

		internal override ColorRD GetLegendBoxItemColor()
		{
			return m_title.m_colorText;
		}

		internal override SeriesTitle GetSeriesTitle()
		{
			return m_title;
		}

		/// <summary>
		/// The result ORs the base result with each sub-object's result, so it is true if any part
		/// reports true. A null shadow is taken to mean the sub-objects are missing: Construct
		/// rebuilds them, and their measurements are skipped for this pass.
		/// </summary>
		internal override bool OnMeasureSize(IChartNodeInt oOwner)
		{
			bool b = base.OnMeasureSize(oOwner);
			if (m_shadow == null)
			{
				Construct();
			}

			else
			{
				if (m_shadow != null)
				{
					b |= m_shadow.OnMeasureSize(this);
				}
				if (m_fill != null)
				{
					b |= m_fill.OnMeasureSize(this);
				}
				if (m_labelStyle != null)
				{
					b |= m_labelStyle.OnMeasureSize(this);
				}
				if (m_title != null)
				{
					b |= m_title.OnMeasureSize(this);
				}
			}

			return b;
		}

		/// <summary>
		/// Returns early when the same instance is set again, so it is not disposed while still in
		/// use. A null value is replaced by a new default title rather than stored.
		/// </summary>
		private void Setm_title(SeriesTitle value)
		{
			if (m_title == value)
			{
				return;
			}

			if (m_title != null)
			{
				m_title.Dispose();
			}
			m_title = value;
			if (m_title != null)
			{
				m_title.OnMeasureSize(this);
			}
			else
			{
				Constructm_title();
			}
		}

		/// <summary>
		/// Same pattern as Setm_title: same instance is a no-op, the old fill is disposed, and null
		/// is replaced by a default fill.
		/// </summary>
		private void Setm_fill(Fill value)
		{
			if(m_fill == value)
			{
				return;
			}

			if (m_fill != null)
			{
				m_fill.Dispose();
			}

			m_fill = value;
			if (m_fill != null)
			{
				m_fill.OnMeasureSize(this);
			}
			else
			{
				Constructm_fill();
			}
		}

		/// <summary>
		/// Same pattern as Setm_title: same instance is a no-op, the old style is disposed, and
		/// null is replaced by a default label style.
		/// </summary>
		private void Setm_labelStyle(BarLabelsStyle value)
		{
			if (m_labelStyle == value)
			{
				return;
			}

			if (m_labelStyle != null)
			{
				m_labelStyle.Dispose();
			}

			m_labelStyle = value;
			if (m_labelStyle != null)
			{
				m_labelStyle.OnMeasureSize(this);
			}
			else
			{
				Constructm_labelStyle();
			}
		}

		/// <summary>
		/// Stores the shadow and measures it; a null value is replaced by a default shadow through
		/// Constructm_shadow.
		/// </summary>
		private void Setm_shadow(Shadow value)
		{
			m_shadow = value;
			if (m_shadow != null)
			{
				m_shadow.OnMeasureSize(this);
			}
			else
			{
				Constructm_shadow();
			}
		}
		
		/// <summary>
		/// Keeps the UI color and the rendering color in step; the BorderColor setter and
		/// OnDeserialized both go through here.
		/// </summary>
		private void Setm_colorBorderUI(System.Drawing.Color value)
		{
			m_colorBorderUI = value;
			m_barShadowColor = m_colorBorderUI.ToColorRD();
		}

		/// <summary>
		/// Swaps in a new empty array under the lock rather than clearing in place, so a caller
		/// that already holds the old array keeps its contents.
		/// </summary>
		public override void Clear()
		{
			lock (m_lockValues)
			{
				m_aValues = new BarSeriesValue[0];
			}

			OnChartPropertyChanged(this, this, 32u, String.Empty);
		}

		/// <summary>
		/// Orders by Value only. If either Value is NaN, both tests are false and the result is 1.
		/// </summary>
		internal int CompareValuesYAscending(BarSeriesValue sv1, BarSeriesValue sv2)
		{
			if (sv1.Value < sv2.Value)
			{
				return (-1);
			}
			else if (sv1.Value == sv2.Value)
			{
				return (0);
			}
			return (1);
		}

		/// <summary>
		/// Reverse of the ascending comparer. If either Value is NaN, the result is -1.
		/// </summary>
		internal int CompareValuesYDescending(BarSeriesValue sv1, BarSeriesValue sv2)
		{
			if (sv1.Value < sv2.Value)
			{
				return (1);
			}
			else if (sv1.Value == sv2.Value)
			{
				return (0);
			}
			return (-1);
		}

		/// <summary>
		/// Besides freeing draw data, this empties the tools lists and the hit-test rectangles.
		/// Until AddBarRectangle runs again, IsPositionOver(x, y) returns false.
		/// </summary>
		internal override void FreeDrawData(bool disposing = false)
		{
			base.FreeDrawData(disposing);
			if(m_title != null)
			{
				m_title.FreeDrawData();
			}

			if (m_tools != null)
			{
				m_tools.Clear();
			}

			if (m_aBarRectangles != null)
			{
				m_aBarRectangles.Clear();
			}

			DrawData.DisposeAndNull(ref m_drawPointShadowData);

			DrawData.DisposeAndNull(ref m_drawLegendboxRectangleBackground);

			if (m_fill != null)
			{
				m_fill.FreeDrawData();
			}

		}

		/// <summary>
		/// Drops the legend background draw data and the legend icon fill, leaving m_fillLegendIcon
		/// null.
		/// </summary>
		internal override void CreateLegendboxDrawData()
		{
			base.CreateLegendboxDrawData();
			DrawData.DisposeAndNull(ref m_drawLegendboxRectangleBackground);

			if (m_fillLegendIcon != null)
			{
				m_fillLegendIcon.Dispose();
			}

			m_fillLegendIcon = null;
		}

		/// <summary>
		/// Does nothing when m_tools or its rectangle list is missing. Each rectangle in the tools
		/// list, after Intersect with r when r has positive width, is appended to the hit-test list
		/// only if its width is positive.
		/// </summary>
		internal void AddBarRectangle(RectangleRD r)
		{
			if (m_tools == null || m_tools.m_listBarRectangles == null)
			{
				return;
			}

			foreach (RectangleRD r2 in m_tools.m_listBarRectangles)
			{
				if (0 < r.Width)
				{
					r2.Intersect(r);
				}

				if (0 < r2.Width)
				{
					m_aBarRectangles.Add(r2);
				}
			}
		}

		/// <summary>
		/// Passes only when the base check passes and the point lies inside one of
		/// m_aBarRectangles; all four edges count as inside. DIP coordinates are converted to
		/// pixels first.
		/// </summary>
		public override bool IsPositionOver(int x, int y, bool useDIP = false)
		{
			if (!base.IsPositionOver(x, y, useDIP))
			{
				return false;
			}

			if (useDIP)
			{
				UserInteractiveObject.ConvertDIPToPixel(ref x, ref y);
			}

			if (m_aBarRectangles != null && 0 < m_aBarRectangles.Count)
			{
				foreach (RectangleRD r in m_aBarRectangles)
				{
					if (x >= r.X && x <= r.Right && y >= r.Y && y <= r.Bottom)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Reads the tools rectangle list and its parallel m_listBarIndex list. The first rectangle
		/// in list order that contains the point supplies valueIndex; on a miss valueIndex stays
		/// -1.
		/// </summary>
		public bool IsPositionOver(int x, int y, out int valueIndex, bool useDIP = false)
		{
			valueIndex = -1;

			if (!base.IsPositionOver(x, y, useDIP))
			{
				return false;
			}

			if (useDIP)
			{
				UserInteractiveObject.ConvertDIPToPixel(ref x, ref y);
			}

			int index = 0;
			if (m_tools != null)
			{
				for (int i = 0; i < m_tools.m_listBarRectangles.Count; i++)
				{
					RectangleRD r = m_tools.m_listBarRectangles[i];
					if (x >= r.X && x <= r.Right && y >= r.Y && y <= r.Bottom)
					{
						valueIndex = m_tools.m_listBarIndex[i];
						return true;
					}
					index++;
				}
			}
			return false;
		}

		/// <summary>
		/// Coordinates are truncated by the int casts, so X 10.7 becomes 10. Returns null when
		/// m_tools is null, for example after Dispose.
		/// </summary>
		public RectangleXY[] GetBarRectangles()
		{
			if (m_tools != null)
			{
				RectangleXY[] aRet = new RectangleXY[m_tools.m_listBarRectangles.Count];
				for (int i = 0; i < aRet.Length; i++)
				{
					aRet[i] = new RectangleXY((int)m_tools.m_listBarRectangles[i].X
												, (int)m_tools.m_listBarRectangles[i].Y
												, (int)m_tools.m_listBarRectangles[i].Width
												, (int)m_tools.m_listBarRectangles[i].Height);
				}
				return aRet;

			}
			return null;
		}

		/// <summary>
		/// Disposes up to nCount terminators starting at nStart, then removes the same range from
		/// the list, so no disposed object stays in it.
		/// </summary>
		internal void RemoveTerminatorsFrom(int nStart, int nCount)
		{
			int nEnd = nCount;
			if (m_tools.m_listTerminators.Count < nCount)
			{
				nEnd = m_tools.m_listTerminators.Count;
			}
			int nIndex = nStart;
			for (int i = 0; i < nEnd; i++)
			{
				m_tools.m_listTerminators[nIndex++].Dispose();
			}
			m_tools.m_listTerminators.RemoveRange(nStart, nEnd);
		}

		/// <summary>
		/// Loads data points from comma, tab or semicolon separated value file. Data is expected to be in three columns.
		/// </summary>
		/// <param name="file">File path and name where the data is loaded from.</param>
		/// <param name="separator">Separator used to separate columns in the file.</param>
		/// <returns>True if succeeded, false if failed.</returns>
		public override bool LoadFromCSV(string file, SeparatorCSV separator)
		{
			// Returns false at once when the file check fails, and m_aValues is left unchanged.
			if (!ChartTools.PerformFileExistsCheck(file))
			{
				return false;
			}

			char cSep, cDecSep;
			ChartTools.ConvertSeparatorEnum(separator, out cSep, out cDecSep);

			List<BarSeriesValue> values = new List<BarSeriesValue>();

			// Each row must split into exactly three fields: location, value and text. A text
			// field that contains the separator makes more fields, so the handler returns false
			// for that row.
			ChartTools.ParseLineHandler parseRow = (strRow) =>
			{
				string[] strParts = strRow.Split(cSep);
				if (strParts.Length != 3)
				{
					return false;
				}

				BarSeriesValue newValue = new BarSeriesValue();
				newValue.Location = ParseDouble(strParts[0]);
				newValue.Value = ParseDouble(strParts[1]);
				newValue.Text = strParts[2];
				newValue.RectangleRD = RectangleRD.Empty;
				newValue.xOnCanvas = -1f;

				values.Add(newValue);

				return true;
			};


			bool bOk = ChartTools.LoadFileData(file, separator, parseRow).Item1;

			// Parsed values replace the series only on overall success. They go through the Values
			// property, which takes the lock and notifies the chart.
			if (bOk)
			{
				this.Values = values.ToArray();
				return true;
			}

			return false;
		}

		/// <summary>
		/// Builds an array one shorter around the removed slot. For example, with 5 values and
		/// index 2, elements 0 and 1 are copied, then elements 3 and 4 land at 2 and 3. An
		/// out-of-range index returns false, but the chart is still notified when asked.
		/// </summary>
		public bool DeleteValue(int valueIndex, bool invalidateChart)
		{
			bool bOk = false;
			lock (m_lockValues)
			{
				if (valueIndex >= 0 && valueIndex < m_aValues.Length)
				{
					int iNewSize = m_aValues.Length - 1;
					BarSeriesValue[] newValues = new BarSeriesValue[iNewSize];

					Array.Copy(m_aValues, newValues, valueIndex);
					Array.Copy(m_aValues, valueIndex + 1, newValues, valueIndex, iNewSize - valueIndex);

					m_aValues = newValues;
					bOk = true;
				}
			}

			if (invalidateChart)
			{
				OnChartPropertyChanged(this, this, 32u, "");
			}
			return bOk;
		}

		[Description("Values count stored in the Values array.")]
		public int ValuesCount
		{
			get
			{
				return m_aValues.Length;
			}
		}

		/// <summary>
		/// Out-of-range indexes return 0 rather than throwing, which cannot be told apart from a
		/// real 0 location.
		/// </summary>
		public double GetXValue(int valueIndex)
		{
			if (valueIndex >= 0 && valueIndex < m_aValues.Length)
			{
				return m_aValues[valueIndex].Location;
			}
			return 0d;
		}

		/// <summary>
		/// Out-of-range indexes return 0, like GetXValue.
		/// </summary>
		public double GetYValue(int valueIndex)
		{
			if (valueIndex >= 0 && valueIndex < m_aValues.Length)
			{
				return m_aValues[valueIndex].Value;
			}
			return 0d;
		}

		/// <summary>
		/// Out-of-range indexes return an empty string.
		/// </summary>
		public string GetText(int valueIndex)
		{
			if (valueIndex >= 0 && valueIndex < m_aValues.Length)
			{
				return m_aValues[valueIndex].Text;
			}
			return "";
		}

		/// <summary>
		/// Sorts values by y value. Asceding or descending
		/// </summary>
		/// <param name="ascending">Ascending</param>
		public void SortData(bool ascending)
		{
			// Values at or above zero come first, then negative values. With ascending, positives
			// go from smallest to largest and negatives from the largest (least negative) downward.
			// For example, 3, -1, 5, -4 becomes 3, 5, -1, -4.
			if (m_aValues is null || m_aValues.Length < 1)
			{
				return;
			}
			int iLen = m_aValues.Length;

			List<BarSeriesValue> pos = new List<BarSeriesValue>(iLen);
			List<BarSeriesValue> neg = new List<BarSeriesValue>(iLen);

			for (int i = 0; i < iLen; i++)
			{
				if (m_aValues[i].Value < 0)
				{
					neg.Add(m_aValues[i]);
				}
				else
				{
					pos.Add(m_aValues[i]);
				}
			}

			if (ascending)
			{
				pos.Sort(CompareValuesYAscending);
				neg.Sort(CompareValuesYDescending);
			}
			else
			{
				pos.Sort(CompareValuesYDescending);
				neg.Sort(CompareValuesYAscending);
			}

			List<BarSeriesValue> sorted = new List<BarSeriesValue>(iLen);
			sorted.AddRange(pos);
			sorted.AddRange(neg);

			this.m_aValues = sorted.ToArray();

		}

		/// <summary>
		/// Deletes all the values that are before the given X value.
		/// </summary>
		/// <param name="xValue">X value.</param>
		public void DeleteValuesBeforeX(double xValue)
		{
			// Drops only the leading run of values whose Location is below xValue, and stops at
			// the first value at or above it. With locations 1, 2, 5, 3 and xValue 4, two values
			// go and 5, 3 stay. No chart notification is sent.
			lock (m_lockValues)
			{
				int size = m_aValues.Length;
				int count = 0;

				for (int i = 0; i < size; i++)
				{
					if (m_aValues[i].Location >= xValue)
					{
						break;
					}
					count++;
				}


				BarSeriesValue[] barValues = new BarSeriesValue[size - count];

				Array.Copy(m_aValues, count, barValues, 0, size - count);

				m_aValues = barValues;
			}
		}

		/// <summary>
		/// Saves the data points to three columns csv file with a separator.
		/// </summary>
		/// <param name="file">File path and name where the data is saved to.</param>
		/// <param name="separator">Separator used to separate columns in the file.</param>
		/// <returns>True if succeeded, false if failed.</returns>
		public override bool SaveToCSV(string file, SeparatorCSV separator)
		{
			bool bOk = false;


			// Any existing file is deleted before writing. If m_aValues is null, an empty file is
			// written and the method still returns true.
			ChartTools.DeleteFileIfExists(file);
			using (StreamWriter sw = File.CreateText(file))
			{
				if (m_aValues != null)
				{
					BarSeriesValue sv;
					ChartTools.ConvertSeparatorEnum(separator, out char cSep, out char cDecSep);

					// The header line is written with the chosen separator; text values are
					// written as they are, with no quoting.
					sw.WriteLine("// x" + cSep + "value" + cSep + "text");

					int iCount = m_aValues.Length;
					string strLine;
					for (int i = 0; i < iCount; i++)
					{
						sv = m_aValues[i];

						strLine = string.Format("{0}{1}{2}{1}{3}"
							, ChartTools.ConvertFileNumber(sv.Location, cDecSep)
							, cSep,
							ChartTools.ConvertFileNumber(sv.Value, cDecSep)
							, sv.Text);

						sw.WriteLine(strLine);
					}
				}
				// Reaching here means writing finished; exceptions from creating or writing the
				// file propagate to the caller.
				bOk = true;
			}
			return bOk;
		}

		public override string ToString()
		{
			return "";
		}

		/// <summary>
		/// Raised only when there are subscribers; the event field is not serialized, so handlers
		/// are lost after deserialization.
		/// </summary>
		internal void DeliverOldDataDroppedEvent(double dExistingPointMinX, double dDroppedBeforeX)
		{
			if (OldDataDropped != null)
			{
				var args = new OldDataDroppedBarSeriesEventArgs();
				args.DroppedBeforeX = dDroppedBeforeX;
				args.ExistingDataPointMinX = dExistingPointMinX;
				args.Series = this;
				OldDataDropped(this, args);
			}
		}

		/// <summary>
		/// Occurs when old data points have been dropped.
		/// </summary>
		[field: NonSerialized]
		[Description("Occurs when old data points have been dropped.")]
		public event OldDataDroppedEventHandler OldDataDropped;

		/// <summary>
		/// Adds a value.
		/// </summary>
		/// <param name="xValue">X value.</param>
		/// <param name="yValue">Y value.</param>
		/// <param name="text">Text.</param>
		/// <param name="invalidateChart">True to invalidate the value of the Chart after the new value has been added. If a large number of new values is being sent, you might want to set this property as false for the duration of sending the values, and true for the last operation only in order to keep your application responsive.</param>
		/// <returns>New values count minus one.</returns>
		public int AddValue(double xValue, double yValue, string text, bool invalidateChart)
		{
			// Copies into an array one longer; only Location, Value and Text are set on the new
			// last element.
			lock (m_lockValues)
			{
				int iNewSize = m_aValues.Length + 1;
				BarSeriesValue[] temp = new BarSeriesValue[iNewSize];
				Array.Copy(m_aValues, temp, m_aValues.Length);

				temp[iNewSize - 1].Location = xValue;
				temp[iNewSize - 1].Value = yValue;
				temp[iNewSize - 1].Text = text;

				m_aValues = temp;
			}

			if (invalidateChart)
			{
				OnChartPropertyChanged(this, this, 32u, "AddValue");
			}
			return m_aValues.Length - 1;
		}

		/// <summary>
		/// Sets the value with given values.
		/// </summary>
		/// <param name="valueIndex">Value index.</param>
		/// <param name="xValue">X value.</param>
		/// <param name="yValue">Y value.</param>
		/// <param name="text">Text</param>
		/// <param name="invalidateChart">True to invalidate the value of the Chart a new value has been added. If a large number of new values is being sent, you might want to set this property as false for the duration of sending the values, and true for the last operation only in order to keep your application responsive.</param>
		/// <returns>True if succeeded.</returns>
		public bool SetValue(int valueIndex, double xValue, double yValue, string text, bool invalidateChart)
		{
			// Besides the three fields, the element's RectangleRD is reset to Empty, as
			// InvalidateData does for every value.
			bool bOk = false;
			lock (m_lockValues)
			{
				if (valueIndex >= 0 && valueIndex < m_aValues.Length)
				{
					m_aValues[valueIndex].Location = xValue;
					m_aValues[valueIndex].Value = yValue;
					m_aValues[valueIndex].Text = text;
					m_aValues[valueIndex].RectangleRD = RectangleRD.Empty;
					bOk = true;
				}
			}

			if (invalidateChart)
			{
				OnChartPropertyChanged(this, this, 32u, "");
			}
			return bOk;
		}

		/// <summary>
		/// Resets every value's RectangleRD to Empty before the base invalidation runs.
		/// </summary>
		public override void InvalidateData()
		{
			for (int i = 0; i < m_aValues.Length; i++)
			{
				m_aValues[i].RectangleRD = RectangleRD.Empty;
			}
			base.InvalidateData();
		}

		/// <summary>
		/// Series title.
		/// </summary>
		[Description("Series title.")]
		public SeriesTitle Title
		{
			get
			{
				return m_title;
			}
			// Goes through Setm_title, so null leaves a default title in place.
			set
			{
				Setm_title(value);
				OnChartPropertyChanged(this, this, 0u, "Title");
			}
		}

		/// <summary>
		/// Fill.
		/// </summary>
		[Description("Fill.")]
		public Fill Fill
		{
			get
			{
				return m_fill;
			}
			// Goes through Setm_fill, so null leaves a default fill in place.
			set
			{
				Setm_fill(value);
				OnChartPropertyChanged(this, this, 96u, "Fill");
			}
		}

		/// <summary>
		/// Bar labels style.
		/// </summary>
		[Description("Bar labels style.")]
		public BarLabelsStyle LabelStyle
		{
			get
			{
				return m_labelStyle;
			}
			// Goes through Setm_labelStyle, so null leaves a default label style in place.
			set
			{
				Setm_labelStyle(value);
				OnChartPropertyChanged(this, this, 0u, "LabelStyle");
			}
		}

		/// <summary>
		/// Border width.
		/// </summary>
		[Description("Border width.")]
		[DefaultValue(typeof(double), "1")]
		public double BorderWidth
		{
			get
			{
				return m_dBorderWidth;
			}
			// Clamped to the range 0 to 10: setting 12 stores 10, and setting -1 stores 0.
			set
			{
				if (value < 0d)
				{
					value = 0d;
				}
				if (10d < value)
				{
					value = 10d;
				}
				m_dBorderWidth = value;
				OnChartPropertyChanged(this, this, 96u, "BorderWidth");
			}
		}

		/// <summary>
		/// Border color.
		/// </summary>
		[Description("Border color.")]
		public System.Drawing.Color BorderColor
		{
			get
			{
				return m_colorBorderUI;
			}
			// Also updates m_barShadowColor through Setm_colorBorderUI.
			set
			{
				Setm_colorBorderUI(value);
				OnChartPropertyChanged(this, this, 96u, "BorderColor");
			}
		}

		/// <summary>
		/// Shadow below the bar.
		/// </summary>
		[Description("Shadow below the bar.")]
		public Shadow Shadow
		{
			get
			{
				return m_shadow;
			}
			// Goes through Setm_shadow, so null leaves a default shadow in place.
			set
			{
				Setm_shadow(value);
				OnChartPropertyChanged(this, this, 0u, "Shadow");
			}
		}

		/// <summary>
		/// Series values.
		/// </summary>
		[Description("Series values.")]
		public BarSeriesValue[] Values
		{
			// Returns the internal array itself, so element edits by the caller change the series
			// without any notification.
			get
			{
				return m_aValues;
			}
			// Stores the array reference as given, and clears the designer-randomizer flag.
			set
			{
				lock (m_lockValues)
				{
					m_aValues = value;
				}
				m_bValuesCreatedByDesignerRandomizer = false;
				OnChartPropertyChanged(this, this, 32u, "Values");
			}
		}

		/// <summary>
		/// Bar thickness in pixels.
		/// </summary>
		[Description("Bar thickness in pixels.")]
		[DefaultValue(40)]
		public int BarThickness
		{
			get
			{
				return m_iBarThickness;
			}
			// Values below 1 are raised to 1.
			set
			{
				if (value < 1)
				{
					value = 1;
				}
				m_iBarThickness = value;
				OnChartPropertyChanged(this, this, 32u, "BarThickness");
			}
		}

		/// <summary>
		/// Base level value.
		/// </summary>
		[Description("Base level value.")]
		[DefaultValue(0)]
		public double BaseLevel
		{
			get
			{
				return m_dBaseLevel;
			}
			set
			{
				m_dBaseLevel = value;
				OnChartPropertyChanged(this, this, 32u, "BaseLevel");
			}
		}

		/// <summary>
		/// Cursor tracking enabled.
		/// </summary>
		[Description("Cursor tracking enabled.")]
		[DefaultValue(true)]
		public bool CursorTrackEnabled
		{
			get
			{
				return m_bEnableCursorTracking;
			}
			set
			{
				m_bEnableCursorTracking = value;
				OnChartPropertyChanged(this, this, 0u, "CursorTrackEnabled");
			}
		}

		internal override string GetSeriesTitleText()
		{
			if (m_title == null)
			{
				return "";
			}
			return m_title.m_strTitleText;
		}

		/// <summary>
		/// The series title color reported here is the fill color, not the title's text color.
		/// </summary>
		internal override ColorRD GetSeriesTitleColor()
		{
			return m_fill.m_colorFill;
		}

		/// <summary>
		/// Finds the bar edge nearest to the click and maps it to a data point. It scans the tools
		/// rectangles, whose stack values sit at the same index in m_listStackValues. On any early
		/// exit it returns a NaN point with NaN pixels.
		/// </summary>
		PointDouble2D IDataCursor<PointDouble2D>.GetNearestDataPoint(PointFloat ptClickScr, DataCursor.DataCursor cursor, out PointFloat ptClosestSrc, out float fDistSqSrc)
		{
			ptClosestSrc = new PointFloat(float.NaN, float.NaN);
			fDistSqSrc = float.MaxValue;

			// A null value array gives a length of zero here and is caught by the check below.
			int iValuesLen = m_aValues?.Length ?? 0;
			int seg = this.m_axisX.GetSegmentIndex(ptClickScr.X);

			PointDouble2D ptClosestValue = new PointDouble2D(double.NaN, double.NaN);
			// Stops early when tracking is off, the series is hidden, there are no values, or the
			// click is outside every X-axis segment.
			if (!m_bEnableCursorTracking || !m_bVisible || m_aValues == null || iValuesLen < 1 || seg < 0)
			{
				return ptClosestValue;
			}
			GraphSegment graphSeg = this.m_axisX.GetGraphSegment((int)ptClickScr.X, 0, seg, true);
			if (graphSeg == null)
			{
				return ptClosestValue;
			}

			RectangleRD rGraph = graphSeg.m_rectInsideSegment;

			//only select the y-cursor from the bar this stack segment relates to
			if (m_bLimitYToStackSegment)
			{
				m_axisY.GetGraphSegmentTopAndHeight(out float top, out float height);
				rGraph.Y = top;
				rGraph.Height = height;
			}

			float fError = float.MaxValue;
			PointFloat ptClosestPixels = new PointFloat(float.NaN, float.NaN);
			double dX, dY;
			this.m_axisX.GetValueAtPixelScr((int)ptClickScr.X, out dX, false);
			this.m_axisY.GetValueAtPointScr(ptClickScr.Y, out dY);

			// In horizontal orientation, bars extend along X, so the X and Y roles in the search
			// below are swapped.
			bool bIsHorizontal = (m_owner as Views.ViewXY.ViewXY).m_barViewOptions.m_orientation == BarsOrientation.Horizontal;

			//check closeness against all the selected rectangles
			double dCloseY = double.NaN;
			float fDistToEdgeSq = float.MaxValue;
			int iCloserIndex = -1;
			for (int i = 0; i < m_tools.m_listBarRectangles.Count; i++)
			{
				RectangleRD r = m_tools.m_listBarRectangles[i];

				if (bIsHorizontal)
				{
					if (r.Top <= ptClickScr.Y && ptClickScr.Y <= r.Bottom)
					{
						//check horizontal width

						bool bUpdate = false;
						// Considers only bars whose vertical span holds the click. It keeps the
						// smallest squared distance to a left or right edge across all such bars.
						float fDistLeft = r.Left - ptClickScr.X;
						fDistLeft *= fDistLeft;
						if (fDistLeft < fDistToEdgeSq)
						{
							fDistToEdgeSq = fDistLeft;
							bUpdate = true;
						}

						float fDistRight = r.Right - ptClickScr.X;
						fDistRight *= fDistRight;
						if (fDistRight < fDistToEdgeSq)
						{
							fDistToEdgeSq = fDistRight;
							bUpdate = true;
						}

						if (bUpdate)
						{
							// The chosen value is whichever of the base level and the bar's stack
							// value lies nearer to the click's X value.
							iCloserIndex = i;

							//get closest value from stack value / base level value
							if (Math.Abs(dX - m_dBaseLevel) < Math.Abs(dX - m_tools.m_listStackValues[i]))
							{
								dCloseY = m_dBaseLevel;
							}
							else
							{
								dCloseY = m_tools.m_listStackValues[i];
							}

							//get the x screen value
							ptClosestPixels.X = m_axisX.GetPixelAtValueScreen(dCloseY, false, null);
						}
					}
				}
				else
				{
					if(r.Left <= ptClickScr.X && ptClickScr.X <= r.Right)
					{
						// Considers only bars whose horizontal span holds the click; their edges
						// are clipped to the segment when stacking limits apply.
						float fTop = r.Top;
						float fBottom = r.Bottom;

						//limit to segment rect if stacked mode on
						if (this.m_bLimitYToStackSegment)
						{
							if (fTop < rGraph.Y)
							{
								fTop = rGraph.Y;
							}
							if (rGraph.Bottom < fBottom)
							{
								fBottom = rGraph.Bottom;
							}
						}

						//legit selection region for the bar
						//compare against the selected y axis segment rectangle

						bool bUpdate = false;
						// Squared distances to both vertical ends are compared. For a bar from 100
						// to 200 and a click at y 130, the distances are 900 and 4900, so 900 is
						// kept if it beats every earlier bar.
						float fDistBase = fTop - ptClickScr.Y;
						fDistBase *= fDistBase;
						if (fDistBase < fDistToEdgeSq)
						{
							fDistToEdgeSq = fDistBase;
							bUpdate = true;
						}

						float fDistTop = fBottom - ptClickScr.Y;
						fDistTop *= fDistTop;
						if (fDistTop < fDistToEdgeSq)
						{
							fDistToEdgeSq = fDistTop;
							bUpdate = true;
						}

						if (bUpdate)
						{
							// The chosen value is whichever of the base level and the stack value
							// lies nearer to dY. With base 0, stack 50 and dY 40, the distances
							// are 40 and 10, so 50 is chosen.
							iCloserIndex = i;

							//get closest value from stack value / base level value
							if (Math.Abs(dY - m_dBaseLevel) < Math.Abs(dY - m_tools.m_listStackValues[i]))
							{
								dCloseY = m_dBaseLevel;
							}
							else
							{
								dCloseY = m_tools.m_listStackValues[i];
							}

							//get the y screen value
							ptClosestPixels.Y = m_axisY.GetPixelAtValuePrintMethod(dCloseY);

						}
					}
				}
			}

			//closest pixel point found
			if (0 <= iCloserIndex && fDistToEdgeSq < fError)
			{
				// The vertical result pairs the click X with the chosen Y value. The horizontal
				// result pairs the chosen X value with the Y value read at the click row.
				fError = fDistToEdgeSq;

				if (bIsHorizontal)
				{
					ptClosestValue.X = dCloseY;
					ptClosestPixels.Y = ptClickScr.Y;
					this.m_axisY.GetValueAtPointScr(ptClosestPixels.Y, out double yy);
					ptClosestValue.Y = yy;
				}
				else
				{
					ptClosestPixels.X = ptClickScr.X;
					ptClosestValue.X = dX;
					ptClosestValue.Y = dCloseY;
				}
			}

			ptClosestSrc = ptClosestPixels;

			return ptClosestValue;
		}
	}
}

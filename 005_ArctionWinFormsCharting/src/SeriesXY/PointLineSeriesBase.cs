using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.WinForms.Charting;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.EventMarkers;
using Arction.WinForms.Charting.Titles;
using Arction.WinForms.Charting.Views.ViewXY;

namespace Arction.WinForms.Charting.SeriesXY
{
	/// <summary>
	/// Base class for point line series.
	/// </summary>
	[Serializable]
	[Description("Base class for point line series.")]
	public partial class PointLineSeriesBase : SeriesBaseXY, IDataReader, Arction.WinForms.Charting.DataCursor.IDataCursor<PointDouble2D>
	{
		#region Delegates

		/// <summary>
		/// The delegate to use for handlers that receive the CustomLinePointColoringAndShaping event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the CustomLinePointColoringAndShaping event.")]
		public delegate void CustomLinePointColoringAndShapingEventHandler(object sender, CustomLinePointColoringAndShapingEventArgs e);

		#endregion

		#region Static

		private static int m_DebugTotalCount = 0;

		#endregion

		#region Private

		private readonly int m_DebugID;

		#endregion

		#region Public/Internal fields

		/// <summary>
		/// Line style for series.
		/// </summary>
		internal LineStyle m_lineStyle = null;
		/// <summary>
		/// Are data points visible or not.
		/// </summary>
		internal bool m_bPointsVisible = false;
		/// <summary>
		/// Point style for series.
		/// </summary>
		internal PointShapeStyle m_pointStyle;
		/// <summary>
		/// Point rendering optimization.
		/// </summary>
		internal PointsRenderOptimization m_pointsOptimization = PointsRenderOptimization.None;

		/// <summary>
		/// Is line visible or not.
		/// </summary>
		internal bool m_bLineVisible = true;
		/// <summary>
		/// Series title.
		/// </summary>
		internal SeriesTitle m_title = null;

		/// <summary>
		/// ValueRangePalette for Y value range.
		/// </summary>
		internal ValueRangePalette m_palette = null;
		/// <summary>
		///  Use palette for line coloring.
		/// </summary>
		internal bool m_bUsePalette;

		/// <summary>
		/// Statistics of series.
		/// </summary>
		internal LineSeriesStat m_stat;

		/// <summary>
		/// Data breaking options.
		/// </summary>
		internal DataBreakingOptions m_dataBreaking = null;

		/// <summary>
		/// Series event markers.
		/// </summary>
		internal List<SeriesEventMarker> m_listSeriesEventMarkers = new List<SeriesEventMarker>();

		#endregion

		#region Private/Internal Fields

		[NonSerialized]
		internal eexfi qqfyf;

		[NonSerialized]
		internal Arction.RenderingDefinitions.PointFloat qqgbh;

		[NonSerialized]
		internal int qqgbi;
		/// <summary>
		/// Point count.
		/// </summary>
		[NonSerialized]
		internal int qqfqo = 0;

		[NonSerialized]
		internal int qqgbk;
		[NonSerialized]
		internal int qqgbl;
		[NonSerialized]
		internal int qqgbm;

		[NonSerialized]
		internal int qqgbn;

		[NonSerialized]
		internal double qqgbo;

		/// <summary>
		/// Event marker count at the last owner update.
		/// </summary>
		[NonSerialized]
		internal int qqgbt = 0;

		[NonSerialized]
		internal bool qqfwi = false;
		[NonSerialized]
		internal bool qqgby = false;

		internal bool m_bScrollModeShiftPixelRounding;

		[NonSerialized]
		internal Arction.RenderingEngine.DrawData qqfwe;
		[NonSerialized]
		internal Arction.RenderingEngine.DrawData qqgcb;
		[NonSerialized]
		internal Arction.RenderingEngine.DrawData qqgcc;
		[NonSerialized]
		internal Arction.RenderingEngine.DrawData qqgcf;

		[NonSerialized]
		internal float qqgcg;
		[NonSerialized]
		internal double qqgch;
		[NonSerialized]
		internal float qqfwj;
		[NonSerialized]
		internal float qqgci;
		[NonSerialized]
		internal bool qqfwh = false;
		[NonSerialized]
		internal float qqgcj;
		[NonSerialized]
		internal Arction.RenderingDefinitions.PointFloat qqgcl;

		[NonSerialized]
		internal object qqgcm = null;

		[NonSerialized]
		internal int qqfzy;
		[NonSerialized]
		internal int qqgcn;
		[NonSerialized]
		internal int qqgco;
		[NonSerialized]
		internal double qqgcp;

		/// <summary>
		/// Points created by the designer randomizer.
		/// </summary>
		internal bool m_bPointsCreatedByDesignerRandomizer;

		/// <summary>
		/// Hit map of the point markers drawn with the LotsOfPixels optimization.
		/// </summary>
		[NonSerialized]
		internal bool[] qqgcq;
		/// <summary>
		/// Row width of the point marker hit map.
		/// </summary>
		[NonSerialized]
		internal int qqgcr;

		/// <summary>
		/// Y value of the latest found nearest point.
		/// </summary>
		[NonSerialized]
		internal double qqgcs;

		[NonSerialized]
		internal int[] qqgct;
		[NonSerialized]
		internal int[] qqgcu;

		[NonSerialized]
		internal bool qqgcv;

		[NonSerialized]
		internal int qqgbg = -1;
		[NonSerialized]
		internal int qqgbj = -1;
		[NonSerialized]
		internal int qqfwb = -1;
		[NonSerialized]
		internal double qqgbp = double.PositiveInfinity;
		[NonSerialized]
		internal double qqgbq = double.PositiveInfinity;
		[NonSerialized]
		internal int qqgbr = -1;
		[NonSerialized]
		internal bool qqgbs = true;
		[NonSerialized]
		internal float qqgbu = float.MaxValue;
		[NonSerialized]
		internal float qqgbv = float.MinValue;
		[NonSerialized]
		internal float qqgbw = float.MaxValue;
		[NonSerialized]
		internal float qqgbx = float.MinValue;

		/// <summary>
		/// Line pieces of the primary scale break collection.
		/// </summary>
		[NonSerialized]
		internal List<eexfj<eexfi>> qqfxg = new List<eexfj<eexfi>>();
		/// <summary>
		/// Line pieces of the secondary scale break collection.
		/// </summary>
		[NonSerialized]
		internal List<eexfj<eexfi>> qqfxh = new List<eexfj<eexfi>>();
		[NonSerialized]
		internal List<eexge> qqgbz = new List<eexge>();
		[NonSerialized]
		internal List<Arction.RenderingEngine.DrawData> qqgca = new List<Arction.RenderingEngine.DrawData>();
		[NonSerialized]
		internal List<eexge> qqgcd = new List<eexge>();
		[NonSerialized]
		internal List<Arction.RenderingEngine.DrawData> qqgce = new List<Arction.RenderingEngine.DrawData>();
		[NonSerialized]
		internal int qqgck = -1;
		[NonSerialized]
		protected object m_lockCursorResolverData = new object();
		internal bool[] m_aHasPointsChangedSinceLastDrawdataUpdate = new bool[2];
		[NonSerialized]
		internal int qqfwk = -1;

		#endregion

		#region Public/Internal methods

		// Constructor

		/// <summary>
		/// Constructor for point line series.
		/// </summary>
		/// <param name="owner">Owner ViewXY.</param>
		public PointLineSeriesBase(ViewXY owner) : base(owner)
		{
			// Each instance takes the next value of a static counter; the increment is not atomic
			// across threads.
			this.m_DebugID = m_DebugTotalCount++;
		}

		/// <summary>
		/// Constructor for point line series.
		/// </summary>
		public PointLineSeriesBase() : base()
		{
			this.m_DebugID = m_DebugTotalCount++;
		}

		#region Construct/Create new default objects

		// Construct/Create new default objects

		/// <summary>
		/// Construct.
		/// </summary>
		protected override void Construct()
		{
			base.Construct();

			qqfqo = 0;

			// Set line style.
			CreateLineStyle();

			// Point style.
			CreatePointStyle();

			// Title.
			CreateTitle();

			// Palette.
			CreatePalette();

			// Data breaking.
			CreateDataBreaking();

			// Series statistics values.
			this.m_stat = new LineSeriesStat();
			// Inverted extremes, so the first X value sets both limits.
			this.m_stat.XMin = double.MaxValue;
			this.m_stat.XMax = double.MinValue;
			this.qqfyf = new eexfi();
		}

		/// <summary>
		/// Create line style.
		/// </summary>
		protected virtual void CreateLineStyle()
		{
			if (this.m_lineStyle != null)
				this.m_lineStyle.Dispose();
			this.m_lineStyle = new LineStyle(this);
			this.m_lineStyle.m_dWidth = 2.0;
			this.m_lineStyle.m_enumAntiAliasing = LineAntialias.Normal;
		}

		/// <summary>
		/// Create point style.
		/// </summary>
		private void CreatePointStyle()
		{
			if (this.m_pointStyle != null)
				this.m_pointStyle.Dispose();
			this.m_pointStyle = new PointShapeStyle(this);
			ChartTools.wxpne(ref m_pointStyle.qqfdz, Arction.RenderingDefinitions.ColorRD.Red, ref m_pointStyle.m_color1UI);
			ChartTools.wxpne(ref m_pointStyle.qqfea, Arction.RenderingDefinitions.ColorRD.Black, ref m_pointStyle.m_color2UI);
			this.m_pointStyle.m_enumLinearGradientDirection = Direction.None;
			this.m_pointStyle.m_enumShape = Shape.Circle;
			this.m_pointStyle.m_dHeight = 10;
			this.m_pointStyle.m_dWidth = 10;
		}

		/// <summary>
		/// Create title.
		/// </summary>
		protected virtual void CreateTitle()
		{
			if (this.m_title != null)
				this.m_title.Dispose();
			this.m_title = new SeriesTitle(this);
		}

		private void CreatePalette()
		{
			if (this.m_palette != null)
				this.m_palette.Dispose();
			this.m_palette = new ValueRangePalette(this);
			this.m_palette.m_dMinValue = 0;
			int alpha = 255;
			this.m_palette.xbpdu();
			this.m_palette.m_listSteps.Add(new PaletteStep(this.m_palette, ExtensionsClass.xcxbi(Arction.RenderingDefinitions.ColorRD.FromArgb(alpha, Arction.RenderingDefinitions.ColorRD.Blue)), 0));
			this.m_palette.m_listSteps.Add(new PaletteStep(this.m_palette, ExtensionsClass.xcxbi(Arction.RenderingDefinitions.ColorRD.FromArgb(alpha, Arction.RenderingDefinitions.ColorRD.Teal)), 10));
			this.m_palette.m_listSteps.Add(new PaletteStep(this.m_palette, ExtensionsClass.xcxbi(Arction.RenderingDefinitions.ColorRD.FromArgb(alpha, Arction.RenderingDefinitions.ColorRD.Green)), 20));
			this.m_palette.m_listSteps.Add(new PaletteStep(this.m_palette, ExtensionsClass.xcxbi(Arction.RenderingDefinitions.ColorRD.FromArgb(alpha, Arction.RenderingDefinitions.ColorRD.Gold)), 30));
			this.m_palette.m_listSteps.Add(new PaletteStep(this.m_palette, ExtensionsClass.xcxbi(Arction.RenderingDefinitions.ColorRD.FromArgb(alpha, Arction.RenderingDefinitions.ColorRD.Red)), 50));
			this.m_palette.m_listSteps.Add(new PaletteStep(this.m_palette, ExtensionsClass.xcxbi(Arction.RenderingDefinitions.ColorRD.FromArgb(alpha, Arction.RenderingDefinitions.ColorRD.White)), 100));
			this.m_palette.m_type = PaletteType.Gradient;
		}

		private void CreateDataBreaking()
		{
			if (this.m_dataBreaking != null)
				this.m_dataBreaking.Dispose();
			this.m_dataBreaking = new DataBreakingOptions(this);
		}

		#endregion Construct/Create new default objects

		#region Disposer

		// Disposer

		/// <summary>
		/// Dispose managed resources.
		/// </summary>
		/// <param name="disposing">True if called from Dispose(), False if called from finalizer.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Line style.
				if (this.m_lineStyle != null)
					this.m_lineStyle.Dispose();
				// The vertex buffer is released only while the owner and its renderer are still
				// available; the reference is cleared either way below.
				if (this.qqgcm != null && ExtensionsClass.xcxeb(this.qqfed, false) && this.qqfed.m_rd != null)
					this.qqfed.m_rd.DisposeVertexBuffer(ref this.qqgcm);
				// Point style.
				if (this.m_pointStyle != null)
					this.m_pointStyle.Dispose();

				// Free point picker.
				ExtensionsClass.xcxem(this.qqfed, ref qqgck);
				// Title.
				if (this.m_title != null)
					this.m_title.Dispose();
				if (this.m_palette != null)
					this.m_palette.Dispose();
				if (this.m_listSeriesEventMarkers != null)
					ExtensionsClass.xcxdm<SeriesEventMarker>(this.m_listSeriesEventMarkers);
				if (this.m_dataBreaking != null)
					this.m_dataBreaking.Dispose();

				// Free draw data.
				this.FreeDrawData(false);
				this.uxrwt();
			}
			// References are cleared on both paths, including the finalizer, so later use finds
			// null instead of disposed objects.
			this.m_lineStyle = null;
			this.qqgcm = null;
			this.m_pointStyle = null;
			this.qqgck = -1;
			this.m_title = null;
			this.m_palette = null;
			this.m_dataBreaking = null;
			base.Dispose(disposing);
		}
		#endregion Disposer

		#region Private/Internal methods

		internal virtual bool hlsza()
		{
			return this.qqfqo > 0;
		}

		internal override bool uxrwr(out string xqssj)
		{
			if (this.m_title == null)
			{
				xqssj = "";
				return false;
			}
			xqssj = this.m_title.m_strTitleText;
			return this.m_bShowInLegendBox;
		}

		internal override Arction.RenderingDefinitions.ColorRD uxrws()
		{
			return this.m_title.qqfef;
		}

		/// <summary>
		/// Get pointer to title.
		/// </summary>
		internal override SeriesTitle timqk()
		{
			return this.m_title;
		}

		internal override int qqhgk()
		{
			return qqfqo;
		}

		/// <summary>
		/// Internal function. Used by property to set new m_lineStyle.
		/// </summary>
		/// <param name="newLineStyle">New line style.</param>
		private void SetNewLineStyle(LineStyle newLineStyle)
		{
			// The old style is not disposed when the same instance is assigned again. Assigning
			// null recreates the default.
			if (this.m_lineStyle != null && this.m_lineStyle != newLineStyle)
				this.m_lineStyle.Dispose();
			this.m_lineStyle = newLineStyle;
			if (this.m_lineStyle != null)
				this.m_lineStyle.ylogk(this);
			else
				CreateLineStyle();
		}

		/// <summary>
		/// Internal function. Used by property to set new m_pointStyle.
		/// </summary>
		/// <param name="newPointStyle">New point style.</param>
		private void SetNewPointStyle(PointShapeStyle newPointStyle)
		{
			if (this.m_pointStyle != null && this.m_pointStyle != newPointStyle)
				this.m_pointStyle.Dispose();
			this.m_pointStyle = newPointStyle;
			if (this.m_pointStyle != null)
				this.m_pointStyle.ylogk(this);
			else
				CreatePointStyle();
		}

		/// <summary>
		/// Internal function. Used by property to set new m_title.
		/// </summary>
		/// <param name="newTitle">New title.</param>
		private void SetNewTitle(SeriesTitle newTitle)
		{
			if (this.m_title != null && this.m_title != newTitle)
				this.m_title.Dispose();
			this.m_title = newTitle;
			if (this.m_title != null)
				this.m_title.ylogk(this);
			else
				CreateTitle();
		}

		/// <summary>
		/// Internal function. Used by property to set new m_palette.
		/// </summary>
		/// <param name="newPalette">New value range palette.</param>
		private void SetNewPalette(ValueRangePalette newPalette)
		{
			// The old palette is disposed only when the new steps differ and the old palette has
			// steps, so steps that are shared are not freed.
			if (this.m_palette != null && CompareSteps(newPalette) && m_palette.m_listSteps.Count > 0)
				this.m_palette.Dispose();
			this.m_palette = newPalette;
			if (this.m_palette != null)
			{
				this.m_palette.ylogk(this);
			}
			else
			{
				CreatePalette();
			}
			// Runs after the owner is set, and also for a freshly created palette.
			m_palette.xbpdv();
		}

		/// <summary>
		/// Check if list is new.
		/// </summary>
		/// <param name="cmp">Compare palette.</param>
		/// <returns>True if not same, false if same.</returns>
		private bool CompareSteps(ValueRangePalette cmp)
		{
			// Returns true, meaning the steps differ, whenever cmp or either list is null; steps
			// are compared by reference.
			if (cmp != null && cmp.m_listSteps != null && m_palette.m_listSteps != null)
			{
				if (this.m_palette.m_listSteps.Count == cmp.m_listSteps.Count)
				{
					for (int i = 0; i < this.m_palette.m_listSteps.Count; i++)
					{
						if (this.m_palette.m_listSteps[i] != cmp.m_listSteps[i])
							return true;
					}
					return false;
				}
				else
					return true;
			}
			else
				return  true;
		}

		/// <summary>
		/// Internal function. Used by property to set new data breaking options.
		/// </summary>
		/// <param name="newDataBreaking">New data breaking options.</param>
		private void SetNewDataBreaking(DataBreakingOptions newDataBreaking)
		{
			if (this.m_dataBreaking != null && this.m_dataBreaking != newDataBreaking)
				this.m_dataBreaking.Dispose();
			this.m_dataBreaking = newDataBreaking;
			if (this.m_dataBreaking != null)
				this.m_dataBreaking.ylogk(this);
			else
				this.CreateDataBreaking();
		}

		/// <summary>
		/// Free DrawData.
		/// </summary>
		/// <param name="bFreePropertyLists">If true, then free also FontPropertyLists.</param>
		internal override void FreeDrawData(bool bFreePropertyLists = false)
		{
			base.FreeDrawData(bFreePropertyLists);

			// Text.
			if (this.m_title != null)
				this.m_title.FreeDrawData();

			// Lines.
			ExtensionsClass.xcxdm<eexge>(this.qqgbz);
			ExtensionsClass.xcxdm<Arction.RenderingEngine.DrawData>(this.qqgca);

			// Data points.
			ExtensionsClass.xcxdm<eexge>(this.qqgcd);
			ExtensionsClass.xcxdm<Arction.RenderingEngine.DrawData>(this.qqgce);

			// Clear point coordinates DrawData (and vertexbuffers and indexbuffers).
			Arction.RenderingEngine.DrawData.DisposeAndNull(ref qqgcb);
			Arction.RenderingEngine.DrawData.DisposeAndNull(ref qqgcc);

			if (this.m_pointStyle != null)
				this.m_pointStyle.xjsvt();

			// Internal.
			this.qqgch = double.MinValue;
			this.qqfwj = 0;
			this.qqgci = 0;
			this.m_aHasPointsChangedSinceLastDrawdataUpdate[0] = true;
			this.m_aHasPointsChangedSinceLastDrawdataUpdate[1] = true;

			this.qqgcn = 0;
			this.qqgco = 0;
			this.qqgbo = double.MinValue;

			this.qqgbm = 0;
			this.qqgbn = 0;

			this.qqfwb = -1;
			this.qqgbr = -1;

			this.qqgcj = 0;
			this.qqfwi = false;

			if (this.qqgcm != null)
			{
				if (ExtensionsClass.xcxeb(this.qqfed, false) && this.qqfed.m_rd != null)
					this.qqfed.m_rd.DisposeVertexBuffer(ref this.qqgcm);
				this.qqgcm = null;
			}

			// Cursor values.
			if (this.qqfxg != null)
				this.qqfxg.Clear();
			if (this.qqfxh != null)
				this.qqfxh.Clear();

			// Free point highlighting.
			if (0 <= qqgck)
				ExtensionsClass.xcxem(this.qqfed, ref qqgck);

			// Statistical data.
			this.qqgcj = 0;
			// The visible ranges are inverted extremes so that the first visible point sets both
			// min and max.
			this.m_stat.PointCount = this.qqfqo;
			this.m_stat.VisiblePointCount = 0;
			this.m_stat.VisibleXMax = double.MinValue;
			this.m_stat.VisibleXMin = double.MaxValue;
			this.m_stat.VisibleYMax = double.MinValue;
			this.m_stat.VisibleYMin = double.MaxValue;
			this.m_stat.StatDataValid = false;
			if (this.m_listSeriesEventMarkers != null)
			{
				foreach (SeriesEventMarker marker in m_listSeriesEventMarkers)
				{
					marker.FreeDrawData(bFreePropertyLists);
				}
			}
			this.qqgbg = -1;
		}

		internal virtual List<Arction.RenderingDefinitions.PointFloat[]> ycggl(double xRangeMin, double xRangeMax, int excessiveLeftN, int excessiveRightN, int pointCount,
			int N, double viewWidth, int scrollMargin, double scrollMarginAbs, bool bAllowOptimization, out List<int[]> dataPointIndices, bool forceReallocation = true)
		{
			int[] indices;
			return this.ycggl(xRangeMin, xRangeMax, excessiveLeftN, excessiveRightN, pointCount, N, viewWidth, scrollMargin, scrollMarginAbs,
				out indices, bAllowOptimization, out dataPointIndices, forceReallocation);
		}

		/// <summary>
		/// Base returns no points and an empty index array; derived series supply the data.
		/// </summary>
		internal virtual List<Arction.RenderingDefinitions.PointFloat[]> ycggl(double xRangeMin, double xRangeMax, int excessiveLeftN, int excessiveRightN, int pointCount,
			int N, double viewWidth, int scrollMargin, double scrollMarginAbs,
			out int[] dataPointIndices, bool bAllowOptimization, out List<int[]> xARegions, bool forceReallocation = true)
		{
			dataPointIndices = new int[0];
			xARegions = null;
			return null;
		}

		internal virtual Arction.RenderingDefinitions.PointFloat[] ycggm(double xRangeMin, double xRangeMax, int excessiveLeftN, int excessiveRightN, int pointCount,
			int N, double viewWidth, int scrollMargin, double scrollMarginAbs, out int[] dataPointIndices)
		{
			dataPointIndices = new int[0];
			return null;
		}

		internal virtual Arction.RenderingDefinitions.PointFloat[] ycggm(double xRangeMin, double xRangeMax, int excessiveLeftN, int excessiveRightN, int pointCount,
			int N, double viewWidth, int scrollMargin, double scrollMarginAbs)
		{
			int[] indices = new int[0];
			return ycggm(xRangeMin, xRangeMax, excessiveLeftN, excessiveRightN, pointCount, N, viewWidth, scrollMargin, scrollMarginAbs, out indices);
		}

		/// <summary>
		/// Return total minimum and maximum values in series in range limits.
		/// </summary>
		/// <param name="yMin">Out parameter will contain minimum Y value.</param>
		/// <param name="yMax">Out parameter will contain maximum Y value.</param>
		/// <param name="xRangeMin">Minimum X range.</param>
		/// <param name="xRangeMax">Maximum X range.</param>
		/// <param name="ignoreZeros">Ignore zero values.</param>
		/// <returns>True if min and max values were found successfully, else false.</returns>
		public virtual bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax, bool ignoreZeros)
		{
			yMin = 0;
			yMax = 0;
			return false;
		}

		/// <summary>
		/// Get minimum and maximum value from given X range.
		/// </summary>
		/// <param name="yMin">Out parameter for minimum Y value.</param>
		/// <param name="yMax">Out parameter for maximum Y value.</param>
		/// <param name="xRangeMin">X min range.</param>
		/// <param name="xRangeMax">X max range.</param>
		/// <param name="dIgnoreValue">Ignore this value.</param>
		/// <returns>True if minimum and maximum values found succesfully, else false.</returns>
		public virtual bool GetMinMaxFromXRangeIgnoreValue(out double yMin, out double yMax, double xRangeMin, double xRangeMax, double dIgnoreValue)
		{
			yMin = 0;
			yMax = 0;
			return false;
		}

		/// <summary>
		/// Overrides the member function in base class.
		/// </summary>
		internal override void uxrwt()
		{
			base.uxrwt();

			Arction.RenderingEngine.DrawData.DisposeAndNull(ref qqfwe);

			// Point picker.
			Arction.RenderingEngine.DrawData.DisposeAndNull(ref qqgcf);
		}

		/// <summary>
		/// Clear all points and used resources.
		/// </summary>
		public override void Clear()
		{
			FreeDrawData();
		}
		#endregion
		#endregion

		#region Mouse over

		/// <summary>
		/// Find the point closest to the given axis values.
		/// </summary>
		/// <param name="xNode">X value to compare with.</param>
		/// <param name="yNode">Y value to compare with.</param>
		/// <param name="xPoint">X value of the closest point.</param>
		/// <param name="yPoint">Y value of the closest point.</param>
		/// <param name="iIndex">Found closest point index. -1 if not found.</param>
		/// <param name="pointType">Which of the point arrays is used.</param>
		/// <param name="points">Points.</param>
		/// <param name="errorPoints">Error points.</param>
		/// <returns>True if a point was found.</returns>
		internal bool hlsxt(double xNode, double yNode, out double xPoint, out double yPoint, out int iIndex,
			PointsType pointType, SeriesPoint[] points, SeriesErrorPoint[] errorPoints)
		{
			// Initialize returned values.
			iIndex = -1;
			xPoint = 0;
			yPoint = 0;

			int count = qqfqo;

			if (this.qqffl == null || this.qqffm == null
				|| this.qqfed == null || this.qqfed.m_viewXY == null)
				return false;

			// Linear scales allow a constant pixels-per-value factor, which avoids converting each
			// point. Any other scale converts each point through the axes.
			if (qqffl.m_scaleType == ScaleType.Linear && qqffm.m_scaleType == ScaleType.Linear)
			{
				double minDistance = double.MaxValue;

				// Squared distance in pixels, so that X and Y units are weighted alike. A zero
				// axis span divides by zero.
				double xPixelsPerAxisValue = (qqfed.dsuza - qqfed.m_viewXY.m_margins.Left - qqfed.m_viewXY.m_margins.Right)
					/ (qqffl.m_dMaximum - qqffl.m_dMinimum);

				float segmentTop, segmentHeight;
				this.qqffm.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
				double yPixelsPerAxisValue = segmentHeight / (qqffm.m_dMaximum - qqffm.m_dMinimum);

				// A zero count leaves iIndex at -1 and the method returns false. The arrays must
				// hold at least count items of the chosen type.
				for (int i = 0; i < count; i++)
				{
					double xValue = pointType == PointsType.Points ? points[i].X : errorPoints[i].X;
					double yValue = pointType == PointsType.Points ? points[i].Y : errorPoints[i].Y;

					// Squared distance in pixels.
					double xDistance = (xValue - xNode) * xPixelsPerAxisValue;
					double yDistance = (yValue - yNode) * yPixelsPerAxisValue;
					double distance = xDistance * xDistance + yDistance * yDistance;

					if (distance < minDistance)
					{
						minDistance = distance;
						iIndex = i;
					}
				}
			}
			else
			{
				float xNodePixel = this.qqffl.ValueToCoord(xNode, true);
				float yNodePixel = this.qqffm.egjfl(yNode);
				float minDistanceSq = float.MaxValue;

				for (int i = 0; i < count; i++)
				{
					float xPtPixel;
					float yPtPixel;
					if (pointType == PointsType.Points)
					{
						xPtPixel = qqffl.ValueToCoord(points[i].X, true);
						yPtPixel = qqffm.egjfl(points[i].Y);
					}
					else
					{
						xPtPixel = qqffl.ValueToCoord(errorPoints[i].X, true);
						yPtPixel = qqffm.egjfl(errorPoints[i].Y);
					}

					// Calculate squared distance from point to current A(x, y) point.
					float xDistance = xPtPixel - xNodePixel;
					float yDistance = yPtPixel - yNodePixel;
					float distance = xDistance * xDistance + yDistance * yDistance;

					if (distance < minDistanceSq)
					{
						minDistanceSq = distance;
						iIndex = i;
					}
				}
			}

			if (0 <= iIndex)
			{
				if (pointType == PointsType.Points)
				{
					xPoint = points[iIndex].X;
					yPoint = points[iIndex].Y;
				}
				else
				{
					xPoint = errorPoints[iIndex].X;
					yPoint = errorPoints[iIndex].Y;
				}

				return true;
			}

			return false;
		}

		/// <summary>
		/// Check whether the given coordinate is over the series.
		/// </summary>
		/// <param name="x">X coordinate for checking.</param>
		/// <param name="y">Y coordinate for checking.</param>
		/// <param name="useDIP">If true then we translate given mouse coordinates to DIP coordinates.</param>
		/// <returns>True if mouse is over this series. Else false.</returns>
		public override bool IsPositionOver(int x, int y, bool useDIP = false)
		{
			if (qqfed == null || qqfed.m_rd == null) return false;
			if (useDIP)
			{
				UserInteractiveObject.ggtcf(ref x, ref y);
			}

			// Positions outside the graph area are rejected before any draw data is tested.
			if (!qqhfp(x, y, qqffl)) return false;

			if (this.m_bLineVisible)
			{
				for (int i = 0; i < qqgbz.Count; i++)
				{
					if (this.qqgbz[i].iuqiu(x, y, qqfed.m_rd))
						return true;
				}


				for (int i = 0; i < qqgca.Count; i++)
				{
					Arction.RenderingEngine.DrawData data = qqgca[i];
					if (qqfed.m_rd.IsMouseOverDrawData(data, x, y))
						return true;
				}
			}

			if (this.m_bPointsVisible)
			{
				if (m_pointsOptimization == PointsRenderOptimization.LotsOfPixels)
				{
					if (qqgcq != null && qqgcq.Length != 0)
					{
						// The hit map is indexed from its top-left origin. Example: with origin
						// (10,20), row width 100 and cursor (15,22), the index is 2*100+5 = 205.
						y -= (int)qqgcl.Y;
						x -= (int)qqgcl.X;
						int index = y * qqgcr + x;
						// Negative offsets, an X beyond the row width and indices past the map
						// end count as a miss.
						if (y < 0 || x < 0 || x >= qqgcr || index >= qqgcq.Length)
							return false;
						else
							return qqgcq[index];
					}
				}
				else
				{
					for (int i = 0; i < this.qqgcd.Count; i++)
					{
						if (this.qqgcd[i].iuqiu(x, y, qqfed.m_rd))
							return true;
					}

					for (int i = 0; i < qqgce.Count; i++)
					{
						Arction.RenderingEngine.DrawData data = qqgce[i];
						if (qqfed.m_rd.IsMouseOverDrawData(data, x, y))
							return true;
					}
				}
			}

			return false;
		}
		#endregion

		#region Virtual Methods

		/// <summary>
		/// Get X minimum and maximum.
		/// </summary>
		/// <param name="xMin">Minimum X value.</param>
		/// <param name="xMax">Maximum X value.</param>
		/// <returns>True if the values were found.</returns>
		public virtual bool GetXMinMax(out double xMin, out double xMax)
		{
			xMin = 0;
			xMax = 0;
			return false;
		}
		#endregion Virtual Methods

		#region Interaction

		#region Cursor settings
		/// <summary>
		/// Set mouse cursor depending on the interaction state.
		/// </summary>
		public override void SetProperCursor()
		{
			if (qqfer == UserInteractiveObject.InteractionState.Selecting)
			{
				if (this.m_bDisableDragging)
				{
					SetChartCursor(MouseCursors.Default);
				}
				else
				{
					SetChartCursor(MouseCursors.Hand);
				}
			}
			else if (qqfer == UserInteractiveObject.InteractionState.Drag)
			{
				// is dragging
				if (System.Windows.Forms.Cursor.Current != MouseCursors.DragDrop)
					SetChartCursor(MouseCursors.No);
			}
			else
				SetChartCursor(MouseCursors.Default);
		}
		#endregion	

		#endregion Interaction

		#region Deserialization
		/// <summary>
		/// Initialization after deserialization.
		/// </summary>
		/// <param name="context">Streaming context.</param>
		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			// Transient state is not serialized, so the count and caches are rebuilt after load.
			qqfqo = 0;

			m_pointStyle.xjsvo();

			// Remove optimized data.
			this.qqfyf = new eexfi();

			this.PointLineSeriesBase_OnDeserialized();
		}

		private void PointLineSeriesBase_OnDeserialized()
		{
			qqgbg = -1;
			qqgbj = -1;
			qqfwb = -1;

			this.qqgbp = double.PositiveInfinity;
			this.qqgbq = double.PositiveInfinity;
			this.qqgbr = -1;

			this.qqgbs = true;

			this.qqgbu = float.MaxValue;
			this.qqgbv = float.MinValue;
			this.qqgbw = float.MaxValue;
			this.qqgbx = float.MinValue;
			// Cursor tracking is enabled again after every deserialization.
			this.m_bEnableCursorTracking = true;

			this.qqfxg = new List<eexfj<eexfi>>();
			this.qqfxh = new List<eexfj<eexfi>>();
			this.qqgbz = new List<eexge>();
			this.qqgca = new List<Arction.RenderingEngine.DrawData>();
			this.qqgcd = new List<eexge>();
			this.qqgce = new List<Arction.RenderingEngine.DrawData>();
			this.qqgck = -1;
			this.qqgcl = new Arction.RenderingDefinitions.PointFloat();
			this.m_lockCursorResolverData = new object();

			this.qqfwk = -1;
		}

		#endregion

		#region OnItemListChanged

		/// <summary>
		/// Item list changed.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Event data.</param>
		protected virtual void ItemListChanged(object sender, ListChangedEventArgs e)
		{
			this.xvryd(this, sender, 0, "");
		}

		/// <summary>
		/// Call when event when data has changed.
		/// </summary>
		/// <param name="xqssj">Node where event was sent.</param>
		/// <param name="xqssk">Changed object.</param>
		/// <param name="xqssl">Code to describe event.</param>
		/// <param name="xqssm">String attached to event.</param>
		internal override void xvryd(object xqssj, object xqssk, uint xqssl, string xqssm)
		{
			// Free Draw data when data breaking properties have changed.
			if (xqssk == this.m_dataBreaking)
				FreeDrawData();
			base.xvryd(xqssj, xqssk, xqssl, xqssm);
		}
		#endregion OnItemListChanged

		#region Owner

		/// <summary>
		/// Set chart object owner, but only if not set yet.
		/// </summary>
		/// <param name="ownerObject">Chart, which will become the owner of current object, if not already.</param>
		/// <returns>True when owner was changed, otherwise false.</returns>
		internal override bool ylogk(IChartNodeInt ownerObject)
		{
			bool bChanged = base.ylogk(ownerObject);

			// Line style
			if (this.m_lineStyle == null)
				CreateLineStyle();
			else
				bChanged |= this.m_lineStyle.ylogk(this);

			// Data markers style
			if (this.m_pointStyle == null)
				CreatePointStyle();
			else
				bChanged |= this.m_pointStyle.ylogk(this);

			// Title
			if (this.m_title == null)
				CreateTitle();
			else
				bChanged |= this.m_title.ylogk(this);

			// Palette
			if (this.m_palette == null)
				CreatePalette();
			else
				bChanged |= this.m_palette.ylogk(this);

			// Data breaking
			if (this.m_dataBreaking == null)
				CreateDataBreaking();
			else
				bChanged |= this.m_dataBreaking.ylogk(this);

			// Event markers
			if (this.m_listSeriesEventMarkers != null)
			{
				foreach (SeriesEventMarker marker in m_listSeriesEventMarkers)
				{
					if (marker != null)
						bChanged |= marker.ylogk(this);
				}
				int count = this.m_listSeriesEventMarkers.Count;
				// A change in marker count counts as a change even when no marker reports one, so
				// removals are caught.
				if (qqgbt != count)
				{
					bChanged = true;
					qqgbt = count;
				}
			}

			return bChanged;
		}
		#endregion Owner

		#region Custom Line Coloring and Shaping
		internal bool hlsxv()
		{
			return this.CustomLinePointColoringAndShaping != null;
		}

		internal int[] hlsxw(ref Arction.RenderingDefinitions.PointFloat[] points, int sweepPageIndex, bool canModifyCoords, bool canModifyColors, ref int[] dataPointIndices)
		{
			// Returns null for null or empty input and when no handler is attached; callers then
			// fall back to the line style colour.
			if (points == null || points.Length == 0)
				return null;
			if (this.CustomLinePointColoringAndShaping != null)
			{
				// Data originally provided in DIP but internally user shapes and colors are handled in pixels.
				// Conversion needed.
				int count = points.Length;
				int[] colors = new int[count];
				PointFloat[] coords = new PointFloat[count];
				// Factors stay at 1 when there is no owner, so coordinates pass through without
				// change.
				float dpi_div_x = 1, dpi_div_y = 1;
				if (qqfed != null)
				{
					dpi_div_x = DpiHelper.DpiXFactor;
					dpi_div_y = DpiHelper.DpiYFactor;
				}
				for (int i = 0; i < count; i++)
				{
					// Divides by the DPI factor so the handler sees DIP coordinates, and
					// multiplies back afterwards. Example: a factor of 1.5 turns pixel X 300 into
					// 200 for the handler.
					coords[i].X = points[i].X / dpi_div_x;
					coords[i].Y = points[i].Y / dpi_div_y;
					// Every point starts with the line style colour; the handler may replace these
					// values.
					colors[i] = this.LineStyle.qqfep;
				}

				CustomLinePointColoringAndShapingEventArgs e = new CustomLinePointColoringAndShapingEventArgs();
				e.CanModifyColors = canModifyColors;
				e.CanModifyCoords = canModifyCoords;
				e.Colors = colors;
				e.Coords = coords;
				e.Series = this;
				e.SweepPageIndex = sweepPageIndex;
				e.DataPointIndices = dataPointIndices;
				e.HasDataPointIndices = dataPointIndices != null;

				CustomLinePointColoringAndShaping(this, e);

				// Convert back to pixel representation.
				coords = e.Coords;
				colors = e.Colors;
				// The handler may change the point count, so the array is reallocated. The
				// returned colours keep whatever length the handler left.
				int newCount = coords.Length;
				if (count != newCount)
					points = new Arction.RenderingDefinitions.PointFloat[newCount];

				for (int i = 0; i < newCount; i++)
				{
					points[i].X = coords[i].X * dpi_div_x;
					points[i].Y = coords[i].Y * dpi_div_y;
				}
				return colors;
			}
			return null;
		}

		internal bool hlsyg()
		{
			return this.CustomLinePointColoringAndShaping != null;
		}

		#endregion

		#region Data Breaking manager

		/// <summary>
		/// Returns true if data breaking feature is in use by this series.
		/// </summary>
		internal bool hlsxx()
		{
			return (this.m_dataBreaking != null && this.m_dataBreaking.m_bEnabled);
		}

		/// <summary>
		/// Clean up line pieces of the primary collection before the given X value.
		/// </summary>
		/// <param name="axisX">X axis.</param>
		/// <param name="dXMin">X value.</param>
		internal void hlsxz(AxisX axisX, double dXMin)
		{
			// Switch to pixels.
			float pxMin = axisX.mhwpr(dXMin, false, null);

			if (this.qqfxg != null && 0 < this.qqfxg.Count)
			{
				int i = this.qqfxg.Count - 1;
				// Walk back from the last piece while each piece spans pxMin; i ends one past the
				// last piece that does not span it. Example: 5 pieces, last two span pxMin, so i
				// stops at 2 and becomes 3.
				for (; 0 <= i && qqfxg[i].dadvm <= pxMin && pxMin <= qqfxg[i].dadvn; i--) ;
				i++;
				// Take out last items.
				if (0 < i && i < this.qqfxg.Count)
				{
					// Moves the trailing pieces from index i to the front, then drops the i stale
					// entries left at the tail. With Count 5 and i 3, pieces 3 and 4 move to slots
					// 0 and 1 and the last 3 entries are removed.
					for (int t = i; t < this.qqfxg.Count; t++)
						qqfxg[t - i] = qqfxg[t];
					qqfxg.RemoveRange(qqfxg.Count - i, i);
				}
			}
			// The secondary collection is always emptied here, whatever the primary holds.
			if (this.qqfxh != null)
				this.qqfxh.Clear();
		}

		/// <summary>
		/// Find the piece containing the given pixel, or the closest one.
		/// </summary>
		/// <param name="pxMin">Pixel X.</param>
		/// <param name="idxPieseType">Piece collection type, -1 if not found.</param>
		/// <returns>Piece index, -1 if not found.</returns>
		internal virtual int hlszb(float pxMin, out int idxPieseType)
		{
			ClosestPieceFinder closestHolder;
			closestHolder.index = -1;
			closestHolder.minMagnitude = float.MaxValue;

			// The piece type comes from the X axis at this pixel; 0 selects the primary
			// collection, anything else the secondary one.
			idxPieseType = this.qqffl.mhwpm(pxMin);
			if (idxPieseType == 0)
			{
				for (int i = 0; i < this.qqfxg.Count; i++)
				{
					// A piece that contains the pixel wins at once; otherwise the nearest piece
					// edge, on either side, decides.
					if (this.qqfxg[i].dadvm <= pxMin && pxMin <= this.qqfxg[i].dadvn)
						return i;

					// Calculate magnitudes.
					StepClosestAndMinimumMagnitudeFinder(this.qqfxg[i].dadvm - pxMin, i, ref closestHolder);
					StepClosestAndMinimumMagnitudeFinder(this.qqfxg[i].dadvn - pxMin, i, ref closestHolder);
				}
			}
			else
			{
				for (int i = 0; i < this.qqfxh.Count; i++)
				{
					if (this.qqfxh[i].dadvm <= pxMin && pxMin <= this.qqfxh[i].dadvn)
						return i;

					StepClosestAndMinimumMagnitudeFinder(this.qqfxh[i].dadvm - pxMin, i, ref closestHolder);
					StepClosestAndMinimumMagnitudeFinder(this.qqfxh[i].dadvn - pxMin, i, ref closestHolder);
				}
			}

			// Return the closest.
			if (0 <= closestHolder.index)
			{
				return closestHolder.index;
			}
			// Nothing found.
			else
			{
				idxPieseType = -1;
				return -1;
			}
		}

		/// <summary>
		/// Get the index of the line and point render groups for the current X axis state.
		/// </summary>
		/// <returns>Group index, -1 if there is no X axis.</returns>
		internal virtual int hlszc()
		{
			if (this.qqffl == null)
				return -1;

			// When scrolling is on, a single group at index 0 serves for both lines and points;
			// groups are created only for the parts that are visible.
			if (this.qqffl.m_enumScrollMode != XAxisScrollMode.None)
			{
				if (this.m_bLineVisible && this.qqgbz.Count < 1)
					this.qqgbz.Add(new eexge(this.qqffl.qqgts));
				if (this.m_bPointsVisible && this.qqgcd.Count < 1)
					this.qqgcd.Add(new eexge(this.qqffl.qqgts));
				return 0;
			}

			int groupIndex = -1;
			// Looks for the line group that matches the current axis state first, then the point
			// group; a new pair is added only when neither matches.
			for (int i = 0; i < this.qqgbz.Count; i++)
			{
				if (this.qqgbz[i].iuqit(this.qqffl.qqgts))
				{
					groupIndex = i;
					break;
				}
			}

			if (groupIndex < 0)
			{
				for (int i = 0; i < this.qqgcd.Count; i++)
				{
					if (this.qqgcd[i].iuqit(this.qqffl.qqgts))
					{
						groupIndex = i;
						break;
					}
				}
			}

			if (groupIndex < 0)
			{
				this.qqgbz.Add(new eexge(this.qqffl.qqgts));
				this.qqgcd.Add(new eexge(this.qqffl.qqgts));
				// The new group index comes from the line list, which assumes the line and point
				// lists grow together.
				groupIndex = this.qqgbz.Count - 1;
			}

			// Pads the lists so that groupIndex is a valid slot in each visible kind.
			if (this.m_bLineVisible)
			{
				while (this.qqgbz.Count < groupIndex + 1)
					this.qqgbz.Add(new eexge(this.qqffl.qqgts));
			}
			if (this.m_bPointsVisible)
			{
				while (this.qqgcd.Count < groupIndex + 1)
					this.qqgcd.Add(new eexge(this.qqffl.qqgts));
			}
			return groupIndex;
		}

		int IDataReader.uxrwy()
		{
			return qqfqo;
		}

		/// <summary>
		/// Update the visible statistics.
		/// </summary>
		/// <param name="reader">Data reader.</param>
		/// <param name="yMin">Minimum Y value.</param>
		/// <param name="yMax">Maximum Y value.</param>
		/// <param name="lastIndex">Last data index, negative if none.</param>
		internal void hlsya(IDataReader reader, ref double yMin, ref double yMax, int lastIndex)
		{
			// Valid statistics supply the current Y range. A non-negative lastIndex then updates
			// only VisibleXMax and keeps the stats valid.
			if (this.m_stat.StatDataValid)
			{
				yMin = this.m_stat.VisibleYMin;
				yMax = this.m_stat.VisibleYMax;
			}
			if (lastIndex >= 0)
			{
				this.m_stat.VisibleXMax = reader.uxrww(lastIndex);
				this.m_stat.StatDataValid = true;
				return;
			}
			// With no last index the stats become invalid and yMin and yMax are set to inverted
			// extremes, so the first real value replaces both.
			this.m_stat.StatDataValid = false;
			yMin = double.MaxValue;
			yMax = double.MinValue;
		}

		/// <summary>
		/// Shift line pieces horizontally by the given pixel offset.
		/// </summary>
		/// <param name="pieceType">Piece collection type.</param>
		/// <param name="offset">Pixel offset.</param>
		internal void hlsyb(int pieceType, float offset)
		{
			// A zero offset returns early and leaves pieces untouched; pieceType 0 selects the
			// primary collection, any other value the secondary one.
			if (offset == 0)
				return;

			List<eexfj<eexfi>> pieces = pieceType == 0 ? this.qqfxg : this.qqfxh;
			if (pieces == null || pieces.Count == 0)
				return;

			foreach (eexfj<eexfi> piece in pieces)
			{
				// Point X coordinates and the piece bounds are shifted together so that range
				// tests and per point searches stay consistent.
				for (int i = 0; i < piece.dadvo.Length; i++)
					piece.dadvo[i].mrevn += offset;
				piece.dadvm += offset;
				piece.dadvn += offset;
			}
		}

		/// <summary>
		/// Shift data indices of the line pieces and drop points with negative index.
		/// </summary>
		/// <param name="shift">Index shift.</param>
		internal void hlsyc(int shift)
		{
			if (shift == 0)
				return;

			void ShiftPieces(List<eexfj<eexfi>> pieces)
			{
				if (pieces == null)
					return;
				foreach (eexfj<eexfi> piece in pieces)
				{
					int removedCount = 0;
					for (int i = 0; i < piece.dadvo.Length; i++)
					{
						// Indices are shifted first and the negative ones are counted after;
						// removal assumes that those are at the start of the array, in ascending
						// index order.
						piece.dadvo[i].mrevt += shift;
						if (piece.dadvo[i].mrevt < 0)
							removedCount++;
					}
					if (0 < removedCount)
					{
						int newLength = piece.dadvo.Length - removedCount;
						// Moves the surviving points to the front before shrinking. Example:
						// length 10 with 3 negative indices copies 7 points from offset 3 to 0,
						// then resizes to 7.
						Array.Copy(piece.dadvo, removedCount, piece.dadvo, 0, newLength);
						Array.Resize<eexfi>(ref piece.dadvo, newLength);
					}
				}
			}

			ShiftPieces(this.qqfxg);
			ShiftPieces(this.qqfxh);
		}

		#region ClosestPieceFinder private structure:
		[StructLayout(LayoutKind.Auto)]
		private struct ClosestPieceFinder
		{
			public float minMagnitude;
			public int index;
		}
		/// <summary>
		/// Helper method for sorting out the closest scale break pieces relative to the given pixel X.
		/// </summary>
		private static void StepClosestAndMinimumMagnitudeFinder(float magnitude, int currentSearchIndex, ref ClosestPieceFinder closestHolder)
		{
			// Make always positive number.
			if (magnitude < 0)
				magnitude = -magnitude;

			// New minimum distance was found.
			if (magnitude < closestHolder.minMagnitude)
			{
				// Save information about the closest.
				closestHolder.minMagnitude = magnitude;
				closestHolder.index = currentSearchIndex;
			}
		}
		#endregion ClosestPieceFinder private structure:

		/// <summary>
		/// Binary search for the point at or before the given pixel X.
		/// </summary>
		/// <param name="pixelX">Pixel X.</param>
		/// <param name="points">Points sorted by pixel X.</param>
		/// <returns>Point index, -1 if there are no points.</returns>
		private int FindIndexByBinarySearch(float pixelX, eexfi[] points)
		{
			if (points == null)
				return -1;

			// An empty array gives high = -1 while low stays 0, so the loop never meets low ==
			// high; callers must pass at least one point.
			int high = points.Length - 1;
			int low = 0;
			bool reversed = this.qqffl.m_bReversed;
			// Upper-biased midpoint (Math.Ceiling) so that low = middle always advances; a
			// lower-biased midpoint would loop forever when high = low + 1.
			while (low != high)
			{
				int middle = (int)Math.Ceiling((low + (double)high) / 2.0);
				// On a reversed axis pixel X falls as the index rises, so the comparison is
				// flipped. The loop keeps the last point whose X is at or before pixelX in axis
				// order, or index 0 if none is.
				bool moveLow = reversed ? pixelX <= points[middle].mrevn : !(pixelX < points[middle].mrevn);
				if (moveLow)
					low = middle;
				else
					high = middle - 1;
			}
			return low;
		}

		/// <summary>
		/// Convert pixel point to axis values.
		/// </summary>
		/// <param name="bBetweenPieces">True if the point lies between two scale break pieces.</param>
		/// <param name="ptPoint">Pixel point. Set to NaN if it can't be converted.</param>
		/// <param name="xMin">Left pixel limit.</param>
		/// <param name="xMax">Right pixel limit.</param>
		/// <param name="xValFind">X value.</param>
		/// <param name="yValFind">Y value.</param>
		internal void hlsye(bool bBetweenPieces, ref Arction.RenderingDefinitions.PointFloat ptPoint, float xMin, float xMax, out double xValFind, out double yValFind)
		{
			// Between pieces, the X value is interpolated inside the first scale break that
			// overlaps the pixel range. Example: a point halfway between pxMin and pxMax gives
			// m_dBegin plus half of the break span.
			if (bBetweenPieces)
			{
				ClipArea whatArea;
				// A point inside a clipped area cannot be converted and comes back as NaN.
				if (qqhgp(ptPoint, out whatArea))
				{
					ptPoint.X = float.NaN;
					ptPoint.Y = float.NaN;
					xValFind = double.NaN;
					yValFind = double.NaN;
					return;
				}

				double rangeMin, rangeMax;
				qqffl.mhwpu((int)xMin, out rangeMin, false);
				qqffl.mhwpu((int)xMax, out rangeMax, false);
				// The range ends are swapped on a reversed axis so that min is below max before
				// the breaks are looked up.
				if (qqffl.m_bReversed)
					Arction.RenderingEngine.Tools.Swap<double>(ref rangeMin, ref rangeMax);

				#region Convert back to 'real' values.
				double dPieseMinimumDBL, dPieseMaximumDBL;
				List<ScaleBreak> varOverBreaks = this.qqffl.mhwqm(rangeMin, rangeMax, out dPieseMinimumDBL, out dPieseMaximumDBL, false);
				if (varOverBreaks != null && 0 < varOverBreaks.Count)
				{
					ScaleBreak breakPiese = varOverBreaks[0];

					// Pixels of piese range.
					float pxMin = qqffl.mhwpq(breakPiese.m_dBegin, false, null);
					float pxMax = qqffl.mhwpq(breakPiese.m_dEnd, false, null);

					// Conversion to real values.
					if (qqffl.m_bReversed)
					{
						float sizelen = pxMin - pxMax;
						float dPos = (pxMin - ptPoint.X) / sizelen;
						xValFind = breakPiese.m_dBegin + dPos * breakPiese.qqgvu;
					}
					else
					{
						float sizelen = pxMax - pxMin;
						float dPos = (ptPoint.X - pxMin) / sizelen;
						xValFind = breakPiese.m_dBegin + dPos * breakPiese.qqgvu;
					}

					this.qqffm.egjfe(ptPoint.Y, out yValFind);
					return;
				}
				#endregion Convert back to 'real' values.

				ptPoint.X = float.NaN;
				ptPoint.Y = float.NaN;
				xValFind = double.NaN;
				yValFind = double.NaN;
				return;
			}

			xValFind = double.NaN;
			yValFind = double.NaN;

			// A NaN right limit means the bridge was not found, and the values stay NaN.
			if (!float.IsNaN(xMax))
			{
				this.qqffl.mhwpu((int)ptPoint.X, out xValFind, false);
				this.qqffm.egjfe(ptPoint.Y, out yValFind);
			}
		}
		#endregion

		#region Find nearest point in series

		internal virtual PointDouble2D GetNearestDataPoint(int x, int y, out Arction.RenderingDefinitions.PointFloat newPoint)
		{
			newPoint = new Arction.RenderingDefinitions.PointFloat(float.NaN, float.NaN);
			return new PointDouble2D(double.NaN, double.NaN);
		}

		internal override string uxrwu()
		{
			if (this.m_title == null)
				return "";
			return this.m_title.m_strTitleText;
		}

		internal override Arction.RenderingDefinitions.ColorRD uxrwv()
		{
			// With a palette in use, the colour comes from the Y value of the latest nearest
			// point.
			if (this.m_bUsePalette && this.m_palette != null)
			{
				System.Drawing.Color color;
				this.m_palette.GetColorByValue(qqgcs, out color);
				return ExtensionsClass.xcxbf(color);
			}

			if (hlsyg() && qqgcu != null)
			{
				// Falls back to the first stored entry when no index matches the nearest segment
				// index.
				int colorIndex = 0;
				for (int i = 0; i < qqgcu.Length; i++)
				{
					if (qqgdo == qqgcu[i])
					{
						colorIndex = i;
						break;
					}
				}

				// A non-negative nearest index blends toward the next colour by the stored
				// fraction, scaled to a percentage; the last colour blends with itself.
				if (0 <= qqgdo)
				{
					Arction.RenderingDefinitions.ColorRD colorFrom = (Arction.RenderingDefinitions.ColorRD)qqgct[colorIndex];
					Arction.RenderingDefinitions.ColorRD colorTo = colorFrom;
					if (colorIndex < qqgct.Length - 1)
						colorTo = (Arction.RenderingDefinitions.ColorRD)qqgct[colorIndex + 1];
					return colorFrom.CalculateGradient(colorTo, qqgdp * 100f);
				}
				return (Arction.RenderingDefinitions.ColorRD)qqgct[colorIndex];
			}

			return this.m_lineStyle.qqfef;
		}

		PointDouble2D Arction.WinForms.Charting.DataCursor.IDataCursor<PointDouble2D>.GetNearestDataPoint(Arction.RenderingDefinitions.PointFloat point, Arction.WinForms.Charting.DataCursor.DataCursor cursor, out Arction.RenderingDefinitions.PointFloat newPoint, out float dist)
		{
			dist = float.MaxValue;
			newPoint = new Arction.RenderingDefinitions.PointFloat(float.NaN, float.NaN);

			return new PointDouble2D(double.NaN, double.NaN);
		}

		/// <summary>
		/// Find the nearest point on the series line for the given pixel point.
		/// </summary>
		/// <param name="point">Given pixel point.</param>
		/// <param name="cursor">Data cursor.</param>
		/// <param name="outxModifiedPixel">Pixel point of the nearest point.</param>
		/// <returns>Nearest point in axis values.</returns>
		internal PointDouble2D hlsyf(Arction.RenderingDefinitions.PointFloat point, Arction.WinForms.Charting.DataCursor.DataCursor cursor, out Arction.RenderingDefinitions.PointFloat outxModifiedPixel)
		{
			// Reset to -1 so the nearest-colour lookup knows no segment has been found yet.
			this.qqgdo = -1;

			int pieceType;
			int pieceIndex = this.hlszb(point.X, out pieceType);
			// With no piece of either type there is nothing to search, and a NaN point is
			// returned.
			if (pieceIndex < 0 || pieceType < 0)
			{
				outxModifiedPixel = new Arction.RenderingDefinitions.PointFloat(float.NaN, float.NaN);
				return new PointDouble2D(double.NaN, double.NaN);
			}
			List<eexfj<eexfi>> pieces = pieceType == 0 ? this.qqfxg : this.qqfxh;

			float minDistance = float.MaxValue;
			Arction.RenderingDefinitions.PointFloat nearestPixel = new Arction.RenderingDefinitions.PointFloat();

			// Scale break clipping at the cursor position.
			eexgc clipInfo = this.qqffl.mhwqo((int)point.X, 0, pieceType, true);
			Arction.RenderingDefinitions.RectangleRD clipRect = Arction.RenderingDefinitions.RectangleRD.Empty;

			bool bBetweenPieces = false;
			float pixelLeftSide = float.NaN, pixelRightSide = float.NaN;
			bool isProgressive = this is ProgressiveSingleLineSeriesBase;

			if (clipInfo == null)
			{
				// Bridging applies only to a continuous line with at least two pieces; otherwise
				// the pixel limits are left open.
				if (this.m_bContinuousOverScaleBreak && pieces != null && 1 < pieces.Count)
				{
					bool bReversedX = this.qqffl.m_bReversed;

					// Is the cursor between this piece and the next one?
					bool betweenNext = pieceIndex < pieces.Count - 1
						&& ((!bReversedX && pieces[pieceIndex].dadvn <= point.X && point.X <= pieces[pieceIndex + 1].dadvm)
						|| (bReversedX && pieces[pieceIndex + 1].dadvn <= point.X && point.X <= pieces[pieceIndex].dadvm));
					// Is the cursor between the previous piece and this one?
					bool betweenPrevious = !betweenNext && 0 < pieceIndex
						&& ((!bReversedX && pieces[pieceIndex - 1].dadvm <= point.X && point.X <= pieces[pieceIndex].dadvn)
						|| (bReversedX && pieces[pieceIndex].dadvm <= point.X && point.X <= pieces[pieceIndex - 1].dadvn));

					if (betweenNext || betweenPrevious)
					{
						// firstPiece always holds the piece on the left in data order, so A is its
						// last point and B is the next piece's first point.
						int firstPiece = betweenNext ? pieceIndex : pieceIndex - 1;
						eexfi[] xPointsA = pieces[firstPiece].dadvo;
						Arction.RenderingDefinitions.PointFloat endPointA = new Arction.RenderingDefinitions.PointFloat(xPointsA[xPointsA.Length - 1].mrevn, xPointsA[xPointsA.Length - 1].mrevr);
						eexfi[] xPointsB = pieces[firstPiece + 1].dadvo;
						Arction.RenderingDefinitions.PointFloat startPointB = new Arction.RenderingDefinitions.PointFloat(xPointsB[0].mrevn, xPointsB[0].mrevs);

						Arction.RenderingDefinitions.PointFloat intersection;
						float slope;
						// Check if lines intersect each other.
						if (!float.IsNaN(MathRoutines.sdayd(endPointA, startPointB, point, out intersection, out slope)))
						{
							nearestPixel = intersection;
							bBetweenPieces = true;

							if (!bReversedX)
							{
								pixelLeftSide = endPointA.X;
								pixelRightSide = startPointB.X;
							}
							else
							{
								pixelLeftSide = startPointB.X;
								pixelRightSide = endPointA.X;
							}
						}
					}
				}
				else
				{
					pixelLeftSide = float.MinValue;
					pixelRightSide = float.MaxValue;
				}
			}
			else
			{
				clipRect = clipInfo.acfol;
				pixelLeftSide = float.MinValue;
				pixelRightSide = float.MaxValue;
			}

			// Twelve slots hold the segment endpoints that CollectSegment writes into them.
			Arction.RenderingDefinitions.PointFloat[] segmentPoints = new Arction.RenderingDefinitions.PointFloat[12];
			int[] segmentDataIndices = new int[12];
			int[] segmentSubIndices = new int[12];
			int nearestCount = -1;

			void AddSegmentPoint(ref int count, eexfi source, float x, float y)
			{
				segmentPoints[count].X = x;
				segmentPoints[count].Y = y;
				segmentDataIndices[count] = source.mrevt;
				segmentSubIndices[count] = source.mrevo;
				count++;
			}

			// Collect the line segment between two points and update the nearest point on it.
			// Returns the X pixel of the last collected point.
			float CollectSegment(eexfi first, eexfi second, bool forward)
			{
				int count = 0;
				// Differing Y values at the same X form a vertical span, which is added as its own
				// two-point segment.
				if (first.mrevp != first.mrevq)
				{
					AddSegmentPoint(ref count, first, first.mrevn, first.mrevq);
					AddSegmentPoint(ref count, first, first.mrevn, first.mrevp);
				}
				if (second.mrevp != second.mrevq)
				{
					AddSegmentPoint(ref count, second, second.mrevn, second.mrevq);
					AddSegmentPoint(ref count, second, second.mrevn, second.mrevp);
				}
				// The connecting segment is added only when the two X values differ. The forward
				// or backward flag picks which Y of each point joins the two.
				if (first.mrevn != second.mrevn)
				{
					if (forward)
					{
						AddSegmentPoint(ref count, first, first.mrevn, first.mrevs);
						AddSegmentPoint(ref count, second, second.mrevn, second.mrevr);
					}
					else
					{
						AddSegmentPoint(ref count, first, first.mrevn, first.mrevr);
						AddSegmentPoint(ref count, second, second.mrevn, second.mrevs);
					}
				}

				List<Arction.RenderingDefinitions.PointFloat> clippedPoints = new List<Arction.RenderingDefinitions.PointFloat>(segmentPoints.Length);
				// Points are paired two by two and each pair is clipped against the scale break
				// clip area.
				for (int i = 0; i < count; i += 2)
				{
					List<Arction.RenderingDefinitions.PointFloat> clippedLine = qqhfv(segmentPoints[i], segmentPoints[i + 1], clipRect, clipInfo, pieceType);
					if (clippedLine != null && 0 < clippedLine.Count)
						clippedPoints.AddRange(clippedLine);
				}

				List<bool> flags = qqhfw(clippedPoints, segmentPoints);
				long nearestIndex = this.qqgdo;
				qqhfu(clippedPoints, flags, first.mrevn, first.mrevt, first.mrevo, second.mrevn, second.mrevt, second.mrevo,
					point, ref nearestPixel, ref nearestIndex, ref nearestCount, ref minDistance);
				this.qqgdo = (int)nearestIndex;
				// Returns the X of the last point written, which the caller uses to measure how
				// far the search has moved from the cursor. If no segment was added, the shared
				// X of the two points is returned.
				return 0 < count ? segmentPoints[count - 1].X : second.mrevn;
			}

			// Search the nearest point in one piece. Returns false when the search should stop.
			bool SearchPiece(eexfj<eexfi> piece)
			{
				if (piece.dadvo == null || piece.dadvo.Length < 1)
					return true;

				float firstDistance = piece.dadvo[0].mrevn - point.X;
				firstDistance *= firstDistance;
				float lastDistance = piece.dadvo[piece.dadvo.Length - 1].mrevn - point.X;
				lastDistance *= lastDistance;
				// A piece is skipped when both of its ends are farther than the best distance
				// found so far; the caller then stops moving in that direction.
				if (minDistance < firstDistance && minDistance < lastDistance)
					return false;

				int startIndex = FindIndexByBinarySearch(point.X, piece.dadvo);
				eexfi previous = piece.dadvo[startIndex];
				float previousDistance = previous.mrevn - point.X;
				previousDistance *= previousDistance;

				// Forward.
				for (int i = startIndex + 1; i < piece.dadvo.Length; i++)
				{
					eexfi current = piece.dadvo[i];
					float distance = CollectSegment(previous, current, true) - point.X;
					distance *= distance;
					// Progressive series are assumed monotonic in X, so the search stops as soon
					// as the distance starts to grow.
					if (isProgressive)
					{
						if (previousDistance < distance)
							return false;
						previousDistance = distance;
					}
					else if (minDistance < distance)
					{
						break;
					}
					previous = current;
				}

				// Backward.
				previous = piece.dadvo[startIndex];
				for (int i = startIndex - 1; 0 <= i; i--)
				{
					eexfi current = piece.dadvo[i];
					float distance = CollectSegment(previous, current, false) - point.X;
					distance *= distance;
					if (isProgressive)
					{
						if (previousDistance < distance)
							return false;
						previousDistance = distance;
					}
					else if (minDistance < distance)
					{
						break;
					}
					previous = current;
				}
				return true;
			}

			// Searches from the cursor piece outward in both directions, stopping at the clip
			// rectangle edge or when a piece reports it is done.
			for (int i = pieceIndex; i < pieces.Count; i++)
			{
				if ((clipInfo != null && clipRect.Right <= pieces[i].dadvm) || !SearchPiece(pieces[i]))
					break;
			}
			for (int i = pieceIndex - 1; 0 <= i; i--)
			{
				if (pieces[i].dadvn <= clipRect.Left || !SearchPiece(pieces[i]))
					break;
			}

			double xValFind, yValFind;
			this.hlsye(bBetweenPieces, ref nearestPixel, pixelLeftSide, pixelRightSide, out xValFind, out yValFind);

			// Stores the found Y so that the palette colour of the nearest point can be looked up
			// later.
			this.qqgcs = yValFind;
			outxModifiedPixel = nearestPixel;
			return new PointDouble2D(xValFind, yValFind);
		}

		#endregion

		#region Events and properties

		/// <summary>
		/// Custom line coloring and shaping.
		/// </summary>
		[field: NonSerialized]
		[Description("Custom line coloring and shaping.")]
		public event CustomLinePointColoringAndShapingEventHandler CustomLinePointColoringAndShaping;

		/// <summary>
		/// Line style.
		/// </summary>
		[Description("Line style.")]
		public virtual LineStyle LineStyle
		{
			get { return m_lineStyle; }
			set
			{
				SetNewLineStyle(value);
				// The codes passed to xvryd classify the change; 64 is used only for line style
				// changes and 32 for visibility and point changes.
				xvryd(this, this, 64, "");
			}
		}

		/// <summary>
		/// Are points visible or not.
		/// </summary>
		[Description("Are points visible or not.")]
		[DefaultValue(false)]
		public virtual bool PointsVisible
		{
			get { return m_bPointsVisible; }
			set
			{
				m_bPointsVisible = value;
				xvryd(this, this, 32, "");
			}
		}

		/// <summary>
		/// Point style.
		/// </summary>
		[Description("Point style.")]
		public virtual PointShapeStyle PointStyle
		{
			get { return m_pointStyle; }
			set
			{
				SetNewPointStyle(value);
				xvryd(this, this, 32, "");
			}
		}

		/// <summary>
		/// Points rendering optimization.
		/// </summary>
		[Description("Points rendering optimization")]
		[DefaultValue(PointsRenderOptimization.None)]
		public PointsRenderOptimization PointsOptimization
		{
			get { return m_pointsOptimization; }
			set
			{
				m_pointsOptimization = value;
				xvryd(this, this, 32, "");
			}
		}

		/// <summary>
		/// Is line visible or not.
		/// </summary>
		[Description("Is line visible or not.")]
		[DefaultValue(true)]
		public virtual bool LineVisible
		{
			get { return m_bLineVisible; }
			set
			{
				m_bLineVisible = value;
				xvryd(this, this, 32, "");
			}
		}

		/// <summary>
		/// Point count stored in the Points array.
		/// </summary>
		[Description("Point count stored in the Points array.")]
		public int PointCount
		{
			get { return qqfqo; }
		}

		/// <summary>
		/// Series title.
		/// </summary>
		[Description("Series title.")]
		public SeriesTitle Title
		{
			get { return m_title; }
			set
			{
				SetNewTitle(value);
				xvryd(this, this, 0, "");
			}
		}

		/// <summary>
		/// Series event markers.
		/// </summary>
		[Description("Series event markers.")]
		public List<SeriesEventMarker> SeriesEventMarkers
		{
			get { return m_listSeriesEventMarkers; }
			set
			{
				// Old markers are disposed before the list is replaced. A null value becomes an
				// empty list, so the field is never left null.
				foreach (SeriesEventMarker oldMarker in m_listSeriesEventMarkers)
					oldMarker.Dispose();

				m_listSeriesEventMarkers = value;
				if (m_listSeriesEventMarkers != null)
				{
					foreach (SeriesEventMarker marker in m_listSeriesEventMarkers)
					{
						if (marker != null)
							marker.ylogk(this);
					}
				}
				else
				{
					m_listSeriesEventMarkers = new List<SeriesEventMarker>();
				}
				xvryd(this, this, 0, "");
			}
		}

		/// <summary>
		/// Color palette for Y value range.
		/// </summary>
		[Description("Color palette for Y value range.")]
		public ValueRangePalette ValueRangePalette
		{
			get { return m_palette; }
			set
			{
				SetNewPalette(value);
				xvryd(this, this, 32, "");
			}
		}

		/// <summary>
		/// Use palette for line coloring.
		/// </summary>
		[Description("Use palette for line coloring.")]
		[DefaultValue(false)]
		public bool UsePalette
		{
			get { return m_bUsePalette; }
			set
			{
				m_bUsePalette = value;
				xvryd(this, this, 0, "");
			}
		}

		/// <summary>
		/// Data breaking options.
		/// </summary>
		[Description("Data breaking options.")]
		public DataBreakingOptions DataBreaking
		{
			get { return m_dataBreaking; }
			set
			{
				SetNewDataBreaking(value);
				xvryd(this, this, 0, "");
			}
		}

		/// <summary>
		/// Statistics of the series.
		/// </summary>
		[Description("Statistics of the series.")]
		public LineSeriesStat Statistics
		{
			get { return m_stat; }
		}

		#endregion
	}
}

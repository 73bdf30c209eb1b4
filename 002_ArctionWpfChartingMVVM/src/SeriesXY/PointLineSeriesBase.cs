using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;

using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.DataCursor;
using Arction.Wpf.ChartingMVVM.EventMarkers;
using Arction.Wpf.ChartingMVVM.Titles;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;

using Arction.RenderingDefinitions;
using Arction.RenderingEngine;

namespace Arction.Wpf.ChartingMVVM.SeriesXY
{
	/// <summary>
	/// Point line series.
	/// </summary>
	[Serializable]
	[Description("Base class for point line series.")]
	public partial class PointLineSeriesBase : SeriesBaseXY, IDataReader, IDataCursor<PointDouble2D>
	{
		/// <summary>
		/// Intialize series with owner.
		/// </summary>
		public PointLineSeriesBase(ViewXY owner)
			: base(owner)
		{
			this.m_DebugID = m_DebugTotalCount++;
		}

		/// <summary>
		/// Intialize series without owner.
		/// </summary>
		public PointLineSeriesBase()
		{
			this.m_DebugID = m_DebugTotalCount++;
		}

		private static int m_DebugTotalCount = 0;
		private readonly int m_DebugID;

		internal LineStyle m_lineStyle;
		internal bool m_bPointsVisible;
		internal PointShapeStyle m_pointStyle;
		internal PointsRenderOptimization m_pointsOptimization;
		internal SeriesTitle m_title;
		internal ValueRangePalette m_palette;
		internal bool m_bUsePalette;
		internal LineSeriesStat m_stat;
		internal DataBreakingOptions m_dataBreaking;
		[NonSerialized] internal ryebx m_breakVertex;
		[NonSerialized] internal PointFloat m_lastCoord;
		[NonSerialized] internal int m_lastIndex;
		[NonSerialized] internal int m_pointCount;
		[NonSerialized] internal int m_visibleStartIndex;
		[NonSerialized] internal int m_visibleEndIndex;
		[NonSerialized] internal int m_drawStartIndex;
		[NonSerialized] internal int m_drawEndIndex;
		[NonSerialized] internal double m_lastDrawnX;
		[NonSerialized] internal int m_eventMarkerCount;
		[NonSerialized] internal bool m_drawDataReady;
		[NonSerialized] internal bool m_sweepWrapped;
		internal bool m_bScrollModeShiftPixelRounding;
		[NonSerialized] internal DrawData m_lineRenderData;
		[NonSerialized] internal DrawData m_lineDrawData;
		[NonSerialized] internal DrawData m_pointsDrawData;
		[NonSerialized] internal DrawData m_pointsRenderData;
		[NonSerialized] internal float m_pixelWidth;
		[NonSerialized] internal double m_lastUpdateX;
		[NonSerialized] internal float m_lineScrollShift;
		[NonSerialized] internal float m_pointsScrollShift;
		[NonSerialized] internal bool m_pointsReady;
		[NonSerialized] internal float m_scrollRemainder;
		[NonSerialized] internal PointFloat m_pixelMapOrigin;
		[NonSerialized] internal object m_pointSpriteBuffer;
		[NonSerialized] internal int m_spriteCount;
		[NonSerialized] internal int m_lineVertexCount;
		[NonSerialized] internal int m_pointVertexCount;
		[NonSerialized] internal double m_lastYValue;
		internal bool m_bPointsCreatedByDesignerRandomizer;
		[NonSerialized] internal bool[] m_pixelMap;
		[NonSerialized] internal int m_pixelMapWidth;
		[NonSerialized] internal double m_trackedYValue;
		[NonSerialized] internal int[] m_trackedColors;
		[NonSerialized] internal int[] m_trackedPointIndices;
		[NonSerialized] internal bool m_trackedColorsValid;
		internal SeriesEventMarkerCollection m_listSeriesEventMarkers;
		internal bool m_bLineVisible = true;
		[NonSerialized] internal int m_trackedPointIndex = -1;
		[NonSerialized] internal int m_trackedPartIndex = -1;
		[NonSerialized] internal int m_lastDrawnIndex = -1;
		[NonSerialized] internal double m_prevAxisMin = double.PositiveInfinity;
		[NonSerialized] internal double m_prevAxisMax = double.PositiveInfinity;
		[NonSerialized] internal int m_lastDataIndex = -1;
		[NonSerialized] internal bool m_firstUpdate = true;
		[NonSerialized] internal float m_coordXMin = float.MaxValue;
		[NonSerialized] internal float m_coordXMax = float.MinValue;
		[NonSerialized] internal float m_coordYMin = float.MaxValue;
		[NonSerialized] internal float m_coordYMax = float.MinValue;
		[NonSerialized] internal List<ryeby<ryebx>> m_breakParts = new List<ryeby<ryebx>>();
		[NonSerialized] internal List<ryeby<ryebx>> m_sweepBreakParts = new List<ryeby<ryebx>>();
		[NonSerialized] internal List<ryect> m_lineHitAreas = new List<ryect>();
		[NonSerialized] internal List<DrawData> m_lineDrawDatas = new List<DrawData>();
		[NonSerialized] internal List<ryect> m_pointHitAreas = new List<ryect>();
		[NonSerialized] internal List<DrawData> m_pointDrawDatas = new List<DrawData>();
		[NonSerialized] internal int m_vertexBufferId = -1;
		[NonSerialized] protected Object m_lockCursorResolverData = new object();
		internal bool[] m_aHasPointsChangedSinceLastDrawdataUpdate = new bool[2];
		[NonSerialized] internal int m_cursorPartIndex = -1;

		#region Responders
		#region LineStyle
		/// <summary>
		/// LineStyle Dependency Property
		/// </summary>
		public static readonly DependencyProperty LineStyleProperty =
				DependencyProperty.Register("LineStyle", typeof(LineStyle), typeof(PointLineSeriesBase),
					new PropertyMetadata((LineStyle)null, OnLineStylePropertyChanged));

		/// <summary>
		/// Gets or sets line style.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets line style. This is a dependency property.")]
		public virtual LineStyle LineStyle
		{
			get { return (LineStyle)GetValue(LineStyleProperty); }
			set { SetValue(LineStyleProperty, value); }
		}

		internal static void OnLineStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PointLineSeriesBase series = (PointLineSeriesBase)d;
			LineStyle newValue = (LineStyle)e.NewValue;
			// Assigning the style already held is ignored, so the style is not disposed and
			// recreated.
			if (series.m_lineStyle == newValue) return;
			// A null value makes SetLineStyle create a fresh default style, so the field is never
			// left null.
			series.SetLineStyle(newValue);
			series.ckvgs(0x40U, null);
		}
		#endregion

		#region PointsVisible
		/// <summary>
		/// PointsVisible Dependency Property
		/// </summary>
		public static readonly DependencyProperty PointsVisibleProperty =
				DependencyProperty.Register("PointsVisible", typeof(bool), typeof(PointLineSeriesBase),
					new PropertyMetadata(false, OnPointsVisiblePropertyChanged));

		/// <summary>
		/// Gets or sets are points visible or not.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets are points visible or not. This is a dependency property.")]
		[DefaultValue(false)]
		public virtual bool PointsVisible
		{
			get { return (bool)GetValue(PointsVisibleProperty); }
			set { SetValue(PointsVisibleProperty, value); }
		}

		internal static void OnPointsVisiblePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PointLineSeriesBase series = (PointLineSeriesBase)d;
			bool newValue = (bool)e.NewValue;
			if (series.OnPointsVisibleChanged(newValue))
				series.ckvgs(0x20U, null);
		}

		/// <summary>
		/// For responding value change of <see cref="PointsVisibleProperty">PointsVisible</see> property.
		/// </summary>
		/// <param name="bNew">New value.</param>
		/// <returns>True if initialization is required, false otherwise.</returns>
		protected virtual bool OnPointsVisibleChanged(bool bNew)
		{
			// Optimize initialization cycles.
			if (this.m_bPointsVisible == bNew) return false;
			this.m_bPointsVisible = bNew;

			// Set flags.
			return true;
		}
		#endregion

		#region PointStyle
		/// <summary>
		/// PointStyle Dependency Property
		/// </summary>
		public static readonly DependencyProperty PointStyleProperty =
				DependencyProperty.Register("PointStyle", typeof(PointShapeStyle), typeof(PointLineSeriesBase),
					new PropertyMetadata((PointShapeStyle)null, OnPointStylePropertyChanged));

		/// <summary>
		/// Gets or sets point style.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets point style. This is a dependency property.")]
		public virtual PointShapeStyle PointStyle
		{
			get { return (PointShapeStyle)GetValue(PointStyleProperty); }
			set { SetValue(PointStyleProperty, value); }
		}

		internal static void OnPointStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PointLineSeriesBase series = (PointLineSeriesBase)d;
			PointShapeStyle newValue = (PointShapeStyle)e.NewValue;
			if (series.OnPointStyleChanged(newValue))
				series.ckvgs(0x20U, null);
		}

		/// <summary>
		///   For responding value change of <see cref="PointStyleProperty">PointStyle</see> property.
		/// </summary>
		/// <param name="oNew">New value.</param>
		/// <returns>True if initialization is required, false otherwise.
		/// </returns>
		protected virtual bool OnPointStyleChanged(PointShapeStyle oNew)
		{
			// Optimize initialization cycles.
			if (this.m_pointStyle == oNew) return false;
			this.SetPointStyle(oNew);

			// Set flags.
			return true;
		}
		#endregion

		#region PointsOptimization
		/// <summary>
		/// PointsOptimization Dependency Property
		/// </summary>
		public static readonly DependencyProperty PointsOptimizationProperty =
				DependencyProperty.Register("PointsOptimization", typeof(PointsRenderOptimization), typeof(PointLineSeriesBase),
					new PropertyMetadata(PointsRenderOptimization.None, OnPointsOptimizationPropertyChanged));

		/// <summary>
		/// Gets or sets points rendering optimization.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets points rendering optimization. This is a dependency property.")]
		[DefaultValue(PointsRenderOptimization.None)]
		public PointsRenderOptimization PointsOptimization
		{
			get { return (PointsRenderOptimization)GetValue(PointsOptimizationProperty); }
			set { SetValue(PointsOptimizationProperty, value); }
		}

		internal static void OnPointsOptimizationPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PointLineSeriesBase series = (PointLineSeriesBase)d;
			PointsRenderOptimization newValue = (PointsRenderOptimization)e.NewValue;
			if (series.m_pointsOptimization == newValue) return;
			series.m_pointsOptimization = newValue;
			series.ckvgs(0x20U, null);
		}
		#endregion
		#region LineVisible

		/// <summary>
		/// LineVisible Dependency Property
		/// </summary>
		public static readonly DependencyProperty LineVisibleProperty =
				DependencyProperty.Register("LineVisible", typeof(bool), typeof(PointLineSeriesBase),
					new PropertyMetadata(true, OnLineVisiblePropertyChanged));

		/// <summary>
		/// Gets or sets if line is visible or not.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets if line is visible or not. This is a dependency property.")]
		[DefaultValue(true)]
		public virtual bool LineVisible
		{
			get { return (bool)GetValue(LineVisibleProperty); }
			set { SetValue(LineVisibleProperty, value); }
		}

		internal static void OnLineVisiblePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PointLineSeriesBase series = (PointLineSeriesBase)d;
			bool newValue = (bool)e.NewValue;
			if (series.m_bLineVisible == newValue) return;
			series.m_bLineVisible = newValue;
			series.ckvgs(0x20U, null);
		}
		#endregion

		#region Title

		/// <summary>
		/// Title Dependency Property
		/// </summary>
		public static readonly DependencyProperty TitleProperty =
				DependencyProperty.Register("Title", typeof(SeriesTitle), typeof(PointLineSeriesBase),
					new PropertyMetadata((SeriesTitle)null, OnTitlePropertyChanged));

		/// <summary>
		/// Gets or sets series title.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets series title. This is a dependency property.")]
		public SeriesTitle Title
		{
			get { return (SeriesTitle)GetValue(TitleProperty); }
			set { SetValue(TitleProperty, value); }
		}

		internal static void OnTitlePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PointLineSeriesBase series = (PointLineSeriesBase)d;
			SeriesTitle newValue = (SeriesTitle)e.NewValue;
			if (series.m_title == newValue) return;
			series.SetTitle(newValue);
			series.ckvgs(0, null);
		}
		#endregion

		#region SeriesEventMarkers

		/// <summary>
		/// SeriesEventMarkers Dependency Property
		/// </summary>
		public static readonly DependencyProperty SeriesEventMarkersProperty =
				DependencyProperty.Register("SeriesEventMarkers", typeof(SeriesEventMarkerCollection), typeof(PointLineSeriesBase),
					new PropertyMetadata(null, OnSeriesEventMarkersPropertyChanged));

		/// <summary>
		/// Gets or sets series event markers.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets series event markers. This is a dependency property.")]
		public SeriesEventMarkerCollection SeriesEventMarkers
		{
			get { return (SeriesEventMarkerCollection)GetValue(SeriesEventMarkersProperty); }
			set { SetValue(SeriesEventMarkersProperty, value); }
		}

		internal static void OnSeriesEventMarkersPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PointLineSeriesBase series = d as PointLineSeriesBase;
			SeriesEventMarkerCollection newMarkers = e.NewValue as SeriesEventMarkerCollection;
			SeriesEventMarkerCollection oldMarkers = e.OldValue as SeriesEventMarkerCollection;
			// The old collection is detached before the new one is attached, so events from the
			// old collection no longer reach this series.
			if (oldMarkers != newMarkers)
			{
				// Clear the old one.
				if (series.m_listSeriesEventMarkers != null)
					ExtensionsClass.jdpbe<SeriesEventMarker>(series.m_listSeriesEventMarkers);

				series.m_listSeriesEventMarkers = newMarkers;
				if (oldMarkers != null)
				{
					oldMarkers.rqbmu.Target = null;
					oldMarkers.ufogd();
				}
				if (newMarkers != null)
				{
					newMarkers.rqbmu.Target = series;
					newMarkers.ufogc();
					foreach (SeriesEventMarker marker in newMarkers)
						marker.yspxo(series);
				}
				series.ckvgs(0, null);
			}
		}
		#endregion
		#region ValueRangePalette
		/// <summary>
		/// ValueRangePalette Dependency Property
		/// </summary>
		public static readonly DependencyProperty ValueRangePaletteProperty =
				DependencyProperty.Register("ValueRangePalette", typeof(ValueRangePalette), typeof(PointLineSeriesBase),
					new PropertyMetadata((ValueRangePalette)null, OnValueRangePalettePropertyChanged));

		/// <summary>
		/// Gets or sets color palette for Y value range.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets color palette for Y value range. This is a dependency property.")]
		public ValueRangePalette ValueRangePalette
		{
			get { return (ValueRangePalette)GetValue(ValueRangePaletteProperty); }
			set { SetValue(ValueRangePaletteProperty, value); }
		}

		internal static void OnValueRangePalettePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PointLineSeriesBase series = (PointLineSeriesBase)d;
			ValueRangePalette newValue = (ValueRangePalette)e.NewValue;
			if (series.m_palette == newValue) return;
			series.SetValueRangePalette(newValue);
			series.ckvgs(0x20U, null);
		}
		#endregion
		#region UsePalette
		/// <summary>
		/// UsePalette Dependency Property
		/// </summary>
		public static readonly DependencyProperty UsePaletteProperty =
				DependencyProperty.Register("UsePalette", typeof(bool), typeof(PointLineSeriesBase),
					new PropertyMetadata(false, OnUsePalettePropertyChanged));

		/// <summary>
		/// Gets or sets if use palette for line coloring.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets if use palette for line coloring. This is a dependency property.")]
		[DefaultValue(false)]
		public bool UsePalette
		{
			get { return (bool)GetValue(UsePaletteProperty); }
			set { SetValue(UsePaletteProperty, value); }
		}

		internal static void OnUsePalettePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PointLineSeriesBase series = (PointLineSeriesBase)d;
			bool newValue = (bool)e.NewValue;
			if (series.m_bUsePalette == newValue) return;
			series.m_bUsePalette = newValue;
			series.ckvgs(0, null);
		}
		#endregion
		#region Statistics

		/// <summary>
		/// Statistics Dependency Property
		/// </summary>
		public static readonly DependencyProperty StatisticsProperty =
				DependencyProperty.Register("Statistics", typeof(LineSeriesStat), typeof(PointLineSeriesBase), new PropertyMetadata(default(LineSeriesStat), UserInteractiveObject.ssbrh));

		/// <summary>
		/// Gets statistics of the series.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets statistics of the series. This is a dependency property.")]
		public LineSeriesStat Statistics
		{
			get { return (LineSeriesStat)GetValue(StatisticsProperty); }
		}
		#endregion

		#region DataBreaking

		/// <summary>
		/// DataBreaking Dependency Property
		/// </summary>
		public static readonly DependencyProperty DataBreakingProperty =
				DependencyProperty.Register("DataBreaking", typeof(DataBreakingOptions), typeof(PointLineSeriesBase),
					new PropertyMetadata((DataBreakingOptions)null, OnDataBreakingPropertyChanged));

		/// <summary>
		/// Gets or sets data breaking options.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets data breaking options. This is a dependency property.")]
		public DataBreakingOptions DataBreaking
		{
			// This getter returns the backing field, not GetValue, so it reflects SetDataBreaking
			// even before the property system updates.
			get { return this.m_dataBreaking; }
			set { this.SetValue(DataBreakingProperty, value); }
		}

		internal static void OnDataBreakingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PointLineSeriesBase series = (PointLineSeriesBase)d;
			DataBreakingOptions newValue = (DataBreakingOptions)e.NewValue;
			if (series.m_dataBreaking == newValue) return;
			series.SetDataBreaking(newValue);
			series.ckvgs(0, null);
		}
		#endregion

		#region PointCount

		/// <summary>
		/// PointCount Dependency Property
		/// </summary>
		public static readonly DependencyProperty PointCountProperty =
				DependencyProperty.Register("PointCount", typeof(int), typeof(PointLineSeriesBase), new PropertyMetadata(0, UserInteractiveObject.ssbrh));

		/// <summary>
		/// Gets point count stored in the Points array.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets point count stored in the Points array. This is a dependency property.")]
		public int PointCount
		{
			get { return (int)GetValue(PointCountProperty); }
		}

		internal override void tsvjy()
		{
			this.SetValue(PointCountProperty, this.m_pointCount);
		}
		#endregion
		#endregion
		#region Construction
		/// <summary>	
		/// Constructs item properly.
		/// </summary>
		protected override void Construct()
		{
			base.Construct();

			// No points.
			this.m_pointCount = 0;

			// Default visualization.
			this.CreateLineStyle();
			this.CreatePointStyle();
			this.CreateTitle();
			this.CreateValueRangePalette();
			this.CreateDataBreaking();

			// Statistic properties
			this.m_stat = new LineSeriesStat();
			// Inverted sentinels let the first real X value replace both the minimum and the
			// maximum.
			this.m_stat.XMin = double.MaxValue;
			this.m_stat.XMax = double.MinValue;

			// Data breaking
			this.m_breakVertex = default(ryebx);

			// Create initial statistics
			this.SetCurrentValue(StatisticsProperty, this.m_stat);
			// The DataBreaking getter reads the field rather than the dependency property, so the
			// property value is kept in sync explicitly.
			this.SetCurrentValue(DataBreakingProperty, this.m_dataBreaking);

			// Create collection.
			this.SeriesEventMarkers = new SeriesEventMarkerCollection();
		}

		/// <summary>
		/// Default settings for line style property, can be overriden
		/// </summary>
		protected virtual void CreateLineStyle()
		{
			// Create default resources.
			if (this.m_lineStyle != null)
				this.m_lineStyle.Dispose();

			// The field is assigned before SetCurrentValue. The change handler then sees an equal
			// value and returns without disposing or recreating the style.
			this.m_lineStyle = new LineStyle(this);
			this.m_lineStyle.m_dWidth = 2.0;
			this.m_lineStyle.m_enumAntiAliasing = LineAntialias.Normal;
			this.m_lineStyle.SetCurrentValue(LineStyle.WidthProperty, this.m_lineStyle.m_dWidth);
			this.m_lineStyle.SetCurrentValue(LineStyle.AntiAliasingProperty, this.m_lineStyle.m_enumAntiAliasing);
			// SetCurrentValue keeps any existing binding on the property.
			SetCurrentValue(LineStyleProperty, m_lineStyle);
		}

		private void CreatePointStyle()
		{
			if (m_pointStyle != null)
				m_pointStyle.Dispose();

			m_pointStyle = new PointShapeStyle(this);
			ChartTools.xjasu(ref m_pointStyle.xmhze, ColorRD.Red, ref m_pointStyle.m_color1UI);
			ChartTools.xjasu(ref m_pointStyle.xmhzf, ColorRD.Black, ref m_pointStyle.m_color2UI);
			m_pointStyle.m_enumLinearGradientDirection = Direction.None;
			m_pointStyle.m_enumShape = Shape.Circle;
			m_pointStyle.m_dHeight = 10.0;
			m_pointStyle.m_dWidth = 10.0;
			m_pointStyle.SetCurrentValue(PointShapeStyle.Color1Property, ExtensionsClass.jdozb(m_pointStyle.xmhze));
			m_pointStyle.SetCurrentValue(PointShapeStyle.Color2Property, ExtensionsClass.jdozb(m_pointStyle.xmhzf));
			m_pointStyle.SetCurrentValue(PointShapeStyle.LinearGradientDirectionProperty, m_pointStyle.m_enumLinearGradientDirection);
			m_pointStyle.SetCurrentValue(PointShapeStyle.ShapeProperty, m_pointStyle.m_enumShape);
			m_pointStyle.SetCurrentValue(PointShapeStyle.HeightProperty, m_pointStyle.m_dHeight);
			m_pointStyle.SetCurrentValue(PointShapeStyle.WidthProperty, m_pointStyle.m_dWidth);
			this.SetCurrentValue(PointStyleProperty, m_pointStyle);
		}

		/// <summary>
		/// Default settings for title property, can be overriden
		/// </summary>
		protected virtual void CreateTitle()
		{
			if (m_title != null)
				m_title.Dispose();

			m_title = new SeriesTitle(this);
			this.SetCurrentValue(TitleProperty, m_title);
		}

		private void CreateValueRangePalette()
		{
			if (m_palette != null)
				m_palette.Dispose();

			m_palette = new ValueRangePalette(this);
			m_palette.m_dMinValue = 0;
			m_palette.SetCurrentValue(ValueRangePalette.StepsProperty, m_palette.m_listSteps);
			this.SetCurrentValue(ValueRangePaletteProperty, m_palette);
			m_palette.m_type = PaletteType.Gradient;
		}

		private void CreateDataBreaking()
		{
			if (m_dataBreaking != null)
				m_dataBreaking.Dispose();

			m_dataBreaking = new DataBreakingOptions(this);
			this.SetCurrentValue(DataBreakingProperty, m_dataBreaking);
		}

		/// <summary>
		/// Frees resources controlled by object.
		/// </summary>
		/// <param name="disposing">If true then managed resources are also disposed.</param>
		protected override void Dispose(bool disposing)
		{
			// Child objects and GPU buffers are released only on the disposing path.
			if (disposing)
			{
				if (m_lineStyle != null) m_lineStyle.Dispose();
				if (this.m_pointSpriteBuffer != null && ExtensionsClass.jdpbu(xmhzi, false) && xmhzi.m_rd != null)
					xmhzi.m_rd.DisposeVertexBuffer(ref this.m_pointSpriteBuffer);

				if (m_pointStyle != null) m_pointStyle.Dispose();
				ExtensionsClass.jdpcf(xmhzi, ref this.m_vertexBufferId);
				m_title?.Dispose();
				m_palette?.Dispose();
				if (m_listSeriesEventMarkers != null)
					ExtensionsClass.jdpbe<SeriesEventMarker>(m_listSeriesEventMarkers);
				m_dataBreaking?.Dispose();
				FreeDrawData(false);
				wwikr();
			}
			// References are dropped on both paths so nothing keeps the children reachable after
			// disposal.
			m_lineStyle = null;
			m_pointSpriteBuffer = null;
			m_pointStyle = null;
			m_vertexBufferId = -1;
			m_title = null;
			m_palette = null;
			m_dataBreaking = null;
			// Forward
			base.Dispose(disposing);
		}

		#endregion
		#region Data management

		/// <summary>
		/// Checks whether the series has points.
		/// </summary>
		internal virtual bool HasPoints() { return m_pointCount > 0; }

		internal override bool wwiko(out string text)
		{
			if (m_title == null)
			{
				text = "";
				return false;
			}
			text = m_title.m_strTitleText;
			return m_bShowInLegendBox;
		}

		internal override ColorRD wwikp()
		{
			return m_title.xmhzk;
		}

		internal override SeriesTitle wwikq()
		{
			return m_title;
		}

		internal override int tsvjt()
		{
			return this.m_pointCount;
		}
		#endregion

		private void SetLineStyle(LineStyle lineStyle)
		{
			// The outgoing style is disposed only when it is being replaced by a different
			// instance.
			if (this.m_lineStyle != null && this.m_lineStyle != lineStyle)
				this.m_lineStyle.Dispose();

			this.m_lineStyle = lineStyle;
			if (this.m_lineStyle != null)
				this.m_lineStyle.yspxo(this);
			else
				CreateLineStyle();
		}

		private void SetPointStyle(PointShapeStyle pointStyle)
		{
			if (this.m_pointStyle != null && this.m_pointStyle != pointStyle)
				this.m_pointStyle.Dispose();

			this.m_pointStyle = pointStyle;
			if (this.m_pointStyle != null)
				this.m_pointStyle.yspxo(this);
			else
				CreatePointStyle();
		}

		private void SetTitle(SeriesTitle title)
		{
			if (this.m_title != null && this.m_title != title)
				this.m_title.Dispose();

			this.m_title = title;
			if (this.m_title != null)
				this.m_title.yspxo(this);
			else
				this.CreateTitle();
		}

		private void SetValueRangePalette(ValueRangePalette palette)
		{
			// The old palette is disposed only when the new one has different steps and the old
			// one has any steps.
			if (this.m_palette != null && this.PaletteStepsDiffer(palette) && this.m_palette.m_listSteps.Count > 0)
				this.m_palette.Dispose();

			this.m_palette = palette;
			if (this.m_palette != null)
				this.m_palette.yspxo(this);
			else
				this.CreateValueRangePalette();

			// m_palette is never null here, because a null argument was replaced by a default
			// palette above.
			this.m_palette.kjwon();
		}

		/// <summary>
		/// A missing step list on either palette counts as different, as does a different count.
		/// Otherwise steps are compared position by position with !=.
		/// </summary>
		private bool PaletteStepsDiffer(ValueRangePalette palette)
		{
			if (palette != null && palette.m_listSteps != null && this.m_palette.m_listSteps != null)
			{
				if (this.m_palette.m_listSteps.Count == palette.m_listSteps.Count)
				{
					for (int i = 0; i < this.m_palette.m_listSteps.Count; i++)
					{
						if (this.m_palette.m_listSteps[i] != palette.m_listSteps[i])
							return true;
					}

					return false;
				}

				return true;
			}

			return true;
		}

		private void SetDataBreaking(DataBreakingOptions dataBreaking)
		{
			if (this.m_dataBreaking != null && this.m_dataBreaking != dataBreaking)
				this.m_dataBreaking.Dispose();

			this.m_dataBreaking = dataBreaking;
			if (this.m_dataBreaking != null)
				this.m_dataBreaking.yspxo(this);
			else
				this.CreateDataBreaking();
		}

		#region Drawdata management
		/// <summary>
		/// Makes series drawdata free.
		/// </summary>
		/// <param name="keepTitle">Forwarded to the base class and to the series event markers.</param>
		internal override void FreeDrawData(bool keepTitle = false)
		{
			// Forward.
			base.FreeDrawData(keepTitle);

			// Dispose title drawdata
			if (this.m_title != null)
				this.m_title.FreeDrawData();

			// Dispose line and points drawdata
			ExtensionsClass.jdpbf<ryect>(m_lineHitAreas);
			ExtensionsClass.jdpbf<DrawData>(m_lineDrawDatas);
			ExtensionsClass.jdpbf<ryect>(m_pointHitAreas);
			ExtensionsClass.jdpbf<DrawData>(m_pointDrawDatas);
			DrawData.DisposeAndNull(ref m_lineDrawData);
			DrawData.DisposeAndNull(ref m_pointsDrawData);
			m_pointStyle?.htjpt();
			// MinValue marks that nothing has been drawn yet, so the next update starts from the
			// beginning.
			m_lastUpdateX = double.MinValue;
			this.m_lineScrollShift = 0;
			this.m_pointsScrollShift = 0;
			// Both flags are set so the next update rebuilds line and point draw data from
			// scratch.
			this.m_aHasPointsChangedSinceLastDrawdataUpdate[0] = true;
			this.m_aHasPointsChangedSinceLastDrawdataUpdate[1] = true;
			m_lineVertexCount = 0;
			m_pointVertexCount = 0;
			this.m_lastDrawnX = double.MinValue;
			this.m_drawStartIndex = 0;
			this.m_drawEndIndex = 0;
			this.m_lastDrawnIndex = -1;
			this.m_lastDataIndex = -1;
			this.m_scrollRemainder = 0;
			this.m_drawDataReady = false;

			// Release PointSprites if created
			if (m_pointSpriteBuffer != null)
			{
				if (ExtensionsClass.jdpbu(xmhzi, false) && xmhzi.m_rd != null)
					xmhzi.m_rd.DisposeVertexBuffer(ref m_pointSpriteBuffer);

				m_pointSpriteBuffer = null;
			}

			if (this.m_breakParts != null)
				this.m_breakParts.Clear();
			if (this.m_sweepBreakParts != null)
				this.m_sweepBreakParts.Clear();
			// A negative id means no vertex buffer is allocated.
			if (0 <= this.m_vertexBufferId)
				ExtensionsClass.jdpcf(xmhzi, ref this.m_vertexBufferId);

			this.m_scrollRemainder = 0;

			// Statistics.
			this.m_stat.PointCount = this.m_pointCount;
			this.m_stat.VisiblePointCount = 0;
			this.m_stat.VisibleXMax = double.MinValue;
			this.m_stat.VisibleXMin = double.MaxValue;
			this.m_stat.VisibleYMax = double.MinValue;
			this.m_stat.VisibleYMin = double.MaxValue;
			this.m_stat.StatDataValid = false;

			// Clear seriesmarker drawdatas.
			if (this.m_listSeriesEventMarkers != null)
				foreach (SeriesEventMarker marker in this.m_listSeriesEventMarkers)
					marker.FreeDrawData(keepTitle);

			// Outdate mouse tracking indexes.
			this.m_trackedPointIndex = -1;
		}
		#endregion

		#region Coordinate generation
		internal virtual List<PointFloat[]> CreateLineCoordinates(double xMin, double xMax, int graphLeft, int graphRight, int graphTop, int graphBottom, double yMin, int pageIndex, double yMax, bool createIndices, out List<int[]> partIndices, bool clip = true)
		{
			int[] dataIndices;
			return this.CreateLineCoordinates(xMin, xMax, graphLeft, graphRight, graphTop, graphBottom, yMin, pageIndex, yMax, out dataIndices, createIndices, out partIndices, clip);
		}

		internal virtual List<PointFloat[]> CreateLineCoordinates(double xMin, double xMax, int graphLeft, int graphRight, int graphTop, int graphBottom, double yMin, int pageIndex, double yMax, out int[] dataIndices, bool createIndices, out List<int[]> partIndices, bool clip = true)
		{
			// NOP for not implemented types.
			dataIndices = new int[0];
			partIndices = null;
			return null;
		}

		internal virtual PointFloat[] CreatePointCoordinates
			(
				double xMin,
				double xMax,
				int graphLeft,
				int graphRight,
				int graphTop,
				int graphBottom,
				double yMin,
				int pageIndex,
				double yMax,
				out int[] dataIndices
			)
		{
			// NOP for values not overriden.
			dataIndices = new int[0];
			return null;
		}

		internal virtual PointFloat[] CreatePointCoordinates
			(
				double xMin,
				double xMax,
				int graphLeft,
				int graphRight,
				int graphTop,
				int graphBottom,
				double yMin,
				int pageIndex,
				double yMax
			)
		{
			int[] nulloval = new int[0];
			return this.CreatePointCoordinates(xMin, xMax, graphLeft, graphRight, graphTop, graphBottom, yMin, pageIndex, yMax, out nulloval);
		}

		/// <summary>Determines y minimum and maximum for given x range.</summary>
		/// <param name="yMin">[out] Stores found minimum y value.</param>
		/// <param name="yMax">[out] Stores found maximum y value.</param>
		/// <param name="xRangeMin">Minimum value of x range.</param>
		/// <param name="xRangeMax">Maximum value of x range.</param>
		/// <param name="ignoreZeros">Whether zeros (even negative) should be ignored as y.</param>
		/// <returns>True if data points for the range are available, false otherwise</returns>
		public virtual bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax, bool ignoreZeros)
		{
			// NOP for values not overriden.
			yMin = yMax = 0;
			return false;
		}

		/// <summary>	
		/// Determines y minimum and maximum for given x range, ignoring a special value.
		/// </summary>
		/// <param name="yMin">[out] Stores found minimum y value.</param>
		/// <param name="yMax">[out] Stores found maximum y value.</param>
		/// <param name="xRangeMin">Minimum value of x range.</param>
		/// <param name="xRangeMax">Maximum value of x range.</param>
		/// <param name="dIgnoreValue">Value to be ignored.</param>
		/// <returns>True if data points for the range were determined, false otherwise.</returns>
		public virtual bool GetMinMaxFromXRangeIgnoreValue(out double yMin, out double yMax, double xRangeMin, double xRangeMax, double dIgnoreValue)
		{
			// NOP for values not overriden.
			yMin = yMax = 0;
			return false;
		}
		#endregion

		#region Methods
		internal override void wwikr()
		{
			// Dispose render data.
			base.wwikr();
			DrawData.DisposeAndNull(ref m_lineRenderData);
			DrawData.DisposeAndNull(ref m_pointsRenderData);
		}

		/// <summary>
		/// Resets/clears existing series data and does required initializations too.
		/// </summary>
		public override void Clear()
		{
			FreeDrawData(false);
		}

		/// <summary>
		/// Finds the data point nearest to given axis values.
		/// </summary>
		internal bool FindNearestPoint(double x, double y, out double nearestX, out double nearestY, out int nearestIndex, PointsType pointsType, SeriesPoint[] points, SeriesErrorPoint[] errorPoints)
		{
			nearestIndex = -1;
			nearestX = 0;
			nearestY = 0;
			// The arrays passed in must hold at least m_pointCount entries.
			int count = m_pointCount;
			if (xmiaq == null || xmiar == null || xmhzi == null || xmhzi.m_viewXY == null)
				return false;

			if (xmiaq.m_scaleType == ScaleType.Linear && xmiar.m_scaleType == ScaleType.Linear)
			{
				// Compare distances in pixels scaled from the axis values.
				double minDistance = double.MaxValue;
				// Both deltas are converted to pixels so that X and Y distances are comparable
				// regardless of axis units. For example, a 500-pixel-wide graph over an X range of
				// 0..10 gives 50 pixels per unit.
				double xScale = (double)(xmhzi.rdxkc - xmhzi.m_viewXY.m_margins.Left - xmhzi.m_viewXY.m_margins.Right) / (xmiaq.m_dMaximum - xmiaq.m_dMinimum);
				float segmentTop, segmentHeight;
				xmiar.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
				double yScale = segmentHeight / (xmiar.m_dMaximum - xmiar.m_dMinimum);
				if (pointsType == PointsType.Points)
				{
					for (int i = 0; i < count; i++)
					{
						double dx = (points[i].X - x) * xScale;
						double dy = (points[i].Y - y) * yScale;
						// Squared distance is enough for comparison and avoids a square root per
						// point.
						double distance = dx * dx + dy * dy;
						// Strict less-than keeps the first point when two distances are equal.
						if (distance < minDistance)
						{
							minDistance = distance;
							nearestIndex = i;
						}
					}
				}
				else
				{
					for (int i = 0; i < count; i++)
					{
						double dx = (errorPoints[i].X - x) * xScale;
						double dy = (errorPoints[i].Y - y) * yScale;
						double distance = dx * dx + dy * dy;
						if (distance < minDistance)
						{
							minDistance = distance;
							nearestIndex = i;
						}
					}
				}
			}
			else
			{
				// Compare distances in screen coordinates.
				float xCoord = xmiaq.ValueToCoord(x, true);
				float yCoord = xmiar.kwhvt(y);
				float minDistance = float.MaxValue;
				float pointX = 0;
				float pointY = 0;
				for (int i = 0; i < count; i++)
				{
					if (pointsType == PointsType.Points)
					{
						pointX = xmiaq.ValueToCoord(points[i].X, true);
						pointY = xmiar.kwhvt(points[i].Y);
					}
					else
					{
						pointX = xmiaq.ValueToCoord(errorPoints[i].X, true);
						pointY = xmiar.kwhvt(errorPoints[i].Y);
					}
					float dx = pointX - xCoord;
					float dy = pointY - yCoord;
					float distance = dx * dx + dy * dy;
					if (distance < minDistance)
					{
						minDistance = distance;
						nearestIndex = i;
					}
				}
			}

			// nearestIndex stays -1 when the count is zero, and the outputs then remain 0.
			if (nearestIndex >= 0)
			{
				if (pointsType == PointsType.Points)
				{
					nearestX = points[nearestIndex].X;
					nearestY = points[nearestIndex].Y;
				}
				else
				{
					nearestX = errorPoints[nearestIndex].X;
					nearestY = errorPoints[nearestIndex].Y;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Series specific point hit testing.
		/// </summary>
		/// <param name="x">X coordinate of the point</param>
		/// <param name="y">Y coordinate of the point</param>
		/// <param name="useDIP">Whether coordinates are in DIPs (device independent pixels) or not, default is false</param>
		/// <returns>If the specified position is over the series or not.</returns>
		public override bool IsPositionOver(int x, int y, bool useDIP = false)
		{
			// Unable to hit if things are not initialized.
			if (xmhzi == null || xmhzi.m_rd == null)
				return false;

			// Convert to DIPs if needed
			if (useDIP)
				UserInteractiveObject.ssbrd(ref x, ref y);

			// Check this first for basic optimization.
			if (!eyyka(x, y, xmiaq))
				return false;

			// Line hit areas are tested before draw datas; the first hit wins.
			if (m_bLineVisible)
			{
				for (int i = 0; i < this.m_lineHitAreas.Count; i++)
					if (this.m_lineHitAreas[i].axnrz(x, y, xmhzi.m_rd))
						return true;

				for (int i = 0; i < this.m_lineDrawDatas.Count; i++)
				{
					DrawData drawData = this.m_lineDrawDatas[i];
					if (xmhzi.m_rd.IsMouseOverDrawData(drawData, x, y))
						return true;
				}
			}

			if (m_bPointsVisible)
			{
				// In such a case, testing is handled using points array
				if (m_pointsOptimization == PointsRenderOptimization.LotsOfPixels)
				{
					if (m_pixelMap != null && m_pixelMap.Length != 0)
					{
						// Translate from the graph coordinate system
						y -= (int)m_pixelMapOrigin.Y;
						x -= (int)m_pixelMapOrigin.X;

						// Convert 2D index to 1D
						int index = y * m_pixelMapWidth + x;

						// Out of index checking
						if (0 > y || 0 > x || m_pixelMapWidth <= x || m_pixelMap.Length <= index)
							return false;

						// Return current value
						return m_pixelMap[index];
					}
				}
				else
				{
					for (int i = 0; i < this.m_pointHitAreas.Count; i++)
						if (this.m_pointHitAreas[i].axnrz(x, y, xmhzi.m_rd))
							return true;

					for (int i = 0; i < this.m_pointDrawDatas.Count; i++)
					{
						DrawData drawData = this.m_pointDrawDatas[i];
						if (xmhzi.m_rd.IsMouseOverDrawData(drawData, x, y))
							return true;
					}
				}
			}

			// Nothing was hit
			return false;
		}

		/// <summary>
		/// Gets minimum and maximum X value.
		/// </summary>
		public virtual bool GetXMinMax(out double xMin, out double xMax)
		{
			// NOP for values not overriden.
			xMin = xMax = 0;
			return false;
		}

		/// <summary>
		/// Sets correct cursor style when cursor is over the object.
		/// </summary>
		public override void SetProperCursor()
		{
			if (this.xmhzw == InteractionState.Selecting)
			{
				if (this.m_bDisableDragging)
					SetChartCursor(MouseCursors.Default);
				else
					SetChartCursor(MouseCursors.Hand);
			}
			else if (this.xmhzw == InteractionState.Drag)
			{
				// Use MouseCursors.No only when drag-drop cursor is not already set.
				if (this.xmhzi.Cursor != MouseCursors.DragDrop)
					SetChartCursor(MouseCursors.No);
			}
			else
				SetChartCursor(MouseCursors.Default);
		}
		#endregion

		#region Serialization
		/// <summary>
		/// Deserialization runs neither constructors nor field initializers. Every non-serialized
		/// field that needs a value other than its default must therefore be set again here.
		/// </summary>
		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			// Series should never restore with stale data.
			this.m_pointCount = 0;

			m_pointStyle.htjpo();
			this.m_breakVertex = default(ryebx);
			this.ResetNonSerializedState();
		}

		private void ResetNonSerializedState()
		{
			this.m_trackedPointIndex = -1;
			this.m_trackedPartIndex = -1;
			this.m_lastDrawnIndex = -1;
			this.m_prevAxisMin = double.PositiveInfinity;
			this.m_prevAxisMax = double.PositiveInfinity;
			this.m_lastDataIndex = -1;
			this.m_firstUpdate = true;
			this.m_coordXMin = float.MaxValue;
			this.m_coordXMax = float.MinValue;
			this.m_coordYMin = float.MaxValue;
			this.m_coordYMax = float.MinValue;
			this.m_bEnableCursorTracking = true;

			// Lines and points
			this.m_breakParts = new List<ryeby<ryebx>>();
			this.m_sweepBreakParts = new List<ryeby<ryebx>>();
			this.m_lineHitAreas = new List<ryect>();
			this.m_lineDrawDatas = new List<DrawData>();
			this.m_pointHitAreas = new List<ryect>();
			this.m_pointDrawDatas = new List<DrawData>();

			this.m_vertexBufferId = -1;
			this.m_pixelMapOrigin = new PointFloat();

			// The lock object is non-serialized and would otherwise be null after deserialization.
			this.m_lockCursorResolverData = new object();
			this.m_cursorPartIndex = -1;
		}
		#endregion

		#region Change notification
		/// <summary>
		/// Base class method for all point listChange methods.
		/// </summary>
		protected virtual void ItemListChanged(object sender, ListChangedEventArgs e)
		{
			this.yspxn(this, sender, 0, "");
		}

		internal override void yspxn(object sender, object source, uint flags, string info)
		{
			// DataBreaking
			if (source == this.m_dataBreaking)
				this.FreeDrawData(false);

			// Forward.
			base.yspxn(sender, source, flags, info);
		}

		internal override bool yspxo(IChartNodeInt parent)
		{
			bool changed = base.yspxo(parent);

			// A missing child is recreated with defaults instead of being reported as a change.
			if (this.m_lineStyle == null)
				this.CreateLineStyle();
			else
				changed |= this.m_lineStyle.yspxo(this);

			if (this.m_pointStyle == null)
				this.CreatePointStyle();
			else
				changed |= this.m_pointStyle.yspxo(this);

			if (this.m_title == null)
				this.CreateTitle();
			else
				changed |= this.m_title.yspxo(this);

			if (this.m_palette == null)
				this.CreateValueRangePalette();
			else
				changed |= this.m_palette.yspxo(this);

			if (this.m_dataBreaking == null)
				this.CreateDataBreaking();
			else
				changed |= this.m_dataBreaking.yspxo(this);

			if (this.m_listSeriesEventMarkers != null)
			{
				foreach (SeriesEventMarker marker in this.m_listSeriesEventMarkers)
					if (marker != null)
						changed |= marker.yspxo(this);

				// Special case: need to track the count of markers.
				int markerCount = this.m_listSeriesEventMarkers.Count;
				if (this.m_eventMarkerCount != markerCount)
				{
					changed = true;
					this.m_eventMarkerCount = markerCount;
				}
			}

			return changed;
		}
		#endregion

		#region Array of the different colors and shapes per point
		/// <summary>	
		/// Handler for the <see cref="CustomLinePointColoringAndShaping"/> event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the CustomLinePointColoringAndShaping event.")]
		public delegate void CustomLinePointColoringAndShapingEventHandler(object sender, CustomLinePointColoringAndShapingEventArgs e);

		/// <summary>	
		/// Occurs when the Line series point are being added to the chart.
		/// This enables custom coloring and shaping of the points before drawing
		/// </summary>
		[Description("Custom line coloring and shaping.")]
		[field: NonSerialized]
		public event CustomLinePointColoringAndShapingEventHandler CustomLinePointColoringAndShaping;

		internal bool IsCustomColoringEnabled()
		{
			return this.CustomLinePointColoringAndShaping != null;
		}

		internal int[] ApplyCustomColoringAndShaping(ref PointFloat[] coords, int sweepPageIndex, bool canModifyCoords, bool canModifyColors, ref int[] dataPointIndices)
		{
			// Early exit.
			if (coords == null || coords.Length == 0)
				return null;

			// Optimize.
			CustomLinePointColoringAndShapingEventHandler handler = this.CustomLinePointColoringAndShaping;
			if (handler != null)
			{
				int count = coords.Length;
				int[] colors = new int[count];
				PointFloat[] eventCoords = new PointFloat[count];

				// Read DPI factors if the chart exists
				float dpiFactorX = 1, dpiFactorY = 1;
				if (xmhzi != null)
				{
					dpiFactorX = DpiHelper.DpiXFactor;
					dpiFactorY = DpiHelper.DpiYFactor;
				}

				// Load points and colors.
				for (int i = 0; i < count; i++)
				{
					// The handler receives coordinates divided by the DPI factor, and they are
					// multiplied back afterwards. For example, with a factor of 1.25 a 125-pixel
					// coordinate is shown to the handler as 100.
					eventCoords[i].X = (coords[i].X / dpiFactorX);
					eventCoords[i].Y = (coords[i].Y / dpiFactorY);
					// Every point starts with the line color, so a handler that changes only some
					// colors leaves the rest as plain line color.
					colors[i] = this.LineStyle.xmhzu;
				}

				// Create event args.
				CustomLinePointColoringAndShapingEventArgs args = new CustomLinePointColoringAndShapingEventArgs();
				args.CanModifyColors = canModifyColors;
				args.CanModifyCoords = canModifyCoords;
				args.Colors = colors;
				args.Coords = eventCoords;
				args.Series = this;
				args.SweepPageIndex = sweepPageIndex;
				args.DataPointIndices = dataPointIndices;
				args.HasDataPointIndices = dataPointIndices != null;

				// Send event.
				handler(this, args);

				// Read changes after event.
				eventCoords = args.Coords;
				colors = args.Colors;
				int newCount = eventCoords.Length;
				// A handler may replace Coords with an array of another length; coords is then
				// reallocated. With the same length, the caller's array is overwritten in place.
				if (count != newCount)
					coords = new PointFloat[newCount];

				for (int i = 0; i < newCount; i++)
				{
					coords[i].X = (eventCoords[i].X * dpiFactorX);
					coords[i].Y = (eventCoords[i].Y * dpiFactorY);
				}

				// The colors returned are whatever array the handler left in args, which may
				// differ in length from the coordinates.
				return colors;
			}
			else
				return null;
		}
		#endregion

		#region Data breaking
		internal bool IsDataBreakingEnabled() { return m_dataBreaking != null && m_dataBreaking.m_bEnabled; }

		/// <summary>
		/// Removes data breaking part states that have scrolled out if X scroll mode is used.
		/// </summary>
		internal void RemoveScrolledBreakParts(AxisX axisX, double xValue)
		{
			float coord = axisX.fpfkv(xValue, false, null);
			if (this.m_breakParts != null && 0 < this.m_breakParts.Count)
			{
				// [1] Find index of the first element to not remove.
				int count = this.m_breakParts.Count - 1;
				// Walk back from the last part while the coordinate lies inside each part's range.
				// For example, with five parts where only the last two contain the coordinate,
				// count stops at 2 and becomes 3 below, so parts 3 and 4 are kept.
				for (; 0 <= count && this.m_breakParts[count].pkrmp <= coord && coord <= this.m_breakParts[count].pkrmq; count--) { }
				// count now holds how many leading parts to drop. It is 0 when every part contains
				// the coordinate, and equals Count when the last part does not; neither case
				// removes anything.
				count++;
				// [2] Remove elements.
				if (0 < count && count < this.m_breakParts.Count)
				{
					// Move the kept tail to the front, then cut the same number of entries off the
					// end, so the list keeps its order.
					for (int i = count; i < this.m_breakParts.Count; i++)
						this.m_breakParts[i - count] = this.m_breakParts[i];
					this.m_breakParts.RemoveRange(this.m_breakParts.Count - count, count);
				}
			}
			// Sweep parts are never kept across a scroll; they are rebuilt from scratch.
			if (this.m_sweepBreakParts != null)
				this.m_sweepBreakParts.Clear();
		}

		/// <summary>
		/// Returns the part whose X range contains x. Otherwise it returns the part with the
		/// nearest range edge, or -1 with listIndex -1 when the chosen list is empty.
		/// </summary>
		internal virtual int FindBreakPartIndex(float x, out int listIndex)
		{
			// Track best distance.
			float nearestDistance = float.MaxValue;
			int nearestIndex = -1;

			// Check which list should be used.
			listIndex = xmiaq.fpfkq(x);

			// Find out correct data breaking state to use
			if (listIndex == 0)
			{
				// Find correct part
				for (int i = 0; i < this.m_breakParts.Count; i++)
				{
					// Check if in range if this is the case no need to check distance
					if (this.m_breakParts[i].pkrmp <= x && x <= this.m_breakParts[i].pkrmq)
						return i;
					else
					{
						// Track nearest break part.
						TrackNearest(this.m_breakParts[i].pkrmp - x, i);
						TrackNearest(this.m_breakParts[i].pkrmq - x, i);
					}
				}
			}
			else
			{
				// Find correct part
				for (int i = 0; i < this.m_sweepBreakParts.Count; i++)
				{
					// Check if in range if this is the case no need to check distance
					if (this.m_sweepBreakParts[i].pkrmp <= x && x <= this.m_sweepBreakParts[i].pkrmq)
						return i;
					else
					{
						// Track nearest break part.
						TrackNearest(this.m_sweepBreakParts[i].pkrmp - x, i);
						TrackNearest(this.m_sweepBreakParts[i].pkrmq - x, i);
					}
				}
			}

			// Return nearest index if match was not found, otherwise -1.
			if (0 <= nearestIndex)
				return nearestIndex;
			else
			{
				listIndex = -1;
				return -1;
			}

			void TrackNearest(float distance, int index)
			{
				// Only the absolute edge distance matters, so the side of the part is ignored.
				if (distance < 0f)
					distance = -distance;
				if (distance < nearestDistance)
				{
					nearestDistance = distance;
					nearestIndex = index;
				}
			}
		}

		/// <summary>
		/// Gets index of the hit area matching the current X axis state, creating it when needed.
		/// </summary>
		/// <returns>Index of the hit area, or -1 if there is no X axis.</returns>
		internal virtual int GetHitAreaIndex()
		{
			if (this.xmiaq == null)
				return -1;

			// Select list depending on current scroll mode
			if (this.xmiaq.m_enumScrollMode != AxisXScrollMode.NoScrolling)
			{
				// Create new hit area for scrolling view.
				if (this.m_bLineVisible && this.m_lineHitAreas.Count < 1)
					this.m_lineHitAreas.Add(new ryect(this.xmiaq.xmjos));

				// Create new hit area for scrolling view.
				if (this.m_bPointsVisible && this.m_pointHitAreas.Count < 1)
					this.m_pointHitAreas.Add(new ryect(this.xmiaq.xmjos));

				return 0;
			}

			// [1] Search for match range.
			int matchIndex = -1;
			if (0 < this.m_lineHitAreas.Count)
			{
				for (int i = 0; i < this.m_lineHitAreas.Count; i++)
				{
					if (this.m_lineHitAreas[i].axnry(this.xmiaq.xmjos))
					{
						matchIndex = i;
						break;
					}
				}
			}
			if (matchIndex < 0)
			{
				for (int i = 0; i < this.m_pointHitAreas.Count; i++)
				{
					if (this.m_pointHitAreas[i].axnry(this.xmiaq.xmjos))
					{
						matchIndex = i;
						break;
					}
				}
			}
			// [2] Create new hit areas if match was not found.
			if (matchIndex < 0)
			{
				// Both lists grow together so the new index is valid for both.
				this.m_lineHitAreas.Add(new ryect(this.xmiaq.xmjos));
				this.m_pointHitAreas.Add(new ryect(this.xmiaq.xmjos));
				matchIndex = this.m_lineHitAreas.Count - 1;
			}

			// [3] Fill hit area lists up to the matched index.
			if (this.m_bLineVisible)
				while (this.m_lineHitAreas.Count < matchIndex + 1)
				{
					this.m_lineHitAreas.Add(new ryect(this.xmiaq.xmjos));
				}

			if (this.m_bPointsVisible)
				while (this.m_pointHitAreas.Count < matchIndex + 1)
				{
					this.m_pointHitAreas.Add(new ryect(this.xmiaq.xmjos));
				}

			// [4] Return index of the match.
			return matchIndex;
		}
		#endregion

		#region IDataReader
		int IDataReader.tsvkb()
		{
			return this.m_pointCount;
		}
		#endregion

		/// <summary>
		/// Reset statistics and X max value if point with visible x value is found starting from given index and going backwards to the beginning.
		/// </summary>
		internal void UpdateVisibleStatistics(IDataReader reader, ref double yMin, ref double yMax, int lastVisibleIndex)
		{
			// A valid previous result seeds the Y range, so an incremental update extends it
			// instead of starting over.
			if (this.m_stat.StatDataValid)
			{	// Use breaked update or is first time update after clear
				yMin = this.m_stat.VisibleYMin;
				yMax = this.m_stat.VisibleYMax;
			}
			if (lastVisibleIndex >= 0)
			{
				this.m_stat.VisibleXMax = reader.veldw(lastVisibleIndex);
				this.m_stat.StatDataValid = true;
			}
			else
			{
				this.m_stat.StatDataValid = false;
				yMin = double.MaxValue;
				yMax = double.MinValue;
			}
		}

		/// <summary>
		/// Moves coordinates of all data break parts by given amount in X direction.
		/// </summary>
		/// <param name="listIndex">Indicates over which list to iterate.</param>
		/// <param name="shift">Amount to shift X coordinate.</param>
		internal void ShiftBreakPartsX(int listIndex, float shift)
		{
			// A zero shift would change nothing, so skip the walk over every vertex.
			if (shift == 0)
				return;

			List<ryeby<ryebx>> parts = null;
			if (listIndex == 0)
				parts = this.m_breakParts;
			else
				parts = this.m_sweepBreakParts;

			if (parts != null && 0 < parts.Count)
			{
				for (int i = 0; i < parts.Count; i++)
				{
					for (int j = 0; j < parts[i].pkrmr.Length; j++)
					{
						parts[i].pkrmr[j].tvklh += shift;
					}
					// The part's range ends move with its vertices, so FindBreakPartIndex and the
					// scans keep matching the shifted geometry.
					parts[i].pkrmp += shift;
					parts[i].pkrmq += shift;
				}
			}
		}

		/// <summary>
		/// Moves data point indices of all data break parts by given amount and removes vertices whose index becomes negative.
		/// </summary>
		/// <param name="shift">Amount to shift the indices.</param>
		internal void ShiftBreakPartIndices(int shift)
		{
			if (shift == 0)
				return;

			if (this.m_breakParts != null && 0 < this.m_breakParts.Count)
			{
				for (int i = 0; i < this.m_breakParts.Count; i++)
				{
					int removeCount = 0;
					for (int j = 0; j < this.m_breakParts[i].pkrmr.Length; j++)
					{
						this.m_breakParts[i].pkrmr[j].tvkln += shift;
						if (this.m_breakParts[i].pkrmr[j].tvkln < 0)
							removeCount++;
					}
					if (0 < removeCount)
					{	// Need to remove some points.
						// The removed vertices are taken from the front. This assumes indices rise
						// along the array, so only leading vertices can go negative after the
						// shift.
						int newLength = this.m_breakParts[i].pkrmr.Length - removeCount;
						// Array.Copy handles the overlapping source and destination correctly, and
						// the resize then drops the duplicated tail.
						Array.Copy(this.m_breakParts[i].pkrmr, removeCount, this.m_breakParts[i].pkrmr, 0, newLength);
						Array.Resize(ref this.m_breakParts[i].pkrmr, newLength);
					}
				}
			}
			if (this.m_sweepBreakParts != null && 0 < this.m_sweepBreakParts.Count)
			{
				for (int i = 0; i < this.m_sweepBreakParts.Count; i++)
				{
					int removeCount = 0;
					for (int j = 0; j < this.m_sweepBreakParts[i].pkrmr.Length; j++)
					{
						this.m_sweepBreakParts[i].pkrmr[j].tvkln += shift;
						if (this.m_sweepBreakParts[i].pkrmr[j].tvkln < 0)
							removeCount++;
					}
					if (0 < removeCount)
					{	// Need to remove some points.
						// Same front-trimming rule as for the normal break parts.
						int newLength = this.m_sweepBreakParts[i].pkrmr.Length - removeCount;
						Array.Copy(this.m_sweepBreakParts[i].pkrmr, removeCount, this.m_sweepBreakParts[i].pkrmr, 0, newLength);
						Array.Resize(ref this.m_sweepBreakParts[i].pkrmr, newLength);
					}
				}
			}
		}

		/// <summary>
		/// Virtual function for line series point hit logic, does nothing for base class.
		/// </summary>
		internal virtual PointDouble2D GetNearestDataPoint(int x, int y, out PointFloat coord)
		{
			coord = new PointFloat(float.NaN, float.NaN);
			return new PointDouble2D(double.NaN, double.NaN);
		}

		internal override string tyqkf()
		{
			if (m_title == null)
				return "";
			else
				return m_title.m_strTitleText;
		}

		internal override ColorRD veldv()
		{
			if (this.m_bUsePalette && this.m_palette != null)
			{
				Color paletteColor;
				m_palette.GetColorByValue(m_trackedYValue, out paletteColor);
				return ExtensionsClass.jdoza(paletteColor);
			}
			else if (HasCustomColoring() && this.m_trackedPointIndices != null)
			{	// GRADIENT mapping.
				// Find correct point.
				int colorIndex = 0;
				for (int i = 0; i < this.m_trackedPointIndices.Length; i++)
				{
					if (this.xmiyq == this.m_trackedPointIndices[i])
					{
						colorIndex = i;
						break;
					}
				}
				// Find matching part.
				if (0 <= this.xmiyq)
				{
					// Get color of the point.
					ColorRD color = (ColorRD)this.m_trackedColors[colorIndex];
					ColorRD nextColor = color;
					// Find out next point.
					if (colorIndex < this.m_trackedColors.Length - 1)
						nextColor = (ColorRD)this.m_trackedColors[colorIndex + 1];
					// Return gradient.
					return color.CalculateGradient(nextColor, (double)(this.xmiyr * 100f));
				}
				else
					// Return color of matching point.
					return (ColorRD)this.m_trackedColors[colorIndex];
			}
			else
				return this.m_lineStyle.xmhzk;
		}

		/// <summary>
		/// Returns the last vertex whose X is at or before x in drawing direction. For X values 0,
		/// 10, 20, 30 and x = 15 the search goes mid 2 → high 1, mid 1 → low 1, and returns 1. The
		/// array must hold at least one vertex.
		/// </summary>
		private int FindVertexIndex(float x, ryebx[] vertices)
		{
			if (vertices == null) return -1;

			// Binary search for x.
			int high = vertices.Length - 1;
			int low = 0;
			if (this.xmiaq.m_bReversed)
			{
				// With a reversed axis, X coordinates fall along the array, so the comparison is
				// mirrored.
				while (low != high)
				{
					// Rounding the middle up is required: with low = high - 1, rounding down would
					// leave low unchanged and the loop would never end.
					int middle = (int)Math.Ceiling(((double)low + high) / 2);
					// Should move to right part.
					if (x <= vertices[middle].tvklh)
						low = middle;
					else
						high = middle - 1;
				}
			}
			else
			{
				while (low != high)
				{
					int middle = (int)Math.Ceiling(((double)low + high) / 2);
					// Should move to left part.
					if (x < vertices[middle].tvklh)
						high = middle - 1;
					else
						low = middle;
				}
			}
			return low;
		}

		internal void ResolveValuesThroughScaleBreak(bool throughScaleBreak, ref PointFloat coord, float rangeBegin, float rangeEnd, out double xValue, out double yValue)
		{
			if (throughScaleBreak)
			{	// Using scale break information to find correct actual axes values.
				ClipArea clipArea;
				// A position inside the break itself has no axis value, so NaN is returned.
				if (this.tyqkj(coord, out clipArea))
				{	// Is inside scale break.
					coord.X = float.NaN;
					coord.Y = float.NaN;
					xValue = double.NaN;
					yValue = double.NaN;
				}
				else
				{	// Is outside scale break.
					double rangeBeginValue, rangeEndValue;
					xmiaq.fpfky((int)rangeBegin, out rangeBeginValue, false);
					xmiaq.fpfky((int)rangeEnd, out rangeEndValue, false);
					// With a reversed axis the pixel order is opposite to the value order, so the
					// range ends are swapped before the breaks are looked up.
					if (xmiaq.m_bReversed)
						Tools.Swap(ref rangeBeginValue, ref rangeEndValue);

					// Get scale break
					double breaksMin, breaksMax;
					List<ScaleBreak> scaleBreaks = this.xmiaq.fpflq(rangeBeginValue, rangeEndValue, out breaksMin, out breaksMax, false);
					if (scaleBreaks != null && 0 < scaleBreaks.Count)
					{	// Find exact points.
						// Only the first break found in the range is used.
						ScaleBreak scaleBreak = scaleBreaks[0];
						float breakBegin = xmiaq.fpfku(scaleBreak.m_dBegin, false, null);
						float breakEnd = xmiaq.fpfku(scaleBreak.m_dEnd, false, null);
						if (xmiaq.m_bReversed)
						{
							float width = breakBegin - breakEnd;
							// Linear interpolation across the break. For example, a break drawn
							// from pixel 100 to 120 with coord.X at 110 gives a ratio of 0.5, so
							// xValue is m_dBegin plus half of xmjqu.
							float ratio = (breakBegin - coord.X) / width;
							xValue = scaleBreak.m_dBegin + (ratio * scaleBreak.xmjqu);
						}
						else
						{
							float width = breakEnd - breakBegin;
							float ratio = (coord.X - breakBegin) / width;
							xValue = scaleBreak.m_dBegin + (ratio * scaleBreak.xmjqu);
						}
						xmiar.kwhvm(coord.Y, out yValue);
					}
					else
					{
						// Point outside all scale breaks.
						coord.X = float.NaN;
						coord.Y = float.NaN;
						xValue = double.NaN;
						yValue = double.NaN;
					}
				}
			}
			else
			{
				// Normal case.
				xValue = double.NaN;
				yValue = double.NaN;
				// A NaN rangeEnd means no nearest point was found, and both values stay NaN.
				if (!float.IsNaN(rangeEnd))
				{
					xmiaq.fpfky((int)coord.X, out xValue, false);
					xmiar.kwhvm(coord.Y, out yValue);
				}
			}
		}

		#region IDataCursor interface
		PointDouble2D IDataCursor<PointDouble2D>.GetNearestDataPoint(PointFloat position, DataCursor.DataCursor cursor, out PointFloat nearestCoord, out float distance)
		{
			// Mouse position is always valid even though search may fail.
			distance = float.MaxValue;

			// Default values if search fails.
			nearestCoord = new PointFloat(float.NaN, float.NaN); // Don't move the cursor
			return new PointDouble2D(double.NaN, double.NaN); // No tooltip
		}

		internal PointDouble2D GetNearestLinePoint(PointFloat position, DataCursor.DataCursor cursor, out PointFloat nearestCoord)
		{
			// Reset before the search; ScanSegment stores the matched index as it goes.
			this.xmiyq = -1;

			// Find correct breaking part to use
			int listIndex;
			int partIndex = this.FindBreakPartIndex(position.X, out listIndex);
			// There are no break parts to search, so the cursor is not moved.
			if (partIndex < 0 || listIndex < 0)
			{
				nearestCoord = new PointFloat(float.NaN, float.NaN);
				return new PointDouble2D(double.NaN, double.NaN);
			}

			// Select list to use
			List<ryeby<ryebx>> parts = listIndex == 0 ? this.m_breakParts : this.m_sweepBreakParts;

			// Working values
			float distance = float.MaxValue;
			PointFloat nearest = new PointFloat();

			// Find corresponding part from the point list.
			ryecr part = this.xmiaq.fpfls((int)position.X, 0, listIndex, true);
			RectangleRD bounds = RectangleRD.Empty;
			bool throughScaleBreak = false;
			float rangeBegin = float.NaN;
			float rangeEnd = float.NaN;
			bool isProgressive = this is ProgressiveSingleLineSeriesBase;

			if (part == null)
			{	// No valid part found.
				// Without a drawn part under the cursor, the only candidate is the connecting line
				// across a scale break. This needs at least two parts.
				if (this.m_bContinuousOverScaleBreak && parts != null && 1 < parts.Count)
				{	// Continuous over scale breaks is used.
					bool reversed = this.xmiaq.m_bReversed;
					float lineDistance;

					// Check lines on both sides of the scale break, except at the ends.
					if (partIndex < parts.Count - 1 &&
						(!reversed && parts[partIndex].pkrmq <= position.X && position.X <= parts[partIndex + 1].pkrmp
						||
						reversed && parts[partIndex + 1].pkrmq <= position.X && position.X <= parts[partIndex].pkrmp))
					{	// Selected range is between this box and next.
						ryebx[] firstVertices = parts[partIndex].pkrmr;
						// The line runs from the last vertex of one part to the first vertex of
						// the next.
						PointFloat firstEnd = new PointFloat(firstVertices[firstVertices.Length - 1].tvklh, firstVertices[firstVertices.Length - 1].tvkll);
						ryebx[] secondVertices = parts[partIndex + 1].pkrmr;
						PointFloat secondBegin = new PointFloat(secondVertices[0].tvklh, secondVertices[0].tvklm);

						// Find shortest distance to given point and selected line.
						PointFloat crossing;
						// A NaN result means the position does not project onto that connecting
						// line.
						if (!float.IsNaN(MathRoutines.inghb(firstEnd, secondBegin, position, out crossing, out lineDistance)))
						{
							nearest = crossing;
							throughScaleBreak = true;

							// Check value direction.
							if (!reversed)
							{
								rangeBegin = firstEnd.X;
								rangeEnd = secondBegin.X;
							}
							else
							{
								rangeBegin = secondBegin.X;
								rangeEnd = firstEnd.X;
							}
						}
					}
					// Check lines on both sides of the scale break, except at the beginnings.
					else if (0 < partIndex &&
						(!reversed && parts[partIndex - 1].pkrmp <= position.X && position.X <= parts[partIndex].pkrmq
						||
						reversed && parts[partIndex].pkrmp <= position.X && position.X <= parts[partIndex - 1].pkrmq))
					{	// Selected range is between previous box and this.
						ryebx[] firstVertices = parts[partIndex - 1].pkrmr;
						PointFloat firstEnd = new PointFloat(firstVertices[firstVertices.Length - 1].tvklh, firstVertices[firstVertices.Length - 1].tvkll);
						ryebx[] secondVertices = parts[partIndex].pkrmr;
						PointFloat secondBegin = new PointFloat(secondVertices[0].tvklh, secondVertices[0].tvklm);

						// Find shortest distance to given point and selected line.
						PointFloat crossing;
						if (!float.IsNaN(MathRoutines.inghb(firstEnd, secondBegin, position, out crossing, out lineDistance)))
						{
							nearest = crossing;
							throughScaleBreak = true;

							// Check value direction.
							if (!reversed)
							{
								rangeBegin = firstEnd.X;
								rangeEnd = secondBegin.X;
							}
							else
							{
								rangeBegin = secondBegin.X;
								rangeEnd = firstEnd.X;
							}
						}
					}
				}
				else
				{
					// Selection can be made from all plotted values.
					rangeBegin = float.MinValue;
					rangeEnd = float.MaxValue;
				}
			}
			else
			{
				bounds = part.cunxg;
				rangeBegin = float.MinValue;
				rangeEnd = float.MaxValue;
			}

			// Create scan containers.
			PointFloat[] scanCoords = new PointFloat[12];
			int[] scanPointIndices = new int[12];
			int[] scanPartIndices = new int[12];
			// A negative matchCount means no crossing has been selected yet.
			int matchCount = -1;

			// Scan onwards
			for (int i = partIndex; i < parts.Count; i++)
				if ((part != null && bounds.Right <= parts[i].pkrmp) || !ScanPart(parts[i]))
					break;

			// Scan backwards
			for (int i = partIndex - 1; 0 <= i; i--)
				if (parts[i].pkrmq <= bounds.Left || !ScanPart(parts[i]))
					break;

			// Interpolate value correctly through scale break.
			double xValue, yValue;
			this.ResolveValuesThroughScaleBreak(throughScaleBreak, ref nearest, rangeBegin, rangeEnd, out xValue, out yValue);
			// The tracked Y value is what the palette color lookup uses.
			this.m_trackedYValue = yValue;

			// Return values
			nearestCoord = nearest;
			return new PointDouble2D(xValue, yValue);

			float ScanSegment(ryebx first, ryebx second, bool forward)
			{
				// Build an ordered array of cross-search lines.
				int count = 0;
				// A vertex whose two stored Y values differ adds a vertical segment at its X.
				if (first.tvklj != first.tvklk)
				{
					scanCoords[count].X = first.tvklh;
					scanCoords[count].Y = first.tvklk;
					scanPointIndices[count] = first.tvkln;
					scanPartIndices[count] = first.tvkli;
					count++;
					scanCoords[count].X = first.tvklh;
					scanCoords[count].Y = first.tvklj;
					scanPointIndices[count] = first.tvkln;
					scanPartIndices[count] = first.tvkli;
					count++;
				}
				if (second.tvklj != second.tvklk)
				{
					scanCoords[count].X = second.tvklh;
					scanCoords[count].Y = second.tvklk;
					scanPointIndices[count] = second.tvkln;
					scanPartIndices[count] = second.tvkli;
					count++;
					scanCoords[count].X = second.tvklh;
					scanCoords[count].Y = second.tvklj;
					scanPointIndices[count] = second.tvkln;
					scanPartIndices[count] = second.tvkli;
					count++;
				}
				// The connecting segment uses the outgoing Y of one vertex and the incoming Y of
				// the other, chosen by scan direction.
				if (first.tvklh != second.tvklh)
				{
					if (forward)
					{
						scanCoords[count].X = first.tvklh;
						scanCoords[count].Y = first.tvklm;
						scanPointIndices[count] = first.tvkln;
						scanPartIndices[count] = first.tvkli;
						count++;
						scanCoords[count].X = second.tvklh;
						scanCoords[count].Y = second.tvkll;
						scanPointIndices[count] = second.tvkln;
						scanPartIndices[count] = second.tvkli;
						count++;
					}
					else
					{
						scanCoords[count].X = first.tvklh;
						scanCoords[count].Y = first.tvkll;
						scanPointIndices[count] = first.tvkln;
						scanPartIndices[count] = first.tvkli;
						count++;
						scanCoords[count].X = second.tvklh;
						scanCoords[count].Y = second.tvklm;
						scanPointIndices[count] = second.tvkln;
						scanPartIndices[count] = second.tvkli;
						count++;
					}
				}

				// Scan crossings with bounding rectangle
				List<PointFloat> crossings = new List<PointFloat>(scanCoords.Length);
				// Entries are always added in pairs, so stepping by two reads whole segments.
				for (int i = 0; i < count; i += 2)
				{
					PointFloat lineBegin = scanCoords[i];
					PointFloat lineEnd = scanCoords[i + 1];

					// Do crossing.
					List<PointFloat> lineCrossings = eyykg(lineBegin, lineEnd, bounds, part, listIndex);
					if (lineCrossings != null && 0 < lineCrossings.Count)
						crossings.AddRange(lineCrossings);
				}

				// Scan for exact match.
				List<bool> exactMatches = eyykh(crossings, scanCoords);

				// Select nearest crossing.
				long matchIndex = this.xmiyq;
				eyykf(crossings, exactMatches, first.tvklh, first.tvkln, first.tvkli, second.tvklh, second.tvkln, second.tvkli, position, ref nearest, ref matchIndex, ref matchCount, ref distance);
				this.xmiyq = (int)matchIndex;

				// Return last crossing.
				return 0 < count ? scanCoords[count - 1].X : second.tvklh;
			}

			bool ScanPart(ryeby<ryebx> breakPart)
			{
				// An empty part is skipped while the scan continues to the next part.
				if (breakPart.pkrmr == null || breakPart.pkrmr.Length < 1)
					return true;

				// Squared X distances to both ends of the part.
				float firstDistance = breakPart.pkrmr[0].tvklh - position.X;
				firstDistance *= firstDistance;
				int lastIndex = breakPart.pkrmr.Length - 1;
				float lastDistance = breakPart.pkrmr[lastIndex].tvklh - position.X;
				lastDistance *= lastDistance;
				if (distance < firstDistance && distance < lastDistance)
					return false;

				// Binary search for x.
				int startIndex = this.FindVertexIndex(position.X, breakPart.pkrmr);

				// Search for intersection from following vertices.
				ryebx previous = breakPart.pkrmr[startIndex];
				float xDistance = previous.tvklh - position.X;
				xDistance *= xDistance;
				for (int i = startIndex + 1; i < breakPart.pkrmr.Length; i++)
				{
					ryebx current = breakPart.pkrmr[i];
					float crossingDistance = ScanSegment(previous, current, true) - position.X;
					crossingDistance *= crossingDistance;

					// Track distance in X direction.
					if (isProgressive)
					{
						if (xDistance < crossingDistance)
							return false;
						xDistance = crossingDistance;
					}
					else if (distance < crossingDistance)
						break;

					previous = current;
				}

				// Search for intersection from preceding vertices.
				previous = breakPart.pkrmr[startIndex];
				for (int i = startIndex - 1; 0 <= i; i--)
				{
					ryebx current = breakPart.pkrmr[i];
					float crossingDistance = ScanSegment(previous, current, false) - position.X;
					crossingDistance *= crossingDistance;

					// Track distance in X direction.
					if (isProgressive)
					{
						if (xDistance < crossingDistance)
							return false;
						xDistance = crossingDistance;
					}
					else if (distance < crossingDistance)
						break;

					previous = current;
				}
				return true;
			}
		}

		internal bool HasCustomColoring()
		{
			return this.CustomLinePointColoringAndShaping != null;
		}
		#endregion
	}
}

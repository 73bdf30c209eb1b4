/*
 * Holds the state of an XY chart view: render caches, one typed collection per series kind, axes,
 * and option objects such as zoom/pan, bar view, axis layout, border and title placement. Both
 * constructors run ViewXYInit, which builds the option objects first, then the layout, map and
 * empty series, axis and legend collections. Each option object has an Init method that creates a
 * default bound to this view and publishes it through SetCurrentValue, and a FromUser method that
 * adopts a caller's object or falls back to that default on null. The query methods merge several
 * typed collections into new lists, and the per-axis filters attach unparented series before they
 * compare.
 */
namespace Arction.Wpf.ChartingMVVM.Views.ViewXY
{
	using System;
	using System.ComponentModel;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Windows;

	using Arction.RenderingEngine;
	using Arction.RenderingDefinitions;
	using Arction.Wpf.ChartingMVVM.SeriesXY;
	using Arction.Wpf.ChartingMVVM.Axes;
	using Arction.Wpf.ChartingMVVM.DataCursor;
	using Arction.Wpf.ChartingMVVM.Maps;
	using Arction.Wpf.ChartingMVVM.TypeConverters;


	[Serializable]
	[System.ComponentModel.Description("XY graph view. Allows super-fast data visualization in XY graph.")]
	[TypeConverter(typeof(GeneralTypeConverter))]
	public partial class ViewXY : View2D
	{
		#region Cache drawables

		/// <summary>
		/// Read by block series rendering to choose parallel computation; on by default and changed
		/// only through EnableParallelComputationForSampleDataBlockSeries.
		/// </summary>
		internal bool m_bUseMultithreadingForBlockSeries = true;


		#region Points and Texts

		/// <summary>
		/// Reusable text draw lists for axis labels and titles, each created with room for 50
		/// items.
		/// </summary>
		[NonSerialized]
		internal List<BatchTextDrawItem> m_listXLabels = new List<BatchTextDrawItem>(50);
		[NonSerialized]
		internal List<BatchTextDrawItem> m_listXTitle = new List<BatchTextDrawItem>(50);
		[NonSerialized]
		internal List<BatchTextDrawItem> m_listYLabels = new List<BatchTextDrawItem>(50);
		[NonSerialized]
		internal List<BatchTextDrawItem> m_listYTitle = new List<BatchTextDrawItem>(50);

		[NonSerialized]
		internal bool m_bDrawOffScreenTextItems = true;
		#endregion

		#region Segments

		/// <summary>
		/// Stack of range-change batches, created with room for 10 entries.
		/// </summary>
		[NonSerialized]
		private Stack<List<RangeChangeInfo>> m_stackRangeChanges = new Stack<List<RangeChangeInfo>>(10);

		/// <summary>
		/// Starts with width and height of float.MinValue, a negative size, so no real clipping
		/// rectangle can equal it before the first real one is stored.
		/// </summary>
		[NonSerialized]
		internal RectangleRD m_sclipSeriesClippingCache = new RectangleRD(0.0f, 0.0f, float.MinValue, float.MinValue);
		#endregion

		#endregion

		#region Randomizer

		private Random m_randomizer = new Random();

		#endregion

		#region Master view management

		/// <summary>
		/// Created here and created again as a fresh empty list in ViewXYInit.
		/// </summary>
		[NonSerialized]
		internal List<PersistentSeriesRenderingLayerBase> m_listPersistentSeriesRenderingLayerBase = new List<PersistentSeriesRenderingLayerBase>();
		#endregion

		#region Fields

		[NonSerialized]
		private Stopwatch _stopwatch1 = new Stopwatch();

		/// <summary>
		/// Per-instance number taken from the shared ViewXY.d_IdViewXYCount counter in ViewXYInit.
		/// </summary>
		internal int d_IdViewXY;

		#region ZoomPan actual ranges

		internal PointInt m_pointMouseZoomCurrent;

		#endregion

		#region Timer Management

		internal int m_iPreviousTimerRoundYAxisCount;
		internal int m_iPreviousTimerRoundXAxisCount;

		/// <summary>
		/// Both previous axis counts start at int.MinValue, which no real axis count can equal, so
		/// the first comparison always sees a difference.
		/// </summary>
		[NonSerialized]
		internal int m_iPreviousYAxisCount = int.MinValue;
		[NonSerialized]
		internal int m_iPreviousXAxisCount = int.MinValue;

		#endregion

		#region PointLineSeries

		internal PointLineSeriesCollection m_listPointLineSeries = new PointLineSeriesCollection();

		#endregion

		#region Stock series
		internal StockSeriesCollection m_listStockStickSeries = new StockSeriesCollection();
		#endregion

		#region Intensity mesh series
		internal IntensityMeshSeriesCollection m_listIntensityMeshSeries = new IntensityMeshSeriesCollection();
		#endregion

		#region HighLow series
		internal HighLowSeriesCollection m_listHighLowSeries = new HighLowSeriesCollection();
		#endregion

		#region Area series
		internal AreaSeriesCollection m_listAreaSeries = new AreaSeriesCollection();
		#endregion

		#region Constant line series

		internal ConstantLineCollection m_listConstantLineSeries = new ConstantLineCollection();

		#endregion


		#region PanState

		internal PointInt m_pointPanStart;

		#endregion


		/// <summary>
		/// Left and top pixel offsets of the series clipping area.
		/// </summary>
		[NonSerialized]
		internal int m_iClipLeft;
		[NonSerialized]
		internal int m_iClipTop;

		[NonSerialized]
		private SeriesBaseXY m_currentSeries;

		#region Axes

		[NonSerialized]
		private PointFloat m_pfAxisXy;
		[NonSerialized]
		private PointFloat m_pfAxisXweXh;

		[NonSerialized]
		private PointFloat m_pfAxisXy_YOffset;
		[NonSerialized]
		private PointFloat m_pfAxisXweXh_YOffset;

		[NonSerialized]
		internal AxisY m_aAxisY;
		[NonSerialized]
		internal AxisX m_aAxisX;
		#endregion

		#region Render states
		[NonSerialized]
		private bool m_bBeginGraphicsCallMade;
		[NonSerialized]
		private bool m_bFillSeriesCacheCallMade;
		internal int m_iCountVisibleSeries;

		[NonSerialized]
		internal int m_iViewSeriesClipRectHeight;
		#endregion

		#region Draw offset related
		/// <summary>
		/// Four separate world-to-screen conversion sets, for the plain mapping and for X and Y
		/// offset variants.
		/// </summary>
		[NonSerialized]
		internal DrawData m_dfWorldToScreen;
		[NonSerialized]
		internal DrawData m_dfWorldToScreenDon;
		[NonSerialized]
		internal DrawData m_dfWorldToScreenOffsetX;
		[NonSerialized]
		internal DrawData m_dfWorldToScreenOffsetY;
		#endregion


		internal ZoomPanOptions m_zoomPanOptions;


		#region Fake Stuff
		[NonSerialized]
		private FakeStuff _fakeStuff1;
		#endregion

		#region BatchTextManagement
		[NonSerialized]
		internal bool m_bBatchTextRenderingIsOn;
		[NonSerialized]
		internal bool reduceUsageOfNonBackBufferedTextRectangles;
		#endregion

		#region Segment management

		[NonSerialized]
		internal GraphSegmentInfo m_sclipGssiCache;

		[NonSerialized]
		internal float m_fClipCacheCenterX;

		[NonSerialized]
		internal RectangleRD m_rectSeriesClipRectOriginal;
		[NonSerialized]
		internal RectangleRD m_rectSeriesViewportClip;

		/// <summary>
		/// Series list used while filling the render cache, with the highest and lowest z-index
		/// found among its series.
		/// </summary>
		[NonSerialized]
		internal IList<SeriesBaseXY> m_listCacheSeries;
		[NonSerialized]
		internal int m_iCacheSeries_zIndex_max;
		[NonSerialized]
		internal int m_iCacheSeries_zIndex_min;
		[NonSerialized]
		internal bool m_bCacheSeriesFilled; // Tells if current series list is ready in cache.
		#endregion


		#region BarView parameters
		internal BarViewOptions m_barViewOptions;
		#endregion


		#region AxisLayout parameters
		internal AxisLayout m_axisLayout;
		#endregion

		#region Common series parameters

		/// <summary>
		/// Flags for whether old series data and old event markers are dropped.
		/// </summary>
		internal bool m_bDropOldSeriesData;
		internal bool m_bDropOldEventMarkers;
		
		#endregion


		[NonSerialized]
		internal int m_iPosIndexCounter;
		[NonSerialized]
		internal int m_iNegIndexCounter;

		#region Maps
		internal Arction.Wpf.ChartingMVVM.Maps.Map m_map;
		#endregion

		#region AutoplaceOptions
		internal AutoLabelLocator m_autoLabelLocator;
		#endregion

		internal bool m_bAutoSpaceLegendBoxes;

		[NonSerialized]
		internal MapItem[][] m_mapitems;
		[NonSerialized]
		internal Line[][] m_mapLines;

		#region Events

		/// <summary>
		/// Backing delegates for the zoom, pan and Y-axis gap events; NonSerialized, so subscribers
		/// are not serialized with the view.
		/// </summary>
		[NonSerialized]
		private BeforeZoomingEventHandler m_eventBeforeZooming;
		[NonSerialized]
		private BeforePanningEventHandler m_eventBeforePanning;
		[NonSerialized]
		private Arction.Wpf.ChartingMVVM.Views.ViewXY.ViewXY.ZoomedEventHandler m_eventZoomed;
		[NonSerialized]
		private Arction.Wpf.ChartingMVVM.Views.ViewXY.ViewXY.PannedEventHandler m_eventPanned;
		[NonSerialized]
		private YAxisGapChangedEventHandler m_eventYAxisGapChanged;

		#endregion

		#region DataCursors
		internal DataCursorXY m_dataCursor;
		#endregion

		#region YAxis panning helpers
		[NonSerialized]
		internal int m_iYPanLeftCurrDist;
		[NonSerialized]
		internal int m_iYPanRightCurrDist;
		#endregion

		#region  Axis

		/// <summary>
		/// Axis, annotation, series and legend box collections are not created in their
		/// declarations; ViewXYInit fills each through its property.
		/// </summary>
		internal AxisYCollection m_listYAxes;
		internal AxisXCollection m_listXAxes;

		#endregion

		#region Annotation lists
		internal AnnotationXYCollection m_listAnnotations;

		#endregion

		#region Series
		internal FreeformPointLineSeriesCollection m_listFreeformPointLineSeries;
		internal SampleDataSeriesCollection m_listSampleDataSeries;
		internal SampleDataBlockSeriesCollection m_listSampleDataBlockSeries;
		internal LiteLineSeriesCollection m_listLiteLineSeries;
		internal LiteFreeformLineSeriesCollection m_listLiteFreeformLineSeries;
		internal DigitalLineSeriesCollection m_listDigitalLineSeries;
		internal LineCollectionCollection m_listLineCollections;
		internal IntensityGridSeriesCollection m_listIntensityGridSeries;
		internal BandCollection m_listBands;
		internal BarSeriesCollection m_listBarSeries;
		internal PolygonSeriesCollection m_listPolygonSeries;
		internal LineSeriesCursorCollection m_listCursors;
		internal ChartEventMarkerCollection m_listChartEventMarkers;
		#endregion

		#region LegendBoxes
		internal LegendBoxXYCollection m_listLegendBoxes;

		#endregion

		#endregion Fields

		#region Constructors

		/// <summary>
		/// Both constructors share ViewXYInit, so a view built with or without an owner starts in
		/// the same state.
		/// </summary>
		public ViewXY() : base()
		{
			this.ViewXYInit();
		}

		public ViewXY(LightningChart owner)
			: base(owner)
		{
			this.ViewXYInit();
		}

		#region ViewXYInit
		/// <summary>
		/// Builds every owned object in a fixed order: option objects and axis layout first, then
		/// InitializeLayout, then the map, rendering layer list and all collections.
		/// </summary>
		private void ViewXYInit()
		{
			#region Initialize old fields

			#region Fake stuff
			this._fakeStuff1 = new FakeStuff();
			#endregion

			// Takes the current counter value, then increments the shared counter for the next
			// view.
			this.d_IdViewXY = ViewXY.d_IdViewXYCount++;

			#region ZoomPanOptions
			this.CreateZoomPanOptions();
			#endregion

			#region AutoplaceOptions
			this.TitlesAutoPlacementInit();
			#endregion

			#region BarViewOptions
			this.BarViewOptionsInit();
			#endregion

			#region AxisLayout
			this.AxisLayoutInit();
			#endregion

			#region Border
			this.BorderInit();
			#endregion

			// Runs after the option objects, axis layout and border exist, and before any series
			// or axis collection is assigned.
			this.InitializeLayout();
			#endregion

			#region Maps
			this.Maps = new Arction.Wpf.ChartingMVVM.Maps.Map();
			#endregion

			#region Master/slave management
			this.m_listPersistentSeriesRenderingLayerBase = new List<PersistentSeriesRenderingLayerBase>();
			#endregion

			// Each assignment goes through the public property, so whatever its setter does also
			// runs here.
			this.Annotations = new AnnotationXYCollection();
			this.AreaSeries = new AreaSeriesCollection();
			this.Bands = new BandCollection();
			this.BarSeries = new BarSeriesCollection();
			this.ChartEventMarkers = new ChartEventMarkerCollection();
			this.ConstantLines = new ConstantLineCollection();
			this.FreeformPointLineSeries = new FreeformPointLineSeriesCollection();
			this.HighLowSeries = new HighLowSeriesCollection();
			this.IntensityGridSeries = new IntensityGridSeriesCollection();
			this.IntensityMeshSeries = new IntensityMeshSeriesCollection();
			this.LineCollections = new LineCollectionCollection();
			this.LineSeriesCursors = new LineSeriesCursorCollection();
			this.PointLineSeries = new PointLineSeriesCollection();
			this.PolygonSeries = new PolygonSeriesCollection();
			this.SampleDataSeries = new SampleDataSeriesCollection();
			this.SampleDataBlockSeries = new SampleDataBlockSeriesCollection();
			this.LiteLineSeries = new LiteLineSeriesCollection();
			this.LiteFreeformLineSeries = new LiteFreeformLineSeriesCollection();
			this.DigitalLineSeries = new DigitalLineSeriesCollection();
			this.StockSeries = new StockSeriesCollection();
			this.XAxes = new AxisXCollection();
			this.YAxes = new AxisYCollection();
			this.LegendBoxes = new LegendBoxXYCollection();
		}
		#endregion ViewXYInit

		#endregion Constructors

		#region Destructor
		/// <summary>
		/// Releases base-class resources first, then this view's own through FreeAllResources.
		/// </summary>
		internal override void MasterDispose()
		{
			base.MasterDispose();
			this.FreeAllResources();
		}
		#endregion Destructor

		#region CreateZoomPanOptions
		/// <summary>
		/// Disposes any existing options before creating new ones bound to this view, so at most
		/// one ZoomPanOptions is attached at a time.
		/// </summary>
		protected override void CreateZoomPanOptions()
		{
			if (this.m_zoomPanOptions is object)
			{
				this.m_zoomPanOptions.Dispose();
			}

			this.m_zoomPanOptions = new ZoomPanOptions(this);
			// SetCurrentValue updates the dependency property without replacing a binding or a
			// value set elsewhere, so the property and the field refer to the same object.
			SetCurrentValue(ViewXY.ZoomPanOptionsProperty, this.m_zoomPanOptions);
		}
		#endregion CreateZoomPanOptions

		#region TitlesAutoPlacement

		#region TitlesAutoPlacementInit
		/// <summary>
		/// Same dispose, create and publish pattern as CreateZoomPanOptions, used for the title
		/// auto-placement locator.
		/// </summary>
		private void TitlesAutoPlacementInit()
		{
			if (this.m_autoLabelLocator != null)
			{
				this.m_autoLabelLocator.Dispose();
			}

			this.m_autoLabelLocator = new AutoLabelLocator(this);
			SetCurrentValue(ViewXY.TitlesAutoPlacementProperty, this.m_autoLabelLocator);
		}
		#endregion

		#endregion TitlesAutoPlacement

		#region BarViewOptions

		#region BarViewOptionsInit
		/// <summary>
		/// Same pattern for bar view options; also the fallback when BarViewOptionsFromUser
		/// receives null.
		/// </summary>
		private void BarViewOptionsInit()
		{
			if (this.m_barViewOptions != null)
			{
				this.m_barViewOptions.Dispose();
			}

			this.m_barViewOptions = new BarViewOptions(this);
			SetCurrentValue(ViewXY.BarViewOptionsProperty, this.m_barViewOptions);
		}
		#endregion

		#endregion BarViewOptions

		#region Border

		#region BorderInit
		/// <summary>
		/// Replaces the margin border with a new ThinBorderXY bound to this view and publishes it
		/// through BorderProperty.
		/// </summary>
		private void BorderInit()
		{
			if (this.m_tbMarginBorder != null)
			{
				this.m_tbMarginBorder.Dispose();
			}

			this.m_tbMarginBorder = new ThinBorderXY(this);
			SetCurrentValue(ViewXY.BorderProperty, m_tbMarginBorder as ThinBorderXY);
		}
		#endregion
		#endregion

		#region AddAxisY
		/// <summary>
		/// Creates and publishes the Y axis collection only when none exists, then appends a new
		/// axis bound to this view and returns it.
		/// </summary>
		private AxisY AddAxisY()
		{
			if (this.m_listYAxes is null)
			{
				this.m_listYAxes = new AxisYCollection();
				SetCurrentValue(ViewXY.YAxesProperty, this.m_listYAxes);
			}
			AxisY axisY = new AxisY(this);
			m_listYAxes.Add(axisY);
			return axisY;
		}
		#endregion AddAxisY

		#region AddAxisX
		/// <summary>
		/// Publishes a new collection through XAxesProperty but does not assign m_listXAxes
		/// directly, and appends through the XAxes property, so the add goes to whatever collection
		/// that property returns.
		/// </summary>
		private AxisX AddAxisX()
		{
			if (this.m_listXAxes is null)
			{
				SetCurrentValue(ViewXY.XAxesProperty, new AxisXCollection());
			}

			AxisX axisX = new AxisX(this);
			XAxes.Add(axisX);

			return axisX;
		}
		#endregion AddAxisX

		#region AxisLayoutInit
		/// <summary>
		/// Disposes the old layout before the new one is built, so the old layout's axis
		/// collections are released before new ones are created.
		/// </summary>
		private void AxisLayoutInit()
		{
			if (this.m_axisLayout != null)
			{
				// First destroy possibly created axis collections before any new ones are created.
				this.m_axisLayout.Dispose();
			}

			this.m_axisLayout = new AxisLayout(this);
			SetCurrentValue(ViewXY.AxisLayoutProperty, m_axisLayout);
		}
		#endregion

		#region AxisLayoutFromUser
		/// <summary>
		/// The old layout is disposed only when it differs from the incoming one, so passing the
		/// current object again keeps it alive; a non-null layout is attached to this view through
		/// ParentSetter.
		/// </summary>
		private void AxisLayoutFromUser(AxisLayout axisLayoutFromUser)
		{
			if (this.m_axisLayout != null && this.m_axisLayout != axisLayoutFromUser)
			{
				// First destroy possibly created axis collections before any new ones are created.
				this.m_axisLayout.Dispose();
			}

			this.m_axisLayout = axisLayoutFromUser;

			// On null a default layout is created, and unlike the other FromUser methods the
			// layout is then refreshed.
			if (this.m_axisLayout != null)
			{
				this.m_axisLayout.ParentSetter(this);
			}
			else
			{
				// Default axisLayout
				this.AxisLayoutInit();
				this.RefreshLayout();
			}
		}
		#endregion

		#region BarViewOptionsFromUser
		/// <summary>
		/// Same adopt-or-default pattern as AxisLayoutFromUser, for bar view options, without a
		/// layout refresh.
		/// </summary>
		private void BarViewOptionsFromUser(BarViewOptions barViewOptionsFromUser)
		{
			if ((m_barViewOptions != null) && (m_barViewOptions != barViewOptionsFromUser))
			{
				// First destroy possibly created BarView options before any new ones are created.
				m_barViewOptions.Dispose();
			}

			m_barViewOptions = barViewOptionsFromUser;

			if (m_barViewOptions != null)
			{
				m_barViewOptions.ParentSetter(this);
			}
			else
			{
				// Default BarView options
				BarViewOptionsInit();
			}
		}
		#endregion

		#region BorderFromUser
		/// <summary>
		/// Same adopt-or-default pattern for the margin border; null yields a new default
		/// ThinBorderXY.
		/// </summary>
		private void BorderFromUser(ThinBorderXY borderFromUser)
		{
			if (this.m_tbMarginBorder != null && this.m_tbMarginBorder != borderFromUser)
			{
				this.m_tbMarginBorder.Dispose();
			}

			this.m_tbMarginBorder = borderFromUser;

			if (this.m_tbMarginBorder != null)
			{
				this.m_tbMarginBorder.ParentSetter(this);
			}
			else
			{
				// Default margins
				this.BorderInit();
			}
		}
		#endregion

		#region TitlesAutoPlacementFromUser
		/// <summary>
		/// Same adopt-or-default pattern for the title auto-placement locator.
		/// </summary>
		private void TitlesAutoPlacementFromUser(AutoLabelLocator autoLabelLocatorFromUser)
		{
			if (this.m_autoLabelLocator != null && this.m_autoLabelLocator != autoLabelLocatorFromUser)
			{
				this.m_autoLabelLocator.Dispose();
			}

			this.m_autoLabelLocator = autoLabelLocatorFromUser;

			if (this.m_autoLabelLocator != null)
			{
				this.m_autoLabelLocator.ParentSetter(this);
			}
			else
			{
				// Default labels
				this.TitlesAutoPlacementInit();
			}
		}
		#endregion TitlesAutoPlacementFromUser

		#region ZoomPanOptionsFromUser
		/// <summary>
		/// Same adopt-or-default pattern for zoom/pan options; null falls back to
		/// CreateZoomPanOptions.
		/// </summary>
		private void ZoomPanOptionsFromUser(ZoomPanOptions zoomPanOptionsFromUser)
		{
			if (this.m_zoomPanOptions != null && this.m_zoomPanOptions != zoomPanOptionsFromUser)
			{
				this.m_zoomPanOptions.Dispose();
			}

			this.m_zoomPanOptions = zoomPanOptionsFromUser;

			if (this.m_zoomPanOptions != null)
			{
				this.m_zoomPanOptions.ParentSetter(this);
			}
			else
			{
				this.CreateZoomPanOptions();
			}
		}
		#endregion ZoomPanOptionsFromUser

		#region EnableParallelComputationForBlockSeries
		/// <summary>
		/// Only stores the flag; it has effect when block series are next computed.
		/// </summary>
		public void EnableParallelComputationForSampleDataBlockSeries(bool enable)
		{
			this.m_bUseMultithreadingForBlockSeries = enable;
		}
		#endregion

		#region GetAllLineSeries
		/// <summary>
		/// Returns a new list in a fixed order: sample data series, then point-line series, then
		/// freeform point-line series; changing the list does not change the view's collections.
		/// </summary>
		[Description("Gets list of all series added into SampleDataSeries, PointLineSeries and FreeformPointLineSeries.")]
		public IList<PointLineSeriesBase> GetAllLineSeries()
		{
			List<PointLineSeriesBase> list = new List<PointLineSeriesBase>();

			// Sample data series.
			int iCountSeries = this.m_listSampleDataSeries != null ? this.m_listSampleDataSeries.Count : 0;
			for (int i = 0; i < iCountSeries; i++)
			{
				list.Add(this.m_listSampleDataSeries[i]);
			}

			// Points and lines series.
			iCountSeries = this.m_listPointLineSeries != null ? this.m_listPointLineSeries.Count : 0;
			for (int i = 0; i < iCountSeries; i++)
			{
				list.Add(this.m_listPointLineSeries[i]);
			}

			// Freeform point line series.
			iCountSeries = this.m_listFreeformPointLineSeries != null ? this.m_listFreeformPointLineSeries.Count : 0;
			for (int i = 0; i < iCountSeries; i++)
			{
				list.Add(this.m_listFreeformPointLineSeries[i]);
			}

			return list;
		}
		#endregion GetAllLineSeries

		#region GetAllTriggableLineSeries
		/// <summary>
		/// Unlike GetAllLineSeries, this includes block and lite line series and leaves out
		/// freeform series; order is sample data, point-line, block, lite line.
		/// </summary>
		[Description("Gets list of all triggable series.")]
		public IList<ILevelTriggable> GetAllTriggableLineSeries()
		{
			List<ILevelTriggable> list = new List<ILevelTriggable>();

			// Sample data series.
			int iCountSeries = this.m_listSampleDataSeries != null ? this.m_listSampleDataSeries.Count : 0;
			for (int i = 0; i < iCountSeries; i++)
			{
				list.Add(this.m_listSampleDataSeries[i]);
			}

			// Points and lines series.
			iCountSeries = this.m_listPointLineSeries != null ? this.m_listPointLineSeries.Count : 0;
			for (int i = 0; i < iCountSeries; i++)
			{
				list.Add(this.m_listPointLineSeries[i]);
			}

			// Block series.
			iCountSeries = this.m_listSampleDataBlockSeries != null ? this.m_listSampleDataBlockSeries.Count : 0;
			for (int i = 0; i < iCountSeries; i++)
			{
				list.Add(m_listSampleDataBlockSeries[i]);
			}

			// LiteLine series.
			iCountSeries = this.m_listLiteLineSeries != null ? this.m_listLiteLineSeries.Count : 0;
			for (int i = 0; i < iCountSeries; i++)
			{
				list.Add(m_listLiteLineSeries[i]);
			}

			return list;
		}
		#endregion GetAllTriggableLineSeries

		#region GetAllLineCollectionSeries
		/// <summary>
		/// Copies the line collections into a new list; a null collection gives an empty list.
		/// </summary>
		[Description("Gets list of all series added into LineCollections.")]
		public IList<LineCollection> GetAllLineCollectionSeries()
		{
			List<LineCollection> list = new List<LineCollection>();

			int iCountSeries = this.m_listLineCollections != null ? this.m_listLineCollections.Count : 0;
			for (int i = 0; i < iCountSeries; i++)
			{
				list.Add(this.m_listLineCollections[i]);
			}

			return list;
		}
		#endregion GetAllLineCollectionSeries

		#region GetLineSeriesOfAxisX
		/// <summary>
		/// Series without an X axis get ParentSetter(this) before the comparison, so this query can
		/// attach series to the view; the match is by reference, and null entries are skipped.
		/// </summary>
		[Description("Gets list of series added into SampleDataSeries, PointLineSeries and FreeformPointLineSeries, belonging to given X axis.")]
		public IList<PointLineSeriesBase> GetLineSeriesOfAxisX(AxisX axisX)
		{
			List<PointLineSeriesBase> list = new List<PointLineSeriesBase>();

			IList<PointLineSeriesBase> series = this.GetAllLineSeries();
			foreach (PointLineSeriesBase pls in series)
			{
				if (pls != null)
				{
					if (pls.m_axisX == null)
					{
						pls.ParentSetter(this);
					}

					if (pls.m_axisX == axisX)
					{
						list.Add(pls);
					}
				}
			}

			return list;
		}
		#endregion GetLineSeriesOfAxisX

		#region GetAllIntensitySeries
		/// <summary>
		/// Grid series come first, then mesh series; null collections add nothing.
		/// </summary>
		public IList<IntensitySeriesBase> GetAllIntensitySeries()
		{
			List<IntensitySeriesBase> list = new List<IntensitySeriesBase>();

			// Intensity grid series.
			int iCountSeries = this.m_listIntensityGridSeries != null ? this.m_listIntensityGridSeries.Count : 0;
			for (int i = 0; i < iCountSeries; i++)
			{
				list.Add(this.m_listIntensityGridSeries[i]);
			}

			// Intensity mesh series.
			iCountSeries = this.m_listIntensityMeshSeries != null ? this.m_listIntensityMeshSeries.Count : 0;
			for (int i = 0; i < iCountSeries; i++)
			{
				list.Add(this.m_listIntensityMeshSeries[i]);
			}

			return list;
		}
		#endregion GetAllIntensitySeries

		/// <summary>
		/// Keeps the intensity series whose legend box index equals the argument, in
		/// GetAllIntensitySeries order.
		/// </summary>
		internal IList<IntensitySeriesBase> GetIntensitySeriesOfLegendBox(int iLegendBoxIndex)
		{
			List<IntensitySeriesBase> intensitySeriesForLegendBox = new List<IntensitySeriesBase>();
			IList<IntensitySeriesBase> intensitySeries = this.GetAllIntensitySeries();
			foreach (IntensitySeriesBase intensitySeriesBase in intensitySeries)
			{
				if (intensitySeriesBase.m_iLegendBoxIndex == iLegendBoxIndex)
				{
					intensitySeriesForLegendBox.Add(intensitySeriesBase);
				}
			}
			return intensitySeriesForLegendBox;
		}

		#region GetIntensitySeriesOfAxisX
		/// <summary>
		/// Same attach-then-match filter as GetLineSeriesOfAxisX, applied to grid and mesh
		/// intensity series.
		/// </summary>
		public IList<IntensitySeriesBase> GetIntensitySeriesOfAxisX(AxisX axisX)
		{
			List<IntensitySeriesBase> list = new List<IntensitySeriesBase>();

			IList<IntensitySeriesBase> series = this.GetAllIntensitySeries();
			foreach (IntensitySeriesBase pls in series)
			{
				if (pls != null)
				{
					if (pls.m_axisX == null)
					{
						pls.ParentSetter(this);
					}

					if (pls.m_axisX == axisX)
					{
						list.Add(pls);
					}
				}
			}

			return list;
		}
		#endregion GetIntensitySeriesOfAxisX

		#region Get2DDataSeries
		/// <summary>
		/// Extends GetAllLineSeries with high-low and area series, appended last; these are added
		/// to a PointLineSeriesBase list, so their item types must convert to it.
		/// </summary>
		[Description("Gets list of all series added into SampleDataSeries, PointLineSeries, FreeformPointLineSeries, AreaSeries and HighLowSeries.")]
		public IList<PointLineSeriesBase> Get2DDataSeries()
		{
			List<PointLineSeriesBase> list = new List<PointLineSeriesBase>();

			// Sample data series.
			int iCountSeries = this.m_listSampleDataSeries != null ? this.m_listSampleDataSeries.Count : 0;
			for (int i = 0; i < iCountSeries; i++)
			{
				list.Add(this.m_listSampleDataSeries[i]);
			}

			// Points and lines series.
			iCountSeries = this.m_listPointLineSeries != null ? this.m_listPointLineSeries.Count : 0;
			for (int i = 0; i < iCountSeries; i++)
			{
				list.Add(this.m_listPointLineSeries[i]);
			}

			// Freeform point line series.
			iCountSeries = this.m_listFreeformPointLineSeries != null ? this.m_listFreeformPointLineSeries.Count : 0;
			for (int i = 0; i < iCountSeries; i++)
			{
				list.Add(this.m_listFreeformPointLineSeries[i]);
			}

			// HighLow series.
			iCountSeries = this.m_listHighLowSeries != null ? this.m_listHighLowSeries.Count : 0;
			for (int i = 0; i < iCountSeries; i++)
			{
				list.Add(this.m_listHighLowSeries[i]);
			}

			// Area series.
			iCountSeries = this.m_listAreaSeries != null ? this.m_listAreaSeries.Count : 0;
			for (int i = 0; i < iCountSeries; i++)
			{
				list.Add(this.m_listAreaSeries[i]);
			}

			return list;
		}
		#endregion Get2DDataSeries

		#region GetAllHighLowSeries
		/// <summary>
		/// Reads Count on both collections without a null check, so it expects both to exist;
		/// high-low series come before area series.
		/// </summary>
		[Description("Get list of all highlow series.")]
		public IList<HighLowSeriesBase> GetAllHighLowSeries()
		{
			List<HighLowSeriesBase> list = new List<HighLowSeriesBase>();

			// HighLow series.
			int iCountSeries = this.m_listHighLowSeries.Count;
			for (int i = 0; i < iCountSeries; i++)
			{
				list.Add(this.m_listHighLowSeries[i]);
			}

			// Area series.
			iCountSeries = this.m_listAreaSeries.Count;
			for (int i = 0; i < iCountSeries; i++)
			{
				list.Add(this.m_listAreaSeries[i]);
			}

			return list;
		}
		#endregion GetAllHighLowSeries

		#region GetHighLowSeriesOfAxisX
		/// <summary>
		/// Same attach-then-match filter over the high-low and area series from
		/// GetAllHighLowSeries.
		/// </summary>
		[Description("Get list of highlow series belonging to given X axis")]
		public IList<HighLowSeriesBase> GetHighLowSeriesOfAxisX(AxisX axisX)
		{
			List<HighLowSeriesBase> list = new List<HighLowSeriesBase>();

			IList<HighLowSeriesBase> series = this.GetAllHighLowSeries();
			foreach (HighLowSeriesBase pls in series)
			{
				if (pls != null)
				{
					if (pls.m_axisX == null)
					{
						pls.ParentSetter(this);
					}

					if (pls.m_axisX == axisX)
					{
						list.Add(pls);
					}
				}
			}

			return list;
		}
		#endregion GetHighLowSeriesOfAxisX

		#region IsPositionOverGraphArea
		/// <summary>
		/// When a resize engine exists, the coordinates are scaled by its inverse size ratios
		/// before the test; for example with an inverse ratio of 0.5, x = 201 becomes (int)100.5 =
		/// 100, since the cast truncates.
		/// </summary>
		[Description("Finds out if the given position is over graph area")]
		public bool IsPositionOverGraphArea(int x, int y)
		{
			if (m_resizeEngine != null)
			{
				x = (int)(x * m_resizeEngine.s_fSizeRatio11Inv);
				y = (int)(y * m_resizeEngine.s_fSizeRatio22Inv);
			}

			return this.PositionOverGraph(new CoordXY(x, y));
		}
		#endregion IsPositionOverGraphArea

		#region Get2DSeriesEnumerator
		/// <summary>
		/// Walks 17 series collections in the order listed, freeform point-line first and digital
		/// line last; annotations, cursors, event markers and legend boxes are not included.
		/// </summary>
		public IEnumerator<SeriesBaseXY> Get2DSeriesEnumerator()
		{
			return new MultiListEnumerator<SeriesBaseXY>(new System.Collections.IList[]
			{
				m_listFreeformPointLineSeries,
				m_listPointLineSeries,
				m_listSampleDataSeries,
				m_listLineCollections,
				m_listConstantLineSeries,
				m_listBarSeries,
				m_listBands,
				m_listStockStickSeries,
				m_listHighLowSeries,
				m_listAreaSeries,
				m_listIntensityGridSeries,
				m_listIntensityMeshSeries,
				m_listPolygonSeries,
				m_listSampleDataBlockSeries,
				m_listLiteLineSeries,
				m_listLiteFreeformLineSeries,
				m_listDigitalLineSeries,
			}, false);
		}
		#endregion Get2DSeriesEnumerator
	}
}

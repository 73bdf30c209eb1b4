/*
 * Loads vector map files into layers of city, line and region items. It keeps default and user
 * drawing options for each item kind, and tracks the full and visible coordinate extents used for
 * fitting, centering and visibility tests. A map is chosen through the Type or FileName dependency
 * properties: SetMapType or SetMapFileName calls LoadMap, LoadMap opens the file or a
 * caller-supplied stream, ReadMap inflates the compressed body, and ReadLayers and ReadLayer build
 * the MapLayer array published through LayersProperty. Shapefile imports are checked at once but
 * queued as TemporarySHP entries. ApplyTemporaryLayers replays them after a successful load or
 * from _InitializeResources, so AddLayer and ReplaceLayer act on whatever layer array is current
 * then. Setters mirror m_ fields into dependency properties with SetCurrentValue and report
 * changes with the ChangedMapData and ChangedRendering flags.
 */
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.Titles;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;

namespace Arction.Wpf.ChartingMVVM.Maps
{
    /// <summary>
    /// Map container.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Map container.")]
    public class Map : ChartNode
    {
        /// <summary>
        /// Draw style.
        /// </summary>
        [Description("Draw style.")]
        public enum DrawStyle
        {
            /// <summary>
            /// No map layers will be drawn in normal sense.
            /// </summary>
            Off = 0,
            /// <summary>
            /// DrawStyle from options will be used.
            /// </summary>
            Options = 1,
            /// <summary>
            /// DrawStyle from individual map items will be used. If DrawStyle is same in this case as in Options, then automatically DrawStyle.Options will be used.
            /// </summary>
            Individual = 2
        }

        /// <summary>
        /// Map type.
        /// </summary>
        [Description("Map type.")]
        public enum MapType
        {
            /// <summary>
            /// No map will be drawn.
            /// </summary>
            Off = 0,
            /// <summary>
            /// Map type is Map_Australia_Mid.
            /// </summary>
            AustraliaMid = 1,
            /// <summary>
            /// Map type is Map_Canada_USAStates_Mid.
            /// </summary>
            CanadaUSAStatesMid = 2,
            /// <summary>
            /// Map type is Map_Europe_Low.
            /// </summary>
            EuropeLow = 3,
            /// <summary>
            /// Map type is Map_Europe_Mid.
            /// </summary>
            EuropeMid = 4,
            /// <summary>
            /// Map type is Map_Europe_High.
            /// </summary>
            EuropeHigh = 5,
            /// <summary>
            /// Map type is other.
            /// </summary>
            Other = 6,
            /// <summary>
            /// Map type is Map_USA_LakesRivers_Mid.
            /// </summary>
            USALakesRiversMid = 7,
            /// <summary>
            ///   Map type is Map_USA_LakesRivers_High.
            /// </summary>
            USALakesRiversHigh = 8,
            /// <summary>
            ///   Map type is Map_USAStates_LakesRivers_Mid.
            /// </summary>
            USAStatesLakesRiversMid = 9,
            /// <summary>
            ///   Map type is Map_USAStates_LakesRivers_High.
            /// </summary>
            USAStatesLakesRiversHigh = 10,
            /// <summary>
            ///   Map type is Map_USAStates_LakesRivers_Roads_Mid.
            /// </summary>
            USAStatesLakesRiversRoadsMid = 11,
            /// <summary>
            ///   Map type is Map_World_Low.
            /// </summary>
            WorldLow = 12,
            /// <summary>
            ///   Map type is Map_World_Mid.
            /// </summary>
            WorldMid = 13,
            /// <summary>
            ///   Map type is Map_World_High.
            /// </summary>
            WorldHigh = 14,
            /// <summary>
            ///   Map type is Map_World_LakesRivers_Low.
            /// </summary>
            WorldLakesRiversLow = 15,
            /// <summary>
            ///   Map type is Map_World_LakesRivers_Mid.
            /// </summary>
            WorldLakesRiversMid = 16,
            /// <summary>
            ///   Map type is Map_NorthAmerica_Low.
            /// </summary>
            NorthAmericaLow = 17,
            /// <summary>
            ///   Map type is Map_NorthAmerica_Mid.
            /// </summary>
            NorthAmericaMid = 18,
            /// <summary>
            ///   Map type is Map_NorthAmerica_High.
            /// </summary>
            NorthAmericaHigh = 19
        }

        /// <summary>
        /// Rendering optimization
        /// </summary>
        [Description("Rendering optimization.")]
        public enum RenderingOptimization
        {
            /// <summary>
            /// No optimization.
            /// </summary>
            None = 0,

            /// <summary>
            /// Layers with same styles will be combined in rendering.
            /// </summary>
            CombinedLayers = 1
        }

        /// <summary>
        /// Kind of a pending layer change.
        /// </summary>
        private enum ChangeType
        {
            /// <summary>
            /// Add makes AddLayer insert a new slot at the target index and shift the later layers
            /// up by one. Replace makes ReplaceLayer overwrite the existing slot, so the array
            /// keeps its length.
            /// </summary>
            Add = 0,
            Replace = 1
        }

        /// <summary>
        /// Pending layer change from SHP file.
        /// </summary>
        private struct TemporarySHP
        {
            /// <summary>
            /// Path of the .shp file. It is converted once when queued and again when
            /// ApplyTemporaryLayers replays the entry, so the file is read twice.
            /// </summary>
            public string m_sourceFile;
            /// <summary>
            /// For the plain import overloads this holds the converter's output path; for the
            /// overloads taking configFile it holds the configuration file path. AddLayer and
            /// ReplaceLayer call ConvertFromFile with it when it is non-null and ConvertShapeFile
            /// when it is null.
            /// </summary>
            public string m_temporaryConvertedMap;
            /// <summary>
            /// When true, ApplyTemporaryLayers deletes the file named in m_temporaryConvertedMap
            /// after replaying the entry. The configuration overloads set it to false, so the
            /// configuration file they store in that field is kept on disk.
            /// </summary>
            public bool m_deleteRelatedFile;
            /// <summary>
            /// Zero-based layer slot. For an Add entry it may equal the layer count, which appends
            /// after the last layer; ImportNewLayer rejects anything larger.
            /// </summary>
            public int m_iTargetLayerIndex;
            public ChangeType m_changeType;
        }

        #region Constants

        /// <summary>
        /// Default palette read by the Init*Options methods. Land regions use ColorLandFill1 as
        /// fill and ColorLandFill2 as gradient color, with ColorBorder as outline color.
        /// </summary>
        internal static ColorRD ColorLandFill1 = ColorRD.White;
        internal static ColorRD ColorLandFill2 = ColorRD.Gray;
        internal static ColorRD ColorBorder = ColorRD.Black;
        /// <summary>
        /// Lake fill and gradient colors. ColorLakeFill2 is also the lake outline color, and
        /// ColorRiver is that same color made fully opaque, so rivers match lake edges.
        /// </summary>
        internal static ColorRD ColorLakeFill1 = ColorRD.FromArgb(255, 0, 128, 255);
        internal static ColorRD ColorLakeFill2 = ColorRD.FromArgb(255, 0, 128, 192);
        internal static ColorRD ColorRiver = ColorRD.FromArgb(255, ColorLakeFill2);
        /// <summary>
        /// Road lines use ColorRoad. Regions of the Other kind use ColorOthersRegion1 as fill, and
        /// ColorOthersRegion2 both as gradient and outline color.
        /// </summary>
        internal static ColorRD ColorRoad = ColorRD.Black;
        internal static ColorRD ColorOthersRegion1 = ColorRD.FromArgb(255, 255, 255);
        internal static ColorRD ColorOthersRegion2 = ColorRD.FromArgb(200, 200, 200);

        /// <summary> Change flag for map data and path changes. </summary>
        private const uint ChangedMapData = 1024u;

        /// <summary> Change flag for rendering related changes. </summary>
        private const uint ChangedRendering = 16384u;

        #endregion

        #region Fields

        /// <summary>
        /// Queue of pending shapefile imports. It is NonSerialized, so it is null after
        /// deserialization until _InitializeResources creates it; ApplyTemporaryLayers empties it
        /// after each replay.
        /// </summary>
        [NonSerialized] private List<TemporarySHP> m_temporarySHPAddedAndReplaced;
        /// <summary>
        /// Header of the most recently read map. ReadMap, AddLayer and ReplaceLayer overwrite it
        /// and copy its description into DescriptionProperty.
        /// </summary>
        [NonSerialized] internal MapHeader m_mapHeader;
        /// <summary>
        /// Owner cast to ViewXY. Most methods re-read it from m_owner at their start instead of
        /// relying on a value stored earlier.
        /// </summary>
        [NonSerialized] internal ViewXY m_viewXY;
        /// <summary>
        /// Selected map type. Off makes ScanMapFolder return null and keeps SetMapType from
        /// loading; Other is what UpdateMapTypeFromFileName picks when the file name matches none
        /// of the names it checks.
        /// </summary>
        internal MapType m_mapType;
        /// <summary>
        /// Headers of map files found in m_strPath by ScanMapFolder. The list is null when the type
        /// is Off, the folder is missing or empty, or scanning throws.
        /// </summary>
        [NonSerialized] internal List<MapHeader> m_names;
        /// <summary>
        /// Map folder. OnPathChanged strips any trailing backslashes from it, and LoadMap joins it
        /// with BSlash, the file name and MapExtension.
        /// </summary>
        internal string m_strPath;
        /// <summary>
        /// Map base name without folder or extension. SetMapType sets it to the enum name, and
        /// SetMapFileName sets it to the file name with its path and extension stripped.
        /// </summary>
        internal string m_strFileName;
        internal CityOptions m_cityOptions;
        internal RegionOptions m_landOptions;
        internal RegionOptions m_lakeOptions;
        internal LineOptions m_riverOptions;
        internal LineOptions m_roadOptions;
        internal RegionOptions m_otherOptions;
        /// <summary>
        /// Set by Fit when it returns without applying ranges because the view, surface or zoom
        /// options are missing or the surface is not yet usable. Cleared when a Fit call goes on to
        /// set the axis ranges.
        /// </summary>
        internal bool m_bChartHasFaultySize;
        internal bool m_bOverlapLabels;
        /// <summary>
        /// Index into the view's axis list. UpdateYAxisIndex, UpdateXAxisIndex and
        /// _InitializeResources fall back to 0 when the index is out of range; the resolved axis
        /// objects are cached in m_axisY and m_axisX.
        /// </summary>
        internal int m_iYAxisIndex;
        internal int m_iXAxisIndex;
        /// <summary>
        /// Loaded layers in drawing priority order, with each layer's m_iPriority equal to its
        /// index. A slot can be null after RemoveLayer. A null array means nothing is loaded, and
        /// the Layers getter then calls LoadMap.
        /// </summary>
        [NonSerialized] internal MapLayer[] m_mapLayers;
        /// <summary>
        /// Dirty flag for anything that changes what is drawn: map selection, axis index, items
        /// turning visible, fresh resource initialization and background list changes.
        /// </summary>
        [NonSerialized] internal bool m_bMapDataChanged;
        [NonSerialized] internal bool m_axisDataError;
        [NonSerialized] internal List<PointFloat>[] m_mapItemsFoundFromView;
        [NonSerialized] internal City[] m_aCities;
        [NonSerialized] internal List<TileLayer> m_listTileLayersTemporary;
        /// <summary>
        /// Set by _Load; a forced _Load reloads at once only while this flag is still false.
        /// </summary>
        [NonSerialized] internal bool m_bInit;
        /// <summary>
        /// Last force flag given to _Load. _Reload reads it to decide whether background textures
        /// are also disposed.
        /// </summary>
        [NonSerialized] internal bool m_bForceMapReload;
        /// <summary>
        /// Item and layer currently under the pointer. Turning AllowUserInteraction off clears the
        /// item, and Dispose disposes both.
        /// </summary>
        [NonSerialized] internal MapItem m_mapItemMouseOver;
        [NonSerialized] internal MapLayer m_mapLayerMouseOver;
        [NonSerialized] internal bool m_bHighlightChanged;
        [NonSerialized] internal bool m_bMouseOverChanged;
        /// <summary>
        /// Text draw items in use and spare ones. ReleaseMapData strips their object and font
        /// references and empties both lists.
        /// </summary>
        [NonSerialized] internal List<BatchTextDrawItem> m_listStreamInfoDrawItems;
        [NonSerialized] internal List<BatchTextDrawItem> m_listStreamInfoDrawItemsFree;
        /// <summary>
        /// Full path of the last map that loaded successfully. LoadMap returns at once when the new
        /// path equals it and layers are still held.
        /// </summary>
        [NonSerialized] internal string m_strLastMap;
        /// <summary>
        /// Full path of the last map whose loading threw. LoadMap refuses that same path until a
        /// later successful load clears this field.
        /// </summary>
        [NonSerialized] internal string m_strBadMap;
        [NonSerialized] internal AxisY m_axisY;
        [NonSerialized] internal AxisX m_axisX;
        /// <summary>
        /// Caller-supplied map stream that LoadMap reads instead of opening a file. LoadMap rewinds
        /// it to position 0 before each read and does not close it.
        /// </summary>
        private Stream m_mapFileStreamForUwp;
        /// <summary>
        /// Records which m_mapFileStreamForUwp value produced the last successful full load; it is
        /// cleared when a load fails.
        /// </summary>
        private Stream m_cachedRefMapStreamForUwp;
        /// <summary>
        /// Running item id. ReadLayers and AddLayer/ReplaceLayer reset it to 0 before each layer,
        /// and ReadLayer increments it once per item, so ids are unique only within one layer.
        /// </summary>
        private int m_iMapItemId;
        /// <summary>
        /// Last pointer movement in pixels computed by _TrackMouse; _ResetTracking sets both deltas
        /// to 0.
        /// </summary>
        [NonSerialized] internal int m_iPositionChangeX;
        [NonSerialized] internal int m_iPositionChangeY;
        /// <summary>
        /// Number of _TrackMouse calls since _StartMouseTracking. While it is 0, deltas are
        /// measured from the start point; after that, from the previous call's point.
        /// </summary>
        [NonSerialized] private int m_drawCounts;
        /// <summary>
        /// Pointer position from the latest _TrackMouse call, used as the reference for the next
        /// delta.
        /// </summary>
        [NonSerialized] private PointInt m_pointPositionNew;
        /// <summary>
        /// Snapshot of the m_listBackground entries, used by _UpdateBackgrounds to notice added,
        /// removed or replaced backgrounds. Null forces a rebuild on the next call.
        /// </summary>
        [NonSerialized] private MapBackground[] m_background_texture;
        /// <summary>
        /// Live tile layer collection, kept equal to TileLayersProperty by OnTileLayersChanged.
        /// </summary>
        internal TileLayerCollection m_listTileLayers;

        /// <summary> Index of map disposable resource. </summary>
        [NonSerialized] internal int m_iMapDisposable = -1;

        /// <summary>
        ///   Draw type of map.
        /// </summary>
        internal RenderingOptimization m_drawOptimization = RenderingOptimization.CombinedLayers;

        /// <summary>
        /// Default tile disk cache folder.
        /// </summary>
        internal string m_strTileDiskCacheFolder = System.IO.Path.GetTempPath();

        /// <summary>
        /// How highlight will be drawn when mouse is over map item.
        /// </summary>
        internal Highlight m_mouseOverHighLight = Highlight.Simple;

        /// <summary>
        /// Allow mouse interaction for map items?
        /// </summary>
        internal bool m_bMouseInteraction = true;

        /// <summary>
        /// Simple highlight color associated with mouse interactive over map item.
        /// </summary>
        internal ColorRD m_colorSimpleHighlight = ColorRD.FromArgb(100, ColorRD.Lime);

        /// <summary>
        ///   Layer index before intensity series will be drawn.
        /// </summary>
        internal int m_iRenderIntensitySeriesBeforeLayerIndex = -1;

        /// <summary>
        ///   Number of map layer which contains map item under mouse.
        /// </summary>
        internal int m_iMouseOverMapItemLayer = -1;

        /// <summary>
        /// Visible area in map coordinates, used by UpdateVisibility and _IsWithinView. The
        /// defaults cover longitude -180..180 and latitude -90..90.
        /// </summary>
        [NonSerialized] internal double m_positionXMinView = -180.0;
        [NonSerialized] internal double m_positionXMaxView = 180.0;
        [NonSerialized] internal double m_positionYMinView = -90.0;
        [NonSerialized] internal double m_positionYMaxView = 90.0;
        /// <summary>
        /// Extent of the loaded data. ReadLayers overwrites it with the file's bounds, AddLayer and
        /// ReplaceLayer only widen it, and SetMapType, SetMapFileName and OnDeserialized reset it
        /// to the whole globe.
        /// </summary>
        [NonSerialized] internal double m_positionXMinFull = -180.0;
        [NonSerialized] internal double m_positionXMaxFull = 180.0;
        [NonSerialized] internal double m_positionYMinFull = -90.0;
        [NonSerialized] internal double m_positionYMaxFull = 90.0;

        /// <summary>
        /// Lets Fit skip exactly one call made while the surface is 1000 pixels wide; the first
        /// such skip sets it to false.
        /// </summary>
        private bool firstime = true;

        /// <summary>
        /// Pointer position stored by _StartMouseTracking, the reference for the first _TrackMouse
        /// delta.
        /// </summary>
        [NonSerialized] private PointInt m_pointPositionLast = new PointInt(0, 0);

        /// <summary>
        /// Background list used at runtime. OnBackgroundsChanged replaces it whenever
        /// BackgroundsProperty changes, which already happens once during Init.
        /// </summary>
        internal MapBackgroundCollection m_listBackground = new MapBackgroundCollection();

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Map"/> class.
        /// </summary>
        public Map()
        {
            // Used directly and by CreateInstanceCore for cloning. No owner or axes are set here,
            // so _InitializeResources or _UpdateTiles resolve them later from the stored axis
            // indexes.
            Init();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Map"/> class.
        /// </summary>
        /// <param name="owner">Owner of chart node.</param>
        /// <param name="axisX"> X axis associated with map.</param>
        /// <param name="axisY"> Y axis associated with map.</param>
        public Map(IChartNode owner, AxisX axisX, AxisY axisY)
            : base(owner)
        {
            m_axisY = axisY;
            m_axisX = axisX;

            // Mouse scaling of each axis is enabled exactly when the view's aspect ratio mode is
            // Off. SetMapType and SetMapFileName repeat the same rule before loading.
            m_viewXY = m_owner as ViewXY;
            if (m_viewXY != null && m_viewXY.m_zoomPanOptions != null &&
                m_mapType != MapType.Off && m_axisY != null && m_axisX != null)
            {
                m_axisX.m_bAllowMouseScaling = m_viewXY.m_zoomPanOptions.m_aspectRatio.m_aspectRatio == ViewAspectRatio.Off;
                m_axisY.m_bAllowMouseScaling = m_viewXY.m_zoomPanOptions.m_aspectRatio.m_aspectRatio == ViewAspectRatio.Off;
            }

            Init();
        }

        /// <summary>
        /// Common initialization.
        /// </summary>
        private void Init()
        {
            // Builds the non-serialized state: header, backgrounds, default options, map folder,
            // folder scan and tile lists. m_strPath is assigned before PathProperty is set, so
            // OnPathChanged finds the value unchanged and neither rescans nor notifies.
            m_mapHeader = new MapHeader();

            // Setting the property runs OnBackgroundsChanged. That attaches the new collection and
            // makes it m_listBackground, replacing the collection from the field initializer.
            Backgrounds = new MapBackgroundCollection();

            InitCityOptions();
            InitLandOptions();
            InitLakeOptions();
            InitRiverOptions();
            InitRoadOptions();
            InitOtherOptions();

            //Init paths
            string strFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            // The map folder defaults to the common application data folder with
            // ChartConstants.MapsPath appended.
            m_strPath = strFolder + ChartConstants.MapsPath;

            //Init file name list
            m_names = ScanMapFolder();

            //Update dependency properties
            this.SetCurrentValue(PathProperty, m_strPath);
            // m_mapType is still at its default Off during construction, so the scan just before
            // this returns null and Names starts out null.
            this.SetCurrentValue(NamesProperty, m_names);
            // Same value as the m_colorSimpleHighlight field default: lime with alpha 100.
            this.SetCurrentValue(SimpleHighlightColorProperty, Color.FromArgb(100, Colors.Lime.R, Colors.Lime.G, Colors.Lime.B));

            //Init tile layers
            TileLayers = new TileLayerCollection();
            // Together with the TileLayers assignment above, which attaches a fresh collection
            // through OnTileLayersChanged, this leaves both tile lists empty and non-null.
            m_listTileLayersTemporary = new List<TileLayer>();
        }

        /// <summary>
        /// Creates default city options.
        /// </summary>
        private void InitCityOptions()
        {
            // Any previous options object is disposed before the default replaces it. The final
            // SetCurrentValue finds m_cityOptions already equal, so OnCityOptionsChanged returns
            // without disposing the new object.
            if (m_cityOptions != null)
            {
                m_cityOptions.Dispose();
            }

            m_cityOptions = new CityOptions(this);
            this.SetCurrentValue(CityOptionsProperty, m_cityOptions);
        }

        /// <summary>
        /// Creates default land options.
        /// </summary>
        private void InitLandOptions()
        {
            // Land defaults: linear gradient from ColorLandFill1 to ColorLandFill2, ColorBorder
            // outline 1.8 wide with normal anti-aliasing, and the MapLand font preset. Each
            // Init*Options method disposes the options it replaces and publishes the new object
            // last.
            if (m_landOptions != null)
            {
                m_landOptions.Dispose();
            }

            m_landOptions = new RegionOptions(this);
            m_landOptions.m_fill.m_enumGradientFillType = GradientFill.Linear;
            ChartTools.SetColor(ref m_landOptions.m_fill.m_color, ColorLandFill1, ref m_landOptions.m_fill.m_colorUI);
            ChartTools.SetColor(ref m_landOptions.m_fill.m_colorGradient, ColorLandFill2, ref m_landOptions.m_fill.m_colorGradientUI);
            // Any font reference the new options object already holds is disposed before a
            // reference built from the preset description replaces it. The same step appears in
            // every Init*Options method.
            if (m_landOptions.m_itemNameTextStyle.m_fontRef != null)
            {
                m_landOptions.m_itemNameTextStyle.m_fontRef.Dispose();
            }
            m_landOptions.m_itemNameTextStyle.m_fontDescription = FontPresets.Create(FontPreset.MapLand);
            m_landOptions.m_itemNameTextStyle.m_fontRef = ExtensionsClass.CreateFontRef(m_landOptions.m_itemNameTextStyle.m_fontDescription, m_landOptions.m_itemNameTextStyle);
            ChartTools.SetColor(ref m_landOptions.m_lineStyle.m_color, ColorBorder, ref m_landOptions.m_lineStyle.m_colorUI);
            m_landOptions.m_lineStyle.m_enumAntiAliasing = LineAntialias.Normal;
            m_landOptions.m_lineStyle.m_dWidth = 1.8;

            //Update dependency properties
            m_landOptions.m_fill.SetCurrentValue(Fill.GradientFillProperty, m_landOptions.m_fill.m_enumGradientFillType);
            // Each m_ value set above is copied into the matching dependency property, so the
            // public properties report these defaults instead of their registered metadata
            // defaults.
            m_landOptions.m_fill.SetCurrentValue(Fill.ColorProperty, m_landOptions.m_fill.m_color.ToMediaColor());
            m_landOptions.m_fill.SetCurrentValue(Fill.GradientColorProperty, m_landOptions.m_fill.m_colorGradient.ToMediaColor());

            m_landOptions.m_itemNameTextStyle.SetCurrentValue(TitleBase.FontProperty, m_landOptions.m_itemNameTextStyle.m_fontRef);

            m_landOptions.m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, m_landOptions.m_lineStyle.m_color.ToMediaColor());
            m_landOptions.m_lineStyle.SetCurrentValue(LineStyle.AntiAliasingProperty, m_landOptions.m_lineStyle.m_enumAntiAliasing);
            m_landOptions.m_lineStyle.SetCurrentValue(LineStyle.WidthProperty, m_landOptions.m_lineStyle.m_dWidth);

            //Update dependency property
            this.SetCurrentValue(LandOptionsProperty, m_landOptions);
        }

        /// <summary>
        /// Creates default lake options.
        /// </summary>
        private void InitLakeOptions()
        {
            // Lake defaults: radial gradient from ColorLakeFill1 to ColorLakeFill2 and the MapLake
            // font preset. The outline color is set to ColorLakeFill2 even though the outline
            // starts hidden.
            if (m_lakeOptions != null)
            {
                m_lakeOptions.Dispose();
            }

            m_lakeOptions = new RegionOptions(this);
            m_lakeOptions.m_fill.m_enumGradientFillType = GradientFill.Radial;
            ChartTools.SetColor(ref m_lakeOptions.m_fill.m_color, ColorLakeFill1, ref m_lakeOptions.m_fill.m_colorUI);
            ChartTools.SetColor(ref m_lakeOptions.m_fill.m_colorGradient, ColorLakeFill2, ref m_lakeOptions.m_fill.m_colorGradientUI);
            if (m_lakeOptions.m_itemNameTextStyle.m_fontRef != null)
            {
                m_lakeOptions.m_itemNameTextStyle.m_fontRef.Dispose();
            }
            m_lakeOptions.m_itemNameTextStyle.m_fontDescription = FontPresets.Create(FontPreset.MapLake);
            m_lakeOptions.m_itemNameTextStyle.m_fontRef = ExtensionsClass.CreateFontRef(m_lakeOptions.m_itemNameTextStyle.m_fontDescription, m_lakeOptions.m_itemNameTextStyle);
            // The outline is hidden, and LineVisibleProperty is updated below with the same false
            // value.
            m_lakeOptions.m_bShowLine = false;
            ChartTools.SetColor(ref m_lakeOptions.m_lineStyle.m_color, ColorLakeFill2, ref m_lakeOptions.m_lineStyle.m_colorUI);

            //Update dependency properties
            m_lakeOptions.m_fill.SetCurrentValue(Fill.GradientFillProperty, m_lakeOptions.m_fill.m_enumGradientFillType);
            m_lakeOptions.m_fill.SetCurrentValue(Fill.ColorProperty, m_lakeOptions.m_fill.m_color.ToMediaColor());
            m_lakeOptions.m_fill.SetCurrentValue(Fill.GradientColorProperty, m_lakeOptions.m_fill.m_colorGradient.ToMediaColor());

            m_lakeOptions.m_itemNameTextStyle.SetCurrentValue(TitleBase.FontProperty, m_lakeOptions.m_itemNameTextStyle.m_fontRef);

            m_lakeOptions.SetCurrentValue(RegionOptions.LineVisibleProperty, m_lakeOptions.m_bShowLine);
            m_lakeOptions.m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, m_lakeOptions.m_lineStyle.m_color.ToMediaColor());

            //Update dependency property
            this.SetCurrentValue(LakeOptionsProperty, m_lakeOptions);
        }

        /// <summary>
        /// Creates default river options.
        /// </summary>
        private void InitRiverOptions()
        {
            // River defaults: ColorRiver lines with normal anti-aliasing and the MapRiver font
            // preset. The line width keeps the LineOptions default, and ReadLayer later enables
            // automatic width on river layers.
            if (m_riverOptions != null)
            {
                m_riverOptions.Dispose();
            }

            m_riverOptions = new LineOptions(this);
            ChartTools.SetColor(ref m_riverOptions.m_lineStyle.m_color, ColorRiver, ref m_riverOptions.m_lineStyle.m_colorUI);
            m_riverOptions.m_lineStyle.m_enumAntiAliasing = LineAntialias.Normal;
            if (m_riverOptions.m_itemNameTextStyle.m_fontRef != null)
            {
                m_riverOptions.m_itemNameTextStyle.m_fontRef.Dispose();
            }
            m_riverOptions.m_itemNameTextStyle.m_fontDescription = FontPresets.Create(FontPreset.MapRiver);
            m_riverOptions.m_itemNameTextStyle.m_fontRef = ExtensionsClass.CreateFontRef(m_riverOptions.m_itemNameTextStyle.m_fontDescription, m_riverOptions.m_itemNameTextStyle);

            //Update dependency properties
            m_riverOptions.m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, m_riverOptions.m_lineStyle.m_color.ToMediaColor());
            m_riverOptions.m_lineStyle.SetCurrentValue(LineStyle.AntiAliasingProperty, m_riverOptions.m_lineStyle.m_enumAntiAliasing);
            m_riverOptions.m_itemNameTextStyle.SetCurrentValue(TitleBase.FontProperty, m_riverOptions.m_itemNameTextStyle.m_fontRef);

            //Update dependency property
            this.SetCurrentValue(RiverOptionsProperty, m_riverOptions);
        }

        /// <summary>
        /// Creates default road options.
        /// </summary>
        private void InitRoadOptions()
        {
            // Road defaults: ColorRoad lines with normal anti-aliasing, the MapRoad font preset,
            // and a label shadow with semi-transparent white drop and contrast colors (alpha 60
            // and 200).
            if (m_roadOptions != null)
            {
                m_roadOptions.Dispose();
            }

            m_roadOptions = new LineOptions(this);
            ChartTools.SetColor(ref m_roadOptions.m_lineStyle.m_color, ColorRoad, ref m_roadOptions.m_lineStyle.m_colorUI);
            m_roadOptions.m_lineStyle.m_enumAntiAliasing = LineAntialias.Normal;
            if (m_roadOptions.m_itemNameTextStyle.m_fontRef != null)
            {
                m_roadOptions.m_itemNameTextStyle.m_fontRef.Dispose();
            }
            m_roadOptions.m_itemNameTextStyle.m_fontDescription = FontPresets.Create(FontPreset.MapRoad);
            m_roadOptions.m_itemNameTextStyle.m_fontRef = ExtensionsClass.CreateFontRef(m_roadOptions.m_itemNameTextStyle.m_fontDescription, m_roadOptions.m_itemNameTextStyle);
            // Both shadow colors are set as internal and UI pairs and then mirrored into the
            // TextShadow dependency properties below.
            ChartTools.SetColor(ref m_roadOptions.m_itemNameTextStyle.m_shadow.m_color, ColorRD.FromArgb(60, 255, 255, 255), ref m_roadOptions.m_itemNameTextStyle.m_shadow.m_colorUI);
            ChartTools.SetColor(ref m_roadOptions.m_itemNameTextStyle.m_shadow.m_contrastColor, ColorRD.FromArgb(200, 255, 255, 255), ref m_roadOptions.m_itemNameTextStyle.m_shadow.m_contrastColorUI);

            //Update dependency properties
            m_roadOptions.m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, m_roadOptions.m_lineStyle.m_color.ToMediaColor());
            m_roadOptions.m_lineStyle.SetCurrentValue(LineStyle.AntiAliasingProperty, m_roadOptions.m_lineStyle.m_enumAntiAliasing);
            m_roadOptions.m_itemNameTextStyle.SetCurrentValue(TitleBase.FontProperty, m_roadOptions.m_itemNameTextStyle.m_fontRef);
            m_roadOptions.m_itemNameTextStyle.m_shadow.SetCurrentValue(TextShadow.DropColorProperty, m_roadOptions.m_itemNameTextStyle.m_shadow.m_color.ToMediaColor());
            m_roadOptions.m_itemNameTextStyle.m_shadow.SetCurrentValue(TextShadow.ContrastColorProperty, m_roadOptions.m_itemNameTextStyle.m_shadow.m_contrastColor.ToMediaColor());

            //Update dependency property
            this.SetCurrentValue(RoadOptionsProperty, m_roadOptions);
        }

        /// <summary>
        /// Creates default other region options.
        /// </summary>
        private void InitOtherOptions()
        {
            // Defaults for regions of the Other kind: MapOther font, radial gradient from
            // ColorOthersRegion1 to ColorOthersRegion2, and a ColorOthersRegion2 outline.
            if (m_otherOptions != null)
            {
                m_otherOptions.Dispose();
            }

            m_otherOptions = new RegionOptions(this);
            if (m_otherOptions.m_itemNameTextStyle.m_fontRef != null)
            {
                m_otherOptions.m_itemNameTextStyle.m_fontRef.Dispose();
            }
            m_otherOptions.m_itemNameTextStyle.m_fontDescription = FontPresets.Create(FontPreset.MapOther);
            m_otherOptions.m_itemNameTextStyle.m_fontRef = ExtensionsClass.CreateFontRef(m_otherOptions.m_itemNameTextStyle.m_fontDescription, m_otherOptions.m_itemNameTextStyle);
            m_otherOptions.m_fill.m_enumGradientFillType = GradientFill.Radial;
            ChartTools.SetColor(ref m_otherOptions.m_fill.m_color, ColorOthersRegion1, ref m_otherOptions.m_fill.m_colorUI);
            ChartTools.SetColor(ref m_otherOptions.m_fill.m_colorGradient, ColorOthersRegion2, ref m_otherOptions.m_fill.m_colorGradientUI);
            ChartTools.SetColor(ref m_otherOptions.m_lineStyle.m_color, ColorOthersRegion2, ref m_otherOptions.m_lineStyle.m_colorUI);

            //Update dependency properties
            m_otherOptions.m_itemNameTextStyle.SetCurrentValue(TitleBase.FontProperty, m_otherOptions.m_itemNameTextStyle.m_fontRef);
            m_otherOptions.m_fill.SetCurrentValue(Fill.GradientFillProperty, m_otherOptions.m_fill.m_enumGradientFillType);
            m_otherOptions.m_fill.SetCurrentValue(Fill.ColorProperty, m_otherOptions.m_fill.m_color.ToMediaColor());
            m_otherOptions.m_fill.SetCurrentValue(Fill.GradientColorProperty, m_otherOptions.m_fill.m_colorGradient.ToMediaColor());
            m_otherOptions.m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, m_otherOptions.m_lineStyle.m_color.ToMediaColor());

            //Update dependency property
            this.SetCurrentValue(OtherOptionsProperty, m_otherOptions);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Changes current map type.
        /// </summary>
        /// <param name="_mapType"> Map type.</param>
        private void SetMapType(MapType _mapType)
        {
            // The old name is captured before m_strFileName changes, so MapChanged can report both
            // the previous and the new map name.
            string oldName = m_strFileName;

            m_mapType = _mapType;

            // A type change resets both the full and the visible extents to the whole globe. A
            // successful load then replaces the full extent with the file's own bounds in
            // ReadLayers.
            m_positionYMaxFull = 90.0;
            m_positionYMinFull = -90.0;
            m_positionXMinFull = -180.0;
            m_positionXMaxFull = 180.0;

            m_positionYMinView = -90.0;
            m_positionYMaxView = 90.0;
            m_positionXMinView = -180.0;
            m_positionXMaxView = 180.0;

            // The enum name serves as the file base name; for example, WorldMid makes LoadMap look
            // for WorldMid plus MapExtension inside m_strPath. Off also yields its name, but the
            // check below keeps it from loading.
            m_strFileName = m_mapType.ToString();
            m_viewXY = m_owner as ViewXY;
            // Loading runs only when the owner is a ViewXY with zoom options, both axes are known
            // and the type is not Off. Otherwise the map is loaded later, for example on the first
            // read of Layers.
            if (m_viewXY != null && m_viewXY.m_zoomPanOptions != null &&
                m_mapType != MapType.Off && m_axisY != null && m_axisX != null)
            {
                m_axisX.m_bAllowMouseScaling = m_viewXY.m_zoomPanOptions.m_aspectRatio.m_aspectRatio == ViewAspectRatio.Off;
                m_axisY.m_bAllowMouseScaling = m_viewXY.m_zoomPanOptions.m_aspectRatio.m_aspectRatio == ViewAspectRatio.Off;

                //Just load map disregard user options.
                LoadMap(true);
            }

            // The dirty flag and the ChangedMapData notification are raised whether or not a load
            // happened.
            m_bMapDataChanged = true;

            _OnPropertyChangedNonSerialized(this, this, ChangedMapData, "");

            // MapChanged fires only when a handler is attached and the chart surface reports
            // loaded. It is invoked through the surface's _InvokeDelegate rather than called
            // directly.
            if (MapChanged != null && ExtensionsClass.IsLoaded(m_chartSurface, false))
            {
                MapChangedEventArgs args = new MapChangedEventArgs();
                args.NewMapName = m_strFileName;
                args.OldMapName = oldName;
                m_chartSurface._InvokeDelegate(MapChanged, new object[] { this, args });
            }
        }

        /// <summary>
        /// Updates m_mapType based on m_strFileName.
        /// </summary>
        private void UpdateMapTypeFromFileName()
        {
            // Matches the file name against enum names with an exact, case-sensitive comparison. A
            // name of EuropeMid selects EuropeMid, while europemid or any unmatched name falls
            // through to Other.
            if (MapType.AustraliaMid.ToString() == m_strFileName)
            {
                m_mapType = MapType.AustraliaMid;
            }
            else if (MapType.CanadaUSAStatesMid.ToString() == m_strFileName)
            {
                m_mapType = MapType.CanadaUSAStatesMid;
            }
            else if (MapType.EuropeLow.ToString() == m_strFileName)
            {
                m_mapType = MapType.EuropeLow;
            }
            else if (MapType.EuropeMid.ToString() == m_strFileName)
            {
                m_mapType = MapType.EuropeMid;
            }
            else if (MapType.EuropeHigh.ToString() == m_strFileName)
            {
                m_mapType = MapType.EuropeHigh;
            }
            else if (MapType.NorthAmericaLow.ToString() == m_strFileName)
            {
                m_mapType = MapType.NorthAmericaLow;
            }
            else if (MapType.NorthAmericaMid.ToString() == m_strFileName)
            {
                m_mapType = MapType.NorthAmericaMid;
            }
            else if (MapType.NorthAmericaHigh.ToString() == m_strFileName)
            {
                m_mapType = MapType.NorthAmericaHigh;
            }
            else if (MapType.USALakesRiversMid.ToString() == m_strFileName)
            {
                m_mapType = MapType.USALakesRiversMid;
            }
            else if (MapType.USALakesRiversHigh.ToString() == m_strFileName)
            {
                m_mapType = MapType.USALakesRiversHigh;
            }
            else if (MapType.USAStatesLakesRiversMid.ToString() == m_strFileName)
            {
                m_mapType = MapType.USAStatesLakesRiversMid;
            }
            else if (MapType.USAStatesLakesRiversHigh.ToString() == m_strFileName)
            {
                m_mapType = MapType.USAStatesLakesRiversHigh;
            }
            else if (MapType.USAStatesLakesRiversRoadsMid.ToString() == m_strFileName)
            {
                m_mapType = MapType.USAStatesLakesRiversRoadsMid;
            }
            else if (MapType.WorldMid.ToString() == m_strFileName)
            {
                m_mapType = MapType.WorldMid;
            }
            else if (MapType.WorldHigh.ToString() == m_strFileName)
            {
                m_mapType = MapType.WorldHigh;
            }
            else if (MapType.WorldLakesRiversLow.ToString() == m_strFileName)
            {
                m_mapType = MapType.WorldLakesRiversLow;
            }
            else if (MapType.WorldLakesRiversMid.ToString() == m_strFileName)
            {
                m_mapType = MapType.WorldLakesRiversMid;
            }
            else
            {
                // Custom map files keep the name from the file and are marked Other.
                m_mapType = MapType.Other;
            }
        }

        /// <summary>
        /// Changes map file name.
        /// </summary>
        /// <param name="fullFileName"> New map file name to show.</param>
        private void SetMapFileName(string fullFileName)
        {
            // Only the base name is kept: a path ending in EuropeLow plus the map extension stores
            // EuropeLow, and the type is then derived from that name.
            m_strFileName = System.IO.Path.GetFileNameWithoutExtension(fullFileName);

            m_bMapDataChanged = true;

            UpdateMapTypeFromFileName();

            // Extents are reset before loading, as in SetMapType, so the loaded file's own bounds
            // replace them.
            m_positionYMaxFull = 90.0;
            m_positionYMinFull = -90.0;
            m_positionXMinFull = -180.0;
            m_positionXMaxFull = 180.0;

            m_positionYMinView = -90.0;
            m_positionYMaxView = 90.0;
            m_positionXMinView = -180.0;
            m_positionXMaxView = 180.0;

            // Same load gate as SetMapType. Unlike SetMapType, this method raises no notification
            // or MapChanged event itself; OnFileNameChanged does that after calling it.
            m_viewXY = m_owner as ViewXY;
            if (m_viewXY != null && m_viewXY.m_zoomPanOptions != null &&
                m_mapType != MapType.Off && m_axisY != null && m_axisX != null)
            {
                m_axisX.m_bAllowMouseScaling = m_viewXY.m_zoomPanOptions.m_aspectRatio.m_aspectRatio == ViewAspectRatio.Off;
                m_axisY.m_bAllowMouseScaling = m_viewXY.m_zoomPanOptions.m_aspectRatio.m_aspectRatio == ViewAspectRatio.Off;

                //Just load map disregard user options.
                LoadMap(true);
            }
        }

        /// <summary>
        /// Updates city options.
        /// </summary>
        /// <param name="newCityOptions">New city options.</param>
        private void UpdateCityOptions(CityOptions newCityOptions)
        {
            // All Update*Options methods follow this pattern. The current instance is ignored, the
            // replaced object is disposed, and a non-null replacement gets its resources bound to
            // this map. Null is turned into fresh defaults through Init*Options, which also writes
            // them back into the dependency property.
            if (newCityOptions == m_cityOptions)
            {
                return;
            }

            if (m_cityOptions != null && m_cityOptions != newCityOptions)
            {
                m_cityOptions.Dispose();
            }

            m_cityOptions = newCityOptions;

            if (m_cityOptions != null)
            {
                m_cityOptions._InitializeResources(this);
            }
            else
            {
                InitCityOptions();
            }
        }

        /// <summary>
        /// Updates land options.
        /// </summary>
        /// <param name="newOptions"> New land options.</param>
        private void UpdateLandOptions(RegionOptions newOptions)
        {
            if (newOptions == m_lakeOptions)
            {
                return;
            }

            if (m_landOptions != null && m_landOptions != newOptions)
            {
                m_landOptions.Dispose();
            }

            // The replacement becomes the live land options; null rebuilds them through
            // InitLandOptions.
            m_landOptions = newOptions;

            if (m_landOptions != null)
            {
                m_landOptions._InitializeResources(this);
            }
            else
            {
                InitLandOptions();
            }
        }

        /// <summary>
        /// Updates lake options.
        /// </summary>
        /// <param name="newOptions">New lake options.</param>
        private void UpdateLakeOptions(RegionOptions newOptions)
        {
            if (newOptions == m_lakeOptions)
            {
                return;
            }

            if (m_lakeOptions != null && m_lakeOptions != newOptions)
            {
                m_lakeOptions.Dispose();
            }

            // The replacement becomes the live lake options; null rebuilds them through
            // InitLakeOptions.
            m_lakeOptions = newOptions;

            if (m_lakeOptions != null)
            {
                m_lakeOptions._InitializeResources(this);
            }
            else
            {
                InitLakeOptions();
            }
        }

        /// <summary>
        /// Update river options.
        /// </summary>
        /// <param name="newOptions">New river options.</param>
        private void UpdateRiverOptions(LineOptions newOptions)
        {
            if (newOptions == m_riverOptions)
            {
                return;
            }

            if (m_riverOptions != null && m_riverOptions != newOptions)
            {
                m_riverOptions.Dispose();
            }

            // The replacement becomes the live river options; null rebuilds them through
            // InitRiverOptions.
            m_riverOptions = newOptions;

            if (m_riverOptions != null)
            {
                m_riverOptions._InitializeResources(this);
            }
            else
            {
                InitRiverOptions();
            }
        }

        /// <summary>
        /// Update road options.
        /// </summary>
        /// <param name="newOptions">New road options.</param>
        private void UpdateRoadOptions(LineOptions newOptions)
        {
            if (newOptions == m_roadOptions)
            {
                return;
            }

            if (m_roadOptions != null && m_roadOptions != newOptions)
            {
                m_roadOptions.Dispose();
            }

            // The replacement becomes the live road options; null rebuilds them through
            // InitRoadOptions.
            m_roadOptions = newOptions;

            if (m_roadOptions != null)
            {
                m_roadOptions._InitializeResources(this);
            }
            else
            {
                InitRoadOptions();
            }
        }

        /// <summary>
        /// Update other options.
        /// </summary>
        /// <param name="newOptions">New other options.</param>
        private void UpdateOtherOptions(RegionOptions newOptions)
        {
            if (newOptions == m_otherOptions)
            {
                return;
            }

            if (m_otherOptions != null && m_otherOptions != newOptions)
            {
                m_otherOptions.Dispose();
            }

            // The replacement becomes the live options for Other regions; null rebuilds them
            // through InitOtherOptions.
            m_otherOptions = newOptions;

            if (m_otherOptions != null)
            {
                m_otherOptions._InitializeResources(this);
            }
            else
            {
                InitOtherOptions();
            }
        }

        /// <summary>
        /// Updates axisY index.
        /// </summary>
        /// <param name="newIndex">New index.</param>
        private void UpdateYAxisIndex(int newIndex)
        {
            // An out-of-range index falls back to axis 0: with two Y axes, 5 or -1 both select
            // axis 0. When the view has no Y axes, neither the index nor m_axisY changes, but the
            // map is still marked dirty.
            m_viewXY = m_owner as ViewXY;
            if (m_viewXY != null && m_viewXY.m_listYAxes != null && m_viewXY.m_listYAxes.Count > 0)
            {
                if (newIndex >= 0 && newIndex < m_viewXY.m_listYAxes.Count)
                {
                    m_iYAxisIndex = newIndex;
                }
                else
                {
                    m_iYAxisIndex = 0;
                }

                m_axisY = m_viewXY.m_listYAxes[m_iYAxisIndex];
            }

            m_bMapDataChanged = true;
        }

        /// <summary>
        /// Updates axisX index.
        /// </summary>
        /// <param name="newIndex">New index.</param>
        private void UpdateXAxisIndex(int newIndex)
        {
            // Same rules as UpdateYAxisIndex applied to the X axis list: out-of-range indexes
            // select axis 0, and with no X axes only the dirty flag changes.
            m_viewXY = m_owner as ViewXY;
            if (m_viewXY != null && m_viewXY.m_listXAxes != null && m_viewXY.m_listXAxes.Count > 0)
            {
                if (newIndex >= 0 && newIndex < m_viewXY.m_listXAxes.Count)
                {
                    m_iXAxisIndex = newIndex;
                }
                else
                {
                    m_iXAxisIndex = 0;
                }

                m_axisX = m_viewXY.m_listXAxes[m_iXAxisIndex];
            }

            m_bMapDataChanged = true;
        }

        #endregion

        #region Drawing interaction prepare

        /// <summary>
        /// Occurs when the user interactive device is moved over on the map item.
        /// </summary>
        [field: NonSerialized]
        [Description("Occurs when the user interactive device is moved over on the map item.")]
        public event OverOnMapItemEventHandler OverOnMapItem;

        /// <summary>
        /// The delegate to use for handlers that receive the OverOnMapItem event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the OverOnMapItem event.")]
        public delegate void OverOnMapItemEventHandler(object sender, MapItemActionEventArgs e);

        /// <summary>
        /// Occurs when the user interactive device is moved out over the map item.
        /// </summary>
        [field: NonSerialized]
        [Description("Occurs when the user interactive device is moved out over the map item.")]
        public event OverOffMapItemEventHandler OverOffMapItem;

        /// <summary>
        /// The delegate to use for handlers that receive the OverOffMapItem event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the OverOffMapItem event.")]
        public delegate void OverOffMapItemEventHandler(object sender, MapItemActionEventArgs e);

        /// <summary>
        /// Occurs when a button is pressed down while the user interactive device is on the map item.
        /// </summary>
        [field: NonSerialized]
        [Description("Occurs when a button is pressed down while the user interactive device is on the map item.")]
        public event ButtonDownOnMapItemEventHandler ButtonDownOnMapItem;

        /// <summary>
        /// The delegate to use for handlers that receive the ButtonDownOnMapItem event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the ButtonDownOnMapItem event.")]
        public delegate void ButtonDownOnMapItemEventHandler(object sender, MapItemActionEventArgs e);

        /// <summary>
        /// Called when the user interactive device is moved over on the map item.
        /// </summary>
        /// <param name="mapItem">Map item associated with.</param>
        /// <param name="layerIndex">Index of the layer of the map item.</param>
        internal void _OnOverOnMapItem(MapItem mapItem, int layerIndex)
        {
            // Raised only when a handler is attached and the surface is loaded. The arguments
            // carry the item and its layer index and are delivered through the surface's
            // _InvokeDelegate.
            m_viewXY = m_owner as ViewXY;
            if (OverOnMapItem != null && ExtensionsClass.IsLoaded(m_chartSurface, false))
            {
                MapItemActionEventArgs args = new MapItemActionEventArgs();

                args.Layer = layerIndex;
                args.MapItem = mapItem;

                m_chartSurface._InvokeDelegate(OverOnMapItem, new object[] { this, args });
            }
        }

        /// <summary>
        /// Called when the user interactive device is moved out over the map item.
        /// </summary>
        /// <param name="mapItem">Map item associated with.</param>
        /// <param name="layerIndex">Index of the layer of the map item.</param>
        internal void _OnOverOffMapItem(MapItem mapItem, int layerIndex)
        {
            // Counterpart of _OnOverOnMapItem for the pointer leaving an item, with the same
            // handler and loaded-surface conditions.
            m_viewXY = m_owner as ViewXY;
            if (OverOffMapItem != null && ExtensionsClass.IsLoaded(m_chartSurface, false))
            {
                MapItemActionEventArgs args = new MapItemActionEventArgs();

                args.Layer = layerIndex;
                args.MapItem = mapItem;

                m_chartSurface._InvokeDelegate(OverOffMapItem, new object[] { this, args });
            }
        }

        /// <summary>
        /// Called when a button is pressed down while the user interactive device is on the map item.
        /// </summary>
        /// <param name="mapItem">Map item associated with.</param>
        /// <param name="layerIndex">Index of the layer of the map item.</param>
        internal void _OnButtonDownOnMapItem(MapItem mapItem, int layerIndex)
        {
            // Button-down counterpart of the pointer events, with the same handler and
            // loaded-surface conditions.
            m_viewXY = m_owner as ViewXY;
            if (ButtonDownOnMapItem != null && ExtensionsClass.IsLoaded(m_chartSurface, false))
            {
                MapItemActionEventArgs args = new MapItemActionEventArgs();

                args.Layer = layerIndex;
                args.MapItem = mapItem;

                m_chartSurface._InvokeDelegate(ButtonDownOnMapItem, new object[] { this, args });
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Fits all/current(special for City pointer style ellipse title) data to view.
        /// </summary>
        /// <param name="mapItem">Map item associated with.</param>
        public void Fit(MapItem mapItem)
        {
            // A null item is ignored. Otherwise the item's full bounding box is passed on, and
            // Fit(xMin, yMin, xMax, yMax) may widen it to keep the aspect ratio.
            if (mapItem == null)
            {
                return;
            }

            Fit(mapItem.m_positionXMinFull, mapItem.m_positionYMinFull, mapItem.m_positionXMaxFull, mapItem.m_positionYMaxFull);
        }

        /// <summary>
        /// Fits map to view.
        /// </summary>
        public void Fit()
        {
            // Delegates to the owning view's ZoomToFit and does nothing when the owner is not a
            // ViewXY.
            m_viewXY = m_owner as ViewXY;
            if (m_viewXY != null)
            {
                m_viewXY.ZoomToFit();
            }
        }

        /// <summary>
        /// Fits map left-top and right-bottom coordinates to view.
        /// </summary>
        /// <param name="xMin">Left.</param>
        /// <param name="yMin">Top.</param>
        /// <param name="xMax">Right.</param>
        /// <param name="yMax">Bottom.</param>
        public void Fit(double xMin, double yMin, double xMax, double yMax)
        {
            // A missing view, surface or zoom options, or a surface narrower than 2 pixels, defers
            // the fit: the flag is set and the axes stay unchanged.
            m_viewXY = m_owner as ViewXY;
            if (m_viewXY == null || m_chartSurface == null || m_viewXY.m_zoomPanOptions == null || m_chartSurface.m_iSurfaceWidth < 2)
            {
                //If this fit is from init and surface size is wrong, try again later. Not yet at init.
                m_bChartHasFaultySize = true;

                return;
            }

            //avoid reseting at the beginning when chart is of specified size
            if (m_chartSurface.m_iSurfaceWidth == 1000 && firstime)
            {
                // Only the first call at width 1000 is skipped; later Fit calls at that width
                // proceed, because firstime is now false.
                firstime = false;
                m_bChartHasFaultySize = true;
                return;
            }

            m_bChartHasFaultySize = false;

            // With any aspect ratio mode other than Off, the requested box is grown around its
            // center until its width/height ratio equals the plot area's ratio. Example: -180..180
            // by -90..90 on a 600x400 plot gives ratio 1.5; xRange stays 360, yRange becomes 240,
            // and Y spans -120..120.
            ViewAspectRatio mapAspectRatio = m_viewXY.m_zoomPanOptions.m_aspectRatio.m_aspectRatio;
            if (mapAspectRatio != ViewAspectRatio.Off)
            {
                double xRange = xMax - xMin;
                double yRange = yMax - yMin;
                double xCenter = (xMax + xMin) / 2.0;
                double yCenter = (yMax + yMin) / 2.0;
                // Plot size is the surface size minus the view margins, and the ratio is plot
                // width over plot height.
                double xSurface = m_chartSurface.m_iSurfaceWidth - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight;
                double ySurface = m_chartSurface.m_iSurfaceHeight - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom;
                double xyRatioSurface = xSurface / ySurface;

                // Manual mode multiplies the pixel ratio by the user width/height ratio.
                // AutoLatitude divides it by the cosine of the center latitude through
                // AspectByLatitude. Any other non-Off mode uses the plain pixel ratio.
                if (mapAspectRatio == ViewAspectRatio.Manual)
                {
                    xyRatioSurface *= m_viewXY.m_zoomPanOptions.m_aspectRatio.m_dManualAspectRatioWH;
                }
                //auto latitude aspect
                else if (mapAspectRatio == ViewAspectRatio.AutoLatitude)
                {
                    xyRatioSurface = AspectByLatitude(xyRatioSurface, yCenter);
                }

                // Neither branch shrinks a range. For a tall plot (ratio below 1), yRange grows to
                // at least xRange/ratio and xRange follows from it. For a wide plot, xRange grows
                // to at least yRange*ratio and yRange follows.
                if (xyRatioSurface < 1.0)
                {
                    yRange = Math.Max(yRange, xRange / xyRatioSurface);
                    xRange = yRange * xyRatioSurface;
                }
                else
                {
                    xRange = Math.Max(xRange, yRange * xyRatioSurface);
                    yRange = xRange / xyRatioSurface;
                }

                // Both ranges are re-centered on the original center, so the requested box stays
                // in the middle of the view.
                xMax = xCenter + xRange / 2.0;
                xMin = xCenter - xRange / 2.0;
                yMax = yCenter + yRange / 2.0;
                yMin = yCenter - yRange / 2.0;
            }

            //start updating begin
            m_chartSurface._UnlockResources();

            // The axis ranges change between _UnlockResources and _LockResources(true), the same
            // bracket this class uses whenever it changes the layer array on a loaded surface.
            m_axisX.SetRange(xMin, xMax);
            m_axisY.SetRange(yMin, yMax);

            m_axisDataError = true;

            m_chartSurface._LockResources(true);
        }

        /// <summary>
        /// Lat/long scale adjustment for showing map with correct aspect ratio.
        /// </summary>
        /// <param name="aspect">Current aspect.</param>
        /// <param name="latitude">Current latitude.</param>
        /// <returns>New aspect.</returns>
        internal static double AspectByLatitude(double aspect, double latitude)
        {
            // Dividing by cos(latitude) makes one latitude degree wider relative to one longitude
            // degree as latitude grows: at 60 the cosine is 0.5, so an aspect of 1.5 becomes 3.0.
            // Latitudes beyond ±89 are clamped to ±89, which keeps the cosine near 0.0175 instead
            // of zero at the poles.
            if (89.0 < latitude)
            {
                aspect = aspect / Math.Cos(89.0 / 180.0 * Math.PI);
            }
            else if (latitude < -89.0)
            {
                aspect = aspect / Math.Cos(-89.0 / 180.0 * Math.PI);
            }
            else
            {
                aspect = aspect / Math.Cos((latitude) / 180.0 * Math.PI);
            }

            return aspect;
        }

        /// <summary>
        /// Centers map.
        /// </summary>
        /// <param name="longitude">Longitude.</param>
        /// <param name="latitude">Latitude.</param>
        public void Center(float longitude, float latitude)
        {
            // Shifts both axes by the same amount, so their spans are kept and their midpoints
            // land on the requested point. Example: an X axis of -10..30 has center 10; longitude
            // 20 gives changeX 10 and the new range 0..40.
            double xCenter = (m_axisX.m_dMaximum + m_axisX.m_dMinimum) / 2.0;
            double yCenter = (m_axisY.m_dMaximum + m_axisY.m_dMinimum) / 2.0;

            double changeX = longitude - xCenter;
            double changeY = latitude - yCenter;

            // The axis fields are written directly rather than through SetRange, and the change is
            // then reported with ChangedMapData.
            m_axisX.m_dMaximum += changeX;
            m_axisX.m_dMinimum += changeX;
            m_axisY.m_dMaximum += changeY;
            m_axisY.m_dMinimum += changeY;

            _OnPropertyChangedNonSerialized(this, this, ChangedMapData, String.Empty);
        }

        /// <summary>
        /// Centers map item.
        /// </summary>
        /// <param name="mapItem">Map item.</param>
        public void Center(MapItem mapItem)
        {
            // Same shift as Center(longitude, latitude), with the midpoint of the item's full
            // bounding box as the target.
            double xCenter = (m_axisX.m_dMaximum + m_axisX.m_dMinimum) / 2.0;
            double yCenter = (m_axisY.m_dMaximum + m_axisY.m_dMinimum) / 2.0;

            double changeX = (mapItem.m_positionXMaxFull + mapItem.m_positionXMinFull) / 2.0 - xCenter;
            double changeY = (mapItem.m_positionYMaxFull + mapItem.m_positionYMinFull) / 2.0 - yCenter;

            m_axisX.m_dMaximum += changeX;
            m_axisX.m_dMinimum += changeX;
            m_axisY.m_dMaximum += changeY;
            m_axisY.m_dMinimum += changeY;

            _OnPropertyChangedNonSerialized(this, this, ChangedMapData, String.Empty);
        }

        /// <summary>
        /// Gets visible map items.
        /// </summary>
        /// <returns>Returns visible map items.</returns>
        public MapItem[][] GetVisibleMapItems()
        {
            // Returns null when no layers are loaded. Otherwise there is one entry per layer slot,
            // left null for a null slot, a layer without items, or a layer with no visible item.
            // For example, three layers where only the middle one has nothing in view give [items,
            // null, items].
            if (m_mapLayers == null)
            {
                return null;
            }

            int iLayers = m_mapLayers.Length;
            MapItem[][] mapItems = new MapItem[iLayers][];

            for (int k = 0; k < iLayers; k++)
            {
                if (m_mapLayers[k] != null) // in case if .net framework app has one removed (serialization)
                {
                    var allMapItems = m_mapLayers[k].m_aMapItems;
                    if (allMapItems != null && allMapItems.Length > 0)
                    {
                        var iItems = allMapItems.Length;
                        List<MapItem> visibles = new List<MapItem>(iItems);
                        for (int k2 = 0; k2 < iItems; k2++)
                        {
                            // UpdateVisibility also refreshes each item's visibility flags and can
                            // raise m_bMapDataChanged, so this query changes state.
                            if (UpdateVisibility(allMapItems[k2]) == true)
                            {
                                visibles.Add(allMapItems[k2]);
                            }
                        }
                        if (visibles.Count > 0)
                        {
                            mapItems[k] = visibles.ToArray();
                        }
                    }
                }
            }

            return mapItems;
        }

        /// <summary>
        /// Updates internal area name list when new maps are added or removed in folder.
        /// </summary>
        public void RefreshMapList()
        {
            // Rescans m_strPath and republishes the result. Names has no public setter; its value
            // is set only through SetCurrentValue, here and in Init.
            m_names = ScanMapFolder();

            //Update dependency property
            this.SetCurrentValue(NamesProperty, m_names);
        }

        #endregion

        #region Chart methods

        /// <summary>
        /// Compares two cities population.
        /// </summary>
        /// <param name="thisCity">City1.</param>
        /// <param name="otherCity">City2.</param>
        /// <returns>Returns 1 when city1 population is smaller than city2, -1 when it is greater and 0 when same</returns>
        internal int CompareCityPopulation(City thisCity, City otherCity)
        {
            // Sorts cities by descending population when used as a comparison: a city of 500
            // against one of 800 returns 1, putting the larger first; equal populations return 0.
            if (thisCity.Population < otherCity.Population)
            {
                return 1;
            }
            else if (otherCity.Population < thisCity.Population)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Loads map from file.
        /// </summary>
        /// <param name="bLoadMapIfNeeded">Should new map be loaded or can old one be reused.</param>
        internal void LoadMap(bool bLoadMapIfNeeded)
        {
            //invalid map file name
            if (String.IsNullOrEmpty(m_strFileName))
            {
                return;
            }

            // Full path is folder, BSlash, base name and MapExtension. This string is the key
            // compared with m_strLastMap and m_strBadMap.
            string newMapName = m_strPath + ChartConstants.BSlash + m_strFileName + ChartConstants.MapExtension;

            //reloading same map
            if (m_strLastMap == newMapName && m_mapLayers != null)
            {
                // The same map is already loaded and its layers are still held, so there is
                // nothing to read.
                return;
            }

            //reloading bad map
            if (m_strBadMap == newMapName)
            {
                // A path that failed before is not retried; only a later successful load clears
                // m_strBadMap.
                return;
            }

            // bCloseStream turns false for the caller-supplied stream, so the caller keeps
            // ownership. A stream opened from a file here is disposed in the finally block.
            bool bCloseStream = true;
            Stream srmMap = null;
            try
            {
                // A caller-supplied stream takes priority over the file path. It is rewound so
                // repeated loads read from the start. If it cannot be read, the load ends quietly:
                // no error event is raised and the path is not marked bad.
                if (m_mapFileStreamForUwp != null)
                {
                    //Use stream which was set caller
                    bCloseStream = false;
                    if (m_mapFileStreamForUwp.CanRead)
                    {
                        m_mapFileStreamForUwp.Position = 0;
                        srmMap = m_mapFileStreamForUwp;
                    }
                    else
                    {
                        //Given stream can not be read.
                        return;
                    }
                }
                else
                {
                    //  Open file
                    srmMap = File.Open(newMapName, FileMode.Open, FileAccess.Read, FileShare.Read);
                }

                // A file opened above uses read access with shared read. A missing file or folder
                // throws, which the catch block turns into a LoadError report.
                if (srmMap != null)
                {
                    //  Release alloced memory.
                    if (bLoadMapIfNeeded)
                    {
                        // Existing layers, cities and text items are released only for a full
                        // load; a header-only read keeps nothing to release.
                        ReleaseMapData();
                    }

                    //  Load values from file.
                    ReadMap(srmMap, bLoadMapIfNeeded, bCloseStream);

                    // ReadMap leaves m_mapLayers null for a file version above 1 and when only the
                    // header was read (bLoadMapIfNeeded false). In those cases the path is not
                    // recorded as loaded and queued imports stay queued.
                    if (m_mapLayers == null)
                    {
                        //  Something wrong
                        return;
                    }

                    //  Store last loaded map path so we know next time if reload is needed !
                    if (bLoadMapIfNeeded)
                    {
                        // Recording the path makes the next LoadMap of the same name return at
                        // once while layers exist.
                        m_strLastMap = newMapName;
                        m_cachedRefMapStreamForUwp = m_mapFileStreamForUwp;
                    }

                    //  This map is now okay without any error.
                    m_strBadMap = null;

                    // Queued shapefile imports are replayed onto the freshly read layers. The
                    // queue is then empty, so imports queued before this load are applied to it
                    // and not to later reloads.
                    ApplyTemporaryLayers();
                }
            }
            catch (Exception _e)
            {
                //  This map has been noted bad, so don't retry.
                m_strBadMap = newMapName;

                //  File has some problem or can't found
                m_strLastMap = null;
                // Any exception marks the path as bad and forgets the last good path and stream,
                // so the next LoadMap of this path is refused without trying again.
                m_cachedRefMapStreamForUwp = null;

                string _shortError;
                string _error;

                // The exception type picks the short and long texts passed to LoadError. A type
                // not listed gets a generic text that includes the exception message.
                if (_e is DirectoryNotFoundException)
                {
                    _shortError = "Directory not found.";
                    _error = "The specified directory was not found.";
                }
                else if (_e is DriveNotFoundException)
                {
                    _shortError = "Drive not found.";
                    _error = "The specified drive was not found.";
                }
                else if (_e is FileNotFoundException)
                {
                    _shortError = "File not found.";
                    _error = "The specified file was not found.";
                }
                else if (_e is FileLoadException)
                {
                    _shortError = "Problem with opening the file.";
                    _error = "The file could not be loaded.";
                }
                else if (_e is UnauthorizedAccessException)
                {
                    _shortError = "Unauthorized access.";
                    _error = "Unauthorized access.";
                }
                else
                {
                    _shortError = "Unauthorized access.";
                    _error = "There was a Input/Output error in opening the file for an unknown reason. Error message: " + _e.Message;
                }

                // LoadError fires only with a handler attached and the surface loaded; otherwise
                // the failure leaves only the bad-map mark behind.
                if (LoadError != null && ExtensionsClass.IsLoaded(m_chartSurface, false))
                {
                    LoadErrorEventArgs args = new LoadErrorEventArgs();
                    args.Description = _error;
                    args.MapName = newMapName;
                    args.ShortError = _shortError;
                    m_chartSurface._InvokeDelegate(LoadError, new object[] { this, args });
                }
                return;
            }
            finally
            {
                // Disposes only a stream opened here; a caller-supplied stream stays open.
                if (bCloseStream)
                    ExtensionsClass.DisposeSafe(srmMap);
            }
        }

        /// <summary>
        /// Performs final chart added layers changes.
        /// </summary>
        private void ApplyTemporaryLayers()
        {
            // Replays queued imports in queue order. Two Adds at index 1 leave the second import
            // in slot 1 and push the first to slot 2. The status returned by AddLayer or
            // ReplaceLayer is not inspected.
            if (m_temporarySHPAddedAndReplaced == null)
                return;

            int iCount = m_temporarySHPAddedAndReplaced.Count;
            for (int k = 0; k < iCount; k++)
            {
                var layer = m_temporarySHPAddedAndReplaced[k];

                if (layer.m_changeType == ChangeType.Add)
                    AddLayer(layer);
                else
                    ReplaceLayer(layer);

                try
                {
                    // Converted files flagged for deletion are removed after use. Deletion errors
                    // are ignored, so one failure does not stop the remaining entries.
                    if (layer.m_deleteRelatedFile)
                    {
                        ChartTools.DeleteFile(layer.m_temporaryConvertedMap);
                    }
                }
                catch (Exception)
                {
                }
            }
            // Emptying the queue means each import is applied to exactly one layer array.
            m_temporarySHPAddedAndReplaced.Clear();
        }

        /// <summary>
        /// Import new layer from SHP file.
        /// </summary>
        /// <param name="shpFilename">Path to the SHP file.</param>
        /// <param name="targetLayerIndex">Zero-based index of this map's layer that will receive imported SHP. Existing layers at the specified index or after will be moved forward, when necessary.</param>
        /// <returns>Conversion result.</returns>
        public MapConverter.ConversionResult ImportNewLayer(string shpFilename, int targetLayerIndex)
        {
            // With no map loaded, an empty layer array is created and published, so index 0 is
            // valid before any map exists.
            if (m_mapLayers == null) m_mapLayers = new MapLayer[] { };
            this.SetCurrentValue(LayersProperty, m_mapLayers);

            // check if index is out of bounds
            if (targetLayerIndex < 0 || m_mapLayers.Length < targetLayerIndex)
            {
                // Valid indexes run from 0 to the layer count inclusive: with 3 layers, 3 appends
                // and 4 returns InvalidLayerIndex.
                return MapConverter.ConversionResult.InvalidLayerIndex;
            }

            if (!File.Exists(shpFilename))
            {
                // A missing shapefile empties the target slot when that slot exists, leaving a
                // null entry instead of shrinking the array.
                if (targetLayerIndex < m_mapLayers.Length)
                    RemoveLayer(targetLayerIndex);

                return MapConverter.ConversionResult.SHPFileNotFound;
            }

            // The conversion runs now only to check the file and spot empty output. Its stream is
            // disposed, and AddLayer converts the file again when the queue is replayed.
            MapConverter converter = new MapConverter(true);
            var result = converter.ConvertShapeFile(shpFilename, targetLayerIndex);
            if (result != MapConverter.ConversionResult.OK)
            {
                return result;
            }

            var conv = converter.GetConvertedMap();
            if (conv.Length < 1)
            {
                conv.Dispose();

                return MapConverter.ConversionResult.SHPFileEmpty;
            }

            conv.Dispose();

            TemporarySHP newSHP = new TemporarySHP();
            newSHP.m_changeType = ChangeType.Add;
            newSHP.m_sourceFile = shpFilename;
            newSHP.m_iTargetLayerIndex = targetLayerIndex;
            newSHP.m_temporaryConvertedMap = converter.m_temporaryConvertedMap;
            newSHP.m_deleteRelatedFile = converter.m_deleteRelatedFile;

            // m_mapLayers is not changed yet. The layer appears after the next successful LoadMap,
            // or the next _InitializeResources that finds a non-empty queue.
            m_temporarySHPAddedAndReplaced.Add(newSHP);

            return MapConverter.ConversionResult.OK;
        }

        /// <summary>
        /// Import new layer from SHP file with a configuration file.
        /// </summary>
        /// <param name="shpFilename">Path to the SHP file.</param>
        /// <param name="targetLayerIndex">Zero-based index of this map's layer that will receive imported SHP. Existing layers at the specified index or after will be moved forward, when necessary.</param>
        /// <param name="configFile">Path to the SHP configuration .cfg file. If non-null and non-empty field, configuration will be read from the specified file for non-file attributes instead of .shp file related .dbf file.</param>
        /// <returns>Conversion result.</returns>
        public MapConverter.ConversionResult ImportNewLayer(string shpFilename, int targetLayerIndex, string configFile)
        {
            // Same index and shapefile checks as the two-argument overload, plus a configuration
            // file check.
            if (m_mapLayers == null) m_mapLayers = new MapLayer[] { };
            this.SetCurrentValue(LayersProperty, m_mapLayers);

            // check if index is out of bounds
            if (targetLayerIndex < 0 || m_mapLayers.Length < targetLayerIndex)
            {
                return MapConverter.ConversionResult.InvalidLayerIndex;
            }

            if (!File.Exists(shpFilename))
            {
                if (targetLayerIndex < m_mapLayers.Length)
                    RemoveLayer(targetLayerIndex);

                return MapConverter.ConversionResult.SHPFileNotFound;
            }

            // A missing configuration file also empties an existing target slot before returning.
            if (!File.Exists(configFile))
            {
                if (targetLayerIndex < m_mapLayers.Length)
                    RemoveLayer(targetLayerIndex);

                return MapConverter.ConversionResult.ConfigurationFileNotFound;
            }

            MapConverter converter = new MapConverter(true);
            converter.ConvertShapeFileWithConfig(shpFilename, configFile);
            using (Stream map = converter.GetConvertedMap())
            {
                if (map.Length < 1)
                {
                    return MapConverter.ConversionResult.SHPFileEmpty;
                }
            }

            TemporarySHP newSHP = new TemporarySHP();
            newSHP.m_changeType = ChangeType.Add;
            newSHP.m_sourceFile = shpFilename;
            newSHP.m_iTargetLayerIndex = targetLayerIndex;
            // The configuration path is stored in m_temporaryConvertedMap. Because it is non-null,
            // AddLayer later calls ConvertFromFile with it, and m_deleteRelatedFile false keeps it
            // on disk.
            newSHP.m_temporaryConvertedMap = configFile;
            newSHP.m_deleteRelatedFile = false;

            m_temporarySHPAddedAndReplaced.Add(newSHP);

            return MapConverter.ConversionResult.OK;
        }

        /// <summary>
        /// Replace current layer with layer from SHP file and configuration file.
        /// </summary>
        /// <param name="shpFilename">Path to the SHP file to import.</param>
        /// <param name="targetLayerIndex">Zero-based index of this map's layer that layer from SHP file will replace.</param>
        /// <param name="configFile">Path to the SHP configuration .cfg file.</param>
        /// <returns>Conversion result.</returns>
        public MapConverter.ConversionResult ImportReplaceLayer(string shpFilename, int targetLayerIndex, string configFile)
        {
            // check if index is out of bounds
            if (targetLayerIndex < 0 || m_mapLayers.Length < targetLayerIndex)
            {
                return MapConverter.ConversionResult.InvalidLayerIndex;
            }

            // Unlike ImportNewLayer, this overload clears the target slot whenever the shapefile
            // is missing, the configuration file is missing or the conversion is empty. A queued
            // Replace entry later overwrites the slot rather than inserting.
            if (!File.Exists(shpFilename))
            {
                RemoveLayer(targetLayerIndex);

                return MapConverter.ConversionResult.SHPFileNotFound;
            }

            if (!File.Exists(configFile))
            {
                RemoveLayer(targetLayerIndex);

                return MapConverter.ConversionResult.ConfigurationFileNotFound;
            }

            MapConverter converter = new MapConverter(true);
            converter.ConvertShapeFileWithConfig(shpFilename, configFile);
            Stream stream = converter.GetConvertedMap();

            if (stream.Length < 1)
            {
                stream.Dispose();
                RemoveLayer(targetLayerIndex);

                return MapConverter.ConversionResult.SHPFileEmpty;
            }
            stream.Dispose();

            // Queued as Replace, with the configuration path stored as in the ImportNewLayer
            // overload that takes configFile.
            TemporarySHP newSHP = new TemporarySHP();
            newSHP.m_changeType = ChangeType.Replace;
            newSHP.m_sourceFile = shpFilename;
            newSHP.m_iTargetLayerIndex = targetLayerIndex;
            newSHP.m_temporaryConvertedMap = configFile;
            newSHP.m_deleteRelatedFile = false;

            m_temporarySHPAddedAndReplaced.Add(newSHP);

            return MapConverter.ConversionResult.OK;
        }

        /// <summary>
        /// Replace current layer with layer from SHP file.
        /// </summary>
        /// <param name="shpFilename">Path to the SHP file to import.</param>
        /// <param name="targetLayerIndex">Zero-based index of this map's layer that layer from SHP file will replace.</param>
        /// <returns>Conversion result.</returns>
        public MapConverter.ConversionResult ImportReplaceLayer(string shpFilename, int targetLayerIndex)
        {
            // check if index is out of bounds
            if (targetLayerIndex < 0 || m_mapLayers.Length < targetLayerIndex)
            {
                return MapConverter.ConversionResult.InvalidLayerIndex;
            }

            if (!File.Exists(shpFilename))
            {
                RemoveLayer(targetLayerIndex);

                return MapConverter.ConversionResult.SHPFileNotFound;
            }

            // Conversion failures other than a missing or empty file return the converter's status
            // and leave the slot untouched.
            MapConverter converter = new MapConverter(true);
            var result = converter.ConvertShapeFile(shpFilename, targetLayerIndex);
            if (result != MapConverter.ConversionResult.OK)
            {
                return result;
            }

            Stream stream = converter.GetConvertedMap();
            if (stream.Length < 1)
            {
                stream.Dispose();

                //Remove layer
                if (ExtensionsClass.IsLoaded(m_chartSurface, false))
                {
                    // Empty output clears the slot the same way RemoveLayer does: under the
                    // surface resource lock when the surface is loaded, with a redraw requested.
                    m_chartSurface._UnlockResources();

                    m_mapLayers[targetLayerIndex] = null;

                    m_chartSurface.m_bUpdateRequired = true;

                    m_chartSurface._LockResources(true);
                }
                else
                {
                    m_mapLayers[targetLayerIndex] = null;
                }

                this.SetCurrentValue(LayersProperty, m_mapLayers);
                return MapConverter.ConversionResult.SHPFileEmpty;
            }
            stream.Dispose();

            TemporarySHP newSHP = new TemporarySHP();
            newSHP.m_changeType = ChangeType.Replace;
            newSHP.m_sourceFile = shpFilename;
            newSHP.m_iTargetLayerIndex = targetLayerIndex;
            newSHP.m_temporaryConvertedMap = converter.m_temporaryConvertedMap;
            newSHP.m_deleteRelatedFile = converter.m_deleteRelatedFile;

            m_temporarySHPAddedAndReplaced.Add(newSHP);

            return MapConverter.ConversionResult.OK;
        }

        /// <summary>
        /// Removes layer.
        /// </summary>
        /// <param name="targetLayerIndex">Layer index to be removed.</param>
        private void RemoveLayer(int targetLayerIndex)
        {
            // The slot is set to null rather than removed, so later layers keep their indexes. On
            // a loaded surface the write happens between _UnlockResources and _LockResources, and
            // a redraw is requested.
            if (ExtensionsClass.IsLoaded(m_chartSurface, false))
            {
                m_chartSurface._UnlockResources();

                m_mapLayers[targetLayerIndex] = null;

                m_chartSurface.m_bUpdateRequired = true;

                m_chartSurface._LockResources(true);
            }
            else
            {
                m_mapLayers[targetLayerIndex] = null;
            }

            this.SetCurrentValue(LayersProperty, m_mapLayers);
        }

        /// <summary>
        /// Adds a layer converted from SHP file.
        /// </summary>
        /// <param name="temporatyLayer">Changes details.</param>
        /// <returns>Conversion result.</returns>
        private MapConverter.ConversionResult AddLayer(TemporarySHP temporatyLayer)
        {
            // Converts the queued shapefile again, choosing ConvertShapeFile or ConvertFromFile by
            // whether m_temporaryConvertedMap is null, and decodes the single layer in the output.
            int targetLayerIndex = temporatyLayer.m_iTargetLayerIndex;
            string shpFilename = temporatyLayer.m_sourceFile;
            string configFile = temporatyLayer.m_temporaryConvertedMap;

            MapConverter converter = new MapConverter(true);

            MapConverter.ConversionResult result = MapConverter.ConversionResult.OK;

            if (configFile == null)
            {
                result = converter.ConvertShapeFile(shpFilename, targetLayerIndex);
            }
            else
            {
                converter.ConvertFromFile(shpFilename, configFile);
                result = converter.m_convResult;
            }

            if (result != MapConverter.ConversionResult.OK)
            {
                return result;
            }

            BinaryReader br = new BinaryReader(converter.GetConvertedMap());
            // Converted output starts with a version number; anything above 1 is refused before
            // the header is read.
            int iVersion = br.ReadInt32();
            if (iVersion > 1)
            {
                br.Dispose();
                return MapConverter.ConversionResult.FileVersionNotSupported;
            }

            // The header of the converted output replaces m_mapHeader and the published
            // Description.
            m_mapHeader.ReadHeader(br);
            this.SetCurrentValue(DescriptionProperty, m_mapHeader.m_strDescription);

            // A 32-bit size follows the header and sizes the buffers for the compressed body.
            int iSrcSize = br.ReadInt32();
            byte[] aCompMap = new byte[iSrcSize];
            br.Read(aCompMap, 0, iSrcSize);

            br.Dispose();

            MemoryStream mem = new MemoryStream(aCompMap);
            byte[] aSrcMap = new byte[iSrcSize];
            DeflateStream compStream = new DeflateStream(mem, CompressionMode.Decompress, true);
            int iRead = 0;
            int iCount;
            // DeflateStream.Read may return fewer bytes than requested, so reading repeats until
            // the buffer is full or the stream returns 0.
            while (iRead < iSrcSize && (iCount = compStream.Read(aSrcMap, iRead, iSrcSize - iRead)) > 0)
            {
                iRead += iCount;
            }

            compStream.Dispose();

            mem = new MemoryStream(aSrcMap);

            Dictionary<MapLayer.LayerType, float> tempLayerWidths = new Dictionary<MapLayer.LayerType, float>();

            BinaryReader inputDataStream = new BinaryReader(mem);
            if (inputDataStream != null)
            {
                // The layer's bounds are merged into the full extent by widening only. With a full
                // X range of -180..180 and a layer reaching 190, m_positionXMaxFull becomes 190
                // and the minimum stays -180.
                double xMin = (double)inputDataStream.ReadSingle();
                double yMin = (double)inputDataStream.ReadSingle();
                double xMax = (double)inputDataStream.ReadSingle();
                double yMax = (double)inputDataStream.ReadSingle();

                if (xMin < m_positionXMinFull) m_positionXMinFull = xMin;
                if (yMin < m_positionYMinFull) m_positionYMinFull = yMin;
                if (m_positionXMaxFull < xMax) m_positionXMaxFull = xMax;
                if (m_positionYMaxFull < yMax) m_positionYMaxFull = yMax;

                // The layer count written by the converter is read and skipped, and exactly one
                // layer is read. Item ids restart at 0 for it.
                inputDataStream.ReadInt32();
                m_iMapItemId = 0;
                // tempLayerWidths is local to this method, and no AdjustLineWidths pass runs here
                // as it does in ReadLayers.
                MapLayer mapLayer = ReadLayer(inputDataStream, tempLayerWidths);
                inputDataStream.Dispose();

                // Builds an array one slot longer: slots before the index are copied as they are,
                // the new layer goes at the index, and later layers shift up by one with
                // m_iPriority set to their new index. Example: [A, B, C] with index 1 becomes [A,
                // new, B, C], with B at priority 2 and C at 3.
                mapLayer.m_iPriority = targetLayerIndex;
                int iLayers2 = m_mapLayers.Length + 1;
                MapLayer[] tempNewMapLayers = new MapLayer[iLayers2];

                for (int k = 0; k < targetLayerIndex; k++)
                {
                    tempNewMapLayers[k] = m_mapLayers[k];
                }
                tempNewMapLayers[targetLayerIndex] = mapLayer;
                for (int k = targetLayerIndex + 1; k < iLayers2; k++)
                {
                    tempNewMapLayers[k] = m_mapLayers[k - 1];
                    if (tempNewMapLayers[k] != null)
                        tempNewMapLayers[k].m_iPriority = k;
                }

                // The new array is swapped in between _UnlockResources and _LockResources when the
                // surface is loaded, with a redraw requested; otherwise it is assigned directly.
                if (ExtensionsClass.IsLoaded(m_chartSurface, false))
                {
                    m_chartSurface._UnlockResources();

                    m_mapLayers = tempNewMapLayers;

                    m_chartSurface.m_bUpdateRequired = true;

                    m_chartSurface._LockResources(true);
                }
                else
                {
                    m_mapLayers = tempNewMapLayers;
                }

                this.SetCurrentValue(LayersProperty, m_mapLayers);

                //Avoid error if loaded file is empty
                if (mapLayer.m_aMapItems == null || mapLayer.m_aMapItems.Length < 1)
                {
                    // At this point the empty layer is already in the array; only the returned
                    // status differs.
                    return MapConverter.ConversionResult.SHPFileEmpty;
                }

                return MapConverter.ConversionResult.OK;
            }

            if (mem != null) mem.Dispose();

            return MapConverter.ConversionResult.SHPFileEmpty;
        }

        /// <summary>
        /// Replaces a layer with one converted from SHP file.
        /// </summary>
        /// <param name="temporatyLayer">Layer details.</param>
        /// <returns>Conversion result.</returns>
        private MapConverter.ConversionResult ReplaceLayer(TemporarySHP temporatyLayer)
        {
            // Decodes in the same way as AddLayer, but the decoded layer overwrites the existing
            // slot at the index. The array length and the other layers' priorities are unchanged,
            // so the index must address an existing slot.
            int targetLayerIndex = temporatyLayer.m_iTargetLayerIndex;
            string shpFilename = temporatyLayer.m_sourceFile;
            string configFile = temporatyLayer.m_temporaryConvertedMap;

            MapConverter converter = new MapConverter(true);

            MapConverter.ConversionResult result = MapConverter.ConversionResult.OK;

            if (configFile == null)
            {
                result = converter.ConvertShapeFile(shpFilename, targetLayerIndex);
            }
            else
            {
                converter.ConvertFromFile(shpFilename, configFile);
                result = converter.m_convResult;
            }

            if (result != MapConverter.ConversionResult.OK)
            {
                return result;
            }

            BinaryReader br = new BinaryReader(converter.GetConvertedMap());
            int iVersion = br.ReadInt32();
            if (iVersion > 1)
            {
                br.Dispose();
                return MapConverter.ConversionResult.FileVersionNotSupported;
            }

            m_mapHeader.ReadHeader(br);
            this.SetCurrentValue(DescriptionProperty, m_mapHeader.m_strDescription);

            int iSrcSize = br.ReadInt32();
            byte[] aCompMap = new byte[iSrcSize];
            br.Read(aCompMap, 0, iSrcSize);

            br.Dispose();

            MemoryStream mem = new MemoryStream(aCompMap);
            byte[] aSrcMap = new byte[iSrcSize];
            DeflateStream compStream = new DeflateStream(mem, CompressionMode.Decompress, true);
            int iRead = 0;
            int iCount;
            while (iRead < iSrcSize && (iCount = compStream.Read(aSrcMap, iRead, iSrcSize - iRead)) > 0)
            {
                iRead += iCount;
            }

            compStream.Dispose();

            mem = new MemoryStream(aSrcMap);

            Dictionary<MapLayer.LayerType, float> tempLayerWidths = new Dictionary<MapLayer.LayerType, float>();

            BinaryReader inputDataStream = new BinaryReader(mem);
            if (inputDataStream != null)
            {
                double xMin = (double)inputDataStream.ReadSingle();
                double yMin = (double)inputDataStream.ReadSingle();
                double xMax = (double)inputDataStream.ReadSingle();
                double yMax = (double)inputDataStream.ReadSingle();

                if (xMin < m_positionXMinFull) m_positionXMinFull = xMin;
                if (yMin < m_positionYMinFull) m_positionYMinFull = yMin;
                if (m_positionXMaxFull < xMax) m_positionXMaxFull = xMax;
                if (m_positionYMaxFull < yMax) m_positionYMaxFull = yMax;

                inputDataStream.ReadInt32();
                m_iMapItemId = 0;
                MapLayer mapLayer = ReadLayer(inputDataStream, tempLayerWidths);
                inputDataStream.Dispose();

                // Priority equals the slot index, matching the ordering kept by ReadLayers and
                // AddLayer.
                mapLayer.m_iPriority = targetLayerIndex;

                if (ExtensionsClass.IsLoaded(m_chartSurface, false))
                {
                    m_chartSurface._UnlockResources();

                    m_mapLayers[targetLayerIndex] = mapLayer;

                    m_chartSurface.m_bUpdateRequired = true;

                    m_chartSurface._LockResources(true);
                }
                else
                {
                    m_mapLayers[targetLayerIndex] = mapLayer;
                }

                this.SetCurrentValue(LayersProperty, m_mapLayers);

                //Avoid error if loaded file is empty
                if (mapLayer.m_aMapItems == null || mapLayer.m_aMapItems.Length < 1)
                {
                    return MapConverter.ConversionResult.SHPFileEmpty;
                }

                return MapConverter.ConversionResult.OK;
            }

            if (mem != null) mem.Dispose();

            return MapConverter.ConversionResult.SHPFileEmpty;
        }

        /// <summary>
        /// Loads map.
        /// </summary>
        /// <param name="stream">Stream to read map.</param>
        /// <param name="loadLayers">Load map layers. False - only header information will be loaded.</param>
        /// <param name="closeStream">Should stream be closed after reading?</param>
        private void ReadMap(Stream stream, bool loadLayers, bool closeStream = true)
        {
            // The stream holds a 32-bit version, the header, a 32-bit uncompressed size, and then
            // the deflate-compressed body.
            BinaryReader br = new BinaryReader(stream);

            int iVersion = br.ReadInt32();

            // Layers are cleared before the version check, so an unsupported version leaves
            // m_mapLayers null and publishes null.
            m_mapLayers = null;

            if (iVersion > 1)
            {
                this.SetCurrentValue(LayersProperty, m_mapLayers);

                br.Dispose();

                return;
            }

            m_mapHeader.ReadHeader(br);
            this.SetCurrentValue(DescriptionProperty, m_mapHeader.m_strDescription);

            // A header-only read stops here. The stream is disposed together with the reader only
            // when closeStream is true.
            if (loadLayers == false)
            {
                if (closeStream)
                {
                    br.Dispose();
                }

                return;
            }

            // iSrcSize sizes the inflated buffer. The compressed buffer is sized from the whole
            // stream length and receives whatever follows the size field.
            int iSrcSize = br.ReadInt32();
            int iCompSize = (int)stream.Length;
            byte[] aCompMap = new byte[iCompSize];
            br.Read(aCompMap, 0, iCompSize);

            // For a caller-owned stream the reader is left undisposed, because disposing a
            // BinaryReader also disposes the stream under it.
            if (closeStream)
            {
                br.Dispose();
            }

            MemoryStream mem = new MemoryStream(aCompMap);
            byte[] aSrcMap = new byte[iSrcSize];

            DeflateStream compStream = new DeflateStream(mem, CompressionMode.Decompress, true);
            int iRead = 0;
            int iCount;
            while (iRead < iSrcSize && (iCount = compStream.Read(aSrcMap, iRead, iSrcSize - iRead)) > 0)
            {
                iRead += iCount;
            }

            // Only the compressed buffer's stream is disposed; the inflated bytes are wrapped in a
            // new MemoryStream for ReadLayers.
            mem.Dispose();

            mem = new MemoryStream(aSrcMap);

            // Published at once, so the Layers property reflects the new map.
            m_mapLayers = ReadLayers(mem);
            this.SetCurrentValue(LayersProperty, m_mapLayers);
        }

        /// <summary>
        /// Scans map directory for files.
        /// </summary>
        /// <returns>Returns internal area name list.</returns>
        private List<MapHeader> ScanMapFolder()
        {
            // Returns null when the type is Off, the folder is missing or empty, or anything
            // throws while scanning. A folder with files but no map files gives an empty list.
            if (m_mapType == MapType.Off)
            {
                return null;
            }

            try
            {
                if (!Directory.Exists(m_strPath))
                {
                    return null;
                }

                string[] aFiles = Directory.GetFiles(m_strPath);
                if (aFiles == null || aFiles.Length < 1)
                {
                    return null;
                }

                List<MapHeader> arrNames = new List<MapHeader>();
                foreach (string sFile in aFiles)
                {
                    // Keeps the part after the last BSlash. A path without one yields the whole
                    // string, because LastIndexOf returns -1 and Substring(0) returns everything.
                    string fileName = sFile.Substring(sFile.LastIndexOf(ChartConstants.BSlash) + 1);
                    if (fileName == null)
                    {
                        fileName = sFile;
                    }

                    // Only files accepted by IsMapFile are opened; their version field is skipped
                    // and their header read.
                    if (IsMapFile(m_strPath + ChartConstants.BSlash + fileName))
                    {
                        MapHeader nextMapHeader = new MapHeader();

                        var mapStream = File.Open(sFile, FileMode.Open, FileAccess.Read, FileShare.Read);
                        using (BinaryReader br = new BinaryReader(mapStream))
                        if (br != null)
                        {
                            br.ReadInt32();
                            nextMapHeader.ReadHeader(br);
                            // Each header's description is published in turn, so after the scan
                            // Description shows the last map file found.
                            this.SetCurrentValue(DescriptionProperty, nextMapHeader.m_strDescription);
                            br.Dispose();
                        }

                        // The display name is the file name up to its last dot; m_strFileName
                        // keeps the full path returned by Directory.GetFiles.
                        nextMapHeader.m_strName = fileName.Substring(0, fileName.LastIndexOf(ChartConstants.Dot));
                        nextMapHeader.m_strFileName = sFile;

                        arrNames.Add(nextMapHeader);
                    }
                }

                return arrNames;
            }
            catch (Exception)
            {
                //  path not found, !!!resource violation
            }

            return null;
        }

        /// <summary>
        /// Loads map from stream.
        /// </summary>
        /// <param name="source">Stream.</param>
        /// <returns>Returns map layers.</returns>
        private MapLayer[] ReadLayers(Stream source)
        {
            // Reads four floats for the full extent (X min, Y min, X max, Y max), which overwrite
            // the current extent, then a layer count and that many layers.
            if (source == null)
                return null;

            MapLayer[] tempNewMapLayers = null;
            BinaryReader inputDataStream = new BinaryReader(source);
            if (inputDataStream != null)
            {
                m_positionXMinFull = inputDataStream.ReadSingle();
                m_positionYMinFull = inputDataStream.ReadSingle();
                m_positionXMaxFull = inputDataStream.ReadSingle();
                m_positionYMaxFull = inputDataStream.ReadSingle();

                //  Layer amount
                int iLayer = inputDataStream.ReadInt32();

                tempNewMapLayers = new MapLayer[iLayer];

                Dictionary<MapLayer.LayerType, float> tempLayerWidths = new Dictionary<MapLayer.LayerType, float>();

                // Item ids restart at 0 for each layer, and a layer's priority is its position in
                // the file.
                for (int k = 0; k < iLayer; k++)
                {
                    //  MapItem number, counted during load all map items as MapItem identifier.
                    m_iMapItemId = 0;

                    tempNewMapLayers[k] = ReadLayer(inputDataStream, tempLayerWidths);
                    tempNewMapLayers[k].m_iPriority = k;
                }

                //Make river and road width relative to screen resolution.
                for (int k = 0; k < iLayer; k++)
                {
                    // Widths are adjusted only after every layer is read, because tempLayerWidths
                    // must hold the minimum over all layers of the same type.
                    MapLayer.LayerType _type = tempNewMapLayers[k].m_layerType;

                    if (_type == MapLayer.LayerType.River || _type == MapLayer.LayerType.Road)
                    {
                        AdjustLineWidths(tempNewMapLayers, tempLayerWidths, k, _type);
                    }
                }
            }

            return tempNewMapLayers;
        }

        /// <summary>
        /// Set map river/road map item width relative to screen resolution.
        /// </summary>
        /// <param name="m_mapLayers">Map layers.</param>
        /// <param name="tempLayerWidths">Temporary layer widths.</param>
        /// <param name="k">k.</param>
        /// <param name="_type">Map layer type, river or road.</param>
        private static void AdjustLineWidths(MapLayer[] m_mapLayers, Dictionary<MapLayer.LayerType, float> tempLayerWidths,
            int k, MapLayer.LayerType _type)
        {
            // Divides every line width in layer k by the smallest width recorded for the layer's
            // type, so the thinnest line of that type becomes 1. Example: a minimum of 0.5 turns a
            // line of width 2 into 2 * (1 / 0.5) = 4. The m_mapLayers parameter is the array being
            // built, not the field.
            if (tempLayerWidths.ContainsKey(_type))
            {
                float fWidth1;
                tempLayerWidths.TryGetValue(_type, out fWidth1);

                float fWidth2 = 1.0f / fWidth1;

                int iCount = m_mapLayers[k].m_aMapItems.Length;
                for (int k2 = 0; k2 < iCount; k2++)
                {
                    Line line = m_mapLayers[k].m_aMapItems[k2] as Line;
                    if (line != null)
                    {
                        line.m_lineStyle.m_dWidth *= fWidth2;
                    }
                }
            }
            else
            {
                float fWidth = 1.0f;

                int iCount = m_mapLayers[k].m_aMapItems.Length;
                for (int k2 = 0; k2 < iCount; k2++)
                {
                    Line line = m_mapLayers[k].m_aMapItems[k2] as Line;
                    if (line != null)
                    {
                        line.m_lineStyle.m_dWidth *= fWidth;
                    }
                }
            }
        }

        /// <summary>
        /// Creates map layer from stream.
        /// </summary>
        /// <param name="inputDataStream">Stream.</param>
        /// <param name="tempLayerWidths">Temporary layer widths.</param>
        /// <returns>Map layer.</returns>
        private MapLayer ReadLayer(BinaryReader inputDataStream, Dictionary<MapLayer.LayerType, float> tempLayerWidths)
        {
            // Each layer record holds a length-prefixed name, a layer type and a data type, read
            // in that order. The data type decides whether the items are cities, lines or regions.
            string layer_name = inputDataStream.ReadString();
            MapLayer.LayerType layer_type = (MapLayer.LayerType)inputDataStream.ReadInt32();
            MapConverter.DataType data_type = (MapConverter.DataType)inputDataStream.ReadInt32();

            // Starts at Single.MaxValue so the first line width always becomes the minimum; it
            // stays at MaxValue for a layer without lines.
            float fMinLineWidth = Single.MaxValue;

            //  Store new map layer.
            MapLayer nextLayer = null;

            switch (data_type)
            {
                case MapConverter.DataType.Location:
                    {
                        PointLayer pointLayer = new PointLayer(this);
                        nextLayer = pointLayer;

                        //  number of map items
                        int iItems = inputDataStream.ReadInt32();

                        City[] aCities = new City[iItems];

                        //  Create map items
                        for (int k = 0; k < iItems; k++)
                        {
                            // Each item takes the current m_iMapItemId and increments it, so ids
                            // within a layer run 0, 1, 2 and so on.
                            City nextCity = new City(pointLayer, m_iMapItemId++);
                            nextCity.ReadCity(inputDataStream);
                            aCities[k] = nextCity;
                        }
                        nextLayer.m_aMapItems = aCities;
                    }

                    break;

                case MapConverter.DataType.Shape:
                    {
                        LineLayer lineLayer = new LineLayer(this);
                        nextLayer = lineLayer;

                        //  number of map items
                        int iItems = inputDataStream.ReadInt32();

                        Line[] allItems = new Line[iItems];

                        //  Create map item
                        for (int k = 0; k < iItems; k++)
                        {
                            Line nextMapItem = new Line(lineLayer, layer_type, m_iMapItemId++);
                            nextMapItem.ReadLine(inputDataStream);
                            allItems[k] = nextMapItem;

                            // Tracks the thinnest line in this layer, later merged into
                            // tempLayerWidths.
                            if (nextMapItem.m_lineStyle.m_dWidth < fMinLineWidth)
                            {
                                fMinLineWidth = (float)nextMapItem.m_lineStyle.m_dWidth;
                            }
                        }
                        nextLayer.m_aMapItems = allItems;
                    }

                    break;

                case MapConverter.DataType.Polygon:
                    {
                        RegionLayer regionLayer = new RegionLayer(this);
                        nextLayer = regionLayer;

                        //  number of map items
                        int iItems = inputDataStream.ReadInt32();

                        Region[] allItems = new Region[iItems];

                        //  Create map items
                        for (int k = 0; k < iItems; k++)
                        {
                            Region nextMapItem = new Region(regionLayer, layer_type, m_iMapItemId++);
                            nextMapItem.ReadRegion(inputDataStream);
                            allItems[k] = nextMapItem;
                        }
                        nextLayer.m_aMapItems = allItems;
                    }

                    break;
            }

            // Name and type are set on the internal fields and mirrored, together with the items,
            // into the layer's dependency properties.
            nextLayer.m_strName = layer_name;
            nextLayer.m_layerType = layer_type;

            //Update dependency properties
            nextLayer.SetCurrentValue(MapLayer.ItemsProperty, nextLayer.m_aMapItems);
            nextLayer.SetCurrentValue(MapLayer.NameProperty, layer_name);
            nextLayer.SetCurrentValue(MapLayer.TypeProperty, layer_type);

            //Check min width during loading instead of every rendering
            if (layer_type == MapLayer.LayerType.River || layer_type == MapLayer.LayerType.Road)
            {
                // A zero or unset minimum becomes 1, so AdjustLineWidths never divides by 0.
                // tempLayerWidths keeps the smallest minimum per type across layers: river layers
                // with minimums 0.8, 0.5 and 1.2 leave 0.5 stored.
                if (fMinLineWidth == 0 || fMinLineWidth == Single.MaxValue)
                {
                    fMinLineWidth = 1.0f;
                }

                if (tempLayerWidths.ContainsKey(layer_type))
                {
                    float _width;
                    tempLayerWidths.TryGetValue(layer_type, out _width);
                    if (fMinLineWidth < _width)
                    {
                        tempLayerWidths.Remove(layer_type);
                        tempLayerWidths.Add(layer_type, fMinLineWidth);
                    }
                }
                else
                {
                    tempLayerWidths.Add(layer_type, fMinLineWidth);
                }
            }

            if (layer_type == MapLayer.LayerType.River)
            {
                // River layers are switched to automatic line width; road layers are not.
                if ((object)nextLayer is LineLayer)
                {
                    ((LineLayer)(object)nextLayer).m_bAutoAdjustLineWidth = true;

                    //Update dependency properties
                    ((LineLayer)(object)nextLayer).SetCurrentValue(LineLayer.AutoAdjustLineWidthProperty, true);
                }
            }

            return nextLayer;
        }

        /// <summary>
        /// Makes map item visibility calculations.
        /// </summary>
        /// <param name="mapItem">Map item.</param>
        /// <returns>Return true if visible.</returns>
        private bool UpdateVisibility(MapItem mapItem)
        {
            // Bounding-box overlap test against the view: an item is hidden only when it lies
            // wholly left of, right of, above or below the view. Example: an item spanning X
            // 10..20 with a view X of -180..5 is hidden, because 5 < 10.
            bool oldVisibility = mapItem.m_bVisibility;

            //Do not draw if map item is not in view.
            mapItem.m_bVisibility =
                !(mapItem.m_positionXMaxFull < m_positionXMinView ||
                    mapItem.m_positionYMaxFull < m_positionYMinView ||
                    m_positionXMaxView < mapItem.m_positionXMinFull ||
                    m_positionYMaxView < mapItem.m_positionYMinFull);

            // m_bChangedVisibility is set here only when an item turns visible, and this method
            // never clears it. Any such item marks the map data dirty.
            mapItem.m_bChangedVisibility |= (mapItem.m_bVisibility && !oldVisibility);
            m_bMapDataChanged |= mapItem.m_bChangedVisibility;

            return mapItem.m_bVisibility;
        }

        /// <summary>
        /// Check if city should be drawn.
        /// </summary>
        /// <param name="city">City on view.</param>
        /// <returns>True if visible.</returns>
        internal bool _IsWithinView(City city)
        {
            // Inclusive point test: a city exactly on the view edge, such as X 180 with a view
            // maximum of 180, counts as inside.
            if (m_positionXMinView <= city.m_pointLocation.X && city.m_pointLocation.X <= m_positionXMaxView &&
                m_positionYMinView <= city.m_pointLocation.Y && city.m_pointLocation.Y <= m_positionYMaxView)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks if file is accessible map file.
        /// </summary>
        /// <param name="path">Path to file.</param>
        /// <returns>True if file can be used.</returns>
        private bool IsMapFile(string path)
        {
            // Requires an existing file whose last three characters equal MapExtensionWithoutDot,
            // compared without regard to case.
            if (path == null || !File.Exists(path))
            {
                return false;
            }
            else
            {
                return path.Substring(path.Length - 3).ToLower().Equals(ChartConstants.MapExtensionWithoutDot, StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Updates mouse track information.
        /// </summary>
        /// <param name="xNew">Current mouse x coordinate.</param>
        /// <param name="fIsMouseInt">Is mouse over map?</param>
        /// <param name="yNew">Current mouse y coordinate.</param>
        /// <param name="bIsMouseInt">Is mouse over map?</param>
        internal void _TrackMouse(int xNew, bool fIsMouseInt, int yNew, bool bIsMouseInt)
        {
            // The first call after _StartMouseTracking measures from the start point; later calls
            // measure from the previous call's point. Example: start (100, 50), then x 110 gives a
            // change of 10, then x 115 a change of 5. fIsMouseInt gates the X delta and
            // bIsMouseInt the Y delta; a gated-off axis keeps its previous delta.
            if (m_drawCounts == 0)
            {
                //Start tracking
                if (fIsMouseInt)
                {
                    m_iPositionChangeX = xNew - m_pointPositionLast.X;
                }

                if (bIsMouseInt)
                {
                    m_iPositionChangeY = yNew - m_pointPositionLast.Y;
                }
            }
            else
            {
                //Continue tracking
                if (fIsMouseInt)
                {
                    m_iPositionChangeX = xNew - m_pointPositionNew.X;
                }

                if (bIsMouseInt)
                {
                    m_iPositionChangeY = yNew - m_pointPositionNew.Y;
                }
            }

            // The new point is stored even for gated-off axes, so the next delta on that axis is
            // measured from here.
            m_pointPositionNew.X = xNew;
            m_pointPositionNew.Y = yNew;

            m_drawCounts++;
        }

        /// <summary>
        /// Starts mouse interaction tracking
        /// </summary>
        /// <param name="mouseLocation">Start location.</param>
        internal void _StartMouseTracking(PointInt mouseLocation)
        {
            // Sets the reference point and restarts the call counter. Existing deltas stay until
            // _TrackMouse or _ResetTracking changes them.
            m_pointPositionLast = mouseLocation;
            m_drawCounts = 0;
        }

        /// <summary>
        /// Resets track changes.
        /// </summary>
        internal void _ResetTracking()
        {
            // Zeroes only the deltas; the reference points and the call counter are kept.
            m_iPositionChangeX = 0;
            m_iPositionChangeY = 0;
        }

        /// <summary>
        /// Disposes the specified object.
        /// </summary>
        /// <param name="disposing"> The object to dispose.</param>
        protected override void Dispose(bool disposing)
        {
            // Managed cleanup runs only when disposing; the references further down are cleared in
            // both cases.
            if (disposing)
            {
                // Item drawing data, city dictionaries and text items are released before the
                // lists, layers and option objects are disposed.
                ReleaseMapData();

                if (m_names != null)
                    m_names.Clear();
                if (m_mapItemsFoundFromView != null)
                {
                    foreach (var list in m_mapItemsFoundFromView)
                    {
                        list.Clear();
                    }
                }

                if (m_aCities != null)
                    ExtensionsClass.DisposeItems(m_aCities);
                ExtensionsClass.DisposeItems(m_mapLayers);

                // An empty array is left rather than null, so reading Layers does not start a
                // fresh LoadMap on a disposed map.
                m_mapLayers = new MapLayer[0];

                m_cityOptions?.Dispose();
                m_landOptions?.Dispose();
                m_lakeOptions?.Dispose();
                m_riverOptions?.Dispose();
                m_roadOptions?.Dispose();
                m_otherOptions?.Dispose();

                if (m_listBackground != null)
                    ExtensionsClass.DisposeCollection<MapBackground>(m_listBackground);
                m_background_texture = null;

                m_temporarySHPAddedAndReplaced?.Clear();

                if (m_listStreamInfoDrawItems != null)
                    ExtensionsClass.DisposeList<BatchTextDrawItem>(m_listStreamInfoDrawItems);
                if (m_listStreamInfoDrawItemsFree != null)
                    ExtensionsClass.DisposeList<BatchTextDrawItem>(m_listStreamInfoDrawItemsFree);

                ExtensionsClass.DisposeCollection<TileLayer>(m_listTileLayers);
                if (m_listTileLayersTemporary != null)
                    ExtensionsClass.DisposeList<TileLayer>(m_listTileLayersTemporary);

                m_mapLayerMouseOver?.Dispose();
                m_mapItemMouseOver?.Dispose();

                // The disposable held by the surface is released only when one was registered
                // (index not -1) and a surface exists.
                if (m_iMapDisposable >= 0 && m_chartSurface != null)
                {
                    ExtensionsClass.ReleaseDisposable(m_chartSurface, ref m_iMapDisposable);
                }
            }

            // These references are dropped whether or not managed cleanup ran.
            m_lakeOptions = null;
            m_landOptions = null;
            m_mapHeader = null;
            m_mapLayerMouseOver = null;
            m_mapItemMouseOver = null;
            m_otherOptions = null;
            m_viewXY = null;
            m_riverOptions = null;
            m_roadOptions = null;
            m_iMapDisposable = -1;
            m_axisX = null;
            m_axisY = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Loads map from stream.
        /// </summary>
        /// <param name="bForceMapReload">Force map reload?</param>
        internal void _Load(bool bForceMapReload = false)
        {
            // A forced load reloads at once only before the first _Load. Later calls just record
            // the force flag for the next _Reload and mark the data dirty.
            m_bForceMapReload = bForceMapReload;
            if (!m_bInit && bForceMapReload)
            {
                _Reload();
            }

            m_bInit = true;
            m_bMapDataChanged = true;
        }

        /// <summary>
        /// Cause map to reload items to display.
        /// </summary>
        internal void _Reload()
        {
            // Drops the disposable held by the surface and invalidates every map and tile layer.
            // Land, lake and Other options are reset; city, river and road options are not.
            bool bForce = m_bForceMapReload;

            if (0 <= m_iMapDisposable)
                ExtensionsClass.ReleaseDisposable(m_chartSurface, ref m_iMapDisposable);

            ExtensionsClass.InvalidateItems<MapLayer>(m_mapLayers);
            ExtensionsClass.InvalidateItems<TileLayer>(m_listTileLayers);

            //  reset stuff
            if (m_landOptions != null)
                m_landOptions.Reset();
            if (m_lakeOptions != null)
                m_lakeOptions.Reset();
            if (m_otherOptions != null)
                m_otherOptions.Reset();

            //Force map resources works every time
            if (bForce)
            {
                // On a forced reload, every background texture is disposed through the rendering
                // engine when one is available, and marked -1 so it must be created again.
                RenderingEngineBase rd = m_chartSurface != null && m_chartSurface.m_rd is RenderingEngineBase
                    ? m_chartSurface.m_rd as RenderingEngineBase
                    : null;
                foreach (var background in m_listBackground)
                {
                    if (rd != null)
                    {
                        rd.DisposeTexture(background.m_iTexture);
                    }
                    background.m_iTexture = -1;
                }
            }

            // Cities are flagged for re-measurement, and a surface update is requested when a
            // surface exists.
            _InvalidateCityMeasurements();

            m_bMapDataChanged = true;

            if (m_chartSurface != null)
                m_chartSurface.m_bUpdateRequired = true;
        }

        /// <summary>
        /// Releases loaded map layers, cities and text items.
        /// </summary>
        private void ReleaseMapData()
        {
            // Disposes each item's drawing data through _DisposeMapItem, drops the item arrays,
            // then nulls and republishes the layer array. Null layer slots are skipped.
            if (m_mapLayers != null)
            {
                foreach (var _layer in m_mapLayers)
                {
                    if (_layer != null && _layer.m_aMapItems != null)
                    {
                        foreach (var item in _layer.m_aMapItems)
                        {
                            _DisposeMapItem(item);
                        }

                        _layer.m_aMapItems = null;
                    }
                }

                m_mapLayers = null;
                this.SetCurrentValue(LayersProperty, m_mapLayers);
            }

            // Each city's value dictionary is cleared before the array is dropped.
            if (m_aCities != null)
            {
                foreach (var city in m_aCities)
                {
                    city.m_dictValues.Clear();
                }

                m_aCities = null;
            }

            // Text draw items stay as objects but lose their object and font references before
            // both lists are emptied.
            if (m_listStreamInfoDrawItems != null)
            {
                foreach (var item in m_listStreamInfoDrawItems)
                {
                    item.m_objectRelated = null;
                    item.m_font = null;
                }

                m_listStreamInfoDrawItems.Clear();
            }
            if (m_listStreamInfoDrawItemsFree != null)
            {
                foreach (var item in m_listStreamInfoDrawItemsFree)
                {
                    item.m_objectRelated = null;
                    item.m_font = null;
                }

                m_listStreamInfoDrawItemsFree.Clear();
            }
            // Dropping the snapshot makes the next _UpdateBackgrounds call rebuild it and flag an
            // update.
            m_background_texture = null;
        }

        /// <summary>
        /// Disposes map item.
        /// </summary>
        /// <param name="item">Map item.</param>
        internal void _DisposeMapItem(MapItem item)
        {
            // Regions own a fill area and three DrawData buffers, lines own line sources and a
            // DrawData array, and cities own only a value dictionary; each is released by its own
            // branch.
            if (item is Region)
            {
                var _region = item as Region;

                if (_region.m_fillArea != null)
                {
                    _region.m_fillArea.Dispose();
                    _region.m_fillArea = null;
                }

                DrawData.Dispose(_region.m_polylineData);
                DrawData.Dispose(_region.m_fillAreaData);
                DrawData.Dispose(_region.m_polygonData);
                _region.m_polylineData = null;
                _region.m_fillAreaData = null;
                _region.m_polygonData = null;

                _region.m_fillAreaFocused = null;
                _region.m_fillAreaUnfocused = null;
                _region.m_pointMouseOver.Clear();
                _region.m_dictValues.Clear();
            }
            else if (item is Line)
            {
                (item as Line).m_lineSource = null;
                (item as Line).m_lineSourceUnfocused = null;
                (item as Line).m_lineSourceFocused = null;

                var _line = item as Line;
                DrawData.Dispose(_line.m_lineDataArray);
                _line.m_lineDataArray = null;
            }
            else if (item is City)
            {
                (item as City).m_dictValues.Clear();
            }

            // Every item, whatever its type, ends with _InitializeResources(null).
            item._InitializeResources(null);
        }

        /// <summary>
        /// Marks city measurements to be recalculated.
        /// </summary>
        internal void _InvalidateCityMeasurements()
        {
            // Cities are re-measured before their next draw because of this flag; does nothing
            // when no cities are held.
            if (m_aCities != null)
            {
                int totalCities = m_aCities.Length;
                for (int k = 0; k < totalCities; k++)
                {
                    m_aCities[k].m_bChangedMeasurements = true;
                }
            }
        }

        /// <summary>
        /// Restores map.
        /// </summary>
        [OnDeserialized]
        public void OnDeserialized(StreamingContext context)
        {
            // Rebuilds the NonSerialized state after deserialization: a new header, no surface
            // disposable, whole-globe extents, an empty temporary tile list and a fresh folder
            // scan. The SHP queue stays null until _InitializeResources creates it.
            m_mapHeader = new MapHeader();

            m_iMapDisposable = -1;

            m_positionXMinView = -180.0;
            m_positionXMaxView = 180.0;
            m_positionYMinView = -90.0;
            m_positionYMaxView = 90.0;

            m_positionXMinFull = -180.0;
            m_positionXMaxFull = 180.0;
            m_positionYMaxFull = 90.0;
            m_positionYMinFull = -90.0;

            m_listTileLayersTemporary = new List<TileLayer>();

            m_names = ScanMapFolder();
        }

        /// <summary>
        /// Provides a string representation of the map.
        /// </summary>
        /// <returns>The string representation.</returns>
        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Clears internal tile disk cache folder.
        /// The method will only remove tile cache images (PNG or JPG) from m_strTileDiskCacheFolder/ and its subfolders.
        /// </summary>
        public void ClearTileCacheFolder()
        {
            // Walks each tile layer's own cache folder from its cache options, not the map's
            // m_strTileDiskCacheFolder, and clears only folders that exist.
            foreach (var item in m_listTileLayers)
            {
                string folder = item.m_cacheOptions.m_strTileDiskCacheFolder;

                if (Directory.Exists(folder))
                {
                    DeleteTileCache(folder);
                }
            }
        }

        /// <summary>
        /// Get tile layer attribution summary text.
        /// </summary>
        /// <returns> Attribution texts, URLs and related URLs.</returns>
        internal Tuple<string, string, string> _FormAttributionTexts()
        {
            // Gathers attribution entries from all tile layers, keeping the first entry for each
            // distinct non-empty full text. With no tile layers or no such entries, three empty
            // strings are returned.
            if (m_listTileLayers != null && 0 < m_listTileLayers.Count)
            {
                List<AttributionInfo> collected = new List<AttributionInfo>();
                List<String> checkThisTextList = new List<string>();
                foreach (var tileLayer in m_listTileLayers)
                {
                    foreach (var item in tileLayer._FormAttributionTexts())
                    {
                        //If text is already collected
                        if (!String.IsNullOrEmpty(item.m_strFullText) && !checkThisTextList.Contains(item.m_strFullText))
                        {
                            collected.Add(item);
                            checkThisTextList.Add(item.m_strFullText);
                        }
                    }
                }

                if (0 < collected.Count)
                {
                    // Texts are joined with ", " after a leading space: texts A, B, A give " A,
                    // B". URLs are joined for every kept entry, related URLs only when non-empty,
                    // and the first entry's related URL is taken as it is.
                    string tmpAttributionText = " " + collected[0].m_strFullText;
                    string tmpAttributionUrl = collected[0].m_strUrl;
                    string tmpAttributionRelated_Url = collected[0].m_strRelatedUrl;

                    for (int k = 1; k < collected.Count; k++)
                    {
                        tmpAttributionText += ", " + collected[k].m_strFullText;
                        tmpAttributionUrl += ", " + collected[k].m_strUrl;
                        if (!String.IsNullOrEmpty(collected[k].m_strRelatedUrl))
                        {
                            tmpAttributionRelated_Url += ", " + collected[k].m_strRelatedUrl;
                        }
                    }
                    return new Tuple<string, string, string>(tmpAttributionText, tmpAttributionUrl, tmpAttributionRelated_Url);
                }
            }

            return new Tuple<string, string, string>("", "", "");
        }

        /// <summary>
        /// Update tiles that are visible in current drawing operation.
        /// </summary>
        /// <param name="width">Width of surface.</param>
        /// <param name="height">Height of surface.</param>
        /// <returns>True if successful (not disposed).</returns>
        internal bool _UpdateTiles(int width, int height)
        {
            // Returns false with no owning view. Missing axes are resolved from the stored indexes
            // and cached in m_axisX and m_axisY.
            if (m_viewXY == null)
            {
                return false;
            }

            // make sure axes are set
            AxisX x_axis = m_axisX;
            AxisY y_axis = m_axisY;
            if (x_axis == null && m_viewXY.m_listXAxes != null && 0 <= m_iXAxisIndex && m_iXAxisIndex < m_viewXY.m_listXAxes.Count)
            {
                x_axis = m_axisX = m_viewXY.m_listXAxes[m_iXAxisIndex];
            }
            if (y_axis == null && m_viewXY.m_listYAxes != null && 0 <= m_iYAxisIndex && m_iYAxisIndex < m_viewXY.m_listYAxes.Count)
            {
                y_axis = m_axisY = m_viewXY.m_listYAxes[m_iYAxisIndex];
            }

            if (x_axis != null && y_axis != null)
            {
                // Plot size excludes the view margins: a width of 800 with margins 50 and 30 gives
                // 720. Tile layers receive the top Y (axis maximum), left X (axis minimum) and
                // both spans; only visible tile layers are updated.
                int iChartSurfaceWidth = width - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight;
                int iChartSurfaceHeight = height - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom;
                double dSpanWidth = x_axis.m_dMaximum - x_axis.m_dMinimum;
                double dSpanHeight = y_axis.m_dMaximum - y_axis.m_dMinimum;
                double dSpan_Y1 = y_axis.m_dMaximum;
                double dSpan_X0 = x_axis.m_dMinimum;

                if (iChartSurfaceWidth < 1 || iChartSurfaceHeight < 1 || dSpanWidth <= 0 || dSpanHeight <= 0)
                {
                    return false;
                }
                // Update tiles
                foreach (var item in m_listTileLayers)
                {
                    if (item.m_bVisible)
                        item._UpdateTiles(dSpan_Y1, dSpan_X0, dSpanHeight, dSpanWidth, iChartSurfaceWidth, iChartSurfaceHeight);
                }
            }
            // Also reached when no axes could be resolved, in which case no tile layer was
            // updated.
            return true;
        }

        /// <summary>
        /// Gets if any tile layer is still loading tiles.
        /// </summary>
        internal bool _IsLoadingTiles
        {
            get
            {
                // True when any tile layer is loading, is queued or has pending tiles; false when
                // there is no tile collection.
                bool bLoading = false;
                if (m_listTileLayers != null)
                {
                    foreach (var tileLayer in m_listTileLayers)
                    {
                        bLoading |= tileLayer.m_loadState == TileLayer.LoadState.Loading ||
                                    tileLayer.m_loadState == TileLayer.LoadState.Queued ||
                                    0 < tileLayer.m_iPendingTiles;
                    }
                }
                return bLoading;
            }
        }

        /// <summary>
        /// Recursively deletes all the tile cache files under a specified folder.
        /// </summary>
        /// <param name="folder">folder to delete.</param>
        private void DeleteTileCache(string folder)
        {
            // Deletes only PNG and JPG files at each level and recurses into subfolders. A failure
            // listing files or subfolders stops work at that level, and failures deleting single
            // files are ignored.
            if (!Directory.Exists(folder))
            {
                return;
            }

            string[] pngFiles = null;
            string[] jpgFiles = null;

            try
            {
                pngFiles = Directory.GetFiles(folder, "*.png");
                jpgFiles = Directory.GetFiles(folder, "*.jpg");
            }
            catch
            {
                return;
            }

            foreach (string file in pngFiles)
            {
                try
                {
                    ChartTools.DeleteFile(file);
                }
                catch
                {
                }
            }

            foreach (string file in jpgFiles)
            {
                try
                {
                    ChartTools.DeleteFile(file);
                }
                catch
                {
                }
            }

            string[] subfolders = null;

            try
            {
                subfolders = Directory.GetDirectories(folder);
            }
            catch
            {
                return;
            }

            foreach (var subfolder in subfolders)
            {
                DeleteTileCache(subfolder);
            }

            // After the subfolders, the lock file named by KLockFileName is removed, ignoring
            // errors.
            try
            {
                ChartTools.DeleteFile(folder + ChartConstants.BSlash + ChartConstants.KLockFileName);
            }
            catch
            {
            }

            // The folder itself is deleted only when no files or subfolders of any kind are left
            // in it.
            int count1 = Directory.GetFiles(folder).Length;
            int count2 = Directory.GetDirectories(folder).Length;

            if (count1 == 0 && count2 == 0)
            {
                try
                {
                    Directory.Delete(folder);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Updates background.
        /// </summary>
        internal void _UpdateBackgrounds()
        {
            // Compares the background list with the snapshot. Whenever the snapshot is rebuilt or
            // recopied, a surface update is requested and map data is marked changed, which needs
            // m_chartSurface to be set.
            if (m_background_texture == null && m_listBackground.Count > 0)
            {
                m_chartSurface.m_bUpdateRequired = true;
                m_bMapDataChanged = true;

                m_background_texture = new MapBackground[m_listBackground.Count];

                for (int k = 0; k < m_listBackground.Count; k++)
                {
                    m_background_texture[k] = m_listBackground[k];
                }
            }
            else if (m_background_texture == null || m_background_texture.Length != m_listBackground.Count)
            {
                // Covers a count mismatch, and a missing snapshot with an empty list. An empty
                // list with no snapshot creates an empty snapshot and flags one update; later
                // calls then find equal counts and do nothing.
                m_chartSurface.m_bUpdateRequired = true;
                m_bMapDataChanged = true;

                m_background_texture = new MapBackground[m_listBackground.Count];

                for (int k = 0; k < m_listBackground.Count; k++)
                {
                    m_background_texture[k] = m_listBackground[k];
                }
            }
            else if (m_listBackground.Count >= 1)
            {
                // With equal counts, entries are compared by reference. The first difference
                // triggers a full recopy: snapshot [A, B] against list [A, C] differs at index 1,
                // so both entries are copied again.
                bool _reset = false;
                for (int k = 0; k < m_background_texture.Length; k++)
                {
                    if (m_background_texture[k] != m_listBackground[k])
                    {
                        m_background_texture[k] = m_listBackground[k];
                        m_chartSurface.m_bUpdateRequired = true;
                        m_bMapDataChanged = true;

                        _reset = true;

                        break;
                    }
                }

                if (_reset)
                {
                    for (int k = 0; k < m_background_texture.Length; k++)
                    {
                        m_background_texture[k] = m_listBackground[k];
                    }
                }
            }
        }

        /// <summary>
        /// Called when attribute changed.
        /// </summary>
        /// <param name="owner"> Owner.</param>
        /// <param name="node"> Changed node.</param>
        /// <param name="changes"> Changes to attribute.</param>
        /// <param name="propertyName"> Changed property.</param>
        internal override void _OnPropertyChangedNonSerialized(object owner, object node, uint changes, string propertyName)
        {
            // Adds the ChangedRendering bit for changes coming from map layers, map items,
            // backgrounds or any option object, then forwards with this map as owner. Example:
            // ChangedMapData (1024) from a layer reaches the base as 1024 | 16384 = 17408.
            if (node is MapLayer || owner is MapItem)
            {
                changes |= ChangedRendering;
            }
            else if (owner == m_listBackground || owner == m_cityOptions ||
                     owner == m_landOptions || owner == m_lakeOptions || owner == m_riverOptions ||
                     owner == m_roadOptions || owner == m_otherOptions)
            {
                changes |= ChangedRendering;
            }

            base._OnPropertyChangedNonSerialized(this, node, changes, propertyName);
        }

        /// <summary>
        /// Initializes map.
        /// </summary>
        /// <param name="node">Chart object owner.</param>
        /// <returns>True if resources were freshly initialized.</returns>
        internal override bool _InitializeResources(IChartNodeInt node)
        {
            // On a fresh initialization the owner is taken as ViewXY and the cached axes are
            // resolved from the stored indexes; an index at or past the axis count falls back to
            // 0.
            bool _fresh = base._InitializeResources(node);

            if (_fresh)
            {
                m_viewXY = m_owner as ViewXY;

                if (m_viewXY.m_listYAxes != null && m_viewXY.m_listYAxes.Count > 0)
                {
                    //Check axis index
                    if (m_viewXY.m_listYAxes.Count <= m_iYAxisIndex)
                    {
                        m_iYAxisIndex = 0;
                    }

                    m_axisY = m_viewXY.m_listYAxes[m_iYAxisIndex];
                }

                if (m_viewXY.m_listXAxes != null && m_viewXY.m_listXAxes.Count > 0)
                {
                    //Check axis index
                    if (m_viewXY.m_listXAxes.Count <= m_iXAxisIndex)
                    {
                        m_iXAxisIndex = 0;
                    }

                    m_axisX = m_viewXY.m_listXAxes[m_iXAxisIndex];
                }
            }

            // Missing option objects are created bare, without the defaults applied by the
            // Init*Options methods.
            if (m_cityOptions == null)
            {
                m_cityOptions = new CityOptions(this);
            }

            if (m_landOptions == null)
            {
                m_landOptions = new RegionOptions(this);
            }

            if (m_lakeOptions == null)
            {
                m_lakeOptions = new RegionOptions(this);
            }

            if (m_riverOptions == null)
            {
                m_riverOptions = new LineOptions(this);
            }

            if (m_roadOptions == null)
            {
                m_roadOptions = new LineOptions(this);
            }

            if (m_otherOptions == null)
            {
                m_otherOptions = new RegionOptions(this);
            }

            // Every option object is bound to this map, and a fresh result from any of them makes
            // the whole result fresh.
            _fresh |= m_cityOptions._InitializeResources(this);
            _fresh |= m_landOptions._InitializeResources(this);
            _fresh |= m_lakeOptions._InitializeResources(this);
            _fresh |= m_riverOptions._InitializeResources(this);
            _fresh |= m_roadOptions._InitializeResources(this);
            _fresh |= m_otherOptions._InitializeResources(this);

            if (m_listBackground != null)
            {
                foreach (var background in m_listBackground)
                {
                    _fresh |= background._InitializeResources(this);
                }
            }

            //Ensure temporary lists are not null
            if (m_temporarySHPAddedAndReplaced == null)
            {
                // The SHP queue is created here on first use; an existing non-empty queue is
                // replayed onto the current layers.
                m_temporarySHPAddedAndReplaced = new List<TemporarySHP>();
            }
            else if (m_temporarySHPAddedAndReplaced.Count > 0)
            {
                ApplyTemporaryLayers();
            }

            //Initialize map layers resources
            if (m_mapLayers != null)
            {
                // Layer resources are initialized here, but their result does not count toward the
                // fresh result.
                for (int k = m_mapLayers.Length, i = 0; i < k; i++)
                {
                    m_mapLayers[i]._InitializeResources(this);
                }
            }

            //Tile layers
            if (m_listTileLayers != null)
            {
                foreach (var tileLayer in m_listTileLayers)
                {
                    _fresh |= tileLayer._InitializeResources(this);
                }
            }

            // A fresh initialization of the map or any child also marks map data dirty.
            m_bMapDataChanged |= _fresh;

            return _fresh;
        }

        /// <summary>
        /// Creates a new instance of the map.
        /// </summary>
        /// <returns>New map.</returns>
        protected override Freezable CreateInstanceCore()
        {
            // Freezable cloning starts from a fully initialized Map built by the parameterless
            // constructor; ClonePrivates then copies the non-serialized references.
            return new Map();
        }

        /// <summary>
        /// Copies non-serialized state from the source map.
        /// </summary>
        /// <param name="sourceFreezable">Source map.</param>
        protected override void ClonePrivates(Freezable sourceFreezable)
        {
            // References are assigned, not copied, so the clone shares the source's view, layer
            // array, header, name list and axes. m_iMapDisposable is set to -1, so the clone holds
            // no surface disposable of its own.
            base.ClonePrivates(sourceFreezable);

            Map source = sourceFreezable as Map;
            m_viewXY = source.m_viewXY;
            m_names = source.m_names;
            m_mapItemsFoundFromView = source.m_mapItemsFoundFromView;
            m_mapLayers = source.m_mapLayers;
            m_iMapItemId = source.m_iMapItemId;
            m_mapHeader = source.m_mapHeader;
            m_pointPositionLast = source.m_pointPositionLast;
            m_pointPositionNew = source.m_pointPositionNew;
            m_iMapDisposable = -1;
            m_axisX = source.m_axisX;
            m_axisY = source.m_axisY;
        }

        #endregion

        #region Dependency properties

        /// <summary>
        /// Gets or sets map type. This is a dependency property.
        /// </summary>
        [Description("Gets or sets map type. This is a dependency property.")]
        [DefaultValue(MapType.Off)]
        public MapType Type
        {
            get
            {
                return (MapType)GetValue(TypeProperty);
            }
            set
            {
                SetValue(TypeProperty, value);
            }
        }

        /// <summary>
        /// TypeProperty
        /// Identifies the MapType dependency property
        /// </summary>
        public static readonly DependencyProperty TypeProperty =
            DependencyProperty.Register("Type", typeof(MapType), typeof(Map), new PropertyMetadata(MapType.Off, OnTypeChanged));

        /// <summary>
        /// Every type change runs SetMapType, which resets the extents, may load the map and may
        /// raise MapChanged.
        /// </summary>
        internal static void OnTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Map)d).SetMapType((MapType)e.NewValue);
        }

        /// <summary>
        /// Gets or sets rendering optimization. This is a dependency property.
        /// </summary>
        [Description("Gets or sets rendering optimization. This is a dependency property.")]
        public RenderingOptimization Optimization
        {
            get
            {
                return (RenderingOptimization)GetValue(OptimizationProperty);
            }
            set
            {
                SetValue(OptimizationProperty, value);
            }
        }

        /// <summary>
        /// Optimization
        /// Identifies the RenderingOptimization dependency property
        /// </summary>
        public static readonly DependencyProperty OptimizationProperty =
            DependencyProperty.Register("Optimization", typeof(RenderingOptimization), typeof(Map), new PropertyMetadata(RenderingOptimization.CombinedLayers, OnOptimizationChanged));

        /// <summary>
        /// Only a real change updates m_drawOptimization and reports a rendering change.
        /// </summary>
        internal static void OnOptimizationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var map = (Map)d;
            RenderingOptimization _new = (RenderingOptimization)e.NewValue;
            if (map.m_drawOptimization == _new)
            {
                return;
            }

            map.m_drawOptimization = _new;
            map._NotifyChanged(ChangedRendering, null);
        }

        /// <summary>
        /// Gets internal area name list. This is a dependency property.
        /// </summary>
        [Description("Get internal area name list. This is a dependency property.")]
        public List<MapHeader> Names
        {
            // Names has no public setter; its value is set internally through SetCurrentValue in
            // Init and RefreshMapList.
            get
            {
                return (List<MapHeader>)GetValue(NamesProperty);
            }
        }

        /// <summary>
        /// NamesProperty
        /// Identifies the Names dependency property
        /// </summary>
        public static readonly DependencyProperty NamesProperty =
            DependencyProperty.Register("Names", typeof(List<MapHeader>), typeof(Map), new PropertyMetadata(null, OnNamesChanged));

        internal static void OnNamesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Gets or sets map backgrounds. This is a dependency property.
        /// </summary>
        [Description("Gets or sets map backgrounds. This is a dependency property.")]
        public MapBackgroundCollection Backgrounds
        {
            get
            {
                return GetValue(BackgroundsProperty) as MapBackgroundCollection;
            }
            set
            {
                SetValue(BackgroundsProperty, value);
            }
        }

        /// <summary>
        /// BackgroundsProperty
        /// Identifies the Backgrounds dependency property
        /// </summary>
        public static readonly DependencyProperty BackgroundsProperty =
            DependencyProperty.Register("Backgrounds", typeof(MapBackgroundCollection), typeof(Map), new PropertyMetadata(null, OnBackgroundsChanged));

        /// <summary>
        /// Swaps the live background list: the old collection is detached and its m_attachedTo
        /// target cleared, the new one is attached to this map and each background has its
        /// resources initialized, and then a rendering change is reported.
        /// </summary>
        internal static void OnBackgroundsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var _this = d as Map;
            var _new = e.NewValue as MapBackgroundCollection;
            var _old = e.OldValue as MapBackgroundCollection;

            if (_old != _new)
            {
                _this.m_listBackground = _new;

                if (_old != null)
                {
                    _old.m_attachedTo.Target = null;
                    _old._Detach();
                }

                if (_new != null)
                {
                    _new.m_attachedTo.Target = _this;
                    _new._Attach();

                    foreach (var item in _new)
                    {
                        item._InitializeResources(_this);
                    }
                }

                _this._NotifyChanged(ChangedRendering, null);
            }
        }

        /// <summary>
        /// Gets or sets map tile layers. This is a dependency property.
        /// </summary>
        [Description("Gets or sets map tile layers. This is a dependency property.")]
        public TileLayerCollection TileLayers
        {
            get
            {
                return GetValue(TileLayersProperty) as TileLayerCollection;
            }
            set
            {
                SetValue(TileLayersProperty, value);
            }
        }

        /// <summary>
        /// TileLayersProperty
        /// Identifies the TileLayers dependency property
        /// </summary>
        public static readonly DependencyProperty TileLayersProperty =
            DependencyProperty.Register("TileLayers", typeof(TileLayerCollection), typeof(Map), new PropertyMetadata(null, OnTileLayersChanged));

        /// <summary>
        /// Same swap as for backgrounds, with the attached tile layers initialized against this
        /// map; the change is reported with no change flags.
        /// </summary>
        internal static void OnTileLayersChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var _this = d as Map;
            var _new = e.NewValue as TileLayerCollection;
            var _old = e.OldValue as TileLayerCollection;

            if (_old != _new)
            {
                _this.m_listTileLayers = _new;

                if (_old != null)
                {
                    _old.m_attachedTo.Target = null;
                    _old._Detach();
                }

                if (_new != null)
                {
                    _new.m_attachedTo.Target = _this;
                    _new._Attach();

                    foreach (var item in _new)
                    {
                        item._InitializeResources(_this);
                    }
                }

                _this._NotifyChanged(0, null);
            }
        }

        /// <summary>
        /// Gets or sets tile cache folder. This is a dependency property.
        /// </summary>
        [Description("Gets or sets tile cache folder. This is a dependency property.")]
        public string TileCacheFolder
        {
            get
            {
                return (string)GetValue(TileCacheFolderProperty);
            }
            set
            {
                SetValue(TileCacheFolderProperty, value);
            }
        }

        /// <summary>
        /// TileCacheFolderProperty
        /// Identifies the TileCacheFolder dependency property
        /// </summary>
        public static readonly DependencyProperty TileCacheFolderProperty =
            DependencyProperty.Register("TileCacheFolder", typeof(string), typeof(Map), new PropertyMetadata(null, OnTileCacheFolderChanged));

        /// <summary>
        /// Stores the folder in m_strTileDiskCacheFolder. ClearTileCacheFolder does not read this
        /// value; it uses each tile layer's own cache folder.
        /// </summary>
        internal static void OnTileCacheFolderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var map = (Map)d;

            var _new = (string)e.NewValue;
            if (map.m_strTileDiskCacheFolder == _new)
            {
                return;
            }

            map.m_strTileDiskCacheFolder = _new;

            map._NotifyChanged(0, null);
        }

        /// <summary>
        /// Gets or sets map folder. This is a dependency property.
        /// </summary>
        [Description("Gets or sets map folder. This is a dependency property.")]
        [RefreshProperties(RefreshProperties.All)]
        public string Path
        {
            get
            {
                return (string)GetValue(PathProperty);
            }
            set
            {
                SetValue(PathProperty, value);
            }
        }

        /// <summary>
        /// PathProperty
        /// Identifies the Path dependency property
        /// </summary>
        public static readonly DependencyProperty PathProperty =
            DependencyProperty.Register("Path", typeof(string), typeof(Map), new PropertyMetadata(null, OnPathChanged));

        /// <summary>
        /// Trailing backslashes are stripped, since LoadMap and ScanMapFolder add BSlash
        /// themselves; a value ending in two backslashes loses both. The folder is then rescanned
        /// and a map data change is reported, but the current map is not reloaded here.
        /// </summary>
        internal static void OnPathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var map = (Map)d;
            var _new = (string)e.NewValue;

            if (map.m_strPath == _new)
            {
                return;
            }

            map.m_strPath = _new;

            while (map.m_strPath != null && map.m_strPath.Length > 0 && map.m_strPath[map.m_strPath.Length - 1] == '\\')
            {
                map.m_strPath = map.m_strPath.Substring(0, map.m_strPath.Length - 1);
            }

            map.m_bMapDataChanged = true;

            map.RefreshMapList();

            map._NotifyChanged(ChangedMapData, null);
        }

        /// <summary>
        /// Gets or sets map file name. Use with Path value to indicate map file. This is a dependency property.
        /// </summary>
        [Description("Gets or sets map file name. Use with Path value to indicate map file. This is a dependency property.")]
        [RefreshProperties(RefreshProperties.All)]
        public string FileName
        {
            get
            {
                return (string)GetValue(FileNameProperty);
            }
            set
            {
                SetValue(FileNameProperty, value);
            }
        }

        /// <summary>
        /// FileNameProperty
        /// Identifies the FileName dependency property
        /// </summary>
        public static readonly DependencyProperty FileNameProperty =
            DependencyProperty.Register("FileName", typeof(string), typeof(Map), new PropertyMetadata(null, OnFileNameChanged));

        /// <summary>
        /// The guard compares with m_strFileName, which holds only the base name, so setting a full
        /// path whose base name already matches still runs SetMapFileName. MapChanged then reports
        /// the old and new base names.
        /// </summary>
        internal static void OnFileNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var map = (Map)d;
            var _new = (string)e.NewValue;
            if (map.m_strFileName == _new)
            {
                return;
            }

            string oldName = map.m_strFileName;
            map.SetMapFileName(_new);
            map._NotifyChanged(ChangedMapData, null);

            map.m_viewXY = map.m_owner as ViewXY;
            if (map.MapChanged != null && ExtensionsClass.IsLoaded(map.m_chartSurface, false))
            {
                MapChangedEventArgs args = new MapChangedEventArgs();
                args.NewMapName = map.m_strFileName;
                args.OldMapName = oldName;
                map.m_chartSurface._InvokeDelegate(map.MapChanged, new object[] { map, args });
            }
        }

        /// <summary>
        /// Gets or sets city draw options. This is a dependency property.
        /// </summary>
        [Description("Gets or sets city draw options. This is a dependency property.")]
        public CityOptions CityOptions
        {
            get
            {
                return (CityOptions)GetValue(CityOptionsProperty);
            }
            set
            {
                SetValue(CityOptionsProperty, value);
            }
        }

        /// <summary>
        /// CityOptionsProperty
        /// Identifies the CityOptions dependency property
        /// </summary>
        public static readonly DependencyProperty CityOptionsProperty =
            DependencyProperty.Register("CityOptions", typeof(CityOptions), typeof(Map), new PropertyMetadata(null, OnCityOptionsChanged));

        /// <summary>
        /// Setting city options hands the new object to UpdateCityOptions and reports a rendering
        /// change; setting null installs fresh defaults.
        /// </summary>
        internal static void OnCityOptionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var map = (Map)d;
            CityOptions _new = (CityOptions)e.NewValue;
            if (map.m_cityOptions == _new)
            {
                return;
            }

            map.UpdateCityOptions(_new);

            map._NotifyChanged(ChangedRendering, null);
        }

        /// <summary>
        /// Gets or sets land draw options. This is a dependency property.
        /// </summary>
        [Description("Gets or sets land draw options. This is a dependency property.")]
        public RegionOptions LandOptions
        {
            get
            {
                return (RegionOptions)GetValue(LandOptionsProperty);
            }
            set
            {
                SetValue(LandOptionsProperty, value);
            }
        }

        /// <summary>
        /// LandOptionsProperty
        /// Identifies the LandOptions dependency property
        /// </summary>
        public static readonly DependencyProperty LandOptionsProperty =
            DependencyProperty.Register("LandOptions", typeof(RegionOptions), typeof(Map), new PropertyMetadata(null, OnLandOptionsChanged));

        /// <summary>
        /// Same flow as city options, through UpdateLandOptions.
        /// </summary>
        internal static void OnLandOptionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var map = (Map)d;
            RegionOptions _new = (RegionOptions)e.NewValue;
            if (map.m_landOptions == _new)
            {
                return;
            }

            map.UpdateLandOptions(_new);
            map._NotifyChanged(ChangedRendering, null);
        }

        /// <summary>
        /// Gets or sets lake draw options. This is a dependency property.
        /// </summary>
        [Description("Gets or sets lake draw options. This is a dependency property.")]
        public RegionOptions LakeOptions
        {
            get
            {
                return (RegionOptions)GetValue(LakeOptionsProperty);
            }
            set
            {
                SetValue(LakeOptionsProperty, value);
            }
        }

        /// <summary>
        /// LakeOptionsProperty
        /// Identifies the LakeOptions dependency property
        /// </summary>
        public static readonly DependencyProperty LakeOptionsProperty =
            DependencyProperty.Register("LakeOptions", typeof(RegionOptions), typeof(Map), new PropertyMetadata(null, OnLakeOptionsChanged));

        /// <summary>
        /// Same flow as city options, through UpdateLakeOptions.
        /// </summary>
        internal static void OnLakeOptionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var map = (Map)d;
            RegionOptions _new = (RegionOptions)e.NewValue;
            if (map.m_lakeOptions == _new)
            {
                return;
            }

            map.UpdateLakeOptions(_new);

            map._NotifyChanged(ChangedRendering, null);
        }

        /// <summary>
        /// Gets or sets river options. This is a dependency property.
        /// </summary>
        [Description("Gets or sets river options. This is a dependency property.")]
        public LineOptions RiverOptions
        {
            get
            {
                return (LineOptions)GetValue(RiverOptionsProperty);
            }
            set
            {
                SetValue(RiverOptionsProperty, value);
            }
        }

        /// <summary>
        /// RiverOptionsProperty
        /// Identifies the RiverOptions dependency property
        /// </summary>
        public static readonly DependencyProperty RiverOptionsProperty =
            DependencyProperty.Register("RiverOptions", typeof(LineOptions), typeof(Map), new PropertyMetadata(null, OnRiverOptionsChanged));

        /// <summary>
        /// Same flow as city options, through UpdateRiverOptions.
        /// </summary>
        internal static void OnRiverOptionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var map = (Map)d;
            LineOptions _new = (LineOptions)e.NewValue;
            if (map.m_riverOptions == _new)
            {
                return;
            }

            map.UpdateRiverOptions(_new);

            map._NotifyChanged(ChangedRendering, null);
        }

        /// <summary>
        /// Gets or sets road options. This is a dependency property.
        /// </summary>
        [Description("Gets or sets road options. This is a dependency property.")]
        public LineOptions RoadOptions
        {
            get
            {
                return (LineOptions)GetValue(RoadOptionsProperty);
            }
            set
            {
                SetValue(RoadOptionsProperty, value);
            }
        }

        /// <summary>
        /// RoadOptionsProperty
        /// Identifies the RoadOptions dependency property
        /// </summary>
        public static readonly DependencyProperty RoadOptionsProperty =
            DependencyProperty.Register("RoadOptions", typeof(LineOptions), typeof(Map), new PropertyMetadata(null, OnRoadOptionsChanged));

        /// <summary>
        /// Same flow as city options, through UpdateRoadOptions.
        /// </summary>
        internal static void OnRoadOptionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var map = (Map)d;
            LineOptions _new = (LineOptions)e.NewValue;
            if (map.m_roadOptions == _new)
            {
                return;
            }

            map.UpdateRoadOptions(_new);

            map._NotifyChanged(ChangedRendering, null);
        }

        /// <summary>
        /// Gets or sets other map type draw options. This is a dependency property.
        /// </summary>
        [Description("Gets or sets other map type draw options. This is a dependency property.")]
        public RegionOptions OtherOptions
        {
            get
            {
                return (RegionOptions)GetValue(OtherOptionsProperty);
            }
            set
            {
                SetValue(OtherOptionsProperty, value);
            }
        }

        /// <summary>
        /// OtherOptionsProperty
        /// Identifies the OtherOptions dependency property
        /// </summary>
        public static readonly DependencyProperty OtherOptionsProperty =
            DependencyProperty.Register("OtherOptions", typeof(RegionOptions), typeof(Map), new PropertyMetadata(null, OnOtherOptionsChanged));

        /// <summary>
        /// Same flow as city options, through UpdateOtherOptions.
        /// </summary>
        internal static void OnOtherOptionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var map = (Map)d;
            RegionOptions _new = (RegionOptions)e.NewValue;
            if (map.m_otherOptions == _new)
            {
                return;
            }

            map.UpdateOtherOptions(_new);

            map._NotifyChanged(ChangedRendering, null);
        }

        /// <summary>
        /// Gets or sets if highlight map item when user interactive device is over. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if highlight map item when user interactive device is over. This is a dependency property.")]
        [DefaultValue(Highlight.Simple)]
        public Highlight Highlight
        {
            get
            {
                return (Highlight)GetValue(HighlightProperty);
            }
            set
            {
                SetValue(HighlightProperty, value);
            }
        }

        /// <summary>
        /// HighlightProperty
        /// Identifies the Highlight dependency property
        /// </summary>
        public static readonly DependencyProperty HighlightProperty =
            DependencyProperty.Register("Highlight", typeof(Highlight), typeof(Map), new PropertyMetadata(Highlight.Simple, OnHighlightChanged));

        /// <summary>
        /// The highlight mode is stored in m_mouseOverHighLight and reported without change flags.
        /// </summary>
        internal static void OnHighlightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var map = (Map)d;
            Highlight _new = (Highlight)e.NewValue;
            if (map.m_mouseOverHighLight == _new)
            {
                return;
            }

            map.m_mouseOverHighLight = _new;

            map._NotifyChanged(0, null);
        }

        /// <summary>
        /// Gets or sets if user interaction is allowed. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if user interaction is allowed. This is a dependency property.")]
        [DefaultValue(true)]
        public bool AllowUserInteraction
        {
            get
            {
                return (bool)GetValue(AllowUserInteractionProperty);
            }
            set
            {
                SetValue(AllowUserInteractionProperty, value);
            }
        }

        /// <summary>
        /// AllowUserInteractionProperty
        /// Identifies the AllowUserInteraction dependency property
        /// </summary>
        public static readonly DependencyProperty AllowUserInteractionProperty =
            DependencyProperty.Register("AllowUserInteraction", typeof(bool), typeof(Map), new PropertyMetadata(true, OnAllowUserInteractionChanged));

        /// <summary>
        /// Turning interaction off also forgets the item under the pointer, so no stale highlight
        /// remains.
        /// </summary>
        internal static void OnAllowUserInteractionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var map = (Map)d;
            bool _new = (bool)e.NewValue;
            if (map.m_bMouseInteraction == _new)
            {
                return;
            }

            map.m_bMouseInteraction = _new;

            if (!map.m_bMouseInteraction)
            {
                map.m_mapItemMouseOver = null;
            }

            map._NotifyChanged(0, null);
        }

        /// <summary>
        /// Gets or sets simple highlight map item color when user interactive device is over. This is a dependency property.
        /// </summary>
        [Description("Gets or sets simple highlight map item color when user interactive device is over. This is a dependency property.")]
        public Color SimpleHighlightColor
        {
            get
            {
                return (Color)GetValue(SimpleHighlightColorProperty);
            }
            set
            {
                SetValue(SimpleHighlightColorProperty, value);
            }
        }

        /// <summary>
        /// SimpleHighlightColorProperty
        /// Identifies the SimpleHighlightColor dependency property
        /// </summary>
        public static readonly DependencyProperty SimpleHighlightColorProperty =
            DependencyProperty.Register("SimpleHighlightColor", typeof(Color), typeof(Map), new PropertyMetadata(Colors.White, OnSimpleHighlightColorChanged));

        /// <summary>
        /// The color from System.Windows.Media is converted to ColorRD before the comparison, so
        /// setting an equal color does nothing.
        /// </summary>
        internal static void OnSimpleHighlightColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var map = (Map)d;
            ColorRD _new = ((Color)e.NewValue).GetKtColor();
            if (map.m_colorSimpleHighlight == _new)
            {
                return;
            }

            map.m_colorSimpleHighlight = _new;

            map._NotifyChanged(0, null);
        }

        /// <summary>
        /// Gets or sets if show all labels, even if they overlap each other. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if show all labels, even if they overlap each other. This is a dependency property.")]
        [DefaultValue(false)]
        public bool OverlapLabels
        {
            get
            {
                return (bool)GetValue(OverlapLabelsProperty);
            }
            set
            {
                SetValue(OverlapLabelsProperty, value);
            }
        }

        /// <summary>
        /// OverlapLabelsProperty
        /// Identifies the OverlapLabels dependency property
        /// </summary>
        public static readonly DependencyProperty OverlapLabelsProperty =
            DependencyProperty.Register("OverlapLabels", typeof(bool), typeof(Map), new PropertyMetadata(false, OnOverlapLabelsChanged));

        /// <summary>
        /// Showing or hiding overlapping labels changes rendering only, so ChangedRendering is
        /// reported.
        /// </summary>
        internal static void OnOverlapLabelsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var map = (Map)d;
            bool _new = (bool)e.NewValue;
            if (map.m_bOverlapLabels == _new)
            {
                return;
            }

            map.m_bOverlapLabels = _new;

            map._NotifyChanged(ChangedRendering, null);
        }

        /// <summary>
        /// Gets map description. This is a dependency property.
        /// </summary>
        [Description("Gets map description. This is a dependency property.")]
        public string Description
        {
            get
            {
                return (string)GetValue(DescriptionProperty);
            }
        }

        /// <summary>
        /// DescriptionProperty
        /// Identifies the Description dependency property
        /// </summary>
        public static readonly DependencyProperty DescriptionProperty =
            DependencyProperty.Register("Description", typeof(string), typeof(Map), new PropertyMetadata(null, OnDescriptionChanged));

        internal static void OnDescriptionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Gets or sets index of Y axis related to map. This is a dependency property.
        /// </summary>
        [Description("Gets or sets index of Y axis related to map. This is a dependency property.")]
        [DefaultValue(0)]
        public int YAxisIndex
        {
            get
            {
                return (int)GetValue(YAxisIndexProperty);
            }
            set
            {
                SetValue(YAxisIndexProperty, value);
            }
        }

        /// <summary>
        /// YAxisIndexProperty
        /// Identifies the YAxisIndex dependency property
        /// </summary>
        public static readonly DependencyProperty YAxisIndexProperty =
            DependencyProperty.Register("YAxisIndex", typeof(int), typeof(Map), new PropertyMetadata(0, OnYAxisIndexChanged));

        /// <summary>
        /// The comparison uses the stored index. UpdateYAxisIndex may store 0 instead of the
        /// requested value when that value is out of range.
        /// </summary>
        internal static void OnYAxisIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var map = (Map)d;
            int _new = (int)e.NewValue;
            if (map.m_iYAxisIndex == _new)
            {
                return;
            }

            map.UpdateYAxisIndex(_new);

            map._NotifyChanged(ChangedRendering, null);
        }

        /// <summary>
        /// Gets or sets index of X axis related to map. This is a dependency property.
        /// </summary>
        [Description("Gets or sets index of X axis related to map. This is a dependency property.")]
        [DefaultValue(0)]
        public int XAxisIndex
        {
            get
            {
                return (int)GetValue(XAxisIndexProperty);
            }
            set
            {
                SetValue(XAxisIndexProperty, value);
            }
        }

        /// <summary>
        /// XAxisIndexProperty
        /// Identifies the XAxisIndex dependency property
        /// </summary>
        public static readonly DependencyProperty XAxisIndexProperty =
            DependencyProperty.Register("XAxisIndex", typeof(int), typeof(Map), new PropertyMetadata(0, OnXAxisIndexChanged));

        /// <summary>
        /// Same flow as the Y axis index, through UpdateXAxisIndex.
        /// </summary>
        internal static void OnXAxisIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var map = (Map)d;
            int _new = (int)e.NewValue;
            if (map.m_iXAxisIndex == _new)
            {
                return;
            }

            map.UpdateXAxisIndex(_new);

            map._NotifyChanged(ChangedRendering, null);
        }

        /// <summary>
        /// Gets or sets layer index before intensity series will be drawn. Use -1 to draw intensity series after all map layers. This is a dependency property.
        /// </summary>
        [Description("Gets or sets layer index before intensity series will be drawn. Use -1 to draw intensity series after all map layers. This is a dependency property.")]
        [DefaultValue(-1)]
        public int RenderIntensitySeriesBeforeLayerIndex
        {
            get
            {
                return (int)GetValue(RenderIntensitySeriesBeforeLayerIndexProperty);
            }
            set
            {
                SetValue(RenderIntensitySeriesBeforeLayerIndexProperty, value);
            }
        }

        /// <summary>
        /// RenderIntensitySeriesBeforeLayerIndexProperty
        /// Identifies the RenderIntensitySeriesBeforeLayerIndex dependency property
        /// </summary>
        public static readonly DependencyProperty RenderIntensitySeriesBeforeLayerIndexProperty =
            ChartNode.RegisterProperty<int, Map>("RenderIntensitySeriesBeforeLayerIndex", -1,
                new PropertyChangedCallback(OnRenderIntensitySeriesBeforeLayerIndexChanged),
                new ChartNode.CoerceCallback(CoerceRenderIntensitySeriesBeforeLayerIndex), null);

        /// <summary>
        /// Besides the rendering change, a new layer index marks map data dirty.
        /// </summary>
        internal static void OnRenderIntensitySeriesBeforeLayerIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var map = (Map)d;
            int _new = (int)e.NewValue;
            if (map.m_iRenderIntensitySeriesBeforeLayerIndex == _new)
            {
                return;
            }

            map.m_iRenderIntensitySeriesBeforeLayerIndex = _new;

            map.m_bMapDataChanged = true;

            map._NotifyChanged(ChangedRendering, null);
        }

        /// <summary>
        /// Clamps the value to the range -1 to layer count - 1: with 5 layers, 9 becomes 4 and -7
        /// becomes -1. With no layers loaded, only the lower bound applies.
        /// </summary>
        internal static object CoerceRenderIntensitySeriesBeforeLayerIndex(DependencyObject d, object value)
        {
            var map = (Map)d;
            int _new = (int)value;
            //Limit value
            if (_new < -1)
            {
                _new = -1;
            }
            else if (map.m_mapLayers != null && map.m_mapLayers.Length <= _new)
            {
                _new = map.m_mapLayers.Length - 1;
            }

            return _new;
        }

        /// <summary>
        /// Gets layer index of item on which user interactive device is. This is a dependency property.
        /// </summary>
        [Description("Gets layer index of item on which user interactive device is. This is a dependency property.")]
        [DefaultValue(-1)]
        public int UserInteractiveDeviceOverMapItemLayer
        {
            get
            {
                return (int)GetValue(UserInteractiveDeviceOverMapItemLayerProperty);
            }
        }

        /// <summary>
        /// UserInteractiveDeviceOverMapItemLayerProperty
        /// Identifies the UserInteractiveDeviceOverMapItemLayer dependency property
        /// </summary>
        public static readonly DependencyProperty UserInteractiveDeviceOverMapItemLayerProperty =
            DependencyProperty.Register("UserInteractiveDeviceOverMapItemLayer", typeof(int), typeof(Map), new PropertyMetadata(-1, OnUserInteractiveDeviceOverMapItemLayerChanged));

        internal static void OnUserInteractiveDeviceOverMapItemLayerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Occurs when the map changes.
        /// </summary>
        [field: NonSerialized]
        [Description("Occurs when the map changes.")]
        public event MapChangedEventHandler MapChanged;

        /// <summary>
        /// The delegate to use for handlers that receive the MapChanged event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the MapChanged event.")]
        public delegate void MapChangedEventHandler(object sender, MapChangedEventArgs e);

        /// <summary>
        /// Gets map layers. This is a dependency property.
        /// </summary>
        [Description("Get map layers. This is a dependency property.")]
        [NotifyParentProperty(true)]
        public MapLayer[] Layers
        {
            // Reading Layers loads the map on demand when no layers are held, so the first read
            // can do file I/O and raise LoadError.
            get
            {
                if (m_mapLayers == null)
                {
                    LoadMap(true);
                    this.SetCurrentValue(LayersProperty, m_mapLayers);
                }

                return (MapLayer[])GetValue(LayersProperty);
            }
        }

        /// <summary>
        /// LayersProperty
        /// Identifies the layers dependency property
        /// </summary>
        public static readonly DependencyProperty LayersProperty =
            DependencyProperty.Register("Layers", typeof(MapLayer[]), typeof(Map), new PropertyMetadata(null, OnLayersChanged));

        internal static void OnLayersChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Occurs when a map loading error occurs.
        /// </summary>
        [field: NonSerialized]
        [Description("Occurs when a map loading error occurs.")]
        public event LoadErrorEventHandler LoadError;

        /// <summary>
        /// The delegate to use for handlers that receive the LoadError event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the LoadError event.")]
        public delegate void LoadErrorEventHandler(object sender, LoadErrorEventArgs e);

        #endregion
    }
}

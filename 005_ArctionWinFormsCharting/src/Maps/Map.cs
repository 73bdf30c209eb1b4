/*
 * Loads a geographic map into an XY chart view and keeps the state needed to draw it. It reads
 * compressed map files into layers of cities, lines and regions, keeps drawing options for each
 * kind of item, and passes mouse, tile and background state on to rendering. Setting Type or
 * FileName resets the longitude and latitude extents. Once the owner view and both axes exist, it
 * then calls RefreshLayers, which opens the file or a supplied stream, inflates it through
 * setBinMapData and readMapLayers, and then applies any queued shape-file imports. ImportNewLayer
 * and ImportReplaceLayer check an import at once but only queue it; ConvertMapLayerData builds the
 * layer later, from RefreshLayers or SetOwner. Most setters end in NotifyChange, and Fit and
 * Center move the bound X and Y axes, while Clear, ClearResource, ClearMap and Dispose release
 * rendering data in stages.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization;
using Arction.WinForms.Charting;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.TypeConverters;
using Arction.WinForms.Charting.Views.ViewXY;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;

namespace Arction.WinForms.Charting.Maps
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
        /// Map type.
        /// </summary>
        [Description("Map type.")]
        public enum MapType
        {
            /// <summary>
            /// Map off.
            /// </summary>
            Off,
            /// <summary>
            /// Australia.
            /// </summary>
            AustraliaMid,
            /// <summary>
            /// Canada, United States of America states.
            /// </summary>
            CanadaUSAStatesMid,
            /// <summary>
            /// Europe with low detail.
            /// </summary>
            EuropeLow,
            /// <summary>
            /// Europe with medium detail.
            /// </summary>
            EuropeMid,
            /// <summary>
            /// Europe with high detail.
            /// </summary>
            EuropeHigh,
            /// <summary>
            /// Other map contains only defined layers.
            /// </summary>
            Other ,
            /// <summary>
            /// United States of America mid detail.
            /// </summary>
            USALakesRiversMid,
            /// <summary>
            /// United States of America high detail.
            /// </summary>
            USALakesRiversHigh ,
            /// <summary>
            /// United States of America with states mid detail.
            /// </summary>
            USAStatesLakesRiversMid ,
            /// <summary>
            /// United States of America with states high detail.
            /// </summary>
            USAStatesLakesRiversHigh,
            /// <summary>
            /// United States of America with states mid detail.
            /// </summary>
            USAStatesLakesRiversRoadsMid,
            /// <summary>
            /// World map with low detail.
            /// </summary>
            WorldLow,
            /// <summary>
            /// World map with mid detail.
            /// </summary>
            WorldMid,
            /// <summary>
            /// World map with high detail.
            /// </summary>
            WorldHigh,
            /// <summary>
            /// World lakes and rivers with low detail.
            /// </summary>
            WorldLakesRiversLow ,
            /// <summary>
            /// World lakes and rivers map with mid detail.
            /// </summary>
            WorldLakesRiversMid ,
            /// <summary>
            /// North America map with low detail.
            /// </summary>
            NorthAmericaLow,
            /// <summary>
            /// North America map with mid detail.
            /// </summary>
            NorthAmericaMid,
            /// <summary>
            /// North America map with high detail.
            /// </summary>
            NorthAmericaHigh, 
        }

        /// <summary>
        /// Rendering optimization.
        /// </summary>
        [Description("Rendering optimization.")]
        public enum RenderingOptimization
        {
            /// <summary>
            /// No optimization.
            /// </summary>
            None,
            /// <summary>
            /// Combine layers in same priority and reuse previously rendered layer image if items have no changes.
            /// </summary>
            CombinedLayers,
        }

        /// <summary>
        /// Draw style.
        /// </summary>
        [Description("Draw style.")]
        public enum DrawStyle
        {
            /// <summary>
            /// Draw style is off.
            /// </summary>
            Off,
            /// <summary>
            /// Uses map items own option for drawing.
            /// </summary>
            Options,
            /// <summary>
            /// Individual options for special region types such as sea, lake.
            /// </summary>
            Individual,
        }

        /// <summary>
        /// A queued shape-file import, recorded by ImportNewLayer or ImportReplaceLayer and
        /// replayed later by ConvertMapLayerData, which turns each entry into a real layer.
        /// </summary>
        private struct ConversionItem
        {
            /// <summary>
            /// AddLayer is handled by DoConversion, which inserts a layer and shifts later ones;
            /// ReplaceLayer is handled by DoReplace, which overwrites the slot at Layer.
            /// </summary>
            public enum ConversionType
            {
                AddLayer,
                ReplaceLayer
            }
            public string SHPFilename;
            /// <summary>
            /// When null, DoConversion and DoReplace convert with ConvertFromPath; otherwise this
            /// file is passed to ConvertFromFile.
            /// </summary>
            public string ConfigFilename;
            /// <summary>
            /// When true, ConvertMapLayerData deletes ConfigFilename after replaying the entry and
            /// ignores any error from the delete.
            /// </summary>
            public bool USGSConfigFile;
            public int Layer;
            public ConversionType Type;
        }

        /// <summary>
        /// Pending imports. SetOwner creates the list empty, and ConvertMapLayerData clears it
        /// after each replay; it is not serialized, so queued imports are not written out.
        /// </summary>
        [NonSerialized]
        private List<ConversionItem> m_arrayConversion;

        /// <summary>
        /// Header of the map file or converted layer read most recently; the Description property
        /// reads from it, and OnDeserialized recreates it.
        /// </summary>
        [NonSerialized]
        internal MapHeader           m_header;
        /// <summary>
        /// Owner view cast to ViewXY; most methods read it again from m_ownerView before use, so a
        /// change of owner is picked up.
        /// </summary>
        [NonSerialized]
        internal Views.ViewXY.ViewXY m_view;
        internal MapType             m_mapType;
        /// <summary>
        /// Headers of the map files that GetMapList finds in m_strPath. It is null when the type is
        /// Off, the folder is missing or empty, or the scan throws.
        /// </summary>
        [NonSerialized]
        internal List<MapHeader>     m_arrayNames;
        internal String              m_strPath;
        /// <summary>
        /// Map name without directory or extension; RefreshLayers joins it with m_strPath and two
        /// table strings to get the full path of the file to open.
        /// </summary>
        internal String              m_strFileName;

        internal RenderingOptimization m_drawOptimization = RenderingOptimization.CombinedLayers;
        internal CityOptions         m_cityOptions;
        internal RegionOptions       m_landOptions;
        internal RegionOptions       m_lakeOptions;
        internal LineOptions         m_riverOptions;
        internal LineOptions         m_roadOptions;
        internal RegionOptions       m_otherOptions;
        /// <summary>
        /// Set by Fit when it returns without touching the axes because the chart or view is not
        /// ready; cleared again when a fit goes ahead.
        /// </summary>
        internal bool                m_bChartHasFaultySize;
        internal int                 m_iYAxisIndex;
        internal int                 m_iXAxisIndex;
        /// <summary>
        /// Starts as the system temporary folder; the TileCacheFolder property stores a new value
        /// here.
        /// </summary>
        internal string              m_strTileDiskCacheFolder = System.IO.Path.GetTempPath();

        /// <summary>
        /// Loaded layers, indexed by draw priority. It is null before loading, after ClearMap, and
        /// after setBinMapData rejects a file version.
        /// </summary>
        [NonSerialized]
        internal MapLayer[]          m_pListLayers;
        [NonSerialized]
        internal bool                m_bUpdateRequired;
        /// <summary>
        /// Set once Fit has applied a range to both axes.
        /// </summary>
        [NonSerialized]
        internal bool                m_bMapFitted;
        [NonSerialized]
        internal List<PointFloat>[]  m_arrayArrayMapItemsModifiedXMin;
        /// <summary>
        /// Cities whose m_bUpdateRefNeeded flag InvalidateCities raises; ClearMap empties each
        /// city's values and drops the array.
        /// </summary>
        [NonSerialized]
        internal City[]              m_arrayCitiesPosition;
        [NonSerialized]
        internal List<TileLayer>     m_listTileLayerCache;
        /// <summary>
        /// Set by Clear. While it is set, later Clear calls skip ClearResource even when they ask
        /// for an image update.
        /// </summary>
        [NonSerialized]
        internal bool                m_bClear;
        /// <summary>
        /// The last updateImage value passed to Clear; ClearResource reads it to decide whether
        /// background textures are released.
        /// </summary>
        [NonSerialized]
        internal bool                m_bUpdateImage;
        /// <summary>
        /// Item under the pointer; AllowUserInteraction set to false drops it, and Dispose disposes
        /// it together with its layer.
        /// </summary>
        [NonSerialized]
        internal MapItem             m_objMouseOver;
        [NonSerialized]
        internal MapLayer            m_layerMouseOver;
        [NonSerialized]
        internal bool                m_bLayersPrepared;
        [NonSerialized]
        internal bool                m_bLabelsPrepared;
        /// <summary>
        /// Label batches for drawing text; ClearMap drops the object and font references of each
        /// entry before clearing it, and Dispose disposes the entries.
        /// </summary>
        [NonSerialized]
        internal List<BatchTextDrawItem> m_arrayBatchTextRender;
        [NonSerialized]
        internal List<BatchTextDrawItem> m_arrayBatchTextRender2;
        /// <summary>
        /// Full path of the file that was last loaded with its items; RefreshLayers returns early
        /// when asked for the same path while layers exist.
        /// </summary>
        [NonSerialized]
        internal string              m_strLoadedMapFile;
        /// <summary>
        /// Full path of the last file whose load threw. RefreshLayers skips that exact path until
        /// some later successful load resets this field to null.
        /// </summary>
        [NonSerialized]
        internal string              m_strFailedMapFile;
        [NonSerialized]
        internal AxisY               m_axisY;
        [NonSerialized]
        internal AxisX               m_axisX;
        /// <summary>
        /// When set, RefreshLayers reads the map from this stream instead of opening a file,
        /// rewinding it to position 0 each time and never disposing it.
        /// </summary>
        private Stream               m_mapFileStreamForUwp;
        /// <summary>
        /// The stream the last successful load came from; it is cleared when a load fails.
        /// </summary>
        private Stream               m_cachedRefMapStreamForUwp;
        /// <summary>
        /// Running id given to each item as readMapLayer creates it; callers reset it to 0 before
        /// each layer, so ids restart in every layer.
        /// </summary>
        private int                  m_iMapItemId;
        /// <summary>
        /// Snapshot of background references that RefreshBackgrounds compares against
        /// m_listBackground to detect changes; null forces a new snapshot.
        /// </summary>
        [NonSerialized]
        private MapBackground[]      m_departedBackgrounds;
        /// <summary>
        /// A value of -1 means no model is held. ClearResource and Dispose release any handle of 0
        /// or more, and Dispose sets the field back to -1.
        /// </summary>
        [NonSerialized]
        internal int                 m_chartRenderOptimizationModelHandle = -1;

        /// <summary>
        /// Visible window in longitude and latitude, used by isAreaVisible and isPointVisible. It
        /// starts at the whole globe, and each map change or deserialization resets it to the whole
        /// globe.
        /// </summary>
        [NonSerialized]
        internal double m_xMin = -180;
        [NonSerialized]
        internal double m_xMax = +180;
        [NonSerialized]
        internal double m_yMin = -90;
        [NonSerialized]
        internal double m_yMax = +90;
        /// <summary>
        /// Extent of the loaded map data. readMapLayers overwrites it from the file, while
        /// DoConversion and DoReplace only widen it, so an imported layer spanning 10 to 200 moves
        /// the maximum from 180 to 200.
        /// </summary>
        [NonSerialized]
        internal double m_xMinTotal = -180;
        [NonSerialized]
        internal double m_xMaxTotal = +180;
        [NonSerialized]
        internal double m_yMinTotal = -90;
        [NonSerialized]
        internal double m_yMaxTotal = +90;

        /// <summary>
        /// Unlike most state here, backgrounds and tile layers are serialized; SetOwner re-owns
        /// them after they are loaded.
        /// </summary>
        internal List<MapBackground> m_listBackground = new List<MapBackground>();
        internal List<TileLayer>     m_listTileLayers = new List<TileLayer>();

        /// <summary>
        /// Handlers live in non-serialized fields behind the custom add and remove accessors, so
        /// subscribers are not written out with the map.
        /// </summary>
        [NonSerialized]
        private OverOnMapItemEventHandler m_fncOverOnMapItem;
        [NonSerialized]
        private OverOffMapItemEventHandler m_fncOverOffMapItem;
        [NonSerialized]
        private ButtonDownOnMapItemEventHandler m_fncButtonDownOnMapItem;
        [NonSerialized]
        private MapChangedEventHandler m_fncMapChanged;
        [NonSerialized]
        private LoadErrorEventHandler m_fncLoadError;

        /// <summary>
        /// Builds the header, default options and map list with no owner; the view and axes stay
        /// unset until SetOwner binds them.
        /// </summary>
        public Map()
        {
            Initialize();
        }

        /// <summary>
        /// Stores the given axes before Initialize runs. The mouse-scaling rule is the same one
        /// updateMapType uses: both axes scale by mouse only when the view aspect ratio is Off.
        /// </summary>
        public Map(IChartNode owner, AxisX axisX, AxisY axisY)
            : base (owner)
        {
            m_axisY = axisY;
            m_axisX = axisX;
 
            m_view = m_ownerView as Views.ViewXY.ViewXY;

            if ((m_view != null)
                && (m_view.m_zoomPanOptions != null)
                && (m_mapType != MapType.Off)
                && (m_axisY != null)
                && (m_axisX != null))
            {
                m_axisX.m_bAllowMouseScaling = (m_view.m_zoomPanOptions.m_aspectRatio.m_aspectRatio == ViewAspectRatio.Off);
                m_axisY.m_bAllowMouseScaling = (m_view.m_zoomPanOptions.m_aspectRatio.m_aspectRatio == ViewAspectRatio.Off);
            }
    
            Initialize();
        }

        /// <summary>
        /// Creates the header, an empty background list, default options for every item kind and
        /// the default map folder, then scans that folder. GetMapList returns null while the type
        /// is Off, so a newly built map starts with a null name list.
        /// </summary>
        private void Initialize()
        {
            m_header = new MapHeader();
            m_listBackground = new List<MapBackground>();
            InitializeCityOptions();
            InitializeLandOptions();
            InitializeLakeOptions();
            InitializeRiverOptions();
            InitializeRoadOptions();
            InitializeOtherOptions();
            string strAppdataPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
            // The folder is the common application-data folder plus a fixed subfolder, and it
            // keeps its trailing backslash here; the Path setter strips trailing backslashes.
            m_strPath = strAppdataPath + @"\Arction\Maps\";            
            m_arrayNames = GetMapList();
            m_listTileLayerCache = new List<TileLayer>();
        }

        /// <summary>
        /// The old instance is disposed first because updateCityOption also calls this to restore
        /// defaults when it is handed null.
        /// </summary>
        private void InitializeCityOptions()
        {
            if (m_cityOptions != null)
                m_cityOptions.Dispose();
            m_cityOptions = new CityOptions(this);
        }

        /// <summary>
        /// Land gets a linear gradient from white to gray, a black antialiased border 1.8 wide and
        /// a sans-serif label font. The old font resource is disposed before a new one is created
        /// from the family name.
        /// </summary>
        private void InitializeLandOptions()
        {
            if (m_landOptions != null)
                m_landOptions.Dispose();
            m_landOptions = new RegionOptions(this);
            m_landOptions.m_fill.m_enumGradientFillType = GradientFill.Linear;
            // SetSimpleScaleValueFromColor writes both the render colour and its UI copy through
            // ref parameters, so the two stay in step.
            ChartTools.SetSimpleScaleValueFromColor(ref m_landOptions.m_fill.m_color, ColorLandFill1, ref m_landOptions.m_fill.m_colorUI);
            ChartTools.SetSimpleScaleValueFromColor(ref m_landOptions.m_fill.m_colorGradient, ColorLandFill2, ref m_landOptions.m_fill.m_colorGradientUI);
            if (m_landOptions.m_itemNameTextStyle.m_fontRef != null)
                    m_landOptions.m_itemNameTextStyle.m_fontRef.Dispose();
            m_landOptions.m_itemNameTextStyle.m_fontFamilyName = @"Microsoft Sans Serif";
            m_landOptions.m_itemNameTextStyle.m_fontRef = ExtensionsClass.CreateResource(m_landOptions.m_itemNameTextStyle.m_fontFamilyName, m_landOptions.m_itemNameTextStyle);
            ChartTools.SetSimpleScaleValueFromColor(ref m_landOptions.m_lineStyle.m_color, ColorBorder, ref m_landOptions.m_lineStyle.m_colorUI);
            m_landOptions.m_lineStyle.m_enumAntiAliasing = LineAntialias.Normal;
            m_landOptions.m_lineStyle.m_dWidth = 1.8;
        }

        /// <summary>
        /// Lakes get a radial blue gradient, Courier New labels and no border. The line colour is
        /// still set to the darker blue, so turning m_bShowLine on draws a matching outline.
        /// </summary>
        private void InitializeLakeOptions()
        {
            if (m_lakeOptions != null)
                m_lakeOptions.Dispose();
            m_lakeOptions = new RegionOptions(this);
            m_lakeOptions.m_fill.m_enumGradientFillType = GradientFill.Radial;
            ChartTools.SetSimpleScaleValueFromColor(ref m_lakeOptions.m_fill.m_color, ColorLakeFill1, ref m_lakeOptions.m_fill.m_colorUI);
            ChartTools.SetSimpleScaleValueFromColor(ref m_lakeOptions.m_fill.m_colorGradient, ColorLakeFill2, ref m_lakeOptions.m_fill.m_colorGradientUI);
            if (m_lakeOptions.m_itemNameTextStyle.m_fontRef != null)
                    m_lakeOptions.m_itemNameTextStyle.m_fontRef.Dispose();
            m_lakeOptions.m_itemNameTextStyle.m_fontFamilyName = @"Courier New";
            m_lakeOptions.m_itemNameTextStyle.m_fontRef = ExtensionsClass.CreateResource(m_lakeOptions.m_itemNameTextStyle.m_fontFamilyName, m_lakeOptions.m_itemNameTextStyle);
            m_lakeOptions.m_bShowLine = false;
            ChartTools.SetSimpleScaleValueFromColor(ref m_lakeOptions.m_lineStyle.m_color, ColorLakeFill2, ref m_lakeOptions.m_lineStyle.m_colorUI);
        }

        /// <summary>
        /// Rivers use the opaque darker lake blue with antialiasing and Courier New labels; the
        /// label font is recreated after the old one is disposed.
        /// </summary>
        private void InitializeRiverOptions()
        {
            if (m_riverOptions != null)
                m_riverOptions.Dispose();
            m_riverOptions = new LineOptions(this);
            ChartTools.SetSimpleScaleValueFromColor(ref m_riverOptions.m_lineStyle.m_color, ColorRiver, ref m_riverOptions.m_lineStyle.m_colorUI);
            m_riverOptions.m_lineStyle.m_enumAntiAliasing = LineAntialias.Normal;
            if (m_riverOptions.m_itemNameTextStyle.m_fontRef != null)
                m_riverOptions.m_itemNameTextStyle.m_fontRef.Dispose();
            m_riverOptions.m_itemNameTextStyle.m_fontFamilyName = @"Courier New";
            m_riverOptions.m_itemNameTextStyle.m_fontRef = ExtensionsClass.CreateResource(m_riverOptions.m_itemNameTextStyle.m_fontFamilyName, m_riverOptions.m_itemNameTextStyle);
        }
        /// <summary>
        /// Roads are drawn as black antialiased lines with Courier New labels.
        /// </summary>
        private void InitializeRoadOptions()
        {
            if (m_roadOptions != null)
                m_roadOptions.Dispose();
            m_roadOptions = new LineOptions(this);
            ChartTools.SetSimpleScaleValueFromColor(ref m_roadOptions.m_lineStyle.m_color, ColorRoad, ref m_roadOptions.m_lineStyle.m_colorUI);
            m_roadOptions.m_lineStyle.m_enumAntiAliasing = LineAntialias.Normal;
            if (m_roadOptions.m_itemNameTextStyle.m_fontRef != null)
                m_roadOptions.m_itemNameTextStyle.m_fontRef.Dispose();
            m_roadOptions.m_itemNameTextStyle.m_fontFamilyName = @"Courier New";
            m_roadOptions.m_itemNameTextStyle.m_fontRef = ExtensionsClass.CreateResource(m_roadOptions.m_itemNameTextStyle.m_fontFamilyName, m_roadOptions.m_itemNameTextStyle);
            // Road label shadows use translucent white (alpha 60 of 255) and a more opaque white
            // contrast colour (alpha 200).
            ChartTools.SetSimpleScaleValueFromColor(ref m_roadOptions.m_itemNameTextStyle.m_shadow.m_color, ColorRD.FromArgb(60, 255, 255, 255), ref m_roadOptions.m_itemNameTextStyle.m_shadow.m_colorUI);
            ChartTools.SetSimpleScaleValueFromColor(ref m_roadOptions.m_itemNameTextStyle.m_shadow.m_contrastColor, ColorRD.FromArgb(200, 255, 255, 255), ref m_roadOptions.m_itemNameTextStyle.m_shadow.m_contrastColorUI);
        }
        /// <summary>
        /// Regions that are neither land nor lake get a radial gradient from white to light gray,
        /// with an outline in the same light gray.
        /// </summary>
        private void InitializeOtherOptions()
        {
            if (m_otherOptions != null)
                m_otherOptions.Dispose();
            m_otherOptions = new RegionOptions(this);
            if (m_otherOptions.m_itemNameTextStyle.m_fontRef != null)
                m_otherOptions.m_itemNameTextStyle.m_fontRef.Dispose();
            m_otherOptions.m_itemNameTextStyle.m_fontFamilyName = @"Courier New";
            m_otherOptions.m_itemNameTextStyle.m_fontRef = ExtensionsClass.CreateResource(m_otherOptions.m_itemNameTextStyle.m_fontFamilyName, m_otherOptions.m_itemNameTextStyle);
            m_otherOptions.m_fill.m_enumGradientFillType = GradientFill.Radial;
            ChartTools.SetSimpleScaleValueFromColor(ref m_otherOptions.m_fill.m_color, ColorOthersRegion1, ref m_otherOptions.m_fill.m_colorUI);
            ChartTools.SetSimpleScaleValueFromColor(ref m_otherOptions.m_fill.m_colorGradient, ColorOthersRegion2, ref m_otherOptions.m_fill.m_colorGradientUI);
            ChartTools.SetSimpleScaleValueFromColor(ref m_otherOptions.m_lineStyle.m_color, ColorOthersRegion2, ref m_otherOptions.m_lineStyle.m_colorUI);
        }

        /// <summary>
        /// Called by the Type setter. It resets the extents to the whole globe, names the file
        /// after the enum value, reloads the layers when the view and both axes exist, and raises
        /// MapChanged with the old and new names.
        /// </summary>
        private void updateMapType(MapType type)
        {
            // Captured before m_strFileName is overwritten so that MapChanged can report the
            // previous name.
            string oldMapName = m_strFileName;

            m_mapType = type;
            // Both the data extent and the visible window go back to −180…180 and −90…90 before
            // any new data widens or replaces them.
            m_yMaxTotal = +90;
            m_yMinTotal = -90;
            m_xMinTotal = -180;
            m_xMaxTotal = +180;

            m_yMin = -90;
            m_yMax = +90;
            m_xMin = -180;
            m_xMax = +180;
            // The enum name becomes the file name, so WorldMid loads the file for "WorldMid" and
            // Off yields "Off".
            m_strFileName = m_mapType.ToString();
            m_view = m_ownerView as Views.ViewXY.ViewXY;
            // Loading needs a ViewXY with zoom-pan options and both axes; with the type Off
            // nothing is loaded here.
            if ((m_view != null) 
                && (m_view.m_zoomPanOptions != null)
                && (m_mapType != MapType.Off)
                && (m_axisY != null)
                && (m_axisX != null))
            {
                m_axisX.m_bAllowMouseScaling = (m_view.m_zoomPanOptions.m_aspectRatio.m_aspectRatio == ViewAspectRatio.Off);
                m_axisY.m_bAllowMouseScaling = (m_view.m_zoomPanOptions.m_aspectRatio.m_aspectRatio == ViewAspectRatio.Off);
                // Passing true makes RefreshLayers clear the current items and read them again
                // from the new file.
                RefreshLayers(true);
            }

            // Marks the map for redraw whether or not the load happened; NotifyChange then tells
            // the owner chain.
            m_bUpdateRequired = true;
            NotifyChange(this, this, 1024u, "");

            if (m_fncMapChanged != null)
            {
                // MapChanged is raised through the chart's InvokeEvent only while the chart is
                // alive, so a disposed chart gets no callback.
                if(ExtensionsClass.IsChartAlive(m_chart, false))
                {
                    MapChangedEventArgs args = new MapChangedEventArgs();
                    args.NewMapName = m_strFileName;
                    args.OldMapName = oldMapName;
                    m_chart.InvokeEvent(m_fncMapChanged, new object[] { this, args });
                }
            }
        }

        /// <summary>
        /// Matches m_strFileName against enum names by exact, case-sensitive string comparison; any
        /// name that no branch matches sets the type to Other.
        /// </summary>
        private void updateMapTypeFromName()
        {
            if (MapType.AustraliaMid.ToString() == m_strFileName)
                m_mapType = MapType.AustraliaMid;
            else if (MapType.CanadaUSAStatesMid.ToString() == m_strFileName)
                m_mapType = MapType.CanadaUSAStatesMid;
            else if (MapType.EuropeLow.ToString() == m_strFileName)
                m_mapType = MapType.EuropeLow;
            else if (MapType.EuropeMid.ToString() == m_strFileName)
                m_mapType = MapType.EuropeMid;
            else if (MapType.EuropeHigh.ToString() == m_strFileName)
                m_mapType = MapType.EuropeHigh;
            else if (MapType.NorthAmericaLow.ToString() == m_strFileName)
                m_mapType = MapType.NorthAmericaLow;
            else if (MapType.NorthAmericaMid.ToString() == m_strFileName)
                m_mapType = MapType.NorthAmericaMid;
            else if (MapType.NorthAmericaHigh.ToString() == m_strFileName)
                m_mapType = MapType.NorthAmericaHigh;
            else if (MapType.USALakesRiversMid.ToString() == m_strFileName)
                m_mapType = MapType.USALakesRiversMid;
            else if (MapType.USALakesRiversHigh.ToString() == m_strFileName)
                m_mapType = MapType.USALakesRiversHigh;
            else if (MapType.USAStatesLakesRiversMid.ToString() == m_strFileName)
                m_mapType = MapType.USAStatesLakesRiversMid;
            else if (MapType.USAStatesLakesRiversHigh.ToString() == m_strFileName)
                m_mapType = MapType.USAStatesLakesRiversHigh;
            else if (MapType.USAStatesLakesRiversRoadsMid.ToString() == m_strFileName)
                m_mapType = MapType.USAStatesLakesRiversRoadsMid;
            else if (MapType.WorldMid.ToString() == m_strFileName)
                m_mapType = MapType.WorldMid;
            else if (MapType.WorldHigh.ToString() == m_strFileName)
                m_mapType = MapType.WorldHigh;
            else if (MapType.WorldLakesRiversLow.ToString() == m_strFileName)
                m_mapType = MapType.WorldLakesRiversLow;
            else if (MapType.WorldLakesRiversMid.ToString() == m_strFileName)
                m_mapType = MapType.WorldLakesRiversMid;
            else
                m_mapType = MapType.Other;
        }

        /// <summary>
        /// Called by the FileName setter. A value such as "maps\WorldMid.lcd" becomes "WorldMid",
        /// and the type is then derived from that name.
        /// </summary>
        private void updateMapFileName(string strFileName)
        {
            m_strFileName = System.IO.Path.GetFileNameWithoutExtension(strFileName);
            m_bUpdateRequired = true;

            // The type must be derived before the check below, because that check tests m_mapType
            // against Off.
            updateMapTypeFromName();
            m_yMaxTotal = +90;
            m_yMinTotal = -90;
            m_xMinTotal = -180;
            m_xMaxTotal = +180;

            m_yMin = -90;
            m_yMax = +90;
            m_xMin = -180;
            m_xMax = +180;


            // Same gating as updateMapType: with the view or axes missing, only the name, type and
            // extents change, and no file is read.
            m_view = m_ownerView as Views.ViewXY.ViewXY;
            if ((m_view != null)
                && (m_view.m_zoomPanOptions != null)
                && (m_mapType != MapType.Off)
                && (m_axisY != null)
                && (m_axisX != null))
            {
                m_axisX.m_bAllowMouseScaling = (m_view.m_zoomPanOptions.m_aspectRatio.m_aspectRatio == ViewAspectRatio.Off);
                m_axisY.m_bAllowMouseScaling = (m_view.m_zoomPanOptions.m_aspectRatio.m_aspectRatio == ViewAspectRatio.Off);
                RefreshLayers(true);
            }
        }

        /// <summary>
        /// Installs caller-supplied city options. The same instance is left alone, a different
        /// previous instance is disposed, and null restores the defaults through
        /// InitializeCityOptions.
        /// </summary>
        private void updateCityOption(CityOptions options)
        {
            // Returning here matters: if it were skipped, the Dispose below would not run, but
            // SetOwner would re-own an object the map already owns.
            if (options == m_cityOptions)
                return;

            if (m_cityOptions != null && m_cityOptions != options)
            {
                m_cityOptions.Dispose();
            }
     
            m_cityOptions = options;
            
            if (m_cityOptions != null)
            {
                // The new options are re-owned so that their change notifications reach this map's
                // NotifyChange.
                m_cityOptions.SetOwner(this);
            }
            else
            {
                InitializeCityOptions();
            }
        }

        /// <summary>
        /// Follows updateCityOption for land options: a different previous object is disposed, a
        /// new object is re-owned, and null restores the defaults through InitializeLandOptions.
        /// </summary>
        private void updateLandOption(RegionOptions options)
        {
            if (options == m_lakeOptions)
                return;

            if (m_landOptions != null && m_landOptions != options)
            {
                m_landOptions.Dispose();
            }

            m_landOptions = options;
            
            if (m_landOptions != null)
            {
                m_landOptions.SetOwner(this);
            }
            else
            {
                InitializeLandOptions();
            }
        }

        /// <summary>
        /// Same replace-dispose-or-default pattern for lake options, with InitializeLakeOptions as
        /// the fallback for null.
        /// </summary>
        private void updateLakeOption(RegionOptions options)
        {
            if (options == m_lakeOptions)
                return;

            if (m_lakeOptions != null && m_lakeOptions != options)
            {
                m_lakeOptions.Dispose();
            }
     
            m_lakeOptions = options;
            
            if (m_lakeOptions != null)
            {
                m_lakeOptions.SetOwner(this);
            }
            else
            {
                InitializeLakeOptions();
            }
        }

        /// <summary>
        /// Same pattern for river line options; null falls back to InitializeRiverOptions.
        /// </summary>
        private void updateRiverOption(LineOptions options)
        {
            if (options == m_riverOptions)
                return;

            if (m_riverOptions != null && m_riverOptions != options)
            {
                m_riverOptions.Dispose();
            }
     
            m_riverOptions = options;
            
            if (m_riverOptions != null)
            {
                m_riverOptions.SetOwner(this);
            }
            else
            {
                InitializeRiverOptions();
            }
        }

        /// <summary>
        /// Same pattern for road line options; null falls back to InitializeRoadOptions.
        /// </summary>
        private void updateRoadOption(LineOptions options)
        {
            if (options == m_roadOptions)
                return;

            if (m_roadOptions != null && m_roadOptions != options)
            {
                m_roadOptions.Dispose();
            }
     
            m_roadOptions = options;
            
            if (m_roadOptions != null)
            {
                m_roadOptions.SetOwner(this);
            }
            else
            {
                InitializeRoadOptions();
            }
        }

        /// <summary>
        /// Same pattern for the options of other regions; null falls back to
        /// InitializeOtherOptions.
        /// </summary>
        private void updateOtherOption(RegionOptions options)
        {
            if (options == m_otherOptions)
                return;

            if (m_otherOptions != null && m_otherOptions != options)
            {
                m_otherOptions.Dispose();
            }
     
            m_otherOptions = options;
            
            if (m_otherOptions != null)
            {
                m_otherOptions.SetOwner(this);
            }
            else
            {
                InitializeOtherOptions();
            }
        }

        /// <summary>
        /// Binds the map to a Y axis by index. With three Y axes, index 5 or −1 falls back to 0. If
        /// the view has no Y axes, the index is not stored, but the map is still flagged for
        /// update.
        /// </summary>
        private void updateAxisYIndex(int index)
        {
            m_view = m_ownerView as Views.ViewXY.ViewXY;
            if (m_view != null && m_view.m_listYAxes != null && m_view.m_listYAxes.Count > 0)
            {
                if (index >= 0 && index < m_view.m_listYAxes.Count)
                    m_iYAxisIndex = index;
                else
                    m_iYAxisIndex = 0;
                m_axisY = m_view.m_listYAxes[m_iYAxisIndex];
            }
            m_bUpdateRequired = true;
        }

        /// <summary>
        /// X counterpart of updateAxisYIndex, with the same fallback to axis 0 for an index out of
        /// range.
        /// </summary>
        private void updateAxisXIndex(int index)
        {
            m_view = m_ownerView as Views.ViewXY.ViewXY;
            if (m_view != null && m_view.m_listXAxes != null && m_view.m_listXAxes.Count > 0)
            {
                if (index >= 0 && index < m_view.m_listXAxes.Count)
                    m_iXAxisIndex = index;
                else
                    m_iXAxisIndex = 0;
                m_axisX = m_view.m_listXAxes[m_iXAxisIndex];
            }
            m_bUpdateRequired = true;
        }

        /// <summary>
        /// Raises OverOnMapItem with the item and its layer index, through the chart's InvokeEvent,
        /// only when a handler exists and the chart is alive.
        /// </summary>
        internal void oMapItemMouseOver(MapItem mapItem, int layer)
        {
            m_view = m_ownerView as Views.ViewXY.ViewXY;
            if (m_fncOverOnMapItem != null)
            {
                if (ExtensionsClass.IsChartAlive(m_chart, false))
                {
                    MapItemActionEventArgs args = new MapItemActionEventArgs();
                    args.Layer = layer;
                    args.MapItem = mapItem;
                    m_chart.InvokeEvent(m_fncOverOnMapItem, new object[] { this, args });
                }
            }
        }

        /// <summary>
        /// Raises OverOffMapItem in the same way when the pointer leaves an item.
        /// </summary>
        internal void oMapItemMouseOut(MapItem mapItem, int layer)
        {
            m_view = m_ownerView as Views.ViewXY.ViewXY;
            if (m_fncOverOffMapItem != null)
            {
                if (ExtensionsClass.IsChartAlive(m_chart, false))
                {
                    MapItemActionEventArgs args = new MapItemActionEventArgs();
                    args.Layer = layer;
                    args.MapItem = mapItem;
                    m_chart.InvokeEvent(m_fncOverOffMapItem, new object[] { this, args });
                }
            }
        }

        /// <summary>
        /// Raises ButtonDownOnMapItem in the same way when a button is pressed over an item.
        /// </summary>
        internal void oMapItemMouseDown(MapItem mapItem, int layer)
        {
            m_view = m_ownerView as Views.ViewXY.ViewXY;
            if (m_fncButtonDownOnMapItem != null)
            {
                if (ExtensionsClass.IsChartAlive(m_chart, false))
                {
                    MapItemActionEventArgs args = new MapItemActionEventArgs();
                    args.Layer = layer;
                    args.MapItem = mapItem;
                    m_chart.InvokeEvent(m_fncButtonDownOnMapItem, new object[] { this, args });
                }
            }
        }

        /// <summary>
        /// Fit the view to the map item.
        /// </summary>
        /// <param name="mapItem">Map item</param>
        public void Fit(MapItem mapItem)
        {
            // Fits to the item's bounding box; a null item leaves the view unchanged.
            if (mapItem == null)
                return;
            Fit(mapItem.xmin, mapItem.ymin, mapItem.xmax, mapItem.ymax);
        }

        /// <summary>
        /// Fit the view to the data.
        /// </summary>
        public void Fit()
        {
            // Delegates to the view's ZoomToFit, so the result follows the view's own fitting
            // rules rather than the map extents.
            m_view = m_ownerView as Views.ViewXY.ViewXY;
            if (m_view != null)
                m_view.ZoomToFit();
        }

        /// <summary>
        /// Fit the view to the given range.
        /// </summary>
        /// <param name="xMin">Minimum longitude</param>
        /// <param name="yMin">Minimum latitude</param>
        /// <param name="xMax">Maximum longitude</param>
        /// <param name="yMax">Maximum latitude</param>
        public void Fit(double xMin, double yMin, double xMax, double yMax)
        {
            m_view = m_ownerView as Views.ViewXY.ViewXY;
            // Without a view, chart or zoom options, or with a chart narrower than 2 pixels,
            // nothing is fitted; the flag records that the fit is still pending.
            if (m_view == null || m_chart == null || m_view.m_zoomPanOptions == null || m_chart.Width < 2)
            {
                m_bChartHasFaultySize = true;
                return;
            }
            // The first call made while the chart width is exactly 1000 is also treated as not
            // ready, and firstime makes this happen only once. Later calls at that width fit
            // normally.
            if (m_chart.Width == 1000 && firstime)
            {
                firstime = false;
                m_bChartHasFaultySize = true;
                return;
            }
            m_bChartHasFaultySize = false;

            // With aspect ratio Off, the range is applied as given; otherwise the box is grown
            // around its centre to match the plot's shape.
            ViewAspectRatio aspectRatio = m_view.m_zoomPanOptions.m_aspectRatio.m_aspectRatio;
            if (aspectRatio != ViewAspectRatio.Off)
            {
                double width = xMax - xMin;
                double height = yMax - yMin;
                double xCenter = (xMax + xMin) / 2.0;
                double yCenter = (yMax + yMin) / 2.0;
                // The plot area excludes the view margins. A 900×500 chart with 50-pixel margins
                // on every side gives 800×400 and a ratio of 2.
                double graphWidth = m_chart.Width - m_view.m_iMarginLeft - m_view.m_iMarginRight;
                double graphHeight = m_chart.Height - m_view.m_iMarginTop - m_view.m_iMarginBottom;
                double ratio = graphWidth / graphHeight;
                // Manual mode scales the pixel ratio by the configured width-to-height factor, and
                // AutoLatitude corrects it for the shrinking of longitude at the centre latitude.
                if (aspectRatio == ViewAspectRatio.Manual)
                    ratio *= m_view.m_zoomPanOptions.m_aspectRatio.m_dManualAspectRatioWH;
                else if (aspectRatio == ViewAspectRatio.AutoLatitude)
                    ratio = AdjustRatioByLatitude(ratio, yCenter);

                // For a tall plot the box grows until it matches: ratio 0.5 and width 10 give
                // height 20.
                if (ratio < 1.0)
                {
                    height = Math.Max(height, width / ratio);
                    width = height * ratio;
                }
                else
                {
                    // For a wide plot the box widens instead: ratio 2, width 10 and height 20 give
                    // width 40 and height 20.
                    width = Math.Max(width, height * ratio);
                    height = width / ratio;
                }
                // The adjusted box keeps the original centre, so the requested area stays in the
                // middle with margins added on the short side.
                xMax = xCenter + width / 2.0;
                xMin = xCenter - width / 2.0;
                yMax = yCenter + height / 2.0;
                yMin = yCenter - height / 2.0;
            }

            // Both SetRange calls are made inside BeginUpdate and EndUpdate, so the two axis
            // changes are applied as one update.
            m_chart.BeginUpdate();
            m_axisX.SetRange(xMin, xMax);
            m_axisY.SetRange(yMin, yMax);
            m_bMapFitted = true;
            m_chart.EndUpdate(true);
        }

        /// <summary>
        /// Divides by the cosine of the latitude, so a degree of longitude, which is shorter near
        /// the poles, is drawn wider. At latitude 60 the cosine is 0.5, and a ratio of 2 becomes 4.
        /// Beyond ±89 the angle is held at a constant equal to 89 degrees in radians, so the
        /// divisor stays away from zero.
        /// </summary>
        internal static double AdjustRatioByLatitude(double ratio, double latitude)
        {
            if (89.0 < latitude)
                ratio /= Math.Cos(1.5533430342749532);
            else if (latitude < -89.0)
                ratio /= Math.Cos(-1.5533430342749532);
            else
                ratio /= Math.Cos(latitude / 180.0 * Math.PI);
            return ratio;
        }

        /// <summary>
        /// Center the view to the given location.
        /// </summary>
        /// <param name="longitude">Longitude</param>
        /// <param name="latitude">Latitude</param>
        public void Center(float longitude, float latitude)
        {
            // Shifts both axes by the distance from their current centre to the target and keeps
            // their spans. For an X range of 0 to 20 (centre 10), longitude 25 gives a shift of 15
            // and a new range of 15 to 35.
            double xCenter = (m_axisX.m_dMaximum + m_axisX.m_dMinimum) / 2.0;
            double yCenter = (m_axisY.m_dMaximum + m_axisY.m_dMinimum) / 2.0;
            double xShift = longitude - xCenter;
            double yShift = latitude - yCenter;
            // The axis limits are written directly rather than through SetRange, and NotifyChange
            // below signals the change.
            m_axisX.m_dMaximum += xShift;
            m_axisX.m_dMinimum += xShift;
            m_axisY.m_dMaximum += yShift;
            m_axisY.m_dMinimum += yShift;
            NotifyChange(this, this, 1024u, "");
        }

        /// <summary>
        /// Center the view to the map item.
        /// </summary>
        /// <param name="mapItem">Map item</param>
        public void Center(MapItem mapItem)
        {
            // Centres on the middle of the item's bounding box; otherwise it works like the
            // overload that takes coordinates.
            double xCenter = (m_axisX.m_dMaximum + m_axisX.m_dMinimum) / 2.0;
            double yCenter = (m_axisY.m_dMaximum + m_axisY.m_dMinimum) / 2.0;
            double xShift = (mapItem.xmax + mapItem.xmin) / 2.0 - xCenter;
            double yShift = (mapItem.ymax + mapItem.ymin) / 2.0 - yCenter;
            m_axisX.m_dMaximum += xShift;
            m_axisX.m_dMinimum += xShift;
            m_axisY.m_dMaximum += yShift;
            m_axisY.m_dMinimum += yShift;
            NotifyChange(this, this, 1024u, "");
        }

        /// <summary>
        /// Get visible map items of each layer.
        /// </summary>
        /// <returns>Visible map items by layer</returns>
        public MapItem[][] GetVisibleMapItems()
        {
            // Returns one slot per layer. A slot stays null for a missing layer, a layer without
            // items, or a layer with no visible item. The whole result is null when no layers are
            // loaded.
            if (m_pListLayers == null)
                return null;

            int iLayerCount = m_pListLayers.Length;
            MapItem[][] visibleItems = new MapItem[iLayerCount][];
            for (int iLayer = 0; iLayer < iLayerCount; iLayer++)
            {
                if (m_pListLayers[iLayer] == null)
                    continue;
                MapItem[] items = m_pListLayers[iLayer].m_aMapItems;
                if (items == null || items.Length == 0)
                    continue;
                List<MapItem> visible = new List<MapItem>(items.Length);
                for (int i = 0; i < items.Length; i++)
                {
                    // isAreaVisible also updates each item's visibility flags and may raise
                    // m_bUpdateRequired, so this query has side effects on the render state.
                    if (isAreaVisible(items[i]))
                        visible.Add(items[i]);
                }
                if (0 < visible.Count)
                    visibleItems[iLayer] = visible.ToArray();
            }
            return visibleItems;
        }

        /// <summary>
        /// Refresh the map list from the map folder.
        /// </summary>
        public void RefreshMapList()
        {
            // Rescans m_strPath; the scan yields null while the type is Off or when the folder
            // cannot be read.
            m_arrayNames = GetMapList();
        }

        /// <summary>
        /// Sorts cities by descending population: a city of 5000 compared with one of 3000 returns
        /// −1, so the larger city comes first.
        /// </summary>
        internal int CompareCitiesByPopulation(City city1, City city2)
        {
            if (city1.Population < city2.Population)
                return 1;
            if (city2.Population < city1.Population)
                return -1;
            return 0;
        }

        /// <summary>
        /// Loads the file named by m_strPath and m_strFileName, or the supplied stream, into
        /// m_pListLayers, then replays queued imports. On failure it records the path and raises
        /// LoadError instead of throwing.
        /// </summary>
        internal void RefreshLayers(bool loadMapItems)
        {
            // With no file name there is nothing to load.
            if (string.IsNullOrEmpty(m_strFileName))
                return;

            string strMapFile = m_strPath + StringTable.GetString(10509) + m_strFileName + StringTable.GetString(10511);
            // Returns early when the same path is already loaded with layers present, or when that
            // exact path failed last time, so repeated refreshes do not reread or retry the file.
            if (m_strLoadedMapFile == strMapFile && m_pListLayers != null)
                return;
            if (m_strFailedMapFile == strMapFile)
                return;

            // The map owns, and so disposes, only a stream it opened itself; a supplied stream
            // stays open for the caller and for later reloads.
            bool bOwnsStream = true;
            Stream stream = null;
            try
            {
                if (m_mapFileStreamForUwp != null)
                {
                    bOwnsStream = false;
                    if (m_mapFileStreamForUwp.CanRead)
                    {
                        // The supplied stream is rewound because an earlier load left it at its
                        // end.
                        m_mapFileStreamForUwp.Position = 0;
                        stream = m_mapFileStreamForUwp;
                    }
                    else
                    {
                        // An unreadable supplied stream ends the load silently; the finally block
                        // still runs but disposes nothing, because the stream is not owned.
                        return;
                    }
                }
                else
                {
                    // Opened read-only with FileShare.Read, so other readers of the same map file
                    // are not blocked.
                    stream = File.Open(strMapFile, FileMode.Open, FileAccess.Read, FileShare.Read);
                }

                if (stream != null)
                {
                    // Existing items are released through ClearMap before new ones are read, so
                    // their drawing data is freed rather than just dropped.
                    if (loadMapItems)
                        ClearMap();
                    setBinMapData(stream, loadMapItems, bOwnsStream);
                    // Null here means setBinMapData rejected the file version or read only the
                    // header; the path is then not recorded as loaded, so a later call reads it
                    // again.
                    if (m_pListLayers == null)
                        return;
                    if (loadMapItems)
                    {
                        // The path is recorded only when items were loaded, which is what lets the
                        // early-return check above skip the next identical request.
                        m_strLoadedMapFile = strMapFile;
                        m_cachedRefMapStreamForUwp = m_mapFileStreamForUwp;
                    }
                    m_strFailedMapFile = null;
                    // Queued imports are applied only after the base layers exist, because
                    // DoConversion and DoReplace index into m_pListLayers.
                    ConvertMapLayerData();
                }
            }
            catch (Exception ex)
            {
                // Recording the failed path stops it from being retried on every refresh; the
                // loaded-state fields are cleared so the next request for another path is not
                // skipped.
                m_strFailedMapFile = strMapFile;
                m_strLoadedMapFile = null;
                m_cachedRefMapStreamForUwp = null;

                string strShortError;
                string strDescription;
                // Each known I/O exception type chooses its own pair of table strings, and any
                // other error gets a generic pair wrapping ex.Message. These I/O exception types
                // do not derive from one another, so the order of the tests does not change the
                // result.
                if (ex is DirectoryNotFoundException)
                {
                    strShortError = StringTable.GetString(10499);
                    strDescription = StringTable.GetString(10537);
                }
                else if (ex is DriveNotFoundException)
                {
                    strShortError = StringTable.GetString(10585);
                    strDescription = StringTable.GetString(10618);
                }
                else if (ex is FileNotFoundException)
                {
                    strShortError = StringTable.GetString(10387);
                    strDescription = StringTable.GetString(10370);
                }
                else if (ex is FileLoadException)
                {
                    strShortError = StringTable.GetString(10418);
                    strDescription = StringTable.GetString(10406);
                }
                else if (ex is UnauthorizedAccessException)
                {
                    strShortError = StringTable.GetString(10287);
                    strDescription = StringTable.GetString(10321);
                }
                else
                {
                    strShortError = StringTable.GetString(10287);
                    strDescription = StringTable.GetString(12181) + ex.Message + StringTable.GetString(12165);
                }

                // The error reaches callers only through LoadError, and only when a handler exists
                // and the chart is alive; the exception itself is not rethrown.
                if (m_fncLoadError != null && ExtensionsClass.IsChartAlive(m_chart, false))
                {
                    LoadErrorEventArgs args = new LoadErrorEventArgs();
                    args.Description = strDescription;
                    args.MapName = strMapFile;
                    args.ShortError = strShortError;
                    m_chart.InvokeEvent(m_fncLoadError, new object[] { this, args });
                }
            }
            finally
            {
                // The finally block disposes only a stream this method opened, whether the load
                // returned, succeeded or threw.
                if (bOwnsStream)
                    ExtensionsClass.DisposeStream(stream);
            }
        }

        /// <summary>
        /// Replays queued imports in the order they were queued, inserting or replacing layers. The
        /// results of DoConversion and DoReplace are not checked, and the queue is emptied
        /// afterwards.
        /// </summary>
        private void ConvertMapLayerData()
        {
            if (m_arrayConversion == null)
                return;

            for (int count = m_arrayConversion.Count, i = 0; i < count; i++)
            {
                ConversionItem arrayItem = m_arrayConversion[i];
                if (arrayItem.Type == ConversionItem.ConversionType.AddLayer)
                    DoConversion(arrayItem);
                else
                    DoReplace(arrayItem);

                // Deleting the config file is best effort: an exception here is swallowed so the
                // remaining imports still run.
                try
                {
                    if (arrayItem.USGSConfigFile)
                        ChartTools.DeleteFile(arrayItem.ConfigFilename);
                }
                catch (Exception)
                {
                }
            }
            // The queue is cleared only after every entry has run, so the same import is never
            // applied twice.
            m_arrayConversion.Clear();
        }

        /// <summary>
        /// Consumed by Fit the first time the chart width reads exactly 1000.
        /// </summary>
        private bool firstime = true;
        /// <summary>
        /// A value of -1 means intensity series are drawn after all layers; the
        /// RenderIntensitySeriesBeforeLayerIndex setter clamps what is stored here.
        /// </summary>
        internal int m_iRenderIntensitySeriesBeforeLayerIndex = -1;
        /// <summary>
        /// Starts at -1; the UserInteractiveDeviceOverMapItemLayer property reads it.
        /// </summary>
        internal int m_iMouseOverMapItemLayer = -1;

        /// <summary>
        /// The delegate to use for handlers that receive the OverOnMapItem event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the OverOnMapItem event.")]
        public delegate void OverOnMapItemEventHandler(object sender, MapItemActionEventArgs e);
        /// <summary>
        /// Occurs when the user interactive device is moved over on the map item.
        /// </summary>
        [Description("Occurs when the user interactive device is moved over on the map item.")]
        public event OverOnMapItemEventHandler OverOnMapItem
        {
            // Delegate.Combine and Delegate.Remove keep the handler chain in the non-serialized
            // field; removing a handler that was never added leaves the chain unchanged.
            add { m_fncOverOnMapItem = (OverOnMapItemEventHandler)Delegate.Combine(m_fncOverOnMapItem, value); }
            remove { m_fncOverOnMapItem = (OverOnMapItemEventHandler)Delegate.Remove(m_fncOverOnMapItem, value); }
        }

        /// <summary>
        /// The delegate to use for handlers that receive the OverOffMapItem event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the OverOffMapItem event.")]
        public delegate void OverOffMapItemEventHandler(object sender, MapItemActionEventArgs e);
        /// <summary>
        /// Occurs when the user interactive device is moved out over the map item.
        /// </summary>
        [Description("Occurs when the user interactive device is moved out over the map item.")]
        public event OverOffMapItemEventHandler OverOffMapItem
        {
            add { m_fncOverOffMapItem = (OverOffMapItemEventHandler)Delegate.Combine(m_fncOverOffMapItem, value); }
            remove { m_fncOverOffMapItem = (OverOffMapItemEventHandler)Delegate.Remove(m_fncOverOffMapItem, value); }
        }

        /// <summary>
        /// The delegate to use for handlers that receive the ButtonDownOnMapItem event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the ButtonDownOnMapItem event.")]
        public delegate void ButtonDownOnMapItemEventHandler(object sender, MapItemActionEventArgs e);
        /// <summary>
        /// Occurs when a button is pressed down while the user interactive device is on the map item.
        /// </summary>
        [Description("Occurs when a button is pressed down while the user interactive device is on the map item.")]
        public event ButtonDownOnMapItemEventHandler ButtonDownOnMapItem
        {
            add { m_fncButtonDownOnMapItem = (ButtonDownOnMapItemEventHandler)Delegate.Combine(m_fncButtonDownOnMapItem, value); }
            remove { m_fncButtonDownOnMapItem = (ButtonDownOnMapItemEventHandler)Delegate.Remove(m_fncButtonDownOnMapItem, value); }
        }

        /// <summary>
        /// The delegate to use for handlers that receive the MapChanged event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the MapChanged event.")]
        public delegate void MapChangedEventHandler(object sender, MapChangedEventArgs e);
        /// <summary>
        /// Occurs when the map changes.
        /// </summary>
        [Description("Occurs when the map changes.")]
        public event MapChangedEventHandler MapChanged
        {
            add { m_fncMapChanged = (MapChangedEventHandler)Delegate.Combine(m_fncMapChanged, value); }
            remove { m_fncMapChanged = (MapChangedEventHandler)Delegate.Remove(m_fncMapChanged, value); }
        }

        /// <summary>
        /// The delegate to use for handlers that receive the LoadError event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the LoadError event.")]
        public delegate void LoadErrorEventHandler(object sender, LoadErrorEventArgs e);
        /// <summary>
        /// Occurs when a map loading error occurs.
        /// </summary>
        [Description("Occurs when a map loading error occurs.")]
        public event LoadErrorEventHandler LoadError
        {
            add { m_fncLoadError = (LoadErrorEventHandler)Delegate.Combine(m_fncLoadError, value); }
            remove { m_fncLoadError = (LoadErrorEventHandler)Delegate.Remove(m_fncLoadError, value); }
        }

        /// <summary>
        /// Map type.
        /// </summary>
        [Description("Map type.")]
        [DefaultValue(MapType.Off)]
        public MapType Type
        {
            get{ return m_mapType; }
            set
            {
                // Goes through updateMapType, which may reload layers and raise MapChanged.
                updateMapType(value);
            }
        }

        /// <summary>
        /// Rendering optimization.
        /// </summary>
        [Description("Rendering optimization.")]
        public RenderingOptimization Optimization
        {
            get { return m_drawOptimization; }
            set
            {
                // The chosen optimization is stored, and NotifyChange passes it on with a redraw
                // flag.
                m_drawOptimization = value;
                NotifyChange(this, this, 16384u, "");
            }
        }

        /// <summary>
        /// Internal area name list.
        /// </summary>
        [Description("Internal area name list.")]
        public List<MapHeader> Names
        {
            // Returns the live list scanned from m_strPath, which may be null; RefreshMapList or
            // the Path setter replaces it.
            get { return m_arrayNames; }
        }

        /// <summary>
        /// Map backgrounds.
        /// </summary>
        [Description("Map backgrounds.")]
        public List<MapBackground> Backgrounds
        {
            get
            {
                return m_listBackground;
            }
            set
            {
                // Each background is re-owned so its changes reach this map; assigning null stores
                // an empty list, because RefreshBackgrounds and ClearResource enumerate it.
                m_listBackground = value;
                if (m_listBackground != null)
                {
                    foreach (MapBackground background in m_listBackground)
                    {
                        if (background != null)
                            background.SetOwner(this);
                    }
                }
                else
                    m_listBackground = new List<MapBackground>();
                NotifyChange(this, this, 16384u, "");
            }
        }

        /// <summary>
        /// Map tile layers.
        /// </summary>
        [Description("Map tile layers.")]
        public List<TileLayer> TileLayers
        {
            get { return m_listTileLayers; }
            set
            {
                // Same handling as Backgrounds: each tile layer is re-owned, and null becomes an
                // empty list so enumeration elsewhere never sees null.
                m_listTileLayers = value;
                if (m_listTileLayers != null)
                {
                    foreach (TileLayer tilelayer in m_listTileLayers)
                    {
                        if (tilelayer != null)
                            tilelayer.SetOwner(this);
                    }
                }
                else
                    m_listTileLayers = new List<TileLayer>();
                NotifyChange(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Tile cache folder.
        /// </summary>
        [Description("Tile cache folder.")]
        public string TileCacheFolder
        {
            get
            {
                return m_strTileDiskCacheFolder;
            }
            set
            {
                // Only the folder is stored here; ClearTileCacheFolder works from each tile
                // layer's own cache folder instead.
                m_strTileDiskCacheFolder = value;
                NotifyChange(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Map folder.
        /// </summary>
        [Description("Map folder.")]
        [RefreshProperties(RefreshProperties.All)]
        public String Path
        {
            get { return m_strPath; }
            set
            {
                // Trailing backslashes are stripped, so "maps\\" becomes "maps". The map list is
                // rescanned, but the current layers are not reloaded.
                m_strPath = value;
                while (m_strPath != null && 0 < m_strPath.Length && m_strPath[m_strPath.Length - 1] == '\\')
                    m_strPath = m_strPath.Substring(0, m_strPath.Length - 1);
                m_bUpdateRequired = true;
                RefreshMapList();
                NotifyChange(this, this, 1024u, "");
            }
        }

        /// <summary>
        /// Map file name. Use with Path value to indicate map file.
        /// </summary>
        [Description("Map file name. Use with Path value to indicate map file.")]
        [RefreshProperties(RefreshProperties.All)]
        public String FileName
        {
            get { return m_strFileName; }
            set
            {
                // The old name is captured before updateMapFileName changes it, so MapChanged can
                // report both names.
                string oldMapName = m_strFileName;
                updateMapFileName(value);
                NotifyChange(this, this, 1024u, "");

                if (m_fncMapChanged != null)
                {
                    if (ExtensionsClass.IsChartAlive(m_chart, false))
                    {
                        MapChangedEventArgs args = new MapChangedEventArgs();
                        args.NewMapName = m_strFileName;
                        args.OldMapName = oldMapName;
                        m_chart.InvokeEvent(m_fncMapChanged, new object[] { this, args });
                    }
                }
            }
        }

        /// <summary>
        /// City draw options.
        /// </summary>
        [Description("City draw options.")]
        public CityOptions CityOptions
        {
            get { return m_cityOptions; }
            set
            {
                // Each options setter goes through its update method, which disposes the replaced
                // object or restores defaults for null, and then notifies with the redraw flag.
                updateCityOption(value);
                NotifyChange(this, this, 16384u, "");
            }
        }

        /// <summary>
        /// Land draw options.
        /// </summary>
        [Description("Land draw options.")]
        public RegionOptions LandOptions
        {
            get { return m_landOptions; }
            set
            {
                updateLandOption(value);
                NotifyChange(this, this, 16384u, "");
            }
        }

        /// <summary>
        /// Lake draw options.
        /// </summary>
        [Description("Lake draw options.")]
        public RegionOptions LakeOptions
        {
            get { return m_lakeOptions; }
            set
            {
                updateLakeOption(value);
                NotifyChange(this, this, 16384u, "");
            }
        }

        /// <summary>
        /// River options.
        /// </summary>
        [Description("River options.")]
        public LineOptions RiverOptions
        {
            get { return m_riverOptions; }
            set
            {
                updateRiverOption(value);
                NotifyChange(this, this, 16384u, "");
            }
        }

        /// <summary>
        /// Road options.
        /// </summary>
        [Description("Road options.")]
        public LineOptions RoadOptions
        {
            get { return m_roadOptions; }
            set
            {
                updateRoadOption(value);
                NotifyChange(this, this, 16384u, "");
            }
        }

        /// <summary>
        /// Other map type draw options.
        /// </summary>
        [Description("Other map type draw options.")]
        public RegionOptions OtherOptions
        {
            get { return m_otherOptions; }
            set
            {
                updateOtherOption(value);
                NotifyChange(this, this, 16384u, "");
            }
        }

        /// <summary>
        /// Starts as Simple; the Highlight property reads and writes it.
        /// </summary>
        internal Highlight m_mouseOverHighLight = Highlight.Simple;
        /// <summary>
        /// Highlight map item when user interactive device over.
        /// </summary>
        [Description("Highlight map item when user interactive device over.")]
        [DefaultValue(Highlight.Simple)]
        public Highlight Highlight
        {
            get{ return m_mouseOverHighLight; }
            set
            {
                m_mouseOverHighLight = value;
                NotifyChange(this, this, 0u, "");
            }
        }

        internal bool m_bMouseInteraction = true;
        /// <summary>
        /// Allow user interaction.
        /// </summary>
        [Description("Allow user interaction.")]
        [DefaultValue(true)]
        public bool AllowUserInteraction
        {
            get { return m_bMouseInteraction; }
            set
            {
                m_bMouseInteraction = value;
                // Turning interaction off drops the item under the pointer, so no stale hover item
                // remains.
                if (m_bMouseInteraction == false)
                    m_objMouseOver = null;
                NotifyChange(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Lime at alpha 100 of 255, so highlighted items stay partly visible through the overlay.
        /// </summary>
        internal ColorRD m_colorSimpleHighlight = ColorRD.FromArgb(100, ColorRD.Lime);
        /// <summary>
        /// Simple highlight map item color when user interactive device is over.
        /// </summary>
        [Description("Simple highlight map item color when user interactive device is over.")]
        public Color SimpleHighlightColor
        {
            get { return ExtensionsClass.ToColor(m_colorSimpleHighlight); }
            set
            {
                // The System.Drawing colour is converted to the rendering colour type when stored
                // and converted back when read.
                m_colorSimpleHighlight = ExtensionsClass.ToColorRD(value);
                NotifyChange(this, this, 16384u, "");
            }
        }

        internal bool m_bOverlapLabels = false;
        /// <summary>
        /// Show all labels, even if they overlap each other.
        /// </summary>
        [Description("Show all labels, even if they overlap each other.")]
        [DefaultValue(false)]
        public bool OverlapLabels
        {
            get { return m_bOverlapLabels; }
            set
            {
                m_bOverlapLabels = value;
                NotifyChange(this, this, 16384u, "");
            }
        }

        /// <summary>
        /// Map description.
        /// </summary>
        [Description("Map description.")]
        public string Description
        {
            // Comes from the header read most recently, which can be the map file or a converted
            // import layer.
            get { return m_header.m_strDescription; }
        }

        /// <summary>
        /// Index of Y axis related to map.
        /// </summary>
        [Description("Index of Y axis related to map.")]
        [DefaultValue(0)]
        public int YAxisIndex
        {
            get { return m_iYAxisIndex; }
            set
            { 
                // An index out of range falls back to axis 0 inside updateAxisYIndex, so reading
                // the property back can return a different value from the one set.
                updateAxisYIndex(value);
                NotifyChange(this, this, 16384u, "");
            }
        }

        /// <summary>
        /// Index of X axis related to map.
        /// </summary>
        [Description("Index of X axis related to map.")]
        [DefaultValue(0)]
        public int XAxisIndex
        {
            get { return m_iXAxisIndex; }
            set
            { 
                updateAxisXIndex(value);
                NotifyChange(this, this, 16384u, "");
            }
        }

        /// <summary>
        /// Layer index before intensity series will be drawn. Use -1 to draw intensity series after all map layers.
        /// </summary>
        [Description("Layer index before intensity series will be drawn. Use -1 to draw intensity series after all map layers.")]
        [DefaultValue(-1)]
        public int RenderIntensitySeriesBeforeLayerIndex
        {
            get { return m_iRenderIntensitySeriesBeforeLayerIndex; }
            set
            {
                // Clamps the value into −1 … layer count − 1. With 5 layers, 9 becomes 4 and −7
                // becomes −1. With no layers loaded, only the lower bound applies.
                if (value < -1)
                    value = -1;
                else if (m_pListLayers != null && m_pListLayers.Length <= value)
                    value = m_pListLayers.Length - 1;
                m_iRenderIntensitySeriesBeforeLayerIndex = value;
                m_bUpdateRequired = true;
                NotifyChange(this, this, 16384u, "");
            }   
        }

        /// <summary>
        /// Layer index of item on which user interactive device is.
        /// </summary>
        [Description("Layer index of item on which user interactive device is.")]
        [DefaultValue(-1)]
        public int UserInteractiveDeviceOverMapItemLayer
        { 
            // Read-only; it reports m_iMouseOverMapItemLayer.
            get { return m_iMouseOverMapItemLayer; }
        }

        /// <summary>
        /// Default colours used by the Initialize*Options methods when options are created or
        /// restored.
        /// </summary>
        internal static ColorRD ColorLandFill1 = ColorRD.White;
        internal static ColorRD ColorLandFill2 = ColorRD.Gray;
        internal static ColorRD ColorBorder = ColorRD.Black;
        internal static ColorRD ColorLakeFill1 = ColorRD.FromArgb(255, 0, 128, 255);
        internal static ColorRD ColorLakeFill2 = ColorRD.FromArgb(255, 0, 128, 192);
        /// <summary>
        /// An opaque copy of the darker lake colour, so rivers match lake outlines.
        /// </summary>
        internal static ColorRD ColorRiver = ColorRD.FromArgb(255, ColorLakeFill2);
        internal static ColorRD ColorRoad = ColorRD.Black;
        internal static ColorRD ColorOthersRegion1 = ColorRD.FromArgb(255, 255, 255);
        internal static ColorRD ColorOthersRegion2 = ColorRD.FromArgb(200, 200, 200);

        /// <summary>
        /// Map layers.
        /// </summary>
        [Description("Map layers.")]
        [NotifyParentPropertyAttribute(true)]
        public MapLayer[] Layers
        {
            // Returns the live array rather than a copy; it can be null, and imports may replace
            // it with a new array.
            get { return m_pListLayers; }
        }

        /// <summary>
        /// Add map layer.
        /// </summary>
        /// <param name="shpFilename">Path to the shape file</param>
        /// <param name="targetLayerIndex">Layer where the map last item index will be placed to.</param>
        /// <returns></returns>
        public MapConverter.ConversionResult ImportNewLayer(string shpFilename, int targetLayerIndex)
        {
            // Validates the shape file now but only queues the import; ConvertMapLayerData builds
            // the layer on the next successful RefreshLayers or SetOwner, so OK means queued, not
            // loaded.
            if (m_pListLayers == null)
            {
                m_pListLayers = new MapLayer[0];
            }
            // Insertion positions run from 0 to the layer count inclusive. With 3 layers, 0 to 3
            // are valid, and 3 appends at the end.
            if (targetLayerIndex < 0 || m_pListLayers.Length < targetLayerIndex)
            {
                return MapConverter.ConversionResult.InvalidLayerIndex;
            }
            if (!System.IO.File.Exists(shpFilename))
            {
                // A missing file clears an existing layer at the target index; an index equal to
                // the count has no layer to clear.
                if (targetLayerIndex < m_pListLayers.Length)
                    NullMapLayer(targetLayerIndex);
                return MapConverter.ConversionResult.SHPFileNotFound;
            }

            // A trial conversion makes sure the file converts and is not empty; the conversion
            // runs again when the queued entry is replayed.
            MapConverter convert = new MapConverter(true);
            MapConverter.ConversionResult result = convert.ConvertFromPath(shpFilename, targetLayerIndex);
            if (result != MapConverter.ConversionResult.OK)
            {
                return result;
            }
            FileStream convertStream = convert.GetConvertedMap();
            if ( convertStream.Length < 1)
            {
                convertStream.Dispose();
                return MapConverter.ConversionResult.SHPFileEmpty;
            }

            convertStream.Dispose();
            
            // The entry keeps the converter's config file name and flag, so ConvertMapLayerData
            // can delete a generated config after use.
            ConversionItem arrayItem = new ConversionItem();
            arrayItem.Type = ConversionItem.ConversionType.AddLayer;
            arrayItem.SHPFilename = shpFilename;
            arrayItem.Layer = targetLayerIndex;
            arrayItem.ConfigFilename = convert.UserConfigFilename;
            arrayItem.USGSConfigFile = convert.USGSConfigFile;
            m_arrayConversion.Add(arrayItem);

            return MapConverter.ConversionResult.OK;
        }

        /// <summary>
        /// Add map layer.
        /// </summary>
        /// <param name="shpFilename">Path to the shape file</param>
        /// <param name="targetLayerIndex">Layer where the map last item index will be placed to.</param>
        /// <param name="configFile">The path to the configuration file, which will be used to map the
        /// database fields. The value of null is also acceptable</param>
        /// <returns></returns>
        public MapConverter.ConversionResult ImportNewLayer(string shpFilename, int targetLayerIndex, string configFile)
        {
            // Same checks as the overload without a config file, plus a check that the config file
            // exists; the queued entry keeps the caller's config file and never marks it for
            // deletion.
            if (m_pListLayers == null)
            {
                m_pListLayers = new MapLayer[0];
            }
            if (targetLayerIndex < 0 || m_pListLayers.Length < targetLayerIndex)
            {
                return MapConverter.ConversionResult.InvalidLayerIndex;
            }
            if (!System.IO.File.Exists(shpFilename))
            {
                if (targetLayerIndex < m_pListLayers.Length)
                    NullMapLayer(targetLayerIndex);
                return MapConverter.ConversionResult.SHPFileNotFound;
            }
            if (!System.IO.File.Exists(configFile))
            {
                if (targetLayerIndex < m_pListLayers.Length)
                    NullMapLayer(targetLayerIndex);
                return MapConverter.ConversionResult.ConfigurationFileNotFound;
            }

            MapConverter convert = new MapConverter(true);
            convert.ConvertWithConfiguration(shpFilename, configFile);
            // The using block disposes the converted stream whether the length check returns early
            // or not.
            using (FileStream convertStream = convert.GetConvertedMap())
            {
                if (convertStream.Length < 1)
                {
                    return MapConverter.ConversionResult.SHPFileEmpty;
                }
            }

            ConversionItem arrayItem = new ConversionItem();
            arrayItem.Type = ConversionItem.ConversionType.AddLayer;
            arrayItem.SHPFilename = shpFilename;
            arrayItem.Layer = targetLayerIndex;
            arrayItem.ConfigFilename = configFile;
            arrayItem.USGSConfigFile = false;
            m_arrayConversion.Add(arrayItem);

            return MapConverter.ConversionResult.OK;
        }

        /// <summary>
        /// Replace existing map layer.
        /// </summary>
        /// <param name="shpFilename">Path to the shape file</param>
        /// <param name="targetLayerIndex">Layer where the map last item index will be placed to.</param>
        /// <param name="configFile">The path to the configuration file, which will be used to map the
        /// database fields. The value of null is also acceptable</param>
        /// <returns></returns>
        public MapConverter.ConversionResult ImportReplaceLayer(string shpFilename, int targetLayerIndex, string configFile)
        {
            // Only an existing layer can be replaced, so valid indexes run from 0 to count − 1.
            // Every failure below clears the target layer, which leaves an empty slot.
            if (targetLayerIndex < 0 || m_pListLayers.Length <= targetLayerIndex)
            {
                return MapConverter.ConversionResult.InvalidLayerIndex;
            }
            if (!System.IO.File.Exists(shpFilename))
            {
                NullMapLayer(targetLayerIndex);
                return MapConverter.ConversionResult.SHPFileNotFound;
            }
            if (!System.IO.File.Exists(configFile))
            {
                NullMapLayer(targetLayerIndex);
                return MapConverter.ConversionResult.ConfigurationFileNotFound;
            }

            MapConverter convert = new MapConverter(true);
            convert.ConvertWithConfiguration(shpFilename, configFile);
            // An empty conversion clears the layer before returning SHPFileEmpty, so the old
            // content does not stay on screen.
            FileStream convertStream = convert.GetConvertedMap();

            if (convertStream.Length < 1)
            {
                convertStream.Dispose();
                NullMapLayer(targetLayerIndex);

                return MapConverter.ConversionResult.SHPFileEmpty;
            }

            convertStream.Dispose();

            ConversionItem arrayItem = new ConversionItem();
            arrayItem.Type = ConversionItem.ConversionType.ReplaceLayer;
            arrayItem.SHPFilename = shpFilename;
            arrayItem.Layer = targetLayerIndex;
            arrayItem.ConfigFilename = configFile;
            arrayItem.USGSConfigFile = false;
            m_arrayConversion.Add(arrayItem);

            return MapConverter.ConversionResult.OK;
        }

        /// <summary>
        /// Replace existing map layer.
        /// </summary>
        /// <param name="shpFilename">Path to the shape file</param>
        /// <param name="targetLayerIndex">Layer where the map last item index will be placed to.</param>
        /// <returns></returns>
        public MapConverter.ConversionResult ImportReplaceLayer(string shpFilename, int targetLayerIndex)
        {
            // Same as the overload with a config file, except that conversion uses ConvertFromPath
            // and the converter's own config file is recorded.
            if (targetLayerIndex < 0 || m_pListLayers.Length <= targetLayerIndex)
            {
                return MapConverter.ConversionResult.InvalidLayerIndex;
            }
            if (!System.IO.File.Exists(shpFilename))
            {
                NullMapLayer(targetLayerIndex);
                return MapConverter.ConversionResult.SHPFileNotFound;
            }

            MapConverter convert = new MapConverter(true);
            MapConverter.ConversionResult result = convert.ConvertFromPath(shpFilename, targetLayerIndex);
            if (result != MapConverter.ConversionResult.OK)
            {
                return result;
            }
            FileStream convertStream = convert.GetConvertedMap();
            if (convertStream.Length < 1)
            {
                convertStream.Dispose();
                // This is the same clearing that NullMapLayer performs: inside a chart update when
                // the chart is alive, with the extent flagged for recomputation.
                if (ExtensionsClass.IsChartAlive(m_chart, false))
                {
                    m_chart.BeginUpdate();
                    m_pListLayers[targetLayerIndex] = null;
                    m_chart.m_bChartExtentIsUpdated = true;
                    m_chart.EndUpdate(true);
                }
                else
                {
                    m_pListLayers[targetLayerIndex] = null;
                }
                
                return MapConverter.ConversionResult.SHPFileEmpty;
            }

            convertStream.Dispose();

            ConversionItem arrayItem = new ConversionItem();
            arrayItem.Type = ConversionItem.ConversionType.ReplaceLayer;
            arrayItem.SHPFilename = shpFilename;
            arrayItem.Layer = targetLayerIndex;
            arrayItem.ConfigFilename = convert.UserConfigFilename;
            arrayItem.USGSConfigFile = convert.USGSConfigFile;
            m_arrayConversion.Add(arrayItem);

            return MapConverter.ConversionResult.OK;
        }

        /// <summary>
        /// Sets one layer slot to null. When the chart is alive, this happens inside BeginUpdate
        /// and EndUpdate and the chart extent is flagged, so the chart redraws without that layer.
        /// </summary>
        private void NullMapLayer(int targetLayerIndex)
        {
            if (ExtensionsClass.IsChartAlive(m_chart, false))
            {
                m_chart.BeginUpdate();
                m_pListLayers[targetLayerIndex] = null;
                m_chart.m_bChartExtentIsUpdated = true;
                m_chart.EndUpdate(true);
            }
            else
            {
                m_pListLayers[targetLayerIndex] = null;
            }
        }

        /// <summary>
        /// Converts a queued shape file and inserts it as a new layer at arrayItem.Layer, shifting
        /// later layers up. It widens the data extents and returns SHPFileEmpty for a layer without
        /// items, which is still inserted.
        /// </summary>
        private MapConverter.ConversionResult DoConversion(ConversionItem arrayItem)
        {
            int targetLayerIndex = arrayItem.Layer;
            string shpfilename = arrayItem.SHPFilename;
            string configFilename = arrayItem.ConfigFilename;

            MapConverter convert = new MapConverter(true);
            MapConverter.ConversionResult result = MapConverter.ConversionResult.OK;
            // A null config file converts by path; otherwise the result comes from the converter's
            // m_result after ConvertFromFile.
            if (configFilename == null)
                result = convert.ConvertFromPath(shpfilename, targetLayerIndex);
            else
            {
                convert.ConvertFromFile(shpfilename, configFilename);
                result = convert.m_result;
            }

            if (result != MapConverter.ConversionResult.OK)
            {
                return result;
            }
            // The converted stream holds a version integer, a header, a compressed length, and
            // then deflated layer data.
            BinaryReader binConvertedReader = new BinaryReader(convert.GetConvertedMap());
            int iFileVersion = binConvertedReader.ReadInt32();
            // Versions above 1 are rejected before the header is read; versions up to 1 are
            // accepted.
            if (iFileVersion > 1)
            {
                binConvertedReader.Dispose(); 
                return MapConverter.ConversionResult.FileVersionNotSupported;
            }

            m_header.Read(binConvertedReader);

            // The compressed length is read, then that many bytes are copied into memory for
            // inflating.
            int size = binConvertedReader.ReadInt32();
            byte[] compressed = new byte[size];
            binConvertedReader.Read(compressed, 0, size);
            binConvertedReader.Dispose();
            MemoryStream strmConvertedCompressRead = new MemoryStream(compressed);
            byte[] unCompressed = new byte[size];
            DeflateStream strmConvertedUncompressRead = new DeflateStream(strmConvertedCompressRead, CompressionMode.Decompress, true);
            int read = 0;
            int count;
            // DeflateStream.Read can return fewer bytes than requested, so it is called until the
            // buffer is full or the data ends.
            while (read < size && (count = strmConvertedUncompressRead.Read(unCompressed, read, size - read)) > 0)
            {
                read += count;
            }
            strmConvertedUncompressRead.Dispose();

            strmConvertedCompressRead = new MemoryStream(unCompressed);

            Dictionary<MapLayer.LayerType, float> dictViewData = new Dictionary<MapLayer.LayerType, float>();
            
            BinaryReader binConvertedMapReader = new BinaryReader(strmConvertedCompressRead);
            if (binConvertedMapReader != null)
            {
                // [new single layer] Read map extensions
                double xmin = binConvertedMapReader.ReadSingle();
                double ymin = binConvertedMapReader.ReadSingle();
                double xmax = binConvertedMapReader.ReadSingle();
                double ymax = binConvertedMapReader.ReadSingle();

                // Imported extents only widen the map's totals; a layer lying inside −180…180 and
                // −90…90 leaves them unchanged.
                if (xmin < m_xMinTotal) m_xMinTotal = xmin;
                if (ymin < m_yMinTotal) m_yMinTotal = ymin;
                if (m_xMaxTotal < xmax) m_xMaxTotal = xmax;
                if (m_yMaxTotal < ymax) m_yMaxTotal = ymax;

                // The stored layer count is read only to step past it; this path reads exactly one
                // layer.
                int mapLayerType = binConvertedMapReader.ReadInt32();
                // Item ids restart at 0, so ids in the new layer are numbered from zero like every
                // other layer.
                m_iMapItemId = 0;
                MapLayer pnewMapLayer = readMapLayer(binConvertedMapReader, dictViewData);
                binConvertedMapReader.Dispose();
                pnewMapLayer.m_iPriority = targetLayerIndex;
                // A new array one longer is built. With layers [A, B, C] and target 1, the result
                // is [A, New, B, C], with priorities 0, 1, 2, 3.
                int iMapLayers = m_pListLayers.Length + 1;
                MapLayer[] pTempMapLayerArray = new MapLayer[iMapLayers];

                for (int i = 0; i < targetLayerIndex; i++)
                {
                    pTempMapLayerArray[i] = m_pListLayers[i];
                }
                pTempMapLayerArray[targetLayerIndex] = pnewMapLayer;

                // Layers after the insertion point move up one slot and have their priority
                // renumbered to match, so priority always equals array index.
                for (int i = targetLayerIndex+1; i < iMapLayers; i++)
                {
                    pTempMapLayerArray[i] = m_pListLayers[i-1];
                    if (pTempMapLayerArray[i] != null)
                        pTempMapLayerArray[i].m_iPriority = i;
                }

                // The swap happens inside BeginUpdate and EndUpdate with the extent flagged when
                // the chart is alive, so drawing sees either the old array or the new one.
                if (ExtensionsClass.IsChartAlive(m_chart, false))
                {
                    m_chart.BeginUpdate();
                    m_pListLayers = pTempMapLayerArray;
                    m_chart.m_bChartExtentIsUpdated = true;
                    m_chart.EndUpdate(true);
                }
                else
                {
                    m_pListLayers = pTempMapLayerArray;
                }

                // An empty layer is still inserted; only the return value reports it, and
                // ConvertMapLayerData does not check it.
                if (pnewMapLayer.m_aMapItems == null || pnewMapLayer.m_aMapItems.Length < 1)
                {
                    return MapConverter.ConversionResult.SHPFileEmpty;
                }
                return MapConverter.ConversionResult.OK;
            }
            else
            {
                if (strmConvertedCompressRead != null)
                    strmConvertedCompressRead.Dispose();
                return MapConverter.ConversionResult.SHPFileEmpty;
            }
        }

        /// <summary>
        /// Same parsing as DoConversion, but the new layer replaces the slot at arrayItem.Layer and
        /// no other layer moves or is renumbered.
        /// </summary>
        private MapConverter.ConversionResult DoReplace(ConversionItem arrayItem)
        {
            int targetLayerIndex = arrayItem.Layer;
            string shpfilename = arrayItem.SHPFilename;
            string configFilename = arrayItem.ConfigFilename;

            MapConverter convert = new MapConverter(true);
            MapConverter.ConversionResult result = MapConverter.ConversionResult.OK;
            if (configFilename == null)
                result = convert.ConvertFromPath(shpfilename, targetLayerIndex);
            else
            {
                convert.ConvertFromFile(shpfilename, configFilename);
                result = convert.m_result;
            }

            if (result != MapConverter.ConversionResult.OK)
            {
                return result;
            }
            BinaryReader binConvertedReader = new BinaryReader(convert.GetConvertedMap());
            int iFileVersion = binConvertedReader.ReadInt32();
            if (iFileVersion > 1)
            {
                binConvertedReader.Dispose();
                return MapConverter.ConversionResult.FileVersionNotSupported;
            }

            m_header.Read(binConvertedReader);

            int size = binConvertedReader.ReadInt32();
            byte[] compressed = new byte[size];
            binConvertedReader.Read(compressed, 0, size);
            binConvertedReader.Dispose();
            MemoryStream strmConvertedCompressRead = new MemoryStream(compressed);
            byte[] unCompressed = new byte[size];
            DeflateStream strmConvertedUncompressRead = new DeflateStream(strmConvertedCompressRead, CompressionMode.Decompress, true);
            int read = 0;
            int count;
            while (read < size && (count = strmConvertedUncompressRead.Read(unCompressed, read, size - read)) > 0)
            {
                read += count;
            }
            strmConvertedUncompressRead.Dispose();

            strmConvertedCompressRead = new MemoryStream(unCompressed);

            Dictionary<MapLayer.LayerType, float> dictViewData = new Dictionary<MapLayer.LayerType, float>();

            BinaryReader binConvertedMapReader = new BinaryReader(strmConvertedCompressRead);
            if (binConvertedMapReader != null)
            {
                // [new single layer] Read map extensions
                double xmin = binConvertedMapReader.ReadSingle();
                double ymin = binConvertedMapReader.ReadSingle();
                double xmax = binConvertedMapReader.ReadSingle();
                double ymax = binConvertedMapReader.ReadSingle();

                if (xmin < m_xMinTotal) m_xMinTotal = xmin;
                if (ymin < m_yMinTotal) m_yMinTotal = ymin;
                if (m_xMaxTotal < xmax) m_xMaxTotal = xmax;
                if (m_yMaxTotal < ymax) m_yMaxTotal = ymax;

                int mapLayerType = binConvertedMapReader.ReadInt32();
                m_iMapItemId = 0;
                MapLayer pnewMapLayer = readMapLayer(binConvertedMapReader, dictViewData);
                binConvertedMapReader.Dispose();
                pnewMapLayer.m_iPriority = targetLayerIndex;

                // The slot is replaced inside a chart update when the chart is alive; the previous
                // layer object is dropped without going through ClearMapItem.
                if (ExtensionsClass.IsChartAlive(m_chart, false))
                {
                    m_chart.BeginUpdate();
                    m_pListLayers[targetLayerIndex] = pnewMapLayer;
                    m_chart.m_bChartExtentIsUpdated = true;
                    m_chart.EndUpdate(true);
                }
                else
                {
                    m_pListLayers[targetLayerIndex] = pnewMapLayer;
                }

                if (pnewMapLayer.m_aMapItems == null || pnewMapLayer.m_aMapItems.Length < 1)
                {
                    return MapConverter.ConversionResult.SHPFileEmpty;
                }
                return MapConverter.ConversionResult.OK;
            }
            else
            {
                if (strmConvertedCompressRead != null)
                    strmConvertedCompressRead.Dispose();
                return MapConverter.ConversionResult.SHPFileEmpty;
            }
        }

        /// <summary>
        /// Reads a map file. The layers are set to null first, so a rejected version leaves none.
        /// With bSetMapItems false, only the header is read. Otherwise the deflated body is
        /// inflated into memory and parsed by readMapLayers.
        /// </summary>
        private void setBinMapData(Stream strmMap, bool bSetMapItems, bool filestream = true)
        {
            BinaryReader reader = new BinaryReader(strmMap);
            // The version is checked before anything else; m_pListLayers is nulled before the
            // test, so a version above 1 leaves no layers.
            int iFileVersion = reader.ReadInt32();

            m_pListLayers = null;
            if (iFileVersion > 1)
            {
                reader.Dispose();
                return;
            }

            m_header.Read(reader);
                       
            if (!bSetMapItems)
            {
                // Disposing a BinaryReader also closes its stream by default, so the reader is
                // disposed only when the stream belongs to the map; a supplied stream stays open.
                if(filestream)
                    reader.Dispose();    
                return;
            }



            // This value is the inflated length and sizes the output buffer.
            int size = reader.ReadInt32();
            // Reads at most the whole stream length. BinaryReader.Read returns fewer bytes when
            // less remains, and the deflate decoder stops at the end of its compressed data.
            int bufferSize = (int)strmMap.Length;
            byte[] compressed = new byte[bufferSize];
            reader.Read(compressed, 0, bufferSize);
            if(filestream)
                reader.Dispose();

            MemoryStream strmCompressRead = new MemoryStream(compressed);
            byte[] unCompressed = new byte[size];
            DeflateStream strmUncompressRead = new DeflateStream(strmCompressRead, CompressionMode.Decompress, true);
            int read = 0;
            int count;
            // The loop repeats reads because a single DeflateStream.Read may not fill the buffer.
            while (read < size && (count = strmUncompressRead.Read(unCompressed, read, size - read)) > 0)
            {
                read += count;
            }
            strmCompressRead.Dispose();

            strmCompressRead = new MemoryStream(unCompressed);
            // The inflated bytes are parsed from a fresh MemoryStream positioned at 0.
            m_pListLayers = readMapLayers(strmCompressRead);
        }

        /// <summary>
        /// Scans m_strPath for map files and reads each file's header. It returns null when the
        /// type is Off, the folder is missing or empty, or any step throws, so one unreadable file
        /// empties the whole list.
        /// </summary>
        private List<MapHeader> GetMapList()
        {
            if (m_mapType == MapType.Off)
            {
                return null;
            }
            
            try
            {
                if( !Directory.Exists(m_strPath) )
                {
                    return null;
                }
                string[] strFiles = Directory.GetFiles(m_strPath);
                if (strFiles == null || strFiles.Length < 1)
                {
                    return null;
                }

                List<MapHeader> arrayMaps = new List<MapHeader>();
                foreach (string file in strFiles)
                {
                    // Takes the part after the last backslash as the bare file name.
                    string strfilename = file.Substring(file.LastIndexOf(@"\")+1);
                    if (strfilename == null)
                        strfilename = file;

                    // Only existing files whose last three characters are "lcd", compared without
                    // regard to case, are read as maps.
                    if (!isMapFileExtension(m_strPath + @"\" + strfilename))
                        continue;

                    MapHeader header = new MapHeader();

                    using (BinaryReader binreader = new BinaryReader(File.Open(file, FileMode.Open, FileAccess.Read, FileShare.Read)))
                    if (binreader != null)
                    {
                        // The version is read only to reach the header, which follows it.
                        int version = binreader.ReadInt32();
                        header.Read(binreader);
                        binreader.Dispose();
                    }
                    // The display name drops everything from the last dot, so "WorldMid.lcd" is
                    // listed as "WorldMid"; m_strFileName keeps the full path.
                    header.m_strName = strfilename.Substring(0, strfilename.LastIndexOf(@"."));
                    header.m_strFileName = file;
                    arrayMaps.Add(header);
                }
                return arrayMaps;
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Parses an inflated map body: four extent floats overwrite the totals, then a layer
        /// count, then each layer. Widths of river and road lines are then rescaled across all
        /// layers.
        /// </summary>
        private MapLayer[] readMapLayers(Stream strmConvertedMap)
        {
            if (strmConvertedMap == null)
                return null;
            
            MapLayer[] pReturnLayers = null;
            BinaryReader reader = new BinaryReader(strmConvertedMap);
            if (reader != null)
            {
                // [new single layer] Refresh map extensions
                m_xMinTotal = reader.ReadSingle();
                m_yMinTotal = reader.ReadSingle();
                m_xMaxTotal = reader.ReadSingle();
                m_yMaxTotal = reader.ReadSingle();

                // The layer count sizes the array; every slot is filled by readMapLayer, which
                // ends up with priority equal to its index.
                int iMapLayers = reader.ReadInt32();
                pReturnLayers = new MapLayer[iMapLayers];
                Dictionary<MapLayer.LayerType, float> dictViewData = new Dictionary<MapLayer.LayerType, float>();
                for (int iLayer = 0; iLayer < iMapLayers; iLayer++)
                {
                    // Ids restart for each layer, so item ids are unique only within a layer.
                    m_iMapItemId = 0;
                    pReturnLayers[iLayer] = readMapLayer(reader, dictViewData);
                    pReturnLayers[iLayer].m_iPriority = iLayer;
                }

                // The rescaling runs after all layers are read, because the smallest width for
                // each layer type is known only once every layer has been seen.
                for (int iLayerIndex = 0; iLayerIndex < iMapLayers; iLayerIndex++)
                {
                    MapLayer.LayerType type = pReturnLayers[iLayerIndex].m_layerType;
                    if (type == MapLayer.LayerType.River || type == MapLayer.LayerType.Road)
                    {
                        // fix layer inside dataset if exists
                        fixLayerDataItems(pReturnLayers, dictViewData, iLayerIndex, type);
                    }
                }
            }
            return pReturnLayers;
        }

        /// <summary>
        /// Divides the width of each line in a river or road layer by the smallest width recorded
        /// for that layer type across the file. Widths 2 and 4 with a minimum of 2 become 1 and 2.
        /// </summary>
        private static void fixLayerDataItems(MapLayer[] mapLayers, Dictionary<MapLayer.LayerType, float> dictViewData, int iLayerIndex, MapLayer.LayerType type)
        {
            float dMax;
            if (dictViewData.TryGetValue(type, out dMax))
            {
                float mul = 1.0f / dMax;
                for (int i = 0, _beg = mapLayers[iLayerIndex].m_aMapItems.Length; i < _beg; i++)
                {
                    Line line = mapLayers[iLayerIndex].m_aMapItems[i] as Line;
                    if (line != null)
                    {
                        #region Workaround: Fix compiled map data

                        // must scale back line width for compiled map data
                        line.m_lineStyle.m_dWidth *= mul;

                        #endregion

                    }
                }
            }
            else
            {
                // With no width recorded for the type, the factor is 1 and the widths keep their
                // stored values.
                float mul = 1.0f;
                for (int i = mapLayers[iLayerIndex].m_aMapItems.Length, _beg = 0; i > _beg; i--)
                {
                    Line line = mapLayers[iLayerIndex].m_aMapItems[i - 1] as Line;
                    if (line != null)
                    {
                        #region Workaround: Fix compiled map data

                        // must scale back line width for compiled map data
                        line.m_lineStyle.m_dWidth *= mul;

                        #endregion

                    }
                }
            }
        }

        /// <summary>
        /// Reads one layer: its name, the map layer type, the converter's geometry type and an item
        /// count, then that many items, as cities, lines or regions depending on the geometry type.
        /// </summary>
        private MapLayer readMapLayer(BinaryReader reader, Dictionary<MapLayer.LayerType, float> dictViewData)
        {
            string name = reader.ReadString();

            MapLayer.LayerType type = (MapLayer.LayerType)reader.ReadInt32();
            MapConverter.LayerType layerType = (MapConverter.LayerType)reader.ReadInt32();

            // Tracks the smallest line width in this layer; it starts at float.MaxValue so the
            // first line always lowers it.
            float yminWorld = System.Single.MaxValue;
            MapLayer pLayer = null;
            switch (layerType)
            {
                case MapConverter.LayerType.Point:
                    {
                        PointLayer pLayer_point = new PointLayer(this);
                        pLayer = pLayer_point;
                        int iDataCount = reader.ReadInt32();
                        City[] pArray = new City[iDataCount];
                        for (int i = 0; i < iDataCount; i++)
                        {
                            // Each item gets the next running id, so ids follow file order within
                            // the layer.
                            City pTown = new City(pLayer_point, m_iMapItemId++);
                            pTown.Read(reader);
                            pArray[i] = pTown;
                        }
                        pLayer_point.m_aMapItems = pArray;
                    }
                    break;
                case MapConverter.LayerType.Line:
                    {
                        LineLayer pLayer_line = new LineLayer(this);
                        pLayer = pLayer_line;
                        int iDataCount = reader.ReadInt32();
                        Line[] pArray = new Line[iDataCount];
                        for (int i = 0; i < iDataCount; i++)
                        {
                            Line pRiver = new Line(pLayer_line, type, m_iMapItemId++);
                            pRiver.Read(reader);
                            pArray[i] = pRiver;
                            if (pRiver.m_lineStyle.m_dWidth < yminWorld)
                                yminWorld = (float)pRiver.m_lineStyle.m_dWidth;
                        }
                        pLayer_line.m_aMapItems = pArray;
                    }
                    break;
                case MapConverter.LayerType.Region:
                    {
                        RegionLayer pLayer_region = new RegionLayer(this);
                        pLayer = pLayer_region;
                        int iDataCount = reader.ReadInt32();
                        Region[] pArray = new Region[iDataCount];
                        for (int i = 0; i < iDataCount; i++)
                        {
                            Region pRegion = new Region(pLayer_region, type, m_iMapItemId++);
                            pRegion.Read(reader);
                            pArray[i] = pRegion;
                        }
                        pLayer_region.m_aMapItems = pArray;
                    }
                    break;
            }
            pLayer.m_strName = name;
            pLayer.m_layerType = type;
            if (type == MapLayer.LayerType.River || type == MapLayer.LayerType.Road)
            {
                // lowest width of line is used for drawing cases because
                // it defines single pixel width regardless of possible HiDpi scaling
                if (yminWorld == 0 || yminWorld == float.MaxValue )
                    yminWorld = 1f;

                // Across layers the smallest width for each type is kept: a road layer with a
                // minimum of 3 after one with 2 leaves 2 recorded.
                if (dictViewData.ContainsKey(type))
                {
                    float oldMaxWidth;
                    dictViewData.TryGetValue(type, out oldMaxWidth);

                    if (yminWorld < oldMaxWidth)
                    {
                        dictViewData.Remove(type);
                        dictViewData.Add(type, yminWorld);
                    }
                }
                else
                {
                    dictViewData.Add(type, yminWorld);
                }
            }
            // River layers turn on automatic line-width adjustment on their LineLayer.
            if (type == MapLayer.LayerType.River)
            {
                if (pLayer is LineLayer)
                {
                    (pLayer as LineLayer).m_bAutoAdjustLineWidth = true;
                }
            }
            return pLayer;
        }

        /// <summary>
        /// Treats an item as visible when its bounding box overlaps the visible window at all. An
        /// item spanning 170 to 190 is visible for a window ending at 180.
        /// </summary>
        private bool isAreaVisible(MapItem pUnit)
        {
            bool old = pUnit.isVisible;

            pUnit.isVisible = !(pUnit.xmax < m_xMin || pUnit.ymax < m_yMin || m_xMax < pUnit.xmin || m_yMax < pUnit.ymin);
            // An item that has just become visible is marked for rebuilding, and any such item
            // raises the map's update flag; items that become hidden keep their existing flags.
            pUnit.mustUpdate |= pUnit.isVisible && !old;
            m_bUpdateRequired |= pUnit.mustUpdate;
            
            return pUnit.isVisible;
        }

        /// <summary>
        /// Point test with inclusive bounds, so a city exactly on the window edge counts as
        /// visible; unlike isAreaVisible it changes no flags.
        /// </summary>
        internal bool isPointVisible(City pTown)
        {
            if (m_xMin <= pTown.m_pointLocation.X && pTown.m_pointLocation.X <= m_xMax && m_yMin <= pTown.m_pointLocation.Y && pTown.m_pointLocation.Y <= m_yMax)
                return true;
            return false;
        }

        private bool isMapFileExtension(string strFilename)
        {
            if (strFilename == null || !File.Exists(strFilename))
                return false;

            // Compares the last three characters with "lcd" without regard to case, so "WORLD.LCD"
            // qualifies.
            return strFilename.Substring(strFilename.Length - 3).ToLower().Equals("lcd",System.StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Drag state: the distance last moved on each axis, the start point given to MapIntInit,
        /// and the last point seen.
        /// </summary>
        [NonSerialized]
        internal int m_iMapLastDistanceX;
        [NonSerialized]
        internal int m_iMapLastDistanceY;
        [NonSerialized]
        private PointInt m_pointMapStart = new PointInt(0,0);
        [NonSerialized]
        private PointInt m_pointLast = new PointInt(0,0);
        [NonSerialized]
        private int m_iLastCounter = 0;
        /// <summary>
        /// Measures the first step after MapIntInit from the start point and later steps from the
        /// previous point. Starting at X 100, calls at 110 and then 115 give distances of 10 and
        /// then 5. Axes whose apply flag is false keep their last distance.
        /// </summary>
        internal void AccumulateDistanceMoved(int X, bool applyX, int Y, bool applyY)
        {
            if (m_iLastCounter == 0)
            {
                if (applyX)
                    m_iMapLastDistanceX = X - m_pointMapStart.X;
                if (applyY)
                    m_iMapLastDistanceY = Y - m_pointMapStart.Y;
            }
            else
            {
                if (applyX)
                    m_iMapLastDistanceX = X - m_pointLast.X;
                if (applyY)
                    m_iMapLastDistanceY = Y - m_pointLast.Y;
            }
            m_pointLast.X = X;
            m_pointLast.Y = Y;
            m_iLastCounter++;
        }

        internal void MapIntInit(PointInt pointMapStart)
        {
            // A new drag starts here: resetting the counter makes the next accumulation measure
            // from this start point.
            m_pointMapStart = pointMapStart;
            m_iLastCounter = 0;
        }

        internal void MapIntStop()
        {
            // Zeroing the distances when the drag stops means no leftover movement is reported
            // afterwards.
            m_iMapLastDistanceX = 0;
            m_iMapLastDistanceY = 0;
        }

        #region serialize

        /// <summary>
        /// Releases layer items, options, backgrounds, label batches, tile layers, hover data and
        /// the render model when disposing. Key references are then nulled in both cases, so later
        /// use of the map finds null rather than disposed objects.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                //  clear layer memory
                ClearMap();

                #region clear list data

                if (m_arrayNames != null)
                    m_arrayNames.Clear();
                if (m_arrayArrayMapItemsModifiedXMin != null)
                {
                    foreach (List<PointFloat> arrayItems in m_arrayArrayMapItemsModifiedXMin)
                        arrayItems.Clear();
                }

                #endregion

                #region clear map definitions

                object[] items;
                if (m_arrayCitiesPosition != null)
                {
                    items = m_arrayCitiesPosition;
                    ExtensionsClass.DisposeArray(items);
                }
                // ClearMap has already set m_pListLayers to null by this point, so the array
                // passed here reflects that.
                items = m_pListLayers;
                ExtensionsClass.DisposeArray(items);

                //clear maplayers
                m_pListLayers = new MapLayer[0];
                if (m_cityOptions != null)
                    m_cityOptions.Dispose();
                if (m_landOptions != null)
                    m_landOptions.Dispose();
                if (m_lakeOptions != null)
                    m_lakeOptions.Dispose();
                if (m_riverOptions != null)
                    m_riverOptions.Dispose();
                if (m_roadOptions != null)
                    m_roadOptions.Dispose();
                if (m_otherOptions != null)
                    m_otherOptions.Dispose();

                //clear backgrounds
                if (m_listBackground != null)
                    ExtensionsClass.DisposeItems(m_listBackground);
                m_departedBackgrounds = null;

                //clear conversion list
                if(m_arrayConversion != null)
                    m_arrayConversion.Clear();

                //clear label datas
                if (m_arrayBatchTextRender != null)
                    ExtensionsClass.DisposeItems(m_arrayBatchTextRender);
                if (m_arrayBatchTextRender2 != null)
                    ExtensionsClass.DisposeItems(m_arrayBatchTextRender2);
                #endregion

                //dispose tile layers
                ExtensionsClass.DisposeItems(m_listTileLayers);
                if (m_listTileLayerCache != null)
                    ExtensionsClass.DisposeItems(m_listTileLayerCache);

                //dispose mouse over data
                if (m_layerMouseOver != null)
                    m_layerMouseOver.Dispose();
                if (m_objMouseOver != null)
                    m_objMouseOver.Dispose();

                //clear rendering engine 3D model data
                if(m_chartRenderOptimizationModelHandle >= 0 && m_chart != null)
                    ExtensionsClass.ReleaseModel(m_chart, ref m_chartRenderOptimizationModelHandle);
            }

            // These references are dropped even when not disposing, so a finalizer path also
            // leaves no options, axes or view reachable.
            m_lakeOptions = null;
            m_landOptions = null;
            m_header = null;
            m_layerMouseOver = null;
            m_objMouseOver = null;
            m_otherOptions = null;
            m_view = null;
            m_riverOptions = null;
            m_roadOptions = null;
            m_chartRenderOptimizationModelHandle = -1;
            m_axisX = null;
            m_axisY = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Marks the map for redraw and, on the first call that asks for an image update, releases
        /// rendering resources. The non-short-circuit &amp; evaluates both flags, with the same
        /// result as &amp;&amp; here.
        /// </summary>
        internal void Clear(bool updateImage = false)
        {
            m_bUpdateImage = updateImage;
            if (!m_bClear & updateImage)
                ClearResource();
            // update rendering
            m_bClear = true;
            m_bUpdateRequired = true;
        }

        /// <summary>
        /// clear resource
        /// </summary>
        internal void ClearResource()
        {
            // Releases GPU-side data: the render model, resources held by layers, tile layers and
            // options, and background textures when Clear asked for an image update. Cities are
            // then invalidated so their references are rebuilt.
            bool bResourcePhase = m_bUpdateImage;

            if (0 <= m_chartRenderOptimizationModelHandle)
            {
                //release model handle
                ExtensionsClass.ReleaseModel(m_chart, ref m_chartRenderOptimizationModelHandle);
            }
            ExtensionsClass.ReleaseResources(m_pListLayers);
            ExtensionsClass.ReleaseResources(m_listTileLayers);

            if (m_landOptions != null)
                m_landOptions.ReleaseResources();
            if (m_lakeOptions != null)
                m_lakeOptions.ReleaseResources();
            if (m_otherOptions != null)
                m_otherOptions.ReleaseResources();
            
            #region resource clearing

            // Each background's texture id is reset to -1 even without a rendering engine, so the
            // texture is recreated on the next draw.
            if (bResourcePhase )
            {
                //dispose texture memory for background images
                Arction.RenderingEngine.RenderingEngineBase re = m_chart != null && m_chart.m_rd is Arction.RenderingEngine.RenderingEngineBase ? m_chart.m_rd as Arction.RenderingEngine.RenderingEngineBase : null;
                foreach(MapBackground bg in m_listBackground)
                {
                    if(re != null)
                        re.DisposeTexture(bg.m_serieId);
                    bg.m_serieId = -1;
                }
            }

            #endregion

            // Cities hold references into released resources, so they are all flagged to rebuild
            // them.
            InvalidateCities();
           
            m_bUpdateRequired = true;
            // Flagging the chart extent makes the chart recompute its layout along with the map
            // redraw.
            if (m_chart != null)
                m_chart.m_bChartExtentIsUpdated = true;
        }

        /// <summary>
        /// Frees item drawing data layer by layer, then drops the layers, cities and label
        /// references, and resets the background snapshot so RefreshBackgrounds takes a new one.
        /// </summary>
        private void ClearMap()
        {
            // clear map layer definition
            if (m_pListLayers != null)
            {
                foreach (MapLayer layer in m_pListLayers)
                {
                    if (layer != null && layer.m_aMapItems != null)
                    {
                        foreach (MapItem mapItem in layer.m_aMapItems)
                        {
                            // Every item goes through ClearMapItem, which disposes its drawing
                            // data and detaches it from its layer before the array is dropped.
                            ClearMapItem(mapItem);
                        }
                        layer.m_aMapItems = null;
                    }
                }
                m_pListLayers = null;
            }

            // clear city location definition
            if (m_arrayCitiesPosition != null)
            {
                foreach (City city in m_arrayCitiesPosition)
                {
                    // City value dictionaries are emptied before the array is dropped, so any
                    // outside reference to a city finds no leftover values.
                    city.m_dictValues.Clear();
                }
                m_arrayCitiesPosition = null;
            }

            // clear rendering label data
            if (m_arrayBatchTextRender != null)
            {
                foreach(var item in m_arrayBatchTextRender)
                {
                    // Object and font references are cut before the list is cleared, so outside
                    // references to these entries do not keep fonts or items reachable.
                    item.m_objectRelated = null;
                    item.m_font = null;
                }
                m_arrayBatchTextRender.Clear();
            }
            if (m_arrayBatchTextRender2 != null)
            {
                foreach (var item in m_arrayBatchTextRender2)
                {
                    item.m_objectRelated = null;
                    item.m_font = null;
                }
                m_arrayBatchTextRender2.Clear();
            }

            m_departedBackgrounds = null;
        }

        /// <summary>
        /// clear map item specific resource
        /// </summary>
        /// <param name="pItem"></param>
        internal void ClearMapItem(MapItem pItem)
        {
            // Disposes and nulls the drawing data of regions and lines, empties the value
            // collections of regions and cities, and finally detaches the item from its owner.
            if (pItem is Region)
            {
                Region pRegion = pItem as Region;
                if (pRegion.m_fillArea != null)
                {
                    pRegion.m_fillArea.Dispose();
                    pRegion.m_fillArea = null;
                }
                DrawData.Dispose(pRegion.m_drawDataFill);
                DrawData.Dispose(pRegion.m_drawDataFillAndLine);
                DrawData.Dispose(pRegion.m_drawDataLine);
                pRegion.m_drawDataFill = null;
                pRegion.m_drawDataFillAndLine = null;
                pRegion.m_drawDataLine = null;
                pRegion.m_arrayGradientBrush = null;
                pRegion.m_arrayTextureBrush = null;
                pRegion.m_arrayPointAbove.Clear();
                pRegion.m_dictValues.Clear();
            }
            else if (pItem is Line)
            {
                ((Line)pItem).m_drawDataLine = null;
                ((Line)pItem).m_drawDataGlow = null;
                ((Line)pItem).m_drawDataShadow = null;

                Line pLine = pItem as Line;
                DrawData.Dispose(pLine.m_drawData);
                pLine.m_drawData = null;
            }
            else if (pItem is City)
            {
                ((City)pItem).m_dictValues.Clear();
            }
            // Every item is detached, whatever its type, so notifications from a cleared item no
            // longer reach the map.
            pItem.SetOwner(null);
        }

        /// <summary>
        /// Mark city references to be updated.
        /// </summary>
        internal void InvalidateCities()
        {
            // Sets m_bUpdateRefNeeded on every city; nothing happens when no city array exists.
            if (m_arrayCitiesPosition != null)
            {
                for (int i = m_arrayCitiesPosition.Length, j = 0; j < i; j++)
                    m_arrayCitiesPosition[j].m_bUpdateRefNeeded = true;
            }
        }

        /// <summary>
        /// Rebuilds the non-serialized state: a new header, no render model, whole-globe extents,
        /// an empty tile cache and a fresh scan of the map folder, since none of these were stored.
        /// </summary>
        [OnDeserialized]
        public void OnDeserialized(StreamingContext context)
        {
            m_header = new MapHeader();
            m_chartRenderOptimizationModelHandle = -1;

            m_xMin = -180;
            m_xMax = +180;
            m_yMin = -90;
            m_yMax = +90;

            m_xMinTotal = -180;
            m_xMaxTotal = +180;
            m_yMaxTotal = +90;
            m_yMinTotal = -90;

            m_listTileLayerCache = new List<TileLayer>();
            
            //arrange names from loaded map. cant rely on serialization of static variables.
            m_arrayNames = GetMapList();
        }

        public override string ToString()
        {
            return "";
        }
        #endregion

        #region Tile disk caching funcs

        /// <summary>
        /// Clear the tile memory cache.
        /// </summary>
        public void ClearTileCacheFolder()
        {
            // For each tile layer, removes cached tile files under that layer's own cache folder
            // through deletefiles; folders that do not exist are skipped.
            foreach (TileLayer tilelayer in m_listTileLayers)
            {
                string tilecache = tilelayer.m_tileDiskCache.m_strTileDiskCacheFolder;
                if (Directory.Exists(tilecache))
                {
                    deletefiles(tilecache);
                }

            }
        }

        internal Tuple<string, string, string> getTilesetCopyrights()
        {
            if (m_listTileLayers != null && 0 < m_listTileLayers.Count)
            {
                List<TileDataSet.TileSetInfo> data = new List<TileDataSet.TileSetInfo>();
                List<string> tilesAndMapServers = new List<string>();
                foreach (TileLayer layer in m_listTileLayers)
                {
                    foreach (TileDataSet.TileSetInfo info in layer.GetTileSetInformationArray())
                    {
                        if (!String.IsNullOrEmpty(info.tileServer) && !tilesAndMapServers.Contains(info.tileServer))
                        {
                            data.Add(info);
                            tilesAndMapServers.Add(info.tileServer);
                        }
                    }
                }

                if (0 < data.Count)
                {
                    string card = @"- " + data[0].tileServer;
                    string url = data[0].serverUrl;
                    string copyr = data[0].copyright;
                    for (int i = 1; i < data.Count; i++)
                    {
                        card += "\r\n- " + data[i].tileServer;
                        url += "\r\n" + data[i].serverUrl;
                        if (!String.IsNullOrEmpty(data[i].copyright))
                            copyr += "\r\n" + data[i].copyright;
                    }
                    return new Tuple<string, string, string>(card, url, copyr);
                }
            }
            return new Tuple<string, string, string>("not available", "not available", "not available");
        }

        /// <summary>
        /// Passes the current axis ranges and plot size in pixels to every visible tile layer. It
        /// returns false when there is no view or the plot or either axis span is not positive; it
        /// returns true otherwise, including when an axis could not be bound.
        /// </summary>
        internal bool AccumulateTileDataTotals(int Width, int Height)
        {
            if (m_view == null)
                return false;
            Arction.WinForms.Charting.Axes.AxisX axisX = m_axisX;
            Arction.WinForms.Charting.Axes.AxisY axisY = m_axisY;
            // Missing axes are bound from the stored indexes when those indexes are in range, and
            // the cached fields are filled too.
            if (axisX == null && m_view.m_listXAxes != null && 0 <= m_iXAxisIndex && m_iXAxisIndex < m_view.m_listXAxes.Count)
            {
                axisX = m_axisX = m_view.m_listXAxes[m_iXAxisIndex];
            }
            if (axisY == null && m_view.m_listYAxes != null && 0 <= m_iYAxisIndex && m_iYAxisIndex < m_view.m_listYAxes.Count)
            {
                axisY = m_axisY = m_view.m_listYAxes[m_iYAxisIndex];
            }

            // export axes parameters
            if (axisX != null && axisY != null)
            {
                // The plot size excludes the margins: an 800-pixel-wide chart with margins of 40
                // and 60 leaves 700 pixels for tiles.
                int w = Width - m_view.m_iMarginLeft - m_view.m_iMarginRight;
                int h = Height - m_view.m_iMarginTop - m_view.m_iMarginBottom;
                double axisWidth = (axisX.m_dMaximum - axisX.m_dMinimum);
                double axisHeight = (axisY.m_dMaximum - axisY.m_dMinimum);
                double yMax = (axisY.m_dMaximum);
                double xMin = (axisX.m_dMinimum);

                if (w < 1 || h < 1 || axisWidth <= 0 || axisHeight <= 0)
                {
                    return false;
                }

                // update tile data
                foreach (TileLayer tilelayer in m_listTileLayers)
                {
                    // Hidden tile layers keep their old tile data.
                    if (tilelayer.m_bVisible)
                    {
                        tilelayer.UpdateTileData(yMax, xMin, axisHeight, axisWidth, w, h);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// True when any tile layer must clear or keep its tile set, or still has downloads queued;
        /// without tile layers it is false.
        /// </summary>
        internal bool TileUpdateNeeded
        {
            get
            {
                bool mustUpdate = false;
                if (m_listTileLayers != null)
                {
                    foreach (TileLayer tilelayer in m_listTileLayers)
                    {
                        mustUpdate |= tilelayer.m_TileSetModifState == TileLayer.TileSetModifiedStateEnum.MustClear || tilelayer.m_TileSetModifState == TileLayer.TileSetModifiedStateEnum.MustKeep || 0 < tilelayer.m_iDownloadQueueCount;
                    }
                }
                return mustUpdate;
            }
        }

        /// <summary>
        /// Deletes tile cache files (*.cache and *.cache_properties) in a folder and its
        /// subfolders, then the folder itself once it is empty. Each single delete is best effort
        /// and its errors are ignored.
        /// </summary>
        private void deletefiles(string path)
        {
            if (!Directory.Exists(path))
                return;

            // remove all files in this directory
            string[] arrayFile;
            string[] arrayDir;
            try
            {
                // If either listing throws, the folder is left untouched.
                arrayFile = Directory.GetFiles(path, "*.cache");
                arrayDir = Directory.GetFiles(path, "*.cache_properties");
            }
            catch
            {
                return;
            }

            foreach (string item in arrayFile)
            {
                try
                {
                    ChartTools.DeleteFile(item);
                }
                catch
                {
                    
                }                    
            }

            foreach (string item in arrayDir)
            {
                try
                {
                    ChartTools.DeleteFile(item);
                }
                catch
                {
                    
                }                    
            }
            
            // remove all folders in this directory
            string[] arrayItem = null;
            try
            {
                arrayItem = Directory.GetDirectories(path);
            }
            catch
            {
                return;
            }

            // Subfolders are processed first, so they can be removed before the emptiness check on
            // this folder.
            foreach (string item in arrayItem)
            {
                deletefiles(item);
            }

            try
            {
                // A fixed "tsgd" file is also removed from each folder, ignoring errors.
                ChartTools.DeleteFile(path + @"\tsgd");
            }
            catch 
            {
                
            }

            // this folder must be empty now, check is any files found
            int arrayFileLength = Directory.GetFiles(path).Length;
            int arrayItemLength = Directory.GetDirectories(path).Length;
            // The folder is removed only when nothing is left in it, so files other than cache
            // files keep it in place.
            if (arrayFileLength == 0 && arrayItemLength == 0)
            {
                // delete folder if is empty in this stage
                try
                {
                    Directory.Delete(path);
                }
                catch
                {
                }
            }
        }

        #endregion
        #region Update functions

        /// <summary>
        /// Keeps a snapshot of the background references. When the snapshot is missing, has another
        /// length, or differs in any slot, it is refreshed, and both the map and the chart extent
        /// are flagged for redraw.
        /// </summary>
        internal void RefreshBackgrounds()
        {
            if (m_departedBackgrounds == null && 0 < m_listBackground.Count)
            {
                m_chart.m_bChartExtentIsUpdated = true;
                m_bUpdateRequired = true;
                
                m_departedBackgrounds = new MapBackground[m_listBackground.Count];
                for(int i = 0; i < m_listBackground.Count; i++)
                {
                    m_departedBackgrounds[i] = m_listBackground[i];
                }
            }
            else if (m_departedBackgrounds == null || m_departedBackgrounds.Length != m_listBackground.Count)
            {
                // A change in the number of backgrounds retakes the whole snapshot.
                m_chart.m_bChartExtentIsUpdated = true;
                m_bUpdateRequired = true;
                
                m_departedBackgrounds = new MapBackground[m_listBackground.Count];
                for(int i = 0; i < m_listBackground.Count; i++)
                {
                    m_departedBackgrounds[i] = m_listBackground[i];
                }
            }
            else
            {
                // With an empty list and an empty snapshot there is nothing to compare.
                if (m_listBackground.Count < 1)
                    return;
                // The scan stops at the first slot that differs, then recopies every slot, so
                // several replaced backgrounds still cause only one redraw flag.
                bool hasRef = false;
                for (int i = 0; i < m_departedBackgrounds.Length; i++)
                {
                    if (m_departedBackgrounds[i] != m_listBackground[i])
                    {
                        m_departedBackgrounds[i] = m_listBackground[i];
                        m_chart.m_bChartExtentIsUpdated = true;
                        m_bUpdateRequired = true;
                        hasRef = true;
                        break;
                    }
                }
                if (hasRef)
                {
                    for (int i = 0; i < m_departedBackgrounds.Length; i++)
                    {
                        m_departedBackgrounds[i] = m_listBackground[i];
                    }
                }
            }
        }

        /// <summary>
        /// Adds a redraw flag to changes that come from layers, items, the background list or any
        /// options object, then forwards every change with the map itself as sender.
        /// </summary>
        internal override void NotifyChange(object sender, object prod, uint option, string info)
        {
            if (prod is MapLayer || sender is MapItem)
            {
                option |= 16384u;
            }
            else if(sender == m_listBackground || sender == m_cityOptions || sender == m_landOptions ||
                sender == m_lakeOptions || sender == m_riverOptions || sender == m_roadOptions || sender == m_otherOptions)
            {
                option |= 16384u;
            }

            // The map replaces the original sender with itself, so the chart sees every map change
            // as coming from the map.
            base.NotifyChange(this, prod, option, info);
        }

        /// <summary>
        /// Attaches the map to a new owner. It rebinds the axes by stored index, falling back to 0
        /// when out of range, recreates any missing options, re-owns children, replays pending
        /// imports and raises the update flag when anything changed.
        /// </summary>
        internal override bool SetOwner(IChartNodeInt owner)
        {
            bool arrangable = base.SetOwner(owner);
            if (arrangable)
            {
                m_view = m_ownerView as Views.ViewXY.ViewXY;
                // An index past the end of the axis list falls back to 0: index 2 with one Y axis
                // binds axis 0 and stores 0.
                if (m_view.m_listYAxes != null && m_view.m_listYAxes.Count > 0)
                {
                    if (m_view.m_listYAxes.Count <= m_iYAxisIndex)
                        m_iYAxisIndex = 0; 
                    m_axisY = m_view.m_listYAxes[m_iYAxisIndex];
                }
                if (m_view.m_listXAxes != null && m_view.m_listXAxes.Count > 0)
                {
                    if (m_view.m_listXAxes.Count <= m_iXAxisIndex)
                        m_iXAxisIndex = 0; 
                    m_axisX = m_view.m_listXAxes[m_iXAxisIndex];
                }
            }

            // Options lost in deserialization come back as plain objects, without the colours and
            // fonts the Initialize methods set.
            if (m_cityOptions == null)
                m_cityOptions = new CityOptions(this);
            if (m_landOptions == null)
                m_landOptions = new RegionOptions(this);
            if (m_lakeOptions == null)
                m_lakeOptions = new RegionOptions(this);
            if (m_riverOptions == null)
                m_riverOptions = new LineOptions(this);
            if (m_roadOptions == null)
                m_roadOptions = new LineOptions(this);
            if (m_otherOptions == null)
                m_otherOptions = new RegionOptions(this);
            // The |= keeps the result true if the map or any child reports a change.
            arrangable |= m_cityOptions.SetOwner(this);
            arrangable |= m_landOptions.SetOwner(this);
            arrangable |= m_lakeOptions.SetOwner(this);
            arrangable |= m_riverOptions.SetOwner(this);
            arrangable |= m_roadOptions.SetOwner(this);
            arrangable |= m_otherOptions.SetOwner(this);

            if (m_listBackground != null)
            {
                foreach (MapBackground background in m_listBackground)
                {
                    arrangable |= background.SetOwner(this);
                }
            }
            
            // The queue is created on first ownership; when one already exists, pending imports
            // are applied at once.
            if (m_arrayConversion == null)
            {
                m_arrayConversion = new List<ConversionItem>();
            }
            else if (0 < m_arrayConversion.Count)
            {
                ConvertMapLayerData();
            }

            // Loaded layers are re-owned so their notifications reach this map under the new
            // owner.
            if (m_pListLayers != null)
            {
                for (int i = m_pListLayers.Length, j = 0; j < i; j++)
                {
                    m_pListLayers[j].SetOwner(this);
                }
            }

            if (m_listTileLayers != null )
            {
                foreach(TileLayer layer in m_listTileLayers)
                {
                    arrangable |= layer.SetOwner(this);
                }
            }
            // OR-ing keeps an update request that was already pending; a change reported by any
            // node here adds a new one.
            m_bUpdateRequired |= arrangable;
            return arrangable;
        }

        #endregion

    }
}

/*
 * Fetches map tiles for a longitude/latitude view on a pool of Tile_Worker threads, keeps them in
 * hashtables keyed by tile index and zoom level, and draws them as textures or GDI images aligned
 * to the owning map's X and Y axes. RequestTiles and StartRequests turn view bounds into a zoom
 * level and a tile index range, then enqueue Tile objects round robin across the workers. Workers
 * report back through OnTileLoaded and OnTileFetchFailed, which update counters and start a
 * UI-thread refresh timer; its tick calls NotifyChange, and the owner's redraw then calls Draw. A
 * RequestState guarded by m_stateLock coordinates these threads: bounds that arrive while a
 * request is running are stored as pending and replayed by a one-second check timer or by the last
 * tile load. Initialize must run before any request, because it creates the lock, collections,
 * workers and timers that the other methods use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.TypeConverters;

#pragma warning disable 1591

namespace Arction.WinForms.Charting.Maps
{
    /// <summary>
    /// Holds the serialized settings of one tile layer plus non-serialized runtime state: tile
    /// tables, worker threads, timers, and the current and pending view bounds. The formatter does
    /// not restore NonSerialized fields, so OnDeserialized reassigns the ones whose defaults
    /// matter.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Map tile layer. Get image to front or back of map.")]
    public class TileLayer : ChartNode, IDDContainer
    {
        # region To be serialized, but without default value

        /// <summary>
        /// Created by Initialize when null and disposed in Dispose.
        /// </summary>
        internal BingOptions m_bingOptions = null;

        // map provider
        internal MapProvider m_mapProvider = MapProvider.HERE;

        // layer type
        internal LayerType m_layerType = LayerType.Street;

        /// <summary>
        /// Set while NotifyChange runs, so a nested or concurrent call returns at once instead of
        /// notifying the owner twice. It is only read and written under m_oIsInCPC.
        /// </summary>
        private bool m_bIsInCPC;

        # endregion

        #region To be serialized, using default value

        /// <summary>
        /// 255 means opaque. DrawTileImage skips the alpha adjustment only at this value; any other
        /// value makes it build an adjusted copy of each tile image before drawing.
        /// </summary>
        internal int m_iAlphaLevel = 255;

        /// <summary>
        /// Stored and exposed through AboveVectorMap; setting it here only triggers NotifyChange.
        /// </summary>
        internal bool m_bAboveVectorMap = true;

        // max zoom level
        internal int m_iMaxZoomLevel = 20;

        // visible or not
        internal bool m_bVisible = true;

        // cache or not
        internal bool m_bCacheImages = true;

        // Here api key.
        internal string m_strHEREApiKey = "";

        /// <summary>
        /// Exposed through HEREUseProduction. Changing it notifies the owner but does not reset the
        /// tiles, unlike HEREApiKey.
        /// </summary>
        internal bool m_bHEREUseProduction = true;

        /// <summary>
        /// Lock object for m_bIsInCPC. It is NonSerialized, so the constructor and OnDeserialized
        /// both create it again.
        /// </summary>
        [NonSerialized]
        private object m_oIsInCPC = new object();

        #endregion

        #region Not to be serialized

        // 'file system missing tile'
        [NonSerialized]
        internal Arction.RenderingDefinitions.IBitmapData m_missingTileImage = ExtensionsClass.ToBitmapData(ChartTools.ImageFromResource("Tiles.fileSystemMissingTileNormal.png", System.Reflection.Assembly.GetExecutingAssembly()));

        // Interval to refresh the view while tiles are loading, in ms.
        [NonSerialized]
        internal int m_refreshIntervalMs = 2000;

        // count
        [NonSerialized]
        internal int m_cacheFetchCount = 0;

        /// <summary>
        /// Exposed read-only through ServerCallCount; like m_cacheFetchCount, no code in this class
        /// changes it.
        /// </summary>
        [NonSerialized]
        internal int m_serverCallCount = 0;

        /// <summary>
        /// The Map this layer belongs to. It is set by the Map constructor or by UpdateOwner and
        /// cleared by Dispose and OnDeserialized. Draw, NotifyChange and the refresh-timer helpers
        /// return early while it is null.
        /// </summary>
        [NonSerialized]
        internal Map m_owner = null;

        /// <summary>
        /// Request state shared by the UI thread, the check-timer thread and worker callbacks; most
        /// reads and writes go through m_stateLock.
        /// </summary>
        [NonSerialized]
        internal RequestState m_state = RequestState.Idle;

        /// <summary>
        ///  Default thread lock object
        /// </summary>
        [NonSerialized]
        private object m_stateLock = null;

        /// <summary>
        /// Tiles of the current zoom level, keyed by the long from Tile.GetKey(x, y, zoom). The
        /// hashtable object itself is also the lock for changes to both this table and
        /// m_cachedTiles.
        /// </summary>
        [NonSerialized]
        internal System.Collections.Hashtable m_tiles = null;

        /// <summary>
        /// Tiles from the last view in which every tile was present and current. Draw paints them
        /// underneath while some tile of the current view is still missing. Draw replaces the table
        /// as a whole and records its range in the m_cache fields.
        /// </summary>
        [NonSerialized]
        private System.Collections.Hashtable m_cachedTiles = null;

        /// <summary>
        /// Starts at 1; NextServer keeps it within 1 to 4.
        /// </summary>
        [NonSerialized]
        internal int m_serverIndex = 1;

        /// <summary>
        /// Tile counts of the range requested at the last zoom change. Draw returns without drawing
        /// while either count is zero or less, so nothing appears until StartRequests has handled a
        /// zoom change.
        /// </summary>
        [NonSerialized]
        private int m_requestedTilesX = 0;

        [NonSerialized]
        private int m_requestedTilesY = 0;

        /// <summary>
        /// Bounds stored by RequestTiles while a request is in progress. OnCheckTimer and
        /// OnTileLoaded pass them back into RequestTiles once the layer becomes idle.
        /// </summary>
        [NonSerialized]
        private double m_pendingTop = 0;

        [NonSerialized]
        private double m_pendingLeft = 0;

        [NonSerialized]
        private double m_pendingHeight = 0;

        [NonSerialized]
        private double m_pendingWidth = 0;

        [NonSerialized]
        private double m_pendingWidthPx = 0;

        [NonSerialized]
        private double m_pendingHeightPx = 0;

        /// <summary>
        /// Bounds of the last started request, set by StartRequests. Draw, RemoveNonvisibleTiles
        /// and GetCurrentTiles derive tile ranges from them, and RequestTiles compares against them
        /// to skip repeated calls for the same view.
        /// </summary>
        [NonSerialized]
        internal double m_viewTop = 0;

        [NonSerialized]
        internal double m_viewLeft = 0;

        [NonSerialized]
        internal double m_viewHeight = 0;

        [NonSerialized]
        internal double m_viewWidth = 0;

        [NonSerialized]
        private double m_viewWidthPx = 0;

        [NonSerialized]
        private double m_viewHeightPx = 0;

        /// <summary>
        /// Zoom level and tile index range [begin, end) of m_cachedTiles, recorded by Draw when it
        /// replaces the cache. Draw iterates this range when painting cached tiles.
        /// </summary>
        [NonSerialized]
        private int m_cacheZoomLevel = 0;

        [NonSerialized]
        private int m_cacheBeginX = 0;

        [NonSerialized]
        private int m_cacheBeginY = 0;

        [NonSerialized]
        private int m_cacheEndX = 0;

        [NonSerialized]
        private int m_cacheEndY = 0;

        /// <summary>
        ///  Last begin tile index X.
        /// </summary>
        [NonSerialized]
        private int m_lastBeginX = -1000;

        /// <summary>
        ///  Last begin tile index Y.
        /// </summary>
        [NonSerialized]
        private int m_lastBeginY = -1000;

        /// <summary>
        ///  Last Zoom Level
        /// </summary>
        [NonSerialized]
        private int m_lastZoomLevel = -1;

        /// <summary>
        /// Number of tiles still expected for the current batch. OnTileLoaded decrements it and
        /// treats reaching zero as the end of the batch.
        /// </summary>
        [NonSerialized]
        internal int m_pendingRequestCount = 0;

        /// <summary>
        ///  Last update interval in ms;
        /// </summary>
        [NonSerialized]
        private int m_updateIntervalMs = 1000;

        /// <summary>
        /// Thread-pool timer that fires at once and then every 1000 ms to call OnCheckTimer. It is
        /// disposed when nothing is pending, and recreated by RestartCheckTimer or OnTileLoaded.
        /// </summary>
        [NonSerialized]
        private System.Threading.Timer m_checkTimer = null;

        /// <summary>
        /// WinForms timer that ticks on the UI thread; its tick calls NotifyChange so the owner
        /// redraws with newly loaded tiles. It must be started and stopped on the UI thread, which
        /// StartRefreshTimer and StopRefreshTimer arrange.
        /// </summary>
        [NonSerialized]
        private System.Windows.Forms.Timer m_refreshTimer = null;

        /// <summary>
        /// Measures time since the current batch started or since the last progress redraw;
        /// OnTileLoaded compares it against m_refreshIntervalMs.
        /// </summary>
        [NonSerialized]
        private Stopwatch m_requestStopwatch = null;

        /// <summary>
        ///  Number of degrees that is ~20037508.34 meters.
        /// </summary>
        [NonSerialized]
        private double m_maxLatitude = MathRoutines.RadiansAsDegrees(Math.Atan(Math.Sinh(Math.PI)));

        /// <summary>
        /// Time stamp given to every Tile of the latest batch; Draw also uses it for the
        /// placeholder tiles it creates.
        /// </summary>
        [NonSerialized]
        private DateTime m_requestTime = new DateTime(0L);

        /// <summary>
        /// One Tile_Worker per thread, created by Initialize; Tile.WorkerIndex indexes into this
        /// array.
        /// </summary>
        [NonSerialized]
        private Tile_Worker[] m_workers = null;

        /// <summary>
        /// Number of workers that receive tiles; the round-robin index is taken modulo this count.
        /// ResetTiles may lower it to 1, and NotifyChange restores it to m_workerCount.
        /// </summary>
        [NonSerialized]
        private int m_activeWorkerCount = 0;

        /// <summary>
        /// Worker that receives the next enqueued tile. It advances round robin: with 3 active
        /// workers the sequence is 0, 1, 2, 0.
        /// </summary>
        [NonSerialized]
        private int m_nextWorkerIndex = 0;

        /// <summary>
        /// Length of m_workers and the upper bound for m_activeWorkerCount.
        /// </summary>
        [NonSerialized]
        private int m_workerCount = 0;

        /// <summary>
        ///  Texture indices to be removed.
        /// </summary>
        [NonSerialized]
        private List<int> m_texturesToRemove = null;

        /// <summary>
        ///  Tiles outside the view should be removed.
        /// </summary>
        [NonSerialized]
        private bool m_removeNonvisibleTiles = false;

        /// <summary>
        ///  Double-check: Timer refresh in progress?
        /// </summary>
        [NonSerialized]
        private bool m_refreshInProgress = false;

        /// <summary>
        ///  Tile count in the view.
        /// </summary>
        [NonSerialized]
        private int m_visibleTileCount = 0;

        /// <summary>
        /// Zoom level chosen by the last StartRequests call. It is kept between 5 and
        /// m_iMaxZoomLevel, except that a maximum below 5 wins.
        /// </summary>
        [NonSerialized]
        internal int m_zoomLevel = 0;

        /// <summary>
        /// Created lazily by GetCurrentTiles and reset to null after deserialization.
        /// </summary>
        [NonSerialized]
        private TileGrid m_tileGrid = null;

        #endregion

        #region Public functions

        /// <summary>
        /// Default
        /// </summary>
        public TileLayer()
        {
            // Initialize

            Initialize();
        }

        /// <summary>
        /// Create new tile layer.
        /// </summary>
        /// <param name="owner"> Owner of the tile layer </param>
        public TileLayer(Map owner)
            : base(owner)
        {
            // Same defaults as the field initializers, assigned again before the owner is stored
            // and Initialize runs.
            m_iAlphaLevel = 255;
            m_bAboveVectorMap = true;
            m_iMaxZoomLevel = 20;
            m_bVisible = true;
            m_bCacheImages = true;
            m_strHEREApiKey = "";
            m_bHEREUseProduction = true;

            m_missingTileImage = ExtensionsClass.ToBitmapData(ChartTools.ImageFromResource("Tiles.fileSystemMissingTileNormal.png", System.Reflection.Assembly.GetExecutingAssembly()));

            m_refreshIntervalMs = 2000;
            m_serverIndex = 1;

            m_lastBeginX = -1000;

            m_lastBeginY = -1000;

            m_lastZoomLevel = -1;

            m_updateIntervalMs = 1000;

            // atan(sinh(pi)) in degrees is about 85.0511, the latitude at which the Web Mercator
            // projection is cut off so that the world map is square.
            m_maxLatitude = MathRoutines.RadiansAsDegrees(Math.Atan(Math.Sinh(Math.PI)));

            m_oIsInCPC = new object();

            // Initialize ends with UpdateOwner(this), which never assigns m_owner for the layer
            // itself, so the owner has to be stored here first.
            m_owner = owner;

            // Initialize

            Initialize();
        }

        /// <summary>
        /// Dispose this object.
        /// </summary>
        /// <param name="disposing"> Dispose this object </param>
        protected override void Dispose(bool disposing)
        {
            // Managed cleanup runs only when disposing; the references below are cleared in both
            // cases before the base class finishes.
            if (disposing)
            {
                // Dispose textures or requests
                FreeDrawData(FreeDrawDataType.Dispose);

                // Kill timer
                if (this.m_refreshTimer != null)
                {
                    // The timer is stopped and its handler removed before disposal, so no further
                    // tick reaches OnRefreshTimerTick.
                    this.m_refreshTimer.Stop();
                    this.m_refreshTimer.Tick -= new EventHandler(OnRefreshTimerTick);

                    this.m_refreshTimer.Dispose();
                    this.m_refreshTimer = null;
                }

                // Kill timer
                if (this.m_checkTimer != null)
                {
                    // Disposing the threading timer stops new OnCheckTimer callbacks from being
                    // scheduled. A callback already running can still finish, which is why
                    // OnCheckTimer copies m_stateLock to a local and checks it for null.
                    this.m_checkTimer.Dispose();
                    this.m_checkTimer = null;
                }

                // Delete worker threads
                if (this.m_workers != null)
                {
                    var count = this.m_workers.Length;
                    for (var index = 0; index < count; ++index)
                    {
                        if (this.m_workers[index] != null)
                        {
                            // Each worker is told to terminate and to cancel its queued tiles
                            // before its slot is cleared.
                            this.m_workers[index].Terminate();
                            this.m_workers[index].CancelAll();
                            this.m_workers[index] = null;
                        }
                    }
                }

                // Delete tiles
                if (this.m_tiles != null)
                {
                    // Tiles that implement IDisposable are disposed; any other entries are only
                    // dropped by Clear.
                    foreach (DictionaryEntry entry in this.m_tiles)
                    {
                        var disposable = entry.Value as IDisposable;
                        if (disposable != null) disposable.Dispose();
                    }
                    this.m_tiles.Clear();
                }

                // Delete cache tiles
                if (this.m_cachedTiles != null)
                {
                    foreach (DictionaryEntry entry in this.m_cachedTiles)
                    {
                        var disposable = entry.Value as IDisposable;
                        if (disposable != null) disposable.Dispose();
                    }
                    this.m_cachedTiles.Clear();
                }

                // Remove from collection
                if (this.m_owner != null && this.m_owner.m_tileLayers != null)
                    this.m_owner.m_tileLayers.Remove(this);

                // Remove textures
                if (this.m_texturesToRemove != null)
                {
                    // Queued texture indices are freed through the owner's chart here, while
                    // m_owner is still set; it is cleared below. Negative indices are skipped, and
                    // -1 is what Draw treats as a tile without a texture.
                    while (this.m_texturesToRemove.Count > 0)
                    {
                        var index = this.m_texturesToRemove[0];
                        if (0 <= index)
                            ExtensionsClass.FreeTexture(this.m_owner.OwnerView.OwnerChart, ref index);
                        this.m_texturesToRemove.RemoveAt(0);
                    }
                }
                if (this.m_bingOptions != null) this.m_bingOptions.Dispose();

                // Initialize subscribed this handler to the process-wide event; removing it lets
                // the AppDomain drop its reference to this layer.
                AppDomain.CurrentDomain.UnhandledException -= OnUnhandledException;
            }

            // Cleared even when not disposing. A null m_stateLock is what makes a late
            // OnCheckTimer callback return early.
            this.m_owner = null;
            this.m_workers = null;
            this.m_oIsInCPC = null;

            this.m_requestStopwatch = null;

            this.m_stateLock = null;

            this.m_bingOptions = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Explicit IDDContainer implementation: the texture of every tile in both the current and
        /// cached tables is freed.
        /// </summary>
        void IDDContainer.FreeDrawData()
        {
            FreeDrawData(FreeDrawDataType.Release);
        }

        /// <summary>
        ///  Free request to be aborted or unallocate texture from card.
        /// </summary>
        /// <param name="type">  </param>
        internal void FreeDrawData(FreeDrawDataType type)
        {
            // Only textures are released here; the tiles stay in both tables.
            foreach (Tile tile in this.m_tiles.Values)
            {
                tile.FreeTexture();
            }
            foreach (Tile tile in this.m_cachedTiles.Values)
            {
                tile.FreeTexture();
            }
        }

        /// <summary>
        /// Drops every current and cached tile after a change that invalidates them, such as a new
        /// layer type or API key. It then notifies the owner so the following redraw can queue
        /// fresh requests.
        /// </summary>
        private void ResetTiles()
        {
            RemoveTiles(this.m_tiles);

            // Setting the last zoom level to -1 makes the next StartRequests treat the view as a
            // zoom change and request every tile in range.
            this.m_lastZoomLevel = -1;

            // Create new tile collection
            this.m_state = RequestState.Idle;

            // Layer types other than Street and Satellite get a single active worker; those two
            // use all workers.
            if (this.m_layerType != LayerType.Street && this.m_layerType != LayerType.Satellite)
                this.m_activeWorkerCount = 1;
            else
                this.m_activeWorkerCount = m_workerCount;

            // Both tables are cleared under the m_tiles lock, so OnTileLoaded, which takes the
            // same lock, cannot add a tile halfway through.
            lock (this.m_tiles)
            {
                this.m_tiles.Clear();
                this.m_cachedTiles.Clear();
            }

            RefreshWorkers();

            if (this.m_state != RequestState.Idle)
            {
                // Set request to be redrawn
                RequestTiles(this.m_viewTop, this.m_viewLeft, this.m_viewHeight, this.m_viewWidth, this.m_viewWidthPx, this.m_viewHeightPx);
                return;
            }

            // The owner's redraw calls Draw, which finds no tiles and can queue requests for the
            // whole view.
            NotifyChange(this, this, 0, "");
        }

        // Prepare threads and request
        private void RefreshWorkers()
        {
            // Gives each worker this layer as owner if it has none, then calls its RefreshTiles;
            // null entries of m_workers are skipped.
            for (int index = 0; index < m_workerCount; ++index)
            {
                if (this.m_workers[index] != null)
                {
                    if (this.m_workers[index].Owner == null)
                        this.m_workers[index].SetOwner(this);

                    this.m_workers[index].RefreshTiles();
                }
            }
        }

        /// <summary>
        /// Keeps only those tiles of m_tiles that lie in the view's tile range widened by 3 tiles
        /// on each side, then frees queued textures. Example: view tiles from (10, 20) to (14, 25)
        /// give begin (7, 17) and a window of 11 by 12 tiles.
        /// </summary>
        public void RemoveNonvisibleTiles()
        {
            // Shoot a bit beyond the requested area
            var topLeft = Tile.GetTileIndex(this.m_viewLeft, this.m_viewTop, this.m_zoomLevel);
            int beginX = topLeft.X - 3;
            int beginY = topLeft.Y - 3;
            // Near the top or left edge of the world, the window is cut at index 0 instead of
            // going negative.
            if (beginX < 0) beginX = 0;
            if (beginY < 0) beginY = 0;

            // Bottom-right tile index
            var bottomRight = Tile.GetTileIndex(this.m_viewLeft + this.m_viewWidth, this.m_viewTop - this.m_viewHeight, this.m_zoomLevel);
            int maxTiles_X = (bottomRight.X + 3 - beginX) + 1;
            int maxTiles_Y = (bottomRight.Y + 3 - beginY) + 1;

            // New tiles
            var tiles = new Hashtable(maxTiles_X * maxTiles_Y);

            // The window is also cut at the tile count of the zoom level. For example, with a
            // count of 32 and beginX 25, an 11-tile window shrinks to 7.
            int maxTiles_ZL = Tile.GetTileCount(this.m_zoomLevel);
            if (maxTiles_ZL < beginX + maxTiles_X) maxTiles_X = maxTiles_ZL - beginX;
            if (maxTiles_ZL < beginY + maxTiles_Y) maxTiles_Y = maxTiles_ZL - beginY;

            // Copy from old
            lock (this.m_tiles)
            {
                for (int y = 0; y < maxTiles_Y; ++y)
                {
                    for (int x = 0; x < maxTiles_X; ++x)
                    {
                        int index_X = x + beginX;
                        int index_Y = y + beginY;

                        // Insert
                        long key = Tile.GetKey(index_X, index_Y, this.m_zoomLevel);
                        // Tiles outside the window are left out of the new table; they are not
                        // cancelled or released here.
                        if (this.m_tiles.ContainsKey(key))
                        {
                            var tile = this.m_tiles[key] as Tile;
                            tiles.Add(key, tile);
                        }
                    }
                }

                // Clear old
                this.m_tiles.Clear();

                // Entries are copied back into the same Hashtable instance instead of assigning
                // the new table to m_tiles, so every lock taken on m_tiles keeps guarding the live
                // table.
                foreach (DictionaryEntry entry in tiles)
                    this.m_tiles.Add(entry.Key, entry.Value);
            }

            RemovePendingTextures();
        }

        /// <summary>
        /// Frees every queued texture index through the owner's chart, oldest first, skipping
        /// negative indices. It needs m_owner and its view to be set.
        /// </summary>
        private void RemovePendingTextures()
        {
            while (0 < this.m_texturesToRemove.Count)
            {
                var index = this.m_texturesToRemove[0];
                if (0 <= index)
                    ExtensionsClass.FreeTexture(this.m_owner.OwnerView.OwnerChart, ref index);
                this.m_texturesToRemove.RemoveAt(0);
            }
        }

        /// <summary>
        /// Builds the runtime state the other methods depend on: worker threads, the state lock,
        /// Bing options, empty tile tables, both timers, the stopwatch and the texture queue. It
        /// finishes by registering ownership. RequestTiles and UpdateOwner call it again whenever
        /// m_tiles is null.
        /// </summary>
        private void Initialize()
        {
            // Enable more concurrent connections for multi-core support
            ServicePointManager.DefaultConnectionLimit = 50;

            // Removing the handler before adding it keeps a single registration, even when
            // Initialize runs several times on the same layer.
            AppDomain.CurrentDomain.UnhandledException -= this.OnUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += this.OnUnhandledException;

            // The worker count is the processor count minus one, lowered to
            // LightningChart.GetMaxThreadCount when that is positive and smaller, and never below
            // 1. For example, 8 processors with a limit of 4 give 4 workers, and a single
            // processor gives 1.
            m_activeWorkerCount = Environment.ProcessorCount - 1;
            var processors = LightningChart.GetMaxThreadCount();
            if (0 < processors && processors < this.m_activeWorkerCount)
                this.m_activeWorkerCount = processors;
            if (this.m_activeWorkerCount < 1) this.m_activeWorkerCount = 1;
            this.m_workerCount = this.m_activeWorkerCount;

            // Destroy map worker threads first
            if (this.m_workers != null)
            {
                foreach (var worker in this.m_workers) worker.Dispose();
            }

            // Create new threads
            this.m_workers = new Tile_Worker[this.m_activeWorkerCount];
            // Workers are numbered by their array index, which matches the WorkerIndex stored on
            // tiles.
            for (var i = 0; i < this.m_activeWorkerCount; ++i) this.m_workers[i] = new Tile_Worker(this, i);

            this.m_nextWorkerIndex = 0;

            this.m_stateLock = new object();

            if (this.m_bingOptions == null)
            {
                this.m_bingOptions = new BingOptions(this);
            }

            // Clear tiles.
            if (this.m_tiles != null)
            {
                foreach (object t in this.m_tiles) ((Tile)t).Dispose();
                this.m_tiles.Clear();
            }
            this.m_tiles = new Hashtable();

            if (this.m_cachedTiles != null)
            {
                foreach (object t in this.m_cachedTiles) ((Tile)t).Dispose();
                this.m_cachedTiles.Clear();
            }
            this.m_cachedTiles = new Hashtable();

            // Clear timers
            if (this.m_checkTimer != null)
                this.m_checkTimer.Dispose();
            
            // 1 second period tile status exploration
            this.m_checkTimer = new System.Threading.Timer(OnCheckTimer, null, 0, 1000);
            // The WinForms timer is created without an interval here, so it keeps the WinForms
            // default of 100 ms until OnTileLoaded or OnRefreshTimerTick sets one.
            if (this.m_refreshTimer == null)
                this.m_refreshTimer = new System.Windows.Forms.Timer();
            // Unsubscribing before subscribing keeps exactly one Tick handler when the timer
            // already existed.
            this.m_refreshTimer.Tick -= new EventHandler(OnRefreshTimerTick);
            this.m_refreshTimer.Tick += new EventHandler(OnRefreshTimerTick);

            this.m_requestStopwatch = new Stopwatch();
            this.m_requestTime = new DateTime(0L);

            // Textures to be removed
            this.m_texturesToRemove = new List<int>();

            // m_tiles is already non-null at this point, so UpdateOwner does not call Initialize
            // again; it passes ownership to the workers and tiles.
            UpdateOwner(this);
        }

        /// <summary>
        /// Subscribed by Initialize to the AppDomain's unhandled-exception event; the handler does
        /// nothing.
        /// </summary>
        private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
        }

        /// <summary>
        /// Get zoom level
        /// </summary>
        /// <returns> Zoom level </returns>
        public int GetZoomLevel()
        {
            // This is the zoom level chosen by the last StartRequests call, not one recomputed
            // from the current view.
            return this.m_zoomLevel;
        }

        /// <summary>
        ///  Get current tiles.
        /// </summary>
        internal List<TileInfo> GetCurrentTiles()
        {
            // The grid is rebuilt only when its stored bounds differ from the current view bounds,
            // so repeated calls for an unchanged view reuse the previous tile list.
            if (this.m_tileGrid == null) this.m_tileGrid = new TileGrid(this);
            if (!this.m_tileGrid.IsBoundsEqual(this.m_viewLeft, this.m_viewTop, this.m_viewLeft + this.m_viewWidth, this.m_viewTop + this.m_viewHeight))
                this.m_tileGrid.Update();
            return this.m_tileGrid.GetTiles();
        }

        /// <summary>
        ///  Server tile positions and queue requests.
        /// </summary>
        /// <param name="top"> Top latitude of the view </param>
        /// <param name="left"> Left longitude of the view </param>
        /// <param name="height"> View height in degrees </param>
        /// <param name="width"> View width in degrees </param>
        /// <param name="widthPx"> View width in pixels </param>
        /// <param name="heightPx"> View height in pixels </param>
        internal void RequestTiles(double top, double left, double height, double width, double widthPx, double heightPx)
        {
            // Zero check
            if (this.m_tiles == null)
            {
                // A layer whose runtime state was never built, shown by m_tiles still being null,
                // is initialized on first use.
                Initialize();
            }

            // View not updated, no need to load.
            if (this.m_viewTop == top &&
                this.m_viewLeft == left &&
                this.m_viewHeight == height &&
                this.m_viewWidth == width &&
                this.m_viewWidthPx == widthPx &&
                this.m_viewHeightPx == heightPx &&
                this.m_lastZoomLevel == this.m_zoomLevel)
            {
                // An unchanged view with nothing in progress needs no polling timer, so the timer
                // is disposed; it is recreated when a later request is deferred.
                if (this.m_state == RequestState.Idle &&
                    this.m_checkTimer != null)
                {
                    // Clear existing timer
                    this.m_checkTimer.Dispose();
                    this.m_checkTimer = null;
                }

                return;
            }
            else if (this.m_state == RequestState.Halted)
            {
                // A halted layer ignores new bounds until NotifyChange moves it back to Idle.
                return;
            }

            // While workers are being fed or an update is already pending, new bounds only
            // overwrite the pending ones, so several quick view changes collapse into the last
            // one.
            lock (this.m_stateLock)
            {
                // Check if worker active
                if (this.m_state == RequestState.Requesting || this.m_state == RequestState.UpdatePending)
                {
                    // Set new bounds.
                    m_state = RequestState.UpdatePending;
                    this.m_pendingTop = top;
                    this.m_pendingLeft = left;
                    this.m_pendingHeight = height;
                    this.m_pendingWidth = width;
                    this.m_pendingWidthPx = widthPx;
                    this.m_pendingHeightPx = heightPx;

                    // When the pending view needs a different zoom level, tiles still in flight
                    // for the old level are cancelled at once instead of being left to finish.
                    int zoomLevel_New = GetBestZoomLevel(top, left, top + height, left + width, widthPx, heightPx);
                    if (this.m_zoomLevel != zoomLevel_New)
                    {
                        lock (this.m_tiles)
                        {
                            // Cancel requests ASAP (open HTTP request in-progress)
                            RemoveTiles(this.m_tiles);
                        }
                    }

                    // The restarted check timer fires immediately and then every second;
                    // OnCheckTimer replays the pending bounds when it finds the state
                    // UpdatePending.
                    RestartCheckTimer();

                    return;
                }
                else if (this.m_state == RequestState.Halted)
                {
                    // Halted is checked again under the lock, since a worker's OnTileFetchFailed
                    // can set it from another thread. The new bounds are then kept, the state goes
                    // to Idle, and the request proceeds.
                    this.m_pendingTop = top;
                    this.m_pendingLeft = left;
                    this.m_pendingHeight = height;
                    this.m_pendingWidth = width;
                    this.m_pendingWidthPx = widthPx;
                    this.m_pendingHeightPx = heightPx;

                    // Set new state
                    this.m_state = RequestState.Idle;
                }
            }

            StartRequests(top, left, height, width, widthPx, heightPx);
        }

        /// <summary>
        ///  Move on to the next server index.
        /// </summary>
        internal void NextServer()
        {
            // Keeps the server number within 1 to 4. For example, from 1 the result is (1 + 1) % 4
            // + 1 = 3.
            this.m_serverIndex = (this.m_serverIndex + 1) % 4 + 1;
        }

        /// <summary>
        /// Replaces any existing check timer with a new one that fires immediately and then every
        /// 1000 ms.
        /// </summary>
        private void RestartCheckTimer()
        {
            ExtensionsClass.SafeDispose(this.m_checkTimer);
            this.m_checkTimer = new System.Threading.Timer(OnCheckTimer, null, 0, 1000);
        }

        /// <summary>
        /// Server tile positions and queue requests.
        /// </summary>
        /// <param name="top"> Top latitude of the view </param>
        /// <param name="left"> Left longitude of the view </param>
        /// <param name="height"> View height in degrees </param>
        /// <param name="width"> View width in degrees </param>
        /// <param name="widthPx"> View width in pixels </param>
        /// <param name="heightPx"> View height in pixels </param>
        private void StartRequests(double top, double left, double height, double width, double widthPx, double heightPx)
        {
            // The Requesting state is claimed under the lock, so only one thread builds and
            // enqueues a batch at a time; a second caller returns at once without queuing
            // anything.
            RequestState state = RequestState.Idle;

            lock (this.m_stateLock)
            {
                if (this.m_state == RequestState.Requesting)
                {
                    return;
                }
                this.m_state = RequestState.Requesting;

                state = this.m_state;
            }

            // Set new
            this.m_viewTop = top;
            this.m_viewLeft = left;
            this.m_viewHeight = height;
            this.m_viewWidth = width;
            this.m_viewWidthPx = widthPx;
            this.m_viewHeightPx = heightPx;

            // Set the zoom level
            this.m_zoomLevel = GetBestZoomLevel(top, left, top + height, left + width, widthPx, heightPx);
            // A zoom below 5 is raised to 5, and a view spanning 180 degrees of latitude or 360 of
            // longitude is forced to 5. The cap at m_iMaxZoomLevel is applied last and wins, so a
            // computed 22 with the default maximum of 20 becomes 20.
            if (this.m_zoomLevel < 5) this.m_zoomLevel = 5;
            if (180.0 <= this.m_viewHeight || 360.0 <= this.m_viewWidth)
                this.m_zoomLevel = 5;

            if (this.m_iMaxZoomLevel < this.m_zoomLevel)
                this.m_zoomLevel = this.m_iMaxZoomLevel;

            Tile.GetTileSizeDegrees(this.m_zoomLevel);

            // Tiles per axis at this zoom level, for example 1 << 5 = 32; tile indices run from 0
            // to this count minus one.
            var tilesX_ZL = (1 << this.m_zoomLevel);

            // Start tile index min-max
            var begin = Tile.GetTileIndex(left, top, this.m_zoomLevel);
            int beginX = begin.X;
            int beginY = begin.Y;
            // Indices are clamped at 0, so a view reaching past the top or left edge of the world
            // starts at the first tile.
            if (beginX < 0) beginX = 0;
            if (beginY < 0) beginY = 0;

            // Find last tile index range and count
            double end_Lon = left + width;
            double end_Lat = top - height;
            // The far corner is clamped to 180 degrees east and to 0.01 degrees past the southern
            // limit m_maxLatitude, which keeps the end index tied to the last tile row rather than
            // to an arbitrary latitude.
            if (180.0 < end_Lon) end_Lon = 180.0;
            if (end_Lat < -this.m_maxLatitude) end_Lat = -(this.m_maxLatitude + 0.01);

            var end = Tile.GetTileIndex(end_Lon, end_Lat, this.m_zoomLevel);
            // The index range is inclusive: begin 10 and end 12 give 3 tiles on that axis.
            int maxTilesX = ((end.X + 1) - beginX);
            int maxTilesY = ((end.Y + 1) - beginY);

            // Tiles to be requested
            var list = new List<PointInt>(maxTilesX * maxTilesY);

            // On a zoom change, the tile table is emptied and every tile in the view range is
            // requested. At the same zoom level, tiles are requested only if the begin index
            // moved, and then only those that are new or need another attempt.
            if (this.m_lastZoomLevel != this.m_zoomLevel)
            {
                this.m_lastZoomLevel = this.m_zoomLevel;
                lock (this.m_tiles)
                    this.m_tiles.Clear();

                // These counts let Draw proceed; it returns early while either is zero or less.
                this.m_requestedTilesX = maxTilesX;
                this.m_requestedTilesY = maxTilesY;

                int max_x = beginX + maxTilesX;
                int max_y = beginY + maxTilesY;
                // The loop range is cut at the tile count of the zoom level, so at zoom 5 the
                // highest index is 31.
                if (tilesX_ZL < max_x) max_x = tilesX_ZL;
                if (tilesX_ZL < max_y) max_y = tilesX_ZL;

                for (int index_X = beginX; index_X < max_x; ++index_X)
                {
                    for (int index_Y = beginY; index_Y < max_y; ++index_Y)
                    {
                        // GetTileLocation gives the tile's position as X longitude and Y latitude.
                        // Tiles outside longitude [-180, 180) or latitude (-m_maxLatitude,
                        // m_maxLatitude] cannot be fetched and are skipped.
                        var bounds = Tile.GetTileLocation(index_X, index_Y, this.m_zoomLevel);
                        // Fetchable check.
                        if (bounds.X < -180.0 || 180.0 <= bounds.X ||
                          bounds.Y <= -this.m_maxLatitude || this.m_maxLatitude < bounds.Y)
                            continue;

                        list.Add(new PointInt(index_X, index_Y));
                    }
                }

                // The begin index is remembered so that the next call at this zoom level can tell
                // whether the view moved by whole tiles.
                this.m_lastBeginX = beginX;
                this.m_lastBeginY = beginY;
            }
            else
            {
                // dX and dY are the shift of the begin tile since the last call; panning within
                // one tile gives 0 and 0, and nothing is requested.
                var dX = beginX - this.m_lastBeginX;
                var dY = beginY - this.m_lastBeginY;
                this.m_lastBeginX = beginX;
                this.m_lastBeginY = beginY;

                var max_x = beginX + maxTilesX;
                var max_y = beginY + maxTilesY;

                if (dX != 0 || dY != 0)
                {
                    // Hold within bounds at high zoom levels
                    if (tilesX_ZL < max_x) max_x = tilesX_ZL;
                    if (tilesX_ZL < max_y) max_y = tilesX_ZL;

                    for (int index_X = beginX; index_X < max_x; ++index_X)
                    {
                        for (int index_Y = beginY; index_Y < max_y; ++index_Y)
                        {
                            var bounds = Tile.GetTileLocation(index_X, index_Y, this.m_zoomLevel);
                            // Fetchable check.
                            if (bounds.X < -180.0 || 180.0 <= bounds.X ||
                              bounds.Y <= -this.m_maxLatitude || this.m_maxLatitude < bounds.Y)
                                continue;

                            // Index in 1D
                            var key = Tile.GetKey(index_X, index_Y, this.m_zoomLevel);

                            // A tile not yet in the table is requested. A tile already there is
                            // requested again only while it is Requestable or shows the stock
                            // image, so loaded and queued tiles are not fetched twice.
                            if (!this.m_tiles.ContainsKey(key))
                            {
                                list.Add(new PointInt(index_X, index_Y));
                                continue;
                            }
                            else
                            {
                                // Request again tiles that are requestable or show a stock image
                                var tile = this.m_tiles[key] as Tile;
                                if (tile.State == Tile.TileState.Requestable ||
                                    tile.State == Tile.TileState.StockImage)
                                {
                                    list.Add(new PointInt(index_X, index_Y));
                                }
                            }
                        }
                    }
                }
            }

            var count = list.Count;

            // The pending count first takes the candidate count and is recounted below for the
            // tiles actually enqueued.
            this.m_pendingRequestCount = count;
            var zoomLevel = this.m_zoomLevel;
            var type = this.m_layerType;

            if (0 < count && state != RequestState.UpdatePending)
            {
                // All tiles of the batch share one time stamp, which is then stored in
                // m_requestTime.
                var time = System.DateTime.Now;

                // Workers are disabled while the batch is distributed, and Start is called on each
                // of them after the whole batch is queued.
                foreach (var worker in this.m_workers)
                    worker.SetEnabled(false);
                this.m_nextWorkerIndex = 0;

                this.m_pendingRequestCount = 0;

                for (int i = 0; i < count; ++i)
                {
                    var index = list[i];
                    // Each valid tile goes to the next worker in turn, so 7 tiles over 3 active
                    // workers are queued as 3, 2 and 2.
                    if (IsValidIndex(zoomLevel, index.X, index.Y))
                    {
                        var tile = new Tile(this, this.m_nextWorkerIndex, time, index.X, index.Y, zoomLevel, type);
                        this.m_workers[this.m_nextWorkerIndex].Enqueue(tile);

                        this.m_nextWorkerIndex = (this.m_nextWorkerIndex + 1) % this.m_activeWorkerCount;
                        ++this.m_pendingRequestCount;
                    }
                }

                this.m_requestTime = time;

                foreach (var worker in this.m_workers)
                    worker.Start();

                // The stopwatch restarts with each batch, so the progress redraw in OnTileLoaded
                // counts from this point.
                this.m_requestStopwatch.Reset();
                this.m_requestStopwatch.Start();
            }

            // The state returns to Idle whether or not anything was queued; tile loading continues
            // on the worker threads.
            lock (this.m_stateLock)
            {
                m_state = RequestState.Idle;
            }
        }

        /// <summary>
        /// Check if given index is valid range.
        /// </summary>
        private bool IsValidIndex(int zoomLevel, int x, int y)
        {
            var maxIndex = 1 << this.m_zoomLevel;
            return 0 <= x && x <= maxIndex && 0 <= y && y <= maxIndex;
        }

        /// <summary>
        /// Check if tile has same properties with desired settings.
        /// </summary>
        private bool IsTileCurrent(Tile tile, int x, int y, int zoomLevel, LayerType type)
        {
            // A tile is current only when it has finished loading, holds a bitmap, and matches the
            // requested index, zoom level and layer type. Draw keeps such tiles and requests every
            // other tile again.
            return tile != null
                && tile.State == Tile.TileState.Loaded
                && tile.ZoomLevel == zoomLevel
                && tile.Type == type
                && tile.IndexX == x
                && tile.IndexY == y
                && tile.Bitmap != null;
        }

        /// <summary>
        /// Memory cleanup!
        /// </summary>
        private void RemoveTiles(IEnumerable<Tile> tiles)
        {
            // Wipe.
            foreach (var old in tiles)
                this.RemoveTile(old);
        }

        /// <summary>
        /// Memory cleanup!
        /// </summary>
        private void RemoveTiles(System.Collections.Hashtable tiles)
        {
            // An empty table returns before taking the lock. Otherwise each Tile value is
            // cancelled and released, while the entries stay in the table for the caller to clear.
            if (tiles.Keys.Count < 1) return;

            // Wipe.
            lock (tiles)
            {
                var en = tiles.Values.GetEnumerator();
                while (en.MoveNext())
                {
                    var val = en.Current as Tile;
                    if (val != null)
                        this.RemoveTile(val);
                }
            }
        }

        /// <summary>
        /// Memory cleanup!
        /// </summary>
        private void RemoveTile(Tile tile)
        {
            if (tile != null)
            {
                // The tile is removed from its worker's queue, marked cancelled, and its image is
                // released.
                this.m_workers[tile.WorkerIndex].Remove(tile);
                tile.SetCancelled(true);
                tile.ReleaseImage();
            }
        }

        // Check old or new requests pending after timer call.
        private void OnCheckTimer(Object stateInfo)
        {
            // Runs on a thread-pool thread once per second. When a deferred update is waiting, it
            // stops the timer, moves the state to Idle, and replays the pending bounds through
            // RequestTiles outside the lock.
            bool run = false;

            // Wait for thread with request first
            object stateLock = this.m_stateLock;
            // The lock object is copied to a local first: Dispose sets m_stateLock to null, and a
            // callback already in flight then returns instead of locking on null.
            if (stateLock == null)
                return;
            lock (stateLock)
            {
                if (this.m_state == RequestState.UpdatePending)
                {
                    ExtensionsClass.SafeDispose(this.m_checkTimer);
                    this.m_checkTimer = null;

                    this.m_state = RequestState.Idle;
                    run = true;
                }
            }

            // New data to be requested
            if (run)
            {
                this.RequestTiles(m_pendingTop, m_pendingLeft, m_pendingHeight, m_pendingWidth, m_pendingWidthPx, m_pendingHeightPx);
            }
        }

        /// <summary>
        /// Starts at the tile row containing top and moves down one row per step, counting from 1.
        /// It continues while height is below the latitude of the current row's lower edge, and
        /// stops at the tile count of the zoom level.
        /// </summary>
        private static int GetZoomLevelForHeight(double top, double bottom, int zoomLevel)
        {
            double height = top - bottom;

            // Get lat-index
            int index_Y = Tile.GetTileIndex(0, top, zoomLevel).Y;
            int maxIndex = Tile.GetTileCount(zoomLevel);

            var bound = Tile.GetTileLocation(0, index_Y, zoomLevel);
            var bound_dY = bound.Y - Tile.GetTileLocation(0, index_Y + 1, zoomLevel).Y;

            // FindZoom-level
            int zoom = 1;
            while (height < (bound.Y - bound_dY) && zoom < maxIndex)
            {
                ++index_Y;
                bound = Tile.GetTileLocation(0, index_Y, zoomLevel);
                bound_dY = bound.Y - Tile.GetTileLocation(0, index_Y + 1, zoomLevel).Y;
                ++zoom;
            }

            return zoom;
        }

        /// <summary>
        /// Store a loaded Tile object.
        /// </summary>
        internal void OnTileLoaded(Tile tile)
        {
            // Runs for each finished tile. It stores the tile if it still matches the current zoom
            // level and layer type, counts down the batch, and decides whether to redraw now: at
            // the end of the batch, or when more than m_refreshIntervalMs has passed since the
            // last redraw.
            bool update = false;
            // Delay in ms applied to the refresh timer when an update is due.
            int interval = 50;

            // Both locks are held for the whole update. Monitor locks are reentrant, so the nested
            // lock on m_stateLock further down does not block.
            lock (this.m_stateLock)
            lock (this.m_tiles)
            {
                StopRefreshTimer();

                long key = tile.GetIndexKey();
                // Any older entry under the same key is removed first, so the Hashtable.Add below
                // cannot throw on a duplicate key.
                this.m_tiles.Remove(key);

                // Only if the right zoom level and layer type.
                if (tile.ZoomLevel != this.m_zoomLevel ||
                    tile.Type != this.m_layerType)
                {
                    // A tile for another zoom level or layer type is dropped.
                    // StartRefreshTimer(-1) restarts the timer without changing its interval.
                    this.StartRefreshTimer(-1);
                    return;
                }

                this.m_tiles.Add(key, tile);

                // For thread to check if all relevant textures have loaded
                if (this.m_checkTimer != null)
                {
                    // An arriving tile shows that work is progressing, so the polling timer is
                    // disposed; it is recreated below only if an update is pending.
                    this.m_checkTimer.Dispose();
                    this.m_checkTimer = null;
                }

                // Many more tiles than in the view: remove non-visible ones
                if (0 < this.m_visibleTileCount &&
                    this.m_visibleTileCount * 4 < this.m_tiles.Count)
                {
                    // Example: with 12 visible tiles, 49 stored tiles exceed 12 × 4 = 48, so the
                    // next Draw with textures trims the table through RemoveNonvisibleTiles.
                    this.m_removeNonvisibleTiles = true;
                }

                this.m_pendingRequestCount -= 1;
                // Check for remaining count
                if (this.m_pendingRequestCount <= 0)
                {
                    // At the end of a batch, the count is clamped at 0 and the state goes to Idle.
                    // A view change that arrived meanwhile is requested immediately instead of
                    // redrawing the old view.
                    this.m_pendingRequestCount = 0;
                    bool updateAtCompletion = false;
                    lock (this.m_stateLock)
                    {
                        updateAtCompletion = (this.m_state == RequestState.UpdatePending);

                        this.m_state = RequestState.Idle;
                    }

                    // Update if was marked in parallel
                    if (updateAtCompletion)
                    {
                        // Update now without delay
                        RequestTiles(this.m_pendingTop, this.m_pendingLeft, this.m_pendingHeight, this.m_pendingWidth, this.m_pendingWidthPx, this.m_pendingHeightPx);
                        return;
                    }

                    update = true;
                    // Textures queued for removal are freed only once a batch is complete.
                    RemovePendingTextures();
                }
                else if (this.m_refreshIntervalMs < this.m_requestStopwatch.ElapsedMilliseconds)
                {
                    // A progress redraw restarts the stopwatch, so with the default 2000 ms
                    // interval a long batch redraws about every 2 seconds while tiles arrive.
                    this.m_requestStopwatch.Reset();
                    this.m_requestStopwatch.Start();
                    update = true;
                }
                else if (this.m_state == RequestState.UpdatePending)
                {
                    // A deferred update without a running check timer gets a new one, so the
                    // pending bounds are picked up even if no further tile arrives.
                    if (this.m_checkTimer == null)
                    {
                        this.m_checkTimer = new System.Threading.Timer(OnCheckTimer, null, 0, 1000);
                    }
                }
            }

            if (update)
            {
                // Every load stops the refresh timer at its start and restarts it here with 50 ms,
                // so tiles that finish close together share one redraw.
                if (this.m_refreshTimer != null)
                    this.m_refreshTimer.Interval = interval;
                this.StartRefreshTimer(interval);
            }
        }

        private void StopRefreshTimer()
        {
            // Returns quietly while the owner, its chart or the timer is missing. From a non-UI
            // thread, the stop is posted with BeginInvoke and happens later, not before this
            // method returns.
            if (this.m_owner == null || this.m_owner.OwnerChart == null || this.m_refreshTimer == null)
                return;

            if (this.m_owner.OwnerChart.InvokeRequired)
            {
                this.m_owner.OwnerChart.BeginInvoke(new MethodInvoker(StopRefreshTimerInvoked));
                return;
            }
            this.m_refreshTimer.Stop();
        }

        private void StartRefreshTimer(int interval)
        {
            // The timer is created lazily. The interval argument is applied only here, at
            // creation, and only when it is 0 or more, so -1 keeps the WinForms default.
            if (this.m_refreshTimer == null) 
            {
                this.m_refreshTimer = new System.Windows.Forms.Timer();
                this.m_refreshTimer.Tick += new EventHandler(OnRefreshTimerTick);
                if (0 <= interval)
                    this.m_refreshTimer.Interval = interval;
            }

            if (this.m_owner == null || this.m_owner.OwnerView == null || this.m_owner.OwnerView.OwnerChart == null)
                return;

            // From a worker thread, starting is posted to the UI thread; BeginInvoke does not wait
            // for it.
            if (this.m_owner.OwnerChart.InvokeRequired)
            {
                this.m_owner.OwnerChart.BeginInvoke(new MethodInvoker(StartRefreshTimerInvoked));
                return;
            }
            this.m_refreshTimer.Start();
        }

        private void OnRefreshTimerTick(object sender, EventArgs e)
        {
            // Locks on the timer object itself. Each tick stops the timer, making it one-shot. If
            // a refresh is still running, the timer is retried in 1000 ms instead of starting a
            // second NotifyChange.
            lock (this.m_refreshTimer)
            {
                this.m_refreshTimer.Stop();

                if (this.m_refreshInProgress)
                {
                    this.m_refreshTimer.Interval = 1000;
                    this.m_refreshTimer.Start();
                    return;
                }
                else
                {
                    this.m_refreshInProgress = true;
                }
            }

            NotifyChange(this, this, 0, "");

            // Cleared once NotifyChange has returned, which lets the next tick go ahead.
            this.m_refreshInProgress = false;
        }

        /// <summary>
        ///  Get best zoom level at given bounds.
        ///  
        ///  Target: find 2x Width and 3x Height around the middle point of the view.
        /// </summary>
        internal int GetBestZoomLevel(double lat1, double lon1, double lat2, double lon2, double widthPx, double heightPx)
        {
            // We must fill all the middle area
            double width = lon2 - lon1;
            // Callers pass lat2 = top + height, so height here equals the view height in degrees.
            double height = lat2 - lat1;

            // Get max zoom from size
            double ratio_w = widthPx / Tile.SizeWH;
            // ratio_w and ratio_h are how many tiles of Tile.SizeWH pixels fit across and down the
            // view; for example, a 1024-pixel width with 256-pixel tiles gives 4.
            double ratio_h = heightPx / Tile.SizeWH;

            // Find best zoom levels.
            for (int zoom = 0; zoom <= this.m_iMaxZoomLevel; ++zoom)
            {
                double zoomSize = Tile.GetTileSizeDegrees(zoom);
                // Zoom levels are tried from 0 upward. The first one whose tile size times those
                // ratios stays within twice the view width and three times the view height is
                // returned. If none qualifies up to m_iMaxZoomLevel, that maximum is returned.
                if (zoomSize * ratio_w <= (width * 2) &&
                    zoomSize * ratio_h <= (height * 3))
                {
                    return zoom;
                }
            }

            // Default
            return this.m_iMaxZoomLevel;
        }

        /// <summary>
        /// Draws the tiles of the current view and queues requests for those that are missing or
        /// stale. A first pass computes pixel positions per column and row so that neighbouring
        /// tiles join up. The cached previous view is then painted under missing tiles, each
        /// current tile is painted as a texture or GDI image, and finally the cache is updated and
        /// new requests are enqueued. Any exception abandons the rest of the frame.
        /// </summary>
        internal void Draw(bool useTextures)
        {
            try
            {
                // Trimming happens here, flagged by OnTileLoaded, and only when drawing with
                // textures.
                if (useTextures && this.m_removeNonvisibleTiles)
                {
                    this.m_removeNonvisibleTiles = false;

                    RemoveNonvisibleTiles();
                }

                // Nothing is drawn while the layer is hidden, has no chart, has not yet requested
                // a zoom level, or is Paused. A Paused state is turned back to Idle so the next
                // call draws.
                if (!this.m_bVisible || this.m_owner == null || this.m_owner.OwnerView == null
                  || this.m_owner.OwnerView.OwnerChart == null || this.m_requestedTilesX <= 0 || this.m_requestedTilesY <= 0 ||
                  this.m_state == RequestState.Paused)
                {
                    lock (this.m_stateLock)
                    {
                        if (this.m_state == RequestState.Paused)
                            this.m_state = RequestState.Idle;
                    }

                    return;
                }

                // Drawing happens only on the chart's UI thread; calls from other threads return
                // without drawing.
                if (this.m_owner.OwnerView.OwnerChart.InvokeRequired)
                {
                    return;
                }

                // Reusable object
                var su = new Arction.RenderingDefinitions.RectangleRD();

                LightningChart owner = this.m_owner.OwnerView.OwnerChart;

                var zl = this.m_zoomLevel;
                var type = this.m_layerType;

                // Convert the top-left & bottom-right points into indexes:
                PointInt topLeft = Tile.GetTileIndex(this.m_viewLeft, this.m_viewTop, zl);

                // Indices to start with X & Y
                int beginX = topLeft.X;
                int beginY = topLeft.Y;
                if (beginX < 0) beginX = 0;
                if (beginY < 0) beginY = 0;

                double view_Right = this.m_viewLeft + this.m_viewWidth;
                double view_Down = this.m_viewTop - this.m_viewHeight;
                if (180.0 < view_Right) view_Right = 180.0;
                if (view_Down < -this.m_maxLatitude) view_Down = -(this.m_maxLatitude + 0.01);
                PointInt bottomRight = Tile.GetTileIndex(view_Right, view_Down, zl);

                // Inclusive tile range of the view; its product is stored as the visible tile
                // count used by OnTileLoaded's trimming rule.
                int start_Range_Length_X = bottomRight.X + 1 - beginX;
                int start_Range_Length_Y = bottomRight.Y + 1 - beginY;

                this.m_visibleTileCount = start_Range_Length_X * start_Range_Length_Y;

                // Set when some tile in the view is missing
                var fetchStockImage = false;

                var zoomLevel_MaxIndex = (1 << zl);

                // Exclusive end indices, cut at the tile count of the zoom level.
                int maxTilesX = beginX + start_Range_Length_X;
                int maxTilesY = beginY + start_Range_Length_Y;
                if (zoomLevel_MaxIndex < maxTilesX) maxTilesX = zoomLevel_MaxIndex;
                if (zoomLevel_MaxIndex < maxTilesY) maxTilesY = zoomLevel_MaxIndex;

                AxisX axisX = this.m_owner.m_axisX;
                AxisY axisY = this.m_owner.m_axisY;

                // posX starts at Int32.MinValue, which marks that no tile has been placed yet in
                // the current run; a missing tile resets it, so the next present tile starts from
                // its own axis position.
                int posX = Int32.MinValue;
                int posY = 0;
                int sizeX = 0;
                int sizeY = 0;
                int offsetX = 0;
                // Per-column and per-row pixel starts and sizes from the first pass.
                // Int32.MaxValue marks a column or row without a computed start, and the second
                // pass then positions that tile from its own coordinates.
                var tileXStart = new int[maxTilesX - beginX];
                var tileXSize = new int[maxTilesX - beginX];
                var tileYStart = new int[maxTilesY - beginY];
                var tileYSize = new int[maxTilesY - beginY];

                int length_X = tileXStart.Length;
                int length_Y = tileYStart.Length;
                {
                    int maxIndex = Math.Max(length_X, length_Y);
                    for (int index = 0; index < maxIndex; ++index)
                    {
                        if (index < length_X) tileXStart[index] = Int32.MaxValue;
                        if (index < length_Y) tileYStart[index] = Int32.MaxValue;
                    }
                }

                // First pass: each row is walked left to right and pixel positions are chained.
                // Each tile after the first in a run starts where the previous one ended, and its
                // size absorbs the rounding offset to its own axis position, so adjacent tiles
                // neither overlap nor leave gaps.
                bool setIYStart = false;
                var reverseX = axisX.m_bReversed;
                var reverseY = axisY.m_bReversed;
                for (int iY = beginY; iY < maxTilesY; ++iY)
                {
                    Tile firstTile = null;
                    posX = Int32.MinValue;

                    for (int iX = beginX; iX < maxTilesX; ++iX)
                    {
                        // Get tile source
                        long key = Tile.GetKey(iX, iY, zl);

                        if (m_tiles.ContainsKey(key))
                        {
                            var tile = m_tiles[key] as Tile;

                            // Valid tile
                            if (tile != null)
                            {
                                // Set starting tile for Y-axis
                                if (!setIYStart)
                                {
                                    setIYStart = true;
                                    // The y start is taken once, from the first present tile, with
                                    // 0.5 subtracted before truncation; later rows continue from
                                    // it by adding or subtracting row heights.
                                    posY = (int)(axisY.ValueToCoordinate(tile.m_lat) - 0.5f);
                                }

                                if (firstTile == null) firstTile = tile;

                                // Loop along the x-axis
                                int tilePosX = (int)axisX.ValueToCoordinate(tile.m_lon, false, null);

                                // Set starting point
                                if (posX == Int32.MinValue)
                                    posX = tilePosX;
                                else
                                {
                                    // With a reversed X axis, the run moves by subtracting the
                                    // previous width instead of adding it.
                                    if (reverseX)
                                        posX -= sizeX;
                                    else
                                        posX += sizeX;
                                }

                                // Bounds
                                if (reverseX)
                                {
                                    offsetX = posX - tilePosX;
                                    sizeX = (int)(axisX.ValueToCoordinate(tile.m_lon - tile.m_sizeDegreesHorizontal, false, null) - posX);
                                }
                                else
                                {
                                    // offsetX is the gap between the chained position and the
                                    // tile's own axis coordinate; adding it to sizeX stretches the
                                    // tile to close that gap. Example: chained posX 300, tile at
                                    // 302 and right edge at 428 give offset 2 and size 128 + 2 =
                                    // 130.
                                    offsetX = tilePosX - posX;
                                    sizeX = (int)(axisX.ValueToCoordinate(tile.m_lon + tile.m_sizeDegreesHorizontal, false, null) - posX);
                                }
                                sizeX += offsetX;

                                // Add. Loop is: left to right
                                int columnIndex = iX - beginX;
                                // With a reversed X axis, the stored start is posX - sizeX, the
                                // lower pixel edge of the span.
                                if (reverseX)
                                    tileXStart[columnIndex] = posX - sizeX;
                                else
                                    tileXStart[columnIndex] = posX;
                                tileXSize[columnIndex] = sizeX;
                            }
                        }
                        else
                        {
                            // Texture fetch is still missed
                            posX = Int32.MinValue;

                            // A missing tile means the cached previous view should be painted
                            // underneath.
                            fetchStockImage = true;
                        }
                    }

                    int rowIndex = iY - beginY;

                    if (setIYStart)
                    {
                        // A row start is recorded only after some row has had a present tile;
                        // earlier empty rows keep Int32.MaxValue.
                        tileYStart[rowIndex] = posY;
                    }

                    // If one tile have been added
                    if (firstTile != null)
                    {
                        // Row height comes from the first present tile's top latitude and its top
                        // minus its vertical size.
                        if (reverseY)
                        {
                            sizeY = (int)(posY - axisY.ValueToCoordinate(firstTile.m_lat - firstTile.m_sizeDegreesVertical) - 0.5f);
                        }
                        else
                        {
                            sizeY = (int)(axisY.ValueToCoordinate(firstTile.m_lat - firstTile.m_sizeDegreesVertical) - posY - 0.5f);
                        }
                    }
                    // No tiles, guess the row height
                    else
                    {
                        // A row with no present tile takes its height from the latitudes of its
                        // own top and of the next row's top, and posY restarts at this row's top.
                        var row_top = Tile.GetTileLocation(0, iY, zl);
                        var row_bottom = Tile.GetTileLocation(0, iY + 1, zl);

                        posY = (int)axisY.ValueToCoordinate(row_top.Y);

                        double row_height = row_top.Y - row_bottom.Y;
                        if (reverseY)
                        {
                            sizeY = (int)(posY - axisY.ValueToCoordinate(row_top.Y - row_height) - 0.5f);
                        }
                        else
                        {
                            sizeY = (int)(axisY.ValueToCoordinate(row_top.Y - row_height) - posY - 0.5f);
                        }
                    }

                    // posY then advances by the row height for the next row: down the screen, or
                    // up with a reversed Y axis.
                    tileYSize[rowIndex] = sizeY;

                    // Set Y position
                    if (reverseY)
                        posY -= sizeY;
                    else
                        posY += sizeY;
                }

                // Request #1 : Draw textures
                if (useTextures)
                {
                    // Linear filtering for minification and magnification, without mipmaps, is set
                    // on sampler 0 before any tile texture is drawn.
                    owner.m_rd.SetSamplerState(0,
                        Arction.RenderingDefinitions.SamplerState.MinFilter,
                        Arction.RenderingDefinitions.TextureFilter.Linear);
                    owner.m_rd.SetSamplerState(0,
                        Arction.RenderingDefinitions.SamplerState.MagFilter,
                        Arction.RenderingDefinitions.TextureFilter.Linear);
                    owner.m_rd.SetSamplerState(0,
                      Arction.RenderingDefinitions.SamplerState.MipFilter,
                      Arction.RenderingDefinitions.TextureFilter.None);
                }

                // Fetch from cache
                if (this.m_bCacheImages && fetchStockImage && useTextures)
                {
                    // Paints tiles of the last complete view from the cache at their own axis
                    // positions, underneath the current tiles. This happens only on the texture
                    // path, with caching enabled and some tile of the current view missing. Cached
                    // tiles that show the stock image or have no texture are skipped.
                    for (int iX = this.m_cacheBeginX; iX < this.m_cacheEndX; ++iX)
                        for (int iY = this.m_cacheBeginY; iY < this.m_cacheEndY; ++iY)
                        {
                            // Get tile source
                            long key = Tile.GetKey(iX, iY, this.m_cacheZoomLevel);

                            if (this.m_cachedTiles.ContainsKey(key))
                            {
                                var tile = this.m_cachedTiles[key] as Tile;

                                // Reuse old
                                lock (tile.SyncRoot)
                                {
                                    if (tile != null && 0 <= tile.TextureIndex)
                                    {
                                        // Skip stock image
                                        if (tile.State == Tile.TileState.StockImage)
                                            continue;

                                        // Position in pixels
                                        posY = (int)(axisY.ValueToCoordinate(tile.m_lat) - 0.5f);
                                        posX = (int)axisX.ValueToCoordinate(tile.m_lon, false, null);

                                        sizeY = (int)(axisY.ValueToCoordinate(tile.m_lat - tile.m_sizeDegreesVertical) - posY - 0.5f);
                                        sizeX = (int)(axisX.ValueToCoordinate(tile.m_lon + tile.m_sizeDegreesHorizontal, false, null) - posX);

                                        owner.m_rd.DrawTexture(tile.TextureIndex, posX, posY, sizeX, sizeY);
                                    }
                                }
                            }
                        }
                }

                // Request #2 : New fetch
                int drawnCount = 0;

                // Create tile buffer for new load fetches
                var requestTiles = new List<Tile>();

                // Tiles to be kept in cache
                var newCache = new Hashtable(this.m_cachedTiles.Count);

                // Stays true only if every tile of the view exists and is current; any missing or
                // stale tile clears it.
                bool empyCache = true;

                // X & Y
                for (int iY = beginY; iY < maxTilesY; ++iY)
                {
                    for (int iX = beginX; iX < maxTilesX; ++iX)
                    {
                        Tile tile = null;

                        // Get tile source
                        long key = Tile.GetKey(iX, iY, zl);

                        lock (this.m_tiles)
                        {
                            if (this.m_tiles.ContainsKey(key))
                            {
                                tile = this.m_tiles[key] as Tile;
                            }
                        }

                        // Create new?
                        if (tile == null)
                        {
                            // A missing tile gets a placeholder Tile with worker index -1. It is
                            // not added to m_tiles here; it is only queued for fetching below.
                            var newTile = new Tile(this, -1, this.m_requestTime, iX, iY, zl, type);

                            // Add
                            requestTiles.Add(newTile);
                            empyCache = false;
                            continue;
                        }
                        // Has the right properties?
                        else if (IsTileCurrent(tile, iX, iY, zl, type))
                        {
                            // Add to cache.
                            if (tile.State == Tile.TileState.Loaded)
                            {
                                // IsTileCurrent already requires Loaded, so every current tile
                                // goes into the new cache.
                                newCache.Add(key, tile);
                            }
                        }
                        // Request again if didn't contain correct properties
                        else
                        {
                            empyCache = false;

                            // A stale tile is queued again but is still drawn with its old bitmap
                            // when it has one; without a bitmap it is skipped.
                            requestTiles.Add(tile);
                            // Draw the old image meanwhile
                            if (tile.Bitmap == null)
                                continue;
                        }

                        // Skip when image ready to be drawn
                        int columnIndex = iX - beginX;
                        // Positions from the first pass are reused when the column or row has one;
                        // otherwise the tile's own axis coordinates are used.
                        if (tileXStart[columnIndex] != Int32.MaxValue)
                        {
                            posX = tileXStart[columnIndex];
                            sizeX = tileXSize[columnIndex];
                        }
                        else
                        {
                            // Position
                            posX = (int)axisX.ValueToCoordinate(tile.m_lon, false, null);

                            // Size
                            if (reverseX)
                                sizeX = (int)(axisX.ValueToCoordinate(tile.m_lon + tile.m_sizeDegreesHorizontal, false, null) - posX);
                            else
                                sizeX = (int)(posX - axisX.ValueToCoordinate(tile.m_lon + tile.m_sizeDegreesHorizontal, false, null));
                        }

                        // Skip when image ready to be drawn
                        int rowIndex = iY - beginY;
                        if (tileYStart[rowIndex] != Int32.MaxValue)
                        {
                            posY = tileYStart[rowIndex];
                            sizeY = tileYSize[rowIndex];
                        }
                        else
                        {
                            // Position
                            posY = (int)axisY.ValueToCoordinate(tile.m_lat);
                            // Size
                            if (reverseY)
                                sizeY = (int)(axisY.ValueToCoordinate(tile.m_lat + tile.m_sizeDegreesVertical) - posY);
                            else
                                sizeY = (int)(posY - axisY.ValueToCoordinate(tile.m_lat + tile.m_sizeDegreesVertical));
                        }

                        // Invert starting point if necessary
                        if (reverseY)
                            posY -= sizeY;

                        // Safety mechanism: Cannot load multiple textures at the same time
                        lock (tile.SyncRoot)
                        {

                            // Convert into texture
                            if (useTextures)
                            {
                                // Textures are created here from the tile's bitmap, with alpha
                                // 255, when marked invalid or not yet created (-1). A tile without
                                // a bitmap gets no texture and is not drawn; drawnCount counts
                                // only textures actually drawn.
                                lock (tile.TextureLock)
                                {
                                    // Ready to be created?
                                    if (tile.TextureInvalid || tile.TextureIndex == -1)
                                    {
                                        // Check if bitmap image exists
                                        if (tile.Bitmap != null)
                                        {
                                            tile.SetDirty(false);

                                            // Create new texture
                                            tile.TextureIndex = owner.m_rd.CreateTexture(tile.Bitmap, 255);
                                            tile.TextureInvalid = false;
                                        }
                                    }

                                    if (0 <= tile.TextureIndex)
                                    {
                                        ++drawnCount;
                                        su.Location = new Arction.RenderingDefinitions.PointFloat(posX, posY);
                                        su.Size = new Arction.RenderingDefinitions.SizeFloat(sizeX, sizeY);

                                        owner.m_rd.DrawTexture(tile.TextureIndex, posX, posY, sizeX, sizeY, reverseX, reverseY);
                                    }
                                }
                            }
                            // Draw as image
                            else
                            {
                                su.Location = new Arction.RenderingDefinitions.PointFloat(posX, posY);
                                su.Size = new Arction.RenderingDefinitions.SizeFloat(sizeX, sizeY);

                                // GDI errors for a single tile are swallowed, so the remaining
                                // tiles are still drawn.
                                try
                                {
                                    DrawTileImage(su, owner, reverseX, reverseY, tile.Bitmap);
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }

                // Cache the bounds?
                if (empyCache)
                {
                    // Only a view in which every tile was current replaces the cache, together
                    // with its zoom level and index range; a partial view leaves the previous
                    // cache in place.
                    this.m_cachedTiles.Clear();
                    this.m_cachedTiles = newCache;

                    this.m_cacheZoomLevel = zl;
                    this.m_cacheBeginX = beginX;
                    this.m_cacheBeginY = beginY;
                    this.m_cacheEndX = maxTilesX;
                    this.m_cacheEndY = maxTilesY;
                }

                // Start updating possible new requests
                if ((!empyCache && 0 < drawnCount) ||
                    (0 < requestTiles.Count && this.m_state != RequestState.Halted && drawnCount == 0))
                {
                    // Reached when the view is incomplete but something was drawn, or when nothing
                    // was drawn, there are tiles to request and the layer is not Halted.
                    foreach (var worker in this.m_workers)
                        worker.SetEnabled(false);

                    var time = System.DateTime.Now;
                    int workerIndex = this.m_nextWorkerIndex;
                    foreach (var tile in requestTiles)
                    {
                        // Tiles in any state other than Requestable or StockImage become Queued.
                        // Stock-image tiles become Requestable again so they are fetched anew.
                        if (tile.State != Tile.TileState.Requestable &&
                            tile.State != Tile.TileState.StockImage)
                            tile.State = Tile.TileState.Queued;
                        if (tile.State == Tile.TileState.StockImage)
                            tile.State = Tile.TileState.Requestable;
                        // Round-robin distribution continues from m_nextWorkerIndex, so successive
                        // frames keep spreading tiles across the workers.
                        tile.WorkerIndex = workerIndex;
                        tile.RequestTime = time;

                        this.m_workers[workerIndex].Enqueue(tile);
                        workerIndex = (workerIndex + 1) % this.m_activeWorkerCount;
                    }

                    this.m_nextWorkerIndex = workerIndex;
                    this.m_requestTime = time;
                    // The pending count is overwritten with this frame's request count, which
                    // OnTileLoaded then counts down.
                    this.m_pendingRequestCount = requestTiles.Count;

                    // Start all async worker threads
                    {
                        foreach (var worker in this.m_workers)
                            worker.Start();
                    }
                }

                // All ready
                lock (this.m_stateLock)
                {
                    if (this.m_state == RequestState.Paused)
                    {
                        this.m_state = RequestState.Idle;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// GDI path for one tile. It obtains a bitmap for the tile data, flips it to match reversed
        /// axes, applies m_iAlphaLevel when that is not 255, and draws it into su through the
        /// overlay image renderer or the render target's Graphics. The working bitmap is disposed
        /// afterwards.
        /// </summary>
        private void DrawTileImage(Arction.RenderingDefinitions.RectangleRD su, LightningChart owner, bool reverseX, bool reverseY, Arction.RenderingDefinitions.IBitmapData image)
        {
            if (owner != null && owner.RenderTarget != null && image != null)
            {
                var source = Arction.RenderingEngine.BitmapDataWinForms.GetImage(image);

                // Map textures not in native coordinate system.
                if (reverseX && !reverseY /*Only X axis reversed, flip horizontally*/) source.RotateFlip(RotateFlipType.RotateNoneFlipX);
                else if (!reverseX && reverseY /*Only Y axis reversed, flip vertically*/) source.RotateFlip(RotateFlipType.Rotate180FlipX);
                else if (reverseY && reverseX /*Both axis reversed, rotate 180 degree*/) source.RotateFlip(RotateFlipType.Rotate180FlipNone);

                // Alpha-level
                if (this.m_iAlphaLevel != 255)
                {
                    // AdjustBitmapAlpha returns a new bitmap, so the previous one is disposed and
                    // replaced.
                    var result = ChartTools.AdjustBitmapAlpha(source, this.m_iAlphaLevel);

                    source.Dispose();
                    source = result;
                }

                // Render
                if (owner.RenderSettings.DeviceType == RenderDeviceType.Overlay)
                {
                    if (owner.ImageRenderingEnabled && owner.RenderTarget.ImageRenderer != null)
                    {
                        owner.RenderTarget.ImageRenderer.DrawImage(source, ExtensionsClass.ToRectangle(su));
                    }
                }
                else
                {
                    if (owner.RenderTarget.Graphics != null)
                    {
                        owner.RenderTarget.Graphics.DrawImage(source, ExtensionsClass.ToRectangle(su));
                    }
                }

                source.Dispose();
            }
        }

        /// <summary>
        /// force to update the map
        /// </summary>
        public void Refresh()
        {
            // Every tile becomes Requestable and the owner is notified. The next Draw then treats
            // each tile as stale and requests it again, while still showing the old images.
            RefreshTiles(true);
        }

        /// <summary>
        ///  Refreshes this layer.
        /// </summary>
        /// <param name="update"> When false, only refresh all the tile states. </param>
        internal void RefreshTiles(bool update)
        {
            // With update false, only the workers are refreshed and no redraw is triggered.
            ResetTileStates();

            if (update)
            {
                NotifyChange(this, this, 0, "");
                return;
            }

            // Refresh all.
            RefreshWorkers();
        }

        /// <summary>
        ///  Sets all the tiles as requestable again.
        /// </summary>
        internal void ResetTileStates()
        {
            // Every tile, loaded or not, becomes Requestable under the m_tiles lock.
            lock (this.m_tiles)
            {
                foreach (DictionaryEntry entry in this.m_tiles)
                {
                    var t = entry.Value as Tile;
                    if (t != null) t.State = Tile.TileState.Requestable;
                }
            }
        }

        /// <summary>
        /// A 403 on a layer type other than Street or Satellite halts the layer and cancels the
        /// queue of every worker; NotifyChange later returns the layer to Idle. Every failure,
        /// whatever its code, raises TileFetchFailed with the status code when handlers are
        /// attached.
        /// </summary>
        internal void OnTileFetchFailed(System.Net.HttpStatusCode statusCode)
        {
            // If forbidden on other than street and satellite layers, break further loading
            if (statusCode == HttpStatusCode.Forbidden &&
              this.m_layerType != LayerType.Street && this.m_layerType != LayerType.Satellite)
            {
                this.m_state = RequestState.Halted;

                var workers = this.m_workers;
                for (int i = 0, length = workers.Length; i < length; ++i)
                {
                    if (workers[i] != null)
                        workers[i].CancelAll();
                }
            }

            if (TileFetchFailed != null)
            {
                TileFetchFailedEventArgs args = new TileFetchFailedEventArgs();
                args.httpStatusCode = statusCode;
                TileFetchFailed(this, args);
            }
        }

        /// <summary>
        ///  Removed from worker.
        /// </summary>
        /// <param name="tile"> Specified Tile object </param>
        internal void RemoveTileFromCollection(Tile tile)
        {
            // Removes the tile's entry by its index key; a key that is not present leaves the
            // table unchanged.
            this.m_tiles.Remove(tile.GetIndexKey());
        }
                
        /// <summary>
        ///  Set this layer as owner of the workers.
        /// </summary>
        /// <returns> True if some of the workers changed. </returns>
        private bool UpdateWorkerOwners()
        {
            // Returns true when SetOwner reported a change for any worker. Every worker is visited
            // even after one reports a change, because |= does not short-circuit.
            var changed = false;

            if (this.m_workers != null)
            {
                foreach (var worker in this.m_workers)
                    changed |= worker.SetOwner(this);
            }

            return changed;
        }

        /// <summary>
        ///  Add texture index for removal.
        /// </summary>
        /// <param name="index">  </param>
        internal void AddTextureToRemove(int index)
        {
            // Indices are only queued here; RemovePendingTextures frees them later, at the end of
            // a batch or after trimming.
            this.m_texturesToRemove.Add(index);
        }

        /// <summary>
        ///  Check if HERE api key is given.
        /// </summary>
        /// <returns>  </returns>
        internal bool HasHEREApiKey()
        {
            // Both null and empty count as no key.
            return !string.IsNullOrEmpty(this.m_strHEREApiKey);
        }

        #endregion

        #region Serialization

        /// <summary>
        /// Runs after the formatter restores the serialized fields. NonSerialized fields keep their
        /// type defaults, since initializers and constructors do not run. UpdateOwner therefore
        /// first rebuilds the runtime state through Initialize, and the lines after it restore the
        /// other defaults. m_owner is cleared so that a later UpdateOwner call with a Map can set
        /// it.
        /// </summary>
        [OnDeserialized]
        public void OnDeserialized(StreamingContext context)
        {
            // Set values first restored.
            UpdateOwner(this);

            // Load Image
            this.m_missingTileImage = ExtensionsClass.ToBitmapData(ChartTools.ImageFromResource("Tiles.fileSystemMissingTileHD.png", System.Reflection.Assembly.GetExecutingAssembly()));
            this.m_refreshIntervalMs = 2000;

            this.m_owner = null;
            this.m_state = RequestState.Idle;

            this.m_serverIndex = 1;

            this.m_lastBeginX = -1000;
            this.m_lastBeginY = -1000;

            this.m_lastZoomLevel = -1;

            this.m_updateIntervalMs = 1000;
            this.m_maxLatitude = MathRoutines.RadiansAsDegrees(Math.Atan(Math.Sinh(Math.PI)));

            this.m_tileGrid = null;

            this.m_oIsInCPC = new object();
        }
        #endregion

        #region Implementation of ChartNode

        /// <summary>
        /// Notify the owner of a change.
        /// </summary>
        /// <param name="sender"> Sender </param>
        /// <param name="arg"> Argument </param>
        /// <param name="code"> Change code </param>
        /// <param name="description"> Change description </param>
        internal override void NotifyChange(object sender, object arg, uint code, string description)
        {
            // Forwards a change to the owning Map. Re-entry is blocked by m_bIsInCPC, the workers
            // are refreshed, a Halted layer becomes Idle, and all workers become active again. The
            // call reaches the Map directly on the UI thread, or through a blocking Invoke from
            // other threads. It is skipped while the chart is disposing or unusable.
            var notification = new ChangeNotification();
            notification.Layer = this;
            notification.Sender = sender;
            notification.Argument = arg;
            notification.Code = code;
            notification.Description = description;

            lock (this.m_oIsInCPC)
            {
                // The test and the set happen under one lock, so of two concurrent callers only
                // one proceeds; the other returns without notifying.
                if (this.m_bIsInCPC) return;
                this.m_bIsInCPC = true;
            }

            try
            {
            RefreshWorkers();

            if (this.m_state == RequestState.Halted)
            {
                // Back to ready state.
                this.m_state = RequestState.Idle;
            }

            this.m_activeWorkerCount = this.m_workerCount;

            if (this.m_owner != null && this.m_owner.ParentNode != null && this.m_owner.OwnerView != null && ExtensionsClass.IsUsable(this.m_owner.OwnerView.OwnerChart, false))
            {
                // Don't invoke when it is not safe to do so.
                lock (this.m_owner.OwnerView.OwnerChart.StateLock)
                {
                    if (this.m_owner.OwnerView.OwnerChart.State == LightningChart.ChartState.Disposing)
                    {
                        lock (this.m_oIsInCPC)
                        {
                            this.m_bIsInCPC = false;
                            return;
                        }
                    }
                }
                // Invoke blocks the calling thread until the UI thread has run
                // ChangeNotification.Invoke, which passes the captured arguments to the Map.
                if (this.m_owner.OwnerChart.InvokeRequired)
                {
                    this.m_owner.OwnerChart.Invoke(new MethodInvoker(notification.Invoke));
                }
                else
                {
                    this.m_owner.NotifyChange(notification.Sender,
                        notification.Argument, notification.Code, notification.Description);
                }
            }
            }
            finally
            {
                lock (this.m_oIsInCPC)
                {
                    this.m_bIsInCPC = false;
                }
            }
        }

        internal override bool UpdateOwner(IChartNodeInt node)
        {
            // Links this layer into the chart tree and passes ownership downward. The Map becomes
            // owner only when it is passed in and no owner is set yet. Missing runtime state is
            // built through Initialize, and the workers and every tile in both tables are given
            // this layer as owner. The result is true when anything changed.
            var anothers_change = base.UpdateOwner(node);

            // Owner check
            if (!ReferenceEquals(node, this) && this.m_owner == null)
            {
                // Get map reference
                anothers_change = true;
                this.m_owner = node as Map;
            }

            if (this.m_tiles == null)
            {
                anothers_change = true;
                this.Initialize();
            }

            if (this.m_bingOptions == null)
            {
                anothers_change |= this.m_bingOptions.UpdateOwner(this);
            }

            anothers_change |= this.UpdateWorkerOwners();

            lock (this.m_tiles)
            {
                foreach (DictionaryEntry entry in this.m_tiles)
                {
                    var child = entry.Value as IChartNodeInt;
                    if (child != null) 
                        anothers_change |= child.UpdateOwner(this);
                }
            }

            // The cached table is walked under the m_tiles lock, the same lock that guards its
            // clearing in ResetTiles.
            lock (this.m_tiles)
            {
                foreach (DictionaryEntry entry in this.m_cachedTiles)
                {
                    var child = entry.Value as IChartNodeInt;
                    if (child != null) 
                        anothers_change |= child.UpdateOwner(this);
                }
            }

            return anothers_change;
        }

        /// <summary>
        /// Convert this instance to a human readable string.
        /// </summary>
        /// <returns> An empty string. </returns>
        public override string ToString()
        {
            return "";
        }

        #endregion

        #region events

        /// <summary>
        /// raised when image fetching failed
        /// </summary>
        public event TileFetchFailedEventHandler TileFetchFailed;

        /// <summary>
        /// Delegate for arg handling 
        /// </summary>
        /// <param name="e">  </param>
        public delegate void TileFetchFailedEventHandler(object sender, TileFetchFailedEventArgs e);
        #endregion

        #region internal/external properties

        /// <summary>
        /// DrawTileImage reads this value: at anything other than 255, the bitmap goes through
        /// ChartTools.AdjustBitmapAlpha before drawing.
        /// </summary>
        [Description("Tile layer alpha level. Valid range is 0..255.")]
        [DefaultValue(typeof(int), "255")]
        public int AlphaLevel
        {
            get
            {
                return this.m_iAlphaLevel;
            }
            set
            {
                this.m_iAlphaLevel = value;
                NotifyChange(this, this, 0, "");
            }
        }

        [Description("Is layer drawn above or below map. Default is above (true).")]
        [DefaultValue(true)]
        public bool AboveVectorMap
        {
            get
            {
                return this.m_bAboveVectorMap;
            }
            set
            {
                this.m_bAboveVectorMap = value;
                NotifyChange(this, this, 0, "");
            }
        }

        [Description("Layer type.")]
        [DefaultValue(typeof(LayerType), "Street")]
        public LayerType Type
        {
            get
            {
                return this.m_layerType;
            }
            set
            {
                // Assigning the same type does nothing; a different type cancels and drops every
                // tile through ResetTiles.
                if (value != this.m_layerType)
                {
                    this.m_layerType = value;
                    this.ResetTiles();
                }
            }
        }

        [Description("ApiKey from Here.")]
        public string HEREApiKey
        {
            get
            {
                return this.m_strHEREApiKey;
            }
            set
            {
                // Any assignment, even of the same key, cancels and drops all tiles through
                // ResetTiles.
                this.m_strHEREApiKey = value;
                this.ResetTiles();
            }
        }

        [Description("Use production server of map provider.")]
        [DefaultValue(true)]
        public bool HEREUseProduction
        {
            get
            {
                return this.m_bHEREUseProduction;
            }
            set
            {
                m_bHEREUseProduction = value;
                NotifyChange(this, this, 0, "");
            }
        }

        [Description("Visible.")]
        [DefaultValue(true)]
        public bool Visible
        {
            get
            {
                return this.m_bVisible;
            }
            set
            {
                this.m_bVisible = value;
                NotifyChange(this, this, 0, "");
            }
        }


        [Description("Cache images to a file folder. Speeds up the tile fetching when using same zoom levels and regions.")]
        [DefaultValue(true)]
        public bool CacheImages
        {
            get
            {
                return this.m_bCacheImages;
            }
            set
            {
                // Turning caching off on a layer type other than Street or Satellite also
                // refreshes the workers through RefreshTiles(false); in every case the owner is
                // notified.
                var oldValue = this.m_bCacheImages;
                this.m_bCacheImages = value;
                if(!this.m_bCacheImages && 
                    oldValue != this.m_bCacheImages &&
                    this.m_layerType != LayerType.Satellite &&
                    this.m_layerType != LayerType.Street)
                {
                    RefreshTiles(false);
                }
                NotifyChange(this, this, 0, "");
            }
        }

        /// <summary>
        /// Read-only view of m_cacheFetchCount; no code in this class changes it.
        /// </summary>
        [Description("Cache fetch count. Use to enhance your cache usage.")]
        [DefaultValue(true)]
        public int CacheFetchCount
        {
            get { return this.m_cacheFetchCount; }
        }


        [Description("Server call count.")]
        public int ServerCallCount
        {
            get { return this.m_serverCallCount; }
        }

        #endregion

        #region threading serve stubs

        /// <summary>
        /// Captures the arguments of one NotifyChange call, so they can be passed to the owning Map
        /// on the UI thread through a MethodInvoker delegate.
        /// </summary>
        private sealed class ChangeNotification
        {
            public TileLayer Layer;

            public object Sender;
            public object Argument;
            public uint Code;
            public string Description;

            public ChangeNotification()
            {
            }

            internal void Invoke()
            {
                // Layer.m_owner is read when the delegate runs on the UI thread, not when the
                // notification is built.
                this.Layer.m_owner.NotifyChange(this.Sender, this.Argument,
                  this.Code, this.Description);
            }
        }

        /// <summary>
        /// UI-thread targets that StopRefreshTimer and StartRefreshTimer post through BeginInvoke.
        /// </summary>
        private void StopRefreshTimerInvoked()
        {
            this.m_refreshTimer.Stop();
        }

        private void StartRefreshTimerInvoked()
        {
            this.m_refreshTimer.Start();
        }
        #endregion

        #region Additional types

        /// <summary>
        ///  Map layer type.
        /// </summary>
        public enum LayerType
        {
            Street = 0,
            Satellite = 1,
        }

        /// <summary>
        /// Selects the tile service; stored in m_mapProvider with HERE as the default.
        /// </summary>
        internal enum MapProvider
        {
            /// <summary>
            ///  Use HERE as map provider
            /// </summary>
            HERE = 0,

            /// <summary>
            ///  Use Bing as map provider.
            /// </summary>
            Bing = 1,
        }

        // Request states
        internal enum RequestState
        {
            /// <summary>
            /// Idle: no batch is being built. UpdatePending: new bounds arrived while busy and wait
            /// in the m_pending fields. Requesting: StartRequests is distributing a batch. Halted:
            /// set after a forbidden response and cleared by NotifyChange. Paused: Draw skips
            /// drawing and returns the state to Idle.
            /// </summary>
            Idle = 0,
            UpdatePending = 1,
            Requesting = 2,
            Halted = 3,
            Paused = 4,
        }
        #endregion
    }
}

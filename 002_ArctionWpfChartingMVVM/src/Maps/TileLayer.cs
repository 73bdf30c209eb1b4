/*
 * Keeps a grid of map tiles for the owner map's current view, fetches missing tiles on background
 * TileDownloader threads and draws the cached ones against the map's X and Y axes. SetViewArea
 * receives each new view; while a fetch is running it stores the request as a pending transaction,
 * which the thread timer or OnTileFetched replays later; otherwise fetchTiles picks the zoom level
 * and hands new Tile objects round-robin to the downloader queues. Finished tiles come back
 * through OnTileFetched, which files them in the shared cache keyed by Tile.GetTileKey and starts
 * a dispatcher timer whose tick raises NotifyChanged so the chart redraws. Draw then converts the
 * cached tiles to pixel rectangles, creates textures when needed, can paint the last complete tile
 * set behind gaps, and requeues tiles that are still missing. In the fetch path the fetch state is
 * read and set under m_oStateLock, and the cache table is locked on itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.Axes;

namespace Arction.Wpf.ChartingMVVM.Maps
{
    /// <summary>
    /// Implements 2D map tile layer.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
    [Description("Map tile layer. Get image to front or back of map.")]
    public class TileLayer : ChartNode, IDDContainer
    {
        #region Fields

        /// <summary>
        /// Serialized settings: the options object is created in Initialize when absent and
        /// disposed in Dispose, and m_layerType mirrors the Type dependency property so worker-side
        /// code can read it without touching the dependency system.
        /// </summary>
        internal BingOptions m_bingOptions;
        internal MapProvider m_mapProvider;
        internal LayerType m_layerType;

        [NonSerialized]
        internal int m_iReservedA;
        [NonSerialized]
        internal int m_iReservedB;
        [NonSerialized]
        internal Map m_ownerMap;
        /// <summary>
        /// Fetch state machine shared by the UI thread, the transaction timer and the downloader
        /// callbacks; Error stops SetViewArea until NotifyChanged resets it to Idle.
        /// </summary>
        [NonSerialized]
        internal FetchState m_fetchState;
        /// <summary>
        /// Monitor object for m_fetchState; Dispose sets it to null, which is why the timer
        /// callback copies the reference before locking it.
        /// </summary>
        [NonSerialized]
        private object m_oStateLock;
        /// <summary>
        /// Tiles of the current zoom level keyed by Tile.GetTileKey(x, y, zoom); threads lock this
        /// table itself before changing it, and Draw and RemoveNonvisibleTiles read it as the
        /// source of what is shown.
        /// </summary>
        [NonSerialized]
        internal Hashtable m_hashtableMemCached;
        /// <summary>
        /// Last tile set that was complete at draw time; Draw swaps it in only when every visible
        /// tile was up to date and paints from it behind gaps while newer tiles are still missing.
        /// </summary>
        [NonSerialized]
        private Hashtable m_hashtableMemCachedInitial;
        /// <summary>
        /// Column and row counts of the visible range, recorded when the zoom level changes; Draw
        /// does nothing while either is zero or negative.
        /// </summary>
        [NonSerialized]
        private int m_iTileCntCurX;
        [NonSerialized]
        private int m_iTileCntCurY;
        /// <summary>
        /// Target view of a postponed transaction; SetViewArea stores these while a fetch runs, and
        /// the timer callback or OnTileFetched replays them through SetViewArea.
        /// </summary>
        [NonSerialized]
        private double m_latTargetTop;
        [NonSerialized]
        private double m_lonTargetLeft;
        [NonSerialized]
        private double m_latTargetSpan;
        [NonSerialized]
        private double m_lonTargetSpan;
        [NonSerialized]
        private double m_targetWidth;
        [NonSerialized]
        private double m_targetHeight;
        /// <summary>
        /// View that the last fetch was started for; SetViewArea compares incoming values against
        /// these to skip repeated requests, and Draw uses them to find the visible tile range.
        /// </summary>
        [NonSerialized]
        internal double m_latTop;
        [NonSerialized]
        internal double m_lonLeft;
        [NonSerialized]
        internal double m_latSpan;
        [NonSerialized]
        internal double m_lonSpan;
        [NonSerialized]
        private double m_width;
        [NonSerialized]
        private double m_height;
        /// <summary>
        /// Zoom level and tile bounds (start inclusive, end exclusive) of the set held in
        /// m_hashtableMemCachedInitial, used by Draw to iterate that fallback set.
        /// </summary>
        [NonSerialized]
        private int m_iTileCachedZz;
        [NonSerialized]
        private int m_iTileCachedX0;
        [NonSerialized]
        private int m_iTileCachedY0;
        [NonSerialized]
        private int m_iTileCachedX;
        [NonSerialized]
        private int m_iTileCachedY;
        /// <summary>
        /// Number of enqueued tiles not yet delivered; OnTileFetched counts it down and treats
        /// reaching zero as the end of the fetch.
        /// </summary>
        [NonSerialized]
        internal int m_tilesLeftToFetch;
        /// <summary>
        /// Thread pool timer whose callback replays a pending transaction; it is created with zero
        /// due time and a 1000 ms period, so the first check runs at once.
        /// </summary>
        [NonSerialized]
        private System.Threading.Timer m_timerTransactionExecution;
        /// <summary>
        /// UI-thread timer used as a one-shot: its tick stops it and raises NotifyChanged, so
        /// bursts of fetched tiles cause one redraw request.
        /// </summary>
        [NonSerialized]
        private DispatcherTimer m_dispatcherTimerRefresh;
        /// <summary>
        /// Measures time since the last progressive redraw during a fetch; OnTileFetched compares
        /// it with m_redrawIntervalMs.
        /// </summary>
        [NonSerialized]
        private System.Diagnostics.Stopwatch m_dateTimeFetchStopWatch;
        [NonSerialized]
        private DateTime m_dateTimeFetchStartTime;
        /// <summary>
        /// One downloader per worker thread; tiles carry the index of the downloader whose queue
        /// holds them, so StopTileFetching can remove them from that queue.
        /// </summary>
        [NonSerialized]
        private TileDownloader[] m_arrayDownloaders;
        /// <summary>
        /// m_threadsInUse is how many downloaders receive tiles in the round-robin, m_threadCurrent
        /// is the next queue index and m_threadsTotal is the number of downloaders created in
        /// Initialize.
        /// </summary>
        [NonSerialized]
        private int m_threadsInUse;
        [NonSerialized]
        private int m_threadCurrent;
        [NonSerialized]
        private int m_threadsTotal;
        /// <summary>
        /// Texture IDs waiting to be deleted on the chart's render device; deletion is deferred to
        /// deleteQueuedTextures, which runs on the caller of RemoveNonvisibleTiles, at the end of a
        /// fetch or in Dispose.
        /// </summary>
        [NonSerialized]
        private List<int> m_listTextures;
        /// <summary>
        /// Set by OnTileFetched when the cache grows past four times the visible tile count; the
        /// next render-device Draw clears it and trims the cache.
        /// </summary>
        [NonSerialized]
        private bool m_purgeDiscardedTilesRequired;
        /// <summary>
        /// True while OnRefreshTimerTick is inside NotifyChanged; a tick arriving meanwhile
        /// reschedules itself instead of notifying again.
        /// </summary>
        [NonSerialized]
        private bool m_timerUpdateActive;
        /// <summary>
        /// Visible tile count from the last Draw, the base of the cache purge threshold in
        /// OnTileFetched; zero disables that check.
        /// </summary>
        [NonSerialized]
        private int m_tileCountTotal;
        [NonSerialized]
        internal int m_iCurrentZoomLevel;
        /// <summary>
        /// Created on first use in GetVisibleTiles and reset to null after deserialization.
        /// </summary>
        [NonSerialized]
        private EstimateVisibleTiles m_visibleTilesEstimator;

        /// <summary>
        /// Re-entrancy flag for NotifyChanged, read and written only under m_oIsInCPC.
        /// </summary>
        private bool m_bIsInCPC;

        /// <summary>
        /// Mirrors of the dependency properties, kept in plain fields so drawing and fetching code
        /// can read them from any thread; the property-changed callbacks keep them in step.
        /// </summary>
        internal int m_iAlphaLevel = 255; // 0..255
        internal bool m_bAboveVectorMap = true; // draw above or below vector map
        internal int m_iMaxZoomLevel = 20;
        internal bool m_bVisible = true;
        internal bool m_bCacheImages = true;
        internal string m_strHEREApiKey = "";
        internal bool m_bHEREUseProduction = true;

        [NonSerialized]
        internal IBitmapData m_backgroundImage = ExtensionsClass.ToBitmapData(ChartTools.ImageFromResource(ResourceStrings.Get(48037), Assembly.GetExecutingAssembly()));
        /// <summary>
        /// A fetch in progress asks for a redraw at most once per this many milliseconds, so partly
        /// loaded views appear progressively.
        /// </summary>
        [NonSerialized]
        internal int m_redrawIntervalMs = 2000;
        /// <summary>
        /// Cycled by AdvanceAnimationFrame; its value stays in 1..4.
        /// </summary>
        [NonSerialized]
        internal int m_animationFrame = 1;
        /// <summary>
        /// Tile origin of the previous fetch; the -1000 start is outside any valid tile index, so
        /// the first comparison in fetchTiles always sees a moved origin.
        /// </summary>
        [NonSerialized]
        private int m_iTileCntCurX0 = -1000;
        [NonSerialized]
        private int m_iTileCntCurY0 = -1000;
        /// <summary>
        /// Zoom level of the previous fetch; -1 forces fetchTiles into the branch that clears the
        /// cache and requests every visible tile.
        /// </summary>
        [NonSerialized]
        private int m_iCurrentZoomLevelPrev = -1;
        [NonSerialized]
        private int m_transactionPostponeMs = 1000;
        /// <summary>
        /// Latitude limit of the square Web Mercator projection, atan(sinh(pi)) in degrees, about
        /// 85.0511; tiles whose corner lies beyond it are not fetched.
        /// </summary>
        [NonSerialized]
        private double m_latMercatorMax = MathRoutines.RadiansAsDegrees(Math.Atan(Math.Sinh(Math.PI)));

        /// <summary>
        /// Lock object for m_bIsInCPC; recreated in OnDeserialized because non-serialized fields
        /// are not restored.
        /// </summary>
        [NonSerialized]
        private object m_oIsInCPC = new object();

        #endregion  // Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TileLayer" /> class.
        /// </summary>
        public TileLayer()
        {
            // Builds downloaders, caches and timers; no owner is set yet, so SetOwnerReferences
            // later adopts the map as owner.
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TileLayer" /> class.
        /// </summary>
        /// <param name="owner">Owner map.</param>
        public TileLayer(Map owner)
            : base(owner)
        {
            // The owner is stored just before Initialize, so Initialize and SetOwnerReferences run
            // with the owner map already known.
            m_iAlphaLevel = 255;
            m_bAboveVectorMap = true;
            m_iMaxZoomLevel = 20;
            m_bVisible = true;
            m_bCacheImages = true;
            m_strHEREApiKey = "";
            m_bHEREUseProduction = true;
            m_backgroundImage = ExtensionsClass.ToBitmapData(ChartTools.ImageFromResource(ResourceStrings.Get(48058), Assembly.GetExecutingAssembly()));
            m_redrawIntervalMs = 2000;
            m_animationFrame = 1;
            m_iTileCntCurX0 = -1000;
            m_iTileCntCurY0 = -1000;
            m_iCurrentZoomLevelPrev = -1;
            m_transactionPostponeMs = 1000;
            m_latMercatorMax = MathRoutines.RadiansAsDegrees(Math.Atan(Math.Sinh(Math.PI)));
            m_oIsInCPC = new object();
            m_ownerMap = owner;
            Initialize();
        }

        #endregion

        #region Disposing

        /// <summary>
        /// Releases resources.
        /// </summary>
        /// <param name="disposing">True when called from Dispose.</param>
        protected override void Dispose(bool disposing)
        {
            // Managed cleanup is ordered: tile draw data and timers first so no new redraw or
            // transaction starts, then downloaders are terminated, cached tiles disposed and
            // textures deleted while m_ownerMap still gives access to the chart.
            if (disposing)
            {
                FreeTileDrawData(DrawDataRelease.Disposing);

                if (m_dispatcherTimerRefresh != null)
                {
                    m_dispatcherTimerRefresh.Stop();
                    // Detaching the handler releases the timer's reference to this layer.
                    m_dispatcherTimerRefresh.Tick -= OnRefreshTimerTick;
                    m_dispatcherTimerRefresh = null;
                }

                if (m_timerTransactionExecution != null)
                {
                    m_timerTransactionExecution.Dispose();
                    m_timerTransactionExecution = null;
                }

                if (m_arrayDownloaders != null)
                {
                    for (int count = m_arrayDownloaders.Length, i = 0; i < count; i++)
                    {
                        if (m_arrayDownloaders[i] != null)
                        {
                            // Terminate is called before Stop, and the slot is cleared so later
                            // loops over the array skip it.
                            m_arrayDownloaders[i].Terminate();
                            m_arrayDownloaders[i].Stop();
                            m_arrayDownloaders[i] = null;
                        }
                    }
                }

                if (m_hashtableMemCached != null)
                {
                    foreach (DictionaryEntry item in m_hashtableMemCached)
                    {
                        // Entries are disposed only when they implement IDisposable; then the
                        // table is emptied so no later code reaches disposed tiles.
                        IDisposable disposableObject = item.Value as IDisposable;
                        if (disposableObject != null)
                        {
                            disposableObject.Dispose();
                        }
                    }
                    m_hashtableMemCached.Clear();
                }

                if (m_hashtableMemCachedInitial != null)
                {
                    foreach (DictionaryEntry item in m_hashtableMemCachedInitial)
                    {
                        IDisposable disposableObject = item.Value as IDisposable;
                        if (disposableObject != null)
                        {
                            disposableObject.Dispose();
                        }
                    }
                    m_hashtableMemCachedInitial.Clear();
                }

                // Unlinks the layer from the owner map's layer list before the owner reference is
                // dropped below.
                if (m_ownerMap != null && m_ownerMap.m_layers != null)
                    m_ownerMap.m_layers.Remove(this);

                if (m_listTextures != null)
                {
                    // Texture deletion needs the owner's chart, so this has to run before
                    // m_ownerMap is set to null; negative IDs mean no texture and are only removed
                    // from the list.
                    while (m_listTextures.Count > 0)
                    {
                        int textureID = m_listTextures[0];
                        if (0 <= textureID)
                        {
                            ExtensionsClass.DeleteTexture(m_ownerMap.m_view.m_chart, ref textureID);
                        }

                        m_listTextures.RemoveAt(0);
                    }
                }

                if (m_bingOptions != null)
                    m_bingOptions.Dispose();

                // AppDomain.UnhandledException is a static event, so the subscription made in
                // Initialize would otherwise keep this instance reachable.
                AppDomain.CurrentDomain.UnhandledException -= OnUnhandledException;
            }

            // These references are dropped on both paths; the timer callback then sees a null
            // state lock and returns.
            m_ownerMap = null;
            m_arrayDownloaders = null;
            m_oIsInCPC = null;
            m_dateTimeFetchStopWatch = null;
            m_oStateLock = null;
            m_bingOptions = null;
            base.Dispose(disposing);
        }

        #endregion

        #region IDDContainer implementation

        /// <summary>
        /// Explicit IDDContainer member that lets the chart drop per-tile draw data while keeping
        /// the tiles cached.
        /// </summary>
        void IDDContainer.FreeDrawData()
        {
            FreeTileDrawData(DrawDataRelease.FreeDrawData);
        }

        #endregion

        #region Internal

        /// <summary>
        /// Asks each tile in both the current cache and the fallback set to release its draw data;
        /// the tiles themselves stay in the tables.
        /// </summary>
        internal void FreeTileDrawData(DrawDataRelease release)
        {
            foreach (object item in m_hashtableMemCached.Values)
            {
                ((Tile)item).ReleaseDrawData();
            }

            foreach (object item in m_hashtableMemCachedInitial.Values)
            {
                ((Tile)item).ReleaseDrawData();
            }
        }

        /// <summary>
        /// Applies a new layer type: tiles in flight are stopped, the previous zoom is set to -1 so
        /// the next fetch requests every visible tile, and both caches are emptied.
        /// </summary>
        private void onLayerTypeChanged()
        {
            releaseAllTiles(m_hashtableMemCached);
            m_iCurrentZoomLevelPrev = -1;
            m_fetchState = FetchState.Idle;

            // Only Street and Satellite use all downloaders; any other type is served by a single
            // thread.
            if (m_layerType != LayerType.Street && m_layerType != LayerType.Satellite)
                m_threadsInUse = 1;
            else
                m_threadsInUse = m_threadsTotal;

            lock (m_hashtableMemCached)
            {
                m_hashtableMemCached.Clear();
                m_hashtableMemCachedInitial.Clear();
            }

            resumeDownloaders();

            // m_fetchState was set to Idle above, so the re-fetch branch runs only if another
            // thread changed the state in between; otherwise a change notification makes the chart
            // redraw and request tiles.
            if (m_fetchState != FetchState.Idle)
            {
                SetViewArea(m_latTop, m_lonLeft, m_latSpan, m_lonSpan, m_width, m_height);
                return;
            }

            NotifyChanged(this, this, 0u, "");
        }

        /// <summary>
        /// Reattaches downloaders that lost their owner (for example after deserialization) and
        /// resumes each one; null slots, such as those cleared in Dispose, are skipped.
        /// </summary>
        private void resumeDownloaders()
        {
            for (int i = 0; i < m_threadsTotal; i++)
            {
                if (m_arrayDownloaders[i] != null)
                {
                    if (m_arrayDownloaders[i].m_owner == null)
                        m_arrayDownloaders[i].SetOwner(this);

                    m_arrayDownloaders[i].Resume();
                }
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Removes tiles that are not near the visible area from memory cache.
        /// </summary>
        public void RemoveNonvisibleTiles()
        {
            // Keeps a margin of three tiles around the visible range. For example, with visible
            // columns 10..13 the kept columns start at 7, and tilesX = 13 + 3 - 7 + 1 = 10, so
            // columns 7..16 survive.
            PointInt tileLT = Tile.CoordinateToTile(m_lonLeft, m_latTop, m_iCurrentZoomLevel);
            int tileMinX = tileLT.X - 3;
            int tileMinY = tileLT.Y - 3;
            // Near the left or top edge the margin is cut at index 0 instead of going negative.
            if (tileMinX < 0) tileMinX = 0;
            if (tileMinY < 0) tileMinY = 0;

            PointInt tileRB = Tile.CoordinateToTile(m_lonLeft + m_lonSpan, m_latTop - m_latSpan, m_iCurrentZoomLevel);
            int tilesX = tileRB.X + 3 - tileMinX + 1;
            int tilesY = tileRB.Y + 3 - tileMinY + 1;

            Hashtable tilesToKeep = new Hashtable(tilesX * tilesY);
            int tileCount = Tile.GetTileCount(m_iCurrentZoomLevel);
            // Trims the kept range at the tile count of the zoom level, so no key past the last
            // column or row is built.
            if (tileCount < tileMinX + tilesX) tilesX = tileCount - tileMinX;
            if (tileCount < tileMinY + tilesY) tilesY = tileCount - tileMinY;

            lock (m_hashtableMemCached)
            {
                for (int row = 0; row < tilesY; row++)
                {
                    for (int column = 0; column < tilesX; column++)
                    {
                        int x = column + tileMinX;
                        int y = row + tileMinY;
                        long tileID = Tile.GetTileKey(x, y, m_iCurrentZoomLevel);
                        if (m_hashtableMemCached.ContainsKey(tileID))
                        {
                            Tile tile = m_hashtableMemCached[tileID] as Tile;
                            tilesToKeep.Add(tileID, tile);
                        }
                    }
                }

                // The table is rebuilt from the kept tiles under the same lock, so other threads
                // never see a half-filled cache.
                m_hashtableMemCached.Clear();
                foreach (DictionaryEntry item in tilesToKeep)
                    m_hashtableMemCached.Add(item.Key, item.Value);
            }

            // Tiles dropped above may have queued their textures, so queued deletions are flushed
            // right after the trim.
            deleteQueuedTextures();
        }

        #endregion

        /// <summary>
        /// Deletes queued textures in FIFO order through the owner's chart; IDs below zero are
        /// removed from the list without a delete call.
        /// </summary>
        private void deleteQueuedTextures()
        {
            while (0 < m_listTextures.Count)
            {
                int textureID = m_listTextures[0];
                if (0 <= textureID)
                {
                    ExtensionsClass.DeleteTexture(m_ownerMap.m_view.m_chart, ref textureID);
                }

                m_listTextures.RemoveAt(0);
            }
        }

        /// <summary>
        /// Prepares all runtime state; it runs from the constructors and again from SetViewArea or
        /// SetOwnerReferences when the cache is missing, as after deserialization, so each resource
        /// is released before being replaced.
        /// </summary>
        private void Initialize()
        {
            // ServicePointManager.DefaultConnectionLimit is process-wide; raising it lets several
            // downloaders keep HTTP connections to the same tile host open at once.
            System.Net.ServicePointManager.DefaultConnectionLimit = 50;

            // Removing the handler before adding it keeps one subscription when Initialize runs
            // more than once on the same instance.
            AppDomain.CurrentDomain.UnhandledException -= OnUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;

            // One worker per core minus one, capped by the chart's positive thread limit and never
            // below one. For example, 8 cores with a limit of 4 gives 4, and a single-core machine
            // gives 0, which is raised to 1.
            m_threadsInUse = Environment.ProcessorCount - 1;
            int maxThreadCount = LightningChart.GetMaxThreadCount();
            if (0 < maxThreadCount && maxThreadCount < m_threadsInUse)
                m_threadsInUse = maxThreadCount;
            if (m_threadsInUse < 1)
                m_threadsInUse = 1;

            // The full count is remembered so it can be restored after a layer type that uses a
            // single thread.
            m_threadsTotal = m_threadsInUse;

            if (m_arrayDownloaders != null)
            {
                foreach (TileDownloader th in m_arrayDownloaders)
                    th.Dispose();
            }
            // Each downloader gets its index, which matches the thread ID stored in the tiles it
            // receives.
            m_arrayDownloaders = new TileDownloader[m_threadsInUse];
            for (int i = 0; i < m_threadsInUse; i++)
                m_arrayDownloaders[i] = new TileDownloader(this, i);

            m_threadCurrent = 0;

            m_oStateLock = new object();
            if (m_bingOptions == null)
                m_bingOptions = new BingOptions(this);

            if (m_hashtableMemCached != null)
            {
                foreach (object item in m_hashtableMemCached)
                    ((Tile)item).Dispose();

                m_hashtableMemCached.Clear();
            }
            m_hashtableMemCached = new Hashtable();

            if (m_hashtableMemCachedInitial != null)
            {
                foreach (object item in m_hashtableMemCachedInitial)
                    ((Tile)item).Dispose();

                m_hashtableMemCachedInitial.Clear();
            }
            m_hashtableMemCachedInitial = new Hashtable();

            if (m_timerTransactionExecution != null)
            {
                m_timerTransactionExecution.Dispose();
            }
            // Creating the timer with zero due time checks for a pending transaction right away
            // and then once per second.
            m_timerTransactionExecution = new System.Threading.Timer(doTimerTickCallback, null, 0, 1000);

            if (m_dispatcherTimerRefresh == null)
                m_dispatcherTimerRefresh = new DispatcherTimer();
            // Removing the tick handler before adding it keeps a reused dispatcher timer from
            // firing the handler twice.
            m_dispatcherTimerRefresh.Tick -= OnRefreshTimerTick;
            m_dispatcherTimerRefresh.Tick += OnRefreshTimerTick;

            m_dateTimeFetchStopWatch = new System.Diagnostics.Stopwatch();
            m_dateTimeFetchStartTime = new DateTime(0);
            m_listTextures = new List<int>();

            // Passing this as source does not set an owner; the call initializes the options,
            // downloaders and cached tiles with this layer as their owner.
            SetOwnerReferences(this);
        }

        private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
        }

        #region Public methods

        /// <summary>
        /// Gets zoom level.
        /// </summary>
        /// <returns>Current zoom level.</returns>
        public int GetZoomLevel()
        {
            // The value is the level chosen by the last fetch after clamping, not the last raw
            // CalculateZoomLevel result.
            return m_iCurrentZoomLevel;
        }

        #endregion

        #region Internal

        /// <summary>
        /// The estimator is created on first use and recomputes only when the requested bounds
        /// differ from the last area it saw.
        /// </summary>
        internal List<TileID> GetVisibleTiles()
        {
            if (m_visibleTilesEstimator == null)
                m_visibleTilesEstimator = new EstimateVisibleTiles(this);

            if (!m_visibleTilesEstimator.IsSameArea(m_lonLeft, m_latTop, m_lonLeft + m_lonSpan, m_latTop + m_latSpan))
            {
                m_visibleTilesEstimator.Estimate();
            }

            return m_visibleTilesEstimator.GetVisibleTiles();
        }

        /// <summary>
        /// Entry point for view changes. An identical view at an unchanged zoom is ignored, a
        /// running or pending fetch turns the request into a postponed transaction, and otherwise
        /// tiles are fetched immediately.
        /// </summary>
        internal void SetViewArea(double latTop, double lonLeft, double latSpan, double lonSpan, double width, double height)
        {
            // Without a cache the layer has not been initialized (for example after
            // deserialization), so all runtime state is rebuilt first.
            if (m_hashtableMemCached == null)
                Initialize();

            if (m_latTop == latTop && m_lonLeft == lonLeft && m_latSpan == latSpan &&
                m_lonSpan == lonSpan && m_width == width && m_height == height &&
                m_iCurrentZoomLevelPrev == m_iCurrentZoomLevel)
            {
                // With nothing pending and the view unchanged, the periodic transaction check is
                // no longer needed and its timer is disposed.
                if (m_fetchState == FetchState.Idle && m_timerTransactionExecution != null)
                {
                    m_timerTransactionExecution.Dispose();
                    m_timerTransactionExecution = null;
                }
                return;
            }

            // After an error, such as a 403 response for a non-street, non-satellite layer, no
            // fetch is started until NotifyChanged resets the state.
            if (m_fetchState == FetchState.Error)
                return;

            lock (m_oStateLock)
            {
                // Only the latest target is kept: each new request overwrites the stored view, so
                // a fast pan replays just its final position.
                if (m_fetchState == FetchState.Fetching || m_fetchState == FetchState.TransactionPending)
                {
                    m_fetchState = FetchState.TransactionPending;
                    m_latTargetTop = latTop;
                    m_lonTargetLeft = lonLeft;
                    m_latTargetSpan = latSpan;
                    m_lonTargetSpan = lonSpan;
                    m_targetWidth = width;
                    m_targetHeight = height;
                    int zoomLevelTarget = CalculateZoomLevel(latTop, lonLeft, latTop + latSpan, lonLeft + lonSpan, width, height);
                    // When the target needs a different zoom, the tiles being fetched now are
                    // stopped and their images released, since they would be dropped when they
                    // arrive.
                    if (m_iCurrentZoomLevel != zoomLevelTarget)
                    {
                        lock (m_hashtableMemCached)
                        {
                            releaseAllTiles(m_hashtableMemCached);
                        }
                    }
                    // Restarting the timer makes its callback check the pending transaction at
                    // once and then every second.
                    restartTransactionTimer();
                    return;
                }

                // The state was not Error at the unlocked check above, so this branch catches an
                // Error set by another thread meanwhile; it records the view as target and returns
                // to Idle so the fetch below can run.
                if (m_fetchState == FetchState.Error)
                {
                    m_latTargetTop = latTop;
                    m_lonTargetLeft = lonLeft;
                    m_latTargetSpan = latSpan;
                    m_lonTargetSpan = lonSpan;
                    m_targetWidth = width;
                    m_targetHeight = height;
                    m_fetchState = FetchState.Idle;
                }
            }

            fetchTiles(latTop, lonLeft, latSpan, lonSpan, width, height);
        }

        /// <summary>
        /// Cycles the frame counter inside 1..4: from 1 it gives (2 % 4) + 1 = 3, and from 3 it
        /// gives (4 % 4) + 1 = 1.
        /// </summary>
        internal void AdvanceAnimationFrame()
        {
            m_animationFrame = (m_animationFrame + 1) % 4 + 1;
        }

        /// <summary>
        /// Replaces the transaction timer so its first tick comes immediately rather than at the
        /// old timer's next period.
        /// </summary>
        private void restartTransactionTimer()
        {
            ExtensionsClass.DisposeTimer(m_timerTransactionExecution);
            m_timerTransactionExecution = new System.Threading.Timer(doTimerTickCallback, null, 0, 1000);
        }

        /// <summary>
        /// Works out the zoom level and tile range for a view, selects the tiles not already cached
        /// and distributes them over the downloaders. The state is Fetching during the method and
        /// Idle at its end; the tiles themselves arrive later through OnTileFetched.
        /// </summary>
        private void fetchTiles(double latTop, double lonLeft, double latSpan, double lonSpan, double width, double height)
        {
            FetchState stateOnEntrance;
            lock (m_oStateLock)
            {
                // A second caller arriving while a fetch is being prepared returns at once;
                // SetViewArea turns such calls into pending transactions instead.
                if (m_fetchState == FetchState.Fetching)
                    return;

                m_fetchState = FetchState.Fetching;
                stateOnEntrance = m_fetchState;
            }

            // The current view is stored before the zoom is computed so Draw,
            // RemoveNonvisibleTiles and the equality check in SetViewArea all see this request.
            m_latTop = latTop;
            m_lonLeft = lonLeft;
            m_latSpan = latSpan;
            m_lonSpan = lonSpan;
            m_width = width;
            m_height = height;

            m_iCurrentZoomLevel = CalculateZoomLevel(latTop, lonLeft, latTop + latSpan, lonLeft + lonSpan, width, height);

            // The level is raised to at least 5 and forced to 5 when the span covers the whole
            // world; the maximum level is applied last, so a MaxZoomLevel of 3 gives 3 even though
            // the lower bound is 5.
            if (m_iCurrentZoomLevel < 5)
                m_iCurrentZoomLevel = 5;

            if (180.0 <= latSpan || 360.0 <= lonSpan)
                m_iCurrentZoomLevel = 5;

            if (m_iMaxZoomLevel < m_iCurrentZoomLevel)
                m_iCurrentZoomLevel = m_iMaxZoomLevel;

            Tile.GetTileSizeDegrees(m_iCurrentZoomLevel);

            // Tiles per axis at this level, 2^zoom; for example 32 at level 5, giving valid
            // indices 0..31.
            int maxTileCount = 1 << m_iCurrentZoomLevel;
            PointInt tileLT = Tile.CoordinateToTile(lonLeft, latTop, m_iCurrentZoomLevel);
            int iTileMinX = tileLT.X;
            int iTileMinY = tileLT.Y;

            if (iTileMinX < 0) iTileMinX = 0;
            if (iTileMinY < 0) iTileMinY = 0;

            double lonRight = lonLeft + lonSpan;
            double latBottom = latTop - latSpan;
            // Check that all points are within range.
            if (180.0 < lonRight) lonRight = 180.0;
            if (latBottom < -m_latMercatorMax) latBottom = -(m_latMercatorMax + 0.01);

            PointInt tileRB = Tile.CoordinateToTile(lonRight, latBottom, m_iCurrentZoomLevel);
            // Counts are inclusive of both corner tiles; for example columns 10 through 13 give 13
            // + 1 - 10 = 4.
            int iTilesX = tileRB.X + 1 - iTileMinX;
            int iTilesY = tileRB.Y + 1 - iTileMinY;

            List<PointInt> pointsToFetch = new List<PointInt>(iTilesX * iTilesY);

            // A new zoom level makes every cached tile unusable, so the cache is cleared and every
            // tile in range is requested except those whose top-left corner falls outside the
            // projected world.
            if (m_iCurrentZoomLevelPrev != m_iCurrentZoomLevel)
            {
                m_iCurrentZoomLevelPrev = m_iCurrentZoomLevel;
                lock (m_hashtableMemCached)
                {
                    m_hashtableMemCached.Clear();
                }
                m_iTileCntCurX = iTilesX;
                m_iTileCntCurY = iTilesY;
                int xS = iTileMinX + iTilesX;
                int yS = iTileMinY + iTilesY;
                // The loop end is cut at the tile count so indices never reach 2^zoom.
                if (maxTileCount < xS) xS = maxTileCount;
                if (maxTileCount < yS) yS = maxTileCount;
                for (int x = iTileMinX; x < xS; x++)
                {
                    for (int y = iTileMinY; y < yS; y++)
                    {
                        PointDouble2D tileLTpoint = Tile.TileToCoordinate(x, y, m_iCurrentZoomLevel);

                        if (tileLTpoint.X < -180.0 || // do not draw tiles outside of world
                             180.0 <= tileLTpoint.X ||
                             tileLTpoint.Y <= -m_latMercatorMax ||
                             m_latMercatorMax < tileLTpoint.Y)
                            continue;
                        pointsToFetch.Add(new PointInt(x, y));
                    }
                }

                m_iTileCntCurX0 = iTileMinX;
                m_iTileCntCurY0 = iTileMinY;
            }
            else
            {
                // At the same zoom, tiles are requested only when the tile origin moved; a change
                // of view size with the same origin requests nothing here, and Draw queues any
                // missing tile later.
                int xDiff = iTileMinX - m_iTileCntCurX0;
                int yDiff = iTileMinY - m_iTileCntCurY0;
                m_iTileCntCurX0 = iTileMinX;
                m_iTileCntCurY0 = iTileMinY;

                int xS = iTileMinX + iTilesX;
                int yS = iTileMinY + iTilesY;

                // First, search for non-cached tiles.
                if (xDiff != 0 || yDiff != 0)
                {
                    if (maxTileCount < xS) xS = maxTileCount;
                    if (maxTileCount < yS) yS = maxTileCount;
                    for (int x = iTileMinX; x < xS; x++)
                    {
                        for (int y = iTileMinY; y < yS; y++)
                        {
                            PointDouble2D tileLTpoint = Tile.TileToCoordinate(x, y, m_iCurrentZoomLevel);

                            if (tileLTpoint.X < -180.0
                                 || 180.0 <= tileLTpoint.X
                                 || tileLTpoint.Y <= -m_latMercatorMax
                                 || m_latMercatorMax < tileLTpoint.Y)
                                continue;

                            long tileID = Tile.GetTileKey(x, y, m_iCurrentZoomLevel);

                            // A tile is requested when it is absent from the cache or when its
                            // cached entry was discarded or is being destroyed.
                            if (m_hashtableMemCached.ContainsKey(tileID) == false)
                            {
                                pointsToFetch.Add(new PointInt(x, y));
                            }
                            else
                            {
                                Tile tile = m_hashtableMemCached[tileID] as Tile;
                                if (tile.m_state == Tile.TileState.Discarded ||
                                    tile.m_state == Tile.TileState.Destroying)
                                    pointsToFetch.Add(new PointInt(x, y));
                            }
                        }
                    }
                }
            }

            int pointsToFetchCount = pointsToFetch.Count;
            // Set to the candidate count first; if the tiles are enqueued below, it is recounted
            // as only the tiles that pass validation.
            m_tilesLeftToFetch = pointsToFetchCount;

            // Cached currently used values.
            int iCurrentZoomLevel = m_iCurrentZoomLevel;
            LayerType layerType = m_layerType;

            // Now, do the actual work.
            if (0 < pointsToFetchCount && stateOnEntrance != FetchState.TransactionPending)
            {
                DateTime timeFetchStart = DateTime.Now;
                // Queued work for the previous view is cleared before new tiles are distributed.
                foreach (TileDownloader th in m_arrayDownloaders)
                    th.ClearQueue(false);

                m_threadCurrent = 0;
                m_tilesLeftToFetch = 0;

                // Round-robin distribution: with 3 threads and 7 tiles, the tiles go to queues 0,
                // 1, 2, 0, 1, 2, 0, so queue 0 receives three and the others two each;
                // m_threadCurrent keeps the next index for later calls.
                for (int iter = 0; iter < pointsToFetchCount; iter++)
                {
                    PointInt point = pointsToFetch[iter];
                    if (validateTileID(iCurrentZoomLevel, point.X, point.Y))
                    {
                        Tile tile = new Tile(this, m_threadCurrent, timeFetchStart, point.X, point.Y, iCurrentZoomLevel, layerType);
                        // Use the counter as thread index.
                        m_arrayDownloaders[m_threadCurrent].Enqueue(tile);
                        m_threadCurrent = (m_threadCurrent + 1) % m_threadsInUse;
                        m_tilesLeftToFetch++;
                    }
                }

                // Stored so tiles created later in Draw carry the start time of the current fetch.
                m_dateTimeFetchStartTime = timeFetchStart;

                foreach (TileDownloader th in m_arrayDownloaders)
                    th.StartFetching();

                // The progressive redraw interval is measured from the start of the fetch.
                m_dateTimeFetchStopWatch.Reset();
                m_dateTimeFetchStopWatch.Start();
            }

            lock (m_oStateLock)
            {
                // Idle here means the request has been handed to the downloaders; their
                // completions then arrive independently through OnTileFetched.
                m_fetchState = FetchState.Idle;
            }
        }

        /// <summary>
        /// Accepts indices from 0 up to and including 2^zoom of the current level, so a tile one
        /// past the last index also passes.
        /// </summary>
        private bool validateTileID(int zoomLevel, int x, int y)
        {
            int tileLimit = 1 << m_iCurrentZoomLevel;

            return 0 <= x && x <= tileLimit && 0 <= y && !(y > tileLimit);
        }

        /// <summary>
        /// A cached tile counts as current only when its fetch succeeded, it matches the requested
        /// position, zoom and layer type, and it still holds an image.
        /// </summary>
        private bool isTileUpToDate(Tile tileToTest, int x, int y, int zoomLevel, LayerType layerType)
        {
            return tileToTest != null &&
                   tileToTest.m_state == Tile.TileState.FetchSuccess &&
                   tileToTest.m_zoomLevel == zoomLevel &&
                   tileToTest.m_layerType == layerType &&
                   tileToTest.m_xTileNum == x &&
                   tileToTest.m_yTileNum == y &&
                   tileToTest.m_res != null;
        }

        /// <summary>
        /// Stops each given tile in turn through StopTileFetching.
        /// </summary>
        private void releaseTiles(IEnumerable<Tile> tilesToRelease)
        {
            foreach (Tile tile in tilesToRelease)
            {
                StopTileFetching(tile);
            }
        }

        /// <summary>
        /// Stops every tile in a cache table; an empty table returns before taking the lock, and
        /// entries that are not Tile objects are skipped.
        /// </summary>
        private void releaseAllTiles(Hashtable tilesToRelease)
        {
            if (tilesToRelease.Keys.Count < 1)
                return;

            lock (tilesToRelease)
            {
                IEnumerator cachedEnumerator = tilesToRelease.Values.GetEnumerator();
                while (cachedEnumerator.MoveNext())
                {
                    Tile tile = cachedEnumerator.Current as Tile;
                    if (tile != null)
                        StopTileFetching(tile);
                }
            }
        }

        /// <summary>
        /// Removes the tile from the queue of the downloader it was assigned to, marks it aborted
        /// and frees its image, so a late completion can tell it was cancelled.
        /// </summary>
        private void StopTileFetching(Tile tile)
        {
            if (tile != null)
            {
                m_arrayDownloaders[tile.m_threadID].Remove(tile);
                tile.SetAborted(true);
                tile.ReleaseImage();
            }
        }

        /// <summary>
        /// Runs on a thread pool thread. The lock reference is copied first because Dispose sets
        /// m_oStateLock to null; with no lock the layer is gone and the callback returns.
        /// </summary>
        private void doTimerTickCallback(object state)
        {
            bool startTransaction = false;
            object stateLock = m_oStateLock;
            if (stateLock == null)
                return;
            lock (stateLock)
            {
                // A pending transaction is consumed once: the timer is disposed, the state returns
                // to Idle and the stored target is replayed after the lock is released.
                if (m_fetchState == FetchState.TransactionPending)
                {
                    ExtensionsClass.DisposeTimer(m_timerTransactionExecution);
                    m_timerTransactionExecution = null;
                    m_fetchState = FetchState.Idle;
                    startTransaction = true;
                }
            }

            if (startTransaction)
            {
                SetViewArea(m_latTargetTop, m_lonTargetLeft, m_latTargetSpan, m_lonTargetSpan, m_targetWidth, m_targetHeight);
            }
        }

        /// <summary>
        /// Walks tile rows at maxZoomLevel downward from the row containing fromLatitude, adding
        /// one to the level per row while the latitude distance is smaller than the row's lower
        /// edge; the loop also stops once the level reaches the tile count.
        /// </summary>
        private static int estimateZoomLevel(double fromLatitude, double latitude, int maxZoomLevel)
        {
            double latitudeDistance = fromLatitude - latitude;
            int tileY = Tile.CoordinateToTile(0.0, fromLatitude, maxZoomLevel).Y;
            int maxTilesNum = Tile.GetTileCount(maxZoomLevel);
            PointDouble2D tileLB = Tile.TileToCoordinate(0, tileY, maxZoomLevel);
            double tileHeight = tileLB.Y - Tile.TileToCoordinate(0, tileY + 1, maxZoomLevel).Y;
            int zoomLevel = 1;
            while (latitudeDistance < tileLB.Y - tileHeight && zoomLevel < maxTilesNum)
            {
                tileY++;
                tileLB = Tile.TileToCoordinate(0, tileY, maxZoomLevel);
                tileHeight = tileLB.Y - Tile.TileToCoordinate(0, tileY + 1, maxZoomLevel).Y;
                zoomLevel++;
            }
            return zoomLevel;
        }

        /// <summary>
        /// Receives a finished tile. Both locks are taken in the order state then cache; the tile
        /// replaces any entry under its key, and tiles from an older zoom level or layer type are
        /// dropped.
        /// </summary>
        internal void OnTileFetched(Tile tile)
        {
            bool redraw = false;
            int interval = 50;
            lock (m_oStateLock)
            lock (m_hashtableMemCached)
            {
                // Any scheduled redraw is stopped first and restarted below only when this tile
                // requires it, so rapid completions collapse into fewer redraws.
                stopRefreshTimer();
                long tileID = tile.GetKey();
                m_hashtableMemCached.Remove(tileID);
                if (tile.m_zoomLevel != m_iCurrentZoomLevel ||
                    tile.m_layerType != m_layerType)
                {
                    // A stale tile is not stored; passing -1 restarts the refresh timer with its
                    // existing interval.
                    startRefreshTimer(-1);
                    return;
                }

                m_hashtableMemCached.Add(tileID, tile);

                // While tiles arrive, the periodic transaction check is not needed; completion
                // below replays a pending target directly.
                if (m_timerTransactionExecution != null)
                {
                    m_timerTransactionExecution.Dispose();
                    m_timerTransactionExecution = null;
                }

                // Trims the cache once it holds more than four times the visible tiles; for
                // example 12 visible tiles set the flag at the 49th cached entry, and the next
                // render-device Draw performs the trim.
                if (0 < m_tileCountTotal &&
                    m_tileCountTotal * 4 < m_hashtableMemCached.Count)
                    m_purgeDiscardedTilesRequired = true;

                int tilesFetched = 0;
                foreach (TileDownloader downloader in m_arrayDownloaders)
                {
                    tilesFetched += downloader.GetFetchedCount();
                }

                m_tilesLeftToFetch--;
                // Last tile of the fetch: the counter is held at zero, a pending target is
                // replayed immediately, and otherwise the view is redrawn and queued textures are
                // deleted. The inner lock on m_oStateLock is re-entrant, since this thread already
                // holds it.
                if (m_tilesLeftToFetch <= 0)
                {
                    m_tilesLeftToFetch = 0;
                    bool transactionPending = false;
                    lock (m_oStateLock)
                    {
                        transactionPending = (m_fetchState == FetchState.TransactionPending);
                        m_fetchState = FetchState.Idle;
                    }

                    if (transactionPending)
                    {
                        // Continue directly with the latest targets.
                        SetViewArea(m_latTargetTop, m_lonTargetLeft, m_latTargetSpan, m_lonTargetSpan, m_targetWidth, m_targetHeight);
                        return;
                    }

                    redraw = true;
                    deleteQueuedTextures();
                }
                else if (m_redrawIntervalMs < m_dateTimeFetchStopWatch.ElapsedMilliseconds)
                {
                    m_dateTimeFetchStopWatch.Reset();
                    m_dateTimeFetchStopWatch.Start();
                    redraw = true;
                }
                else if (m_fetchState == FetchState.TransactionPending && m_timerTransactionExecution == null)
                {
                    m_timerTransactionExecution = new System.Threading.Timer(doTimerTickCallback, null, 0, 1000);
                }
            }

            // The redraw request is deferred 50 ms through the dispatcher timer, so tiles
            // completing in quick succession share one NotifyChanged.
            if (redraw)
            {
                if (m_dispatcherTimerRefresh != null)
                    m_dispatcherTimerRefresh.Interval = new TimeSpan(0, 0, 0, 0, interval);

                startRefreshTimer(interval);
            }
        }

        /// <summary>
        /// DispatcherTimer has to be stopped on its own dispatcher, so calls from downloader
        /// threads are marshaled with BeginInvoke and run later.
        /// </summary>
        private void stopRefreshTimer()
        {
            if (m_ownerMap == null || m_ownerMap.m_chart == null || m_dispatcherTimerRefresh == null)
                return;

            if (!m_ownerMap.m_chart.Dispatcher.CheckAccess())
            {
                m_ownerMap.m_chart.Dispatcher.BeginInvoke(new Action(stopRefreshTimerCore));
                return;
            }

            m_dispatcherTimerRefresh.Stop();
        }

        /// <summary>
        /// Creates the timer on first use and applies a non-negative interval only then; afterwards
        /// it starts the timer on the chart's dispatcher, marshaling the call when needed.
        /// </summary>
        private void startRefreshTimer(int interval)
        {
            if (m_dispatcherTimerRefresh == null)
            {
                m_dispatcherTimerRefresh = new DispatcherTimer();
                m_dispatcherTimerRefresh.Tick += OnRefreshTimerTick;

                if (interval >= 0)
                    m_dispatcherTimerRefresh.Interval = new TimeSpan(0, 0, 0, 0, interval);
            }

            if (m_ownerMap == null || m_ownerMap.m_view == null || m_ownerMap.m_view.m_chart == null)
                return;

            if (!m_ownerMap.m_chart.Dispatcher.CheckAccess())
            {
                m_ownerMap.m_chart.Dispatcher.BeginInvoke(new System.Windows.Forms.MethodInvoker(startRefreshTimerCore));
                return;
            }

            m_dispatcherTimerRefresh.Start();
        }

        /// <summary>
        /// Makes the timer one-shot by stopping it first. If a previous tick is still inside
        /// NotifyChanged, it retries in one second instead of notifying again.
        /// </summary>
        private void OnRefreshTimerTick(object sender, EventArgs e)
        {
            lock (m_dispatcherTimerRefresh)
            {
                m_dispatcherTimerRefresh.Stop();
                if (m_timerUpdateActive)
                {
                    m_dispatcherTimerRefresh.Interval = new TimeSpan(0, 0, 0, 0, 1000); // don't spam events
                    m_dispatcherTimerRefresh.Start();
                    return;
                }

                m_timerUpdateActive = true;
            }

            // The flag is cleared after NotifyChanged returns, so only ticks during the
            // notification are postponed.
            NotifyChanged(this, this, 0u, "");

            m_timerUpdateActive = false;
        }

        /// <summary>
        /// Tries zoom levels from 0 upward and returns the first whose tile width in degrees,
        /// multiplied by the view size in tiles, is at most twice the longitude range and at most
        /// three times the latitude range. For example, a view four tiles wide with a 10° longitude
        /// range passes the horizontal test at the first level whose tile width is at most 5°.
        /// </summary>
        internal int CalculateZoomLevel(double latTop, double lonLeft, double latEnd, double lonEnd, double pixelWidth, double pixelHeight)
        {
            double lonRange = lonEnd - lonLeft;
            double latRange = latEnd - latTop;
            double xLen = pixelWidth / Tile.SizeWH;
            double yLen = pixelHeight / Tile.SizeWH;

            for (int iZoom = 0; iZoom <= m_iMaxZoomLevel; iZoom++)
            {
                double tileWidth = Tile.GetTileSizeDegrees(iZoom);

                if (tileWidth * xLen <= lonRange * 2.0 && tileWidth * yLen <= latRange * 3.0)
                {
                    return iZoom;
                }
            }

            // When no level passes, the maximum zoom level is used.
            return m_iMaxZoomLevel;
        }

        /// <summary>
        /// Draws the visible tiles on the render device or on the software renderer. Drawing also
        /// finds tiles that are missing or outdated and queues them for download, so panning that
        /// leaves gaps repairs itself on the next draws.
        /// </summary>
        internal void Draw(bool useRenderDevice)
        {
            try
            {
                // The cache trim requested by OnTileFetched is done only on the render-device
                // path, where texture deletion is possible.
                if (useRenderDevice && m_purgeDiscardedTilesRequired)
                {
                    m_purgeDiscardedTilesRequired = false;
                    RemoveNonvisibleTiles();
                }

                // Nothing is drawn while the layer is hidden, has no owner chart, has no tile
                // range yet or is marked Invalid; an Invalid state is reset to Idle so the next
                // call can draw.
                if (!m_bVisible || m_ownerMap == null || m_ownerMap.m_view == null || m_ownerMap.m_view.m_chart == null ||
                    m_iTileCntCurX <= 0 || m_iTileCntCurY <= 0 || m_fetchState == FetchState.Invalid)
                {
                    lock (m_oStateLock)
                    {
                        if (m_fetchState == FetchState.Invalid)
                            m_fetchState = FetchState.Idle;
                    }
                    return;
                }

                // Axis coordinate conversion and texture work happen only on the chart's
                // dispatcher thread; calls from other threads draw nothing.
                if (!m_ownerMap.m_chart.Dispatcher.CheckAccess())
                    return;

                RectangleRD destRect = new RectangleRD();
                LightningChart objChart = m_ownerMap.m_view.m_chart;
                int iCurrentZoomLevel = m_iCurrentZoomLevel;
                LayerType layerType = m_layerType;

                // The visible tile range is derived the same way as in fetchTiles, so drawing and
                // fetching agree on which tiles belong to the view.
                PointInt posTileLT = Tile.CoordinateToTile(m_lonLeft, m_latTop, iCurrentZoomLevel);
                int iTileMinX = posTileLT.X;
                int iTileMinY = posTileLT.Y;
                if (iTileMinX < 0) iTileMinX = 0;
                if (iTileMinY < 0) iTileMinY = 0;

                double lonRight = m_lonLeft + m_lonSpan;
                double latBottom = m_latTop - m_latSpan;

                // Check that all points are within range.
                if (180.0 < lonRight) lonRight = 180.0;
                if (latBottom < -m_latMercatorMax) latBottom = -(m_latMercatorMax + 0.01);

                PointInt tileRB = Tile.CoordinateToTile(lonRight, latBottom, iCurrentZoomLevel);
                int iTilesX = tileRB.X + 1 - iTileMinX;
                int iTilesY = tileRB.Y + 1 - iTileMinY;

                // Stored as the base of the cache purge threshold used by OnTileFetched.
                m_tileCountTotal = iTilesX * iTilesY;

                bool tilesMissing = false;
                int maxTileCount = 1 << iCurrentZoomLevel;
                int xS = iTileMinX + iTilesX;
                int yS = iTileMinY + iTilesY;
                if (maxTileCount < xS) xS = maxTileCount;
                if (maxTileCount < yS) yS = maxTileCount;

                AxisX axisX = m_ownerMap.m_axisX;
                AxisY axisY = m_ownerMap.m_axisY;

                int axisPixPosX = int.MinValue, axisPixPosY = 0,
                    axisLenX = 0, axisLenY = 0, overlapX = 0;

                // Per-column and per-row pixel positions and sizes; int.MaxValue marks a column or
                // row whose position could not be derived from cached tiles, and the draw loop
                // computes those directly.
                int[] xaxisValues = new int[xS - iTileMinX];
                int[] xaxisSizes = new int[xS - iTileMinX];
                int[] yaxisValues = new int[yS - iTileMinY];
                int[] yaxisSizes = new int[yS - iTileMinY];
                int xLen = xaxisValues.Length;
                int yLen = yaxisValues.Length;
                int len = Math.Max(xLen, yLen);
                for (int i = 0; i < len; i++)
                {
                    if (i < xLen) xaxisValues[i] = int.MaxValue;
                    if (i < yLen) yaxisValues[i] = int.MaxValue;
                }

                bool validYAxisPX = false;
                // Reversed axes run from high to low pixel values, so positions are chained by
                // subtraction instead of addition.
                bool axisXReversed = axisX.m_bReversed;
                bool axisYReversed = axisY.m_bReversed;

                // Calculate tile column and row positions from cached tiles.
                for (int y = iTileMinY; y < yS; y++)
                {
                    Tile tileCurFirst = null;
                    // Each row restarts the horizontal chain; the column arrays are shared by all
                    // rows, so each column keeps the value from the last row that had a cached
                    // tile there.
                    axisPixPosX = int.MinValue;
                    for (int x = iTileMinX; x < xS; x++)
                    {
                        long tileID = Tile.GetTileKey(x, y, iCurrentZoomLevel);

                        if (m_hashtableMemCached.ContainsKey(tileID))
                        {
                            Tile tileCurCache = m_hashtableMemCached[tileID] as Tile;

                            if (tileCurCache != null)
                            {
                                // The first cached tile found sets the starting vertical pixel;
                                // later rows continue from it by adding each row's height.
                                if (!validYAxisPX)
                                {
                                    validYAxisPX = true;
                                    axisPixPosY = (int)(axisY.ValueToCoord(tileCurCache.m_lat) - 0.5f);
                                }

                                if (tileCurFirst == null)
                                    tileCurFirst = tileCurCache;

                                int axisPosX = (int)axisX.ValueToCoord(tileCurCache.m_lon, false, null);
                                // Chaining makes adjacent tiles meet without rounding gaps. For
                                // example, if the first tile starts at pixel 100 and its right
                                // edge is 355.6, its length truncates to 255; the next tile then
                                // starts at 355, its exact start 355 gives an overlap of 0, and a
                                // right edge at 611.2 gives length 256.
                                if (axisPixPosX == int.MinValue)
                                {
                                    axisPixPosX = axisPosX; // exact match of first pixel, start point
                                }
                                else if (axisXReversed) { axisPixPosX -= axisLenX; } // overlay correction
                                else { axisPixPosX += axisLenX; } // overlay correction

                                if (axisXReversed)
                                {
                                    overlapX = axisPixPosX - axisPosX;
                                    axisLenX = (int)(axisX.ValueToCoord(tileCurCache.m_lon - tileCurCache.m_sizeDegreesHorizontal, false, null) - axisPixPosX);
                                }
                                else
                                {
                                    overlapX = axisPosX - axisPixPosX;
                                    axisLenX = (int)(axisX.ValueToCoord(tileCurCache.m_lon + tileCurCache.m_sizeDegreesHorizontal, false, null) - axisPixPosX);
                                }

                                axisLenX += overlapX;

                                int xAxisArray = x - iTileMinX;

                                if (axisXReversed)
                                    xaxisValues[xAxisArray] = axisPixPosX - axisLenX;
                                else
                                    xaxisValues[xAxisArray] = axisPixPosX;
                                xaxisSizes[xAxisArray] = axisLenX;
                            }
                        }
                        else
                        {
                            // A missing tile breaks the chain so the next cached tile starts again
                            // from its own exact pixel position, and it flags the view for the
                            // fallback drawing.
                            axisPixPosX = int.MinValue; // break the drawing chain
                            tilesMissing = true;
                        }
                    }

                    int yAxisArray = y - iTileMinY;
                    if (validYAxisPX)
                    {
                        yaxisValues[yAxisArray] = axisPixPosY;
                    }

                    // Row height comes from the first cached tile in the row or, when the row has
                    // none, from the latitude span of tile row y at column 0.
                    if (tileCurFirst != null)
                    {
                        if (axisYReversed)
                            axisLenY = (int)(axisPixPosY - axisY.ValueToCoord(tileCurFirst.m_lat - tileCurFirst.m_sizeDegreesVertical) - 0.5f);
                        else
                            axisLenY = (int)(axisY.ValueToCoord(tileCurFirst.m_lat - tileCurFirst.m_sizeDegreesVertical) - axisPixPosY - 0.5f);
                    }
                    else
                    {
                        PointDouble2D tileLTpoint = Tile.TileToCoordinate(0, y, iCurrentZoomLevel);
                        PointDouble2D tileRBpoint = Tile.TileToCoordinate(0, y + 1, iCurrentZoomLevel);
                        axisPixPosY = (int)axisY.ValueToCoord(tileLTpoint.Y);
                        double latHeight = tileLTpoint.Y - tileRBpoint.Y;
                        if (axisYReversed)
                            axisLenY = (int)(axisPixPosY - axisY.ValueToCoord(tileLTpoint.Y - latHeight) - 0.5f);
                        else
                            axisLenY = (int)(axisY.ValueToCoord(tileLTpoint.Y - latHeight) - axisPixPosY - 0.5f);
                    }
                    yaxisSizes[yAxisArray] = axisLenY;

                    // The next row starts where this one ends, moving up or down according to the
                    // axis direction.
                    if (axisYReversed)
                        axisPixPosY -= axisLenY; // overlay correction
                    else
                        axisPixPosY += axisLenY;
                }

                if (useRenderDevice)
                {
                    // Linear filtering smooths tiles drawn at non-native sizes; with the mip
                    // filter off, no mip chain is used.
                    objChart.m_rd.SetSamplerState(0, SamplerState.MinFilter, TextureFilter.Linear);
                    objChart.m_rd.SetSamplerState(0, SamplerState.MagFilter, TextureFilter.Linear);
                    objChart.m_rd.SetSamplerState(0, SamplerState.MipFilter, TextureFilter.None);
                }

                // Draw previously complete tile set while current tiles are missing.
                if (m_bCacheImages && tilesMissing && useRenderDevice)
                {
                    for (int x = m_iTileCachedX0; x < m_iTileCachedX; x++)
                    {
                        for (int y = m_iTileCachedY0; y < m_iTileCachedY; y++)
                        {
                            long tileID = Tile.GetTileKey(x, y, m_iTileCachedZz);

                            if (m_hashtableMemCachedInitial.ContainsKey(tileID))
                            {
                                Tile tileCurCache = m_hashtableMemCachedInitial[tileID] as Tile;

                                lock (tileCurCache.m_oMemberMutex)
                                {
                                    if (tileCurCache != null && 0 <= tileCurCache.m_textureID)
                                    {
                                        // Tiles being destroyed are skipped even when they still
                                        // have a texture ID.
                                        if (tileCurCache.m_state == Tile.TileState.Destroying)
                                            continue;

                                        axisPixPosY = (int)(axisY.ValueToCoord(tileCurCache.m_lat) - 0.5f);
                                        axisPixPosX = (int)axisX.ValueToCoord(tileCurCache.m_lon, false, null);
                                        axisLenY = (int)(axisY.ValueToCoord(tileCurCache.m_lat - tileCurCache.m_sizeDegreesVertical) - axisPixPosY - 0.5f);
                                        axisLenX = (int)(axisX.ValueToCoord(tileCurCache.m_lon + tileCurCache.m_sizeDegreesHorizontal, false, null) - axisPixPosX);

                                        objChart.m_rd.DrawTexture(tileCurCache.m_textureID, axisPixPosX, axisPixPosY, axisLenX, axisLenY);
                                    }
                                }
                            }
                        }
                    }
                }

                axisLenY = 0;
                List<Tile> fetchList = new List<Tile>();
                axisPixPosY = 0;
                // To be able to purge old hashtable, build a new one and swap at the end.
                Hashtable cachedTiles2 = new Hashtable(m_hashtableMemCachedInitial.Count);
                bool purgeOld = true;
                int texturesDrawn = 0;

                for (int y = iTileMinY; y < yS; y++)
                {
                    for (int x = iTileMinX; x < xS; x++)
                    {
                        Tile tileCur = null;
                        long tileID = Tile.GetTileKey(x, y, iCurrentZoomLevel);
                        lock (m_hashtableMemCached)
                        {
                            if (m_hashtableMemCached.ContainsKey(tileID))
                                tileCur = m_hashtableMemCached[tileID] as Tile;
                        }

                        // An uncached position gets a new placeholder tile with thread ID -1,
                        // which the requeue below assigns to a real downloader; its presence keeps
                        // the fallback set from being replaced.
                        if (tileCur == null)
                        {
                            fetchList.Add(new Tile(this, -1, m_dateTimeFetchStartTime, x, y, iCurrentZoomLevel, layerType));
                            purgeOld = false;
                            continue;
                        }

                        // Outdated tiles are requeued, but one that still holds an image is drawn
                        // until its replacement arrives, which keeps discarded tiles visible
                        // during a refresh.
                        if (isTileUpToDate(tileCur, x, y, iCurrentZoomLevel, layerType))
                        {
                            if (tileCur.m_state == Tile.TileState.FetchSuccess)
                                cachedTiles2.Add(tileID, tileCur);
                        }
                        else
                        {
                            purgeOld = false;
                            fetchList.Add(tileCur);
                            if (tileCur.m_res == null)
                                continue;
                        }

                        // Now, draw the image.
                        int xAxisArray = x - iTileMinX;
                        // Uses the chained position when the first pass found one, otherwise
                        // computes the rectangle from the tile's own longitude and latitude.
                        if (xaxisValues[xAxisArray] != int.MaxValue)
                        {
                            axisPixPosX = xaxisValues[xAxisArray];
                            axisLenX = xaxisSizes[xAxisArray];
                        }
                        else
                        { // position not optimized, calculate directly
                            axisPixPosX = (int)axisX.ValueToCoord(tileCur.m_lon, false, null);
                            if (axisXReversed)
                                axisLenX = (int)(axisX.ValueToCoord(tileCur.m_lon + tileCur.m_sizeDegreesHorizontal, false, null) - axisPixPosX);
                            else
                                axisLenX = (int)(axisPixPosX - axisX.ValueToCoord(tileCur.m_lon + tileCur.m_sizeDegreesHorizontal, false, null));
                        }

                        int yAxisArray = y - iTileMinY;
                        if (yaxisValues[yAxisArray] != int.MaxValue)
                        {
                            axisPixPosY = yaxisValues[yAxisArray];
                            axisLenY = yaxisSizes[yAxisArray];
                        }
                        else
                        { // position not optimized, calculate directly
                            axisPixPosY = (int)axisY.ValueToCoord(tileCur.m_lat);
                            if (axisYReversed)
                                axisLenY = (int)(axisY.ValueToCoord(tileCur.m_lat + tileCur.m_sizeDegreesVertical) - axisPixPosY);
                            else
                                axisLenY = (int)(axisPixPosY - axisY.ValueToCoord(tileCur.m_lat + tileCur.m_sizeDegreesVertical));
                        }

                        if (axisYReversed)
                            axisPixPosY -= axisLenY; // overlay correction

                        lock (tileCur.m_oMemberMutex)
                        {
                            if (useRenderDevice)
                            {
                                // The texture is created here on the UI thread, when the tile was
                                // flagged dirty by a download or has none yet; the image is passed
                                // with alpha 255.
                                lock (tileCur.m_oTextureLock)
                                {
                                    if (tileCur.m_bTextureDirty || tileCur.m_textureID == -1)
                                    { // in case of different threads have finished downloading
                                        if (tileCur.m_res != null)
                                        {
                                            tileCur.UpdateImage(false);
                                            tileCur.m_textureID = objChart.m_rd.CreateTexture(tileCur.m_res, 255);
                                            tileCur.m_bTextureDirty = false;
                                        }
                                    }

                                    if (0 <= tileCur.m_textureID)
                                    {
                                        texturesDrawn++;
                                        objChart.m_rd.DrawTexture(tileCur.m_textureID,
                                                        axisPixPosX, axisPixPosY, axisLenX, axisLenY,
                                                        axisXReversed, axisYReversed);
                                    }
                                }
                            }
                            else
                            {
                                // The software path draws through impldrawTile, and any exception
                                // thrown while drawing one tile is ignored so the other tiles are
                                // still drawn.
                                destRect.Location = new PointFloat((float)axisPixPosX, (float)axisPixPosY);
                                destRect.Size = new SizeFloat((float)axisLenX, (float)axisLenY);
                                try
                                {
                                    impldrawTile(destRect, objChart, axisXReversed, axisYReversed, tileCur.m_res);
                                }
                                catch { }
                            }
                        }
                    }
                }

                // When every visible tile was up to date, this pass becomes the fallback set and
                // its zoom and bounds are stored for drawing it later.
                if (purgeOld)
                {
                    m_hashtableMemCachedInitial.Clear();
                    m_hashtableMemCachedInitial = cachedTiles2;
                    m_iTileCachedZz = iCurrentZoomLevel;
                    m_iTileCachedX0 = iTileMinX;
                    m_iTileCachedY0 = iTileMinY;
                    m_iTileCachedX = xS;
                    m_iTileCachedY = yS;
                }

                // Requeues when the view is incomplete but partly drawn, or when tiles are
                // missing, the layer is not in Error and nothing could be drawn.
                if ((!purgeOld && 0 < texturesDrawn) ||
                    (0 < fetchList.Count && m_fetchState != FetchState.Error && texturesDrawn == 0))
                {
                    // First, stop all currently ongoing fetches
                    foreach (TileDownloader th in m_arrayDownloaders)
                        th.ClearQueue(false);

                    DateTime timeFetchStart = DateTime.Now;
                    int currentThread = m_threadCurrent;
                    foreach (Tile tile in fetchList)
                    {
                        // Waiting tiles return to FetchWaiting, tiles being destroyed are demoted
                        // to Discarded and discarded tiles keep that state; each tile is stamped
                        // with its new queue and start time.
                        if (tile.m_state != Tile.TileState.Discarded && tile.m_state != Tile.TileState.Destroying)
                            tile.m_state = Tile.TileState.FetchWaiting;
                        if (tile.m_state == Tile.TileState.Destroying)
                            tile.m_state = Tile.TileState.Discarded;

                        tile.m_threadID = currentThread;
                        tile.m_startTime = timeFetchStart;
                        // Use the counter as thread index.
                        m_arrayDownloaders[currentThread].Enqueue(tile);
                        // Continues the round-robin from the index fetchTiles left, so load stays
                        // spread across calls.
                        currentThread = (currentThread + 1) % m_threadsInUse;
                    }

                    m_threadCurrent = currentThread;
                    m_dateTimeFetchStartTime = timeFetchStart;
                    // Completion counting restarts from this batch, so OnTileFetched detects the
                    // end of this fetch.
                    m_tilesLeftToFetch = fetchList.Count;

                    foreach (TileDownloader th in m_arrayDownloaders)
                        th.StartFetching();
                }

                lock (m_oStateLock)
                {
                    if (m_fetchState == FetchState.Invalid)
                        m_fetchState = FetchState.Idle;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Draws one tile bitmap for the software renderer. The bitmap is flipped to match reversed
        /// axes, faded when AlphaLevel is below 255, drawn, and disposed.
        /// </summary>
        private void impldrawTile(RectangleRD destRect, LightningChart objChart, bool axisXReversed, bool axisYReversed, IBitmapData bitmap)
        {
            if (objChart != null && objChart.m_softwareRenderer != null && bitmap != null)
            {
                System.Drawing.Bitmap img = Arction.RenderingEngine.BitmapDataWinForms.GetImage(bitmap);
                // X reversed alone mirrors horizontally, Y reversed alone uses Rotate180FlipX,
                // which amounts to a vertical mirror, and both reversed rotate the image by 180°.
                if (axisXReversed && !axisYReversed)
                {
                    img.RotateFlip(System.Drawing.RotateFlipType.RotateNoneFlipX);
                }
                else if (!axisXReversed && axisYReversed)
                {
                    img.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipX);
                }
                else if (axisYReversed && axisXReversed)
                {
                    img.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipNone);
                }

                // AdjustBitmapAlpha returns a new bitmap, so the original is disposed and
                // replaced.
                if (m_iAlphaLevel != 255)
                {
                    System.Drawing.Bitmap bitmap2 = ChartTools.AdjustBitmapAlpha(img, m_iAlphaLevel);
                    img.Dispose();
                    img = bitmap2;
                }

                // With the software device the image goes through the image drawer when it is
                // enabled; otherwise the renderer's Graphics object draws it.
                if (objChart.m_renderOptions.m_deviceType == RenderDeviceType.Software)
                {
                    if (objChart.m_bImageDrawerEnabled && objChart.m_softwareRenderer.m_imageDrawer != null)
                        objChart.m_softwareRenderer.m_imageDrawer.DrawImage(img, ExtensionsClass.ToRectangle(destRect));
                }
                else if (objChart.m_softwareRenderer.m_graphics != null)
                {
                    objChart.m_softwareRenderer.m_graphics.DrawImage(img, ExtensionsClass.ToRectangle(destRect));
                }

                img.Dispose();
            }
        }

        #endregion

        #region Public

        /// <summary>
        /// Forces redraw of all tiles.
        /// </summary>
        public void Refresh()
        {
            // Discarded tiles keep their images, so the view keeps showing them until fresh copies
            // arrive.
            RefreshTiles(true);
        }

        #endregion

        #region Internal

        /// <summary>
        /// Marks every cached tile as discarded, then either raises a change notification, which
        /// resumes the downloaders and leads to a redraw that requeues them, or only resumes the
        /// downloaders.
        /// </summary>
        internal void RefreshTiles(bool notifyChange)
        {
            DiscardTiles();

            if (notifyChange)
            {
                NotifyChanged(this, this, 0u, "");
                return;
            }

            resumeDownloaders();
        }

        internal void DiscardTiles()
        {
            // Only the state changes; the tiles stay in the cache so Draw still draws their images
            // while it queues them for download again.
            lock (m_hashtableMemCached)
            {
                foreach (DictionaryEntry item in m_hashtableMemCached)
                {
                    Tile tile = item.Value as Tile;
                    if (tile != null)
                        tile.m_state = Tile.TileState.Discarded;
                }
            }
        }

        /// <summary>
        /// A 403 response for a type other than Street or Satellite puts the layer in Error and
        /// stops every downloader; any failure is then reported through TileFetchFailed with its
        /// HTTP status code.
        /// </summary>
        internal void OnTileFetchFailed(System.Net.HttpStatusCode statusCode)
        {
            if (statusCode == System.Net.HttpStatusCode.Forbidden && m_layerType != LayerType.Satellite && m_layerType != LayerType.Street)
            {
                m_fetchState = FetchState.Error;
                for (int count = m_arrayDownloaders.Length, i = 0; i < count; i++)
                {
                    if (m_arrayDownloaders[i] != null)
                        m_arrayDownloaders[i].Stop();
                }
            }

            if (TileFetchFailed != null)
            {
                TileFetchFailedEventArgs tileFetchFailedEventArgs = new TileFetchFailedEventArgs();
                tileFetchFailedEventArgs.httpStatusCode = statusCode;
                TileFetchFailed(this, tileFetchFailedEventArgs);
            }
        }

        /// <summary>
        /// Removes the entry stored under the tile's key from the current cache.
        /// </summary>
        internal void RemoveTile(Tile tile)
        {
            m_hashtableMemCached.Remove(tile.GetKey());
        }

        /// <summary>
        /// Returns true when any downloader reports that its owner reference changed.
        /// </summary>
        private bool assignDownloaderOwners()
        {
            bool changed = false;

            if (m_arrayDownloaders != null)
            {
                foreach (TileDownloader th in m_arrayDownloaders)
                    changed |= th.SetOwner(this);
            }

            return changed;
        }

        /// <summary>
        /// Textures are not deleted here; the ID is queued for deleteQueuedTextures, which goes
        /// through the owner's chart.
        /// </summary>
        internal void QueueTextureForDeletion(int textureID)
        {
            m_listTextures.Add(textureID);
        }

        internal bool HasHEREApiKey()
        {
            return !string.IsNullOrEmpty(m_strHEREApiKey);
        }

        #endregion

        #region Post-deserialization event handling

        /// <summary>
        /// Initializes variables after deserialization.
        /// </summary>
        /// <param name="context">Serialization context.</param>
        [System.Runtime.Serialization.OnDeserialized]
        public void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // Runs before the field resets below; because the cache is still null after
            // deserialization, this call runs Initialize and rebuilds downloaders, tables and
            // timers.
            SetOwnerReferences(this);

            // Field initializers do not run for objects created by the binary formatter, so
            // non-serialized fields with start values are set here.
            m_backgroundImage = ExtensionsClass.ToBitmapData(ChartTools.ImageFromResource(ResourceStrings.Get(48031), Assembly.GetExecutingAssembly()));
            m_redrawIntervalMs = 2000;
            m_ownerMap = null;
            m_fetchState = FetchState.Idle;
            m_animationFrame = 1;
            m_iTileCntCurX0 = -1000;
            m_iTileCntCurY0 = -1000;
            m_iCurrentZoomLevelPrev = -1;
            m_transactionPostponeMs = 1000;
            m_latMercatorMax = MathRoutines.RadiansAsDegrees(Math.Atan(Math.Sinh(Math.PI)));
            m_visibleTilesEstimator = null;
            m_oIsInCPC = new object();
        }

        #endregion

        #region Internal

        /// <summary>
        /// Forwards change notifications to the owner map. A flag guarded by m_oIsInCPC makes a
        /// nested call during the notification return at once, and the finally block clears it on
        /// every exit.
        /// </summary>
        internal override void NotifyChanged(object sender, object eventArgs, uint flags, string callerInfo)
        {
            lock (m_oIsInCPC)
            {
                if (m_bIsInCPC)
                    return;
                m_bIsInCPC = true;
            }

            try
            {
            // Every notification resumes the downloaders, leaves the Error state and restores the
            // full thread count, so a change of settings allows a retry after a failure.
            resumeDownloaders();

            if (m_fetchState == FetchState.Error)
                m_fetchState = FetchState.Idle;

            m_threadsInUse = m_threadsTotal;

            if (m_ownerMap != null && m_ownerMap.m_parent != null && m_ownerMap.m_view != null && ExtensionsClass.IsRenderingReady(m_ownerMap.m_view.m_chart, false))
            {
                // The chart's state lock is taken to read its state, and no notification is
                // forwarded while the chart is disposing.
                lock (m_ownerMap.m_view.m_chart.m_oStateLock)
                {
                    if (m_ownerMap.m_view.m_chart.m_chartState == LightningChart.ChartState.Disposing)
                    {
                        lock (m_oIsInCPC)
                            m_bIsInCPC = false;
                        return;
                    }
                }

                // The owner map is notified on the chart's dispatcher; from other threads the call
                // is posted, and the posted call checks the owner again because it runs later.
                if (!m_ownerMap.m_chart.Dispatcher.CheckAccess())
                {
                    m_ownerMap.m_chart.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (m_ownerMap != null)
                            m_ownerMap.NotifyChanged(sender, eventArgs, flags, callerInfo);
                    }));
                }
                else
                {
                    m_ownerMap.NotifyChanged(sender, eventArgs, flags, callerInfo);
                }
            }

            }
            finally
            {
                lock (m_oIsInCPC)
                    m_bIsInCPC = false;
            }
        }

        /// <summary>
        /// Sets back-reference of owner.
        /// </summary>
        /// <param name="source">Source</param>
        /// <returns>Refresh UI.</returns>
        internal override bool SetOwnerReferences(IChartNodeInt source)
        {
            // Adopts the source as owner only when it is another node and no owner is set; a
            // source that is not a Map leaves m_ownerMap null.
            bool refreshUI = base.SetOwnerReferences(source);
            if ((object)source != this && m_ownerMap == null)
            {
                refreshUI = true;
                m_ownerMap = source as Map;
            }

            // A missing cache means runtime state was never built, as after deserialization, so
            // Initialize runs and a UI refresh is requested.
            if (m_hashtableMemCached == null)
            {
                refreshUI = true;
                Initialize();
            }

            if (m_bingOptions == null)
            {
                refreshUI |= m_bingOptions.SetOwnerReferences(this);
            }

            // Downloaders and cached tiles of both tables are pointed back at this layer; each
            // change is ORed into the returned flag.
            refreshUI |= assignDownloaderOwners();

            lock (m_hashtableMemCached)
            {
                foreach (DictionaryEntry item in m_hashtableMemCached)
                {
                    IChartNodeInt node = item.Value as IChartNodeInt;
                    if (node != null)
                        refreshUI |= node.SetOwnerReferences(this);
                }
            }

            lock (m_hashtableMemCached)
            {
                foreach (DictionaryEntry item in m_hashtableMemCachedInitial)
                {
                    IChartNodeInt node = item.Value as IChartNodeInt;
                    if (node != null)
                        refreshUI |= node.SetOwnerReferences(this);
                }
            }

            return refreshUI;
        }

        #endregion

        #region Public

        /// <summary>
        /// Returns empty string.
        /// </summary>
        /// <returns>Empty string.</returns>
        public override string ToString()
        {
            // Returns an empty string for any layer.
            return "";
        }

        /// <summary>
        /// Raised when tile fetch has failed.
        /// </summary>
        public event TileFetchFailedEventHandler TileFetchFailed;

        #endregion

        #region Dependency property changed callbacks

        /// <summary>
        /// Stores the new alpha in its mirror field and raises a change only when the value
        /// differs; impldrawTile reads it when drawing in software.
        /// </summary>
        internal static void OnAlphaLevelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TileLayer layer = (TileLayer)d;
            int value = (int)e.NewValue;
            if (layer.m_iAlphaLevel == value)
                return;

            layer.m_iAlphaLevel = value;
            layer.RaiseChanged(0u, null);
        }

        internal static void OnAboveVectorMapChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TileLayer layer = (TileLayer)d;
            bool value = (bool)e.NewValue;
            if (layer.m_bAboveVectorMap == value)
                return;

            layer.m_bAboveVectorMap = value;
            layer.RaiseChanged(0u, null);
        }

        /// <summary>
        /// A new layer type makes every cached tile unusable: fetches are stopped, both caches
        /// emptied and the previous zoom set to -1, so the next fetch requests every visible tile.
        /// </summary>
        internal static void OnTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TileLayer layer = (TileLayer)d;
            LayerType value = (LayerType)e.NewValue;
            if (value == layer.m_layerType)
                return;

            layer.m_layerType = value;
            layer.releaseAllTiles(layer.m_hashtableMemCached);
            layer.m_iCurrentZoomLevelPrev = -1;
            layer.m_fetchState = FetchState.Idle;

            // Only Street and Satellite use all downloaders; any other type is served by one
            // thread.
            if (layer.m_layerType != LayerType.Street && layer.m_layerType != LayerType.Satellite)
                layer.m_threadsInUse = 1;
            else
                layer.m_threadsInUse = layer.m_threadsTotal;

            lock (layer.m_hashtableMemCached)
            {
                layer.m_hashtableMemCached.Clear();
                layer.m_hashtableMemCachedInitial.Clear();
            }

            layer.resumeDownloaders();

            // m_fetchState was set to Idle just above, so the re-fetch runs only if another thread
            // changed the state in between; otherwise RaiseChanged leads to a redraw and a new
            // fetch.
            if (layer.m_fetchState != FetchState.Idle)
            {
                layer.SetViewArea(layer.m_latTop, layer.m_lonLeft, layer.m_latSpan, layer.m_lonSpan, layer.m_width, layer.m_height);
                return;
            }

            layer.RaiseChanged(0u, null);
        }

        /// <summary>
        /// The stored maximum caps CalculateZoomLevel and the clamp in fetchTiles, and takes effect
        /// with the next fetch.
        /// </summary>
        internal static void OnMaxZoomLevelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TileLayer layer = (TileLayer)d;
            int value = (int)e.NewValue;
            if (layer.m_iMaxZoomLevel == value)
                return;

            layer.m_iMaxZoomLevel = value;
            layer.RaiseChanged(0u, null);
        }

        /// <summary>
        /// Draw reads the mirror field and returns early while it is false.
        /// </summary>
        internal static void OnVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TileLayer layer = (TileLayer)d;
            bool value = (bool)e.NewValue;
            if (layer.m_bVisible == value)
                return;

            layer.m_bVisible = value;
            layer.RaiseChanged(0u, null);
        }

        /// <summary>
        /// Turning caching off for a type other than Street or Satellite marks cached tiles as
        /// discarded and resumes the downloaders before the change is raised.
        /// </summary>
        internal static void OnCacheImagesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TileLayer layer = (TileLayer)d;
            bool value = (bool)e.NewValue;
            if (layer.m_bCacheImages == value)
                return;

            layer.m_bCacheImages = value;
            if (!layer.m_bCacheImages && layer.m_layerType != LayerType.Satellite && layer.m_layerType != LayerType.Street)
                layer.RefreshTiles(false);

            layer.RaiseChanged(0u, null);
        }

        /// <summary>
        /// The key is copied to a field so HasHEREApiKey can test it from any thread.
        /// </summary>
        internal static void OnHEREApiKeyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TileLayer layer = (TileLayer)d;
            string value = (string)e.NewValue;
            if (layer.m_strHEREApiKey == value)
                return;

            layer.m_strHEREApiKey = value;
            layer.RaiseChanged(0u, null);
        }

        internal static void OnHEREUseProductionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TileLayer layer = (TileLayer)d;
            bool value = (bool)e.NewValue;
            if (layer.m_bHEREUseProduction == value)
                return;

            layer.m_bHEREUseProduction = value;
            layer.RaiseChanged(0u, null);
        }

        internal static void OnCacheFetchCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        internal static void OnMapQuestServerCallCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        #endregion

        #region Dependency properties

        /// <summary>
        /// Gets or sets tile layer alpha level. Valid range is 0..255. This is a dependency property.
        /// </summary>
        [Description("Gets or sets tile layer alpha level. Valid range is 0..255. This is a dependency property.")]
        [DefaultValue(typeof(int), "255")]
        public int AlphaLevel
        {
            // Values go through the dependency property system, whose changed callbacks copy them
            // into the mirror fields.
            get
            {
                return (int)GetValue(AlphaLevelProperty);
            }
            set
            {
                SetValue(AlphaLevelProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets if layer is drawn above or below map. Default is above (true). This is a dependency property.
        /// </summary>
        [Description("Gets or sets if layer is drawn above or below map. Default is above (true). This is a dependency property.")]
        [DefaultValue(true)]
        public bool AboveVectorMap
        {
            get
            {
                return (bool)GetValue(AboveVectorMapProperty);
            }
            set
            {
                SetValue(AboveVectorMapProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets layer type. This is a dependency property.
        /// </summary>
        [Description("Gets or sets layer type. This is a dependency property.")]
        [DefaultValue(typeof(LayerType), "Street")]
        public LayerType Type
        {
            get
            {
                return (LayerType)GetValue(TypeProperty);
            }
            set
            {
                SetValue(TypeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets maximum zoom level. This is a dependency property.
        /// </summary>
        [Description("Gets or sets maximum zoom level. This is a dependency property.")]
        [DefaultValue(23)]
        public int MaxZoomLevel
        {
            get
            {
                return (int)GetValue(MaxZoomLevelProperty);
            }
            set
            {
                SetValue(MaxZoomLevelProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets visible state. This is a dependency property.
        /// </summary>
        [Description("Gets or sets visible state. This is a dependency property.")]
        [DefaultValue(true)]
        public bool Visible
        {
            get
            {
                return (bool)GetValue(VisibleProperty);
            }
            set
            {
                SetValue(VisibleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets if cache images to a file folder. Speeds up the tile fetching when using same zoom levels and regions. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if cache images to a file folder. Speeds up the tile fetching when using same zoom levels and regions. This is a dependency property.")]
        [DefaultValue(true)]
        public bool CacheImages
        {
            get
            {
                return (bool)GetValue(CacheImagesProperty);
            }
            set
            {
                SetValue(CacheImagesProperty, value);
            }
        }

        /// <summary>
        /// Gets cache fetch count. Use to enhance your cache usage. This is a dependency property.
        /// </summary>
        [Description("Gets cache fetch count. Use to enhance your cache usage. This is a dependency property.")]
        [DefaultValue(true)]
        public int CacheFetchCount
        {
            get
            {
                return (int)GetValue(CacheFetchCountProperty);
            }
        }

        /// <summary>
        /// Gets MapQuest server call count. This is a dependency property.
        /// </summary>
        [Description("Gets MapQuest server call count. This is a dependency property.")]
        public int MapQuestServerCallCount
        {
            get
            {
                return (int)GetValue(MapQuestServerCallCountProperty);
            }
        }

        /// <summary>
        /// Gets or sets ApiKey from HERE map provider.
        /// </summary>
        [Description("Gets or sets ApiKey from HERE map provider.")]
        public string HEREApiKey
        {
            get
            {
                return (string)GetValue(HEREApiKeyProperty);
            }
            set
            {
                SetValue(HEREApiKeyProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets if use production server of HERE map provider.
        /// </summary>
        [Description("Gets or sets if use production server of HERE map provider.")]
        [DefaultValue(true)]
        public bool HEREUseProduction
        {
            get
            {
                return (bool)GetValue(HEREUseProductionProperty);
            }
            set
            {
                SetValue(HEREUseProductionProperty, value);
            }
        }

        #endregion

        #region Freezable

        /// <summary>
        /// Creates instance core.
        /// </summary>
        /// <returns>New instance.</returns>
        protected override Freezable CreateInstanceCore()
        {
            // Freezable cloning starts from an ownerless layer; ClonePrivates then copies view and
            // cache state.
            return new TileLayer();
        }

        /// <summary>
        /// Clones private variables.
        /// </summary>
        /// <param name="sourceFreezable">Source freezable</param>
        protected override void ClonePrivates(Freezable sourceFreezable)
        {
            // Hashtable.Clone is shallow, so the clone shares Tile objects, the owner map and the
            // stopwatch with the source.
            base.ClonePrivates(sourceFreezable);

            TileLayer owner = sourceFreezable as TileLayer;

            m_latSpan = owner.m_latSpan;
            m_latTop = owner.m_latTop;
            m_lonLeft = owner.m_lonLeft;
            m_lonSpan = owner.m_lonSpan;
            m_height = owner.m_height;
            m_width = owner.m_width;
            m_latTargetSpan = owner.m_latTargetSpan;
            m_latTargetTop = owner.m_latTargetTop;
            m_lonTargetLeft = owner.m_lonTargetLeft;
            m_lonTargetSpan = owner.m_lonTargetSpan;
            m_targetHeight = owner.m_targetHeight;
            m_targetWidth = owner.m_targetWidth;
            m_fetchState = owner.m_fetchState;
            m_hashtableMemCached = (Hashtable)owner.m_hashtableMemCached.Clone();
            m_hashtableMemCachedInitial = (Hashtable)owner.m_hashtableMemCachedInitial.Clone();
            m_iReservedA = owner.m_iReservedA;
            m_tilesLeftToFetch = owner.m_tilesLeftToFetch;
            // Reset so the clone skips the cache purge check until its first Draw computes a
            // visible tile count.
            m_tileCountTotal = 0;
            m_iTileCntCurX0 = owner.m_iTileCntCurX0;
            m_iTileCntCurY0 = owner.m_iTileCntCurY0;
            m_iCurrentZoomLevelPrev = owner.m_iCurrentZoomLevelPrev;
            m_iReservedB = owner.m_iReservedB;
            m_transactionPostponeMs = owner.m_transactionPostponeMs;
            m_iTileCachedX = owner.m_iTileCachedX;
            m_iTileCachedY = owner.m_iTileCachedY;
            m_iCurrentZoomLevel = owner.m_iCurrentZoomLevel;
            m_iTileCachedZz = owner.m_iTileCachedZz;
            m_iTileCachedX0 = owner.m_iTileCachedX0;
            m_iTileCachedY0 = owner.m_iTileCachedY0;
            m_ownerMap = owner.m_ownerMap;
            m_dateTimeFetchStopWatch = owner.m_dateTimeFetchStopWatch;
            m_dateTimeFetchStartTime = owner.m_dateTimeFetchStartTime;
        }

        #endregion

        #region Dependency property registrations

        /// <summary>
        /// Alpha level dependency property.
        /// </summary>
        public static readonly DependencyProperty AlphaLevelProperty = DependencyProperty.Register(ResourceStrings.Get(47220), typeof(int), typeof(TileLayer), new PropertyMetadata(255, new PropertyChangedCallback(OnAlphaLevelChanged)));

        /// <summary>
        /// Above vector map dependency property.
        /// </summary>
        public static readonly DependencyProperty AboveVectorMapProperty = DependencyProperty.Register(ResourceStrings.Get(47225), typeof(bool), typeof(TileLayer), new PropertyMetadata(true, new PropertyChangedCallback(OnAboveVectorMapChanged)));

        /// <summary>
        /// Layer type dependency property.
        /// </summary>
        public static readonly DependencyProperty TypeProperty = DependencyProperty.Register(ResourceStrings.Get(47178), typeof(LayerType), typeof(TileLayer), new PropertyMetadata(LayerType.Street, new PropertyChangedCallback(OnTypeChanged)));

        /// <summary>
        /// Maximum zoom level dependency property.
        /// </summary>
        public static readonly DependencyProperty MaxZoomLevelProperty = DependencyProperty.Register(ResourceStrings.Get(47189), typeof(int), typeof(TileLayer), new PropertyMetadata(23, new PropertyChangedCallback(OnMaxZoomLevelChanged)));

        /// <summary>
        /// Visible dependency property.
        /// </summary>
        public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register(ResourceStrings.Get(47192), typeof(bool), typeof(TileLayer), new PropertyMetadata(true, new PropertyChangedCallback(OnVisibleChanged)));

        /// <summary>
        /// Cache images dependency property.
        /// </summary>
        public static readonly DependencyProperty CacheImagesProperty = DependencyProperty.Register(ResourceStrings.Get(47136), typeof(bool), typeof(TileLayer), new PropertyMetadata(true, new PropertyChangedCallback(OnCacheImagesChanged)));

        /// <summary>
        /// Cache fetch count dependency property.
        /// </summary>
        public static readonly DependencyProperty CacheFetchCountProperty = DependencyProperty.Register(ResourceStrings.Get(47156), typeof(int), typeof(TileLayer), new PropertyMetadata(0, new PropertyChangedCallback(OnCacheFetchCountChanged)));

        /// <summary>
        /// MapQuest server call count dependency property.
        /// </summary>
        public static readonly DependencyProperty MapQuestServerCallCountProperty = DependencyProperty.Register(ResourceStrings.Get(47108), typeof(int), typeof(TileLayer), new PropertyMetadata(0, new PropertyChangedCallback(OnMapQuestServerCallCountChanged)));

        /// <summary>
        /// HERE api key dependency property.
        /// </summary>
        public static readonly DependencyProperty HEREApiKeyProperty = DependencyProperty.Register(ResourceStrings.Get(47132), typeof(string), typeof(TileLayer), new PropertyMetadata("", new PropertyChangedCallback(OnHEREApiKeyChanged)));

        /// <summary>
        /// HERE use production dependency property.
        /// </summary>
        public static readonly DependencyProperty HEREUseProductionProperty = DependencyProperty.Register(ResourceStrings.Get(47329), typeof(bool), typeof(TileLayer), new PropertyMetadata(true, new PropertyChangedCallback(OnHEREUseProductionChanged)));

        #endregion

        /// <summary>
        /// Parameterless forms of the timer calls, posted to the chart's dispatcher when the caller
        /// is on another thread.
        /// </summary>
        private void stopRefreshTimerCore()
        {
            m_dispatcherTimerRefresh.Stop();
        }

        private void startRefreshTimerCore()
        {
            m_dispatcherTimerRefresh.Start();
        }

        #region Nested types

        /// <summary>
        /// Map layer type.
        /// </summary>
        public enum LayerType
        {
            /// <summary>
            /// Street map.
            /// </summary>
            Street = 0,

            /// <summary>
            /// Satellite image.
            /// </summary>
            Satellite = 1,
        }

        /// <summary>
        /// Tile service providers the layer can work with.
        /// </summary>
        internal enum MapProvider
        {
            HERE = 0,
            Bing = 1,
        }

        /// <summary>
        /// DelegateEventHandler for tile fetch failed.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        public delegate void TileFetchFailedEventHandler(object sender, TileFetchFailedEventArgs e);

        /// <summary>
        /// Fetch life cycle: Idle accepts a new view, Fetching while fetchTiles prepares requests,
        /// TransactionPending holds a postponed target, Error blocks fetching until NotifyChanged,
        /// and Invalid makes the next Draw reset the state to Idle without drawing.
        /// </summary>
        internal enum FetchState
        {
            Idle = 0,
            TransactionPending = 1,
            Fetching = 2,
            Error = 3,
            Invalid = 4,
        }

        #endregion
    }
}

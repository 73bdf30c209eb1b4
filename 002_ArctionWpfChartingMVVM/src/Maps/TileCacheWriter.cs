/*
 * Downloads map tiles for a latitude/longitude box over a range of zoom levels and stores each
 * tile as a JPEG file under a folder for its layer type. StartWriting clamps the area and the
 * levels, queues a first batch of tiles and starts a worker thread. The worker skips tiles whose
 * file already exists and asks the rest to download, with a growing delay for each. Each download
 * report removes a finished tile from the shared list and saves it. When the list empties, the
 * next batch is queued by moving a column-by-column cursor through the tile grid and then on to
 * the next zoom level. A 5-second timer moves the run on when no report arrives, and the Progress
 * event reports the fraction written and can cancel the run.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using System.IO;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using System.ComponentModel;

namespace Arction.Wpf.ChartingMVVM.Maps
{
    /// <summary>
    /// Class to write certain map area and zoom levels to file system folder.
    /// </summary>
    [TypeConverter(typeof(Arction.Wpf.ChartingMVVM.TypeConverters.GeneralTypeConverter))]
    [Description("Class to write certain map area and zoom levels to file system folder.")]
    [Serializable()]
    public class TileCacheWriter : IChartNode, IChartNodeInt
    {
        [NonSerialized]
        private string m_cacheFolder = "";
        [NonSerialized]
        private List<Tile> m_tileList = new List<Tile>(1000);
        [NonSerialized]
        private int m_nDownloadDelay = 1000;
        [NonSerialized]
        private bool m_bRunning;
        [NonSerialized]
        private ManualResetEvent m_workEvent;
        [NonSerialized]
        private Thread m_workerThread;
        [NonSerialized]
        internal int m_nDownloadThreadCount = 1;
        [NonSerialized]
        private TileLayer.LayerType m_layerType;
        [NonSerialized]
        private string m_strLastSavedFolder;
        [NonSerialized]
        private string m_strWritingFolder;
        [NonSerialized]
        double dMapMinLat = -90.0;
        [NonSerialized]
        double dMapMaxLat = 90.0;
        [NonSerialized]
        double dMapMinLon = -180.0;
        [NonSerialized]
        double dMapMaxLon = 180.0;
        [NonSerialized]
        int m_nStartZoomLevel = 1;
        [NonSerialized]
        int m_nEndZoomLevel = 1;
        [NonSerialized]
        private int m_nWrittenTileCount = 0;
        [NonSerialized]
        private int m_nCurrentX;
        [NonSerialized]
        private int m_nCurrentY;
        [NonSerialized]
        private int m_nCurrentZoomLevel;
        [NonSerialized]
        private long m_nTotalTileCount;
        [NonSerialized]
        double m_dTileFetchProgress;
        [NonSerialized]
        int m_nTileBatchSize = 100;
        [NonSerialized]
        private System.Threading.Timer m_timer;
        [NonSerialized]
        private double m_dMaxLatitude = MathRoutines.RadiansAsDegrees(Math.Atan(Math.Sinh(Math.PI)));
        /// <summary>
        /// Occurs during tile fetching.
        /// </summary>
        [Description("Occurs during tile fetching.")]
        [field: NonSerialized]
        public virtual event TileFetchProgressEventHandler Progress;
        /// <summary>
        /// The delegate to use for handlers that receive the TileFetchProgress event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the TileFetchProgress event.")]
        public delegate void TileFetchProgressEventHandler(object sender, TileFetchProgressEventArgs e);
        /// <summary>
        /// Constructor.
        /// </summary>
        public TileCacheWriter(string cacheFolder)
        {
            m_cacheFolder = cacheFolder;
            // The trailing separator lets subfolder and file names be appended directly.
            if (!m_cacheFolder.EndsWith(@"\"))
                m_cacheFolder += @"\";

            // Uses the argument, not the normalized folder: maps\tiles\ gives maps\tiles, while
            // maps\tiles gives only maps, so only that directory is created here.
            String path = Path.GetDirectoryName(cacheFolder);
            if (!String.IsNullOrEmpty(path) && !Directory.Exists(path))
                Directory.CreateDirectory(path);

            // The callback-only constructor leaves the timer idle until RestartTimer arms it.
            m_timer = new System.Threading.Timer(OnTimer);
        }

        /// <summary>
        /// Runs on a pool thread when 5 seconds pass without RestartTimer being called. It disarms
        /// the timer and queues the next batch, so a run moves on when no download report arrives
        /// in that time.
        /// </summary>
        private void OnTimer(Object stateInfo)
        {
            StopTimer();

            ContinueWithNextTiles();
        }

        private void StopTimer()
        {
            // A due time of -1 disables the timer, so the period has no effect.
            m_timer.Change(-1, 5000);
        }

        private void RestartTimer()
        {
            // Pushes the next firing 5 seconds away; OnTimer disarms the timer when it fires.
            m_timer.Change(5000, 5000);
        }
        /// <summary>
        /// Hydrating after deserializing.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized()]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // Every field is NonSerialized, so after deserialization the settings get the same
            // defaults as in their declarations and the cache folder becomes empty.
            m_cacheFolder = "";
            m_tileList = new List<Tile>(1000);
            m_nDownloadDelay = 1000;
            m_nDownloadThreadCount = 1;
            dMapMinLon = -180.0;
            dMapMaxLon = 180.0;
            dMapMinLat = -90.0;
            dMapMaxLat = 90.0;
            m_nStartZoomLevel = 1;
            m_nEndZoomLevel = 1;
            m_nTileBatchSize = 100;
            m_dMaxLatitude = MathRoutines.RadiansAsDegrees(Math.Atan(Math.Sinh(Math.PI)));
        }
        /// <summary>
        /// Starts the writing process.
        /// </summary>
        /// <param name="dLonMin"></param>
        /// <param name="dLonMax"></param>
        /// <param name="dLatMin"></param>
        /// <param name="dLatMax"></param>
        /// <param name="startZoomLevel"></param>
        /// <param name="endZoomLevel"></param>
        /// <param name="layerType"></param>
        /// <returns>Is started successfully.</returns>
        public bool StartWriting(double dLonMin, double dLonMax, double dLatMin, double dLatMax, int startZoomLevel, int endZoomLevel, TileLayer.LayerType layerType)
        {
            // Ends any run in progress; its worker is joined later, in StartWorkerThread.
            StopWriting();

            // Only these two layer types are written; any other type returns false, with the
            // previous run already stopped.
            if (layerType != TileLayer.LayerType.Satellite && layerType != TileLayer.LayerType.OSM)
                return false;

            // Each layer type gets its own subfolder, for example cache-OSM\ under the cache
            // folder.
            m_strWritingFolder = m_cacheFolder + @"cache-" + layerType.ToString() + @"\";
            m_layerType = layerType;

            // The bounds are accepted in either order.
            dMapMinLat = Math.Min(dLatMin, dLatMax);
            dMapMaxLat = Math.Max(dLatMin, dLatMax);
            dMapMinLon = Math.Min(dLonMin, dLonMax);
            dMapMaxLon = Math.Max(dLonMin, dLonMax);

            // A minimum south of the Mercator limit is set 0.01 degrees beyond it, and a maximum
            // north of it is set to the limit; longitudes are clamped to -180..180.
            if (dMapMinLat < -m_dMaxLatitude)
                dMapMinLat = -(m_dMaxLatitude + 0.01);
            if (m_dMaxLatitude < dMapMaxLat)
                dMapMaxLat = m_dMaxLatitude;
            if (dMapMinLon < -180.0)
                dMapMinLon = -180.0;
            if (180.0 < dMapMaxLon)
                dMapMaxLon = 180.0;

            // Zoom levels are also accepted in either order and clamped to 0..23.
            m_nStartZoomLevel = Math.Min(startZoomLevel, endZoomLevel);
            m_nEndZoomLevel = Math.Max(startZoomLevel, endZoomLevel);
            if (m_nStartZoomLevel < 0)
                m_nStartZoomLevel = 0;
            if (23 < m_nEndZoomLevel)
                m_nEndZoomLevel = 23;

            m_nCurrentZoomLevel = m_nStartZoomLevel;

            lock (m_tileList)
            {
                // Downloads of the stopped run must not save into the new run's folder.
                foreach (Tile oldTile in m_tileList)
                    oldTile.TileDownloadStatusChanged -= OnTileDownloadStatusChanged;
                // Tiles left from the stopped run are dropped so the new batch starts empty.
                m_tileList.Clear();
            }
            // Fills the first batch, starting from the top-left tile of the start level, before
            // the worker exists.
            QueueNextTiles(true);

            m_nTotalTileCount = CountTiles(m_nStartZoomLevel, m_nEndZoomLevel);
            // Counts both saved tiles and tiles found already on disk.
            m_nWrittenTileCount = 0;
            StartWorkerThread();

            // The new worker waits on this event, so setting it starts processing of the batch
            // just queued.
            m_workEvent.Set();

            return true;
        }
        /// <summary>
        /// Stops the writing process.
        /// </summary>
        public void StopWriting()
        {
            // The worker sees the flag once the event wakes it; downloads already requested detach
            // themselves when they report.
            m_bRunning = false;
            StopTimer();
            if (m_workEvent != null)
                m_workEvent.Set();
        }

        /// <summary>
        /// Adds worldNum squared for each level. If GetWorldNum gave 2 and 4 for levels 1 and 2,
        /// the total would be 4 + 16 = 20. The long cast makes each product in 64 bits.
        /// </summary>
        private long CountTiles(int startLevel, int endLevel)
        {
            long n = 0;
            for (int i = startLevel; i <= endLevel; i++)
            {
                int worldNum = Tile.GetWorldNum(i);
                n += (long)worldNum * worldNum;
            }
            return n;
        }

        /// <summary>
        /// Tops the list up to m_nTileBatchSize tiles by walking the cursor through the current
        /// level's tile box and on to higher levels; reset puts the cursor at the box's top-left
        /// tile.
        /// </summary>
        private void QueueNextTiles(bool reset)
        {
            // The loops treat the tile at (min lon, max lat) as the smallest X and Y, and the tile
            // at (max lon, min lat) as the largest.
            PointInt topLeft = Tile.GetTileXY(dMapMinLon, dMapMaxLat, m_nCurrentZoomLevel);
            PointInt bottomRight = Tile.GetTileXY(dMapMaxLon, dMapMinLat, m_nCurrentZoomLevel);
            // Indices past the level's last tile are pulled back to worldNum - 1.
            int limit = Tile.GetWorldNum(m_nCurrentZoomLevel) - 1;
            if (limit < bottomRight.X)
                bottomRight.X = limit;
            if (limit < bottomRight.Y)
                bottomRight.Y = limit;
            if (reset)
            {
                m_nCurrentX = topLeft.X;
                m_nCurrentY = topLeft.Y;
            }
            int count;
            if (m_nCurrentZoomLevel <= m_nEndZoomLevel)
            {
                count = AddTiles(topLeft.Y, bottomRight.X, bottomRight.Y);
            }
            else
            {
                // All requested levels are done, so 100 percent is reported and the run ends.
                m_dTileFetchProgress = 1;

                bool cancel = false;
                if (Progress != null)
                {
                    var args = new TileFetchProgressEventArgs();
                    args.Cancel = cancel;
                    args.Percentage = m_dTileFetchProgress * 100;
                    Progress(this, args);
                    cancel = args.Cancel;
                }
                // The run is complete, so the worker stops whether or not Cancel is set.
                m_bRunning = false;
                if (!m_bRunning)
                {
                    /// Tell fetcher thread to run.
                    m_workEvent.Set();
                }
                return;
            }
            // AddTiles returns the total size of the list, so the loop ends once the batch is full
            // or the last level is used up.
            while (count < m_nTileBatchSize && m_nCurrentZoomLevel <= m_nEndZoomLevel)
            {
                // The cursor has reached the bottom-right tile, so this level is finished and the
                // next level's box is computed.
                if (bottomRight.X <= m_nCurrentX && bottomRight.Y <= m_nCurrentY)
                {
                    m_nCurrentZoomLevel++;
                    if (m_nEndZoomLevel < m_nCurrentZoomLevel)
                    {
                        // Leaves with a partial batch; the next call, made once this batch drains,
                        // takes the completion branch above.
                        return;
                    }
                    topLeft = Tile.GetTileXY(dMapMinLon, dMapMaxLat, m_nCurrentZoomLevel);
                    bottomRight = Tile.GetTileXY(dMapMaxLon, dMapMinLat, m_nCurrentZoomLevel);
                    m_nCurrentX = topLeft.X;
                    m_nCurrentY = topLeft.Y;
                    limit = Tile.GetWorldNum(m_nCurrentZoomLevel) - 1;
                    if (limit < bottomRight.X)
                        bottomRight.X = limit;
                    if (limit < bottomRight.Y)
                        bottomRight.Y = limit;
                }
                count = AddTiles(topLeft.Y, bottomRight.X, bottomRight.Y);
            }
        }

        /// <summary>
        /// Adds tiles column by column, with X outer and Y inner, starting at the cursor, and
        /// returns the list size. Example with a batch size of 100, an empty list and a box of X
        /// 0..9, Y 0..19: columns 0 to 3 add 80 tiles and column 4 reaches 100 at Y 19, so the
        /// cursor is saved as (4, 20). On the next call the inner loop of column 4 does not run, Y
        /// resets to 0 and column 5 follows.
        /// </summary>
        private int AddTiles(int minY, int maxX, int maxY)
        {
            // Starts from the tiles already waiting, so a batch with leftovers takes fewer new
            // tiles.
            int n = m_tileList.Count;
            DateTime now = DateTime.Now;
            bool enough = false;
            lock (m_tileList)
            {
                for (int i = m_nCurrentX; i <= maxX; ++i)
                {
                    for (int j = m_nCurrentY; j <= maxY; ++j)
                    {
                        Tile tile = new Tile(this, 1, now, i, j, m_nCurrentZoomLevel, m_layerType);
                        m_tileList.Add(tile);
                        ++n;
                        if (m_nTileBatchSize <= n)
                        {
                            m_nCurrentY = j + 1;
                            enough = true;
                            break;
                        }
                    }
                    if (enough)
                    {
                        m_nCurrentX = i;
                        break;
                    }
                    // Every later column starts again from the top row of the box.
                    m_nCurrentY = minY;
                }
            }
            // The whole box was added, so the cursor is parked on the bottom-right tile, which
            // QueueNextTiles reads as the level being finished.
            if (enough == false)
            {
                m_nCurrentX = maxX;
                m_nCurrentY = maxY;
            }
            return n;
        }

        private void StartWorkerThread()
        {
            // A previous worker has been signalled to stop; let it finish before running again.
            if (m_workerThread != null && m_workerThread != Thread.CurrentThread)
                m_workerThread.Join();
            // A fresh, unsignalled event for each worker; StartWriting sets it after this returns.
            m_bRunning = true;
            m_workEvent = new ManualResetEvent(false);

            m_workerThread = new Thread(WorkerLoop);

            m_workerThread.Name = "Pkhtg";
            m_workerThread.Start();
        }

        private void WorkerLoop()
        {
            List<Tile> tiles = new List<Tile>(m_nTileBatchSize);
            while (m_bRunning)
            {
                /// Wait for work...
                m_workEvent.WaitOne();
                if (m_bRunning == false)
                {
                    break;
                }
                // Resetting before the snapshot means a Set made while this pass runs wakes the
                // next pass.
                m_workEvent.Reset();
                lock (m_tileList)
                {
                    if (m_tileList.Count == 0)
                    {
                        // The loop condition rechecks m_bRunning and the worker waits again, since
                        // the event was reset.
                        continue;
                    }
                    tiles.Clear();
                    // A copy is iterated so the handlers and the timer can change the list
                    // meanwhile.
                    tiles.AddRange(m_tileList);
                }
                for (int i = 0; i < tiles.Count && m_bRunning; i++)
                {
                    Tile tile = tiles[i];
                    // Detaching first keeps a tile that appears in several snapshots from having
                    // the handler attached twice.
                    tile.TileDownloadStatusChanged -= OnTileDownloadStatusChanged;
                    if (IsTileCached(tile))
                    {
                        // A file already on disk counts as written without any download.
                        tile.m_downloadStatus = Tile.DownloadStatus.Downloaded;
                        m_nWrittenTileCount++;
                        lock (m_tileList)
                        {
                            m_tileList.Remove(tile);
                        }
                    }
                    else
                    {
                        tile.TileDownloadStatusChanged += OnTileDownloadStatusChanged;
                        // The value passed grows by 2000 for each position in the snapshot: 1000,
                        // 3000 and 5000 for the first three tiles with the default
                        // m_nDownloadDelay.
                        tile.Download(this, m_nDownloadDelay + i * 2000, m_layerType);
                    }
                }
                lock (m_tileList)
                {
                    if (0 == m_tileList.Count)
                    {
                        // Every tile was already on disk, so the next batch is queued and the
                        // event is set for another pass at once.
                        ContinueWithNextTiles();
                        continue;
                    }
                    // Downloads are pending; the timer moves the run on if none reports within 5
                    // seconds.
                    RestartTimer();
                }
            }
        }

        /// <summary>
        /// Called from the worker, the timer and the download handlers, so queueing can run on any
        /// of these threads.
        /// </summary>
        private void ContinueWithNextTiles()
        {
            QueueNextTiles(false);
            m_workEvent.Set();
        }

        private bool IsTileCached(Tile tile)
        {
            return File.Exists(GetTileFilePath(tile));
        }
        /// <summary>
        /// Tiles event handler.
        /// </summary>
        internal void OnTileDownloadStatusChanged(object sender, TileDownloadStatusChangedArgs e)
        {
            // Any report, whether success or failure, pushes the timer back.
            RestartTimer();
            if (m_bRunning == false)
            {
                // After a stop, handlers detach as their tiles report, and nothing is saved.
                e.Tile.TileDownloadStatusChanged -= OnTileDownloadStatusChanged;
                return;
            }
            // Any status other than Failed is treated as a finished download.
            if (e.Tile.m_downloadStatus != Tile.DownloadStatus.Failed)
            {
                e.Tile.m_downloadStatus = Tile.DownloadStatus.Downloaded;
                lock (m_tileList)
                {
                    if (m_tileList.Contains(e.Tile))
                    {
                        m_tileList.Remove(e.Tile);
                    }
                    if (m_tileList.Count == 0)
                    {
                        ContinueWithNextTiles();
                    }
                    else
                    {
                        RestartTimer();
                    }
                }
            }
            else
            {
                // A failed tile stays in the list, so it is requested again when a later pass
                // takes a snapshot.
                RestartTimer();
            }
            // Also reached for failed tiles; SaveTile writes only tiles marked Downloaded.
            SaveTile(e.Tile);
        }

        /// <summary>
        /// Writes the tile's bitmap as JPEG, counts it, and reports progress, which a handler can
        /// use to cancel.
        /// </summary>
        private void SaveTile(Tile tile)
        {
            if (tile != null && tile.m_bitmap != null && tile.m_downloadStatus == Tile.DownloadStatus.Downloaded)
            {
                string path = GetTileFilePath(tile);

                FileStream fs = null;
                try
                {
                    /// Maybe some other thread already saved it?
                    lock (tile.m_bitmap_lock)
                    {
                        if (tile.m_bitmap != null)
                        {
                            // Skipped after a failed save into the current writing folder.
                            if (m_strLastSavedFolder != m_strWritingFolder)
                            {
                                /// Check whether the target directory exists, if not, create it.
                                int rcnt = 0;
                                bool done = false;
                                // Up to 20 attempts, 50 ms apart, to open the file; the directory
                                // check is repeated until it succeeds once.
                                while (rcnt < 20)
                                {
                                    try
                                    {
                                        if (!done)
                                        {
                                            string fspath = Path.GetDirectoryName(path);
                                            if (!Directory.Exists(fspath))
                                                Directory.CreateDirectory(fspath);
                                            done = true;
                                        }
                                        fs = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None);
                                        break;
                                    }
                                    catch (Exception )
                                    {
                                        if (fs != null)
                                        {
                                            fs.Dispose();
                                            fs = null;
                                        }
                                        ChartTools.WaitMilliSecs(50);
                                        rcnt++;
                                    }
                                }

                                if (fs == null)
                                {
                                    // Caught below, where the writing folder is marked as failed.
                                    throw new FileNotFoundException("Failed opening file for writing: ");
                                }

                                tile.m_bitmap.Save(fs, Arction.RenderingDefinitions.BitmapSaveFormat.Jpeg);
                                fs.Close();
                                fs = null;

                                m_strLastSavedFolder = null;

                                m_nWrittenTileCount++;
                                // For example, 5 tiles written of a total of 20 gives 0.25,
                                // reported as 25 percent.
                                m_dTileFetchProgress = System.Convert.ToDouble(m_nWrittenTileCount) / System.Convert.ToDouble(m_nTotalTileCount);

                                bool enough = false;
                                if (Progress != null)
                                {
                                    var args = new TileFetchProgressEventArgs();
                                    args.Cancel = enough;
                                    args.Percentage = m_dTileFetchProgress * 100;
                                    Progress(this, args);
                                    enough = args.Cancel;
                                }
                                // A handler that sets Cancel ends the run.
                                m_bRunning = !enough;
                                /// Check whether to kill thread...
                                if (m_bRunning == false)
                                {
                                    /// Tell fetcher thread has ended...
                                    m_workEvent.Set();
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // Any failure marks this folder, so later tiles are not saved while the
                    // writing folder stays the same.
                    m_strLastSavedFolder = m_strWritingFolder;
                }
                finally
                {
                    if (fs != null)
                        fs.Close();
                }
            }
        }

        /// <summary>
        /// Zoom level 3, X 5 and Y 2 give the writing folder plus 3_5_2.jpg; the worker also uses
        /// this path to detect tiles already on disk.
        /// </summary>
        internal string GetTileFilePath(Tile tile)
        {
            return m_strWritingFolder + tile.m_zoomLevel.ToString() + @"_" + tile.m_idX.ToString() + @"_" + tile.m_idY.ToString() + @".jpg";
        }

        #region IChartNodeInt Members
        /// <summary>
        /// The writer has no parent chart node, so these interface members do nothing or return
        /// false or null.
        /// </summary>
        void IChartNodeInt.ParentLinkXml(object value, object parent, uint index, string name)
        {
            /*NOP*/
        }

        bool IChartNodeInt.ParentRelinkXml(IChartNodeInt child)
        {
            return false;
        }

        LightningChart IChartNodeInt.Chart { get { return null; } }
        IChartNodeInt IChartNodeInt.Parent { get { return null; } }
        #endregion
    }
}

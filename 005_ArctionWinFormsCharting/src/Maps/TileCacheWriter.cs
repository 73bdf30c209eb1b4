/*
 * Fetches map tiles for a longitude/latitude box over a range of zoom levels and saves each one as
 * a PNG in a per-layer folder. StartWriting orders and clamps the region and levels, queues a
 * first batch of tiles and starts a background thread. That thread fetches each queued tile whose
 * file does not exist yet. Results come back through tile_Changed, which saves the image, reports
 * progress, drops the tile from the shared queue and queues the next batch once the queue is
 * empty. A five-second timer, the _bRunning flag and a ManualResetEvent coordinate waking,
 * re-triggering and stopping.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.ComponentModel;
using Arction.WinForms.Charting;
using Arction.WinForms.Charting.Calculations;

namespace Arction.WinForms.Charting.Maps
{
    /// <summary>
    /// Class to write certain map area and zoom levels to file system folder.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(Arction.WinForms.Charting.TypeConverters.GeneralTypeConverter))]
    [Description("Class to write certain map area and zoom levels to file system folder.")]
    public class TileCacheWriter : IChartNode
        , IChartNodeInt
    {
        /// <summary>
        /// The delegate to use for handlers that receive the TileFetchProgress event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the TileFetchProgress event.")]
        public delegate void TileFetchProgressEventHandler(object sender, TileFetchProgressEventArgs e);

        /// <summary>
        /// Cleared by StopWriting, by reaching the end of the zoom range, or by a Progress handler
        /// that sets Cancel. The writer loop and tile_Changed stop working once it is false.
        /// </summary>
        [NonSerialized()]
        bool _bRunning;

        /// <summary>
        /// Wakes the writer thread for another pass over the queue. Setting it is also how a stop
        /// reaches the thread, which otherwise blocks in WaitOne. Each _Fetch_Running_Task creates
        /// a new one, so it is null until the first StartWriting.
        /// </summary>
        [NonSerialized()]
        ManualResetEvent _Running_OR_Finished;

        [NonSerialized()]
        Thread _writerThread;

        [NonSerialized()]
        TileLayer.LayerType _nLayerType;

        /// <summary>
        /// The constructor folder plus QUEUE_CACHE_WRITER and the layer type name, ending with a
        /// backslash. Files are both written to it and checked for existence in it.
        /// </summary>
        [NonSerialized()]
        string _sCache_Folder_USED;

        /// <summary>
        /// The written tiles divided by _Task_TileCount, reported times 100 as Percentage. It is
        /// forced to 1.0 once queueing has passed the last zoom level.
        /// </summary>
        [NonSerialized()]
        double _Task_Progress;

        [NonSerialized()]
        long _Task_TileCount;

        /// <summary>
        /// Counts both tiles saved by Save_Image and tiles skipped because their file already
        /// existed.
        /// </summary>
        [NonSerialized()]
        int _Task_Tiles_Written;
        /// <summary>
        /// The zoom level now being queued. It ends one past _Task_TO_LEVEL when queueing is
        /// finished.
        /// </summary>
        [NonSerialized()] 
        int _Task_Zoom_Level;

        /// <summary>
        /// The resume position for FetchTile: _START_Row holds the X tile index and _START_Col the
        /// Y index where queueing continues within _Task_Zoom_Level.
        /// </summary>
        [NonSerialized()]
        int _START_Row;
        [NonSerialized()]
        int _START_Col;
        
        [NonSerialized()]
        internal int _Task_ZOOM_LEVEL_END = 1;
        [NonSerialized()]
        private double _Task_LON_MIN = -180.0f;
        [NonSerialized()]
        private double _Task_LON_MAX = +180.0f;
        [NonSerialized()]
        private double _Task_LAT_MIN = -90.0f;
        [NonSerialized()]
        private double _Task_LAT_MAX = +90.0f;
        [NonSerialized()]
        int _Task_FROM_LEVEL = 1;
        [NonSerialized()]
        int _Task_TO_LEVEL = 1;

        /// <summary>
        /// Caps the queue, pending tiles included, so each batch tops the queue up to this size.
        /// </summary>
        [NonSerialized()]
        int m_nFetchCountMax = 100;

        /// <summary>
        /// About 85.0511 degrees, the latitude where the square Web Mercator map ends. Region
        /// latitudes are clamped to this band.
        /// </summary>
        [NonSerialized()]
        double WEB_MERCATOR_LimitLat = MathRoutines.RadiansAsDegrees(Math.Atan(Math.Sinh(Math.PI)));
        
        /// <summary>
        /// Created disabled. Every tile callback restarts a five-second countdown, and if it runs
        /// out the next batch is queued and the writer thread is woken.
        /// </summary>
        [NonSerialized()]
        System.Threading.Timer _timerFetchRegionBounds;

        /// <summary>
        /// Field initializers do not run on deserialization, and NonSerialized fields come back as
        /// defaults, so this restores the initial settings and an empty queue.
        /// </summary>
        [OnDeserialized()]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            _sCache_Folder = "";

            _Tiles_To_Fetch = new List<Tile>(1000);

            _SortIndexer = 1000;

            _Task_ZOOM_LEVEL_END = 1;
            _Task_LON_MIN = -180.0f;
            _Task_LON_MAX = +180.0f;
            _Task_LAT_MIN = -90.0f;
            _Task_LAT_MAX = +90.0f;
            _Task_FROM_LEVEL = 1;
            _Task_TO_LEVEL = 1;

            m_nFetchCountMax = 100;

            WEB_MERCATOR_LimitLat = MathRoutines.RadiansAsDegrees(Math.Atan(Math.Sinh(Math.PI)));
        }

        [NonSerialized()]
        string _sCache_Folder = "";
        /// <summary>
        /// The shared queue of tiles still waiting for a saved file. It is also the lock object
        /// held whenever the queue is modified.
        /// </summary>
        [NonSerialized()]
        List<Tile> _Tiles_To_Fetch = new List<Tile>(1000);
        /// <summary>
        /// The base of the number passed to tile.Fetch: the i-th tile of a pass gets _SortIndexer +
        /// i * 2000.
        /// </summary>
        [NonSerialized()]
        int _SortIndexer = 1000;

        /// <summary>
        /// Occurs during tile fetching.
        /// </summary>
        [field: NonSerialized()]
        [Description("Occurs during tile fetching.")]
        public virtual event TileFetchProgressEventHandler Progress;

        /// <summary>
        /// Creates instance of TileCacheWriter class.
        /// TileCacheWriter class can be used to write map tiles to file system for offline use.
        /// </summary>
        /// <param name="cacheFolder">file system folder name</param>
        public TileCacheWriter(string cacheFolder)
        {
            _sCache_Folder = cacheFolder; //should end with folder splitter character
            if (!_sCache_Folder.EndsWith(@"\"))
                _sCache_Folder += @"\";

            // Path.GetDirectoryName drops the last segment, so for C:\maps\ this creates C:\maps,
            // while for C:\maps it only checks C:\. The tile subfolders are created on the first
            // save.
            string sPath = Path.GetDirectoryName(cacheFolder);
            if (!String.IsNullOrEmpty(sPath) && !Directory.Exists(sPath))
                Directory.CreateDirectory(sPath);

            // The single-callback Timer constructor leaves the timer disabled until
            // Start_Tick_Timer is called.
            _timerFetchRegionBounds = new System.Threading.Timer(_timerFetchRegionBounds_Tick);
        }

        /// <summary>
        /// Runs on a thread-pool thread when five seconds pass without a restart. Disabling the
        /// timer first keeps it from firing again while the next batch is queued.
        /// </summary>
        void _timerFetchRegionBounds_Tick(Object stateInfo)
        {
            Stop_Tick_Timer();
            _CheckNextTasks();
        }
        void Stop_Tick_Timer()
        {
            // A due time of -1 disables the timer, and the period is then ignored.
            _timerFetchRegionBounds.Change(-1, 5000);
        }
        void Start_Tick_Timer()
        {
            // Each call restarts the countdown, so repeated calls keep postponing the first tick.
            _timerFetchRegionBounds.Change(5000, 5000);
        }

        
        /// <summary>
        /// Sets and starts the writing task.
        /// </summary>
        /// <param name="dLonMin">minimum longitude</param>
        /// <param name="dLonMax">maximum longitude</param>
        /// <param name="dLatMin">minimum latitude</param>
        /// <param name="dLatMax">maximum latitude</param>
        /// <param name="startZoomLevel">the starting zoom level</param>
        /// <param name="endZoomLevel">the ending zoom level</param>
        /// <param name="layerType">the layer type</param>
        /// <returns>Success status</returns>
        public bool StartWriting(
            double dLonMin,
            double dLonMax,
            double dLatMin,
            double dLatMax,
            int startZoomLevel,
            int endZoomLevel,
            TileLayer.LayerType layerType)
        {
            // Stopping lets a running writer thread leave its loop, and the new thread joins it
            // before starting. A rejected layer type still leaves the old task stopped.
            StopWriting();

            if(
                layerType != TileLayer.LayerType.Satellite
                && layerType != TileLayer.LayerType.Terrain
                )
                return false;

            // For example, cache folder D:\tiles\ with Terrain gives
            // D:\tiles\QUEUE_CACHE_WRITER\Terrain\.
            _sCache_Folder_USED = this._sCache_Folder + @"QUEUE_CACHE_WRITER\" + layerType.ToString() + @"\";

            _nLayerType = layerType;

            // The arguments may come in either order. The lower latitude is clamped to 0.01
            // degrees past the negative Web Mercator limit, the upper one exactly to the limit,
            // and longitudes to ±180.
            _Task_LAT_MIN = Math.Min(dLatMin, dLatMax);
            _Task_LAT_MAX = Math.Max(dLatMin, dLatMax);
            _Task_LON_MIN = Math.Min(dLonMin, dLonMax);
            _Task_LON_MAX = Math.Max(dLonMin, dLonMax);
            if (_Task_LAT_MIN < -WEB_MERCATOR_LimitLat) _Task_LAT_MIN = -WEB_MERCATOR_LimitLat - 0.01;
            if (WEB_MERCATOR_LimitLat < _Task_LAT_MAX) _Task_LAT_MAX = WEB_MERCATOR_LimitLat;
            if (_Task_LON_MIN < -180.0f) _Task_LON_MIN = -180.0f;
            if (180.0f < _Task_LON_MAX) _Task_LON_MAX = 180.0f;

            _Task_FROM_LEVEL = Math.Min(startZoomLevel, endZoomLevel);
            _Task_TO_LEVEL = Math.Max(startZoomLevel, endZoomLevel);
            // Zoom is clamped to 0..23. The clamped range sets the start level, the tile count
            // estimate and when queueing stops.
            if (_Task_FROM_LEVEL < 0) _Task_FROM_LEVEL = 0;
            if (23 < _Task_TO_LEVEL) _Task_TO_LEVEL = 23;

            // Queueing starts at the smaller of the two levels.
            _Task_Zoom_Level = _Task_FROM_LEVEL; //for the first Time


            lock (_Tiles_To_Fetch)
            {
                // Fetches of the stopped task must not save into the new task's folder.
                foreach (Tile oldTile in _Tiles_To_Fetch)
                    oldTile.Changed -= new Tile.ChangedHandler(tile_Changed);
                _Tiles_To_Fetch.Clear();
            }

            // Queues the first batch at _Task_FROM_LEVEL. Passing start = true seeds the resume
            // position with the region's north-west tile.
            TimerTickFetchRegionBounds(true);
            
            // The denominator covers every tile of each level in the range, not only the tiles
            // inside the region.
            _Task_TileCount = EstimatedTileCount(_Task_FROM_LEVEL, _Task_TO_LEVEL);
            _Task_Tiles_Written = 0;

            // Starts the thread, and the Set below wakes it for its first pass over the queued
            // batch.
            _Fetch_Running_Task();

            _Running_OR_Finished.Set();

            return true;
        }
        /// <summary>
        /// Stops the writing task.
        /// </summary>
        public void StopWriting()
        {
            // The flag is cleared before signalling so that the woken thread sees it and exits
            // instead of starting a pass.
            _bRunning = false;
            Stop_Tick_Timer();

            if (_Running_OR_Finished != null)
                _Running_OR_Finished.Set();
        }
        /// <summary>
        /// Sums the square of Tile.getMapDimension for each level, inclusive. The long cast keeps a
        /// dimension above 46340 from overflowing int. For example, dimensions 2 and 4 give 4 + 16
        /// = 20.
        /// </summary>
        long EstimatedTileCount(int fromLevel, int toLevel)
        {
            long zoomTileCount = 0;
            for (int i = fromLevel; i <= toLevel; i++)
            {
                int zoom = Tile.getMapDimension(i);
                zoomTileCount += (long)zoom * zoom;
            }

            return zoomTileCount;
        }
        /// <summary>
        /// Finds the region's tile bounds at the current zoom from its north-west and south-east
        /// corners and clamps the far corner to the last tile index. It then queues tiles until the
        /// queue is full or the zoom range ends. Past _Task_TO_LEVEL it reports 100 percent instead
        /// and ends the task.
        /// </summary>
        void TimerTickFetchRegionBounds(bool start = false)
        {
            PointInt nXY_Min = Tile.LatLonToXY(_Task_LON_MIN, _Task_LAT_MAX, _Task_Zoom_Level);
            PointInt nXY_Max = Tile.LatLonToXY(_Task_LON_MAX, _Task_LAT_MIN, _Task_Zoom_Level);

            int zoomTile_Maximum = Tile.getMapDimension(_Task_Zoom_Level) - 1;

            if (zoomTile_Maximum < nXY_Max.X)
                nXY_Max.X = zoomTile_Maximum;

            if (zoomTile_Maximum < nXY_Max.Y)
                nXY_Max.Y = zoomTile_Maximum;

            if (start)
            {
                _START_Row = nXY_Min.X;
                _START_Col = nXY_Min.Y;
            }


            int nTileFetchCount = 0;

            if (_Task_Zoom_Level <= _Task_TO_LEVEL)
            {
                nTileFetchCount = FetchTile(nXY_Min.Y, nXY_Max.X, nXY_Max.Y);
            }
            else
            {
                // Reached on the call after the last level has been fully queued. Progress runs on
                // whichever thread asked for the next batch.
                _Task_Progress = 1.0;

                bool bCancel = false;
                if (this.Progress != null)
                {
                    TileFetchProgressEventArgs ev = new TileFetchProgressEventArgs();
                    ev.Cancel = bCancel;
                    ev.Percentage = _Task_Progress * 100.0;
                    this.Progress(this, ev);
                    bCancel = ev.Cancel;
                }

                // The task is complete, so the writer thread stops whether or not Cancel is set.
                _bRunning = false;

                // The Set lets the writer thread wake, see the cleared flag and exit.
                if (_bRunning == false)
                    _Running_OR_Finished.Set();

                return;
            }

            // Once FetchTile marks a level finished by parking the position on its far corner, the
            // next level's bounds are computed and queueing goes on. For example, X 2..4 and Y
            // 5..6 with an empty queue add 6 tiles and leave the position at (4, 6), so the loop
            // moves up one level.
            while (nTileFetchCount < m_nFetchCountMax && _Task_Zoom_Level <= _Task_TO_LEVEL)
            {
                if (nXY_Max.X <= _START_Row && nXY_Max.Y <= _START_Col)
                {
                    _Task_Zoom_Level++;
                    if (_Task_TO_LEVEL < _Task_Zoom_Level)
                        return;

                    nXY_Min = Tile.LatLonToXY(_Task_LON_MIN, _Task_LAT_MAX, _Task_Zoom_Level);
                    nXY_Max = Tile.LatLonToXY(_Task_LON_MAX, _Task_LAT_MIN, _Task_Zoom_Level);

                    _START_Row = nXY_Min.X;
                    _START_Col = nXY_Min.Y;

                    zoomTile_Maximum = Tile.getMapDimension(_Task_Zoom_Level) - 1;

                    if (zoomTile_Maximum < nXY_Max.X)
                        nXY_Max.X = zoomTile_Maximum;

                    if (zoomTile_Maximum < nXY_Max.Y)
                        nXY_Max.Y = zoomTile_Maximum;
                }

                nTileFetchCount = FetchTile(nXY_Min.Y, nXY_Max.X, nXY_Max.Y);
            }
        }
        /// <summary>
        /// Walks X from _START_Row to maxRow and, within each X, Y from _START_Col to maxCol,
        /// adding a new tile for each. The count starts at the queue's size, so the cap includes
        /// pending tiles. Each finished X column resets the Y start to minCol.
        /// </summary>
        int FetchTile(int minCol, int maxRow, int maxCol)
        {
            int nTileFetchCount = _Tiles_To_Fetch.Count;
            DateTime timeNow = DateTime.Now;
            bool bLimitReached = false;

            lock (_Tiles_To_Fetch)
            {
                for (int row = _START_Row; row <= maxRow; row++)
                {
                    for (int col = _START_Col; col <= maxCol; col++)
                    {
                        Tile tile = new Tile(this, 1, timeNow, row, col, _Task_Zoom_Level, _nLayerType);
                        _Tiles_To_Fetch.Add(tile);
                        nTileFetchCount++;

                        // For example, with 98 tiles queued and the position at (2, 5) with maxCol
                        // 6, tiles (2, 5) and (2, 6) reach 100 and the position becomes (2, 7).
                        // The next call finds nothing left in X 2 and resumes at (3, 5).
                        if (m_nFetchCountMax <= nTileFetchCount)
                        {
                            _START_Col = col + 1;
                            bLimitReached = true;
                            break;
                        }
                    }

                    if (bLimitReached)
                    {
                        _START_Row = row;
                        break;
                    }

                    _START_Col = minCol;
                }
            }

            // A level that finishes under the cap is marked done on its far corner. A cap hit on
            // the very last tile leaves (maxRow, maxCol + 1), which the caller's comparison also
            // treats as done.
            if (!bLimitReached)
            {
                _START_Row = maxRow;
                _START_Col = maxCol;
            }

            return nTileFetchCount;
        }
        void _Fetch_Running_Task()
        {
            // A previous writer thread has been signalled to stop; it finishes before a new one runs.
            if (_writerThread != null && _writerThread != Thread.CurrentThread)
                _writerThread.Join();
            // The flag is raised only after the join, because the old thread keeps looping while
            // it is true.
            _bRunning = true;
            _Running_OR_Finished = new ManualResetEvent(false);
            _writerThread = new Thread(_WriterThreadMain);
            _writerThread.Name = "TileCacheWriter";
            _writerThread.Start();
        }


        /// <summary>
        /// Each pass waits for the event, copies the queue under the lock and then works on the
        /// copy outside the lock, so tile_Changed can remove tiles meanwhile.
        /// </summary>
        void _WriterThreadMain()
        {
            List<Tile> listFetchingTiles = new List<Tile>(m_nFetchCountMax);
            while(_bRunning)
            {
                _Running_OR_Finished.WaitOne();

                if (_bRunning == false)
                    break;

                // The event is reset before the snapshot, so a Set that arrives during the pass
                // causes another pass instead of being lost.
                _Running_OR_Finished.Reset();

                lock (_Tiles_To_Fetch)
                {
                    // With nothing queued, the thread goes back to waiting for the next Set.
                    if (_Tiles_To_Fetch.Count == 0)
                        continue;

                    listFetchingTiles.Clear();
                    listFetchingTiles.AddRange(_Tiles_To_Fetch);
                }
                
                for (int i = 0; i < listFetchingTiles.Count && _bRunning; i++)
                {
                    Tile tile = listFetchingTiles[i];

                    // Removing the handler before adding it keeps a tile seen in several passes
                    // from collecting more than one subscription.
                    tile.Changed -= new Tile.ChangedHandler(tile_Changed);

                    // A tile whose file already exists counts as written without a fetch, so a
                    // restarted task skips tiles saved earlier.
                    if (TileExists(tile))
                    {
                        tile.TileResult = Tile.TileResultKind.Finished;
                        _Task_Tiles_Written++;

                        lock (_Tiles_To_Fetch)
                            _Tiles_To_Fetch.Remove(tile);
                    }
                    else
                    {
                        tile.Changed += new Tile.ChangedHandler(tile_Changed);

                        tile.Fetch(this, _SortIndexer + i * 2000, _nLayerType);
                    }
                }


                lock (_Tiles_To_Fetch)
                {
                    // An empty queue means the whole batch was already on disk, so the next batch
                    // is queued at once. Otherwise the timer guards against tiles that never
                    // report back. FetchTile takes this same lock again, which Monitor allows on
                    // the same thread.
                    if (_Tiles_To_Fetch.Count == 0)
                    {
                        //get more
                        _CheckNextTasks();
                    }
                    else
                    {
                        Start_Tick_Timer();
                    }
                }
                
                
            }
        }

        /// <summary>
        /// Tiles still queued from earlier are fetched again in the pass this wakes.
        /// </summary>
        void _CheckNextTasks()
        {
            TimerTickFetchRegionBounds();
            _Running_OR_Finished.Set();
        }
        bool TileExists(Tile tile)
        {
            return File.Exists(Get_File_PATH(tile));            
        }


        /// <summary>
        /// Callback method for cache writing operations.
        /// </summary>
        /// <param name="sender">the sender</param>
        /// <param name="e">the event arguments</param>
        internal void tile_Changed(object sender, Arction.WinForms.Charting.Maps.Tile.TileChangedEventArgs e)
        {
            // Every notification postpones the watchdog, so it fires only after five quiet
            // seconds.
            Start_Tick_Timer();
            
            if (_bRunning == false)
            {
                e.tile.Changed -= new Tile.ChangedHandler(tile_Changed);
                return;
            }

            // Any result other than Fetched counts as final and is marked Finished, the only state
            // Save_Image writes. A Fetched tile stays queued, and Save_Image does nothing for it
            // on this call.
            if (e.tile.TileResult != Tile.TileResultKind.Fetched)
            {
                e.tile.TileResult = Tile.TileResultKind.Finished;

                lock (_Tiles_To_Fetch)
                {
                    if (_Tiles_To_Fetch.Contains(e.tile))
                        _Tiles_To_Fetch.Remove(e.tile);

                    if (_Tiles_To_Fetch.Count == 0)
                    {
                        _CheckNextTasks();
                    }
                    else
                    {
                        Start_Tick_Timer();
                    }
                }
            }
            else
                Start_Tick_Timer();

            Save_Image(e.tile);
        }



        /// <summary>
        /// Runs on the thread that raised the tile's Changed event. It holds tile.LockImage while
        /// writing, updating progress and raising Progress.
        /// </summary>
        void Save_Image(Tile tile)
        {
            if (tile != null && tile.TileImage != null && tile.TileResult == Tile.TileResultKind.Finished)
            {
                string sFilePATH = Get_File_PATH(tile);
                FileStream fs = null;
                try
                {
                    lock (tile.LockImage)
                    {
                        if (tile.TileImage != null)
                        {
                            // After a failure the folder is remembered and later saves into it are
                            // skipped. Only a successful save clears the marker, so saving resumes
                            // only when _sCache_Folder_USED changes, for example after
                            // StartWriting with the other layer type.
                            if (_Last_Folder_SAVE_ERROR != _sCache_Folder_USED)
                            {


                                int attempt = 0;
                                bool bFolderCreated = false;
                                // Makes up to 20 open attempts 50 ms apart, about one second in
                                // all. The folder is created only once.
                                while (attempt < 20)
                                {
                                    try
                                    {
                                        if (bFolderCreated == false)
                                        {
                                            string sPath = Path.GetDirectoryName(sFilePATH);
                                            if (!Directory.Exists(sPath))
                                                Directory.CreateDirectory(sPath);
                                            bFolderCreated = true;
                                        }

                                        fs = new FileStream(sFilePATH, FileMode.Create, FileAccess.Write, FileShare.None);
                                        break;
                                    }
                                    catch (Exception)
                                    {
                                        if (fs != null)
                                        {
                                            fs.Dispose();
                                            fs = null;
                                        }

                                        System.Threading.Thread.Sleep(50);
                                        attempt++;
                                    }
                                }

                                if (fs == null)
                                    throw new FileNotFoundException("Save error, not enought time for writing. will try on next cache");



                                tile.TileImage.Save(fs, Arction.RenderingDefinitions.BitmapSaveFormat.PNG4Fast);

                                fs.Close();
                                fs = null;

                                _Last_Folder_SAVE_ERROR = null;
                                _Task_Tiles_Written++;
                                // For example, 3 tiles written out of an estimate of 20 gives
                                // 0.15, reported as 15.
                                _Task_Progress = (double)_Task_Tiles_Written / (double)_Task_TileCount;

                                bool bCancel = false;
                                if (this.Progress != null)
                                {
                                    TileFetchProgressEventArgs ev = new TileFetchProgressEventArgs();
                                    ev.Cancel = bCancel;
                                    ev.Percentage = _Task_Progress * 100.0;
                                    this.Progress(this, ev);
                                    bCancel = ev.Cancel;
                                }

                                // A handler that sets Cancel ends the task, and the Set wakes the
                                // writer thread so it can exit.
                                _bRunning = !bCancel;

                                if (_bRunning == false)
                                    _Running_OR_Finished.Set();

                            }
                        }
                    }

                    return;
                }
                catch (Exception)
                {
                    // Any failure, including an exception thrown by a Progress handler, ends here
                    // and only records the folder.
                    _Last_Folder_SAVE_ERROR = _sCache_Folder_USED;
                }
                finally
                {
                    if (fs != null)
                        fs.Close();
                }
            }
        }
        [NonSerialized()]
        string _Last_Folder_SAVE_ERROR;

        /// <summary>
        /// For example, folder D:\tiles\QUEUE_CACHE_WRITER\Satellite\ with zoom 3, row 4 and column
        /// 5 gives D:\tiles\QUEUE_CACHE_WRITER\Satellite\3_4_5.png.
        /// </summary>
        internal string Get_File_PATH(Tile tile)
        {
            //tile_3_4_5.png
            return _sCache_Folder_USED + tile.ZoomLevel.ToString() + "_" + tile.Row.ToString() + "_" + tile.Col.ToString() + ".png";
        }



        #region IChartNodeInt Members

        /// <summary>
        /// The writer has no place in the chart node tree: designer updates are ignored, child
        /// selection fails, and Chart and Parent are null.
        /// </summary>
        void IChartNodeInt.UpdateDesigner(object sender, object testChartNodePropertyChange, uint val, string val2)
        {

        }

        bool IChartNodeInt.ChildSelect(IChartNodeInt child)
        {
            return false;
        }

        LightningChart IChartNodeInt.Chart
        {
            get { return null; }
        }

        IChartNodeInt IChartNodeInt.Parent
        {
            get { return null; }
        }

        #endregion
    }
}

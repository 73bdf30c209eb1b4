using System;
using System.Net;
using System.IO;
using System.Threading;
using System.Collections.Generic;
using Arction.WinForms.Charting;
using Arction.WinForms.Charting.Maps;

namespace Arction.WinForms.Charting.Maps
{
    /// <summary>
    /// Owns one background thread that schedules downloads for queued tiles and a disk cache;
    /// dispose it to stop the thread.
    /// </summary>
    internal class TileLayerRequestManager : IDisposable
    {
        [NonSerialized]
        internal TileLayer m_layer;

        private List<Tile> m_requestTilesInfos = new List<Tile>(100);
        [NonSerialized]
        private ManualResetEvent m_evnt;
        private object m_listLock = new object();
        [NonSerialized]
        private Thread m_thread;
        [NonSerialized]
        internal bool m_bIsAlive;
        [NonSerialized]
        internal HttpWebRequest m_webRequest;

        [NonSerialized]
        private TileCache m_cache;
        private int m_nRemainingRequestTileCount;
        private int m_nInitialTileWaitTime = 500;
        
        [NonSerialized]
        private bool m_bDisposed;

        /// <summary>
        /// Empty default constructor required for deserialization.
        /// </summary>
        private TileLayerRequestManager() { }

        /// <summary>
        /// TilesRequestManager object constructor.
        /// </summary>
        /// <param name="layer"></param>
        /// <param name="threadIndex"></param>
        public TileLayerRequestManager(TileLayer layer, int threadIndex)
        {
            // Must run before the cache is created, because the cache folder below is read from
            // this layer's charting settings.
            this.SetLayer(layer);  // sets the pointer to the tile layer that creates this request manager

            this.m_bIsAlive = true;   // Status of the request thread

            // Create cache for tiles
            if (this.m_layer != null && this.m_layer.m_charting != null)
            {
                // Falls back to the system temp folder when there is no layer or charting object
                // to supply a cache folder.
                this.m_cache = new TileCache(this, this.m_layer.m_charting.m_strTileDiskCacheFolder);
            }
            else
            {
                this.m_cache = new TileCache(this, System.IO.Path.GetTempPath());
            }

            // Thread for executing the requests
            this.CreateRequestThread(threadIndex);
        }
        #region IDisposable Members

        /// <summary>
        /// Disposes this Request Manager.
        /// </summary>
        public void Dispose()
        {
            // Finalization is suppressed before cleanup, so the finalizer path never runs for an
            // explicitly disposed manager.
            GC.SuppressFinalize(this);
            this.Dispose(true);
        }

        protected virtual void Dispose(bool bDisposing)
        {
            // Cleared first, even on repeat calls, so the woken thread sees it and leaves its loop
            // instead of scheduling again.
            this.m_bIsAlive = false;   // indicates thread to stop

            if (bDisposing && !this.m_bDisposed)
            {
                // Wake up thread
                this.m_evnt.Set();

                // Dispose tile requests
                if (this.m_requestTilesInfos != null)
                {
                    // Handlers are detached before release so a late download callback does not
                    // reach this disposed manager.
                    foreach (Tile tile in m_requestTilesInfos)
                    {
                        tile.DownloadFinished -= this.OnTileDownloadFinished;
                        tile.ReleaseResources(true);
                    }

                    m_requestTilesInfos.Clear();
                }

                if (this.m_cache != null)
                {
                    this.m_cache.Dispose();
                }

                m_evnt.Dispose();
            }

            // References are dropped on every call; only the first disposing call releases the
            // event, tiles and cache.
            this.m_evnt = null;
            this.m_requestTilesInfos = null;
            this.m_layer = null;
            this.m_thread = null;
            this.m_cache = null;
            this.m_webRequest = null;

            this.m_bDisposed = true;
        }
        
        #endregion

        private void CreateRequestThread(int index)
        {
            m_evnt = new ManualResetEvent(false);
            m_thread = new Thread(Execute);
            // The index only makes the thread name distinct for debugging.
            m_thread.Name = "TileLayerRequestManager(" + index.ToString();
            // Background thread, so a still waiting request thread never keeps the process alive.
            m_thread.IsBackground = true;
            m_thread.Start();
        }

        /// <summary>
        /// Binds tile layer to this Request Manager. 
        /// Chart might be lost if the control is removed from the Form.
        /// </summary>
        /// <param name="layer">Tile layer</param>
        internal bool SetLayer(TileLayer layer)
        {
            bool bChanged = false;
            // Update references
            if (this.m_layer != layer)
            {
                this.m_layer = layer;
                bChanged = true;
            }

            // Add tile layer to the layer list
            if (this.m_layer != null && this.m_layer.m_charting != null && this.m_layer.m_charting.m_layers != null)
            {
                // Ensures the layer is listed exactly once, even when SetLayer is called again for
                // the same layer.
                if (!this.m_layer.m_charting.m_layers.Contains(this.m_layer))
                {
                    this.m_layer.m_charting.m_layers.Add(this.m_layer);
                }
            }

            if (this.m_cache != null)
            {
                // Returns true if either this manager's layer reference or the cache binding
                // changed.
                bChanged |= this.m_cache.SetLayer(this);
            }

            return bChanged;
        }

        /// <summary>
        /// Add tile request.
        /// </summary>
        /// <param name="tile"></param>
        public void AddTileRequest(Tile tile)
        {
            lock (this.m_listLock)
            {
                // The first tile added to an empty queue sets the cache's starting row.
                if (this.m_requestTilesInfos.Count <= 0 && this.m_cache != null)
                {
                    m_cache.m_nPrevTileRow = tile.m_row;
                }

                // Duplicates are matched by column, layer type, zoom level and row, not by
                // reference.
                if (!this.Contains(tile))
                {
                    this.m_requestTilesInfos.Add(tile);
                }
            }
        }

        /// <summary>
        /// Clears the requests.
        /// </summary>
        public void ClearRequests()
        {
            lock (this.m_listLock)
            {
                // Dispose tile requests
                foreach (Tile tile in m_requestTilesInfos)
                {
                    tile.DownloadFinished -= this.OnTileDownloadFinished;
                    tile.ReleaseResources(true);
                }

                this.m_requestTilesInfos.Clear();
            }
        }

        /// <summary>
        /// Cancels all requests
        /// </summary>
        /// <param name="signalDownloadAborted">Sets the status of the requests to download aborted. Used by LightningChartUltimate to know
        /// that requests are aborted for some reason.</param>
        internal void CancelTileRequestsBySettingStatus(bool signalDownloadAborted)
        {
            lock (this.m_listLock)
            {
                if (signalDownloadAborted)
                {
                    foreach (Tile tile in m_requestTilesInfos)
                    {
                        // Aborted status lets the cache lookup skip these tiles; their handlers
                        // stay attached.
                        tile.m_status = Tile.Status.DownloadAborted;
                    }
                }
                m_requestTilesInfos.Clear();
            }
        }

        /// <summary>
        /// Removes a tile request.
        /// </summary>
        /// <param name="tile"></param>
        public void RemoveTileRequest(Tile tile)
        {
            lock (this.m_listLock)
            {
                tile.DownloadFinished -= this.OnTileDownloadFinished;
                
                this.m_requestTilesInfos.Remove(tile);
            }
        }

        /// <summary>
        /// Starts the downloading webthread.
        /// </summary>
        public void StartDownload()
        {
            // Snapshot of the queue size; decremented as each queued tile finishes downloading.
            this.m_nRemainingRequestTileCount = m_requestTilesInfos.Count;
            // Wakes the request thread; it resets the event itself after waking.
            this.m_evnt.Set();
        }

        /// <summary>
        /// Cancel requests by deleting all requests.
        /// </summary>
        public void CancelRequests()
        {
            if (this.m_layer != null && this.m_layer.m_charting != null && this.m_layer.m_charting.m_layers != null)
            {
                this.m_layer.m_charting.m_layers.Remove(this.m_layer);
            }

            // Stops the thread permanently; this manager cannot schedule downloads after this
            // call.
            this.m_bIsAlive = false;
            this.m_evnt.Set();
        }

        /// <summary>
        /// Checks if we can load stuff from cache.
        /// </summary>
        /// <param name="currnetTime"></param>
        /// <param name="tileInfo"></param>
        /// <returns></returns>
        internal bool IsTileCacheExpired(DateTime currnetTime, Tile tileInfo)
        {
            if (this.m_layer != null && this.m_cache != null)
            {
                DateTime fileWriteTime = this.m_cache.GetTileLastWriteTime(tileInfo);
                // Zero ticks means the cache has no file for this tile.
                if (fileWriteTime.Ticks > 0)
                {
                    // Load tile from cache file
                    if (tileInfo.m_status != Tile.Status.DownloadAborted)
                    {
                        // Returns whether the tile loaded from cache; aborted tiles return false
                        // so they are downloaded again.
                        return this.m_cache.LoadTileFromFile(tileInfo);
                    }
                }
                else
                {
                    return false; // No cache file
                }
            }
            return false;
        }

        /// <summary>
        /// Creates the tile layer cache folder.
        /// </summary>
        internal void CreateLayerCacheFolder()
        {
            this.m_cache.m_strCacheFolderName = this.m_layer.m_charting.m_strTileDiskCacheFolder;
            
            this.m_cache.CreateTileCacheFolder();
        }

        /// <summary>
        /// Returns the request tiles count.
        /// </summary>
        /// <returns></returns>
        internal int RequestTilesCount()
        {
            // Counts tiles not yet finished since the last StartDownload, not the current queue
            // length.
            return this.m_nRemainingRequestTileCount;
        }

        /// <summary>
        /// Called when tile has been downloaded.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        internal void OnTileDownloadFinished(object sender, TileDownloadEventArgs args)
        {
            // Quit if request manager has been stopped
            if (!this.m_bIsAlive)
            {
                // After stopping, the tile is only released from the layer and never cached or
                // drawn.
                args.m_tileInfo.DownloadFinished -= this.OnTileDownloadFinished;
                TileLayer layer = this.m_layer;
                if (layer != null)
                {
                    layer.OnTileLoaded(args.m_tileInfo.m_uniqueID);
                }
                return;
            }

            if (args.m_tileInfo.m_status != Tile.Status.Loaded)
            {
                // Any finished tile that did not load is marked as an error.
                args.m_tileInfo.m_status = Tile.Status.Error;
            }

            int index = -1;
            lock (this.m_listLock)
            {
                // Lookup and removal share the lock because AddTileRequest and ClearRequests run
                // on other threads.
                index = this.m_requestTilesInfos.IndexOf(args.m_tileInfo);
                
                if (0 <= index)
                {
                    m_requestTilesInfos.Remove(args.m_tileInfo);
                }
            }

            if (0 <= index)
            {
                // Write cache only if tiles are cached
                if (!this.m_layer.m_bCacheImages)
                {
                    // Layer setting overrides the event's request to write the tile to disk.
                    args.m_bWriteCache = false;
                }

                this.m_nRemainingRequestTileCount--;

                if (args.m_bWriteCache)
                {
                    this.m_cache.AddTileToFileCache(args.m_tileInfo);
                }

                if (m_layer != null)
                {
                    m_layer.UpdateTile(args.m_tileInfo);
                }
            }
            else // Release tile if it didnt exist in request list
            {
                // Tile was no longer queued; it is released only if no pending request of the
                // layer still has the same hash.
                lock (this.m_layer.m_requestHashes)
                {
                    args.m_tileInfo.DownloadFinished -= this.OnTileDownloadFinished;

                    if (!this.m_layer.m_requestHashes.Contains(args.m_tileInfo.GetRequestHash()))
                    {
                        this.m_layer.OnTileLoaded(args.m_tileInfo.m_uniqueID);
                    }
                }
            }
        }

        /// <summary>
        /// Thread execution function.
        /// </summary>
        private void Execute()
        {
            ManualResetEvent evnt = this.m_evnt;
            List<Tile> requestTiles = this.m_requestTilesInfos;
            try
            {
            while (this.m_bIsAlive)
            {
                // Wait for thread start event
                evnt.WaitOne();

                // Exit request thread
                if (!this.m_bIsAlive)
                {
                    break;
                }

                // Reset after waking so the next StartDownload is needed for another pass; a Set
                // during this pass is not lost before this point.
                evnt.Reset();

                if (requestTiles.Count == 0)
                {
                    continue;
                }

                // Make local list of the tiles (added from an indefinite threads from the main thread)
                List<Tile> localTileInfos = new List<Tile>(requestTiles.Count);
                lock (this.m_listLock)
                {
                    localTileInfos.AddRange(requestTiles);
                }

                // Schedule tile downloads
                TileLayer layer = this.m_layer;
                if (layer == null)
                {
                    break;
                }

                TileLayer.LayerType requestType = layer.m_layerType;

                for (int i = 0; localTileInfos.Count > i; i++)
                {
                    // Stops scheduling when the layer type changes mid pass, since the remaining
                    // tiles belong to the old type.
                    if (layer.m_layerType != requestType || !this.m_bIsAlive)
                    {
                        break;
                    }
                    
                    Tile tileInfo = localTileInfos[i];

                    // Removing before adding keeps exactly one handler when a tile is scheduled
                    // again in a later pass.
                    tileInfo.DownloadFinished -= this.OnTileDownloadFinished;
                    tileInfo.DownloadFinished += this.OnTileDownloadFinished;

                    // Staggers downloads: first tile after 500 ms, then 100 ms more each, for
                    // example the fourth tile at 800 ms.
                    tileInfo.ScheduleDownload(m_nInitialTileWaitTime + i * 100);

                    layer.m_nRequestCount++;
                }
            } // while loop
            }
            catch (ObjectDisposedException)
            {
                // The manager was disposed while this thread was running; the thread just ends.
            }
        }

        /// <summary>
        /// Checks if this request manager doesnt already contain the tile request.
        /// </summary>
        /// <param name="tile">Tile for checking</param>
        /// <returns></returns>
        private bool Contains(Tile tile)
        {
            foreach (Tile info in m_requestTilesInfos)
            {
                if (tile.m_column == info.m_column)
                {
                    if (tile.m_layerType == info.m_layerType)
                    {
                        if (tile.m_zoomLevel == info.m_zoomLevel)
                        {
                            if (tile.m_row == info.m_row)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }
    }
}

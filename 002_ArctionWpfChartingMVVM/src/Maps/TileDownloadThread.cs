/*
 * Runs one background thread that hands the queued tiles of a single TileLayer to egwsl and
 * handles each tile's qvuqz event in OnTileDownloaded. Callers add tiles with AddTile, which skips
 * any tile matching one already queued, then call StartDownload to signal the thread, which works
 * from a copy of the queue. A tile stays queued until OnTileDownloaded removes it, writes it to
 * the ryegv disk cache when allowed, and passes it to the layer. tileQueue is shared between
 * threads under queueLock, while isRunning and the wait event let Stop and Dispose end the loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;

namespace Arction.Wpf.ChartingMVVM.Maps
{
    #region TileDownloadThread

    /// <summary>
    /// Downloading thread. (FIFO queue)(already unique tile in collection)
    /// </summary>
    internal class TileDownloadThread : IDisposable
    {
        #region ***Fields***

        /// <summary>
        /// Tiles stay here from AddTile until OnTileDownloaded, RemoveTile, CancelAll or ClearQueue
        /// takes them out; DownloadLoop only reads a copy.
        /// </summary>
        private List<Tile> tileQueue = new List<Tile>(100);
        private object queueLock = new object();
        [NonSerialized] internal TileLayer tileLayer;
        [NonSerialized] private ManualResetEvent waitEvent;
        [NonSerialized] private Thread downloadThread;
        [NonSerialized] internal bool isRunning;
        [NonSerialized] internal HttpWebRequest webRequest;
        private int baseDelay = 500;
        [NonSerialized] private ryegv diskCache;
        /// <summary>
        /// Set to the queue size by StartDownload and lowered once for each queued tile that
        /// completes; GetPendingCount reports it.
        /// </summary>
        private int pendingCount = 0;
        [NonSerialized] private bool disposed = false;

        #endregion

        #region ***Constructors and destructors***

        private TileDownloadThread()
        {
        }

#pragma warning disable 419
        /// <summary>
        /// Initializes the <see cref="TileDownloadThread"/> class.
        /// </summary>
        public TileDownloadThread(TileLayer layer, int threadIndex)
#pragma warning restore 419
        {
            // The layer is set while diskCache is still null, so svsot is not consulted here; the
            // cache folder then comes from the layer's xmjfr when present, otherwise from the
            // system temp path.
            SetLayer(layer);
            isRunning = true;

            //Tile disk cache behavior.
            if (tileLayer != null && tileLayer.xmjfr != null)
            {
                this.diskCache = new ryegv(this, tileLayer.xmjfr.m_strTileDiskCacheFolder);
            }
            else
            {
                this.diskCache = new ryegv(this, System.IO.Path.GetTempPath());
            }

            StartThread(threadIndex);
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        /// <summary>
        /// isRunning is cleared first so the woken loop exits; the fields are nulled on every call,
        /// but the queue, cache and event are released only on the first call with disposing true.
        /// </summary>
        protected virtual void Dispose(Boolean disposing)
        {
            isRunning = false;
            if (disposing && !disposed)
            {
                //Finally allow the thread to run and stop it (cause deadlock if thread is waiting for this tied resource to alloc)
                waitEvent.Set();
                if (tileQueue != null)
                {
                    foreach (Tile tile in tileQueue)
                    {
                        tile.qvuqz -= OnTileDownloaded;
                        tile.egwsh(true);
                    }

                    tileQueue.Clear();
                }

                if (diskCache != null)
                {
                    diskCache.Dispose();
                }

                waitEvent.Dispose();
            }

            waitEvent = null;
            tileQueue = null;
            tileLayer = null;
            downloadThread = null;
            diskCache = null;
            webRequest = null;
            disposed = true;
        }

        #endregion ***Constructors and destructors***

        #region ***Methods***

        private void StartThread(int threadIndex)
        {
            // The event must exist before the thread starts, because DownloadLoop captures it on
            // entry; it starts unsignaled, so the thread waits for StartDownload.
            waitEvent = new ManualResetEvent(false);

            downloadThread = new Thread(DownloadLoop);
            downloadThread.Name = downloadThread.Name = ryehn.relyo(47359) + threadIndex.ToString();
            downloadThread.IsBackground = true;
            downloadThread.Start();
        }

        /// <summary>
        /// Sets the tile layer served by this thread.
        /// </summary>
        /// <returns>True if there is a need to clear the thread queue</returns>
        internal bool SetLayer(TileLayer layer)
        {
            // Returns true when the layer reference changes or when diskCache.svsot returns true;
            // the layer is also added to xmjfr.xmjdy unless it is already there.
            Boolean clearNeeded = false;

            if (tileLayer != layer)
            {
                tileLayer = layer;
                clearNeeded = true;
            }

            if (tileLayer != null && tileLayer.xmjfr != null && tileLayer.xmjfr.xmjdy != null && !tileLayer.xmjfr.xmjdy.Contains(tileLayer))
            {
                tileLayer.xmjfr.xmjdy.Add(tileLayer);
            }

            if (diskCache != null)
            {
                clearNeeded |= diskCache.svsot(this);
            }

            return clearNeeded;
        }

        /// <summary>
        /// Adds a tile to the download queue.
        /// </summary>
        /// <param name="tile">Tile to download.</param>
        public void AddTile(Tile tile)
        {
            //Add request to download list.
            lock (queueLock)
            {
                if (tileQueue.Count <= 0 && diskCache != null)
                {
                    diskCache.bgsfq = tile.uiwod;
                }

                // Duplicates are judged by ContainsTile, which compares uiwns, uiwnt, uiwnu and
                // uiwod rather than references, so a new Tile object with the same four values is
                // dropped.
                if (!ContainsTile(tile))
                {
                    tileQueue.Add(tile);
                }
            }
        }

        /// <summary>
        /// Cancels all queued tiles.
        /// </summary>
        public void CancelAll()
        {
            //Remove all incomplete tiles from download queue.
            lock (queueLock)
            {
                // Unlike ClearQueue, this detaches the handler and calls egwsh(true) on every
                // tile, so later completions of these tiles no longer reach OnTileDownloaded.
                foreach (Tile tile in tileQueue)
                {
                    tile.qvuqz -= OnTileDownloaded;
                    tile.egwsh(true);
                }

                tileQueue.Clear();
            }
        }

        /// <summary>
        /// Clears the download queue.
        /// </summary>
        internal void ClearQueue(Boolean markTiles)
        {
            lock (queueLock)
            {
                // Tiles keep their OnTileDownloaded subscription, so a tile that still completes
                // is not found in the queue and takes the not-found branch of OnTileDownloaded.
                if (markTiles)
                {
                    foreach (Tile tile in tileQueue)
                    {
                        tile.uiwoc = Tile.wrfrl.njjwm;
                    }
                }

                tileQueue.Clear();
            }
        }

        /// <summary>
        /// Removes a tile from the download queue.
        /// </summary>
        /// <param name="tile">Tile to remove.</param>
        public void RemoveTile(Tile tile)
        {
            lock (queueLock)
            {
                tile.qvuqz -= OnTileDownloaded;
                tileQueue.Remove(tile);
            }
        }

        /// <summary>
        /// Starts downloading the queued tiles.
        /// </summary>
        public void StartDownload()
        {
            // Signals the waiting thread; the event is manual-reset, and the loop resets it itself
            // after waking.
            pendingCount = tileQueue.Count;
            waitEvent.Set();
        }

        /// <summary>
        /// Unregisters the layer from xmjfr.xmjdy, clears isRunning and wakes the thread so it
        /// leaves the loop; nothing is disposed.
        /// </summary>
        public void Stop()
        {
            if (tileLayer != null && tileLayer.xmjfr != null && tileLayer.xmjfr.xmjdy != null)
            {
                tileLayer.xmjfr.xmjdy.Remove(tileLayer);
            }

            isRunning = false;
            waitEvent.Set();
        }

        private Boolean ContainsTile(Tile tile)
        {
            foreach (Tile queued in tileQueue)
            {
                if (tile.uiwns == queued.uiwns && tile.uiwnt == queued.uiwnt && tile.uiwnu == queued.uiwnu && tile.uiwod == queued.uiwod)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Tile download thread.
        /// </summary>
        private void DownloadLoop()
        {
            // Local copies keep the loop on the original event and list after Dispose nulls the
            // fields; a disposed event makes WaitOne throw ObjectDisposedException, which ends the
            // thread through the catch below.
            ManualResetEvent evnt = waitEvent;
            List<Tile> queue = tileQueue;
            try
            {
            while (isRunning)
            {
                //Wait...
                evnt.WaitOne();

                //Check again if was canceled
                if (!isRunning)
                {
                    break;
                }

                // The reset happens before the batch is handled, so a StartDownload call during
                // that work leaves the event signaled and triggers another pass.
                evnt.Reset();

                if (queue.Count != 0)
                {
                    //Get download copy of list.
                    List<Tile> tileList = new List<Tile>(queue.Count);

                    // The copy is taken under queueLock so AddTile, RemoveTile and completion
                    // handlers can change the queue while the tiles are handled.
                    lock (queueLock)
                    {
                        tileList.AddRange(queue);
                    }

                    TileLayer layer = tileLayer;
                    if (layer == null)
                    {
                        break;
                    }

                    TileLayer.LayerType layerType = layer.m_layerType;

                    for (Int32 j = 0; j < tileList.Count; j++)
                    {
                        //Break if TileLayer type changed.
                        if (layer.m_layerType != layerType || !isRunning)
                        {
                            break;
                        }

                        Tile tile = tileList[j];
                        // Removing before adding keeps exactly one subscription even when a tile
                        // that is still queued is handed over again by a later pass.
                        tile.qvuqz -= OnTileDownloaded;
                        tile.qvuqz += OnTileDownloaded;

                        //Add delay time to prevent banning the app from server.
                        tile.egwsl(baseDelay + j * 100);

                        layer.xmjfo++;
                    }
                }
            }
            }
            catch (ObjectDisposedException)
            {
                // The thread was disposed while this loop was running; the loop just ends.
            }
        }

        /// <summary>
        /// Returns true only when a layer and cache exist, svsos gives an expiry with positive
        /// ticks, the tile's uiwoc is not njjwm, and svsor accepts the tile.
        /// </summary>
        internal Boolean IsCachedTileValid(DateTime now, Tile tile)
        {
            if (tileLayer != null && diskCache != null)
            {
                //Check disk Cache behavior test rule (0=No Caching)
                DateTime expireDate = diskCache.svsos(tile);
                if (expireDate.Ticks > 0) //It can be DateTime.MinValue
                {
                    if (tile.uiwoc != Tile.wrfrl.njjwm)
                    {
                        return diskCache.svsor(tile);
                    }
                }
                else
                {
                    return false;
                }
            }

            //Not existing or being valid.
            return false;
        }

        /// <summary>
        /// Needs tileLayer and its xmjfr to be set; copies the layer's cache folder into the cache
        /// and then calls svsoo.
        /// </summary>
        internal void UpdateCacheFolder()
        {
            diskCache.bgsfn = tileLayer.xmjfr.m_strTileDiskCacheFolder;
            diskCache.svsoo();
        }

        internal int GetPendingCount()
        {
            return pendingCount;
        }

        #endregion ***Methods***

        #region ***Events***

        internal void OnTileDownloaded(Object sender, ryegi args)
        {
            //Remove event
            if (!isRunning)
            {
                args.rydhr.qvuqz -= OnTileDownloaded;
                TileLayer layer = tileLayer;
                if (layer != null)
                {
                    layer.vsujy(args.rydhr.uiwnx);
                }
                return;
            }
            else
            {
                if (args.rydhr.uiwoc != Tile.wrfrl.njjwr)
                {
                    args.rydhr.uiwoc = Tile.wrfrl.njjwn;
                }

                int ind = -1;

                // IndexOf and Remove share one lock, so two completions cannot both claim the same
                // queued tile.
                lock (queueLock)
                {
                    ind = tileQueue.IndexOf(args.rydhr);
                    if (0 <= ind)
                    {
                        tileQueue.Remove(args.rydhr);
                    }
                }

                if (0 <= ind)
                {
                    //set no caching rule for this tile
                    if (!tileLayer.m_bCacheImages)
                    {
                        // Clearing rydhq when the layer does not cache images skips the disk write
                        // below.
                        args.rydhq = false;
                    }

                    pendingCount--;

                    //Write the image to disk cache,if disk cache folder is defined.
                    if (args.rydhq)
                    {
                        diskCache.svsoq(args.rydhr);
                    }

                    //Store the image to memory cache
                    if (tileLayer != null)
                    {
                        tileLayer.vsujm(args.rydhr);
                    }
                }
                else
                {
                    //The tile has been already in the memory or disk
                    lock (tileLayer.xmjft)
                    {
                        args.rydhr.qvuqz -= OnTileDownloaded;
                        if (!tileLayer.xmjft.Contains(args.rydhr.egwsf()))
                        {
                            tileLayer.vsujy(args.rydhr.uiwnx);
                        }
                    }
                }
            }
        }

        #endregion ***Events***
    }
    #endregion TileDownloadThread
}

/*
 * Keeps the tile images of one tile layer on disk, with one .jpg path per zoom level and tile
 * index under a folder built from the cache folder, the map provider and the layer type. The owner
 * supplies the layer, and the layer type is copied from it; tiles downloaded for another type are
 * neither read nor written, and nothing is done while the layer has image caching off. File
 * opening is retried up to 20 times, 50 ms apart. Each tile's bitmap lock is held while a write is
 * done and while the bitmap is reset before a read.
 */
using System;
using System.IO;

using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.TypeConverters;

namespace Arction.Wpf.ChartingMVVM.Maps
{
    class TileDiskCache : IDisposable
    {
        /// <summary>
        /// Folder that tile file names are appended to; set by UpdateFolder.
        /// </summary>
        [NonSerialized]
        string m_strTileFolder;
        [NonSerialized]
        TileLayerOwner m_owner;
        /// <summary>
        /// Layer type this cache serves, copied from the owner's layer.
        /// </summary>
        [NonSerialized]
        internal TileLayer.LayerType m_layerType;
        /// <summary>
        /// Set by UpdateLayer only once the owner's layer has a window with data, or taken directly
        /// by UpdateFolder.
        /// </summary>
        [NonSerialized]
        TileLayer m_layer;
        /// <summary>
        /// Holds the tile folder after a failed write; while the two are equal, WriteBitmap does
        /// nothing.
        /// </summary>
        string m_strLastSavedFolder;
        [NonSerialized]
        internal string m_cacheFolder = Path.GetTempPath();
        /// <summary>
        /// Creates the cache file for a tile.
        /// </summary>
        public void WriteBitmap(Tile tile)
        {
            // Acts only for a downloaded tile of this cache's layer type, and only while the layer
            // exists and caches images.
            if (tile != null && tile.m_bitmap != null && tile.m_downloadStatus == Tile.DownloadStatus.Downloaded
                && tile.m_downloadedLayer == m_layerType && m_layer != null && m_layer.m_bCacheImages)
            {
                string path = GetFilePath(tile);

                FileStream fs = null;
                try
                {
                    /// Maybe some other thread already saved it?
                    lock (tile.m_bitmap_lock)
                    {
                        if (tile.m_bitmap != null)
                        {
                            // Skipped after a failed write into the current tile folder.
                            if (m_strTileFolder != m_strLastSavedFolder)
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
                                        // FileMode.Create replaces any existing file at the path.
                                        fs = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None);
                                        break;
                                    }
                                    catch (Exception)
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
                                    throw new FileNotFoundException("Failed opening file for writing: ");
                                }

                                fs.Flush();
                                fs.Close();
                                fs = null;

                                m_strLastSavedFolder = null;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Later writes are skipped until m_strTileFolder changes, since the mark is
                    // cleared only after a successful write.
                    m_strLastSavedFolder = m_strTileFolder;

                    // The failure is reported only while the layer's chart is alive.
                    if (m_layer != null && m_layer.m_lcChart.IsAlive(false))
                    {
                        m_layer.m_lcChart.SendMessage(MessageSeverity.Information, MessageType.SaveToFileFailed, m_layer, "Failed to save a file to cache folder, ", ex.StackTrace, false, ex);
                    }
                }
                finally
                {
                    if (fs != null)
                        fs.Close();
                }
            }
        }
        /// <summary>
        /// Reads Bitmap from file.
        /// </summary>
        /// <returns>Whether file is successfully read.</returns>
        public bool ReadBitmap(Tile tile)
        {
            // Returns false when the layer type differs, there is no layer, caching is off, or the
            // file is missing.
            if (m_layerType == tile.m_downloadedLayer && m_layer != null)
            {
                if (m_layer.m_bCacheImages == false)
                {
                    return false;
                }
                string path = GetFilePath(tile);
                /// Exists on the disk?
                if (File.Exists(path))
                {
                    Exception e = null;
                    for (int rcnt = 0; rcnt < 20; rcnt++)
                    {
                        FileStream fs = null;
                        try
                        {
                            fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
                            if (fs != null)
                            {
                                lock (tile.m_bitmap_lock)
                                {
                                    // The old bitmap is reset under the lock before the file is
                                    // decoded into a new TileBitmap.
                                    tile.ReInitBitmap(false);
                                    tile.m_bBitmapValid = true;
                                }
                                tile.m_bitmap = new TileBitmap(fs);
                                fs.Close();
                                fs = null;

                                // A read that succeeded after retries logs the last error it met.
                                if (e != null)
                                {
                                    DebugLog.WriteLine("MAP CACHE: {0}: 2 EXCEPTION {1}", DateTime.Now.ToString(), rcnt.ToString(), e.ToString());
                                }

                                return true;
                            }
                        }
                        catch (Exception ex)
                        {
                            if (fs != null)
                            {
                                fs.Close();
                                fs = null;
                            }
                            // A missing file or folder ends the retries at once; any other error
                            // resets the bitmap and retries after 50 ms.
                            if (ex is FileNotFoundException ||
                                ex is DirectoryNotFoundException)
                                break;
                            tile.ReInitBitmap(true);
                            tile.m_bBitmapValid = true;
                            ChartTools.WaitMilliSecs(50);
                            e = ex;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Internal function, UTC time of file on storage device.
        /// </summary>
        internal DateTime GetFileTimeUtc(Tile tile)
        {
            // Holding the bitmap lock keeps this from overlapping a write of the same tile.
            lock (tile.m_bitmap_lock)
            {
                return File.GetLastWriteTimeUtc(GetFilePath(tile));
            }
        }
        /// <summary>
        /// Internal function to set the owner of the active tile layer.
        /// </summary>
        internal bool SetOwner(TileLayerOwner owner)
        {
            // Acts only on a new, non-null owner, and returns true then. The layer and its type
            // are replaced only if the owner's layer is ready; otherwise the previous ones remain.
            if (owner != null && m_owner != owner)
            {
                m_owner = owner;

                UpdateLayer();

                if (m_layer != null)
                {
                    m_layerType = m_layer.m_layerType;
                }

                return true;
            }
            return false;
        }

        internal string GetFilePath(Tile tile)
        {
            return m_strTileFolder + tile.m_zoomLevel.ToString() 
                    + @"_" + tile.m_idX.ToString() + @"_"
                    + tile.m_idY.ToString() + @".jpg";
        }

        /// <summary>
        /// Only drops the references to the layer and the owner.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            m_layer = null;
            m_owner = null;
        }

        public TileDiskCache()
        {
            Initialize();
        }

        public TileDiskCache(TileLayerOwner owner)
        {
            m_owner = owner;
            if (m_owner != null)
            {
                if (m_owner.Layer != null)
                {
                    m_layerType = m_owner.Layer.m_layerType;
                }
            }
            Initialize();
        }

        public TileDiskCache(TileLayerOwner owner, string cacheFolder)
        {
            m_owner = owner;
            m_cacheFolder = cacheFolder;
            if (m_owner != null)
            {
                if (m_owner.Layer != null)
                {
                    m_layerType = m_owner.Layer.m_layerType;
                }
            }
            Initialize();
        }

        /// <summary>
        /// The folder is built first; UpdateFolder can take the owner's layer even when UpdateLayer
        /// would not.
        /// </summary>
        private void Initialize()
        {
            UpdateFolder();
            UpdateLayer();
        }

        /// <summary>
        /// Takes the active tile layer from the owner.
        /// </summary>
        private void UpdateLayer()
        {
            // The layer is adopted only once it has a window whose data is set.
            if (m_owner != null && m_owner.Layer != null && m_owner.Layer.m_window != null && m_owner.Layer.m_window.m_data != null)
            {
                m_layer = m_owner.Layer;
            }
        }
        /// <summary>
        /// Updates the cache folder path from current active tile layer.
        /// </summary>
        internal void UpdateFolder()
        {
            // Unlike UpdateLayer, this takes the owner's layer without checking its window.
            if (m_layer == null && m_owner != null)
            {
                m_layer = m_owner.Layer;
            }
            if (m_layer != null)
            {
                string path = "";
                // Only these two types get a provider\type\ subfolder; any other type uses the
                // cache folder itself.
                if (m_layer.m_layerType == TileLayer.LayerType.Satellite ||
                    m_layer.m_layerType == TileLayer.LayerType.OSM)
                {
                    path = m_layer.m_mapProvider.ToString() + @"\" + m_layer.m_layerType.ToString() + @"\";
                }

                if (m_cacheFolder == null)
                    m_cacheFolder = Path.GetTempPath();

                // A separator is inserted when missing: the folder tiles, provider P and type OSM
                // give tiles\P\OSM\.
                if (m_cacheFolder.EndsWith(@"\") == false)
                    m_strTileFolder = m_cacheFolder + @"\" + path;
                else
                    m_strTileFolder = m_cacheFolder + path;
            }
        }
        private static object s_lock = new object();
    }
}

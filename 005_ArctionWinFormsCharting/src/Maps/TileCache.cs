using System;
using System.IO;
using System.Diagnostics;

using Arction.WinForms.Charting;
using Arction.RenderingEngine;
using Arction.RenderingDefinitions;

namespace Arction.WinForms.Charting.Maps
{
    /// <summary>
    /// Class for managing tile caching.
    /// </summary>
    class TileCache
        : IDisposable
    {
        [NonSerialized()]
        string _sCache_Folder_USED;

        [NonSerialized()]
        TileLayerRenderEngine owner;

        [NonSerialized()]
        internal TileLayer.LayerType _LayerType;

        [NonSerialized()]
        TileLayer _SrcTileLayer;

        /// <summary>
        /// Defaults to the user temp folder; Update_Cache_Folder falls back to it again if the
        /// folder is set to null.
        /// </summary>
        [NonSerialized()]
        internal string _Folder_Cache = Path.GetTempPath();

        /// <summary>
        /// Create an instance of TileCache class.
        /// Which uses the default temporary and unique map file system cache folder.
        /// </summary>
        public TileCache()
        {
            Init();
        }
        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }
        protected virtual void Dispose(bool disposing)
        {
            owner = null;
            _SrcTileLayer = null;
        }
        /// <summary>
        /// Create an instance of TileCache class.
        /// The default map file system cache folder is used, and the cached tiles are loaded for the tile layer of the given render engine.
        /// </summary>
        /// <param name="engine">the render engine</param>
        public TileCache(TileLayerRenderEngine engine)
        {
            owner = engine;
            if (owner != null && owner._TileLayer != null)
                _LayerType = owner._TileLayer.m_layerType;
            Init();
        }
        /// <summary>
        /// Create an instance of TileCache class.
        /// The user defined map file system cache folder is used, and the cached tiles are loaded for the tile layer of the given render engine.
        /// </summary>
        /// <param name="engine">the render engine</param>
        /// <param name="sCacheFolder">user defined file system cache folder</param>
        public TileCache(TileLayerRenderEngine engine, String sCacheFolder)
        {
            owner = engine;
            _Folder_Cache = sCacheFolder;
            if (owner != null && owner._TileLayer != null)
                _LayerType = owner._TileLayer.m_layerType;
            Init();
        }
        void Init()
        {
            Update_Cache_Folder();
            Update_Cache_OPTION();
        }
        internal void Update_Cache_Folder()
        {
            // The tile layer is taken from the render engine only while none is set, so later
            // engine changes do not replace it here.
            if (_SrcTileLayer == null && owner != null)
                _SrcTileLayer = owner._TileLayer;

            if (_SrcTileLayer != null)
            {
                string subFolder = "";
                if (_SrcTileLayer.m_layerType == TileLayer.LayerType.Satellite || _SrcTileLayer.m_layerType == TileLayer.LayerType.Terrain)
                {
                    // Only Satellite and Terrain get a provider\layer subfolder. Other layer types
                    // share the root cache folder.
                    subFolder = _SrcTileLayer.m_mapProvider.ToString() + @"\" + _SrcTileLayer.m_layerType.ToString() + @"\";
                    
                }

                if (_Folder_Cache == null)
                    _Folder_Cache = Path.GetTempPath();
                
                // The separator is added only when missing, so names such as "C:\cache" and
                // "C:\cache\" both give the same prefix.
                if(!_Folder_Cache.EndsWith(@"\"))
                    _sCache_Folder_USED = _Folder_Cache + @"\" + subFolder;
                else
                    _sCache_Folder_USED = _Folder_Cache + subFolder;
            }

        }

        /// <summary>
        /// Returns the cache file path of the tile.
        /// </summary>
        /// <param name="tile">the tile</param>
        /// <returns>the cache file path</returns>
        internal string GetFilePATH_Default(Tile tile)
        {
            return _sCache_Folder_USED + tile.ZoomLevel.ToString() + "_" + tile.Row.ToString() + "_" + tile.Col.ToString() + ".png";
        }
        
        /// <summary>
        /// Creates the cache file of the tile in file system.
        /// </summary>
        /// <param name="tile">the tile</param>
        public void Save_Tile_Image(Tile tile)
        {
            // The tile must be finished and must belong to this cache's layer type, so another
            // layer's image is never written under this folder.
            if (tile != null && tile.TileImage != null && tile.TileResult == Tile.TileResultKind.Finished && tile.TileResultLayer == _LayerType)
            {
                if (_SrcTileLayer == null || !_SrcTileLayer.m_bCacheImages)
                    return;

                string sFilePATH = GetFilePATH_Default(tile);

                FileStream fs = null;
                try
                {
                    
                    lock (tile.LockImage)
                    {
                        if (tile.TileImage != null)
                        { 
                            // After a failed save, this folder is skipped until
                            // _Last_Folder_SAVE_ERROR is cleared.
                            if (_Last_Folder_SAVE_ERROR != _sCache_Folder_USED)
                            {
                                

                                int attempt = 0;
                                bool bFolderCreated = false;
                                // Up to 20 attempts 50 ms apart ride out brief sharing conflicts
                                // with readers of the same file.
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
                                    throw new FileNotFoundException(Messages.SrcIDX_0010);


                                // The stream is only opened and closed, so the file is created or
                                // truncated with no image data written.
                                fs.Flush();
                                fs.Close();
                                fs = null;


                                _Last_Folder_SAVE_ERROR = null;
                            }
                        }
                    }



                }
                catch (Exception ex)
                {
                    _Last_Folder_SAVE_ERROR = _sCache_Folder_USED;

                    if(_SrcTileLayer != null && ExtensionsClass.IsAlive(_SrcTileLayer._ChartBase, false))
                        _SrcTileLayer._ChartBase.SendMessage(MessageSeverity.Information, MessageType.SaveToFileFailed, _SrcTileLayer, Messages.SrcIDX_0011, ex.StackTrace, false, ex);
                }
                finally
                {
                    if(fs != null)
                        fs.Close();
                }
            }
        }

        string _Last_Folder_SAVE_ERROR;

        /// <summary>
        /// Checks, if a tile is present in the cache folder.
        /// </summary>
        /// <param name="tile">the tile</param>
        /// <returns>true, if yes, false otherwise</returns>
        public bool IsTilePresent(Tile tile)
        {
            // A tile of another layer type, or a cache with no source layer, always reports the
            // tile as absent.
            if (_LayerType == tile.TileResultLayer && _SrcTileLayer != null)
            {
                if (!_SrcTileLayer.m_bCacheImages)
                    return false;

                string sFilePATH = GetFilePATH_Default(tile);
                // A missing file returns false at once, with no retries.
                if (!File.Exists(sFilePATH)) return false;

                int nAttemptsMAX = 20;
                int nAttempts = 0;
                Exception attemptsException = null;
                while (nAttempts < nAttemptsMAX){


                    FileStream fs = null;
                    try
                    {
                        // Opened with shared read so several readers of one tile can load it at
                        // the same time.
                        fs = new FileStream(sFilePATH, FileMode.Open, FileAccess.Read, FileShare.Read);
                        if (fs != null)
                        {
                            lock (tile.LockImage)
                            {
                                // The old image is released under the image lock before it is
                                // replaced.
                                tile.DisposeImage(false);
                                tile._bAssignedEmpty = true;
                            }


                            tile.TileImage = new BitmapDataWinForms(fs);
                            fs.Close();
                            fs = null;

                            if (attemptsException != null)
                                DebugTrace.WriteLine(Messages.SrcIDX_0012, System.DateTime.Now.ToString(), nAttempts.ToString(), attemptsException.ToString());

                            return true;
                        }
                    }
                    catch (Exception ex)
                    {
                        if(fs != null)
                        {
                            fs.Close();
                            fs = null;
                        }

                        // If the file has disappeared since the Exists check, retrying cannot
                        // help, so the loop stops and reports the tile absent.
                        if (ex is FileNotFoundException || ex is DirectoryNotFoundException)
                            break; 


                        // Other failures, such as a locked or partly written file, clear the image
                        // and retry up to 20 times at 50 ms.
                        tile.DisposeImage(true);
                        tile._bAssignedEmpty = true;
                        System.Threading.Thread.Sleep(50);
                        attemptsException = ex;
                        nAttempts++;
                    }


                }
            }
            return false;
        }



        /// <summary>
        /// Returns the last attempt time of writing tile to cache.
        /// </summary>
        /// <param name="tile">the tile</param>
        /// <returns>the last attempt time</returns>
        internal DateTime GetFileLastWriteTime(Tile tile)
        {
            lock (tile.LockImage)
            {
                // Read under the image lock so the time is not taken while this tile's file is
                // being written here. For a missing file the method returns the substitute date
                // rather than throwing.
                return File.GetLastWriteTimeUtc(GetFilePATH_Default(tile));
            }
        }
        /// <summary>
        /// Sets the render engine attached to tile cache object.
        /// </summary>
        /// <param name="engine">the render engine</param>
        /// <returns>true, if render engine is set, false if not</returns>
        internal bool SetRenderEngine(Arction.WinForms.Charting.Maps.TileLayerRenderEngine engine)
        {
            // Null or the same engine leaves the state unchanged and returns false.
            if (engine != null && owner != engine)
            {
                owner = engine;
                Update_Cache_OPTION();

                if (_SrcTileLayer != null)
                    _LayerType = _SrcTileLayer.m_layerType;

                return true;
            }
            return false;

        }

        void Update_Cache_OPTION()
        {
            // The layer is adopted only when it is fully attached to a chart, so error messages
            // can be sent through its _ChartBase.
            if (owner != null && owner._TileLayer != null && owner._TileLayer._Owner != null && owner._TileLayer._Owner._Chart != null)
                _SrcTileLayer = owner._TileLayer;
        }

        static object _LOCK = new object();

    }


}

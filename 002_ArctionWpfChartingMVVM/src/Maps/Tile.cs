/*
 * Represents one square map tile at tile indexes X and Y and a zoom level, and fetches its image
 * over HTTP with a thread-pool callback. Construction computes the tile's top-left longitude and
 * latitude and its size in degrees from the Web Mercator tile grid. DownloadTile or
 * DownloadPngTileUnblock build a URL, replace any running request under m_oWebRequest_lock and
 * start an asynchronous response. OnWebRequestProc then decodes the image or falls back to the
 * layer's shared bitmap, sets m_tileState and raises Ready. The abort and release methods cancel a
 * pending request and give back the GL texture through the owning TileLayer, whose chart, map lock
 * and blacklist the tile also uses.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Text;
using System.Windows;
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.TypeConverters;

namespace Arction.Wpf.ChartingMVVM.Maps
{
    #region TiledLayers.cs

    /// <summary>
    /// A map tile.
    /// </summary>
    [Serializable]
    [TypeConverter( typeof(GeneralTypeConverter) )]
    [Description( "Map tile." )]
    internal class Tile : IChartNode, IDisposable, IChartNodeInt, IDDContainer
    {
        /// <summary>
        /// Size of the tile in pixels.
        /// </summary>
        public static Int32 SizeWH = 512;

        #region enum TileState

        /// <summary>
        /// <ul>
        /// <li>Not loaded</li>
        /// <li>Loading started</li>
        /// <li>Loaded</li>
        /// <li>Aborted</li>
        /// <li>LoadError</li>
        /// <li>NotAvailable</li>
        /// </ul>
        /// </summary>
        internal enum TileState
        {
            /// <summary>
            /// Tile is not loaded yet.
            /// </summary>
            NotLoaded,

            /// <summary>
            /// Tile loading is started in http request.
            /// </summary>
            Loading,

            /// <summary>
            /// Tile available from disk cache.
            /// </summary>
            AvailableFromDiskCache,

            /// <summary>
            /// Tile is available.
            /// </summary>
            Available,

            /// <summary>
            /// Tile loading is being aborted.
            /// </summary>
            Aborting,

            /// <summary>
            /// Tile loading has been aborted.
            /// </summary>
            LoadingAborted,

            /// <summary>
            /// Tile is unavailable ( for example coordinates are wrong );
            /// </summary>
            Unvailable,

            /// <summary>
            /// Tile loading failed.
            /// </summary>
            LoadError,

            /// <summary>
            /// Tile is not available from the server.
            /// </summary>
            NotAvailable,
        }

        #endregion

        #region TileDataReadyEventHandler( object sender, TileDataReadyEventArgs args )

        /// <summary>
        /// The delegate to use for handlers that receive the TileDataReady event.
        /// </summary>
        [Description( "The delegate to use for handlers that receive the TileDataReady event." )]
        public delegate void TileDataReadyEventHandler( object sender, TileDataReadyEventArgs args );

        #endregion

        #region struct GetTileDataCompleteData

        /// <summary>
        /// State passed to the asynchronous web request.
        /// </summary>
        internal struct GetTileDataCompleteData
        {
            internal int m_zoom;
            /// <summary>
            /// Identifies which request this callback state belongs to; OnWebRequestProc treats the
            /// callback as stale when it no longer equals m_oWebRequest.
            /// </summary>
            internal HttpWebRequest m_request;
        }

        #endregion

        /// <summary>
        /// X index in tile layout.
        /// </summary>
        [NonSerialized]
        internal Int32       m_indexX               = 0;
        /// <summary>
        /// Y index in tile layout.
        /// </summary>
        [NonSerialized]
        internal Int32       m_indexY               = 0;

        /// <summary>
        /// Zoom level.
        /// </summary>
        [NonSerialized]
        internal Int32       m_zoom             = 0;

        /// <summary>
        /// Top-left corner of the tile in degrees, filled by UpdateCoordinates and set to
        /// Double.MaxValue when starting a download fails.
        /// </summary>
        internal Double m_lon = 0f;
        internal Double m_lat = 0f;
        internal SizeInt m_sizePixels = new SizeInt();
        /// <summary>
        /// Tile extent in degrees: horizontal is east minus west, vertical is north minus south.
        /// </summary>
        internal Double m_sizeDegreesHorizontal = 0;
        internal Double m_sizeDegreesVertical = 0;

        /// <summary>
        /// Parent node; when it is a TileLayer it is also cached in m_tileLayer, which supplies the
        /// chart, map lock, server rotation and texture deletion.
        /// </summary>
        private IChartNodeInt    m_tileOwner            = null;

        #region non-serialized

        /// <summary>
        /// Set to true by SetTextureUpdateNeeded and after a successful decode.
        /// </summary>
        [NonSerialized]
        internal Boolean     m_bTileIsRectangle     = true;
        /// <summary>
        /// Taken in OnWebRequestProc and UseFallbackBitmap while the tile's bitmap size and pixel
        /// size are updated.
        /// </summary>
        [NonSerialized]
        internal Object      m_tileBitmapLock       = new Object();

        /// <summary>
        /// Current texture id, -1 when no texture is allocated.
        /// </summary>
        [NonSerialized]
        internal int         m_textureGLName        = -1;

        /// <summary>
        /// Taken by ReleaseTextureGL(true) around the check and deletion of m_textureGLName.
        /// </summary>
        [NonSerialized]
        internal Object      m_textureGLNamelock    = new Object();

        [NonSerialized]
        private TileLayer    m_tileLayer            = null;
        [NonSerialized]
        internal IBitmapData m_tileBitmapData       = null;

        [NonSerialized]
        internal DateTime    m_dateTimeExpires      = DateTime.MinValue;

        /// <summary>
        /// Expiration age coming from the cached file
        /// </summary>
        [NonSerialized]
        internal Int32 m_expirationAge     = 0;

        /// <summary>
        /// Clients tile state.
        /// </summary>
        [NonSerialized]
        internal TileState m_tileState     = TileState.NotLoaded;

        [NonSerialized]
        internal TileLayer.LayerType m_tileLayerType;

        /// <summary>
        /// The request in flight, or null. DownloadTile, DownloadPngTileUnblock and AbortWebRequest
        /// change it and m_bWebRequestAborted under m_oWebRequest_lock.
        /// </summary>
        [NonSerialized]
        private HttpWebRequest m_oWebRequest;

        [NonSerialized]
        private Object m_oWebRequest_lock = new Object();

        /// <summary>
        /// Set by aborts and cleared when a new request starts; a callback that sees it set
        /// discards its response.
        /// </summary>
        [NonSerialized]
        private Boolean m_bWebRequestAborted;

        [NonSerialized]
        private Int32 m_requestCount;

        /// <summary>
        /// Backing field for Ready, updated with compare-exchange so that adding and removing
        /// handlers needs no lock.
        /// </summary>
        [NonSerialized]
        private TileDataReadyEventHandler m_eventReady;
        #endregion

        /// <summary>
        /// Longitude.
        /// </summary>
        public double Longitude
        {
            get
            {
                return m_lon;
            }
        }

        /// <summary>
        /// Latitude.
        /// </summary>
        public double Latitude
        {
            get
            {
                return m_lat;
            }
        }

        /// <summary>
        /// Size in pixels.
        /// </summary>
        public SizeInt SizePixels
        {
            get
            {
                return m_sizePixels;
            }
        }


        #region event TileDataReadyEventHandler Ready

        /// <summary>
        /// Ready event which is fired when the tile image is available.
        /// </summary>
        [Description( "Occurs when the tile image is ready to be shown." )]
        public virtual event TileDataReadyEventHandler             Ready
        {
            // Retries until no other thread has changed m_eventReady between the read and the
            // swap, so concurrent subscriptions are not lost; remove works the same way.
            add
            {
                TileDataReadyEventHandler     comparand;
                TileDataReadyEventHandler     original;

                original      = m_eventReady;
                do
                {
                    comparand     = original;
                    TileDataReadyEventHandler     value2      = (TileDataReadyEventHandler)Delegate.Combine(comparand, value);
                    original      = System.Threading.Interlocked.CompareExchange<TileDataReadyEventHandler>(ref m_eventReady, value2, comparand);

                } while(original != comparand);
            }
            remove
            {
                TileDataReadyEventHandler     comparand;
                TileDataReadyEventHandler     original;

                original      = m_eventReady;
                do
                {
                    comparand     = original;
                    TileDataReadyEventHandler     value2      = (TileDataReadyEventHandler)Delegate.Remove(comparand, value);
                    original      = System.Threading.Interlocked.CompareExchange<TileDataReadyEventHandler>(ref m_eventReady, value2, comparand);
                }
                while(original != comparand);
            }
        }

        #endregion

        #region Tile construction

        /// <summary>
        /// Constructor.
        /// </summary>
        public Tile()
        {
            // With all indexes zero this is the single zoom-0 tile: top-left at (-180, about
            // 85.05), 360 degrees wide and about 170.1 degrees tall.
            UpdateCoordinates();
        }

        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized( System.Runtime.Serialization.StreamingContext context )
        {
            // Binary deserialization skips field initializers, so these two lock objects are
            // recreated here rather than left null.
            m_textureGLNamelock = new Object();
            m_tileBitmapLock = new Object();
        }

        /// <summary>
        /// m_tileLayer is set only when parent is a TileLayer; without it, DownloadTile returns at
        /// once and textures are not released through the layer.
        /// </summary>
        public Tile( IChartNode parent, int expirationAge, DateTime expires, int indexX, int indexY, int indexZoom, TileLayer.LayerType tileLayerType)
        {
            m_tileOwner = parent as IChartNodeInt;
            m_expirationAge = expirationAge;
            m_dateTimeExpires = expires;
            m_tileLayer = m_tileOwner as TileLayer;
            m_indexX = indexX;
            m_indexY = indexY;
            m_zoom = indexZoom;
            m_tileLayerType = tileLayerType;

            //Use TLS 1.2 for HTTPS requests
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            UpdateCoordinates();
        }

        #endregion

        #region IDispose

        /// <summary>
        /// Releases resources.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize( this );

            Dispose( true );
        }

        /// <summary>
        /// Releases resources.
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose( bool disposing )
        {
            // ReleaseTexture must run before m_tileLayer is cleared below, because it reaches the
            // chart through the layer.
            if( disposing )
            {
                //Dispose of graphics resources
                ReleaseTexture();
            }

            m_tileOwner = null;
            m_textureGLName = -1;

            m_tileLayer = null;
            // An unlocked null test comes first and is repeated under the lock, so the common
            // no-request case skips locking and a request cleared in between is not aborted.
            if( m_oWebRequest != null )
            {
                lock( m_oWebRequest_lock )
                {
                    if( m_oWebRequest != null )
                    {
                        AbortWebRequestCore();
                    }
                }
            }
            m_oWebRequest = null;
        }

        /// <summary>
        /// Frees only the GL texture; the request and the bitmap data are left alone.
        /// </summary>
        void IDDContainer.FreeDrawData()
        {
            //Dispose resources
            ReleaseTexture();
        }

        internal void ReleaseTexture()
        {
            // A negative id means no texture. With no layer or chart, nothing is deleted here.
            if( m_textureGLName >= 0 )
            {
                LightningChart chart = m_tileLayer != null ? m_tileLayer.m_chart : null;
                if( chart != null )
                {
                    chart.DeleteTexture( ref m_textureGLName );
                }
            }
        }

        #endregion

        #region GetHashByte

        /// <summary>
        /// Gets unique key of the tile.
        /// </summary>
        /// <param name="tileX"></param>
        /// <param name="tileY"></param>
        /// <param name="tileZoom"></param>
        /// <returns></returns>
        internal static Int64 GetHashByte( Int32 tileX, Int32 tileY, Int32 tileZoom )
        {
            // Multiplies X by 10^10 and adds Y*100+zoom below it, so zoom fills the last two
            // digits: x=3, y=5, zoom=4 gives 30000000504.
            return (Int64)(tileX) * (long)10000000000 + (tileY*100 + tileZoom);

        }

        internal Int64 GetHashByte()
        {
            return GetHashByte( m_indexX, m_indexY, m_zoom );
        }

        #endregion

        #region GetHashCode

        /// <summary>
        /// Gets hash code.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Uses the same X, Y and zoom that Equals compares, so equal tiles hash alike; tiles
            // differing only in layer type share a hash but are not equal. Example: 30000000504 %
            // 12345 = 8619.
            return (int)(GetHashByte( m_indexX, m_indexY, m_zoom ) % 12345);
        }

        /// <summary>
        /// Compares tiles.
        /// </summary>
        /// <param name="arctionObj"></param>
        /// <returns></returns>
        public override bool Equals( object arctionObj )
        {
            // Requires an exact type match, so a subclass instance never equals a plain Tile.
            if( arctionObj == null || GetType() != arctionObj.GetType())
            {
                return false;
            }

            Tile t = arctionObj as Tile;

            if( t != null && 
                t.m_indexX == m_indexX && 
                t.m_indexY == m_indexY && 
                t.m_zoom == m_zoom &&
                t.m_tileLayerType == m_tileLayerType )
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion

        #region UpdateCoordinates()

        private void UpdateCoordinates()
        {
            // Pixel size is reset to a SizeWH square; a decoded or fallback image later replaces
            // it with that image's size.
            m_sizePixels = new SizeInt(SizeWH, SizeWH);

            //Calculate lon/lat degrees
            PointDouble2D topLeft = TileXYZToLongitudeLatitude(m_indexX, m_indexY, m_zoom);
            // The next tile's top-left corner is this tile's bottom-right. At zoom 1, x=0, y=0
            // gives (-180, 85.05) and (0, 0), so the tile is 180 by about 85.05 degrees.
            PointDouble2D bottomRight = TileXYZToLongitudeLatitude(m_indexX + 1, m_indexY + 1, m_zoom);

            m_lon = topLeft.X;
            m_lat = topLeft.Y;

            m_sizeDegreesHorizontal = (bottomRight.X - m_lon);
            m_sizeDegreesVertical = (m_lat) - (bottomRight.Y);
        }


        #endregion

        #region IChartNodeInt Chart, Parent

        /// <summary>
        /// Always null; the chart is reached through m_tileLayer instead.
        /// </summary>
        LightningChart IChartNodeInt.Chart
        {
            get
            {
                return null;
            }
        }

        IChartNodeInt IChartNodeInt.Parent
        {
            get
            {
                return m_tileOwner;
            }
        }

        #endregion

        #region ReleaseResources( bool useLock )

        /// <summary>
        /// Passes false, so neither m_oWebRequest_lock nor m_textureGLNamelock is taken during the
        /// abort or the texture release.
        /// </summary>
        internal void ReleaseResources( Boolean useLock )
        {
            AbortLoading( useLock );
            SetTextureUpdateNeeded( false );
            ReleaseTextureGL( false );
        }

        /// <summary>
        /// Aborts only a request whose tile is still in state Loading; completed or already aborted
        /// tiles are left as they are.
        /// </summary>
        internal void AbortLoading( Boolean useLock )
        {
            if( useLock )
            {
                lock( m_oWebRequest_lock )
                {
                    if( m_oWebRequest != null && m_tileState == TileState.Loading )
                    {
                        AbortWebRequestCore();
                    }
                }
            }
            else if( m_oWebRequest != null && m_tileState == TileState.Loading )
            {
                AbortWebRequestCore();
            }
        }

        /// <summary>
        /// Only sets m_bTileIsRectangle to true; the argument is not read.
        /// </summary>
        internal void SetTextureUpdateNeeded( Boolean useLock )
        {
            m_bTileIsRectangle = true;
        }

        /// <summary>
        /// Deletes through the owning layer and resets the id to -1, so a second call does nothing;
        /// with no layer the id is kept.
        /// </summary>
        internal void ReleaseTextureGL( Boolean useLock )
        {
            if( useLock )
            {
                lock( m_textureGLNamelock )
                {
                    if( 0 <= m_textureGLName && m_tileLayer != null )
                    {
                        m_tileLayer.DeleteTexture( m_textureGLName );
                        m_textureGLName = -1;
                    }
                }
            }
            else if( 0 <= m_textureGLName && m_tileLayer != null )
            {
                m_tileLayer.DeleteTexture( m_textureGLName );
                m_textureGLName = -1;
            }
        }

        #endregion

        #region DownloadTile( int index )

        /// <summary>
        /// Returns without a request when the tile has no layer or map, or when the layer disallows
        /// downloads. The map lock serializes URL building and server rotation across tiles, and
        /// the request swap happens under this tile's own lock. Any exception marks the tile
        /// Unvailable with zero size and Double.MaxValue coordinates.
        /// </summary>
        internal void DownloadTile( Int32 index )
        {
            if( m_tileLayer == null || m_tileLayer.m_map == null )
            {
                return;
            }

            try
            {
                string imageUrl = "";
                TileLayer.LayerType layerType = m_tileLayer.m_layerType;
                string relativeServerPath = string.Empty;
                string tileUrl = string.Empty;
                string tileServer = string.Empty;
                GetTileDataCompleteData data;

                lock( m_tileLayer.m_map )
                {
                    if( !m_tileLayer.IsDownloadEnabled() )
                    {
                        return;
                    }

                    // A URL is built only for the provider tested here.
                    if( m_tileLayer.m_mapProvider == TileLayer.MapProvider.HERE )
                    {
                        imageUrl = GetTileImageUrl( layerType, relativeServerPath, tileUrl, tileServer );
                    }

                    // Advances the layer's server rotation once per download, whichever provider
                    // is set.
                    m_tileLayer.NextServer();
                }

                data = new GetTileDataCompleteData();
                data.m_zoom = m_zoom;
                m_requestCount++;

                lock( m_oWebRequest_lock )
                {
                    //Signal a currently running request to abort
                    if( m_oWebRequest != null )
                    {
                        // Aborting first clears the old request, so its callback finds itself no
                        // longer current and discards its response instead of overwriting this
                        // tile.
                        AbortWebRequestCore();
                    }

                    m_oWebRequest            = WebRequest.Create( new Uri( imageUrl ) ) as HttpWebRequest;
                    m_bWebRequestAborted     = false;

                    data.m_request           = m_oWebRequest;

                    // State and request are both set before BeginGetResponse and inside the lock,
                    // so the callback, which takes the same lock, sees its request as current and
                    // the state as Loading.
                    m_tileState              = TileState.Loading;

                    m_oWebRequest.BeginGetResponse( new AsyncCallback( OnWebRequestProc ), data );
                }
            }
            catch (System.Exception)
            {
                m_sizePixels.Width      = 0;
                m_sizePixels.Height     = 0;

                m_lon   = Double.MaxValue;
                m_lat   = Double.MaxValue;

                m_tileState             = TileState.Unvailable;        
            }
        }

        #endregion

        #region GetTileImageUrl

        /// <summary>
        /// Builds the tile URL from zoom, X, Y, the layer's key and a server number taken from
        /// m_iMapLayerIndex; the Satellite type selects the aerial hybrid host and every other type
        /// the base map host.
        /// </summary>
        private string GetTileImageUrl( TileLayer.LayerType layerType, string relativeServerPath, string tileUrl, string tileServer )
        {
            int curServer = (Int32)(m_tileLayer.m_iMapLayerIndex);

            if( layerType == TileLayer.LayerType.Satellite )
            {
                return string.Format( "https://{0}.aerial.maps.ls.hereapi.com/maptile/2.1/maptile/newest/hybrid.day/{1}/{2}/{3}/256/png8?lg=eng&apiKey={4}&ppi=320&requestid=arction",
                    curServer, m_zoom, m_indexX, m_indexY, m_tileLayer.m_strHEREApiKey );
            }

            return string.Format( "https://{0}.base.maps.ls.hereapi.com/maptile/2.1/maptile/newest/normal.day/{1}/{2}/{3}/256/png8?lg=eng&apiKey={4}&ppi=320&requestid=arction",
                curServer, m_zoom, m_indexX, m_indexY, m_tileLayer.m_strHEREApiKey );
        }

        #endregion

        #region DownloadPngTileUnblock( TileCacheWriter fileCache, Int32 indexZoom, TileLayer.LayerType tileLayerType )

        /// <summary>
        /// Follows the same request flow as DownloadTile, but the URL comes from the cache writer's
        /// server counter and the given layer type; locking fileCache makes the counter advance
        /// exactly once per call.
        /// </summary>
        internal void DownloadPngTileUnblock( TileCacheWriter fileCache, Int32 indexZoom, TileLayer.LayerType tileLayerType )
        {
            try
            {
                string imageUrl = "";
                GetTileDataCompleteData data;

                lock( fileCache )
                {
                    imageUrl = GetTileImageUrl_HERETiled(fileCache, tileLayerType, imageUrl);
                    // CurrentServer cycles through 1, 2, 3 and 4, returning to 1 once it exceeds
                    // 4.
                    fileCache.CurrentServer++;
                    if( 4 < fileCache.CurrentServer )
                    {
                        fileCache.CurrentServer = 1;
                    }
                }

                data = new GetTileDataCompleteData();
                data.m_zoom = m_zoom;

                lock( m_oWebRequest_lock )
                {
                    //Signal a currently running request to abort
                    if( m_oWebRequest != null )
                    {
                        AbortWebRequestCore();
                    }

                    m_oWebRequest            = WebRequest.Create( new Uri( imageUrl ) ) as HttpWebRequest;
                    m_bWebRequestAborted     = false;

                    data.m_request           = m_oWebRequest;

                    m_tileState              = TileState.Loading;

                    m_oWebRequest.BeginGetResponse( new AsyncCallback( OnWebRequestProc ), data );
                }
            }
            catch (System.Exception)
            {
                m_sizePixels.Width      = 0;
                m_sizePixels.Height     = 0;

                m_lon   = Double.MaxValue;
                m_lat   = Double.MaxValue;

                m_tileState             = TileState.Unvailable;        
            }
        }

        private string GetTileImageUrl_HERETiled(TileCacheWriter fileCache, TileLayer.LayerType layerType, string imageUrl)
        {
            // Maps the counter to server numbers 1 to 4: CurrentServer 1 gives 2, 3 gives 4 and 4
            // gives 1. A type other than Map or Satellite returns imageUrl unchanged.
            int server = fileCache.CurrentServer % 4 + 1;

            if( layerType == TileLayer.LayerType.Map )
            {
                imageUrl = String.Format("https://{0}.base.maps.ls.hereapi.com/maptile/2.1/maptile/newest/normal.day/{1}/{2}/{3}/256/png8?lg=eng&apiKey={4}&ppi=320&requestid=arction",
                                         server, m_zoom, m_indexX, m_indexY, m_tileLayer.m_strHEREApiKey);
            }
            else if( layerType == TileLayer.LayerType.Satellite )
            {
                imageUrl = String.Format("https://{0}.aerial.maps.ls.hereapi.com/maptile/2.1/maptile/newest/hybrid.day/{1}/{2}/{3}/256/png8?lg=eng&apiKey={4}&ppi=320&requestid=arction",
                                         server, m_zoom, m_indexX, m_indexY, m_tileLayer.m_strHEREApiKey);
            }

            return imageUrl;
        }

        #endregion

        #region ConvertToQuadKey( int x, int y, int zoomLevel )

        /// <summary>
        /// Interleaves the bits of X and Y from the highest level down, one base-4 digit per level,
        /// where an X bit adds 1 and a Y bit adds 2. For x=3, y=5, zoom 3: mask 4 gives 2, mask 2
        /// gives 1, mask 1 gives 3, so "213". Zoom 0 gives an empty string.
        /// </summary>
        internal static string ConvertToQuadKey( int x, int y, int zoomLevel )
        {
            StringBuilder digitBuilder = new StringBuilder(zoomLevel);
            for( int level = zoomLevel; level > 0; level-- )
            {
                char digit = '0';

                // binary mask is for example units value for zoom level 1 = binary 1, 
                // units value for zoom level 2 = binary 10, units value for zoom level 3 = binary 100

                //Use bitwise operators to get unique hash value for tile index square
                int mask = 1 << (level - 1);
                if( (x & mask) != 0 )
                {
                    digit++;
                }
                if( (y & mask) != 0 )
                {
                    digit++;
                    digit++;
                }
                digitBuilder.Append( digit );
            }
            return digitBuilder.ToString();
        }

        #endregion

        #region OnWebRequestProc( IAsyncResult result ), UseFallbackBitmap()

        /// <summary>
        /// Runs on a thread-pool thread. Every path ends in state Available with m_eventReady
        /// raised, in LoadError or NotAvailable via UseFallbackBitmap, or in LoadingAborted for an
        /// aborted current request. A replaced request's callback leaves the state alone.
        /// </summary>
        private void OnWebRequestProc( IAsyncResult result )
        { 
            HttpWebResponse httpResponse = null;

            try
            {
                WebResponse response = null;

                // The staleness check and EndGetResponse both happen under the request lock, so an
                // abort or a new download cannot swap m_oWebRequest in between.
                lock( m_oWebRequest_lock )
                {
                    GetTileDataCompleteData data = (GetTileDataCompleteData)(result.AsyncState);

                    // Stale callback check: the request was replaced, aborted, or the tile is
                    // aborting. Its response is closed and its result discarded.
                    if( m_oWebRequest == null ||
                        m_bWebRequestAborted ||
                        ( data.m_request != m_oWebRequest ) ||
                        ( m_tileState == TileState.LoadingAborted ) ||
                        ( m_tileState == TileState.Aborting ) )
                    {
                        // End this request so its response and connection are closed
                        if( data.m_request != null )
                        {
                            try
                            {
                                // Ending the stale request still closes its response; exceptions
                                // from it, such as those of a cancelled request, are ignored.
                                data.m_request.EndGetResponse( result ).Close();
                            }
                            catch (System.Exception)
                            {
                            }
                        }

                        // Shared state is only changed when this callback belongs to the current request
                        if( data.m_request == m_oWebRequest )
                        {
                            m_tileState              = TileState.LoadingAborted;

                            SetTextureUpdateNeeded( true );
                            ReleaseTextureGL( true );
                        }

                        return;
                    }

                    //Try to end request
                    response              = m_oWebRequest.EndGetResponse( result );
                    // Clearing the current request marks it finished, so later abort calls find no
                    // request to cancel.
                    m_oWebRequest           = null;
                }

                httpResponse              = response as HttpWebResponse;
                // Captures httpResponse so that each branch can close the response with one call.
                Action     closeResponse      = new Action( () => httpResponse.Close() );

                Stream     dataStream    = null;
                if( httpResponse != null )
                {
                    //Continue if response is ok ( 200 )
                    HttpStatusCode statusCode = httpResponse.StatusCode;
                    // Only 200 continues to decoding. 404 ends as NotAvailable and the other codes
                    // as LoadError, each of them using the fallback bitmap.
                    if( statusCode == HttpStatusCode.OK )
                    {
                        //Get stream
                        dataStream = httpResponse.GetResponseStream();
                    }
                    //If not found, then normal way not to find tiles
                    else if( statusCode == HttpStatusCode.NotFound )
                    {
                        m_tileState              = TileState.NotAvailable;

                        //Close response
                        closeResponse();

                        UseFallbackBitmap();

                        return;
                    }
                    else if( statusCode == HttpStatusCode.RequestTimeout )
                    {
                        m_tileState              = TileState.LoadError;

                        //Close response
                        closeResponse();

                        UseFallbackBitmap();

                        return;
                    }
                    else if( statusCode == HttpStatusCode.Accepted )
                    {
                        // For 202 the request has already been cleared, so AbortWebRequest only
                        // marks the tile LoadingAborted and sets the aborted flag; the state is
                        // then overwritten with LoadError.
                        AbortWebRequest();

                        m_tileState              = TileState.LoadError;

                        //Close response
                        closeResponse();

                        UseFallbackBitmap();

                        return;
                    }
                    else
                    {
                        //Abort due to invalid data
                        m_tileState              = TileState.LoadError;

                        //Close response
                        closeResponse();

                        UseFallbackBitmap();

                        return;
                    }
                }
                else
                {
                    // A non-HTTP response uses the fallback bitmap without setting a state, so
                    // m_tileState keeps its earlier value.
                    UseFallbackBitmap();

                    return;
                }

                m_tileBitmapData = null;

                if( dataStream != null )
                {
                    //Create image
                    m_tileBitmapData = new BitmapDataRD( dataStream );

                    // The pixel size becomes the decoded image's size under the bitmap lock, and
                    // the response and stream are closed there too.
                    lock( m_tileBitmapLock )
                    {
                        SetTextureUpdateNeeded( false );

                        SizeFloat imageSize = m_tileBitmapData.GetSize();
                        m_sizePixels = new SizeInt((int)imageSize.Width, (int)imageSize.Height);

                        //Close response
                        closeResponse();

                        httpResponse = null;

                        dataStream.Close();
                        dataStream = null;

                        m_bTileIsRectangle = true;
                    }

                    // Reached only after a decode; the Ready event below then reports the tile
                    // with m_bFromCache set to true.
                    m_tileState                  = TileState.Available;
                }
                else
                {
                    m_tileState                  = TileState.LoadError;

                    SetTextureUpdateNeeded( true );
                }

                //Check if image data invalid, then use fallback
                if( m_tileBitmapData == null )
                {
                    m_tileState              = TileState.LoadError;
                    UseFallbackBitmap();
                }
                else
                {
                    if( m_eventReady != null )
                    {
                        TileDataReadyEventArgs args = new TileDataReadyEventArgs();
                        args.m_bFromCache = true;
                        args.m_tile = this;
                        m_eventReady( this, args );
                    }
                }
            }
            //Handle web request error
            catch (System.Net.WebException e)
            {
                // HTTP error statuses and cancelled requests arrive here as WebException, and all
                // of them end in LoadError with the fallback bitmap.
                m_tileState = TileState.LoadError;

                if( e.Response is HttpWebResponse )
                {
                    httpResponse = e.Response as HttpWebResponse;

                    bool bBlackListTile = false;

                    if( m_tileLayer != null )
                    {
                        lock( m_tileLayer.m_blacklist )
                        {
                            // The tile's GetHashByte key is looked up under the blacklist lock;
                            // the status is passed to the layer only when the key is listed and
                            // the tile's type matches the layer's current type.
                            bBlackListTile = m_tileLayer.m_blacklist.Contains( GetHashByte( m_indexX, m_indexY, m_zoom ) );
                        }

                        if( bBlackListTile && m_tileLayerType == m_tileLayer.m_layerType )
                        {
                            HttpStatusCode statusCode = httpResponse.StatusCode;
                            m_tileLayer.TileDownloadError_AddToBlacklist( statusCode );
                        }
                    }
                }

                if( httpResponse != null )
                {
                    httpResponse.Close();
                    httpResponse = null;
                }

                // The request reference is dropped so that later aborts have nothing to cancel.
                m_oWebRequest = null;

                UseFallbackBitmap();
            }
            catch (System.Exception)
            {
                if( httpResponse != null )
                {
                    httpResponse.Close();
                    httpResponse = null;
                }

                m_tileState = TileState.LoadError;
                m_oWebRequest = null;

                UseFallbackBitmap();
            }
        }

        /// <summary>
        /// Any exception, including one thrown by a Ready handler, is caught and discarded here.
        /// </summary>
        private void UseFallbackBitmap()
        {
            try
            {
                SetTextureUpdateNeeded( true );
                TileDataReadyEventHandler TileReadyCallbackListener;

                if( m_tileLayer != null )
                {
                    lock( m_tileBitmapLock )
                    {
                        //Check if should use alternative tile option
                        if( m_tileLayer.m_unscaledTileBitmapData != null )
                        {
                            // With a layer-provided substitute image, the tile shares that bitmap
                            // object, takes its size and deletes its current texture so a new one
                            // can be made. Without one, the tile keeps whatever bitmap it had.
                            SetTextureUpdateNeeded( false );

                            m_tileBitmapData = m_tileLayer.m_unscaledTileBitmapData;

                            //Update user tile image size
                            SizeFloat imageSize = m_tileBitmapData.GetSize();
                            m_sizePixels.Width = (int)(imageSize.Width);
                            m_sizePixels.Height = (int)(imageSize.Height);

                            ReleaseTextureGL( true );
                        }
                    }
                }

                // trigger event
                TileReadyCallbackListener       = m_eventReady;

                // The handler is copied to a local first, so a concurrent unsubscribe cannot null
                // it between the test and the call; this event reports m_bFromCache as false.
                if( TileReadyCallbackListener != null )
                {
                    TileDataReadyEventArgs args = new TileDataReadyEventArgs();
                    args.m_bFromCache = false;
                    args.m_tile = this;
                    TileReadyCallbackListener( this, args );
                }
            }
            catch (System.Net.WebException)
            {
            }
            catch (System.Exception)
            {
            }
        }

        #endregion

        #region Tile coordinate conversions

        /// <summary>
        /// Equal-angle width of one tile: zoom 2 gives 360 / 4 = 90 degrees.
        /// </summary>
        internal static double TileWidthDegrees( int zoom )
        {
            return 360.0 / (1 << zoom);
        }

        /// <summary>
        /// A plain linear split of 180 degrees, not the Mercator latitude used by
        /// UpdateCoordinates: zoom 2 gives 45 degrees.
        /// </summary>
        internal static double TileHeightDegrees( int zoom )
        {
            return 180.0 / (1 << zoom);
        }

        /// <summary>
        /// Gets tile indices for the given longitude and latitude.
        /// </summary>
        /// <param name="lon">Longitude</param>
        /// <param name="lat">Latitude</param>
        /// <param name="zoom">Zoom level</param>
        /// <returns>A PointInt.</returns>
        internal static PointInt TileXYZFromLongitudeLatitude( double lon, double lat, int zoom )
        {
            // Web Mercator tile indexes: X scales longitude linearly, and Y uses the Mercator
            // projection of latitude. At lon 0, lat 0, zoom 1, zoomLevel is 2, so X = 0.5*2 = 1
            // and Y = (1 - ln(1)/pi)*2/2 = 1.
            PointInt ret = new PointInt();

            int zoomLevel = (Int32)(1 << zoom); 
            double rad = (lat * Math.PI) / 180;
            
            ret.X = (int)(((lon + 180) / 360) * zoomLevel);
            ret.Y = (int)((1 - Math.Log( Math.Tan( rad ) + 1 / Math.Cos( rad ) ) / Math.PI) * zoomLevel / 2);

            // Both indexes are clamped to the range 0 to zoomLevel inclusive, so points off the
            // grid are pulled to its edge indexes.
            if (ret.X < 0)
            {
                ret.X = 0;
            }

            if (ret.Y < 0)
            {
                ret.Y = 0;
            }

            if( zoomLevel < ret.X)
            {
                ret.X = zoomLevel;
            }

            if (zoomLevel < ret.Y || double.IsNaN( ret.Y ))
            {
                ret.Y = zoomLevel;
            }

            return ret;
        }

        /// <summary>
        /// Inverse for a tile corner: x=1, y=1, zoom 1 gives (0, 0), and x=0, y=0, zoom 0 gives
        /// (-180, about 85.05), the northern edge of the grid.
        /// </summary>
        internal static PointDouble2D TileXYZToLongitudeLatitude( int x, int y, int zoom )
        {
            double zoomLevel = (int)(1 << zoom);

            PointDouble2D topLeft = new PointDouble2D();
            double inner = Math.PI - ((2 * Math.PI * y) / zoomLevel);
            topLeft.X = ((double)(x) / zoomLevel * 360.0) - 180.0;
            topLeft.Y = ((double)(180 / Math.PI) * Math.Atan( Math.Sinh( inner ) ));

            return topLeft;
        }


        /// <summary>
        /// Tiles per axis at zoom z; z=3 gives 8.
        /// </summary>
        internal static Int32 GetTilesCountForZoomLevel( int z )
        {
            return (Int32)(1 << z);
        }

        #endregion

        #region AbortWebRequest()

        /// <summary>
        /// Aborts the running web request.
        /// </summary>
        internal Boolean AbortWebRequest()
        {
            // With an active request whose tile is not Available or already aborting or aborted,
            // the request is cancelled and true is returned.
            lock (m_oWebRequest_lock)
            {
                if((m_oWebRequest != null) && (m_tileState != TileState.Available) && (m_tileState != TileState.LoadingAborted) && (m_tileState != TileState.Aborting))
                {
                    AbortWebRequestCore();
                    return true;
                }
            }

            // Without a request to cancel, the tile is still marked aborted. The return is true
            // unless the tile was Available or LoadError, and every path leaves the state
            // LoadingAborted.
            if( m_tileState != TileState.Available && m_tileState != TileState.LoadError )
            {
                m_tileState = TileState.LoadingAborted;
                m_bWebRequestAborted = true;
                return true;
            }

            m_tileState = TileState.LoadingAborted;
            m_bWebRequestAborted = true;
            return false;
        }

        /// <summary>
        /// m_oWebRequest must be non-null, and every caller here checks this first. The state
        /// passes through Aborting to LoadingAborted, and clearing the reference makes the
        /// request's own callback treat itself as stale.
        /// </summary>
        internal void AbortWebRequestCore()
        {
            m_tileState = TileState.Aborting;
            m_oWebRequest.Abort();
            m_bWebRequestAborted = true;
            m_tileState = TileState.LoadingAborted;
            m_oWebRequest = null;
        }

        #endregion

        /// <summary>
        /// Forwards change notifications to the owner; a tile without an owner drops them.
        /// </summary>
        void IChartNodeInt.InvokePropertyChanged( object sender, object e, uint valueHashCode, string name )
        {
            if( m_tileOwner != null )
            {
                m_tileOwner.InvokePropertyChanged( sender, e, valueHashCode, name );
            }
        }

        /// <summary>
        /// Sets the parent node.
        /// </summary>
        /// <param name="parent"></param>
        /// <returns></returns>
        bool IChartNodeInt.SetChartNodeParent( IChartNodeInt parent )
        {
            // Accepts only a TileLayer parent that differs from the current one.
            // ChartNode.ChangeParent runs before the fields switch, and then m_tileLayer follows
            // the new parent.
            if( ( parent as TileLayer != null ) && ( m_tileOwner != parent ) )
            {
                ChartNode.ChangeParent( this, parent );

                m_tileOwner     = parent;
                m_tileLayer     = m_tileOwner as TileLayer;

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns an empty string.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "";
        }
    }

    #endregion
}

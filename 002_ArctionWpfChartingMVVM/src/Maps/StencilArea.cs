/*
 * Builds and holds stencil geometry for an intensity series: polygon areas that the renderer uses
 * to mask drawing in or out. The geometry comes from two sources. One is the regions of the map
 * layers whose indexes are listed in MapLayers. The other is free polygons passed to AddPolygon,
 * which are triangulated at once and kept across rebuilds. UpdateDrawData turns both into renderer
 * DrawData, appending one DrawData array per map region and one array for all added polygons, with
 * a parallel list of inside flags at the same index. It needs the owning IntensitySeriesStencil,
 * its series, a usable chart, the map view and the renderer; without any of them it leaves the
 * draw-data lists empty. Changes to IgnoreHoles or MapLayers are reported to the parent as a
 * stencil-source change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.Views;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.Wpf.ChartingMVVM.SeriesXY;

namespace Arction.Wpf.ChartingMVVM.Maps
{
    /// <summary>
    /// Fields not marked NonSerialized, such as m_bIgnoreHoles and m_listMapLayers, are written by
    /// runtime serialization; the NonSerialized lists are recreated empty in OnDeserialized.
    /// </summary>
    [Serializable]
    [TypeConverter( typeof(GeneralTypeConverter) )]
    [Description( "Stencil area used to mask in/out areas when drawing data." )]
    public class StencilArea : ChartNode
    {
        #region Fields

        /// <summary>
        /// Cached copy of IgnoreHoles, written only by OnIgnoreHolesChanged and compared there so
        /// that an unchanged value raises no notification.
        /// </summary>
        internal bool m_bIgnoreHoles;

        /// <summary>
        /// One DrawData array per contributing map region, plus one final array holding every added
        /// polygon; rebuilt by UpdateDrawData and released by DisposeDrawData.
        /// </summary>
        [NonSerialized]
        internal List<DrawData[]> m_listDrawDataAreaStencil;

        /// <summary>
        /// Parallel to m_listDrawDataAreaStencil: entry i holds the inside flags for the DrawData
        /// array at the same index, so both lists are always added to and cleared together.
        /// </summary>
        [NonSerialized]
        internal List<bool[]> m_listListDrawDataAreaStencilInside;

        /// <summary>
        /// Owner used to reach the series, chart and map; set by the owning constructor and by
        /// SetChartNodeParent, and cleared by Dispose.
        /// </summary>
        [NonSerialized]
        internal IntensitySeriesStencil m_seriesStencil;

        /// <summary>
        /// Triangulated point arrays, one per AddPolygon call, kept in step with
        /// m_listTrianglesInside; UpdateDrawData does not clear them, so added polygons are drawn
        /// again on every rebuild.
        /// </summary>
        [NonSerialized]
        private List<PointDouble2D[]> m_listTriangles;

        /// <summary>
        /// Inside flag returned by the triangulation for the polygon at the same index in
        /// m_listTriangles.
        /// </summary>
        [NonSerialized]
        private List<bool> m_listTrianglesInside;

        /// <summary>
        /// Indexes into the map's layer array; the same instance as the MapLayers property value,
        /// kept in sync by OnMapLayersChanged.
        /// </summary>
        internal Int32ObservableCollection m_listMapLayers;

        #endregion

        #region StencilArea construction

        /// <summary>
        /// Leaves m_seriesStencil null; the owner is picked up later through SetChartNodeParent,
        /// and until then UpdateDrawData returns without building anything.
        /// </summary>
        public StencilArea()
        {
            Initialize();
        }

        /// <summary>
        /// The owner is passed to the base node and also cached as m_seriesStencil, which
        /// UpdateDrawData uses to find the chart.
        /// </summary>
        public StencilArea( IntensitySeriesStencil owner)
            : base( owner )
        {
            m_seriesStencil = owner;
            Initialize();
        }

        #endregion

        #region Dispose( bool disposing ), OnDeserialized( StreamingContext context )

        protected override void Dispose( bool disposing )
        {
            // Draw data is released only on explicit disposal, while the owner link is cleared in
            // both paths so a disposed area no longer reaches the chart.
            if( disposing )
            {
                //Dispose draw data
                DisposeDrawData();
            }

            m_seriesStencil = null;

            base.Dispose( disposing );
        }

        /// <summary>
        /// Binary deserialization runs no constructor or field initializer, so the NonSerialized
        /// lists arrive null and are recreated empty here; polygons added earlier through
        /// AddPolygon are therefore not restored.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized( System.Runtime.Serialization.StreamingContext context )
        {
            //Create containers
            m_listDrawDataAreaStencil = new List<DrawData[]>();
            m_listListDrawDataAreaStencilInside = new List<bool[]>();

            m_listTriangles = new List<PointDouble2D[]>();
            m_listTrianglesInside = new List<bool>();
        }

        #endregion

        #region Initialize()

        private void Initialize()
        {
            //Create container object for included map layers
            m_listMapLayers = new Int32ObservableCollection();

            // SetCurrentValue changes the effective value without changing its value source and
            // triggers OnMapLayersChanged, which reassigns m_listMapLayers to this same instance
            // and sets this area as the collection's owner.
            SetCurrentValue( MapLayersProperty, m_listMapLayers );

            //Create drawData and inside containers
            m_listDrawDataAreaStencil = new List<DrawData[]>();
            m_listListDrawDataAreaStencilInside = new List<bool[]>();
          
            //Create containers
            m_listTriangles = new List<PointDouble2D[]>();
            m_listTrianglesInside = new List<bool>();
        }   

        #endregion

        #region AddMapLayerIndex( int mapLayer ), UpdateDrawData()

        /// <summary>
        /// Adds a map layer index to the stencil and updates the stencil draw data.
        /// </summary>
        /// <param name="mapLayer"></param>
        public void AddMapLayerIndex( int mapLayer )
        {
            //Add map layer if does not exists
            if( m_listMapLayers.IndexOf( mapLayer ) == -1 )
            {
                // Duplicates are skipped: with layers [2, 5], adding 5 leaves the list unchanged,
                // but the draw data is still rebuilt below.
                m_listMapLayers.Add( mapLayer );
            }

            //Create updated region draw data
            UpdateDrawData();
        }

        /// <summary>
        /// Rebuilds all stencil draw data from scratch, so entries end up in layer order, then item
        /// order, then one array for the triangles. Disposing first keeps repeated calls from
        /// piling up old DrawData.
        /// </summary>
        internal void UpdateDrawData()
        {
            //Release existing drawData
            DisposeDrawData();

            // chart and map stay null unless the owner, its series and a usable chart are all
            // present; any missing piece ends the method below with both lists left empty by
            // DisposeDrawData.
            LightningChart chart = null;
            Map map = null;
            if( m_seriesStencil != null && m_seriesStencil.m_seriesBase != null && m_seriesStencil.m_seriesBase.m_chart.IsUsable( false ) )
            {
                chart = m_seriesStencil.m_seriesBase.m_chart;
                if( m_seriesStencil.m_seriesBase.m_chart.m_viewXY != null )
                {
                    map = m_seriesStencil.m_seriesBase.m_chart.m_viewXY.m_map;
                }
            }

            if( map == null || 
                chart == null || 
                chart.m_rd == null )
            {
                return;
            }
            
            //Get map layers
            if( map.m_aMapLayers != null )
            {
                MapLayer[] mapLayers = map.m_aMapLayers;
                int mapLayerCount = m_listMapLayers.Count;

                for (int iList = 0; iList < mapLayerCount; iList++)
                {
                    // Each stored index is used directly as a position in map.m_aMapLayers and in
                    // the view's m_aaMapItems, so it must lie within both arrays.
                    int iMapLayer = m_listMapLayers[iList];
                    MapLayer mapLayer = mapLayers[iMapLayer];

                    // Hidden layers contribute nothing to this build.
                    if( mapLayer.m_bVisible )
                    {
                        //Make sure rendercache is available
                        if( chart.m_viewXY.m_aaMapItems != null )
                        {
                            MapItem[] items = chart.m_viewXY.m_aaMapItems[iMapLayer];
                            if( items != null )
                            {
                                if( items.Length >= 1 )
                                {
                                    int itemCount = items.Length;
                                    for( int iItems = 0; iItems < itemCount; iItems++)
                                    {
                                        //Get region
                                        if( items[iItems] is Region region )
                                        {
                                            #region Get region

                                            // Only Region items with at least one polygon are
                                            // used, with one DrawData per polygon; a region with
                                            // three polygons adds one array of length 3.
                                            if( region.m_aPoints != null )
                                            {
                                                int polygonCount = region.m_aPoints.Length;
                                                if (polygonCount >= 1)
                                                {
                                                    //Create drawDatas for every polygon
                                                    DrawData[] aDrawData = new DrawData[polygonCount];

                                                    // The renderer fills aDrawData from the region's
                                                    // polygon points. The region's m_abIsInside array is
                                                    // then stored alongside as the same array object, so
                                                    // its flags line up with the polygons.
                                                    m_chart.m_rd.UpdateMapStencilAreaDrawData(ref region.m_aPoints, ref aDrawData);

                                                    //Save all polygon drawdatas to be same collection
                                                    m_listDrawDataAreaStencil.Add(aDrawData);

                                                    //Save all polygon hollows/inside info to be same collection
                                                    m_listListDrawDataAreaStencilInside.Add(region.m_abIsInside);
                                                }
                                            }

                                            #endregion
                                        }
                                    }
                                }
                            }   
                        }
                    }
                }
            }

            //Process triangles
            if( m_listTriangles.Count > 0)
            {
                //Get axes for cartesian graph
                AxisX axisX = null;
                AxisY axisY = null;
                // Axes come only from an IntensitySeriesStencil parent whose own parent is a
                // SeriesBaseXY; any other chain skips triangle processing entirely, leaving only
                // region data.
                if( m_parent is IntensitySeriesStencil )
                {
                    SeriesBaseXY seriesXY = ( m_parent as IntensitySeriesStencil ).m_parent as SeriesBaseXY;
                    if( seriesXY != null )
                    {
                        axisX = seriesXY.m_axisX;
                        axisY = seriesXY.m_axisY;
                    }
                }

                if( axisX != null && axisY != null )
                {
                    float segTop = 0;
                    float segHeight = 0;
                    // The Y axis's graph segment gives the vertical pixel band used when
                    // converting triangle coordinates to screen locations.
                    axisY.GetGraphSegmentTopAndHeight( out segTop, out segHeight );

                    //Get region count
                    int triangleListCount = m_listTriangles.Count;

                    //Create drawDatas for every polygon
                    DrawData[] aDrawData = new DrawData[triangleListCount];                    
                    bool[] abInside = new bool[triangleListCount];

                    // When exactly one axis is reversed the screen image is mirrored, so the flag
                    // given to the renderer is flipped. With bInside true, X reversed and Y
                    // normal, reverse is true and false is passed, while abInside still stores
                    // true.
                    bool reverse = axisX.m_bReversed ^ axisY.m_bReversed;
                    for( int iTriangleLists = 0; iTriangleLists < triangleListCount; iTriangleLists++)
                    {
                        bool bInside = m_listTrianglesInside[iTriangleLists];

                        PointFloat[] polygonLocation = null;
                        // Converts this triangle list from map coordinates to screen locations
                        // using the X axis range and the Y segment band; polygonLocation is filled
                        // by the call.
                        chart.m_viewXY.CoordinateConversion_MapToLocation(0, m_listTriangles[ iTriangleLists ], 
                                                                                    segTop, segHeight, 
                                                                                    axisX.m_dMinimum, axisX.m_dMaximum, 
                                                                                    axisX, axisY, 
                                                                                    ref polygonLocation );

                        chart.m_rd.MakeTriangleDrawData(ref aDrawData[iTriangleLists], polygonLocation, ColorRD.White, bInside ^ reverse);
                        abInside[iTriangleLists] = bInside;
                    }

                    //Save all polygon drawdatas to be same collection
                     m_listDrawDataAreaStencil.Add(aDrawData);

                    //Save all polygon hollows/inside info to be same collection
                    m_listListDrawDataAreaStencilInside.Add(abInside);
                }
            }
        }

        #endregion

        #region AddPolygon( PointDouble2D[] aPoints ), AddPolygons( PointDouble2D[][] aaPoints ), AddPolygon( PointFloat[] aPoints ), AddPolygons( PointFloat[][] aaPoints )

        /// <summary>
        /// Triangulates the polygon at once and stores the result. Draw data is not rebuilt here,
        /// so the polygon appears only after the next UpdateDrawData. A null array throws on
        /// aPoints.Length.
        /// </summary>
        public void AddPolygon( PointDouble2D[] aPoints )
        {
            MapConverter converter = new MapConverter(true);
            List<PointDouble2D> polyPoints = new List<PointDouble2D>( aPoints.Length );
            bool bInside = false;

            // bInside receives the converter's inside or hole classification for this polygon and
            // is stored at the same index as its triangles.
            converter.ConvertPolygonToTriangles( aPoints, polyPoints, out bInside);

            m_listTriangles.Add( polyPoints.ToArray() );
            m_listTrianglesInside.Add( bInside );
        }

        /// <summary>
        /// Each inner array is triangulated separately and becomes its own triangle list and inside
        /// flag.
        /// </summary>
        public void AddPolygons( PointDouble2D[][] aaPoints)
        {
            int size = aaPoints.Length;
            for( int i = 0; i < size; i++)
            {
                AddPolygon(aaPoints[i]);
            }
        }

        /// <summary>
        /// Same as the PointDouble2D overload after widening each float point to double.
        /// </summary>
        public void AddPolygon( PointFloat[] aPoints )
        {
            MapConverter converter = new MapConverter( true );
            List<PointDouble2D> polyPoints = new List<PointDouble2D>( aPoints.Length );
            bool bInside = false;

            int size = aPoints.Length;
            PointDouble2D[] paPoints = new PointDouble2D[size];
            for( int i = 0; i < size; i++ )
            {
                paPoints[i] = new PointDouble2D(aPoints[i].X, aPoints[i].Y);
            }

            converter.ConvertPolygonToTriangles(paPoints, polyPoints, out bInside );

            m_listTriangles.Add( polyPoints.ToArray() );
            m_listTrianglesInside.Add( bInside );
        }

        public void AddPolygons(PointFloat[][] aaPoints)
        {
            int size = aaPoints.Length;
            for( int i = 0; i < size; i++ )
            {
                AddPolygon( aaPoints[i] );
            }
        }

        #endregion

        #region ClearData()

        /// <summary>
        /// Only the layer indexes are cleared; polygons from AddPolygon and the current draw data
        /// remain until DisposeDrawData or the next UpdateDrawData.
        /// </summary>
        public void ClearData()
        {
            m_listMapLayers.Clear();
        }

        #endregion

        #region DisposeDrawData()

        /// <summary>
        /// Disposes every DrawData in every array, then empties both parallel lists together so
        /// their indexes stay aligned.
        /// </summary>
        internal void DisposeDrawData()
        {
            DrawData.Dispose( m_listDrawDataAreaStencil );
            m_listDrawDataAreaStencil.Clear();
            m_listListDrawDataAreaStencilInside.Clear();
        }

        #endregion

        #region ToString()

        public override string ToString()
        {
            return "";
        }

        #endregion

        #region SetChartNodeParent( IChartNodeInt parent )

        /// <summary>
        /// Any parent that is not an IntensitySeriesStencil sets m_seriesStencil to null, which
        /// makes UpdateDrawData return without building.
        /// </summary>
        internal override bool SetChartNodeParent( IChartNodeInt parent )
        {
            bool retVal = base.SetChartNodeParent( parent );

            m_seriesStencil = parent as IntensitySeriesStencil;

            return retVal;
        }

        #endregion

        #region DependencyProperties & Properties


        #region IgnoreHoles
        /// <summary>
        /// Identifies the <see cref="IgnoreHoles" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty IgnoreHolesProperty = DependencyProperty.Register("IgnoreHoles", typeof(bool), typeof( StencilArea ),
                                                                                                        new PropertyMetadata(false, OnIgnoreHolesChanged) );
        internal static void OnIgnoreHolesChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            StencilArea area = (StencilArea)sender;

            // Comparing with the cached field means a value already stored raises nothing;
            // otherwise the cache is updated and the parent is told the stencil source changed.
            if( area.m_bIgnoreHoles == (bool)e.NewValue )
            {
                return;
            }

            area.m_bIgnoreHoles = (bool)e.NewValue;

            //Use internal dependency property parent for property changed handling
            area.RaiseParentPropertyChanged( (uint)InternalDependencyProperties.StencilSource, null);
        }

        /// <summary>
        /// Gets or sets if ignore holes in the area.
        /// This is a dependency property.
        /// </summary>
        [Description( "Gets or sets if ignore holes in the area. This is a dependency property." )]
        public bool IgnoreHoles
        {
            get
            {
                return (bool)GetValue(StencilArea.IgnoreHolesProperty);
            }
            set
            {
                SetValue(StencilArea.IgnoreHolesProperty, value);
            }
        }
        #endregion

        #region MapLayers
        /// <summary>
        /// Identifies the <see cref="MapLayers" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty MapLayersProperty = DependencyProperty.Register("MapLayers", typeof(Int32ObservableCollection), typeof(StencilArea),
                                                                                                        new PropertyMetadata(null, OnMapLayersChanged));
        /// <summary>
        /// A null new value leaves m_listMapLayers null, and AddMapLayerIndex, ClearData and
        /// UpdateDrawData all dereference it; any non-null value becomes the working index list.
        /// </summary>
        internal static void OnMapLayersChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            StencilArea area = sender as StencilArea;

            Int32ObservableCollection oldValue = e.OldValue as Int32ObservableCollection;
            Int32ObservableCollection newValue = e.NewValue as Int32ObservableCollection;

            if( newValue != oldValue )
            {
                //Set new
                area.m_listMapLayers = newValue;

                //Detach owner from old object
                if ( oldValue != null )
                {
                    // Ownership moves with the collection: the old one drops its owner reference
                    // and the new one points back to this area.
                    oldValue.m_ownerReference.Target = null;
                }

                //Attach owner to new object
                if( newValue != null )
                {
                    newValue.m_ownerReference.Target = area;
                }
            }

            //Use internal dependency property parent for property changed handling
            area.RaiseParentPropertyChanged( (uint)InternalDependencyProperties.StencilSource, null);
        }

        /// <summary>
        /// Gets or sets map layer indexes.
        /// This is a dependency property.
        /// </summary>
        [Description( "Gets or sets map layer indexes. This is a dependency property." )]
        public Int32ObservableCollection MapLayers
        {
            get
            {
                return (Int32ObservableCollection)GetValue( StencilArea.MapLayersProperty );
            }
            set
            {
                SetValue(StencilArea.MapLayersProperty, value);
            }
        }

        #endregion

        #endregion


        #region Freezable

        /// <summary>
        /// Implements the Freezable pattern.
        /// </summary>
        /// <returns></returns>
        protected override Freezable CreateInstanceCore()
        {
            // Clones start from the parameterless constructor, so they get a fresh MapLayers
            // collection and empty draw-data and triangle lists.
            return new StencilArea();
        }

        /// <summary>
        /// Clones privates.
        /// </summary>
        /// <param name="sourceFreezable"></param>
        protected override void ClonePrivates( Freezable sourceFreezable )
        {
            base.ClonePrivates( sourceFreezable );

            StencilArea src = sourceFreezable as StencilArea;

            // Only the owner reference is copied here; triangle lists and built draw data are not
            // carried over by this method.
            m_seriesStencil = src.m_seriesStencil;
        }

        #endregion
    }

    #region Collections

    #region class StencilAreaCollection : ChildObjectCollection<StencilArea>

    /// <summary>
    /// A collection of <see cref="StencilArea" /> objects that can be accessed by index.
    /// </summary>
    public class StencilAreaCollection : ChildObjectCollection<StencilArea>
    {
    }

    #endregion

    #endregion
}

/*
 * Draws the map of the XY view: it turns each region's polygons from map values into screen
 * points, builds and caches line, fill and label draw data, and hands the results to the renderer.
 * DrawMaps() checks the view, device, axes and layers, sets the cull mode, and then either renders
 * every layer into a cached render target through drawMapsOrdered or draws directly through
 * DrawMapsMain. DrawMaps(bool) splits the layers at m_iRenderIntensitySeriesBeforeLayerIndex and
 * runs a per-X-axis drawMaps pass between the two halves. The per-region drawMaps rebuilds a
 * region's caches when the screen mapping may have changed, and otherwise only shifts the cached
 * geometry by the map's pan offset. Several kinds of state are shared between calls: the caches
 * stored on each Region, the five label lists that receive one entry per label, and the rdxqo flag
 * that every failed precondition sets.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Arction.RenderingEngine;
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.Maps;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.Views;
using Map = Arction.Wpf.ChartingMVVM.Maps.Map;
using Region = Arction.Wpf.ChartingMVVM.Maps.Region;
using RegionLayer = Arction.Wpf.ChartingMVVM.Maps.RegionLayer;

namespace Arction.Wpf.ChartingMVVM
{
	public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{

		/// <summary>
		/// Handles one region of one layer. When bScreenSizeChanged is true it rebuilds the line,
		/// fill and border data from scratch; otherwise it pans the cached data. It adds the region
		/// to visibleRegions when something is drawable, and it can only turn bTextNeedsRemeasuring
		/// on, never off.
		/// </summary>
		private void drawMaps (
			int layerIndex ,
			Map map ,
			AxisY axisY ,
			float viewXYMarginTop ,
			float viewXYMarginLeft ,
			double minX ,
			double maxX ,
			double minY ,
			double maxY ,
			List<Region> visibleRegions ,
			ref bool bTextNeedsRemeasuring ,
			Region region )
		{
			// Collects the line draw data for this region during a rebuild. The starting capacity
			// is 200.
			List<DrawData> listDrawData = new List<DrawData> ( 200 ) ;
			// The bounds start at inverted extremes, so the first point compared replaces them.
			float minValueX = float.MaxValue ;
			float minValueY = float.MaxValue ;
			float maxValueX = float.MinValue ;
			float maxValueY = float.MinValue ;

			MapLayer layer = map.m_aLayers [ layerIndex ] ;
			AxisX axisX = map.m_axisX ;

			// Stays Off unless the map has a view and its owner view has zoom/pan options;
			// AutoLatitude later forces a rebuild on every call.
			ViewAspectRatio aspectRatio = ViewAspectRatio.Off ;
			if ( map.m_mapView != null )
			{
				if ( map.m_ownerView.m_zoomPanOptions != null )
				{
					aspectRatio = map.m_ownerView.m_zoomPanOptions.m_aspectRatio.m_aspectRatio ;
				}
			}

			// If any of these conditions holds, every cached draw object of the region is
			// discarded and rebuilt. A null line cache also counts, which is how the first call on
			// a region builds its data, and a region that was partly outside the chart area is
			// rebuilt every time.
			bool bScreenSizeChanged =
				m_viewXY.m_refreshState == View2D.RefreshState.Rebuild
				|| m_viewXY.m_refreshState == View2D.RefreshState.Rescale
				|| m_viewXY.m_bResizing
				|| m_renderOptions.m_renderOptionsViewXY.m_bGDIRendering
				|| this.m_bTriggerGDIRender
				|| region.m_bOutsideChartArea
				|| region.m_aLineDrawData == null
				|| aspectRatio == ViewAspectRatio.AutoLatitude
				|| map.m_bLayersChanged
				;

			bool bChanged = false ;

			//Check existing runtime caches
			if ( bScreenSizeChanged )
			{
				// The caches are disposed before they are nulled so the renderer's resources are
				// released. Nulling m_aFillBounds as well makes the check at the fill stage
				// rebuild the fill.
				DrawData.Dispose ( region.m_aFillDrawData ) ;
				DrawData.Dispose ( region.m_fillDrawDataCombined ) ;
				DrawData.Dispose ( region.m_aLineDrawData ) ;
				region.m_aFillDrawData = null ;
				region.m_fillDrawDataCombined = null ;
				region.m_aLineDrawData = null ;
				region.m_aFillBounds = null ;
			}


			//Draw item name
			SharedFont sharedFontI = null ;
			ColorRD colorI = ColorRD.Black ;
			double angle = 0 ;


			// The title style depends on the layer type. River and Road layers, and Other layers
			// that are not RegionLayer, get no label, so mapItemTitle is read only inside the
			// visible branch.
			MapItemTitle mapItemTitle = null ;
			bool bVisible = true ;
			if ( layer.m_layerType == MapLayer.LayerType.Lake )
			{
				mapItemTitle = map.m_lakeOptions.m_itemNameTextStyle ;
				bVisible = mapItemTitle.m_bVisible ;
				sharedFontI = mapItemTitle.m_font ;
				colorI = mapItemTitle.m_color ;
				angle = mapItemTitle.m_dAngle ;
			}
			else if ( layer.m_layerType == MapLayer.LayerType.Land )
			{
				mapItemTitle = map.m_landOptions.m_itemNameTextStyle ;
				bVisible = mapItemTitle.m_bVisible ;
				sharedFontI = mapItemTitle.m_font ;
				colorI = mapItemTitle.m_color ;
				angle = mapItemTitle.m_dAngle ;
			}
			else if ( layer.m_layerType == MapLayer.LayerType.Other && layer is RegionLayer )
			{
				mapItemTitle = map.m_otherOptions.m_itemNameTextStyle ;
				bVisible = mapItemTitle.m_bVisible ;
				sharedFontI = mapItemTitle.m_font ;
				colorI = mapItemTitle.m_color ;
				angle = mapItemTitle.m_dAngle ;
			}
			else
			{
				bVisible = false ;
			}
			if ( bVisible )
			{
				// The label anchor goes through the same map-to-screen conversion as the polygons,
				// wrapped in a one-element array.
				PointFloat [ ] positions = new PointFloat [ ] { ExtensionsClass.ToPointFloat ( region.m_labelPosition ) } ;
				PointFloat pointScreenLabelPosition = m_viewXY.ConvertMapPointsToScreen ( positions ,
					viewXYMarginTop , viewXYMarginLeft ,
					minX , maxX , map.m_axisX , axisY ) [ 0 ] ;

				BatchTextDrawItem batchDrawText = new BatchTextDrawItem ( region , null , region.m_strName ,
					pointScreenLabelPosition , sharedFontI , colorI ,
					Arction.RenderingDefinitions.Alignment.Center , Arction.RenderingDefinitions.Alignment.Center , angle ,
					ref region.m_rectLabel ) ;

				// The ref flag is OR'd, so once any region needs remeasuring every later region in
				// the caller's loop is measured too. When no measuring happens, the size stored in
				// m_rectLabel from an earlier call is reused.
				bTextNeedsRemeasuring = bTextNeedsRemeasuring || region.m_bLabelNeedsRemeasuring ;
				if ( bTextNeedsRemeasuring )
				{
					//Measure only if needed
					region.m_bLabelNeedsRemeasuring = false ;
					region.m_rectLabel = rdxnq ( batchDrawText.m_strText , batchDrawText.m_font ) ;
					batchDrawText.m_rectFTextMeasured = region.m_rectLabel ;
				}

				//Text bounds
				region.m_rectLabel.Location = new PointFloat ( 0 , 0 ) ;
				region.m_rectLabel.Offset ( pointScreenLabelPosition.X - ( region.m_rectLabel.Width / 2 ) ,
					pointScreenLabelPosition.Y - ( region.m_rectLabel.Height / 2 ) ) ;

				// These five lists each get one entry per label, so an index in one list refers to
				// the same label in the others; they must be added to together.
				rdxqp.Add ( batchDrawText ) ;
				rdxqq.Add ( region.m_rectLabel ) ;
				rdxqr.Add ( angle ) ;
				rdxqs.Add ( mapItemTitle.m_shadow ) ;
				rdxqt.Add ( layerIndex ) ;

				bChanged = true ;
			}

			//Shape line
			bool bShowLine = false ;
			LineStyle lineStyleItem = null ;

			// The ref arguments keep their values when no rule applies; a null lineStyleItem means
			// the region draws no border line.
			GetLayerShowLineAndLineStyle ( map , region , layer , ref bShowLine , ref lineStyleItem ) ;

			RegionLayer regionLayer = layer as RegionLayer ;

			//Remove previous border point data
			region.m_listBorderPoints.Clear ( ) ;

			if ( bScreenSizeChanged )
			{

				//Line
				if ( bShowLine && lineStyleItem != null )
				{
					// The line pass runs only during a rebuild. The pan path further down reuses
					// m_aLineDrawData instead.
					int polygonsCount = region.m_aPolygons.Length ;
					PointFloat [ ] selectedPoints = null ;

					minValueX = float.MaxValue ;
					minValueY = float.MaxValue ;
					maxValueX = float.MinValue ;
					maxValueY = float.MinValue ;
					for ( int j = 0 ; j < polygonsCount ; j++ )
					{
						selectedPoints = region.m_aPolygons [ j ] ;
						if ( selectedPoints != null && 2 <= selectedPoints.Length )
						{
							// These bounds are in axis values, not pixels. A first vertex inside
							// the area is enough; otherwise PolygonIntersectsArea scans the
							// remaining vertices.
							float areaMinX = ( float ) minX ;
							float areaMaxY = ( float ) maxY ;
							float areaMaxX = ( float ) maxX ;
							float areaMinY = ( float ) minY ;

							PointFloat pointFirst = selectedPoints [ 0 ] ;
							bool bPolygonInViewArea =
								(
									( areaMinX <= pointFirst.X && pointFirst.X <= areaMaxX )
									&& ( areaMinY <= pointFirst.Y && pointFirst.Y <= areaMaxY )
								)
								|| PolygonIntersectsArea ( selectedPoints , pointFirst , areaMinX , areaMaxY , areaMaxX , areaMinY ) ;

							if ( bPolygonInViewArea )
							{
								PointFloat [ ] polygonPoints = null ;
								if ( region.m_aLineDrawData == null )
								{
									//Points needs change
									polygonPoints = m_viewXY.ConvertMapPointsToScreen ( selectedPoints ,
										viewXYMarginTop , viewXYMarginLeft ,
										minX , maxX , map.m_axisX , axisY ) ;

									// Consecutive duplicate screen points are removed before the
									// line draw data and the bounds are built from the points.
									polygonPoints = m_rd.RemoveSubsequentDuplicatePoints ( polygonPoints ) ;

									int iLength2 = polygonPoints.Length ;
									// The min/max values are reset once before the polygon loop,
									// so they grow over every polygon converted so far in this
									// region.
									for ( int i2 = 0 ; i2 < iLength2 ; i2++ )
									{
										if ( polygonPoints [ i2 ].X < minValueX ) minValueX = polygonPoints [ i2 ].X ;
										if ( polygonPoints [ i2 ].X > maxValueX ) maxValueX = polygonPoints [ i2 ].X ;

										if ( polygonPoints [ i2 ].Y < minValueY ) minValueY = polygonPoints [ i2 ].Y ;
										if ( polygonPoints [ i2 ].Y > maxValueY ) maxValueY = polygonPoints [ i2 ].Y ;
									}
								}

								// Second cull, in screen pixels: the box is skipped only if it
								// lies entirely left of, right of, above or below m_rectGraphArea.
								if ( !( maxValueX < m_viewXY.m_rectGraphArea.Left
									|| m_viewXY.m_rectGraphArea.Right < minValueX
									|| maxValueY < m_viewXY.m_rectGraphArea.Top
									|| m_viewXY.m_rectGraphArea.Bottom < minValueY ) )
								{
									if ( polygonPoints != null )
									{
										// Builds the line from the layer's or the region's line
										// style; the colour is passed as ARGB.
										listDrawData.Add ( m_rd.MakeLineDrawData ( polygonPoints , false , ( float ) lineStyleItem.m_dWidth , lineStyleItem.m_enumPattern , lineStyleItem.m_iPatternScale , lineStyleItem.m_enumAntiAliasing , lineStyleItem.m_color.ToArgb ( ) , lineStyleItem.m_effect , true , false ) ) ;
										region.m_listBorderPoints.Add ( polygonPoints ) ;
									}
									bChanged = true ;
								}
							}
						}
					}
				}
			}
			// listDrawData is never null here, so this branch runs whenever the cache is missing
			// or a rebuild was requested. An empty array still counts as a built cache, so later
			// calls with no changes take the pan branch.
			if ( ( region.m_aLineDrawData == null || bScreenSizeChanged ) && listDrawData != null )
			{
				DrawData.Dispose ( region.m_aLineDrawData ) ;
				region.m_aLineDrawData = listDrawData.ToArray ( ) ;
			}
			else
			{
				// Pan path: shifts each cached line by the map's pan offset instead of converting
				// the points again.
				float fPanX = map.m_fPanX ;
				float fPanY = map.m_fPanY ;
				int polygonsCount = region.m_aLineDrawData.Length ;
				for ( int i = 0 ; i < polygonsCount ; i++ )
				{
					Apply3dDataPanDrawData ( region.m_aLineDrawData [ i ] , fPanX , fPanY ) ;
				}
			}


			// The fill is also rebuilt when any fill cache is missing, for example after an
			// earlier fill pass that produced no triangles.
			bScreenSizeChanged = bScreenSizeChanged
				|| region.m_aFillDrawData == null
				|| region.m_fillDrawDataCombined == null
				|| region.m_aFillBounds == null
				;

			//Fill region and/or draw border
			if ( regionLayer != null && regionLayer.m_drawStyleRegion != Map.DrawStyle.NoLines && bScreenSizeChanged )
			{
				// Fill polygons come from m_aFillPolygons, while border points come from
				// m_aPolygons at the same index i, so the two arrays are read in parallel.
				int polygonsCount = region.m_aFillPolygons.Length ;
				PointFloat [ ] [ ] allPolygons = region.m_aFillPolygons ;

				//Refresh line based drawing style drawdata
				region.m_listBorderPoints.Clear ( ) ;

				// The draw bounds start inverted and are narrowed by the surviving polygons, with
				// each value cast to int.
				region.DrawMinX = int.MaxValue ;
				region.DrawMinY = int.MaxValue ;
				region.DrawMaxX = int.MinValue ;
				region.DrawMaxY = int.MinValue ;

				List<DrawData> listDrawDataTriangle = new List<DrawData> ( polygonsCount ) ;
				List<bool> listbIsHole = new List<bool> ( polygonsCount ) ;
				List<RectangleRD> listDrawBounds = new List<RectangleRD> ( polygonsCount ) ;

				bool bPolygonNotInChartArea = false ;
				for ( int i = 0 ; i < polygonsCount ; i++ )
				{

					PointFloat [ ] polygonPoints = allPolygons [ i ] ;

					// Polygons with fewer than three vertices cannot be triangulated and are
					// skipped.
					if ( 3 <= polygonPoints.Length )
					{
						float paddedViewXYX = ( float ) minX ;
						float paddedViewXYY = ( float ) maxY ;
						float paddedViewXYMaxX = ( float ) maxX ;
						// The variables are set up to match PolygonIntersectsArea's parameter
						// order: minX, maxY, maxX, minY.
						float paddedViewXYMaxY = ( float ) minY ;

						PointFloat pointFirst = polygonPoints [ 0 ] ;
						if ( !( ( ( paddedViewXYX <= pointFirst.X && pointFirst.X <= paddedViewXYMaxX )
							&& ( paddedViewXYMaxY <= pointFirst.Y && pointFirst.Y <= paddedViewXYY )
							) || PolygonIntersectsArea ( polygonPoints , pointFirst , paddedViewXYX , paddedViewXYY , paddedViewXYMaxX , paddedViewXYMaxY )
							)
							)
						{
							//all points outside of viewing area
							bPolygonNotInChartArea = true ;
							// Marking the region as outside makes the next call rebuild it (see
							// bScreenSizeChanged), because panning may bring this polygon into
							// view.
							continue ;
						}

						minValueX = float.MaxValue ;
						minValueY = float.MaxValue ;
						maxValueX = float.MinValue ;
						maxValueY = float.MinValue ;

						PointFloat [ ] points = m_viewXY.ConvertMapPointsToScreen ( polygonPoints ,
							viewXYMarginTop , viewXYMarginLeft ,
							minX , maxX , axisX , axisY ) ;
						int ipd = points.Length ;
						for ( int p = 0 ; p < ipd ; p++ )
						{
							float xP = points [ p ].X ;
							float yP = points [ p ].Y ;
							if ( xP < minValueX )
								minValueX = xP ;
							if ( xP > maxValueX )
								maxValueX = xP ;
							if ( yP < minValueY )
								minValueY = yP ;
							if ( yP > maxValueY )
								maxValueY = yP ;
						}

						// Is Polygon Within Valid Gui Area
						if ( maxValueX < m_viewXY.m_rectGraphArea.Left
							|| m_viewXY.m_rectGraphArea.Right < minValueX
							|| maxValueY < m_viewXY.m_rectGraphArea.Top
							|| m_viewXY.m_rectGraphArea.Bottom < minValueY
						   )
						{
							//All points outside of viewing area
							bPolygonNotInChartArea = true ;
						}
						else
						{
							// Linear search: polygon i is a hole if its index appears in
							// m_aHoleIndexes.
							bool bIsHole = false ;
							if ( region.m_aHoleIndexes != null )
							{
								foreach ( int holeIndex in region.m_aHoleIndexes )
								{
									if ( holeIndex == i )
									{
										bIsHole = true ;
										break ;
									}
								}
							}

							// Screen bounds for each polygon, kept in the same order as the
							// triangle list and the hole list.
							listDrawBounds.Add ( new RectangleRD ( minValueX , minValueY , maxValueX - minValueX , maxValueY - minValueY ) ) ;
							if ( region.DrawMaxX < maxValueX ) region.DrawMaxX = ( int ) maxValueX ;
							if ( region.DrawMaxY < maxValueY ) region.DrawMaxY = ( int ) maxValueY ;
							if ( minValueX < region.DrawMinX ) region.DrawMinX = ( int ) minValueX ;
							if ( minValueY < region.DrawMinY ) region.DrawMinY = ( int ) minValueY ;

							//Internal cache
							DrawData drawDataTriangles = null ;
							// The winding flag is true when exactly one axis is reversed. For
							// example, a reversed X axis with a normal Y axis mirrors the shape
							// once, which flips the triangle orientation.
							m_rd.MakeTriangleDrawData ( ref drawDataTriangles ,
								points ,
								ColorRD.Beige ,
								axisX.m_bReversed ^ axisY.m_bReversed ) ;

							listDrawDataTriangle.Add ( drawDataTriangles ) ;
							listbIsHole.Add ( bIsHole ) ;

							// The border is drawn from the unfilled polygon at the same index,
							// converted with the same axes.
							PointFloat [ ] origPoints = m_viewXY.ConvertMapPointsToScreen ( region.m_aPolygons [ i ] ,
								viewXYMarginTop , viewXYMarginLeft ,
								minX , maxX , axisX , axisY ) ;

							region.m_listBorderPoints.Add ( origPoints ) ;

						}
					}
				}

				region.m_bOutsideChartArea = bPolygonNotInChartArea ;

				// The caches are replaced only when at least one polygon survived. Otherwise they
				// stay null, and the next call tries the fill again.
				if ( 0 < listDrawDataTriangle.Count )
				{
					bChanged = true ;

					//Internal cache
					region.m_aFillDrawData = listDrawDataTriangle.ToArray ( ) ;
					region.m_aIsHole = listbIsHole.ToArray ( ) ;
					if ( region.m_fillDrawDataCombined != null )
					{
						ExtensionsClass.DisposeDrawData ( region.m_fillDrawDataCombined ) ;
					}
					// Merges all triangle draw data into one object, and the previous merged
					// object is disposed first.
					region.m_fillDrawDataCombined = m_rd.CombineDrawData ( listDrawDataTriangle ,
						false ,
						false ) ;
					region.m_aFillBounds = listDrawBounds.ToArray ( ) ;
				}

				// A region that has no label, no line and no fill is not added to visibleRegions.
				if ( bChanged )
				{
					visibleRegions.Add ( region ) ;

					return ;
				}
			}
			else
			{
				// Pan path for the fill: shifts each cached triangle set, rebuilds the merged draw
				// data from the shifted pieces, then offsets the bounds. Non-region layers also
				// always reach this branch and are added as visible.
				PanDrawDataList ( region.m_aFillDrawData , map.m_fPanX , map.m_fPanY ) ;

				if ( region.m_aFillDrawData != null )
				{
					List<DrawData> listC = new List<DrawData> ( region.m_aFillDrawData ) ;

					DrawData.Dispose ( region.m_fillDrawDataCombined ) ;
					region.m_fillDrawDataCombined = m_rd.CombineDrawData ( listC , false , false ) ;
					listC.Clear ( ) ;
				}

				if ( region.m_aFillBounds != null )
				{
					int iLength = region.m_aFillBounds.Length ;
					for ( int i = 0 ; i < iLength ; i++ )
						region.m_aFillBounds [ i ].Offset ( map.m_fPanX , map.m_fPanY ) ;
				}

				region.DrawMaxX += map.m_fPanX ;
				region.DrawMaxY += map.m_fPanY ;
				region.DrawMinX += map.m_fPanX ;
				region.DrawMinY += map.m_fPanY ;

				visibleRegions.Add ( region ) ;
			}
		}

		/// <summary>
		/// Pans every entry of an array. A null array is ignored.
		/// </summary>
		private void PanDrawDataList ( DrawData [ ] ds , float fPanX , float fPanY )
		{
			if ( ds == null )
				return ;
			int c = ds.Length ;
			for ( int i = 0 ; i < c ; i++ )
			{
				Apply3dDataPanDrawData ( ds [ i ] , fPanX , fPanY ) ;
			}
		}


		/// <summary>
		/// Does nothing when there is no draw data or no renderer.
		/// </summary>
		private void Apply3dDataPanDrawData ( DrawData ds , float fX , float fY )
		{
			if ( ds == null || m_rd == null )
				return ;

			m_rd.PanDrawData ( ds , fX , fY ) ;
		}


		/// <summary>
		/// Picks the show-line flag and the line style. The switch applies the layer-type options
		/// when the layer's draw style is Options, and afterwards the Individual style overrides
		/// the result with the region's own border style, whatever the layer type.
		/// </summary>
		private static void GetLayerShowLineAndLineStyle ( Map m ,
			Region currentRegion,
			MapLayer currentLayer,
			ref bool bShowLine,
			ref LineStyle lineStyle )
		{
			if ( currentLayer != null )
			{
				switch ( currentLayer.m_layerType )
				{
				case MapLayer.LayerType.Lake:
					bShowLine = m.m_lakeOptions.m_bShowLine;
					if ( ( currentLayer as RegionLayer ).m_lineDrawStyle == Map.DrawStyle.Options )
					{
						lineStyle = m.m_lakeOptions.m_lineStyle;
					}
					break;

				case MapLayer.LayerType.Land:
					bShowLine = m.m_landOptions.m_bShowLine;
					if ( ( currentLayer as RegionLayer ).m_lineDrawStyle == Map.DrawStyle.Options )
					{
						lineStyle = m.m_landOptions.m_lineStyle;
					}
					break;

				case MapLayer.LayerType.River:
					// For River and Road layers, visibility comes from the layer's draw style,
					// while Lake, Land and Other use the options' m_bShowLine.
					bShowLine = ( currentLayer as LineLayer ).m_lineDrawStyle != Map.DrawStyle.NoLines;
					if ( ( currentLayer as LineLayer ).m_lineDrawStyle == Map.DrawStyle.Options )
					{
						lineStyle = m.m_riverOptions.m_lineStyle;
					}
					break;

				case MapLayer.LayerType.Road:
					bShowLine = ( currentLayer as LineLayer ).m_lineDrawStyle != Map.DrawStyle.NoLines;
					if ( ( currentLayer as LineLayer ).m_lineDrawStyle == Map.DrawStyle.Options )
					{
						lineStyle = m.m_roadOptions.m_lineStyle;
					}
					break;

				case MapLayer.LayerType.Other:
					bShowLine = m.m_otherOptions.m_bShowLine;
					if ( currentLayer is LineLayer && ( currentLayer as LineLayer ).m_lineDrawStyle == Map.DrawStyle.Options )
					{
						lineStyle = m.m_otherOptions.m_lineStyle;
					}
					else if ( currentLayer is RegionLayer && ( currentLayer as RegionLayer ).m_lineDrawStyle == Map.DrawStyle.Options )
					{
						lineStyle = m.m_otherOptions.m_lineStyle;
					}
					break;
				}
			}

			LineLayer li = currentLayer as LineLayer;
			RegionLayer rl = currentLayer as RegionLayer;
			if ( li != null && li.m_lineDrawStyle == Map.DrawStyle.Individual )
			{
				lineStyle = currentRegion.m_lineStyleBorder;
			}
			else if ( rl != null && rl.m_lineDrawStyle == Map.DrawStyle.Individual )
			{
				lineStyle = currentRegion.m_lineStyleBorder;
			}
		}



		/// <summary>
		/// Walks the polygon edges starting from pointPrev, which the caller passes as the first
		/// vertex it has already tested. It returns true as soon as any later vertex lies inside
		/// the area or an edge meets one of the area's four sides.
		/// </summary>
		private static bool PolygonIntersectsArea (
			PointFloat [ ] points ,
			PointFloat pointPrev ,
			float minX ,
			float maxY ,
			float maxX ,
			float minY )
		{
			//Checks whether any vertex lies inside the area or any segment crosses one of its edges
			bool bIntersects = false ;
			// The corners are i1 (minX,maxY), i2 (maxX,maxY), i3 (minX,minY) and i4 (maxX,minY).
			// The sides tested are i1-i2, i2-i4, i3-i4 and i1-i3.
			PointFloat i1 = new PointFloat ( minX , maxY ) ;
			PointFloat i2 = new PointFloat ( maxX , maxY ) ;
			PointFloat i3 = new PointFloat ( minX , minY ) ;
			PointFloat i4 = new PointFloat ( maxX , minY ) ;
			PointFloat intersection ;

			for ( int index = 1 ; index < points.Length && !bIntersects ; index++ )
			{
				PointFloat pn = points [ index ];

				// Any point inside viewing area is reason enough for this function to return true
				if ( ( ( minX <= pn.X ) && ( pn.X <= maxX ) )
					&& ( ( minY <= pn.Y ) && ( pn.Y <= maxY ) )
				   )
				{
					return true ;
				}

				//Both points to the left, right, top or bottom of the viewing area is reason enough for this function to continue
				if ( ( ( pointPrev.X <= minX ) && ( pn.X <= minX ) )
					|| ( ( maxX <= pointPrev.X ) && ( maxX <= pn.X ) )
					|| ( ( ( pointPrev.Y <= minY ) && ( pn.Y <= minY ) )
						|| ( ( maxY <= pointPrev.Y ) && ( maxY <= pn.Y ) ) ) )
				{
					pointPrev = pn ;
				}
				else
				{

					bIntersects = MathRoutines.CalcTwoLinesIntersection ( pointPrev , pn , i1 , i2 , out intersection ) ;
					if ( bIntersects )
					{
						break ;
					}
					bIntersects = MathRoutines.CalcTwoLinesIntersection ( pointPrev , pn , i2 , i4 , out intersection ) ;
					if ( bIntersects )
					{
						break ;
					}
					bIntersects = MathRoutines.CalcTwoLinesIntersection ( pointPrev , pn , i3 , i4 , out intersection ) ;
					if ( bIntersects )
					{
						break ;
					}
					bIntersects = MathRoutines.CalcTwoLinesIntersection ( pointPrev , pn , i1 , i3 , out intersection ) ;
					if ( bIntersects )
					{
						break ;
					}
					pointPrev = pn ;
				}
			}

			return bIntersects ;
		}


		/// <summary>
		/// Copies the six style fields into a new LineStyle created with a null owner node.
		/// </summary>
		private LineStyle CloneLineStyle ( LineStyle source )
		{
			return new LineStyle ( ( IChartNode ) null )
			{
				m_color = source.m_color ,
				m_enumAntiAliasing = source.m_enumAntiAliasing ,
				m_effect = source.m_effect ,
				m_enumPattern = source.m_enumPattern ,
				m_dWidth = source.m_dWidth ,
				m_iPatternScale = source.m_iPatternScale
			} ;
		}


		/// <summary>
		/// Every failed precondition sets rdxqo and stops. MapType.None stops without setting it.
		/// Missing layers get one CreateMapLayers attempt before being checked again.
		/// </summary>
		private void DrawMaps ( )
		{
			if ( m_viewXY == null )
			{
				rdxqo = true ;
				return ;
			}

			if ( m_rd == null || false == m_rd.IsValidDevice ( ) )
			{
				rdxqo = true ;
				return ;
			}

			if ( m_viewXY.m_listXAxes == null )
			{
				rdxqo = true ;
				return ;
			}
			if ( m_viewXY.m_listYAxes == null )
			{
				rdxqo = true ;
				return ;
			}

			Map map = m_viewXY.m_map ;
			if ( map == null )
			{
				rdxqo = true ;
				return ;
			}

			if ( map.m_mapType == MapType.None )
			{
				return ;
			}

			if ( map.m_aLayers == null )
			{
				rdxqo = true ;
				CreateMapLayers ( ) ;
			}

			if ( map.m_aLayers == null )
			{
				rdxqo = true ;
				return ;
			}
			if ( map.m_axisX == null )
			{
				rdxqo = true ;
				return ;
			}
			if ( map.m_axisY == null )
			{
				rdxqo = true ;
				return ;
			}

			// Culling is turned off when the Y axis is reversed and restored to Counterclockwise
			// at the end, so drawing that follows finds the usual state.
			if ( map.m_axisY.m_bReversed )
			{
				m_rd.SetRenderState ( RenderState.CullMode , Cull.None ) ;
			}
			else
			{
				m_rd.SetRenderState ( RenderState.CullMode , Cull.Counterclockwise ) ;
			}

			// CombinedLayers renders all layers through the cached render target, clipped to
			// m_rectClippingChartArea. Otherwise the layers are drawn directly, clipped to the
			// graph area.
			if ( map.m_drawOptimization == Map.RenderingOptimization.CombinedLayers )
			{
				m_rd.SetClipRect ( m_viewXY.m_rectClippingChartArea ) ;
				drawMapsOrdered ( map , 0 , map.m_aLayers.Length - 1 ) ;
			}
			else
			{
				m_rd.SetClipRect ( m_viewXY.m_rectGraphArea ) ;
				DrawMapsMain ( map ) ;
			}

			m_rd.SetRenderState ( RenderState.CullMode , Cull.Counterclockwise ) ;
		}

		/// <summary>
		/// Renders GIS maps.
		/// </summary>
		/// <param name="bFirstHalfLayers">Render first half of layers or second</param>
		private void DrawMaps ( bool bFirstHalfLayers )
		{
			//We have two ordered layer stacks, where we can insert series
			//Series and map layers can be rendered sequentially inside iterating cycle

			if ( m_viewXY == null )
			{
				rdxqo = true ;
				return ;
			}

			if ( m_rd == null || false == m_rd.IsValidDevice ( ) )
			{
				rdxqo = true ;
				return ;
			}

			if ( m_viewXY.m_listXAxes == null )
			{
				rdxqo = true ;
				return ;
			}
			if ( m_viewXY.m_listYAxes == null )
			{
				rdxqo = true ;
				return ;
			}

			Map map = m_viewXY.m_map ;
			if ( map == null )
			{
				rdxqo = true ;
				return ;
			}

			if ( map.m_mapType == MapType.None )
			{
				return ;
			}

			if ( map.m_aLayers == null )
			{
				rdxqo = true ;
				CreateMapLayers ( ) ;
			}

			if ( map.m_aLayers == null )
			{
				rdxqo = true ;
				return ;
			}
			if ( map.m_axisX == null )
			{
				rdxqo = true ;
				return ;
			}
			if ( map.m_axisY == null )
			{
				rdxqo = true ;
				return ;
			}


			// Layers 0..breakIndex-1 are drawn before the per-axis pass and breakIndex..last after
			// it. For example, breakIndex 2 with five layers draws 0-1, then the axes, then 2-4.
			int breakIndex = map.m_iRenderIntensitySeriesBeforeLayerIndex ;

			bool bRenderedMaps =
				map.m_mapType != MapType.None
				&& ( map.m_aLayers != null )
			;

			//Firstly render first half layers if any
			if ( bRenderedMaps )
			{
				m_rd.SetClipRect ( m_viewXY.m_rectGraphArea ) ;
				// Here culling is turned off when exactly one of the two axes is reversed, whereas
				// DrawMaps() checks only Y.
				if ( map.m_axisY.m_bReversed ^ map.m_axisX.m_bReversed )
				{
					m_rd.SetRenderState ( RenderState.CullMode , Cull.None ) ;
				}
				else
				{
					m_rd.SetRenderState ( RenderState.CullMode , Cull.Counterclockwise ) ;
				}
				drawMapsOrdered ( map , 0 , breakIndex - 1 ) ;

				m_rd.SetRenderState ( RenderState.CullMode , Cull.Counterclockwise ) ;
			}


			//Sweeping axes
			if ( m_viewXY.m_listXAxes != null )
			{
				foreach ( AxisX axisXOrX in m_viewXY.m_listXAxes )
				{
					if ( axisXOrX.m_enumScrollMode == XAxisScrollMode.Sweeping )
					{
						//Render tail + rendering start 0,  rendering end shorter by tail size vs scroll span,
						//or
						//rendering start - 0, tail -.

						int nCase = 1 ;
						// Span and sweeping gap in axis units. For example, min 0, max 100 and a
						// 10% gap give a tail of 10; a scroll position of 95 is beyond 90, so case
						// 2 is used.
						double doubleProgressAreaTime = ( axisXOrX.m_dMaximum - axisXOrX.m_dMinimum ) ;
						double doubleProgressTail = axisXOrX.m_dSweepingGapPercents * doubleProgressAreaTime / 100.0 ;
						if ( axisXOrX.m_dScrollPos > axisXOrX.m_dMaximum - doubleProgressTail )
						{
							nCase = 2 ;
						}

						if ( nCase == 1 )
						{
							// Case 1: one draw over the whole graph area.
							axisXOrX.m_rectBandClipAxis = m_viewXY.m_rectGraphArea ;
							m_rd.SetClipRect ( axisXOrX.m_rectBandClipAxis ) ;
							drawMaps ( axisXOrX ,
								axisXOrX.m_dMinimum ,
								axisXOrX.m_dMaximum ,
								0 ,
								axisXOrX.m_dMinimum ,
								nCase ,
								bFirstHalfLayers ) ;
							m_rd.SetClipRect ( RectangleRD.Empty ) ;
						}
						else
						{

							// Start of the visible sweep band. With scrollPos 95, span 100 and
							// tail 10, it is 5; the clip then runs from that pixel to the right
							// margin.
							double doubleScrolledAxisMin = axisXOrX.m_dScrollPos - doubleProgressAreaTime + doubleProgressTail ;

							axisXOrX.m_rectBandClipAxis.X = ( float ) MathRoutines.RoundToInt ( axisXOrX.ValueToCoord ( doubleScrolledAxisMin , false , null ) ) ;
							axisXOrX.m_rectBandClipAxis.Y = m_viewXY.m_rectGraphArea.Y ;
							axisXOrX.m_rectBandClipAxis.Height = m_viewXY.m_rectGraphArea.Height ;
							axisXOrX.m_rectBandClipAxis.Width = ( float ) ( rdxkc
								- m_viewXY.m_iMarginRight
								- axisXOrX.m_rectBandClipAxis.X ) ;

							if ( axisXOrX.m_rectBandClipAxis.Width > 0 )
							{
								m_rd.SetClipRect ( axisXOrX.m_rectBandClipAxis ) ;
								drawMaps ( axisXOrX , axisXOrX.m_dMinimum , axisXOrX.m_dMaximum , 0 , doubleScrolledAxisMin , nCase , bFirstHalfLayers ) ;
								//Restore
								axisXOrX.m_rectBandClipAxis.Y = 0 ;
								axisXOrX.m_rectBandClipAxis.Height = ( float ) rdxkb ;
								axisXOrX.m_rectBandClipAxis.Width = ( float ) ( rdxkc - axisXOrX.m_rectBandClipAxis.X ) ;
								m_rd.SetClipRect ( RectangleRD.Empty ) ;
							}

							// Second band of the sweep: the wrapped-around part, drawn with the
							// axis range shifted up by one span.
							RectangleRD rectTemp = m_viewXY.m_rectGraphArea ;
							axisXOrX.m_rectBandDraw.X = rectTemp.X ;
							axisXOrX.m_rectBandDraw.Y = rectTemp.Y ;
							axisXOrX.m_rectBandDraw.Height = rectTemp.Height ;
							// axisMaxPixel is the pixel of scrollPos minus one span, and
							// axisTailPixel is the gap's share of the plot width. If the band plus
							// the tail would pass the right margin, the band start moves right by
							// the overflow.
							int axisMaxPixel = MathRoutines.RoundToInt ( axisXOrX.ValueToCoord ( ( axisXOrX.m_dScrollPos - doubleProgressAreaTime ) , false , null ) ) ;
							int axisTailPixel = MathRoutines.RoundToInt ( ( rdxkc - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight ) * axisXOrX.m_dSweepingGapPercents / 100.00 ) ;//Start rendering here

							if ( axisMaxPixel + axisTailPixel > rdxkc - m_viewXY.m_iMarginRight )
							{
								axisXOrX.m_rectBandDraw.X +=
									axisMaxPixel + axisTailPixel - ( rdxkc - m_viewXY.m_iMarginRight ) ;
							}

							axisXOrX.m_rectBandDraw.Width = ( axisMaxPixel - axisXOrX.m_rectBandDraw.X ) ;
							// Drawn only when the band has a positive width.
							if ( axisXOrX.m_rectBandDraw.Width > 0 )
							{
								m_rd.SetClipRect ( axisXOrX.m_rectBandDraw ) ;
								drawMaps ( axisXOrX ,
									axisXOrX.m_dMinimum + doubleProgressAreaTime ,
									axisXOrX.m_dMaximum + doubleProgressAreaTime ,
									1 ,
									axisXOrX.m_dMinimum + doubleProgressAreaTime ,
									nCase ,
									bFirstHalfLayers ) ;

								//Restore
								axisXOrX.m_rectBandDraw.Height = ( float ) rdxkb ;
								m_rd.SetClipRect ( RectangleRD.Empty ) ;
							}
						}
					}
					else
					{
						// Non-sweeping axes get a single draw over the graph area using case 1.
						axisXOrX.m_rectBandClipAxis = m_viewXY.m_rectGraphArea ;
						m_rd.SetClipRect ( axisXOrX.m_rectBandClipAxis ) ;
						drawMaps ( axisXOrX ,
							axisXOrX.m_dMinimum ,
							axisXOrX.m_dMaximum ,
							0 ,
							axisXOrX.m_dMinimum ,
							1 ,
							bFirstHalfLayers ) ;

						m_rd.SetClipRect ( RectangleRD.Empty ) ;
					}
				}
			}

			//Rest of the maps
			if ( bRenderedMaps )
			{
				// Draws the layers from breakIndex onward, then the coordinate grid bands.
				m_rd.SetClipRect ( m_viewXY.m_rectGraphArea ) ;
				if ( map.m_axisY.m_bReversed ^ map.m_axisX.m_bReversed )
				{
					m_rd.SetRenderState ( RenderState.CullMode , Cull.None ) ;
				}
				else
				{
					m_rd.SetRenderState ( RenderState.CullMode , Cull.Counterclockwise ) ;
				}
				drawMapsAux ( map , breakIndex , map.m_aLayers.Length - 1 ) ;

				drawMapGeoCoordinateGridBands ( map ) ;
			}
		}


		/// <summary>
		/// Direct path with no render target: background, all layers, then grid bands.
		/// </summary>
		private void DrawMapsMain ( Map map )
		{
			if ( m_viewXY == null || m_rd == null || !m_rd.IsValidDevice ( ) || map == null )
				return ;

			drawMapBackground ( map ) ;
			drawMapsAux ( map , 0 , map.m_aLayers.Length - 1 ) ;
			drawMapGeoCoordinateGridBands ( map ) ;
		}


		/// <summary>
		/// Keeps the map in a render target. When a target already exists, it is drawn as a
		/// texture. When drawing it fails, the target is released and nothing is drawn this time,
		/// so the next call rebuilds it.
		/// </summary>
		private void drawMapsOrdered (
			Map map ,
			int fromLayerIndex ,
			int toLayerIndex
			)
		{
			if ( map == null )
				return ;

			// A zero width or height in rdxkc or rdxkb stops drawing.
			if ( rdxkc == 0 || rdxkb == 0 )
				return ;

			RectangleRD rectBackBuffer = new RectangleRD ( m_viewXY.m_rectGraphArea.Location , m_viewXY.m_rectGraphArea.Size ) ;

			if ( 0 <= map.m_iRenderTarget )
			{
				if ( m_rd.DrawMapTexture ( map.m_iRenderTarget ,
					0 , 0 , rdxkc , rdxkb , ref rectBackBuffer ) )
				{
					drawMapGeoCoordinateGridBands ( map ) ;
					return ;
				}
				ExtensionsClass.ReleaseRenderTarget ( this , ref map.m_iRenderTarget ) ;
				return ;
			}

			// The new target is sized rdxkc × rdxkb, and those sizes are stored in rdxkl and
			// rdxkk.
			map.m_iRenderTarget = m_rd.CreateNewRenderTarget ( rdxkc , rdxkb ) ;
			rdxkl = rdxkc ;
			rdxkk = rdxkb ;

			//Set Rendertarget
			int originalRenderTargetIndex = m_rd.GetRenderTarget ( ) ;

			// Redirects rendering to the map target and clears it to transparent, so areas outside
			// the map stay see-through when the texture is drawn.
			m_rd.SetRenderTarget ( 0 , ref map.m_iRenderTarget , false ) ;
			m_rd.Clear ( ColorRD.Transparent , 0 , 0 ) ;

			RectangleRD rectangle = new RectangleRD ( m_viewXY.m_rectClippingChartArea.Location , m_viewXY.m_rectClippingChartArea.Size ) ;
			// ResetViewProportions runs with the clipping area shifted one pixel up and left. The
			// original rectangle is restored right after, so only that call sees the shifted
			// value.
			m_viewXY.m_rectClippingChartArea = new RectangleRD ( m_viewXY.m_rectClippingChartArea.X - 1 , m_viewXY.m_rectClippingChartArea.Y - 1 , m_viewXY.m_rectClippingChartArea.Width , m_viewXY.m_rectClippingChartArea.Height ) ;
			ResetViewProportions ( ) ;
			m_viewXY.m_rectClippingChartArea = rectangle ;

			drawMapBackground ( map ) ;
			m_rd.SetClipRect ( m_viewXY.m_rectClippingChartArea ) ;

			drawMapsAux ( map , fromLayerIndex , toLayerIndex ) ;

			// The Y geographic grid goes into the texture only in CombinedLayers mode with a break
			// index of -1.
			if ( map.m_drawOptimization == Map.RenderingOptimization.CombinedLayers
				&& map.m_iRenderIntensitySeriesBeforeLayerIndex == -1 )
			{
				drawMapGeoCoordinateGridY ( map ) ;
			}

			//Disable AA because rendertarget will be drawn back as one texture
			m_rd.EnableAntiAlias ( false ) ;

			//Resume
			m_rd.SetRenderTarget ( 0 , ref originalRenderTargetIndex , true ) ;
			originalRenderTargetIndex = -1 ;

			// Draws the freshly built texture. If that fails, the target is released so the next
			// call starts over.
			if ( m_rd.DrawMapTexture ( map.m_iRenderTarget ,
				0 , 0 , rdxkc , rdxkb , ref rectBackBuffer ) )
			{
				drawMapGeoCoordinateGridBands ( map ) ;
				return ;
			}
			ExtensionsClass.ReleaseRenderTarget ( this , ref map.m_iRenderTarget ) ;
		}

	}//EOC
}//EON

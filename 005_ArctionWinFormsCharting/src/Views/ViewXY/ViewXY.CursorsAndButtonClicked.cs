/*
 * Routes a pointer button event in the XY view to at most one interactive element by offering it
 * to candidates in a fixed priority order, and sets the chart's mouse cursor for zoom and pan.
 * DeviceButtonClicked walks a chain that starts with the object already being dragged and goes
 * through chart title, scroll bars, legend boxes, annotations, axis titles, cursors, event
 * markers, axes and series, ending with behind-drawn cursors and annotations. Most stages stop at
 * the first element whose interaction state leaves Idle. The shared field
 * m_userInteraction.m_dragUserInteractionObject records the winner, and
 * m_userInteractionObjectLatestDragged remembers a cursor that was dragging when another object
 * took over. GetAll2DSeries flattens every series list into one list, which legend hit-testing and
 * legend box filtering build on.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Arction.WinForms.Charting.Annotations;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.EventMarkers;
using Arction.WinForms.Charting.SeriesXY;
using Arction.WinForms.Charting.Titles;

namespace Arction.WinForms.Charting.Views.ViewXY
{
	/// <summary>
	/// XY graph view. Allows super-fast data visualization in XY graph.
	/// </summary>
	public partial class ViewXY : View2D
	{
		#region Public functions

		#region GetAll2DSeries
		/// <summary>
		/// Gets all series
		/// </summary>		
		[Description("Gets all series")]
		public IList<SeriesBaseXY> GetAll2DSeries()
		{
			//"Concatenate" different series type lists...
			List<SeriesBaseXY> retVal = new List<SeriesBaseXY>();

			{
				// Builds a fresh list on every call by appending each typed series list in a fixed
				// order: freeform point line, point line, sample data, line collections, constant
				// line, bar, bands, stock, high-low, area, intensity grid, intensity mesh,
				// polygon, sample data block, lite line, lite freeform line, digital line. A null
				// list contributes nothing, so with no series at all the result is an empty list,
				// not null. Callers that walk the result meet elements in this order, so changing
				// it changes which series a legend click reaches first.
				int c = ( m_listFreeformPointLineSeries != null ? m_listFreeformPointLineSeries.Count : 0 );
				for ( int n = 0; n < c; n++ )
				{
					// The cast only converts the element to the common base type; every block
					// below repeats this pattern for one list.
					retVal.Add( (SeriesBaseXY)m_listFreeformPointLineSeries[ n ] );
				}
			}

			{
				int c = ( m_listPointLineSeries != null ? m_listPointLineSeries.Count : 0 );
				for ( int n = 0; n < c; n++ )
				{
					retVal.Add( (SeriesBaseXY)m_listPointLineSeries[ n ] );
				}
			}

			{
				int c = ( m_listSampleDataSeries != null ? m_listSampleDataSeries.Count : 0 );
				for ( int n = 0; n < c; n++ )
				{
					retVal.Add( (SeriesBaseXY)m_listSampleDataSeries[ n ] );
				}
			}

			{
				int c = ( m_listLineCollections != null ? m_listLineCollections.Count : 0 );
				for ( int n = 0; n < c; n++ )
				{
					retVal.Add( (SeriesBaseXY)m_listLineCollections[ n ] );
				}
			}

			{
				int c = ( m_listConstantLineSeries != null ? m_listConstantLineSeries.Count : 0 );
				for ( int n = 0; n < c; n++ )
				{
					retVal.Add( (SeriesBaseXY)m_listConstantLineSeries[ n ] );
				}
			}

			{
				int c = ( m_listBarSeries != null ? m_listBarSeries.Count : 0 );
				for ( int n = 0; n < c; n++ )
				{
					retVal.Add( (SeriesBaseXY)m_listBarSeries[ n ] );
				}
			}

			{
				// Bands are included here with the series, so legend checkbox and title clicks in
				// DeviceButtonClicked can also reach a band.
				int c = ( m_listBands != null ? m_listBands.Count : 0 );
				for ( int n = 0; n < c; n++ )
				{
					retVal.Add( (SeriesBaseXY)m_listBands[ n ] );
				}
			}

			{
				int c = ( m_listStockStickSeries != null ? m_listStockStickSeries.Count : 0 );
				for ( int n = 0; n < c; n++ )
				{
					retVal.Add( (SeriesBaseXY)m_listStockStickSeries[ n ] );
				}
			}

			{
				int c = ( m_listHighLowSeries != null ? m_listHighLowSeries.Count : 0 );
				for ( int n = 0; n < c; n++ )
				{
					retVal.Add( (SeriesBaseXY)m_listHighLowSeries[ n ] );
				}
			}

			{
				int c = ( m_listAreaSeries != null ? m_listAreaSeries.Count : 0 );
				for ( int n = 0; n < c; n++ )
				{
					retVal.Add( (SeriesBaseXY)m_listAreaSeries[ n ] );
				}
			}

			{
				int c = ( m_listIntensityGridSeries != null ? m_listIntensityGridSeries.Count : 0 );
				for ( int n = 0; n < c; n++ )
				{
					retVal.Add( (SeriesBaseXY)m_listIntensityGridSeries[ n ] );
				}
			}

			{
				int c = ( m_listIntensityMeshSeries != null ? m_listIntensityMeshSeries.Count : 0 );
				for ( int n = 0; n < c; n++ )
				{
					retVal.Add( (SeriesBaseXY)m_listIntensityMeshSeries[ n ] );
				}
			}

			{
				int c = ( m_listPolygonSeries != null ? m_listPolygonSeries.Count : 0 );
				for ( int n = 0; n < c; n++ )
				{
					retVal.Add( (SeriesBaseXY)m_listPolygonSeries[ n ] );
				}
			}

			{
				int c = ( m_listSampleDataBlockSeries != null ? m_listSampleDataBlockSeries.Count : 0 );
				for ( int n = 0; n < c; n++ )
				{
					retVal.Add( (SeriesBaseXY)m_listSampleDataBlockSeries[ n ] );
				}
			}

			{
				int c = ( m_listLiteLineSeries != null ? m_listLiteLineSeries.Count : 0 );
				for ( int n = 0; n < c; n++ )
				{
					retVal.Add( (SeriesBaseXY)m_listLiteLineSeries[ n ] );
				}
			}

			{
				int c = ( m_listLiteFreeformLineSeries != null ? m_listLiteFreeformLineSeries.Count : 0 );
				for ( int n = 0; n < c; n++ )
				{
					retVal.Add( (SeriesBaseXY)m_listLiteFreeformLineSeries[ n ] );
				}
			}

			{
				int c = ( m_listDigitalLineSeries != null ? m_listDigitalLineSeries.Count : 0 );
				for ( int n = 0; n < c; n++ )
				{
					retVal.Add( (SeriesBaseXY)m_listDigitalLineSeries[ n ] );
				}
			}

			// The returned list is new, so callers may filter or reorder it without touching the
			// view's own lists; the series objects themselves are shared, not copied.
			return retVal;

		}
		#region internal
		/// <summary>
		/// Returns the series assigned to one legend box by comparing each series'
		/// m_iLegendBoxIndex with the given index, in GetAll2DSeries order. Null entries are
		/// skipped, and an index no series uses yields an empty list. For example, index 2 gives an
		/// empty list when all series use 0 or 1.
		/// </summary>
		internal IList<SeriesBaseXY> GetSeriesInLegendBox( int legendBoxIndex )
		{
			List<SeriesBaseXY> list = new List<SeriesBaseXY>();
			foreach ( SeriesBaseXY s in GetAll2DSeries() )
			{
				if ( s != null && s.m_iLegendBoxIndex == legendBoxIndex )
				{
					list.Add( s );
				}
			}
			return list;
		}
		#endregion

		#endregion
		#endregion

		#region protected functions

		#region SetZoomCursor
		/// <summary>
		/// Chooses a zoom cursor from modifier keys, but only while the aspect ratio is Free; a
		/// fixed ratio never gets a key-driven zoom cursor. Shift (when enabled) selects ZoomX,
		/// Control (when enabled) selects ZoomY, and both together select ZoomXY. For example,
		/// Shift+Control with both enabled gives ZoomXY, while Shift+Control with only Control
		/// enabled gives ZoomY.
		/// </summary>
		internal bool SetZoomCursor( ModifierKeyFlags modifiers )
		{
			bool retVal;

			bool rightMouseZoom = ( m_zoomPanOptions.m_aspectRatio.m_aspectRatio == AspectRatio.Free ) && m_zoomPanOptions.m_bShiftEnabled && ( modifiers & ModifierKeyFlags.Shift ) != 0;
			bool leftMouseZoom = ( m_zoomPanOptions.m_aspectRatio.m_aspectRatio == AspectRatio.Free ) && m_zoomPanOptions.m_bCtrlEnabled && ( modifiers & ModifierKeyFlags.Control ) != 0;

			bool anyMouseZoom = false;

			if ( rightMouseZoom && leftMouseZoom )
			{
				SetChartCursor( MouseCursors.ZoomXY );
				anyMouseZoom = true;
			}
			else if ( rightMouseZoom )
			{
				SetChartCursor( MouseCursors.ZoomX );
				anyMouseZoom = true;
			}
			else if ( leftMouseZoom )
			{
				SetChartCursor( MouseCursors.ZoomY );
				anyMouseZoom = true;
			}
			else
			{
				// With no zoom modifier held, the cursor is reset to Default only if it is
				// currently one of the three zoom cursors. A pan cursor or any other cursor set
				// elsewhere is left as it is, and an invalid control is not touched at all.
				if ( ExtensionsClass.IsControlValid( m_LightningChartControl, false ) )
				{

					if ( m_LightningChartControl.Cursor == MouseCursors.ZoomX || m_LightningChartControl.Cursor == MouseCursors.ZoomY || m_LightningChartControl.Cursor == MouseCursors.ZoomXY )
					{
						SetChartCursor( MouseCursors.Default );
					}
				}
			}

			// Zoom edit mode makes the result true even without modifiers, though a cursor is only
			// set above when a modifier matched.
			retVal = anyMouseZoom || m_mouseEditMode == EditMode.Zoom;

			return retVal;
		}
		#endregion

		#region SetPanCursor
		/// <summary>
		/// Sets the pan cursor that matches the configured pan direction: both axes, horizontal or
		/// vertical. Any other direction value leaves the current cursor unchanged. The result is
		/// whether the edit mode is Pan, independent of which cursor was chosen.
		/// </summary>
		internal bool SetPanCursor( ModifierKeyFlags modifiers )
		{
			if ( m_zoomPanOptions.m_panDirection == PanDirection.Both )
			{
				SetChartCursor( MouseCursors.Pan );
			}
			else if ( m_zoomPanOptions.m_panDirection == PanDirection.Horizontal )
			{
				SetChartCursor( MouseCursors.PanX );
			}
			else if ( m_zoomPanOptions.m_panDirection == PanDirection.Vertical )
			{
				SetChartCursor( MouseCursors.PanY );
			}


			return m_mouseEditMode == EditMode.Pan;
		}
		#endregion

		#region UpdateZoomCursor
		/// <summary>
		/// Refreshes the zoom cursor on pointer move or button down, but only while no object is
		/// being dragged, so a drag in progress keeps its own cursor. Zooming counts as enabled
		/// when any of the left, middle or right buttons is mapped to Zoom, or when wheel zooming
		/// is not Disabled; otherwise nothing changes. Without a parent chart the method returns at
		/// once.
		/// </summary>
		internal void UpdateZoomCursor( MouseEventInfo me, ModifierKeyFlags modifiers, MouseEventKind eventKind )
		{
			if ( m_parentChart == null )
			{
				return;
			}

			bool bMouseZoomingEnabled = m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction.Zoom ||
				m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction.Zoom ||
				m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction.Zoom;

			if ( m_userInteraction.m_dragUserInteractionObject == null )
			{
				if ( eventKind == MouseEventKind.Move || eventKind == MouseEventKind.Down )
				{
					if ( bMouseZoomingEnabled || m_zoomPanOptions.m_mouseWheelZooming != MouseWheelZooming.Disabled )
					{
						// Mouse is about to zoom or pan...
						SetZoomCursor( modifiers );
					}
				}
			}
		}
		#endregion

		#region PositionOverGraph
		/// <summary>
		/// Tests whether a point lies inside the graph area, which is the render surface minus the
		/// four margins, with edges included. Example: RenderWidth 800, left margin 50 and right
		/// margin 20 accept X from 50 to 780, so X = 781 is outside. Without a chart control the
		/// result is false.
		/// </summary>
		protected override bool PositionOverGraph( CoordXY coord )
		{
			if ( m_LightningChartControl == null )
			{
				return false;
			}

			return ( coord.X >= m_iMarginLeft && coord.X <= m_LightningChartControl.RenderWidth - m_iMarginRight &&
				coord.Y >= m_iMarginTop && coord.Y <= m_LightningChartControl.RenderHeight - m_iMarginBottom );
		}
		#endregion

		#region DeviceButtonClicked
		/// <summary>
		/// Offers a device button event to the view's elements in priority order and returns true
		/// once one claims it, storing that element as the drag object. The order is: the object
		/// already dragged, chart title, scroll bars, legend boxes, front annotations, a pending
		/// new annotation, attached axis titles, axis titles and units, annotations behind in one
		/// way only, front cursors, event markers, axes, series, behind cursors, and fully behind
		/// annotations. A false result means nothing claimed the event, though a map item click may
		/// still be raised.
		/// </summary>
		protected override bool DeviceButtonClicked( UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart )
		{
			if ( m_LightningChartControl == null )
			{
				return false;
			}

			// The base handler runs on every event before the chain, and its result plays no part
			// in the decision here.
			base.DeviceButtonClicked( eventArguments, eventType, chart );

			bool bRetVal = false;

			// The over-graph flag is read once here, and its negation is passed to the handlers
			// below as their outside argument.
			bool bOutside = !m_bUserInteractiveDeviceIsOverGraph;

			// The last pointer position is truncated to whole pixels for the legend box rectangle
			// tests; for example, 120.8 becomes 120.
			Arction.RenderingDefinitions.Double2 cp = m_LightningChartControl.m_lastMousePosition;
			int x = (int)cp.X;
			int y = (int)cp.Y;

			bool bHScrollBarReturn, bVScrollBarReturn;

			int i;

			// The object already being dragged gets the event first, so a drag continues even when
			// the pointer crosses other elements. If it is a UserInteractiveObject and stays
			// non-Idle, the event is consumed. If it has gone Idle, the chain goes on and another
			// element may take over.
			if ( m_userInteraction.m_dragUserInteractionObject != null )
			{

				UserInteractiveObject TitleManualControlUserInteractiveObject = m_userInteraction.m_dragUserInteractionObject as UserInteractiveObject;
				if ( TitleManualControlUserInteractiveObject != null )
				{
					TitleManualControlUserInteractiveObject.HandleDeviceEvent( eventArguments, eventType, ModifierKeys.None, false, bOutside, false );

					if ( TitleManualControlUserInteractiveObject.m_interactionState != UserInteractiveObject.InteractionState.Idle )
					{
						return true;
					}
				}
			}
			// The chart title takes part only when it is visible and interactive, and it becomes
			// the drag object once it leaves Idle.
			if ( m_LightningChartControl.m_title != null && m_LightningChartControl.m_title.m_bVisible && m_LightningChartControl.m_title.m_bUserInteraction )
			{
				m_LightningChartControl.m_title.HandleDeviceEvent( eventArguments, eventType, ModifierKeys.None, true, bOutside, false );
				if ( m_LightningChartControl.m_title.m_interactionState != UserInteractiveObject.InteractionState.Idle )
				{
					m_userInteraction.m_dragUserInteractionObject = m_LightningChartControl.m_title;
					return true;
				}
			}


			// Both scroll bar groups are called before either result is tested, so horizontal and
			// vertical scroll bars each see every event, even when the other group handled it.
			bHScrollBarReturn = HandleHorizontalScrollBarsDeviceButtonClicked( eventArguments, eventType, bOutside );
			bVScrollBarReturn = HandleVerticalScrollBarsDeviceButtonClicked( eventArguments, eventType, bOutside );

			if ( bHScrollBarReturn || bVScrollBarReturn )
				return true;


			if ( m_listLegendBoxes != null && 0 < m_listLegendBoxes.Count )
			{
				// Legend boxes are walked from last to first, so a box later in the list is served
				// before earlier ones.
				for ( i = m_listLegendBoxes.Count - 1; 0 <= i; i-- )
				{
					LegendBoxXY legendBox = m_listLegendBoxes[ i ];

					// Is pointer over the current legend box?
					if ( ( x >= legendBox.m_rclBox.X && x <= legendBox.m_rclBox.Right && y >= legendBox.m_rclBox.Y && y <= legendBox.m_rclBox.Bottom ) )
					{
						IList<SeriesBaseXY> allSeries = GetAll2DSeries();

						// The box's selected series and child box are cleared before each hit
						// test, so a selection left from an earlier click is not reused.
						legendBox.m_legendBoxSerie = null;
						legendBox.m_legendBoxChildBox = null;

						// Checkbox clicks are tried when the box shows checkboxes; otherwise title
						// clicks are tried unless m_bMoveFromSeriesTitle is set. The first series
						// that reports a hit ends the whole method with true.
						if ( legendBox.m_bShowCheckboxes )
						{
							foreach ( SeriesBaseXY k in allSeries )
							{
								if ( ( (LegendBoxObject)k ).HandleCheckboxClick( x, y, legendBox, this ) )
								{
									return true;
								}
							}
						}
						else if ( !legendBox.m_bMoveFromSeriesTitle )
						{
							foreach ( SeriesBaseXY k in allSeries )
							{
								if ( ( (LegendBoxObject)k ).HandleTitleClick( x, y, legendBox, this ) )
								{
									return true;
								}
							}
						}
					}

					// This runs whether or not the pointer is inside the box rectangle, so the
					// box's scroll bars and the box itself still get the event. A box that leaves
					// Idle becomes the drag object.
					if ( HandleDeviceButtonClickedOnLegendBoxScrollBars( legendBox, eventArguments, eventType, bOutside ) )
					{
						return true;
					}

					// Has the user selected a legend box ?
					legendBox.HandleDeviceEvent( eventArguments, eventType, ModifierKeys.None, true, bOutside, false );
					if ( legendBox.m_interactionState != UserInteractiveObject.InteractionState.Idle )
					{
						m_userInteraction.m_dragUserInteractionObject = legendBox;
						return true;
					}
				}
			}

			// The count taken here is reused by the later loop over annotations that are behind in
			// one way only; it is read again before the last annotation loop.
			int nAnnotations = m_LightningChartControl.m_listActiveAnnotations.Count;
			// Annotations drawn in front get the event in zoom mode only if it is off. The first
			// one that reacts is picked and stops the chain.
			if ( m_mouseEditMode != EditMode.Zoom && nAnnotations > 0 )
			{
				// Only visible annotations with neither behind flag are tested here, walked from
				// last to first.
				for ( i = nAnnotations - 1; 0 <= i; i-- )
				{
					AnnotationXY anno = m_LightningChartControl.m_listActiveAnnotations[ i ];
					if ( anno.m_bVisible && !anno.m_bBehind && !anno.m_bRenderBehindAxes )
					{
						anno.HandleDeviceEvent( eventArguments, eventType, ModifierKeys.None, false, false, false );
						if ( anno.m_interactionState != UserInteractiveObject.InteractionState.Idle )
						{
							m_userInteraction.m_dragUserInteractionObject = anno;
							return true;
						}
					}
				}
			}

			// A pending new annotation is made interactive just for this event, and if it reacts
			// it is added to the chart through AddNewAnnotation. Its interaction flag, high
			// performance mode and drag type are then always reset, whether or not it was added.
			// The chain carries on without returning.
			if ( m_mouseEditMode != EditMode.Zoom && m_LightningChartControl.m_newAnnotation != null )
			{
				AnnotationXY newAnnotation = m_LightningChartControl.m_newAnnotation;
				newAnnotation.m_bUserInteraction = true;
				newAnnotation.HandleDeviceEvent( eventArguments, eventType, ModifierKeys.None, true, bOutside, false );
				if ( newAnnotation.m_interactionState != UserInteractiveObject.InteractionState.Idle )
				{
					m_LightningChartControl.AddNewAnnotation( newAnnotation, eventArguments );
				}

				newAnnotation.m_bUserInteraction = false;
				newAnnotation.m_bHighPerformanceMode = false;

				newAnnotation.m_dragType = AnnotationBase.DragType.None;
			}

			// Attached titles of top X axes, left Y axes and bottom X axes are tried in that
			// order, each list from last to first, and entries without a related title are
			// skipped. The first title that leaves Idle becomes the drag object.
			int nAttached1XTitles = m_listTopXAxisTitles.Count;
			if ( nAttached1XTitles > 0 )
			{
				for ( i = nAttached1XTitles - 1; 0 <= i; i-- )
				{
					if ( m_listTopXAxisTitles[ i ].m_titleRelated != null )
					{
						TitleBase t = m_listTopXAxisTitles[ i ].m_titleRelated as TitleBase;

						t.HandleDeviceEvent( eventArguments, eventType, ModifierKeys.None, false, bOutside, false );
						if ( t.m_interactionState != UserInteractiveObject.InteractionState.Idle )
						{
							m_userInteraction.m_dragUserInteractionObject = t;
							return true;
						}
					}
				}
			}

			int nAttached1YTitles = m_listLeftYAxisTitles.Count;
			if ( nAttached1YTitles > 0 )
			{
				for ( i = nAttached1YTitles - 1; 0 <= i; i-- )
				{
					if ( m_listLeftYAxisTitles[ i ].m_titleRelated != null )
					{
						TitleBase t = m_listLeftYAxisTitles[ i ].m_titleRelated as TitleBase;

						t.HandleDeviceEvent( eventArguments, eventType, ModifierKeys.None, false, bOutside, false );
						if ( t.m_interactionState != UserInteractiveObject.InteractionState.Idle )
						{
							m_userInteraction.m_dragUserInteractionObject = t;
							return true;
						}
					}
				}
			}

			int nAttached2XTitles = m_listBottomXAxisTitles.Count;
			if ( nAttached2XTitles > 0 )
			{
				for ( i = nAttached2XTitles - 1; 0 <= i; i-- )
				{
					if ( m_listBottomXAxisTitles[ i ].m_titleRelated != null )
					{
						TitleBase t = m_listBottomXAxisTitles[ i ].m_titleRelated as TitleBase;

						t.HandleDeviceEvent( eventArguments, eventType, ModifierKeys.None, false, bOutside, false );
						if ( t.m_interactionState != UserInteractiveObject.InteractionState.Idle )
						{
							m_userInteraction.m_dragUserInteractionObject = t;
							return true;
						}
					}
				}
			}

			int yAxisCount;

			{
				// For Y axes, every axis title is offered the event before any units label, in
				// both loops from the last axis to the first. Only visible axes with visible,
				// interactive labels take part.
				yAxisCount = ( m_listYAxes != null ? m_listYAxes.Count : 0 );

				for ( i = yAxisCount - 1; i >= 0; i-- )
				{
					if ( m_listYAxes[ i ] != null && m_listYAxes[ i ].m_bVisible && m_listYAxes[ i ].m_title != null )
					{
						TitleBase axisTitle = m_listYAxes[ i ].m_title as TitleBase;
						if ( axisTitle.m_bVisible && axisTitle.m_bUserInteraction )
						{
							axisTitle.HandleDeviceEvent( eventArguments, eventType, ModifierKeys.None, false, bOutside, false );
							if ( axisTitle.m_interactionState != UserInteractiveObject.InteractionState.Idle )
							{
								m_userInteraction.m_dragUserInteractionObject = axisTitle;
								return true;
							}
						}
					}
				}

				for ( i = yAxisCount - 1; i >= 0; i-- )
				{
					if ( m_listYAxes[ i ] != null && m_listYAxes[ i ].m_bVisible && m_listYAxes[ i ].m_units != null )
					{
						TitleBase axisTitle = m_listYAxes[ i ].m_units as TitleBase;
						if ( axisTitle.m_bVisible && axisTitle.m_bUserInteraction )
						{
							axisTitle.HandleDeviceEvent( eventArguments, eventType, ModifierKeys.None, false, bOutside, false );
							if ( axisTitle.m_interactionState != UserInteractiveObject.InteractionState.Idle )
							{
								m_userInteraction.m_dragUserInteractionObject = axisTitle;
								return true;
							}
						}
					}
				}
			}


			int xAxisCount;

			{
				// X axes repeat the Y axis pattern, titles first and then units labels. All of
				// them come after every Y axis label, so a reacting Y axis label always wins
				// first.
				xAxisCount = ( m_listXAxes != null ? m_listXAxes.Count : 0 );

				if ( xAxisCount > 0 )
				{
					for ( i = xAxisCount - 1; i >= 0; i-- )
					{
						if ( m_listXAxes[ i ] != null && m_listXAxes[ i ].m_bVisible && m_listXAxes[ i ].m_title != null )
						{
							TitleBase axisTitle = m_listXAxes[ i ].m_title as TitleBase;
							if ( axisTitle.m_bVisible && axisTitle.m_bUserInteraction )
							{
								axisTitle.HandleDeviceEvent( eventArguments, eventType, ModifierKeys.None, false, bOutside, false );
								if ( axisTitle.m_interactionState != UserInteractiveObject.InteractionState.Idle )
								{
									m_userInteraction.m_dragUserInteractionObject = axisTitle;
									return true;
								}
							}
						}
					}

					for ( i = xAxisCount - 1; i >= 0; i-- )
					{
						if ( m_listXAxes[ i ] != null && m_listXAxes[ i ].m_bVisible && m_listXAxes[ i ].m_units != null )
						{
							TitleBase axisTitle = m_listXAxes[ i ].m_units as TitleBase;
							if ( axisTitle.m_bVisible && axisTitle.m_bUserInteraction )
							{
								axisTitle.HandleDeviceEvent( eventArguments, eventType, ModifierKeys.None, false, bOutside, false );
								if ( axisTitle.m_interactionState != UserInteractiveObject.InteractionState.Idle )
								{
									m_userInteraction.m_dragUserInteractionObject = axisTitle;
									return true;
								}
							}
						}
					}
				}
			}


			// An annotation qualifies here when exactly one of m_bBehind and m_bRenderBehindAxes
			// is set, because of the exclusive or; those with both flags set wait until the end of
			// the chain. Unlike the front annotation loop, this loop also runs in Zoom edit mode.
			for ( i = nAnnotations - 1; i >= 0; i-- )
			{
				AnnotationXY anno = m_LightningChartControl.m_listActiveAnnotations[ i ];

				if ( anno.m_bVisible && anno.m_bBehind ^ anno.m_bRenderBehindAxes )
				{

					anno.HandleDeviceEvent( eventArguments, eventType, ModifierKeys.None, false, bOutside, false );
					if ( anno.m_interactionState != UserInteractiveObject.InteractionState.Idle )
					{
						// Reset the rendering quality from other annotations
						m_userInteraction.m_dragUserInteractionObject = anno;
						// When the chosen annotation uses high performance mode, every other
						// annotation in m_listAnnotations that also uses it is switched off and
						// its high performance draw data is freed. A change notification is raised
						// only when at least one annotation was switched.
						if ( anno.m_bHighPerformanceMode )
						{
							// Turn all other annotations to non-high performance mode
							bool bReturn = false;
							foreach ( AnnotationXY a in m_listAnnotations ?? new List<AnnotationXY>() )
							{
								if ( a != anno && a.m_bHighPerformanceMode )
								{
									a.m_bHighPerformanceMode = false;
									a.FreeDrawData( HighPerformanceObjectType.HighPerformance2D );
									bReturn = true;
								}
							}

							if ( bReturn )
								NotifyChanged( this, this, 0u, "" );

						}
						return true;
					}

				}
			}

			// Cursors not marked behind are all offered the event, first to last, with no early
			// exit. Each one that leaves Idle overwrites the drag object, so the last active
			// cursor wins. Current_base ends as the last cursor that was already dragging before
			// the event, or, when none was, the first cursor that became active.
			int nCursors = ( m_listCursors != null ? m_listCursors.Count : 0 );

			LineSeriesCursor Current_base = null;
			for ( i = 0; i < nCursors; i++ )
			{
				LineSeriesCursor baseObject = m_listCursors[ i ];
				if ( baseObject.m_bBehind == false )
				{
					if ( baseObject.m_interactionState == UserInteractiveObject.InteractionState.Drag )
					{
						Current_base = baseObject;
					}
					baseObject.HandleDeviceEvent( eventArguments, eventType, ModifierKeys.None, false, bOutside, false );
					if ( baseObject.m_interactionState != UserInteractiveObject.InteractionState.Idle )
					{
						m_userInteraction.m_dragUserInteractionObject = baseObject;
						if ( Current_base == null )
						{
							Current_base = baseObject;
						}
						bRetVal = true;
					}
				}
			}

			// A Current_base cursor that did not end up as the drag object is kept in
			// m_userInteractionObjectLatestDragged, which the series handler may later reset to
			// Idle.
			if ( Current_base != null && Current_base != m_userInteraction.m_dragUserInteractionObject )
			{
				m_userInteractionObjectLatestDragged = Current_base;
			}

			// Get all series/bands to a list
			List<SeriesBaseXY> ALLSERIES = GetInteractiveSeries();

			// Chart event markers are tried from last to first, and each handler's return value is
			// folded into bRetVal. A marker that reacts ends the method. An unpinned marker is
			// reset to Idle at once, so it never stays the drag object. A pinned one becomes the
			// drag object unless Current_base is a pinned cursor, which keeps priority while the
			// marker is idled.
			int eventMarkerCount = ( m_listChartEventMarkers != null ? m_listChartEventMarkers.Count : 0 );
			for ( int n = eventMarkerCount - 1; n >= 0; n-- )
			{
				ChartEventMarker chartEventMarker = m_listChartEventMarkers[ n ];
				bRetVal |= chartEventMarker.HandleDeviceEvent( eventArguments, eventType, ModifierKeys.None, false, bOutside, false );
				if ( chartEventMarker.m_interactionState != UserInteractiveObject.InteractionState.Idle )
				{
					if ( chartEventMarker.m_pinned == false )
						ViewBase.SetInteractiveObjectToIdle( chartEventMarker );
					else
					{
						if ( Current_base != null && Current_base.m_pinned )
						{
							m_userInteraction.m_dragUserInteractionObject = Current_base;
							ViewBase.SetInteractiveObjectToIdle( chartEventMarker );
							return true;
						}
						m_userInteraction.m_dragUserInteractionObject = chartEventMarker;
					}
					return true;
				}
				else if ( chartEventMarker.m_label != null && chartEventMarker.m_label.m_bVisible )
				{
					chartEventMarker.m_label.HandleDeviceEvent( eventArguments, eventType, ModifierKeys.None, false, bOutside, false );
					if ( chartEventMarker.m_label.m_interactionState != UserInteractiveObject.InteractionState.Idle )
					{
						if ( chartEventMarker.m_label.m_pinned == false )
							ViewBase.SetInteractiveObjectToIdle( chartEventMarker.m_label );
						else
						{
							m_userInteraction.m_dragUserInteractionObject = chartEventMarker.m_label;
							bRetVal = true;
						}
					}
				}
			}

			// Iterate trough markers associated to series, bands
			// Lowest priority for series, there are often hundreds of markers.


			foreach ( SeriesBaseXY serie in ALLSERIES )
			{
				// Only block, point-line, stock and high-low series carry event markers here; any
				// other series type leaves the list null and is skipped.
				IList<SeriesEventMarker> markers = null;
				if ( serie is BlockSeriesBase )
				{
					markers = ( serie as BlockSeriesBase ).m_listSeriesEventMarkers;
				}
				else if ( serie is PointLineSeriesBase )
				{
					markers = ( serie as PointLineSeriesBase ).m_listSeriesEventMarkers;
				}
				else if ( serie is StockSeries )
				{
					markers = ( serie as StockSeries ).m_listSeriesEventMarkers;
				}
				else if ( serie is HighLowSeriesBase )
				{
					markers = ( serie as HighLowSeriesBase ).m_listSeriesEventMarkers;
				}

				if ( markers != null )
				{
					int markersAmount = markers.Count;
					// Series markers follow the chart marker rules, except that a reacting marker
					// does not stop the loops. bRetVal is set, and later markers can still
					// overwrite the drag object. Only a pinned cursor in Current_base ends the
					// method here.
					for ( int m = markersAmount - 1; 0 <= m; m-- )
					{
						SeriesEventMarker eventMarker = markers[ m ];
						if ( eventMarker.m_bVisible )
						{
							eventMarker.HandleDeviceEvent( eventArguments, eventType, ModifierKeys.None, false, bOutside, false );
							if ( eventMarker.m_interactionState != UserInteractiveObject.InteractionState.Idle )
							{
								if ( eventMarker.m_pinned == false )
									ViewBase.SetInteractiveObjectToIdle( eventMarker );
								else
								{
									if ( Current_base != null && Current_base.m_pinned )
									{
										m_userInteraction.m_dragUserInteractionObject = Current_base;
										ViewBase.SetInteractiveObjectToIdle( eventMarker );
										return true;
									}
									m_userInteraction.m_dragUserInteractionObject = eventMarker;
								}
								bRetVal = true;
							}
							else if ( eventMarker.m_label != null && eventMarker.m_label.m_bVisible )
							{
								eventMarker.m_label.HandleDeviceEvent( eventArguments, eventType, ModifierKeys.None, false, bOutside, false );
								if ( eventMarker.m_label.m_interactionState != UserInteractiveObject.InteractionState.Idle )
								{
									if ( eventMarker.m_label.m_pinned == false )
										ViewBase.SetInteractiveObjectToIdle( eventMarker.m_label );
									else
									{
										m_userInteraction.m_dragUserInteractionObject = eventMarker.m_label;
										bRetVal = true;
									}
								}
							}
						}
					}
				}
			}

			// Any cursor, event marker or label that reacted stops the chain here, before axes and
			// series see the event.
			if ( bRetVal )
				return true;


			// Pass all axes to user interaction state machine

			List<AxisXYBase> axisList = new List<AxisXYBase>( 20 );
			axisList.AddRange( m_listYAxes );
			axisList.AddRange( m_listXAxes );

			// Y axes are offered the event before X axes. Each visible axis is handled, and the
			// last one whose ActionState leaves Idle becomes the drag object; axes are judged by
			// ActionState, not by the interaction state.
			for ( int i1 = 0; i1 < axisList.Count; i1++ )
			{
				AxisXYBase axis = axisList[ i1 ];
				if ( axis != null && axis.m_bVisible )
				{
					axis.HandleDeviceEvent( eventArguments, eventType, ModifierKeys.None, true, bOutside, false );
					if ( axis.m_actionState != AxisXYBase.ActionState.Idle )
					{
						bRetVal = true;
						m_userInteraction.m_dragUserInteractionObject = axis;
					}
				}
			}

			//=== Handle series, bands here 

			bool bNoObjectSelected = m_userInteraction.m_dragUserInteractionObject == null;

			// bNoObjectSelected tells the series handler whether the drag slot is free; it is true
			// only when no earlier stage or axis left a drag object.
			bRetVal |= HandleSeriesDeviceButtonClicked( eventArguments, eventType, bOutside, ref bNoObjectSelected, ALLSERIES );

			if ( bRetVal )
				return true;

			// Cursors marked behind come after series and follow the same Current_base and
			// latest-dragged rules as the front cursor loop.
			for ( i = 0; i < nCursors; i++ )
			{
				LineSeriesCursor baseObject = m_listCursors[ i ];
				if ( baseObject.m_bBehind == true )
				{
					if ( baseObject.m_interactionState == UserInteractiveObject.InteractionState.Drag )
					{
						Current_base = baseObject;
					}
					baseObject.HandleDeviceEvent( eventArguments, eventType, ModifierKeys.None, false, bOutside, false );
					if ( baseObject.m_interactionState != UserInteractiveObject.InteractionState.Idle )
					{
						m_userInteraction.m_dragUserInteractionObject = baseObject;
						if ( Current_base == null )
						{
							Current_base = baseObject;
						}
						bRetVal = true;
					}
				}
			}

			if ( Current_base != null && Current_base != m_userInteraction.m_dragUserInteractionObject )
			{
				m_userInteractionObjectLatestDragged = Current_base;
			}

			if ( bRetVal )
				return true;

			// The count is read again, so this last loop covers the active annotation list as it
			// stands now. Only annotations with both behind flags set are tested, with the same
			// high performance reset as the earlier loop.
			nAnnotations = m_LightningChartControl.m_listActiveAnnotations.Count;
			for ( i = nAnnotations - 1; i >= 0; i-- )
			{
				AnnotationXY anno = m_LightningChartControl.m_listActiveAnnotations[ i ];

				if ( anno.m_bVisible && anno.m_bBehind && anno.m_bRenderBehindAxes )
				{
					anno.HandleDeviceEvent( eventArguments, eventType, ModifierKeys.None, false, bOutside, false );

					if ( anno.m_interactionState != UserInteractiveObject.InteractionState.Idle )
					{
						// Reset the rendering quality from other annotations
						m_userInteraction.m_dragUserInteractionObject = anno;
						if ( anno.m_bHighPerformanceMode )
						{
							// Turn all other annotations to non-high performance mode
							bool bReturn = false;
							foreach ( AnnotationXY a in m_listAnnotations ?? new List<AnnotationXY>() )
							{
								if ( a != anno && a.m_bHighPerformanceMode )
								{
									a.m_bHighPerformanceMode = false;
									a.FreeDrawData( HighPerformanceObjectType.HighPerformance2D );
									bReturn = true;
								}
							}

							if ( bReturn )
								NotifyChanged( this, this, 0u, "" );
						}
						return true;
					}

				}
			}

			// Reached only when no element claimed the event.
			ResetDataCursorSeries( eventArguments );


			// A map item click is raised only when a map item is marked as clicked and the primary
			// button is pressed, and it does not change the false result.
			if ( m_map != null && m_map.m_mapClicked != null && eventArguments.IsButtonPressed( UserInteractiveDeviceButton.Primary ) )
			{
				m_map.RaiseMapItemClicked( m_map.m_mapClicked, m_map.m_iMouseOverMapItemLayer );
			}

			return false;
		}

		/// <summary>
		/// Gives the event to every series in ALLSERIES and decides which one, if any, gets the
		/// drag slot, idling the rest. A draggable Band that reacts stops the scan and outranks any
		/// series, even one found earlier. Otherwise the first reacting series is the candidate,
		/// and later reacting ones are collected so they can be idled. Returns true when any series
		/// reacted, even if all were then idled because another object kept the slot.
		/// </summary>
		private bool HandleSeriesDeviceButtonClicked( UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bOutside, ref bool bNoObjectSelected, List<SeriesBaseXY> ALLSERIES )
		{


			// Ensures dragging priority for "upper" series/bands
			List<SeriesBaseXY> dragableSeriesCandidates = new List<SeriesBaseXY>( ALLSERIES.Count );
			Band bandCandidate = null;
			SeriesBaseXY seriesCandidate = null;

			bool bReturn = false;
			for ( int n = 0; n < ALLSERIES.Count; n++ )
			{
				SeriesBaseXY serieBase = ALLSERIES[ n ];
				serieBase.HandleDeviceEvent( eventArguments, eventType, ModifierKeys.None, true, bOutside, false );
				if ( serieBase.m_interactionState != UserInteractiveObject.InteractionState.Idle )
				{
					bReturn = true;
					// A band with dragging disabled is treated as an ordinary series. Series after
					// the break never see the event.
					if ( bandCandidate == null && serieBase is Band && ( serieBase as Band ).m_bEnabledDragging )
					{
						bandCandidate = serieBase as Band;
						break; // Band has dragging priority. Break the loop.
					}
					else if ( seriesCandidate == null )
					{
						seriesCandidate = serieBase;
					}
					else if ( serieBase.m_interactionState != UserInteractiveObject.InteractionState.Idle )
					{
						dragableSeriesCandidates.Add( serieBase );
					}
				}
			}


			// A band takes a free slot or replaces a series that holds it; when some other kind of
			// object holds the slot, the band itself is idled. All other reacting series,
			// seriesCandidate included, are then idled. Example: series A reacts, then draggable
			// band B reacts while a cursor holds the slot, so B and A are both idled and the
			// cursor keeps dragging.
			if ( bandCandidate != null )
			{
				if ( bNoObjectSelected )
				{
					m_userInteraction.m_dragUserInteractionObject = bandCandidate;
					bNoObjectSelected = false;
				}
				else if ( m_userInteraction.m_dragUserInteractionObject != bandCandidate )
				{
					if ( m_userInteraction.m_dragUserInteractionObject is SeriesBaseXY )
					{
						SetInteractiveObjectToIdle( m_userInteraction.m_dragUserInteractionObject as SeriesBaseXY );
						m_userInteraction.m_dragUserInteractionObject = bandCandidate;
					}
					else
					{
						SetInteractiveObjectToIdle( bandCandidate );
					}
				}

				foreach ( SeriesBaseXY serieBase in dragableSeriesCandidates )
				{
					SetInteractiveObjectToIdle( serieBase );
				}

				if ( seriesCandidate != null )
				{
					SetInteractiveObjectToIdle( seriesCandidate );
				}
			}
			else if ( seriesCandidate != null )
			{
				// Without a band, the series candidate takes a free slot or replaces a series.
				// Against another object it takes over only when that object is Idle, or is
				// dragging unpinned, in which case that object is idled. A pinned drag or any
				// other state keeps the slot, and the candidate is idled. A ButtonUp over an Idle
				// holder also clears m_userInteractionObjectLatestDragged.
				if ( bNoObjectSelected )
				{
					m_userInteraction.m_dragUserInteractionObject = seriesCandidate;
					bNoObjectSelected = false;
				}
				else if ( m_userInteraction.m_dragUserInteractionObject != seriesCandidate )
				{
					if ( m_userInteraction.m_dragUserInteractionObject is SeriesBaseXY )
					{
						SetInteractiveObjectToIdle( m_userInteraction.m_dragUserInteractionObject as SeriesBaseXY );
						m_userInteraction.m_dragUserInteractionObject = seriesCandidate;
					}
					else if ( m_userInteraction.m_dragUserInteractionObject is UserInteractiveObject )
					{
						UserInteractiveObject _dragObject = ( m_userInteraction.m_dragUserInteractionObject as UserInteractiveObject );

						if ( _dragObject.m_interactionState == UserInteractiveObject.InteractionState.Idle )
						{
							if ( eventType == UserInteractiveDeviceEventType.ButtonUp )
							{
								m_userInteractionObjectLatestDragged = null;
							}
							m_userInteraction.m_dragUserInteractionObject = seriesCandidate;
						}
						else if ( _dragObject.m_interactionState == UserInteractiveObject.InteractionState.Drag )
						{
							if ( _dragObject.m_pinned == false )
							{
								SetInteractiveObjectToIdle( _dragObject );
								m_userInteraction.m_dragUserInteractionObject = seriesCandidate;
							}
							else
							{
								SetInteractiveObjectToIdle( seriesCandidate );
							}
						}
						else
						{
							SetInteractiveObjectToIdle( seriesCandidate );
						}
					}
					else
					{
						SetInteractiveObjectToIdle( seriesCandidate );
					}
				}

				foreach ( SeriesBaseXY serieBase in dragableSeriesCandidates )
				{
					SetInteractiveObjectToIdle( serieBase );
				}
			}
			else
			{
				// When no series reacted, the current holder is settled. An Idle holder only
				// clears the latest-dragged record on ButtonUp, and an unpinned drag is idled.
				// Otherwise the object in m_userInteractionObjectLatestDragged is idled when it
				// differs from the holder.
				UserInteractiveObject dragObject = m_userInteraction.m_dragUserInteractionObject as UserInteractiveObject;

				if ( dragObject != null )
				{

					if ( dragObject.m_interactionState == UserInteractiveObject.InteractionState.Idle )
					{
						if ( eventType == UserInteractiveDeviceEventType.ButtonUp )
						{
							m_userInteractionObjectLatestDragged = null;
						}
					}
					else if ( dragObject.m_interactionState == UserInteractiveObject.InteractionState.Drag )
					{

						if ( dragObject.m_pinned == false )
						{
							SetInteractiveObjectToIdle( dragObject );
						}
						else if ( dragObject != m_userInteractionObjectLatestDragged )
						{
							SetInteractiveObjectToIdle( m_userInteractionObjectLatestDragged as UserInteractiveObject );
						}
					}
					else if ( dragObject != m_userInteractionObjectLatestDragged )
					{
						SetInteractiveObjectToIdle( m_userInteractionObjectLatestDragged as UserInteractiveObject );
					}

				}
			}
			// True means at least one series reacted to this event, whichever object holds the
			// slot now.
			return bReturn;
		}

		#endregion
		#endregion
	}
}

/*
 * Routes a pointer button press on an XY view to the first chart element that claims it, or else
 * starts a zoom or a pan. DeviceButtonDown hit-tests elements in a fixed priority order, walking
 * most lists from last to first. It returns true as soon as HandleDeviceButtonDownAction or a
 * scroll-bar handler reports the press as taken. When nothing claims the press, the pressed button
 * and the Shift/Ctrl state choose a zoom at a point, a zoom-rectangle drag or a pan. The pan path
 * calls SetAxisMinMaxForPan so each axis records where the drag began, and StoreAxisMinMax copies
 * every axis's current range into its stored fields.
 */
using System;
using System.Collections.Generic;
using Arction.WinForms.Charting.Maps;
using Arction.WinForms.Charting.SeriesXY;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.Fills;
using Arction.WinForms.Charting.Colormaps;
using Arction.WinForms.Charting.VectorGraphics;
using Arction.DirectX;
using Arction.RenderingDefinitions;
using Arction.RenderingDefinitions.Displayspace;
using Arction.WinForms.Charting.Views.ViewXY3D;
using Arction.WinForms.Charting.Fits;
using Arction.WinForms.Charting.Titles;
using Arction.WinForms.Charting.EventMarkers;
using Arction.WinForms.Charting.TypeConverters;
using Arction.WinForms.Charting.Annotations;
using Arction.WinForms.Charting.PaletteColors;

using Axis = Arction.WinForms.Charting.Axes.AxisX;

namespace Arction.WinForms.Charting.Views.ViewXY
{
	#region ViewXY

	public partial class ViewXY : View2D
	{
		#region Helper methods for translating coordinates, dimensions, etc.

		/// <summary>Sets axis start values from the mouse coordinates.</summary>
		internal void SetAxisMinMaxForPan(int x , int y , bool bMouseUp = false)
		{
			// The chart reference is optional here: without it the pointer position is not
			// recorded, but the axes below still get their pan start values.
			if(m_a2DChart != null)
			{
				// One method serves both ends of a drag: with bMouseUp the position goes to the
				// chart's mouse-up fields, otherwise it becomes the mouse-down coordinate.
				if(bMouseUp)
				{
					// Store mouse down/up pixel coordinates to class member variable.
					m_a2DChart.m_iMouseUpX = x;
					m_a2DChart.m_iMouseUpY = y;
				}
				else
				{
					// Store mouse down/up pixel coordinates to class member variable.
					m_a2DChart.m_pntMouseDownCoord = new Double2(x , y);
				}
			}

			// A null axis list is swapped for an empty one, so the loop simply runs zero times
			// instead of throwing.
			foreach(AxisX i in m_listXAxes ?? new List<AxisX>())
			{
				// Every axis receives the same pixel point, and each axis works out its own pan
				// start values from it.
				i.SetPanStartValues(this , x , y);
			}

			foreach(AxisY i in m_listYAxes ?? new List<AxisY>())
			{
				i.SetPanStartValues(this , x , y);
			}
		}

		/// <summary>Sets axis MIN/MAX values to class member variables.</summary>
		internal void StoreAxisMinMax()
		{
			// Snapshots the live range of every X and Y axis into the stored fields, so a later
			// step can compare with or restore it; null lists are skipped via an empty list.
			foreach(AxisX i in m_listXAxes ?? new List<AxisX>())
			{
				i.m_dStoredMinimum = i.m_dMinimum;
				i.m_dStoredMaximum = i.m_dMaximum;
			}

			foreach(AxisY i in m_listYAxes ?? new List<AxisY>())
			{
				i.m_dStoredMinimum = i.m_dMinimum;
				i.m_dStoredMaximum = i.m_dMaximum;
			}
		}

		#endregion

		#region DeviceButtonDown ------------------------------------------------------------------------

		/// <summary> Chart device button down event.
		/// This method covers all button down events relating to all sub objects such as series, axes, legends etc.
		/// </summary>
		/// <param name="eventArguments">User Interactive Device event arguments.</param>
		/// <param name="eventType">User Interactive Device event type.</param>
		protected override bool DeviceButtonDown(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
		{
			// Without a chart there is nothing to hit-test, so the press is reported as not
			// handled.
			if(m_a2DChart == null)
				return false;

			// Cascade.
			base.DeviceButtonDown(eventArguments, eventType, chart);

			// Reset flags.
			bool bOutsideGraph = !m_bUserInteractiveDeviceIsOverGraph;
			// These per-press states are cleared before any hit test, so nothing from the previous
			// press carries over into this one.
			qqflr = false;
			qqfkz.m_bValid = false;

			//  Click on static title.
			if(m_a2DChart.m_title != null && m_a2DChart.m_title.m_bVisible && m_a2DChart.m_title.m_bUserInteraction)
			{
				// The chart title is tested first, so a click on it wins over every element tested
				// below.
				if(HandleDeviceButtonDownAction(eventArguments, bOutsideGraph, m_a2DChart.m_title))
					return true;
			}

			//  Handle horizontal scroll bars.
			bool bHorizontalScrollBarHandled = HandleHorizontalScrollBarsDeviceButtonDown(eventArguments, eventType, bOutsideGraph);

			// Handle vertical scroll bars.
			bool bVerticalScrollBarHandled = HandleVerticalScrollBarsDeviceButtonDown(eventArguments, eventType, bOutsideGraph);
			// Both scroll-bar handlers always run, even when the first one already took the press,
			// and only then does either result end the method.
			if(bHorizontalScrollBarHandled || bVerticalScrollBarHandled)
				return true;

			//  Click inside/over legend box.
			Double2 mouseCoord = m_a2DChart.m_pntMouseCoord;
			// The stored pointer position is truncated to whole pixels; the legend, zoom and pan
			// bounds tests below all use these integers.
			int mouseXcoord = (int)mouseCoord.X;
			int mouseYcoord = (int)mouseCoord.Y;
			if(m_listLegendBoxes != null)
			{
				// Legends are walked from the last to the first, so one added later, and
				// presumably drawn on top, gets the press first.
				for(int i = m_listLegendBoxes.Count - 1; i >= 0; i--)
				{
					LegendBoxXY legend = m_listLegendBoxes[i];
					if(legend != null && legend.m_bVisible && legend.m_bUserInteraction)
					{
						// The bounds test is inclusive on all four edges, so a pixel on the right
						// or bottom border still counts as inside.
						if(mouseXcoord >= legend.m_rectLegend.X && mouseXcoord <= legend.m_rectLegend.Right
							&& mouseYcoord >= legend.m_rectLegend.Y && mouseYcoord <= legend.m_rectLegend.Bottom)
						{
							List<SeriesBaseXY> l2DSeries = GetAll2DSeries();
							// The pointed item and the hovered content are cleared before the rows
							// are tested again, so nothing left over from an earlier move is kept.
							legend.m_pointedLegendBoxObject = null;
							legend.m_pointedMouseOverContent = null;

							if(legend.m_bShowCheckboxes)
							{
								foreach(LegendBoxObject legendItem in l2DSeries)
								{
									// In checkbox mode each series row is tested as a checkbox
									// description; the first row that reacts takes the press and
									// ends the method.
									if(legendItem.MouseMoveCheckboxDescription(mouseXcoord, mouseYcoord, legend, this))
										return true;//don't break.
								}
							}
							else
							{
								foreach(LegendBoxObject legendItem in l2DSeries)
								{
									if(legendItem.MouseMoveSimpleDescription(mouseXcoord, mouseYcoord, legend, this))
										return true;//don't break.
								}
							}
						}

						//  Handle horizontal scroll bars.
						bool bLegendScrollBarHandled = HandleDeviceButtonDownOnLegendBoxScrollBars(legend, eventArguments, eventType, bOutsideGraph);
						// The legend's scroll bars and its generic click are tried for every
						// visible interactive legend, including when the pointer is outside its
						// rectangle.
						if(bLegendScrollBarHandled)
							return true;

						//  Generic item click.
						if(HandleDeviceButtonDownAction(eventArguments, bOutsideGraph, legend))
							return true;
					}
				}
			}

			//  Click on annotations below data.
			int iAnnotations = m_a2DChart.m_listAnnotations.Count;
			// While a zoom is in progress annotations ignore presses. This first pass takes only
			// annotations with neither m_bBehind nor m_bRenderBehindAxes set.
			if(m_userInteractiveAction != UserInteractiveAction.Zooming && iAnnotations > 0)
			{
				for(int i = iAnnotations - 1; i >= 0; i--)
				{
					AnnotationXY a = m_a2DChart.m_listAnnotations[i];
					if(a.m_bVisible && !a.m_bBehind && !a.m_bRenderBehindAxes)
					{
						if(HandleDeviceButtonDownAction(eventArguments, bOutsideGraph, a))
							return true;
					}
				}
			}

			// Click on behind series titles.
			int nBehindTitles = m_listBackSeriesTitles.Count;
			if(0 < nBehindTitles)
			{
				for(int t = nBehindTitles - 1; t >= 0; t--)
				{
					// Entries without a related title are skipped; the rest are tried from last to
					// first, so the topmost title gets the press first.
					if(null != m_listBackSeriesTitles[t].m_titleRelated)
					{
						TitleBase title = m_listBackSeriesTitles[t].m_titleRelated as TitleBase;
						if(HandleDeviceButtonDownAction(eventArguments, bOutsideGraph, title))
							return true;
					}
				}
			}

			//  Click on batch drawned behind titles.
			int nBatchBehindTitles = qqfla.Count;
			if(0 < nBatchBehindTitles)
			{
				for(int t = nBatchBehindTitles - 1; t >= 0; t--)
				{
					if(null != qqfla[t].m_titleRelated)
					{
						TitleBase title = qqfla[t].m_titleRelated as TitleBase;
						if(HandleDeviceButtonDownAction(eventArguments, bOutsideGraph, title))
							return true;
					}
				}
			}

			//  Click on batch drawned front titles.
			int nBatchFrontTitles = qqfld.Count;
			if(0 < nBatchFrontTitles)
			{
				for(int t = nBatchFrontTitles - 1; t >= 0; t--)
				{
					if(null != qqfld[t].m_titleRelated)
					{
						TitleBase title = qqfld[t].m_titleRelated as TitleBase;
						if(HandleDeviceButtonDownAction(eventArguments, bOutsideGraph, title))
							return true;
					}
				}
			}

			//  Click on Y axes titles and units.
			int nYaxes = m_listYAxes == null ? 0 : m_listYAxes.Count;
			// For Y axes, all titles are tested before any units label, and hidden axes are
			// skipped for both.
			if(nYaxes > 0)
			{
				for(int i = nYaxes - 1; i >= 0; i--)
				{
					if(m_listYAxes[i] != null && m_listYAxes[i].m_bVisible)
					{
						if(m_listYAxes[i].m_title != null)
						{
							TitleBase title = m_listYAxes[i].m_title;
							if(title.m_bVisible && title.m_bUserInteraction)
							{
								if(HandleDeviceButtonDownAction(eventArguments, bOutsideGraph, title))
									return true;
							}
						}
					}
				}

				for(int i = nYaxes - 1; i >= 0; i--)
				{
					if(m_listYAxes[i] != null && m_listYAxes[i].m_bVisible)
					{
						if(m_listYAxes[i].m_units != null)
						{
							TitleBase units = m_listYAxes[i].m_units;
							if(units.m_bVisible && units.m_bUserInteraction)
							{
								if(HandleDeviceButtonDownAction(eventArguments, bOutsideGraph, units))
									return true;
							}
						}
					}
				}
			}

			//  Click on X axes titles and units.
			int nXaxes = m_listXAxes == null ? 0 : m_listXAxes.Count;
			// X axis titles and units follow the same two-pass order as the Y axes, but they are
			// tested after them.
			if(nXaxes > 0)
			{
				for(int i = nXaxes - 1; i >= 0; i--)
				{
					if(m_listXAxes[i] != null && m_listXAxes[i].m_bVisible)
					{
						if(m_listXAxes[i].m_title != null)
						{
							TitleBase title = m_listXAxes[i].m_title;
							if(title.m_bVisible && title.m_bUserInteraction)
							{
								if(HandleDeviceButtonDownAction(eventArguments, bOutsideGraph, title))
									return true;
							}
						}
					}
				}

				for(int i = nXaxes - 1; i >= 0; i--)
				{
					if(m_listXAxes[i] != null && m_listXAxes[i].m_bVisible)
					{
						if(m_listXAxes[i].m_units != null)
						{
							TitleBase units = m_listXAxes[i].m_units;
							if(units.m_bVisible && units.m_bUserInteraction)
							{
								if(HandleDeviceButtonDownAction(eventArguments, bOutsideGraph, units))
									return true;
							}
						}
					}
				}
			}
				
			//  Click on annotation above data.
			if(m_userInteractiveAction != UserInteractiveAction.Zooming && iAnnotations > 0)
			{
				for(int i = iAnnotations - 1; i >= 0; i--)
				{
					AnnotationXY a = m_a2DChart.m_listAnnotations[i];
					// This second pass takes annotations where exactly one of m_bBehind and
					// m_bRenderBehindAxes is set. The last pass takes those with both set, so each
					// visible annotation is tested once.
					if(a.m_bVisible && (a.m_bBehind ^ a.m_bRenderBehindAxes))
					{
						if(HandleDeviceButtonDownAction(eventArguments, bOutsideGraph, a))
							return true;
					}
				}
			}

			//  Click on line drawn behind... cursor lines.
			int nCursors = m_listCursors == null ? 0 : m_listCursors.Count;
			// Cursors with m_bBehind false are tested before any series. Those with m_bBehind true
			// are tested only after the series, and in list order rather than in reverse.
			for(int cursor = 0; cursor < nCursors; cursor++)
			{
				if(!m_listCursors[cursor].m_bBehind)
				{
					if(HandleDeviceButtonDownAction(eventArguments, bOutsideGraph, m_listCursors[cursor]))
						return true;
				}
			}

			//  Click on chart event marker.
			int nChartEventMarkers = m_listChartEventMarkers == null ? 0 : m_listChartEventMarkers.Count;
			// For each marker, the marker itself is tested before its label, and the label takes
			// part only while it is visible.
			for(int i = nChartEventMarkers - 1; i >= 0; i--)
			{
				if(HandleDeviceButtonDownAction(eventArguments, bOutsideGraph, m_listChartEventMarkers[i]))
					return true;

				if(m_listChartEventMarkers[i].m_label != null
					&& m_listChartEventMarkers[i].m_label.m_bVisible
					&& HandleDeviceButtonDownAction(eventArguments, bOutsideGraph, m_listChartEventMarkers[i].m_label))
				{
					return true;
				}
			}

			//  Click on Series.
			List<SeriesBaseXY> l2DSeriesUnderCursor = GetSeriesUnderCursor();
			foreach(SeriesBaseXY s in l2DSeriesUnderCursor)
			{
				IList<SeriesEventMarker> seriesEventMarkers = null;
				if(s is BlockSeriesBase)
				{
					seriesEventMarkers = (s as BlockSeriesBase).m_listSeriesEventMarkers;
				}
				else if(s is PointLineSeriesBase)
				{
					seriesEventMarkers = (s as PointLineSeriesBase).m_listSeriesEventMarkers;
				}
				else if(s is StockSeries)
				{
					seriesEventMarkers = (s as StockSeries).m_listSeriesEventMarkers;
				}
				else if(s is HighLowSeriesBase)
				{
					seriesEventMarkers = (s as HighLowSeriesBase).m_listSeriesEventMarkers;
				}

				if(seriesEventMarkers != null)
				{
					for(int iSeriesMarker = seriesEventMarkers.Count - 1; iSeriesMarker >= 0; --iSeriesMarker)
					{
						if(HandleDeviceButtonDownAction(eventArguments , bOutsideGraph, seriesEventMarkers[iSeriesMarker]))
							return true;

						if(seriesEventMarkers[iSeriesMarker].m_label != null
							&& seriesEventMarkers[iSeriesMarker].m_label.m_bVisible
							&& HandleDeviceButtonDownAction(eventArguments , bOutsideGraph, seriesEventMarkers[iSeriesMarker].m_label))
						{
							return true;
						}
					}
				}
			}

			// Each axis has its user opacity reset to zero before its own hit test. The loop stops
			// at the first axis that takes the press, so later axes keep their value.
			foreach(AxisY axisY in m_listYAxes ?? new List<AxisY>())
			{
				axisY.m_nUserOpacity = 0;
				if(HandleDeviceButtonDownAction(eventArguments, bOutsideGraph, axisY))
					return true;
			}
			foreach(AxisX axisX in m_listXAxes ?? new List<AxisX>())
			{
				axisX.m_nUserOpacity = 0;
				if(HandleDeviceButtonDownAction(eventArguments, bOutsideGraph, axisX))
					return true;
			}

			// Every series under the cursor is offered the press in turn, and the results below
			// decide which series keeps the interaction.
			bool b2DSeriesInteract = false;
			List<SeriesBaseXY> interactive2DSeriesList = new List<SeriesBaseXY>(l2DSeriesUnderCursor.Count);
			Band selectedBand = null;
			SeriesBaseXY selectedSeries = null;
			foreach(SeriesBaseXY serie in l2DSeriesUnderCursor)
			{
				if(HandleDeviceButtonDownAction(eventArguments, bOutsideGraph, serie))
				{
					b2DSeriesInteract = true;
					//prioritize band.
					if(selectedBand == null && serie is Band && (serie as Band).m_bCanCreateBandHandle && serie.m_state != UserInteractiveObject.InteractionState.Idle)
					{
						selectedBand = serie as Band;
						break;
					}
					//std.
					if(selectedSeries == null)
						selectedSeries = serie;
					// A series that has entered the Selecting state is passed to the chart
					// manager, when there is one, which can then react to the pointer selection.
					if(serie.m_state == UserInteractiveObject.InteractionState.Selecting
						&& m_a2DChart.m_chartManager != null)
					{
						m_a2DChart.m_chartManager.OnSeriesPointerSelecting(m_a2DChart, this, serie);
					}
					if(serie != selectedSeries && serie != selectedBand)
						interactive2DSeriesList.Add(serie);
				}
			}

			// Only one series may stay active: every other series under the cursor is put back to
			// Idle, the band's rivals here and the first series' rivals below.
			if(selectedBand != null)
			{
				//set others to idle
				foreach(SeriesBaseXY serie in l2DSeriesUnderCursor)
				{
					if(serie != selectedBand)
						SetInteractiveObjectToIdle(serie);
				}
				return true;
			}
			else if(selectedSeries != null)
			{
				//set others to idle
				foreach(SeriesBaseXY serie in l2DSeriesUnderCursor)
				{
					if(serie != selectedSeries)
						SetInteractiveObjectToIdle(serie);
				}
				return true;
			}
			else if(b2DSeriesInteract)
			{
				// Some series took the press without a single winner being picked, yet the press
				// is still counted as handled.
				return true;
			}

			// While the editor still holds a selected series, the press is consumed here and
			// cannot start a zoom or a pan.
			if(m_chartEditor.m_selectedObject is SeriesBaseXY)
			{
				return true;
			}

			//  Click on line drawn in front series... cursor lines.
			for(int cursor = 0; cursor < nCursors; cursor++)
			{
				if(m_listCursors[cursor].m_bBehind)//Behind was drawn before so draw front.
				{
					if(HandleDeviceButtonDownAction(eventArguments, bOutsideGraph, m_listCursors[cursor]))
						return true;
				}
			}

			//  Click on annotation below data.
			if(m_userInteractiveAction != UserInteractiveAction.Zooming && iAnnotations > 0)
			{
				for(int i = iAnnotations - 1; i >= 0; i--)
				{
					AnnotationXY a = m_a2DChart.m_listAnnotations[i];
					// This last pass takes annotations with both flags set, so they receive
					// presses only after the series and the front cursors.
					if(a.m_bVisible && a.m_bBehind && a.m_bRenderBehindAxes)
					{
						if(HandleDeviceButtonDownAction(eventArguments, bOutsideGraph, a))
							return true;
					}
				}
			}

			// Any aspect-ratio setting other than Off makes the Shift/Ctrl zoom act on both axes
			// at once, whichever key is pressed.
			bool bZoomRectangle = AspectRatio.Off != m_zoomPanOptions.m_aspectRatio.m_aspectRatio;
			bool bLeft = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Primary);
			bool bMiddle = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Tertiary);
			bool bRight = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Secondary);
			// A modifier counts only when the zoom options enable it; with Shift disabled, holding
			// Shift behaves like no modifier.
			bool bShiftDown = m_zoomPanOptions.m_bShiftEnabled && (m_a2DChart.GetModifierKeys() & ModifierKeys.Shift) != 0;
			bool bCtrlDown = m_zoomPanOptions.m_bCtrlEnabled && (m_a2DChart.GetModifierKeys() & ModifierKeys.Control) != 0;

			LogDeviceDown(eventArguments);

			//  Select the picked map item.
			if(m_map != null && m_map.m_pickedItem != null && bLeft)
			{
				// Choosing a map item does not end the method, so the same press can still go on
				// to start a zoom or a pan.
				m_map.SetSelectedItem(m_map.m_pickedItem, m_map.m_iMouseOverMapItemLayer);
			}

			//  Zoom rectangle.
			if((bRight || bLeft) && (bShiftDown || bCtrlDown))
			{
				m_chartEditor.m_selectedObject = null;
				// The press must be strictly inside the plot margins; a pixel lying exactly on a
				// margin edge does not trigger this zoom.
				if(mouseXcoord > m_iMarginLeft && mouseXcoord < m_a2DChart.m_iChartWidth - m_iMarginRight
					&& mouseYcoord > m_iMarginTop && mouseYcoord < m_a2DChart.m_iChartHeight - m_iMarginBottom)
				{
					bool bHorizontal = false;
					bool bVertical = false;

					if(bZoomRectangle)
					{
						bHorizontal = true;
						bVertical = true;
					}
					// Shift enables horizontal zoom and Ctrl vertical zoom; pressing both, or a
					// non-Off aspect ratio, zooms both axes.
					if(bShiftDown)
						bHorizontal = true;
					if(bCtrlDown)
						bVertical = true;
                	if(bHorizontal || bVertical)
                	{
						m_userInteractiveAction = UserInteractiveAction.Zooming;
						
						// The primary button uses the zoom factor and the secondary button its
						// reciprocal, so a factor of 2 gives 0.5 for the right button.
						ZoomAtPoint(m_pnMouseDownCoord, bLeft ? m_zoomPanOptions.m_dZoomFactor : 1.0 / m_zoomPanOptions.m_dZoomFactor, bHorizontal, bVertical, false, false);
						
						m_rectZoomRectangle = RectangleRD.Empty;
						m_rectZoomRectanglePrevious = RectangleRD.Empty;
						return true;
					}
                }
			}
			
			//  Zoom amount.
			if(((m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction.Zoom && bLeft)
				|| (m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction.Zoom && bMiddle)
				|| (m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction.Zoom && bRight)))
			{
				m_chartEditor.m_selectedObject = null;

				// Unlike the zoom and pan tests, this test is inclusive on the left and top
				// margins, so x equal to m_iMarginLeft is accepted here.
				if(mouseXcoord >= m_iMarginLeft && mouseXcoord < m_a2DChart.m_iChartWidth - m_iMarginRight
					&& mouseYcoord >= m_iMarginTop && mouseYcoord < m_a2DChart.m_iChartHeight - m_iMarginBottom)
				{
					bool bZoomEnabled = true;
					if(m_a2DChart.m_zoomAnnotation != null)
					{
						AnnotationXY ann = m_a2DChart.m_zoomAnnotation;
						//Ensure that mouse over annotation
						ann.m_bUserInteraction = true;
						// Interaction on the zoom annotation is switched on only for this hit test
						// and then switched back off, with its pointed state cleared. If the press
						// lands on the annotation, no new zoom starts.
						bool b = HandleDeviceButtonDownAction(eventArguments, bOutsideGraph, ann);
						if(b)
							bZoomEnabled = false;
						ann.m_bUserInteraction = false;
						ann.m_bPointed = false;
						ann.m_pointedPart = AnnotationBase.PointedPart.None;
					}
					
					if(bZoomEnabled)
					{
						SetChartCursor(MouseCursors.Cross);
						m_userInteractiveAction = UserInteractiveAction.Zooming;
					}
					
					// Whether or not a zoom starts, the zoom rectangles are reset and the press
					// counts as handled.
					m_rectZoomRectangle = RectangleRD.Empty;
					m_rectZoomRectanglePrevious = RectangleRD.Empty;
					return true;
				}
			}

			//  Pan.
			if(((m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction.Pan && bLeft)
				|| (m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction.Pan && bMiddle)
				|| (m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction.Pan && bRight)))
			{
				m_chartEditor.m_selectedObject = null;

				if(mouseXcoord > m_iMarginLeft && mouseXcoord < m_a2DChart.m_iChartWidth - m_iMarginRight
					&& mouseYcoord > m_iMarginTop && mouseYcoord < m_a2DChart.m_iChartHeight - m_iMarginBottom)
				{
					// The start point is kept both here and, through SetAxisMinMaxForPan, in the
					// chart and on each axis, so the pan can later be measured from it.
					m_pointPanStart = new PointInt(mouseXcoord, mouseYcoord);
					//Saves the Min/Max of each axis.
					SetAxisMinMaxForPan(mouseXcoord, mouseYcoord);
					m_userInteractiveAction = UserInteractiveAction.Panning;
					if(m_map != null)
					{
						// A map, when there is one, is given the same start point so that it can
						// follow the pan.
						m_map.DeviceButtonDown(m_pointPanStart);
					}
					return true;
				}
			}

			// No element claimed the press and no zoom or pan started, so the caller learns that
			// the press went unhandled.
			return false;
		}

		#endregion ------------------------------------------------------------

	}
	#endregion
}

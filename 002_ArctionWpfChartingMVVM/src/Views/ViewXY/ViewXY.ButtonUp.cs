/*
 * Handles the release of a pointing-device button over an XY view by offering the event to the
 * chart's interactive elements in a fixed order and reporting whether any of them took it. The
 * order runs from the view title, scroll bars and legend boxes through annotations, other related
 * titles and axis titles and units, then, when svtcy is 0, to front cursors, axes, event markers,
 * series, behind cursors and annotations. Two ref flags run through every handler: assignIdle
 * stays true until some element claims the event, and objectFound records that an element was hit.
 * xmidx.hqqbf holds the element that currently owns the interaction, and xmifm holds an object
 * that can be dropped onto an axis or handed to the chart manager. When svtcy equals upnbc.sxste
 * the method completes a rectangle zoom instead, and when it equals upnbc.sxsti it calls
 * m_map.srdhk; both branches put svtcy back to upnbc.sxstc.
 */
using System;
using System.Collections.Generic;
using Arction.RenderingEngine;
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.Annotations;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.EventMarkers;
using Arction.Wpf.ChartingMVVM.SeriesXY;
using Arction.Wpf.ChartingMVVM.Titles;

namespace Arction.Wpf.ChartingMVVM.Views.ViewXY
{
	#region ViewXY

	/// <summary>
	/// XY graph view.
	/// Allows super-fast data visualization in XY graph.
	/// </summary>
	public partial class ViewXY: View2D
	{
		#region Private handleDeviceButtonUp.

		/// <summary>
		/// Handle device button up events.
		/// </summary>
		/// <param name="eventArguments">Event arguments.</param>
		/// <param name="eventType">Event Type.</param>
		/// <param name="chart">Chart instance which received button up event.</param>
		/// <returns>True if event was processed by this object.</returns>
		protected override bool DeviceButtonUp(
			UserInteractiveDeviceEventArgs eventArguments,
			UserInteractiveDeviceEventType eventType,
			LightningChart chart)
		{
			// The title, the mouse position, the annotation list and the chart manager are all
			// read from xmhzi, so without it nothing can be processed and the event is reported as
			// not handled.
			if (xmhzi == null)return false;

			// The field is true when the device is over the graph, so overChart holds the inverse
			// of its own name: the "outside graph" flag that every handler below takes.
			bool overChart = !m_bUserInteractiveDeviceIsOverGraph;
			// Stays true until a handler claims the event; a later hit that finds it false sets
			// its own object idle instead of taking ownership, as the axis loop below shows.
			bool assignIdle = true;
			// Set by any handler that hits its object; once true in the svtcy == 0 path, the
			// method returns true early.
			bool objectFound = false;

			// Titles and legend boxes are only offered when svtcy is not upnbc.sxste, so a pending
			// rectangle zoom goes straight to the zoom branch at the end.
			if (svtcy != upnbc.sxste)
			{
				//Handle view's title.
				if (xmhzi.m_title != null)
				{
					if (xmhzi.m_title.m_bVisible &&
						xmhzi.m_title.m_bUserInteraction)
					{
						HandleDeviceButtonUpAction(eventArguments, eventType, overChart, ref assignIdle, ref objectFound, xmhzi.m_title);
					}
				}
			}//End: Handle view's title

			// Update scroll bars of each axes.
			HandleHorizontalScrollBarsDeviceButtonUp(eventArguments, eventType, overChart, ref assignIdle, ref objectFound);
			// Scroll bars of both axis directions are handled for every state of svtcy, before any
			// hit test that uses the mouse position.
			HandleVerticalScrollBarsDeviceButtonUp(eventArguments, eventType, overChart, ref assignIdle, ref objectFound);

			//Find mouse over point.
			Double2 v2MouseOverOrgScreen = xmhzi.rdxmb;
			// The cast truncates toward zero, so a position of 120.7 becomes pixel 120; the same
			// integers serve the legend hit test, the zoom rectangle and the drop point.
			int pixelmouse_x = (int)v2MouseOverOrgScreen.X;
			int pixelmouse_y = (int)v2MouseOverOrgScreen.Y;

			if (svtcy != upnbc.sxste)
			{
				//olegendbox
				if (m_listLegendBoxes != null && 0 < m_listLegendBoxes.Count)
				{
					// Legend boxes are tried from last to first.
					for (int ilegend = m_listLegendBoxes.Count - 1; 0 <= ilegend; ilegend--)
					{
						LegendBoxXY legend = m_listLegendBoxes[ilegend];
						if (legend != null && legend.m_bVisible && legend.m_bUserInteraction)
						{
							// The test is inclusive on all four edges: with xmicn at X = 10 and
							// Right = 60, a pointer at x = 60 still counts as inside.
							if (pixelmouse_x >= legend.xmicn.X &&
								pixelmouse_x <= legend.xmicn.Right &&
								pixelmouse_y >= legend.xmicn.Y &&
								pixelmouse_y <= legend.xmicn.Bottom)
							{
								var listSeries = GetAll2DSeries();
								// Both are cleared before asking the series, so a non-null xmicr
								// after capua can only come from this release.
								legend.xmics = null;
								legend.xmicr = null;

								if (legend.m_bShowCheckboxes)
								{
									foreach (SeriesBaseXY cSeries in listSeries)
									{
										// The first series whose capua reports a hit ends the
										// whole method with true; if capua also set xmicr, the
										// series visibility is flipped and written with
										// SetCurrentValue, which changes the WPF property value
										// without replacing an existing binding.
										if(((LegendBoxObject)cSeries).capua(pixelmouse_x,pixelmouse_y,legend,this))
										{
											if(legend.xmicr != null)
											{
												cSeries.m_bVisible = !cSeries.m_bVisible;
												cSeries.SetCurrentValue(SeriesBaseXY.VisibleProperty, cSeries.m_bVisible);
											}
											if (cSeries is Arction.Wpf.ChartingMVVM.SeriesXY.BarSeries)
												this.bkiyz();
											// Draw data is freed for the clicked series, whether
											// or not its visibility changed.
											cSeries.FreeDrawData(false);
											return true;
										}
									} // foreach (SeriesBaseXY cSeries in listSeries)
								}
								else
								{
									// Without checkboxes, capub is asked only when
									// m_bMoveFromSeriesTitle is false, and its first hit ends the
									// method with true.
									if (!legend.m_bMoveFromSeriesTitle)
									{
										foreach (SeriesBaseXY cSeries in listSeries)
										{
											if(((LegendBoxObject)cSeries).capub(pixelmouse_x,pixelmouse_y,legend,this))
												return true;
										}
									}
								}
							}

							// Scroll bars and the legend title are handled for every visible
							// interactive legend, even when the pointer missed the legend
							// rectangle.
							HandleDeviceButtonUpOnLegendBoxScrollBars(legend, eventArguments, eventType, overChart, ref assignIdle, ref objectFound);

							//Handle legend's title.
							HandleDeviceButtonUpAction(eventArguments, eventType, overChart, ref assignIdle, ref objectFound, legend);
						}
					}
				}
			}

			int nAf;
			// The non-short-circuit & evaluates both sides, so nAf is always assigned and can be
			// reused by the later annotation passes even when svtcy is not 0. This first pass
			// takes annotations with behind false and renderBehindAxes false.
			if ((svtcy == 0) & ((nAf = this.xmhzi.rdxqw.Count) > 0))
				this.handleAnnotationsButtonUp(eventArguments, eventType, overChart, ref assignIdle, ref objectFound, nAf, false, false);
			// The related titles of xmieb, xmigb and xmige are each offered from last to first,
			// only while svtcy is not upnbc.sxste.
			int nAg = this.xmieb.Count;
			if (svtcy != View2D.upnbc.sxste && 0 < nAg) 
			{
				for (int i = nAg - 1; 0 <= i; i--)
				{
					if (xmieb[i].m_titleRelated != null)
					{
						HandleDeviceButtonUpAction(eventArguments, eventType, overChart, ref assignIdle, ref objectFound, xmieb[i].m_titleRelated as TitleBase);
					}
				}
			}
			int nAh = this.xmigb.Count;
			if (svtcy != View2D.upnbc.sxste && 0 < nAh)
			{
				for (int i = nAh - 1; 0 <= i; i--)
				{
					if (xmigb[i].m_titleRelated != null)
					{
						HandleDeviceButtonUpAction(eventArguments, eventType, overChart, ref assignIdle, ref objectFound, xmigb[i].m_titleRelated as TitleBase);
					}
				}
			}
			int nAi = this.xmige.Count;
			if (svtcy != View2D.upnbc.sxste && 0 < nAi)
			{
				for (int i = nAi - 1; 0 <= i; i--)
				{
					if (xmige[i].m_titleRelated != null)
					{
						HandleDeviceButtonUpAction(eventArguments, eventType, overChart, ref assignIdle, ref objectFound, xmige[i].m_titleRelated as TitleBase);
					}
				}
			}


			//yaxis.
			int nYAxisCount = (m_listYAxes != null ? m_listYAxes.Count : 0);
			// A null m_listYAxes gives a count of 0, so the block is skipped; null or hidden axes
			// are passed over, and all Y titles are handled before any Y units.
			if (svtcy != View2D.upnbc.sxste && 0 < nYAxisCount)
			{
				for (int i = nYAxisCount - 1; i >= 0; i--)
				{
					if (m_listYAxes[i] != null && m_listYAxes[i].m_bVisible && m_listYAxes[i].m_title != null)
					{
						TitleBase title = m_listYAxes[i].m_title;

						if (title.m_bVisible && title.m_bUserInteraction)
						{
							HandleDeviceButtonUpAction(eventArguments, eventType, overChart, ref assignIdle, ref objectFound, title);
						}
					}
				}

				for (int i = nYAxisCount - 1; i >= 0; i--)
				{
					if (m_listYAxes[i] != null && m_listYAxes[i].m_bVisible && m_listYAxes[i].m_units != null)
					{
						TitleBase title = m_listYAxes[i].m_units;

						if (title.m_bVisible && title.m_bUserInteraction)
						{
							HandleDeviceButtonUpAction(eventArguments, eventType, overChart, ref assignIdle, ref objectFound, title);
						}
					}
				}
			}
			//xaxis.
			int nXAxisCount = (m_listXAxes != null ? m_listXAxes.Count : 0);
			// X axes follow the same rules after the Y axes, titles before units.
			if (svtcy != View2D.upnbc.sxste && nXAxisCount > 0)
			{
				for (int i = nXAxisCount - 1; 0 <= i; i--)
				{
					if (m_listXAxes[i] != null && m_listXAxes[i].m_bVisible && m_listXAxes[i].m_title != null)
					{
						TitleBase title = m_listXAxes[i].m_title;

						if (title.m_bVisible && title.m_bUserInteraction)
						{
							HandleDeviceButtonUpAction(eventArguments, eventType, overChart, ref assignIdle, ref objectFound, title);
						}
					}
				}

				for (int i = nXAxisCount - 1; 0 <= i; i--)
				{
					if (m_listXAxes[i] != null && m_listXAxes[i].m_bVisible && m_listXAxes[i].m_units != null)
					{
						TitleBase title = m_listXAxes[i].m_units;

						if (title.m_bVisible && title.m_bUserInteraction)
						{
							HandleDeviceButtonUpAction(eventArguments, eventType, overChart, ref assignIdle, ref objectFound, title);
						}
					}
				}
			}

			// Only this state reaches cursors, axes, markers and series; a nonzero svtcy other
			// than sxste or sxsti skips every branch below and just returns objectFound.
			if (svtcy == 0)
			{
				// Annotations(Behind).
				this.handleAnnotationsButtonUp(eventArguments, eventType, overChart, ref assignIdle, ref objectFound, nAf, false, true);

				// Cursors in front.
				int nCursorCount = (this.m_listCursors != null ? m_listCursors.Count : 0);
				if (0 < nCursorCount)
				{
					for (int i = 0; i < nCursorCount; i++)
					{
						// Front cursors are offered in list order, from first to last.
						if (!m_listCursors[i].m_bBehind)
						{
							HandleDeviceButtonUpAction(eventArguments, eventType, overChart, ref assignIdle, ref objectFound, m_listCursors[i]);
						}
					}
				}

				// A held object with dragging disabled is dropped, so the plain axis path below
				// runs instead of the drop path.
				if(this.xmifm != null && this.xmifm.m_bDisableDragging)
					xmifm = null;

				// set list of series and axes
				List<SeriesBaseXY> listSeries = this.bkizh();
				// Y axes are added before X axes, so for a Y axis the index i used below equals
				// its index in m_listYAxes.
				List<AxisXYBase> listAxes = new List<AxisXYBase>(20);
				listAxes.AddRange(this.m_listYAxes);
				listAxes.AddRange(this.m_listXAxes);

				if (this.xmifm == null)
				{
					//Handle axes.
					for (int i = 0; i < listAxes.Count; i++)
					{
						AxisXYBase cAxis = listAxes[i];
						if (cAxis != null && cAxis.m_bVisible)
						{
							// An axis that already owns the interaction marks the event as found
							// before its own hit test.
							objectFound |= ReferenceEquals(this.xmidx.hqqbf, cAxis);
							// The first axis that reports a hit takes ownership in xmidx.hqqbf;
							// any later hit axis is set idle because assignIdle is already false.
							// xmjmk is set on every visible axis, hit or not.
							if (cAxis.yspxp(eventArguments, eventType, ryeax.wrncf, true, overChart, false))
							{
								if (!assignIdle)
								{
									SetInteractiveObjectToIdle(cAxis);
								}
								else
								{
									this.xmidx.hqqbf = cAxis;
								}
								assignIdle = false;
								objectFound = true;
							}
							cAxis.xmjmk = true;
						}
					}

					this.handleChartEventMarkersButtonUp(eventArguments, eventType, overChart, ref assignIdle, ref objectFound);
					this.handleSeriesEventMarkersButtonUp(eventArguments, eventType, listSeries, overChart, ref assignIdle, ref objectFound);
					// Once an axis or marker is hit, only the final annotation pass runs, and
					// series and behind cursors are never reached.
					if (objectFound)
					{
						this.handleAnnotationsButtonUp(eventArguments, eventType, overChart, ref assignIdle, ref objectFound, nAf, true, true);
						return true;
					}
				}
				else
				{
					// Every non-null axis is hit-tested, hidden or not; the first one in state
					// yfdiz.jlhko that allows series drag and drop receives the drop.
					for (int i = 0; i < listAxes.Count; ++i )
					{
						AxisXYBase cAxis = listAxes[i];
						if (cAxis != null)
						{
							cAxis.yspxp(eventArguments, eventType, ryeax.wrncf, true, overChart, false);
							if (cAxis.xmjpc == AxisXYBase.yfdiz.jlhko && cAxis.m_bAllowSeriesDragDrop)
							{
								// The index is only reassigned, hvgew called and yspxn notified
								// when it differs; dropping on the current axis still goes through
								// the chart manager and clean-up below.
								if (this.xmifm.m_iAssignYAxisIndex != i)
								{
									this.xmifm.AssignYAxisIndex = i;

									this.hvgew();
									this.xmifm.xmhzw = UserInteractiveObject.InteractionState.Idle;

									((IChartNodeInt)xmhzi).yspxn(this, this.xmifm, 1u, "");
								}

								if (xmhzi.m_chartManager != null)
								{
									xmhzi.m_chartManager.spflt(xmhzi, this, this.xmifm);
								}

								this.xmifm.xmhzw = UserInteractiveObject.InteractionState.Idle;
								this.xmifm.FreeDrawData(false);
								// xmifm is cleared and the target axis becomes the owner, so the
								// next press starts with no held object.
								this.xmifm = null;
								this.xmidx.hqqbf = cAxis;

								this.handleAnnotationsButtonUp(eventArguments, eventType, overChart, ref assignIdle, ref objectFound, nAf, true, true);
								return true;
							}
							else if (cAxis.xmjlm != 0)
							{
								this.handleAnnotationsButtonUp(eventArguments, eventType, overChart, ref assignIdle, ref objectFound, nAf, true, true);
								return true;
							}
						}
					}

					// No axis took the drop, so the chart manager gets it with the release point;
					// xmifm is only cleared when a manager exists, otherwise it remains for the
					// handling below.
					if (xmhzi.m_chartManager != null)
					{
						xmhzi.m_chartManager.spflr(xmhzi, this, this.xmifm, new PointFloatXY((float)pixelmouse_x, (float)pixelmouse_y));
						this.xmifm = null;
					}

					this.handleChartEventMarkersButtonUp(eventArguments, eventType, overChart, ref assignIdle, ref objectFound);
					this.handleSeriesEventMarkersButtonUp(eventArguments, eventType, listSeries, overChart, ref assignIdle, ref objectFound);

					if (objectFound)
					{
						// Behind cursors are offered here because this path returns before the
						// series section, whose cursor loop would otherwise handle them.
						if (svtcy != View2D.upnbc.sxste && 0 < nCursorCount)
						{
							for (int i = 0; i < nCursorCount; i++)
							{
								if (m_listCursors[i].m_bBehind)
								{
									HandleDeviceButtonUpAction(eventArguments, eventType, overChart, ref assignIdle, ref objectFound, m_listCursors[i]);
								}
							}
						}
						if (this.xmifm != null)
						{
							HandleDeviceButtonUpAction(eventArguments, eventType, overChart, ref assignIdle, ref objectFound, this.xmifm);

							// When another object owned the interaction, it is set idle and the
							// held object is marked Selected with state Release before becoming
							// the owner.
							if (this.xmidx.hqqbf != null && this.xmidx.hqqbf != this.xmifm)
							{
								SetInteractiveObjectToIdle(this.xmidx.hqqbf as UserInteractiveObject);
								this.xmifm.xmhzx = UserInteractiveObject.InteractionState.Selected;
								this.xmifm.xmhzw = UserInteractiveObject.InteractionState.Release;
							}
							this.xmidx.hqqbf = this.xmifm;
						}
						else
						{
							this.handleSeriesInteraction(eventArguments, eventType, overChart, ref assignIdle, listSeries);
						}

						this.handleAnnotationsButtonUp(eventArguments, eventType, overChart, ref assignIdle, ref objectFound, nAf, true, true);
						return true;
					}
				}

				// series
				{
					// Series are hit-tested last among plot objects; a series hit counts as a
					// found object.
					bool result2 = this.handleSeriesInteraction(eventArguments, eventType, overChart, ref assignIdle, listSeries);
					objectFound |= result2;
				}
				//End: Handle series.

				if (svtcy != View2D.upnbc.sxste && 0 < nCursorCount)
				{
					for (int i = 0; i < nCursorCount; i++)
					{
						if (m_listCursors[i].m_bBehind)
						{
							HandleDeviceButtonUpAction(eventArguments, eventType, overChart, ref assignIdle, ref objectFound, m_listCursors[i]);
						}
					}
				}

				// Final annotation pass: every visible annotation marked behind.
				this.handleAnnotationsButtonUp(eventArguments, eventType, overChart, ref assignIdle, ref objectFound, nAf, true, true);

				if (objectFound)
				{
					return true;
				}
			}
			else if (svtcy == View2D.upnbc.sxste)
			{
				// The zoom runs if any of the three buttons is set to Zoom, without checking which
				// button was released.
				if (m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction.Zoom ||
					m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction.Zoom ||
					m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction.Zoom)
				{
					//Perform zoom when rectangle selection is completed.
					bool bXmin = false;
					bool bXmax = false;
					bool bYmin = false;
					bool bYmax = false;

					// With the limit on, bkixi may move the release pixel by ref and reports four
					// flags; otherwise all four stay false.
					if (m_zoomPanOptions.m_bRectangleZoomLimitInsideGraph)
					{
						this.bkixi(ref pixelmouse_x, ref pixelmouse_y,
							out bXmin, out bXmax, out bYmin, out bYmax);
					}

					// The zoom rectangle spans from the position stored at button down to the
					// release position.
					this.bkixw(
						m_pnMouseDownCoord.X,
						m_pnMouseDownCoord.Y,
						pixelmouse_x,
						pixelmouse_y,
						bXmin, bXmax, bYmin, bYmax);

					SetInteractiveObjectToIdle(xmidx.hqqbf as UserInteractiveObject);
					objectFound = true;
				}

				// The selection rectangles are cleared, svtcy reset and xmiga.yeydf called whether
				// or not a zoom ran.
				xmidm = RectangleRD.Empty;
				xmidn = RectangleRD.Empty;
				svtcy = View2D.upnbc.sxstc;
				xmiga.yeydf();
			}
			else if (svtcy == View2D.upnbc.sxsti)
			{
				if (this.m_map != null)
					this.m_map.srdhk();

				svtcy = View2D.upnbc.sxstc;

				// xmigs is a one-shot flag: it is cleared here and makes this release count as
				// handled.
				if (this.xmigs)
				{
					this.xmigs = false;
					return true;
				}
			}

			// Reached when no early return fired; reports whether any handler hit its object.
			return objectFound;
		}

		#region Handle selection, drag and drop of internal chart events.

		/// <summary>
		/// Handle button up on chart event markers and their labels.
		/// </summary>
		private void handleChartEventMarkersButtonUp(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool overChart, ref bool assignIdle, ref bool objectFound)
		{
			// chart events
			for (int i = (m_listChartEventMarkers != null ? m_listChartEventMarkers.Count : 0) - 1; i >= 0; i--)
			{
				// Markers are visited from last to first; a marker's label is offered only when
				// both the marker and the label are visible.
				if (m_listChartEventMarkers[i].m_bVisible)
				{
					HandleDeviceButtonUpAction(eventArguments, eventType, overChart, ref assignIdle, ref objectFound, m_listChartEventMarkers[i]);
					if (m_listChartEventMarkers[i].m_label != null && m_listChartEventMarkers[i].m_label.m_bVisible)
						HandleDeviceButtonUpAction(eventArguments, eventType, overChart, ref assignIdle, ref objectFound, m_listChartEventMarkers[i].m_label);
				}
			}
		}

		/// <summary>
		/// Handle button up on annotations matching the given layer.
		/// </summary>
		private void handleAnnotationsButtonUp(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool overChart, ref bool assignIdle, ref bool objectFound, int annotationCount, bool behind, bool renderBehindAxes)
		{
			if (annotationCount > 0)
			{
				for (int i = annotationCount - 1; 0 <= i; i--)
				{
					// The three calls use (behind, renderBehindAxes) = (false, false), (false,
					// true) and (true, true); for example, an annotation with m_bBehind false and
					// m_bRenderBehindAxes true is handled only by the second call. annotationCount
					// comes from the caller and indexes rdxqw from the end.
					AnnotationXY annotation = this.xmhzi.rdxqw[i];
					// Only annotations whose layer flags match the pass are handled; the behind pass
					// takes them whatever their renderBehindAxes, so each pass covers one layer.
					if (annotation.m_bVisible && annotation.m_bBehind == behind && (annotation.m_bRenderBehindAxes == renderBehindAxes || behind))
						HandleDeviceButtonUpAction(eventArguments, eventType, overChart, ref assignIdle, ref objectFound, annotation);
				}
			}
		}

		/// <summary>
		/// Handle button up on the event markers of each series and their labels.
		/// </summary>
		private void handleSeriesEventMarkersButtonUp(
			UserInteractiveDeviceEventArgs eventArguments,
			UserInteractiveDeviceEventType eventType,
			List<SeriesBaseXY> listSeries,
			bool overChart,
			ref bool assignIdle,
			ref bool objectFound)
		{
			// The marker list is chosen by series type in the order shown; other series types have
			// no markers. Unlike chart markers, a visible label is offered even when its marker is
			// hidden.
			if (0 < listSeries.Count)
			{
				foreach (SeriesBaseXY cSeries in listSeries)
				{
					IList<SeriesEventMarker> listMarkers = null;
					if (cSeries is BlockSeriesBase)
					{
						listMarkers = (cSeries as BlockSeriesBase).m_listSeriesEventMarkers;
					}
					else if (cSeries is PointLineSeriesBase)
					{
						listMarkers = (cSeries as PointLineSeriesBase).m_listSeriesEventMarkers;
					}
					else if (cSeries is Arction.Wpf.ChartingMVVM.SeriesXY.StockSeries)
					{
						listMarkers = (cSeries as Arction.Wpf.ChartingMVVM.SeriesXY.StockSeries).m_listSeriesEventMarkers;
					}
					else if (cSeries is HighLowSeriesBase)
					{
						listMarkers = (cSeries as HighLowSeriesBase).m_listSeriesEventMarkers;
					}

					if (listMarkers != null)
					{
						for (int i = listMarkers.Count - 1; 0 <= i; i--)
						{
							if (listMarkers[i].m_bVisible)
							{
								HandleDeviceButtonUpAction(eventArguments, eventType, overChart, ref assignIdle, ref objectFound, listMarkers[i]);
							}
							if (listMarkers[i].m_label != null && listMarkers[i].m_label.m_bVisible)
							{
								HandleDeviceButtonUpAction(eventArguments, eventType, overChart, ref assignIdle, ref objectFound, listMarkers[i].m_label);
							}
						}
					}
				}
			}
		}

		#endregion

		/// <summary>
		/// Hit-tests series with yspxp and settles ownership between the hit series and the current
		/// owner in xmidx.hqqbf; returns true when any tested series left the Idle state.
		/// </summary>
		private bool handleSeriesInteraction(
		  UserInteractiveDeviceEventArgs eventArguments,
		  UserInteractiveDeviceEventType eventType,
		  bool overChart,
		  ref bool assignIdle,
		  List<SeriesBaseXY> listSeries)
		{
			List<SeriesBaseXY> listOtherSeries = new List<SeriesBaseXY>(listSeries.Count);
			Band band = null;
			SeriesBaseXY seriesBaseXY = null;
			bool flag2 = false;

			// Handle series (hit-testing).
			for (int i = 0; i < listSeries.Count; i++)
			{
				SeriesBaseXY seriesBaseXY2 = listSeries[i];
				seriesBaseXY2.yspxp(eventArguments, eventType, ryeax.wrncf, true, overChart, false);
				if (seriesBaseXY2.xmhzw != UserInteractiveObject.InteractionState.Idle)
				{
					flag2 = true;
					Band band2 = seriesBaseXY2 as Band;
					// The first hit Band with xmiow stops the loop, so later series are not
					// tested; a Band without xmiow is handled like any other series.
					if (band == null && band2 != null && band2.xmiow)
					{
						band = band2;
						break;
					}
					// The first other hit series is the candidate owner; further hits are
					// collected so they can be set idle.
					if (seriesBaseXY == null)
					{
						seriesBaseXY = seriesBaseXY2;
					}
					else
					{
						listOtherSeries.Add(seriesBaseXY2);
					}
				}
			}

			// A qualifying band wins: it takes ownership when nothing has claimed the event,
			// replaces an owning series, or else is itself set idle. Every other hit series is
			// then set idle.
			if (band != null)
			{
				if (assignIdle)
				{
					xmidx.hqqbf = band;
					assignIdle = false;
				}
				else if (xmidx.hqqbf != band)
				{
					if (xmidx.hqqbf is SeriesBaseXY)
					{
						SetInteractiveObjectToIdle(xmidx.hqqbf as SeriesBaseXY);
						xmidx.hqqbf = band;
					}
					else
					{
						SetInteractiveObjectToIdle(band);
					}
				}
				foreach (SeriesBaseXY cSeries in listOtherSeries)
				{
					SetInteractiveObjectToIdle(cSeries);
				}
				if (seriesBaseXY != null)
				{
					SetInteractiveObjectToIdle(seriesBaseXY);
				}
			}
			else if (seriesBaseXY != null)
			{
				// The candidate series takes ownership when free or when the owner is a series; an
				// owner that is Idle is replaced and, on ButtonUp, xmidy is cleared.
				if (assignIdle)
				{
					xmidx.hqqbf = seriesBaseXY;
					assignIdle = false;
				}
				else if (xmidx.hqqbf != seriesBaseXY)
				{
					if (xmidx.hqqbf is SeriesBaseXY)
					{
						SetInteractiveObjectToIdle(xmidx.hqqbf as SeriesBaseXY);
						xmidx.hqqbf = seriesBaseXY;
					}
					else if (xmidx.hqqbf is UserInteractiveObject)
					{
						UserInteractiveObject userInteractiveObject = xmidx.hqqbf as UserInteractiveObject;
						if (userInteractiveObject.xmhzw == UserInteractiveObject.InteractionState.Idle)
						{
							if (eventType == UserInteractiveDeviceEventType.ButtonUp)
							{
								this.xmidy = null;
							}
							xmidx.hqqbf = seriesBaseXY;
						}
						else if (userInteractiveObject.xmhzw == UserInteractiveObject.InteractionState.Drag)
						{
							// A dragged owner keeps ownership only when xmiam is set, in which
							// case the series is set idle; otherwise the owner is idled and
							// replaced.
							if (!userInteractiveObject.xmiam)
							{
								SetInteractiveObjectToIdle(userInteractiveObject);
								xmidx.hqqbf = seriesBaseXY;
							}
							else
							{
								SetInteractiveObjectToIdle(seriesBaseXY);
							}
						}
						else
						{
							SetInteractiveObjectToIdle(seriesBaseXY);
						}
					}
					else
					{
						SetInteractiveObjectToIdle(seriesBaseXY);
					}
				}
				foreach (SeriesBaseXY cSeries2 in listOtherSeries)
				{
					SetInteractiveObjectToIdle(cSeries2);
				}
			}
			else
			{
				// With no series hit, only the existing owner is settled: an idle owner clears
				// xmidy on ButtonUp, and otherwise xmidy is set idle unless it is the owner or a
				// dragged owner without xmiam is idled instead.
				UserInteractiveObject userInteractiveObject = this.xmidx.hqqbf as UserInteractiveObject;
				if (userInteractiveObject != null)
				{
					if (userInteractiveObject.xmhzw == UserInteractiveObject.InteractionState.Idle)
					{
						if (eventType == UserInteractiveDeviceEventType.ButtonUp)
						{
							this.xmidy = null;
						}
					}
					else if (userInteractiveObject.xmhzw == UserInteractiveObject.InteractionState.Drag)
					{
						if (!userInteractiveObject.xmiam)
						{
							SetInteractiveObjectToIdle(userInteractiveObject);
						}
						else if (userInteractiveObject != this.xmidy)
						{
							SetInteractiveObjectToIdle(this.xmidy as UserInteractiveObject);
						}
					}
					else if (userInteractiveObject != this.xmidy)
					{
						SetInteractiveObjectToIdle(this.xmidy as UserInteractiveObject);
					}
				}
			}
			// True when at least one series left the Idle state, including a band that ended the
			// loop.
			return flag2;
		}
		#endregion
	}

	#endregion
}

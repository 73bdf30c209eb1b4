/*
 * Draws the XY view's event markers and legend boxes. khryj places chart-level markers from their
 * X value and vertical-position setting, and khryk places series markers through a data resolver
 * chosen by series type. Both pass each marker to khryl, which draws its shape from cached draw
 * data, stores its hit rectangle for the current pass and queues its label text into a batch list.
 * Text batches are drawn after all shapes, grouped by the clip rectangle they need, so the
 * renderer clip is switched and then restored to the rectangle captured on entry. khrym draws the
 * dashed line of a series marker, and khryn flushes pending rendering before drawing each legend
 * box.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using Arction.RenderingEngine;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.Annotations;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.EventMarkers;
using Arction.WinForms.Charting.SeriesXY;
using Arction.WinForms.Charting.Views;

namespace Arction.WinForms.Charting
{
	public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt
	{
		/// <summary>
		/// Draws the chart event markers for one X axis, where minimum and maximum are the axis
		/// range used to turn values into pixels. Markers not bound to an X axis skip the axis
		/// match and are drawn on every call. pass picks which stored rectangle (qqgmi for 0, qqgmj
		/// otherwise) is copied into qqgmk/qqgml. clipArea is handed on to khryl, where it limits
		/// when qqgmi is updated.
		/// </summary>
		private void khryj(AxisX axisX, double minimum, double maximum, int pass, eexgc clipArea = null)
		{
			if (m_viewXY.m_listChartEventMarkers == null || m_viewXY.m_listChartEventMarkers.Count < 1)
			{
				return;
			}
			
			//only use a single copy of these, so that one text style list can render all event markers
			List<BatchTextDrawItem> batchTextDrawItemsCLipInGraph = new List<BatchTextDrawItem> ();  
			List<BatchTextDrawItem> batchTextDrawItemsClipInSegment = new List<BatchTextDrawItem> ();
			List<BatchTextDrawItem> batchTextDrawItemsDoClip = new List<BatchTextDrawItem> (9);

			// Captured so that every temporary clip change below can be undone.
			RectangleRD rdClipRectAll = m_rd.GetClipRect ();
			// The part of the view rectangle qqfll that lies inside the current clip; used for
			// markers with m_bClipInsideGraph.
			RectangleRD rectAxisTemp = RectangleRD.Intersect (m_viewXY.qqfll, rdClipRectAll);

			if (m_viewXY.m_listChartEventMarkers != null)
			foreach (var eventMarker in m_viewXY.m_listChartEventMarkers)
			{
				// Runs before the visibility check, so a hidden marker that is bound to an X axis
				// but has no qqffl still gets ylogk called.
				if (eventMarker.qqffl == null && eventMarker.m_bBindToXAxis)
				{
					eventMarker.ylogk (m_viewXY);
				}
				if (!eventMarker.m_bVisible)
				{
					continue;
				}

				float x, y;

				if (eventMarker.m_bBindToXAxis)
				{
					// A bound marker is drawn only in the call for its own axis, and only when
					// mhwqv accepts its X value under its m_bClipInsideXRange setting.
					if (axisX != eventMarker.qqffl || AxisX.mhwqv (axisX, 0, eventMarker.m_dXValue, eventMarker.m_bClipInsideXRange) == false)
					{
						continue;
					}
					x = axisX.mhwpt (eventMarker.m_dXValue, minimum, maximum);
				}
				else
				{
					// An unbound marker starts at x = 0, so its position comes from m_offset
					// (added below) or from its drag state.
					x = 0;
				}

				//y axis position by parameters
				switch (eventMarker.m_enumVertPosition)
				{
					// y is measured down from the top, with dsuyz as the bottom edge. Example for
					// GraphCenter: dsuyz 600, top margin 40, bottom margin 50 gives (600 - 50 +
					// 40) / 2 = 295, halfway between 40 and 550. Any other value falls back to the
					// same centre.
					case ChartEventMarkerVerticalPosition.Top:
						y = 0;
						break;

					case ChartEventMarkerVerticalPosition.GraphTop:
						y = m_viewXY.m_iMarginTop;
						break;

					case ChartEventMarkerVerticalPosition.GraphCenter:
						y = (dsuyz - m_viewXY.m_iMarginBottom + m_viewXY.m_iMarginTop) / 2f;
						break;

					case ChartEventMarkerVerticalPosition.GraphBottom:
						y = dsuyz - m_viewXY.m_iMarginBottom;
						break;

					case ChartEventMarkerVerticalPosition.Bottom:
						y = dsuyz;
						break;

					default:
						y = (dsuyz - m_viewXY.m_iMarginBottom + m_viewXY.m_iMarginTop) / 2f;
						break;
				}

				//drag state overrides the coordinate system used
				if (eventMarker.qqffk)
				{
					// While qqffk is set, the position is rebuilt from stored values instead of
					// the axis value. The offset is subtracted here because it is added back
					// below, so it is not counted twice.
					if (eventMarker.m_bBindToXAxis)
					{
						x = axisX.mhwpr (eventMarker.qqffj.X, false);
						x = x - eventMarker.m_offset.m_iX;
					}
					else
					{
						x = eventMarker.qqfey + eventMarker.qqffa - eventMarker.m_offset.m_iX + eventMarker.qqfte;
					}
					y = eventMarker.qqfez + eventMarker.qqffb - eventMarker.m_offset.m_iY + eventMarker.qqftf;
				}
				else
				{
					//store the data value where the position was bound to
					double realX, realY;

					// When not dragging, the pixel position is converted back into data values and
					// kept in qqffj, which the drag branch above reads. The fallback reads index
					// 0, so the view must hold at least one X and one Y axis.
					AxisX xaxis = axisX;
					if (xaxis == null)
						xaxis = m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes[0] : null;

					AxisY yaxis = eventMarker.qqffm;
					if (yaxis == null)
						yaxis = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes[0] : null;

					// qqfte is added before conversion, matching the unbound drag branch, which
					// also adds qqfte.
					xaxis.mhwpu ((int)x + eventMarker.qqfte, out realX, eventMarker.m_bClipInsideGraph);
					yaxis.egjfe (y, out realY);
					eventMarker.qqffj = new PointDouble2D (realX, realY);
				}

				// The offset is applied only after qqffj was stored, so qqffj holds the position
				// without the offset.
				x = x + eventMarker.m_offset.m_iX;
				y = y + eventMarker.m_offset.m_iY;

				// The clipX argument works out to true in the first and third branches and false
				// in the second. This turns horizontal shape culling in khryl on or off.
				if (eventMarker.m_bClipInsideGraph)
				{
					m_rd.SetClipRect (rectAxisTemp);
					khryl (x, y, eventMarker, pass, ref batchTextDrawItemsClipInSegment, eventMarker.m_bClipInsideXRange || eventMarker.m_bClipInsideGraph, false, clipArea);
					m_rd.SetClipRect (rdClipRectAll);
				}
				else if (eventMarker.m_bClipInsideXRange == false)
				{
					m_rd.SetClipRect (RectangleRD.Empty);
					khryl (x, y, eventMarker, pass, ref batchTextDrawItemsCLipInGraph, eventMarker.m_bClipInsideXRange || eventMarker.m_bClipInsideGraph, false, clipArea);
					m_rd.SetClipRect (rdClipRectAll);
				}
				else
				{
					m_rd.SetClipRect (rdClipRectAll);
					khryl (x, y, eventMarker, pass, ref batchTextDrawItemsDoClip, eventMarker.m_bClipInsideXRange || eventMarker.m_bClipInsideGraph, false, clipArea);
				}

				// Keeps the integer top-left of the rectangle stored for this pass. If khryl
				// returned early or skipped the update, the earlier rectangle is used.
				if (pass == 0)
				{ //store memory of rendering point
					eventMarker.qqgmk = (int)eventMarker.qqgmi.X;
					eventMarker.qqgml = (int)eventMarker.qqgmi.Y;
				}
				else
				{
					eventMarker.qqgmk = (int)eventMarker.qqgmj.X;
					eventMarker.qqgml = (int)eventMarker.qqgmj.Y;
				}
			}

			//bundle rendering of text
			if (0 < batchTextDrawItemsCLipInGraph.Count)
			{
				m_rd.SetClipRect (RectangleRD.Empty);
				m_rd.DrawRotatedStringBatch (batchTextDrawItemsCLipInGraph, false);
				m_rd.SetClipRect (rdClipRectAll);
			}
			if (0 < batchTextDrawItemsDoClip.Count)
			{
				m_rd.SetClipRect (rdClipRectAll);
				m_rd.DrawRotatedStringBatch (batchTextDrawItemsDoClip, false);               
			}
			if (0 < batchTextDrawItemsClipInSegment.Count)
			{
				m_rd.SetClipRect (rectAxisTemp);
				m_rd.DrawRotatedStringBatch (batchTextDrawItemsClipInSegment, false);
				m_rd.SetClipRect (rdClipRectAll);
			}

		}

		/// <summary>
		/// Draws the event markers of one series. It checks the series axes, picks the marker list
		/// and data resolver by series type and gets graph geometry from khrpu. Each marker's inbxk
		/// then supplies one or two pixel points to draw. Queued text is drawn, its items disposed,
		/// and any resolver problems are reported once as informational messages.
		/// </summary>
		private void khryk(double minimum, double maximum, SeriesBaseXY series, int pass, int index)
		{
			// When qqhfh returns false, ylogk is run before the axis checks.
			if (series.qqhfh (m_viewXY) == false)
			{
				series.ylogk (m_viewXY);
			}

			// An axis check that fails throws rather than skipping the series.
			if (m_viewXY.lfmzi (series) == false)
			{
				throw new ChartException (this, MessageType.InvalidAxisIndexForSeries, eexkz.snhnm(44903), false);
			}
			if (m_viewXY.lfmzj (series) == false)
			{
				throw new ChartException (this, MessageType.InvalidAxisIndexForSeries, eexkz.snhnm(44753), false);
			}

			// Without both a Y axis (qqffm) and an X axis (qqffl), nothing is drawn.
			if (series.qqffm == null || series.qqffl == null)
			{
				return;
			}

			float yTopSegment, yHeightSegment;
			series.qqffm.GetGraphSegmentTopAndHeight (out yTopSegment, out yHeightSegment);

			// inbxk sets these through ref, so each message is raised at most once per call
			// instead of once per marker.
			bool bMessageDataresolverErrors = false;
			bool bMessageSampleReductionNotWorkingSeries = false;

			//only use a single copy of these, so that one text style list can render all event markers
			List<BatchTextDrawItem> batchTextDrawItemsDoClip = new List<BatchTextDrawItem> ();
			List<BatchTextDrawItem> batchTextDrawItemsCLipInGraph = new List<BatchTextDrawItem> ();

			// Starts empty, so a series type not matched below draws nothing. dataResolver stays
			// null for matched types that have no resolver case.
			IList<SeriesEventMarker> eventMarkers = new List<SeriesEventMarker>();
			onyav dataResolver = null;

			bool bUseSampleReductionByMinMaxFromResolverData = false;
			// Within PointLineSeriesBase, HighLowSeriesBase is checked before
			// ProgressiveSingleLineSeriesBase.
			if (series is PointLineSeriesBase) {
				PointLineSeriesBase pointSeries = series as PointLineSeriesBase;
				if (pointSeries.m_listSeriesEventMarkers != null) {
					eventMarkers = pointSeries.m_listSeriesEventMarkers ?? eexec<SeriesEventMarker>.nrgys;  
				}

				if (series is HighLowSeriesBase) { 
					dataResolver = new onyav ((series as HighLowSeriesBase).lgyba);
				} else if (series is ProgressiveSingleLineSeriesBase) { 
					dataResolver = new onyav ((series as ProgressiveSingleLineSeriesBase).yvoan);
				}
				bUseSampleReductionByMinMaxFromResolverData = pointSeries.qqfwh; 
			} else if (series is BlockSeriesBase) {
				BlockSeriesBase blockSeries = series as BlockSeriesBase;

				if (blockSeries.m_listSeriesEventMarkers != null) {
					eventMarkers = blockSeries.m_listSeriesEventMarkers ?? eexec<SeriesEventMarker>.nrgys;  
				}
				if (blockSeries is SampleDataBlockSeries || blockSeries is LiteLineSeries) { 
					dataResolver = new onyav (blockSeries.njhgr);
				} else if (blockSeries is LiteFreeformLineSeries) { 
					dataResolver = new onyav (blockSeries.njhgr);
				} 
				bUseSampleReductionByMinMaxFromResolverData = blockSeries.qqfwh; 
			} else if (series is StockSeries) { 
				StockSeries stockSeries = series as StockSeries;

				if (stockSeries.m_listSeriesEventMarkers != null) {
					eventMarkers = stockSeries.m_listSeriesEventMarkers ?? eexec<SeriesEventMarker>.nrgys;  
				}  

				dataResolver = new onyav (stockSeries.uxrwb);
			}

			if (eventMarkers.Count > 0)
			{
				//portion of rectangle of fast check
				RectangleRD rdClipRectAll = m_rd.GetClipRect ();

				// Starting geometry, passed by ref so khrpu can replace it.
				int heightGraph = dsuza - dsvge - dsvgg;
				float yTopGraph = dsvge;
				float yBottomGraph = dsuza - dsvgg;
				AxisX lastXAxisUsed = null;
				double minYLastUsed = 0, maxYLastUsed = 0;
				double graphAxisBypassCache = 0;
				// lastXAxisUsed is still null here and qqffl was checked non-null above, so khrpu
				// runs on every call that reaches this point.
				if (series.qqffl != lastXAxisUsed)
				{ //rendering into different graph area, need to recalculate axis calculations
					khrpu (series, minimum, maximum, pass, ref heightGraph, ref yTopGraph, ref yBottomGraph, out lastXAxisUsed, ref minYLastUsed, ref maxYLastUsed, out graphAxisBypassCache);
				}

				foreach (var eventMarker in eventMarkers)
				{
					if (eventMarker == null)
					{
						continue;
					}

					bool hasSecondPoint = false;

					// ylogk(series) runs for every marker on every render, before its position is
					// worked out.
					eventMarker.ylogk (series);

					float x, y1, y2;
					// A false result skips the marker. When it returns true, x and y1 are set, and
					// y2 is a second point to draw when hasSecondPoint is true.
					if (eventMarker.inbxk (dataResolver, m_viewXY, series, lastXAxisUsed, minimum, maximum, pass, index,
						heightGraph, yTopGraph, yBottomGraph, yTopSegment, yHeightSegment,
					  graphAxisBypassCache, minYLastUsed, maxYLastUsed,
					  bUseSampleReductionByMinMaxFromResolverData, ref bMessageDataresolverErrors, ref bMessageSampleReductionNotWorkingSeries, out hasSecondPoint, out x, out y1, out y2))
					{
						// Only two clip modes here, chosen by m_bClipInsideGraph alone. The same
						// flag is passed on as clipX.
						if (!eventMarker.m_bClipInsideGraph)
						{
							m_rd.SetClipRect (RectangleRD.Empty);
							khryl (x, y1, eventMarker, pass, ref batchTextDrawItemsCLipInGraph, eventMarker.m_bClipInsideGraph, false);
							if (hasSecondPoint)
							{
								khryl (x, y2, eventMarker, pass, ref batchTextDrawItemsCLipInGraph, eventMarker.m_bClipInsideGraph, false);
							}
						}
						else
						{
							m_rd.SetClipRect (rdClipRectAll);
							khryl (x, y1, eventMarker, pass, ref batchTextDrawItemsDoClip, eventMarker.m_bClipInsideGraph, false);
							if (hasSecondPoint)
							{
								khryl (x, y2, eventMarker, pass, ref batchTextDrawItemsDoClip, eventMarker.m_bClipInsideGraph, false);
							}
						}
						if (pass == 0)
						{ //store memory of rendering point
							eventMarker.qqgmk = (int)eventMarker.qqgmi.X;
							eventMarker.qqgml = (int)eventMarker.qqgmi.Y;
						}
						else
						{
							eventMarker.qqgmk = (int)eventMarker.qqgmj.X;
							eventMarker.qqgml = (int)eventMarker.qqgmj.Y;
						}
					}
				}

				if (0 < batchTextDrawItemsCLipInGraph.Count)
				{
					m_rd.SetClipRect (RectangleRD.Empty);
					m_rd.DrawRotatedStringBatch (batchTextDrawItemsCLipInGraph, false);

					// The lists are local, so items are disposed right after drawing.
					foreach (var item in batchTextDrawItemsCLipInGraph)
					{
						item.Dispose ();
					}                   
				}
				if (0 < batchTextDrawItemsDoClip.Count)
				{
					m_rd.SetClipRect (rdClipRectAll);
					m_rd.DrawRotatedStringBatch (batchTextDrawItemsDoClip, false);



					foreach (var item in batchTextDrawItemsDoClip)
					{
						item.Dispose ();
					}
				}

				// Leaves the clip as it was on entry.
				m_rd.SetClipRect (rdClipRectAll);
				// Informational only; rendering has already finished.
				if (bMessageDataresolverErrors) { //can be remapping issue from data resolver too (outer)
					khrnr (MessageSeverity.Information, MessageType.InvalidSeriesResolverDataWithSeriesEventMarker, this, eexkz.snhnm (44555), "");
				}
				if (bMessageSampleReductionNotWorkingSeries) {
					khrnr (MessageSeverity.Information, MessageType.SeriesIsNotTrackable, this, eexkz.snhnm (44312), "");
				}
			}

		}


		/// <summary>
		/// Draws one marker shape at a pixel point, stores its bounds for the pass and queues its
		/// label into textItems. When clipX is true, a shape outside the horizontal graph margins
		/// is not drawn. Its rectangle and label are still processed. backgroundOption is passed
		/// through to khrvm for the label background.
		/// </summary>
		private void khryl<TStyle>(float markerX, float markerY, EventMarkerCommonBase<TStyle> marker, int pass, ref List<BatchTextDrawItem> textItems, bool clipX, bool backgroundOption, eexgc clipArea = null) where TStyle : ChartNode
		{
			// Invalid coordinates leave the earlier draw data and rectangles untouched.
			if (ChartTools.wxpmi (markerX) || ChartTools.wxpmi (markerY))
			{ //invalid data values - leave rendering data objects as it was before, do not erase
				return;
			}

			//shape

			eexgf shapeCfg = marker.rbnro;

			float shapeOutlineThickness = (float)shapeCfg.yddqe;

			m_rd.EnableAntiAlias (shapeCfg.yddqd);

			Shape shape = shapeCfg.yddpx;

			int yOffsetForFlagStyles, xOffsetForFlagStyles;
			float thicknessExcessForExplosion;



			// Culling uses half the shape width yddpj. Example: width 10, left margin 50: markerX
			// 46 gives 46 + 5 = 51 >= 50 and is drawn, while markerX 44 gives 49 and is skipped.
			if (clipX == false || (markerX + shapeCfg.yddpj / 2d >= m_viewXY.m_iMarginLeft && markerX - shapeCfg.yddpj / 2d <= dsuza - m_viewXY.m_iMarginRight))
			{ //clipping in X
				if (shape == Shape.Bitmap)
				{
					//create gpu side texture if needed
					if (marker.rbnrp < 0 || m_rd.IsTextureDisposed (marker.rbnrp))
					{
						if (shapeCfg.yddpy != null)
						{
							marker.rbnrp = m_rd.CreateTexture (shapeCfg.yddpy, shapeCfg.yddpz);
						}
					}
				}

				int posX = MathRoutines.RoundToInt (markerX);
				int posY = MathRoutines.RoundToInt (markerY);

				// Highlight blends five colours halfway toward the highlight colour, draws, then
				// restores them. The draw data is synced a second time so the cached vertex data
				// keeps the normal colours.
				if (marker.IsHighlighted ())
				{
					//in high performance highlighting, multicolor gradient can't be used.
					ColorRD point3dColor1 = shapeCfg.yddpl;
					ColorRD point3dColor2 = shapeCfg.yddpm;
					ColorRD point3dColor3 = shapeCfg.yddpn;
					ColorRD point3dStrokeColor1 = shapeCfg.yddpv;
					ColorRD pointBitmapColor = shapeCfg.yddqa;

					//use simple blend when highlighted
					ColorRD newColor = DefaultColors.SimpleHighlightGradient.xcxbf ();
					// Blink counts up dsuyx and uses dsuyf instead of the default highlight
					// colour.
					if (marker.m_mouseHighlight == Highlight.Blink)
					{
						dsuyx = dsuyx + 1;
						newColor = dsuyf;
					}

					shapeCfg.yddpl = shapeCfg.yddpl.CalculateGradient (newColor, 50);
					shapeCfg.yddpm = shapeCfg.yddpm.CalculateGradient (newColor, 50);
					shapeCfg.yddpn = shapeCfg.yddpn.CalculateGradient (newColor, 50);
					shapeCfg.yddpv = shapeCfg.yddpv.CalculateGradient (newColor, 50);
					shapeCfg.yddqa = shapeCfg.yddqa.CalculateGradient (newColor, 50);

					PointShapeData p3datX = shapeCfg.xcxfu (shape, marker.rbnrp);

					m_rd.UpdatePointShapeDrawData (ref marker.qqfjq, posX, posY, p3datX); //re-sync vertex data with new p3dX
					marker.qqgmn = posX;
					marker.qqgmo = posY;
					if (marker is SeriesEventMarker)
					{
						khrym (marker as SeriesEventMarker, shapeCfg, marker.qqffm, posX); //should maybe check for dirty first
					}
					if (marker.qqfjq != null)
					{ //surrounded with low level API call optimalization check
						if (shape == Shape.Bitmap)
						{ //bitmap shape is special case. Set recommended sampler setup for it.
							m_rd.SetSamplerState (0, SamplerState.MinFilter, TextureFilter.Linear);
							m_rd.SetSamplerState (0, SamplerState.MagFilter, TextureFilter.Linear);
							m_rd.SetSamplerState (0, SamplerState.MipFilter, TextureFilter.None);
						}

						m_rd.DrawWithDrawData (marker.qqfjq);

						if (shape == Shape.Bitmap)
						{
							m_rd.SetTexture (0, -1);
						}
					}
					//restore
					shapeCfg.yddpl = point3dColor1;
					shapeCfg.yddpm = point3dColor2;
					shapeCfg.yddpn = point3dColor3;
					shapeCfg.yddpv = point3dStrokeColor1;
					shapeCfg.yddqa = pointBitmapColor;

					// The saved colours are written back into p3datX so the second update carries
					// the unhighlighted values.
					p3datX.color1 = point3dColor1.ToArgb (); //using colorspace fix
					p3datX.color2 = point3dColor2.ToArgb ();
					p3datX.color3 = point3dColor3.ToArgb ();
					p3datX.colorBorder = point3dStrokeColor1.ToArgb ();
					p3datX.colorBitmapTint = pointBitmapColor.ToArgb ();

					m_rd.UpdatePointShapeDrawData (ref marker.qqfjq, posX, posY, p3datX); //re-sync vertex data with un-highlighted p3dX
				}
				else
				{
					// Draw data is rebuilt only when it is missing, flagged dirty or the rounded
					// position differs from the cached qqgmn/qqgmo.
					if (marker.qqfjq == null || marker.qqfjq.VertexDataDirty || marker.qqgmn != posX || marker.qqgmo != posY)
					{
						PointShapeData p3dX = shapeCfg.xcxfu (shape, marker.rbnrp);
						// If the new shape data equals the cached qqgmm and draw data exists, only
						// the position is updated. The old position goes in position2D and the new
						// one is passed as arguments.
						if (p3dX.Equals (marker.qqgmm) && marker.qqfjq != null)
						{ //only coordinates changed, do update without deleting/creating vertex data
							p3dX.OnlyPositionChanged = true;
							p3dX.position2D.X = marker.qqgmn;
							p3dX.position2D.Y = marker.qqgmo;
						}
						else
						{
							p3dX.position2D.X = posX;
							p3dX.position2D.Y = posY;
						}
						m_rd.UpdatePointShapeDrawData (ref marker.qqfjq, posX, posY, p3dX);
						marker.qqgmn = posX;
						marker.qqgmo = posY;
						// The cached copy keeps the new position so the next comparison sees it.
						marker.qqgmm = p3dX;
						marker.qqgmm.position2D.X = posX;
						marker.qqgmm.position2D.Y = posY;
					}
					// Runs on every render even when nothing was rebuilt.
					if (marker is SeriesEventMarker)
					{
						khrym (marker as SeriesEventMarker, shapeCfg, marker.qqffm, posX); //should maybe check for dirty first
					}
					if (marker.qqfjq != null)
					{ //surrounded with low level API call optimalization check
						// Bitmap shapes get linear filtering, and the texture is unbound after
						// drawing.
						if (shape == Shape.Bitmap)
						{ //bitmap shape is special case. Set recommended sampler setup for it.
							m_rd.SetSamplerState (0, SamplerState.MinFilter, TextureFilter.Linear);
							m_rd.SetSamplerState (0, SamplerState.MagFilter, TextureFilter.Linear);
							m_rd.SetSamplerState (0, SamplerState.MipFilter, TextureFilter.None);
						}
						m_rd.DrawWithDrawData (marker.qqfjq);

						if (shape == Shape.Bitmap)
						{
							m_rd.SetTexture (0, -1);
						}
					}
				}
			}
			// Flag shapes are shifted right by half the width plus half the outline, and up by
			// half the height. Width 20, height 16, outline 2 gives offsets +11 and -8.
			yOffsetForFlagStyles = -(int)(shapeCfg.yddpk / 2d);
			xOffsetForFlagStyles = (int)(shapeCfg.yddpj / 2d + shapeOutlineThickness / 2d);
			thicknessExcessForExplosion = (float)shapeCfg.yddpu;

			RectangleRD rect;
			// The bounds grow by yddpu on every side. Example: markerX 100, width 20, yddpu 3
			// gives left 100 - 10 - 3 = 87 and width 20 + 6 = 26.
			if (shape == Shape.Flag || shape == Shape.FlagLightning)
			{
				rect = new RectangleRD ((float)(markerX + xOffsetForFlagStyles - shapeCfg.yddpj / 2d - thicknessExcessForExplosion), (float)(markerY + yOffsetForFlagStyles - shapeCfg.yddpk / 2d - thicknessExcessForExplosion), (float)(shapeCfg.yddpj + 2d * thicknessExcessForExplosion), (float)(shapeCfg.yddpk + 2d * thicknessExcessForExplosion));
			}
			else
			{
				rect = new RectangleRD ((float)(markerX - shapeCfg.yddpj / 2d - thicknessExcessForExplosion), (float)(markerY - shapeCfg.yddpk / 2d - thicknessExcessForExplosion), (float)(shapeCfg.yddpj + 2d * thicknessExcessForExplosion), (float)(shapeCfg.yddpk + 2d * thicknessExcessForExplosion));
			}

			// Pass 1 always updates qqgmj. Other passes update qqgmi, but with a clipArea only
			// when the rectangle meets clipArea.acfol.
			if (pass == 1)
				marker.qqgmj = rect;
			else if (clipArea != null)
			{
				if (rect.IntersectsWith (clipArea.acfol))
					marker.qqgmi = rect;
			}
			else
				marker.qqgmi = rect;

			//text
			if (marker.m_label != null && marker.m_label.m_bVisible)
			{
				//calculate initial position
				Alignment alignY = Alignment.Center;
				Alignment alignX = Alignment.Near;

				float xText = markerX;
				float yText = markerY;
				float labelDistance = marker.m_label.m_iDistance;
				if (marker.m_label.m_enumVertAlign == AlignmentVertical.Bottom)
				{ //near
					alignY = Alignment.Far;
					yText = (int)(markerY + shapeCfg.yddpk / 2d + labelDistance);
				}
				else if (marker.m_label.m_enumVertAlign == AlignmentVertical.Center)
				{
					alignY = Alignment.Center;
				}
				else if (marker.m_label.m_enumVertAlign == AlignmentVertical.Top)
				{ //far
					alignY = Alignment.Near;
					yText = (int)(markerY - shapeCfg.yddpk / 2d - labelDistance);
				}
				if (marker.m_label.m_enumHorizAlign == AlignmentHorizontal.Left)
				{ //reverse ~ right
					alignX = Alignment.Near;
					xText = (int)(markerX - shapeCfg.yddpj / 2d - labelDistance);
				}
				else if (marker.m_label.m_enumHorizAlign == AlignmentHorizontal.Center)
				{
					alignX = Alignment.Center;
				}
				else if (marker.m_label.m_enumHorizAlign == AlignmentHorizontal.Right)
				{ //reverse ~ left
					alignX = Alignment.Far;
					xText = (int)(markerX + shapeCfg.yddpj / 2d + labelDistance);
				}

				// Flag labels follow the flag by the same offsets as the shape bounds.
				if (shape == Shape.Flag || shape == Shape.FlagLightning)
				{
					yOffsetForFlagStyles = -(int)(shapeCfg.yddpk / 2d);
					xOffsetForFlagStyles = (int)(shapeCfg.yddpj / 2d + shapeOutlineThickness / 2d);
					yText = yText + yOffsetForFlagStyles;
					xText = xText + xOffsetForFlagStyles;
				}
				// The item gets the label's qqfth by ref so it can share the measured rectangle.
				BatchTextDrawItem batchTextItem = new BatchTextDrawItem (marker, null, marker.m_label.m_strTitleText, 
					new PointFloat (xText, yText), marker.m_label.qqfeg, marker.m_label.qqfef, alignX, alignY, marker.m_label.m_dAngle, ref marker.m_label.qqfth);

				// Shadow items go in first so the text is drawn over them.
				if (marker.m_label.m_shadow != null)
				{ //render shadow first
					textItems.AddRange (marker.m_label.m_shadow.aqajm (batchTextItem));
				}
				textItems.Add (batchTextItem); //render actual text over shadow

				//text background
				if (marker.m_label.qqfth == RectangleRD.Empty)
				{
					marker.m_label.qqfth = dsvcm (marker.m_label.m_strTitleText, marker.m_label.qqfeg); //this may cause delay from font loading management
				}
				batchTextItem.m_rectFTextMeasured = marker.m_label.qqfth;
				//render the background
				PointFloat translatedText = khroz (batchTextItem, dsvcm);

				RectangleRD backgroundRectFinal = new RectangleRD (translatedText.X - marker.m_label.qqfth.Width / 2f, translatedText.Y - marker.m_label.qqfth.Height / 2f, marker.m_label.qqfth.Width, marker.m_label.qqfth.Height);

				// The background is drawn now, while the text waits for the batch, so the text
				// ends up on top.
				khrvm (backgroundRectFinal, new PointFloat (0.5f, 0.5f), marker.m_label.m_fill, false, RectangleRD.Empty,
					marker.m_label.m_dAngle, marker.m_label.m_border.m_style, (float)marker.m_label.m_border.m_dWidth,
					marker.m_label.m_border.qqfdz, marker.m_label.m_border.qqfea, backgroundOption);


				// Stores the background rectangle with each value truncated to whole pixels.
				marker.m_label.qqftn.X = (float)(int)backgroundRectFinal.X;
				marker.m_label.qqftn.Y = (float)(int)backgroundRectFinal.Y;
				marker.m_label.qqftn.Width = (float)(int)backgroundRectFinal.Width;
				marker.m_label.qqftn.Height = (float)(int)backgroundRectFinal.Height;

			}
		}

		/// <summary>
		/// Resets hnjvi to -1000. It sets hnjvi to posX and draws the dashed line from khrpt only
		/// when an axis is given and inbxf returns true.
		/// </summary>
		private void khrym (SeriesEventMarker marker, eexgf shapeConfig, AxisY axisY, int posX)
		{ //should maybe check for dirty first
			marker.hnjvi = -1000;
			if (axisY != null)
				if (marker.inbxf ())
				{
					marker.hnjvi = posX;

					float top, height;
					int[] segmentParts;
					PointFloat[] lines = khrpt (shapeConfig, axisY, posX, out top, out height, out segmentParts);
					// A single segment uses the overload that takes one part count, while several
					// parts are passed as an array.
					if (segmentParts != null && segmentParts.Length == 1)
					{
						m_rd.MakeLineDrawData (ref marker.hnjvg, lines, true, 1f, LinePattern.Dash1, 1, LineAntialias.None, segmentParts[0], LineJointMitering.Round);
					}
					else
					{
						m_rd.MakeLineDrawData (lines, true, 1f, LinePattern.Dash1, 1, LineAntialias.None, 0, LineJointMitering.Round, segmentParts: segmentParts, 
							lineData: ref marker.hnjvg);
					}

					RectangleRD clip = m_rd.GetClipRect ();
					// The clip is the graph width inset by one pixel on each side, with top and
					// height from khrpt. If the marker's X axis has qqgts, its acfol gives the
					// horizontal extent instead.
					RectangleRD newClip = new RectangleRD (dsvge + 1, top, dsuza - dsvge - dsvgg - 2, height);
					if (marker.qqffl != null && marker.qqffl.qqgts != null)
					{
						newClip.X = marker.qqffl.qqgts.acfol.Left;
						newClip.Width = marker.qqffl.qqgts.acfol.Width;
					}

					m_rd.SetClipRect (newClip);
					m_rd.DrawWithDrawData (marker.hnjvg);

					//restore
					m_rd.SetClipRect (clip);
				}
		}

		/// <summary>
		/// Draws the legend boxes through khryo, only if at least one is visible.
		/// </summary>
		internal void khryn()
		{
			if (m_viewXY.m_listLegendBoxes == null || m_viewXY.m_listLegendBoxes.Count < 1)
			{
				return;
			}

			bool bRender = false;
			if (m_viewXY.m_listLegendBoxes != null) foreach (var legend in m_viewXY.m_listLegendBoxes) {
				if (legend.m_bVisible)
				{
					bRender = true;
					break;
				}
			}
			if (bRender == false)
			{
				return;
			}

			// khryo may change qqfll, so it is saved and afterwards restored and its rectangle
			// draw data dsvft rebuilt.
			RectangleRD rectAxisOld = m_viewXY.qqfll;

			m_rd.EnableAntiAlias (false);

			// Flushes pending rendering first so legend sizes can be measured from current data.
			khrjt (); //we need to know the actual width in dirty cases, so flush the rendering instances first

			for (int i = 0; i < m_viewXY.m_listLegendBoxes.Count; i++)
			{
				khryo (i);
			}

			if (rectAxisOld != m_viewXY.qqfll)
			{ //recreate the 2d painter with the necessary data
				m_viewXY.qqfll = rectAxisOld;
				m_rd.MakeRectangle (m_viewXY.qqfll, 0, ColorRD.White, ColorRD.White, ref dsvft);
			}
			// Sets the clip to RectangleRD.Empty after legends, not to a saved rectangle.
			m_rd.SetClipRect (RectangleRD.Empty);
		}

	}
}

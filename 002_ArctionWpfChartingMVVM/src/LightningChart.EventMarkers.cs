/*
 * Draws the chart event markers and the stock series that belong to one X axis. csmhy walks the
 * view's event marker list and works out each visible marker's screen point. It passes that point
 * to csmhz, which draws the marker shape, stores its hit rectangle and queues its label text; for
 * series markers it also calls csmia. Label text goes into one of three lists, and those lists are
 * drawn only after every marker shape. csmib draws candlestick, OHLC and HLC bars for the stock
 * series tied to the axis. All of these methods share the renderer's clip rectangle, so each
 * temporary clip set through tdbqn is followed by restoring the previous rectangle.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Arction.RenderingEngine;
using Arction.RenderingEngine11;
using Arction.RenderingEngine9;
using Arction.DirectX;
using Arction.RenderingDefinitions;
using Arction.Licensing;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.SeriesXY;
using Arction.Wpf.ChartingMVVM.SeriesXY.Bar;
using Arction.Wpf.ChartingMVVM.SeriesXY.BoxPlot;
using Arction.Wpf.ChartingMVVM.SeriesXY.Bufferclasses;
using Arction.Wpf.ChartingMVVM.SeriesXY.Candlestick;
using Arction.Wpf.ChartingMVVM.SeriesXY.PolyPolar;
using Arction.Wpf.ChartingMVVM.SeriesXY.Heatmap;
using Arction.Wpf.ChartingMVVM.Constants;
using Arction.Wpf.ChartingMVVM.EventMarkers;
using Arction.Wpf.ChartingMVVM.LineComment;
using Arction.Wpf.ChartingMVVM.Annotations;
using Arction.Wpf.ChartingMVVM.Legend;
using Arction.Wpf.ChartingMVVM.SpiderChart;
using Arction.Wpf.ChartingMVVM.Polar;
using Arction.Wpf.ChartingMVVM.RectSeries;
using System.Windows.Threading;


namespace Arction.Wpf.ChartingMVVM
{
#pragma warning disable 0282
	public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
		private void csmhy(AxisX xAxis, double rangeMin, double rangeMax, int graphIndex)
		{

			// A null or empty marker list returns before the clip rectangle is touched, so nothing
			// has to be restored.
			if (m_viewXY.m_listChartEventMarkers == null || m_viewXY.m_listChartEventMarkers.Count < 1)
				return;

			float f_Xcrd, f_Ycrd;
			// Each list is drawn later under its own clip: the first with no clip, the second with
			// the default clip, and the third with the graph rectangle intersected with the
			// default.
			var listSwingEyeEventMarkers = new List<BatchTextDrawItem>();
			var listSwingEyeEventMarkersOverlapped = new List<BatchTextDrawItem>(9);
			var listLineSeriesEventMarkers = new List<BatchTextDrawItem>();

			// The rectangle taken here is the one tdbqn reinstates after every temporary clip
			// change below.
			RectangleRD rectDefault = rdxsi.tdbqm();
			// Intersecting xmigm with the default keeps graph-clipped markers inside both
			// rectangles.
			RectangleRD rectDefaultForThisAxis = RectangleRD.Intersect(m_viewXY.xmigm, rectDefault);

			if (m_viewXY.m_listChartEventMarkers != null)
			{
				foreach (ChartEventMarker markerCEM in m_viewXY.m_listChartEventMarkers ?? Enumerable.Empty<ChartEventMarker>())
				{
					// yspxo runs before the visibility test, so hidden X-bound markers without
					// xmiaq get it too.
					if (markerCEM.xmiaq == null && markerCEM.m_bBindToXAxis == true)
						markerCEM.yspxo(m_viewXY);

					if (markerCEM.m_bVisible == false)
						continue;

					if (markerCEM.m_bBindToXAxis == true)
					{
						// Markers attached to another X axis, or whose value fpflz rejects for
						// this axis, are skipped entirely.
						if (markerCEM.xmiaq != xAxis || AxisX.fpflz(xAxis, 0, markerCEM.m_dXValue, markerCEM.m_bClipInsideXRange) == false)
							continue;
						f_Xcrd = Convert.ToSingle(xAxis.fpfkx(markerCEM.m_dXValue, rangeMin, rangeMax));
					}
					else
					{
						// Unbound markers start at X 0, so their horizontal place comes only from
						// the offset or the xmiap branch below.
						f_Xcrd = 0f;
					}

					// rdxkb serves as the bottom edge. Example: rdxkb 400, top margin 30 and
					// bottom margin 50 give GraphCenter (400-50+30)/2 = 190, which is midway
					// between 30 and 350.
					switch (markerCEM.m_enumVertPosition)
					{
						case ChartEventMarkerVerticalPosition.Top:
							f_Ycrd = 0f;
							break;

						case ChartEventMarkerVerticalPosition.GraphTop:
							f_Ycrd = m_viewXY.m_iMarginTop;
							break;

						case ChartEventMarkerVerticalPosition.GraphCenter:
							f_Ycrd = (rdxkb - m_viewXY.m_iMarginBottom + m_viewXY.m_iMarginTop) / 2f;
							break;

						case ChartEventMarkerVerticalPosition.GraphBottom:
							f_Ycrd = rdxkb - m_viewXY.m_iMarginBottom;
							break;

						case ChartEventMarkerVerticalPosition.Bottom:
							f_Ycrd = rdxkb;
							break;

						// Any other enum value falls back to the GraphCenter formula.
						default:
							f_Ycrd = (rdxkb - m_viewXY.m_iMarginBottom + m_viewXY.m_iMarginTop) / 2f;
							break;
					}

					// When xmiap is set, the point comes from xmiao and replaces the coordinates
					// computed above.
					if (markerCEM.xmiap == true)
					{
						if (rdxjp == ryeba.yfydm)
						{
							// With no xmiar this uses the first Y axis, so the Y axis list must
							// not be empty on this path.
							AxisY axY = markerCEM.xmiar ?? m_viewXY.m_listYAxes[0];
							f_Xcrd = xAxis.ValueToCoord(markerCEM.xmiao.X, true);
							f_Ycrd = axY.kwhvt(markerCEM.xmiao.Y);
						}
						else
						{
							// The offset subtracted here is added back at the next step. Example:
							// xmiad 100, xmiaf 5, offset 10 and xmiof 2 give 97, which becomes
							// 107.
							if (markerCEM.m_bBindToXAxis == true)
								f_Xcrd = xAxis.ValueToCoord(markerCEM.xmiao.X, true);
							else
								f_Xcrd = Convert.ToSingle(markerCEM.xmiad + markerCEM.xmiaf - markerCEM.m_offset.m_iX) + markerCEM.xmiof;
							if (markerCEM.xmiar != null)
								f_Ycrd = markerCEM.xmiar.kwhvt(markerCEM.xmiao.Y);
							else
								f_Ycrd = Convert.ToSingle(markerCEM.xmiae + markerCEM.xmiag - markerCEM.m_offset.m_iY) + markerCEM.xmiog;
						}
					}

					// The offset is applied in every case, including the xmiap branch.
					f_Xcrd += Convert.ToSingle(markerCEM.m_offset.m_iX);
					f_Ycrd += Convert.ToSingle(markerCEM.m_offset.m_iY);

					// The clip flags choose the list and the clip. Clip-inside-graph uses the axis
					// graph rectangle, no X-range clip uses no clip at all, and the remaining case
					// uses the default. The last argument is false only in the no-clip case.
					if (markerCEM.m_bClipInsideGraph == true)
					{
						rdxsi.tdbqn(rectDefaultForThisAxis);
						csmhz<PointShapeStyle>(f_Xcrd, f_Ycrd, markerCEM, 0, ref listLineSeriesEventMarkers, markerCEM.m_bClipInsideXRange || markerCEM.m_bClipInsideGraph);
						rdxsi.tdbqn(rectDefault);
					}
					else if (markerCEM.m_bClipInsideXRange == false)
					{
						rdxsi.tdbqn(RectangleRD.Empty);
						csmhz<PointShapeStyle>(f_Xcrd, f_Ycrd, markerCEM, 0, ref listSwingEyeEventMarkers, markerCEM.m_bClipInsideXRange || markerCEM.m_bClipInsideGraph);
						rdxsi.tdbqn(rectDefault);
					}
					else
					{
						// This branch leaves the clip at the default, so no restore is needed.
						rdxsi.tdbqn(rectDefault);
						csmhz<PointShapeStyle>(f_Xcrd, f_Ycrd, markerCEM, 0, ref listSwingEyeEventMarkersOverlapped, markerCEM.m_bClipInsideXRange || markerCEM.m_bClipInsideGraph);
					}
				}
			}


			// Labels are drawn in batches after all marker shapes, each list under the same clip
			// its marker was drawn with.
			if (listSwingEyeEventMarkers.Count > 0)
			{
				rdxsi.tdbqn(RectangleRD.Empty);
				rdxsi.tdbql(listSwingEyeEventMarkers);
				rdxsi.tdbqn(rectDefault);
			}

			if (listSwingEyeEventMarkersOverlapped.Count > 0)
			{
				rdxsi.tdbqn(rectDefault);
				rdxsi.tdbql(listSwingEyeEventMarkersOverlapped);
			}

			if (listLineSeriesEventMarkers.Count > 0)
			{
				rdxsi.tdbqn(rectDefaultForThisAxis);
				rdxsi.tdbql(listLineSeriesEventMarkers);
				rdxsi.tdbqn(rectDefault);
			}
		}

		/// <summary>
		/// Draws one marker at a point already computed. It then stores the marker's hit rectangle
		/// and queues its label text into textItems.
		/// </summary>
		private void csmhz<TStyle>(float xCoord, float yCoord, EventMarkerCommonBase<TStyle> marker, int rectIndex, ref List<BatchTextDrawItem> textItems, bool clipToXRange) where TStyle : ChartNode
		{
			// When xjarz reports true for either coordinate, nothing happens: no shape is drawn,
			// no rectangle is stored and no label is queued.
			if (ChartTools.xjarz(xCoord) || ChartTools.xjarz(yCoord))
				return;

			ryecu node = marker.ioxsz;
			float circleMargin = (float)node.xqgce;
			// With clipToXRange set, the shape is skipped only when its half width lies entirely
			// outside the graph margins. Example: width 10 and left margin 40 skip xCoord 34 (34+5
			// < 40) but draw xCoord 36. The rectangle and label below are still processed.
			if (!(clipToXRange && (xCoord + node.xqgbj / 2 < m_viewXY.m_iMarginLeft || xCoord - node.xqgbj / 2 > rdxkc - m_viewXY.m_iMarginRight)))
			{
				int x = MathRoutines.RoundToInt(xCoord);
				// The bitmap is stretched to the node's width and height around the point, using
				// the 0.5 anchor, and is disposed right after drawing.
				if (node.xqgbx == Shape.Bitmap && node.xqgby != null)
				{
					BitmapFill bmpImage = new BitmapFill(null);
					bmpImage.xmhzd = node.xqgby;
					bmpImage.m_enumLayout = BitmapFillLayout.Stretch;
					bmpImage.xmhyy = Arction.RenderingDefinitions.ColorRD.White;
					rdxsi.tdbrc(new PointFloat(0.5f, 0.5f), new PointFloat(xCoord, yCoord), new SizeFloat((float)node.xqgbj, (float)node.xqgbk), bmpImage, (float)node.xqgbr, 0);
					bmpImage.Dispose();
				}
				else if ((marker.xmhzw == MouseHighlight.None))
				{
					// Series event markers also get csmia after their shape is drawn.
					rdxsi.tdbra(node, x, MathRoutines.RoundToInt(yCoord));
					if (marker is SeriesEventMarker)
					{
						csmia(marker as SeriesEventMarker, node, marker.xmiar, x);
					}
				}
				else
				{
					// The five colors are saved, blended 50 toward the highlight color for this
					// draw, and then restored, so the node keeps its own colors.
					ColorRD tmpColor = node.xqgbl;
					ColorRD tmpColor2 = node.xqgbm;
					ColorRD tmpColor3 = node.xqgbn;
					ColorRD tmpColor4 = node.xqgbv;
					ColorRD tmpColor5 = node.xqgca;
					ColorRD highLightColor = ExtensionsClass.jdoza(DefaultColors.srgim);
					// Blink uses rdxjh instead, and rdxjz is incremented on each blinking draw.
					if (marker.m_mouseHighlight == Highlight.Blink)
					{
						rdxjz++;
						highLightColor = rdxjh;
					}
					

					node.xqgbl = node.xqgbl.CalculateGradient(highLightColor, 50);
					node.xqgbm = node.xqgbm.CalculateGradient(highLightColor, 50);
					node.xqgbn = node.xqgbn.CalculateGradient(highLightColor, 50);
					node.xqgbv = node.xqgbv.CalculateGradient(highLightColor, 50);
					node.xqgca = node.xqgca.CalculateGradient(highLightColor, 50);

					rdxsi.tdbra(node, x, MathRoutines.RoundToInt(yCoord));

					if (marker is SeriesEventMarker)
					{
						csmia(marker as SeriesEventMarker, node, marker.xmiar, x);
					}

					node.xqgbl = tmpColor;
					node.xqgbm = tmpColor2;
					node.xqgbn = tmpColor3;
					node.xqgbv = tmpColor4;
					node.xqgca = tmpColor5;
				}
			}

			// For flags the rectangle is shifted right by iwX and up by half the height. Example:
			// width 20, height 16, xqgce 4 and xqgbu 2 give ibX -8 and iwX 12. The flag rectangle
			// then has its left edge at x and its top at y-18, with size 24 by 20. Other shapes
			// get (x-12, y-10, 24, 20).
			int ibX = -(int)(node.xqgbk / 2);
			int iwX = (int)(node.xqgbj / 2 + circleMargin / 2);
			float margin = (float)node.xqgbu;
			RectangleRD rect;
			if (node.xqgbx == Shape.Flag || node.xqgbx == Shape.FlagLightning)
			{
				rect = new RectangleRD((float)(xCoord + iwX - node.xqgbj / 2 - margin), (float)(yCoord + ibX - node.xqgbk / 2 - margin), (float)(node.xqgbj + (2 * margin)), (float)(node.xqgbk + (2 * margin)));
			}
			else
			{
				rect = new RectangleRD((float)(xCoord - node.xqgbj / 2 - margin), (float)(yCoord - node.xqgbk / 2 - margin), (float)(node.xqgbj + (2 * margin)), (float)(node.xqgbk + (2 * margin)));
			}

			// csmhy always passes 0, so its markers write xmjhk.
			if (rectIndex == 1)
				marker.xmjhl = rect;
			else
				marker.xmjhk = rect;

			// Top and Bottom move the label anchor past half the shape height plus m_iDistance,
			// and Left and Right do the same with half the width. Center keeps the marker point.
			// Shifted values are truncated to int.
			if (marker.m_label != null && marker.m_label.m_bVisible == true)
			{
				Alignment hAlign = Alignment.Center;
				Alignment vAlign = Alignment.Near;
				float xIn = xCoord;
				float yIn = yCoord;
				int margin2 = marker.m_label.m_iDistance;
				if (marker.m_label.m_enumVertAlign == AlignmentVertical.Bottom)
				{
					vAlign = Alignment.Far;
					yIn = (int)(yCoord + (node.xqgbk / 2) + margin2);
				}
				else if (marker.m_label.m_enumVertAlign == AlignmentVertical.Center)
				{
					vAlign = Alignment.Center;
				}
				else if (marker.m_label.m_enumVertAlign == AlignmentVertical.Top)
				{
					vAlign = Alignment.Near;
					yIn = (int)(yCoord - (node.xqgbk / 2) - margin2);
				}

				if (marker.m_label.m_enumHorizAlign == AlignmentHorizontal.Left)
				{
					hAlign = Alignment.Near;
					xIn = (int)(xCoord - (node.xqgbj / 2) - margin2);
				}
				else if (marker.m_label.m_enumHorizAlign == AlignmentHorizontal.Center)
				{
					hAlign = Alignment.Center;
				}
				else if (marker.m_label.m_enumHorizAlign == AlignmentHorizontal.Right)
				{
					hAlign = Alignment.Far;
					xIn = (int)(xCoord + (node.xqgbj / 2) + margin2);
				}

				// The flag shift applied to the hit rectangle is also applied to the label anchor.
				if (node.xqgbx == Shape.Flag || node.xqgbx == Shape.FlagLightning)
				{
					ibX = -(int)(node.xqgbk / 2);
					iwX = (int)(node.xqgbj / 2 + circleMargin / 2);
					yIn += ibX;
					xIn += iwX;
				}

				BatchTextDrawItem extraText = new BatchTextDrawItem(marker, null, marker.m_label.m_strTitleText, new PointFloat(xIn, yIn), marker.m_label.xmhzl, marker.m_label.xmhzk, hAlign, vAlign, marker.m_label.m_dAngle, ref marker.m_label.xmioi);

				extraText.m_rectFTextMeasured = rdxnq(marker.m_label.m_strTitleText, marker.m_label.xmhzl);

				// Draw shadow for text
				if (marker.m_label.m_shadow != null)
				{
					// Shadow items are added before the text, so they are drawn beneath it in the
					// batch.
					textItems.AddRange(marker.m_label.m_shadow.iasig(extraText));
				}

				textItems.Add(extraText);

				// Prepare background shape.
				SharedFont extraSimpleTextMeasured = new SharedFont(marker.m_label.xmhzl, marker.m_label.xmhzl.Size * 0.9f);
				// The background is sized from the text measured at 0.9 times the font size. The
				// result is stored in xmioi, which the text item above also holds by ref.
				marker.m_label.xmioi = rdxnq(marker.m_label.m_strTitleText, extraSimpleTextMeasured);

				// The background rectangle is centered on the point cslws returns for the text
				// item.
				PointFloat pointText = cslws(extraText, rdxnq);
				RectangleRD rectLabelBg = new RectangleRD(pointText.X - marker.m_label.xmioi.Width / 2, pointText.Y - marker.m_label.xmioi.Height / 2, marker.m_label.xmioi.Width, marker.m_label.xmioi.Height);

				// Draw background shape for text
				csmjm(rectLabelBg, new PointFloat(0.5f, 0.5f), marker.m_label.m_fill, false, RectangleRD.Empty, marker.m_label.m_dAngle, marker.m_label.m_border.m_style, Convert.ToSingle(marker.m_label.m_border.m_dWidth), marker.m_label.m_border.xmhze, marker.m_label.m_border.xmhzf);
			}
		}

		private void csmia(SeriesEventMarker marker, ryecu shapeNode, AxisY yAxis, int xCoord)
		{
			// aivxm stays -1000 when the method returns early; otherwise it holds the marker's X
			// pixel.
			marker.aivxm = -1000;

			if (yAxis == null || marker.umpjz() == false)
				return;

			marker.aivxm = xCoord;

			float fRangeTop;
			float fRangeHeight;
			int[] alVertexOffsets;
			// cslxp supplies the outline points, the vertical range top and height used for the
			// clip, and the vertex offsets.
			PointFloat[] apfCoords = cslxp(shapeNode, yAxis, xCoord, out fRangeTop, out fRangeHeight, out alVertexOffsets);

			ryehh wtfPolyRAbor = null;
			// A single vertex offset goes through tdbqe; any other offset array goes through
			// tdbqf.
			if (alVertexOffsets != null && alVertexOffsets.Length == 1)
				wtfPolyRAbor = rdxsi.tdbqe(apfCoords, true, 1f, (LinePattern)(-1), 1, 0, alVertexOffsets[0], LineJointMitering.Default, false, false);
			else
				rdxsi.tdbqf(apfCoords, true, 1f, (LinePattern)(-1), 1, 0, 0, LineJointMitering.Default, false, false, alVertexOffsets, ref wtfPolyRAbor);

			// Set GraphArea on Render Target
			RectangleRD rectDefaultForThisAxis = rdxsi.tdbqm(), newRectDefaultForThisAxis =
				new RectangleRD(rdxri + 1, fRangeTop, rdxkc - rdxri - rdxrk - 2, fRangeHeight);
			// The default clip spans from rdxri+1 to one pixel inside rdxkc-rdxrk. Example: 800,
			// 50 and 30 give X 51 and width 718. When the marker's X axis has xmjos, that
			// horizontal span replaces it.
			if (marker.xmiaq != null && marker.xmiaq.xmjos != null)
			{
				newRectDefaultForThisAxis.X = marker.xmiaq.xmjos.cunxg.Left;
				newRectDefaultForThisAxis.Width = marker.xmiaq.xmjos.cunxg.Width;
			}
			rdxsi.tdbqn(newRectDefaultForThisAxis);
			rdxsi.tdbpz(wtfPolyRAbor, true);
			rdxsi.tdbqn(rectDefaultForThisAxis);

			// The geometry is disposed after drawing.
			wtfPolyRAbor.Dispose();
		}

		/// <summary>
		/// Draws the visible stock series on xAxis whose behind-line-series flag matches
		/// behindLineSeries, into the graph rectangle selected by rectIndex.
		/// </summary>
		private void csmib(AxisX xAxis, double rangeMin, double rangeMax, int rectIndex, double reservedValue, int reservedIndex, bool behindLineSeries)
		{
			if (rdxsi == null)
				return;
			if (m_viewXY.m_listStockStickSeries.Count < 1)
				return;

			RectangleRD rectDefaultGraph;
			// rectIndex 0 selects xmjoj; any other value selects xmjok.
			if (rectIndex == 0)
				rectDefaultGraph = xAxis.xmjoj;
			else
				rectDefaultGraph = xAxis.xmjok;

			// The fpfks result only matters for rectIndex 0, where it adds clipping to the xmjol
			// entry of xmjoo.ywtpk.
			bool bPrevAppliedRes = xAxis.fpfks(rectIndex);

			// This geometry is combined with the candlestick values geometry for every bar and is
			// disposed after all series.
			ryehh wtfLineRAbor = rdxsi.tdbqj(rectDefaultGraph, 0.0d, Arction.RenderingDefinitions.ColorRD.White, Arction.RenderingDefinitions.ColorRD.White, 0.0d);

			YAxesLayout en_layout = YAxesLayout.Layered;
			if (m_viewXY.m_axisLayout != null)
				en_layout = m_viewXY.m_axisLayout.m_YAxesLayout;

			// bDisableRes decides whether the clip is set before or after the tdbpt to tdbpu block
			// inside the loop.
			bool bDisableRes = !(rdxsh.txfpf == ryeba.yfydq);
			foreach (StockSeries sStick in m_viewXY.m_listStockStickSeries)
			{
				if (sStick.m_bVisible == false)
					continue;
				if (sStick.xmiaq != xAxis)
					continue;
				if (sStick.xmiar == null)
					continue;
				if (sStick.m_bBehindLineSeries != behindLineSeries)
					continue;
				// Points and no style?
				if (sStick.xmiyx == 0)
					continue;

				// The Layered layout forces index 0, so only the other layouts skip series whose Y
				// axis is missing from the list.
				int iIndexYAxis = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.IndexOf(sStick.xmiar) : -1;
				if (en_layout == YAxesLayout.Layered)
					iIndexYAxis = 0;
				if (iIndexYAxis < 0)
					continue;

				float fStackTopTemp, fStackHeightTemp;
				sStick.xmiar.GetGraphSegmentTopAndHeight(out fStackTopTemp, out fStackHeightTemp);

				RectangleRD rectDefaultClipped = rectDefaultGraph;

				if (rectIndex == 0 && bPrevAppliedRes)
				{
					// The xmjol index is range-checked before use; when it is out of range, the
					// clip stays the graph rectangle.
					if (0 <= xAxis.xmjol && xAxis.xmjol < xAxis.xmjoo.ywtpk.Count)
					{
						RectangleRD rdClip = xAxis.xmjoo.ywtpk[xAxis.xmjol].cunxg;
						rdClip.Intersect(rectDefaultClipped);
						rectDefaultClipped = rdClip;
					}
				}
			
				// xmizr and xmizt are set to rangeMin and -1 only for qftrc and then restored, so
				// the series keeps its own values.
				double fPrevVal = sStick.xmizr;
				sStick.xmizr = rangeMin;
				int iPrevIndex = sStick.xmizt;
				sStick.xmizt = -1;
				StockSeriesPointCoordinates[] shapeCoords = sStick.qftrc(rangeMin, rangeMax, rdxkc, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, 0, rangeMin, 0, 0);
				sStick.xmizr = fPrevVal;
				sStick.xmizt = iPrevIndex;
				if (shapeCoords != null)
				{
					ColorRD clrBodyDoji = sStick.xmiyu;
					ColorRD clrBodyDept = sStick.xmiyv;
					ColorRD clrFillUpGrad = sStick.m_fillUp.xmhzk;
					ColorRD clrFillDwGrad = sStick.m_fillDown.xmhzk;
					ColorRD clrFillUp = sStick.m_fillUp.xmhzo;
					ColorRD clrFillDw = sStick.m_fillDown.xmhzo;

					// Allocate line style.
					LineStyle lineNew = new LineStyle(null);

					RectangleRD clipGraphSegment = rectDefaultGraph;

					// The segment clip applies only to Stacked or Segmented layouts, where it
					// narrows rectDefaultClipped to the Y axis segment.
					if (sStick.m_bLimitYToStackSegment)
					{
						// Stacked, generated and segmnented mode.
						if (en_layout == YAxesLayout.Stacked || en_layout == YAxesLayout.Segmented)
						{
							// Clip to graph segment.
							clipGraphSegment = new RectangleRD(rectDefaultClipped.Left, fStackTopTemp, rectDefaultClipped.Width, fStackHeightTemp);
							clipGraphSegment.Intersect(rectDefaultClipped);
							rectDefaultClipped = clipGraphSegment;
						}
					}

					ryehh wtfCandlestickValuesRAbor = null;
					// csmjc builds extra geometry only when xmiym is set; otherwise the tdbpt
					// block is skipped.
					if (sStick.xmiym != null)
					{
						wtfCandlestickValuesRAbor = csmjc(sStick, rangeMin, rangeMax, fStackTopTemp, fStackHeightTemp);
					}

					for (int iCoordIndex = 0; iCoordIndex < shapeCoords.Length; iCoordIndex++)
					{
						StockSeriesPointCoordinates pointCoordinates = shapeCoords[iCoordIndex];

						// Set line width and colors.
						lineNew.xmhzk = shapeCoords[iCoordIndex].CloseAboveOpen ? clrBodyDoji : clrBodyDept;
						// The stick color follows CloseAboveOpen, and the width is the series
						// stick width.
						lineNew.m_dWidth = sStick.m_iStickWidth;

						// Draw line between... and apply clipping to high and low lines.
						ryehh wtfLineLowHighRAbor = rdxsi.tdbqd(new PointFloat[] { pointCoordinates.High, pointCoordinates.Low }, true, lineNew, false);
						if (bDisableRes)
							rdxsi.tdbqn(rectDefaultClipped);

						if (wtfCandlestickValuesRAbor != null)
						{
							rdxsi.tdbpt();
							rdxsi.tdbps(wtfLineRAbor);
							rdxsi.tdbpv(wtfCandlestickValuesRAbor);
							rdxsi.tdbpu();
						}

						// Draw polyline.
						if (!bDisableRes)
							rdxsi.tdbqn(rectDefaultClipped);
						rdxsi.tdbpz(wtfLineLowHighRAbor, true);
						wtfLineLowHighRAbor.Dispose();

						// OHLC and OptimizedCandleStick fill the open-close rectangle, but only
						// OHLC draws its border.
						if (sStick.m_style == StockStyle.OHLC || sStick.m_style == StockStyle.OptimizedCandleStick)
						{
							// Draw open-close rect.
							PointFloat sizeShape = new PointFloat(0.5f, 0.5f);

							Fill curFill = shapeCoords[iCoordIndex].CloseAboveOpen ? sStick.m_fillUp : sStick.m_fillDown;

							// Apply per close/open setting for fill.
							Arction.RenderingDefinitions.ColorRD clrDefGradient = curFill.xmhzk;
							Arction.RenderingDefinitions.ColorRD clrDef = curFill.xmhzo;
							// The fill colors are set from the values saved before the loop and
							// restored after drawing, so the shared Fill objects are left
							// unchanged.
							curFill.xmhzk = shapeCoords[iCoordIndex].CloseAboveOpen ? clrFillUpGrad : clrFillDwGrad;
							curFill.xmhzo = shapeCoords[iCoordIndex].CloseAboveOpen ? clrFillUp : clrFillDw;
							if (sStick.m_style == StockStyle.OHLC)
								csmjm(pointCoordinates.Range, sizeShape, curFill, false, m_viewXY.xmigm, 0f, sStick.m_border.m_style, (float)sStick.m_border.m_dWidth, sStick.m_border.xmhze, sStick.m_border.xmhzf);
							else
								csmjm(pointCoordinates.Range, sizeShape, curFill, false, m_viewXY.xmigm, 0f, BorderType.None, 0f, sStick.m_border.xmhze, sStick.m_border.xmhzf);

							curFill.xmhzk = clrDefGradient;
							curFill.xmhzo = clrDef;
						}
						else
						{
							// Draw HLC lines.
							if (shapeCoords[iCoordIndex].CloseAboveOpen)
							{
								PointFloat pointBottom = new PointFloat(pointCoordinates.Range.Left, pointCoordinates.Range.Bottom);
								if (xAxis.m_bReversed)
									pointBottom.X = pointCoordinates.Range.Right;

								// Draw line between... and apply clipping to high and low lines.
								PointFloat pointLowLine = new PointFloat(pointCoordinates.Low.X, pointCoordinates.Range.Bottom);
								wtfLineLowHighRAbor = rdxsi.tdbqd(new PointFloat[] { pointBottom, pointLowLine }, true, lineNew, false);

								// Draw polyline.
								rdxsi.tdbpz(wtfLineLowHighRAbor, true);
								wtfLineLowHighRAbor.Dispose();

								PointFloat pointHighLine = new PointFloat(pointCoordinates.Low.X, pointCoordinates.Range.Top);
								PointFloat pointTop = new PointFloat(pointCoordinates.Range.Right, pointCoordinates.Range.Top);
								if (xAxis.m_bReversed)
									pointTop.X = pointCoordinates.Range.Left;

								wtfLineLowHighRAbor = rdxsi.tdbqd(new PointFloat[] { pointHighLine, pointTop }, true, lineNew, false);

								// Draw polyline.
								rdxsi.tdbpz(wtfLineLowHighRAbor, true);
								wtfLineLowHighRAbor.Dispose();
							}
							else
							{
								// Draw top line.
								PointFloat pointTop = new PointFloat(pointCoordinates.Range.Left, pointCoordinates.Range.Top);
								if (xAxis.m_bReversed)
									pointTop.X = pointCoordinates.Range.Right;

								// Draw line between... and apply clipping to high and low lines.
								PointFloat pointHighLine = new PointFloat(pointCoordinates.High.X, pointCoordinates.Range.Top);
								wtfLineLowHighRAbor = rdxsi.tdbqd(new PointFloat[] { pointTop, pointHighLine }, true, lineNew, false);

								// Draw polyline.
								rdxsi.tdbpz(wtfLineLowHighRAbor, true);
								wtfLineLowHighRAbor.Dispose();

								// Draw bottom line.
								PointFloat pointLowLine = new PointFloat(pointCoordinates.Low.X, pointCoordinates.Range.Bottom);
								PointFloat pointBottom = new PointFloat(pointCoordinates.Range.Right, pointCoordinates.Range.Bottom);
								if (xAxis.m_bReversed)
									pointBottom.X = pointCoordinates.Range.Left;

								// Draw line between... and apply clipping to high and low lines.
								wtfLineLowHighRAbor = rdxsi.tdbqd(new PointFloat[] { pointLowLine, pointBottom }, true, lineNew, false);

								// Draw polyline.
								rdxsi.tdbpz(wtfLineLowHighRAbor, true);
								wtfLineLowHighRAbor.Dispose();
							}
						}
					}
					// Per-series resources are disposed after all of the series' bars are drawn.
					if (wtfCandlestickValuesRAbor != null)
						wtfCandlestickValuesRAbor.Dispose();
					lineNew.Dispose();
				}

				// Reset graph area clipping.
				csmif(xAxis.m_dMinimum, xAxis.m_dMaximum, sStick, 0);
				
				// Draw data is freed for every series that passed the filters, even when qftrc
				// returned null.
				sStick.FreeDrawData(false);
			}
			// The shared graph geometry is released after all series have been drawn.
			wtfLineRAbor.Dispose();
		}
	}
}

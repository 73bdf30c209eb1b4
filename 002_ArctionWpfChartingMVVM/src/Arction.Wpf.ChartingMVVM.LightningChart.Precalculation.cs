/*
 * Rebuilds the XY view's precalculated rendering data for one update. PerformPrecalculatedUpdate
 * checks the axes, builds a fresh ryehk context from the incoming data and lays out segments and
 * margins. It then resets Y-axis precalculation and walks through maps, grids, series,
 * accessories, labels and titles in a fixed order. PreCalcAndRenderSeries gives each X axis one
 * clip rectangle, or two for a sweeping axis whose scroll position lies in the trailing gap, and
 * passes each series list to the annotation path or the tile path. Both paths overwrite rdxri,
 * rdxrk and the view's left and right margins for each SeriesData and restore them afterwards.
 */
using Arction.RenderingEngine;
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.Annotations;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.SeriesXY;
using Arction.Wpf.ChartingMVVM.Titles;
using System;
using System.Collections.Generic;
using System.Windows;
using Arction.Wpf.ChartingMVVM.Views;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;

namespace Arction.Wpf.ChartingMVVM
{
	public sealed partial class LightningChart : System.Windows.Controls.ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, System.IDisposable
	{
		#region Precalculation methods

		/// <summary>
		/// Update only precalculated segments.
		/// </summary>
		/// <param name="data">Seriesdata</param>
		private void PerformPrecalculatedUpdate(ryehg data)
		{
			// Both early returns come before the try block, so with no view or an empty axis list
			// nothing is created and SchedulePrecalcRenderingToStack is not called.
			if (m_viewXY == null)
			{
				return;
			}
			m_viewXY.SetOwner(this);

			if (m_viewXY.m_listXAxes == null || m_viewXY.m_listYAxes == null || m_viewXY.m_listXAxes.Count < 1 || m_viewXY.m_listYAxes.Count < 1)
			{
				return;
			}
			ChartUpdateTypes upd;
			// The update type comes back through the out parameter and is copied into the render
			// options only when they exist.
			PreCalculatedChartUpdate(out upd);

			if (m_renderOptions != null)
			{
				m_renderOptions.UpdateType = upd;
			}
			PreClonePoints();
			// Captured before rdxjp is overwritten from the new data, so the finally block
			// schedules with the type of the previous update.
			ryeba prevRenderType = rdxjp;

			try
			{
				// Each call builds a new ryehk context from data; rdxsm is set to
				// RectangleRD.Empty here and handed back to tdbqn later to undo the graph-area
				// clips.
				rdxsi = new ryehk(data, this);
				SetContextRendererType(rdxsi);
				rdxjp = data.txfpf;
				if (m_viewXY.m_autoLabelLocator != null)
				{
					m_viewXY.m_autoLabelLocator.m_bRecalculate = true;
				}
				rdxsi.xegxk = false;

				rdxsm = RectangleRD.Empty;
				RenderingSetCoordinates();

				// If auto title height, update title.
				if (m_title != null && m_title.m_bVisible && !m_title.m_bAutoSizeUpdated && m_title.m_fAutoSizeHeight < 0)
				{
					// The condition holds only while m_fAutoSizeHeight is negative and
					// m_bAutoSizeUpdated is false, so once a measured height is stored this branch
					// is skipped.
					m_title.m_fAutoSizeHeight = AxisBase.MeasureString(m_title.m_strTitleText, m_title.sharedFont, m_title.m_dAngle, rdxnq).Height;
				}

				// Calculate segmentation.
				int iTempMarginLeft = m_viewXY.m_iMarginLeft = (int)m_viewXY.m_margins.Left;
				int iTempMarginRight = m_viewXY.m_iMarginRight = (int)m_viewXY.m_margins.Right;
				int iTempMarginTop = m_viewXY.m_iMarginTop = (int)m_viewXY.m_margins.Top;
				int iTempMarginBottom = m_viewXY.m_iMarginBottom = (int)m_viewXY.m_margins.Bottom;
				m_viewXY.OnBeforeXAxesArrange(rdxkc - rdxri - rdxrk, rdxnq);
				m_viewXY.OnXAxesArranged(rdxkc - rdxri - rdxrk, rdxnq);
				rdxpf.ArrangeSegments(m_viewXY, rdxnq, rdxkc, rdxkb, 5, rdxmv);
				m_viewXY.m_segmentInfoTable = m_viewXY.GetGraphSegmentInfo();
				// A non-negative result is thrown as InvalidSegmentForYAxis with the index in
				// brackets, e.g. "[2]". The exception still leaves through the finally block.
				int maxSeg = m_viewXY.GetInvalidSegmentAxisIndex();
				if (maxSeg >= 0)
				{
					throw new ChartException(this, MessageType.InvalidSegmentForYAxis, "[" + maxSeg.ToString() + "]", false);
				}
				// Layered is the fallback when the view has no axis layout object.
				YAxesLayout layout = YAxesLayout.Layered;
				if (m_viewXY.m_axisLayout != null)
				{
					layout = m_viewXY.m_axisLayout.m_YAxesLayout;
				}
				// Calculate segmentation before precalculation
				m_viewXY.m_segmentInfoTable = m_viewXY.GetGraphSegmentInfo();

				ViewXYYAxesRelatedParameters(rdxru, rdxsa, iTempMarginLeft, iTempMarginRight, iTempMarginTop, iTempMarginBottom, layout);
				rdxjg = true;


				// For render type yfydm the existing transforms are shifted by rdxku, with the Y
				// part truncated to int. For other types the device gets rdxsm, is cleared with
				// m_iColorRenderDeviceClear, and both transforms are reset.
				if (rdxjp == ryeba.yfydm)
				{
					if (rdxsi.xegxa != null)
					{
						rdxsi.xegxa.TranslateTransform(rdxku.X, (int)rdxku.Y);
					}
					if (rdxsi.xegxb != null)
					{
						rdxsi.xegxb.qeidk((int)rdxku.X, (int)rdxku.Y);
					}
				}
				else
				{
					rdxsi.tdbqn(rdxsm);
					rdxsi.tdbqh(m_iColorRenderDeviceClear);
					if (rdxsi.xegxa != null)
					{
						rdxsi.xegxa.ResetTransform();
					}
					if (rdxsi.xegxb != null)
					{
						rdxsi.xegxb.qeidg();
					}
				}

				// Precalc YAxis.
				if (m_viewXY.m_listYAxes != null)
				{
					// Every Y axis is marked not precalculated with segment index −1. Its
					// precalculated ticks are dropped only when custom ticks are off, so custom
					// tick lists survive the update.
					foreach (AxisY axis in m_viewXY.m_listYAxes)
					{
						axis.m_bPreCalculated = false;
						axis.m_iPreCalcSegmentIndex = -1;
						if (!axis.m_bCustomTicksEnabled)
						{
							axis.m_preCalcTicks = null;
						}
					}
				}
				m_viewXY.OnXAxesArranged(rdxkc - rdxri - rdxrk, rdxnq);


				m_viewXY.OnBeforeRenderingPrecalculations();
				m_viewXY.m_rectGraphArea = m_viewXY.GetGraphArea();

				// Free previous data.
				if (rdxsk != null)
				{
					rdxsk.Dispose();
				}
				// Create temporary instance context.
				rdxsk = rdxsi.tdbqj(m_viewXY.m_rectGraphArea, 0, Arction.RenderingDefinitions.ColorRD.White, Arction.RenderingDefinitions.ColorRD.White, 0);
				if (rdxsl != null)
				{
					rdxsl.Dispose();
				}
				// Create dynamic instance context for entire chart (for polyfill operations)
				rdxsl = rdxsi.tdbqj(new RectangleRD(0, 0, rdxkc, rdxkb), 0, Arction.RenderingDefinitions.ColorRD.White, Arction.RenderingDefinitions.ColorRD.White, 0);

				// A zero or negative graph area ends the update after one more GetGraphArea. The
				// message is raised only when margins are not auto-adjusted and the chart is
				// larger than one pixel both ways, so a collapsed control stays quiet.
				if (m_viewXY.m_rectGraphArea.Width <= 0 || m_viewXY.m_rectGraphArea.Height <= 0)
				{
					// When chart is rendered to very small size, the internal Graph area is corrupt. Reinitialize axes.
					if (_featureNumbers[8] > 0)
					{
						RenderingReInitAxes();
					}
					m_viewXY.m_rectGraphArea = m_viewXY.GetGraphArea();


					if (!m_viewXY.m_axisLayout.m_bAutoAdjustMargins)
					{
						if (1 < rdxkc && 1 < rdxkb)
						{
							FireMessage(MessageSeverity.Information, MessageType.InvalidPropertySetting, this, "Graph area is too small.", "", false, null);
						}
					}
					PostRenderProcessingPrecalculated();
					return;
				}
				// Calculate segmentation again as view is now changed.
				m_viewXY.m_segmentInfoTable = m_viewXY.GetGraphSegmentInfo();
				// Each count is 0 when its list is null.
				m_viewXY.m_iPreviousTimerRoundYAxisCount = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.Count : 0;
				m_viewXY.m_iPreviousTimerRoundXAxisCount = m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes.Count : 0;


				// Precalculate axes and graphic areas.

				m_viewXY.m_rectGraphAreaGradientFill.X = m_viewXY.m_rectGraphArea.X;
				m_viewXY.m_rectGraphAreaGradientFill.Y = m_viewXY.m_rectGraphArea.Y;
				m_viewXY.m_rectGraphAreaGradientFill.Width = m_viewXY.m_rectGraphArea.Width;
				m_viewXY.m_rectGraphAreaGradientFill.Height = m_viewXY.m_rectGraphArea.Height;

				// This holds the same array reference, not a copy. Entries 8 and 9 therefore show
				// the array after RenderingCalculatePrecalcAxisParams unless that call assigns a
				// new array. When both entries are zero or less, scheduling runs here with true
				// and then again in the finally block with false.
				byte[] featNumsBackup = _featureNumbers;
				RenderingCalculatePrecalcAxisParams();
				if (featNumsBackup[8] <= 0 && featNumsBackup[9] <= 0)
				{
					SchedulePrecalcRenderingToStack(prevRenderType, true);
					PostRenderProcessingPrecalculated();
					return;
				}


				ReCalcGraphArea();

				RectangleRD rectGraphArea = m_viewXY.m_rectGraphArea;
				if (rdxiy.m_tbMarginBorder.shesl())
				{
					InitializeGraphAreaGeometries();
				}

				// The fill is inset one pixel on every side, while the graph area only moves its
				// origin. For example, area (50, 30, 400, 200) gives fill (51, 31, 398, 198) and
				// area (51, 31, 399, 199).
				m_viewXY.m_rectGraphAreaGradientFill.X = m_viewXY.m_rectGraphArea.X + 1;
				m_viewXY.m_rectGraphAreaGradientFill.Y = m_viewXY.m_rectGraphArea.Y + 1;
				m_viewXY.m_rectGraphAreaGradientFill.Width = m_viewXY.m_rectGraphArea.Width - 2;
				m_viewXY.m_rectGraphAreaGradientFill.Height = m_viewXY.m_rectGraphArea.Height - 2;

				m_viewXY.m_rectGraphArea.X = m_viewXY.m_rectGraphArea.X + 1;
				m_viewXY.m_rectGraphArea.Y = m_viewXY.m_rectGraphArea.Y + 1;
				m_viewXY.m_rectGraphArea.Width = m_viewXY.m_rectGraphArea.Width - 1;
				m_viewXY.m_rectGraphArea.Height = m_viewXY.m_rectGraphArea.Height - 1;

				rdxsi.tdbqn(m_viewXY.m_rectGraphAreaGradientFill);

				// The world matrix is read from xegxb or xegxa depending on rdxsh.txfpf. It is
				// written back after the map block, so any change the map pass makes to it does
				// not reach grids and series.
				System.Drawing.Drawing2D.Matrix worldMatrix = null;

				if (rdxsh.txfpf == ryeba.yfydq)
				{
					worldMatrix = rdxsi.xegxb.srbgy;
				}
				else
				{
					worldMatrix = rdxsi.xegxa.Transform;
				}

				// A cancelled render stops here, before any X-axis data is precalculated.
				if (IsRenderingCancelled())
				{
					PostRenderProcessingPrecalculated();
					return;
				}


				// Check X axes that will Render Data.
				bool bAnySeriesXY = false;
				// There is no break, so every X axis runs PreCalculateDataAndUpdateData. The
				// update stops only when no axis has any SeriesData in m_listFirst.
				if (m_viewXY.m_listXAxes != null)
				{
					foreach (AxisX axisX in m_viewXY.m_listXAxes)
					{
						axisX.PreCalculateDataAndUpdateData(rdxkc, rdxkb, rdxri, rdxrj, rdxrk, rdxrl);

						if (axisX.m_sweepSeries.m_listFirst != null && 0 < axisX.m_sweepSeries.m_listFirst.Count)
						{
							bAnySeriesXY = true;
						}
					}
				}
				if (!bAnySeriesXY)
				{
					// No Series data to render! Skip rendering..
					PostRenderProcessingPrecalculated();
					return;
				}
				bool bRenderSeriesBeforeGridAndClear = true;
				// The map block needs a map and _featureNumbers entry 9 above zero. With a
				// negative m_iRenderIntensitySeriesBeforeLayerIndex, point-line series go on top.
				// Otherwise they are partly rendered here and the flag is cleared, which later
				// makes every X axis call PreCalcAndRenderFasterSeriesOnPartialClear.
				if (m_viewXY.m_map != null && _featureNumbers[9] > 0)
				{
					ReCalcMap();
					rdxqo = true;

					ReCalcMapLayers();

					PreCalcAndRenderBehindGrid(false);
					if (m_viewXY.m_map.m_iRenderIntensitySeriesBeforeLayerIndex < 0)
					{
						PreCalcAndRenderPointLineSeriesOnTop();
					}
					else
					{
						bRenderSeriesBeforeGridAndClear = false;
						PreCalcAndRenderPointLineSeriesPartially(true);
					}
					PreCalcAndRenderBehindGrid(true);

					ResetMapLayers();
					rdxqo = true;
				} // End draw maps



				if (rdxsh.txfpf == ryeba.yfydq)
				{
					rdxsi.xegxb.srbgy = worldMatrix;
				}
				else
				{
					rdxsi.xegxa.Transform = worldMatrix;
				}
				rdxsi.tdbqn(m_viewXY.m_rectGraphAreaGradientFill);





				// For triggering axes with a visible static major grid, only the grids marked
				// behind are precalculated here. The ones not behind follow each axis's series in
				// the loop below.
				if (m_viewXY.m_listXAxes != null)
				{
					foreach (AxisX axisX in m_viewXY.m_listXAxes)
					{
						if (axisX.m_enumScrollMode == XAxisScrollMode.Triggering && axisX.m_triggering.m_staticXGridMajorOptions.m_bVisible)
						{
							if (axisX.m_triggering.m_staticXGridMinorOptions.m_bVisible && axisX.m_triggering.m_staticXGridMinorOptions.m_bBehind)
							{
								PreCalculateGridMinor(axisX);
							}
							if (axisX.m_triggering.m_staticXGridMajorOptions.m_bBehind)
							{
								PreCalculateGridMajor(axisX);
							}
						}
						if (!bRenderSeriesBeforeGridAndClear && _featureNumbers[9] > 0)
						{
							PreCalcAndRenderFasterSeriesOnPartialClear(axisX);
						}
					}
				}

				// A single sweeping X axis turns off series-before-grid rendering for the whole
				// chart.
				bool bRenderSeriesBeforeGrid = true;
				int iLength = m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes.Count : 0;
				for (int i = 0; i < iLength; i++)
				{
					if (m_viewXY.m_listXAxes[i].m_enumScrollMode == XAxisScrollMode.Sweeping)
					{
						bRenderSeriesBeforeGrid = false;
					}
				}

				// With BehindSeries, CalculateSeries runs only when no axis sweeps. With
				// FrontOfSeries below, it runs after the series loop whatever the scroll modes.
				if (m_viewXY.m_axisLayout.m_gridVisibilityOrder == GridVisibilityOrder.BehindSeries)
				{
					if (bRenderSeriesBeforeGrid)
					{
						CalculateSeries(iLength);
					}
					PreCalcAxisXGrid(false, true);
				}

				if (m_viewXY.m_listBands != null)
				{
					foreach (Band band in m_viewXY.m_listBands)
					{
						band.m_bNeedsRenderResourceUpdate = true;
					}
				}
				if (m_viewXY.m_listConstantLineSeries != null)
				{
					foreach (ConstantLine series in m_viewXY.m_listConstantLineSeries)
					{
						series.m_bNeedsRenderResourceUpdate = true;
					}
				}

				PreCalcYAxisGridLines();
				// The current size and offsets are copied into rdxkd, rdxke, rdxkf and rdxkg
				// before the series passes change rdxri and rdxrk.
				rdxkd = rdxkb;
				rdxke = rdxkc;
				rdxkf = rdxri;
				rdxkg = rdxrk;


				// First series pass, with bRenderBehindAxes false: non-empty lists normally take
				// the tile path, and triggering grids not marked behind follow each axis.
				for (int iAxisXIndex = 0; iAxisXIndex < iLength; iAxisXIndex++)
				{
					AxisX axisX = m_viewXY.m_listXAxes[iAxisXIndex];

					if (axisX != null)
					{
						axisX.SetOwner(m_viewXY);
					}

					bool sweeping = axisX.m_enumScrollMode == XAxisScrollMode.Sweeping;
					PreCalcAndRenderSeries(bRenderSeriesBeforeGridAndClear, bRenderSeriesBeforeGrid, iAxisXIndex, axisX, sweeping, false);

					if (axisX.m_triggering != null)
					{
						if (axisX.m_triggering.m_staticXGridMajorOptions != null && axisX.m_triggering.m_staticXGridMajorOptions.m_bVisible)
						{
							if (axisX.m_triggering.m_staticXGridMinorOptions.m_bVisible && !axisX.m_triggering.m_staticXGridMinorOptions.m_bBehind)
							{
								PreCalculateGridMinor(axisX);
							}
							if (!axisX.m_triggering.m_staticXGridMajorOptions.m_bBehind)
							{
								PreCalculateGridMajor(axisX);
							}
						}
					}
				}

				if (m_viewXY.m_axisLayout.m_gridVisibilityOrder == GridVisibilityOrder.FrontOfSeries)
				{
					CalculateSeries(iLength);
					PreCalcAxisXGrid(false, true);
				}

				PreCalcAccessories();

				PreCalcAxisXGrid(true, false);
				// rdxsc is a one-shot flag. When it is set, the first rdxsa entries of rdxry draw
				// their labels image and the flag is cleared.
				if (rdxsc)
				{
					rdxsc = false;
					for (int i = 0; i < rdxsa; i++)
					{
						rdxry[i].DrawLabelsImage();
					}
				}
				rdxsi.tdbqm();
				// The graph area saved before the one-pixel inset is restored only for render type
				// yfydm; other types keep the inset area.
				if (rdxjp == ryeba.yfydm)
				{
					m_viewXY.m_rectGraphArea = rectGraphArea;
					if (rdxiy.m_tbMarginBorder.shesl())
					{
						InitializeGraphAreaGeometries();
					}
				}

				// rdxsm goes back to tdbqn before the axis labels, markers and titles are
				// precalculated.
				rdxsi.tdbqn(rdxsm);

				if (featNumsBackup[8] > 0)
				{
					PreCalcAxisXLabelsAndMarkers();
					PreCalcAxisXTitles();
				}

				// Second series pass, with bRenderBehindAxes true. PreCalcAndRenderSeries sends
				// every list it handles to PrecalculateAndRenderChartTransformedSeries, so this
				// pass recalculates series and their annotations instead of tiles.
				for (int iAxisXIndex = 0; iAxisXIndex < iLength; iAxisXIndex++)
				{
					AxisX axisX = m_viewXY.m_listXAxes[iAxisXIndex];

					PreCalcAndRenderSeries(bRenderSeriesBeforeGridAndClear, bRenderSeriesBeforeGrid, iAxisXIndex, axisX, axisX.m_enumScrollMode == XAxisScrollMode.Sweeping, true);
				}


				if (m_viewXY.m_listPolygonSeries != null)
				{
					foreach (PolygonSeries polySeries in m_viewXY.m_listPolygonSeries)
					{
						polySeries.FreeDrawData(false);
					}
				}

				// With entry 8 set, segments are arranged again with the same arguments as before,
				// axes are reinitialised and the top accessories are precalculated.
				if (featNumsBackup[8] > 0)
				{
					rdxpf.ArrangeSegments(m_viewXY, rdxnq, rdxkc, rdxkb, 5, rdxmv);
					RenderingReInitAxes();
					PreCalcAccessoriesTop(m_viewXY);
				}

				// Status 1 with rdxno, or with an academic licence, draws its notice and returns;
				// status 2 draws the watermark text. Those returns still pass through the finally
				// block.
				if (rdxok.Status == 1)
				{
					if (rdxno)
					{
						LicenseInfoShowRenderTrialPeriod();
						return;
					}
					if (rdxok.IsAcademic)
					{
						LicenseDrawStandardAcademic();
						return;
					}
				}
				else if (rdxok.Status == 2)
				{
					LicenseDrawTrialWatermarkText();
				}
			}
			finally
			{
				// Runs on every exit from the try block, including early returns and the
				// ChartException, and always passes false.
				SchedulePrecalcRenderingToStack(prevRenderType, false);
			}
		}

		/// <summary>
		/// Special method to draw Series with Filled grid.
		/// </summary>
		/// <param name="bRenderSeriesAfterClear">Should series be rendered after partial clear</param>
		/// <param name="bRenderSeriesBeforeGrid">Should Series be rendered before grid</param>
		/// <param name="index">Series index</param>
		/// <param name="axisX">The XAxis for this series</param>
		/// <param name="sweeping">Are we in sweep mode</param>
		/// <param name="bRenderBehindAxes">Should only the annotations of the series be calculated</param>
		private void PreCalcAndRenderSeries(bool bRenderSeriesAfterClear, bool bRenderSeriesBeforeGrid, int index, AxisX axisX, bool sweeping, bool bRenderBehindAxes = false)
		{
			// 1 selects a single clip rectangle; 2 splits the axis into a first and a second
			// rectangle.
			int sweepingGapSampleCount = 1;
			if (sweeping)
			{
				// Example: minimum 0, maximum 10 and m_dSweepingGapPercents 20 give range 10 and
				// gapSize 2. A scroll position above 8 takes the two-rectangle branch; any
				// position up to 8 keeps one rectangle.
				double range = axisX.m_dMaximum - axisX.m_dMinimum;
				double gapSize = axisX.m_dSweepingGapPercents * range / 100;
				if (axisX.m_dScrollPos > axisX.m_dMaximum - gapSize)
				{
					// Position is very close to right edges so the gap does not exist. Use approximation that uses only one series.
					sweepingGapSampleCount = 2;
				}

				if (sweepingGapSampleCount == 1)
				{
					// The single rectangle starts from the inset fill. When shesk() is true it
					// grows one pixel on every side, back to the graph-area edges.
					axisX.m_rectSeriesArea = m_viewXY.m_rectGraphAreaGradientFill;
					if (m_viewXY.m_tbMarginBorder.shesk())
					{
						axisX.m_rectSeriesArea.X -= 1;
						axisX.m_rectSeriesArea.Y -= 1;
						axisX.m_rectSeriesArea.Width += 2;
						axisX.m_rectSeriesArea.Height += 2;
					}

					// Draw the Series image in the correct segment
					int iTable = axisX.m_iGridSegmentIndex;
					// If m_iGridSegmentIndex is a valid index into the segment table, the clip
					// keeps the series area's left and width but takes its top and height from
					// that segment, e.g. top 40 and bottom 240 give height 200. Otherwise the
					// whole series area is used.
					if (iTable >= 0 && iTable < m_viewXY.m_segmentInfoTable.SegmentCount)
					{
						RectangleRD AAA = new RectangleRD(axisX.m_rectSeriesArea.Left, m_viewXY.m_segmentInfoTable.SegmentTops[iTable], axisX.m_rectSeriesArea.Width, m_viewXY.m_segmentInfoTable.SegmentBottoms[iTable] - m_viewXY.m_segmentInfoTable.SegmentTops[iTable]);
						rdxsi.tdbqn(AAA);
					}
					else
					{
						rdxsi.tdbqn(axisX.m_rectSeriesArea);
					}
					// The behind-axes pass only recalculates m_listFirst and its annotations; the
					// other pass renders tiles.
					if (bRenderBehindAxes)
					{
						PrecalculateAndRenderChartTransformedSeries(axisX, 0, 1, axisX.m_sweepSeries.m_listFirst, false, false);
						return;
					}
					PreCalcAndRenderTilesTransformedSeries(0, 1, bRenderSeriesAfterClear, bRenderSeriesBeforeGrid, index, axisX, axisX.m_sweepSeries.m_listFirst);
					return;
				}
				else
				{
					// Example: scroll position 9, range 10 and gapSize 2 give dCoordRight 1. The
					// first rectangle then starts at that value's coordinate and ends one pixel
					// before rdxkc − m_iMarginRight. A reversed axis starts at the fill's left
					// edge and ends one pixel before that coordinate.
					double dCoordRight = axisX.m_dScrollPos - range + gapSize;
					axisX.m_rectSeriesArea.X = MathRoutines.RoundToInt(axisX.ValueToCoord(dCoordRight, false));
					axisX.m_rectSeriesArea.Y = m_viewXY.m_rectGraphAreaGradientFill.Y;
					axisX.m_rectSeriesArea.Height = m_viewXY.m_rectGraphAreaGradientFill.Height;

					axisX.m_rectSeriesArea.Width = rdxkc - m_viewXY.m_iMarginRight - axisX.m_rectSeriesArea.X - 1;
					if (axisX.m_bReversed)
					{
						int iCoordLeft = (int)m_viewXY.m_rectGraphAreaGradientFill.X;
						axisX.m_rectSeriesArea.X = iCoordLeft;
						axisX.m_rectSeriesArea.Width = MathRoutines.RoundToInt(axisX.ValueToCoord(dCoordRight, false)) - iCoordLeft - 1;
					}


					axisX.m_rectSeriesArea.Y = m_viewXY.m_rectGraphAreaGradientFill.Y;
					axisX.m_rectSeriesArea.Height = m_viewXY.m_rectGraphAreaGradientFill.Height;
					if (m_viewXY.m_tbMarginBorder.shesk())
					{
						axisX.m_rectSeriesArea.Y -= 1;
						axisX.m_rectSeriesArea.Height += 2;
						axisX.m_rectSeriesArea.Width += 1;
					}


					RectangleRD crop = m_viewXY.m_rectGraphAreaGradientFill;

					// The gap in pixels comes from the width between the margins, e.g. (1000 − 50
					// − 50) × 20 / 100 = 180.
					int gapPixels = MathRoutines.RoundToInt((rdxkc - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight) * axisX.m_dSweepingGapPercents / 100);
					if (axisX.m_bReversed)
					{
						// Reversed axis: the second rectangle starts at the coordinate of scroll
						// position minus range. If that coordinate minus gapPixels falls left of
						// the crop, the width is the crop width minus gapPixels; otherwise it runs
						// to the crop's right edge.
						int iCoordRightReversed = MathRoutines.RoundToInt(axisX.ValueToCoordInternal(axisX.m_dScrollPos - range, false, null));

						axisX.m_rectSeriesAreaSecond.X = iCoordRightReversed;

						//IF (SCROLL to far left =toor edge - cropped area <0) ==> Crop into a smaller right side area
						if (iCoordRightReversed - gapPixels < crop.X)
						{
							axisX.m_rectSeriesAreaSecond.Width = crop.Width - gapPixels;
						}

						else//IF (SCROLL NOT to far left =toor edge - cropped area >0) ==> Crop into a smaller right area
						{
							axisX.m_rectSeriesAreaSecond.Width = crop.Right - axisX.m_rectSeriesAreaSecond.X;
						}
					}
					else
					{
						// Non-reversed axis: X starts at the crop's left edge and moves right by
						// however far the coordinate plus gapPixels passes rdxkc − m_iMarginRight.
						// For example, coordinate 900, gap 180 and edge 950 move X by 130. The
						// width is coordinate minus X, and a result of zero or less skips the
						// second list below.
						int iCoordRightLeft = MathRoutines.RoundToInt(axisX.ValueToCoordInternal(axisX.m_dScrollPos - range, false, null));
						axisX.m_rectSeriesAreaSecond.X = crop.X;

						//IF (SCROLL to far right > right margin - cropped area) ==> Crop into a smaller left side area
						if (iCoordRightLeft + gapPixels > rdxkc - m_viewXY.m_iMarginRight)
						{
							axisX.m_rectSeriesAreaSecond.X += iCoordRightLeft + gapPixels - (rdxkc - m_viewXY.m_iMarginRight);
						}
						axisX.m_rectSeriesAreaSecond.Width = iCoordRightLeft - axisX.m_rectSeriesAreaSecond.X;

					}

					// Left rect top position, same as m_viewXY.m_rectGraphArea.Top 
					axisX.m_rectSeriesAreaSecond.Y = crop.Y;
					// This axisX.m_rectSeriesAreaSecond.Width is defined above
					axisX.m_rectSeriesAreaSecond.Height = crop.Height;
					if (m_viewXY.m_tbMarginBorder.shesk())
					{ //To Calc correctly for example Pixel shader
						axisX.m_rectSeriesAreaSecond.X -= 1;
						axisX.m_rectSeriesAreaSecond.Y -= 1;
						axisX.m_rectSeriesAreaSecond.Height += 2;
						axisX.m_rectSeriesAreaSecond.Width += 1;
					}

					// Draw the Series image in the correct segment
					int iTable2 = axisX.m_iGridSegmentIndex;
					if (iTable2 >= 0 && iTable2 < m_viewXY.m_segmentInfoTable.SegmentCount)
					{
						RectangleRD left = new RectangleRD(axisX.m_rectSeriesArea.Left, m_viewXY.m_segmentInfoTable.SegmentTops[iTable2], axisX.m_rectSeriesArea.Width, m_viewXY.m_segmentInfoTable.SegmentBottoms[iTable2] - m_viewXY.m_segmentInfoTable.SegmentTops[iTable2]);
						rdxsi.tdbqn(left);
					}
					else
					{
						rdxsi.tdbqn(axisX.m_rectSeriesArea);
					}
					axisX.m_iCurrentSeriesIndex = 0;
					// A first rectangle with no width still sends m_listFirst down the annotation
					// path, with bRenderBehindAxes true outside the behind-axes pass.
					if (bRenderBehindAxes || axisX.m_rectSeriesArea.Width <= 0)
					{
						PrecalculateAndRenderChartTransformedSeries(axisX, 0, 2, axisX.m_sweepSeries.m_listFirst, false, !bRenderBehindAxes);
					}
					else
					{
						PreCalcAndRenderTilesTransformedSeries(0, 2, bRenderSeriesAfterClear, bRenderSeriesBeforeGrid, index, axisX, axisX.m_sweepSeries.m_listFirst);
					}

					// After each rectangle is used, its Y and height are reset to the full chart
					// height and the clip is cleared with Empty.
					axisX.m_rectSeriesArea.Y = 0;
					axisX.m_rectSeriesArea.Height = rdxkb;
					rdxsi.tdbqn(RectangleRD.Empty);

					if (axisX.m_rectSeriesAreaSecond.Width > 0)
					{
						int iTable3 = axisX.m_iGridSegmentIndex;
						if (iTable3 >= 0 && iTable3 < m_viewXY.m_segmentInfoTable.SegmentCount)
						{
							RectangleRD right = new RectangleRD(axisX.m_rectSeriesAreaSecond.Left, m_viewXY.m_segmentInfoTable.SegmentTops[iTable3], axisX.m_rectSeriesAreaSecond.Width, m_viewXY.m_segmentInfoTable.SegmentBottoms[iTable3] - m_viewXY.m_segmentInfoTable.SegmentTops[iTable3]);
							rdxsi.tdbqn(right);
						}
						else
						{
							rdxsi.tdbqn(axisX.m_rectSeriesAreaSecond);
						}
						if (bRenderBehindAxes || axisX.m_rectSeriesAreaSecond.Width <= 0)
						{
							PrecalculateAndRenderChartTransformedSeries(axisX, 1, 2, axisX.m_sweepSeries.m_listSecond, false, !bRenderBehindAxes);
						}
						else
						{
							PreCalcAndRenderTilesTransformedSeries(1, 2, bRenderSeriesAfterClear, bRenderSeriesBeforeGrid, index, axisX, axisX.m_sweepSeries.m_listSecond);
						}

						axisX.m_rectSeriesAreaSecond.Height = rdxkb;
						rdxsi.tdbqn(RectangleRD.Empty);
					}
				}
			}
			else
			{
				// Non-sweeping axes take their rectangle from CalculateAxisXChartTransformation
				// and use a single list.
				axisX.m_rectSeriesArea = CalculateAxisXChartTransformation(axisX);

				// Draw the Series image in the correct segment
				int iTable = axisX.m_iGridSegmentIndex;
				if (iTable >= 0 && iTable < m_viewXY.m_segmentInfoTable.SegmentCount)
				{
					RectangleRD updatedRectDrawing = new RectangleRD(axisX.m_rectSeriesArea.Left, m_viewXY.m_segmentInfoTable.SegmentTops[iTable], axisX.m_rectSeriesArea.Width, m_viewXY.m_segmentInfoTable.SegmentBottoms[iTable] - m_viewXY.m_segmentInfoTable.SegmentTops[iTable]);
					rdxsi.tdbqn(updatedRectDrawing);
				}
				else
				{
					rdxsi.tdbqn(axisX.m_rectSeriesArea);
				}
				if (axisX.m_sweepSeries.m_listFirst != null && 0 < axisX.m_sweepSeries.m_listFirst.Count)
				{
					// UpdateViewMargins and UpdateRenderingOffsets may change these four values,
					// so they are saved and restored and the next axis starts from the same state.
					int tempOffsetLeft = rdxri;
					int tempOffsetRight = rdxrk;
					int temp__iMarginLeft = m_viewXY.m_iMarginLeft;
					int temp__iMarginRight = m_viewXY.m_iMarginRight;

					UpdateViewMargins();
					UpdateRenderingOffsets();
					if (bRenderBehindAxes)
					{
						PrecalculateAndRenderChartTransformedSeries(axisX, 0, 1, axisX.m_sweepSeries.m_listFirst, false, false);
					}
					else
					{
						PreCalcAndRenderTilesTransformedSeries(0, 1, bRenderSeriesAfterClear, bRenderSeriesBeforeGrid, index, axisX, axisX.m_sweepSeries.m_listFirst);
					}

					rdxri = tempOffsetLeft;
					rdxrk = tempOffsetRight;
					m_viewXY.m_iMarginLeft = temp__iMarginLeft;
					m_viewXY.m_iMarginRight = temp__iMarginRight;
				}
			}
		}

		/// <summary>
		/// Method to calculate series transformed into Chart coordinates and their annotations.
		/// </summary>
		/// <param name="axisX">The XAxis for this series</param>
		/// <param name="segmentIndex">Segment index</param>
		/// <param name="coordIndex">Coordinate index</param>
		/// <param name="series">Series collection for defined segment</param>
		/// <param name="bBehind">Behind state of the annotations to handle</param>
		/// <param name="bRenderBehindAxes">Render behind axes state of the annotations to handle</param>
		private void PrecalculateAndRenderChartTransformedSeries(AxisX axisX, int segmentIndex, int coordIndex, List<SeriesData> series, bool bBehind, bool bRenderBehindAxes)
		{
			// A null or empty list returns without touching offsets, margins or the clip.
			if (series != null && 0 < series.Count)
			{
				int backupOffsetLeft = rdxri;
				int backupOffsetRight = rdxrk;
				int backupMarginLeft = m_viewXY.m_iMarginLeft;
				int backupMarginRight = m_viewXY.m_iMarginRight;


				// The rectangle from tdbqm is kept and passed back to tdbqn after the loop.
				RectangleRD rectCurrentGraphArea = rdxsi.tdbqm();
				bool bUseSeriesViewRect = axisX.UseSeriesViewRect(segmentIndex);

				for (int i = 0; i < series.Count; ++i)
				{
					SeriesData data = series[i];

					// Offsets and margins follow each series' view rectangle; e.g. rdxkc 1000 with
					// Left 60 and Right 940 gives left 60 and right 60.
					rdxri = m_viewXY.m_iMarginLeft = (int)data.m_axisViewRect.Left;
					rdxrk = m_viewXY.m_iMarginRight = (int)(rdxkc - data.m_axisViewRect.Right);

					// With UseSeriesViewRect, both branches take X and width from the series view
					// rectangle and Y and height from m_rectSeriesArea. Otherwise segment 0 uses
					// m_rectSeriesArea and the others m_rectSeriesAreaSecond. The index written
					// also depends on the segment.
					RectangleRD rect;
					if (segmentIndex == 0)
					{
						axisX.m_iCurrentSeriesIndex = i;
						if (bUseSeriesViewRect)
						{
							rect = new RectangleRD((int)data.m_axisViewRect.X, (int)axisX.m_rectSeriesArea.Y, (int)data.m_axisViewRect.Width, (int)axisX.m_rectSeriesArea.Height);
						}
						else
						{
							rect = axisX.m_rectSeriesArea;
						}
					}
					else
					{
						axisX.m_iCurrentSeriesIndexSecond = i;
						if (bUseSeriesViewRect)
						{
							rect = new RectangleRD((int)data.m_axisViewRect.X, (int)axisX.m_rectSeriesArea.Y, (int)data.m_axisViewRect.Width, (int)axisX.m_rectSeriesArea.Height);
						}
						else
						{
							rect = axisX.m_rectSeriesAreaSecond;
						}
					}

					// Calculate series.
					data = ReCalcSpecificSeries(segmentIndex, axisX, i);

					// Render Annotations.
					IList<AnnotationXY> annotations = m_viewXY.m_listAnnotations;
					if (annotations != null)
					{
						foreach (AnnotationXY annotation in annotations)
						{
							// Only visible annotations whose m_bBehind and m_bRenderBehindAxes
							// both match are drawn. Targeted ones need this axis and use its range
							// and data; untargeted ones use the first X axis range and null data.
							// Each match is drawn once per SeriesData in the list.
							if (annotation.m_bVisible && annotation.m_bBehind == bBehind && annotation.m_bRenderBehindAxes == bRenderBehindAxes)
							{
								if (annotation.m_axisXTargeted != null)
								{
									// Matches XAxis
									if (annotation.m_axisXTargeted == axisX)
									{
										RenderSeriesAnnotation(annotation.m_axisXTargeted.m_dMinimum, annotation.m_axisXTargeted.m_dMaximum, segmentIndex, coordIndex, rect, annotation, data);
									}
								}
								else
								{
									RenderSeriesAnnotation(m_viewXY.m_listXAxes[0].m_dMinimum, m_viewXY.m_listXAxes[0].m_dMaximum, segmentIndex, coordIndex, rect, annotation, null);
								}
							}
						}
					}
				}
				// Offsets and margins return to the values saved before the loop.
				rdxri = backupOffsetLeft;
				rdxrk = backupOffsetRight;
				m_viewXY.m_iMarginLeft = backupMarginLeft;
				m_viewXY.m_iMarginRight = backupMarginRight;

				rdxsi.tdbqn(rectCurrentGraphArea);
			}
		}

		/// <summary>
		/// Method to calculate and render Series transformed into Chart coordinates, one series view at a time.
		/// </summary>
		/// <param name="segmentIndex">Segment index</param>
		/// <param name="coordIndex">Coordinate index</param>
		/// <param name="bRenderSeriesAfterClear">Should series be rendered after partial clear</param>
		/// <param name="bRenderSeriesBeforeGrid">Should Series be rendered before grid</param>
		/// <param name="index">Series index</param>
		/// <param name="axisX">The XAxis for this series</param>
		/// <param name="series">Series collection for defined segment</param>
		private void PreCalcAndRenderTilesTransformedSeries(int segmentIndex, int coordIndex, bool bRenderSeriesAfterClear, bool bRenderSeriesBeforeGrid, int index, AxisX axisX, List<SeriesData> series)
		{
			if (series != null && 0 < series.Count)
			{
				int backupOffsetLeft = rdxri;
				int backupOffsetRight = rdxrk;
				int backupMarginLeft = m_viewXY.m_iMarginLeft;
				int backupMarginRight = m_viewXY.m_iMarginRight;
				bool bUseSeriesViewRect = axisX.UseSeriesViewRect(segmentIndex);

				// Offsets and margins are refreshed and OnBeforeRenderingPrecalculations runs once
				// before the per-series overrides.
				UpdateRenderingOffsets();
				UpdateViewMargins();
				m_viewXY.OnBeforeRenderingPrecalculations();

				for (int i = 0; i < series.Count; i++)
				{
					SeriesData data = series[i];

					rdxri = m_viewXY.m_iMarginLeft = (int)data.m_axisViewRect.Left;
					rdxrk = m_viewXY.m_iMarginRight = (int)(rdxkc - data.m_axisViewRect.Right);

					RectangleRD rect;
					if (segmentIndex == 0)
					{
						axisX.m_iCurrentSeriesIndex = i;
						if (bUseSeriesViewRect)
						{
							rect = new RectangleRD((int)data.m_axisViewRect.X, (int)axisX.m_rectSeriesArea.Y, (int)data.m_axisViewRect.Width, (int)axisX.m_rectSeriesArea.Height);
						}
						else
						{
							rect = axisX.m_rectSeriesArea;
						}
					}
					else
					{
						axisX.m_iCurrentSeriesIndexSecond = i;
						if (bUseSeriesViewRect)
						{
							rect = new RectangleRD((int)data.m_axisViewRect.X, (int)axisX.m_rectSeriesArea.Y, (int)data.m_axisViewRect.Width, (int)axisX.m_rectSeriesArea.Height);
						}
						else
						{
							rect = axisX.m_rectSeriesAreaSecond;
						}
					}

					// Each SeriesData becomes one tile over m_dataStart to m_dataEnd, with
					// m_dataStart passed twice and i as the series index. No annotations are
					// handled here.
					PreCalcAndRenderSeriesTile(segmentIndex, coordIndex, bRenderSeriesAfterClear, bRenderSeriesBeforeGrid, index, data.m_dataStart, data.m_dataEnd, data.m_dataStart, rect, axisX, i);
				}
				// Only offsets and margins are restored here; unlike the annotation path, the clip
				// rectangle is left as the last tile set it.
				rdxri = backupOffsetLeft;
				rdxrk = backupOffsetRight;
				m_viewXY.m_iMarginLeft = backupMarginLeft;
				m_viewXY.m_iMarginRight = backupMarginRight;
			}
		}
		#endregion
	}
}

/*
 * Renders XY-view line, high-low, stock and intensity series through m_rd, clipping each series to
 * its axis area and optionally drawing through a palette or smoothing effect. The per-X-axis entry
 * points pick the series that are visible or have a visible event marker and regenerate the
 * segmented draw data of every series. They then pass the picked series either to the Parallel
 * helpers, which draw one task per series, or to the list overload of
 * DrawSeriesInOneCallWithoutTransforms, which draws them in order. That overload sets the clip
 * rect, stencil and palette values (via SetYAxisEffect and SetPalette) for each series, then draws
 * its lines, points and animation frames. DrawPointsAndLines and the smoothing path restore the
 * sampler state, render target and clip rect they change.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Threading.Tasks;
using System.Text;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.RenderingEngine9;
using Arction.RenderingEngine11;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.Views;
using Arction.WinForms.Charting.Views.ViewXY;
using Arction.WinForms.Charting.SeriesXY;

namespace Arction.WinForms.Charting
{
	/// <summary>
	/// Chart control.
	/// </summary>
	public sealed partial class LightningChart : System.Windows.Forms.UserControl, IChartNode, IChartNodeInt
	{
		#region disable points and lines rendering (utility methods)
		/// <summary>
		/// iDimension 0 selects the 2D buffers and 1 the 3D buffers; any other value draws nothing.
		/// iFace 0 draws the axis buffers and any other value draws the line buffers. GPU vertex
		/// and index buffers are used when they exist, otherwise the prepared draw data.
		/// bISeriesUsed only matters for face 0, where it draws an IntensityGridSeries' grid draw
		/// data and draws nothing for other series types.
		/// </summary>
		private void DrawPointsAndLines(IntensitySeriesBase series, int iDimension, int iFace, bool bISeriesUsed)
		{
			if (iDimension == 0)
			{
				// 2D.
				if (iFace == 0)
				{
					if (bISeriesUsed)
					{
						if (series is IntensityGridSeries)
						{
							IntensityGridSeries s = (IntensityGridSeries)series;

							// These are the values restored afterwards when the device cannot
							// report its sampler state: wrap addressing on both axes and border
							// color 0.
							var sp = TextureAddress.Wrap;
							var sp2 = TextureAddress.Wrap;
							var sp4 = 0;

							if (m_rd.SupportGettingSamplerState() == true)
							{
								sp = (TextureAddress)m_rd.GetSamplerState(0, SamplerState.AddressU);
								sp2 = (TextureAddress)m_rd.GetSamplerState(0, SamplerState.AddressV);
								sp4 = m_rd.GetSamplerState(0, SamplerState.BorderColor);
							}
							// Border addressing with border color 0 makes samples outside the grid
							// texture return the border color instead of repeating the texture.
							// The saved values are set back right after the draw, so later draws
							// keep their own addressing.
							m_rd.SetSamplerState(0, SamplerState.AddressU, TextureAddress.Border);
							m_rd.SetSamplerState(0, SamplerState.AddressV, TextureAddress.Border);
							m_rd.SetSamplerState(0, SamplerState.BorderColor, 0);

							m_rd.DrawWithDrawData(s.m_gridDrawData);

							m_rd.SetSamplerState(0, SamplerState.AddressU, sp);
							m_rd.SetSamplerState(0, SamplerState.AddressV, sp2);
							m_rd.SetSamplerState(0, SamplerState.BorderColor, sp4);
						}
					}
					else
					{
						if (series.m_gpuSurfaceVB != null)
						{
							m_rd.DrawWithVertexAndIndexBufferData(series.m_gpuSurfaceVB, series.m_gpuSurfaceIBAxis,
								series.m_staticSurfaceDrawDataType, series.m_vertexBufferUploadMethod);
						}
						else
						{
							// The graphics array handle selects this series' entry in
							// m_drawDataGpuAxis. Only the first batch of that entry is drawn, and
							// an empty batch list draws nothing.
							int iHB = series.GetSeriesGraphicsArrayHandle();
							if (0 < series.m_drawDataGpuAxis[iHB].m_drawDataBatch.Count)
								m_rd.DrawWithDrawData(series.m_drawDataGpuAxis[iHB].m_drawDataBatch[0]);
						}
					}
				}
				else
				{
					if (series.m_gpuSurfaceIBLines != null)
					{
						m_rd.DrawWithVertexAndIndexBufferData(series.m_gpuSurfaceVB, series.m_gpuSurfaceIBLines,
							series.m_staticSurfaceDrawDataType, series.m_vertexBufferUploadMethod);
					}
					else
					{
						int iHL = series.GetSeriesGraphicsArrayHandle();
						if (series.m_drawDataGpuLines[iHL].m_drawDataBatch.Count > 0)
							m_rd.DrawWithDrawData(series.m_drawDataGpuLines[iHL].m_drawDataBatch[0]);
					}
				}
			}
			else if (iDimension == 1)
			{
				if (iFace == 0)
				{
					if (bISeriesUsed)
					{
						if (series is IntensityGridSeries)
						{
							IntensityGridSeries s = (IntensityGridSeries)series;

							var sp = TextureAddress.Wrap;
							var sp2 = TextureAddress.Wrap;
							var sp4 = 0;

							// This repeats the 2D save, border-addressing and restore sequence,
							// applied to the axis variant of the grid draw data.
							if (m_rd.SupportGettingSamplerState() == true)
							{
								sp = (TextureAddress)m_rd.GetSamplerState(0, SamplerState.AddressU);
								sp2 = (TextureAddress)m_rd.GetSamplerState(0, SamplerState.AddressV);
								sp4 = m_rd.GetSamplerState(0, SamplerState.BorderColor);
							}
							m_rd.SetSamplerState(0, SamplerState.AddressU, TextureAddress.Border);
							m_rd.SetSamplerState(0, SamplerState.AddressV, TextureAddress.Border);
							m_rd.SetSamplerState(0, SamplerState.BorderColor, 0);

							m_rd.DrawWithDrawData(s.m_gridDrawDataAxis);

							m_rd.SetSamplerState(0, SamplerState.AddressU, sp);
							m_rd.SetSamplerState(0, SamplerState.AddressV, sp2);
							m_rd.SetSamplerState(0, SamplerState.BorderColor, sp4);
						}
					}
					else
					{
						if (series.m_gpuSurfaceVB3D != null)
						{
							m_rd.DrawWithVertexAndIndexBufferData(series.m_gpuSurfaceVB3D, series.m_gpuSurfaceIBAxis3D,
								series.m_staticSurfaceDrawDataType, series.m_vertexBufferUploadMethod);
						}
						else
						{
							// The 3D path draws m_drawDataGpuAxis3D directly, with no handle
							// lookup or batch list.
							m_rd.DrawWithDrawData(series.m_drawDataGpuAxis3D);
						}
					}
				}
				else
				{
					if (series.m_gpuSurfaceIBLines3D != null)
					{
						m_rd.DrawWithVertexAndIndexBufferData(series.m_gpuSurfaceVB3D, series.m_gpuSurfaceIBLines3D,
							series.m_staticSurfaceDrawDataType, series.m_vertexBufferUploadMethod);
					}
					else
					{
						m_rd.DrawWithDrawData(series.m_drawDataGpuLines3D);
					}
				}
			}
		}

		bool HasEventMarkers(PointLineSeriesBase pLine)
		{
			// A null marker list counts as no markers. Any visible marker returns true, so a
			// hidden series that has a visible marker is still passed on for drawing.
			int iCountMarkers = pLine.m_listSeriesEventMarkers == null ? 0 : pLine.m_listSeriesEventMarkers.Count;
			for (int i = 0; i < iCountMarkers; i++)
			{
				if (pLine.m_listSeriesEventMarkers[i].m_bVisible)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Draws the visible line series of the given X axis, each series in its own task.
		/// </summary>
		private void DrawSeriesWithoutTransformsParallel(
			Axes.AxisX axisX
		, double dAmpLimitMin
		, double dAmpLimitMax
		, int iFace
		, double dOffset
		, int iPass
		, bool bForegroundOnly)
		{
			if (m_rd == null)
			{
				return;
			}

			// Only faces 0 and 1 are drawn; other values return before any draw data is
			// regenerated.
			if (iFace < 0 || iFace > 1)
				return;

			IList<PointLineSeriesBase> lineSeries = m_viewXY.GetLineSeriesOfAxisX(axisX);

			List<PointLineSeriesBase> listVisibleLineSeries = new List<PointLineSeriesBase>();
			foreach (PointLineSeriesBase s in lineSeries)
			{
				if (
					(s.m_bVisible && s.IsGraphicsOk())
					|| HasEventMarkers(s)
					)
				{
					listVisibleLineSeries.Add(s);
				}
				// Every series of the axis has its segmented draw data regenerated before drawing
				// starts, including series the visibility test left out.
				if (s != null)
					s.RegenerateDrawDataSegmented(m_viewXY);
			}
			if (0 < listVisibleLineSeries.Count)
			{
				// Nothing is drawn when no series passed the test. One series is drawn on the
				// calling thread; with more, each series gets its own parallel task.
				DrawPointLineSeriesParallel(listVisibleLineSeries, iPass, dOffset, iFace, dAmpLimitMin, dAmpLimitMax, bForegroundOnly);
			}
		}

		/// <summary>
		/// Draws the visible line series of the given X axis, with enhanced anti-aliasing when it is enabled.
		/// </summary>
		private void DrawSeriesInOneCallWithoutTransforms(
			Axes.AxisX axisX
		, double dAmpLimitMin
		, double dAmpLimitMax
		, int iFace
		, int iPass)
		{
			if (m_rd == null)
			{
				return;
			}

			if (iFace < 0 || iFace > 1)
				return;

			IList<PointLineSeriesBase> lineSeries = m_viewXY.GetLineSeriesOfAxisX(axisX);
			// An axis with no series returns here, before any regeneration.
			if (lineSeries.Count < 1)
				return;

			List<PointLineSeriesBase> listVisibleLineSeries = new List<PointLineSeriesBase>();
			foreach (PointLineSeriesBase s in lineSeries)
			{
				if (
					(s.m_bVisible && s.IsGraphicsOk())
					|| HasEventMarkers(s)
					)
				{
					listVisibleLineSeries.Add(s);
				}
				if (s != null)
					s.RegenerateDrawDataSegmented(m_viewXY);
			}
			if (listVisibleLineSeries.Count < 1)
				return;

			EnhancedAntiAliasing enhancedAA = m_renderOptions.m_renderOptionsViewXY.m_enhancedAA;
			// Enhanced anti-aliasing runs when it is set to Always, or when it is set to
			// IfNotSupportedByHardware and m_rd reports no hardware anti-alias support. Otherwise
			// the series are drawn straight to the current target.
			bool bEnhancedAA = enhancedAA == EnhancedAntiAliasing.Always
				|| (enhancedAA == EnhancedAntiAliasing.IfNotSupportedByHardware && !m_rd.IsAntiAliasSupported());

			if (!bEnhancedAA)
			{
				DrawSeriesInOneCallWithoutTransforms(listVisibleLineSeries, iFace, axisX, dAmpLimitMin, dAmpLimitMax, false, iPass, -1);
			}
			else
			{
				int iWidth = dsuza;
				int iHeight = dsuyz;
				// The current render target is saved so it can be restored after drawing into the
				// offscreen texture.
				int iRenderTarget = m_rd.GetRenderTarget();

				// The texture dsuzw is kept across calls. It is disposed when its size no longer
				// matches dsuza by dsuyz, then recreated because its handle is negative, so a
				// resize yields a fresh texture.
				if (0 <= dsuzw && !m_rd.TextureSizeMatch(dsuzw, iWidth, iHeight))
					ExtensionsClass.DisposeTexture(this, ref dsuzw);
				if (dsuzw < 0)
					dsuzw = m_rd.CreateRenderTargetTexture(iWidth, iHeight);

				// Render the series into the smoothing texture.
				m_rd.SetRenderTarget(0, ref dsuzw, false);
				if (m_viewXY.m_fillGraph != null)
				{
					// With a fill, the clear color keeps the fill's RGB but has alpha 0, so texels
					// that no series covers hold zero alpha.
					ColorRD colorClear = ColorRD.FromArgb(0, m_viewXY.m_fillGraph.m_color);
					m_rd.Clear(colorClear, 0f, 0);
				}
				else
				{
					m_rd.Clear(ColorRD.White, 0f, 0);
				}

				DrawSeriesInOneCallWithoutTransforms(listVisibleLineSeries, iFace, axisX, dAmpLimitMin, dAmpLimitMax, false, iPass, -1);

				// The clip rect is saved, then narrowed to this face's axis rectangle (bottom for
				// face 1, top otherwise) so the texture is only drawn back inside that area.
				RectangleRD rectClip = m_rd.GetClipRect();
				if (iFace == 1)
					m_rd.SetClipRect(axisX.AxisRectBottom);
				else
					m_rd.SetClipRect(axisX.AxisRectTop);

				m_rd.CurrentEffectSet(m_rd.LoadEffect(EffectFlags.Smoothing, null));
				// If the smoothing effect fails to load, the target and clip are restored and the
				// method returns early, skipping the final EnableAntiAlias(false).
				if (!m_rd.CurrentEffectLoaded())
				{
					m_rd.SetRenderTarget(0, ref iRenderTarget, true);
					m_rd.SetClipRect(rectClip);
					return;
				}

				// Draw the smoothed texture to the original render target.
				m_rd.SetRenderTarget(0, ref iRenderTarget, true);
				// SetRenderTarget takes the handle by reference; after restoring, the local copy
				// is set to -1 and not used again.
				iRenderTarget = -1;

				m_rd.CurrentEffectSetTechnique(StringTable.GetString(42345));
				m_rd.CurrentEffectBegin();
				// These two effect values are the reciprocals of width minus one and height minus
				// one. For an 801 by 601 texture they are 1/800 = 0.00125 and 1/600 ≈ 0.001667.
				m_rd.CurrentEffectSetValue(StringTable.GetString(42340), 1f / (iWidth - 1));
				m_rd.CurrentEffectSetValue(StringTable.GetString(42143), 1f / (iHeight - 1));
				m_rd.CurrentEffectCommitChanges();
				m_rd.CurrentEffectBeginPass(0);
				// When dsvch equals 9, the texture is drawn one pixel smaller in each dimension
				// than in the other case.
				if (dsvch == 9)
					m_rd.DrawTexture(dsuzw, 0, 0, iWidth - 1, iHeight - 1);
				else
					m_rd.DrawTexture(dsuzw, 0, 0, iWidth, iHeight);
				m_rd.CurrentEffectEndPass();
				m_rd.CurrentEffectEnd();

				m_rd.SetClipRect(rectClip);
			}
			// Anti-aliasing is switched off on m_rd after both the plain and the smoothed path.
			m_rd.EnableAntiAlias(false);
		}

		void SetPalette(AxisY axis, ValueRangePalette palette, bool bHalfAlpha)
		{
			// The color table is rebuilt when its step count differs from the number of defined
			// steps, with a null step list counting as zero.
			if (palette.m_paletteSteps.Count != (palette.m_listSteps == null ? 0 : palette.m_listSteps.Count))
				palette.UpdateColorTable();

			int iCount = palette.m_paletteSteps.Count;
			for (int i = 0; i < iCount; i++)
			{
				string sIndex = i.ToString();
				// Each step's upper value is converted with the axis's GetYAsScaled, so the effect
				// receives it in the axis's scaled units rather than data units.
				float fMaxValue = axis.GetYAsScaled(palette.m_paletteSteps[i].m_dMaxValue);
				// Parameter names are built by placing the step index between two string-table
				// parts, giving one max-value parameter and one color parameter per step.
				string sMaxValueName = StringTable.GetString(42122) + sIndex + StringTable.GetString(42166);
				m_rd.CurrentEffectSetValue(sMaxValueName, fMaxValue);

				ColorRD color = palette.m_paletteSteps[i].m_color;
				// Half alpha halves A with integer division and keeps RGB unchanged; for example,
				// A = 255 becomes 127.
				if (bHalfAlpha)
					color = ColorRD.FromArgb(color.A / 2, (int)color.R, (int)color.G, (int)color.B);
				m_rd.CurrentEffectSetValue<SharpDX.Mathematics.Interop.RawColor4>(
					StringTable.GetString(42152) + sIndex + StringTable.GetString(42166), ExtensionsClass.ToRawColor4(color));
			}
			m_rd.CurrentEffectSetValue(StringTable.GetString(42203), iCount);
		}

		private void DrawPointLineSeriesParallel(
			List<PointLineSeriesBase> lineSeries
		, int iPass
		, double dOffset
		, int iFace
		, double dAmpLimitMin
		, double dAmpLimitMax
		, bool bForegroundOnly)
		{
			int iCount = lineSeries.Count;
			if (iCount == 0)
				return;

			// With two or more series, each is drawn on a Parallel.For task using
			// ParallelSettings.Options, so DrawPointLineSeries runs concurrently against the same
			// m_rd. A single series is drawn directly on the calling thread.
			if (1 < iCount)
			{
				Parallel.For(0, iCount, ParallelSettings.Options,
					i => DrawPointLineSeries(lineSeries[i], iFace, dAmpLimitMin, dAmpLimitMax, dOffset, iPass, bForegroundOnly));
				return;
			}

			for (int i = 0; i < iCount; i++)
				DrawPointLineSeries(lineSeries[i], iFace, dAmpLimitMin, dAmpLimitMax, dOffset, iPass, bForegroundOnly);
		}

		private void DrawHighLowSeriesParallel(
			IList<HighLowSeriesBase> highLowSeries
		, int iPass
		, double dOffset
		, int iFace
		, double dAmpLimitMin
		, double dAmpLimitMax)
		{
			int iCount = highLowSeries.Count;
			if (iCount == 0)
				return;

			// This uses the same dispatch as the line helper: concurrent tasks for two or more
			// high-low series and a direct call for one.
			if (1 < iCount)
			{
				Parallel.For(0, iCount, ParallelSettings.Options,
					i => DrawHighLowSeries(highLowSeries[i], iFace, dAmpLimitMin, dAmpLimitMax, dOffset, iPass));
				return;
			}

			for (int i = 0; i < iCount; i++)
				DrawHighLowSeries(highLowSeries[i], iFace, dAmpLimitMin, dAmpLimitMax, dOffset, iPass);
		}

		private void DrawStockSeriesParallel(
			IList<StockSeries> stockSeries
		, int iPass
		, double dOffset
		, int iFace
		, Axes.AxisX axisX
		, double dAmpLimitMin
		, double dAmpLimitMax)
		{
			int iCount = stockSeries.Count;
			if (iCount == 0)
				return;

			// Stock series use the same dispatch; axisX is passed unchanged to each
			// DrawStockSeries call.
			if (1 < iCount)
			{
				Parallel.For(0, iCount, ParallelSettings.Options,
					i => DrawStockSeries(stockSeries[i], iFace, axisX, dAmpLimitMin, dAmpLimitMax, dOffset, iPass));
				return;
			}

			for (int i = 0; i < iCount; i++)
				DrawStockSeries(stockSeries[i], iFace, axisX, dAmpLimitMin, dAmpLimitMax, dOffset, iPass);
		}

		/// <summary>
		/// Draws the given line series without transforming coordinates.
		/// </summary>
		private void DrawSeriesInOneCallWithoutTransforms(
			List<PointLineSeriesBase> lineSeries
		, int iFace
		, Axes.AxisX axisX
		, double dAmpLimitMin
		, double dAmpLimitMax
		, bool bForegroundOnly
		, int iPass
		, int iSegment = -1)
		{
			RectangleRD axisRect;
			// Face 0 starts from the top axis rectangle and face 1 from the bottom one.
			if (iFace == 0)
				axisRect = axisX.AxisRectTop;
			else
				axisRect = axisX.AxisRectBottom;

			int iMaxPaletteSize = 0;
			bool bUsePalette = false;
			// This first pass brings each palette's color table up to date and finds the largest
			// table, because one Color effect is loaded for the whole list. For example, palettes
			// of 3 and 7 steps load it with size 7.
			foreach (var s in lineSeries)
			{
				int iColor3 = s.m_palette.m_listSteps == null ? 0 : s.m_palette.m_listSteps.Count;
				if (s.m_palette.m_paletteSteps == null || iColor3 != s.m_palette.m_paletteSteps.Count)
					s.m_palette.UpdateColorTable();
				if (iMaxPaletteSize < s.m_palette.m_paletteSteps.Count)
					iMaxPaletteSize = s.m_palette.m_paletteSteps.Count;
				bUsePalette |= (s.m_bUsePalette && s.m_palette != null && 0 < iColor3);
			}
			if (bUsePalette)
			{
				m_rd.CurrentEffectSet(m_rd.LoadEffect(EffectFlags.Color, new int[] { iMaxPaletteSize }));
				// If the palette effect cannot be loaded, no series in the list is drawn.
				if (!m_rd.CurrentEffectLoaded())
					return;
				m_rd.CurrentEffectSetTechnique("gint");
			}

			// Layered is the default when the view has no axis layout.
			YAxesLayout Layout = YAxesLayout.Layered;
			if (m_viewXY.m_axisLayout != null)
				Layout = m_viewXY.m_axisLayout.m_YAxesLayout;

			m_rd.EnableAntiAlias(!m_rd.AntiAliasActive());
			foreach (PointLineSeriesBase pointSeriesXY in lineSeries)
			{
				if (pointSeriesXY.m_bVisible || bForegroundOnly)
				{
					// Check if axes are set.
					if (pointSeriesXY.m_iAssignXAxisIndex >= 0 && pointSeriesXY.m_iAssignYAxisIndex >= 0)
					{
						// Check whether series data is scaled.
						if (!pointSeriesXY.HasDynamicDataProcessingCompletedFor(m_viewXY))
							pointSeriesXY.RegenerateDrawDataSegmented(m_viewXY);

						// An invalid axis index throws ChartException instead of skipping the
						// series.
						if (!m_viewXY.IsXAxisIndexValid(pointSeriesXY))
							throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "XAxis", false);
						if (!m_viewXY.IsYAxisIndexValid(pointSeriesXY))
							throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "YAxis", false);

						// The automatically created left Y axis takes priority. Otherwise the
						// assigned index picks from the view's Y axis list, and a series whose
						// index is past the end of that list is skipped.
						AxisY axisY = pointSeriesXY.m_axisYLeft_createdAutomatically;
						if (axisY == null)
						{
							int iYAxes = (m_viewXY.m_listYAxes == null ? 0 : m_viewXY.m_listYAxes.Count);
							if (pointSeriesXY.m_iAssignYAxisIndex >= iYAxes)
								continue;
							axisY = m_viewXY.m_listYAxes[pointSeriesXY.m_iAssignYAxisIndex];
						}

						if (pointSeriesXY.m_series2D != null && !pointSeriesXY.m_bUsingWebGL)
						{
							// The palette flag is recomputed here for each series, so only series
							// with their own palette steps begin the effect.
							bUsePalette = pointSeriesXY.m_bUsePalette && pointSeriesXY.m_palette != null && ((pointSeriesXY.m_palette.m_listSteps == null ? 0 : pointSeriesXY.m_palette.m_listSteps.Count) > 0);
							if (bUsePalette)
							{
								SetYAxisEffect(axisY, pointSeriesXY.m_palette);
								m_rd.CurrentEffectBegin();
							}
							m_rd.EnableAntiAlias(pointSeriesXY.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal);

							RectangleRD axisLimitRect = axisRect;
							// Calculate stack layout new viewport rectangle.
							float yAxisTop, yAxisHeight;
							axisY.GetGraphSegmentTopAndHeight(out yAxisTop, out yAxisHeight);

							// In stacked or segmented layouts, a series limited to its stack
							// segment is clipped vertically to its Y axis segment. Horizontally it
							// spans the view bounds, or the X grid item's tick rectangle when the
							// border renders behind series.
							if (pointSeriesXY.m_bLimitYToStackSegment)
							{
								if (Layout == YAxesLayout.Stacked || Layout == YAxesLayout.Segmented)
								{
									RectangleRD bounds = new RectangleRD();

									if (!m_viewXY.Border.m_RenderBehindSeries)
									{
										bounds = new RectangleRD(m_viewXY.m_rectBounds.Left, yAxisTop, m_viewXY.m_rectBounds.Width, yAxisHeight);
									}
									else
									{
										var gridItem = axisX.m_grid.m_axes[axisX.m_iAxisIndex];
										bounds = new RectangleRD(gridItem.m_rectThisTick.X, yAxisTop, gridItem.m_rectThisTick.Width, yAxisHeight);
									}
									bounds.Intersect(axisRect);
									axisLimitRect = bounds;
								}
							}
							//Intersect with clip rect.
							if (iFace == 0)
							{
								// For face 0, the clip is narrowed further to this X axis's own
								// grid cell when the axis index is in range.
								int iCountAxes = axisX.m_grid.m_axes.Count;
								if (0 <= axisX.m_iAxisIndex && axisX.m_iAxisIndex < iCountAxes)
								{
									var item = axisX.m_grid.m_axes[axisX.m_iAxisIndex];
									RectangleRD gT = item.m_rectThisTick;

									// Series that continue over a scale break widen the cell by
									// the break gap, toward the left for a reversed axis. For
									// example, a cell at X = 100 with width 200 and gap 10 becomes
									// width 210, and its X becomes 90 when the axis is reversed.
									if (pointSeriesXY.m_bContinuousOverScaleBreak && 0 <= item.m_iBreakTickBetweenPair)
									{
										float gap = (float)axisX.m_dataAxisTicks[item.m_iBreakTickBetweenPair].m_dGap;
										gT.Width += gap;
										if (axisX.m_bReversed)
											gT.X -= gap;
									}

									gT.Intersect(axisLimitRect);
									axisLimitRect = gT;
								}
							}

							// An empty clip skips the series, but first ends the palette effect
							// begun above so that begin and end stay paired.
							if (axisLimitRect.Width <= 0)
							{
								if (bUsePalette)
								{
									m_rd.CurrentEffectEnd();
								}
								continue;
							}

							m_rd.SetClipRect(axisLimitRect);

							// Stencilling.
							if (pointSeriesXY.m_drawDataDisableStencil != null)
							{
								// Make stencil texture of graph, from current graph which should be only 2 triangles..
								m_rd.ClearStencil(dsvbm, 0);
								// The stencil is cleared and filled from dsvft. The area returned
								// by GetDrawDataDisableSeriesWithStencil is then cleared from it,
								// and that temporary draw data is disposed at once.
								m_rd.DrawDataAsStencil(dsvft);
								DrawData dd = GetDrawDataDisableSeriesWithStencil(pointSeriesXY, dAmpLimitMin, dAmpLimitMax, yAxisTop, yAxisHeight);
								// Make stencil writing inverted, so old stencilled graph is replaced.
								m_rd.ClearDataFromStencil(dd);
								DrawData.DisposeAndNull(ref dd);
							}
							else
							{
								// Without disable draw data, the series' stencil mask reference is
								// set to null.
								pointSeriesXY.m_drawDataStencilMask = null;
							}

							// Enable or disable line.
							// NOTE: error bar draw data is generated with immediate mode so we need to disable color interpolation in this case.
							bool bUseImmediateMode = false;
							// Error bars apply to PointLineSeries and FreeformPointLineSeries when
							// X or Y error display is on. They are rendered before the lines,
							// inside the same palette pass.
							if (pointSeriesXY is PointLineSeries)
							{
								PointLineSeries plSeries = pointSeriesXY as PointLineSeries;
								bUseImmediateMode = plSeries.m_errorBarSettings.m_bShowXError || plSeries.m_errorBarSettings.m_bShowYError;
							}
							else if (pointSeriesXY is FreeformPointLineSeries)
							{
								FreeformPointLineSeries plSeries = pointSeriesXY as FreeformPointLineSeries;
								bUseImmediateMode = plSeries.m_errorBarSettings.m_bShowXError || plSeries.m_errorBarSettings.m_bShowYError;
							}

							if (bUsePalette)
							{
								m_rd.CurrentEffectBeginPass(0);
							}

							if (bUseImmediateMode)
							{
								RenderErrorBars(pointSeriesXY, iFace, 0, false);
							}

							// The graphics segment index selects the entry of the per-segment
							// arrays drawn for face 0; face 1 uses the Vy lists instead.
							int segmentIndex = pointSeriesXY.CurrentGraphicsSegmentIndex();
							{
								bool bDrawAllSeries = (pointSeriesXY.m_bVisible || bForegroundOnly)
									&& pointSeriesXY.m_bLineVisible;

								if (bDrawAllSeries)
								{
									if (0 == iFace)
									{
										// Scrolling mode draws the first batch directly. Other
										// modes draw it through the repeating vertex buffer when
										// one exists.
										if (axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
										{
											if (pointSeriesXY.m_drawDataLinesGpu[segmentIndex].m_drawDataBatch.Count > 0)
												m_rd.DrawWithDrawData(pointSeriesXY.m_drawDataLinesGpu[segmentIndex].m_drawDataBatch[0]);
										}
										else
										{
											// Try using smaller vertec bufferr for non-scrolling views for performance while zooming.
											DrawData dd = null;
											if (pointSeriesXY.m_drawDataLinesGpu[segmentIndex].m_drawDataBatch.Count > 0)
												dd = pointSeriesXY.m_drawDataLinesGpu[segmentIndex].m_drawDataBatch[0];
											if (dd != null)
											{
												if (pointSeriesXY.m_vertexBufferLinesRepeatingGpu != null)
												{
													m_rd.DrawWithVertexBufferData(pointSeriesXY.m_vertexBufferLinesRepeatingGpu, dd, pointSeriesXY.m_vertexBufferUploadMethod);
												}
												else
													m_rd.DrawWithDrawData(dd);
											}
										}
									}
									else
									{
										if (pointSeriesXY.m_drawDataLinesVyGpu.Count > 0)
											m_rd.DrawWithDrawData(pointSeriesXY.m_drawDataLinesVyGpu[0]);
									}
								}

								// The palette pass and effect end here, so points are drawn
								// without the palette effect.
								if (bUsePalette)
								{
									m_rd.CurrentEffectEndPass();
									m_rd.CurrentEffectEnd();
								}
								// Enable or disable points.
								if ((pointSeriesXY.m_bVisible || bForegroundOnly) && pointSeriesXY.m_bPointsVisible)
								{
									// A non-negative texture handle means the points are drawn as
									// one prerendered texture. It is placed at the intersection of
									// this face's axis rectangle and the view bounds, and that
									// corner is stored on the series as its translation.
									if (0 <= pointSeriesXY.m_pointsOffscreenTexture)
									{
										RectangleRD rect;
										if (0 == iFace)
											rect = RectangleRD.Intersect(axisX.AxisRectTop, m_viewXY.m_rectBounds);
										else
											rect = RectangleRD.Intersect(axisX.AxisRectBottom, m_viewXY.m_rectBounds);

										pointSeriesXY.m_pointsOffscreenTextureTranslationXY = new PointFloat(rect.X, rect.Y);
										// dsvbb records whether the points texture is not yet
										// disposed on m_rd before it is drawn.
										dsvbb = !m_rd.IsTextureDisposed(pointSeriesXY.m_pointsOffscreenTexture);
										if (dsvch == 9)
											m_rd.DrawTexture(pointSeriesXY.m_pointsOffscreenTexture, (int)rect.Left, (int)rect.Top, (int)rect.Width, (int)rect.Height);
										else
											m_rd.DrawTexture(pointSeriesXY.m_pointsOffscreenTexture, (int)rect.Left, (int)rect.Top, (int)rect.Width + 1, (int)rect.Height + 1);
									}
									else
									{
										// Without a texture, point anti-aliasing follows the point
										// style, and the first batch of the point draw data is
										// drawn.
										m_rd.EnableAntiAlias(pointSeriesXY.m_pointStyle.m_bAntialiasing);
										if (0 == iFace)
										{
											if (pointSeriesXY.m_drawDataGpu[segmentIndex].m_drawDataBatch.Count > 0)
												m_rd.DrawWithDrawData(pointSeriesXY.m_drawDataGpu[segmentIndex].m_drawDataBatch[0]);
										}
										else
										{
											if (pointSeriesXY.m_drawDataGpuVy.Count > 0)
												m_rd.DrawWithDrawData(pointSeriesXY.m_drawDataGpuVy[0]);
										}
									}
								}
							}

							// Animation frames are drawn for every series that reaches this point,
							// even if its lines and points are hidden, and before the stencil is
							// disabled.
							RenderAnimationFrames(dAmpLimitMin, dAmpLimitMax, pointSeriesXY, iFace, iPass);
							// Stencilling.
							if (pointSeriesXY.m_drawDataDisableStencil != null)
							{
								// End stencilling.
								m_rd.DisableStencil();
							}
						}
					}
				}
			}
		}

		void SetYAxisEffect(AxisY axis, ValueRangePalette palette)
		{
			// The order value combines scale type, palette type and axis direction. A linear
			// gradient gives 0 or 1, a non-linear gradient gives 2 or 3, and any non-gradient
			// palette gives 4 or 5; the odd value of each pair marks a reversed axis.
			int xyOrder;
			if (axis.m_scaleType == ScaleType.Linear)
			{
				if (palette.m_type == PaletteType.Gradient)
					xyOrder = axis.m_bReversed ? 1 : 0;
				else
					xyOrder = axis.m_bReversed ? 5 : 4;
			}
			else
			{
				if (palette.m_type == PaletteType.Gradient)
					xyOrder = axis.m_bReversed ? 3 : 2;
				else
					xyOrder = axis.m_bReversed ? 5 : 4;
			}

			// An empty color table returns before any effect value is set.
			if (palette.m_paletteSteps.Count < 1)
				return;

			SetPalette(axis, palette, false);
			m_rd.CurrentEffectSetValue("yOrder", xyOrder);
			m_rd.CurrentEffectSetValue("yMin_wrap", axis.GetYAsScaled(palette.m_dMinValue));
			// The wrap range runs from the palette minimum to the last step's maximum, both in the
			// axis's scaled units; the changes are committed afterwards.
			m_rd.CurrentEffectSetValue("yMax_wrap", axis.GetYAsScaled(palette.m_paletteSteps[palette.m_paletteSteps.Count - 1].m_dMaxValue));
			m_rd.CurrentEffectCommitChanges();
		}
		#endregion
	}
}

/*
 * Draws XY chart series through the render device m_rd as part of the chart control. Intensity
 * series are drawn by view type (0 or 1) and pass, using static vertex and index buffers when they
 * exist and cached draw data otherwise. Line series are gathered per X axis and filtered by
 * visibility, then drawn one at a time with clipping, an optional palette effect, stencil masking,
 * error bars, lines and points. The enhanced anti-aliasing path draws line series into an
 * offscreen texture kept in rdxky and then draws that texture back through an effect. The palette
 * helpers write values into the current effect, so an effect must already be set with
 * CurrentEffectSet before they run.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Arction.Wpf.ChartingMVVM.SeriesXY;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;

namespace Arction.Wpf.ChartingMVVM
{
	/// <summary>
	/// Chart control.
	/// </summary>
	public sealed partial class LightningChart : ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
		/// <summary>
		/// Render intensity series.
		/// </summary>
		/// <param name="series"></param>
		/// <param name="viewType"></param>
		/// <param name="pass"></param>
		/// <param name="fillComplete"></param>
		private void RenderIntensitySeries(IntensitySeriesBase series, int viewType, int pass, bool fillComplete)
		{
			// viewType picks the buffer set: 0 uses the per-index lists xmiuj and xmiul and the
			// vertex buffer xmiut, and 1 uses xmiuk, xmium and xmiuu. Any other value draws
			// nothing.
			switch (viewType)
			{
				case 0:
					if (pass == 0)
					{
						if (fillComplete)
						{
							// Only IntensityGridSeries has a draw for fillComplete. Any other
							// series type with fillComplete set falls through to break and draws
							// nothing.
							if (series is IntensityGridSeries)
							{
								IntensityGridSeries intensityGridSeries = (IntensityGridSeries)series;
								// These defaults are what gets restored when the device cannot
								// report its sampler state, so in that case sampler 0 is left with
								// WRAP addressing and border color 0.
								TextureAddress state_AddressU = TextureAddress.WRAP;
								TextureAddress state_AddressV = TextureAddress.WRAP;
								int state_BorderColor = 0;
								if (m_rd.SupportGettingSamplerState())
								{
									state_AddressU = (TextureAddress)m_rd.GetSamplerState(0, SamplerState.AddressU);
									state_AddressV = (TextureAddress)m_rd.GetSamplerState(0, SamplerState.AddressV);
									state_BorderColor = m_rd.GetSamplerState(0, SamplerState.BorderColor);
								}
								// With border addressing and border color 0, samples outside the
								// texture come out as color 0 instead of repeating the texture.
								// This holds for this one draw only.
								m_rd.SetSamplerState(0, SamplerState.AddressU, TextureAddress.BORDER);
								m_rd.SetSamplerState(0, SamplerState.AddressV, TextureAddress.BORDER);
								m_rd.SetSamplerState(0, SamplerState.BorderColor, 0);
								m_rd.DrawWithDrawData(intensityGridSeries.xmitn);
								// The saved sampler state is put back so later draws that use
								// sampler 0 see the addressing they had before.
								m_rd.SetSamplerState(0, SamplerState.AddressU, state_AddressU);
								m_rd.SetSamplerState(0, SamplerState.AddressV, state_AddressV);
								m_rd.SetSamplerState(0, SamplerState.BorderColor, state_BorderColor);
								return;
							}
						}
						else
						{
							// A non-null static vertex buffer takes precedence over cached draw
							// data. Both passes pass m_staticSurfaceDrawDataType and xmiva
							// together with their index buffer.
							if (series.xmiut != null)
							{
								m_rd.DrawWithVertexAndIndexBufferData(series.xmiut, series.xmiuv, series.m_staticSurfaceDrawDataType, series.xmiva);
								return;
							}
							// tyqio selects the entry of xmiuj to draw. If that entry holds no
							// draw data, nothing is drawn for this pass.
							int index = series.tyqio();
							if (series.xmiuj[index].qbhsz.Count > 0)
							{
								m_rd.DrawWithDrawData(series.xmiuj[index].qbhsz[0]);
								return;
							}
						}
					}
					else
					{
						// This pass tests xmiux but draws with the vertex buffer xmiut, paired
						// with the index buffer xmiux.
						if (series.xmiux != null)
						{
							m_rd.DrawWithVertexAndIndexBufferData(series.xmiut, series.xmiux, series.m_staticSurfaceDrawDataType, series.xmiva);
							return;
						}
						int index2 = series.tyqio();
						if (series.xmiul[index2].qbhsz.Count > 0)
						{
							m_rd.DrawWithDrawData(series.xmiul[index2].qbhsz[0]);
							return;
						}
					}
					break;
				case 1:
					if (pass == 0)
					{
						if (fillComplete)
						{
							if (series is IntensityGridSeries)
							{
								IntensityGridSeries intensityGridSeries2 = (IntensityGridSeries)series;
								TextureAddress state_AddressU2 = TextureAddress.WRAP;
								TextureAddress state_AddressV2 = TextureAddress.WRAP;
								int state_BorderColor2 = 0;
								if (m_rd.SupportGettingSamplerState())
								{
									state_AddressU2 = (TextureAddress)m_rd.GetSamplerState(0, SamplerState.AddressU);
									state_AddressV2 = (TextureAddress)m_rd.GetSamplerState(0, SamplerState.AddressV);
									state_BorderColor2 = m_rd.GetSamplerState(0, SamplerState.BorderColor);
								}
								m_rd.SetSamplerState(0, SamplerState.AddressU, TextureAddress.BORDER);
								m_rd.SetSamplerState(0, SamplerState.AddressV, TextureAddress.BORDER);
								m_rd.SetSamplerState(0, SamplerState.BorderColor, 0);
								m_rd.DrawWithDrawData(intensityGridSeries2.xmito);
								m_rd.SetSamplerState(0, SamplerState.AddressU, state_AddressU2);
								m_rd.SetSamplerState(0, SamplerState.AddressV, state_AddressV2);
								m_rd.SetSamplerState(0, SamplerState.BorderColor, state_BorderColor2);
								return;
							}
						}
						else
						{
							if (series.xmiuu != null)
							{
								m_rd.DrawWithVertexAndIndexBufferData(series.xmiuu, series.xmiuw, series.m_staticSurfaceDrawDataType, series.xmiva);
								return;
							}
							// View type 1 has no per-index list, so xmiuk is drawn directly when
							// there is no static vertex buffer.
							m_rd.DrawWithDrawData(series.xmiuk);
							return;
						}
					}
					else
					{
						if (series.xmiuy != null)
						{
							m_rd.DrawWithVertexAndIndexBufferData(series.xmiuu, series.xmiuy, series.m_staticSurfaceDrawDataType, series.xmiva);
							return;
						}
						m_rd.DrawWithDrawData(series.xmium);
					}
					break;
			}
		}
		/// <summary>
		/// Check whether series has visible event markers. 
		/// </summary>
		/// <param name="series">PointLineSeriesBase</param>
		/// <returns>bool</returns>
		private bool HasVisibleEventMarkers(PointLineSeriesBase series)
		{
			// A null marker list counts as zero markers, so the method returns false. Otherwise it
			// returns true at the first visible marker.
			int markerCount = ((series.m_listSeriesEventMarkers == null) ? 0 : series.m_listSeriesEventMarkers.Count);
			for (int i = 0; i < markerCount; i++)
			{
				if (series.m_listSeriesEventMarkers[i].m_bVisible)
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// This Methods renders a series on YAxes.
		/// </summary>
		/// <param name="axisX"></param>
		/// <param name="left"></param>
		/// <param name="right"></param>
		/// <param name="viewType"></param>
		/// <param name="rotation"></param>
		/// <param name="viewId"></param>
		/// <param name="onlyDots"></param>
		private void RenderLineSeriesOfAxis(AxisX axisX, double left, double right, int viewType, double rotation, int viewId, bool onlyDots)
		{
			if (m_rd == null)
			{
				return;
			}
			// Only view types 0 and 1 are handled. Any other value returns before yspxo is called
			// on any series.
			if (viewType < 0 || viewType > 1)
			{
				return;
			}
			// A series is kept if it is visible and tsvkc returns true, or if it has a visible
			// event marker. A hidden series with visible markers is therefore still passed on.
			System.Collections.Generic.IList<PointLineSeriesBase> lineSeriesOfAxisX = m_viewXY.GetLineSeriesOfAxisX(axisX);
			System.Collections.Generic.List<PointLineSeriesBase> list = new System.Collections.Generic.List<PointLineSeriesBase>();
			foreach (PointLineSeriesBase pointLineSeriesBase in lineSeriesOfAxisX)
			{
				if ((pointLineSeriesBase.m_bVisible && pointLineSeriesBase.tsvkc()) || HasVisibleEventMarkers(pointLineSeriesBase))
				{
					list.Add(pointLineSeriesBase);
				}
				// yspxo is called with the XY view for every non-null series on the axis, whether
				// or not the series was kept.
				if ((object)pointLineSeriesBase != null)
					pointLineSeriesBase.yspxo(m_viewXY);
			}
			if (0 < list.Count)
			{
				RenderLineSeriesList(list, viewId, rotation, viewType, left, right, onlyDots);
			}
		}
		/// <summary>
		/// Method render Line Series when Renderer Method is set to IntensitySeries.
		/// </summary>
		/// <param name="axisX">AxisX</param>
		/// <param name="left">double</param>
		/// <param name="right">double</param>
		/// <param name="viewType">int</param>
		/// <param name="maxLineIndex">int</param>
		private void RenderLineSeriesWithEnhancedAntiAlias(AxisX axisX, double left, double right, int viewType, int maxLineIndex)
		{
			if (m_rd == null)
			{
				return;
			}
			if (viewType < 0 || viewType > 1)
			{
				return;
			}
			System.Collections.Generic.IList<PointLineSeriesBase> lineSeriesOfAxisX = m_viewXY.GetLineSeriesOfAxisX(axisX);
			// An axis with no series returns here, before the final EnableAntiAlias(false), so the
			// anti-alias state is left as it was.
			if (lineSeriesOfAxisX.Count < 1)
			{
				return;
			}
			System.Collections.Generic.List<PointLineSeriesBase> list = new System.Collections.Generic.List<PointLineSeriesBase>();
			foreach (PointLineSeriesBase pointLineSeriesBase in lineSeriesOfAxisX)
			{
				if ((pointLineSeriesBase.m_bVisible && pointLineSeriesBase.tsvkc()) || HasVisibleEventMarkers(pointLineSeriesBase))
				{
					list.Add(pointLineSeriesBase);
				}
				if ((object)pointLineSeriesBase != null)
					pointLineSeriesBase.yspxo(m_viewXY);
			}
			if (list.Count < 1)
			{
				return;
			}
			// Enhanced anti-aliasing is used when it is set to Enabled, or when it is set to
			// IfNotSupportedByHardware and the device reports no anti-aliasing. For example,
			// IfNotSupportedByHardware on a device that supports it takes the direct path below.
			if (!(m_renderOptions.m_renderOptionsViewXY.m_enhancedAA == EnhancedAntiAliasing.Enabled || (m_renderOptions.m_renderOptionsViewXY.m_enhancedAA == EnhancedAntiAliasing.IfNotSupportedByHardware && !m_rd.IsAntiAliasSupported())))
			{
				RenderLineSeries(list, viewType, axisX, left, right, false, maxLineIndex, -1);
			}
			else
			{
				// The offscreen texture must be rdxkc by rdxkb pixels. An existing texture of
				// another size goes through jdpcf, and a new one is created whenever rdxky is
				// below zero.
				int width = rdxkc;
				int height = rdxkb;
				// The current render target is kept so it can be put back after the series have
				// been drawn into the texture.
				int renderTarget = m_rd.GetRenderTarget();
				if (0 <= rdxky && !m_rd.TextureSizeMatch(rdxky, width, height))
				{
					ExtensionsClass.jdpcf(this, ref rdxky);
				}
				if (rdxky < 0)
				{
					rdxky = m_rd.CreateRenderTargetTexture(width, height);
				}
				m_rd.SetRenderTarget(0, ref rdxky, false);
				if (m_viewXY.m_fillGraph != null)
				{
					// The texture is cleared to the graph fill color with alpha 0 when a fill
					// exists, and to white otherwise.
					ColorRD clearColor = ColorRD.FromArgb(0, m_viewXY.m_fillGraph.xmhzk);
					m_rd.Clear(clearColor, 0f, 0);
				}
				else
				{
					m_rd.Clear(ColorRD.White, 0f, 0);
				}
				RenderLineSeries(list, viewType, axisX, left, right, false, maxLineIndex);
				RectangleRD clipRect = m_rd.GetClipRect();
				// The composite draw is clipped to the X axis rectangle for the view type, xmjok
				// for 1 and xmjoj for 0, the same choice RenderLineSeries makes.
				if (viewType == 1)
				{
					m_rd.SetClipRect(axisX.xmjok);
				}
				else
				{
					m_rd.SetClipRect(axisX.xmjoj);
				}
				m_rd.CurrentEffectSet(m_rd.LoadEffect(EffectFlags.EnhancedAntiAlias, null));
				// If the effect fails to load, the target and clip rectangle are restored and the
				// texture is never drawn back. The method also returns before anti-aliasing is
				// switched off.
				if (!m_rd.CurrentEffectLoaded())
				{
					m_rd.SetRenderTarget(0, ref renderTarget, true);
					m_rd.SetClipRect(clipRect);
					return;
				}
				m_rd.SetRenderTarget(0, ref renderTarget, true);
				renderTarget = -1;
				m_rd.CurrentEffectSetTechnique(ryehn.relyo(30787));
				m_rd.CurrentEffectBegin();
				// The effect gets the reciprocal of width minus one and of height minus one. For a
				// width of 1001 the value is 0.001, and for a width of 1 the float division gives
				// infinity.
				m_rd.CurrentEffectSetValue(ryehn.relyo(30792), 1f / (float)(width - 1));
				m_rd.CurrentEffectSetValue(ryehn.relyo(30813), 1f / (float)(height - 1));
				m_rd.CurrentEffectCommitChanges();
				m_rd.CurrentEffectBeginPass(0);
				// When rdxnl is 9 the texture is drawn one pixel smaller in each direction.
				// RenderLineSeries applies the same rule when it draws point textures.
				if (rdxnl == 9)
				{
					m_rd.DrawTexture(rdxky, 0, 0, width - 1, height - 1);
				}
				else
				{
					m_rd.DrawTexture(rdxky, 0, 0, width, height);
				}
				m_rd.CurrentEffectEndPass();
				m_rd.CurrentEffectEnd();
				m_rd.SetClipRect(clipRect);
			}
			// Anti-aliasing is switched off after either drawing path has finished.
			m_rd.EnableAntiAlias(false);
		}
		/// <summary>
		/// Method sets Effect Variables for Effect Technique 1-sided Palette and 2-sided Palette Coloring
		/// </summary>
		/// <param name="axisY">AxisY</param>
		/// <param name="palette">ValueRangePalette</param>
		/// <param name="seriesLinesSparse">bool</param>
		private void SetPaletteEffectValues(AxisY axisY, ValueRangePalette palette, bool seriesLinesSparse)
		{
			// The cached step list xmicd is rebuilt by kjwon when its count differs from
			// m_listSteps, where a null m_listSteps counts as zero.
			if (palette.xmicd.Count != ((palette.m_listSteps == null) ? 0 : palette.m_listSteps.Count))
			{
				palette.kjwon();
			}
			int count = palette.xmicd.Count;
			for (int i = 0; i < count; i++)
			{
				// Each step writes two effect values whose names are built from fixed text around
				// the index text, so step 2 uses "2". The step's maximum is converted through
				// axisY.kwhvt.
				string indexText = i.ToString();
				float maxValue = axisY.kwhvt(palette.xmicd[i].m_dMaxValue);
				string valueName = ryehn.relyo(30754) + indexText + ryehn.relyo(30726);
				m_rd.CurrentEffectSetValue(valueName, maxValue);
				ColorRD colorRD = palette.xmicd[i].xmhzk;
				// Sparse lines halve the alpha by integer division, so an alpha of 255 becomes 127
				// and the color channels are unchanged.
				if (seriesLinesSparse)
				{
					colorRD = ColorRD.FromArgb(colorRD.A / 2, (int)colorRD.R, (int)colorRD.G, (int)colorRD.B);
				}
				m_rd.CurrentEffectSetValue<SharpDX.Mathematics.Interop.RawColor4>(ryehn.relyo(30724) + indexText + ryehn.relyo(30726), ExtensionsClass.jdpel(colorRD));
			}
			// The number of steps written is set as a separate value once the loop is done.
			m_rd.CurrentEffectSetValue(ryehn.relyo(30737), count);
		}
		/// <summary>
		/// Render each PointLineSeriesBase series.
		/// </summary>
		/// <param name="seriesList">System.Collections.Generic.List of PointLineSeriesBase series</param>
		/// <param name="viewId">int</param>
		/// <param name="rotation">double</param>
		/// <param name="viewType">int</param>
		/// <param name="left">double left rendering limit</param>
		/// <param name="right">double right rendering limit</param>
		/// <param name="onlyDots">bool</param>
		private void RenderLineSeriesList(System.Collections.Generic.List<PointLineSeriesBase> seriesList, int viewId, double rotation, int viewType, double left, double right, bool onlyDots)
		{
			// Series are drawn in list order through csmex, which receives the same view, range,
			// rotation and onlyDots arguments for each one.
			int count = seriesList.Count;
			if (count == 0)
			{
				return;
			}
			for (int i = 0; i < count; i++)
			{
				csmex(seriesList[i], viewType, left, right, rotation, viewId, onlyDots);
			}
		}
		/// <summary>
		/// Render each HighLowSeriesBase series.
		/// </summary>
		/// <param name="seriesList">IList HighLowSeriesBase series</param>
		/// <param name="viewId">int</param>
		/// <param name="rotation">double</param>
		/// <param name="viewType">int</param>
		/// <param name="left">double left rendering limit</param>
		/// <param name="right">double right rendering limit</param>
		private void RenderHighLowSeriesList(System.Collections.Generic.IList<HighLowSeriesBase> seriesList, int viewId, double rotation, int viewType, double left, double right)
		{
			// Each high-low series is drawn in list order through csmfa with the same view and
			// range arguments.
			int count = seriesList.Count;
			if (count == 0)
			{
				return;
			}
			for (int i = 0; i < count; i++)
			{
				csmfa(seriesList[i], viewType, left, right, rotation, viewId);
			}
		}
		/// <summary>
		/// Render each Stock series.
		/// </summary>
		/// <param name="seriesList">IList StockSeries series</param>
		/// <param name="viewId">int</param>
		/// <param name="rotation">double</param>
		/// <param name="viewType">int</param>
		/// <param name="axisX">AxisX</param>
		/// <param name="left">double left rendering limit</param>
		/// <param name="right">double right rendering limit</param>
		private void RenderStockSeriesList(System.Collections.Generic.IList<StockSeries> seriesList, int viewId, double rotation, int viewType, AxisX axisX, double left, double right)
		{
			// Each stock series is drawn in list order through csmey, which also receives the X
			// axis.
			int count = seriesList.Count;
			if (count == 0)
			{
				return;
			}
			for (int i = 0; i < count; i++)
			{
				csmey(seriesList[i], viewType, axisX, left, right, rotation, viewId);
			}
		}
		/// <summary>
		/// Render each PointLineSeriesBase series.
		/// </summary>
		/// <param name="seriesList">System.Collections.Generic.List of PointLineSeriesBase</param>
		/// <param name="viewType">int</param>
		/// <param name="axisX">AxisX</param>
		/// <param name="left">double</param>
		/// <param name="right">double</param>
		/// <param name="renderHidden">bool</param>
		/// <param name="maxLineIndex">int</param>
		/// <param name="reserved">int</param>
		private void RenderLineSeries(System.Collections.Generic.List<PointLineSeriesBase> seriesList, int viewType, AxisX axisX, double left, double right, bool renderHidden, int maxLineIndex, int reserved = -1)
		{
			RectangleRD rectangleRD;
			// View type 0 clips to xmjoj. Any other value clips to xmjok.
			if (viewType == 0)
			{
				rectangleRD = axisX.xmjoj;
			}
			else
			{
				rectangleRD = axisX.xmjok;
			}
			int maxStepCount = 0;
			bool usePalette = false;
			// The first pass rebuilds any palette whose xmicd is null or out of step, and finds
			// the largest step count across the list. For example, series with 3 and 5 steps cause
			// one palette effect to be loaded sized for 5.
			foreach (PointLineSeriesBase pointLineSeriesBase in seriesList)
			{
				int stepCount = ((pointLineSeriesBase.m_palette.m_listSteps == null) ? 0 : pointLineSeriesBase.m_palette.m_listSteps.Count);
				if (pointLineSeriesBase.m_palette.xmicd == null || stepCount != pointLineSeriesBase.m_palette.xmicd.Count)
				{
					pointLineSeriesBase.m_palette.kjwon();
				}
				if (maxStepCount < pointLineSeriesBase.m_palette.xmicd.Count)
				{
					maxStepCount = pointLineSeriesBase.m_palette.xmicd.Count;
				}
				// The effect is loaded if any series in the list uses a palette with at least one
				// step.
				usePalette |= pointLineSeriesBase.m_bUsePalette && pointLineSeriesBase.m_palette != null && stepCount > 0;
			}
			if (usePalette)
			{
				m_rd.CurrentEffectSet(m_rd.LoadEffect(EffectFlags.PaletteColouring, new int[]
				{
					maxStepCount
				}));
				// If the palette effect cannot be loaded, no series in the list is drawn.
				if (!m_rd.CurrentEffectLoaded())
				{
					return;
				}
				m_rd.CurrentEffectSetTechnique(ryehn.relyo(30961));
			}
			// Layered is assumed when the view has no axis layout.
			YAxesLayout enumYAxesLayout = YAxesLayout.Layered;
			if (m_viewXY.m_axisLayout != null)
			{
				enumYAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
			}
			// Each series that reaches drawing sets anti-aliasing from its own line style, so this
			// value holds only until the first one does.
			m_rd.EnableAntiAlias(!m_rd.AntiAliasActive());
			foreach (PointLineSeriesBase pointLineSeriesBase2 in seriesList)
			{
				if (pointLineSeriesBase2.m_bVisible || renderHidden)
				{
					// Series with a negative X or Y axis index are skipped without any error.
					if (pointLineSeriesBase2.m_iAssignXAxisIndex >= 0 && pointLineSeriesBase2.m_iAssignYAxisIndex >= 0)
					{
						if (!pointLineSeriesBase2.eyyjs(m_viewXY))
						{
							pointLineSeriesBase2.yspxo(m_viewXY);
						}
						// A series that fails the bkizp or bkizq check throws ChartException with
						// InvalidAxisIndexForSeries and stops drawing the rest of the list.
						if (!m_viewXY.bkizp(pointLineSeriesBase2))
						{
							throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, ryehn.relyo(30914), false);
						}
						if (!m_viewXY.bkizq(pointLineSeriesBase2))
						{
							throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, ryehn.relyo(30848), false);
						}
						// xmiar is used when set. Otherwise the axis is looked up by index, and an
						// index past the end of the Y axis list skips the series.
						AxisY axisY = pointLineSeriesBase2.xmiar;
						if (axisY == null)
						{
							int yAxisCount = ((m_viewXY.m_listYAxes == null) ? 0 : m_viewXY.m_listYAxes.Count);
							if (pointLineSeriesBase2.m_iAssignYAxisIndex >= yAxisCount)
							{
								continue;
							}
							axisY = m_viewXY.m_listYAxes[pointLineSeriesBase2.m_iAssignYAxisIndex];
						}
						if (pointLineSeriesBase2.xmiaq != null && !pointLineSeriesBase2.xmixa)
						{
							// usePalette is recomputed here for each series, so a series without a
							// palette in a mixed list is drawn without the effect. Every path
							// below that follows CurrentEffectBegin also calls CurrentEffectEnd.
							usePalette = (pointLineSeriesBase2.m_bUsePalette && pointLineSeriesBase2.m_palette != null && ((pointLineSeriesBase2.m_palette.m_listSteps == null) ? 0 : pointLineSeriesBase2.m_palette.m_listSteps.Count) > 0);
							if (usePalette)
							{
								SetPaletteEffectVariables(axisY, pointLineSeriesBase2.m_palette);
								m_rd.CurrentEffectBegin();
							}
							m_rd.EnableAntiAlias(pointLineSeriesBase2.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal);
							RectangleRD yclip = rectangleRD;
							float segmentTop;
							float segmentHeight;
							axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
							// For stacked or segmented layouts, a series limited to its segment is
							// clipped vertically to its axis segment. The horizontal extent comes
							// from xmigm, or from the current X segment when the border renders
							// behind series, and is then intersected with the axis rectangle.
							if (pointLineSeriesBase2.m_bLimitYToStackSegment && (enumYAxesLayout == YAxesLayout.Stacked || enumYAxesLayout == YAxesLayout.Segmented))
							{
								RectangleRD rect;
								rect = default(RectangleRD);
								if (!m_viewXY.Border.m_RenderBehindSeries)
								{
									rect = new RectangleRD(m_viewXY.xmigm.Left, segmentTop, m_viewXY.xmigm.Width, segmentHeight);
								}
								else
								{
									ryecr segment = axisX.xmjoo.ywtpk[axisX.xmjol];
									rect = new RectangleRD(segment.cunxg.X, segmentTop, segment.cunxg.Width, segmentHeight);
								}
								rect.Intersect(rectangleRD);
								yclip = rect;
							}
							// View 0 also clips to the current X segment xmjol. A series
							// continuous over a scale break is widened by that break's gap, for
							// example X 100 and width 200 with a gap of 10 give width 210, or X 90
							// and width 210 when the axis is reversed.
							if (viewType == 0)
							{
								int count = axisX.xmjoo.ywtpk.Count;
								if (0 <= axisX.xmjol && axisX.xmjol < count)
								{
									ryecr segment2 = axisX.xmjoo.ywtpk[axisX.xmjol];
									RectangleRD rect2 = segment2.cunxg;
									if (pointLineSeriesBase2.m_bContinuousOverScaleBreak && 0 <= segment2.cunxf)
									{
										float gap = (float)axisX.xmjpa[segment2.cunxf].m_dGap;
										rect2.Width += gap;
										if (axisX.m_bReversed)
										{
											rect2.X -= gap;
										}
									}
									rect2.Intersect(yclip);
									yclip = rect2;
								}
							}
							// An empty clip draws nothing for this series and only ends the
							// effect. The clip rectangle is not changed.
							if (yclip.Width <= 0f)
							{
								if (usePalette)
								{
									m_rd.CurrentEffectEnd();
								}
							}
							else
							{
								m_rd.SetClipRect(yclip);
								// With xmiym set, the stencil is cleared, rdxqx is drawn into it,
								// and the area from csmbz is cleared out of it. That temporary
								// draw data is disposed right away, and the stencil is disabled
								// after the series is drawn.
								if (pointLineSeriesBase2.xmiym != null)
								{
									m_rd.ClearStencil(rdxmq, 0);
									m_rd.DrawDataAsStencil(rdxqx);
									DrawData drawData = csmbz(pointLineSeriesBase2, left, right, segmentTop, segmentHeight);
									m_rd.ClearDataFromStencil(drawData);
									DrawData.DisposeAndNull(ref drawData);
								}
								else
								{
									pointLineSeriesBase2.xmiyn = null;
								}
								// Error bars apply only to PointLineSeries and
								// FreeformPointLineSeries with X or Y errors shown. They are drawn
								// inside the effect pass and before the line, so the line lies
								// over them.
								bool showErrorBars = false;
								if (pointLineSeriesBase2 is PointLineSeries)
								{
									PointLineSeries pointLineSeries = pointLineSeriesBase2 as PointLineSeries;
									showErrorBars = (pointLineSeries.m_errorBarSettings.m_bShowXError || pointLineSeries.m_errorBarSettings.m_bShowYError);
								}
								else if (pointLineSeriesBase2 is FreeformPointLineSeries)
								{
									FreeformPointLineSeries freeformPointLineSeries = pointLineSeriesBase2 as FreeformPointLineSeries;
									showErrorBars = (freeformPointLineSeries.m_errorBarSettings.m_bShowXError || freeformPointLineSeries.m_errorBarSettings.m_bShowYError);
								}
								if (usePalette)
								{
									m_rd.CurrentEffectBeginPass(0);
								}
								if (showErrorBars)
								{
									csmfn(pointLineSeriesBase2, viewType, 0f, false);
								}
								m_rd.SetRenderState(RenderState.ALPHABLENDENABLE, true);
								m_rd.SetRenderState(RenderState.ANTIALIASEDLINEENABLE, pointLineSeriesBase2.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal);
								// tsvke selects the entry of xmixb and xmixf to draw in view 0.
								int dataIndex = pointLineSeriesBase2.tsvke();
								// Because | binds tighter than &&, this reads as
								// visible-or-renderHidden, and line visible.
								if (pointLineSeriesBase2.m_bVisible | renderHidden && pointLineSeriesBase2.m_bLineVisible)
								{
									if (viewType == 0)
									{
										// Scrolling mode draws the cached draw data directly.
										// Other modes draw it through the vertex buffer xmixo when
										// one exists.
										if (axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
										{
											if (pointLineSeriesBase2.xmixb[dataIndex].qbhsz.Count > 0)
											{
												m_rd.DrawWithDrawData(pointLineSeriesBase2.xmixb[dataIndex].qbhsz[0]);
											}
										}
										else
										{
											DrawData drawData2 = null;
											if (pointLineSeriesBase2.xmixb[dataIndex].qbhsz.Count > 0)
											{
												drawData2 = pointLineSeriesBase2.xmixb[dataIndex].qbhsz[0];
											}
											if (drawData2 != null)
											{
												if (pointLineSeriesBase2.xmixo != null)
												{
													m_rd.DrawWithVertexBufferData(pointLineSeriesBase2.xmixo, drawData2, pointLineSeriesBase2.xmiva);
												}
												else
												{
													m_rd.DrawWithDrawData(drawData2);
												}
											}
										}
									}
									else if (pointLineSeriesBase2.xmixc.Count > 0)
									{
										m_rd.DrawWithDrawData(pointLineSeriesBase2.xmixc[0]);
									}
								}
								// The effect ends before points are drawn, so points are never
								// drawn under the palette effect.
								if (usePalette)
								{
									m_rd.CurrentEffectEndPass();
									m_rd.CurrentEffectEnd();
								}
								if (pointLineSeriesBase2.m_bVisible | renderHidden && pointLineSeriesBase2.m_bPointsVisible)
								{
									// A non-negative xmixm is a point texture. It is drawn over
									// the intersection of the axis rectangle and xmigm, its origin
									// is stored in xmixn, and rdxmf records whether the texture is
									// not disposed.
									if (0 <= pointLineSeriesBase2.xmixm)
									{
										new PointFloat(0f, 0f);
										RectangleRD rectangleRD2;
										if (viewType == 0)
										{
											rectangleRD2 = RectangleRD.Intersect(axisX.xmjoj, m_viewXY.xmigm);
										}
										else
										{
											rectangleRD2 = RectangleRD.Intersect(axisX.xmjok, m_viewXY.xmigm);
										}
										pointLineSeriesBase2.xmixn = new PointFloat(rectangleRD2.X, rectangleRD2.Y);
										rdxmf = !m_rd.IsTextureDisposed(pointLineSeriesBase2.xmixm);
										if (rdxnl == 9)
										{
											m_rd.DrawTexture(pointLineSeriesBase2.xmixm, (int)rectangleRD2.Left, (int)rectangleRD2.Top, (int)rectangleRD2.Width, (int)rectangleRD2.Height);
										}
										else
										{
											m_rd.DrawTexture(pointLineSeriesBase2.xmixm, (int)rectangleRD2.Left, (int)rectangleRD2.Top, (int)rectangleRD2.Width + 1, (int)rectangleRD2.Height + 1);
										}
									}
									else
									{
										// Without a texture, points use the point style's
										// anti-aliasing, drawn from xmixf in view 0 and from xmixg
										// otherwise.
										m_rd.EnableAntiAlias(pointLineSeriesBase2.m_pointStyle.m_bAntialiasing);
										if (viewType == 0)
										{
											if (pointLineSeriesBase2.xmixf[dataIndex].qbhsz.Count > 0)
											{
												m_rd.DrawWithDrawData(pointLineSeriesBase2.xmixf[dataIndex].qbhsz[0]);
											}
										}
										else if (pointLineSeriesBase2.xmixg.Count > 0)
										{
											m_rd.DrawWithDrawData(pointLineSeriesBase2.xmixg[0]);
										}
									}
								}
								// csmgg runs for every series that got past the empty-clip test,
								// whether or not its lines or points were visible.
								csmgg(left, right, pointLineSeriesBase2, viewType, maxLineIndex);
								if (pointLineSeriesBase2.xmiym != null)
								{
									m_rd.DisableStencil();
								}
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Method sets Effect Variables for Effect Technique 1-sided Palette Coloring
		/// </summary>
		/// <param name="axisY">AxisY</param>
		/// <param name="palette">ValueRangePalette</param>
		private void SetPaletteEffectVariables(AxisY axisY, ValueRangePalette palette)
		{
			// The mode depends on scale type, palette type and reversal. Non-gradient palettes use
			// the same pair of modes on linear and log axes, and a linear gradient on a
			// non-reversed axis gives lxkcv.
			LightningChart.yvqek paletteMode = yvqek.lxkcv;
			if (axisY.m_scaleType == LinearOrLog.Linear)
			{
				if (palette.m_type == PaletteType.Gradient)
				{
					paletteMode = (axisY.m_bReversed ? yvqek.qrlle : yvqek.lxkcv);
				}
				else
				{
					paletteMode = (axisY.m_bReversed ? yvqek.cadur : yvqek.cadun);
				}
			}
			else if (palette.m_type == PaletteType.Gradient)
			{
				paletteMode = (axisY.m_bReversed ? yvqek.hjkkq : yvqek.fccwp);
			}
			else
			{
				paletteMode = (axisY.m_bReversed ? yvqek.cadur : yvqek.cadun);
			}
			// An empty step list returns without writing any effect values, although the caller
			// still begins the effect.
			if (palette.xmicd.Count < 1)
			{
				return;
			}
			SetPaletteEffectValues(axisY, palette, false);
			m_rd.CurrentEffectSetValue(ryehn.relyo(31054), (int)paletteMode);
			// The range runs from the palette minimum to the last step's maximum, both converted
			// through axisY.kwhvt, and the changes are committed once all values are set.
			m_rd.CurrentEffectSetValue(ryehn.relyo(31058), axisY.kwhvt(palette.m_dMinValue));
			m_rd.CurrentEffectSetValue(ryehn.relyo(31020), axisY.kwhvt(palette.xmicd[palette.xmicd.Count - 1].m_dMaxValue));
			m_rd.CurrentEffectCommitChanges();
		}

	}
}

/*
 * Renders several XY chart content types through the shared renderer m_rd, sized by rdxkc by
 * rdxkb, on this partial chart class. Persistent intensity layers are accumulated in two
 * render-target textures per layer; each pass draws xmhzc into xmife and then swaps them, so xmhzc
 * always holds the newest image. DecodeIntensityLayerSeries later maps that texture through the
 * layer's palette and optional FXAA onto the current target. CalculateSeriesLineThickness appends
 * error-bar line geometry to per-series lists, which FillErrorBarDrawData merges and draws. Stock
 * series are drawn per X axis under clip rectangles and optional stencils.
 */
namespace Arction.Wpf.ChartingMVVM
{
	using System; 
	using System.Collections.Generic;
	using System.Windows;
	using System.Windows.Controls;
	using Arction.RenderingEngine;
	using Arction.RenderingDefinitions;


	public partial class LightningChart 
	{
		#region RENDERING

		/// <summary>
		/// Does work only when the renderer exists, its device is valid and rdxmp equals
		/// yvqed.wsfcw. For an intensity layer it redraws the previous accumulation texture (xmhzc)
		/// into the second texture (xmife), optionally through an encoding effect that fades
		/// history and injects new trace intensity. It then swaps the two handles. For any layer it
		/// finally switches back to the layer's xmifj target and restores the clip rectangle rdxsg.
		/// </summary>
		internal void DrawIntensitySeriesToRenderTarget1(Arction.Wpf.ChartingMVVM.Views.ViewXY.PersistentSeriesRenderingLayerBase series)
		{
			if (m_rd != null)
			{
				if (m_rd.IsValidDevice())
				{
					if (rdxmp == yvqed.wsfcw)
					{
						if (series is Arction.Wpf.ChartingMVVM.Views.ViewXY.PersistentSeriesRenderingIntensityLayer)
						{
							Arction.Wpf.ChartingMVVM.Views.ViewXY.PersistentSeriesRenderingIntensityLayer seriesTemp = (Arction.Wpf.ChartingMVVM.Views.ViewXY.PersistentSeriesRenderingIntensityLayer)series;

							// Captured before the target texture is reallocated, so the draw below
							// uses the same size the texture is created with.
							int iWidth = rdxkc;
							int iHeight = rdxkb;

							// Ends any open scene before switching render targets; a matching
							// StartDrawingFrame is issued below once the new target is bound.
							if (seriesTemp.m_bUseBeginSceneEndScene)
							{
								m_rd.EndScene();
							}

							// A handle below zero means no texture. A live texture whose size no
							// longer matches rdxkc by rdxkb is freed here so the next check
							// recreates it at the current size.
							if (0 <= seriesTemp.xmife)
							{
								if (m_rd.IsTextureDisposed(seriesTemp.xmife) == false)
								{
									if (m_rd.TextureSizeMatch(seriesTemp.xmife, rdxkc, rdxkb) == false)
									{
										ExtensionsClass.FreeIntPtr(this, ref seriesTemp.xmife);
									}
								}
							}

							if (seriesTemp.xmife < 0 || m_rd.IsTextureDisposed(seriesTemp.xmife))
							{
								seriesTemp.xmife = m_rd.CreateRenderTargetTexture(rdxkc, rdxkb);
							}

							int swapTexture;
							if (seriesTemp.m_bUseEncodeEffect)
							{
								// The effect is loaded with the largest palette step count over
								// all intensity layers, the same value DecodeIntensityLayerSeries
								// uses, so both passes request the effect with one parameter.
								int iMaxNoOfColorSteps = GetMaxNoOfColorSteps();

								m_rd.CurrentEffectSet(m_rd.LoadEffect(Arction.RenderingDefinitions.EffectFlags.EFLGetRGBAFromArrayTexture, new int[] { iMaxNoOfColorSteps }));

								// If the effect could not be loaded, nothing is drawn this round:
								// the textures are not swapped, and the clip rectangle is restored
								// before returning.
								if (!m_rd.CurrentEffectLoaded())
								{
									if (!m_rd.UseAuxSurface() && !m_rd.UseSaveSurface() && series.xmifj >= 0 && rdxnl == 9)
									{
										ExtensionsClass.FreeIntPtr(this, ref series.xmifj);
									}
									m_rd.SetClipRect(rdxsg);
									return;
								}

								m_rd.SetRenderTarget(0, ref seriesTemp.xmife, false);

								if (seriesTemp.m_bUseBeginSceneEndScene)
								{
									m_rd.StartDrawingFrame(false);
								}

								// Clears the target to the layer's xmifi value before the previous
								// image is drawn over it.
								m_rd.Clear(series.xmifi, 0f, 0);

								m_rd.CurrentEffectSetTexture(StringTool.GetPreDefinedString(32747), seriesTemp.xmhzc);
								m_rd.CurrentEffectSetTexture(StringTool.GetPreDefinedString(32766), seriesTemp.xmifd);

								m_rd.CurrentEffectSetTechnique(StringTool.GetPreDefinedString(32704));

								m_rd.CurrentEffectSetValue(StringTool.GetPreDefinedString(32678), (float)seriesTemp.m_dHistoryIntensityFactor);

								// The palette's upper bound is the maximum of its last xmicd
								// entry, so xmicd must hold at least one entry here.
								double max = seriesTemp.m_palette.xmicd[seriesTemp.m_palette.xmicd.Count - 1].m_dMaxValue;
								double min = seriesTemp.m_palette.m_dMinValue;

								double newIntensity = seriesTemp.m_dNewTraceIntensity;

								// Scales the new trace intensity by the palette maximum and clamps
								// it to 0..1. Example: max 100, min 0, intensity 50 gives 0.5;
								// intensity 150 gives 1.5, clamped to 1. When max equals min the
								// raw intensity is only clamped.
								if (!(max - min == 0))
								{
									newIntensity = seriesTemp.m_dNewTraceIntensity / max;
								}

								if (newIntensity > 1)
								{
									newIntensity = 1;
								}

								if (newIntensity < 0)
								{
									newIntensity = 0;
								}

								m_rd.CurrentEffectSetValue(StringTool.GetPreDefinedString(32645), (float)newIntensity);

								m_rd.CurrentEffectCommitChanges();

								m_rd.CurrentEffectBegin();
								m_rd.CurrentEffectBeginPass(0);
							}
							else
							{
								m_rd.SetRenderTarget(0, ref seriesTemp.xmife, false);

								if (seriesTemp.m_bUseBeginSceneEndScene)
								{
									m_rd.StartDrawingFrame(false);
								}

								m_rd.Clear(series.xmifi, 0f, 0);
							}

							// When rdxnl is 9 the destination rectangle is one pixel smaller in
							// each direction; the same offset is applied in
							// DecodeIntensityLayerSeries.
							if (rdxnl == 9)
							{
								m_rd.DrawTexture(series.xmhzc, 0, 0, iWidth - 1, iHeight - 1);
							}
							else
							{
								m_rd.DrawTexture(series.xmhzc, 0, 0, iWidth, iHeight);
							}

							// Closes the effect pass opened above; this must happen before
							// EndScene.
							if (seriesTemp.m_bUseEncodeEffect)
							{
								m_rd.CurrentEffectEndPass();
								m_rd.CurrentEffectEnd();
							}

							if (seriesTemp.m_bUseBeginSceneEndScene)
							{
								m_rd.EndScene();
							}

							// Swap buffers for the next round   
							swapTexture = seriesTemp.xmhzc;
							// After the swap xmhzc names the texture just drawn, which is the
							// source both for the next accumulation round and for decoding to
							// screen.
							seriesTemp.xmhzc = seriesTemp.xmife;
							seriesTemp.xmife = swapTexture;
						}
						else
						{
							// Non-intensity layers only end the scene, and only when rdxnl is 9.
							if (rdxnl == 9)
							{
								m_rd.EndScene();
							}
						}

						// Return to screen rendering.               
						m_rd.SetRenderTarget(0, ref series.xmifj, false);

						// With rdxnl at 9 and neither auxiliary nor save surface in use, the
						// layer's xmifj target is released right after being bound.
						if (rdxnl == 9 && !m_rd.UseAuxSurface() && !m_rd.UseSaveSurface() && series.xmifj >= 0)
						{
							ExtensionsClass.FreeIntPtr(this, ref series.xmifj);
						}
						m_rd.SetClipRect(rdxsg);
					}
				}
			}

		}

		#region DrawHighLowSeriesSeamess

		/// <summary>
		/// Draws highlow series and the other point line series of the group onto the backbuffer when windowed mode is active.
		/// </summary>
		/// <param name="seriesGroup"></param>
		/// <param name="axis"></param>
		internal void DrawHighLowSeriesSeamless1(List<Arction.Wpf.ChartingMVVM.SeriesXY.PointLineSeriesBase> seriesGroup, Arction.Wpf.ChartingMVVM.Axes.AxisX axis)
		{
			// High-low series and plain point-line series of one group are drawn in separate
			// passes against the same X axis range, high-low series first.
			if (this.m_rd != null && rdxmp == yvqed.wsfcw)
			{
				if (axis != null)
				{
					List<Arction.Wpf.ChartingMVVM.SeriesXY.HighLowSeriesBase> highlowSeries = new List<Arction.Wpf.ChartingMVVM.SeriesXY.HighLowSeriesBase>();
					List<Arction.Wpf.ChartingMVVM.SeriesXY.PointLineSeriesBase> pointlineSeries = new List<Arction.Wpf.ChartingMVVM.SeriesXY.PointLineSeriesBase>();


					// Every series in the group lands in exactly one of the two lists; an empty
					// list skips its pass.
					foreach (Arction.Wpf.ChartingMVVM.SeriesXY.PointLineSeriesBase seriesTemp in seriesGroup)
					{
						if (seriesTemp is Arction.Wpf.ChartingMVVM.SeriesXY.HighLowSeriesBase)
						{
							highlowSeries.Add(seriesTemp as Arction.Wpf.ChartingMVVM.SeriesXY.HighLowSeriesBase);
						}
						else
						{
							pointlineSeries.Add(seriesTemp);
						}
					}

					if (highlowSeries.Count > 0)
					{
						PresetYAxisHighLow(highlowSeries, 1, axis.m_dMinimum, 0, axis.m_dMinimum, axis.m_dMaximum);
						DrawSeriesWithDrawData(highlowSeries, 0, axis, axis.m_dMinimum, axis.m_dMaximum, true, 1);
					}

					if (pointlineSeries.Count > 0)
					{
						// The axis flag from fpfks(0) is forwarded so the Y presets for the
						// point-line series follow the axis's logarithmic setting.
						bool isLogarithmic = axis.fpfks(0);

						PresetYAxisForMultiple(pointlineSeries, 1, axis.m_dMinimum, 0, axis.m_dMinimum, axis.m_dMaximum, isLogarithmic);

						DrawSeriesWithDrawDataSingle(pointlineSeries, 0, axis, axis.m_dMinimum, axis.m_dMaximum, true, 1, -1);
					}
				}
			}
		}

		/// <summary>
		/// Returns the largest palette step count among intensity layers of the view, or 0 when
		/// there are none. A layer with no palette or no step list counts as 0. Example: layers
		/// with 5 and 12 steps give 12.
		/// </summary>
		private int GetMaxNoOfColorSteps()
		{
			int maxSteps = 0;
			foreach (Arction.Wpf.ChartingMVVM.Views.ViewXY.PersistentSeriesRenderingLayerBase series in m_viewXY.xmigo)
			{
				if (series is Arction.Wpf.ChartingMVVM.Views.ViewXY.PersistentSeriesRenderingIntensityLayer)
				{
					Arction.Wpf.ChartingMVVM.Views.ViewXY.PersistentSeriesRenderingIntensityLayer persistentLayer = (Arction.Wpf.ChartingMVVM.Views.ViewXY.PersistentSeriesRenderingIntensityLayer)series;

					int stepCount = 0;
					if (persistentLayer.m_palette != null)
					{
						if (persistentLayer.m_palette.m_listSteps != null)
						{
							stepCount = persistentLayer.m_palette.m_listSteps.Count;
						}
					}

					if (stepCount > maxSteps)
					{
						maxSteps = stepCount;
					}
				}
			}

			return maxSteps;
		}

		/// <summary>
		/// Computes the shared step count once, then decodes only the layers bound to the given X
		/// axis.
		/// </summary>
		private void DecodeIntensitySeries(Arction.Wpf.ChartingMVVM.Axes.AxisX xAxis)
		{
			if (m_viewXY.xmigo != null)
			{
				int maxSteps = GetMaxNoOfColorSteps();

				foreach (Arction.Wpf.ChartingMVVM.Views.ViewXY.PersistentSeriesRenderingLayerBase series in m_viewXY.xmigo)
				{
					if (series.xmiaq == xAxis)
					{
						DecodeIntensityLayerSeries(series, maxSteps);
					}
				}
			}
		}

		/// <summary>
		/// Draws one persistent layer's accumulated texture (xmhzc) onto the current target. For an
		/// intensity layer with decoding enabled and an xmifd texture, the palette effect converts
		/// intensity to color. When anti-aliasing is also on, decoding goes into the layer's xmife
		/// texture first, and the result is drawn with FXAA. Without decoding, the texture is drawn
		/// directly, optionally with FXAA.
		/// </summary>
		private void DecodeIntensityLayerSeries(Arction.Wpf.ChartingMVVM.Views.ViewXY.PersistentSeriesRenderingLayerBase persistentLayer, int iMaxNoOfColorSteps)
		{
			try
			{
				bool useAntiAliasing = persistentLayer.m_bAntiAliasing;
				bool useDecodeEffect = false;

				if (persistentLayer is Arction.Wpf.ChartingMVVM.Views.ViewXY.PersistentSeriesRenderingIntensityLayer)
				{
					Arction.Wpf.ChartingMVVM.Views.ViewXY.PersistentSeriesRenderingIntensityLayer intensityLayer = (Arction.Wpf.ChartingMVVM.Views.ViewXY.PersistentSeriesRenderingIntensityLayer)persistentLayer;
					// Decoding needs both the layer flag and a valid xmifd handle; a negative
					// handle turns it off.
					useDecodeEffect = intensityLayer.m_bUseDecodeEffect && !(intensityLayer.xmifd < 0);
				}

				int renderWidth = persistentLayer.m_iWidth;
				int renderHeight = persistentLayer.m_iHeight;
				int renderTex = persistentLayer.xmhzc;

				// Blending means decoding off-screen first, so FXAA runs on the decoded colors
				// rather than on raw intensities.
				bool useBlend = useDecodeEffect && useAntiAliasing;

				int originTarget = -1;

				if (useDecodeEffect && 0 <= renderTex)
				{
					Arction.Wpf.ChartingMVVM.Views.ViewXY.PersistentSeriesRenderingIntensityLayer intensityLayer = (Arction.Wpf.ChartingMVVM.Views.ViewXY.PersistentSeriesRenderingIntensityLayer)persistentLayer;
					if (useBlend)
					{
						// The current target is saved so it can be restored once decoding into
						// xmife is finished.
						originTarget = m_rd.GetRenderTarget();
						// xmife is reused only if it already matches rdxkc by rdxkb; otherwise it
						// is freed, and a new one is created below.
						if (m_rd.TextureSizeMatch(intensityLayer.xmife, rdxkc, rdxkb) == false)
						{
							ExtensionsClass.FreeIntPtr(this, ref intensityLayer.xmife);
						}

						if (intensityLayer.xmife == -1 || m_rd.IsTextureDisposed(intensityLayer.xmife))
						{
							intensityLayer.xmife = m_rd.CreateRenderTargetTexture(rdxkc, rdxkb);
						}

						m_rd.SetRenderTarget(0, ref intensityLayer.xmife, false);

						m_rd.Clear(intensityLayer.xmifi, 0f, 0);
					}

					m_rd.CurrentEffectSet(m_rd.LoadEffect(Arction.RenderingDefinitions.EffectFlags.EFLGetRGBAFromArrayTexture, new int[] { iMaxNoOfColorSteps }));
					m_rd.CurrentEffectSetTechnique(StringTool.GetPreDefinedString(31843));

					FillIntensityColorPaletteArrays(intensityLayer.m_palette, false);

					// Palette type is passed as 0 for a gradient palette and 1 for any other
					// palette type.
					int type = 1;
					if (intensityLayer.m_palette.m_type == PaletteType.Gradient)
					{
						type = 0;
					}
					m_rd.CurrentEffectSetValue(StringTool.GetPreDefinedString(31865), type);

					m_rd.CurrentEffectSetValue(StringTool.GetPreDefinedString(31831), (float)intensityLayer.m_palette.m_dMinValue);
					// The effect receives the palette range: minimum from m_dMinValue and maximum
					// from the last xmicd entry, so xmicd must not be empty.
					m_rd.CurrentEffectSetValue(StringTool.GetPreDefinedString(31782), (float)intensityLayer.m_palette.xmicd[intensityLayer.m_palette.xmicd.Count - 1].m_dMaxValue);

					m_rd.CurrentEffectCommitChanges();

					m_rd.CurrentEffectBegin();
					m_rd.CurrentEffectBeginPass(0);

					// Same one-pixel reduction as in DrawIntensitySeriesToRenderTarget1 when rdxnl
					// is 9. Example: rdxkc 800 gives a width of 799.
					int offset = (rdxnl == 9) ? 1 : 0;
					renderWidth = rdxkc - offset;
					renderHeight = rdxkb - offset;
					m_rd.DrawTexture(renderTex, 0, 0, renderWidth, renderHeight);

					m_rd.CurrentEffectEndPass();
					m_rd.CurrentEffectEnd();

					if (useBlend)
					{
						// Rebinds the target saved before decoding, so the following draw goes to
						// it instead of xmife.
						m_rd.SetRenderTarget(0, ref originTarget, true);
					}

					originTarget = -1;
				}

				if (useAntiAliasing)
				{
					m_rd.CurrentEffectSet(m_rd.LoadEffect(Arction.RenderingDefinitions.EffectFlags.EFLFxaaTexelResolution, null));
					m_rd.CurrentEffectSetTechnique(StringTool.GetPreDefinedString(31797));
					// FXAA works in texel units. Example: a target 800 pixels wide gives 1/800 =
					// 0.00125.
					m_rd.CurrentEffectSetValue(StringTool.GetPreDefinedString(31802), 1.0f / rdxkc);
					m_rd.CurrentEffectSetValue(StringTool.GetPreDefinedString(31759), 1.0f / rdxkb);

					m_rd.CurrentEffectCommitChanges();

					m_rd.CurrentEffectBegin();
					m_rd.CurrentEffectBeginPass(0);
				}

				// In the blend case the decoded xmife texture is drawn. When decoding ran without
				// blending, the decoded image is already on the target, and this second draw is
				// skipped.
				int texToRender = renderTex;
				if (useBlend)
				{
					texToRender = ((Arction.Wpf.ChartingMVVM.Views.ViewXY.PersistentSeriesRenderingIntensityLayer)persistentLayer).xmife;
				}

				if (useBlend || !useDecodeEffect)
				{
					int offset = (rdxnl == 9) ? 1 : 0;
					renderWidth = rdxkc - offset;
					renderHeight = rdxkb - offset;
					m_rd.DrawTexture(texToRender, 0, 0, renderWidth, renderHeight);
				}

				if (useAntiAliasing)
				{
					m_rd.CurrentEffectEndPass();
					m_rd.CurrentEffectEnd();
				}

				// Set only after every step succeeded; any exception jumps to the empty catch and
				// leaves the flag unchanged.
				persistentLayer.m_bTexturePresentedOnBackbufferAtLeastOnce = true;
			}
			catch
			{
			}
		}

		/// <summary>
		/// Asks each persistent layer of the view to run its eqpdz step. It does nothing when the
		/// view or its layer list is null.
		/// </summary>
		internal void DecodeIntensitySeries()
		{
			if (m_viewXY != null)
			{
				if (m_viewXY.xmigo != null)
				{
					foreach (Arction.Wpf.ChartingMVVM.Views.ViewXY.PersistentSeriesRenderingLayerBase psecies in m_viewXY.xmigo)
					{
						psecies.eqpdz();
					}
				}
			}
		}

		#endregion

		/// <summary>
		/// Rounds a fractional line width to a whole number and carries the rounding remainder in
		/// xmixl, so widths over consecutive calls average out to the fractional value. Example
		/// with width 1.3 and remainder 0: returns 1, keeps 0.3. Next call: 1.6 gives 2, keeps
		/// -0.4. Then 0.9 gives 1, keeps -0.1.
		/// </summary>
		private float GetSeriesLineThicknessOld(Arction.Wpf.ChartingMVVM.SeriesXY.PointLineSeriesBase seriesTemp, float iWidth)
		{
			float iNewWidth = iWidth + seriesTemp.xmixl;
			if (iNewWidth >= 0)
			{
				// A cast to int truncates toward zero, so adding 0.5 rounds half up for
				// non-negative values.
				iWidth = (int)(iNewWidth + 0.5f);//Use floor but add 0.5 to use zero whole integer value
				seriesTemp.xmixl = iNewWidth - iWidth;
			}
			else
			{
				// For negative values, subtracting 0.5 before truncation rounds half away from
				// zero. Example: -1.3 becomes -1.8, truncates to -1, and the remainder is -0.3.
				iWidth = (int)(iNewWidth - 0.5f);//Use ceil to get correct whole integer value
				seriesTemp.xmixl = iNewWidth - iWidth;
			}

			return (float)iWidth;
		}

		/// <summary>
		/// Same remainder-carrying rounding as GetSeriesLineThicknessOld, applied to a stock
		/// series' own xmixl.
		/// </summary>
		private float GetSeriesLineThicknessOldOld(Arction.Wpf.ChartingMVVM.SeriesXY.StockSeries seriesTemp, float iWidth)
		{
			float iNewWidth = iWidth + seriesTemp.xmixl;
			if (iNewWidth >= 0)
			{
				iWidth = (int)(iNewWidth + 0.5f);//Use floor but add 0.5 to use zero whole integer value
				seriesTemp.xmixl = iNewWidth - iWidth;
			}
			else
			{
				iWidth = (int)(iNewWidth - 0.5f);//Use ceil to get correct whole integer value
				seriesTemp.xmixl = iNewWidth - iWidth;
			}

			return (float)iWidth;
		}

		/// <summary>
		/// Builds the error bar draw data of a point line series or a freeform point line series.
		/// </summary>
		/// <param name="seriesTemp">Series</param>
		/// <param name="dRecordAbsoluteOffset">Record absolute offset</param>
		/// <param name="dMinY">Axis Y min</param>
		/// <param name="iSampleSize">Sample size</param>
		/// <param name="dAxisHeight">Axis height</param>
		/// <param name="iSeriesIndex">Series index</param>
		/// <param name="iVisibleWidth">Axis width</param>
		private void CalculateSeriesLineThickness(Arction.Wpf.ChartingMVVM.SeriesXY.PointLineSeriesBase seriesTemp, double dRecordAbsoluteOffset, double dMinY, int iSampleSize, double dAxisHeight, int iSeriesIndex, int iVisibleWidth)
		{
			// Only point-line and freeform point-line series are handled. With sample size 0 the X
			// and Y bars go to xmirz and xmisb; otherwise they go to xmisa and xmisc.
			if (seriesTemp is Arction.Wpf.ChartingMVVM.SeriesXY.PointLineSeries || seriesTemp is Arction.Wpf.ChartingMVVM.SeriesXY.FreeformPointLineSeries)
			{
				Arction.Wpf.ChartingMVVM.SeriesXY.PointLineSeries pointLineSeriesTemp = seriesTemp as Arction.Wpf.ChartingMVVM.SeriesXY.PointLineSeries;
				Arction.Wpf.ChartingMVVM.SeriesXY.FreeformPointLineSeries freeformSeriesTemp = seriesTemp as Arction.Wpf.ChartingMVVM.SeriesXY.FreeformPointLineSeries;
				bool errorPoints = false;
				Arction.Wpf.ChartingMVVM.Views.ViewXY.ErrorBarSettings errorBarSettings = null;
				List<DrawData> xdd = null, xdd2 = null;
				if (pointLineSeriesTemp != null)
				{
					errorPoints = pointLineSeriesTemp.m_pointsType == PointsType.ErrorPoints;
					errorBarSettings = pointLineSeriesTemp.m_errorBarSettings;
					xdd = iSampleSize == 0 ? pointLineSeriesTemp.xmirz : pointLineSeriesTemp.xmisa;
					xdd2 = iSampleSize == 0 ? pointLineSeriesTemp.xmisb : pointLineSeriesTemp.xmisc;
				}
				else if (freeformSeriesTemp != null)
				{
					errorPoints = freeformSeriesTemp.m_pointsType == PointsType.ErrorPoints;
					errorBarSettings = freeformSeriesTemp.m_errorBarSettings;
					xdd = iSampleSize == 0 ? freeformSeriesTemp.xmirz : freeformSeriesTemp.xmisa;
					xdd2 = iSampleSize == 0 ? freeformSeriesTemp.xmisb : freeformSeriesTemp.xmisc;
				}
				// Nothing is built unless the series shows error points and at least one error
				// direction is enabled.
				if (errorBarSettings != null && errorPoints)
				{
					if (errorBarSettings.m_bShowXError || errorBarSettings.m_bShowYError)
					{
						int iEndLength = errorBarSettings.m_iEndLength;

						SeriesErrorPoint[] sp = null;
						if (pointLineSeriesTemp != null)
						{
							sp = pointLineSeriesTemp.GetErrorBarPoints(dRecordAbsoluteOffset, dMinY, rdxkc, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, iSampleSize, dAxisHeight, iVisibleWidth);
						}
						else
						{
							sp = freeformSeriesTemp.GetErrorBarPoints(dRecordAbsoluteOffset, dMinY, rdxkc, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, iSampleSize, dAxisHeight, iVisibleWidth);
						}

						int iSize = 0;
						if (sp != null)
						{
							iSize = sp.Length;
						}

						if (errorBarSettings.m_bShowXError && 0 < iSize)
						{
							// Each point yields six vertices, forming three segments: 0-1 is the
							// horizontal bar, 2-3 the left end cap, 4-5 the right end cap.
							Arction.RenderingDefinitions.PointFloat[] error = new Arction.RenderingDefinitions.PointFloat[iSize * 6];

							// The bar ends are pulled in by half the line thickness so the bar
							// does not overhang the caps.
							float iHalfDecrement = (errorBarSettings.m_iXThickness / 2.0f);

							for (int i = 0; i < iSize; ++i)
							{
								//Initial end points
								float xx = (float)sp[i].X;
								float yy = (float)sp[i].Y;
								// Example: X 100, ErrorXMinus 10, ErrorXPlus 20, thickness 4. The
								// bar runs from 92 to 118, and the caps stand at 90 and 120.
								error[i * 6 + 0].X = (float)(xx - sp[i].ErrorXMinus + iHalfDecrement);
								error[i * 6 + 0].Y = yy;
								error[i * 6 + 1].X = (float)(xx + sp[i].ErrorXPlus - iHalfDecrement);
								error[i * 6 + 1].Y = yy;

								//End bars
								error[i * 6 + 2].X = (float)(xx - sp[i].ErrorXMinus);
								// iEndLength / 2 is integer division. Example: end length 7 puts
								// the cap from Y-3 to Y+4.
								error[i * 6 + 2].Y = yy - iEndLength / 2;
								error[i * 6 + 3].X = (float)(xx - sp[i].ErrorXMinus);
								error[i * 6 + 3].Y = error[i * 6 + 2].Y + iEndLength;
								error[i * 6 + 4].X = (float)(xx + sp[i].ErrorXPlus);
								error[i * 6 + 4].Y = error[i * 6 + 2].Y;
								error[i * 6 + 5].X = (float)(xx + sp[i].ErrorXPlus);
								error[i * 6 + 5].Y = error[i * 6 + 3].Y;
							}

							ColorRD colTemp = errorBarSettings.m_colorX;
							// A highlighted series has its bar color blended 50 toward another
							// color. Blink mode increments rdxjz and blends toward rdxjh; other
							// modes blend toward the selection tint. Both modes set xmhzr.
							if (seriesTemp.IsHighlighted())
							{
								if (seriesTemp.m_mouseHighlight == Highlight.Blink)
								{
									seriesTemp.xmhzr = true;
									rdxjz++;
									colTemp = errorBarSettings.m_colorX.CalculateGradient(rdxjh, 50);
								}
								else
								{
									seriesTemp.xmhzr = true;
									colTemp = errorBarSettings.m_colorX.CalculateGradient(ExtensionsClass.ToColorRD(DefaultColors.SelectTintColor), 50);
								}
							}
							xdd.Add(m_rd.MakeLineDrawData(error, true, (float)errorBarSettings.m_iXThickness, Arction.RenderingDefinitions.LinePattern.Solid, 1, Arction.RenderingDefinitions.LineAntialias.None, colTemp.ToArgb(), Arction.RenderingDefinitions.LineJointMitering.None, false, false));
						}


						if (errorBarSettings.m_bShowYError && (sp != null) && 0 < iSize)
						{
							Arction.RenderingDefinitions.PointFloat[] error = new Arction.RenderingDefinitions.PointFloat[iSize * 6];

							float iHalfDecrement = (errorBarSettings.m_iYThickness / 2.0f);
							if (seriesTemp.xmiar.m_bReversed)
							{
								iHalfDecrement = -iHalfDecrement;
							}

							// Same six-vertex layout turned vertical: 0-1 is the bar, 2-3 the cap
							// at Y minus ErrorYPlus, 4-5 the cap at Y plus ErrorYMinus. Here the
							// bar ends are not shortened.
							for (int i = 0; i < iSize; ++i)
							{
								//Initial end points
								float xx = (float)sp[i].X;
								float yy = (float)sp[i].Y;
								error[i * 6 + 0].X = xx;
								error[i * 6 + 0].Y = (float)(yy - sp[i].ErrorYPlus);
								error[i * 6 + 1].X = xx;
								error[i * 6 + 1].Y = (float)(yy + sp[i].ErrorYMinus);

								//End bars
								error[i * 6 + 2].X = xx - iEndLength / 2;
								error[i * 6 + 2].Y = (float)(yy - sp[i].ErrorYPlus);
								error[i * 6 + 3].X = error[i * 6 + 2].X + iEndLength;
								error[i * 6 + 3].Y = (float)(yy - sp[i].ErrorYPlus);
								error[i * 6 + 4].X = error[i * 6 + 2].X;
								error[i * 6 + 4].Y = (float)(yy + sp[i].ErrorYMinus);
								error[i * 6 + 5].X = error[i * 6 + 3].X;
								error[i * 6 + 5].Y = (float)(yy + sp[i].ErrorYMinus);
							}

							ColorRD colTemp = errorBarSettings.m_colorY;
							if (seriesTemp.IsHighlighted())
							{
								if (seriesTemp.m_mouseHighlight == Highlight.Blink)
								{
									seriesTemp.xmhzr = true;
									rdxjz++;
									colTemp = errorBarSettings.m_colorY.CalculateGradient(rdxjh, 50);
								}
								else
								{
									seriesTemp.xmhzr = true;
									colTemp = errorBarSettings.m_colorY.CalculateGradient(ExtensionsClass.ToColorRD(DefaultColors.SelectTintColor), 50);
								}
							}
							else
							{
								// When not highlighted, xmhzr is cleared here.
								seriesTemp.xmhzr = false;
							}

							xdd2.Add(m_rd.MakeLineDrawData(error, true, (float)errorBarSettings.m_iYThickness, Arction.RenderingDefinitions.LinePattern.Solid, 1, Arction.RenderingDefinitions.LineAntialias.None, colTemp.ToArgb(), Arction.RenderingDefinitions.LineJointMitering.None, false, false));
						}
					}
				}
			}
		}

		/// <summary>
		/// Merges the error-bar pieces collected for a series and draws them, with anti-aliasing
		/// turned off for the duration. The Y axis is preset for error points first; the method
		/// returns early if either axis is missing or the series has no error bar settings.
		/// </summary>
		private void FillErrorBarDrawData(Arction.Wpf.ChartingMVVM.SeriesXY.PointLineSeriesBase seriesTemp, int iSampleSize, float iRelativeRenderOffset, bool usesFBOForStationarySeries)
		{
			if (seriesTemp != null)
			{
				seriesTemp.PresetYAxisForErrorPoints(m_viewXY);
			}

			if (seriesTemp.xmiaq == null || seriesTemp.xmiar == null)
			{
				return;
			}

			// The original anti-alias state is kept so it can be switched back on at the end only
			// if it was on before.
			bool msaaOriginal = m_rd.AntiAliasActive();

			m_rd.EnableAntiAlias(false);

			DrawData dd = null;
			List<DrawData> xdd = null, xdd2 = null;
			Arction.Wpf.ChartingMVVM.Views.ViewXY.ErrorBarSettings errorBarSettings = null;
			if (seriesTemp is Arction.Wpf.ChartingMVVM.SeriesXY.PointLineSeries)
			{
				Arction.Wpf.ChartingMVVM.SeriesXY.PointLineSeries pointLineSeriesTemp = seriesTemp as Arction.Wpf.ChartingMVVM.SeriesXY.PointLineSeries;
				xdd = iSampleSize == 0 ? pointLineSeriesTemp.xmirz : pointLineSeriesTemp.xmisa;
				xdd2 = iSampleSize == 0 ? pointLineSeriesTemp.xmisb : pointLineSeriesTemp.xmisc;
				errorBarSettings = pointLineSeriesTemp.m_errorBarSettings;
			}
			else if (seriesTemp is Arction.Wpf.ChartingMVVM.SeriesXY.FreeformPointLineSeries)
			{
				Arction.Wpf.ChartingMVVM.SeriesXY.FreeformPointLineSeries freeformSeriesTemp = seriesTemp as Arction.Wpf.ChartingMVVM.SeriesXY.FreeformPointLineSeries;
				xdd = iSampleSize == 0 ? freeformSeriesTemp.xmirz : freeformSeriesTemp.xmisa;
				xdd2 = iSampleSize == 0 ? freeformSeriesTemp.xmisb : freeformSeriesTemp.xmisc;
				errorBarSettings = freeformSeriesTemp.m_errorBarSettings;
			}

			if (errorBarSettings == null)
			{
				return;
			}

			if (errorBarSettings.m_bShowXError && xdd != null && 0 < xdd.Count)
			{
				// A scrolling X axis needs the pieces moved by iRelativeRenderOffset. With the
				// stationary-series framebuffer and sample size 0 the data is only shifted;
				// otherwise it is combined with the offset. Non-scrolling axes combine without an
				// offset.
				if (seriesTemp.xmiaq.m_enumScrollMode == XAxisScrollMode.Scrolling)
				{
					if (usesFBOForStationarySeries && iSampleSize == 0)
					{
						dd = m_rd.ShiftDataX(xdd, iRelativeRenderOffset);
					}
					else
					{
						dd = m_rd.CombineDrawData(xdd, iRelativeRenderOffset, true);
					}
				}
				else
				{
					dd = m_rd.CombineDrawData(xdd, false, true);
				}
				// The merged result is appended to the same list it was built from and then drawn.
				if (dd != null)
				{
					xdd.Add(dd);
					m_rd.DrawWithDrawData(dd);
				}
			}

			// Same merge and draw for the Y error bars from the second list.
			if (errorBarSettings.m_bShowYError && xdd2 != null && 0 < xdd2.Count)
			{
				if (seriesTemp.xmiaq.m_enumScrollMode == XAxisScrollMode.Scrolling)
				{
					if (usesFBOForStationarySeries && iSampleSize == 0)
					{
						dd = m_rd.ShiftDataX(xdd2, iRelativeRenderOffset);
					}
					else
					{
						dd = m_rd.CombineDrawData(xdd2, iRelativeRenderOffset, true);
					}
				}
				else
				{
					dd = m_rd.CombineDrawData(xdd2, false, true);
				}
				if (dd != null)
				{
					xdd2.Add(dd);
					m_rd.DrawWithDrawData(dd);
				}
			}

			if (msaaOriginal)
			{
				m_rd.EnableAntiAlias(true);
			}
		}

		/// <summary>
		/// Draws the stock series whose m_bBehindLineSeries flag equals bBehindLineSeries and that
		/// belong to the given X axis. It first computes their OHLC arrays, then sets a clip
		/// rectangle per series, applies an optional stencil, and draws the body and then the
		/// sticks. It returns early with no renderer or no stock series, and leaves the clip set to
		/// the axis area.
		/// </summary>
		private void DoRenderAreaBackgroundAndBorder(Arction.Wpf.ChartingMVVM.Axes.AxisX xAxis, double dActualRecordAbsoluteIndex, double dAxisHeight, int iSampleSize, double dMinY, int iVisibleWidth, bool bBehindLineSeries)
		{
			if (m_rd == null)
			{
				return;
			}

			int iStockCount = m_viewXY.m_listStockStickSeries.Count;
			if (iStockCount < 1)
			{
				return;
			}

			IList<Arction.Wpf.ChartingMVVM.SeriesXY.StockSeries> iStocks = new List<Arction.Wpf.ChartingMVVM.SeriesXY.StockSeries>(iStockCount);
			foreach (Arction.Wpf.ChartingMVVM.SeriesXY.StockSeries stockTemp in m_viewXY.m_listStockStickSeries)
			{
				if (bBehindLineSeries == stockTemp.m_bBehindLineSeries)
				{
					iStocks.Add(stockTemp);
				}
			}
			CalculateStockStickSeriesOHLCArrays(iStocks, iVisibleWidth, dMinY, iSampleSize, xAxis, dActualRecordAbsoluteIndex, dAxisHeight);

			RectangleRD area;
			// Sample size 0 uses the axis rectangle xmjoj; any other sample size uses xmjok.
			if (iSampleSize == 0)
			{
				area = xAxis.xmjoj;
			}
			else
			{
				area = xAxis.xmjok;
			}

			bool bUseSegment = xAxis.fpfks(iSampleSize);

			// Layered is the default when the view has no axis layout object.
			YAxesLayout layout = YAxesLayout.Layered;
			if (m_viewXY.m_axisLayout != null)
			{
				layout = m_viewXY.m_axisLayout.m_YAxesLayout;
			}

			foreach (Arction.Wpf.ChartingMVVM.SeriesXY.StockSeries stockTemp in iStocks)
			{
				if (stockTemp.xmiaq == xAxis && stockTemp.xmiar != null)
				{
					float iTop, iHeight;
					stockTemp.xmiar.GetGraphSegmentTopAndHeight(out iTop, out iHeight);
					RectangleRD clipBounds = area;
					RectangleRD iBounds = area;
					// With sample size 0, segment mode on and xmjol a valid index into the segment
					// list, the bounds are narrowed to the intersection with that segment's
					// rectangle.
					if (iSampleSize == 0 && bUseSegment && 0 <= xAxis.xmjol && xAxis.xmjol < xAxis.xmjoo.ywtpk.Count)
					{
						RectangleRD currentSegRec = xAxis.xmjoo.ywtpk[xAxis.xmjol].cunxg;
						currentSegRec.Intersect(iBounds);
						iBounds = currentSegRec;
					}

					// In stacked or segmented layouts, a series limited to its stack segment is
					// clipped to its Y axis's top and height within the bounds.
					if (stockTemp.m_bLimitYToStackSegment && (layout == YAxesLayout.Stacked || layout == YAxesLayout.Segmented))
					{
						clipBounds = new RectangleRD(iBounds.Left, iTop, iBounds.Width, iHeight);
						clipBounds.Intersect(iBounds);
						m_rd.SetClipRect(clipBounds);
					}
					else
					{
						m_rd.SetClipRect(iBounds);
					}

					// With xmiym set, the stencil is cleared, filled from rdxqx, then the series'
					// own stencil shape is removed from it. The temporary draw data is disposed at
					// once; the stencil is disabled after the body is drawn.
					if (stockTemp.xmiym != null)
					{
						m_rd.ClearStencil(rdxmq, 0);
						m_rd.DrawDataAsStencil(rdxqx);
						DrawData stencilData = CreateStockSeriesStencilDrawData(stockTemp, dActualRecordAbsoluteIndex, dAxisHeight, iTop, iHeight);
						m_rd.ClearDataFromStencil(stencilData);
						DrawData.Dispose(stencilData);
					}
					else
					{
						stockTemp.xmiyn = null;
					}

					DrawStockSeriesStenciled(iSampleSize, stockTemp, iBounds);

					if (stockTemp.xmiym != null)
					{
						m_rd.DisableStencil();
					}

					// Sticks are drawn under clipBounds, which may be the narrower Y-segment
					// rectangle, not the segment bounds used for the stenciled body.
					m_rd.SetClipRect(clipBounds);
					DrawStockSeriesSticks(dActualRecordAbsoluteIndex, dAxisHeight, stockTemp, iSampleSize, iVisibleWidth);
				}
			}

			m_rd.SetClipRect(area);
		}

		#endregion
	}
}

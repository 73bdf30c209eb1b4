/*
 * Draws one 3D surface series through the renderer `m_rd` and returns the series title as text
 * items, which the caller draws later. The geometry is rebuilt first if any axis is missing or a
 * rebuild flag is set. The highlight colour is then mixed into the material and values shared by
 * every pass are pushed to the current effect. A fill pass follows, chosen by fill style, then one
 * line pass chosen by the first of `khrrz`, `khrsa`, `khrsb` and `khrsc` that returns true. An
 * optional mesh pass repeats one mesh per palette step, and finally the title is laid out. Effect
 * values, render states and flags on the series persist between calls, so several of them are
 * reset before the method returns.
 */
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.WinForms.Charting.Series3D;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Arction.WinForms.Charting
{
	public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable
	{
		/// <summary>
		/// Renders the series and hands back its title items through `titleItems`; the caller must
		/// draw those items, because this method only queues them.
		/// </summary>
		private void khrro(Series3D.SurfaceSeries3DBase series, out List<Arction.RenderingDefinitions.BatchTextDrawItem> titleItems)
		{
			// The list is created before the visibility test, so an invisible series still returns
			// an empty, non-null list.
			titleItems = new List<Arction.RenderingDefinitions.BatchTextDrawItem>();
			// Read once and tested by every shader branch. When it is false, most fill styles and
			// the narrow line paths draw the geometry without the effect. Bitmap fill and every
			// wide-line path draw nothing in that case.
			bool effectLoaded = this.m_rd.CurrentEffectLoaded();
			if (series.m_bVisible)
			{
				// If any one of the three axis references is missing, the rebuild flag is forced
				// on, even if it was clear before.
				if (series.qqfpx == null || series.qqfpy == null || series.qqfpz == null)
				{
					series.qqfqg = true;
				}
				// Rebuilds when flagged, or when a fill is requested but there is no fill geometry
				// (`qqgha`). Clearing the title rectangle makes the title be measured again at the
				// end of the method.
				if (series.qqfqg || (series.qqgha == null && series.m_fillStyle != SurfaceFillStyle.None))
				{
					if (series != null)
					{
						series.ylogk(this.m_view3D);
					}
					series.ukhll();
					series.m_title.qqfth = RectangleRD.Empty;
				}
				// Collected once and reused at both `SetLighting` calls that pass the lights.
				List<Light3D> lights = this.khrqg(this.m_view3D);
				Arction.RenderingEngine.RenderingEngineBase.Material material = series.m_material.qqfne;
				// Both kinds of highlight set `qqfem`. Blink also advances the counter `dsuyx` and
				// uses the colour in `dsuyf`. The emissive colour is then mixed with the chosen
				// highlight colour using a weight of 50.
				if (series.IsHighlighted())
				{
					ColorRD highlightColor;
					if (series.m_mouseHighlight == Highlight.Blink)
					{
						series.qqfem = true;
						this.dsuyx++;
						highlightColor = this.dsuyf;
					}
					else
					{
						series.qqfem = true;
						highlightColor = ExtensionsClass.xcxbf(DefaultColors.SimpleHighlightGradient);
					}
					material.m_emissiveColor = material.m_emissiveColor.CalculateGradient(highlightColor, 50.0);
				}
				else
				{
					series.qqfem = false;
				}
				// The view's material is set here. The series material reaches the renderer
				// through `SetMaterial` only in the bitmap branch, but its colours go to the
				// effect just below in every case.
				this.m_rd.SetMaterial(this.m_view3D.qqfsh);
				if (effectLoaded)
				{
					// Sends the material colours and specular power, then the negative half of
					// each view dimension. For example, a width of 200 is sent as -100.
					this.m_rd.CurrentEffectSetValue(eexkz.snhnm(48193), ExtensionsClass.xcxgq(material.m_diffuseColor));
					this.m_rd.CurrentEffectSetValue(eexkz.snhnm(48254), ExtensionsClass.xcxgq(material.m_emissiveColor));
					this.m_rd.CurrentEffectSetValue(eexkz.snhnm(48236), ExtensionsClass.xcxgq(material.m_specularColor));
					this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41882), material.m_fSpecularPower);
					this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41864), (float)(-this.m_view3D.m_dimensions.m_dWidth / 2.0));
					this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41869), (float)(-this.m_view3D.m_dimensions.m_dHeight / 2.0));
					this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41858), (float)(-this.m_view3D.m_dimensions.m_dDepth / 2.0));
					// The boolean `dsvex` is sent as the integer 1 or 0.
					this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41863), this.dsvex ? 1 : 0);
					// Reset to 0 here. Later branches set it to 1, 2, 3, 4 or 5, and the end of
					// the method sets it back to 0.
					this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41906), 0);
					this.m_rd.CurrentEffectCommitChanges();
				}
				// These three series predicates are read once. They select the mode values below
				// and decide whether the mesh pass runs.
				bool paletted = series.pchkm();
				bool toned = series.pchkn();
				bool stepColored = series.pchkp();
				// Scales the contour zone range from axis units into view height. With height 100,
				// a zone range of 10 and a Y axis from 0 to 50, this gives 100 × 10 / 50 = 20, and
				// the branches send half of it, 10. An axis whose maximum equals its minimum gives
				// a zero divisor in this double division.
				double contourZoneHeight = this.m_view3D.m_dimensions.m_dHeight * series.m_dFastContourZoneRange / (series.qqfpy.m_dMaximum - series.qqfpy.m_dMinimum);
				this.khrrw(series);
				// A suppressed series still calls `SetLighting`, but with null lights.
				if (!series.m_bSuppressLighting)
				{
					this.m_rd.SetLighting(lights, this.m_view3D.m_camera.qqfod);
				}
				else
				{
					this.m_rd.SetLighting(null, this.m_view3D.m_camera.qqfod);
				}
				// Depth writes are turned on before the fill pass and again before the line pass.
				this.m_rd.SetRenderState(RenderState.ZBufferWrite, true);
				bool blendOit = false;
				// Only two modes act here. `OrderingTriangles` sorts the fill triangles against
				// the camera, and only while `qqggu` is set; clearing it means the sort runs again
				// only after something sets the flag. `ShaderApproximation` marks the pass for the
				// blend restore, which is called after the fill, after the lines and after the
				// mesh pass.
				switch (series.m_transparencyRenderMode)
				{
				case TransparencyRenderMode.OrderingTriangles:
					if (series.qqggu)
					{
						this.m_rd.Order3DTriangles(series.qqgha, this.m_view3D.m_camera.qqfod);
						series.qqggu = false;
					}
					break;
				case TransparencyRenderMode.ShaderApproximation:
					blendOit = true;
					break;
				}
				// The fill pass runs when the series is paletted or has any fill style other than
				// `None`.
				if (paletted || series.m_fillStyle != SurfaceFillStyle.None)
				{
					// Bitmap fill needs a bitmap, an image and the loaded effect; without them no
					// fill is drawn.
					if (series.m_fillStyle == SurfaceFillStyle.Bitmap)
					{
						if (series.m_bitmapFill != null && series.m_bitmapFill.m_image != null && effectLoaded)
						{
							this.m_rd.CurrentEffectSetTechnique(eexkz.snhnm(41888));
							this.khrrj(series.m_palette);
							this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41948), ExtensionsClass.xcxgq(series.qqghw));
							this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41933), (float)(contourZoneHeight / 2.0));
							// Mode value 16 is used when not paletted, 17 when paletted without
							// step colouring, and 18 when paletted with step colouring.
							if (!paletted)
							{
								this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41975), 16);
							}
							else if (paletted && !stepColored)
							{
								this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41975), 17);
							}
							else
							{
								this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41975), 18);
							}
							// Only the bitmap branch sends 1 for this value.
							this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41906), 1);
							// Saturation is given in percent and sent as a fraction, so 50 is sent
							// as 0.5.
							this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41955), (float)(series.m_dColorSaturation / 100.0));
							Arction.WinForms.Charting.Views.View3D.BitmapFill3D bitmapFill = series.m_bitmapFill;
							// The texture handle is created lazily when it is negative or has been
							// disposed. It is stored back on the bitmap fill so later frames reuse
							// it.
							if (bitmapFill.qqfdx < 0 || this.m_rd.IsTextureDisposed(bitmapFill.qqfdx))
							{
								bitmapFill.qqfdx = this.m_rd.CreateTexture(bitmapFill.qqfdy, bitmapFill.m_iImageAlpha);
							}
							this.m_rd.CurrentEffectSetTexture(eexkz.snhnm(41747), bitmapFill.qqfdx);
							this.m_rd.CurrentEffectCommitChanges();
							this.m_rd.SetMaterial(material);
							// Clamps all three texture address modes. `m_bAntialias` then picks
							// linear or point filtering for both magnification and minification.
							this.m_rd.SetSamplerState(0, SamplerState.AddressMode_U, TextureAddress.Clamp);
							this.m_rd.SetSamplerState(0, SamplerState.AddressMode_V, TextureAddress.Clamp);
							this.m_rd.SetSamplerState(0, SamplerState.AddressMode_W, TextureAddress.Clamp);
							if (bitmapFill.m_bAntialias)
							{
								this.m_rd.SetSamplerState(0, SamplerState.Filter_Mag, TextureFilter.Linear);
								this.m_rd.SetSamplerState(0, SamplerState.Filter_Min, TextureFilter.Linear);
							}
							else
							{
								this.m_rd.SetSamplerState(0, SamplerState.Filter_Mag, TextureFilter.Point);
								this.m_rd.SetSamplerState(0, SamplerState.Filter_Min, TextureFilter.Point);
							}
							// Every effect branch uses this order: Begin, BeginPass(0), `khrrn`,
							// draw, EndPass, End. `khrrn` runs right before the draw on every path
							// in the method.
							this.m_rd.CurrentEffectBegin();
							this.m_rd.CurrentEffectBeginPass(0);
							this.khrrn(series);
							// If drawing from vertex and index buffers returns false, the same
							// data is drawn through `DrawWith3DDrawData` instead.
							if (!this.m_rd.DrawWithVertexAndIndexBufferData3D(series.qqgha))
							{
								this.m_rd.DrawWith3DDrawData(series.qqgha);
							}
							this.m_rd.CurrentEffectEndPass();
							this.m_rd.CurrentEffectEnd();
							// Unbinds the texture from both the effect and sampler 0 and restores
							// the view material, so the passes that follow do not sample the
							// bitmap.
							this.m_rd.CurrentEffectSetTexture(eexkz.snhnm(41747), -1);
							this.m_rd.SetTexture(0, -1);
							this.m_rd.SetMaterial(this.m_view3D.qqfsh);
						}
					}
					else if (series.m_fillStyle == SurfaceFillStyle.Toned)
					{
						// Toned fill also sends the colour `qqfzg`. It uses mode 7 when not
						// paletted or when the palette has no steps, 8 without step colouring, and
						// 9 with it.
						if (effectLoaded)
						{
							this.m_rd.CurrentEffectSetTechnique(eexkz.snhnm(41888));
							this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41728), ExtensionsClass.xcxgq(series.qqfzg));
							this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41948), ExtensionsClass.xcxgq(series.qqghw));
							this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41933), (float)(contourZoneHeight / 2.0));
							this.khrrj(series.m_palette);
							this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41955), (float)(series.m_dColorSaturation / 100.0));
							if (!paletted || series.m_palette.qqfgx.Count <= 0)
							{
								this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41975), 7);
							}
							else if (!stepColored)
							{
								this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41975), 8);
							}
							else
							{
								this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41975), 9);
							}
							this.m_rd.CurrentEffectCommitChanges();
							this.m_rd.CurrentEffectBegin();
							this.m_rd.CurrentEffectBeginPass(0);
							this.khrrn(series);
							if (!this.m_rd.DrawWithVertexAndIndexBufferData3D(series.qqgha))
							{
								this.m_rd.DrawWith3DDrawData(series.qqgha);
							}
							this.m_rd.CurrentEffectEndPass();
							this.m_rd.CurrentEffectEnd();
						}
						else if (!this.m_rd.DrawWithVertexAndIndexBufferData3D(series.qqgha))
						{
							this.m_rd.DrawWith3DDrawData(series.qqgha);
						}
					}
					else if (series.m_fillStyle == SurfaceFillStyle.FromSurfacePoints)
					{
						// Uses mode 4 when not paletted, 5 when paletted without step colouring,
						// and 6 when paletted with it.
						if (effectLoaded)
						{
							this.m_rd.CurrentEffectSetTechnique(eexkz.snhnm(41888));
							this.khrrj(series.m_palette);
							this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41948), ExtensionsClass.xcxgq(series.qqghw));
							this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41933), (float)(contourZoneHeight / 2.0));
							if (paletted)
							{
								if (!stepColored)
								{
									this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41975), 5);
								}
								else
								{
									this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41975), 6);
								}
							}
							else
							{
								this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41975), 4);
							}
							this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41955), (float)(series.m_dColorSaturation / 100.0));
							this.m_rd.CurrentEffectCommitChanges();
							this.m_rd.CurrentEffectBegin();
							this.m_rd.CurrentEffectBeginPass(0);
							this.khrrn(series);
							if (!this.m_rd.DrawWithVertexAndIndexBufferData3D(series.qqgha))
							{
								this.m_rd.DrawWith3DDrawData(series.qqgha);
							}
							this.m_rd.CurrentEffectEndPass();
							this.m_rd.CurrentEffectEnd();
						}
						else if (!this.m_rd.DrawWithVertexAndIndexBufferData3D(series.qqgha))
						{
							this.m_rd.DrawWith3DDrawData(series.qqgha);
						}
					}
					else if (series.m_fillStyle == SurfaceFillStyle.PalettedByY)
					{
						// Uses mode 1 for an empty palette. A discrete palette uses 10, 11 or 12
						// and any other type uses 13, 14 or 15, in the order not paletted,
						// paletted, paletted with step colouring.
						if (effectLoaded)
						{
							this.m_rd.CurrentEffectSetTechnique(eexkz.snhnm(41888));
							this.khrrj(series.m_palette);
							this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41948), ExtensionsClass.xcxgq(series.qqghw));
							this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41933), (float)(contourZoneHeight / 2.0));
							if (series.m_palette.qqfgx.Count <= 0)
							{
								this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41975), 1);
							}
							else if (series.m_palette.m_type == PaletteType.Discrete)
							{
								if (!paletted)
								{
									this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41975), 10);
								}
								else if (paletted && !stepColored)
								{
									this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41975), 11);
								}
								else
								{
									this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41975), 12);
								}
							}
							else if (!paletted)
							{
								this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41975), 13);
							}
							else if (paletted && !stepColored)
							{
								this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41975), 14);
							}
							else
							{
								this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41975), 15);
							}
							this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41955), (float)(series.m_dColorSaturation / 100.0));
							this.m_rd.CurrentEffectCommitChanges();
							this.m_rd.CurrentEffectBegin();
							this.m_rd.CurrentEffectBeginPass(0);
							this.khrrn(series);
							if (!this.m_rd.DrawWithVertexAndIndexBufferData3D(series.qqgha))
							{
								this.m_rd.DrawWith3DDrawData(series.qqgha);
							}
							this.m_rd.CurrentEffectEndPass();
							this.m_rd.CurrentEffectEnd();
						}
						else if (!this.m_rd.DrawWithVertexAndIndexBufferData3D(series.qqgha))
						{
							this.m_rd.DrawWith3DDrawData(series.qqgha);
						}
					}
					else if (series.m_fillStyle == SurfaceFillStyle.PalettedByValue)
					{
						// Uses the same mode mapping as `PalettedByY` and differs only in sending
						// 3 for the value at 41906.
						if (effectLoaded)
						{
							this.m_rd.CurrentEffectSetTechnique(eexkz.snhnm(41888));
							this.khrrj(series.m_palette);
							this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41948), ExtensionsClass.xcxgq(series.qqghw));
							this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41933), (float)(contourZoneHeight / 2.0));
							this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41906), 3);
							if (series.m_palette.qqfgx.Count <= 0)
							{
								this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41975), 1);
							}
							else if (series.m_palette.m_type == PaletteType.Discrete)
							{
								if (!paletted)
								{
									this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41975), 10);
								}
								else if (paletted && !stepColored)
								{
									this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41975), 11);
								}
								else
								{
									this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41975), 12);
								}
							}
							else if (!paletted)
							{
								this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41975), 13);
							}
							else if (paletted && !stepColored)
							{
								this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41975), 14);
							}
							else
							{
								this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41975), 15);
							}
							this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41955), (float)(series.m_dColorSaturation / 100.0));
							this.m_rd.CurrentEffectCommitChanges();
							this.m_rd.CurrentEffectBegin();
							this.m_rd.CurrentEffectBeginPass(0);
							this.khrrn(series);
							if (!this.m_rd.DrawWithVertexAndIndexBufferData3D(series.qqgha))
							{
								this.m_rd.DrawWith3DDrawData(series.qqgha);
							}
							this.m_rd.CurrentEffectEndPass();
							this.m_rd.CurrentEffectEnd();
						}
						else if (!this.m_rd.DrawWithVertexAndIndexBufferData3D(series.qqgha))
						{
							this.m_rd.DrawWith3DDrawData(series.qqgha);
						}
					}
					else if (series.m_fillStyle == SurfaceFillStyle.None)
					{
						// Uses modes 1, 2 and 3 in the same paletted and step-coloured order as
						// the other branches.
						if (effectLoaded)
						{
							this.m_rd.CurrentEffectSetTechnique(eexkz.snhnm(41888));
							this.khrrj(series.m_palette);
							this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41948), ExtensionsClass.xcxgq(series.qqghw));
							this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41933), (float)(contourZoneHeight / 2.0));
							if (!paletted)
							{
								this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41975), 1);
							}
							else if (paletted && !stepColored)
							{
								this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41975), 2);
							}
							else
							{
								this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41975), 3);
							}
							this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41955), (float)(series.m_dColorSaturation / 100.0));
							this.m_rd.CurrentEffectCommitChanges();
							this.m_rd.CurrentEffectBegin();
							this.m_rd.CurrentEffectBeginPass(0);
							this.khrrn(series);
							if (!this.m_rd.DrawWithVertexAndIndexBufferData3D(series.qqgha))
							{
								this.m_rd.DrawWith3DDrawData(series.qqgha);
							}
							this.m_rd.CurrentEffectEndPass();
							this.m_rd.CurrentEffectEnd();
						}
						else if (!this.m_rd.DrawWithVertexAndIndexBufferData3D(series.qqgha))
						{
							this.m_rd.DrawWith3DDrawData(series.qqgha);
						}
					}
				}
				// First of three blend restores; each runs only for `ShaderApproximation`.
				if (blendOit)
				{
					this.m_rd.RestoreFromBlendOITRendering();
				}
				this.m_rd.SetRenderState(RenderState.ZBufferWrite, true);
				// Only the first of the four line predicates that returns true draws. On each
				// path, `qqgho` turns the depth buffer off around the draw and back on afterwards.
				// `khrsf` receives true only for `NormalWithShading`. Line geometry is drawn from
				// the vertex buffer when `qqghm` exists and from draw data otherwise.
				if (this.khrrz(series))
				{
					// Lines wider than 1 that also pass `pchkl` use the effect, with mode 19, the
					// line width and the wireframe colour.
					if (series.m_lineStyleWireframe.m_dWidth > 1.0 && series.pchkl())
					{
						if (effectLoaded)
						{
							this.m_rd.CurrentEffectSetTechnique(eexkz.snhnm(41888));
							this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41975), 19);
							this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41906), 2);
							this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41791), (float)series.m_lineStyleWireframe.m_dWidth);
							this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41772), ExtensionsClass.xcxgq(series.m_lineStyleWireframe.qqfef));
							this.m_rd.SetTransform(TransformState.Projection, this.m_view3D.m_camera.qqfob);
							this.m_rd.SetTransform(TransformState.View, this.m_view3D.m_camera.qqfoe);
							this.m_rd.CurrentEffectCommitChanges();
							if (series.qqgho)
							{
								this.m_rd.SetRenderState(RenderState.ZBufferType, ZBufferType.DontUseZBuffer);
							}
							this.khrsf(series.m_lineStyleWireframe.m_enumLineOptimization == LineOptimization.NormalWithShading);
							this.m_rd.CurrentEffectBegin();
							this.m_rd.CurrentEffectBeginPass(0);
							this.khrrn(series);
							if (series.qqghm != null)
							{
								this.m_rd.DrawWithVertexBufferData3D(series.qqghb, series.qqghn);
							}
							else
							{
								this.m_rd.DrawWith3DDrawData(series.qqghb);
							}
							this.m_rd.CurrentEffectEndPass();
							this.m_rd.CurrentEffectEnd();
							if (series.qqgho)
							{
								this.m_rd.SetRenderState(RenderState.ZBufferType, ZBufferType.UseZBuffer);
							}
						}
					}
					else
					{
						// For narrow lines, the camera transforms are set and the lines are drawn
						// without beginning the effect.
						this.m_rd.SetTransform(TransformState.Projection, this.m_view3D.m_camera.qqfob);
						this.m_rd.SetTransform(TransformState.View, this.m_view3D.m_camera.qqfoe);
						if (series.qqgho)
						{
							this.m_rd.SetRenderState(RenderState.ZBufferType, ZBufferType.DontUseZBuffer);
						}
						this.khrsf(series.m_lineStyleWireframe.m_enumLineOptimization == LineOptimization.NormalWithShading);
						this.khrrn(series);
						if (series.qqghm != null)
						{
							this.m_rd.DrawWithVertexBufferData3D(series.qqghb, series.qqghn);
						}
						else
						{
							this.m_rd.DrawWith3DDrawData(series.qqghb);
						}
						if (series.qqgho)
						{
							this.m_rd.SetRenderState(RenderState.ZBufferType, ZBufferType.UseZBuffer);
						}
					}
				}
				else if (this.khrsa(series))
				{
					// This wide path uses mode 20 and sends the width but no line colour.
					if (series.m_lineStyleWireframe.m_dWidth > 1.0 && series.pchkl())
					{
						if (effectLoaded)
						{
							this.m_rd.CurrentEffectSetTechnique(eexkz.snhnm(41888));
							this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41975), 20);
							this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41906), 2);
							this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41791), (float)series.m_lineStyleWireframe.m_dWidth);
							this.m_rd.SetTransform(TransformState.Projection, this.m_view3D.m_camera.qqfob);
							this.m_rd.SetTransform(TransformState.View, this.m_view3D.m_camera.qqfoe);
							this.m_rd.CurrentEffectCommitChanges();
							if (series.qqgho)
							{
								this.m_rd.SetRenderState(RenderState.ZBufferType, ZBufferType.DontUseZBuffer);
							}
							this.khrsf(series.m_lineStyleWireframe.m_enumLineOptimization == LineOptimization.NormalWithShading);
							this.m_rd.CurrentEffectBegin();
							this.m_rd.CurrentEffectBeginPass(0);
							this.khrrn(series);
							if (series.qqghm != null)
							{
								this.m_rd.DrawWithVertexBufferData3D(series.qqghb, series.qqghn);
							}
							else
							{
								this.m_rd.DrawWith3DDrawData(series.qqghb);
							}
							this.m_rd.CurrentEffectEndPass();
							this.m_rd.CurrentEffectEnd();
							if (series.qqgho)
							{
								this.m_rd.SetRenderState(RenderState.ZBufferType, ZBufferType.UseZBuffer);
							}
						}
					}
					else
					{
						// The narrow path applies the lights again unless lighting is suppressed.
						if (!series.m_bSuppressLighting)
						{
							this.m_rd.SetLighting(lights, this.m_view3D.m_camera.qqfod);
						}
						this.m_rd.SetTransform(TransformState.Projection, this.m_view3D.m_camera.qqfob);
						this.m_rd.SetTransform(TransformState.View, this.m_view3D.m_camera.qqfoe);
						if (series.qqgho)
						{
							this.m_rd.SetRenderState(RenderState.ZBufferType, ZBufferType.DontUseZBuffer);
						}
						this.khrsf(series.m_lineStyleWireframe.m_enumLineOptimization == LineOptimization.NormalWithShading);
						this.khrrn(series);
						if (series.qqghm != null)
						{
							this.m_rd.DrawWithVertexBufferData3D(series.qqghb, series.qqghn);
						}
						else
						{
							this.m_rd.DrawWith3DDrawData(series.qqghb);
						}
						if (series.qqgho)
						{
							this.m_rd.SetRenderState(RenderState.ZBufferType, ZBufferType.UseZBuffer);
						}
					}
				}
				else if (this.khrsb(series))
				{
					// With the effect, wide lines use mode 21 for a discrete palette and 22
					// otherwise, and also send width and colour. Narrow lines send saturation and
					// use 10 or 13 by palette type. `khrrk` runs before the transforms and the
					// commit, so the commit includes whatever it set.
					if (effectLoaded)
					{
						this.m_rd.CurrentEffectSetTechnique(eexkz.snhnm(41888));
						if (series.m_lineStyleWireframe.m_dWidth > 1.0 && series.pchkl())
						{
							if (series.m_palette.m_type == PaletteType.Discrete)
							{
								this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41975), 21);
							}
							else
							{
								this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41975), 22);
							}
							this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41906), 2);
							this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41791), (float)series.m_lineStyleWireframe.m_dWidth);
							this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41772), ExtensionsClass.xcxgq(series.m_lineStyleWireframe.qqfef));
						}
						else
						{
							this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41955), (float)(series.m_dColorSaturation / 100.0));
							this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41906), 0);
							if (series.m_palette.m_type == PaletteType.Discrete)
							{
								this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41975), 10);
							}
							else
							{
								this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41975), 13);
							}
						}
						this.khrrk(series);
						this.m_rd.SetTransform(TransformState.Projection, this.m_view3D.m_camera.qqfob);
						this.m_rd.SetTransform(TransformState.View, this.m_view3D.m_camera.qqfoe);
						if (series.qqgho)
						{
							this.m_rd.SetRenderState(RenderState.ZBufferType, ZBufferType.DontUseZBuffer);
						}
						this.khrsf(series.m_lineStyleWireframe.m_enumLineOptimization == LineOptimization.NormalWithShading);
						this.m_rd.CurrentEffectCommitChanges();
						this.m_rd.CurrentEffectBegin();
						this.m_rd.CurrentEffectBeginPass(0);
						this.khrrn(series);
						if (series.qqghm != null)
						{
							this.m_rd.DrawWithVertexBufferData3D(series.qqghb, series.qqghn);
						}
						else
						{
							this.m_rd.DrawWith3DDrawData(series.qqghb);
						}
						this.m_rd.CurrentEffectEndPass();
						this.m_rd.CurrentEffectEnd();
						if (series.qqgho)
						{
							this.m_rd.SetRenderState(RenderState.ZBufferType, ZBufferType.UseZBuffer);
						}
					}
					else
					{
						// Without the effect, only `khrrn` runs before the draw: no transforms, no
						// depth-buffer toggle and no `khrsf` call.
						this.khrrn(series);
						if (series.qqghm != null)
						{
							this.m_rd.DrawWithVertexBufferData3D(series.qqghb, series.qqghn);
						}
						else
						{
							this.m_rd.DrawWith3DDrawData(series.qqghb);
						}
					}
				}
				else if (this.khrsc(series))
				{
					// Same as the previous predicate, except that wide lines send 4 for the value
					// at 41906, and narrow lines send 5 for `PrecisionVisibleTriangles` and 3
					// otherwise.
					if (effectLoaded)
					{
						this.m_rd.CurrentEffectSetTechnique(eexkz.snhnm(41888));
						if (series.m_lineStyleWireframe.m_dWidth > 1.0 && series.pchkl())
						{
							if (series.m_palette.m_type == PaletteType.Discrete)
							{
								this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41975), 21);
							}
							else
							{
								this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41975), 22);
							}
							this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41906), 4);
							this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41791), (float)series.m_lineStyleWireframe.m_dWidth);
							this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41772), ExtensionsClass.xcxgq(series.m_lineStyleWireframe.qqfef));
						}
						else
						{
							this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41955), (float)(series.m_dColorSaturation / 100.0));
							if (series.m_lineStyleWireframe.m_enumLineOptimization == LineOptimization.PrecisionVisibleTriangles)
							{
								this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41906), 5);
							}
							else
							{
								this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41906), 3);
							}
							if (series.m_palette.m_type == PaletteType.Discrete)
							{
								this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41975), 10);
							}
							else
							{
								this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41975), 13);
							}
						}
						this.khrrk(series);
						this.m_rd.SetTransform(TransformState.Projection, this.m_view3D.m_camera.qqfob);
						this.m_rd.SetTransform(TransformState.View, this.m_view3D.m_camera.qqfoe);
						if (series.qqgho)
						{
							this.m_rd.SetRenderState(RenderState.ZBufferType, ZBufferType.DontUseZBuffer);
						}
						this.khrsf(series.m_lineStyleWireframe.m_enumLineOptimization == LineOptimization.NormalWithShading);
						this.m_rd.CurrentEffectCommitChanges();
						this.m_rd.CurrentEffectBegin();
						this.m_rd.CurrentEffectBeginPass(0);
						this.khrrn(series);
						if (series.qqghm != null)
						{
							this.m_rd.DrawWithVertexBufferData3D(series.qqghb, series.qqghn);
						}
						else
						{
							this.m_rd.DrawWith3DDrawData(series.qqghb);
						}
						this.m_rd.CurrentEffectEndPass();
						this.m_rd.CurrentEffectEnd();
						if (series.qqgho)
						{
							this.m_rd.SetRenderState(RenderState.ZBufferType, ZBufferType.UseZBuffer);
						}
					}
					else
					{
						// Unlike the previous predicate's fallback, this path calls `khrsf` before
						// drawing.
						this.khrsf(series.m_lineStyleWireframe.m_enumLineOptimization == LineOptimization.NormalWithShading);
						this.khrrn(series);
						if (series.qqghm != null)
						{
							this.m_rd.DrawWithVertexBufferData3D(series.qqghb, series.qqghn);
						}
						else
						{
							this.m_rd.DrawWith3DDrawData(series.qqghb);
						}
					}
				}
				// Called with true after the line pass, whichever branch ran.
				this.khrsf(true);
				if (blendOit)
				{
					this.m_rd.RestoreFromBlendOITRendering();
				}
				// The mesh pass needs `qqghc` and at least one of the paletted, step-coloured or
				// toned flags. Each `qqghc` entry is drawn once, then the mesh `qqghd` is drawn
				// again for each transform of the matching step.
				if (series.qqghc != null && (paletted | stepColored | toned))
				{
					this.m_rd.SetTransform(TransformState.Projection, this.m_view3D.m_camera.qqfob);
					this.m_rd.SetTransform(TransformState.View, this.m_view3D.m_camera.qqfoe);
					this.khrsf(false);
					this.khrrn(series);
					for (int i = 0; i < series.qqghc.Length; i++)
					{
						DrawData drawData = series.qqghc[i];
						this.m_rd.DrawWith3DDrawData(drawData);
					}
					object drawingResource = series.qqghd;
					// Vertex colours are set once to `qqghw`, except when the series is both
					// step-coloured and toned. In that case each step's own colour is applied
					// inside the loop, which requires every index into `qqghc` that has transforms
					// to be valid in `m_listSteps`.
					if (!(stepColored && toned))
					{
						this.m_rd.ChangeVerticeColors3D(drawingResource, series.qqghw);
					}
					for (int j = 0; j < series.qqghc.Length; j++)
					{
						if (series.qqghe != null)
						{
							SharpDX.Matrix[] transforms = series.qqghe[j];
							// Null or empty transform arrays are skipped and leave the current
							// colour in place. For example, three transforms for step 1 draw the
							// mesh three times; the transform is then reset to identity.
							if (transforms != null && transforms.Length != 0)
							{
								if (stepColored && toned)
								{
									PaletteStep paletteStep = series.m_palette.m_listSteps[j];
									this.m_rd.ChangeVerticeColors3D(drawingResource, paletteStep.qqfef);
								}
								for (int k = 0; k < transforms.Length; k++)
								{
									this.m_rd.SetTransform(TransformState.Normalized, transforms[k]);
									this.m_rd.DrawMesh(drawingResource);
								}
								this.m_rd.SetTransform(TransformState.Normalized, SharpDX.Matrix.Identity);
							}
						}
					}
				}
				if (blendOit)
				{
					this.m_rd.RestoreFromBlendOITRendering();
				}
				// The lights are disabled only after the first two predicates when their narrow
				// path ran, meaning width at most 1 or `pchkl` false.
				if (this.khrrz(series) || this.khrsa(series))
				{
					if (!(series.m_lineStyleWireframe.m_dWidth > 1.0) || !series.pchkl())
					{
						this.m_rd.DisableLights();
					}
				}
				if (series.m_title.m_bVisible)
				{
					// Projects the title's world offset to the screen and truncates it to integer
					// pixels.
					SharpDX.Vector2 screenPoint = this.m_view3D.lqesq(new SharpDX.Vector3((float)series.m_title.m_worldOffset.X, (float)series.m_title.m_worldOffset.Y, (float)series.m_title.m_worldOffset.Z), false);
					PointInt titlePoint = new PointInt((int)screenPoint.X, (int)screenPoint.Y);
					// The title is measured only when its rectangle is empty, for example after a
					// rebuild cleared it.
					if (series.m_title.qqfth.IsEmpty)
					{
						series.m_title.qqfth = this.dsvcm(series.m_title.m_strTitleText, series.m_title.qqfeg);
					}
					BatchTextDrawItem batchTextDrawItem = new BatchTextDrawItem(series.m_title, series.m_title, series.m_title.m_strTitleText, new PointFloat((float)titlePoint.X, (float)titlePoint.Y), series.m_title.qqfeg, series.m_title.qqfef, Alignment.Center, Alignment.Center, series.m_title.m_dAngle, ref series.m_title.qqfth);
					// Shadow items are added before the title item itself, so they come first in
					// the returned list.
					titleItems.AddRange(series.m_title.m_shadow.aqajm(batchTextDrawItem));
					titleItems.Add(batchTextDrawItem);
					// Centres the rectangle on the projected point. A point at (300, 200) with a
					// 80×20 title gives a rectangle from (260, 190) with size 80×20. It is then
					// drawn with a pivot of (0.5, 0.5) and the title angle.
					RectangleRD titleRect = new RectangleRD((float)titlePoint.X - series.m_title.qqfth.Width / 2f, (float)titlePoint.Y - series.m_title.qqfth.Height / 2f, series.m_title.qqfth.Width, series.m_title.qqfth.Height);
					this.khrvm(titleRect, new PointFloat(0.5f, 0.5f), series.m_title.m_fill, false, RectangleRD.Empty, series.m_title.m_dAngle, series.m_title.m_border.m_style, (float)series.m_title.m_border.m_dWidth, series.m_title.m_border.qqfdz, series.m_title.m_border.qqfea, false);
				}
			}
			// Runs even for an invisible series: it resets the value at 41906 to 0 and commits, so
			// the next series starts from 0.
			if (this.m_rd != null && effectLoaded)
			{
				this.m_rd.CurrentEffectSetValue(eexkz.snhnm(41906), 0);
				this.m_rd.CurrentEffectCommitChanges();
			}
			// The depth-buffer type and render state 13 are both set to true after every call.
			this.m_rd.SetRenderState(RenderState.ZBufferType, true);
			this.m_rd.SetRenderState((RenderState)13, true);
		}
	}
}

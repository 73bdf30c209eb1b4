/*
 * Renders the post-processing passes of the XY view through m_rd. The passes cover persistent
 * rendering layers, error bars of point-line series and stock series markers. For an intensity
 * layer, RenderPostProcessings(layer) draws the main texture into a history render target,
 * optionally through an intensity-encoding shader, and then swaps the two texture IDs.
 * RenderPostProcessings_CreateTexture later draws a layer's main texture to the current target,
 * optionally through an intensity-decoding shader and an FXAA shader. Error-bar geometry is built
 * into per-axis DrawData lists by RenderPostProcessings_Calc_Point_Error_markers and merged and
 * drawn by RenderPostProcessings_Line_Error_markers. Every shader use follows the order set
 * effect, commit, begin, begin pass 0, draw, end pass, end.
 */
using System;
using System.Collections.Generic;
using Arction.RenderingEngine;
using Arction.RenderingDefinitions;

namespace Arction.WinForms.Charting
{
    public sealed partial class LightningChart : System.Windows.Forms.UserControl, IChartNode, IChartNodeInt
    {
        #region Render codes
        /// <summary>
        /// Works only with a valid device and when dsvbl is XY. For an intensity layer it sizes and
        /// targets the history texture, clears it and redraws the main texture into it, then swaps
        /// the main and history IDs so the next frame reads the freshly drawn result. On every path
        /// inside the guard it sets the layer's own render target back and restores the clip rect
        /// from dsvhc.
        /// </summary>
        internal void RenderPostProcessings(Views.ViewXY.PersistentSeriesRenderingLayerBase layer)
        {
            if(m_rd != null && m_rd.IsValidDevice() && dsvbl == ViewTypes.XY)
            {
                if (layer is Views.ViewXY.PersistentSeriesRenderingIntensityLayer)
                {
                    Views.ViewXY.PersistentSeriesRenderingIntensityLayer layer2 = (Views.ViewXY.PersistentSeriesRenderingIntensityLayer)layer;

                    // These sizes are the same dsuza × dsuyz pair that the history render target
                    // is checked against and created with, so the full-size draw fills that target
                    // exactly.
                    int iBackBufferWidth = dsuza;
                    int iBackBufferHeight = dsuyz;

                    // When the layer brackets its drawing in its own scene, the scene in progress
                    // is closed here and a new one is opened after the target switch with
                    // StartDrawingFrame.
                    if(layer2.m_bUseBeginSceneEndScene)
                    {
                        //End previous scene
                        m_rd.EndScene();
                    }
                    
                    //Check that render target (texture) is of right size. If not, dispose existing.
                    if (0 <= layer2.m_iTextureIDRenderTargetHistory &&
                        !m_rd.IsTextureDisposed(layer2.m_iTextureIDRenderTargetHistory) &&
                        !m_rd.TextureSizeMatch(layer2.m_iTextureIDRenderTargetHistory, dsuza, dsuyz))
                    {
                        // The check below handles the texture again whether this call left a
                        // negative ID or only a disposed texture, so a wrongly sized target is
                        // always recreated.
                        ExtensionsClass.DisposeTexture(this, ref layer2.m_iTextureIDRenderTargetHistory);
                    }

                    //Create render target (texture) -if not created OR was disposed OR size was wrong
                    if (layer2.m_iTextureIDRenderTargetHistory < 0 || m_rd.IsTextureDisposed(layer2.m_iTextureIDRenderTargetHistory))	//Not created OR was disposed
                    {
                        // The new target is created at the current dsuza × dsuyz size. Later calls
                        // keep it until that size changes or the texture is disposed.
                        layer2.m_iTextureIDRenderTargetHistory = m_rd.CreateRenderTargetTexture(dsuza, dsuyz);
                    }


                    // Used only for the main/history swap at the end.
                    int iTemp;
                    if (layer2.m_bUseEncodeEffect)	//Apply color palette
                    {
                        // The level count is the largest palette step count among all intensity
                        // layers of the view, so every layer loads the same shader variant.
                        int iLevelCount = GetMaxIntensityLayerPalleteSizeForViewXY();
                        m_rd.CurrentEffectSet(m_rd.LoadEffect(EffectFlags.ScalarIntensityEncoding, new int[] { iLevelCount }));	//Load encoding shader
                        // If the encoding shader did not load, the pass is abandoned before any
                        // drawing. The main/history swap does not happen, and under dsvch 9
                        // without aux or save surfaces the layer's render target texture is
                        // disposed, with the same condition used at the end of the method.
                        if (!m_rd.CurrentEffectLoaded())
                        {
                            if (!m_rd.UseAuxSurface() && !m_rd.UseSaveSurface() && 0 <= layer.m_iTextureIDRenderTarget &&
                                dsvch == 9)
                            {
                                ExtensionsClass.DisposeTexture(this, ref layer.m_iTextureIDRenderTarget);
                            }

                            m_rd.SetClipRect(dsvhc);	//Restore clipping rect. We need to set texture to null always.
                            return;	//No reason to continue.
                        }

                        // The history texture becomes render target 0. The main texture is then
                        // drawn into it through the shader.
                        m_rd.SetRenderTarget(0, ref layer2.m_iTextureIDRenderTargetHistory, false);	//Set render to texture instead of back buffer.

                        if (layer2.m_bUseBeginSceneEndScene)
                        {
                            // This reopens the scene that was ended above when the layer uses its
                            // own scene bracketing.
                            m_rd.StartDrawingFrame(false);
                        }
                        
                        m_rd.Clear(layer.m_iBackgroundColor, 0, 0);	//Clear render target (texture)
                        //Draw texture with shader on to render target (texture)
                        m_rd.CurrentEffectSetTexture("renderBitmap", layer2.m_iTextureIDMain);
                        m_rd.CurrentEffectSetTexture("palletteBitmap", layer2.m_iTextureIDPalette);

                        m_rd.CurrentEffectSetTechnique("IntensityEncoding");
                        m_rd.CurrentEffectSetValue("historyIntensityFactor", (float)layer2.m_dHistoryIntensityFactor);
                        // This reads the last palette step, so the step list must hold at least
                        // one entry or the index -1 throws.
                        double dMax = layer2.m_palette.m_stepList[layer2.m_palette.m_stepList.Count - 1].m_dMaxValue;
                        double dMin = layer2.m_palette.m_dMinValue;
                        double dNewTraceIntensity = layer2.m_dNewTraceIntensity;
                        // The new trace intensity is divided by dMax, not by the range, and is
                        // then clamped to 0..1. Example: dMax 200, intensity 50 gives 0.25, and
                        // intensity 300 gives 1.5, clamped to 1.0. When dMax equals dMin the raw
                        // value is only clamped, so 5 becomes 1.0.
                        if (dMax - dMin != 0)
                        {
                            dNewTraceIntensity = layer2.m_dNewTraceIntensity / dMax;
                        }
                        if (dNewTraceIntensity > 1.0)
                        {
                            dNewTraceIntensity = 1.0;
                        }
                        if (dNewTraceIntensity < 0.0)
                        {
                            dNewTraceIntensity = 0.0;
                        }
                        m_rd.CurrentEffectSetValue("newTraceIntensity", (float)dNewTraceIntensity);
                        // The effect stays active across the DrawTexture call below and is closed
                        // after it. Moving the draw outside this bracket would copy the texture
                        // unshaded.
                        m_rd.CurrentEffectCommitChanges();
                        m_rd.CurrentEffectBegin();
                        m_rd.CurrentEffectBeginPass(0);
                    }
                    else//No encoding
                    {
                        // Without encoding, the same target switch and clear happen, and the main
                        // texture is copied into the history texture as it is.
                        m_rd.SetRenderTarget(0, ref layer2.m_iTextureIDRenderTargetHistory, false);	//Set render to texture instead of back buffer.

                        if (layer2.m_bUseBeginSceneEndScene)
                        {
                            m_rd.StartDrawingFrame(false);
                        }

                        m_rd.Clear(layer.m_iBackgroundColor, 0, 0);	//Clear render target (texture)
                    }

                    // When dsvch is 9 the far corner is one pixel smaller in each direction. For
                    // example, width 800 is drawn to 799. RenderPostProcessings_CreateTexture
                    // applies the same offset.
                    if (dsvch == 9)
                    {
                        m_rd.DrawTexture(layer.m_iTextureIDMain, 0, 0, iBackBufferWidth - 1, iBackBufferHeight - 1);	//Draw bitmap to render target (texture)			
                    }
                    else
                    {
                        m_rd.DrawTexture(layer.m_iTextureIDMain, 0, 0, iBackBufferWidth, iBackBufferHeight);	//Draw bitmap to render target (texture)			
                    }

                    // The pass and effect are ended only when they were begun in the encoding
                    // branch above.
                    if (layer2.m_bUseEncodeEffect)
                    {
                        m_rd.CurrentEffectEndPass();
                        m_rd.CurrentEffectEnd();
                    }

                    if (layer2.m_bUseBeginSceneEndScene)
                    {
                        //End post rendering scene
                        m_rd.EndScene();
                    }

                    //Swap history texture (render target) and current frame (main) textures
                    iTemp = layer2.m_iTextureIDMain;
                    // After the swap, m_iTextureIDMain names the texture just drawn. The former
                    // main texture becomes the history render target for the next call, where its
                    // size is checked again before use.
                    layer2.m_iTextureIDMain = layer2.m_iTextureIDRenderTargetHistory;
                    layer2.m_iTextureIDRenderTargetHistory = iTemp;
                }
                else if (dsvch == 9)
                {
                    // Layers that are not intensity layers do no texture work here and only end
                    // the scene when dsvch is 9.
                    m_rd.EndScene();
                }

                //Restore previous render target or back buffer.
                m_rd.SetRenderTarget(0, ref layer.m_iTextureIDRenderTarget, false);

                //Dispose render target (it is null when rendering to backbuffer)
                if (dsvch == 9 && !m_rd.UseAuxSurface() && !m_rd.UseSaveSurface() && 0 <= layer.m_iTextureIDRenderTarget)
                {
                    // The layer's render target is dropped only when dsvch is 9 and neither aux
                    // nor save surfaces are in use.
                    ExtensionsClass.DisposeTexture(this, ref layer.m_iTextureIDRenderTarget);
                }

                // The clip rect is restored from dsvhc on both the intensity path and the other
                // layer path.
                m_rd.SetClipRect(dsvhc);	//Restore clipping rect. We need to set texture to null always.
            }
        }

        /// <summary>
        /// Splits the given series into high-low series and all others, keeping their order. For
        /// each non-empty group it first computes render arguments and then sets data ranges over
        /// the full span of axisX from m_dMinimum to m_dMaximum. Nothing runs without m_rd, an XY
        /// view and an X axis, and listSeries must not be null.
        /// </summary>
        internal void RenderPostProcessings(List<Arction.WinForms.Charting.SeriesXY.PointLineSeriesBase> listSeries, Arction.WinForms.Charting.Axes.AxisX axisX)
        {
            if (m_rd != null && dsvbl == ViewTypes.XY && axisX != null)
            {
                List<Arction.WinForms.Charting.SeriesXY.HighLowSeriesBase> listHighLowBase = new List<Arction.WinForms.Charting.SeriesXY.HighLowSeriesBase>();
                List<Arction.WinForms.Charting.SeriesXY.PointLineSeriesBase> listSeriesBase = new List<Arction.WinForms.Charting.SeriesXY.PointLineSeriesBase>();
                foreach (Arction.WinForms.Charting.SeriesXY.PointLineSeriesBase seriesBase in listSeries)
                {
                    if (seriesBase is Arction.WinForms.Charting.SeriesXY.HighLowSeriesBase)
                    {
                        listHighLowBase.Add((Arction.WinForms.Charting.SeriesXY.HighLowSeriesBase)seriesBase);
                    }
                    else
                    {
                        listSeriesBase.Add(seriesBase);
                    }
                }

                if (listHighLowBase.Count > 0)
                {
                    // The high-low group uses the overloads without the inversion flag and without
                    // the trailing -1 argument.
                    RenderPostProcessings_GetRenderArguments(listHighLowBase, 1, axisX.m_dMinimum, 0, axisX.m_dMinimum, axisX.m_dMaximum);
                    SetDataRangesAsSeries(listHighLowBase, 0, axisX, axisX.m_dMinimum, axisX.m_dMaximum, true, 1);
                }

                if (listSeriesBase.Count > 0)
                {
                    // Inversion is read for axis index 0 only. It is passed just to the
                    // render-argument step of the ordinary series.
                    bool bAxisInverted = axisX.IsInverted(0);
                    RenderPostProcessings_GetRenderArguments(listSeriesBase, 1, axisX.m_dMinimum, 0, axisX.m_dMinimum, axisX.m_dMaximum, bAxisInverted);
                    SetDataRangesAsSeries(listSeriesBase, 0, axisX, axisX.m_dMinimum, axisX.m_dMaximum, true, 1, -1);
                }
            }
        }

        /// <summary>
        /// Returns the largest step count among the view's intensity layers, or 0 when there are
        /// none or none has a palette step list. Example: layers with 8 and 32 steps give 32. The
        /// encoding and decoding shaders are loaded with this count.
        /// </summary>
        int GetMaxIntensityLayerPalleteSizeForViewXY()
        {
            int iLevelCount = 0;

            foreach (Views.ViewXY.PersistentSeriesRenderingLayerBase layer in m_viewXY.m_listRenderingLayers)
            {
                if (layer is Views.ViewXY.PersistentSeriesRenderingIntensityLayer)
                {
                    Views.ViewXY.PersistentSeriesRenderingIntensityLayer layer2 = (Views.ViewXY.PersistentSeriesRenderingIntensityLayer)layer;
                    int iCountInLayer = 0;

                    // A layer whose palette or step list is null counts as 0 and cannot raise the
                    // maximum.
                    if (layer2.m_palette != null && layer2.m_palette.m_listSteps != null)
                        iCountInLayer = layer2.m_palette.m_listSteps.Count;

                    if (iCountInLayer > iLevelCount)
                        iLevelCount = iCountInLayer;
                }
            }

            return iLevelCount;
        }

        /// <summary>
        /// Draws the texture of every rendering layer bound to axisX, all with the shared maximum
        /// level count. Layers on other X axes are skipped by reference comparison, and nothing
        /// happens when the layer list is null.
        /// </summary>
        void RenderPostProcessings_GetRenderArguments(Arction.WinForms.Charting.Axes.AxisX axisX)
        {
            if (m_viewXY.m_listRenderingLayers != null)
            {
                int iLevelCount = GetMaxIntensityLayerPalleteSizeForViewXY();	//Get maximum pallette size for ALL intensity layer. 
                //If one has large pallette size then all will get non-optimal(too large) shader.

                foreach (Views.ViewXY.PersistentSeriesRenderingLayerBase layer in m_viewXY.m_listRenderingLayers)
                {
                    if (layer.m_xAxis == axisX)
                    {
                        RenderPostProcessings_CreateTexture(layer, iLevelCount);
                    }
                }
            }
        }

        /// <summary>
        /// Draws a layer's main texture onto the current render target. With decoding on, an
        /// intensity palette is applied through the shader. With anti-aliasing on, the draw goes
        /// through FXAA. When both are on, the decoded image is first drawn into the layer's
        /// history render target and then drawn from there through FXAA. Any exception is swallowed
        /// by the empty catch, which also leaves m_bTexturePresentedOnBackbufferAtLeastOnce unset.
        /// </summary>
        void RenderPostProcessings_CreateTexture(Views.ViewXY.PersistentSeriesRenderingLayerBase layer, int iLevelCount)
        {
            try
            {
                bool bAntiAliasing = layer.m_bAntiAliasing;
                bool bUseEncodeEffect = false;

                if (layer is Views.ViewXY.PersistentSeriesRenderingIntensityLayer)
                {
                    Views.ViewXY.PersistentSeriesRenderingIntensityLayer layer2 = (Views.ViewXY.PersistentSeriesRenderingIntensityLayer)layer;
                    // Decoding needs both the layer's decode flag and a palette texture ID of 0 or
                    // above.
                    bUseEncodeEffect = layer2.m_bUseDecodeEffect && 0 <= layer2.m_iTextureIDPalette;
                }

                //Create texture from image
                int iTextureWidth = layer.m_iWidth;
                int iTextureHeight = layer.m_iHeight;
                int iTextureID = layer.m_iTextureIDMain;
                bool bRemove = false;

                // When dsuxx is set and a bitmap exists, the texture is refilled from the bitmap
                // encoded as PNG in memory. The stream is rewound to 0 so the update reads it from
                // the start, and the texture is marked for disposal after drawing.
                if (dsuxx && layer.m_bitmap != null)
                {
                    bRemove = true;

                    using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
                    {
                        layer.m_bitmap.Save(ms, BitmapSaveFormat.PNG);
                        ms.Position = 0;
                        m_rd.UpdateTextureFromStream(iTextureID, ms);
                    }
                }
                

                // bUse means decode plus anti-aliasing. The four cases are: decode only, where the
                // decode pass draws and the later draw is skipped; AA only, where FXAA draws the
                // main texture; both, where decoding goes to the history texture and FXAA draws
                // that; and neither, which is a plain draw.
                bool bUse = bUseEncodeEffect & bAntiAliasing;


                // Holds the target to put back after drawing into the history texture, and is
                // reset to -1 once restored.
                int iLastRenderTarget = -1;
                if (bUseEncodeEffect && 0 <= iTextureID)
                {
                    Views.ViewXY.PersistentSeriesRenderingIntensityLayer layer2 = (Views.ViewXY.PersistentSeriesRenderingIntensityLayer)layer;

                    if (bUse)
                    {
                        //Save current target
                        iLastRenderTarget = m_rd.GetRenderTarget();

                        //Check that render target (texture) is of right size. If not, dispose existing.
                        if (!m_rd.TextureSizeMatch(layer2.m_iTextureIDRenderTargetHistory, dsuza, dsuyz))
                            ExtensionsClass.DisposeTexture(this, ref layer2.m_iTextureIDRenderTargetHistory);

                        //Create render target (texture) -if not created OR was disposed OR size was wrong
                        if (layer2.m_iTextureIDRenderTargetHistory == -1 || m_rd.IsTextureDisposed(layer2.m_iTextureIDRenderTargetHistory))
                            layer2.m_iTextureIDRenderTargetHistory = m_rd.CreateRenderTargetTexture(dsuza, dsuyz);

                        // The clear below uses the layer's background colour, so the FXAA pass
                        // later reads only this frame's decoded image.
                        m_rd.SetRenderTarget(0, ref layer2.m_iTextureIDRenderTargetHistory, false);	//Set render to texture instead of back buffer.

                        m_rd.Clear(layer2.m_iBackgroundColor, 0, 0);	//Clear render target (texture)
                    }

                    //Use shader to draw it on backbuffer
                    m_rd.CurrentEffectSet(m_rd.LoadEffect(EffectFlags.ScalarIntensityEncoding, new int[] { iLevelCount }));
                    // The same shader family is used as in RenderPostProcessings, but with its
                    // decoding technique. That step maps intensities to palette colours instead of
                    // accumulating them.
                    m_rd.CurrentEffectSetTechnique("IntensityDecoding");

                    ValueRangePalette palette = layer2.m_palette;
                    RenderPostProcessings_SetShaderParameters_Gradient_Steps(palette, false);

                    // theme_type is 0 for a gradient palette and 1 for every other palette type.
                    int iThemeType = 1;
                    if (layer2.m_palette.m_type == PaletteType.Gradient)
                        iThemeType = 0;

                    m_rd.CurrentEffectSetValue("theme_type", iThemeType);
                    m_rd.CurrentEffectSetValue("intensityMinValue", (float)palette.m_dMinValue);
                    // The maximum is the last step's m_dMaxValue, so an empty step list would
                    // throw and be swallowed by the catch.
                    m_rd.CurrentEffectSetValue("intensityMaxValue", (float)palette.m_stepList[palette.m_stepList.Count - 1].m_dMaxValue);

                    m_rd.CurrentEffectCommitChanges();
                    m_rd.CurrentEffectBegin();
                    m_rd.CurrentEffectBeginPass(0);
                    // The one-pixel offset for dsvch 9 matches the drawing in
                    // RenderPostProcessings. For example, dsuza 1024 is drawn to 1023.
                    int iDrawTextureOffset = (dsvch == 9 ? 1 : 0);
                    iTextureWidth = dsuza - iDrawTextureOffset;
                    iTextureHeight = dsuyz - iDrawTextureOffset;
                    m_rd.DrawTexture(iTextureID, 0, 0, iTextureWidth, iTextureHeight);    //Draw texture

                    m_rd.CurrentEffectEndPass();
                    m_rd.CurrentEffectEnd();

                    if (bUse)
                    {
                        // The saved target is put back before FXAA, so the final draw reaches the
                        // original target.
                        m_rd.SetRenderTarget(0, ref iLastRenderTarget, true);
                    }
                    iLastRenderTarget = -1;
                }

                //If anti-aliasing is on then switch aliasing shader on in order to draw textures smoothly.
                if (bAntiAliasing)
                {
                    // FXAA is given the reciprocal of the full dsuza and dsuyz sizes as its
                    // per-pixel step. For example, a width of 1000 gives 0.001.
                    m_rd.CurrentEffectSet(m_rd.LoadEffect(EffectFlags.FXAA, null));	//Fast approximate anti-aliasing -shader.
                    m_rd.CurrentEffectSetTechnique("FXAA");
                    m_rd.CurrentEffectSetValue("layerWidthInv", 1.0f / (dsuza));
                    m_rd.CurrentEffectSetValue("layerHeightInv", 1.0f / (dsuyz));

                    m_rd.CurrentEffectCommitChanges();
                    m_rd.CurrentEffectBegin();
                    m_rd.CurrentEffectBeginPass(0);
                }

                //Draw texture
                int iActiveTextureID = iTextureID;

                // bUse can be true only for an intensity layer, because bUseEncodeEffect is set
                // only in that branch, so the cast holds here.
                if (bUse)
                    iActiveTextureID = ((Views.ViewXY.PersistentSeriesRenderingIntensityLayer)layer).m_iTextureIDRenderTargetHistory;


                // With decoding but no anti-aliasing, the decode pass has already drawn to the
                // target, so a second draw is skipped.
                if (bUse || !bUseEncodeEffect)
                {
                    int iDrawTextureOffset = (dsvch == 9 ? 1 : 0);
                    iTextureWidth = dsuza - iDrawTextureOffset;
                    iTextureHeight = dsuyz - iDrawTextureOffset;
                    m_rd.DrawTexture(iActiveTextureID, 0, 0, iTextureWidth, iTextureHeight);    //Draw texture
                }

                if (bAntiAliasing)
                {
                    m_rd.CurrentEffectEndPass();
                    m_rd.CurrentEffectEnd();
                }

                // iTextureID is a local copy, so disposing it through ref does not change
                // layer.m_iTextureIDMain.
                if (bRemove)
                    ExtensionsClass.DisposeTexture(this, ref iTextureID);

                // This is reached only when every step above succeeded. An exception skips it.
                layer.m_bTexturePresentedOnBackbufferAtLeastOnce = true;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Asks each rendering layer of the view to free its texture. It does nothing when the view
        /// or its layer list is null.
        /// </summary>
        internal void FreeRenderingLayerTextures()
        {
            if (m_viewXY != null && m_viewXY.m_listRenderingLayers != null)
            {
                foreach (Views.ViewXY.PersistentSeriesRenderingLayerBase layer in m_viewXY.m_listRenderingLayers)
                {
                    //Free texture
                    layer.RenderingLayer_FreeTexture();
                }
            }
        }

        /// <summary>
        /// Rounds realX plus the carried fraction m_fHistFix half away from zero to a whole value,
        /// and stores the leftover for the next call so accumulated positions do not drift.
        /// Example: carry 0 with 10.3 gives 10 and carry 0.3, then 10.3 plus 0.3 gives 11 and carry
        /// -0.4. Also, -2.6 gives -3 with carry 0.4.
        /// </summary>
        float SimulateBitmapRenderFloating(Arction.WinForms.Charting.SeriesXY.PointLineSeriesBase seriesBase, float realX)
        {
            float realNewX = realX + seriesBase.m_fHistFix;

            if (0 <= realNewX)
            {
                realX = (int)(realNewX + 0.5f);
            }
            else
            {
                realX = (int)(realNewX - 0.5f);
            }

            seriesBase.m_fHistFix = realNewX - realX;

            return realX;
        }

        /// <summary>
        /// The same carry rounding as the point-line overload, kept in the stock series' own
        /// m_fHistFix.
        /// </summary>
        float SimulateBitmapRenderFloating(Arction.WinForms.Charting.SeriesXY.StockSeries seriesBase, float realX)
        {
            float realNewX = realX + seriesBase.m_fHistFix;

            if (0 <= realNewX)
            {
                realX = (int)(realNewX + 0.5f);
            }
            else
            {
                realX = (int)(realNewX - 0.5f);
            }

            seriesBase.m_fHistFix = realNewX - realX;

            return realX;
        }

        /// <summary>
        /// For a PointLineSeries or FreeformPointLineSeries whose points type is ErrorPoints,
        /// fetches the filtered points between xLow and xHigh. It builds six vertices per point for
        /// X and Y error bars and appends one line DrawData per bar kind to the list of the chosen
        /// axis index.
        /// </summary>
        void RenderPostProcessings_Calc_Point_Error_markers(Arction.WinForms.Charting.SeriesXY.PointLineSeriesBase seriesBase, double xLow, double xHigh, int axisIndex, double xMultiplier, int moduloOffset, int iFbm)
        {
            if (seriesBase is Arction.WinForms.Charting.SeriesXY.PointLineSeries || seriesBase is Arction.WinForms.Charting.SeriesXY.FreeformPointLineSeries)
            {
                Arction.WinForms.Charting.SeriesXY.PointLineSeries series = seriesBase as Arction.WinForms.Charting.SeriesXY.PointLineSeries;
                Arction.WinForms.Charting.SeriesXY.FreeformPointLineSeries freeSeries = seriesBase as Arction.WinForms.Charting.SeriesXY.FreeformPointLineSeries;

                bool bErrorSeries = false;
                Arction.WinForms.Charting.Views.ViewXY.ErrorBarSettings errorBarSettings = null;
                List<DrawData> xErrorDrawDataList = null;
                List<DrawData> yErrorDrawDataList = null;

                if (series != null)
                {
                    bErrorSeries = series.m_pointsType == PointsType.ErrorPoints;
                    errorBarSettings = series.m_errorBarSettings;
                    // Axis index 0 selects the X0 and Y0 lists, and any other value selects X1 and
                    // Y1.
                    xErrorDrawDataList = (axisIndex == 0 ? series.m_listErrorDrawDatasX0 : series.m_listErrorDrawDatasX1);
                    yErrorDrawDataList = (axisIndex == 0 ? series.m_listErrorDrawDatasY0 : series.m_listErrorDrawDatasY1);
                }
                else if (freeSeries != null)
                {
                    bErrorSeries = freeSeries.m_pointsType == PointsType.ErrorPoints;
                    errorBarSettings = freeSeries.m_errorBarSettings;
                    xErrorDrawDataList = (axisIndex == 0 ? freeSeries.m_listErrorDrawDatasX0 : freeSeries.m_listErrorDrawDatasX1);
                    yErrorDrawDataList = (axisIndex == 0 ? freeSeries.m_listErrorDrawDatasY0 : freeSeries.m_listErrorDrawDatasY1);
                }

                if (errorBarSettings != null && bErrorSeries)
                {
                    if (errorBarSettings.m_bShowXError || errorBarSettings.m_bShowYError)
                    {
                        int iEndLength = errorBarSettings.m_iEndLength;
                        SeriesErrorPoint[] pointsArr = null;

                        if (series != null)
                        {
                            pointsArr = series.GetPointsFromDataPartitionAndFilter(xLow, xHigh, dsuza, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, axisIndex, xMultiplier, iFbm);
                        }
                        else
                        {
                            pointsArr = freeSeries.GetPointsFromDataPartitionAndFilter(xLow, xHigh, dsuza, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, axisIndex, xMultiplier, iFbm);
                        }

                        int length = 0;
                        if (pointsArr != null)
                            length = pointsArr.Length;

                        // Vertices 0–1 form the main bar, shortened by half the line thickness at
                        // each end. Vertices 2–3 and 4–5 form the end caps. Example: X 100, Y 50,
                        // minus 10, plus 20, thickness 4, end length 6 give a bar from 102 to 118
                        // at 50 and caps at 90 and 120 from 47 to 53. iEndLength / 2 is an integer
                        // division, so length 7 spans 47 to 54.
                        if (errorBarSettings.m_bShowXError && 0 < length)
                        {
                            PointFloat[] xErrorPoints = new PointFloat[length * 6];
                            float dLineTOffset = errorBarSettings.m_iXThickness / 2f;	//Subtract line width from the error point values

                            for (int i = 0; i < length; i++)
                            {
                                float dX = (float)pointsArr[i].X;
                                float dY = (float)pointsArr[i].Y;

                                xErrorPoints[i * 6].X = (float)(dX - pointsArr[i].ErrorXMinus + dLineTOffset);
                                xErrorPoints[i * 6].Y = dY;

                                xErrorPoints[i * 6 + 1].X = (float)(dX + pointsArr[i].ErrorXPlus - dLineTOffset);
                                xErrorPoints[i * 6 + 1].Y = dY;

                                xErrorPoints[i * 6 + 2].X = (float)(dX - pointsArr[i].ErrorXMinus);
                                xErrorPoints[i * 6 + 2].Y = dY - iEndLength / 2;

                                xErrorPoints[i * 6 + 3].X = (float)(dX - pointsArr[i].ErrorXMinus);
                                xErrorPoints[i * 6 + 3].Y = xErrorPoints[i * 6 + 2].Y + iEndLength;

                                xErrorPoints[i * 6 + 4].X = (float)(dX + pointsArr[i].ErrorXPlus);
                                xErrorPoints[i * 6 + 4].Y = xErrorPoints[i * 6 + 2].Y;

                                xErrorPoints[i * 6 + 5].X = (float)(dX + pointsArr[i].ErrorXPlus);
                                xErrorPoints[i * 6 + 5].Y = xErrorPoints[i * 6 + 3].Y;
                            }

                            ColorRD drawColor = errorBarSettings.m_colorXErrorBars;
                            // Blink highlighting adds 1 to dsuyx on each such build and blends the
                            // colour 50% toward dsuyf. Any other highlight blends 50% toward
                            // SimpleHighlightGradient. When the series is not highlighted, this X
                            // path leaves m_bMouseHighlightActive unchanged.
                            if (seriesBase.IsHighlighted())
                            {
                                if (seriesBase.m_mouseHighlight == Highlight.Blink)
                                {
                                    seriesBase.m_bMouseHighlightActive = true;
                                    dsuyx += 1;
                                    drawColor = errorBarSettings.m_colorXErrorBars.CalculateGradient(dsuyf, 50d);
                                }
                                else
                                {
                                    seriesBase.m_bMouseHighlightActive = true;
                                    drawColor = errorBarSettings.m_colorXErrorBars.CalculateGradient(ExtensionsClass.ToColorRD(DefaultColors.SimpleHighlightGradient), 50d);
                                }
                            }

                            // The DrawData is only stored here.
                            // RenderPostProcessings_Line_Error_markers later combines and draws
                            // the list.
                            xErrorDrawDataList.Add(m_rd.MakeLineDrawData(xErrorPoints, true, errorBarSettings.m_iXThickness, LinePattern.Solid, 1, LineAntialias.None, drawColor.ToArgb(), LineJointMitering.None, false, false));
                        }

                        if (errorBarSettings.m_bShowYError && pointsArr != null && 0 < length)
                        {
                            PointFloat[] yErrorPoints = new PointFloat[length * 6];
                            float dLineTOffset = errorBarSettings.m_iYThickness / 2f;

                            if (seriesBase.m_yAxis.m_bReversed)
                            {
                                dLineTOffset = -dLineTOffset;
                            }

                            for (int i = 0; i < length; i++)
                            {
                                float dX = (float)pointsArr[i].X;
                                float dY = (float)pointsArr[i].Y;

                                // Vertices 0–1 form the vertical bar from Y minus ErrorYPlus to Y
                                // plus ErrorYMinus, and 2–3 and 4–5 are the horizontal caps at
                                // those two ends. Example: X 100, Y 50, plus 5, minus 8, end
                                // length 6 give a bar from 45 to 58 and caps from 97 to 103 at 45
                                // and 58.
                                yErrorPoints[i * 6].X = dX;
                                yErrorPoints[i * 6].Y = (float)(dY - pointsArr[i].ErrorYPlus);

                                yErrorPoints[i * 6 + 1].X = dX;
                                yErrorPoints[i * 6 + 1].Y = (float)(dY + pointsArr[i].ErrorYMinus);

                                yErrorPoints[i * 6 + 2].X = dX - iEndLength / 2;
                                yErrorPoints[i * 6 + 2].Y = (float)(dY - pointsArr[i].ErrorYPlus);

                                yErrorPoints[i * 6 + 3].X = yErrorPoints[i * 6 + 2].X + iEndLength;
                                yErrorPoints[i * 6 + 3].Y = (float)(dY - pointsArr[i].ErrorYPlus);

                                yErrorPoints[i * 6 + 4].X = yErrorPoints[i * 6 + 2].X;
                                yErrorPoints[i * 6 + 4].Y = (float)(dY + pointsArr[i].ErrorYMinus);

                                yErrorPoints[i * 6 + 5].X = yErrorPoints[i * 6 + 3].X;
                                yErrorPoints[i * 6 + 5].Y = (float)(dY + pointsArr[i].ErrorYMinus);
                            }

                            ColorRD drawColor = errorBarSettings.m_colorYErrorBars;
                            if (seriesBase.IsHighlighted())
                            {
                                if (seriesBase.m_mouseHighlight == Highlight.Blink)
                                {
                                    seriesBase.m_bMouseHighlightActive = true;
                                    dsuyx += 1;
                                    drawColor = drawColor.CalculateGradient(dsuyf, 50d);
                                }
                                else
                                {
                                    seriesBase.m_bMouseHighlightActive = true;
                                    drawColor = drawColor.CalculateGradient(ExtensionsClass.ToColorRD(DefaultColors.SimpleHighlightGradient), 50d);
                                }
                            }
                            else
                            {
                                // Unlike the X path, this Y path clears the highlight flag when
                                // the series is not highlighted.
                                seriesBase.m_bMouseHighlightActive = false;
                            }

                            yErrorDrawDataList.Add(m_rd.MakeLineDrawData(yErrorPoints, true, errorBarSettings.m_iYThickness, LinePattern.Solid, 1, LineAntialias.None, drawColor.ToArgb(), LineJointMitering.None, false, false));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the series' point lines and error bars, then merges each stored error DrawData
        /// list of the chosen axis index into one DrawData and draws it, with anti-aliasing
        /// switched off during the draw. It returns without drawing when either axis is unset or
        /// the series is of neither point-line type.
        /// </summary>
        void RenderPostProcessings_Line_Error_markers(Arction.WinForms.Charting.SeriesXY.PointLineSeriesBase seriesBase, int axisIndex, float yDifference, bool firstLayerInStack)
        {
            if (seriesBase != null)
            {
                seriesBase.UpdatePointLinesAndErrorBars(m_viewXY);
            }

            if (seriesBase.m_xAxis == null || seriesBase.m_yAxis == null)
            {
                return;
            }

            // The current anti-aliasing state is saved so the last step can switch it back on only
            // if it was on before.
            bool antiAlias = m_rd.AntiAliasActive();
            m_rd.EnableAntiAlias(false);

            DrawData combinedDrawData = null;
            List<DrawData> xErrorDrawDataList = null;
            List<DrawData> yErrorDrawDataList = null;
            Views.ViewXY.ErrorBarSettings errorBarSettings = null;

            if (seriesBase is Arction.WinForms.Charting.SeriesXY.PointLineSeries)
            {
                Arction.WinForms.Charting.SeriesXY.PointLineSeries series = seriesBase as Arction.WinForms.Charting.SeriesXY.PointLineSeries;
                xErrorDrawDataList = (axisIndex == 0 ? series.m_listErrorDrawDatasX0 : series.m_listErrorDrawDatasX1);
                yErrorDrawDataList = (axisIndex == 0 ? series.m_listErrorDrawDatasY0 : series.m_listErrorDrawDatasY1);
                errorBarSettings = series.m_errorBarSettings;
            }
            else if (seriesBase is Arction.WinForms.Charting.SeriesXY.FreeformPointLineSeries)
            {
                Arction.WinForms.Charting.SeriesXY.FreeformPointLineSeries freeSeries = seriesBase as Arction.WinForms.Charting.SeriesXY.FreeformPointLineSeries;
                xErrorDrawDataList = (axisIndex == 0 ? freeSeries.m_listErrorDrawDatasX0 : freeSeries.m_listErrorDrawDatasX1);
                yErrorDrawDataList = (axisIndex == 0 ? freeSeries.m_listErrorDrawDatasY0 : freeSeries.m_listErrorDrawDatasY1);
                errorBarSettings = freeSeries.m_errorBarSettings;
            }

            if (errorBarSettings == null)
            {
                return;
            }

            //Xerrors
            if (errorBarSettings.m_bShowXError && xErrorDrawDataList != null && 0 < xErrorDrawDataList.Count)
            {
                // In scrolling mode, the first layer of the stack on axis 0 shifts the stored data
                // by yDifference, while other layers combine it with that shift. Non-scrolling
                // modes combine it without a shift.
                if (seriesBase.m_xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling)
                {
                    if (firstLayerInStack && axisIndex == 0)
                    {
                        combinedDrawData = m_rd.ShiftDataX(xErrorDrawDataList, yDifference);
                    }
                    else
                    {
                        combinedDrawData = m_rd.CombineDrawData(xErrorDrawDataList, yDifference, true);
                    }
                }
                else
                {
                    combinedDrawData = m_rd.CombineDrawData(xErrorDrawDataList, false, true);
                }

                if (combinedDrawData != null)
                {
                    // The merged result is appended to the same list it was built from, so it is
                    // among the inputs on the next call.
                    xErrorDrawDataList.Add(combinedDrawData);
                    m_rd.DrawWithDrawData(combinedDrawData);
                }
            }

            //YError
            if (errorBarSettings.m_bShowYError && yErrorDrawDataList != null && 0 < yErrorDrawDataList.Count)
            {
                if (seriesBase.m_xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling)
                {
                    if (firstLayerInStack && axisIndex == 0)
                    {
                        combinedDrawData = m_rd.ShiftDataX(yErrorDrawDataList, yDifference);
                    }
                    else
                    {
                        combinedDrawData = m_rd.CombineDrawData(yErrorDrawDataList, yDifference, true);
                    }
                }
                else
                {
                    combinedDrawData = m_rd.CombineDrawData(yErrorDrawDataList, false, true);
                }

                if (combinedDrawData != null)
                {
                    yErrorDrawDataList.Add(combinedDrawData);
                    m_rd.DrawWithDrawData(combinedDrawData);
                }
            }

            if (antiAlias)
            {
                m_rd.EnableAntiAlias(true);
            }
        }

        /// <summary>
        /// Draws the stock series whose behind-lines flag equals behindLines after refreshing their
        /// stick data. For each one on axisX with a Y axis it sets a clip rect, optionally masks
        /// with the stencil, draws the markers and then the error markers. Finally it restores the
        /// clip to the graph rect of the axis index.
        /// </summary>
        void RenderPostProcessings_Calculate_stockMarkers(Arction.WinForms.Charting.Axes.AxisX axisX, double xLow, double xHigh, int axisIndex, double xMultiplier, int moduloOffset, bool behindLines)
        {
            if (m_rd == null)
            {
                return;
            }

            // With no stock series at all there is nothing to update or draw, so even the clip
            // rect is left as it is.
            if (m_viewXY.m_listStockStickSeries.Count < 1)
            {
                return;
            }

            IList<Arction.WinForms.Charting.SeriesXY.StockSeries> filteredList = new List<Arction.WinForms.Charting.SeriesXY.StockSeries>(m_viewXY.m_listStockStickSeries.Count);
            foreach (Arction.WinForms.Charting.SeriesXY.StockSeries series in m_viewXY.m_listStockStickSeries)
            {
                if (behindLines == series.m_bBehindLineSeries)
                {
                    filteredList.Add(series);
                }
            }

            //Update StockStick Data
            SetDataRangesAsStockSticks(filteredList, moduloOffset, xMultiplier, axisIndex, axisX, xLow, xHigh);

            RectangleRD graphRect;
            // Axis index 0 uses the primary graph segment rect, and any other index uses the
            // second one.
            if (axisIndex == 0)
            {
                graphRect = axisX.m_graphSegmentRect;
            }
            else
            {
                graphRect = axisX.m_graphSegmentRect2;
            }

            bool axisInverted = axisX.IsInverted(axisIndex);
            // Layered is the fallback when the view has no axis layout object.
            YAxesLayout axisLayout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
            {
                axisLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }

            foreach (Arction.WinForms.Charting.SeriesXY.StockSeries series in filteredList)
            {
                if (series.m_xAxis == axisX && series.m_yAxis != null)
                {
                    float graphTop, graphHeight;
                    series.m_yAxis.GetGraphSegmentTopAndHeight(out graphTop, out graphHeight);

                    RectangleRD effectiveAxisRect = graphRect;
                    RectangleRD effectiveSegmentRect = graphRect;
                    // On an inverted primary axis with a valid m_iSeriesToFixLeft index, the
                    // segment rect is narrowed to its overlap with that graph segment's outer
                    // rect.
                    if (axisIndex == 0 && axisInverted && 0 <= axisX.m_iSeriesToFixLeft
                        && axisX.m_iSeriesToFixLeft < axisX.m_graphSegments.m_segments.Count)
                    {
                        RectangleRD r = axisX.m_graphSegments.m_segments[axisX.m_iSeriesToFixLeft].m_outerRectMax;
                        r.Intersect(effectiveSegmentRect);
                        effectiveSegmentRect = r;
                    }

                    //Stacked style
                    if (series.m_bLimitYToStackSegment)
                    {
                        // In Stacked or Segmented layout, clipping is limited to this Y axis's own
                        // band, from graphTop with height graphHeight, within the segment rect.
                        // Every other layout clips to the whole segment rect.
                        if (axisLayout == YAxesLayout.Stacked ||
                            axisLayout == YAxesLayout.Segmented)
                        {
                            effectiveAxisRect = new RectangleRD(
                                effectiveSegmentRect.Left, graphTop, effectiveSegmentRect.Width, graphHeight);
                            effectiveAxisRect.Intersect(effectiveSegmentRect);
                            m_rd.SetClipRect(effectiveAxisRect);
                        }
                        else //All other YAxesLayout types 
                        {
                            m_rd.SetClipRect(effectiveSegmentRect);
                        }
                    }
                    else //Not limited to stack segment
                    {
                        m_rd.SetClipRect(effectiveSegmentRect);
                    }

                    //draw cache data as stencil - if available
                    if (series.m_listOutputStockSticksData != null)
                    {
                        // The stencil is cleared, filled from dsvft, and then this series'
                        // computed data is cleared out of it before the marker draw. The temporary
                        // DrawData is disposed right away. Stencil testing is disabled after the
                        // draw only on this path.
                        m_rd.ClearStencil(dsvbm, 0);
                        m_rd.DrawDataAsStencil(dsvft);

                        DrawData clearStencilData = RenderPostProcessings_Calculate_stockMarkers_SingleSeriesCalculations(series, xLow, xHigh, graphTop, graphHeight);

                        m_rd.ClearDataFromStencil(clearStencilData);
                        DrawData.Dispose(clearStencilData);
                    }
                    else
                    {
                        // Without cached stick output there is no stencil step, and the series'
                        // render data is reset to null.
                        series.m_stockStickRenderData = null;
                    }

                    RenderPostProcessings_Calculate_stockMarkers_drawStockMarkerData(axisIndex, series, effectiveSegmentRect);

                    if (series.m_listOutputStockSticksData != null)
                    {
                        m_rd.DisableStencil();
                    }

                    // Error markers are clipped to effectiveAxisRect. This rect stays the full
                    // graph rect unless the stacked or segmented branch narrowed it, so the
                    // m_iSeriesToFixLeft narrowing does not apply here otherwise.
                    m_rd.SetClipRect(effectiveAxisRect);

                    RenderPostProcessings_Calc_Stock_Error_markers(xLow, xHigh, series, axisIndex, moduloOffset);
                }
            }

            m_rd.SetClipRect(graphRect);
        }
        #endregion
    }
}

/*
 * Sizes the chart in pixels from DPI factors, saves and restores size and margins around a
 * rendering-options pass, shows or removes an engine error text, and sends a font warning once per
 * occurrence of a conflict. Two DrawFill overloads can first build a clip shape into the stencil,
 * then build and draw solid, linear, cylindrical or radial fills, keeping both sets of draw data
 * on the Fill object. Side legend boxes are aligned within the vertical span they jointly occupy.
 * Graph legend boxes are placed against the plot area and the top or bottom of a Y-axis segment.
 * Two static helpers compute checkbox, icon, text and cell coordinates and a content offset for
 * legend headers and items.
 */
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.Views;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Arction.Wpf.ChartingMVVM
{
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        #region Methods

        /// <summary>
        /// Shows the engine error text if the engine fail count limit is exceeded, otherwise removes it.
        /// </summary>
        private void UpdateEngineErrorText()
        {
            // The test is strictly greater-than, so with a limit of 3 the text appears only from a
            // count of 4; any count at or below the limit removes it.
            if (!(rdxis > m_iEngineInitFailCountLimit))
            {
                RemoveEngineErrorText();
                return;
            }
            // The TextBlock is created only once; while over the limit, later calls leave the
            // existing block and its text alone, so a changed rdxit shows only after
            // RemoveEngineErrorText clears m_tbEngineError.
            if (m_tbEngineError == null)
            {
                m_tbEngineError = new TextBlock();
                m_tbEngineError.Text = rdxit;
                // With rdxsp null the block is still created and stored but never added to a
                // panel, and later calls do not add it because m_tbEngineError is no longer null.
                if (rdxsp != null)
                {
                    rdxsp.Children.Add(m_tbEngineError);
                    Canvas.SetLeft(m_tbEngineError, 10);
                    Canvas.SetTop(m_tbEngineError, 10);
                }
                m_tbEngineError.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Detaches the block from rdxsp when both exist and drops the reference, so the next call
        /// to UpdateEngineErrorText over the limit builds a fresh block; with no block this does
        /// nothing.
        /// </summary>
        private void RemoveEngineErrorText()
        {
            if (m_tbEngineError != null)
            {
                if (rdxsp != null)
                {
                    rdxsp.Children.Remove(m_tbEngineError);
                }
                m_tbEngineError = null;
            }
        }

        /// <summary>
        /// The warning needs high font quality, a background fill whose xmhzk alpha is zero and
        /// rdxnl equal to FeatureNumberViewPie3D. rdxop records that cslvn was already called, and
        /// any failing part of the condition clears it, so the warning is sent once each time the
        /// conflict appears.
        /// </summary>
        public void HighqualityFontConflictCheck()
        {
            // Warn the user if High font rendering quality is used with 100 % transparent background.
            if (m_renderOptions != null && m_renderOptions.m_fontsQuality == FontsRenderingQuality.High &&
                m_fillBackground != null && m_fillBackground.xmhzk.A == 0 &&
                rdxnl == FeatureNumberViewPie3D)
            {
                if (!rdxop)
                {
                    cslvn(MessageSeverity.Warning, MessageType.InvalidPropertySetting, this,
                        ryehn.relyo(24261),
                        "",
                        false,
                        null);
                    rdxop = true;
                }
            }
            else
                rdxop = false;
        }

        /// <summary>
        /// Update chart size.
        /// </summary>
        internal void UpdateChartSize(double dWidth, double dHeight)
        {
            // The DPI factors are refreshed first because the pixel size below is scaled by them.
            UpdateDpiFactor();
            // Scales to pixels and truncates; e.g. width 100.7 with rdxmv 1.25 gives 125.875,
            // stored as 125.
            rdxkc = (int)(dWidth * rdxmv);
            rdxkb = (int)(dHeight * rdxmw);
        }

        /// <summary>
        /// Update DPI factor.
        /// </summary>
        internal void UpdateDpiFactor()
        {
            // rdxmu is assigned before the factors are read, so the values read next are taken
            // with the current rdxmu in place.
            DpiHelper.DpiAware = rdxmu;
            rdxmv = DpiHelper.DpiXFactor;
            rdxmw = DpiHelper.DpiYFactor;
            // m_rd receives the factors only when it exists; otherwise they are held in rdxmv and
            // rdxmw alone.
            if (m_rd != null)
            {
                m_rd.SetDpiFactor(
                    rdxmv,
                    rdxmw,
                    rdxmu);
            }
        }

        /// <summary>
        /// Update Chart Size.
        /// </summary>
        private void UpdateSizeFromChartRect()
        {
            // Fractions are truncated (640.9 becomes 640) and the size is copied into rdxjc and
            // rdxjd before cslvg runs, so all four fields agree when it does.
            rdxkc = (int)rdxku.Width;
            rdxkb = (int)rdxku.Height;
            rdxjc = rdxkc;
            rdxjd = rdxkb;
            cslvg();
        }

        /// <summary>
        /// Pairs with RestoreSizeAfterRenderingOptions: keeps the pixel size in rdxkn and rdxkm and
        /// the area inside the current m_viewXY margins in rdxjy.
        /// </summary>
        private void StoreSizeBeforeRenderingOptions()
        {
            rdxkn = rdxkc;
            rdxkm = rdxkb;

            // E.g. an 800x600 chart with margins left 50, top 30, right 20 and bottom 40 stores a
            // rectangle at (50, 30) sized 730x530.
            rdxjy = new RectangleRD(
                m_viewXY.m_iMarginLeft,
                m_viewXY.m_iMarginTop,
                rdxkc - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight,
                rdxkb - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom);
        }

        /// <summary>
        /// Brings back the size saved by StoreSizeBeforeRenderingOptions and rebuilds all four
        /// margins from rdxjy, so it must follow that call; otherwise it restores whatever was last
        /// stored.
        /// </summary>
        private void RestoreSizeAfterRenderingOptions()
        {
            rdxkc = rdxkn;
            rdxkb = rdxkm;
            rdxjc = rdxkc;
            rdxjd = rdxkb;

            // Restore margin values.
            m_viewXY.m_iMarginLeft = (int)rdxjy.Left;
            m_viewXY.m_iMarginTop = (int)rdxjy.Top;
            // Right and bottom margins are the gap from the saved rectangle's right and bottom
            // edges to the restored size; the stored example ends at 780 and 560 in 800x600,
            // giving 20 and 40 again.
            m_viewXY.m_iMarginRight = (int)(rdxkc - rdxjy.Right);
            m_viewXY.m_iMarginBottom = (int)(rdxkb - rdxjy.Bottom);

            // rdxsi and its xegxa are each touched only when present; the transform reset and the
            // tdbqn call with RectangleRD.Empty happen before cslvg, so the size data is rebuilt
            // afterwards.
            if (rdxsi != null)
            {
                if (rdxsi.xegxa != null)
                {
                    rdxsi.xegxa.ResetTransform();

                }
                rdxsi.tdbqn(RectangleRD.Empty);

            }

            // Update chart size data.
            cslvg();
        }

        /// <summary>
        /// Handles (draws) the background fill of a chart.
        /// </summary>
        internal void DrawFill(RectangleRD rBack, PointFloat pCenter, double dAngle, Fill fillBack, bool bCircleClip, bool bMakeDrawData)
        {
            // Check null.
            if (fillBack == null || fillBack.m_enumStyle == FillStyle.NoFill) return;

            // Prepare values.
            float iRectWidth = rBack.Width;
            // Works in two stages on the same Fill: with bMakeDrawData set, a clip shape is built
            // into xmhzp and written to the stencil; then the visible fill is built into xmhzn,
            // drawn, and the stencil is disabled again. pCenter is relative, with (0.5, 0.5) the
            // middle of rBack.
            float iRectHeight = rBack.Height;
            // pCenter is overwritten later for gradients, so the caller's value is kept for the
            // axis-aligned fast-path tests.
            PointFloat pOriginalCenter = pCenter;

            // Make the clip stencil.
            if (bMakeDrawData)
            {
                // The clip shape sits at the middle of rBack moved by the distance of pCenter from
                // (0.5, 0.5) times the size; e.g. 200x100 with pCenter.X 0.6 gives an X offset of
                // -20 before MathRoutines.inghp applies the angle in radians.
                PointFloat pChartCenterPos = new PointFloat(rBack.X + (rBack.Width / 2.0f), rBack.Y + (rBack.Height / 2.0f));
                PointFloat pRotatedChartCenter = new PointFloat((0.5f - pCenter.X) * iRectWidth, (pCenter.Y - 0.5f) * iRectHeight);
                PointFloat pRotatedChartCenterChanged = MathRoutines.inghp(new PointFloat(pRotatedChartCenter.X, pRotatedChartCenter.Y), MathRoutines.DegreesAsRadians(dAngle));
                // The offset is truncated to whole pixels, and its Y is subtracted rather than
                // added.
                pChartCenterPos.X += (int)pRotatedChartCenterChanged.X;
                pChartCenterPos.Y -= (int)pRotatedChartCenterChanged.Y;

                PointFloat pRotationCenter = new PointFloat(0.5f, 0.5f);

                // With bCircleClip set the stencil shape is a white rectangle; otherwise it is the
                // ellipse or circle in the else branch.
                if (bCircleClip)
                {
                    // Fast path for a whole multiple of 90 degrees (0, 90, -180) with pCenter
                    // unchanged: the rectangle overload takes rBack as is. Any other angle, such
                    // as 45, or an off-centre pCenter uses the rotating overload.
                    if (dAngle % 90 == 0 && pOriginalCenter.X == 0.5 && pOriginalCenter.Y == 0.5)
                    {
                        m_rd.MakeRectangle(rBack, dAngle, ColorRD.White, ColorRD.White, ref fillBack.xmhzp);
                    }
                    else
                    {
                        m_rd.MakeRectangle(
                            pRotationCenter,
                            pChartCenterPos,
                            iRectWidth,
                            iRectHeight,
                            (float)dAngle,
                            ColorRD.White, ColorRD.White,
                            ref fillBack.xmhzp);
                    }
                }
                else
                {
                    // Draw ellipse.
                    float iMin = iRectWidth < iRectHeight ? iRectWidth : iRectHeight;
                    // RadialStretched enlarges both axes by the square root of 2 plus one pixel,
                    // e.g. 200 becomes about 283.84, with the shorter side passed as the next size
                    // argument.
                    if (fillBack.m_enumGradientFillType == GradientFill.RadialStretched)
                    {
                        iRectWidth = (float)(iRectWidth * Math.Sqrt(2)) + 1f;
                        iRectHeight = (float)(iRectHeight * Math.Sqrt(2)) + 1f;
                        m_rd.MakeEllipseSectorDrawData(
                            pChartCenterPos,
                            0.0,
                            Math.PI * 2.0,
                            MathRoutines.DegreesAsRadians(dAngle),
                            iRectWidth,
                            iRectHeight,
                            fillBack.xmhzk,
                            fillBack.xmhzo,
                            iMin,
                            ref fillBack.xmhzp);
                    }
                    else
                    {
                        // Other gradient types clip with a circle of radius half the shorter side,
                        // e.g. 50 for 200x100, with 51 as the following argument; the array and
                        // rectangle outputs are not read afterwards.
                        PointFloat[] arrayChartEllipseRef = null;
                        RectangleRD rectChartEllipseRef = default(RectangleRD);

                        m_rd.MakeCircleSectorDrawData(
                            pChartCenterPos,
                            0.0, Math.PI * 2.0,
                            0.0,
                            0.0,
                            iMin / 2.0f,
                            fillBack.xmhzk,
                            fillBack.xmhzo,
                            iMin / 2.0f + 1.0f,
                            ref arrayChartEllipseRef,
                            ref rectChartEllipseRef,
                            ref fillBack.xmhzp);

                    }
                }

                // The stencil is cleared with rdxmq before xmhzp is drawn into it, so only this
                // clip shape limits the fill drawn next.
                m_rd.ClearStencil(rdxmq, 0);
                m_rd.DrawDataAsStencil(fillBack.xmhzp);

            }

            // Sizes are read again from rBack because the RadialStretched clip may have enlarged
            // iRectWidth and iRectHeight.
            float iWidth = rBack.Width;
            float iHeight = rBack.Height;
            iRectWidth = rBack.Width;
            iRectHeight = rBack.Height;

            PointFloat pChartCenterPosDraw = new PointFloat(rBack.X + (iWidth / 2.0f), rBack.Y + (iHeight / 2.0f));
            GradientFill enumGradientFillType = fillBack.m_enumGradientFillType;
            // NoGradient goes to the solid branch; a value outside the four listed gradient types
            // builds nothing here, so whatever xmhzn already holds is drawn.
            if (enumGradientFillType != GradientFill.NoGradient)
            {
                if (enumGradientFillType == GradientFill.Cylindrical ||
                    enumGradientFillType == GradientFill.Linear ||
                    enumGradientFillType == GradientFill.RadialCentered ||
                    enumGradientFillType == GradientFill.RadialStretched)
                {
                    // Gradients move the draw position by the pCenter offset as the clip does,
                    // then reset pCenter to (0.5, 0.5) so the shape is built centred on that
                    // shifted point.
                    PointFloat pVisualCenterMovedByAngle = new PointFloat((0.5f - pCenter.X) * iRectWidth, (pCenter.Y - 0.5f) * iRectHeight);
                    PointFloat pRotatedVisualCenterDelta = MathRoutines.inghp(new PointFloat(pVisualCenterMovedByAngle.X, pVisualCenterMovedByAngle.Y), MathRoutines.DegreesAsRadians(dAngle));
                    pChartCenterPosDraw.X += (int)pRotatedVisualCenterDelta.X;
                    pChartCenterPosDraw.Y -= (int)pRotatedVisualCenterDelta.Y;

                    pCenter.X = 0.5f;
                    pCenter.Y = 0.5f;

                    double dGradientDirection = 0;
                    double dSumTotal = 0;

                    if (fillBack.m_enumGradientFillType == GradientFill.Cylindrical || fillBack.m_enumGradientFillType == GradientFill.Linear)
                    {
                        // dSumTotal adds the fill angle and the gradient direction, both reduced
                        // modulo 360, before the direction is adjusted; e.g. angle 30 with
                        // direction 350 gives 20. C# % keeps the sign, so -30 stays -30.
                        dGradientDirection = fillBack.m_dGradientDirection % 360.0;
                        dSumTotal = (dAngle % 360.0 + dGradientDirection) % 360.0;

                        // For clipped or non-square areas the gradient box grows to the bounding
                        // box of the rectangle turned by the direction, folded into 0 to 90
                        // degrees with sides swapped for the 90 to 180 and 270 to 360 ranges. E.g.
                        // 200x100 at 30 degrees gives ceil(173.2 + 50) = 224 by ceil(100 + 86.6) =
                        // 187; at 120 degrees the swap gives 187 by 224.
                        if (bCircleClip || rBack.Width != rBack.Height)
                        {
                            float iParamWidth = rBack.Width;
                            float iParamHeight = rBack.Height;

                            // Negative directions are first moved into 0 to 360; e.g. -30 becomes
                            // 330, which the last branch folds to 60 with sides swapped.
                            if (dGradientDirection < 0)
                                dGradientDirection += 360.0;
                            if (dGradientDirection > 90 && dGradientDirection <= 180)
                            {
                                float iTmp = iParamHeight;
                                iParamHeight = iParamWidth;
                                iParamWidth = iTmp;
                                dGradientDirection -= 90.0;
                            }
                            else if (dGradientDirection > 180 && dGradientDirection <= 270)
                            {
                                dGradientDirection -= 180.0;
                            }
                            else if (dGradientDirection > 270)
                            {
                                float iTmp = iParamHeight;
                                iParamHeight = iParamWidth;
                                iParamWidth = iTmp;
                                dGradientDirection -= 270.0;
                            }
                            dGradientDirection = MathRoutines.DegreesAsRadians(dGradientDirection);
                            double dSinus = Math.Sin(dGradientDirection);
                            double dCosinus = Math.Cos(dGradientDirection);

                            // Exactly 90 degrees matches no branch; cosine 0 and sine 1 then make
                            // the width equal the height and the reverse, the same as a swap.
                            iWidth = (int)Math.Ceiling(iParamWidth * dCosinus + iParamHeight * dSinus);
                            iHeight = (int)Math.Ceiling(iParamWidth * dSinus + iParamHeight * dCosinus);
                        }
                    }

                    // Cylindrical passes xmhzo, xmhzk, xmhzo as its colours, while Linear passes
                    // xmhzk then xmhzo.
                    if (enumGradientFillType == GradientFill.Cylindrical)
                    {
                        m_rd.MakeCylinder(
                            new PointFloat(pCenter.X, pCenter.Y),
                            pChartCenterPosDraw,
                            iWidth,
                            iHeight,
                            (float)dSumTotal,
                            fillBack.xmhzo,
                            fillBack.xmhzk,
                            fillBack.xmhzo,
                            ref fillBack.xmhzn);
                    }
                    else if (enumGradientFillType == GradientFill.Linear)
                    {
                        m_rd.MakeRectangle(
                            new PointFloat(pCenter.X, pCenter.Y),
                            pChartCenterPosDraw,
                            iWidth,
                            iHeight,
                            (float)dSumTotal,
                            fillBack.xmhzk,
                            fillBack.xmhzo, ref fillBack.xmhzn);

                    }
                    else
                    {
                        // Radial gradients use the unrotated rectangle. With bCircleClip the size
                        // becomes the diagonal plus 2 so the circle reaches past the corners; e.g.
                        // 200x100 gives (int)223.6 + 2 = 225, radius 112.5.
                        float iMin = iRectWidth < iRectHeight ? iRectWidth : iRectHeight;
                        if (bCircleClip)
                        {
                            iMin = (int)Math.Sqrt(iRectWidth * iRectWidth + iRectHeight * iRectHeight) + 2;
                        }

                        if (fillBack.m_enumGradientFillType == GradientFill.RadialStretched)
                        {
                            // Unlike the clip stage, the enlarged sizes are truncated before
                            // adding one; e.g. 200 gives 282 + 1 = 283 instead of 283.84.
                            iRectWidth = (int)(iRectWidth * Math.Sqrt(2)) + 1;
                            iRectHeight = (int)(iRectHeight * Math.Sqrt(2)) + 1;
                            m_rd.MakeEllipseSectorDrawData(
                                pChartCenterPosDraw,
                                0.0,
                                Math.PI * 2.0,
                                MathRoutines.DegreesAsRadians(dAngle),
                                iRectWidth,
                                iRectHeight,
                                fillBack.xmhzk,
                                fillBack.xmhzo,
                                iMin,
                                ref fillBack.xmhzn);
                        }
                        else
                        {
                            PointFloat[] arrayChartEllipseRef = null;
                            RectangleRD rectChartEllipseRef = default(RectangleRD);

                            m_rd.MakeCircleSectorDrawData(
                                pChartCenterPosDraw,
                                0.0, Math.PI * 2.0,
                                0.0,
                                0.0,
                                iMin / 2.0f,
                                fillBack.xmhzk,
                                fillBack.xmhzo,
                                iMin / 2.0f + 1.0f,
                                ref arrayChartEllipseRef,
                                ref rectChartEllipseRef,
                                ref fillBack.xmhzn);
                        }
                    }
                }
            }
            else
            {
                // Solid fills use the same fast-path test as the clip, with xmhzk for both
                // colours; pCenter is still the caller's value here because only the gradient
                // branch resets it.
                if (dAngle % 90 == 0 && pOriginalCenter.X == 0.5 && pOriginalCenter.Y == 0.5)
                {
                    m_rd.MakeRectangle(rBack, dAngle, fillBack.xmhzk, fillBack.xmhzk, ref fillBack.xmhzn);
                }
                else
                {
                    m_rd.MakeRectangle(
                        new PointFloat(pCenter.X, pCenter.Y),
                        pChartCenterPosDraw,
                        iRectWidth,
                        iRectHeight,
                        (float)dAngle,
                        fillBack.xmhzk,
                        fillBack.xmhzk, ref fillBack.xmhzn);

                }
            }
            // Drawing is skipped when xmhzn is null, e.g. an unlisted gradient type with no
            // earlier draw data.
            if (fillBack.xmhzn != null)
            {
                m_rd.DrawWithDrawData(fillBack.xmhzn);
            }
            // When bMakeDrawData is false this call never touches the stencil, neither enabling
            // nor disabling it.
            if (bMakeDrawData)
            {
                m_rd.DisableStencil();
            }
        }

        /// <summary>
        /// Handles (draws) the fill of an area.
        /// </summary>
        /// <param name="rBounds">Plot area bounds.</param>
        internal void DrawFill(RectangleRD rBounds, double dAngle, Fill fillBack, bool bCircleClip, bool bMakeDrawData)
        {
            // Check null.
            if (fillBack == null) return;
            // A NoFill style draws nothing and leaves the stencil untouched.
            if (fillBack.m_enumStyle == FillStyle.NoFill) return;

            // Same two stages as the overload taking pCenter, but every shape is centred on
            // rBounds, so the axis-aligned fast paths depend only on dAngle being a multiple of
            // 90.
            float iWidth = rBounds.Width;
            float iHeight = rBounds.Height;

            if (bMakeDrawData)
            {
                PointFloat pChartCenterPos = new PointFloat(rBounds.X + (rBounds.Width / 2.0f), rBounds.Y + (rBounds.Height / 2.0f));
                PointFloat pGradientCenter = new PointFloat(0.5f, 0.5f);

                if (bCircleClip)
                {
                    if (dAngle % 90 == 0)
                    {
                        m_rd.MakeRectangle(rBounds, dAngle, ColorRD.White, ColorRD.White, ref fillBack.xmhzp);
                    }
                    else
                    {
                        m_rd.MakeRectangle(
                            pGradientCenter,
                            pChartCenterPos,
                            iWidth,
                            iHeight,
                            (float)dAngle,
                            ColorRD.White,
                            ColorRD.White,
                            ref fillBack.xmhzp);
                    }
                }
                else
                {
                    // The clip ellipse uses the shorter side; RadialStretched scales both axes by
                    // the square root of 2 plus one, and iWidth and iHeight are reset from rBounds
                    // afterwards.
                    float iMin = iWidth < iHeight ? iWidth : iHeight;

                    // Draw ellipse.
                    if (fillBack.m_enumGradientFillType == GradientFill.RadialStretched)
                    {
                        iWidth = (float)(iWidth * Math.Sqrt(2)) + 1f;
                        iHeight = (float)(iHeight * Math.Sqrt(2)) + 1f;
                        m_rd.MakeEllipseSectorDrawData(
                            pChartCenterPos,
                            0.0,
                            Math.PI * 2.0,
                            MathRoutines.DegreesAsRadians(dAngle),
                            iWidth,
                            iHeight,
                            fillBack.xmhzk,
                            fillBack.xmhzo,
                            iMin,
                            ref fillBack.xmhzp);
                    }
                    else
                    {
                        PointFloat[] arrayChartEllipseRef = null;
                        RectangleRD rectChartEllipseRef = default(RectangleRD);

                        m_rd.MakeCircleSectorDrawData(
                            pChartCenterPos,
                            0.0, Math.PI * 2.0,
                            0.0,
                            0.0,
                            iMin / 2.0f,
                            fillBack.xmhzk,
                            fillBack.xmhzo,
                            iMin / 2.0f + 1.0f,
                            ref arrayChartEllipseRef,
                            ref rectChartEllipseRef,
                            ref fillBack.xmhzp);
                    }
                }

                // Reset stencil.
                m_rd.ClearStencil(rdxmq, 0);
                m_rd.DrawDataAsStencil(fillBack.xmhzp);
            }

            float iRectWidth = rBounds.Width;
            float iRectHeight = rBounds.Height;

            iWidth = rBounds.Width;
            iHeight = rBounds.Height;

            float iParamWidth = iRectWidth;
            float iParamHeight = iRectHeight;
            PointFloat pChartCenterPos1 = new PointFloat(rBounds.X + (iParamWidth / 2.0f), rBounds.Y + (iParamHeight / 2.0f));
            // Here the direction, dSumTotal and rotated box are computed for every fill type; only
            // Cylindrical and Linear read iParamWidth and iParamHeight, while radial and rotated
            // solid fills use iWidth and iHeight.
            double dGradientDirection = fillBack.m_dGradientDirection % 360.0;
            double dSumTotal = (dAngle % 360.0 + dGradientDirection) % 360.0;

            // Same folding as the other overload, with iRectWidth and iRectHeight swapped and the
            // bounding box written to iParamWidth and iParamHeight; e.g. 300x100 at 45 degrees
            // gives ceil(212.1 + 70.7) = 283 for both.
            if (bCircleClip || rBounds.Width != rBounds.Height)
            {
                if (dGradientDirection < 0)
                    dGradientDirection += 360.0;
                if (dGradientDirection > 90 && dGradientDirection <= 180)
                {
                    float iTmp = iRectHeight;
                    iRectHeight = iRectWidth;
                    iRectWidth = iTmp;
                    dGradientDirection -= 90.0;
                }
                else if (dGradientDirection > 180 && dGradientDirection <= 270)
                {
                    dGradientDirection -= 180.0;
                }
                else if (dGradientDirection > 270)
                {
                    float iTmp = iRectHeight;
                    iRectHeight = iRectWidth;
                    iRectWidth = iTmp;
                    dGradientDirection -= 270.0;
                }

                dGradientDirection = MathRoutines.DegreesAsRadians(dGradientDirection);
                double dSinus = Math.Sin(dGradientDirection);
                double dCosinus = Math.Cos(dGradientDirection);

                iParamWidth = (int)Math.Ceiling(iRectWidth * dCosinus + iRectHeight * dSinus);
                iParamHeight = (int)Math.Ceiling(iRectWidth * dSinus + iRectHeight * dCosinus);

            }

            GradientFill enumGradientFillType = fillBack.m_enumGradientFillType;
            if (enumGradientFillType != GradientFill.NoGradient)
            {
                if (enumGradientFillType == GradientFill.Cylindrical ||
                    enumGradientFillType == GradientFill.Linear ||
                    enumGradientFillType == GradientFill.RadialCentered ||
                    enumGradientFillType == GradientFill.RadialStretched)
                {

                    PointFloat pGradientCenter = new PointFloat(0.5f, 0.5f);
                    if (fillBack.m_enumGradientFillType == GradientFill.Cylindrical)
                    {
                        m_rd.MakeCylinder(
                            pGradientCenter,
                            pChartCenterPos1,
                            iParamWidth,
                            iParamHeight,
                            (float)dSumTotal,
                            fillBack.xmhzo,
                            fillBack.xmhzk,
                            fillBack.xmhzo,
                            ref fillBack.xmhzn);
                    }
                    else if (fillBack.m_enumGradientFillType == GradientFill.Linear)
                    {
                        m_rd.MakeRectangle(
                            pGradientCenter,
                            pChartCenterPos1,
                            iParamWidth,
                            iParamHeight,
                            (float)dSumTotal,
                            fillBack.xmhzk,
                            fillBack.xmhzo,
                            ref fillBack.xmhzn);
                    }
                    else
                    {
                        // Radial sizing uses the shorter side, or the diagonal plus 2 under
                        // bCircleClip; e.g. 120x80 gives 80, or (int)144.2 + 2 = 146.
                        float iMin = iWidth < iHeight ? iWidth : iHeight;
                        if (bCircleClip)
                        {
                            iMin = (int)Math.Sqrt(iWidth * iWidth + iHeight * iHeight) + 2;
                        }

                        if (fillBack.m_enumGradientFillType == GradientFill.RadialStretched)
                        {
                            iWidth = (int)(iWidth * Math.Sqrt(2)) + 1;
                            iHeight = (int)(iHeight * Math.Sqrt(2)) + 1;
                            m_rd.MakeEllipseSectorDrawData(
                                pChartCenterPos1,
                                0.0,
                                Math.PI * 2.0,
                                MathRoutines.DegreesAsRadians(dAngle),
                                iWidth,
                                iHeight,
                                fillBack.xmhzk,
                                fillBack.xmhzo,
                                iMin,
                                ref fillBack.xmhzn);
                        }
                        else
                        {
                            PointFloat[] arrayChartEllipseRef = null;
                            RectangleRD rectChartEllipseRef = default(RectangleRD);

                            m_rd.MakeCircleSectorDrawData(
                                pChartCenterPos1,
                                0.0, Math.PI * 2.0,
                                0.0,
                                0.0,
                                iMin / 2.0f,
                                fillBack.xmhzk,
                                fillBack.xmhzo,
                                iMin / 2.0f + 1.0f,
                                ref arrayChartEllipseRef,
                                ref rectChartEllipseRef,
                                ref fillBack.xmhzn);
                        }
                    }
                }
            }
            else
            {
                // A multiple of 90 degrees uses rBounds directly; otherwise a rectangle of iWidth
                // by iHeight is built rotated about the middle of rBounds.
                if (dAngle % 90 == 0)
                {
                    m_rd.MakeRectangle(rBounds, dAngle, fillBack.xmhzk, fillBack.xmhzk, ref fillBack.xmhzn);
                }
                else
                {
                    PointFloat pGradientCenter = new PointFloat(0.5f, 0.5f);
                    m_rd.MakeRectangle(
                        pGradientCenter,
                        pChartCenterPos1,
                        iWidth,
                        iHeight,
                        (float)dAngle,
                        fillBack.xmhzk,
                        fillBack.xmhzk,
                        ref fillBack.xmhzn);
                }
            }

            if (fillBack.xmhzn != null)
            {
                m_rd.DrawWithDrawData(fillBack.xmhzn);
            }

            if (bMakeDrawData)
            {
                m_rd.DisableStencil();
            }
        }


        /// <summary>
        /// Aligns the legends placed at the left and right sides of the chart.
        /// </summary>
        private void ArrangeSideLegendBoxes()
        {
            // Two passes over m_viewXY.m_listLegendBoxes: the first gathers the vertical span used
            // by left and right legends, the second moves each to the top, middle or bottom of its
            // side's span by m_alignmentInVerticalMargin. Hidden legends and those with xmiap set
            // are skipped in both passes, and TopCenter and BottomCenter are never moved.
            int iOccupiedTopLeftY = 0;
            int iOccupiedBottomLeftY = 0;
            // The right top starts at int.MaxValue so it ends as the smallest right unjmj; the
            // left values start at 0.
            int iOccupiedTopRightY = int.MaxValue;
            int iOccupiedBottomRightY = 0;

            // First determine limits occupied by the left side and right side legends.
            for (int i = 0; i < this.m_viewXY.m_listLegendBoxes.Count; i++)
            {
                LegendBoxXY legend = this.m_viewXY.m_listLegendBoxes[i];
                if (legend.m_bVisible && !legend.xmiap)
                {
                    switch (legend.m_position)
                    {
                        case LegendBoxPosition.TopCenter:
                            break;
                        case LegendBoxPosition.BottomCenter:
                            break;
                        case LegendBoxPosition.TopLeft:
                        case LegendBoxPosition.LeftCenter:
                        case LegendBoxPosition.BottomLeft:
                        case LegendBoxPosition.GraphLeftMarginCenter:
                            {
                                // The left top ends as the unjmj of the last left legend in list
                                // order, while the left bottom keeps the largest unjmj + unjml.
                                iOccupiedTopLeftY = legend.xmiem.unjmj;
                                if (iOccupiedBottomLeftY < legend.xmiem.unjmj + legend.xmiem.unjml)
                                    iOccupiedBottomLeftY = legend.xmiem.unjmj + legend.xmiem.unjml;
                                break;
                            }
                        case LegendBoxPosition.TopRight:
                        case LegendBoxPosition.RightCenter:
                        case LegendBoxPosition.BottomRight:
                            // For right legends the bottom comes from the last one processed and
                            // the top is the smallest unjmj.
                            iOccupiedBottomRightY = legend.xmiem.unjmj + legend.xmiem.unjml;
                            if (legend.xmiem.unjmj < iOccupiedTopRightY)
                                iOccupiedTopRightY = legend.xmiem.unjmj;
                            break;
                        case LegendBoxPosition.GraphRightMarginCenter:
                            // GraphRightMarginCenter sets the bottom to rdxkc - 1 and lowers the
                            // top so its unjml fits above that bottom.
                            iOccupiedBottomRightY = rdxkc - 1;
                            if (iOccupiedBottomRightY - legend.xmiem.unjml < iOccupiedTopRightY)
                                iOccupiedTopRightY = iOccupiedBottomRightY - legend.xmiem.unjml;
                            break;
                    }
                }// if visible
            }// for all legends

            // Centres are integer averages; e.g. a right span from 50 to 360 has centre 205, so a
            // Center-aligned legend with unjml 80 gets unjmj 165.
            int iOccupiedCenterLeftY = (iOccupiedTopLeftY + iOccupiedBottomLeftY) / 2;
            int iOccupiedCenterRightY = (iOccupiedTopRightY + iOccupiedBottomRightY) / 2;

            // Then align the legends.
            for (int i = 0; i < this.m_viewXY.m_listLegendBoxes.Count; i++)
            {
                LegendBoxXY legend = this.m_viewXY.m_listLegendBoxes[i];
                if (legend.m_bVisible && !legend.xmiap)
                {
                    switch (legend.m_position)
                    {
                        case LegendBoxPosition.TopCenter:
                            break;
                        case LegendBoxPosition.BottomCenter:
                            break;
                        case LegendBoxPosition.TopLeft:
                        case LegendBoxPosition.LeftCenter:
                        case LegendBoxPosition.BottomLeft:
                        case LegendBoxPosition.GraphLeftMarginCenter:
                            {
                                switch (legend.m_alignmentInVerticalMargin)
                                {
                                    // Left, Center and Right map to the span's start, middle and
                                    // end; any other value leaves unjmj as it was.
                                    case AlignmentInVerticalMargin.Left:
                                        legend.xmiem.unjmj = iOccupiedTopLeftY;
                                        break;
                                    case AlignmentInVerticalMargin.Center:
                                        legend.xmiem.unjmj = iOccupiedCenterLeftY - legend.xmiem.unjml / 2;
                                        break;
                                    case AlignmentInVerticalMargin.Right:
                                        legend.xmiem.unjmj = iOccupiedBottomLeftY - legend.xmiem.unjml;
                                        break;
                                }
                                break;
                            }
                        case LegendBoxPosition.TopRight:
                        case LegendBoxPosition.RightCenter:
                        case LegendBoxPosition.BottomRight:
                        case LegendBoxPosition.GraphRightMarginCenter:
                            {
                                switch (legend.m_alignmentInVerticalMargin)
                                {
                                    case AlignmentInVerticalMargin.Left:
                                        legend.xmiem.unjmj = iOccupiedTopRightY;
                                        break;
                                    case AlignmentInVerticalMargin.Center:
                                        legend.xmiem.unjmj = iOccupiedCenterRightY - legend.xmiem.unjml / 2;
                                        break;
                                    case AlignmentInVerticalMargin.Right:
                                        legend.xmiem.unjmj = iOccupiedBottomRightY - legend.xmiem.unjml;
                                        break;
                                }
                                break;
                            }
                    }
                }// if visible
            }// for all legends
        }

        /// <summary>
        /// Positions specified region 'Graph' legend.
        /// </summary>
        /// <param name="legend"></param>
        private void ArrangeGraphLegendBox(LegendBoxXY legend)
        {
            // Only positions whose enum value lies from GraphTopLeft to GraphBottomRight inclusive
            // are handled, so the switch below relies on that order within LegendBoxPosition;
            // legends with xmiap set are skipped.
            if (legend.xmiap || (int)LegendBoxPosition.GraphTopLeft > (int)legend.m_position || (int)legend.m_position > (int)LegendBoxPosition.GraphBottomRight)
                return;

            // Get segment data.
            GraphSegmentInfo graphSegmentData = m_viewXY.xmigi;

            // space legend boxes, if auto spacing is on.
            bool bSpaceLegends = m_viewXY.m_bAutoSpaceLegendBoxes;

            // Segment index position.
            int iSegment = legend.m_iSegmentIndex;

            // Check y axes layout.
            YAxesLayout enumYAxesLayout = this.m_viewXY.m_axisLayout.m_YAxesLayout;
            // Layered always uses segment 0 and Stacked falls back to 0 when no Y axis has that
            // index, e.g. 3 axes and index 5; other layouts use m_iSegmentIndex as given, so it
            // must index SegmentTops and SegmentBottoms.
            if (enumYAxesLayout == YAxesLayout.Layered ||
                (enumYAxesLayout == YAxesLayout.Stacked && this.m_viewXY.m_listYAxes.Count - 1 < iSegment))
            {
                iSegment = 0;
            }

            switch (legend.m_position)
            {
                case LegendBoxPosition.GraphTopLeft:
                    // Left positions take rdxsd truncated plus 1, but never less than one past the
                    // left margin; e.g. rdxsd 30.7 with margin 50 gives 51.
                    legend.xmiem.unjmj = (int)rdxsd + 1;
                    if (legend.xmiem.unjmj < m_viewXY.m_iMarginLeft + 1)
                        legend.xmiem.unjmj = m_viewXY.m_iMarginLeft + 1;
                    PositionLegendAtSegmentTop(legend, graphSegmentData, bSpaceLegends, iSegment, enumYAxesLayout);
                    break;
                case LegendBoxPosition.GraphTopCenter:
                    // Centre positions split unjml around the middle of xmigm; e.g. X 60, width
                    // 400 and unjml 100 give 60 + 200 - 50 = 210.
                    legend.xmiem.unjmj = (int)(m_viewXY.xmigm.X + (m_viewXY.xmigm.Width / 2.0f) - (legend.xmiem.unjml / 2));
                    PositionLegendAtSegmentTop(legend, graphSegmentData, bSpaceLegends, iSegment, enumYAxesLayout);
                    break;
                case LegendBoxPosition.GraphTopRight:
                    legend.xmiem.unjmj = (int)(m_viewXY.xmigm.Right - legend.xmiem.unjml);
                    PositionLegendAtSegmentTop(legend, graphSegmentData, bSpaceLegends, iSegment, enumYAxesLayout);
                    break;
                case LegendBoxPosition.GraphLeftMarginCenter:
                    // Margin-centre positions set only unjmk, to the segment's vertical middle
                    // less half of unjmm; e.g. top 100, bottom 300 and unjmm 40 give 180.
                    legend.xmiem.unjmk = (int)(((graphSegmentData.SegmentTops[iSegment] + graphSegmentData.SegmentBottoms[iSegment]) / 2.0f) - (legend.xmiem.unjmm / 2));
                    break;
                case LegendBoxPosition.GraphRightMarginCenter:
                    legend.xmiem.unjmk = (int)(((graphSegmentData.SegmentTops[iSegment] + graphSegmentData.SegmentBottoms[iSegment]) / 2.0f) - (legend.xmiem.unjmm / 2));
                    break;
                case LegendBoxPosition.GraphBottomLeft:
                    legend.xmiem.unjmj = (int)rdxsd + 1;
                    if (legend.xmiem.unjmj < m_viewXY.m_iMarginLeft + 1)
                        legend.xmiem.unjmj = m_viewXY.m_iMarginLeft + 1;
                    PositionLegendAtSegmentBottom(legend, graphSegmentData, bSpaceLegends, iSegment, enumYAxesLayout);
                    break;
                case LegendBoxPosition.GraphBottomCenter:
                    legend.xmiem.unjmj = (int)(m_viewXY.xmigm.X + (m_viewXY.xmigm.Width / 2.0f) - (legend.xmiem.unjml / 2));
                    PositionLegendAtSegmentBottom(legend, graphSegmentData, bSpaceLegends, iSegment, enumYAxesLayout);
                    break;
                case LegendBoxPosition.GraphBottomRight:
                    legend.xmiem.unjmj = (int)(m_viewXY.xmigm.Right - legend.xmiem.unjml);
                    PositionLegendAtSegmentBottom(legend, graphSegmentData, bSpaceLegends, iSegment, enumYAxesLayout);
                    break;
            }
        }

        /// <summary>
        /// With auto spacing unjmk moves above the segment top by unjmm, half the segment gap and
        /// the border width, and Layered layouts or segment 0 get the half gap back; e.g. top 100,
        /// unjmm 30, gap 10, border 1 give 64, or 69 for segment 0. Without spacing only segment 0
        /// moves down one pixel. Half gaps use integer division, so 11 counts as 5.
        /// </summary>
        private void PositionLegendAtSegmentTop(LegendBoxXY legend, GraphSegmentInfo segmentInfo, bool bSpaced, int iSegment, YAxesLayout layout)
        {
            legend.xmiem.unjmk = (int)(segmentInfo.SegmentTops[iSegment]);
            if (bSpaced)
            {
                legend.xmiem.unjmk -= legend.xmiem.unjmm + this.m_viewXY.m_axisLayout.m_iSegmentsGap / 2 + legend.m_iBorderWidth;
                if (layout == YAxesLayout.Layered || iSegment == 0)
                    legend.xmiem.unjmk += this.m_viewXY.m_axisLayout.m_iSegmentsGap / 2;
            }
            // If top
            else if (iSegment == 0)
            {
                legend.xmiem.unjmk++;
            }
            // Right alignment outside Layered moves down by the border and, when m_iSegmentIndex
            // is above 0, half the gap; this tests the legend's own index, not iSegment after any
            // reset to 0.
            if (legend.m_alignmentInSegmentGap == LegendAlignment.Right && layout != YAxesLayout.Layered)
            {
                legend.xmiem.unjmk += legend.m_iBorderWidth;
                if (legend.m_iSegmentIndex > 0)
                    legend.xmiem.unjmk += this.m_viewXY.m_axisLayout.m_iSegmentsGap / 2;
            }
        }

        /// <summary>
        /// With auto spacing unjmk starts half a gap plus the border below the segment bottom;
        /// Right alignment outside Layered takes all of that back, the last Segmented segment or
        /// last Stacked Y axis takes back the half gap, and Layered always takes back the half gap.
        /// E.g. bottom 400, gap 10, border 1: Layered gives 401, a middle Segmented segment 406.
        /// </summary>
        private void PositionLegendAtSegmentBottom(LegendBoxXY legend, GraphSegmentInfo segmentInfo, bool bSpaced, int iSegment, YAxesLayout layout)
        {
            legend.xmiem.unjmk = (int)(segmentInfo.SegmentBottoms[iSegment]);
            if (bSpaced)
            {
                legend.xmiem.unjmk += this.m_viewXY.m_axisLayout.m_iSegmentsGap / 2 + legend.m_iBorderWidth;
                if (layout != YAxesLayout.Layered)
                {
                    if (legend.m_alignmentInSegmentGap == LegendAlignment.Right)//legend in next extended margin
                    {
                        legend.xmiem.unjmk -= this.m_viewXY.m_axisLayout.m_iSegmentsGap / 2 + legend.m_iBorderWidth;
                    }
                    else if ((layout == YAxesLayout.Segmented && legend.m_iSegmentIndex == this.m_viewXY.m_axisLayout.m_listYAxisSegments.Count - 1) || //last segment
                                (layout == YAxesLayout.Stacked && legend.m_iSegmentIndex == this.m_viewXY.m_listYAxes.Count - 1))
                        legend.xmiem.unjmk -= this.m_viewXY.m_axisLayout.m_iSegmentsGap / 2;
                }
                else
                    legend.xmiem.unjmk -= this.m_viewXY.m_axisLayout.m_iSegmentsGap / 2;
            }
            // If bottom
            else
            {
                // Without spacing the legend sits m_iHeight above the bottom, e.g. bottom 400 and
                // height 40 give 360, and the last Y axis outside Layered moves up one more pixel.
                legend.xmiem.unjmk -= legend.m_iHeight;
                if (layout != YAxesLayout.Layered && iSegment == (this.m_viewXY.m_listYAxes.Count - 1))
                {
                    legend.xmiem.unjmk--;
                }
            }
        }

        /// <summary>
        /// Sets locations of legend headers relative texts and checkboxes of a LegendBox instance.
        /// </summary>
        private static void SetLegendHeaderLocations(
            LegendBoxBase legendBox, int iLeft, int iTop, int iPadding, int iColumnAdjust,
            int iRowAdjust, int iRow, int iColumn, int iRowStep, int iColumnStep,
            int iRowHeight, bool bTableLayout, bool bTwoRowSpan, out int iTextX, out int iTextY, out int iCheckBoxX, out int iCheckBoxY,
            out int iIconX, out int iIconY, out int iColumnX, out int iRowY, ref PointInt pointOffset)
        {
            // X positions run left to right: the checkbox at the cell's column origin plus
            // padding, 8 further when wvolc() is true, then the icon after a checkbox of xmide
            // plus 4, then text after an icon of xmicp plus 4. E.g. left 10, padding 4, column 1,
            // step 120, no adjust, xmide 14, xmicp 16 with both shown give checkbox 134, icon 152,
            // text 172.
            iCheckBoxX = iLeft + iPadding + iColumn * iColumnStep - iColumnAdjust;
            if (legendBox.wvolc())
                iCheckBoxX += 8;
            iIconX = iCheckBoxX;
            if (legendBox.m_bShowCheckboxes)
                iIconX += legendBox.xmide + 4;
            iTextX = iIconX;
            if (legendBox.m_bShowIcons)
                iTextX += legendBox.xmicp + 4;
            // Text Y is the row origin plus padding plus 2, and 2 more in table layout; e.g. top
            // 20, padding 4, row 2, step 18 give 62, or 64 in a table.
            iTextY = iTop + iPadding + iRow * iRowStep - iRowAdjust + 2;
            if (bTableLayout)
                iTextY += 2;
            // A row shorter than a checkbox pushes text down by half the difference; e.g. row
            // height 12 and xmide 14 add 1.
            if (legendBox.m_bShowCheckboxes && iRowHeight < legendBox.xmide)
                iTextY += (legendBox.xmide - iRowHeight) / 2;
            // The checkbox is centred on the text row then lifted 4: text Y 63, row 12 and xmide
            // 14 give 63 + 6 - 7 - 4 = 58, and the icon sits half a checkbox lower at 65.
            iCheckBoxY = iTextY + iRowHeight / 2 - legendBox.xmide / 2 - 4;
            iIconY = iCheckBoxY + legendBox.xmide / 2;
            // Column and row origins leave out padding and the wvolc() shift, giving the cell's
            // top-left corner.
            iColumnX = iLeft + iColumn * iColumnStep - iColumnAdjust;
            iRowY = iTop + iRow * iRowStep - iRowAdjust;
            // pointOffset is written only outside table layout; in a table the caller's value
            // passes through unchanged. With checkboxes shown it uses the checkbox-to-text
            // distance, and its Y grows when rows are shorter than a checkbox.
            if (!bTableLayout)
            {
                if (legendBox.m_bShowCheckboxes && legendBox.m_bShowIcons)
                {
                    pointOffset = new PointInt(iTextX - iCheckBoxX, iRowHeight < legendBox.xmide ? iTextY - iCheckBoxY + iPadding : iPadding);
                    // A two-row span removes the icon width from the X offset.
                    if (bTwoRowSpan)
                        pointOffset.X -= legendBox.xmicp;
                }
                else if (legendBox.m_bShowCheckboxes && !legendBox.m_bShowIcons)
                    pointOffset = new PointInt(iTextX - iCheckBoxX + 4, iRowHeight < legendBox.xmide ? iTextY - iCheckBoxY + iPadding : iPadding);
                else if (!legendBox.m_bShowCheckboxes && legendBox.m_bShowIcons)
                {
                    // With icons only, Vertical and HorizontalRowSpan layouts use plain padding,
                    // while other layouts offset by the icon width plus 4.
                    if (legendBox.m_layout == LegendBoxLayout.Vertical || legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
                        pointOffset = new PointInt(iPadding, iPadding);
                    else
                        pointOffset = new PointInt(iTextX - iIconX, iPadding);
                }
                else
                    pointOffset = new PointInt(iPadding, iPadding);
                if (legendBox.wvolc())
                    pointOffset.X += 8;
            }
        }

        /// <summary>
        /// Sets locations of legend contents of a LegendBox instance.
        /// </summary>
        private static void SetLegendContentLocations(
            LegendBoxBase legendBox, int iLeft, int iTop, int iPadding, int iColumnAdjust,
            int iRowAdjust, int iRow, int iColumn, int iRowStep, int iColumnStep,
            int iRowHeight, bool bTableLayout, bool bSeparateIconRow, out int iTextX, out int iTextY,
            out int iCheckBoxX, out int iCheckBoxY, out int iIconX, out int iIconY, out int iColumnX, out int iRowY,
            ref PointInt pointOffset)
        {
            // Same geometry as SetLegendHeaderLocations, except that bSeparateIconRow stops icons
            // taking horizontal room, so text follows the checkbox directly, and table layout adds
            // 4 instead of 2 to text Y.
            bool bIconsInline = legendBox.m_bShowIcons && !bSeparateIconRow;
            iCheckBoxX = iLeft + iPadding + iColumn * iColumnStep - iColumnAdjust;
            if (legendBox.wvolc())
                iCheckBoxX += 8;
            iIconX = iCheckBoxX;
            if (legendBox.m_bShowCheckboxes)
                iIconX += legendBox.xmide + 4;
            iTextX = iIconX;
            if (bIconsInline)
                iTextX += legendBox.xmicp + 4;
            iTextY = iTop + iPadding + iRow * iRowStep - iRowAdjust + 2;
            if (bTableLayout)
                iTextY += 4;
            if (legendBox.m_bShowCheckboxes && iRowHeight < legendBox.xmide)
                iTextY += (legendBox.xmide - iRowHeight) / 2;
            iCheckBoxY = iTextY + iRowHeight / 2 - legendBox.xmide / 2 - 4;
            iIconY = iCheckBoxY + legendBox.xmide / 2;
            iColumnX = iLeft + iColumn * iColumnStep - iColumnAdjust;
            iRowY = iTop + iRow * iRowStep - iRowAdjust;
            // Again written only outside table layout: checkbox with inline icon uses the
            // checkbox-to-text distance, checkbox alone adds 8 to it, inline icon alone uses 4 +
            // padding + xmicp, and neither uses a fixed 8; e.g. padding 4 and xmicp 16 give 24 for
            // an icon alone.
            if (!bTableLayout)
            {
                if (legendBox.m_bShowCheckboxes & bIconsInline)
                {
                    pointOffset = new PointInt(iTextX - iCheckBoxX, iRowHeight < legendBox.xmide ? iTextY - iCheckBoxY + iPadding : iPadding);
                }
                else if (legendBox.m_bShowCheckboxes && !bIconsInline)
                    pointOffset = new PointInt(iTextX - iCheckBoxX + 8, iRowHeight < legendBox.xmide ? iTextY - iCheckBoxY + iPadding : iPadding);
                else if (!legendBox.m_bShowCheckboxes & bIconsInline)
                    pointOffset = new PointInt(4 + iPadding + legendBox.xmicp, iPadding);
                else
                    pointOffset = new PointInt(8, iPadding);
                // The wvolc() shift of 8 is applied to the offset as well as to the checkbox X.
                if (legendBox.wvolc())
                    pointOffset.X += 8;
            }
        }
        #endregion Methods
    }
}

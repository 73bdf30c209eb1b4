/*
 * Applies one set of light-material colors, specular power and wall grid colors to all six walls
 * of a 3D view, and does layout arithmetic for text and bar charts in the XY view.
 * GetAlignedTextPosition turns a text item's anchor, alignment and rotation into the point to draw
 * from, and measures the text through the supplied callback only when no size is stored yet.
 * AssignBarGroupingX writes each bar group's centre pixel into m_iX and returns a group width.
 * DrawBarsY_OnBackbuffer reads m_iX and the view's bar options and appends one rectangle, value
 * and legend value per bar to that bar's backbuffer lists, so group positions must be assigned
 * before bars are laid out. Both bar methods branch on the view's grouping mode and on whether the
 * X axis, and for stacks the Y axis, is reversed.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Collections.Generic;

using SharpDX;

using CH = Arction.WinForms.Charting.ChartTools;
using CV = Arction.WinForms.Charting.Views;
using CVV = Arction.WinForms.Charting.Views.ViewXY;
using CV3D = Arction.WinForms.Charting.Views.View3D;
using CAS = Arction.WinForms.Charting.Series;
using CI = Arction.WinForms.Charting.Indicators;
using CT = Arction.WinForms.Charting.Titles;
using CP = Arction.WinForms.Charting.Printing;
using DO = Arction.WinForms.Charting.DrawingObjects;
using RD = Arction.RenderingDefinitions;

using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.SeriesXY;

namespace Arction.WinForms.Charting
{
    #region public class LightningChart : UserControl, IChartNode

    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart
    {
        //light materials

        internal void SetNewMaterialForAllLightFaces(CV3D.View3D viewXYZ_, Color newAmbient, Color newDiffuse, Color newEmissive, Color newSpecular, float newPower, Color newDim1, Color newDim2)
        {
            //wallBack - no animation
            CH.MatCopy(ref viewXYZ_.m_wallBack.m_material.m_ambientColorUI, newAmbient, ref viewXYZ_.m_wallBack.m_material.m_ambient.m_ambientColor);
            // Every wall gets the same four colors and power. Each MatCopy call receives, by
            // reference, the UI field of m_material and its counterpart under m_ambient, together
            // with the new color.
            CH.MatCopy(ref viewXYZ_.m_wallBack.m_material.m_diffuseColorUI, newDiffuse, ref viewXYZ_.m_wallBack.m_material.m_ambient.m_diffuseColor);
            CH.MatCopy(ref viewXYZ_.m_wallBack.m_material.m_emissiveColorUI, newEmissive, ref viewXYZ_.m_wallBack.m_material.m_ambient.m_emissiveColor);
            CH.MatCopy(ref viewXYZ_.m_wallBack.m_material.m_specularColorUI, newSpecular, ref viewXYZ_.m_wallBack.m_material.m_ambient.m_specularColor);
            // The chained assignment writes newPower to both the UI power field and the m_ambient
            // power, so the two hold the same value.
            viewXYZ_.m_wallBack.m_material.m_dSpecularPowerUI = viewXYZ_.m_wallBack.m_material.m_ambient.m_fSpecularPower = newPower;
            // On the back wall newDim1 goes with the Dim2 grid fields and newDim2 with the Dim1
            // fields. The front wall repeats this pairing, while the left, right, top and bottom
            // walls pair newDim1 with Dim1 and newDim2 with Dim2.
            CH.MatCopy(ref viewXYZ_.m_wallBack.m_colorWallGridDim2UI, newDim1, ref viewXYZ_.m_wallBack.m_colorWallGridDim2);
            CH.MatCopy(ref viewXYZ_.m_wallBack.m_colorWallGridDim1UI, newDim2, ref viewXYZ_.m_wallBack.m_colorWallGridDim1);

            //wallFront - no animation
            CH.MatCopy(ref viewXYZ_.m_wallFront.m_material.m_ambientColorUI, newAmbient, ref viewXYZ_.m_wallFront.m_material.m_ambient.m_ambientColor);
            CH.MatCopy(ref viewXYZ_.m_wallFront.m_material.m_diffuseColorUI, newDiffuse, ref viewXYZ_.m_wallFront.m_material.m_ambient.m_diffuseColor);
            CH.MatCopy(ref viewXYZ_.m_wallFront.m_material.m_emissiveColorUI, newEmissive, ref viewXYZ_.m_wallFront.m_material.m_ambient.m_emissiveColor);
            CH.MatCopy(ref viewXYZ_.m_wallFront.m_material.m_specularColorUI, newSpecular, ref viewXYZ_.m_wallFront.m_material.m_ambient.m_specularColor);
            viewXYZ_.m_wallFront.m_material.m_dSpecularPowerUI = viewXYZ_.m_wallFront.m_material.m_ambient.m_fSpecularPower = newPower;
            // Same crossed grid pairing as the back wall.
            CH.MatCopy(ref viewXYZ_.m_wallFront.m_colorWallGridDim2UI, newDim1, ref viewXYZ_.m_wallFront.m_colorWallGridDim2);
            CH.MatCopy(ref viewXYZ_.m_wallFront.m_colorWallGridDim1UI, newDim2, ref viewXYZ_.m_wallFront.m_colorWallGridDim1);

            //wallLeft - no animation
            CH.MatCopy(ref viewXYZ_.m_wallLeft.m_material.m_ambientColorUI, newAmbient, ref viewXYZ_.m_wallLeft.m_material.m_ambient.m_ambientColor);
            CH.MatCopy(ref viewXYZ_.m_wallLeft.m_material.m_diffuseColorUI, newDiffuse, ref viewXYZ_.m_wallLeft.m_material.m_ambient.m_diffuseColor);
            CH.MatCopy(ref viewXYZ_.m_wallLeft.m_material.m_emissiveColorUI, newEmissive, ref viewXYZ_.m_wallLeft.m_material.m_ambient.m_emissiveColor);
            CH.MatCopy(ref viewXYZ_.m_wallLeft.m_material.m_specularColorUI, newSpecular, ref viewXYZ_.m_wallLeft.m_material.m_ambient.m_specularColor);
            viewXYZ_.m_wallLeft.m_material.m_dSpecularPowerUI = viewXYZ_.m_wallLeft.m_material.m_ambient.m_fSpecularPower = newPower;
            CH.MatCopy(ref viewXYZ_.m_wallLeft.m_colorWallGridDim2UI, newDim2 /*color changed*/, ref viewXYZ_.m_wallLeft.m_colorWallGridDim2);
            CH.MatCopy(ref viewXYZ_.m_wallLeft.m_colorWallGridDim1UI, newDim1, ref viewXYZ_.m_wallLeft.m_colorWallGridDim1);

            //wallRight - no animation
            CH.MatCopy(ref viewXYZ_.m_wallRight.m_material.m_ambientColorUI, newAmbient, ref viewXYZ_.m_wallRight.m_material.m_ambient.m_ambientColor);
            CH.MatCopy(ref viewXYZ_.m_wallRight.m_material.m_diffuseColorUI, newDiffuse, ref viewXYZ_.m_wallRight.m_material.m_ambient.m_diffuseColor);
            CH.MatCopy(ref viewXYZ_.m_wallRight.m_material.m_emissiveColorUI, newEmissive, ref viewXYZ_.m_wallRight.m_material.m_ambient.m_emissiveColor);
            CH.MatCopy(ref viewXYZ_.m_wallRight.m_material.m_specularColorUI, newSpecular, ref viewXYZ_.m_wallRight.m_material.m_ambient.m_specularColor);
            viewXYZ_.m_wallRight.m_material.m_dSpecularPowerUI = viewXYZ_.m_wallRight.m_material.m_ambient.m_fSpecularPower = newPower;
            CH.MatCopy(ref viewXYZ_.m_wallRight.m_colorWallGridDim2UI, newDim2 /*color changed*/, ref viewXYZ_.m_wallRight.m_colorWallGridDim2);
            CH.MatCopy(ref viewXYZ_.m_wallRight.m_colorWallGridDim1UI, newDim1 , ref viewXYZ_.m_wallRight.m_colorWallGridDim1);

            //wallTop - no animation
            CH.MatCopy(ref viewXYZ_.m_wallTop.m_material.m_ambientColorUI, newAmbient, ref viewXYZ_.m_wallTop.m_material.m_ambient.m_ambientColor);
            CH.MatCopy(ref viewXYZ_.m_wallTop.m_material.m_diffuseColorUI, newDiffuse, ref viewXYZ_.m_wallTop.m_material.m_ambient.m_diffuseColor);
            CH.MatCopy(ref viewXYZ_.m_wallTop.m_material.m_emissiveColorUI, newEmissive, ref viewXYZ_.m_wallTop.m_material.m_ambient.m_emissiveColor);
            CH.MatCopy(ref viewXYZ_.m_wallTop.m_material.m_specularColorUI, newSpecular, ref viewXYZ_.m_wallTop.m_material.m_ambient.m_specularColor);
            viewXYZ_.m_wallTop.m_material.m_dSpecularPowerUI = viewXYZ_.m_wallTop.m_material.m_ambient.m_fSpecularPower = newPower;
            CH.MatCopy(ref viewXYZ_.m_wallTop.m_colorWallGridDim2UI, newDim2 /*color changed*/, ref viewXYZ_.m_wallTop.m_colorWallGridDim2);
            CH.MatCopy(ref viewXYZ_.m_wallTop.m_colorWallGridDim1UI, newDim1 , ref viewXYZ_.m_wallTop.m_colorWallGridDim1);

            //wallBottom - no animation
            CH.MatCopy(ref viewXYZ_.m_wallBottom.m_material.m_ambientColorUI, newAmbient, ref viewXYZ_.m_wallBottom.m_material.m_ambient.m_ambientColor);
            CH.MatCopy(ref viewXYZ_.m_wallBottom.m_material.m_diffuseColorUI, newDiffuse, ref viewXYZ_.m_wallBottom.m_material.m_ambient.m_diffuseColor);
            CH.MatCopy(ref viewXYZ_.m_wallBottom.m_material.m_emissiveColorUI, newEmissive, ref viewXYZ_.m_wallBottom.m_material.m_ambient.m_emissiveColor);
            CH.MatCopy(ref viewXYZ_.m_wallBottom.m_material.m_specularColorUI, newSpecular, ref viewXYZ_.m_wallBottom.m_material.m_ambient.m_specularColor);
            viewXYZ_.m_wallBottom.m_material.m_dSpecularPowerUI = viewXYZ_.m_wallBottom.m_material.m_ambient.m_fSpecularPower = newPower;
            CH.MatCopy(ref viewXYZ_.m_wallBottom.m_colorWallGridDim2UI, newDim2 /*color changed*/, ref viewXYZ_.m_wallBottom.m_colorWallGridDim2);
            CH.MatCopy(ref viewXYZ_.m_wallBottom.m_colorWallGridDim1UI, newDim1 , ref viewXYZ_.m_wallBottom.m_colorWallGridDim1);
        }
   
        /// <summary>
        /// Returns the point from which the text of tDraw is drawn so that it sits at m_pnLocation
        /// with the requested horizontal and vertical alignment. Any alignment other than Center or
        /// Far leaves that axis unshifted.
        /// </summary>
        internal RD.PointFloat GetAlignedTextPosition(RD.BatchTextDrawItem tDraw, MeasureStringProc funcMeasureString)
        {
            // The size is measured lazily. funcMeasureString is called only when the stored
            // rectangle still equals RectangleRD.Empty, and the result is written into
            // tDraw.m_rectFTextMeasured so that the branches below can use it.
            if (tDraw.m_rectFTextMeasured == RD.RectangleRD.Empty)
            {
                tDraw.m_rectFTextMeasured = funcMeasureString(tDraw.m_strText, tDraw.m_font);
            }

            RD.PointFloat pnf;

            // Unrotated text shifts by half the measured size. Example: location (100, 50) and
            // measured size 40 x 10 give (80, 45) for Center/Center and (120, 55) for Far/Far.
            if (tDraw.m_dAngle == 0)
            {
                pnf = new RD.PointFloat((float)tDraw.m_pnLocation.X, (float)tDraw.m_pnLocation.Y);

                if (tDraw.m_enumHorizontalAlign == RD.Alignment.Center)
                {
                    pnf.X -= (tDraw.m_rectFTextMeasured.Width / 2.0f);
                }
                else if (tDraw.m_enumHorizontalAlign == RD.Alignment.Far)
                {
                    pnf.X += (tDraw.m_rectFTextMeasured.Width / 2.0f);
                }

                if (tDraw.m_enumVerticalAlign == RD.Alignment.Center)
                {
                    pnf.Y -= (tDraw.m_rectFTextMeasured.Height / 2.0f);
                }
                else if (tDraw.m_enumVerticalAlign == RD.Alignment.Far)
                {
                    pnf.Y += (tDraw.m_rectFTextMeasured.Height / 2.0f);
                }

                return pnf;
            }
            else
            {
                //1. get rectangle with textMeasureSize
                //2. calculate corners of the rect after rotation
                //3. calculate minimum and maximum locations

                //1.
                float w = tDraw.m_rectFTextMeasured.Width;
                // For rotated text the measured box is treated as centred on the origin. Its four
                // corners are rotated, and the axis-aligned bounds of the result decide the shift.
                float h = tDraw.m_rectFTextMeasured.Height;

                //2.
                SharpDX.Matrix m = SharpDX.Matrix.RotationZ(-(float)(Math.PI / 180.0f * tDraw.m_dAngle));

                int cornerCount = 4;
                SharpDX.Vector2[] corners = new SharpDX.Vector2[cornerCount];

                // The rotation matrix above converts the degree angle to radians and negates it
                // before rotating about Z. These corners follow one another around the box,
                // starting top-left.
                corners[0].X = -w / 2.0f; corners[0].Y = -h / 2.0f;
                corners[1].X = w / 2.0f; corners[1].Y = -h / 2.0f;
                corners[2].X = w / 2.0f; corners[2].Y = h / 2.0f;
                corners[3].X = -w / 2.0f; corners[3].Y = h / 2.0f;

                // TransformCoordinate writes the rotated corners back into the same array, so from
                // here on corners holds only rotated positions.
                SharpDX.Vector2.TransformCoordinate(corners, ref m, corners);

                // Each bound starts at the opposite extreme so that the first corner always
                // replaces it.
                float xMax = float.MinValue, xMin = float.MaxValue;
                float yMax = float.MinValue, yMin = float.MaxValue;
                for (int i = 0; i < cornerCount; i++)
                {
                    if (corners[i].X > xMax)
                    {
                        xMax = corners[i].X;
                    }
                    if (corners[i].X < xMin)
                    {
                        xMin = corners[i].X;
                    }

                    if (corners[i].Y > yMax)
                    {
                        yMax = corners[i].Y;
                    }
                    if (corners[i].Y < yMin)
                    {
                        yMin = corners[i].Y;
                    }
                }

                // Center moves the location by the negative maximum, Far by the negative minimum,
                // and any other alignment by zero. Example: a 40 x 10 text at 90 degrees has
                // rotated corners spanning x -5..5 and y -20..20, so Center/Center moves it by
                // (-5, -20) and Far/Far by (5, 20).
                float dmovelocX = 0.0f, dmovelocY = 0.0f;

                if (tDraw.m_enumHorizontalAlign == RD.Alignment.Center)
                {
                    dmovelocX = -xMax;
                }
                else if (tDraw.m_enumHorizontalAlign == RD.Alignment.Far)
                {
                    dmovelocX = -xMin;
                }

                if (tDraw.m_enumVerticalAlign == RD.Alignment.Center)
                {
                    dmovelocY = -yMax;
                }
                else if (tDraw.m_enumVerticalAlign == RD.Alignment.Far)
                {
                    dmovelocY = -yMin;
                }

                pnf = new RD.PointFloat((float)(tDraw.m_pnLocation.X + dmovelocX), (float)(tDraw.m_pnLocation.Y + dmovelocY));

                return pnf;
            }
        }

        /// <summary>
        /// Turns the first iGroupsCount entries of barsData into rectangles and appends each bar's
        /// rectangle, value and legend Y value to that bar's m_pBarBackbuffer lists. The branch
        /// taken depends on the stacking mode, and inside it on the grouping mode and on axis
        /// reversal. Each group's m_iX is used as its centre pixel, so it must already be set.
        /// </summary>
        private void DrawBarsY_OnBackbuffer(AxisX axisX, float axisXpxPos0, float axisXpxPos1, AxisY axisY, int iGroupsTotalThickness, int iGroupsCount, float axisYpxMin,
                                                        List<BarGroup> barsData)
        {
            // pxHeighPos0 and pxHeighPos1 hold the top and the height of the current rectangle.
            // They and rectFBar are reused for every bar.
            float pxHeighPos0 = 0, pxHeighPos1 = 0;

            RD.RectangleRD rectFBar = new RD.RectangleRD();

            // iIndexFit counts processed groups and is incremented at the end of every group. The
            // fit-width thickness block below therefore runs only for the first group, and every
            // later group reuses that thickness.
            int iIndexFit = 0;
            int iGroupThickness = 0;

            for (int iGroup = 0; iGroup < iGroupsCount; iGroup++)
            {
                BarGroup barGroup = barsData[iGroup];
                int iBarsInGroup = barGroup.m_bars.Count;

                if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
                {
                    if (iIndexFit == 0)
                    {
                        // Example: iGroupsTotalThickness 100, three bars and spacing 5 give (100 -
                        // 2*5) / 3 = 30 pixels per bar and an m_iTotalThickness of 90. Integer
                        // division drops any remainder.
                        iGroupThickness = (iGroupsTotalThickness - (iBarsInGroup - 1) * m_viewXY.m_barViewOptions.m_iBarSpacing) / iBarsInGroup;
                        barGroup.m_iTotalThickness = iGroupThickness * iBarsInGroup;
                    }
                }

                // iBarLeftX is the left edge of the current bar. In the unstacked branch it walks
                // across the group, rightwards normally and leftwards when the X axis is reversed.
                float iBarLeftX = 0;

                if (m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.None)
                {
                    if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
                    {
                        if (axisX.m_bReversed)
                        {
                            // With the 30-pixel, spacing-5, three-bar example the group is 100
                            // wide. Normally the first bar starts at m_iX - 50. Reversed, it
                            // starts at m_iX + 50 - 30, the left edge of the rightmost bar, and
                            // later bars move left.
                            iBarLeftX = barGroup.m_iX + (iBarsInGroup * iGroupThickness + (iBarsInGroup - 1) * m_viewXY.m_barViewOptions.m_iBarSpacing) / 2 - iGroupThickness;
                        }
                        else
                        {
                            iBarLeftX = barGroup.m_iX - (iBarsInGroup * iGroupThickness + (iBarsInGroup - 1) * m_viewXY.m_barViewOptions.m_iBarSpacing) / 2;
                        }
                    }
                    else
                    {
                        if (axisX.m_bReversed)
                        {
                            // Here bar thicknesses can differ, so the reversed start is the
                            // group's right edge. Each bar's own thickness is then subtracted just
                            // before that bar is placed.
                            iBarLeftX = barGroup.m_iX + ((int)(barGroup.m_iTotalThickness + (iBarsInGroup - 1) * m_viewXY.m_barViewOptions.m_iBarSpacing) / 2);
                        }
                        else
                        {
                            iBarLeftX = barGroup.m_iX - ((int)(barGroup.m_iTotalThickness + (iBarsInGroup - 1) * m_viewXY.m_barViewOptions.m_iBarSpacing) / 2);
                        }
                    }

                    float axisYpxPosMinimum = axisYpxMin;
                    // With m_bBaseLevelKeepAxisAtMinimum every bar grows from the pixel of the Y
                    // axis minimum, not from axisYpxMin or its own base level.
                    if (m_viewXY.m_barViewOptions.m_bBaseLevelKeepAxisAtMinimum)
                    {
                        axisYpxPosMinimum = axisY.GetPixelLocation(axisY.m_dMinimum, axisXpxPos0, axisXpxPos1);
                    }

                    for (int i = 0; i < iBarsInGroup; i++)
                    {
                        float axisYpxPosBase0;
						if (m_viewXY.m_barViewOptions.m_bBaseLevelKeepAxisAtMinimum)
						{
							axisYpxPosBase0 = axisYpxPosMinimum;
						}
						else
						{
                            axisYpxPosBase0 = axisY.GetPixelLocation(barGroup.m_bars[i].m_dBaseLevel, axisXpxPos0, axisXpxPos1);
						}

                        // In unstacked mode the drawn value is the bar value plus the bar's base
                        // level, and this sum is what m_values stores.
                        double dBarValue = barGroup.m_barValues[i].Value + barGroup.m_bars[i].m_dBaseLevel;
                        float dPosYPx = axisY.GetPixelLocation(dBarValue, axisXpxPos0, axisXpxPos1);

                        int iBarThickness;
                        if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
                        {
                            iBarThickness = iGroupThickness;
                        }
                        else
                        {
                            iBarThickness = barGroup.m_bars[i].m_iBarThickness;
                            if (axisX.m_bReversed)
                            {
                                iBarLeftX -= iBarThickness;
                            }
                        }

                        // Both branches build the same rectangle. The top is the upper of the
                        // value pixel and the base pixel, minus half a pixel. The height is their
                        // distance plus 1, or plus 1.5 when the value pixel is the upper one.
                        // Example: base 200 and value 150 give top 149.5 and height 51.5, while
                        // value 250 gives top 199.5 and height 51.
                        if (dBarValue < 0)
                        {
                            if (dPosYPx > axisYpxPosBase0)
                            {
                                pxHeighPos0 = axisYpxPosBase0 - 0.5f;
                                pxHeighPos1 = dPosYPx - axisYpxPosBase0 + 1.0f;
                            }
                            else
                            {
                                pxHeighPos0 = dPosYPx - 0.5f;
                                pxHeighPos1 = axisYpxPosBase0 - dPosYPx + 1.0f + 0.5f;
                            }

							// A raw value of exactly zero gives a zero-height rectangle, even when
							// the base level is non-zero.
							if (barGroup.m_barValues[i].Value == 0)
							{
								pxHeighPos1 = 0;
							}

                            rectFBar = new RD.RectangleRD(iBarLeftX, pxHeighPos0, iBarThickness, pxHeighPos1);
                        }
                        else
                        {
                            if (dPosYPx > axisYpxPosBase0)
                            {
                                pxHeighPos0 = axisYpxPosBase0 - 0.5f;
                                pxHeighPos1 = dPosYPx - axisYpxPosBase0 + 1.0f;
                            }
                            else
                            {
                                pxHeighPos0 = dPosYPx - 0.5f;
                                pxHeighPos1 = axisYpxPosBase0 - dPosYPx + 1.0f + 0.5f;
                            }

							if (barGroup.m_barValues[i].Value == 0)
							{
								pxHeighPos1 = 0;
							}

                            rectFBar = new RD.RectangleRD(iBarLeftX, pxHeighPos0, iBarThickness, pxHeighPos1);
                        }

                        // The edge advances after the rectangle is built. Normally it moves by
                        // thickness plus spacing. Reversed, it moves by spacing, plus the shared
                        // thickness in fit-width mode, because the non-fit thickness was already
                        // subtracted before placing.
                        if (axisX.m_bReversed)
                        {
                            iBarLeftX -= m_viewXY.m_barViewOptions.m_iBarSpacing;
							if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
							{
								iBarLeftX -= iGroupThickness;
							}
                        }
                        else
                        {
                            iBarLeftX += m_viewXY.m_barViewOptions.m_iBarSpacing + iBarThickness;
                        }

                        // A bar without a backbuffer gets no rectangle. The bars after it in this
                        // group are still placed. The left edge has already been
                        // advanced by this point.
                        if (barGroup.m_bars[i].m_pBarBackbuffer == null)
                        {
                            continue;
                        }

                        // The three lists each receive one entry per stored bar, so their indexes
                        // stay aligned.
                        barGroup.m_bars[i].m_pBarBackbuffer.m_rects.Add(rectFBar);
                        barGroup.m_bars[i].m_pBarBackbuffer.m_values.Add(dBarValue);
                        barGroup.m_bars[i].m_pBarBackbuffer.m_yLegendValues.Add(barGroup.m_barValuesYColumns[i]);
                    }
                }
                else if (m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.Stack)
                {
                    // Positive and negative segments stack separately. The Up edge tracks positive
                    // segments and the Dn edge negative ones, and each has its own running value
                    // sum. Both edges start at axisYpxMin truncated to whole pixels.
                    float pxHeightLocalUp = (int)axisYpxMin;
                    double dAdjustUpSum = 0.0f;

                    float pxHeightLocalDn = (int)axisYpxMin;
                    double dAdjustDnSum = 0.0f;

                    for (int i = 0; i < iBarsInGroup; i++)
                    {
                        int iBarThickness;
                        if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
                        {
                            // In fit-width mode each stacked bar spans the full group width
                            // centred on m_iX, one pixel further left when X is reversed.
                            // Otherwise each bar uses its own thickness centred on m_iX, and a
                            // reversed axis shifts it one pixel right. Example: thickness 20 at
                            // m_iX 100 gives left 90, or 91 when reversed.
                            iBarLeftX = barGroup.m_iX - iGroupsTotalThickness / 2.0f;
                            if (axisX.m_bReversed)
                            {
                                iBarLeftX--;
                            }
                            iBarThickness = iGroupsTotalThickness;
                        }
                        else
                        {
                            if (axisX.m_bReversed)
                            {
                                iBarLeftX = barGroup.m_iX - (int)(barGroup.m_bars[i].m_iBarThickness / 2.0f - 1.0f);
                            }
                            else
                            {
                                iBarLeftX = barGroup.m_iX - (int)(barGroup.m_bars[i].m_iBarThickness / 2.0f);
                            }
                            iBarThickness = barGroup.m_bars[i].m_iBarThickness;
                        }

                        // Stacked segments use the value minus the base level, unlike the
                        // unstacked sum, and this difference is what m_values stores.
                        double dAdjust = barGroup.m_barValues[i].Value - barGroup.m_bars[i].m_dBaseLevel;

                        // Negative segments extend the down stack. On a normal Y axis a segment
                        // starts at the current down edge and reaches the pixel of the cumulative
                        // negative sum, then the edge moves by its height. A reversed axis mirrors
                        // this.
                        if (dAdjust < 0)
                        {
                            dAdjustDnSum += dAdjust;

                            if (!axisY.m_bReversed)
                            {
                                pxHeighPos0 = pxHeightLocalDn;
                                pxHeighPos1 = (int)(axisY.GetPixelLocation(dAdjustDnSum, axisXpxPos0, axisXpxPos1) - pxHeighPos0 + 1);
                                pxHeightLocalDn += pxHeighPos1;
                            }
                            else
                            {
                                pxHeighPos0 = (int)(axisY.GetPixelLocation(dAdjustDnSum, axisXpxPos0, axisXpxPos1));
                                pxHeighPos1 = (int)((pxHeightLocalDn - pxHeighPos0) + 1);
                                pxHeightLocalDn -= pxHeighPos1;
                            }

                            rectFBar = new RD.RectangleRD(iBarLeftX, pxHeighPos0, iBarThickness, pxHeighPos1);
                        }
                        else
                        {
                            dAdjustUpSum += dAdjust;

                            // For a positive segment the top is the pixel of the cumulative
                            // positive sum minus half a pixel. The height, truncated to int,
                            // reaches the current up edge plus one, and the edge then moves up by
                            // that height. Example: up edge 300 and sum pixel 250 give top 249.5,
                            // height 51 and a new edge at 249.
                            float pxPos = axisY.GetPixelLocation(dAdjustUpSum, axisXpxPos0, axisXpxPos1);

                            if (!axisY.m_bReversed)
                            {
                                pxHeighPos0 = (float)(pxPos - 0.5f);
                                pxHeighPos1 = (int)((pxHeightLocalUp - pxHeighPos0) + 1);
                                pxHeightLocalUp -= pxHeighPos1;
                            }
                            else
                            {
                                pxHeighPos0 = pxHeightLocalUp;
                                pxHeighPos1 = (int)((axisY.GetPixelLocation(dAdjustUpSum, axisXpxPos0, axisXpxPos1) - pxHeighPos0) + 1);
                                pxHeightLocalUp += pxHeighPos1;
                            }

                            rectFBar = new RD.RectangleRD(iBarLeftX, pxHeighPos0, iBarThickness, pxHeighPos1);
                        }

                        // Unlike the unstacked branch there is no skip for a missing backbuffer
                        // here, so every bar in the stacked modes needs a non-null
                        // m_pBarBackbuffer.
                        barGroup.m_bars[i].m_pBarBackbuffer.m_rects.Add(rectFBar);
                        barGroup.m_bars[i].m_pBarBackbuffer.m_values.Add(dAdjust);
                        barGroup.m_bars[i].m_pBarBackbuffer.m_yLegendValues.Add(barGroup.m_barValuesYColumns[i]);
                    }
                }
                else if (m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.StackStretchToSum)
                {
                    // Stretch mode stacks absolute deviations from the base level and scales their
                    // running sum so that m_dTotalValue maps to m_dStackSum. The start edge is
                    // axisYpxMin + 1 truncated, one pixel less when Y is reversed.
                    float pxHeightLocalUp = (int)(axisYpxMin + 1);
                    if (axisY.m_bReversed)
                    {
                        pxHeightLocalUp--;
                    }

                    double dAdjustUp = 0.0f;
                    double dAdjustUpSum = 0.0f;

                    for (int i = 0; i < iBarsInGroup; i++)
                    {
                        int iBarThickness;
                        if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
                        {
                            iBarLeftX = barGroup.m_iX - (int)(iGroupsTotalThickness / 2.0f);
                            if (axisX.m_bReversed)
                            {
                                iBarLeftX--;
                            }
                            iBarThickness = iGroupsTotalThickness;
                        }
                        else
                        {
                            if (axisX.m_bReversed)
                            {
                                iBarLeftX = barGroup.m_iX - (int)(barGroup.m_bars[i].m_iBarThickness / 2.0f - 1.0f);
                            }
                            else
                            {
                                iBarLeftX = barGroup.m_iX - (int)(barGroup.m_bars[i].m_iBarThickness / 2.0f);
                            }
                            iBarThickness = barGroup.m_bars[i].m_iBarThickness;
                        }

                        // Negative deviations are flipped so that every segment adds upward, and
                        // m_values receives this absolute value.
                        double dAdjust = barGroup.m_barValues[i].Value - barGroup.m_bars[i].m_dBaseLevel;
                        if (dAdjust < 0)
                        {
                            dAdjust = -dAdjust;
                        }

                        dAdjustUpSum += dAdjust;

                        // A total at or below double.Epsilon, including zero, maps every segment
                        // to value 0 instead of dividing by it. Otherwise, for example, deviations
                        // 1 and 3 with total 4 and stack sum 100 give cumulative targets 25 and
                        // 100.
                        if (barGroup.m_dTotalValue <= double.Epsilon)
                        {
                            dAdjustUp = 0;
                        }
                        else
                        {
                            dAdjustUp = dAdjustUpSum * m_viewXY.m_barViewOptions.m_dStackSum / barGroup.m_dTotalValue;
                        }

                        // On a normal Y axis the top is the target pixel plus 0.5, truncated, and
                        // the height reaches the current edge plus one before the edge moves up.
                        // Reversed, the segment starts at the edge and its height is rounded with
                        // +1.5.
                        if (!axisY.m_bReversed)
                        {
                            pxHeighPos0 = (int)(axisY.GetPixelLocation(dAdjustUp, axisXpxPos0, axisXpxPos1) + 0.5f);
                            pxHeighPos1 = (int)((pxHeightLocalUp - pxHeighPos0) + 1);
                            pxHeightLocalUp -= pxHeighPos1;
                        }
                        else
                        {
                            pxHeighPos0 = pxHeightLocalUp;
                            pxHeighPos1 = (int)((axisY.GetPixelLocation(dAdjustUp, axisXpxPos0, axisXpxPos1) - pxHeighPos0) + 1.5f);
                            pxHeightLocalUp += pxHeighPos1;
                        }

                        rectFBar = new RD.RectangleRD(iBarLeftX, pxHeighPos0, iBarThickness, pxHeighPos1);

                        barGroup.m_bars[i].m_pBarBackbuffer.m_rects.Add(rectFBar);
                        barGroup.m_bars[i].m_pBarBackbuffer.m_values.Add(dAdjust);
                        barGroup.m_bars[i].m_pBarBackbuffer.m_yLegendValues.Add(barGroup.m_barValuesYColumns[i]);
                    }
                }

                iIndexFit++;
            }
        }

        /// <summary>
        /// Gives each of the first iGroupCount groups its centre pixel m_iX according to the
        /// grouping mode. Returns the per-group pixel width for the two index modes, or -1 for
        /// ByLocation, for any other mode, or when iGroupCount is 0.
        /// </summary>
        private int AssignBarGroupingX(AxisX axisX, int iGroupCount, List<BarGroup> groups, AxisXY axisXY = null)
        {
            int iIndexBarThickness = -1;
            // right is the edge that reversed index layouts count from: dsuza minus the right
            // margin, or the right side of axisXY's rectangle when one is passed. The widths below
            // still use dsuza and the view margins in both cases.
            int right = dsuza - m_viewXY.m_iMarginRight;

            if (axisXY != null)
            {
                right = (int)axisXY.m_rect.Right;
            }

            if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByLocation)
            {
                // ByLocation sorts the caller's list in place with CompareBarGroups before
                // positions are assigned, so the order of groups changes for the caller too.
                Comparison<BarGroup> comparison = new Comparison<BarGroup>(CompareBarGroups);
                groups.Sort(comparison);

                if (axisXY != null)
                {
                    // With axisXY, each location is mapped through GetPixelLocationMod using
                    // axisXY's coordinate modes and rectangle. Without it, GetPixelLocation is
                    // used. Both results are rounded to int.
                    double dDistPerPixel = axisX.m_csState.m_pixelScale.m_dDistPerPixel;
                    for (int iGroup = 0; iGroup < iGroupCount; iGroup++)
                    {
                        groups[iGroup].m_iX = MathRoutines.RoundToInt(axisX.GetPixelLocationMod(axisXY.m_coordCalcMod, axisX.IsAxisIndexed(axisXY.m_coordCalcMod), axisX.IsAxisIndexed(axisXY.m_coordCalcPolar),
                            groups[iGroup].m_dLocation, dDistPerPixel, axisXY.m_rect.Width, axisXY.m_rect.Left, axisXY.m_rect.Right));
                    }
                }
                else
                {
                    for (int iGroup = 0; iGroup < iGroupCount; iGroup++)
                    {
                        groups[iGroup].m_iX = MathRoutines.RoundToInt(axisX.GetPixelLocation(groups[iGroup].m_dLocation, false, null));
                    }
                }
            }
            else if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexSetSpace)
            {
                if (iGroupCount > 0)
                {
                    // Example: dsuza minus both margins 600 with 3 groups gives width 200 and
                    // centres at left margin + 100, + 300 and + 500. Reversed, the centres are
                    // right - 100, - 300 and - 500.
                    iIndexBarThickness = (dsuza - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight) / iGroupCount;

                    for (int iGroup = 0; iGroup < iGroupCount; iGroup++)
                    {
                        if (axisX.m_bReversed)
                        {
                            groups[iGroup].m_iX = right - iGroup * iIndexBarThickness - iIndexBarThickness / 2;
                        }
                        else
                        {
                            groups[iGroup].m_iX = m_viewXY.m_iMarginLeft + iGroup * iIndexBarThickness + iIndexBarThickness / 2;
                        }
                    }
                }
            }
            else if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
            {
                if (iGroupCount > 0)
                {
                    // The width deducts the gaps between groups, two side margins and then 1 more,
                    // and each step below adds that 1 back along with the gap. Example: 600 after
                    // margins, 3 groups, gap 10 and side margin 5 give (600 - 20 - 10) / 3 - 1 =
                    // 189. Groups start at left margin + 5, + 205 and + 405, with centres at + 99,
                    // + 299 and + 499.
                    iIndexBarThickness = (dsuza
                        - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight
                        - m_viewXY.m_barViewOptions.m_iIndexGroupingFitGroupDistance * (iGroupCount - 1) - m_viewXY.m_barViewOptions.m_iIndexGroupFitSideMargins * 2) / iGroupCount - 1;

                    int iBegLocationX = m_viewXY.m_iMarginLeft + m_viewXY.m_barViewOptions.m_iIndexGroupFitSideMargins;

                    // Reversed layouts start at right minus the side margin and move left by the
                    // same step.
                    if (axisX.m_bReversed)
                    {
                        iBegLocationX = right - m_viewXY.m_barViewOptions.m_iIndexGroupFitSideMargins;
                    }

                    for (int iGroup = 0; iGroup < iGroupCount; iGroup++)
                    {
                        if (axisX.m_bReversed)
                        {
                            groups[iGroup].m_iX = iBegLocationX - iIndexBarThickness / 2;
                            iBegLocationX -= iIndexBarThickness + m_viewXY.m_barViewOptions.m_iIndexGroupingFitGroupDistance + 1;
                        }
                        else
                        {
                            groups[iGroup].m_iX = iBegLocationX + iIndexBarThickness / 2;
                            iBegLocationX += iIndexBarThickness + m_viewXY.m_barViewOptions.m_iIndexGroupingFitGroupDistance + 1;
                        }
                    }
                }
            }

            return iIndexBarThickness;
        }
    }
    #endregion
}

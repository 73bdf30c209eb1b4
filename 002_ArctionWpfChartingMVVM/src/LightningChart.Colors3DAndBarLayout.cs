/*
 * Works out where bars sit on screen for the XY bar view, places rotated text, and pushes one set
 * of 3D wall colours onto all six walls. CalculateBarGroupLocationReturnGroupWidthWithZoom writes
 * each group's centre pixel into dapti and returns a shared group width, or -1.
 * UpdateBarRectangleInformationExport reads dapti as the group centre and builds one rectangle per
 * value. It adds each rectangle to three parallel lists on the value's xmipi, together with its
 * value and daptg entry. The grouping and stacking options in m_barViewOptions choose which branch
 * runs, and reversed axes mirror the pixel walk.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.Legends;
using Arction.Wpf.ChartingMVVM.LicenseInternal;
using Arction.Wpf.ChartingMVVM.SeriesValues;
using Arction.Wpf.ChartingMVVM.Views.View3D;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;
using Arction.Wpf.ChartingMVVM.SeriesXY;

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Chart.
    /// </summary>    
    /// <remarks>
    /// LightningChart is the main UI component to display charts and it has 8 different chart types: 
    /// 2D XY (plot based on X and Y axes), Bar Chart (bar chart oriented XY), Pie Chart, Funnel Chart, Polar Chart (chart plots on a polar coordinate system, which consists of measured angles and radii), Smith Chart (a polar plot chart of the complex reflection coefficient Γ), Ternary Chart, 3D (viewing plot-determined 3D objects) and Streamline field.
    /// </remarks>
    [Description("Chart control.")]
    [DefaultProperty("ChartBackground")]
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        #region Colors
        /// <summary>
        /// Gives the back, front, left, right, top and bottom walls of view v the same material
        /// colours and specular power. It sets them with SetCurrentValue, which in WPF changes the
        /// effective value without replacing a binding or the value source.
        /// </summary>
        internal void SetColors3D(Views.View3D.View3D v,
            System.Windows.Media.Color wallColorAmbient,
            System.Windows.Media.Color wallColorDiffuse,
            System.Windows.Media.Color wallColorEmissive,
            System.Windows.Media.Color wallColorSpecular,
            float wallSpecularPower,
            System.Windows.Media.Color wallGridColor,
            System.Windows.Media.Color wallGridStripColor)
        {
            //Set 3D colors
            v.m_wallBack.m_material.SetCurrentValue(Material3D.AmbientColorProperty, wallColorAmbient.ToCurrentPlat());
            v.m_wallBack.m_material.SetCurrentValue(Material3D.DiffuseColorProperty, wallColorDiffuse.ToCurrentPlat());
            v.m_wallBack.m_material.SetCurrentValue(Material3D.EmissiveColorProperty, wallColorEmissive.ToCurrentPlat());
            v.m_wallBack.m_material.SetCurrentValue(Material3D.SpecularColorProperty, wallColorSpecular.ToCurrentPlat());
            v.m_wallBack.m_material.SetCurrentValue(Material3D.SpecularPowerProperty, (double)wallSpecularPower);
            // On the XY walls the strip colour goes to the Y strip property and the grid colour to
            // the X strip property; the YZ and XZ walls below follow the same pairing with their
            // own axis properties.
            v.m_wallBack.SetCurrentValue(WallXY.GridStripColorYProperty, wallGridStripColor.ToCurrentPlat());
            v.m_wallBack.SetCurrentValue(WallXY.GridStripColorXProperty, wallGridColor.ToCurrentPlat());

            v.m_wallFront.m_material.SetCurrentValue(Material3D.AmbientColorProperty, wallColorAmbient.ToCurrentPlat());
            v.m_wallFront.m_material.SetCurrentValue(Material3D.DiffuseColorProperty, wallColorDiffuse.ToCurrentPlat());
            v.m_wallFront.m_material.SetCurrentValue(Material3D.EmissiveColorProperty, wallColorEmissive.ToCurrentPlat());
            v.m_wallFront.m_material.SetCurrentValue(Material3D.SpecularColorProperty, wallColorSpecular.ToCurrentPlat()); ;
            v.m_wallFront.m_material.SetCurrentValue(Material3D.SpecularPowerProperty, (double)wallSpecularPower);
            v.m_wallFront.SetCurrentValue(WallXY.GridStripColorYProperty, wallGridStripColor.ToCurrentPlat());
            v.m_wallFront.SetCurrentValue(WallXY.GridStripColorXProperty, wallGridColor.ToCurrentPlat());

            v.m_wallLeft.m_material.SetCurrentValue(Material3D.AmbientColorProperty, wallColorAmbient.ToCurrentPlat());
            v.m_wallLeft.m_material.SetCurrentValue(Material3D.DiffuseColorProperty, wallColorDiffuse.ToCurrentPlat());
            v.m_wallLeft.m_material.SetCurrentValue(Material3D.EmissiveColorProperty, wallColorEmissive.ToCurrentPlat());
            v.m_wallLeft.m_material.SetCurrentValue(Material3D.SpecularColorProperty, wallColorSpecular.ToCurrentPlat());
            v.m_wallLeft.m_material.SetCurrentValue(Material3D.SpecularPowerProperty, (double)wallSpecularPower);
            // Left and right walls are YZ walls: the strip colour goes to the Z strip property and
            // the grid colour to the Y strip property.
            v.m_wallLeft.SetCurrentValue(WallYZ.GridStripColorZProperty, wallGridStripColor.ToCurrentPlat());
            v.m_wallLeft.SetCurrentValue(WallYZ.GridStripColorYProperty, wallGridColor.ToCurrentPlat());

            v.m_wallRight.m_material.SetCurrentValue(Material3D.AmbientColorProperty, wallColorAmbient.ToCurrentPlat());
            v.m_wallRight.m_material.SetCurrentValue(Material3D.DiffuseColorProperty, wallColorDiffuse.ToCurrentPlat());
            v.m_wallRight.m_material.SetCurrentValue(Material3D.EmissiveColorProperty, wallColorEmissive.ToCurrentPlat());
            v.m_wallRight.m_material.SetCurrentValue(Material3D.SpecularColorProperty, wallColorSpecular.ToCurrentPlat());
            v.m_wallRight.m_material.SetCurrentValue(Material3D.SpecularPowerProperty, (double)wallSpecularPower);
            v.m_wallRight.SetCurrentValue(WallYZ.GridStripColorZProperty, wallGridStripColor.ToCurrentPlat());
            v.m_wallRight.SetCurrentValue(WallYZ.GridStripColorYProperty, wallGridColor.ToCurrentPlat());

            v.m_wallTop.m_material.SetCurrentValue(Material3D.AmbientColorProperty, wallColorAmbient.ToCurrentPlat());
            v.m_wallTop.m_material.SetCurrentValue(Material3D.DiffuseColorProperty, wallColorDiffuse.ToCurrentPlat());
            v.m_wallTop.m_material.SetCurrentValue(Material3D.EmissiveColorProperty, wallColorEmissive.ToCurrentPlat());
            v.m_wallTop.m_material.SetCurrentValue(Material3D.SpecularColorProperty, wallColorSpecular.ToCurrentPlat());
            v.m_wallTop.m_material.SetCurrentValue(Material3D.SpecularPowerProperty, (double)wallSpecularPower);
            // Top and bottom walls are XZ walls: the strip colour goes to Z and the grid colour to
            // X.
            v.m_wallTop.SetCurrentValue(WallXZ.GridStripColorZProperty, wallGridStripColor.ToCurrentPlat());
            v.m_wallTop.SetCurrentValue(WallXZ.GridStripColorXProperty, wallGridColor.ToCurrentPlat());

            v.m_wallBottom.m_material.SetCurrentValue(Material3D.AmbientColorProperty, wallColorAmbient.ToCurrentPlat());
            v.m_wallBottom.m_material.SetCurrentValue(Material3D.DiffuseColorProperty, wallColorDiffuse.ToCurrentPlat());
            v.m_wallBottom.m_material.SetCurrentValue(Material3D.EmissiveColorProperty, wallColorEmissive.ToCurrentPlat());
            v.m_wallBottom.m_material.SetCurrentValue(Material3D.SpecularColorProperty, wallColorSpecular.ToCurrentPlat());
            v.m_wallBottom.m_material.SetCurrentValue(Material3D.SpecularPowerProperty, (double)wallSpecularPower);
            v.m_wallBottom.SetCurrentValue(WallXZ.GridStripColorZProperty, wallGridStripColor.ToCurrentPlat());
            v.m_wallBottom.SetCurrentValue(WallXZ.GridStripColorXProperty, wallGridColor.ToCurrentPlat());
        }

        /// <summary>
        /// Returns the point where a batched text item should be drawn, after shifting its anchor
        /// m_pnLocation by the alignment. Unrotated text is shifted by half its measured size.
        /// Rotated text is shifted by the extent of its rotated bounding box.
        /// </summary>
        internal PointFloat GetDrawAtTopLeft(BatchTextDrawItem batchTextFormatItem, CalculateStringSize f)
        {
            // The measured size is cached on the item, so f runs only while m_rectFTextMeasured is
            // still empty; later calls reuse the stored rectangle.
            if (batchTextFormatItem.m_rectFTextMeasured == RectangleRD.Empty)
                batchTextFormatItem.m_rectFTextMeasured = f(batchTextFormatItem.m_strText, batchTextFormatItem.m_font);

            PointFloat pntOut;
            // Only an angle of exactly zero takes the plain path; any other angle, however small,
            // goes through the rotation below.
            if (batchTextFormatItem.m_dAngle == 0)
            {
                pntOut = new PointFloat(batchTextFormatItem.m_pnLocation.X, batchTextFormatItem.m_pnLocation.Y);

                // Example: width 80 at X 200 gives 160 for Center and 240 for Far; Near and other
                // alignments leave X at 200. Y is handled the same way with the height.
                if (batchTextFormatItem.m_enumHorizontalAlign == Alignment.Center)
                {
                    pntOut.X -= batchTextFormatItem.m_rectFTextMeasured.Width / 2;
                }
                else if (batchTextFormatItem.m_enumHorizontalAlign == Alignment.Far)
                {
                    pntOut.X += batchTextFormatItem.m_rectFTextMeasured.Width / 2;
                }
                if (batchTextFormatItem.m_enumVerticalAlign == Alignment.Center)
                {
                    pntOut.Y -= batchTextFormatItem.m_rectFTextMeasured.Height / 2;
                }
                else if (batchTextFormatItem.m_enumVerticalAlign == Alignment.Far)
                {
                    pntOut.Y += batchTextFormatItem.m_rectFTextMeasured.Height / 2;
                }
                return pntOut;
            }
            else
            {
                float fWidth = batchTextFormatItem.m_rectFTextMeasured.Width;
                float fHeight = batchTextFormatItem.m_rectFTextMeasured.Height;

                // Degrees are converted to radians and negated, so the text box is rotated the
                // opposite way to m_dAngle.
                SharpDX.Matrix smMatrix = SharpDX.Matrix.RotationZ(-(float)((Math.PI / 180.0f) * batchTextFormatItem.m_dAngle));

                const int COUNT = 4;
                SharpDX.Vector2[] v = new SharpDX.Vector2[COUNT];

                // The four corners of the text box, centred on the origin, in order top-left,
                // top-right, bottom-right, bottom-left.
                v[0].X = -fWidth / 2;
                v[0].Y = -fHeight / 2;

                v[1].X = +fWidth / 2;
                v[1].Y = -fHeight / 2;

                v[2].X = +fWidth / 2;
                v[2].Y = +fHeight / 2;

                v[3].X = -fWidth / 2;
                v[3].Y = +fHeight / 2;

                // Rotates the corners in place; the source and destination array are the same.
                SharpDX.Vector2.TransformCoordinate(v, ref smMatrix, v);
                // Axis-aligned bounding box of the rotated corners, starting from extreme values
                // so the first corner sets every bound.
                float fMaxX = float.MinValue;
                float fMinX = float.MaxValue;
                float fMaxY = float.MinValue;
                float fMinY = float.MaxValue;
                for (int i = 0; i < COUNT; i++)
                {
                    if (v[i].X > fMaxX) fMaxX = v[i].X;
                    if (v[i].X < fMinX) fMinX = v[i].X;
                    if (v[i].Y > fMaxY) fMaxY = v[i].Y;
                    if (v[i].Y < fMinY) fMinY = v[i].Y;
                }

                float deltaX = 0.0f;
                float deltaY = 0.0f;

                // Example: a 100 by 20 box at 90 degrees has a bounding box 20 wide and 100 tall,
                // so fMaxX is 10 and fMinX is -10. Center then gives deltaX -10 and Far gives +10,
                // while Near keeps 0. Y uses fMaxY and fMinY in the same way.
                if (batchTextFormatItem.m_enumHorizontalAlign == Alignment.Center)
                {
                    deltaX = -fMaxX;
                }
                else if (batchTextFormatItem.m_enumHorizontalAlign == Alignment.Far)
                {
                    deltaX = -fMinX;
                }

                if (batchTextFormatItem.m_enumVerticalAlign == Alignment.Center)
                {
                    deltaY = -fMaxY;
                }
                else if (batchTextFormatItem.m_enumVerticalAlign == Alignment.Far)
                {
                    deltaY = -fMinY;
                }

                // The result is the anchor plus the offsets, with no half-size shift as in the
                // unrotated path.
                return new PointFloat(batchTextFormatItem.m_pnLocation.X + deltaX, batchTextFormatItem.m_pnLocation.Y + deltaY);
            }
        }

        /// <summary>
        /// For each of the first iBarAmount groups, builds a pixel rectangle for every value and
        /// appends it to that value's xmipi lists gcdkn, gcdko and gcdkq. The stacking mode picks
        /// the layout. Overlap puts the bars side by side around dapti. Stack piles positive values
        /// up and negative values down from the base. StackStretchToSum scales each group so that
        /// its daptk total maps to the stack sum.
        /// </summary>
        private void UpdateBarRectangleInformationExport(AxisX axisX, float axisLocationX, float axisLocationY, AxisY axisY, int iTotalWidth, int iBarAmount, float fBaseLevelPixelPositionNew, List<ryeca> arrSortedBarValues)
        {
            RectangleRD rectBar = new RectangleRD();
            int iMaxBarThickness = 0;
            for (int i = 0; i < iBarAmount; i++)
            {
                ryeca barValues = arrSortedBarValues[i];
                int iValueAmount = barValues.dapth.Count;
                // In fit-width grouping the bar thickness is worked out from the first group only
                // and reused for all later groups. Example: total width 100, 3 values and spacing
                // 5 give (100 - 10) / 3 = 30, and daptj becomes 90.
                if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth && i == 0)
                {
                    iMaxBarThickness = (iTotalWidth - (iValueAmount - 1) * m_viewXY.m_barViewOptions.m_iBarSpacing) / iValueAmount;
                    barValues.daptj = iMaxBarThickness * iValueAmount;
                }

                // Overlap: iWidthUnselectedRect starts at the left edge of the row of bars, half
                // the bars-plus-gaps width before the centre dapti. For a reversed X axis it
                // starts at the right edge instead.
                if (m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.Overlap) //No stack
                {
                    int iWidthUnselectedRect;
                    if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
                    {
                        // Reversed fit-width starts one bar thickness inside the right edge, so
                        // the first bar covers the rightmost slot.
                        if (axisX.m_bReversed)
                            iWidthUnselectedRect = barValues.dapti + ((iValueAmount * iMaxBarThickness + (iValueAmount - 1) * m_viewXY.m_barViewOptions.m_iBarSpacing) / 2) - iMaxBarThickness;
                        else
                            iWidthUnselectedRect = barValues.dapti - ((iValueAmount * iMaxBarThickness + (iValueAmount - 1) * m_viewXY.m_barViewOptions.m_iBarSpacing) / 2);
                    }
                    else
                    {
                        if (axisX.m_bReversed)
                            iWidthUnselectedRect = barValues.dapti + ((barValues.daptj + (iValueAmount - 1) * m_viewXY.m_barViewOptions.m_iBarSpacing) / 2);
                        else
                            iWidthUnselectedRect = barValues.dapti - ((barValues.daptj + (iValueAmount - 1) * m_viewXY.m_barViewOptions.m_iBarSpacing) / 2);
                    }

                    // When the base is kept at the axis minimum, every bar in the group rises from
                    // the pixel of axisY.m_dMinimum. Otherwise each value is measured from the
                    // pixel of its own m_dBaseLevel.
                    float iCurrHeight = fBaseLevelPixelPositionNew;
                    //If "Keep Axis minimum location" is registered.
                    if (m_viewXY.m_barViewOptions.m_bBaseLevelKeepAxisAtMinimum)
                    {
                        iCurrHeight = axisY.kwhvo(axisY.m_dMinimum, axisLocationX, axisLocationY);
                    }
                    for (int j = 0; j < iValueAmount; j++)
                    {
                        //If "Keep Axis minimum location" is registered.
                        if (m_viewXY.m_barViewOptions.m_bBaseLevelKeepAxisAtMinimum)
                        {
                            fBaseLevelPixelPositionNew = iCurrHeight;
                        }
                        else
                        {
                            //If "Keep Axis minimum location" is NOT registered.
                            fBaseLevelPixelPositionNew = axisY.kwhvo(barValues.dapth[j].m_dBaseLevel, axisLocationX, axisLocationY);
                        }
                        // In overlap mode the bar top is the value added to its base level, unlike
                        // the stacked modes, which subtract the base level.
                        double barValueToBase = barValues.daptf[j].Value + barValues.dapth[j].m_dBaseLevel;
                        float fBarTopPixelPositionNew = axisY.kwhvo(barValueToBase, axisLocationX, axisLocationY);

                        //Calculate width
                        int iWidthBarUnselected;
                        if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
                        {
                            iWidthBarUnselected = iMaxBarThickness;
                        }
                        else
                        {
                            iWidthBarUnselected = barValues.dapth[j].m_iBarThickness;
                            if (axisX.m_bReversed)
                            {
                                iWidthUnselectedRect -= iWidthBarUnselected;
                            }
                        }

                        // Both sign branches use the smaller of the two pixel positions as the
                        // rectangle's start, minus half a pixel. When the top pixel is below the
                        // base pixel the height is the difference plus 1; otherwise it is the
                        // difference plus 1.5.
                        if (barValueToBase < 0)
                        {
                            float iTop;
                            float iHeightUnselectedRect;


                            if (fBarTopPixelPositionNew > fBaseLevelPixelPositionNew)
                            {
                                iTop = fBaseLevelPixelPositionNew - 0.5f;
                                iHeightUnselectedRect = fBarTopPixelPositionNew - fBaseLevelPixelPositionNew + 1.0f;
                            }
                            else
                            {
                                iTop = fBarTopPixelPositionNew - 0.5f;
                                iHeightUnselectedRect = fBaseLevelPixelPositionNew - fBarTopPixelPositionNew + 1.0f + 0.5f;
                            }

                            // A value of exactly zero gives a zero-height rectangle at the
                            // computed position.
                            if (barValues.daptf[j].Value == 0)
                            {
                                iHeightUnselectedRect = 0;
                            }
                            rectBar = new RectangleRD(iWidthUnselectedRect, iTop, iWidthBarUnselected, iHeightUnselectedRect);
                        }
                        else
                        {
                            float iBase;
                            float iHeightUnselectedRect;

                            if (fBarTopPixelPositionNew > fBaseLevelPixelPositionNew)
                            {
                                iBase = fBaseLevelPixelPositionNew - 0.5f;
                                iHeightUnselectedRect = fBarTopPixelPositionNew - fBaseLevelPixelPositionNew + 1.0f;
                            }
                            else
                            {
                                iBase = fBarTopPixelPositionNew - 0.5f;
                                iHeightUnselectedRect = fBaseLevelPixelPositionNew - fBarTopPixelPositionNew + 1.0f + 0.5f;
                            }

                            if (barValues.daptf[j].Value == 0)
                            {
                                iHeightUnselectedRect = 0;
                            }

                            rectBar = new RectangleRD(iWidthUnselectedRect, iBase, iWidthBarUnselected, iHeightUnselectedRect);
                        }
                        // The cursor moves on before the null check below, so skipping a value
                        // does not shift the bars after it. Reversed fit-width steps left by
                        // spacing plus thickness; reversed non-fit subtracts only the spacing
                        // here, because the thickness was taken off before the bar was placed.
                        if (axisX.m_bReversed)
                        {
                            iWidthUnselectedRect -= m_viewXY.m_barViewOptions.m_iBarSpacing;
                            if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
                                iWidthUnselectedRect -= iMaxBarThickness;
                        }
                        else
                        {
                            iWidthUnselectedRect += (m_viewXY.m_barViewOptions.m_iBarSpacing + iWidthBarUnselected);
                        }

                        // A value with no xmipi is not recorded. The values after it in this
                        // group still are.
                        if (barValues.dapth[j].xmipi == null) continue;
                        // The three lists grow together, so entry k in each one describes the same
                        // bar.
                        barValues.dapth[j].xmipi.gcdkn.Add(rectBar);
                        barValues.dapth[j].xmipi.gcdko.Add(barValueToBase);
                        barValues.dapth[j].xmipi.gcdkq.Add(barValues.daptg[j]);
                    }
                }
                else if (m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.Stack) //Stack
                {
                    // Stack: two pixel cursors start at the base pixel, truncated to a whole
                    // pixel. Positive values stack away from the base on one side and negative
                    // values on the other. Each new bar is measured from the running total, not
                    // from its own value.
                    float fTopPositive = (int)fBaseLevelPixelPositionNew;
                    double dAccumulatedPositive = 0;
                    float fBottomNegative = (int)fBaseLevelPixelPositionNew;
                    double dAccumulatedNegative = 0;
                    for (int j = 0; j < iValueAmount; j++)
                    {

                        float iUnselectedLeft;
                        int iWidthUnselectedRect;
                        if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
                        {
                            iUnselectedLeft = barValues.dapti - iTotalWidth / 2f;
                            if (axisX.m_bReversed) iUnselectedLeft--;
                            iWidthUnselectedRect = iTotalWidth;
                        }
                        else
                        {
                            if (axisX.m_bReversed)
                            {
                                iUnselectedLeft = barValues.dapti - (int)(barValues.dapth[j].m_iBarThickness / 2.0f - 1);
                            }
                            else
                            {
                                iUnselectedLeft = barValues.dapti - (int)(barValues.dapth[j].m_iBarThickness / 2f);
                            }
                            iWidthUnselectedRect = barValues.dapth[j].m_iBarThickness;
                        }
                        // The stacked height is the value minus its base level; that difference,
                        // not the raw value, is what gets accumulated and recorded.
                        double dValue = barValues.daptf[j].Value - barValues.dapth[j].m_dBaseLevel;
                        if (dValue < 0)
                        {
                            dAccumulatedNegative += dValue;
                            float iUnselectedBottom;
                            int iHeightUnselectedRect;
                            if (!axisY.m_bReversed)
                            {
                                iUnselectedBottom = fBottomNegative;
                                iHeightUnselectedRect = (int)(axisY.kwhvo(dAccumulatedNegative, axisLocationX, axisLocationY) - iUnselectedBottom + 1);
                                fBottomNegative += iHeightUnselectedRect;
                            }
                            else
                            {
                                iUnselectedBottom = (int)axisY.kwhvo(dAccumulatedNegative, axisLocationX, axisLocationY);
                                iHeightUnselectedRect = (int)(fBottomNegative - iUnselectedBottom + 1);
                                fBottomNegative -= iHeightUnselectedRect;
                            }
                            rectBar = new RectangleRD(iUnselectedLeft, iUnselectedBottom, iWidthUnselectedRect, iHeightUnselectedRect);
                        }
                        else
                        {
                            dAccumulatedPositive += dValue;
                            float iUnselectedBottom;
                            int iHeightUnselectedRect;
                            // Example with Y not reversed: base pixel 300 and a first value of 10
                            // that maps to pixel 250 give bottom 249.5, height (int)(300 - 249.5 +
                            // 1) = 51 and cursor 249. A second 10, with the total 20 at pixel 200,
                            // gives bottom 199.5, height 50 and cursor 199.
                            if (!axisY.m_bReversed)
                            {
                                iUnselectedBottom = axisY.kwhvo(dAccumulatedPositive, axisLocationX, axisLocationY) - 0.5f;
                                iHeightUnselectedRect = (int)(fTopPositive - iUnselectedBottom + 1);
                                fTopPositive -= iHeightUnselectedRect;
                            }
                            else
                            {
                                iUnselectedBottom = fTopPositive;
                                iHeightUnselectedRect = (int)(axisY.kwhvo(dAccumulatedPositive, axisLocationX, axisLocationY) - iUnselectedBottom + 1);
                                fTopPositive += iHeightUnselectedRect;
                            }
                            rectBar = new RectangleRD(iUnselectedLeft, iUnselectedBottom, iWidthUnselectedRect, iHeightUnselectedRect);
                        }

                        barValues.dapth[j].xmipi.gcdkn.Add(rectBar);
                        barValues.dapth[j].xmipi.gcdko.Add(dValue);
                        barValues.dapth[j].xmipi.gcdkq.Add(barValues.daptg[j]);
                    }
                }
                else if (m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.StackStretchToSum) //Stack stretch to sum
                {
                    // StackStretchToSum: the cursor starts one pixel past the base, truncated, and
                    // steps back by one for a reversed Y axis. Heights use absolute differences
                    // from the base level, so negative values also stack in the same direction.
                    float iCurrPos = (int)(fBaseLevelPixelPositionNew + 1.0f);
                    if (axisY.m_bReversed) iCurrPos--;

                    double dValueCurPos = 0;
                    double dValue = 0;
                    for (int j = 0; j < iValueAmount; j++)
                    {
                        float iUnselectedLeft;
                        int iWidthUnselectedRect;
                        if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
                        {
                            iUnselectedLeft = barValues.dapti - (int)(iTotalWidth / 2f);
                            if (axisX.m_bReversed) iUnselectedLeft--;
                            iWidthUnselectedRect = iTotalWidth;
                        }
                        else
                        {
                            if (axisX.m_bReversed)
                            {
                                iUnselectedLeft = barValues.dapti - (int)((barValues.dapth[j].m_iBarThickness) / 2.0f - 1);
                            }
                            else
                            {
                                iUnselectedLeft = barValues.dapti - (int)((barValues.dapth[j].m_iBarThickness) / 2.0f);
                            }
                            iWidthUnselectedRect = barValues.dapth[j].m_iBarThickness;
                        }
                        double dRectHeigth = barValues.daptf[j].Value - barValues.dapth[j].m_dBaseLevel;
                        if (dRectHeigth < 0) dRectHeigth = -dRectHeigth;
                        dValue += dRectHeigth;
                        // If daptk is zero or smaller than Double.Epsilon, every value maps to
                        // position 0 and the scaling division is skipped.
                        if (barValues.daptk <= Double.Epsilon)
                        {
                            dValueCurPos = 0;
                        }
                        else
                        {
                            // Example: differences 30 and 70, daptk 100 and m_dStackSum 100 give
                            // running positions 30 and then 100.
                            dValueCurPos = dValue * m_viewXY.m_barViewOptions.m_dStackSum / barValues.daptk;
                        }
                        float iUnselectedBottom;
                        int iHeightUnselectedRect;
                        if (!axisY.m_bReversed)
                        {
                            iUnselectedBottom = (int)(axisY.kwhvo(dValueCurPos, axisLocationX, axisLocationY) + 0.5f);
                            iHeightUnselectedRect = (int)(iCurrPos - iUnselectedBottom + 1);
                            iCurrPos -= iHeightUnselectedRect;
                        }
                        else
                        {
                            iUnselectedBottom = iCurrPos;
                            iHeightUnselectedRect = (int)(axisY.kwhvo(dValueCurPos, axisLocationX, axisLocationY) - iUnselectedBottom + 1.5f);
                            iCurrPos += iHeightUnselectedRect;
                        }
                        rectBar = new RectangleRD(iUnselectedLeft, iUnselectedBottom, iWidthUnselectedRect, iHeightUnselectedRect);
                        barValues.dapth[j].xmipi.gcdkn.Add(rectBar);
                        barValues.dapth[j].xmipi.gcdko.Add(dRectHeigth);
                        barValues.dapth[j].xmipi.gcdkq.Add(barValues.daptg[j]);
                    }
                }
            }
        }

        /// <summary>
        /// Sets dapti, the centre pixel, for the first iBarWidthPossible groups according to the
        /// grouping mode, and returns the group width. It returns -1 for ByLocation, or when there
        /// are no groups in either index mode. A non-null zoom replaces the right edge and, in
        /// ByLocation, the value-to-pixel mapping.
        /// </summary>
        private int CalculateBarGroupLocationReturnGroupWidthWithZoom(AxisX axisX, int iBarWidthPossible, List<ryeca> arrSortedBarValues, ryecr zoom = null)
        {
            int iGroupWidth = -1;

            // Right edge of the plot, used as the starting point when the X axis is reversed.
            int iRight = rdxkc - m_viewXY.m_iMarginRight;

            if (zoom != null)
            {
                iRight = (int)zoom.cunxg.Right;
            }

            //By location
            if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByLocation)
            {
                // Sorts the caller's whole list in place with csmga before positions are assigned,
                // so the list order changes for later users.
                Comparison<ryeca> csExComp = this.csmga;
                arrSortedBarValues.Sort(csExComp);
                if (zoom != null)
                {
                    // With a zoom, each group's X value dapte is mapped into the zoom rectangle
                    // cunxg using the zoom's cunxb and cunxc values and the axis's ywtpm range.
                    // Without a zoom it is mapped through fpfkv. Both results are rounded to whole
                    // pixels.
                    double dZoomRangeAccurate = axisX.xmjoo.ywtpm.uelrp;
                    for (int i = 0; i < iBarWidthPossible; i++)
                    {
                        arrSortedBarValues[i].dapti = MathRoutines.RoundToInt(axisX.fpfkw(zoom.cunxb, axisX.dcfeu(zoom.cunxb), axisX.dcfeu(zoom.cunxc), arrSortedBarValues[i].dapte, dZoomRangeAccurate, zoom.cunxg.Width, zoom.cunxg.Left, zoom.cunxg.Right));
                    }
                }
                else
                {
                    for (int i = 0; i < iBarWidthPossible; i++)
                    {
                        arrSortedBarValues[i].dapti = MathRoutines.RoundToInt(axisX.fpfkv(arrSortedBarValues[i].dapte, false, null));
                    }
                }
            }
            else if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndex) //By index
            {
                if (iBarWidthPossible > 0)
                {
                    // Equal slots across the plot, with each centre in the middle of its slot.
                    // Example: rdxkc 1000, margins 50 and 50, and 4 groups give width 225 and
                    // centres 162, 387, 612 and 837.
                    iGroupWidth = (rdxkc - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight) / iBarWidthPossible;
                    for (int i = 0; i < iBarWidthPossible; i++)
                    {
                        if (axisX.m_bReversed)
                            arrSortedBarValues[i].dapti = iRight - (i * iGroupWidth) - (iGroupWidth / 2);
                        else
                            arrSortedBarValues[i].dapti = m_viewXY.m_iMarginLeft + (i * iGroupWidth) + (iGroupWidth / 2);
                    }
                }
            }
            else if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth && iBarWidthPossible > 0)
            {
                // The fit width takes the gaps between groups and both side margins out of the
                // plot width, then subtracts 1 per group. Example: rdxkc 1000, margins 50 and 50,
                // group distance 10, side margin 20 and 3 groups give (900 - 20 - 40) / 3 - 1 =
                // 279.
                iGroupWidth = (rdxkc - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight
                    - (m_viewXY.m_barViewOptions.m_iIndexGroupingFitGroupDistance * (iBarWidthPossible - 1))
                    - (m_viewXY.m_barViewOptions.m_iIndexGroupFitSideMargins * 2)) / iBarWidthPossible - 1;
                int iX = m_viewXY.m_iMarginLeft + m_viewXY.m_barViewOptions.m_iIndexGroupFitSideMargins;
                if (axisX.m_bReversed)
                {
                    iX = iRight - m_viewXY.m_barViewOptions.m_iIndexGroupFitSideMargins;
                }
                for (int i = 0; i < iBarWidthPossible; i++)
                {
                    if (axisX.m_bReversed)
                    {
                        arrSortedBarValues[i].dapti = iX - (iGroupWidth / 2);
                        // Each step covers one group width, one gap and the extra pixel.
                        // Continuing the example, the centres are 209, 499 and 789, and the last
                        // group ends at 929, just inside the right limit of 930.
                        iX -= (iGroupWidth + m_viewXY.m_barViewOptions.m_iIndexGroupingFitGroupDistance + 1);
                    }
                    else
                    {
                        arrSortedBarValues[i].dapti = iX + (iGroupWidth / 2);
                        iX += (iGroupWidth + m_viewXY.m_barViewOptions.m_iIndexGroupingFitGroupDistance + 1);
                    }
                }
            }
            // Callers get -1 when no width was computed, which is the case for ByLocation and for
            // an empty index grouping.
            return iGroupWidth;
        }
        #endregion
    }
}

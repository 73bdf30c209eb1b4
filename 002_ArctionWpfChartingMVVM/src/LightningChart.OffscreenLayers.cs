/*
 * Builds GPU draw data for high-low and area series, and redirects the rendering engine into
 * offscreen textures for persistent series layers. AddHighLowPointsJob handles one series for one
 * pass: HighOrLow 0 is the top pass, and 1 is the bottom pass. It decides whether the fill, line
 * and point-shape draw data must be rebuilt, gets column and shape coordinates from the series,
 * turns them into DrawData through m_rd, and appends the results to the series' lists. When
 * nothing is rebuilt, it only records how far the view scrolled in pixels. OffscreenRenderingOn
 * saves the clip rectangle into rdxsg, clears the clip, and hands the layer to the matching layer
 * routine; each routine records the render target that was active before switching drawing into
 * its own texture.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.SeriesXY;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Chart control.
    /// </summary>
	public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, System.IDisposable
	{
        /// <summary>
        /// Top-pass results go into the per-slice lists at index i0 (m_highFill, m_lowLine,
        /// m_highShape and so on), and bottom-pass results go into the *Bottom lists. Unless the
        /// method returns early, it always ends by writing m_stat.VisibleXMin, m_bPlotWidthChanged,
        /// m_previous and m_previous2, so the next call measures scrolling from this call's xMin.
        /// </summary>
        void AddHighLowPointsJob(HighLowSeriesBase series, int HighOrLow, double xMin, double xMax, double plotWidth, int plotWwidthPixels)
        {
            // The series must belong to this view before its axis indexes are checked against this
            // view's axis lists.
            if (!series.IsAssignedToXY(m_viewXY)) series.AssignTo(m_viewXY);

            // Invalid axis indexes?.
            if (!m_viewXY.IsValidXAxisIndex(series)) throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "XAxisIndex", false);
            // The X index is checked first, so a series with both indexes invalid reports
            // XAxisIndex in the exception.
            if (!m_viewXY.IsValidYAxisIndex(series)) throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "YAxisIndex", false);

            // i is the series' Y axis position in the view's list, or -1 when the list is null or
            // does not contain the axis.
            int i = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.IndexOf(series.m_axisY) : -1;
            YAxesLayout YAxesLayout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null) YAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
            // With a Layered layout, which is also the default when the view has no axis layout, i
            // is forced to 0 and the return below cannot fire. In other layouts, a Y axis missing
            // from the list ends the job with no draw data changed.
            if (YAxesLayout == YAxesLayout.Layered) i = 0;
            if (i < 0)
                return;

            bool bAntialias = series.m_bAntialias;
            LineAntialias lineAntialiasHigh = series.m_lineStyle.m_enumAntiAliasing;
            LineAntialias lineAntialiasLow = lineAntialiasHigh;
            // The low line falls back to the high line's antialiasing when the series has no
            // separate low line style.
            if (series.m_lineStyleLow != null) lineAntialiasLow = series.m_lineStyleLow.m_enumAntiAliasing;

            AxisX axisx = series.m_axisX;
            if (axisx == null)
            {
                // The X axis is resolved lazily from m_iAssignXAxisIndex and cached back into
                // series.m_axisX. An index at or beyond the axis count, or a missing axis list,
                // leaves axisx null, and the next check returns.
                if (series.m_iAssignXAxisIndex < (m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes.Count : 0)) axisx = series.m_axisX = m_viewXY.m_listXAxes[series.m_iAssignXAxisIndex];
            }
            if (axisx == null || series.m_axisY == null) return;

            // Are the axes assigned to the series missing?
            series.m_bSeriesAxesMissing = false;
            // The flag is reset and then passed by ref so the series can set it. When it comes
            // back true, the method returns before any draw data or scroll state is touched.
            series.UpdateSeriesAxesMissingFlag(ref series.m_bSeriesAxesMissing);
            if (series.m_bSeriesAxesMissing) return;

            // Check which part of data we need to update.
            bool bDrawDataTopNeedsUpdate = false;
            bool bDrawDataBottomNeedsUpdate = false;
            bool bScaleChanged = false;
            // series.m_axisX is the same axis as axisx at this point, because the null case was
            // resolved above.
            bool bXScaleInverted = series.m_axisX.m_bReversed;

            if (axisx.forRenderingTargetMyAxis(HighOrLow))
            {
                // Only on the top pass: when the axis reports that it targets this pass and holds
                // point-count data with a non-negative LongestSeriesIndex, the change flag is
                // forced so the top draw data is rebuilt.
                if ((axisx.PointCount != null) && (axisx.PointCount.Count > 0) && (HighOrLow == 0) && (0 <= axisx.LongestSeriesIndex)) series.m_aHasPointsChangedSinceLastDrawdataUpdate[HighOrLow] = true;
            }

            // The per-pass change flag is indexed by HighOrLow, so a change marks only the top or
            // only the bottom data for rebuild.
            if (series.m_aHasPointsChangedSinceLastDrawdataUpdate[HighOrLow])
            {
                if (HighOrLow == 0) bDrawDataTopNeedsUpdate = true;
                else bDrawDataBottomNeedsUpdate = true;
            }
            // && binds tighter than ||, so both alternatives require a scale change. Example:
            // m_iListSizePV 10 and visible start 3 gives 9 > 3, so any scale change rebuilds the
            // top data, even if xMax has not moved.
            if (series.m_iListSizePV - 1 > series.m_iVisibleDrawDataStart && axisx.m_bScaleChanged || series.m_dPrevXMax != xMax && axisx.m_bScaleChanged)
            {
                bDrawDataTopNeedsUpdate = true;
                bScaleChanged = true;
            }

            // previous is the horizontal scroll shift in pixels. It stays 0 unless one of the
            // branches below computes it, and it is finally stored into both m_previous and
            // m_previous2.
            float previous = 0;
            bool bXChanged = false;
            float drawDataCountInSinglePlotWidth = series.m_fDrawDataCountInSinglePlotWidth;
            bool bXMinChanged = false;
            
			// Rebuild branch. The else branch further down only tracks the scroll shift for data
			// that stays in place.
			if (bDrawDataTopNeedsUpdate || bDrawDataBottomNeedsUpdate)
			{
				// DrawData needs to be updated.
				int i0 = series.GetDrawDataIndex();
				// sliceLength is passed to UpdateYBounds. It becomes 2 only on a bottom pass whose
				// m_highFillBottom list is still empty; every other path keeps 1.
				int sliceLength = 1;
                if (HighOrLow == 0 && series.m_highFill[i0].sliceBoundaries.Count == 0 && !series.m_bContinuousOverScaleBreak) sliceLength = 1;
                else if (HighOrLow == 1 && series.m_highFillBottom.Count == 0) sliceLength = 2;
                
				// Where scrolling, draw data must be adjusted.
				double previousMin = series.m_dPrevVisibleXMin;
				// These stored values are read before UpdateYBounds runs, and the scroll shift
				// below is computed from them.
				float previous2 = series.m_fPreviousVisibleXMount;
				var xOldStart = series.m_iVisibleDrawDataStart;
				bool bStartChanged = false;

				// UpdateYBounds returns one result per slice and can move m_iVisibleDrawDataStart,
				// so comparing against xOldStart shows whether the visible window's first index
				// changed.
				List<HighLowSeriesBase.YBoundCalcResultItem2> items = series.UpdateYBounds(xMin, xMax, rdxkc, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, HighOrLow, plotWidth, sliceLength, drawDataCountInSinglePlotWidth);
				bStartChanged = xOldStart != series.m_iVisibleDrawDataStart;

				bool bDrawDataDirty = series.IsDataDirty();
                // double.MinValue marks "no previous visible minimum", so no shift is computed on
                // the first update. Example: previousMin maps to 120 px and previous2 is 100,
                // which gives a shift of 20 px.
                if (axisx.m_bScaleChanged && previousMin != double.MinValue)
				{
					previous = axisx.PositionToCoordinate(previousMin, false, null) - previous2;
					if (series.m_bScrollModeShiftPixelRounding) previous = SnapXScrollAmount(series, previous);
					// Setting this stops the point-shape section from computing the shift a second
					// time from its own stored values.
					bXMinChanged = true;
				}                

				// A null or empty result skips both the fill/line rebuild and the whole
				// point-shape section.
				if (items != null && 0 < items.Count)
				{
					for (int j = 0; j < items.Count; j++)
					{
						HighLowSeriesBase.YBoundCalcResultItem2 calcResult2 = items[j];
						DrawColumnForArea[] dca = calcResult2.dca;
						int adjustAtBottomEdge = 0;
						// adjustAtBottomEdge is passed to MakeLineDrawData. It is 1 only when the
						// slice has no implicit baseline, the visible start is past 0, and the
						// axis does not target this pass.
						if (calcResult2.ImplicitBaseLine) adjustAtBottomEdge = 0;
                        else if (series.m_iVisibleDrawDataStart > 0 && !axisx.forRenderingTargetMyAxis(HighOrLow)) adjustAtBottomEdge = 1;

						// && binds tighter than ||: the slice is rebuilt when the start moved or
						// the scale changed, or when the data is dirty and also invalidated.
						if (bStartChanged || bScaleChanged || bDrawDataDirty && series.m_bDrawDataInvalidated)
						{
							// Update DrawData.
							if (dca != null)
							{
								// One call fills both ref outputs: drawData for the high fill and
								// drawData2 for the reverse/low fill. Clipping applies when either
								// the high or the low clip flag is set.
								m_rd.MakeHighLowAreaStencilDrawData(ref series.drawData, dca, series.m_fillRD, series.m_fillReverseRD, bXScaleInverted, series.m_bClipFillArea || series.m_bClipFillAreaLow, series.m_fill.m_patternImage, series.m_fillReverse.m_patternImage, ref series.drawData2);

								if (HighOrLow == 0)
								{
                                    // On the top pass, the fill is appended to slice i0 without a
                                    // null check. The bottom pass below skips null results.
                                    series.m_highFill[i0].AddDrawData(series.drawData);
                                    series.m_lowFill[i0].AddDrawData(series.drawData2);
								}
								else
								{
									if (series.drawData != null) series.m_highFillBottom.Add(series.drawData);
									if (series.drawData2 != null) series.m_lowFillBottom.Add(series.drawData2);
								}
								// Clearing the fields leaves the new DrawData referenced only by
								// the lists, and makes the next MakeHighLowAreaStencilDrawData
								// call start from null refs.
								series.drawData = null;
								series.drawData2 = null;

								// Line.
                                if (series.m_bLineVisible || series.m_bLineVisibleLow)
								{
									// line and lineLow choose which of the two lines
									// MakeLineDrawData produces.
									bool line = series.m_bLineVisible;
									bool lineLow = series.m_bLineVisibleLow;
                                    if (series.IsHighlighted())
									{
										// Series is highlighted. Use temporary highlight style to draw the line.
                                        series.m_bHighlightedFlag = true;
										// Create temporary style for highlight.
                                        LineStyle lstyle = new LineStyle(null);
                                        // The highlight style widens the line by 2 and copies the
                                        // pattern, scale, mitering and antialiasing. Only width
                                        // and colour differ from the normal style.
                                        lstyle.m_dWidth = series.m_lineStyle.m_dWidth + 2;
                                        lstyle.m_enumPattern = series.m_lineStyle.m_enumPattern;
                                        lstyle.m_iPatternScale = series.m_lineStyle.m_iPatternScale;
                                        lstyle.m_lineJointMitering = series.m_lineStyle.m_lineJointMitering;
                                        lstyle.m_enumAntiAliasing = series.m_lineStyle.m_enumAntiAliasing;

										LineStyle lstyleLow = null;
                                        if (series.m_lineStyleLow != null)
										{
                                            lstyleLow = new LineStyle(null);
                                            lstyleLow.m_dWidth = series.m_lineStyleLow.m_dWidth + 2;
                                            lstyleLow.m_enumPattern = series.m_lineStyleLow.m_enumPattern;
                                            lstyleLow.m_iPatternScale = series.m_lineStyleLow.m_iPatternScale;
                                            lstyleLow.m_lineJointMitering = series.m_lineStyleLow.m_lineJointMitering;
                                            lstyleLow.m_enumAntiAliasing = series.m_lineStyleLow.m_enumAntiAliasing;
										}	
                                        if (series.m_mouseHighlight == Highlight.Blink)
										{
											// Series highlighted regularly, with style Blink. Render a specially colored line.
											rdxjz++;
                                            // Blink mixes the line colour 50% toward rdxjh after
                                            // incrementing rdxjz. The other highlight mode mixes
                                            // 50% toward white.
                                            lstyle.m_color = series.m_lineStyle.m_color.CalculateGradient(rdxjh, 50d);
                                            if (lstyleLow != null) lstyleLow.m_color = series.m_lineStyleLow.m_color.CalculateGradient(rdxjh, 50d);
										}
										else
										{
                                            lstyle.m_color = series.m_lineStyle.m_color.CalculateGradient(ExtensionsClass.ToColorRD(DefaultColors.White), 50d);
                                            if (lstyleLow != null) lstyleLow.m_color = series.m_lineStyleLow.m_color.CalculateGradient(ExtensionsClass.ToColorRD(DefaultColors.White), 50d);
										}

										// Get line drawdata for the highlighted line.
										List<DrawData> listHL;
										// MakeLineDrawData takes the low-line parameters first and
										// the high-line parameters second. Without a low style,
										// the low line is disabled with placeholder arguments
										// (width 1, Undefined pattern, colour 0). Result index 0
										// goes to the high line lists and index 1 to the low line
										// lists.
										if (lstyleLow != null)
											listHL = m_rd.MakeLineDrawData(dca, lineLow, line, bDrawDataDirty, (float)lstyleLow.m_dWidth, lstyleLow.m_enumPattern, lstyleLow.m_iPatternScale, lstyleLow.m_enumAntiAliasing, lstyleLow.m_lineJointMitering, lstyleLow.m_color.ToArgb(), (float)lstyle.m_dWidth, lstyle.m_enumPattern, lstyle.m_iPatternScale, lstyle.m_enumAntiAliasing, lstyle.m_lineJointMitering, lstyle.m_color.ToArgb(), adjustAtBottomEdge);
										else
											listHL = m_rd.MakeLineDrawData(dca, false, line, bDrawDataDirty, 1f, LinePattern.Undefined, 1, LineAntialias.None, LineJointMitering.Auto, 0, (float)lstyle.m_dWidth, lstyle.m_enumPattern, lstyle.m_iPatternScale, lstyle.m_enumAntiAliasing, lstyle.m_lineJointMitering, lstyle.m_color.ToArgb(), adjustAtBottomEdge);
										// The temporary styles can be disposed here because their
										// colours and widths have already been passed by value to
										// MakeLineDrawData.
										if (lstyle != null) lstyle.Dispose();
										if (lstyleLow != null) lstyleLow.Dispose();

										if (HighOrLow == 0)
										{
											if (listHL[0] != null) series.m_highLine[i0].AddDrawData(listHL[0]);
											if (listHL[1] != null) series.m_lowLine[i0].AddDrawData(listHL[1]);
										}
										else
										{
											if (listHL[0] != null) series.m_highLineBottom.Add(listHL[0]);
											if (listHL[1] != null) series.m_lowLineBottom.Add(listHL[1]);
										}
									}
									else
									{
                                        // The flag records that the line was built in normal
                                        // style, so a later highlight state can be compared
                                        // against it.
                                        series.m_bHighlightedFlag = false;
										// Series is not highlighted. Use regular color to draw the line.
										// Get line drawdata.
										List<DrawData> listLines;
                                        // Same low/high argument layout as the highlighted case,
                                        // but using the series' own styles and colours unchanged.
                                        if (series.m_lineStyleLow != null)
                                            listLines = m_rd.MakeLineDrawData(dca, lineLow, line, bDrawDataDirty, (float)series.m_lineStyleLow.m_dWidth, series.m_lineStyleLow.m_enumPattern, series.m_lineStyleLow.m_iPatternScale, series.m_lineStyleLow.m_enumAntiAliasing, series.m_lineStyleLow.m_lineJointMitering, series.m_lineStyleLow.m_color.ToArgb(), (float)series.m_lineStyle.m_dWidth, series.m_lineStyle.m_enumPattern, series.m_lineStyle.m_iPatternScale, series.m_lineStyle.m_enumAntiAliasing, series.m_lineStyle.m_lineJointMitering, series.m_lineStyle.m_color.ToArgb(), adjustAtBottomEdge);
                                        else
                                            listLines = m_rd.MakeLineDrawData(dca, false, line, bDrawDataDirty, 1f, LinePattern.Undefined, 1, LineAntialias.None, LineJointMitering.Auto, 0, (float)series.m_lineStyle.m_dWidth, series.m_lineStyle.m_enumPattern, series.m_lineStyle.m_iPatternScale, series.m_lineStyle.m_enumAntiAliasing, series.m_lineStyle.m_lineJointMitering, series.m_lineStyle.m_color.ToArgb(), adjustAtBottomEdge);
										if (HighOrLow == 0)
										{
											if (listLines[0] != null) series.m_highLine[i0].AddDrawData(listLines[0]);
											if (listLines[1] != null) series.m_lowLine[i0].AddDrawData(listLines[1]);
										}
										else
										{
											if (listLines[0] != null) series.m_highLineBottom.Add(listLines[0]);
											if (listLines[1] != null) series.m_lowLineBottom.Add(listLines[1]);
										}
									}
								}                                
                            }
                        }
                        else if (axisx.m_bScaleChanged)
							series.m_fPreviousVisibleXMount = previous2;
                    }
                   
                    // Point shapes are handled only when at least one side is visible and at least
                    // one point style exists. Each side is filtered again below.
                    if ((series.m_bPointsVisibleHigh || series.m_bPointsVisibleLow) && (series.m_pointStyleHigh != null || series.m_pointStyleLow != null))
                    {
                        double xdif2 = series.m_dPrevVisibleXMin2;
                        float previous3 = series.m_fPreviousVisibleXMount2;
                        // The shape pass keeps its own previous minimum, pixel offset and list
                        // size, separate from the fill pass.
                        int previousListSizePV = series.m_iListSizePV2;
						// This value is passed to UpdatePointShapesArea. It becomes 1 only on a
						// bottom pass with no recorded bottom start entries; otherwise it stays 0.
						int previousVisibleDrawDataStart = 0;

						if (HighOrLow == 0)
						{
							if (0 < series.m_prevVisibleDrawDataStart.Count && series.m_prevVisibleDrawDataStart[i0].sliceBoundaries.Count == 0) previousVisibleDrawDataStart = 0;
						}
						else
						{
							if (series.m_prevVisibleDrawDataStartBottom.Count == 0) previousVisibleDrawDataStart = 1;
						}

                        PointFloat[] shapeCoordinatesLow = null;
                        int[] colors;
                        // Returns the high shape coordinates directly, the low coordinates through
                        // shapeCoordinatesLow, and per-point colours through colors.
                        PointFloat[] shapeCoordinatesHigh = series.UpdatePointShapesArea(xMin, xMax, rdxkc, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, HighOrLow, plotWidth, previousVisibleDrawDataStart, out shapeCoordinatesLow, drawDataCountInSinglePlotWidth, out colors);
                        // A change in m_iListSizePV2 across the call means the number of shape
                        // points changed, which forces new shape draw data.
                        bool pointCountChanged = series.m_iListSizePV2 != previousListSizePV;
                        if (pointCountChanged || series.m_bDrawDataInvalidated)
                        {
                            // The shift is computed here only if the fill section did not compute
                            // it, and only when the axis scrolls.
                            if (axisx.m_bScaleChanged && previousMin != double.MinValue && !bXMinChanged && axisx.m_enumScrollMode == XAxisScrollMode.Scrolling)
                            {
								previous = axisx.PositionToCoordinate(xdif2, false, null) - previous3;
                                if (series.m_bScrollModeShiftPixelRounding) previous = SnapXScrollAmount(series, previous);
                            }
                            if (shapeCoordinatesHigh != null)
                            {
                                if (series.m_bPointsVisibleHigh && series.m_pointStyleHigh != null && series.m_pointStyleHigh.m_enumShape == Shape.Bitmap)
                                {
                                    // Bitmap shapes need a texture. It is created when the index
                                    // is negative or the texture was disposed, and reused
                                    // otherwise.
                                    if (series.m_pointStyleHigh.m_textureIndex < 0 || m_rd.IsTextureDisposed(series.m_pointStyleHigh.m_textureIndex)) series.m_pointStyleHigh.m_textureIndex = m_rd.CreateTexture(series.m_pointStyleHigh.m_textureBitmap, series.m_pointStyleHigh.m_iBitmapAlphaLevel);
                                }
                                if (series.m_bPointsVisibleLow && series.m_pointStyleLow != null && series.m_pointStyleLow.m_enumShape == Shape.Bitmap)
                                {
                                    if (series.m_pointStyleLow.m_textureIndex < 0 || m_rd.IsTextureDisposed(series.m_pointStyleLow.m_textureIndex)) series.m_pointStyleLow.m_textureIndex = m_rd.CreateTexture(series.m_pointStyleLow.m_textureBitmap, series.m_pointStyleLow.m_iBitmapAlphaLevel);
                                }
                                PointColoringTarget perPointColoring = PointColoringTarget.None;
                                if (series != null)
                                {
                                    // The direct cast requires every series reaching this point to
                                    // implement IPerPointColoredSeries. PointColoringTaget decides
                                    // whether colors is applied per point.
                                    perPointColoring = ((IPerPointColoredSeries)series).PointColoringTaget;
                                }
                                // Area series never draw low points. For other series, the low
                                // style is used only when low points are visible.
                                PointShapeStyle point = series.m_bPointsVisibleLow ? (series is AreaSeries ? null : series.m_pointStyleLow) : null;
                                PointShapeStyle pointHigh = series.m_bPointsVisibleHigh ? series.m_pointStyleHigh : null;
                                if (series.IsHighlighted())
                                {
                                    int[] highlightColorsHigh = null;
                                    int[] highlightColorsLow = null;
                                    // Series is highlighted (mouse tooltip inside the chart area). Draw point shapes in highlight style.
                                    series.m_bHighlightedFlag = true;
                                    // The highlight mix colour is white, or rdxjh for Blink after
                                    // incrementing rdxjz.
                                    int highlightColorArgb = ExtensionsClass.ToArgb(DefaultColors.White);
                                    if (series.m_mouseHighlight == Highlight.Blink)
                                    {
                                        rdxjz++;
                                        highlightColorArgb = rdxjh.ToArgb();
                                    }
                                    // Create temporary highlight colored styles.
									PointShapeStyle pointHighHighlight = null;

                                    if (pointHigh != null)
                                    {
                                        // The temporary highlight style mixes the fill, low and
                                        // border colours 50% toward the highlight colour and grows
                                        // width and height by 2. Border width, angle and thickness
                                        // are kept, and the bitmap is passed as null and shared
                                        // below.
                                        pointHighHighlight = new PointShapeStyle(null, pointHigh.m_enumShape, ExtensionsClass.ToColor(pointHigh.m_highColor.CalculateGradient((ColorRD)highlightColorArgb, 50d)), ExtensionsClass.ToColor(pointHigh.m_lowColor.CalculateGradient((ColorRD)highlightColorArgb, 50d)), ExtensionsClass.ToColor(pointHigh.m_borderColor.CalculateGradient((ColorRD)highlightColorArgb, 50d)), pointHigh.BorderColor, pointHigh.m_dWidth + 2, pointHigh.m_dHeight + 2, pointHigh.m_dBorderWidth, pointHigh.m_dAngle, pointHigh.m_dBodyThickness, pointHigh.m_enumGradientFill, pointHigh.m_enumLinearGradientDirection, (BitmapFrame)null);
										// highlightColorsHigh is the same array object as colors,
										// so the gradient below rewrites the colours returned by
										// UpdatePointShapesArea in place.
										highlightColorsHigh = colors;
                                        if (perPointColoring != PointColoringTarget.None)
                                        {
                                            int highlightColorArgbFinal = highlightColorArgb;
                                            // Above 100000 entries the gradient runs with
                                            // Parallel.For. Each iteration writes only its own
                                            // index, so no locking is needed.
                                            if (100000 < colors.Length) System.Threading.Tasks.Parallel.For(0, colors.Length, ParallelSettings.Options, (ii) =>
                                            {
                                                highlightColorsHigh[ii] = ExtensionsClass.CalculateGradient(highlightColorsHigh[ii], highlightColorArgbFinal, 50d);
                                            });
                                            else for (int ii = 0; ii < colors.Length; ii++)
                                                {
                                                    highlightColorsHigh[ii] = ExtensionsClass.CalculateGradient(highlightColorsHigh[ii], highlightColorArgbFinal, 50d);
                                                }
                                        }
										// The bitmap and texture index are borrowed from
										// pointHigh. The temporary style is disposed after
										// drawing, while pointHigh keeps using the same image and
										// texture.
										pointHighHighlight.m_bOwnsBitmapImage = false;
                                        pointHighHighlight.m_bitmapImage = pointHigh.m_bitmapImage;
                                        pointHighHighlight.m_bitmapImageRatio = pointHigh.m_bitmapImageRatio;
                                        pointHighHighlight.m_bitmapInverseRatio = pointHigh.m_bitmapInverseRatio;
                                        pointHighHighlight.m_textureIndex = pointHigh.m_textureIndex;
                                        pointHighHighlight.m_bitmapColor = pointHigh.m_bitmapColor.CalculateGradient((ColorRD)highlightColorArgb, 50d);
                                    }

									// highlightColorsLow also refers to the colors array, the same
									// array as highlightColorsHigh when the high style was set up
									// above.
									highlightColorsLow = colors;
                                    PointShapeStyle pointHighlight = null;
                                    if (point != null)
                                    {
                                        // Same highlight construction as for the high style, with
                                        // the dimensions cast to float.
                                        pointHighlight = new PointShapeStyle(null, point.m_enumShape, ExtensionsClass.ToColor(point.m_highColor.CalculateGradient((ColorRD)highlightColorArgb, 50d)), ExtensionsClass.ToColor(point.m_lowColor.CalculateGradient((ColorRD)highlightColorArgb, 50d)), ExtensionsClass.ToColor(point.m_borderColor.CalculateGradient((ColorRD)highlightColorArgb, 50d)), point.BorderColor, (float)(point.m_dWidth + 2), (float)(point.m_dHeight + 2), (float)point.m_dBorderWidth, (float)point.m_dAngle, (float)point.m_dBodyThickness, point.m_enumGradientFill, point.m_enumLinearGradientDirection, (BitmapFrame)null);
                                        if (perPointColoring != PointColoringTarget.None)
                                        {
                                            int highlightColorArgbFinal = highlightColorArgb;
                                            if (100000 < colors.Length) System.Threading.Tasks.Parallel.For(0, colors.Length, ParallelSettings.Options, (ii) =>
                                            {
                                                highlightColorsLow[ii] = ExtensionsClass.CalculateGradient(highlightColorsLow[ii], highlightColorArgbFinal, 50d);
                                            });
                                            else for (int ii = 0; ii < colors.Length; ii++)
                                            {
                                                highlightColorsLow[ii] = ExtensionsClass.CalculateGradient(highlightColorsLow[ii], highlightColorArgbFinal, 50d);
                                            }
                                        }
                                        // As for the high style, the low highlight borrows the
                                        // original style's bitmap and texture index rather than
                                        // owning them.
                                        pointHighlight.m_bOwnsBitmapImage = false;
                                        pointHighlight.m_bitmapImage = point.m_bitmapImage;
                                        pointHighlight.m_bitmapImageRatio = point.m_bitmapImageRatio;
                                        pointHighlight.m_bitmapInverseRatio = point.m_bitmapInverseRatio;
                                        pointHighlight.m_textureIndex = point.m_textureIndex;
                                        pointHighlight.m_bitmapColor = point.m_bitmapColor.CalculateGradient((ColorRD)highlightColorArgb, 50d);
                                    }

                                    // Get draw data for the shapes.
                                    if (HighOrLow == 0)
                                    {
                                        if (pointHighlight != null)
                                        {
                                            DrawData pointSeriesDrawData = null;
                                            // Low shapes use shapeCoordinatesLow with the low
                                            // highlight style. On the top pass they are appended
                                            // to slice i0.
                                            m_rd.MakeShapeListDrawData(ref pointSeriesDrawData, shapeCoordinatesLow, ExtensionsClass.ToShapeStyleRD(pointHighlight), !series.m_bUserInteraction, false, highlightColorsLow, perPointColoring);
                                            series.m_lowShape[i0].AddDrawData(pointSeriesDrawData);
                                        }
                                        if (pointHighHighlight != null)
                                        {
                                            DrawData pointSeriesHighDrawData = null;
                                            m_rd.MakeShapeListDrawData(ref pointSeriesHighDrawData, shapeCoordinatesHigh, ExtensionsClass.ToShapeStyleRD(pointHighHighlight), !series.m_bUserInteraction, false, highlightColorsHigh, perPointColoring);
                                            series.m_highShape[i0].AddDrawData(pointSeriesHighDrawData);
                                        }
                                    }
                                    else
                                    {
                                        if (pointHighlight != null)
                                        {
                                            DrawData pointSeriesDrawData = null;
                                            // On the bottom pass, shape draw data goes into the
                                            // *Bottom lists instead of the per-slice lists.
                                            m_rd.MakeShapeListDrawData(ref pointSeriesDrawData, shapeCoordinatesLow, ExtensionsClass.ToShapeStyleRD(pointHighlight), !series.m_bUserInteraction, false, highlightColorsLow, perPointColoring);
                                            series.m_lowShapeBottom.Add(pointSeriesDrawData);
                                        }
                                        if (pointHighHighlight != null)
                                        {
                                            DrawData pointSeriesHighDrawData = null;
                                            m_rd.MakeShapeListDrawData(ref pointSeriesHighDrawData, shapeCoordinatesHigh, ExtensionsClass.ToShapeStyleRD(pointHighHighlight), !series.m_bUserInteraction, false, highlightColorsHigh, perPointColoring);
                                            series.m_highShapeBottom.Add(pointSeriesHighDrawData);
                                        }
                                    }

                                    // Dispose temporary highlight styles.
                                    if (pointHighlight != null) pointHighlight.Dispose();
                                    // Both temporary styles are disposed after all shape draw data
                                    // for this pass has been made from them.
                                    if (pointHighHighlight != null) pointHighHighlight.Dispose();
                                }
                                else
                                {
                                    // Series is not highlighted. Use regular style to draw point shapes.
                                    series.m_bHighlightedFlag = false;

                                    if (HighOrLow == 0)
                                    {
                                        if (point != null)
                                        {
                                            DrawData pointSeriesDrawData = null;
                                            // In normal style, the colors array is used as
                                            // returned, with no gradient applied.
                                            m_rd.MakeShapeListDrawData(ref pointSeriesDrawData, shapeCoordinatesLow, ExtensionsClass.ToShapeStyleRD(point), !series.m_bUserInteraction, false, colors, perPointColoring);
                                            series.m_lowShape[i0].AddDrawData(pointSeriesDrawData);
                                        }
                                        if (pointHigh != null)
                                        {
                                            DrawData pointSeriesHighDrawData = null;
                                            m_rd.MakeShapeListDrawData(ref pointSeriesHighDrawData, shapeCoordinatesHigh, ExtensionsClass.ToShapeStyleRD(pointHigh), !series.m_bUserInteraction, false, colors, perPointColoring);
                                            series.m_highShape[i0].AddDrawData(pointSeriesHighDrawData);
                                        }
                                    }
                                    else
                                    {
                                        if (point != null)
                                        {
                                            DrawData pointSeriesDrawData = null;
                                            m_rd.MakeShapeListDrawData(ref pointSeriesDrawData, shapeCoordinatesLow, ExtensionsClass.ToShapeStyleRD(point), !series.m_bUserInteraction, false, colors, perPointColoring);
                                            series.m_lowShapeBottom.Add(pointSeriesDrawData);
                                        }
                                        if (pointHigh != null)
                                        {
                                            DrawData pointSeriesHighDrawData = null;
                                            m_rd.MakeShapeListDrawData(ref pointSeriesHighDrawData, shapeCoordinatesHigh, ExtensionsClass.ToShapeStyleRD(pointHigh), !series.m_bUserInteraction, false, colors, perPointColoring);
                                            series.m_highShapeBottom.Add(pointSeriesHighDrawData);
                                        }
                                    }

                                }
                            }
                        }
                        else if (axisx.m_bScaleChanged)
                            series.m_fPreviousVisibleXMount2 = previous3;
                    }                    
                }
            }
            else
            {
                // In the no-rebuild branch, only a scale change matters. bXChanged is set for any
                // scale change, whatever the scroll mode.
                if (axisx.m_bScaleChanged)
                {
					if (axisx.m_enumScrollMode == XAxisScrollMode.Scrolling)
					{
						// Example: the old visible minimum maps to 50 px and the new xMin maps to
						// 30 px, giving a shift of 20. The accumulated m_fPreviousVisibleXMount
						// receives the value before snapping, so it stays unrounded.
						previous = axisx.PositionToCoordinate(series.m_stat.VisibleXMin, false, null) - axisx.PositionToCoordinate(xMin, false, null);
						series.m_fPreviousVisibleXMount += previous;
						if (series.m_bScrollModeShiftPixelRounding) previous = SnapXScrollAmount(series, previous);
					}
					bXChanged = true;
                }
            }

			// Recording xMin here lets the next call's no-rebuild branch measure scrolling from
			// this position.
			series.m_stat.VisibleXMin = xMin;
            series.m_bPlotWidthChanged = bXChanged;
            series.m_previous = previous;
            // Both stored shift fields receive the same value, whether it was snapped or left at
            // 0.
            series.m_previous2 = previous;
        }


        /// <summary>
        /// Does nothing unless m_rd exists and rdxmp is EngineState.Initialized. The clip rectangle
        /// is saved in rdxsg before being cleared, so offscreen drawing is not clipped to the
        /// on-screen area. A layer of neither handled type gets only the frame start and clip
        /// change.
        /// </summary>
        internal void OffscreenRenderingOn(PersistentSeriesRenderingLayerBase layer)
        {
			if (m_rd != null && rdxmp == EngineState.Initialized)
			{
				if (m_rd.GetDirectX() == 11) m_rd.StartDrawingFrame(true);
				rdxsg = m_rd.GetClipRect();
				m_rd.SetClipRect(RectangleRD.Empty);
				if (layer is PersistentSeriesRenderingLayer)
				{
					// The plain layer type is tested first and returns immediately, so the
					// intensity branch is reached only for other layer types.
					OffscreenRenderingOnLayer((PersistentSeriesRenderingLayer)layer);
					return;
				}
				if (layer is PersistentSeriesRenderingIntensityLayer)
				{
					OffscreenRenderingOnIntensityLayer((PersistentSeriesRenderingIntensityLayer)layer);
				}
            }
        }

        /// <summary>
        /// The previous render target is recorded only when none is stored or the stored one was
        /// disposed, so repeated calls keep the first recorded target. p.m_texture is passed by ref
        /// to SetRenderTarget.
        /// </summary>
        internal void OffscreenRenderingOnLayer(PersistentSeriesRenderingLayer p)
        {
			if (p.m_texture < 0 || m_rd.IsTextureDisposed(p.m_texture)) p.RecreateTexture();
			if (m_rd.IsValidDevice())
			{
				if (p.m_oldTarget < 0 || m_rd.IsTextureDisposed(p.m_oldTarget)) p.m_oldTarget = m_rd.GetRenderTarget();
				m_rd.SetRenderTarget(0, ref p.m_texture, false);
				// When rdxnl is 9, a drawing frame is started here after the target switch.
				// OffscreenRenderingOn starts one before the switch only when GetDirectX() reports
				// 11.
				if (rdxnl == 9) m_rd.StartDrawingFrame(false);
				bool cls = false; // Used to see if we have to clear render target more to draw the end results.
				// A pending clear wipes the texture to the layer background once, and cls stops
				// the branches below from clearing a second time.
				if (p.m_bClearPending)
				{
					m_rd.Clear(p.m_backgroundColor, 0.0f, 0);
					p.m_bClearPending = false;
					cls = true;
				}
				// Alpha multiply redraws the previous texture through the Alpha effect with
				// alphaFactor applied. Blending is off, so the texels replace the cleared
				// background instead of mixing with it.
				if (p.m_bAlphaMultiplyPending)
				{
					if (!cls) m_rd.Clear(p.m_backgroundColor, 0.0f, 0);
					int w = p.m_iWidth;
					int h = p.m_iHeight;
					bool effect = p.m_bAlphaMultiplyPending;
					if (effect)
					{
						m_rd.CurrentEffectSet(m_rd.LoadEffect(EffectFlags.Alpha, null));
						// If the effect fails to load, the method returns with the target already
						// switched and m_bAlphaMultiplyPending still set, so the multiply is tried
						// again on the next call.
						if (!m_rd.CurrentEffectLoaded()) return;
						m_rd.CurrentEffectSetTechnique("RENDER");
						m_rd.CurrentEffectBegin();
						m_rd.CurrentEffectSetValue("alphaFactor", p.m_fAlphaFactor);
						m_rd.CurrentEffectCommitChanges();
						m_rd.CurrentEffectBeginPass(0);
					}
					m_rd.SetRenderState(RenderState.AlphaBlendEnable, false);
					// When rdxnl is 9 the texture is drawn to w - 1, h - 1; otherwise to the full
					// w, h.
					if (rdxnl == 9) m_rd.DrawTexture(p.m_oldTexture, 0, 0, w - 1, h - 1);
					else m_rd.DrawTexture(p.m_oldTexture, 0, 0, w, h);
					m_rd.SetRenderState(RenderState.AlphaBlendEnable, true);
					if (effect)
					{
						m_rd.CurrentEffectEndPass();
						m_rd.CurrentEffectEnd();
					}
					// The flag is cleared only after a successful redraw, which makes the multiply
					// a one-time step.
					p.m_bAlphaMultiplyPending = false;
				}
				// TextureRecreatingCloneFromOldTexture.
				else if (p.m_bTextureRecreatingCloneFromOldTexture)
				{
					// Restores the layer contents after texture recreation by copying the old
					// texture without the alpha effect, then clears the flag.
					if (!cls) m_rd.Clear(p.m_backgroundColor, 0.0f, 0);
					m_rd.SetRenderState(RenderState.AlphaBlendEnable, false);
					// Clone status needs to be restored - use old texture.
					int w = p.m_iWidth;
					int h = p.m_iHeight;
					if (rdxnl == 9) m_rd.DrawTexture(p.m_oldTexture, 0, 0, w - 1, h - 1);
					else m_rd.DrawTexture(p.m_oldTexture, 0, 0, w, h);
					m_rd.SetRenderState(RenderState.AlphaBlendEnable, true);
					p.m_bTextureRecreatingCloneFromOldTexture = false;
				}
				else
				{
					// In the normal case no full Clear runs, so the texture keeps what earlier
					// calls drew into it; only ClearStencil is called, and only if nothing was
					// cleared above.
					if (!cls) m_rd.ClearStencil(ColorRD.Transparent, 0);
				}
			}
        }

        /// <summary>
        /// Unlike the plain layer, drawing goes into p.m_oldTargetTexture sized rdxkc by rdxkb, and
        /// that texture is cleared to the background on every call. A missing layer texture is
        /// cleared with change notifications switched off, then notifications are turned back on.
        /// </summary>
        internal void OffscreenRenderingOnIntensityLayer(PersistentSeriesRenderingIntensityLayer p)
        {
			if (p.m_texture < 0 || m_rd.IsTextureDisposed(p.m_texture))
			{
				p.m_bNotifyChanges = false;
				p.Clear();
				p.m_bNotifyChanges = true;
			}
			// An existing target texture whose size no longer matches rdxkc by rdxkb is disposed,
			// so the next check recreates it at the current size.
			if (0 <= p.m_oldTargetTexture && !m_rd.IsTextureDisposed(p.m_oldTargetTexture) && !m_rd.TextureSizeMatch(p.m_oldTargetTexture, rdxkc, rdxkb)) ExtensionsClass.DisposeTexture(this, ref p.m_oldTargetTexture);
			// Either -1 or a disposed handle leads to a new render-target texture, so this works
			// whatever value DisposeTexture leaves behind.
			if (p.m_oldTargetTexture == -1 || m_rd.IsTextureDisposed(p.m_oldTargetTexture)) p.m_oldTargetTexture = m_rd.CreateRenderTargetTexture(rdxkc, rdxkb);
			// As with the plain layer, the previous render target is recorded only when none is
			// stored or the stored one was disposed.
			if (p.m_oldTarget == -1 || m_rd.IsTextureDisposed(p.m_oldTarget)) p.m_oldTarget = m_rd.GetRenderTarget();
			m_rd.SetRenderTarget(0, ref p.m_oldTargetTexture, false);
			// The decision to start a frame is stored on the layer, so the code that finishes this
			// layer's drawing can tell whether a frame was begun here.
			p.m_bUseBeginSceneEndScene = rdxnl == 9;
			if (p.m_bUseBeginSceneEndScene) m_rd.StartDrawingFrame(false);
			m_rd.Clear(p.m_backgroundColor, 0.0f, 0);
        }
    }
}

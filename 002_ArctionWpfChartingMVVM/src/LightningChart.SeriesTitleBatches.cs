/*
 * Builds the text draw items for XY series titles by walking each Y axis and the series bound to
 * it. For each visible series it checks the axis indexes and then positions the title in one of
 * four ways: from its alignment, from the constant line's value, from a manually defined point, or
 * from a locked automatic point. It then draws the title's fill and border and files the text item
 * into one of three lists according to how it must be clipped. Pending automatic placement is
 * handed to the view's auto label locator through SetLayoutAutomatic, and other drawn items go
 * through SetLayoutManual. Hidden series and hidden titles only have their locator size
 * invalidated. At the end the three lists are flushed, each under its own chart bounds, and the
 * previous bounds are put back.
 */
using System;
using System.Collections;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Security;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Input;

using Arction.Wpf.ChartingMVVM.Views;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;
using Arction.Wpf.ChartingMVVM.Titles;

using Arction.RenderingDefinitions;
using Arction.RenderingDefinitions.WindowsNative;

using MouseButton = System.Windows.Input.MouseButton;

namespace Arction.Wpf.ChartingMVVM
{
	#region control itself

	public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
		#region private (non-public) methods

		//draw all series titles of the visible series of every axisY, docked into stacks where defined
		private void AddXAxesStrings()
		{
			// Filled for each Y axis by GetGraphSegmentTopAndHeight. The second value is used as
			// the segment height, so the bottom edge is computed below as iTopOfSeriesMargin +
			// iBottomOfSeriesMargin.
			float iTopOfSeriesMargin;
			float iBottomOfSeriesMargin;
			// Anchor alignments passed to each draw item. They are declared outside both loops, so
			// a title whose branch does not assign them keeps the previous title's values.
			Alignment vertFarNearCenter = Alignment.Center;
			Alignment horFarNearCenter = Alignment.Center;

			// Also carried across series. The constant line path restores it when it drops a
			// title.
			PointFloat pnLocation = new PointFloat(0, 0);

			// Titles drawn under whatever chart bounds are current when the batch is added.
			List<Arction.RenderingDefinitions.BatchTextDrawItem> listBatchesDrawAlways = new List<Arction.RenderingDefinitions.BatchTextDrawItem>();
			// Titles drawn with the bounds set to m_viewXY.m_rectFAreaInnerSpace.
			List<Arction.RenderingDefinitions.BatchTextDrawItem> listBatchesDrawWithinGraphSegmentMarginsOnly = new List<Arction.RenderingDefinitions.BatchTextDrawItem>();
			// Titles drawn one at a time, with the bounds narrowed to their own Y axis segment.
			List<Arction.RenderingDefinitions.BatchTextDrawItem> listBatchesDrawWithinYAxisStackSegment = new List<Arction.RenderingDefinitions.BatchTextDrawItem>();

			// Points at the list the current title goes into. Only the series title and constant
			// line branches reassign it.
			List<Arction.RenderingDefinitions.BatchTextDrawItem> listDecision = listBatchesDrawAlways;

			// With no Y axes there is nothing to walk and no batch is added.
			if (m_viewXY.m_listYAxes == null)
				return;
			foreach (ChartingMVVM.Axes.AxisY axisY in m_viewXY.m_listYAxes ?? EmptyList<ChartingMVVM.Axes.AxisY>.Instance)
			{
				IList<ChartingMVVM.SeriesXY.SeriesBaseXY> enumerableSSeries_Of_AxisY = m_viewXY.GetSeriesOfAxisY(axisY);

				// Vertical title positions for the series of this axis are computed inside this
				// segment. For example, top 40 and height 300 give a bottom edge of 340.
				axisY.GetGraphSegmentTopAndHeight(out iTopOfSeriesMargin, out iBottomOfSeriesMargin);

				foreach (ChartingMVVM.SeriesXY.SeriesBaseXY series in enumerableSSeries_Of_AxisY)
				{
					Titles.BorderedFilledTitle title = null;
					bool bFitInsideChartArea = true;
					bool bDrawnElsewhere = false;
					AutoPlacement autoPlacement = AutoPlacement.Disabled;

					// Hidden series skip placement and go to the else branch at the end, which
					// only invalidates the locator.
					if (series.m_bVisible)
					{
						// When the reference and palette step returns false, the series subscribes
						// to X axis changes instead.
						if (!series.ApplyRefForAxisCoordsIfApplicableAndColorPalette(m_viewXY))
							series.SubscribeToXAxisChange(m_viewXY);

						String strBoundsExceededMessage = "already set out of bounds";

						// An axis index that cannot be added throws before any work on this
						// series' title is done.
						if (!m_viewXY.CheckIfCanAddAxisIndexXForSeries(series))
							throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, strBoundsExceededMessage, false);
						if (!m_viewXY.CheckIfCanAddAxisIndexYForSeries(series))
							throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, strBoundsExceededMessage, false);

						// Series types that carry a SeriesTitle with stack docking and whose text
						// is drawn directly by this method.
						if (series as ChartingMVVM.SeriesXY.PointLineSeriesBase != null
										|| series as ChartingMVVM.SeriesXY.BarSeries != null
										|| series as ChartingMVVM.SeriesXY.StockSeries != null
										|| series as ChartingMVVM.SeriesXY.IntensitySeriesBase != null
										|| series as ChartingMVVM.SeriesXY.LineCollection != null
										|| series as ChartingMVVM.SeriesXY.BlockSeriesBase != null)
						{
							ChartingMVVM.Titles.SeriesTitle seriesTitle = null;

							//determine that this title is allowed to be docked to stacks
							if (series as ChartingMVVM.SeriesXY.PointLineSeriesBase != null)
							{
								seriesTitle = (series as ChartingMVVM.SeriesXY.PointLineSeriesBase).m_title;
							}
							else if (series as ChartingMVVM.SeriesXY.BarSeries != null)
							{
								seriesTitle = (series as ChartingMVVM.SeriesXY.BarSeries).m_title;
							}
							else if (series as ChartingMVVM.SeriesXY.StockSeries != null)
							{
								seriesTitle = (series as ChartingMVVM.SeriesXY.StockSeries).m_title;
							}
							else if (series as ChartingMVVM.SeriesXY.IntensitySeriesBase != null)
							{
								seriesTitle = (series as ChartingMVVM.SeriesXY.IntensitySeriesBase).m_title;
							}
							else if (series as ChartingMVVM.SeriesXY.LineCollection != null)
							{
								seriesTitle = (series as ChartingMVVM.SeriesXY.LineCollection).m_title;
							}
							else if (series as ChartingMVVM.SeriesXY.BlockSeriesBase != null)
							{
								seriesTitle = (series as ChartingMVVM.SeriesXY.BlockSeriesBase).m_title;
							}

							// List priority: limiting the series to its stack segment wins over
							// the title's own graph margin limit. If neither is set, the title
							// goes into the unclipped list.
							if (series.m_bLimitYToStackSegment)
							{
								listDecision = listBatchesDrawWithinYAxisStackSegment;
							}
							else if (seriesTitle.m_bLimitInsideGraphMargins)
							{
								listDecision = listBatchesDrawWithinGraphSegmentMarginsOnly;
							}
							else
							{
								listDecision = listBatchesDrawAlways;
							}

							// A hidden title produces no text. When automatic placement is on, the
							// bindable types first have their locator size invalidated; every
							// hidden title then continues to the next series.
							if (!seriesTitle.m_bVisible)
							{
								if (!m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
								{
									continue;
								}

								if (series as ChartingMVVM.SeriesXY.PointLineSeriesBase != null)
								{
									m_viewXY.m_autoLabelLocator.InvalidateSizeForPointLineSeriesBind(series as ChartingMVVM.SeriesXY.PointLineSeriesBase);
									continue;
								}
								else if (series as ChartingMVVM.SeriesXY.LineCollection != null)
								{
									m_viewXY.m_autoLabelLocator.InvalidateSizeForLineCollectionBind(series as ChartingMVVM.SeriesXY.LineCollection);
									continue;
								}
                                else if (series as ChartingMVVM.SeriesXY.BlockSeriesBase != null)
                                {
									m_viewXY.m_autoLabelLocator.InvalidateSizeForBlockSeriesBind(series as ChartingMVVM.SeriesXY.BlockSeriesBase);
									continue;
								}
								else
								{
									continue;
								}
							}
							else
							{
								title = seriesTitle;
							}

							//measure
							if (seriesTitle.m_bManuallyPositioned)
							{
								// Placement priority. Manual positioning wins whatever the global
								// switch says. Otherwise, only when the locator's series title
								// auto placement is enabled does the title's own flag choose
								// between Locked and Pending. Every other case is Disabled, and
								// Disabled titles are placed from their alignment below.
								autoPlacement = AutoPlacement.ManuallyPositioned;
							}
							else if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
							{
								if (seriesTitle.m_bAutoPlacement)
								{
									if (seriesTitle.m_bLockAutoPosition)
									{
										autoPlacement = AutoPlacement.LockedAutomaticPosition;
									}
									else
										autoPlacement = AutoPlacement.EnablePendingLayoutCalcs;
								}
								else
								{
									autoPlacement = AutoPlacement.Disabled;
								}
							}
							else
							{
								autoPlacement = AutoPlacement.Disabled;
							}

							// Only Disabled titles get an alignment-based position here. The
							// Manual and Locked positions are computed after the type branches,
							// and Pending titles are positioned by the locator.
							if (autoPlacement == AutoPlacement.Disabled)
							{
								//if series was for this graph, then we can draw title

								bool bInnerBorderBound = (seriesTitle.m_border.m_style == BorderType.Outer);
								// Only the Outer border style moves the anchor inward by the
								// border width; other styles leave the anchor on the margin edge.
								float fBorderWidth = (float)seriesTitle.m_border.m_dWidth;

								// This flag is also passed to WrapTextInRectangle as the
								// fit-inside-chart-area flag.
								bFitInsideChartArea = seriesTitle.m_bLimitInsideGraphMargins;

								pnLocation = new PointFloat(0, 0);

								if (seriesTitle.m_enumHorizAlign == AlignmentHorizontal.Left)
								{
									// The anchor sits 1 px inside the left margin. For example,
									// margin 50 with an Outer border of width 2 gives X = 53. A
									// left-aligned title uses the Far anchor.
									pnLocation.X = m_viewXY.m_iMarginLeft + 1;

									if (bInnerBorderBound)
									{
										pnLocation.X += fBorderWidth;
									}
									horFarNearCenter = Alignment.Far;
								}
								else if (seriesTitle.m_enumHorizAlign == AlignmentHorizontal.Center)
								{
									// The anchor is the midpoint between the margins. With left
									// margin 50, width 800 and right margin 30: (50 + 800 − 30) /
									// 2 = 410.
									pnLocation.X = (m_viewXY.m_iMarginLeft + m_iWidth - m_viewXY.m_iMarginRight) / 2;

									horFarNearCenter = Alignment.Center;
								}
								else
								{
									// Mirror of the left case: width 800 and right margin 30 give
									// 769, minus the border width for Outer borders. The anchor
									// alignment is Near.
									pnLocation.X = m_iWidth - m_viewXY.m_iMarginRight - 1;

									if (bInnerBorderBound)
									{
										pnLocation.X -= fBorderWidth;
									}
									horFarNearCenter = Alignment.Near;
								}

								if (seriesTitle.m_enumVertAlign == AlignmentVertical.Top)
								{
									// The title hangs from the segment top, using the Far anchor
									// like the left case.
									pnLocation.Y = iTopOfSeriesMargin;

									if (bInnerBorderBound)
									{
										pnLocation.Y += fBorderWidth;
									}
									vertFarNearCenter = Alignment.Far;
								}
								else if (seriesTitle.m_enumVertAlign == AlignmentVertical.Center)
								{
									// Y is left at 0 when the series is a PolygonSeries and the
									// horizontal alignment is Center.
									if (series as ChartingMVVM.SeriesXY.PolygonSeries == null
										|| seriesTitle.m_enumHorizAlign != AlignmentHorizontal.Center)
									{
										// Segment middle: top 40 and height 300 give (40 + 40 +
										// 300) / 2 = 190.
										pnLocation.Y = (iTopOfSeriesMargin + iTopOfSeriesMargin + iBottomOfSeriesMargin) / 2;
									}
									vertFarNearCenter = Alignment.Center;
								}
								else
								{
									// Segment bottom: 40 + 300 = 340, minus the border width for
									// Outer borders.
									pnLocation.Y = iTopOfSeriesMargin + iBottomOfSeriesMargin;

									if (bInnerBorderBound)
									{
										pnLocation.Y -= fBorderWidth;
									}
									vertFarNearCenter = Alignment.Near;
								}

								// The user offset is added after the border inset, in the same
								// pixel units.
								pnLocation.X += seriesTitle.m_offset.m_iX;
								pnLocation.Y += seriesTitle.m_offset.m_iY;
                            }
						}
						else if (series as ChartingMVVM.SeriesXY.PolygonSeries != null)
						{
							// Polygon titles set bDrawnElsewhere. They are still measured and get
							// m_rectTitleDrawResult, but they never reach WrapTextInRectangle, the
							// batch lists or either locator layout call.
							bDrawnElsewhere = true;

							autoPlacement = AutoPlacement.Disabled;

							ChartingMVVM.Titles.PolygonSeriesTitle polygonTitle = (series as ChartingMVVM.SeriesXY.PolygonSeries).m_title;

							if (!polygonTitle.m_bVisible)
							{
								continue;
							}
							else
							{
								title = polygonTitle;
							}

							// Same placement priority as the series title branch. No alignment
							// position is computed for polygon titles.
							if (polygonTitle.m_bManuallyPositioned)
							{
								autoPlacement = AutoPlacement.ManuallyPositioned;
							}
							else if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
							{
								if (polygonTitle.m_bAutoPlacement)
								{
									if (polygonTitle.m_bLockAutoPosition)
									{
										autoPlacement = AutoPlacement.LockedAutomaticPosition;
									}
									else
										autoPlacement = AutoPlacement.EnablePendingLayoutCalcs;
								}
								else
								{
									autoPlacement = AutoPlacement.Disabled;
								}
							}
							else
							{
								autoPlacement = AutoPlacement.Disabled;
							}
						}
						else if (series as ChartingMVVM.SeriesXY.ConstantLine != null)
						{
							ChartingMVVM.SeriesXY.ConstantLine constantLine = series as ChartingMVVM.SeriesXY.ConstantLine;

							ChartingMVVM.Titles.SeriesTitle constantLineTitle = constantLine.m_title;

							if (!constantLineTitle.m_bVisible)
							{
								continue;
							}

							// Same list priority as for series titles.
							if (series.m_bLimitYToStackSegment)
							{
								listDecision = listBatchesDrawWithinYAxisStackSegment;
							}
							else if (constantLineTitle.m_bLimitInsideGraphMargins)
							{
								listDecision = listBatchesDrawWithinGraphSegmentMarginsOnly;
							}
							else
							{
								listDecision = listBatchesDrawAlways;
							}

							title = constantLineTitle;

							// Set unconditionally here, unlike the series title branch, which sets
							// it only for Disabled placement.
							bFitInsideChartArea = constantLineTitle.m_bLimitInsideGraphMargins;

							if (constantLineTitle.m_bManuallyPositioned)
							{
								autoPlacement = AutoPlacement.ManuallyPositioned;
							}
							else if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
							{
								if (constantLineTitle.m_bAutoPlacement)
								{
									if (constantLineTitle.m_bLockAutoPosition)
									{
										autoPlacement = AutoPlacement.LockedAutomaticPosition;
									}
									else
										autoPlacement = AutoPlacement.EnablePendingLayoutCalcs;
								}
								else
								{
									autoPlacement = AutoPlacement.Disabled;
								}
							}
							else
							{
								autoPlacement = AutoPlacement.Disabled;
							}

							//measure
							if (autoPlacement == AutoPlacement.Disabled)
							{
								//if series was for this graph, then we can draw title

								bool bInnerBorderBoundHorzDir = constantLineTitle.m_border.m_style == BorderType.Outer;
								bool bInnerBorderBoundVertDir = bInnerBorderBoundHorzDir;
								float fBorderWidth = (float)constantLineTitle.m_border.m_dWidth;

								// Saved so that a title rejected by the stack segment test below
								// leaves pnLocation unchanged for the next series.
								PointFloat pnLocationBefore = pnLocation;
								pnLocation = new PointFloat(0, 0);

								//this drawing uses bound from the constantlines model value, since else hard to anchor well
								if (constantLineTitle.m_enumHorizAlign == AlignmentHorizontal.Left)
								{
									pnLocation.X = m_viewXY.m_iMarginLeft + 1;

									if (bInnerBorderBoundHorzDir)
									{
										pnLocation.X += fBorderWidth;
									}
									horFarNearCenter = Alignment.Far;
								}
								else if (constantLineTitle.m_enumHorizAlign == AlignmentHorizontal.Center)
								{
									pnLocation.X = (m_viewXY.m_iMarginLeft + m_iWidth - m_viewXY.m_iMarginRight) / 2;

									horFarNearCenter = Alignment.Center;
								}
								else
								{
									pnLocation.X = m_iWidth - m_viewXY.m_iMarginRight - 1;

									if (bInnerBorderBoundHorzDir)
									{
										pnLocation.X -= fBorderWidth;
									}
									horFarNearCenter = Alignment.Near;
								}

								// Y is the constant line's value mapped into this axis segment and
								// rounded, rather than a segment edge. The title therefore follows
								// the line.
								pnLocation.Y = (int)MathRoutines.RoundToInt(constantLine.m_axisYRelated.MapValueNonStacked(constantLine.m_dValue, iTopOfSeriesMargin, iBottomOfSeriesMargin));

								// The vertical anchor mapping is reversed compared with series
								// titles: Top uses Near and Bottom uses Far, both measured from
								// the line's Y.
								if (constantLineTitle.m_enumVertAlign == AlignmentVertical.Top)
								{
									vertFarNearCenter = Alignment.Near;
									if (bInnerBorderBoundVertDir)
									{
										pnLocation.Y += fBorderWidth;
									}
								}
								else if (constantLineTitle.m_enumVertAlign == AlignmentVertical.Center)
								{
									vertFarNearCenter = Alignment.Center;
								}
								else
								{
									vertFarNearCenter = Alignment.Far;
									if (bInnerBorderBoundVertDir)
									{
										pnLocation.Y -= fBorderWidth;
									}
								}

								//skip those that should not be showed (stack segment limited)
								if (constantLine.m_bLimitYToStackSegment)
								{
									// The title is measured only when its cached measurement is
									// Empty; otherwise the stored rectangle is reused.
									Arction.RenderingDefinitions.SharedFont fontUsedForMeasure = title.m_fontMeasurement;
									if (title.m_rectTitleMeasurementResult == RectangleRD.Empty)
									{
										title.m_rectTitleMeasurementResult = m_fnMeasure(title.m_strTitleText, fontUsedForMeasure);
									}

									float fHalfHeightOfTitle = title.m_rectTitleMeasurementResult.Height / 2;

									// The allowed band reaches half a title height beyond each
									// segment edge. With top 40, height 300 and a title height of
									// 20, Y must lie between 30 and 350, so a line mapped to 360
									// gets no title.
									if (pnLocation.Y < iTopOfSeriesMargin - fHalfHeightOfTitle || iTopOfSeriesMargin + iBottomOfSeriesMargin + fHalfHeightOfTitle < pnLocation.Y)
									{
										pnLocation = pnLocationBefore;
										continue;
									}
								}

								// The offset is added after the visibility test, so the test uses
								// the unshifted line position.
								pnLocation.X += constantLineTitle.m_offset.m_iX;
								pnLocation.Y += constantLineTitle.m_offset.m_iY;
                            }
						}
						else if (series as ChartingMVVM.SeriesXY.Band != null)
						{
							// Band titles follow the polygon path: they are measured but not drawn
							// or batched here.
							bDrawnElsewhere = true;

							autoPlacement = AutoPlacement.Disabled;

							ChartingMVVM.Titles.SeriesTitle bandTitle = (series as ChartingMVVM.SeriesXY.Band).m_title;

							if (!bandTitle.m_bVisible)
							{
								continue;
							}
							else
							{
								title = bandTitle;
							}

							if (bandTitle.m_bManuallyPositioned)
							{
								autoPlacement = AutoPlacement.ManuallyPositioned;
							}
							else if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
							{
								if (bandTitle.m_bAutoPlacement)
								{
									if (bandTitle.m_bLockAutoPosition)
									{
										autoPlacement = AutoPlacement.LockedAutomaticPosition;
									}
									else
										autoPlacement = AutoPlacement.EnablePendingLayoutCalcs;
								}
								else
								{
									autoPlacement = AutoPlacement.Disabled;
								}
							}
							else
							{
								autoPlacement = AutoPlacement.Disabled;
							}
						}

						// Here title is non-null only when one of the branches above accepted a
						// visible title. Other series types skip this block.
						if (title != null)
							if (title.m_bVisible)
							{
								// Manually positioned titles still refresh their locator size and
								// appearance while automatic placement is enabled, so the locator
								// knows about their current extent.
								if (autoPlacement == AutoPlacement.ManuallyPositioned
									&& m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
								{
									m_viewXY.m_autoLabelLocator.InvalidateSizeAndSetDrawAppearance(title);
									if (series as ChartingMVVM.SeriesXY.PointLineSeriesBase != null)
									{
										m_viewXY.m_autoLabelLocator.InvalidateSizeForPointLineSeriesBind(series as ChartingMVVM.SeriesXY.PointLineSeriesBase);
									}
									else if (series as ChartingMVVM.SeriesXY.LineCollection != null)
									{
										m_viewXY.m_autoLabelLocator.InvalidateSizeForLineCollectionBind(series as ChartingMVVM.SeriesXY.LineCollection);
									}
                                    else if (series as ChartingMVVM.SeriesXY.BlockSeriesBase != null)
                                    {
                                        m_viewXY.m_autoLabelLocator.InvalidateSizeForBlockSeriesBind(series as ChartingMVVM.SeriesXY.BlockSeriesBase);
                                    }
                                }

								// The text is measured and drawn with 90% of the measurement font
								// size; for example, size 10 becomes 9.
								Arction.RenderingDefinitions.SharedFont fontUsedForMeasure = new Arction.RenderingDefinitions.SharedFont(title.m_fontMeasurement, title.m_fontMeasurement.Size * 0.9f);
								// The cached measurement is saved here and restored after drawing,
								// so the reduced-font measurement is used only during this pass.
								RectangleRD rectValueTemp = title.m_rectTitleMeasurementResult;

								title.m_rectTitleMeasurementResult = m_fnMeasure(title.m_strTitleText, fontUsedForMeasure);

								if (autoPlacement == AutoPlacement.ManuallyPositioned)
								{
									// For manual placement, the position and both anchors come
									// from the title's defined point. Locked placement instead
									// maps m_pointDefinedManually through the series axes and
									// centres the anchors. Disabled titles keep the
									// alignment-based location.
									pnLocation = GetRectTopLeftForTitleWithDefinedPoint(title, ref vertFarNearCenter, ref horFarNearCenter);
								}
								else if (autoPlacement == AutoPlacement.LockedAutomaticPosition)
								{
									// The mapped coordinates are truncated to whole pixels.
									pnLocation.X = (int)(series.m_axisXRelated.MapValue(title.m_pointDefinedManually.X, false, null));
									pnLocation.Y = (int)(series.m_axisYRelated.MapValueNonStacked(title.m_pointDefinedManually.Y, iTopOfSeriesMargin, iBottomOfSeriesMargin));

									vertFarNearCenter = Alignment.Center;
									horFarNearCenter = Alignment.Center;
								}

								Arction.RenderingDefinitions.BatchTextDrawItem newTextDraw = new Arction.RenderingDefinitions.BatchTextDrawItem(series,
														title, title.m_strTitleText, pnLocation, fontUsedForMeasure,
														title.m_argbTitleColor, horFarNearCenter, vertFarNearCenter,
														title.m_dAngle, ref title.m_rectTitleMeasurementResult);

								// The item gets its own measured rectangle from the same reduced
								// font.
								newTextDraw.m_rectFTextMeasured = m_fnMeasure(title.m_strTitleText, fontUsedForMeasure);

								// The anchor is converted to local coordinates, and the box is
								// centred on it using the measured size. An anchor of (410, 190)
								// with a 60×20 measurement gives a box at (380, 180, 60, 20).
								PointFloat pnReferenceAnchor = TransformTextBatchDrawItemLocationFromMacroFractionBasedStateToLocalSystem(newTextDraw, m_fnMeasure);

								Arction.RenderingDefinitions.RectangleRD textRect = new Arction.RenderingDefinitions.RectangleRD(pnReferenceAnchor.X - title.m_rectTitleMeasurementResult.Width / 2, pnReferenceAnchor.Y - title.m_rectTitleMeasurementResult.Height / 2, title.m_rectTitleMeasurementResult.Width, title.m_rectTitleMeasurementResult.Height);

								// An integer-truncated copy of the box is kept as the title's draw
								// result. It is used below as the starting rectangle for locator
								// layouts.
								title.m_rectTitleDrawResult = new Arction.RenderingDefinitions.RectangleRD((int)textRect.Left, (int)textRect.Top, (int)textRect.Width, (int)textRect.Height);

								Arction.RenderingDefinitions.RectangleRD rectTempAreaTest;
								// Only titles drawn here and not waiting for automatic layout get
								// their box painted and a text item queued.
								if (!bDrawnElsewhere && autoPlacement != AutoPlacement.EnablePendingLayoutCalcs)
								{
									// For stack-limited series the bounds are narrowed to this
									// axis segment while the box is painted. X and width are kept
									// from the current bounds.
									rectTempAreaTest = m_batchTextDrawer.GetChartBounds();
									if (series.m_bLimitYToStackSegment)
									{
										m_batchTextDrawer.SetChartBounds(new RectangleRD(rectTempAreaTest.X, iTopOfSeriesMargin, rectTempAreaTest.Width, iBottomOfSeriesMargin));
									}
									// Paints the title's fill and border around the centred text
									// box, using the title's angle and border style, width and
									// colours.
									WrapTextInRectangle(textRect, new PointFloat(.5f, .5f), title.m_fill, bFitInsideChartArea, m_viewXY.m_rectFArea, title.m_dAngle, title.m_border.m_style, (float)title.m_border.m_dWidth, title.m_border.m_argbColor1, title.m_border.m_argbColor2);

									// A title under the mouse with a highlight style gets its draw
									// colour from ChangeTitleBackgroundFilling.
									if (title == m_viewXY.m_mouseHitTestState.m_recentSeriesTitleMouseHitTest)
									{
										if (title.m_mouseHighlight != BackgroundFillStyle.None)
										{
											newTextDraw.m_color = ChangeTitleBackgroundFilling(title);
										}
									}

									// Puts back the bounds replaced above, so later titles see the
									// full chart bounds.
									if (series.m_bLimitYToStackSegment)
									{
										m_batchTextDrawer.SetChartBounds(rectTempAreaTest);
									}

									//ensure also that only when this drawcall is made, only then should do annotation shadows (!!)
									listDecision.AddRange(title.m_shadow.CreateBatchesForAnnotationBasedOnThisType(newTextDraw));
									// Shadow batches are added before the text item, so they come
									// first in the same list.
									listDecision.Add(newTextDraw);
								}
								else
								{
									// Clearing the item means SetLayoutManual is not called for
									// this title below.
									newTextDraw = null;
								}

								// Restores the measurement saved before the reduced-font
								// measuring.
								title.m_rectTitleMeasurementResult = rectValueTemp;

								ManuallyCalculatedLayout titleManual = null;

								// The box position before any locator placement. It is used when
								// creating a new layout object.
								Arction.RenderingDefinitions.RectangleRD defWithoutPlacement = new Arction.RenderingDefinitions.RectangleRD(title.m_rectTitleDrawResult.Location, title.m_rectTitleDrawResult.Size);

								// Re-fetches the SeriesTitle because title is typed as
								// BorderedFilledTitle. Only these types and constant lines keep a
								// layout object.
								if (series as ChartingMVVM.SeriesXY.PointLineSeriesBase != null
									|| series as ChartingMVVM.SeriesXY.BarSeries != null
									|| series as ChartingMVVM.SeriesXY.StockSeries != null
									|| series as ChartingMVVM.SeriesXY.IntensitySeriesBase != null
									|| series as ChartingMVVM.SeriesXY.LineCollection != null
									|| series as ChartingMVVM.SeriesXY.BlockSeriesBase != null)
								{
									ChartingMVVM.Titles.SeriesTitle seriesTitle = null;
									if (series as ChartingMVVM.SeriesXY.PointLineSeriesBase != null)
									{
										seriesTitle = (series as ChartingMVVM.SeriesXY.PointLineSeriesBase).m_title;
									}
									else if (series as ChartingMVVM.SeriesXY.BarSeries != null)
									{
										seriesTitle = (series as ChartingMVVM.SeriesXY.BarSeries).m_title;
									}
									else if (series as ChartingMVVM.SeriesXY.StockSeries != null)
									{
										seriesTitle = (series as ChartingMVVM.SeriesXY.StockSeries).m_title;
									}
									else if (series as ChartingMVVM.SeriesXY.IntensitySeriesBase != null)
									{
										seriesTitle = (series as ChartingMVVM.SeriesXY.IntensitySeriesBase).m_title;
									}
									else if (series as ChartingMVVM.SeriesXY.LineCollection != null)
									{
										seriesTitle = (series as ChartingMVVM.SeriesXY.LineCollection).m_title;
									}
									else if (series as ChartingMVVM.SeriesXY.BlockSeriesBase != null)
									{
										seriesTitle = (series as ChartingMVVM.SeriesXY.BlockSeriesBase).m_title;
									}

									// The layout object is created the first time a Locked or
									// Pending placement needs it and is reused on later passes.
									if (autoPlacement == AutoPlacement.EnablePendingLayoutCalcs || autoPlacement == AutoPlacement.LockedAutomaticPosition)
									{
										if (seriesTitle.m_manuallyCalculatedLayout == null)
										{
											//init from scratch
											seriesTitle.m_manuallyCalculatedLayout = new ManuallyCalculatedLayout(
												new Arction.RenderingDefinitions.BatchTextDrawItem(series,
												seriesTitle, seriesTitle.m_strTitleText,
												new PointFloat(0, 0),
												fontUsedForMeasure,
												seriesTitle.m_argbTitleColor, Arction.RenderingDefinitions.Alignment.Center, Arction.RenderingDefinitions.Alignment.Center,
												seriesTitle.m_dAngle, ref defWithoutPlacement));
										}
										else
										{
											// Text, font, colour, angle and owners are refreshed
											// on each pass, so changes to the title reach the
											// locator.
											seriesTitle.m_manuallyCalculatedLayout.m_newDesiredDraw.m_color = seriesTitle.m_argbTitleColor;
											seriesTitle.m_manuallyCalculatedLayout.m_newDesiredDraw.m_dAngle = seriesTitle.m_dAngle;
											seriesTitle.m_manuallyCalculatedLayout.m_newDesiredDraw.m_font = fontUsedForMeasure;
											seriesTitle.m_manuallyCalculatedLayout.m_newDesiredDraw.m_objectRelated = series;
											seriesTitle.m_manuallyCalculatedLayout.m_newDesiredDraw.m_strText = seriesTitle.m_strTitleText;
											seriesTitle.m_manuallyCalculatedLayout.m_newDesiredDraw.m_titleRelated = seriesTitle;

											// When not locked, the preset top-left is reset to NaN
											// and the non-auto definition is cleared, so the
											// locator computes a new position. A locked title
											// keeps its previous one.
											if (!seriesTitle.m_bLockAutoPosition)
											{
												seriesTitle.m_manuallyCalculatedLayout.m_presetLocalTopLeft = new PointDouble2D(double.NaN, double.NaN);
												seriesTitle.m_manuallyCalculatedLayout.m_definedNonAuto = null;
											}
										}
										titleManual = seriesTitle.m_manuallyCalculatedLayout;
									}
								}
								else if (series as ChartingMVVM.SeriesXY.ConstantLine != null)
								{
									// Same create-or-refresh logic for constant line titles.
									ChartingMVVM.Titles.SeriesTitle seriesTitle = (series as ChartingMVVM.SeriesXY.ConstantLine).m_title;

									if (autoPlacement == AutoPlacement.EnablePendingLayoutCalcs || autoPlacement == AutoPlacement.LockedAutomaticPosition)
									{
										if (seriesTitle.m_manuallyCalculatedLayout == null)
										{
											//init from scratch
											seriesTitle.m_manuallyCalculatedLayout = new ManuallyCalculatedLayout(
												new Arction.RenderingDefinitions.BatchTextDrawItem(series,
												seriesTitle, seriesTitle.m_strTitleText,
												new PointFloat(0, 0),
												fontUsedForMeasure,
												seriesTitle.m_argbTitleColor, Arction.RenderingDefinitions.Alignment.Center, Arction.RenderingDefinitions.Alignment.Center,
												seriesTitle.m_dAngle, ref defWithoutPlacement));
										}
										else
										{
											seriesTitle.m_manuallyCalculatedLayout.m_newDesiredDraw.m_color = seriesTitle.m_argbTitleColor;
											seriesTitle.m_manuallyCalculatedLayout.m_newDesiredDraw.m_dAngle = seriesTitle.m_dAngle;
											seriesTitle.m_manuallyCalculatedLayout.m_newDesiredDraw.m_font = fontUsedForMeasure;
											seriesTitle.m_manuallyCalculatedLayout.m_newDesiredDraw.m_objectRelated = series;
											seriesTitle.m_manuallyCalculatedLayout.m_newDesiredDraw.m_strText = seriesTitle.m_strTitleText;
											seriesTitle.m_manuallyCalculatedLayout.m_newDesiredDraw.m_titleRelated = seriesTitle;

											if (!seriesTitle.m_bLockAutoPosition)
											{
												seriesTitle.m_manuallyCalculatedLayout.m_presetLocalTopLeft = new PointDouble2D(double.NaN, double.NaN);
												seriesTitle.m_manuallyCalculatedLayout.m_definedNonAuto = null;
											}
										}

										titleManual = seriesTitle.m_manuallyCalculatedLayout;
									}
								}

								// Pending titles go to automatic layout; titles with a queued draw
								// item go to manual layout. Polygon and band titles reach neither
								// call, because their titleManual and newTextDraw are both null.
								if (autoPlacement == AutoPlacement.EnablePendingLayoutCalcs)
								{
									if (titleManual != null)
									{
										m_viewXY.m_autoLabelLocator.SetLayoutAutomatic(titleManual);
									}
								}
								else if (newTextDraw != null)
								{
									m_viewXY.m_autoLabelLocator.SetLayoutManual(newTextDraw);
								}
							}
					}
					else
					{
						// For a hidden series, the title of any known type is looked up so the
						// locator can invalidate its size and appearance.
						Titles.BorderedFilledTitle seriesOrAxisTitle = null;
						if (series as ChartingMVVM.SeriesXY.PointLineSeriesBase != null)
						{
							seriesOrAxisTitle = (series as ChartingMVVM.SeriesXY.PointLineSeriesBase).m_title;
						}
						else if (series as ChartingMVVM.SeriesXY.BarSeries != null)
						{
							seriesOrAxisTitle = (series as ChartingMVVM.SeriesXY.BarSeries).m_title;
						}
						else if (series as ChartingMVVM.SeriesXY.StockSeries != null)
						{
							seriesOrAxisTitle = (series as ChartingMVVM.SeriesXY.StockSeries).m_title;
						}
						else if (series as ChartingMVVM.SeriesXY.IntensitySeriesBase != null)
						{
							seriesOrAxisTitle = (series as ChartingMVVM.SeriesXY.IntensitySeriesBase).m_title;
						}
						else if (series as ChartingMVVM.SeriesXY.ConstantLine != null)
						{
							seriesOrAxisTitle = (series as ChartingMVVM.SeriesXY.ConstantLine).m_title;
						}
						else if (series as ChartingMVVM.SeriesXY.Band != null)
						{
							seriesOrAxisTitle = (series as ChartingMVVM.SeriesXY.Band).m_title;
						}
						else if (series as ChartingMVVM.SeriesXY.PolygonSeries != null)
						{
							seriesOrAxisTitle = (series as ChartingMVVM.SeriesXY.PolygonSeries).m_title;
						}
						else if ((series as ChartingMVVM.SeriesXY.LineCollection != null))
						{
							seriesOrAxisTitle = (series as ChartingMVVM.SeriesXY.LineCollection).m_title;
						}
						else if (series as ChartingMVVM.SeriesXY.BlockSeriesBase != null)
						{
							seriesOrAxisTitle = (series as ChartingMVVM.SeriesXY.BlockSeriesBase).m_title;
						}

						if (seriesOrAxisTitle != null)
						{
							m_viewXY.m_autoLabelLocator.InvalidateSizeAndSetDrawAppearance(seriesOrAxisTitle);
						}
					}
				}
			}

			// Unclipped titles are added as one batch under the current bounds.
			if (listBatchesDrawAlways.Count > 0)
				m_batchTextDrawer.AddBatch(listBatchesDrawAlways);

			if (listBatchesDrawWithinYAxisStackSegment.Count > 0)
			{
				// Saved and restored at the end so the per-item bounds changes do not leak out.
				RectangleRD rectChartArea = m_batchTextDrawer.GetChartBounds();

				foreach (Arction.RenderingDefinitions.BatchTextDrawItem drawBatch in listBatchesDrawWithinYAxisStackSegment)
				{
					ChartingMVVM.SeriesXY.SeriesBaseXY seriesXY = drawBatch.m_objectRelated as ChartingMVVM.SeriesXY.SeriesBaseXY;
					if (seriesXY != null)
					{
						//get stack segment for upper and lower bound
						float iTopOfSegment = m_viewXY.m_iMarginTop;
						// If the series has no related Y axis, the default segment spans the area
						// between the top and bottom margins. With height 600, top margin 40 and
						// bottom margin 60, that is top 40 and height 500.
						float iHeightOfSegment = m_iHeight - iTopOfSegment - m_viewXY.m_iMarginBottom;

						if (seriesXY.m_axisYRelated != null)
							seriesXY.m_axisYRelated.GetGraphSegmentTopAndHeight(out iTopOfSegment, out iHeightOfSegment);

						// X and width come from the full graph area, so clipping is only vertical,
						// to the segment.
						m_batchTextDrawer.SetChartBounds(new RectangleRD(m_viewXY.m_rectFArea.X, iTopOfSegment, m_viewXY.m_rectFArea.Width, iHeightOfSegment));

						// These items are drawn one at a time rather than batched, because each
						// needs its own bounds set just before drawing.
						m_batchTextDrawer.DrawText(drawBatch.m_strText, drawBatch.m_pnLocation, drawBatch.m_pnAnchor,
													drawBatch.m_font, drawBatch.m_color, drawBatch.m_dAngle, ref drawBatch.m_rectFTextMeasured);
					}
				}

				m_batchTextDrawer.SetChartBounds(rectChartArea);
			}

			if (listBatchesDrawWithinGraphSegmentMarginsOnly.Count > 0)
			{
				RectangleRD rectChartArea = m_batchTextDrawer.GetChartBounds();
				// Margin-limited titles are batched with the bounds set to the inner graph space,
				// and then the previous bounds are restored.
				m_batchTextDrawer.SetChartBounds(m_viewXY.m_rectFAreaInnerSpace);

				m_batchTextDrawer.AddBatch(listBatchesDrawWithinGraphSegmentMarginsOnly);

				m_batchTextDrawer.SetChartBounds(rectChartArea);
			}
		}

		#endregion
	}
	#endregion
}

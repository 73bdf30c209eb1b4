/*
 * Converts between axis values and screen pixels for an XY view, and zooms the axes about a pixel
 * point. GraphZoomChanged writes each affected axis' pending range into its m_dMinimumZoomStart
 * and m_dMaximumZoomStart fields, then recomputes margins, axis ranges and labels, all inside an
 * increment and decrement of the scene's internal view-change counter. The polyline, polygon and
 * intensity-grid methods turn arrays of values into pixels with slopes taken from the plot width
 * or a segment height. Reversed axes move the start pixel to the opposite edge and negate the
 * slope, and logarithmic axes interpolate LogWrap values. GetCoordinateDistanceBetweenXPixels does
 * the reverse mapping, turning a pixel distance into a value distance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Windows.Forms;
using Arction.WinForms.Charting;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.Views.ViewXY;
using Arction.WinForms.Charting.SeriesXY;
using Arction.RenderingEngine;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.Annotations;
using System.Collections;
using Arction.RenderingEngine9;
using Arction.RenderingEngine11;

namespace Arction.WinForms.Charting.Views.ViewXY
{
	/// <summary>
	/// XY graph view. Allows super-fast data visualization in XY graph.
	/// </summary>
	public partial class ViewXY : View2D
	{
		#region METHODS (internal)
		/// <summary>
		/// Zooms by zoomFactor about pointInt, where a factor above 1 narrows the visible range and
		/// a factor below 1 widens it. Each zoom-enabled axis gets a new pending range, and then
		/// margins and ranges are refreshed. It does nothing when there is no scene, and does
		/// nothing beyond the zoom-start reset when the point is on or outside the plot margins.
		/// </summary>
		internal void GraphZoomChanged(PointInt pointInt, double zoomFactor, bool zoomX, bool zoomY, bool bPanXZoomingInit, bool bFinalZoom)
		{
			// One-pixel correction for spans measured inclusively, where the last pixel of a width
			// or height is size - 1.
			int pointScale = 1;

			if (m_scene == null)
				return;

			// Runs before the bounds check, so pending zoom values are reset even when the point
			// then turns out to lie outside the plot area.
			this.ResetAxesZoomStart(m_listXAxes, m_listYAxes);

			// The comparisons are strict, so a point exactly on a margin edge is ignored.
			if (pointInt.X > m_iMarginLeft && pointInt.X < m_scene.m_width - m_iMarginRight &&
				pointInt.Y > m_iMarginTop && pointInt.Y < m_scene.m_height - m_iMarginBottom)
			{
				// Zero and negative factors also become 0.001, which keeps 1 / zoomFactor finite;
				// at the clamp a range can grow at most 1000-fold in one call.
				if (zoomFactor < 0.001)
					zoomFactor = 0.001;

				bool bCheckYZooming = true;

				// The counter is raised here and lowered at the end of the block under the same
				// lock, bracketing all axis changes below as one internal view change.
				lock (m_scene.m_objInternalViewChange)
				{
					m_scene.m_iInternalViewChange++;
				}

				//Scale all AxesX that need scaling.
				if (zoomX)
				{
					foreach (AxisX axis in m_listXAxes ?? Enumerable.Empty<AxisX>())
					{
						if (axis.m_bZoomingEnabled == false)
							continue;

						// Seeds the pending range with the current one, so an axis skipped below
						// (no graph under the point, NaN value) keeps its range unchanged.
						axis.m_dMinimumZoomStart = axis.m_dMinimum;
						axis.m_dMaximumZoomStart = axis.m_dMaximum;

						GlobalGraph graph;
						// Only X axes whose graph contains the point are zoomed.
						graph = axis.FindGlobalGraphUsingAxisX(pointInt.X, pointInt.Y, 0, false);

						if (graph == null)
							continue;

						double newMinimum;
						double newMaximum;
						if (axis.m_scaleType == ScaleType.Linear)
						{
							double dummy = 0;
							// dummy receives the axis value under the cursor; NaN means the pixel
							// could not be mapped, and the axis is skipped.
							axis.CoordToValue(pointInt.X, out dummy, false);
							if (double.IsNaN(dummy))
								continue;

							// sub1 and sub2 are the pixel distances from the point to the left and
							// right edges of the zoom area. Splitting the new span in that ratio
							// keeps the cursor value at its pixel. Example: widthAll 1000, left
							// margin 0, X 250, range 0..100, factor 2. Then dummy is 25, sub1 is
							// 250 and sub2 is 749, so the new range is 12.5..62.45.
							int widthAll = m_scene.m_zoomAreaWidth - m_scene.m_zoomAreaMarginLeft - m_scene.m_zoomAreaMarginRight;
							int sub1 = pointInt.X - m_scene.m_zoomAreaMarginLeft;
							int sub2 = m_scene.m_zoomAreaWidth - m_scene.m_zoomAreaMarginRight - pointInt.X - pointScale;

							if (axis.IsXDynamicLayout())
							{
								// Dynamic-layout axes work in pixels. A span of widthAll /
								// zoomFactor pixels is split around the point in the sub1:sub2
								// ratio, and its end pixels are mapped back through the current
								// scale. The swap below keeps the minimum below the maximum
								// whichever way the mapping runs.
								double dValue1 = 1.0 / zoomFactor * widthAll;
								int pixelMinimum = (int)(pointInt.X - dValue1 * sub1 / widthAll);
								int pixelMaximum = (int)(pointInt.X + dValue1 * sub2 / widthAll);

								double dMinimum = axis.CoordToValue(pixelMinimum);
								double dMaximum = axis.CoordToValue(pixelMaximum);

								if (!double.IsNaN(dMinimum) && !double.IsNaN(dMaximum))
								{
									if (dMinimum < dMaximum)
									{
										axis.m_dMinimumZoomStart = dMinimum;
										axis.m_dMaximumZoomStart = dMaximum;
									}
									else
									{
										axis.m_dMinimumZoomStart = dMaximum;
										axis.m_dMaximumZoomStart = dMinimum;
									}
								}
							}
							else
							{
								double rangeDistance = axis.m_dMaximum - axis.m_dMinimum;
								double dValue1 = 1.0 / zoomFactor * rangeDistance;

								// On a reversed axis values grow from right to left, so the
								// left-side distance sub1 lies above the cursor value and the two
								// distances swap roles.
								if (!axis.m_bReversed)
								{
									axis.m_dMinimumZoomStart = dummy - dValue1 * sub1 / widthAll;
									axis.m_dMaximumZoomStart = dummy + dValue1 * sub2 / widthAll;
								}
								else
								{
									axis.m_dMinimumZoomStart = dummy - dValue1 * sub2 / widthAll;
									axis.m_dMaximumZoomStart = dummy + dValue1 * sub1 / widthAll;
								}
							}
						}
						else
						{
							// Non-linear scales: the distances to both edges shrink by
							// 1/zoomFactor in screen space, and the end pixels are mapped back
							// through the axis. On a reversed axis the left pixel gives the larger
							// value, hence the swap.
							int pixel = pointInt.X - m_scene.m_zoomAreaMarginLeft;
							int pixel2 = m_scene.m_zoomAreaWidth - m_scene.m_zoomAreaMarginRight - pointInt.X;
							double minPixelWeight = 1.0 / zoomFactor * pixel;
							double maxPixelWeight = 1.0 / zoomFactor * pixel2;

							axis.CoordToValue(pointInt.X - (int)minPixelWeight, out newMinimum, false);
							axis.CoordToValue(pointInt.X + (int)maxPixelWeight, out newMaximum, false);

							if (!double.IsNaN(newMinimum) && !double.IsNaN(newMaximum))
							{
								if (!axis.m_bReversed)
								{
									axis.m_dMinimumZoomStart = newMinimum;
									axis.m_dMaximumZoomStart = newMaximum;
								}
								else
								{
									axis.m_dMinimumZoomStart = newMaximum;
									axis.m_dMaximumZoomStart = newMinimum;
								}
							}
						}
					}
				}

				//Scale all AxesY that need scaling.
				if (zoomY)
				{
					// All Y axes zoom together only when the layout is stacked or segmented, there
					// is more than one Y axis, the call is not a pan-X zoom start, and Ctrl is not
					// held while the Alt option is enabled. Holding Ctrl with that option switches
					// to per-segment zoom.
					bool bZoomAllYAxes = (!m_zoomPanOptions.m_bAltEnabled || (m_scene.GetKeysDown() & KeyDown.KeyDownCtrl) == 0)
						&& (m_axisLayout.m_YAxesLayout == YAxesLayout.Stacked || m_axisLayout.m_YAxesLayout == YAxesLayout.Segmented)
						&& !bPanXZoomingInit
						&& m_listYAxes != null && m_listYAxes.Count > 1;

					if (bZoomAllYAxes)
					{
						//Axes are in stacked or segmented mode, no need to check the segment the pointInt is at.
						foreach (AxisY axis in m_listYAxes ?? Enumerable.Empty<AxisY>())
						{
							if (axis.m_bZoomingEnabled == false)
								continue;

							// Shared zoom centres each axis on its mid range rather than on the
							// cursor, because the point lies in only one segment. Example: range
							// 0..100 with factor 4 gives centre 50 and half-span 12.5, so the new
							// range is 37.5..62.5.
							if (axis.m_scaleType == ScaleType.Linear)
							{
								double center = (axis.m_dMinimum + axis.m_dMaximum) / 2;
								double dValue = (axis.m_dMaximum - axis.m_dMinimum) / zoomFactor / 2;
								axis.m_dMinimumZoomStart = center - dValue;
								axis.m_dMaximumZoomStart = center + dValue;
							}
							else
							{
								// The same centring is done in pixel space. Pixel Y grows
								// downward, so on a normal axis the minimum value goes to the
								// larger pixel, centre + range.
								float pixelMinimum = axis.ValueToCoord(axis.m_dMinimum, true);
								float pixelMaximum = axis.ValueToCoord(axis.m_dMaximum, true);

								float pixelCenter = (pixelMinimum + pixelMaximum) / 2;
								float pixelRange = (float)(Math.Abs((pixelMaximum - pixelMinimum) / 2) / zoomFactor);

								if (axis.m_bReversed)
								{
									pixelMinimum = pixelCenter - pixelRange;
									pixelMaximum = pixelCenter + pixelRange;
								}
								else
								{
									pixelMinimum = pixelCenter + pixelRange;
									pixelMaximum = pixelCenter - pixelRange;
								}

								double vMin, vMax;
								axis.CoordToValue(pixelMinimum, out vMin, true);
								axis.CoordToValue(pixelMaximum, out vMax, true);

								axis.m_dMinimumZoomStart = vMin;
								axis.m_dMaximumZoomStart = vMax;
							}
						}
					}
					else
					{
						//Check the segment the mouse location is at. Zoom only Y axes in graph segment at mouse location.
						GraphSegmentInfo info = qqflh;
						// The bounds test is inclusive and the loop does not stop at a match, so
						// every segment whose top..bottom rows contain the point has its Y axes
						// zoomed.
						for (int segmentIndex = 0; segmentIndex < info.SegmentCount; segmentIndex++)
						{
							float segmentTopPixel = info.SegmentTops[segmentIndex];
							float segmentHeightPixel = info.SegmentBottoms[segmentIndex] - segmentTopPixel;

							if (pointInt.Y >= segmentTopPixel && pointInt.Y <= info.SegmentBottoms[segmentIndex])
							{
								IList<AxisY> list = this.GetYAxesInSegment(segmentIndex);
								foreach (AxisY axis in list ?? Enumerable.Empty<AxisY>())
								{
									if (axis.m_bZoomingEnabled == false)
										continue;

									if (axis.m_scaleType == ScaleType.Linear)
									{
										// yCenter is the value under the cursor. diffMin is the
										// number of pixels from the segment top to the point, and
										// diffMax is from the point to the bottom row. Pixels
										// below the point hold lower values on a normal axis.
										// Example: top 0, height 101, Y 25, range 0..100, factor
										// 2. Then yCenter is 75, diffMin 25 and diffMax 75, so the
										// range becomes 37.5..87.5 with 75 still at pixel 25.
										double yCenter = axis.SegmentCoordToValue(pointInt.Y, segmentTopPixel, segmentHeightPixel);
										double dValue1 = axis.m_dMaximum - axis.m_dMinimum;
										double dValue2 = 1.0 / zoomFactor * dValue1;
										double diffMin = pointInt.Y - segmentTopPixel;
										double diffMax = segmentTopPixel + (segmentHeightPixel - 1) - pointInt.Y;

										if (!axis.m_bReversed)
										{
											axis.m_dMinimumZoomStart = yCenter - dValue2 * diffMax / ((double)segmentHeightPixel - (double)pointScale);
											axis.m_dMaximumZoomStart = yCenter + dValue2 * diffMin / ((double)segmentHeightPixel - (double)pointScale);
										}
										else
										{
											axis.m_dMinimumZoomStart = yCenter - dValue2 * diffMin / ((double)segmentHeightPixel - (double)pointScale);
											axis.m_dMaximumZoomStart = yCenter + dValue2 * diffMax / ((double)segmentHeightPixel - (double)pointScale);
										}
									}
									else
									{
										axis.SegmentCoordToValue(pointInt.Y, segmentTopPixel, segmentHeightPixel);
										// Non-linear scale: both pixel distances to the segment
										// edges shrink by zoomFactor and are mapped back to
										// values. On a normal axis the upper pixel (smaller Y)
										// gives the larger value, so coordMin becomes the maximum.
										double diffMin = pointInt.Y - segmentTopPixel;
										double diffMax = segmentTopPixel + (segmentHeightPixel - pointScale) - pointInt.Y;
										double diffMinPixel = 1.0 / zoomFactor * diffMin;
										double diffMaxPixel = 1.0 / zoomFactor * diffMax;

										double coordMin = axis.SegmentCoordToValue((float)(pointInt.Y - diffMinPixel), segmentTopPixel, segmentHeightPixel);
										double coordMax = axis.SegmentCoordToValue((float)(pointInt.Y + diffMaxPixel), segmentTopPixel, segmentHeightPixel);

										if (!axis.m_bReversed)
										{
											axis.m_dMinimumZoomStart = coordMax;
											axis.m_dMaximumZoomStart = coordMin;
										}
										else
										{
											axis.m_dMinimumZoomStart = coordMin;
											axis.m_dMaximumZoomStart = coordMax;
										}
									}
								}
							}
						}
					}
				}

				if (bCheckYZooming)
				{
					// Margins are recomputed from defaults using new list copies of both axis
					// collections, with bFinalZoom passed through. Axis ranges are then updated
					// unless qqfle is set, and the automatic labels are refreshed.
					this.RestoreGraphMarginsUsingDefaultMargins(m_listXAxes != null ? new List<AxisX>(m_listXAxes) : null, m_listYAxes != null ? new List<AxisY>(m_listYAxes) : null, true, bFinalZoom);

					if (qqfle == false)
					{
						this.UpdateXAxesRanges(m_listXAxes, m_listYAxes);
						this.UpdateYAxesRanges();
					}

					if (m_autoLabelLocator != null)
						m_autoLabelLocator.UpdateLabels();

					// Zooming flags the scissor state as Changed, whereas OnClassicScaleModified
					// sets it to Reset.
					m_rectifResetScissor = EnumResetScissor2D.Changed;
				}

				lock (m_scene.m_objInternalViewChange)
				{
					m_scene.m_iInternalViewChange--;
				}
			}
		}

		/// <summary>
		/// Runs the base handling first, then sets the scissor state to Reset.
		/// </summary>
		internal override void OnClassicScaleModified()
		{
			base.OnClassicScaleModified();

			m_rectifResetScissor = EnumResetScissor2D.Reset;
		}

		/// <summary>
		/// Maps one value pair to a pixel. X goes through the axis, and Y is computed inside a band
		/// starting at yOffsetPixels, heightPixels tall. Without a scene it returns (NaN, NaN).
		/// Linear example: offset 10, height 101, range 0..50, value 25. The slope is 2, so Y = 10
		/// + 100 - 50 = 60.
		/// </summary>
		internal Arction.RenderingDefinitions.PointFloat OnTransform(double xValue, double yValue, float yOffsetPixels, float heightPixels, AxisX axisX, AxisY axisY)
		{
			if (m_scene == null)
				return new Arction.RenderingDefinitions.PointFloat(float.NaN, float.NaN);

			Arction.RenderingDefinitions.PointFloat pointfReturn = new Arction.RenderingDefinitions.PointFloat();

			double dSlopeYInternal;
			dSlopeYInternal = 0.0;

			pointfReturn.X = axisX.ValueToCoord(xValue, false, null);

			if (axisY.m_scaleType == ScaleType.Linear)
			{
				// A zero range leaves the slope at 0, so every value lands on the bottom row, or
				// on the top row when reversed.
				if ((axisY.m_dMaximum - axisY.m_dMinimum) != 0)
					dSlopeYInternal = (heightPixels - 1f) / (axisY.m_dMaximum - axisY.m_dMinimum);

				if (axisY.m_bReversed)
					pointfReturn.Y = yOffsetPixels - (float)((yValue - axisY.m_dMinimum) * -dSlopeYInternal);
				else
					pointfReturn.Y = yOffsetPixels + (float)heightPixels - 1 - (float)((yValue - axisY.m_dMinimum) * dSlopeYInternal);
			}
			else
			{
				// Logarithmic Y interpolates the LogWrap value between the axis' m_zoomD and
				// m_zoomH over heightPixels - 1 rows.
				if (axisY.m_bReversed)
					pointfReturn.Y = yOffsetPixels + (float)((axisY.LogWrap(yValue) - axisY.m_zoomD) * ((float)heightPixels - 1) / (axisY.m_zoomH - axisY.m_zoomD));
				else
					pointfReturn.Y = yOffsetPixels + (float)heightPixels - 1 - (float)((axisY.LogWrap(yValue) - axisY.m_zoomD) * ((float)heightPixels - 1) / (axisY.m_zoomH - axisY.m_zoomD));
			}

			return pointfReturn;
		}

		/// <summary>
		/// Returns a new pixel array of the same length, or an empty array for null input or a
		/// missing scene. X spans the scene width less both margins and uses the passed
		/// xAxisValueMinimum..Maximum, not the axis' own range.
		/// </summary>
		internal Arction.RenderingDefinitions.PointFloat[] ComputePolylineCoordinates(PointFloat[] pointsAxisValues, float yOffsetPixels, float heightPixels, double xAxisValueMinimum, double xAxisValueMaximum, AxisX axisX, AxisY axisY)
		{
			if (pointsAxisValues == null || m_scene == null)
				return new Arction.RenderingDefinitions.PointFloat[0];

			int count = pointsAxisValues.Length;
			Arction.RenderingDefinitions.PointFloat[] pointsPixels = new Arction.RenderingDefinitions.PointFloat[count];

			double slopeXInternal = 0.0;
			double dSlopeYInternal = 0.0;

			// Fast path for two linear axes. Each coordinate is a start pixel plus offset times
			// slope, and reversal moves the start to the opposite edge and negates the slope.
			if (axisY.m_scaleType == ScaleType.Linear && axisX.m_scaleType == ScaleType.Linear)
			{
				if (xAxisValueMaximum - xAxisValueMinimum != 0)
					slopeXInternal = (m_scene.m_width - 1 - m_iMarginLeft - m_iMarginRight) / (xAxisValueMaximum - xAxisValueMinimum);

				if (axisY.m_dMaximum - axisY.m_dMinimum != 0)
					dSlopeYInternal = (heightPixels - 1f) / (axisY.m_dMaximum - axisY.m_dMinimum);

				float startX = m_iMarginLeft;
				// Normal Y starts at the band's bottom row because pixel rows grow downward while
				// values grow upward.
				float startY = yOffsetPixels + heightPixels - 1f;

				if (axisX.m_bReversed)
				{
					startX = m_scene.m_width - m_iMarginRight;
					slopeXInternal = -slopeXInternal;
				}

				if (axisY.m_bReversed)
				{
					startY = yOffsetPixels;
					dSlopeYInternal = -dSlopeYInternal;
				}

				double yMinimum = axisY.m_dMinimum;
				for (int i = 0; i < count; i++)
				{
					pointsPixels[i].X = startX + (float)((pointsAxisValues[i].X - xAxisValueMinimum) * slopeXInternal);
					pointsPixels[i].Y = startY - (float)((pointsAxisValues[i].Y - yMinimum) * dSlopeYInternal);
				}
				return pointsPixels;
			}

			// Mixed scales are handled in two passes over the array, one for X and one for Y, each
			// choosing a linear or logarithmic mapping.
			if (axisX.m_scaleType == ScaleType.Linear)
			{
				if (xAxisValueMaximum - xAxisValueMinimum != 0)
					slopeXInternal = (m_scene.m_width - 1 - m_iMarginLeft - m_iMarginRight) / (xAxisValueMaximum - xAxisValueMinimum);

				if (axisX.m_bReversed)
				{
					for (int i = 0; i < count; i++)
						pointsPixels[i].X = (float)m_scene.m_width - (float)m_iMarginRight - (float)((pointsAxisValues[i].X - xAxisValueMinimum) * slopeXInternal);
				}
				else
				{
					for (int i = 0; i < count; i++)
						pointsPixels[i].X = m_iMarginLeft + (float)((pointsAxisValues[i].X - xAxisValueMinimum) * slopeXInternal);
				}
			}
			else
			{
				// Logarithmic X places each LogWrap value between the wrapped minimum and maximum
				// across the plot width, measured from the left margin or, when reversed, from the
				// right.
				double posMinWrapped = axisX.LogWrap(xAxisValueMinimum);
				double posRange = axisX.LogWrap(xAxisValueMaximum) - posMinWrapped;

				if (axisX.m_bReversed)
				{
					for (int i = 0; i < count; i++)
						pointsPixels[i].X = (float)m_scene.m_width - (float)m_iMarginRight - (float)((axisX.LogWrap(pointsAxisValues[i].X) - posMinWrapped) * (float)(m_scene.m_width - 1 - m_iMarginLeft - m_iMarginRight) / posRange);
				}
				else
				{
					for (int i = 0; i < count; i++)
						pointsPixels[i].X = m_iMarginLeft + (float)((axisX.LogWrap(pointsAxisValues[i].X) - posMinWrapped) * (float)(m_scene.m_width - 1 - m_iMarginLeft - m_iMarginRight) / posRange);
				}
			}

			if (axisY.m_scaleType == ScaleType.Linear)
			{
				// Same linear and logarithmic Y mappings as OnTransform, applied to every point.
				if ((axisY.m_dMaximum - axisY.m_dMinimum) != 0)
					dSlopeYInternal = (heightPixels - 1f) / (axisY.m_dMaximum - axisY.m_dMinimum);

				if (axisY.m_bReversed)
				{
					for (int i = 0; i < count; i++)
						pointsPixels[i].Y = yOffsetPixels - (float)((pointsAxisValues[i].Y - axisY.m_dMinimum) * -dSlopeYInternal);
				}
				else
				{
					for (int i = 0; i < count; i++)
						pointsPixels[i].Y = yOffsetPixels + (float)heightPixels - 1 - (float)((pointsAxisValues[i].Y - axisY.m_dMinimum) * dSlopeYInternal);
				}
			}
			else
			{
				if (axisY.m_bReversed)
				{
					for (int i = 0; i < count; i++)
						pointsPixels[i].Y = yOffsetPixels + (float)((axisY.LogWrap(pointsAxisValues[i].Y) - axisY.m_zoomD) * (heightPixels - 1f) / (axisY.m_zoomH - axisY.m_zoomD));
				}
				else
				{
					for (int i = 0; i < count; i++)
						pointsPixels[i].Y = yOffsetPixels + heightPixels - 1f - (float)((axisY.LogWrap(pointsAxisValues[i].Y) - axisY.m_zoomD) * (heightPixels - 1f) / (axisY.m_zoomH - axisY.m_zoomD));
				}
			}

			return pointsPixels;
		}

		/// <summary>
		/// Fills pointsAxisValues with pixel positions for an intensity grid. It reuses the outer
		/// array when its dimensions match the requested ones. All settings are packed into an
		/// IntensGridComputePoints object whose row callbacks run under Parallel.For, one call per
		/// row index. A null grid or missing scene sets the array to null.
		/// </summary>
		internal void ComputeIntensityPolylineCoordinates(ref IntensityRenderingPoint[][] pointsAxisValues, IntensitySeriesBase intensitySeries, bool yPixelsInvert, bool xPixelsInvert, IntensityGridValuesDataOrder dataOrder, int invertY, IntensityPoint[,] intensGridData, float yOffsetPixels, float heightPixels, double posMinimumX, double posMaximumX, AxisX axisX, AxisY axisY, int arrayDimensionOne, int arrayDimensionTwo)
		{
			IntensGridComputePoints param = new IntensGridComputePoints();
			param.arrayDimensionTwo = arrayDimensionTwo;
			param.intensGridData = intensGridData;
			param.posMinimumX = posMinimumX;
			param.arrayDimensionOne = arrayDimensionOne;
			param.yPixelsInvert = yPixelsInvert;
			param.intensitySeries = intensitySeries;
			param.xPixelsInvert = xPixelsInvert;
			param.axisX = axisX;
			param.view = this;
			param.posOffsetTop = yOffsetPixels;
			param.axisY = axisY;
			param.intensityHeight = heightPixels;

			if (param.intensGridData == null || m_scene == null)
			{
				pointsAxisValues = null;
				return;
			}

			if (pointsAxisValues == null || pointsAxisValues.Length != param.arrayDimensionOne || pointsAxisValues[0].Length != param.arrayDimensionTwo)
				pointsAxisValues = new IntensityRenderingPoint[param.arrayDimensionOne][];
			param.pointsPixels = pointsAxisValues;

			param.slopeXInternal = 0;
			param.slopeYInternal = 0;

			// The default colour handed to the callbacks is white, stored as ARGB.
			param.color = Arction.RenderingDefinitions.ColorRD.White.ToArgb();

			// Linear/linear grids compute both coordinates in one parallel pass and return early.
			// The separate Y passes at the end run only for other scale combinations.
			if ((param.axisX.m_scaleType == ScaleType.Linear) && (param.axisY.m_scaleType == ScaleType.Linear))
			{
				IntensGridComputePointsXLinearYLinear param2 = new IntensGridComputePointsXLinearYLinear();
				param2.param = param;

				if (posMaximumX - param.posMinimumX != 0)
					param.slopeXInternal = (m_scene.m_width - 1 - m_iMarginLeft - m_iMarginRight) / (posMaximumX - param.posMinimumX);

				if (param.axisY.m_dMaximum - param.axisY.m_dMinimum != 0)
					param.slopeYInternal = (param.intensityHeight - 1.0f) / (param.axisY.m_dMinimum - param.axisY.m_dMaximum);

				float posIntensOffsetLeft2 = m_iMarginLeft;
				float posIntensOffsetWidth = m_scene.m_width - m_iMarginRight;

				// With invertY 0 and a global graph and layout info on the axis, X uses that
				// graph's pixel rectangle (truncated to int), its pixels-per-value and its range
				// start instead of the scene margins and posMinimumX.
				if (invertY == 0 && param.axisX.m_globalGraph != null && param.axisX.m_layoutInfo != null)
				{
					posIntensOffsetLeft2 = (int)param.axisX.m_globalGraph.DimensionRect.Left;
					posIntensOffsetWidth = (int)param.axisX.m_globalGraph.DimensionRect.Right;

					param.slopeXInternal = param.axisX.m_layoutInfo.m_EffectiveMargins.m_dPixelsPerValue;
					param.posMinimumX = param.axisX.m_globalGraph.RangeStart;
				}

				param2.xStartPixel = posIntensOffsetLeft2;
				param2.xOffset = LightningChart.INVERT_X_OFFSET;

				// Reversed X starts at the right offset and negates both the slope and the
				// LightningChart.INVERT_X_OFFSET shift.
				if (param.axisX.m_bReversed)
				{
					param2.xStartPixel = posIntensOffsetWidth;
					param.slopeXInternal = -param.slopeXInternal;
					param2.xOffset = -param2.xOffset;
				}

				param2.yStartPixel = param.posOffsetTop + param.intensityHeight - 1f;

				if (param.axisY.m_bReversed)
				{
					param2.yStartPixel = param.posOffsetTop;
					param.slopeYInternal = -param.slopeYInternal;
				}

				param2.yMinimum = param.axisY.m_dMinimum;

				System.Threading.Tasks.Parallel.For(0, param.arrayDimensionOne, Arction.WinForms.Charting.LightningChart.DefaultParallelForOptions, param2.OnComputePointsComputeXLinearYLinear);
				return;
			}

			// Logarithmic X stores the wrapped minimum and the wrapped span, and the reversed case
			// starts from the scene's right margin.
			if (param.axisX.m_scaleType == ScaleType.Logarithmic)
			{
				IntensGridComputePointsLogaritmicX paramLog = new IntensGridComputePointsLogaritmicX();
				paramLog.param = param;
				paramLog.posInternalMin = param.axisX.LogWrap(param.posMinimumX);
				double posInternalMax = param.axisX.LogWrap(posMaximumX);
				paramLog.slopeInternal = posInternalMax - paramLog.posInternalMin;

				paramLog.widthPixels = (m_scene.m_width - 1 - m_iMarginLeft - m_iMarginRight);

				if (param.axisX.m_bReversed)
				{
					IntensGridComputePointsLogaritmicX_Reversed param2 = new IntensGridComputePointsLogaritmicX_Reversed();
					param2.param = paramLog;
					param2.posOffsetLeft = m_scene.m_width - m_iMarginRight;
					System.Threading.Tasks.Parallel.For(0, param.arrayDimensionOne, Arction.WinForms.Charting.LightningChart.DefaultParallelForOptions, param2.OnComputePointsComputeLogaritmicX_Reversed);
				}
				else
				{
					System.Threading.Tasks.Parallel.For(0, param.arrayDimensionOne, Arction.WinForms.Charting.LightningChart.DefaultParallelForOptions, paramLog.OnComputePointsComputeLogaritmicX);
				}
			}
			else
			{
				// For remaining X scales, both slopes come from the scene width and the axis
				// range, with the same global-graph override as the linear/linear path.
				IntensGridComputePointsLinearX param2 = new IntensGridComputePointsLinearX();
				param2.param = param;

				if (posMaximumX - param.posMinimumX != 0)
					param.slopeXInternal = (m_scene.m_width - 1 - m_iMarginLeft - m_iMarginRight) / (posMaximumX - param.posMinimumX);

				if (param.axisY.m_dMaximum - param.axisY.m_dMinimum != 0)
					param.slopeYInternal = (param.intensityHeight - 1.0f) / (param.axisY.m_dMaximum - param.axisY.m_dMinimum);

				param2.posOffsetRight = m_scene.m_width - m_iMarginRight;

				if (invertY == 0 && param.axisX.m_globalGraph != null && param.axisX.m_layoutInfo != null)
				{
					param2.posOffsetRight = param.axisX.m_globalGraph.DimensionRect.Right;
					param.slopeXInternal = param.axisX.m_layoutInfo.m_EffectiveMargins.m_dPixelsPerValue;
					param.posMinimumX = param.axisX.m_globalGraph.RangeStart;
				}

				if (param.axisX.m_bReversed)
				{
					System.Threading.Tasks.Parallel.For(0, param.arrayDimensionOne, Arction.WinForms.Charting.LightningChart.DefaultParallelForOptions, param2.OnComputePointsComputeLinearX_Reversed);
				}
				else
				{
					System.Threading.Tasks.Parallel.For(0, param.arrayDimensionOne, Arction.WinForms.Charting.LightningChart.DefaultParallelForOptions, param.OnComputePointsComputeLinearX);
				}
			}

			//Compute Y pixels
			if (param.axisY.m_scaleType == ScaleType.Linear)
			{
				if ((param.axisY.m_dMaximum - param.axisY.m_dMinimum) != 0)
					param.slopeYInternal = (param.intensityHeight - 1.0f) / (param.axisY.m_dMaximum - param.axisY.m_dMinimum);

				if (param.axisY.m_bReversed)
				{
					System.Threading.Tasks.Parallel.For(0, param.arrayDimensionOne, Arction.WinForms.Charting.LightningChart.DefaultParallelForOptions, param.OnComputePointsComputeYReversed);
				}
				else
				{
					System.Threading.Tasks.Parallel.For(0, param.arrayDimensionOne, Arction.WinForms.Charting.LightningChart.DefaultParallelForOptions, param.OnComputePointsComputeY);
				}
			}
			else
			{
				if (param.axisY.m_bReversed)
				{
					System.Threading.Tasks.Parallel.For(0, param.arrayDimensionOne, Arction.WinForms.Charting.LightningChart.DefaultParallelForOptions, param.OnComputePointsComputeLogaritmicY_Reversed);
				}
				else
				{
					System.Threading.Tasks.Parallel.For(0, param.arrayDimensionOne, Arction.WinForms.Charting.LightningChart.DefaultParallelForOptions, param.OnComputePointsComputeLogaritmicY);
				}
			}

			return;
		}

		/// <summary>
		/// Writes a polygon's pixel vertices into pointsPixels, reusing the array when its length
		/// matches. A null polygon or missing scene yields null. The X mapping prefers the axis'
		/// graph rectangle and effective-margins slope over the scene margins.
		/// </summary>
		internal void ComputeClosedPolylineCoordinates(int arrayDimensionOne, PointDouble2D[] polygon, float yOffsetPixels, float heightPixels, double posMinimumX, double posMaximumX, AxisX axisX, AxisY axisY, ref Arction.RenderingDefinitions.PointFloat[] pointsPixels)
		{
			if (polygon == null || m_scene == null)
			{
				pointsPixels = null;
				return;
			}

			int count = polygon.Length;

			if (pointsPixels == null || pointsPixels.Length != count)
				pointsPixels = new Arction.RenderingDefinitions.PointFloat[count];

			double slopeXInternal = 0;
			double slopeYInternal = 0;

			EffectiveMargins margins = axisX.m_EffectiveMargins;
			double range = posMaximumX - posMinimumX;

			float xMinPixel;
			float xMaxPixel;

			if (axisX.m_globalGraph != null)
			{
				xMinPixel = axisX.m_globalGraph.DimensionRect.Left;
				// The right limit is Right - 1 so that the reversed start pixel is the last column
				// inside the rectangle.
				xMaxPixel = axisX.m_globalGraph.DimensionRect.Right - 1f;
			}
			else
			{
				xMinPixel = m_iMarginLeft;
				xMaxPixel = m_scene.m_width - m_iMarginRight - 1;
			}

			// The slope comes from the margins' pixels-per-value when present, otherwise from the
			// plot width over the range, and stays 0 for a zero range.
			if (margins != null)
				slopeXInternal = margins.m_dPixelsPerValue;
			else if (range != 0)
				slopeXInternal = (m_scene.m_width - 1 - m_iMarginLeft - m_iMarginRight) / range;

			float invertAxisX = xMinPixel;

			if (axisX.m_bReversed)
			{
				invertAxisX = xMaxPixel;
				slopeXInternal = -slopeXInternal;
			}

			range = axisY.m_dMaximum - axisY.m_dMinimum;
			if (range != 0)
				slopeYInternal = (heightPixels - 1f) / range;

			float invertAxisY = yOffsetPixels + heightPixels - 1f;

			if (axisY.m_bReversed)
			{
				invertAxisY = yOffsetPixels;
				slopeYInternal = -slopeYInternal;
			}

			double yMinimum = axisY.m_dMinimum;

			// Dynamic-layout axes take their X range from the graph's range start and end, for
			// both the linear and the non-linear path.
			if (axisX.IsXDynamicLayout())
			{
				posMinimumX = axisX.m_globalGraph.RangeStart;
				posMaximumX = axisX.m_globalGraph.RangeEnd;
			}

			if ((axisX.m_scaleType == ScaleType.Linear) && (axisY.m_scaleType == ScaleType.Linear))
			{
				for (int i = 0; i < count; i++)
				{
					// In this overload both coordinates pass through MathRoutines.RoundToInt, and
					// the non-linear call below passes true for the same treatment.
					pointsPixels[i].X = MathRoutines.RoundToInt(invertAxisX + (float)((polygon[i].X - posMinimumX) * slopeXInternal));
					pointsPixels[i].Y = MathRoutines.RoundToInt(invertAxisY - (float)((polygon[i].Y - yMinimum) * slopeYInternal));
				}
				return;
			}

			this.ComputeNonLinearPolylineCoordinates(polygon, heightPixels - 1f, posMinimumX, posMaximumX, axisX, axisY, pointsPixels, slopeXInternal, slopeYInternal, invertAxisX, invertAxisY, true);
		}

		/// <summary>
		/// Allocating overload: it always returns a new array, maps X from the scene margins only,
		/// and passes roundToInt false on the non-linear path. It returns null for a null polygon
		/// or a missing scene.
		/// </summary>
		internal Arction.RenderingDefinitions.PointFloat[] ComputeClosedPolylineCoordinates(PointDouble2D[] polygon, float yOffsetPixels, float heightPixels, double posMinimumX, double posMaximumX, AxisX axisX, AxisY axisY)
		{
			if (polygon == null || m_scene == null)
				return null;

			int count = polygon.Length;

			Arction.RenderingDefinitions.PointFloat[] pointsPixels = new Arction.RenderingDefinitions.PointFloat[count];

			double slopeXInternal = 0;
			double slopeYInternal = 0;

			double range = posMaximumX - posMinimumX;
			if (range != 0)
				slopeXInternal = (m_scene.m_width - 1 - m_iMarginLeft - m_iMarginRight) / range;

			range = axisY.m_dMaximum - axisY.m_dMinimum;
			if (range != 0)
				slopeYInternal = (heightPixels - 1f) / range;

			float invertAxisX = m_iMarginLeft;
			float invertAxisY = yOffsetPixels + heightPixels - 1f;

			if (axisX.m_bReversed)
			{
				invertAxisX = m_scene.m_width - m_iMarginRight;
				slopeXInternal = -slopeXInternal;
			}

			if (axisY.m_bReversed)
			{
				invertAxisY = yOffsetPixels;
				slopeYInternal = -slopeYInternal;
			}

			double yMinimum = axisY.m_dMinimum;

			if ((axisX.m_scaleType == ScaleType.Linear) && (axisY.m_scaleType == ScaleType.Linear))
			{
				for (int i = 0; i < count; i++)
				{
					pointsPixels[i].X = invertAxisX + (float)((polygon[i].X - posMinimumX) * slopeXInternal);
					pointsPixels[i].Y = invertAxisY - (float)((polygon[i].Y - yMinimum) * slopeYInternal);
				}
			}
			else
			{
				this.ComputeNonLinearPolylineCoordinates(polygon, heightPixels - 1f, posMinimumX, posMaximumX, axisX, axisY, pointsPixels, slopeXInternal, slopeYInternal, invertAxisX, invertAxisY, false);
			}

			return pointsPixels;
		}

		/// <summary>
		/// Shared non-linear path. Linear axes reuse the precomputed slope and start pixel, while
		/// logarithmic axes interpolate LogWrap values across the graph-rectangle width (or the
		/// scene plot width) or across heightPixelsMinusOne rows.
		/// </summary>
		private void ComputeNonLinearPolylineCoordinates(PointDouble2D[] polygon, float heightPixelsMinusOne, double posMinimumX, double posMaximumX, AxisX axisX, AxisY axisY, Arction.RenderingDefinitions.PointFloat[] pointsPixels, double slopeXInternal, double slopeYInternal, float startXPixel, float startYPixel, bool roundToInt = true)
		{
			float widthPixels = 0f;
			if (axisX.m_globalGraph != null)
				widthPixels = axisX.m_globalGraph.DimensionRect.Width;
			else
				widthPixels = m_scene.m_width - 1 - m_iMarginLeft - m_iMarginRight;

			double posMinWrapped = axisX.LogWrap(posMinimumX);
			double posRangeX = axisX.LogWrap(posMaximumX) - posMinWrapped;
			// Negating the wrapped span on reversed axes makes the same add-to-start formula run
			// leftward from the right-hand start pixel.
			if (axisX.m_bReversed)
				posRangeX = -posRangeX;

			double yMinimum = axisY.m_dMinimum;
			double zoomD = axisY.m_zoomD;
			// Y is subtracted from the start row, and the reversed negation turns that into
			// downward growth from the top row.
			double posRangeY = axisY.m_zoomH - zoomD;
			if (axisY.m_bReversed)
				posRangeY = -posRangeY;

			bool bLinearX = axisX.m_scaleType == ScaleType.Linear;
			bool bLinearY = axisY.m_scaleType == ScaleType.Linear;

			int count = polygon.Length;
			for (int i = 0; i < count; i++)
			{
				if (bLinearX)
					pointsPixels[i].X = startXPixel + (float)((polygon[i].X - posMinimumX) * slopeXInternal);
				else
					pointsPixels[i].X = startXPixel + (float)((axisX.LogWrap(polygon[i].X) - posMinWrapped) * widthPixels / posRangeX);

				if (bLinearY)
					pointsPixels[i].Y = startYPixel - (float)((polygon[i].Y - yMinimum) * slopeYInternal);
				else
					pointsPixels[i].Y = startYPixel - (float)((axisY.LogWrap(polygon[i].Y) - zoomD) * heightPixelsMinusOne / posRangeY);

				if (roundToInt)
				{
					pointsPixels[i].X = MathRoutines.RoundToInt(pointsPixels[i].X);
					pointsPixels[i].Y = MathRoutines.RoundToInt(pointsPixels[i].Y);
				}
			}
		}

		/// <summary>
		/// Converts a pixel distance into a value distance along an axis, negated for reversed
		/// axes; any other axis type gives 0. Y uses pixelDistanceY over the segment height minus
		/// one. Example: range 0..100 and height 201 give 0.5 per pixel, so 10 pixels is 5. X uses
		/// pixelDistanceX over xPixels when positive, else the plot width, and a non-negative
		/// valuesDistance replaces the axis range.
		/// </summary>
		internal double GetCoordinateDistanceBetweenXPixels(AxisXYBase axis, int pixelDistanceX, int pixelDistanceY, int xPixels = -1, double valuesDistance = -1)
		{
			double coordinateDistance = 0;
			if (axis is AxisY)
			{
				double axisDistance = 0;
				float graphSegmentTop, graphSegmentHeight;
				(axis as AxisY).GetGraphSegmentTopAndHeight(out graphSegmentTop, out graphSegmentHeight);
				double denominator = graphSegmentHeight - 1f;
				if (denominator != 0)
				{
					axisDistance = (axis.m_dMaximum - axis.m_dMinimum) / denominator;
				}
				coordinateDistance = pixelDistanceY * axisDistance;
				if (axis.m_bReversed)
				{
					coordinateDistance = -coordinateDistance;
				}
			}
			else if (axis is AxisX)
			{
				// Only the X branch needs the scene, and returns 0 without one.
				if (m_scene == null)
					return 0;

				double axisDistance = 0;

				double xPixelDistance = 0;
				if (0 < xPixels)
					xPixelDistance = xPixels;
				else
					xPixelDistance = m_scene.m_width - 1 - m_iMarginLeft - m_iMarginRight;

				if (xPixelDistance != 0)
				{
					if (0 <= valuesDistance)
						axisDistance = valuesDistance / xPixelDistance;
					else
						axisDistance = (axis.m_dMaximum - axis.m_dMinimum) / xPixelDistance;
				}
				coordinateDistance = pixelDistanceX * axisDistance;

				if (axis.m_bReversed)
				{
					coordinateDistance = -coordinateDistance;
				}
			}
			return coordinateDistance;
		}
		#endregion
	}
}

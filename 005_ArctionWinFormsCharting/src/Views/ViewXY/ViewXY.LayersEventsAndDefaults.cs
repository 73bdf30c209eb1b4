/*
 * Keeps a 2D XY view's axes, segments and annotations consistent, frees cached drawing data, and
 * computes the vertical layout of its y-axes. When the layout changes, a change in chart width
 * resets the line buffers of the lite line series and sample data block series before the new size
 * is stored. RebuildYLayoutFromAxisState gives each y-axis a top and height for a layered or
 * stacked layout, and hands a segmented layout to the axis layout object. The x and y update
 * methods then size each visible axis, and the scale-break check reports when an x-axis needs a
 * new layout. Public properties bind assigned axes back to this view and report each change, and
 * the zoom, pan and gap events let users observe these operations.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.Annotations;
using Arction.WinForms.Charting.SeriesXY;
using Arction.WinForms.Charting.EventMarkers;
using Arction.RenderingEngine;

namespace Arction.WinForms.Charting.Views.ViewXY
{
	/// <summary>
	/// 2D XY graph view.
	/// </summary>
	/// <remarks>
	/// Please refer to <see cref="View2D"/> class for further information about 2D graph view features.
	/// </remarks>
	public partial class ViewXY : View2D
	{
		#region Function overrides

		/// <summary>
		/// Passes the x-axis list to the generic helper, together with the series' x-axis reference
		/// and assignment index by ref, so the helper can update both fields on the series; returns
		/// the helper's result.
		/// </summary>
		internal bool m_FindXAxisIndexForSeries(SeriesXY.SeriesBaseXY series)
		{
			return m_FindNewAxisWithID<AxisX>(m_listXAxes, series, ref series.m_axisX, ref series.m_iAssignXAxisIndex);
		}
		/// <summary>
		/// Same as the x-axis version, using the y-axis list and the series' y-axis fields.
		/// </summary>
		internal bool m_FindYAxisIndexForSeries(SeriesXY.SeriesBaseXY series)
		{
			return m_FindNewAxisWithID<AxisY>(m_listYAxes, series, ref series.m_axisY, ref series.m_iAssignYAxisIndex);
		}

		/// <summary>
		/// Determines y-axis segment for all y-axes.
		/// </summary>
		/// <returns>
		/// Index of the last y-axis whose segment could not be determined, or -1 if all y-axes have a segment assigned.
		/// </returns>
		internal int m_FindSegmentForYAxes()
		{
			// A null axis list counts as zero axes. -1 is also returned early for no axes, a
			// non-segmented layout or an empty segment list, so callers cannot tell these cases
			// apart from a full match.
			int yAxisCount = m_listYAxes != null ? m_listYAxes.Count : 0;
			if (yAxisCount <= 0)
				return -1;

			if (m_axisLayout.m_YAxesLayout != YAxesLayout.Segmented)
				return -1;

			var segments = m_axisLayout.m_listYAxisSegments;
			int segmentCount = segments.Count;
			if (segmentCount <= 0)
				return -1;


			// Holds the index of the last axis left without a segment, not a count; each later
			// miss overwrites it.
			int cntMissedY = -1;
			for (int iAxis = 0; iAxis < yAxisCount; iAxis++)
			{
				AxisY axis = m_listYAxes[iAxis];
				if (axis == null)
					continue;

				int iCurSegment = -1;
				// An existing segment reference takes priority over the stored index. If the
				// segment is still in the list, the index is resynced to its position; e.g. a
				// segment moved from position 2 to 0 sets m_iSegmentIndex to 0. If it was removed,
				// the stale reference is cleared and the index is tried next.
				if (axis.m_ySegment != null)
				{
					iCurSegment = segments.IndexOf(axis.m_ySegment);
					if (0 <= iCurSegment)
					{
						if (axis.m_iSegmentIndex == iCurSegment)
						{
							continue;
						}
						//adjust the index of the offset in the segment array.
						axis.m_iSegmentIndex = iCurSegment;
						continue;
					}
					else
						axis.m_ySegment = null;
				}

				// Fallback: an in-range stored index picks the segment. For example, with 3
				// segments, index 3 or -1 leaves the axis unassigned.
				if (0 <= axis.m_iSegmentIndex && axis.m_iSegmentIndex < segmentCount)
				{
					axis.m_ySegment = segments[axis.m_iSegmentIndex];
					iCurSegment = axis.m_iSegmentIndex;
				}

				// Reached only when neither a valid reference nor an in-range index exists; null
				// axes were skipped above and are never recorded.
				if (iCurSegment < 0)
				{
					cntMissedY = iAxis;
				}
			}

			return cntMissedY;
		}

		/// <summary>
		/// Assigns y-axes to annotations by their y-axis index.
		/// </summary>
		internal void CheckAnnotations_yAxis2Index()
		{
			// Resolves each annotation's y-axis from its stored index. An out-of-range index, an
			// empty axis list or a null axis list sets the reference to null, and a null
			// annotation list is treated as empty.
			IList<AxisY> axesY = this.YAxes;
			if (axesY != null)
			{
				if (axesY.Count > 0)
				{
					foreach (AnnotationXY annotation in m_listAnnotations ?? Enumerable.Empty<AnnotationXY>())
					{
						int iAx = annotation.m_iAssignYAxisIndex;
						if (0 <= iAx && iAx < axesY.Count)
						{
							annotation.m_axisY = axesY[iAx];
						}
						else
						{
							annotation.m_axisY = null;
						}
					}
				}
				else
				{
					foreach (AnnotationXY annotation in m_listAnnotations ?? Enumerable.Empty<AnnotationXY>())
					{
						annotation.m_axisY = null;
					}
				}
			}
			else
			{
				foreach (AnnotationXY annotation in m_listAnnotations ?? Enumerable.Empty<AnnotationXY>())
				{
					annotation.m_axisY = null;
				}
			}
		}

		/// <summary>
		/// Base disposal runs first. Then the view releases the intensity map handle, drops both
		/// drawing-data objects of each non-null intensity grid series, and asks each bitmap fill
		/// reachable from annotations, axis titles, bands and series titles to free its old drawing
		/// data.
		/// </summary>
		internal override void Layers_DisposeAllObjects()
		{
			base.Layers_DisposeAllObjects();

			// A negative map handle is treated as nothing to release; WrapRelease receives the
			// field by ref.
			if (m_plotContext != null &&
				m_map != null &&
				0 <= m_map.m_intensityMap)
			{
				ExtensionsClass.WrapRelease(m_plotContext, ref m_map.m_intensityMap);
			}

			if (m_listIntensityGridSeries != null &&
				0 < m_listIntensityGridSeries.Count)
			{
				foreach (IntensityGridSeries simap in m_listIntensityGridSeries)
				{
					if (simap == null)
						continue;

					DrawData.DisposeAndNull(ref simap.ddObjects1);
					DrawData.DisposeAndNull(ref simap.ddObjects2);

					simap.m_intensityGridInvalidated = -1;
				}
			}

			foreach (AnnotationXY annotation in m_listAnnotations ?? Enumerable.Empty<AnnotationXY>())
			{
				if (annotation.m_fill != null && annotation.m_fill.m_bitmapFill != null)
				{
					annotation.m_fill.m_bitmapFill.FreeOldDDs();
				}
			}
			foreach (var ax in m_listXAxes ?? Enumerable.Empty<AxisX>())
			{
				if (ax.m_title != null && ax.m_title.m_fill != null && ax.m_title.m_fill.m_bitmapFill != null)
				{
					ax.m_title.m_fill.m_bitmapFill.FreeOldDDs();
				}
			}
			foreach (var ay in m_listYAxes ?? Enumerable.Empty<AxisY>())
			{
				if (ay.m_title != null && ay.m_title.m_fill != null && ay.m_title.m_fill.m_bitmapFill != null)
				{
					ay.m_title.m_fill.m_bitmapFill.FreeOldDDs();
				}
			}

			foreach (Band area in m_listBands ?? Enumerable.Empty<Band>())
			{
				if (area.m_fill != null && area.m_fill.m_bitmapFill != null)
				{
					area.m_fill.m_bitmapFill.FreeOldDDs();
				}
				if (area.m_title != null && area.m_title.m_fill != null && area.m_title.m_fill.m_bitmapFill != null)
				{
					area.m_title.m_fill.m_bitmapFill.FreeOldDDs();
				}
			}

			// Event markers hold symbols that reference textures instead of bitmap fills, so they
			// are unreferenced rather than freed.
			foreach (ChartEventMarker series in m_listChartEventMarkers ?? Enumerable.Empty<ChartEventMarker>())
			{
				if (series.m_symbol != null)
				{
					series.m_symbol.UnreferenceFromTextures();
				}
			}

			foreach (AreaSeries poly in m_listAreaSeries ?? Enumerable.Empty<AreaSeries>())
			{
				if (poly.m_title != null && poly.m_title.m_fill != null && poly.m_title.m_fill.m_bitmapFill != null)
				{
					poly.m_title.m_fill.m_bitmapFill.FreeOldDDs();
				}
			}
			foreach (BarSeries poly in m_listBarSeries ?? Enumerable.Empty<BarSeries>())
			{
				if (poly.m_fill != null && poly.m_fill.m_bitmapFill != null)
				{
					poly.m_fill.m_bitmapFill.FreeOldDDs();
				}
				if (poly.m_title != null && poly.m_title.m_fill != null && poly.m_title.m_fill.m_bitmapFill != null)
				{
					poly.m_title.m_fill.m_bitmapFill.FreeOldDDs();
				}
			}
			foreach (ConstantLine poly in m_listConstantLineSeries ?? Enumerable.Empty<ConstantLine>())
			{
				if (poly.m_title != null && poly.m_title.m_fill != null && poly.m_title.m_fill.m_bitmapFill != null)
				{
					poly.m_title.m_fill.m_bitmapFill.FreeOldDDs();
				}
			}
			foreach (FreeformPointLineSeries poly in m_listFreeformPointLineSeries ?? Enumerable.Empty<FreeformPointLineSeries>())
			{
				if (poly.m_title != null && poly.m_title.m_fill != null && poly.m_title.m_fill.m_bitmapFill != null)
				{
					poly.m_title.m_fill.m_bitmapFill.FreeOldDDs();
				}
			}
			foreach (HighLowSeries poly in m_listHighLowSeries ?? Enumerable.Empty<HighLowSeries>())
			{
				if (poly.m_title != null && poly.m_title.m_fill != null && poly.m_title.m_fill.m_bitmapFill != null)
				{
					poly.m_title.m_fill.m_bitmapFill.FreeOldDDs();
				}
			}
			foreach (IntensityGridSeries poly in m_listIntensityGridSeries ?? Enumerable.Empty<IntensityGridSeries>())
			{
				if (poly.m_title != null && poly.m_title.m_fill != null && poly.m_title.m_fill.m_bitmapFill != null)
				{
					poly.m_title.m_fill.m_bitmapFill.FreeOldDDs();
				}
			}
			foreach (IntensityMeshSeries poly in m_listIntensityMeshSeries ?? Enumerable.Empty<IntensityMeshSeries>())
			{
				if (poly.m_title != null && poly.m_title.m_fill != null && poly.m_title.m_fill.m_bitmapFill != null)
				{
					poly.m_title.m_fill.m_bitmapFill.FreeOldDDs();
				}
			}
			foreach (LineCollection poly in m_listLineCollections ?? Enumerable.Empty<LineCollection>())
			{
				if (poly.m_title != null && poly.m_title.m_fill != null && poly.m_title.m_fill.m_bitmapFill != null)
				{
					poly.m_title.m_fill.m_bitmapFill.FreeOldDDs();
				}
			}
			foreach (PointLineSeries poly in m_listPointLineSeries ?? Enumerable.Empty<PointLineSeries>())
			{
				if (poly.m_title != null && poly.m_title.m_fill != null && poly.m_title.m_fill.m_bitmapFill != null)
				{
					poly.m_title.m_fill.m_bitmapFill.FreeOldDDs();
				}
			}
			foreach (PolygonSeries poly in m_listPolygonSeries ?? Enumerable.Empty<PolygonSeries>())
			{
				if (poly.m_fill != null && poly.m_fill.m_bitmapFill != null)
				{
					poly.m_fill.m_bitmapFill.FreeOldDDs();
				}
				if (poly.m_title != null && poly.m_title.m_fill != null && poly.m_title.m_fill.m_bitmapFill != null)
				{
					poly.m_title.m_fill.m_bitmapFill.FreeOldDDs();
				}
			}
			foreach (SampleDataSeries poly in m_listSampleDataSeries ?? Enumerable.Empty<SampleDataSeries>())
			{
				if (poly.m_title != null && poly.m_title.m_fill != null && poly.m_title.m_fill.m_bitmapFill != null)
				{
					poly.m_title.m_fill.m_bitmapFill.FreeOldDDs();
				}
			}
			foreach (StockSeries poly in m_listStockStickSeries ?? Enumerable.Empty<StockSeries>())
			{
				if (poly.m_title != null && poly.m_title.m_fill != null && poly.m_title.m_fill.m_bitmapFill != null)
				{
					poly.m_title.m_fill.m_bitmapFill.FreeOldDDs();
				}
			}
		}

		/// <summary>
		/// The new width is compared with the stored graph-area width before that width is
		/// overwritten. Only a width change resets m_arrayLinesAllocated to -1 on each lite line,
		/// lite freeform line and sample data block series; a change in height alone leaves them
		/// untouched.
		/// </summary>
		internal override void Layers_OnLayoutChanged(int chartWidth, int chartHeight)
		{
			base.Layers_OnLayoutChanged(chartWidth, chartHeight);

			if (m_graphArea.Width != chartWidth)
			{
				if (m_listLiteFreeformLineSeries != null)
				{
					foreach (LiteFreeformLineSeries ser in m_listLiteFreeformLineSeries ?? Enumerable.Empty<LiteFreeformLineSeries>())
					{
						ser.m_arrayLinesAllocated = -1;
					}
				}

				if (m_listLiteLineSeries != null)
				{
					foreach (LiteLineSeries ser in m_listLiteLineSeries ?? Enumerable.Empty<LiteLineSeries>())
					{
						ser.m_arrayLinesAllocated = -1;
					}
				}

				if (m_listSampleDataBlockSeries != null)
				{
					foreach (SampleDataBlockSeries ser in m_listSampleDataBlockSeries ?? Enumerable.Empty<SampleDataBlockSeries>())
					{
						ser.m_arrayLinesAllocated = -1;
					}
				}
			}
			// Stored only after the comparison above; assigning it earlier would hide the width
			// change from the next call as well.
			m_graphArea.Width = chartWidth;
			m_graphArea.Height = chartHeight;
		}

		/// <summary>
		/// Updates y-axis layout data.
		/// </summary>
		/// <returns>True if the layout of any y-axis changed.</returns>
		internal bool RebuildYLayoutFromAxisState()
		{
			// Lays out the graph area once if there is no plot context yet. If there is still
			// none, no layout can be computed and the method returns false.
			if (m_plotContext == null)
			{
				LayoutGraphArea(this);
			}

			if (m_plotContext == null)
			{
				return false;
			}

			// One extra pixel of bottom margin, subtracted together with the view margins and one
			// more pixel from the plot height.
			const int c_iMarginBottom = 1;
			// Without an axis layout object, the defaults are a layered layout with no gap. A
			// segmented layout is delegated entirely to the axis layout object, which returns its
			// own changed flag.
			YAxesLayout layout = YAxesLayout.Layered;
			int gap = 0;
			if (m_axisLayout != null)
			{
				layout = m_axisLayout.m_YAxesLayout;
				gap = m_axisLayout.m_iSegmentsGap;

				if (layout == YAxesLayout.Segmented)
				{
					return m_axisLayout.BuildLayoutFromYAxisState(this);
				}
			}

			int iYAxesIndex = m_listYAxes.Count - 1;
			// Returns false when there are no y-axes, or when legend boxes are auto-spaced but the
			// top paddings have not been computed yet.
			if (iYAxesIndex < 0 || m_bAutoSpaceLegendBoxes && m_plotContext.AutoPaddings.Top == null)
			{
				return false;
			}

			//Total height available for axes.
			float totalHeightY = m_plotContext.PlotHeight - this.m_iMarginTop - this.m_iMarginBottom - c_iMarginBottom - 1;
			// Clamped to at least one pixel. For example, a plot height of 300 with top and bottom
			// margins of 10 and 20 gives 300-10-20-1-1 = 268.
			if (totalHeightY < 1)
			{
				totalHeightY = 1;
			}

			float initHeightY = totalHeightY;

			int top = m_iMarginTop + 1;
			bool bForceRedraw = false;
			// Every non-null axis gets the same top and the full height, reduced by the first
			// entry's top and bottom auto-paddings. bForceRedraw collects any difference from the
			// previous values, and each axis is flagged to apply its layout.
			if (layout == YAxesLayout.Layered)
			{
				if (m_bAutoSpaceLegendBoxes)
				{
					totalHeightY -= m_plotContext.AutoPaddings.Top[0];
					totalHeightY -= m_plotContext.AutoPaddings.Bottom[0];
					top += (int)m_plotContext.AutoPaddings.Top[0];
				}
				for (int iYAxis = 0; iYAxis < m_listYAxes.Count; iYAxis++)
				{
					if (m_listYAxes[iYAxis] != null)
					{
						bForceRedraw |= !(m_listYAxes[iYAxis]._Plot_Layout_Top == top);
						bForceRedraw |= !(m_listYAxes[iYAxis]._Plot_Layout_Height == totalHeightY);

						m_listYAxes[iYAxis]._Plot_Layout_Top = top;
						m_listYAxes[iYAxis]._Plot_Layout_Height = totalHeightY;
						m_listYAxes[iYAxis].m_bApplyLayoutForced = true;
					}
				}
			}
			else
			{
				if (layout == YAxesLayout.Stacked)
				{
					// N stacked axes share N-1 gaps. For example, 268 px with 3 axes and a gap of
					// 10 gives (268-20)/3 = 82.67 px per axis, before legend paddings are
					// subtracted.
					totalHeightY -= (iYAxesIndex * gap);

					if (m_bAutoSpaceLegendBoxes)
					{
						for (int iSeg = 0; iSeg <= iYAxesIndex; iSeg++)
						{
							totalHeightY -= m_plotContext.AutoPaddings.Top[iSeg];
							totalHeightY -= m_plotContext.AutoPaddings.Bottom[iSeg];
						}
					}

					totalHeightY /= m_listYAxes.Count;
					// If gaps and paddings leave less than one pixel per axis, the unreduced
					// height is split evenly with no gap. YAxisGapChanged then reports the
					// averaged height to subscribers.
					if (totalHeightY < 1)
					{
						totalHeightY = initHeightY / m_listYAxes.Count;
						gap = 0;

						if (YAxisGapChanged != null)
						{
							//Notify to users that gap do not fit
							YAxisGapChanged(this, new YAxisGapChangedEventArgs()
							{
								AveragedHeight = totalHeightY,
							});
						}
					}

					// The exact pitch per axis is kept as a float, while heights are truncated to
					// whole pixels. fPos tracks the whole-pixel position reached so far, and an
					// axis gets one extra pixel once the exact position runs more than one pixel
					// ahead. For example, with a pitch of 92.67 and a height of 82, the axis at
					// index 2 sees 185.33-184 = 1.33 and gets 83.
					float fAxisHeightWithGap = totalHeightY + gap;
					totalHeightY = (int)totalHeightY;
					float totalHeightYfAxes = totalHeightY;
					float fPos = 0;
					for (int iYAxis = 0; iYAxis < iYAxesIndex; iYAxis++)
					{
						if (m_bAutoSpaceLegendBoxes)
							top += (int)m_plotContext.AutoPaddings.Top[iYAxis];

						if ((1 < ((fAxisHeightWithGap * iYAxis) - fPos)))
						{
							totalHeightY = totalHeightYfAxes + 1;
						}
						else
						{
							totalHeightY = totalHeightYfAxes;
						}

						bForceRedraw |= !(m_listYAxes[iYAxis]._Plot_Layout_Top == top);
						bForceRedraw |= !(m_listYAxes[iYAxis]._Plot_Layout_Height == totalHeightY);
						// bForceRedraw is cumulative, so once any axis differs, every later axis
						// is rewritten even if its own values match.
						if (bForceRedraw)
						{
							m_listYAxes[iYAxis]._Plot_Layout_Top = top;
							m_listYAxes[iYAxis]._Plot_Layout_Height = totalHeightY;
						}

						// top advances as an integer and fPos as a float, by the same height plus
						// gap, which keeps the rounding comparison above in step.
						top += (int)(totalHeightY) + gap;
						fPos += totalHeightY + gap;

						if (m_bAutoSpaceLegendBoxes)
							top += (int)m_plotContext.AutoPaddings.Bottom[iYAxis];
					}

					if (m_bAutoSpaceLegendBoxes)
						top += (int)m_plotContext.AutoPaddings.Top[iYAxesIndex];

					//last axis gets whatever is remaining to fill the area.
					float bottom = m_plotContext.PlotHeight - m_iMarginBottom - top - 1;
					// The last axis takes whatever height remains down to the bottom margin. This
					// absorbs all rounding from the earlier axes, and the result is clamped at
					// zero.
					if (bottom < 0)
					{
						bottom = 0;
					}

					bForceRedraw |= !(m_listYAxes[iYAxesIndex]._Plot_Layout_Top == top);
					bForceRedraw |= !(m_listYAxes[iYAxesIndex]._Plot_Layout_Height == bottom);

					if (bForceRedraw)
					{
						m_listYAxes[iYAxesIndex]._Plot_Layout_Top = top;
						m_listYAxes[iYAxesIndex]._Plot_Layout_Height = bottom;
						m_listYAxes[iYAxesIndex].m_bApplyLayoutForced = true;
					}

					if (m_bAutoSpaceLegendBoxes)
						m_listYAxes[iYAxesIndex]._Plot_Layout_Height -= (int)m_plotContext.AutoPaddings.Bottom[iYAxesIndex];
				}
			}
			// This clamp and the forced-layout flag on the last axis apply after both the layered
			// and the stacked branch.
			if (m_listYAxes[iYAxesIndex]._Plot_Layout_Height < 0)
			{
				m_listYAxes[iYAxesIndex]._Plot_Layout_Height = 0;
			}
			m_listYAxes[iYAxesIndex].m_bApplyLayoutForced = true;

			return bForceRedraw;
		}

		/// <summary>
		/// m_xAxesTotalWidthPixels is zeroed first, so only visible axes add to it. Each visible
		/// axis has its cached size and min/max balance reset to -1, then has its pixel size
		/// recalculated from its current minimum and maximum.
		/// </summary>
		internal void Layers_UpdateXAxes(int chartWidth, LightningChart.Indeed3Dpointer xdc)
		{
			this.m_xAxesTotalWidthPixels = 0;

			if (this.m_listXAxes != null && 0 < this.m_listXAxes.Count)
			{
				for (int i = 0; i < this.m_listXAxes.Count; i++)
				{
					AxisX axis = this.m_listXAxes[i];
					if (axis.m_bVisible)
					{
						axis.m_actualPixelSize = -1;
						axis.m_dMinMaxPixelBalance = -1;
						axis.m_actualPixelSize = axis.CalculatePixelSize(this.m_axisLayout, i, axis.m_dMinimum, axis.m_dMaximum, xdc, chartWidth, false);
						this.m_xAxesTotalWidthPixels += axis.m_actualPixelSize;
					}
				}
			}
		}
		/// <summary>
		/// For each visible y-axis, stores the result of the axis layout assignment; the caption
		/// height output is discarded and chartWidth is not used.
		/// </summary>
		internal void Layers_UpdateYAxes(int chartWidth, LightningChart.Indeed3Dpointer xdc)
		{
			if (this.m_listYAxes != null && 0 < this.m_listYAxes.Count)
			{
				for (int i = 0; i < this.m_listYAxes.Count; i++)
				{
					AxisY axis = this.m_listYAxes[i];
					if (axis.m_bVisible)
					{
						double a_axisCaptionHeightInPixels = 0;
						axis.m_rectGaugeMaxCountOfCaptions = axis.YAxisLayout_AssignAssignAxisLayout(this.m_axisLayout, xdc, out a_axisCaptionHeightInPixels);
					}
				}
			}
		}

		/// <summary>
		/// Gets the zoom padding of the 2D view.
		/// </summary>
		/// <returns>Empty padding.</returns>
		protected override Padding GetZoomPadding()
		{
			return new Padding(0);
		}

		/// <summary>
		/// Checks whether the count of scale breaks of any x-axis has changed.
		/// </summary>
		/// <returns>True if a changed x-axis was found.</returns>
		internal bool Layers_CheckAxesXYLayoutChanges()
		{
			// Updates and reports only the first x-axis whose user scale-break count differs from
			// its cached count. Further changed axes are picked up on later calls, and axes with a
			// null user list are skipped.
			if (m_listXAxes != null)
			{
				for (int i = 0; i < m_listXAxes.Count; i++)
				{
					if (m_listXAxes[i].m_listScaleBreaksFromUser != null &&
						m_listXAxes[i].m_cachedScaleBreaksCount != m_listXAxes[i].m_listScaleBreaksFromUser.Count)
					{
						m_listXAxes[i].m_cachedScaleBreaksCount = m_listXAxes[i].m_listScaleBreaksFromUser.Count;
						return true;
					}
				}
			}
			return false;
		}

		#endregion

		#region Events

		/// <summary>
		/// Occurs when zooming is starting from the series
		/// </summary>
		[Category("Chart")]
		[Description("Zooming is about to start.")]
		public event BeforeZoomingEventHandler BeforeZooming;

		/// <summary>
		/// Occurs before panning
		/// </summary>
		[Category("Chart")]
		[Description("Panning is about to start.")]
		public event BeforePanningEventHandler BeforePanning;

		/// <summary>
		/// Occurs when axis has been zoomed
		/// </summary>
		[Category("Chart")]
		[Description("Zooming has ended.")]
		public event ZoomedEventHandler Zoomed;

		/// <summary>
		/// Occurs when axis has been panned
		/// </summary>
		[Category("Chart")]
		[Description("Panning has ended.")]
		public event PannedEventHandler Panned;

		/// <summary>
		/// Occurs when the y-axis gap is reduced to zero, if y-axes do not fit with applied gap to graph area.
		/// </summary>
		[Category("Chart")]
		[Description("Occurs when the y-axis gap is reduced to zero, if y-axes do not fit with applied gap to graph area.")]
		public event YAxisGapChangedEventHandler YAxisGapChanged;

		#endregion

		#region Dynamic classes
		/// <summary>
		/// A helper function that returns a list containing a single default X axis.
		/// </summary>
		/// <returns>A List<AxisX> containing one default axis.</returns>
		public static List<AxisX> CreateDefaultXAxes()
		{
			return new List<AxisX> { new AxisX() };
		}
		/// <summary>
		/// A helper function that returns a list containing a single default Y axis.
		/// </summary>
		/// <returns>A List<AxisY> containing one default axis.</returns>
		public static List<AxisY> CreateDefaultYAxes()
		{
			return new List<AxisY> { new AxisY() };
		}
		/// <summary>
		/// The default XY view has one legendbox on top (0).
		/// </summary>
		/// <returns>List of LegendBoxXY that contains one of them positioned on 0 index.</returns>
		public static List<LegendBoxXY> CreateDefaultLegendBoxes()
		{
			return new List<LegendBoxXY> { new LegendBoxXY() };
		}
		#endregion

		#region View abstract function overrides

		/// <summary>
		/// Any previous cursor is disposed before a new one bound to this view replaces it.
		/// </summary>
		internal override void DataCursorTool_CreateFunc()
		{
			if (m_dataCursor != null)
			{
				m_dataCursor.Dispose();
			}
			m_dataCursor = new Arction.WinForms.Charting.DataCursor.DataCursorXY(this);
		}
		internal void DataCursorTool_CreateFunc(Arction.WinForms.Charting.DataCursor.DataCursorXY dataCursor2D)
		{
			// Passing the current cursor again skips disposal, so a cursor in use is not disposed.
			// Passing null disposes the old cursor and leaves none.
			if (this.m_dataCursor != null && this.m_dataCursor != dataCursor2D)
			{
				m_dataCursor.Dispose();
			}
			this.m_dataCursor = dataCursor2D;
			if (this.m_dataCursor != null)
			{
				m_dataCursor.SetViewForced(this);
			}
		}
		internal override Arction.WinForms.Charting.DataCursor.DataCursor DataCursorTool_GetFunc()
		{
			return m_dataCursor;
		}
		/// <summary>
		/// Does nothing when no cursor exists.
		/// </summary>
		private void DataCursor2D_DataCursorEnableFunc(bool enabled)
		{
			if (this.m_dataCursor != null)
			{
				m_dataCursor.EnableUserInteraction(enabled);
			}
		}
		#endregion

		#region Public properties

		/// <summary>
		/// Gets or sets view's bar view options
		/// </summary>
		[Category("Chart")]
		[Description("Bar view options")]
		public BarViewOptions BarViewOptions
		{
			get
			{
				return m_barViewOptions;
			}
			set
			{
				BarViewOptions_setValue(value);
			}
		}
		/// <summary>
		/// Gets or sets view's border.
		/// </summary>
		[Category("Chart")]
		[Description("Border")]
		public ThinBorderXY Border
		{
			get
			{
				// Returns null if the stored border is not a ThinBorderXY.
				return m_tbMarginBorder as ThinBorderXY;
			}
			set
			{
				Border_SetValue(value);
				m_OneMemberHasBeenChanged(this, this, 0, "");
			}
		}
		/// <summary>
		/// Gets or sets list of X axes.
		/// </summary>
		[Category("Chart")]
		[Description("List of X Axes")]
		public List<AxisX> XAxes
		{
			get
			{
				return m_listXAxes;
			}
			set
			{
				// The list is stored before validation. A non-empty list has each non-null axis
				// bound to this view and the view invalidated, while a null or empty list goes to
				// XAxes_Delete. The change is reported in both cases.
				m_listXAxes = value;

				if (m_listXAxes != null && 0 < m_listXAxes.Count)
				{
					foreach (AxisX xAxis in m_listXAxes)
					{
						if (xAxis != null)
						{
							xAxis.SetViewForced(this);
						}
					}
					Invalidate();
				}
				else
				{
					XAxes_Delete();
				}
				m_OneMemberHasBeenChanged(this, this, 0, "");
			}
		}
		/// <summary>
		/// Gets or sets list of Y Axes.
		/// </summary>
		[Category("Chart")]
		[Description("List of Y Axes")]
		public List<AxisY> YAxes
		{
			get
			{
				return m_listYAxes;
			}
			set
			{
				// Follows the same pattern as XAxes, but a null or empty list calls YAxes_Dispose
				// instead.
				m_listYAxes = value;

				if (m_listYAxes != null && 0 < m_listYAxes.Count)
				{
					foreach (AxisY yAxis in m_listYAxes ?? Enumerable.Empty<AxisY>())
					{
						if (yAxis != null)
						{
							yAxis.SetViewForced(this);
						}
					}
					Invalidate();
				}
				else
				{
					YAxes_Dispose();
				}
				m_OneMemberHasBeenChanged(this, this, 0, "");
			}
		}
		/// <summary>
		/// Gets or sets the view's zoom, pan and auto-fit options object.
		/// </summary>
		[Category("Chart")]
		[Description("Zoom, pan and auto-fit options")]
		public ZoomPanOptions ZoomPanOptions
		{
			get
			{
				return m_zoomPanOptions;
			}
			set
			{
				ZoomPanOptions_setValue(value);
			}
		}

		#endregion
	}
}

/*
 * Binds series, annotations and Y axes to the axes or segments they refer to, lays out Y axes
 * vertically, computes axis lengths and releases renderer-side resources when draw buffers are
 * rebuilt. Binding works both ways: an object holding an axis or segment reference gets its index
 * property synced to that reference's position, while an object with only an index gets the
 * reference looked up from the shared lists m_listXAxes, m_listYAxes and
 * m_axisLayout.m_listYAxisSegments. DetermineYAxesHeights writes each Y axis's m_iWebTop and
 * m_iWebHeight from the renderer's current view height, the margins and the legend box spacing. It
 * needs a render adapter and tries to find one when it is missing. CalculateXAxesLengths and
 * CalculateYAxesLengths then cache per-axis lengths, while resize and scale break checks flag
 * cached state for later passes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.ComponentModel;


//Renderer interface to read::
using LightningChart = Arction.RenderingEngine;

using Arction.Wpf.ChartingMVVM.Annotations;
using Arction.Wpf.ChartingMVVM.EventMarkers;
using Arction.Wpf.ChartingMVVM.SeriesXY;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.Tools;
using Arction.Wpf.ChartingMVVM.ObjectCollections;
using Arction.Wpf.ChartingMVVM.TypeConverters;

using System.Windows;
using MVVM = Arction.Wpf.ChartingMVVM;
namespace Arction.Wpf.ChartingMVVM.Views.ViewXY
{
    /// <summary>
	/// A card for all 2D charts: contains axes 
	/// </summary>
    public partial class ViewXY : View2D
    {

        /// <summary>
        /// Returns an all-zero Thickness, so zooming in this view adds no padding around the zoomed
        /// area.
        /// </summary>
        protected override System.Windows.Thickness GetZoomPadding()
        {
            return new Thickness();
        }
        #region Determine axes for all series

        /// <summary>
        /// Resolves one axis link of a series, updating refAxis and iAssingAxisIndex in place;
        /// callers pass the series' own fields. With no reference and an in-range index, the
        /// reference is taken from the list. With a reference and a non-negative index, the index
        /// is recomputed from the reference's position and pushed to AssignXAxisIndex or
        /// AssignYAxisIndex; a reference no longer in the list leaves -1 there and returns false. A
        /// reference with a negative index is kept as is. Returns false for a null or empty list, a
        /// null series, or when nothing resolves.
        /// </summary>
        bool DetermineAxesBase<TAxis>(IList<TAxis> axes, SeriesBaseXY series, ref TAxis refAxis, ref int iAssingAxisIndex) where TAxis : AxisXYBase
        {
            // Nothing can be resolved without axes or a series, so the ref parameters stay
            // unchanged.
            if (axes == null || axes.Count == 0 || series == null)
            {
                return false;
            }

            int iAxesCount = axes.Count;

            // An index only counts when it addresses an existing axis. For example, index 2 with
            // two axes falls through and the call ends with false.
            if (refAxis == null && 0 <= iAssingAxisIndex && iAssingAxisIndex < iAxesCount)
            {
                refAxis = axes[iAssingAxisIndex];
                return true;
            }

            if (refAxis != null)
            {
                if(0 <= iAssingAxisIndex)
                {
                    // IndexOf returns -1 when the referenced axis was removed from the list, and
                    // that -1 is still written to the property below.
                    iAssingAxisIndex = axes.IndexOf(refAxis);
                    if(refAxis is AxisX)
                    {
                        // SetCurrentValue updates the dependency property without replacing a
                        // binding or local value set on it.
                        series.SetCurrentValue(SeriesBaseXY.AssignXAxisIndexProperty, iAssingAxisIndex);
                    }
                    else if(refAxis is AxisY)
                    {
                        series.SetCurrentValue(SeriesBaseXY.AssignYAxisIndexProperty, iAssingAxisIndex);
                    }

                    if (0 <= iAssingAxisIndex)
                    {
                        //Index resolved
                        return true;
                    }
                }
                else
                {
                    //Axis referenced correctly, but index property has negative value
                    return true;
                }
            }
            else
            {
                //Series want to be resolves via index property
                if (0 <= iAssingAxisIndex && iAssingAxisIndex < iAxesCount)
                {
                    refAxis = axes[series.m_iAssignYAxisIndex];
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Resolves both axes of every 2D series. The non-short-circuit |= makes both calls run for
        /// every series even after an earlier call returned true, and the result is true if any
        /// single call returned true.
        /// </summary>
        internal bool DetermineAllSeriesAxes()
        {
            bool bMarkAsDirty = false;
            foreach (SeriesBaseXY serie in GetAll2DSeries())
            {
                bMarkAsDirty |= DetermineSeriesXAxis(serie);
                bMarkAsDirty |= DetermineSeriesYAxis(serie);
            }
            return bMarkAsDirty;
        }

        /// <summary>
        /// Runs only the X-axis resolution over every 2D series and returns true if any call
        /// returned true.
        /// </summary>
        internal bool DetermineAllXAxesForSeries()
        {
            bool bMarkAsDirty = false;
            foreach (SeriesBaseXY serie in GetAll2DSeries())
            {
                bMarkAsDirty |= DetermineSeriesXAxis(serie);
            }
            return bMarkAsDirty;
        }

        /// <summary>
        /// Runs only the Y-axis resolution over every 2D series and returns true if any call
        /// returned true.
        /// </summary>
        internal bool DetermineAllYAxesForSeries()
        {
            bool bMarkAsDirty = false;
            foreach (SeriesBaseXY serie in GetAll2DSeries())
            {
                bMarkAsDirty |= DetermineSeriesYAxis(serie);
            }
            return bMarkAsDirty;
        }


        /// <summary>
        /// Passes the series' own _axisX and m_iAssignXAxisIndex fields by ref, so
        /// DetermineAxesBase writes the resolved reference and index straight into the series.
        /// </summary>
        internal bool DetermineSeriesXAxis(SeriesBaseXY series)
        {
            return DetermineAxesBase<AxisX>(m_listXAxes, series, ref series._axisX, ref series.m_iAssignXAxisIndex);
        }

        /// <summary>
        /// Y-axis counterpart, using m_listYAxes and the series' _axisY and m_iAssignYAxisIndex
        /// fields.
        /// </summary>
        internal bool DetermineSeriesYAxis(SeriesBaseXY series)
        {
            return DetermineAxesBase<AxisY>(m_listYAxes, series, ref series._axisY, ref series.m_iAssignYAxisIndex);
        }

        /// <summary>
        /// Determines axis refernce to segment, and calls on to AxisY to reresolve segment reference.
        /// </summary>
        /// <returns>Index of AxisY, which was unable to determine segment. -1 in case all AxisY's managed correctly.</returns>
        internal int DetermineAllYAxesSegmentsIfNeeded()
        {
            // A null Y-axis list is treated like an empty one.
            int axisYCount = m_listYAxes != null ? m_listYAxes.Count : 0;

            if (axisYCount <= 0)
            {
                return -1;
            }

            // Segment references only matter in the segmented layout; in the other layouts they
            // are left untouched.
            if (m_axisLayout.m_YAxesLayout != YAxesLayout.Segmented)
            {
                return -1;
            }

            IList<YAxisSegment> segmentsList = m_axisLayout.m_listYAxisSegments;
            int segmentCount = segmentsList.Count;
            if (segmentCount <= 0)
            {
                return -1;
            }

            // Overwritten for each failing axis, so when several axes fail, the highest failing
            // index is returned.
            int failedToManageAxisY = -1;

            for (int axisYIndex = 0; axisYIndex < axisYCount; axisYIndex++)
            {
                // Null entries are skipped and never reported as failures.
                AxisY axisY = m_listYAxes[axisYIndex];
                if (axisY == null)
                {
                    continue;
                }

                int segmentIndex = -1;

                //Determine if reference to segment is already set
                if (axisY._segmentRef != null)
                {
                    //If reference exists, update index if necessary.
                    segmentIndex = segmentsList.IndexOf(axisY._segmentRef);

                    // The reference is still in the segment list, so it wins over the stored
                    // index. The index field and the SegmentIndex property are only written when
                    // they differ, which avoids a property write when nothing moved.
                    if (0 <= segmentIndex)
                    {
                        if (axisY.m_iSegmentIndex != segmentIndex)
                        {
                            axisY.m_iSegmentIndex = segmentIndex;
                            axisY.SetCurrentValue(AxisY.SegmentIndexProperty, axisY.m_iSegmentIndex);
                        }

                        // The axis is resolved, so the index fallback below is skipped.
                        continue;
                    }
                    else
                    {
                        //Reference doesnt exist anymore. Doesn't matter if index can be resolved.
                        axisY._segmentRef = null;
                    }
                }

                //Reference to segment is not defined, resolve via index:
                if (0 <= axisY.m_iSegmentIndex && axisY.m_iSegmentIndex < segmentCount)
                {
                    // With three segments, SegmentIndex 1 binds the second segment, while 3 or -1
                    // binds none and the axis is reported as failed.
                    axisY._segmentRef = segmentsList[axisY.m_iSegmentIndex];
                    segmentIndex = axisY.m_iSegmentIndex;
                }

                //If still nigative index, mark it:
                if (segmentIndex < 0)
                {
                    failedToManageAxisY = axisYIndex;
                }
            }//Next axsisY

            return failedToManageAxisY;
        }
        #endregion

        /// <summary>
        /// Binds each XY annotation to the Y axis at its m_iAssignYAxisIndex. The reference is
        /// cleared when that index is out of range or there are no Y axes, and a null annotation
        /// list is iterated as an empty array.
        /// </summary>
        internal void UpdateAnnotationsArray()
        {
            if(m_listYAxes != null && m_listYAxes.Count > 0)
            {
                //Update all anootation refernces here
                foreach(AnnotationXY item in m_listAnnotations ?? new AnnotationXY[0])
                {
                    // Holds the annotation's assigned Y-axis index. With two Y axes, 1 binds the
                    // second axis, while 2 or -1 clears the reference.
                    int iAxesCount = item.m_iAssignYAxisIndex;
                    if(0 <= iAxesCount && iAxesCount < m_listYAxes.Count)
                    {
                        item._axisY = m_listYAxes[iAxesCount];
                    }
                    else
                    {
                        item._axisY = null;
                    }
                }
            }
            else
            {
                //No axes clear refs
                foreach(AnnotationXY item in m_listAnnotations ?? new AnnotationXY[0])
                {
                    item._axisY = null;
                }
            }
        }

        #region Measure text  
        /// <summary>
        /// Measures text with current renderer
        /// </summary>
        /// <param name="text"></param>
        /// <param name="font"></param>
        /// <returns></returns>
        public  PointInt MeasureText(string text, WpfFont font)
        {
            // Without a render adapter nothing can be measured, so a zero size is returned rather
            // than calling into a null adapter.
            if(_renderAdapter == null)
            {
                return new PointInt(0, 0);
            }

            return _renderAdapter.MeasureText(text, font);
        }
        #endregion

        /// <summary>
        /// Runs when draw buffers are recreated. After the base class rebuilds its buffers, it
        /// releases what this view's objects hold on the renderer: the map's coordinate system, the
        /// intensity grid bitmap and vertex/index buffers, and the bitmap fill resources of
        /// annotations, axis titles, bands, event marker symbols and the fills and titles of the
        /// listed series types.
        /// </summary>
        internal override void CreateDrawBuffers_base()
        {
            base.CreateDrawBuffers_base(); //chart physical view


            //'dispose' all coordinate systems:
            if (_renderAdapter != null && m_map != null && 0 <= m_map._iCSID)
            {
                // The map's coordinate system ID is passed by ref, so the call can change the
                // stored value; the guard above skips negative IDs.
                ExtensionsClass.DisposeCoordinateSystem(_renderAdapter, ref m_map._iCSID);
            }

            //kill the intensitygrid series datasource buffers
            if(m_listIntensityGridSeries != null && 0 < m_listIntensityGridSeries.Count)
            {
                foreach (IntensityGridSeries IGSseries in this.m_listIntensityGridSeries)
                {
                    if (IGSseries != null)
                    {
                        LightningChart.DrawData.DisposeAndNull(ref IGSseries._bitmapData);
                        LightningChart.DrawData.DisposeAndNull(ref IGSseries._vertexAndIndexBufferData);
                        // The cached bitmap width is reset to -1 together with the buffers, a
                        // value no real bitmap width takes.
                        IGSseries._iBitmapWidth = -1;
                    }
                }

            } 

             //'Disose' all bitmaps:
            foreach (AnnotationXY anot in m_listAnnotations ?? new AnnotationXY[0])
            {
                // A fill is released only when the whole chain down to the bitmap fill is
                // non-null; items without a bitmap fill are skipped.
                if (anot.m_fill != null && anot.m_fill.m_bitmapFill != null)
                {
                    anot.m_fill.m_bitmapFill.ReleaseResources();
                }
            }

            // Null item lists are replaced by empty arrays here and below, so a view with no
            // objects of a kind runs these loops without doing any work.
            foreach (AxisX item in m_listXAxes ?? new AxisX[0])
            {
                if (item.m_title != null && item.m_title.m_fill != null && item.m_title.m_fill.m_bitmapFill != null)
                {
                    item.m_title.m_fill.m_bitmapFill.ReleaseResources();
                }
            }

            foreach (AxisY item in m_listYAxes ?? new AxisY[0])
            {
                if (item.m_title != null && item.m_title.m_fill != null && item.m_title.m_fill.m_bitmapFill != null)
                {
                    item.m_title.m_fill.m_bitmapFill.ReleaseResources();
                }
            }


            // Bands, bar series and polygon series have both a body fill and a title fill, so each
            // is checked separately.
            foreach (Band item in m_listBands ?? new Band[0])
            {
                if (item.m_fill != null && item.m_fill.m_bitmapFill != null)
                {
                    item.m_fill.m_bitmapFill.ReleaseResources();
                }

                if (item.m_title != null && item.m_title.m_fill != null && item.m_title.m_fill.m_bitmapFill != null)
                {
                    item.m_title.m_fill.m_bitmapFill.ReleaseResources();
                }
            }


            foreach (ChartEventMarker item in m_listChartEventMarkers ?? new ChartEventMarker[0])
            {
                if (item.m_symbol != null)
                {
                    // Event markers hold a symbol rather than a fill, and release their bitmaps
                    // through the symbol's own method.
                    item.m_symbol.ReleaseBitmapResourcesForUI();
                }
            }


            #region LineChart
            foreach (AreaSeries item in m_listAreaSeries ?? new AreaSeries[0])
            {
                if (item.m_title != null && item.m_title.m_fill != null && item.m_title.m_fill.m_bitmapFill != null)
                {
                    item.m_title.m_fill.m_bitmapFill.ReleaseResources();
                }
            }

            #region BarChart
            foreach (BarSeries item in m_listBarSeries ?? new BarSeries[0])
            {
                if (item.m_fill != null && item.m_fill.m_bitmapFill != null)
                {
                    item.m_fill.m_bitmapFill.ReleaseResources();
                }

                if (item.m_title != null && item.m_title.m_fill != null && item.m_title.m_fill.m_bitmapFill != null)
                {
                    item.m_title.m_fill.m_bitmapFill.ReleaseResources();
                }
            }



            // The remaining series types release only their title's bitmap fill.
            foreach (ConstantLine item in m_listConstantLineSeries ?? new ConstantLine[0])
            {
                if (item.m_title != null && item.m_title.m_fill != null && item.m_title.m_fill.m_bitmapFill != null)
                {
                    item.m_title.m_fill.m_bitmapFill.ReleaseResources();
                }
            }

            foreach (FreeformPointLineSeries item in m_listFreeformPointLineSeries ?? new FreeformPointLineSeries[0])
            {
                if (item.m_title != null && item.m_title.m_fill != null && item.m_title.m_fill.m_bitmapFill != null)
                {
                    item.m_title.m_fill.m_bitmapFill.ReleaseResources();
                }
            }


            foreach (HighLowSeries item in m_listHighLowSeries ?? new HighLowSeries[0])
            {
                if (item.m_title != null && item.m_title.m_fill != null && item.m_title.m_fill.m_bitmapFill != null)
                {
                    item.m_title.m_fill.m_bitmapFill.ReleaseResources();
                }
            }

            //intensity GridSeries

            foreach (IntensityGridSeries item in m_listIntensityGridSeries ?? new IntensityGridSeries[0])
            {
                if (item.m_title != null && item.m_title.m_fill != null && item.m_title.m_fill.m_bitmapFill != null)
                {
                    item.m_title.m_fill.m_bitmapFill.ReleaseResources();
                }
            }
            #endregion

            foreach (IntensityMeshSeries item in m_listIntensityMeshSeries ?? new IntensityMeshSeries[0])
            {
                if (item.m_title != null && item.m_title.m_fill != null && item.m_title.m_fill.m_bitmapFill != null)
                {
                    item.m_title.m_fill.m_bitmapFill.ReleaseResources();
                }
            }

            foreach (LineCollection item in m_listLineCollections ?? new LineCollection[0])
            {
                if (item.m_title != null && item.m_title.m_fill != null && item.m_title.m_fill.m_bitmapFill != null)
                {
                    item.m_title.m_fill.m_bitmapFill.ReleaseResources();
                }
            }

            foreach (PointLineSeries item in m_listPointLineSeries ?? new PointLineSeries[0])
            {
                if (item.m_title != null && item.m_title.m_fill != null && item.m_title.m_fill.m_bitmapFill != null)
                {
                    item.m_title.m_fill.m_bitmapFill.ReleaseResources();
                }
            }


            foreach (PolygonSeries item in m_listPolygonSeries ?? new PolygonSeries[0])
            {
                if (item.m_fill != null && item.m_fill.m_bitmapFill != null)
                {
                    item.m_fill.m_bitmapFill.ReleaseResources();
                }

                if (item.m_title != null && item.m_title.m_fill != null && item.m_title.m_fill.m_bitmapFill != null)
                {
                    item.m_title.m_fill.m_bitmapFill.ReleaseResources();
                }
            }

            foreach (SampleDataSeries item in m_listSampleDataSeries ?? new SampleDataSeries[0])
            {
                if (item.m_title != null && item.m_title.m_fill != null && item.m_title.m_fill.m_bitmapFill != null)
                {
                    item.m_title.m_fill.m_bitmapFill.ReleaseResources();
                }
            }

            foreach (StockSeries item in m_listStockStickSeries ?? new StockSeries[0])
            {
                if (item.m_title != null && item.m_title.m_fill != null && item.m_title.m_fill.m_bitmapFill != null)
                {
                    item.m_title.m_fill.m_bitmapFill.ReleaseResources();
                }
            }

            #endregion
        }

        /// <summary>
        /// Calls the base resize first, then compares the new width with the stored _viewSize
        /// before overwriting it at the end; that order is what detects a width change.
        /// </summary>
        internal override void OnResizeBase(int w, int h)
        {
            base.OnResizeBase(w, h);

            //Ensure to refresh fast lines when resizing
            if (_viewSize.Width != w)
            {
                // After a width change, _transformedLinePhase is set to -1 on lite line, lite
                // freeform line and sample data block series. A change in height alone leaves it
                // as it is.
                if (this.m_listLiteFreeformLineSeries != null)
                {
                    foreach (LiteFreeformLineSeries potSeries in this.m_listLiteFreeformLineSeries)
                    {
                        potSeries._transformedLinePhase = -1;
                    }
                }

                if (this.m_listLiteLineSeries != null)
                {
                    foreach (LiteLineSeries potSeries in this.m_listLiteLineSeries)
                    {
                        potSeries._transformedLinePhase = -1;
                    }
                }


                if (this.m_listSampleDataBlockSeries != null)
                {
                    foreach (SampleDataBlockSeries potSeries in this.m_listSampleDataBlockSeries)
                    {
                        potSeries._transformedLinePhase = -1;
                    }
                }
            }


            // Stored only after the checks above, so the next resize compares against this size.
            _viewSize.Width = (float)w;
            _viewSize.Height = (float)h;

            
        }

        #region Calculate y axis web heights + positions

        #region DetermineAxes

        /// <summary>
        /// Determines axes heights and positions.
        /// </summary>
        /// <returns></returns>
        internal bool DetermineYAxesHeights()
        {
            // A missing adapter is looked up once via FindRenderer; if that also fails, no layout
            // is done and false is returned.
            if (_renderAdapter == null)
            {
                FindRenderer(this);
            }
            if (_renderAdapter == null)
            {
                return false; //renderer is not found
            }

            // Defaults used when there is no axis layout object: layered axes with no gap.
            YAxesLayout YaxesLayout = YAxesLayout.Layered;
            int YaxesGap = 0;

            if (m_axisLayout != null)
            {
                YaxesLayout = m_axisLayout.m_YAxesLayout;
                YaxesGap = m_axisLayout.m_iSegmentsGap;

                if (YaxesLayout == YAxesLayout.Segmented)
                {
                    // The segmented layout is computed entirely by the axis layout object, and its
                    // result is returned as is.
                    return m_axisLayout.DetermineSegmentedYAxesHeights(this); //determine segmented axes heights
                }
            }

            // Index of the last Y axis, or -1 when the list is empty.
            int iAxisIndMax = m_listYAxes.Count - 1;

            // With automatic legend box spacing, the renderer must already know the header
            // heights; otherwise the layout is skipped and false is returned.
            if (iAxisIndMax < 0 || (m_bAutoSpaceLegendBoxes && _renderAdapter.LegendBoxSpacing.HeaderHeights == null))
            {
                return false; //not applicable
            }

            // Usable height is the renderer's view height minus the top and bottom margins and two
            // more pixels, clamped to at least 1. Example: 500 high with margins 30 and 20 gives
            // 448.
            float fAvailableSpace = _renderAdapter.m_fViewCurrSizeY - m_iMarginTop - m_iMarginBottom - 2;


            if (fAvailableSpace < 1)
            {
                fAvailableSpace = 1;
            }

            float fBaseAvailableHeight = fAvailableSpace;
            // Axes start one pixel below the top margin.
            int iTop = m_iMarginTop + 1;

            // Set when any axis gets a different top or height; it becomes the method's return
            // value.
            bool bNewPos = false;
            if (YaxesLayout == YAxesLayout.Layered)
            {
                // Layered axes share one area, so only the first legend box header and footer are
                // taken out of it.
                if(m_bAutoSpaceLegendBoxes)
                {
                    fAvailableSpace -= _renderAdapter.LegendBoxSpacing.HeaderHeights[0];// legend box overflow data
                    fAvailableSpace -= _renderAdapter.LegendBoxSpacing.FooterHeights[0];// legend box overflow data
                    iTop += (int)_renderAdapter.LegendBoxSpacing.HeaderHeights[0];
                }

                // Every non-null axis gets the same top and the same height, so the axes overlay
                // one another.
                for (int ind = 0; ind < m_listYAxes.Count; ind++)
                {
                    if (m_listYAxes[ind] != null)
                    {
                        bNewPos |= !(m_listYAxes[ind].m_iWebTop == iTop);
                        bNewPos |= !(m_listYAxes[ind].m_iWebHeight == fAvailableSpace);

                        m_listYAxes[ind].m_iWebTop = iTop;
                        m_listYAxes[ind].m_iWebHeight = fAvailableSpace; //update just height
                        m_listYAxes[ind].m__cached_fInitLength = true;
                    }
                }

            }
            else if (YaxesLayout == YAxesLayout.Stacked)
            {

                //Take gap space in to account.



                fAvailableSpace -= iAxisIndMax * YaxesGap;

                //Determine the height of every stacked axes
                if (m_bAutoSpaceLegendBoxes)
                {
                    // Each stacked axis has its own legend box header and footer, and all of them
                    // are taken off the shared height before it is divided.
                    for (int iAxesHeightPrecalcInd = 0; iAxesHeightPrecalcInd <= iAxisIndMax; iAxesHeightPrecalcInd++)
                    {
                        fAvailableSpace -= _renderAdapter.LegendBoxSpacing.HeaderHeights[iAxesHeightPrecalcInd];
                        fAvailableSpace -= _renderAdapter.LegendBoxSpacing.FooterHeights[iAxesHeightPrecalcInd];
                    }
                }

                // Splits the height evenly. Example: 400 px with four axes and gap 10 leaves 400 -
                // 3*10 = 370, which is 92.5 px per axis.
                fAvailableSpace /= m_listYAxes.Count;

                if (fAvailableSpace < 1)
                {
                    // If gaps and legend boxes leave less than a pixel per axis, the gap is
                    // dropped and the full usable height is shared. YAxisGapChanged then reports
                    // the averaged height.
                    fAvailableSpace = fBaseAvailableHeight / m_listYAxes.Count;
                    YaxesGap = 0;


                    if (this.YAxisGapChanged != null)
                    {
                        YAxisGapChanged(this, new YAxisGapChangedEventArgs() { AveragedHeight = fAvailableSpace });
                    }
                }

                // fDoubles keeps the unrounded per-axis step including the gap, while the height
                // is truncated to whole pixels; the loop hands back the lost fractions one pixel
                // at a time.
                float fDoubles = fAvailableSpace + YaxesGap;

                fAvailableSpace = (int)fAvailableSpace;
                float fDoublesShadow = fAvailableSpace;
                float fPushLess = 0;

                // Lays out all but the last axis, which takes whatever space remains below.
                for (int ind = 0; ind < iAxisIndMax; ind++)
                {
                    if (m_bAutoSpaceLegendBoxes)
                    {
                        iTop += (int)_renderAdapter.LegendBoxSpacing.HeaderHeights[ind];
                    }

                    // Adds a pixel when the ideal position fDoubles * ind runs more than one pixel
                    // ahead of the pixels already used. Example with step 100.8 and no gap: at ind
                    // 1, 100.8 - 100 = 0.8 gives 100 px; at ind 2, 201.6 - 200 = 1.6 gives 101 px.
                    if (1 < (fDoubles * ind) - fPushLess)
                    {
                        fAvailableSpace = fDoublesShadow + 1;
                    }
                    else
                    {
                        fAvailableSpace = fDoublesShadow;
                    }

                    bNewPos |= !(m_listYAxes[ind].m_iWebTop == iTop);
                    bNewPos |= !(m_listYAxes[ind].m_iWebHeight == fAvailableSpace);

                    // bNewPos accumulates, so once one axis has changed, every following axis is
                    // written as well.
                    if(bNewPos)
                    {
                        m_listYAxes[ind].m_iWebTop = iTop;
                        m_listYAxes[ind].m_iWebHeight = fAvailableSpace; //update just height
                    }
                    

                    // Advances past this axis and the gap; fPushLess tracks the same running total
                    // as a float for the rounding check above.
                    iTop += (int)fAvailableSpace + YaxesGap;
                    fPushLess += fAvailableSpace + YaxesGap;

                    if (m_bAutoSpaceLegendBoxes)
                    {
                        iTop += (int)_renderAdapter.LegendBoxSpacing.FooterHeights[ind];
                    }
                }

                if (m_bAutoSpaceLegendBoxes)
                {
                    //Last has a header and gap only, no footer
                    iTop += (int)_renderAdapter.LegendBoxSpacing.HeaderHeights[iAxisIndMax];
                }

                // The last axis runs from its top down to the bottom margin, taking up any
                // rounding remainder. It is clamped at zero when the earlier axes already fill the
                // view.
                float fLastYAxisBottom = _renderAdapter.m_fViewCurrSizeY - m_iMarginBottom - iTop - 1;


                if (fLastYAxisBottom < 0)
                {
                    fLastYAxisBottom = 0;
                }

                bNewPos |= !(m_listYAxes[iAxisIndMax].m_iWebTop == iTop);
                bNewPos |= !(m_listYAxes[iAxisIndMax].m_iWebHeight == fLastYAxisBottom);

                if (bNewPos)
                {
                    m_listYAxes[iAxisIndMax].m_iWebTop = iTop;
                    m_listYAxes[iAxisIndMax].m_iWebHeight = fLastYAxisBottom; //update just height
                    m_listYAxes[iAxisIndMax].m__cached_fInitLength = true;
                }

                //Footer space for last axis
                if (m_bAutoSpaceLegendBoxes)
                {
                    // The last axis's footer is taken out of its height here, after the change
                    // check, so this subtraction alone does not set bNewPos.
                    m_listYAxes[iAxisIndMax].m_iWebHeight -= (int)_renderAdapter.LegendBoxSpacing.FooterHeights[iAxisIndMax];
                }
            }

            // Applies to the layered and stacked layouts and keeps the last axis height
            // non-negative, for example after the footer subtraction.
            if (m_listYAxes[iAxisIndMax].m_iWebHeight < 0)
            {
                m_listYAxes[iAxisIndMax].m_iWebHeight = 0;
            }
            m_listYAxes[iAxisIndMax].m__cached_fInitLength = true;

            return bNewPos;
        }
        #endregion

        #region CalculateAxesLengths

        /// <summary>
        /// Determines axes physical positions
        /// </summary>
        /// <param name="w"></param>
        /// <param name="transf"></param>
        internal void CalculateXAxesLengths(int w, LightningChart.TransformData transf)
        {
            // The total is rebuilt on every call from visible axes only; hidden axes keep whatever
            // cached length they had.
            _xAxesTotalLength = 0;

            if (m_listXAxes != null && 0 < m_listXAxes.Count)
            {

                for (int ind = 0; ind < m_listXAxes.Count; ind++)
                {
                    AxisX axisx = m_listXAxes[ind];
                    if (axisx.m_bVisible)
                    {
                        axisx.m__cached_fAxisLength = -1; //The determination may be based on the previous axis length, we don't want that in this case.
                        axisx._cachedPossibleGap = -1;

                        // The length depends on the axis layout, the axis position in the list,
                        // its current minimum and maximum, the transform and the width w.
                        axisx.m__cached_fAxisLength = axisx.CalculateAxisLength(m_axisLayout, ind, axisx.m_dMinimum, axisx.m_dMaximum, transf, w, false);

                        _xAxesTotalLength = _xAxesTotalLength + axisx.m__cached_fAxisLength;
                    }
                }


            }
        }

        /// <summary>
        /// Determines axes physical positions
        /// </summary>
        /// <param name="w"></param>
        /// <param name="transf"></param>
        internal void CalculateYAxesLengths(int w,  LightningChart.TransformData transf)
        {
            // Unlike the X version, this keeps no total length, and the data minimum returned by
            // DetermineAxisLength is discarded.
            if (m_listYAxes != null && 0 < m_listYAxes.Count)
            {
                for (int ind = 0; ind < m_listYAxes.Count; ind++)
                {
                    AxisY axisy = m_listYAxes[ind];
                    if (axisy.m_bVisible)
                    {
                        double doutDataMin = 0;
                        axisy.m__cached_fAxisLength = axisy.DetermineAxisLength(m_axisLayout, transf, out doutDataMin);
                    }
                }
            }
        }
        #endregion
        #endregion


        #region Determine Physical Position

        #region XAxis

        #region Draw Axes



        /// <summary>
        /// Returns true at the first X axis whose user scale break count differs from its cached
        /// _breakCount and syncs only that axis; the remaining axes are checked on later calls.
        /// Axes with a null break list are skipped.
        /// </summary>
        internal bool DetermineAxisXScaleBreaks()
        {
            if (m_listXAxes != null)
            {
                for (int ind = 0; ind < m_listXAxes.Count; ind++)
                {
                    if (m_listXAxes[ind].m_listScaleBreaksFromUser != null && m_listXAxes[ind].m_listScaleBreaksFromUser.Count != m_listXAxes[ind]._breakCount)
                    {
                        m_listXAxes[ind]._breakCount = m_listXAxes[ind].m_listScaleBreaksFromUser.Count;
                        return true;
                    }
                }
            }

            return false;
        }
        #endregion


        #endregion


        #endregion



        #region Event handling


        #region Zooming

        #region Event wokrings

        /// <summary>
        /// Called when zooming will start.
        /// </summary>
        [Category("Chart")]
        [Description("Zooming is about to start.")]
        public event BeforeZoomingEventHandler BeforeZooming;

        /// <summary>
        /// Called when panning will start.
        /// </summary>
        [Category("Chart")]
        [Description("Panning is about to start.")]
        public event BeforePanningEventHandler BeforePanning;


        /// <summary>
        /// Called when zooming has finished.
        /// </summary>
        [Category("Chart")]
        [Description("Zooming has ended.")]
        public event ZoomedEventHandler Zoomed;


        /// <summary>
        /// Called when panning has finished.
        /// </summary>
        [Category("Chart")]
        [Description("Panning has ended.")]
        public event PannedEventHandler Panned;

        #endregion

        #endregion

        #region YAxisGapChanged

        /// <summary>
        /// Called when axis y gap is reduced to zero. Occurs when loading asymmetric charts, which won't fit in.
        /// </summary>
        [Category("Chart")]
        [Description("Occurs when the y-axis gap is reduced to zero, if y-axes do not fit with applied gap to graph area.")]
        public event YAxisGapChangedEventHandler YAxisGapChanged;

        #endregion

        #endregion

        /// <summary>
        /// Creates the default x-axis collection with one axis.
        /// </summary>
        /// <returns></returns>
        public static AxisXCollection CreateDefaultXAxes()
        {
            // Each call builds a new collection holding a single new AxisX, so callers never share
            // the default axis instance.
            return new AxisXCollection() { new AxisX() };
        }

    }//End of class ViewXY




}//end of namespace Arction.Wpf.ChartingMVVM

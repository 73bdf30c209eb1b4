using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Arction.RenderingEngine;
using Arction.RenderingDefinitions;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.PopUps;
using Arction.Wpf.ChartingMVVM.SeriesXY;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;
using Arction.Wpf.ChartingMVVM.ChartTitles;
using Arction.Wpf.ChartingMVVM.PointTools;
using System.Windows.Interop;
using System.Windows.Threading;
using Brushes = System.Windows.Media.Brushes;
using Arction.Licensing;
using Application = System.Windows.Application;
using Point = System.Drawing.Point;
using Arction.Wpf.ChartingMVVM.PolarCharts;
#if NO_DIRECTX
#else
using Arction.Wpf.ChartingMVVM.WpfDirectX;
using Microsoft.Wpf.Interop.DirectX;
#endif

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        #region Methods

        private void DrawCursorLine(Axes.AxisX axis, double min, double max, LineSeriesCursor cursor, List<PointInt> trackingPoints, float posX, ref bool firstPass, ref double firstSelected, double dXValue, ref double lastDifference, SeriesXY.BlockSeriesBase series, bool drawDirect = true)
        {
            if (series.m_bVisible && series.m_bEnableCursorTracking && ReferenceEquals(series.m_xAxis, axis))
            {
                float x = posX;
                var coordSolveResultLine = new LineSeriesCoordinateSolveResult() { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
                var coordSolveResultDigital = new DigitalLineSeriesCoordinateSolveResult() { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
                PointDouble2D pt;
                if (series.m_nearestIndex < 0 || !cursor.m_bSnapToPoints)
                {
                    if (series is DigitalLineSeries)
                    {
                        var dls = series as DigitalLineSeries;
                        var resultValue = dls.SolveYValueAtXValue(cursor.m_dXValue);
                        if (resultValue.SolveStatus == LineSeriesSolveStatus.OK)
                        {
                            dls.nearestPointDigital = resultValue.NearestDataPointIndex;
                            if (cursor.m_bSnapToPoints)
                                coordSolveResultDigital.MinIndex = resultValue.NearestDataPointIndex;
                            else
                            {
                                if (cursor.m_dXValue < resultValue.NearestX)
                                    coordSolveResultDigital.MinIndex = 0 < resultValue.NearestDataPointIndex ? resultValue.NearestDataPointIndex - 1 : 0;
                                else
                                    coordSolveResultDigital.MinIndex = resultValue.NearestDataPointIndex;
                            }
                            coordSolveResultDigital.PointCount = 1;
                            var colStartIndex = dls.m_startSegmentIndex;
                            var segmentCursor = dls.m_segmentPointIndexes[colStartIndex];
                            var fullSeriesOffsetting = (dls.m_eLimitYToSegment != LimitYToSegment.VisibleItems) || dls.m_bLimitYToStackSegment;
                            if (coordSolveResultDigital.MinIndex == resultValue.NearestDataPointIndex)
                            {
                                if (dls.GetYValueOffset(coordSolveResultDigital.MinIndex, ref colStartIndex, ref segmentCursor, out pt, fullSeriesOffsetting, false))
                                {
                                    coordSolveResultDigital.CoordTop = coordSolveResultDigital.CoordBottom = dls.m_yAxis.ValueToCoord(resultValue.YMin + dls.m_dOffset);
                                    coordSolveResultDigital.NearestX = axis.ValueToCoord(pt.X, min, max);
                                }
                            }
                            else
                            {
                                if (dls.GetYValueOffset(coordSolveResultDigital.MinIndex, ref colStartIndex, ref segmentCursor, out var pointNext, fullSeriesOffsetting, false))
                                {
                                    coordSolveResultDigital.CoordTop = coordSolveResultDigital.CoordBottom = dls.m_yAxis.ValueToCoord(pointNext.Y + dls.m_dOffset);
                                    coordSolveResultDigital.NearestX = axis.ValueToCoord(pointNext.X, min, max);
                                }
                            }
                            coordSolveResultDigital.SolveStatus = LineSeriesSolveStatus.OK;
                        }
                    }
                    else
                    {
                        var resultValue = series.SolveYValueAtXValue(cursor.m_dXValue);
                        if (resultValue.SolveStatus == LineSeriesSolveStatus.OK)
                        {
                            series.m_nearestIndex = resultValue.NearestDataPointIndex;
                            if (cursor.m_dXValue < resultValue.NearestX)
                                coordSolveResultLine.MinIndex = 0 < resultValue.NearestDataPointIndex ? resultValue.NearestDataPointIndex - 1 : 0;
                            else
                                coordSolveResultLine.MinIndex = resultValue.NearestDataPointIndex;
                            coordSolveResultLine.PointCount = 1;

                            if (coordSolveResultLine.MinIndex == resultValue.NearestDataPointIndex)
                            {
                                series.GetYValueOffset(coordSolveResultLine.MinIndex, out pt);
                                coordSolveResultLine.CoordTop = coordSolveResultLine.CoordBottom = series.m_yAxis.ValueToCoord(resultValue.YMin + series.m_dOffset);
                                coordSolveResultLine.NearestX = axis.ValueToCoord(pt.X, min, max);
                            }
                            else
                            {
                                series.GetYValueOffset(coordSolveResultLine.MinIndex, out var pNxt);
                                coordSolveResultLine.CoordTop = coordSolveResultLine.CoordBottom = series.m_yAxis.ValueToCoord(pNxt.Y + series.m_dOffset);
                                coordSolveResultLine.NearestX = axis.ValueToCoord(pNxt.X, min, max);
                            }

                            coordSolveResultLine.SolveStatus = LineSeriesSolveStatus.OK;
                        }
                    }
                }

                if (series is DigitalLineSeries ? coordSolveResultDigital.SolveStatus != LineSeriesSolveStatus.OK : coordSolveResultLine.SolveStatus != LineSeriesSolveStatus.OK)
                {
                    if (series is DigitalLineSeries)
                        coordSolveResultDigital = (series as DigitalLineSeries).SolveXValueAtCoordinate(posX, false);
                    else
                        coordSolveResultLine = series.SolveXValueAtCoordinate(posX, -1, false);
                }

                DrawCursorLine2D(axis, min, max, cursor, trackingPoints, ref firstPass, ref firstSelected, dXValue, ref lastDifference, series, series.RenderingColor, ref x, ref coordSolveResultLine, ref coordSolveResultDigital, drawDirect);
            }
        }

        private void DrawCursorLine2D(Axes.AxisX axis, double min, double max, LineSeriesCursor cursor, List<PointInt> trackingPoints, ref bool firstPass, ref double firstSelected, double dXValue, ref double lastDifference, SeriesXY.SeriesBaseXY series,
            ColorRD rdHairCrossColor,
            ref float x,
            ref LineSeriesCoordinateSolveResult coordSolveResultLine,
            ref DigitalLineSeriesCoordinateSolveResult coordSolveResultDigital,
            bool drawDirect = true)
        {
            var dataDigital = series is DigitalLineSeries;

            // check that solution is OK for current type
            if (dataDigital && coordSolveResultDigital.SolveStatus != LineSeriesSolveStatus.OK)
                return;
            if (!dataDigital && coordSolveResultLine.SolveStatus != LineSeriesSolveStatus.OK)
                return;

            if (cursor.m_bSnapToPoints)
            {
                // point type
                if (series is PointLineSeries)
                {
                    var series1 = series as PointLineSeries;
                    int i = coordSolveResultLine.MinIndex;
                    int minI = i;
                    var minEuclDist = series1.m_pointsType == DataPointType.XY ? Math.Abs(series1.m_points[i].X - cursor.m_dXValue) : Math.Abs(series1.m_pointsWithErrors[i].X - cursor.m_dXValue);
                    if (0 < minEuclDist)
                    {
                        for (int j = coordSolveResultLine.MinIndex + 1; j < series1.m_pointsLengthVisible; j++)
                        {
                            var euclDist = series1.m_pointsType == DataPointType.XY ? Math.Abs(series1.m_points[j].X - cursor.m_dXValue) : Math.Abs(series1.m_pointsWithErrors[j].X - cursor.m_dXValue);
                            if (!(euclDist < minEuclDist))
                                break;
                            minEuclDist = euclDist;
                            minI = j;

                            if (euclDist == 0)
                                break;
                        }
                    }
                    var minCoordTop = coordSolveResultLine.CoordTop;
                    var minCoordBottom = coordSolveResultLine.CoordBottom;
                    coordSolveResultLine.MinIndex = minI;
                    if (series1.m_pointsType == DataPointType.XY)
                    {
                        minCoordTop = minCoordBottom = series1.m_yAxis.ValueToCoord(series1.m_points[minI].Y);
                        coordSolveResultLine.NearestX = (int)series1.m_xAxis.ValueToCoord(series1.m_points[minI].X, false, null);
                    }
                    else
                    {
                        minCoordTop = minCoordBottom = series1.m_yAxis.ValueToCoord(series1.m_pointsWithErrors[minI].Y);
                        coordSolveResultLine.NearestX = (int)series1.m_xAxis.ValueToCoord(series1.m_pointsWithErrors[minI].X, false, null);
                    }
                    if (i != coordSolveResultLine.MinIndex)
                    {
                        coordSolveResultLine.CoordTop = minCoordTop;
                        coordSolveResultLine.CoordBottom = minCoordBottom;
                        coordSolveResultLine.PointCount = 1;
                    }

                    // surf
                    var x0 = series1.m_pointsType == DataPointType.XY ? series1.m_points[coordSolveResultLine.MinIndex].X : series1.m_pointsWithErrors[coordSolveResultLine.MinIndex].X;
                    var diff = Math.Abs(dXValue - x0);
                    if (!firstPass || diff < lastDifference)
                    {
                        firstPass = true;
                        firstSelected = x0;
                        lastDifference = diff;
                    }
                }
                else if (series is SampleDataSeries)
                {
                    var series1 = series as SampleDataSeries;
                    int i = (int)((cursor.m_dXValue - series1.m_dFirstSampleTimeStamp) * series1.m_dSamplingFrequency + 0.5);
                    if (coordSolveResultLine.MinIndex != i && 0 <= i && i < series1.m_pointsLengthVisible)
                    {
                        coordSolveResultLine.NearestX = (float)Math.Round(axis.ValueToCoord(i / series1.m_dSamplingFrequency + series1.m_dFirstSampleTimeStamp, min, max));
                        coordSolveResultLine.MinIndex = i;
                        if (series1.m_enumSampleFormat == SampleFormat.DoubleFloat)
                            coordSolveResultLine.CoordTop = coordSolveResultLine.CoordBottom = series1.m_yAxis.ValueToCoord(series1.m_aSamplesDouble[i], false);
                        else
                            coordSolveResultLine.CoordTop = coordSolveResultLine.CoordBottom = series1.m_yAxis.ValueToCoord(series1.m_aSamplesSingle[i], false);
                        coordSolveResultLine.PointCount = 1;
                    }
                }
                else if (dataDigital)
                {
                    var dls = series as DigitalLineSeries;
                    long i = (long)((cursor.m_dXValue - dls.m_dFirstSampleTimeStamp) * dls.m_dSamplingFrequency);
                    if (0 <= i && i < dls.numberOfVisibleSamples)
                    {
                        var nearestCoord1 = (float)Math.Round(axis.ValueToCoord(i / dls.m_dSamplingFrequency + dls.m_dFirstSampleTimeStamp, min, max));
                        var nearestCoord2 = (float)Math.Round(axis.ValueToCoord((i + 1) / dls.m_dSamplingFrequency + dls.m_dFirstSampleTimeStamp, min, max));

                        if (Math.Abs(nearestCoord1 - coordSolveResultDigital.NearestX) < Math.Abs(nearestCoord2 - coordSolveResultDigital.NearestX))
                        {
                            coordSolveResultDigital.MinIndex = i;
                        }
                        else
                        {
                            coordSolveResultDigital.MinIndex = i + 1;
                        }

                        double sampleX = coordSolveResultDigital.MinIndex / dls.m_dSamplingFrequency + dls.m_dFirstSampleTimeStamp;
                        var yValue = dls.GetYValue(coordSolveResultDigital.MinIndex);
                        var y = yValue.Y;
                        coordSolveResultDigital.CoordTop = coordSolveResultDigital.CoordBottom = dls.m_yAxis.ValueToCoord(y + dls.m_dOffset, false);
                        coordSolveResultDigital.PointCount = 1;

                        // surf
                        var diff = Math.Abs(dXValue - sampleX);
                        if (!firstPass || diff < lastDifference)
                        {
                            firstPass = true;
                            firstSelected = sampleX;
                            lastDifference = diff;
                        }


                    }
                }
                else if (series is SampleDataBlockSeries)
                {
                    var series1 = series as SampleDataBlockSeries;
                    int i = (int)((cursor.m_dXValue - series1.m_dFirstSampleTimeStamp) * series1.m_dSamplingFrequency);
                    if (0 <= i && i < series1.m_pointsLengthVisible)
                    {
                        var nearestCoord = (float)Math.Round(axis.ValueToCoord(i / series1.m_dSamplingFrequency + series1.m_dFirstSampleTimeStamp, min, max));
                        var nextCoord = (float)Math.Round(axis.ValueToCoord((i + 1) / series1.m_dSamplingFrequency + series1.m_dFirstSampleTimeStamp, min, max));
                        if (Math.Abs(nearestCoord - coordSolveResultLine.NearestX) < Math.Abs(nextCoord - coordSolveResultLine.NearestX))
                            coordSolveResultLine.MinIndex = i;
                        else
                            coordSolveResultLine.MinIndex = i + 1;

                        double sampleX = coordSolveResultLine.MinIndex / series1.m_dSamplingFrequency + series1.m_dFirstSampleTimeStamp;
                        double y;
                        series1.GetYValue(coordSolveResultLine.MinIndex, out y);
                        coordSolveResultLine.CoordTop = coordSolveResultLine.CoordBottom = series1.m_yAxis.ValueToCoord(y + series1.m_dOffset, false);
                        coordSolveResultLine.PointCount = 1;

                        // surf
                        var diff = Math.Abs(dXValue - sampleX);
                        if (!firstPass || diff < lastDifference)
                        {
                            firstPass = true;
                            firstSelected = sampleX;
                            lastDifference = diff;
                        }


                    }
                }
                else if (series is LiteLineSeries)
                {
                    var series1 = series as LiteLineSeries;
                    int i;                    
                    var pointValue = new PointDouble2D(Double.NaN, Double.NaN);
                    int runningPointId, colI;
                    if (coordSolveResultLine.SolveStatus == LineSeriesSolveStatus.OK)
                    {
                        runningPointId = series1.m_startSegmentIndex;
                        colI = series1.m_segmentPointIndexes[runningPointId];
                        i = coordSolveResultLine.MinIndex;
                        series1.GetYValueOffset(i, ref runningPointId, ref colI, out pointValue);
                    }
                    else
                    {
                        int tempRp;
                        i = series1.FindIndexOfValueInXAxis(cursor.m_dXValue, out runningPointId, out tempRp);
                    }
                    colI = series1.m_segmentPointIndexes[runningPointId];
                    if (0 <= i && i < series1.m_pointsLengthVisible)
                    {
                        if (coordSolveResultLine.SolveStatus != LineSeriesSolveStatus.OK)
                        {
                            series1.GetYValueOffset(i, ref runningPointId, ref colI, out pointValue);
                        }

                        coordSolveResultLine.CoordTop = coordSolveResultLine.CoordBottom = series1.m_yAxis.ValueToCoord(pointValue.Y + series1.m_dOffset, false);
                        coordSolveResultLine.PointCount = 1;

                        // surf
                        var x0 = pointValue.X;                        
                        var diff = Math.Abs(dXValue - x0);
                        if (!firstPass || diff < lastDifference)
                        {
                            firstPass = true;
                            firstSelected = x0;
                            lastDifference = diff;
                        }
                    }
                }
                var dontDrawIt = false;
                if (cursor.m_bSnapToPoints)
                {
                    if (dataDigital)
                        x = coordSolveResultDigital.NearestX;
                    else
                        x = coordSolveResultLine.NearestX;
                }
                else
                {
                    if (dataDigital && coordSolveResultDigital.PointCount == 1)
                        dontDrawIt = true;
                    else if (!dataDigital && coordSolveResultLine.PointCount == 1)
                        dontDrawIt = true;
                }

                float coordTop = dataDigital ? coordSolveResultDigital.CoordTop : coordSolveResultLine.CoordTop;
                float coordBottom = dataDigital ? coordSolveResultDigital.CoordBottom : coordSolveResultLine.CoordBottom;
                int coord = series.GetLineCoordinatesForPointXTracking(ref x, dataDigital, coordSolveResultLine, coordSolveResultDigital, dontDrawIt, min, max, null);
                if (cursor.m_enumStyle == CursorStyle.HairCrossTracking)
                {
                    float height = 1;
                    float y = (coordTop + coordBottom) / 2.0f;
                    if (dontDrawIt)
                        y = coord;
                    if (cursor.m_bIndicateTrackYRange)
                    {
                        height = (coordBottom - coordTop);
                        if (dontDrawIt)
                            y = coord;
                        else
                            y = coordTop;
                        if (height < 1)
                            height = 1;
                    }
                    else if (cursor.m_bThinHairCross)
                    {
                        height = 1;
                    }
                    else
                    {
                        height = (float)cursor.m_lineStyle.m_dWidth;
                        if (dontDrawIt)
                            y = coord - height / 2.0f;
                        else
                            y = coordTop - height / 2.0f;
                    }

                    var rect = new RectangleRD((float)m_viewXY.m_iMarginLeft, y, (float)(rdxkc - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight), height);
                    ColorRD color;
                    if (cursor.m_bHairCrossColorMixing)
                        color = cursor.m_lineStyle.RenderingColor.CalculateGradient(rdHairCrossColor, 40);
                    else
                        color = cursor.m_lineStyle.RenderingColor;
                    if (drawDirect)
                        m_rd.DrawRect(rect, color);
                    else
                        rdxsi.DrawRect(rect, color);
                }
                else if (cursor.m_enumStyle == CursorStyle.PointTracking)
                    trackingPoints.Add(new PointInt((int)x, coord));
            }
            else
            {
                var y = series.GetLineCoordinatesForPointXTracking(ref x, dataDigital, coordSolveResultLine, coordSolveResultDigital, true, min, max, null);
                if (y == int.MinValue)
                    return;
                if (cursor.m_enumStyle == CursorStyle.HairCrossTracking)
                {
                    float height = 1;
                    float c = y;
                    if (cursor.m_bIndicateTrackYRange)
                    {
                        height = dataDigital ? coordSolveResultDigital.CoordBottom - coordSolveResultDigital.CoordTop : coordSolveResultLine.CoordBottom - coordSolveResultLine.CoordTop;
                        c = dataDigital ? coordSolveResultDigital.CoordTop : coordSolveResultLine.CoordTop;
                        if (height < 1)
                            height = 1;
                    }
                    else if (cursor.m_bThinHairCross)
                    {
                        height = 1;
                    }
                    else
                    {
                        height = (float)cursor.m_lineStyle.m_dWidth;
                        c = y - height / 2.0f;
                    }

                    var rect = new RectangleRD((float)m_viewXY.m_iMarginLeft, c, (float)(rdxkc - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight), height);
                    ColorRD color;
                    if (cursor.m_bHairCrossColorMixing)
                        color = cursor.m_lineStyle.RenderingColor.CalculateGradient(rdHairCrossColor, 40);
                    else
                        color = cursor.m_lineStyle.RenderingColor;
                    if (drawDirect)
                        m_rd.DrawRect(rect, color);
                    else
                        rdxsi.DrawRect(rect, color);
                }
                else if (cursor.m_enumStyle == CursorStyle.PointTracking)
                    trackingPoints.Add(new PointInt((int)x, y));
            }
        }


        private void DrawHighLowCursorLine(Axes.AxisX axis, double min, double max, int highLowCursorType, double xValue, int maxMinHlCursorType)
        {
            if (m_rd == null) return;
            if (highLowCursorType < 0 || highLowCursorType > 1)
                return;

            IList<SeriesXY.HighLowSeriesBase> highLowSeriesObjects = new List<SeriesXY.HighLowSeriesBase>();
            {
                var highLowCount = m_viewXY.m_listHighLowSeries.Count;
                for (int i = 0; i < highLowCount; i++)
                {
                    var highLowSeries = m_viewXY.m_listHighLowSeries[i];
                    if (ReferenceEquals(highLowSeries.m_xAxis, axis) && highLowSeries.m_bVisible)
                        highLowSeriesObjects.Add(highLowSeries);
                }
            }
            {
                var areaCount = m_viewXY.m_listAreaSeries.Count;
                for (int i = 0; i < areaCount; i++)
                {
                    var areaSeries = m_viewXY.m_listAreaSeries[i];
                    if (ReferenceEquals(areaSeries.m_xAxis, axis) && areaSeries.m_bVisible)
                        highLowSeriesObjects.Add(areaSeries);
                }
            }
            if (0 < highLowSeriesObjects.Count)
                DrawHighLowCursorLine(highLowSeriesObjects, maxMinHlCursorType, xValue, highLowCursorType, min, max);
        }

        private void DrawHighLowSeriesCursorLine(Axes.AxisX axis, double min, double max, int highLowCursorType, double xValue, int maxMinHlCursorType)
        {
            if (m_rd == null) return;
            if (highLowCursorType < 0 || highLowCursorType > 1)
                return;

            IList<HighLowSeriesBase> series = m_viewXY.GetHighLowSeriesOfAxisX(axis);
            if (0 < series.Count)
                DrawHighLowCursorLine(series, highLowCursorType, axis, min, max, false, maxMinHlCursorType);
        }

        private void DrawHighLowButton(HighLowSeriesBase hlSeries, bool ignoreUseLimits)
        {
            float height = hlSeries.m_fMaxValueCoordY, tmp1 = hlSeries.m_fMinValueCoordY;
            int left = (int)m_viewXY.m_rectGraph.Left;
            int top = (int)m_viewXY.m_rectGraph.Top;
            int right = (int)m_viewXY.m_rectGraph.Right;
            int bottom = (int)m_viewXY.m_rectGraph.Bottom;
            var buttonFillColor = hlSeries.m_buttonFillColor;

            bool drawButton = hlSeries.IsHighlighted();
            if (drawButton)
            {
                if (hlSeries.m_mouseHighlight == Highlight.Blink)
                {
                    rdxjz++;
                    buttonFillColor = rdxji;
                }
                else
                {
                    buttonFillColor = hlSeries.m_buttonFillColor;
                }
            }
            hlSeries.mouseIsOver = drawButton;
            var margins = height < tmp1 ? height : tmp1;
            var span = Math.Abs(height - tmp1);
            if (hlSeries.m_bUseLimits)
            {
                var rect = new RectangleRD((float)left, (float)margins, (float)(right - left), (float)span);
                if (hlSeries.m_yAxis.m_bReversed ^ ignoreUseLimits)
                    DrawFill(rect, hlSeries.m_fillReverse, false, m_viewXY.m_rectGraphClip);
                else
                    DrawFill(rect, hlSeries.m_fill, false, m_viewXY.m_rectGraphClip);

                if (drawButton)
                {
                    var fill = new Fill((IChartNode)null);
                    fill.RenderingColor = buttonFillColor;
                    fill.m_enumStyle = RectFillStyle.ColorOnly;
                    fill.m_enumGradientFillType = GradientFill.Solid;
                    DrawFill(m_viewXY.m_rectGraph, fill, false, RectangleRD.Empty);
                    fill.Dispose();
                }
                if (hlSeries.m_yAxis.m_bReversed)
                {
                    m_rd.DrawRect(new RectangleRD((float)left, tmp1, (float)(right - left), bottom - tmp1 + 1f), hlSeries.m_rdButtonColorValueMax);
                    m_rd.DrawRect(new RectangleRD((float)left, (float)top, (float)(right - left), height - top + 0.5f), hlSeries.m_rdButtonColorValueMin);
                }
                else
                {
                    m_rd.DrawRect(new RectangleRD((float)left, (float)top, (float)(right - left), tmp1 - (float)top), hlSeries.m_rdButtonColorValueMax);
                    m_rd.DrawRect(new RectangleRD((float)left, height, (float)(right - left), bottom - height + 1f), hlSeries.m_rdButtonColorValueMin);
                }
            }
            else
            {
                var rect = new RectangleRD((float)left, (float)top, (float)(right - left), (float)(bottom - top));
                if (hlSeries.m_yAxis.m_bReversed ^ ignoreUseLimits)
                    DrawFill(rect, hlSeries.m_fillReverse, false, m_viewXY.m_rectGraphClip);
                else
                    DrawFill(rect, hlSeries.m_fill, false, m_viewXY.m_rectGraphClip);
            }

            if (drawButton)
            {
                var fill = new Fill((IChartNode)null);
                fill.RenderingColor = buttonFillColor;
                fill.m_enumStyle = RectFillStyle.ColorOnly;
                fill.m_enumGradientFillType = GradientFill.Solid;
                DrawFill(m_viewXY.m_rectGraph, fill, false, m_viewXY.m_rectGraphClip);
                fill.Dispose();
            }
        }

        public bool IsPositionOver(int x, int y)
        {
            return x >= 0 && x <= rdxkc && y >= 0 && !(y > rdxkb);
        }

        #endregion
    }
}

using Arction.Wpf.ChartingMVVM.SeriesXY;
using System;
using System.Collections.Generic;

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Screen-coordinate result of solving a line series at a cursor position; the fields hold
    /// meaningful values only when SolveStatus is OK.
    /// </summary>
    [System.ComponentModel.Description("Line series coordinate solver result.")]
    public struct LineSeriesCoordinateSolveResult
    {
        /// <summary>
        /// Top Y-coordinate at cursor position.
        /// </summary>
        [System.ComponentModel.Description("Top Y-coordinate at cursor position.")]
        public float CoordTop;

        /// <summary>
        /// Bottom Y-coordinate at cursor position.
        /// </summary>
        [System.ComponentModel.Description("Bottom Y-coordinate at cursor position.")]
        public float CoordBottom;

        /// <summary>
        /// Nearest X-coordinate.
        /// </summary>
        [System.ComponentModel.Description("Nearest X-coordinate.")]
        public float NearestX;

        /// <summary>
        /// Minimum data point index.
        /// </summary>
        [System.ComponentModel.Description("Minimum data point index.")]
        public int MinIndex;

        /// <summary>
        /// Data point count for column.
        /// </summary>
        [System.ComponentModel.Description("Data point count for column.")]
        public int PointCount;

        /// <summary>
        /// Solve status. Use result coordinates only if SolveStatus is OK.
        /// </summary>
        [System.ComponentModel.Description("Solve status. Use result coordinates only if SolveStatus is OK.")]
        public LineSeriesSolveStatus SolveStatus;

        /// <summary>
        /// Returns an empty string, so debugger and property-grid displays show no field values.
        /// </summary>
        public override string ToString()
        {
            return "";
        }
    }

    /// <summary>
    /// Same layout as LineSeriesCoordinateSolveResult, but indices and counts are 64-bit so very
    /// long digital series do not overflow.
    /// </summary>
    [System.ComponentModel.Description("DigitalLineSeries coordinate solver result.")]
    public struct DigitalLineSeriesCoordinateSolveResult
    {
        /// <summary>
        /// Top Y-coordinate at cursor position.
        /// </summary>
        [System.ComponentModel.Description("Top Y-coordinate at cursor position.")]
        public float CoordTop;

        /// <summary>
        /// Bottom Y-coordinate at cursor position.
        /// </summary>
        [System.ComponentModel.Description("Bottom Y-coordinate at cursor position.")]
        public float CoordBottom;

        /// <summary>
        /// Nearest X-coordinate.
        /// </summary>
        [System.ComponentModel.Description("Nearest X-coordinate.")]
        public float NearestX;

        /// <summary>
        /// Minimum data point index.
        /// </summary>
        [System.ComponentModel.Description("Minimum data point index.")]
        public Int64 MinIndex;

        /// <summary>
        /// Data point count for column.
        /// </summary>
        [System.ComponentModel.Description("Data point count for column.")]
        public Int64 PointCount;

        /// <summary>
        /// Solve status. Use result coordinates only if SolveStatus is OK.
        /// </summary>
        [System.ComponentModel.Description("Solve status. Use result coordinates only if SolveStatus is OK.")]
        public LineSeriesSolveStatus SolveStatus;

        public override string ToString()
        {
            return "";
        }
    }

    /// <summary>
    /// Data-value result of searching a line series by X; YMin and YMax bound the values found at
    /// that X.
    /// </summary>
    [System.ComponentModel.Description("LineSeries value solve result.")]
    public struct LineSeriesValueSolveResult
    {
        /// <summary>
        /// Nearest X value of the searched X value.
        /// </summary>
        [System.ComponentModel.Description("Nearest X value of the searched X value.")]
        public double NearestX;

        /// <summary>
        /// Nearest data point index of the searched X value. Note that e.g. in real-time examples this is only valid when there is no data added to series.
        /// </summary>
        [System.ComponentModel.Description("Nearest data point index of the searched X value. Note that e.g. in real-time examples this is only valid when there is no data added to series.")]
        public int NearestDataPointIndex;

        /// <summary>
        /// Min Y value on the searched X value.
        /// </summary>
        [System.ComponentModel.Description("Min Y value on the searched X value.")]
        public double YMin;

        /// <summary>
        /// Max Y value on the searched X value.
        /// </summary>
        [System.ComponentModel.Description("Max Y value on the searched X value.")]
        public double YMax;

        /// <summary>
        /// Solve status. Use result values only if SolveStatus is OK.
        /// </summary>
        [System.ComponentModel.Description("Solve status. Use result values only if SolveStatus is OK.")]
        public LineSeriesSolveStatus SolveStatus;

        public override string ToString()
        {
            return "";
        }
    }

    /// <summary>
    /// 64-bit-index variant of LineSeriesValueSolveResult for digital series.
    /// </summary>
    [System.ComponentModel.Description("DigitalLineSeries value solve result.")]
    public struct DigitalLineSeriesValueSolveResult
    {
        /// <summary>
        /// Nearest X value of the searched X value.
        /// </summary>
        [System.ComponentModel.Description("Nearest X value of the searched X value.")]
        public double NearestX;

        /// <summary>
        /// Nearest data point index of the searched X value. Note that e.g. in real-time examples this is only valid when there is no data added to series.
        /// </summary>
        [System.ComponentModel.Description("Nearest data point index of the searched X value. Note that e.g. in real-time examples this is only valid when there is no data added to series.")]
        public Int64 NearestDataPointIndex;

        /// <summary>
        /// Min Y value on the searched X value.
        /// </summary>
        [System.ComponentModel.Description("Min Y value on the searched X value.")]
        public double YMin;

        /// <summary>
        /// Max Y value on the searched X value.
        /// </summary>
        [System.ComponentModel.Description("Max Y value on the searched X value.")]
        public double YMax;

        /// <summary>
        /// Solve status. Use result values only if SolveStatus is OK.
        /// </summary>
        [System.ComponentModel.Description("Solve status. Use result values only if SolveStatus is OK.")]
        public LineSeriesSolveStatus SolveStatus;

        public override string ToString()
        {
            return "";
        }
    }

    /// <summary>
    /// Per-group bar data; Values, Indices and Series start as empty lists, never null.
    /// </summary>
    class BarGroupInfo
    {
        public double Position;
        public int FirstIndex;
        public int Count;
        public double Width;
        public List<BarSeriesValue> Values = new List<BarSeriesValue>();
        public List<int> Indices = new List<int>();
        public List<BarSeries> Series = new List<BarSeries>();
        public BarGroupInfo() { }
    }

    /// <summary>
    /// Per-group data for 3D bars; Values starts empty.
    /// </summary>
    class BarGroupInfo3D
    {
        public double Position;

        public double Width;

        public double Depth;

        public List<BarSeriesValue3D> Values = new List<BarSeriesValue3D>();

        public BarGroupInfo3D() { }
    }

    /// <summary>
    /// Statistics of a line series; read the bounds only when StatDataValid is true.
    /// </summary>
    [Serializable]
    [System.ComponentModel.Description("Line series statistics.")]
    public struct LineSeriesStat
    {
        /// <summary>
        /// Minimum X value.
        /// </summary>
        [System.ComponentModel.Description("Minimum X value.")]
        public double XMin;

        /// <summary>
        /// Maximum X value.
        /// </summary>
        [System.ComponentModel.Description("Maximum X value.")]
        public double XMax;

        /// <summary>
        /// Minimum visible X value.
        /// </summary>
        [System.ComponentModel.Description("Minimum visible X value.")]
        public double VisibleXMin;

        /// <summary>
        /// Maximum visible X value.
        /// </summary>
        [System.ComponentModel.Description("Maximum visible X value.")]
        public double VisibleXMax;

        /// <summary>
        /// Minimum visible Y value.
        /// </summary>
        [System.ComponentModel.Description("Minimum visible Y value.")]
        public double VisibleYMin;

        /// <summary>
        /// Maximum visible Y value.
        /// </summary>
        [System.ComponentModel.Description("Maximum visible Y value.")]
        public double VisibleYMax;

        /// <summary>
        /// Point count.
        /// </summary>
        [System.ComponentModel.Description("Point count.")]
        public int PointCount;

        /// <summary>
        /// Visible point count.
        /// </summary>
        [System.ComponentModel.Description("Visible point count.")]
        public int VisiblePointCount;

        /// <summary>
        /// Is structure data valid or not.
        /// </summary>
        [System.ComponentModel.Description("Is structure data valid or not.")]
        public bool StatDataValid;

        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Clears counts and marks the statistics invalid, leaving bounds ready for min/max
        /// accumulation; with zero points they stay at these sentinels.
        /// </summary>
        public void Reset()
        {
            PointCount = 0;
            StatDataValid = false;
            VisiblePointCount = 0;
            // Reset seeds each minimum with double.MaxValue and each maximum with double.MinValue,
            // so the first point compared always replaces both bounds.
            VisibleXMax = double.MinValue;
            VisibleXMin = double.MaxValue;
            VisibleYMax = double.MinValue;
            VisibleYMin = double.MaxValue;
            XMax = double.MinValue;
            XMin = double.MaxValue;
        }
    }
}

using System;
using System.Collections.Generic;
using Arction.WinForms.Charting.SeriesXY;

namespace Arction.WinForms.Charting.Views.ViewXY
{        
    /// <summary>
    /// Event.
    /// </summary>
    public class PositionChangedEventArgs : ChartEventArgs
    {
        /// <summary>
        /// Cursor that will be moving.
        /// </summary>
        public LineSeriesCursor Cursor;
        
        /// <summary>
        /// New value.
        /// </summary>
        public double NewValue = Double.NaN;

        /// <summary>
        /// Constructor.
        /// </summary>
        public PositionChangedEventArgs()
        {
        }

        /// <summary>
        /// Cancel rendering after this operation.
        /// </summary>
        public bool CancelRendering;
    }

    /// <summary>
    /// Event.
    /// </summary>
    public class BeforePanningXYEventArgs : ChartEventArgs
    {
        /// <summary>
        /// List of X ranges that will be received, including current X axes.
        /// </summary>
        public List<RangeChangeInfo> XRanges;

        /// <summary>
        /// List of Y ranges that will be received, including current Y axes.
        /// </summary>
        public List<RangeChangeInfo> YRanges;

        /// <summary>
        /// Constructor.
        /// </summary>
        public BeforePanningXYEventArgs()
        {
        }

        /// <summary>
        /// Cancel this operation.
        /// </summary>
        public bool Cancel;
    }

    /// <summary>
    /// Event.
    /// </summary>
    public class BeforeZoomingXYEventArgs : ChartEventArgs
    {
        /// <summary>
        /// List of X ranges that will be received, including current X axes.
        /// </summary>
        public List<RangeChangeInfo> XRanges;

        /// <summary>
        /// List of Y ranges that will be received, including current Y axes.
        /// </summary>
        public List<RangeChangeInfo> YRanges;

        /// <summary>
        /// Constructor.
        /// </summary>
        public BeforeZoomingXYEventArgs()
        {
        }
        /// <summary>
        /// Is zoom done by wheel.
        /// </summary>
        public bool ByWheel;

        /// <summary>
        /// Cancel this operation.
        /// </summary>
        public bool Cancel;
    }

    /// <summary>
    /// Event.
    /// </summary>
    public class ZoomedXYEventArgs : ChartEventArgs
    {
        /// <summary>
        /// List of X ranges that will be set.
        /// </summary>
        public List<RangeInfo> XRanges;

        /// <summary>
        /// List of Y ranges that will be set.
        /// </summary>
        public List<RangeInfo> YRanges;

        /// <summary>
        /// Constructor.
        /// </summary>
        public ZoomedXYEventArgs()
        {

        }

        /// <summary>
        /// Cancel rendering after this operation.
        /// </summary>
        public bool CancelRendering;
    }

    /// <summary>
    /// Raised after panning with the ranges that will be set; there is no cancel flag because the
    /// pan is already decided.
    /// </summary>
    public class PannedXYEventArgs : ChartEventArgs
    {
        /// <summary>
        /// List of X ranges that will be set.
        /// </summary>
        public List<RangeInfo> XRanges;

        /// <summary>
        /// List of Y ranges that will be set.
        /// </summary>
        public List<RangeInfo> YRanges;

        /// <summary>
        /// Constructor.
        /// </summary>
        public PannedXYEventArgs()
        {

        }
    }

    /// <summary>
    /// Carries the series whose title was moved on screen.
    /// </summary>
    public class SeriesTitleDeviceMovedEventArgs : ChartEventArgs
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public SeriesTitleDeviceMovedEventArgs()
        {
        }

        /// <summary>
        /// The series whose title was moved.
        /// </summary>
        public SeriesBaseXY Series;


    }

    #region Intializations and group operations

    /// <summary>
    /// Event for handling change of axis gap.
    /// </summary>
    public class YAxisGapChangedEventArgs : ChartEventArgs
    {
        /// <summary>
        /// AveragedHeight carries the new Y axis group gap value.
        /// </summary>
        public YAxisGapChangedEventArgs()
        {
        }
        
        /// <summary>
        /// Y axis group gap.
        /// </summary>
        public double AveragedHeight;
    }

    #endregion

}

using System;

namespace Arction.Wpf.ChartingMVVM.Annotations
{
    public class LocationRelativeOffsetChangedByUserEventArgs : ChartEventArgs
    {
        /// <summary>
        /// Refers to the annotation the user is editing; handlers read it from here because the
        /// event args carry no other link to the chart object.
        /// </summary>
        public AnnotationBase Annotation;
        /// <summary>
        /// X and Y start as NaN rather than zero, because zero is a valid offset and NaN marks an
        /// offset that was never assigned.
        /// </summary>
        public float X = Single.NaN;
        public float Y = Single.NaN;
        /// <summary>
        /// When a handler sets this to true, the painting done during the mouse drag is not
        /// completed into a permanent edit.
        /// </summary>
        public bool CancelRendering;
    }

    /// <summary>
    /// Adds no members; it reuses the offset fields so that the screen-coordinate event and the
    /// relative-offset event share one shape for their handlers.
    /// </summary>
    public class LocationScreenCoordinatesChangedByUserEventArgs : LocationRelativeOffsetChangedByUserEventArgs
    {
    }

    public class AnchorAdjustedByUserEventArgs : ChartEventArgs
    {
        public AnnotationBase Annotation;
        /// <summary>
        /// Both anchors start as NaN, so a handler can tell a value the raiser never set from a
        /// real anchor of zero.
        /// </summary>
        public PointFloat OldAnchor = new PointFloat(Single.NaN, Single.NaN);
        public PointFloat NewAnchor = new PointFloat(Single.NaN, Single.NaN);
        public bool CancelRendering;
    }

    public class RotatedByUserEventArgs : ChartEventArgs
    {
        public AnnotationBase Annotation;
        /// <summary>
        /// Starts as NaN so that a handler can tell an angle never filled in from a real zero
        /// angle.
        /// </summary>
        public double NewAngle = Double.NaN;
        public bool CancelRendering;
    }

    /// <summary>
    /// Base class for holding params of TargetChangedByUserEvents.
    /// </summary>
    public abstract class TargetChangedByUserEventArgs : ChartEventArgs
    {
        /// <summary>
        /// If argument value is set to true after event is received then annotation rendering is left unfinished (painting done while mouse was moving).
        /// Target is set to desired location set by user (physically using mouse).
        /// This way persmanent editing of annotation is left unfinished. 
        /// </summary>
        public bool CancelRendering;
    }

    /// <summary>
    /// Holds data of user driven location change on axis values on AnnotationXY.
    /// Occurs for LocationAxisValuesChangedByUser.
    /// </summary>
    public class TargetChangedByUserXYEventArgs : TargetChangedByUserEventArgs
    {
        public AnnotationXY Annotation;
        /// <summary>
        /// Target at X-axis where the target location is moved approaching the end point (1).
        /// If target has desired location at start then user driven location start on X-axis matches with AxisValueStop. 
        /// Initial value (NaN) can't be used.
        /// </summary>
        public double XValue = Double.NaN;
        /// <summary>
        /// Target at Y-axis where the target location is moved approaching the end point (1).
        /// If target has desired location at start then user driven location start on Y-axis matches with AxisValueStop. 
        /// Initial value (NaN) can't be used.
        /// </summary>
        public double YValue = Double.NaN;        
    }

    /// <summary>
    /// Holds data of user driven location change on axis values on AnnotationSmith.
    /// Occurs for LocationAxisValuesChangedByUser.
    /// </summary>
    public class TargetChangedByUserSmithEventArgs : TargetChangedByUserEventArgs
    {
        public AnnotationSmith Annotation;
        /// <summary>
        /// Target at start value of real axis where the target location is moved approaching the end point.
        /// If target has desired location at start then user driven location start on real-axis matches with RealAxisValueStop. 
        /// Initial value (NaN) can't be used.
        /// </summary>
        public double RealValue;
        /// <summary>
        /// Target at start value of img axis where the target location is moved approaching the end point.
        /// If target has desired location at start then user driven location start on img-axis matches with ImgAxisValueStop. 
        /// Initial value (NaN) can't be used.
        /// </summary>
        public double ImgValue;

        /// <summary>
        /// Assigns NaN in the constructor instead of at the field declarations, so RealValue and
        /// ImgValue start as NaN like the coordinate fields of the XY, polar and 3D event args.
        /// </summary>
        public TargetChangedByUserSmithEventArgs()
        {
            this.Annotation = null;
            this.RealValue = double.NaN;
            this.ImgValue = double.NaN;
        }
    }

    /// <summary>
    /// Holds data of user driven location change on axis values on AnnotationPolar.
    /// Occurs for LocationAxisValuesChangedByUser.
    /// </summary>
    public class TargetChangedByUserPolarEventArgs : TargetChangedByUserEventArgs
    {
        public AnnotationPolar Annotation;
        /// <summary>
        /// Target at angle (degrees) where the target location is moved approaching the end point (1).
        /// If target has desired location at start then user driven location start on angle matches with AngleValueStop. 
        /// Initial value (NaN) can't be used.
        /// </summary>
        public double Angle = Double.NaN;
        /// <summary>
        /// Target at radius where the target location is moved approaching the end point (1).
        /// If target has desired location at start then user driven location start on radius matches with RadiusValueStop. 
        /// Initial value (NaN) can't be used.
        /// </summary>
        public double Radius = Double.NaN;        
    }

    /// <summary>
    /// Holds data of user driven location change on axis values on Annotation3DBase.
    /// Occurs for LocationAxisValuesChanged3DBaseByUser.
    /// </summary>
    public class TargetChangedByUser3DEventArgs : TargetChangedByUserEventArgs
    {
        public Annotation3DBase Annotation;
        /// <summary>
        /// Target at X-axis where the target location is moved approaching the end point.
        /// If target has desired location at start then user driven location start on X-axis matches with AxisXValue1. 
        /// Initial value (NaN) can't be used.
        /// </summary>
        public double XValue = Double.NaN;
        /// <summary>
        /// Target at Y-axis where the target location is moved approaching the end point.
        /// If target has desired location at start then user driven location start on Y-axis matches with AxisYValue1. 
        /// Initial value (NaN) can't be used.
        /// </summary>
        public double YValue = Double.NaN;
        /// <summary>
        /// Target at Z-axis where the target location is moved approaching the end point.
        /// If target has desired location at start then user driven location start on Z-axis matches with AxisZValue1. 
        /// Initial value (NaN) can't be used.
        /// </summary>
        public double ZValue = Double.NaN;        
    }

    /// <summary>
    /// Keeps the XY target fields unchanged and only gives the location-by-axis-values event its
    /// own type name; the polar, Smith and 3D classes below follow the same pattern.
    /// </summary>
    public class LocationAxisValuesChangedByUserXYEventArgs : TargetChangedByUserXYEventArgs
    {
    }

    public class LocationAxisValuesChangedByUserPolarEventArgs : TargetChangedByUserPolarEventArgs
    {
    }

    public class LocationAxisValuesChangedByUserSmithEventArgs : TargetChangedByUserSmithEventArgs
    {
    }

    public class LocationAxisValuesChangedByUser3DEventArgs : TargetChangedByUser3DEventArgs
    {
    }

    #region AnnotationResizedByUserEventArgs derived classes

    /// <summary>
    /// Shared by all resize events, so it carries the angle and radius limits even for annotation
    /// types that may not use them; check a field for NaN before reading it.
    /// </summary>
    public class AnnotationResizedByUserEventArgs : ChartEventArgs
    {  
        public SizeFloat OldSize = new SizeFloat(Single.NaN, Single.NaN);
        public SizeFloat NewSize = new SizeFloat(Single.NaN, Single.NaN);
        /// <summary>
        /// Defaults to NaN, as do the other angle and radius limits, so a limit the raiser left
        /// unset never reads as a zero bound.
        /// </summary>
        public double AngleValueMax = Double.NaN;
        public double AngleValueMin = Double.NaN;
        public double RadiusValueMin = Double.NaN;
        public double RadiusValueMax = Double.NaN;
        public bool CancelRendering;
    }

    public class AnnotationResizedByUser3DBaseEventArgs : AnnotationResizedByUserEventArgs
    {
        public Annotation3DBase Annotation;      
    }

    public class AnnotationResizedByUserRoundEventArgs : AnnotationResizedByUserEventArgs
    {
        public AnnotationRound Annotation;       
    }

    public class AnnotationResizedByUserXYEventArgs : AnnotationResizedByUserEventArgs
    {
        public AnnotationXY Annotation;     
    }

    #endregion // AnnotationResizedByUserEventArgs derived classes
}

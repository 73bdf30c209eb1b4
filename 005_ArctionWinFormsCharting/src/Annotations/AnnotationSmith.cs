/*
 * Places an annotation on a Smith chart, holding its target and box location as Smith points (real
 * and imaginary values) and turning them into screen coordinates through m_axisSmith.ValueToCoord.
 * Mouse drags go the other way, through CoordToValue, and are written back into the same points.
 * PrepareForRendering takes the owning view's axis when none was given, so conversions done before
 * the first prepare pass may run without an axis. Both points are replaced by default points
 * whenever null is assigned, and any replaced instance is disposed. User edits are reported
 * through two events whose handlers can change the cancel-rendering flag passed in by reference.
 */
using System;
using System.ComponentModel;

using Arction.WinForms.Charting;
using Arction.WinForms.Charting.Views;
using Arction.WinForms.Charting.LCErrors;
using Arction.WinForms.Charting.Annotations;
using Arction.WinForms.Charting.Views.ViewXY;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.TypeConverters;
using Arction.WinForms.Charting.Views.ViewSmith;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.Views.ViewRound;

namespace Arction.WinForms.Charting.Annotations
{
    /// <summary>
    /// Annotation for ViewSmith.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Annotation for ViewSmith.")]
    public class AnnotationSmith : AnnotationRound
    {
        #region Fields

        /// <summary>
        /// Location of the annotation box as a Smith point. It is read when the location coordinate
        /// system is AxisValues and written by the mouse-move overrides. The setter never leaves it
        /// null.
        /// </summary>
        internal PointSmith m_locationAxisValues;
        /// <summary>
        /// Target point as a Smith point. It is used only when the target coordinate system is
        /// AxisValues; other modes use m_targetScreenCoord instead.
        /// </summary>
        internal PointSmith m_pnTargetAxisValues;

        #endregion

        #region event declarations

        /// <summary>
        /// The delegate to use for handlers that receive the 
        /// TargetChangedByUser event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the TargetChangedByUser event.")]
        public delegate void TargetChangedByUserEventHandler(object sender, TargetChangedByUserSmithEventArgs e);
        /// <summary>
        /// Event is fired when target has been changed by user.
        /// </summary>
        [field: NonSerialized()]
        [Description("Target has changed.")]
        public event TargetChangedByUserEventHandler TargetChangedByUser;

        /// <summary>
        /// The delegate to use for handlers that receive the 
        /// LocationAxisValuesChangedByUser event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the LocationAxisValuesChangedByUser event.")]
        public delegate void LocationAxisValuesChangedByUserEventHandler(object sender, LocationAxisValuesChangedByUserSmithEventArgs e);
        /// <summary>
        /// Event is fired when location has been changed by user.
        /// </summary>
        [field: NonSerialized()]
        [Description("Location screen coordinates have changed.")]
        public event LocationAxisValuesChangedByUserEventHandler LocationAxisValuesChangedByUser;

        #endregion

        #region Constructors

        /// <summary>
        /// Create new <see cref="AnnotationSmith"/> instance.
        /// </summary>
        public AnnotationSmith(ViewSmith owner, AxisSmith axis)
            : base(owner)
        {
            // The given axis does every value-to-screen conversion. If it is null,
            // PrepareForRendering later takes the owning view's axis.
            m_axisSmith = axis;

            Init();
        }

        /// <summary>
        /// Create new <see cref="AnnotationSmith"/> instance.
        /// Used for serialisation usages.
        /// </summary>
        public AnnotationSmith()
        {
            // On this path m_axisSmith stays unset until PrepareForRendering resolves it from the
            // view.
            Init();
        }

        /// <summary>
        /// Both points start at the default (0.2, 0.3), and each is owned by this annotation.
        /// </summary>
        private void Init()
        {
            InitLocationAxisValues();
            InitTargetAxisValues();
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Releases resources
        /// </summary>
        /// <param name="disposing">True means managed resources should be disposed. False indicates a call from the finalizer.</param>
        protected override void Dispose(bool disposing)
        {
            // The points are disposed only on the managed path. Their references are cleared on
            // both paths before the base class runs its own disposal.
            if (disposing)
            {
                if(m_locationAxisValues != null)
                {
                    m_locationAxisValues.Dispose();
                }
                if(m_pnTargetAxisValues != null)
                {
                    m_pnTargetAxisValues.Dispose();
                }
            }
            m_locationAxisValues = null;
            m_pnTargetAxisValues = null;

            base.Dispose(disposing);
        }

        #endregion

        #region ChartNode

        internal override bool PrepareForRendering(IChartNodeInt expectedOwner)
        {
            // Returns early with no change reported, so the points are not touched.
            if (m_bDisposed)
            {
                return false;
            }

            // The base pass runs first. Its change flag is then OR-ed with the target and
            // location points' flags, so a change in any one triggers a rebuild.
            bool bIsChanged = base.PrepareForRendering(expectedOwner);
            //set axis if not defined
            if( m_axisSmith == null && DataGraphics.DoesSupport2DRendering(StudioGraphics) )
            {
                // The cast requires the view's Axis to be an AxisSmith. This fallback runs only
                // when the current graphics support 2D rendering.
                m_axisSmith = (AxisSmith)StudioGraphics.m_viewSmith.Axis;
            }

            // The target and location points are prepared here.
            bIsChanged |= m_pnTargetAxisValues.PrepareForRendering(this);
            bIsChanged |= m_locationAxisValues.PrepareForRendering(this);

            return bIsChanged;
        }

        #endregion

        #region Build

        /// <summary>
        /// The ratio and sweep arguments are not used here. In AxisValues mode with no axis, the
        /// result stays at the default (0, 0).
        /// </summary>
        internal override PointFloat OPGS_GetTargetCoords(double fRatioX, double fRatioY, int sweepPageIndex = 0)
        {
            PointFloat res = new PointFloat();

            if (m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
            {
                if(m_axisSmith != null)
                {
                    m_axisSmith.ValueToCoord(
                        m_pnTargetAxisValues.RealValue,
                        m_pnTargetAxisValues.ImgValue,
                        out res.X, out res.Y);
                }
            }
            else
            {
                res.X = (float)m_targetScreenCoord.m_dX;
                res.Y = (float)m_targetScreenCoord.m_dY;
            }
            return res;
        }

        /// <summary>
        /// Gives the box location in screen pixels for each coordinate system. In AxisValues mode
        /// with a null axis, no branch matches and (0, 0) is returned, which also holds for any
        /// other mode.
        /// </summary>
        internal override PointFloat OPGS_GetLocationCoords(double fRatioX, double fRatioY, int sweepPageIndex = 0)
        {
            PointFloat res;
            res.X = 0;
            res.Y = 0;

            if (m_locationCoordSystem == CoordinateSystem.AxisValues && m_axisSmith != null)
            {
                m_axisSmith.ValueToCoord(
                    m_locationAxisValues.RealValue, 
                    m_locationAxisValues.ImgValue, 
                    out res.X, out res.Y);
            }
            else if(m_locationCoordSystem == CoordinateSystem.ScreenCoordinatesAbsolute)
            {
                res.X = (float)m_pnLocationScreenCoords.m_dX;
                res.Y = (float)m_pnLocationScreenCoords.m_dY;
            }
            else if(m_locationCoordSystem == CoordinateSystem.RelativeCoordinatesToTarget)
            {
                // The arguments are ignored by this class's target conversion. Example: target at
                // (100, 50) with offset (10, -20) gives a location of (110, 30).
                PointFloat target = OPGS_GetTargetCoords(-1, -1);

                res.X = target.X;
                res.Y = target.Y;

                res.X += (float)m_pnLocationRelativeOffset.X;
                res.Y += (float)m_pnLocationRelativeOffset.Y;
            }            

            return res;
        }

        #endregion

        #region Setters

        /// <summary>
        /// The old point is disposed only if it is a different instance, so reassigning the current
        /// point keeps it alive. The new point is prepared with this annotation as owner. Null is
        /// replaced by a fresh default point.
        /// </summary>
        private void SetLocationAxisValues(PointSmith pnValues)
        {
            if (m_locationAxisValues != null)
            {
                if (m_locationAxisValues != pnValues)
                {
                    m_locationAxisValues.Dispose();
                }
            }

            m_locationAxisValues = pnValues;

            if(m_locationAxisValues != null)
            {
                m_locationAxisValues.PrepareForRendering(this);
            }
            else
            {
                InitLocationAxisValues();
            }
        }

        /// <summary>
        /// Same replace, prepare or recreate rules as the location setter, applied to the target
        /// point.
        /// </summary>
        private void SetTargetAxisValues(PointSmith pnValue)
        {
            if (m_pnTargetAxisValues != null)
            {
                if (m_pnTargetAxisValues != pnValue)
                {
                    m_pnTargetAxisValues.Dispose();
                }
            }

            m_pnTargetAxisValues = pnValue;

            if(m_pnTargetAxisValues != null)
            {
                m_pnTargetAxisValues.PrepareForRendering(this);
            }
            else
            {
                InitTargetAxisValues();
            }
        }

        #endregion

        #region EditBoxControl Stuffs

        /// <summary>
        /// User can specify the coordinates 
        /// interactively.
        /// </summary>
        /// <param name="Coords">any coordinate</param>
        protected override void SetLocationFromAxisValues(PointFloat Coords)
        {
            Arction.RenderingDefinitions.PointDouble pd;            
            pd.X = 0;
            pd.Y = 0;
            // Converts the screen position to Smith values. m_axisSmith must be set, because
            // unlike the other handlers there is no null check here.
            m_axisSmith.CoordToValue(Coords.X, Coords.Y, out pd.X, out pd.Y);
            m_locationAxisValues.SetValues(pd.X, pd.Y);
        }

        /// <summary>
        /// The new screen position is the location at button-down plus the mouse movement since
        /// then. Example: location (200, 150), button down at (210, 160), mouse now at (230, 150)
        /// gives (220, 140), which is converted to values. Without an axis, nothing changes.
        /// </summary>
        protected override void MoveValueLocationByUser(float x, float y, PointFloat pnRenderLocationCoordOnButtonDown)
        {
            if (m_axisSmith != null)
            {
                Arction.RenderingDefinitions.PointDouble pd;
                pd.X = 0;
                pd.Y = 0;
                m_axisSmith.CoordToValue(
                    pnRenderLocationCoordOnButtonDown.X + (x - m_pnMousePosButtonDown.X), 
                    pnRenderLocationCoordOnButtonDown.Y + (y - m_pnMousePosButtonDown.Y), 
                    out pd.X, out pd.Y);

                m_locationAxisValues.SetValues(pd.X, pd.Y);
            }
        }

        /// <summary>
        /// Uses the adjusted mouse position, with each part truncated to int, plus the figure
        /// offsets. Example: offsets (5, -3) and adjusted (100.7, 40.2) give screen (105, 37)
        /// before conversion.
        /// </summary>
        protected override void AdjustLocationAxisValueByUser(int sweepPageIndex)
        {
            PointFloat pnAdjusted; pnAdjusted.X = 0; pnAdjusted.Y = 0;
            pnAdjusted = m_pnMousePosAdjustedToStudioGraphicsInAxisValues;

            if (m_axisSmith != null)
            {
                Arction.RenderingDefinitions.PointDouble pd;
                pd.X = 0;
                pd.Y = 0;

                m_axisSmith.CoordToValue(
                    (float)(m_nFigureOffsetX + (int)pnAdjusted.X),
                    (float)(m_nFigureOffsetY + (int)pnAdjusted.Y),
                    out pd.X, out pd.Y);

                m_locationAxisValues.SetValues(pd.X, pd.Y);
            }
        }

        /// <summary>
        /// User set user interaction of target location.
        /// </summary>
        protected override void MoveTargetLocationByUser(float x, float y, PointFloat vButtonDownFromTargetRenderCenter)
        {
            // In AxisValues mode, the grab offset from the target's render centre is subtracted so
            // the target does not jump to the cursor. Example: grabbed 4 px right of centre with
            // the mouse at x = 104 gives x = 100. Screen mode stores the raw mouse position with
            // no offset.
            if (m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
            {
                if( m_axisSmith != null )
                {
                    m_axisSmith.CoordToValue(
                        x - vButtonDownFromTargetRenderCenter.X,
                        y - vButtonDownFromTargetRenderCenter.Y,
                        out double valX, out double valY);

                    m_pnTargetAxisValues.SetValues(valX, valY);
                }
            }
            else
            {
                m_targetScreenCoord.m_dX = x;
                m_targetScreenCoord.m_dY = y;
            }            
        }

        #endregion

        #region Init

        private void InitLocationAxisValues()
        {
            // Default point at (0.2, 0.3). The setters also use it to replace a null assignment.
            m_locationAxisValues = new PointSmith(0.2, 0.3, this);
        }

        private void InitTargetAxisValues()
        {
            m_pnTargetAxisValues = new PointSmith(0.2, 0.3, this);
        }

        #endregion

        /// <summary>
        /// Runs only when handlers are subscribed. The handler sees the current target values and
        /// the incoming cancel flag, and its CancelRendering value is copied back to the caller
        /// through ref.
        /// </summary>
        internal override void OnTargetChanged(ref bool cancelRendering)
        {
            if(TargetChangedByUser != null)
            {
                TargetChangedByUserSmithEventArgs args = new TargetChangedByUserSmithEventArgs();
                args.Annotation = this;
                args.RealValue = m_pnTargetAxisValues.RealValue;
                args.CancelRendering = cancelRendering;
                args.ImgValue = m_pnTargetAxisValues.ImgValue;

                this.TargetChangedByUser(this, args);

                cancelRendering = args.CancelRendering;
            }
        }

        /// <summary>
        /// Same flow as OnTargetChanged, but reporting the location point's values.
        /// </summary>
        internal override void OnLocationChanged(ref bool cancelRendering)
        {
            if(LocationAxisValuesChangedByUser != null)
            {
                LocationAxisValuesChangedByUserSmithEventArgs args = new LocationAxisValuesChangedByUserSmithEventArgs();
                args.Annotation = this;
                args.RealValue = m_locationAxisValues.RealValue;
                args.CancelRendering = cancelRendering;
                args.ImgValue = m_locationAxisValues.ImgValue;

                this.LocationAxisValuesChangedByUser(this, args);

                cancelRendering = args.CancelRendering;
            }
        }

        internal override bool GetAutoSizing()
        {
            // Only Automatic sizing counts as autosizing.
            return (m_sizing == AnnotationRoundSizing.Automatic);
        }

        protected override void HandleUserOverResizeNib()
        {
            base.HandleUserOverResizeNib();

            // If this is autosizing for calculation, we require fixed sizes to be available when interactive tools are active.
            if (m_sizing == AnnotationRoundSizing.Automatic)
            {
                // The automatic size is captured in screen units before the sizing mode is
                // switched.
                SizeFloat sz = OPGS_GetAutoSize(-1, -1);

                m_sizeScreenCoords.m_dWidth = sz.Width;
                m_sizeScreenCoords.m_dHeight = sz.Height;
                // From here on GetAutoSizing returns false, and resize drags change the fixed
                // width and height.
                m_sizing = AnnotationRoundSizing.ScreenCoordinates;
            }
        }

        #region Properties

        /// <summary>
        /// Target as axis values.
        /// </summary>
        [Description("Target as axis values.")]
        public PointSmith TargetAxisValues
        {
            get { return m_pnTargetAxisValues; }
            set
            {                
                // Null becomes a fresh default point, so after a set the getter does not return
                // null. SetModified then reports the change.
                SetTargetAxisValues(value);
                SetModified(this, this, 0, "");
            }
        }

        /// <summary>
        /// Location as axis values.
        /// </summary>
        [Description("Location as axis values.")]
        public PointSmith LocationAxisValues
        {
            get { return m_locationAxisValues; }
            set
            {                
                // Same null-to-default rule as TargetAxisValues, then a change notification.
                SetLocationAxisValues(value);
                SetModified(this, this, 0, "");
            }
        }

        #endregion
    }
}

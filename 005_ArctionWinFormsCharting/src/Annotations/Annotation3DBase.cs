using System;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;

namespace Arction.WinForms.Charting.Annotations
{
    /// <summary>
    /// Base for annotations in 3D views. Holds the target as axis values, the target crosshair
    /// style and the sizing mode, and raises ResizedByUser and TargetChangedByUser, whose handlers
    /// may set CancelRendering.
    /// </summary>
    [Serializable]
    [System.ComponentModel.TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
    [System.ComponentModel.Description("Annotation base class for 3D views.")]
    public class Annotation3DBase : AnnotationBase
    {
        /// <summary>
        /// Delegate for handling ResizedByUser events.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event arguments.</param>
        [System.ComponentModel.Description("The delegate to use for handlers that receive the ResizedByUser event.")]
        public delegate void ResizedByUserEventHandler(object sender, AnnotationResizedByUser3DBaseEventArgs e);

        /// <summary>
        /// Delegate for handling TargetChangedBy user events.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event arguments.</param>
        [System.ComponentModel.Description("The delegate to use for handlers that receive the TargetChangedByUser event.")]
        public delegate void TargetChangedByUserEventHandler(object sender, TargetChangedByUser3DEventArgs e);

        /// <summary>
        /// Current wheel change amount.
        /// </summary>
        [NonSerialized]
        internal double m_dWheelChange = 0d;

        /// <summary>
        /// Annotation target coordinates as axis values.
        /// </summary>
        internal PointDoubleXYZ m_pnTargetAxisValues = null;

        /// <summary>
        /// Annotation target crosshair
        /// </summary>
        internal TargetCrossHair m_eTargetCrosshair = TargetCrossHair.Auto;

        /// <summary>
        /// Annotation target crosshair line style.
        /// </summary>
        internal LineStyle m_lineStyleTargetCrosshair = null;

        /// <summary>
        /// Annotation sizing method.
        /// </summary>
        internal Annotation3DSizing m_sizing = Annotation3DSizing.Automatic;

        /// <summary>
        /// Handle to the device indepented drawn object.
        /// </summary>
        [NonSerialized]
        internal DrawData m_drawDataTargetCrosshair = null;

        /// <summary>
        /// Annotation wheel change step.
        /// </summary>
        internal double m_dWheelChangeStep = 1;

        /// <summary>
        /// Internal 3D annotation sizing point in case the event is cancelled by used in ResizedByUser event.
        /// </summary>
        [NonSerialized]
        internal PointDoubleXYZ m_pnSizeBeforeResize = new PointDoubleXYZ(null, 0, 0, 0);

        /// <summary>
        /// Internal 3D annotation target axis point in case the event is cancelled by used in TargetChangedByUser event.
        /// </summary>
        [NonSerialized]
        internal PointDoubleXYZ m_pnTargetBeforeMove = new PointDoubleXYZ(null, 0, 0, 0);

        /// <summary>
        /// Event for ResizedByUser 3D annotation.
        /// </summary>
        [field: NonSerialized]
        [System.ComponentModel.Description("Annotation has been resized by user.")]
        public event ResizedByUserEventHandler ResizedByUser;

        /// <summary>
        /// Event for TargetChangedByUser 3D annotation.
        /// </summary>
        [field: NonSerialized]
        [System.ComponentModel.Description("Target has been changed by user.")]
        public event TargetChangedByUserEventHandler TargetChangedByUser;

        /// <summary>
        /// Constructor of 3D annotation class.
        /// </summary>
        internal Annotation3DBase()
        {
            Initialize();
        }

        /// <summary>
        /// Constructor of base class for all annotations in 3D views.
        /// </summary>
        /// <param name="viewOwner">Owner view.</param>
        internal Annotation3DBase(Arction.WinForms.Charting.Views.View3D.View3DBase viewOwner) : base(viewOwner)
        {
            Initialize();
        }

        /// <summary>
        /// Common initialization code.
        /// </summary>
        private void Initialize()
        {
            // Marks the annotation data as changed so draw data is rebuilt. The flag array may not
            // exist yet during construction, so it is only set when present.
            if (qqgxc != null)
                qqgxc[0] = true;
            // The target point and the crosshair line style are created with this annotation as
            // owner, so they are never null after construction.
            CreateTargetAxisValues();
            CreateTargetCrosshairLineStyle();
        }

        /// <summary>
        /// Dispose this object.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.m_pnTargetAxisValues != null)
                    this.m_pnTargetAxisValues.Dispose();
                if (this.m_pnSizeBeforeResize != null)
                    this.m_pnSizeBeforeResize.Dispose();
                if (this.m_pnTargetBeforeMove != null)
                    this.m_pnTargetBeforeMove.Dispose();
                if (this.m_lineStyleTargetCrosshair != null)
                    this.m_lineStyleTargetCrosshair.Dispose();
            }

            // The references are cleared even when disposing is false, so later code sees null
            // rather than a disposed object.
            this.m_pnTargetAxisValues = null;
            this.m_pnSizeBeforeResize = null;
            this.m_pnTargetBeforeMove = null;
            this.m_lineStyleTargetCrosshair = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Create new target axis coordinates.
        /// </summary>
        private void CreateTargetAxisValues()
        {
            // Owned by this annotation, which makes it take part in ylogk and in Dispose.
            m_pnTargetAxisValues = new PointDoubleXYZ(this, 0, 0, 0);
        }

        /// <summary>
        /// Create new target crosshair line style.
        /// </summary>
        private void CreateTargetCrosshairLineStyle()
        {
            // Disposes any previous style before replacing it, so at most one crosshair line style
            // is owned at a time.
            if (m_lineStyleTargetCrosshair != null)
                m_lineStyleTargetCrosshair.Dispose();
            m_lineStyleTargetCrosshair = new LineStyle(this);
        }

        /// <summary>
        /// Method is meant to increase/decrease current size of selected Annotation in it's target z-axis value.
        /// </summary>
        /// <param name="change">Amount of change.</param>
        public void AdjustSelectedAnnotationTargetZ(int change)
        {
            // Routes through the same handler as a real wheel scroll, so only the sign of change
            // matters. Any negative value moves by -WheelChangeStep, any other value by
            // +WheelChangeStep.
            HandleWheelStateChanged(change, UserInteractiveDeviceEventType.WheelScrolled);
        }

        /// <summary>
        /// Set new target axis coordinates.
        /// </summary>
        /// <param name="value">New value.</param>
        private void SetTargetAxisValues(PointDoubleXYZ value)
        {
            // The old point is disposed only when a different object is assigned, so assigning the
            // current instance again does not dispose it.
            if (m_pnTargetAxisValues != null && m_pnTargetAxisValues != value)
                m_pnTargetAxisValues.Dispose();
            m_pnTargetAxisValues = value;
            // A null value is never stored. It is replaced by a new (0,0,0) point owned by this
            // annotation.
            if (m_pnTargetAxisValues != null)
                m_pnTargetAxisValues.ylogk(this);
            else
                CreateTargetAxisValues();
        }

        /// <summary>
        /// Set new target crosshair line style.
        /// </summary>
        /// <param name="value">New value.</param>
        private void SetTargetCrosshairLineStyle(LineStyle value)
        {
            // The old style is disposed only when a different object is assigned.
            if (m_lineStyleTargetCrosshair != null && m_lineStyleTargetCrosshair != value)
                m_lineStyleTargetCrosshair.Dispose();
            m_lineStyleTargetCrosshair = value;
            // A null value is never stored. It is replaced by a new default LineStyle owned by
            // this annotation.
            if (m_lineStyleTargetCrosshair != null)
                m_lineStyleTargetCrosshair.ylogk(this);
            else
                CreateTargetCrosshairLineStyle();
        }

        /// <summary>
        /// Method is meant to increase/decrease current size of selected Annotation in it's target z-axis value.
        /// </summary>
        virtual protected void ApplyWheelChangeOnTarget()
        {
        }

        /// <summary>
        /// Update target displaylist in case targetcoordinates is based on axis values.
        /// Typically done whenever axis viewpoort changes.
        /// </summary>
        internal void UpdateTargetRendering()
        {
            // Nothing is rebuilt until an owner view is attached.
            if (qqfkf == null)
                return;

            // The crosshair is only recreated for axis-value targets, because a screen-coordinate
            // target does not move when the axes or camera change.
            lnjup(-1, -1, 0);

            //Reset target location.
            if (m_eTargetCrosshair != TargetCrossHair.Off && m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
                CreateTargetCrosshairDrawData();
        }

        /// <summary>
        /// Virtual method for update target drawdata.
        /// </summary>
        internal virtual void CreateTargetCrosshairDrawData()
        {
        }

        /// <summary>
        /// Handles the deserialization.
        /// </summary>
        /// <param name="context">The streaming context.</param>
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // These non-serialized fields are null after deserialization. They are recreated here,
            // without an owner, so the resize and move handlers can use them.
            m_pnSizeBeforeResize = new PointDoubleXYZ(null, 0, 0, 0);
            m_pnTargetBeforeMove = new PointDoubleXYZ(null, 0, 0, 0);
        }

        /// <summary>
        /// In the base class the location and the target both resolve to (0,0). The pie annotation
        /// overrides both.
        /// </summary>
        internal override PointFloat oxbne(double pixelLocationX, double pixelLocationY, int iRetranslateFlags = 0)
        {
            return new PointFloat();
        }

        internal override PointFloat oxbnd(double pixelLocationX, double pixelLocationY, int iRetranslateFlags = 0)
        {
            return new PointFloat();
        }

        /// <summary>
        /// Returns the render size for the current sizing mode, with the same result as oxbnh. In
        /// Automatic mode the text extent is measured lazily and cached in qqfth until it is
        /// cleared.
        /// </summary>
        internal override SizeFloat oxbng(double pixelLocationX, double pixelLocationY, int iRetranslateFlags = 0)
        {
            SizeFloat size = new SizeFloat();
            size.Width = 0;
            size.Height = 0;

            // Without a renderer the size is reported as 0 x 0.
            if (qqfed == null)
                return size;

            // Any sizing mode other than these two leaves the size at 0 x 0.
            if (m_sizing == Annotation3DSizing.ScreenCoordinates)
            {
                size.Width = (float)this.m_sizeScreenCoords.m_dWidth;
                size.Height = (float)this.m_sizeScreenCoords.m_dHeight;
            }
            else if (m_sizing == Annotation3DSizing.Automatic)
            {
                //Calculate minimum size from text.
                if (m_textStyle.m_bVisible && qqfth.IsEmpty == true && qqfed.m_rd != null)
                    qqfth = qqfed.dsvcm(m_strText, m_textStyle.qqfeg);

                //Calculate minimum size from text.
                if (m_style == AnnotationStyle.Triangle ||
                    m_style == AnnotationStyle.TriangleArrow)
                {
                    lnjvm(qqfth, ref size);
                }
                else
                {
                    // Padding is added on both sides. For example, a 60x14 text with padding 5
                    // gives 70x24.
                    size.Width = qqfth.Width + (this.m_iAutoSizePadding * 2);
                    size.Height = qqfth.Height + (this.m_iAutoSizePadding * 2);
                }

                // A drop shadow grows the box by its offset, so a (3,3) offset turns 70x24 into
                // 73x27. A high-contrast shadow adds 1 pixel on each side.
                if (this.m_textStyle.m_shadow.m_style == TextShadowStyle.DropShadow)
                {                    
                    size.Width += m_textStyle.m_shadow.m_offset.m_iX; 
                    size.Height += m_textStyle.m_shadow.m_offset.m_iY; 
                }
                else if (this.m_textStyle.m_shadow.m_style == TextShadowStyle.HighContrast)
                {
                    size.Width += 2;
                    size.Height += 2;
                }
            }

            return size;
        }

        /// <summary>
        /// Same sizing as oxbng, but without the null check on the renderer and the text visibility
        /// test.
        /// </summary>
        internal override SizeFloat oxbnh()
        {
            SizeFloat size = new SizeFloat();
            size.Width = 0;
            size.Height = 0;

            if (m_sizing == Annotation3DSizing.ScreenCoordinates)
            {
                size.Width = (float)this.m_sizeScreenCoords.m_dWidth;
                size.Height = (float)this.m_sizeScreenCoords.m_dHeight;
            }
            else if (m_sizing == Annotation3DSizing.Automatic)
            {
                //Calculate minimum size from text.                
                if (qqfth.IsEmpty == true && qqfed.m_rd != null)
                    qqfth = qqfed.dsvcm(m_strText, m_textStyle.qqfeg);

                //Calculate minimum size from text.
                if (m_style == AnnotationStyle.Triangle ||
                    m_style == AnnotationStyle.TriangleArrow)
                {
                    lnjvm(qqfth, ref size);
                }
                else
                {
                    //Calculate minimum size from text.
                    size.Width = qqfth.Width + (this.m_iAutoSizePadding * 2);
                    size.Height = qqfth.Height + (this.m_iAutoSizePadding * 2);
                }

                if (this.m_textStyle.m_shadow.m_style == TextShadowStyle.DropShadow)
                {                    
                    size.Width += m_textStyle.m_shadow.m_offset.m_iX;
                    size.Height += m_textStyle.m_shadow.m_offset.m_iY; 
                }
                else if (this.m_textStyle.m_shadow.m_style == TextShadowStyle.HighContrast)
                {
                    size.Width += 2;
                    size.Height += 2;
                }
            }

            return size;
        }

        /// <summary>
        /// Raised after the target has moved. The handler sees the new axis values and can set
        /// CancelRendering, which is passed back through the ref flag.
        /// </summary>
        internal override void oxbni(ref bool pbCancelRendering)
        {
            //Signal/Call appropriate event.
            if (this.TargetChangedByUser != null)
            {
                TargetChangedByUser3DEventArgs info = new TargetChangedByUser3DEventArgs();
                info.Annotation = this;
                //Polling of custom value.
                info.CancelRendering = pbCancelRendering;
                info.XValue = this.m_pnTargetAxisValues.m_dX;
                info.YValue = this.m_pnTargetAxisValues.m_dY;
                info.ZValue = this.m_pnTargetAxisValues.m_dZ;

                TargetChangedByUser(this, info);

                //Back-poll.
                pbCancelRendering = info.CancelRendering;
            }
        }

        /// <summary>
        /// Called when the location is moved. Here it does nothing and raises no event.
        /// </summary>
        internal override void oxbnf(ref bool pbCancelRendering)
        {
        }

        /// <summary>
        /// Applies a user resize by switching to fixed screen-coordinate sizing, and moves the
        /// location so that the anchored side stays in place after rotation.
        /// </summary>
        internal override void oxbnj(PointFloat renderLocation, PointFloat[] renderLocationList, SizeFloat size, PointFloat sizeOffset, PointFloat locationRenderCenter, float locationBottomFromRenderCenter, float locationLeftFromRenderCenter, float locationTopFromRenderCenter, float locationRightFromRenderCenter, bool bForwardEvents = true)
        {
            //Locations to return.
            double angleMinCoordinates = 0f;
            // Angle and radius bounds are always reported as zero here.
            double angleMaxCoordinates = 0f;
            double radiusMinCoordinates = 0f;
            double radiusMaxCoordinates = 0f;

            //Calculate new size for annotation.
            float sizeMaxWidth = size.Width + locationRightFromRenderCenter + locationLeftFromRenderCenter;
            // For example, with width 100, left 10 and right 5 the new width is 115.
            float sizeMaxHeight = size.Height + locationBottomFromRenderCenter + locationTopFromRenderCenter;

            //Pie angular width may cause resizing to go below zero.
            if (sizeMaxWidth < 0) sizeMaxWidth = 10;
            // A negative result becomes 10 pixels, not zero, so the annotation stays visible and
            // grabbable. Values from 0 to 10 are kept as they are.
            if (sizeMaxHeight < 0) sizeMaxHeight = 10;

            //Adjust annotation angle with adjust radius in rendering coordinates.
            this.m_sizing = Annotation3DSizing.ScreenCoordinates;
            this.m_sizeScreenCoords.m_dWidth = sizeMaxWidth;
            this.m_sizeScreenCoords.m_dHeight = sizeMaxHeight;

            //Update location (angle) from user move.
            SharpDX.Vector2 locationRelativeOffset = default(SharpDX.Vector2);
            // The anchor weights the edge offsets. With anchor X 0.5, left 10 and right 6, the
            // offset is 0.5*10 - 0.5*6 = 2.
            locationRelativeOffset.X = (float)(m_pnAnchor.m_dX * locationLeftFromRenderCenter - (1f - m_pnAnchor.m_dX) * locationRightFromRenderCenter);
            locationRelativeOffset.Y = (float)(m_pnAnchor.m_dY * locationTopFromRenderCenter - (1 - m_pnAnchor.m_dY) * locationBottomFromRenderCenter);
            // The offset is computed unrotated and then turned by -m_dAngle degrees, so the shift
            // follows the rotated annotation.
            SharpDX.Matrix mRotate = SharpDX.Matrix.RotationZ((float)(-1f * System.Math.PI * m_dAngle / 180f));
            locationRelativeOffset = SharpDX.Vector2.TransformCoordinate(locationRelativeOffset, mRotate);

            // The pie class keeps its own location coordinate field, which must be switched as
            // well, or its oxbne would keep using the relative mode.
            if (this is Annotation3DPie)
                ((this as Annotation3DPie).m_locationCoordSystem) = CoordinateSystem3DPie.ScreenCoordinates;
            this.m_locationCoordSystem = CoordinateSystem.ScreenCoordinates;
            this.m_pnLocationScreenCoords.m_dX = locationRenderCenter.X + locationRelativeOffset.X;
            this.m_pnLocationScreenCoords.m_dY = locationRenderCenter.Y + locationRelativeOffset.Y;

            UInt32 dChangedController = 0;

            //Signal/Call appropriate event.
            bool bCancelledByUser = false;
            if (this.ResizedByUser != null)
            {
                AnnotationResizedByUser3DBaseEventArgs resize = new AnnotationResizedByUser3DBaseEventArgs();
                resize.AngleValueMax = angleMaxCoordinates;
                resize.AngleValueMin = angleMinCoordinates;
                resize.Annotation = this;
                resize.CancelRendering = bCancelledByUser;
                resize.NewSize = new SizeFloat(sizeMaxWidth, sizeMaxHeight);
                resize.OldSize = size.xcxbs();
                resize.RadiusValueMax = radiusMaxCoordinates;
                resize.RadiusValueMin = radiusMinCoordinates;

                this.ResizedByUser(this, resize);

                bCancelledByUser = resize.CancelRendering;
            }

            // This bit in the change flags carries the handler's cancel request to the change
            // notification.
            if (bCancelledByUser)
                dChangedController |= 32768u;

            xvryd(this, this, dChangedController, "");
        }

        /// <summary>
        /// Handle what to do when DataCursor is over resize nib on selected annotation.
        /// </summary>
        protected override void HandleUserOverResizeNib()
        {
            base.HandleUserOverResizeNib();

            // The snapshot may be null after Dispose.
            if (this.m_pnSizeBeforeResize == null)
            {
                this.m_pnSizeBeforeResize = new PointDoubleXYZ(this, 0, 0, 0);
            }

            // Automatic size is frozen to its current computed value in screen coordinates before
            // resizing starts, so the drag begins from the visible size rather than from zero.
            if (this.m_sizing == Annotation3DSizing.Automatic)
            {
                SizeFloat sizeUsed = this.oxbng(-1, -1, 0);
                this.m_sizeScreenCoords.m_dWidth = sizeUsed.Width;
                this.m_sizeScreenCoords.m_dHeight = sizeUsed.Height;
                this.m_sizing = Annotation3DSizing.ScreenCoordinates;
            }
        }

        /// <summary>
        /// Handle what to do when DataCursor is over target nib on selected annotation.
        /// </summary>
        protected override void HandleUserOverTargetNib()
        {
            base.HandleUserOverTargetNib();

            if (this.m_pnTargetBeforeMove == null)
            {
                this.m_pnTargetBeforeMove = new PointDoubleXYZ(this, 0, 0, 0);
            }

            // Stores the target before the move starts, so that it can be restored if the move is
            // cancelled.
            this.m_pnTargetBeforeMove.m_dX = this.m_pnTargetAxisValues.m_dX;
            this.m_pnTargetBeforeMove.m_dY = this.m_pnTargetAxisValues.m_dY;
            this.m_pnTargetBeforeMove.m_dZ = this.m_pnTargetAxisValues.m_dZ;
        }

        /// <summary>
        /// Handle move of Annotation location.
        /// </summary>
        /// <param name="x">X position of mouse.</param>
        /// <param name="y">Y position of mouse.</param>
        /// <param name="pnRenderLocationCoordOnMouseDown">renderLocationCoordInfo Coordinates on data cursor down.</param>
        protected override void MoveValueLocationByUser(float x, float y, PointFloat pnRenderLocationCoordOnMouseDown)
        {
            // A scale of 1 means one screen pixel of mouse movement gives one pixel of annotation
            // movement.
            double scale = 1;

            // The movement is measured from the mouse-down point, not accumulated per event, so
            // rounding does not drift.
            float xMoved = (float)((x - qqgxo.X) / scale);
            float yMoved = (float)((y - qqgxo.Y) / scale);

            //Move the X and Y location.
            this.m_pnLocationScreenCoords.m_dX = pnRenderLocationCoordOnMouseDown.X + xMoved;
            this.m_pnLocationScreenCoords.m_dY = pnRenderLocationCoordOnMouseDown.Y + yMoved;
        }

        internal override bool oxbnk()
        {
            return this.m_sizing == Annotation3DSizing.Automatic ? true : false;
        }

        /// <summary>
        /// Attaches owned children to this node and takes the first node as owner view. Any change
        /// marks the draw data dirty.
        /// </summary>
        internal override bool ylogk(IChartNodeInt node)
        {
            bool bChanged = base.ylogk(node);

            //Target (if not null)
            if (this.m_pnTargetAxisValues != null)
                bChanged |= this.m_pnTargetAxisValues.ylogk(this);
            if (this.m_lineStyleTargetCrosshair != null)
                bChanged |= this.m_lineStyleTargetCrosshair.ylogk(this);

            //Sizes
            if (this.m_pnLocationScreenCoords != null)
                bChanged |= this.m_pnLocationScreenCoords.ylogk(this);

            //Update owner.
            if (this.qqfkf == null)
            {
                // The owner is set only once. If node is not a View3DBase the owner is null, and
                // it is retried on the next call.
                this.qqfkf = node as Arction.WinForms.Charting.Views.View3D.View3DBase;
                bChanged = true;
            }

            //Signal annotation data changed so drawdata is recreated.
            if (bChanged)
            {
                // When the flag array is missing, a new one is created. Its entries start false,
                // so the change flag is not raised in that call.
                if (this.qqgxc != null)
                    this.qqgxc[0] = true;
                else
                    this.qqgxc = new bool[2];
            }

            return bChanged;
        }

        #region Public properties

        /// <summary>
        /// Get or set size as Axis values.
        /// Setting value will automatically set the coordinate system to be AxisValues.
        /// </summary>
        [System.ComponentModel.Description("Target as axis values.")]
        public PointDoubleXYZ TargetAxisValues
        {
            set
            {
                // Null becomes a new (0,0,0) point, so the getter never returns null.
                SetTargetAxisValues(value);
                xvryd(this, this, 0, "");
            }
            get
            {
                return this.m_pnTargetAxisValues;
            }
        }
        
        /// <summary>
        /// Get or set target crosshair.
        /// </summary>
        [System.ComponentModel.Description("Show target location crosshair.")]
        [System.ComponentModel.DefaultValue(TargetCrossHair.Auto)]
        public TargetCrossHair ShowTargetCrosshair
        {
            set
            {
                // No value check is made. Any value other than Off draws a crosshair for
                // axis-value targets.
                this.m_eTargetCrosshair = value;
                //Signal repaint.
                xvryd(this, this, 0, "");
            }
            get
            {
                return this.m_eTargetCrosshair;
            }
        }

        /// <summary>
        /// Get or set target line style.
        /// </summary>
        [System.ComponentModel.Description("Define target crosshair line style.")]
        public LineStyle TargetCrosshairLineStyle
        {
            set
            {
                SetTargetCrosshairLineStyle(value);
                xvryd(this, this, 0, "");
            }
            get
            {
                return m_lineStyleTargetCrosshair;
            }
        }

        /// <summary>
        /// Get or set annotation sizing type.
        /// </summary>
        [System.ComponentModel.Description("Annotation sizing type.")]
        [System.ComponentModel.DefaultValue(Annotation3DSizing.Automatic)]
        public Annotation3DSizing Sizing
        {
            set
            {
                m_sizing = value;
                xvryd(this, this, 0, "");
            }
            get
            {
                return m_sizing;
            }
        }

        /// <summary>
        /// Get or set annotations wheel change step.
        /// </summary>
        [System.ComponentModel.Description("Wheel change step.")]
        public double WheelChangeStep
        {
            set
            {
                // Only the magnitude matters. A zero step makes the wheel do nothing, and a
                // negative step reverses the wheel direction.
                this.m_dWheelChangeStep = value;
            }
            get
            {
                return this.m_dWheelChangeStep;
            }
        }
        #endregion Public properties
    }
}

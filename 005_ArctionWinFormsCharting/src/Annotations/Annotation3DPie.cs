using System;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using SharpDX;

namespace Arction.WinForms.Charting.Annotations
{
    /// <summary>
    /// Annotation for ViewPie3D. The target can be moved on slice surfaces or on a plane facing the
    /// camera, and the mouse wheel moves it along the view ray.
    /// </summary>
    [Serializable]
    [System.ComponentModel.TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
    [System.ComponentModel.Description("Annotation for 3DPie view.")]
    public class Annotation3DPie : Annotation3DBase
    {
        /// <summary>
        /// Annotation location coordinate system.
        /// </summary>
        internal CoordinateSystem3DPie m_locationCoordSystem = CoordinateSystem3DPie.ScreenCoordinates;

        /// <summary>
        /// Normalized direction of the view ray under the mouse.
        /// </summary>
        [NonSerialized]
        private Vector3 m_vRayDirection = default(Vector3);

        /// <summary>
        /// Plane through the target used when moving the target.
        /// </summary>
        [NonSerialized]
        private Plane m_planeTarget = default(Plane);

        /// <summary>
        /// Constructor of Annotation3DPie class. This constructor is for internal use, user applications should use constructor where owner or Pie3D view is given as an argument.
        /// </summary>
        public Annotation3DPie()
        {
            // Runs after the base constructor, which has already created the crosshair line style.
            InitializeTargetCrosshairColor();
        }

        /// <summary>
        /// Constructor of Annotation3DPie class.
        /// </summary>
        /// <param name="owner">Owner 3DPie View.</param> 
        public Annotation3DPie(Arction.WinForms.Charting.Views.ViewPie3D.ViewPie3D owner)
            : base(owner)
        {
            // The owner view is set directly so the annotation has an owner before ylogk first
            // runs.
            this.qqfkf = owner;
            InitializeTargetCrosshairColor();
        }

        /// <summary>
        /// Common initialization code.
        /// </summary>
        private void InitializeTargetCrosshairColor()
        {
            // The crosshair defaults to yellow with alpha 150, which is partly transparent.
            ChartTools.wxpne(ref m_lineStyleTargetCrosshair.qqfef, ColorRD.FromArgb(150, ColorRD.Yellow), ref m_lineStyleTargetCrosshair.m_colorUI);
        }

        /// <summary>
        /// Projects the axis-value target to screen pixels through the owner view, or returns the
        /// stored screen target. Without an owner it returns (0,0).
        /// </summary>
        internal override PointFloat oxbnd(double pixelLocationX, double pixelLocationY, int iRetranslateFlags = 0)
        {
            //Return target screen coordinates using axis values.
            if (this.m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
            {
                if (this.qqfec == null)
                    return new PointFloat(0, 0);

                SharpDX.Vector2 v2 = (this.qqfec as Arction.WinForms.Charting.Views.View3D.View3DBase).lqesq(new SharpDX.Vector3((float)this.m_pnTargetAxisValues.X, (float)this.m_pnTargetAxisValues.Y, (float)this.m_pnTargetAxisValues.Z), false);
                return new PointFloat(v2.X, v2.Y);
            }
            else
            {
                return new PointFloat((float)this.m_targetScreenCoord.m_dX, (float)this.m_targetScreenCoord.m_dY);
            }
        }

        internal override PointFloat oxbne(double pixelLocationX, double pixelLocationY, int iRetranslateFlags = 0)
        {
            //Return coordinates of start corner of annotation in rendering coordinates.

            PointFloat pixelLocation = new PointFloat();
            pixelLocation.X = 0;
            pixelLocation.Y = 0;

            if (this.m_locationCoordSystem == CoordinateSystem3DPie.ScreenCoordinates)
            {
                pixelLocation.X = (float)this.m_pnLocationScreenCoords.m_dX;
                pixelLocation.Y = (float)this.m_pnLocationScreenCoords.m_dY;
            }
            else if (this.m_locationCoordSystem == CoordinateSystem3DPie.RelativeCoordinatesToTarget)
            {
                // In relative mode the location follows the projected target, so it moves when the
                // camera turns.
                pixelLocation = oxbnd(-1, -1);

                pixelLocation.X += (float)this.m_pnLocationRelativeOffset.X;
                pixelLocation.Y += (float)this.m_pnLocationRelativeOffset.Y;
            }

            return pixelLocation;
        }

        /// <summary>
        /// Builds three lines through the target, parallel to the X, Y and Z axes and spanning the
        /// full view box. This requires an owner ViewPie3D with a renderer.
        /// </summary>
        internal override void CreateTargetCrosshairDrawData()
        {
            float indX = (float)this.m_pnTargetAxisValues.m_dX;
            float indY = (float)this.m_pnTargetAxisValues.m_dY;
            float indZ = (float)this.m_pnTargetAxisValues.m_dZ;

            Arction.WinForms.Charting.Views.ViewPie3D.ViewPie3D viewPie3D = this.qqfec as Arction.WinForms.Charting.Views.ViewPie3D.ViewPie3D;

            // The box is centred on the origin. A width of 100 gives the range -50 to 50.
            float left = (float)(-1 * viewPie3D.m_dimensions.m_dWidth / 2f);
            float right = (float)(viewPie3D.m_dimensions.m_dWidth / 2f);
            float top = (float)(-1 * viewPie3D.m_dimensions.m_dHeight / 2f);
            float down = (float)(viewPie3D.m_dimensions.m_dHeight / 2f);
            float front = (float)(-1 * viewPie3D.m_dimensions.m_dDepth / 2f);
            float back = (float)(viewPie3D.m_dimensions.m_dDepth / 2f);

            Vector3[] vList = new Vector3[6] {
                        new Vector3(left, indY, indZ),
                        new Vector3(right, indY, indZ),
                        new Vector3(indX, top, indZ),
                        new Vector3(indX, down, indZ),
                        new Vector3(indX, indY, front),
                        new Vector3(indX, indY, back)};

            // The points are treated as pairs (left/right, top/down, front/back), one segment per
            // axis.
            int nVertices = vList.Length;
            PointFloat[] renderLocationListTemp = new PointFloat[nVertices];

            for (int ind = 0; ind < nVertices; ind++)
            {
                Vector2 v2 = viewPie3D.lqesq(vList[ind], false);
                renderLocationListTemp[ind] = new PointFloat(v2.X, v2.Y);
            }

            this.m_drawDataTargetCrosshair = viewPie3D.qqfed.m_rd.MakeLineDrawData(
                renderLocationListTemp,
                false,
                (float)m_lineStyleTargetCrosshair.m_dWidth,
                m_lineStyleTargetCrosshair.m_enumPattern,
                m_lineStyleTargetCrosshair.m_iPatternScale,
                m_lineStyleTargetCrosshair.m_enumAntiAliasing,
                m_lineStyleTargetCrosshair.qqfef.ToArgb(),
                m_lineStyleTargetCrosshair.qqfeq);
        }


        /// <summary>
        /// Handle move of target locationCoordInfo.
        /// </summary>
        /// <param name="x">X position of mouse.</param>
        /// <param name="y">Y position of mouse.</param>
        /// <param name="vButtonDownFromTargetRenderCenter">Location coordinates on data cursor down.</param>
        protected override void MoveTargetLocationByUser(float x, float y, PointFloat vButtonDownFromTargetRenderCenter)
        {
            // For axis-value targets the mouse position is turned into a 3D point. A screen target
            // just follows the mouse.
            if (this.m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
            {
                if (this.qqfec == null)
                    return;

                //Cast to 3D view.
                Arction.WinForms.Charting.Views.ViewPie3D.ViewPie3D viewPie3D = this.qqfec as Arction.WinForms.Charting.Views.ViewPie3D.ViewPie3D;

                SharpDX.Vector3 vOld = new SharpDX.Vector3((float)this.m_pnTargetAxisValues.m_dX, (float)this.m_pnTargetAxisValues.m_dY, (float)this.m_pnTargetAxisValues.m_dZ);

                //Calculate the distance to mouse cursor pointed 3D position.
                viewPie3D.qqfed.dsuxv = viewPie3D.qqfed.m_viewPie3D;
                // The ray from the camera through the mouse pixel, normalized so that distances
                // along it are in world units.
                SharpDX.Ray viewRay = viewPie3D.lqesu(new Vector2(x, y));
                m_vRayDirection = new Vector3(viewRay.Direction.X, viewRay.Direction.Y, viewRay.Direction.Z);
                m_vRayDirection.Normalize();

                //Calcualre new target poin.
                object oSelected = viewPie3D.faxvz((int)x, (int)y, default(ButtonState), viewRay, false);
                // If a slice is hit, the target snaps to that slice's point and the plane
                // projection is skipped.
                if (oSelected != null)
                {
                    //Try to find closed sensible spot.                       
                    Arction.WinForms.Charting.Views.ViewPie3D.PieSlice slice = (Arction.WinForms.Charting.Views.ViewPie3D.PieSlice)oSelected;

                    vOld = new Vector3(m_vRayDirection.X * slice.m_fMouseCollisionDistance,
                        m_vRayDirection.Y * slice.m_fMouseCollisionDistance,
                        m_vRayDirection.Z * slice.m_fMouseCollisionDistance);

                    m_pnTargetAxisValues.m_dX = slice.qqfnh.X;
                    m_pnTargetAxisValues.m_dY = slice.qqfnh.Y;
                    m_pnTargetAxisValues.m_dZ = slice.qqfnh.Z;

                    return;
                }
                  
                // If no slice is hit, the target is placed where the ray meets a plane through the
                // old target whose normal points from the camera to the target.
                float fDistTargetCamera = Vector3.Distance(vOld, viewPie3D.m_camera.qqfod);
                //Move sensitivity rate.
                m_vRayDirection *= fDistTargetCamera * 1.5f;

                //Find normal to the target location.
                Vector3 normal = vOld - viewPie3D.m_camera.qqfod;

                m_planeTarget = new Plane(vOld, normal);
                // The plane's distance term is taken from the normal and the old target, so the
                // plane rests on the old target point.
                m_planeTarget.D = -Vector3.Dot(m_planeTarget.Normal, vOld);

                Vector3 vWorldNew = viewPie3D.m_camera.qqfod + m_vRayDirection;

                Vector3 ptIntersect;
                // If the ray is parallel to the plane there is no intersection, and the target
                // stays where it was.
                if ((bool)m_planeTarget.Intersects(ref viewRay, out ptIntersect))
                {
                    m_pnTargetAxisValues.m_dX = ptIntersect.X;
                    m_pnTargetAxisValues.m_dY = ptIntersect.Y;
                    m_pnTargetAxisValues.m_dZ = ptIntersect.Z;
                }
            }
            else
            {
                m_targetScreenCoord.m_dX = x;
                m_targetScreenCoord.m_dY = y;
            }
        }

        /// <summary>
        /// Virtual method to handle wheel state changes.
        /// </summary>
        /// <param name="change">Amount of change.</param>
        /// <param name="eventType">Wheel state change type.</param>
        protected override void HandleWheelStateChanged(int change, UserInteractiveDeviceEventType eventType)
        {
            if (eventType == UserInteractiveDeviceEventType.WheelScrolled)
            {
                // Each wheel notch moves by exactly one step, however large the wheel delta is.
                this.m_dWheelChange = (change < 0) ? -m_dWheelChangeStep : m_dWheelChangeStep;
                ApplyWheelChangeOnTarget();
            }
        }

        /// <summary>
        /// Method is meant to increase/decrease current size of selected Annotation in it's target z-axis value.
        /// </summary>
        protected override void ApplyWheelChangeOnTarget()
        {
            // Moves the target along the view ray under the last mouse position. A positive change
            // moves it away from the camera.
            if (this.qqfec == null)
                return;

            Arction.WinForms.Charting.Views.ViewPie3D.ViewPie3D viewPie3D = this.qqfec as Arction.WinForms.Charting.Views.ViewPie3D.ViewPie3D;

            float xWorldOld = (float)this.m_pnTargetAxisValues.m_dX;
            float yWorldOld = (float)this.m_pnTargetAxisValues.m_dY;
            float zWorldOld = (float)this.m_pnTargetAxisValues.m_dZ;
            Vector3 vWorldOld = new Vector3(xWorldOld, yWorldOld, zWorldOld);

            float fDistTargetCamera = Vector3.Distance(vWorldOld, viewPie3D.m_camera.qqfod);

            //Calculate the distance to mouse cursor pointed 3DPoint.
            SharpDX.Ray viewRay = viewPie3D.lqesu(new Vector2(m_iMouseX, m_iMouseY));

            m_vRayDirection.X = viewRay.Direction.X;
            m_vRayDirection.Y = viewRay.Direction.Y;
            m_vRayDirection.Z = viewRay.Direction.Z;

            // After normalizing, one notch with step 1 moves the target by 1 world unit along the
            // ray, for example by (0,0,1) for a ray looking straight along +Z.
            m_vRayDirection.Normalize();
            m_pnTargetAxisValues.m_dX += m_vRayDirection.X * m_dWheelChange;
            m_pnTargetAxisValues.m_dY += m_vRayDirection.Y * m_dWheelChange;
            m_pnTargetAxisValues.m_dZ += m_vRayDirection.Z * m_dWheelChange;

            //Re-draw whole chart.
            xvryd(this, this, 0, "");
        }

        /// <summary>
        /// Method is meant for freeing drawda.
        /// </summary>
        /// <param name="enumFreeMode">Defines if handles to renderer should be actually freed.</param>
        internal override void FreeDrawData(eexep enumFreeMode = eexep.mpmef)
        {
            //Free internal drawdata.
            if (this.m_drawDataTargetCrosshair != null)
                Arction.RenderingEngine.DrawData.DisposeAndNull(ref this.m_drawDataTargetCrosshair);
            //Base method.
            base.FreeDrawData(enumFreeMode);
        }

        internal override bool ylogk(IChartNodeInt node)
        {
            bool bChanged = base.ylogk(node);

            if (bChanged == true)
            {
                if (this.qqgxc != null)
                    this.qqgxc[0] = true;
                else
                    this.qqgxc = new bool[2];
            }

            return bChanged;
        }
        #region Public properties

        /// <summary>
        /// Get owner as Pie3D view.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.Description("Owner view.")]
        public Arction.WinForms.Charting.Views.ViewPie3D.ViewPie3D OwnerView
        {
            // Null when the owner is missing or is not a ViewPie3D.
            get { return this.qqfec == null ? null : this.qqfec as Arction.WinForms.Charting.Views.ViewPie3D.ViewPie3D; }
        }

        /// <summary>
        /// Set location coordinate system type.
        /// </summary>
        [System.ComponentModel.Description("Location coordinate system selection.")]
        [System.ComponentModel.DefaultValue(CoordinateSystem3DPie.ScreenCoordinates)]
        public CoordinateSystem3DPie LocationCoordinateSystem
        {
            set
            {
                // The base location field is kept in step, so that both fields stay consistent
                // with the base-class logic.
                this.m_locationCoordSystem = value;

                //Also set the base class.
                if (value == CoordinateSystem3DPie.ScreenCoordinates)
                {
                    base.m_locationCoordSystem = CoordinateSystem.ScreenCoordinates;
                }
                else if (value == CoordinateSystem3DPie.RelativeCoordinatesToTarget)
                {
                    base.m_locationCoordSystem = CoordinateSystem.RelativeCoordinatesToTarget;
                }

                //Signal repaint.
                xvryd(this, this, 0, "");
            }
            get
            {
                return this.m_locationCoordSystem;
            }
        }
        #endregion Public properties
    }
}

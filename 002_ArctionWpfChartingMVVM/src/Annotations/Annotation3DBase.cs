/*
 * Holds the shared state and behavior of annotations placed in 3D chart views. Each public setting
 * is a WPF dependency property. Its change callback copies the new value into an internal field,
 * which the rest of the class reads, and then asks the owning view to redraw. The annotation owns
 * its target point and crosshair line style: replacing either disposes the old instance, and
 * setting null puts a fresh default in its place. Mouse handling switches sizing to screen
 * coordinates when a resize starts and moves the screen location during drags. It also raises
 * ResizedByUser and TargetChangedByUser, whose handlers can cancel rendering.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;

using Arction.Wpf.ChartingMVVM.Views;
using Arction.Wpf.ChartingMVVM.Views.View3D;

using Arction.RenderingDefinitions;
using Arction.RenderingEngine;

namespace Arction.Wpf.ChartingMVVM.Annotations
{
	/// <summary>
	/// Annotation base for 3D charts.
	/// </summary>
	[Serializable]
	[TypeConverter( typeof( Arction.Wpf.ChartingMVVM.TypeConverters.GeneralTypeConverter ) )]
    [Description("Annotation base class for 3D views.")]
    public class Annotation3DBase : AnnotationBase
    {
        /// <summary>
        /// Backing field for WheelChangeStep. It starts at 1, and OnWheelChangeStep_Changed
        /// overwrites it when the property changes.
        /// </summary>
        internal double m_dWheelChangeStep = 1;

        [NonSerialized]
        internal double m_dWheelChange;

        #region Render helpers.

        /// <summary>
        /// HandleUserOverTargetNib fills this with a copy of the target's X, Y and Z values. It is
        /// not serialized, so OnDeserialized rebuilds it with no owner.
        /// </summary>
        [NonSerialized]
        internal PointDoubleXYZ m_pnDragOffsetFromTarget_AxisValues = new PointDoubleXYZ(null, 0, 0, 0); // When dragging with mouse, the mouse down point offset from target axisvalues coordinate when dragging begins.

        /// <summary>
        /// HandleUserOverResizeNib creates this if it is null, and OnDeserialized rebuilds it
        /// because serialization skips it.
        /// </summary>
        [NonSerialized]
        internal PointDoubleXYZ m_pnTargetCoordSystemValuesOnResize = new PointDoubleXYZ(null, 0, 0, 0);

        [NonSerialized]
        internal DrawData m_dd; // DirectX draw data.
        #endregion

        #region Target properties.
        /// <summary>
        /// Backing field for TargetAxisValues. The annotation owns the object held here: it sets
        /// itself as owner and disposes the object when it is replaced or when the annotation is
        /// disposed.
        /// </summary>
        internal PointDoubleXYZ m_pnTargetAxisValues;

        /// <summary>
        /// Gets and sets target axis values. Target is the point that the arrow or callout tip points to. This is a dependency property.
        /// </summary>
        [Description("Gets and sets target axis values. Target is the point that the arrow or callout tip points to. This is a dependency property.")]
        public PointDoubleXYZ TargetAxisValues
        {
            get => (PointDoubleXYZ)GetValue(TargetAxisValuesProperty);
            set => SetValue(TargetAxisValuesProperty, value);
        }

        /// <summary>
        /// The property is registered with a null default. The constructor at once replaces it
        /// through SetCurrentValue with an owned (0, 0, 0) point, so a new annotation does not
        /// expose the null default.
        /// </summary>
        public static readonly DependencyProperty TargetAxisValuesProperty = DependencyProperty.Register(
            "TargetAxisValues", typeof(PointDoubleXYZ), typeof(Annotation3DBase), new PropertyMetadata(null, OnTargetAxisValues_Changed));

        internal static void OnTargetAxisValues_Changed(DependencyObject c, DependencyPropertyChangedEventArgs e)
        {
            Annotation3DBase annotation = (Annotation3DBase)c;
            PointDoubleXYZ value = (PointDoubleXYZ)e.NewValue;
            // Returns early when the field already holds this value. That is the case when
            // SetDefaultTargetProperties stores the field first and then pushes it into the
            // property; without this check, that push would run SetTargetAxisValues again and
            // request an extra redraw.
            if (annotation.m_pnTargetAxisValues == value)
                return;

            // Example: assigning null disposes the current point. SetTargetAxisValues then builds
            // a new (0, 0, 0) point and pushes it back through SetCurrentValue, whose nested
            // callback stops at the equality check, so the property ends up non-null.
            annotation.SetTargetAxisValues(value);

            annotation.RedrawOwnerView();
        }
        #endregion

        #region Target crosshair

        /// <summary>
        /// ResetLocationCoordAfterAxisValuesChanged reads this field. Any value other than Off,
        /// including the Auto default, lets the screen location be refreshed from axis values.
        /// </summary>
        internal TargetCrossHair m_eTargetCrosshair;

        /// <summary>
        /// Gets and sets target location crosshair. This is a dependency property.
        /// </summary>
        [Description("Gets and sets target location crosshair. This is a dependency property.")]
        [DefaultValue(TargetCrossHair.Auto)]
        public TargetCrossHair ShowTargetCrosshair
        {
            get => (TargetCrossHair)GetValue(ShowTargetCrosshairProperty);
            set => SetValue(ShowTargetCrosshairProperty, value);
        }

        public static readonly DependencyProperty ShowTargetCrosshairProperty = DependencyProperty.Register(
            "ShowTargetCrosshair", typeof(TargetCrossHair), typeof(Annotation3DBase), new PropertyMetadata(TargetCrossHair.Auto, OnShowTargetCrosshair_Changed));

        /// <summary>
        /// Uses the same copy-and-redraw pattern as the target callback. The field is updated
        /// before the redraw request because the field is what the rest of the class reads.
        /// </summary>
        internal static void OnShowTargetCrosshair_Changed(DependencyObject c, DependencyPropertyChangedEventArgs e)
        {
            Annotation3DBase annotation = (Annotation3DBase)c;
            TargetCrossHair value = (TargetCrossHair)e.NewValue;
            if (annotation.m_eTargetCrosshair == value)
                return;

            annotation.m_eTargetCrosshair = value;

            annotation.RedrawOwnerView();
        }
        #endregion

        #region Target crosshair line style

        /// <summary>
        /// Owned crosshair line style. Like the target point, it is disposed when replaced and
        /// recreated as a default when set to null.
        /// </summary>
        internal LineStyle m_lineStyleTargetCrosshair;

        /// <summary>
        /// Gets and sets target location crosshair. This is a dependency property.
        /// </summary>
        [Description("Gets and sets target location crosshair. This is a dependency property.")]
        public LineStyle TargetCrosshairLineStyle
        {
            get => (LineStyle)GetValue(TargetCrosshairLineStyleProperty);
            set => SetValue(TargetCrosshairLineStyleProperty, value);
        }

        public static readonly DependencyProperty TargetCrosshairLineStyleProperty = DependencyProperty.Register(
            "TargetCrosshairLineStyle", typeof(LineStyle), typeof(Annotation3DBase), new PropertyMetadata(null, OnTargetCrosshairLineStyleProperty_Changed));

        /// <summary>
        /// Null is handled as it is for the target point: SetTargetCrosshairLineStyle disposes the
        /// replaced style and falls back to a new default style owned by this annotation.
        /// </summary>
        internal static void OnTargetCrosshairLineStyleProperty_Changed(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            Annotation3DBase owner = (Annotation3DBase)obj;
            LineStyle value = (LineStyle)e.NewValue;
            if (owner.m_lineStyleTargetCrosshair == value)
                return;

            owner.SetTargetCrosshairLineStyle(value);

            owner.RedrawOwnerView();
        }

        #endregion


        #region Resize properties

        /// <summary>
        /// Backing field for Sizing. HandleUserOverResizeNib and ApplyResizeByUser also write it
        /// directly and then sync the property with SetCurrentValue.
        /// </summary>
        internal Annotation3DSizing m_sizing;

        /// <summary>
        /// Gets and sets annotation sizing type. This is a dependency property.
        /// </summary>
        [Description("Gets and sets annotation sizing type. This is a dependency property.")]
        [DefaultValue(Annotation3DSizing.Automatic)]
        public Annotation3DSizing Sizing
        {
            get => (Annotation3DSizing)GetValue(SizingProperty);
            set => SetValue(SizingProperty, value);
        }

        public static readonly DependencyProperty SizingProperty = DependencyProperty.Register(
            "Sizing", typeof(Annotation3DSizing), typeof(Annotation3DBase), new PropertyMetadata(Annotation3DSizing.Automatic, OnSizing_Changed));

        /// <summary>
        /// When the field already equals the new value, no redraw is requested. This happens when
        /// the resize handlers set the field first and then call SetCurrentValue.
        /// </summary>
        internal static void OnSizing_Changed(DependencyObject c, DependencyPropertyChangedEventArgs e)
        {
            Annotation3DBase annotation = (Annotation3DBase)c;
            Annotation3DSizing value = (Annotation3DSizing)e.NewValue;
            if (annotation.m_sizing == value)
                return;

            annotation.m_sizing = value;

            annotation.RedrawOwnerView();
        }
        #endregion

        #region WheelChangeStep

        /// <summary>
        /// Gets and sets wheel change step. This is a dependency property.
        /// </summary>
        [Description("Gets and sets wheel change step. This is a dependency property.")]
        public double WheelChangeStep
        {
            get => (double)GetValue(WheelChangeStepProperty);
            set => SetValue(WheelChangeStepProperty, value);
        }

        public static readonly DependencyProperty WheelChangeStepProperty = DependencyProperty.Register(
            "WheelChangeStep", typeof(double), typeof(Annotation3DBase), new PropertyMetadata(0.0, OnWheelChangeStep_Changed));

        internal static void OnWheelChangeStep_Changed(DependencyObject c, DependencyPropertyChangedEventArgs e)
        {
            Annotation3DBase annotation = (Annotation3DBase)c;
            double value = (double)e.NewValue;
            if (annotation.m_dWheelChangeStep == value)
                return;

            annotation.m_dWheelChangeStep = value;

            annotation.RedrawOwnerView();
        }

        #endregion

        #region Constructors.
        /// <summary>
        /// Both constructors run the same initialization, so every instance starts with an owned
        /// default target point and crosshair line style, whether or not a view is passed.
        /// </summary>
        internal Annotation3DBase() : base()
        {
            InitializeObject();
        }

        internal Annotation3DBase(View3DBase Viewx) : base(Viewx)
        {
            InitializeObject();
        }
        #endregion

        #region InitializeObject
        void InitializeObject()
        {
            // Trigger design time update to delete line drawdata to recalculate it.
            if (m_updatedIfItemsMarker != null)
                m_updatedIfItemsMarker[0] = true;

            // The target point is created before the crosshair style. Both are pushed into their
            // dependency properties with SetCurrentValue, which changes the effective value
            // without turning it into a local value.
            SetDefaultTargetProperties();

            SetDefaultTargetCrosshairLineStyle();
        }
        #endregion

        #region Dispose

        /// <summary>
        /// Owned objects are disposed only when disposing is true, but the references are cleared
        /// in both cases. The base class is disposed last, after this class has released what it
        /// owns.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_pnTargetAxisValues?.Dispose();
                m_pnDragOffsetFromTarget_AxisValues?.Dispose();
                m_pnTargetCoordSystemValuesOnResize?.Dispose();
                m_lineStyleTargetCrosshair?.Dispose();
            }

            m_pnTargetAxisValues = null;
            m_pnDragOffsetFromTarget_AxisValues = null;
            m_pnTargetCoordSystemValuesOnResize = null;
            m_lineStyleTargetCrosshair = null;

            base.Dispose(disposing);
        }

        #endregion


        #region Reset default target properties
        void SetDefaultTargetProperties()
        {
            // Passing this as owner ties the new point to the annotation. The previous point is
            // not disposed here; SetTargetAxisValues disposes it before calling this method.
            m_pnTargetAxisValues = new PointDoubleXYZ(this, 0, 0, 0);

            SetCurrentValue(TargetAxisValuesProperty, m_pnTargetAxisValues);
        }

        #endregion

        #region Reset default target crosshair line style
        void SetDefaultTargetCrosshairLineStyle()
        {
            // Unlike the target reset, this disposes any style still held before replacing it.
            m_lineStyleTargetCrosshair?.Dispose();
            m_lineStyleTargetCrosshair = new LineStyle(this);

            SetCurrentValue(TargetCrosshairLineStyleProperty, m_lineStyleTargetCrosshair);
        }

        #endregion



        #region SetTargetAxisValues
        void SetTargetAxisValues(PointDoubleXYZ value)
        {
            // The old object is disposed only if it is a different instance, so assigning the
            // object already held does not dispose the value being kept.
            if (m_pnTargetAxisValues != null && m_pnTargetAxisValues != value)
                m_pnTargetAxisValues.Dispose();

            m_pnTargetAxisValues = value;

            if (m_pnTargetAxisValues != null)
            {
                // Re-owning makes an object created elsewhere part of this annotation.
                m_pnTargetAxisValues.SetOwner(this);
            }
            else
            {
                SetDefaultTargetProperties();
            }
        }
        #endregion

        #region SetTargetCrosshairLineStyle
        void SetTargetCrosshairLineStyle(LineStyle value)
        {
            if (m_lineStyleTargetCrosshair != null && m_lineStyleTargetCrosshair != value)
                m_lineStyleTargetCrosshair.Dispose();

            m_lineStyleTargetCrosshair = value;

            if (m_lineStyleTargetCrosshair != null)
            {
                m_lineStyleTargetCrosshair.SetOwner(this);
            }
            else
            {
                SetDefaultTargetCrosshairLineStyle();
            }
        }
        #endregion



        #region Update location and target crosshair

        /// <summary>
        /// Called after axis values change. Without a view nothing is computed. With a view, the
        /// render location is recalculated, and the screen location is refreshed from the axis
        /// location only when the crosshair is not Off and the target coordinate system is
        /// AxisValues.
        /// </summary>
        internal void ResetLocationCoordAfterAxisValuesChanged()
        {
            if (m_viewx == null)
                return;

            CalculateRenderLocation(-1, -1, 0);

            if (m_eTargetCrosshair != TargetCrossHair.Off && m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
                UpdateAnnotationScreenLocationFromAxisLocation();
        }

        /// <summary>
        /// Empty here; derived annotations override it to map their axis location to a screen
        /// location.
        /// </summary>
        internal virtual void UpdateAnnotationScreenLocationFromAxisLocation()
        {
        }
        #endregion


        #region Events

        /// <summary>
        /// Annotation has been resized by user.
        /// </summary>
        [Description("Annotation has been resized by user.")]
        [field: NonSerialized]
        public event ResizedByUserEventHandler ResizedByUser;

        /// <summary>
        /// The delegate to use for handlers that receive the ResizedByUser event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the ResizedByUser event.")]
        public delegate void ResizedByUserEventHandler(object sender, AnnotationResizedByUser3DBaseEventArgs e);

        /// <summary>
        /// The delegate to use for handlers that receive the TargetChangedByUser event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the TargetChangedByUser event.")]
        public delegate void TargetChangedByUserEventHandler(object sender, TargetChangedByUser3DEventArgs e);

        /// <summary>
        /// Target has been changed by user.
        /// </summary>
        [Description("Target has been changed by user.")]
        [field: NonSerialized]
        public event TargetChangedByUserEventHandler TargetChangedByUser;
        #endregion

        #region AdjustSelectedAnnotationTargetZ

        /// <summary>
        /// Work for hit-tested selected annotation.
        /// </summary>
        public void AdjustSelectedAnnotationTargetZ(int change)
        {
            // Forwards the change to the base wheel handler as a WheelScrolled event, so a call
            // made in code follows the same path as a mouse wheel scroll.
            HandleWheelStateChanged(change, UserInteractiveDeviceEventType.WheelScrolled);
        }
        #endregion

        #region ApplyWheelChangeOnTarget
        /// <summary>
        /// Applies mouse wheel change on target. Override in derived classes.
        /// </summary>
        protected virtual void ApplyWheelChangeOnTarget()
        {
        }

        #endregion

        #region User interaction

        /// <summary>
        /// The base handling runs first. Then the target's coordinates are copied value by value
        /// rather than by reference, so later changes to the target point do not alter the values
        /// captured here. The field is recreated if Dispose cleared it.
        /// </summary>
        protected override void HandleUserOverTargetNib()
        {
            base.HandleUserOverTargetNib();

            if (m_pnDragOffsetFromTarget_AxisValues == null)
                m_pnDragOffsetFromTarget_AxisValues = new PointDoubleXYZ(this, 0, 0, 0);

            m_pnDragOffsetFromTarget_AxisValues.m_dX = m_pnTargetAxisValues.m_dX;
            m_pnDragOffsetFromTarget_AxisValues.m_dY = m_pnTargetAxisValues.m_dY;
            m_pnDragOffsetFromTarget_AxisValues.m_dZ = m_pnTargetAxisValues.m_dZ;
        }

        /// <summary>
        /// Switching an automatic annotation to ScreenCoordinates freezes its current automatic
        /// size. Example: text measured at 80 x 20 with padding 5 and no shadow gives 90 x 30,
        /// which becomes the stored screen size, so resizing starts from the size shown on screen.
        /// </summary>
        protected override void HandleUserOverResizeNib()
        {
            base.HandleUserOverResizeNib();

            if (m_pnTargetCoordSystemValuesOnResize == null)
                m_pnTargetCoordSystemValuesOnResize = new PointDoubleXYZ(this, 0, 0, 0);

            // Make Sizing as ScreenCoordinates: Ensure that OnResizeNibbed will always callback with the same size.
            if (m_sizing == Annotation3DSizing.Automatic)
            {
                // The size is computed while m_sizing is still Automatic. If this ran after the
                // switch, it would return the stored screen size instead of the measured one.
                SizeFloat szRenderAutosize = CalculateAutoSizeTemplate(-1, -1);
                m_sizeScreenCoords.m_dWidth = szRenderAutosize.Width;
                m_sizeScreenCoords.m_dHeight = szRenderAutosize.Height;

                m_sizing = Annotation3DSizing.ScreenCoordinates;
                m_sizeScreenCoords.ApplyScale();
                // The field is set before SetCurrentValue, so OnSizing_Changed sees equal values
                // and returns without a redraw.
                SetCurrentValue(SizingProperty, m_sizing);
            }
        }

        /// <summary>
        /// Moves the annotation by the mouse movement since the drag began. Example: drag start
        /// (100, 50), mouse now at (130, 40) and location on mouse down (200, 120) give (230, 110);
        /// dividing by 1 leaves the movement unscaled.
        /// </summary>
        protected override void MoveValueLocationByUser(float x, float y, PointFloat pnRenderLocationCoordOnMouseDown)
        {
            // m_dY is built from the Y coordinate of the mouse-down location, as written here.
            float fMoveX = 1;
            float fMoveY = 1;

            float fNowMoveX = (x - m_pnDragBeingInitialized.X) / fMoveX;
            float fNowMoveY = (y - m_pnDragBeingInitialized.Y) / fMoveY;

            m_pnLocationScreenCoords.m_dX = pnRenderLocationCoordOnMouseDown.X + fNowMoveX;
            m_pnLocationScreenCoords.m_dY = pnRenderLocationCoordOnMouseDown.Y + fNowMoveY;
            m_pnLocationScreenCoords.ApplyScale();
        }

        override internal bool IsSizingSetAsAutomatic()
        {
            return m_sizing == Annotation3DSizing.Automatic;
        }

        /// <summary>
        /// Passes ownership on to the target point, crosshair style and screen location, OR-ing
        /// their results so that any change counts. A view is taken from objectx only while none is
        /// set; if objectx is not a View3DBase, the field stays null and the next call reports a
        /// change again. On a change, the first marker flag is raised, or a two-element marker
        /// array is created with both flags false.
        /// </summary>
        override internal bool SetOwner(IChartNodeInt objectx)
        {
            bool bChanged = base.SetOwner(objectx);

            if (m_pnTargetAxisValues != null)
                bChanged |= m_pnTargetAxisValues.SetOwner(this);

            if (m_lineStyleTargetCrosshair != null)
                bChanged |= m_lineStyleTargetCrosshair.SetOwner(this);

            if (m_pnLocationScreenCoords != null)
                bChanged |= m_pnLocationScreenCoords.SetOwner(this);

            // Annotation is attached to any view
            if (m_viewx == null)
            {
                m_viewx = objectx as View3DBase;
                bChanged = true;
            }

            if (bChanged)
            {
                if (m_updatedIfItemsMarker != null)
                {
                    m_updatedIfItemsMarker[0] = true;
                }
                else
                {
                    m_updatedIfItemsMarker = new bool[2];
                }
            }

            return bChanged;
        }
        #endregion

        #region Deserialization fixup

        /// <summary>
        /// Non-serialized fields come back null after deserialization. These two are rebuilt
        /// without an owner, matching their field initializers, so drag and resize handling has
        /// objects to write into.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            m_pnDragOffsetFromTarget_AxisValues = new PointDoubleXYZ(null, 0, 0, 0);
            m_pnTargetCoordSystemValuesOnResize = new PointDoubleXYZ(null, 0, 0, 0);
        }
        #endregion

        #region IAnnotation

        #region CalculateLocationTemplateScreen
        /// <summary>
        /// Returns the default point (0, 0) for any angles and z index.
        /// </summary>
        internal override PointFloat CalculateLocationTemplateScreen(double dAngleX, double dAngleY, int iZIndex = 0)
        {
            return new PointFloat();
        }
        #endregion

        #region CalculateLocationValues
        internal override PointFloat CalculateLocationValues(double dAngleX, double dAngleY, int iZIndex = 0)
        {
            return new PointFloat();
        }

        #endregion

        #region CalculateAutoSizeTemplate

        /// <summary>
        /// Calculates annotation size in screen coordinates.
        /// </summary>
        override internal SizeFloat CalculateAutoSizeTemplate(double dAngleX, double dAngleY, int iZIndex = 0)
        {
            // The result stays 0 x 0 when no view is attached or when sizing is neither
            // ScreenCoordinates nor Automatic.
            SizeFloat szActual;
            szActual.Width = 0;
            szActual.Height = 0;

            if (m_view == null)
                return szActual;

            // Does not need auto sizing ?
            if (m_sizing == Annotation3DSizing.ScreenCoordinates)
            {
                szActual.Width = (float)m_sizeScreenCoords.m_dWidth;
                szActual.Height = (float)m_sizeScreenCoords.m_dHeight;
            }

            // Need auto sizing:
            else if (m_sizing == Annotation3DSizing.Automatic)
            {
                // Text is measured only when it is visible, not yet measured, and the view's m_rd
                // is set. The result is cached in m_szCalculatedTextTemplate and reused while it
                // is non-empty. Hidden text leaves the cached size unchanged, and that size may be
                // empty.
                if (m_textStyle.m_bVisible && m_szCalculatedTextTemplate.IsEmpty)
                {
                    if (m_view.m_rd != null)
                        m_szCalculatedTextTemplate = m_view.cb_OnCalculateTextSize(m_strText, m_textStyle.m_font);
                }

                if (m_style == AnnotationStyle.Triangle || m_style == AnnotationStyle.TriangleArrow)
                {
                    // Triangle styles get their body size from CalculateTriangleBodySize; other
                    // styles add the padding on each side. Example: text 60 x 14 with padding 4
                    // gives 68 x 22.
                    CalculateTriangleBodySize(m_szCalculatedTextTemplate, ref szActual);
                }
                else
                {
                    szActual.Width = m_szCalculatedTextTemplate.Width + 2 * m_iAutoSizePadding;
                    szActual.Height = m_szCalculatedTextTemplate.Height + 2 * m_iAutoSizePadding;
                }

                // Compensate extra text shadow size.
                if (m_textStyle.m_shadow.m_style == TextShadowStyle.DropShadow)
                {
                    // A drop shadow enlarges the size by its offset; for example, offset (2, 3)
                    // turns 68 x 22 into 70 x 25. A high-contrast shadow adds 2 to each dimension.
                    szActual.Width += m_textStyle.m_shadow.m_offset.m_iX;
                    szActual.Height += m_textStyle.m_shadow.m_offset.m_iY;
                }
                // Add shadow compensation for other styles, too.
                else if (m_textStyle.m_shadow.m_style == TextShadowStyle.HighContrast)
                {
                    szActual.Width += 2;
                    szActual.Height += 2;
                }
            }

            // Calculated absolute render scene size.
            return szActual;
        }
        #endregion

        #region CalculateAutoSizeValues

        /// <summary>
        /// Follows the same sizing rules as CalculateAutoSizeTemplate, except that text is measured
        /// whether or not it is visible and there is no early return for a missing view. m_view
        /// must therefore be set before Automatic sizing is computed here.
        /// </summary>
        override internal SizeFloat CalculateAutoSizeValues()
        {
            SizeFloat szActual;
            szActual.Width = 0;
            szActual.Height = 0;

            // Does not need auto sizing ?
            if (m_sizing == Annotation3DSizing.ScreenCoordinates)
            {
                szActual.Width = (float)m_sizeScreenCoords.m_dWidth;
                szActual.Height = (float)m_sizeScreenCoords.m_dHeight;
            }

            // Need auto sizing:
            else if (m_sizing == Annotation3DSizing.Automatic)
            {
                if (m_szCalculatedTextTemplate.IsEmpty && m_view.m_rd != null)
                    m_szCalculatedTextTemplate = m_view.cb_OnCalculateTextSize(m_strText, m_textStyle.m_font);

                if (m_style == AnnotationStyle.Triangle || m_style == AnnotationStyle.TriangleArrow)
                {
                    CalculateTriangleBodySize(m_szCalculatedTextTemplate, ref szActual);
                }
                else
                {
                    szActual.Width = m_szCalculatedTextTemplate.Width + 2 * m_iAutoSizePadding;
                    szActual.Height = m_szCalculatedTextTemplate.Height + 2 * m_iAutoSizePadding;
                }

                // Compensate extra text shadow size.
                if (m_textStyle.m_shadow.m_style == TextShadowStyle.DropShadow)
                {
                    szActual.Width += m_textStyle.m_shadow.m_offset.m_iX;
                    szActual.Height += m_textStyle.m_shadow.m_offset.m_iY;
                }
                // Add shadow compensation for other styles, too.
                else if (m_textStyle.m_shadow.m_style == TextShadowStyle.HighContrast)
                {
                    szActual.Width += 2;
                    szActual.Height += 2;
                }
            }

            // Calculated absolute render scene size.
            return szActual;
        }

        #endregion

        #region OnTargetChangedByUser
        /// <summary>
        /// Raised only when there are subscribers. The event carries the current target X, Y and Z.
        /// The incoming cancel flag is passed in and read back, so a handler can cancel rendering
        /// or clear a cancel set earlier.
        /// </summary>
        override internal void OnTargetChangedByUser(ref bool bCancel)
        {
            if (this.TargetChangedByUser != null)
            {
                var eventArgs = new TargetChangedByUser3DEventArgs();

                eventArgs.Annotation = this;
                eventArgs.CancelRendering = bCancel;
                eventArgs.XValue = m_pnTargetAxisValues.m_dX;
                eventArgs.YValue = m_pnTargetAxisValues.m_dY;
                eventArgs.ZValue = m_pnTargetAxisValues.m_dZ;

                this.TargetChangedByUser(this, eventArgs);
                bCancel = eventArgs.CancelRendering;
            }
        }
        #endregion

        #region OnResizedByUser
        /// <summary>
        /// Empty here; ApplyResizeByUser raises ResizedByUser itself.
        /// </summary>
        override internal void OnResizedByUser(ref bool cancelRendering)
        {
        }
        #endregion

        #region ApplyResizeByUser
        /// <summary>
        /// Applies a resize drag. It sums the side deltas into a new screen size and switches
        /// sizing and location to screen coordinates. It then shifts the location by a rotated
        /// correction weighted by the anchor, raises ResizedByUser and reports the update.
        /// </summary>
        internal override void ApplyResizeByUser(PointFloat pnMouse, PointFloat[] corners, SizeFloat szOriginal, PointFloat pnCenter, PointFloat pnLocationOnMouseDown, float fTop, float fRight, float fBottom, float fLeft, bool bApply = true)
        {
            double angleValueMin = 0;
            double angleValueMax = 0;
            double radiusValueMin = 0;
            double radiusValueMax = 0;

            // New width and height.
            float fWidthNew = szOriginal.Width + fLeft + fRight;
            // Example: width 100 with fLeft -30 and fRight -80 gives -10, which is replaced by 10.
            // A result of exactly 0 is kept, because only negative sizes are replaced.
            float fHeightNew = szOriginal.Height + fTop + fBottom;

            if (fWidthNew < 0)
                fWidthNew = 10;
            if (fHeightNew < 0)
                fHeightNew = 10;

            // Make annotation sizing as screen coordinates: make it resize like Width of Height command would.
            m_sizing = Annotation3DSizing.ScreenCoordinates;
            // The field is written before SetCurrentValue, so the Sizing callback returns early
            // without a redraw; the final node notification covers the update.
            SetCurrentValue(SizingProperty, m_sizing);
            m_sizeScreenCoords.m_dWidth = fWidthNew;
            m_sizeScreenCoords.m_dHeight = fHeightNew;
            m_sizeScreenCoords.ApplyScale();

            // Calculate position needed after cos slope resizing.
            SharpDX.Vector2 vec2PositionCorrection;

            // Each axis weights the two opposite deltas by the anchor. Example: anchor X 0.5 with
            // fRight 20 and fLeft 0 gives a correction of 10. Anchor X 0 gives -fLeft, and anchor
            // X 1 gives fRight.
            vec2PositionCorrection.X = (float)((m_pnAnchor.m_dX * fRight) - ((1 - m_pnAnchor.m_dX) * fLeft));
            vec2PositionCorrection.Y = (float)((m_pnAnchor.m_dY * fBottom) - ((1 - m_pnAnchor.m_dY) * fTop));

            // The correction is rotated about Z by minus m_dAngle, converted from degrees to
            // radians. With m_dAngle 0 it is unchanged; with 90, a correction of (10, 0) becomes
            // roughly (0, -10).
            SharpDX.Matrix rotationMatrix = SharpDX.Matrix.RotationZ((float)(-3.14159265358979 * m_dAngle / 180.0));
            vec2PositionCorrection = SharpDX.Vector2.TransformCoordinate(vec2PositionCorrection, rotationMatrix);
            
            // A pie annotation has its own location coordinate system field, which is switched to
            // screen coordinates here, before the shared field.
            if (this is Annotation3DPie)
            {
                (this as Annotation3DPie).m_locationCoordSystem = CoordinateSystem3DPie.ScreenCoordinates;
            }

            m_locationCoordSystem = CoordinateSystem.ScreenCoordinates;
            // The new location is the mouse-down location plus the correction, so repeated calls
            // during one drag do not add up.
            m_pnLocationScreenCoords.m_dX = pnLocationOnMouseDown.X + vec2PositionCorrection.X;
            m_pnLocationScreenCoords.m_dY = pnLocationOnMouseDown.Y + vec2PositionCorrection.Y;
            m_pnLocationScreenCoords.ApplyScale();

            uint uiSetUpdatedFromMouseBits = 0;

            #region Fill bits variable

            // Initialize the variable.
            uiSetUpdatedFromMouseBits = 0;

            // Temporary store value from user event.
            bool bCancelRendering = false;

            // * Call user event.
            if (this.ResizedByUser != null)
            {
                // Angle and radius limits are sent as 0. The old size is cloned, and the new size
                // is the clamped one computed above.
                AnnotationResizedByUser3DBaseEventArgs eventArgs = new AnnotationResizedByUser3DBaseEventArgs();
                eventArgs.AngleValueMax = angleValueMax;
                eventArgs.AngleValueMin = angleValueMin;
                eventArgs.Annotation = this;
                eventArgs.CancelRendering = bCancelRendering;
                eventArgs.NewSize = new SizeFloat(fWidthNew, fHeightNew);
                eventArgs.OldSize = szOriginal.Clone();
                eventArgs.RadiusValueMax = radiusValueMax;
                eventArgs.RadiusValueMin = radiusValueMin;

                ResizedByUser(this, eventArgs);
                // Reading the flag back lets a handler request cancellation.
                bCancelRendering = eventArgs.CancelRendering;
            }

            #region Apply values from user events.
            // The cancel bit is the only bit set in the value passed to NotifyNodeUpdated; without
            // cancellation, the value stays 0.
            if (bCancelRendering)
                uiSetUpdatedFromMouseBits |= 0x8000u; // No render commands from now on.
            #endregion

            #endregion

            // Call base method to handle bits for common properties.
            NotifyNodeUpdated(this, this, uiSetUpdatedFromMouseBits, "");

        }
        #endregion

        #endregion
    }
}

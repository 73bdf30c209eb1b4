/*
 * Implements a 3D pie chart view on top of the general 3D view base: it owns the slice and
 * annotation collections plus a material, legend box and zoom/pan options as child nodes. Settings
 * are WPF dependency properties whose change callbacks copy the new value into an internal field
 * and raise a node-change notification so the chart redraws. Pointer handlers test targets in a
 * fixed priority (chart title, scroll bars, legend box, annotations from last to first, slice
 * titles, then the slice hit by a pick ray), and most stop at the first target that handles the
 * event. A lock object guards the recomputation of the total slice value. Cached draw data for
 * slices, legend and annotations is discarded whenever a child node other than the camera changes.
 * FindPieSliceAt fills a shared hit list that DeviceButtonUp reads afterwards, so the two must run
 * in that order.
 */
namespace Arction.Wpf.ChartingMVVM.Views.ViewPie3D {
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.ComponentModel;
    using ChartingMVVM.Views.View3D;
    using Arction.Wpf.ChartingMVVM.Annotations;
    using SharpDX;
    using Arction.Wpf.ChartingMVVM.TypeConverters;
    using RenderingDefinitions;
    using RenderingEngine;

    /// <summary>
    /// 3D pie view class. You can use ViewPie3D to create a 3D pie chart component to LightningChart object. Class inherits View3DBase class, so you use <see cref="Light3D"/> and <see cref="Camera3D"/> classes to control lighting and camera viewpoint.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("3D pie view class.")]
    public class ViewPie3D : ChartingMVVM.Views.View3D.View3DBase {

        #region Fields

        /// <summary>
        /// Default width, height and depth of the pie's 3D box. CreateDimensions passes the same
        /// three numbers as literals, and the ThicknessProperty default of 25 equals the height
        /// here.
        /// </summary>
        internal const float PieDimensionsX = 150f;
        internal const float PieDimensionsY = 25f;
        internal const float PieDimensionsZ = 150f;

        /// <summary>
        /// Plain backing fields that the dependency property change callbacks keep in step with the
        /// property values, so internal code can read them without calling GetValue.
        /// </summary>
        internal PieStyle3D m_enumPieStyle;
        internal PieTitleStyle m_titlesStyle;
        internal double m_dStartAngle;
        internal MaterialPie3D m_material;
        internal LegendBoxPie3D m_legendBox3DPie;
        internal ZoomPanOptionsPie3D m_zoomPanOptions;

        /// <summary>
        /// Slice count last recorded by PieItemCountChanged; SetParentNode compares it with the
        /// current count. Being NonSerialized, it restarts at 0 after deserialization.
        /// </summary>
        [NonSerialized]
        internal int m_listPieItemsNumberOfItemsBeforeOnMouse;

        /// <summary>
        /// Sum of the absolute values of all non-NaN slice values, rebuilt by UpdatePieItems inside
        /// the lock; for example slice values 3, -2 and NaN give 5.
        /// </summary>
        [NonSerialized]
        internal double m_dTotalPieValue;

        /// <summary>
        /// Annotation count last seen by SetParentNode; when the live count differs, SetParentNode
        /// reports a change and stores the new count.
        /// </summary>
        [NonSerialized]
        private int m_listAnnotatationsOrderCountBeforeOnMouse;

        /// <summary>
        /// Monitor for UpdatePieItems. It is NonSerialized, so InitializeView and OnDeserialized
        /// both create it; a lock statement on a null reference throws.
        /// </summary>
        [NonSerialized]
        private object m_lockObject;

        /// <summary>
        /// Hit list rebuilt by every FindPieSliceAt call and sorted with the view comparer;
        /// DeviceButtonUp sets every entry after the first back to idle. It is created lazily on
        /// the first hit test.
        /// </summary>
        [NonSerialized]
        private List<PieSlice3DHighlightHelper> m_listPieSlice3DHighlightHelper;

        internal PieSliceCollection m_listPieItems;
        internal Annotation3DPieCollection m_listAnnotations;
        /// <summary>
        /// These initializers match the defaults of the matching dependency properties (10, 50,
        /// "0.0", 5 and DirectionalFromCamera). The fields hold those values until a change
        /// callback overwrites them.
        /// </summary>
        internal double m_dExplodePercent = 10d;
        internal double m_dDonutInnerPercent = 50d;
        internal string m_strTitlesNumberFormat = "0.0";
        internal double m_dRoundingPercentage = 5d;
        internal LightingScheme m_lightingScheme = LightingScheme.DirectionalFromCamera;

        #endregion Fields.

        #region Dependency properties

        /// <summary>
        /// Identifies the Style dependency property. 
        /// </summary>
        public static readonly DependencyProperty StyleProperty = DependencyProperty.Register(StaticStringTable.Lrez(StaticStringTable.propertyStyle), typeof(PieStyle3D), typeof(ViewPie3D), new PropertyMetadata(PieStyle3D.Pie, new PropertyChangedCallback(OnStyleChanged)));

        /// <summary>
        /// Identifies the ExplodePercents dependency property. 
        /// </summary>
        public static readonly DependencyProperty ExplodePercentsProperty = ChartNode.RegisterProperty<double, ViewPie3D>(StaticStringTable.Lrez(StaticStringTable.propertyExplodePercents), 10d, new PropertyChangedCallback(OnExplodePercentsChanged), new ChartNode.CoerceValueHandler(CoerceExplodePercents), null);

        /// <summary>
        /// Identifies the DonutInnerPercents dependency property. 
        /// </summary>
        public static readonly DependencyProperty DonutInnerPercentsProperty = ChartNode.RegisterProperty<double, ViewPie3D>(StaticStringTable.Lrez(StaticStringTable.propertyDonutInnerPercents), 50d, new PropertyChangedCallback(OnDonutInnerPercentsChanged), new ChartNode.CoerceValueHandler(CoercePercents), null);

        /// <summary>
        /// Identifies the Values dependency property. 
        /// </summary>
        public static readonly DependencyProperty ValuesProperty = DependencyProperty.Register(StaticStringTable.Lrez(StaticStringTable.propertyValues), typeof(PieSliceCollection), typeof(ViewPie3D), new PropertyMetadata(null, new PropertyChangedCallback(OnListPieItemsChanged)));

        /// <summary>
        /// Identifies the Thickness dependency property. 
        /// </summary>
        public static readonly DependencyProperty ThicknessProperty = ChartNode.RegisterProperty<double, ViewPie3D>(StaticStringTable.Lrez(StaticStringTable.propertyThickness), 25d, new PropertyChangedCallback(OnThicknessChanged), new ChartNode.CoerceValueHandler(CoerceThickness), null);

        /// <summary>
        /// Identifies the TitlesStyle dependency property. 
        /// </summary>
        public static readonly DependencyProperty TitlesStyleProperty = DependencyProperty.Register(StaticStringTable.Lrez(StaticStringTable.propertyTitlesStyle), typeof(PieTitleStyle), typeof(ViewPie3D), new PropertyMetadata(PieTitleStyle.Titles, new PropertyChangedCallback(OnTitlesStyleChanged)));

        /// <summary>
        /// Identifies the TitlesNumberFormat dependency property. 
        /// </summary>
        public static readonly DependencyProperty TitlesNumberFormatProperty = DependencyProperty.Register(StaticStringTable.Lrez(StaticStringTable.propertyTitlesNumberFormat), typeof(string), typeof(ViewPie3D), new PropertyMetadata("0.0", new PropertyChangedCallback(OnTitlesNumberFormatChanged)));

        /// <summary>
        /// Identifies the Rounding dependency property. 
        /// </summary>
        public static readonly DependencyProperty RoundingProperty = ChartNode.RegisterProperty<double, ViewPie3D>(StaticStringTable.Lrez(StaticStringTable.propertyRounding), 5d, new PropertyChangedCallback(OnRoundingChanged), new ChartNode.CoerceValueHandler(CoercePercents), null);

        /// <summary>
        /// Identifies the StartAngle dependency property. 
        /// </summary>
        public static readonly DependencyProperty StartAngleProperty = DependencyProperty.Register(StaticStringTable.Lrez(StaticStringTable.propertyStartAngle), typeof(double), typeof(ViewPie3D), new PropertyMetadata(0.0, new PropertyChangedCallback(OnStartAngleChanged)));

        /// <summary>
        /// Identifies the LightingScheme dependency property. 
        /// </summary>
        public static readonly DependencyProperty LightingSchemeProperty = DependencyProperty.Register(StaticStringTable.Lrez(StaticStringTable.propertyLightingScheme), typeof(LightingScheme), typeof(ViewPie3D), new PropertyMetadata(LightingScheme.DirectionalFromCamera, new PropertyChangedCallback(OnLightingSchemeChanged)));

        /// <summary>
        ///  Identifies the Annotations dependency property. 
        /// </summary>
        public static readonly DependencyProperty AnnotationsProperty = DependencyProperty.Register(StaticStringTable.Lrez(StaticStringTable.propertyAnnotations), typeof(Annotation3DPieCollection), typeof(ViewPie3D), new PropertyMetadata(null, new PropertyChangedCallback(OnListAnnotationsChanged)));

        /// <summary>
        /// Identifies the Material dependency property. 
        /// </summary>
        public static readonly DependencyProperty MaterialProperty = DependencyProperty.Register(StaticStringTable.Lrez(StaticStringTable.propertyMaterial), typeof(MaterialPie3D), typeof(ViewPie3D), new PropertyMetadata(null, new PropertyChangedCallback(OnMaterialChanged)));

        /// <summary>
        /// Identifies the LegendBox3DPie dependency property. 
        /// </summary>
        public static readonly DependencyProperty LegendBox3DPieProperty = DependencyProperty.Register(StaticStringTable.Lrez(StaticStringTable.propertyLegendBox3DPie), typeof(LegendBoxPie3D), typeof(ViewPie3D), new PropertyMetadata(null, new PropertyChangedCallback(OnLegendBox3DPieChanged)));

        /// <summary>
        /// Identifies the ZoomPanOptions dependency property. 
        /// </summary>
        public static readonly DependencyProperty ZoomPanOptionsProperty = DependencyProperty.Register(StaticStringTable.Lrez(StaticStringTable.propertyZoomPanOptions), typeof(ZoomPanOptionsPie3D), typeof(ViewPie3D), new PropertyMetadata(null, new PropertyChangedCallback(OnZoomPanOptionsChanged)));

        /// <summary>
        /// Clamps only from below: -5 becomes 0 and 250 stays 250, so an explode distance larger
        /// than the radius is accepted.
        /// </summary>
        internal static object CoerceExplodePercents(DependencyObject pObject, object value) {
            var val = (double)value;
            if (val < 0)
                val = 0;
            return val;
        }

        /// <summary>
        /// Shared coercion for DonutInnerPercents and Rounding that keeps the value within 0 to
        /// 100: -3 becomes 0, 120 becomes 100 and 42 is unchanged.
        /// </summary>
        internal static object CoercePercents(DependencyObject pObject, object value) {
            var val = (double)value;
            if (val < 0)
                val = 0;
            else if (val > 100)
                val = 100;
            return val;
        }

        /// <summary>
        /// Keeps the thickness non-negative. The coerced value is what OnThicknessChanged later
        /// writes into the dimensions height, so a negative request yields a flat pie of height 0.
        /// </summary>
        internal static object CoerceThickness(DependencyObject pObject, object value) {
            var val = (double)value;
            if (val < 0)
                val = 0;
            return val;
        }

        #endregion Dependency properties.

        #region Constructors and destructor

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">LightningChart object.</param>
        public ViewPie3D(LightningChart owner)
            : base(owner) {
            // The base constructor receives the owning chart first, and then the children, lights
            // and collections are built the same way as in the parameterless constructor.
            InitializeView();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ViewPie3D() {
            // The field defaults are assigned again before InitializeView. CreateInstanceCore also
            // uses this constructor when the view is cloned as a Freezable.
            m_dExplodePercent = 10;
            m_dDonutInnerPercent = 50;
            m_strTitlesNumberFormat = "0.0";
            m_dRoundingPercentage = 5;
            m_lightingScheme = LightingScheme.DirectionalFromCamera;
            InitializeView();
        }

        /// <summary>
        /// Destructor.
        /// </summary>
        /// <param name="disposing">Dispose called.</param>
        protected override void Dispose(bool disposing) {
            // Owned children are disposed and the collections emptied only on an explicit dispose.
            // The finalizer path skips them and goes straight to nulling the references.
            if (disposing) {
                if (m_material != null) {
                    m_material.Dispose();
                }
                if (m_legendBox3DPie != null) {
                    m_legendBox3DPie.Dispose();
                }
                // The annotation, hit and slice collections are emptied rather than disposed, and
                // their references stay set after this method.
                if (m_listAnnotations != null) {
                    m_listAnnotations.Clear();
                }
                if (m_listPieSlice3DHighlightHelper != null) {
                    m_listPieSlice3DHighlightHelper.Clear();
                }
                if (m_listPieItems != null) {
                    m_listPieItems.Clear();
                }
                if (m_zoomPanOptions != null) {
                    m_zoomPanOptions.Dispose();
                }
            }
            // The fields are nulled on both paths, so a second Dispose call finds them null and
            // does not dispose them again. Base disposal runs last, after the children.
            m_material = null;
            m_legendBox3DPie = null;
            m_zoomPanOptions = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Order matters here: the lock object must exist before Values is assigned, because that
        /// assignment runs OnListPieItemsChanged, which calls UpdatePieItems and locks on it. The
        /// old lights are cleared before the default set replaces the list.
        /// </summary>
        private void InitializeView() {
            m_lockObject = new object();
            CreateMaterial();
            CreateLegendBox();
            CreateZoomPanOptions();
            ExtensionsClass.ClearItems<Light3D>(m_listLights);
            m_listLights = View3DBase.CreateDefaultLights();
            // Both collections are assigned through their properties so the change callbacks run,
            // attaching each collection to this view, subscribing to its item events and setting
            // the parent of every item.
            Annotations = new Annotation3DPieCollection();
            Values = new PieSliceCollection();
        }

        /// <summary>
        /// A previous material is disposed before the new one replaces it. SetCurrentValue then
        /// fires OnMaterialChanged, which hands the same non-null instance to SetMaterial to set
        /// its parent node.
        /// </summary>
        private void CreateMaterial() {
            if (m_material != null) {
                m_material.Dispose();
            }
            m_material = new MaterialPie3D((IChartNode)this);
            SetCurrentValue(MaterialProperty, m_material);
        }

        /// <summary>
        /// Same pattern as CreateMaterial: the previous legend box is disposed, and the replacement
        /// is published through the dependency property so OnLegendBox3DPieChanged sets its parent
        /// node.
        /// </summary>
        private void CreateLegendBox() {
            if (m_legendBox3DPie != null) {
                m_legendBox3DPie.Dispose();
            }
            m_legendBox3DPie = new LegendBoxPie3D((IChartNode)this);
            SetCurrentValue(LegendBox3DPieProperty, m_legendBox3DPie);
        }

        /// <summary>
        /// The base creates the camera first, and then the pie perspective preset overrides its
        /// viewpoint.
        /// </summary>
        protected override void CreateCamera() {
            base.CreateCamera();
            m_camera.SetPredefinedCamera(PredefinedCamera.PiePerspective);
        }

        /// <summary>
        /// The box is 150 × 25 × 150. Thickness is then set from the height, so the Thickness
        /// property and Dimensions.Height start with the same value.
        /// </summary>
        protected override void CreateDimensions() {
            m_dimensions = new SizeDoubleXYZ((IChartNode)this, 150, 25, 150);
            SetCurrentValue(DimensionsProperty, m_dimensions);
            SetCurrentValue(ThicknessProperty, m_dimensions.m_dHeight);
        }

        /// <summary>
        /// The field is assigned before SetCurrentValue, so the re-entrant OnZoomPanOptionsChanged
        /// sees the same non-null reference and returns early without recursing back here.
        /// </summary>
        private void CreateZoomPanOptions() {
            m_zoomPanOptions = new ZoomPanOptionsPie3D(this);
            SetCurrentValue(ZoomPanOptionsProperty, m_zoomPanOptions);
        }

        #endregion Constructors and destructor.      

        #region Private methods

        /// <summary>
        /// A null material is never kept: it is replaced by a fresh default through CreateMaterial,
        /// whose SetCurrentValue re-enters OnMaterialChanged with that new non-null instance.
        /// </summary>
        private void SetMaterial(MaterialPie3D pValue) {
            m_material = pValue;
            if (m_material != null) {
                m_material.SetParentNode(this);
            }
            else {
                CreateMaterial();
            }
        }

        /// <summary>
        /// Unlike material and zoom options, a null legend box is stored as null. Most legend code
        /// paths in this class check m_legendBox3DPie for null before using it.
        /// </summary>
        private void SetLegendBox(LegendBoxPie3D pValue) {
            m_legendBox3DPie = pValue;
            if (m_legendBox3DPie != null) {
                m_legendBox3DPie.SetParentNode(this);
            }
        }

        /// <summary>
        /// A null value is replaced by new default options, so DeviceButtonDown can read the
        /// button-action fields without a null check.
        /// </summary>
        private void SetZoomPanOptions(ZoomPanOptionsPie3D pValue) {
            m_zoomPanOptions = pValue;
            if (m_zoomPanOptions != null) {
                m_zoomPanOptions.SetParentNode(this);
            }
            else {
                CreateZoomPanOptions();
            }
        }

        #endregion Private methods.      

        #region Public methods

        /// <summary>
        /// Gets dimensions of the 3D chart view.
        /// </summary>
        [Browsable(false)]
        [Description("Dimensions (size) of the 3D chart view.")]
        public override SizeDoubleXYZ Dimensions {
            // Returns the backing field directly rather than the dependency property value; the
            // property has no setter, so changes go through SetPieSize or the Thickness property.
            get {
                return m_dimensions;
            }
        }

        /// <summary>
        /// Recomputes the total value and sets this view as the parent of every non-null slice, all
        /// inside the lock. Draw data is freed only when at least one non-null slice exists, so an
        /// empty or all-null collection leaves the cached data alone.
        /// </summary>
        internal void UpdatePieItems() {
            bool bHasFilledObjects = false;
            lock (m_lockObject) {
                m_dTotalPieValue = 0;
                if (m_listPieItems != null) {
                    foreach (PieSlice pieItem in m_listPieItems) {
                        if (pieItem != null) {
                            pieItem.SetParentNode(this);
                            bHasFilledObjects = true;
                            // NaN values are left out of the total and negative values count by
                            // their magnitude, so the total stays non-negative.
                            if (!Double.IsNaN(pieItem.m_dValue))
                                m_dTotalPieValue += Math.Abs(pieItem.m_dValue);
                        }
                    }
                }
            }

            if (bHasFilledObjects)
                FreeItemsDrawData();
        }

        /// <summary>
        /// The type must be stored before freeing, because FreeItemsDrawData passes
        /// m_enumPreparationType on to every annotation.
        /// </summary>
        internal void SetPreparationType(PreparationType enumPreparationType) {
            m_enumPreparationType = enumPreparationType;
            FreeDrawData();
        }

        internal override void FreeDrawData() {
            FreeItemsDrawData();
        }

        /// <summary>
        /// Each slice is marked as changed and its model is disposed and nulled so it is rebuilt on
        /// the next draw. Keep-visible resources are released, and annotations free their data
        /// according to the stored preparation type.
        /// </summary>
        internal void FreeItemsDrawData() {
            if (m_legendBox3DPie != null) {
                m_legendBox3DPie.FreeDrawData();
            }

            if (m_listPieItems != null) {
                foreach (PieSlice pieItem in m_listPieItems) {
                    pieItem.m_bDataChanged = true;
                    ExtensionsClass.DisposeItem(pieItem.m_model);
                    pieItem.m_model = null;
                    if (pieItem.m_keepObjectVisible != null) {
                        pieItem.m_keepObjectVisible.ReleaseResources();
                    }
                }
            }

            if (m_listAnnotations != null) {
                foreach (Annotation3DPie annotation in m_listAnnotations) {
                    annotation.FreeDrawData(m_enumPreparationType);
                }
            }
        }

        /// <summary>
        /// true requests a full update and false a texture-only update, and both go through
        /// InvalidateDrawData so annotations are freed with the same type.
        /// </summary>
        internal override void InvalidateTextures(bool bFreeSliderTexts = false) {
            InvalidateDrawData(bFreeSliderTexts ? PreparationType.FullUpdate : PreparationType.TextureOnlyUpdate);
        }

        /// <summary>
        /// The pie view has no sliders to update, so the override does nothing.
        /// </summary>
        internal override void UpdateSliders() {
            //Nop.
        }

        /// <summary>
        /// The base view invalidates first. Then each annotation frees its data with the same
        /// preparation type, and a null annotation list ends the method after the base call.
        /// </summary>
        internal override void InvalidateDrawData(PreparationType enumPreparationType = PreparationType.DataAndTextureUpdate) {
            base.InvalidateDrawData(enumPreparationType);
            if (m_listAnnotations == null) {
                return;
            }
            foreach (Annotation3DPie annotation in m_listAnnotations) {
                annotation.FreeDrawData(enumPreparationType);
            }
        }

        #endregion Private methods. 

        #region Protected methods

        /// <summary>
        /// Delegates to the base handling with no pie-specific work.
        /// </summary>
        protected override void HandleMarginsChanged() {
            base.HandleMarginsChanged();
        }

        /// <summary>
        /// Move routing: the base view gets the first chance, then an object already in the middle
        /// of an interaction, then the targets in priority order, returning true at the first one
        /// that handles the move. Returning false means nothing in this view reacted.
        /// </summary>
        protected override bool UserInteractiveDeviceMoved(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart) {
            if (m_owner == null) { //May be possible to happen.
                return false;
            }

            // Legend hover markers are cleared before any routing, so stale checkbox or scroll-bar
            // hover does not survive into this move.
            if (m_legendBox3DPie != null) {
                m_legendBox3DPie.m_tLegendBoxPointerOverCheckBox = null;
                m_legendBox3DPie.m_tLegendBoxPointerOverScrollBar = null;
            }

            if (base.UserInteractiveDeviceMoved(eventArguments, eventType, chart)) { //Use base class procedure.
                return true;
            }

            // Alpha hit testing is used when the pointer is not over the graph area.
            bool bUseAlpha = !m_bUserInteractiveDeviceIsOverGraph;

            Double2 vDevicePosInGraph = m_chart.m_vPointerPosition;
            int x = (int)vDevicePosInGraph.X;
            int y = (int)vDevicePosInGraph.Y;
            // A move reported at the same pixel as before is ignored and treated as not handled.
            if (MoveOnSameCoordinate(x, y)) {
                return false;
            }

            // When the pointer is no longer over the view but an object is still dragging,
            // resizing or the like, that object keeps receiving moves. If it declines, it loses
            // the over slot, and an idle over object is dropped. skipForThisObject stops the later
            // passes from handling it twice.
            UserInteractiveObject skipForThisObject = null;
            if (!m_bUserInteractiveDeviceOver && m_deviceInteraction.m_deviceInteractiveObjectOver is UserInteractiveObject) {
                var state = m_deviceInteraction.m_deviceInteractiveObjectOver as UserInteractiveObject;
                if (state.m_interactionState != UserInteractiveObject.InteractionState.IdleOver && state.m_interactionState != UserInteractiveObject.InteractionState.Idle && state.m_interactionState != UserInteractiveObject.InteractionState.Release) {
                    skipForThisObject = state;
                    if (HandleDeviceMoveAction(eventArguments, bUseAlpha, state)) {
                        return true;
                    }
                    m_deviceInteraction.m_deviceInteractiveObjectOver = null;
                }
                else if (state.m_interactionState == UserInteractiveObject.InteractionState.Idle) {
                    m_deviceInteraction.m_deviceInteractiveObjectOver = null;
                }
            }

            // The chart title is tested only when it is visible, accepts user interaction and is
            // not the object already handled above.
            if (m_chart.m_title.m_bVisible && m_chart.m_title.m_bUserInteraction && (object)m_chart.m_title != (object)skipForThisObject) {
                if (HandleDeviceMoveAction(eventArguments, bUseAlpha, m_chart.m_title)) {
                    return true;
                }
            }

            if (HandleHorizontalScrollBarsDeviceMove(eventArguments, bUseAlpha, skipForThisObject)) {
                return true;
            }

            if (HandleVerticalScrollBarsDeviceMove(eventArguments, bUseAlpha, skipForThisObject)) {
                return true;
            }

            // Legend pass. Hover markers are reset, and when title state tracking is enabled the
            // slices' legend titles are hit-tested.
            if (m_legendBox3DPie != null && m_legendBox3DPie.m_bVisible && m_legendBox3DPie.m_bUserInteraction && (object)m_legendBox3DPie != (object)skipForThisObject) {
                m_legendBox3DPie.m_tLegendBoxPointerOverCheckBox = null;
                m_legendBox3DPie.m_tLegendBoxPointerOverScrollBar = null;

                bool bProcessed = false;
                if (m_legendBox3DPie.LegendBoxTitleStateUpdateEnabled()) {
                    bool bHasMouseOver = false;
                    m_legendBox3DPie.m_bUseTitleStateBefore = false;
                    if (m_listPieItems != null) {
                        foreach (PieSlice pieItem in m_listPieItems) {
                            // Each slice is treated as its own legend entry; the entry's m_data is
                            // cast back to a slice for highlighting.
                            LegendBoxObject legendObject = (LegendBoxObject)pieItem;
                            var pieSlice = legendObject.m_data as PieSlice;
                            if (pieSlice != null) {
                                bool previousMouseOverIdle = pieSlice.m_bMouseOver;
                                IHighlightingItemInt interf = pieSlice;
                                // Only the first slice whose legend title lies under the pointer
                                // is highlighted, and every other slice is unhighlighted, so at
                                // most one slice is highlighted per move.
                                if (!bHasMouseOver && legendObject.IsPointerOverTitle(x, y, m_legendBox3DPie, this)) {
                                    if (interf != null) {
                                        interf.SetHighlighted(true);
                                    }
                                    bProcessed = true;
                                    bHasMouseOver = true;
                                }
                                else {
                                    if (interf != null) {
                                        interf.SetHighlighted(false);
                                    }
                                }

                                // When highlighting flipped the slice's hover flag, the legend
                                // updates its matching titles and the move counts as processed.
                                if (previousMouseOverIdle != pieSlice.m_bMouseOver) {
                                    UpdateLegendTitleHighlight(pieSlice.m_bMouseOver, pieSlice);
                                    bProcessed = true;
                                }
                            }
                        }
                    }
                    // A hovered title claims the over slot if it is empty, saves the legend's
                    // current state for later comparison and ends routing.
                    if (bHasMouseOver) {
                        m_legendBox3DPie.m_interactionStateBefore = m_legendBox3DPie.m_interactionState;
                        m_legendBox3DPie.m_bUseTitleStateBefore = true;
                        if (m_deviceInteraction.m_deviceInteractiveObjectOver == null) {
                            m_deviceInteraction.m_deviceInteractiveObjectOver = m_legendBox3DPie;
                        }
                        m_legendBox3DPie.m_bStateChanged = true;
                        return true;
                    }
                }

                // If the previous move used title state and the legend is now idle, every slice
                // highlight is cleared once and the flag is reset.
                if (m_legendBox3DPie.m_bUseTitleStateBefore && m_legendBox3DPie.m_interactionState == UserInteractiveObject.InteractionState.Idle) {
                    if (m_listPieItems != null) {
                        foreach (PieSlice pieItem in m_listPieItems) {
                            var pieSlice = ((LegendBoxObject)pieItem).m_data as PieSlice;
                            if (pieSlice != null) {
                                IHighlightingItemInt interf = pieSlice;
                                if (interf != null) {
                                    interf.SetHighlighted(false);
                                }
                            }
                        }
                    }
                    m_legendBox3DPie.m_bUseTitleStateBefore = false;
                }

                // The legend scroll bars come first, then the legend box itself. bProcessed marks
                // a title highlight change so the legend redraws even when another legend part
                // handled the move.
                if (HandleDeviceMoveOnLegendBoxScrollBars(m_legendBox3DPie, eventArguments, bUseAlpha)) {
                    if (bProcessed)
                        m_legendBox3DPie.m_bStateChanged = true;
                    return true;
                }

                if (HandleDeviceMoveAction(eventArguments, bUseAlpha, m_legendBox3DPie)) {
                    if (bProcessed)
                        m_legendBox3DPie.m_bStateChanged = true;
                    return true;
                }

                // A highlight change alone is enough to report the move as handled.
                if (bProcessed)
                    return true;
            }

            // Annotations are tested from the end of the list to the start, so later entries get
            // the event before earlier ones.
            for (int tIndex = (m_listAnnotations != null ? m_listAnnotations.Count : 0) - 1; 0 <= tIndex; tIndex--) {
                Annotation3DPie annotation = m_listAnnotations[tIndex];
                if (annotation.m_bVisible && (object)annotation != (object)skipForThisObject) {
                    if (HandleDeviceMoveAction(eventArguments, bUseAlpha, annotation)) {
                        return true;
                    }
                }
            }

            // The titles of all slices are tested before the slice bodies themselves.
            if (m_listPieItems != null) {
                foreach (PieSlice pieItem in m_listPieItems) {
                    if (HandleDeviceMoveAction(eventArguments, bUseAlpha, pieItem.m_title)) {
                        return true;
                    }
                }
            }

            // A pick ray from the pointer finds the first slice in the sorted hit list;
            // HandleDeviceMoveAction reads this stored ray when it processes the slice.
            m_pickRay = GetPickRay(new Vector2(x, y));
            var pieSlice1 = FindPieSliceAt(x, y, eventArguments.ButtonsState, m_pickRay);

            if (pieSlice1 is PieSlice) {
                if (HandleDeviceMoveAction(eventArguments, eventType, pieSlice1 as PieSlice, MouseWheelZoomDirection.None)) {
                    return true;
                }
            }
            else if (m_listPieItems != null) {
                foreach (PieSlice pieItem in m_listPieItems) {
                    if ((object)pieItem != (object)skipForThisObject) {
                        if (HandleDeviceMoveAction(eventArguments, eventType, pieItem, MouseWheelZoomDirection.None)) {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Null slices are ignored; otherwise the legend flips the titles matching this slice to
        /// the given hover state.
        /// </summary>
        private void UpdateLegendTitleHighlight(bool bPieItemMouseOver, PieSlice pieItem) {
            if (pieItem != null) {
                m_legendBox3DPie.FlipSameTitles(bPieItemMouseOver, pieItem);
            }
        }

        /// <summary>
        /// Press routing: same priority as moves, first handler wins. If nothing claims the press,
        /// a rotation or pan is prepared from the zoom/pan button mapping. The base call runs
        /// first, and its return value is not used.
        /// </summary>
        protected override bool DeviceButtonDown(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart) {
            if (m_owner == null) { //May be possible to happen.
                return false;
            }

            base.DeviceButtonDown(eventArguments, eventType, chart);

            bool bUseAlpha = !m_bUserInteractiveDeviceIsOverGraph;
            var devInView = m_chart.m_vPointerPosition;
            int x = (int)devInView.X;
            int y = (int)devInView.Y;

            // Unlike the move path, the title also needs dragging enabled, and a null title is
            // tolerated here.
            if (m_chart.m_title != null && m_chart.m_title.m_bVisible && m_chart.m_title.m_bUserInteraction && m_chart.m_title.m_bAllowDragging) {
                if (HandleDeviceButtonDownAction(eventArguments, bUseAlpha, m_chart.m_title)) {
                    return true;
                }
            }

            if (HandleHorizontalScrollBarsDeviceButtonDown(eventArguments, eventType, bUseAlpha)) {
                return true;
            }

            if (HandleVerticalScrollBarsDeviceButtonDown(eventArguments, eventType, bUseAlpha)) {
                return true;
            }

            if (m_legendBox3DPie != null && m_legendBox3DPie.m_bVisible && m_legendBox3DPie.m_bUserInteraction) {
                //Legend pie items pressed.
                if (x >= m_legendBox3DPie.m_clipRectAll.X && x <= m_legendBox3DPie.m_clipRectAll.Right && y >= m_legendBox3DPie.m_clipRectAll.Y && y <= m_legendBox3DPie.m_clipRectAll.Bottom) {
                    m_legendBox3DPie.m_tLegendBoxPointerOverCheckBox = null;
                    m_legendBox3DPie.m_tLegendBoxPointerOverScrollBar = null;
                    // With checkboxes shown, a press is matched against the checkboxes only;
                    // without them, against the titles.
                    if (m_legendBox3DPie.m_bShowCheckboxes) {
                        if (m_listPieItems != null) {
                            foreach (PieSlice legendBoxPieItem in m_listPieItems) {
                                if (((LegendBoxObject)legendBoxPieItem).ButtonDownOnCheckbox(x, y, m_legendBox3DPie, this)) {
                                    return true;
                                }
                            }
                        }
                    }
                    else {
                        if (m_listPieItems != null) {
                            foreach (PieSlice legendBoxPieItem in m_listPieItems) {
                                if (((LegendBoxObject)legendBoxPieItem).ButtonDownOnTitle(x, y, m_legendBox3DPie, this)) {
                                    return true;
                                }
                            }
                        }
                    }
                }

                // The scroll bars are tried after the entries, then the legend box as a draggable
                // object.
                if (HandleDeviceButtonDownOnLegendBoxScrollBars(m_legendBox3DPie, eventArguments, eventType, bUseAlpha)) {
                    return true;
                }

                if (HandleDeviceButtonDownAction(eventArguments, bUseAlpha, m_legendBox3DPie)) {
                    return true;
                }
            }

            // Annotations are tested from the end of the list to the start, as on move.
            int tLength = m_listAnnotations != null ? m_listAnnotations.Count : 0;
            if (tLength > 0) {
                for (int tIndex = tLength - 1; 0 <= tIndex; tIndex--) {
                    Annotation3DPie annotation = m_listAnnotations[tIndex];
                    if (HandleDeviceButtonDownAction(eventArguments, bUseAlpha, annotation)) {
                        return true;
                    }
                }
            }

            if (m_listPieItems != null) {
                foreach (PieSlice pieItem in m_listPieItems) {
                    if (HandleDeviceButtonDownAction(eventArguments, bUseAlpha, pieItem.m_title)) {
                        return true;
                    }
                }
            }

            // The pick ray is rebuilt at the press position, and the first slice hit may claim the
            // press.
            m_pickRay = GetPickRay(new Vector2(x, y));
            var state = FindPieSliceAt(x, y, eventArguments.ButtonsState, m_pickRay) as UserInteractiveObject;
            if (state != null && HandleDeviceButtonDownAction(eventArguments, bUseAlpha, state)) {
                return true;
            }

            // Each pressed button is matched against its configured action; any match to Rotate
            // starts rotation and snapshots the camera target, location, direction, up vector and
            // rotation angles as the reference for the drag.
            bool bUsePrimaryButton = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Primary);
            bool bUseSecondaryButton = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Secondary);
            bool bUseTertiaryButton = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Tertiary);
            if ((bUsePrimaryButton && m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3DPie.Rotate || bUseSecondaryButton && m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3DPie.Rotate || bUseTertiaryButton && m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3DPie.Rotate)) {
                StartRotation(new Double2(x, y), eventArguments.PointerId);
                m_pointOverOnRotateOrPan = new PointInt(x, y);
                m_vPanZoomStartCamTarget = new Vector3((float)m_camera.m_target.m_dX, (float)m_camera.m_target.m_dY, (float)m_camera.m_target.m_dZ);
                m_vPanZoomStartCamLocation = m_camera.m_vCameraLocation;
                m_vPanZoomStartCamDirection = m_camera.m_vCameraDirection;
                m_vPanZoomStartCamUp = m_camera.m_vCameraUp;
                m_dCamRotationXOnStart = m_camera.m_dRotationX;
                m_dCamRotationYOnStart = m_camera.m_dRotationY;
                m_dCamRotationZOnStart = m_camera.m_dRotationZ;
            }

            // Pan snapshots the same camera vectors but not the rotation angles. If different
            // pressed buttons map to Rotate and Pan, both blocks run, and the Pan assignment comes
            // after StartRotation.
            if ((bUsePrimaryButton && m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3DPie.Pan || bUseSecondaryButton && m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3DPie.Pan || bUseTertiaryButton && m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3DPie.Pan)) {
                m_enumUserInteractiveDeviceButtonAction3D = UserInteractiveDeviceButtonAction3D.Pan;
                m_pointOverOnRotateOrPan = new PointInt(x, y);
                m_vPanZoomStartCamTarget = new Vector3((float)m_camera.m_target.m_dX, (float)m_camera.m_target.m_dY, (float)m_camera.m_target.m_dZ);
                m_vPanZoomStartCamLocation = m_camera.m_vCameraLocation;
                m_vPanZoomStartCamDirection = m_camera.m_vCameraDirection;
                m_vPanZoomStartCamUp = m_camera.m_vCameraUp;
            }

            // Starting a rotation or pan is not reported as handled.
            return false;
        }

        /// <summary>
        /// Click routing: each candidate processes the click directly, and the first whose state is
        /// no longer Idle becomes the over object and ends routing. This handler does not check
        /// m_owner, unlike the move, press and release handlers.
        /// </summary>
        protected override bool DeviceButtonClicked(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart) {
            base.DeviceButtonClicked(eventArguments, eventType, chart);

            bool bUseAlpha = !m_bUserInteractiveDeviceIsOverGraph;
            var devicePosition = m_chart.m_vPointerPosition;
            int x = (int)devicePosition.X;
            int y = (int)devicePosition.Y;

            if (m_chart.m_title.m_bVisible && m_chart.m_title.m_bUserInteraction) {
                m_chart.m_title.ProcessUserInteraction(eventArguments, eventType, MouseWheelZoomDirection.None, true, bUseAlpha, false);
                if (m_chart.m_title.m_interactionState != UserInteractiveObject.InteractionState.Idle) {
                    m_deviceInteraction.m_deviceInteractiveObjectOver = m_chart.m_title;
                    return true;
                }
            }

            if (HandleHorizontalScrollBarsDeviceButtonClicked(eventArguments, eventType, bUseAlpha)) {
                return true;
            }

            if (HandleVerticalScrollBarsDeviceButtonClicked(eventArguments, eventType, bUseAlpha)) {
                return true;
            }

            // The legend entries are handled as on press: checkboxes when shown, otherwise titles,
            // then the scroll bars, then the legend box itself.
            if (m_legendBox3DPie != null && m_legendBox3DPie.m_bVisible && m_legendBox3DPie.m_bUserInteraction) {
                //Legend object items.
                if (x >= m_legendBox3DPie.m_clipRectAll.X && x <= m_legendBox3DPie.m_clipRectAll.Right && y >= m_legendBox3DPie.m_clipRectAll.Y && y <= m_legendBox3DPie.m_clipRectAll.Bottom) {
                    m_legendBox3DPie.m_tLegendBoxPointerOverCheckBox = null;
                    m_legendBox3DPie.m_tLegendBoxPointerOverScrollBar = null;
                    if (m_legendBox3DPie.m_bShowCheckboxes) {
                        if (m_listPieItems != null) {
                            foreach (PieSlice legendBoxPieItem in m_listPieItems) {
                                if (((LegendBoxObject)legendBoxPieItem).ButtonDownOnCheckbox(x, y, m_legendBox3DPie, this)) {
                                    return true;
                                }
                            }
                        }
                    }
                    else {
                        if (m_listPieItems != null) {
                            foreach (PieSlice legendBoxPieItem in m_listPieItems) {
                                if (((LegendBoxObject)legendBoxPieItem).ButtonDownOnTitle(x, y, m_legendBox3DPie, this)) {
                                    return true;
                                }
                            }
                        }
                    }
                }

                if (HandleDeviceButtonClickedOnLegendBoxScrollBars(m_legendBox3DPie, eventArguments, eventType, bUseAlpha)) {
                    return true;
                }

                m_legendBox3DPie.ProcessUserInteraction(eventArguments, eventType, MouseWheelZoomDirection.None, false, bUseAlpha, false);
                if (m_legendBox3DPie.m_interactionState != UserInteractiveObject.InteractionState.Idle) {
                    m_deviceInteraction.m_deviceInteractiveObjectOver = m_legendBox3DPie;
                    return true;
                }
            }

            // A clicked annotation that is selected deselects every other selected annotation,
            // refreshes their textures and sends a single change notification with code 0 if any
            // was deselected.
            for (int tIndex = (m_listAnnotations != null ? m_listAnnotations.Count : 0) - 1; tIndex >= 0; tIndex--) {
                Annotation3DPie annotation = m_listAnnotations[tIndex];
                annotation.ProcessUserInteraction(eventArguments, eventType, MouseWheelZoomDirection.None, false, false, false);

                if (annotation.m_interactionState != UserInteractiveObject.InteractionState.Idle) {
                    m_deviceInteraction.m_deviceInteractiveObjectOver = annotation;
                    if (annotation.m_bSelected) {
                        bool updated = false;
                        foreach (var a in m_listAnnotations) {
                            if ((object)a != (object)annotation && a.m_bSelected) {
                                a.m_bSelected = false;
                                a.FreeDrawData(PreparationType.TextureOnlyUpdate);
                                updated = true;
                            }
                        }
                        if (updated) {
                            OnChildNodeChanged(this, this, 0u, string.Empty);
                        }
                    }
                    return true;
                }
            }

            // A slice title whose state leaves Idle after the click takes the over slot.
            if (m_listPieItems != null) {
                foreach (PieSlice pieItem in m_listPieItems) {
                    var title = pieItem.m_title;
                    title.ProcessUserInteraction(eventArguments, eventType, MouseWheelZoomDirection.None, true, bUseAlpha, false);
                    if (title.m_interactionState != UserInteractiveObject.InteractionState.Idle) {
                        m_deviceInteraction.m_deviceInteractiveObjectOver = title;
                        return true;
                    }
                }
            }

            // The slice body under the new pick ray is processed last and becomes the over object
            // if it leaves Idle.
            m_pickRay = GetPickRay(new Vector2(x, y));
            var pieItemOver = FindPieSliceAt(x, y, eventArguments.ButtonsState, m_pickRay) as UserInteractiveObject;
            if (pieItemOver != null) {
                if (pieItemOver is PieSlice) {
                    ((PieSlice)pieItemOver).ProcessUserInteraction(eventArguments, eventType, m_pickRay, MouseWheelZoomDirection.Undefined);
                }
                if (pieItemOver.m_interactionState != UserInteractiveObject.InteractionState.Idle) {
                    m_deviceInteraction.m_deviceInteractiveObjectOver = pieItemOver;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Release routing: most passes run for every object without stopping, sharing
        /// bReleaseObjectState and bProcessed by reference. Only a legend checkbox or title release
        /// returns early. The return value reports whether anything processed the release.
        /// </summary>
        protected override bool DeviceButtonUp(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart) {
            if (m_owner == null) { //May be possible to happen.
                return false;
            }

            bool bUseAlpha = !m_bUserInteractiveDeviceIsOverGraph;
            bool bReleaseObjectState = true;
            bool bProcessed = false;
            var devInView = m_chart.m_vPointerPosition;
            int x = (int)devInView.X;
            int y = (int)devInView.Y;

            if (m_chart.m_title.m_bVisible && m_chart.m_title.m_bUserInteraction) {
                HandleDeviceButtonUpAction(eventArguments, eventType, bUseAlpha, ref bReleaseObjectState, ref bProcessed, m_chart.m_title);
            }

            HandleHorizontalScrollBarsDeviceButtonUp(eventArguments, eventType, bUseAlpha, ref bReleaseObjectState, ref bProcessed);
            HandleVerticalScrollBarsDeviceButtonUp(eventArguments, eventType, bUseAlpha, ref bReleaseObjectState, ref bProcessed);

            if (m_legendBox3DPie != null && m_legendBox3DPie.m_bVisible && m_legendBox3DPie.m_bUserInteraction) {
                //Legend pie items pressed.
                if (x >= m_legendBox3DPie.m_clipRectAll.X && x <= m_legendBox3DPie.m_clipRectAll.Right && y >= m_legendBox3DPie.m_clipRectAll.Y && y <= m_legendBox3DPie.m_clipRectAll.Bottom) {
                    m_legendBox3DPie.m_tLegendBoxPointerOverCheckBox = null;
                    m_legendBox3DPie.m_tLegendBoxPointerOverScrollBar = null;
                    if (m_legendBox3DPie.m_bShowCheckboxes) {
                        if (m_listPieItems != null) {
                            foreach (PieSlice legendBoxPieItem in m_listPieItems) {
                                if (((LegendBoxObject)legendBoxPieItem).ButtonUpOnCheckbox(x, y, m_legendBox3DPie, this)) {
                                    // A checkbox release toggles the slice's explode state only
                                    // while the pointer is still over a checkbox, and pushes the
                                    // new value into the slice's Explode property.
                                    if (m_legendBox3DPie.m_tLegendBoxPointerOverCheckBox != null) {
                                        legendBoxPieItem.m_bExplode = !legendBoxPieItem.m_bExplode;
                                        legendBoxPieItem.SetCurrentValue(PieSlice.ExplodeProperty, legendBoxPieItem.m_bExplode);
                                    }
                                    return true;
                                }
                            }
                        }
                    }
                    else {
                        if (m_listPieItems != null) {
                            foreach (PieSlice legendBoxPieItem in m_listPieItems) {
                                if (((LegendBoxObject)legendBoxPieItem).ButtonUpOnTitle(x, y, m_legendBox3DPie, this)) {
                                    return true;
                                }
                            }
                        }
                    }
                }

                HandleDeviceButtonUpOnLegendBoxScrollBars(m_legendBox3DPie, eventArguments, eventType, bUseAlpha, ref bReleaseObjectState, ref bProcessed);
                HandleDeviceButtonUpAction(eventArguments, eventType, bUseAlpha, ref bReleaseObjectState, ref bProcessed, m_legendBox3DPie);
            }

            int tLength = m_listAnnotations != null ? m_listAnnotations.Count : 0;
            if (tLength > 0) {
                for (int tIndex = tLength - 1; 0 <= tIndex; tIndex--) {
                    Annotation3DPie annotation = m_listAnnotations[tIndex];
                    HandleDeviceButtonUpAction(eventArguments, eventType, bUseAlpha, ref bReleaseObjectState, ref bProcessed, annotation);
                }
            }

            if (m_listPieItems != null) {
                foreach (PieSlice pieItem in m_listPieItems) {
                    HandleDeviceButtonUpAction(eventArguments, eventType, bUseAlpha, ref bReleaseObjectState, ref bProcessed, pieItem.m_title);
                }
            }

            m_pickRay = GetPickRay(new Vector2(x, y));
            var state = FindPieSliceAt(x, y, eventArguments.ButtonsState, m_pickRay) as UserInteractiveObject;

            // Only a PieSlice result is processed, and a handled release always sets bProcessed.
            if (state != null) {
                bool handled = false;
                if (state is PieSlice) {
                    handled = ((PieSlice)state).ProcessUserInteraction(eventArguments, eventType, m_pickRay, MouseWheelZoomDirection.Undefined);
                }
                if (handled) {
                    // If an earlier pass already kept its object's state, this slice is set to
                    // idle. It fills the over slot only if the slot is empty, and it stops later
                    // objects from keeping theirs.
                    if (!bReleaseObjectState) {
                        ViewBase.SetInteractiveObjectToIdle(state);
                    }
                    if (m_deviceInteraction.m_deviceInteractiveObjectOver == null) {
                        m_deviceInteraction.m_deviceInteractiveObjectOver = state;
                    }
                    bReleaseObjectState = false;
                    bProcessed = true;
                }
            }

            // Every slice after the first entry in the hit list built above is set to idle; with
            // zero or one hit nothing happens.
            int tCount = m_listPieSlice3DHighlightHelper.Count;
            if (tCount > 1) {
                for (int i = 1, s = tCount; i < s; i++) {
                    ViewBase.SetInteractiveObjectToIdle(m_listPieSlice3DHighlightHelper[i].m_pieSlice as UserInteractiveObject);
                }
            }

            return bProcessed;
        }

        /// <summary>
        /// Calls when mouse wheel has been scrolled.
        /// </summary>
        /// <param name="eventArguments"> Mouse wheel event occured.</param>
        /// <param name="chart"> LightningChart containing this view.</param>
        /// <returns> Return true if processed.</returns>
        public override bool WheelScrolled(UserInteractiveDeviceEventArgs eventArguments, LightningChart chart) {
            // An object that is mid-interaction, outside the view, gets the wheel first and keeps
            // it while its state is not Idle; otherwise the base view handles the scroll.
            bool bUseAlpha = !m_bUserInteractiveDeviceIsOverGraph;
            if (!m_bUserInteractiveDeviceOver && m_deviceInteraction.m_deviceInteractiveObjectOver is UserInteractiveObject) {
                var state = m_deviceInteraction.m_deviceInteractiveObjectOver as UserInteractiveObject;
                if (state.m_interactionState != UserInteractiveObject.InteractionState.IdleOver && state.m_interactionState != UserInteractiveObject.InteractionState.Idle) {
                    state.ProcessUserInteraction(eventArguments, UserInteractiveDeviceEventType.WheelScrolled, MouseWheelZoomDirection.None, false, bUseAlpha, false);
                    if (state.m_interactionState != UserInteractiveObject.InteractionState.Idle) {
                        return true;
                    }
                }
            }

            if (base.WheelScrolled(eventArguments, chart)) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Slices are processed with the stored pick ray, so callers must set m_pickRay before
        /// passing a slice; every other object type goes to the base implementation.
        /// </summary>
        internal override bool HandleDeviceMoveAction(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, UserInteractiveObject interactiveObject, MouseWheelZoomDirection enumWeelDirection) {
            bool bProcessed = false;
            if (interactiveObject is PieSlice) {
                ((PieSlice)interactiveObject).ProcessUserInteraction(eventArguments, eventType, m_pickRay, enumWeelDirection);
            }
            else {
                return base.HandleDeviceMoveAction(eventArguments, eventType, interactiveObject, enumWeelDirection);
            }

            // The move counts as handled when the slice is the current over object and hovered, or
            // when it is dragging, resizing, rotating, selecting or selected. It is then marked
            // changed and claims the over slot if that slot is empty.
            if (ReferenceEquals(interactiveObject, m_deviceInteraction.m_deviceInteractiveObjectOver) && interactiveObject.m_interactionState == UserInteractiveObject.InteractionState.IdleOver || (interactiveObject.m_interactionState == UserInteractiveObject.InteractionState.Drag || interactiveObject.m_interactionState == UserInteractiveObject.InteractionState.Resize || interactiveObject.m_interactionState == UserInteractiveObject.InteractionState.Rotate || interactiveObject.m_interactionState == UserInteractiveObject.InteractionState.Selecting || interactiveObject.m_interactionState == UserInteractiveObject.InteractionState.ContextMenuSelecting || interactiveObject.m_interactionState == UserInteractiveObject.InteractionState.OtherUserInteractiveDeviceButtonSelecting || interactiveObject.m_interactionState == UserInteractiveObject.InteractionState.Selected)) {
                interactiveObject.m_bStateChanged = true;
                bProcessed = true;
                if (m_deviceInteraction.m_deviceInteractiveObjectOver == null) {
                    m_deviceInteraction.m_deviceInteractiveObjectOver = interactiveObject;
                }
            }
            else if (interactiveObject.m_interactionState == UserInteractiveObject.InteractionState.IdleOver || interactiveObject.m_interactionState == UserInteractiveObject.InteractionState.Release) {
                if (m_deviceInteraction.m_deviceInteractiveObjectOver == null) {
                    m_deviceInteraction.m_deviceInteractiveObjectOver = interactiveObject;
                }
                bProcessed = true;
            }
            else if (interactiveObject.m_interactionState == UserInteractiveObject.InteractionState.Idle && ReferenceEquals(m_deviceInteraction.m_deviceInteractiveObjectOver, interactiveObject)) {
                if (interactiveObject is AnnotationBase) {
                    if (!((AnnotationBase)interactiveObject).m_bSelected) {
                        m_deviceInteraction.m_deviceInteractiveObjectOver = null;
                    }
                }
                else {
                    m_deviceInteraction.m_deviceInteractiveObjectOver = null;
                }
            }

            return bProcessed;
        }

        /// <summary>
        /// The button action and pointer-over flag are reset through the chart's m_viewPie3D
        /// reference rather than through this instance.
        /// </summary>
        internal override void ResetInteractionState() {
            base.ResetInteractionState();
            m_chart.m_viewPie3D.m_enumUserInteractiveDeviceButtonAction3D = UserInteractiveDeviceButtonAction3D.None;
            m_chart.m_viewPie3D.m_bUserInteractiveDeviceOver = false;
        }

        /// <summary>
        /// Every slice is tested against the ray, and each hit is recorded with its intersection
        /// distance and the button state. The list is sorted with
        /// View3D.ComparerPieSlice3DHighlightHelper and the first entry is returned, or null when
        /// nothing is hit. The list stays filled for DeviceButtonUp.
        /// </summary>
        internal object FindPieSliceAt(int x, int y, ButtonState buttonState, SharpDX.Ray keyboardLightRayPosition, bool allowEvenDisabledParts = false) {
            object pOwner = null;

            if (m_listPieSlice3DHighlightHelper == null)
                m_listPieSlice3DHighlightHelper = new List<PieSlice3DHighlightHelper>(10);
            else
                m_listPieSlice3DHighlightHelper.Clear();

            // Receives each slice's intersection distance as an out value from IsPositionOver.
            float dIntersectionDistance = -1;
            if (m_listPieItems != null) {
                foreach (PieSlice item in m_listPieItems) {
                    if (item.IsPositionOver(x, y, keyboardLightRayPosition, out dIntersectionDistance)) {
                        PieSlice3DHighlightHelper pieHighlightData = default(PieSlice3DHighlightHelper);
                        pieHighlightData.m_pieSlice = item;
                        pieHighlightData.m_dIntersectionDistance = dIntersectionDistance;
                        pieHighlightData.m_enumDeviceButtonState = buttonState;
                        m_listPieSlice3DHighlightHelper.Add(pieHighlightData);
                    }
                }
            }

            if (m_listPieSlice3DHighlightHelper.Count > 0) {
                m_listPieSlice3DHighlightHelper.Sort(View3D.ComparerPieSlice3DHighlightHelper);
                pOwner = m_listPieSlice3DHighlightHelper[0].m_pieSlice;
            }
            else
                pOwner = null;

            return pOwner;
        }

        /// <summary>
        /// Function to change pie diameter by keeping the 3d proportions of the chart.
        /// </summary>
        /// <param name="size"> Diamater of the pie.</param>
        public void SetPieSize(float size) {
            //Check range.
            if (size < 1) {
                // Sizes below 1 are raised to 1. Width and depth both become the size and the
                // height is scaled by size / old width. For example, width 150, height 25 and size
                // 300 give scale 2, so the box becomes 300 × 50 × 300.
                size = 1;
            }

            //Fix all dimensions by using X as a moving factor.
            double scale = size / m_dimensions.m_dWidth;
            m_dimensions.m_dWidth = size;
            m_dimensions.m_dDepth = size;
            m_dimensions.m_dHeight *= scale;
            m_dimensions.RefreshProperties();

            //Inform existance of change.
            OnChildNodeChanged(this, this, 1024u, string.Empty);
        }

        /// <summary>
        /// Exposes the pie-specific options to base-class code that works with the general zoom/pan
        /// options type.
        /// </summary>
        internal override ZoomPanOptions3DBase GetZoomPanOptions() {
            return m_zoomPanOptions;
        }

        /// <summary>
        /// Adds outline points for each slice to the base bounding points. The points are sampled
        /// every 10° along the slice's arc at the top and bottom faces (±height / 2), at radius
        /// min(width, depth) / 2. For a 150-wide pie the radius is 75.
        /// </summary>
        internal override List<Vector3> GetBoundingPoints() {
            var result = base.GetBoundingPoints();

            float dWidth = (float)m_dimensions.m_dWidth, dHeight = (float)m_dimensions.m_dHeight, dDepth = (float)m_dimensions.m_dDepth;
            float radius = dWidth / 2, radius2 = dDepth / 2;

            float dSize = radius < radius2 ? radius : radius2;
            const double rotationCorrection = Math.PI / 2;
            const double angleIncrementInRadians = 10 * (Math.PI / 180);
            for (int i = 0; m_listPieItems != null && i < m_listPieItems.Count; i++) {
                //Only if at least 1 item present.
                if (!Double.IsNaN(m_listPieItems[i].m_dStartAngleRad) && !Double.IsNaN(m_listPieItems[i].m_dEndAngleRad) && m_listPieItems[i].m_dStartAngleRad != m_listPieItems[i].m_dEndAngleRad) {
                    float dSizeTmp = dSize;
                    if (m_listPieItems[i].m_bExplode) {
                        // Exploded slices are enlarged by the explode percentage: radius 75 with
                        // 10% becomes 82.5.
                        dSizeTmp += (float)(dSizeTmp * m_dExplodePercent / 100);
                    }

                    double currentAngle = m_listPieItems[i].m_dStartAngleRad, endAngle = m_listPieItems[i].m_dEndAngleRad;
                    // The step count is the span divided by 10°, truncated. The do-while runs
                    // count + 1 times, so even a tiny span adds one pair of points. A 95° span
                    // gives 9, so 10 samples from 0° to 90° and 20 points.
                    int num = (int)(MathRoutines.AngleDiffRad(currentAngle, endAngle) / angleIncrementInRadians);
                    do {
                        float sin = (float)Math.Sin(currentAngle + rotationCorrection), cos = (float)Math.Cos(currentAngle + rotationCorrection);
                        // sin(a + π/2) and cos(a + π/2) equal cos a and −sin a, so angle 0 maps to
                        // (radius, ±h/2, 0).
                        result.Add(new Vector3(sin * dSizeTmp, dHeight / 2, cos * dSizeTmp));
                        result.Add(new Vector3(sin * dSizeTmp, -dHeight / 2, cos * dSizeTmp));

                        currentAngle += angleIncrementInRadians;
                        num--;
                    } while (0 <= num);
                }
            }

            return result;
        }

        #endregion Public methods.

        #region Events

        /// <summary>
        /// Delegate for CameraViewChanged event.
        /// </summary>
        [Description("Delegate for CameraViewChanged event")]
        public delegate void CameraViewChangedHandler(Camera3D newCameraViewPoint, ViewPie3D view, LightningChart chart);

        /// <summary>
        /// Delegate for DimensionsChanged event.
        /// </summary>
        [Description("Delegate for DimensionsChanged event")]
        public delegate void DimensionsChangedHandler(double newWidth, double newHeight, double newDepth, ViewPie3D view, LightningChart chart);

        /// <summary>
        /// Occurs when camera viewpoint has changed.
        /// </summary>
        [Description("Camera viewpoint has changed")]
        [field: NonSerialized]
        public event CameraViewChangedHandler CameraViewChanged;

        /// <summary>
        /// Occurs when dimensions of 3D chart view has changed.
        /// </summary>
        [Description("Dimensions have changed")]
        [field: NonSerialized]
        public event DimensionsChangedHandler DimensionsChanged;

        #endregion Events.

        #region Other

        /// <summary>
        /// Runs after deserialization to recreate the NonSerialized lock object, which
        /// UpdatePieItems needs.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context) {
            m_lockObject = new object();
        }

        /// <summary>
        /// Camera changes leave the slice geometry cached, and any other child change discards it.
        /// The notification is forwarded upward with this view as the sender.
        /// </summary>
        internal override void OnChildNodeChanged(object pSender, object pData, uint pEventCode, string pPropertyName) {
            if (!(pSender is Camera3D)) {
                FreeItemsDrawData();
            }
            base.OnChildNodeChanged(this, pData, pEventCode, pPropertyName);
        }

        /// <summary>
        /// Sets this view as the parent of every child and ORs their results. It also reports true
        /// when the annotation count changed, storing the new count, or when the slice count
        /// differs from the stored one. That count is stored only by PieItemCountChanged.
        /// </summary>
        internal override bool SetParentNode(IChartNodeInt pOwner) {
            bool result = base.SetParentNode(pOwner);

            if (m_zoomPanOptions != null) {
                result |= m_zoomPanOptions.SetParentNode(this);
            }

            if (m_material != null) {
                result |= m_material.SetParentNode(this);
            }

            if (m_legendBox3DPie != null) {
                result |= m_legendBox3DPie.SetParentNode(this);
            }

            if (m_listPieItems != null) {
                foreach (PieSlice item in m_listPieItems) {
                    if (item != null) {
                        result |= item.SetParentNode(this);
                    }
                }
            }

            if (m_listAnnotations != null) {
                foreach (Annotation3DPie item in m_listAnnotations) {
                    if (item != null) {
                        result |= item.SetParentNode(this);
                    }
                }
            }

            int tCount = m_listAnnotations != null ? m_listAnnotations.Count : 0;
            if (m_listAnnotatationsOrderCountBeforeOnMouse != tCount) {
                result = true;
                m_listAnnotatationsOrderCountBeforeOnMouse = tCount;
            }

            if (m_listPieItemsNumberOfItemsBeforeOnMouse != (m_listPieItems != null ? m_listPieItems.Count : 0)) {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Raises the event through the chart's Invoke with arguments in delegate order: camera,
        /// view, owner.
        /// </summary>
        protected override void RaiseCameraViewChangedEvent() {
            if (CameraViewChanged != null) {
                m_chart.Invoke(CameraViewChanged, new object[] { m_camera, this, m_owner });
            }
        }

        /// <summary>
        /// Passes width, height and depth first, then the view and owner, matching
        /// DimensionsChangedHandler.
        /// </summary>
        protected override void RaiseDimensionsChangedEvent() {
            if (DimensionsChanged != null) {
                m_chart.Invoke(DimensionsChanged, new object[] { m_dimensions.m_dWidth, m_dimensions.m_dHeight, m_dimensions.m_dDepth, this, m_owner });
            }
        }

        /// <summary>
        /// Reports and records a change in slice count, so it returns true once per change: stored
        /// 3 and current 4 returns true and stores 4, and the next call returns false.
        /// </summary>
        internal bool PieItemCountChanged() {
            int tCount = m_listPieItems != null ? m_listPieItems.Count : 0;
            bool result = m_listPieItemsNumberOfItemsBeforeOnMouse != tCount;
            m_listPieItemsNumberOfItemsBeforeOnMouse = tCount;
            return result;
        }

        /// <summary>
        /// Only annotations with a bitmap fill are reloaded; the others are skipped.
        /// </summary>
        internal void ReloadAnnotationBitmaps() {
            if (m_listAnnotations != null) {
                foreach (Annotation3DPie annotation in m_listAnnotations) {
                    if (annotation.m_fill != null && annotation.m_fill.m_bitmapFill != null) {
                        annotation.m_fill.m_bitmapFill.Reload();
                    }
                }
            }
        }

        /// <summary>
        /// After the viewport changes, the projection is recomputed before the slice draw data is
        /// dropped for rebuilding.
        /// </summary>
        internal override void SetViewportSize(int pWidth, int pHeight) {
            base.SetViewportSize(pWidth, pHeight);
            UpdateProjection();
            FreeItemsDrawData();
        }

        /// <summary>
        /// Works out the legend grid and then its pixel size and margins. It returns null when the
        /// owner is not a LightningChart.
        /// </summary>
        internal LegendBoxSizeInfo CalculateLegendBoxSize(float pTextHeight, LightningChart.CoordinateConverter pCoordConverter) {
            LegendBoxSizeInfo resizeStuff = new LegendBoxSizeInfo(m_legendBox3DPie, pCoordConverter, pTextHeight);
            var chart = m_owner as LightningChart;
            if (chart == null) {
                return null;
            }
            LegendBoxBase legend = m_legendBox3DPie;
            // Horizontal layout: all shown items go in one row, each as wide as the widest title.
            // With HorizontalRowSpan and an overflowing total width, rows = ceil(total / plot
            // width), capped at the item count. Columns = floor(items / rows), and rows then grow
            // until columns × rows ≥ items. Example: 7 items of 100 px on a 300 px plot give 3
            // rows and 2 columns, then 4 rows.
            if (legend.m_layout == LegendBoxLayout.HorizontalRow || legend.m_layout == LegendBoxLayout.HorizontalRowSpan) {
                int nNumOfItems = 0;
                if (m_listPieItems != null) {
                    foreach (PieSlice item in m_listPieItems) {
                        var titleBase = item.m_title;
                        if (item.m_bShowInLegendBox) {
                            nNumOfItems++;
                            ViewBase.MeasureLegendBoxItem(pCoordConverter, legend, resizeStuff, titleBase.m_strTitleText);
                        }
                    }
                }

                resizeStuff.m_nItemWidthInPixels = (int)resizeStuff.m_fMaxTextWidthInPixels;
                resizeStuff.m_nColumns = nNumOfItems;
                resizeStuff.m_nRows = 1;
                if (resizeStuff.m_nItemWidthInPixels * nNumOfItems > chart.m_nPlotAreaWidthInPixels && legend.m_layout == LegendBoxLayout.HorizontalRowSpan) {
                    resizeStuff.m_nRows = (int)Math.Ceiling((float)resizeStuff.m_nItemWidthInPixels * (float)nNumOfItems / chart.m_nPlotAreaWidthInPixels);
                    if (resizeStuff.m_nRows > nNumOfItems) {
                        resizeStuff.m_nRows = nNumOfItems;
                    }
                    resizeStuff.m_nColumns = (int)Math.Floor((float)nNumOfItems / resizeStuff.m_nRows);
                    if (resizeStuff.m_nColumns > 0) {
                        while (resizeStuff.m_nColumns * resizeStuff.m_nRows < nNumOfItems)
                            resizeStuff.m_nRows++;
                    }
                }
            }
            else if (legend.m_layout == LegendBoxLayout.Vertical || legend.m_layout == LegendBoxLayout.VerticalColumnSpan) {
                // Vertical layout: nYSum adds each shown item's measured height, and rows is that
                // sum divided by the item height.
                int nYSum = 0;
                if (m_listPieItems != null) {
                    foreach (PieSlice item in m_listPieItems) {
                        var titleBase = item.m_title;
                        if (item.m_bShowInLegendBox) {
                            ViewBase.MeasureLegendBoxItem(pCoordConverter, legend, resizeStuff, titleBase.m_strTitleText);
                            nYSum += resizeStuff.m_nItemHeightInPixels;
                        }
                    }
                }

                //Add the checkbox width if shown.
                if (legend.m_bShowCheckboxes) {
                    // With checkboxes, the box width plus a margin on each side is added to the
                    // text width before the minimum item width is applied.
                    resizeStuff.m_fMaxTextWidthInPixels += legend.m_nCheckboxBoxWidthInPixels + legend.m_nCheckboxToTextMarginInPixels * 2;
                }
                resizeStuff.m_nItemWidthInPixels = Math.Max((int)resizeStuff.m_fMaxTextWidthInPixels, resizeStuff.m_nMinItemWidthInPixels);
                resizeStuff.m_nRows = (int)((float)nYSum / resizeStuff.m_nItemHeightInPixels);
                // With VerticalColumnSpan and overflow, columns = ceil(sum / plot height), and
                // rows = sum / columns / item height, truncated. Columns then grow until they hold
                // every row. Example: 10 items of 20 px on a 90 px plot give 3 columns of 3 rows,
                // then 4 columns, since 9 < 10.
                if (nYSum > chart.m_nPlotAreaHeightInPixels && legend.m_layout == LegendBoxLayout.VerticalColumnSpan) { //Split array to matrix fashion.
                    resizeStuff.m_nColumns = (int)Math.Ceiling((float)nYSum / (float)chart.m_nPlotAreaHeightInPixels);
                    resizeStuff.m_nRows = (int)((float)nYSum / resizeStuff.m_nColumns / resizeStuff.m_nItemHeightInPixels);
                    if (resizeStuff.m_nRows > 0) {
                        while (resizeStuff.m_nColumns * resizeStuff.m_nRows < nYSum / resizeStuff.m_nItemHeightInPixels) {
                            resizeStuff.m_nColumns++;
                        }
                    }
                }
            }

            // The final legend width, height and margins are written into resizeStuff through out
            // parameters.
            ChartTools.CalculateLegendBoxCoordinates(chart, m_legendBox3DPie, resizeStuff.m_nColumns, resizeStuff.m_nItemWidthInPixels, resizeStuff.m_nRows, resizeStuff.m_nItemHeightInPixels, out resizeStuff.m_nLegendWidthInPixels, out resizeStuff.m_nLegendHeightInPixels, out resizeStuff.m_nXMarginInPixels, out resizeStuff.m_nYMarginInPixels, resizeStuff.m_nItemSpacingInPixels);
            return resizeStuff;
        }

        public override string ToString() {
            return "ViewPie3D";
        }

        /// <summary>
        /// Each change callback copies the new value into its field and raises a node change. This
        /// one and the explode and donut callbacks skip both steps when the field already holds the
        /// value.
        /// </summary>
        internal static void OnStyleChanged(DependencyObject pObject, DependencyPropertyChangedEventArgs pPropertyValue) {
            if (pObject == null) {
                return;
            }

            ViewPie3D owner = (ViewPie3D)pObject;

            var val = (PieStyle3D)pPropertyValue.NewValue;
            if (owner.m_enumPieStyle == val) {
                return;
            }

            owner.m_enumPieStyle = val;
            owner.RaiseNodeChanged(1024u, null);
        }

        internal static void OnExplodePercentsChanged(DependencyObject pObject, DependencyPropertyChangedEventArgs pPropertyValue) {
            if (pObject == null) {
                return;
            }

            ViewPie3D owner = (ViewPie3D)pObject;

            var val = (double)pPropertyValue.NewValue;
            if (owner.m_dExplodePercent == val) {
                return;
            }

            owner.m_dExplodePercent = val;
            // Event code 1024 is raised for the explode, donut, style, thickness, rounding, start
            // angle, lighting, material and legend changes, and code 0 for titles, annotations and
            // zoom options.
            owner.RaiseNodeChanged(1024u, null);
        }

        internal static void OnDonutInnerPercentsChanged(DependencyObject pObject, DependencyPropertyChangedEventArgs pPropertyValue) {
            if (pObject == null) {
                return;
            }

            ViewPie3D owner = (ViewPie3D)pObject;

            var val = (double)pPropertyValue.NewValue;
            if (owner.m_dDonutInnerPercent == val) {
                return;
            }

            owner.m_dDonutInnerPercent = val;
            owner.RaiseNodeChanged(1024u, null);
        }

        /// <summary>
        /// When a different collection is set, the old one is detached and unsubscribed from its
        /// item events. The new one is attached and subscribed, and its slices get this view as
        /// parent. The total value is then recomputed and a change raised. Setting the same
        /// collection instance again does nothing.
        /// </summary>
        internal static void OnListPieItemsChanged(DependencyObject pObject, DependencyPropertyChangedEventArgs pPropertyValue) {
            if (pObject == null) {
                return;
            }

            var owner = pObject as ViewPie3D;
            var newColl = pPropertyValue.NewValue as PieSliceCollection;
            var oldColl = pPropertyValue.OldValue as PieSliceCollection;
            if (!ReferenceEquals(oldColl, newColl)) {
                owner.m_listPieItems = newColl;
                if (oldColl != null) {
                    oldColl.m_parent.Target = null;
                    oldColl.UnsubscribeItemEvents();
                }
                if (newColl != null) {
                    newColl.m_parent.Target = owner;
                    newColl.SubscribeItemEvents();
                    foreach (var slice in newColl) {
                        slice.SetParentNode(owner);
                    }
                }
                owner.UpdatePieItems();
                owner.RaiseNodeChanged(1024u, null);
            }
        }

        /// <summary>
        /// The coerced thickness becomes the dimensions height and is pushed into the dimensions'
        /// own Height property. No equality check is made, so every change raises a notification.
        /// </summary>
        internal static void OnThicknessChanged(DependencyObject pObject, DependencyPropertyChangedEventArgs pPropertyValue) {
            if (pObject == null) {
                return;
            }

            ViewPie3D owner = (ViewPie3D)pObject;

            var val = (double)pPropertyValue.NewValue;
            owner.m_dimensions.m_dHeight = val;
            owner.m_dimensions.SetCurrentValue(SizeDoubleXYZ.HeightProperty, owner.m_dimensions.m_dHeight);
            owner.RaiseNodeChanged(1024u, null);
        }

        internal static void OnTitlesStyleChanged(DependencyObject pObject, DependencyPropertyChangedEventArgs pPropertyValue) {
            if (pObject == null) {
                return;
            }

            ViewPie3D owner = (ViewPie3D)pObject;

            owner.m_titlesStyle = (PieTitleStyle)pPropertyValue.NewValue;

            owner.RaiseNodeChanged(0u, null);
        }

        internal static void OnTitlesNumberFormatChanged(DependencyObject pObject, DependencyPropertyChangedEventArgs pPropertyValue) {
            if (pObject == null) {
                return;
            }

            ViewPie3D owner = (ViewPie3D)pObject;

            var val = (string)pPropertyValue.NewValue;
            owner.m_strTitlesNumberFormat = val;

            owner.RaiseNodeChanged(0u, null);
        }

        internal static void OnRoundingChanged(DependencyObject pObject, DependencyPropertyChangedEventArgs pPropertyValue) {
            if (pObject == null) {
                return;
            }

            var owner = pObject as ViewPie3D;

            var val = (double)pPropertyValue.NewValue;
            owner.m_dRoundingPercentage = val;

            owner.RaiseNodeChanged(1024u, null);
        }

        internal static void OnStartAngleChanged(DependencyObject pObject, DependencyPropertyChangedEventArgs pPropertyValue) {
            if (pObject == null) {
                return;
            }

            ViewPie3D owner = (ViewPie3D)pObject;

            var val = (double)pPropertyValue.NewValue;
            owner.m_dStartAngle = val;

            owner.RaiseNodeChanged(1024u, null);
        }

        /// <summary>
        /// Switching the scheme applies the matching predefined light setup before the change is
        /// raised.
        /// </summary>
        internal static void OnLightingSchemeChanged(DependencyObject pObject, DependencyPropertyChangedEventArgs pPropertyValue) {
            if (pObject == null) {
                return;
            }

            var owner = pObject as ViewPie3D;

            owner.m_lightingScheme = (LightingScheme)pPropertyValue.NewValue;
            owner.SetPredefinedLightingScheme(owner.m_lightingScheme);

            owner.RaiseNodeChanged(1024u, null);
        }

        /// <summary>
        /// Follows the same detach, attach and subscribe pattern as the slice collection, but it
        /// has no total to recompute and raises code 0.
        /// </summary>
        internal static void OnListAnnotationsChanged(DependencyObject pObject, DependencyPropertyChangedEventArgs pPropertyValue) {
            if (pObject == null) {
                return;
            }

            var owner = pObject as ViewPie3D;
            var newColl = pPropertyValue.NewValue as Annotation3DPieCollection;
            var oldColl = pPropertyValue.OldValue as Annotation3DPieCollection;
            if (!ReferenceEquals(oldColl, newColl)) {
                owner.m_listAnnotations = newColl;
                if (oldColl != null) {
                    oldColl.m_parent.Target = null;
                    oldColl.UnsubscribeItemEvents();
                }
                if (newColl != null) {
                    newColl.m_parent.Target = owner;
                    newColl.SubscribeItemEvents();
                    foreach (var slice in newColl) {
                        slice.SetParentNode(owner);
                    }
                }

                owner.RaiseNodeChanged(0u, null);
            }
        }

        /// <summary>
        /// SetMaterial turns a null value into a fresh default material.
        /// </summary>
        internal static void OnMaterialChanged(DependencyObject pObject, DependencyPropertyChangedEventArgs pPropertyValue) {
            if (pObject == null) {
                return;
            }

            ViewPie3D owner = (ViewPie3D)pObject;

            owner.SetMaterial(pPropertyValue.NewValue as MaterialPie3D);
            owner.RaiseNodeChanged(1024u, null);
        }

        /// <summary>
        /// A null legend box is stored as null by SetLegendBox.
        /// </summary>
        internal static void OnLegendBox3DPieChanged(DependencyObject pObject, DependencyPropertyChangedEventArgs pPropertyValue) {
            if (pObject == null) {
                return;
            }

            ViewPie3D owner = (ViewPie3D)pObject;

            owner.SetLegendBox(pPropertyValue.NewValue as LegendBoxPie3D);
            owner.RaiseNodeChanged(1024u, null);
        }

        /// <summary>
        /// The same non-null instance is ignored, which stops the re-entry from
        /// CreateZoomPanOptions. A null value is replaced by new default options.
        /// </summary>
        internal static void OnZoomPanOptionsChanged(DependencyObject pObject, DependencyPropertyChangedEventArgs pPropertyValue) {
            if (pObject == null) {
                return;
            }

            var owner = pObject as ViewPie3D;

            var newOptions = pPropertyValue.NewValue as ZoomPanOptionsPie3D;
            if (ReferenceEquals(owner.m_zoomPanOptions, newOptions) && newOptions != null) {
                return;
            }

            owner.SetZoomPanOptions(newOptions);
            owner.RaiseNodeChanged(0u, null);
        }

        #endregion Other.

        #region Public properties

        /// <summary>
        /// Gets or sets 3D pie draw style. This is a dependency property.
        /// </summary>
        [Description("Gets or sets 3D pie draw style. This is a dependency property.")]
        [DefaultValue(PieStyle3D.Pie)]
        public PieStyle3D Style {
            get {
                return (PieStyle3D)GetValue(StyleProperty);
            }
            set {
                SetValue(StyleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets explode percent. This is a dependency property.
        /// </summary>
        [Description("Gets or sets explode percent. This is a dependency property.")]
        [DefaultValue(10.0)]
        public double ExplodePercents {
            get {
                return (double)GetValue(ExplodePercentsProperty);
            }
            set {
                SetValue(ExplodePercentsProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets donut inner diameter, in percents. This is a dependency property.
        /// </summary>
        [Description("Gets or sets donut inner diameter, in percents. This is a dependency property.")]
        [DefaultValue(50.0)]
        public double DonutInnerPercents {
            get {
                return (double)GetValue(DonutInnerPercentsProperty);
            }
            set {
                SetValue(DonutInnerPercentsProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets pie slice values. This is a dependency property.
        /// </summary>
        [Description("Gets or sets pie slice values. This is a dependency property.")]
        public PieSliceCollection Values {
            get {
                // The as cast makes the getter return null rather than throw when the stored value
                // is not a slice collection.
                return GetValue(ValuesProperty) as PieSliceCollection;
            }
            set {
                SetValue(ValuesProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets pie thickness. This is a dependency property.
        /// </summary>
        [Description("Gets or sets pie thickness. This is a dependency property.")]
        [DefaultValue(25.0)]
        public double Thickness {
            get {
                // Returns the coerced value, which OnThicknessChanged also wrote into the
                // dimensions height.
                return (double)GetValue(ThicknessProperty);
            }
            set {
                SetValue(ThicknessProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets titles style. This is a dependency property.
        /// </summary>
        [Description("Gets or sets titles style. This is a dependency property.")]
        [DefaultValue(PieTitleStyle.Titles)]
        public PieTitleStyle TitlesStyle {
            get {
                return (PieTitleStyle)GetValue(TitlesStyleProperty);
            }
            set {
                SetValue(TitlesStyleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets number formatting string used when a numeric titles style is selected. This is a dependency property.
        /// </summary>
        [Description("Gets or sets number formatting string used when a numeric titles style is selected. This is a dependency property.")]
        [DefaultValue("0.0")]
        public string TitlesNumberFormat {
            get {
                return (string)GetValue(TitlesNumberFormatProperty);
            }
            set {
                SetValue(TitlesNumberFormatProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets edge rounding percentage. This is a dependency property.
        /// </summary>
        [Description("Gets or sets edge rounding percentage. This is a dependency property.")]
        [DefaultValue(5.0)]
        public double Rounding {
            get {
                return (double)GetValue(RoundingProperty);
            }
            set {
                SetValue(RoundingProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets pie first item start angle. This is a dependency property.
        /// </summary>
        [Description("Gets or sets pie first item start angle. This is a dependency property.")]
        [DefaultValue(0.0)]
        public double StartAngle {
            get {
                return (double)GetValue(StartAngleProperty);
            }
            set {
                SetValue(StartAngleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets lighting scheme. This is a dependency property.
        /// </summary>
        [Description("Gets or sets lighting scheme. This is a dependency property.")]
        [DefaultValue(LightingScheme.DirectionalFromCamera)]
        public LightingScheme LightingScheme {
            get {
                return (LightingScheme)GetValue(LightingSchemeProperty);
            }
            set {
                SetValue(LightingSchemeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets list of annotations. This is a dependency property.
        /// </summary>
        [Description("Gets or sets list of annotations. This is a dependency property.")]
        public Annotation3DPieCollection Annotations {
            get {
                return GetValue(AnnotationsProperty) as Annotation3DPieCollection;
            }
            set {
                SetValue(AnnotationsProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets pie material. This is a dependency property.
        /// </summary>
        [Description("Gets or sets pie material. This is a dependency property.")]
        public MaterialPie3D Material {
            get {
                return (MaterialPie3D)GetValue(MaterialProperty);
            }
            set {
                SetValue(MaterialProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets pie legend box. This is a dependency property.
        /// </summary>
        [Description("Gets or sets pie legend box. This is a dependency property.")]
        public LegendBoxPie3D LegendBox3DPie {
            get {
                return (LegendBoxPie3D)GetValue(LegendBox3DPieProperty);
            }
            set {
                SetValue(LegendBox3DPieProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets zoom, pan and rotation options. This is a dependency property.
        /// </summary>
        [Description("Gets or sets zoom, pan and rotation options. This is a dependency property.")]
        public ZoomPanOptionsPie3D ZoomPanOptions {
            get {
                return (ZoomPanOptionsPie3D)GetValue(ZoomPanOptionsProperty);
            }

            set {
                SetValue(ZoomPanOptionsProperty, value);
            }
        }

        #endregion Public properties

        #region Freezable

        /// <summary>
        /// The parameterless constructor builds fresh children, which ClonePrivates then replaces
        /// with clones of the source's children.
        /// </summary>
        override protected Freezable CreateInstanceCore() {
            return new ViewPie3D();
        }

        /// <summary>
        /// The material, legend box and zoom options are cloned only when the source has them;
        /// otherwise the new instance's defaults stay. The hover-related counters are copied as
        /// plain values.
        /// </summary>
        protected override void ClonePrivates(System.Windows.Freezable sourceFreezable) {
            base.ClonePrivates(sourceFreezable);

            ViewPie3D source = sourceFreezable as ViewPie3D;

            // The material, legend box and zoom options are cloned.
            if (source.m_material != null) {
                m_material = (MaterialPie3D)source.m_material.Clone();
            }
            m_bUserInteractiveDeviceOver = source.m_bUserInteractiveDeviceOver;
            m_listAnnotatationsOrderCountBeforeOnMouse = source.m_listAnnotatationsOrderCountBeforeOnMouse;
            m_iCountOfOnMouseMoveCoordOnSameLocation = source.m_iCountOfOnMouseMoveCoordOnSameLocation;
            m_listPieItemsNumberOfItemsBeforeOnMouse = source.m_listPieItemsNumberOfItemsBeforeOnMouse;
            if (source.m_legendBox3DPie != null) {
                m_legendBox3DPie = (LegendBoxPie3D)source.m_legendBox3DPie.Clone();
            }

            if (source.m_zoomPanOptions != null) {
                m_zoomPanOptions = (ZoomPanOptionsPie3D)source.m_zoomPanOptions.Clone();
            }
        }
        #endregion
    }
}

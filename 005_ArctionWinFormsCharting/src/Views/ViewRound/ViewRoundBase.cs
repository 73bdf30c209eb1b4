using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.WinForms.Charting;
using Arction.WinForms.Charting.Annotations;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.EventMarkers;
using Arction.WinForms.Charting.SeriesPolar;
using Arction.WinForms.Charting.SeriesRound;
using Arction.WinForms.Charting.Titles;
using Arction.WinForms.Charting.TypeConverters;

using Key = System.Windows.Input.Key;
using PointFloatRD = Arction.RenderingDefinitions.PointFloat;

namespace Arction.WinForms.Charting.Views.ViewRound
{
    /// <summary>
    /// Base class for Smith -and Polar views.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Base class for Smith -and Polar views.")]
    public abstract class ViewRoundBase : View2D
    {
        #region Fields

        /// <summary>
        /// Zooming level.
        /// </summary>
        internal double m_dZoomScale = 1.0;

        /// <summary>
        /// Zoom center.
        /// </summary>
        protected PointUnitCircle m_pucZoomCenter;

        /// <summary>
        /// Diameter in pixels at zoom scale 1.0, taken from the smaller side of qqfiq by
        /// CalcNaturalDiameterPx, and NaN until first computed. ZoomToLabelsArea divides by it to
        /// get a scale, and CalcRadius multiplies it by the zoom factor.
        /// </summary>
        [NonSerialized] protected float m_fDiameterNaturalPx = Single.NaN;
        /// <summary>
        /// Current graph diameter in pixels, exposed as a float by DiameterPx and truncated to int
        /// by GetChartDiameterAndCenter.
        /// </summary>
        [NonSerialized] internal double m_dDiameterPx;
        /// <summary>
        /// PositionOverGraph compares the squared pixel distance from the graph center against this
        /// value, so it is held as a squared length rather than a radius.
        /// </summary>
        [NonSerialized] protected double m_dOuterRadSq;
        /// <summary>
        /// Halved to give the outer radius of the content mask in GetContentMaskDrawData.
        /// </summary>
        [NonSerialized] internal double m_dContentDiameterPx;
        /// <summary>
        /// Pixels per unit-circle unit: every pixel and unit-circle conversion here multiplies or
        /// divides by it, so a zero value makes the conversions return infinities or NaN.
        /// </summary>
        [NonSerialized] internal float m_fRadiusPx;
        /// <summary>
        /// Pixel position of the unit-circle origin. It starts as NaN until it is derived from the
        /// zoom center, and writes go through SetPolarGraphCenterPx so the content mask is flagged
        /// for rebuild.
        /// </summary>
        [NonSerialized] private PointFloatRD m_pfGraphCenterPx = new PointFloatRD(Single.NaN, Single.NaN);
        /// <summary>
        /// Pointer position where a pan gesture started; each pan move measures its delta from this
        /// point, not from the previous move.
        /// </summary>
        [NonSerialized] internal PointFloatRD m_pfPanStartPx;
        /// <summary>
        /// Graph center captured when the pan started. Each pan step sets the center to this point
        /// plus the total delta since the start, so the steps are absolute and not incremental.
        /// </summary>
        [NonSerialized] internal PointFloatRD m_pfPanStartCenterPx;
        /// <summary>
        /// Turns true once a drag passes the pan threshold. After that smaller movements still pan,
        /// and UpdateCursor shows the pan cursor.
        /// </summary>
        [NonSerialized] private bool m_bPanStarted;
        /// <summary>
        /// Pointer position where a zoom rectangle drag began, set in DeviceButtonDown and used as
        /// the rectangle's first corner.
        /// </summary>
        [NonSerialized] private PointInt m_piZoomStart;
        /// <summary>
        /// Latest pointer position of the zoom rectangle drag, replaced on each move while the drag
        /// is in progress.
        /// </summary>
        [NonSerialized] private PointInt m_piZoomEnd;

        /// <summary>
        /// Manages zooming stack.
        /// </summary>
        [NonSerialized] private Stack<ZoomStackInfo> m_zoomStack = new Stack<ZoomStackInfo>(10);
        /// <summary>
        /// Guards Construct against a second run on the same instance.
        /// </summary>
        private bool m_bConstructed;

        /// <summary>
        /// Chart graphics data.
        /// </summary>
        [NonSerialized]
        internal List<DrawData> m_listDrawData = new List<DrawData>();

        /// <summary>
        /// Series count seen by the last ylogk pass; when the count differs, series draw data is
        /// freed and the legend layout is refreshed.
        /// </summary>
        [NonSerialized] private int m_iSeriesCount;

        /// <summary>
        /// True, if axes have changed since last rendering.
        /// </summary>
        [NonSerialized] private bool m_bAxesDirty = true;

        /// <summary>
        /// Should view changed action be taken.
        /// </summary>
        [NonSerialized] protected bool m_bViewDirty = true;

        /// <summary>
        /// True, if zoom scale has changed since last HandleViewChanged that affects series geometry.
        /// </summary>
        internal bool m_bZoomScaleDirty = true;

        /// <summary>
        /// Set by SetSizingDirty so HandleViewChanged can wait until ApplySizingChanges runs;
        /// HandleViewChanged clears it because its work is then done.
        /// </summary>
        private bool m_bSizingDirty;

        /// <summary>
        /// True, if the content area mask must be recreated.
        /// </summary>
        [NonSerialized] protected bool m_bContentMaskDirty = true;

        /// <summary>
        /// LegendBox.
        /// </summary>
        internal LegendBoxRound m_legendBox;

        /// <summary>
        /// Series title strings delayed for drawing after series.
        /// </summary>
        [NonSerialized] internal List<BatchTextDrawItem> m_listSeriesTitleTexts;

        /// <summary>
        /// Component strings delayed for drawing after series.
        /// </summary>
        [NonSerialized] internal List<BatchTextDrawItem> m_listComponentTexts;

        /// <summary>
        /// Draw data for content area mask.
        /// </summary>
        [NonSerialized]
        private DrawData m_contentMaskDrawData;

        /// <summary>
        /// Series found by the latest snapping.
        /// </summary>
        internal SeriesBaseRound seriesFound;

        #endregion

        #region Abstract members

        /// <summary>
        /// Derived views create their legend box here. Construct calls it from the base
        /// constructor, so an override runs before the derived constructor body.
        /// </summary>
        protected abstract void CreateLegendBox();

        /// <summary>
        /// ZoomToDataBounds passes the result through FixAspectRatio to ZoomToRect, so it is read
        /// in the same coordinates as a dragged zoom rectangle.
        /// </summary>
        protected abstract RectangleXYF GetDataBounds();

        /// <summary>
        /// Returns the point of a series nearest to the given point, with its distance;
        /// SnapToSeriesValues keeps the series with the smallest distance.
        /// </summary>
        internal abstract PointFloatRD FindNearestSeriesPoint(PointFloatRD point, SeriesBaseRound series, out double distance);

        /// <summary>
        /// Same search as FindNearestSeriesPoint, but it returns the two values of the nearest
        /// point instead of its position.
        /// </summary>
        internal abstract void FindNearestSeriesValues(PointFloatRD point, SeriesBaseRound series, out double distance, out double firstValue, out double secondValue);

        /// <summary>
        /// Feeds the legend box hit tests in DeviceButtonClicked and the highlight pass in
        /// UserInteractiveDeviceMoved, which cast the items to ILegendBoxObjectContainer or
        /// DraggableObject.
        /// </summary>
        internal abstract IEnumerator GetSeriesEnumeratorRound();

        /// <summary>
        /// The flag is true in the pointer handlers and false for freeing, attaching and disposing.
        /// </summary>
        internal abstract eexfa<AnnotationRound> GetAnnotationsRound(bool forInteraction = false);

        /// <summary>
        /// Series list used for freeing, attaching, snapping and legend entries; ylogk compares its
        /// Count with m_iSeriesCount.
        /// </summary>
        internal abstract List<SeriesBaseRound> GetSeriesVariables();

        /// <summary>
        /// Event markers, with the same forInteraction convention as annotations. The pointer
        /// handlers enumerate the result directly, so it must not be null there; the freeing and
        /// attaching paths also accept null.
        /// </summary>
        internal abstract IEnumerator<RoundEventMarkerBase> GetEventMarkersRound(bool forInteraction = false);

        /// <summary>
        /// Radius in pixels for a zoom factor; ZoomToLabelsArea divides a pixel offset by it to get
        /// a center in unit-circle values.
        /// </summary>
        protected abstract double CalcRadius(double zoomFactor);

        /// <summary>
        /// Zoom and pan settings. WheelScrolled, Zoom and FreeZoomDrawData return or skip on null,
        /// while the pointer handlers and AdjustZoomRect read it directly and need it non-null.
        /// </summary>
        internal abstract ZoomPanOptionsRound GetZoomPanOptions();

        #endregion

        /// <summary>
        /// Both constructors end in Construct, which may run only once per instance.
        /// </summary>
        internal ViewRoundBase()
            : base()
        {
            Construct();
        }
        
        /// <summary>
        /// Same setup as the parameterless constructor, with the parent passed to the base
        /// constructor first.
        /// </summary>
        internal ViewRoundBase(LightningChart parent)
            : base(parent)
        {
            Construct();
        }
        
        /// <summary>
        /// This method is called by the constructor.
        /// </summary>
        protected virtual void Construct()
        {
            // A second call throws. Running again would add a second RenderingEngineChanged
            // subscription and replace the zoom center without disposing it.
            if (m_bConstructed)
                throw new Exception(eexkz.snhnm(50373));

            // When qqfed's rendering engine changes, OnRenderingEngineChanged calls
            // HandleViewChanged; Dispose and ylogk remove this subscription again.
            if (qqfed != null)
                qqfed.RenderingEngineChanged += OnRenderingEngineChanged;

            // The zoom center starts at the unit-circle origin, and xvryd recognises zoom-center
            // changes by comparing senderProp with this very object.
            m_pucZoomCenter = new PointUnitCircle(0, 0, this);

            // Default values
            Margins = new Padding(0);
            // Default margins: 10 left, 30 top, 10 right, 10 bottom.
            Margins = new Padding(10, 30, 10, 10);

            // Background fill
            InitFillGraph();

            // LegendBox
            CreateLegendBox();

            // Zooming options
            CreateZoomPanOptions();

            // View area in client area coordinates.
            if (qqfed != null)
                okttz(qqfed.dsuza, qqfed.dsuyz);
            else
                okttz(100, 100);

            // Needs qqfiq as set by okttz just above; the smaller of its width and height is the
            // diameter at zoom 1.0.
            m_fDiameterNaturalPx = CalcNaturalDiameterPx();

            // Passing true suppresses the pan and zoom events during construction. Without qqfed
            // the reset is skipped, and the field defaults of scale 1.0 and center (0,0) stand.
            ResetPolarGraphZooming(true);

            // Temporary component text strings
            m_listSeriesTitleTexts = new List<BatchTextDrawItem>(10);
            // Title texts drawn after series are collected in these lists, and the pointer
            // handlers scan them in reverse for hit tests, so both lists exist before any pointer
            // event arrives.
            m_listComponentTexts = new List<BatchTextDrawItem>(10);

            // From here on a further Construct call throws.
            m_bConstructed = true;

            // Virtual hook for the default border; SetMarginBorder also falls back to it when
            // given null.
            CreatetbMarginBorder();
        }

        private void SetMarginBorder(ThinBorder value)
        {
            // The old border is disposed only when a different object replaces it, so setting the
            // current border again keeps it alive.
            if (m_tbMarginBorder != null && (object)m_tbMarginBorder != (object)value)
                m_tbMarginBorder.Dispose();
            
            m_tbMarginBorder = value;
            // A supplied border is attached to this view through ylogk; null is replaced by a
            // fresh default, so the border is not left null after a set.
            if (m_tbMarginBorder != null)
                m_tbMarginBorder.ylogk(this);
            else
                CreatetbMarginBorder();
        }

        /// <summary>
        /// Creates the default border for this view; derived views may override it to supply their
        /// own.
        /// </summary>
        protected virtual void CreatetbMarginBorder()
        {
            m_tbMarginBorder = new ThinBorder(this, false);
        }
        
        /// <summary>
        /// Disposes any previous background fill, then builds a new one from the DefaultColors
        /// background colors with a radial gradient.
        /// </summary>
        private void InitFillGraph()
        {
            // Background fill
            if (m_fillGraph != null)
                m_fillGraph.Dispose();
            
            m_fillGraph = new Fill(this);
            // ChartTools.wxpnd receives the color field and its companion field by reference,
            // together with the default color.
            ChartTools.wxpnd(ref m_fillGraph.m_colorUI, DefaultColors.GraphBackground, ref m_fillGraph.qqfef);
            ChartTools.wxpnd(ref m_fillGraph.m_colorGradientUI, DefaultColors.GraphBackgroundGradient, ref m_fillGraph.qqfej);
            // The gradient runs radially between the two colors set above.
            m_fillGraph.m_enumGradientFillType = GradientFill.Radial;
        }

        /// <summary>
        /// Managed resources are released only when disposing, but the references are cleared in
        /// both cases, and the base class is disposed last.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Draw data is freed first, while the legend box, annotations and lists it touches
                // still exist.
                FreeDrawData();
                // Removing the handler stops qqfed from calling HandleViewChanged on a disposed
                // view.
                if (ExtensionsClass.xcxeb(qqfed, false))
                    qqfed.RenderingEngineChanged -= OnRenderingEngineChanged;
                // Each annotation from GetAnnotationsRound(false) is disposed here.
                foreach (AnnotationRound annotation in GetAnnotationsRound(false))
                    annotation.Dispose();
                if (m_listSeriesTitleTexts != null)
                    ExtensionsClass.xcxdm(m_listSeriesTitleTexts);
                if (m_listComponentTexts != null)
                    ExtensionsClass.xcxdm(m_listComponentTexts);
                if (m_legendBox != null)
                    m_legendBox.Dispose();
                if (m_tbMarginBorder != null)
                    m_tbMarginBorder.Dispose();
                if (m_pucZoomCenter != null)
                    m_pucZoomCenter.Dispose();
                // Releases the contents of the draw list; the list reference itself is dropped
                // below.
                ExtensionsClass.xcxdm(m_listDrawData);
            }
            
            m_tbMarginBorder = null;
            m_listComponentTexts = null;
            m_listSeriesTitleTexts = null;
            m_legendBox = null;
            m_listDrawData = null;
            m_contentMaskDrawData = null;
            m_pucZoomCenter = null;
            
            // The base runs after this view has cleared its own references.
            base.Dispose(disposing);
        }
        
        #region Resource handling
        
        /// <summary>
        /// Set current UI state only.
        /// </summary>
        /// <param name="eState"></param>
        internal void SetUIState(eexep eState)
        {
            // The new state is stored in qqfiu before freeing, because FreeDrawData passes qqfiu
            // on to the annotations.
            qqfiu = eState;
            FreeDrawData();
        }
        
        /// <summary>
        /// Frees memory resources for new data.
        /// Leaves base properties intact.
        /// </summary>
        internal override void FreeDrawData()
        {
            // Frees in this order: markers, zoom rectangle, annotations with the current qqfiu
            // state, legend box, background fill, content mask, draw list, then the base class.
            FreeMarkersDrawData(false);
            FreeZoomDrawData();
            FreeRoundAnnotationsDrawData(qqfiu);
            if (m_legendBox != null)
                m_legendBox.FreeDrawData();

            // Fill
            if (m_fillGraph != null)
                m_fillGraph.laajj();
            
            // Releases the content mask and drops its reference, so the next
            // GetContentMaskDrawData call finds null and rebuilds it instead of returning the
            // released object from its cache.
            ExtensionsClass.xcxec(m_contentMaskDrawData);
            m_contentMaskDrawData = null;
            
            ExtensionsClass.xcxdm(m_listDrawData);
            
            base.FreeDrawData();
        }
        
        /// <summary>
        /// Free markers drawdata.
        /// </summary>
        public virtual void FreeMarkersDrawData(bool creatingDeviceOrDisposing = false)
        {
            // A null enumerator is taken to mean there are no markers.
            IEnumerator<RoundEventMarkerBase> erator = GetEventMarkersRound(false);
            if (erator == null)
                return;

            while (erator.MoveNext())
            {
                // The flag is handed to each marker unchanged.
                erator.Current.FreeDrawData(creatingDeviceOrDisposing);
            }
        }

        /// <summary>
        /// eexep.mpmej is also the state that HandleViewChanged and change bit 1024 use; xvryd
        /// passes eexep.mpmef when it frees a single annotation.
        /// </summary>
        internal void FreeRoundAnnotationsDrawData(eexep bvus = eexep.mpmej)
        {
            eexfa<AnnotationRound> enumerable = GetAnnotationsRound(false);
            if (enumerable != null)
            {
                foreach (AnnotationRound annot in enumerable)
                {
                    annot.FreeDrawData(bvus);
                }
            }
        }

        /// <summary>
        /// Free series drawdata.
        /// </summary>
        internal override void okttu(bool creatingDeviceOrDisposing = false)
        {
            // Frees the draw data of each series so it is rebuilt on the next render; okttz, a
            // series-count change in ylogk and change bits 1 and 1024 in xvryd call it.
            foreach (SeriesBaseRound series in GetSeriesVariables())
            {
                series.FreeDrawData(creatingDeviceOrDisposing);
            }
        }

        /// <summary>
        /// The base step runs first, then uxrwt runs on each series, the same call xvryd makes for
        /// change bits 16 and 64.
        /// </summary>
        internal override void okttx()
        {
            base.okttx();
            foreach (SeriesBaseRound s in GetSeriesVariables())
            {
                s.uxrwt();
            }
        }

        /// <summary>
        /// Null options are tolerated here; both zoom rectangle fills release their resources
        /// before the base method runs.
        /// </summary>
        protected override void FreeZoomDrawData()
        {
            ZoomPanOptionsRound zp = GetZoomPanOptions();
            if (zp != null)
            {
                if (zp.ZoomOutRectFill != null)
                    zp.ZoomOutRectFill.laajj();
                if (zp.ZoomRectFill != null)
                {
                    zp.ZoomRectFill.laajj();
                }
            }
            base.FreeZoomDrawData();
        }
        
        #endregion
        
        #region Tree handling
        
        internal override bool ylogk(IChartNodeInt parent)
        {
            // True only on a first attach, with a non-null parent while qqfed is still null before
            // the base call; such an attach sizes the view and resets zoom.
            bool bNotify = parent != null
                && qqfed == null;

            // Unsubscribes before the base call can replace qqfed, so the handler is not left on
            // the old object.
            if (ExtensionsClass.xcxeb(qqfed, false))
                qqfed.RenderingEngineChanged -= OnRenderingEngineChanged;

            bool ret = base.ylogk(parent);

            // Resubscribes on whatever qqfed holds after the base call.
            if (ExtensionsClass.xcxeb(qqfed, false))
            {
                qqfed.RenderingEngineChanged += OnRenderingEngineChanged;
                if (bNotify)
                {
                    // On a first attach the view is sized from qqfed's dimensions and zoom is
                    // reset without events, the same setup Construct does when qqfed is already
                    // set.
                    okttz(qqfed.dsuza, qqfed.dsuyz);
                    ResetPolarGraphZooming(true);
                }
            }

            {
                // Markers, annotations, the legend box and the series are reattached to this view;
                // ret becomes true if any of them returns true.
                IEnumerator<RoundEventMarkerBase> erator = GetEventMarkersRound(false);
                if (erator != null)
                {
                    while (erator.MoveNext())
                    {
                        if (erator.Current != null)
                            ret |= erator.Current.ylogk(this);
                    }
                }
            }

            {
                eexfa<AnnotationRound> annotationEnumRound = GetAnnotationsRound(false);
                if (annotationEnumRound != null)
                {
                    foreach (AnnotationRound annot in annotationEnumRound)
                    {
                        if (annot != null)
                            ret |= annot.ylogk(this);
                    }
                }
            }

            if (m_legendBox != null)
                ret |= m_legendBox.ylogk(this);

            // When the series count has changed, all series draw data is freed, okttw runs if the
            // legend box is visible, and the new count is stored. Example: going from 2 to 3
            // series runs this once, and the next ylogk with 3 series skips it.
            List<SeriesBaseRound> seriesList = GetSeriesVariables();
            int newSeriesCount = seriesList.Count;
            if (newSeriesCount != m_iSeriesCount)
            {
                okttu(false);
                if (m_legendBox != null && m_legendBox.m_bVisible)
                    okttw();
                m_iSeriesCount = newSeriesCount;
            }

            // Each series is reattached after the count check.
            foreach (SeriesBaseRound sbr in seriesList)
            {
                ret |= sbr.ylogk(this);
            }
            return ret;
        }
        #endregion
        
        #region Internal methods

        /// <summary>
        /// Deserialization runs no constructor or field initializer, so each NonSerialized field is
        /// set back here to its constructor-time value; serialized state such as the zoom scale,
        /// zoom center and legend box is kept.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            m_fDiameterNaturalPx = Single.NaN;
            m_dDiameterPx = 0;
            m_dOuterRadSq = 0;
            m_dContentDiameterPx = 0;
            m_fRadiusPx = 0f;
            m_pfGraphCenterPx = new PointFloatRD(Single.NaN, Single.NaN);
            m_pfPanStartPx = new PointFloatRD();
            m_pfPanStartCenterPx = new PointFloatRD();
            m_bPanStarted = false;
            m_piZoomStart = new PointInt();
            m_piZoomEnd = new PointInt();
            // A new, empty zoom stack: zoom history does not carry across serialization.
            m_zoomStack = new Stack<ZoomStackInfo>(10);

            m_listDrawData = new List<DrawData>();
            m_iSeriesCount = 0;
            m_bAxesDirty = true;

            m_bViewDirty = true;
            m_bContentMaskDirty = true;

            // Temporary component text strings
            m_listSeriesTitleTexts = new List<BatchTextDrawItem>(10);
            m_listComponentTexts = new List<BatchTextDrawItem>(10);

            m_contentMaskDrawData = null;

            // Recomputed from qqfiq after the reset above.
            m_fDiameterNaturalPx = CalcNaturalDiameterPx();
        }
        
        /// <summary>
        /// PolarGraph center point in screen coordinates.
        /// </summary>
        internal PointFloatRD PolarGraphCenterPx 
        {
            get
            {
                return this.m_pfGraphCenterPx;
            }
            // The private setter goes through SetPolarGraphCenterPx, so assignments through the
            // property flag the content mask when the value changes.
            private set
            {
                SetPolarGraphCenterPx(value);
            }
        }
        
        /// <summary>
        /// PolarGraph center point in screen coordinates.
        /// </summary>
        internal void SetPolarGraphCenterPx(PointFloatRD pf)
        {
            // Only a real change flags the content mask, so assigning the same center again keeps
            // the cached mask.
            if (this.m_pfGraphCenterPx != pf)
            {
                this.m_bContentMaskDirty = true;
                this.m_pfGraphCenterPx = pf;
            }
        }
        
        /// <summary>
        /// Copies the new center into the existing zoom-center object and returns true when
        /// applied. It returns false when newCenter is the very same object as the current center
        /// or when BeforePanning cancels; a different object with equal values still goes ahead and
        /// raises the events.
        /// </summary>
        protected virtual bool SetZoomCenter(PointUnitCircle newCenter, bool emitEvents = true)
        {
            // oldCenter is a copy taken before SetValues updates the zoom center, so Panned
            // receives the previous values as OldValue.
            PointUnitCircle oldCenter = new PointUnitCircle(m_pucZoomCenter.X, m_pucZoomCenter.Y);
            // Compared by reference only: passing m_pucZoomCenter itself does nothing.
            if ((object)m_pucZoomCenter == (object)newCenter)
            {
                return false;
            }
            bool proceed = true;
            if (emitEvents)
            {
                // A BeforePanning handler cancels by setting Cancel; the result is negated into
                // proceed.
                proceed = !FireBeforePanningEvent(newCenter);
            }
            if (proceed)
            {
                // The center is changed in place rather than replaced, so references to the same
                // object, like the one xvryd compares against, stay valid.
                m_pucZoomCenter.SetValues(newCenter);
            }
            if (emitEvents && proceed)
            {
                // Panned is raised only when the change was applied and events were asked for.
                FirePannedEvent(oldCenter);
            }
            return proceed;
        }

        /// <summary>
        /// Returns true when the scale changed, and false when the value equals the current scale
        /// or BeforeZooming cancels.
        /// </summary>
        protected bool SetZoomScale(double newZoomScale, bool emitEvents = true)
        {
            if (newZoomScale == m_dZoomScale)
            {
                return false;
            }
            double oldScale = m_dZoomScale;
            bool proceed = true;
            if (emitEvents)
            {
                // BeforeZooming sees the requested scale as a float, before any sign correction.
                proceed = !FireBeforeZoomingEvent((float)newZoomScale);
            }
            if (proceed)
            {
                // A negative scale is stored as its magnitude: -2.0 becomes 2.0.
                if (newZoomScale < 0)
                    newZoomScale = -newZoomScale;
                m_dZoomScale = newZoomScale;
                // Marks series geometry as stale; OnAfterRender clears the flag.
                m_bZoomScaleDirty = true;
            }
            if (emitEvents && proceed)
            {
                // Zoomed receives the previous scale; the new one is read back from ZoomScale.
                FireAfterZoomingEvent((float)oldScale);
            }
            return proceed;
        }
        
        /// <summary>
        /// Converts pseudo screen coordinates to unit circle coordinates.
        /// </summary>
        private PointUnitCircle ConvertToUnitCircleCoords(PointFloatRD pseudoCoords)
        {
            // Inverse of ConvertToPseudoCoords: for a graph-center pixel it returns the zoom
            // center that would place it there. Example: margin center (200,150), radius 100,
            // pixel (180,160) gives (0.2,-0.1), and negating Y yields (0.2,0.1).
            PointFloatRD pfCoord = (m_pfMarginCenter - pseudoCoords) / m_fRadiusPx;
            double x = pfCoord.X;
            double y = -pfCoord.Y;
            return new PointUnitCircle(x, y, (IChartNode)null);
        }
        
        /// <summary>
        /// Places the graph center so that the zoom-center point lands on m_pfMarginCenter: center
        /// = margin center - (x, -y) * radius. Example: margin center (200,150), radius 100 and
        /// zoom center (0.5,0.2) give (150,170), and UCValueToScreen of (0.5,0.2) without the DIP
        /// multipliers then returns (200,150).
        /// </summary>
        private PointFloatRD ConvertToPseudoCoords(PointUnitCircle UCCoords)
        {
            PointFloatRD pfCenter = m_pfMarginCenter;
            PointFloatRD pfUCCoords = new PointFloatRD((float)UCCoords.X, -(float)UCCoords.Y);
            return pfCenter - pfUCCoords * m_fRadiusPx;
        }
        
        #endregion

        /// <summary>
        /// Any rendering engine change recomputes the view geometry and flags the draw data.
        /// </summary>
        private void OnRenderingEngineChanged(RendererDeviceType deviceType, RenderDeviceInfo deviceInfo, LightningChart chart, DateTime time)
        {
            HandleViewChanged();
        }

        /// <summary>
        /// Used as base for sizing calculations.
        /// </summary>
        internal float DiameterPx
        {
            // Float copy of m_dDiameterPx for sizing code.
            get
            {
                return (float)this.m_dDiameterPx;
            }
        }

        /// <summary>
        /// Runs Zoom with qqfed.dsvco raised by one, under the qqfed.dsvbf lock. While dsvco is
        /// non-zero, ZoomRelative, ZoomAbsolute and ZoomToRect skip their closing qqfed.khriz call.
        /// </summary>
        internal void ZoomToScreenRect(int startX, int startY, int stopX, int stopY)
        {
            lock (qqfed.dsvbf)
            {
                qqfed.dsvco++;
            }
            Zoom(startX, startY, stopX, stopY);
            lock (qqfed.dsvbf)
            {
                qqfed.dsvco--;
            }
        }

        /// <summary>
        /// Turns a pixel position and a factor into a new unit-circle center, then multiplies the
        /// zoom scale by the factor through ZoomRelative.
        /// </summary>
        internal void ZoomRelativeAt(PointInt zoomCenterPos, double zoomFactor)
        {
            if (qqfed == null)
            {
                // Not assigned to visible chart.
                return;
            }
            
            // A factor with magnitude below 0.001, zero included, becomes 0.001 so the divisions
            // below stay finite; -0.0005 also becomes 0.001.
            if (Math.Abs(zoomFactor) < 0.001)
            {
                zoomFactor = 0.001;
            }

            // xkyqr is the size divisor for the position math below.
            PointFloatRD viewSize = xkyqr;

            PointFloatRD pfMousePosition = new PointFloatRD(zoomCenterPos.X, zoomCenterPos.Y);
            PointFloatRD pf1 = pfMousePosition / viewSize;
            PointFloatRD pfZoomFactor = viewSize / (float)zoomFactor;
            // pfZoomMask works out to mouse / factor, so the first part of pfDelta is mouse * (1 -
            // 1/factor). Example: mouse (400,300) and factor 2 give (200,150) before the two qqfiq
            // terms, which are also divided by the factor.
            PointFloatRD pfZoomMask = pf1 * pfZoomFactor;
            PointFloatRD pfDelta = pfMousePosition - pfZoomMask + ExtensionsClass.xcxbw(qqfiq) / viewSize * pfZoomFactor + ExtensionsClass.xcxcd(qqfiq) / viewSize * pfZoomFactor / 2f;
            PointUnitCircle newCenter = ScreenToUCValue(pfDelta, false);

            // The converted point becomes the new zoom center for ZoomRelative.
            ZoomRelative(newCenter, zoomFactor);
        }

        /// <summary>
        /// Sets the new center and multiplies the current scale by zoomFactor; HandleViewChanged
        /// runs only if either setter reports a change. Example: scale 1.5 and factor 1.24 give
        /// 1.86.
        /// </summary>
        private void ZoomRelative(PointUnitCircle newCenter, double zoomFactor)
        {
            bool didSomething = false;
            if ((object)m_pucZoomCenter != (object)newCenter || zoomFactor != m_dZoomScale)
            {
                // dsvco stays raised while both setters and HandleViewChanged run.
                lock (qqfed.dsvbf)
                {
                    qqfed.dsvco++;
                }
                didSomething |= SetZoomCenter(newCenter);
                didSomething |= SetZoomScale(m_dZoomScale * zoomFactor);
                if (didSomething)
                {
                    HandleViewChanged();
                }
                lock (qqfed.dsvbf)
                {
                    qqfed.dsvco--;
                }
            }
            // Once the counter is back at zero, a dirty view calls qqfed.khriz; the call is
            // skipped while an outer caller holds the counter above zero.
            if (qqfed.dsvco == 0 && m_bViewDirty)
            {
                qqfed.khriz();
            }
        }

        /// <summary>
        /// Uses the same center math as ZoomRelativeAt, but the factor becomes the new zoom scale
        /// instead of multiplying it.
        /// </summary>
        internal void ZoomAbsoluteAt(PointInt zoomCenterPos, double zoomFactor)
        {
            if (qqfed == null)
            {
                // Not assigned to visible chart.
                return;
            }

            // Same 0.001 floor as in ZoomRelativeAt.
            if (Math.Abs(zoomFactor) < 0.001)
            {
                zoomFactor = 0.001;
            }

            PointFloatRD viewSize = xkyqr;

            PointFloatRD pfMousePosition = new PointFloatRD(zoomCenterPos.X, zoomCenterPos.Y);
            PointFloatRD pf1 = pfMousePosition / viewSize;
            PointFloatRD pfZoomFactor = viewSize / (float)zoomFactor;
            PointFloatRD pfZoomMask = pf1 * pfZoomFactor;
            PointFloatRD pfDelta = pfMousePosition - pfZoomMask + ExtensionsClass.xcxbw(qqfiq) / viewSize * pfZoomFactor + ExtensionsClass.xcxcd(qqfiq) / viewSize * pfZoomFactor / 2f;
            PointUnitCircle newCenter = ScreenToUCValue(pfDelta, false);

            ZoomAbsolute(newCenter, zoomFactor);
        }

        /// <summary>
        /// Same counter handling as ZoomRelative, except the scale is set to zoomFactor directly: a
        /// factor of 2 gives scale 2 whatever the previous scale was.
        /// </summary>
        private void ZoomAbsolute(PointUnitCircle newCenter, double zoomFactor)
        {
            bool didSomething = false;
            if ((object)m_pucZoomCenter != (object)newCenter || zoomFactor != m_dZoomScale)
            {
                lock (qqfed.dsvbf)
                {
                    qqfed.dsvco++;
                }
                didSomething |= SetZoomCenter(newCenter);
                didSomething |= SetZoomScale(zoomFactor);
                if (didSomething)
                {
                    HandleViewChanged();
                }
                lock (qqfed.dsvbf)
                {
                    qqfed.dsvco--;
                }
            }
            if (qqfed.dsvco == 0 && m_bViewDirty)
            {
                qqfed.khriz();
            }
        }

        /// <summary>
        /// Zooms so a pixel rectangle fills the view width: new scale = |view width * current scale
        /// / rect width|. Example: view width 800, scale 1, rect width 200 give scale 4, and the
        /// same drag at scale 4 gives 16.
        /// </summary>
        internal void ZoomToRect(RectangleXYF zoomRect)
        {
            bool didSomething = false;
            // MathRoutines.sdayt gets the rectangle by reference, and the rest of the method reads
            // the rectangle as it leaves that call.
            MathRoutines.sdayt(ref zoomRect);

            PointFloatRD viewSize = xkyqr;

            PointFloatRD pfRectSize = ExtensionsClass.xcxce(zoomRect);
            // New center pixel = rectangle origin plus two qqfiq terms scaled by rect size / view
            // size; it is then turned into unit-circle values.
            PointFloatRD pfDelta = ExtensionsClass.xcxca(zoomRect) + ExtensionsClass.xcxbw(qqfiq) / viewSize * pfRectSize + ExtensionsClass.xcxcd(qqfiq) / viewSize * pfRectSize / 2f;
            PointUnitCircle newCenter = ScreenToUCValue(pfDelta, false);

            qqfed.khrir();
            // The single | makes both setters run even when the first reports no change; both run
            // between qqfed.khrir and qqfed.khris(true).
            didSomething = didSomething | 
                SetZoomCenter(newCenter) | 
                SetZoomScale((float)System.Math.Abs(viewSize.X * m_dZoomScale / zoomRect.Width));
            qqfed.khris(true);
            
            if (didSomething)
            {
                HandleViewChanged();
            }

            if (qqfed.dsvco == 0 && m_bViewDirty)
            {
                qqfed.khriz();
            }
        }
        
        /// <summary>
        /// Update center dependent.
        /// </summary>
        protected virtual void ZoomCenterChanged()
        {
            // Recomputes the graph-center pixel from the zoom center; xvryd calls it after
            // HandleViewChanged when the zoom-center object reports a change.
            if (m_pucZoomCenter != null)
            {
                PolarGraphCenterPx = ConvertToPseudoCoords(m_pucZoomCenter);
            }
        }
                
        /// <summary>
        /// Reset zoom center and zoom scale.
        /// </summary>
        private bool ResetPolarGraphZooming(bool calledFromCtor = false)
        {
            // Without qqfed nothing is reset and false is returned.
            if (qqfed == null)
            {
                return false;
            }

            bool didSomething = false;

            // The temporary origin point is disposed once SetZoomCenter has copied its values.
            using (PointUnitCircle zero = new PointUnitCircle(0, 0, (IChartNode)null))
            {
                // Events are suppressed only for the calls from Construct and from a first attach;
                // ZoomToFit with DefaultSettings raises them.
                didSomething |= SetZoomCenter(zero, !calledFromCtor);
            }
            // Returns true if the center or the scale changed; ZoomToFit decides on
            // HandleViewChanged from this.
            didSomething |= SetZoomScale(1.0, !calledFromCtor);
            return didSomething;
        }
        
        /// <summary>
        /// After the base step, the natural diameter and graph center follow the new margin area,
        /// and HandleViewChanged then flags the view for redraw.
        /// </summary>
        protected override void CalcMarginEffects()
        {
            // Call base class
            base.CalcMarginEffects();
            
            // Update properties.
            m_fDiameterNaturalPx = CalcNaturalDiameterPx();

            // Null once the view is disposed.
            if (m_pucZoomCenter != null)
            {
                PolarGraphCenterPx = ConvertToPseudoCoords(m_pucZoomCenter);
            }
            HandleViewChanged();
        }
        
        /// <summary>
        /// Return diameter in pixels, when the zoom factor is 1.0.
        /// </summary>
        private float CalcNaturalDiameterPx()
        {
            // The smaller side bounds the largest circle: a 600x400 area gives 400.
            RectangleRD rect = qqfiq;
            float ret = Math.Min(rect.Width, rect.Height);
            return ret;
        }

        /// <summary>
        /// Converts screen coordinates to UC coordinates.
        /// </summary>
        /// <param name="screenCoords"></param>
        /// <param name="useDip"></param>
        public void CoordsToUCValue(ref PointFloat screenCoords, bool useDip = true)
        {
            // Requires qqfed, whose dsvbr and dsvbs multipliers scale the input when useDip is
            // true.
            if (qqfed == null)
            {
                throw new ArgumentException(eexkz.snhnm(50404));
            }
            PointFloatRD pcn = PolarGraphCenterPx;
            double Radius = this.m_fRadiusPx;
            // Subtracts the graph center and divides by the radius, negating Y so up on screen is
            // positive. Example: center (150,170), radius 100, pixel (250,120) without the
            // multipliers gives (1.0,0.5).
            screenCoords.X = (float)((screenCoords.X * (useDip ? qqfed.dsvbr : 1) - pcn.X) / Radius);
            screenCoords.Y = (float)((screenCoords.Y * (useDip ? qqfed.dsvbs : 1) - pcn.Y) / -Radius);
        }

        /// <summary>
        /// Same arithmetic as CoordsToUCValue, on the rendering-definitions point type.
        /// </summary>
        internal void ScreenToUCValue(ref PointFloatRD screenCoords, bool useDip = true)
        {
            if (qqfed == null)
            {
                throw new ArgumentException(eexkz.snhnm(50235));
            }
            PointFloatRD pcn = PolarGraphCenterPx;
            double Radius = this.m_fRadiusPx;
            screenCoords.X = (float)((screenCoords.X * (useDip ? qqfed.dsvbr : 1) - pcn.X) / Radius);
            screenCoords.Y = (float)((screenCoords.Y * (useDip ? qqfed.dsvbs : 1) - pcn.Y) / -Radius);
        }

        /// <summary>
        /// Returns the converted point as a PointUnitCircle with no parent node.
        /// </summary>
        public PointUnitCircle CoordsToUCValue(PointFloat screenCoords, bool useDip = true)
        {
            CoordsToUCValue(ref screenCoords, useDip);
            return new PointUnitCircle(screenCoords.X, screenCoords.Y, (IChartNode)null);
        }

        internal PointUnitCircle ScreenToUCValue(PointFloatRD screenCoords, bool useDip = true)
        {
            this.ScreenToUCValue(ref screenCoords, useDip);
            return new PointUnitCircle(screenCoords.X, screenCoords.Y, (IChartNode)null);
        }

        /// <summary>
        /// Converts unit circle coordinates to screen coordinates.
        /// </summary>
        /// <param name="coords"></param>
        /// <param name="useDip"></param>
        public void UCValueToCoord(ref PointFloat coords, bool useDip = true)
        {
            // Inverse of CoordsToUCValue: scales by the radius, divides by the dsvbr and dsvbs
            // multipliers when useDip is true, adds the center and flips Y. Example: center
            // (150,170), radius 100 and (1.0,0.5) give (250,120).
            PointFloatRD pcn = PolarGraphCenterPx;
            double Radius = this.m_fRadiusPx;
            coords.X = (float)((coords.X * Radius / (useDip ? qqfed.dsvbr : 1) + pcn.X));
            coords.Y = (float)(-(coords.Y * Radius / (useDip ? qqfed.dsvbs : 1) - pcn.Y));
        }

        /// <summary>
        /// Same arithmetic as UCValueToCoord, on the rendering-definitions point type.
        /// </summary>
        internal void UCValueToScreen(ref PointFloatRD coords, bool useDip = true)
        {
            PointFloatRD pcn = PolarGraphCenterPx;
            double Radius = this.m_fRadiusPx;
            coords.X = (float)((coords.X * Radius / (useDip ? qqfed.dsvbr : 1) + pcn.X));
            coords.Y = (float)(-(coords.Y * Radius / (useDip ? qqfed.dsvbs : 1) - pcn.Y));
        }

        public PointFloat UCValueToCoord(PointFloat ucValue, bool useDip = true)
        {
            this.UCValueToCoord(ref ucValue, useDip);
            return ucValue;
        }

        internal PointFloatRD UCValueToScreen(PointFloatRD ucValue, bool useDip = true)
        {
            this.UCValueToScreen(ref ucValue, useDip);
            return ucValue;
        }

        /// <summary>
        /// Converts unit circle coordinates to screen coordinates.
        /// </summary>
        public PointFloat UCValueToCoord(PointUnitCircle ucValue, bool useDip = true)
        {
            // The unit-circle values are narrowed to float before conversion.
            var pointCoords = new PointFloat((float)ucValue.X, (float)ucValue.Y);
            UCValueToCoord(ref pointCoords, useDip);
            return pointCoords;
        }

        /// <summary>
        /// Reacts to change notifications from children by freeing only the draw data they affect,
        /// then passes the notification up with this view as sender. The changesMask bits are
        /// tested one by one, and several branches can run for a single notification.
        /// </summary>
        internal override void xvryd(object sender, object senderProp, uint changesMask, string propName)
        {
            // A change of the zoom-center object itself recomputes the geometry and the graph
            // center.
            if (senderProp == (object)m_pucZoomCenter)
            {
                HandleViewChanged();
                ZoomCenterChanged();
            }
            else if (sender is SeriesBaseRound)
            {
                // For a series, a title change or bit 32 frees that series' draw data, and so does
                // bit 2.
                if (senderProp is RoundSeriesTitle || (changesMask & 32u) == 32u)
                {
                    ((SeriesBaseRound)sender).FreeDrawData(false);
                }
                else if ((changesMask & 2u) == 2u)
                {
                    ((SeriesBaseRound)sender).FreeDrawData(false);
                }
            }
            else if (sender is AxisRoundBase)
            {
                // Any axis notification flags axes as dirty until OnBeforeRender. With bit 128,
                // the axis and each annotation or series linked to it through qqffn or qqffo also
                // drop their draw data.
                m_bAxesDirty = true;
                if ((changesMask & 128u) == 128u)
                {
                    (sender as AxisRoundBase).FreeDrawData();
                    foreach (AnnotationRound annotation in GetAnnotationsRound(false))
                    {
                        if ((object)annotation.qqffn == sender || (object)annotation.qqffo == sender)
                            annotation.FreeDrawData(eexep.mpmef);
                    }
                    foreach (SeriesBaseRound series in GetSeriesVariables())
                    {
                        if ((object)series.qqffn == sender || (object)series.qqffo == sender)
                            series.FreeDrawData(false);
                    }
                }
            }

            // For an annotation, bit 8192 is passed to okttn with the property name, and any other
            // change frees that annotation's draw data.
            if (sender is AnnotationRound)
            {
                AnnotationRound ann = (AnnotationRound)sender;
                if ((changesMask & 8192u) == 8192u)
                {
                    okttn(ann, propName, this);
                }
                else
                {
                    ann.FreeDrawData(eexep.mpmef);
                }
            }

            // Bit 1024 is the widest reset: okttw, all series, all annotations and okttt. Bit 1
            // alone does okttw and the series part.
            if ((changesMask & 1024u) == 1024u)
            {
                okttw();
                okttu(false);
                FreeRoundAnnotationsDrawData(eexep.mpmej);
                okttt();
            }
            else if ((changesMask & 1u) == 1u)
            {
                okttw();
                okttu(false);
            }

            // An axis title change counts as bit 16 from here on, in the mask passed upward too.
            if (senderProp is RoundAxisTitle)
            {
                changesMask |= 16u;
            }

            // Bit 16 or bit 64 makes each series run uxrwt.
            if ((changesMask & 16u) == 16u || (changesMask & 64u) == 64u)
            {
                foreach (SeriesBaseRound series in GetSeriesVariables())
                {
                    series.uxrwt();
                }
            }

            // A derived view can make every notification call okttw by overriding
            // RequiresLayoutUpdate; the base returns false.
            if (RequiresLayoutUpdate())
            {
                okttw();
            }

            // Call view base changed notifier for bubbling.
            base.xvryd(this, senderProp, changesMask, propName);
        }

        /// <summary>
        /// Shared follow-up to zoom, pan, resize and engine changes: annotation and marker draw
        /// data is freed, the graph center recomputed, the view and content mask flagged, and
        /// pending sizing work cleared because this call is that work.
        /// </summary>
        protected virtual void HandleViewChanged()
        {
            FreeRoundAnnotationsDrawData(eexep.mpmej);
            FreeMarkersDrawData(false);

            if (m_pucZoomCenter != null)
                PolarGraphCenterPx = ConvertToPseudoCoords(m_pucZoomCenter);
            m_bViewDirty = true;
            m_bSizingDirty = false;
            m_bContentMaskDirty = true;
        }

        /// <summary>
        /// Before the base resizes, okttt runs and series draw data is freed, so series are rebuilt
        /// at the new size.
        /// </summary>
        internal override void okttz(int width, int height)
        {
            okttt();
            okttu(false);

            base.okttz(width, height);
        }

        /// <summary>
        /// Without qqfec every position counts as over the graph. Otherwise the squared distance to
        /// the graph center must be strictly below m_dOuterRadSq: with 10000 there, a point 60 px
        /// right of and 80 px below the center gives 10000 and is not over the graph.
        /// </summary>
        protected override bool PositionOverGraph(CoordXY coord)
        {
            if (qqfec == null)
                return true;

            PointFloatRD pt = new PointFloatRD((float)coord.X, (float)coord.Y);
            double sqrDist = m_dOuterRadSq;
            return pt.DistanceCbSquareTo(PolarGraphCenterPx) < sqrDist;
        }

        /// <summary>
        /// Offers a press to components front to back and stops at the first that takes it. If none
        /// does, a button mapped to Zoom starts a rectangle drag and one mapped to Pan starts a
        /// pending pan; true means something took the press.
        /// </summary>
        protected override bool DeviceButtonDown(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            if (qqfed == null)
                return false;

            base.DeviceButtonDown(eventArguments, eventType, chart);

            // Pass the event to title if the mouse is not over over chart
            bool bIsOutsideGraphArea = !m_bUserInteractiveDeviceIsOverGraph;

            // 1. handle title
            if (qqfed.m_title != null && qqfed.m_title.m_bVisible && qqfed.m_title.m_bUserInteraction)
            {
                if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, qqfed.m_title))
                {
                    return true;
                }
            }

            // 2. Horizontal scroll bars
            if (HandleHorizontalScrollBarsDeviceButtonDown(eventArguments, eventType, bIsOutsideGraphArea))
            {
                return true;
            }

            // 3. Vertical scroll bars
            if (HandleVerticalScrollBarsDeviceButtonDown(eventArguments, eventType, bIsOutsideGraphArea))
            {
                return true;
            }

            // Pointer position from qqfed.dsvax, truncated to whole pixels for the hit tests
            // below.
            Double2 mousePos = qqfed.dsvax;
            int mouseX = (int)mousePos.X;
            int mouseY = (int)mousePos.Y;

            // 4. Legendbox
            if (m_legendBox != null && m_legendBox.m_bVisible && m_legendBox.m_bUserInteraction)
            {
                // First check series and checkboxes if exists
                if (mouseX >= m_legendBox.qqfhf.X && mouseX <= m_legendBox.qqfhf.Right && mouseY >= m_legendBox.qqfhf.Y && mouseY <= m_legendBox.qqfhf.Bottom)
                {
                    var lsbs = GetSeriesVariables();
                    // The legend box's qqfhj and qqfhk are cleared before the entry hit tests,
                    // which may set them.
                    m_legendBox.qqfhj = null;
                    m_legendBox.qqfhk = null;
                    // With checkboxes shown jwtma tests each entry; without them jwtmb does,
                    // unless m_bMoveFromSeriesTitle is set. The first hit ends the press handling.
                    if (m_legendBox.m_bShowCheckboxes)
                    {
                        foreach (SeriesBaseRound sbr in lsbs)
                        {
                            if (((LegendBoxObject)sbr).jwtma(mouseX, mouseY, m_legendBox, this))
                                return true;
                        }
                    }
                    else if (!m_legendBox.m_bMoveFromSeriesTitle)
                    {
                        foreach (SeriesBaseRound sbr in lsbs)
                        {
                            if (((LegendBoxObject)sbr).jwtmb(mouseX, mouseY, m_legendBox, this))
                                return true;
                        }
                    }
                }

                // Then check legendbox and scrollbar
                if (HandleDeviceButtonDownOnLegendBoxScrollBars(m_legendBox, eventArguments, eventType, bIsOutsideGraphArea))
                {
                    return true;
                }

                if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, m_legendBox))
                {
                    return true;
                }
            }

            // 5. annotations
            foreach (AnnotationRound annotation in GetAnnotationsRound(true))
            {
                // GetAnnotationsRound(true) gives the interaction order, and the first annotation
                // that handles the press wins.
                if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, annotation))
                {
                    // Return if we have handled the event
                    return true;
                }
            }

            // 6. Temporary extra component text (not yet drawn series titles only)
            if (0 < m_listSeriesTitleTexts.Count)
            {
                // Scan the component texts backwards by z coord (later drawn objects first)
                for (int i = m_listSeriesTitleTexts.Count - 1; 0 <= i; --i)
                {
                    // Only entries whose m_objectRelated is a TitleBase take part.
                    if (m_listSeriesTitleTexts[i].m_objectRelated is TitleBase)
                    {
                        TitleBase ca = m_listSeriesTitleTexts[i].m_objectRelated as TitleBase;
                        if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, ca))
                        {
                            return true;
                        }
                    }
                }
            }

            // 7. Temporary extra component text (always more front-sided than series titles)
            if (0 < m_listComponentTexts.Count)
            {
                // Scan the component texts backwards by z coord (later drawn objects first)
                for (int i = m_listComponentTexts.Count - 1; 0 <= i; --i)
                {
                    // Only entries with an m_titleRelated object take part, scanned from the last
                    // drawn.
                    if ((object)m_listComponentTexts[i].m_titleRelated != null)
                    {
                        if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, m_listComponentTexts[i].m_titleRelated as TitleBase))
                        {
                            return true;
                        }
                    }
                }
            }

            // 8. Handle Event markers;
            IEnumerator<RoundEventMarkerBase> eventMarkers = GetEventMarkersRound(true);
            // The first marker that handles the press wins.
            while (eventMarkers.MoveNext())
            {
                if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, eventMarkers.Current))
                {
                    return true;
                }
            }

            // 9. axis
            if (DeviceButtonDownCheck(ObjectType.Axis, eventArguments, bIsOutsideGraphArea))
            {
                // From here on the hit tests go through DeviceButtonDownCheck in the order axis,
                // sectors with front false, series, sectors with front true.
                return true;
            }

            // 10. Axis sectors
            if (DeviceButtonDownCheck(ObjectType.Sectors, eventArguments, bIsOutsideGraphArea, false))
            {
                return true;
            }

            // 11. series
            if (DeviceButtonDownCheck(ObjectType.Series, eventArguments, bIsOutsideGraphArea))
            {
                return true;
            }

            // 12. Axis sectors
            if (DeviceButtonDownCheck(ObjectType.Sectors, eventArguments, bIsOutsideGraphArea))
            {
                return true;
            }

            // 13. Now other mouse button actions
            bool bLeftButtonPressed = false;
            bool bMiddleButtonPressed = false;
            bool bRightButtonPressed = false;
            {
                // Each button is read separately, so any pressed button can match the action
                // mapped to it.
                bLeftButtonPressed = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Primary);
                bMiddleButtonPressed = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Tertiary);
                bRightButtonPressed = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Secondary);
            }
            // 14. Zoom.
            ZoomPanOptionsRound zpo = GetZoomPanOptions();
            // A pressed button mapped to Zoom starts rectangle zooming, unless the qqfed.dsvgd
            // annotation takes the press first.
            if ((zpo.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction.Zoom && bLeftButtonPressed) || (zpo.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction.Zoom && bMiddleButtonPressed) ||
                (zpo.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction.Zoom && bRightButtonPressed))
            {
                // Clears the object held in qqfiv.qftdl.
                qqfiv.qftdl = null;
                bool doMouseRectangleZoom = true;
                if (qqfed.dsvgd != null)
                {
                    AnnotationXY ann = qqfed.dsvgd;
                    // The dsvgd annotation is interactive only for this one hit test; afterwards
                    // it is made non-interactive again with qqfeu false and qqgxd reset.
                    ann.m_bUserInteraction = true;
                    if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, qqfed.dsvgd))
                    {
                        doMouseRectangleZoom = false;
                    }
                    ann.m_bUserInteraction = false;
                    ann.qqfeu = false;
                    ann.qqgxd = AnnotationBase.hgniw.shspl;
                }
                if (doMouseRectangleZoom)
                {
                    // Records the drag start. The ramsh value mphmu is the state
                    // UserInteractiveDeviceMoved and DeviceButtonUp check for the zoom rectangle.
                    m_piZoomStart = new PointInt(mouseX, mouseY);
                    SetChartCursor(MouseCursors.Cross);
                    ramsh = View2D.ikwcy.mphmu;
                }
                // Both zoom rectangle shapes start empty, and the move handler fills one of them.
                qqfik = RectangleRD.Empty;
                qqfil = RectangleRD.Empty;
                return true;
            }

            // 15. Pan start.
            if ((zpo.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction.Pan && bLeftButtonPressed) || (zpo.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction.Pan && bMiddleButtonPressed) ||
                (zpo.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction.Pan && bRightButtonPressed))
            {
                // Drag starts when the mouse is moved far enough.
                qqfiv.qftdl = null;
                // Pan start position. The start center is captured only when qqfed.khroj() differs
                // from LightningChart.m_KeyDebugZoom; otherwise the previous start center is kept.
                m_pfPanStartPx = new PointFloatRD(mouseX, mouseY);
                if (qqfed.khroj() != LightningChart.m_KeyDebugZoom)
                {
                    m_pfPanStartCenterPx = m_pfGraphCenterPx;
                }
                // The ramsh value mphmy marks a pending pan, which only starts moving once
                // UserInteractiveDeviceMoved sees the threshold passed.
                ramsh = View2D.ikwcy.mphmy;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Hook for derived views; returning true ends DeviceButtonDown. The base always returns
        /// false.
        /// </summary>
        protected virtual bool DeviceButtonDownCheck(ObjectType type, UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, bool front = true)
        {
            return false;
        }

        /// <summary>
        /// Unlike the press, the release reaches each component category in turn so each can end
        /// its own interaction, with bMousedObjectFirst and bExit passed along by reference. Only a
        /// legend box entry hit returns early, and an active zoom rectangle drag is applied at the
        /// end.
        /// </summary>
        protected override bool DeviceButtonUp(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            if (qqfec == null)
                return false;

            base.DeviceButtonUp(eventArguments, eventType, chart);

            // Pass the event to title if the mouse is not over over chart
            bool bIsOutsideGraphArea = !m_bUserInteractiveDeviceIsOverGraph;

            // bMousedObjectFirst stays true until the first component reports a hit; the axis
            // handling below sets later hits back to idle.
            bool bMousedObjectFirst = true;
            bool bExit = false;

            // 1. Handle Titles.
            if (qqfed.m_title.m_bVisible && qqfed.m_title.m_bUserInteraction)
            {
                HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, qqfed.m_title);
            }

            // 2. Horizontal scroll bars
            {
                HandleHorizontalScrollBarsDeviceButtonUp(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit);
            }

            // 3. Vertical scroll bars
            {
                HandleVerticalScrollBarsDeviceButtonUp(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit);
            }

            // 4. legendbox
            Double2 mousePos = qqfed.dsvax;
            int mouseX = (int)mousePos.X;
            int mouseY = (int)mousePos.Y;
            if (m_legendBox != null && m_legendBox.m_bVisible)
            {
                m_legendBox.qqfhj = null;
                m_legendBox.qqfhk = null;
                // A checkbox hit through jwtmc flips the series' visibility only when the hit set
                // qqfhj, and frees that series' draw data in either case.
                if (m_legendBox.m_bShowCheckboxes)
                {
                    foreach (SeriesBaseRound sbr in GetSeriesVariables())
                    {
                        if (((LegendBoxObject)sbr).jwtmc(mouseX, mouseY, m_legendBox, this))
                        {
                            if (m_legendBox.qqfhj != null)
                                sbr.m_bVisible = !sbr.m_bVisible;
                            sbr.FreeDrawData(false);
                            return true;
                        }
                    }
                }
                else if (!m_legendBox.m_bMoveFromSeriesTitle)
                {
                    // Without checkboxes, jwtmd tests the entries unless m_bMoveFromSeriesTitle is
                    // set.
                    foreach (SeriesBaseRound sbr in GetSeriesVariables())
                    {
                        if (((LegendBoxObject)sbr).jwtmd(mouseX, mouseY, m_legendBox, this))
                        {
                            return true;
                        }
                    }
                }

                // Then check legendbox and scrollbar
                {
                    HandleDeviceButtonUpOnLegendBoxScrollBars(m_legendBox, eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit);
                }
                {
                    HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, m_legendBox);
                }
            }

            // 5. annotations
            foreach (AnnotationRound ann in GetAnnotationsRound(true))
            {
                HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, ann);
            }

            // 6. Other components
            for (int i = m_listSeriesTitleTexts.Count - 1; 0 <= i; --i)
            {
                if (m_listSeriesTitleTexts[i].m_objectRelated is TitleBase)
                {
                    TitleBase tb = m_listSeriesTitleTexts[i].m_objectRelated as TitleBase;
                    HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, tb);
                }
            }
            if (0 < m_listComponentTexts.Count)
            {
                // Scan the component texts backwards by z coord (later drawn objects first)
                for (int i = m_listComponentTexts.Count - 1; 0 <= i; --i)
                {
                    if ((object)m_listComponentTexts[i].m_titleRelated != null)
                    {
                        UserInteractiveObject tbBase = m_listComponentTexts[i].m_titleRelated as TitleBase;
                        HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, tbBase);
                    }
                }
            }

            // 7. Handle Event markers.
            IEnumerator<RoundEventMarkerBase> eventMarkers = GetEventMarkersRound(true);
            while (eventMarkers.MoveNext())
            {
                HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, eventMarkers.Current);
            }

            // 8. Axis
            DeviceButtonUpCheck(ObjectType.Axis, eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit);

            // 9. Axis sectors
            DeviceButtonUpCheck(ObjectType.Sectors, eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit);

            // 10. Series.
            DeviceButtonUpCheck(ObjectType.Series, eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit);

            // 11. Axis sectors
            DeviceButtonUpCheck(ObjectType.Sectors, eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, false);

            // 12. Now other mouse actions:
            if (ramsh == default(View2D.ikwcy))
            {
                // With no drag state, only the pan flag is cleared.
                m_bPanStarted = false;
            }
            else if (ramsh == View2D.ikwcy.mphmu)
            {
                // Mouse drag ended.
                ZoomPanOptionsRound zpo = GetZoomPanOptions();
                // When any button is mapped to Zoom, the rectangle from the recorded start to the
                // release point is applied through ZoomToScreenRect, and the object in qqfiv.qftdl
                // is set to idle.
                if (zpo.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction.Zoom || zpo.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction.Zoom || zpo.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction.Zoom)
                {
                    ZoomToScreenRect(m_piZoomStart.X, m_piZoomStart.Y, mouseX, mouseY);
                    // Mouse drag was used for zooming
                    ViewBase.SetInteractiveObjectToIdle(qqfiv.qftdl as UserInteractiveObject);
                    bExit = true;
                }
                // The drag state ends as mphms with both zoom rectangle shapes cleared.
                qqfik = RectangleRD.Empty;
                qqfil = RectangleRD.Empty;
                ramsh = View2D.ikwcy.mphms;
            }
            else if (ramsh == View2D.ikwcy.mphmy)
            {
                // Graph dragged action - discard.
                ramsh = View2D.ikwcy.mphms;
            }

            return bExit;
        }

        /// <summary>
        /// Zooms around the pointer: factor = 1 + m_dZoomFactor * Delta / 1000 for positive Delta,
        /// capped at 8, and 1 - m_dZoomFactor * |Delta| / 1000 for negative Delta, floored at 0.2.
        /// Example: m_dZoomFactor 2 with Delta 120 gives 1.24, Delta -120 gives 0.76, and Delta
        /// -600 would give -0.2 and is raised to 0.2.
        /// </summary>
        public override bool WheelScrolled(UserInteractiveDeviceEventArgs eventArguments, LightningChart chart)
        {
            ZoomPanOptionsRound zpo = GetZoomPanOptions(); 
            if (qqfed == null || zpo == null)
                return false;

            base.WheelScrolled(eventArguments, chart);

            // Requires wheel zooming enabled, qqfed.dsuzt null and a non-zero Delta.
            if (zpo.m_mouseWheelZooming && qqfed.dsuzt == null && eventArguments.Delta != 0)
            {
                // Mouse is over the chart
                PointInt pos = ExtensionsClass.xcxfp(new Double2(eventArguments.Position.X, eventArguments.Position.Y), eexen.hdtct);
                if (eventArguments.Delta > 0)
                {
                    double factor = 1 + zpo.m_dZoomFactor * eventArguments.Delta / 1000.0;
                    if (factor > 8.0)
                    {
                        factor = 8.0;
                    }
                    ZoomRelativeAt(pos, factor);
                    ramsh = View2D.ikwcy.mphms;
                    // After either wheel direction, each series from qqfed.m_viewPolar.ebkep()
                    // runs krvia.
                    foreach (SeriesBasePolar series in qqfed.m_viewPolar.ebkep())
                    {
                        series.krvia();
                    }
                    return true;
                }
                else if (eventArguments.Delta < 0)
                {
                    double factor = 1 - zpo.m_dZoomFactor * (-eventArguments.Delta) / 1000.0;
                    if (factor < 0.2)
                    {
                        factor = 0.2;
                    }
                    ZoomRelativeAt(pos, factor);
                    ramsh = View2D.ikwcy.mphms;
                    foreach (SeriesBasePolar series in qqfed.m_viewPolar.ebkep())
                    {
                        series.krvia();
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Hook for derived views, called for axes, sectors and series on release; empty here.
        /// </summary>
        protected virtual void DeviceButtonUpCheck(ObjectType type, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, ref bool interactedObjectFirst, ref bool bExit, bool front = true)
        {
        }

        /// <summary>
        /// Polar axes get their own release handling here; every other item goes to the base
        /// method.
        /// </summary>
        protected override void HandleDeviceButtonUpAction(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, ref bool bMousedObjectFirst, ref bool bExit, UserInteractiveObject item)
        {
            if (item is AxisPolarBase)
            {
                // bExit turns true when this axis is the object in qqfiv.qftdl, even if the
                // pointer has moved elsewhere.
                bExit |= qqfiv.qftdl == (object)item;
                AxisPolarBase axis = item as AxisPolarBase;
                // First pass position to axis.
                if (axis.vubia(eventArguments, eventType, eexej.kgptj, false, bIsOutsideGraphArea, false)
                    && axis.m_mouseOverState != UserInteractiveObject.InteractionState.IdleOutOfRange)
                {
                    // A hit that is not the first of this release is set back to idle; the first
                    // hit clears bMousedObjectFirst, sets bExit and takes qqfiv.qftdl if it is
                    // empty.
                    if (!bMousedObjectFirst)
                        ViewBase.SetInteractiveObjectToIdle(axis);
                    bMousedObjectFirst = false;
                    bExit = true;
                    if (qqfiv.qftdl == null)
                        qqfiv.qftdl = item;
                }
            }
            else
            {
                base.HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, item);
            }
        }

        /// <summary>
        /// Follows the press order, but each component gets the click through vubia and counts as
        /// hit when its state is not IdleOutOfRange; the hit component goes into qqfiv.qftdl and
        /// ends the search.
        /// </summary>
        protected override bool DeviceButtonClicked(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            // UserDeviceCheckStarting runs first, even when qqfed is null.
            UserDeviceCheckStarting();

            if (qqfed == null)
                return false;

            base.DeviceButtonClicked(eventArguments, eventType, chart);

            // Pass the event to title if the mouse is not over over chart
            bool bIsOutsideGraphArea = !m_bUserInteractiveDeviceIsOverGraph;

            Double2 mousePos = qqfed.dsvax;
            int mouseX = (int)mousePos.X;
            int mouseY = (int)mousePos.Y;

            if (qqfed.m_title != null && qqfed.m_title.m_bVisible && qqfed.m_title.m_bUserInteraction)
            {
                qqfed.m_title.vubia(eventArguments, eventType, eexej.kgptj, true, bIsOutsideGraphArea, false);
                if (qqfed.m_title.qqfer != UserInteractiveObject.InteractionState.IdleOutOfRange)
                {
                    qqfiv.qftdl = qqfed.m_title;
                    return true;
                }
            }

            // 2. Horizontal scroll bars
            if (HandleHorizontalScrollBarsDeviceButtonClicked(eventArguments, eventType, bIsOutsideGraphArea))
            {
                return true;
            }

            // 3. Vertical scroll bars
            if (HandleVerticalScrollBarsDeviceButtonClicked(eventArguments, eventType, bIsOutsideGraphArea))
            {
                return true;
            }

            // 4. legendbox
            if (m_legendBox != null && m_legendBox.m_bVisible && m_legendBox.m_bUserInteraction)
            {
                // First check series and checkboxes
                if (mouseX >= m_legendBox.qqfhf.X && mouseX <= m_legendBox.qqfhf.Right && mouseY >= m_legendBox.qqfhf.Y && mouseY <= m_legendBox.qqfhf.Bottom)
                {
                    // Clean previously clicked checkbox and text
                    m_legendBox.qqfhj = null;
                    m_legendBox.qqfhk = null;
                    // Entries here come from GetSeriesEnumeratorRound and are reached through
                    // ILegendBoxObjectContainer.qqhgd, while the press handler casts the series
                    // list directly.
                    IEnumerator ee = GetSeriesEnumeratorRound();
                    if (m_legendBox.m_bShowCheckboxes)
                    {
                        // Check if over title or checkbox
                        while (ee.MoveNext())
                        {
                            if (((ILegendBoxObjectContainer)ee.Current).qqhgd().jwtma(mouseX, mouseY, m_legendBox, this))
                                return true;
                        }
                    }
                    else if (!m_legendBox.m_bMoveFromSeriesTitle)
                    {
                        // Check if over title
                        while (ee.MoveNext())
                        {
                            if (((ILegendBoxObjectContainer)ee.Current).qqhgd().jwtmb(mouseX, mouseY, m_legendBox, this))
                                return true;
                        }
                    }
                }

                // Then check legendbox and scrollbar
                if (HandleDeviceButtonClickedOnLegendBoxScrollBars(m_legendBox, eventArguments, eventType, bIsOutsideGraphArea))
                {
                    return true;
                }

                // The legend box body gets the inverted m_bUserInteractiveDeviceIsOverGraph, the
                // same value as bIsOutsideGraphArea.
                m_legendBox.vubia(eventArguments, eventType, eexej.kgptj, false, !m_bUserInteractiveDeviceIsOverGraph, false);
                if (m_legendBox.qqfer != UserInteractiveObject.InteractionState.IdleOutOfRange)
                {
                    qqfiv.qftdl = m_legendBox;
                    return true;
                }
            }

            // 5. annotations
            foreach (AnnotationRound annotation in GetAnnotationsRound(true))
            {
                // We send these events down, so that annotations get notified
                annotation.vubia(eventArguments, eventType, eexej.kgptj, false, bIsOutsideGraphArea, false);
                if (annotation.qqfer != UserInteractiveObject.InteractionState.IdleOutOfRange)
                {
                    qqfiv.qftdl = annotation;
                    // If the clicked annotation has qqfeu set, qqfeu is cleared on each other
                    // annotation and their draw data freed, so only the clicked one keeps it; a
                    // notification with mask 0 follows when any other was cleared.
                    if (annotation.qqfeu)
                    {
                        bool bMyAnnotationActive = false;
                        foreach (AnnotationRound annotation2 in GetAnnotationsRound(false))
                        {
                            if ((object)annotation2 != (object)annotation && annotation2.qqfeu)
                            {
                                annotation2.qqfeu = false;
                                annotation2.FreeDrawData(eexep.mpmef);
                                bMyAnnotationActive = true;
                            }
                        }
                        if (bMyAnnotationActive)
                            xvryd(this, this, 0, string.Empty);
                    }
                    return true;
                }
            }

            // 6. Temporary extra component text
            int numMarkers = m_listSeriesTitleTexts.Count;
            // Series title texts are scanned from the last entry to the first.
            if (0 < numMarkers)
            {
                // Scan the component texts backwards by z coord (later drawn objects first)
                for (int i = numMarkers - 1; 0 <= i; --i)
                {
                    if (m_listSeriesTitleTexts[i].m_objectRelated is TitleBase)
                    {
                        TitleBase tb = m_listSeriesTitleTexts[i].m_objectRelated as TitleBase;
                        tb.vubia(eventArguments, eventType, eexej.kgptj, false, bIsOutsideGraphArea, false);
                        if (tb.qqfer != UserInteractiveObject.InteractionState.IdleOutOfRange)
                        {
                            qqfiv.qftdl = tb;
                            return true;
                        }
                    }
                }
            }

            // 7. Temporary extra component text
            numMarkers = m_listComponentTexts.Count;
            if (0 < numMarkers)
            {
                for (int i = numMarkers - 1; 0 <= i; --i)
                {
                    if ((object)m_listComponentTexts[i].m_titleRelated != null)
                    {
                        TitleBase tb = m_listComponentTexts[i].m_titleRelated as TitleBase;
                        tb.vubia(eventArguments, eventType, eexej.kgptj, false, bIsOutsideGraphArea, false);
                        if (tb.qqfer != UserInteractiveObject.InteractionState.IdleOutOfRange)
                        {
                            qqfiv.qftdl = tb;
                            return true;
                        }
                    }
                }
            }

            // 8. EventMarkers
            IEnumerator<RoundEventMarkerBase> eventMarkerEnumRound = GetEventMarkersRound(true);
            // Each marker is notified through vubia until one leaves IdleOutOfRange.
            while (eventMarkerEnumRound.MoveNext())
            {
                // We send these events down, so that event markers get notified
                eventMarkerEnumRound.Current.vubia(eventArguments, eventType, eexej.kgptj, false, bIsOutsideGraphArea, false);
                if (eventMarkerEnumRound.Current.qqfer != UserInteractiveObject.InteractionState.IdleOutOfRange)
                {
                    qqfiv.qftdl = eventMarkerEnumRound.Current;
                    return true;
                }
            }
            
            // 9. Axis
            if (DeviceButtonClickCheck(ObjectType.Axis, eventArguments, eventType, bIsOutsideGraphArea))
            {
                // Axis, sectors and series go through DeviceButtonClickCheck, which returns false
                // in this class; sectors here are tried with front true first and front false
                // last.
                return true;
            }

            // 10. Axis sectors
            if (DeviceButtonClickCheck(ObjectType.Sectors, eventArguments, eventType, bIsOutsideGraphArea))
            {
                return true;
            }

            // 11. Series (named points)
            if (DeviceButtonClickCheck(ObjectType.Series, eventArguments, eventType, bIsOutsideGraphArea))
            {
                return true;
            }

            // 12. Axis sectors
            if (DeviceButtonClickCheck(ObjectType.Sectors, eventArguments, eventType, bIsOutsideGraphArea, false))
            {
                return true;
            }
            
            return false;
        }
        
        /// <summary>
        /// Hook for derived views; true ends click handling. The base returns false.
        /// </summary>
        protected virtual bool DeviceButtonClickCheck(ObjectType type, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, bool front = true)
        {
            return false;
        }

        /// <summary>
        /// Called at the start of click and move handling; empty here.
        /// </summary>
        protected virtual void UserDeviceCheckStarting()
        {
        }

        /// <summary>
        /// Without a drag state, a move first goes to the object in qqfiv.qftdl and then to each
        /// component category, skipping that object. During a zoom drag the rectangle preview is
        /// rebuilt, and during a pending pan the center moves once past the threshold.
        /// </summary>
        protected override bool UserInteractiveDeviceMoved(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            UserDeviceCheckStarting();

            if (qqfec == null)
            {
                return false;
            }

            base.UserInteractiveDeviceMoved(eventArguments, eventType, chart);

            // Pass the event to title if the mouse is not over over chart
            bool bIsOutsideGraphArea = !m_bUserInteractiveDeviceIsOverGraph;

            Double2 mousePos = qqfed.dsvax;
            int mouseX = (int)mousePos.X;
            int mouseY = (int)mousePos.Y;

            // Nothing is done when MoveOnSameCoordinate reports the position unchanged.
            if (MoveOnSameCoordinate(mouseX, mouseY))
                return false;

            // Handle already clicked.
            UserInteractiveObject mibHandled = null;
            if (ramsh == default(View2D.ikwcy))
            {
                // Handle possibly handled before.
                if (qqfiv.qftdl is UserInteractiveObject)
                {
                    UserInteractiveObject mibInteractive = qqfiv.qftdl as UserInteractiveObject;
                    // An object in any state other than IdleOver, IdleOutOfRange or Release gets
                    // the move first; if it stops handling moves, it is removed from qqfiv.qftdl.
                    if (mibInteractive.qqfer != UserInteractiveObject.InteractionState.IdleOver && mibInteractive.qqfer != UserInteractiveObject.InteractionState.IdleOutOfRange
                        && mibInteractive.qqfer != UserInteractiveObject.InteractionState.Release)
                    {
                        mibHandled = mibInteractive;
                        if (HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, mibInteractive))
                        {
                            return true;
                        }
                        // Object state changed.
                        qqfiv.qftdl = null;
                    }
                    else if (mibInteractive.qqfer == UserInteractiveObject.InteractionState.IdleOutOfRange)
                    {
                        // An object that went out of range is removed from qqfiv.qftdl too.
                        qqfiv.qftdl = null;
                    }
                }

                // 1. Handle titles.
                if (qqfed.m_title.m_bVisible && qqfed.m_title.m_bUserInteraction && (object)qqfed.m_title != (object)mibHandled)
                {
                    if (HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, qqfed.m_title))
                    {
                        return true;
                    }
                }

                // 2. Scroll bars.
                if (HandleHorizontalScrollBarsDeviceMove(eventArguments, bIsOutsideGraphArea, mibHandled))
                {
                    return true;
                }

                // 3. Scroll bars.
                if (HandleVerticalScrollBarsDeviceMove(eventArguments, bIsOutsideGraphArea, mibHandled))
                {
                    return true;
                }

                // 4. LegendBox: Highlight on Title, Checkbox, including mouse interaction on legendBox scroll bars
                if (m_legendBox != null)
                {
                    // The legend box's qqfhj and qqfhk are cleared on each move before the
                    // highlight tests.
                    m_legendBox.qqfhj = null;
                    m_legendBox.qqfhk = null;
                    if (m_legendBox.m_bVisible && m_legendBox.m_bUserInteraction && (object)m_legendBox != (object)mibHandled)
                    {
                        bool highLight = false;
                        // Highlighting runs only while LegendBoxTitleStateUpdateEnabled allows it.
                        // The first entry under the pointer gets qffpz(true) and all others get
                        // qffpz(false).
                        if (m_legendBox.LegendBoxTitleStateUpdateEnabled())
                        {
                            bool found = false;
                            IEnumerator ee = GetSeriesEnumeratorRound();
                            m_legendBox.qqfhv = false;
                            while (ee.MoveNext())
                            {
                                DraggableObject rd = (DraggableObject)ee.Current;
                                IHighlightingItemInt itemh = rd;
                                LegendBoxObject box2 = rd is ILegendBoxObjectContainer ? (rd as ILegendBoxObjectContainer).qqhgd() : null;
                                bool hold = false;
                                if (rd != null && box2 != null)
                                {
                                    // qqffi is compared before and after the highlight call, and a
                                    // change updates that legend entry and sets highLight.
                                    bool oldState = rd.qqffi;
                                    if (!found && box2.jwtlz(mouseX, mouseY, m_legendBox, this))
                                    {
                                        if (itemh != null)
                                        {
                                            itemh.qffpz(true);
                                        }
                                        highLight = true;
                                        found = true;
                                    }
                                    else if (itemh != null)
                                    {
                                        itemh.qffpz(false);
                                    }
                                    hold = rd.qqffi;
                                    if (oldState != hold)
                                    {
                                        UpdateLegendBoxEntry(hold, rd);
                                        highLight = true;
                                    }
                                }
                            }
                            // A hit copies qqfer into qqfes, sets qqfhv, takes qqfiv.qftdl if it
                            // is empty and sets qqfet before ending the move.
                            if (found)
                            {
                                m_legendBox.qqfes = m_legendBox.qqfer;
                                m_legendBox.qqfhv = true;
                                if (qqfiv.qftdl == null)
                                    qqfiv.qftdl = m_legendBox;
                                m_legendBox.qqfet = true;
                                return true;
                            }
                        }

                        // When entries were highlighted (qqfhv) and the legend box is out of
                        // range, each highlight is removed and qqfhv cleared.
                        if (m_legendBox.qqfhv && m_legendBox.qqfer == UserInteractiveObject.InteractionState.IdleOutOfRange)
                        {
                            IEnumerator ee = GetSeriesEnumeratorRound();
                            while (ee.MoveNext())
                            {
                                IHighlightingItemInt itemh = (DraggableObject)ee.Current;
                                if (itemh != null)
                                {
                                    itemh.qffpz(false);
                                }
                            }
                            m_legendBox.qqfhv = false;
                        }

                        // Handle mouse interaction on legendbox scroll bars
                        if (HandleDeviceMoveOnLegendBoxScrollBars(m_legendBox, eventArguments, bIsOutsideGraphArea))
                        {
                            if (highLight)
                                m_legendBox.qqfet = true;
                            return true;
                        }
                        if (HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, m_legendBox))
                        {
                            if (highLight)
                                m_legendBox.qqfet = true;
                            return true;
                        }
                        // A highlight change alone still counts as handled.
                        if (highLight) { return true; }
                    }
                }

                // 5. Annotations.
                foreach (AnnotationRound ann in GetAnnotationsRound(true))
                {
                    if (ann.m_bVisible && (object)ann != (object)mibHandled)
                    {
                        if (HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, ann))
                        {
                            return true;
                        }
                    }
                }

                // 6. Temporary extra component text
                for (int i = m_listSeriesTitleTexts.Count - 1; 0 <= i; --i)
                {
                    if (m_listSeriesTitleTexts[i].m_objectRelated is TitleBase)
                    {
                        TitleBase tb = m_listSeriesTitleTexts[i].m_objectRelated as TitleBase;
                        if (tb.m_bVisible && (object)tb != (object)mibHandled)
                        {
                            if (HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, tb))
                            {
                                return true;
                            }
                        }
                    }
                }

                // 7. Temporary extra component text
                for (int i = m_listComponentTexts.Count - 1; 0 <= i; --i)
                {
                    if ((object)m_listComponentTexts[i].m_titleRelated != null)
                    {
                        TitleBase tb = m_listComponentTexts[i].m_titleRelated as TitleBase;
                        if (tb.m_bVisible && (object)tb != (object)mibHandled)
                        {
                            if (HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, tb))
                            {
                                return true;
                            }
                        }
                    }
                }

                // 8. EventMarkers
                IEnumerator<RoundEventMarkerBase> eventMarkerEnum = GetEventMarkersRound(true);
                while (eventMarkerEnum.MoveNext())
                {
                    if ((object)eventMarkerEnum.Current != (object)mibHandled)
                    {
                        if (HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, eventMarkerEnum.Current))
                        {
                            return true;
                        }
                    }
                }
                
                // 9. Axis
                if (HandleDeviceMoved(ObjectType.Axis, eventArguments, bIsOutsideGraphArea, mibHandled))
                {
                    // Axis, sectors and series go through HandleDeviceMoved, which returns false
                    // in this class.
                    return true;
                }

                // 10. Axis sectors
                if (HandleDeviceMoved(ObjectType.Sectors, eventArguments, bIsOutsideGraphArea, mibHandled))
                {
                    return true;
                }

                // 11. Series
                if (HandleDeviceMoved(ObjectType.Series, eventArguments, bIsOutsideGraphArea, mibHandled))
                {
                    return true;
                }

                // 12. Axis sectors
                if (HandleDeviceMoved(ObjectType.Sectors, eventArguments, bIsOutsideGraphArea, mibHandled, false))
                {
                    return true;
                }
            }

            // 13. Mouse stateful actions
            if (ramsh == View2D.ikwcy.mphmu)
            {
                // Mouse rectangle drag in progress.
                m_piZoomEnd = new PointInt(mouseX, mouseY);

                // Destroy old zoom rect gfx.
                FreeZoomDrawData();
                
                // Create new zoom rect gfx.
                RectangleXYF zoomRect = new RectangleXYF(m_piZoomStart.X, m_piZoomStart.Y, m_piZoomEnd.X - m_piZoomStart.X, m_piZoomEnd.Y - m_piZoomStart.Y);
                
                // Apply zoom about origin & positive size.
                AdjustZoomRect(ref zoomRect);

                // Corners of the rectangle after AdjustZoomRect, which corrects the aspect ratio
                // and then normalizes or centers it.
                PointFloatRD zoomRectStart = ExtensionsClass.xcxca(zoomRect);
                PointFloatRD zoomRectEnd = ExtensionsClass.xcxcb(zoomRect);
                float x1 = zoomRectStart.X;
                float x2 = zoomRectEnd.X;
                float y1 = zoomRectStart.Y;
                float y2 = zoomRectEnd.Y;

                // A rectangle of zero height shows nothing, but the move still counts as handled.
                if (y1 == y2)
                {
                    qqfik = RectangleRD.Empty;
                    qqfil = RectangleRD.Empty;
                    return true;
                }

                // Zooming out is taken from the raw drag direction: the drag ends left of its
                // start.
                bool zoomingOut = m_piZoomStart.X > m_piZoomEnd.X;

                ZoomPanOptionsRound zpo2 = GetZoomPanOptions();
                // Unless right-to-left drags are set to zoom in, a leftward drag is drawn as an
                // outline plus diagonals with m_zoomOutRectLine, and its bounds go into qqfil.
                if (!(zpo2.m_rightToLeftZoomAction == RightToLeftZoomActionRound.RectangleZoomIn) && zoomingOut)
                {
                    // Points listed as the two diagonals: one corner to the opposite corner, then
                    // the other pair.
                    PointFloatRD[] crossPoints = new PointFloatRD[] {
                        new PointFloatRD(x1, y1), new PointFloatRD(x2, y2),
                        new PointFloatRD(x2, y1), new PointFloatRD(x1, y2)
                    };
                    // Closed outline: the first corner repeats at the end.
                    PointFloatRD[] borderPoints = new PointFloatRD[] {
                        new PointFloatRD(x1, y1), new PointFloatRD(x2, y1), new PointFloatRD(x2, y2), new PointFloatRD(x1, y2), new PointFloatRD(x1, y1)
                    };
                    FreeZoomDrawData();
                    qqfin = qqfed.m_rd.MakeLineDrawData(crossPoints,
                        true,
                        (float)zpo2.m_zoomOutRectLine.m_dWidth,
                        zpo2.m_zoomOutRectLine.m_enumPattern,
                        zpo2.m_zoomOutRectLine.m_iPatternScale,
                        zpo2.m_zoomOutRectLine.m_enumAntiAliasing,
                        zpo2.m_zoomOutRectLine.qqfef.ToArgb(),
                        zpo2.m_zoomOutRectLine.qqfeq,
                        true,
                        false);
                    qqfim = qqfed.m_rd.MakeLineDrawData(borderPoints,
                        false,
                        (float)zpo2.m_zoomOutRectLine.m_dWidth,
                        zpo2.m_zoomOutRectLine.m_enumPattern,
                        zpo2.m_zoomOutRectLine.m_iPatternScale,
                        zpo2.m_zoomOutRectLine.m_enumAntiAliasing,
                        zpo2.m_zoomOutRectLine.qqfef.ToArgb(),
                        zpo2.m_zoomOutRectLine.qqfeq,
                        true,
                        false);
                    qqfik = RectangleRD.Empty;
                    // The size is positive after AdjustZoomRect, so this rectangle spans the drag;
                    // Min and Abs keep its height positive.
                    qqfil = new RectangleRD(borderPoints[0].X, Math.Min(crossPoints[0].Y, crossPoints[1].Y), crossPoints[1].X - crossPoints[0].X, Math.Abs(crossPoints[1].Y - crossPoints[0].Y));
                }
                else
                {
                    // Draw zoom rect.
                    DrawData.Dispose(qqfim);
                    // A zoom-in drag stores the plain rectangle in qqfik and draws it with
                    // m_zoomRectLine.
                    qqfik = new RectangleRD(x1, y1, x2 - x1, y2 - y1);
                    qqfil = RectangleRD.Empty;
                    qqfim = qqfed.m_rd.MakeBorderRectDrawData(qqfik, false,
                        (float)zpo2.m_zoomRectLine.m_dWidth,
                        zpo2.m_zoomRectLine.m_enumPattern,
                        zpo2.m_zoomRectLine.m_iPatternScale,
                        zpo2.m_zoomRectLine.m_enumAntiAliasing,
                        zpo2.m_zoomRectLine.qqfef.ToArgb(),
                        zpo2.m_zoomRectLine.qqfeq);
                }

                (qqfed as IChartNodeInt).xvryd(this, this, 0, string.Empty);
                return true;
            }

            // A pending pan only moves once either axis reaches m_iMousePanThreshold, and after
            // that each move pans. Example: with threshold 4, a delta of (3,3) does nothing and
            // (4,0) starts the pan.
            if (ramsh == View2D.ikwcy.mphmy)
            {
                // Mouse move.
                PointFloatRD delta = new PointFloatRD(mouseX, mouseY) - m_pfPanStartPx;

                // Check drag start drag threshold
                if (m_bPanStarted || Math.Abs(delta.X) >= GetZoomPanOptions().m_iMousePanThreshold || Math.Abs(delta.Y) >= GetZoomPanOptions().m_iMousePanThreshold)
                {
                    // Dragged to a good distance.
                    m_bPanStarted = true;
                    // The new graph center is the start center plus the total delta, turned back
                    // into the matching zoom center.
                    SetZoomCenter(ConvertToUnitCircleCoords(m_pfPanStartCenterPx + delta));
                    HandleViewChanged();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Hook for derived views; true ends move handling. The base returns false.
        /// </summary>
        protected virtual bool HandleDeviceMoved(ObjectType type, UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, UserInteractiveObject mibHandled, bool front = true)
        {
            return false;
        }

        /// <summary>
        /// Updates the legend entry of a series; null is ignored.
        /// </summary>
        internal void UpdateLegendBoxEntry(bool bVisible, SeriesBaseRound series)
        {
            if (series != null)
                m_legendBox.iyfby(bVisible, series);
        }

        private void UpdateLegendBoxEntry(bool bVisible, DraggableObject series)
        {
            if (series != null)
                m_legendBox.iyfby(bVisible, series);
        }
        
        #region LegendBox (protected)
        
        /// <summary>
        /// LegendBox.
        /// </summary>
        protected void SetLegendBox(LegendBoxRound value)
        {
            // A different legend box replaces the old one, which is disposed. The new box is
            // attached, and okttw runs even when the same box is set again.
            if ((object)m_legendBox != (object)value && m_legendBox != null)
                m_legendBox.Dispose();
            
            m_legendBox = value;
            if (m_legendBox != null)
                m_legendBox.ylogk(this);

            okttw();
        }
        
        #endregion
        
        #region Sizing optimization

        /// <summary>
        /// Runs the deferred HandleViewChanged work once and reports whether it did; a second call
        /// right after returns false.
        /// </summary>
        internal bool ApplySizingChanges()
        {
            if (this.m_bSizingDirty)
            {
                this.HandleViewChanged();
                this.m_bSizingDirty = false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Pairs with ApplySizingChanges.
        /// </summary>
        internal void SetSizingDirty()
        {
            m_bSizingDirty = true;
        }

        internal void SetContentMaskDirty()
        {
            m_bContentMaskDirty = true;
        }
        
        #endregion

        /// <summary>
        /// True, if axes have changed since last rendering.
        /// </summary>
        internal bool AxesDirty
        {
            get
            {
                return m_bAxesDirty;
            }
        }

        /// <summary>
        /// Called just before rendering. Sets flags to default state. Overridables in other classes should call base also.
        /// </summary>
        internal virtual void OnBeforeRender()
        {
            // Axis changes are taken at render start, so AxesDirty covers only notifications since
            // then.
            this.m_bAxesDirty = false;
        }
        
        /// <summary>
        /// Called after rendering. Sets flags to default state. Overridables in other classes should call base also.
        /// </summary>
        internal virtual void OnAfterRender()
        {
            // Zoom-scale and view flags stay set through the render and are cleared after it.
            m_bZoomScaleDirty = false;
            m_bViewDirty = false;
        }
        
        #region Utility functions
        
        /// <summary>
        /// After aspect correction the rectangle is normalized to a positive size or, when zooming
        /// about the origin, grown so the drag start becomes its center.
        /// </summary>
        private void AdjustZoomRect(ref RectangleXYF zoomRect)
        {
            this.FixAspectRatio(ref zoomRect, false);

            if (!this.GetZoomPanOptions().m_bRectangleZoomAboutOrigin)
            {
                // Example: X 100 with width -40 becomes X 60 with width 40.
                if (zoomRect.Width < 0)
                {
                    zoomRect.X += zoomRect.Width;
                    zoomRect.Width *= -1;
                }
                if (zoomRect.Height < 0)
                {
                    zoomRect.Y += zoomRect.Height;
                    zoomRect.Height *= -1;
                }
            }
            else
            {
                // Example: start (100,100) with size (40,-30) becomes X 60, Y 70 and size (80,60),
                // centered on (100,100).
                var absWidth = System.Math.Abs(zoomRect.Width);
                var absHeight = System.Math.Abs(zoomRect.Height);

                zoomRect.X -= absWidth;
                zoomRect.Y -= absHeight;
                zoomRect.Width = 2 * absWidth;
                zoomRect.Height = 2 * absHeight;
            }
        }

        /// <summary>
        /// Grows one side so the rectangle matches the width-to-height ratio of xkyqr, keeping each
        /// side's sign; with center true the growth is split evenly on both sides.
        /// </summary>
        protected void FixAspectRatio(ref RectangleXYF rect, bool center = false)
        {
            float aspectAxis = xkyqr.X / xkyqr.Y;
            float aspectRect = rect.Width / rect.Height;
            // Example: ratio 800/600 and a 40x60 rectangle (ratio 0.67) give width 80, and with
            // center the X moves left by 20.
            if (aspectAxis > Math.Abs(aspectRect))
            {
                float before = aspectAxis * Math.Abs(rect.Height) * (rect.Width > 0 ? 1 : -1);
                float diff = before - rect.Width;

                rect.Width = before;
                if (center)
                {
                    rect.X -= diff / 2.0f;
                }
            }
            else
            {
                // Example: a 100x50 rectangle (ratio 2) keeps its width and gets height 75.
                float before = ((float)Math.Abs(rect.Width)) / aspectAxis * (rect.Height > 0 ? 1 : -1);
                float diff = before - rect.Height;

                rect.Height = before;
                if (center)
                {
                    rect.Y -= diff / 2.0f;
                }
            }
        }

        /// <summary>
        /// A derived view overrides this to have each xvryd notification call okttw.
        /// </summary>
        internal virtual bool RequiresLayoutUpdate()
        {
            return false;
        }

        /// <summary>
        /// Update pan state and cursor.
        /// </summary>
        internal void UpdateCursor(UserInteractiveObject mibH)
        {
            // Cursor priority: cross during a zoom drag, pan cursor once a pan has started,
            // default only when mibH is null; otherwise the cursor stays as it is.
            bool bChanged = false;
            if (ramsh == View2D.ikwcy.mphmu)
            {
                SetChartCursor(MouseCursors.Cross);
                bChanged = true;
            }
            if (!bChanged)
            {
                if (ramsh == View2D.ikwcy.mphmy)
                {
                    if (m_bPanStarted)
                    {
                        SetChartCursor(MouseCursors.Pan);
                        bChanged = true;
                    }
                }
            }
            if (!bChanged && mibH == null)
            {
                SetChartCursor(MouseCursors.Default);
            }
        }

        /// <summary>
        /// Snap to series values.
        /// </summary>
        /// <param name="point">Position on screen.</param>
        /// <param name="MarkerValue">Snapped position.</param>
        /// <returns>True, if snapping succeeded.</returns>
        internal virtual bool SnapToSeriesValues(PointFloatRD point, ref PointFloatRD MarkerValue)
        {
            // 1. iterate all series
            List<SeriesBaseRound> seriesList = GetSeriesVariables();

            // 2. temporary variables
            PointFloatRD found;
            // NaN means no candidate yet, so the first series that allows snapping always wins the
            // first comparison.
            PointFloatRD foundCurrent = new PointFloatRD(Single.NaN, Single.NaN);
            double dDistanceCurrent = Double.NaN;
            double dDistanceSmallest = Double.NaN;
            bool bSnapped = false;

            foreach (SeriesBaseRound series in seriesList)
            {
                if (series.AllowMarkerSnapping)
                {
                    // 3. Snap to series values
                    found = FindNearestSeriesPoint(point, series, out dDistanceCurrent);
                    // Only a strictly smaller distance replaces, so ties keep the earlier series.
                    // Example: distances 5, 3 and 3 pick the second series.
                    if (Double.IsNaN(dDistanceSmallest) || dDistanceCurrent < dDistanceSmallest)
                    {
                        // 4. Search by distance
                        dDistanceSmallest = dDistanceCurrent;
                        foundCurrent = found;
                        bSnapped = true;
                        seriesFound = series;
                    }
                }
            }
            // MarkerValue stays untouched when no series allows snapping.
            if (bSnapped)
            {
                // 5. Return actual found point.
                MarkerValue = foundCurrent;
            }
            return bSnapped;
        }

        /// <summary>
        /// Returns the cached white full-circle mask while it is clean, otherwise rebuilds it
        /// around the graph center. The axis arguments are read only on a rebuild.
        /// </summary>
        internal DrawData GetContentMaskDrawData(AxisRoundBase axis, bool isXAxis, bool isRenderingBackMask)
        {
            if (!m_bContentMaskDirty && (object)m_contentMaskDrawData != null)
            {
                return m_contentMaskDrawData;
            }

            PointFloatRD[] circlePoints = null;
            RectangleRD circleLimits = new RectangleRD();

            DrawData result = m_contentMaskDrawData;

            // Defines how big area is the content mask.
            double dContentRadiusToMask;
            double innerRadiusBackMask;

            if (axis is AxisPolar)
            {
                AxisPolar polarAxis = axis as AxisPolar;
                // Y-axis back mask in a donut: radius = qqgsh * InnerCircleRadiusPercentage / 200.
                // Example: qqgsh 400 and 25 percent give 50 for both radii.
                if (!isXAxis && isRenderingBackMask)
                {
                    // Rendering inner backmask for y-axis in donut.
                    dContentRadiusToMask = polarAxis.qqgsh * polarAxis.InnerCircleRadiusPercentage / 200.0;
                    innerRadiusBackMask = dContentRadiusToMask;
                }
                else
                {
                    dContentRadiusToMask = m_dContentDiameterPx / 2.0;
                    // Back mask: the outer radius is half the content diameter and the inner
                    // radius is that minus the donut term. Example: content diameter 500, qqgsh
                    // 400 and 25 percent give 250 and 200.
                    innerRadiusBackMask = isRenderingBackMask ? (m_dContentDiameterPx / 2.0) - polarAxis.qqgsh * polarAxis.InnerCircleRadiusPercentage / 200.0 : dContentRadiusToMask;
                }
            }
            else
            {
                dContentRadiusToMask = m_dContentDiameterPx / 2.0;
                innerRadiusBackMask = dContentRadiusToMask;
            }

            // Full sector from 0 to 2π; result holds the previous draw data and is passed by
            // reference as the output.
            qqfed.m_rd.MakeCircleSectorDrawData(m_pfGraphCenterPx,
                0,
                2 * Math.PI,
                0,
                0,
                dContentRadiusToMask,
                ColorRD.White,
                ColorRD.White,
                innerRadiusBackMask,
                ref circlePoints, ref circleLimits, ref result);

            m_contentMaskDrawData = result;
            // Stays clean until a center change, HandleViewChanged or SetContentMaskDirty flags it
            // again.
            m_bContentMaskDirty = false;

            return m_contentMaskDrawData;
        }
        
        /// <summary>
        /// Set graphics area to match this view.
        /// Useful before starting to draw just some graphics.
        /// </summary>
        /// <returns>Clip rectangle before this call.</returns>
        internal RectangleRD View2DSetClipRect()
        {
            // Without qqfed or its renderer nothing changes and Empty is returned.
            if (qqfed == null || (object)qqfed.m_rd == null)
                return RectangleRD.Empty;

            IRenderingEngine rd = qqfed.m_rd;
            // The old clip rectangle is returned so the caller can hand it to
            // View2DRestoreClipRect.
            RectangleRD rectOld = rd.GetClipRect();

            RectangleRD clipRect = qqfiq;

            rd.SetClipRect(clipRect);

            return rectOld;
        }

        internal void View2DRestoreClipRect(RectangleRD rect)
        {
            if (qqfed == null || (object)qqfed.m_rd == null)
                return;

            qqfed.m_rd.SetClipRect(rect);
        }

        /// <summary>
        /// Returns type name.
        /// </summary>
        public override string ToString()
        {
            return eexkz.snhnm(50258);
        }

        #endregion

        /// <summary>
        /// Get current center and diameter. Returns false, if not available, i.e. the view is not ready for showing..
        /// </summary>
        public bool GetChartDiameterAndCenter(out int diameter, out int centerX, out int centerY)
        {
            // The outputs are zeroed first so they are set on the false path too. Values are
            // truncated: 150.7 gives 150.
            diameter = 0;
            centerX = 0;
            centerY = 0;
            if (qqfed == null)
                return false;

            diameter = (int)this.m_dDiameterPx;
            centerX = (int)m_pfGraphCenterPx.X;
            centerY = (int)m_pfGraphCenterPx.Y;
            return true;
        }

        /// <summary>
        /// Applies a finished rectangle drag between start and stop pixels: drags that are too
        /// small are ignored, left-to-right drags zoom into the rectangle, and right-to-left drags
        /// run the configured action. The state after any action other than a stack pop is pushed
        /// onto m_zoomStack.
        /// </summary>
        [Description("Zoom the chart in or out.")]
        public void Zoom(int startX, int startY, int stopX, int stopY)
        {
            bool viewChanged = false;

            // Free zooming graphics
            if ((object)qqfim != null)
            {
                // The preview shapes are freed first, even when the zoom is then skipped.
                qqfim.Dispose();
                qqfim = null;
            }
            if ((object)qqfin != null)
            {
                qqfin.Dispose();
                qqfin = null;
            }

            // Holding Escape at release cancels the zoom after the preview is gone.
            if (System.Windows.Input.Keyboard.IsKeyDown(Key.Escape))
            {
                return;
            }

            ZoomPanOptionsRound zpo = GetZoomPanOptions();
            if (qqfed == null || zpo == null || zpo.m_rectangleZoomingThreshold == null)
                return;

            // A drag whose width or height is at or below m_rectangleZoomingThreshold is ignored:
            // with threshold 5, a drag 5 pixels wide does nothing.
            bool doZoom = false;
            bool pushZoomStack = true;

            // Check minimum threshold in screen pixels.
            if (Math.Abs(startX - stopX) <= zpo.m_rectangleZoomingThreshold.m_iX || Math.Abs(startY - stopY) <= zpo.m_rectangleZoomingThreshold.m_iY)
            {
                // Ignore region too small. Accidental? 
                return;
            }

            // Temporary variables.
            RectangleXYF zoomRect = new RectangleXYF(startX, startY, stopX - startX, stopY - startY);

            // Resize zoom rect when zooming about origin.
            AdjustZoomRect(ref zoomRect);

            // Right to left means stopX < startX. With the action Off the zoom does not change,
            // though the current state is still pushed.
            RightToLeftZoomActionRound rtlza = zpo.m_rightToLeftZoomAction;
            if (stopX < startX && rtlza != RightToLeftZoomActionRound.Off)
            {
                // Right to left -> action
                if (rtlza == RightToLeftZoomActionRound.PopFromZoomStack)
                {
                    // Pops one step back; if the top entry equals the current state, another entry
                    // is popped so the view actually changes. When that leaves nothing to pop, or
                    // the stack was empty, the action becomes ZoomToLabelsArea.
                    if (m_zoomStack.Count > 0)
                    {
                        bool zoomOut = true;
                        ZoomStackInfo zsi = m_zoomStack.Pop();

                        if (zsi.ZoomCenter.X == m_pucZoomCenter.X && zsi.ZoomCenter.Y == m_pucZoomCenter.Y && zsi.ZoomScale == m_dZoomScale)
                        {
                            if (m_zoomStack.Count > 0)
                            {
                                zsi = m_zoomStack.Pop();
                            }
                            else
                            {
                                rtlza = RightToLeftZoomActionRound.ZoomToLabelsArea;
                                zoomOut = false;
                            }
                        }
                        if (zoomOut)
                        {
                            lock (qqfed.dsvbf)
                            {
                                qqfed.dsvco++;
                            }
                            // The center is restored without pan events, while the scale change
                            // still raises the zoom events.
                            viewChanged |= SetZoomCenter(zsi.ZoomCenter, false) | SetZoomScale(zsi.ZoomScale);
                            if (viewChanged)
                            {
                                HandleViewChanged();
                            }
                            lock (qqfed.dsvbf)
                            {
                                qqfed.dsvco--;
                            }
                        }
                    }
                    else
                    {
                        rtlza = RightToLeftZoomActionRound.ZoomToLabelsArea;
                    }
                    // Popping does not push the state back.
                    pushZoomStack = false;
                }

                if (rtlza == RightToLeftZoomActionRound.DefaultSettings)
                {
                    ZoomToFit(ZoomAreaRound.DefaultSettings);
                }
                if (rtlza == RightToLeftZoomActionRound.ZoomToLabelsArea)
                {
                    ZoomToLabelsArea();
                }
                else if (rtlza == RightToLeftZoomActionRound.ZoomToData)
                {
                    ZoomToDataBounds();
                }
                else if (rtlza == RightToLeftZoomActionRound.RectangleZoomIn)
                {
                    doZoom = true;
                }
                else if (rtlza == RightToLeftZoomActionRound.ZoomOut)
                {
                    // ZoomOut divides the scale by ZoomFactor: scale 4 with factor 2 gives 2.
                    if (SetZoomScale((float)(m_dZoomScale * (1 / zpo.ZoomFactor))))
                    {
                        HandleViewChanged();
                    }
                }
            }
            else if (stopX > startX)
            {
                doZoom = true;
            }
            if (doZoom)
            {
                ZoomToRect(zoomRect);
            }
            // The center is copied, because the live center is changed in place.
            if (pushZoomStack)
                m_zoomStack.Push(new ZoomStackInfo() { ZoomCenter = new PointUnitCircle(m_pucZoomCenter.X, m_pucZoomCenter.Y), ZoomScale = (float)m_dZoomScale });
        }

        /// <summary>
        /// Zoom chart around coordinates
        /// </summary>
        /// <param name="zoomCenterCoord">Point where zooming is being done.</param>
        /// <param name="zoomFactor">Zoom factor. 1.0 = no zoom change.</param>
        /// <param name="UseDIP">Whether zoomCenterCoord is given in DIP.</param>
        public void ZoomByFactor(PointInt zoomCenterCoord, float zoomFactor, bool UseDIP = true)
        {
            // The given pixel becomes the new zoom center and the scale is multiplied by
            // zoomFactor; with UseDIP the coordinate is first scaled by qqfed's multipliers.
            // CoordsToUCValue throws ArgumentException when qqfed is null.
            PointUnitCircle newCenter = CoordsToUCValue(new PointFloat(zoomCenterCoord.X, zoomCenterCoord.Y), UseDIP);
            ZoomRelative(newCenter, zoomFactor);
        }

        /// <summary>
        /// With no argument it zooms to the data.
        /// </summary>
        public void ZoomToFit(ZoomAreaRound zoomArea = ZoomAreaRound.Data)
        {
            switch (zoomArea)
            {
                case ZoomAreaRound.Data:
                    ZoomToDataBounds();
                    break;
                case ZoomAreaRound.LabelsArea:
                    ZoomToLabelsArea();
                    break;
                case ZoomAreaRound.DefaultSettings:
                    // This reset raises the zoom and pan events, and HandleViewChanged follows
                    // only if something changed.
                    if (ResetPolarGraphZooming())
                    {
                        HandleViewChanged();
                    }
                    break;
                default:
                    // An unknown value only logs a warning through pmbuz.
                    pmbuz(MessageSeverity.Warning, MessageType.MissingImplementation, eexkz.snhnm(50243), null, false, null, null);
                    break;
            }
        }

        private void ZoomToDataBounds()
        {
            // The data bounds are widened about their center to the view's ratio before zooming to
            // them.
            RectangleXYF zoomRect = GetDataBounds();
            FixAspectRatio(ref zoomRect, true);
            ZoomToRect(zoomRect);
        }

        /// <summary>
        /// Zoom to show the labels area.
        /// </summary>
        public void ZoomToLabelsArea()
        {
            // The scale fits the padded qqfiq to the natural diameter: qqfiq 600x400, padding
            // (20,20) and natural diameter 400 give min(580,380)/400 = 0.95.
            PointFloatRD padding = ExtensionsClass.xcxfx(GetZoomPadding());
            double scale = Math.Min(qqfiq.Size.Width - padding.X, qqfiq.Size.Height - padding.Y) / (double)m_fDiameterNaturalPx;
            double radius = CalcRadius(scale);
            // The center offset between qqfiq and qqfir is flipped in Y and divided by the radius
            // at the new scale to get a unit-circle center.
            PointFloatRD centerOffset = ExtensionsClass.xcxcg(qqfiq) - ExtensionsClass.xcxcg(qqfir);
            centerOffset.Y *= -1;
            PointFloatRD centerUC = centerOffset / (float)radius;
            // Both setters raise their events; this method does not call HandleViewChanged.
            SetZoomScale((float)scale);
            SetZoomCenter(new PointUnitCircle(ExtensionsClass.xcxcl(centerUC)));
        }

        /// <summary>
        /// The diameter at this zoom is the natural diameter times the factor, for example 400 * 2
        /// = 800, passed to axis.ibkud; half the result is the radius.
        /// </summary>
        protected double CalcRadius(double zoomFactor, AxisRoundBase axis)
        {
            double scaledHeight = m_fDiameterNaturalPx * zoomFactor;
            return axis.ibkud(scaledHeight) / 2.0;
        }

        /// <summary>
        /// Zooming is about to start.
        /// </summary>
        [Category("Chart")]
        [Description("Zooming is about to start.")]
        [field: NonSerialized]
        public event BeforeZoomingEventHandler BeforeZooming;
        
        /// <summary>
        /// Zooming has ended.
        /// </summary>
        [Category("Chart")]
        [Description("Zooming has ended.")]
        [field: NonSerialized]
        public event ZoomedEventHandler Zoomed;
        
        /// <summary>
        /// Panning is about to start.
        /// </summary>
        [Category("Chart")]
        [Description("Panning is about to start.")]
        [field: NonSerialized]
        public event BeforePanningEventHandler BeforePanning;
        
        /// <summary>
        /// Panning has ended.
        /// </summary>
        [Category("Chart")]
        [Description("Panning has ended.")]
        [field: NonSerialized]
        public event PannedEventHandler Panned;
        
        /// <summary>
        /// An event dispatched before the <code>Panning</code> event.
        /// Pan can be canceled.
        /// </summary>
        protected virtual bool FireBeforePanningEvent(PointUnitCircle NewCenter)
        {
            // With no handler panning is not cancelled.
            if (BeforePanning != null)
            {
                BeforePanningRoundEventArgs args = new BeforePanningRoundEventArgs
                {
                    Cancel = false,
                    NewValue = NewCenter,
                    OldValue = CoordsToUCValue(ExtensionsClass.xcxco(PolarGraphCenterPx), false)
                };

                BeforePanning(this, args);

                // The handler's Cancel becomes the return value, which SetZoomCenter inverts into
                // proceed.
                return args.Cancel;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// An event dispatched after the <code>Panning</code> event.
        /// Can update the UI.
        /// </summary>
        protected virtual bool FirePannedEvent(PointUnitCircle OldCenter)
        {
            // CancelRendering as set by a handler is returned; false without handlers.
            if (Panned != null)
            {
                PannedRoundEventArgs args = new PannedRoundEventArgs
                {
                    CancelRendering = false,
                    NewValue = CoordsToUCValue(ExtensionsClass.xcxco(PolarGraphCenterPx), false),
                    OldValue = OldCenter
                };

                Panned(this, args);

                return args.CancelRendering;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// An event dispatched before the <code>Zooming</code> event.
        /// Zooming can be canceled.
        /// </summary>
        protected virtual bool FireBeforeZoomingEvent(float NewScale)
        {
            // OldValue is read from ZoomScale before the new scale is stored.
            if (BeforeZooming != null)
            {
                BeforeZoomingRoundEventArgs args = new BeforeZoomingRoundEventArgs
                {
                    Cancel = false,
                    NewValue = NewScale,
                    OldValue = (float)ZoomScale
                };

                BeforeZooming(this, args);

                return args.Cancel;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// An event dispatched after the <code>Zooming</code> event.
        /// Can update the UI.
        /// </summary>
        protected virtual bool FireAfterZoomingEvent(float OldScale)
        {
            if (Zoomed != null)
            {
                // NewValue reads ZoomScale after the new scale has been stored.
                ZoomedRoundEventArgs args = new ZoomedRoundEventArgs
                {
                    CancelRendering = false,
                    NewValue = (float)ZoomScale,
                    OldValue = OldScale
                };

                Zoomed(this, args);

                return args.CancelRendering;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Starts a pan from the current graph center, and ContinuePan measures its deltas from
        /// this center.
        /// </summary>
        internal void BeginPan(float deltaX, float deltaY)
        {
            m_pfPanStartCenterPx = m_pfGraphCenterPx;
            m_bPanStarted = false;
            ramsh = View2D.ikwcy.mphmy;
        }

        internal void ContinuePan(float deltaX, float deltaY)
        {
            // Same threshold rule as pointer panning, with deltaX and deltaY taken as totals since
            // BeginPan.
            if (m_bPanStarted || Math.Abs(deltaX) >= GetZoomPanOptions().m_iMousePanThreshold || Math.Abs(deltaY) >= GetZoomPanOptions().m_iMousePanThreshold)
            {
                // Dragged to a good distance.
                m_bPanStarted = true;
                PointFloatRD delta = new PointFloatRD(deltaX, deltaY);
                SetZoomCenter(ConvertToUnitCircleCoords(m_pfPanStartCenterPx + delta));
                HandleViewChanged();
            }
        }

        #region Properties (public) for Designer

        /// <summary>
        /// Setting goes through SetZoomScale and raises the zoom events; an equal or cancelled
        /// value changes nothing, and a dirty view still sends a mask-0 notification upward.
        /// </summary>
        [Category("Chart")]
        [Description("Current zooming level.")]
        public double ZoomScale
        {
            get
            {
                return m_dZoomScale;
            }
            set
            {
                if (m_dZoomScale != value)
                {
                    if (SetZoomScale(value))
                    {
                        HandleViewChanged();
                    }
                    if (m_bViewDirty)
                    {
                        xvryd(this, this, 0, null);
                    }
                }
            }
        }

        /// <summary>
        /// A real change calls HandleMarginsChanged and sends bit 1024, the full reset in xvryd;
        /// setting the same value still sends mask 0.
        /// </summary>
        [Description("Automatically size margins based on LegendBox position and size.")]
        [DefaultValue(false)]
        public bool AutoSizeMargins
        {
            get
            {
                return m_bAutoSizeMargins;
            }
            set
            {
                uint mask = 0;
                if (value != m_bAutoSizeMargins)
                {
                    m_bAutoSizeMargins = value;
                    HandleMarginsChanged();
                    mask = 1024u;
                }
                xvryd(this, this, mask, string.Empty);
            }
        }

        /// <summary>
        /// Assigning null installs a new default border through SetMarginBorder, and a notification
        /// follows either way.
        /// </summary>
        [Category("Chart")]
        [Description("Border.")]
        public ThinBorder Border
        {
            get
            {
                return m_tbMarginBorder;
            }
            set
            {
                SetMarginBorder(value);
                xvryd(this, this, 0, string.Empty);
            }
        }
        
        #endregion

        #region Event / delegate declarations

        /// <summary>
        /// The delegate to use for handlers that receive the BeforeZooming event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the BeforeZooming event.")]
        public delegate void BeforeZoomingEventHandler(object sender, BeforeZoomingRoundEventArgs e);
        
        /// <summary>
        /// The delegate to use for handlers that receive the Zoomed event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the Zoomed event.")]
        public delegate void ZoomedEventHandler(object sender, ZoomedRoundEventArgs e);
        
        /// <summary>
        /// The delegate to use for handlers that receive the BeforePanning event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the BeforePanning event.")]
        public delegate void BeforePanningEventHandler(object sender, BeforePanningRoundEventArgs e);
        
        /// <summary>
        /// The delegate to use for handlers that receive the Panned event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the Panned event.")]
        public delegate void PannedEventHandler(object sender, PannedRoundEventArgs e);

        #endregion
        
        #region Types and constants

        /// <summary>
        /// One zoom-stack entry: a separate copy of the center and the scale stored as a float.
        /// </summary>
        private struct ZoomStackInfo
        {
            public PointUnitCircle ZoomCenter;
            public float ZoomScale;
        }
        #endregion
    }
}

/*
 * Provides the shared behavior of round views. It keeps a zoom scale and a zoom center in
 * unit-circle coordinates, turns the center into a pixel chart center, and converts between pixels
 * and unit-circle values using m_fAxisStepDistancePx as the pixels-per-unit step. Wheel zooming,
 * rectangle drags, pan drags and the public zoom methods change the view through SetZoomCenter and
 * SetZoomScale, which raise cancellable before-events and after-events. Most callers then call
 * HandleViewChanged, which frees dependent draw data and sets the dirty flags that are checked
 * before rendering. Pointer down, up, click and move events are offered in a fixed order to the
 * title, scroll bars, legend box, annotations, rendered titles, event markers and overridable
 * hooks. OnPropChanged turns bit-coded property changes into decisions about which draw data to
 * free, and derived classes supply series, annotations, markers, data bounds and zoom options
 * through abstract members.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Input;

using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.Wpf.ChartingMVVM.Annotations;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.EventMarkers;
using Arction.Wpf.ChartingMVVM.Titles;
using Arction.Wpf.ChartingMVVM.SeriesRound;
using Arction.Wpf.ChartingMVVM.SeriesPolar;

using PointFloatRD = Arction.RenderingDefinitions.PointFloat;

namespace Arction.Wpf.ChartingMVVM.Views.ViewRound
{
	/// <summary>
	/// Base class for Smith -and Polar views.
	/// </summary>
	[
	Serializable,
	TypeConverter(typeof(GeneralTypeConverter)),
	Description("Base class for Smith -and Polar views.")
	]
    public abstract class ViewRoundBase : View2D
    {
		/// <summary>
		/// Single-bit masks that OnPropChanged tests against uPropertyCode with a bitwise AND, so
		/// one code can carry several of them at once. AutoSizeMargins_Changed sends PropCodePivot
		/// when the flag really changes.
		/// </summary>
		private const uint PropCodeSize = 1u;
		private const uint PropCodeSeriesData = 2u;
		private const uint PropCodeTitleAtt = 16u;
		private const uint PropCodeSeriesContent = 32u;
		private const uint PropCodeLines = 64u;
		private const uint PropCodeAxis = 128u;
		private const uint PropCodePivot = 1024u;
		private const uint PropCodePosition = 8192u;

		/// <summary>
		/// Backing value of ZoomScale. The getter reads this field, not the dependency property, so
		/// SetZoomScale writes both. It has no NonSerialized attribute, so the zoom level survives
		/// serialization while the pixel geometry is rebuilt in OnDeserialized.
		/// </summary>
		internal double m_dZoomScale = 1.0;
		/// <summary>
		/// Zoom center in unit-circle coordinates. SetZoomCenter changes this object in place
		/// through SetValues, so any code that must remember an earlier center (prevCenter, the
		/// zoom history) builds a new PointUnitCircle from its X and Y. OnPropChanged re-centers
		/// the view when this object is the changed item.
		/// </summary>
		protected PointUnitCircle m_pucZoomCenter;

		[NonSerialized]
		protected float m_fDiameterNaturalPx = float.NaN;
		[NonSerialized]
		internal double m_dChartDiameter;
		[NonSerialized]
		protected double m_dOuterRadSq;
		[NonSerialized]
		internal double m_dMarkersDiameter;
		[NonSerialized]
		internal float m_fAxisStepDistancePx;
		[NonSerialized]
		private PointFloatRD m_pfChartCenter = new PointFloatRD(float.NaN, float.NaN);
		[NonSerialized]
		internal PointFloatRD m_pfMouseDownPosition;
		[NonSerialized]
		internal PointFloatRD m_pfMouseDownZoomCenter;
		[NonSerialized]
		private bool m_bErrorPanning;
		[NonSerialized]
		private PointInt m_pointErrorMouseDownPosition;
		[NonSerialized]
		private PointInt m_pointMouseUpPosition;
		/// <summary>
		/// Guards Construct against a second call; being serialized, it keeps its value through
		/// serialization.
		/// </summary>
		private bool m_bConstructed;
		[NonSerialized]
		private int m_iChartOpObjectcsCount;
		
		/// <summary>
		/// Set through SetSizingDirty and consumed by UpdateViewDirty, which calls
		/// HandleViewChanged. HandleViewChanged also clears it.
		/// </summary>
		private bool m_bSizingDirty;
		/// <summary>
		/// Owned legend box: SetLegendBox disposes it when it is replaced, and Dispose disposes it
		/// with the view.
		/// </summary>
		internal LegendBoxRound m_legendBox;
		[NonSerialized]
		private Stack<ZoomingAreaUC> m_zoomHistory = new Stack<ZoomingAreaUC>(10);
		[NonSerialized]
		internal List<DrawData> m_vectMaskContents = new List<DrawData>();
		[NonSerialized]
		internal List<BatchTextDrawItem> m_lstTitlesRenderedDuringLastFrame;
		[NonSerialized]
		internal List<BatchTextDrawItem> m_lstSeriesTitlesRenderedDuringLastFrame;
		[NonSerialized]
		private bool m_bZoomMouseHasMoved = true;
		[NonSerialized]
		private DrawData m_ddViewContentsMask;        
		/// <summary>
		/// Series picked by the last successful TryMagnetizeToSeries; it keeps its previous value
		/// when no series qualifies.
		/// </summary>
		internal SeriesBaseRound seriesFound;
		[NonSerialized]
		protected bool m_bViewDirty = true;
		/// <summary>
		/// Set whenever SetZoomScale accepts a change and cleared by SetViewToBitmap; serialized,
		/// unlike m_bViewDirty.
		/// </summary>
		internal bool m_bZoomScaleDirty = true;
		[NonSerialized]
		protected bool m_bContentMaskDirty = true;
		
		// Evemt
		[Description("The delegate to use for handlers that receive the BeforePanning event.")]
		public delegate void BeforePanningEventHandler(object sender, BeforePanningRoundEventArgs e);
		[Description("The delegate to use for handlers that receive the BeforeZooming event.")]
		public delegate void BeforeZoomingEventHandler(object sender, BeforeZoomingRoundEventArgs e);
		[Description("The delegate to use for handlers that receive the Panned event.")]
		public delegate void PannedEventHandler(object sender, PannedRoundEventArgs e);
		[Description("The delegate to use for handlers that receive the Zoomed event.")]
		public delegate void ZoomedEventHandler(object sender, ZoomedRoundEventArgs e);

		/// <summary>
		/// Handler fields behind the four events. They are NonSerialized so subscribers are not
		/// written with the view, and each Fire method checks its field for null before invoking
		/// it.
		/// </summary>
		[NonSerialized]
		private BeforeZoomingEventHandler m_fhBeforeZooming;
		[NonSerialized]
		private ZoomedEventHandler m_fhAfterZooming;
		[NonSerialized]
		private BeforePanningEventHandler m_fhBeforePanning;
		[NonSerialized]
		private PannedEventHandler m_fhAfterPanning;

		/// <summary>
		/// Custom add and remove accessors store subscribers in the private fields, which the Fire
		/// methods read.
		/// </summary>
		[Category("Chart")]
		[Description("Zooming is about to start.")]
		public event BeforeZoomingEventHandler BeforeZooming
		{
			add { m_fhBeforeZooming += value; }
			remove { m_fhBeforeZooming -= value; }
		}
		[Category("Chart")]
		[Description("Zooming has ended.")]
		public event ZoomedEventHandler Zoomed
		{
			add { m_fhAfterZooming += value; }
			remove { m_fhAfterZooming -= value; }
		}
		[Category("Chart")]
		[Description("Panning is about to start.")]
		public event BeforePanningEventHandler BeforePanning
		{
			add { m_fhBeforePanning += value; }
			remove { m_fhBeforePanning -= value; }
		}
		[Category("Chart")]
		[Description("Panning has ended.")]
		public event PannedEventHandler Panned
		{
			add { m_fhAfterPanning += value; }
			remove { m_fhAfterPanning -= value; }
		}
        
		#region Dependency Properties

		/// <summary>
		/// Default 1.0. ZoomScale_Changed applies a new value through SetZoomScale, which writes
		/// the value back with SetValue; at that point the field already matches, so the nested
		/// callback does nothing.
		/// </summary>
		public static readonly DependencyProperty ZoomScaleProperty
			= DependencyProperty.Register("ZoomScale", typeof(double), typeof(ViewRoundBase),
			  new PropertyMetadata(1.0, ZoomScale_Changed));

		/// <summary>
		/// Default false. The getter reads the dependency property, while the callback compares
		/// against m_bAutoSizeMargins.
		/// </summary>
		public static readonly DependencyProperty AutoSizeMarginsProperty =
			DependencyProperty.Register("AutoSizeMargins", typeof(bool), typeof(ViewRoundBase),
			  new PropertyMetadata(false, AutoSizeMargins_Changed));

		/// <summary>
		/// Default null; Construct assigns a hidden ThinBorder through CreatetbMarginBorder.
		/// </summary>
		public static readonly DependencyProperty BorderProperty
			= DependencyProperty.Register("Border", typeof(ThinBorder), typeof(ViewRoundBase),
			  new PropertyMetadata(null, Border_Changed));

		#endregion

		/// <summary>
		/// Overrides the inherited Margins metadata for this type only: default Thickness(10, 30,
		/// 10, 10), keeping the ViewBase change and coerce callbacks.
		/// </summary>
		static ViewRoundBase()
		{
			ViewBase.MarginsProperty.OverrideMetadata(typeof(ViewRoundBase),
				new PropertyMetadata(new Thickness(10, 30, 10, 10),
					new PropertyChangedCallback(ViewBase.Margins_Changed),
					new CoerceValueCallback(new ChartNode.CoerceValueHandler(ViewBase.MarginsProperty_Coerce).Invoke)));
		}

		#region Abstract members

		/// <summary>
		/// Called by Construct while the object is still being built, so an override must not
		/// depend on state that a derived constructor body sets.
		/// </summary>
		protected abstract void CreateLegendBox();

		/// <summary>
		/// Rectangle that ZoomToData widens to the view aspect ratio and passes to
		/// ApplyZoomRectangle.
		/// </summary>
		protected abstract RectangleXYF GetDataBounds();

		/// <summary>
		/// Returns the snapped point for one series and its squared distance; the public overload
		/// below keeps the series with the smallest distance.
		/// </summary>
		internal abstract PointFloatRD TryMagnetizeToSeries(PointFloatRD coord, SeriesBaseRound series, out double distanceSq);

		internal abstract void GetNearestPointOnSeries(PointFloatRD coord, SeriesBaseRound series, out double distanceSq, out double xValue, out double yValue);

		/// <summary>
		/// Enumerates series as objects; the click and move handlers cast each item to
		/// ILegendBoxObjectContainer or DraggableObject.
		/// </summary>
		internal abstract IEnumerator GetSeriesEnumerator();

		internal abstract ChartCollection<AnnotationRound> GetAnnotations(bool userInteractiveOnly = false);

		internal abstract List<SeriesBaseRound> GetSeries();

		internal abstract IEnumerator<RoundEventMarkerBase> GetEventMarkers(bool userInteractiveOnly = false);

		/// <summary>
		/// Used by ZoomToLabelsArea to turn a zoom factor into a radius in pixels.
		/// </summary>
		protected abstract double CalcRadius(double zoomFactor);

		/// <summary>
		/// Read by nearly all zoom and pointer code; the button-down and button-up paths use its
		/// result without a null check.
		/// </summary>
		internal abstract ZoomPanOptionsRound GetZoomPanOptions();

		#endregion

        /// <summary>
        /// Both constructors run Construct after the base constructor, so a derived override of
        /// Construct runs before the derived constructor body, although derived field initializers
        /// have already run.
        /// </summary>
        internal ViewRoundBase():base()
        {
			Construct();
        }
        internal ViewRoundBase(LightningChart chart):base(chart)
        {
			Construct();
        }

		/// <summary>
		/// Builds the view once, in order: engine subscription, zoom center, margins, background
		/// fill, legend box, zoom options, control size, natural diameter, default zoom, title
		/// lists and border. A second call throws.
		/// </summary>
		protected virtual void Construct()
		{			
			if(m_bConstructed)
			{
				throw new Exception("The function cannot be called more than once");
			}
			// LC is null when the view is built without a chart; OnRefBranchAdded subscribes later
			// when it becomes available.
			if(LC != null) LC.RenderingEngineChanged += new LightningChart.RenderingEngineChangedHandler(LC_OnRenderingEngineChanged);
			
			m_pucZoomCenter = new PointUnitCircle(0, 0, this);
			// A dependency property callback runs only when the value changes, so setting zero
			// first makes the following default assignment a real change, and Margins_Changed runs
			// even if the default was already in place.
			Margins = new Thickness(0);
			Margins = new Thickness(10, 30, 10, 10);
			
			// The fill and legend box are created before sizing because SetControlSize frees
			// legend-related and series draw data.
			CreateFillGraph();
			
			CreateLegendBox();
			
			// Must come before anything that calls GetZoomPanOptions.
			CreateZoomPanOptions();

			if(LC != null)
			{              
				// Without LC, a 100 x 100 control size is used so that m_rctView gets a non-empty
				// size.
				SetControlSize(LC.m_iControlWidth, LC.m_iControlHeight);
			}
			else
			{
				SetControlSize(100, 100);
			}

			// Computed after SetControlSize because it reads m_rctView.
			m_fDiameterNaturalPx = CalcDiameterNaturalPx();
			// Returns at once when LC is null; OnRefBranchAdded repeats it on first attachment.
			SetZoomCenterAndScaleToDefault(true);

			m_lstTitlesRenderedDuringLastFrame = new List<BatchTextDrawItem>(10);
			m_lstSeriesTitlesRenderedDuringLastFrame = new List<BatchTextDrawItem>(10);

			// Marked constructed before the border is created, so CreatetbMarginBorder overrides
			// run on a constructed view.
			m_bConstructed = true;
			CreatetbMarginBorder();            
		}

		#region Event hendling methods for properties

		/// <summary>
		/// Dependency-property callback for a legend box property; it applies the new value through
		/// SetLegendBox and then reports a change with code 0.
		/// </summary>
		internal static void LegendBox_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ViewRoundBase parent = (ViewRoundBase)d;
			LegendBoxRound newValue = (LegendBoxRound)e.NewValue;

			// Skips only when the same non-null box is set again; a null value always passes to
			// SetLegendBox, which disposes the old box.
			if (parent.m_legendBox == newValue && newValue != null) return;

			parent.SetLegendBox(newValue);

			parent.HandlePropChanged(0, null);
		}

		/// <summary>
		/// Applies an external ZoomScale value through SetZoomScale with events. For example,
		/// setting 2.0 at scale 1.0 raises BeforeZooming; if it is not cancelled, the field becomes
		/// 2.0 and the view is marked changed.
		/// </summary>
		private static void ZoomScale_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ViewRoundBase view = d as ViewRoundBase;
			double newValue = (double)e.NewValue;

			// Compares with the field, not the old property value, so the nested SetValue from
			// SetZoomScale ends here.
			if (view.m_dZoomScale != newValue)
			{
				if (view.SetZoomScale(newValue, true))
				{
					view.HandleViewChanged();
				}
				// Reports the change only while the view is dirty, which after an accepted change
				// HandleViewChanged guarantees.
				if (view.m_bViewDirty)
				{
					view.HandlePropChanged(0, null);
				}
			}
		}

		/// <summary>
		/// Copies the flag into m_bAutoSizeMargins and recomputes margins only on a real change;
		/// otherwise it still reports a change, but with code 0.
		/// </summary>
		private static void AutoSizeMargins_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ViewRoundBase view = (ViewRoundBase)d;
			bool newValue = (bool)e.NewValue;
			uint uPropertyCode = 0;

			if (newValue != view.m_bAutoSizeMargins)
			{
				view.m_bAutoSizeMargins = newValue;
				view.HandleMarginsChanged();
				uPropertyCode = PropCodePivot;
			}

			view.HandlePropChanged(uPropertyCode, null);
		}

		/// <summary>
		/// Stores the new ThinBorder in m_tbMarginBorder and reports a change while m_bViewDirty is
		/// set.
		/// </summary>
		private static void Border_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ViewRoundBase view = (ViewRoundBase)d;
			ThinBorder newValue = (ThinBorder)e.NewValue;

			if (newValue != view.m_tbMarginBorder)
			{
				view.m_tbMarginBorder = newValue;
			}
			if (view.m_bViewDirty)
			{
				view.HandlePropChanged(0, null);
			}
		}
		#endregion

		#region Properties

		/// <summary>
		/// Both accessors go through the dependency property; Border_Changed keeps m_tbMarginBorder
		/// in step.
		/// </summary>
		[Category("Chart")]
		[Description("Border Options")]
		public ThinBorder Border
		{
			get { return (ThinBorder)GetValue(BorderProperty); }
			set { SetValue(BorderProperty, value); }
		}

		[Description("Current zooming level.")]
		[Category("Chart")]
		public double ZoomScale
		{
			// Reads m_dZoomScale, which SetZoomScale updates before raising Zoomed, so handlers
			// see the new scale.
			get { return m_dZoomScale; }
			set { SetValue(ZoomScaleProperty, value); }
		}

		/// <summary>
		/// Changes reach the view through AutoSizeMargins_Changed.
		/// </summary>
		[Description("Automatically size margins based on LegendBox position and size. This is a dependency property.")]
		[DefaultValue(false)]
		public bool AutoSizeMargins
		{
			get { return (bool)GetValue(AutoSizeMarginsProperty); }
			set { SetValue(AutoSizeMarginsProperty, value); }
		}

		#endregion

		/// <summary>
		/// Replaces the margin border. It disposes the previous one only if it is a different
		/// object, attaches a non-null value to this view, and for null builds a hidden default
		/// through CreatetbMarginBorder.
		/// </summary>
		private void SetMarginBorderPrivate(ThinBorder value)
		{
			if (m_tbMarginBorder != null && m_tbMarginBorder != value)
			{
				m_tbMarginBorder.Dispose();
			}
			m_tbMarginBorder = value;

			if (m_tbMarginBorder != null)
			{
				m_tbMarginBorder.OnRefBranchAdded(this);
			}
			else
			{
				CreatetbMarginBorder();
			}
		}

		/// <summary>
		/// Creates a hidden border owned by this view. SetCurrentValue changes the values without
		/// removing any binding set on the properties.
		/// </summary>
		protected virtual void CreatetbMarginBorder()
		{
			m_tbMarginBorder = new ThinBorder(this, false);              
			// Raises Border_Changed, which finds the field already equal to the new value.
			SetCurrentValue(ViewRoundBase.BorderProperty, m_tbMarginBorder);
			m_tbMarginBorder.SetCurrentValue(ThinBorder.VisibleProperty, false);
		}

		/// <summary>
		/// Replaces the graph background with a radial gradient fill built from the default
		/// background colors and pushes it into GraphBackgroundProperty.
		/// </summary>
		private void CreateFillGraph()
		{
			if (m_fillGraph != null) m_fillGraph.Dispose();

			m_fillGraph = new Fill(this);

			// CalcColor fills both the UI color and its ARGB copy from the default, so the two
			// stay consistent before the values are pushed with SetCurrentValue.
			ChartTools.CalcColor(ref m_fillGraph.m_colorUI, DefaultColors.GraphBackground_Color, ref m_fillGraph.m_colorArgb);
			ChartTools.CalcColor(ref m_fillGraph.m_colorGradientUI, DefaultColors.GraphBackground_GradientColor, ref m_fillGraph.m_colorGradientArgb);
			
			m_fillGraph.m_enumGradientFillType = GradientFill.Radial;
			m_fillGraph.SetCurrentValue(Fill.ColorProperty, m_fillGraph.m_colorUI);
			m_fillGraph.SetCurrentValue(Fill.GradientColorProperty, m_fillGraph.m_colorGradientUI);
			m_fillGraph.SetCurrentValue(Fill.GradientFillProperty, m_fillGraph.m_enumGradientFillType);

			// SetCurrentValue keeps any binding on GraphBackground.
			this.SetCurrentValue(View2D.GraphBackgroundProperty, m_fillGraph);
		}

		/// <summary>
		/// With disposing true, it frees draw data, unsubscribes from LC, and disposes annotations,
		/// rendered title items, legend box, border, zoom center and mask contents. References are
		/// dropped in both cases, and the base class is disposed last.
		/// </summary>
		protected override void Dispose(bool disposing)
        {
			if (disposing)
			{
				FreeDrawData();
				// Removing a new delegate instance works because delegates compare equal when
				// target and method match.
				if (ExtensionsClass.IsValid(LC, false)) LC.RenderingEngineChanged -= new LightningChart.RenderingEngineChangedHandler(LC_OnRenderingEngineChanged);

				// Annotations are listed through the abstract GetAnnotations, so a derived
				// collection is disposed here as well.
				ChartCollection<AnnotationRound> annots = GetAnnotations(false);
				if (annots != null)
				{
					foreach (AnnotationRound a in annots)
					{
						a.Dispose();
					}
				}
				if (m_lstTitlesRenderedDuringLastFrame != null)
				{
					ExtensionsClass.DisposeItems<BatchTextDrawItem>(m_lstTitlesRenderedDuringLastFrame);
				}
				if (m_lstSeriesTitlesRenderedDuringLastFrame != null)
				{
					ExtensionsClass.DisposeItems<BatchTextDrawItem>(m_lstSeriesTitlesRenderedDuringLastFrame);
				}
				if (m_legendBox != null)
				{
					m_legendBox.Dispose();
				}
				if (m_tbMarginBorder != null)
				{
					m_tbMarginBorder.Dispose();
				}
				if(m_pucZoomCenter != null)
				{
					m_pucZoomCenter.Dispose();
				}
				
				ExtensionsClass.DisposeItems<DrawData>(m_vectMaskContents);
			}

			// Runs for disposing false too, so a finalizer path also drops the references.
			m_tbMarginBorder = null;
			m_lstSeriesTitlesRenderedDuringLastFrame = null;
			m_lstTitlesRenderedDuringLastFrame = null;
			m_legendBox = null;
			m_vectMaskContents = null;
			m_ddViewContentsMask = null;
			m_pucZoomCenter = null;
            
            base.Dispose(disposing);
        }

		/// <summary>
		/// The choice stays in m_resourcesToFree and is also used by later FreeDrawData calls.
		/// </summary>
		internal void FreeDrawDataFor(ResourcesToFree resourcesToFree)
		{
			m_resourcesToFree = resourcesToFree;
			FreeDrawData();
		}

        /// <summary>
        /// Frees this view's cached rendering resources: markers, zoom band, annotations with the
        /// stored resource choice, legend box, background fill, the contents mask, and mask
        /// contents, then the base data.
        /// </summary>
        internal override void FreeDrawData()
        {
			FreeMarkersDrawData(false);
			FreeZoomDrawData();
			FreeAnnotationsDrawData(m_resourcesToFree);
			if (m_legendBox != null)
			{
				m_legendBox.FreeDrawData();
			}
			if (m_fillGraph != null) m_fillGraph.ReleaseDrawData();
			// Nulling after disposal makes GetContentsMaskDrawData rebuild the mask even if the
			// dirty flag is clear.
			ExtensionsClass.SafeDispose(m_ddViewContentsMask);
			m_ddViewContentsMask = null;
			ExtensionsClass.DisposeItems<DrawData>(m_vectMaskContents);
            base.FreeDrawData();
        }

        /// <summary>
        /// Releases draw data of every event marker from GetEventMarkers; creatingDeviceOrDisposing
        /// is passed through to each marker.
        /// </summary>
        public virtual void FreeMarkersDrawData(bool creatingDeviceOrDisposing = false)
        {
			IEnumerator<RoundEventMarkerBase> eventMarkers = GetEventMarkers(false);
			// A null enumerator means the derived view has no markers.
			if (eventMarkers == null)
			{
				return;
			}
			while (eventMarkers.MoveNext())
			{
				eventMarkers.Current.FreeDrawData(creatingDeviceOrDisposing);
			}
        }

		internal void FreeAnnotationsDrawData(ResourcesToFree resourcesToFree = ResourcesToFree.Default)
		{
			ChartCollection<AnnotationRound> annots = GetAnnotations(false);
			if(annots != null)
			{
				foreach(AnnotationRound a in annots)
				{
					a.FreeDrawData(resourcesToFree);
				}
			}
		}

		/// <summary>
		/// Frees every series from GetSeries, which must not return null here because foreach would
		/// throw.
		/// </summary>
		internal override void FreeSeriesDrawData(bool creatingDeviceOrDisposing = false)
		{
			foreach (SeriesBaseRound series in GetSeries())
			{
				series.FreeDrawData(creatingDeviceOrDisposing);
			}
		}

		/// <summary>
		/// Series titles are freed separately from the view titles because each series owns its
		/// title draw data.
		/// </summary>
		internal override void FreeTitlesDrawData()
		{
			base.FreeTitlesDrawData();
			foreach (SeriesBaseRound series in GetSeries())
			{
				series.FreeTitleDrawData();
			}
		}

		/// <summary>
		/// Releases the fills of both zoom rectangles before the base frees its own zoom data.
		/// </summary>
		protected override void FreeZoomDrawData()
		{
			ZoomPanOptionsRound zpo = GetZoomPanOptions();
			if(zpo != null)
			{	
				if(zpo.ZoomOutRectFill != null) zpo.ZoomOutRectFill.ReleaseDrawData();
				if(zpo.ZoomRectFill != null) zpo.ZoomRectFill.ReleaseDrawData();
			}
			base.FreeZoomDrawData();
		}

		/// <summary>
		/// Re-parents the view and its children. It moves the RenderingEngineChanged subscription
		/// from the old LC to the new one, applies size and default zoom on first attachment, and
		/// forwards the call to markers, annotations, legend box and series, OR-ing their
		/// initialization flags into the result.
		/// </summary>
		internal override bool OnRefBranchAdded(IChartNodeInt target)
		{
			// Set a flag to remember if the node is a new one that has to be given default settings
			bool bWasNull = target != null ? LC == null : false;

			// Unregister to RenderingEngineChanged event
			if (ExtensionsClass.IsValid(LC, false)) LC.RenderingEngineChanged -= new LightningChart.RenderingEngineChangedHandler(LC_OnRenderingEngineChanged);

			// The base call can change LC, which is why the subscription was removed before it and
			// is added again after it.
			bool bInitialization = base.OnRefBranchAdded(target);
			if (ExtensionsClass.IsValid(LC, false))
			{
				LC.RenderingEngineChanged += new LightningChart.RenderingEngineChangedHandler(LC_OnRenderingEngineChanged);

				// bWasNull is true only when LC was null before and a target was given, so size
				// and zoom are reset only the first time the view gets LC.
				if (bWasNull)
				{
					SetControlSize(LC.m_iControlWidth, LC.m_iControlHeight);
					SetZoomCenterAndScaleToDefault(true);
				}
			}

			// Null entries are skipped because the enumerator may yield them.
			IEnumerator<RoundEventMarkerBase> eventMarker = GetEventMarkers(false);
            if (eventMarker != null)
            {
                while (eventMarker.MoveNext())
                {
                    if (eventMarker.Current != null)
                    {
                        bInitialization |= eventMarker.Current.OnRefBranchAdded(this);
                    }
                }
            }

            ChartCollection<AnnotationRound> annots = GetAnnotations(false);
			if (annots != null)
			{
				foreach (AnnotationRound a in annots)
				{
					if (a != null)
					{
						bInitialization |= a.OnRefBranchAdded(this);
					}
				}
			}
			if (m_legendBox != null)
			{
				bInitialization |= m_legendBox.OnRefBranchAdded(this);
			}

			// GetSeries is called once and the same list is used for the count check and the
			// forwarding loop.
			List<SeriesBaseRound> lstOldSeries = GetSeries();
			int NewCount = lstOldSeries.Count;
			// For example, if the count goes from 3 to 4, cached series geometry and the legend
			// layout are rebuilt before the new series is attached.
			if (NewCount != m_iChartOpObjectcsCount)
			{
			   FreeSeriesDrawData(false);

				if (m_legendBox != null && m_legendBox.m_bVisible)
				{
					PositionLegendBox();
				}
				m_iChartOpObjectcsCount = NewCount;
			}

			// Every series is re-attached, not only new ones, and each result is OR-ed into
			// bInitialization.
			foreach (SeriesBaseRound series in lstOldSeries)
			{
				bInitialization |= series.OnRefBranchAdded(this);
			}

			return bInitialization;
		}

		#region Serialization and Cloning

		/// <summary>
		/// Non-serialized fields come back with default values after deserialization, so each is
		/// restored to the value its initializer or Construct would give; the natural diameter is
		/// then recomputed from m_rctView.
		/// </summary>
		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			// Set to NaN first, then recomputed at the end once all other fields are valid.
			m_fDiameterNaturalPx = float.NaN;
			m_dChartDiameter = 0;
			m_dOuterRadSq = 0;
			m_dMarkersDiameter = 0;
			m_fAxisStepDistancePx = 0;
			m_pfChartCenter = new PointFloatRD(float.NaN, float.NaN);
			m_pfMouseDownPosition = new PointFloatRD();
			m_pfMouseDownZoomCenter = new PointFloatRD();
			m_bErrorPanning = false;
			m_pointErrorMouseDownPosition = new PointInt();
			m_pointMouseUpPosition = new PointInt();
			// Zoom history is not serialized, so a restored view starts with an empty stack.
			m_zoomHistory = new Stack<ZoomingAreaUC>(10);
			m_vectMaskContents = new List<DrawData>();
			m_iChartOpObjectcsCount = 0;
			m_bZoomMouseHasMoved = true;
			m_bViewDirty = true;
			m_bContentMaskDirty = true;
			m_lstTitlesRenderedDuringLastFrame = new List<BatchTextDrawItem>(10);
			m_lstSeriesTitlesRenderedDuringLastFrame = new List<BatchTextDrawItem>(10);
			m_ddViewContentsMask = null;
			// Needs m_rctView, which deserialization has restored.
			m_fDiameterNaturalPx = CalcDiameterNaturalPx();
		}

		/// <summary>
		/// Besides the base copy, only the series count is copied; every other private value is
		/// left as the clone created it.
		/// </summary>
		protected override void ClonePrivates(Freezable sourceFreezable)
		{
			base.ClonePrivates(sourceFreezable);
			ViewRoundBase source = sourceFreezable as ViewRoundBase;

			// Keeps the clone from seeing a count change on its first OnRefBranchAdded.
			m_iChartOpObjectcsCount = source.m_iChartOpObjectcsCount;
		}

		#endregion

		/// <summary>
		/// Pixel position of the unit-circle origin; the setter is private and goes through
		/// SetChartCenter.
		/// </summary>
		internal PointFloatRD ChartCenter
		{
			get
			{
				return m_pfChartCenter;
			}
			private set
			{
				SetChartCenter(value);
			}
		}

		/// <summary>
		/// Marks the contents mask dirty only when the center really moves, so repeated calls with
		/// the same point keep the cached mask.
		/// </summary>
		internal void SetChartCenter(PointFloatRD value)
		{
			// PointFloatRD values are compared with the != operator.
			if (m_pfChartCenter != value)
			{
                m_bContentMaskDirty = true;
				m_pfChartCenter = value;
			}
		}

		/// <summary>
		/// This function is called before making any changes that will change to the final view/zoom.
		/// Overriden functions of derived class should implement checks/actions needed before changing the zoom
		/// if the change is legal.
		/// </summary>
		/// <param name="newCenter"></param>
		/// <param name="emitEvents"></param>
		/// <returns></returns>
		protected virtual bool SetZoomCenter(PointUnitCircle newCenter, bool emitEvents = true)
		{
			// A fresh copy is needed because m_pucZoomCenter is changed in place below; Panned
			// then receives the center as it was before the change.
			PointUnitCircle prevCenter = new PointUnitCircle(m_pucZoomCenter.X, m_pucZoomCenter.Y);

			// Returns false and raises no event when the new center equals the current one.
			if (m_pucZoomCenter == newCenter) return false;
			
			bool bAllow = true;

			// Fire the BeforePanning event.
			if (emitEvents)
			{
				// The Fire method returns the Cancel flag, so true from a handler blocks the
				// change. With emitEvents false the change is always applied.
				bAllow = !FireBeforePanningEvent(newCenter);
			}

			// Check if the user wants to allow this
			if (bAllow)
			{
				// Updates the existing object in place, so other holders of m_pucZoomCenter see
				// the new values.
				m_pucZoomCenter.SetValues(newCenter);
			}

			if (emitEvents && bAllow)
			{
				// Fire the Panned event.
				FirePannedEvent(prevCenter);
			}
			
			// True means the center was changed; callers combine this with SetZoomScale using | to
			// decide whether to call HandleViewChanged.
			return bAllow;
		}

		/// <summary>
		/// This function is called before making any changes that will change to the final view/zoom.
		/// Overriden functions of derived class should implement checks/actions needed before changing the zoom
		/// if the change is legal.
		/// </summary>
		/// <param name="newZoomScale"></param>
		/// <param name="emitEvents"></param>
		/// <returns></returns>
		protected bool SetZoomScale(double newZoomScale, bool emitEvents = true)
		{
			// -----------------------------------
			// === Event handling  ===

			if (newZoomScale == m_dZoomScale) return false;
			// Captured before the assignment so that Zoomed reports the previous scale.
			double dPreviousValue = m_dZoomScale;
			
			bool bAllow = true;
			// Fire the BeforeZooming event.
			if (emitEvents)
			{
				// The handler sees the requested value cast to float, before any sign change.
				bAllow = !FireBeforeZoomingEvent((float)newZoomScale);
			}

			if (bAllow)
			{
				// A negative request is stored as its absolute value; for example, -2.0 becomes
				// 2.0.
				if (newZoomScale < 0)
				{
					newZoomScale = -newZoomScale;
				} 
				m_dZoomScale = newZoomScale;
				// Writing the property re-enters ZoomScale_Changed, which finds the field already
				// equal and returns.
				SetValue(ViewRoundBase.ZoomScaleProperty, newZoomScale);

                // Change m_dZoomScale to force the control to refresh the zoom
				m_bZoomScaleDirty = true;
			}

			// Zoomed is raised after the field and property hold the new value.
			if (emitEvents && bAllow)
			{
				// Fire the AfterZooming event.
				FireAfterZoomingEvent((float)dPreviousValue);
			}

			// True means the scale was changed.
			return bAllow;
		}

		/// <summary>
		/// Converts a pixel position of the chart center into a zoom center. For example, with
		/// margin center (300, 200), step 100 and position (400, 200), tmp is (-1, 0), so the zoom
		/// center is (-1, 0).
		/// </summary>
		private PointUnitCircle CalcUCenter(PointFloatRD mfMousePosition)
		{
			// Division by the step turns the pixel offset into unit-circle units.
			PointFloatRD tmp = (m_pfMarginCenter - mfMousePosition) / m_fAxisStepDistancePx;

			// Y is negated because pixel Y grows downward while unit-circle Y grows upward.
			PointUnitCircle ret = new PointUnitCircle(tmp.X, -tmp.Y, null);

			return ret;
		}

		/// <summary>
		/// Inverse of CalcUCenter: it gives the pixel chart center for a zoom center.
		/// </summary>
		private PointFloatRD CalcCenter(PointUnitCircle pfUCenter)
		{
			PointFloatRD p1 = m_pfMarginCenter;
            PointFloatRD p2 = new PointFloatRD((float)pfUCenter.X, -(float)pfUCenter.Y);
            // Continuing the example, (300, 200) - (-1, 0) * 100 = (400, 200), the same position
            // CalcUCenter started from.
            PointFloatRD ret = p1 - p2 * m_fAxisStepDistancePx;

			return ret;
		}


		/// <summary>
		/// Any engine change invalidates view geometry and cached draw data through
		/// HandleViewChanged.
		/// </summary>
		private void LC_OnRenderingEngineChanged(RendererDeviceType devicetype, RenderDeviceInfo renderdevice, LightningChart sender, DateTime dtRenderingBegan)
		{
			HandleViewChanged();
		}

		internal float ChartDiameterPx
		{
			get
			{
				return (float)m_dChartDiameter;
			}
		}

		/// <summary>
		/// Zooms to the given rectangle while the chart update lock count is raised.
		/// </summary>
		/// <param name="startX"></param>
		/// <param name="startY"></param>
		/// <param name="stopX"></param>
		/// <param name="stopY"></param>
		internal void ZoomWithUpdateLock(int startX, int startY, int stopX, int stopY)
		{
			// Raises LC.m_iUpdateLockCount around Zoom, so the render checks inside the zoom path
			// see a non-zero count and skip LC.RenderChart. The monitor is held only while the
			// counter changes, not during Zoom.
			object lockObject = LC.UpdateLockObject;
			bool __lockWasTaken = false;
			try
			{
				System.Threading.Monitor.Enter(lockObject, ref __lockWasTaken);
				LC.m_iUpdateLockCount++;
			}
			finally
			{
				if (__lockWasTaken) System.Threading.Monitor.Exit(lockObject);
			}

			Zoom(startX, startY, stopX, stopY);

			lockObject = LC.UpdateLockObject;
			__lockWasTaken = false;
			try
			{
				System.Threading.Monitor.Enter(lockObject, ref __lockWasTaken);
				LC.m_iUpdateLockCount--;
			}
			finally
			{
				if (__lockWasTaken) System.Threading.Monitor.Exit(lockObject);
			}
		}

		/// <summary>
		/// Zooms by a relative factor around a pixel position and moves the zoom center according
		/// to that position.
		/// </summary>
		internal void ZoomByFactor(PointInt zoomCenterCoord, double dFactor)
		{
			if (LC == null) return;

			// Factors whose magnitude is below 0.001, including small negatives such as -0.0005,
			// become 0.001.
			if (Math.Abs(dFactor) < 0.001)
			{
				dFactor = 0.001;
			}

			// Convert from client to graph control coordinates
			PointFloatRD formSize = m_pfFormSizePx;
			PointFloatRD pfPoint = new PointFloatRD(zoomCenterCoord.X, zoomCenterCoord.Y);
			PointFloatRD ctrSize = pfPoint / formSize;
			PointFloatRD picSize = formSize / (float)dFactor;
			PointFloatRD pp1 = ctrSize * picSize;
			// This simplifies to P - (P - C) / d, where C is the view rectangle's center. For
			// example, with the view at (0, 0) sized 800 x 600, P = (600, 300) and d = 2, the
			// center point is 600 - 200 / 2 = 500 in X and stays 300 in Y.
			PointFloatRD pfCtrPoint = pfPoint - pp1 + ExtensionsClass.GetLocation(m_rctView) / formSize * picSize + ExtensionsClass.GetSize(m_rctView) / formSize * picSize / 2;

			// Zoom in.
			PointUnitCircle ucCenter = CoordsToUCValueInternal(pfCtrPoint, false);

            // Goes to the private overload, which multiplies the current scale by dFactor.
            ZoomByFactor(ucCenter, dFactor);
        }

        /// <summary>
        /// Applies a new center and the scale m_dZoomScale * dFactor while LC's update lock count
        /// is raised, then renders once if the count is back to zero and the view is dirty.
        /// </summary>
        private void ZoomByFactor(PointUnitCircle pucCenter, double dFactor)
        {
            bool bExitFlag = false;

			// Skips the whole update, events included, when the center equals the current one and
			// dFactor equals the current scale.
			if (m_pucZoomCenter != pucCenter || dFactor != m_dZoomScale)
			{
				object lockObject = LC.UpdateLockObject;
				bool __lockWasTaken = false;
				try
				{
					System.Threading.Monitor.Enter(lockObject, ref __lockWasTaken);
					LC.m_iUpdateLockCount++;
				}
				finally
				{
					if (__lockWasTaken) System.Threading.Monitor.Exit(lockObject);
				}

				// The non-short-circuit | makes both setters run even if the first returns true,
				// so a combined pan and zoom applies both and raises all their events.
				if (bExitFlag |
				   SetZoomCenter(pucCenter, true) |
				   SetZoomScale(m_dZoomScale * dFactor, true))
				{
					HandleViewChanged();
				}

				lockObject = LC.UpdateLockObject;
				__lockWasTaken = false;
				try
				{
					System.Threading.Monitor.Enter(lockObject, ref __lockWasTaken);
					LC.m_iUpdateLockCount--;
				}
				finally
				{
					if (__lockWasTaken) System.Threading.Monitor.Exit(lockObject);
				}

            }
            // Checked after the lock count is lowered, so an outer caller that still holds the
            // lock suppresses the render.
            if (LC.m_iUpdateLockCount == 0 && m_bViewDirty)
			{
                LC.RenderChart();
            }
        }

		/// <summary>
		/// Same pixel-to-center conversion as ZoomByFactor, but dFactor becomes the absolute zoom
		/// scale instead of a multiplier; at scale 2 with factor 3, ZoomByFactor gives 6 while this
		/// gives 3.
		/// </summary>
		internal void ZoomByFactorHAndW(PointInt pointMouseCoord, double dFactor)
		{
			if (LC == null) return;

			if (Math.Abs(dFactor) < 0.001)
			{
				dFactor = 0.001;
			}

			// Convert from client to graph control coordinates
			PointFloatRD formSize = m_pfFormSizePx;
			PointFloatRD pfPoint = new PointFloatRD(pointMouseCoord.X, pointMouseCoord.Y);
			PointFloatRD ctrSize = pfPoint / formSize;
			PointFloatRD picSize = formSize / (float)dFactor;
			PointFloatRD pp1 = ctrSize * picSize;
			PointFloatRD pfCtrPoint = pfPoint - pp1 + ExtensionsClass.GetLocation(m_rctView) / formSize * picSize + ExtensionsClass.GetSize(m_rctView) / formSize * picSize / 2;

			// Zoom in.
			PointUnitCircle ucCenter = CoordsToUCValueInternal(pfCtrPoint, false);

			// Passes the clamped factor on as the new scale.
			ZoomByFactorPrivate(ucCenter, dFactor);
		}

		/// <summary>
		/// Same locking, event and render flow as the private ZoomByFactor, except that the scale
		/// is set to dFactor.
		/// </summary>
		private void ZoomByFactorPrivate(PointUnitCircle pucCenter, double dFactor)
		{
			bool bExitFlag = false;

			if (m_pucZoomCenter != pucCenter || dFactor != m_dZoomScale)
			{
				object lockObject = LC.UpdateLockObject;
				bool __lockWasTaken = false;
				try
				{
					System.Threading.Monitor.Enter(lockObject, ref __lockWasTaken);
					LC.m_iUpdateLockCount++;
				}
				finally
				{
					if (__lockWasTaken) System.Threading.Monitor.Exit(lockObject);
				}

				// The single | keeps both setters running, as in ZoomByFactor.
				if (bExitFlag |
				   SetZoomCenter(pucCenter, true) |
				   SetZoomScale(dFactor, true))
				{
					HandleViewChanged();
				}

				lockObject = LC.UpdateLockObject;
				__lockWasTaken = false;
				try
				{
					System.Threading.Monitor.Enter(lockObject, ref __lockWasTaken);
					LC.m_iUpdateLockCount--;
				}
				finally
				{
					if (__lockWasTaken) System.Threading.Monitor.Exit(lockObject);
				}
			}

			if (LC.m_iUpdateLockCount == 0 && m_bViewDirty)
			{
				LC.RenderChart();
			}
		}

		/// <summary>
		/// Zooms the view to the given rectangle in control coordinates.
		/// </summary>
		/// <param name="pfRect"></param>
		internal void ApplyZoomRectangle(RectangleXYF pfRect)
		{
			// Zooms the view so that the given pixel rectangle fills the view width. The center
			// follows from the rectangle and the scale from the ratio of form width to rectangle
			// width.
			bool bExitFlag = false;

			// Normalizing first means width and height are used as sizes below.
			MathRoutines.NormalizeRectangle(ref pfRect);

			// Get graph control coordinate for the center of report rectangle
			PointFloatRD formSize = m_pfFormSizePx;
			PointFloatRD fsize = ExtensionsClass.GetSize(pfRect);
			// With the view rectangle at (0, 0) and the same size as the form, this is the
			// rectangle's own center; for example, (100, 50, 200, 100) gives (200, 100).
			PointFloatRD pfCtrPoint = ExtensionsClass.GetLocation(pfRect) + ExtensionsClass.GetLocation(m_rctView) / formSize * fsize + ExtensionsClass.GetSize(m_rctView) / formSize * fsize / 2;
			// useDip false because the rectangle is already in rendering pixels.
			PointUnitCircle pucCtrValue = CoordsToUCValueInternal(pfCtrPoint, false);

			// Make zooming    

			LC.LockUpdates();

			// For example, form width 800, scale 1 and rectangle width 200 give scale 4. The |
			// operators make both setters run.
			bool bChanged = bExitFlag |
					SetZoomCenter(pucCtrValue, true) |
					SetZoomScale((float)Math.Abs(formSize.X * m_dZoomScale / pfRect.Width), true);

			// This path uses LockUpdates and UnlockUpdates instead of changing the counter
			// directly.
			LC.UnlockUpdates(true);

			if (bChanged)
			{
				HandleViewChanged();
			}

			// As in the factor zooms, rendering happens only when no outer caller holds the update
			// lock.
			if (LC.m_iUpdateLockCount == 0 && m_bViewDirty)
			{
				LC.RenderChart();
			}
		}

		/// <summary>
		/// This function can be called when user wants to zoom the viewp, etc with a certain factor
		/// </summary>
		protected virtual void ZoomCenterChanged()
		{
			// Recomputes the pixel chart center from m_pucZoomCenter; OnPropChanged calls it when
			// the zoom center reports a change.
			if (m_pucZoomCenter != null)
			{
				SetChartCenter(CalcCenter(m_pucZoomCenter));
			}
		}

		/// <summary>
		/// Resets the zoom center to (0, 0) and the scale to 1; returns true if either changed and
		/// false when LC is null.
		/// </summary>
		private bool SetZoomCenterAndScaleToDefault(bool bEmitEvents = false)
		{
			if (LC == null) return false;

			bool bRet = false;
			// The temporary center is disposed at the end of the using block, after SetZoomCenter
			// has applied its values through SetValues.
			using (PointUnitCircle pucCenter = new PointUnitCircle(0.0, 0.0, null))
			{
				bRet |= SetZoomCenter(pucCenter, !bEmitEvents);
			}
			// |= keeps the result true if only the center changed.
			bRet |= SetZoomScale(1.0, !bEmitEvents);
			return bRet;
		}

		/// <summary>
		/// After the base recomputes margins, the natural diameter and chart center follow the new
		/// m_rctView, and the view is invalidated.
		/// </summary>
		protected override void CalcMarginEffects()
		{
			base.CalcMarginEffects();

			// Recomputed before the center, because later scale calculations use the natural
			// diameter.
			m_fDiameterNaturalPx = CalcDiameterNaturalPx();
			if (m_pucZoomCenter != null)
			{
				SetChartCenter(CalcCenter(m_pucZoomCenter));
			}
			HandleViewChanged();
		}

		/// <summary>
		/// Uses the smaller side so the round chart fits both dimensions; an 800 x 600 view gives
		/// 600.
		/// </summary>
		private float CalcDiameterNaturalPx()
		{
			RectangleRD rc = m_rctView;
			return (float)Math.Min(rc.Width, rc.Height);
		}

		#region Client/Graph to Chart Coordinate Converting

		/// <summary>
		/// Convert client/Chart Control coordinates to universal circle coordinates.
		/// Values of point structure are filled with universal circle coordinates.
		/// </summary>
		public void CoordsToUCValue(ref PointFloat screenCoords, bool useDip = true)
		{
			// Throws ArgumentException when LC is null, because the DIP scale factors are read
			// from LC.
			if (LC == null) throw new ArgumentException();
			PointFloatRD center = ChartCenter;
			double scale = m_fAxisStepDistancePx;
			// With useDip the input is first scaled by LC.m_fScaleDX; then the center is
			// subtracted and the result is divided by the step. For example, center (400, 300),
			// step 100, no DIP and point (500, 200) give X = 1.
			screenCoords.X = (float)((((useDip ? LC.m_fScaleDX : 1.0) * screenCoords.X) - center.X) / scale);
			// Dividing by -scale flips the axis, so the same example gives Y = (200 - 300) / -100
			// = 1.
			screenCoords.Y = (float)((((useDip ? LC.m_fScaleDY : 1.0) * screenCoords.Y) - center.Y) / -scale);
		}

		/// <summary>
		/// Same conversion as CoordsToUCValue for the rendering engine's point type.
		/// </summary>
		internal void CoordsToUCValueInternal(ref PointFloatRD screenCoords, bool useDip = true)
		{
			if (LC == null) throw new ArgumentException();
            PointFloatRD center = ChartCenter;
            double scale = m_fAxisStepDistancePx;
			screenCoords.X = (float)((((useDip ? LC.m_fScaleDX : 1.0) * screenCoords.X) - center.X) / scale);
			screenCoords.Y = (float)((((useDip ? LC.m_fScaleDY : 1.0) * screenCoords.Y) - center.Y) / -scale);
        }

		/// <summary>
		/// Converts a copy and wraps the result in a PointUnitCircle that has no parent node.
		/// </summary>
		public PointUnitCircle CoordsToUCValue(PointFloat screenCoords, bool useDip = true)
		{
			CoordsToUCValue(ref screenCoords, useDip);

			return new PointUnitCircle(screenCoords.X, screenCoords.Y, null);
		}

		/// <summary>
		/// Same wrapper around the internal conversion; the zoom code calls it with useDip false.
		/// </summary>
		internal PointUnitCircle CoordsToUCValueInternal(PointFloatRD screenCoords, bool useDip = true)
		{
            CoordsToUCValueInternal(ref screenCoords, useDip);

			return new PointUnitCircle(screenCoords.X, screenCoords.Y, null);
        }

		/// <summary>
		/// Converts universal circle coordinates to client/Rendering control coordinates
		/// </summary>
		public void UCValueToCoord(ref PointFloat coords, bool useDip = true)//value is dependent on chart control Dips
		{
            // Inverse of CoordsToUCValue: unit-circle values are multiplied by the step, divided
            // by the DIP scale, and offset by the chart center. This overload does not check LC
            // for null.
            PointFloatRD center = ChartCenter;
            double scale = m_fAxisStepDistancePx;
            // With center (400, 300) and step 100, X = 1 maps back to 500.
            coords.X = (float)((coords.X * scale / (useDip ? LC.m_fScaleDX : 1.0)) + center.X);
			coords.Y = (float)((-coords.Y * scale / (useDip ? LC.m_fScaleDY : 1.0)) + center.Y);
		}

		internal void UCValueToCoordInternal(ref PointFloatRD coords, bool useDip = true)//value is dependent on chart control Dips
		{
			PointFloatRD center = ChartCenter;
			double scale = m_fAxisStepDistancePx;
            coords.X = (float)((coords.X * scale / (useDip ? LC.m_fScaleDX : 1.0)) + center.X);
            coords.Y = (float)((-coords.Y * scale / (useDip ? LC.m_fScaleDY : 1.0)) + center.Y);
        }

        /// <summary>
        /// Returns the converted copy, leaving the argument unchanged.
        /// </summary>
        public PointFloat UCValueToCoord(PointFloat ucValue, bool useDip = true)
        {
            UCValueToCoord(ref ucValue, useDip);

			return ucValue;
        }

        internal PointFloatRD UCValueToCoordInternal(PointFloatRD ucValue, bool useDip = true)
        {
            UCValueToCoordInternal(ref ucValue, useDip);

            return ucValue;
        }

        /// <summary>
        /// Passes through float, so unit-circle values are rounded to float precision before
        /// conversion.
        /// </summary>
        public PointFloat UCValueToCoord(PointUnitCircle ucValue, bool useDip = true)
		{
			PointFloat ret = new PointFloat((float)ucValue.X, (float)ucValue.Y);
			UCValueToCoord(ref ret, useDip);
			return ret;
		}

        #endregion

        /// <summary>
        /// This function is called before making any chage to the view.
        /// Custom methods in derived class should implement whatever checks
        /// and actions needed before making the change.
        /// If the change is legal, then function should call the base version first.
        /// </summary>
        /// <param name="oSender"></param>
        /// <param name="oItem"></param>
        /// <param name="uPropertyCode"></param>
        /// <param name="strPropertyName"></param>
        internal override void OnPropChanged(object oSender, object oItem, uint uPropertyCode, string strPropertyName)
		{
			// A change of the zoom center object itself moves the view: HandleViewChanged already
			// recomputes the chart center, and ZoomCenterChanged does it again.
			if (oItem == m_pucZoomCenter)
			{
                HandleViewChanged();
				ZoomCenterChanged();
            }
			else if (oSender is SeriesBaseRound)
			{
				// A series title change or a content bit frees that series' draw data; the
				// separate data bit does the same.
				if (oItem is RoundSeriesTitle || (uPropertyCode & PropCodeSeriesContent) == PropCodeSeriesContent)
				{
					((SeriesBaseRound)oSender).FreeDrawData(false);
				}
				else if ((uPropertyCode & PropCodeSeriesData) == PropCodeSeriesData)
				{
					((SeriesBaseRound)oSender).FreeDrawData(false);
				}
			}
			else if (oSender is AxisRoundBase)
			{
                // Any axis change sets the flag read by IsDefaultView, whatever bits the code
                // carries.
                m_bZoomMouseHasMoved = true;
				// With the axis bit, the axis and every annotation and series bound to it as X or
				// Y axis are freed, so their geometry is rebuilt on the new scale.
				if ((uPropertyCode & PropCodeAxis) == PropCodeAxis)
				{
					((AxisRoundBase)oSender).FreeDrawData();
					// GetAnnotations must not return null here, because foreach would throw.
					foreach (AnnotationRound ar in GetAnnotations(false))
					{
						if (ar.m_axisXRelated == oSender)
						{
							ar.FreeDrawData(ResourcesToFree.All);
						}
						else if (ar.m_axisYRelated == oSender)
						{
							ar.FreeDrawData(ResourcesToFree.All);
						}
					}
					foreach (SeriesBaseRound sr in GetSeries())
					{
						if (sr.m_axisXRelated == oSender)
						{
							sr.FreeDrawData(false);
						}
						else if (sr.m_axisYRelated == oSender)
						{
							sr.FreeDrawData(false);
						}
					}
				}
			}

			// Checked independently of the branches above, so an annotation sender is always
			// handled here. A position bit goes to HandlePositionChanged and anything else frees
			// all of its resources.
			if (oSender is AnnotationRound)
			{
				AnnotationRound annot = (AnnotationRound)oSender;
				if ((uPropertyCode & PropCodePosition) == PropCodePosition)
				{                 
					HandlePositionChanged(annot, strPropertyName, this);
				}
				else
				{
					annot.FreeDrawData(ResourcesToFree.All);
				}
			}

			// Pivot does everything Size does and also frees annotations and legend-related data.
			// For example, code 1 | 1024 takes only the pivot branch.
			if ((uPropertyCode & PropCodePivot) == PropCodePivot)
			{
				PositionLegendBox();
				FreeSeriesDrawData(false);
				FreeAnnotationsDrawData(ResourcesToFree.Default);
				ClearLegendBoxRelatedData();
			}
			else
				if ((uPropertyCode & PropCodeSize) == PropCodeSize)
				{
					// A size change repositions the legend box and rebuilds series geometry only.
					PositionLegendBox();
					FreeSeriesDrawData(false);
				}


			// An axis title change is handled like a title attribute change, and the added bit
			// stays in the code passed to the base.
			if (oItem is RoundAxisTitle)
			{
				uPropertyCode |= PropCodeTitleAtt;
			}
			// Title and line changes free every series title, since their layout can depend on
			// these attributes.
			if ((uPropertyCode & PropCodeTitleAtt) == PropCodeTitleAtt ||
				(uPropertyCode & PropCodeLines) == PropCodeLines)
			{
				foreach (SeriesBaseRound sr in GetSeries())
				{
					sr.FreeTitleDrawData();
				}
			}

			// LegendBoxPosUpdateNeeded returns false here; an override that returns true adds
			// another repositioning.
			if (LegendBoxPosUpdateNeeded())
			{
				PositionLegendBox();
			}
            
            // The base receives this view as sender, not the original sender.
            base.OnPropChanged(this, oItem, uPropertyCode, strPropertyName);
		}
		
		// ----------
		// Position
		// ----------		

		/// <summary>
		/// Called when zoom center or zoom scale changes
		/// </summary>
		protected virtual void HandleViewChanged()
		{
			// Cached annotation and marker geometry depends on the view, so both are freed before
			// the new center is applied.
			FreeAnnotationsDrawData(ResourcesToFree.Default);
			FreeMarkersDrawData(false);
			// Null only after Dispose.
			if (m_pucZoomCenter != null)
			{
				SetChartCenter(CalcCenter(m_pucZoomCenter));
			}

			// Marks the view for rendering and the mask for rebuilding; the sizing flag is cleared
			// because this call already did the work UpdateViewDirty would do.
			m_bViewDirty = true;
			m_bSizingDirty = false;
            m_bContentMaskDirty = true;
		}

		/// <param name="iWidth"></param>
		/// <param name="iHeight"></param>
		internal override void SetControlSize(int iWidth, int iHeight)
		{
			// Legend-related data and series geometry depend on the control size, so both are
			// freed before the base stores the new size.
			ClearLegendBoxRelatedData();
			FreeSeriesDrawData(false);
			base.SetControlSize(iWidth, iHeight);
		}


		/// <summary>
		/// Returns false if a point is located outside the chart circle.
		/// </summary>
		/// <param name="coord"></param>
		/// <returns></returns>
		protected override bool PositionOverGraph(CoordXY coord)
		{
            // Without a parent node every point counts as over the graph.
            if(m_parentNode == null)
			{
				return true;
			}
			PointFloatRD mfMousePos = new PointFloatRD((float)coord.X, (float)coord.Y);
			double radiusSq = m_dOuterRadSq;

			// The comparison is strict, so a point exactly on the outer radius counts as outside.
			return mfMousePos.DistanceCbSquareTo(ChartCenter) < radiusSq;
        }

		protected override bool DeviceButtonDown(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
		{
			// Returns false without LC, so the press is not consumed.
			if (LC == null)
			{
				return false;
			}

			// The base call updates m_bUserInteractiveDeviceIsOverGraph, read on the next line.
			base.DeviceButtonDown(eventArguments, eventType, chart);

			// Passed to every handler below so each can treat presses outside the circle in its
			// own way.
			bool bIsOutsideGraphArea = !m_bUserInteractiveDeviceIsOverGraph;

			// Press handling stops at the first handler that returns true: chart title, scroll
			// bars, legend box, annotations, titles, series titles, markers, the overridable
			// checks, then zoom or pan start.
			if (LC.m_title != null && LC.m_title.m_bVisible == true && LC.m_title.m_bUserInteraction == true)
			{
				if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, LC.m_title))
				{
					return true;
				}
			}

			// Horizontal scroll bars are checked before vertical ones.
			if (HandleHorizontalScrollBarsDeviceButtonDown(eventArguments, eventType, bIsOutsideGraphArea))
			{
				return true;
			}

			if (HandleVerticalScrollBarsDeviceButtonDown(eventArguments, eventType, bIsOutsideGraphArea))
			{
				return true;
            }

            // Coordinates are truncated to int for the rectangle tests below.
            Double2 pointMousePosition = LC.m_userInteractiveDeviceCurrentPosition;
            int mouseX = (int)(pointMousePosition.X);
            int mouseY = (int)(pointMousePosition.Y);

            
            // The legend box is considered only when it exists, is visible and accepts
            // interaction.
            if (m_legendBox != null &&
                m_legendBox.m_bVisible == true &&
                m_legendBox.m_bUserInteraction == true)
            {
                // Inclusive bounds, so a press on the border edge counts as inside.
                if (mouseX >= m_legendBox.m_rectBorder.X && mouseX <= m_legendBox.m_rectBorder.Right &&
                    mouseY >= m_legendBox.m_rectBorder.Y && mouseY <= m_legendBox.m_rectBorder.Bottom)
                {
					List<SeriesBaseRound> sid = GetSeries();
                     
                    // Cleared before the series tests so that values from an earlier press do not
                    // remain.
                    m_legendBox.m_chartOpClicked = null;
                    m_legendBox.m_containerClicked = null;
                    
                    // With checkboxes, series entries are tested as checkboxes; otherwise they are
                    // tested as titles only when m_bMoveFromSeriesTitle is false.
                    if (m_legendBox.m_bShowCheckboxes)
                    {
                        foreach (SeriesBaseRound sc in sid)
                        {
                            if (((LegendBoxObject)sc).OnLegendEditingBoxMouseDown(mouseX, mouseY, m_legendBox, this))
                            {
                                return true;
                            }
                        }
                    }
                    else if (m_legendBox.m_bMoveFromSeriesTitle == false)
                    {
                        foreach (SeriesBaseRound sc in sid)
                        {
                            if (((LegendBoxObject)sc).OnSeriesTitleMouseDown(mouseX, mouseY, m_legendBox, this))
                            {
                                return true;
                            }
                        }
                    }
                }
                // Legend scroll bars are tested even when the press is outside the box rectangle.
                if (HandleDeviceButtonDownOnLegendBoxScrollBars(m_legendBox, eventArguments, eventType, bIsOutsideGraphArea))
                {
                    return true;
                }
                if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, m_legendBox))
                {
                    return true;
                }
            }

            //Annotations
            foreach (AnnotationRound annot in GetAnnotations(true))
            {
                // Only user-interactive annotations are listed here, and each is cast to
                // UserInteractiveObject.
                if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, (UserInteractiveObject)annot))
                {
					return true;
				}
			}

            //Titles
            if (0 < m_lstTitlesRenderedDuringLastFrame.Count)
            {
                // Walked from the end backwards, so the last title added to the list is tried
                // first.
                for (int i = m_lstTitlesRenderedDuringLastFrame.Count - 1; 0 <= i; i--)
                {
                    if (m_lstTitlesRenderedDuringLastFrame[i].m_objectRelated is TitleBase)
                    {
                        TitleBase title = m_lstTitlesRenderedDuringLastFrame[i].m_objectRelated as TitleBase;
                        if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, title))
                        {
                            return true;
                        }
                    }
                }
            }
			//Series titles
			if (0 < m_lstSeriesTitlesRenderedDuringLastFrame.Count)
			{
				// Same reverse walk for series titles, through m_titleRelated.
				for(int i=m_lstSeriesTitlesRenderedDuringLastFrame.Count-1; 0 <= i; i--)
				{
					if(m_lstSeriesTitlesRenderedDuringLastFrame[i].m_titleRelated != null)
					{
						TitleBase title = m_lstSeriesTitlesRenderedDuringLastFrame[i].m_titleRelated as TitleBase;
						if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, title))
						{ 
                            return true;
                        }
                    }
                }
			}

			//Markers
			IEnumerator<RoundEventMarkerBase> markers = GetEventMarkers(true);
			// The enumerator from GetEventMarkers(true) is used without a null check.
			while (markers.MoveNext())
			{
				if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, markers.Current))
				{
					return true;
				}
			}

			// The four overridable checks run in a fixed order: axes, sectors with front false,
			// series, then sectors with front true.
			if (DeviceButtonDownCheck(ObjectType.Axis, eventArguments, bIsOutsideGraphArea)) return true; // 1 front
			if (DeviceButtonDownCheck(ObjectType.Sectors, eventArguments, bIsOutsideGraphArea, false)) return true; // 2 back ground
			if (DeviceButtonDownCheck(ObjectType.Series, eventArguments, bIsOutsideGraphArea)) return true; // 3 front
			if (DeviceButtonDownCheck(ObjectType.Sectors, eventArguments, bIsOutsideGraphArea)) return true; // 4 front

			// HANDLE ZOOMING

			bool bLeftButtonPressed = false;
			bool bWheelPressed = false;
			bool bRightButtonPressed = false;

			// Primary, Tertiary and Secondary map to the left, middle and right entries of the
			// zoom options.
			bLeftButtonPressed = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Primary);
			bWheelPressed = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Tertiary);
			bRightButtonPressed = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Secondary);
            ZoomPanOptionsRound zoomPanOptions = GetZoomPanOptions();
            // & binds tighter than || and looser than ==, so each term means that button is mapped
            // to Zoom and is pressed. Zoom is tested before Pan, so it wins when two pressed
            // buttons have different actions.
            if (zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction.Zoom & bLeftButtonPressed ||
				zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction.Zoom & bWheelPressed ||
				zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction.Zoom & bRightButtonPressed)
			{
				// Clears the current interactive object, so the zoom drag owns the pointer.
				m_ucInteractiveObject.m_uicoObject = null;

				bool bAllowed = true;
				// The annotation cursor is made interactive only for this test. If the press hits
				// it, no zoom starts, but the press is still consumed.
				if (LC.m_annotationCursor != null)
				{
					AnnotationXY annotXY = LC.m_annotationCursor;
					annotXY.m_bUserInteraction = true;
					if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, LC.m_annotationCursor))
					{
						bAllowed = false;
					}
					// Restores the cursor's idle state, so the temporary interaction leaves no
					// selection or hover state.
					annotXY.m_bUserInteraction = false;
					annotXY.m_bSelected = false;
					annotXY.m_iMouseOverState = AnnotationBase.MouseOverState.Idle;
				}

				if (bAllowed)
				{
					// Start corner for the rubber band drawn during moves and for the final Zoom
					// call on release.
					m_pointErrorMouseDownPosition = new PointInt(mouseX, mouseY);
					SetChartCursor(MouseCursors.Cross);
					m_iMouseMoveStatus = MouseDragStatus.Zooming;
				}

				// Clears any rubber band left from an earlier drag.
				m_rectZoomRectScreenCoords = RectangleRD.Empty;
				m_rectAspectZoomRectScreenCoords = RectangleRD.Empty;

				return true;
			} 
			else if (zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction.Pan & bLeftButtonPressed ||
					zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction.Pan & bWheelPressed ||
					zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction.Pan & bRightButtonPressed)
			{
				// Pan start: the current interactive object is cleared and the anchor is recorded;
				// the pan itself begins only after the pointer passes the threshold.
				m_ucInteractiveObject.m_uicoObject = null;

				m_pfMouseDownPosition = new PointFloatRD((float)mouseX, (float)mouseY);
				// The chart center is saved as the pan anchor unless LC.KeyDebugCursorTime()
				// equals LightningChart.m_KeyDebugZoom; in that case the anchor from an earlier
				// press is kept.
				if (LC.KeyDebugCursorTime() != LightningChart.m_KeyDebugZoom)
				{
					m_pfMouseDownZoomCenter = m_pfChartCenter;
				}
				m_iMouseMoveStatus = MouseDragStatus.Panning;
				return true;
			}

            return false;
		}

		/// <summary>
		/// Returns false here, meaning nothing was hit; overrides report hits for the given object
		/// type and layer.
		/// </summary>
		protected virtual bool DeviceButtonDownCheck(ObjectType type, UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, bool front = true)
		{
			return false;
		}
        
        protected override bool DeviceButtonUp(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
		{
			// bComplete collects whether any handler finished an interaction, and becomes the
			// return value.
			bool bComplete = false;
			if (m_parentNode == null)
			{
				return false;
			}
			
			// Unlike button down, release is offered to every handler without stopping, so each
			// object can leave its drag state. bMoused and bComplete are shared through ref.
			base.DeviceButtonUp(eventArguments, eventType, chart);
			
			bool bIsOutsideGraphArea = !m_bUserInteractiveDeviceIsOverGraph;

			bool bMoused = true;
			// LC.m_title is read without a null check on this path.
			if (LC.m_title.m_bVisible == true && LC.m_title.m_bUserInteraction == true)
			{
				HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMoused, ref bComplete, LC.m_title);
			}

			HandleHorizontalScrollBarsDeviceButtonUp(eventArguments, eventType, bIsOutsideGraphArea, ref bMoused, ref bComplete);
			HandleVerticalScrollBarsDeviceButtonUp(eventArguments, eventType, bIsOutsideGraphArea, ref bMoused, ref bComplete);

            Double2 pointMousePosition = LC.m_userInteractiveDeviceCurrentPosition;
            int mouseX = (int)(pointMousePosition.X);
            int mouseY = (int)(pointMousePosition.Y);
            // The legend box needs only to be visible here; its interaction flag is not checked on
            // release.
            if (m_legendBox != null && 
				m_legendBox.m_bVisible == true)
            {
                //Checking if LegendBoxTitle was pressed.          
                m_legendBox.m_chartOpClicked = null;
                m_legendBox.m_containerClicked = null;
                // The series entries are the exception: the first one that handles the release
                // ends the method.
                if (m_legendBox.m_bShowCheckboxes)
                {
                    foreach (SeriesBaseRound sci in GetSeries())
                    {
                        if (((LegendBoxObject)sci).OnLegendEditingBoxMouseUp(mouseX, mouseY, m_legendBox, this))
                        {
                            // A hit checkbox toggles the series' visibility and writes it to the
                            // dependency property with SetCurrentValue.
                            if (m_legendBox.m_chartOpClicked != null)
                            {
                                sci.m_bVisible = !sci.m_bVisible;
                                sci.SetCurrentValue(SeriesBaseRound.VisibleProperty, sci.m_bVisible);
                            }
                            // The series' draw data is freed even when no checkbox object was
                            // recorded.
                            sci.FreeDrawData(false);
                            return true;
                        }
                    }
                }
                else if (m_legendBox.m_bMoveFromSeriesTitle == false)
                {
                    foreach (SeriesBaseRound sci in GetSeries())
                    {
                        if (((LegendBoxObject)sci).OnSeriesTitleMouseUp(mouseX, mouseY, m_legendBox, this))
                        {
                            return true;
                        }
                    }
				}
				// Legend scroll bars and the box itself get the release after the series entries.
				HandleDeviceButtonUpOnLegendBoxScrollBars(m_legendBox, eventArguments, eventType, bIsOutsideGraphArea, ref bMoused, ref bComplete);

				HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMoused, ref bComplete, m_legendBox);
            }
                       
			// All user-interactive annotations get the release.
			foreach (AnnotationRound annot in GetAnnotations(true))
			{
				HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMoused, ref bComplete, annot);
            }

			// Titles are walked from the end backwards, as on press.
			for (int i = m_lstTitlesRenderedDuringLastFrame.Count - 1; 0 <= i; i--)
			{
				if (m_lstTitlesRenderedDuringLastFrame[i].m_objectRelated is TitleBase)
				{
					TitleBase title = m_lstTitlesRenderedDuringLastFrame[i].m_objectRelated as TitleBase;
					HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMoused, ref bComplete, title);
                }
            }

            if (0 < m_lstSeriesTitlesRenderedDuringLastFrame.Count)
			{
				for (int i = m_lstSeriesTitlesRenderedDuringLastFrame.Count - 1; 0 <= i; i--)
				{
					if (m_lstSeriesTitlesRenderedDuringLastFrame[i].m_titleRelated != null)
					{
						UserInteractiveObject title = m_lstSeriesTitlesRenderedDuringLastFrame[i].m_titleRelated as TitleBase;
						HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMoused, ref bComplete, title);
                    }
                }
            }

			// Every marker from GetEventMarkers(true) gets the release.
			IEnumerator<RoundEventMarkerBase> markers = GetEventMarkers(true);
			while (markers.MoveNext())
			{
				HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMoused, ref bComplete, markers.Current);
            }


			// The release checks use the sectors layers in the opposite order to the press checks:
			// front true first, then front false.
			DeviceButtonUpCheck(ObjectType.Axis, eventArguments, eventType, bIsOutsideGraphArea, ref bMoused, ref bComplete);
			DeviceButtonUpCheck(ObjectType.Sectors, eventArguments, eventType, bIsOutsideGraphArea, ref bMoused, ref bComplete);
			DeviceButtonUpCheck(ObjectType.Series, eventArguments, eventType, bIsOutsideGraphArea, ref bMoused, ref bComplete);
			DeviceButtonUpCheck(ObjectType.Sectors, eventArguments, eventType, bIsOutsideGraphArea, ref bMoused, ref bComplete, false);
            
			// Ends any drag mode that the press started.
			switch(m_iMouseMoveStatus)
			{
			case MouseDragStatus.None:
				// A release with no drag clears the pan-threshold flag left by an earlier pan.
				m_bErrorPanning = false;
				break;
			case MouseDragStatus.Zooming:
			{
				// The rectangle zoom is applied only if some button is still mapped to Zoom in the
				// options.
				ZoomPanOptionsRound zoomPanOptions = GetZoomPanOptions();
				if (zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction.Zoom ||
					zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction.Zoom ||
					zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction.Zoom)
				{
					// Uses the press corner and the current pointer; Zoom ignores the rectangle if
					// Escape is held or it is within the zoom threshold.
					ZoomWithUpdateLock(m_pointErrorMouseDownPosition.X, m_pointErrorMouseDownPosition.Y, mouseX, mouseY);
					// After zooming, the interactive object is returned to idle.
					ViewBase.SetInteractiveObjectToIdle(m_ucInteractiveObject.m_uicoObject as UserInteractiveObject);

					bComplete = true;
				}

				m_rectZoomRectScreenCoords = RectangleRD.Empty;
				m_rectAspectZoomRectScreenCoords = RectangleRD.Empty;

				m_iMouseMoveStatus = MouseDragStatus.None;
				break;
            }
			case MouseDragStatus.Panning:
			{
				// A pan was applied on each move, so release only leaves pan mode; m_bErrorPanning
				// stays set until a later release without a drag.
				m_iMouseMoveStatus = MouseDragStatus.None;
				break;
            }
			} // switch MouseDragStatus

			// True when a handler or the rectangle zoom completed an action.
			return bComplete;
		}

		/// <summary>
		/// This function is called when mouse wheel is rolled (up or down). Actual change requires that parameters are set.
		/// This function return true if rendering is required after this function has been called.
		/// </summary>
		/// <param name="eventArguments"></param>
		/// <param name="chart"></param>
		/// <returns></returns>
		public override bool WheelScrolled(UserInteractiveDeviceEventArgs eventArguments, LightningChart chart)
		{
			// Wheel zooming turns the wheel delta into a relative factor around the pointer
			// position; it applies only when enabled, no key is down and the delta is not zero.
			double dFactor;

			ZoomPanOptionsRound zoomPanOptions = GetZoomPanOptions();
			// Returns false without LC or zoom options, so the wheel event is not consumed.
			if (LC == null || zoomPanOptions == null)
			{
				return false;
			}

			// Base handling runs before this view decides on zooming.
			base.WheelScrolled(eventArguments, chart);

			dFactor = zoomPanOptions.m_dZoomFactor;

			// The event argument's position is used, not
			// LC.m_userInteractiveDeviceCurrentPosition.
			if (zoomPanOptions.m_mouseWheelZooming == true && LC.m_keyboardDeviceCurrentKeyDown == null && eventArguments.Delta != 0)
			{
				// The position is rounded, not truncated, to a PointInt.
				PointInt mouseIntPos = ExtensionsClass.ToPointInt(new Double2(eventArguments.Position.X, eventArguments.Position.Y), IntRounding.Round);
				if (eventArguments.Delta > 0)
				{
					// Wheel rolled up
					double factor = 1.0 + dFactor * (double)eventArguments.Delta / 1000;
                    // For example, m_dZoomFactor 0.5 and delta 120 give 1 + 0.5 * 120 / 1000 =
                    // 1.06; the factor is capped at 8.
                    if (factor > 8.0) { factor = 8.0; }
                    // A PointInt and a double select the internal overload, which shifts the
                    // center according to the pointer, not the public float overload.
                    ZoomByFactor(mouseIntPos, factor);
					m_iMouseMoveStatus = MouseDragStatus.None;

					// After a wheel zoom, cached position data of every series from
					// LC.m_viewPolar.GetPolarSeries() is reset.
					foreach (SeriesBasePolar sbp in LC.m_viewPolar.GetPolarSeries())
					{
					    sbp.ResetCachedPosData();
					}

					return true;
				}
				if (eventArguments.Delta < 0)
				{
					double factor = 1.0 - dFactor * (double)(-eventArguments.Delta) / 1000;
                    // For example, m_dZoomFactor 0.5 and delta -120 give 1 - 0.5 * 120 / 1000 =
                    // 0.94; the factor never goes below 0.2.
                    if (factor < 0.2) { factor = 0.2; }
                    ZoomByFactor(mouseIntPos, factor);
					m_iMouseMoveStatus = MouseDragStatus.None;

					foreach (SeriesBasePolar sbp in LC.m_viewPolar.GetPolarSeries())
					{
					    sbp.ResetCachedPosData();
					}

					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Empty here; overrides pass release to objects of the given type and layer and update the
		/// shared ref flags.
		/// </summary>
		protected virtual void DeviceButtonUpCheck(ObjectType type, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, ref bool interactedObjectFirst, ref bool bExit, bool front = true)
		{
		}
		/// <summary>
		/// Polar axes get their own release logic; every other object goes to the base handler.
		/// </summary>
		protected override void HandleDeviceButtonUpAction(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, ref bool bMousedObjectFirst, ref bool bExit, UserInteractiveObject item)
		{
            if (item is AxisPolarBase)
            {
				// The axis ends further handling if it is the current interactive object, even if
				// it does not react to this release.
				bExit = bExit || m_ucInteractiveObject.m_uicoObject == item;
				AxisPolarBase ap = item as AxisPolarBase;
                // An axis counts as released only if its handle consumed the release and it is not
                // idle.
                if (ap.OnDraggableHandleMouseUp(eventArguments, eventType, SnapZone.AutoDetect, false, bIsOutsideGraphArea, false) && ap.m_mouseOverState != UserInteractiveObject.InteractionState.Idle)
                {
                    // If another object already took the release, this axis is set to idle.
                    if (!bMousedObjectFirst)
                    {
                        ViewBase.SetInteractiveObjectToIdle(ap);
                    }
                    bMousedObjectFirst = false;
                    bExit = true;
                    // Only the first object to take the release becomes the interactive object.
                    if (m_ucInteractiveObject.m_uicoObject == null)
                    {
                        m_ucInteractiveObject.m_uicoObject = item;
                    }
                }
            }
            else
            {
                base.HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, item);
            }
        }
        /// <summary>
        /// A click is offered to the same objects as a press, in the same order. The first object
        /// whose mouse-over state is not idle after OnDraggableHandleMouseUp becomes the
        /// interactive object, and the method returns true.
        /// </summary>
        protected override bool DeviceButtonClicked(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            // Runs before any checks, including the LC null check.
            UserDeviceCheckStarting();

            if (LC == null)
            {
                return false;
            }

            // The base updates m_bUserInteractiveDeviceIsOverGraph, read on the next line.
            base.DeviceButtonClicked(eventArguments, eventType, chart);
            bool bIsOutsideGraphArea = !m_bUserInteractiveDeviceIsOverGraph;

            Double2 pointMousePosition = LC.m_userInteractiveDeviceCurrentPosition;
            int mouseX = (int)(pointMousePosition.X);
            int mouseY = (int)(pointMousePosition.Y);


            // The title is checked by its mouse-over state after the call, not by that call's
            // return value.
            if (LC.m_title != null && LC.m_title.m_bVisible == true && LC.m_title.m_bUserInteraction == true)
            {
                LC.m_title.OnDraggableHandleMouseUp(eventArguments, eventType, SnapZone.AutoDetect, true, bIsOutsideGraphArea, false);
                if (LC.m_title.m_stateMouseOver != UserInteractiveObject.InteractionState.Idle)
                {
                    m_ucInteractiveObject.m_uicoObject = LC.m_title;
                    return true;
                }
            }

            if (HandleHorizontalScrollBarsDeviceButtonClicked(eventArguments, eventType, bIsOutsideGraphArea))
            {
                return true;
            }

            if (HandleVerticalScrollBarsDeviceButtonClicked(eventArguments, eventType, bIsOutsideGraphArea))
            {
                return true;
            }

            // Same rectangle test and checkbox-or-title choice as on press, but series are taken
            // from GetSeriesEnumerator through their legend box containers.
            if (m_legendBox != null && 
                m_legendBox.m_bVisible == true &&
                m_legendBox.m_bUserInteraction == true)
            {
                if (mouseX >= m_legendBox.m_rectBorder.X && mouseX <= m_legendBox.m_rectBorder.Right &&
                    mouseY >= m_legendBox.m_rectBorder.Y && mouseY <= m_legendBox.m_rectBorder.Bottom)
                {
                    //Checking if LegendBoxTitle was pressed.                    
                    m_legendBox.m_chartOpClicked = null;
                    m_legendBox.m_containerClicked = null;

                    // The enumerator is created once and then used by whichever branch runs.
                    IEnumerator ie = GetSeriesEnumerator();
                    if (m_legendBox.m_bShowCheckboxes)
                    {
                        while (ie.MoveNext())
                        {
                            if (((ILegendBoxObjectContainer)(ie.Current)).GetLegendBoxObjectContainer().OnLegendEditingBoxMouseDown(mouseX, mouseY, m_legendBox, this))
                            {
                                return true;
                            }
                        }
                    }
                    else if (m_legendBox.m_bMoveFromSeriesTitle == false)
                    {
                        while (ie.MoveNext())
                        {
                            if (((ILegendBoxObjectContainer)(ie.Current)).GetLegendBoxObjectContainer().OnSeriesTitleMouseDown(mouseX, mouseY, m_legendBox, this))
                            {
                                return true;
                            }
                        }
                    }
                }

                // Legend scroll bars are tested even for clicks outside the box rectangle.
                if (HandleDeviceButtonClickedOnLegendBoxScrollBars(m_legendBox, eventArguments, eventType, bIsOutsideGraphArea))
                {
                    return true;
                }

                // Passes the negation of m_bUserInteractiveDeviceIsOverGraph, the same value as
                // bIsOutsideGraphArea.
                m_legendBox.OnDraggableHandleMouseUp(eventArguments, eventType, SnapZone.AutoDetect, false, !m_bUserInteractiveDeviceIsOverGraph, false);
                if (m_legendBox.m_stateMouseOver != UserInteractiveObject.InteractionState.Idle)
                {
                    m_ucInteractiveObject.m_uicoObject = m_legendBox;
                    return true;
                }
            }

            //Annotations
            foreach (AnnotationRound annot in GetAnnotations(true))
            {
                // The first user-interactive annotation under the pointer takes the click.
                annot.OnDraggableHandleMouseUp(eventArguments, eventType, SnapZone.AutoDetect, false, bIsOutsideGraphArea, false);
                if (annot.m_stateMouseOver != UserInteractiveObject.InteractionState.Idle)
                {
                    m_ucInteractiveObject.m_uicoObject = annot;
                    // Selecting one annotation deselects all others and frees their draw data, so
                    // only one stays selected.
                    if (annot.m_bSelected)
                    {
                        bool sender = false;
                        // All annotations are scanned here, not only interactive ones.
                        foreach (AnnotationRound ab in GetAnnotations(false))
                        {
                            if (ab != annot && ab.m_bSelected)
                            {
                                ab.m_bSelected = false;
                                ab.FreeDrawData(ResourcesToFree.All);
                                sender = true;
                            }
                        }
                        // A single property change is raised after all deselections, not one per
                        // annotation.
                        if (sender)
                        {
                            OnPropChanged(this, this, 0, "");
                        }
                    }
                    return true;
                }
            }

            //Titles
            int count = m_lstTitlesRenderedDuringLastFrame.Count;
            // Titles are checked from the end backwards, as in the other handlers.
            if (0 < count)
            {
                for (int i = count - 1; 0 <= i; i--)
                {
                    if (m_lstTitlesRenderedDuringLastFrame[i].m_objectRelated is TitleBase)
                    {
                        TitleBase title = m_lstTitlesRenderedDuringLastFrame[i].m_objectRelated as TitleBase;

                        title.OnDraggableHandleMouseUp(eventArguments, eventType, SnapZone.AutoDetect, false, bIsOutsideGraphArea, false);
                        if (title.m_stateMouseOver != UserInteractiveObject.InteractionState.Idle)
                        {
                            m_ucInteractiveObject.m_uicoObject = title;
                            return true;
                        }
                    }
                }
            }
            
            // Series titles are checked the same way.
            count = m_lstSeriesTitlesRenderedDuringLastFrame.Count;
            if (0 < count)
            {
                for (int i = count - 1; 0 <= i; i--)
                {
                    if (m_lstSeriesTitlesRenderedDuringLastFrame[i].m_titleRelated != null)
                    {
						TitleBase title = m_lstSeriesTitlesRenderedDuringLastFrame[i].m_titleRelated as TitleBase;

                        title.OnDraggableHandleMouseUp(eventArguments, eventType, SnapZone.AutoDetect, false, bIsOutsideGraphArea, false);
                        if (title.m_stateMouseOver != UserInteractiveObject.InteractionState.Idle)
                        {
                            m_ucInteractiveObject.m_uicoObject = title;
                            return true;
                        }
                    }
                }
            }

            // Then markers, in enumeration order.
            IEnumerator<RoundEventMarkerBase> ie2 = GetEventMarkers(true);
            while (ie2.MoveNext())
            {
                ie2.Current.OnDraggableHandleMouseUp(eventArguments, eventType, SnapZone.AutoDetect, false, bIsOutsideGraphArea, false);
                if (ie2.Current.m_stateMouseOver != UserInteractiveObject.InteractionState.Idle)
                {
                    m_ucInteractiveObject.m_uicoObject = ie2.Current;
                    return true;
                }
            }


            // The overridable checks come last, in the order axes, sectors with front true,
            // series, sectors with front false.
            if (DeviceButtonClickCheck(ObjectType.Axis, eventArguments, eventType, bIsOutsideGraphArea)) return true;
            if (DeviceButtonClickCheck(ObjectType.Sectors, eventArguments, eventType, bIsOutsideGraphArea)) return true;
            if (DeviceButtonClickCheck(ObjectType.Series, eventArguments, eventType, bIsOutsideGraphArea)) return true;
            if (DeviceButtonClickCheck(ObjectType.Sectors, eventArguments, eventType, bIsOutsideGraphArea, false)) return true;

			return false;
        }

		/// <summary>
		/// Returns false here; overrides report click hits for the given type and layer.
		/// </summary>
		protected virtual bool DeviceButtonClickCheck(ObjectType type, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, bool front = true)
		{
			return false;
		}
        
		/// <summary>
		/// Empty here; click and move call it first so overrides can reset per-event state.
		/// </summary>
		protected virtual void UserDeviceCheckStarting()
		{

		}
        /// <summary>
        /// With no drag in progress, the move goes first to the active object and then to the other
        /// objects in the press order. During a rectangle zoom it redraws the rubber band; during a
        /// pan it moves the zoom center once the threshold is passed.
        /// </summary>
        protected override bool UserInteractiveDeviceMoved(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            // Runs before the parent check.
            UserDeviceCheckStarting();
            if (m_parentNode == null)
            {
                return false;
            }

            base.UserInteractiveDeviceMoved(eventArguments, eventType, chart);
            bool bIsOutsideGraphArea = !m_bUserInteractiveDeviceIsOverGraph;

            Double2 pointMousePosition = LC.m_userInteractiveDeviceCurrentPosition;
            int mouseX = (int)(pointMousePosition.X);
            int mouseY = (int)(pointMousePosition.Y);
            // Repeated moves to the same integer position are ignored.
            if (MoveOnSameCoordinate(mouseX, mouseY))
            {
                return false;
            }

            UserInteractiveObject lastMouseOverElement = null;

            // Hover and drag handling of objects runs only when no zoom or pan drag is active.
            if (m_iMouseMoveStatus == MouseDragStatus.None)
            {
                // An object in an active state gets the move first and is remembered in
                // lastMouseOverElement, so later handlers skip it.
                if (m_ucInteractiveObject.m_uicoObject is UserInteractiveObject)
                {
                    UserInteractiveObject mouseObject = m_ucInteractiveObject.m_uicoObject as UserInteractiveObject;

                    // Any state other than IdleOver, Idle and Release counts as active.
                    if (mouseObject.m_stateMouseOver != UserInteractiveObject.InteractionState.IdleOver &&
                        mouseObject.m_stateMouseOver != UserInteractiveObject.InteractionState.Idle &&
                        mouseObject.m_stateMouseOver != UserInteractiveObject.InteractionState.Release)
                    {
                        lastMouseOverElement = mouseObject;

                        // If the active object keeps the move, nothing else sees it.
                        if (HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, mouseObject))
                        {
                            return true;
                        }

                        // An active object that gives up the move is released as the interactive
                        // object.
                        m_ucInteractiveObject.m_uicoObject = null; 
                    }
                    else if (mouseObject.m_stateMouseOver == UserInteractiveObject.InteractionState.Idle)
                    {
                        // An idle interactive object is dropped so that it does not keep priority.
                        m_ucInteractiveObject.m_uicoObject = null;
                    }

                }

                // LC.m_title is read without a null check here as well.
                if (LC.m_title.m_bVisible == true && LC.m_title.m_bUserInteraction == true &&
                    LC.m_title != lastMouseOverElement && HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, LC.m_title))
                {                     
                    return true;
                }

                // The scroll bar handlers receive lastMouseOverElement so they can skip it.
                if (HandleHorizontalScrollBarsDeviceMove(eventArguments, bIsOutsideGraphArea, lastMouseOverElement))
                {
                    return true;
                }

                if (HandleVerticalScrollBarsDeviceMove(eventArguments, bIsOutsideGraphArea, lastMouseOverElement))
                {
                    return true;
                }

                // The clicked references are cleared on every move while the legend box exists.
                if(m_legendBox != null)
                {
                    m_legendBox.m_chartOpClicked = null;
                    m_legendBox.m_containerClicked = null;

                    if (m_legendBox.m_bVisible == true &&
                        m_legendBox.m_bUserInteraction == true &&
                        m_legendBox != lastMouseOverElement)
                    {
                        bool bDirty = false;
                        // Title hover highlighting runs only while
                        // LegendBoxTitleStateUpdateEnabled allows it.
                        if (m_legendBox.LegendBoxTitleStateUpdateEnabled())
                        {
                            bool bConsumed = false;
                            // Walks every series to update highlight and hover state for its
                            // legend entry.
                            IEnumerator ie = GetSeriesEnumerator();
                            // Reset before the walk, and set again only if some entry is under the
                            // pointer.
                            m_legendBox.m_bIsOver = false; 
                            while (ie.MoveNext())
                            {
                                DraggableObject item = (DraggableObject)(ie.Current);
                                IHighlightingItemInt hhi = (IHighlightingItemInt)item;
                                LegendBoxObject objForBox = item is ILegendBoxObjectContainer ? ((ILegendBoxObjectContainer)item).GetLegendBoxObjectContainer() : null;


                                bool bOldIsOver = false;
                                bool bIsOver = false;
                                if (item != null && objForBox != null)
                                {
                                    bOldIsOver = item.m_bIsOverCache;
                                    // bConsumed lets only the first entry under the pointer be
                                    // highlighted; every later entry gets SetHighlight(false).
                                    if (!bConsumed &&
                                        objForBox.OnSeriesTitleMouseOver(mouseX, mouseY, m_legendBox, this))
                                    {
                                        if (hhi != null)
                                        {
                                            hhi.SetHighlight(true);
                                        }
                                        bDirty = true;
                                        bConsumed = true;
                                    }
                                    else if (hhi != null)
                                    {
                                        hhi.SetHighlight(false);
                                    }
                                    // The value is read after the hover test, because that test
                                    // can update m_bIsOverCache.
                                    bIsOver = item.m_bIsOverCache;
                                    // A changed hover state is reported to the legend box and
                                    // marks the box dirty.
                                    if (bOldIsOver != bIsOver)
                                    {
                                        LegendBoxIsOver(bIsOver, item);
                                        bDirty = true;
                                    }
                                }
                            }
                            // A hovered entry takes the move: the box becomes the interactive
                            // object if none is set, and is redrawn.
                            if (bConsumed)
                            {
                                m_legendBox.m_stateMouse = m_legendBox.m_stateMouseOver;
                                m_legendBox.m_bIsOver = true;
                                if (m_ucInteractiveObject.m_uicoObject == null)
                                {
                                    m_ucInteractiveObject.m_uicoObject = m_legendBox;
                                }
                                m_legendBox.m_bDirty = true;
                                return true;
                            }
                        }
                        // When the pointer has left the box and the box is idle, every series
                        // highlight is removed once and the over flag is cleared.
                        if (m_legendBox.m_bIsOver == true && m_legendBox.m_stateMouseOver == UserInteractiveObject.InteractionState.Idle)
                        {
                            IEnumerator ie = GetSeriesEnumerator();
                            while (ie.MoveNext())
                            {
                                DraggableObject item = (DraggableObject)(ie.Current);

                                IHighlightingItemInt hhi = (IHighlightingItemInt)item;
                                if (hhi != null)
                                {
                                    hhi.SetHighlight(false);
                                }
                            }
                            m_legendBox.m_bIsOver = false;
                        }
                        
                        // bDirty is applied to the box before returning, so hover changes made
                        // above are still redrawn.
                        if (HandleDeviceMoveOnLegendBoxScrollBars(m_legendBox, eventArguments, bIsOutsideGraphArea))
                        {
                            if(bDirty)
                            { 
                                m_legendBox.m_bDirty = true; 
                            }
                            return true;
                        }
                        
                        if (HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, m_legendBox))
                        {
                            if (bDirty)
                            {
                                m_legendBox.m_bDirty = true;
                            }
                            return true;
                        }

                        // Hover changes alone also consume the move.
                        if (bDirty)
                        {
                            return true;
                        }
                    }
                }
                
                // Visible annotations other than the active object are tried in turn; the first
                // that takes the move ends the method.
                foreach (AnnotationRound annot in GetAnnotations(true))
                {
                    if (annot.m_bVisible == true && annot != lastMouseOverElement && HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, annot))
                    {
						return true;
					}
				}
				// Titles are walked backwards, and invisible ones are skipped.
				for (int i = m_lstTitlesRenderedDuringLastFrame.Count - 1; 0 <= i; i--)
				{
					if (m_lstTitlesRenderedDuringLastFrame[i].m_objectRelated is TitleBase)
					{
						TitleBase title = m_lstTitlesRenderedDuringLastFrame[i].m_objectRelated as TitleBase;
						if (title.m_bVisible == true && title != lastMouseOverElement && HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, title))
						{
                            return true;
                        }
                    }
                }
                
				for (int i = m_lstSeriesTitlesRenderedDuringLastFrame.Count - 1; 0 <= i; i--)
				{
					if (m_lstSeriesTitlesRenderedDuringLastFrame[i].m_titleRelated != null)
					{
						TitleBase title = m_lstSeriesTitlesRenderedDuringLastFrame[i].m_titleRelated as TitleBase;
						if (title.m_bVisible == true && title != lastMouseOverElement && HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, title))
						{ 
                            return true;
                        }				
                    }
                }

				// Markers are skipped only if they are the active object; their visibility is not
				// checked here.
				IEnumerator<RoundEventMarkerBase> markers = GetEventMarkers(true);
				while (markers.MoveNext())
				{
					if (markers.Current != lastMouseOverElement && HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, markers.Current))
					{ 
						return true; 
					}
				}

				
				// The overridable move checks run in the order axes, sectors with front true,
				// series, sectors with front false.
				if (HandleDeviceMoved(ObjectType.Axis, eventArguments, bIsOutsideGraphArea, lastMouseOverElement)) return true;

				if (HandleDeviceMoved(ObjectType.Sectors, eventArguments, bIsOutsideGraphArea, lastMouseOverElement)) return true;

				if (HandleDeviceMoved(ObjectType.Series, eventArguments, bIsOutsideGraphArea, lastMouseOverElement)) return true;

				if (HandleDeviceMoved(ObjectType.Sectors, eventArguments, bIsOutsideGraphArea, lastMouseOverElement, false)) return true;
            }



            // Redraws the rubber band from the press corner to the pointer on every move and
            // consumes the move.
            if (m_iMouseMoveStatus == MouseDragStatus.Zooming)
            {
                // ------------
                // Zoom operation is in progress.
                m_pointMouseUpPosition = new PointInt(mouseX, mouseY);

                // The previous band's draw data is freed before new data is built.
                FreeZoomDrawData();

                // Width and height may be negative here; FitReportRectangle makes them positive
                // or, with zooming about the origin, doubles them around the start corner.
                RectangleXYF zoomRect = new RectangleXYF((float)m_pointErrorMouseDownPosition.X, (float)m_pointErrorMouseDownPosition.Y,
                                                         (float)(m_pointMouseUpPosition.X - m_pointErrorMouseDownPosition.X),
                                                         (float)(m_pointMouseUpPosition.Y - m_pointErrorMouseDownPosition.Y));

                // Fitting to the aspect ratio makes the drawn band match the area Zoom will apply.
                FitReportRectangle(ref zoomRect);

                PointFloatRD point1 = ExtensionsClass.GetLocation(zoomRect);
                PointFloatRD point2 = ExtensionsClass.GetEndPoint(zoomRect);

                float startX = point1.X;
                float endX = point2.X;
                float startY = point1.Y;
                float endY = point2.Y;

                // A band with no height is not drawn; both rectangles are cleared and the move is
                // still consumed.
                if (startY == endY)
                {
                    m_rectZoomRectScreenCoords = RectangleRD.Empty;
                    m_rectAspectZoomRectScreenCoords = RectangleRD.Empty;
                    return true;
                }

                // A drag that ends left of its start uses the zoom-out look unless the
                // right-to-left action is RectangleZoomIn.
                bool bRightToLeft = m_pointErrorMouseDownPosition.X > m_pointMouseUpPosition.X;

                ZoomPanOptionsRound zoomPanOptions = GetZoomPanOptions();

                // & and the negation give true only for a right-to-left drag whose action is not
                // RectangleZoomIn.
                if (!(zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomActionRound.RectangleZoomIn) & bRightToLeft)
                {
                    // Corner points in the order start, end, then the two mixed corners, passed
                    // with the first flag true to build m_ddZoomFillDrawData.
                    PointFloatRD[] points = new PointFloatRD[4];
                    points[0] = new PointFloatRD(startX, startY);
                    points[1] = new PointFloatRD(endX, endY);
                    points[2] = new PointFloatRD(endX, startY);
                    points[3] = new PointFloatRD(startX, endY);

                    // Closed outline: four corners plus the start again, passed with the first
                    // flag false for the line draw data.
                    PointFloatRD[] points2 = new PointFloatRD[5];
                    points2[0] = new PointFloatRD(startX, startY);
                    points2[1] = new PointFloatRD(endX, startY);
                    points2[2] = new PointFloatRD(endX, endY);
                    points2[3] = new PointFloatRD(startX, endY);
                    points2[4] = new PointFloatRD(startX, startY);

                    // Freed again right before building, so both new draw data objects replace the
                    // old ones.
                    FreeZoomDrawData();
                    m_ddZoomFillDrawData = LC.m_rd.MakeLineDrawData(points, true,
                                                                      (float)zoomPanOptions.m_zoomOutRectLine.m_dWidth,
                                                                      zoomPanOptions.m_zoomOutRectLine.m_enumPattern,
                                                                      zoomPanOptions.m_zoomOutRectLine.m_iPatternScale,
                                                                      zoomPanOptions.m_zoomOutRectLine.m_enumAntiAliasing,
                                                                      zoomPanOptions.m_zoomOutRectLine.m_colorArgb.ToArgb(),
                                                                      zoomPanOptions.m_zoomOutRectLine.m_colorInversed, true, false);
                    m_ddZoomLineDrawData = LC.m_rd.MakeLineDrawData(points2, false,
                                                                      (float)zoomPanOptions.m_zoomOutRectLine.m_dWidth,
                                                                      zoomPanOptions.m_zoomOutRectLine.m_enumPattern,
                                                                      zoomPanOptions.m_zoomOutRectLine.m_iPatternScale,
                                                                      zoomPanOptions.m_zoomOutRectLine.m_enumAntiAliasing,
                                                                      zoomPanOptions.m_zoomOutRectLine.m_colorArgb.ToArgb(),
                                                                      zoomPanOptions.m_zoomOutRectLine.m_colorInversed, true, false);
                    m_rectZoomRectScreenCoords = RectangleRD.Empty;
                    // For right-to-left drags the band goes to m_rectAspectZoomRectScreenCoords,
                    // with its top at the smaller Y and a non-negative height.
                    m_rectAspectZoomRectScreenCoords = new RectangleRD(points2[0].X, System.Math.Min(points[0].Y, points[1].Y), 
                                                                        points[1].X - points[0].X, System.Math.Abs(points[1].Y - points[0].Y));
                }
                else
                {
                    // The normal band replaces only the line draw data; its rectangle goes to
                    // m_rectZoomRectScreenCoords.
                    DrawData.Dispose(m_ddZoomLineDrawData);

                    // Built from the fitted corners, so width and height are not negative here.
                    m_rectZoomRectScreenCoords = new RectangleRD(startX, startY, endX - startX, endY - startY);
                    m_rectAspectZoomRectScreenCoords = RectangleRD.Empty;

                    m_ddZoomLineDrawData = LC.m_rd.MakeBorderRectDrawData(m_rectZoomRectScreenCoords, false,
                                                                            (float)zoomPanOptions.m_zoomRectLine.m_dWidth,
                                                                            zoomPanOptions.m_zoomRectLine.m_enumPattern,
                                                                            zoomPanOptions.m_zoomRectLine.m_iPatternScale,
                                                                            zoomPanOptions.m_zoomRectLine.m_enumAntiAliasing, 
                                                                            zoomPanOptions.m_zoomRectLine.m_colorArgb.ToArgb(), 
                                                                            zoomPanOptions.m_zoomRectLine.m_colorInversed);
                }

                // Force re-rendering
                ((IChartNodeInt)LC).OnPropChanged(this, this, 0, "");
                return true;
            }

			// ------------
            // Panning is in progress

            if (m_iMouseMoveStatus == MouseDragStatus.Panning)
            {
                // Handle only if the user has exceeding mouse move 
                PointFloatRD pfDelta = new PointFloatRD((float)mouseX, (float)mouseY) - m_pfMouseDownPosition;
                // Panning starts once either axis moves at least m_iMousePanThreshold pixels. For
                // example, with threshold 5, a delta of (3, -6) starts it, and from then on even a
                // delta of (1, 0) pans.
                if (m_bErrorPanning || (Math.Abs(pfDelta.X) >= GetZoomPanOptions().m_iMousePanThreshold || Math.Abs(pfDelta.Y) >= GetZoomPanOptions().m_iMousePanThreshold))
                {
                    // The user is panning.
                    m_bErrorPanning = true;
                    // The new pixel center is the saved center plus the drag, converted back into
                    // a zoom center with events raised.
                    SetZoomCenter(CalcUCenter(m_pfMouseDownZoomCenter + pfDelta), true);
                    HandleViewChanged();
                    return true;
                }
            }
            // Moves during a pan still within the threshold, or with no drag and no hit, are not
            // consumed.
            return false;
        }

		/// <summary>
		/// Returns false here; overrides handle moves over objects of the given type and layer and
		/// may skip mibHandled.
		/// </summary>
		protected virtual bool HandleDeviceMoved(ObjectType type, UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, UserInteractiveObject mibHandled, bool front = true)
		{
			return false;
		}

        /// <summary>
        /// m_legendBox must be set whenever a non-null series is passed.
        /// </summary>
        internal void NotifyLegendBoxIsOver(bool bState, SeriesBaseRound series)
        {
            if (series != null)
            {
                m_legendBox.NotifyIsOver(bState, series);
            }
        }
        /// <summary>
        /// Same notification for any draggable object; used by the move handler for legend entries.
        /// </summary>
        private void LegendBoxIsOver(bool bState, DraggableObject series)
        {
            if (series != null)
            {
                m_legendBox.NotifyIsOver(bState, series);
            }
        }

        /// <summary>
        /// Replaces the legend box. The old one is disposed only when a different object is set,
        /// the current one is re-attached even when it is unchanged, and the box is always
        /// repositioned.
        /// </summary>
        protected void SetLegendBox(LegendBoxRound value)
        {
            // Setting the same box again does not dispose it.
            if (m_legendBox != value)
            { 
                if(m_legendBox != null)
                {
                    m_legendBox.Dispose();
                }
                m_legendBox = value; 
            }
            // Attaching makes this view the box's parent node.
            if (m_legendBox != null)
            {
                m_legendBox.OnRefBranchAdded(this);
            }
			// Runs for null too.
			PositionLegendBox();
		}

		/// <summary>
		/// Returns true only when a pending sizing change made it call HandleViewChanged.
		/// </summary>
		internal bool UpdateViewDirty()
		{
			if (m_bSizingDirty)
			{
				HandleViewChanged();
				m_bSizingDirty = false;
				return true;
			}
			return false;
		}

		/// <summary>
		/// UpdateViewDirty applies the pending sizing change later.
		/// </summary>
		internal void SetSizingDirty()
		{
			m_bSizingDirty = true;
		}
        internal void SetContentMaskDirty()
        {
            m_bContentMaskDirty = true;
        }

        /// <summary>
        /// Returns m_bZoomMouseHasMoved unchanged.
        /// </summary>
        internal bool IsDefaultView
		{
			get
			{
				return m_bZoomMouseHasMoved;
			}
		}

		/// <summary>
		/// Virtual so derived views can reset more state.
		/// </summary>
		internal virtual void SetViewDefault()
		{ 
			m_bZoomMouseHasMoved =  false; 
		}

		/// <summary>
		/// Clears both dirty flags, so the zoom paths skip LC.RenderChart until the view changes
		/// again.
		/// </summary>
		internal virtual void SetViewToBitmap()
		{
			m_bZoomScaleDirty = false;
			m_bViewDirty = false;
		}

		#region Zooming

		/// <summary>
		/// Fits the zoom rectangle to the view aspect ratio and makes its size positive.
		/// </summary>
		private void FitReportRectangle(ref RectangleXYF rect)
		{
			// The aspect ratio is fitted before the size is made positive, and FixAspectRatio
			// keeps the signs.
			FixAspectRatio(ref rect, false);

			// Without zooming about the origin, negative sizes are flipped by moving the origin;
			// for example, X 300 with width -100 becomes X 200 with width 100.
			if (!GetZoomPanOptions().m_bRectangleZoomAboutOrigin)
			{
				if (rect.Width < 0)
				{
					rect.X += rect.Width;
					rect.Width *= -1;
				}

				if (rect.Height < 0)
				{
					rect.Y += rect.Height;
					rect.Height *= -1;
				}
			}
			else
			{
				// About the origin, the start corner becomes the center. For example, start (300,
				// 200) with size (100, 50) becomes (200, 150, 200, 100).
				float cx = (float)Math.Abs(rect.Width);
				float cy = (float)Math.Abs(rect.Height);

				rect.X -= cx;
				rect.Y -= cy;
				rect.Width = 2 * cx;
				rect.Height = 2 * cy;
			}
		}

		protected void FixAspectRatio(ref RectangleXYF rect, bool center = false)
		{
			// Form width over height; for an 800 x 600 form this is about 1.333.
			float viewAspectRatio = m_pfFormSizePx.X / m_pfFormSizePx.Y;
			float rectAspectRatio = rect.Width / rect.Height;

			// A rectangle narrower than the view gets a larger width; for example, 100 x 100
			// becomes about 133.3 wide, and with center it moves left by about 16.7.
			if (viewAspectRatio > Math.Abs(rectAspectRatio))
			{
				float newWidth = viewAspectRatio * Math.Abs(rect.Height) * (rect.Width > 0 ? 1 : -1);
				float widthIncrease = newWidth - rect.Width;
				rect.Width = newWidth;
				if (center)
				{
					rect.X -= widthIncrease / 2;
				}
			}
			else
			{
				// Otherwise the height is adjusted; for example, 200 x 100 becomes 150 high. The
				// original sign of the side is kept in both branches.
				float newHeight = Math.Abs(rect.Width) / viewAspectRatio * (rect.Height > 0 ? 1 : -1);
				float heightIncrease = newHeight - rect.Height;
				rect.Height = newHeight;
				if (center)
				{
					rect.Y -= heightIncrease / 2;
				}
			}
		}

        /// <summary>
        /// Returns false here; when an override returns true, OnPropChanged repositions the legend
        /// box on every change.
        /// </summary>
        internal virtual bool LegendBoxPosUpdateNeeded()
        {
            return false;
        }

        /// <summary>
        /// Chooses the pointer cursor from the drag state: cross while rectangle zooming, pan once
        /// a pan has passed its threshold, and the default cursor only when no object is under the
        /// pointer.
        /// </summary>
        internal void UpdateCursor(UserInteractiveObject mouseObject)
		{
			ZoomPanOptionsRound zoomPanOptions = GetZoomPanOptions();

			bool zoomActionRequired = (zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction.Zoom ||
										zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction.Zoom ||
										zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction.Zoom);
			
			bool panActionRequired = (zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction.Pan ||
									  zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction.Pan ||
									  zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction.Pan);

            // foundCursor keeps a later rule from overriding one already applied.
            bool foundCursor = false;
			if (m_iMouseMoveStatus == MouseDragStatus.Zooming)
            {
                SetChartCursor(MouseCursors.Cross);
                foundCursor = true;
            }
            if (!foundCursor && m_iMouseMoveStatus == MouseDragStatus.Panning && m_bErrorPanning)
            {
                SetChartCursor(MouseCursors.Pan);
                foundCursor = true;
            }
            // With an object under the pointer and no drag, the cursor is left as it is.
            if (!foundCursor && mouseObject == null)
            {
				SetChartCursor(MouseCursors.Default);
			}

		}

		/// <summary>
		/// Searches series that allow marker snapping for the nearest snapped point. For example,
		/// distances 25, 9 and 16 pick the second series; doublePoint is changed only when some
		/// series qualifies.
		/// </summary>
		internal virtual bool TryMagnetizeToSeries(PointFloatRD coord, ref PointFloatRD doublePoint)
		{
			List<SeriesBaseRound> series = GetSeries();
			PointFloatRD nearestRound;
			PointFloatRD nearestRoundTmp = new PointFloatRD(float.NaN, float.NaN);
			double dCurrentDistanceSq = double.NaN;
			double dReductionDistanceSq = double.NaN;
			bool bFound = false;
			// On equal distances the earlier series is kept, because the test is strictly less
			// than.
			foreach (SeriesBaseRound scbi in series)
			{
				if (scbi.AllowMarkerSnapping)
				{
					nearestRound = TryMagnetizeToSeries(coord, scbi, out dCurrentDistanceSq);
					// A NaN start value accepts the first candidate, since no comparison with it
					// can succeed.
					if (double.IsNaN(dReductionDistanceSq) || dCurrentDistanceSq < dReductionDistanceSq)
					{
						dReductionDistanceSq = dCurrentDistanceSq;
						nearestRoundTmp = nearestRound;
						bFound = true;
                        seriesFound = scbi;
                    }
                }
            }
			// seriesFound has already been set in the loop.
			if (bFound)
			{
				doublePoint = nearestRoundTmp;
			}

			return bFound;
		}

		// Sets the view rectangle as clipping rectangle and returns the previous one
		internal RectangleRD GetClippingRect()
		{
			// Without LC or a renderer it returns Empty and changes no clipping.
			if (LC == null || LC.m_rd == null)
			{
				return RectangleRD.Empty;
			}

			IRenderingEngine rdInt = LC.m_rd;

			// The current clip is kept so that SetClippingRect can restore it after drawing.
			RectangleRD rectCurrent = rdInt.GetClipRect();

			RectangleRD rectNew = m_rctView;

			// m_rctView becomes the active clip rectangle.
			rdInt.SetClipRect(rectNew);

			return rectCurrent;
		}

		/// <summary>
		/// Restores the clip that GetClippingRect returned; it does nothing without LC or a
		/// renderer.
		/// </summary>
		internal void SetClippingRect(RectangleRD oldRectangle)
		{
			if (LC == null || LC.m_rd == null)
			{
				return;
			}

			LC.m_rd.SetClipRect(oldRectangle);
		}

		#endregion

		#region Annotation Related
		/// <summary>
		/// Returns the cached mask while it is not dirty, even if the arguments differ from those
		/// it was built with; otherwise it builds a full-circle mask around the chart center from
		/// two radii.
		/// </summary>
		internal DrawData GetContentsMaskDrawData(AxisRoundBase axis, bool group, bool bolPreviousSeriesExists)
		{
			// The cache is bypassed when the mask was freed, even if the dirty flag is clear.
			if (m_bContentMaskDirty == false && m_ddViewContentsMask != null)
			{
				return m_ddViewContentsMask;
			}

			PointFloatRD[] points = null;
			RectangleRD boundsRadar;
			boundsRadar = new RectangleRD();
			DrawData ddRet = m_ddViewContentsMask;

			double dRadiusMin;

			double dRadiusMax;
			// Only polar axes use the inner circle size; other axes use the markers radius for
			// both values.
			if (axis is AxisPolar)
			{
				// For example, m_dDiameterPx 400 and InnerCircleRadiusPercentage 20 give 400 * 20
				// / 200 = 40 pixels for both radii.
				if (!group && bolPreviousSeriesExists)
				{
					dRadiusMax = ((AxisPolar)axis).m_dDiameterPx * ((AxisPolar)axis).InnerCircleRadiusPercentage / 200.0;
					dRadiusMin = dRadiusMax;
				}
				else
				{
					// With markers diameter 500 and the same axis, the values are 250 and, when a
					// previous series exists, 250 - 40 = 210.
					dRadiusMax = m_dMarkersDiameter / 2;
					dRadiusMin = bolPreviousSeriesExists ? m_dMarkersDiameter / 2 - ((AxisPolar)axis).m_dDiameterPx * ((AxisPolar)axis).InnerCircleRadiusPercentage / 200.0 : dRadiusMax;
				}
			}
			else
			{
				dRadiusMax = m_dMarkersDiameter / 2;
				dRadiusMin = dRadiusMax;
			}

			// ddRet is passed by ref, starting from the previous mask, so the renderer can reuse
			// or replace it.
			LC.m_rd.MakeCircleSectorDrawData(m_pfChartCenter, 0, 2 * Math.PI, 0, 0, dRadiusMax, ColorRD.White, ColorRD.White, dRadiusMin, ref points, ref boundsRadar, ref ddRet);
			m_ddViewContentsMask = ddRet;

			// Clears the flag only after the new mask is stored.
			m_bContentMaskDirty = false;
			return m_ddViewContentsMask;
		}

		#endregion Annotation
		/// <summary>
		/// Returns a fixed name.
		/// </summary>
		public override string ToString()
		{
			return "ViewRoundBase";
		}

		#region Public Methods

		/// <summary>
		/// Returns the chart diameter and center.
		/// </summary>
		/// <param name="diameter"></param>
		/// <param name="centerX"></param>
		/// <param name="centerY"></param>
		/// <returns></returns>
		public bool GetChartDiameterAndCenter(out int diameter, out int centerX, out int centerY)
        {
			// The out values are zeroed first, so they are defined even when false is returned.
			diameter = 0;
			centerX = 0;
			centerY = 0;

			// False without LC.
			if (LC == null) return false;
			
            // Values are truncated toward zero; for example, center (400.7, 300.2) gives (400,
            // 300).
            diameter = (int)m_dChartDiameter;
            centerX = (int)m_pfChartCenter.X;
            centerY = (int)m_pfChartCenter.Y;

			return true;
        }

		#region Zooming Functions

		/// <summary>
		/// Zooms to the rectangle given by start and stop coordinates, or applies the right-to-left zoom action.
		/// </summary>
		/// <param name="startX"></param>
		/// <param name="startY"></param>
		/// <param name="stopX"></param>
		/// <param name="stopY"></param>
		[Description("Zoom the chart in or out.")]
		public void Zoom(int startX, int startY, int stopX, int stopY)
		{
			// Ends a rubber-band drag. A left-to-right drag zooms into the rectangle; a
			// right-to-left drag applies the configured action. Afterwards the resulting state is
			// pushed to the zoom history, unless the action was a pop.
			bool bExitFlag = false;

			// The band's draw data is released first, so it disappears even if no zoom happens.
			if (m_ddZoomLineDrawData != null)
			{
				m_ddZoomLineDrawData.Dispose();
				m_ddZoomLineDrawData = null;
			}

			if (m_ddZoomFillDrawData != null)
			{
				m_ddZoomFillDrawData.Dispose();
				m_ddZoomFillDrawData = null;
			}

			// Holding Escape cancels the zoom, after the band has been cleared.
			if (Keyboard.IsKeyDown(Key.Escape)) return;

			ZoomPanOptionsRound zoomPanOptions = GetZoomPanOptions();

			// Nothing happens without LC, options or a threshold.
			if (LC == null || zoomPanOptions == null || zoomPanOptions.m_rectangleZoomingThreshold == null)
				return;

			bool bRectangleZoomIn = false;
            bool bChangeStack = true;

            // The zoom is skipped when either side is within its threshold; with threshold (4, 4),
            // a 100 x 3 drag does nothing.
            if(((Math.Abs(startX - stopX) <= zoomPanOptions.m_rectangleZoomingThreshold.m_iX || Math.Abs(startY - stopY) <= zoomPanOptions.m_rectangleZoomingThreshold.m_iY)))
			{
				return;
			} 
			
			// The rectangle keeps the drag direction; FitReportRectangle then fits it to the view.
			RectangleXYF zoomRect = new RectangleXYF((float)startX, (float)startY, (float)(stopX - startX), (float)(stopY - startY));
			// Fitted before the direction test, which reads the raw start and stop values.
			FitReportRectangle(ref zoomRect);

			// act may be changed below when popping is not possible.
			RightToLeftZoomActionRound act = zoomPanOptions.m_rightToLeftZoomAction;
			// Right-to-left drags run the action only when it is not the enum's default value;
			// with the default, nothing is zoomed but the state is still pushed.
			if (stopX < startX && act != default(RightToLeftZoomActionRound))
			{
				// Pops back to an earlier zoom state without pushing a new one.
				if(act == RightToLeftZoomActionRound.PopFromZoomStack) //Pop to last area
				{
					if (0 < m_zoomHistory.Count)
					{
						bool pop = true;
						ZoomingAreaUC poppedZoomAreaUC = m_zoomHistory.Pop();
						// The top entry is the state recorded after the last zoom, which usually
						// equals the current view; in that case the next entry is taken.
						if (poppedZoomAreaUC.m_pucCenter.X == m_pucZoomCenter.X && poppedZoomAreaUC.m_pucCenter.Y == m_pucZoomCenter.Y && poppedZoomAreaUC.m_dZoomScale == m_dZoomScale) //New item, pop again.
						{
							if (0 < m_zoomHistory.Count)
							{
								poppedZoomAreaUC = m_zoomHistory.Pop();
							}
							else
							{
								//All the history items are same as on graph already, do default settings.
								act = RightToLeftZoomActionRound.ZoomToLabelsArea;
								// If the only entry matches the current view, the labels area zoom
								// is used instead of popping.
								pop = false;
							}
						}

						// The popped state is applied with the update lock count raised; the
						// center is set without pan events, while the scale raises zoom events.
						if (pop)
						{
							object lockObject = LC.UpdateLockObject;
							bool __lockWasTaken = false;
							try
							{
								System.Threading.Monitor.Enter(lockObject, ref __lockWasTaken);
								LC.m_iUpdateLockCount++;
							}
							finally
							{
								if (__lockWasTaken) System.Threading.Monitor.Exit(lockObject);
							}

							// | makes both setters run.
							if (bExitFlag |
								SetZoomCenter(poppedZoomAreaUC.m_pucCenter, false) |
								SetZoomScale(poppedZoomAreaUC.m_dZoomScale))
							{
								HandleViewChanged();
							}

							lockObject = LC.UpdateLockObject;
							__lockWasTaken = false;
							try
							{
								System.Threading.Monitor.Enter(lockObject, ref __lockWasTaken);
								LC.m_iUpdateLockCount--;
							}
							finally
							{
								if (__lockWasTaken) System.Threading.Monitor.Exit(lockObject);
							}

						}
					}
					else
					{
						// With an empty history the labels area zoom is used.
						act = RightToLeftZoomActionRound.ZoomToLabelsArea;
					}
					// Pops never push, so history entries are only consumed by this action.
					bChangeStack = false;
				}
				// Not part of the else-if chain below; DefaultSettings matches none of the later
				// branches.
				if (act == RightToLeftZoomActionRound.DefaultSettings)
				{
					ZoomToFit(ZoomAreaRound.DefaultSettings);
                }
				// Also reached when PopFromZoomStack fell back.
				if (act == RightToLeftZoomActionRound.ZoomToLabelsArea)
				{
					ZoomToLabelsArea();
				}
				else if (act == RightToLeftZoomActionRound.ZoomToData)
				{
					ZoomToData();
                }
                else if(act == RightToLeftZoomActionRound.RectangleZoomIn)
                {
                    // With this action, right-to-left drags zoom in like left-to-right ones.
                    bRectangleZoomIn = true;
                }
                else if (act == RightToLeftZoomActionRound.ZoomOut)
                {
                    // Divides the scale by ZoomFactor; for example, scale 4 with factor 2 gives 2.
                    if (SetZoomScale((float)(m_dZoomScale * (1.0 / zoomPanOptions.ZoomFactor))))
                    {
                       HandleViewChanged();
                    }
                }
            }
			else if(stopX > startX)
            {
                // Left-to-right drags always zoom into the rectangle.
                bRectangleZoomIn = true;
            }
            
            // The fitted rectangle from above is used.
            if (bRectangleZoomIn)
            {                
                ApplyZoomRectangle(zoomRect);
            }
            
            // Records the state after any action except a pop.
            if(bChangeStack)
            {
				// Records the state after the zoom, so PopFromZoomStack can return to it. The center
				// is copied, because the live center is changed in place.
				m_zoomHistory.Push(new ZoomingAreaUC() { m_pucCenter = new PointUnitCircle(m_pucZoomCenter.X, m_pucZoomCenter.Y), m_dZoomScale = (float)m_dZoomScale });
			}

		}

		/// <summary>
		/// Unlike the internal overload, the pixel position itself becomes the new center,
		/// converted with DIP scaling by default, and the scale is multiplied by zoomFactor.
		/// </summary>
		public void ZoomByFactor(PointInt zoomCenterCoord, float zoomFactor, bool UseDIP = true)
		{
			// Converted with the DIP factors unless UseDIP is false.
			PointUnitCircle zoomCenter = CoordsToUCValue(new PointFloat(zoomCenterCoord.X, zoomCenterCoord.Y), UseDIP);
            // The float factor is widened to double for the private ZoomByFactor.
            ZoomByFactor(zoomCenter, zoomFactor);
        }

		/// <summary>
		/// Zooms to data by default; the view is invalidated only when the default settings
		/// actually change something.
		/// </summary>
		public void ZoomToFit(ZoomAreaRound zoomArea =  ZoomAreaRound.Data)
		{
            switch(zoomArea)
            {
                case ZoomAreaRound.Data:
                    ZoomToData();
					break;

				case ZoomAreaRound.LabelsArea:
					ZoomToLabelsArea();
					break;

				// Resets the center to (0, 0) and the scale to 1.
				case ZoomAreaRound.DefaultSettings:
					if (SetZoomCenterAndScaleToDefault(false))
					{
						HandleViewChanged();
					}
					break;
                // An unknown value only raises a warning message.
                default:
                    FireMessage(MessageSeverity.Warning, MessageType.MissingImplementation, "ZoomToFit " + zoomArea.ToString(), null, false, null, null);
					break;
			}
		}

		/// <summary>
		/// Zooms to the data bounds from the derived view.
		/// </summary>
		private void ZoomToData()
		{
			// The bounds come from the abstract GetDataBounds.
			RectangleXYF ra = GetDataBounds();
			// Centered fitting keeps the data in the middle while the rectangle is widened to the
			// view's aspect.
			FixAspectRatio(ref ra, true);
			// ApplyZoomRectangle then invalidates and renders when needed.
			ApplyZoomRectangle(ra);
		}

		/// <summary>
		/// Scales the chart so that the view minus the zoom padding fits the natural diameter, and
		/// offsets the center by the difference between the view and inner area centers.
		/// </summary>
		public void ZoomToLabelsArea()
		{
			bool bExitFlag = false;
			// The padding is converted into a pixel point.
			PointFloatRD maxLP = ExtensionsClass.ToPointFloat(GetZoomPadding());

			// For example, an 800 x 600 view, padding (100, 100) and natural diameter 600 give
			// min(700, 500) / 600, about 0.833.
			double dZoom = (double)Math.Min((m_rctView.Size.Width - maxLP.X), (m_rctView.Size.Height - maxLP.Y)) / m_fDiameterNaturalPx;
			// The radius in pixels at that zoom comes from the derived CalcRadius.
			double radius = CalcRadius(dZoom);

            // Pixel offset from the inner area center to the view center.
            PointFloatRD freeDiffPosPx = ExtensionsClass.GetCenter(m_rctView) - ExtensionsClass.GetCenter(m_rctInnerArea);
            // Y is flipped to match unit-circle orientation.
            freeDiffPosPx.Y *= -1;
            // For example, an offset of (0, -20) becomes (0, 20) and, with radius 250, gives a
            // center of (0, 0.08).
            PointFloatRD ucDiffPos = freeDiffPosPx/(float)radius;

			// The scale is set before the center, and both raise their events.
			bExitFlag |= SetZoomScale((float)dZoom);
			SetZoomCenter(new PointUnitCircle(ExtensionsClass.ToPointD(ucDiffPos)));
		}

		/// <summary>
		/// Radius in pixels for a zoom factor, measured on the given axis.
		/// </summary>
		protected double CalcRadius(double zoomFactor, AxisRoundBase axis)
		{
			// For example, natural diameter 600 and zoom 0.5 give 300 before the axis computes its
			// true diameter.
			double dTempSize = m_fDiameterNaturalPx * zoomFactor;
			return axis.CalcTrueDiameter(dTempSize) / 2;
		}

		#endregion

		#endregion

		#region Event Firing Functions

        /// <summary>
        /// Returns the Cancel flag a handler set, or false when there are no subscribers, so
        /// SetZoomCenter proceeds.
        /// </summary>
        protected virtual bool FireBeforePanningEvent(PointUnitCircle NewCenter)
		{
			if (m_fhBeforePanning != null)
			{
				// Create and fill argument structure
				BeforePanningRoundEventArgs evbpa = new BeforePanningRoundEventArgs();
				// Cancel starts false; a handler must set it to block the pan.
				evbpa.Cancel = false;
				evbpa.NewValue = NewCenter;
				// Converted with useDip false because ChartCenter is already in rendering pixels.
				evbpa.OldValue = CoordsToUCValue(ExtensionsClass.ToPointF(ChartCenter), false);

				// Fire event			
				m_fhBeforePanning(this, evbpa);

				// True means the pan must not be applied.
				return evbpa.Cancel;
			}
			else
			{
				return false;
			}
		}

        /// <summary>
        /// Returns CancelRendering as set by a handler, or false without subscribers; SetZoomCenter
        /// does not use the result.
        /// </summary>
        protected virtual bool FirePannedEvent(PointUnitCircle OldCenter)
		{
			if (m_fhAfterPanning != null)
			{
				// Create and fill argument structure
				PannedRoundEventArgs evap = new PannedRoundEventArgs();
				evap.CancelRendering = false;
				evap.NewValue = CoordsToUCValue(ExtensionsClass.ToPointF(ChartCenter), false);
				evap.OldValue = OldCenter;
				// Fire event			
				m_fhAfterPanning(this, evap);

				return evap.CancelRendering;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Returns the Cancel flag so SetZoomScale can reject the new scale.
		/// </summary>
		protected virtual bool FireBeforeZoomingEvent(float NewScale)
		{
			if (m_fhBeforeZooming != null)
			{
				// Create and fill argument structure
				BeforeZoomingRoundEventArgs evbpa = new BeforeZoomingRoundEventArgs();
				evbpa.Cancel = false;
				evbpa.NewValue = NewScale;
				// ZoomScale still holds the old value at this point, because the field is assigned
				// only after this event.
				evbpa.OldValue = (float)ZoomScale;

				// Fire event			
				m_fhBeforeZooming(this, evbpa);

				return evbpa.Cancel;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Raised after the field has changed; returns CancelRendering, or false without
		/// subscribers.
		/// </summary>
		protected virtual bool FireAfterZoomingEvent(float OldScale)
		{
			if (m_fhAfterZooming != null)
			{
				// Create and fill argument structure
				ZoomedRoundEventArgs evap = new ZoomedRoundEventArgs();
				evap.CancelRendering = false;
				// ZoomScale already returns the new value here.
				evap.NewValue = (float)ZoomScale;
				evap.OldValue = OldScale;
				// Fire event			
				m_fhAfterZooming(this, evap);

				return evap.CancelRendering;
			}
			else
			{
				return false;
			}
		}

		#endregion


		/// <summary>
		/// Puts the view into pan mode anchored at the current chart center with the threshold flag
		/// cleared; ModifyViewInteractively then moves it by offsets from that anchor.
		/// </summary>
		internal void InteractiveObjectFound(float x, float y)
		{
			// The anchor is the chart center at this moment.
			m_pfMouseDownZoomCenter = m_pfChartCenter;
			m_bErrorPanning = false;
			m_iMouseMoveStatus = MouseDragStatus.Panning;
		}

		/// <summary>
		/// Pans by an offset (x, y) from the anchor once either offset reaches the pan threshold,
		/// using the same rule and conversion as the pointer pan.
		/// </summary>
		internal void ModifyViewInteractively(float x, float y)
		{
			// For example, with threshold 5, offset (2, 2) does nothing, but (0, 5) starts
			// panning.
			if (m_bErrorPanning || (Math.Abs(x) >= GetZoomPanOptions().m_iMousePanThreshold || Math.Abs(y) >= GetZoomPanOptions().m_iMousePanThreshold))
			{
				m_bErrorPanning = true;
				PointFloatRD diff = new PointFloatRD(x, y);

				// The anchor plus the offset is converted back into a zoom center, with pan
				// events.
				SetZoomCenter(CalcUCenter(m_pfMouseDownZoomCenter + diff), true);
				HandleViewChanged();
			}
		}


		#region Zoom Related
		/// <summary>
		/// An entry in the zoom history. It keeps a copy of the center, so it is compared by value
		/// when popped.
		/// </summary>
		private struct ZoomingAreaUC
		{
			/// <summary>
			/// A separate center object, built from the live center's X and Y when the entry is
			/// pushed.
			/// </summary>
			public PointUnitCircle m_pucCenter;
			/// <summary>
			/// Stored as float, so a recorded scale is rounded to float precision.
			/// </summary>
			public float m_dZoomScale;
		}
		#endregion
    }
}

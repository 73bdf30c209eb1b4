/*
 * Defines the abstract polar chart view that owns the polar point-line series, area series,
 * sectors, event markers and annotations, together with the polar legend box and zoom/pan options.
 * Each collection is exposed as a dependency property. Its change callback detaches the previous
 * collection, attaches the new one to this view and calls SetChartLogic on every item, so the
 * internal m_list fields always mirror the property values. SetChartLogic, AutoFitGraph and the
 * device-button handlers then work over those fields each pass. Mouse input on sectors and on the
 * legend box is routed through the type-specific check methods before falling back to the
 * round-view base. Data bounds and nearest-point picking read point coordinates from the polar
 * series.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using View2D = Arction.Wpf.ChartingMVVM.Views.View2DBase;

using Arction.Wpf.ChartingMVVM.SeriesPolar;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.EventMarkers;
using Arction.Wpf.ChartingMVVM.Annotations;
using Arction.Wpf.ChartingMVVM.SeriesRound;
using Arction.Wpf.ChartingMVVM.Views.ViewRound;
using Arction.RenderingDefinitions;

namespace Arction.Wpf.ChartingMVVM.Views.ViewPolar
{
    /// <summary>
    /// Polar chart view's base class.
    /// </summary>
    [Serializable]
    [System.ComponentModel.TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
    [System.ComponentModel.Description("Polar chart view's base class.")]
    public abstract class ViewPolarBase : ViewRoundBase
    {
        /// <summary>
        /// Gets or sets pan sector list.
        /// This is a dependency property.
        /// </summary>
        [System.ComponentModel.Category("Chart")]
        [System.ComponentModel.Description("Gets or sets pan sector list. This is a dependency property.")]
        public SectorCollection Sectors
        {
            get { return (SectorCollection)GetValue(SectorsProperty); }
            set { SetValue(SectorsProperty, value); }
        }
        /// <summary>
        /// Sectors dependency property.
        /// </summary>
        public static readonly DependencyProperty SectorsProperty =
            DependencyProperty.Register(
                "Sectors",
                typeof(SectorCollection),
                typeof(ViewPolarBase),
                new PropertyMetadata(null,
                    new PropertyChangedCallback(Sectors_Changed)));
        /// <summary>
        /// Runs when Sectors changes and compares the old and new values by reference. On a real
        /// change the field takes the new value, which may be null, since nothing here replaces
        /// null with an empty collection. Later code therefore null-checks m_listSectors.
        /// </summary>
        internal static void Sectors_Changed(DependencyObject m, DependencyPropertyChangedEventArgs e)
        {
            ViewPolarBase chart = m as ViewPolarBase;

            SectorCollection sectors = e.NewValue as SectorCollection;
            SectorCollection sectorsOld = e.OldValue as SectorCollection;

            if (sectorsOld != sectors)
            {
                chart.m_listSectors = sectors;

                // The old collection gets its chart target cleared and its events dropped, so
                // later edits to it no longer reach this view.
                if (sectorsOld != null)
                {
                    sectorsOld.ChartPropertyHolder.Target = null;
                    sectorsOld.DropEvents();
                }
                // Attaching happens in three steps: set the target, hook the events, then hand
                // each existing sector this view as its chart logic. Sectors added later reach the
                // view through the collection's events.
                if (sectors != null)
                {
                    sectors.ChartPropertyHolder.Target = chart;
                    sectors.CreateEvents();

                    foreach (Sector sector in sectors)
                        sector.SetChartLogic(chart);
                }

                chart.EventCallbackHandler((uint)0, null);
            }
        }

        /// <summary>
        /// Gets or sets pan polar point line series list.
        /// This is a dependency property.
        /// </summary>
        [System.ComponentModel.Category("Chart")]
        [System.ComponentModel.Description("Gets or sets pan polar point line series list. This is a dependency property.")]
        public PointLineSeriesPolarCollection PointLineSeries
        {
            get { return (PointLineSeriesPolarCollection)GetValue(PointLineSeriesProperty); }
            set { SetValue(PointLineSeriesProperty, value); }
        }
        /// <summary>
        /// PointLineSeriesProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty PointLineSeriesProperty =
            DependencyProperty.Register(
                "PointLineSeries",
                typeof(PointLineSeriesPolarCollection),
                typeof(ViewPolarBase),
                new PropertyMetadata(null,
                    new PropertyChangedCallback(PointLineSeries_Changed)));
        /// <summary>
        /// Unlike Sectors, the previous collection is taken from the field rather than from
        /// e.OldValue. Assigning null leaves the field holding a fresh empty collection, so the
        /// rest of the class can enumerate it without a null check.
        /// </summary>
        internal static void PointLineSeries_Changed(DependencyObject m, DependencyPropertyChangedEventArgs e)
        {
            ViewPolarBase chartPolar = (ViewPolarBase)m;
            PointLineSeriesPolarCollection listNewPointLineSeriesPolar = (PointLineSeriesPolarCollection)e.NewValue;

            // The early return fires only when the same non-null collection is set again. When
            // both values are null, the code falls through and installs a new empty collection.
            if (chartPolar.m_listPolarLineSeries == listNewPointLineSeriesPolar)
            {
                if (listNewPointLineSeriesPolar != null)
                    return;
            }

            if (chartPolar.m_listPolarLineSeries != null)
            {
                //Detach old point line series
                chartPolar.m_listPolarLineSeries.DropEvents();
                chartPolar.m_listPolarLineSeries.ChartPropertyHolder.Target = null;
            }

            chartPolar.m_listPolarLineSeries = listNewPointLineSeriesPolar;

            if (chartPolar.m_listPolarLineSeries != null)
            {
                listNewPointLineSeriesPolar.ChartPropertyHolder.Target = chartPolar;
                listNewPointLineSeriesPolar.CreateEvents();

                foreach (PointLineSeriesPolar point in chartPolar.m_listPolarLineSeries)
                    point.SetChartLogic(chartPolar);
            }
            else
                chartPolar.m_listPolarLineSeries = new PointLineSeriesPolarCollection();

            // This callback passes flag 32 to EventCallbackHandler, where the other collection
            // callbacks pass 0.
            chartPolar.EventCallbackHandler(32u, null);

        }

        /// <summary>
        /// Gets or sets pan polar area series list.
        /// This is a dependency property.
        /// </summary>
        [System.ComponentModel.Category("Chart")]
        [System.ComponentModel.Description("Gets or sets pan polar area series list. This is a dependency property.")]
        public AreaSeriesPolarCollection AreaSeries
        {
            get { return (AreaSeriesPolarCollection)GetValue(AreaSeriesProperty); }
            set { SetValue(AreaSeriesProperty, value); }
        }
        /// <summary>
        /// AreaSeriesProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty AreaSeriesProperty =
            DependencyProperty.Register(
                "AreaSeries",
                typeof(AreaSeriesPolarCollection),
                typeof(ViewPolarBase),
                new PropertyMetadata(null,
                    new PropertyChangedCallback(AreaSeries_Changed)));
        /// <summary>
        /// Follows the same attach and detach pattern as PointLineSeries_Changed. It also calls
        /// RefreshGraph(false) before notifying, so the view redraws with the new area series.
        /// </summary>
        internal static void AreaSeries_Changed(DependencyObject m, DependencyPropertyChangedEventArgs e)
        {
            ViewPolarBase chart = (ViewPolarBase)m;
            AreaSeriesPolarCollection areaSeriesNew = (AreaSeriesPolarCollection)e.NewValue;

            //Early exit if collection hasn't changed
            if (chart.m_listAreaSeriesPolar == areaSeriesNew)
            {
                if (areaSeriesNew != null)
                    return;
            }

            //Detach old area series
            if (chart.m_listAreaSeriesPolar != null)
            {
                chart.m_listAreaSeriesPolar.ChartPropertyHolder.Target = null;
                chart.m_listAreaSeriesPolar.DropEvents();
            }

            chart.m_listAreaSeriesPolar = areaSeriesNew;

            if (chart.m_listAreaSeriesPolar != null)
            {
                chart.m_listAreaSeriesPolar.ChartPropertyHolder.Target = chart;
                chart.m_listAreaSeriesPolar.CreateEvents();

                foreach (AreaSeriesPolar area in chart.m_listAreaSeriesPolar)
                    area.SetChartLogic(chart);
            }
            else
                chart.m_listAreaSeriesPolar = new AreaSeriesPolarCollection();

            chart.RefreshGraph(false);
            chart.EventCallbackHandler((uint)0, null);
        }


        /// <summary>
        /// Gets or sets pan polar markers.
        /// This is a dependency property. 
        /// </summary>
        [System.ComponentModel.Category("Chart")]
        [System.ComponentModel.Description("Gets or sets pan polar markers. This is a dependency property. ")]
        public PolarEventMarkerCollection Markers
        {
            get { return (PolarEventMarkerCollection)GetValue(MarkersProperty); }
            set { SetValue(MarkersProperty, value); }
        }
        /// <summary>
        /// MarkersProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty MarkersProperty =
            DependencyProperty.Register(
                "Markers",
                typeof(PolarEventMarkerCollection),
                typeof(ViewPolarBase),
                new PropertyMetadata(null,
                    new PropertyChangedCallback(Markers_Changed)));
        /// <summary>
        /// Before the field is replaced, the items of the collection it currently holds are
        /// disposed. Replacing Markers therefore ends the old markers' resources, not just their
        /// link to this view. A null new value leaves the field null.
        /// </summary>
        internal static void Markers_Changed(DependencyObject m, DependencyPropertyChangedEventArgs e)
        {
            ViewPolarBase chart = m as ViewPolarBase;

            PolarEventMarkerCollection markers = e.NewValue as PolarEventMarkerCollection;
            PolarEventMarkerCollection markersOld = e.OldValue as PolarEventMarkerCollection;

            // For example, setting the same collection instance twice makes markersOld equal
            // markers, so nothing is disposed or refreshed.
            if (markersOld != markers)
            {
                if (chart.m_listEventMarkers != null)
                    chart.m_listEventMarkers.DisposeItems();

                chart.m_listEventMarkers = markers;

                if (markersOld != null)
                {
                    markersOld.ChartPropertyHolder.Target = null;
                    markersOld.DropEvents();
                }

                if (markers != null)
                {
                    markers.ChartPropertyHolder.Target = chart;
                    markers.CreateEvents();

                    foreach (PolarEventMarker marker in markers)
                        marker.SetChartLogic(chart);
                }

                chart.RefreshGraph(false);
                chart.EventCallbackHandler((uint)0, null);
            }
        }

        /// <summary>
        /// Gets or sets pan annotations list.
        /// This is a dependency property.
        /// </summary>
        [System.ComponentModel.Category("Chart")]
        [System.ComponentModel.Description("Gets or sets pan annotations list. This is a dependency property.")]
        public AnnotationPolarCollection Annotations
        {
            get { return (AnnotationPolarCollection)GetValue(AnnotationsProperty); }
            set { SetValue(AnnotationsProperty, value); }
        }
        /// <summary>
        /// AnnotationsProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty AnnotationsProperty =
            DependencyProperty.Register(
                "Annotations",
                typeof(AnnotationPolarCollection),
                typeof(ViewPolarBase),
                new PropertyMetadata(null,
                    new PropertyChangedCallback(Annotations_Changed)));
        /// <summary>
        /// The early exit covers two cases: the same non-null collection is set again, or the field
        /// and the new value are both null. If a non-null field is replaced by null, the old list
        /// is detached and a new empty AnnotationPolarCollection takes its place.
        /// </summary>
        internal static void Annotations_Changed(DependencyObject m, DependencyPropertyChangedEventArgs e)
        {
            ViewPolarBase chart = (ViewPolarBase)m;
            AnnotationPolarCollection annotationsNew = (AnnotationPolarCollection)e.NewValue;

            //Early exit if collection hasn't changed
            if (chart.m_listAnnotations != null)
            {
                if (annotationsNew != null && chart.m_listAnnotations == annotationsNew)
                    return;
            }
            else if (annotationsNew == null)
                return;

            //Detach old annotations
            if (chart.m_listAnnotations != null)
            {
                chart.m_listAnnotations.ChartPropertyHolder.Target = null;
                chart.m_listAnnotations.DropEvents();
            }

            chart.m_listAnnotations = annotationsNew;

            if (chart.m_listAnnotations != null)
            {
                chart.m_listAnnotations.ChartPropertyHolder.Target = chart;
                chart.m_listAnnotations.CreateEvents();

                foreach (AnnotationPolar annotation in chart.m_listAnnotations)
                    annotation.SetChartLogic(chart);
            }
            else
                chart.m_listAnnotations = new AnnotationPolarCollection();

            chart.EventCallbackHandler((uint)0, null);
        }

        /// <summary>
        /// The point-line and area fields start as empty collections and are reset to empty on null
        /// assignment. Sectors, markers and annotations can still be null, which is why those
        /// fields are null-checked throughout.
        /// </summary>
        internal PointLineSeriesPolarCollection m_listPolarLineSeries = new PointLineSeriesPolarCollection();
        internal AreaSeriesPolarCollection m_listAreaSeriesPolar = new AreaSeriesPolarCollection();
        internal SectorCollection m_listSectors;
        internal PolarEventMarkerCollection m_listEventMarkers;
        internal AnnotationPolarCollection m_listAnnotations;
        /// <summary>
        /// Read directly by the ZoomPanOptions getter, CalcMarginEffects and GetZoomPanOptions. It
        /// is replaced through CreateZoomPanOptions or SetZoomPanOptions.
        /// </summary>
        protected ZoomPanOptionsPolar m_zoomPanOptions;

        /// <summary>
        /// Series and sector counts from the previous AutoFitGraph call, compared to detect lists
        /// changed without raising events.
        /// </summary>
        [NonSerialized]
        int m_iPreviousPointLineSeriesCount;
        [NonSerialized]
        int m_iPreviousAreaSeriesCount;
        [NonSerialized]
        int m_iPreviousSectorCount;
        /// <summary>
        /// Separate from m_iPreviousSectorCount. This one is only used by SetChartLogic to trigger
        /// a single refresh and legend update when the sector count changes.
        /// </summary>
        int m_iPreviousTimerSectorCount = 0;

        internal ViewPolarBase() { }

        internal ViewPolarBase(LightningChart chart) : base(chart) {}

        /// <summary>
        /// Creates the view's collections.
        /// </summary>
        protected override void Construct()
        {
            // Assigning through the dependency properties runs each change callback, which
            // attaches the collection to this view. This happens before base.Construct runs.
            Annotations = new AnnotationPolarCollection();
            AreaSeries = new AreaSeriesPolarCollection();
            PointLineSeries = new PointLineSeriesPolarCollection();
            Sectors = new SectorCollection();
            Markers = new PolarEventMarkerCollection();

            base.Construct();
        }

        /// <summary>
        /// Sets the chart logic of this view and passes it on to zoom options, series, sectors and markers.
        /// </summary>
        /// <param name="chart">Chart node.</param>
        internal override bool SetChartLogic(IChartNodeInt chart)
        {
            // Each child's result is OR-ed into the return value, so the method returns true if
            // the base or any attached object reports true.
            bool m_bRet = base.SetChartLogic(chart);

            // Zoom & Pan Options
            if (m_zoomPanOptions != null)
            {
                m_bRet |= m_zoomPanOptions.SetChartLogic(this);
            }

            // The point-line and area collections are iterated without a null check. This relies
            // on the change callbacks never leaving those fields null.
            foreach (AreaSeriesPolar area in m_listAreaSeriesPolar)
            {
                if (area != null)
                    m_bRet |= area.SetChartLogic(this);
            }
            foreach (PointLineSeriesPolar line in m_listPolarLineSeries)
            {
                if (line != null)
                    m_bRet |= line.SetChartLogic(this);
            }
            if (m_listSectors != null)
            {
                foreach (Sector marker in m_listSectors)
                {
                    if (marker != null)
                        m_bRet |= marker.SetChartLogic(this);
                }
            }
            // When sectors are added or removed, the graph is refreshed and a visible legend box
            // is rebuilt once. For example, going from 0 to 2 sectors refreshes and stores 2, so
            // later calls with 2 sectors skip this block until the count changes again.
            if (m_listSectors != null && m_listSectors.Count != m_iPreviousTimerSectorCount)
            {
                // refresh the view with chart once
                RefreshGraph(false);

                if (m_legendBox != null && m_legendBox.m_bVisible)
                    UpdateLegendBox();

                m_iPreviousTimerSectorCount = m_listSectors.Count;

            }
            if (m_listEventMarkers != null)
            {
                foreach (PolarEventMarker marker in m_listEventMarkers)
                {
                    if (marker != null)
                        m_bRet |= marker.SetChartLogic(this);
                }
            }
            return m_bRet;
        }

        /// <summary>
        /// Free resources allocated.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Items and zoom options are disposed only when disposing is true. The fields are set
            // to null in either case, so the view stops referencing them after Dispose.
            if (disposing)
            {
                if (m_listAreaSeriesPolar != null)
                    m_listAreaSeriesPolar.DisposeItems();
                if (m_listPolarLineSeries != null)
                    m_listPolarLineSeries.DisposeItems();
                if (m_listEventMarkers != null)
                    m_listEventMarkers.DisposeItems();
                if (m_listSectors != null)
                    m_listSectors.DisposeItems();
                if (m_listAnnotations != null)
                    m_listAnnotations.DisposeItems();

                if (m_zoomPanOptions != null)
                    m_zoomPanOptions.Dispose();
            }
            m_zoomPanOptions = null;
            m_listSectors = null;
            m_listEventMarkers = null;
            m_listPolarLineSeries = null;
            m_listAreaSeriesPolar = null;
            m_listAnnotations = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// After the base detaches zoom control, each sector is told to free its zoom draw data.
        /// This matches what EventChangeByTarget does for flags 16 and 64.
        /// </summary>
        internal override void DetachZoomControl()
        {
            base.DetachZoomControl();

            if (m_listSectors != null)
            {
                foreach (Sector sector in m_listSectors)
                    sector.FreedZoomDrawData();
            }
        }

        /// <summary>
        /// Free all the draw data in zoom mode.
        /// </summary>
        protected override void FreeZoomDrawData()
        {
            base.FreeZoomDrawData();
        }

        /// <summary>
        /// Creates new LegendBoxPolar.
        /// </summary>
        protected override void CreateLegendBox()
        {
            // The previous legend box is disposed before being replaced. SetCurrentValue updates
            // the LegendBox property without overwriting a binding or local value set on it.
            if (m_legendBox != null)
                m_legendBox.Dispose();
            m_legendBox = new LegendBoxPolar(this);
            SetCurrentValue(LegendBoxProperty, m_legendBox);
        }

        /// <summary>
        /// Creates new ZoomPanOptionsPolar.
        /// </summary>
        protected override void CreateZoomPanOptions()
        {
            // SetCurrentValue raises ZoomPanOptions_Changed, which calls SetZoomPanOptions.
            // Because the field already holds the new instance at that point, the equality check
            // there skips a second dispose and reassignment.
            if (m_zoomPanOptions != null)
                m_zoomPanOptions.Dispose();
            m_zoomPanOptions = new ZoomPanOptionsPolar(this);
            SetCurrentValue(ZoomPanOptionsProperty, m_zoomPanOptions);
        }

        /// <summary>
        /// Sets zoom pan options.
        /// </summary>
        protected void SetZoomPanOptions(ZoomPanOptionsPolar value)
        {
            // A different value disposes the previously held options, then attaches the new ones
            // by calling SetChartLogic. Setting null disposes the old options and leaves the field
            // null.
            if (value != m_zoomPanOptions)
            {
                if (m_zoomPanOptions != null)
                    m_zoomPanOptions.Dispose();
                m_zoomPanOptions = value;
                if (m_zoomPanOptions != null)
                    m_zoomPanOptions.SetChartLogic(this);
            }
        }

        /// <summary>
        /// Reacts to change notifications by testing bits in flag. It then always forwards to the
        /// base handler, so these branches only add sector-specific work.
        /// </summary>
        internal override void EventChangeByTarget(object source, object sourceBase, uint flag, string strData)
        {
            // When an axis raises a change with bit 128 set, only the sectors whose m_axisY is
            // that same axis instance recompute their auto scale.
            if (source is AxisRoundBase && (flag & 128u) == 128u)
            {
                if (m_listSectors != null)
                {
                    foreach (Sector sector in m_listSectors)
                    {
                        if (sector.m_axisY == source)
                            sector.UpdateAutoScale();
                    }
                }
            }

            // Either bit 16 or bit 64 frees the zoom draw data of every sector. For example, flag
            // 80 sets both bits and still frees each sector only once.
            if ((flag & 16u) == 16u || (flag & 64u) == 64u)
            {
                if (m_listSectors != null)
                {
                    foreach (Sector sector in m_listSectors)
                        sector.FreedZoomDrawData();
                }
            }

            // A sector reporting bit 32 about itself recomputes its own auto scale. A flag such as
            // 160 from an axis would satisfy the first test instead, because the source type
            // differs.
            if (source is Sector && (flag & 32u) == 32u)
                ((Sector)source).UpdateAutoScale();

            base.EventChangeByTarget(source, sourceBase, flag, strData);
        }

        /// <summary>
        /// Handles device button down action inside legend box.
        /// </summary>
        protected override bool HandleDeviceButtonDownAction(UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, UserInteractiveObject item)
        {
            // Legend hits are tested against the stored toggled-button device position, truncated
            // to integers, not against eventArguments. The rectangle test includes its edges.
            bool bDone = false;

            if (item is LegendBoxRound)
            {
                Double2 mousePositionInChart = m_chart.m_toggledButtonPosDevice;

                int x = (int)mousePositionInChart.X;
                int y = (int)mousePositionInChart.Y;
                if (x >= m_legendBox.m_rectLegendBox.X &&
                    x <= m_legendBox.m_rectLegendBox.Right &&
                    y >= m_legendBox.m_rectLegendBox.Y &&
                    y <= m_legendBox.m_rectLegendBox.Bottom)
                {
                    // With checkboxes shown, a checkbox hit on any sector consumes the event.
                    // Without them, title hits count only when m_bMoveFromSeriesTitle is false. A
                    // hit returns true before the base handler runs.
                    if (m_legendBox.m_bShowCheckboxes)
                    {
                        if (m_listSectors != null)
                        {
                            foreach (Sector sec in m_listSectors)
                            {
                                if (sec.CheckLegendCheckBoxHit(x, y, m_legendBox, this))
                                    return true;
                            }
                        }
                    }
                    else
                    {
                        if (!m_legendBox.m_bMoveFromSeriesTitle && m_listSectors != null)
                        {
                            foreach (Sector sec in m_listSectors)
                            {
                                if (sec.CheckLegendTitleHit(x, y, m_legendBox, this))
                                    return true;
                            }
                        }
                    }
                }
            }
            // Reached when the item is not a legend box, the point lies outside it, or no sector
            // claimed the hit.
            bDone |= base.HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, item);
            return bDone;
        }

        /// <summary>
        /// Handles device button up action inside legend box.
        /// </summary>
        protected override void HandleDeviceButtonUpAction(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, ref bool bMousedObjectFirst, ref bool bExit, UserInteractiveObject item)
        {
            // Cleared when a sector in the legend handles the release, so the base handler does
            // not process the same click.
            bool bCallbase = true;

            Double2 mousePositionInChart = m_chart.m_toggledButtonPosDevice;
            int x = (int)mousePositionInChart.X;
            int y = (int)mousePositionInChart.Y;

            if (item is LegendBoxRound)
            {
                if ((item as LegendBoxRound).m_bShowCheckboxes)
                {
                    if (m_listSectors != null)
                    {
                        foreach (Sector sec in m_listSectors)
                        {
                            if (sec.CheckLegendCheckBoxClick(x, y, m_legendBox, this))
                            {
                                // Visibility is toggled only when the legend reports a moused
                                // checkbox element. SetCurrentValue keeps the Visible dependency
                                // property in step with m_bVisible. Auto scale is updated either
                                // way.
                                if (m_legendBox.m_elementMousedLegendCheckBox != null)
                                {
                                    sec.m_bVisible = !sec.m_bVisible;
                                    sec.SetCurrentValue(Sector.VisibleProperty, sec.m_bVisible);
                                }

                                sec.UpdateAutoScale();

                                // Setting bExit tells the caller to stop processing, and the loop
                                // ends at the first sector that reports a click.
                                bExit = true;
                                bCallbase = false;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    if (!m_legendBox.m_bMoveFromSeriesTitle && m_listSectors != null)
                    {
                        foreach (Sector sec in m_listSectors)
                        {
                            if (sec.CheckLegendTitleClick(x, y, m_legendBox, this))
                            {
                                bExit = true;
                                bCallbase = false;
                                break;
                            }
                        }
                    }
                }
            }

            if (bCallbase)
                base.HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, item);
        }

        /// <summary>
        /// Checks device button down for interactive series based on type.
        /// </summary>
        protected override bool DeviceButtonDownCheck(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, bool front = true)
        {
            // Sectors are walked from the last index to the first, so later sectors in the list
            // get the first chance to take the press. Only sectors whose m_bIsBehind differs from
            // front take part in this pass. For example, front true selects sectors that are not
            // behind.
            if (type == View2D.ObjectType.Sectors)
            {
                // When m_listSectors is null the start index is -1, so the loop body never runs.
                for (int i = (m_listSectors != null ? m_listSectors.Count : 0) - 1; i >= 0; i--)
                {
                    Sector sector = m_listSectors[i];
                    if (sector.m_bIsBehind != front && HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, sector))
                        return true;
                }
            }

            return base.DeviceButtonDownCheck(type, eventArguments, bIsOutsideGraphArea, front);
        }

        /// <summary>
        /// Checks device button up for interactive series based on type.
        /// </summary>
        protected override void DeviceButtonUpCheck(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, ref bool interactedObjectFirst, ref bool bExit, bool front = true)
        {
            // Unlike button down, every matching sector is offered the release, with no early
            // return. bExit and interactedObjectFirst are passed by reference and carry over from
            // one sector to the next.
            if (type == View2D.ObjectType.Sectors)
            {
                for (int i = (m_listSectors != null ? m_listSectors.Count : 0) - 1; i >= 0; i--)
                {
                    Sector sector = m_listSectors[i];
                    // Button up and click select sectors with m_bIsBehind different from front,
                    // the same test used for button down and move.
                    if (sector.m_bIsBehind != front)
                        HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref interactedObjectFirst, ref bExit, sector);
                }
            }

            base.DeviceButtonUpCheck(type, eventArguments, eventType, bIsOutsideGraphArea, ref interactedObjectFirst, ref bExit, front);
        }

        /// <summary>
        /// Checks device button click for interactive series based on type.
        /// </summary>
        protected override bool DeviceButtonClickCheck(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, bool front = true)
        {
            // ProcessMouseShift is called as a button-down so that it sets m_hittestResult. The
            // first sector with a hit, taken in reverse order, is stored as the temporary dragged
            // sector capture, and the method returns true.
            if (type == View2D.ObjectType.Sectors)
            {
                for (int i = (m_listSectors != null ? m_listSectors.Count : 0) - 1; i >= 0; i--)
                {
                    Sector sector = m_listSectors[i];
                    if (sector.m_bIsBehind != front)
                    {
                        //Define if sector need mark as a hit
                        sector.ProcessMouseShift(eventArguments, eventType, ProcessMouseAction.ButtonDown, false, bIsOutsideGraphArea, false);

                        //If button down add it to list of being dragged objects
                        if (sector.m_hittestResult != HitTestResult.None)
                        {
                            m_dragInfo.m_temporaryDraggedSectorCapture = sector;
                            return true;
                        }
                    }
                }
            }

            return base.DeviceButtonClickCheck(type, eventArguments, eventType, bIsOutsideGraphArea, front);
        }

        /// <summary>
        /// Handles device moved action for interactive series based on type.
        /// </summary>
        protected override bool HandleDeviceMoved(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, UserInteractiveObject mibHandled, bool front = true)
        {
            // The sector already handled by the caller, mibHandled, is skipped so it does not get
            // the same move twice.
            if (type == View2D.ObjectType.Sectors)
            {
                for (int i = (m_listSectors != null ? m_listSectors.Count : 0) - 1; i >= 0; i--)
                {
                    Sector sector = m_listSectors[i];
                    if (sector.m_bIsBehind != front && sector != mibHandled && HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, sector))
                        return true;
                }
            }

            return base.HandleDeviceMoved(type, eventArguments, bIsOutsideGraphArea, mibHandled, front);
        }

        /// <summary>
        /// Returns chart name.
        /// </summary>
        public override String ToString()
        {
            return "ViewPolar";
        }

        /// <summary>
        /// Counts are polled because a list can be changed without raising the collection events.
        /// For example, if the area count was 2 and is now 3, the method returns true and stores 3,
        /// so the next call with 3 reports no change unless the base does.
        /// </summary>
        internal override bool AutoFitGraph()
        {
            bool bChange = base.AutoFitGraph();

            // Poll polar series changes. This is needed because it is possible to add list with native, non-event inherited list directly.
            if (m_listAreaSeriesPolar != null && m_iPreviousAreaSeriesCount != m_listAreaSeriesPolar.Count)
            {
                bChange = true;
                m_iPreviousAreaSeriesCount = m_listAreaSeriesPolar.Count;
            }
            if (m_listPolarLineSeries != null && m_iPreviousPointLineSeriesCount != m_listPolarLineSeries.Count)
            {
                bChange = true;
                m_iPreviousPointLineSeriesCount = m_listPolarLineSeries.Count;
            }
            if (m_listSectors != null && m_iPreviousSectorCount != m_listSectors.Count)
            {
                bChange = true;
                m_iPreviousSectorCount = m_listSectors.Count;
            }

            return bChange;
        }

        /// <summary>
        /// Returns null when no marker collection is set. The annotations enumerator below returns
        /// an empty enumerator in the same case.
        /// </summary>
        internal override IEnumerator<RoundEventMarkerBase> GetRoundEventMarkersEnumerator(bool keepItem = false)
        {
            if (m_listEventMarkers != null)
                return new TypedListEnumerator<RoundEventMarkerBase>(m_listEventMarkers, keepItem);
            else
                return null;
        }

        internal override GenericEnumerator<AnnotationRound> GetRoundAnnotationsEnumerator(bool keepItem = false)
        {
            GenericEnumerator<AnnotationRound> enumerator;
            if (m_listAnnotations != null)
            {
                enumerator = new GenericEnumerator<AnnotationRound>(m_listAnnotations);
                enumerator.KeepItem = keepItem;
            }
            else
                enumerator = new GenericEnumerator<AnnotationRound>();
            return enumerator;
        }

        /// <summary>
        /// The result lists point-line series first and then area series, in the order built by
        /// GetSeriesPolarCollection.
        /// </summary>
        internal override List<SeriesBaseRound> GetRoundSeries()
        {
            return new List<SeriesBaseRound>(GetSeriesPolarCollection().ToArray());
        }

        internal List<SeriesBasePolar> GetSeriesPolarCollection()
        {
            List<SeriesBasePolar> list = new List<SeriesBasePolar>();
            int c = 0;
            if (m_listPolarLineSeries != null)
            {
                c = m_listPolarLineSeries.Count;
                for (int i = 0; i < c; i++)
                    list.Add(m_listPolarLineSeries[i]);
            }
            if (m_listAreaSeriesPolar != null)
            {
                c = m_listAreaSeriesPolar.Count;
                for (int i = 0; i < c; i++)
                    list.Add(m_listAreaSeriesPolar[i]);
            }
            return list;
        }

        /// <summary>
        /// Casting to object makes the comparison by reference, so only series whose m_axisY is
        /// this exact axis instance are returned. Point-line series come first, then area series.
        /// </summary>
        internal List<SeriesBasePolar> GetpolarPointSeriesList(AxisPolar axis)
        {
            List<SeriesBasePolar> list = new List<SeriesBasePolar>();
            foreach (SeriesBasePolar pPointSeries in m_listPolarLineSeries)
            {
                if (pPointSeries.m_axisY == (object)axis)
                    list.Add(pPointSeries);
            }
            foreach (SeriesBasePolar pPointSeries in m_listAreaSeriesPolar)
            {
                if (pPointSeries.m_axisY == (object)axis)
                    list.Add(pPointSeries);
            }
            return list;
        }
        /// <summary>
        /// Calculates and returns data bounds.
        /// </summary>
        protected override RectangleXYF GetDataBounds()
        {
            // One index walks both lists. Indices below the point-line count select point-line
            // series, and the rest are offset into the area list. For example, with 3 line and 2
            // area series, i = 4 selects area series 1.
            PointFloat min, max, delta;
            min = max = default(PointFloat);
            bool newstrs = true;

            int count;
            SeriesBasePolar pSeries;
            PolarSeriesPoint point;

            int iPointSeriesCount = m_listPolarLineSeries.Count;
            int iAreaSeriesPolarCount = m_listAreaSeriesPolar.Count;
            PointFloat pfCenter = m_pfCenterPosition;
            // For series with ClipInsideGraph set, points are kept only within half of
            // m_dRadiusMain from the center. For example, a radius of 400 gives a limit of 200,
            // compared squared as 40000.
            double dMaxDistanceSq = Math.Pow(m_dRadiusMain / 2, 2);
            for (int i = 0; i < iPointSeriesCount + iAreaSeriesPolarCount; i++)
            {
                //Select series
                if (i < iPointSeriesCount)
                    pSeries = m_listPolarLineSeries[i];
                else
                    pSeries = m_listAreaSeriesPolar[i - iPointSeriesCount];

                //Calculate min max
                if (pSeries.IncludeInAutoFit)
                    {
                        count = pSeries.Points.Length;
                        for (int t = 0; t < count; t++)
                        {
                            point = pSeries.Points[t];
                            delta = pSeries.m_axisY.ValueToCoord(point, false);

                            if (pSeries.ClipInsideGraph && delta.DistanceSquareTo(pfCenter) > dMaxDistanceSq)
                                continue;

                            // The first kept point initialises both min and max. Without this,
                            // bounds would stay anchored to the default value.
                            if (newstrs)
                            {
                                min = max = delta;
                                newstrs = false;
                            }
                            if (delta.X < min.X)
                                min.X = delta.X;
                            if (delta.Y < min.Y)
                                min.Y = delta.Y;
                            if (delta.X > max.X)
                                max.X = delta.X;
                            if (delta.Y > max.Y)
                                max.Y = delta.Y;
                        }
                    }
                }
                // The rectangle is built from min and the extent max - min. If no point was kept,
                // both stay at their default value.
                delta = max - min;
                return new RectangleXYF(min.X, min.Y, delta.X, delta.Y);
        }

        /// <summary>
        /// Searches the precomputed coordinates in m_PreCalculatedPF for the point nearest
        /// pfPositionInGraph. It returns that point and its squared distance, or NaN for both when
        /// no point is left after clipping.
        /// </summary>
        internal override PointFloat PickFromSeriesList(PointFloat pfPositionInGraph, SeriesBaseRound series, out double pdTempDistance)
        {
            //Distance of closest item
            double dClosestDistanceSq = Double.NaN;

            //Distance of current item
            double dDistanceSq = Double.NaN;

            PointFloat pointTemp;
            PointFloat ptClosestPoint = new PointFloat(Single.NaN, Single.NaN);

            SeriesBasePolar baseSeries = series as SeriesBasePolar;
            if (baseSeries == null)
                throw new System.ArgumentException("Series is not polar point series!");


            int c = baseSeries.Points.Length;

            PointFloat pfCenter = m_pfCenterPosition;
            bool bClipInsideGraph = series.ClipInsideGraph;
            // When clipping is on, a point is skipped if its DistanceCbSquareTo from the center is
            // at least ToleranceNearest squared. For example, a tolerance of 10 skips points with
            // a value of 100 or more.
            double dMaxDistanceSq = Math.Pow(ToleranceNearest, 2);
            for (int i = 0; i < c; i++)
            {
                PointFloat pfValueToCoord = baseSeries.m_PreCalculatedPF[i];

                // Clip inside graph related code below
                if (bClipInsideGraph && pfCenter.DistanceCbSquareTo(pfValueToCoord) >= dMaxDistanceSq)
                    continue;
                pointTemp = pfValueToCoord;
                dDistanceSq = pfPositionInGraph.DistanceCbSquareTo(pointTemp);
                // The NaN test makes the first kept point the initial closest one. After that a
                // point replaces it only when strictly closer, so ties keep the earlier point.
                if (double.IsNaN(dClosestDistanceSq) || dDistanceSq < dClosestDistanceSq)
                {
                    dClosestDistanceSq = dDistanceSq;
                    ptClosestPoint = pointTemp;
                }
            }
            pdTempDistance = dClosestDistanceSq;
            return ptClosestPoint;
        }

        /// <summary>
        /// Applies the same clipping and distance test as the overload above, but tracks the
        /// winning index from a Double.MaxValue start. It then reads angle and amplitude from
        /// m_aPoints at that index.
        /// </summary>
        internal override void PickFromSeriesList(PointFloat pfPositionInGraph, SeriesBaseRound series, out double dDistance, out double dAngle, out double dAmplitude)
        {
            SeriesBasePolar seriesPolar = series as SeriesBasePolar;
            if (seriesPolar == null)
                throw new System.ArgumentException("Series is not polar point series!");

            int iCount = seriesPolar.Count;

            PointFloat pfCenter = m_pfCenterPosition;
            bool bClipInsideGraph = series.ClipInsideGraph;
            double dMaxDistanceSq = Math.Pow(ToleranceNearest, 2);

            int index = -1;
            double dMinDistSq = Double.MaxValue;
            for (int i = 0; i < iCount; i++)
            {
                PointFloat pfValueToCoord = seriesPolar.m_PreCalculatedPF[i];

                // Clip inside graph
                if (bClipInsideGraph && pfCenter.DistanceCbSquareTo(pfValueToCoord) >= dMaxDistanceSq)
                    continue;

                double dDistanceSq = pfPositionInGraph.DistanceCbSquareTo(pfValueToCoord);
                if (dDistanceSq < dMinDistSq)
                {
                    index = i;
                    dMinDistSq = dDistanceSq;
                }
            }

            // An index of -1 means every point was clipped or the series is empty, and all three
            // outputs become NaN.
            if (0 <= index)
            {
                dDistance = dMinDistSq;
                dAngle = seriesPolar.m_aPoints[index].Angle;
                dAmplitude = seriesPolar.m_aPoints[index].Amplitude;
            }
            else
            {
                dDistance = Double.NaN;
                dAngle = Double.NaN;
                dAmplitude = Double.NaN;
            }
        }

        internal override IEnumerator GetLoopableViewEnumerator()
        {
            // Combines the point-line, area and sector lists into one enumerable view. Markers and
            // annotations are not part of it.
            return new CompleteChartObjectListEnumerator(
                new IList[] {
                    m_listPolarLineSeries,
                    m_listAreaSeriesPolar,
                    m_listSectors,
                }, false);
        }

        /// <summary>
        /// Pan chart to axis by wheel with focus.
        /// </summary>
        /// <param name="zoomIn">Zoom in direction.</param>
        /// <param name="axis">Axis to perform operation.</param>
        protected void WheelPanOnAxis(bool zoomIn, AxisPolar axis)
        {
            // Calculate sense direction
            int direction = zoomIn ? 1 : -1;
            // Shifts the range by 1% of its size while keeping the size. For example, a range of 0
            // to 200 becomes 2 to 202 when zooming in and -2 to 198 when zooming out.
            double size = axis.m_dMaxAmplitude - axis.m_dMinAmplitude;
            double dMin = axis.m_dMinAmplitude + direction * size / 100.0;
            axis.SetRange(dMin, dMin + size);
        }

        /// <summary>
        /// Zoom chart to axis by wheel with focus.
        /// </summary>
        /// <param name="zoomIn">Zoom in direction.</param>
        /// <param name="axis">Axis to perform operation.</param>
        /// <param name="iCoordX">X coordinate of the zoom focus.</param>
        /// <param name="iCoordY">Y coordinate of the zoom focus.</param>
        protected void WheelZoomOnAxis(bool zoomIn, AxisPolar axis, int iCoordX, int iCoordY)
        {
            double dMidX = axis.m_pfCenterPosition.X;
            double dMidY = axis.m_pfCenterPosition.Y;
            // The usable radius is half of m_dRadiusMain. The inner circle is
            // m_innerCircleRadiusPercentage of that radius. dMidRight is the cursor's distance
            // from the center.
            double dRadius = axis.m_dRadiusMain / 2;
            double dMinRadius = axis.m_innerCircleRadiusPercentage * dRadius / 100;

            double dMidRight = Math.Sqrt(Math.Pow(dMidX - iCoordX, 2) + Math.Pow(dMidY - iCoordY, 2));

            // The range shrinks or grows by a factor of 1.10 per wheel step. For example, a size
            // of 100 becomes about 90.9 when zooming in and 110 when zooming out.
            const double dWheelZoomFactor = 1.10f;

            double currentSize = axis.m_dMaxAmplitude - axis.m_dMinAmplitude;
            double target = zoomIn ? currentSize / dWheelZoomFactor : currentSize * dWheelZoomFactor;

            double rangeMinCurrent, dMidLeft;
            axis.CalculatePlaneToXY(iCoordX, iCoordY, dRadius, out rangeMinCurrent, out dMidLeft, false);

            // m_iWheelZooming is raised under m_lockObjectZoom while SetRange runs and lowered
            // afterwards, so other code can tell the range change comes from wheel zooming.
            lock (m_chart.m_lockObjectZoom)
            {
                m_chart.m_iWheelZooming++;
            }

            // amp places the cursor between the outer rim (0) and the inner circle (1), and splits
            // the new size around dMidLeft. For example, radius 200, inner radius 40 and cursor
            // distance 120 give amp 0.5, so a target of 90.9 spans dMidLeft ± 45.45.
            double amp = (dRadius - dMidRight) / (dRadius - dMinRadius);
            axis.SetRange(dMidLeft - target * (1 - amp), dMidLeft + target * (amp));

            lock (m_chart.m_lockObjectZoom)
            {
                m_chart.m_iWheelZooming--;
            }
        }

        /// <summary>
        /// Returns zoom options.
        /// </summary>
        internal override ZoomPanOptionsRound GetZoomPanOptions()
        {
            return m_zoomPanOptions;
        }

        protected override void CalcMarginEffects()
        {
            base.CalcMarginEffects();

            // The arc area is the window minus the margins and the zoom padding on each side. For
            // example, an 800 by 600 window with margins of 10 and padding of 5 gives x 15, y 15,
            // width 770 and height 570.
            m_graphArcTotal = new RectangleRD(
                (float)(m_margins.Left + m_zoomPanOptions.m_ppZoomPadding.Left),
                (float)(m_margins.Top + m_zoomPanOptions.m_ppZoomPadding.Top),
                (float)(m_windowSize.X - m_margins.Right - m_margins.Left - m_zoomPanOptions.m_ppZoomPadding.Left - m_zoomPanOptions.m_ppZoomPadding.Right),
                (float)(m_windowSize.Y - m_margins.Bottom - m_margins.Top - m_zoomPanOptions.m_ppZoomPadding.Top - m_zoomPanOptions.m_ppZoomPadding.Bottom)
                );
        }

        protected override Thickness GetZoomPadding()
        {
            // Returns empty padding when no zoom options exist yet.
            if (m_zoomPanOptions == null)
                return new Thickness();

            return m_zoomPanOptions.m_ppZoomPadding;
        }

        /// <summary>
        /// Gets or sets legend box. Shows description of series.
        /// This is a dependency property.
        /// </summary>
        [System.ComponentModel.Category("Chart")]
        [System.ComponentModel.Description("Gets or sets pan legend box. Shows description of series. This is a dependency property.")]
        public LegendBoxPolar LegendBox
        {
            get { return (LegendBoxPolar)GetValue(LegendBoxProperty); }
            set { SetValue(LegendBoxProperty, value); }
        }

        /// <summary>
        /// Gets or sets zoom, pan and auto-fit options.
        /// This is a dependency property.
        /// </summary>
        [System.ComponentModel.Category("Chart")]
        [System.ComponentModel.Description("Gets or sets zoom, pan and auto-fit options. This is a dependency property.")]
        public ZoomPanOptionsPolar ZoomPanOptions
        {
            // Returns the backing field rather than the dependency property value. The field is
            // kept in step through ZoomPanOptions_Changed and SetZoomPanOptions.
            get
            {
                return m_zoomPanOptions;
            }
            set
            {
                SetValue(ZoomPanOptionsProperty, value);
            }
        }

        /// <summary>
        /// Legend box dependency property.
        /// </summary>
        public static readonly DependencyProperty LegendBoxProperty =
            DependencyProperty.Register(
                "LegendBox",
                typeof(LegendBoxPolar),
                typeof(ViewPolarBase),
                new PropertyMetadata(null,
                    new PropertyChangedCallback(ViewRoundBase.LegendBox_Changed)));

        /// <summary>
        /// Forwards every change of the property to SetZoomPanOptions, which disposes the previous
        /// options and attaches the new ones.
        /// </summary>
        internal static void ZoomPanOptions_Changed(DependencyObject property, DependencyPropertyChangedEventArgs e)
        {
            ViewPolarBase chart = (ViewPolarBase)property;

            chart.SetZoomPanOptions((ZoomPanOptionsPolar)e.NewValue);
        }

        /// <summary>
        /// Zoom pan options dependency property.
        /// </summary>
        public static readonly DependencyProperty ZoomPanOptionsProperty =
            DependencyProperty.Register(
                "ZoomPanOptions",
                typeof(ZoomPanOptionsPolar),
                typeof(ViewPolarBase),
                new PropertyMetadata(null,
                    new PropertyChangedCallback(ZoomPanOptions_Changed)));

        /// <summary>
        /// Clone all the not Dependency or Freezable variable we defined in this class from sourceFreezable to current object.
        /// </summary>
        /// <param name="sourceFreezable">The source freezable object to clone from</param>
        protected override void ClonePrivates(Freezable sourceFreezable)
        {
            // Copies the polled series counts and the sector count used by SetChartLogic. This
            // keeps a clone from reporting a spurious change on its first AutoFitGraph or
            // SetChartLogic call.
            base.ClonePrivates(sourceFreezable);

            ViewPolarBase source = sourceFreezable as ViewPolarBase;
            m_iPreviousAreaSeriesCount = source.m_iPreviousAreaSeriesCount;
            m_iPreviousPointLineSeriesCount = source.m_iPreviousPointLineSeriesCount;

            this.m_iPreviousTimerSectorCount = source.m_iPreviousTimerSectorCount;
        }
    }
}

/*
 * Supplies the Smith-chart layer of a round chart view. It owns the Smith point-line series, event
 * markers, annotations, legend box and zoom-pan options, and plugs them into the base view's
 * hooks. Pointer events go first through the series list, walked from last to first, and fall back
 * to the base class when no series handles them. The nearest-point search maps each series point
 * through its calc modifier and the view into image coordinates and keeps the smallest squared
 * distance, using Parallel.For. The collection setters dispose the items they replace, give each
 * new item this view as owner, install an empty list for null and raise a change event.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using Arction.WinForms.Charting.TypeConverters;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.SeriesRound;
using Arction.WinForms.Charting.SeriesSmith;
using Arction.WinForms.Charting.EventMarkers;
using Arction.WinForms.Charting.Annotations;
using Arction.WinForms.Charting.Views.ViewRound;

namespace Arction.WinForms.Charting.Views.ViewSmith
{
    /// <summary>
    /// Smith chart view's base class.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Smith chart view's base class.")]
    public abstract class ViewSmithBase : ViewRoundBase
    {
        #region Internal constructors

        /// <summary>
        /// Both internal constructors hand all setup to ViewRoundBase; the series, marker and
        /// annotation lists come from their field initializers.
        /// </summary>
        internal ViewSmithBase()
            : base()
        {
        }

        internal ViewSmithBase(LightningChart owner)
            : base(owner)
        {
        }

        #endregion



        #region Construction and Destruction

        /// <summary>
        /// Adds no Smith-specific construction step beyond the base class.
        /// </summary>
        protected override void Construct()
        {
            base.Construct();
        }

        /// <summary>
        /// Owned children are disposed only when disposing is true, but the fields are set to null
        /// in both cases, and base.Dispose runs last.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_listEventMarkers != null)
                    m_listEventMarkers.DisposeAll<SmithEventMarker>();

                if (m_listSmithLineSeries != null)
                    m_listSmithLineSeries.DisposeAll<PointLineSeriesSmith>();

                // Dispose owned objects.
                if (m_zoomPanOptions != null)
                    m_zoomPanOptions.Dispose();

                m_listAnnotations.DisposeAll<AnnotationSmith>();
            }

            m_listEventMarkers = null;
            m_listSmithLineSeries = null;
            m_listAnnotations = null;
            m_zoomPanOptions = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Frees zoom draw data (will be calculated on render)
        /// </summary>
        protected override void FreeZoomDrawData()
        {
            // Free zoom draw data.
            base.FreeZoomDrawData();
        }

        #endregion



        #region Internal methods

        /// <summary>
        /// Set subnode owners.
        /// </summary>
        internal override bool SetChildOwnersInternalChain( IChartNodeInt owner )
        {
            // The base result comes first; the zoom-pan options then get this view as owner, and
            // bChange is true if either step reported a change.
            bool bChange = base.SetChildOwnersInternalChain(owner);

            // Zoom pan options.
            if (m_zoomPanOptions != null)
                bChange |= m_zoomPanOptions.SetChildOwnersInternalChain(this);

            return bChange;
        }

        /// <summary>
        /// Creates legend box.
        /// </summary>
        protected override void CreateLegendBox()
        {
            // Any previous legend box is disposed before a new LegendBoxSmith, owned by this view,
            // replaces it.
            if (m_legendBox != null)
                m_legendBox.Dispose();

            m_legendBox = new LegendBoxSmith(this);
        }

        /// <summary>
        /// Same replace-and-dispose pattern as CreateLegendBox, producing ZoomPanOptionsSmith
        /// options owned by this view.
        /// </summary>
        protected override void CreateZoomPanOptions()
        {
            if (m_zoomPanOptions != null)
                m_zoomPanOptions.Dispose();

            m_zoomPanOptions = new ZoomPanOptionsSmith(this);
        }

        /// <summary>
        /// Zoom pan options.
        /// </summary>
        protected void SetZoomPanOptions(ZoomPanOptionsSmith value)
        {
            // Assigning the instance already held does nothing, so current options are not
            // disposed by re-assignment; a null value disposes the old options and leaves the
            // field null.
            if (value != m_zoomPanOptions)
            {
                // Dispose old.
                if (m_zoomPanOptions != null)
                    m_zoomPanOptions.Dispose();

                // Set new.
                m_zoomPanOptions = value;
            }
        }

        /// <summary>
        /// Builds a new list on each call, so callers can change it without touching
        /// m_listSmithLineSeries; only point-line series are included, and a null series list gives
        /// an empty result.
        /// </summary>
        internal override List<SeriesBaseRound> GetAllSeries()
        {
            List<SeriesBaseRound> list = new List<SeriesBaseRound>();

            if (m_listSmithLineSeries != null)
            {
                foreach (SeriesBaseRound series in m_listSmithLineSeries)
                    list.Add( series );
            }

            return list;
        }

        /// <summary>
        /// Returns null rather than an empty enumerator when the marker list is null, so callers
        /// must check for it.
        /// </summary>
        internal override IEnumerator<RoundEventMarkerBase> GetEventMarkerEnumerator(bool reverse = false)
        {
            if (m_listEventMarkers == null)
                return null;

            return new MarkerEnumerator<SmithEventMarker>(m_listEventMarkers, reverse);
        }

        internal override ReverseIterator<AnnotationRound> GetAnnotationsEnumerator(bool reverse = false)
        {
            ReverseIterator<AnnotationRound> ienum;

            if (m_listAnnotations != null)
            {
                ienum = new ReverseIterator<AnnotationRound>(m_listAnnotations);
                // Unlike the marker enumerator, a null annotation list gives an empty
                // ReverseIterator instead of null; the reverse flag is set after construction.
                ienum.m_bReverse = reverse;
            }
            else
                ienum = new ReverseIterator<AnnotationRound>();

            return ienum;
        }

        #endregion

        #region Public methods, functions

        public override string ToString()
        {
            return "Smith chart view";
        }

        /// <summary>
        /// Only for ObjectType.Series are the Smith series tried, from the end of the list to the
        /// start, skipping mibHandled; the first series whose HandleDeviceMoveAction returns true
        /// ends the search with true. Otherwise the base class checks its own objects, always with
        /// front set to true.
        /// </summary>
        protected override bool HandleDeviceMoved(ObjectType type, UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, UserInteractiveObject mibHandled, bool front = true)
        {
            if (type == ObjectType.Series)
            {
                for (int i = m_listSmithLineSeries.Count - 1; i >= 0; i--)
                {
                    // Get series from series list.
                    SeriesBaseSmith series = m_listSmithLineSeries[i];

                    // Skip the series that is currently handling events.
                    if (series != mibHandled)
                    {
                        if (HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, series))
                            return true;
                    }
                }
            }

            // Check base class objects
            return base.HandleDeviceMoved(type, eventArguments, bIsOutsideGraphArea, mibHandled, true);
        }

        /// <summary>
        /// The first series, in reverse list order, whose HandleDeviceButtonDownAction returns true
        /// stops the check, and the base class is then not asked.
        /// </summary>
        protected override bool DeviceButtonDownCheck(ObjectType type, UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, bool front = true)
        {
            // Series specific.
            if (type == ObjectType.Series)
            {
                for (int i = m_listSmithLineSeries.Count - 1; i >= 0; i--)
                {
                    // Get series from series list.
                    SeriesBaseRound series = m_listSmithLineSeries[i];
                    if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, series))
                        return true;
                }
            }
            // Handle base-class objects.
            return base.DeviceButtonDownCheck(type, eventArguments, bIsOutsideGraphArea, true);
        }

        /// <summary>
        /// The ref flags carry state from one series to the next; once a series sets bExit, the
        /// remaining series and the base class are skipped.
        /// </summary>
        protected override void DeviceButtonUpCheck(ObjectType type, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, ref bool bMousedObjectFirst, ref bool bExit, bool front = true)
        {
            // Check type
            if (type == ObjectType.Series)
            {
                for (int i = m_listSmithLineSeries.Count - 1; i >= 0; i--)
                {
                    // Get series
                    SeriesBaseRound series = m_listSmithLineSeries[i];

                    // Check all series
                    HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, series);

                    if (bExit)
                        return;
                }
            }

            //Check all base class objects
            base.DeviceButtonUpCheck(type, eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, true);
        }

        protected override bool DeviceButtonClickCheck(ObjectType type, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, bool front = true)
        {
            // Series.
            if (type == ObjectType.Series)
            {
                // A series counts as clicked when, after DeviceButtonClick, its m_MousedObject is
                // not None; it is stored as m_mouseTargetSeries and true is returned without
                // asking the base. Example: with three series where only index 1 reports a moused
                // object, index 2 then index 1 are tried and index 0 never is.
                int lSerieses = m_listSmithLineSeries.Count;
                if (0 < lSerieses)
                {
                    for (int i = lSerieses - 1; i >= 0; i--)
                    {
                        SeriesBaseRound series = m_listSmithLineSeries[i];

                        series.DeviceButtonClick(eventArguments, eventType, InteractiveDeviceButtonAction.FireEvent, false, bIsOutsideGraphArea, false);

                        if (series.m_MousedObject != ObjectSeriesType.None)
                        {
                            m_mouseActionResults.m_mouseTargetSeries = series;
                            return true;
                        }
                    }
                }
            }

            // Handle the base-class objects.
            return base.DeviceButtonClickCheck(type, eventArguments, eventType, bIsOutsideGraphArea, front);
        }

        internal override void UpdateEventMarkerScaledValues()
        {
            if (m_listEventMarkers != null)
            {
                int lMarkers = m_listEventMarkers.Count;
                // m_prePaintQueued is raised before the marker loop and lowered after it, so the
                // counter returns to its earlier value once every marker has updated; this view's
                // markers are updated before the base class updates its own.
                if (m_pChart != null)
                    m_pChart.m_prePaintQueued++;
                for (int i = 0; i < lMarkers; i++)
                {
                    m_listEventMarkers[i].UpdateScaledValues(true);
                }
                if (m_pChart != null)
                    m_pChart.m_prePaintQueued--;
            }

            // Update base class' event markers.
            base.UpdateEventMarkerScaledValues();
        }

        /// <summary>
        /// Find closest point location to the image coords.
        /// </summary>
        internal override PointFloat ClosestPointToImageCoord(PointFloat coordsValue, SeriesBaseRound seriesToSearch, out double distCb)
        {
            // Only Smith series can be searched; any other SeriesBaseRound, or null, throws
            // ArgumentException.
            SeriesBaseSmith series = seriesToSearch as SeriesBaseSmith;
            if (series == null)
                throw new ArgumentException("View.ClosestPointToImageCoord: Series wasn't smith series!");

            double minDist = double.NaN;
            PointFloat closestLocation = new PointFloat(float.NaN, float.NaN);
            int loopLen = series.m_aPoints.Length;
            // Each iteration adds a candidate to the bag only when its distance beats the running
            // minDist, so the bag holds candidates rather than every point; the pass after the
            // loop picks the smallest of them.
            ConcurrentBag<Tuple<double, PointFloat>> closestDistances = new ConcurrentBag<Tuple<double, PointFloat>>();
            PointFloat clippingDistance = new PointFloat(0F, 0F);
            bool useClipping = series.ClipInsideGraph;

            try
            {
                Parallel.For(0, loopLen, CParams.oKSearchParallel, delegate(int i)
                {
                    SmithSeriesPoint pt = series.m_aPoints[i];
                    bool inRange = true;
                    // Each point is mapped by the series' calc modifier to a UC value, then
                    // through the view and UCValueToCoord to image coordinates for the distance
                    // test.
                    PointFloat v = series.CalcModifier.ValueToUCValue((IPointSmith)pt);

                    if (useClipping)
                    {
                        // With ClipInsideGraph set, a point counts only when DistanceCbSquareTo
                        // from (0,0) to its v.UCValueToCoord() result is below 1; without it every
                        // point is in range.
                        inRange = clippingDistance.DistanceCbSquareTo(v.UCValueToCoord()) < 1;
                    }

                    if (inRange)
                    {
                        PointFloat realCoords = series.CalcModifier.m_View.UCValueToCoord(v, false).UCValueToCoord();

                        double dist = coordsValue.DistanceCbSquareTo(realCoords);

                        if (double.IsNaN(minDist) || dist < minDist)
                        {
                            minDist = dist;
                            closestDistances.Add(new Tuple<double, PointFloat>(dist, realCoords));
                        }
                    }
                } );
            }
            catch (Exception)
            {
                Debugger.Break();
            }

            // minDist is reset so the bag is rescanned from scratch; with no candidates, as for an
            // empty series or all points clipped, distCb stays NaN and the returned location is
            // (NaN, NaN).
            minDist = double.NaN;
            foreach (var pair in closestDistances)
            {
                if (double.IsNaN(minDist) || pair.Item1 < minDist)
                {
                    minDist = pair.Item1;
                    closestLocation = pair.Item2;
                }
            }

            distCb = minDist;

            return closestLocation;
        }

        /// <summary>
        /// Find closest point to the image coords.
        /// </summary>
        internal override void ClosestPointToImageCoordBruteForce(PointFloat coordsValue, SeriesBaseRound seriesToSearch,
            out double distCb, out double realValue, out double imgValue)
        {
            PointFloat p = coordsValue;
            realValue = double.NaN;
            imgValue = double.NaN;
            distCb = double.NaN;

            SeriesBaseSmith series = seriesToSearch as SeriesBaseSmith;
            if (series == null)
                throw new ArgumentException("View.ClosestPointToImageCoord: Series wasn't smith series!");

            // Same search as ClosestPointToImageCoord, but the bag stores point indexes so the
            // winner's RealValue and ImgValue can be read back, and double.MaxValue replaces NaN
            // as the starting minimum.
            double minDist = double.MaxValue;
            int loopLen = series.m_aPoints.Length;
            ConcurrentBag<Tuple<double, int>> closestDistances = new ConcurrentBag<Tuple<double, int>>();
            PointFloat clippingDistance = new PointFloat(0F, 0F);
            bool useClipping = series.ClipInsideGraph;

            Parallel.For(0, loopLen, CParams.oKSearchParallel, delegate(int i)
            {
                SmithSeriesPoint pt = series.m_aPoints[i];
                bool inRange = true;
                PointFloat v = series.CalcModifier.ValueToUCValue((IPointSmith)pt);

                if (useClipping)
                {
                    inRange = clippingDistance.DistanceCbSquareTo(v.UCValueToCoord()) < 1;
                }

                if (inRange)
                {
                    PointFloat realCoords = series.CalcModifier.m_View.UCValueToCoord(v, false).UCValueToCoord();

                    double dist = p.DistanceCbSquareTo(realCoords);

                    if (dist < minDist)
                    {
                        minDist = dist;
                        closestDistances.Add(new Tuple<double, int>(dist, i));
                    }
                }
            } );

            minDist = double.MaxValue;
            int ix2 = -1;
            foreach (var pair in closestDistances)
            {
                if (pair.Item1 < minDist)
                {
                    minDist = pair.Item1;
                    ix2 = pair.Item2;
                }
            }

            // ix2 stays -1 when no point was in range, leaving all three outputs NaN. Example:
            // in-range points at squared distances 9, 4 and 16 give the index of the 4 point, its
            // real and imaginary values, and distCb = 4.
            if (0 <= ix2)
            {
                realValue = series.m_aPoints[ix2].RealValue;
                imgValue = series.m_aPoints[ix2].ImgValue;
                distCb = minDist;
            }
            else
                distCb = double.NaN;
        }

        /// <summary>
        /// Returns all the Series
        /// </summary>
        internal override IEnumerator GetEnumerator()
        {
            // Wraps only the point-line series list, so markers and annotations are not
            // enumerated.
            return new MultiContainerEnumerator( new IList[] { m_listSmithLineSeries }, false );
        }
        
        /// <summary>
        /// Hands the Smith options to shared round-view code as their ZoomPanOptionsRound base
        /// type.
        /// </summary>
        internal override ZoomPanOptionsRound GetZoomPanOptionsRound()
        {
            return m_zoomPanOptions;
        }

        /// <summary>
        /// Calculate modifier effect after either margins or zoom padding has changed.
        /// </summary>
        protected override void CalcMarginEffects()
        {
            // After the base step, the zoom area is the view size minus margins and zoom padding
            // on each side. Example: an 800 x 600 view with margins of 40 and the default padding
            // of 30 gives left 70, top 70, width 800 - 40 - 40 - 30 - 30 = 660 and height 600 -
            // 160 = 440.
            base.CalcMarginEffects();

            // Store the zoom area rectangle for later use.
            m_rectBeforeRotation = new RectangleRD( m_margins.Left + m_zoomPanOptions.m_ppZoomPadding.Left,
                                                    m_margins.Top + m_zoomPanOptions.m_ppZoomPadding.Top,
                                                    m_viewSize.X - m_margins.Right - m_margins.Left - m_zoomPanOptions.m_ppZoomPadding.Left - m_zoomPanOptions.m_ppZoomPadding.Right,
                                                    m_viewSize.Y - m_margins.Bottom - m_margins.Top - m_zoomPanOptions.m_ppZoomPadding.Top - m_zoomPanOptions.m_ppZoomPadding.Bottom );
        }

        /// <summary>
        /// Null options give an all-zero padding, so callers get a usable value even when no
        /// options are assigned.
        /// </summary>
        protected override Padding GetZoomPadding()
        {
            if (m_zoomPanOptions == null)
                return new Padding();
            return m_zoomPanOptions.m_ppZoomPadding;
        }

        #endregion

        #region Class properties

        /// <summary>
        /// Assigned by CreateZoomPanOptions or the ZoomPanOptions setter; this view disposes it
        /// when it is replaced and when the view is disposed.
        /// </summary>
        protected ZoomPanOptionsSmith m_zoomPanOptions;
        
        /// <summary>
        /// Not null after any setter call, because assigning null installs an empty list.
        /// </summary>
        internal List<PointLineSeriesSmith> m_listSmithLineSeries = new List<PointLineSeriesSmith>();
        /// <summary>
        /// Smith point line series list
        /// </summary>
        [Category("ChartSeriesSmith")]
        [Description("Smith point line series list")]
        public List<PointLineSeriesSmith> PointLineSeries
        {
            get { return m_listSmithLineSeries; }
            set
            {
                // Every non-null old series is disposed and the old list object is emptied before
                // the new list is installed.
                foreach (var olds in m_listSmithLineSeries)
                {
                    if (olds != null)
                        olds.Dispose();
                }
                m_listSmithLineSeries.Clear();

                m_listSmithLineSeries = value;

                if (m_listSmithLineSeries != null)
                {
                    // Set owners.
                    foreach (PointLineSeriesSmith series in m_listSmithLineSeries)
                    {
                        // Null entries in the new list are kept but get no owner.
                        if (series != null)
                            series.SetChildOwnersInternalChain(this);
                    }
                }
                else
                    // Assign default list.
                    m_listSmithLineSeries = new List<PointLineSeriesSmith>();

                FireOnChangeEvent( this, this, 0, "" );
            }
        }

        /// <summary>
        /// Smith markers
        /// </summary>
        internal List<SmithEventMarker> m_listEventMarkers = new List<SmithEventMarker>();
        [Category("Smith chart")]
        [Description("Smith markers")]
        public List<SmithEventMarker> Markers
        {
            get { return m_listEventMarkers; }
            set
            {
                // Dispose the previously existing ones.
                if (m_listEventMarkers != null)
                    m_listEventMarkers.DisposeAll<SmithEventMarker>();

                // Set new
                m_listEventMarkers = value;
                if (m_listEventMarkers != null)
                {
                    // Set owners.
                    foreach (SmithEventMarker marker in m_listEventMarkers)
                    {
                        if (marker != null)
                            marker.SetChildOwnersInternalChain(this);
                    }
                }
                else
                    // Assign empty list - cannot be null.
                    m_listEventMarkers = new List<SmithEventMarker>();

                // The new markers already have this view as owner when their scaled values are
                // recomputed; the change event fires last.
                UpdateEventMarkerScaledValues(false);

                FireOnChangeEvent( this, this, 0, "" );
            }
        }

        internal List<AnnotationSmith> m_listAnnotations = new List<AnnotationSmith>();
        /// <summary>
        /// Annotations.
        /// </summary>
        [Description("Annotations list.")]
        public List<AnnotationSmith> Annotations
        {
            get 
            {
                return m_listAnnotations;
            }
            // Follows the same order as the Markers setter: dispose old annotations, install the
            // new list or an empty one for null, set owners, then fire the change event.
            set
            {
                // Dispose the previously existing ones.
                if (m_listAnnotations != null)
                    m_listAnnotations.DisposeAll<AnnotationSmith>();

                // Set new
                m_listAnnotations = value;
                if (m_listAnnotations != null)
                {
                    // Set owners.
                    foreach (AnnotationSmith annotation in m_listAnnotations)
                    {
                        if (annotation != null)
                            annotation.SetChildOwnersInternalChain(this);
                    }
                }
                else
                    // Assign empty list - cannot be null.
                    m_listAnnotations = new List<AnnotationSmith>();

                FireOnChangeEvent( this, this, 0, "" );
            }
        }

        /// <summary>
        /// Legend box
        /// </summary>
        [Category("Chart")]
        [Description("Legend box")]
        public LegendBoxSmith LegendBox
        {
            // Returns null if the base's legend box is not a LegendBoxSmith; the setter passes the
            // value to SetLegendBox and then fires a change event.
            get { return m_legendBox as LegendBoxSmith; }
            set { SetLegendBox(value); FireOnChangeEvent( this, this, 0, "" ); }
        }

        /// <summary>
        /// Zoom, pan and auto-fit options
        /// </summary>
        [Category("Chart")]
        [Description("Zoom, pan and auto-fit options")]
        public ZoomPanOptionsSmith ZoomPanOptions
        {
            get { return m_zoomPanOptions; }
            // Delegates to SetZoomPanOptions, which disposes the previous options unless the same
            // instance is assigned again.
            set { SetZoomPanOptions(value); }
        }

        #endregion

    }
}

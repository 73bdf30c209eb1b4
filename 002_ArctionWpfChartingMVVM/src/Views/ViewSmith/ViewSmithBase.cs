#region Using

using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.Wpf.ChartingMVVM.Annotations;
using Arction.RenderingEngine.Rendering;
using Arction.Wpf.ChartingMVVM.Views.ViewRound;

using dclReg = Arction.Wpf.ChartingMVVM;


#endregion Using

#pragma warning disable 0114, 0108

namespace Arction.Wpf.ChartingMVVM.Views.ViewSmith
{
	/// <summary>
	/// Smith chart view's base class.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Smith chart view's base class.")]
	public abstract class ViewSmithBase : ViewRoundBase
	{
		#region Private data
		/// <summary>
		/// Zoom, pan and auto-fit options.
		/// </summary>
		protected ZoomPanOptionsSmith m_zoomPanOptions;

		/// <summary>
		/// Point line series list.
		/// </summary>
		internal PointLineSeriesSmithCollection m_listSmithLineSeries;

		/// <summary>
		/// Event markers list.
		/// </summary>
		internal SmithEventMarkerCollection m_listEventMarkers;

		/// <summary>
		/// Annotations list.
		/// </summary>
		internal AnnotationSmithCollection m_listAnnotations;

		/// <summary>
		/// Set subnode owners.
		/// </summary> 
		/// <param name="owner">Owner for subnodes.</param>
		/// <returns>True, if something changed, otherwise false.</returns>
		[Description("Set subnode owners.")]
        internal override bool SetSubNodeOwnersInternal(IChartNodeInt owner)
        {
			// The base class goes first. The zoom options are owned by this view, not by the
			// passed owner, and |= reports a change from either step.
			bool bChanged = base.SetSubNodeOwnersInternal(owner);

			// The options can be null before CreateZoomPanOptions runs or after Dispose.
			if(m_zoomPanOptions != null)
			{
				bChanged |= m_zoomPanOptions.SetSubNodeOwnersInternal(this);
			}
			return bChanged;
		}
        #endregion Private data

        #region Dependency properties

        #region PointLineSeries
        /// <summary>
        /// Gets or sets pan polar point line series list. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty PointLineSeriesProperty = DependencyProperty.Register(
			"PointLineSeries", 
			typeof(PointLineSeriesSmithCollection), 
			typeof(ViewSmithBase),
            new PropertyMetadata(
				(PointLineSeriesSmithCollection)null, 
				PointLineSeriesPropertyChangedCallback));

		/// <summary>
		/// Gets or sets pan polar point line series list.
		/// </summary>
		[Category("Chart")]
		[Description("Gets or sets pan polar point line series list. This is a dependency property.")]
		public PointLineSeriesSmithCollection PointLineSeries
        {
			get
			{
				return (PointLineSeriesSmithCollection)GetValue(PointLineSeriesProperty);
			}
			set
			{
				this.SetValue(PointLineSeriesProperty, value);
			}
        }

		/// <summary>
		/// Framework property changed callback for PointLineSeries property. Only for internal use.
		/// </summary>
		internal static void PointLineSeriesPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ViewSmithBase scaffold = (ViewSmithBase)d;
			PointLineSeriesSmithCollection list = ( PointLineSeriesSmithCollection)e.NewValue;

			// Setting the same non-null collection again skips re-owning and redrawing. A null
			// value always falls through.
			if(scaffold.m_listSmithLineSeries == list && list != null) return;

			scaffold.m_listSmithLineSeries = list;
            if (scaffold.m_listSmithLineSeries != null)
            {
				foreach(var m in scaffold.m_listSmithLineSeries)
                {
					// Each series gets this view as owner, so later interaction and drawing can
					// reach the view.
					m.SetSubNodeOwnersInternal(scaffold);
                }
            }
            else
            {
				// Setting null leaves the dependency property null but puts an empty collection in
				// the field. The loops over m_listSmithLineSeries.Count rely on this field not
				// being null.
				scaffold.m_listSmithLineSeries = new PointLineSeriesSmithCollection();
			}

            // The series callback passes update flag 32; the marker and annotation callbacks pass
            // 0.
            scaffold.UpdateViewInternal(32u, null);
		}
		#endregion PointLineSeries

		#region Markers

		/// <summary>
		/// Gets or sets pan polar markers. This is a dependency property. 
		/// </summary>
		public static readonly DependencyProperty MarkersProperty = DependencyProperty.Register(
			"Markers",
			typeof(SmithEventMarkerCollection),
			typeof(ViewSmithBase),
            new PropertyMetadata(
				(SmithEventMarkerCollection)null, 
				MarkersPropertyChangeCallback));

		/// <summary>
		/// Gets or sets pan polar markers.
		/// </summary>
		[Category("Chart")]
		[Description("Gets or sets pan polar markers. This is a dependency property. ")]
		public SmithEventMarkerCollection Markers
        {
			get
			{
                return (SmithEventMarkerCollection)GetValue(MarkersProperty);
			}
			set
			{
				this.SetValue(MarkersProperty, value);
			}
        }

		/// <summary>
		/// Framework property changed callback for Markers property. Only for internal use.
		/// </summary>
		internal static void MarkersPropertyChangeCallback(
			DependencyObject d,
			DependencyPropertyChangedEventArgs e)
		{
			ViewSmithBase scaffold = (ViewSmithBase)d;
            SmithEventMarkerCollection list = (SmithEventMarkerCollection)e.NewValue;

			// Same rule as for series: a repeated non-null assignment is a no-op, and null is
			// replaced by an empty collection.
			if(scaffold.m_listEventMarkers == list && list != null) return;

			scaffold.m_listEventMarkers = list;

            if (scaffold.m_listEventMarkers != null)
            {
				foreach(var m in scaffold.m_listEventMarkers)
                {
					m.SetSubNodeOwnersInternal(scaffold);
                }
            }
            else
            {
				scaffold.m_listEventMarkers = new SmithEventMarkerCollection();
			}

            // The reset comes before the view update, so the redraw works with freshly computed
            // interaction areas.
            scaffold.ResetInteractionMinMaxAreas(false);	//	because marker value may set the area bounds
			scaffold.UpdateViewInternal(0u, null);
		}
		#endregion Markers

		#region Annotations

		/// <summary>
		/// Gets or sets pan annotations list. This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty AnnotationsProperty = DependencyProperty.Register(
			"Annotations", 
			typeof(AnnotationSmithCollection), 
			typeof(ViewSmithBase),
            new PropertyMetadata(
				(AnnotationSmithCollection)null, 
				AnnotationsPropertyChangedCallback));

		/// <summary>
		/// Gets or sets pan annotations list.
		/// </summary>
		[Category("Chart")]
		[Description("Gets or sets pan annotations list. This is a dependency property.")]
		public AnnotationSmithCollection Annotations
        {
			get
			{
				return (AnnotationSmithCollection)GetValue(AnnotationsProperty);
			}
			set
			{
				this.SetValue(AnnotationsProperty, value);
			}
        }

		/// <summary>
		/// Framework property changed callback for Annotations property. Only for internal use.
		/// </summary>
		internal static void AnnotationsPropertyChangedCallback(
			DependencyObject d,
			DependencyPropertyChangedEventArgs e)
		{
			ViewSmithBase scaffold = (ViewSmithBase)d;
			AnnotationSmithCollection list = (AnnotationSmithCollection)e.NewValue;

			// Same no-op and null-replacement rule as the series and marker collections.
			if(scaffold.m_listAnnotations == list && list != null) return;

			scaffold.m_listAnnotations = list;
            if (scaffold.m_listAnnotations != null)
            {
				foreach(var m in scaffold.m_listAnnotations)
                {
					// Annotations are owned by this view, the same way series and markers are.
					m.SetSubNodeOwnersInternal(scaffold);
                }
            }
            else
            {
				scaffold.m_listAnnotations = new AnnotationSmithCollection();
			}

            scaffold.UpdateViewInternal(0u, null);
		}
		#endregion Annotations

		#region LegendBox
		/// <summary>
		/// Gets or sets pan legend box. Shows description of series. This is a dependency property.
		/// </summary>
		public static new readonly DependencyProperty LegendBoxProperty = DependencyProperty.Register(
			"LegendBox", 
			typeof(LegendBoxSmith), 
			typeof(ViewSmithBase),
            new PropertyMetadata(
				(LegendBoxSmith)null, 
				ViewRoundBase.LegendBoxPropertyChangedCallback));

		/// <summary>
		/// Gets or sets pan legend box. Shows description of series.
		/// </summary>
		[Category("Chart")]
		[Description("Gets or sets pan legend box. Shows description of series. This is a dependency property.")]
		public new LegendBoxSmith LegendBox
        {
			get
			{
				return (LegendBoxSmith)GetValue(LegendBoxProperty);
			}
			set
			{
				this.SetValue(LegendBoxProperty, value);
			}
        }
   		#endregion LegendBox

		#region ZoomPanOptions
		/// <summary>
		/// Gets or sets zoom, pan and auto-fit options. This is a dependency property.
		/// </summary>
		public static new readonly DependencyProperty ZoomPanOptionsProperty = DependencyProperty.Register(
			"ZoomPanOptions",
			typeof(ZoomPanOptionsSmith),
			typeof(ViewSmithBase),
			new PropertyMetadata(
				(ZoomPanOptionsSmith)null,
				ZoomPanOptionsPropertyChangedCallback));

		/// <summary>
		/// Gets or sets zoom, pan and auto-fit options.
		/// </summary>
		[Category("Chart")]
		[Description("Gets or sets zoom, pan and auto-fit options. This is a dependency property.")]
		public new ZoomPanOptionsSmith ZoomPanOptions
		{
			get
			{
				return m_zoomPanOptions;
			}
			set
			{
				this.SetValue(ZoomPanOptionsProperty, value);
			}
		}

		/// <summary>
		/// Framework property changed callback for ZoomPanOptions property.
		/// </summary>
		internal static void ZoomPanOptionsPropertyChangedCallback(
			DependencyObject d,
			DependencyPropertyChangedEventArgs e)
		{
			ViewSmithBase scaffold = (ViewSmithBase)d;
			scaffold.SetZoomPanOptions((ZoomPanOptionsSmith)e.NewValue);
		}
		#endregion ZoomPanOptions
		#endregion Dependency properties

		#region Constructors and initializing
		/// <summary>
		/// Constructor.
		/// </summary>
		internal ViewSmithBase() { }

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="owner">Parent LightningChart object.</param>
		internal ViewSmithBase(LightningChart owner) : base(owner) { }

		/// <summary>
		/// Construct once: perform construction, such as creation of sub-nodes.
		/// </summary>
		protected override void Construct()
		{
			// The collections are created before base construction, so whatever the base class
			// builds can find non-null lists.
			this.Annotations = new AnnotationSmithCollection();
			this.PointLineSeries = new PointLineSeriesSmithCollection();
			this.Markers = new SmithEventMarkerCollection();

			base.Construct();
		}

		/// <summary>
		/// Dispose object resources. It is not recommended to call 
		/// Dispose() explicitly from your application. Instead, use the using {...} statement.
		/// </summary>
		/// <param name="disposing">True if resources are to be disposed; false if not.</param>		
		protected override void Dispose(bool disposing)
		{
			#region Values modifications
			// The child collections and options are disposed only on an explicit dispose. The
			// fields are set to null on both paths.
			if(disposing)
			{
				if(m_listEventMarkers != null)
				{
					m_listEventMarkers.Dispose();
				}
				if(m_listSmithLineSeries != null)
				{
					m_listSmithLineSeries.Dispose();
				}
				if(m_zoomPanOptions != null)
				{
					m_zoomPanOptions.Dispose();
				}
				m_listAnnotations.Dispose();
			}

			//	Keep always null after dispose.
			m_listEventMarkers = null;
			// Null fields after dispose are what GetEnumeratorForEventMarkers and GetSeries test
			// for.
			m_listSmithLineSeries = null;
			m_listAnnotations = null;
			m_zoomPanOptions = null;
			#endregion Values modifications

			#region Base class dispose
			base.Dispose(disposing);
			#endregion Base class dispose
		}

		/// <summary>
		/// Free data slots, especially if the chart object moves in layout.
		/// </summary>
		protected override void FreeZoomDrawData()
		{
			base.FreeZoomDrawData();
		}
        #endregion Constructors and initializing

        #region Method overrides

        /// <summary>
        /// Creates a legend box.
        /// </summary>
        protected override void CreateLegendBox()
        {
			// Any previous legend box is disposed before it is replaced, so only one box exists
			// per view.
			if(m_legendBox != null)
            {
				m_legendBox.Dispose();
			}
			m_legendBox = new LegendBoxSmith(this);
            // SetCurrentValue updates the property without replacing a binding or style set on it.
            SetCurrentValue(LegendBoxProperty, m_legendBox);
        }

		/// <summary>
		/// Creates zoom,pan and auto-fit options instance.
		/// </summary>
		protected override void CreateZoomPanOptions()
        {
			// Same replace-and-dispose order as the legend box.
			if(m_zoomPanOptions != null)
			{
				m_zoomPanOptions.Dispose();
			}
			m_zoomPanOptions = new ZoomPanOptionsSmith(this);
			// SetCurrentValue also fires the change callback, which finds the same instance in
			// m_zoomPanOptions and so does not dispose it.
			SetCurrentValue(ZoomPanOptionsProperty, m_zoomPanOptions);
        }

		/// <summary>
		/// Set zoom options.
		/// </summary> 
		/// <param name="value">Options to set.</param>
		protected void SetZoomPanOptions(ZoomPanOptionsSmith value)
		{
			// Compares references, so assigning the current instance again never disposes it. A
			// different instance replaces the old one, which is disposed.
			if(value != m_zoomPanOptions)
			{
				if(m_zoomPanOptions != null)
				{
					m_zoomPanOptions.Dispose();
				}
				m_zoomPanOptions = value;
			}
		}

		/// <summary>
		/// Return the list of the series.
		/// </summary>
		/// <returns>Range list value.</returns>
		[Description("Return the list of the series.")]
		internal override List<Wpf.ChartingMVVM.SeriesRound.SeriesBaseRound> GetSeries()
		{
			// A new list is built on each call, so callers can change it without touching the
			// series collection. It is empty once the view is disposed.
			List<Wpf.ChartingMVVM.SeriesRound.SeriesBaseRound> list = new List<Wpf.ChartingMVVM.SeriesRound.SeriesBaseRound>();
            if (m_listSmithLineSeries != null)
            {
				foreach (var s in m_listSmithLineSeries)
                {
					list.Add(s);
				}
			}
			return list;
		}

        /// <summary>
        /// Return interator rewinded to the beginning, or null if not supported.
        /// </summary>
        /// <param name="front">True if enum is listed from front to top..</param>
		/// <returns>Interator rewinded to the beginning, or null if not supported.</returns> 
        internal override IEnumerator<Wpf.ChartingMVVM.EventMarkers.RoundEventMarkerBase> GetEnumeratorForEventMarkers(bool front = false)
		{
			// Null only when the field is null, which after the change callback happens only after
			// Dispose.
			if(m_listEventMarkers == null)
            {
				return null;
            }
			return new EnumeratorEventMarkersRound<Wpf.ChartingMVVM.EventMarkers.SmithEventMarker>(m_listEventMarkers, front);
		}


        /// <summary>
        /// Return interator rewinded to the beginning, or null if not supported.
        /// </summary>
        /// <param name="front">True if enum is listed from front to top..</param>
        /// <returns>Interator rewinded to the beginning, or null if not supported.</returns> 
        internal override EnumeratorSimpleRound<AnnotationRound> GetEnumeratorForAnnotations(bool front = false)
        {
			EnumeratorSimpleRound<AnnotationRound> it;
			// Without annotations an empty enumerator is returned instead of null, so callers can
			// iterate without a null check.
			if (m_listAnnotations != null)
            {
                // The front flag is carried in m_bMtFriendlySave.
                it = new EnumeratorSimpleRound<AnnotationRound>(m_listAnnotations)
                {
                    m_bMtFriendlySave = front
                };
            }
            else
            {
                it = new EnumeratorSimpleRound<AnnotationRound>();
            }
			return it; 
        }


        /// <summary>
        /// Object overriden ToString method. Returns object's descriptive string.
        /// </summary>
        /// <returns>Descriptive string.</returns>
        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Handles device moved events.
        /// </summary>
        /// <param name="type">Type of object under device (mouse).</param>
        /// <param name="eventArguments">Device event arguments.</param>
        /// <param name="bIsOutsideGraphArea">True, if device outside graph area.</param>
        /// <param name="mibHandled">Object that has been already handled (null if none yet)</param>
        /// <param name="front">true if front.</param>
        /// <returns>True, if event was been handled and caller does not need to handle it anymore.</returns>
        protected override bool HandleDeviceMoved(
			View2D.ObjectType type,
            UserInteractiveDeviceEventArgs eventArguments,
            bool bIsOutsideGraphArea,
			UserInteractiveObject mibHandled,
			bool front = true)
        {
			if(type == View2D.ObjectType.Series)
			{
				// Walks the series from last to first, so a series added later gets the move
				// before earlier ones.
				for(int i = m_listSmithLineSeries.Count - 1; 0 <= i; i--)
				{
					Wpf.ChartingMVVM.SeriesSmith.SeriesBaseSmith series = m_listSmithLineSeries[i];
 					// The object already handled for this event is skipped, so it does not get the
 					// move twice.
 					if(series != mibHandled)
					{
						if(HandleDeviceMoveAction(
							eventArguments,
							bIsOutsideGraphArea,
							series))
						{
							// The first series that handles the move stops the rest and the base
							// class.
							return true;
						}
					}
				}
			}
			// The base class always gets true for front here, whatever was passed in.
			return base.HandleDeviceMoved(
				type,
				eventArguments,
				bIsOutsideGraphArea,
				mibHandled,
				true); 
		}

		/// <summary>
		/// Checks if device is down somewhere and handles the cases.
		/// </summary>
		/// <param name="type">Type of object under device.</param>
		/// <param name="eventArguments">Device event arguments.</param>
		/// <param name="bIsOutsideGraphArea">True, if device outside graph area.</param>
		/// <param name="front">true if front.</param>
		/// <returns>True, if event was been handled and caller does not need to handle it anymore.</returns>
		protected override bool DeviceButtonDownCheck(
			View2D.ObjectType type,
			UserInteractiveDeviceEventArgs eventArguments,
			bool bIsOutsideGraphArea,
			bool front = true)
        {
            if (type == View2D.ObjectType.Series)
            {
                // The same last-to-first order as for moves; the first series that accepts the
                // press ends the search.
                for (int i = m_listSmithLineSeries.Count - 1; 0 <= i; i--)
                {
					Wpf.ChartingMVVM.SeriesRound.SeriesBaseRound series = m_listSmithLineSeries[i];

                    if (HandleDeviceButtonDownAction(
						eventArguments,
						bIsOutsideGraphArea,
						series))
                    {
                        return true;
                    }
                }
            }
			return base.DeviceButtonDownCheck(
				type,
				eventArguments,
				bIsOutsideGraphArea,
				true);
        }

		/// <summary>
		/// Checks if ptr released somewhere and handles the cases.
		/// </summary>
		/// <param name="type">Type of object under device.</param>
		/// <param name="eventArguments">Device event arguments.</param>
		/// <param name="eventType">Device' event type.</param>
		/// <param name="bIsOutsideGraphArea">True, if device outside graph area.</param>
        /// <param name="bMousedObjectFirst">Out variable to mark mouse ptr is on this object on 1st pass of mouse interaction check.</param> 
        /// <param name="bExit">Out variable to mark 'done' state.</param> 
        /// <param name="front">true if front.</param>
        protected override void DeviceButtonUpCheck(
			View2D.ObjectType type,
			UserInteractiveDeviceEventArgs eventArguments,
			UserInteractiveDeviceEventType eventType,
			bool bIsOutsideGraphArea,
            ref bool bMousedObjectFirst,
            ref bool bExit,
			bool front = true)
        {
            if (type == View2D.ObjectType.Series)
            {
                for (int i = m_listSmithLineSeries.Count - 1; 0 <= i; i--)
                {
					Wpf.ChartingMVVM.SeriesRound.SeriesBaseRound series = m_listSmithLineSeries[i];

                    // A series sets bExit by reference. Once it is set, the remaining series and
                    // the base class are skipped.
                    HandleDeviceButtonUpAction(
                        eventArguments,
                        eventType,
                        bIsOutsideGraphArea,
                        ref bMousedObjectFirst,
                        ref bExit,
                        series);
                    if (bExit)
                    {
                        return;
                    }
                }
            }

            base.DeviceButtonUpCheck(type,
				eventArguments,
				eventType,
				bIsOutsideGraphArea,
                ref bMousedObjectFirst,
                ref bExit,
				true);
		}

		/// <summary>
		/// Checks if device mouse button clicked somewhere and handles the cases.
		/// </summary>
		/// <param name="type">Type of object under device.</param>
		/// <param name="eventArguments">Device event arguments.</param>
		/// <param name="eventType">Device' event type.</param>
		/// <param name="bIsOutsideGraphArea">True, if device outside graph area.</param>
		/// <param name="front">true if front.</param>
		/// <returns>True, if event was been handled and caller does not need to handle it anymore.</returns>
		protected override bool DeviceButtonClickCheck(
			View2D.ObjectType type,
			UserInteractiveDeviceEventArgs eventArguments,
			UserInteractiveDeviceEventType eventType,
			bool bIsOutsideGraphArea,
			bool front = true)
        {
            if (type == View2D.ObjectType.Series)
            {
				int n = m_listSmithLineSeries.Count;
                if (0 < n)
                {
                    for (int i = n - 1; 0 <= i; i--)
                    {
						Wpf.ChartingMVVM.SeriesRound.SeriesBaseRound series = m_listSmithLineSeries[i];

                        // Each series is probed as a Move event, so that its interaction state
                        // shows whether the pointer is over it.
                        series.HandleDeviceLow(
                            eventArguments,
                            eventType,
                            UserInteractiveDeviceEventEnum.Move,
                            false,
                            bIsOutsideGraphArea,
                            false);
                        // A state other than None means this series is under the pointer. It
                        // becomes the trigger owner and the click is treated as handled.
                        if (series.m_ioneim_a != UserInteractiveObject.None)
                        {
                            m_InteractionTriggerData.m_owner = series;
                            return true;
                        }
 					}
                }
			}
			// Unlike the other overrides, this one passes front through unchanged.
			return base.DeviceButtonClickCheck(type,
				eventArguments,
				eventType,
				bIsOutsideGraphArea,
				front);
		}

		/// <summary>
		/// Update event marker positions.
		/// </summary>
		internal override void UpdateEventMarkerPositions()
		{
            if (m_listEventMarkers != null)
            {
                int nCount = m_listEventMarkers.Count;

                // The counter is raised while positions are recalculated and lowered afterward, so
                // marker pointer changes are suppressed only during this loop. Because it is a
                // counter, nested calls keep suppression on until the outermost one ends.
                if (m_InteractionModifyState != null) m_InteractionModifyState.m_suppressMarkerPointerChange++;

                for (int i = 0; i < nCount; i++)
                {
                    m_listEventMarkers[i].CalculateAbsolutePositions(true);
                }

                if (m_InteractionModifyState != null) m_InteractionModifyState.m_suppressMarkerPointerChange--;
            }

			// Smith markers are positioned first, then the base class does its own update.
			base.UpdateEventMarkerPositions();
		}

		/// <summary>
		/// Return closest point on visible segment.
		/// </summary>
		/// <param name="device">Where.</param>
		/// <param name="series">The series to check.</param>
		/// <param name="nClosestSegIndex">closest visible segment index.</param>
		/// <returns>Point on segment.</returns>
		internal override PointFloat GetClosestPointToDevice(
			PointFloat device, 
			Wpf.ChartingMVVM.SeriesRound.SeriesBaseRound series,
			out double nClosestSegIndex)
		{
			// Only Smith series are accepted; any other series type throws ArgumentException.
			if(series is Wpf.ChartingMVVM.SeriesSmith.SeriesBaseSmith)
			{
				Wpf.ChartingMVVM.SeriesSmith.SeriesBaseSmith ser = (Wpf.ChartingMVVM.SeriesSmith.SeriesBaseSmith)series;
				// Stays (NaN, NaN) when no point is stored, for example with an empty series or
				// when clipping rejects every point.
				PointFloat closestPoint = new PointFloat(float.NaN, float.NaN);

				nClosestSegIndex = double.NaN;
				double segIndDist = double.NaN;

				int nPointCount = ser.m_aPoints.Length;

				//	Store to temp bag first, because proper handling between Parallel threads is complex and LINQ calls are no faster,
				//	because many items are not stored.
				ConcurrentBag<Tuple<double, PointFloat>> coll = new ConcurrentBag<Tuple<double, PointFloat>>();
				PointFloat	clipDevicePos = new PointFloat(0, 0);
				bool clip = ser.ClipInsideGraph;

				//	Note, that points are not sorted in index when they are added to a bag
				//	by different threads and the closest point index number may different from
				//	the one got by a single thread.
				try
				{
					Parallel.For(0, nPointCount, new ParallelOptions(), (i) =>
					{
						SmithSeriesPoint pt = ser.m_aPoints[i];
						bool store = true;
						PointFloat pos = ser.Parent.ValueToUCValue(pt);
						if (clip)
						{
							// With clipping on, a point counts only when DistanceCbSquareTo from
							// the origin to its unit-circle value is below 1.
							store = clipDevicePos.DistanceCbSquareTo(pos.ToPrFloat()) < 1;
						}
						if (store)
						{
							PointFloat coord = ser.Parent.m_View.UCValueToCoord(pos, false).ToPrFloat();
							double distanceSq = device.DistanceCbSquareTo(coord);

							// The shared minimum only thins out what goes into the bag. The bag
							// can still hold entries that are not the smallest, so the scan below
							// picks the real minimum.
							if (double.IsNaN(segIndDist) || distanceSq < segIndDist)
							{
								segIndDist = distanceSq;

								coll.Add(new Tuple<double, PointFloat>(distanceSq, coord));
							}
						}
					});
				}
				catch(Exception )
                {
					System.Diagnostics.Debugger.Break();
				}

				//	Find the closest point manually
				segIndDist = double.NaN;

				foreach (var tpl in coll)
				{
					if (double.IsNaN(segIndDist) || tpl.Item1 < segIndDist)
					{
						segIndDist = tpl.Item1;
						closestPoint = tpl.Item2;
					}
				}
				// The out value receives the smallest DistanceCbSquareTo result, not a segment
				// index, and NaN when nothing was stored.
				nClosestSegIndex = segIndDist;
				return closestPoint;
			}
			else
			{
				// Same contract as the closest-point search above: a non-Smith series is rejected.
				throw new ArgumentException("Bad series type - has to be SMITH series type.");
			}
		}

		/// <summary>
		/// Return closest point value on visible segment and 'closest point'.
		/// </summary>
		/// <param name="device">Where.</param>
		/// <param name="series">The series to check.</param>
		/// <param name="closestPointCoord">Closest point coord.</param>
		/// <param name="xVal">X value of closest point.</param>
		/// <param name="yVal">Y value of closest point.</param>
		internal override void GetClosestPointValueToDevice(
			PointFloat device, 
			Wpf.ChartingMVVM.SeriesRound.SeriesBaseRound series,
			out double closestPointCoord,
			out double xVal, 
			out double yVal)
		{
			// All outputs start as NaN, so a search with no candidate returns NaN values.
			xVal = double.NaN;
			yVal = double.NaN;
			closestPointCoord = double.NaN;

			if(series is Wpf.ChartingMVVM.SeriesSmith.SeriesBaseSmith)
			{
				Wpf.ChartingMVVM.SeriesSmith.SeriesBaseSmith ser = (Wpf.ChartingMVVM.SeriesSmith.SeriesBaseSmith)series;

				double closestDistance = double.MaxValue;

				int nPointCount = ser.m_aPoints.Length;

				//	Store to temp bag first, because proper handling between Parallel threads is complex and LINQ calls are no faster,
				//	because many items are not stored.
				ConcurrentBag<Tuple<double, int>> coll = new ConcurrentBag<Tuple<double, int>>();
				PointFloat	clipDevicePos = new PointFloat(0, 0);
				bool clip = ser.ClipInsideGraph;

				Parallel.For(0, nPointCount, new ParallelOptions(), (i) =>
				{
					SmithSeriesPoint pt = ser.m_aPoints[i];
					bool store = true;
					PointFloat pos = ser.Parent.ValueToUCValue(pt);
					if (clip)
					{
						// Same clipping test as in GetClosestPointToDevice.
						store = clipDevicePos.DistanceCbSquareTo(pos.ToPrFloat()) < 1;
					}
                    if (store)
                    {
                        PointFloat coord = ser.Parent.m_View.UCValueToCoord(pos, false).ToPrFloat();
                        double distanceSq = device.DistanceCbSquareTo(coord);

                        // A rough filter only; the exact minimum is taken from the bag afterward.
                        if (distanceSq < closestDistance)
                        {
                            closestDistance = distanceSq;
							coll.Add(new Tuple<double, int>(distanceSq, i));
						}
					}
				});

				//	Find the closest point manually: the order of storing values in a temp bag is arbitrary.
				closestDistance = double.MaxValue;
				// -1 marks that no point passed the filter.
				int bestIndex = -1;
				foreach (var tpl in coll)
				{
					if(tpl.Item1 < closestDistance)
                    {
						closestDistance = tpl.Item1;
						bestIndex = tpl.Item2;
                    }
				}
				// Only a real index is read back from m_aPoints. Otherwise xVal and yVal stay NaN.
				if(0 <= bestIndex)
				{
					xVal = ser.m_aPoints[bestIndex].RealValue;
					yVal = ser.m_aPoints[bestIndex].ImgValue;
					// Receives the DistanceCbSquareTo value of the chosen point.
					closestPointCoord = closestDistance;
				} else
				{
					closestPointCoord = double.NaN;
				}
			}
			else
			{
				throw new ArgumentException("Bad series type - has to be SMITH series type.");
			}
		}
		/// <summary>
		/// Return the most concrete view-type for extension.
		/// </summary>
		/// <returns></returns>
		internal override IEnumerator GetConcreteViewForExt()
        {
			// Only the line series collection is exposed for extension; markers and annotations
			// are not.
			return new EnumeratorSimpleRound(new IList[]
			{
				m_listSmithLineSeries
			}, false);
		}

		/// <summary>
		/// Return p.t.r. to private class.
		/// </summary>
		/// <returns></returns>
		internal override ZoomPanOptionsRound GetZoomPanOptionsInternal()
        {
			return m_zoomPanOptions;
        }
		#endregion Method overrides

		#region Working with margins

		/// <summary>
		/// Calculates margins and for layers and UCs.
		/// </summary>
		protected override void CalcMarginEffects()
		{
			base.CalcMarginEffects();

            // Margins and zoom padding are both removed from the control size. For example, an
            // 800x600 panel with margins of 10 and padding of 30 on every side gives a rectangle
            // at (40, 40) of size 720x520.
            m_rectAxisDimensionsInMinType = new RectangleRD(
                (float)(m_margins.Left + m_zoomPanOptions.m_ppZoomPadding.Left),
                (float)(m_margins.Top + m_zoomPanOptions.m_ppZoomPadding.Top),
                (float)(m_panelControlSize.X - m_margins.Right - m_margins.Left - m_zoomPanOptions.m_ppZoomPadding.Left - m_zoomPanOptions.m_ppZoomPadding.Right),
                (float)(m_panelControlSize.Y - m_margins.Bottom - m_margins.Top - m_zoomPanOptions.m_ppZoomPadding.Top - m_zoomPanOptions.m_ppZoomPadding.Bottom));
        }

		/// <summary>
		/// Returns zoom padding.
		/// </summary>
		/// <returns>Zoom padding, or empty if not exists.</returns>
		protected override Thickness GetZoomPadding()
		{
            // Before the options exist or after Dispose, the padding is a zero Thickness.
            if (m_zoomPanOptions == null)
            {
				return new Thickness();
            }
            else
            {
				return m_zoomPanOptions.m_ppZoomPadding;
			}
		}

		#endregion Working with margins

		#region Serialization
        /// <summary>
        /// Clone - copy the private variables.
        /// </summary> 
        /// <param name="sourceFreezable">Freezable structure.</param>
        protected override void ClonePrivates(Freezable sourceFreezable)
        {
            base.ClonePrivates(sourceFreezable);
		}
        #endregion Serialization
    }
}
#pragma warning restore 0114, 108

/*
 * Provides the polar chart view, which keeps lists of polar point-line series, area series, event
 * markers, annotations and sectors, together with zoom/pan options and a polar legend box. Each
 * list setter calls CleanUp on the old list and calls OnProperty(this) on each new item. A null
 * value is replaced by an empty list, and the setter then sends a change notification.
 * OnProperty(sender) passes the change check down to the children, and a change in the sector
 * count triggers a redraw and a legend refresh. Mouse handlers walk the sectors from the last to
 * the first and give legend checkbox and title hits priority over the base view. The render
 * helpers compute auto-fit bounds, the ranges for wheel pan and wheel zoom, and nearest-point
 * lookups from precomputed screen points.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.WinForms.Charting.TypeConverters;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.EventMarkers;
using Arction.WinForms.Charting.SeriesPolar;
using Arction.WinForms.Charting.SeriesRound;
using Arction.WinForms.Charting.Annotations;
using Arction.WinForms.Charting.Views.ViewRound;
using System.ComponentModel;

namespace Arction.WinForms.Charting.Views.ViewPolar
{
	/// <summary>
	/// View settings and logic class.
	/// </summary>
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Polar chart view's base class.")]
	[Serializable]
	public abstract class ViewPolarBase : ViewRoundBase
	{
		#region Type declaration & constructor
		/// <summary>
		/// Parameterless constructor; all setup is left to the base view.
		/// </summary>
		internal ViewPolarBase()
			: base()
		{
		}
		/// <summary>
		/// Binds the view to the given chart through the base constructor.
		/// </summary>
		internal ViewPolarBase(LightningChart chart)
			: base(chart)
		{
		}
		#endregion

		#region Properties
		/// <summary>
		/// Assigning a list calls CleanUp on the current list, then calls OnProperty(this) on each
		/// non-null series in the new one. Null becomes an empty list, so code that reads the field
		/// after a set never sees null. The series graphics are invalidated before the change
		/// notification with type 0 goes out.
		/// </summary>
		[Category("ChartSeriesPolar")]
		[Description("Polar point line series list")]
		public List<PointLineSeriesPolar> PointLineSeries
		{
			get { return this.m_listPolarLineSeries; }
			set
			{
				if (this.m_listPolarLineSeries != null) this.m_listPolarLineSeries.CleanUp();
				this.m_listPolarLineSeries = value;
				if (this.m_listPolarLineSeries != null)
				{
					foreach (PointLineSeriesPolar t in this.m_listPolarLineSeries)
						if (t != null) t.OnProperty(this);
				}
				else
					this.m_listPolarLineSeries = new List<PointLineSeriesPolar>();

				this.InvalidateSeriesGraphics(false);
				this.OnProperty(this, this, 0, "");
			}
		}

		/// <summary>
		/// Follows the same replace, bind, null-to-empty and invalidate sequence as
		/// PointLineSeries, applied to the area series list.
		/// </summary>
		[Category("ChartSeriesPolar")]
		[Description("Polar area series list")]
		public List<AreaSeriesPolar> AreaSeries
		{
			get { return this.m_listAreaSeriesPolar; }
			set
			{
				if (this.m_listAreaSeriesPolar != null) this.m_listAreaSeriesPolar.CleanUp();
				this.m_listAreaSeriesPolar = value;
				if (this.m_listAreaSeriesPolar != null)
				{
					foreach (AreaSeriesPolar t in this.m_listAreaSeriesPolar)
						if (t != null) t.OnProperty(this);
				}
				else
					this.m_listAreaSeriesPolar = new List<AreaSeriesPolar>();

				this.InvalidateSeriesGraphics(false);
				this.OnProperty(this, this, 0, "");
			}
		}

		/// <summary>
		/// Event markers use the same replacement pattern, including the invalidation of series
		/// graphics.
		/// </summary>
		[Category("Polar chart")]
		[Description("Polar markers")]
		public List<PolarEventMarker> Markers
		{
			get { return this.m_listEventMarkers; }
			set
			{
				if (this.m_listEventMarkers != null) this.m_listEventMarkers.CleanUp();
				this.m_listEventMarkers = value;
				if (this.m_listEventMarkers != null)
				{
					foreach (PolarEventMarker em in this.m_listEventMarkers)
						if (em != null) em.OnProperty(this);
				}
				else
					this.m_listEventMarkers = new List<PolarEventMarker>();

				this.InvalidateSeriesGraphics(false);
				this.OnProperty(this, this, 0, "");
			}
		}

		/// <summary>
		/// Unlike the series and marker setters, this setter does not call
		/// InvalidateSeriesGraphics; it only binds the new annotations and notifies.
		/// </summary>
		[Description("Annotations list.")]
		public List<AnnotationPolar> Annotations
		{
			get { return this.m_listAnnotations; }
			set
			{
				if (this.m_listAnnotations != null) this.m_listAnnotations.CleanUp();
				this.m_listAnnotations = value;
				if (this.m_listAnnotations != null)
				{
					foreach (AnnotationPolar an in this.m_listAnnotations)
						if (an != null) an.OnProperty(this);
				}
				else
					this.m_listAnnotations = new List<AnnotationPolar>();

				this.OnProperty(this, this, 0, "");
			}
		}


		/// <summary>
		/// The getter casts the base legend box and returns null if that box is not a
		/// LegendBoxPolar. The setter goes through SetLegendBox in the base view.
		/// </summary>
		[Category("Chart")]
		[Description("Legend box")]
		public LegendBoxPolar LegendBox
		{
			get { return this.m_legendBox as LegendBoxPolar; }
			set
			{
				this.SetLegendBox(value);
				this.OnProperty(this, this, 0, "");
			}
		}

		/// <summary>
		/// The setter goes through SetZoomPanOptions, which disposes the replaced instance; unlike
		/// the other setters, it sends no change notification.
		/// </summary>
		[Category("Chart")]
		[Description("Zoom, pan and auto-fit options")]
		public ZoomPanOptionsPolar ZoomPanOptions
		{
			get { return this.m_zoomPanOptions; }
			set { this.SetZoomPanOptions(value); }
		}

		/// <summary>
		/// Besides binding each sector, this setter calls the one-argument OnProperty. That reruns
		/// child change propagation and the sector-count check before the general notification.
		/// </summary>
		[Description("Sector list.")]
		public List<Sector> Sectors
		{
			get { return this.m_listSectors; }
			set
			{
				if (this.m_listSectors != null) this.m_listSectors.CleanUp();
				this.m_listSectors = value;
				if (this.m_listSectors != null)
				{
					foreach (Sector seg in this.m_listSectors)
						if (seg != null) seg.OnProperty(this);
				}
				else
					this.m_listSectors = new List<Sector>();

				this.OnProperty(this);
				this.OnProperty(this, this, 0, "");
			}
		}

		/// <summary>
		/// The series and sector counts last seen by IsOutOfRange; they are NonSerialized, so after
		/// deserialization they start at zero.
		/// </summary>
		[NonSerialized]
		private int m_iLastPointLineSeriesCount;
		[NonSerialized]
		private int m_iLastAreaSeriesCount;
		[NonSerialized]
		private int m_iLastSectorCount;
		#endregion

		#region Members
		#region Polar
		/// <summary>
		/// The sector count last seen by OnProperty(sender). It is kept apart from
		/// m_iLastSectorCount so that OnProperty and IsOutOfRange each detect a count change on
		/// their own.
		/// </summary>
		private int m_iPreviousTimerSectorCount;

		internal List<PointLineSeriesPolar> m_listPolarLineSeries = new List<PointLineSeriesPolar>();
		internal List<AreaSeriesPolar> m_listAreaSeriesPolar = new List<AreaSeriesPolar>();

		internal List<PolarEventMarker> m_listEventMarkers =
			new List<PolarEventMarker>();
		internal List<AnnotationPolar> m_listAnnotations =
			new List<AnnotationPolar>();

		internal List<Sector> m_listSectors = new List<Sector>();

		/// <summary>
		/// Created by CreateZoomPanOptions or assigned through SetZoomPanOptions; any instance that
		/// is replaced is disposed first.
		/// </summary>
		protected ZoomPanOptionsPolar m_zoomPanOptions;
		#endregion
		#endregion

		#region Methods
		#region Other
		protected override void Construct()
		{
			base.Construct();
		}

		/// <summary>
		/// Combines the base result with the OnProperty results of the zoom options, area series,
		/// line series, sectors and markers using OR, so the return is true if any node reported a
		/// change.
		/// </summary>
		internal override bool OnProperty(IChartNodeInt sender)
		{
			bool bChangeFlag = base.OnProperty(sender);


			if (this.m_zoomPanOptions != null) bChangeFlag |= this.m_zoomPanOptions.OnProperty(this);

			foreach (AreaSeriesPolar ar in this.m_listAreaSeriesPolar)
			{
				if (ar != null) bChangeFlag |= ar.OnProperty(this);
			}

			foreach (PointLineSeriesPolar l in this.m_listPolarLineSeries)
			{
				if (l != null) bChangeFlag |= l.OnProperty(this);
			}

			if (this.m_listSectors != null)
			{
				foreach (Sector seg in this.m_listSectors)
				{
					if (seg != null) bChangeFlag |= seg.OnProperty(this);
				}
			}

			// When the sector count differs from the last value seen, the series graphics are
			// invalidated and a visible legend is rebuilt. For example, going from 2 to 3 sectors
			// does this once and stores 3, so the next call with 3 sectors skips the block.
			if (this.m_listSectors != null && this.m_listSectors.Count != this.m_iPreviousTimerSectorCount)
			{
				this.InvalidateSeriesGraphics(false);

				if (this.m_legendBox != null && this.m_legendBox.m_bVisible)
					this.UpdateLegendBoxItems();

				this.m_iPreviousTimerSectorCount = this.m_listSectors.Count;
			}

			if (this.m_listEventMarkers != null)
			{
				foreach (PolarEventMarker em in this.m_listEventMarkers)
				{
					if (em != null) bChangeFlag |= em.OnProperty(this);
				}
			}

			return bChangeFlag;
		}

		/// <summary>
		/// Child lists and zoom options are cleaned up only when disposing is true. The references
		/// are nulled on both paths before the base view disposes.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.m_listAreaSeriesPolar != null) this.m_listAreaSeriesPolar.CleanUp();
				if (this.m_listPolarLineSeries != null) this.m_listPolarLineSeries.CleanUp();
				if (this.m_listEventMarkers != null) this.m_listEventMarkers.CleanUp();
				if (this.m_listSectors != null) this.m_listSectors.CleanUp();
				if (this.m_listAnnotations != null) this.m_listAnnotations.CleanUp();

				if (this.m_zoomPanOptions != null) this.m_zoomPanOptions.Dispose();
			}

			this.m_zoomPanOptions = null;
			this.m_listSectors = null;
			this.m_listEventMarkers = null;
			this.m_listPolarLineSeries = null;
			this.m_listAreaSeriesPolar = null;
			this.m_listAnnotations = null;
			base.Dispose(disposing);
		}

		/// <summary>
		/// Extends the base invalidation by also marking the data of every sector for
		/// recalculation.
		/// </summary>
		internal override void InvalidateSeriesGraphics()
		{
			base.InvalidateSeriesGraphics();

			if (this.m_listSectors != null)
			{
				foreach (Sector seg in this.m_listSectors)
				{
					seg.InvalidateData();
				}
			}
		}

		protected override void FreeZoomDrawData()
		{
			base.FreeZoomDrawData();
		}

		/// <summary>
		/// Disposes any existing legend box before replacing it with a polar one owned by this
		/// view.
		/// </summary>
		protected override void CreateLegendBox()
		{
			if (this.m_legendBox != null)
				this.m_legendBox.Dispose();

			this.m_legendBox = new LegendBoxPolar(this);
		}

		/// <summary>
		/// Disposes any existing zoom options before creating new ones bound to this view.
		/// </summary>
		protected override void CreateZoomPanOptions()
		{
			if (this.m_zoomPanOptions != null)
				this.m_zoomPanOptions.Dispose();

			this.m_zoomPanOptions = new ZoomPanOptionsPolar(this);
		}

		/// <summary>
		/// Assigning the instance already held is ignored, so the options in use are never
		/// disposed. Otherwise the old instance is disposed, the new one is stored, and a non-null
		/// new one is bound with OnProperty(this).
		/// </summary>
		protected void SetZoomPanOptions(ZoomPanOptionsPolar value)
		{
			if (value != this.m_zoomPanOptions)
			{
				if (this.m_zoomPanOptions != null)
					this.m_zoomPanOptions.Dispose();

				this.m_zoomPanOptions = value;
				if (this.m_zoomPanOptions != null)
					this.m_zoomPanOptions.OnProperty(this);
			}
		}

		/// <summary>
		/// Routes flag bits in uType to sector invalidation before the base handler runs. Bit 128
		/// from a round axis invalidates only the sectors whose OwnerAxis is that axis. Bit 16 or
		/// bit 64 invalidates the data of every sector. Bit 32 from a sector invalidates that
		/// sector. With uType 144 (128 | 16) from an axis, both of the first two blocks run.
		/// </summary>
		internal override void OnProperty(object objSender, object objParam, uint uType, string sPropName)
		{
			if (objSender is AxisRoundBase && (uType & 128u) == 128u)
			{
				if (this.m_listSectors != null)
				{
					foreach (Sector sector in this.m_listSectors)
					{
						if (sector.OwnerAxis == objSender)
							sector.Invalidate();
					}
				}
			}

			if ((uType & 16u) == 16u || (uType & 64u) == 64u)
			{
				if (this.m_listSectors != null)
				{
					foreach (Sector sector in this.m_listSectors)
					{
						sector.InvalidateData();
					}
				}
			}
			if (objSender is Sector && (uType & 32u) == 32u)
			{
				((Sector)objSender).Invalidate();
			}


			base.OnProperty(objSender, objParam, uType, sPropName);
		}

		/// <summary>
		/// Base handler for view interaction actions.
		/// </summary>
		protected override bool HandleDeviceButtonDownAction(UserInteractiveDeviceEventArgs eventArguments,
			bool bIsOutsideGraphArea, UserInteractiveObject item)
		{
			// Only when the item is a round legend box is the cursor tested against its bounds,
			// with both edges inclusive.
			bool bExit = false;
			if ((object)item is LegendBoxRound)
			{
				//Get current mouse pos.
				Double2 ftMousePos = ChartGlobals.MousePosition;
				int iPosX = (int)ftMousePos.X;
				int iPosY = (int)ftMousePos.Y;

				//If mouse is inside legend box... 
				if (iPosX >= this.m_legendBox.m_boxBounds.X && iPosX <= this.m_legendBox.m_boxBounds.Right && iPosY >= this.m_legendBox.m_boxBounds.Y && iPosY <= this.m_legendBox.m_boxBounds.Bottom)
				{
					// In checkbox mode, the first sector whose LegendCheckBoxDown returns true
					// ends the method with true, and the base handler is skipped. Otherwise, title
					// hits are checked only while m_bMoveFromSeriesTitle is false.
					if (this.m_legendBox.m_bShowCheckboxes)
					{
						//...check if legend check box is clicked to change series visibility.
						if (this.m_listSectors != null)
						{
							foreach (Sector series in this.m_listSectors)
							{
								if (series.LegendCheckBoxDown(iPosX, iPosY, this.m_legendBox, this)) return true;
							}
						}
					}
					else if (this.m_legendBox.m_bMoveFromSeriesTitle == false && this.m_listSectors != null)
					{
						//...check if series legend box is clicked to start interactive relocation of legend box.
						foreach (Sector series in this.m_listSectors)
						{
							if (series.LegendTitleDown(iPosX, iPosY, this.m_legendBox, this)) return true;
						}
					}
				}
			}

			// If no sector consumed the press, the base handler decides, and its result is
			// combined with OR.
			bExit |= base.HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, item);

			return bExit;
		}

		/// <summary>
		/// Base handler for view up actions.
		/// </summary>
		/// <param name="bExit">Is result sent further to other UserInteractiveObjectInstances on this axis</param>
		protected override void HandleDeviceButtonUpAction(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType,
			bool bIsOutsideGraphArea, ref bool bMousedObjectFirst, ref bool bExit, UserInteractiveObject item)
		{
			// Stays true unless a sector consumes the release; it decides whether the base handler
			// still runs.
			bool bSendOtherViewMouseUpFunction = true;

			//Get current mouse pos.
			Double2 ftMousePos = ChartGlobals.MousePosition;
			int iPosX = (int)ftMousePos.X;
			int iPosY = (int)ftMousePos.Y;

			// Are we on a legend box
			if ((object)item is LegendBoxRound)
			{
				if ((item as LegendBoxRound).m_bShowCheckboxes)
				{
					//If on a checkbic it chages series visibility
					if (this.m_listSectors != null)
					{
						foreach (Sector series in this.m_listSectors)
						{
							// A sector's visibility is toggled only if the legend still has a
							// pressed checkbox item. The sector is invalidated either way, and the
							// loop stops at the first hit.
							if (series.LegendCheckBoxUp(iPosX, iPosY, this.m_legendBox, this))
							{
								if (this.m_legendBox.m_pressedCheckBoxItem != null)
								{
									series.m_bVisible = !series.m_bVisible;
								}
								series.Invalidate();
								bExit = true;
								bSendOtherViewMouseUpFunction = false;
								break;
							}

						}
					}
				}
				else if (this.m_legendBox.m_bMoveFromSeriesTitle == false && this.m_listSectors != null)
				{
					//Otherwise series legend boxing moving begins
					foreach (Sector series in this.m_listSectors)
					{
						if (series.LegendTitleUp(iPosX, iPosY, this.m_legendBox, this))
						{
							bExit = true;
							bSendOtherViewMouseUpFunction = false;
							break;
						}
					}
				}
			}

			// The base release handler runs only when no sector checkbox or title consumed the
			// event.
			if (bSendOtherViewMouseUpFunction) base.HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, item);
		}

		/// <summary>
		/// Control all io elements to perform action if device button down action triggered...
		/// Also check legend box interactions to perform.
		/// </summary>
		/// <returns>True if mouse pointer was on some interactive ui element else false.</returns>
		protected override bool DeviceButtonDownCheck(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, bool front = true)
		{
			// Sectors are tested from last to first. The filter m_bIsBehind != front means that
			// with front true only sectors not marked behind take part, and with front false only
			// those marked behind. The first one that handles the press ends the check.
			if (type == View2D.ObjectType.Sectors)
			{
				// A null list yields a starting index of -1, so the loop is skipped and only the
				// base check runs.
				for (int i = (this.m_listSectors != null ? this.m_listSectors.Count : 0) - 1; i >= 0; i--)
				{
					Sector s = this.m_listSectors[i];
					if (s.m_bIsBehind != front && this.HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, s))
					{
						return true;
					}
				}
			}

			return base.DeviceButtonDownCheck(type, eventArguments, bIsOutsideGraphArea, front);
		}

		/// <summary>
		/// Control all ui elements to perform action if device button up triggered...
		/// Continue legend boxes moving...
		/// </summary>
		protected override void DeviceButtonUpCheck(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType,
				   bool bIsOutsideGraphArea, ref bool interactedObjectFirst, ref bool bExit, bool front = true)
		{
			// Every sector that passes the front/behind filter receives the release, in reverse
			// order. bExit is shared through ref, so there is no early exit here.
			if (type == View2D.ObjectType.Sectors)
			{
				for (int i = (this.m_listSectors != null ? this.m_listSectors.Count : 0) - 1; i >= 0; i--)
				{
					Sector e = this.m_listSectors[i];
					if (e.m_bIsBehind != front)
						this.HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref interactedObjectFirst, ref bExit, e);
				}
			}

			base.DeviceButtonUpCheck(type, eventArguments, eventType, bIsOutsideGraphArea, ref interactedObjectFirst, ref bExit, front);
		}

		/// <summary>
		/// For each qualifying sector, in reverse order, a click hit test is run. The first sector
		/// whose result is not NOT_FOUND becomes the clicked object, and the method returns true.
		/// </summary>
		protected override bool DeviceButtonClickCheck(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType,
			bool bIsOutsideGraphArea, bool front = true)
		{
			if (type == View2D.ObjectType.Sectors)
			{
				for (int i = (this.m_listSectors != null ? this.m_listSectors.Count : 0) - 1; i >= 0; i--)
				{
					Sector l = this.m_listSectors[i];

					if (l.m_bIsBehind != front)
					{
						l.GetObjectOnDevicePosition(eventArguments, eventType, UserInteractiveObject.GetObjectOnDevicePos.Click, false, bIsOutsideGraphArea, false);
						if (l.m_getObjectOnDevicePosResult != UserInteractiveObject.GetObjectOnDevicePosResult.NOT_FOUND)
						{
							this.m_interactionState.ClickedObject = l;
							return true;
						}
					}
				}
			}

			return base.DeviceButtonClickCheck(type, eventArguments, eventType, bIsOutsideGraphArea, front);
		}

		/// <summary>
		/// Control all io elements to perform action if device moved...
		/// Also check legend box interactions to perform.
		/// </summary>
		/// <returns>True if mouse pointer was on some interactive ui element else false.</returns>
		protected override bool HandleDeviceMoved(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, UserInteractiveObject mibHandled, bool front = true)
		{
			// Skips the object already handled (mibHandled) so that it does not process the same
			// move twice. The first sector whose move action returns true ends the scan.
			if (type == View2D.ObjectType.Sectors)
			{
				for (int i = (this.m_listSectors != null ? this.m_listSectors.Count : 0) - 1; i >= 0; i--)
				{
					Sector e = this.m_listSectors[i];
					if (e.m_bIsBehind != front && e != mibHandled && this.HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, e))
					{
						return true;
					}
				}
			}

			return base.HandleDeviceMoved(type, eventArguments, bIsOutsideGraphArea, mibHandled, front);
		}

		public override string ToString()
		{
			return "PolarChart view";
		}
		#endregion

		#region Render and calculation

		/// <summary>
		/// Reports a change when any series or sector count differs from the stored one, and then
		/// stores the new count, so each change is reported once. For example, an area count going
		/// from 0 to 2 returns true; the next call with 2 areas returns only the base result.
		/// </summary>
		internal override bool IsOutOfRange()
		{
			bool retVal = base.IsOutOfRange();

			if (this.m_listAreaSeriesPolar != null && this.m_iLastAreaSeriesCount != this.m_listAreaSeriesPolar.Count)
			{
				retVal = true;
				this.m_iLastAreaSeriesCount = this.m_listAreaSeriesPolar.Count;
			}

			if (this.m_listPolarLineSeries != null && this.m_iLastPointLineSeriesCount != this.m_listPolarLineSeries.Count)
			{
				retVal = true;
				this.m_iLastPointLineSeriesCount = this.m_listPolarLineSeries.Count;
			}

			if (this.m_listSectors != null && this.m_iLastSectorCount != this.m_listSectors.Count)
			{
				retVal = true;
				this.m_iLastSectorCount = this.m_listSectors.Count;
			}

			return retVal;
		}

		/// <summary>
		/// Returns null when there is no marker list, whereas the annotation iterator below falls
		/// back to an empty list.
		/// </summary>
		internal override IEnumerator<RoundEventMarkerBase> GetEventMarkerIterator(bool reverse = false)
		{
			return this.m_listEventMarkers != null ? new ObjectAccessEnumerator<RoundEventMarkerBase>(this.m_listEventMarkers, reverse) : null;
		}

		internal override ObjectAccessList<AnnotationRound> GetAnnotationIterator(bool reverse = false)
		{
			// Wraps the annotation list, and reverse sets ReverseOrder on the wrapper.
			return this.m_listAnnotations != null ? new ObjectAccessList<AnnotationRound>(this.m_listAnnotations) { ReverseOrder = reverse } : new ObjectAccessList<AnnotationRound>();
		}

		/// <summary>
		/// Returns a new list of the round base type: the point-line series come first, followed by
		/// the area series.
		/// </summary>
		internal override List<SeriesBaseRound> GetSeriesList()
		{
			return new List<SeriesBaseRound>(this.GetSeriesListInternal().ToArray());
		}

		internal List<SeriesBasePolar> GetSeriesListInternal()
		{
			List<SeriesBasePolar> listSeries = new List<SeriesBasePolar>();

			int iCount = 0;
			if (this.m_listPolarLineSeries != null)
			{
				iCount = this.m_listPolarLineSeries.Count;
				for (int i = 0; i < iCount; i++) { listSeries.Add(this.m_listPolarLineSeries[i]); }
			}

			if (this.m_listAreaSeriesPolar != null)
			{
				iCount = this.m_listAreaSeriesPolar.Count;
				for (int i = 0; i < iCount; i++) { listSeries.Add(this.m_listAreaSeriesPolar[i]); }
			}
			return listSeries;
		}

		/// <summary>
		/// Matches series to the axis by comparing OwnerAxis with ==. The result keeps line series
		/// first, then area series.
		/// </summary>
		internal List<SeriesBasePolar> GetSeriesListInternalByAxis(AxisPolar xAxis)
		{
			List<SeriesBasePolar> listSeries = new List<SeriesBasePolar>();

			foreach (SeriesBasePolar serie in this.m_listPolarLineSeries)
			{
				if (serie.OwnerAxis == xAxis)
				{
					listSeries.Add(serie);
				}
			}

			foreach (SeriesBasePolar serie in this.m_listAreaSeriesPolar)
			{
				if (serie.OwnerAxis == xAxis)
				{
					listSeries.Add(serie);
				}
			}

			return listSeries;
		}

		/// <summary>
		/// Returns bounds of all samples. It is used to solve automatic SetRange() values
		/// </summary>
		/// <returns>Results as RectangleXYF</returns>
		protected override RectangleXYF GetDataBounds()
		{
			// The bounds are tracked in screen coordinates produced by each series'
			// OwnerAxis.ValueToCoord. If no point qualifies, the result has zero width and height.
			PointFloat minValues, maxValues, pfValue;
			minValues = maxValues = pfValue = new PointFloat();
			bool bFirstTime = true;

			int i = 0;

			int count = this.m_listPolarLineSeries.Count;
			int countArea = this.m_listAreaSeriesPolar.Count;
			int maxSeriesCount = count + countArea;

			int seriesCount = 0;
			SeriesBasePolar serie;
			PolarSeriesPoint point;

			PointFloat pfCenter = this.GraphCenter;
			// The graph radius is squared so that the clip test can compare squared distances
			// without a square root. For example, a diameter of 200 gives 10000.
			var squareCircle = Math.Pow(this.m_fGraphDiameter / 2d, 2);
			for (i = 0; i < maxSeriesCount; i++)
			{
				if (i < count)
				{
					serie = this.m_listPolarLineSeries[i];
				}
				else
				{
					serie = this.m_listAreaSeriesPolar[i - count];
				}

				// Only series with IncludeInAutoFit contribute. Among them, series with
				// ClipInsideGraph skip points that lie outside the graph circle.
				if (serie.IncludeInAutoFit)
				{
					seriesCount = serie.Points.Length;

					for (int j = 0; j < seriesCount; j++)
					{
						point = serie.Points[j];
						pfValue = serie.OwnerAxis.ValueToCoord(point, false);

						if (serie.ClipInsideGraph == true && pfValue.DistanceSquareTo(pfCenter) > squareCircle)
						{
							//exclude from AutoFit
						}
						else
						{
							// The first accepted point seeds both the minimum and the maximum, so
							// the starting values never enter a real result.
							if (bFirstTime)
							{
								minValues = maxValues = pfValue;
								bFirstTime = false;
							}

							if (pfValue.X < minValues.X)
								minValues.X = pfValue.X;

							if (pfValue.Y < minValues.Y)
								minValues.Y = pfValue.Y;

							if (pfValue.X > maxValues.X)
								maxValues.X = pfValue.X;

							if (pfValue.Y > maxValues.Y)
								maxValues.Y = pfValue.Y;
						}
					}
				}
			}

			// Width and height are the max minus the min; for example, X values 10 and 90 give x
			// 10 and width 80.
			pfValue = maxValues - minValues;
			return new RectangleXYF(minValues.X, minValues.Y, pfValue.X, pfValue.Y);
		}

		/// <summary>
		/// Shifts the amplitude range by 1% of its span: 100 / percent is 100. For example, with
		/// 0–50 and zoomIn true, the range becomes 0.5–50.5; with zoomIn false, it becomes
		/// -0.5–49.5.
		/// </summary>
		protected void WheelPanOnAxis(bool zoomIn, AxisPolar axis)
		{
			int sign = zoomIn ? 1 : -1;
			double percent = 1;
			double range = axis.m_dMaxAmplitude - axis.m_dMinAmplitude;
			double min = axis.m_dMinAmplitude + sign * range / (100 / percent);
			axis.SetRange(min, min + range);
		}

		/// <summary>
		/// Scales the amplitude span by 1.1, dividing it when zooming in and multiplying it when
		/// zooming out. The new range is anchored at the value found under the cursor.
		/// </summary>
		protected void WheelZoomOnAxis(bool zoomIn, AxisPolar axis, int iCoordX, int iCoordY)
		{
			double dCenterPointX = axis.m_pfCenterXY.X;
			double dCenterPointY = axis.m_pfCenterXY.Y;
			// The radius is half of the graph area diagonal. The inner radius is the percentage
			// m_innerCircleRadiusPercentage of that radius.
			double dRadius = axis.m_dblGraphAreaDiagonal / 2;
			double dInnerRadius = axis.m_innerCircleRadiusPercentage * dRadius / 100;

			double dDistance = Math.Sqrt(Math.Pow((dCenterPointX - iCoordX), 2) + Math.Pow((dCenterPointY - iCoordY), 2));

			double dZoomFactor = 1.1f; //VisibleMin / Max range multiplier

			double dInitialRange = axis.m_dMaxAmplitude - axis.m_dMinAmplitude;
			double dNewRange = zoomIn ? dInitialRange / dZoomFactor : dInitialRange * dZoomFactor;

			double iPosX, iPosY;
			double dCenterValue;

			// The last out argument of ValueFromCoord is the value under the cursor, and it
			// becomes the anchor of the new range.
			axis.ValueFromCoord(iCoordX, iCoordY, dRadius, out iPosX, out dCenterValue, false);

			double dFactor;
			object dClipCoordUpdate = ChartGlobals.SyncRoot;
			bool lockTakenNG = false;
			// SuspendCount is raised under the SyncRoot lock before SetRange and lowered the same
			// way after it, so the two steps must stay paired.
			try { System.Threading.Monitor.Enter(dClipCoordUpdate, ref lockTakenNG); ChartGlobals.SuspendCount++; }
			finally { if (lockTakenNG) { System.Threading.Monitor.Exit(dClipCoordUpdate); } }


			// dFactor is 0 at the outer radius and 1 at the inner radius. For example, a span of
			// 100 zoomed in gives 90.91; with a cursor value of 40 and a factor of 0.25, the range
			// is set to about -28.18 through 62.73.
			dFactor = (dRadius - dDistance) / (dRadius - dInnerRadius);

			axis.SetRange(dCenterValue - dNewRange * (1.0f - dFactor), dCenterValue + dNewRange * dFactor);

			dClipCoordUpdate = ChartGlobals.SyncRoot;
			lockTakenNG = false;
			try { System.Threading.Monitor.Enter(dClipCoordUpdate, ref lockTakenNG); ChartGlobals.SuspendCount--; }
			finally { if (lockTakenNG) { System.Threading.Monitor.Exit(dClipCoordUpdate); } }
		}

		internal override ZoomPanOptionsRound GetZoomPanOptions()
		{
			return this.m_zoomPanOptions;
		}

		/// <summary>
		/// The graph area is inset from the view by the margins plus the zoom padding on each side.
		/// For example, a width of 800 with margins of 10 and 10 and padding of 5 and 5 gives x 15
		/// and width 770.
		/// </summary>
		protected override void CalcMarginEffects()
		{
			base.CalcMarginEffects();

			this.m_rectGraphArea = new RectangleRD((float)(this.m_margins.Left + this.m_zoomPanOptions.m_ppZoomPadding.Left), (float)(this.m_margins.Top + this.m_zoomPanOptions.m_ppZoomPadding.Top),
				(float)(this.m_viewSize.X - this.m_margins.Right - this.m_margins.Left - this.m_zoomPanOptions.m_ppZoomPadding.Left - this.m_zoomPanOptions.m_ppZoomPadding.Right),
				(float)(this.m_viewSize.Y - this.m_margins.Bottom - this.m_margins.Top - this.m_zoomPanOptions.m_ppZoomPadding.Top - this.m_zoomPanOptions.m_ppZoomPadding.Bottom));
		}

		/// <summary>
		/// Returns empty padding when no zoom options exist yet.
		/// </summary>
		protected override Padding GetZoomPadding()
		{
			if (this.m_zoomPanOptions == null) return new Padding();
			return this.m_zoomPanOptions.m_ppZoomPadding;
		}
		#endregion

		#region Getters / collection methods

		/// <summary>
		/// Searches the precomputed screen points of the series for the one closest to the cursor,
		/// using the squared distances from DistanceCbSquareTo. A series that is not polar throws
		/// ArgumentException. With ClipInsideGraph set, only points strictly inside the graph
		/// radius qualify. If none qualify, both the point and distanceSq are NaN.
		/// </summary>
		internal override PointFloat GetClosestPointInGraph(PointFloat cursorPosition, SeriesBaseRound serie, out double distanceSq)
		{
			double minDistance = double.NaN;
			double distance = double.NaN;
			PointFloat result;
			PointFloat point = new PointFloat(float.NaN, float.NaN);

			var polarSerie = serie as SeriesBasePolar;

			if (polarSerie == null)
			{
				throw new ArgumentException("Series is not SeriesBasePolar");
			}

			int count = polarSerie.Points.Length;
			var centerPoint = this.GraphCenter;
			bool clip = serie.ClipInsideGraph;
			double radiusSquare = Math.Pow(this.m_fGraphRadius, 2);

			for (int j = 0; j < count; j++)
			{
				var point1 = polarSerie.m_PreCalculatedPF[j];

				if (clip == false || centerPoint.DistanceCbSquareTo(point1) < radiusSquare)
				{
					result = point1;
					distance = cursorPosition.DistanceCbSquareTo(result);
					if (double.IsNaN(minDistance) || distance < minDistance)
					{
						minDistance = distance;
						point = result;
					}
				}
			}
			distanceSq = minDistance;

			return point;
		}

		/// <summary>
		/// Runs the same nearest search over PointCount points, but reports the data angle and
		/// amplitude at the winning index. The strict &lt; keeps the first index on ties. If
		/// nothing qualifies, all three outputs are NaN.
		/// </summary>
		internal override void GetClosestPolarPointInGraph(PointFloat cursorPosition, SeriesBaseRound serie, out double distanceSq, out double angle, out double amplitude)
		{
			var polarSerie = serie as SeriesBasePolar;

			if (polarSerie == null)
			{
				throw new ArgumentException("Series is not SeriesBasePolar");
			}

			int count = polarSerie.PointCount;
			var centerPoint = this.GraphCenter;
			bool clip = serie.ClipInsideGraph;
			double radiusSquare = Math.Pow(this.m_fGraphRadius, 2);

			int closestIndex = -1;
			double closestDistance = Double.MaxValue;

			for (int j = 0; j < count; j++)
			{
				var point1 = polarSerie.m_PreCalculatedPF[j];

				if (clip == false || centerPoint.DistanceCbSquareTo(point1) < radiusSquare)
				{
					double distance = cursorPosition.DistanceCbSquareTo(point1);
					if (distance < closestDistance)
					{
						closestIndex = j;
						closestDistance = distance;
					}
				}
			}
			if (0 <= closestIndex)
			{
				distanceSq = closestDistance;
				angle = polarSerie.m_aPoints[closestIndex].Angle;
				amplitude = polarSerie.m_aPoints[closestIndex].Amplitude;
			}
			else
			{
				distanceSq = double.NaN;
				angle = double.NaN;
				amplitude = double.NaN;
			}
		}

		internal override IEnumerator GetDataManagerIterator()
		{
			// Iterates the line series, then the area series, then the sectors, as a single
			// sequence.
			return new ObjectAccessLists(new IList[] { this.m_listPolarLineSeries, this.m_listAreaSeriesPolar, this.m_listSectors }, false);
		}
		#endregion
		#endregion
	}
}

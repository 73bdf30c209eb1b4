/*
 * Holds and draws a point-line series whose points may arrive in any X order. It stores either
 * plain points or points with error extents, and the PointsType value chooses which of the two
 * arrays the methods read. Data enters through the Points and PointsWithErrors dependency
 * properties or through AddPoints. With a point count limit on, the active array becomes a ring of
 * limit slots whose oldest slot is m_iPointsIndexOfFirstPointInArray, and ApplyPointCountLimit
 * rewrites it into plain order whenever the limit is switched on, switched off or resized. The
 * drawing methods map stored values to pixels for one X segment at a time and keep per-segment
 * next-point indexes, so that without a limit later calls can start from newer points; Clear and
 * FreeDrawData zero those indexes. Lookups for nearest points, Y at a given X and Y ranges, as
 * well as CSV load and save, read the same arrays and counters, and most writes happen under
 * m_oDataLock.
 */
using System.Windows;
using System;
using System.Collections.Generic;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;
using System.IO;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.DataCursor;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using System.ComponentModel;

namespace Arction.Wpf.ChartingMVVM.SeriesXY
{
	/// <summary>
	/// Freeform point-line series.
	/// </summary>
	[Serializable]
	[Description("Freeform point-line series.")]
	public class FreeformPointLineSeries : PointLineSeriesBase, IPerPointColoredSeries, IDataCursor<PointDouble2D>
	{
		/// <summary>
		/// Chooses the live store: Points makes the readers use m_aPoints, ErrorPoints makes them
		/// use m_aPointsWithErrors. Both arrays survive a switch, and SetPointsTypeInternal
		/// restores the matching count.
		/// </summary>
		internal PointsType m_pointsType;
		/// <summary>
		/// Owned by this series. It is disposed in Dispose and when SetErrorBarsInternal receives a
		/// different object.
		/// </summary>
		internal ErrorBarSettings m_errorBarSettings;
		/// <summary>
		/// Mirrors PointCountLimitEnabled and is updated only after ApplyPointCountLimit has used
		/// the old value. While it is true, the active array is a ring of m_iPointCountLimit slots
		/// and the drawing methods recompute every point on each call.
		/// </summary>
		internal bool m_bPointCountLimitEnabled;
		/// <summary>
		/// Slot of the oldest point while the ring is in use; once the ring is full it is also the
		/// slot the next append overwrites. Zero means the points are stored oldest to newest from
		/// slot 0. Example with limit 5 and points p0..p6 added one at a time: the slots end as p5,
		/// p6, p2, p3, p4 and this index is 2.
		/// </summary>
		internal int m_iIndexOfFirstPointInArray;
		protected const int ciPointInitialSize = 0;
		/// <summary>
		/// Reset to zero in FreeDrawData. The suffixes 0 and 1 follow the same split as the other
		/// cache pairs: segment index 0 versus any other segment.
		/// </summary>
		[NonSerialized]
		internal int m_iGraphicsCacheFirstPointIndex0;
		[NonSerialized]
		internal int m_iGraphicsCacheFirstPointIndex1;
		/// <summary>
		/// Start index for the next CalculateDrawDataPoints call, one per segment group. After a
		/// call without a limit it becomes m_iPointCount - 1, so the next call starts on the last
		/// drawn point and the new line piece joins the old one.
		/// </summary>
		[NonSerialized]
		internal int m_iLineCacheNextPointIndex0;
		[NonSerialized]
		internal int m_iLineCacheNextPointIndex1;
		/// <summary>
		/// Start index for CalculateDrawDataPointsForPlot. That method sets it back to zero after
		/// each call unless X axis ranging is active, so markers are recomputed from the first
		/// point.
		/// </summary>
		[NonSerialized]
		internal int m_iPlotCacheNextPointIndex0;
		[NonSerialized]
		internal int m_iPlotCacheNextPointIndex1;
		/// <summary>
		/// Start index for CalculateDrawDataPointsForPlotWithErrors. It is set to m_iPointCount
		/// after each call, so without a limit the next call converts only the points added since.
		/// </summary>
		[NonSerialized]
		internal int m_iErrorCacheNextPointIndex0;
		[NonSerialized]
		internal int m_iErrorCacheNextPointIndex1;
		internal int m_iEBLastRangeSeekStartPointIndex0;
		[NonSerialized]
		internal int m_iCachedSegmentIndex;
		/// <summary>
		/// Per-point coloring target. Any value other than Off makes the plot calculation fill
		/// color indices from each point's ColorInt. It changes only through
		/// IndividualPointColoringPropertyChanged.
		/// </summary>
		internal PointColoringTarget m_eColoringSource;
		/// <summary>
		/// Line shape built from m_lineStyle by CacheForSmoothDrawingTypes; it is not serialized.
		/// </summary>
		[NonSerialized]
		internal LineShape m_cachedLineShape;
		/// <summary>
		/// Plain point storage. Its Length is capacity and may exceed m_iPointCount: AddPoints
		/// grows it with spare room, and under a limit it is a ring of limit slots. Only the
		/// counted slots hold data.
		/// </summary>
		internal SeriesPoint[] m_aPoints = new SeriesPoint[0];
		/// <summary>
		/// Storage for points with error extents, laid out by the same rules as m_aPoints.
		/// </summary>
		internal SeriesErrorPoint[] m_aPointsWithErrors = new SeriesErrorPoint[0];
		/// <summary>
		/// The default matches the PointCountLimit property default. PointCountLimitCoerce keeps
		/// the value at 1 or more, which keeps the modulo by the limit in AddPoints from dividing
		/// by zero.
		/// </summary>
		internal int m_iPointCountLimit = 100;
		/// <summary>
		/// Freeform draw-data lists. They are disposed in FreeDrawData, cleared in Clear and
		/// disposed under a limit before error points are recalculated. OnDeserialized recreates
		/// them because non-serialized fields come back null.
		/// </summary>
		[NonSerialized]
		internal List<DrawData> m_drawDataPointsForFreeForm = new List<DrawData>();
		[NonSerialized]
		internal List<DrawData> m_drawDataPointsForFreeForm2 = new List<DrawData>();
		[NonSerialized]
		internal List<DrawData> m_drawDatasSegments2 = new List<DrawData>();
		[NonSerialized]
		internal List<DrawData> m_drawDatasSegmentsErrorBars2 = new List<DrawData>();

		/// <summary>
		/// Parameterless form used by CreateInstanceCore. No owner or axes are set; only Construct
		/// runs.
		/// </summary>
		public FreeformPointLineSeries()
		{
			this.Construct();
		}

		/// <summary>
		/// The axes are stored before AttachToOwner and Construct, so those steps run with both
		/// axes already assigned.
		/// </summary>
		public FreeformPointLineSeries(Views.ViewXY.ViewXY owner, AxisX axisX, AxisY axisY)
			: base(owner)
		{
			m_axisY = axisY;
			m_axisX = axisX;
			this.AttachToOwner(owner);
			this.Construct();
		}

		/// <summary>
		/// The settings are disposed only on the managed path, but the reference is dropped on both
		/// paths before the base class disposes.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && m_errorBarSettings != null)
			{
				m_errorBarSettings.Dispose();
			}
			m_errorBarSettings = null;
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds default error bar settings and pushes them into ErrorBarsProperty.
		/// ErrorBarPropertyChanged then finds the field already holding that object and returns
		/// without replacing it.
		/// </summary>
		protected override void Construct()
		{
			base.Construct();

			CreateErrorBarSettings();

			SetCurrentValue(ErrorBarsProperty, m_errorBarSettings);
		}

		/// <summary>
		/// Gives the series a fresh settings object owned by this series; callers handle disposal
		/// of any previous one.
		/// </summary>
		void CreateErrorBarSettings( ) {
			m_errorBarSettings = new ErrorBarSettings( this );
		}

		/// <summary>
		/// Adopts the given array reference as the new store (null counts as zero points) and
		/// restarts ring order at slot 0. m_iPointCount must hold the full size before
		/// ApplyPointCountLimit runs, because that method reads it to pick the newest points to
		/// keep. m_iGraphicsCachePointCount0 remembers the plain-point count for later type
		/// switches.
		/// </summary>
		void SetPointsInternal(SeriesPoint[] oTmpPoints) {
			int iSize = oTmpPoints != null ? oTmpPoints.Length : 0;

			lock (m_oDataLock)
			{
				m_aPoints = oTmpPoints;
				m_iIndexOfFirstPointInArray = 0;

				m_iPointCount = iSize;

				// Example with limit 100 enabled and a 250-point array: ApplyPointCountLimit
				// copies slots 150..249 into a new 100-slot array, so m_iPointCount and the cached
				// count both end at 100. Without the limit all 250 points stay.
				if (m_bPointCountLimitEnabled && iSize > m_iPointCountLimit)
				{
					ApplyPointCountLimit(true);
					iSize = m_iPointCountLimit;
				}
				m_bPointsCreatedByDesignerRandomizer = false;
				// Cached graphics become invalid from the first point for both segment groups, and
				// the stats are reset so the next pass recomputes them.
				m_iGraphicsCacheFirstInvalidPointIndex0 = 0;
				m_iGraphicsCacheFirstInvalidPointIndex1 = 0;
				m_iGraphicsCachePointCount0 = iSize;
				m_iPointCount = iSize;
				m_stat.Reset();
			}
		}

		/// <summary>
		/// Only the type and the count change; neither array is touched. Example: with 40 plain
		/// points and 12 error points stored, switching to ErrorPoints sets m_iPointCount to 12,
		/// and switching back restores 40 from m_iGraphicsCachePointCount0.
		/// </summary>
		void SetPointsTypeInternal(PointsType value) {
			m_pointsType = value;
			if (value == PointsType.ErrorPoints)
			{
				m_iPointCount = m_iGraphicsCachePointCount1;
			}
			else if (value == PointsType.Points)
			{
				m_iPointCount = m_iGraphicsCachePointCount0;
			}
			m_stat.Reset();
		}

		/// <summary>
		/// Error-point counterpart of SetPointsInternal, with the same limit trimming and cache
		/// reset. The count is remembered in m_iGraphicsCachePointCount1 so SetPointsTypeInternal
		/// can restore it.
		/// </summary>
		void SetPointsWithErrorsInternal(SeriesErrorPoint[] oTmpPoints) {
			int iSize = oTmpPoints != null ? oTmpPoints.Length : 0;

			lock (m_oDataLock)
			{
				m_aPointsWithErrors = oTmpPoints;
				m_iIndexOfFirstPointInArray = 0;
				m_iPointCount = iSize;

				if (m_bPointCountLimitEnabled && iSize > m_iPointCountLimit)
				{
					ApplyPointCountLimit(true);
					iSize = m_iPointCountLimit;
				}

				m_iGraphicsCacheFirstInvalidPointIndex0 = 0;
				m_iGraphicsCacheFirstInvalidPointIndex1 = 0;
				m_bPointsCreatedByDesignerRandomizer = false;
				m_iPointCount = iSize;
				m_iGraphicsCachePointCount1 = iSize;
				m_stat.Reset();
			}
		}

		/// <summary>
		/// The old settings are disposed only when a different object arrives. A non-null value is
		/// re-owned by this series. A null value is replaced by fresh defaults, so
		/// m_errorBarSettings is not left null after this call.
		/// </summary>
		void SetErrorBarsInternal(ErrorBarSettings value) {
			if (m_errorBarSettings != null && m_errorBarSettings != value)
			{
				m_errorBarSettings.Dispose();
			}
			m_errorBarSettings = value;
			if (m_errorBarSettings != null)
			{
				m_errorBarSettings.AssignOwner(this);
			}
			else
			{
				this.CreateErrorBarSettings();
			}
		}

		/// <summary>
		/// Order matters: ApplyPointCountLimit needs the previous flag to tell a switch-off, which
		/// unrolls the ring, from a limit change, and to know whether the data is still in plain
		/// order.
		/// </summary>
		void SetPointCountLimitEnabledInternal(bool value){
			ApplyPointCountLimit( value );
			m_bPointCountLimitEnabled = value;
		}

		/// <summary>
		/// The limit is stored first because ApplyPointCountLimit sizes the new array from
		/// m_iPointCountLimit. While the limit is off, the value is only kept for later.
		/// </summary>
		void SetPointCountLimitInternal(int value){
			m_iPointCountLimit = value;
			if (m_bPointCountLimitEnabled)
			{
				ApplyPointCountLimit(m_bPointCountLimitEnabled);
			}
		}

		/// <summary>
		/// Explicit interface member that exposes the coloring target to code handling per-point
		/// colors.
		/// </summary>
		PointColoringTarget IPerPointColoredSeries.PointColoringTaget
		{
			get
			{
				return m_eColoringSource;
			}
		}

		/// <summary>
		/// Gets last point in the series.
		/// </summary>
		/// <returns>Last point in the series.</returns>
		public SeriesPoint GetLastPoint()
		{
			// Returns a default point when the series is empty. Without a wrapped ring the newest
			// point is in slot count - 1; with a wrapped ring it sits just before the oldest slot.
			// Example: limit 5, ring full, oldest index 2 gives the newest point in slot 1. Only
			// m_aPoints is read.
			var oLastPointInSeries = new SeriesPoint();

			if (m_iPointCount > 0)
			{
				if (m_iIndexOfFirstPointInArray == 0)
				{
					oLastPointInSeries.X = this.m_aPoints[m_iPointCount - 1].X;
					oLastPointInSeries.Y = this.m_aPoints[m_iPointCount - 1].Y;
				}
				else
				{
					oLastPointInSeries.X = this.m_aPoints[m_iIndexOfFirstPointInArray - 1].X;
					oLastPointInSeries.Y = this.m_aPoints[m_iIndexOfFirstPointInArray - 1].Y;
				}
			}
			return oLastPointInSeries;
		}

		/// <summary>
		/// Gets minimum and maximum X values of the series points.
		/// </summary>
		/// <param name="xMin">Minimum x value.</param>
		/// <param name="xMax">Maximum x value.</param>
		/// <returns>True if the series has points.</returns>
		public override bool GetXMinMax(out double xMin, out double xMax)
		{
			// The out values are zero and the result is false when there are no points. Slots
			// 0..count-1 are scanned in storage order, which is enough for a min/max even when the
			// ring is wrapped.
			xMin = 0;
			xMax = 0;
			if (m_iPointCount <= 0)
			{
				return false;
			}

			double tmpXMin = double.MaxValue;
			double tmpXMax = double.MinValue;
			double X;
			if (this.m_pointsType == PointsType.Points)
			{
				for (int p = 0; p < m_iPointCount; p++)
				{
					X = m_aPoints[p].X;
					// For plain points, an X equal to the data-breaking value is left out of the
					// range; the error-point loop below has no such test.
					if (DataBreaking.m_bEnabled && X == DataBreaking.m_dValue)
					{
						continue;
					}
					if (X > tmpXMax)
					{
						tmpXMax = X;
					}
					if (X < tmpXMin)
					{
						tmpXMin = X;
					}
				}
			}
			else
			{
				for (int p = 0; p < m_iPointCount; p++)
				{
					X = m_aPointsWithErrors[p].X;
					if (X > tmpXMax)
					{
						tmpXMax = X;
					}
					if (X < tmpXMin)
					{
						tmpXMin = X;
					}
				}
			}

			xMin = tmpXMin;
			xMax = tmpXMax;

			return true;
		}

		/// <summary>
		/// Rebuilds the active array when the limit is turned on, changed or turned off. With
		/// bLimit true the array ends exactly m_iPointCountLimit long, holding the newest points in
		/// order from slot 0, or is widened to that length. With bLimit false after a limit was on,
		/// the ring is unrolled into a growable array. Each path that changes data resets the
		/// oldest index to 0 and republishes arrays and counts through SetCurrentValue.
		/// </summary>
		void ApplyPointCountLimit(bool bLimit){
			lock (m_oDataLock)
			{
				// With bLimit false and the limit already off, no branch runs and the data stays
				// as it is.
				if (bLimit)
				{
					// Capacity, not point count, decides the case. An array longer than the limit
					// is shrunk into a new one, a shorter one is grown, and one of equal length is
					// left alone.
					int iPointCount = 0;
					if (m_pointsType == PointsType.Points)
					{
						iPointCount = this.m_aPoints.Length;
					}
					else
					{
						iPointCount = this.m_aPointsWithErrors.Length;
					}
					if (iPointCount > m_iPointCountLimit)
					{
						// Limit point count.
						bool bNewMemoryArea = true;
						SeriesPoint[] oTmpPoints = null;
						SeriesErrorPoint[] oTmpPointsErrors = null;
						// Allocation is tried twice with a full garbage collection in between. If
						// the second try fails, a recoverable error is reported when the owner is
						// ready, and the method returns with the arrays, count and index
						// unchanged.
						try
						{
							if (m_pointsType == PointsType.Points)
							{
								oTmpPoints = new SeriesPoint[m_iPointCountLimit];
							}
							else
							{
								oTmpPointsErrors = new SeriesErrorPoint[m_iPointCountLimit];
							}
						}
						catch (OutOfMemoryException)
						{
							System.GC.Collect();
							try
							{
								if (m_pointsType == PointsType.Points)
								{
									oTmpPoints = new SeriesPoint[m_iPointCountLimit];
								}
								else
								{
									oTmpPointsErrors = new SeriesErrorPoint[m_iPointCountLimit];
								}
							}
							catch (OutOfMemoryException e)
							{
								if (ExtensionsClass.IsReady(m_owner, false))
								{
									m_owner.SimulateMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "Failed to allocate memory when executing ApplyPointCountLimit()", e.StackTrace, false, e);
								}
								return;
							}
						}
						// Before the limit was enabled, points were stored in order, so the last
						// counted points, up to the limit, are the newest.
						if (!this.m_bPointCountLimitEnabled)
						{
							// If circular buffering has not yet been enabled copy the latest points of old data.
							int iKeepCount = Math.Min(m_iPointCount, m_iPointCountLimit);
							// Example: 250 stored points and limit 100 give iKeepCount 100, so
							// slots 150..249 move to 0..99. With only 40 points, all 40 are copied
							// and the remaining slots stay default.
							if (m_pointsType == PointsType.Points)
							{
								Array.Copy(this.m_aPoints, m_iPointCount - iKeepCount, oTmpPoints, 0, iKeepCount);
							}
							else
							{
								Array.Copy(this.m_aPointsWithErrors, m_iPointCount - iKeepCount, oTmpPointsErrors, 0, iKeepCount);
							}
						}
						else
						{
							// Circular buffering is active: transfer the latest points to the new memory area starting from the beginning.
							if (this.m_iIndexOfFirstPointInArray == 0 && m_iPointCount < iPointCount)
							{
								// All the points are in order, so we can just copy the rest of them into the array
								if (m_pointsType == PointsType.Points)
								{
									// The ring has not wrapped and is not full, so slots
									// 0..count-1 are already oldest to newest. Example: capacity
									// 100 holding 50 and a new limit of 30 moves slots 20..49 to
									// 0..29. With 20 points, all 20 are copied and slots 20..29
									// stay default.
									if (m_iPointCount > 0)
									{
										if (m_iPointCount <= m_iPointCountLimit)
										{
											Array.Copy(this.m_aPoints, 0, oTmpPoints, 0, m_iPointCount);
										}
										else
										{
											Array.Copy(this.m_aPoints, m_iPointCount - m_iPointCountLimit, oTmpPoints, 0, m_iPointCountLimit);
										}
									}
								}
								else
								{
									if (m_iPointCount > 0)
									{
										if (m_iPointCount <= m_iPointCountLimit)
										{
											Array.Copy(this.m_aPointsWithErrors, 0, oTmpPointsErrors, 0, m_iPointCount);
										}
										else
										{
											Array.Copy(this.m_aPointsWithErrors, m_iPointCount - m_iPointCountLimit, oTmpPointsErrors, 0, m_iPointCountLimit);
										}
									}
								}

							}
							else
							{
								// The array is not in order, so we need to reorder it
								// Copy newest points from the old array so that they are in order (last point in the bottom of the array)
								int iTmpPointIndex = m_iIndexOfFirstPointInArray;
								// The ring is wrapped or full: slots before the oldest index hold
								// the newest points, and slots from it onward hold older ones.
								// Example: old limit 10, full, oldest index 4, new limit 6. Slots
								// 0..3 go to new slots 2..5, then the two newest older points in
								// slots 8..9 go to new slots 0..1, giving oldest-to-newest order.
								int iTmpPointsInOldArray = 0;
								// At most m_iPointCountLimit points are taken from the newest run;
								// any beyond that are dropped as the oldest of that run.
								if (iTmpPointIndex >= m_iPointCountLimit)
								{
									iTmpPointsInOldArray = m_iPointCountLimit;
								}
								else
								{
									iTmpPointsInOldArray = iTmpPointIndex;
								}

								if (m_pointsType == PointsType.Points)
								{
									Array.Copy(this.m_aPoints, m_iIndexOfFirstPointInArray - iTmpPointsInOldArray, oTmpPoints, m_iPointCountLimit - iTmpPointsInOldArray, iTmpPointsInOldArray);
								}
								else
								{
									Array.Copy(this.m_aPointsWithErrors, m_iIndexOfFirstPointInArray - iTmpPointsInOldArray, oTmpPointsErrors, m_iPointCountLimit - iTmpPointsInOldArray, iTmpPointsInOldArray);
								}

								if (iTmpPointsInOldArray < m_iPointCountLimit)
								{
									// If we didn't have enough points, we have to fill the array up with the last ones in the old array
									int iTmpPointsNeeded = m_iPointCountLimit - iTmpPointsInOldArray;
									if (m_pointsType == PointsType.Points)
									{
										Array.Copy(this.m_aPoints, m_iPointCount - iTmpPointsNeeded, oTmpPoints, 0, iTmpPointsNeeded);
									}
									else
									{
										Array.Copy(this.m_aPointsWithErrors, m_iPointCount - iTmpPointsNeeded, oTmpPointsErrors, 0, iTmpPointsNeeded);
									}
								}
							}
						}

						// The new array is ordered from slot 0, so the oldest index is 0 and the
						// count cannot exceed the new limit.
						m_iIndexOfFirstPointInArray = 0;

						m_iPointCount = Math.Min(m_iPointCount, m_iPointCountLimit);

						if (bNewMemoryArea)
						{
							if (oTmpPoints != null)
							{
								m_aPoints = oTmpPoints;
							}
							if (oTmpPointsErrors != null)
							{
								m_aPointsWithErrors = oTmpPointsErrors;
							}
						}

						if (bNewMemoryArea)
						{
							// Publishing the new arrays raises the property callbacks. They
							// compare against the fields just set and return without running
							// SetPointsInternal again.
							SetCurrentValue(PointsProperty, m_aPoints);
							SetCurrentValue(PointsWithErrorsProperty, m_aPointsWithErrors);
						}
						SetCurrentValue(OldestPointIndexProperty, 0);
						SetCurrentValue(PointCountProperty, m_iPointCount);
						return;
					}
					else
					{
						// Growing case: the array must be widened to the limit so the ring has all
						// its slots. An array already equal to the limit matches neither branch
						// and is left as it is.
						if (iPointCount < m_iPointCountLimit)
						{
							// Points are in order if this.m_iIndexOfFirstPointInArray is 0
							// Allocate same amount of memory for the new point array enabling use of circular buffering
							if (m_iIndexOfFirstPointInArray == 0 && m_iPointCount < iPointCount)
							{
								// We only need to resize the array, since it is in order
								if (m_pointsType == PointsType.Points)
								{
									// Array.Resize keeps slots in place and pads with default
									// points. Example: capacity 50 holding 30 in order and a new
									// limit of 80 keeps slots 0..29, and later appends go to slot
									// 30.
									Array.Resize(ref this.m_aPoints, m_iPointCountLimit);
									SetCurrentValue(PointsProperty, m_aPoints);
								}
								else
								{
									Array.Resize(ref this.m_aPointsWithErrors, m_iPointCountLimit);
									SetCurrentValue(PointsWithErrorsProperty, m_aPointsWithErrors);
								}

							}
							else
							{
								// The ring is full or wrapped, so it is unrolled into a new array
								// of the limit size.
								SeriesPoint[] oTmpPoints = null;
								SeriesErrorPoint[] oTmpPointsErrors = null;
								try
								{
									if (m_pointsType == PointsType.Points)
									{
										oTmpPoints = new SeriesPoint[m_iPointCountLimit];

									}
									else
									{
										oTmpPointsErrors = new SeriesErrorPoint[m_iPointCountLimit];
									}
								}
								catch (OutOfMemoryException)
								{
									System.GC.Collect();
									try
									{
										if (m_pointsType == PointsType.Points)
										{
											oTmpPoints = new SeriesPoint[m_iPointCountLimit];

										}
										else
										{
											oTmpPointsErrors = new SeriesErrorPoint[m_iPointCountLimit];
										}
									}
									catch (OutOfMemoryException e)
									{
										if (ExtensionsClass.IsReady(m_owner, false))
										{
											m_owner.SimulateMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "Failed to allocate memory when executing ApplyPointCountLimit()", e.StackTrace, false, e);
										}
										return;
									}
								}

								// Number of points from the oldest slot to the end of the counted
								// region. Example: capacity 10, full, oldest index 3, new limit
								// 15. Slots 3..9 (7 points) go to 0..6, slots 0..2 go to 7..9, and
								// appends continue at slot 10.
								int iTmpPoints = m_iPointCount - m_iIndexOfFirstPointInArray;

								// Copy points into the new array so that the first point in the array is also the first point in the series
								if (m_pointsType == PointsType.Points)
								{
									Array.Copy(this.m_aPoints, m_iIndexOfFirstPointInArray, oTmpPoints, 0, iTmpPoints);
									Array.Copy(this.m_aPoints, 0, oTmpPoints, iTmpPoints, m_iPointCount - iTmpPoints);
									this.m_aPoints = oTmpPoints;
									SetCurrentValue(PointsProperty, m_aPoints);
								}
								else
								{
									Array.Copy(this.m_aPointsWithErrors, m_iIndexOfFirstPointInArray, oTmpPointsErrors, 0, iTmpPoints);
									Array.Copy(this.m_aPointsWithErrors, 0, oTmpPointsErrors, iTmpPoints, m_iPointCount - iTmpPoints);
									this.m_aPointsWithErrors = oTmpPointsErrors;
									SetCurrentValue(PointsWithErrorsProperty, m_aPointsWithErrors);
								}
							}
							// Set index of first point in array to zero since we rearranged the old point store.
							m_iIndexOfFirstPointInArray = 0;

							// The stored order now starts at slot 0, and bindings see the reset
							// index and the unchanged count.
							SetCurrentValue(OldestPointIndexProperty, 0);
							SetCurrentValue(PointCountProperty, m_iPointCount);
							return;

						}
					}
				}
				else if (m_bPointCountLimitEnabled)
				{
					// Point count limit was disabled. The points have to be ordered so that the latest value is
					// put into the end of the array and the oldest point is the first one in the array.
					// Since circular buffering was activated the points in the array might not be ordered.
					SeriesPoint[] oTmpPoints = null;
					// Switching the limit off unrolls the ring into an array 1.5 times the old
					// capacity, so later appends have room before AddPoints must reallocate.
					SeriesErrorPoint[] oTmpPointsWithErrors = null;
					try
					{
						if (m_pointsType == PointsType.Points)
						{
							// Integer arithmetic: capacity 100 gives 150, capacity 3 gives 4,
							// capacity 0 gives 0.
							oTmpPoints = new SeriesPoint[(m_aPoints.Length * 6) / 4];
						}
						else
						{
							oTmpPointsWithErrors = new SeriesErrorPoint[(m_aPointsWithErrors.Length * 6) / 4];
						}
					}
					catch (OutOfMemoryException)
					{
						System.GC.Collect();
						try
						{
							if (m_pointsType == PointsType.Points)
							{
								oTmpPoints = new SeriesPoint[(m_aPoints.Length * 6) / 4];
							}
							else
							{
								oTmpPointsWithErrors = new SeriesErrorPoint[(m_aPointsWithErrors.Length * 6) / 4];
							}
						}
						catch (OutOfMemoryException e)
						{
							if (ExtensionsClass.IsReady(m_owner, false))
							{
								m_owner.SimulateMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "Failed to allocate memory when executing ApplyPointCountLimit()", e.StackTrace, false, e);
							}
							return;
						}
					}

					// First copy latest points (those that were added after point count limit was exceeded). They
					// must be in order so that they go to the bottom of the new array.
					int iTmpPoints = m_iPointCount - this.m_iIndexOfFirstPointInArray;
					// Example: limit 100, ring full, oldest index 30. Slots 30..99 (70 points) go
					// to 0..69 and slots 0..29 go to 70..99, in a 150-slot array with the count
					// still 100.
					if (m_pointsType == PointsType.Points)
					{
						Array.Copy(m_aPoints, m_iIndexOfFirstPointInArray, oTmpPoints, 0, iTmpPoints);

						// Copy the oldest points from the old array to form an ordered point series
						Array.Copy(m_aPoints, 0, oTmpPoints, iTmpPoints, m_iPointCount - iTmpPoints);
						this.m_aPoints = oTmpPoints;

						SetCurrentValue(PointsProperty, m_aPoints);
						SetCurrentValue(PointCountProperty, m_iPointCount);

					}
					else
					{
						Array.Copy(m_aPointsWithErrors, m_iIndexOfFirstPointInArray, oTmpPointsWithErrors, 0, iTmpPoints);

						// Copy the oldest points from the old array to form an ordered point series
						Array.Copy(m_aPointsWithErrors, 0, oTmpPointsWithErrors, iTmpPoints, m_iPointCount - iTmpPoints);
						this.m_aPointsWithErrors = oTmpPointsWithErrors;

						SetCurrentValue(PointsWithErrorsProperty, m_aPointsWithErrors);
						SetCurrentValue(PointCountProperty, m_iPointCount);
					}
					// Storage is ordered again, so the next AddPoints without a limit appends at
					// slot m_iPointCount.
					m_iIndexOfFirstPointInArray = 0;
					SetCurrentValue(OldestPointIndexProperty, 0);
				}
			}
		}

		/// <summary>
		/// Adds two-dimensional points into the series.
		/// </summary>
		/// <param name="xValues">Points array for X values.</param>
		/// <param name="yValues">Points array for Y values.</param>
		/// <param name="invalidateChart">Invalidates chart after adding points.</param>
		/// <returns>Returns number of points in the series.</returns>
		public int AddPoints(double[] xValues, double[] yValues, bool invalidateChart)
		{
			// On a type mismatch, a warning is reported when the owner is ready and the current
			// count is returned with no data touched.
			if (this.m_pointsType != PointsType.Points)
			{
				if (ExtensionsClass.IsReady(m_owner, false))
				{
					m_owner.SimulateMessage(MessageSeverity.Warning, MessageType.DataPointTypeMismatch, this, "Invalid call of AddPoints(). Make sure that series point type matches increment parameters. Aborted.", "", false, null);
				}
				return m_iPointCount;
			}

			// Null or empty arrays add nothing and return the current count.
			if (xValues == null || xValues.Length == 0 || yValues == null || yValues.Length == 0)
			{
				return m_iPointCount;
			}

			if (xValues == null || yValues == null)
			{
				return m_iPointCount;
			}
			// Only pairs are used. With 5 X values and 3 Y values, 3 points are built and the last
			// 2 X values are ignored.
			int xLen = xValues.Length;
			int yLen = yValues.Length;
			int len = xLen;
			if (yLen < xLen)
			{
				len = yLen;
			}

			SeriesPoint[] points = null;
			try
			{
				// Allocation is retried once after a garbage collection. On a second failure, a
				// recoverable error is reported and nothing is added.
				points = new SeriesPoint[len];
			}
			catch (OutOfMemoryException)
			{
				System.GC.Collect();
				try
				{
					points = new SeriesPoint[len];
				}
				catch (OutOfMemoryException e)
				{
					if (ExtensionsClass.IsReady(m_owner, false))
					{
						m_owner.SimulateMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "Failed to allocate memory when executing AddPoints()", e.StackTrace, false, e);
					}
					return m_iPointCount;
				}
			}
			for (int pos = 0; pos < len; pos++)
			{
				points[pos].X = xValues[pos];
				points[pos].Y = yValues[pos];
			}

			// The SeriesPoint overload does the locking, limit handling and change notification.
			return this.AddPoints(points, invalidateChart);
		}

		// This is public method so do not change type of parameter.
		/// <summary>
		/// Adds two-dimensional points with error values into the series.
		/// </summary>
		/// <param name="points">Points array.</param>
		/// <param name="invalidateChart">Set value true to invalidate chart.</param>
		/// <returns>Returns number of points in the series.</returns>
		public int AddPoints(SeriesErrorPoint[] points, bool invalidateChart)
		{
			// Appends under m_oDataLock. With the limit on, the batch is written into the ring;
			// without it, the array grows to 1.5 times the needed size when it is too short.
			// Afterwards the draw-data change flags are raised, PointCount and PointsWithErrors
			// are republished, and OnChanged runs only when invalidateChart is true. The return
			// value is the count after the append, or the unchanged count on a type mismatch,
			// empty input or allocation failure.
			if (m_pointsType != PointsType.ErrorPoints)
			{
				if (ExtensionsClass.IsReady(m_owner, false))
				{
					m_owner.SimulateMessage(MessageSeverity.Warning, MessageType.DataPointTypeMismatch, this, "Invalid call of AddPoints(). Make sure that series point type matches increment parameters. Aborted.", "", false, null);
				}
				return m_iPointCount;
			}

			if (points == null || points.Length == 0)
			{
				return m_iPointCount;
			}

			lock (m_oDataLock)
			{
				if (m_bPointCountLimitEnabled)
				{
					int iNewPointsCount = points.Length;
					// Example: limit 100 and a 250-point batch. Batch items 150..249 replace the
					// whole ring in slots 0..99, and the oldest index returns to 0.
					if (m_iPointCountLimit <= iNewPointsCount)
					{
						// New points are more than point count limit, so we copy latest point_count_limit -points into
						// the values array starting from 0
						Array.Copy(points, iNewPointsCount - m_iPointCountLimit, m_aPointsWithErrors, 0, m_iPointCountLimit);
						m_iPointCount = m_iPointCountLimit;
						m_iIndexOfFirstPointInArray = 0;
					}
					else
					{
						// New points are less than point count limit.
						// If there were already points, start appending from point counter, otherwise start from 0.
						int iAppendStartIndex;
						int iAppendLength = iNewPointsCount;
						bool bCopyAsOneBlock = true;
						// Full ring: writing starts at the oldest slot, overwriting the oldest
						// points, and the oldest index moves past the written part. Example: limit
						// 5, oldest index 3, batch of 4. Slots 3..4 take items 0..1 and the index
						// becomes 0; then items 2..3 go to slots 0..1 and the index becomes 2.
						if (m_iPointCount == m_iPointCountLimit)
						{
							if (m_iPointCountLimit - m_iIndexOfFirstPointInArray < iAppendLength)
							{
								// Wrap-around
								iAppendLength = m_iPointCountLimit - m_iIndexOfFirstPointInArray;
								bCopyAsOneBlock = false;
							}
							iAppendStartIndex = m_iIndexOfFirstPointInArray;
							m_iIndexOfFirstPointInArray = (m_iIndexOfFirstPointInArray + iAppendLength) % m_iPointCountLimit;
						}
						else
						{
							// Ring not yet full: writing starts at the count. Example: limit 5, 3
							// points, batch of 4. Two slots remain, so items 0..1 go to slots 3..4
							// and the count becomes 5; items 2..3 then wrap to slots 0..1 with the
							// oldest index at 2.
							int iTmpMemoryLeft = m_iPointCountLimit - m_iPointCount;
							if (iTmpMemoryLeft < iAppendLength)
							{
								// Wrap-around
								iAppendLength = iTmpMemoryLeft;
								bCopyAsOneBlock = false;
							}
							iAppendStartIndex = m_iPointCount;
						}

						// Make sure that points array has enough memory allocated. If the point count limit was just
						// changed, the array may still have the size of the old limit, so resize it.
						if (m_aPointsWithErrors == null)
						{
							m_aPointsWithErrors = new SeriesErrorPoint[m_iPointCountLimit];
						}
						// After the limit is raised, the array may still have the old limit's
						// length, so it is widened before writing.
						if (m_aPointsWithErrors.Length < m_iPointCountLimit)
						{
							Array.Resize(ref m_aPointsWithErrors, m_iPointCountLimit);
						}

						// First copy part from new values array to old values array.
						Array.Copy(points, 0, m_aPointsWithErrors, iAppendStartIndex, iAppendLength);
						// The count is clamped so a wrapped batch cannot push it past the limit.
						m_iPointCount += iAppendLength;

						if (m_iPointCount > m_iPointCountLimit)
						{
							m_iPointCount = m_iPointCountLimit;
						}

						if (!bCopyAsOneBlock)
						{
							// Copy rest of the points to the old values array from the first one and update oldest point index.
							int iRemainingValues = iNewPointsCount - iAppendLength;
							// The wrapped remainder goes to the start of the ring, and the oldest
							// index moves by the same amount, modulo the limit.
							Array.Copy(points, iAppendLength, m_aPointsWithErrors, 0, iRemainingValues);
							m_iIndexOfFirstPointInArray = (m_iIndexOfFirstPointInArray + iRemainingValues) % m_iPointCountLimit;
						}
					}
				}
				else
				{
					if (m_aPointsWithErrors == null)
					{
						m_aPointsWithErrors = new SeriesErrorPoint[0];
					}
					// Without a limit, the array grows only when the stored count plus the batch
					// exceeds capacity.
					if (m_iPointCount + points.Length > m_aPointsWithErrors.Length)
					{
						// Gives 50% headroom: 80 stored and 40 added with capacity 100 gives 180
						// slots, of which 120 are used.
						int iNewMemoryLength = (6 * (m_iPointCount + points.Length)) / 4;
						SeriesErrorPoint[] tmp = null;
						try
						{
							tmp = new SeriesErrorPoint[iNewMemoryLength];
						}
						catch (OutOfMemoryException)
						{
							System.GC.Collect();
							try
							{
								tmp = new SeriesErrorPoint[iNewMemoryLength];
							}
							catch (OutOfMemoryException e)
							{
								if (ExtensionsClass.IsReady(m_owner, false))
								{
									m_owner.SimulateMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "Failed to allocate memory when executing AddPoints()", e.StackTrace, false, e);
								}
								return m_iPointCount;
							}
						}
						// Only the counted points are carried over; the spare slots stay default.
						Array.Copy(m_aPointsWithErrors, tmp, m_iPointCount);
						m_aPointsWithErrors = tmp;
					}
					Array.Copy(points, 0, m_aPointsWithErrors, m_iPointCount, points.Length);
					m_iPointCount += points.Length;
					m_stat.PointCount = m_iPointCount;
				}
				// Remembered so that switching PointsType back to ErrorPoints restores this count.
				m_iGraphicsCachePointCount1 = m_iPointCount;
			}

			// In sweeping scroll mode, with the scroll position past the X axis maximum, the
			// segment-0 change flag is left false. The flag for the other segments is set on every
			// call.
			bool bInvalidate_fixdrawdata = false;
			if (ExtensionsClass.IsReady(m_owner, false) && m_axisX != null)
			{
				bInvalidate_fixdrawdata = m_axisX.m_enumScrollMode == XAxisScrollMode.Sweeping && m_axisX.m_dScrollPos > m_axisX.m_dMaximum;
			}
			m_aHasPointsChangedSinceLastDrawdataUpdate[0] = !bInvalidate_fixdrawdata;
			m_aHasPointsChangedSinceLastDrawdataUpdate[1] = true;

			m_bFreeformSeriesInvalidateFixNeeded = true;

			// If the array was reallocated, the property callback sees the same reference as the
			// field and returns early, so the new data is not processed a second time.
			this.SetValue(PointCountProperty, m_iPointCount);
			this.SetValue(PointsWithErrorsProperty, m_aPointsWithErrors);

			if (invalidateChart)
			{
				this.OnChanged(this, this, 0u, "");
			}

			return m_iPointCount;
		}

		// This is public method so do not change type of parameter.
		/// <summary>
		/// Adds two-dimensional points into the series.
		/// </summary>
		/// <param name="points">Points array.</param>
		/// <param name="invalidateChart">Set value true to invalidate chart.</param>
		/// <returns>Returns number of points in the series.</returns>
		public int AddPoints(SeriesPoint[] points, bool invalidateChart)
		{
			// Plain-point twin of the error-point overload, with the same ring and growth rules. A
			// null array returns at once. An empty array copies nothing but still raises the
			// change flags and, when asked, OnChanged.
			if (this.m_pointsType != PointsType.Points)
			{
				if (ExtensionsClass.IsReady(m_owner, false))
				{
					m_owner.SimulateMessage(MessageSeverity.Warning, MessageType.DataPointTypeMismatch, this, "Invalid call of AddPoints(). Make sure that series point type matches increment parameters. Aborted.", "", false, null);
				}
				return m_iPointCount;
			}

			if (points == null)
			{
				return m_iPointCount;
			}

			lock (m_oDataLock)
			{
				if (m_bPointCountLimitEnabled)
				{
					int iNewPointsCount = points.Length;
					// A batch at least as long as the limit replaces the ring from slot 0 with its
					// last m_iPointCountLimit items.
					if (m_iPointCountLimit <= iNewPointsCount)
					{
						// New points are more than point count limit, so we copy latest point_count_limit -points into
						// the values array starting from 0
						Array.Copy(points, iNewPointsCount - m_iPointCountLimit, m_aPoints, 0, m_iPointCountLimit);
						m_iPointCount = m_iPointCountLimit;
						m_iIndexOfFirstPointInArray = 0;
					}
					else
					{
						// New points are less than point count limit.
						// If there were already points, start appending from point counter, otherwise start from 0.
						int iAppendStartIndex;
						int iAppendLength = iNewPointsCount;
						bool bCopyAsOneBlock = true;
						// Full ring, using the same arithmetic as the error-point overload.
						// Example: limit 4, oldest index 1, batch of 2. Slots 1..2 receive the
						// batch, the index becomes 3, and no wrap occurs.
						if (m_iPointCount == m_iPointCountLimit)
						{
							if (m_iPointCountLimit - m_iIndexOfFirstPointInArray < iAppendLength)
							{
								// Wrap-around
								iAppendLength = m_iPointCountLimit - m_iIndexOfFirstPointInArray;
								bCopyAsOneBlock = false;
							}
							iAppendStartIndex = m_iIndexOfFirstPointInArray;
							m_iIndexOfFirstPointInArray = (m_iIndexOfFirstPointInArray + iAppendLength) % m_iPointCountLimit;
						}
						else
						{
							// Space left before the ring fills; a longer batch spills over to slot
							// 0.
							int iTmpMemoryLeft = m_iPointCountLimit - m_iPointCount;
							if (iTmpMemoryLeft < iAppendLength)
							{
								// Wrap-around
								iAppendLength = iTmpMemoryLeft;
								bCopyAsOneBlock = false;
							}
							iAppendStartIndex = m_iPointCount;
						}

						// Make sure that points array has enough memory allocated. If the point count limit was just
						// changed, the array may still have the size of the old limit, so resize it.
						if (m_aPoints == null)
						{
							m_aPoints = new SeriesPoint[m_iPointCountLimit];
						}
						// Widened after a raised limit, because the ring may still be sized for
						// the old one.
						if (m_aPoints.Length < m_iPointCountLimit)
						{
							Array.Resize(ref m_aPoints, m_iPointCountLimit);
						}

						// First copy part from new values array to old values array.
						Array.Copy(points, 0, m_aPoints, iAppendStartIndex, iAppendLength);
						m_iPointCount += iAppendLength;
						if (m_iPointCount > m_iPointCountLimit)
						{
							m_iPointCount = m_iPointCountLimit;
						}

						// The part that did not fit before the ring's end is written from slot 0.
						if (!bCopyAsOneBlock)
						{
							// Copy rest of the points to the old values array from the first one and update oldest point index.
							int iRemainingValues = iNewPointsCount - iAppendLength;
							Array.Copy(points, iAppendLength, m_aPoints, 0, iRemainingValues);
							m_iIndexOfFirstPointInArray = (m_iIndexOfFirstPointInArray + iRemainingValues) % m_iPointCountLimit;
						}
					}
				}
				else
				{
					// Without a limit the array acts as a growable list: capacity is at least the
					// count, and slots beyond m_iPointCount are spare.
					if (m_iPointCount + points.Length > m_aPoints.Length)
					{
						// We don't have enough allocated memory for appending new points in the points list.
						// We allocate 50% extra memory just in case when we need it in the future.
						int iNewMemoryLength = (6 * (m_iPointCount + points.Length)) / 4;
						// Same 1.5 growth as the error-point path. Example: 10 stored and 6 added
						// into capacity 10 gives (6 * 16) / 4 = 24 slots.
						SeriesPoint[] tmp = null;
						try
						{
							tmp = new SeriesPoint[iNewMemoryLength];
						}
						catch (OutOfMemoryException)
						{
							System.GC.Collect();
							try
							{
								tmp = new SeriesPoint[iNewMemoryLength];
							}
							catch (OutOfMemoryException e)
							{
								if (ExtensionsClass.IsReady(m_owner, false))
								{
									m_owner.SimulateMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "Failed to allocate memory when executing AddPoints()", e.StackTrace, false, e);
								}
								return m_iPointCount;
							}
						}
						// Only the counted points are copied into the larger array.
						Array.Copy(m_aPoints, tmp, m_iPointCount);
						m_aPoints = tmp;
					}
					Array.Copy(points, 0, m_aPoints, m_iPointCount, points.Length);
					m_iPointCount += points.Length;
					m_stat.PointCount = m_iPointCount;
				}
				// Remembered so that switching PointsType back to Points restores this count.
				m_iGraphicsCachePointCount0 = m_iPointCount;
			}

			bool bInvalidate_fixdrawdata = false;
			if (ExtensionsClass.IsReady(m_owner, false) && m_axisX != null)
			{
				bInvalidate_fixdrawdata = m_axisX.m_enumScrollMode == XAxisScrollMode.Sweeping && m_axisX.m_dScrollPos > m_axisX.m_dMaximum;
			}
			m_aHasPointsChangedSinceLastDrawdataUpdate[0] = !bInvalidate_fixdrawdata;
			m_aHasPointsChangedSinceLastDrawdataUpdate[1] = true;

			m_bFreeformSeriesInvalidateFixNeeded = true;

			this.SetValue(PointCountProperty, m_iPointCount);
			this.SetValue(PointsProperty, m_aPoints);

			if (invalidateChart)
			{
				this.OnChanged(this, this, 0u, "");
			}

			return m_iPointCount;
		}

		/// <summary>
		/// Recomputes the X and Y extents of all stored points and marks them all as visible, then
		/// defers to the base class. Points are walked in age order, slot (oldest index + i) modulo
		/// capacity. Example: capacity 5, oldest index 2 visits slots 2, 3, 4, 0, 1. With no
		/// points, only the counts are set and the stats stay as Reset left them.
		/// </summary>
		public override void InvalidateData()
		{
			m_stat.Reset();
			m_stat.PointCount = m_iPointCount;
			m_stat.VisiblePointCount = m_iPointCount;
			// Capacity of the active array serves as the ring length for the modulo walk.
			var len = m_aPoints.Length;
			if (m_pointsType == PointsType.ErrorPoints)
			{
				len = m_aPointsWithErrors.Length;
			}
			if (m_iPointCount > 0)
			{
				if (this.m_pointsType == PointsType.Points)
				{
					SeriesPoint p;
					double yMin = double.MaxValue;
					double yMax = double.MinValue;
					double xMin = double.MaxValue;
					double xMax = double.MinValue;

					for (int i = 0; i < m_iPointCount; i++)
					{
						p = m_aPoints[(m_iIndexOfFirstPointInArray + i) % len];
						if (p.X > xMax)
						{
							xMax = p.X;
						}
						if (p.X < xMin)
						{
							xMin = p.X;
						}
						if (p.Y > yMax)
						{
							yMax = p.Y;
						}
						if (p.Y < yMin)
						{
							yMin = p.Y;
						}
					}
					m_stat.XMin = xMin;
					m_stat.XMax = xMax;
					m_stat.VisibleXMax = xMax;
					m_stat.VisibleXMin = xMin;
					m_stat.VisibleYMax = yMax;
					m_stat.VisibleYMin = yMin;


					m_stat.StatDataValid = true;
				}
				else
				{
					SeriesErrorPoint p;
					double yMin = double.MaxValue;
					double yMax = double.MinValue;
					double xMin = double.MaxValue;
					double xMax = double.MinValue;

					for (int i = 0; i < m_iPointCount; i++)
					{
						p = m_aPointsWithErrors[(m_iIndexOfFirstPointInArray + i) % len];
						if (p.X > xMax)
						{
							xMax = p.X;
						}
						if (p.X < xMin)
						{
							xMin = p.X;
						}
						if (p.Y > yMax)
						{
							yMax = p.Y;
						}
						if (p.Y < yMin)
						{
							yMin = p.Y;
						}
					}
					m_stat.XMin = xMin;
					m_stat.XMax = xMax;
					m_stat.VisibleXMax = xMax;
					m_stat.VisibleXMin = xMin;
					m_stat.VisibleYMax = yMax;
					m_stat.VisibleYMin = yMin;

					m_stat.StatDataValid = true;
				}
			}
			base.InvalidateData();
		}

		//
		// Data and property access methods and coordinate conversion methods
		//
		/// <summary>
		/// Returns all x (time) values in an array.
		/// </summary>
		/// <returns>A double array containing all x (time) values in the series.</returns>
		public double[] GetXValues()
		{
			// Copies X from slots 0..count-1 of m_aPoints in storage order; with a wrapped ring,
			// the oldest value is not first. Holding the lock keeps the count and the array
			// consistent during the copy.
			lock (m_oDataLock)
			{
				double[] pts = new Double[m_iPointCount];
				for (int i = 0; i < m_iPointCount; i++)
				{
					pts[i] = m_aPoints[i].X;
				}
				return pts;
			}
		}

		/// <summary>
		/// Returns all y (value) values in an array.
		/// </summary>
		/// <returns>A double array containing all y (value) values in the series.</returns>
		public double[] GetYValues()
		{
			// Y counterpart of GetXValues, with the same storage order.
			lock (m_oDataLock)
			{
				double[] pts = new Double[m_iPointCount];
				for (int i = 0; i < m_iPointCount; i++)
				{
					pts[i] = m_aPoints[i].Y;
				}
				return pts;
			}
		}

		/// <summary>
		/// Sets the x value of the specified index.
		/// </summary>
		/// <param name = "index">The index in the point store.</param>
		/// <param name = "xValue">The x value.</param>
		public void SetXValue(int index, double xValue)
		{
			// The index is a storage slot, not an age position. Out-of-range indexes are ignored
			// without a message, and the range check happens before the lock is taken.
			if (index < m_iPointCount && index >= 0)
			{
				lock (m_oDataLock)
				{
					if (m_pointsType == PointsType.Points)
						m_aPoints[index].X = xValue;
					else
						m_aPointsWithErrors[index].X = xValue;
				}
			}
		}

		/// <summary>
		/// Sets the y value of the specified index.
		/// </summary>
		/// <param name = "index">The index in the point store.</param>
		/// <param name = "yValue">The y value.</param>
		public void SetYValue(int index, double yValue)
		{
			// Y counterpart of SetXValue, with the same slot and range rules.
			if (index < m_iPointCount && index >= 0)
			{
				lock (m_oDataLock)
				{
					if (m_pointsType == PointsType.Points)
						m_aPoints[index].Y = yValue;
					else
						m_aPointsWithErrors[index].Y = yValue;
				}
			}
		}

		/// <summary>
		/// Removes all the data points from the series.
		/// </summary>
		public override void Clear()
		{
			// base.Clear runs first. With a limit, a fresh ring of limit slots is allocated so
			// appends start at slot 0; without one, a zero-length array is used and AddPoints
			// grows it on demand. Only the array of the current PointsType is replaced; the other
			// keeps its data. All cache indexes and draw data are then reset and OnChanged is
			// raised.
			base.Clear();

			lock (m_oDataLock)
			{
				// Circular buffer activated? If so we can reset the size of the memory block.
				if (m_bPointCountLimitEnabled)
				{
					if (this.m_pointsType == PointsType.Points)
					{
						m_aPoints = new SeriesPoint[m_iPointCountLimit];
					}
					else
					{
						m_aPointsWithErrors = new SeriesErrorPoint[m_iPointCountLimit];
					}
					m_iIndexOfFirstPointInArray = 0;
					SetCurrentValue(OldestPointIndexProperty, 0);
				}
				else
				{
					if (this.m_pointsType == PointsType.Points)
					{
						m_aPoints = new SeriesPoint[0];
					}
					else
					{
						m_aPointsWithErrors = new SeriesErrorPoint[0];
					}
				}
				m_iPointCount = 0;
			}

			// Both properties are republished; their callbacks see the fields' own references and
			// return early.
			SetCurrentValue(PointsProperty, m_aPoints);

			SetCurrentValue(PointsWithErrorsProperty, m_aPointsWithErrors);

			// Both segment groups must rebuild their draw data.
			m_aHasPointsChangedSinceLastDrawdataUpdate[0] = true;
			m_aHasPointsChangedSinceLastDrawdataUpdate[1] = true;

			// Reset graphics cache.
			m_iGraphicsCacheFirstInvalidPointIndex0 = 0;
			// With every next-point index at zero, the drawing calls start again from the first
			// point.
			m_iGraphicsCacheFirstInvalidPointIndex1 = 0;
			m_iGraphicsCacheDrawnPointCount0 = 0;
			m_iGraphicsCacheDrawnPointCount1 = 0;
			m_iLineCacheNextPointIndex0 = 0;
			m_iLineCacheNextPointIndex1 = 0;
			m_iPlotCacheNextPointIndex0 = 0;
			m_iPlotCacheNextPointIndex1 = 0;
			m_iErrorCacheNextPointIndex0 = 0;
			m_iErrorCacheNextPointIndex1 = 0;

			// Free DrawData objects.
			this.FreeDrawData(false);

			// Segment draw data is disposed and the segment caches are cleared before the freeform
			// lists are emptied.
			ExtensionsClass.DisposeItems<SegmentDrawData>(m_drawDatasSegments);
			m_drawDatasSegmentsCache.Clear();

			ExtensionsClass.DisposeItems<SegmentDrawData>(m_drawDatasSegmentsErrorBars);
			m_drawDatasSegmentsErrorBarsCache.Clear();

			if (m_drawDataPointsForFreeForm != null)
			{
				m_drawDataPointsForFreeForm.Clear();
			}
			if (m_drawDataPointsForFreeForm2 != null)
			{
				m_drawDataPointsForFreeForm2.Clear();
			}
			if (m_drawDatasSegments2 != null)
			{
				m_drawDatasSegments2.Clear();
			}
			if (m_drawDatasSegmentsErrorBars2 != null)
			{
				m_drawDatasSegmentsErrorBars2.Clear();
			}

			// Extremes are reset to sentinels so the next drawing pass can narrow them.
			m_stat.XMax = double.MinValue;
			m_stat.XMin = double.MaxValue;

			this.OnChanged(this, this, 0u, "");
		}

		//
		// ------------------------ Methods for calculating coordinates and values from each other ---------------------
		//

		/// <summary>
		/// Solves a nearest data point by screen coordinates in the series. XY view.
		/// </summary>
		/// <param name="xCoordinate">X coordinate of the mouse cursor.</param>
		/// <param name="yCoordinate">Y coordinate of the mouse cursor.</param>
		/// <param name="nearestPointXValue">Data value of the nearest point.</param>
		/// <param name="nearestPointYValue">Data value of the nearest point.</param>
		/// <param name="nearestIndex">Index of the nearest point.</param>
		/// <returns>True if nearest data point was found.</returns>
		public bool SolveNearestDataPointByCoord(int xCoordinate, int yCoordinate, out double nearestPointXValue, out double nearestPointYValue, out int nearestIndex)
		{
			// Public entry point: DPI scaling is applied and the interpolating search is used
			// instead of exact points only.
			return SolveNearestDataPointByCoordInternal(xCoordinate, yCoordinate, out nearestPointXValue, out nearestPointYValue, out nearestIndex, true, false);
		}

		/// <summary>
		/// Converts the pixel position to axis values and returns false when an axis or the owner
		/// is missing or either conversion fails. With exactPointsOnly, useDataBreaking is passed
		/// as false, which sends a search on linear axes into the segment walk. Otherwise
		/// SolveNearestDataPointCore decides.
		/// </summary>
		internal bool SolveNearestDataPointByCoordInternal(int xCoordinate, int yCoordinate, out double nearestPointXValue, out double nearestPointYValue, out int nearestIndex, bool applyDpi, bool exactPointsOnly)
		{
			nearestIndex = -1;
			nearestPointXValue = 0;
			nearestPointYValue = 0;
			if (m_axisX == null || m_axisY == null)
			{
				return false;
			}

			if (m_owner == null)
			{
				return false;
			}
			double xValue = 0d;
			bool xValueValid = m_axisX.CoordToValue(xCoordinate, out xValue, false, applyDpi);

			double yValue = 0d;
			bool yValueValid = m_axisY.CoordToValue(yCoordinate, out yValue, applyDpi);
			if (!xValueValid || !yValueValid)
			{
				return false;
			}
			if (exactPointsOnly)
			{
				return SolveNearestDataPointByValueInternal(xValue, yValue, out nearestPointXValue, out nearestPointYValue, out nearestIndex, m_pointsType, m_aPoints, m_aPointsWithErrors, !exactPointsOnly, null);
			}
			else
			{
				return SolveNearestDataPointCore(xValue, yValue, out nearestPointXValue, out nearestPointYValue, out nearestIndex, m_pointsType, m_aPoints, m_aPointsWithErrors);
			}
		}

		/// <summary>
		/// Solves a nearest data point by point values in the series.
		/// </summary>
		/// <param name="xValue">X value.</param>
		/// <param name="yValue">Y value.</param>
		/// <param name="nearestPointXValue">Data value of the nearest point.</param>
		/// <param name="nearestPointYValue">Data value of the nearest point.</param>
		/// <param name="nearestIndex">Index of the nearest point.</param>
		/// <returns>True if nearest data point was found.</returns>
		public bool SolveNearestDataPointByValue(double xValue, double yValue, out double nearestPointXValue, out double nearestPointYValue, out int nearestIndex)
		{
			// Skips the pixel conversion and hands the value pair directly to
			// SolveNearestDataPointCore with the live arrays.
			return SolveNearestDataPointCore(xValue, yValue, out nearestPointXValue, out nearestPointYValue, out nearestIndex, m_pointsType, m_aPoints, m_aPointsWithErrors);
		}

		/// <summary>
		/// Finds the point or line position nearest to (iValue, iValue2), reading slots
		/// 0..m_iPointCount-1 of the given arrays. With linear axes and either no data breaking or
		/// a coordinate list, it walks consecutive segments whose X span contains iValue and
		/// returns the interpolated position on the segment closest in Y, with the nearer
		/// endpoint's index. With linear axes, data breaking and no list, or with any non-linear
		/// axis, it compares screen-scaled distances to every point. False when nothing qualifies.
		/// </summary>
		internal bool SolveNearestDataPointByValueInternal(double iValue, double iValue2, out double nearestPointXValue, out double nearestPointYValue, out int nearestIndex, PointsType pointsType, SeriesPoint[] aPoints, SeriesErrorPoint[] aPointsWithErrors, bool useDataBreaking, List<PointInt> coordinates = null)
		{
			nearestIndex = -1;
			nearestPointXValue = 0d;
			nearestPointYValue = 0d;
			var iPointCount = m_iPointCount;

			if (m_axisX == null || m_axisY == null || m_owner == null || m_owner.m_viewXY == null)
			{
				return false;
			}
			if (m_axisX.m_scaleType == ScaleType.Linear && m_axisY.m_scaleType == ScaleType.Linear)
			{
				double distance;
				double minDistance = double.MaxValue;
				double minDistCalculatedByX = double.MaxValue;
				if (!useDataBreaking || coordinates != null)
				{
					for (int i = 0; i < iPointCount - 1; i++)
					{
						double X1;
						double X2;
						if (pointsType == PointsType.Points)
						{
							X1 = aPoints[i].X;
							X2 = aPoints[i + 1].X;
						}
						else
						{
							X1 = aPointsWithErrors[i].X;
							X2 = aPointsWithErrors[i + 1].X;
						}

						if (ChartTools.IsInvalidDouble(X1) || ChartTools.IsInvalidDouble(X2))
						{
							continue;
						}

						// The span test accepts either direction, because freeform X values may
						// decrease from one point to the next.
						if (((X1 <= iValue) && (iValue <= X2)) || ((X2 <= iValue) && (iValue <= X1)))
						{
							double Y1;
							double Y2;
							if (pointsType == PointsType.Points)
							{
								Y1 = aPoints[i].Y;
								Y2 = aPoints[i + 1].Y;
							}
							else
							{
								Y1 = aPointsWithErrors[i].Y;
								Y2 = aPointsWithErrors[i + 1].Y;
							}

							if (ChartTools.IsInvalidDouble(Y1) || ChartTools.IsInvalidDouble(Y2))
							{
								continue;
							}

							double yCalculated = 0.0d;
							double tmpY = Y1;
							if (Y2 != Y1)
							{
								// Trend line between point 1 and 2: Y = A * X + B , A = (Y2-Y1) / (X2-X1),  B = Y1 - X1 * A
								tmpY = tmpY + ((iValue - X1) / ((X2 - X1) / (Y2 - Y1)));
								yCalculated = iValue2 - tmpY;
							}
							else
							{
								yCalculated = iValue2 - Y1;
							}

							// Squared vertical distance. Only a strictly smaller value replaces
							// the current best, so the first of several equal segments wins.
							yCalculated = yCalculated * yCalculated;

							if (yCalculated < minDistance)
							{
								minDistance = yCalculated;
								nearestPointXValue = iValue;
								nearestPointYValue = tmpY;
								// The index goes to the segment end nearer in X; equal distances
								// pick the second end, i + 1.
								if ((X1 - iValue) * (X1 - iValue) < (X2 - iValue) * (X2 - iValue))
								{
									nearestIndex = i;
								}
								else
								{
									nearestIndex = i + 1;
								}
							}

							// Without data breaking, every matching segment adds its interpolated
							// pixel. With data breaking, only endpoint pixels are added: the list
							// is cleared whenever a strictly nearer X distance appears, and tied
							// endpoints are appended, so it ends holding all endpoints at the
							// minimum X distance.
							if (coordinates != null)
							{
								if (!useDataBreaking)
								{
									coordinates.Add(new PointInt(m_axisX.ValueToScreenCoord(iValue, false, null), m_axisY.ValueToScreenCoord(tmpY)));
								}
								else
								{
									double tmpDistX1 = (X1 - iValue) * (X1 - iValue);
									double tmpDistX2 = (X2 - iValue) * (X2 - iValue);

									if (tmpDistX1 < tmpDistX2)
									{
										if (tmpDistX1 <= minDistCalculatedByX)
										{
											if (tmpDistX1 < minDistCalculatedByX)
											{
												minDistCalculatedByX = tmpDistX1;
												coordinates.Clear();
											}
											coordinates.Add(new PointInt(m_axisX.ValueToScreenCoord(X1, false, null), m_axisY.ValueToScreenCoord(Y1)));
										}
									}
									else if (tmpDistX2 < tmpDistX1)
									{
										if (tmpDistX2 <= minDistCalculatedByX)
										{
											if (tmpDistX2 < minDistCalculatedByX)
											{
												minDistCalculatedByX = tmpDistX2;
												coordinates.Clear();
											}
											coordinates.Add(new PointInt(m_axisX.ValueToScreenCoord(X2, false, null), m_axisY.ValueToScreenCoord(Y2)));
										}
									}
									else
									{
										if (tmpDistX1 <= minDistCalculatedByX)
										{
											if (tmpDistX1 < minDistCalculatedByX)
											{
												minDistCalculatedByX = tmpDistX1;
												coordinates.Clear();
											}
											if (X1 == X2 && Y1 == Y2)
											{
												coordinates.Add(new PointInt(m_axisX.ValueToScreenCoord(X1, false, null), m_axisY.ValueToScreenCoord(Y1)));
											}
											else
											{
												coordinates.Add(new PointInt(m_axisX.ValueToScreenCoord(X1, false, null), m_axisY.ValueToScreenCoord(Y1)));
												coordinates.Add(new PointInt(m_axisX.ValueToScreenCoord(X2, false, null), m_axisY.ValueToScreenCoord(Y2)));
											}
										}
									}
								}
							}
						}
					}
					// Returns the interpolated X and Y rather than the stored point's values. With
					// no matching segment, the method falls through to the end and returns false.
					if (nearestIndex >= 0)
					{
						return true;
					}
				}
				else
				{
					// Take data breaking into consideration

					double pointX;
					double pointY;
					// Pixels per X unit across the view width minus the margins. Example: width
					// 1000, margins 50 and 50, axis 0..90 gives 10 pixels per unit. yDiv does the
					// same for the Y segment height, so distances compare in screen space.
					double xDiv = (double)(m_owner.m_uViewWidth - m_owner.m_viewXY.m_margins.Left - m_owner.m_viewXY.m_margins.Right) / (m_axisX.m_dMaximum - m_axisX.m_dMinimum);
					float graphSegmentTop;
					float graphSegmentHeight;
					m_axisY.GetGraphSegmentTopAndHeight(out graphSegmentTop, out graphSegmentHeight);
					double yDiv = graphSegmentHeight / (m_axisY.m_dMaximum - m_axisY.m_dMinimum);

					// Squared scaled distance to each point; the first strict minimum is kept.
					for (int i = 0; i < iPointCount; i++)
					{
						if (pointsType == PointsType.Points)
						{
							pointX = (aPoints[i].X - iValue) * xDiv;
							pointY = (aPoints[i].Y - iValue2) * yDiv;
						}
						else
						{
							pointX = (aPointsWithErrors[i].X - iValue) * xDiv;
							pointY = (aPointsWithErrors[i].Y - iValue2) * yDiv;
						}

						distance = pointX * pointX + pointY * pointY;

						if (distance < minDistance)
						{
							minDistance = distance;
							nearestIndex = i;
						}
					}
				}
			}
			else
			{
				// If current axis is not X-Y linear, find the nearest point by screen coordinates.

				float iCoordinateX = m_axisX.ValueToCoord(iValue, true);
				// For non-linear axes, the target and every point go through the axes' coordinate
				// conversion, and the nearest point is chosen by squared pixel distance.
				float iCoordinateY = m_axisY.ValueToScreenCoord(iValue2);

				float valueX;
				float distance;
				float nearestCoordX = float.MaxValue;
				float distToValueX;
				float distToValueY = 0;
				float valueY = 0;
				for (int i = 0; i < iPointCount; i++)
				{
					if (pointsType == PointsType.Points)
					{
						valueX = m_axisX.ValueToCoord(aPoints[i].X, true);
						valueY = m_axisY.ValueToScreenCoord(aPoints[i].Y);
					}
					else
					{
						valueX = m_axisX.ValueToCoord(aPointsWithErrors[i].X, true);
						valueY = m_axisY.ValueToScreenCoord(aPointsWithErrors[i].Y);
					}

					distToValueX = valueX - iCoordinateX;
					distToValueY = valueY - iCoordinateY;
					distance = distToValueX * distToValueX + distToValueY * distToValueY;

					if (distance < nearestCoordX)
					{
						nearestCoordX = distance;
						nearestIndex = i;
					}
				}
			}
			// For the point-distance searches, the outputs become the stored values of the chosen
			// slot.
			if (nearestIndex >= 0)
			{
				if (pointsType == PointsType.Points)
				{
					nearestPointXValue = aPoints[nearestIndex].X;
					nearestPointYValue = aPoints[nearestIndex].Y;
				}
				else
				{
					nearestPointXValue = aPointsWithErrors[nearestIndex].X;
					nearestPointYValue = aPointsWithErrors[nearestIndex].Y;
				}
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Solves Y coordinate(s) for specific X coordinate in the line series. Method works only for line series.
		/// </summary>
		/// <param name="x">X coordinate.</param>
		/// <param name="useDIP">Use DIPs when solving</param>
		/// <returns>All results. Results are coordinates of the line series.</returns>
		public IList<LineSeriesCoordinateSolveResult> SolveYCoordsAtXCoord(float x, bool useDIP = false)
		{
			// Finds where a vertical screen line at x meets the series. Stored points are
			// converted to pixels in storage order and each consecutive pair is examined. A pair
			// whose pixel X values strictly straddle x gives a result spanning both Y pixels;
			// points lying exactly on x also give a result, with a run of equal-X points merged
			// into one. Data-breaking and scale-break tests can set output for a pair, which
			// suppresses both kinds of result. An invalid x, missing axes or no points give an
			// empty list.
			IList<LineSeriesCoordinateSolveResult> results = new List<LineSeriesCoordinateSolveResult>();

			LineSeriesCoordinateSolveResult result = new LineSeriesCoordinateSolveResult();
			result.SolveStatus = LineSeriesSolveStatus.NoPointsFound;

			if (ChartTools.IsInvalidFloat(x))
			{
				m_owner.SimulateMessage(MessageSeverity.Warning, MessageType.RequirementsNotMet, this, "SolveYCoordsAtXCoord call failed: Parameter is not valid floating point number.", "", false, null);
				return results;
			}

			if (m_owner == null)
			{
				return results;
			}

			if (m_axisX == null || m_axisY == null)
			{
				m_owner.SimulateMessage(MessageSeverity.Warning, MessageType.NullReference, this, "SolveYCoordsAtXCoord call failed: m_axisX or m_axisY is not assigned.", "", false, null);
				return results;
			}

			if (m_iPointCount < 1)
			{
				// No points in the series.
				m_owner.SimulateMessage(MessageSeverity.Information, MessageType.RequirementsNotMet, this, "SolveYCoordsAtXCoord call failed: No points in the series.", "", false, null);
				return results;
			}

			// When useDIP is set, x arrives in device-independent units and is converted to pixels
			// first.
			if (useDIP)
			{
				x = DpiHelper.DipToPx(x, true);
			}

			// When x falls inside an X scale break, results are produced only if the series is
			// continuous over breaks or the data-breaking value lies strictly inside that break.
			if (m_axisX.HasScaleBreaks())
			{
				double valueAtXCoord = m_axisX.CoordToValueIncludingScaleBreaks((int)x);
				ScaleBreak tmpBreak = m_axisX.GetScaleBreakAt(valueAtXCoord);
				bool isOutSideScaleBreak = true;
				if (tmpBreak != null)
				{
					isOutSideScaleBreak = tmpBreak.m_dBegin < m_dataBreaking.m_dValue && m_dataBreaking.m_dValue < tmpBreak.m_dEnd;
				}
				if (tmpBreak != null && !isOutSideScaleBreak)
				{
					if (this.m_bContinuousOverScaleBreak == false)
					{
						return results;
					}
				}
			}

			// Calculates pixel coordinates of points and stores them to temporal local PointFloat
			// array for easier calculations
			PointFloat[] tmpPointsFloat = null;
			// The pixel array is built from storage slots 0..m_iPointCount-1; spare capacity is
			// not converted.
			int iPointIndex = 0;

			if (m_aPoints.Length != 0 && this.m_pointsType == PointsType.Points)
			{
				tmpPointsFloat = new PointFloat[m_iPointCount];
				// Fill up array with points.
				foreach (SeriesPoint point in m_aPoints)
				{
					if (iPointIndex >= m_iPointCount)
					{
						break;
					}
					float coordX = m_axisX.ValueToCoord(point.X, false);
					float coordY = m_axisY.ValueToCoord(point.Y, false);
					PointFloat coordPoint = new PointFloat(coordX, coordY);

					tmpPointsFloat[iPointIndex] = coordPoint;
					iPointIndex++;
				}
			}
			else if (m_aPointsWithErrors.Length != 0 && this.m_pointsType == PointsType.ErrorPoints)
			{
				tmpPointsFloat = new PointFloat[m_iPointCount];
				// Fill up array with points.
				foreach (SeriesErrorPoint point in m_aPointsWithErrors)
				{
					if (iPointIndex >= m_iPointCount)
					{
						break;
					}
					float coordX = m_axisX.ValueToCoord(point.X, false);
					float coordY = m_axisY.ValueToCoord(point.Y, false);
					PointFloat coordPoint = new PointFloat(coordX, coordY);

					tmpPointsFloat[iPointIndex] = coordPoint;
					iPointIndex++;
				}
			}

			float valueOfX = 0;
			int resultPointCount = 0;
			bool yValueAvailable = false;
			bool continueToInspect = false;
			bool output = false;
			int pointsInSameLocation = 0;
			PointFloat point;
			bool isPrevPointBrokenHorizontally = false, isPointBrokenHorizontally = false, isPrevPointBrokenVertically = false, isPointBrokenVertically = false, xCoordIsUnderBreak = false;
			bool prevPointAndXCoordIsAmongBrokenValues = false, pointAndXCoordIsAmongBrokenValues = false,
			xCoordIsAmongBrokenValues2 = false, xCoordIsAmongBrokenValues3 = false, xCoordIsAmongBrokenValues4 = false;

			// point holds the first member of the current pair. It advances at the end of each
			// pass, or jumps past a run of points lying on x.
			point = tmpPointsFloat[0];
			for (int i = 1; i < tmpPointsFloat.Length; i++)
			{
				output = false;
				continueToInspect = false;
				// With data breaking on, output marks this pair as broken. Examples: the previous
				// point's Y equals the break value, or x's value falls between the pair while
				// either end is invalid or equal to the break value.
				if (this.m_dataBreaking.m_bEnabled)
				{
					double dxCoord;
					double dataBreakingValue = m_dataBreaking.Value;
					if (m_pointsType == PointsType.Points)
					{
						this.m_axisX.CoordToValue((int)x, out dxCoord, true, false);

						if (dataBreakingValue == dxCoord && dxCoord == this.m_aPoints[i - 1].X)
						{
							output = true;
						}
						if (dataBreakingValue == this.m_aPoints[i - 1].Y)
						{
							output = true;
						}
						isPrevPointBrokenHorizontally = this.m_aPoints[i - 1].X < dxCoord && dxCoord < this.m_aPoints[i].X;
						isPointBrokenHorizontally = this.m_aPoints[i - 1].X > dxCoord && dxCoord > this.m_aPoints[i].X;
						isPrevPointBrokenVertically = ChartTools.IsInvalidDouble(m_aPoints[i - 1].X) || ChartTools.IsInvalidDouble(m_aPoints[i - 1].Y);
						isPointBrokenVertically = ChartTools.IsInvalidDouble(m_aPoints[i].X) || ChartTools.IsInvalidDouble(m_aPoints[i].Y);
						prevPointAndXCoordIsAmongBrokenValues = m_aPoints[i - 1].X == dataBreakingValue || m_aPoints[i - 1].Y == dataBreakingValue;
						pointAndXCoordIsAmongBrokenValues = m_aPoints[i].X == dataBreakingValue || m_aPoints[i].Y == dataBreakingValue;
						xCoordIsUnderBreak = m_aPoints[i - 1].X < dataBreakingValue && dataBreakingValue < m_aPoints[i].X;
						xCoordIsAmongBrokenValues2 = m_aPoints[i - 1].X > dataBreakingValue && dataBreakingValue > m_aPoints[i].X;
						if ((isPrevPointBrokenHorizontally || isPointBrokenHorizontally || isPrevPointBrokenVertically || isPointBrokenVertically) && (prevPointAndXCoordIsAmongBrokenValues || pointAndXCoordIsAmongBrokenValues || isPrevPointBrokenVertically || isPointBrokenVertically || (xCoordIsUnderBreak && pointAndXCoordIsAmongBrokenValues) || (xCoordIsAmongBrokenValues2 && prevPointAndXCoordIsAmongBrokenValues)))
						{
							output = true;
						}
					}
					else if (m_pointsType == PointsType.ErrorPoints)
					{
						this.m_axisX.CoordToValue((int)x, out dxCoord, true, false);

						if (dataBreakingValue == dxCoord && dxCoord == this.m_aPointsWithErrors[i - 1].X)
						{
							output = true;
						}
						if (dataBreakingValue == this.m_aPointsWithErrors[i - 1].Y)
						{
							output = true;
						}
						isPrevPointBrokenHorizontally = this.m_aPointsWithErrors[i - 1].X < dxCoord && dxCoord < this.m_aPointsWithErrors[i].X;
						isPointBrokenHorizontally = this.m_aPointsWithErrors[i - 1].X > dxCoord && dxCoord > this.m_aPointsWithErrors[i].X;
						isPrevPointBrokenVertically = ChartTools.IsInvalidDouble(m_aPointsWithErrors[i - 1].X) || ChartTools.IsInvalidDouble(m_aPointsWithErrors[i - 1].Y);
						isPointBrokenVertically = ChartTools.IsInvalidDouble(m_aPointsWithErrors[i].X) || ChartTools.IsInvalidDouble(m_aPointsWithErrors[i].Y);
						prevPointAndXCoordIsAmongBrokenValues = m_aPointsWithErrors[i - 1].X == dataBreakingValue || m_aPointsWithErrors[i - 1].Y == dataBreakingValue;
						pointAndXCoordIsAmongBrokenValues = m_aPointsWithErrors[i].X == dataBreakingValue || m_aPointsWithErrors[i].Y == dataBreakingValue;
						xCoordIsUnderBreak = m_aPointsWithErrors[i - 1].X < dataBreakingValue && dataBreakingValue < m_aPointsWithErrors[i].X;
						xCoordIsAmongBrokenValues2 = m_aPointsWithErrors[i - 1].X > dataBreakingValue && dataBreakingValue > m_aPointsWithErrors[i].X;

						if (isPrevPointBrokenHorizontally || isPointBrokenHorizontally || isPrevPointBrokenVertically || isPointBrokenVertically)
						{
							if (prevPointAndXCoordIsAmongBrokenValues || pointAndXCoordIsAmongBrokenValues || isPrevPointBrokenVertically || isPointBrokenVertically || (xCoordIsUnderBreak && pointAndXCoordIsAmongBrokenValues) || (xCoordIsAmongBrokenValues2 && prevPointAndXCoordIsAmongBrokenValues))
							{
								output = true;
							}
						}
					}
				}
				double xValue1 = 0;
				double xValue2 = 0;
				double value = 0;
				double xValueAtCoord = 0;
				bool isPointOverBreak = false;
				this.m_axisX.CoordToValue((int)x, out xValueAtCoord, true, false);
				// Flags each end whose pixel X is not a valid number.
				isPrevPointBrokenVertically = ChartTools.IsInvalidDouble(point.X);
				isPointBrokenVertically = ChartTools.IsInvalidDouble(tmpPointsFloat[i].X);

				// When exactly one end is invalid and the X axis has scale breaks, the pair still
				// counts as crossed if x's value lies between the valid end's value and the value
				// read back from the other end's pixel.
				if (isPrevPointBrokenVertically && !isPointBrokenVertically)
				{
					if (this.m_pointsType == PointsType.Points)
					{
						xValue1 = this.m_aPoints[i - 1].X;
					}
					else if (this.m_pointsType == PointsType.ErrorPoints)
					{
						xValue1 = this.m_aPointsWithErrors[i - 1].X;
					}
					this.m_axisX.CoordToValue((int)tmpPointsFloat[i].X, out value, true, false);
					prevPointAndXCoordIsAmongBrokenValues = xValue1 < xValueAtCoord && xValueAtCoord < value && m_axisX.HasScaleBreaks() && !output;
					pointAndXCoordIsAmongBrokenValues = xValue1 > xValueAtCoord && xValueAtCoord > value && m_axisX.HasScaleBreaks() && !output;
					if (prevPointAndXCoordIsAmongBrokenValues || pointAndXCoordIsAmongBrokenValues)
					{
						isPointOverBreak = true;
					}
				}
				if (isPointBrokenVertically && !isPrevPointBrokenVertically)
				{
					if (this.m_pointsType == PointsType.Points)
					{
						xValue2 = this.m_aPoints[i].X;
					}
					else if (this.m_pointsType == PointsType.ErrorPoints)
					{
						xValue2 = this.m_aPointsWithErrors[i].X;
					}
					m_axisX.CoordToValue((int)point.X, out value, true, false);
					prevPointAndXCoordIsAmongBrokenValues = xValue2 < xValueAtCoord && xValueAtCoord < value && m_axisX.HasScaleBreaks() && !output;
					pointAndXCoordIsAmongBrokenValues = xValue2 > xValueAtCoord && xValueAtCoord > value && m_axisX.HasScaleBreaks() && !output;
					if (prevPointAndXCoordIsAmongBrokenValues || pointAndXCoordIsAmongBrokenValues)
					{
						isPointOverBreak = true;
					}
				}
				// Strict straddle in pixel space, in either direction.
				bool xCoordIsAmongBrokenValues = point.X < x && x < tmpPointsFloat[i].X && !output;
				xCoordIsAmongBrokenValues2 = point.X > x && x > tmpPointsFloat[i].X && !output;
				xCoordIsAmongBrokenValues3 = xValue1 < xValueAtCoord && xValueAtCoord < xValue2 && m_axisX.HasScaleBreaks() && !output;
				xCoordIsAmongBrokenValues4 = xValue1 > xValueAtCoord && xValueAtCoord > xValue2 && m_axisX.HasScaleBreaks() && !output;

				// Crossing result: PointCount is 2 and MinIndex is the first point. NearestX is
				// the pixel X of the nearer end, with ties picking the second, and the two Y
				// pixels are sorted so that CoordTop holds the smaller one.
				if (xCoordIsAmongBrokenValues || xCoordIsAmongBrokenValues2
					|| (isPrevPointBrokenVertically && isPointBrokenVertically && xCoordIsAmongBrokenValues3)
					|| (isPrevPointBrokenVertically && isPointBrokenVertically && xCoordIsAmongBrokenValues4)
					|| isPointOverBreak)
				{
					yValueAvailable = false;
					continueToInspect = false;
					resultPointCount = 2;

					double distDecider = Math.Abs(x - point.X);
					double distDecider2 = Math.Abs(x - tmpPointsFloat[i].X);

					if (distDecider < distDecider2)
					{
						result.NearestX = point.X;
					}
					else
					{
						result.NearestX = tmpPointsFloat[i].X;
					}

					if (point.Y < tmpPointsFloat[i].Y)
					{
						result.CoordBottom = tmpPointsFloat[i].Y;
						result.CoordTop = point.Y;
					}
					else
					{
						result.CoordBottom = point.Y;
						result.CoordTop = tmpPointsFloat[i].Y;
					}

					result.MinIndex = i - 1;
					result.PointCount = resultPointCount;
					result.SolveStatus = LineSeriesSolveStatus.OK;

					results.Add(result);
				}
				// A point lies exactly on x. If the next point is also on x, the run is gathered
				// into one result; otherwise a single-point result with PointCount 1 is added.
				if (point.X == x && !output)
				{// Point is directly on monitored x
					valueOfX = x;
					if (point.X == x && x == tmpPointsFloat[i].X)
					{
						yValueAvailable = true;
					}
					if (!yValueAvailable)
					{
						continueToInspect = false;
						resultPointCount++;
						result.CoordBottom = point.Y;
						result.CoordTop = point.Y;
						result.MinIndex = i - 1;
						result.NearestX = valueOfX;
						result.PointCount = resultPointCount;
						result.SolveStatus = LineSeriesSolveStatus.OK;
						results.Add(result);
					}
					else if (yValueAvailable)
					{
						pointsInSameLocation = 0;
						resultPointCount++;
						result.CoordBottom = point.Y;
						result.MinIndex = i - 1;
						result.NearestX = valueOfX;
						result.SolveStatus = LineSeriesSolveStatus.OK;

						// Example: pixel X values 10, 20, 20, 20, 30 with x = 20. At i = 2 the run
						// starting at point 1 gives PointCount 3, MinIndex 1, CoordBottom from
						// point 1 and CoordTop from point 3, and the walk then moves point to
						// point 4.
						int t = i;
						while (yValueAvailable)
						{
							if (t == tmpPointsFloat.Length - 1)
							{
								yValueAvailable = false;
							}
							float tmpX = tmpPointsFloat[t].X;
							float tmpY = tmpPointsFloat[t].Y;
							if (tmpX == x)
							{//Next point is directly over x
								pointsInSameLocation++;
								result.CoordTop = tmpY;
								resultPointCount++;
							}
							else
							{//Next point is not directly over x
								yValueAvailable = false;
							}
							t++;
						}
						result.PointCount = resultPointCount;
						continueToInspect = true;
						results.Add(result);
					}
				}

				// Skips the run: point jumps to the first entry after it and i advances to match.
				// A run that reaches the end returns at once.
				if (continueToInspect)
				{
					if (((i + pointsInSameLocation) < tmpPointsFloat.Length))
					{
						point.X = tmpPointsFloat[i + pointsInSameLocation].X;
						point.Y = tmpPointsFloat[i + pointsInSameLocation].Y;
						i += pointsInSameLocation;
					}
					else
					{
						return results;
					}
				}
				else
				{
					point.X = tmpPointsFloat[i].X;
					point.Y = tmpPointsFloat[i].Y;
				}

				// The count is reset before the next pair.
				resultPointCount = 0;
			}

			return results;
		}

		/// <summary>
		/// Solves Y value(s) for specific X value in the line series. Method works only for line series.
		/// </summary>
		/// <param name="x">X value.</param>
		/// <returns>All results. Results are values of the line series.</returns>
		public IList<LineSeriesValueSolveResult> SolveYValuesAtXValue(double x)
		{
			// Performs the same thing as SolveYCoordsAtXCoord but returned values are data instead of
			// coordinates.

			IList<LineSeriesValueSolveResult> results = new List<LineSeriesValueSolveResult>();

			// Value-space version of SolveYCoordsAtXCoord. A crossing pair gives YMin and YMax
			// sorted by value, with the nearer end decided in pixels. A run of points on x gives
			// YMin from the first and YMax from the last point of the run.
			LineSeriesValueSolveResult result = new LineSeriesValueSolveResult();
			result.SolveStatus = LineSeriesSolveStatus.NoPointsFound;

			if (ChartTools.IsInvalidDouble(x))
			{
				m_owner.SimulateMessage(MessageSeverity.Warning, MessageType.RequirementsNotMet, this, "SolveYCoordsAtXCoord call failed: Parameter is not valid floating point number.", "", false, null);
				return results;
			}

			if (m_owner == null)
			{
				return results;
			}

			if (m_axisX == null || m_axisY == null)
			{
				m_owner.SimulateMessage(MessageSeverity.Warning, MessageType.NullReference, this, "SolveYValuesAtXValue call failed: m_axisX or m_axisY is not assigned.", "", false, null);
				return results;
			}

			if (m_iPointCount < 1)
			{
				// No points in the series.
				m_owner.SimulateMessage(MessageSeverity.Information, MessageType.RequirementsNotMet, this, "SolveYValuesAtXValue call failed: No points in the series.", "", false, null);
				return results;
			}

			bool yValueAvailable = false;
			// Same scale-break gate as SolveYCoordsAtXCoord, tested on the value.
			if (m_axisX.HasScaleBreaks())
			{
				ScaleBreak tmpBreak = m_axisX.GetScaleBreakAt(x);
				bool isOutSideScaleBreak = true;
				if (tmpBreak != null)
				{
					isOutSideScaleBreak = tmpBreak.m_dBegin < m_dataBreaking.m_dValue && m_dataBreaking.m_dValue < tmpBreak.m_dEnd;
				}
				if ((tmpBreak != null && !isOutSideScaleBreak) || ChartTools.IsInvalidDouble(x))
				{
					if (this.m_bContinuousOverScaleBreak == false)
					{
						return results;
					}
				}
			}

			// Pixel X of the probe, used only to decide which end of a crossing pair is nearer on
			// screen.
			double xCoordOfX = m_axisX.ValueToCoord(x, false);

			Double2[] tmpPointsDouble = null;
			int iPointIndex = 0;

			if (m_aPoints.Length != 0 && this.m_pointsType == PointsType.Points)
			{
				tmpPointsDouble = new Double2[m_iPointCount];

				// Fill up array with points.
				foreach (SeriesPoint point in m_aPoints)
				{
					if (iPointIndex >= m_iPointCount)
					{
						break;
					}
					Double2 coordPoint = new Double2(point.X, point.Y);

					tmpPointsDouble[iPointIndex] = coordPoint;
					iPointIndex++;
				}
			}
			else if (m_aPointsWithErrors.Length != 0 && this.m_pointsType == PointsType.ErrorPoints)
			{
				tmpPointsDouble = new Double2[m_iPointCount];

				// Fill up array with points.
				foreach (SeriesErrorPoint point in m_aPointsWithErrors)
				{
					if (iPointIndex >= m_iPointCount)
					{
						break;
					}
					Double2 coordPoint = new Double2(point.X, point.Y);

					tmpPointsDouble[iPointIndex] = coordPoint;
					iPointIndex++;
				}
			}

			double xCoord1, xCoord2, yValue1, yValue2;
			bool continueToInspect = false;
			int resultPointCount = 0;

			bool output = false;
			Double2 point;

			xCoord1 = 0;
			xCoord2 = 0;
			yValue1 = 0;
			yValue2 = 0;

			// The series is walked pair by pair in storage order, starting with slots 0 and 1.
			point = tmpPointsDouble[0];
			for (int i = 1; i < tmpPointsDouble.Length; i++)
			{
				output = false;
				continueToInspect = false;
				xCoord1 = point.X;
				xCoord2 = tmpPointsDouble[i].X;
				yValue1 = point.Y;
				yValue2 = tmpPointsDouble[i].Y;

				// With data breaking on, output suppresses this pair when it straddles x or has an
				// invalid end and, in addition, an end equals the break value, an end is invalid,
				// or the break value lies between the pair next to a broken end.
				if (this.m_dataBreaking.m_bEnabled)
				{
					double dataBreakingValue = m_dataBreaking.Value;
					if (dataBreakingValue == x && xCoord1 == x)
					{
						output = true;
					}
					if (yValue1 == dataBreakingValue)
					{
						output = true;
					}
					bool xCoordIsUnderBreak = xCoord1 < x && x < xCoord2;
					bool xCoordIsAmongBrokenValues2 = xCoord1 > x && x > xCoord2;
					bool isPrevPointBrokenVertically = ChartTools.IsInvalidDouble(xCoord1) || ChartTools.IsInvalidDouble(yValue1);
					bool isPointBrokenVertically = ChartTools.IsInvalidDouble(xCoord2) || ChartTools.IsInvalidDouble(yValue2);
					bool prevPointAndXCoordIsAmongBrokenValues = xCoord1 == dataBreakingValue || yValue1 == dataBreakingValue;
					bool pointAndXCoordIsAmongBrokenValues = xCoord2 == dataBreakingValue || yValue2 == dataBreakingValue;
					bool isPrevPointBrokenHorizontally = xCoord1 < dataBreakingValue && dataBreakingValue < xCoord2;
					bool isPointBrokenHorizontally = xCoord1 > dataBreakingValue && dataBreakingValue > xCoord2;
					if (xCoordIsUnderBreak || xCoordIsAmongBrokenValues2 || isPrevPointBrokenVertically || isPointBrokenVertically)
					{
						if (prevPointAndXCoordIsAmongBrokenValues || pointAndXCoordIsAmongBrokenValues || isPrevPointBrokenVertically || isPointBrokenVertically
												|| (isPrevPointBrokenHorizontally && pointAndXCoordIsAmongBrokenValues) || (isPointBrokenHorizontally && prevPointAndXCoordIsAmongBrokenValues))
						{
							output = true;
						}
					}
				}

				// Strict straddle in data values, in either direction.
				bool xCoordIsAmongBrokenValues = xCoord1 < x && x < xCoord2 && !output;
				bool xCoordIsAmongBrokenValues3 = xCoord1 > x && x > xCoord2 && !output;

				if (xCoordIsAmongBrokenValues || xCoordIsAmongBrokenValues3)
				{
					yValueAvailable = false;
					continueToInspect = false;

					yValue1 = point.Y;
					yValue2 = tmpPointsDouble[i].Y;

					if (yValue1 < yValue2)
					{
						result.YMin = yValue1;
						result.YMax = yValue2;
					}
					else
					{
						result.YMin = yValue2;
						result.YMax = yValue1;
					}

					// The nearer end is chosen by pixel distance so that axis scaling is
					// respected; ties pick the second end.
					float pt1XCoord = m_axisX.ValueToCoord(point.X, false);
					float pt2XCoord = m_axisX.ValueToCoord(tmpPointsDouble[i].X, false);
					double distDecider = Math.Abs(xCoordOfX - pt1XCoord);
					double distDecider2 = Math.Abs(xCoordOfX - pt2XCoord);
					if (distDecider < distDecider2)
					{
						result.NearestX = xCoord1;
						result.NearestDataPointIndex = i - 1;
					}
					else
					{
						result.NearestX = xCoord2;
						result.NearestDataPointIndex = i;
					}

					result.SolveStatus = LineSeriesSolveStatus.OK;

					results.Add(result);
				}
				// Example: X values 1, 2, 2, 3 with x = 2. At i = 2 the run starting at point 1
				// gives YMin as point 1's Y, YMax as point 2's Y and NearestDataPointIndex 1, and
				// the walk then jumps to point 3.
				if (xCoord1 == x && !output)
				{// Point is directly on monitored x
					if (xCoord1 == x && x == xCoord2)
					{
						yValueAvailable = true;
					}
					if (!yValueAvailable)
					{
						continueToInspect = false;
						yValue1 = point.Y;
						result.YMin = yValue1;
						result.YMax = yValue1;
						result.NearestX = xCoord1;
						result.NearestDataPointIndex = i - 1;
						result.SolveStatus = LineSeriesSolveStatus.OK;
						results.Add(result);
					}
					else
					{
						resultPointCount = 0;
						yValue1 = point.Y;
						result.YMin = yValue1;
						result.NearestX = xCoord1;
						result.NearestDataPointIndex = i - 1;
						result.SolveStatus = LineSeriesSolveStatus.OK;

						double yValue2Temporal;
						int t = i;
						while (yValueAvailable)
						{
							if (t == tmpPointsDouble.Length - 1)
							{
								yValueAvailable = false;
							}
							double xCoord = tmpPointsDouble[t].X;
							yValue2Temporal = tmpPointsDouble[t].Y;
							if (xCoord == x)
							{//Next point is directly over x
								resultPointCount++;
								result.YMax = yValue2Temporal;
							}
							else
							{//Next point is not directly over x
								yValueAvailable = false;
							}
							t++;
						}
						results.Add(result);
						continueToInspect = true;
					}
				}

				// Here resultPointCount counts the run points after the first, so i jumps to the
				// first point past the run.
				if (continueToInspect)
				{
					if (((i + resultPointCount) < tmpPointsDouble.Length))
					{
						point.X = tmpPointsDouble[i + resultPointCount].X;
						point.Y = tmpPointsDouble[i + resultPointCount].Y;
						i += resultPointCount;
					}
					else
					{
						return results;
					}

				}
				else
				{
					point.X = tmpPointsDouble[i].X;
					point.Y = tmpPointsDouble[i].Y;
				}
			}
			return results;
		}

		/// <summary>
		/// Converts stored points to pixel polylines for one X segment. Returns null with fewer
		/// than 2 points, a missing axis or owner, or a failed allocation. Without a limit it
		/// starts from the line cache index and afterwards stores m_iPointCount - 1, so repeated
		/// calls cover new points plus the last drawn one. With a limit, all points are recomputed
		/// from the oldest slot and old segment draw data is disposed first. With data breaking,
		/// the result holds line pieces stored as point pairs, split at break points. colorIndices
		/// comes back empty.
		/// </summary>
		internal override List<PointFloat[]> CalculateDrawDataPoints(
		double axisXMin, double axisXMax, int graphWidth, int marginLeft, int marginRight, int segmentIndex, double spaceFromTop, int topSpace, double xOffset,
		out int[] colorIndices, bool storeIndices, out List<int[]> indicesArrayList, bool needSmoothnessCheck = true)
		{
			colorIndices = new int[0];
			indicesArrayList = null;
			if (this.m_axisY == null || this.m_axisX == null || m_owner == null || this.m_iPointCount < 2)
			{
				return null;
			}

			float graphSegmentTop;
			float graphSegmentHeight;
			m_axisY.GetGraphSegmentTopAndHeight(out graphSegmentTop, out graphSegmentHeight);

			double xScale = 1;
			double yScale = 1;

			bool xReversed = m_axisX.m_bReversed;
			bool yReversed = m_axisY.m_bReversed;

			double yMin = m_axisY.m_dMinimum;
			double yMax = m_axisY.m_dMaximum;

			// With a reversed X axis the right edge moves in by one pixel, because reversed
			// positions are measured back from graphRight.
			double graphLeft = marginLeft;
			double graphRight = graphWidth - marginRight;
			if (xReversed)
			{
				graphRight--;
			}
			double graphInnerWidth = graphWidth - graphLeft - marginRight;
			double graphInnerHeight = graphSegmentHeight - 1d;

			bool xAxisRanging = false;
			if (axisXMax - axisXMin != 0)
			{
				// Pixels per X unit over the inner width minus one. Example: width 500, margins 40
				// and 20, axis 0..10 gives (500 - 1 - 60) / 10 = 43.9. A zero-width range keeps
				// the scale at 1.
				xScale = (graphWidth - 1 - marginLeft - marginRight) / (axisXMax - axisXMin);
			}

			if (yMax - yMin != 0)
			{
				// Y pixels per unit over the segment height minus one; a zero-height range keeps
				// 1.
				yScale = graphInnerHeight / (yMax - yMin);
			}

			// With X axis ranging active on segment 0, the ranging area, its scale and its axis
			// range replace the plain ones, and all points are redrawn from slot 0 below.
			if (segmentIndex == 0 && m_axisX.IsRangingActive(segmentIndex) && m_axisX.m_xAxisRangingRules != null && m_axisX.m_rangingDrawingArea != null)
			{
				xAxisRanging = true;
				graphLeft = m_axisX.m_rangingDrawingArea.m_rectExcludingScaleBreaks.Left;
				graphRight = m_axisX.m_rangingDrawingArea.m_rectExcludingScaleBreaks.Right;
				xScale = m_axisX.m_xAxisRangingRules.m_referenceRuler.m_scaleRatioInInnerArea;
				graphInnerWidth = m_axisX.m_rangingDrawingArea.m_rectExcludingScaleBreaks.Width;
				axisXMin = m_axisX.m_rangingDrawingArea.m_dAxisMinimum;
				axisXMax = m_axisX.m_rangingDrawingArea.m_dAxisMaximum;
			}

			bool yAxisLog = m_axisY.m_scaleType == ScaleType.Logarithmic;
			bool xAxisLog = m_axisX.m_scaleType == ScaleType.Logarithmic;

			// These values are used only if X axis is logarithmic.
			double logXMin = 0;
			double logXMax = 1;

			if (xAxisLog)
			{
				logXMin = m_axisX.LogFunction(axisXMin);
				logXMax = m_axisX.LogFunction(axisXMax);
			}

			int iValuesToBeDrawn = 0;
			int iFirstIndex = 0;

			// With a limit, all counted points are drawn from the oldest slot, and the X and Y
			// statistics restart from sentinels because the whole ring is rescanned.
			if (m_bPointCountLimitEnabled)
			{
				iValuesToBeDrawn = m_iPointCount;
				iFirstIndex = m_iIndexOfFirstPointInArray;
				if (segmentIndex == 0)
				{
					foreach (SegmentDrawData oldData in m_drawDatasSegments)
					{
						oldData.Dispose();
					}
				}
				else
				{
					// Free old graphical objects.
					DrawData.Dispose(m_drawDatasSegmentsCache);
				}

				m_stat.XMax = double.MinValue;
				m_stat.XMin = double.MaxValue;
				m_stat.VisibleYMin = double.MaxValue;
				m_stat.VisibleYMax = double.MinValue;
			}
			else if (segmentIndex == 0)
			{
				iValuesToBeDrawn = m_iPointCount - m_iLineCacheNextPointIndex0;
				iFirstIndex = m_iLineCacheNextPointIndex0;
			}
			else
			{
				iValuesToBeDrawn = m_iPointCount - m_iLineCacheNextPointIndex1;
				iFirstIndex = m_iLineCacheNextPointIndex1;
			}

			if (xAxisRanging)
			{
				iFirstIndex = 0;
				iValuesToBeDrawn = m_iPointCount;
			}

			// With fewer than 3 values, one earlier point is added so the new piece connects to
			// the line already drawn. Example: cache index 8 and 10 points give 2 values; stepping
			// back makes the start 7 with 3 values. At index 0 nothing is added.
			if (iValuesToBeDrawn < 3)
			{
				// The previous point needs to be calculated also always.
				iFirstIndex--;
				if (iFirstIndex < 0)
				{
					iFirstIndex = 0;
				}
				else
				{
					iValuesToBeDrawn++;
				}
			}

			List<PointFloat[]> tmpDrawingPointsList = new List<PointFloat[]>(1);
			indicesArrayList = new List<int[]>(1);

			// With data breaking the drawing array is doubled and split into pieces at the break points.
			bool dataBreaking = UsesDataBreaking();

			PointFloat[] tmpDrawingPoints = null;
			int[] tmpIndices = null;
			try
			{
				// Data breaking doubles the buffer because each point after a piece's first is
				// written twice, forming pairs that draw as separate segments.
				if (dataBreaking)
				{
					tmpDrawingPoints = new PointFloat[iValuesToBeDrawn * 2];
					if (storeIndices)
					{
						tmpIndices = new int[iValuesToBeDrawn * 2];
					}
				}
				else
				{
					tmpDrawingPoints = new PointFloat[iValuesToBeDrawn];
					if (storeIndices)
					{
						tmpIndices = new int[iValuesToBeDrawn];
					}
				}
			}
			catch (OutOfMemoryException)
			{
				System.GC.Collect();
				try
				{
					if (dataBreaking)
					{
						tmpDrawingPoints = new PointFloat[iValuesToBeDrawn * 2];
						if (storeIndices)
						{
							tmpIndices = new int[iValuesToBeDrawn * 2];
						}
					}
					else
					{
						tmpDrawingPoints = new PointFloat[iValuesToBeDrawn];
						if (storeIndices)
						{
							tmpIndices = new int[iValuesToBeDrawn];
						}
					}
				}
				catch (OutOfMemoryException e)
				{
					if (ExtensionsClass.IsReady(m_owner, false))
					{
						m_owner.SimulateMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "Failed to allocate memory when executing graphics for CalculateDrawDataPoints()", e.StackTrace, false, e);
					}
					return null;
				}
			}

			int normalPointIndex = 0;
			int indexOfDrawingValue = 0;

			double dCurrentValueX = 0;
			double dCurrentValueY = 0;
			float offsetX = (float)xOffset;
			double dPrevValueX = 0;
			double dPrevValueY = 0;
			float pointX;
			float pointY;

			// Capacity of the active array. A slot at or beyond it is not read, and the previous
			// values are used instead.
			int fullSeriesLength = 0;
			if (this.m_pointsType == PointsType.Points)
			{
				fullSeriesLength = this.m_aPoints.Length;
			}
			else
			{
				fullSeriesLength = this.m_aPointsWithErrors.Length;
			}

			int iStartIndex = iFirstIndex;
			for (int i = 0; i < iValuesToBeDrawn; i++)
			{
				// Age-order walk; the modulo by the count wraps a full ring. Example: limit 5,
				// oldest index 2 visits slots 2, 3, 4, 0, 1.
				normalPointIndex = ((i + iFirstIndex) % m_iPointCount);

				m_iLastCalculatedPointIndex = normalPointIndex;
				if (0 < i && iStartIndex == i + iFirstIndex)
				{
					break;
				}

				// Get point values
				if (normalPointIndex < fullSeriesLength)
				{
					if (m_pointsType == PointsType.Points)
					{
						dCurrentValueX = m_aPoints[normalPointIndex].X;
						dCurrentValueY = m_aPoints[normalPointIndex].Y;
					}
					else
					{
						dCurrentValueX = m_aPointsWithErrors[normalPointIndex].X;
						dCurrentValueY = m_aPointsWithErrors[normalPointIndex].Y;
					}
				}

				if (dataBreaking)
				{
					bool isBreakPoint = false;
					// A point breaks the line when it has an invalid X or Y in invalid-value mode,
					// or otherwise when its X or Y equals the break value.
					if (m_dataBreaking.HasAnyInvalidValues)
					{
						if (ChartTools.IsInvalidDouble(dCurrentValueX) || ChartTools.IsInvalidDouble(dCurrentValueY))
						{
							isBreakPoint = true;
						}
					}
					else if (dCurrentValueX == m_dataBreaking.m_dValue || dCurrentValueY == m_dataBreaking.m_dValue)
					{
						isBreakPoint = true;
					}

					if (isBreakPoint)
					{
						// Close the current line piece and start a new one.
						if (1 < indexOfDrawingValue)
						{
							// Pair layout: points a, b, c are stored as a, b, b, c, c. The odd
							// count 5 is trimmed to 4, leaving the segments a-b and b-c. A piece
							// of only one entry is dropped and its buffer is reused.
							if (indexOfDrawingValue % 2 != 0)
							{
								Array.Resize(ref tmpDrawingPoints, indexOfDrawingValue - 1);
								if (storeIndices)
								{
									Array.Resize(ref tmpIndices, indexOfDrawingValue - 1);
								}
							}
							else
							{
								Array.Resize(ref tmpDrawingPoints, indexOfDrawingValue);
								if (storeIndices)
								{
									Array.Resize(ref tmpIndices, indexOfDrawingValue);
								}
							}
							tmpDrawingPointsList.Add(tmpDrawingPoints);
							indicesArrayList.Add(tmpIndices);
							try
							{
								tmpDrawingPoints = new PointFloat[iValuesToBeDrawn * 2];
								if (storeIndices)
								{
									tmpIndices = new int[iValuesToBeDrawn * 2];
								}
							}
							catch (OutOfMemoryException)
							{
								System.GC.Collect();
								try
								{
									tmpDrawingPoints = new PointFloat[iValuesToBeDrawn * 2];
									if (storeIndices)
									{
										tmpIndices = new int[iValuesToBeDrawn * 2];
									}
								}
								catch (OutOfMemoryException e)
								{
									if (ExtensionsClass.IsReady(m_owner, false))
									{
										m_owner.SimulateMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "Failed to allocate memory when executing graphics for CalculateDrawDataPoints()", e.StackTrace, false, e);
									}
									return null;
								}
							}
						}
						// The break point itself is not drawn; the next valid point starts a fresh
						// piece.
						indexOfDrawingValue = 0;
						continue;
					}
				}

				// Repeated identical values are converted only once; the first value always
				// passes.
				if (i <= 0 || dCurrentValueX != dPrevValueX || dCurrentValueY != dPrevValueY)
				{
					dPrevValueX = dCurrentValueX;
					dPrevValueY = dCurrentValueY;

					// Calculate graphical coordinates from data point
					if (xAxisLog)
					{
						// Log X: the log of the value is placed proportionally between the logs of
						// the axis ends, across the inner width minus one.
						if (xReversed)
						{
							pointX = (float)(graphRight - (m_axisX.LogFunction(dCurrentValueX) - logXMin) * (graphInnerWidth - 1d) / (logXMax - logXMin));
						}
						else
						{
							pointX = (float)(graphLeft + (m_axisX.LogFunction(dCurrentValueX) - logXMin) * (graphInnerWidth - 1d) / (logXMax - logXMin));
						}
					}
					else if (xReversed)
					{
						pointX = (float)(graphRight - (dCurrentValueX - axisXMin) * xScale);
					}
					else
					{
						pointX = (float)(graphLeft + (dCurrentValueX - axisXMin) * xScale);
					}

					pointX += offsetX;

					if (yAxisLog)
					{
						if (yReversed)
						{
							pointY = graphSegmentTop + (float)((m_axisY.LogFunction(dCurrentValueY) - m_axisY.m_dLogMinimum) * graphInnerHeight / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum));
						}
						else
						{
							pointY = graphSegmentTop + graphSegmentHeight - 1f - (float)((m_axisY.LogFunction(dCurrentValueY) - m_axisY.m_dLogMinimum) * graphInnerHeight / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum));
						}
					}
					else if (yReversed)
					{
						// A reversed Y axis grows downward from the segment top: top + (v - yMin)
						// * yScale.
						pointY = graphSegmentTop - (float)((dCurrentValueY - yMin) * -yScale);
					}
					else
					{
						// A normal Y axis counts up from the bottom pixel row. Example: top 10,
						// height 201, axis 0..100 gives a scale of 2, and v = 25 maps to 10 + 201
						// - 1 - 50 = 160.
						pointY = graphSegmentTop + graphSegmentHeight - 1f - (float)((dCurrentValueY - yMin) * yScale);
					}

					// The extreme drawn pixels are only widened here, not reset.
					if (pointX < m_fDrawnXMin)
					{
						m_fDrawnXMin = pointX;
					}
					if (m_fDrawnXMax < pointX)
					{
						m_fDrawnXMax = pointX;
					}
					if (pointY < m_fDrawnYMin)
					{
						m_fDrawnYMin = pointY;
					}
					if (m_fDrawnYMax < pointY)
					{
						m_fDrawnYMax = pointY;
					}

					if (indexOfDrawingValue == 0)
					{
						tmpDrawingPoints[indexOfDrawingValue].X = pointX;
						tmpDrawingPoints[indexOfDrawingValue].Y = pointY;
						if (storeIndices)
						{
							tmpIndices[indexOfDrawingValue] = normalPointIndex;
						}
						indexOfDrawingValue++;
					}
					else if (0 < indexOfDrawingValue)
					{
						// A point that lands on the same pixel as the previous entry is skipped,
						// which thins dense data.
						if (pointX != tmpDrawingPoints[indexOfDrawingValue - 1].X || pointY != tmpDrawingPoints[indexOfDrawingValue - 1].Y)
						{
							tmpDrawingPoints[indexOfDrawingValue].X = pointX;
							tmpDrawingPoints[indexOfDrawingValue].Y = pointY;
							if (storeIndices)
							{
								tmpIndices[indexOfDrawingValue] = normalPointIndex;
							}
							indexOfDrawingValue++;
							// Second copy of the point, so it also starts the next pair.
							if (dataBreaking && indexOfDrawingValue < tmpDrawingPoints.Length)
							{
								tmpDrawingPoints[indexOfDrawingValue].X = pointX;
								tmpDrawingPoints[indexOfDrawingValue].Y = pointY;
								if (storeIndices)
								{
									tmpIndices[indexOfDrawingValue] = normalPointIndex;
								}
								indexOfDrawingValue++;
							}
						}
					}

					// Stat.
					if (dCurrentValueX < m_stat.XMin)
					{
						m_stat.XMin = dCurrentValueX;
					}
					if (dCurrentValueX > m_stat.XMax)
					{
						m_stat.XMax = dCurrentValueX;
					}
					if (dCurrentValueY < m_stat.VisibleYMin)
					{
						m_stat.VisibleYMin = dCurrentValueY;
					}
					if (dCurrentValueY > m_stat.VisibleYMax)
					{
						m_stat.VisibleYMax = dCurrentValueY;
					}
				}
			}
			if (m_iPointCount > 0)
			{
				m_stat.StatDataValid = true;
			}
			else
			{
				m_stat.StatDataValid = false;
			}

			// Cache last axis maximum for invalidation.
			m_dLastAxisXMaximum = axisXMax;
			// The pixel X of the axis maximum is cached along with its value, using the same
			// mapping as the points.
			if (xAxisLog)
			{
				if (xReversed)
				{
					m_fLastAxisXMaximumCoord = (float)(graphRight - (m_axisX.LogFunction(axisXMax) - logXMin) * (graphInnerWidth - 1d) / (logXMax - logXMin));
				}
				else
				{
					m_fLastAxisXMaximumCoord = (float)(graphLeft + (m_axisX.LogFunction(axisXMax) - logXMin) * (graphInnerWidth - 1d) / (logXMax - logXMin));
				}
			}
			else if (xReversed)
			{
				m_fLastAxisXMaximumCoord = (float)(graphRight - (axisXMax - axisXMin) * xScale);
			}
			else
			{
				m_fLastAxisXMaximumCoord = (float)(graphLeft + (axisXMax - axisXMin) * xScale);
			}

			// Adds to the visible count, so it accumulates across segments until the stats are
			// reset.
			m_stat.VisiblePointCount += iValuesToBeDrawn;
			m_stat.PointCount = m_iPointCount;

			// The next call starts on the last point so that the new piece joins the old line.
			// With a limit the index is not kept, because every point is redrawn.
			if (!m_bPointCountLimitEnabled)
			{
				if (segmentIndex == 0)
				{
					m_iLineCacheNextPointIndex0 = m_iPointCount - 1;
				}
				else
				{
					m_iLineCacheNextPointIndex1 = m_iPointCount - 1;
				}
			}

			if (0 < indexOfDrawingValue)
			{
				// Trims to the used length. In pair layout the count is again cut to an even
				// number.
				if (dataBreaking)
				{
					// Resize the point array to make sure that
					// it contains only really used values.
					if (indexOfDrawingValue % 2 != 0)
					{
						Array.Resize(ref tmpDrawingPoints, indexOfDrawingValue - 1);
						if (storeIndices)
						{
							Array.Resize(ref tmpIndices, indexOfDrawingValue - 1);
						}
					}
					else if (indexOfDrawingValue != tmpDrawingPoints.Length)
					{
						Array.Resize(ref tmpDrawingPoints, indexOfDrawingValue);
						if (storeIndices)
						{
							Array.Resize(ref tmpIndices, indexOfDrawingValue);
						}
					}
				}
				else
				{
					if (indexOfDrawingValue != tmpDrawingPoints.Length)
					{
						Array.Resize(ref tmpDrawingPoints, indexOfDrawingValue);
						if (storeIndices)
						{
							Array.Resize(ref tmpIndices, indexOfDrawingValue);
						}
					}
				}

				if (tmpDrawingPoints.Length != 0)
				{
					tmpDrawingPointsList.Add(tmpDrawingPoints);
				}

				// An index array is added to the list only when it has more than one entry.
				if (storeIndices && 1 < tmpIndices.Length)
				{
					indicesArrayList.Add(tmpIndices);
				}
			}

			return tmpDrawingPointsList;
		}

		/// <summary>
		/// Pixel positions for point markers, computed under m_oDataLock. With a limit, all points
		/// are recomputed from the oldest slot. Otherwise the walk starts at the plot cache index,
		/// which is set back to zero afterwards unless ranging is active, so the next call starts
		/// again from the first point. Without data breaking, Parallel.For fills each index
		/// independently; with it, a sequential loop drops break points and compacts the result.
		/// Color indices are filled only when per-point coloring is on.
		/// </summary>
		internal override PointFloat[] CalculateDrawDataPointsForPlot(double axisXMin,
		double axisXMax, int graphWidth, int marginLeft, int marginRight, int segmentIndex, double spaceFromTop, int topSpace,
		double xOffset, out int[] calculatedIndices)
		{
			calculatedIndices = new int[0];
			if (this.m_axisY == null || this.m_axisX == null || m_owner == null || this.m_iPointCount == 0)
			{
				return null;
			}
			int[] colorIndices = calculatedIndices;

			lock (m_oDataLock)
			{
				float axisYAreaTop;
				float axisYAreaHeight;
				m_axisY.GetGraphSegmentTopAndHeight(out axisYAreaTop, out axisYAreaHeight);

				double xScale = 1;
				double yScale = 1;

				double yMin = m_axisY.m_dMinimum;
				double yMax = m_axisY.m_dMaximum;

				double graphLeft = marginLeft;
				double graphRight = graphWidth - marginRight;
				double graphInnerWidth = (double)(graphWidth - marginLeft) - (double)marginRight;

				// Calculating positions.
				if (axisXMax - axisXMin != 0)
				{
					// Same scale as the line calculation: inner width minus one pixel over the X
					// range.
					xScale = (graphWidth - 1 - marginLeft - marginRight) / (axisXMax - axisXMin);
				}

				if (yMax - yMin != 0)
				{
					yScale = (axisYAreaHeight - 1f) / (yMax - yMin);
				}

				// The ranging state only controls whether the plot cache index is reset at the
				// end.
				bool xAxisRanging = m_axisX.IsRangingActive(segmentIndex);

				// X-axis ranging in effect?
				if (segmentIndex == 0 && m_axisX.m_scaleBreaks != null && 0 < m_axisX.m_scaleBreaks.Count && m_axisX.m_rangingDrawingArea != null && m_axisX.m_xAxisRangingRules != null)
				{
					// The ranging area applies on segment 0 when the X axis has scale breaks and
					// both the ranging area and the ranging rules exist.
					graphLeft = m_axisX.m_rangingDrawingArea.m_rectExcludingScaleBreaks.Left;
					graphRight = m_axisX.m_rangingDrawingArea.m_rectExcludingScaleBreaks.Right;
					xScale = m_axisX.m_xAxisRangingRules.m_referenceRuler.m_scaleRatioInInnerArea;
					graphInnerWidth = m_axisX.m_rangingDrawingArea.m_rectExcludingScaleBreaks.Width;
					axisXMin = m_axisX.m_rangingDrawingArea.m_dAxisMinimum;
					axisXMax = m_axisX.m_rangingDrawingArea.m_dAxisMaximum;
				}

				bool xReversed = m_axisX.m_bReversed;
				bool yReversed = m_axisY.m_bReversed;
				bool coloringEnabled = m_eColoringSource != PointColoringTarget.Off;

				// How many values will be drawn on this frame.
				int iValuesToBeDrawn = 0;
				int iFirstIndex = 0;
				if (m_bPointCountLimitEnabled)
				{
					// Redraw all points.
					iValuesToBeDrawn = m_iPointCount;
					// With a limit, every point is redrawn starting at the oldest slot, and old
					// error-bar segment draw data is disposed first.
					iFirstIndex = m_iIndexOfFirstPointInArray;
					if (segmentIndex == 0)
					{
						// Free old graphical objects.
						ExtensionsClass.DisposeItems<SegmentDrawData>(m_drawDatasSegmentsErrorBars);
					}
					else
					{
						// Free old graphical objects.
						DrawData.Dispose(m_drawDatasSegmentsErrorBarsCache);
					}

					// The statistics restart only when the line is hidden.
					if (!m_bLineVisible)
					{
						m_stat.XMax = double.MinValue;
						m_stat.XMin = double.MaxValue;
						m_stat.VisibleYMin = double.MaxValue;
						m_stat.VisibleYMax = double.MinValue;
					}
				}
				else if (segmentIndex == 0)
				{
					iValuesToBeDrawn = m_iPointCount - m_iPlotCacheNextPointIndex0;
					iFirstIndex = m_iPlotCacheNextPointIndex0;
				}
				else
				{
					iValuesToBeDrawn = m_iPointCount - m_iPlotCacheNextPointIndex1;
					iFirstIndex = m_iPlotCacheNextPointIndex1;
				}

				// Nothing new to draw gives null.
				if (iValuesToBeDrawn < 1)
				{
					return null;
				}

				// Create new graphical array.
				PointFloat[] drawingPoints = null;
				try
				{
					drawingPoints = new PointFloat[iValuesToBeDrawn];
					colorIndices = new int[iValuesToBeDrawn];
				}
				catch (OutOfMemoryException)
				{
					System.GC.Collect();
					try
					{
						drawingPoints = new PointFloat[iValuesToBeDrawn];
						colorIndices = new int[iValuesToBeDrawn];
					}
					catch (OutOfMemoryException e)
					{
						if (ExtensionsClass.IsReady(m_owner, false))
						{
							m_owner.SimulateMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "Failed to allocate memory when executing graphics for CalculateDrawDataPointsForPlot()", e.StackTrace, false, e);
						}
						return null;
					}
				}

				bool yAxisLog = m_axisY.m_scaleType == ScaleType.Logarithmic;
				bool xAxisLog = m_axisX.m_scaleType == ScaleType.Logarithmic;
				// The log ends are always computed but are used only for a logarithmic X axis.
				double logXMin = m_axisX.LogFunction(axisXMin);
				double logXMax = m_axisX.LogFunction(axisXMax);
				float left = (float)graphLeft;
				float right = (float)graphRight;
				double innerHeight = axisYAreaHeight - 1d;

				// Calculating drawing point coordinates.
				if (!UsesDataBreaking())
				{
					// Each iteration writes only its own index i, so the output order matches the
					// age order.
					System.Threading.Tasks.Parallel.For(0, iValuesToBeDrawn, ChartParallel.Options, (i) =>
					{
						int normalPointIndex = ((i + iFirstIndex) % this.m_iPointCount);

						double dValueX;
						double dValueY;

						// Get point values
						if (this.m_pointsType == PointsType.Points)
						{
							dValueX = this.m_aPoints[normalPointIndex].X;
							dValueY = this.m_aPoints[normalPointIndex].Y;

							// The color comes from the point's ColorInt and stays zero while
							// coloring is Off.
							if (coloringEnabled)
							{
								colorIndices[i] = ((IColorPointInt)this.m_aPoints[normalPointIndex]).ColorInt;
							}
						}
						else
						{
							dValueX = this.m_aPointsWithErrors[normalPointIndex].X;
							dValueY = this.m_aPointsWithErrors[normalPointIndex].Y;

							if (coloringEnabled)
							{
								colorIndices[i] = ((IColorPointInt)this.m_aPointsWithErrors[normalPointIndex]).ColorInt;
							}
						}

						float pointX;
						float pointY;

						// Calculate graphical coordinates from data point
						if (xAxisLog)
						{
							if (xReversed)
							{
								pointX = (float)(right - (m_axisX.LogFunction(dValueX) - logXMin) * (graphInnerWidth - 1d) / (logXMax - logXMin));
							}
							else
							{
								pointX = (float)(left + (m_axisX.LogFunction(dValueX) - logXMin) * (graphInnerWidth - 1d) / (logXMax - logXMin));
							}
						}
						else if (xReversed)
						{
							pointX = right - (float)((dValueX - axisXMin) * xScale);
						}
						else
						{
							pointX = left + (float)((dValueX - axisXMin) * xScale);
						}

						if (yAxisLog)
						{
							if (yReversed)
							{
								pointY = axisYAreaTop + (float)((m_axisY.LogFunction(dValueY) - m_axisY.m_dLogMinimum) * innerHeight / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum));
							}
							else
							{
								pointY = axisYAreaTop + axisYAreaHeight - 1f - (float)((m_axisY.LogFunction(dValueY) - m_axisY.m_dLogMinimum) * innerHeight / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum));
							}
						}
						else if (yReversed)
						{
							pointY = axisYAreaTop - (float)((dValueY - yMin) * -yScale);
						}
						else
						{
							pointY = axisYAreaTop + axisYAreaHeight - 1f - (float)((dValueY - yMin) * yScale);
						}

						drawingPoints[i].X = pointX;
						drawingPoints[i].Y = pointY;

						// Stat.
						if (dValueX < m_stat.XMin)
						{
							m_stat.XMin = dValueX;
						}
						if (dValueX > m_stat.XMax)
						{
							m_stat.XMax = dValueX;
						}
						if (dValueY < m_stat.VisibleYMin)
						{
							m_stat.VisibleYMin = dValueY;
						}
						if (dValueY > m_stat.VisibleYMax)
						{
							m_stat.VisibleYMax = dValueY;
						}
					});
				}
				else
				{
					// The sequential path keeps its own write position, so skipped break points
					// leave no gaps.
					int indexOfDrawingValue = 0;
					for (int i = 0; i < iValuesToBeDrawn; i++)
					{
						int normalPointIndex = ((i + iFirstIndex) % m_iPointCount);

						double dValueX;
						double dValueY;

						// Get point values
						if (this.m_pointsType == PointsType.Points)
						{
							dValueX = this.m_aPoints[normalPointIndex].X;
							dValueY = this.m_aPoints[normalPointIndex].Y;

							if (coloringEnabled)
							{
								colorIndices[indexOfDrawingValue] = ((IColorPointInt)this.m_aPoints[normalPointIndex]).ColorInt;
							}
						}
						else
						{
							dValueX = this.m_aPointsWithErrors[normalPointIndex].X;
							dValueY = this.m_aPointsWithErrors[normalPointIndex].Y;

							if (coloringEnabled)
							{
								colorIndices[indexOfDrawingValue] = ((IColorPointInt)this.m_aPointsWithErrors[normalPointIndex]).ColorInt;
							}
						}

						// Same break rule as the line calculation: invalid values in invalid-value
						// mode, equality with the break value otherwise.
						if (m_dataBreaking.HasAnyInvalidValues)
						{
							// If either X or Y is invalid, do not add this point.
							if (ChartTools.IsInvalidDouble(dValueX) || ChartTools.IsInvalidDouble(dValueY))
							{
								continue;
							}
						}
						else
						{
							// If X or Y is the same as the data break point value, do not add this point.
							if (dValueX == m_dataBreaking.m_dValue || dValueY == m_dataBreaking.m_dValue)
							{
								continue;
							}
						}

						// Calculate graphical coordinates from data point
						float pointX;
						float pointY;

						if (xAxisLog)
						{
							if (xReversed)
							{
								pointX = (float)(right - (m_axisX.LogFunction(dValueX) - logXMin) * (graphInnerWidth - 1d) / (logXMax - logXMin));
							}
							else
							{
								pointX = (float)(left + (m_axisX.LogFunction(dValueX) - logXMin) * (graphInnerWidth - 1d) / (logXMax - logXMin));
							}
						}
						else if (xReversed)
						{
							pointX = right - (float)((dValueX - axisXMin) * xScale);
						}
						else
						{
							pointX = left + (float)((dValueX - axisXMin) * xScale);
						}

						if (yAxisLog)
						{
							if (yReversed)
							{
								pointY = axisYAreaTop + (float)((m_axisY.LogFunction(dValueY) - m_axisY.m_dLogMinimum) * innerHeight / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum));
							}
							else
							{
								pointY = axisYAreaTop + axisYAreaHeight - 1f - (float)((m_axisY.LogFunction(dValueY) - m_axisY.m_dLogMinimum) * innerHeight / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum));
							}
						}
						else if (yReversed)
						{
							pointY = axisYAreaTop - (float)((dValueY - yMin) * -yScale);
						}
						else
						{
							pointY = axisYAreaTop + axisYAreaHeight - 1f - (float)((dValueY - yMin) * yScale);
						}

						drawingPoints[indexOfDrawingValue].X = pointX;
						drawingPoints[indexOfDrawingValue++].Y = pointY;

						// Stat.
						if (dValueX < m_stat.XMin)
						{
							m_stat.XMin = dValueX;
						}
						if (dValueX > m_stat.XMax)
						{
							m_stat.XMax = dValueX;
						}
						if (dValueY < m_stat.VisibleYMin)
						{
							m_stat.VisibleYMin = dValueY;
						}
						if (dValueY > m_stat.VisibleYMax)
						{
							m_stat.VisibleYMax = dValueY;
						}
					}
					// Both arrays are trimmed to the kept count so that markers and colors stay
					// aligned.
					if (drawingPoints.Length != indexOfDrawingValue)
					{
						Array.Resize(ref drawingPoints, indexOfDrawingValue);
						Array.Resize(ref colorIndices, indexOfDrawingValue);
					}
				}

				if (m_iPointCount > 0)
				{
					m_stat.StatDataValid = true;
				}
				else
				{
					m_stat.StatDataValid = false;
				}

				// iValuesToBeDrawn is added, so the visible count includes any skipped break
				// points.
				m_stat.VisiblePointCount = m_stat.VisiblePointCount + iValuesToBeDrawn;
				m_stat.PointCount = m_iPointCount;

				if (!xAxisRanging)
				{
					if (segmentIndex == 0)
					{
						m_iPlotCacheNextPointIndex0 = 0;
					}
					else
					{
						m_iPlotCacheNextPointIndex1 = 0;
					}
				}

				calculatedIndices = colorIndices;
				return drawingPoints;
			}
		}

		/// <summary>
		/// Converts error points to pixel positions with error extents in pixels, reading
		/// m_aPointsWithErrors only. Without a limit it starts at the error cache index and
		/// afterwards sets that index to m_iPointCount, so later calls convert only newer points.
		/// With a limit, every point is recomputed and this segment's freeform draw-data lists are
		/// disposed. Returns null with a missing axis or owner, no points, or a failed allocation.
		/// </summary>
		internal virtual SeriesErrorPoint[] CalculateDrawDataPointsForPlotWithErrors(double axisXMin,
			double axisXMax, int graphWidth, int marginLeft, int marginRight, int segmentIndex, double spaceFromTop, int topSpace)
		{
			if (this.m_axisY == null || this.m_axisX == null || m_owner == null)
			{
				return null;
			}

			if (this.m_iPointCount == 0)
			{
				return null;
			}

			float axisYAreaTop;
			float axisYAreaHeight;
			m_axisY.GetGraphSegmentTopAndHeight(out axisYAreaTop, out axisYAreaHeight);

			double xScale = 1;
			double yScale = 1;
			double yMin = m_axisY.m_dMinimum;
			double yMax = m_axisY.m_dMaximum;

			double graphRight = graphWidth - marginRight;
			double graphLeft = marginLeft;
			double graphInnerWidth = graphWidth - graphLeft - marginRight;

			// Calculating positions.
			if (axisXMax - axisXMin != 0)
			{
				xScale = (graphWidth - 1 - marginLeft - marginRight) / (axisXMax - axisXMin);
			}

			if (yMax - yMin != 0)
			{
				yScale = (axisYAreaHeight - 1f) / (yMax - yMin);
			}

			m_axisX.IsRangingActive(segmentIndex);

			// X-Axis ranging in effect.
			if (segmentIndex == 0 && m_axisX.m_scaleBreaks != null && 0 < m_axisX.m_scaleBreaks.Count && m_axisX.m_rangingDrawingArea != null && m_axisX.m_xAxisRangingRules != null)
			{
				graphLeft = m_axisX.m_rangingDrawingArea.m_rectExcludingScaleBreaks.Left;
				graphRight = m_axisX.m_rangingDrawingArea.m_rectExcludingScaleBreaks.Right;
				xScale = m_axisX.m_xAxisRangingRules.m_referenceRuler.m_scaleRatioInInnerArea;
				graphInnerWidth = m_axisX.m_rangingDrawingArea.m_rectExcludingScaleBreaks.Width;
				axisXMin = m_axisX.m_rangingDrawingArea.m_dAxisMinimum;
				axisXMax = m_axisX.m_rangingDrawingArea.m_dAxisMaximum;
			}

			bool xReversed = m_axisX.m_bReversed;
			bool yReversed = m_axisY.m_bReversed;

			// How many values to be drawn in this frame.
			int iValuesToBeDrawn = 0;
			int iFirstIndex = 0;

			if (m_bPointCountLimitEnabled)
			{
				// Redraw all points.
				iValuesToBeDrawn = this.m_iPointCount;
				// With a limit, every point is converted starting at the oldest slot.
				iFirstIndex = this.m_iIndexOfFirstPointInArray;
				if (segmentIndex == 0)
				{
					// Free old graphical objects.
					ExtensionsClass.DisposeItems<DrawData>(m_drawDataPointsForFreeForm);
					ExtensionsClass.DisposeItems<DrawData>(m_drawDatasSegments2);
				}
				else
				{
					// Free old graphical objects.
					ExtensionsClass.DisposeItems<DrawData>(m_drawDataPointsForFreeForm2);
					ExtensionsClass.DisposeItems<DrawData>(m_drawDatasSegmentsErrorBars2);
				}

				if (!m_bLineVisible)
				{
					m_stat.XMax = double.MinValue;
					m_stat.XMin = double.MaxValue;
					m_stat.VisibleYMin = double.MaxValue;
					m_stat.VisibleYMax = double.MinValue;
				}
			}
			else if (segmentIndex == 0)
			{
				iValuesToBeDrawn = this.m_iPointCount - m_iErrorCacheNextPointIndex0;
				iFirstIndex = m_iErrorCacheNextPointIndex0;
			}
			else
			{
				iValuesToBeDrawn = this.m_iPointCount - m_iErrorCacheNextPointIndex1;
				iFirstIndex = m_iErrorCacheNextPointIndex1;
			}

			// Create new graphical array.
			SeriesErrorPoint[] tmp = null;
			// When no new points exist, a zero-length array is returned rather than null.
			try
			{
				tmp = new SeriesErrorPoint[iValuesToBeDrawn];
			}
			catch (OutOfMemoryException)
			{
				System.GC.Collect();
				try
				{
					tmp = new SeriesErrorPoint[iValuesToBeDrawn];
				}
				catch (OutOfMemoryException e)
				{
					if (ExtensionsClass.IsReady(m_owner, false))
					{
						m_owner.SimulateMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "Failed to allocate memory when executing graphics for CalculateDrawDataPointsForPlotWithErrors()", e.StackTrace, false, e);
					}
					return null;
				}
			}

			int indexOfDrawingValue = 0;
			int normalPointIndex = 0;

			double dCurrentValueX = 0;
			double dCurrentValueY = 0;

			// Calculating drawing point coordinates.
			bool tmpLogY = m_axisY.m_scaleType == ScaleType.Logarithmic;
			bool tmpLogX = m_axisX.m_scaleType == ScaleType.Logarithmic;
			double tmpLogXStart = m_axisX.LogFunction(axisXMin);
			double tmpLogXEnd = m_axisX.LogFunction(axisXMax);
			double tmpAxisYAreaHeightDivider = axisYAreaHeight - 1d;
			double logYMin = m_axisY.m_dLogMinimum;
			double logYMax = m_axisY.m_dLogMaximum;
			for (int i = 0; i < iValuesToBeDrawn; i++)
			{
				// Same age-order walk as the other drawing methods.
				normalPointIndex = ((i + iFirstIndex) % this.m_iPointCount);

				// Get point values
				dCurrentValueX = this.m_aPointsWithErrors[normalPointIndex].X;

				// Calculate graphical coordinates from data point
				float pointX;
				float pointY;
				if (tmpLogX)
				{
					if (xReversed)
					{
						pointX = (float)(graphRight - (m_axisX.LogFunction(dCurrentValueX) - tmpLogXStart) * (graphInnerWidth - 1d) / (tmpLogXEnd - tmpLogXStart));
						// Log extents are the pixel distances between the point and the mapped
						// value minus or plus the error, so they follow the log scale.
						tmp[indexOfDrawingValue].ErrorXMinus = pointX - (float)(graphRight - (m_axisX.LogFunction(dCurrentValueX - this.m_aPointsWithErrors[normalPointIndex].ErrorXMinus) - tmpLogXStart) * (graphInnerWidth - 1d) / (tmpLogXEnd - tmpLogXStart));
						tmp[indexOfDrawingValue].ErrorXPlus = (float)(graphRight - (m_axisX.LogFunction(dCurrentValueX + this.m_aPointsWithErrors[normalPointIndex].ErrorXPlus) - tmpLogXStart) * (graphInnerWidth - 1d) / (tmpLogXEnd - tmpLogXStart)) - pointX;
					}
					else
					{
						pointX = (float)(graphLeft + (m_axisX.LogFunction(dCurrentValueX) - tmpLogXStart) * (graphInnerWidth - 1d) / (tmpLogXEnd - tmpLogXStart));
						tmp[indexOfDrawingValue].ErrorXMinus = pointX - (float)(graphLeft + (m_axisX.LogFunction(dCurrentValueX - this.m_aPointsWithErrors[normalPointIndex].ErrorXMinus) - tmpLogXStart) * (graphInnerWidth - 1d) / (tmpLogXEnd - tmpLogXStart));
						tmp[indexOfDrawingValue].ErrorXPlus = (float)(graphLeft + (m_axisX.LogFunction(dCurrentValueX + this.m_aPointsWithErrors[normalPointIndex].ErrorXPlus) - tmpLogXStart) * (graphInnerWidth - 1d) / (tmpLogXEnd - tmpLogXStart)) - pointX;
					}
				}
				else if (xReversed)
				{
					// Linear extents are the error times the scale, negated for a reversed axis.
					// Example: scale 4 and ErrorXMinus 2.5 give 10 pixels, or -10 when reversed.
					pointX = (float)(graphRight - (dCurrentValueX - axisXMin) * xScale);
					tmp[indexOfDrawingValue].ErrorXMinus = (float)(this.m_aPointsWithErrors[normalPointIndex].ErrorXMinus * -xScale);
					tmp[indexOfDrawingValue].ErrorXPlus = (float)(this.m_aPointsWithErrors[normalPointIndex].ErrorXPlus * -xScale);
				}
				else
				{
					pointX = (float)(graphLeft + (dCurrentValueX - axisXMin) * xScale);
					tmp[indexOfDrawingValue].ErrorXMinus = (float)(this.m_aPointsWithErrors[normalPointIndex].ErrorXMinus * xScale);
					tmp[indexOfDrawingValue].ErrorXPlus = (float)(this.m_aPointsWithErrors[normalPointIndex].ErrorXPlus * xScale);
				}

				dCurrentValueY = this.m_aPointsWithErrors[normalPointIndex].Y;
				if (tmpLogY)
				{
					if (yReversed)
					{
						// Reversed log Y: the minus extent is measured from the point to the lower
						// value's pixel, and the plus extent from the higher value's pixel back to
						// the point.
						pointY = axisYAreaTop + (float)((m_axisY.LogFunction(dCurrentValueY) - logYMin) * tmpAxisYAreaHeightDivider / (logYMax - logYMin));
						tmp[indexOfDrawingValue].ErrorYMinus = axisYAreaTop + (float)((m_axisY.LogFunction(dCurrentValueY - this.m_aPointsWithErrors[normalPointIndex].ErrorYMinus) - logYMin) * tmpAxisYAreaHeightDivider / (logYMax - logYMin)) - pointY;
						tmp[indexOfDrawingValue].ErrorYPlus = pointY - (axisYAreaTop + (float)((m_axisY.LogFunction(dCurrentValueY + this.m_aPointsWithErrors[normalPointIndex].ErrorYPlus) - logYMin) * tmpAxisYAreaHeightDivider / (logYMax - logYMin)));
					}
					else
					{
						pointY = axisYAreaTop + axisYAreaHeight - 1f - (float)((m_axisY.LogFunction(dCurrentValueY) - logYMin) * tmpAxisYAreaHeightDivider / (logYMax - logYMin));
						tmp[indexOfDrawingValue].ErrorYMinus = axisYAreaTop + axisYAreaHeight - 1f - (float)((m_axisY.LogFunction(dCurrentValueY - this.m_aPointsWithErrors[normalPointIndex].ErrorYMinus) - logYMin) * tmpAxisYAreaHeightDivider / (logYMax - logYMin)) - pointY;
						tmp[indexOfDrawingValue].ErrorYPlus = pointY - (axisYAreaTop + axisYAreaHeight - 1f - (float)((m_axisY.LogFunction(dCurrentValueY + this.m_aPointsWithErrors[normalPointIndex].ErrorYPlus) - logYMin) * tmpAxisYAreaHeightDivider / (logYMax - logYMin)));
					}
				}
				else if (yReversed)
				{
					pointY = axisYAreaTop - (float)((dCurrentValueY - yMin) * -yScale);
					tmp[indexOfDrawingValue].ErrorYMinus = this.m_aPointsWithErrors[normalPointIndex].ErrorYMinus * -yScale;
					tmp[indexOfDrawingValue].ErrorYPlus = this.m_aPointsWithErrors[normalPointIndex].ErrorYPlus * -yScale;
				}
				else
				{
					// Normal linear Y: the extents are the error times yScale, and positions count
					// up from the bottom row as in the line calculation.
					pointY = axisYAreaTop + axisYAreaHeight - 1f - (float)((dCurrentValueY - yMin) * yScale);
					tmp[indexOfDrawingValue].ErrorYMinus = this.m_aPointsWithErrors[normalPointIndex].ErrorYMinus * yScale;
					tmp[indexOfDrawingValue].ErrorYPlus = this.m_aPointsWithErrors[normalPointIndex].ErrorYPlus * yScale;
				}

				// The output reuses SeriesErrorPoint to carry the pixel X, pixel Y and the four
				// pixel extents.
				tmp[indexOfDrawingValue].X = pointX;
				tmp[indexOfDrawingValue].Y = pointY;

				indexOfDrawingValue++;

				// Stat.
				if (dCurrentValueX < m_stat.XMin)
				{
					m_stat.XMin = dCurrentValueX;
				}
				if (dCurrentValueX > m_stat.XMax)
				{
					m_stat.XMax = dCurrentValueX;
				}
				if (dCurrentValueY < m_stat.VisibleYMin)
				{
					m_stat.VisibleYMin = dCurrentValueY;
				}
				if (dCurrentValueY > m_stat.VisibleYMax)
				{
					m_stat.VisibleYMax = dCurrentValueY;
				}
			}

			if (m_iPointCount > 0)
			{
				m_stat.StatDataValid = true;
			}
			else
			{
				m_stat.StatDataValid = false;
			}

			m_stat.VisiblePointCount = m_stat.VisiblePointCount + iValuesToBeDrawn;
			m_stat.PointCount = m_iPointCount;

			// The next call starts after the last converted point.
			if (segmentIndex == 0)
			{
				m_iErrorCacheNextPointIndex0 = m_iPointCount;
			}
			else
			{
				m_iErrorCacheNextPointIndex1 = m_iPointCount;
			}
			return tmp;
		}

		/// <summary>
		/// Reads a storage slot, not an age position, and includes the point's Tag. An index
		/// outside the array falls back to the base class.
		/// </summary>
		internal override PointDouble2D GetDataPointAt(int i)
		{
			if (this.m_pointsType == PointsType.Points)
			{
				if (this.m_aPoints != null && i >= 0 && i < this.m_aPoints.Length)
				{
					return new PointDouble2D(m_aPoints[i].X, m_aPoints[i].Y, m_aPoints[i].Tag);
				}
			}
			else
			{
				if (this.m_aPointsWithErrors != null && i >= 0 && i < this.m_aPointsWithErrors.Length)
				{
					return new PointDouble2D(m_aPointsWithErrors[i].X, m_aPointsWithErrors[i].Y, m_aPointsWithErrors[i].Tag);
				}
			}
			return base.GetDataPointAt(i);
		}

		/// <summary>
		/// Returns the Y pixel a cursor at x should take, given a coordinate solve result, and may
		/// move x onto the result's X. Within one pixel of NearestX, x snaps to it and Y is the
		/// middle of CoordTop and CoordBottom. Otherwise Y is interpolated on the segment before
		/// the result or the one after it, depending on which side x lies; a reversed X axis flips
		/// the side. Without snapToNearest, only the middle Y is returned.
		/// </summary>
		internal override int SolveDataPointIndexAtXForCursorJumpAction(ref float x, bool forward, LineSeriesCoordinateSolveResult result, DigitalLineSeriesCoordinateSolveResult legacy, bool snapToNearest, double axisXMinimum, double axisXMaximum, AxisDrawingArea drawingArea = null)
		{
			// A drawing area supplies its own axis range, which replaces the range passed in.
			if (drawingArea != null)
			{
				axisXMinimum = drawingArea.m_dAxisMinimum;
				axisXMaximum = drawingArea.m_dAxisMaximum;
			}

			int pointCount = GetPointCount();
			int returnValue = 0;
			if (snapToNearest)
			{
				float startX = result.NearestX;
				float endX = result.NearestX;
				float deltaX;
				float deltaY;
				float startY;
				float endY;
				PointDouble2D pt1;
				PointDouble2D pt2;
				int tolerance = 1;

				if (MathRoutines.RoundToInt(x) - tolerance <= result.NearestX && MathRoutines.RoundToInt(x) + tolerance >= result.NearestX)
				{
					x = result.NearestX;
					// Example: CoordTop 100 and CoordBottom 140 give 120.
					returnValue = MathRoutines.RoundToInt((result.CoordTop + result.CoordBottom) / 2f);
				}
				else if (result.NearestX < x && m_axisX.m_bReversed || x < result.NearestX && !m_axisX.m_bReversed)
				{
					// Nearest X is before X
					if (result.MinIndex - 1 < 0)
					{
						// There is no segment before the first point, so x snaps to NearestX
						// instead.
						x = result.NearestX;
						returnValue = MathRoutines.RoundToInt((result.CoordTop + result.CoordBottom) / 2f);
					}
					else
					{
						pt1 = GetDataPointAt(result.MinIndex - 1);
						pt2 = GetDataPointAt(result.MinIndex);

						// The pixel start and end of the segment come from
						// CalculatePtValueAndAxisValues, which takes continuity over scale breaks
						// and the drawing area into account.
						CalculatePtValueAndAxisValues(pt1, pt2, m_bContinuousOverScaleBreak, out deltaX, out deltaY, out startX, out endX, out startY, out endY, drawingArea);

						// Segments less than one pixel wide are treated as vertical and use the
						// mean of their end Y values.
						if (-1f < deltaX && deltaX < 1f)
						{
							// Vertical segment
							returnValue = (int)((startY + endY) / 2f);
						}
						else
						{
							// Example: start (10, 50), deltas 20 and 40, and x = 15 give 50 + 5 /
							// 20 * 40 = 60.
							returnValue = (int)(startY + (x - startX) / deltaX * deltaY);
							// When startY is outside the int range, the value is recomputed from
							// the end of the segment.
							if (startY < int.MinValue || int.MaxValue < startY)
							{
								returnValue = (int)(endY - (endX - x) / deltaX * deltaY);
							}
						}
					}
				}
				else
				{
					// Nearest X is after X
					int nextSegmentIndex = result.MinIndex + result.PointCount - 1;
					// The next segment starts at the last point of the result's run.
					if (nextSegmentIndex < pointCount - 1)
					{
						pt1 = GetDataPointAt(nextSegmentIndex);
						pt2 = GetDataPointAt(nextSegmentIndex + 1);

						CalculatePtValueAndAxisValues(pt1, pt2, m_bContinuousOverScaleBreak, out deltaX, out deltaY, out startX, out endX, out startY, out endY, drawingArea);

						if (-1f < deltaX && deltaX < 1f)
						{
							// Vertical segment
							returnValue = (int)(endY + (endX - x) / deltaX * deltaY);
						}
						else
						{
							returnValue = (int)(startY + (x - startX) / deltaX * deltaY);
						}
					}
					else
					{
						// There is no later segment, so x snaps to NearestX and Y is the last run
						// point's Y pixel.
						x = result.NearestX;
						PointDouble2D pt = GetDataPointAt(result.MinIndex + result.PointCount - 1);
						returnValue = (int)m_axisY.ValueToScreenCoord(pt.Y);
					}
				}
			}
			else
			{
				returnValue = MathRoutines.RoundToInt((result.CoordTop + result.CoordBottom) / 2f);
			}
			return returnValue;
		}

		internal void CacheForSmoothDrawingTypes()
		{
			// Builds the shape from the current line style; it must run again after that style
			// changes for the cache to match.
			m_cachedLineShape = ChartTools.CreateLineShape(this.m_lineStyle);
		}

		internal override void FreeDrawData(bool bFreeDataObject = false)
		{
			// Zeroing every next-point index makes the next drawing calls start again from the
			// first point. The freeform lists are disposed before the base class frees its own
			// draw data.
			m_iLineCacheNextPointIndex0 = 0;
			m_iLineCacheNextPointIndex1 = 0;
			m_iErrorCacheNextPointIndex0 = 0;
			m_iErrorCacheNextPointIndex1 = 0;
			m_iPlotCacheNextPointIndex0 = 0;
			m_iPlotCacheNextPointIndex1 = 0;
			m_iGraphicsCacheFirstPointIndex0 = 0;
			m_iGraphicsCacheFirstPointIndex1 = 0;

			DrawData.Dispose(m_drawDataPointsForFreeForm);
			DrawData.Dispose(m_drawDataPointsForFreeForm2);

			DrawData.Dispose(m_drawDatasSegments2);
			DrawData.Dispose(m_drawDatasSegmentsErrorBars2);

			base.FreeDrawData(bFreeDataObject);
		}

		/// <summary>
		/// Each row must have 2 or 4 columns for plain points or 6 for error points. Only the
		/// first 2, or all 6, are read. The series changes only when the loader reports success.
		/// Any exception results in false.
		/// </summary>
		public override bool LoadFromCSV(string file, SeparatorCSV separator)
		{
			// Invalid file names fail before any file access.
			bool bOk = ChartTools.IsValidFileName(file);
			if (!bOk)
			{
				return false;
			}

			try
			{
				char separatorForValues;
				char decimalSeparator;
				// Splits the separator setting into the value separator used to split rows and a
				// decimal separator.
				ChartTools.ParseCSVSeparator(separator, out separatorForValues, out decimalSeparator);
				if (this.m_pointsType == PointsType.Points)
				{
					var points = new List<SeriesPoint>();
					// The callback returns false to reject a row. Item1 reports overall success,
					// and only then is the collected list applied.
					if (ChartTools.LoadLinesFromCsvFile(file, separator, line =>
					{
						string[] cols = line.Split(separatorForValues);
						if (cols.Length != 2 && cols.Length != 4)
						{
							return false;
						}
						SeriesPoint point = new SeriesPoint();
						point.X = this.StringToDouble(cols[0]);
						point.Y = this.StringToDouble(cols[1]);
						points.Add(point);
						return true;
					}).Item1)
					{
						// Setting Points goes through the dependency property, so
						// SetPointsInternal applies the limit and resets the caches.
						this.Points = points.ToArray();
					}
					else
					{
						bOk = false;
					}
				}
				else
				{
					var points = new List<SeriesErrorPoint>();
					if (ChartTools.LoadLinesFromCsvFile(file, separator, line =>
					{
						string[] cols = line.Split(separatorForValues);
						if (cols.Length != 6)
						{
							return false;
						}
						SeriesErrorPoint point = new SeriesErrorPoint();
						point.X = this.StringToDouble(cols[0]);
						point.Y = this.StringToDouble(cols[1]);
						point.ErrorXMinus = this.StringToDouble(cols[2]);
						point.ErrorXPlus = this.StringToDouble(cols[3]);
						point.ErrorYMinus = this.StringToDouble(cols[4]);
						point.ErrorYPlus = this.StringToDouble(cols[5]);
						points.Add(point);
						return true;
					}).Item1)
					{
						// Error points take the same route through PointsWithErrors.
						this.PointsWithErrors = points.ToArray();
					}
					else
					{
						bOk = false;
					}
				}
			}
			catch
			{
				// Any exception, including one from parsing, becomes false; when it occurs before
				// the property is set, the series keeps its old data.
				bOk = false;
			}

			return bOk;
		}

		/// <summary>
		/// Writes a header row and then every counted point of the active store in age order, with
		/// the decimal separator applied. Exceptions from creating or writing the file are not
		/// caught here. If the active array is null, the file is created with no rows and true is
		/// still returned.
		/// </summary>
		public override bool SaveToCSV(string file, SeparatorCSV separator)
		{
			bool savingSuccessful = false;

			// Missing directories are created before the file is opened.
			ChartTools.CreateFileDirectoryHierarchyWhichDoesNotExistYet(file);
			using (StreamWriter stream = File.CreateText(file))
			{
				if (this.m_aPoints != null && this.m_pointsType == PointsType.Points)
				{
					int iVisiblePointCount = this.m_aPoints.Length;
					SeriesPoint point;
					char separatorForText;
					char decimalSeparator;

					ChartTools.ParseCSVSeparator(separator, out separatorForText, out decimalSeparator);

					//header
					stream.WriteLine(string.Concat("x", separatorForText.ToString(), "y"));

					for (int i = 0; i < this.m_iPointCount; i++)
					{
						// Age order: slot (oldest index + i) modulo capacity. Example: capacity 5,
						// oldest index 2 and 5 points write slots 2, 3, 4, 0, 1.
						point = this.m_aPoints[(this.m_iIndexOfFirstPointInArray + i) % iVisiblePointCount];

						string s = string.Format(string.Concat("{0}", separatorForText.ToString(), "{1}"),
									ChartTools.DoubleToString(point.X, decimalSeparator),
									ChartTools.DoubleToString(point.Y, decimalSeparator));

						stream.WriteLine(s);
					}
				}
				else if (this.m_aPointsWithErrors != null && this.m_pointsType == PointsType.ErrorPoints)
				{
					int iVisiblePointCount = this.m_aPointsWithErrors.Length;
					SeriesErrorPoint point;
					char separatorForText;
					char decimalSeparator;

					ChartTools.ParseCSVSeparator(separator, out separatorForText, out decimalSeparator);

					//header
					stream.WriteLine(string.Concat(new string[] { "x", separatorForText.ToString(), "y", separatorForText.ToString(),
									"errorXMinus", separatorForText.ToString(), "errorXPlus", separatorForText.ToString(),
									"errorYMinus", separatorForText.ToString(), "errorYPlus" }));

					for (int i = 0; i < this.m_iPointCount; i++)
					{
						// Same age-order walk for error points, writing all six values per row.
						point = this.m_aPointsWithErrors[(this.m_iIndexOfFirstPointInArray + i) % iVisiblePointCount];

						string s = string.Format(string.Concat(new string[] { "{0}", separatorForText.ToString(), "{1}", separatorForText.ToString(),
													"{2}", separatorForText.ToString(), "{3}", separatorForText.ToString(),
													"{4}", separatorForText.ToString(), "{5}" }),
									ChartTools.DoubleToString(point.X, decimalSeparator),
									ChartTools.DoubleToString(point.Y, decimalSeparator),
									ChartTools.DoubleToString(point.ErrorXMinus, decimalSeparator),
									ChartTools.DoubleToString(point.ErrorXPlus, decimalSeparator),
									ChartTools.DoubleToString(point.ErrorYMinus, decimalSeparator),
									ChartTools.DoubleToString(point.ErrorYPlus, decimalSeparator));

						stream.WriteLine(s);
					}
				}
				savingSuccessful = true;
			}
			return savingSuccessful;
		}

		/// <summary>
		/// Recreates the non-serialized lists, which deserialization leaves null, so that drawing
		/// and Clear can use them again.
		/// </summary>
		[System.Runtime.Serialization.OnDeserialized]
		protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			m_drawDataPointsForFreeForm = new List<DrawData>();
			m_drawDataPointsForFreeForm2 = new List<DrawData>();
			m_drawDatasSegments2 = new List<DrawData>();
			m_drawDatasSegmentsErrorBars2 = new List<DrawData>();
		}

		/// <summary>
		/// Gets or sets series points. This is a dependency property.
		/// </summary>
		[Description("Gets or sets series points. This is a dependency property.")]
		public SeriesPoint[] Points
		{
			get
			{
				// Reads the property value, which the internal paths keep in step with m_aPoints
				// by republishing it after changes.
				return (SeriesPoint[])GetValue(PointsProperty);
			}
			set
			{
				this.SetValue(PointsProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets series points with error tolerance indicators. This is a dependency property.
		/// </summary>
		[Description("Gets or sets series points with error tolerance indicators. This is a dependency property.")]
		public SeriesErrorPoint[] PointsWithErrors
		{
			get
			{
				return (SeriesErrorPoint[])GetValue(PointsWithErrorsProperty);
			}
			set
			{
				this.SetValue(PointsWithErrorsProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets points type. This is a dependency property.
		/// </summary>
		[Description("Gets or sets points type. This is a dependency property.")]
		[DefaultValue(PointsType.Points)]
		public PointsType PointsType
		{
			get
			{
				return (PointsType)GetValue(PointsTypeProperty);
			}
			set
			{
				this.SetValue(PointsTypeProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets error bars. This is a dependency property.
		/// </summary>
		[Description("Gets or sets error bars. This is a dependency property.")]
		public ErrorBarSettings ErrorBars
		{
			get
			{
				return (ErrorBarSettings)GetValue(ErrorBarsProperty);
			}
			set
			{
				this.SetValue(ErrorBarsProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets if limit point count by dropping oldest points. This is a dependency property.
		/// </summary>
		[Description("Gets or sets if limit point count by dropping oldest points. This is a dependency property.")]
		[DefaultValue(false)]
		public bool PointCountLimitEnabled
		{
			get
			{
				return (bool)GetValue(PointCountLimitEnabledProperty);
			}
			set
			{
				this.SetValue(PointCountLimitEnabledProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets point count limit. This is a dependency property.
		/// </summary>
		[Description("Gets or sets point count limit. This is a dependency property.")]
		[DefaultValue(100)]
		public int PointCountLimit
		{
			get
			{
				return (int)GetValue(PointCountLimitProperty);
			}
			set
			{
				this.SetValue(PointCountLimitProperty, value);
			}
		}

		public PointColoringTarget IndividualPointColoring
		{
			get
			{
				// The getter returns the field set by IndividualPointColoringPropertyChanged; the
				// setter goes through the dependency property so that the callback runs.
				return m_eColoringSource;
			}
			set
			{
				this.SetValue(IndividualPointColoringProperty, value);
			}
		}

		/// <summary>
		/// Index of oldest point in Points array.
		/// </summary>
		[Description("Index of oldest point in Points array.")]
		public int OldestPointIndex
		{
			get
			{
				// Read-only view of the dependency property, which is set through SetCurrentValue
				// when the ring is reordered or cleared.
				return (int)GetValue(OldestPointIndexProperty);
			}
		}

		/// <summary>
		/// Cursor tracking enabled. This is a dependency property.
		/// </summary>
		[Description("Cursor tracking enabled. This is a dependency property.")]
		[DefaultValue(false)]
		public bool CursorTrackEnabled
		{
			get
			{
				return (bool)GetValue(CursorTrackEnabledProperty);
			}
			set
			{
				this.SetValue(CursorTrackEnabledProperty, value);
			}
		}

		/// <summary>
		/// Meant for creating copies with System.Windows.DependencyObject functionality like Binding.
		/// </summary>
		/// <returns>A new instance of the freezable created with its default constructor.</returns>
		protected override Freezable CreateInstanceCore()
		{
			// Freezable factory; the copy starts from the parameterless constructor.
			return new FreeformPointLineSeries();
		}

		/// <summary>
		/// Defines the Points Dependency Property.
		/// </summary>
		public static readonly DependencyProperty PointsProperty =
			DependencyProperty.Register("Points", typeof(SeriesPoint[]), typeof(FreeformPointLineSeries),
			new PropertyMetadata(null, PointsPropertyChanged));

		/// <summary>
		/// Defines the PointsWithErrors Dependency Property.
		/// </summary>
		public static readonly DependencyProperty PointsWithErrorsProperty =
			DependencyProperty.Register("PointsWithErrors", typeof(SeriesErrorPoint[]), typeof(FreeformPointLineSeries),
			new PropertyMetadata(null, PointsWithErrorsPropertyChanged));

		/// <summary>
		/// Defines the PointsType dependency property.
		/// </summary>
		public static readonly DependencyProperty PointsTypeProperty =
			DependencyProperty.Register("PointsType", typeof(PointsType), typeof(FreeformPointLineSeries),
				new PropertyMetadata(PointsType.Points, PointsTypePropertyChanged));

		/// <summary>
		/// Defines the ErrorBars dependency property.
		/// </summary>
		public static readonly DependencyProperty ErrorBarsProperty =
			DependencyProperty.Register("ErrorBars", typeof(ErrorBarSettings), typeof(FreeformPointLineSeries),
				new PropertyMetadata(null, ErrorBarPropertyChanged));

		/// <summary>
		/// Defines the PointCountLimitEnabled dependency property.
		/// </summary>
		public static readonly DependencyProperty PointCountLimitEnabledProperty =
			DependencyProperty.Register("PointCountLimitEnabled", typeof(bool), typeof(FreeformPointLineSeries),
				new PropertyMetadata(false, PointCountLimitEnabledPropertyChanged));

		/// <summary>
		/// Defines the PointCountLimit dependency property.
		/// </summary>
		public static readonly DependencyProperty PointCountLimitProperty =
			ChartNode.RegisterProperty<int, FreeformPointLineSeries>("PointCountLimit", 100,
				new PropertyChangedCallback(PointCountLimitPropertyChanged), new ChartNode.CoerceValue(PointCountLimitCoerce), null);

		/// <summary>
		/// Defines the OldestPointIndex dependency property.
		/// </summary>
		public static readonly DependencyProperty OldestPointIndexProperty =
			DependencyProperty.Register("OldestPointIndex", typeof(int), typeof(FreeformPointLineSeries),
				new PropertyMetadata(0, UserInteractiveObject.InvalidateCallback));

		/// <summary>
		/// Defines the IndividualPointColoring dependency property.
		/// </summary>
		public static readonly DependencyProperty IndividualPointColoringProperty =
			DependencyProperty.Register("IndividualPointColoring", typeof(PointColoringTarget), typeof(FreeformPointLineSeries),
				new PropertyMetadata(PointColoringTarget.Off, IndividualPointColoringPropertyChanged));

		/// <summary>
		/// Defines the CursorTrackEnabled dependency property.
		/// </summary>
		public static readonly DependencyProperty CursorTrackEnabledProperty =
			ChartNode.RegisterProperty<bool, FreeformPointLineSeries>("CursorTrackEnabled", true,
				new PropertyChangedCallback(UserInteractiveObject.RedrawCallback), null, null);

		/// <summary>
		/// Property callback for Points. Returning on a matching reference lets internal code
		/// publish arrays it has already stored without running SetPointsInternal again. A new
		/// array is adopted, PointCount is republished with the possibly trimmed count, and a
		/// change notification follows.
		/// </summary>
		static void PointsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			FreeformPointLineSeries series = (FreeformPointLineSeries)d;

			SeriesPoint[] oTmpPoints = (SeriesPoint[])e.NewValue;

			if (series.m_aPoints == oTmpPoints)
			{
				return;
			}

			series.SetPointsInternal(oTmpPoints);
			series.SetCurrentValue(PointCountProperty, series.m_iPointCount);

			series.NotifyChanged(32u, null);
		}

		/// <summary>
		/// Same pattern for PointsWithErrors: the same-reference check guards against re-entry, and
		/// the error-point store is adopted and trimmed.
		/// </summary>
		static void PointsWithErrorsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			FreeformPointLineSeries series = (FreeformPointLineSeries)d;

			SeriesErrorPoint[] oTmpPoints = (SeriesErrorPoint[])e.NewValue;

			if (series.m_aPointsWithErrors == oTmpPoints)
			{
				return;
			}

			series.SetPointsWithErrorsInternal(oTmpPoints);
			series.SetCurrentValue(PointCountProperty, series.m_iPointCount);

			series.NotifyChanged(32u, null);
		}

		/// <summary>
		/// Switches the live store and restores its remembered count; no data is moved.
		/// </summary>
		internal static void PointsTypePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			FreeformPointLineSeries series = d as FreeformPointLineSeries;
			PointsType pointsType = (PointsType)e.NewValue;
			series.SetPointsTypeInternal(pointsType);

			series.NotifyChanged(32u, null);
		}

		/// <summary>
		/// The object already held is ignored; any other value replaces and re-owns the settings.
		/// </summary>
		internal static void ErrorBarPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			FreeformPointLineSeries series = (FreeformPointLineSeries)d;

			ErrorBarSettings oValue = (ErrorBarSettings)e.NewValue;

			if (series.m_errorBarSettings == oValue)
			{
				return;
			}

			series.SetErrorBarsInternal(oValue);

			series.NotifyChanged(32u, null);
		}

		/// <summary>
		/// Passes the new flag on; the ring is built or unrolled before the flag is stored.
		/// </summary>
		internal static void PointCountLimitEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			FreeformPointLineSeries series = (FreeformPointLineSeries)d;

			bool value = (bool)e.NewValue;

			series.SetPointCountLimitEnabledInternal(value);

			series.NotifyChanged(32u, null);
		}

		/// <summary>
		/// The coerced value arrives here, so it is at least 1.
		/// </summary>
		internal static void PointCountLimitPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			FreeformPointLineSeries series = (FreeformPointLineSeries)d;
			int value = (int)e.NewValue;

			series.SetPointCountLimitInternal(value);

			series.NotifyChanged(32u, null);
		}

		/// <summary>
		/// Only a real change updates the field and raises a notification.
		/// </summary>
		internal static void IndividualPointColoringPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			FreeformPointLineSeries series = (FreeformPointLineSeries)d;
			PointColoringTarget m = (PointColoringTarget)e.NewValue;
			if (series.m_eColoringSource != m)
			{
				series.m_eColoringSource = m;
				series.NotifyChanged(0u, null);
			}
		}

		/// <summary>
		/// Example: 0 and -5 both become 1, while 50 stays 50.
		/// </summary>
		internal static object PointCountLimitCoerce(DependencyObject d, object value)
		{
			int limitValue = (int)value;
			if (limitValue < 1)
			{
				limitValue = 1;
			}
			return limitValue;
		}

		#region ITrackCursorModeSolver Member

		/// <summary>
		/// Scans storage slots 0..count-1 and keeps Y values whose X lies in the inclusive range,
		/// skipping Y = 0 when ignoreZeros is set. Returns false only for a null store. When
		/// nothing matches, it still returns true with yMin at MaxValue and yMax at MinValue, so
		/// callers can detect that case by yMin &gt; yMax.
		/// </summary>
		public override bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax, bool ignoreZeros)
		{
			double tmpYMin = double.MaxValue;
			double tmpYMax = double.MinValue;
			double tmpY;
			double x;

			if (this.m_pointsType == PointsType.Points)
			{
				if (m_aPoints == null)
				{
					yMin = tmpYMin;
					yMax = tmpYMax;
					return false;
				}

				for (int p = 0; p < m_iPointCount; p++)
				{
					x = m_aPoints[p].X;
					if (xRangeMin <= x && x <= xRangeMax)
					{

						tmpY = m_aPoints[p].Y;
						if ((ignoreZeros && tmpY != 0) || !ignoreZeros)
						{
							if (tmpY > tmpYMax)
							{
								tmpYMax = tmpY;
							}
							if (tmpY < tmpYMin)
							{
								tmpYMin = tmpY;
							}
						}
					}
				}
			}

			else if (this.m_pointsType == PointsType.ErrorPoints)
			{
				if (m_aPointsWithErrors == null)
				{
					yMin = tmpYMin;
					yMax = tmpYMax;
					return false;
				}

				for (int p = 0; p < m_iPointCount; p++)
				{
					x = m_aPointsWithErrors[p].X;
					if (xRangeMin <= x && x <= xRangeMax)
					{
						tmpY = m_aPointsWithErrors[p].Y;
						if ((ignoreZeros && tmpY != 0) || !ignoreZeros)
						{
							if (tmpY > tmpYMax)
							{
								tmpYMax = tmpY;
							}
							if (tmpY < tmpYMin)
							{
								tmpYMin = tmpY;
							}
						}
					}
				}
			}

			yMin = tmpYMin;
			yMax = tmpYMax;

			return true;
		}

		/// <summary>
		/// Same scan with one excluded Y value, tested by equality. A NaN ignore value never equals
		/// anything, so then nothing is excluded.
		/// </summary>
		public override bool GetMinMaxFromXRangeIgnoreValue(out double yMin, out double yMax, double xRangeMin, double xRangeMax, double dIgnoreValue)
		{
			double tmpYMin = double.MaxValue;
			double tmpYMax = double.MinValue;
			double tmpY;
			double x;

			if (this.m_pointsType == PointsType.Points)
			{
				if (m_aPoints == null)
				{
					yMin = tmpYMin;
					yMax = tmpYMax;
					return false;
				}

				for (int p = 0; p < m_iPointCount; p++)
				{
					x = m_aPoints[p].X;
					if (xRangeMin <= x && x <= xRangeMax)
					{
						tmpY = m_aPoints[p].Y;
						if (tmpY != dIgnoreValue)
						{
							if (tmpY > tmpYMax)
							{
								tmpYMax = tmpY;
							}
							if (tmpY < tmpYMin)
							{
								tmpYMin = tmpY;
							}
						}
					}
				}
			}

			else if (this.m_pointsType == PointsType.ErrorPoints)
			{
				if (m_aPointsWithErrors == null)
				{
					yMin = tmpYMin;
					yMax = tmpYMax;
					return false;
				}

				for (int p = 0; p < m_iPointCount; p++)
				{
					x = m_aPointsWithErrors[p].X;
					if (xRangeMin <= x && x <= xRangeMax)
					{

						tmpY = m_aPointsWithErrors[p].Y;
						if (tmpY != dIgnoreValue)
						{
							if (tmpY > tmpYMax)
							{
								tmpYMax = tmpY;
							}
							if (tmpY < tmpYMin)
							{
								tmpYMin = tmpY;
							}
						}
					}
				}
			}

			yMin = tmpYMin;
			yMax = tmpYMax;

			return true;
		}

		#endregion

		/// <summary>
		/// Brute-force search over the stored slots, in storage order, for the point nearest
		/// (iXPixel, iYPixel) by squared pixel distance. It returns the point's data and its pixel.
		/// When no point is accepted, both come back as NaN.
		/// </summary>
		internal override PointDouble2D GetNearestDataPoint(int iXPixel, int iYPixel, out PointFloat ptNearestPointPixel)
		{
			// Calculate the pixel distance to every data point in this series and pick the nearest one.

			PointFloat p = new PointFloat(iXPixel, iYPixel);
			float nearestPointDistance = float.MaxValue;
			PointFloat nearestPoint = new PointFloat(float.NaN, float.NaN);
			PointDouble2D nearestDataPoint = new PointDouble2D(double.NaN, double.NaN);
			PointFloat curPoint = new PointFloat();
			// Y axis range used to skip points outside this series' segment when
			// m_bLimitYToStackSegment is set.
			double iYMin = m_axisY.m_dMinimum;
			double iYMax = m_axisY.m_dMaximum;
			bool xReversed = m_axisX.m_bReversed;

			for (int iPoint = 0; iPoint < m_iPointCount; iPoint++)
			{
				// Get point data.
				PointDouble2D curPointData = this.GetDataPointAt(iPoint);

				// Limit distance calculations to this series' Y range.
				if (m_bLimitYToStackSegment)
				{
					if (curPointData.Y < iYMin || iYMax < curPointData.Y)
					{
						continue;
					}
				}

				// Where this point lies in pixel coordinates?
				curPoint.X = xReversed ? m_axisX.ValueToScreenCoord(curPointData.X, false, null) + 0.5f - 1f : m_axisX.ValueToScreenCoord(curPointData.X, false, null) + 0.5f;

				// The pixel X is shifted by half a pixel, or half a pixel less one on a reversed
				// axis, and a NaN pixel X skips the point. Example: a point at pixel 120.3 gives
				// 120.8, or 119.8 when reversed.
				if (!float.IsNaN(curPoint.X))
				{
					// Y is rounded to the nearest whole pixel.
					curPoint.Y = (float)Math.Floor(m_axisY.ValueToScreenCoord(curPointData.Y) + 0.5f);

					float distance = MathRoutines.SquaredDistance(curPoint, p);
					// Strict comparison: of points at equal distance, the first one wins.
					if (distance < nearestPointDistance)
					{
						// With multiple data points at the same distance, the first one is kept.
						nearestPointDistance = distance;
						nearestPoint = curPoint;
						nearestDataPoint = curPointData;
					}
				}
			}

			ptNearestPointPixel = nearestPoint;
			return nearestDataPoint;
		}

		/// <summary>
		/// Data cursor search. Returns NaN when tracking is off, the series is hidden or it has no
		/// points. In snap mode or with the line hidden, the nearest stored point is used.
		/// Otherwise each segment between consecutive points is measured with
		/// SolveDistanceToLineSegment inside the drawing area under the cursor, so the cursor can
		/// land between points. Data-break points split the line, and the valid point next to a
		/// break is measured on its own.
		/// </summary>
		PointDouble2D IDataCursor<PointDouble2D>.GetNearestDataPoint(PointFloat ptPixel, DataCursor.DataCursor dataCursor, out PointFloat nearestPointPixel, out float distance)
		{
			AxisDrawingArea drawingArea = null;
			float shortestDistance = 0;
			PointFloat nearestPixel = new PointFloat();
			PointDouble2D nearestData = new PointDouble2D();

			distance = float.MaxValue;

			if (!m_bEnableCursorTracking || !this.m_bVisible || m_iPointCount < 1)
			{
				nearestPointPixel = new PointFloat(float.NaN, float.NaN);
				return new PointDouble2D(double.NaN, double.NaN);
			}

			// If the cursor is not in interpolation mode, it should always be at exact data point coordinates.
			if (dataCursor.m_bSnapToNearestDataPoint || !this.m_bLineVisible)
			{
				return GetNearestDataPoint((int)ptPixel.X, (int)ptPixel.Y, out nearestPointPixel);
			}

			// Cursor is in interpolation mode, distance to curve is interpolated between previous and next point.
			int iCO = m_axisX.GetSegmentIndexFromCoord(ptPixel.X);
			// Drawing area under the cursor for its X segment; without one, no search is possible.
			drawingArea = m_axisX.GetAxisDrawingArea((int)ptPixel.X, (int)ptPixel.Y, iCO, false);

			if (drawingArea == null)
			{
				nearestPointPixel = new PointFloat(float.NaN, float.NaN);
				return new PointDouble2D(double.NaN, double.NaN);
			}

			// The first point seeds the start of the first segment.
			PointDouble2D ptFirst = GetDataPointAt(0);
			double xFirstPrev = ptFirst.X;
			double yFirstPrev = ptFirst.Y;

			shortestDistance = float.MaxValue;
			nearestPixel = new PointFloat(float.NaN, float.NaN);
			nearestData = new PointDouble2D(double.NaN, double.NaN);

			double iYMin = m_axisY.m_dMinimum;
			double iYMax = m_axisY.m_dMaximum;
			bool bDataBreakingEnabled = m_dataBreaking != null && m_dataBreaking.m_bEnabled;
			// Invalid-value mode detects breaks with double.IsNaN; otherwise equality with the
			// break value marks a break.
			bool bIgnoreValue = bDataBreakingEnabled && m_dataBreaking.HasAnyInvalidValues;
			double dNull = bDataBreakingEnabled ? m_dataBreaking.m_dValue : 0;

			for (int iPoint = 1; iPoint < m_iPointCount; iPoint++)
			{
				// Get point data.
				PointDouble2D curPointData = GetDataPointAt(iPoint);
				double curPointDataX = curPointData.X;
				double curPointDataY = curPointData.Y;

				// Y value is limited to this series' Y range
				if (m_bLimitYToStackSegment)
				{
					// With Y limited to the stack segment, segments lying wholly above or wholly
					// below the Y axis range are skipped.
					if ((yFirstPrev < iYMin && curPointDataY < iYMin) || iYMax < yFirstPrev && iYMax < curPointDataY)
					{
						xFirstPrev = curPointDataX;
						yFirstPrev = curPointDataY;
						continue;
					}
				}

				// Calculate distance between this line fragment and mouse coordinates
				if (bDataBreakingEnabled)
				{
					if (bIgnoreValue)
					{
						// When the segment starts at a break, only its valid end is checked, as a
						// single point.
						if (double.IsNaN(xFirstPrev) || double.IsNaN(yFirstPrev))
						{
							// Break from this point to the next one
							if (!double.IsNaN(curPointDataX) && !double.IsNaN(curPointDataY))
							{
								UpdateNearestPoint(curPointDataX, curPointDataY);
							}

							xFirstPrev = curPointDataX;
							yFirstPrev = curPointDataY;
							continue;
						}
						else if (double.IsNaN(curPointDataX) || double.IsNaN(curPointDataY))
						{
							// Meet line break just now
							if (!double.IsNaN(xFirstPrev) && !double.IsNaN(yFirstPrev))
							{
								UpdateNearestPoint(xFirstPrev, yFirstPrev);
							}

							xFirstPrev = curPointDataX;
							yFirstPrev = curPointDataY;
							continue;
						}
					}
					else
					{
						if (xFirstPrev == dNull || yFirstPrev == dNull)
						{
							// Break from this point to the next one
							if (curPointDataX != dNull && curPointDataY != dNull)
							{
								UpdateNearestPoint(curPointDataX, curPointDataY);
							}

							xFirstPrev = curPointDataX;
							yFirstPrev = curPointDataY;
							continue;
						}
						else if (curPointDataX == dNull || curPointDataY == dNull)
						{
							// Meet line break just now
							if (!double.IsNaN(xFirstPrev) && !double.IsNaN(yFirstPrev))
							{
								UpdateNearestPoint(xFirstPrev, yFirstPrev);
							}

							xFirstPrev = curPointDataX;
							yFirstPrev = curPointDataY;
							continue;
						}
					}
				}

				// Kept so the reference update can be undone when the segment turns out not to be
				// nearer.
				float tmpShortestDistance = shortestDistance;

				bool yValueWasInvalid;
				SolveDistanceToLineSegment(ptPixel, ref shortestDistance, ref nearestPixel, ref nearestData, xFirstPrev,
					yFirstPrev, curPointDataX, curPointDataY, drawingArea, m_bLimitYToStackSegment, out yValueWasInvalid, false);

				if (shortestDistance < tmpShortestDistance)
				{
					// Found a better fit.
					if (nearestData.X == xFirstPrev && nearestData.Y == yFirstPrev)
					{
						// m_oldestPointIndex records the index of the nearer segment's first
						// point.
						m_oldestPointIndex = iPoint - 1;
					}
					else
					{
						m_oldestPointIndex = iPoint - 1;
					}
				}
				else
				{
					// Not a better fit after all, return the previous value of shortest distance.
					shortestDistance = tmpShortestDistance;
				}

				// Set last point coordinates as this fragment's first point values
				xFirstPrev = curPointDataX;
				yFirstPrev = curPointDataY;
			}

			nearestPointPixel = nearestPixel;
			return nearestData;

			// Local function that shares the loop's cursor, drawing area and best-so-far values. A
			// point replaces the best when its squared pixel distance is strictly smaller.
			void UpdateNearestPoint(double iDataPointX, double iDataPointY)
			{
				float coordX = m_axisX.ValueToScreenCoord(iDataPointX, false, drawingArea);
				float coordY = m_axisY.ValueToScreenCoord(iDataPointY);

				PointFloat draftPt = new PointFloat(coordX, coordY);
				float draftPtShortestDistance = MathRoutines.SquaredDistance(ptPixel, draftPt);

				if (draftPtShortestDistance < shortestDistance)
				{
					shortestDistance = draftPtShortestDistance;
					nearestPixel = draftPt;
					nearestData.X = iDataPointX;
					nearestData.Y = iDataPointY;
				}
			}
		}
	}
}

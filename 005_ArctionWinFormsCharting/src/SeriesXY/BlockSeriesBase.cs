using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.DataCursor;
using Arction.WinForms.Charting.EventMarkers;
using Arction.WinForms.Charting.Titles;
using Arction.WinForms.Charting.Views.ViewXY;
namespace Arction.WinForms.Charting.SeriesXY
{
	/// <summary>
	/// Base class for block series.
	/// </summary>
	[Serializable]
	[Description("Base class for block series.")]
	public abstract partial class BlockSeriesBase : SeriesBaseXY, IDataCursor<PointDouble2D>
	{
		internal const Int32 ciSampleBlocksInitCount = 5000;
		#region Public properties

		/// <summary>
		/// Width of line.
		/// </summary>
		[DefaultValue(typeof(float), "1")]
		[Description("Width of line.")]
		public double Width
		{
			get
			{
				if(etmgg) throw new ObjectDisposedException(eexkz.snhnm(7062), eexkz.snhnm(7046));
				return m_dLineWidth;
			}
			set
			{
				if(etmgg) throw new ObjectDisposedException(eexkz.snhnm(7078), eexkz.snhnm(7126));
				// Widths below 1 are clamped to 1.
				if(value < 1.0)
					m_dLineWidth = 1.0;
				else
					m_dLineWidth = value;
				xvryd(this, this, 96u, "");
			}
		}

		/// <summary>
		/// Line color.
		/// </summary>
		[DefaultValue(typeof(Color), "Yellow")]
		[Description("Line color.")]
		public Color Color
		{
			get
			{
				if(etmgg) throw new ObjectDisposedException(eexkz.snhnm(7158), eexkz.snhnm(7142));
				return m_colorRef;
			}
			set
			{
				if(etmgg) throw new ObjectDisposedException(eexkz.snhnm(6918), eexkz.snhnm(6966));
				m_colorRef = value;
				m_colorRD = m_colorRef.xcxbf();
				xvryd(this, this, 96u, "");
			}
		}

		/// <summary>
		/// Series title.
		/// </summary>
		[Description("Series title.")]
		public SeriesTitle Title
		{
			get
			{
				if(etmgg) throw new ObjectDisposedException(eexkz.snhnm(6998), eexkz.snhnm(6982));
				return m_title;
			}
			set
			{
				if(etmgg) throw new ObjectDisposedException(eexkz.snhnm(7014), eexkz.snhnm(6806));
				SetTitle(value);
				xvryd(this, this, 0u, "");
			}
		}

		/// <summary>
		/// Offset y value.
		/// This is added to each data value when rendering.
		/// </summary>
		[Description("Offset y value. This is added to each data value when rendering.")]
		public double OffsetY
		{
			get
			{
				if(etmgg) throw new ObjectDisposedException(eexkz.snhnm(6838), eexkz.snhnm(6822));
				return m_dOffset;
			}
			set
			{
				if(etmgg) throw new ObjectDisposedException(eexkz.snhnm(6904), eexkz.snhnm(6888));
				m_dOffset = value;
				xvryd(this, this, 0u, "");
			}
		}

		/// <summary>
		/// Series event markers.
		/// </summary>
		[Description("Series event markers.")]
		public List<SeriesEventMarker> SeriesEventMarkers
		{
			get
			{
				if(etmgg) throw new System.ObjectDisposedException(eexkz.snhnm(6666), eexkz.snhnm(6714));
				return m_listSeriesEventMarkers;
			}

			set
			{
				if(etmgg) throw new ObjectDisposedException(eexkz.snhnm(6743), eexkz.snhnm(6727));

				// Old markers are disposed before the list is replaced, so the list passed in must
				// not share them.
				foreach(SeriesEventMarker mma in m_listSeriesEventMarkers)
					mma.Dispose();

				m_listSeriesEventMarkers = value;

				if(m_listSeriesEventMarkers != null)
				{
					foreach(SeriesEventMarker mma in m_listSeriesEventMarkers)
					{
						if(mma != null)
						{
							mma.ylogk(this);
						}
					}
				}
				else
					m_listSeriesEventMarkers = new List<SeriesEventMarker>();

				xvryd(this, this, 0u, "");
			}
		}

		/// <summary>
		/// Tells how often the source data is cleared when using X axis scroll mode.
		/// </summary>
		[Description("Tells how often the source data is cleared when using X axis scroll mode.")]
		[DefaultValue(typeof(int), "5")]
		public int ScrollModePointsKeepLevel
		{
			get
			{
				if(etmgg) throw new System.ObjectDisposedException(eexkz.snhnm(6548), eexkz.snhnm(6532));
				return m_iScrollModePointsKeepLevel;
			}
			set
			{
				if(etmgg) throw new System.ObjectDisposedException(eexkz.snhnm(6600), eexkz.snhnm(6648));
				// The value is limited to the range 1 to 100.
				ChartTools.wxpmy(1, 100, ref value, ref value);
				m_iScrollModePointsKeepLevel = value;
			}
		}

		/// <summary>
		/// DataCursor tracking enabled.
		/// </summary>
		[Description("DataCursor tracking enabled.")]
		[DefaultValue(true)]
		public bool CursorTrackEnabled
		{
			get => m_bEnableCursorTracking;
			set
			{
				m_bEnableCursorTracking = value;
				xvryd(this, this, 0u, "");
			}
		}
		#endregion Public properties

		#region Protected variables
		/// <summary>
		/// Line color in ColorRD format.
		/// </summary>
		[NonSerialized]
		internal ColorRD m_colorRD;

		internal LimitYToSegment m_eLimitYToSegment;


		/// <summary>
		/// Series title class instance.
		/// </summary>
		internal SeriesTitle m_title;

		/// <summary>
		/// Line width.
		/// </summary>
		internal double m_dLineWidth = 1.0;

		/// <summary>
		/// How often the source data is cleared when using X axis scroll mode.
		/// </summary>
		internal int m_iScrollModePointsKeepLevel = 5;

		/// <summary>
		/// Series event markers.
		/// </summary>
		internal List<SeriesEventMarker> m_listSeriesEventMarkers = new List<SeriesEventMarker> ();

		/// <summary>
		/// Offset y value.
		/// This is added to each data value when rendering.
		/// </summary>
		internal double m_dOffset;

		/// <summary>
		/// Line color reference.
		/// </summary>
		internal Color m_colorRef;

		/// <summary>
		/// First source data block index of newly added data.
		/// </summary>
		[NonSerialized]
		internal int m_iNewStartIndex;

		/// <summary>
		/// First source data block with data.
		/// </summary>
		[NonSerialized]
		internal int m_iFirstBlock;

		/// <summary>
		/// Last source data block index of newly added data.
		/// </summary>
		[NonSerialized]
		internal int m_iNewEndIndex;

		/// <summary>
		/// First source data block index within X axis range.
		/// </summary>
		[NonSerialized]
		internal int m_iAllStartIndex;

		/// <summary>
		/// Point index to start rendering from.
		/// </summary>
		[NonSerialized]
		internal int m_iRenderIndex;

		[NonSerialized]
		internal int m_iFirstSegmentIndex;

		[NonSerialized]
		internal int m_iRenderCount;

		[NonSerialized]
		internal Int32 m_iBlockCapacity;

		[NonSerialized]
		internal int m_iNextBlock;

		/// <summary>
		/// Count of source data blocks in use.
		/// </summary>
		[NonSerialized]
		internal Int32 m_iBlockCount;

		[NonSerialized]
		internal int m_iScanBlock;

		[NonSerialized]
		internal int m_iScanBlockStart;

		[NonSerialized]
		internal bool m_bDrawRangeValid;

		[NonSerialized]
		internal Int32 m_iBinStartIndex;

		[NonSerialized]
		internal Int32 m_iBinEndIndex;

		[NonSerialized]
		internal Int32 m_iBinPointsLeft;

		[NonSerialized]
		internal double m_dBinFirst;

		[NonSerialized]
		internal double m_dBinLast;

		[NonSerialized]
		internal double m_dBinCache = Double.NaN;

		[NonSerialized]
		internal Int32 m_iDrawStart;

		[NonSerialized]
		internal double[,] m_aDrawSegments;

		[NonSerialized]
		internal double[,] m_aDrawPoints;

		[NonSerialized]
		internal bool m_bDrawWrapped;

		[NonSerialized]
		internal int m_iDrawEnd;

		[NonSerialized]
		internal int m_iDrawCount;

		[NonSerialized]
		internal int m_iSamplesDrawn;

		[NonSerialized]
		internal int m_iDrawLastIndex;

		/// <summary>
		/// Graph width at last draw buffer update.
		/// </summary>
		[NonSerialized]
		internal float m_fLastGraphWidth = float.MinValue;

		[NonSerialized]
		internal Int32 m_iBinningThreshold = 3;

		[NonSerialized]
		internal double m_dLowLimit = double.MinValue;

		[NonSerialized]
		internal double m_dRenderedMinX = double.MaxValue;

		[NonSerialized]
		internal double m_dRenderedMaxX = double.MaxValue;

		[NonSerialized]
		internal bool m_bDataChanged = true;

		[NonSerialized]
		internal int m_iLastBinnedIndex = -1;


		[NonSerialized]
		internal bool[] m_aDirty = new bool[] { true, true }; // Dirty state (x0 and x1 indices).

		[NonSerialized]
		internal bool m_bRefreshAll = true;

		[NonSerialized]
		internal float m_fCachedSize = float.MinValue;

		[NonSerialized]
		internal Int32 m_iCachedIndex = -1;

		internal const int BIN_X0 = 0; // Start of bin on axis0 (x).
		internal const int BIN_Y0 = 1; // value of bin on axis1 (y) and for axis0 left side of bin.
		internal const int BIN_X1 = 2; // Start of next bin on axis0 (x).
		internal const int BIN_Y1 = BIN_Y0 + BIN_X1; // value of next bin on axis1 (y).

		/// <summary>
		/// X axis scroll mode at last draw buffer update.
		/// </summary>
		[NonSerialized]
		internal XAxisScrollMode m_lastScrollMode;

		/// <summary>
		/// X axis reversed state at last draw buffer update.
		/// </summary>
		[NonSerialized]
		internal Boolean m_bLastReversed;

		[NonSerialized]
		internal Single m_fStartCoordX;

		[NonSerialized]
		internal Single m_fEndCoordX;

		[NonSerialized]
		internal Int32 m_iValuesPerPixel;

		[NonSerialized]
		internal Boolean m_bUpdating;

		[NonSerialized]
		internal double m_dLastMinX;

		[NonSerialized]
		internal double m_dLastMaxX;

		/// <summary>
		/// Count of points in source data.
		/// </summary>
		[NonSerialized]
		internal int m_iPointCount;

		[NonSerialized]
		internal double m_dFactorX;

		[NonSerialized]
		internal double m_dFactorY;

		/// <summary>
		/// True when rendering from the binned draw buffer.
		/// </summary>
		[NonSerialized]
		internal bool m_bBinned;

		/// <summary>
		/// Index of first point in each source data block.
		/// </summary>
		[NonSerialized]
		internal Int32[] m_aBlockStartIndex;

		/// <summary>
		/// Statistics of source data.
		/// </summary>
		[NonSerialized]
		internal LineSeriesStat m_stat;

		[NonSerialized]
		internal Arction.RenderingEngine.DrawData m_drawData;

		[NonSerialized]
		internal Arction.RenderingEngine.DrawData m_drawDataExtra;

		[NonSerialized]
		internal bool m_bPending;

		[NonSerialized]
		internal string m_strUpdateReason;
		#endregion Protected variables

		#region Constructors

		/// <summary>
		/// Default constructor.
		/// </summary>
		public BlockSeriesBase()
			: base()
		{
			Construct();
		}

		/// <summary>
		/// Constructor for adding a series to ViewXY.
		/// </summary>
		/// <param name="owner">View</param>
		/// <param name="axisX">Assign to x axis</param>
		/// <param name="axisY">Assign to y axis</param>
		public BlockSeriesBase(Arction.WinForms.Charting.Views.ViewXY.ViewXY owner, AxisX axisX, AxisY axisY)
			: base (owner)
		{
			qqffm = axisY;
			qqffl = axisX;

			qqhfg(owner);

			Construct();
		}
		#endregion Constructors

		/// <summary>
		/// Dispose(bool disposing) executes in two distinct scenarios.
        /// If disposing equals true, the method has been called directly
        /// or indirectly by a user's code. Managed and unmanaged resources
        /// can be disposed.
        /// If disposing equals false, the method has been called by the
        /// runtime from inside the finalizer and you should not reference
        /// other objects. Only unmanaged resources can be disposed.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if(disposing)
			{
				if(m_title != null)
					m_title.Dispose();

				if(m_drawDataExtra != null)
					m_drawDataExtra.Dispose();

				if(m_drawData != null)
					m_drawData.Dispose();

				if(m_listSeriesEventMarkers != null)
				{
					ExtensionsClass.xcxdm(m_listSeriesEventMarkers);
				}

			}
			// References are cleared even when called from the finalizer.
			m_title = null;
			m_drawDataExtra = null;
			m_drawData = null;
			m_listSeriesEventMarkers = null;
		}

		#region Methods

		/// <summary>
		/// Construct instance
		/// </summary>
		protected override void Construct()
		{
			base.Construct();

			//Default preset
			CreateTitle();
			m_iBlockCount = 0;
			m_iPointCount = 0;

			m_colorRD = ColorRD.Yellow;
			m_colorRef = ExtensionsClass.xcxbi(m_colorRD);
		}

		/// <summary>
		/// Create title and assign default texts.
		/// </summary>
		protected virtual void CreateTitle()
		{
			if(m_title != null)
				m_title.Dispose();

			m_title = new SeriesTitle(this);
		}

		/// <summary>
		/// Set title.
		/// </summary>
		/// <param name="Title">New title.</param>
		internal void SetTitle(SeriesTitle Title)
		{
			// The old title is disposed only when a different one is assigned; null leads to a
			// fresh default title.
			if((m_title != null) && (m_title != Title))
				m_title.Dispose();
			m_title = Title;
			if(m_title != null)
				m_title.ylogk(this);
			else
				CreateTitle();
		}

		/// <summary>
		/// Mark data as modified and refresh will update the RenderingEngine`s vertex buffer contents.
		/// </summary>
		public override void InvalidateData()
		{
			if (etmgg) throw new ObjectDisposedException(eexkz.snhnm(5652), eexkz.snhnm(5690));

			m_bDataChanged = true;
			base.InvalidateData();
		}

		internal virtual LineSeriesCoordinateSolveResult SolveCoordinate(Single xCoord, Int32 solveStatusRequired = -1, Boolean isDIP = false)
		{
			if (etmgg) throw new ObjectDisposedException(eexkz.snhnm(5717), eexkz.snhnm(5701));
			if(qqffl == null || qqffm == null || m_iPointCount < 1)
				return new LineSeriesCoordinateSolveResult()
				{
					SolveStatus = LineSeriesSolveStatus.NoPointsFound
				};
			if(isDIP)
				xCoord = DpiHelper.DipToPx(xCoord, true);

			//Lock other threads out of updating during solving the points
			lock(qqgdn)
			{
				if(solveStatusRequired < 0)
					solveStatusRequired = qqffl.mhwpm(xCoord);

				List<eexgc> bList = solveStatusRequired == 0 ? qqffl.qqgto.olkpl : qqffl.qqgto.olkpm;
				eexgc interval = null;
				for(Int32 iii = 0; iii < bList.Count; iii++)
				{
					if(bList[iii].acfol.Left <= xCoord && xCoord <= bList[iii].acfol.Right)
					{
						interval = bList[iii];
						break;
					}
				}

				if(interval == null)
					return new LineSeriesCoordinateSolveResult()
					{
						SolveStatus = LineSeriesSolveStatus.NoPointsFound
					};



				//Convert the screen coordinate back to value
				qqffl.CoordToValue(MathRoutines.RoundToInt(xCoord), out var valueX, false, false);


				//fetch the minimum index of the data source block for the source data index
				var blockIndex = m_iFirstBlock;

				Int32 temp11;
				// minIndex is the point at or before valueX; it and the next point bracket the
				// coordinate.
				var minIndex = uiqif(valueX, out blockIndex, out temp11);

				//we need to find the two points closest to the valueX
				Int32 binIndex = m_aBlockStartIndex[blockIndex];

				double yValue0, yValue1;
				PointDouble2D p0, p1;
				if(uiqhu(minIndex, ref blockIndex, ref binIndex, out p0))
				{
					yValue0 = yValue1 = p0.Y;
				}
				else
				{
					//we could not find a data point that is inside the interval
					return new LineSeriesCoordinateSolveResult()
					{
						SolveStatus = LineSeriesSolveStatus.NoPointsFound
					};
				}

				if(uiqhu(minIndex + 1, ref blockIndex, ref binIndex, out p1))
				{
					if(p1.Y < yValue0)
						yValue0 = p1.Y;
					if(yValue1 < p1.Y)
						yValue1 = p1.Y;
				}
				else
				{
					//otherwise use coordinates of the existing 'p0'
					Single nearestX = (Single)qqffl.mhwpr(p0.X, false, interval);
					Single coordBottom = qqffm.egjfl(p0.Y + m_dOffset);
					return new LineSeriesCoordinateSolveResult()
					{
						SolveStatus = LineSeriesSolveStatus.OK,
						CoordBottom = coordBottom,
						CoordTop = coordBottom,
						MinIndex = minIndex,
						NearestX = nearestX,
						PointCount = 1
					};
				}

				//ensure point0 is left most
				Double value0 = p0.X, value1 = p1.X;
				Single x0 = (Single)qqffl.mhwpr(value0, false, interval);
				Single x1 = (Single)qqffl.mhwpr(value1, false, interval);
				Single y0 = qqffm.egjfl(p0.Y + m_dOffset);
				Single y1 = qqffm.egjfl(p1.Y + m_dOffset);

				LineSeriesCoordinateSolveResult rslt = new LineSeriesCoordinateSolveResult();
				rslt.SolveStatus = LineSeriesSolveStatus.OK;
				rslt.PointCount = 1;
				//find the data point that is closest to the xCoord
				float xDif0 = (float)Math.Abs(x0 - xCoord);
				Single xDif1 = (Single)Math.Abs(x1 - xCoord);
				// A tie goes to the right-hand point.
				if(xDif0 < xDif1)
				{
					//the first one is closer
					rslt.NearestX = isDIP ? DpiHelper.PxToDip(x0, true) : x0;
					rslt.MinIndex = minIndex;
					rslt.CoordBottom = rslt.CoordTop = isDIP ? DpiHelper.PxToDip(y0, false) : y0;
				}
				else
				{
					rslt.NearestX = (isDIP ? DpiHelper.PxToDip(x1, true) : x1);
					rslt.MinIndex = (minIndex + 1);
					rslt.CoordBottom = rslt.CoordTop = (isDIP ? DpiHelper.PxToDip(y1, false) : y1);
				}

				return rslt;
			}
		}

		/// <summary>
		/// This function examines if the specified (screen) coordinates are
		/// over the rendered geometry (lines) of this line series.
		/// </summary>
		/// <param name="x">The screen x-coordinate in pixel format.</param>
		/// <param name="y">The screen y-coordinate in pixel format.</param>
		/// <param name="useDIP">Tells are the 'x' and 'y' using the DIP pixel format.</param>
		/// <returns>True if the (x,y) position is sufficiently close to the line series.</returns>
		public override Boolean IsPositionOver(Int32 x, Int32 y, Boolean useDIP = true)
		{
			if (etmgg) throw new ObjectDisposedException(eexkz.snhnm(5525), eexkz.snhnm(5509));

			if(useDIP)
				y = (Int32)DpiHelper.DipToPx(y, false);
			if(qqfed != null && qqffl != null && qqffm != null && 0 < m_iPointCount && qqffl.CoordToValue(x, out var xValue, false, useDIP))
			{
				qqffl.CoordsToValues(new Int32[] { (Int32)qqffl.qqgts.acfol.Left, (Int32)qqffl.qqgts.acfol.Right }, out var xVal, false);

				// Tolerance in X values: half the line width plus 2 pixels, converted using X
				// values per pixel of the axis.
				double valMul = ((xVal[1] - xVal[0]) / qqffl.qqgts.acfol.Width) * (m_dLineWidth + 2) / 2.0;

				if(xValue < uiqim(0) - valMul)
					return false;
				if(uiqim(m_iPointCount) + valMul < xValue)
					return false;


				Int32 iLast = uiqif(xValue, out var iBlock1, out var iIndexInBlock1);
				if(iLast < 0 || m_iPointCount <= iLast)
					return false;

				iIndexInBlock1 = m_aBlockStartIndex[iBlock1];

				// Find the closest line with pixel accuracy.
				Single pixelCoordToValueFactorX = qqfed.vuair;
				UpdateValuesPerPixel(qqffl.m_dMinimum, qqffl.m_dMaximum, pixelCoordToValueFactorX);
				Single closestLineTolerance = (Single)(m_dLineWidth / 2.0 + 2);

				if(useDIP)
					x = (Int32)DpiHelper.DipToPx(x, true);

				PointFloat xy = new PointFloat((Single)x, (Single)y);
				if(!m_bBinned)
				{
					// Find closest line.
					uiqhu(iLast, ref iBlock1, ref iIndexInBlock1, out var p0);
					Single xCoord0 = float.MaxValue;
					Single xCoord1 = float.MaxValue;

					PointFloat pt0 = new PointFloat(qqffl.ValueToCoord(p0.X, useDIP), qqffm.ValueToCoord(p0.Y + m_dOffset, useDIP));
					Int32 firstLastIndex = iLast;
					// Walks left while segment distance keeps shrinking; it stops when the
					// distance grows again.
					while(0 < iLast && xCoord0 <= xCoord1)
					{
						// Block lookup restarts from the first block, because the helper only
						// searches forward.
						iBlock1 = m_iFirstBlock;
						iIndexInBlock1 = m_aBlockStartIndex[iBlock1];
						uiqhu(iLast, ref iBlock1, ref iIndexInBlock1, out var p1);
						PointFloat pt1 = new PointFloat(qqffl.ValueToCoord(p1.X, useDIP), qqffm.ValueToCoord(p1.Y + m_dOffset, useDIP));
						xCoord0 = MathRoutines.PointDistanceFromLineSegment(pt0, pt1, xy);
						if(xCoord0 <= closestLineTolerance)
							return true;
						if(xCoord1 < xCoord0)
							break;

						xCoord1 = xCoord0;

						--iLast;
						pt0 = pt1;
					}

					iLast = firstLastIndex;
					iBlock1 = m_iFirstBlock;
					iIndexInBlock1 = m_aBlockStartIndex[iBlock1];
					// Walks right from the starting point the same way.
					while(iLast + 1 < m_iPointCount)
					{
						uiqhu(iLast, ref iBlock1, ref iIndexInBlock1, out var p2);
						PointFloat pt1 = new PointFloat(qqffl.ValueToCoord(p2.X, useDIP), qqffm.ValueToCoord(p2.Y + m_dOffset, useDIP));
						xCoord0 = MathRoutines.PointDistanceFromLineSegment(pt0, pt1, xy);
						if(xCoord0 <= closestLineTolerance)
							return true;
						if(xCoord1 < xCoord0)
							break;
						xCoord1 = xCoord0;
						++iLast;
						pt0 = pt1;
					}
				}
				else
				{
					// Line graph.
					if(m_aDrawSegments != null && IsNearDrawSegments(FindDrawSegment(xValue), xy, useDIP))
						return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Is index within lastly updated draw buffer range?
		/// </summary>
		/// <param name="index">Index to draw buffer.</param>
		/// <returns>True if within draw buffer range.</returns>
		internal Boolean IsInDrawRange(int index)
		{
			if(index < 0)
				return false;
			if(m_aDrawSegments == null || m_aDrawSegments.GetLength(0) <= index)
				return false;

			// Handle same scroll position cases.
			return m_bDrawWrapped || m_iDrawStart <= index && index <= m_iDrawEnd;
		}

		[System.Runtime.Serialization.OnDeserialized]
		private void OnDeserializedRestore(System.Runtime.Serialization.StreamingContext context)
		{
			this.m_colorRD = this.m_colorRef.xcxbf();
			// The cached index is invalidated after load because cache fields are not serialized.
			this.m_iCachedIndex = -1;
		}

		private bool IsNearDrawSegments(Int32 index, PointFloat xy, Boolean isDIP)
		{
			// Check closeness to nearest line segment.
			if(index < 0)
				return false;

			PointFloat xy0 = new PointFloat(), xy1 = new PointFloat();
			bool b0Valid = false;
			double closestLineDistance = System.Double.MaxValue;

			if(this.IsInDrawRange(index))
			{
				b0Valid = true;
				xy0 = new PointFloat((float)qqffl.ValueToCoord(m_aDrawSegments[index, BIN_X0], isDIP),
					(float)qqffm.ValueToCoord(m_aDrawSegments[index, BIN_Y0] + m_dOffset, isDIP));
				xy1 = new PointFloat((float)qqffl.ValueToCoord(m_aDrawSegments[index, BIN_X1], isDIP),
					(float)qqffm.ValueToCoord(m_aDrawSegments[index, BIN_Y1] + m_dOffset, isDIP));
				closestLineDistance = MathRoutines.PointDistanceFromLineSegment(xy0, xy1, xy);
				// Hit when within half the line width plus one pixel.
				if(closestLineDistance <= (this.m_dLineWidth / 2.0 + 1.0))
					return true;
			}

			Int32 indexCopy = index;
			index = index - 1;
			double prevClosestLineDistance = closestLineDistance;
			double oldClosestLineDistance = closestLineDistance;
			bool bOldBvalid = b0Valid;

			// Walks back from the found row, testing the joint to the previous row and that row's
			// own segment, until distances grow.
			while(this.IsInDrawRange(index) && closestLineDistance <= oldClosestLineDistance)
			{
				var xy2 = new PointFloat((float)qqffl.ValueToCoord(m_aDrawSegments[index, BIN_X1], isDIP),
					(float)qqffm.ValueToCoord(m_aDrawSegments[index, BIN_Y1] + m_dOffset, isDIP));

				if(b0Valid)
				{
					//Check the distance to the previous end point
					closestLineDistance = MathRoutines.PointDistanceFromLineSegment(xy0, xy2, xy);
					if(closestLineDistance <= (this.m_dLineWidth / 2.0 + 1.0))
						return true;
					if(prevClosestLineDistance < closestLineDistance)
						break;
					prevClosestLineDistance = closestLineDistance;
				}

				//Check the distance to the line segment`s end
				var xy3 = new PointFloat((float)qqffl.ValueToCoord(m_aDrawSegments[index, BIN_X0], isDIP),
					(float)qqffm.ValueToCoord(m_aDrawSegments[index, BIN_Y0] + m_dOffset, isDIP));

				closestLineDistance = MathRoutines.PointDistanceFromLineSegment(xy2, xy3, xy);
				if(closestLineDistance <= (this.m_dLineWidth / 2.0 + 1.0))
					return true;
				if(prevClosestLineDistance < closestLineDistance)
					break;
				prevClosestLineDistance = closestLineDistance;

				//Prepare for next iteration
				if(!this.IsInDrawRange(--index))
					break;
				b0Valid = true;
				xy0 = xy3;
			}

			b0Valid = bOldBvalid;

			// Then walks forward from the row after the start, in the same way.
			index = indexCopy + 1;
			closestLineDistance = oldClosestLineDistance = prevClosestLineDistance;

			while(this.IsInDrawRange(index) && closestLineDistance <= oldClosestLineDistance)
			{
				var xy4 = new PointFloat((float)qqffl.ValueToCoord(m_aDrawSegments[index, BIN_X0], isDIP),
					(float)qqffm.ValueToCoord(m_aDrawSegments[index, BIN_Y0] + m_dOffset, isDIP));
				if(b0Valid)
				{
					//Check the distance to the previous end point
					closestLineDistance = MathRoutines.PointDistanceFromLineSegment(xy1, xy4, xy);
					if(closestLineDistance <= (m_dLineWidth / 2.0 + 1.0))
						return true;
					if(prevClosestLineDistance < closestLineDistance)
						break;
					prevClosestLineDistance = closestLineDistance;
				}

				//Check the distance to the line segment`s end
				var xy5 = new PointFloat((float)qqffl.ValueToCoord(m_aDrawSegments[index, BIN_X1], isDIP),
					(float)qqffm.ValueToCoord(m_aDrawSegments[index, BIN_Y1] + m_dOffset, isDIP));

				closestLineDistance = MathRoutines.PointDistanceFromLineSegment(xy4, xy5, xy);
				if(closestLineDistance <= (m_dLineWidth / 2.0 + 1.0))
					return true;
				if(prevClosestLineDistance < closestLineDistance)
					break;
				prevClosestLineDistance = closestLineDistance;

				//Prepare for next iteration
				if(!this.IsInDrawRange(++index))
					break;
				b0Valid = true;
				xy1 = xy5;
			}

			return false;
		}

		/// <summary>
		/// Solve the nearest data point for a screen X coordinate. The coordinates are in pixel format.
		/// </summary>
		/// <param name="xCoord">X coordinate.</param>
		/// <param name="solveStatusRequired">Axis segment list selector, -1 = solve from coordinate.</param>
		/// <param name="statIndex">Not used.</param>
		/// <returns>Solve result.</returns>
		internal LineSeriesCoordinateSolveResult SolveByXCoordinate(Single xCoord, Int32 solveStatusRequired, int statIndex = -1)
		{
			return this.SolveCoordinate(xCoord, solveStatusRequired, false);
		}

		/// <summary>
		/// Get value from the source data.
		/// Inlined.
		/// </summary>
		/// <param name="index">Source data point index.</param>
		/// <param name="blockIndex">Source data block index to start searching from.</param>
		/// <param name="binIndex">Index of first point in the block.</param>
		/// <param name="pt">Returned value.</param>
		/// <returns>True if value was returned.</returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
		internal virtual bool TryGetValue(Int32 index, ref Int32 blockIndex, ref Int32 binIndex, out double pt)
		{
			pt = 0;
			// Indices at or past the point count are rejected before any block is read.
			if(m_iPointCount <= index)
				return false;

			var i1 = blockIndex;
			var i2 = GetBlockPointCount(i1);

			// Walks forward from the given block through the ring, adding each block's count to
			// binIndex, and stops at the first empty block.
			while(0 < i2)
			{
				if(index < binIndex + i2)
				{
					blockIndex = i1;
					pt = GetBlockValue(i1, index - binIndex);
					return true;
				}


				binIndex += i2;
				++i1;

				// Block index wraps at capacity.
				if(m_iBlockCapacity <= i1)
					i1 = 0;

				i2 = GetBlockPointCount(i1);
			}

			return false;
		}

		/// <summary>
		/// Returns legend box text for this series.
		/// </summary>
		/// <param name="sLegendText">Legendbox text output.</param>
		/// <returns>True if legendbox will be shown, otherwise false.</returns>
		internal override bool uxrwr(out string sLegendText)
		{
			if(m_title == null)
			{
				sLegendText = "";
				return false;
			}
			else
			{
				sLegendText = m_title.m_strTitleText;
				return this.m_bShowInLegendBox;
			}
		}

		internal override SeriesTitle timqk()
		{
			return m_title;
		}

		#region Calculations

		/// <summary>
		/// Returns count of points in source data.
		/// </summary>
		/// <returns>Point count in source data.</returns>
		internal override Int32 qqhgk()
		{
			return m_iPointCount;
		}

		/// <summary>
		/// Get source data block indexing for 
		/// right end of data.
		/// </summary>
		/// <returns>Source data block index.</returns>
		internal Int32 GetLastBlockIndex()
		{
			// Last block index wraps around the end of the block ring; e.g. capacity 5000, first
			// 4998, count 4 gives 1.
			Int32 blockIndex = m_iFirstBlock + m_iBlockCount - 1;
			if(m_iBlockCapacity <= blockIndex)
				blockIndex -= m_iBlockCapacity;

			return blockIndex;
		}

		/// <summary>
		/// Get single point by index.
		/// </summary>
		/// <param name="index">0-based.</param>
		internal override PointDouble2D ycggk(Int32 index)
		{
			if(0 <= index && index < qqhgk() && TryGetPoint(index, out var point))
			{
				return point;
			}
			else
			{
				return base.ycggk(index);
			}
		}

		/// <summary>
		/// Gets point Y value by point index.
		/// </summary>
		/// <param name="index">0-based index to source data point.</param>
		/// <param name="value">Point value.</param>
		/// <returns>True if point was returned.</returns>
		internal bool TryGetPointY(Int32 index, out double value)
		{
			value = Double.NaN;
			if(index < m_iPointCount)
			{
				// Source point.
				var pt = ycggk(index);
				value = pt.Y;
				return true;
			}
			return false;
		}


		/// <summary>
		/// Solve source data block and index integer within it from 
		/// global data index (0-based).
		/// </summary>
		/// <param name="index">Point index in data.</param>
		/// <param name="blockIndex">Block index.</param>
		/// <param name="indexInBlock">Point index in block.</param>
		/// <returns>True if input index is valid and corresponding output values are solved.</returns>
		internal bool SolveBlockIndex(Int32 index, out Int32 blockIndex, out Int32 indexInBlock)
		{
			blockIndex = -1;
			indexInBlock = -1;

			// Block positions come from a ring of capacity m_iBlockCapacity; b0 is the last used
			// block, wrapping modulo the capacity.
			var i2 = m_iFirstBlock; // First block with data.
			var b0 = (i2 + m_iBlockCount - 1) % m_iBlockCapacity;

			// A negative b0 means there are no blocks, because the first block plus the block
			// count minus one is below zero.
			if(b0 < 0)
				return false;

			// When the used blocks wrap, the binary search is limited to whichever side, the front
			// part from block 0 or the tail part up to the last slot, holds the index, because
			// start indices only grow within each part.
			if(b0 < i2)
			{
				// Data wraps around the end of the block ring.
				if(m_aBlockStartIndex[0] <= index && index < m_aBlockStartIndex[b0] + GetBlockPointCount(b0))
				{
					i2 = 0;
				}
				else if(m_aBlockStartIndex[i2] <= index && index < m_aBlockStartIndex[m_iBlockCapacity - 1] + GetBlockPointCount(m_iBlockCapacity - 1))
				{
					b0 = m_iBlockCapacity - 1;
				}
			}

			int position = Array.BinarySearch(m_aBlockStartIndex, i2, b0 - i2 + 1, index);
			if(position < 0)
			{
				// A missing key gives the complement of the insertion point; the block before that
				// position is the one that holds the index.
				position = ~position;
				--position;
				if(position < 0)
				{
					i2 = 0;
				}
				else
				{
					// Past the last searched block the index must still fall inside that block's
					// points.
					if(b0 + 1 == position)
					{
						if(index < m_aBlockStartIndex[b0] + GetBlockPointCount(b0))
						{
							blockIndex = b0;
							indexInBlock = index - m_aBlockStartIndex[blockIndex];
							return true;
						}
						return false;
					}
					blockIndex = position;
					indexInBlock = index - m_aBlockStartIndex[blockIndex];
					return true;
				}
			}
			else
			{
				blockIndex = position;
				indexInBlock = index - m_aBlockStartIndex[blockIndex];
				return true;
			}

			// Fallback linear scan when the index lies before the first searched start.
			for(var i3 = i2; i3 <= b0; i3++)
			{
				if(0 <= index && index < m_aBlockStartIndex[i3] + GetBlockPointCount(i3))
				{
					blockIndex = i3;
					indexInBlock = index - m_aBlockStartIndex[blockIndex];
					return true;
				}
			}
			return false;
		}



		internal virtual bool TryGetPoint(Int32 index, out PointDouble2D pt)
		{
			pt = new PointDouble2D();
			lock (qqgdn)
			{
				// Reading points during a data update is refused, with the update reason added to
				// the message.
				if (m_bUpdating)
				{
					throw new Exception(eexkz.snhnm(5584) + m_strUpdateReason);
				}
				if (m_iPointCount <= index)
				{
					return false;
				}
				int blockIndex;
				int pointIndex;
				if (SolveBlockIndex(index, out blockIndex, out pointIndex))
				{
					pt = GetBlockPoint(blockIndex, pointIndex);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns count of points in a source data block.
		/// </summary>
		/// <param name="index">Block index.</param>
		/// <returns>Points in block.</returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
		internal virtual int GetBlockPointCount(int index)
		{
			throw new NotImplementedException(eexkz.snhnm(5418));
		}

		/// <summary>
		/// Returns value of a point in a source data block.
		/// </summary>
		/// <param name="index">Block index.</param>
		/// <param name="p">Point index in block.</param>
		/// <returns>Point value.</returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
		internal virtual double GetBlockValue(int index, int p)
		{
			throw new NotImplementedException(eexkz.snhnm(5467));
		}
		#endregion Calculations

		internal virtual float GetScaleX(float pixelCoordToValueFactorX, double valueXwidth, float graphWidth)
		{
			return 2f * (Single)(pixelCoordToValueFactorX / valueXwidth); // factor * 2 / graphWidth
		}

		internal virtual float GetBinnedScaleX(float PlotWidth)
		{
			return 2.0f / PlotWidth;
		}
		internal virtual float GetBinnedTranslationX(float PlotWidth, float pixelCoordToValueFactorX, float plotOffset, double xmin0, double valueX, double valueXwidth)
		{
			return (float)(-1 + 2 * (plotOffset / PlotWidth + pixelCoordToValueFactorX * (xmin0 - valueX) / valueXwidth));
		}

		internal virtual PointDouble2D GetBlockPoint(Int32 blockIndex, Int32 indexInBlock)
		{
			throw new NotImplementedException(eexkz.snhnm(5452));
		}

		/// <summary>
        /// Get minimum and maximum X values of data.
        /// </summary>
        /// <param name="xMin">X scroll range minimum value.</param>
        /// <param name="xMax">X scroll range maximum value.</param>
        /// <returns>True if operation was successful (has data).</returns>
        public virtual bool GetXMinMax(out double xMin, out double xMax)
		{
			xMin = 0;
			xMax = 0;
			return false;
		}

		public virtual LineSeriesValueSolveResult SolveYValueAtXValue(double x)
		{
			return new LineSeriesValueSolveResult() { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal void StoreBin(ref int drawIndex, double x0, double y0, int dataLength, double xmin0, double valueX, double x00, double y00, bool forceOrder = false)
		{
			// The bin being written becomes the newest row of the ring before the write, so
			// readers see the draw end at this row.
			m_iDrawEnd = drawIndex;
			m_aDrawPoints[drawIndex, BIN_X0] = x0;
			m_aDrawPoints[drawIndex, BIN_Y0] = y0;

			// The segment is stored with its smaller X first unless forceOrder is set, so each row
			// runs left to right.
			if (xmin0 < x00 | forceOrder)
			{
				m_aDrawSegments[drawIndex, BIN_X0] = xmin0;
				m_aDrawSegments[drawIndex, BIN_Y0] = valueX;
				m_aDrawSegments[drawIndex, BIN_X1] = x00;
				m_aDrawSegments[drawIndex, BIN_Y1] = y00;
			}
			else
			{
				m_aDrawSegments[drawIndex, BIN_X0] = x00;
				m_aDrawSegments[drawIndex, BIN_Y0] = y00;
				m_aDrawSegments[drawIndex, BIN_X1] = xmin0;
				m_aDrawSegments[drawIndex, BIN_Y1] = valueX;
			}

			// Handle circular buffer.
			if (dataLength < ++drawIndex)
			{
				drawIndex = 0;
				m_bDrawWrapped = true;
			}
			if (m_bDrawWrapped)
			{
				// When wrapped, the start sits one row past the next write slot, and it falls back
				// to 0 when that passes dataLength.
				m_iDrawStart = drawIndex + 1;
				if (dataLength < m_iDrawStart)
				{
					m_iDrawStart = 0;
				}
			}
		}

		/// <summary>
		/// Sets the last block index of newly added data.
		/// </summary>
		/// <param name="xmin0">X range minimum.</param>
		/// <param name="xmax0">X range maximum.</param>
		/// <param name="count">Last block index.</param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
		internal virtual void SetNewEndIndex(double xmin0, double xmax0, int count)
		{
			m_iNewEndIndex = count;
		}

		/// <summary>
		/// Prepares rendering of source data points without binning.
		/// </summary>
		/// <param name="p0">X range minimum.</param>
		/// <param name="p1">X range maximum.</param>
		/// <param name="xwidth">Graph width.</param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
		internal virtual void PrepareDirectRendering(double p0, double p1, float xwidth)
		{
			m_bBinned = false;
			// Pixels per X unit for the range being drawn.
			m_dFactorX = xwidth / (p1 - p0);
			// New data ends one block before the next write block; when that is below 0, the range
			// wraps to the last slot.
			m_iNewEndIndex = m_iNextBlock - 1; // Tail of source block.
			if(m_iNewEndIndex < 0)
			{
				m_iNewEndIndex = m_iBlockCapacity - 1;
			}
			// When the new-data start reaches the capacity, it wraps to 0 and every block is
			// re-sent.
			if(m_iNewStartIndex == m_iBlockCapacity)
			{
				m_iNewStartIndex = 0;
				m_bDataChanged = true;
			}
			// Nothing has changed since the last upload, so the rendered range is left as it was.
			if(m_iNewStartIndex == m_iNextBlock && !m_bDataChanged)
			{
				return;
			}
			if(m_bDataChanged)
			{
				m_iNewStartIndex = m_iFirstBlock;
			}
			m_dRenderedMinX = p0;
			m_dRenderedMaxX = p1;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
		internal virtual void UpdateBins(Boolean lockSkipMode, double xmin0, double xmax0, float graphWidth, Int32 count, int graphInterval, int seriesIndex)
		{
			if (!m_bBinned)
			{
				m_bBinned = true;
				m_iLastBinnedIndex = -1;
			}
			if (m_aDrawSegments == null)
			{
				m_iSamplesDrawn = 0;
				m_iLastBinnedIndex = -1;
			}

			// A fast path is taken when the range, width and binned position all match the last
			// pass; only the draw count is recomputed.
			if (!m_bRefreshAll && graphWidth == m_fLastGraphWidth && m_aDrawSegments != null && m_dLastMinX == xmin0 && m_dLastMaxX == xmax0 && 0 <= m_iLastBinnedIndex)
			{
				UpdateDrawCount(xmin0);
				return;
			}

			// Recalculate.
			if (graphInterval == 2)
			{
				// With interval 2 and no new count, a range that lies wholly left of the scroll
				// position keeps the existing bins.
				if (count == 0 && xmax0 < qqffl.m_dScrollPos && graphWidth == m_fLastGraphWidth && m_aDrawSegments != null && 0 <= m_iLastBinnedIndex)
				{
					UpdateDrawCount(xmin0);
					return;
				}
			}

			// Handle graph width change
			EnsureDrawBuffers(graphWidth);

			// Check index for start drawing.
			Int32 index = m_iLastBinnedIndex;
			double xminBlockStart = float.MaxValue;
			double xminBlockEnd = -float.MaxValue;
			bool b0 = false;

			// An earlier bin pass exists: the bins are rebuilt if the first visible point lies
			// left of the oldest bin, or, outside sweeping mode, if the rightmost value is beyond
			// the newest bin.
			if (0 < m_iLastBinnedIndex)
			{
				int firstIndex = uiqif(xmin0, out var block, out var indexInBlock);
				if (uiqim(firstIndex) < m_aDrawPoints[m_iDrawStart, BIN_X0])
				{
					b0 = true;
				}
				else if (!qqffl.qqgtn && !m_bRefreshAll && qqffl.m_enumScrollMode != XAxisScrollMode.Sweeping)
				{
					int lastIndex = uiqif(xmax0, out block, out indexInBlock);

					// Start culling from right.
					double y0_2 = uiqim(lastIndex);
					if (m_aDrawPoints[m_iDrawEnd, BIN_Y0] < y0_2)
					{
						b0 = true;
					}
				}
			}

			// Range width change is compared against one part in 1E8 of the width, so rounding
			// noise alone does not force a rebuild.
			double xmax1 = System.Math.Abs(m_dLastMaxX - m_dLastMinX - (xmax0 - xmin0));

			if (b0 || (xmax0 - xmin0) / 1E8 < xmax1
				|| m_bLastReversed != qqffl.m_bReversed
				|| xmin0 < m_dRenderedMinX && count == 0
				)
			{
				m_iLastBinnedIndex = -1;
			}

			// Clear all old data so that new view won't have culled data in wrong location
			bool b1 = false;

			// A full reset restarts the ring at row 0, records the range, width, scroll mode and
			// reversal that later fast-path checks compare against, and rescans from the first
			// point at or before xmin0.
			if (b0 || (
				count == 0 && (m_iLastBinnedIndex < 0 || graphWidth != m_fLastGraphWidth || qqffl.m_enumScrollMode != m_lastScrollMode)
			))
			{
				b1 = true;
				m_fLastGraphWidth = graphWidth;
				m_lastScrollMode = qqffl.m_enumScrollMode;
				m_bLastReversed = qqffl.m_bReversed;
				m_dLastMinX = xmin0;
				m_dLastMaxX = xmax0;
				m_iSamplesDrawn = 0;
				m_iDrawStart = 0;
				m_iDrawEnd = m_iDrawStart;
				m_bDrawWrapped = false;
				m_iDrawCount = 0;

				m_bDataChanged = true;
				index = uiqif(xmin0, out m_iScanBlock, out var i2);


				// reset to min
				m_iLastBinnedIndex = -1;
				m_iBinStartIndex = index;
				m_iBinEndIndex = index;
				m_dBinFirst = m_dBinLast = xmin0;
				m_iScanBlockStart = m_aBlockStartIndex[m_iScanBlock];
				TryGetValue(index, ref m_iScanBlock, ref m_iScanBlockStart, out xminBlockStart);
				xminBlockEnd = xminBlockStart;
				// The new bin gets one pixel's worth of points to consume.
				m_iBinPointsLeft = m_iValuesPerPixel;
				m_dBinCache = double.NaN;
			}

			// Reverse values if axis is reversed.
			bool reverse1 = qqffl.m_bReversed;
			m_dFactorX = graphWidth / (m_dLastMaxX - m_dLastMinX);
			// Set start pixel coordinate of x0 component of line.
			m_fStartCoordX = qqfed.m_viewXY.m_iMarginLeft;
			if (reverse1)
				m_fStartCoordX = qqfed.dsuza - qqfed.m_viewXY.m_iMarginRight - 1;


			uiqim(index);

			Int32 binStart = index;
			Int32 binEnd = index;
			var lastDrawIndex = m_aDrawSegments.GetLength(0) - 1;

			Int32 drawIndex = m_iDrawEnd;

			if (1 <= m_iLastBinnedIndex)
			{
				// Continue where last one left.
				if (m_iLastBinnedIndex == m_iPointCount)
				{
					// No recalculation required.
					UpdateDrawCount(xmin0);
					return;
				}

				// The previous bin is full, so binning moves to the next ring row and wraps to row
				// 0 past the last row.
				if (m_iBinPointsLeft == 0)
				{
					// Get next draw buffer index.
					drawIndex++;
					if (drawIndex == lastDrawIndex + 1)
					{
						drawIndex = 0;
						m_bDrawWrapped = true;
					}
					m_iDrawEnd = drawIndex;
					m_iBinPointsLeft = m_iValuesPerPixel;
					binStart = index;
					binEnd = index;
					m_iBinEndIndex = index;
					m_iBinStartIndex = index;

					// Follow path from start of newly added source data.
					if (TryGetValue(index, ref m_iScanBlock, ref m_iScanBlockStart, out xminBlockStart))
					{
						xminBlockEnd = xminBlockStart;
						m_dBinLast = xminBlockStart;
						m_dBinFirst = xminBlockStart;
					}
					else
					{
						// With no point at the index the bin range is left empty (MaxValue first,
						// MinValue last) and the pass stops before storing state.
						m_dBinFirst = double.MaxValue;
						m_dBinLast = double.MinValue;
						return;
					}
				}
				else
				{
					xminBlockStart = m_dBinFirst;
					xminBlockEnd = m_dBinLast;
					binEnd = m_iBinEndIndex;
					binStart = m_iBinStartIndex;
				}
			}

			double dd = xminBlockStart;
			double ddd = xminBlockEnd;

			// Save source index which is used to refresh.
			if (b1)
			{
				m_iBinStartIndex = index;
				m_iBinEndIndex = index;
				m_dBinFirst = dd;
				m_dBinLast = ddd;
			}

			var drawIndex0 = drawIndex;
			var startIndex = index;
			var foundPoint = false;

			// The scan stops here when the binning step reports failure, leaving the saved bin
			// state as it was.
			if (!uiqib(xmax0, ref index, ref drawIndex, ref foundPoint, startIndex, lastDrawIndex, ref ddd, ref dd, ref binStart, ref binEnd))
				return;

			m_iBinStartIndex = binStart;
			m_iBinEndIndex = binEnd;
			m_dBinFirst = dd;
			m_dBinLast = ddd;
			m_dRenderedMinX = xmin0;
			m_dRenderedMaxX = xmax0;

			// Save index of latest binned point.
			if (foundPoint)
			{
				m_iLastBinnedIndex = index;
			}
			else
			{
				// When the scan ended without a point, the last binned index points at the
				// previous point, and the scan block steps back one (never before the first block)
				// if that index falls before its start.
				m_iLastBinnedIndex = index - 1;
				if (m_iLastBinnedIndex < m_iScanBlockStart)
				{
					//Adjust end block according to last index. In cases when there is no point in the
					//end block there is a need to update the block index
					if (m_iScanBlock != m_iFirstBlock)
					{
						m_iScanBlock = m_iScanBlock - 1;
					}
					m_iScanBlockStart = m_aBlockStartIndex[m_iScanBlock];
				}
			}
			if (drawIndex0 != drawIndex)
				UpdateDrawCount(xmin0);

			// The full-refresh request is cleared only after a pass completes.
			m_bRefreshAll = false;
		}

		/// <summary>
		/// Ensure draw buffers are large enough for the graph width.
		/// Executed every refresh.
		/// </summary>
		internal void EnsureDrawBuffers(float graphWidth)
		{
			// Buffer rows are three per pixel, rounded down to an even count; e.g. width 401.5
			// gives (Int32)1204.5 = 1204, and width 333 gives 999 & ~1 = 998.
			Int32 graphWidth0 = (Int32)(graphWidth * 3) & ~1;

			if (m_aDrawSegments == null)
			{
				m_aDrawSegments = new double[graphWidth0, 4];

				m_aDrawPoints = new double[graphWidth0, 2];

				m_iLastBinnedIndex = -1;
			}
			else if (m_aDrawSegments.GetLength(0) < graphWidth0)
			{
				// Growing copies every old row into the same position, so indices already held
				// stay valid, but wrapping and the binned position are reset below because the
				// ring end moved.
				double[,] newArr0 = new double[graphWidth0, 4];
				double[,] newArr1 = new double[graphWidth0, 2];

				for (int i = 0; i < m_aDrawSegments.GetLength(0); i++)
				{
					newArr0[i, BIN_X0] = m_aDrawSegments[i, BIN_X0];
					newArr0[i, BIN_Y0] = m_aDrawSegments[i, BIN_Y0];
					newArr0[i, BIN_X1] = m_aDrawSegments[i, BIN_X1];
					newArr0[i, BIN_Y1] = m_aDrawSegments[i, BIN_Y1];
					newArr1[i, BIN_X0] = m_aDrawPoints[i, BIN_X0];
					newArr1[i, BIN_Y0] = m_aDrawPoints[i, BIN_Y0];
				}

				m_aDrawSegments = newArr0;
				m_aDrawPoints = newArr1;
				m_bDrawWrapped = false;
				m_iLastBinnedIndex = -1;
			}

			m_iDrawLastIndex = m_aDrawSegments.GetLength(0) - 1;
		}

		/// <summary>
		/// Update function to call before rendering.
		/// Optimized internal version.
        /// </summary>
        internal virtual void UpdateDrawData(
			Int32 seriesIndex,
			Boolean drawMultipleSegments,
			Single graphWidth,
			Double minX,
			Double maxX,
			Int32 count,
			Int32 graphInterval)
		{
			// Nothing is rebuilt when range, width and data are unchanged and no full refresh is
			// pending, or when there are no blocks at all.
			if(!m_bRefreshAll && minX == m_dRenderedMinX && maxX == m_dRenderedMaxX && !m_bDataChanged && graphWidth == m_fLastGraphWidth || m_iBlockCount < 1)
				return;

			lock(qqgdn)
			{
				// Building draw data while a data update holds the flag is refused with an
				// exception that names the update reason.
				if(m_bUpdating)
					throw new Exception(eexkz.snhnm(5501) + m_strUpdateReason);

				// Refresh drawing constants.
				UpdateValuesPerPixel(minX, maxX, graphWidth);
				m_dFactorX = graphWidth / (maxX - minX);
				// Resolve Y axis factor in pixel space.
				qqffm.GetGraphSegmentTopAndHeight(out var graphTop, out var graphHeight);
				// Y factor is pixels per Y unit; a zero Y range gives an infinite or NaN factor.
				m_dFactorY = graphHeight / (qqffm.m_dMaximum - qqffm.m_dMinimum);

				if(m_iValuesPerPixel <= m_iBinningThreshold)
				{
					PrepareDirectRendering(minX, maxX, graphWidth);
				}
				else
				{
					UpdateBins(
						drawMultipleSegments,
						minX,
						maxX,
						graphWidth,
						count,
						graphInterval,
						seriesIndex
					);
				}

				m_fLastGraphWidth = graphWidth;
			}
		}

		internal virtual void GetRenderData(
			Double minX,
			Double maxX,
			Int32 count,
			Int32 graphInterval,
			ref ColorRD[] colors,
			ref float[][] transforms,
			ref double[][,] drawBuffers,
			ref float[][][] floatBuffers,
			ref float[][][,] floatBuffers2D,
			ref double[][][,] doubleBuffers,
			Int32 graphWidth,
			Boolean reversed,
			MultiSeriesCommonProperties commonProperties,
			Boolean drawMultipleSegments,
			Int32 seriesIndex)
		{
			m_bDrawRangeValid = false;
			if (qqfed == null || qqfed.m_viewXY == null || qqffl == null || qqffm == null)
			{
				transforms[seriesIndex] = new Single[4];
				return;
			}

			if(m_bVisible && 0 < m_iPointCount)
			{
				// Data is treated as scrolled when the range maximum is at or left of the oldest
				// bin's X.
				bool scrollChange = (m_aDrawSegments != null && maxX <= m_aDrawSegments[m_iDrawStart, BIN_X0]);

				if(m_bRefreshAll || m_bDataChanged || count == 1 ||
				   graphWidth != m_fLastGraphWidth || !(qqffl.m_enumScrollMode == m_lastScrollMode) ||
				   scrollChange || qqffl.m_bReversed != m_bLastReversed)
				{
					// Must update draw buffer. Scrolling, resize or data updated.
					UpdateDrawData(
						seriesIndex,
						drawMultipleSegments,
						graphWidth,
						minX,
						maxX,
						count,
						graphInterval);
				}

				// Check mouse over highlight color.
				if(IsHighlighted())
				{
					if(m_mouseHighlight == Highlight.Blink)
					{
						qqfed.dsuyx++;
						colors[seriesIndex] = qqfed.dsuyf;
					}
					else
						colors[seriesIndex] = DefaultColors.SimpleHighlightGradient.xcxbf();
				}
				else
					colors[seriesIndex] = m_colorRD;

				// Update returned axis factors (scale/transl).
				GetTransformX(
					minX,
					maxX,
					reversed,
					out var p2,
					out var p3,
					drawMultipleSegments);

				GetTransformY(
					out var p4,
					out var p5);

				transforms[seriesIndex] = new float[] { p2, p3, p4, p5 };
			}
			else
			{
				// Always return transformation even when not visible 
				// so missing units doesn't affect visible ones.
				transforms[seriesIndex] = new Single[4];
			}

			if(m_bBinned)
			{
				// Returned in draw buffer.
				drawBuffers[seriesIndex] = m_aDrawSegments;

				// Draw multiple line segments along x axis.
				commonProperties.IsSingleFloat[seriesIndex] = false;
				
				// Each binned row is drawn as two vertices, so counts are twice the row count.
				commonProperties.PointCount[seriesIndex] = m_iDrawCount * 2;
				commonProperties.AllStartIndex[seriesIndex] = m_iDrawStart;
				commonProperties.NewStartIndex[seriesIndex] = m_iDrawStart;
				commonProperties.NewEndIndex[seriesIndex] = m_iDrawEnd;
				commonProperties.AxisMin[seriesIndex, 0] = m_aDrawSegments[m_iDrawStart, BIN_X0];
				commonProperties.RenderIndex[seriesIndex] = 0;
				commonProperties.RenderCount[seriesIndex] = m_iDrawCount * 2;
				commonProperties.RequireRefresh = true;
			}
			else
			{
				drawBuffers[seriesIndex] = null;
				// Returned in local VBO already.
				commonProperties.IsSingleFloat[seriesIndex] = this is SampleDataBlockSeries;
				commonProperties.PointCount[seriesIndex] = m_iPointCount;
				commonProperties.AllStartIndex[seriesIndex] = m_iAllStartIndex;
				commonProperties.NewStartIndex[seriesIndex] = m_iNewStartIndex;
				commonProperties.NewEndIndex[seriesIndex] = m_iNewEndIndex;
				commonProperties.AxisMin[seriesIndex, 0] = minX;
				commonProperties.RenderIndex[seriesIndex] = m_iRenderIndex;
				commonProperties.RenderCount[seriesIndex] = m_iRenderCount;
				commonProperties.RequireRefresh = m_bDataChanged;

				// After a direct upload, the next upload starts at the next free block, so only
				// blocks added later are sent.
				m_iNewStartIndex = m_iNextBlock; // Shrink VBO size.
				m_bDataChanged = false; // Clear.
				m_bRefreshAll = false; // Clear.
				m_bDrawRangeValid = true;
			}

			commonProperties.AxisMin[seriesIndex, 1] = qqffm.m_dMinimum;
			commonProperties.AxisFactor[seriesIndex, 0] = m_dFactorX;
			commonProperties.AxisFactor[seriesIndex, 1] = m_dFactorY;

			if(m_eLimitYToSegment == LimitYToSegment.ClampToSegment)
			{
				if(commonProperties.IsSingleFloat[seriesIndex])
				{
					commonProperties.YAxisMinMax[seriesIndex, 0] = qqffm.m_dMinimum;
					commonProperties.YAxisMinMax[seriesIndex, 1] = qqffm.m_dMaximum;
				}
				else
				{
					// In the binned buffer, clamping limits are in pixel units relative to the Y
					// axis minimum, shifted by the offset.
					commonProperties.YAxisMinMax[seriesIndex, 0] = -m_dOffset * m_dFactorY;
					commonProperties.YAxisMinMax[seriesIndex, 1] = (qqffm.m_dMaximum - qqffm.m_dMinimum) * m_dFactorY;
				}
			}
			else
			{
				commonProperties.YAxisMinMax[seriesIndex, 0] = Double.MinValue;
				commonProperties.YAxisMinMax[seriesIndex, 1] = Double.MaxValue;
			}
		}

		internal virtual int FindDrawSegment(double point)
		{
			if (m_aDrawSegments == null)
			{
				return -1;
			}
			// Binary search over the ring of draw rows; when it has wrapped, the search is limited
			// to the part, before or after the wrap, that holds the point.
			var blockIndex = m_iDrawStart;
			var xmin0 = m_iDrawEnd;
			if (xmin0 < blockIndex)
			{
				if (m_aDrawSegments[0, BIN_X0] <= point && point < m_aDrawSegments[xmin0, BIN_X0])
				{
					blockIndex = 0;
				}
				else
				{
					xmin0 = m_aDrawSegments.GetLength(0) - 1;
				}
			}

			while (blockIndex != xmin0)
			{
				// Taking the ceiling of the midpoint avoids an endless loop when the two bounds
				// are adjacent.
				Int32 binIndex = (Int32)Math.Ceiling(((Double)blockIndex + xmin0) * 0.5);
				if (point < m_aDrawSegments[binIndex, BIN_X0])
				{
					xmin0 = binIndex - 1;
				}
				else
				{
					blockIndex = binIndex;
				}
			}
			return blockIndex;
		}

		/// <summary>
		/// Reset additional initialized variables. for subclasses.
		/// </summary>
		internal virtual void ResetBlocks()
		{
			m_iBlockCapacity = ciSampleBlocksInitCount;
			m_aBlockStartIndex = new Int32[m_iBlockCapacity];
		}

		/// <summary>
		/// Updates the count of X values per pixel.
		/// </summary>
		/// <param name="minX">X range minimum.</param>
		/// <param name="maxX">X range maximum.</param>
		/// <param name="graphWidth">Graph width.</param>
		/// <returns>X values per pixel.</returns>
		internal virtual double UpdateValuesPerPixel(Double minX, Double maxX, Single graphWidth)
		{
			// Values per pixel is truncated toward zero; e.g. range 1000 over 400 pixels gives
			// 2.5, stored as 2, so direct rendering is used while it stays at or below the binning
			// threshold of 3.
			var valuesPerPixel = (maxX - minX) / graphWidth;
			Int32 newValuesPerPixel = (Int32)valuesPerPixel;
			if (newValuesPerPixel != m_iValuesPerPixel)
			{
				m_iValuesPerPixel = newValuesPerPixel;
			}

			return valuesPerPixel;
		}

		/// <summary>
		/// Checks visible event markers against the X range and the Y axis range.
		/// </summary>
		/// <param name="xmin0">X range minimum.</param>
		/// <param name="xmax0">X range maximum.</param>
		/// <returns>Returns true if a visible event marker is inside the rendering area.</returns>
		internal bool HasVisibleEventMarkers(double xmin0, double xmax0)
		{
			if(m_listSeriesEventMarkers != null && 0 < m_listSeriesEventMarkers.Count)
			{
				foreach(SeriesEventMarker be in m_listSeriesEventMarkers)
				{
					if(be.m_bVisible)
					{
						if(be.m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.AtXValue)
						{
							if(be.m_dXValue < xmin0 || xmax0 < be.m_dXValue)
								continue;
						}

						if(be.m_enumVertPosition == SeriesEventMarkerVerticalPosition.AtYValue ||
							be.m_enumVertPosition == default(SeriesEventMarkerVerticalPosition))
						{
							if(be.m_dYValue < qqffm.m_dMinimum || qqffm.m_dMaximum < be.m_dYValue)
								continue;
						}

						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Update count of binned draw segments.
		/// </summary>
		/// <param name="maximumX">X value to solve first draw segment for.</param>
		internal void UpdateDrawCount(double maximumX)
		{
			if (m_aDrawSegments == null)
			{
				return;
			}
			m_bDrawRangeValid = true;

			Int32 lastIndex = m_iDrawEnd;
			// A bin whose point quota is still full has received no points, so the newest row is
			// left out of the count.
			if (m_iBinPointsLeft == m_iValuesPerPixel)
			{
				// Latest bin has no points yet.
				lastIndex--;
				if (lastIndex < 0)
				{
					lastIndex = m_iDrawLastIndex;
				}
			}

			// Calculate draw count.
			if (m_iDrawStart <= lastIndex)
			{
				m_iDrawCount = lastIndex - m_iDrawStart + 1;
			}
			else
			{
				// Wrapped count: rows from the start to the end of the ring plus rows
				// 0..lastIndex; e.g. length 10, start 7, last 2 gives 10-7+2+1 = 6.
				m_iDrawCount = m_aDrawSegments.GetLength(0) - m_iDrawStart + lastIndex + 1;
			}

			// Calculate index of first draw segment.
			m_iFirstSegmentIndex = FindDrawSegment(maximumX);
		}


		/// <summary>
		/// Free internally allocated resources.
		/// 
		/// Actual source VERTEXDATABUFFER`s must also be destroyed to clear caches.
		/// </summary>
		/// <param name="freeAll">When true, draw buffers are also removed.</param>
		internal override void FreeDrawData(bool freeAll = false)
		{
			base.FreeDrawData(freeAll);
			if(freeAll)
			{
				m_aDrawSegments = null;
				m_aDrawPoints = null;

				//SERIES EVENT MARKERS
				if(m_listSeriesEventMarkers != null && 0 < m_listSeriesEventMarkers.Count)
				{
					foreach(SeriesEventMarker mo in m_listSeriesEventMarkers)
						mo.FreeDrawData(freeAll);
				}
			}

			if(m_drawDataExtra != null)
			{
				m_drawDataExtra.Dispose();
				m_drawDataExtra = null;
			}

			m_bDataChanged = true;
			m_iNewStartIndex = m_iFirstBlock;
		}

		internal void SetUpdating(String reason, Boolean updating)
		{
			m_bUpdating = updating;
			m_strUpdateReason = reason;
		}

		/// <summary>
		/// Clear all points.
		/// </summary>
		public override void Clear()
		{
			if(etmgg) throw new ObjectDisposedException(eexkz.snhnm(5129), eexkz.snhnm(5183));

			ClearData(true);
			xvryd(this, this, 0u, "");
		}

		internal virtual void ClearData(bool resetBlocks = true)
		{
			lock(qqgdn)
			{
				// Clearing during another update is refused; the flag is held while the counters
				// are reset.
				if(m_bUpdating)
					throw new Exception(eexkz.snhnm(5201));

				SetUpdating(eexkz.snhnm(7056), true);
				m_iPointCount = 0;
				m_iDrawEnd = 0;
				m_iDrawStart = 0;
				m_iDrawCount = 0;
				m_iSamplesDrawn = 0;
				m_iNewStartIndex = 0;
				m_iLastBinnedIndex = -1;
				m_iFirstBlock = 0;
				m_iScanBlock = 0;
				m_iScanBlockStart = 0;
				m_iBlockCount = 0;
				m_iNextBlock = 0;
				m_stat.Reset();
				m_stat.PointCount = m_iPointCount;
				m_stat.StatDataValid = false;
				if(resetBlocks)
					ResetBlocks();
				SetUpdating(eexkz.snhnm(7056), false);
			}
			m_aDirty[0] = true;
			m_aDirty[1] = true;
			// Draw data is freed outside the lock, and the buffers are kept for reuse.
			FreeDrawData(false);
		}

		/// <summary>
		/// Solves Y axis translation and scale for rendering.
		/// </summary>
		/// <param name="translation">Translation.</param>
		/// <param name="scale">Scale.</param>
		internal virtual void GetTransformY(out float translation, out float scale)
		{
			qqffm.GetGraphSegmentTopAndHeight(out float graphTop, out float graphHeight);
			if(graphHeight < 1f)
				graphHeight = 1f;

			scale = 2f / qqfed.dsuyz;
			float top = graphTop;
			if(qqffm.m_bReversed)
				scale = -scale;
			else
				top += graphHeight;

			// Maps the graph's top or bottom pixel to clip space (-1..1) and adds the Y offset,
			// scaled into the same units.
			translation = 1f - top / qqfed.dsuyz * 2f + (float)(m_dOffset * m_dFactorY * scale);
		}

		/// <summary>
		/// Solves X axis translation and scale for rendering.
		/// </summary>
		/// <param name="minX">X range minimum.</param>
		/// <param name="maxX">X range maximum.</param>
		/// <param name="reversed">True if X axis is reversed.</param>
		/// <param name="translation">Translation.</param>
		/// <param name="scale">Scale.</param>
		/// <param name="drawMultipleSegments">Multiple segments are drawn.</param>
		internal virtual void GetTransformX(double minX, double maxX, bool reversed, out float translation, out float scale, bool drawMultipleSegments)
		{
			translation = 0f;
			// Factor is the plot's ratio of one value to the other, as taken from the owner view.
			float factor = qqfed.vuair / qqfed.dsuza;

			if(m_iValuesPerPixel <= m_iBinningThreshold)
			{
				m_bBinned = false;
				scale = GetScaleX(factor, maxX - minX, qqfed.dsuza);
				int firstIndex = uiqif(minX, out m_iAllStartIndex, out m_iRenderIndex);
				// Two extra points are added so the line reaches past both range edges; the count
				// is capped so it never runs past the last point.
				m_iRenderCount = uiqif(maxX, out var lastBlock, out var lastIndexInBlock) - firstIndex + 2;
				if(m_iPointCount <= firstIndex + m_iRenderCount - 1)
					m_iRenderCount = m_iPointCount - firstIndex;
				if(m_iRenderCount <= 0)
					return;

				double firstX = uiqim(firstIndex);
				float plotOffset = qqfed.dsvge;
				if(reversed)
				{
					plotOffset = qqfed.dsuza - qqfed.dsvgg;
					scale = -scale;
					factor = -factor;
				}
				translation = uiqhy(qqfed.dsuza, factor, plotOffset, firstX, minX, maxX - minX, scale);
				return;
			}

			m_bBinned = true;
			scale = GetBinnedScaleX(qqfed.dsuza);
			if(!m_bDrawRangeValid)
				UpdateDrawCount(minX);
			if(m_iDrawCount <= 0)
				return;

			double firstSegmentX = m_aDrawSegments[m_iDrawStart, BIN_X0];
			m_iFirstSegmentIndex = 0;
			m_iRenderCount = m_iDrawCount;
			double rangeX = maxX - minX;
			float binnedOffset = qqfed.dsvge;
			if(reversed)
			{
				binnedOffset = qqfed.dsuza - qqfed.dsvgg;
				scale = -scale;
				factor = -factor;
			}
			translation = GetBinnedTranslationX(qqfed.dsuza, factor, binnedOffset, firstSegmentX, minX, rangeX);
		}

		internal override string uxrwu()
		{
			if(m_title == null)
				return "";
			return m_title.m_strTitleText;
		}

		internal override ColorRD uxrwv()
		{
			return m_colorRD;
		}

		/// <summary>
		/// Finds X value where the data crosses the given level with the given edge.
		/// </summary>
		/// <param name="xValue">X value of the crossing point.</param>
		/// <param name="startIndex">Point index to start after.</param>
		/// <param name="blockIndex">Source data block index of the start point.</param>
		/// <param name="level">Trigger level.</param>
		/// <param name="minX">X range minimum.</param>
		/// <param name="maxX">X range maximum.</param>
		/// <param name="edge">Triggering edge.</param>
		/// <returns>True if crossing was found.</returns>
		internal bool FindTriggerX(out double xValue, int startIndex, int blockIndex, double level, double minX, double maxX, TriggeringEdge edge)
		{
			int blockStart = m_aBlockStartIndex[blockIndex];
			// Looks for the first pair of points within minX..maxX where Y crosses the level on
			// the given edge; the X of the later point is returned.
			for(int i = startIndex + 1; i < m_iPointCount; i++)
			{
				double x = uiqim(i);
				if(x >= minX)
				{
					if(x > maxX)
						break;

					bool prevValid = TryGetValue(i - 1, ref blockIndex, ref blockStart, out double prevY);
					bool valid = TryGetValue(i, ref blockIndex, ref blockStart, out double y);
					if(prevValid & valid)
					{
						if(edge == TriggeringEdge.Rising)
						{
							// Rising means below the level, then at or above it; falling means
							// above, then at or below.
							if(prevY < level && y >= level)
							{
								xValue = x;
								return true;
							}
						}
						else if(prevY > level && y <= level)
						{
							xValue = x;
							return true;
						}
					}
				}
			}
			xValue = 0;
			return false;
		}

		internal PointFloat FindIntersection(PointFloat p0, PointFloat p1, eexgc interval, RectangleRD area, int segmentIndex, long index0, long index1, PointFloat position, ref float nearestDistance, out PointDouble2D value)
		{
			List<PointFloat> points = new List<PointFloat>(2);
			List<PointFloat> clipped = qqhfv(p0, p1, area, interval, segmentIndex);
			if(clipped != null && 0 < clipped.Count)
				points.AddRange(clipped);

			PointFloat[] line = new PointFloat[] { p0, p1 };
			List<bool> flags = qqhfw(points, line);
			PointFloat nearest = new PointFloat();
			int nearestPart = 0;
			long nearestIndex = -1;
			qqhfu(points, flags, p0.X, index0, 1, p1.X, index1, 1, position, ref nearest, ref nearestIndex, ref nearestPart, ref nearestDistance);
			if(0 <= nearestIndex)
			{
				qqffl.mhwpu((int)nearest.X, out double x, false);
				qqffm.egjfe(nearest.Y, out double y);
				value = new PointDouble2D(x, y);
				return nearest;
			}
			value = new PointDouble2D(double.NaN, double.NaN);
			return new PointFloat(float.NaN, float.NaN);
		}
		#endregion Methods



		#region IDataCursor implementation

		/// <summary>
		/// Solves the source data point which is nearest to a given screen coordinate and snaps to DataCursor at that coordinates and draws vertical and horizontal ruler lines
		/// </summary>
		/// <param name="xCoordinate">X coordinate.</param>
		/// <param name="yCoordinate">Y coordinate.</param>
		/// <param name="nearestSampleXValue">Nearest sample X value (out).</param>
		/// <param name="nearestSampleYValue">Nearest sample Y value (out).</param>
		/// <param name="nearestIndex">Sample data point index.</param>
		/// <returns>True if point was found.</returns>
		public bool SolveNearestSampleByCoord(Int32 xCoordinate, Int32 yCoordinate, out double nearestSampleXValue, out double nearestSampleYValue, out int nearestIndex)
		{
			if(etmgg) throw new ObjectDisposedException(eexkz.snhnm(5341), eexkz.snhnm(5315));

			nearestIndex = -1;
			nearestSampleXValue = 0;
			nearestSampleYValue = 0;
			if(qqffl == null || qqffm == null)
				return false;

			Double xVal = 0;
			bool x = qqffl.CoordToValue(xCoordinate, out xVal, false, true);
			Double yVal = 0;
			bool y = qqffm.CoordToValue(yCoordinate, out yVal, true);
			if(!x || !y)
				return false;

			return SolveNearestSampleByValue(xVal, yVal, out nearestSampleXValue, out nearestSampleYValue, out nearestIndex);
		}

		PointDouble2D IDataCursor<PointDouble2D>.GetNearestDataPoint(PointFloat position, Arction.WinForms.Charting.DataCursor.DataCursor cursor, out PointFloat nearestCoordinate, out float distance)
		{
			distance = float.MaxValue;
			if(!m_bEnableCursorTracking || !m_bVisible || m_iPointCount < 1)
			{
				nearestCoordinate = new PointFloat(float.NaN, float.NaN);
				return new PointDouble2D(double.NaN, double.NaN);
			}

			float xCoord = position.X;
			bool reversed = qqffl.m_bReversed;
			qqffl.mhwpu(reversed ? (int)(xCoord + 1d) : (int)xCoord, out double xValue, false);
			Arction.WinForms.Charting.Views.ViewXY.ViewXY view = qqfec as Arction.WinForms.Charting.Views.ViewXY.ViewXY;
			int segmentIndex = qqffl.mhwpm(xCoord);
			if(segmentIndex < 0)
			{
				nearestCoordinate = new PointFloat(float.NaN, float.NaN);
				return new PointDouble2D(double.NaN, double.NaN);
			}

			qqffm.GetGraphSegmentTopAndHeight(out float graphTop, out float graphHeight);
			RectangleRD area = qqffl.mhwqo((int)xCoord, (int)position.Y, segmentIndex, true).acfol;
			bool limitToSegment = m_eLimitYToSegment != default(LimitYToSegment);
			if(limitToSegment)
			{
				area.Y = graphTop;
				area.Height = graphHeight;
			}

			float minDistance = float.MaxValue;
			PointDouble2D nearestValue = new PointDouble2D(double.NaN, double.NaN);
			PointFloat nearestPoint = new PointFloat(float.NaN, float.NaN);

			if(cursor.m_bSnapToNearestDataPoint)
			{
				int index = uiqif(xValue, out int blockIndex, out int indexInBlock);
				int blockStart = m_aBlockStartIndex[blockIndex];
				// Search runs both ways from the point at or before the cursor X, stopping once
				// the X distance alone exceeds the best distance found so far.
				int indexBack = index - 1;
				PointDouble2D point;

				// Search forward.
				while(uiqhu(index, ref blockIndex, ref blockStart, out point))
				{
					point.Y += m_dOffset;
					PointFloat coord = view.lfmyi(point.X, point.Y, graphTop, graphHeight, qqffl, qqffm);
					if(!area.Contains(coord))
					{
						index++;
					}
					else
					{
						float pointDistance = MathRoutines.sdaya(coord, position);
						if(pointDistance < minDistance)
						{
							minDistance = pointDistance;
							nearestValue = point;
							nearestPoint = coord;
						}
						else
						{
							float dx = coord.X - xCoord;
							// Distances are compared squared against minDistance, which presumes
							// the helper returns squared distances.
							if(!(dx * dx < minDistance))
								break;
							index++;
						}
					}
				}

				// Search backward.
				while(0 <= indexBack)
				{
					point = ycggk(indexBack);
					point.Y += m_dOffset;
					PointFloat coord = view.lfmyi(point.X, point.Y, graphTop, graphHeight, qqffl, qqffm);
					if(!area.Contains(coord))
					{
						indexBack--;
					}
					else
					{
						float pointDistance = MathRoutines.sdaya(coord, position);
						if(pointDistance < minDistance)
						{
							minDistance = pointDistance;
							nearestValue = point;
							nearestPoint = coord;
							indexBack--;
						}
						else
						{
							float dx = coord.X - xCoord;
							if(!(dx * dx < minDistance))
								break;
							indexBack--;
						}
					}
				}
			}
			else
			{
				eexgc interval = qqffl.mhwqo((int)xCoord, (int)position.Y, segmentIndex, true);
				if(interval == null)
				{
					nearestCoordinate = new PointFloat(float.NaN, float.NaN);
					return new PointDouble2D(double.NaN, double.NaN);
				}

				int lastIndex;
				int blockIndex = m_iFirstBlock;
				int startIndex;
				double x0, y0;
				int drawLast = m_aDrawSegments != null ? m_aDrawSegments.GetLength(0) - 1 : -1;

				if(m_bBinned)
				{
					// Binned mode walks draw rows starting one before the matching row; on wrap
					// the start goes to the last row.
					startIndex = FindDrawSegment(xValue) - 1;
					if(startIndex < 0)
					{
						if(m_bDrawWrapped)
							startIndex = drawLast;
						else
							startIndex = 0;
					}
					lastIndex = m_iDrawEnd;
					// With a single row to check, that row's start point is returned directly.
					if(startIndex == lastIndex || drawLast == lastIndex)
					{
						x0 = m_aDrawSegments[startIndex, BIN_X0];
						y0 = m_aDrawSegments[startIndex, BIN_Y0] + m_dOffset;
						qqhfx(position, ref minDistance, ref nearestPoint, ref nearestValue, x0, y0, x0, y0, interval, limitToSegment, out bool inside, true);
						nearestCoordinate = nearestPoint;
						return new PointDouble2D(x0, y0);
					}
				}
				else
				{
					startIndex = uiqif(xValue, out blockIndex, out int indexInBlock) - 1;
					if(startIndex < 0)
						startIndex = 0;
					lastIndex = m_iPointCount - 1;
				}

				int index = startIndex;
				int blockStart = m_aBlockStartIndex[blockIndex];
				bool binned = m_bBinned;
				PointDouble2D point;
				if(binned)
				{
					x0 = m_aDrawSegments[index, BIN_X0];
					y0 = m_aDrawSegments[index, BIN_Y0] + m_dOffset;
				}
				else
				{
					if(!uiqhu(index, ref blockIndex, ref blockStart, out point))
					{
						nearestCoordinate = new PointFloat(float.NaN, float.NaN);
						return new PointDouble2D(double.NaN, double.NaN);
					}
					x0 = point.X;
					y0 = point.Y + m_dOffset;
				}

				float coordX0 = qqffl.mhwpr(x0, false, interval);
				float coordY0 = qqffm.egjfl(y0);
				while(index++ != lastIndex)
				{
					double x1, y1;
					if(binned)
					{
						// In a wrapped ring the walk continues from row 0.
						if(drawLast <= index && m_bDrawWrapped)
							index = 0;
						x1 = m_aDrawSegments[index, BIN_X1];
						y1 = m_aDrawSegments[index, BIN_Y1] + m_dOffset;
					}
					else
					{
						if(!uiqhu(index, ref blockIndex, ref blockStart, out point))
							break;
						x1 = point.X;
						y1 = point.Y + m_dOffset;
					}

					if(interval.acfoh < x0)
						break;

					float coordX1 = qqffl.mhwpr(x1, false, interval);
					float coordY1 = qqffm.egjfl(y1);
					// A segment matches when the cursor X lies between its ends; the order is
					// swapped for a reversed axis.
					if(reversed ? coordX1 <= xCoord && xCoord <= coordX0 : coordX0 <= xCoord && xCoord <= coordX1)
					{
						if(x0 == xValue)
						{
							nearestCoordinate = new PointFloat(coordX0, coordY0);
							nearestValue = new PointDouble2D(x0, y0);
						}
						else if(x1 == xValue)
						{
							nearestCoordinate = new PointFloat(coordX1, coordY1);
							nearestValue = new PointDouble2D(x1, y1);
						}
						else
						{
							PointFloat start = new PointFloat(coordX0, coordY0);
							PointFloat end = new PointFloat(coordX1, coordY1);
							nearestCoordinate = FindIntersection(start, end, interval, area, segmentIndex, index - 1, index, position, ref minDistance, out nearestValue);
						}
						if(!nearestCoordinate.IsNaN)
							return nearestValue;
					}

					// Once the segment lies wholly past the cursor there is nothing further to
					// test.
					if(reversed ? coordX1 < xCoord : xCoord < coordX0)
						break;

					x0 = x1;
					y0 = y1;
					coordX0 = coordX1;
					coordY0 = coordY1;
				}
			}

			nearestCoordinate = nearestPoint;
			return nearestValue;
		}
		#endregion IDataCursor  implementation
	}
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.Serialization;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.DataCursor;
using Arction.WinForms.Charting.TypeConverters;
using Arction.WinForms.Charting.Views;
using Arction.WinForms.Charting.Views.View3D;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using System.Windows.Forms;
using Arction.WinForms.Charting.Animations;
using ColorRD = Arction.RenderingDefinitions.ColorRD;
using Rectangle = Arction.RenderingDefinitions.Rectangle;
using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using System.Globalization;
namespace Arction.WinForms.Charting.Series3D 
{
	/// <summary>
	/// Base class for all 3D series.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Base class for all series.")]
	public abstract partial class SeriesBase3D: HighlightingItemBase, ILegendBoxObjectContainer, IDataCursor<PointDouble3D>
	{
		View3D OwnerViewDeSerialization;

		[NonSerialized]
		internal Axis3DBase m_xAxis3D;
		[NonSerialized]
		internal Axis3DBase m_yAxis3D;
		[NonSerialized]
		internal Axis3DBase m_zAxis3D;
		[NonSerialized]
		internal DrawData m_DrawData;
		[NonSerialized]
		internal LegendBoxObject m_legendBoxObject;
		internal TransparencyRenderMode m_transparencyRenderMode;
		[NonSerialized]
		internal bool m_bDragging;
		[NonSerialized]
		internal bool m_bDragPending;
		internal Material3D m_material;
		internal Axis3DBinding m_xAxisBinding;
		internal Axis3DBinding m_yAxisBinding;
		internal Axis3DBinding m_zAxisBinding;
		internal bool m_bIncludeInAutoFit;
		[NonSerialized]
		protected bool m_bMinMaxCalculated;
		PointDouble3D m_pMin;
		PointDouble3D m_pMax;

		/// <summary>
		/// Clears the series data.
		/// </summary>
		public abstract void Clear();

		internal abstract void FreeDrawData();

		internal bool m_bShowInLegendBox = true;
		[NonSerialized]
		internal float m_sizeOptimalDrag = -1f;
		[NonSerialized]
		internal bool m_bUpdateSizeOptimalDragNeeded = true;

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="SeriesBase3D" /> class.
		/// </summary>
		/// <param name="owner">The owner,view in which series should plotted.</param>
		/// <param name="xAxis">The X axis binding.</param>
		/// <param name="yAxis">The Y axis binding.</param>
		/// <param name="zAxis">The Z axis binding.</param>
		public SeriesBase3D(View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis):base((IChartNode)owner)
		{
			OwnerViewDeSerialization = owner;
			m_xAxisBinding = xAxis;
			m_yAxisBinding = yAxis;
			m_zAxisBinding = zAxis;

			init();
		}

		/// <summary>
		/// The material is created before axis binding, and the legend object is created last
		/// because it is given this series.
		/// </summary>
		void init()
		{			
			CreateMaterial ();

			bind3DAxisFromOwner();

			m_bUserInteraction = false;
			
			m_legendBoxObject = new LegendBoxObject(this);
		}

		/// <summary>
		/// NonSerialized fields come back with default values. The drag size goes back to the -1
		/// "not computed" value and is flagged for update, and the legend object, which is not
		/// serialized, is created again.
		/// </summary>
		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			m_sizeOptimalDrag = -1;
			m_bUpdateSizeOptimalDragNeeded = true;
			m_legendBoxObject = new LegendBoxObject(this);
		}

		protected virtual void CreateMaterial()
		{
			m_material = new Material3D (this);
		}

		// Bind series to exact XYZ axes
		internal void bind3DAxis()
		{
			// This uses the view reference stored at construction, which is serialized with the
			// series. It does not use m_owner, so it can bind axes before an owner is assigned.
			if(OwnerViewDeSerialization != null)
			{
				if( m_xAxisBinding == Axis3DBinding.Primary )
					m_xAxis3D = OwnerViewDeSerialization.m_XAxisPrimary3D;
				else
					m_xAxis3D = OwnerViewDeSerialization.m_XAxisSecondary3D;
				if( m_yAxisBinding == Axis3DBinding.Primary )
					m_yAxis3D = OwnerViewDeSerialization.m_YAxisPrimary3D;
				else
					m_yAxis3D = OwnerViewDeSerialization.m_YAxisSecondary3D;
				if( m_zAxisBinding == Axis3DBinding.Primary )
					m_zAxis3D = OwnerViewDeSerialization.m_ZAxisPrimary3D;
				else
					m_zAxis3D = OwnerViewDeSerialization.m_ZAxisSecondary3D;
			}
		}

		internal void bind3DAxisFromOwner()
		{
            if (m_owner == null)
            {
                return;
            }

			// The owner is expected to be a View3D here; only a null owner is guarded.
			View3D view = m_owner as View3D;
			if( m_xAxisBinding == Axis3DBinding.Primary )
				m_xAxis3D = view.m_XAxisPrimary3D;
			else
				m_xAxis3D = view.m_XAxisSecondary3D;
			if( m_yAxisBinding == Axis3DBinding.Primary )
				m_yAxis3D = view.m_YAxisPrimary3D;
			else
				m_yAxis3D = view.m_YAxisSecondary3D;
			if( m_zAxisBinding == Axis3DBinding.Primary )
				m_zAxis3D = view.m_ZAxisPrimary3D;
			else
				m_zAxis3D = view.m_ZAxisSecondary3D;
		}

		/// <summary>
		/// Sets transparency rendering mode.
		/// </summary>
		internal bool SetTransparencyRenderMode(TransparencyRenderMode value)
		{
			// The return value tells whether the mode changed. The performance notice is issued
			// only when switching into OrderingTriangles, not when the mode is set to it again.
			if(value != m_transparencyRenderMode)
			{
				m_transparencyRenderMode = value;

				if(m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles)
					OnWarningIssued(MessageSeverity.Information,MessageType.PerformanceWarning,Resources.TransparencyOrderingTriangleSlow, null, false, null, null);

				return true;
			}
			else
				return false;
		}

		internal virtual ColorRD GetTypicalColor()
		{
			return ColorRD.Gray;
		}

		/// <summary>
		/// After Dispose this conversion yields null, because the legend object reference has been
		/// cleared.
		/// </summary>
		public static implicit operator LegendBoxObject (SeriesBase3D s) 
		{
			return s.m_legendBoxObject;
		}

		LegendBoxObject ILegendBoxObjectContainer.GetLegendBoxObject()
		{
			return m_legendBoxObject;
		}

		/// <summary>
		/// Managed resources are disposed only when disposing is true, but the references are
		/// cleared in both cases.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{				
				if (m_material != null)
				{
					m_material.Dispose();
				}

				if (m_legendBoxObject != null)
				{
					m_legendBoxObject.Dispose();
				}

				FreeDrawData();
			}

			m_legendBoxObject = null;
			m_material = null;
			m_xAxis3D = null;
			m_yAxis3D = null;
			m_zAxis3D = null;

			base.Dispose (disposing);
		}

		#endregion

		#region Properties

		/// <summary>
		/// A null material is replaced by a new default one, so the series keeps a material after
		/// this call. A supplied material is re-owned by this series.
		/// </summary>
		void setMaterial(Material3D value)
		{
			m_material = value;

			if (m_material != null)
			{
				m_material.SetOwner(this);
			}
			else
			{
				CreateMaterial();
			}
		}

		void setXAxisBinding(Axis3DBinding value)
		{	
			m_xAxisBinding = value;

			// set axes
			View3D view = m_owner as View3D;
			if( view != null )
			{
				if( m_xAxisBinding == Axis3DBinding.Primary )
					m_xAxis3D = view.m_XAxisPrimary3D;
				else
					m_xAxis3D = view.m_XAxisSecondary3D;
			}
		}
		void setYAxisBinding(Axis3DBinding value)
		{
			m_yAxisBinding = value;
			View3D view = m_owner as View3D;
			if( view != null )
			{
				if( m_yAxisBinding == Axis3DBinding.Primary )
					m_yAxis3D = view.m_YAxisPrimary3D;
				else
					m_yAxis3D = view.m_YAxisSecondary3D;
			}
		}
		void setZAxisBinding(Axis3DBinding value)
		{
			m_zAxisBinding = value;
			View3D view = m_owner as View3D;
			if( view != null )
			{
				if( m_zAxisBinding == Axis3DBinding.Primary )
					m_zAxis3D = view.m_ZAxisPrimary3D;
				else
					m_zAxis3D = view.m_ZAxisSecondary3D;
			}
		}

		/// <summary>
		/// Gets the owner view.
		/// </summary>
		[Browsable(false)]
		[Description("Owner view.")]
		public View3D OwnerView
		{
			get
			{
				return m_owner as View3D;
			}
		}

		/// <summary>
		/// Resolves <see cref="Axis3DBase" /> to which the current <see cref="SeriesBase3D" /> is bound.
		/// </summary>
		public Axis3DBase GetXAxis()
		{
			View3D view = m_owner as View3D;

			if( m_xAxisBinding == Axis3DBinding.Primary )
				return view.m_XAxisPrimary3D;
			else
				return view.m_XAxisSecondary3D;
		}

		/// <summary>
		/// Resolves <see cref="Axis3DBase" /> to which the current <see cref="SeriesBase3D" /> is bound.
		/// </summary>
		public Axis3DBase GetYAxis()
		{
			View3D view = m_owner as View3D;
			if( m_yAxisBinding == Axis3DBinding.Primary )
				return view.m_YAxisPrimary3D;
			else
				return view.m_YAxisSecondary3D;
		}

		/// <summary>
		/// Resolves <see cref="Axis3DBase" /> to which the current <see cref="SeriesBase3D" /> is bound.
		/// </summary>
		public Axis3DBase GetZAxis()
		{
			View3D view = m_owner as View3D;
			if( m_zAxisBinding == Axis3DBinding.Primary )
				return view.m_ZAxisPrimary3D;
			else
				return view.m_ZAxisSecondary3D;
		}

		/// <summary>
		/// Series material.
		/// </summary>
		[Description("Series material.")]
		public Material3D Material
		{
			get
			{
				return m_material;
			}
			set
			{
				setMaterial(value);
				NotifyOwner(this, this, 0u, "");
			}
		}

		/// <summary>
		/// X axis binding.
		/// </summary>
		[Description("X axis binding.")]
		[DefaultValue(Axis3DBinding.Primary)]
		public Axis3DBinding XAxisBinding
		{
			get
			{
				return m_xAxisBinding;
			}
			set
			{
				setXAxisBinding(value);
				NotifyOwner(this, this, 96u, "");
			}
		}

		/// <summary>
		/// Y axis binding.
		/// </summary>
		[Description("Y axis binding.")]
		[DefaultValue(Axis3DBinding.Primary)]
		public Axis3DBinding YAxisBinding
		{
			get
			{
				return m_yAxisBinding;
			}
			set
			{
				setYAxisBinding(value);
				NotifyOwner(this, this, 4192u, "");
			}
		}

		/// <summary>
		/// Z axis binding.
		/// </summary>
		[Description("Z axis binding.")]
		[DefaultValue(Axis3DBinding.Primary)]
		public Axis3DBinding ZAxisBinding
		{
			get
			{
				return m_zAxisBinding;
			}
			set
			{
				setZAxisBinding(value);
				NotifyOwner(this, this, 96u, "");
			}
		}

		/// <summary>
		/// Include in autofit.
		/// </summary>
		[Description("Include in autofit.")]
		[DefaultValue(false)]
		public bool IncludeInAutoFit
		{
			get
			{
				return m_bIncludeInAutoFit;
			}
			set
			{
				m_bIncludeInAutoFit = value;
				NotifyOwner(this, this, 0u, "");
			}
		}

		/// <summary>
		/// Is the series visible.
		/// </summary>
		[Description("Is the series visible.")]
		[DefaultValue(true)]
		public bool Visible
		{
			get
			{
				return m_bVisible;
			}
			set
			{
				m_bVisible = value;
				NotifyOwner(this, this, 0u, "");
			}
		}

		/// <summary>
		/// Enlists the series title text in Legend box of the chart.
		/// </summary>
		[Description("Enlists the series title text in Legend box of the chart.")]
		[DefaultValue(true)]
		public bool ShowInLegendBox
		{
			get
			{
				return m_bShowInLegendBox;
			}
			set
			{
				m_bShowInLegendBox = value;
				NotifyOwner(this, this, 16u, "");
			}
		}

		/// <summary>
		/// Cursor tracking enabled.
		/// </summary>
		[Description("Cursor tracking enabled.")]
		[DefaultValue(true)]
		public bool CursorTrackEnabled
		{
			get
			{
				return m_bEnableCursorTracking;
			}
			set
			{
				// The owner is notified only when the value actually changes.
				if (ChartNode.UpdateField<bool>(ref m_bEnableCursorTracking, value))
				{
					NotifyOwner(this, this, 0u, "");
				}
			}
		}

		#endregion

		internal void setAxesAutoFitRangeFromPoints<T>(ref T pointsRW) where T : IList<Vector3>
		{
			for (int i = 0, i_ub = getPointsCount(); i < i_ub; i++)
			{
				PointDouble3D p = getPointAt(i);
				
				// A point is skipped only when X, Y and Z are all double.MinValue. If any one
				// coordinate differs, the point is converted to world coordinates and added.
				if (p.X != double.MinValue || p.Y != double.MinValue ||p.Z != double.MinValue)
				{
					pointsRW.Add(new Vector3((float)m_xAxis3D.ValueTo3DWorldCoord(p.X), (float)m_yAxis3D.ValueTo3DWorldCoord(p.Y), (float)m_zAxis3D.ValueTo3DWorldCoord(p.Z)));
				}
			}
		}

		internal virtual bool HandleMouseEventOnObject(UserInteractiveDeviceEventArgs ue,
			UserInteractiveDeviceEventType et, SharpDX.Ray ray, WhenStateChanges whenStateChanges)
		{			
			// When interaction is disabled the series is forced back to Idle, so that no hover
			// state is left over from before.
			if (!m_bUserInteraction)
			{
				m_state = UserInteractiveObject.InteractionState.Idle;
				return false;
			}

			if (this.m_owner == null)
				return false;

			if (m_chart == null || m_chart.m_rd == null)
				return false;

			m_event_UserInteractiveDeviceEventArgs = ue;
			m_userInteractiveDeviceEventType = et;

			Double2 pd = m_chart.MousePosition;

			int xx = (int)pd.X;
			int yy = (int)pd.Y;

			m_bMouseMoveHandled = false;

			// On mouse down the last position equals the current one, so a drag delta starts at
			// zero. For other events the previous position becomes the last one.
			if (UserInteractiveDeviceEventType.MouseDown == et)
			{
				m_iLastMouseX = xx;
				m_iLastMouseY = yy;
			}
			else
			{
				// update mouse position
				m_iLastMouseX = m_iMouseX;
				m_iLastMouseY = m_iMouseY;
			}

			m_iMouseX = xx;
			m_iMouseY = yy;

			m_previousState = m_state;

			// ObjectToMouse forces the hover state on and MouseToObject forces it off. Only
			// Intersection runs the ray test. For any other value the previous hover flag is kept.
			if (WhenStateChanges.ObjectToMouse == whenStateChanges)
			{
				m_bIsMouseOver = true;
			}
			else if (WhenStateChanges.MouseToObject == whenStateChanges)
			{
				m_bIsMouseOver = false;
			}
			else if (WhenStateChanges.Intersection == whenStateChanges)
			{
				float dist = 0;
				m_bIsMouseOver = IsPositionOver(m_iMouseX, m_iMouseY, ray, out dist, /*dip*/false);
			}

			if (m_bIsMouseOver == true)
			{
				HandleOver();
			}
			else
			{
				HandleNotOver();
			}

			// The result is true only when HandleOver or HandleNotOver changed the interaction
			// state, and that is also recorded as a handled mouse move.
			m_bMouseMoveHandled |= m_previousState != m_state;
			return m_previousState != m_state;
		}

		internal virtual void ClearDrawData()
		{
			if (m_legendBoxObject != null)
			{
				// The legend hit and render areas are reset to empty rectangles so that a stale
				// area is not hit-tested before the next layout.
				m_legendBoxObject.hitAreaRect = new Arction.RenderingDefinitions.RectangleRD();
				m_legendBoxObject.renderAreaRect = new Arction.RenderingDefinitions.RectangleRD();
			}
			DrawData.DisposeAndNull(ref m_DrawData);
		}

		/// <summary>
		/// Determine whether if mouse is currently over this object.
		/// </summary>
		/// <param name="x">Position X.</param>
		/// <param name="y">Position Y.</param>
		/// <param name="useDIP"> Flag indicating if position coordinates are given in DIP. This may be needed down scaling is enabled, because position may change between DIP and actual rendering canvas coordinates.</param>
		public override bool IsPositionOver(int x, int y, bool useDIP = false)
		{
			if (m_chart == null || m_chart.m_view == null)
			{
				return false;
			}

			if (m_chart.m_rd == null)
				return false;

			float tDist = 0.0f;
			// DIP coordinates are converted before the pick ray is built, because the ray must use
			// actual canvas pixels.
			if (useDIP)
				UserInteractiveObject.convertCoordinatesFromDIPToActualPixels(ref x, ref y);

			
			return IsPositionOver(x, y, m_chart.m_view.CreatePickRay(new Vector2(x, y) ), out tDist);
		}

		/// <summary>
		/// The base type never reports a hit. Series that support picking override this.
		/// </summary>
		internal virtual bool IsPositionOver(int x, int y, SharpDX.Ray ray, out float dist, bool forceOver = false)
		{
			dist = -1.0f;
			return false;
		}


		/// <summary>
		/// Invalidates data points.
		/// </summary>
		public virtual void InvalidateData()
		{
			// Clearing the flag forces the next GetMinMaxValues call to rescan all points.
			m_bMinMaxCalculated = false;

			NotifyOwner(this, this, 32u, "");
		}



		internal virtual int getPointsCount()
		{
			return 0;
		}

		/// <summary>
		/// Returns minimum and maximum X, Y and Z values.
		/// </summary>
		/// <param name="pMin">PointXYZ structure that receives minimum X, Y and Z values.</param>
		/// <param name="pMax">PointXYZ structure that receives maximum X, Y and Z values.</param>
		public virtual bool GetMinMaxValues(out PointDouble3D pMin, out PointDouble3D pMax)
		{
			// The cached bounds are returned until InvalidateData clears the flag. Code that
			// changes points must call InvalidateData, or stale bounds are reported.
			if (m_bMinMaxCalculated)
			{
				pMin = new PointDouble3D(m_pMin.X, m_pMin.Y, m_pMin.Z);
				pMax = new PointDouble3D(m_pMax.X, m_pMax.Y, m_pMax.Z);
				return true;
			}

			int i_ub = getPointsCount();
			// An empty series reports zero bounds and returns false. Callers should ignore pMin
			// and pMax in that case.
			if (i_ub < 1)
			{
				pMin = new PointDouble3D(0,0,0);
				pMax = new PointDouble3D(0,0,0);
				return false;
			}

			// Minimums start at MaxValue and maximums at MinValue, so the first point sets both.
			double minX = double.MaxValue, minY = double.MaxValue, minZ = double.MaxValue;
			double maxX = double.MinValue, maxY = double.MinValue, maxZ = double.MinValue;

			// Bar series seed the Y range with their base level so that auto-fit always covers the
			// bar base as well as the data. For example, base level 0 with Y values 5..8 gives
			// minY 0 and maxY 8.
			if (this is BarSeries3D)
			{
				minY = ((BarSeries3D)this).m_dBaseLevel;
				maxY = ((BarSeries3D)this).m_dBaseLevel;
			}

			for (int i = 0; i < i_ub; i++)
			{
				PointDouble3D p = getPointAt(i);

				if (p.X < minX) minX = p.X;
				if (p.Y < minY) minY = p.Y;
				if (p.Z < minZ) minZ = p.Z;

				if (maxX < p.X) maxX = p.X;
				if (maxY < p.Y) maxY = p.Y;
				if (maxZ < p.Z) maxZ = p.Z;
			}

			pMin.X = m_pMin.X = minX;
			pMin.Y = m_pMin.Y = minY;
			pMin.Z = m_pMin.Z = minZ;

			pMax.X = m_pMax.X = maxX;
			pMax.Y = m_pMax.Y = maxY;
			pMax.Z = m_pMax.Z = maxZ;

			pMin = new PointDouble3D(minX, minY, minZ);
			pMax = new PointDouble3D(maxX, maxY, maxZ);

			m_bMinMaxCalculated = true;

			return true;
		}

		/// <summary>
		/// Commas are treated as decimal points and the invariant culture is used, so "1,5" parses
		/// as 1.5. Text that cannot be parsed yields NaN.
		/// </summary>
		internal double ParseXValue(string s)
		{
			double tmp = double.NaN;
			try
			{
				s = s.Replace(',', '.');
				tmp = double.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
			}
			catch
			{

			}

			return tmp;
		}

		internal double ParseYValue(string s, char decimalSeparator)
		{
			double tmp = double.NaN;
			try
			{
				// The result stays NaN unless the parse helper stores a value. Exceptions are
				// swallowed, so the caller sees NaN on failure.
				ChartTools.TryParseDouble(s, decimalSeparator, out tmp);

			}
			catch
			{

			}
			return tmp;
		}

		internal float ParseYValueFloat(string s, char decimalSeparator)
		{
			float tmp = float.NaN;
			try
			{
				// Same rules as ParseYValue, for single precision.
				ChartTools.TryParseFloat(s, decimalSeparator, out tmp);

			}
			catch
			{

			}
			return tmp;
		}

		internal virtual ColorRD GetDefaultOutlineFillColor()
		{
			return ColorRD.White;
		}

		/// <summary>
		/// Gets the nearest data point from the series to given cursor state
		/// </summary>
		/// <param name="state">Cursor state with properties X and Y </param>
		/// <param name="cursor">DataCursor class</param>
		/// <param name="actualState">Actual state, the nearest visible point X and Y values</param>
		/// <param name="distance">distance between cursor and actual state</param>
		/// <returns>PointDouble3D value if data point exist, otherwise PointDouble3D.NaN</returns>
		PointDouble3D IDataCursor<PointDouble3D>.GetNearestDataPoint(PointFloat state, DataCursor.DataCursor cursor, out PointFloat actualState, out float distance)
		{
			actualState = PointFloat.NaN;
			distance = float.MaxValue;
			return PointDouble3D.NaN;
		}

		/// <summary>
		/// Loads series points from *.csv file.
		/// </summary>
		/// <param name="file">*.csv file path.</param>
		/// <param name="separator">Column separator (example: "if your CSV had columns delimited by tabs you could just specify tabdelimited=true)".</param>
		/// <returns>True if file was successful read.</returns>
		public virtual bool LoadFromCSV(string file, SeparatorCSV separator)
		{
			return false;
		}

		/// <param name="file">*.csv file path.</param>
		/// <param name="separator">Column separator (example: "if your CSV had columns delimited by tabs you could just specify tabdelimited=true)".</param>
		/// <returns>True if file was successful saved.</returns>
		public virtual bool SaveToCSV(string file, SeparatorCSV separator)
		{
			return false;
		}
		#region Object property notification and serialization related methods

		///<inheritdoc/>
		internal override void NotifyOwner(object sender, object nested, uint propertyID, string info = "")
		{
			// The series always passes itself as the sender, whatever sender the caller supplies.
			base.NotifyOwner(this, nested, propertyID, info);
		}

		///<inheritdoc/>
		internal override bool SetOwner(IChartNodeInt owner)
		{
			bool changed = base.SetOwner(owner);

			// Rebinding happens only while some axis reference is missing, for example after
			// deserialization or on first attach. Draw data is released so that it is built again
			// against the newly bound axes.
			if(m_xAxis3D == null || m_yAxis3D == null || m_zAxis3D == null)
			{
				bind3DAxisFromOwner();
				FreeDrawData ();
				this.ClearDrawData();
			}

			if (m_material != null)
			{
				changed |= m_material.SetOwner(this);
			}
			return changed;
		}

		///<inheritdoc/>
		public override string ToString()
		{
			return "";
		}

		#endregion
	}
}

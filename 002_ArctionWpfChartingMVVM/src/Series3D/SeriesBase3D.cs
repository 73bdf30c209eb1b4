using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Runtime.Serialization;
using System.Windows.Input;
using SharpDX;
using Arction.RenderingEngine;
using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.DataCursor;
using Arction.Wpf.ChartingMVVM.Series3D;
using Arction.Wpf.ChartingMVVM.Views;
using Arction.Wpf.ChartingMVVM.Views.View3D;
using Arction.RenderingDefinitions;

namespace Arction.Wpf.ChartingMVVM.Series3D
{
	/// <summary>
	/// Base class for all series.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(Arction.Wpf.ChartingMVVM.TypeConverters.GeneralTypeConverter))]
	[Description("Base class for all series.")]
	public abstract partial class SeriesBase3D : HighlightingItemBase, ILegendBoxObjectContainer, IDataCursor<PointDouble3D>
	{
		#region Definitions

		/// <summary>
		/// Owner view given at construction.
		/// </summary>
		private View3D OwnerViewDeSerialization;

		[NonSerialized]
		internal Axis3DBase m_xAxis;

		[NonSerialized]
		internal Axis3DBase m_yAxis;

		[NonSerialized]
		internal Axis3DBase m_zAxis;

		/// <summary>
		/// Optimized holder for bounding rectangle drawing data.
		/// </summary>
		[NonSerialized]
		internal Arction.RenderingEngine.DrawData m_bounds;

		/// <summary>
		/// This series legend box icon/text holder.
		/// </summary>
		[NonSerialized]
		internal Arction.Wpf.ChartingMVVM.Views.LegendBoxObject m_legendBoxObject;

		/// <summary>
		/// Transparency rendering mode for 3D series.
		/// </summary>
		internal TransparencyRenderMode m_transparencyRenderMode;

		[NonSerialized]
		internal bool m_bDataChanged;

		[NonSerialized]
		internal bool m_bGeometryChanged;

		/// <summary>
		/// Series material object.
		/// </summary>
		internal Material3D m_material;

		/// <summary>
		/// X axis binding.
		/// </summary>
		internal Axis3DBinding m_xAxisBinding;

		/// <summary>
		/// Y axis binding.
		/// </summary>
		internal Axis3DBinding m_yAxisBinding;

		/// <summary>
		/// Z axis binding.
		/// </summary>
		internal Axis3DBinding m_zAxisBinding;

		/// <summary>
		/// Show/hide this series in legend box.
		/// </summary>
		internal bool m_bShowInLegendBox = true;

		/// <summary>
		/// Series is included in auto fit.
		/// </summary>
		internal bool m_bIncludeInAutoFit = false;

		[NonSerialized]
		protected bool m_bMinMaxCalculated = false;
		PointDouble3D m_pMin = new PointDouble3D();			// Needed for optimization.
		PointDouble3D m_pMax = new PointDouble3D();

		/// <summary>
		/// Clears(removes) series data.
		/// </summary>
		public abstract void Clear();

		internal abstract void FreeDrawData();

		/// <summary>
		/// Optimization for transparency.
		/// </summary>
		[NonSerialized]
		internal float m_fOpacity = -1f;

		[NonSerialized]
		internal bool m_bRecreateDrawData = true;

		/// <summary>
		/// Create instance.
		/// </summary>
		/// <param name="owner">Owner of this series - View</param>
		/// <param name="xAxis">Series X axis binding</param>
		/// <param name="yAxis">Series Y axis binding</param>
		/// <param name="zAxis">Series Z axis binding</param>
		public SeriesBase3D
			(
			View3D owner,
			Axis3DBinding xAxis,
			Axis3DBinding yAxis,
			Axis3DBinding zAxis
			) : base(owner)
		{
			// The owner is kept separately from Parent so that GetAxesFromDependencyProperties can
			// resolve axes before Parent is set.
			OwnerViewDeSerialization = owner;
			
			m_xAxisBinding = xAxis;
			m_yAxisBinding = yAxis;
			m_zAxisBinding = zAxis;


			// SetCurrentValue brings the dependency properties in line with the constructor
			// arguments. Their change callbacks see equal fields and return at once.
			SetCurrentValue(XAxisBindingProperty, m_xAxisBinding);
			SetCurrentValue(YAxisBindingProperty, m_yAxisBinding);
			SetCurrentValue(ZAxisBindingProperty, m_zAxisBinding);

			// Initialize runs after the bindings are stored, because SetAxes inside it reads them.
			Initialize();
		}


		void Initialize()
		{
			CreateMaterial();
			SetAxes();
			// User interaction starts disabled, and the dependency property is set to match below.
			m_bUserInteraction = false;

			m_legendBoxObject = new LegendBoxObject(this);

			SetCurrentValue(AllowUserInteractionProperty, m_bUserInteraction);
		}

		/// <summary>
		/// Deserialization notification.
		/// Use this to initialize items.
		/// </summary>
		/// <param name="context"></param>
		[System.Runtime.Serialization.OnDeserializedAttribute()]
		protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			// These fields are NonSerialized, so they come back as default values after
			// deserialization. Opacity -1 and the recreate flag force draw data to be rebuilt.
			m_fOpacity = -1f;
			m_bRecreateDrawData = true;

			// The legend object is NonSerialized and must be recreated.
			m_legendBoxObject = new LegendBoxObject(this);
		}

		/// <summary>
		/// Subclasses may override this. It also runs when a null material is assigned.
		/// </summary>
		protected virtual void CreateMaterial()
		{
			m_material = new Material3D(this);
			SetCurrentValue(MaterialProperty, m_material);
		}

		/// <summary>
		/// Get X, Y and Z axes from dependency property w/o owner view.
		/// </summary>
		internal void GetAxesFromDependencyProperties()
		{
			// Without an owner view the axis fields are left as they are.
			if (OwnerViewDeSerialization == null)
				return;

			// Any binding other than Primary maps to the secondary axis.
			switch (m_xAxisBinding)
			{
				case Axis3DBinding.Primary:
					{
						m_xAxis = OwnerViewDeSerialization.m_XAxisPrimary3D;
						break;
					}
				default:
					{
						m_xAxis = OwnerViewDeSerialization.m_XAxisSecondary3D;
						break;
					}
			}

			switch (m_yAxisBinding)
			{
				case Axis3DBinding.Primary:
					{
						m_yAxis = OwnerViewDeSerialization.m_YAxisPrimary3D;
						break;
					}
				default:
					{
						m_yAxis = OwnerViewDeSerialization.m_YAxisSecondary3D;
						break;
					}
			}

			switch (m_zAxisBinding)
			{
				case Axis3DBinding.Primary:
					{
						m_zAxis = OwnerViewDeSerialization.m_ZAxisPrimary3D;
						break;
					}
				default:
					{
						m_zAxis = OwnerViewDeSerialization.m_ZAxisSecondary3D;
						break;
					}
			}
		}

		/// <summary>
		/// Set correct axes.
		/// </summary>
		internal void SetAxes()
		{
			// With no parent, the axis fields keep their previous values.
			if (Parent == null)
				return;

			// The axes are resolved from the parent view, not from the owner given at
			// construction.
			View3D v = Parent as View3D;

			switch (m_xAxisBinding)
			{
				case Axis3DBinding.Primary:
					{
						m_xAxis = v.m_XAxisPrimary3D;
						break;
					}
				default:
					{
						m_xAxis = v.m_XAxisSecondary3D;
						break;
					}
			}

			switch (m_yAxisBinding)
			{
				case Axis3DBinding.Primary:
					{
						m_yAxis = v.m_YAxisPrimary3D;
						break;
					}
				default:
					{
						m_yAxis = v.m_YAxisSecondary3D;
						break;
					}
			}

			switch (m_zAxisBinding)
			{
				case Axis3DBinding.Primary:
					{
						m_zAxis = v.m_ZAxisPrimary3D;
						break;
					}
				default:
					{
						m_zAxis = v.m_ZAxisSecondary3D;
						break;
					}
			}
		}

		/// <summary>
		///	Change optimization visuals.
		///	After this series will redraw its data.
		///	User should not use this function!!!
		///	Use view properties to affect optimization!
		/// </summary>
		/// <param name="optimization">Optimization method</param>
		/// <returns>True if new optimization was different from previous, false otherwise.</returns>
		internal bool ChangeOpacity(TransparencyRenderMode optimization)
		{
			// This returns true only when the mode actually changes, so callers redraw only on a
			// real change.
			if (optimization != m_transparencyRenderMode)
			{
				m_transparencyRenderMode = optimization;

				// An informational performance message is raised only when switching to
				// OrderingTriangles.
				if(m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles)
				{
					RaiseMessage(MessageSeverity.Information, MessageType.PerformanceWarning, "Setting transparency render mode to “OrderingTriangles” reduces rendering performance!", null, false, null, null);
				}

				return true;
			}
			else
			{
				return false;
			}
		}
		
		/// <summary>
		/// Default color for 3D series.
		/// Usually this is overridden to return specific color.
		/// This is used when palette and material colors are not selected.
		/// </summary>
		/// <returns></returns>
		internal virtual ColorRD GetDefaultColor()
		{
			return ColorRD.Gray;
		}

		/// <summary>
		/// Implicit cast from series to series' legend box icon/text holder.
		/// </summary>
		/// <param name="s">Series</param>
		public static implicit operator LegendBoxObject(SeriesBase3D s)
		{
			return s.m_legendBoxObject;
		}

		LegendBoxObject ILegendBoxObjectContainer.GetLegend()
		{
			return m_legendBoxObject;
		}

		/// <summary>
		/// Free resources.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Owned objects are disposed only on an explicit dispose. The references are dropped
			// in both cases.
			if (disposing)
			{
				if (m_material != null)
					m_material.Dispose();

				if (m_legendBoxObject != null)
					m_legendBoxObject.Dispose();

				FreeDrawData();
			}

			m_legendBoxObject = null;

			m_material = null;

			m_xAxis = null;
			m_yAxis = null;
			m_zAxis = null;
			
			base.Dispose(disposing);
		}

		/// <summary>
		/// Set new material.
		/// </summary>
		/// <param name="material"></param>
		private void SetMaterial(Material3D material)
		{
			// A null material is replaced with a fresh default material, so m_material is non-null
			// after this call.
			m_material = material;
			if (m_material != null)
				m_material.SynchronizeTo(this);
			else
				CreateMaterial();
		}

		/// <summary>
		/// Set X axis binding.
		/// </summary>
		/// <param name="binding"></param>
		private void SetXAxisBinding(Axis3DBinding binding)
		{
			m_xAxisBinding = binding;

			// Without a parent view only the binding is stored. The axis is resolved later by
			// SetAxes, which SynchronizeTo calls while any axis is null.
			View3D v = Parent as View3D;

			if(v != null)
			{
				switch (m_xAxisBinding)
				{
					case Axis3DBinding.Primary:
					{
						m_xAxis = v.m_XAxisPrimary3D;
						break;
					}
					default:
					{
						m_xAxis = v.m_XAxisSecondary3D;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Set Y axis binding.
		/// </summary>
		/// <param name="binding"></param>
		private void SetYAxisBinding(Axis3DBinding binding)
		{
			m_yAxisBinding = binding;

			View3D v = Parent as View3D;

			if (v != null)
			{
				switch (m_yAxisBinding)
				{
					case Axis3DBinding.Primary:
					{
						m_yAxis = v.m_YAxisPrimary3D;
						break;
					}
					default:
					{
						m_yAxis = v.m_YAxisSecondary3D;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Set Z axis binding.
		/// </summary>
		/// <param name="binding"></param>
		private void SetZAxisBinding(Axis3DBinding binding)
		{
			m_zAxisBinding = binding;

			View3D v = Parent as View3D;

			if (v != null)
			{
				switch (m_zAxisBinding)
				{
					case Axis3DBinding.Primary:
					{
						m_zAxis = v.m_ZAxisPrimary3D;
						break;
					}
					default:
					{
						m_zAxis = v.m_ZAxisSecondary3D;
						break;
					}
				}
			}
		} 

		#endregion

		#region Public functions

		#region OwnerView

		/// <summary>
		/// Owner view managed code.
		/// </summary>
		[Browsable(false)]
		[Description("Owner view.")]
		public View3D OwnerView
		{
			get
			{
				return Parent as View3D;
			}
		}

		#endregion

		#region Functions

		#region Get axes

		/// <summary>
		/// Gets series X axis.
		/// </summary>
		/// <returns></returns>
		public Axis3DBase GetXAxis()
		{
			View3D v = Parent as View3D;

			switch (m_xAxisBinding)
			{
				case Axis3DBinding.Primary:
				{
					return v.m_XAxisPrimary3D;
				}
				default:
				{
					return v.m_XAxisSecondary3D;
				}
			}
		}

		/// <summary>
		/// Gets series Y axis.
		/// </summary>
		/// <returns></returns>
		public Axis3DBase GetYAxis()
		{
			View3D v = Parent as View3D;

			switch (m_yAxisBinding)
			{
				case Axis3DBinding.Primary:
				{
					return v.m_YAxisPrimary3D;
				}
				default:
				{
					return v.m_YAxisSecondary3D;
				}
			}
		}

		/// <summary>
		/// Gets series Z axis.
		/// </summary>
		/// <returns></returns>
		public Axis3DBase GetZAxis()
		{
			View3D v = Parent as View3D;

			switch (m_zAxisBinding)
			{
				case Axis3DBinding.Primary:
				{
					return v.m_ZAxisPrimary3D;
				}
				default:
				{
					return v.m_ZAxisSecondary3D;
				}
			}
		}

		#endregion

		#region 3D stuff

		/// <summary>
		/// Convert points to vector3.
		/// </summary>
		/// <param name="points"></param>
		/// <typeparam name="c">List type</typeparam>
		internal void ConvertToVector3<c>(ref c points) where c : IList<SharpDX.Vector3>
		{
			// The count is re-read on every pass, and points are appended to the list the caller
			// gives, so the list is not cleared first.
			for (int i = 0; i < GetPointCount(); i++)
			{
				PointDouble3D pd = GetPointValues(i);
				// A point is skipped only when X, Y and Z are all double.MinValue. A point with
				// just one coordinate at MinValue is still converted.
				if (!(pd.X == double.MinValue && pd.Y == double.MinValue && pd.Z == double.MinValue))
				{
					points.Add(new SharpDX.Vector3((float)m_xAxis.ValueTo3DWorldCoord(pd.X), (float)m_yAxis.ValueTo3DWorldCoord(pd.Y), (float)m_zAxis.ValueTo3DWorldCoord(pd.Z)));
				}
			}
		}
		#endregion

		#region Highlighting stuff

		/// <summary>
		/// Check position over object.
		/// Overriden in PolygonSeries3D and PointLineSeries3D.
		/// </summary>
		/// <param name="e"></param>
		/// <param name="et"></param>
		/// <param name="ray"></param>
		/// <param name="tracking"></param>
		/// <returns></returns>
		internal virtual bool HandleMouse(UserInteractiveDeviceEventArgs e, UserInteractiveDeviceEventType et, Ray ray, Common.MouseTrackingType tracking)
		{
			// When interaction is off, the state is forced to Idle and the event is not handled.
			if (m_bUserInteraction == false)
			{
				m_eInteractionState = InteractionState.Idle;
				return false;
			}

			if (Parent == null)
				return false;
			if (iRenderProcDisplay == null)
				return false;
			if (iRenderProcDisplay.m_rd == null)
				return false;

			m_deviceEvent = e;

			m_userInteractiveDeviceEventType = et;

			Double2 real = iRenderProcDisplay.m_lastMousePosition;

			// The mouse position is truncated to whole pixels.
			int x = (int)real.X;
			int y = (int)real.Y;

			m_bInteractionStateChanged = false;

			// On Enter, the last position is set to the current one, so the first movement delta
			// is zero.
			if (et == UserInteractiveDeviceEventType.Enter)
			{
				m_iLastMouseX = x;
				m_iLastMouseY = y;
			}
			else
			{
				m_iLastMouseX = m_iMouseX;
				m_iLastMouseY = m_iMouseY;
			}

			m_iMouseX = x;
			m_iMouseY = y;

			// The previous state is recorded before HandleOver or HandleNotOver can change it; the
			// return value compares against it.
			m_ePreviousInteractionState = m_eInteractionState;

			// Forced tracking modes set the hover result without hit-testing.
			if (tracking == Common.MouseTrackingType.SeriesForcedOn)
				m_bTempIsOver = true;

			if (tracking == Common.MouseTrackingType.SeriesForcedOff)
				m_bTempIsOver = false;

			if (tracking == Common.MouseTrackingType.SeriesNormal)
			{
				// The distance to the camera is not used here.
				float distanceFromCamera = 0;
				m_bTempIsOver = IsPositionOver(m_iMouseX, m_iMouseY, ray, out distanceFromCamera, false);
			}

			if (m_bTempIsOver)
				HandleOver();
			else
				HandleNotOver();

			// The changed flag is OR-ed, so an earlier change in the same cycle is not cleared.
			m_bInteractionStateChanged |= (m_ePreviousInteractionState != m_eInteractionState);
			return m_ePreviousInteractionState != m_eInteractionState;
		}

		#endregion

		#region Legend and other graphical stuff
		/// <summary>
		/// Invalidate this series bounds and icon.
		/// </summary>
		internal virtual void InvalidateBounds()
		{
			// Empty rectangles mark the legend icon and text bounds for recalculation.
			if (m_legendBoxObject != null)
			{
				m_legendBoxObject.m_iconBounds = new RectangleRD();
				m_legendBoxObject.m_textBounds = new RectangleRD();
			}

			// The bounds draw data is disposed, so it is rebuilt on next use.
			DrawData.DisposeAndNull(ref m_bounds);
		}
		#endregion

		#region Miscellaneous

		/// <summary>
		/// Is cursor position over this series? (3D).
		/// </summary>
		/// <param name="x">Device x -coordinate.</param>
		/// <param name="y">Device y -coordinate.</param>
		/// <param name="useDIP">If input arguments should be interpreted as device independent pixels.</param>
		/// <returns></returns>
		public override bool IsPositionOver(int x, int y, bool useDIP = false)
		{
			// Without the display, voxel mapping or render device, no ray can be built, so the
			// answer is false.
			if (iRenderProcDisplay == null || iRenderProcDisplay.m_voxelMapping == null || iRenderProcDisplay.m_rd == null)
				return false;

			float dist = 0;

			// DIP input is converted to device pixels before the ray is built.
			if (useDIP)
				UserInteractiveObject.ConvertDIPToPixelCoords(ref x, ref y);

			return IsPositionOver(x, y,
				iRenderProcDisplay.m_voxelMapping.getMouseRay(new Vector2(x, y)), out dist);
		}

		/// <summary>
		/// Is mouse over this series (3D).
		/// </summary>
		/// <param name="x">Device x -coordinate.</param>
		/// <param name="y">Device y -coordinate.</param>
		/// <param name="ray">Ray from camera to mouse position.</param>
		/// <param name="distanceFromCamera">Distance from camera.</param>
		/// <param name="useDIP">If input arguments should be interpreted as device independent pixels.</param>
		/// <returns></returns>
		internal virtual bool IsPositionOver(int x, int y, Ray ray, out float distanceFromCamera, bool useDIP = false)
		{
			// The base series never reports hover; -1 marks that there is no distance.
			distanceFromCamera = -1;
			return false;
		}

		#endregion

		#region Data
		/// <summary>
		/// Invalidates series data to min max values.
		/// Should be called if any information changes that affects data positions.
		/// </summary>
		public virtual void InvalidateData()
		{
			// Clearing the flag makes the next GetMinMaxValues call rescan the points.
			m_bMinMaxCalculated = false;
			AddInvalidationMessage(this, this, 32, "");
		}

		/// <summary>
		/// Gets how many data points series contains.
		/// </summary>
		/// <returns>Points in series.</returns>
		internal virtual int GetPointCount()
		{
			return 0;
		}

		/// <summary>
		/// Gets data points min. max data limits.
		/// </summary>
		/// <param name="pMin">Min values.</param>
		/// <param name="pMax">Max values.</param>
		/// <returns></returns>
		public virtual bool GetMinMaxValues(out PointDouble3D pMin, out PointDouble3D pMax)
		{
			// Cached bounds are handed out as new copies, so callers cannot change the cache. The
			// cache stays valid until InvalidateData clears the flag.
			if (m_bMinMaxCalculated == true)
			{
				pMin = new PointDouble3D(m_pMin.X, m_pMin.Y, m_pMin.Z);
				pMax = new PointDouble3D(m_pMax.X, m_pMax.Y, m_pMax.Z);

				return true;
			}

			Int32 iPointCount = GetPointCount();

			// An empty series gives zero bounds and returns false. Nothing is cached, so the next
			// call scans again.
			if (iPointCount < 1)
			{
				pMin = new PointDouble3D(0, 0, 0);
				pMax = new PointDouble3D(0, 0, 0);

				return false;
			}

			// The minimums start at MaxValue and the maximums at MinValue, so the first point
			// always replaces them. A single point at (1,2,3) gives min = max = (1,2,3).
			double minX = double.MaxValue;
			double minY = double.MaxValue;
			double minZ = double.MaxValue;

			double maxX = double.MinValue;
			double maxY = double.MinValue;
			double maxZ = double.MinValue;

			// Bar series seed the Y range with their base level, so the bars' baseline always
			// falls inside the fitted range. For example, base level 0 with data Y from 5 to 10
			// gives a Y range of 0 to 10.
			if (this is BarSeries3D)
			{
				minY = (this as BarSeries3D).m_dBaseLevel;
				maxY = (this as BarSeries3D).m_dBaseLevel;
			}

			for (Int32 i = 0; i < iPointCount; i++)
			{
				PointDouble3D p = GetPointValues(i);


				if (p.X < minX)
					minX = p.X;

				if (p.Y < minY)
					minY = p.Y;

				if (p.Z < minZ)
					minZ = p.Z;


				if (maxX < p.X)
					maxX = p.X;

				if (maxY < p.Y)
					maxY = p.Y;

				if (maxZ < p.Z)
					maxZ = p.Z;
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
		/// Convert string to double.
		/// </summary>
		/// <param name="s">String</param>
		/// <returns>Double</returns>
		internal double ConvertToDouble(string s)
		{
			// Check that the value is really a double value!
			double dReturn = double.NaN;

			// Any failure, including a null string, leaves the result as NaN.
			try
			{
				// Try to handle both , and .
				s = s.Replace(',', '.');

				// The invariant culture is used so the result does not depend on the user's locale
				// settings.
				dReturn = double.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
			}
			catch
			{
			}

			return dReturn;
		}

		/// <summary>
		/// Convert string to double.
		/// </summary>
		/// <param name="s">String</param>
		/// <param name="c">Seperator character</param>
		/// <returns>Double</returns>
		internal double ConvertToDouble(string s, char c)
		{
			// Check that the value is really a double value!
			double dReturn = double.NaN;

			try
			{
				// Any exception is swallowed and the result stays NaN.
				ChartTools.ConvertToDouble(s, c, out dReturn);
			}
			catch
			{
			}

			return dReturn;
		}

		/// <summary>
		/// Convert string to float.
		/// </summary>
		/// <param name="s">String</param>
		/// <param name="c">Seperator character</param>
		/// <returns>Float</returns>
		internal float ConvertToFloat(string s, char c)
		{
			// Check that the value is really a float value!
			float fReturn = float.NaN;

			try
			{
				// Any exception is swallowed and the result stays NaN.
				ChartTools.ConvertToFloat(s, c, out fReturn);
			}
			catch
			{
			}

			return fReturn;
		}

		/// <summary>
		/// Gets series legend box color.
		/// </summary>
		/// <returns></returns>
		internal virtual ColorRD GetLegendColor()
		{
			return ColorRD.White;
		}

		PointDouble3D IDataCursor<PointDouble3D>.GetNearestDataPoint(PointFloat point, DataCursor.DataCursor dataCursor, out PointFloat liveScreenCoord, out float minDistanceSq)
		{
			// The base series has no data points; NaN and MaxValue mean no match.
			liveScreenCoord = PointFloat.NaN;
			minDistanceSq = float.MaxValue;
			return PointDouble3D.Empty;
		}

		/// <summary>
		/// Loads point - line series data from the file (*.csv).
		/// Default csv format is X Data, Y Data (zData is optional).
		/// </summary>
		/// <remarks>
		/// Description of additional format requirements.
		/// <para>If csv file contains further columns - xData,yData,zData,color - that can be used for settings the values for different properies of each point.</para>
		/// <para>The xData, yData (and zData) colums include values of x, y (and z) coordinate for single points respectively.</para>
		/// <para>The color column is for defining the color of each single point in Html format: FF4560 or #FF4560.</para>
		/// </remarks>
		/// <param name="file">File to load.</param>
		/// <param name="separator">Separator used between values.</param>
		/// <returns>True if loading was success, othervise false.</returns>
		public virtual bool LoadFromCSV(string file, SeparatorCSV separator)
		{
			return false;
		}

		/// <summary>
		/// Saves point - line series data into the file (*.csv).
		/// </summary>
		/// <param name="file">File to save.</param>
		/// <param name="separator">Separator used between values.</param>
		/// <returns>True if saving was success, othervise false.</returns>
		public virtual bool SaveToCSV(string file, SeparatorCSV separator)
		{
			return false;
		}

		#endregion

		#endregion

		#region Add invalidation message

		/// <summary>
		/// Add invalidation message.
		/// </summary>
		/// <param name="child"></param>
		/// <param name="item"></param>
		/// <param name="iSectionsInvalidated">Message integer.</param>
		/// <param name="strMessage">Message string.</param>
		internal override void AddInvalidationMessage(object child, object item, uint iSectionsInvalidated, string strMessage)
		{
			// The series itself is always passed as the child, whatever child was given.
			base.AddInvalidationMessage(this, item, iSectionsInvalidated, strMessage);
		}

		#endregion

		#region Miscellaneous

		/// <summary>
		/// Synchronizes this series and its material.
		/// Rebinds the axes and invalidates drawing data and bounds if any axis is missing.
		/// </summary>
		internal override bool SynchronizeTo(IChartNodeInt childCanBeNull)
		{
			bool bReturn = base.SynchronizeTo(childCanBeNull);


			// If any axis is unresolved, the axes are re-bound and the draw data and bounds are
			// discarded, so they are rebuilt against the new axes.
			if (m_xAxis == null || m_yAxis == null || m_zAxis == null)
			{
				SetAxes();
				FreeDrawData();
				InvalidateBounds();
			}

			// A material change also counts toward the return value.
			if (m_material != null)
				bReturn |= m_material.SynchronizeTo(this);


			return bReturn;
		}

		/// <summary>
		/// Get series info to string object.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return "";
		}

		#endregion

		#endregion

		#region Property changed

		internal static void OnMaterialPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var s = (SeriesBase3D)d;
			var ml = (Material3D)e.NewValue;
			// This guard stops re-entry. SetMaterial can call CreateMaterial, which calls
			// SetCurrentValue and raises this callback again; by then m_material already equals
			// the new value, so the second call returns here.
			if (s.m_material == ml)
				return;

			s.SetMaterial(ml);
			s.ChainInvalidateMessage();
		}

		internal static void OnXAxisBindingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var s = (SeriesBase3D)d;
			var ml = (Axis3DBinding)e.NewValue;
			if (s.m_xAxisBinding == ml)
				return;

			s.SetXAxisBinding(ml);
			s.ChainInvalidateMessage(96);

		}

		internal static void OnYAxisBindingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var s = (SeriesBase3D)d;
			var ml = (Axis3DBinding)e.NewValue;
			if (s.m_yAxisBinding == ml)
				return;

			s.SetYAxisBinding(ml);
			s.ChainInvalidateMessage(96);

		}

		internal static void OnZAxisBindingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var s = (SeriesBase3D)d;
			var ml = (Axis3DBinding)e.NewValue;
			if (s.m_zAxisBinding == ml)
				return;

			s.SetZAxisBinding(ml);
			s.ChainInvalidateMessage(96);

		}

		internal static void OnIncludeInAutoFitPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var s = (SeriesBase3D)d;
			var ml = (bool)e.NewValue;
			// Only a real change updates the field and sends an invalidation message.
			if (s.m_bIncludeInAutoFit == ml)
				return;

			s.m_bIncludeInAutoFit = ml; 
			s.ChainInvalidateMessage();

		}

		internal static void OnVisiblePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var s = (SeriesBase3D)d;
			var ml = (bool)e.NewValue;
			// Only a real change updates the field and sends an invalidation message.
			if (s.m_bVisible == ml)
				return;

			s.m_bVisible = ml;
			s.ChainInvalidateMessage();
		}

		internal static void OnShowInLegendBoxPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var s = (SeriesBase3D)d;
			var ml = (bool)e.NewValue;
			// Only a real change updates the field and sends an invalidation message.
			if (s.m_bShowInLegendBox == ml)
				return;

			s.m_bShowInLegendBox = ml;
			s.ChainInvalidateMessage(16);

		}
		#endregion

		#region Dependency properties

		#region Series material

		/// <summary>
		/// Series material dependency property.
		/// </summary>
		public static readonly DependencyProperty MaterialProperty =
			DependencyProperty.Register("Material", typeof(Material3D), typeof(SeriesBase3D),
			new PropertyMetadata(null, OnMaterialPropertyChanged));

		/// <summary>
		/// Gets or sets series material.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets series material. This is a dependency property.")]
		public Material3D Material
		{
			get
			{
				return (Material3D)GetValue(MaterialProperty);
			}
			set
			{
				SetValue(MaterialProperty, value);
			}
		}
		#endregion

		#region XAxisBinding

		/// <summary>
		/// Series X axis binding dependency property.
		/// </summary>
		public static readonly DependencyProperty XAxisBindingProperty =
			DependencyProperty.Register("XAxisBinding", typeof(Axis3DBinding), typeof(SeriesBase3D),
			new PropertyMetadata(Axis3DBinding.Primary, OnXAxisBindingPropertyChanged));

		/// <summary>
		/// Gets or sets X axis binding.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets X axis binding. This is a dependency property.")]
		[DefaultValue(Axis3DBinding.Primary)]
		public Axis3DBinding XAxisBinding
		{
			get
			{
				return (Axis3DBinding)GetValue(XAxisBindingProperty);
			}
			set
			{
				SetValue(XAxisBindingProperty, value);
			}
		}
		#endregion

		#region YAxisBinding

		/// <summary>
		/// Series Y axis binding dependency property.
		/// </summary>
		public static readonly DependencyProperty YAxisBindingProperty =
			DependencyProperty.Register("YAxisBinding", typeof(Axis3DBinding), typeof(SeriesBase3D),
			new PropertyMetadata(Axis3DBinding.Primary, OnYAxisBindingPropertyChanged));

		/// <summary>
		/// Gets or sets Y axis binding.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets Y axis binding. This is a dependency property.")]
		[DefaultValue(Axis3DBinding.Primary)]
		public Axis3DBinding YAxisBinding
		{
			get
			{
				return (Axis3DBinding)GetValue(YAxisBindingProperty);
			}
			set
			{
				SetValue(YAxisBindingProperty, value);
			}
		}
		#endregion

		#region ZAxisBinding

		/// <summary>
		/// Series Z axis binding dependency property.
		/// </summary>
		public static readonly DependencyProperty ZAxisBindingProperty =
			DependencyProperty.Register("ZAxisBinding", typeof(Axis3DBinding), typeof(SeriesBase3D),
			new PropertyMetadata(Axis3DBinding.Primary, OnZAxisBindingPropertyChanged));

		/// <summary>
		/// Gets or sets Z axis binding.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets Z axis binding. This is a dependency property.")]
		[DefaultValue(Axis3DBinding.Primary)]
		public Axis3DBinding ZAxisBinding
		{
			get
			{
				return (Axis3DBinding)GetValue(ZAxisBindingProperty);
			}
			set
			{
				SetValue(ZAxisBindingProperty, value);
			}
		}
		#endregion

		#region IncludeInAutoFit

		/// <summary>
		/// Series include in auto fit flag dependency property.
		/// </summary>
		public static readonly DependencyProperty IncludeInAutoFitProperty =
			DependencyProperty.Register("IncludeInAutoFit", typeof(bool), typeof(SeriesBase3D),
			new PropertyMetadata(false, OnIncludeInAutoFitPropertyChanged));

		/// <summary>
		/// Gets or sets if included in autofit.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets if included in autofit. This is a dependency property.")]
		[DefaultValue(false)]
		public bool IncludeInAutoFit
		{
			get
			{
				return (bool)GetValue(IncludeInAutoFitProperty);
			}
			set
			{
				SetValue(IncludeInAutoFitProperty, value);
			}
		}
		#endregion

		#region Visible

		/// <summary>
		/// Series Visible dependency property.
		/// </summary>
		public static readonly DependencyProperty VisibleProperty =
			DependencyProperty.Register("Visible", typeof(bool), typeof(SeriesBase3D),
			new PropertyMetadata(true, OnVisiblePropertyChanged));

		/// <summary>
		/// Gets or sets if the series is visible.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets if the series is visible. This is a dependency property.")]
		[DefaultValue(true)]
		public bool Visible
		{
			get
			{
				return (bool)GetValue(VisibleProperty);
			}
			set
			{
				SetValue(VisibleProperty, value);
			}
		}
		#endregion

		#region Show in legend box

		/// <summary>
		/// Series show in legend box dependency property.
		/// </summary>
		public static readonly DependencyProperty ShowInLegendBoxProperty =
			DependencyProperty.Register("ShowInLegendBox", typeof(bool), typeof(SeriesBase3D),
			new PropertyMetadata(true, OnShowInLegendBoxPropertyChanged));

		/// <summary>
		/// Gets or sets if enlists the series title text in Legend box of the chart.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets if enlists the series title text in Legend box of the chart. This is a dependency property.")]
		[DefaultValue(true)]
		public bool ShowInLegendBox
		{
			get
			{
				return (bool)GetValue(ShowInLegendBoxProperty);
			}
			set
			{
				SetValue(ShowInLegendBoxProperty, value);
			}
		}
		#endregion

		/// <summary>
		/// CursorTrackEnabled dependency property.
		/// </summary>
		public static readonly DependencyProperty CursorTrackEnabledProperty =
			ChartNode.RegisterProperty<bool, PointLineSeries3D>("CursorTrackEnabled", true, UserInteractiveObject.OnAllowUserInteractionPropertyChanged);


		/// <summary>
		/// Gets or sets if cursor tracking is enabled.
		/// This is a dependency property.
		/// </summary>
		[Description("Cursor tracking enabled. This is a dependency property.")]
		[DefaultValue(true)]
		public bool CursorTrackEnabled
		{
			get
			{
				return (bool)GetValue(CursorTrackEnabledProperty);
			}
			set
			{
				SetValue(CursorTrackEnabledProperty, value);
			}
		}
		#endregion
	}
}

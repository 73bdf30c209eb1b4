/*
 * Models an event marker on an XY view, placed by an X value on an assigned X axis and drawn with
 * a point-shape symbol plus a label and a pixel offset. The base constructor calls the
 * CreateSymbol override here, so a default 10×10 rectangle symbol exists before the constructor
 * body swaps in the caller's label and symbol. The axis is kept both as a reference and as an
 * index into the view's X-axis list. CU_RefCheck turns the index back into a reference when the
 * reference is missing. During a drag, OnUserInteraction converts mouse pixels into a new X value,
 * or into a new offset when the marker is not bound to the axis. It then raises PositionChanged
 * and marks draw data dirty.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.EventMarkers;
using Arction.WinForms.Charting.Titles;
using Arction.WinForms.Charting.TypeConverters;
using Arction.WinForms.Charting.Views.ViewXY;

namespace Arction.WinForms.Charting.EventMarkers
{
	/// <summary>
	/// Chart event marker class.
	/// </summary>
	[Serializable, TypeConverter(typeof(GeneralTypeConverter)), Description("Chart event marker class.")]
	public class ChartEventMarker : EventMarkerCommonBase<PointShapeStyle>
	{
		#region Events

		/// <summary>
		/// The delegate to use for handlers that receive the PositionChanged event.
		/// </summary>
		[Description ("The delegate to use for handlers that receive the PositionChanged event.")]
		public delegate void PositionChangedEventHandler (object sender, PositionChangedChartEventMarkerEventArgs e);
		/// <summary>
		/// Event marker X or Y value has been changed.
		/// </summary>
		[Description ("Event marker X or Y value has been changed.")]
		public event PositionChangedEventHandler PositionChanged;

		#endregion

		#region internals

		/// <summary>
		/// Position in the view's X-axis list, or -1 for no axis. CU_RefCheck and the
		/// AssignXAxisIndex getter use it when no axis reference is resolved.
		/// </summary>
		internal int m_iAssignXAxisIndex;

		internal double m_dXValue;

		/// <summary>
		/// True: dragging rewrites m_dXValue through the X axis. False: dragging moves m_offset to
		/// the mouse position and leaves the X value unchanged.
		/// </summary>
		internal bool m_bBindToXAxis = true;
		/// <summary>
		/// ORed with the clip-inside-graph flag and passed to Pixel2Position as its check flag
		/// while dragging.
		/// </summary>
		internal bool m_bClipInsideXRange = true;
		internal ChartEventMarkerVerticalPosition m_enumVertPosition = ChartEventMarkerVerticalPosition.GraphCenter;

		#region Constructor.

		/// <summary>
		/// ChartEventMarker.
		/// </summary>
		public ChartEventMarker (ViewXY ownerView,
			PointShapeStyle symbol,
			ChartEventMarkerVerticalPosition verticalPos,
			bool bindToXAxis,
			AxisX axisX, double xValue,   // X value binding
			EventMarkerTitle label,
			PointInt offset) : base (ownerView)
		{
			// Construct only sets visibility, because the base constructor has already built the
			// default label, symbol and offset. InnerSetLabel then disposes the default label and
			// keeps the given one, or builds a new default if it is null.
			Construct ();
			//
			m_dXValue = xValue;
			InnerSetLabel (label);
			//
			m_bBindToXAxis = bindToXAxis;
			// IndexOf yields -1 when a non-null axis is not in the view's list. In that case the
			// reference is still kept while the stored index is -1.
			if (axisX != null && ownerView.m_listXAxes != null)
			{
				var iFind_ = ownerView.m_listXAxes.IndexOf (axisX);
				var assignXaxisIndex = iFind_;
				m_iAssignXAxisIndex = assignXaxisIndex;
			}
			else
				m_iAssignXAxisIndex = -1;
			m_axisX = axisX;
			// In this constructor, clipping to the X range follows bindToXAxis instead of the
			// field default of true.
			m_bClipInsideXRange = bindToXAxis;
			//
			InnerSetSymbol (symbol);
			m_enumVertPosition = verticalPos;
			//
			m_offset.m_iX = offset.X;
			// The offset values are copied into the existing m_offset object rather than replacing
			// it.
			m_offset.m_iY = offset.Y;
		}

		/// <summary>
		/// ChartEventMarker
		/// </summary>
		public ChartEventMarker ()
		{
			Construct ();
		}

		void Construct ()
		{
			m_bVisible = true;
		}

		#endregion

		/// <summary>
		/// Runs from the base constructor, from InnerSetSymbol when given null, and from the base
		/// CU_RefCheck when no symbol exists. Any previous symbol is disposed first.
		/// </summary>
		protected override void CreateSymbol ()
		{
			base.CreateSymbol ();
			//
			if (m_symbol != null)
				m_symbol.Dispose ();
			//
			m_symbol = new PointShapeStyle (this);
			//
			ChartTools.SetColorProperty (ref m_symbol.m_color1UI, System.Drawing.Color.Red, ref m_symbol.m_color1);
			ChartTools.SetColorProperty (ref m_symbol.m_color2UI, System.Drawing.Color.Black, ref m_symbol.m_color2);
			ChartTools.SetColorProperty (ref m_symbol.m_color3UI, System.Drawing.Color.Yellow, ref m_symbol.m_color3);
			//
			m_symbol.m_enumLinearGradientDirection = Direction.Right;
			m_symbol.m_enumShape = Shape.Rectangle;
			m_symbol.m_dHeight = 10;
			m_symbol.m_dWidth = 10;
		}

		/// <summary>
		/// Allocated once, then refreshed from the current symbol on every read, so callers always
		/// see the latest symbol settings in the same instance.
		/// </summary>
		internal override SymbolShapeInfo ShapeInfo {
			get {
				if (m_shapeInfo == null)
					m_shapeInfo = new SymbolShapeInfo ();
				//
				if (m_symbol != null)
					ExtensionsClass.CopyShapeInfo (m_symbol, ref m_shapeInfo);
				//
				return m_shapeInfo;
			}
		}

		/// <summary>
		/// Rectangle is the fallback, which matches the shape CreateSymbol gives a new symbol.
		/// </summary>
		internal override Shape GetSymbolShape ()
		{
			if (m_symbol != null)
				return m_symbol.m_enumShape;
			return Shape.Rectangle;
		}

		/// <summary>
		/// The index lives on the symbol, so it reads -1 and ignores writes while there is no
		/// symbol. The base FreeDrawData reads it to release the vertex index when permanent data
		/// is freed.
		/// </summary>
		internal override int VertexIndex {
			get { return m_symbol != null ? m_symbol.iSymbolVertexIndex : -1; }
			set {
				if (m_symbol != null) {
					m_symbol.iSymbolVertexIndex = value;
				}
			}
		}

		#endregion

		#region Dragging

		/// <summary>
		/// Does not call the base version. The offset is measured to the symbol's centre. Example:
		/// origin X 100, width 10, mouse down at 103 gives (int)105 − 103 = 2, so mouse X + 2 lands
		/// on the centre.
		/// </summary>
		protected override void SetItemDragStartPosition ()
		{
			// Position when drag starts.
			m_iStartX = this.m_iMouseDownX;
			m_iStartY = this.m_iMouseDownY;
			////
			var axisX = m_axisX;
			var view = this.chart.m_viewXY;
			if (axisX == null && view.m_listXAxes != null)
			{
				axisX = view.m_listXAxes [0];
			}
			////
			m_offsetX_inPixels = (int)(m_dOrgPosX + m_symbol.Width / 2.0) - this.m_iMouseDownX;
			m_offsetY_inPixels = (int)(m_dOrgPosY + m_symbol.Height / 2.0) - this.m_iMouseDownY;
		}

		/// <summary>
		/// Works only with a valid chart and XY view, and needs both an X and a Y axis. The first X
		/// axis is used when no axis is assigned or the marker is unbound. The first Y axis is used
		/// when m_axisY is null. The result, in axis units, goes to m_itemDragPosition.
		/// </summary>
		protected override void SetItemDragPosition (int x, int y, bool FinalPosition)
		{
			if (ExtensionsClass.IsChartValid (this.chart, false) && this.chart.m_viewXY != null)
			{
				var axisX = m_axisX;
				var axisY = m_axisY;
				var view = this.chart.m_viewXY;
				if (axisX == null || !m_bBindToXAxis)
					axisX = view.m_listXAxes != null && view.m_listXAxes.Count > 0 ? view.m_listXAxes [0] : null;
				if (axisY == null)
					axisY = view.m_listYAxes != null && view.m_listYAxes.Count > 0 ? view.m_listYAxes [0] : null;
				if (axisX != null && axisY != null)
				{
					double newX, newY;
					// With either clipping flag set, the X conversion is asked to check the
					// position.
					var checkPos = m_bClipInsideGraph || m_bClipInsideXRange;
					axisX.Pixel2Position (x + m_offsetX_inPixels, out newX, checkPos);
					var yInPixels = y + m_offsetY_inPixels - m_offset.m_iY;
					// Clamps the Y pixel to the plot area. Example: top margin 30, bottom margin
					// 50, height 400 keeps y within 30..350.
					if (m_bClipInsideGraph) {
						if (yInPixels < this.chart.m_viewXY.m_iMarginTop)
							yInPixels = this.chart.m_viewXY.m_iMarginTop;
						else if (this.chart.ActualPixelHeight - this.chart.m_viewXY.m_iMarginBottom < yInPixels)
							yInPixels = this.chart.ActualPixelHeight - this.chart.m_viewXY.m_iMarginBottom;
					}
					axisY.PixelToPosition (yInPixels, out newY);
					m_itemDragPosition = new PointDouble2D (newX, newY);
				}
			}
		}

		#endregion

		#region UserInteractiveObject impl.

		/// <summary>
		/// The base class updates the interaction state first. Only in Drag state does this
		/// override rewrite the offset or the X value. Example for the bound case: mouse down 200,
		/// offset 2, drag delta 15 converts pixel 217 to the new X value.
		/// </summary>
		internal override bool OnUserInteraction (UserInteractiveDeviceEventArgs e, UserInteractiveDeviceEventType me, eViewXYState oldState, bool active, bool deactive, bool interactionGrabbed)
		{
			// Visibility.
			if (!m_bVisible || !m_bUserInteraction)
				return false;

			double oldXValue = m_dXValue;
			bool handled = base.OnUserInteraction (e, me, oldState, active, deactive, interactionGrabbed);
			if (m_interactionState == UserInteractiveObject.InteractionState.Drag)
			{
				if (!m_bBindToXAxis)
				{
					m_offset.m_iX = m_iMouseX;
					m_offset.m_iY = m_iMouseY;
				}
				else if (m_axisX != null)
					m_axisX.Pixel2Position (m_iMouseDownX + m_offsetX_inPixels + m_iDragDeltaX, out m_dXValue, m_bClipInsideGraph || m_bClipInsideXRange);
			}
			// double.Equals treats NaN as equal to NaN, so a NaN value that stays NaN is not
			// reported. The event carries the marker and its new X.
			if (!m_dXValue.Equals (oldXValue) && m_bVisible)
			{
				handled = true;
				m_bStateChanged = true;
				if (PositionChanged != null)
				{
					PositionChangedChartEventMarkerEventArgs eventArgs = new PositionChangedChartEventMarkerEventArgs ();
					eventArgs.Marker = this;
					eventArgs.X = m_dXValue;
					PositionChanged (this, eventArgs);
				}
			}
			// m_bStateChanged may also have been set by the base interaction. Either way, only
			// non-permanent draw data is freed.
			if (m_bStateChanged)
				FreeDrawData (false);
			return handled;
		}

		#endregion

		#region Descriptive properties.

		/// <summary>
		/// Defines if the marker is bound to X-axis by XValue.
		/// </summary>
		[DefaultValue (true), Description ("Defines if the marker is bound to X-axis by XValue.")]
		public bool BindToXAxis
		{
			get
			{
				return m_bBindToXAxis;
			}
			set
			{
				m_bBindToXAxis = value;
				OnPropertyModified (this, this, 0, "");
			}
		}

		/// <summary>
		/// Clip inside X-axis range.
		/// </summary>
		[DefaultValue (true), Description ("Clip inside X-axis range.")]
		public bool ClipInsideXRange
		{
			get
			{
				return m_bClipInsideXRange;
			}
			set
			{
				m_bClipInsideXRange = value;
				OnPropertyModified (this, this, 0, "");
			}
		}

		/// <summary>
		/// Index of X-axis assigned to this series.
		/// </summary>
		[DefaultValue (0), Description ("Index of X-axis assigned to this series.")]
		public int AssignXAxisIndex
		{
			// With a valid chart and a resolved axis, the index is read live from the list, so it
			// is -1 if that axis was removed. Otherwise the stored index is returned.
			get
			{
				if (ExtensionsClass.IsChartValid (this.chart, false) && this.m_axisX != null)
					return this.chart.m_viewXY.m_listXAxes.IndexOf (this.m_axisX);
				return this.m_iAssignXAxisIndex;
			}
			// -1 clears the axis, and an index outside the list throws. Modification is signalled
			// only when the axis reference actually changes. Without a valid chart the index is
			// just stored for CU_RefCheck to resolve later.
			set
			{
				if (ExtensionsClass.IsChartValid (this.chart, false))
				{
					var oldAxis = this.m_axisX;
					if (value == -1)
						this.m_axisX = null;
					else if (value >= 0 && value < this.chart.m_viewXY.m_listXAxes.Count)
						this.m_axisX = this.chart.m_viewXY.m_listXAxes [value];
					else
						throw new Exception (StringResources.GetString (23447));
					this.m_iAssignXAxisIndex = value;
					if (!ReferenceEquals (this.m_axisX, oldAxis))
						OnPropertyModified (this, this, 0, "");
				}
				else
					m_iAssignXAxisIndex = value;
			}
		}

		/// <summary>
		/// Event marker vertical position.
		/// </summary>
		[DefaultValue (ChartEventMarkerVerticalPosition.GraphCenter), Description ("Event marker vertical position.")]
		public ChartEventMarkerVerticalPosition VerticalPosition
		{
			get
			{
				return m_enumVertPosition;
			}
			set
			{
				m_enumVertPosition = value;
				OnPropertyModified (this, this, 0, "");
			}
		}

		/// <summary>
		/// X value of event.
		/// </summary>
		[DefaultValue (0.0), Description ("X value of event.")]
		public double XValue
		{
			get
			{
				return m_dXValue;
			}
			set
			{
				// Uses != here, so assigning NaN counts as a change every time. PositionChanged
				// fires only when the chart is valid.
				if (m_dXValue != value)
				{
					m_dXValue = value;
					if (ExtensionsClass.IsChartValid (this.chart, false) && this.PositionChanged != null)
					{
						PositionChangedChartEventMarkerEventArgs eventArgs = new PositionChangedChartEventMarkerEventArgs ();
						eventArgs.X = m_dXValue;
						eventArgs.Marker = this;
						this.PositionChanged (this, eventArgs);
					}
					m_bDPI_XY = false;
					OnPropertyModified (this, this, 0, "");
				}
			}
		}

		#endregion

		#region ChartNode impl.

		internal override bool CU_RefCheck (IChartNodeInt owner)
		{
			var ret_ = base.CU_RefCheck (owner);
			// The axis is rebuilt from the stored index only when bound, unresolved and the index
			// is inside the list. An existing axis reference is never overwritten here.
			if (this.m_axisX == null && m_bBindToXAxis && ExtensionsClass.IsChartValid (this.chart, false) && this.chart.m_viewXY != null && this.chart.m_viewXY.m_listXAxes != null)
			{
				var assignXaxisIndex = this.m_iAssignXAxisIndex;
				if (assignXaxisIndex >= 0 && assignXaxisIndex < this.chart.m_viewXY.m_listXAxes.Count)
					this.m_axisX = this.chart.m_viewXY.m_listXAxes [assignXaxisIndex];
			}
			return ret_;
		}

		#endregion

		#region ToString.

		/// <summary>
		/// Returns object as string.
		/// </summary>
		/// <returns>Object as string.</returns>
		public override string ToString ()
		{
			return "";
		}

		#endregion
	}
}

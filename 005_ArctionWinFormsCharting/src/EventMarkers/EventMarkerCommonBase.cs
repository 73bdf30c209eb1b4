using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.Serialization;
using Arction.WinForms.Charting.Titles;
using Arction.WinForms.Charting.TypeConverters;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.WinForms.Charting.EventMarkers;

namespace Arction.WinForms.Charting.EventMarkers
{
	/// <summary>
	/// Event marker common base class.
	/// </summary>
	[Serializable, TypeConverter (typeof (GeneralTypeConverter)), Description ("Event marker common base class.")]
	public abstract class EventMarkerCommonBase<SYMBOL> : DraggableObject, IDDContainer
		where SYMBOL : ChartNode
	{
		#region public

		#region Constructor

		/// <summary>
		/// EventMarkerCommon
		/// </summary>
		public EventMarkerCommonBase ()
		{
			Construct ();
		}

		/// <summary>
		/// EventMarkerCommon
		/// </summary>
		/// <param name="owner"></param>
		public EventMarkerCommonBase (IChartNode owner) : base (owner)
		{
			Construct ();
		}

		/// <summary>
		/// Runs for both constructors; the virtual Create methods run before the derived class
		/// constructor body.
		/// </summary>
		void Construct ()
		{
			CreateLabel ();
			CreateSymbol ();
			CreateOffset ();
		}

		#endregion

		#region Descriptive properties.

		/// <summary>
		/// Defines if event marker is visible or not.
		/// </summary>
		[DefaultValue (true), Description ("Defines if event marker is visible or not.")]
		public bool Visible
		{
			get
			{
				return m_bVisible;
			}
			set
			{
				m_bVisible = value;
				OnPropertyModified (this, this, 0, "");
			}
		}

		/// <summary>
		/// Event marker title label.
		/// </summary>
		[Description ("Event marker title label.")]
		public EventMarkerTitle Label
		{
			get
			{
				return m_label;
			}
			set
			{
				InnerSetLabel (value);
				OnPropertyModified (this, this, 0, "");
			}
		}

		/// <summary>
		/// Marker symbol.
		/// </summary>
		[Description ("Marker symbol.")]
		public SYMBOL Symbol
		{
			get
			{
				return m_symbol;
			}
			set
			{
				InnerSetSymbol (value);
				OnPropertyModified (this, this, 0, "");
			}
		}

		/// <summary>
		/// Symbol offset from it's designated position.
		/// </summary>
		[Description ("Symbol offset from it's designated position.")]
		public PointIntXY Offset
		{
			get
			{
				return m_offset;
			}
			set
			{
				InnerSetOffset (value);
				OnPropertyModified (this, this, 0, "");
			}
		}

		/// <summary>
		/// Marker is clipped inside graph area.
		/// </summary>
		[DefaultValue (true), Description ("Marker is clipped inside graph area.")]
		public bool ClipInsideGraph
		{
			get
			{
				return m_bClipInsideGraph;
			}
			set
			{
				if (SetClipInsideGraph (value))
					OnPropertyModified (this, this, 0, "");
			}
		}

		#endregion

		#endregion

		#region internals

		#region privates

		/// <summary>
		/// Recomputed from the symbol on demand, so it is not stored.
		/// </summary>
		[NonSerialized]
		internal SymbolShapeInfo m_shapeInfo;

		int m_mouseOverIndex = -1;

		internal Arction.WinForms.Charting.Titles.EventMarkerTitle m_label;
		internal CenterClipping m_CenterClipping = CenterClipping.Center;
		/// <summary>
		/// Always non-null after construction, because setting it to null recreates a default.
		/// </summary>
		internal PointIntXY m_offset;

		[NonSerialized]
		internal DrawData m_drawData;
		[NonSerialized]
		internal PointShapeData m_symbolData = null;

		internal bool m_bClipInsideGraph = true;

		/// <summary>
		/// Hit-test rectangles filled in at render time; both are reset to empty by FreeDrawData,
		/// so an undrawn marker is not hit.
		/// </summary>
		[NonSerialized]
		internal RectangleRD m_LabelPositionTest;
		[NonSerialized]
		internal RectangleRD m_SymbolPositionTest;

		// Drag
		[NonSerialized]
		internal int m_startX, m_startY;
		[NonSerialized]
		internal int m_offsetX_inPixels, m_offsetY_inPixels;

		/// <summary>
		/// Pixel position where the marker was last drawn; it is the origin for drag offsets.
		/// </summary>
		[NonSerialized]
		internal int m_dOrgPosX;
		[NonSerialized]
		internal int m_dOrgPosY;

		/// <summary>
		/// Cursor shown while dragging.
		/// </summary>
		protected System.Windows.Forms.Cursor m_cursorDragging = MouseCursors.SizeWE;

		#endregion

		/// <summary>
		/// symbol.
		/// </summary>
		internal SYMBOL m_symbol;

		/// <summary>
		/// Returns null in the base; derived classes supply shape data from their symbol.
		/// </summary>
		internal virtual SymbolShapeInfo ShapeInfo
		{
			get { return null; }
		}

		/// <summary>
		/// Derived classes override this; the base logs a missing-implementation message and
		/// reports a bitmap shape.
		/// </summary>
		internal virtual Shape GetSymbolShape ()
		{
			chart.DebugMsg (MessageSeverity.Information, MessageType.MissingImplementation, this, StringResources.GetString (23484), new System.Diagnostics.StackTrace ().ToString (), false, null);
			return Shape.Bitmap;
		}

		internal virtual int VertexIndex
		{
			get { return m_mouseOverIndex; }
			set { m_mouseOverIndex = value; }
		}

		#region Create...

		/// <summary>
		/// create new label
		/// </summary>
		protected virtual void CreateLabel ()
		{
			if (m_label != null)
				m_label.Dispose ();
			// Create...
			m_label = new EventMarkerTitle (this, TitleDefaults.EventMarker);
			//
			ChartTools.SetColorProperty (ref m_label.m_colorUI, Color.White, ref m_label.m_color);
			m_label.m_enumHorizAlign = AlignmentHorizontal.Right;
			m_label.m_enumVertAlign = AlignmentVertical.Bottom;
			//
			m_label.m_shadow.m_style = TextShadowStyle.Off;
		}

		/// <summary>
		/// Create new symbol based on the passed type.
		/// </summary>
		protected virtual void CreateSymbol ()
		{
		}

		/// <summary>
		/// Create offset class.
		/// </summary>
		protected virtual void CreateOffset ()
		{
			if (m_offset != null)
				m_offset.Dispose ();
			m_offset = new PointIntXY (this, 0, 0);
		}

		#endregion

		#region IDispose impl.

		// Dispose object.
		protected override void Dispose (bool disposing)
		{
			if (disposing)
			{
				// Free the drawn data.
				FreeDrawData (true);

				if (m_symbol != null)
					m_symbol.Dispose ();

				if (m_label != null)
					m_label.Dispose ();

				if (m_offset != null)
					m_offset.Dispose ();
			}

			m_label = null;
			m_offset = null;
			m_cursorDragging = null;
			m_symbol = null;

			// All child classes...
			base.Dispose (disposing);
		}

		#endregion

		#region IDDContainer implementation

		void IDDContainer.FreeDrawData ()
		{
			FreeDrawData (false);
		}

		#endregion

		#region Free drawn data.

		/// <summary>
		/// Free's drawn data.<para/>
		/// This function should be called when parameters have changed and
		/// we need to recalculate all graph coordinates.
		/// </summary>
		/// <param name="freePermanentData">Free also permanent draw data.<para/>
		/// That includes static data such as axis coordinates and scaled data values.<para/>
		/// All series data, that is required to build the currently shown data points, is not cleared.</param>
		internal virtual void FreeDrawData (bool freePermanentData = false)
		{
			// Position variable that can be checked before rendering.
			m_SymbolPositionTest = RectangleRD.Empty;
			m_LabelPositionTest = RectangleRD.Empty;

			// Permanent data holds the GPU-side buffers; a partial free only marks vertices dirty
			// so they are rebuilt in place.
			if (freePermanentData)
			{
				// Real call from chart.
				DrawData.DisposeAndNull (ref m_drawData);
			}
			else
			{
				if (m_drawData != null)
					m_drawData.MarkVertexDataDirty ();
			}

			if (m_symbol is IDDContainer)
			{
				(m_symbol as IDDContainer).FreeDrawData ();
			}

			// The vertex slot is returned to the chart only on a full free; the helper writes back
			// the updated index.
			if (freePermanentData && 0 <= VertexIndex) {
				int _indexMouseOverIndex = VertexIndex;
				ExtensionsClass.SafeRemoveVertexIndex (this.chart, ref _indexMouseOverIndex);
				VertexIndex = _indexMouseOverIndex;
			}

			if (m_label != null)
				m_label.FreeDrawData ();
		}

		#endregion

		#region Inner set properties, nulling out and assigment...

		internal void InnerSetLabel (Arction.WinForms.Charting.Titles.EventMarkerTitle value)
		{
			// The old object is disposed only when a different instance replaces it, so assigning
			// the same object again does not dispose the object in use.
			if (m_label != null && !ReferenceEquals (m_label, value))
				m_label.Dispose ();
			m_label = value;
			// Assign chart
			if (m_label != null)
				m_label.CU_RefCheck (this);
			else
				CreateLabel ();
		}

		internal void InnerSetSymbol (SYMBOL value)
		{
			if (m_symbol != null && !ReferenceEquals (m_symbol, value))
				m_symbol.Dispose ();
			m_symbol = value;
			// Assign chart
			if (m_symbol != null)
				m_symbol.CU_RefCheck (this);
			else
				CreateSymbol ();
		}

		internal void InnerSetOffset (PointIntXY value)
		{
			if (m_offset != null && !ReferenceEquals (m_offset, value))
				m_offset.Dispose ();
			m_offset = value;
			// Assign chart
			if (m_offset != null)
				m_offset.CU_RefCheck (this);
			else
				CreateOffset ();
		}

		/// <returns>ClipInsideGraph</returns>
		internal bool SetClipInsideGraph (bool value)
		{
			// Returns whether the value changed, so callers notify only on real changes.
			if (m_bClipInsideGraph != value)
			{
				m_bClipInsideGraph = value;
				return true;
			}
			else
				return false;
		}

		#endregion

		#region On deserialized

		/// <summary>
		/// Rebuilds values marked NonSerialized and the render colour from the serialized UI
		/// colour.
		/// </summary>
		[OnDeserialized]
		protected void OnDeserialized (StreamingContext context)
		{
			m_LabelPositionTest = new RectangleRD ();
			m_SymbolPositionTest = new RectangleRD ();
			m_label.m_color = ExtensionsClass.ToColorRD (m_label.m_colorUI);
		}

		#endregion

		#region RealSymbolTypeClass impl.

		/// <summary>
		/// Anchor and size hooks for drag offsets; derived classes override them, and the base logs
		/// and returns neutral values.
		/// </summary>
		internal virtual bool HasBottomAnchor ()
		{
			chart.DebugMsg (MessageSeverity.Information, MessageType.MissingImplementation, this, StringResources.GetString (23503), new System.Diagnostics.StackTrace ().ToString (), false, null);
			return false;
		}

		internal virtual float GetSymbolWidth ()
		{
			chart.DebugMsg (MessageSeverity.Information, MessageType.MissingImplementation, this, StringResources.GetString (23314), new System.Diagnostics.StackTrace ().ToString (), false, null);
			return default (float);
		}

		internal virtual float GetSymbolHeight ()
		{
			chart.DebugMsg (MessageSeverity.Information, MessageType.MissingImplementation, this, StringResources.GetString (23333), new System.Diagnostics.StackTrace ().ToString (), false, null);
			return default (float);
		}

		#endregion

		#region UI object impl.

		/// <summary>
		/// Test if position (x; y) is on UI object.
		/// </summary>
		/// <param name="x">Mouse position X.</param>
		/// <param name="y">Mouse position Y.</param>
		/// <param name="useDIP">DIP values.</param>
		/// <returns>True if position is over the item.</returns>
		public override bool IsPositionOver (int x, int y, bool useDIP = false)
		{
			// The base result is ignored; only the symbol and label rectangles decide the hit.
			base.IsPositionOver (x, y, useDIP);

			if (useDIP)
				UserInteractiveObject.ConvertDipXYToPixelXY (ref x, ref y);

			// A hit on either the symbol or the label counts, with edges inclusive.
			return m_SymbolPositionTest.X <= x && x <= m_SymbolPositionTest.Right && m_SymbolPositionTest.Y <= y && y <= m_SymbolPositionTest.Bottom
				|| m_LabelPositionTest.X <= x && x <= m_LabelPositionTest.Right && m_LabelPositionTest.Y <= y && y <= m_LabelPositionTest.Bottom;
		}

		#endregion

		#region UserInteractiveObject impl.

		/// <summary>
		/// Handle UI interaction.
		/// </summary>
		/// <param name="e">Mouse even data.</param>
		/// <param name="me">Mouse event type.</param>
		/// <param name="oldState">Mouse interaction state of the item until this interaction.</param>
		/// <param name="active">Activate command will be generated.</param>
		/// <param name="deactive">Deactivate command will be generated.</param>
		/// <param name="interactionGrabbed">Interaction by other object has been grabbed.</param>
		/// <returns>True if interaction was done, false if not.</returns>
		internal override bool OnUserInteraction (UserInteractiveDeviceEventArgs e, UserInteractiveDeviceEventType me, eViewXYState oldState, bool active, bool deactive, bool interactionGrabbed)
		{
			// Visibility.
			if (!m_bVisible || !m_bUserInteraction)
				return false;

			// The old state is always passed to the base as None, so markers ignore the view's
			// prior interaction state.
			return base.OnUserInteraction (e, me, eViewXYState.None, active, deactive, interactionGrabbed);
		}

		#endregion

		#region Dragging

		/// <summary>
		///   Set item drag start position.
		/// This function is automatically called and the user reimplements it if necessary.</summary>
		/// <remarks>Storing of DragStart position, when dragging starts.</remarks>
		protected override void SetItemDragStartPosition ()
		{
			base.SetItemDragStartPosition ();
			m_iStartX = this.m_iMouseDownX;
			m_iStartY = this.m_iMouseDownY;
			// With a bottom anchor, the grab point is measured from the symbol's base, a full
			// symbol height down; otherwise it is measured from the centre.
			if (HasBottomAnchor ())
			{
				m_offsetX_inPixels = m_dOrgPosX - m_iMouseDownX;
				m_offsetY_inPixels = (int)(m_dOrgPosY - m_iMouseDownY + GetSymbolHeight ());
			}
			else
			{
				m_offsetX_inPixels = (int)(m_dOrgPosX - m_iMouseDownX + GetSymbolWidth () / 2f);
				m_offsetY_inPixels = (int)(m_dOrgPosY - m_iMouseDownY + GetSymbolHeight () / 2f);
			}
			if (m_drawData != null)
				m_drawData.MarkVertexDataDirty ();
		}

		/// <summary>
		/// Active dragging position.<para/>
		/// Called only when item is actually dragged.<para/>
		/// This function should be reimplemented by user.
		/// </summary>
		/// <param name="x">Current mouse position X.</param>
		/// <param name="y">Current mouse position Y.</param>
		protected override void SetItemDragPosition (int x, int y, bool FinalPosition)
		{
			// Mouse position during drag.
			base.SetItemDragPosition (x + m_offsetX_inPixels, y + m_offsetY_inPixels, FinalPosition);
		}

		#endregion

		#region ChartNode impl.

		/// <summary>
		/// A missing symbol is recreated here, but a missing label or offset is not.
		/// </summary>
		internal override bool CU_RefCheck (IChartNodeInt owner)
		{
			bool change = base.CU_RefCheck (owner);
			/////Label
			if (m_label != null)
			{
				change |= m_label.CU_RefCheck (this);
			}
			/////Symbol
			if (m_symbol != null)
			{
				change |= m_symbol.CU_RefCheck (this);
			}
			else
				CreateSymbol ();
			/////Offset
			if (m_offset != null)
			{
				change |= m_offset.CU_RefCheck (this);
			}
			////
			return change;
		}

		#endregion

		/// <summary>
		/// Marks the vertices dirty before notifying, so any redraw triggered by the notification
		/// sees the change.
		/// </summary>
		internal override void OnPropertyModified (object sender, object e, uint eventFlags, string error)
		{
			if (m_drawData != null)
				m_drawData.MarkVertexDataDirty ();
			base.OnPropertyModified (this, e, eventFlags, error);
		}

		#endregion

	}
}

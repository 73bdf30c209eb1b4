/*
 * Draws a horizontal line at the Y-axis value m_dValue, with its own title and line style. Setting
 * Value raises ValueChanged only when the value actually changes, and then requests a redraw with
 * flag 32. A handler can set CancelRendering, which adds flag 32768. Mouse interaction runs
 * through vubia: a press-and-move of more than 5 pixels starts a drag. While dragging, each mouse
 * Y is converted through the Y axis's egjfe into a new Value. Hit testing uses m_lineRect.
 */
using System;
using System.Windows.Forms;
using Arction.RenderingDefinitions;
using System.Diagnostics.CodeAnalysis;
using Arction.WinForms.Charting.Views.ViewXY;
using System.ComponentModel;
using Arction.WinForms.Charting.Titles;
using System.Runtime.Serialization;
using Arction.WinForms.Charting.Axes;
using Arction.RenderingEngine;

namespace Arction.WinForms.Charting.SeriesXY
{
	/// <summary>
	/// Constant line is a horizontal line attached to a Y-axis value.
	/// </summary>
	[Serializable]
	[Description("Constant line is a horizontal line attached to a Y-axis value.")]
	public class ConstantLine : SeriesBaseXY
	{
		/// <summary>
		/// m_dValue backs Value. Title and line style are recreated by ylogk or their setters
		/// whenever they are null.
		/// </summary>
		internal SeriesTitle m_title; internal LineStyle m_lineStyle; internal double m_dValue;
		/// <summary>
		/// The drag permission is on by default, as the attribute on AllowMoveByUser
		/// declares.
		/// </summary>
		internal bool m_bMouseMove = true;
		internal bool m_bIsBehind;
		[NonSerialized]
		internal DrawData m_drawDataLine;
		[NonSerialized]
		internal DrawData m_drawDataShared;
		[NonSerialized]
		internal RectangleRD m_lineRect;
		/// <summary>
		/// Reset to 0 in FreeDrawData.
		/// </summary>
		[NonSerialized]
		internal float m_fOffset;
		/// <summary>
		/// Set again by FreeDrawData and after deserialization.
		/// </summary>
		[NonSerialized]
		internal bool m_bInvalidated = true;
		/// <summary>This numeric value is added to mouse/touch value when this particular constant line is moved by user</summary>
		[NonSerialized]
		private int m_iDragOffset;
		[Description("The delegate to use for handlers that receive the ValueChanged event.")]
		public delegate void ValueChangedEventHandler(object sender, ValueChangedEventArgs e);
		/// <summary>
		/// Axes are left unset here, and ylogk can later resolve them by index from the owning
		/// view.
		/// </summary>
		public ConstantLine()
			: base()
		{
			Construct();
		}
		/// <summary>
		/// The axes are assigned before qqhfg(owner) and Construct run.
		/// </summary>
		public ConstantLine(ViewXY owner, AxisX axisX, AxisY axisY)
			: base((IChartNode)owner)
		{
			qqffm = axisY;
			qqffl = axisX;
			qqhfg(owner);
			Construct();
		}
		/// <summary>
		/// Builds the default line style and title after the base setup.
		/// </summary>
		protected override void Construct()
		{
			base.Construct();
			CreateDefaultLineStyle();
			CreateDefaultTitle();
		}
		/// <summary>
		/// The two draw data objects, the style and the title are disposed only on explicit
		/// disposal, but every reference is nulled in both paths.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				DrawData.Dispose(m_drawDataLine);
				DrawData.Dispose(m_drawDataShared);
				if (m_lineStyle != null) { m_lineStyle.Dispose(); }
				if (m_title != null) { m_title.Dispose(); }
			}
			m_drawDataLine = null;
			m_drawDataShared = null;
			m_lineStyle = null;
			m_title = null;
			base.Dispose(disposing);
		}
		/// <summary>
		/// Construct default set-up for Line style
		/// </summary>
		private void CreateDefaultLineStyle()
		{
			// Any previous style is disposed before it is replaced.
			if (m_lineStyle != null) { m_lineStyle.Dispose(); }
			m_lineStyle = new LineStyle(this);
		}
		/// <summary>
		/// Construct default set-up for SeriesTitle
		/// </summary>
		private void CreateDefaultTitle()
		{
			if (m_title != null) { m_title.Dispose(); }
			// The default title has no shadow, sits at the top right and is black. wxpne fills
			// both qqfef and m_colorUI.
			m_title = new SeriesTitle((IChartNode)this, eexea.rdakf);
			m_title.m_shadow.m_style = TextShadowStyle.Off;
			m_title.m_enumHorizAlign = AlignmentHorizontal.Right;
			m_title.m_enumVertAlign = AlignmentVertical.Top;
			ChartTools.wxpne(ref m_title.qqfef, ColorRD.Black, ref m_title.m_colorUI);
		}
		/// <summary>
		/// Returns the title text through the out parameter, and whether the line appears in the
		/// legend box.
		/// </summary>
		internal override bool uxrwr(out string text)
		{
			text = m_title.m_strTitleText;
			return m_bShowInLegendBox;
		}
		internal override ColorRD uxrws()
		{
			return m_title.qqfef;
		}
		internal override SeriesTitle timqk()
		{
			return m_title; // will be accessed by LegendBox
		}
		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			m_bInvalidated = true;
			// qqfef is rebuilt from the deserialized m_colorUI.
			m_title.qqfef = ExtensionsClass.xcxbf(m_title.m_colorUI);
		}
		/// <summary>
		/// Re-parents the style and title to this line, or creates defaults when they are null, and
		/// ORs in their results. Axes that are still null are then looked up by their assigned
		/// index in the owning view's axis lists.
		/// </summary>
		internal override bool ylogk(IChartNodeInt parent)
		{
			bool r = base.ylogk(parent);
			if (m_lineStyle == null)
			{
				CreateDefaultLineStyle();
			}
			else
			{
				r |= m_lineStyle.ylogk(this);
			}

			if (m_title == null)
			{
				CreateDefaultTitle();
			}
			else
			{
				r |= m_title.ylogk(this);
			}
			if (ExtensionsClass.xcxeb(qqfed, false))
			{
				if (qqffl == null && m_iAssignXAxisIndex >= 0)
				{
					qqffl = qqfed.m_viewXY.m_listXAxes != null ? qqfed.m_viewXY.m_listXAxes[m_iAssignXAxisIndex] : null;
				}
				if (qqffm == null && m_iAssignYAxisIndex >= 0)
				{
					qqffm = qqfed.m_viewXY.m_listYAxes != null ? qqfed.m_viewXY.m_listYAxes[m_iAssignYAxisIndex] : null;
				}
			}

			return r;
		}
		/// <summary>
		/// Title.
		/// </summary>
		[Description("Series title.")]
		public SeriesTitle Title
		{
			get
			{
				return m_title;
			}
			set
			{
				// Replacing the title requests a redraw with flag 0.
				SetTitle(value);
				xvryd(this, this, 0, "");
			}
		}
		/// <summary>
		/// The old title is disposed only when a different instance is supplied, so reassigning the
		/// same object keeps it usable. Null is replaced by a new default title.
		/// </summary>
		private void SetTitle(SeriesTitle title)
		{
			if (m_title != null && (object)m_title != (object)title)
			{
				m_title.Dispose();
			}
			m_title = title;
			if (m_title != null)
			{
				m_title.ylogk(this);
			}
			else
			{
				CreateDefaultTitle();
			}
		}
		/// <summary>
		/// Line style.
		/// </summary>
		[Description("Line style.")]
		public LineStyle LineStyle
		{
			get
			{
				return m_lineStyle;
			}
			set
			{
				SetLineStyle(value);
				// A new line style requests a redraw with flag 64.
				xvryd(this, this, 64u, "");
			}
		}
		private void SetLineStyle(LineStyle lineStyle)
		{
			if (m_lineStyle != null && (object)m_lineStyle != (object)lineStyle)
			{
				m_lineStyle.Dispose();
			}
			m_lineStyle = lineStyle;
			if (m_lineStyle != null)
			{
				m_lineStyle.ylogk(this);
			}
			else
			{
				CreateDefaultLineStyle();
			}
		}
		/// <summary>
		/// Constant line value.
		/// </summary>
		[DefaultValue(typeof(double), "0")]
		[Description("Constant line value.")]
		public double Value
		{
			get
			{
				return m_dValue;
			}
			set
			{
				SetValue(value);
			}
		}
		/// <summary>
		/// Nothing besides the assignment happens when the value is equal, so setting 5 when it is
		/// already 5 neither raises the event nor redraws. Because NaN never equals itself,
		/// assigning NaN always counts as a change.
		/// </summary>
		private void SetValue(double newValue)
		{
			bool editedUI = false;
			if (m_dValue != newValue)
			{
				editedUI = true;
			}
			m_dValue = newValue;
			if (editedUI)
			{
				uint enumCRS = 32u;
				bool cancel = false;
				ValueChangedEventHandler ev = this.ValueChanged;
				if (ev != null)
				{
					ValueChangedEventArgs args = new ValueChangedEventArgs();
					args.NewValue = m_dValue;
					args.ConstantLine = this;
					args.CancelRendering = cancel;
					ev(this, args);
					cancel = args.CancelRendering;
				}
				// A handler's CancelRendering adds flag 32768 to the redraw request.
				if (cancel) enumCRS |= 32768u;
				xvryd(this, this, enumCRS, "");
			}
		}
		/// <summary>
		/// Is the constant line behind lineseries or on front of it.
		/// </summary>
		[DefaultValue(false)]
		[Description("Is the constant line behind lineseries or on front of it.")]
		public bool Behind
		{
			get
			{
				return m_bIsBehind;
			}
			set
			{
				m_bIsBehind = value;
				xvryd(this, this, 0, "");
			}
		}
		/// <summary>
		/// Value has been changed.
		/// </summary>
		[field: NonSerialized]
		[Description("Value has been changed.")]
		public event ValueChangedEventHandler ValueChanged;
		/// <summary>
		/// Allows moving the constant line by user.
		/// </summary>
		[DefaultValue(true)]
		[Description("Allows moving the constant line by user.")]
		public bool AllowMoveByUser
		{
			get
			{
				return m_bMouseMove;
			}
			// Changing the drag permission does not request a redraw.
			set
			{
				m_bMouseMove = value;
			}
		}
		public override void Clear()
		{
		}
		/// <summary>
		/// Frees only the line draw data. m_drawDataShared survives here and is freed in uxrwt.
		/// </summary>
		internal override void FreeDrawData(bool disposing = false)
		{
			if (m_title != null)
			{
				m_title.FreeDrawData();
			}
			DrawData.DisposeAndNull(ref m_drawDataLine);
			m_fOffset = 0;
			m_bInvalidated = true;
			base.FreeDrawData(disposing);
		}
		internal override void uxrwt()
		{
			DrawData.DisposeAndNull(ref m_drawDataShared);
			base.uxrwt();
		}
		public override bool IsPositionOver(int x, int y, bool useDIP = false)
		{
			// Device-independent coordinates are converted through ggtcf before the test against
			// the last rendered m_lineRect.
			if (useDIP) UserInteractiveObject.ggtcf(ref x, ref y);
			return m_lineRect.Contains(x, y);
		}
		protected override void SetItemDragStartPosition()
		{
			// store gap between series and mouse position
			base.SetItemDragStartPosition();
			// Stores the vertical gap between the line's top and the press position, so the line
			// keeps its spot under the pointer while dragged.
			m_iDragOffset = (int)(m_lineRect.Y - qqfex);
		}
		internal override bool vubia(UserInteractiveDeviceEventArgs args, UserInteractiveDeviceEventType eventType, eexej device, bool skipCursor, bool optionA, bool optionB)
		{
			// A hidden or non-interactive line ignores the event.
			if (!m_bVisible || !m_bUserInteraction)
			{
				return false;
			}

			bool somethingChanged = base.vubia(args, eventType, device, true, optionA, optionB);

			if (qqfer == UserInteractiveObject.InteractionState.None && qqfes == QualifierKeys.None)
					return false;
			// A drag starts once the summed horizontal and vertical movement from the press point
			// exceeds 5. For example, 3 plus 3 gives 6 and starts the drag, but 2 plus 3 does not.
			if (m_bMouseMove &&
				qqfer == UserInteractiveObject.InteractionState.Selecting &&
				eventType == UserInteractiveDeviceEventType.Moved
				&& (5 < Math.Abs(qqfew - m_iMouseX) + Math.Abs(qqfex - m_iMouseY)))
			{
				//start dragging; store initial position
				qqfer = UserInteractiveObject.InteractionState.Drag;
				SetItemDragStartPosition();
				somethingChanged = true;
			}
			if (qqfer == UserInteractiveObject.InteractionState.Drag)
			{
				somethingChanged = true;
				if (qqffm != null)
				{
					double newDragPos = 0;
					float lineWidth = 0;
					if (m_lineStyle != null)
					{
						// Half of the line width is added to the pointer Y before conversion.
						lineWidth = (float)(m_lineStyle.m_dWidth / 2.0);
					}
					// The value changes only when the Y axis converts the pixel position.
					// Assigning Value runs SetValue, so each move can raise ValueChanged.
					bool resultOk = qqffm.egjfe(m_iMouseY + m_iDragOffset + lineWidth + 1f, out newDragPos);
					if (resultOk)
					{
						Value = newDragPos;
					}
				}
				// Releasing the button ends the drag and returns the line to the hover state.
				if (eventType == UserInteractiveDeviceEventType.ButtonUp)
				{
					if (!skipCursor)
					{
						SetChartCursor(MouseCursors.Default);
					}
					qqfer = UserInteractiveObject.InteractionState.IdleOver;
					somethingChanged = true;
                }
                else if (qqfes != QualifierKeys.None && eventType == UserInteractiveDeviceEventType.ButtonUp)
				{
					qqfer = UserInteractiveObject.InteractionState.Release;
					somethingChanged = true;
				}
			}
			if (!skipCursor)
			{
				SetProperCursor();
			}
			return somethingChanged;
		}
		public override void SetProperCursor()
		{
			Cursor nextMouseCursor = MouseCursors.Default;
			// The split cursor appears while the line is movable and in any interaction state
			// other than None.
			if (m_bUserInteraction && m_bMouseMove && qqfer != UserInteractiveObject.InteractionState.None)
			{
				nextMouseCursor = MouseCursors.HSplit;
			}
			else
			{
				nextMouseCursor = MouseCursors.Default;
			}

			if (ExtensionsClass.xcxeb(qqfed, false) && qqfed.m_viewXY != null)
			{
				qqfed.m_viewXY.SetChartCursor(nextMouseCursor);
			}
		}
	}
}

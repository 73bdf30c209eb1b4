namespace Arction.WinForms.Charting
{
	using System;
	using System.ComponentModel;
	using System.Runtime.Serialization;
	using System.Windows.Forms;

	#region UserInteractiveObject

	/// <summary>
	/// User interaction base class, handles basic user interactions on some chart object. 
	/// </summary>
	[TypeConverter( typeof(Arction.WinForms.Charting.TypeConverters.GeneralTypeConverter) )]
	[Serializable()] 
	[Description("User interaction base class, handles basic user interactions on some chart object.")]
	public class UserInteractiveObject : UserInteractiveObjectInt
	{
		/// <summary>
		/// Interaction state. 
		/// </summary>
		[Description("Interaction state.")]
		public enum InteractionState
		{
			[Description("No action.")]				Idle,
			[Description("No action, user interactive device is over.")]		IdleOver,
			[Description("Left button down.")]		Selecting,
			[Description("Clicked once with primary user interactive device button.")]			Selected,
			[Description("Clicked twice with primary user interactive device button.")]		Open,
			[Description("Selecting (primary user interactive device button down) and then moving enough.")]			Drag,
			[Description("Secondary user interactive device button down.")]		ContextMenuSelecting,
			[Description("Secondary user interactive device button clicked.")]		ContextMenuSelected,
			[Description("Secondary user interactive device button double clicked.")]	ContextMenuOpen,
			[Description("Secondary user interactive device button up.")]	ContextMenuRelease,
			[Description("Clicked on border or like.")]				Resize,
			[Description("Released primary interactive device button.")]			Release,
			[Description("Rotate item.")]			Rotate,
			[Description("Other user interactive device button down.")]		OtherUserInteractiveDeviceButtonSelecting,
			[Description("Other user interactive device button clicked.")]		OtherUserInteractiveDeviceButtonSelected,
			[Description("Other user interactive device button double clicked.")]	OtherUserInteractiveDeviceButtonOpen,
			[Description("Other user interactive device button up.")]	OtherUserInteractiveDeviceButtonRelease,
		}

		#region variables

		/// <summary>
		/// Allow user interaction. 
		/// </summary>
		internal bool m_bUserInteraction = true;

		/// <summary>
		/// Enable tracking of cursor in some cases. 
		/// </summary>
		internal bool m_bEnableCursorTracking = true;

		/// <summary>
		/// Visible. 
		/// </summary>
		internal bool m_bVisible = true;


		/// <summary>
		/// State of interaction. 
		/// </summary>
		[NonSerialized] internal InteractionState m_enumInteractionState = InteractionState.Idle;

		/// <summary>
		/// Previous state of interaction. 
		/// </summary>
		[NonSerialized] internal InteractionState m_enumPreviousInteractionState = InteractionState.Idle;

		/// <summary>
		/// Is position over. Updated at ContainsInteractiveObject().
		/// </summary>
		[NonSerialized] internal bool m_bIsPositionOver;

		/// <summary>
		/// State of Redraw member. This branman variable is used for working order of ContainsInteractiveObject() public method.
		///  This is needed in cases when in Released branch user changes some dynamic property(s) and it's both UUI and redraw then. 
		///  If outside ContainsInteractiveObject() -method not set where it was true 
		///  then in such cases it falsely produces Redraw == false.
		///  Set in ContainsInteractiveObject() method to true if redraw is true.
		/// </summary>
		[NonSerialized] internal bool m_bRedrawTrue;

		/// <summary>
		/// Has some user interactive device button been used over the object?
		/// </summary>
		[NonSerialized] internal bool m_bButtonDown;

		/// <summary>
		/// Variable to store current user interactive device event type. 
		/// </summary>
		[NonSerialized] internal UserInteractiveDeviceEventArgs m_eventArgs;

		/// <summary>
		/// Variable to store current user interactive device event type. 
		/// </summary>
		[NonSerialized] protected UserInteractiveDeviceEventType m_userInteractiveDeviceEventType;

		/// <summary>
		/// Current mouse cursor position X-coordinate. 
		/// </summary>
		[NonSerialized] protected int m_iMouseX;

		/// <summary>
		/// Current mouse cursor position Y-coordinate. 
		/// </summary>
		[NonSerialized] protected int m_iMouseY;

		/// <summary>
		/// Last mouse cursor position X-coordinate. 
		/// </summary>
		[NonSerialized] protected int m_iLastMouseX;

		/// <summary>
		/// Last mouse cursor position Y-coordinate. 
		/// </summary>
		[NonSerialized] protected int m_iLastMouseY;

		/// <summary>
		/// Mouse position X-coordinate when left button was pressed down.
		/// </summary>
		[NonSerialized] internal int m_iMouseStartX;

		/// <summary>
		/// Mouse position Y-coordinate when left button was pressed down. 
		/// </summary>
		[NonSerialized] internal int m_iMouseStartY;

		/// <summary>
		/// Start point X-coordinate when left button was pressed down. 
		/// </summary>
		[NonSerialized] internal int m_iStartPointX;

		/// <summary>
		/// Start point Y-coordinate when left button was pressed down. 
		/// </summary>
		[NonSerialized] internal int m_iStartPointY;

		/// <summary>
		/// Start X-coordinate difference between start point and mouse when left button was pressed down. 
		/// </summary>
		[NonSerialized] internal int m_iStartXDiff;

		/// <summary>
		/// Start Y-coordinate difference between start point and mouse when left button was pressed down. 
		/// </summary>
		[NonSerialized] internal int m_iStartYDiff;

		/// <summary>
		/// Cached X-coordinate, reset when deserialized.
		/// </summary>
		[NonSerialized] internal float m_fCachedX = float.NaN;

		/// <summary>
		/// Cached Y-coordinate, reset when deserialized.
		/// </summary>
		[NonSerialized] internal float m_fCachedY = float.NaN;

		/// <summary>
		/// Has user interactive device primary button currently pressed?
		/// </summary>
		[NonSerialized] internal bool m_bPrimaryButtonDown = false;

		/// <summary>
		/// Has user interactive device secondary button currently pressed?
		/// </summary>
		[NonSerialized] internal bool m_bSecondaryButtonDown = false;

		/// <summary>
		/// Has user interactive device tertiary button currently pressed?
		/// </summary>
		[NonSerialized] internal bool m_bTertiaryButtonDown = false;

		/// <summary>
		/// Was user interactive device event inside of chart?
		/// </summary>
		[NonSerialized] internal bool m_bUserInteractiveDeviceEventInsideOfChart = false;

		#endregion

		#region events

		/// <summary>
		/// Mouse has been moved over object. 
		/// </summary>
		[ Description("Mouse has been moved over object." ) ]
		public virtual event MouseEventHandler MouseOverOn;
		
		/// <summary>
		/// Mouse has been moved outside of object. 
		/// </summary>
		[ Description("Mouse has been moved outside of object." ) ]
		public virtual event MouseEventHandler MouseOverOff;

		/// <summary>
		/// Mouse button has been pressed down. 
		/// </summary>
		[ Description("Mouse button has been pressed down." ) ]
		public virtual event MouseEventHandler MouseDown;

		/// <summary>
		/// Mouse button has been released. 
		/// </summary>
		[ Description("Mouse button has been released." ) ]
		public virtual event MouseEventHandler MouseUp;

		/// <summary>
		/// Mouse button has been clicked. 
		/// </summary>
		[ Description("Mouse button has been clicked." ) ]
		public virtual event MouseEventHandler MouseClick;
		
		/// <summary>
		/// Mouse button has been doubleclicked. 
		/// </summary>
		[ Description("Mouse button has been doubleclicked." ) ]
		public virtual event MouseEventHandler MouseDoubleClick;

		#endregion

		#region properties
		
		/// <summary>
		/// Allow user interaction. 
		/// </summary>
		[ Description("Allow user interaction.") ]
		[ DefaultValue( true ) ]
		public bool AllowUserInteraction
		{
			get
			{
				return m_bUserInteraction;
			}
			set
			{
				m_bUserInteraction = value;
				InvalidateDynamicProperty( this, this );
			}
		}

		#endregion
		
		#region Constructors 

		public UserInteractiveObject() : base()
		{

		}

		public UserInteractiveObject( IChartNode owner ) : base( owner )
		{

		}
		#endregion constructors


		/// <summary>
		/// Specific Dispose code.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			this.MouseClick = null;
			this.MouseDoubleClick = null;
			this.MouseDown = null;
			this.MouseOverOff = null;
			this.MouseOverOn = null;
			this.MouseUp = null;
			this.m_eventArgs = null;

			base.Dispose( disposing );
		}

		
		/// <summary>
		/// Deserialized. Resets interaction state.
		/// </summary>
		[OnDeserialized()]
		private void OnDeserialized(StreamingContext context)
		{
			m_enumInteractionState = InteractionState.Idle;
			m_enumPreviousInteractionState = InteractionState.Idle;
			m_fCachedX = float.NaN;
			m_fCachedY = float.NaN;
		}

		/// <summary>
		/// Determine if position x/y is over object. By default method returns always false. 
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="useDIP">Uses DIP values. Set to true when called by user.</param>
		/// <returns></returns>
		public virtual bool IsPositionOver( int x, int y, bool useDIP = false )
		{
			return false;
		}

		internal static void MouseDIPtoRD( ref int x, ref int y )
        {
			// The boolean selects horizontal scaling for X and vertical for Y.
			x = (int)DpiHelper.DipToPx(x, true);
			y = (int)DpiHelper.DipToPx(y, false);
		}

		/// <summary>
		/// Determine if interactive object has to be redrawn. 
		/// </summary>
		/// <param name="eventArgs">UI device event args.</param>
		/// <param name="eventType">UI device event type.</param>
		/// <param name="execType">Execution type determines the kind of effort 
		/// to put to the work. Very expensive tests should be put in the loops
		/// of on*Execute() methods. Cheap tests can be scattered all over.</param>
		/// <param name="movingInstantly">Cursors move instantly.</param>
		/// <param name="cursorIsMovingOnCommonTrackingLineSeries">Cursor is moving on CommonTrackingLine series.</param>
		/// <param name="isResize">Resize pressed.</param>
		/// <returns>True if item has to be redrawn.</returns>
		internal virtual bool ContainsInteractiveObject( UserInteractiveDeviceEventArgs eventArgs, UserInteractiveDeviceEventType eventType, InteractiveObjectExecType execType, bool movingInstantly, bool cursorIsMovingOnCommonTrackingLineSeries, bool isResize )
		{
			// Without a container, chart or render data the state and stored mouse position are
			// left unchanged and no redraw is reported.
			if( this.m_cabinet == null || this.m_chart == null || (object)this.m_chart.m_rd == null )
			{
				return false;
			}

			this.m_eventArgs = eventArgs;

			this.m_userInteractiveDeviceEventType = eventType;

			Arction.RenderingDefinitions.Double2 point = this.m_chart.m_point;

			int x = (int)point.X;
			int y = (int)point.Y;

			// Cleared before any early return so a stale true from a previous event cannot
			// survive.
			this.m_bRedrawTrue = false;

			// On button down the last position equals the current one, so the first movement delta
			// of a press starts at zero.
			if( eventType == UserInteractiveDeviceEventType.ButtonDown )
			{
				this.m_iLastMouseX = x;
				this.m_iLastMouseY = y;
			}
			else
			{
				this.m_iLastMouseX = m_iMouseX;
				this.m_iLastMouseY = m_iMouseY;
			}

			this.m_iMouseX = x;
			this.m_iMouseY = y;

			// Captured before state changes so CheckIfRedraw and InvokeEventIfOccurred can detect
			// transitions.
			this.m_enumPreviousInteractionState = this.m_enumInteractionState;

			// With interaction disabled the state is forced to Idle and no redraw is reported,
			// even when the state changed.
			if( !this.m_bUserInteraction )
			{
				this.m_enumInteractionState = InteractionState.Idle;

				return false;
			}

			if( execType == InteractiveObjectExecType.ForcedOver )
			{
				this.m_bIsPositionOver = true;
			}
			else if( execType == InteractiveObjectExecType.ForcedNotOver )
			{
				this.m_bIsPositionOver = false;
			}
			else
			{
				// Forced exec types bypass the hit test, which may be costly in derived classes.
				this.m_bIsPositionOver = this.IsPositionOver( this.m_iMouseX, this.m_iMouseY, false );
			}


			if( this.m_bIsPositionOver )
			{
				this.HandleOver();
			}
			else
			{
				this.HandleNotOver();
			}
			
			// Also stored because a handler in the Release branch can change properties; see the
			// m_bRedrawTrue description.
			this.m_bRedrawTrue = CheckIfRedraw();
				
			return this.m_bRedrawTrue;
		}

		/// <summary>
		/// Check if redraw is true. 
		/// </summary>
		internal bool CheckIfRedraw()
		{
			if( this.m_enumPreviousInteractionState != this.m_enumInteractionState )
			{
				// For highlighting items a state change alone redraws only when a highlight is
				// active.
				if ( this is HighlightingItemBase )
				{
					if ( (this as HighlightingItemBase).Highlight != HighlightState.None )
					{
						return true;
					}
					else
					{
						return false;
					}
				}
				else
				{
					return true;
				}
			}
			else
			{
				// Without a state change only continuous manipulations keep redrawing on each
				// event.
				return ( this.m_enumInteractionState == InteractionState.Drag ||
					this.m_enumInteractionState == InteractionState.Resize ||
					this.m_enumInteractionState == InteractionState.Rotate );
			}
		}


		/// <summary>
		/// Handle if mouse is over. 
		/// </summary>
		protected virtual void HandleOver()
		{
			bool primary = this.m_eventArgs.GetButtonState( UserInteractiveDeviceButton.Primary );
			bool secondary = this.m_eventArgs.GetButtonState( UserInteractiveDeviceButton.Secondary );
			// Accumulate Tertiary, Other1/2 and NotRecognized
			bool other = this.m_eventArgs.GetButtonState( UserInteractiveDeviceButton.Tertiary ) ||
				this.m_eventArgs.GetButtonState( UserInteractiveDeviceButton.Other1 ) ||
				this.m_eventArgs.GetButtonState( UserInteractiveDeviceButton.Other2 ) || 
				this.m_eventArgs.GetButtonState( UserInteractiveDeviceButton.NotRecognized );

			// The primary button takes precedence over secondary, and secondary over the other
			// buttons.
			if( primary )
			{
				if( this.m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonDown )
				{
					this.m_iStartPointX = m_iMouseX;
					this.m_iStartPointY = m_iMouseY;
					this.m_enumInteractionState = InteractionState.Selecting;
				}
				else if( this.m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonClicked )
				{
					this.m_enumInteractionState = InteractionState.Selected;
					this.m_bButtonDown = true;
				}
				else if( this.m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonDoubleClicked )
				{
					this.m_enumInteractionState = InteractionState.Open;
					this.m_bButtonDown = true;
				}
				else if( this.m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonUp )
				{
					this.m_enumInteractionState = InteractionState.Release;
					this.m_bButtonDown = true;
				}
			}
			else if( secondary )
			{
				if( this.m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonDown )
				{
					this.m_iStartPointX = m_iMouseX;
					this.m_iStartPointY = m_iMouseY;
					this.m_enumInteractionState = InteractionState.ContextMenuSelecting;
				}
				else if( this.m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonClicked )
				{
					this.m_enumInteractionState = InteractionState.ContextMenuSelected;
					this.m_bButtonDown = true;
				}
				else if( this.m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonDoubleClicked )
				{
					this.m_enumInteractionState = InteractionState.ContextMenuOpen;
					this.m_bButtonDown = true;
				}
				else if( this.m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonUp )
				{
					this.m_enumInteractionState = InteractionState.ContextMenuRelease;
					this.m_bButtonDown = true;
				}
			}
			else if( other )
			{
				if( this.m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonDown )
				{
					this.m_iStartPointX = m_iMouseX;
					this.m_iStartPointY = m_iMouseY;
					this.m_enumInteractionState = InteractionState.OtherUserInteractiveDeviceButtonSelecting;
				}
				else if( this.m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonClicked )
				{
					this.m_enumInteractionState = InteractionState.OtherUserInteractiveDeviceButtonSelected;
					this.m_bButtonDown = true;
				}
				else if( this.m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonDoubleClicked )
				{
					this.m_enumInteractionState = InteractionState.OtherUserInteractiveDeviceButtonOpen;
					this.m_bButtonDown = true;
				}
				else if( this.m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonUp )
				{
					this.m_enumInteractionState = InteractionState.OtherUserInteractiveDeviceButtonRelease;
					this.m_bButtonDown = true;
				}
			}

			// Hovering with no button action turns Idle into IdleOver, which InvokeEventIfOccurred
			// uses to raise MouseOverOn once.
			if( this.m_enumInteractionState == InteractionState.Idle )
			{
				this.m_enumInteractionState = InteractionState.IdleOver;
			}

			// A move after release falls back to hovering so Release is not reported again.
			if ( this.m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.Moved && this.m_enumInteractionState == InteractionState.Release )
			{
				this.m_enumInteractionState = InteractionState.IdleOver;
			}
		}

		/// <summary>
		/// Handle if mouse is not over. 
		/// </summary>
		protected virtual void HandleNotOver()
		{
			// Hold an active state while the device moves outside of the object.
			bool holdState = ( this.m_enumInteractionState == InteractionState.Selecting || 
				this.m_enumInteractionState == InteractionState.ContextMenuSelecting ||
				this.m_enumInteractionState == InteractionState.OtherUserInteractiveDeviceButtonSelecting ||
				this.m_enumInteractionState == InteractionState.Drag || 
				this.m_enumInteractionState == InteractionState.Resize || 
				this.m_enumInteractionState == InteractionState.Rotate ) &&
				this.m_userInteractiveDeviceEventType != UserInteractiveDeviceEventType.ButtonUp &&
				this.m_userInteractiveDeviceEventType != UserInteractiveDeviceEventType.ButtonDown;

			if ( !holdState )
			{
				this.m_enumInteractionState = InteractionState.Idle;

				// Button events outside the object clear the flag; plain moves leave it, so the
				// over-off event below can still see a prior button use.
				if( this.m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonClicked || 
					this.m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonDoubleClicked || 
					this.m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonDown || 
					this.m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonUp )
				{
					this.m_bButtonDown = false;
				}
			}		
		}

		/// <summary>
		/// Set drag start coordinates.
		/// </summary>
		protected virtual void SetItemDragStartPosition()
		{
			// Stored as start minus mouse; while dragging, ContainsInteractiveObject overwrites
			// these with the opposite sign.
			this.m_iStartXDiff = this.m_iStartPointX - m_iMouseX;
			this.m_iStartYDiff = this.m_iStartPointY - m_iMouseY;
			this.m_iMouseStartX = this.m_iStartPointX;
			this.m_iMouseStartY = this.m_iStartPointY;
		}

		/// <summary>
		/// This is used to set mouse cursor type at MouseMove method. 
		/// </summary>
		public virtual void SetProperCursor()
		{
			if( this.m_enumInteractionState == InteractionState.Selecting )
			{
				SetChartCursor( MouseCursors.Hand );
			}
			else if( this.m_enumInteractionState == InteractionState.IdleOver )
			{
				SetChartCursor( MouseCursors.Default );
			}
			else if( this.m_enumInteractionState == InteractionState.Release )
			{
				SetChartCursor( MouseCursors.Default );
			}		
		}

		/// <summary>
		/// Set cursor of the chart.
		/// </summary>
		protected virtual void SetChartCursor( System.Windows.Forms.Cursor cursor )
		{
			if ( this.m_chart != null )
			{
				if( this.m_chart.m_chartOptions.m_bAllowInternalMouseCursorChange )
				{
					this.m_chart.SetMouseCursorDefaultCursor( cursor );
				}
			}
		}

		/// <summary>
		/// Invoke events if may.
		/// </summary>
		internal override bool InvokeEventIfOccurred()
		{
			bool invoked = false;

			if( this.m_enumInteractionState == InteractionState.IdleOver )
			{
				if( this.m_enumPreviousInteractionState == InteractionState.Idle )
				{
					invoked = InvokeOverOnEvent();
				}
			}
			else if( this.m_enumInteractionState == InteractionState.Selecting || 
				this.m_enumInteractionState == InteractionState.ContextMenuSelecting ||
				this.m_enumInteractionState == InteractionState.OtherUserInteractiveDeviceButtonSelecting )
			{
				if( this.m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonDown )
				{
					// Button down is raised only on entering a pressed state, not while it
					// persists.
					if( this.m_enumPreviousInteractionState != InteractionState.Selecting && 
						this.m_enumPreviousInteractionState != InteractionState.ContextMenuSelecting &&
						this.m_enumPreviousInteractionState != InteractionState.OtherUserInteractiveDeviceButtonSelecting )
					{
						invoked = InvokeButtonDownEvent();
					}
				}
			}
			else if( this.m_enumInteractionState == InteractionState.Release ||
				this.m_enumInteractionState == InteractionState.ContextMenuRelease ||
				this.m_enumInteractionState == InteractionState.OtherUserInteractiveDeviceButtonRelease )
			{
				if( this.m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonUp )
				{
					if( this.m_enumPreviousInteractionState != InteractionState.Release && 
						this.m_enumPreviousInteractionState != InteractionState.ContextMenuRelease &&
						this.m_enumPreviousInteractionState != InteractionState.OtherUserInteractiveDeviceButtonRelease )
					{
						invoked = InvokeButtonUpEvent();
					}
				}
			}
			else if( this.m_enumInteractionState == InteractionState.Selected || 
				this.m_enumInteractionState == InteractionState.ContextMenuSelected || 
				this.m_enumInteractionState == InteractionState.OtherUserInteractiveDeviceButtonSelected )
			{
				if( this.m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonClicked )
				{
					if( this.m_enumPreviousInteractionState != InteractionState.Selected && 
						this.m_enumPreviousInteractionState != InteractionState.ContextMenuSelected &&
						this.m_enumPreviousInteractionState != InteractionState.OtherUserInteractiveDeviceButtonSelected )
					{
						invoked = InvokeButtonClickEvent();
					}
				}
			}
			else if( this.m_enumInteractionState == InteractionState.Open || 
				this.m_enumInteractionState == InteractionState.ContextMenuOpen || 
				this.m_enumInteractionState == InteractionState.OtherUserInteractiveDeviceButtonOpen )
			{
				if( this.m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonDoubleClicked )
				{
					// Unlike the other branches, the double-click event fires without a transition
					// check.
					invoked = InvokeButtonDoubleClickEvent();
				}
			}

			if( !invoked )
			{
				if( this.m_enumInteractionState == InteractionState.Idle )
				{
					// Over-off fires on leaving any non-idle state, or on a state change after a
					// button was used over the object.
					if( this.m_enumPreviousInteractionState != InteractionState.Idle || 
						( this.m_bButtonDown && this.m_enumPreviousInteractionState != this.m_enumInteractionState ) ) 
					{
						invoked = InvokeOverOffEvent();
					}
				}
			}
			
			return invoked;
		}

		
		/// <summary>
		/// Invoke OverOn eventhandler.
		/// </summary>
		protected virtual bool InvokeOverOnEvent()
		{
			if( this.m_chart != null )
			{
				if ( this is IHighlightingItemInt )
				{
					(this as IHighlightingItemInt).InvokeHighlightedStateChangedEvent( HighlightStateSource.Hover );
				}
				// The highlight change is raised before the mouse event handler.
				return this.m_chart.DelegateEventInvoke( this.MouseOverOn, this, this.m_eventArgs.m_eventArgs );
			}
			return false;
		}
		
		/// <summary>
		/// Invoke OverOff eventhandler.
		/// </summary>
		protected virtual bool InvokeOverOffEvent()
		{
			if( this.m_chart != null )
			{
				if ( this is IHighlightingItemInt )
				{
					(this as IHighlightingItemInt).InvokeHighlightedStateChangedEvent( HighlightStateSource.Hover );
				}
				return this.m_chart.DelegateEventInvoke( this.MouseOverOff, this, this.m_eventArgs.m_eventArgs );
			}
			return false;
		}

		/// <summary>
		/// Invoke button down eventhandler.
		/// </summary>
		protected virtual bool InvokeButtonDownEvent()
		{
			if( this.m_chart != null  )
			{
				return this.m_chart.DelegateEventInvoke( this.MouseDown, this, this.m_eventArgs.m_eventArgs );
			}
			return false;
		}
		
		/// <summary>
		/// Invoke button click eventhandler.
		/// </summary>
		protected virtual bool InvokeButtonClickEvent()
		{
			if( this.m_chart != null )
			{
				return this.m_chart.DelegateEventInvoke( this.MouseClick, this, this.m_eventArgs.m_eventArgs );
			}
			return false;
		}
		
		/// <summary>
		/// Invoke button up eventhandler.
		/// </summary>
		protected virtual bool InvokeButtonUpEvent()
		{
			if( this.m_chart != null  )
			{
				return this.m_chart.DelegateEventInvoke( this.MouseUp, this, this.m_eventArgs.m_eventArgs );
			}
			return false;
		}
		
		/// <summary>
		/// Invoke button doubleclick eventhandler.
		/// </summary>
		protected virtual bool InvokeButtonDoubleClickEvent()
		{
			if( this.m_chart != null  )
			{
				return this.m_chart.DelegateEventInvoke( this.MouseDoubleClick, this, this.m_eventArgs.m_eventArgs );
			}
			return false;
		}

		/// <summary>
		/// String conversion. 
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return "";
		}

	}
	#endregion end UserInteractiveObject


	#region DraggableObject

	/// <summary>
	/// Draggable class, handles dragging maneuvers of chart object. 
	/// </summary>
	[TypeConverter( typeof(Arction.WinForms.Charting.TypeConverters.GeneralTypeConverter) )]
	[Serializable()] 
	[Description("Draggable class, handles dragging maneuvers of chart object.")]
	public class DraggableObject : HighlightingItemBase
	{
		/// <summary>
		/// Secondary dragging mode. 
		/// </summary>
		internal enum SecondaryDragging
		{
			Unused = 0,
			Enabled = 1,
			Paused = 2,
			Disposed = 3,
		}

		#region variables

		/// <summary>
		/// Allow dragging by user. 
		/// </summary>
		internal bool m_bAllowDragging = true;

		/// <summary>
		/// Allow secondary button dragging by user. 
		/// </summary>
		internal DraggableObject.SecondaryDragging m_bAllowSecondaryDragging;

		/// <summary>
		/// Dragged by user. You must set SetItemDragPosition value. 
		/// </summary>
		[NonSerialized] internal bool m_bDraggedByUser;

		/// <summary>
		/// Mouse distance tolerance pixel amount. Defines when dragging action starts. 
		/// </summary>
		[NonSerialized] protected int m_iMouseDragDistanceTolerance = 5;

		/// <summary>
		/// Item drag value in axis values. 
		/// </summary>
		[NonSerialized] internal PointDouble2D m_dragValue = new PointDouble2D( double.NaN, double.NaN );

		/// <summary>
		/// XAxis. 
		/// </summary>
		[NonSerialized] internal Arction.WinForms.Charting.Axes.AxisX m_axisX;

		/// <summary>
		/// YAxis. 
		/// </summary>
		[NonSerialized] internal Arction.WinForms.Charting.Axes.AxisY m_axisY;

		/// <summary>
		/// Polar axis of chart. 
		/// </summary>
		[NonSerialized] internal Arction.WinForms.Charting.Axes.AxisPolar m_axisPolar;

		/// <summary>
		/// Smith axis of chart. 
		/// </summary>
		[NonSerialized] internal Arction.WinForms.Charting.Axes.AxisSmith m_axisSmith;

		#endregion
		
		#region events

		/// <summary>
		/// Dragged by user. 
		/// </summary>
		[ Description("Dragged by user." ) ]
		public virtual event MouseEventHandler DraggedByUser;
	
		#endregion
		
		#region properties

		/// <summary>
		/// Allow dragging by user. 
		/// </summary>
		[ Description("Allow dragging by user.") ]
		[ DefaultValue( true ) ]
		public bool AllowDragging
		{
			get
			{
				return m_bAllowDragging;
			}
			set
			{
				if ( SetAllowDragging( value ) )
				{
					InvalidateDynamicProperty( this, this );
				}
			}
		}
		
		#endregion
		
		#region Constructors 

		public DraggableObject() : base()
		{

		}

		public DraggableObject( IChartNode owner ) : base( owner )
		{

		}
		#endregion constructors


		/// <summary>
		/// Specific Dispose code.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			this.DraggedByUser = null;

			this.m_axisPolar = null;
			this.m_axisX = null;
			this.m_axisY = null;
			this.m_axisSmith = null;
			
			base.Dispose( disposing );
		}

		
		/// <summary>
		/// Deserialized. Resets drag tolerance and drag value.
		/// </summary>
		[OnDeserialized()]
		private void OnDeserialized(StreamingContext context)
		{
			this.m_iMouseDragDistanceTolerance = 5;
			this.m_dragValue = new PointDouble2D( double.NaN, double.NaN );
		}

			
		/// <summary>
		/// Determine if interactive object has to be redrawn. 
		/// </summary>
		/// <param name="eventArgs">UI device event args.</param>
		/// <param name="eventType">UI device event type.</param>
		/// <param name="execType">Execution type determines the kind of effort 
		/// to put to the work. Very expensive tests should be put in the loops of on*Execute() 
		/// methods. Cheap tests can be scattered all over.</param>
		/// <param name="movingInstantly">Cursors move instantly.</param>
		/// <param name="cursorIsMovingOnCommonTrackingLineSeries">Cursor is moving on CommonTrackingLine series.</param>
		/// <param name="isResize">Resize pressed.</param>
		/// <returns>True if item has to be redrawn.</returns>
		internal override bool ContainsInteractiveObject( UserInteractiveDeviceEventArgs eventArgs, UserInteractiveDeviceEventType eventType, InteractiveObjectExecType execType, bool movingInstantly, bool cursorIsMovingOnCommonTrackingLineSeries, bool isResize )
		{
			// The base call runs the hover and button state machine first; the drag transitions
			// here build on the resulting state.
			bool ret = base.ContainsInteractiveObject( eventArgs, eventType, execType , movingInstantly , cursorIsMovingOnCommonTrackingLineSeries , isResize );

			////////////////////////////////////////////////////////////////
			// Dragging
			if( this.m_enumInteractionState == InteractionState.Selecting && eventType == UserInteractiveDeviceEventType.Moved )
			{
				if ( this.m_bAllowDragging || 
					this.m_bAllowSecondaryDragging != SecondaryDragging.Unused )
				{
					if ( !isResize )
					{
						// Dragable criteria met?
						if( this.m_iMouseDragDistanceTolerance < 
							( System.Math.Abs( this.m_iStartPointX - m_iMouseX ) + 
							  System.Math.Abs( this.m_iStartPointY - m_iMouseY ) ) ) 
						{
							this.m_enumInteractionState = InteractionState.Drag;

							this.m_bDraggedByUser = true;

							SetItemDragStartPosition();				
						}
					}
				}
			
				// Resize overrides the Drag transition, whatever the drag permissions are.
				if ( isResize )
				{
					this.m_enumInteractionState = InteractionState.Resize;
				}
			}

			// On the first event after leaving Drag the final position is recomputed with
			// FinalPosition true and a redraw is forced, so the item settles where the button was
			// released.
			if ( this.m_enumPreviousInteractionState == InteractionState.Drag )
			{
				if( this.m_enumInteractionState != InteractionState.Drag )
				{
					if ( !movingInstantly )
					{
						SetChartCursor( MouseCursors.Default );
					}
					
					SetItemDragPosition( this.m_iMouseX, this.m_iMouseY, true );

					ret = true;
				}
			}

			if( this.m_enumInteractionState == InteractionState.Drag )
			{
				// During dragging the diff is mouse minus start, the opposite sign of
				// SetItemDragStartPosition, which stores start minus mouse.
				this.m_iStartXDiff = m_iMouseX - this.m_iStartPointX;
				this.m_iStartYDiff = m_iMouseY - this.m_iStartPointY;
				
				SetItemDragPosition( this.m_iMouseX, this.m_iMouseY, false );

				ret = true;
			}

			// A button-up after any non-idle state becomes Release, except that Open and Selected
			// set by HandleOver are kept so click and double-click events still fire.
			if( this.m_enumPreviousInteractionState != InteractionState.Idle )
			{
				if( eventType == UserInteractiveDeviceEventType.ButtonUp )
				{
					if ( this.m_enumInteractionState != InteractionState.Open &&
						this.m_enumInteractionState != InteractionState.Selected )
					{
						this.m_enumInteractionState = InteractionState.Release;
					}
				
					ret = true;
				}
			}

			// Recomputed after the drag transitions above so m_bRedrawTrue reflects the final
			// state; the returned value can still be true when this is false.
			this.m_bRedrawTrue = CheckIfRedraw();

			return ret;
		}



		/// <summary>
		/// Set drawable draggable object start point to wanted according to mouse.
		/// </summary>
		/// <param name="x">x coordinate</param>
		/// <param name="y">y coordinate</param>
		/// <param name="FinalPosition">True when user is releasing draggable object.</param>
		protected virtual void SetItemDragPosition( int x , int y , bool FinalPosition)
		{			
			double p_1 = x;
			double p_2 = y;

			// Set on every call, so the item is treated as user-positioned even when no axis
			// conversion happens.
			this.m_bDraggedByUser = true;

			if ( this.m_chart != null )
			{
				if( this.m_chart.m_chartType == ActiveView.ViewXY )
				{
					Arction.WinForms.Charting.Views.ViewXY.ViewXY viewXY = this.m_chart.m_viewXY;	

					Arction.WinForms.Charting.Axes.AxisX axisX = null;
					Arction.WinForms.Charting.Axes.AxisY axisY = null;

					if ( this.m_cabinet is Arction.WinForms.Charting.SeriesXY.SeriesBaseXY )
					{
						Arction.WinForms.Charting.SeriesXY.SeriesBaseXY seriesBaseXY = (this.m_cabinet as Arction.WinForms.Charting.SeriesXY.SeriesBaseXY);

						if ( seriesBaseXY is Arction.WinForms.Charting.SeriesXY.Band )
						{
							// A band bound to X takes its own X axis; otherwise only the series Y
							// axis is used and the X axis falls back below.
							if ( (seriesBaseXY as Arction.WinForms.Charting.SeriesXY.Band).m_enumBinding == Arction.WinForms.Charting.SeriesXY.BandBinding.X )
							{
								axisX = seriesBaseXY.m_axisX;
							}
							axisY = seriesBaseXY.m_axisY;
						}
						else
						{
							axisX = seriesBaseXY.m_axisX;
							axisY = seriesBaseXY.m_axisY;
						}
					}
					else if ( m_cabinet is Arction.WinForms.Charting.Axes.AxisX )
					{
						axisX = m_cabinet as Arction.WinForms.Charting.Axes.AxisX;
					}
					else if ( m_cabinet is Arction.WinForms.Charting.Axes.AxisY )
					{
						axisY = m_cabinet as Arction.WinForms.Charting.Axes.AxisY;
					}
					else
					{
						axisX = m_axisX;
						axisY = m_axisY;
					}
					
					if( axisX == null )
					{	
						// Falls back to the first axis of the view; if the view has no axes, p_1
						// and p_2 stay the raw pixel coordinates.
						axisX = viewXY.m_listXAxes != null && 0 < viewXY.m_listXAxes.Count ? viewXY.m_listXAxes[ 0 ] : null;
					}
					if( axisY == null )
					{
						axisY = viewXY.m_listYAxes != null && 0 < viewXY.m_listYAxes.Count ? viewXY.m_listYAxes[ 0 ] : null;
					}	
				
					if ( axisX != null && axisY != null )
					{
						if ( this is Arction.WinForms.Charting.EventMarkers.ChartEventMarker )
						{
							Arction.WinForms.Charting.EventMarkers.ChartEventMarker eventMarker = this as Arction.WinForms.Charting.EventMarkers.ChartEventMarker ;
							// Event markers may clip the converted X value to the axis range;
							// other items are converted unclipped.
							bool clipToXRange = ( eventMarker.m_bClipInsideGraph || eventMarker.m_bClipInsideXRange );

							axisX.CoordToValue( x, out p_1, clipToXRange, false );
						}
						else if ( this is Arction.WinForms.Charting.EventMarkers.SeriesEventMarker )
						{
							Arction.WinForms.Charting.EventMarkers.SeriesEventMarker eventMarker = this as Arction.WinForms.Charting.EventMarkers.SeriesEventMarker ;
							bool clipToXRange = eventMarker.m_bClipInsideGraph;

							axisX.CoordToValue( x, out p_1, clipToXRange, false );
						}
						else
						{
							axisX.CoordToValue( x, out p_1, false, false );
						}

						axisY.CoordToValue( y, out p_2, false );
					}
				}
				else if ( this.m_chart.m_chartType == ActiveView.ViewPolar )
				{
					Arction.WinForms.Charting.Axes.AxisPolar axisPolar = m_axisPolar;

					if ( this.m_cabinet is Arction.WinForms.Charting.Axes.AxisPolar )
					{
						axisPolar = this.m_cabinet as Arction.WinForms.Charting.Axes.AxisPolar;
					}
					else if ( this.m_cabinet is Arction.WinForms.Charting.SeriesPolar.SeriesBasePolar )
					{
						axisPolar = (this.m_cabinet as Arction.WinForms.Charting.SeriesPolar.SeriesBasePolar).m_axisPolar;
					}
					else if ( this.m_cabinet is Arction.WinForms.Charting.SeriesPolar.Sector )
					{
						axisPolar = (this.m_cabinet as Arction.WinForms.Charting.SeriesPolar.Sector).m_axisPolar;
					}

					if ( axisPolar != null )
					{
						// Half of the aspect range is passed as the radius in pixels, e.g. a range
						// of 400 gives a radius of 200.
						double radiusPixels = axisPolar.m_aspectValueRankRange / 2.0;
					
						if ( this is Arction.WinForms.Charting.Titles.PolarSectorTitle )
						{
							Arction.WinForms.Charting.Titles.PolarSectorTitle pst = this as Arction.WinForms.Charting.Titles.PolarSectorTitle ;

							// The title offset is removed before conversion so the value refers to
							// the anchor point, not to the drawn title.
							x -= pst.m_pointOffset.m_iX;
							y -= pst.m_pointOffset.m_iY;
						}

						axisPolar.PixelToScale( x, y, radiusPixels, out p_1, out p_2, false );

						if ( this.m_cabinet is Arction.WinForms.Charting.SeriesPolar.Sector )
						{
							// For a sector the angle is made relative to its begin angle.
							p_1 -= ( this.m_cabinet as Arction.WinForms.Charting.SeriesPolar.Sector ).m_dBeginAngle;
						}
					}
				}
				else if ( this.m_chart.m_chartType == ActiveView.ViewSmith )
				{
					Arction.WinForms.Charting.Axes.AxisSmith axisSmith = this.m_chart.m_viewSmith.Axis;

					if ( axisSmith == null )
					{
						// Unlike the XY and polar paths, a missing Smith axis throws rather than
						// falling back to raw pixels.
						throw new System.ArgumentException( "Null axis." );
					}

					axisSmith.CoordToValue( Convert.ToSingle( x ), Convert.ToSingle( y ), out p_1, out p_2, false );
				}
			}

			// Set drag coordinates.
			this.m_dragValue = new PointDouble2D( p_1, p_2 );
		}

		/// <summary>
		/// This is used to set mouse cursor type at MouseMove method. 
		/// </summary>
		public override void SetProperCursor()
		{
			base.SetProperCursor();

			if ( m_enumInteractionState == InteractionState.Drag )
			{
				SetChartCursor( MouseCursors.Hand );
			}
			else if ( m_enumInteractionState == InteractionState.Resize )
			{
			}
			else
			{
				SetChartCursor( MouseCursors.Default );
			}
		}
	
		/// <summary>
		/// Invoke events if may.
		/// </summary>
		internal override bool InvokeEventIfOccurred()
		{
			bool invoked = base.InvokeEventIfOccurred();

			// The dragged event fires only when no other event fired in this pass, so at most one
			// event is raised per call.
			if ( !invoked && this.m_enumInteractionState == InteractionState.Drag )
			{
				return this.InvokeDraggedEvent();
			}
			
			return invoked;
		}

		/// <summary>
		/// Reset location when it has been modified by user. 
		/// </summary>
		public void ResetLocation()
		{
			this.m_bDraggedByUser = false;

			this.InvalidateDynamicProperty( this, this );
		}

		/// <summary>
		/// Dragged eventhandler.
		/// </summary>
		protected virtual bool InvokeDraggedEvent()
		{
			if ( this.m_chart != null )
			{
				return this.m_chart.DelegateEventInvoke( this.DraggedByUser, this, this.m_eventArgs.m_eventArgs );
			}
			return false;
		}

		/// <summary>
		/// Set drag value if unique and return true.
		/// </summary>
		/// <returns></returns>
		protected virtual bool SetAllowDragging( bool value )
		{
			// Returns false on an unchanged value so AllowDragging skips the invalidation.
			if ( this.m_bAllowDragging == value )
			{
				return false;
			}

			this.m_bAllowDragging = value;
			// Turning dragging off also clears the user-dragged flag so the item returns to its
			// set location.
			if ( !this.m_bAllowDragging )
			{
				this.m_bDraggedByUser = false;
			}

			return true;
		}
	}
	#endregion DraggableObject
}

namespace Arction.Wpf.ChartingMVVM
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Input;
    using System.Runtime.Serialization;
    using System.Linq;

    using TypeConverters;
    #region UserInteractiveObject, comment

    /// <summary>
    /// User interaction base class, handles basic user interactions on some chart object.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("User interaction base class, handles basic user interactions on some chart object.")]
    public class UserInteractiveObject : UserInteractiveObjectInt
    {
        #region State, enum

        /// <summary>
        /// Interaction state.
        /// </summary>
        [Description("Interaction state.")]
        public enum InteractionState
        {
            /// <summary>
            /// No action.
            /// </summary>
            [Description("No action.")]
            Idle = 0,
            /// <summary>
            /// No action, user interactive device is over.
            /// </summary>
            [Description("No action, user interactive device is over.")]
            IdleOver = 1,
            /// <summary>
            /// Left button down.
            /// </summary>
            [Description("Left button down.")]
            Selecting = 2,
            /// <summary>
            /// Clicked once with primary user interactive device button.
            /// </summary>
            [Description("Clicked once with primary user interactive device button.")]
            Selected = 3,
            /// <summary>
            /// Clicked twice with primary user interactive device button.
            /// </summary>
            [Description("Clicked twice with primary user interactive device button.")]
            Open = 4,
            /// <summary>
            /// Selecting (primary user interactive device button down) and then moving enough.
            /// </summary>
            [Description("Selecting (primary user interactive device button down) and then moving enough.")]
            Drag = 5,
            /// <summary>
            /// Secondary user interactive device button down.
            /// </summary>
            [Description("Secondary user interactive device button down.")]
            ContextMenuSelecting = 6,
            /// <summary>
            /// Secondary user interactive device button clicked.
            /// </summary>
            [Description("Secondary user interactive device button clicked.")]
            ContextMenuSelected = 7,
            /// <summary>
            /// Secondary user interactive device button double clicked.
            /// </summary>
            [Description("Secondary user interactive device button double clicked.")]
            ContextMenuOpen = 8,
            /// <summary>
            /// Secondary user interactive device button up.
            /// </summary>
            [Description("Secondary user interactive device button up.")]
            ContextMenuRelease = 9,
            /// <summary>
            /// Clicked on border or like.
            /// </summary>
            [Description("Clicked on border or like.")]
            Resize = 10,
            /// <summary>
            /// Released primary interactive device button.
            /// </summary>
            [Description("Released primary interactive device button.")]
            Release = 11,
            /// <summary>
            /// Rotate item.
            /// </summary>
            [Description("Rotate item.")]
            Rotate = 12,
            /// <summary>
            /// Other user interactive device button down.
            /// </summary>
            [Description("Other user interactive device button down.")]
            OtherUserInteractiveDeviceButtonSelecting = 13,
            /// <summary>
            /// Other user interactive device button clicked.
            /// </summary>
            [Description("Other user interactive device button clicked.")]
            OtherUserInteractiveDeviceButtonSelected = 14,
            /// <summary>
            /// Other user interactive device button double clicked.
            /// </summary>
            [Description("Other user interactive device button double clicked.")]
            OtherUserInteractiveDeviceButtonOpen = 15,
            /// <summary>
            /// Other user interactive device button up.
            /// </summary>
            [Description("Other user interactive device button up.")]
            OtherUserInteractiveDeviceButtonRelease = 16,
        }
        #endregion


        #region Mouse events

        /// <summary>
        /// Mouse has been moved over object.
        /// </summary>
        [Description("Mouse has been moved over object.")]
        public virtual event MouseEventHandler MouseOverOn;

        /// <summary>
        /// Mouse has been moved outside of object.
        /// </summary>
        [Description("Mouse has been moved outside of object.")]
        public virtual event MouseEventHandler MouseOverOff;

        /// <summary>
        /// Mouse button has been pressed down.
        /// </summary>
        [Description("Mouse button has been pressed down.")]
        public virtual event MouseEventHandler MouseDown;

        /// <summary>
        /// Mouse button has been released.
        /// </summary>
        [Description("Mouse button has been released.")]
        public virtual event MouseEventHandler MouseUp;

        /// <summary>
        /// Mouse button has been clicked.
        /// </summary>
        [Description("Mouse button has been clicked.")]
        public virtual event MouseEventHandler MouseClick;

        /// <summary>
        /// Mouse button has been doubleclicked.
        /// </summary>
        [Description("Mouse button has been doubleclicked.")]
        public virtual event MouseEventHandler MouseDoubleClick;
        #endregion


        #region Data, private and internal

        /// <summary>
        /// Mirrors AllowUserInteraction so the mouse path can check it without a
        /// dependency-property lookup; it is kept in step by ssbrf.
        /// </summary>
        internal bool m_bUserInteraction = true;
        internal bool m_bEnableCursorTracking = true;
        internal bool m_bVisible = true;

        /// <summary>
        /// NaN marks the value as not yet set; OnDeserialized resets it to NaN because
        /// NonSerialized fields are not restored.
        /// </summary>
        [NonSerialized] internal float xmiah = float.NaN;
        [NonSerialized] internal float xmial = float.NaN;


        /// <summary>
        /// Current interaction state; xmhzx holds the state from the previous event so that
        /// transitions can be found.
        /// </summary>
        [NonSerialized] internal InteractionState xmhzw;
        [NonSerialized] internal InteractionState xmhzx;
        [NonSerialized] internal bool xmhzy;
        [NonSerialized] internal bool xmhzz;
        [NonSerialized] internal UserInteractiveDeviceEventArgs xmiaa;
        [NonSerialized] protected UserInteractiveDeviceEventType m_userInteractiveDeviceEventType;

        /// <summary>
        /// Mouse position of the current event; the last-position fields hold the position of the
        /// one before.
        /// </summary>
        [NonSerialized] protected int m_iMouseX;
        [NonSerialized] protected int m_iMouseY;
        [NonSerialized] protected int m_iLastMouseX;
        [NonSerialized] protected int m_iLastMouseY;

        [NonSerialized] internal int xmiab;
        [NonSerialized] internal int xmiac;
        [NonSerialized] internal int xmiad;
        [NonSerialized] internal int xmiae;
        [NonSerialized] internal int xmiaf;
        [NonSerialized] internal int xmiag;
        [NonSerialized] internal bool xmiai;
        [NonSerialized] internal bool xmiaj;
        [NonSerialized] internal bool xmiak;
        [NonSerialized] internal bool xmiam;
        [NonSerialized] internal bool xmian;
        #endregion


        #region Constructors

        /// <summary>
        /// Constructing a new instance of <see cref="UserInteractiveObject" />.
        /// </summary>
        public UserInteractiveObject()
        { }


        /// <summary>
        /// Constructing a new instance of <see cref="UserInteractiveObject" />.
        /// </summary>
        /// <param name="owner"></param>
        public UserInteractiveObject(IChartNode owner) : base(owner)
        {
        }
        #endregion


        #region Private and internal

        #region Dispose

        /// <summary>
        /// Disposes disposable managed resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Handlers are dropped so that subscribers are no longer referenced by this object
            // after disposal.
            MouseClick = null;
            MouseDoubleClick = null;
            MouseDown = null;
            MouseOverOff = null;
            MouseOverOn = null;
            MouseUp = null;
            // Releases the last event args so their data is not held after disposal.
            xmiaa = null;

            base.Dispose(disposing);
        }
        #endregion


        #region De/serializing related

        /// <summary>
        /// Called after an object is deserialized.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Interaction state is transient, so a deserialized object always starts idle.
            xmhzw = InteractionState.Idle;
            xmhzx = InteractionState.Idle;

            xmiah = float.NaN;
            xmial = float.NaN;
        }
        #endregion
        #region IsPositionOver

        /// <summary>
        /// User interaction has been enabled for object or parent, but object has not special interactions, 
        /// so we have to determine if we are over an object or not.
        /// </summary>
        /// <param name="x">X-coordinate of user interactive device position.</param>
        /// <param name="y">Y-coordinate of user interactive device position.</param>
        /// <param name="useDIP">Indicates if (x, y) are DIP or pixels.</param>
        public virtual bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            // The base class is never over any position; derived classes override this for hit
            // testing.
            return false;
        }
        #endregion


        /// <summary>
        /// Converts DIP coordinates to pixels.
        /// </summary>
        /// <param name="x">X-dimension, in DIP on input and in pixels on output.</param>
        /// <param name="y">Y-dimension, in DIP on input and in pixels on output.</param>
        internal static void ssbrd(ref int x, ref int y)
        {
            // The x value is converted on the horizontal axis and y on the vertical, since DPI may
            // differ per axis; the result is truncated to whole pixels.
            x = (int)DpiHelper.DipToPx(x, true);
            y = (int)DpiHelper.DipToPx(y, false);
        }
        #region ProcessMouse and related

        /// <summary>
        /// Processes mouse related events and calculates interaction state.
        /// </summary>
        /// <param name="args">User interactive device event data.</param>
        internal virtual bool yspxp(UserInteractiveDeviceEventArgs args, UserInteractiveDeviceEventType eventType, ryeax overMode, bool bFlag1, bool bFlag2, bool bFlag3)
        {
            // Without a parent and chart rendering there is no mouse position to read, so nothing
            // changes and no rehighlight is asked for.
            if (xmhzh == null || xmhzi == null || xmhzi.m_rd == null)
                return false;

            // Kept so the Invoke methods can pass the same event data to handlers later.
            xmiaa = args;
            m_userInteractiveDeviceEventType = eventType;

            #region Get mouse position

            // The position comes from the chart, not from args.
            Arction.RenderingDefinitions.Double2 mousePosition = xmhzi.rdxmb;
            int x = (int)mousePosition.X;
            int y = (int)mousePosition.Y;
            #endregion


            // Cleared first so that the early return when interaction is off reports no
            // rehighlight.
            xmhzy = false;

            // Update last mouse position.
            if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonDown)
            {
                // On button down the last position equals the new one, so movement measured from
                // the press starts at zero.
                m_iLastMouseX = x;
                m_iLastMouseY = y;
            }
            else
            {
                m_iLastMouseX = m_iMouseX;
                m_iLastMouseY = m_iMouseY;
            }

            // Always update new position.
            m_iMouseX = x;
            m_iMouseY = y;

            // The previous state must be saved before any handler runs; ssbre and xfscn compare
            // against it.
            xmhzx = xmhzw;

            if (!m_bUserInteraction)
            {
                // With interaction off the object is forced to Idle, but the mouse positions above
                // are still updated.
                xmhzw = InteractionState.Idle;
                return false;
            }

            #region Check if mouse is over the object

            // Normal mode.
            if (overMode == ryeax.tzdeq)
                xmiam = true;
            else if (overMode == ryeax.wrnce)
                xmiam = false;
            else
                xmiam = IsPositionOver(m_iMouseX, m_iMouseY, false);
            #endregion


            #region Depending on mouse state, take action

            // Exactly one of HandleOver or HandleNotOver runs per event.
            if (xmiam)
                HandleOver();
            else
                HandleNotOver();
            #endregion
            #region Determine if mouse needs rehighlight

            // Runs last so it sees both the previous and the new state.
            xmhzy = ssbre();
            #endregion

            return xmhzy;
        }


        /// <summary>
        /// Determines if mouse needs rehighlight.
        /// </summary>
        internal bool ssbre()
        {
            // A state change always needs a redraw, except for highlighting items whose highlight
            // is None.
            if (xmhzx != xmhzw) // If status has been changed, it means highlight needs to be updated.
            {
                // Some special cases.
                if (this is HighlightingItemBase)
                {
                    if ((this as HighlightingItemBase).Highlight != Highlight.None) // Do not re-highlight un-highlighted objects.
                        return true;
                    else
                        return false;
                }
                else
                    return true;
            }
            else if (xmhzw == InteractionState.Drag || xmhzw == InteractionState.Resize || xmhzw == InteractionState.Rotate)
            {
                // These continuous states need redrawing on every event even when the state is
                // unchanged, because the item moves.
                return true;
            }

            return false;
        }


        /// <summary>
        /// Handles mouse over and pressing down, releasing etc. for the event.
        /// </summary>
        protected virtual void HandleOver()
        {
            // Primary user interactive device button.
            bool primaryUserInteractiveDeviceButton = xmiaa.avaoz(UserInteractiveDeviceButton.Primary);
            // Secondary user interactive device button.
            bool secondaryUserInteractiveDeviceButton = xmiaa.avaoz(UserInteractiveDeviceButton.Secondary);
            // Other user interactive device button.
            bool otherUserInteractiveDeviceButton = xmiaa.avaoz(UserInteractiveDeviceButton.Tertiary) || xmiaa.avaoz(UserInteractiveDeviceButton.Other1) || xmiaa.avaoz(UserInteractiveDeviceButton.Other2) || xmiaa.avaoz(UserInteractiveDeviceButton.NotRecognized);

            #region Primary user interactive device button

            // The primary button takes precedence when several buttons are reported at once.
            if (primaryUserInteractiveDeviceButton)
            {
                // Button pressed.
                if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonDown)
                {
                    // Store button press point.
                    xmiab = m_iMouseX;
                    // The press point is kept so SetItemDragStartPosition can later work out the
                    // drag offset from it.
                    xmiac = m_iMouseY;

                    // Change state only, if the button really was pressed.
                    xmhzw = InteractionState.Selecting;
                }
                // Button clicked.
                else if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonClicked)
                {
                    xmhzw = InteractionState.Selected;
                    // Marks that a completed button action happened; HandleNotOver clears it and
                    // xfscn uses it to decide on the over-off event.
                    xmhzz = true;
                }
                // Button doubleclicked.
                else if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonDoubleClicked)
                {
                    xmhzw = InteractionState.Open;
                    xmhzz = true;
                }
                // Button released.
                else if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonUp)
                {
                    xmhzw = InteractionState.Release;
                    xmhzz = true;
                }
            }
            #endregion
            #region Secondary user interactive device button

            else if (secondaryUserInteractiveDeviceButton)
            {
                // Secondary user interactive device button pressed.
                if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonDown)
                {
                    // Store button press point.
                    xmiab = m_iMouseX;
                    xmiac = m_iMouseY;

                    // Change state only, if the button really was pressed.
                    xmhzw = InteractionState.ContextMenuSelecting;
                }
                // Secondary user interactive device button clicked.
                else if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonClicked)
                {
                    xmhzw = InteractionState.ContextMenuSelected;
                    xmhzz = true;
                }
                // Secondary user interactive device button doubleclicked.
                else if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonDoubleClicked)
                {
                    xmhzw = InteractionState.ContextMenuOpen;
                    xmhzz = true;
                }
                // Secondary ser interactive device button released.
                else if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonUp)
                {
                    xmhzw = InteractionState.ContextMenuRelease;
                    xmhzz = true;
                }
            }
            #endregion
            #region Other user interactive device button

            else if (otherUserInteractiveDeviceButton)
            {
                // Other user interactive device button pressed.
                if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonDown)
                {
                    // Store button press point.
                    xmiab = m_iMouseX;
                    xmiac = m_iMouseY;

                    // Change state only, if the button really was pressed.
                    xmhzw = InteractionState.OtherUserInteractiveDeviceButtonSelecting;
                }
                // Other user interactive device button clicked.
                else if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonClicked)
                {
                    xmhzw = InteractionState.OtherUserInteractiveDeviceButtonSelected;
                    xmhzz = true;
                }
                // Other user interactive device button doubleclicked.
                else if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonDoubleClicked)
                {
                    xmhzw = InteractionState.OtherUserInteractiveDeviceButtonOpen;
                    xmhzz = true;
                }
                // OtherUserInteractiveDevice button released.
                else if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonUp)
                {
                    xmhzw = InteractionState.OtherUserInteractiveDeviceButtonRelease;
                    xmhzz = true;
                }
            }
            #endregion


            // Default case.
            if (xmhzw == InteractionState.Idle)
                xmhzw = InteractionState.IdleOver;


            // A move after release drops back to hover, so Release lasts for only one event.
            if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.Moved && xmhzw == InteractionState.Release)
                xmhzw = InteractionState.IdleOver;
        }


        /// <summary>
        /// Handles the cases where mouse is not over.
        /// </summary>
        protected virtual void HandleNotOver()
        {
            // While pressed, dragging, resizing or rotating, leaving the object keeps the state,
            // so a drag survives the pointer slipping off; only a button up or down ends it.
            if ((xmhzw == InteractionState.Selecting || xmhzw == InteractionState.ContextMenuSelecting || xmhzw == InteractionState.OtherUserInteractiveDeviceButtonSelecting || xmhzw == InteractionState.Drag || xmhzw == InteractionState.Resize || xmhzw == InteractionState.Rotate)
                && m_userInteractiveDeviceEventType != UserInteractiveDeviceEventType.ButtonUp
                && m_userInteractiveDeviceEventType != UserInteractiveDeviceEventType.ButtonDown)
                return;


            // Any other event outside the object ends the interaction.
            xmhzw = InteractionState.Idle;

            // Button events outside the object clear the completed-action flag; plain moves leave
            // it set.
            if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonClicked ||
                m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonDoubleClicked ||
                m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonDown ||
                m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonUp)
                xmhzz = false;
        }


        /// <summary>
        /// Set drag start parameters.
        /// </summary>
        protected virtual void SetItemDragStartPosition()
        {
            // Offset from the press point to the current position. For example, a press at (100,
            // 50) and the mouse now at (90, 40) gives (10, 10).
            xmiaf = xmiab - m_iMouseX;
            xmiag = xmiac - m_iMouseY;
            xmiad = xmiab;
            xmiae = xmiac;
        }


        /// <summary>
        /// Sets cursor shape.
        /// </summary>
        public virtual void SetProperCursor()
        {
            // User selection.
            if (xmhzw == InteractionState.Selecting)
            {
                // Change cursor.
                SetChartCursor(MouseCursors.Hand);
            }
                // Default cursor.
            else if (xmhzw == InteractionState.IdleOver)
                SetChartCursor(MouseCursors.Default);
                // Mouse released.
            else if (xmhzw == InteractionState.Release)
                SetChartCursor(MouseCursors.Default);
        }
        #endregion


        /// <summary>
        /// Chart mouse pointer shape.
        /// </summary>
        /// <param name="cursor">Cursor shape.</param>
        protected virtual void SetChartCursor(System.Windows.Input.Cursor cursor)
        {
            // The cursor changes only when the chart allows internal cursor changes, so an
            // application-set cursor is left alone otherwise.
            if (ExtensionsClass.jdpbu(xmhzi, false) && xmhzi.m_chartOptions.m_bAllowInternalMouseCursorChange)
                xmhzi.cslui(cursor);
        }


        #region StepEvent and related

        /// <summary>
        /// Fires events, if required.
        /// </summary>
        /// <returns>True, if repetition is necessary.</returns>
        internal override bool xfscn()
        {
            // True when an event was raised, which the caller uses to repeat processing.
            bool fireEvents = false;

            // Fire proper events.
            switch (xmhzw)
            {
                case InteractionState.IdleOver:
                    // Over-on is raised only on the move from Idle, not on every hover event.
                    if (xmhzx == InteractionState.Idle)
                        fireEvents = InvokeOverOnEvent();
                    break;
                case InteractionState.Selecting:
                case InteractionState.ContextMenuSelecting:
                case InteractionState.OtherUserInteractiveDeviceButtonSelecting:
                    // Down is raised once per press, only on the actual button-down event and only
                    // when not already in a pressing state.
                    if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonDown)
                        if (xmhzx != InteractionState.Selecting && xmhzx != InteractionState.ContextMenuSelecting && xmhzx != InteractionState.OtherUserInteractiveDeviceButtonSelecting)
                            fireEvents = InvokeButtonDownEvent();
                    break;
                case InteractionState.Release:
                case InteractionState.ContextMenuRelease:
                case InteractionState.OtherUserInteractiveDeviceButtonRelease:
                    if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonUp)
                        if (xmhzx != InteractionState.Release && xmhzx != InteractionState.ContextMenuRelease && xmhzx != InteractionState.OtherUserInteractiveDeviceButtonRelease)
                            fireEvents = InvokeButtonUpEvent();
                    break;
                case InteractionState.Selected:
                case InteractionState.ContextMenuSelected:
                case InteractionState.OtherUserInteractiveDeviceButtonSelected:
                    if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonClicked)
                        if (xmhzx != InteractionState.Selected && xmhzx != InteractionState.ContextMenuSelected && xmhzx != InteractionState.OtherUserInteractiveDeviceButtonSelected)
                            fireEvents = InvokeButtonClickEvent();
                    break;
                case InteractionState.Open:
                case InteractionState.ContextMenuOpen:
                case InteractionState.OtherUserInteractiveDeviceButtonOpen:
                    // Double-click has no previous-state guard, so it is raised on every
                    // double-click event.
                    if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonDoubleClicked)
                        fireEvents = InvokeButtonDoubleClickEvent();
                    break;

            }


            // If not idle, but not fired either.
            if (!fireEvents && xmhzw == InteractionState.Idle)
            {
                // Over-off is raised when leaving a non-idle state, or after a completed action
                // even if the state was already Idle.
                if (xmhzx != InteractionState.Idle || (xmhzz && xmhzx != xmhzw))
                    fireEvents = InvokeOverOffEvent();
            }

            return fireEvents;
        }


        /// <summary>
        /// Invokes mouse over on event.
        /// </summary>
        protected virtual bool InvokeOverOnEvent()
        {
            if (ExtensionsClass.jdpbu(xmhzi, false))
            {
                // Highlighting items are told of the hover change before the mouse event is
                // raised.
                if (GetType().GetInterfaces().Contains(typeof(IHighlightingItemInt)))
                    (this as IHighlightingItemInt).InvokeHighlightedStateChangedEvent(HighlightStateSource.Hover);

                return xmhzi.cslso(MouseOverOn, this, xmiaa.ixalh);
            }
            return false;
        }


        /// <summary>
        /// Invokes mouse over off event.
        /// </summary>
        protected virtual bool InvokeOverOffEvent()
        {
            if (ExtensionsClass.jdpbu(xmhzi, false))
            {
                if (GetType().GetInterfaces().Contains(typeof(IHighlightingItemInt)))
                    (this as IHighlightingItemInt).InvokeHighlightedStateChangedEvent(HighlightStateSource.Hover);

                return xmhzi.cslso(MouseOverOff, this, xmiaa.ixalh);
            }
            return false;
        }


        /// <summary>
        /// Invokes button down event.
        /// </summary>
        protected virtual bool InvokeButtonDownEvent()
        {
            return ExtensionsClass.jdpbu(xmhzi, false) && xmhzi.cslso(MouseDown, this, xmiaa.ixalh);
        }


        /// <summary>
        /// Invokes button click event.
        /// </summary>
        protected virtual bool InvokeButtonClickEvent()
        {
            return ExtensionsClass.jdpbu(xmhzi, false) && xmhzi.cslso(MouseClick, this, xmiaa.ixalh);
        }


        /// <summary>
        /// Invokes button up event.
        /// </summary>
        protected virtual bool InvokeButtonUpEvent()
        {
            return ExtensionsClass.jdpbu(xmhzi, false) && xmhzi.cslso(MouseUp, this, xmiaa.ixalh);
        }


        /// <summary>
        /// Invokes button doubleclick event.
        /// </summary>
        protected virtual bool InvokeButtonDoubleClickEvent()
        {
            return ExtensionsClass.jdpbu(xmhzi, false) && xmhzi.cslso(MouseDoubleClick, this, xmiaa.ixalh);
        }
        #endregion

        #region ToString

        /// <summary>
        /// Converts data into a string.
        /// </summary>
        /// <returns>Data as a string.</returns>
        public override string ToString()
        {
            return ryehn.relyo(38225);
        }
        #endregion

        #region OnPropertyChanged interceptors

        /// <summary>
        /// Intercepts <see cref="UserInteractiveObject.AllowUserInteraction" /> changes.
        /// </summary>
        /// <param name="sender">Dependency object, that property belongs to.</param>
        /// <param name="e">Event arguments.</param>
        internal static void ssbrf(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Throws InvalidCastException if the property is used on an object that is not a
            // UserInteractiveObject.
            UserInteractiveObject chartObject = (UserInteractiveObject)sender;
            bool newValue = (bool)e.NewValue;

            // An unchanged value exits before the update call, so no needless refresh happens.
            if (chartObject.m_bUserInteraction == newValue)
                return;

            chartObject.m_bUserInteraction = newValue;
            chartObject.ckvgs(0u, null);
        }

        /// <summary>
        /// Intercepts EnableCursorTracking changes.
        /// </summary>
        /// <param name="sender">Dependency object, that property belongs to.</param>
        /// <param name="e">Event arguments.</param>
        internal static void ssbrg(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ChartNode.ckvgn<bool>(ref ((UserInteractiveObject)sender).m_bEnableCursorTracking, (bool)e.NewValue);
        }


        /// <summary>
        /// Intercepts Visible changes.
        /// </summary>
        /// <param name="sender">Dependency object, that property belongs to.</param>
        /// <param name="e">Event arguments.</param>
        internal static void ssbrh(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
        }
        #endregion
        #endregion


        #region AllowUserInteraction

        /// <summary>
        /// Gets or sets if user interaction is allowed. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if user interaction is allowed. This is a dependency property.")]
        [DefaultValue(true)]
        public bool AllowUserInteraction
        {
            get
            {
                return (bool)GetValue(AllowUserInteractionProperty);
            }
            set
            {
                SetValue(AllowUserInteractionProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="AllowUserInteraction"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AllowUserInteractionProperty =
            DependencyProperty.Register(ryehn.relyo(4601), typeof(bool), typeof(UserInteractiveObject),
                new PropertyMetadata(true, new PropertyChangedCallback(ssbrf)));
        #endregion
    }
    #endregion
}

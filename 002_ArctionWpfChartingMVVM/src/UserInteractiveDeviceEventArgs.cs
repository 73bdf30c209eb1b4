/*
 * Describes one pointer-device event: which button changed and how, plus position, delta, event
 * kind and pointer id. ButtonState pairs a button with its state, and the event args offer checks
 * on that pair. When WPF MouseEventArgs are attached, setting Handled is mirrored into them.
 */
namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// State of a user interactive device button.
    /// </summary>
    public struct ButtonState
    {
        public UserInteractiveDeviceButton Button;
        public UserInteractiveDeviceButtonState State;

        public ButtonState(UserInteractiveDeviceButton button, UserInteractiveDeviceButtonState state)
        {
            Button = button;
            State = state;
        }

        public override string ToString()
        {
            // None gets its own fixed text, which omits the state.
            if (Button == UserInteractiveDeviceButton.None)
                return string.Format(ryehn.relyo(7954));

            return string.Format(ryehn.relyo(8164), Button, State);
        }
    }

    /// <summary>
    /// Event arguments of a user interactive device (mouse, touch, pen) event.
    /// </summary>
    public class UserInteractiveDeviceEventArgs
    {
        public readonly ButtonState ButtonsState;
        public readonly CoordXY Position;
        public readonly double Delta;
        public readonly UserInteractiveDeviceEventType EventType;
        public readonly uint PointerId;

        private bool m_handled;
        internal System.Windows.Input.MouseEventArgs m_mouseEventArgs;

        public bool Handled
        {
            get
            {
                return m_handled;
            }
            // Setting the flag also marks the attached WPF MouseEventArgs as handled, so WPF
            // treats that routed event as handled. With nothing attached, only the local flag
            // changes.
            set
            {
                m_handled = value;
                if (m_mouseEventArgs != null)
                    m_mouseEventArgs.Handled = m_handled;
            }
        }

        public UserInteractiveDeviceEventArgs(ButtonState buttonsState, CoordXY position, double delta,
            UserInteractiveDeviceEventType eventType, uint pointerId, bool handled = false)
        {
            ButtonsState = buttonsState;
            Position = position;
            Delta = delta;
            // This goes through the property, but m_mouseEventArgs is still null here, so only the
            // local flag is set.
            Handled = handled;
            EventType = eventType;
            PointerId = pointerId;
        }

        /// <summary>
        /// PointerId stays 0 and Handled stays false, and the int delta is widened to double.
        /// </summary>
        public UserInteractiveDeviceEventArgs(UserInteractiveDeviceButton button, UserInteractiveDeviceButtonState state,
            CoordXY point, int delta, UserInteractiveDeviceEventType eventType)
        {
            ButtonsState = new ButtonState(button, state);
            Position = point;
            Delta = delta;
            EventType = eventType;
        }

        public bool IsButtonPressed(UserInteractiveDeviceButton button)
        {
            // The button is tested as bit flags: every bit of the argument must be set in
            // ButtonsState.Button and the state must be Pressed. A combined value therefore
            // matches each of its parts.
            return (ButtonsState.Button & button) == button && ButtonsState.State == UserInteractiveDeviceButtonState.Pressed;
        }

        public bool IsButtonReleased(UserInteractiveDeviceButton button)
        {
            return (ButtonsState.Button & button) == button && ButtonsState.State == UserInteractiveDeviceButtonState.Released;
        }

        internal bool IsPressed()
        {
            return ButtonsState.State == UserInteractiveDeviceButtonState.Pressed;
        }

        /// <summary>
        /// Unlike IsButtonPressed, this requires an exact match of the whole value.
        /// </summary>
        internal bool IsButton(UserInteractiveDeviceButton button)
        {
            return ButtonsState.Button == button;
        }

        public override string ToString()
        {
            return string.Format(ryehn.relyo(8187), Position, ButtonsState, EventType);
        }
    }
}

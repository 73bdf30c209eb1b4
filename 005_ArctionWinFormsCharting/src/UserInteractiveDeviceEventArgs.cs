using Arction.WinForms.Charting;

namespace Arction.WinForms.Charting
{
	/// <summary>
	/// User interactive device arguments.
	/// </summary>
	public class UserInteractiveDeviceEventArgs
	{
		/// <summary>
		/// Button pressed state.
		/// </summary>
		public readonly ButtonState ButtonsState;

		/// <summary>
		/// Mouse position.
		/// </summary>
		public readonly CoordXY Position;

		/// <summary>
		/// Mouse wheel delta.
		/// </summary>
		public readonly double Delta;

		/// <summary>
		/// Gets or sets whether the event is handled. Handled event will prevent default control behavior.
		/// </summary>
		public bool Handled
		{
			get
			{
				return m_handled;
			}
			set
			{
				m_handled = value;
			}
		}

		/// <summary>
		/// User interactive device event type.
		/// </summary>
		public readonly UserInteractiveDeviceEventType EventType;

		/// <summary>
		/// Gets the input device pointer ID.
		/// </summary>
		/// <remarks>Will always be 0 for mouse.</remarks>
		public readonly uint PointerId;

		private bool m_handled;

		/// <summary>
		/// Set by neither constructor shown here; it stays null unless set elsewhere.
		/// </summary>
		internal System.Windows.Forms.MouseEventArgs m_mouseEventArgs;

		/// <summary>
		/// Mouse event args created.
		/// </summary>
		public UserInteractiveDeviceEventArgs(ButtonState buttonsState, CoordXY position, double delta, UserInteractiveDeviceEventType eventType, uint pointerId, bool handled = false)
		{
			ButtonsState = buttonsState;
			Position = position;
			Delta = delta;
			// Goes through the property, which only stores into m_handled.
			Handled = handled;
			EventType = eventType;
			PointerId = pointerId;
		}

		/// <summary>
		/// Mouse event args created.
		/// </summary>
		public UserInteractiveDeviceEventArgs(UserInteractiveDeviceButton button, UserInteractiveDeviceButtonState state, CoordXY point, int delta, UserInteractiveDeviceEventType eventType)
		{
			ButtonsState = new ButtonState(button, state);
			Position = point;
			Delta = delta;
			EventType = eventType;
		}

		/// <summary>
		/// Checks whether the button is pressed.
		/// </summary>
		public bool IsButtonPressed(UserInteractiveDeviceButton button)
		{
			// Button is used as flags: true when every requested bit is set. Passing None (if
			// zero) always matches, so the result then depends only on State.
			if ((ButtonsState.Button & button) == button)
			{
				return ButtonsState.State == UserInteractiveDeviceButtonState.Pressed;
			}
			return false;
		}

		/// <summary>
		/// Checks whether the button is released.
		/// </summary>
		public bool IsButtonReleased(UserInteractiveDeviceButton button)
		{
			if ((ButtonsState.Button & button) == button)
			{
				return ButtonsState.State == UserInteractiveDeviceButtonState.Released;
			}
			return false;
		}

		internal bool IsPressed()
		{
			return ButtonsState.State == UserInteractiveDeviceButtonState.Pressed;
		}

		/// <summary>
		/// Unlike IsButtonPressed, this is an exact match; a combined value does not equal one of
		/// its parts.
		/// </summary>
		internal bool IsButton(UserInteractiveDeviceButton button)
		{
			return ButtonsState.Button == button;
		}

		/// <summary>
		/// Gets the string representation of mouse event args. 
		/// </summary>
		public override string ToString()
		{
			return string.Format(eexkz.snhnm(56574), Position, ButtonsState, EventType);
		}
	}
}

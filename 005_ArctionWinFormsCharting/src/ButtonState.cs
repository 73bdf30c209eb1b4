using Arction.WinForms.Charting;
using Arction.WinForms.Charting.Axes;

namespace Arction.WinForms.Charting
{
	/// <summary>
	/// Buttons state.
	/// </summary>
	public struct ButtonState
	{
		/// <summary>
		/// Pressed mouse button.
		/// </summary>
		public UserInteractiveDeviceButton Button;

		/// <summary>
		/// Pressed state
		/// </summary>
		public UserInteractiveDeviceButtonState State;

		/// <summary>
		/// Button state created.
		/// </summary>
		public ButtonState(UserInteractiveDeviceButton button, UserInteractiveDeviceButtonState state)
		{
			Button = button;
			State = state;
		}

		/// <summary>
		/// Gets the string representation of button state. 
		/// </summary>
		public override string ToString()
		{
			// A None button uses its own text and does not show the state.
			if (Button == UserInteractiveDeviceButton.None)
			{
				return string.Format(eexkz.snhnm(56487));
			}
			return string.Format(eexkz.snhnm(56533), Button, State);
		}
	}
}

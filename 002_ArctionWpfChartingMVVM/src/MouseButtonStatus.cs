/*
 * Captures the pressed or released state of five pointer buttons from a device event, so button
 * states can be compared between events. The constructor reads each button separately, so any
 * combination can be pressed at once. The equality operators compare all five fields.
 * HasAnyButtonPressed reports whether any field is not Released.
 */
using Arction.Wpf.ChartingMVVM.Views.View3D;
using Arction.Wpf.ChartingMVVM.Views.ViewPie3D;
using Arction.Wpf.ChartingMVVM.Views.ViewPolar;
using System;

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// A mouse button status
    /// </summary>
    struct MouseButtonStatus
    {
        UserInteractiveDeviceButtonState left;
        UserInteractiveDeviceButtonState middle;
        UserInteractiveDeviceButtonState right;
        UserInteractiveDeviceButtonState xButton1;
        UserInteractiveDeviceButtonState xButton2;

        public MouseButtonStatus(UserInteractiveDeviceEventArgs deviceState)
        {
            // Primary maps to left, Tertiary to middle, Secondary to right, and Other1 and Other2
            // to the two extra buttons.
            left = deviceState.IsButtonPressed(UserInteractiveDeviceButton.Primary) ? UserInteractiveDeviceButtonState.Pressed : UserInteractiveDeviceButtonState.Released;
            middle = deviceState.IsButtonPressed(UserInteractiveDeviceButton.Tertiary) ? UserInteractiveDeviceButtonState.Pressed : UserInteractiveDeviceButtonState.Released;
            right = deviceState.IsButtonPressed(UserInteractiveDeviceButton.Secondary) ? UserInteractiveDeviceButtonState.Pressed : UserInteractiveDeviceButtonState.Released;
            xButton1 = deviceState.IsButtonPressed(UserInteractiveDeviceButton.Other1) ? UserInteractiveDeviceButtonState.Pressed : UserInteractiveDeviceButtonState.Released;
            xButton2 = deviceState.IsButtonPressed(UserInteractiveDeviceButton.Other2) ? UserInteractiveDeviceButtonState.Pressed : UserInteractiveDeviceButtonState.Released;
        }

        /// <summary>
        /// Two snapshots are equal only when all five states match; for example, left pressed in
        /// one and released in the other makes them unequal.
        /// </summary>
        public static bool operator ==(MouseButtonStatus a, MouseButtonStatus b)
        {
            return a.left == b.left
                && a.middle == b.middle
                && a.right == b.right
                && a.xButton1 == b.xButton1
                && a.xButton2 == b.xButton2;
        }

        /// <summary>
        /// The test is against Released rather than Pressed, so any state other than Released
        /// counts as pressed.
        /// </summary>
        public bool HasAnyButtonPressed()
        {
            return left != UserInteractiveDeviceButtonState.Released ||
                middle != UserInteractiveDeviceButtonState.Released ||
                right != UserInteractiveDeviceButtonState.Released ||
                xButton1 != UserInteractiveDeviceButtonState.Released ||
                xButton2 != UserInteractiveDeviceButtonState.Released;
        }

        public static bool operator !=(MouseButtonStatus a, MouseButtonStatus b)
        { return !(a == b); }

        /// <summary>
        /// Equals uses the struct's default value comparison, which compares the fields, so it
        /// agrees with the == operator.
        /// </summary>
        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return base.ToString();
        }
    }
}

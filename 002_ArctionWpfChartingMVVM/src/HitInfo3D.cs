using System;
using System.Windows;
using System.ComponentModel;

using Arction.Wpf.ChartingMVVM;

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// UserInteractiveObject hit info for 3D.
    /// </summary>
    [Description("UserInteractiveObject hit info for 3D.")]
    internal struct HitInfo3D
    {
        /// <summary>
        /// Object attached to user operation.
        /// </summary>
        [Description("Object attached to user operation.")]
        public Object AttachedObject;

        /// <summary>
        /// Hit distance.
        /// </summary>
        [Description("Hit distance.")]
        public Single Distance;

        /// <summary>
        /// Buttons states.
        /// </summary>
        [Description("Buttons states.")]
        public ButtonState Buttons;
    }
}

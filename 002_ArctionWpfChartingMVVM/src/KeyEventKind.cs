using System.Windows.Forms;
using System.ComponentModel;

using Arction.Wpf.ChartingMVVM;

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Keyboard event types.
    /// </summary>
    [Description("Keyboard event types.")]
    internal enum KeyEventKind : int
    {
        /// <summary>
        /// Key has been pressed down.
        /// </summary>
        [Description("Key has been pressed down.")]
        KeyDown = 0,

        /// <summary>
        /// Key has been released.
        /// </summary>
        [Description("Key has been released.")]
        KeyUp = 1,

        /// <summary>
        /// Key has been pressed.
        /// </summary>
        [Description("Key has been pressed.")]
        KeyPress = 2,
    }
}

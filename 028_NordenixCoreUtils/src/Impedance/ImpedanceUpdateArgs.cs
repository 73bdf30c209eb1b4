using System;

namespace Nordenix.CoreUtils.Impedance
{
    /// <summary>
    /// Event data of the ImpedanceUpdate event.
    /// </summary>
    /// <seealso cref="System.EventArgs" />
    public class ImpedanceUpdateArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the index of measurement.
        /// </summary>
        /// <value>
        /// The index of measurement.
        /// </value>
        public int Index { get; set; }

        /// <summary>
        /// Gets or sets the impedance values.
        /// </summary>
        /// <value>
        /// The impedance values.
        /// </value>
        public double[] Values { get; set; }
    }
}

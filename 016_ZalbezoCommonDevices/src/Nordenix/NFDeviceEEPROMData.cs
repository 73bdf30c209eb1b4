/*
 * A value object for a device's EEPROM data, a PCB version and a serial number. Two instances are
 * equal when both fields match, and Clone copies both fields into a new instance.
 */
using System;

namespace Zalbezo.Common.Devices.Nordenix
{
    public class NFDeviceEEPROMData : ICloneable, IEquatable<NFDeviceEEPROMData>
    {
        #region Public Properties

        public int PCBVersion { get; set; }

        public int Serial { get; set; }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Returns false for null and true for the same reference. Otherwise it compares the two
        /// integer fields. Object.Equals and GetHashCode are not overridden, so hash-based
        /// collections still compare by reference.
        /// </summary>
        public bool Equals(NFDeviceEEPROMData other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            return PCBVersion == other.PCBVersion && Serial == other.Serial;
        }

        public object Clone()
        {
            var copy = new NFDeviceEEPROMData { Serial = this.Serial, PCBVersion = this.PCBVersion };

            return copy;
        }

        #endregion
    }
}

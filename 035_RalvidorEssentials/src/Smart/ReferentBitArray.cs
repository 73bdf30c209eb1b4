using System;
using System.Collections.Generic;

namespace Ralvidor.Essentials.Smart {
    /// <summary>
    /// Represents the set of active electrodes for SIGNAL/2 devices.
    /// </summary>
    public class ReferentBitArray : ElectrodeBitArray, ICloneable {
        /// <summary>
        /// Creates a new empty instance of the class.
        /// </summary>
        public ReferentBitArray() {
        }

        /// <summary>
        /// Creates a new instance of the class.
        /// </summary>
        /// <param name="bitslow">Lower 4 bytes of the set.</param>
        /// <param name="bitshigh">Upper 4 bytes of the set.</param>
        public ReferentBitArray(uint bitslow, uint bitshigh)
            : base(bitslow, bitshigh) {
        }

        /// <summary>
        /// Creates a new instance of the class.
        /// </summary>
        /// <param name="bits">All 8 bytes of the set.</param>
        /// <param name="Mode24BitEnabled">Works in 24-bit mode or not.</param>
        public ReferentBitArray(uint bits, bool Mode24BitEnabled)
            : base(bits, Mode24BitEnabled) {
        }

        /// <summary>
        /// Creates a new instance of the class.
        /// </summary>
        /// <param name="uidList">List of reference electrodes.</param>
        /// <param name="Version">Version of the protocol.</param>
        public ReferentBitArray(UID[] uidList, int Version) {
            // The byte layout depends on the protocol version, so the same version must be passed
            // back to GetUIDS to get the same electrodes.
            rbytes = GetBytesForChannels(uidList, Version);
        }

        /// <summary>
        /// Creates a new instance of the class.
        /// </summary>
        /// <param name="uid">Reference electrodes.</param>
        /// <param name="Version">Version of the protocol.</param>
        public ReferentBitArray(UID uid, int Version) {
            // A single electrode is wrapped in a one-element array so it follows the same encoding
            // path as a list.
            rbytes = GetBytesForChannels(new UID[] { uid }, Version);
        }

        /// <summary>
        /// Creates a new instance of the class.
        /// </summary>
        /// <param name="_bytes">The bit array.</param>
        public ReferentBitArray(byte[] _bytes) {
            // A null or empty input leaves rbytes null rather than holding an empty array.
            rbytes = null;
            if (_bytes != null) {
                if (_bytes.Length != 0) {
                    // The input is copied element by element, so later changes to the caller's
                    // array do not affect this set.
                    rbytes = new byte[_bytes.Length];
                    for (int c = 0; c < _bytes.Length; c++)
                        rbytes[c] = _bytes[c];
                }
            }
        }

        /// <summary>
        /// Returns the list of selected electrodes.
        /// </summary>
        /// <param name="Version">Version of the protocol.</param>
        /// <returns>List of electrodes.</returns>
        public List<UID> GetUIDS(int Version) {
            // The result is only meaningful when the version matches the one used to build the
            // bytes.
            return GetChannelsForBytes(rbytes, Version);
        }
    }
}

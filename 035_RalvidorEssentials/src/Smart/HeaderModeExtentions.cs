namespace Ralvidor.Essentials.Smart {
    /// <summary>
    /// Represents the operation mode for heagsets.
    /// </summary>
    public static class HeaderModeExtentions {
        /// <summary>
        /// Checks if the mode is extended.
        /// </summary>
        /// <param name="mode">Headset operation mode.</param>
        /// <returns>True if the mode is extended.</returns>
        public static bool IsExtended(this SmartHeaderMode mode) {
            // The mask 240 is 0xF0, so any bit set in the upper four bits of the mode byte makes
            // it extended; a value of 0x10 qualifies and 0x0F does not.
            return ((byte) mode & 240) > 0;
        }
    }
}

/*
 * Byte flags; UserAction (0x0F) covers the user bits 0x02–0x08 and the unnamed bit 0x01, but not
 * Init or Internal.
 */
using System;

namespace Ralvidor.Essentials
{
    [Flags]
    public enum EnumOptions : byte
    {
        DoesNotMatter = 0,
        Init = 16,
        ForcedLongDetected = 64,
        Internal = 128,
        UserVendorGallerySelection = 0x02,
        UserProtocolGallerySelection = 0x04,
        UserScanButtonClick = 0x08,
        UserAction = 0x0F
    }
}

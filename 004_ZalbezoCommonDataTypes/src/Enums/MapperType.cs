/*
 * Two MIDI mapper kinds.
 */
namespace Zalbezo.Common.DataTypes.Enums
{
    public enum MapperType
    {
        MIDIStaticMapper = 0,
        MIDIAutoThreshold = 1
    }
}

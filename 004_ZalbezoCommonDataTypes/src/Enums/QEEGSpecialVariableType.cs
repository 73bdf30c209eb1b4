/*
 * Special qEEG variable kinds; QeegVariable accepts SCC and PH only for channel pairs and the
 * others only for single channels.
 */
namespace Zalbezo.Common.DataTypes.Enums
{
    public enum QEEGSpecialVariableType
    {
        MagV = 0,
        RelV = 1,
        PKF = 2,
        SCC = 3,
        PH = 4
    }
}

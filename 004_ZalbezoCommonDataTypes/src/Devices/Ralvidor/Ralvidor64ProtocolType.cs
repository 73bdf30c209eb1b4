/*
 * Byte-backed values with implicit numbering 0, 1 and 2.
 */
namespace Zalbezo.Common.DataTypes.Devices.Ralvidor
{
    //Taken From Ralvidor650_SDK_API.H
    public enum Ralvidor64ProtocolType : byte
    {
        FDTI,
        SmartBCI,
        SmartAIRSmartBCI
    }
}

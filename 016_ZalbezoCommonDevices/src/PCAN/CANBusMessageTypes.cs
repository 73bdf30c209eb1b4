namespace Zalbezo.Common.Devices.Nordenix
{
    /// <summary>Message type, the low byte of a Nordenix CAN identifier.</summary>
    public enum CANBusMessageTypes : byte
    {
        /// <summary>No frame arrived before the receive timeout.</summary>
        None = 0x00,
        /// <summary>Host broadcast; every device answers with its type and serial in the identifier.</summary>
        Identify = 0x01,
        Control = 0x02,
        Blink = 0x03,
        StartEEG = 0x10,
        StopEEG = 0x11,
        ADData1 = 0x12,
        ADData2 = 0x13,
        ADData3 = 0x14,
        ADData4 = 0x15,
        ADData5 = 0x16,
        ADData6 = 0x17,
        ADData7 = 0x18,
        ADData8 = 0x19,
        ADData9 = 0x1A,
        ADData10 = 0x1B,
        ImpedanceMode = 0x20,
        ImpedaceCh1 = 0x21,
        ImpedaceCh2 = 0x22,
        ImpedaceCh3 = 0x23,
        ImpedaceCh4 = 0x24,
        ImpedaceCh5 = 0x25,
        ImpedaceCh6 = 0x26,
        ImpedaceCh7 = 0x27,
        ImpedaceCh8 = 0x28,
        ImpedaceCh9 = 0x29,
        ImpedaceCh10 = 0x2A,
        PortAOut = 0x30,
        SPIWordTransaction = 0x31,
        EEPROMRead = 0x40,
        ReadEEPROMData = 0x41,
        GetRegisterData = 0x42,
        SendRegisterData = 0x43,
        SendSlaveRegister = 0x44,
        SendSingleAtoDMsg = 0x45,
        ReceivedFilterTestData = 0x46
    }

    /// <summary>SPI devices on a QCheck unit, addressed in byte 0 of an SPI word transaction.</summary>
    public enum MiniCheckTrodeSpiDevices : byte
    {
        AD5663Current = 0x01,
        AD7680VContact = 0x02,
        AD7680ViSense = 0x03
    }
}

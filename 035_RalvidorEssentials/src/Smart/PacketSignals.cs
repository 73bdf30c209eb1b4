/*
 * Decodes a signal packet by choosing a layout decoder from the packet type and the exact payload
 * length, then letting that decoder parse the whole raw buffer. The decoder is held in DeviceData,
 * and the two getters read its service and signal arrays by index. When no decoder fits,
 * DeviceData stays null and every read returns 0.
 */
using System;

namespace Ralvidor.Essentials.Smart
{
    public class PacketSignals : PacketData
    {
        /// <summary>
        /// Null whenever the type or the length matched none of the constructor's cases.
        /// </summary>
        private SignalDataPackBase DeviceData = null;

        /// <summary>
        /// An out-of-range index and a missing decoder both return 0, so a caller cannot tell a
        /// real zero sample from an absent one.
        /// </summary>
        public int GetServiceData(int Index)
        {
            if (DeviceData != null)
            {
                if (Index >= 0 && Index < DeviceData.ServiceData.Length)
                    return DeviceData.ServiceData[Index];
            }
            return 0;
        }

        public int GetSignalData(int Index)
        {
            if (DeviceData != null)
            {
                if (Index >= 0 && Index < DeviceData.Signal.Length)
                    return DeviceData.Signal[Index];
            }
            return 0;
        }

        public PacketSignals(byte[] contents) : base(contents)
        {
            var datalen = GetDataLength();
            // Each case accepts only one exact payload length. A packet of the right type but
            // another length gets no decoder rather than a partly read one. The same length can
            // appear under different types, such as 202 for PACK_SIGNALS_64 and PACK_SIGNALS_32x2,
            // because the type is checked first.
            switch (this.packetType)
            {
                case SmartConst.PacketType.PACK_SIGNALS:
                    {
                        if (datalen == SignalDataPackBCI.PACKETDATASIZE)
                            DeviceData = new SignalDataPackBCI();
                        break;
                    }
                case SmartConst.PacketType.PACK_SIGNALSBTEX:
                    {
                        // PACK_SIGNALSBTEX serves two layouts told apart by length: 81 bytes
                        // selects the 24-channel decoder and 106 bytes selects the BTEx decoder.
                        if (datalen == SignalDataPack24.PACKETDATASIZE) 
                            DeviceData = new SignalDataPack24();
                        else if (datalen == SignalDataPackBTEx.PACKETDATASIZE)
                            DeviceData = new SignalDataPackBTEx();
                        break;
                    }
                case SmartConst.PacketType.PACK_SIGNALS_2:
                    {
                        if (datalen == 8)
                            DeviceData = new SignalDataPackBFB();
                        break;
                    }
                case SmartConst.PacketType.PACK_SIGNALS_6:
                    {
                        if (datalen == 23)
                            DeviceData = new SignalDataPack6();
                        break;
                    }
                case SmartConst.PacketType.PACK_SIGNALS_16:
                    {
                        if (datalen == 56)
                            DeviceData = new SignalDataPack16();
                        break;
                    }
                case SmartConst.PacketType.PACK_SIGNALS_24:
                    {
                        if (datalen == SignalDataPack24.PACKETDATASIZE)
                            DeviceData = new SignalDataPack24();
                        break;
                    }
                case SmartConst.PacketType.PACK_SIGNALS_32:
                    {
                        if (datalen == SignalDataPack32.PACKETDATASIZE)
                            DeviceData = new SignalDataPack32();
                        break;
                    }
                case SmartConst.PacketType.PACK_SIGNALS_64:
                    {
                        if (datalen == 202)
                            DeviceData = new SignalDataPack64();
                        break;
                    }
                case SmartConst.PacketType.PACK_SIGNALS_64x8:
                    {
                        if (datalen == 1546)
                            DeviceData = new SignalDataPack64x8();
                        break;
                    }
                case SmartConst.PacketType.PACK_SIGNALS_32x8:
                    {
                        if (datalen == 778)
                            DeviceData = new SignalDataPack32x8();
                        break;
                    }
                case SmartConst.PacketType.PACK_SIGNALS_24x2:
                    {
                        if (datalen == 153)
                            DeviceData = new SignalDataPack24x2();
                        break;
                    }
                case SmartConst.PacketType.PACK_SIGNALS_32x2:
                    {
                        if (datalen == 202)
                            DeviceData = new SignalDataPack32x2();
                        break;
                    }
                case SmartConst.PacketType.PACK_SIGNALS_32x4:
                    {
                        if (datalen == 394)
                            DeviceData = new SignalDataPack32x4();
                        break;
                    }
                // Types without a case, including PACK_SIGNALS_4, PACK_SIGNALS_8 and
                // PACK_SIGNALS_8b, end up here.
                default:
                    {
                        this.DeviceData = null;
                        break;
                    }
            }

            if (DeviceData != null)
            {
                // The full packet is passed rather than Data, because each decoder's positions are
                // offsets from the start of the packet, header included.
                DeviceData.SetData(contents);
            }
        }
    }
}

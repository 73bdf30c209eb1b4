/*
 * Gathers the protocol's fixed values and small lookups: packet framing bytes and offsets,
 * Bluetooth name IDs, gain code conversions, a signal packet test, and the mapping from device
 * names and firmware version numbers to a ProtocolMode. Everything is static and keeps no state.
 * The name lookup returns a mode, the version functions turn a mode into a version and back, and
 * the remaining flags are direct checks on version numbers.
 */
using System;

namespace Ralvidor.Essentials.Smart
{
	/// <summary>
	/// Constants for the Smart protocol
	/// </summary>
	public static partial class SmartConst
	{
        //handshake structure - see the SmartProtocol
        public const byte START_DELIMITER = 0xa5;
        public const byte END_DELIMITER = 0x5a;

        /// <summary>
        /// Has the same value as START_DELIMITER, so a single 0xa5 byte alone does not show which
        /// of the two it marks.
        /// </summary>
        public const byte SERVICE_DATA_MARKER = 0xa5;

        /// <summary>
        /// Packet Length Constraints
        /// </summary>
        public const int PacketHeaderLength = 4;

        /// <summary>
        /// Offsets into the raw packet: type at 1, data type at 2, status at 3, checksum at 4 and
        /// payload from 5. The signal decoders use these same absolute offsets.
        /// </summary>
        public const int PacketTypePosition = 1;
        public const int PacketDataTypePosition = 2;
        public const int PacketStatusPosition = 3;
        public const int PacketCheckSumPosition = 4;
        public const int DataPosition = 5; //datalen = totallength - 5 bytes; totallength = 5 + datalength
        
        /// <summary>
        /// The minimum equals DataPosition, so the shortest packet carries the header and checksum
        /// with an empty payload.
        /// </summary>
        public const int CONTENTS_LENGTH_MIN = 5;
        public const int CONTENTS_LENGTH_MAX = 200;

        #region BlueTooth
        // Service names for discovery
        public const string BT_SmartDRYDeviceBaseID = "SMARTDRY";
        /// <summary>
        /// GetProtocolModeForCommonBTDevice matches these IDs against a name that is upper-cased
        /// and stripped of spaces, so the IDs must stay upper case with no spaces.
        /// </summary>
        public const string BT_SmartBCIDeviceBaseID = "SMARTBCI";
        public const string BT_SmartBFB_DeviceBaseID = "SMARTBFB";
        public const string BT_RalvidorBFB_DeviceBaseID = "MITSARBFB";
        public const string BT_MindTrainer_DeviceBaseID = "MINDTRAINER";
        public const string BT_RalvidorBTDeviceBaseID = "RALVIDOR";
        public const string BT_MtsrBTDeviceBaseID = "MTSR";
        public const string BT_SmartSilabsDeviceBaseID = "SBCI";
        public const string BT_BFBSilabsDeviceBaseID = "MBFB";
        #endregion

        #region Utils
        /// <summary>
        /// 0-ADSGain in uV 
        /// </summary>
        /// <param name="GainIndex"></param>
        /// <returns></returns>
        public static float GetStandardUnitsPerSample(int GainIndex)
        {
            // Returns 1 / (1.864 × gain factor), using the same code-to-factor table as
            // GainCodeToFactor. Code 3 gives 1 / 7.456 ≈ 0.134. Unknown codes, including 6, fall
            // back to factor 12, the same as code 0, which gives about 0.0447.
            float microvoltsPerUnit = (float)1.864;
            switch (GainIndex)
            {
                case 1:
                    return 1f / (microvoltsPerUnit * 1f);
                case 2:
                    return 1f / (microvoltsPerUnit * 2f);
                case 3:
                    return 1f / (microvoltsPerUnit * 4f);
                case 4:
                    return 1f / (microvoltsPerUnit * 6f);
                case 5:
                    return 1f / (microvoltsPerUnit * 8f);
                case 0:
                    return 1f / (microvoltsPerUnit * 12f);
                case 7:
                    return 1f / (microvoltsPerUnit * 24f);
                default: return 1f / (microvoltsPerUnit * 12f);
            }
        }

        public static float GainCodeToFactor(int Index)
        {
            // Code 0 means 12, codes 1 to 5 mean 1, 2, 4, 6 and 8, and code 7 means 24. Code 6 and
            // any other value fall back to 12.
            switch (Index)
            {
                case 1:
                    return (float)1.0;
                case 2:
                    return (float)2.0;
                case 3:
                    return (float)4.0;
                case 4:
                    return (float)6.0;
                case 5:
                    return (float)8.0;
                case 0:
                    return (float)12.0;
                case 7:
                    return (float)24.0;
                default: return (float)12.0;
            }
        }

        /// <summary>
        /// An extension method on PacketType. It also returns true for PACK_SIGNALS_4,
        /// PACK_SIGNALS_8 and PACK_SIGNALS_8b, which PacketSignals sends to its default case with
        /// no decoder. PACK_SIGNALS_8x8 is not listed, so it returns false.
        /// </summary>
        public static bool IsSignalPacket(this PacketType packettype)
        {
            switch (packettype) 
            {
                case PacketType.PACK_SIGNALS:
                case PacketType.PACK_SIGNALSBTEX:
                case PacketType.PACK_SIGNALS_2:
                case PacketType.PACK_SIGNALS_4:
                case PacketType.PACK_SIGNALS_6:
                case PacketType.PACK_SIGNALS_8:
                case PacketType.PACK_SIGNALS_8b:
                case PacketType.PACK_SIGNALS_16:
                case PacketType.PACK_SIGNALS_24:
                case PacketType.PACK_SIGNALS_32:
                case PacketType.PACK_SIGNALS_64:
                case PacketType.PACK_SIGNALS_64x8:
                case PacketType.PACK_SIGNALS_32x4:
                case PacketType.PACK_SIGNALS_32x8:
                case PacketType.PACK_SIGNALS_24x2:
                case PacketType.PACK_SIGNALS_32x2:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns protocol mode for the given device name.
        /// </summary>
        /// <param name="BTDeviceName"></param>
        /// <param name="SmartAIRMode"></param>
        /// <returns></returns>
        public static ProtocolMode GetProtocolModeForCommonBTDevice(string BTDeviceName, bool SmartAIRMode)
        {
            // Order matters because the first match wins: SMARTBFB and SMARTDRY come before
            // RALVIDOR and MTSR, and a name containing several IDs takes the earliest one listed.
            var deviceList = new System.Collections.Generic.List<string>();
            deviceList.Add(BT_BFBSilabsDeviceBaseID);
            deviceList.Add(BT_SmartBCIDeviceBaseID);
            deviceList.Add(BT_SmartSilabsDeviceBaseID);
            deviceList.Add(BT_MtsrBTDeviceBaseID);
            deviceList.Add(BT_MindTrainer_DeviceBaseID);
            deviceList.Add(BT_SmartBFB_DeviceBaseID);
            deviceList.Add(BT_RalvidorBFB_DeviceBaseID);
            deviceList.Add(BT_RalvidorBTDeviceBaseID);
            deviceList.Add(BT_SmartDRYDeviceBaseID);

            // "Smart Bfb 07" becomes "SMARTBFB07". The loop then skips MBFB, SMARTBCI, SBCI, MTSR
            // and MINDTRAINER and stops at SMARTBFB, which gives SmartBFB. A null name throws
            // here.
            string targettodetect = BTDeviceName.Replace(" ", "").ToUpper();
            string detecteddevice = null;

            foreach (var device in deviceList)
            {
                if (targettodetect.Contains(device))
                {
                    detecteddevice = device;
                    break;
                }
            }

            // A name that matches no ID stays Undefined.
            var protocolMode = ProtocolMode.Undefined;
            if (detecteddevice == BT_SmartBCIDeviceBaseID || detecteddevice == BT_SmartSilabsDeviceBaseID || detecteddevice == BT_SmartDRYDeviceBaseID)
                protocolMode = ProtocolMode.SmartOriginal;
            else if (detecteddevice == BT_MindTrainer_DeviceBaseID || detecteddevice == BT_RalvidorBFB_DeviceBaseID 
                || detecteddevice == BT_SmartBFB_DeviceBaseID || detecteddevice == BT_BFBSilabsDeviceBaseID)
                protocolMode = ProtocolMode.SmartBFB;
            else if (detecteddevice == BT_MtsrBTDeviceBaseID)
                protocolMode = ProtocolMode.Smart201;
            else if (detecteddevice == BT_RalvidorBTDeviceBaseID)
            {
                // With SmartAIRMode set, RALVIDOR devices stay Undefined and the caller must work
                // out the mode another way.
                if (SmartAIRMode)
                    protocolMode = ProtocolMode.Undefined;
                else
                    protocolMode = ProtocolMode.Smart201;
            }

            return protocolMode;
        }

        /// <summary>
        /// Gives one representative version for each mode and 0 for Undefined. Fed back into
        /// GetProtocolModeForVersion, 93, 94 and 97 return SmartOriginal, Smart201 and SmartBFB
        /// again, while 0 falls to the default SmartOriginal rather than Undefined.
        /// </summary>
        public static int GetCommonVersionForProtocolMode(ProtocolMode protocolMode)
        {
            switch (protocolMode)
            {
                case ProtocolMode.SmartOriginal: return 93;
                case ProtocolMode.Smart201: return 94;
                case ProtocolMode.SmartBFB: return 97;
                default: return 0;
            }
        }

        public static ProtocolMode GetProtocolModeForVersion(int version)
        {
            switch (version)
            {
                case 81: case 82: case 83: case 86: case 87: case 88: case 89: case 90: case 91: case 92: case 93: case 96: case 98: case 100:
                    return ProtocolMode.SmartOriginal;
                case 80: case 84: case 85: case 94: case 95: case 99:
                    return ProtocolMode.Smart201;
                case 97: case 120: case 121: case 122:
                    return ProtocolMode.SmartBFB;
                // Any unlisted version, including 0 or a negative number, is treated as
                // SmartOriginal, so this function never returns Undefined.
                default:
                    return ProtocolMode.SmartOriginal;
            }
        }

        /// <summary>
        /// Only version 97 counts for this check and for the indexed referents check below.
        /// </summary>
        public static bool IsSmartInBioMode(int version) { return (version == 97); }

        public static bool AreSmartReferentsIndexed(int version) { return (version == 97); }

        /// <summary>
        /// Accepts nine versions. Versions 97 and 120 to 122 belong to SmartBFB in
        /// GetProtocolModeForVersion, while Smart201 versions such as 94 are not accepted.
        /// </summary>
        public static bool IsSmartVersion(int version)
        {
            return version == 92 || version == 93 || version == 96 || version == 97 || version == 98 || version == 100 || version == 120 || version == 121 || version == 122;
        }
        #endregion
    }
}

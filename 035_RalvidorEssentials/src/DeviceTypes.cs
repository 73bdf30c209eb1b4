/*
 * Extension helpers and small value types for device metadata. Operation modes expose a processing
 * sub-mode and a 16-bit identifier packed into the same value. Protocol classes are sorted into
 * transport kinds and required libraries, either by bit masks or by explicit membership lists.
 * Power supply modes pack a condition, a battery percent and a real-percent flag, and are
 * converted to and from coarse battery levels. The file also holds a separator-agnostic double
 * parser and a struct that joins a 16-bit value from separately arriving bytes.
 */
using System;
using System.Xml.Serialization;


namespace Ralvidor.Essentials
{
    public static class ReferentOperationModeExtentions
    {
        public static ReferentOperationMode ProcessingMode(this ReferentOperationMode mode) { return mode & ReferentOperationMode.ProcessingModeMask; }

        /// <summary>
        /// The low 16 bits are the identifier: 0x00030005 gives 5.
        /// </summary>
        public static UID GetUID(this ReferentOperationMode mode) { return (UID)((int)mode & 0xFFFF); }

        public static bool IsLinked(this ReferentOperationMode refmode)
        {
            return
                (refmode == ReferentOperationMode.LinkedElectrodes) ||
                (refmode == ReferentOperationMode.LinkedElectrodesEx) ||
                (refmode == ReferentOperationMode.LinkedCH2CH4);
        }
    }

    public static class EssentialsConst
    {
        public static bool RestrictionsDebug = false;

        /// <summary>
        /// The decimal separator is chosen per string: any comma makes comma the separator,
        /// otherwise dot, so "1,5" and "1.5" both give 1.5. Null, empty or unparsable input returns
        /// null.
        /// </summary>
        public static double? StringToDoubleUniversal(this string svalue)
        {
            if (String.IsNullOrEmpty(svalue)) return null;
            string Separator = ".";
            if (svalue.Contains(",")) Separator = ",";
            System.Globalization.CultureInfo enGB;
            // A newly constructed CultureInfo is writable, which the next line relies on when it
            // changes the separator.
            enGB = new System.Globalization.CultureInfo("en-GB");
            enGB.NumberFormat.NumberDecimalSeparator = Separator;
            System.Globalization.NumberStyles styles = System.Globalization.NumberStyles.Float;

            double dresult = 0;
            bool parsed = Double.TryParse(svalue, styles, enGB, out dresult);
            if (parsed)
                return dresult;
            else
                return null;
        }
    }

    /// <summary>
    /// Assembles a 16-bit value from a high byte and a later low byte. Value changes only in
    /// SetLow, so SetHigh must come first: SetHigh(0x01) then SetLow(0x2C) gives 300.
    /// </summary>
    public struct HalfSplitValue
    {
        ushort TempValue;
        public ushort Value;

        public void SetHigh(byte b)
        {
            // Clears the low byte, so a low byte from the previous pair cannot leak into the next
            // value.
            TempValue = (ushort)(b << 8);
        }
        public void SetLow(byte b)
        {
            TempValue = (ushort)((TempValue & 0xFF00) | b);
            Value = TempValue;
        }
        public void Reset()
        {
            TempValue = 0;
            Value = 0;
        }
    }

    public static class ProtocolClassExtentions
    {
        /// <summary>
        /// Each mask test is true when the class shares any bit with the mask, so one class can
        /// pass several of them.
        /// </summary>
        public static bool IsFTDI(this ProtocolClassID protocolClass)
        {
            return (protocolClass & ProtocolClassID.FTDI_MASK_) != 0;
        }

        public static bool IsBluetooth(this ProtocolClassID protocolClass)
        {
            return (protocolClass & ProtocolClassID.BLUETOOTH_MASK_) != 0;
        }

        public static bool IsAnyBluetooth(this ProtocolClassID protocolClass)
        {
            return (protocolClass & ProtocolClassID.BLUETOOTH_ANY_MASK_) != 0;
        }

        public static bool IsBLE(this ProtocolClassID protocolClass)
        {
            return (protocolClass & ProtocolClassID.BLE_MASK_) != 0;
        }

        public static bool IsSilabs(this ProtocolClassID protocolClass)
        {
            return ((protocolClass & ProtocolClassID.SILABS_MASK_) != 0);
        }

        public static bool IsSimulator(this ProtocolClassID protocolClass)
        {
            return protocolClass == ProtocolClassID.SIM;
        }

        public static bool IsLAN(this ProtocolClassID protocolClass)
        {
            return ((protocolClass & ProtocolClassID.LAN_MASK_) != 0);
        }

        /// <summary>
        /// Unlike IsLongIdentify, this includes the VCOM low-level class and leaves out both
        /// low-level BT classes.
        /// </summary>
        public static bool IsLongDetection(this ProtocolClassID protocolClass)
        {
            return protocolClass == ProtocolClassID.SMART_LOWLEVEL_IP || protocolClass == ProtocolClassID.SMART_LOWLEVEL_SILABS || protocolClass == ProtocolClassID.SMART_LOWLEVEL_VCOM || protocolClass == ProtocolClassID.SMART_BLE || protocolClass == ProtocolClassID.MKS_BLE ||  protocolClass == ProtocolClassID.CALIBRI_BLE_LIB || protocolClass == ProtocolClassID.NONIN_BLE;
        }

        public static bool IsLongIdentify(this ProtocolClassID protocolClass)
        {
            return
                (protocolClass == ProtocolClassID.SMART_LOWLEVEL_BT) ||
                (protocolClass == ProtocolClassID.SMART_LOWLEVEL_IP) ||
                (protocolClass == ProtocolClassID.SMART_LOWLEVEL_SILABS) ||
                (protocolClass == ProtocolClassID.SMART_BLE) ||
                (protocolClass == ProtocolClassID.MKS_BLE) ||
                (protocolClass == ProtocolClassID.CALIBRI_BLE_LIB) ||
                (protocolClass == ProtocolClassID.NONIN_LOWLEVEL_BT) ||
                (protocolClass == ProtocolClassID.NONIN_BLE);
        }

        public static bool SupportsFirmwareUpdate(this ProtocolClassID protocolClass)
        {
            return protocolClass == ProtocolClassID.FTDI || protocolClass == ProtocolClassID.SMART_LOWLEVEL_VCOM;
        }

        public static bool RequiresSmartLowLevelLibrary(this ProtocolClassID protocolClass)
        {
            return
                (protocolClass == ProtocolClassID.SMART_LOWLEVEL_BT) ||
                (protocolClass == ProtocolClassID.SMART_LOWLEVEL_IP) ||
                (protocolClass == ProtocolClassID.SMART_LOWLEVEL_SILABS) ||
                (protocolClass == ProtocolClassID.SMART_LOWLEVEL_VCOM) ||
                (protocolClass == ProtocolClassID.NONIN_LOWLEVEL_BT);
        }

        /// <summary>
        /// Same as the FTDI mask test, plus SMART_LOWLEVEL_SILABS.
        /// </summary>
        public static bool RequiresFTDILibrary(this ProtocolClassID protocolClass)
        {
            return ((protocolClass & ProtocolClassID.FTDI_MASK_) > 0) || (protocolClass == ProtocolClassID.SMART_LOWLEVEL_SILABS);
        }

        public static bool RequiresNVXLibrary(this ProtocolClassID protocolClass)
        {
            return (protocolClass == ProtocolClassID.MKS_NVX) || (protocolClass == ProtocolClassID.MKS_FSS);
        }

        public static bool RequiresBTHLELibrary(this ProtocolClassID protocolClass)
        {
            return (protocolClass == ProtocolClassID.NONIN_BLE || protocolClass == ProtocolClassID.MKS_BLE || protocolClass == ProtocolClassID.CALIBRI_BLE_LIB || protocolClass == ProtocolClassID.SMART_BLE);
        }

        public static bool StoredInDepository(this ProtocolClassID protocolClass)
        {
            return
                (protocolClass == ProtocolClassID.SMART_BLE) ||
                (protocolClass == ProtocolClassID.SMART_LOWLEVEL_IP) ||
                (protocolClass == ProtocolClassID.SMART_LOWLEVEL_SILABS);
        }
    }

    public static class ProtocolModeExtentions
    {
        public static bool IsSmart(this ProtocolMode mode) { return (mode & ProtocolMode.Smart) != 0; }
    }

    public static class ExtendedPowerSupplyModeExtentions
    {
        const int BatteryEdgeCritical = 5;
        const int BatteryEdgeLow = 15;
        const int BatteryEdgeMed = 35;
        const int BatteryEdgeUsed = 70;

        public static PowerSupplyMode Condition(this PowerSupplyMode mode) { return mode & PowerSupplyMode.ConditionMask; }
        /// <summary>
        /// Bit 0x80 of the masked field is cleared before the value is capped at 100.
        /// </summary>
        public static int Percent(this PowerSupplyMode mode)
        {
            PowerSupplyMode p = mode & PowerSupplyMode.PercentMask;
            int result = (int)p & ~0x80;
            if (result > 100) result = 100;
            return result;
        }

        /// <summary>
        /// Battery modes get the percent clamped to 0–100 (120 becomes 100) and ORed into the mode,
        /// plus RealPercent when requested. Other modes keep only their condition bits.
        /// </summary>
        public static PowerSupplyMode GetPowerSupplyMode(PowerSupplyMode mode, int Percent, bool RealPercent)
        {
            if (IsBatteryPowerSource(mode))
            {
                if (Percent < 0) Percent = 0;
                if (Percent > 100) Percent = 100;
                PowerSupplyMode result = (PowerSupplyMode)((int)mode | Percent);
                if (RealPercent)
                    result |= PowerSupplyMode.RealPercent;
                return result;
            }
            else
            {//static mode
                return (mode & PowerSupplyMode.ConditionMask);
            }
        }

        /// <summary>
        /// Thresholds are strict: 71 is High, 70 Used, 35 Med, 15 Low, and 5 or below Critical.
        /// </summary>
        public static PowerSupplyMode BatteryPercentToPowerSupplyMode(int Percent)
        {
            if (Percent > BatteryEdgeUsed) return PowerSupplyMode.BatteryHigh;
            if (Percent > BatteryEdgeMed) return PowerSupplyMode.BatteryUsed;
            if (Percent > BatteryEdgeLow) return PowerSupplyMode.BatteryMed;
            if (Percent > BatteryEdgeCritical) return PowerSupplyMode.BatteryLow;
            return PowerSupplyMode.BatteryCritical;
        }

        /// <summary>
        /// States 2 and 3 share one level. State 4, negative states and anything above 5 fall to
        /// the default of 70, while 5 alone gives 100.
        /// </summary>
        public static int BatteryStateToBatteryPercent(int State)
        {
            switch (State)
            {
                case 0: return BatteryEdgeCritical;
                case 1: return BatteryEdgeLow;
                case 2:
                case 3: return BatteryEdgeMed;
                case 4: default: return BatteryEdgeUsed;
                case 5: return 100;
            }
        }

        /// <summary>
        /// Each battery level maps to a percent that BatteryPercentToPowerSupplyMode turns back
        /// into the same level; for example, BatteryUsed gives 70, which is Used again. Matching is
        /// on the whole value, so anything not equal to one of the five levels gives 0.
        /// </summary>
        public static int PowerModeToBatteryPercent(PowerSupplyMode mode)
        {
            switch (mode)
            {
                case PowerSupplyMode.BatteryUsed: return BatteryEdgeUsed;
                case PowerSupplyMode.BatteryHigh: return 100;
                case PowerSupplyMode.BatteryLow: return BatteryEdgeLow;
                case PowerSupplyMode.BatteryMed: return BatteryEdgeMed;
                case PowerSupplyMode.BatteryCritical: return BatteryEdgeCritical;
            }
            return 0;
        }

        public static bool IsBatteryPowerSource(this PowerSupplyMode mode) { return (mode & PowerSupplyMode.BatteryMask) != 0; }
        public static bool IsStaticPowerSource(this PowerSupplyMode mode) { return (mode & PowerSupplyMode.StaticMask) != 0; }
        /// <summary>
        /// Formats the condition, the capped percent and whether RealPercent is set.
        /// </summary>
        public static string ToDetailedString(this PowerSupplyMode mode) { return String.Format("{0} p:{1} [{2}]", Condition(mode), Percent(mode), (mode & PowerSupplyMode.RealPercent) != 0); }
    }    
}

/*
 * Represents one electrode's impedance reading and packs it to and from a 32-bit word. The int
 * constructor decodes the UID, the active and referent flags and a 15-bit value in tenths.
 * GetHighPartData and GetLowPartData, joined by the base GetData, encode it back. The other
 * constructors start from SetDefaults, whose 999 value keeps Valid false until a real value
 * arrives.
 */
namespace Ralvidor.Essentials
{
    public class ImpedanceElement : InfoChannelElement
    {
        public double PreliminaryValue;
        public int EmitterIndex;
        public string Name;
        public bool PresentInMontage;
        public int LedIndex;
        public byte LedState;
        public bool HardwareReferent;
        public bool? Over_Critical;

        public override bool IsHardwareReferent()
        {
            return HardwareReferent;
        }

        public override bool Valid()
        {
            return ResultValue < 999;
        }

        protected virtual void SetDefaults()
        {
            Name = "???";
            PresentInMontage = false;
            HardwareReferent = true;
            Over_Critical = null;
            LedState = 123;
            EmitterIndex = -999;
            Active = true;
            ArrangeIndex = -1;
            LedIndex = -1;
            ResultValue = PreliminaryValue = 999;
        }

        /// <summary>
        /// SetDefaults is not called here, so every field keeps its language default.
        /// </summary>
        public ImpedanceElement()
        {
        }

        public ImpedanceElement(UID UID, double Rvalue, bool HardwareReferent)
        {
            SetDefaults();
            LogicalUID = UID;
            Name = "?" + LogicalUID + "?";
            ArrangeIndex = 0;
            ResultValue = PreliminaryValue = Rvalue;
            Active = true;
            this.HardwareReferent = HardwareReferent;
        }

        public ImpedanceElement(int data)
        {
            SetDefaults();
            // The UID comes from bits 16-25, bit 30 is the active flag and bit 29 is the referent
            // flag.
            LogicalUID = (UID)(int)((data & _UIDMask) >> 16);
            Active = ((data & 0x40000000) > 0);
            HardwareReferent = (((data & 0x20000000) > 0));
            ArrangeIndex = -1;
            if (Active)
            {
                // The low 15 bits hold tenths: raw 125 becomes 12.5, and any raw value above 9990
                // is capped at 999.
                double prelim = (data & _ValueMask) / 10.0;
                if (prelim < 0) prelim = 0;
                if (prelim > 999) prelim = 999;
                PreliminaryValue = ResultValue = prelim;
            }
            else
                PreliminaryValue = ResultValue = -1;
            SpecialValue = HardwareReferent;
        }

        /// <summary>
        /// ResultValue stays at 999 from SetDefaults, so the element is invalid until a value is
        /// set.
        /// </summary>
        public ImpedanceElement(UID uid, int EmitterIndex, int ArrangeIndex, int LedIndex)
        {
            SetDefaults();
            LogicalUID = uid;
            this.EmitterIndex = EmitterIndex;
            this.ArrangeIndex = ArrangeIndex;
            this.LedIndex = LedIndex;
            Active = true;
            HardwareReferent = false;
        }

        public override uint GetHighPartData()
        {
            uint data = ((uint)LogicalUID) << 16;
            InfoChannelElementAttributes attr = InfoChannelElementAttributes.UpperData;
            if (Active)
                attr |= InfoChannelElementAttributes.Active;
            if (HardwareReferent)
                attr |= InfoChannelElementAttributes.Referent;
            data |= (uint)attr;
            return data;
        }

        public override uint GetLowPartData()
        {
            // A negative ResultValue is reset to 0 in place, then tenths are stored in 15 bits:
            // 12.5 becomes 125, which the decoding constructor reads back as 12.5.
            if (ResultValue < 0) ResultValue = 0;
            uint data = 0;
            if (ResultValue > 0)
            {
                data = (uint)(ResultValue * 10);
                data &= _ValueMask;
            }
            return data;
        }

        public override string ToExportString()
        {
            var sb = new System.Text.StringBuilder();
            sb.Append(GetExportUIDName(LogicalUID));
            sb.Append(":R=");
            // Appending a double uses the current culture, so the decimal separator can vary.
            sb.Append(ResultValue);
            return sb.ToString();
        }

        public override string ToString()
        {
            var sb = new System.Text.StringBuilder();
            sb.Append(LogicalUID);
            sb.Append(" R= ");
            sb.Append(ResultValue);
            sb.Append(" Active= ");
            sb.Append(Active);
            sb.Append(" Montage = " + PresentInMontage);
            sb.Append(" Ref = " + HardwareReferent);
            return sb.ToString();
        }
    }
}

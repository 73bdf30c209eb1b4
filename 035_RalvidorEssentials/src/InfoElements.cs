/*
 * Defines the base info-channel element, the packed 32-bit word layout it shares with its
 * subclasses, and a helper that maps logical to physical electrode UIDs. Decode checks a word's
 * marker, type bit and UID field to build an impedance, DC or battery element, filtered by
 * MasterDataType. GetData joins the low value bits from GetLowPartData with the UID and attribute
 * bits from GetHighPartData, which subclasses override.
 */
namespace Ralvidor.Essentials
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    public class InfoChannelElement : IComparable, ICloneable
    {
        public UID LogicalUID;
        public double ResultValue;
        public bool Active = false;
        public int ArrangeIndex = 0;
        public bool SpecialValue = false;

        protected const uint _AttrMask = 0xFC000000;

        /// <summary>
        /// The UID occupies bits 16-25, and _ValueMask keeps the low 15 value bits.
        /// </summary>
        protected const uint _UIDMask = 0x03FF0000;

        public const uint _ValueMask = 0x07FFF;
        const uint InfoChannelMarker = 0x80000000;
        const uint InfoChannelDataTypeMask = 0x0C000000;
        const uint _BatteryUIDMask = 0x03E50000;

        public virtual bool IsHardwareReferent()
        {
            return false;
        }

        /// <summary>
        /// Stays Undetermined unless the constructor sets it, and Decode uses it as a filter.
        /// </summary>
        public InfoChannelElementType MasterDataType { get; private set; } = InfoChannelElementType.Undetermined;

        public InfoChannelElement()
        {
        }

        public InfoChannelElement(InfoChannelElementType MasterDataType)
        {
            this.MasterDataType = MasterDataType;
        }

        public InfoChannelElement Decode(int data)
        {
            InfoChannelElement el = null;
            // Only words with the top bit set are decoded; all others return null.
            if ((data & InfoChannelMarker) > 0)
            {
                uint inttype = (uint)(data & InfoChannelDataTypeMask);
                InfoChannelElementType type = InfoChannelElementType.Undetermined;
                // Bit 26 marks DC. Otherwise, a UID field equal to _BatteryUIDMask means battery,
                // and anything else means impedance.
                if ((inttype & 0x04000000) != 0)
                {
                    type = InfoChannelElementType.DC;
                }
                else
                {
                    if ((data & _UIDMask) == _BatteryUIDMask)
                        type = InfoChannelElementType.Battery;
                    else
                        type = InfoChannelElementType.Impedance;
                }

                // A fixed MasterDataType rejects other types, so an Impedance master given a DC
                // word returns null. Undetermined accepts all three types.
                if (MasterDataType == type || MasterDataType == InfoChannelElementType.Undetermined)
                {
                    switch (type)
                    {
                        case InfoChannelElementType.Impedance: el = new ImpedanceElement(data); break;
                        case InfoChannelElementType.DC: el = new InfoDCElement(data); break;
                        case InfoChannelElementType.Battery: el = new InfoBatteryElement(data); break;
                    }
                }
            }
            return el;
        }

        // Проверка на валидность значения
        public virtual bool Valid() { return true; }

        // reading data bytes
        public virtual uint GetHighPartData()
        {
            uint data = ((uint)LogicalUID) << 16;
            InfoChannelElementAttributes attr = InfoChannelElementAttributes.UpperData;
            if (Active)
                attr |= InfoChannelElementAttributes.Active;
            data |= (uint)attr;
            return data;
        }

        public virtual uint GetLowPartData()
        {
            // A negative ResultValue is reset to 0 in place. The rest is truncated and only its
            // low 15 bits are kept, so 12.7 gives 12 and 40000 gives 7232.
            if (ResultValue < 0) ResultValue = 0;
            uint data = 0;
            if (ResultValue > 0)
            {
                data = (uint)ResultValue;
                data &= _ValueMask; // наложить маску информативной части
            }
            return data;
        }

        /// <summary>
        /// Orders by the numeric UID value only.
        /// </summary>
        public int CompareTo(object obj)
        {
            InfoChannelElement el = obj as InfoChannelElement;
            if (LogicalUID < el.LogicalUID)
                return -1;
            else if (LogicalUID > el.LogicalUID)
                return 1;
            else
                return 0;
        }

        public uint GetData()
        {
            return GetLowPartData() | GetHighPartData();
        }

        protected string GetExportUIDName(UID uid)
        {
            if (UIDDefaultsEx.IsComplex(uid))
            {
                // Complex and extra UIDs export as a 1-based offset from their first UID. For
                // example, COMPLEX0 itself exports as X1.
                int ComplexNumber = ((int)uid) - ((int)UID.COMPLEX0) + 1;
                return string.Format("X{0}", ComplexNumber);
            }
            else if (UIDDefaultsEx.IsExtra(uid))
            {
                // Extra UIDs count from UID.X0 using this element's LogicalUID, so X0 gives SRV1.
                int ExtraNumber = ((int)LogicalUID) - ((int)UID.X0) + 1;
                return string.Format("SRV{0}", ExtraNumber);
            }
            else
                return uid.ToString();
        }

        public virtual string ToExportString()
        {
            var sb = new System.Text.StringBuilder();
            sb.Append(GetExportUIDName(LogicalUID));
            sb.Append("_");
            sb.Append(ResultValue);
            return sb.ToString();
        }

        public override string ToString()
        {
            var sb = new System.Text.StringBuilder();
            sb.Append(MasterDataType.ToString());
            sb.Append(" UID=");
            sb.Append(GetExportUIDName(LogicalUID));
            sb.Append(" V=");
            sb.Append(ResultValue.ToString());
            sb.Append(" A=");
            sb.Append(Active.ToString());
            return sb.ToString();
        }

        public object Clone()
        {
            // Makes a shallow copy of the runtime type, so subclass fields come along and
            // reference fields stay shared.
            return this.MemberwiseClone(); // MemberwiseClone - метод класса Object, что реализуется автоматом в производных 
        }
    }

    /// <summary>
    /// Монтажные функции данных канала
    /// </summary>
    public static class ShortedForge
    {
        /// <summary>
        /// Returns null rather than an empty list when SourceUIDList is null or no electrode is
        /// found with a valid physical UID and Enabled state. Matches keep the source order.
        /// </summary>
        public static List<UID> GetPhysicalUIDList(List<UID> SourceUIDList, List<Electrode> Electrodes, int DeviceIndex)
        {
            List<UID> retval = null;
            if (SourceUIDList != null)
            {
                foreach (UID uid in SourceUIDList)
                {
                    var el = Electrode.GetElectrodeInstanceForLogical(Electrodes, uid, false);
                    if (el != null && el.PhysicalUID != UID.INVALID && el.State == ElectrodeState.Enabled)
                    {
                        if (retval == null) retval = new List<UID>();
                        retval.Add(el.PhysicalUID);
                    }
                }
            }
            return retval;
        }
    }
}

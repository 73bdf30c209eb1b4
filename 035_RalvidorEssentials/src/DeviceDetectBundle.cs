/*
 * Identifies a device kind by vendor and protocol class, with an optional caption that plays no
 * part in equality or hashing. GetCategoryID maps a vendor/protocol pair to a string key.
 * Simulator and void protocols get fixed keys, and some vendors collapse their protocols into one
 * suffix. Other vendors get a vendor_protocol key.
 */
using System;
using System.Xml.Serialization;

namespace Ralvidor.Essentials
{
    public struct DeviceDetectBundle
    {
        [XmlAttribute(AttributeName = "Vendor")] public VendorID Vendor;
        [XmlAttribute(AttributeName = "Protocol")] public ProtocolClassID ProtocolID;
        [XmlIgnore] public string Caption;

        /// <summary>
        /// Only the protocol decides validity; the vendor is not checked.
        /// </summary>
        [XmlIgnore] public bool Valid { get { return ProtocolID != ProtocolClassID.INVALID; } }

        public const string VoidCategoryID = "void";
        public const string SimCategoryID = "sim";
        public const string SelectedCategoryID = "selected";

        public DeviceDetectBundle(VendorID Vendor)
        {
            this.Vendor = Vendor;
            ProtocolID = ProtocolClassID.INVALID;
            Caption = null;
        }

        public DeviceDetectBundle(VendorID Vendor, ProtocolClassID ProtocolID)
        {
            this.Vendor = Vendor;
            this.ProtocolID = ProtocolID;
            Caption = null;
        }        

        public DeviceDetectBundle(VendorID Vendor, ProtocolClassID ProtocolID, string Caption)
        {
            this.Vendor = Vendor;
            this.ProtocolID = ProtocolID;
            this.Caption = Caption;
        }

        #region Equality Members
        /// <summary>
        /// Caption is ignored, so two bundles differing only in caption compare equal.
        /// </summary>
        public static bool operator ==(DeviceDetectBundle a, DeviceDetectBundle b)
        {
            return a.Vendor == b.Vendor && a.ProtocolID == b.ProtocolID;
        }

        public static bool operator !=(DeviceDetectBundle a, DeviceDetectBundle b)
        {
            return a.Vendor != b.Vendor || a.ProtocolID != b.ProtocolID;
        }

        /// <summary>
        /// The cast throws for null or any other type, and the catch turns that into false.
        /// </summary>
        public override bool Equals(object o)
        {
            try
            {
                return this == (DeviceDetectBundle)o;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Uses the same two fields as ==, so equal bundles get equal hash codes.
        /// </summary>
        public override int GetHashCode()
        {
            return Vendor.GetHashCode() * ProtocolID.GetHashCode();
        }
        #endregion

        public static string GetCategoryID(VendorID Vendor, ProtocolClassID ProtocolID, bool PrimaryMode)
        {
            // SIM and VOID are checked before the vendor, so they take precedence for every
            // vendor.
            if (ProtocolID == ProtocolClassID.SIM) return SimCategoryID;
            else if (ProtocolID == ProtocolClassID.VOID) return VoidCategoryID;
            else
            {
                // An unknown vendor yields null only with the INVALID protocol. With any other
                // protocol it falls through to the final vendor_protocol branch.
                if (Vendor == VendorID.Unknown)
                {
                    if (ProtocolID == ProtocolClassID.INVALID)
                        return null;
                }
                if (Vendor == VendorID.Ralvidor || Vendor == VendorID.RalvidorRD)
                {
                    // The two low-level protocols keep a separate key only in primary mode.
                    // Otherwise every protocol of these two vendors shares the _All key.
                    if ((ProtocolID == ProtocolClassID.SMART_LOWLEVEL_BT || ProtocolID == ProtocolClassID.SMART_LOWLEVEL_SILABS) && PrimaryMode)
                        return String.Format("{0}_{1}", Vendor, ProtocolID);
                    else
                        return String.Format("{0}_{1}", Vendor, "All");
                }
                else if (Vendor == VendorID.MKS)
                {
                    return String.Format("{0}_{1}", Vendor, "All");
                }
                else if (Vendor == VendorID.Nonin)
                {
                    return String.Format("{0}_{1}", Vendor, "BT");
                }
                else                    
                    return String.Format("{0}_{1}", Vendor, ProtocolID);
            }
        }

        public string GetCategoryID(bool PrimaryMode)
        {
            return DeviceDetectBundle.GetCategoryID(Vendor, ProtocolID, PrimaryMode);
        }
       
        /// <summary>
        /// A null Caption appends nothing, leaving a trailing space.
        /// </summary>
        public override string ToString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append(Vendor);
            sb.Append(" ");
            sb.Append(ProtocolID);
            sb.Append(" ");
            sb.Append(Caption);
            return sb.ToString();
        }
    }
}

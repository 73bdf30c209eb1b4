/*
 * Pairs one protocol class with a list of vendors that share it, plus a caption kept out of XML.
 * Validity depends only on the protocol.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Ralvidor.Essentials
{
    public struct DeviceDetectInterfaceBundle
    {
        [XmlAttribute(AttributeName = "Vendors")] public List<VendorID> VendorList;
        [XmlAttribute(AttributeName = "Protocol")] public ProtocolClassID ProtocolID;
        [XmlIgnore] public string Caption;
        [XmlIgnore] public bool Valid { get { return ProtocolID != ProtocolClassID.INVALID; } }
        
        /// <summary>
        /// Stores the caller's list reference, so later changes to that list show through.
        /// </summary>
        public DeviceDetectInterfaceBundle(List<VendorID> VendorList, ProtocolClassID ProtocolID, string Caption) 
        {
            this.VendorList = VendorList;
            this.ProtocolID = ProtocolID;
            this.Caption = Caption;
        }
        /// <summary>
        /// Wraps one vendor in a new list; the caption defaults to an empty string.
        /// </summary>
        public DeviceDetectInterfaceBundle(VendorID Vendor, ProtocolClassID ProtocolID, string Caption = "")
        {
            this.VendorList = new List<VendorID>();
            VendorList.Add(Vendor);
            this.ProtocolID = ProtocolID;
            this.Caption = Caption;
        }
        
    }
}

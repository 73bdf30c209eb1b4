/*
 * Turns fixed-size binary device records into typed values, and turns Wi-Fi settings into
 * zero-terminated byte strings and back. Each internal struct lays a fixed byte buffer over typed
 * fields at explicit offsets. Its constructor zeroes the fields, then copies as many input bytes
 * as both the input and the struct can hold. Each public InfoBox subclass wraps one such struct,
 * decoded once in its constructor, and exposes values through its interfaces. WifiSettings builds
 * its byte form in GetContents and parses it back in SetContents, which InfoBoxSettings calls when
 * constructed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace Ralvidor.Essentials.Smart
{
    #region InfoBoxIDSEx 
    /// <summary>
    /// Explicit layout with Pack = 1 makes the 16-byte contents buffer and the typed fields share
    /// memory, so copying raw bytes into contents fills deviceID, deviceNum, the version pair and
    /// deviceNumFull at the offsets given. Multi-byte fields read their bytes in the host's byte
    /// order.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, CharSet = CharSet.Ansi, Pack = 1)]
    internal unsafe struct IdsEx
    {
        [FieldOffset(0)]
        internal fixed byte contents[16];   // content array

        [FieldOffset(0)]
        internal short deviceID;

        [FieldOffset(2)]
        internal short deviceNum;

        [FieldOffset(4)]
        internal short programVer;

        [FieldOffset(6)]
        internal short programSubVer;

        /// <summary>
        /// 32-bit number at bytes 8 to 11; InfoBoxIDSEx reports it as the serial number instead of
        /// the 16-bit deviceNum.
        /// </summary>
        [FieldOffset(8)]
        internal UInt32 deviceNumFull;

        [FieldOffset(12)]
        internal UInt32 reserved; // to make Len = 16;
        /// <summary>
        /// Fields are zeroed first so that any byte not copied reads as zero. Then the number of
        /// bytes copied is the smallest of DataLength, the struct size and the array length, so
        /// extra input is ignored. A null array leaves every field zero.
        /// </summary>
        public IdsEx(
            byte[] contents_, long DataLength)
        {
            // Marshal.SizeOf gives the unmanaged size of this layout, 16 bytes, which caps the
            // copy at the end of the buffer.
            int t = Marshal.SizeOf(typeof(IdsEx));
            deviceID = 0;
            deviceNum = 0;
            programVer = 0;
            programSubVer = 0;
            deviceNumFull = 0;
            reserved = 0;

            if (contents_ != null)
            {
                // fixed pins the buffer and yields a byte pointer, and the loop tests all three
                // bounds on every byte. Example: a 10-byte array with DataLength 12 copies bytes 0
                // to 9, so deviceNumFull keeps bytes 8 and 9 from the input and zeros in bytes 10
                // and 11, and reserved stays zero.
                fixed (byte* pC = contents)
                    for (int i = 0; i < DataLength && i < t && i < contents_.Length; i++)
                        pC[i] = contents_[i];
            }


        }
        /// <summary>
        /// Prints the ID, deviceNum, the version as major.minor and the full number, separated by
        /// spaces with one at the end; 3, 12, 1, 4, 70000 gives "3 12 1.4 70000 ".
        /// </summary>
        public override string ToString()
        {
            StringBuilder SB = new StringBuilder();
            SB.Append(deviceID);
            SB.Append(" ");
            SB.Append(deviceNum);
            SB.Append(" ");
            SB.Append(programVer);
            SB.Append(".");
            SB.Append(programSubVer);
            SB.Append(" ");
            SB.Append(deviceNumFull);
            SB.Append(" ");

            return SB.ToString();
        }

    }
    //--------------------------
    public class InfoBoxIDSEx : InfoBox, IInfoBoxDeviceIdentification
    {
        /// <summary>
        /// The decoded record is held by value and is set only by the constructor; the getters
        /// below only read its fields.
        /// </summary>
        IdsEx idsex__;
        public InfoBoxIDSEx(byte[] contents_, long DataLength)
        {
            idsex__ = new IdsEx(contents_, DataLength);
        }

        public short GetID()
        {
            return idsex__.deviceID;
        }
        /// <summary>
        /// Returns the 32-bit deviceNumFull as stored, not the 16-bit deviceNum that InfoBoxIDS
        /// uses.
        /// </summary>
        public uint GetSerialNumber()
        {
            return idsex__.deviceNumFull;
        }
        public short GetFirmwareMajor()
        {
            return idsex__.programVer;
        }
        public short GetFirmwareMinor()
        {
            return idsex__.programSubVer;
        }
        public override string ToString()
        {
            return idsex__.ToString();
        }
    } 
    #endregion

    #region InfoBoxInfo16 
    /// <summary>
    /// 11-byte record: a flag byte, two referent bytes, two shorts bytes, a battery percentage, a
    /// dry-mode byte and a four-byte reserved word at 7 to 10. Marshal.SizeOf is therefore 11, and
    /// at most 11 bytes are copied.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, CharSet = CharSet.Ansi, Pack = 1)]
    internal unsafe struct Info16
    {
        [FieldOffset(0)]
        internal fixed byte contents[11];   // content array

        [FieldOffset(0)]
        internal byte _Info;

        [FieldOffset(1)]
        internal byte referents1;

        [FieldOffset(2)]
        internal byte referents2;

        [FieldOffset(3)]
        internal byte shorts1;

        [FieldOffset(4)]
        internal byte shorts2;

        [FieldOffset(5)]
        internal byte BatteryPercent;

        [FieldOffset(6)]
        internal byte DryMode;

        [FieldOffset(7)]
        internal UInt32 Reserved;

        /// <summary>
        /// Bits 0 to 2 of _Info hold battery health, 0 to 7. Example for _Info = 0xB5: health is 5,
        /// SystemMode from bits 3 and 4 is 2, DiffMode (bit 5) is true, HiResMode (bit 6) is false
        /// and ImpedanceActive (bit 7) is true.
        /// </summary>
        public byte BatteryHealth
        {
            get { return (byte)(_Info & 7); }
        }
        public byte SystemMode
        {
            // Masking with 24 keeps bits 3 and 4, and the shift by 3 brings the result into the
            // range 0 to 3.
            get { return (byte)((_Info & (16 | 8)) >> 3); }
        }
        public bool DiffMode
        {
            get { return (_Info & 32) > 0; }
        }
        public bool HiResMode
        {
            get { return (_Info & 64) > 0; }
        }
        public bool ImpedanceActive
        {
            get { return (_Info & 128) > 0; }
        }

        /// <summary>
        /// Follows the same rule as IdsEx: every field is zeroed, then at most 11 bytes are copied,
        /// also bounded by DataLength and the array length.
        /// </summary>
        internal Info16(
            byte[] contents_, long DataLength)
        {
            int t = Marshal.SizeOf(typeof(Info16));
            _Info = 0;
            referents1 = 0;
            referents2 = 0;
            shorts1 = 0;
            shorts2 = 0;
            BatteryPercent = 0;
            DryMode = 0;
            Reserved = 0;

            if (contents_ != null)
            {
                fixed (byte* pC = contents)
                    for (int i = 0; i < DataLength && i < t && i < contents_.Length; i++)
                        pC[i] = contents_[i];
            }


        }
        public override string ToString()
        {
            StringBuilder SB = new StringBuilder();

            // The referent bytes print as one hex number with referents2 as the high byte. For
            // example, referents1 0x34 and referents2 0x12 give " REF: 1234".
            SB.AppendFormat(" REF: {0}{1}", referents2.ToString("X2"), referents1.ToString("X2"));
            // Battery health, the mode bits, the shorts bytes and the dry-mode byte do not appear
            // in this text.
            SB.AppendFormat(" BAT: {0}%: ", BatteryPercent);
            SB.AppendFormat(" IMP: {0}", ImpedanceActive);

            return SB.ToString();
        }

    }
    //--------------------------
    public class InfoBoxInfo16 : InfoBox, IInfoBoxBatteryState, IInfoBoxReferents, IInfoBoxShorts, IInfoBoxElectrodeFlags
    {
        /// <summary>
        /// Held by value and decoded once in the constructor.
        /// </summary>
        Info16 info16__;
        public InfoBoxInfo16(byte[] contents_, long DataLength)
        {
            info16__ = new Info16(contents_, DataLength);
        }


        /// <summary>
        /// Reports byte 5 directly as a percentage, without the health-to-percent conversion that
        /// InfoBoxInfo applies.
        /// </summary>
        public int GetBatteryPercent()
        {
            return info16__.BatteryPercent;
        }
        public ElectrodeHardwareFlags GetElectrodeFlags()
        {
            // The dry-mode byte is cast as it is, so any bit pattern becomes an
            // ElectrodeHardwareFlags value.
            return (ElectrodeHardwareFlags)info16__.DryMode;
        }

        /// <summary>
        /// Builds a new two-byte array on each call with referents1 first, so callers can change it
        /// without affecting the record. This is the reverse of ToString, which shows referents2
        /// first.
        /// </summary>
        public byte[] GetReferentBytes()
        {
            byte[] b = new byte[2];
            b[0] = info16__.referents1;
            b[1] = info16__.referents2;
            return b;
        }
        /// <summary>
        /// Follows the same new-array pattern for the two shorts bytes, with shorts1 first.
        /// </summary>
        public byte[] GetShortsBytes()
        {
            byte[] b = new byte[2];
            b[0] = info16__.shorts1;
            b[1] = info16__.shorts2;
            return b;
        }

        public override string ToString()
        {
            return info16__.ToString();
        }
    } 
    #endregion

    #region Info16Event 
    /// <summary>
    /// Event form of the 11-byte record with a different order: battery percentage at 1, a reserved
    /// byte at 2, a device-mode byte at 3, referents at 4 and 5, shorts at 6 and 7. The reserved
    /// word runs from 8 to 11, which makes Marshal.SizeOf 12, so up to 12 bytes are copied.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, CharSet = CharSet.Ansi, Pack = 1)]
    internal unsafe struct Info16Event
    {
        [FieldOffset(0)]
        internal fixed byte contents[11];   // content array

        [FieldOffset(0)]
        internal byte _Info;

        [FieldOffset(1)]
        internal byte BatteryPercent;

        [FieldOffset(2)]
        internal byte Reserved1;

        [FieldOffset(3)]
        internal byte _DeviceMode;

        /// <summary>
        /// Referents here sit at bytes 4 and 5, whereas Info16 has them at 1 and 2, so the two
        /// layouts cannot be swapped.
        /// </summary>
        [FieldOffset(4)]
        internal byte referents1;

        [FieldOffset(5)]
        internal byte referents2;

        [FieldOffset(6)]
        internal byte shorts1;

        [FieldOffset(7)]
        internal byte shorts2;

        [FieldOffset(8)]
        internal UInt32 Reserved2;

        public byte BatteryHealth
        {
            get { return (byte)(_Info & 7); }
        }
        public byte SystemMode
        {
            get { return (byte)((_Info & (16 | 8)) >> 3); }
        }
        public bool DiffMode
        {
            get { return (_Info & 32) > 0; }
        }
        public bool HiResMode
        {
            get { return (_Info & 64) > 0; }
        }
        public bool ImpedanceActive
        {
            get { return (_Info & 128) > 0; }
        }
        /// <summary>
        /// UpdateMode is bit 0 of the device-mode byte. BatteryFlags takes bits 6 and 7 and shifts
        /// them down to 0 to 3, so _DeviceMode 0xC1 gives UpdateMode true and a flags value of 3.
        /// </summary>
        public bool UpdateMode
        {
            get { return (_DeviceMode & 1) > 0; }
        }

        public BatteryExtraFlags BatteryFlags
        {
            get { return (BatteryExtraFlags)((_DeviceMode & (64 | 128)) >> 6); }
        }

        /// <summary>
        /// All nine fields are zeroed before the bounded copy, so a short input leaves the later
        /// fields at zero.
        /// </summary>
        internal Info16Event(
            byte[] contents_, long DataLength)
        {
            int t = Marshal.SizeOf(typeof(Info16Event));
            _Info = 0;
            BatteryPercent = 0;
            Reserved1 = 0;
            referents1 = 0;
            referents2 = 0;
            shorts1 = 0;
            shorts2 = 0;
            _DeviceMode = 0;
            Reserved2 = 0;

            if (contents_ != null)
            {
                fixed (byte* pC = contents)
                    for (int i = 0; i < DataLength && i < t && i < contents_.Length; i++)
                        pC[i] = contents_[i];
            }


        }
        /// <summary>
        /// Produces the same text format as Info16, although the bytes come from other offsets.
        /// Update mode and battery flags are left out.
        /// </summary>
        public override string ToString()
        {
            StringBuilder SB = new StringBuilder();

            SB.AppendFormat(" REF: {0}{1}", referents2.ToString("X2"), referents1.ToString("X2"));
            SB.AppendFormat(" BAT: {0}%: ", BatteryPercent);
            SB.AppendFormat(" IMP: {0}", ImpedanceActive);

            return SB.ToString();
        }

    }
    #endregion

    #region Wifi Settings 
    /// <summary>
    /// Maps security types to the text labels used in the packed settings bytes, and maps those
    /// labels back.
    /// </summary>
    public static class WifiSecurityTypeExtentions
    {
        const string Sec_OPEN = "OPEN";
        const string Sec_WEP = "WEP";
        const string Sec_WPA1 = "WPA1";
        const string Sec_WPA2 = "WPA2";
        const string Sec_WPA1_WPA2 = "WPA1/WPA2";

        /// <summary>
        /// Each listed value maps to its label. Any other value, UNKNOWN included, gives an empty
        /// string, which GetContents then encodes as a single zero byte.
        /// </summary>
        public static string GetString(this WifiSecurityType SecType)
        {
            switch (SecType)
            {
                case WifiSecurityType.OPEN:
                    return Sec_OPEN;
                case WifiSecurityType.WEP:
                    return Sec_WEP;
                case WifiSecurityType.WPA1:
                    return Sec_WPA1;
                case WifiSecurityType.WPA1_WPA2:
                    return Sec_WPA1_WPA2;
                case WifiSecurityType.WPA2:
                    return Sec_WPA2;


                default: return "";
            }
        }
        /// <summary>
        /// The match is exact and case-sensitive against the same constants, so "wpa2", a label
        /// with extra spaces, or null all map to UNKNOWN.
        /// </summary>
        public static WifiSecurityType StringToSecurityType(string s)
        {
            switch (s)
            {
                case Sec_OPEN:
                    return WifiSecurityType.OPEN;
                case Sec_WEP:
                    return WifiSecurityType.WEP;
                case Sec_WPA1:
                    return WifiSecurityType.WPA1;
                case Sec_WPA1_WPA2:
                    return WifiSecurityType.WPA1_WPA2;
                case Sec_WPA2:
                    return WifiSecurityType.WPA2;

                default: return WifiSecurityType.UNKNOWN;
            }
        }
    }
    /// <summary>
    /// Settings are written to XML as the attributes SSID, SSIDManual, Manual, Password and
    /// AuthMethod. SerialNumber carries XmlIgnore, so it is only set when parsed from device bytes.
    /// </summary>
    public class WifiSettings : ICloneable
    {
        [XmlAttribute(AttributeName = "SSID")]
        public string AccessPointName = null;

        [XmlAttribute(AttributeName = "SSIDManual")]
        public string AccessPointManualName = null;

        /// <summary>
        /// Chooses which name GetUserAccessPointName returns, and therefore which name GetContents
        /// packs: true selects AccessPointManualName, false selects AccessPointName.
        /// </summary>
        [XmlAttribute(AttributeName = "Manual")]
        public bool AccessPointManualMode = true; // default mode - manual

        [XmlAttribute(AttributeName = "Password")]
        public string Password = null;

        [XmlAttribute(AttributeName = "AuthMethod")]
        public WifiSecurityType SecurityType = WifiSecurityType.WPA1_WPA2;

        [XmlIgnore]
        public string SerialNumber = null;

        // ctor
        public WifiSettings()
        {
            // Reset assigns the same values as the field initializers, so a new instance starts in
            // manual mode with WPA1_WPA2 and null strings.
            Reset();
        }
        public string GetUserAccessPointName()
        {
            if (AccessPointManualMode)
                return AccessPointManualName;

            return AccessPointName;
        }
        /// <summary>
        /// Restores the defaults. SetContents calls it first, so fields missing from the input end
        /// up null or at their default rather than keeping earlier values.
        /// </summary>
        private void Reset()
        {
            AccessPointManualMode = true;
            AccessPointName = null;
            AccessPointManualName = null;
            Password = null;
            SecurityType = WifiSecurityType.WPA1_WPA2;
            SerialNumber = null;
        }

        /// <summary>
        /// Packs the user SSID, the password and the security label into one byte array, each
        /// followed by a zero byte. Example: "Lab", "pw1" and WPA2 give "Lab\0pw1\0WPA2\0", which
        /// is 4 + 4 + 5 = 13 bytes.
        /// </summary>
        public byte[] GetContents()
        {
            // 1. SSID
            int SSID_TextLen = 0;
            char[] mSSID_Text = null;

            string SSID = GetUserAccessPointName();
            if (!string.IsNullOrEmpty(SSID))
            {
                // The extra slot stays '\0' because a new char array is zero-filled, and that zero
                // becomes the terminator.
                SSID_TextLen = SSID.Length + 1; // reserve for '\0' char
                mSSID_Text = new char[SSID_TextLen];
                SSID.ToCharArray().CopyTo(mSSID_Text, 0);
            }
            else
            {
                // empty SSID 
                SSID_TextLen = 1;
                // A null or empty SSID becomes one space byte with no zero after it, so the
                // password starts at byte 1.
                mSSID_Text = new char[1];
                mSSID_Text[0] = ' ';
            }

            // 2. PASS
            int PASS_TextLen = 0;
            char[] mPASS_Text = null;

            // The password is encoded the same way: null and empty both become one space byte.
            if (!string.IsNullOrEmpty(Password))
            {
                PASS_TextLen = Password.Length + 1; // reserve for '\0' char
                mPASS_Text = new char[PASS_TextLen];
                Password.ToCharArray().CopyTo(mPASS_Text, 0);
            }
            else
            {
                // empty PASS
                PASS_TextLen = 1;
                mPASS_Text = new char[PASS_TextLen];
                mPASS_Text[0] = ' ';
            }

            // 3 SecType
            string s_SecType = SecurityType.GetString();
            // GetString returns a string for every enum value, so Length needs no null check. The
            // +1 again leaves a zero terminator, so UNKNOWN becomes one zero byte.
            int Sec_TextLen = s_SecType.Length + 1;
            char[] mSEC_Text = new char[Sec_TextLen];
            s_SecType.ToCharArray().CopyTo(mSEC_Text, 0);


            // The total equals the three lengths added together, so the three copy loops below
            // fill the array exactly with no gaps.
            int MemAllocated = SSID_TextLen + PASS_TextLen + Sec_TextLen;
            byte[] dataBytes = new byte[MemAllocated];
            int i = 0;
            // 1
            if (mSSID_Text != null)
            {
                // Each char is cast to byte, which keeps only its low 8 bits, so a character above
                // 255 is stored as its low byte alone.
                for (int j = 0; j < mSSID_Text.Length; j++) dataBytes[i + j] = (byte)mSSID_Text[j];
                i += mSSID_Text.Length;
            }
            // 2
            if (mPASS_Text != null)
            {
                for (int j = 0; j < mPASS_Text.Length; j++) dataBytes[i + j] = (byte)mPASS_Text[j];
                i += mPASS_Text.Length;
            }
            // 3
            for (int j = 0; j < mSEC_Text.Length; j++) dataBytes[i + j] = (byte)mSEC_Text[j];
            // i now equals MemAllocated, the end of the array.
            i += mSEC_Text.Length;

            return dataBytes;

        }
        /// <summary>
        /// StringOperations.BytesToStrings splits the input into strings, which are taken in order
        /// as SSID, password, security label and serial number. A fifth or later string is ignored,
        /// and a null list leaves the reset defaults.
        /// </summary>
        public void SetContents(byte[] contents)
        {
            Reset();
            List<string> C = StringOperations.BytesToStrings(contents);
            if (C != null)
            {
                for (int i = 0; i < C.Count; i++)
                {
                    string S = C[i];
                    switch (i)
                    {
                        // The first string goes into AccessPointName while Reset has left manual
                        // mode on. GetUserAccessPointName therefore still returns
                        // AccessPointManualName, which is null, until the mode is changed.
                        case 0: AccessPointName = S; break;
                        case 1: Password = S; break;
                        case 2: SecurityType = WifiSecurityTypeExtentions.StringToSecurityType(S); break;
                        case 3: SerialNumber = S; break;

                        default:;break;

                    }
                }
            }
        }
        public object Clone()
        {

            // MemberwiseClone copies each field. All fields are strings, a bool or an enum value,
            // so the two instances share only string references.
            return this.MemberwiseClone() as WifiSettings;
        }
        public override string ToString()
        {
            // Concatenation turns null fields into empty text, so a new instance prints as "
            // WPA1_WPA2 ". The enum appears by name, not by its wire label.
            return AccessPointName + " " + Password + " " + SecurityType.ToString() + " " + SerialNumber;
        }


    }
    //----------------------
    internal class InfoBoxSettings : InfoBox, IInfoBoxSettings
    {
        WifiSettings settings = null;
        /// <summary>
        /// The settings are parsed once, from the whole array, when the object is constructed.
        /// </summary>
        public InfoBoxSettings(byte[] contents_, long DataLength)
        {
            settings = new WifiSettings();
            settings.SetContents(contents_);
        }


        public WifiSettings GetWifiSettings()
        {
            // Returns a clone, so callers can edit the result without changing the settings held
            // here.
            return settings.Clone() as WifiSettings;
        }
    } 
    #endregion

    #region ADSData
    /// <summary>
    /// Record of 64 raw gain bytes with no typed fields; at most 64 bytes are copied in.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, CharSet = CharSet.Ansi, Pack = 1)]
    internal unsafe struct ADSGains
    {
        private const int ContentsLength = 64;
        [FieldOffset(0)]
        internal fixed byte contents[ContentsLength];   // content array

        public byte[] Gains
        {
            get
            {

                // A new 64-byte array is filled on each call, so every caller gets its own copy of
                // all the gains, including bytes never supplied.
                byte[] b = new byte[ContentsLength];
                fixed (byte* pC = contents)
                {
                    for (int i = 0; i < ContentsLength; i++)
                    {
                        b[i] = pC[i];
                    }
                }
                return b;
            }
        }


        public ADSGains(
            byte[] contents_,long DataLength)
        {
            int t = Marshal.SizeOf(typeof(ADSGains));

            if (contents_ != null)
            {
                fixed (byte* pC = contents)
                    for (int i = 0; i < DataLength && i < t && i < contents_.Length; i++)
                        pC[i] = contents_[i];
            }


        }
        /// <summary>
        /// Lists every one of the 64 bytes in decimal, each written as " n; ".
        /// </summary>
        public override string ToString()
        {
            StringBuilder SB = new StringBuilder();
            byte g;
            fixed (byte* pC = contents)
            {
                for (int i = 0; i < ContentsLength; i++)
                {
                    g = pC[i];
                    SB.AppendFormat(" {0}; ", g);
                }
            }


            return SB.ToString();
        }
    }

    /// <summary>
    /// The 28-byte buffer overlays seven 4-byte floats, so bytes 0 to 3 become UnitsPerSample[0],
    /// bytes 4 to 7 become UnitsPerSample[1], and so on, in host byte order. Marshal.SizeOf is 28,
    /// so no more than 28 bytes are ever copied.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, CharSet = CharSet.Ansi, Pack = 1)]
    internal unsafe struct ADSQuants
    {
        [FieldOffset(0)]
        internal fixed byte contents[28];   // content array

        [FieldOffset(0)]
        internal fixed float UnitsPerSample[UnitsPerSampleCount];

        private const int ContentsLength = 64;
        private const int UnitsPerSampleCount = 7;

        public ADSQuants(
            byte[] contents_, long DataLength)
        { 
            int t = Marshal.SizeOf(typeof(ADSQuants));

            if (contents_ != null)
            {
                fixed (byte* pC = contents)
                    for (int i = 0; i < DataLength && i < t && i < contents_.Length; i++)
                        pC[i] = contents_[i];
            }


        }
        /// <summary>
        /// Prints the seven floats, each preceded by a space, in the current culture's number
        /// format.
        /// </summary>
        public override string ToString()
        {
            StringBuilder SB = new StringBuilder();
            float g;
            fixed (float* p_W = this.UnitsPerSample)
            {
                for (int i = 0; i < UnitsPerSampleCount; i++)
                {
                    g = p_W[i];
                    SB.AppendFormat(" {0}", g);
                }
            }


            return SB.ToString();
        }
    }
    //-------------------
    public class InfoBoxGains : InfoBox, IInfoBoxGains
    {
        ADSGains adsGains__;
        public InfoBoxGains(byte[] contents_, long DataLength)
        {
            adsGains__ = new ADSGains(contents_, DataLength);
        }


        /// <summary>
        /// Each call returns a new copy of the 64 bytes, taken through the Gains property.
        /// </summary>
        public byte[] GetGains()
        {
            return adsGains__.Gains;
        }

        public override string ToString()
        {
            return adsGains__.ToString();
        }
    } 
    #endregion

    #region Info 

    /// <summary>
    /// Holds the first eight bytes of the IdsEx layout, the same four shorts without the 32-bit
    /// number; at most 8 bytes are copied.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, CharSet = CharSet.Ansi, Pack = 1)]
    internal unsafe struct Ids
    {
        [FieldOffset(0)]
        internal fixed byte contents[8];   // content array

        [FieldOffset(0)]
        internal short deviceID;

        [FieldOffset(2)]
        internal short deviceNum;

        [FieldOffset(4)]
        internal short programVer;

        [FieldOffset(6)]
        internal short programSubVer;

        public Ids(
            byte[] contents_, long DataLength)
        {
            int t = Marshal.SizeOf(typeof(Ids));
            deviceID = 0;
            deviceNum = 0;
            programVer = 0;
            programSubVer = 0;


            if (contents_ != null)
            {
                fixed (byte* pC = contents)
                    for (int i = 0; i < DataLength && i < t && i < contents_.Length; i++)
                        pC[i] = contents_[i];
            }


        }
        /// <summary>
        /// Same text as IdsEx without the full number, for example "3 12 1.4 ".
        /// </summary>
        public override string ToString()
        {
            StringBuilder SB = new StringBuilder();
            SB.Append(deviceID);
            SB.Append(" ");
            SB.Append(deviceNum);
            SB.Append(" ");
            SB.Append(programVer);
            SB.Append(".");
            SB.Append(programSubVer);
            SB.Append(" ");

            return SB.ToString();
        }

    }
    //--------------------------
    public class InfoBoxIDS : InfoBox, IInfoBoxDeviceIdentification
    {
        Ids ids__;
        public InfoBoxIDS(byte[] contents_, long DataLength)
        {
            ids__ = new Ids(contents_, DataLength);
        }

        public short GetID()
        {
            return ids__.deviceID;
        }
        /// <summary>
        /// deviceNum is a signed short read as an unsigned 16-bit value before widening. For
        /// example, -1 becomes 65535.
        /// </summary>
        public uint GetSerialNumber()
        {
            return (uint)(ushort)ids__.deviceNum;
        }
        public short GetFirmwareMajor()
        {
            return ids__.programVer;
        }
        public short GetFirmwareMinor()
        {
            return ids__.programSubVer;
        }
        public override string ToString()
        {
            return ids__.ToString();
        }
    }
    //==========================

    [StructLayout(LayoutKind.Explicit, CharSet = CharSet.Ansi, Pack = 1)]
    internal unsafe struct Info
    {
        /// <summary>
        /// One-byte status record: contents and _Info are the same single byte, and the properties
        /// below read it through bit masks.
        /// </summary>
        [FieldOffset(0)]
        internal fixed byte contents[1];   // content array

        [FieldOffset(0)]
        internal byte _Info;

        /// <summary>
        /// Bits 0 to 2 hold the health level, which InfoBoxInfo turns into a percentage.
        /// </summary>
        public byte BatteryHealth
        {
            get { return (byte)(_Info & 7); }
        }
        public SDCardState SDState
        {
            // Bits 3 to 5 give an SDCardState value from 0 to 7; _Info 0x28 sets bits 3 and 5 and
            // gives 5.
            get { return (SDCardState)((byte)((_Info & (32 | 16 | 8)) >> 3)); }
        }

        public bool AccellerometerActive
        {
            // Bit 6 here marks the accelerometer, where the Info2 and Info16 layouts use the same
            // bit for HiResMode.
            get { return (_Info & 64) > 0; }
        }

        public bool ImpedanceActive
        {
            get { return (_Info & 128) > 0; }
        }
        public Info(
            byte[] contents_, long DataLength)
        {
            // The size is 1, so only the first input byte is ever used.
            int t = Marshal.SizeOf(typeof(Info));
            _Info = 0;

            if (contents_ != null)
            {
                fixed (byte* pC = contents)
                    for (int i = 0; i < DataLength && i < t && i < contents_.Length; i++)
                        pC[i] = contents_[i];
            }


        }
        public override string ToString()
        {
            StringBuilder SB = new StringBuilder();

            SB.Append("BAT: ");
            SB.Append(BatteryHealth);
            SB.Append(" SD: ");
            // SDState appears through the enum's own ToString, so a value with no named member
            // prints as its number.
            SB.Append(SDState);
            SB.Append(" ACC: ");
            SB.Append(AccellerometerActive);
            SB.Append(" IMP: ");
            SB.Append(ImpedanceActive);

            return SB.ToString();
        }

    }
    //--------------------------
    public class InfoBoxInfo : InfoBox, IInfoBoxSDState, IInfoBoxBatteryState
    {
        Info info__;
        public InfoBoxInfo(byte[] contents_, long DataLength)
        {
            info__ = new Info(contents_, DataLength);
        }

        public SDCardState GetSDState()
        {
            return info__.SDState;
        }

        /// <summary>
        /// This record has no percentage byte, so the 3-bit health is converted by
        /// InfoBox.HealthToPercent.
        /// </summary>
        public int GetBatteryPercent()
        {
            return InfoBox.HealthToPercent(info__.BatteryHealth);
        }

        public override string ToString()
        {
            return info__.ToString();
        }


    }

    //=============================
    [StructLayout(LayoutKind.Explicit, CharSet = CharSet.Ansi, Pack = 1)]
    internal unsafe struct Info2
    {
        /// <summary>
        /// Four bytes: the flag byte, a referent index, a battery percentage and a reserved byte;
        /// at most 4 bytes are copied.
        /// </summary>
        [FieldOffset(0)]
        internal fixed byte contents[4];   // content array

        [FieldOffset(0)]
        internal byte _Info;

        [FieldOffset(1)]
        internal byte _ReferentIndex;

        [FieldOffset(2)]
        internal byte _BatteryPercent;

        [FieldOffset(3)]
        internal byte _Reserved;
         
        public byte BatteryHealth
        {
            get { return (byte)(_Info & 7); }
        }
        public byte SystemMode
        {
            get { return (byte)((_Info & (16 | 8)) >> 3); }
        }
        public bool DiffMode
        {
            get { return (_Info & 32) > 0; }
        }
        public bool HiResMode
        {
            get { return (_Info & 64) > 0; }
        }
        public bool ImpedanceActive
        {
            get { return (_Info & 128) > 0; }
        }
        public byte ReferentIndex
        {
            get { return _ReferentIndex; }
        }
        public byte BatteryPercent
        {
            get { return _BatteryPercent; }
        }

        public Info2(
            byte[] contents_, long DataLength)
        {
            int t = Marshal.SizeOf(typeof(Info2));
            _Info = 0;

            // Referent index, Battery, Reserved 
            _ReferentIndex = 0;
            _BatteryPercent = 0;
            _Reserved = 0;
             
            if (contents_ != null)
            {
                fixed (byte* pC = contents)
                    for (int i = 0; i < DataLength && i < t && i < contents_.Length; i++)
                        pC[i] = contents_[i];
            }


        }
        public override string ToString()
        {
            StringBuilder SB = new StringBuilder();
            SB.AppendFormat(" REFindex: {0}", ReferentIndex);
            SB.AppendFormat(" BAT: {0}%: ",BatteryPercent);
            SB.AppendFormat(" IMP: {0}", ImpedanceActive);

            return SB.ToString();
        }

    }
    //--------------------------
    public class InfoBoxInfo2 : InfoBox, IInfoBoxBatteryState, IInfoBoxReferents
    {
        Info2 info2__;
        public InfoBoxInfo2(byte[] contents_, long DataLength)
        {
            info2__ = new Info2(contents_, DataLength);
        }


        public int GetBatteryPercent()
        {
            return info2__.BatteryPercent;
        }
        /// <summary>
        /// Returns a one-element array holding the referent index, unlike the two-byte array from
        /// InfoBoxInfo16.
        /// </summary>
        public byte[] GetReferentBytes()
        {
            byte[] b = new byte[1];
            b[0] = info2__._ReferentIndex;
            return b;
        }

        public override string ToString()
        {
            return info2__.ToString();
        }
    }
    //=============================
    [StructLayout(LayoutKind.Explicit, CharSet = CharSet.Ansi, Pack = 1)]
    internal unsafe struct Info2Event
    {
        /// <summary>
        /// Event form of the four-byte record, with bytes 1 and 2 in swapped roles compared with
        /// Info2: battery percentage at 1, referent index at 2, and a device-mode byte at 3.
        /// </summary>
        [FieldOffset(0)]
        internal fixed byte contents[4];   // content array

        [FieldOffset(0)]
        internal byte _Info;

        [FieldOffset(1)]
        internal byte _BatteryPercent;

        [FieldOffset(2)]
        internal byte _ReferentIndex;

        [FieldOffset(3)]
        internal byte _DeviceMode;

        public byte BatteryHealth
        {
            get { return (byte)(_Info & 7); }
        }
        public byte SystemMode
        {
            get { return (byte)((_Info & (16 | 8)) >> 3); }
        }
        public bool DiffMode
        {
            get { return (_Info & 32) > 0; }
        }
        public bool HiResMode
        {
            get { return (_Info & 64) > 0; }
        }
        public bool ImpedanceActive
        {
            get { return (_Info & 128) > 0; }
        }
        public byte BatteryPercent
        {
            get { return _BatteryPercent; }
        }
        public byte ReferentIndex
        {
            get { return _ReferentIndex; }
        }

        public bool UpdateMode
        {
            get { return (_DeviceMode & 1) > 0; }
        }

        public BatteryExtraFlags BatteryFlags
        {
            // Uses the same bits as Info16Event: bits 6 and 7 shifted down to 0 to 3.
            get { return (BatteryExtraFlags)((_DeviceMode & (64 | 128)) >> 6); }
        }

        public Info2Event(
            byte[] contents_, long DataLength)
        {
            int t = Marshal.SizeOf(typeof(Info2Event));

            _Info = 0;
            _ReferentIndex = 0;
            _BatteryPercent = 0;
            _DeviceMode = 0;

            if (contents_ != null)
            {
                fixed (byte* pC = contents)
                    for (int i = 0; i < DataLength && i < t && i < contents_.Length; i++)
                        pC[i] = contents_[i];
            }


        }
        public override string ToString()
        {
            StringBuilder SB = new StringBuilder();
            SB.AppendFormat(" UDPATEMODE: {0}", UpdateMode);
            SB.AppendFormat(" REFindex: {0}", ReferentIndex);
            SB.AppendFormat(" BAT: {0}%: ", BatteryPercent);
            // The flags are cast back to byte and printed as two hex digits, so a value of 3 shows
            // as " BAT FLAGS 0x03".
            SB.AppendFormat(" BAT FLAGS 0x{0}", ((byte)BatteryFlags).ToString("X2"));
            SB.AppendFormat(" IMP: {0}", ImpedanceActive);

            return SB.ToString();
        }

    }
    #endregion

    #region Info64 
    /// <summary>
    /// 25-byte record: the flag byte at 0, then three 8-byte arrays at 1, 9 and 17, since 1 + 3 × 8
    /// = 25 matches contents.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, CharSet = CharSet.Ansi, Pack = 1)]
    internal unsafe struct Info64
    {
        [FieldOffset(0)]
        internal fixed byte contents[25];   // content array

        [FieldOffset(0)]
        internal byte _Info;

        /// <summary>
        /// The flag bits have the same meaning as in Info: health in bits 0 to 2, SD state in bits
        /// 3 to 5, accelerometer in bit 6, impedance in bit 7.
        /// </summary>
        public byte BatteryHealth
        {
            get { return (byte)(_Info & 7); }
        }
        public SDCardState SDState
        {
            get { return (SDCardState)((byte)((_Info & (32 | 16 | 8)) >> 3)); }
        }

        public bool AccellerometerActive
        {
            get { return (_Info & 64) > 0; }
        }

        public bool ImpedanceActive
        {
            get { return (_Info & 128) > 0; }
        }




        /// <summary>
        /// Length of each of the three sub-arrays; the offsets 1, 9 and 17 are spaced by this
        /// value.
        /// </summary>
        public const int SubDataLenth = 8;


        [FieldOffset(1)]
        internal fixed byte referents[SubDataLenth];

        [FieldOffset(9)]
        internal fixed byte shorts[SubDataLenth];

        [FieldOffset(17)]
        internal fixed byte reserved[SubDataLenth];

        internal Info64(
            byte[] contents_, long DataLength)
        {
            int t = Marshal.SizeOf(typeof(Info64));
            _Info = 0;
            // Each sub-array is zeroed through its own pinned pointer. The raw copy that follows
            // then overwrites as many of the 25 bytes as the input supplies.
            fixed (byte* subd = referents)
            {
                for (int i = 0; i < SubDataLenth; i++)
                {
                    subd[i] = 0;
                }
            }

            fixed (byte* subd = shorts)
            {
                for (int i = 0; i < SubDataLenth; i++)
                {
                    subd[i] = 0;
                }
            }

            fixed (byte* subd = reserved)
            {
                for (int i = 0; i < SubDataLenth; i++)
                {
                    subd[i] = 0;
                }
            }



            if (contents_ != null)
            {
                fixed (byte* pC = contents)
                    for (int i = 0; i < DataLength && i < t && i < contents_.Length; i++)
                        pC[i] = contents_[i];
            }


        }
        /// <summary>
        /// Only the flag byte is described; the referent, shorts and reserved arrays are not
        /// printed.
        /// </summary>
        public override string ToString()
        {
            StringBuilder SB = new StringBuilder();

            SB.Append("BAT: ");
            SB.Append(BatteryHealth);
            SB.Append(" SD: ");
            SB.Append(SDState);
            SB.Append(" ACC: ");
            SB.Append(AccellerometerActive);
            SB.Append(" IMP: ");
            SB.Append(ImpedanceActive);

            return SB.ToString();
        }

    }
    #endregion
}

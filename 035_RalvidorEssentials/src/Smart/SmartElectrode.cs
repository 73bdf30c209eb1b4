/*
 * Represents a set of electrode channels as a little-endian bit mask of bytes, and converts
 * between that mask and lists of UID values for a given device version. The version selects a
 * positional UID layout through GetUIDArray and a byte count through GetByteCount, and a UID's
 * position in the layout is its bit number. GetBytesForChannels encodes a UID list and
 * GetChannelsForBytes decodes one. When SmartConst.AreSmartReferentsIndexed holds for the version,
 * both use a single index byte instead of bits. ShortsBitArray stores the encoded bytes in rbytes
 * and decodes them on request.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;


namespace Ralvidor.Essentials.Smart
{
    /// <summary>
    /// Wraps rbytes, the raw mask: byte 0 holds bits 0–7, byte 1 holds bits 8–15, and so on. rbytes
    /// is null after the parameterless constructor or after null or empty byte input.
    /// </summary>
    public class ElectrodeBitArray
    {
        protected byte[] rbytes = null;

        public ElectrodeBitArray()
        {

        }
        /// <summary>
        /// Packs two 32-bit words into eight bytes, low word first and each word least significant
        /// byte first; bitslow 0x00000102 gives bytes 02 01 00 00.
        /// </summary>
        public ElectrodeBitArray(uint bitslow, uint bitshigh)
        {
            rbytes = new byte[8];

            rbytes[0] = (byte)((bitslow & 0xFF));
            rbytes[1] = (byte)((bitslow & 0xFF00) >> 8);
            rbytes[2] = (byte)((bitslow & 0xFF0000) >> 16);
            rbytes[3] = (byte)((bitslow & 0xFF000000) >> 24);

            rbytes[4] = (byte)((bitshigh & 0xFF));
            rbytes[5] = (byte)((bitshigh & 0xFF00) >> 8);
            rbytes[6] = (byte)((bitshigh & 0xFF0000) >> 16);
            rbytes[7] = (byte)((bitshigh & 0xFF000000) >> 24);
        }

        /// <summary>
        /// Keeps three bytes in 24-bit mode, dropping bits 24–31, and four bytes otherwise; bits
        /// 0x12345678 give 78 56 34 in 24-bit mode.
        /// </summary>
        public ElectrodeBitArray(uint bits, bool Mode24BitEnabled)
        {
            if (Mode24BitEnabled)
            {
                rbytes = new byte[3];
                rbytes[0] = (byte)((bits & 0xFF));
                rbytes[1] = (byte)((bits & 0xFF00) >> 8);
                rbytes[2] = (byte)((bits & 0xFF0000) >> 16);
            }
            else
            {
                rbytes = new byte[4];
                rbytes[0] = (byte)((bits & 0xFF));
                rbytes[1] = (byte)((bits & 0xFF00) >> 8);
                rbytes[2] = (byte)((bits & 0xFF0000) >> 16);
                rbytes[3] = (byte)((bits & 0xFF000000) >> 24);
            }
        }
        /// <summary>
        /// Copies the input, so later changes to the caller's array do not affect this mask.
        /// </summary>
        public ElectrodeBitArray(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0) return;
            rbytes = new byte[bytes.Length];
            for (int i = 0; i < bytes.Length; i++)
            {
                rbytes[i] = bytes[i];
            }
        }

        /// <summary>
        /// Returns the internal array itself, so writes by the caller change this mask.
        /// </summary>
        public byte[] GetByteArray()
        {
            return rbytes;
        }
        /// <summary>
        /// Returns a new array with every bit flipped and leaves rbytes unchanged; an empty mask
        /// yields null.
        /// </summary>
        public byte[] GetInvertedByteArray()
        {
            if (rbytes.Length > 0)
            {
                byte[] ret = new byte[rbytes.Length];

                for (int i = 0; i < rbytes.Length; i++)
                {
                    byte a = rbytes[i];
                    ret[i] = (byte)(~a);
                }
                
                return ret;
            }
            return null;
        }

        /// <summary>
        /// Replaces rbytes with its inverted copy, so an empty mask becomes null.
        /// </summary>
        public void Invert()
        {
            rbytes = GetInvertedByteArray();
        }

        /// <summary>
        /// True when at least one bit is set. Bytes are never negative, so a positive sum means
        /// some byte is non-zero; a null or all-zero mask is not valid.
        /// </summary>
        public bool Valid
        {
            get
            {
                if(rbytes != null)
                {
                    int sum = 0;
                    for (int i = 0; i < rbytes.Length; i++)
                        sum += rbytes[i];
                    if (sum > 0)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Compares byte by byte. Two null masks count as equal, one null and one non-null as
        /// different, and masks of different length as different even if the extra bytes are zero.
        /// </summary>
        public bool TheSameAs(ElectrodeBitArray other)
        {
            if (other == null) return false;
            if (rbytes == null && other.rbytes  == null) return true;
            if (rbytes == null || other.rbytes == null) return false;
            if (!(rbytes.Length == other.rbytes.Length)) return false;
            for (int i = 0; i < rbytes.Length; i++)
            {
                if (!(rbytes[i] == other.rbytes[i])) return false;
            }
            return true;
        }


        protected enum ElectrodeArrayType
        {
            BT,
            BFB,
            Channels6,
            Channels8,
            Channels16,
            Channels24,
            Channels24Ex,
            Channels32,
            Channels64,
        }
        /// <summary>
        /// Returns a fresh array on each call. Each UID's index is its bit position in the mask, so
        /// reordering entries changes how stored masks decode. The default branch is only reached
        /// by a value outside the enum.
        /// </summary>
        protected UID[] GetElectrodeArray(ElectrodeArrayType type)
        {
            switch(type)
            {
                case ElectrodeArrayType.BT:
                    {
                        return new UID[]
                        {
                            UID.FP1, UID.FPZ, UID.FP2,
                            UID.F7, UID.F3, UID.FZ, UID.F4, UID.F8,
                            UID.T3, UID.C3, UID.CZ, UID.C4, UID.T4,
                            UID.T5, UID.P3, UID.PZ, UID.P4, UID.T6,
                            UID.O1, UID.OZ, UID.O2,
                            UID.A1, UID.A2, UID.RF, UID.X1, UID.X2,
                            UID.BIO1, UID.BIO2 ,UID.BIO3 ,UID.BIO4, UID.VOID1, UID.VOID2
                        };
                    }
                case ElectrodeArrayType.BFB:
                    {
                        return new UID[] { UID.BIO1, UID.BIO1N, UID.BIO2, UID.BIO2N};
                    }
                case ElectrodeArrayType.Channels24:
                    {
                        return new UID[] { 
				                            UID.T5, UID.T3, UID.F7, UID.F3, UID.C3, UID.P3, 
				                            UID.FP1, UID.COMPLEX1, UID.A1, UID.O1, UID.CZ, UID.COMPLEX2, 
				                            UID.FZ, UID.PZ, UID.O2, UID.A2, UID.FP2, UID.P4, 
				                            UID.C4, UID.F4, UID.F8, UID.T4, UID.T6, UID.BIO1
                                         };
                    }
                case ElectrodeArrayType.Channels24Ex:
                    {
                        return new UID[] { 
				                            UID.T5, UID.T3, UID.F7, UID.F3, UID.C3, UID.P3, 
				                            UID.FP1, UID.COMPLEX1, UID.A1, UID.O1, UID.CZ, UID.COMPLEX2, 
				                            UID.FZ, UID.PZ, UID.O2, UID.A2, UID.FP2, UID.P4, 
				                            UID.C4, UID.F4, UID.F8, UID.T4, UID.T6, UID.BIO1,
                                            UID.COMPLEX3, UID.COMPLEX4, UID.COMPLEX5, UID.COMPLEX6, UID.COMPLEX7, UID.COMPLEX8, UID.COMPLEX9, UID.COMPLEX0
                                         };
                    }
                case ElectrodeArrayType.Channels32:
                    {
                        return new UID[] { 
                                        UID.FP1, UID.FP2, UID.F3, UID.F4, UID.C3, UID.C4, UID.P3, UID.P4,
                                        UID.O1, UID.O2, UID.F7, UID.F8, UID.T3, UID.T4, UID.T5, UID.T6,
                                        UID.CZ, UID.FZ, UID.PZ, UID.COMPLEX6, UID.COMPLEX10,UID.COMPLEX8,UID.COMPLEX9,UID.COMPLEX7,
                                        UID.COMPLEX3,UID.COMPLEX4,UID.COMPLEX5,UID.COMPLEX1,UID.COMPLEX2,UID.A1,UID.A2,UID.BIO1
                                         };
                    }
                case ElectrodeArrayType.Channels64:
                    {
                        return new UID[] { 
					UID.COMPLEX1,UID.COMPLEX2,UID.COMPLEX5,UID.COMPLEX6,UID.COMPLEX9,UID.COMPLEX10,UID.COMPLEX13,UID.COMPLEX14,
					UID.COMPLEX15,UID.COMPLEX16,UID.COMPLEX3,UID.COMPLEX4,UID.COMPLEX7,UID.COMPLEX8,UID.COMPLEX11,UID.COMPLEX12,
					UID.COMPLEX18,UID.COMPLEX17,UID.COMPLEX19,UID.COMPLEX28,UID.COMPLEX32,UID.COMPLEX30,UID.COMPLEX31,UID.COMPLEX29,
					UID.COMPLEX25,UID.COMPLEX26,UID.COMPLEX27,UID.COMPLEX23,UID.COMPLEX24,UID.COMPLEX21,UID.COMPLEX22,UID.COMPLEX20,
					UID.COMPLEX33,UID.COMPLEX34,UID.COMPLEX37,UID.COMPLEX38,UID.COMPLEX41,UID.COMPLEX42,UID.COMPLEX45,UID.COMPLEX46,
					UID.COMPLEX47,UID.COMPLEX48,UID.COMPLEX35,UID.COMPLEX36,UID.COMPLEX39,UID.COMPLEX40,UID.COMPLEX43,UID.COMPLEX44,
					UID.COMPLEX50,UID.COMPLEX49,UID.COMPLEX51,UID.COMPLEX60,UID.COMPLEX64,UID.COMPLEX62,UID.COMPLEX63,UID.COMPLEX61,
					UID.COMPLEX57,UID.COMPLEX58,UID.COMPLEX59,UID.COMPLEX55,UID.COMPLEX56,UID.COMPLEX53,UID.COMPLEX54,UID.COMPLEX52
                                         };
                    }
                case ElectrodeArrayType.Channels16:
                    {
                        return new UID[] {UID.C3,UID.FZ,UID.PZ,UID.C4, UID.BIO1,UID.CZ,UID.BIO5,UID.BIO4,
					                      UID.T3,UID.FP1,UID.BIO2,UID.O1,UID.BIO3,UID.O2,UID.FP2,UID.T4
                                         };
                    }
                case ElectrodeArrayType.Channels8:
                    {
                        return new UID[] {
                            UID.COMPLEX1, UID.COMPLEX2, UID.COMPLEX3, UID.COMPLEX4,
                                                UID.COMPLEX5, UID.COMPLEX6, UID.COMPLEX7, UID.COMPLEX8
                                         };
                    }
                case ElectrodeArrayType.Channels6:
                    {
                        return new UID[] {UID.C3,UID.FZ,UID.PZ,UID.C4, UID.BIO1,UID.CZ,UID.VOID1,UID.VOID2
                                         };
                    }
                default:
                    {
                        return null;
                    }
            }
        }

        /// <summary>
        /// Maps a device version to its layout, and versions not listed fall back to the 32-channel
        /// layout. Because the method is virtual, a subclass can supply other layouts for the same
        /// versions.
        /// </summary>
        protected virtual UID[] GetUIDArray(int Version)
        {
            switch (Version)
            {
                case 80:
                case 84:
                case 85:
                case 94:
                case 95:
                case 99:
                    {
                        return GetElectrodeArray(ElectrodeArrayType.BT);
                    }
                case 92:
                case 93:
                case 100:
                    {
                        return GetElectrodeArray(ElectrodeArrayType.Channels24);
                    }
                case 96:
                    {
                        return GetElectrodeArray(ElectrodeArrayType.Channels32);
                    }
                case 97:
                    return GetElectrodeArray(ElectrodeArrayType.BFB);

                case 98:
                    return GetElectrodeArray(ElectrodeArrayType.Channels64);

                case 120:
                    return GetElectrodeArray(ElectrodeArrayType.Channels6);

                case 121:
                    return GetElectrodeArray(ElectrodeArrayType.Channels8);

                case 122:
                    return GetElectrodeArray(ElectrodeArrayType.Channels16);
            }
            return GetElectrodeArray(ElectrodeArrayType.Channels32);
        }

        /// <summary>
        /// Mask size in bytes for each version, at eight bits per byte; versions not listed use 3
        /// bytes, or 24 bits. For example, version 98 pairs the 64-entry layout with 8 bytes, and
        /// version 122 pairs the 16-entry layout with 2 bytes.
        /// </summary>
        public int GetByteCount(int Version)
        {
            switch (Version)
            {
                case 80:
                case 84:
                case 85:
                case 94:
                case 95:
                case 96:
                case 99:
                    return 4;
                case 97:
                    return 1;
                case 120:
                    return 1;
                case 121:
                    return 1;
                case 98:
                    return 8;
                case 122:
                    return 2;

                default:
                    return 3;
            }
        }

        /// <summary>
        /// The returned array always has GetByteCount(Version) bytes, and it stays all zero for a
        /// null or empty list or a null layout.
        /// </summary>
        public byte[] GetBytesForChannels(UID[] uidarray, int Version)
        {
            int ByteCount = GetByteCount(Version);
            byte[] bts = new byte[ByteCount];

            if (uidarray == null || uidarray.Length == 0) return bts;

            UID[] uidlist = GetUIDArray(Version);
            if (uidlist == null) return bts;
            // In indexed form, byte 0 holds a code rather than bits. A two-entry list gives 5;
            // otherwise the code is the 1-based position of the first UID in the BFB table, for
            // example 3 for BIO2, or 0 when that UID is not in the table.
            if(SmartConst.AreSmartReferentsIndexed(Version))
            {
                if(uidarray.Length == 2)
                {
                    bts[0] = 5;
                }
                else
                {
                    UID[] bfbarray = GetElectrodeArray(ElectrodeArrayType.BFB);
                    UID testid = uidarray[0];
                    for(int i = 0; i < bfbarray.Length; i++)
                    {
                        if(testid == bfbarray[i])
                        {
                            bts[0] = (byte)(i + 1);
                        }
                    }
                }
                return bts;
            }
            foreach(UID uid0 in uidarray)
            {
                UID uid = uid0;
                // The _ACT forms of A1 and A2 share the bit of the plain form.
                if (uid == UID.A1_ACT)
                    uid = UID.A1;
                if (uid == UID.A2_ACT)
                    uid = UID.A2;

                int index = -1;
                for(int i = 0; i < uidlist.Length; i++)
                {
                    if(uidlist[i] == uid)
                    {
                        index = i;
                        break;
                    }
                }
                // UIDs absent from the layout are skipped without error.
                if (index == -1)
                {
                    //not founded
                    continue;
                }
                // The byte is index/8 and the bit is index mod 8: index 13 sets bit 5 of byte 1,
                // i.e. bts[1] |= 0x20. Indexes past the mask size are dropped.
                int ii = index >> 3;
                if(ii >= 0 && ii < ByteCount)
                {
                    bts[ii] |= (byte)(1 << (index - (ii << 3)));
                }
            }
            return bts;
        }

        /// <summary>
        /// Decodes a mask with every bit set, which lists every layout entry that fits in the byte
        /// count. In indexed form byte 0 is 0xFF, index 254 is out of range, and the first layout
        /// entry is returned.
        /// </summary>
        public List<UID> GetChannelsForAll(int Version)
        {
            int ByteCount = GetByteCount(Version);
            byte[] bts = new byte[ByteCount];
            for(int i = 0; i < ByteCount; i++)
                bts[i] = 0xFF;

            return GetChannelsForBytes(bts, Version);
        }

        /// <summary>
        /// Decodes buffer using the version's layout; returns null for a null buffer or a null
        /// layout.
        /// </summary>
        public List<UID> GetChannelsForBytes(byte[] buffer, int Version)
        {
            int ByteCount = GetByteCount(Version);
            if (buffer == null) return null;
            UID[] uidlist = GetUIDArray(Version);
            if (uidlist == null) return null;

            List<UID> list = new List<UID>();
            // Indexed form reverses GetBytesForChannels. Code n returns layout entry n-1. Code 5,
            // when it is out of range, returns entries 1 and 3, which are BIO1N and BIO2N in the
            // BFB table. Any other out-of-range code, including 0, returns entry 0.
            if (SmartConst.AreSmartReferentsIndexed(Version))
            {
                int idx = buffer[0] - 1;
                if(idx >= 0 && idx < uidlist.Length)
                {
                    list.Add(uidlist[idx]);
                }
                else
                {
                    if(idx == 4)
                    {
                        list.Add(uidlist[1]);
                        list.Add(uidlist[3]);
                    }
                    else
                        list.Add(uidlist[0]);
                }
                return list;
            }

            // b is the bit within byte ib. Layout entries whose bit lies past the byte count or
            // past the end of buffer are treated as clear.
            int b = 0;
            int ib = 0;
            for(int i = 0; i < uidlist.Length; i++)
            {
                if(ib >= 0 && ib < ByteCount && ib < buffer.Length)
                {
                    if ((buffer[ib] & (1 << b)) > 0)
                    {
                        var uid = uidlist[i];
                        // Plain A1 and A2 bits are reported in their _ACT forms, the reverse of
                        // the mapping used when encoding.
                        if (uid == UID.A1)
                            uid = UID.A1_ACT;
                        if (uid == UID.A2)
                            uid = UID.A2_ACT;
                        list.Add(uid);
                    }
                }

                b++;
                if(b >= 8)
                {
                    b = 0;
                    ib++;
                }
            }
            return list;
        }

        /// <summary>
        /// Writes one line per byte, giving its index and two hex digits. With Inverted set, ~
        /// promotes the byte to int, so the value prints as eight hex digits; 0x0F shows as
        /// FFFFFFF0.
        /// </summary>
        public string GetText(bool Inverted)
        {
            StringBuilder sb = new StringBuilder();
            if (rbytes != null)
            {
                int sum = 0;
                for (int i = 0; i < rbytes.Length; i++)
                {
                    sum += rbytes[i];
                    if (Inverted)
                        sb.AppendLine(" [" + i.ToString() + "]  " + (~rbytes[i]).ToString("X2") + " ");
                    else
                        sb.AppendLine(" [" + i.ToString() + "]  " + rbytes[i].ToString("X2") + " ");
                }
            }
            else
                sb.AppendLine("[ NULL ]");

            return sb.ToString();
        }

        /// <summary>
        /// Writes all bytes as one hex string with no separators; bytes 01 A0 give "01A0".
        /// </summary>
        public string GetTextShort()
        {
            StringBuilder sb = new StringBuilder();
            if (rbytes != null)
            {
                int sum = 0;
                for (int i = 0; i < rbytes.Length; i++)
                {
                    sb.Append(rbytes[i].ToString("X2"));
                }
            }
            else
                sb.AppendLine("[ NULL ]");

            return sb.ToString();
        }

        /// <summary>
        /// MemberwiseClone keeps the runtime type, so a ShortsBitArray clones as a ShortsBitArray.
        /// rbytes is then copied, so the clone and the original do not share the array.
        /// </summary>
        public object Clone()
        {
            ElectrodeBitArray clone = MemberwiseClone() as ElectrodeBitArray;
            if (rbytes != null)
            {
                clone.rbytes = new byte[rbytes.Length];
                for(int i = 0; i < clone.rbytes.Length; i++)
                    clone.rbytes[i] = rbytes[i];
            }
            else
                clone.rbytes = null;
            return clone;
        }
        public override string ToString()
        {
            return GetText(false);
        }
    }

    /// <summary>
    /// Adds construction from UID lists and conversion back to them; the inherited Clone satisfies
    /// ICloneable.
    /// </summary>
    public class ShortsBitArray : ElectrodeBitArray, ICloneable
    {
        public ShortsBitArray() : base()
        {

        }
        public ShortsBitArray(uint bitslow, uint bitshigh) : base(bitslow, bitshigh)
        {
            
        }
        public ShortsBitArray(uint bits, bool Mode24BitEnabled) : base(bits, Mode24BitEnabled)
        {
            
        }
        public ShortsBitArray(byte[] bytes) : base(bytes)
        {

        }
        /// <summary>
        /// In bit form, GetUIDS with the same Version returns the listed channels that the layout
        /// holds, in layout order, with A1 and A2 as their _ACT forms.
        /// </summary>
        public ShortsBitArray(UID[] uidList, int Version)
        {
            rbytes = GetBytesForChannels(uidList, Version);
        }

        public List<UID> GetUIDS(int Version)
        {
            return GetChannelsForBytes(rbytes, Version);
        }
    }
}

/*
 * Maps a fixed 250-byte file header onto named fields through an explicit layout, so Contents,
 * FileDateTime, the fixed byte arrays and _Flags share one block of memory. Writing any property
 * therefore changes the bytes GetContents returns. Text fields are fixed-width slots written and
 * read by StringOperations, with the slot length as the limit. The date goes through
 * SmartEEGFile's converters, the examination GUID is kept as shortened Base64 text, and flags are
 * bits of a ushort. IsSignature checks a raw buffer for the text signature without building a
 * struct.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System;

namespace Ralvidor.Essentials.Smart
{
    /// <summary>
    /// The offsets below tile the 250 bytes without gaps: 4 date bytes, 6 signature bytes, then
    /// text slots of 12, 52, 12, 2, 52, 32, 52 and 24 bytes, and finally 2 flag bytes at 248,
    /// ending exactly at 250.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = ContentsLength, Pack = 1)]
    public unsafe struct SmartFileHeader
    {
        public const int MainDataLength = 250;
        public const int ContentsLength = MainDataLength;
        [FieldOffset(0)]
        public fixed byte Contents[ContentsLength];
        /// <summary>
        /// FileDateTime overlays the first four bytes of Contents, so it is part of what
        /// GetContents copies.
        /// </summary>
        [FieldOffset(0)]
        public uint FileDateTime;

        public const string TextSignature = "EEGMBL";
        private const int SignatureLength = 6;
        [FieldOffset(4)]
        public fixed byte _Signature[SignatureLength];

        private const int ShifrLength = 12;
        [FieldOffset(10)]
        public fixed byte _Shifr[ShifrLength];

        private const int NameLength = 52;
        [FieldOffset(22)]
        public fixed byte _Name[NameLength];

        private const int BornLength = 12;
        [FieldOffset(74)]
        public fixed byte _Born[BornLength];

        private const int GenderLength = 2;
        [FieldOffset(86)]
        public fixed byte _Gender[GenderLength];

        private const int AddressLength = 52;
        [FieldOffset(88)]
        public fixed byte _Address[AddressLength];

        private const int SertifLength = 32;
        [FieldOffset(140)]
        public fixed byte _Sertif[SertifLength];

        private const int DiagnosisLength = 52;
        [FieldOffset(172)]
        public fixed byte _Diagnosis[DiagnosisLength];

        private const int FragNameLength = 24;
        [FieldOffset(224)]
        public fixed byte _FragName[FragNameLength];

        private const int FlagsLength = 2;
        [FieldOffset(248)] //2
        public ushort _Flags;

        /// <summary>
        /// Copies every byte of the header, date and flags included, because MainDataLength equals
        /// ContentsLength. The returned array is a separate copy, so later changes to the struct do
        /// not reach it.
        /// </summary>
        public byte[] GetContents()
        {
            byte[] data = new byte[ContentsLength];
            fixed (byte* p = Contents)
                for (int i = 0; i < MainDataLength; i++)
                    data[i] = p[i];

            return data;
        }

        public DateTime HeaderDateTime
        {
            get
            {
                return SmartEEGFile.FileDateTimeToDateTime(FileDateTime);
            }
            set
            {
                FileDateTime = SmartEEGFile.DateTimeToFileDateTime(value);
            }
        }

        unsafe string Signature
        {
            set
            {
                string val = value;
                fixed (byte* p = _Signature)
                    StringOperations.EncodeString(p, val, SignatureLength, null);
            }
            get
            {
                fixed (byte* p = _Signature)
                    return StringOperations.DecodeString(p, SignatureLength);
            }
        }

        /// <summary>
        /// Compares each buffer byte with the character code of TextSignature starting at offset. A
        /// buffer with fewer than six bytes after offset returns false instead of being read past
        /// its end.
        /// </summary>
        public static bool IsSignature(byte[] buf, int offset)
        {
            if (offset + TextSignature.Length > buf.Length)
                return false;
            for (int i = 0; i < TextSignature.Length; i++)
                if (buf[i + offset] != TextSignature[i])
                    return false;
            return true;
        }

        /// <summary>
        /// Writes TextSignature into the six-byte slot at offset 4 through StringOperations, the
        /// same encoder the text properties use.
        /// </summary>
        public unsafe void UpdateSignature()
        {
            fixed (byte* p = _Signature)
                StringOperations.EncodeString(p, TextSignature, SignatureLength, null);
        }

        /// <summary>
        /// Base64 of the 16 GUID bytes is 24 characters. Keeping the first 12 fits the 12-byte
        /// slot, but those 12 characters carry only 9 bytes. Text that is not a GUID, including
        /// null, is caught and gives an empty string.
        /// </summary>
        static string GUIDtoCompactString(string g)
        {
            string res = "";
            try
            {
                System.Guid gg = new System.Guid(g);
                res = Convert.ToBase64String(gg.ToByteArray()).Substring(0, 12);
            }
            catch (Exception)
            {
            }
            return res;
        }

        static System.Guid StringToGUID(string c)
        {
            System.Guid gg = System.Guid.Empty;
            try
            {

                var guidBytes = new byte[16];
                var b = Convert.FromBase64String(c);
                Buffer.BlockCopy(b, 0, guidBytes, 0, b.Length);
                gg = new System.Guid(guidBytes);
            }
            catch (Exception)
            {
            }
            return gg;
        }

        /// <summary>
        /// Decoded bytes are copied to the front of a 16-byte array, so a 12-character compact
        /// string fills the first 9 bytes and leaves the last 7 zero. Invalid Base64, or more than
        /// 16 decoded bytes, is caught and yields the text of Guid.Empty.
        /// </summary>
        public static string CompactStringToGUID(string c)
        {
            System.Guid gg = new System.Guid();
            try
            {
                var guidBytes = new byte[16];
                var b = Convert.FromBase64String(c);
                Buffer.BlockCopy(b, 0, guidBytes, 0, b.Length);
                gg = new System.Guid(guidBytes);
            }
            catch (Exception)
            {
            }
            return gg.ToString();
        }

        public unsafe string ExaminationGUIDStr
        {
            set
            {
                string val = GUIDtoCompactString(value);
                fixed (byte* p = _Shifr)
                    StringOperations.EncodeString(p, val, ShifrLength, null);
            }
            // An empty or blank slot returns an empty string rather than the Guid.Empty text, so
            // an unset header reads as having no GUID. Any other text is expanded by
            // CompactStringToGUID, which restores only the first 9 bytes of the original GUID.
            get
            {
                string str = null;
                fixed (byte* p = _Shifr)
                    str = StringOperations.DecodeString(p, ShifrLength);

                if (!string.IsNullOrWhiteSpace(str))
                    return CompactStringToGUID(str);
                return "";
            }
        }

        /// <summary>
        /// Each text property pins its fixed buffer so StringOperations can write or read through a
        /// pointer bounded by that slot's length. The same pattern repeats for the properties
        /// below.
        /// </summary>
        public unsafe string Name
        {
            set
            {
                fixed (byte* p = _Name)
                    StringOperations.EncodeString(p, value, NameLength, null);
            }
            get
            {
                fixed (byte* p = _Name)
                    return StringOperations.DecodeString(p, NameLength);
            }
        }

        public unsafe DateTime Born
        {
            set
            {
                // The date is stored as short date text in the current culture and parsed back by
                // DateTime.TryParse in the current culture, so a file read under another culture
                // may give a different date or fail to parse.
                string val = value.ToShortDateString();
                fixed (byte* p = _Born)
                    StringOperations.EncodeString(p, val, BornLength, null);
            }
            get
            {
                string str;
                fixed (byte* p = _Born)
                    str = StringOperations.DecodeString(p, BornLength);
                DateTime dt;
                // Empty or unparsable text returns DateTime.MinValue instead of throwing.
                if (DateTime.TryParse(str, out dt))
                    return dt;
                return DateTime.MinValue;
            }
        }

        public unsafe string Gender
        {
            set
            {
                fixed (byte* p = _Gender)
                    StringOperations.EncodeString(p, value, GenderLength, null);
            }
            get
            {
                fixed (byte* p = _Gender)
                    return StringOperations.DecodeString(p, GenderLength);
            }
        }

        public unsafe string Address
        {
            set
            {
                fixed (byte* p = _Address)
                    StringOperations.EncodeString(p, value, AddressLength, null);
            }
            get
            {
                fixed (byte* p = _Address)
                    return StringOperations.DecodeString(p, AddressLength);
            }
        }

        /// <summary>
        /// Passport reads and writes the slot declared as _Sertif at offset 140.
        /// </summary>
        public unsafe string Passport
        {
            set
            {
                fixed (byte* p = _Sertif)
                    StringOperations.EncodeString(p, value, SertifLength, null);
            }
            get
            {
                fixed (byte* p = _Sertif)
                    return StringOperations.DecodeString(p, SertifLength);
            }
        }

        public unsafe string Diagnosis
        {
            set
            {
                fixed (byte* p = _Diagnosis)
                    StringOperations.EncodeString(p, value, DiagnosisLength, null);
            }
            get
            {
                fixed (byte* p = _Diagnosis)
                    return StringOperations.DecodeString(p, DiagnosisLength);
            }
        }

        /// <summary>
        /// ExamDescription uses the 24-byte _FragName slot at offset 224.
        /// </summary>
        public unsafe string ExamDescription
        {
            set
            {
                fixed (byte* p = _FragName)
                    StringOperations.EncodeString(p, value, FragNameLength, null);
            }
            get
            {
                fixed (byte* p = _FragName)
                    return StringOperations.DecodeString(p, FragNameLength);
            }
        }

        /// <summary>
        /// Clearing inverts the flag in 32 bits and then narrows it to 16. For flag 0x0004, ~ gives
        /// 0xFFFFFFFB, the ushort cast gives 0xFFFB, and the AND clears only bit 2.
        /// </summary>
        public void SetFlag(SmartHeaderFlags flag, bool State)
        {
            if (State)
                _Flags |= (ushort)flag;
            else
                _Flags &= (ushort)~(uint)flag;
        }

        /// <summary>
        /// Returns true only when every bit of flag is set, so a value that combines several bits
        /// needs all of them.
        /// </summary>
        public bool GetFlag(SmartHeaderFlags flag)
        {
            return ((_Flags & (ushort)flag) == (ushort)flag);
        }
    }
}

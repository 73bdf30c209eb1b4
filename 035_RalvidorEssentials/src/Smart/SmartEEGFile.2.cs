using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System;

namespace Ralvidor.Essentials.Smart
{
    /// <summary>
    /// Fixed 250-byte record. Each text field starts where the previous one ends: date 0..3,
    /// signature 4..9, shifr 10..21, name 22..73, born 74..85, gender 86..87, address 88..139,
    /// sertif 140..171, diagnosis 172..223, frag name 224..247, flags 248..249. Changing any length
    /// means shifting every later offset so the total stays 250.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = ContentsLength, Pack = 1)]
    public unsafe struct SmartFileHeader
    {
        public const int MainDataLength = 250;
        public const int ContentsLength = MainDataLength;
        /// <summary>
        /// Contents overlays the whole record, so writing any field changes these bytes, and
        /// GetContents sees the change.
        /// </summary>
        [FieldOffset(0)]
        public fixed byte Contents[ContentsLength];
        /// <summary>
        /// FileDateTime takes the first 4 bytes, which is why the signature begins at offset 4.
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
        /// <summary>
        /// Last two bytes of the record: 248 + 2 = 250.
        /// </summary>
        [FieldOffset(248)] //2
        public ushort _Flags;

        public byte[] GetContents()
        {
            int sz = ContentsLength;
            byte[] data = new byte[sz];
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

        public static bool IsSignature(byte[] buf, int offset)
        {
            // Returns false if fewer than six bytes remain after offset, instead of indexing past
            // the end.
            if (offset + TextSignature.Length > buf.Length)
                return false;
            // Compares raw bytes with the characters of "EEGMBL", so the signature is matched as
            // single-byte ASCII.
            for (int i = 0; i < TextSignature.Length; i++)
                if (buf[i + offset] != TextSignature[i])
                    return false;
            return true;
        }

        /// <summary>
        /// "EEGMBL" is exactly SignatureLength characters, so it fills the whole 6-byte field.
        /// </summary>
        public unsafe void UpdateSignature()
        {
            fixed (byte* p = _Signature)
                StringOperations.EncodeString(p, TextSignature, SignatureLength, null);
        }

        /// <summary>
        /// Shortens a Guid string to 12 Base64 characters. Malformed input is swallowed and yields
        /// an empty string.
        /// </summary>
        static string GUIDtoCompactString(string g)
        {
            string res = "";
            try
            {
                System.Guid gg = new System.Guid(g);
                // A Guid's 16 bytes give 24 Base64 characters. Keeping the first 12 stores only
                // the first 9 bytes of the Guid. That is exactly the 12-byte _Shifr field.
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

                var randomBytes = new byte[16];
                var b = Convert.FromBase64String(c);
                Buffer.BlockCopy(b, 0, randomBytes, 0, b.Length);
                gg = new System.Guid(randomBytes);
            }
            catch (Exception)
            {
            }
            return gg;
        }

        /// <summary>
        /// Reverses GUIDtoCompactString. Bad Base64 does not throw but returns the string form of
        /// Guid.Empty.
        /// </summary>
        public static string CompactStringToGUID(string c)
        {
            System.Guid gg = new System.Guid();
            try
            {
                var randomBytes = new byte[16];
                var b = Convert.FromBase64String(c);
                // A 12-character string decodes to 9 bytes and the remaining 7 bytes of the array
                // stay zero, so a Guid read back from _Shifr matches the written one only in its
                // first 9 bytes. Input that decodes to more than 16 bytes makes BlockCopy throw,
                // and the catch then returns Guid.Empty as a string.
                Buffer.BlockCopy(b, 0, randomBytes, 0, b.Length);
                gg = new System.Guid(randomBytes);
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
                // An invalid Guid string is stored as empty text, not rejected.
                string val = GUIDtoCompactString(value);
                fixed (byte* p = _Shifr)
                    StringOperations.EncodeString(p, val, ShifrLength, null);
            }
            get
            {
                string str = null;
                fixed (byte* p = _Shifr)
                    str = StringOperations.DecodeString(p, ShifrLength);

                // A blank field returns an empty string rather than the string of Guid.Empty that
                // CompactStringToGUID would give.
                if (!string.IsNullOrWhiteSpace(str))
                    return CompactStringToGUID(str);
                return "";
            }
        }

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
                // ToShortDateString and TryParse both use the current culture. A date written
                // under one culture may read back differently or fail under another.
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
                if (DateTime.TryParse(str, out dt))
                    return dt;
                // An empty or unparsable field reads as DateTime.MinValue, not as an error.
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

        public void SetFlag(SmartHeaderFlags flag, bool State)
        {
            // Clearing goes through uint and back to ushort so the complement keeps just the low
            // 16 bits. Example: flag 0x0004 gives mask 0xFFFB.
            if (State)
                _Flags |= (ushort)flag;
            else
                _Flags &= (ushort)~(uint)flag;
        }

        public bool GetFlag(SmartHeaderFlags flag)
        {
            // True only when every bit of flag is set, so a combined flag passes only if all its
            // parts are on.
            return ((_Flags & (ushort)flag) == (ushort)flag);
        }
    }

    /// <summary>
    /// Обеспечивает работу со структурой начала файла с сигналами.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = ContentsLength, Pack = 1)]
    public unsafe struct SmartStartHeader
    {
        /// <summary>
        /// Длина размещения данных в памяти.
        /// </summary>
        public const int ContentsLength = 8;
        /// <summary>
        /// Данные всего заголовка в памяти.
        /// </summary>
        [FieldOffset(0)]
        public fixed byte Contents[ContentsLength];
        /// <summary>
        /// Дата и время записи файла.
        /// </summary>
        [FieldOffset(0)]
        public uint FileDateTime;
        /// <summary>
        /// Длина записи в тиках.
        /// </summary>
        [FieldOffset(4)]
        public uint RecordLength;

        /// <summary>
        /// Выдача представления заголовка в виде массива байт.
        /// </summary>
        /// <returns>Байтный массив.</returns>
        public unsafe byte[] GetContents()
        {
            byte[] data = new byte[ContentsLength];
            fixed (byte* p = Contents)
                for (int i = 0; i < ContentsLength; i++)
                    data[i] = p[i];
            return data;
        }

        /// <summary>
        /// Установка или выдача даты и времени записи.
        /// </summary>
        public DateTime HeaderDateTime
        {
            set
            {
                FileDateTime = SmartEEGFile.DateTimeToFileDateTime(value);
            }
            get
            {
                return SmartEEGFile.FileDateTimeToDateTime(FileDateTime);
            }

        }

    }

    /// <summary>
    /// Обеспечивает работу со структурой расширенного начала файла с сигналами.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    public unsafe struct SmartFileHeaderEx
    {
        /// <summary>
        /// Максимальный размер начала файла с сигналами.
        /// </summary>
        public const int Header32LengthMax = 2030;
        public const int Header64LengthMax = 8000;
        /// <summary>
        /// Длина основной невариативной области заголовка.
        /// </summary>
        public const int BaseContentsLength = 512;
        /// <summary>
        /// Длина начальной части заголовка, не входящей в невариативную область.
        /// </summary>
        const int CoreHeaderLength = 18;
        /// <summary>
        /// Длина шаблона идентификации принадлежности файла к формату.
        /// </summary>
        const int SignatureLength = 8;
        /// <summary>
        /// Длина массива для хранения GUID записи.
        /// </summary>
        const int GUIDLength = 16;
        /// <summary>
        /// Длина имени пациента;
        /// </summary>
        const int NameLength = 52; //in bytes
        /// <summary>
        /// Длина данных о дате рождения;
        /// </summary>
        const int BornLength = 8;
        /// <summary>
        /// Длина данных о поле;
        /// </summary>
        const int GenderLength = 2;
        /// <summary>
        /// Длина адреса;
        /// </summary>
        const int AddressLength = 52;
        /// <summary>
        /// Длина телефона (в байтах);
        /// </summary>
        const int PhoneLength = 24;
        /// <summary>
        /// Длина паспорта.
        /// </summary>
        const int SertifLength = 24;
        /// <summary>
        /// Длина диагноза;
        /// </summary>
        const int DiagnosisLength = 32;
        /// <summary>
        /// Длина данных о вакансии;
        /// </summary>
        const int JobLength = 52;
        /// <summary>
        /// Длина данных о направлении;
        /// </summary>
        const int DirectionLength = 32;
        /// <summary>
        /// Длина названия комментария;
        /// </summary>
        const int CommentLength = 52;
        /// <summary>
        /// Длина данных о враче проводящем обследование;
        /// </summary>
        const int DoctorLength = 32;
        /// <summary>
        /// Длина данных об истории болезни;
        /// </summary>
        const int HistoryLength = 32;
        /// <summary>
        /// Длина описания цели обследования.
        /// </summary>
        const int ExamDescNameLength = 32;
        /// <summary>
        /// Длина зарезервированной области заголовка.
        /// </summary>
        const int ReservedPatDataLength = 34;
        /// <summary>
        /// Данные в памяти в форме байтного массива.
        /// </summary>
        [FieldOffset(0)]
        public fixed byte Contents[BaseContentsLength];
        /// <summary>
        /// Сигнатура, по которой идентифицируется принадлежность файла к классу.
        /// </summary>
        [FieldOffset(0)]
        public fixed byte _Signature[SignatureLength];
        /// <summary>
        /// Дата и время записи.
        /// </summary>
        [FieldOffset(8)]
        public uint FileDateTime;
        /// <summary>
        /// Размер общей части заголовка. Используется для размещения собственно данных обследования сразу за общим заголовком для обеспечения максимальной обратной совместимости.
        /// </summary>
        [FieldOffset(12)]
        public uint HeaderSize;
        [FieldOffset(16)]
        public byte Reserved1;
        [FieldOffset(17)]
        public byte Reserved2;
        const short DefaultVersion = 1;
        /// <summary>
        /// Версия заголовка. Начинается с 1.
        /// </summary>
        [FieldOffset(18)]
        public short Version;
        /// <summary>
        /// Смещение вариативной данных до невариативной области.
        /// </summary>
        [FieldOffset(20)]
        public short ExtendedDataOffset;
        [FieldOffset(22)]
        public short Reserved;
        /// <summary>
        /// GUID обследования.
        /// </summary>
        [FieldOffset(24)]
        public fixed byte _ExaminationGUID[GUIDLength];
        /// <summary>
        /// Имя пациента.
        /// </summary>
        [FieldOffset(40)]
        public fixed byte _Name[NameLength];
        /// <summary>
        /// Дата рождения пациента.
        /// </summary>
        [FieldOffset(92)]
        public long _Born;
        /// <summary>
        /// Пол пациента.
        /// </summary>
        [FieldOffset(100)]
        public fixed byte _Gender[GenderLength];
        /// <summary>
        /// Адрес пациента.
        /// </summary>
        [FieldOffset(102)]
        public fixed byte _Address[AddressLength];
        /// <summary>
        /// Номер телефона.
        /// </summary>
        [FieldOffset(154)]
        public fixed byte _Phone[PhoneLength];
        /// <summary>
        /// Номер паспорта.
        /// </summary>
        [FieldOffset(178)]
        public fixed byte _Sertif[SertifLength];
        /// <summary>
        /// Диагноз.
        /// </summary>
        [FieldOffset(202)]
        public fixed byte _Diagnosis[DiagnosisLength];
        /// <summary>
        /// Название вакансии.
        /// </summary>
        [FieldOffset(234)]
        public fixed byte _JobName[JobLength];
        /// <summary>
        /// Название направления.
        /// </summary>
        [FieldOffset(286)]
        public fixed byte _DirectionName[DirectionLength];
        /// <summary>
        /// Название комментария.
        /// </summary>
        [FieldOffset(318)]
        public fixed byte _CommentName[CommentLength];
        /// <summary>
        /// ФИО врача проводивщего обследование.
        /// </summary>
        [FieldOffset(370)]
        public fixed byte _DoctorName[DoctorLength];
        /// <summary>
        /// Краткое описание истории болезни.
        /// </summary>
        [FieldOffset(402)]
        public fixed byte _HistoryName[HistoryLength];
        /// <summary>
        /// Описание цели обследования.
        /// </summary>
        [FieldOffset(434)]
        public fixed byte _ExamDescName[ExamDescNameLength];

        /// <summary>
        /// Рост.
        /// </summary>
        [FieldOffset(466)]
        public float Height;
        /// <summary>
        /// Вес.
        /// </summary>
        [FieldOffset(470)]
        public float Weight;
        /// <summary>
        /// Версия прошивки.
        /// </summary>
        [FieldOffset(474)]
        public int _FirmwareVersion;
        /// <summary>
        /// Зарезервированные данные.
        /// </summary>
        [FieldOffset(478)]
        public fixed byte _ReservedPatData[ReservedPatDataLength];



        /// <summary>
        /// Выдача данных невариативной части заголовка.
        /// </summary>
        /// <returns>Байтовый массив.</returns>
        public unsafe byte[] GetBaseContents()
        {
            // Skips the 18-byte core (signature, date, HeaderSize, two reserved bytes). The result
            // starts at Version: 512 - 18 = 494 bytes.
            int sz = BaseContentsLength - CoreHeaderLength;
            byte[] data = new byte[sz];
            fixed (byte* p = Contents)
                for (int i = 0; i < sz; i++)
                    data[i] = p[CoreHeaderLength + i];

            return data;
        }

        /// <summary>
        /// These 8 bytes are written to _Signature at offset 0 and checked by IsSignature. Files
        /// written with a different value would no longer be recognized.
        /// </summary>
        static byte[] signature = { 0xFF, 0xFF, 0xFF, 0xFF, 0x26, 0x59, 0x41, 0x31 };
        /// <summary>
        /// Проверка заголовка файла на то что он записан в этом формате и выдача его версии и длины для последующей обработки.
        /// </summary>
        /// <param name="buf">Строковый буфер который необходимо проверить.</param>
        /// <param name="Version">Возвращается версия.</param>
        /// <param name="HeaderSize">Возвращается размер стартового раздела c возможными расширениями.</param>
        /// <returns>true если файл принадлежит к формату.</returns>
        public static bool IsSignature(byte[] buf, ref int Version, ref int HeaderSize)
        {
            Version = 0;
            if (buf.Length < signature.Length) return false;
            for (int i = 0; i < signature.Length; i++)
                if (buf[i] != signature[i])
                    return false;
            // With fewer than 20 bytes, the signature alone decides the result. Version stays 0
            // and HeaderSize keeps whatever the caller passed in.
            if (buf.Length >= 20)
            {
                // Little-endian reads that match the Version field at 18..19 and HeaderSize at
                // 12..15. Example: bytes 0x01, 0x00 give Version 1. Bytes 0x00, 0x02, 0x00, 0x00
                // give HeaderSize 512.
                Version = (buf[18] | (buf[19] << 8));
                HeaderSize = buf[12] | (buf[13] << 8) | (buf[14] << 16) | (buf[15] << 24);
            }
            return true;
        }

        /// <summary>
        /// Обновление сигнатуры, а именно - установка версии и смещения вариативной части заголовка 
        /// (вытекающего из размера невариативной области заголовка), и создание двух уровней заголовка.
        /// </summary>
        public unsafe void UpdateSignature()
        {
            fixed (byte* sgn = _Signature)
            fixed (byte* csgn = signature)
                for (int i = 0; i < SignatureLength; i++)
                {
                    sgn[i] = csgn[i];
                }
            // Sets only signature, Version and ExtendedDataOffset. HeaderSize and FileDateTime are
            // left as they are.
            Version = DefaultVersion;
            // 512 is the end of the fixed area. Its fields end with _ReservedPatData at 478..511,
            // so variable data starts right after it.
            ExtendedDataOffset = BaseContentsLength;
        }

        /// <summary>
        /// Установка и выдача даты и времени записи.
        /// </summary>
        public DateTime HeaderDateTime
        {
            set
            {
                FileDateTime = SmartEEGFile.DateTimeToFileDateTime(value);
            }
            get
            {
                return SmartEEGFile.FileDateTimeToDateTime(FileDateTime);
            }
        }

        /// <summary>
        /// Установка и выдача GUIDа обследования.
        /// </summary>
        public unsafe string ExaminationGUIDStr
        {
            set
            {
                System.Guid key = System.Guid.Empty;
                // Null or empty stores Guid.Empty. A malformed string makes the Guid constructor
                // throw FormatException.
                if (!string.IsNullOrEmpty(value))
                    key = new System.Guid(value);
                // Stored in Guid.ToByteArray order, where the first three groups are
                // little-endian. Reading must use the Guid(byte[]) constructor to get the same
                // value back.
                byte[] buf = key.ToByteArray();
                fixed (byte* p = _ExaminationGUID)
                    for (int i = 0; i < GUIDLength; i++)
                        p[i] = buf[i];
            }
            get
            {
                byte[] buf = new byte[GUIDLength];
                fixed (byte* p = _ExaminationGUID)
                    for (int i = 0; i < GUIDLength; i++)
                        buf[i] = p[i];
                // Always returns the 36-character hyphenated form. Unlike SmartFileHeader, an
                // unset field does not read as an empty string.
                System.Guid key = new System.Guid(buf);
                return key.ToString();
            }
        }
        /// <summary>
        /// Имя пациента.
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
        /// <summary>
        /// Дата рождения пациента.
        /// </summary>
        public DateTime Born
        {
            set
            {
                // ToBinary keeps DateTimeKind along with the ticks in the 8-byte _Born at 92..99,
                // and FromBinary restores both.
                _Born = value.ToBinary();
            }
            get
            {
                return DateTime.FromBinary(_Born);
            }
        }
        /// <summary>
        /// Пол пациента.
        /// </summary>
        public unsafe string Gender
        {
            set
            {
                fixed (byte* p = _Gender)
                {
                    StringOperations.EncodeString(p, value, GenderLength, null);
                }
            }
            get
            {
                fixed (byte* p = _Gender)
                    return StringOperations.DecodeString(p, GenderLength);
            }
        }
        /// <summary>
        /// Адрес пациента.
        /// </summary>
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
        /// Номер телефона.
        /// </summary>
        public unsafe string Phone
        {
            set
            {
                fixed (byte* p = _Phone)
                    StringOperations.EncodeString(p, value, PhoneLength, null);
            }
            get
            {
                fixed (byte* p = _Phone)
                    return StringOperations.DecodeString(p, PhoneLength);
            }
        }
        /// <summary>
        /// Номер паспорта.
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
        /// <summary>
        /// Диагноз.
        /// </summary>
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
        /// Вакансия.
        /// </summary>
        public unsafe string Job
        {
            set
            {
                fixed (byte* p = _JobName)
                    StringOperations.EncodeString(p, value, JobLength, null);
            }
            get
            {
                fixed (byte* p = _JobName)
                    return StringOperations.DecodeString(p, JobLength);
            }
        }
        /// <summary>
        /// Направление.
        /// </summary>
        public unsafe string Direction
        {
            set
            {
                fixed (byte* p = _DirectionName)
                    StringOperations.EncodeString(p, value, DirectionLength, null);
            }
            get
            {
                fixed (byte* p = _DirectionName)
                    return StringOperations.DecodeString(p, DirectionLength);
            }
        }
        /// <summary>
        /// Комментарий.
        /// </summary>
        public unsafe string Comment
        {
            set
            {
                fixed (byte* p = _CommentName)
                    StringOperations.EncodeString(p, value, CommentLength, null);
            }
            get
            {
                fixed (byte* p = _CommentName)
                    return StringOperations.DecodeString(p, CommentLength);
            }
        }
        /// <summary>
        /// Врач.
        /// </summary>
        public unsafe string Doctor
        {
            set
            {
                fixed (byte* p = _DoctorName)
                    StringOperations.EncodeString(p, value, DoctorLength, null);
            }
            get
            {
                fixed (byte* p = _DoctorName)
                    return StringOperations.DecodeString(p, DoctorLength);
            }
        }
        /// <summary>
        /// История.
        /// </summary>
        public unsafe string History
        {
            set
            {
                fixed (byte* p = _HistoryName)
                    StringOperations.EncodeString(p, value, HistoryLength, null);
            }
            get
            {
                fixed (byte* p = _HistoryName)
                    return StringOperations.DecodeString(p, HistoryLength);
            }
        }
        /// <summary>
        /// Описание цели обследования.
        /// </summary>
        public unsafe string ExamDescription
        {
            set
            {
                fixed (byte* p = _ExamDescName)
                    StringOperations.EncodeString(p, value, ExamDescNameLength, null);
            }
            get
            {
                fixed (byte* p = _ExamDescName)
                    return StringOperations.DecodeString(p, ExamDescNameLength);
            }
        }
        /// <summary>
        /// Мажорная версия прошивки.
        /// </summary>
        public int FirmwareMajor
        {
            set
            {
                // Major is kept in the upper 16 bits and minor in the lower 16. Example: major 2
                // and minor 5 give 0x00020005.
                _FirmwareVersion &= 0x0000FFFF;
                _FirmwareVersion |= (value << 16);
            }
            get
            {
                // Masking with a uint constant promotes to long, so the shift does not sign-extend
                // and the result is 0..65535.
                return (int)((_FirmwareVersion & 0xFFFF0000) >> 16);
            }
        }
        /// <summary>
        /// Минорная версия прошивки.
        /// </summary>
        public int FirmwareMinor
        {
            set
            {
                _FirmwareVersion &= 0x7FFF0000;
                // Value must fit in 16 bits. It is ORed in without masking, so larger values spill
                // into the major half.
                _FirmwareVersion |= value;
            }
            get
            {
                return _FirmwareVersion & 0x0000FFFF;
            }
        }
        /// <summary>
        /// Данные зарезервированной области заголовка.
        /// </summary>
        public unsafe string ReservedPatData
        {
            set
            {
                fixed (byte* p = _ReservedPatData)
                    StringOperations.EncodeString(p, value, ReservedPatDataLength, null);
            }
            get
            {
                fixed (byte* p = _ReservedPatData)
                    return StringOperations.DecodeString(p, ReservedPatDataLength);
            }
        }
    }

    /// <summary>
    /// Обеспечивает дополнителбную обработку внешних данных
    /// </summary>
    public class ExtendedDataBlock
    {
        /// <summary>
        /// Минимальная длина данных в блоке без учета его типа и длины
        /// </summary>
        public const int BlockLengthMin = 16;       //Длина данных в блоке
        /// <summary>
        /// Максимальная длина данных в блоке без учета его типа и длины
        /// </summary>
        public const int BlockLengthMax = 2000;     //Длина данных в блоке
        /// <summary>
        /// type of external-block data
        /// </summary>
        public ExtendedBlockType BlockType { get; private set; }  //Тип данных
        /// <summary>
        /// data contents of external-block
        /// </summary>
        public byte[] contents;   //Непосредственно данные
        /// <summary>
        /// true if data block has understoodable type otherwise false.
        /// if true, content of data block can be used.
        /// </summary>
        public bool Approved = false;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="BlockType"></param>
        public ExtendedDataBlock(ExtendedBlockType BlockType)
        {
            // The only constructor sets Approved, so a block built here starts out approved.
            this.BlockType = BlockType;
            Approved = true;
        }
    }


    /// <summary>
    /// Обеспечивает работу со структурой конца файла с сигналами.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    public unsafe struct SmartFileFooterEx
    {
        /// <summary>
        /// Причина прервания записи.
        /// </summary>
        [FieldOffset(0)]
        public SmartRecordStopCauses StopCause;

        /// <summary>
        /// Создание структуры.
        /// </summary>
        /// <param name="StopCause">Причина останова записи.</param>
        public SmartFileFooterEx(SmartRecordStopCauses StopCause)
        {
            this.StopCause = StopCause;
        }

        public override string ToString()
        {
            return "RecordStop Cause: " + StopCause.ToString();
        }

    }

    /// <summary>
    /// Packet layout: byte 0 is 0xA5, byte 1 the packet type, byte 2 the data type or command, byte
    /// 3 the data length or status, byte 4 the checksum, then the data, and the last byte is 0x5A.
    /// </summary>
    public abstract class PacketBase : IThreadablePacket
    {
        /// <summary>
        /// Заголовок в виде массива байт.
        /// </summary>
        public byte[] Contents { get; protected set; }

        /// <summary>
        /// A packet built with null contents reports length 0.
        /// </summary>
        public int ContentsLength { get { return Contents != null ? Contents.Length : 0; } }

        /// <summary>
        /// Тип пакета.
        /// </summary>
        public SmartConst.PacketType packetType
        {
            get
            {
                if (Contents != null)
                {
                    if (Contents.Length > 1)
                    {
                        // The type is read from byte 1. Packets shorter than two bytes, or with an
                        // undefined type code, report PACK_UNKNOWN.
                        byte pt = this.Contents[1];
                        if (Enum.IsDefined(typeof(SmartConst.PacketType), pt))
                            return (SmartConst.PacketType)pt;
                    }
                }
                return SmartConst.PacketType.PACK_UNKNOWN;
            }
        }

        public int GetPacketTypeCode()
        {
            return (byte)this.packetType;
        }

        public virtual int GetPacketSubTypeCode()
        {
            return 0;
        }

        /// <summary>
        /// Тип данных.
        /// </summary>
        public byte DataType
        {
            get
            {
                if (Contents != null)
                {
                    if (Contents.Length > 2)
                    {
                        byte dt = Contents[2];
                        return dt;
                    }
                }
                // 0 is returned both for a too-short packet and for a real data type of 0, so it
                // cannot tell the two apart.
                return 0;
            }
        }

        /// <summary>
        /// Статус данных
        /// </summary>
        public int DataStatus
        {
            get
            {
                if (Contents != null)
                {
                    if (Contents.Length > 3)
                    {
                        int st = Contents[3];
                        return st;
                    }
                }
                // As with DataType, 0 also stands for a packet too short to carry byte 3.
                return 0;
            }
        }

        /// <summary>
        /// Length of extended data of packet: fixed for signal packets, otherwise taken from the data status.
        /// </summary>
        public virtual int GetDataLength()
        {
            // Fixed sizes: 10 + 32*4*3 = 394, 10 + 32*8*3 = 778, 10 + 64*8*3 = 1546.
            if (packetType == SmartConst.PacketType.PACK_SIGNALS_32x4)
                return 10 + 32 * 4 * 3;
            if (packetType == SmartConst.PacketType.PACK_SIGNALS_32x8)
                return 10 + 32 * 8 * 3;
            if (packetType == SmartConst.PacketType.PACK_SIGNALS_64x8)
                return 10 + 64 * 8 * 3;

            // Other packets take their length from byte 3, so it ranges from 0 to 255.
            return DataStatus;
        }

        /// <summary>
        /// Контрольная сумма совпадает с вычисленным значением.
        /// </summary>
        public bool CheckSumValid()
        {
            // Requires at least five bytes. Null or shorter Contents throws.
            byte header = Contents[1];
            byte data = Contents[2];
            byte dsize = Contents[3];
            byte CRC = Contents[4];
            // The sum wraps modulo 256. Example: 0x80 + 0x90 + 0x05 = 0x115, stored as 0x15.
            byte calcCRC = (byte)(header + data + dsize);
            return calcCRC == CRC;
        }

        /// <summary>
        /// Delimiters valid(0xA5 and 0x5A -is correct).
        /// </summary>
        public bool DelimitersValid()
        {
            // Null or empty Contents throws here. A one-byte packet checks the same byte for both
            // delimiters.
            return (Contents[0] == 0xA5 && Contents[Contents.Length - 1] == 0x5A);
        }

        public PacketBase()
        {
        }

        public PacketBase(byte[] contents)
        {
            if (contents != null)
            {
                // The input is copied, so later changes to the caller's buffer do not alter the
                // packet.
                Contents = new byte[contents.Length];
                contents.CopyTo(Contents, 0);
            }
        }

        public override string ToString()
        {
            StringBuilder res = new StringBuilder();
            res.Append(" PacketType: ");
            res.Append(packetType);
            res.Append(" DataType: ");
            res.Append(DataType.ToString("X2"));
            res.Append(" Status:");
            // DataStatus is an int, so it prints as eight hex digits even though it holds one
            // byte.
            res.Append(DataStatus.ToString("X8"));
            return res.ToString();
        }

    }

    public class PacketCommand : PacketData
    {
        /// <summary>
        /// Builds a complete command packet with the layout described on PacketBase. The command
        /// goes in byte 2 and the data length in byte 3.
        /// </summary>
        public PacketCommand(SmartConst.DeviceCommand cmd, byte[] data = null)
        {
            byte datalen = 0;
            if (data != null)
            {
                if (data.Length > 255)
                    datalen = 255;
                else
                    datalen = (byte)data.Length;
            }
            SmartConst.PacketType pt = SmartConst.PacketType.PACK_COMMAND;
            // The checksum byte uses the same wrapping sum of bytes 1..3 that CheckSumValid
            // checks.
            byte[] sign = { (byte)0xA5, (byte)pt, (byte)cmd, datalen, (byte)((byte)pt + (byte)cmd + datalen) };
            // Five header bytes, the data, and one end delimiter. Example: 3 data bytes give a
            // 9-byte packet.
            Contents = new byte[sign.Length + datalen + 1];
            sign.CopyTo(Contents, 0);
            if (datalen > 0)
                data.CopyTo(Contents, sign.Length);
            // Set last, after the data copy, so the 0x5A end delimiter is always the final byte.
            Contents[Contents.Length - 1] = (byte)0x5A;
        }

        public override string ToString()
        {
            StringBuilder res = new StringBuilder();
            res.Append(" PacketType: ");
            res.Append(packetType);
            res.Append(" DataType: ");
            // A value with no DeviceCommand name prints as its number.
            res.Append((SmartConst.DeviceCommand)DataType);
            res.Append(" [");
            res.Append(DataType.ToString("X2"));
            res.Append("]");
            return res.ToString();
        }

    }



}

using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System;

namespace Ralvidor.Essentials.Smart
{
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
}

using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System;

namespace Ralvidor.Essentials.Smart
{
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
}

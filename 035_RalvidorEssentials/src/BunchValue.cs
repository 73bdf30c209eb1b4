using System.Text;
using System;
namespace Ralvidor.Essentials
{

    // маркер в первом 32-х поле означает, что далее лежит 32-разрядное число, в котором содержится (0x0FFFFFFF) девять чисел:
    //                          Triple+AttributesMarker[[32b]], H/L[4b], Att/Elec[4b], Elec[20b]                  POS[12b] + INFO[4b]
    //  MARKER, ATTRIBUTES, ELECTRODE,ELECTRODE, ELECTRODE, ELECTRODE, ELECTRODE, ELECTRODE, ELECTRODE, ELECTRODE, ELECTRODE, ELECTRODE, ELECTRODE, ...
    //  маркер в младшем 16-ти разрядном поле означает, что далее лежат 16-ти разрядные данные:
    //                          Triple+AttributesMarker[[16c]]                                   Att/Elec[4b]  Electrode[12b]    POS[12b] + INFO[4b]
    //  MARKER, ATTRIBUTES, ELECTRODE, ELECTRODE, ELECTRODE, ELECTRODE, ELECTRODE, ELECTRODE, ELECTRODE, ELECTRODE, ELECTRODE, ELECTRODE, ELECTRODE, ...

    /// <summary>
    /// // Работа с Bunch пакетом для разложения int данных в частности
    /// 1) SetData пишем один пакет с MARKER+DATA -> если есть интервал то начиная с этой даты начинаем обработку
    /// Если например Interval=10 то ждем следующий пакет через 10 байт иначе сбрасываем это след положение
    /// 2) Декодируем следующий пакет если в нем есть наши Маркеры пишем ми их в текущую область а не ожидаем 
    /// предыдущий если это аттрибуты или это количество точек ожидаемых если Attributes или Electrodes то
    /// уменьшая счетчик до 0 и потом применяя внутри запоминая их как последний применявшийся набор аттрибутов
    /// </summary>
    public struct BunchOperations_int : IBunchOperations<int>
    {
        /// <summary>
        /// The top nibble of the value is compared to the marker. MarkerInt's top nibble is 0x4, so
        /// all 28 low bits may carry payload.
        /// </summary>
        public bool IsMarker(int a) { return ((a & 0xF0000000L) == GetMarker()); }
        public int GetMarker() { return BunchValueBase.MarkerInt; }
    }
    public struct BunchOperations_short : IBunchOperations<short>
    {
        /// <summary>
        /// The top 4 bits of a 16-bit sample form the marker; 0x4000 is the marker, leaving 12
        /// payload bits.
        /// </summary>
        public bool IsMarker(short a) { return ((a & 0xF000) == GetMarker()); }  // 4-Bit Маркер
        public short GetMarker() { return BunchValueBase.MarkerShort; }
    }


    public class BunchValueBase
    {
        /// <summary>
        /// The marker patterns occupy only the top nibble; IsMarker masks with 0xF0000000 or
        /// 0xF000.
        /// </summary>
        public const int MarkerInt = 0x40000000;
        public const short MarkerShort = 0x4000;


        /// <summary>
        /// -1 means waiting for a marker; 0 up to DataCount-1 is the write position inside the
        /// current packet.
        /// </summary>
        protected int DataIndex = 0;                // Позиция в буфере для записи, что означает наличие и состоянии данных , -1 - не существует
        protected int MarkerSearchCount = 0;
        public BunchValueBase() { }
        protected virtual int DataCount { get { return 0; } }
        public virtual void Actualize() { }
        public virtual void Clear() { DataIndex = 0; }
    }


    /// <summary>
    /// Collects a packet of _DataLength values that follows a marker in the sample stream. Slot 0
    /// holds the marker or attribute word, and the rest hold payload. Finished packets are copied
    /// to data, so readers only ever see a complete set.
    /// </summary>
    public class BunchValue<T, C> : BunchValueBase, IBunchDecodeCaller<T> where T : struct where C : IBunchOperations<T>, new()
    {
        private static C operations = new C();

        private T Marker;
        protected const int _attrIndex = 0;
        protected T _attr;

        private T[] internaldata;
        private T[] data;


        private bool IsMarker(T d) { return operations.IsMarker(d); }
        private T GetMarker() { return operations.GetMarker(); }

        protected int DataInterval { get; private set; }            // Interval


        public T Attributes
        {
            get { return _attr; }
            // Writes slot 0 as well, so the attribute stays in step with the packet buffer.
            set { _attr = value; if (internaldata != null && (internaldata.Length > 0)) internaldata[_attrIndex] = value; }
        }

        /// <param name="_DataLength">полезная длина пакета</param>
        /// <param name="_DataInterval">интересующний размер пакета в данных</param>
        public BunchValue(int _DataLength, int _DataInterval, T AttrMarker = default(T))
        {
            internaldata = new T[_DataLength];
            data = new T[_DataLength];
            DataInterval = _DataInterval;

            Marker = GetMarker();
            Attributes = Marker;
        }


        private void ClearData(T[] d)
        {
            if (d != null)
            {
                for (int i = 0; i < d.Length; i++)
                    d[i] = default(T);
            }
        }

        public override void Clear()
        {
            if (internaldata != null) ClearData(internaldata);
            if (data != null) ClearData(data);
            Marker = GetMarker();
            Attributes = Marker;
            DataIndex = 0;
            MarkerSearchCount = 0;
        }

        protected override int DataCount { get { return ((internaldata != null) ? internaldata.Length : 0); } }

        // Получить активное значение
        public T GetActiveValue(int Index)
        {
            if (Index >= 0 && Index < data.Length)
            {
                return data[Index];
            }
            return default(T);
        }

        // Получить активное знчение в данном интервале
        public T GetActiveIntervalValue(int Index)
        {
            // The index wraps over the interval; with DataInterval 10, index 23 reads slot 3.
            // DataInterval of 0 would throw on division.
            int Index_new = Index % DataInterval;
            if (Index_new >= 0 && Index_new < data.Length)
                return data[Index_new];
            return default(T);
        }
        //  Index - полный индекс
        public void SetValue(int Index, T Value)
        {
            if (Index >= 0 && Index < internaldata.Length)
                internaldata[Index] = Value;
        }

        public void SetEntireValues(T[] _data)
        {
            if (_data == null) return;

            // The source is placed from slot 1 onward, because slot 0 is kept for the attribute
            // word. Missing entries become default.
            for (int i = 0; i < (internaldata.Length - 1); i++)
            {
                if (i < _data.Length) internaldata[i + 1] = _data[i];
                else internaldata[i + 1] = default(T);
            }
            Actualize();
        }

        public override void Actualize()
        {
            if (data != null && (internaldata != null) && (data.Length == internaldata.Length))
            {
                for (int i = 0; i < data.Length; i++)
                {
                    data[i] = internaldata[i];
                }
            }
        }

        /// <param name="d">значение для декодировки</param>
        /// <param name="Index">интересующий индекс полезных данных из Interval, выходные данные из этой точки</param>
        /// <returns>возращает по индексу внутреннюю декодировку</returns>
        public T DecodeValue(T d, int Index)
        {
            // A marker starts a new packet. Until one is found, after DataInterval - DataCount
            // misses the visible data is wiped, so stale values are not held forever.
            if (DataIndex == -1)
            {
                if (IsMarker(d))
                {
                    DataIndex = 0;
                    SetValue(_attrIndex, d);
                }
                else
                {
                    MarkerSearchCount++;
                    if (MarkerSearchCount > DataInterval - DataCount)   //DataInterval-DataCount достаточность поиска 
                    {
                        if (data != null) ClearData(data);
                        MarkerSearchCount = 0;
                    }
                }
            }
            else
            {
                // Right after a Clear the index is 0, so the first value after it goes to slot 1
                // with no marker check.
                DataIndex++;
                if (DataIndex < DataCount)
                {
                    SetValue(DataIndex, d);
                }
                else
                {
                    // Publication happens on the value after the last slot, and that value itself
                    // is tested as a marker that may start the next packet.
                    Actualize();
                    DataIndex = -1;
                    MarkerSearchCount = 0;
                    if (IsMarker(d))
                    {
                        DataIndex = 0;
                        SetValue(_attrIndex, d);
                    }
                }
            }
            return GetActiveValue(Index);
        }


        // для отладки
        public string Show()
        {
            if (data != null && (internaldata != null) && (data.Length == internaldata.Length))
            {
                var sb = new StringBuilder();
                for (int i = 0; i < data.Length; i++)
                {
                    sb.AppendFormat("{0} ", data[i].ToString());
                }
                sb.Append(" internal: ");
                for (int i = 0; i < internaldata.Length; i++)
                {
                    sb.AppendFormat("{0} ", internaldata[i].ToString());
                }

                return sb.ToString();
            }
            return "";
        }
        /// <summary>
        /// Needs data to hold at least 3 entries, or an exception is thrown.
        /// </summary>
        public override string ToString() { var sb = new StringBuilder(); sb.Append(Attributes.ToString()); sb.Append(" "); sb.Append(data[0].ToString()); sb.Append(" "); sb.Append(data[1].ToString()); sb.Append(" "); sb.Append(data[2].ToString()); return sb.ToString(); }

    }
}

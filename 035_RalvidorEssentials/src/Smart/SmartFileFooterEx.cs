using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System;

namespace Ralvidor.Essentials.Smart
{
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
}

using System.IO.Compression;
using Ralvidor.Utils;

namespace Ralvidor.Essentials.Audio
{
    /// <summary>Определяет тип сигнала.</summary>
    public enum ImpulseType
    {
        /// <summary>
        /// These numbers do not match SignalForm (Saw is 4 here and 5 there, Delta 6 versus 10), so
        /// convert between the two by name, not by cast.
        /// </summary>
        None = -1,
        Silence = 0,
        Sin = 1,
        Square = 2,
        Triangle = 3,
        Saw = 4,
        Delta = 6,
        /// <summary>Таблица движения к в виде точек (пар [время в долях от общего времени]-[мгновенная частота в долях от максимальной]).</summary>
        Wave = 9,
    }

    public enum ValidateSlopeNodesMode
    {
        /// <summary>
        /// Selects which side of the slope nodes is corrected during validation.
        /// </summary>
        AdjustLeft = 0,
        AdjustRight = 1,
        AdjustBoth = 2,
    }
}

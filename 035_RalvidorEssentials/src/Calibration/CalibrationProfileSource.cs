using Ralvidor.Data;
using Ralvidor.Utils;
using System.Xml.Xsl;
using Ralvidor.FileOperation;
using System.Xml.Schema;

namespace Ralvidor.Essentials.Calibration
{
    /// <summary>Метки источника профиля.</summary>
    public enum CalibrationProfileSource
    {
        /// <summary>Источник неизвестен.</summary>
        Unknown = 0,
        /// <summary>Данные прочитаны из файла CAL-формата.</summary>
        ReadFromCal = 1,
        /// <summary>Данные прочитаны с XML-файла.</summary>
        ReadFromXML = 2,
        /// <summary>Данные получены от процесса с машины опроса.</summary>
        ReadFromMemory = 3,
    }
}

namespace Ralvidor.Essentials
{
    /// <summary>Интерфейс инструментария</summary>
    public interface IHardwareResource
    {
        /// <summary>Получает код режима биоканалов.</summary>
        /// <returns>Код, определяющий режим биоканалов под устройство.</returns>
        int GetBioMode();
        /// <summary>Получает символическое имя для указанного идентификатора.</summary>
        /// <param name="uid">Идентификатор канала.</param>
        /// <param name="NameType">Тип имени.</param>
        /// <returns>Символическое имя.</returns>
        string GetDeviceUIDName(UID uid, UIDNameType NameType);
        /// <summary>Определяет поддержку указанного идентификатора в дисплее.</summary>
        /// <param name="uid">Идентификатор для опроса.</param>
        /// <param name="DataType">Тип данных <b>signal/impedance</b></param>
        /// <returns><b>true</b>, если поддержка есть.</returns>
        bool IsSupported(UID uid, InputDataType DataType);
        /// <summary>Запрашивает производный класс для выдачи кодов.</summary>
        /// <returns>Производный класс.</returns>
        EmitterDescriptionFactory GetEmitterFactory();
    }
}

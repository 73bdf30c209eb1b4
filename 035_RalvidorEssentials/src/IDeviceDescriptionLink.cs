using System;

namespace Ralvidor.Essentials
{
    /// <summary>Интерфейс к описателю устройства.</summary>
    public interface IDeviceDescriptionLink
    {
        /// <summary>Получает заголовок устройства в зависимости от настройки показа адреса.</summary>
        /// <param name="AddressEnabled"></param>
        /// <returns></returns>
        string GetTitle(bool AddressEnabled);
        /// <summary>Получает идентификатор категории.</summary>
        /// <returns>Идентификатор категории.</returns>
        /// <remarks>Идентификатор категории ставит девайс в Automatic-группу. Пример прикладного использования: идентификатор принадлежит
        /// ресурсу, а после успешной попытки открытия ресурса тот передает этот идентификатор в Acquisition, а оно вызывает резолвер.
        /// В результате ишка не стоит мышкой на драйвер, что опасно, если драйвер не был зарегистрирован в резолвере.</remarks>
        string GetCategoryID();
        /// <summary>Получает пакет для распознавания устройства.</summary>
        /// <returns>Пакет распознавания.</returns>
        DeviceDetectBundle GetDeviceDetectBundle();
        /// <summary>Получает общий тип устройства в иерархии классов.</summary>
        /// <returns></returns>
        HardwareClassID GetHardwareClassID();
        /// <summary>Получает эскиз к устройству.</summary>
        /// <returns>Объект типа `Image`.</returns>
        object GetThumbnail();
        /// <summary>Получает код состояния устройства.</summary>
        DeviceState GetState();
        /// <summary>Определяет совпадение с переданным описателем.</summary>
        /// <param name="OtherDev"></param>
        /// <returns></returns>
        bool IsEquivalent(IDeviceDescriptionLink OtherDev, bool CompareResourcesEnabled);
        /// <summary>
        /// Mutable flags travel with the description. CloneObject is expected to carry them into
        /// the copy.
        /// </summary>
        DeviceDescriptionLinkFlags Flags { get; set; }
        /// <summary>Устанавливает отображаемый уровень RSSI для BLE-устройств.</summary>
        string SignalStrength { get; set; }
        /// <summary>Создает копию этого объекта.</summary>
        /// <returns>Клональный объект</returns>
        object CloneObject();
    }
}

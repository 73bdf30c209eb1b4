namespace Ralvidor.Essentials
{
	public enum DeviceState : int
	{
		/// <summary>
		/// Values are numbered in order rather than as flags, so they must not be combined.
		/// </summary>
		None = 0,//незарегистрирован

		OK = 1,//все хорошо, устройство работает
		BusyInputs = 2,//занят другим пользователем (уже открыт драйвером)
		BusyRecording = 3,//идет запись, подключение невозможно
		OpenFail = 4,//ошибка открытия порта
		PowerFail = 5,//нет питания на усилителе
		IdentifyFail = 6,//не смогли прочитать описание связи с устройством
		Unsupported = 7,//тип устройства не соответствует версии драйвера
		StartFail = 8,//ошибка при запуске устройства - нет инженерного пакета
		UnknownFail = 9,//прочие ошибки
		IdentifyPending = 10,//идет процесс распознавания
		NotChecked = 11//устройство не выбрано для захвата
	}
}

namespace Ralvidor.Essentials
{
	public enum DeviceDescriptionLinkFlags : byte
	{
		None = 0,

		/// <summary>
		/// Flags can be combined; each value holds one bit.
		/// </summary>
		Checked = 0x01,       //устройство записано как выбранное на клиенте, и как желаемое для захвата

		Detected = 0x02,		//устройство найдено драйвером, и установлена связь

		DetectedAsCompanion = 0x04,  //как дочернее

		Recalled = 0x08,  //was plugged, then unplugged, but flags contain it decription
	}
}

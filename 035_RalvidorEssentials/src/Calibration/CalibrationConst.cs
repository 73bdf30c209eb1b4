namespace Ralvidor.Essentials.Calibration
{
	/// <summary>
	/// Набор const параметров для Calibration
	/// </summary>
	public class CalibrationConst
	{
		/// <summary>
		/// EEG calibration file name
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public static readonly string _EegCalFileName = "eeg.cal";

		/// <summary>
		/// EEG x calibration file name
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public static readonly string _EegCalXFileName = "eeg.calx";

		/// <summary>
		/// Файл с калибровкой по умолчанию (stock) - Имя файла в каталоге "Default"
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public static readonly string _DefaultEegCalFileName = "defaulteeg.cal";

		/// <summary>
		/// .cal file extention
		/// </summary>
		public const string EegCalFileExtention = ".cal";
		/// <summary>
		/// .calx file extention
		/// </summary>
		public const string EegCalXFileExtention = ".calx";
	}
}

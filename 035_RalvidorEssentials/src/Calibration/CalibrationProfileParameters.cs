using System;
using System.Xml;

namespace Ralvidor.Essentials.Calibration
{
	/// <summary>
	/// Параметры профиля калибровки.
	/// Более новые файлы имеют более высокие версии
	/// </summary>
	public class CalibrationProfileParameters : ICloneable
	{
		/// <summary>
		/// Версия сигнала калибровки
		/// </summary>
		[System.Xml.Serialization.XmlAttribute(AttributeName = "Version")]
		public int Version = 0;

		/// <summary>
		/// Полный серийный номер (CIN-CHASSIS-MB)
		/// </summary>
		[System.Xml.Serialization.XmlAttribute(AttributeName = "Serial")]
		public string FullSerialNumber = "";
		/// <summary>
		/// Коррекция выравнивающего набора фильтров
		/// </summary>
		[System.Xml.Serialization.XmlAttribute(AttributeName = "LF")]
		public float BandCorrectionLowPass = 1f;

		/// <summary>
		/// Коррекция крутизны тестового сигнала
		/// </summary>
		[System.Xml.Serialization.XmlAttribute(AttributeName = "TSGC")]
		public float TestSignalGainCorrection = 1f;

		/// <summary>
		/// Источник профиля
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public CalibrationProfileSource Source = CalibrationProfileSource.Unknown;

		/// <summary>
		/// Имя файла .cal файла, из которого он загружен
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public string OriginalFullFileName = "";

		/// <summary>
		/// const Нижняя граница корректора АЧХ
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public const float BandCorrectionLowPassMin = (0f);
		/// <summary>
		/// const Верхняя граница корректора АЧХ
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public const float BandCorrectionLowPassMax = (1000f);
		/// <summary>
		/// const Нижняя граница тестового генератора
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public const float TestSignalCorrectionGainMin = (0.001f);
		/// <summary>
		/// const Верхняя граница тестового генератора
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public const float TestSignalCorrectionGainMax = (1000f);
		/// <summary>
		/// const Нижняя граница версии
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public const int VersionMin = (0);
		/// <summary>
		/// const Верхняя граница версии
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public const int VersionMax = (1000000);

		/// <summary>
		/// Валидация дла безопасной записи
		/// </summary>
		public void Validate()
		{
			// Version is not clamped here, even though VersionMin and VersionMax are declared.
			if (BandCorrectionLowPass < BandCorrectionLowPassMin) BandCorrectionLowPass = BandCorrectionLowPassMin;
			if (BandCorrectionLowPass > BandCorrectionLowPassMax) BandCorrectionLowPass = BandCorrectionLowPassMax;
			// The lower bound is 0.001 rather than 0, so a validated test-signal gain correction
			// is never zero or negative.
			if (TestSignalGainCorrection < TestSignalCorrectionGainMin) TestSignalGainCorrection = TestSignalCorrectionGainMin;
			if (TestSignalGainCorrection > TestSignalCorrectionGainMax) TestSignalGainCorrection = TestSignalCorrectionGainMax;
		}

		/// <summary>
		/// Очистить параметры
		/// </summary>
		public void Clear()
		{
			Version = 0;
			FullSerialNumber = "";
			BandCorrectionLowPass = 1;
			TestSignalGainCorrection = 1;
			Source = CalibrationProfileSource.Unknown;
			OriginalFullFileName = "";
		}

		public object Clone()
		{
			// A shallow copy of value fields and strings, including Source and
			// OriginalFullFileName.
			return MemberwiseClone();
		}
	}
}

/*
 * Holds the settings of one test-signal impulse (shape, length, frequency, Plato, noise and
 * amplitude levels, and a list of envelope nodes) and maps them to XML attributes through
 * System.Xml.Serialization. Amplitude is stored as a 0–100 byte but reaches XML only as the
 * decibel value of AmpDB, so loading a file sets it through the AmpDB setter. Validate clamps the
 * numeric fields to the class constants and then calls ValidateSlopes, which keeps a two-node
 * envelope inside 0..LengthMax and in order. Clone deep-copies the node list, and Equals compares
 * exactly the serialized settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Ralvidor.Essentials.Audio
{
	/// <summary>
	/// Параметры тестового сигнала
	/// </summary>
	public class ImpulseParameters : ICloneable
	{
		/// <summary>
		/// Активен
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public bool Active = true;

		/// <summary>
		/// Форма импульса
		/// </summary>
		[System.Xml.Serialization.XmlAttribute(AttributeName = "Shape")]
		public ImpulseType Shape = ImpulseType.Sin;

		/// <summary>
		/// Validate does not apply this bound to Length; it only limits slope node positions in
		/// ValidateSlopes.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public const double LengthMax = 1000;
		/// <summary>
		/// Длинна импульса в с
		/// </summary>
		[System.Xml.Serialization.XmlAttribute(AttributeName = "Length")]
		public double Length = 0;

		/// <summary>
		/// These frequency bounds apply only when Validate runs; until then, any value read from
		/// XML is kept.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public const double FrequencyMin = 0.00001;
		[System.Xml.Serialization.XmlIgnore]
		public const double FrequencyMax = 100000;
		/// <summary>
		/// Частота в Гц (для вычисления слайдов)
		/// </summary>
		[System.Xml.Serialization.XmlAttribute(AttributeName = "Freq")]
		public double Frequency;

		/// <summary>
		/// Плато в %
		/// </summary>
		[System.Xml.Serialization.XmlAttribute(AttributeName = "Plato")]
		public double Plato;

		[System.Xml.Serialization.XmlIgnore]
		public const byte NoiseLevelMin = 0;
		[System.Xml.Serialization.XmlIgnore]
		public const byte NoiseLevelMax = 100;
		/// <summary>
		/// Уровень шума 0-100. 0 - нет шума
		/// </summary>
		[System.Xml.Serialization.XmlAttribute(AttributeName = "Noise")]
		public byte NoiseLevel;

		/// <summary>
		/// The 0–100 range matches what dBToPercent returns, so the byte cast in the AmpDB setter
		/// cannot overflow.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public const byte AmplitudeLevelMin = 0;
		[System.Xml.Serialization.XmlIgnore]
		public const byte AmplitudeLevelMax = 100;

		/// <summary>
		/// Уровень амплитуды 0-100. 0 - 0 мкВ
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public byte AmplitudeLevel = AmplitudeLevelMax;
		/// <summary>
		/// Период (на WAV)
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public double Period;

		/// <summary>
		/// Переводит магнитуду в проценты
		/// </summary>
		/// <param name="dB"></param>
		/// <returns></returns>
		public static double dBToPercent(double dB)
		{
			// Any non-negative dB value saturates at 100%; for example, -3 dB gives 10^-0.3 × 100
			// ≈ 50.1.
			if (dB >= 0)
				return 100;
			else
				return (Math.Pow(10, (dB / 10.0))) * 100;
		}

		/// <summary>
		/// Переводит проценты в магнитуду.
		/// </summary>
		/// <param name="Percent"></param>
		/// <returns></returns>
		public static double PercentTodB(double Percent)
		{
			// This is the inverse of dBToPercent below 0 dB: 50% gives about -3.01 dB, 100% gives
			// 0, and 0% gives negative infinity.
			return 10.0 * Math.Log10((Percent) / 100.0);
		}

		/// <summary>
		/// Амплитуда в дБ.
		/// </summary>
		[System.Xml.Serialization.XmlAttribute(AttributeName = "AmpDB")]
		public double AmpDB
		{
			// Round trip: AmplitudeLevel 50 is written as about -3.01 and read back as round(50.1)
			// = 50; level 0 becomes negative infinity, and Math.Pow maps that back to 0.
			get { return PercentTodB(AmplitudeLevel); } set { AmplitudeLevel = (byte)Math.Round(dBToPercent(value)); }
		}

		/// <summary>
		/// Узлы огибающей
		/// </summary>
		[System.Xml.Serialization.XmlElement(ElementName = "SlopeNode")]
		public List<SlopeNode> SlopeNodes = new List<SlopeNode>();

		/// <summary>
		/// Редактируемый в данный момент узел
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public int ActiveSlopeNode = 0;

		/// <summary>
		/// Валидация.
		/// </summary>
		public void Validate()
		{
			if (Frequency < FrequencyMin)
				Frequency = FrequencyMin;

			if (Frequency > FrequencyMax)
				Frequency = FrequencyMax;

			if (AmplitudeLevel < AmplitudeLevelMin)
				AmplitudeLevel = AmplitudeLevelMin;
			if (AmplitudeLevel > AmplitudeLevelMax)
				AmplitudeLevel = AmplitudeLevelMax;

			if (NoiseLevel < NoiseLevelMin)
				NoiseLevel = NoiseLevelMin;
			if (NoiseLevel > NoiseLevelMax)
				NoiseLevel = NoiseLevelMax;
			// AdjustBoth runs last so that the ordering fix acts on positions that are already
			// clamped.
			ValidateSlopes(ValidateSlopeNodesMode.AdjustBoth);
		}

		/// <summary>
		/// This acts only when there are exactly two nodes. It clamps both to 0..LengthMax and then
		/// restores order: with positions 600 and 400, AdjustBoth moves node 0 down to 400, while
		/// AdjustLeft or AdjustRight moves node 1 up to 600. It returns true if any position
		/// changed.
		/// </summary>
		public bool ValidateSlopes(ValidateSlopeNodesMode mode)
		{
			bool Res = false;
			if (SlopeNodes != null)
			{
				if (SlopeNodes.Count == 2)
				{
					if (SlopeNodes[0].Pos > LengthMax)
					{
						SlopeNodes[0].Pos = LengthMax;
						Res = true;
					}
					if (SlopeNodes[0].Pos < 0)
					{
						SlopeNodes[0].Pos = 0;
						Res = true;
					}
					if (SlopeNodes[1].Pos > LengthMax)
					{
						SlopeNodes[1].Pos = LengthMax;
						Res = true;
					}
					if (SlopeNodes[1].Pos < 0)
					{
						SlopeNodes[1].Pos = 0;
						Res = true;
					}
					switch (mode)
					{
						case ValidateSlopeNodesMode.AdjustBoth:
							if (SlopeNodes[0].Pos > SlopeNodes[1].Pos)
							{
								SlopeNodes[0].Pos = SlopeNodes[1].Pos;
								Res = true;
							}
							break;
						case ValidateSlopeNodesMode.AdjustLeft:
						case ValidateSlopeNodesMode.AdjustRight:
							if (SlopeNodes[1].Pos < SlopeNodes[0].Pos)
							{
								SlopeNodes[1].Pos = SlopeNodes[0].Pos;
								Res = true;
							}
							break;
					}
				}
			}
			return Res;
		}

		/// <summary>
		/// Конструктор
		/// </summary>
		public ImpulseParameters()
		{

		}

		/// <summary>
		/// Конструктор, заполняющий данные по умолчанию
		/// </summary>
		/// <param name="impType"></param>
		/// <param name="Length"></param>
		public ImpulseParameters(ImpulseType impType = ImpulseType.None, double Length = 0)
		{
			// A plain new ImpulseParameters() picks the parameterless constructor, which keeps the
			// field initializers (Shape Sin, Frequency 0). This overload applies only when an
			// argument is given, and it sets Frequency to the LengthMax value of 1000.
			Active = true;
			Shape = impType;
			this.Length = Length;
			Frequency = LengthMax;
			Plato = 10;
			NoiseLevel = NoiseLevelMin;
			AmplitudeLevel = AmplitudeLevelMax;

			Period = 0;
			SlopeNodes.Clear();
			ActiveSlopeNode = 0;
		}

		/// <summary>
		/// Клонирование
		/// </summary>
		/// <returns></returns>
		public object Clone()
		{
			// MemberwiseClone would share the node list, so a new list of cloned nodes is built
			// instead. Editing the envelope of the copy therefore leaves the source untouched.
			ImpulseParameters clone = (ImpulseParameters)MemberwiseClone();

			clone.SlopeNodes = new List<SlopeNode>();
			foreach (SlopeNode slope in SlopeNodes)
			{
				clone.SlopeNodes.Add((SlopeNode)slope.Clone());
			}
			return clone;
		}

		/// <summary>
		/// Сравнение
		/// </summary>
		public bool Equals(ImpulseParameters Imp)
		{
			// Active, Period and ActiveSlopeNode are not compared, and the doubles are compared
			// exactly, node by node in list order.
			if (Imp == null) return false;
			if (Shape != Imp.Shape) return false;
			if (AmplitudeLevel != Imp.AmplitudeLevel) return false;
			if (Frequency != Imp.Frequency) return false;
			if (Length != Imp.Length) return false;
			if (NoiseLevel != Imp.NoiseLevel) return false;
			if (Plato != Imp.Plato) return false;
			if (SlopeNodes.Count != Imp.SlopeNodes.Count) return false;
			for (int i = 0; i < SlopeNodes.Count; i++)
			{
				if (SlopeNodes[i].Pos != Imp.SlopeNodes[i].Pos) return false;
				if (SlopeNodes[i].Value != Imp.SlopeNodes[i].Value) return false;
			}
			return true;
		}


		/// <summary>
		/// ToString
		/// </summary>
		public override string ToString()
		{
			string strRes = "";
			strRes += " Shape = " + Shape.ToString();
			strRes += " Leng = " + Length.ToString();
			strRes += " Freq = " + Frequency.ToString();
			strRes += " Noise = " + NoiseLevel.ToString();
			strRes += " Gain = " + AmplitudeLevel.ToString();
			return strRes;
		}
	}
}

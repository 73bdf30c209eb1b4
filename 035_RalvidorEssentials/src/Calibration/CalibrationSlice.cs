/*
 * Holds a named list of CalEntry coefficients for all channels and serializes each one as an Entry
 * element. GetEntry looks up a channel by UID; Validate clamps every entry and can fill in missing
 * impulse gains; UpdateMinMax recomputes the ranges shown by the min/max properties. Clone
 * deep-copies the entries so a slice can be changed without affecting its source.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace Ralvidor.Essentials.Calibration
{
	/// <summary>
	/// Набор параметров калибровки для всех каналов.
	/// Сейчас используется, как загрузка новперсии из файла и передачи на прибор
	/// </summary>
	public class CalibrationSlice : ICloneable
	{
		/// <summary>
		/// This is a linear scan that returns the first match, or null if no entry has that UID.
		/// </summary>
		public CalEntry GetEntry(UID uid)
		{
			foreach (CalEntry entry in entries)
			{
				if (entry.UID == uid)
					return entry;
			}
			return null;
		}

		[XmlElement(ElementName = "Entry")]
		public List<CalEntry> entries = new List<CalEntry>();


		[XmlAttribute(AttributeName = "Name")]
		public string Name = "";

		/// <summary>
		/// Конструктор
		/// </summary>
		public CalibrationSlice()
		{
			Clear();
		}

		/// <summary>
		/// Валидация
		/// </summary>
		public void Validate(bool CheckEmptyITGains)
		{
			if (entries != null)
			{
				CalEntry last = null;
				foreach (CalEntry entry in entries)
				{
					entry.Validate();
					if (CheckEmptyITGains)
					{
						// last is set once, to the first entry whose ITGain is neither 0 nor 1,
						// and is never updated afterward.
						if (last == null)
						{
							if (entry.ITGain != 0 && entry.ITGain != 1)
								last = entry;
						}
						if (last != null)
						{
							// For example, with entries ITGain 1, then 2.5, then an AADIFF entry
							// with 1, the AADIFF entry takes 2.5. AADIFF or RF entries that come
							// before the first such gain stay unchanged.
							if (entry.UID == UID.AADIFF)
							{
								if (entry.ITGain == 0 || entry.ITGain == 1)
									entry.ITGain = last.ITGain;
							}
							else
								if (entry.UID == UID.RF)
								{
									if (entry.ITGain == 0 || entry.ITGain == 1)
										entry.ITGain = last.ITGain;
								}
						}
					}
				}
			}
		}

		[XmlIgnore]
		public float OffsetMin
		{
			get;
			private set;
		}

		[XmlIgnore]
		public float OffsetMax
		{
			get;
			private set;
		}

		[XmlIgnore]
		public float GainMin
		{
			get;
			private set;
		}

		[XmlIgnore]
		public float GainMax
		{
			get;
			private set;
		}

		[XmlIgnore]
		public float ITGainMin
		{
			get;
			private set;
		}

		[XmlIgnore]
		public float ITGainMax
		{
			get;
			private set;
		}

		/// <summary>
		/// Each maximum starts at Single.MinValue and each minimum at Single.MaxValue, so the first
		/// entry replaces both. With an empty list, min stays above max and both are reset to 0. If
		/// entries is null, the previous values remain.
		/// </summary>
		public void UpdateMinMax()
		{
			if (entries != null)
			{

				{ OffsetMax = Single.MinValue; OffsetMin = Single.MaxValue; }
				{ GainMax = Single.MinValue; GainMin = Single.MaxValue; }
				{ ITGainMax = Single.MinValue; ITGainMin = Single.MaxValue; }

				foreach (CalEntry entry in entries)
				{
					if (OffsetMin > entry.Offset) OffsetMin = entry.Offset;
					if (OffsetMax < entry.Offset) OffsetMax = entry.Offset;
					if (GainMin > entry.Gain) GainMin = entry.Gain;
					if (GainMax < entry.Gain) GainMax = entry.Gain;
					{
						if (ITGainMin > entry.ITGain) ITGainMin = entry.ITGain;
						if (ITGainMax < entry.ITGain) ITGainMax = entry.ITGain;
					}
				}
				if (Single.IsInfinity(OffsetMin) || OffsetMin > OffsetMax)
				{
					OffsetMax = OffsetMin = 0f;
				}
				if (Single.IsInfinity(GainMin) || GainMin > GainMax)
				{
					GainMax = GainMin = 0f;
				}
				if (Single.IsInfinity(ITGainMin) || ITGainMin > ITGainMax)
				{
					ITGainMax = ITGainMin = 0f;
				}
			}
		}

		/// <summary>
		/// Очистка слайда
		/// </summary >
		public void Clear()
		{
			entries.Clear();
		}

		
		/// <summary>
		/// Each CalEntry is cloned, so changing coefficients in the copy does not affect the
		/// original.
		/// </summary>
		public object Clone()
		{
			CalibrationSlice clone = (CalibrationSlice)this.MemberwiseClone();

			clone.entries = new List<CalEntry>();
			foreach (CalEntry entry in entries)
			{
				clone.entries.Add((CalEntry)entry.Clone());
			}
			return clone;
		}
	}
}

/*
 * Holds the gain, offset and impulse-gain and impulse-offset calibration coefficients for one
 * channel identified by UID. Both constructors call Clear, so Gain and ITGain start at 1 rather
 * than at their field initializers of 0; XmlSerializer's parameterless construction keeps these
 * defaults for any missing attribute. The Validate methods clamp each coefficient to its constant
 * bounds, and CompareTo sorts entries by UID through UIDDefaultsEx.
 */
using System;

namespace Ralvidor.Essentials.Calibration
{
	[System.Serializable()]
	public class CalEntry : IComparable, ICloneable
	{
		[System.Xml.Serialization.XmlAttribute(AttributeName = "UID")]
		public UID UID;
		[System.Xml.Serialization.XmlIgnore]
		public String Name;

		/// <summary>
		/// These bounds take effect only through the Validate methods; assignments are not checked.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public const float GainMin =    -1000.0f;   // валидации должны вызываться перед сохранением например
		[System.Xml.Serialization.XmlIgnore]
		public const float GainMax =	 1000.0f;
		[System.Xml.Serialization.XmlIgnore]
		public const float GainITMin =  -1000.0f;
		[System.Xml.Serialization.XmlIgnore]
		public const float GainITMax =   1000.0f;

		[System.Xml.Serialization.XmlIgnore]
		public const float OffsetMin =  -10000000.0f;
		[System.Xml.Serialization.XmlIgnore]
		public const float OffsetMax =	10000000.0f;
		[System.Xml.Serialization.XmlIgnore]
		public const float OffsetITMin = -10000000.0f;
		[System.Xml.Serialization.XmlIgnore]
		public const float OffsetITMax =  10000000.0f;

		[System.Xml.Serialization.XmlAttribute(AttributeName = "Gain")]
		public float Gain = 0;
		[System.Xml.Serialization.XmlAttribute(AttributeName = "Offset")]
		public float Offset = 0;


		[System.Xml.Serialization.XmlAttribute(AttributeName = "ImpGain")]
		public float ITGain = 0;
		[System.Xml.Serialization.XmlAttribute(AttributeName = "ImpOffset")]
		public float ITOffset = 0;

		[System.Xml.Serialization.XmlIgnore]
		public float RValue = 0;

		[System.Xml.Serialization.XmlIgnore]
		public bool CorrectionEnabled = true;

		public CalEntry()
		{
			Clear();
		}

		public CalEntry(UID UID)
		{
			Clear();
			this.UID = UID;
		}

		/// <summary>
		/// This calls each clamp once. The four fields are independent, so their order does not
		/// matter.
		/// </summary>
		public void Validate()
		{
			ValidateGain();
			ValidateOffset();
			ValidateITGain();
			ValidateITOffset();
		}

		/// <summary>
		/// Валидация gain
		/// </summary>
		public void ValidateGain()
		{
			if (Gain < GainMin) Gain = GainMin;
			if (Gain > GainMax) Gain = GainMax;
		}

		/// <summary>
		/// Валидация offset
		/// </summary>
		public void ValidateOffset()
		{
			if (Offset < OffsetMin) Offset = OffsetMin;
			if (Offset > OffsetMax) Offset = OffsetMax;
		}

		/// <summary>
		/// Валидация Imp gain
		/// </summary>
		public void ValidateITGain()
		{
			if (ITGain < GainITMin) ITGain = GainITMin;
			if (ITGain > GainITMax) ITGain = GainITMax;
		}

		/// <summary>
		/// Валидация Imp offset
		/// </summary>
		public void ValidateITOffset()
		{
			if (ITOffset < OffsetITMin) ITOffset = OffsetITMin;
			if (ITOffset > OffsetITMax) ITOffset = OffsetITMax;
		}

		/// <summary>
		/// CorrectionEnabled is not reset here, and RValue becomes 1000.
		/// </summary>
		public void Clear()
		{
			UID = UID.INVALID;
			Name = "";
			Gain = 1.0f;
			Offset = 0.0f;
			ITGain = 1.0f;
			ITOffset = 0.0f;
			RValue = 1000f;
		}

		/// <summary>
		/// This copies the coefficients and RValue only, so UID, Name and CorrectionEnabled keep
		/// this entry's values.
		/// </summary>
		public void CopyCoefficientsFrom(CalEntry entry)
		{
			Gain = entry.Gain;
			Offset = entry.Offset;
			ITGain = entry.ITGain;
			ITOffset = entry.ITOffset;
			RValue = entry.RValue;
		}

		//Comparable orders
		// CompareTo: return -1 if this instance is less then obj // this < obj
		// CompareTo: return 1 if this instance is greater then obj // this > obj
		// CompareTo: return 0 if the current instance is equal to obj // this == obj
		public int CompareTo(Object obj)
		{
			// obj must be a non-null CalEntry; anything else fails at the cast or the UID access.
			CalEntry CalEntry = ((CalEntry)obj);
			return UIDDefaultsEx.Compare(this.UID, CalEntry.UID, UIDDefaultsEx.UIDOrderType.StandardOrder);
		}

		public object Clone()
		{
			return MemberwiseClone();
		}

		public override string ToString()
		{
			// RValue and CorrectionEnabled are not included in this output.
			return UID.ToString() +"  "+ Name + "   " + Offset.ToString() + " \t" + Gain.ToString() + " \t" + ITOffset.ToString() + " \t" + ITGain.ToString() ;
		}
	}
}

/*
 * Holds one envelope point. The setters clamp Pos to 0..PosMax and Value to 0..ValueMax, so every
 * stored value, whether from code or XML, stays in range.
 */
using System;
using System.Xml;

namespace Ralvidor.Essentials.Audio
{
	public class SlopeNode : ICloneable
	{
		[System.Xml.Serialization.XmlIgnore]
		public const int Max = 30;
		[System.Xml.Serialization.XmlIgnore]
		public const int PosMax = 1000; // мс
		[System.Xml.Serialization.XmlIgnore]
		public const int ValueMax = 100; // %%
		double pos_ = 0;
		double value_ = 0;
		/// <summary>
		/// Позиция в мс от 0 до Const.PosMax мс
		/// </summary >
		[System.Xml.Serialization.XmlAttribute(AttributeName = "Pos")]
		public double Pos
		{
			get { return pos_; }
			// For example, -5 is stored as 0 and 1500 is stored as 1000.
			set { if (value < 0) value = 0; if (value > PosMax) value = PosMax; pos_ = value; }
		}
		/// <summary>
		/// Значение % от 0 до Const.ValueMax разряд 0.01
		/// </summary >
		[System.Xml.Serialization.XmlAttribute(AttributeName = "Value")]
		public double Value
		{
			get { return value_; }
			set { if (value < 0) value = 0; if (value > ValueMax) value = ValueMax; value_ = value; }
		}
		public SlopeNode() { }
		/// <summary>
		/// This assigns through the properties, so the same clamping applies.
		/// </summary>
		public SlopeNode(double Pos, double Value) { this.Pos = Pos; this.Value = Value; }
		public object Clone()
		{
			return MemberwiseClone();
		}
	}
}

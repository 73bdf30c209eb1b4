using System;
using System.ComponentModel;
using Arction.WinForms.Charting.TypeConverters;

namespace Arction.WinForms.Charting
{
	/// <summary> Polar point.
	/// 
	///  
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Polar point.")]
	public class PointPolar : PointRound, IPointPolar
	{

		#region -- Members --

		/// <summary>
		/// Angle in degrees as the user gave it; m_Y holds the same angle in radians.
		/// </summary>
		internal double m_dAngleUI;

		#endregion

		#region public PointPolar()
		/// <summary> Constructor
		/// 
		/// Constructor for a a PointPolar object.
		/// </summary>
		public PointPolar()
			: this(0, 0, null)
		{

		}
		/// <summary> Constructor.
		/// 
		/// Constructor for a a PointPolar object.
		/// </summary>
		public PointPolar(IChartNode owner = null)
			: this(0, 0, owner)
		{

		}
		/// <summary> Constructor.
		/// 
		/// Constructor for a a PointPolar object.
		/// </summary>
		public PointPolar(double angle, double amplitude, IChartNode owner = null)
			: base(amplitude, MathRoutines.DegreesAsRadians(angle), owner)
		{
			// Sets the degree value and stores the radians again, so both fields agree.
			in_angle = angle;
		}

		#endregion

		#region protected override void Dispose(bool disposing)
		/// <summary> Dispose.
		/// 
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// NaN marks a disposed point's angle as invalid.
			m_dAngleUI = double.NaN;

			base.Dispose(disposing);
		}
		#endregion

		#region internal

		/// <summary>
		/// Amplitude is stored in the base X field.
		/// </summary>
		internal double in_amplitude
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return m_X;
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				m_X = value;
			}
		}

		/// <summary>
		/// Setting degrees also updates radians, for example 180 gives pi in m_Y.
		/// </summary>
		internal double in_angle
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return m_dAngleUI;
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				m_dAngleUI = value;
				m_Y = MathRoutines.DegreesAsRadians(value);
			}
		}


		/// <summary>
		/// Setting radians also updates degrees, so the two never drift apart.
		/// </summary>
		internal double in_angleRadians
		{
			get
			{
				return m_Y;
			}
			set
			{
				m_Y = value;
				m_dAngleUI = MathRoutines.RadiansAsDegrees(value);
			}
		}
		#endregion

		#region public functions

		/// <summary> Set point coordinates.
		/// 
		/// </summary>
		public override void SetValues(double angleUi, double amplitude)
		{
			in_angle = angleUi;
			// Amplitude goes straight to m_X, so the angle step above does not depend on it.
			m_X = amplitude;
			OnPropertyChanged(this);
		}
		/// <summary> Converts the numeric value of this instance to its equivalent string representation.
		/// 
		/// </summary>
		public override string ToString()
		{
			return in_angle.ToString() + ", " + in_amplitude.ToString();
		}
		/// <summary> Converts the numeric value of this instance to its equivalent string representation, using the specified format.
		/// 
		/// </summary>
		public string ToString(string format)
		{
			return in_angle.ToString(format) + ", " + in_amplitude.ToString(format);
		}
		#endregion


		#region public properties

		/// <summary> Angle value (degrees)
		///  
		/// </summary>
		[DefaultValue(typeof(double), "0")]
		[Description("Angle value (degrees).")]
		public double Angle
		{
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				// Same two-field update as in_angle, followed by a change notification.
				m_dAngleUI = value;
				m_Y = MathRoutines.DegreesAsRadians(value);
				OnPropertyChanged(this);
			}
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return m_dAngleUI;
			}
		}

		/// <summary> Amplitude value.
		/// 
		/// </summary>
		[DefaultValue(typeof(double), "0")]
		[Description("Amplitude value.")]
		public double Amplitude
		{
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				this.m_X = value;
				OnPropertyChanged(this);
			}
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return m_X;
			}
		}

		#endregion


	}
}

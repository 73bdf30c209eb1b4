using System;
using System.ComponentModel;
using Arction.WinForms.Charting.TypeConverters;

namespace Arction.WinForms.Charting
{
	/// <summary> UnitCircle coordinate point.
	/// 
	///  
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("UnitCircle coordinate point.")]
	public class PointUnitCircle : PointRound, IPointUnitCircle
	{
		#region public PointUnitCircle
		/// <summary> Constructor
		/// 
		/// Constructor for a a PointRound object.
		/// </summary>
		public PointUnitCircle(IChartNode owner = null)
			: this(0, 0, owner)
		{

		}
		/// <summary> Constructor
		/// 
		/// Constructor for a a PointRound object.
		/// </summary>
		public PointUnitCircle(double X, double Y, IChartNode owner = null)
			: base(X, Y, owner)
		{

		}
		#endregion

		#region internal PointUnitCircle(PointFloat)
		/// <summary>
		/// Takes no owner, so the new point has none.
		/// </summary>
		internal PointUnitCircle(PointFloat pts)
			: this(pts.X, pts.Y)
		{
		}
		#endregion

		#region protected override void Dispose(bool disposing)
		/// <summary> Dispose.
		/// 
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
		#endregion

		#region public void SetValues
		/// <summary> Set coordinates.
		/// 
		/// </summary>
		public override void SetValues(double X, double Y)
		{
			// Unlike PointPolar, X and Y are stored as given, with no degree to radian conversion.
			m_Y = Y;
			m_X = X;
			OnPropertyChanged(this);
		}
		#endregion

		#region public void SetValues(PointUnitCircle)
		/// <summary> Set coordinates.
		/// 
		/// </summary>
		public void SetValues(PointUnitCircle src)
		{
			m_Y = src.m_Y;
			m_X = src.m_X;
			OnPropertyChanged(this);
		}
		#endregion
		#region internal void ForceSetValues(PointUnitCircle)
		/// <summary>
		/// Copies without a change notification, for internal updates that should not raise events.
		/// </summary>
		internal void ForceSetValues(PointUnitCircle src)
		{
			m_Y = src.m_Y;
			m_X = src.m_X;
		}
		#endregion

		#region public override string ToString()
		/// <summary> Converts the numeric value of this instance to its equivalent string representation.
		/// 
		/// </summary>
		public override string ToString()
		{
			// The separator is a comma here but a semicolon in the formatted overload.
			return m_X.ToString() + ", " + m_Y.ToString();
		}
		#endregion

		/// <summary> Converts the numeric value of this instance to its equivalent string representation, using the specified format.
		/// 
		/// </summary>
		public string ToString(string format)
		{
			return m_X.ToString(format) + "; " + m_Y.ToString(format);
		}

		internal Arction.RenderingDefinitions.PointFloat ToArctionPointFloat()
		{
			// Narrowing to float can lose precision on large or very precise values.
			return new Arction.RenderingDefinitions.PointFloat((float)X, (float)Y);
		}


		#region public properties
		/// <summary> Angle value (degrees)
		///  
		/// </summary>
		[DefaultValue(typeof(double), "0")]
		[Description("Angle value (degrees).")]
		public double Y
		{
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				m_Y = value;
				OnPropertyChanged(this);
			}
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return m_Y;
			}
		}

		/// <summary> Amplitude value.
		/// 
		/// </summary>
		[DefaultValue(typeof(double), "0")]
		[Description("Amplitude value.")]
		public double X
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

/*
 * Carries a real value and the Smith axis it belongs to, both fixed at construction. RealValue is
 * read-only. A handler may set RealValueAsString, which starts as an empty string.
 */
using System;
using System.ComponentModel;

namespace Arction.Wpf.ChartingMVVM.Axes
{
	[Description("Axis value event arguments class.")]
	public class SupplyCustomRealStringEventArgs : EventArgs
	{
		#region public properties

		[Description("Real value.")]
		public double RealValue { get { return m_val; } }

		[Description("Real value as string.")]
		public string RealValueAsString
		{
			get
			{
				return m_strVal;
			}
			set
			{
				m_strVal = value;
			}
		}

		#endregion

		#region Private fields

		private double m_val;
		private string m_strVal = string.Empty;
		private AxisSmithBase m_owner;
		#endregion

		#region Constructor
		public SupplyCustomRealStringEventArgs(double value, AxisSmithBase axis)
		{
			m_val = value;
			m_owner = axis;
		}
		#endregion
	}
}

/*
 * Carries an imaginary value and the Smith axis it belongs to, both fixed at construction. The
 * constructor's angle argument is what ImgValue returns. A handler may set ImgValueAsString, which
 * starts as an empty string.
 */
using System;
using System.ComponentModel;

namespace Arction.Wpf.ChartingMVVM.Axes
{
	[Description("Imaginary value event arguments class.")]
	public class SupplyCustomImgStringEventArgs : EventArgs
	{
		#region public properties

		[Description("Imaginary value.")]
		public double ImgValue { get { return m_img; } }

		[Description("Imaginary value as string.")]
		public string ImgValueAsString
		{
			get
			{
				return m_strImg;
			}
			set
			{
				m_strImg = value;
			}
		}

		#endregion

		#region Private fields

		private double m_img;
		private string m_strImg = string.Empty;
		private AxisSmithBase m_owner;

		#endregion

		#region Constructor
		public SupplyCustomImgStringEventArgs(double angle, AxisSmithBase axis)
		{
			m_img = angle;
			m_owner = axis;
		}
		#endregion
	}
}

/*
 * Describes a title placed along a round axis. It holds a vertical alignment, a distance from the
 * axis line (default 40), and a radial position given both as a percentage (default 50) and in
 * pixels (default 0). Each setter stores its value and calls OnPropertyValueChanged.
 * IsPositionOver first transforms the test point around the rectangle centre when a draw angle is
 * set, then does an inclusive rectangle check.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.WinForms.Charting;
using Arction.WinForms.Charting.Views;
using Arction.WinForms.Charting.XYDataModel;
using Arction.WinForms.Charting.TypeConverters;

namespace Arction.WinForms.Charting.Titles
{
	/// <summary>
	/// Round axes title.
	/// </summary>
	[Serializable]		//Mark that this object can be serialized
	[TypeConverterAttribute(typeof(GeneralTypeConverter))]
	[Description("Round axes title.")]
	public class RoundAxisTitle : BorderedFilledTitle
	{
		#region Fields

		[NonSerialized]
		private const int DefaultRadialOffsetPercentage = 50;
		[NonSerialized]
		private const int DefaultRadialOffsetPixels = 0;
				
		internal int m_iRadialOffsetPixels = 0;
		/// <summary>
		/// An angle in degrees, read by IsPositionOver; zero skips the point transform.
		/// </summary>
		internal double m_dDrawAngle;

		internal AlignmentVertical m_enumVertAlign = AlignmentVertical.Center;
		internal int m_iDistanceFromAxis = 40;
		internal int m_iRadialOffsetPercentage = 50;

		#endregion
		#region public RoundAxisTitle()
		/// <summary>
		/// Adds nothing; all setup is left to the base class's parameterless constructor.
		/// </summary>
		public RoundAxisTitle()
		{
		}
		#endregion		
		#region public RoundAxisTitle(IChartNode owner) : base(owner)
		/// <summary>
		/// Initializes object to default values.
		/// </summary>
		/// <param name="owner">Owner of the object</param>
		public RoundAxisTitle(IChartNode owner) : base(owner)
		{

		}
		#endregion
		#region internal RoundAxisTitle(IChartNode owner, TitleKind kind) : base(owner, kind)
		internal RoundAxisTitle(IChartNode owner, TitleKind kind) : base(owner, kind)
		{

		}
		#endregion		
		#region public override bool IsPositionOver(int x, int y, bool useDIP = false)
		public override bool IsPositionOver(int x, int y, bool useDIP = false)
		{
			// DIP coordinates are converted to pixels in place before any other step.
			if (useDIP == true)
			{
				UserInteractiveObject.UIObjectDIPToPixels(ref x, ref y);
			}

			if (m_dDrawAngle != 0)
			{
				// The point is made relative to the rectangle centre and passed, with the angle
				// converted to radians, to MathRoutines.sdayr. The centre is added back to the
				// result, and the int casts truncate the new x and y.
				float rCenterX = (m_rectangle.Left + m_rectangle.Right) / 2f;
				float rCenterY = (m_rectangle.Top + m_rectangle.Bottom) / 2f;

				PointFloat pRotatedPoint = MathRoutines.sdayr(new PointFloat(x - rCenterX, y - rCenterY), MathRoutines.DegreesAsRadians(m_dDrawAngle));

				x = (int)(pRotatedPoint.X + rCenterX);
				y = (int)(pRotatedPoint.Y + rCenterY);
			}

			// An empty rectangle is never hit. Edges count as inside: with Left 10 and Right 50, x
			// = 50 returns true.
			if (m_rectangle != RectangleRD.Empty)
			{
				if(m_rectangle.Left<=x && x<=m_rectangle.Right && m_rectangle.Top<=y && y<=m_rectangle.Bottom)
				{
					return true;
				}
			}

			return false;
		}
		#endregion

		#region public override string ToString()

		public override string ToString()
		{
			// Returns an empty string whatever the title text.
			return "";
		}
		#endregion

		#region Appearance

		#region public AlignmentVertical VerticalAlign {get; set;}
		/// <summary>
		/// Vertical alignment.
		/// </summary>
		[Description("Vertical alignment.")]
		[DefaultValue(AlignmentVertical.Center)]
		public AlignmentVertical VerticalAlign
		{
			get
			{
				return this.m_enumVertAlign;
			}
			set
			{
				this.m_enumVertAlign = value;

				this.OnPropertyValueChanged(this, this, 0u, "");
			}
		}
		#endregion
		#region public int DistanceToAxis {get; set;}
		/// <summary>
		/// Title distance from axis line.
		/// </summary>
		[Description("Title distance from axis line.")]
		[DefaultValue(40)]
		public int DistanceToAxis
		{
			get
			{
				return m_iDistanceFromAxis;
			}
			set
			{
				m_iDistanceFromAxis = value;

				this.OnPropertyValueChanged(this, this, 0u, "");
			}
		}
		#endregion
		#region public int RadialOffsetPercentage
		/// <summary>
		/// Radial offset of title as percentage. 0 = axis begin, 100 = axis end.
		/// </summary>
		[Description("Radial offset of title as percentage. 0 = axis begin, 100 = axis end.")]
		[DefaultValue(50)]
		public int RadialOffsetPercentage
		{
			get
			{
				return m_iRadialOffsetPercentage;
			}
			set
			{
				// Values outside 0–100 are stored unchanged.
				m_iRadialOffsetPercentage = value;
				this.OnPropertyValueChanged(this, this, 0u, "");
			}
		}
		#endregion
		#region public int RadialOffsetPixels 
		/// <summary>
		/// Radial offset of title in pixels.
		/// </summary>
		[Description("Radial offset of title as percentage. 0 = axis begin, 100 = axis end.")]
		[DefaultValue(0)]
		public int RadialOffsetPixels
		{
			get
			{
				return m_iRadialOffsetPixels;
			}
			set
			{
				// Kept apart from the percentage value; both are stored independently.
				m_iRadialOffsetPixels = value;
				this.OnPropertyValueChanged(this, this, 0u, "");
			}
		}
		#endregion

		#endregion
	}
}

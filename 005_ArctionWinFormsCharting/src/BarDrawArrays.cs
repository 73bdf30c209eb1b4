/*
 * Holds per-bar drawing data as parallel arrays sized once by the constructor. Slot i of each
 * array describes the same bar: its start and end in screen coordinates and in values, its X and Y
 * axes, and its segment limit.
 */
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.SeriesXY;

namespace Arction.WinForms.Charting
{
	internal class BarDrawArrays
	{
		public float[] ScreenStart;

		public float[] ScreenEnd;

		public double[] ValueStart;

		public double[] ValueEnd;

		public AxisX[] AxesX;

		public AxisY[] AxesY;

		public LimitYToSegment[] Limits;

		/// <summary>
		/// Each array has exactly `bars` entries. Reference slots start null and numeric slots
		/// start at zero until filled.
		/// </summary>
		public BarDrawArrays(int bars)
		{
			ScreenStart = new float[bars];
			ScreenEnd = new float[bars];
			ValueStart = new double[bars];
			ValueEnd = new double[bars];
			AxesX = new AxisX[bars];
			AxesY = new AxisY[bars];
			Limits = new LimitYToSegment[bars];
		}
	}
}

/*
 * Holds parallel arrays of saved per-axis values and axis references, all created with one length
 * so that an index refers to the same entry in each array.
 */
namespace Arction.Wpf.ChartingMVVM
{
    class OldAxisValues
    {
        public float[] m_old_yMin, m_old_yMax;
        public double[] m_old_min, m_old_max;
        public Axes.AxisX[] m_old_axisX;
        public Axes.AxisY[] m_old_axisY;
        public LimitYToSegment[] m_old_limitYToSegment;

        /// <summary>
        /// A length of 0 gives empty arrays, and a negative length throws OverflowException.
        /// </summary>
        public OldAxisValues(int number)
        {
            m_old_yMin = new float[number];
            m_old_yMax = new float[number];
            m_old_min = new double[number];
            m_old_max = new double[number];
            m_old_axisX = new Axes.AxisX[number];
            m_old_axisY = new Axes.AxisY[number];
            m_old_limitYToSegment = new LimitYToSegment[number];
        }
    }
}

/*
 * Carries a chart, an image download task and, with the second constructor, a time string as one
 * read-only parameter object; the first constructor leaves the time string null.
 */
namespace Arction.WinForms.Charting
{
    internal class ExtraDownloadParameters
    {
        internal readonly LightningChart m_chart;
        internal readonly ImageDownloadTask m_task;
        internal readonly string m_timeStr;

        public ExtraDownloadParameters(LightningChart chart, ImageDownloadTask task)
        {
            m_chart = chart;
            m_task = task;
        }
        public ExtraDownloadParameters(LightningChart chart, ImageDownloadTask task, string timeStr)
        {
            m_chart = chart;
            m_task = task;
            m_timeStr = timeStr;
        }
    }
}

/*
 * An exception raised by the chart that carries an ExceptionInfo holding the ChartMessageInfo
 * behind it. On request, it also gathers system details, plus chart details when a chart is found,
 * through ChartTools.wxpmo. Both constructors build the message text from the message type and the
 * details; only the first passes an inner exception.
 */
using System;
using System.ComponentModel;

namespace Arction.WinForms.Charting
{
    [Serializable]
    [Description("Chart exception class.")]
    public class ChartException : Exception
    {
        /// <summary>
        /// ExceptionInfo to hold exception type and description.
        /// </summary>
        private ExceptionInfo m_exceptionInfo;
        public ExceptionInfo ExceptionInfo {get{return m_exceptionInfo;} internal set { m_exceptionInfo = value; } }

        /// <summary>
        /// The message reads "Type: Details", with chartMessageInfo.InternalError as the
        /// InnerException.
        /// </summary>
        internal ChartException(object chartOrChartNodeItem, ChartMessageInfo chartMessageInfo, bool GatherDetailInformation) : base(SharedExtensions.ToString<MessageType>(chartMessageInfo.MessageType) + ": " + chartMessageInfo.Details, chartMessageInfo.InternalError)
        {
            m_exceptionInfo = new ExceptionInfo();
            m_exceptionInfo.ChartMessageInfo = chartMessageInfo;
            if (GatherDetailInformation)
            {
                _GatherDetailInformation(chartOrChartNodeItem);
                return;
            }
        }

        /// <summary>
        /// Builds its own ChartMessageInfo stamped with the current local time. The message reads
        /// "Type Details: ..." and no inner exception is set.
        /// </summary>
        internal ChartException(object chartOrChartNodeItem, MessageType messageType, string Details, bool GatherDetailInformation) : base(SharedExtensions.ToString<MessageType>(messageType) + " Details: " + Details)
        {
            m_exceptionInfo = new ExceptionInfo();
            m_exceptionInfo.ChartMessageInfo = new ChartMessageInfo { MessageType = messageType, Details = Details, TimeStamp = DateTime.Now };
            if (GatherDetailInformation)
            {
                _GatherDetailInformation(chartOrChartNodeItem);
            }
        }

        /// <summary>
        /// Gathers more system and chart information.
        /// </summary>
        private void _GatherDetailInformation(object chartOrChartNodeItem)
        {
            // The chart is taken from the object itself or from a ChartNode's m_chart. Any other
            // object, or a node not attached to a chart, yields system information only.
            LightningChart chart = null;
            if (chartOrChartNodeItem is LightningChart)
                chart = chartOrChartNodeItem as LightningChart;
            else if (chartOrChartNodeItem is ChartNode)
                chart = (chartOrChartNodeItem as ChartNode).m_chart;
            
            ChartTools.GatherDataOptions options;
            if (chart != null)
            {
                options = ChartTools.GatherDataOptions.GetSystemInfo | ChartTools.GatherDataOptions.GetChartInfo;
                // wxpmo returns the ExceptionInfo to keep, and that result replaces the current
                // one.
                m_exceptionInfo = ChartTools.wxpmo(m_exceptionInfo, options, chart);
            }
            else
            {
                options = ChartTools.GatherDataOptions.GetSystemInfo;
                m_exceptionInfo = ChartTools.wxpmo(m_exceptionInfo, options, null);
            }
        }
    }
}

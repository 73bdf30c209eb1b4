/*
 * Builds an exception whose message joins the name of a message type and its details, and attaches
 * an ExceptionInfo holding a ChartMessageInfo. When asked, InitErrInfo finds the chart behind the
 * source: the source itself if it is a chart, or a ChartNode's chart field. It passes the stored
 * info to ChartTools.xjasf with system and chart gather options, or with system options only when
 * no chart is found. The result replaces the stored info.
 */
using System;
using System.ComponentModel;
using System.Security.Permissions;

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Chart exception class.  
    /// </summary>
    [Serializable()]
    [Description("Chart exception class.")]
    public class ChartException : Exception
    {
        #region Error Info

        ExceptionInfo m_exceptionInfo;

        /// <summary>
        /// Gets Error Info
        /// </summary>
        public ExceptionInfo ExceptionInfo
        {
            get { return m_exceptionInfo; }
            internal set { m_exceptionInfo = value; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Type and details come from info, and info.InternalError becomes the inner exception.
        /// </summary>
        internal ChartException(Object source, ChartMessageInfo info, bool initErrInfo) : base(SharedExtensions.ToString<MessageType>(info.MessageType) + ryehn.relyo(16395) + info.Details, info.InternalError)
        {
            m_exceptionInfo = new ExceptionInfo();
            m_exceptionInfo.ChartMessageInfo = info;

            if (initErrInfo)
                InitErrInfo(source);
        }

        internal ChartException(Object source, MessageType messageType, string details, bool initErrInfo) : base(SharedExtensions.ToString<MessageType>(messageType) + ryehn.relyo(16392) + details)
        {
            m_exceptionInfo = new ExceptionInfo();
            // This form has no inner exception and builds its own ChartMessageInfo, stamped with
            // local time.
            m_exceptionInfo.ChartMessageInfo = new ChartMessageInfo() { MessageType = messageType, Details = details, TimeStamp = DateTime.Now };

            if (initErrInfo)
                InitErrInfo(source);
        }

        private void InitErrInfo(object source)
        {
            LightningChart chart = null;

            // A ChartNode not yet attached has a null chart field, so it falls through to the
            // system-only branch below.
            if (source is LightningChart)
                chart = source as LightningChart;
            else if(source is ChartNode)
                chart = (source as ChartNode).m_chart;

            if (chart != null)
            {
                ChartTools.GatherDataOptions options = ChartTools.GatherDataOptions.GetSystemInfo | ChartTools.GatherDataOptions.GetChartInfo;
                m_exceptionInfo = ChartTools.xjasf(m_exceptionInfo, options, chart);
            }
            else
            {
                ChartTools.GatherDataOptions options = ChartTools.GatherDataOptions.GetSystemInfo;
                m_exceptionInfo = ChartTools.xjasf(m_exceptionInfo, options, null);
            }
        }

        #endregion
    }
}

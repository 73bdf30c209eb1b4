/*
 * Records the outcome of a renderer engine start-up (device type, success flag, exception and
 * warning lists, and the local time the struct was built) and formats them as a text report. The
 * first constructor records a failure with no lists, and the second takes every value from the
 * caller. ToString gets each text piece from StringTable by number. It writes one entry per
 * warning and per exception, or a single fallback text when a list is null or empty.
 */
using Arction.Wpf.ChartingMVVM.Views;
using Arction.Wpf.ChartingMVVM.Views.View3D;
using Arction.Wpf.ChartingMVVM.Views.ViewPie3D;
using Arction.Wpf.ChartingMVVM.Views.ViewPolar;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;
using System;
using System.Text;

namespace Arction.Wpf.ChartingMVVM
{
    public struct EngineInitResult
    {
        public readonly RendererDeviceType DeviceType;
        /// <summary>
        /// The engine initialization was successful and all required resources were created. 
        /// </summary>
        public readonly bool Success;
        /// <summary>
        ///  Exception messages.
        /// </summary>
        public readonly System.Collections.Generic.List<Exception> Exceptions;
        /// <summary>
        /// Warnings, which (if any) might indicate problems in behavior of the engine.
        /// </summary>
        public readonly System.Collections.Generic.List<EngineWarning> Warnings;
        /// <summary>
        /// Time when the engine finished its initialization process.
        /// </summary>
        public readonly DateTime DateTime;

        /// <summary>
        /// This is the default outcome: Success is false and both lists are null, so ToString
        /// writes the two fallback texts.
        /// </summary>
        internal EngineInitResult(RendererDeviceType deviceType)
        {
            DeviceType = deviceType;
            Success = false;
            Exceptions = null;
            Warnings = null;
            // DateTime.Now is read inside the constructor, so the stamp is the local time this
            // result was created.
            DateTime = DateTime.Now;
        }

        internal EngineInitResult(RendererDeviceType deviceType, bool success, System.Collections.Generic.List<Exception> exceptions, System.Collections.Generic.List<EngineWarning> warnings)
        {
            DeviceType = deviceType;
            Success = success;
            Exceptions = exceptions;
            Warnings = warnings;
            DateTime = DateTime.Now;
        }

        public override string ToString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append(StringTable.Get(6471));
            sb.AppendFormat(StringTable.Get(6492), DateTime.ToString());
            sb.AppendFormat(StringTable.Get(6443), DeviceType.ToString());
            sb.AppendFormat(StringTable.Get(6456), Success.ToString());
            // A null list and an empty list are handled the same way: either one appends the
            // single fallback text instead of any per-warning lines.
            if (Warnings != null && Warnings.Count > 0)
            {
                foreach (EngineWarning warn in Warnings)
                {
                    // Each warning fills a four-argument format with its time stamp, message type,
                    // details and description, in that order.
                    sb.AppendFormat(StringTable.Get(6409), warn.TimeStamp.ToString(), warn.MessageType.ToString(), warn.Details, warn.Description);
                }
            }
            else sb.Append(StringTable.Get(6620));
            // Exceptions follow the same rule as warnings, and each one supplies its source,
            // message and stack trace to the format.
            if (Exceptions != null && Exceptions.Count > 0)
            {
                foreach (Exception exc in Exceptions)
                    sb.AppendFormat(StringTable.Get(6571), exc.Source, exc.Message.ToString(), exc.StackTrace);
            }
            else sb.Append(StringTable.Get(7788));
            return sb.ToString();
        }
    }
}

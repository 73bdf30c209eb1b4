/*
 * Plain mutable holder for a recording's sampling rate, channel names and start time, without
 * validation.
 */
using System;
using System.Collections.Generic;

namespace Zalbezo.CoreUtils.Recording
{
    public class MultiChannelDataDefinition
    {
        public double SamplingRate { get; set; }
        /// <summary>
        /// No initializer creates the list, so it is null until assigned.
        /// </summary>
        public List<string> ChannelNames { get; set; }
        public DateTime StartDateTime { get; set; }
    }
}

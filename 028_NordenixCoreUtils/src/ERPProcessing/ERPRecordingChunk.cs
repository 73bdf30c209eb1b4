/*
 * Builds a recording chunk from an XDF file with its non-predefined events turned into indexed
 * markers. It then averages each channel over fixed windows around every occurrence of chosen
 * marker labels. FromXDFFile fills the marker list and MarkerLabels. GetAveragedERP maps the
 * requested label names to label indices and asks _averageToEvent for one averaged waveform per
 * channel and label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zalbezo.CoreUtils.Recording;
using Zalbezo.CoreUtils.Lsl;
using Zalbezo.CoreUtils.Helpers;
using Nordenix.CoreUtils.NFFile;

namespace Nordenix.CoreUtils.ERPProcessing
{
    public class ERPRecordingChunk : RecordingChunk
    {
        private readonly NFAnnotations _markers;
        public NFMarkerLabelList MarkerLabels { get; private set; }
        private ERPRecordingChunk(NFAnnotations markers)
        {
            _markers = markers;
        }
        public static ERPRecordingChunk FromXDFFile(string filename)
        {
            var chunk = FromXDFFile(filename, out var xdf);
            // Event strings come from the first sample list of the events stream, and each has a
            // matching entry in TimeStamps.
            List<string> eventSamples = xdf.EventsStream.Samples[0];
            
            
            // Labels are the distinct non-predefined event strings in order of first appearance,
            // so a marker's LabelIndex is its label's position in this list.
            var markerLabels = eventSamples.Where(s => !PredefinedMarkerIntervals.IsPredefinedMarkerStreamEvent(s))
                .Distinct().ToList();

            int markerCount = eventSamples.Count;
            NFMarker2List markers = new NFMarker2List(markerCount);
            for (int iEvent = 0; iEvent < markerCount; iEvent++)
            {
                if (PredefinedMarkerIntervals.IsPredefinedMarkerStreamEvent(eventSamples[iEvent])) continue;
                int markerIndex = markerLabels.FindIndex(x => x.Equals(eventSamples[iEvent]));
                // Converts the event time to a sample offset from the recording start, truncated
                // toward zero. For example, an event at 12.5 s with a start of 10 s at 250 Hz
                // gives sample 625.
                int sample = (int)((xdf.EventsStream.TimeStamps[iEvent] - xdf.StartingTime) * chunk.CommonSamplingRate);
                NFMarker2 marker = new NFMarker2
                {
                    LabelIndex = markerIndex,
                    Start = sample,
                    End = -1
                };
                markers.Add(marker);
            }

            NFAnnotations annotations = new NFAnnotations
            {
                NFMarkers = markers
            };

            // Only Channels and MarkerLabels are set on the returned chunk. The markers live in
            // the private _markers field.
            return new ERPRecordingChunk(annotations)
            {
                Channels = chunk.Channels,
                MarkerLabels = NFMarkerLabelList.FromLabelList(markerLabels, 1)
            };
        }

        /// <summary>
        /// Averages one channel, from the raw channels or from seazonedData when given, over every
        /// marker whose LabelIndex equals markerIndex. The result is produced by the Mean helper.
        /// </summary>
        private double[] _averageToEvent(int channelIndex, int markerIndex, Nordenix.CoreUtils.DataProcessing.SeazonedData seazonedData = null)
        {
            int count = _markers.NFMarkers.Count;
            double[] channelData = seazonedData == null ? Channels[channelIndex].Data : seazonedData.Data[channelIndex];

            // The window starts half a second before the marker and spans 1.5 s. At 250 Hz,
            // preMarker is 125 and postMarker is 375, so a marker at sample 1000 gives samples 875
            // to 1249.
            int preMarker = CommonSamplingRateInt / 2;
            int postMarker = CommonSamplingRateInt + preMarker;
            var listIndices = new List<int>(count);
            for (int i = 0; i < count; i++)
            {
                if (_markers.NFMarkers[i].LabelIndex == markerIndex)
                {
                    listIndices.Add(i);
                }
            }
            var values = new List<double[]>(listIndices.Count);

            foreach (int i in listIndices)
            {
                int index = _markers.NFMarkers[i].Start - preMarker;
                // Markers whose window would start before the data or run past its end are
                // skipped, not padded.
                if (index < 0 || index + postMarker > channelData.Length) continue;
                double[] valueAroundMarker = channelData.SubArray(postMarker, index);
                values.Add(valueAroundMarker);
            }

            return values.Mean();
        }

        /// <summary>
        /// Maps each requested name to its position in MarkerLabels, keeping request order. An
        /// unknown name throws ArgumentException with the label as parameter name.
        /// </summary>
        private List<int> _findMarkerIndices(List<string> labelsToGraph)
        {
            int selectedLabelCount = labelsToGraph.Count;
            List<String> labelNames = MarkerLabels.Select(label => label.Name).ToList();
            var indices = new List<int>(selectedLabelCount);
            foreach (var label in labelsToGraph)
            {
                int index = labelNames.FindIndex(s => s.Equals(label));
                if (index < 0)
                    throw new ArgumentException("marker not found", label);

                indices.Add(index);
            }
            return indices;
        }

        /// <summary>
        /// Label lookup runs before any averaging, so an unknown label fails fast. The result holds
        /// one ChannelAveragedERP per channel, each holding one waveform per requested label in
        /// request order.
        /// </summary>
        public List<ChannelAveragedERP> GetAveragedERP(List<string> labelsToGraph, Nordenix.CoreUtils.DataProcessing.SeazonedData seazonedData = null)
        {
            int selectedLabelCount = labelsToGraph.Count;
            var markerIndices = _findMarkerIndices(labelsToGraph);
            int channelCount = seazonedData == null ? Channels.Count : seazonedData.Data.Count;
            var erps = new List<ChannelAveragedERP>(channelCount);
            for (int channelIndex = 0; channelIndex < channelCount; channelIndex++)
            {
                var averageERP = new ChannelAveragedERP(selectedLabelCount);
                foreach (var markerIndex in markerIndices)
                {
                    averageERP.Add(_averageToEvent(channelIndex, markerIndex, seazonedData));
                }
                erps.Add(averageERP);
            }
            return erps;
        }
    }
}

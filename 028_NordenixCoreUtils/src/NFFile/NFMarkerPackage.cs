/*
 * Turns imported event data into a marker package: a label table plus NFMarker2 entries whose
 * LabelIndex points into it. FromEDFAnnotations maps EDF annotations to sample ranges at a given
 * rate. FromXDFEventStreams maps XDF event strings to the EEG sample at or before each event,
 * after dropping predefined markers that a cancel event withdrew. Both put Clean at index 0 with
 * type 0 and the Clean color, and the XDF path also pulls the boundary label to index 1.
 */
using Nordenix.CoreUtils.Controllers;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Lsl;
using Zalbezo.CoreUtils.Recording;
using Zalbezo.CoreUtils.Recording.EDFLib.Annotation;
using Nordenix.Common.CascadeProcessing;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Nordenix.CoreUtils.NFFile
{
    public class NFMarkerPackage
    {
        public NFMarker2List Markers { get; set; }
        public NFMarkerLabelList Labels { get; set; }

        /// <summary>
        /// Returns null for null annotations. sRate converts onsets and durations in seconds to
        /// sample positions.
        /// </summary>
        public static NFMarkerPackage FromEDFAnnotations(EDFTALList annotations, int sRate)
        {
            if (annotations == null)
                return null;
            // The reordering below edits this list in place, and marker LabelIndex values are
            // positions in it after the reordering.
            var uniqueLabels = annotations.GetAllLabels();

            // we need to make sure the "Clean" label is first in the list, since certain processing depends on that.
            bool cleanAlreadyFirst = false;
            for (int i = 0; i < uniqueLabels.Count; i++)
            {
                if (uniqueLabels[i].Equals("Clean"))
                {
                    var cleanLabel = uniqueLabels[i];
                    uniqueLabels.RemoveAt(i);
                    uniqueLabels.Insert(0, cleanLabel);
                    cleanAlreadyFirst = true;
                    break;
                }
            }
            if (!cleanAlreadyFirst)
            {
                // if the clean label isnt found, put it in the beginning to make sure we are clean.
                uniqueLabels.Insert(0, "Clean");
            }

            // Types start from the OnesInt values and Clean is set to 0. The loop below also sets
            // to 0 every label used by an annotation with positive Duration, so labels seen only
            // on zero-length annotations keep their starting type.
            int[] types = ArrayHelpers.OnesInt(uniqueLabels.Count);
            types[0] = 0; // 0 for the "Clean" label.

            foreach (var r in annotations)
            {
                foreach (var a in r)
                {
                    if (a.Duration > 0)
                    {
                        foreach (var s in a.Annotations)
                        {
                            int index = uniqueLabels.FindIndex(x => x.Equals(s));
                            if (index >= 0)
                                types[index] = 0;
                        }
                    }
                }
            }

            var markerLabels = new NFMarkerLabelList(uniqueLabels.Count);
            for (int i = 0; i < uniqueLabels.Count; i++)
            {
                // Abbreviation is the first two characters, or the whole name if it is shorter:
                // Clean gives Cl and X gives X.
                markerLabels.Add(new NFMarkerLabel()
                {
                    Name = uniqueLabels[i],
                    Abbreviation = uniqueLabels[i].Length >= 2 ? uniqueLabels[i].Substring(0, 2) : uniqueLabels[i],
                    Type = types[i],
                    Color = i == 0 ? MarkerDefaults.CleanColorString : NFMarkerLabelList.GetAColorStringForMarker(i)
                });
            }

            var markerList = new NFMarker2List();

            foreach (var r in annotations)
            {
                foreach (var a in r)
                {
                    foreach (var s in a.Annotations)
                    {

                        // An annotation carrying several labels yields one marker per label, all
                        // with the same range.
                        int index = uniqueLabels.FindIndex(x => x.Equals(s));
                        if (index < 0)
                            throw new Exception("annotation not found in unique labels.");

                        // Onset 1.5 s and duration 2 s at 256 give Start 384 and End 896.
                        // Math.Round rounds halves to even.
                        markerList.Add(new NFMarker2()
                        {
                            LabelIndex = index,
                            Start = (int)Math.Round(a.Onset * sRate),
                            End = (int)Math.Round((a.Onset + a.Duration) * sRate)
                        });
                    }
                }
            }

            return new NFMarkerPackage()
            {
                Markers = markerList,
                Labels = markerLabels
            };
        }
        
        /// <summary>
        /// Returns null when there are no event samples or no EEG timestamps.
        /// </summary>
        public static NFMarkerPackage FromXDFEventStreams(RecordingChunkXDFMetaData<LSLStreamInfo> recordingChunkXDFMetaData)
        {
            var eventsStream = recordingChunkXDFMetaData.EventsStream;
            var eegTimeStamps = recordingChunkXDFMetaData.EEGTimeStamps;
            if (eventsStream?.Samples == null || eegTimeStamps == null)
            {
                return null;
            }

            // Finds, for each event channel, the event positions withdrawn by cancel markers.
            // These positions are left out of both the label table and the markers.
            var skippedEventIndices = eventsStream.Samples.Select(GetSkippedEventIndices).ToArray();
            
            // Distinct keeps first-seen order across channels, so labels are numbered by where
            // they first appear.
            var markerLabels = eventsStream.Samples
                .SelectMany((channel, c) => channel
                    .Where((_, i) => !skippedEventIndices[c].Contains(i)))
                .Distinct()
                .ToList();

            // we need to make sure the "Clean" label is first in the list, since certain processing depends on that.
            bool cleanAlreadyFirst = false;
            for (int i = 0; i < markerLabels.Count; i++)
            {
                if (markerLabels[i].Equals("Clean"))
                {
                    var cleanLabel = markerLabels[i];
                    markerLabels.RemoveAt(i);
                    markerLabels.Insert(0, cleanLabel);
                    cleanAlreadyFirst = true;
                    break;
                }

            }
            if (!cleanAlreadyFirst)
            {
                // if the clean label isnt found, put it in the beginning to make sure we are clean.
                markerLabels.Insert(0, "Clean");
            }

            // we need to make sure the "EEGBoundary" label is second in the list, since certain processing depends on that.
            for (int i = 1; i < markerLabels.Count; i++)
            {
                // The search starts at 1 so Clean stays at index 0. If there is no boundary event,
                // nothing is inserted.
                if (markerLabels[i].Equals(MarkerConsts.BoundaryMarkerName))
                {
                    var boundaryLabel = markerLabels[i];
                    markerLabels.RemoveAt(i);
                    markerLabels.Insert(1, boundaryLabel);
                    break;
                }
            }


            var nfMarkerLabels = new NFMarkerLabelList(markerLabels.Count);
            // Only Clean gets type 0. The boundary label gets a fixed color, and the other labels
            // take the color for their final position i.
            nfMarkerLabels.AddRange(markerLabels.Select((t, i) => new NFMarkerLabel()
            {
                Name = t,
                Abbreviation = t.Length >= 2 ? t.Substring(0, 2) : t,
                Type = !t.Equals("Clean") ? 1 : 0,
                Color = t.Equals("Clean")
                    ? MarkerDefaults.CleanColorString
                    : t.Equals(MarkerConsts.BoundaryMarkerName) ? "#FF0000" : NFMarkerLabelList.GetAColorStringForMarker(i)
            }));

            var nfMarkers = new NFMarker2List();

            // Each channel is a string list aligned with TimeStamps by event position, so each
            // non-empty channel needs at least TimeStamps.Count entries.
            for (int channelIndex = 0; channelIndex < eventsStream.Samples.Length; channelIndex++)
            {
                var nordenixChannel = eventsStream.Samples[channelIndex];
                if (nordenixChannel.IsNullOrEmpty())
                {
                    continue;
                }

                for (int i = 0; i < eventsStream.TimeStamps.Count; i++)
                {
                    if (skippedEventIndices[channelIndex].Contains(i)) continue;

                    var eventTime = eventsStream.TimeStamps[i];
                    // Finds the first EEG timestamp strictly after the event, so that index minus
                    // one is the last EEG sample at or before the event. EEG times [10.000,
                    // 10.004, 10.008] and an event at 10.005 give index 2 and a point marker at 1.
                    var eegTimeStampIndex = eegTimeStamps.FindIndex(ts => ts > eventTime);
                    // -1 means the event is after the last EEG sample and 0 means it is before the
                    // first; both are dropped.
                    if (eegTimeStampIndex < 1)
                    {
                        continue;
                    }

                    var eventName = nordenixChannel[i];

                    var eventIndex = markerLabels.IndexOf(eventName);
                    if (eventIndex >= 0)
                    {
                        nfMarkers.Add(new NFMarker2
                        {
                            Start = eegTimeStampIndex - 1,
                            End = eegTimeStampIndex - 1,
                            LabelIndex = eventIndex
                        });
                    }
                }
            }

            // The nominal rate is truncated to int, or is 0 when the EEG stream info is missing.
            // The labels and the point markers are then passed to ConvertToIntervals before being
            // returned.
            var sRate = (int)(recordingChunkXDFMetaData.EEGStreamInfo?.NominalSamplingRate ?? 0);
            PredefinedMarkerIntervals.ConvertToIntervals(nfMarkerLabels, nfMarkers, sRate);

            return new NFMarkerPackage()
            {
                Markers = nfMarkers,
                Labels = nfMarkerLabels
            };
        }

        /// <summary>
        /// Walks one channel in order and pushes each predefined live marker position, matched by
        /// name case-insensitively, onto a stack. Each cancel event is skipped itself and withdraws
        /// the most recent remaining predefined marker. For example, [P, x, Q, cancel, cancel,
        /// cancel] skips 3 and 2, then 4 and 0, then 5 alone. A null channel skips nothing.
        /// </summary>
        private static HashSet<int> GetSkippedEventIndices(List<string> eventChannel)
        {
            var skippedIndices = new HashSet<int>();
            if (eventChannel == null)
            {
                return skippedIndices;
            }

            var predefinedStack = new Stack<int>();
            for(var i = 0; i<eventChannel.Count; i++)
            {
                var name = eventChannel[i];
                // The cancel name is compared case-sensitively and checked first, so a cancel
                // event is never pushed as predefined.
                if (name == MarkerConsts.CancelLastPredefinedMarkerName)
                {
                    skippedIndices.Add(i);
                    if (predefinedStack.Count > 0)
                    {
                        skippedIndices.Add(predefinedStack.Pop());
                    }
                }
                else if (PredefinedLiveMarkers.All.Any(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)))
                {
                    predefinedStack.Push(i);
                }
            }

            return skippedIndices;

        }




    }

}

/*
 * Publishes event markers on a single-channel string LSL stream opened when the task loop starts.
 * Play-time property changes send predefined markers, possibly backdated, or a cancel marker, and
 * a save-path change records a start time. Pause-time metadata from upstream becomes a boundary
 * marker, and all other metadata goes to the base class.
 */
using Nordenix.Common.CascadeProcessing.Settings;
using Zalbezo.CascadeProcessing;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CascadeProcessing.Engines.Sinks;
using static Zalbezo.CoreUtils.Lsl.liblsl;
using System;

namespace Nordenix.Common.CascadeProcessing.Engines
{
    public class MarkerPublisherBlock : SaverBlockEngineBase
    {
        private StreamOutlet _markerOutlet;
        private double _startTime;
        public const string Resume = "Resume";
        public const string Pause = "Pause";
        public const string SendMarkerPropertyName = "SendPredefinedMarker";
        public const string CancelMarkerPropertyName = "CancelLastPredefinedMarker";

        public MarkerPublisherBlock(MarkerPublisherBlockSettings settings) : base(settings)
        {
        }

        protected override bool TaskLoopInitialWork()
        {
            var settings = (MarkerPublisherBlockSettings)Settings;
            var info = new StreamInfo(settings.StreamName, "Events", 1, 0, channel_format_t.cf_string, settings.StreamName);
            _markerOutlet = new StreamOutlet(info);
            return true;
        }

        protected override void TaskCancelled()
        {
            _markerOutlet?.Dispose();
        }

        public override void PlayTimePropertyChanged(string propertyName, object value)
        {
            if (propertyName.Contains(SaverBlockEngineBase.SavePathPropertyName))
            {
                // Any property name containing the save-path name sets the start time used to hold
                // back early boundary markers.
                _startTime = local_clock();
                return;
            }

            if (propertyName.Equals(SendMarkerPropertyName))
            {
                if (value is PredefinedMarkerRequest r)
                {
                    // Backdates the marker by SecondsAgo: a clock of 500.0 with SecondsAgo 2.5
                    // gives timestamp 497.5.
                    var t = local_clock() - r.SecondsAgo;
                    _sendMarker(r.MarkerName, t);
                    return;
                }

            }

            // A send request whose value is not a PredefinedMarkerRequest falls through to here
            // and sends nothing.
            if (propertyName.Equals(CancelMarkerPropertyName))
            {
                var t = local_clock();
                _sendMarker(MarkerConsts.CancelLastPredefinedMarkerName, t);
            }

        }

        public override void IncomingMetaData(int portNo, MetaDataEventArgs e)
        {
            // Boundary markers go out only for pauses more than 10 seconds after _startTime, which
            // stays 0 until a save-path change sets it.
            if (e.ProcMetaData.MetaData is PauseTimeEventArgs ptEventArgs)
            {
                // condition to reduce redundancy
                if (ptEventArgs.PauseTime - _startTime > 10)
                    _sendMarker(MarkerConsts.BoundaryMarkerName, ptEventArgs.PauseTime);
                // Pause metadata is consumed here and never reaches the base class, even when no
                // marker is sent.
                return;
            }

            base.IncomingMetaData(portNo, e);
        }

        private void _sendMarker(string msg, double t)
        {
            _markerOutlet?.push_sample(new[] { msg }, t);
        }
    }
}

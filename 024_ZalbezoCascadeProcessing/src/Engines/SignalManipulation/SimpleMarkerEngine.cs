/*
 * Block that publishes an LSL string marker stream and pushes a Marker sample, stamped with the
 * LSL local clock, whenever a play-time property changes. The outlet is created in
 * TaskLoopInitialWork and released to null on TaskCancelled. PlayTimePropertyChanged therefore
 * relies on the task loop having started and not yet been cancelled.
 */
using Zalbezo.CascadeProcessing.DiagramWrappers;
using Zalbezo.CascadeProcessing.Settings.SignalManipulation;
using static Zalbezo.CoreUtils.Lsl.liblsl;

namespace Zalbezo.CascadeProcessing.Engines.SignalManipulation
{
    public class SimpleMarkerEngine : ProcessingBlockBase
    {
        private StreamOutlet? _markerOutlet;

        public SimpleMarkerEngine(ProcessingBlockSettingsBase settings) : base(settings)
        {
        }

        protected override bool TaskLoopInitialWork()
        {
            // Declares one channel of string type Events with nominal rate 0, which LSL treats as
            // irregular, named by MarkerStreamName.
            var si = new StreamInfo(((SimpleMarkerBlockSettings) Settings).MarkerStreamName, "Events", 1, 0,
                                    channel_format_t.cf_string, "SimpleMarkerHost");
            _markerOutlet = new(si);

            return true;
        }

        public override void PlayTimePropertyChanged(string propertyName, object value)
        {
                // The property name and value are not used, so every change produces the same
                // marker.
                _markerOutlet!.push_sample(new[] { "Marker" }, local_clock());

        }


        protected override void TaskCancelled()
        {
            _markerOutlet = null;
        }
    }
}

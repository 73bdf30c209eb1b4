/*
 * Settings for a one-input buffering block that stores a buffer length and an overlap, both in
 * milliseconds. Validate enforces 0 <= overlap <= length with a positive length, and the engine is
 * then built from this instance.
 */
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CascadeProcessing.Engines.SignalManipulation;
using Zalbezo.Common.DataTypes.Enums;

namespace Zalbezo.CascadeProcessing.Settings.SignalManipulation
{
    public class BufferBlockSettings : ProcessingBlockSettingsBase
    {
        public override string Description
        {
            get { return "Buffers the data and reduces the output rate"; }
        }

        public override bool HasIndicator
        {
            get { return false; }
        }

        public override int MaxPortCount
        {
            get { return 1; }
        }
        public override bool HasOutput
        {
            get { return true; }
        }

        public int BufferOverlapMs { get; set; }
        public int BufferLengthMs { get; set; }

        public override ProcessingBlockBase FromSettings(ICascadeProcessingServices services)
        {
            return new BufferBlockEngine(this);
        }

        public override bool Validate(out string msg)
        {
            // The checks run in this order, so length -5 with overlap 0 reports the overlap error
            // first. An overlap equal to the length passes.
            if (BufferOverlapMs > BufferLengthMs)
            {
                msg = "Overlap can not be larger then the buffer Length. It must be in the range [0,FFT Length].";
                return false;
            }
            if (BufferOverlapMs < 0)
            {
                msg = "Overlap can not be less than zero. It must be in the range [0,FFT Length].";
                return false;
            }
            if (BufferLengthMs <= 0)
            {
                msg = "FFT Length(ms) can not be less than or equal to zero.";
                return false;
            }
            msg = "";
            return true;
        }

        public override void SetDefaults()
        {
            // The defaults give a 1000 ms buffer with no overlap, which passes every check in
            // Validate.
            BufferLengthMs = 1000;
            BufferOverlapMs = 0;
        }
    }
}

/*
 * Settings for a one-input block whose output labels are the input's labels swapped by
 * ProcessingBlockLabels.Transpose. SetInputLabels keeps at most one label set, and OutputLabels
 * derives from it on each read. There are no parameters, so validation always passes.
 */
using System.Collections.Generic;
using System.Linq;
using Zalbezo.CascadeProcessing.Engines.SignalManipulation;

namespace Zalbezo.CascadeProcessing.Settings.SignalManipulation
{
    public class TransposeBlockSettings : ProcessingBlockSettingsBase
    {
        public override string Description
        {
            get { return "Transposes input data."; }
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

        public override ProcessingBlockLabels OutputLabels
        {
            get
            {
                // Null before any input is connected, so downstream blocks see no shape yet.
                if (!InputLabels.Any())
                    return null;

                return ProcessingBlockLabels.Transpose(InputLabels[0]);
            }
        }
        public override bool SetInputLabels(int portNo, ProcessingBlockLabels labels, bool reset = true)
        {
            // There is no selection state to reset, so the reset argument is ignored. Null empties
            // the list, and non-null replaces it with a new ProcessingBlockLabels built from the
            // argument.
            if (MaxPortCount > 0)
            {
                if (labels == null)
                {
                    InputLabels = new List<ProcessingBlockLabels>();
                }
                else
                {
                    InputLabels = new List<ProcessingBlockLabels> { new ProcessingBlockLabels(labels) };
                }
            }
            else
                return false;
            return true;
        }

        public override ProcessingBlockBase FromSettings(Contracts.ICascadeProcessingServices services)
        {
            return new TransposeBlockEngine(this);
        }

        public override void SetDefaults()
        {
        }

        public override bool Validate(out string msg)
        {
            msg = "";
            return true;
        }
    }
}

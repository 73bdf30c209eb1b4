/*
 * Settings for a one-input block that picks a subset of the input's rows (channels) by index.
 * SetInputLabels stores the incoming labels and, unless reset is false, clears SelectedChannels,
 * so a new or removed connection discards the old selection. OutputLabels maps each selected index
 * to the matching input row label and keeps the columns, format and unit. Validate checks the
 * selection only once the input has row labels, and CheckConnectionValidity refuses sources
 * without row labels before deferring to the base.
 */
using System.Collections.Generic;
using System.Linq;
using Zalbezo.CascadeProcessing.Engines.SignalManipulation;
using Zalbezo.CoreUtils.Helpers;

namespace Zalbezo.CascadeProcessing.Settings.SignalManipulation
{
    public class ChannelSelectorBlockSettings : ProcessingBlockSettingsBase
    {
        public override string Description
        {
            get { return "Selects specific channels from an input."; }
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
                // Without input labels there is nothing to index into, so no output shape is
                // reported.
                if (!InputLabels.Any())
                    return null;

                var newRowLabels = new string[SelectedChannels.Count];
                for (int i = 0; i < newRowLabels.Length; i++)
                {
                    // Output order follows SelectedChannels, not input order: selecting [2, 0]
                    // from rows A, B, C gives C, A.
                    newRowLabels[i] = InputLabels[0].RowLabels[SelectedChannels[i]];
                }

                return new ProcessingBlockLabels
                {
                    RowTitle = InputLabels[0].RowTitle,
                    RowLabels = newRowLabels,
                    ColumnTitle = InputLabels[0].ColumnTitle,
                    ColumnLabels = InputLabels[0].ColumnLabels,
                    DataFormat = InputLabels[0].DataFormat,
                    Unit = InputLabels[0].Unit,
                };
            }
        }
        // ReSharper disable once InconsistentNaming
        public List<int> SelectedChannels { get; set; } 

        public override ProcessingBlockBase FromSettings(Contracts.ICascadeProcessingServices services)
        {
            return new ChannelSelectorEngine(this);
        }

        public override bool Validate(out string msg)
        {
            // The selection rules apply only when the input has row labels; with no input
            // connected, an empty selection still validates.
            if (InputLabels.Any() && !CollectionHelper.IsNullOrEmpty(InputLabels[0].RowLabels))
            {
                if (!SelectedChannels.Any())
                {
                    msg = Tag + " Validation error: You have to select at least one channel";
                    return false;
                }
                if (SelectedChannels.Any(channel => channel < 0))
                {
                    msg = Tag + " Validation error: Selected channel index can not be less than zero";
                    return false;
                }
            }

            msg = "";
            
            return true;
        }
        public override void SetDefaults()
        {
            SelectedChannels = new List<int> { 0 };
        }

        public override bool SetInputLabels(int portNo, ProcessingBlockLabels labels, bool reset = true)
        {
            if (MaxPortCount > 0)
            {
                // A null label set means the input was disconnected, so the selection is always
                // cleared, whatever reset was passed.
                if (labels == null)
                {
                    InputLabels = new List<ProcessingBlockLabels>();
                    reset = true;
                }
                else
                {
                    // There is only one port, so the list is replaced outright instead of being
                    // indexed by portNo.
                    InputLabels = new List<ProcessingBlockLabels> { new ProcessingBlockLabels(labels) };
                }
                if (reset)
                    SelectedChannels = new List<int>();
            }
            else
                return false;
            return true;
        }

        public override CascadeConnectionError CheckConnectionValidity(ProcessingBlockSettingsBase fromBlock)
        {
            // A source with null labels or no row labels has no channels to choose from, so the
            // connection is refused before the base checks run.
            if ((fromBlock.OutputLabels == null) || CollectionHelper.IsNullOrEmpty(fromBlock.OutputLabels.RowLabels))
            {
                return new CascadeConnectionError
                {
                    AnyError = true,
                    Message = "This connection is not valid - incoming block is not ready for connection"
                };
            }
            return base.CheckConnectionValidity(fromBlock);
        }
    }
}

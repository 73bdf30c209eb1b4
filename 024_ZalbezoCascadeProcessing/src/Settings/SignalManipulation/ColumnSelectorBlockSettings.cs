/*
 * Settings for a one-input block that picks a subset of the input's columns by index, mirroring
 * the channel selector on the other axis. SetInputLabels keeps the single input's labels and,
 * unless reset is false, empties SelectedColumns, so reconnecting drops the previous choice.
 * OutputLabels turns each selected index into the matching input column label while rows, format
 * and unit pass through. CheckConnectionValidity refuses sources that expose no column labels.
 */
using System.Collections.Generic;
using System.Linq;
using Zalbezo.CascadeProcessing.Engines.SignalManipulation;
using Zalbezo.CoreUtils.Helpers;

namespace Zalbezo.CascadeProcessing.Settings.SignalManipulation
{
    public class ColumnSelectorBlockSettings : ProcessingBlockSettingsBase
    {
        public override string Description
        {
            get { return "Selects specific columns from an input."; }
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
        public override ProcessingBlockBase FromSettings(Contracts.ICascadeProcessingServices services)
        {
            return new ColumnSelectorEngine(this);
        }
        public override void SetDefaults()
        {
            // Both this and the constructor start with an empty selection, so Validate fails as
            // soon as an input with column labels is connected, until at least one column is
            // chosen.
            SelectedColumns = new List<int>();
        }

        public override bool Validate(out string msg)
        {
            // Without connected column labels, the selection is not checked at all.
            if (InputLabels.Any() && !CollectionHelper.IsNullOrEmpty(InputLabels[0].ColumnLabels))
            {
                if (!SelectedColumns.Any())
                {
                    msg = Tag + " Validation error: You have to select at least one column";
                    return false;
                }
                if (SelectedColumns.Any(channel => channel < 0))
                {
                    msg = Tag + " Validation error: Selected channel index can not be less than zero";
                    return false;
                }
            }

            msg = "";
            return true;
        }
        /// <summary>
        /// SelectedColumns is non-null right after construction, so OutputLabels and Validate can
        /// read Count and Any before SetDefaults runs.
        /// </summary>
        public ColumnSelectorBlockSettings()
        {
            SelectedColumns = new List<int>();
        }

        // ReSharper disable once InconsistentNaming
        public List<int> SelectedColumns { get; set; }

        public override ProcessingBlockLabels OutputLabels
        {
            get
            {
                if (!InputLabels.Any())
                    return null;

                var newColLabels = new string[SelectedColumns.Count];
                for (int i = 0; i < newColLabels.Length; i++)
                {
                    // Columns appear in selection order and duplicates are kept: selecting [1, 1]
                    // from columns X, Y yields Y, Y.
                    newColLabels[i] = InputLabels[0].ColumnLabels[SelectedColumns[i]];
                }

                return new ProcessingBlockLabels
                {
                    RowTitle = InputLabels[0].RowTitle,
                    RowLabels = InputLabels[0].RowLabels,
                    ColumnTitle = InputLabels[0].ColumnTitle,
                    ColumnLabels = newColLabels,
                    DataFormat = InputLabels[0].DataFormat,
                    Unit = InputLabels[0].Unit,
                };
            }
        }
        public override bool SetInputLabels(int portNo, ProcessingBlockLabels labels, bool reset = true)
        {
            if (MaxPortCount > 0)
            {
                // A disconnect always clears the selection, overriding the reset argument.
                if (labels == null)
                {
                    InputLabels = new List<ProcessingBlockLabels>();
                    reset = true;
                }
                else
                {
                    InputLabels = new List<ProcessingBlockLabels> { new ProcessingBlockLabels(labels) };
                }
                if (reset)
                    SelectedColumns = new List<int>();
            }
            else
                return false;
            return true;
        }

        public override CascadeConnectionError CheckConnectionValidity(ProcessingBlockSettingsBase fromBlock)
        {
            // Column labels are required here because the selection indexes into them.
            if ((fromBlock.OutputLabels == null) || CollectionHelper.IsNullOrEmpty(fromBlock.OutputLabels.ColumnLabels))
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

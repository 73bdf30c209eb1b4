/*
 * Configures a row-sum block with at most one input port and no settings of its own; Validate
 * always passes and FromSettings builds a RowSumEngine. Its output labels come from the first
 * input: one row labelled with the input's row title plus " Sum", the block's Tag as row title,
 * and the input's column title, column labels and unit copied over. Without input labels the
 * output labels are null.
 */
using System.Linq;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CascadeProcessing.Engines.MathOperations;

namespace Zalbezo.CascadeProcessing.Settings.MathOperations
{
    public class RowSumBlockSettings:ProcessingBlockSettingsBase
    {
        public override string Description => "Computes the sum of rows";
        public override bool HasIndicator => false;
        public override int MaxPortCount => 1;

        public override bool HasOutput => true;

        public override ProcessingBlockBase FromSettings(ICascadeProcessingServices services)
        {
            return new RowSumEngine(this);
        }

        public override void SetDefaults()
        {
            
        }

        public override bool Validate(out string msg)
        {
            msg = "";
            return true;
        }

        public override ProcessingBlockLabels OutputLabels
        {
            get
            {
                if (!InputLabels.Any())
                    return null;

                return new ProcessingBlockLabels
                {
                    RowTitle = Tag,
                    RowLabels = new[] {InputLabels[0].RowTitle + " Sum"},

                    ColumnTitle = InputLabels[0].ColumnTitle,
                    ColumnLabels = InputLabels[0].ColumnLabels,
                    Unit = InputLabels[0].Unit
                };
            }
        }

        /// <summary>
        /// Always reports success, whatever the base call returns.
        /// </summary>
        public override bool SetInputLabels(int portNo, ProcessingBlockLabels labels, bool reset = true)
        {
            base.SetInputLabels(portNo, labels, reset);
            return true;
        }
    }
}

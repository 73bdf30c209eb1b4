/*
 * Settings for a one-input column-sum block that builds a ColSumEngine from itself. OutputLabels
 * derives the output shape from the first input: the rows and row title pass through unchanged,
 * and all columns collapse into a single column labelled with the input's column title plus '
 * Sum'.
 */
using System.Linq;
using Zalbezo.CascadeProcessing.Engines.MathOperations;

namespace Zalbezo.CascadeProcessing.Settings.MathOperations
{
    public class ColSumBlockSettings : ProcessingBlockSettingsBase
    {
        public override string Description
        {
            get { return "Computes the sum of columns"; }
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
            return new ColSumEngine(this);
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
                // With no connected input there is no shape to report, so null is returned.
                if (!InputLabels.Any())
                    return null;

                ProcessingBlockLabels procPackageInfo = new ProcessingBlockLabels();
                procPackageInfo.RowTitle = InputLabels[0].RowTitle;
                procPackageInfo.RowLabels = InputLabels[0].RowLabels;
                procPackageInfo.ColumnTitle = Tag;
                // For example, an input whose column title is 'Freq' yields one column labelled
                // 'Freq Sum'.
                procPackageInfo.ColumnLabels = new[] { InputLabels[0].ColumnTitle + " Sum" };
                procPackageInfo.Unit = InputLabels[0].Unit;

                return procPackageInfo;
            }
        }
        /// <summary>
        /// Delegates storage to the base and always reports success, whatever the base returned.
        /// </summary>
        public override bool SetInputLabels(int portNo, ProcessingBlockLabels labels, bool reset = true)
        {
            base.SetInputLabels(portNo, labels, reset);
            return true;
        }
   
    }
}

/*
 * Settings for one-input blocks that pick individual row/column cells out of a 2-D input and emit
 * each picked cell as its own scalar channel. The general selector keeps the input's labels and a
 * list of OutputSelections, each holding a row index and a column index with their labels, and
 * OutputLabels names each output row 'row-column'. The paged-data converter subclass reuses this
 * but fills OutputSelections itself with every cell of a paged input, in row-major order.
 * Reconnecting, or a reset, clears the selection list before any rebuild.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zalbezo.CascadeProcessing.Engines.SignalManipulation;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.Common.DataTypes.Enums;

namespace Zalbezo.CascadeProcessing.Settings.SignalManipulation
{
    public class PagedData2ChanneledDataConverterBlockSettings : GeneralizedMatrixElementSelectorBlockSettings
    {
        public override string Description
        {
            get { return "Converts Paged Data to Regular Channeled Data."; }
        }

        public override bool SetInputLabels(int portNo, ProcessingBlockLabels labels, bool reset = true)
        {
            // The base call stores the labels and clears OutputSelections first, so the list built
            // below replaces any earlier selection.
            base.SetInputLabels(portNo, labels, reset);

            // A disconnect leaves the base's emptied state in place.
            if (labels == null)
                return true;

            // Only paged input, where each element is a channel, can be converted; any other
            // format throws rather than returning false.
            if (labels.DataFormat != BlockOutputDataFormat.EachElementIsAChannel)
                throw new Exception("Input data must be paged based");

            var colCount = labels.ColumnLabels.Length;
            var rowCount = labels.RowLabels.Length;

            // Row-major order: a 2-row, 3-column input gives selections (0,0), (0,1), (0,2),
            // (1,0), (1,1), (1,2), six channels in all.
            OutputSelections = new List<GeneralizedMatrixElementSelectorOutputSelection>(colCount * rowCount);

            for (int i = 0; i < rowCount; i++)
            {
                for (int j = 0; j < colCount; j++)
                {
                    OutputSelections.Add(new GeneralizedMatrixElementSelectorOutputSelection
                    {
                        ColumnIndex = j,
                        RowIndex = i,
                        ColumnLabel = labels.ColumnLabels[j],
                        RowLabel = labels.RowLabels[i],
                    });
                }
            }

            return true;
        }
    }

    public class GeneralizedMatrixElementSelectorBlockSettings : ProcessingBlockSettingsBase
    {
        public override string Description
        {
            get { return "Selects specific row/col elements from the output of a block."; }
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
                // No selections means no output, even when an input is connected.
                if (CollectionHelper.IsNullOrEmpty(OutputSelections))
                    return null;

                var selCount = OutputSelections.Count;

                var newRowLabels = new string[selCount];
                for (int i = 0; i < selCount; i++)
                {
                    // Each output channel is named row label, dash, column label; for example, row
                    // 'Ch1' and column '10Hz' give 'Ch1-10Hz'.
                    newRowLabels[i] = OutputSelections[i].RowLabel + "-" + OutputSelections[i].ColumnLabel;
                }

                // Row title and unit are read from InputLabels[0], so an input must be connected
                // whenever selections exist. The output is always marked scalar and has no
                // columns.
                return new ProcessingBlockLabels
                {
                    RowTitle = InputLabels[0].Title,
                    RowLabels = newRowLabels,
                    DataFormat = BlockOutputDataFormat.Scalar,
                    Unit = InputLabels[0].Unit,
                };
            }
        }

        public override ProcessingBlockBase FromSettings(Contracts.ICascadeProcessingServices services)
        {
            return new GeneralizedMatrixElementSelectorEngine(this);
        }

        public override bool Validate(out string msg)
        {
            msg = "";
            return true;
        }
        public override void SetDefaults()
        {
            OutputSelections = new List<GeneralizedMatrixElementSelectorOutputSelection>();
        }

        /// <summary>
        /// A null label set means disconnection and always clears the selection, whatever reset was
        /// passed.
        /// </summary>
        public override bool SetInputLabels(int portNo, ProcessingBlockLabels labels, bool reset = true)
        {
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
                OutputSelections = new List<GeneralizedMatrixElementSelectorOutputSelection>();
            return true;
        }

        public override CascadeConnectionError CheckConnectionValidity(ProcessingBlockSettingsBase fromBlock)
        {
            bool anyError = false;
            string errMessage = "";
            ProcessingBlockLabels inputLabels = fromBlock.OutputLabels;
            // The source must already report labels with both rows and columns, since selections
            // index into both; the base check is not consulted.
            if (inputLabels == null)
            {
                anyError = true;
                errMessage = "This connection is not valid - incoming block is not ready for connection";
            }
            else if ((inputLabels.RowLabels == null) || (inputLabels.ColumnLabels == null))
            {
                anyError = true;
                errMessage = "This connection is not valid - source block must have both rows and columns";
            }
            return new CascadeConnectionError
            {
                AnyError = anyError,
                Message = errMessage
            };
        }

        // ReSharper disable once InconsistentNaming
        public List<GeneralizedMatrixElementSelectorOutputSelection> OutputSelections { get; set; }

    }

    /// <summary>
    /// Describes one picked cell: the indices locate it in the input, and the labels name it in the
    /// output.
    /// </summary>
    public class GeneralizedMatrixElementSelectorOutputSelection
    {
        public int RowIndex { get; set; }
        public string RowLabel { get; set; }

        public int ColumnIndex { get; set; }
        public string ColumnLabel { get; set; }
    }
}

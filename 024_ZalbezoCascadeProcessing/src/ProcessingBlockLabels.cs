using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.Common.DataTypes.Enums;

namespace Zalbezo.CascadeProcessing
{
    /// <summary>
    /// stores identity labels for vectors and matrices
    /// exchanged between blocks.
    /// </summary>
    public class ProcessingBlockLabels
    {
        /// <summary>
        /// Title for the entire block's output. 
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Title for the rows of the output. ie: Channels.
        /// </summary>
        public string RowTitle { get; set; }

        /// <summary>
        /// Title for the columns of the output. ie: Bands.
        /// </summary>
        public string ColumnTitle { get; set; }

        /// <summary>
        /// Label for each row of the output. ie: Channel #1.
        /// </summary>
        public string[] RowLabels { get; set; }

        /// <summary>
        /// Label for each column of the output. ie: 0.5 - 4 Hz.
        /// </summary>
        public string[] ColumnLabels { get; set; }

        /// <summary>
        /// Measurement Unit of the output.
        /// </summary>
        public MeasurementUnit Unit { get; set; }

        /// <summary>
        /// Returns true if any column label exists. 
        /// </summary>
        public bool AnyColumn => !ColumnLabels.IsNullOrEmpty();

        public BlockOutputDataFormat DataFormat { get; set; }

        /// <summary>
        /// Constructs an empty ProcessingBlockLables object
        /// </summary>
        public ProcessingBlockLabels() { }

        /// <summary>
        /// Construct equal copy of given.
        /// </summary>
        /// <param name="labels"></param>
        public ProcessingBlockLabels(ProcessingBlockLabels labels)
        {
            Title = labels.Title;
            RowTitle = labels.RowTitle;
            ColumnTitle = labels.ColumnTitle;
            // The copy owns new label arrays, so editing them never changes the source object's
            // labels.
            RowLabels = labels.RowLabels.DeepCopy();
            ColumnLabels = labels.ColumnLabels.DeepCopy();
            DataFormat = labels.DataFormat;
            Unit = labels.Unit;
        }

        /// <summary>
        /// Throws if RowLabels is null.
        /// </summary>
        public List<string> GetRowLabelsAsChannelList()
        {
            return RowLabels.ToList();
        }

        /// <summary>
        /// Converts the rows and columns of a page format labels object
        /// to rows of a row channel format. 
        /// </summary>
        /// <param name="inpLabels"></param>
        /// <returns></returns>
        public static ProcessingBlockLabels ConvertFromPage2RowChannel(ProcessingBlockLabels inpLabels)
        {
            // Any format other than RowChannelSamples is accepted as page format here.
            if (inpLabels.DataFormat == BlockOutputDataFormat.EachRowIsAChannel)
                throw new InvalidEnumArgumentException("InputLabels is not in Page format");

            // Row labels are not checked; a null RowLabels fails on the length read below.
            if (inpLabels.ColumnLabels == null)
                throw new InvalidEnumArgumentException("InputLabels has no Column labels.");

            var rows = inpLabels.RowLabels.Length;
            var cols = inpLabels.ColumnLabels.Length;
            // Each row and column pair becomes one channel, e.g. 3 rows and 4 columns give 12
            // labels.
            var labels = new string[rows * cols];
            int i = 0;
            for (int r = 0; r < rows; r++)
            {
                for (int c = 0; c < cols; c++)
                {
                    // Labels run row-major: all columns of row 0 first, as in "Ch1-Delta",
                    // "Ch1-Theta", then "Ch2-Delta".
                    labels[i] = inpLabels.RowLabels[r] + "-" + inpLabels.ColumnLabels[c];
                    i++;
                }
            }

            // ColumnLabels is left null, so AnyColumn is false on the result.
            return new ProcessingBlockLabels
            {
                DataFormat = BlockOutputDataFormat.EachRowIsAChannel,
                RowTitle = inpLabels.RowTitle + "-" + inpLabels.ColumnTitle,
                RowLabels = labels,
                ColumnTitle = "Single Sample", // since its an a row channel format->its 1 sample. 
                Unit = inpLabels.Unit,
            };
        }

        /// <summary>
        /// Swaps rows and columns, keeping the data format and unit unchanged.
        /// </summary>
        public static ProcessingBlockLabels Transpose(ProcessingBlockLabels inpLabels)
        {
            return new ProcessingBlockLabels
            {
                RowTitle = inpLabels.ColumnTitle,
                RowLabels = inpLabels.ColumnLabels.DeepCopy(),
                ColumnTitle = inpLabels.RowTitle,
                ColumnLabels = inpLabels.RowLabels.DeepCopy(),
                DataFormat = inpLabels.DataFormat,
                Unit = inpLabels.Unit,
            };
        }
    }
}

/*
 * Settings for a block with up to seven input ports that optionally normalizes and weights
 * channels before combining them. InputLabels is a list indexed by port number and may hold nulls
 * for unconnected ports: SetInputLabels grows it with null padding and nulls a slot on disconnect,
 * GetInputLabels reads it back, and OutputLabels skips the nulls. The output shape depends on
 * Scheme, either concatenating every input's rows or collapsing to one row named OutputTitle.
 * Connection checks require row labels and reject paged data.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CascadeProcessing.Engines;
using Zalbezo.CascadeProcessing.Engines.SignalManipulation;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.Common.Features;

namespace Zalbezo.CascadeProcessing.Settings.SignalManipulation
{
    public class CombinerBlockSettings : ProcessingBlockSettingsBase
    {
        private const int Maxcombine = 7;
        public override string Description
        {
            get
            {
                return
                    "Using this block, you can:\n" +
                    "- Normalize Each channel to [a,b] range,\n" +
                    "- Then scale individual channels with a weighting factor,\n" +
                    "- Output (1) the resulting channels, (2) the mean of the resulting channels, or (3) the sum of the resulting channels.'\n" +
                    "Normalization Details:\n" +
                    "----------------------\n" +
                    "If you enable normalization, this block calculates the mean and standard deviation of all the channels using the specified buffer length.\n" +
                    "Then, normalizes each channel accordingly. The following mapping is used for the normalization:\n" +
                    "The values at one standard deviation below the mean of the channel (i.e. mean-std) are mapped to 'Normalize Min' value.\n" +
                    "Likewise, values at one standard deviation above the mean (i.e. mean+std) are mapped to 'Normalize Max' value.\n";
            }
        }

        public override bool HasIndicator
        {
            get { return false; }
        }
        public override int MaxPortCount
        {
            get { return Maxcombine; }
        }
        public override bool HasOutput
        {
            get { return true; }
        }


        public override ProcessingBlockLabels OutputLabels
        {
            get
            {
                if (!InputLabels.Any())
                    return null;

                // Unconnected ports leave null slots in InputLabels, so they are filtered out
                // here; if every slot is null there is still no output.
                ProcessingBlockLabels[] inputLabels = InputLabels.Where(x => x != null).ToArray();

                if (!inputLabels.Any())
                    return null;

                string[] newRowLabels;
                string newColTitle;
                string[] newColLabels;

                // Output-all stacks the row labels of every connected input in port order: inputs
                // with rows [A, B] and [C] give A, B, C.
                if (Scheme == CombineScheme.OutputAllChannels)
                {
                    newRowLabels = new string[inputLabels.Sum(t => t.RowLabels.Length)];
                    int i = 0;
                    foreach (var lab in inputLabels)
                    {
                        foreach (var label in lab.RowLabels)
                        {
                            newRowLabels[i] = label;
                            i++;
                        }
                    }
                }
                else
                {
                    // Any other scheme yields a single output row labelled with OutputTitle.
                    newRowLabels = new[] { OutputTitle };
                }

                newColTitle = null;
                newColLabels = null;
                // Column title and labels carry over only when exactly one input is connected;
                // with two or more inputs both stay null.
                if (inputLabels.Length == 1)
                {
                    newColTitle = inputLabels[0].ColumnTitle;
                    newColLabels = inputLabels[0].ColumnLabels;
                }

                // DataFormat and Unit are not set here, so they keep the defaults of
                // ProcessingBlockLabels.
                return new ProcessingBlockLabels
                {
                    RowTitle = OutputTitle,
                    RowLabels = newRowLabels,
                    ColumnTitle = newColTitle,
                    ColumnLabels = newColLabels
                };
            }
        }

        [Description("Enable/Disable Normalization")]
        public bool Normalize { get; set; }
        [Description("The length of the buffer to calculate mean and standrd deviation of the channels, in milliseconds")]
        public int NormalizationBufferLengthms { get; set; }
        [Description("The value to map the mean+std")]
        public double NormalizeMax { get; set; }
        [Description("The value to map the mean-std")]
        public double NormalizeMin { get; set; }
        [Description("If set to true, a common std and mean is used for all channels.")]
        public bool CommonRange { get; set; }
        [Description("Combine Scheme")]
        public CombineScheme Scheme { get; set; }
        [Description("The multiplication weights of the channels. Each channel is multiplied by its corresponding weight before combining.")]
        public List<double> Weights { get; set; }
        [Description("Output Title")]
        public string OutputTitle { get; set; }

        /// <summary>
        /// InputLabels must exist up front because the per-port setter below indexes into it and
        /// pads it instead of replacing it.
        /// </summary>
        public CombinerBlockSettings()
        {
            InputLabels = new List<ProcessingBlockLabels>();
        }
        public override ProcessingBlockBase FromSettings(ICascadeProcessingServices services)
        {
            // The engine receives a statistics engine created by the services alongside these
            // settings; the description ties this to the mean and standard deviation used for
            // normalization.
            return new CombinerEngine(this, services.CreateStatisticsEngine());
        }
        public override bool Validate(out string msg)
        {

            // The normalization checks set a message and return false.
            if (Normalize)
            {
                // The limit is exclusive: exactly 10 ms is rejected and 11 ms passes. The buffer
                // length and the range are checked only when normalization is enabled.
                if (NormalizationBufferLengthms <= 10)
                {
                    msg =
                        "Normalize buffer length can not be less than 10 milliseconds.\nPlease set it to a reasonable value that is larger than the expected chunk length.";
                    return (false);
                }

                // Equal bounds fail too, for example min 1 and max 1.
                if (NormalizeMax <= NormalizeMin)
                {
                    msg = "Normalize max can not be less than Normalize min.";
                    return (false);
                }
            }
            msg = "";
            return (true);
        }

        public override void SetDefaults()
        {
            // Normalization starts disabled, so the defaults validate without setting the buffer
            // length or the range.
            Normalize = false;
            Scheme = CombineScheme.OutputAllChannels;
            OutputTitle = "Title";
        }

        public override CascadeConnectionError CheckConnectionValidity(ProcessingBlockSettingsBase fromBlock)
        {

            var inputLabels = fromBlock.OutputLabels;
            // Paged data, where each element is its own channel, is refused before the row-label
            // check.
            if ((inputLabels != null) && (inputLabels.DataFormat == BlockOutputDataFormat.EachElementIsAChannel))
            {
                return new CascadeConnectionError
                {
                    AnyError = true,
                    Message =
                        "This block does not support page formatted data at this time. Please select the desired elements by using a Matrix element selector."
                };
            }
            // The null-conditional access treats a source with no output labels the same as one
            // without row labels.
            if (inputLabels?.RowLabels == null)
            {
                return new CascadeConnectionError
                {
                    AnyError = true,
                    Message = "This connection is not valid - source block must have row labels."
                };
            }
            return new CascadeConnectionError
            {
                AnyError = false
            };
        }
        public override bool SetInputLabels(int portNo, ProcessingBlockLabels labels, bool reset = true)
        {
            if (MaxPortCount <= 0)
                return false;
            // Ports are numbered from zero up to CurrPortCount minus one; anything outside that
            // range throws instead of returning false.
            if (portNo >= CurrPortCount || portNo < 0)
                throw new InvalidOperationException();
            if (labels == null)
            {
                // Disconnecting a port that was never filled does nothing, because the list is
                // only as long as the highest port ever set.
                if (InputLabels.Count > portNo)
                    InputLabels[portNo] = null;
            }
            else
            {
                // Pads with nulls so the list index matches the port number; setting port 3 on an
                // empty list adds four slots and then fills the last one.
                while (InputLabels.Count - 1 < portNo)
                    InputLabels.Add(null);
                InputLabels[portNo] = new ProcessingBlockLabels(labels);
            }
            return true;
        }

        public override ProcessingBlockLabels GetInputLabels(int portNo)
        {
            if (CurrPortCount <= 0 || portNo >= CurrPortCount || portNo < 0)
                throw new InvalidOperationException();
            // A valid port beyond the list's end has no labels yet and reads as null.
            if (InputLabels.Count > portNo)
                return InputLabels[portNo];
            return null;
        }
    }
}

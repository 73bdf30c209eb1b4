using System;
using System.Linq;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CascadeProcessing.Engines.SignalProcessing;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.CoreUtils.Helpers;

namespace Zalbezo.CascadeProcessing.Settings.SignalProcessing
{
    /// <summary>
    /// Settings block for calculating the frequency spectrum of a time series data.
    /// The amplitude output of this block could be used with the <see cref="Zalbezo.CascadeProcessing.Settings.SignalProcessing.CorrelationSpectralVariableSettings"/> block.
    /// The I and Q outputs could be used with <see cref="Zalbezo.CascadeProcessing.Settings.SignalProcessing.AmplitudeSpectralVariableSettings"/>
    /// </summary>
    public class SpectrumBlockBaseSettings : ProcessingBlockSettingsBase
    {
        /// <exclude />
        public override string Description => "Calculates the spectrum of an input time domain data.";

        /// <exclude />
        public override bool HasIndicator => false;

        /// <exclude />
        public override int MaxPortCount => 1;

        /// <exclude />
        public override bool HasOutput => true;

        /// <summary>
        /// Must be greater than zero, as Validate requires.
        /// </summary>
        public double Scaling { get; set; }

        /// <summary>
        /// Window length in milliseconds; CalcFFTLength turns it into a number of samples.
        /// </summary>
        public int FFTLengthMs { get; set; }

        /// <exclude />
        public override ProcessingBlockLabels OutputLabels
        {
            get
            {
                if (InputLabels.Any())
                {
                    var firstLabels = InputLabels[0].RowLabels;
                    var chCount = InputLabels[0].RowLabels.Length;
                    // The first half holds the channel labels and the second half holds the same
                    // labels with " Phase" added: ["C3","C4"] becomes ["C3","C4","C3 Phase","C4
                    // Phase"]. The spectral variable blocks depend on this layout.
                    var newLabels = new string[2 * chCount];
                    for (var i = 0; i < chCount; i++)
                        newLabels[i] = firstLabels[i];

                    for (var i = 0; i < chCount; i++)
                        newLabels[i + chCount] = firstLabels[i] + " Phase";

                    return new ProcessingBlockLabels
                    {
                        DataFormat = BlockOutputDataFormat.EachElementIsAChannel,
                        RowTitle = InputLabels[0].RowTitle,
                        RowLabels = newLabels,
                        ColumnTitle = "Frequency Bins"
                    };
                }
                // No output is described until an input has been set.
                return null;
            }
        }

        /// <exclude />
        public override ProcessingBlockBase FromSettings(ICascadeProcessingServices services)
            => new PowerSpectrumEngineBase(this, services.CreateFFT());

        /// <exclude />
        public override bool Validate(out string msg)
        {
            if (FFTLengthMs <= 0)
            {
                msg = "FFT Length(ms) can not be less than or equal to zero.";
                return false;
            }

            // Zero or negative scaling is rejected.
            if (Scaling <= 0)
            {
                msg = "Scaling can not be less than or equal to zero.";
                return false;
            }

            msg = "";
            return true;
        }

        /// <summary>
        /// FFT Length is recalced if the input block had changed the sampling rate.
        /// </summary>
        /// <param name="samplingRate">The sampling rate of the input data.</param>
        public int CalcFFTLength(double samplingRate)
            => MathHelpers.RoundToNextPowerof2((int)Math.Round(samplingRate * FFTLengthMs / 1000));


        /// <exclude />
        public override void SetDefaults()
        {
            // The default window is one second of data with no extra scaling.
            FFTLengthMs = 1000;
            Scaling = 1;
        }
    }
}

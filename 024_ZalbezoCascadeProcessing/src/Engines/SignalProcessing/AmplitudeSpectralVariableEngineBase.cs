/*
 * Base for blocks that reduce either raw time-domain rows or a power spectrum to a spectral
 * variable, through a PowerBasedSpectralVariableCalculator that subclasses must assign.
 * GenerateMetaData gives the calculator its sampling rate and FFT size. These come from the
 * upstream SpectrumMetaData or, in time-domain mode, from the input rate with an FFT size of 0.
 * ProcessData relies on that setup. It hands the calculator the chosen data and converts the
 * jagged result back to a matrix.
 */
using System;
using System.Collections.Generic;
using Zalbezo.CascadeProcessing.Settings.SignalProcessing;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.SignalProcessing;
using Zalbezo.Common.DataTypes.Eeg;
using Accord.Math;

namespace Zalbezo.CascadeProcessing.Engines.SignalProcessing
{
    public abstract class AmplitudeSpectralVariableEngineBase : ProcessingBlockBase
    {
        protected PowerBasedSpectralVariableCalculator AmpSpectralVariableCalculator;
        private SpectrumMetaData _spectrumInfo;

        protected AmplitudeSpectralVariableEngineBase(ProcessingBlockSettingsBase settings)
            : base(settings)
        {}

        protected double[,] ProcessData(double[,] data, List<int> timeDomainRows)
        {            
            AmplitudeSpectralVariableSettings settings = (AmplitudeSpectralVariableSettings)Settings;

            double[,] powerSpectrum;
            IReadOnlyList<double[]> timeDomainData;
            if (settings.UseTimeDomainData)
            {
                powerSpectrum = null;
                timeDomainData = data.GetRowsAsList(timeDomainRows);
            }
            else
            {
                timeDomainData = null;
                int nRows = data.GetLength(0);
                // The input stacks power rows above phase rows, so only the top half is kept. 8
                // rows give 4 power channels, and 9 rows also give 4 because of integer division.
                // The phase half lands in the unused out value.
                int freqChannels = nRows/2;
                powerSpectrum = data.SplitVertical(freqChannels, out double[,] dummy);
            }            

            var options = new PowerBasedSpectralVariableCalculationOptions()
            {
                UseTimeDomainDataForPowerCalculation = settings.UseTimeDomainData,
                VariableType = settings.VariableType,
                TimeDomainData =  timeDomainData,
                PowerSpectrum = powerSpectrum?.ToJagged()
            };
            

            double[][] ampVarAsJagged = AmpSpectralVariableCalculator.Calculate(options);
            return ampVarAsJagged.ToMatrix();
        }

        protected override MetaDataEventArgs GenerateMetaData()
        {
            if (((AmplitudeSpectralVariableSettings)Settings).UseTimeDomainData)
                AmpSpectralVariableCalculator.SetSpectrumInfo(InputMetaData[0].ProcMetaData.DataRate, 0);
            else
            {
                // Spectrum mode needs the upstream block's SpectrumMetaData for the time-domain
                // rate and Nfft. Any other metadata stops the block with an exception.
                if (InputMetaData[0].ProcMetaData.MetaData is SpectrumMetaData)
                {
                    _spectrumInfo = (SpectrumMetaData) InputMetaData[0].ProcMetaData.MetaData;                    
                    AmpSpectralVariableCalculator.SetSpectrumInfo(_spectrumInfo.TimeDomainSamplingRate, _spectrumInfo.Nfft);
                }
                else
                {
                    throw new Exception("I need FFT data to process.");
                }

            }

            // One result is produced per input frame, so the output rate equals the input rate.
            return new MetaDataEventArgs()
            {
                ProcMetaData = new BlockMetaData()
                {
                    DataRate = InputMetaData[0].ProcMetaData.DataRate,                    
                }
            };
        }
    }   
}

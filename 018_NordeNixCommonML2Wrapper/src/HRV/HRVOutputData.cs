/*
 * Decodes two read-only result records from the HRV output: spectral statistics and evenly sampled
 * time series. Each record first reads a single float step, then a fixed sequence of float vectors
 * and scalars. After that it builds its axis array from the step, because the axis itself is not
 * in the stream. The field order in each Deserialize must match the writer exactly, since nothing
 * in the stream marks where one field ends and the next begins.
 */
using System;
using System.IO;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Interfaces;

namespace NordeNix.Common.ML2Wrapper.HRV
{
    public sealed class HrvFreqStats : IExternalSerializable
    {
        public double[] PSD { get; set; }                              // Power Spectral Density
        public double[] FrequencyAxis_Hz { get; set; }                 // Frequency bins in Hz
        public double[] PeakFreqs_Hz_ULF_VLF_LF_HF { get; set; }       // Peaks in the band frequencies
        public double[] RelativePctPower_ULF_VLF_LF_HF { get; set; }   // Relative percentage power in each band
        public double[] AbsoluteBandPowers_ULF_VLF_LF_HF { get; set; } // Absolute power
        public double LF_HF_Ratio { get; set; }                        // HF is parasympathetic, LF is sympathetic and parasympathetic

        public void Serialize(BinaryWriter writer)
        {
            throw new System.NotSupportedException();
        }

        public void Deserialize(BinaryReader reader)
        {
            // Spacing between frequency bins; it is not kept as a property and is used only to
            // build FrequencyAxis_Hz below.
            var fdelt = reader.ReadSingle();
            
            PSD = ArrayHelpers.GetVectorStoredAsFloatArrFromBinaryReader(reader);
            PeakFreqs_Hz_ULF_VLF_LF_HF = ArrayHelpers.GetVectorStoredAsFloatArrFromBinaryReader(reader);
            RelativePctPower_ULF_VLF_LF_HF = ArrayHelpers.GetVectorStoredAsFloatArrFromBinaryReader(reader);
            AbsoluteBandPowers_ULF_VLF_LF_HF = ArrayHelpers.GetVectorStoredAsFloatArrFromBinaryReader(reader);
            LF_HF_Ratio = reader.ReadSingle();

            // The axis has one entry per PSD bin, so it is exactly as long as the spectrum; for
            // example, fdelt 0.01 and 4 bins give 0, 0.01, 0.02, 0.03.
            var n = PSD.Length;
            
            FrequencyAxis_Hz = new double[n];
            
            for (var i = 0; i < n; i++)
            {
                FrequencyAxis_Hz[i] = fdelt * i;
            }
        }
    }



    public sealed class HrvTimeStats : IExternalSerializable
    {
        public double[] TimeEven_s { get; set; }
        public double[] Intensity_uV_even { get; set; }
        public double[] HeartRate_bpm_even { get; set; }
        public double[] ULF_HeartRate_even { get; set; }
        public double[] VLF_HeartRate_even { get; set; }
        public double[] LF_HeartRate_even { get; set; }
        public double[] HF_HeartRate_even { get; set; }
        public double SDNN_ms { get; set; }
        public double RMSSD_ms { get; set; }
        
        public void Serialize(BinaryWriter writer)
        {
            throw new System.NotSupportedException();
        }

        public void Deserialize(BinaryReader reader)
        {
            // Step of the even time series, used only to build TimeEven_s below.
            var deltaT = reader.ReadSingle();
            
            Intensity_uV_even = ArrayHelpers.GetVectorStoredAsFloatArrFromBinaryReader(reader);
            HeartRate_bpm_even = ArrayHelpers.GetVectorStoredAsFloatArrFromBinaryReader(reader);
            ULF_HeartRate_even = ArrayHelpers.GetVectorStoredAsFloatArrFromBinaryReader(reader);
            VLF_HeartRate_even = ArrayHelpers.GetVectorStoredAsFloatArrFromBinaryReader(reader);
            LF_HeartRate_even = ArrayHelpers.GetVectorStoredAsFloatArrFromBinaryReader(reader);
            HF_HeartRate_even = ArrayHelpers.GetVectorStoredAsFloatArrFromBinaryReader(reader);
            // The two scalars follow all six vectors and are each read as single floats.
            SDNN_ms = reader.ReadSingle();
            RMSSD_ms = reader.ReadSingle();
            
            // The length of TimeEven_s follows the intensity series alone; for example, deltaT
            // 0.25 and 3 samples give 0, 0.25, 0.5.
            var n = Intensity_uV_even.Length;
            TimeEven_s = new double[n];
            
            for (var i = 0; i < n; i++)
            {
                TimeEven_s[i] = deltaT * i;
            }
        }
    }
}

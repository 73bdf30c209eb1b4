/*
 * Builds a linear montage, where each output channel is a weighted sum of input channels, and
 * applies it to raw channel arrays, recording chunks or whole EDF files. The weight matrix comes
 * either from a text file, which may also set a target sampling rate, or from channel names and a
 * matrix passed in directly. Row r of ConversionMatrix holds the weights that produce
 * OutputChannelNames[r]. Both Convert overloads walk the rows, keep only inputs with a nonzero
 * weight and sum them sample by sample. ReMontageFile chains EDF reading, optional resampling,
 * conversion and EDF writing.
 */
using MathNet.Numerics.LinearAlgebra;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Interfaces;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Zalbezo.CoreUtils.Recording
{
    public class GeneralizedMontageConverter
    {
        /// <summary>
        /// Used only by ReMontageFile, and only when the montage file also gave an SRATE line; it
        /// may be null.
        /// </summary>
        private readonly IResampler _reSampler;
        public List<string> OutputChannelNames { get; }
        public double[,] ConversionMatrix { get; }
        /// <summary>
        /// Target sampling rate from an "SRATE,&lt;n&gt;" line; it stays null when the line is
        /// absent or its value is not an integer.
        /// </summary>
        public int? _sRateValue { get; }
        /// <summary>
        /// Reads the montage text file line by line. Empty lines and lines beginning with "%" are
        /// skipped, and an "SRATE," line sets the target rate. Every other line is
        /// "name,w1,w2,...", so "C3-A2,0,1,-1" adds the name "C3-A2" and the weight row [0, 1, -1].
        /// </summary>
        public GeneralizedMontageConverter(string inputFilePath, IResampler reSampler)
        {
            if (inputFilePath.IsNullOrEmpty())
            {
                throw new ArgumentNullException(nameof(inputFilePath));
            }
            _reSampler = reSampler;
            using (var reader = new StreamReader(inputFilePath))
            {
                OutputChannelNames = new List<string>();
                int columnCount = 0;
                List<double[]> convMatrix = new List<double[]>();
                var line = "";
                while (!reader.EndOfStream)
                {
                    line = reader.ReadLine();
                    if (line.IsNullOrEmpty() || line.StartsWith("%"))
                    {
                        continue;
                    }
                    else if (line.StartsWith("SRATE,"))
                    {
                        var splitted = line.Split(',');
                        // "SRATE,256" splits into two parts and sets the rate to 256; a line with
                        // extra fields or a non-numeric value is dropped without error.
                        if (splitted.Length == 2)
                        {
                            if (int.TryParse(splitted[1], out int sRateVal))
                            {
                                _sRateValue = sRateVal;
                            }
                        }
                        continue;
                    }
                    // Empty fields are removed, so "A,1,,2" reads as three entries and a row
                    // cannot hold an empty weight.
                    var cols = line.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (cols.IsNullOrEmpty())
                    {
                        continue;
                    }
                    // The first data row fixes how many input channels every later row must weigh.
                    if (columnCount <= 0)
                    {
                        if (cols.Length < 2)
                        {
                            throw new Exception("Each row must contain an output channel name, followed by the weights of each input channel.");
                        }
                        columnCount = cols.Length - 1;
                    }
                    OutputChannelNames.Add(cols[0]);
                    // A row with more or fewer weights than the first one stops the whole file
                    // with an exception.
                    if ((cols.Length - 1) != columnCount)
                    {
                        throw new Exception("Each row must have equal number of entries");
                    }
                    double[] row = new double[columnCount];
                    for (int i = 0; i < columnCount; i++)
                    {
                        // Weights are parsed with the invariant culture, so a decimal point is
                        // read the same way on every locale.
                        row[i] = double.Parse(cols[i + 1], CultureInfo.InvariantCulture);
                    }
                    convMatrix.Add(row);
                }
                ConversionMatrix = convMatrix.To2DArray();
            }
        }
        /// <summary>
        /// Takes the montage directly. Only the row count is checked against the names; the number
        /// of columns is then used as the number of input channels.
        /// </summary>
        public GeneralizedMontageConverter(List<string> outputChannelNames,
            double[,] conversionMatrix)
        {
            if (outputChannelNames.IsNullOrEmpty())
            {
                throw new ArgumentNullException(nameof(outputChannelNames));
            }
            if (conversionMatrix == null)
            {
                throw new ArgumentNullException(nameof(conversionMatrix));
            }
            if (outputChannelNames.Count != conversionMatrix.GetLength(0))
            {
                throw new ArgumentException("number of channels and conversion matrix mismatch.");
            }
            OutputChannelNames = outputChannelNames;
            ConversionMatrix = conversionMatrix;
        }

        /// <summary>
        /// Applies the montage to plain arrays, one array per input channel in matrix column order,
        /// and returns one array per output channel in row order. Inputs beyond the matrix width
        /// are ignored, while fewer inputs than columns throws.
        /// </summary>
        public List<double[]> Convert(List<double[]> channelData)
        {
            int dataLength = channelData.Count;
            int outCount = OutputChannelNames.Count;
            var output = new List<double[]>(outCount);
            for (int outChannelIndex = 0; outChannelIndex < outCount; outChannelIndex++)
            {
                double[] channelWeights = ConversionMatrix.GetRow(outChannelIndex);
                DataChannelList dataChannels =
                    new DataChannelList(dataLength);
                List<double> weights = new List<double>();
                for (int inChannelIndex = 0; inChannelIndex < channelWeights.Length; inChannelIndex++)
                {
                    if (inChannelIndex >= channelData.Count)
                    {
                        throw new Exception("Channel count does not match with converter");
                    }
                    // Zero weights are skipped, so those channels are neither copied nor
                    // multiplied.
                    if (channelWeights[inChannelIndex] != 0.0)
                    {
                        dataChannels.Add(new DataChannel() { Data = channelData[inChannelIndex] });
                        weights.Add(channelWeights[inChannelIndex]);
                    }
                }
                // The output length follows the first weighted input channel.
                int len = dataChannels[0].Data.Length;
                int nrChannels = dataChannels.Count;
                var weightsMatrix = Matrix<double>.Build.Dense(1, weights.Count, weights.ToArray());
                // GetDataLSLFormat yields one entry per sample, each holding that sample's value
                // from every kept channel in the order they were added, which is also the order of
                // the weights.
                var meanSubtracted = new RecordingChunk() { Channels = dataChannels }.GetDataLSLFormat(0, len);
                double[] reMontaged = new double[len];
                // Each output sample is the 1×k weight row times the k×1 column of input values;
                // with weights [1, -1] and inputs 5 and 3 the result is 2.
                for (int i = 0; i < len; i++)
                {
                    var val = Matrix<double>.Build.Dense(nrChannels, 1, meanSubtracted[i]);
                    var result = weightsMatrix.Multiply(val);
                    reMontaged[i] = result[0, 0];
                }
                output.Add(reMontaged);
            }
            return output;
        }
        /// <summary>
        /// Computes the same weighted sum as the array overload, but returns a RecordingChunk whose
        /// channels carry names and sampling rates.
        /// </summary>
        public RecordingChunk Convert(RecordingChunk inputRecording)
        {
            int outCount = OutputChannelNames.Count;
            DataChannelList doutput =
                    new DataChannelList(outCount);
            for (int outChannelIndex = 0; outChannelIndex < outCount; outChannelIndex++)
            {
                double[] channelWeights = ConversionMatrix.GetRow(outChannelIndex);
                DataChannelList dataChannels = new DataChannelList();
                double srate = -1;
                List<double> weights = new List<double>();
                for (int inChannelIndex = 0; inChannelIndex < channelWeights.Length; inChannelIndex++)
                {
                    if (inChannelIndex >= inputRecording.Channels.Count)
                    {
                        throw new Exception("Channel count does not match with converter");
                    }
                    if (channelWeights[inChannelIndex] != 0.0)
                    {
                        // The first nonzero-weighted input sets the rate; every other one must
                        // match it exactly, or an ArgumentException stops the conversion.
                        if (srate < 0)
                        {
                            srate = inputRecording.Channels[inChannelIndex].SamplingRate;
                        }
                        if (srate != inputRecording.Channels[inChannelIndex].SamplingRate)
                        {
                            throw new ArgumentException("Montaged channels must have the same sampling rate");
                        }
                        dataChannels.Add(inputRecording.Channels[inChannelIndex]);
                        weights.Add(channelWeights[inChannelIndex]);
                    }
                }
                int len = dataChannels[0].Data.Length;
                int nrChannels = dataChannels.Count;
                var weightsMatrix = Matrix<double>.Build.Dense(1, weights.Count, weights.ToArray());
                var meanSubtracted = new RecordingChunk() { Channels = dataChannels }.GetDataLSLFormat(0, len);
                double[] reMontaged = new double[len];
                for (int i = 0; i < len; i++)
                {
                    var val = Matrix<double>.Build.Dense(nrChannels, 1, meanSubtracted[i]);
                    var result = weightsMatrix.Multiply(val);
                    reMontaged[i] = result[0, 0];
                }
                // Names are cut to 16 characters, the width of an EDF header label, so a
                // 20-character name such as "Fp1-F3-average-ref-x" keeps only its first 16.
                var name = OutputChannelNames[outChannelIndex].Length >= 16 ? OutputChannelNames[outChannelIndex].Substring(0, 16) : OutputChannelNames[outChannelIndex];
                doutput.Add(new DataChannel() { Name = name, Data = reMontaged, SamplingRate = (int)srate });
            }
            return new RecordingChunk() { Channels = doutput };
        }
        /// <summary>
        /// Reads inputfileName as EDF and resamples only when both a resampler and an SRATE value
        /// exist. It then re-montages the data and writes the result into the input file's
        /// directory, using "out.edf" when outFileName is null or empty.
        /// </summary>
        public void ReMontageFile(string inputfileName, string outFileName = "out.edf")
        {
            var recordingChunk = RecordingChunk.FromEDFFile(inputfileName, out Recording.EDFLib.EDFInfo partialHeaderInfo,out Recording.EDFLib.Annotation.EDFTALList tallist);
            if (_reSampler != null)
            {
                if (_sRateValue.HasValue)
                {
                    recordingChunk.ResampleToSamplingRate(_reSampler, false, _sRateValue);
                }
            }
            var reMontaged = Convert(recordingChunk);
            var dir = Path.GetDirectoryName(inputfileName);
            // The header info read from the input is passed to the writer together with the new
            // channels.
            reMontaged.ToEDFFile(Path.Combine(dir, string.IsNullOrEmpty(outFileName) ? "out.edf" : outFileName),partialHeaderInfo);
        }
    }
}

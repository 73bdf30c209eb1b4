using Zalbezo.Common.DataTypes.Enums;
using MathNet.Numerics.Statistics;
using Zalbezo.CoreUtils.Lsl;
using Zalbezo.CoreUtils.Recording.EDFLib;
using Zalbezo.CoreUtils.Recording.EDFLib.Annotation;
using Zalbezo.CoreUtils.XDF;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Zalbezo.CoreUtils.SignalProcessing.Filters.Contract;
using Zalbezo.CoreUtils.SignalProcessing;
using Zalbezo.CoreUtils.Interfaces;

namespace Zalbezo.CoreUtils.Recording
{
    /// <summary>
    /// Commonly used methods on recording chunk
    /// </summary>
    public static class RecordingHelper
    {
        /// <summary>
        /// Helper method to create a recording chunk out from a 1020 formatted data
        /// </summary>
        /// <param name="data"></param>
        /// <param name="samplingrate"></param>
        /// <param name="channames"></param>
        /// <returns></returns>
        private static RecordingChunk _create1020Chunk(IReadOnlyList<double[]> data, int samplingrate, List<string> channames = null)
        {
            // The default names are all Channels1020 names in declaration order, so the rows of
            // data must follow that order.
            if (channames == null)
                channames = Enum.GetNames(typeof(Channels1020)).ToList();
            return new RecordingChunk(data, channames, samplingrate);
        }

        /// <summary>
        /// This Method saves a data collection in 1020 format as an EDF file
        /// It just does the mapping between organized channels of the data collection and scrambled data format of EDFLib
        /// </summary>
        /// <param name="data"></param>
        /// <param name="filename"></param>
        /// <param name="info"></param>
        /// <param name="channelNames"></param>
        public static void Create1020EDFFile(List<double[]> data, string filename, EDFInfo info, int commonSamplingRate, List<string> channelNames = null)
        {
            var chunk = _create1020Chunk(data, commonSamplingRate, channelNames);
            chunk.ToEDFFile(filename, info);
        }

        /// <summary>
        ///     Save a recording chunk with a known filename into a very simple ASCII file
        ///     data are just constructed directly into a string and saved in a file.
        ///     This function does not care about channel names at all.
        ///     It just assumes that the data are in original form and are already scaled to the uV unit.
        /// </summary>
        /// <param name="filename"></param>
        public static void CreateASCIIFile(List<double[]> data, string filename)
        {
            // Writes one line per sample, with each channel's value followed by a space. One
            // decimal place and the invariant culture keep '.' as the decimal point on every
            // machine.
            var builder = new StringBuilder();

            // The sample count comes from the first channel. An empty list throws, and a channel
            // shorter than the first throws while writing.
            int sampleCount = data[0].Length;

            for (int i = 0; i < sampleCount; i++)
            {
                foreach (var channelData in data)
                {
                    builder.AppendFormat("{0} ", channelData[i].ToString("F1", CultureInfo.InvariantCulture));
                }

                builder.Append(Environment.NewLine);
            }

            File.WriteAllText(filename, builder.ToString());


        }

        /// <summary>
        /// Helper method to load an EDF file quickly
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="edfinfo"></param>
        /// <returns></returns>
        public static List<double[]> GetEDFData(string filename, out EDFInfo edfinfo)
        {
            EDFTALList tals;
            var chunk = RecordingChunk.FromEDFFile(filename, out edfinfo, out tals);
            return chunk.GetData();
        }

        public static List<double[]> GetASCIIData(string filename)
        {
            var chunk = RecordingChunk.FromASCIIFile(filename, 100);
            return chunk.GetData();
        }

        public static List<double[]> GetXDFData(string filename, out LSLStreamInfo info)
        {
            RecordingChunkXDFMetaData<LSLStreamInfo> metadata;
            var chunk = RecordingChunk.FromXDFFile(filename,out metadata);
            info = metadata.EEGStreamInfo;
            return chunk.GetData();
        }

        public static List<LSLStreamInfo> GetXDFStreamInfos(string filename)
        {
            var xdfFile = new XDFFile<LSLStreamInfo>();
            xdfFile.Load(filename);
            List<LSLStream<double, LSLStreamInfo>> xdfEEGStreams;
            try
            {
                xdfEEGStreams = xdfFile.GetStreams("eeg");
            }
            catch (ArgumentNullException)
            {
                // An ArgumentNullException from GetStreams is treated as the file having no EEG
                // stream.
                throw new Exception("xdf file does not contain any EEG stream.");
            }

            return xdfEEGStreams.Select(s => s.StreamInfo).ToList();
        }

        /// <summary>
        /// This method convert the information provided in filename against the convention to two strings, Subject Name and treatment Name
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static Tuple<string, string> GetConventionalNames(string filePath)
        {
            // The file name is split on '&' with empty parts dropped. "TreatmentA&Subject7.edf"
            // gives ("Subject7", "TreatmentA"), with the subject first. "A&&B" also gives two
            // parts. Any other number of parts returns the defaults.
            string[] splitFileName = Path.GetFileNameWithoutExtension(filePath)
                .Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries);
            return splitFileName.Length == 2 ? new Tuple<string, string>(splitFileName[1], splitFileName[0]) : new Tuple<string, string>("Subject-1", "Treatment-1");
        }
    }
}
